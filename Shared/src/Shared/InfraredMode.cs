/*
 * Models an infrared forwarding device and its keys. InitFunction builds the key list, and
 * InitInherentFunction adds named navigation keys. Each key's functionCode drives three lookups: a
 * selected icon, an unselected icon and a label. All of these branch only on TV and STB, so any
 * other type gets empty lists and empty strings. The same code maps to different icons and labels
 * under TV and STB, so the device's own type must be passed to the lookups.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Shared
{
    /// <summary>
    /// 红外线转发模块
    /// </summary>
    [Serializable]
    public class InfraredMode : Common
    {
        /// <summary>
        /// Sets Type to InfraredMode but uses the TV text ID.
        /// </summary>
        public InfraredMode()
        {
            Type = DeviceType.InfraredMode;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.TV;
        }

        /// <summary>
        /// 是否是通用开关
        /// </summary>
        public Boolean IsUniversalSwitch;

        public Boolean isOpen;

        /// <summary>
        /// Starts as NULL, which makes both init methods add nothing; set it to TV or STB before
        /// calling them.
        /// </summary>
        public InfraredType InfraredType = InfraredType.NULL;

        /// <summary>
        /// Rebuilt by InitFunction; its order is the order of the Add calls there.
        /// </summary>
        public List<InfraredCustomKey> infraredFuntionList = new List<InfraredCustomKey>();
        
        /// <summary>
        /// Filled by InitInherentFunction and kept apart from infraredFuntionList.
        /// </summary>
        public List<InfraredCustomKey> infraredInherentFunctions = new List<InfraredCustomKey>();

        public string Port = "1";


        public List<InfraredCustomChannel> InfraredCustomChannel = new List<InfraredCustomChannel>();

        /// <summary>
        /// Replaces infraredFuntionList with a new list rather than clearing it, so names or switch
        /// IDs set on earlier keys are dropped, and anyone holding the old list keeps the old
        /// entries. New keys get only a functionCode: functionName stays empty and
        /// universalSwitchId stays 0.
        /// </summary>
        public void InitFunction()
        {
            infraredFuntionList = new List<InfraredCustomKey>();
            // TV gets 16 keys and STB gets 18. For any other type the list stays empty but is
            // still saved.
            if (InfraredType == InfraredType.TV)
            {
                // Codes 8 to 15 come first, then 20, 16, 18 and 3, then 5, 1, 7 and 2. The list is
                // not sorted, so reordering these calls reorders it. Under the TV lookups, 8 to 15
                // give icons 0 to 7, e.g. code 8 gives TVIcon/0.png.
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)8 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)9 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)10 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)11 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)12 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)13 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)14 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)15 });
                // Of the TV keys, only 20, 3, 5, 1, 7 and 2 get a label from GetText; the rest
                // return an empty string.
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)20 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)16 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)18 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)3 });

                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)5 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)1 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)7 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)2 });
            }
            else if (InfraredType == InfraredType.STB)
            {
                // Codes 2 to 9 give icons 0 to 7 under STB and have no label.
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)2 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)3 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)4 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)5 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)6 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)7 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)8 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)9 });

                // 13 takes the localized back label, 10 and 12 have icons but no label, and 23 is
                // labelled Menu.
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)13 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)10 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)12 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)23 });

                // Code 1 gives TVIcon/12.png and no label under STB.
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)1 });
                //主页,
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)11 });
                // 20 and 19 both take the localized Volume label, and 22 and 21 below both take
                // Channel, so only their icons tell each pair apart.
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)20 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)19 });

                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)22 });
                infraredFuntionList.Add(new InfraredCustomKey() { functionCode = (byte)21 });
            }

            // The whole object is saved under LoopID as text after every rebuild, even when the
            // list is empty.
            IO.FileUtils.SaveEquipmentMessage(this,LoopID.ToString());
        }

        /// <summary>
        /// Appends without clearing, so calling it twice leaves each named key in the list twice.
        /// Unlike InitFunction it does not save. Every entry gets universalSwitchId 0 and a
        /// functionName.
        /// </summary>
        public void InitInherentFunction()
        {
            if (InfraredType == InfraredType.TV)
            {
                // These codes fall in the TV range 21 to 25, where GetText returns an empty string
                // and both image lookups return empty paths, so functionName is the only label
                // these keys carry.
                infraredInherentFunctions.Add(new InfraredCustomKey() { functionName = "Up", universalSwitchId = 0, functionCode = 22 });
                infraredInherentFunctions.Add(new InfraredCustomKey() { functionName = "Down", universalSwitchId = 0, functionCode = 25 });
                infraredInherentFunctions.Add(new InfraredCustomKey() { functionName = "Left", universalSwitchId = 0, functionCode = 23 });
                infraredInherentFunctions.Add(new InfraredCustomKey() { functionName = "Right", universalSwitchId = 0, functionCode = 24 });
                // OK and Power share code 21; only functionName differs between them.
                infraredInherentFunctions.Add(new InfraredCustomKey() { functionName = "OK", universalSwitchId = 0, functionCode = 21 });
                infraredInherentFunctions.Add(new InfraredCustomKey() { functionName = "Power", universalSwitchId = 0, functionCode = 21 });
            }
            else if (InfraredType == InfraredType.STB)
            {
                // For STB the codes are 14 to 18, which have no STB label. Of them only 17 has an
                // STB icon, TVIcon/21.png.
                infraredInherentFunctions.Add(new InfraredCustomKey() { functionName = "Up", universalSwitchId = 0, functionCode = 14 });
                infraredInherentFunctions.Add(new InfraredCustomKey() { functionName = "Down", universalSwitchId = 0, functionCode = 18 });
                infraredInherentFunctions.Add(new InfraredCustomKey() { functionName = "Left", universalSwitchId = 0, functionCode = 15 });
                infraredInherentFunctions.Add(new InfraredCustomKey() { functionName = "Right", universalSwitchId = 0, functionCode = 17 });
                infraredInherentFunctions.Add(new InfraredCustomKey() { functionName = "OK", universalSwitchId = 0, functionCode = 16 });
                // OK and Power share code 16 here.
                infraredInherentFunctions.Add(new InfraredCustomKey() { functionName = "Power", universalSwitchId = 0, functionCode = 16 });
            }
        }
    }

    /// <summary>
    /// One key: a functionCode read by the three lookups, a functionName and a universalSwitchId.
    /// The lookups take the device type because the same code maps differently under TV and STB.
    /// </summary>
    [Serializable]
    public class InfraredCustomKey
    {
        /// <summary>
        /// Stays 0 for keys made by InitFunction and InitInherentFunction.
        /// </summary>
        public byte universalSwitchId;

        /// <summary>
        /// Returns 254 for every key and type; neither the argument nor the universalSwitchId field
        /// is read.
        /// </summary>
        public byte GetUniversalSwitchId(InfraredType infraredType)
        {
            return 254;
        }

        /// <summary>
        /// Starts from an empty string, so an unmatched code, or any type other than TV or STB,
        /// returns "" rather than null.
        /// </summary>
        public string GetSelectedImagePath(InfraredType infraredType)
        {
            string imageStr = "";
            if (infraredType == InfraredType.TV)
            {
                // TV covers codes 1 to 20 and 26 to 32. Codes 21 to 25, and the default
                // functionCode 254, fall through to "".
                switch (functionCode)
                {
                    // Codes 1 to 7 give icons 20, 16, 11, 15, 18, 12 and 19 in that order, e.g.
                    // code 3 gives TVIcon/11_On.png.
                    case 1:
                        imageStr = "TVIcon/20_On.png";
                        break;
                    case 2:
                        imageStr = "TVIcon/16_On.png";
                        break;
                    case 3:
                        imageStr = "TVIcon/11_On.png";
                        break;
                    case 4:
                        imageStr = "TVIcon/15_On.png";
                        break;
                    case 5:
                        imageStr = "TVIcon/18_On.png";
                        break;
                    case 6:
                        imageStr = "TVIcon/12_On.png";
                        break;
                    case 7:
                        imageStr = "TVIcon/19_On.png";
                        break;
                    // 8 to 15 map in step to icons 0 to 7.
                    case 8:
                        imageStr = "TVIcon/0_On.png";
                        break;
                    case 9:
                        imageStr = "TVIcon/1_On.png";
                        break;
                    case 10:
                        imageStr = "TVIcon/2_On.png";
                        break;
                    case 11:
                        imageStr = "TVIcon/3_On.png";
                        break;
                    case 12:
                        imageStr = "TVIcon/4_On.png";
                        break;
                    case 13:
                        imageStr = "TVIcon/5_On.png";
                        break;
                    case 14:
                        imageStr = "TVIcon/6_On.png";
                        break;
                    case 15:
                        imageStr = "TVIcon/7_On.png";
                        break;
                    // 16 gives icon 9 and 18 gives icon 10, while 17 and 19 share
                    // TVIcon/21_On.png.
                    case 16:
                        imageStr = "TVIcon/9_On.png";
                        break;
                    case 17:
                        imageStr = "TVIcon/21_On.png";
                        break;
                    case 18:
                        imageStr = "TVIcon/10_On.png";
                        break;
                    case 19:
                        imageStr = "TVIcon/21_On.png";
                        break;
                    // 20 takes icon 8, the number skipped between 7 and 9.
                    case 20:
                        imageStr = "TVIcon/8_On.png";
                        break;
                    // Codes 26 to 32 use named icons instead of numbered ones.
                    case 26:
                        imageStr = "TVIcon/Guide_On.png";
                        break;
                    case 27:
                        imageStr = "TVIcon/Source_On.png";
                        break;
                    case 28:
                        imageStr = "TVIcon/Info_On.png";
                        break;
                    case 29:
                        imageStr = "TVIcon/Exit_On.png";
                        break;
                    case 30:
                        imageStr = "TVIcon/Tools_On.png";
                        break;
                    case 31:
                        imageStr = "TVIcon/SmartHub_On.png";
                        break;
                    case 32:
                        imageStr = "TVIcon/Netflix_On.png";
                        break;
                }
            }
            else if (infraredType == InfraredType.STB)
            {
                // STB covers 1 to 13, 17 and 19 to 34. Codes 14, 15, 16 and 18 fall through to "",
                // which includes most STB inherent keys.
                switch (functionCode)
                {
                    // 20 shares TVIcon/20_On.png with TV code 1, and 23 shares TVIcon/11_On.png
                    // with TV code 3.
                    case 20:
                        imageStr = "TVIcon/20_On.png";
                        break;
                    case 21:
                        imageStr = "TVIcon/13_On.png";
                        break;
                    case 23:
                        imageStr = "TVIcon/11_On.png";
                        break;
                    case 22:
                        imageStr = "TVIcon/14_On.png";
                        break;
                    case 19:
                        imageStr = "TVIcon/18_On.png";
                        break;
                    case 1:
                        imageStr = "TVIcon/12_On.png";
                        break;
                    // 2 to 9 map in step to icons 0 to 7.
                    case 2:
                        imageStr = "TVIcon/0_On.png";
                        break;
                    case 3:
                        imageStr = "TVIcon/1_On.png";
                        break;
                    case 4:
                        imageStr = "TVIcon/2_On.png";
                        break;
                    case 5:
                        imageStr = "TVIcon/3_On.png";
                        break;
                    case 6:
                        imageStr = "TVIcon/4_On.png";
                        break;
                    case 7:
                        imageStr = "TVIcon/5_On.png";
                        break;
                    case 8:
                        imageStr = "TVIcon/6_On.png";
                        break;
                    case 9:
                        imageStr = "TVIcon/7_On.png";
                        break;
                    // 13 takes icon 8 and 10 takes icon 9, while 12 further down gives icon 10.
                    case 13:
                        imageStr = "TVIcon/8_On.png";
                        break;
                    case 10:
                        imageStr = "TVIcon/9_On.png";
                        break;
                    // 17 and 34 both give TVIcon/21_On.png.
                    case 17:
                        imageStr = "TVIcon/21_On.png";
                        break;
                    case 12:
                        imageStr = "TVIcon/10_On.png";
                        break;
                    // 24 to 32 use named icons; 33 returns to a numbered one, icon 19.
                    case 24:
                        imageStr = "TVIcon/Info_On.png";
                        break;
                    case 25:
                        imageStr = "TVIcon/Guide_On.png";
                        break;
                    case 26:
                        imageStr = "TVIcon/Tools_On.png";
                        break;
                    case 27:
                        imageStr = "TVIcon/Next_On.png";
                        break;
                    case 28:
                        imageStr = "TVIcon/RedKey_On.png";
                        break;
                    case 29:
                        imageStr = "TVIcon/GreenKey_On.png";
                        break;
                    case 30:
                        imageStr = "TVIcon/YellowKey_On.png";
                        break;
                    case 31:
                        imageStr = "TVIcon/BlueKey_On.png";
                        break;
                    case 32:
                        imageStr = "TVIcon/Confirm_On.png";
                        break;
                    case 33:
                        imageStr = "TVIcon/19_On.png";
                        break;
                    // 11 is the only code giving icon 17.
                    case 11:
                        imageStr = "TVIcon/17_On.png";
                        break;
                    case 34:
                        imageStr = "TVIcon/21_On.png";
                        break;
                }
            }
            return imageStr;
        }

        /// <summary>
        /// Some cases read a localized string through Language.StringByID and others return fixed
        /// English text. Anything unmatched, including any type other than TV or STB, returns "".
        /// </summary>
        public string GetText(InfraredType infraredType)
        {
            string text = "";
            if (infraredType == InfraredType.TV)
            {
                switch (functionCode)
                {
                    // Codes 1 to 5 and 7 are localized, e.g. code 1 returns the VolumeDown string.
                    case 1:
                        text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.VolumeDown);
                        break;
                    case 2:
                        text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.ChannelUp);
                        break;
                    case 3:
                        text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Menu);
                        break;
                    case 4:
                        text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.ChannelDown);
                        break;
                    case 5:
                        text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.VolumeUp);
                        break;
                    // These codes, like 13 and 21 to 25 below, break without assigning and return
                    // "" just as an unlisted code does. 14 to 19 have no case and give the same
                    // result.
                    case 6:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                        break;
                    case 7:
                        text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Mute);
                        break;
                    case 13:
                        break;
                    // 20 is the only localized TV label above 7.
                    case 20:
                        text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.back);
                        break;
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                    case 25:
                        break;
                    // 26 to 32 return fixed English text that does not change with the language.
                    case 26:
                        text = "Guide";
                        break;
                    case 27:
                        text = "Source";
                        break;
                    case 28:
                        text = "Info";
                        break;
                    case 29:
                        text = "Exit";
                        break;
                    case 30:
                        text = "Tools";
                        break;
                    case 31:
                        text = "SmartHub";
                        break;
                    case 32:
                        text = "Netflix";
                        break;
                }
            }
            else if (infraredType == InfraredType.STB)
            {
                // STB labels cover 11, 13, 19 to 27 and 32 to 34. All other codes, including 1 to
                // 10, 12 and the inherent keys 14 to 18, return "".
                switch (functionCode)
                {
                    // 20 and 19 share the localized Volume string.
                    case 20:
                        text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Volume);
                        break;
                    case 19:
                        text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Volume);
                        break;

                    case 23:
                        text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Menu);
                        break;
                    // 22 and 21 share the localized Channel string.
                    case 22:
                        text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Channel);
                        break;
                    case 21:
                        text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Channel);
                        break;
                    // 24 to 27 and 32 to 34 are fixed English text.
                    case 24:
                        text = "Info";
                        break;
                    case 25:
                        text = "Guide";
                        break;
                    case 26:
                        text = "Tools";
                        break;
                    case 27:
                        text = "Next";
                        break;
                    case 32:
                        text = "Confirm";
                        break;
                    // Mute is fixed text here, while the TV Mute label for code 7 is localized.
                    case 33:
                        text = "Mute";
                        break;
                    // 11 returns "Home", and 13 below returns the localized back string.
                    case 11:
                        text = "Home";
                        break;
                    case 13:
                        text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.back);
                        break;
                    case 34:
                        text = "AV/TV";
                        break;
                }
            }
            return text;
        }

        /// <summary>
        /// Mirrors GetSelectedImagePath case for case with the _On suffix removed, e.g. TV code 8
        /// gives TVIcon/0.png. A code added to only one of the two switches gets an empty path in
        /// the other state.
        /// </summary>
        public string GetUnSelectedImagePath(InfraredType infraredType)
        {
            string imageStr = "";
            if (infraredType == InfraredType.TV)
            {
                // Same TV coverage as the selected lookup: 1 to 20 and 26 to 32.
                switch (functionCode)
                {
                    case 1:
                        imageStr = "TVIcon/20.png";
                        break;
                    case 2:
                        imageStr = "TVIcon/16.png";
                        break;
                    case 3:
                        imageStr = "TVIcon/11.png";
                        break;
                    case 4:
                        imageStr = "TVIcon/15.png";
                        break;
                    case 5:
                        imageStr = "TVIcon/18.png";
                        break;
                    case 6:
                        imageStr = "TVIcon/12.png";
                        break;
                    case 7:
                        imageStr = "TVIcon/19.png";
                        break;
                    case 8:
                        imageStr = "TVIcon/0.png";
                        break;
                    case 9:
                        imageStr = "TVIcon/1.png";
                        break;
                    case 10:
                        imageStr = "TVIcon/2.png";
                        break;
                    case 11:
                        imageStr = "TVIcon/3.png";
                        break;
                    case 12:
                        imageStr = "TVIcon/4.png";
                        break;
                    case 13:
                        imageStr = "TVIcon/5.png";
                        break;
                    case 14:
                        imageStr = "TVIcon/6.png";
                        break;
                    case 15:
                        imageStr = "TVIcon/7.png";
                        break;
                    case 16:
                        imageStr = "TVIcon/9.png";
                        break;
                    // 17 and 19 share TVIcon/21.png, as in the selected set.
                    case 17:
                        imageStr = "TVIcon/21.png";
                        break;
                    case 18:
                        imageStr = "TVIcon/10.png";
                        break;
                    case 19:
                        imageStr = "TVIcon/21.png";
                        break;
                    case 20:
                        imageStr = "TVIcon/8.png";
                        break;
                    case 26:
                        imageStr = "TVIcon/Guide.png";
                        break;
                    case 27:
                        imageStr = "TVIcon/Source.png";
                        break;
                    case 28:
                        imageStr = "TVIcon/Info.png";
                        break;
                    case 29:
                        imageStr = "TVIcon/Exit.png";
                        break;
                    case 30:
                        imageStr = "TVIcon/Tools.png";
                        break;
                    case 31:
                        imageStr = "TVIcon/SmartHub.png";
                        break;
                    case 32:
                        imageStr = "TVIcon/Netflix.png";
                        break;
                }
            }
            else if (infraredType == InfraredType.STB)
            {
                // Same STB coverage as the selected lookup, leaving 14, 15, 16 and 18 empty.
                switch (functionCode)
                {
                    case 20:
                        imageStr = "TVIcon/20.png";
                        break;
                    case 21:
                        imageStr = "TVIcon/13.png";
                        break;
                    case 23:
                        imageStr = "TVIcon/11.png";
                        break;
                    case 22:
                        imageStr = "TVIcon/14.png";
                        break;
                    case 19:
                        imageStr = "TVIcon/18.png";
                        break;
                    case 1:
                        imageStr = "TVIcon/12.png";
                        break;
                    case 2:
                        imageStr = "TVIcon/0.png";
                        break;
                    case 3:
                        imageStr = "TVIcon/1.png";
                        break;
                    case 4:
                        imageStr = "TVIcon/2.png";
                        break;
                    case 5:
                        imageStr = "TVIcon/3.png";
                        break;
                    case 6:
                        imageStr = "TVIcon/4.png";
                        break;
                    case 7:
                        imageStr = "TVIcon/5.png";
                        break;
                    case 8:
                        imageStr = "TVIcon/6.png";
                        break;
                    case 9:
                        imageStr = "TVIcon/7.png";
                        break;
                    // 13 gives icon 8 and 10 gives icon 9.
                    case 13:
                        imageStr = "TVIcon/8.png";
                        break;
                    case 10:
                        imageStr = "TVIcon/9.png";
                        break;
                    case 17:
                        imageStr = "TVIcon/21.png";
                        break;
                    case 12:
                        imageStr = "TVIcon/10.png";
                        break;
                    case 24:
                        imageStr = "TVIcon/Info.png";
                        break;
                    case 25:
                        imageStr = "TVIcon/Guide.png";
                        break;
                    case 26:
                        imageStr = "TVIcon/Tools.png";
                        break;
                    case 27:
                        imageStr = "TVIcon/Next.png";
                        break;
                    case 28:
                        imageStr = "TVIcon/RedKey.png";
                        break;
                    case 29:
                        imageStr = "TVIcon/GreenKey.png";
                        break;
                    case 30:
                        imageStr = "TVIcon/YellowKey.png";
                        break;
                    case 31:
                        imageStr = "TVIcon/BlueKey.png";
                        break;
                    case 32:
                        imageStr = "TVIcon/Confirm.png";
                        break;
                    case 33:
                        imageStr = "TVIcon/19.png";
                        break;
                    case 11:
                        imageStr = "TVIcon/17.png";
                        break;
                    // 34 shares TVIcon/21.png with 17.
                    case 34:
                        imageStr = "TVIcon/21.png";
                        break;
                }
            }
            return imageStr;
        }

        /// <summary>
        /// Empty for keys from InitFunction; InitInherentFunction sets it.
        /// </summary>
        public string functionName = "";

        /// <summary>
        /// Defaults to 254, which matches no case in the three lookups, so an unset key gets empty
        /// paths and an empty label.
        /// </summary>
        public byte functionCode = 254;
    }
}
