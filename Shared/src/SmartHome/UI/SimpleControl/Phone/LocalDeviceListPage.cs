/*
 * Lists the devices found for one category as rows with tick boxes, and edits the static
 * AddDevice.displaydevicelist directly as the user taps. Show receives a category name, the
 * devices and a callback. It first rewrites each device's Type from the category, then draws a row
 * per device. A device counts as chosen when the shared list holds an entry with the same Type and
 * CommonLoopID; that pair is the key used for preselection, adding and removing.
 * devicechannelnumber runs on back and uses the same category name to pick a channel limit.
 */
using System;
using System.Collections.Generic;
using Shared;
using static Shared.SimpleControl.MainPage;

namespace SmartHome.UI.SimpleControl.Phone
{
    public class LocalDeviceListPage : FrameLayout
    {
        /// <summary>
        /// name must equal one of the localized category texts for the type rewrite and the channel
        /// limit to apply. Any other name leaves the types as given and gives devicechannelnumber a
        /// limit of 0.
        /// </summary>
        public void Show(Action action, List<YiPanelCommon> devicelist, string name)
        {
            AddChidren(new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            });

            var topFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            };
            AddChidren(topFrameLayout);

            Button btnTitle = new Button()
            {
                Text = name,
                TextSize = 17,
                TextColor = SkinStyle.Current.MusicTextColor,
            };
            topFrameLayout.AddChidren(btnTitle);

            Button btnimage = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = LogoString
            };
            var btnBack = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            topFrameLayout.AddChidren(btnBack);
            // On back the page closes, free channels are handed out to the newly ticked devices,
            // LocalListChosen is set and the caller's callback runs, in that order, so the callback sees
            // the numbered list.
            btnBack.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
                devicechannelnumber(name);
                AddDevice.LocalListChosen = true;
                action();
            };
            var VerticalScrolViewLayout = new Shared.VerticalScrolViewLayout
            {
                Y = topFrameLayout.Bottom,
                Height = Application.GetRealHeight(1000),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout
            };
            AddChidren(VerticalScrolViewLayout);
          
            // The Type is rewritten before the tick lookup, so the match below uses the category's
            // type. For the AC, FoolHeat, MusicModel and ReshAirRead names, every device gets one
            // fixed type. For lights and curtains no branch applies, so switches, dimmers and the
            // curtain types keep the types they came with.
            foreach (var device in devicelist)
            {
                if (Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.AC) == name)
                    device.Type = DeviceType.HVAC;

                else if (Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.FoolHeat) == name)
                    device.Type = DeviceType.FoolHeat;

                else if (Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.MusicModel) == name)
                    device.Type = DeviceType.MusicModel;
                else if (Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.ReshAirRead) == name)
                    device.Type = DeviceType.FreshAir;

                var MusicChoice = new RowLayout
                {
                    Height = Application.GetRealHeight(100),
                    BackgroundColor = 0xFF323232,
                };
                VerticalScrolViewLayout.AddChidren(MusicChoice);
                Button btnName = new Button()
                {
                    Width = Application.GetRealWidth(200),
                    Text = device.Name,
                    TextAlignment = TextAlignment.CenterVertical,
                    X = Application.GetRealWidth(40),
                };
                MusicChoice.AddChidren(btnName);

                var btnCheck = new Button()
                {
                    Width = Application.GetRealWidth(60),
                    Height = Application.GetRealHeight(59),
                    Gravity = Gravity.CenterVertical,
                    X = Application.GetRealWidth(550),
                    SelectedImagePath = "Light/CheckOn.png",
                    UnSelectedImagePath = "Light/Check.png"
                };
                MusicChoice.AddChidren(btnCheck);


                // A row starts ticked if the shared list already holds a device with the same Type
                // and CommonLoopID, so devices chosen before this page opened show as chosen.
                if (AddDevice.displaydevicelist.Find(dev => dev.Type == device.Type && dev.CommonLoopID == device.CommonLoopID) != null)
                {
                    btnCheck.IsSelected = true;
                }

                // Ticking adds this device only when no entry with the same Type and CommonLoopID
                // exists, so this handler never adds a second one. Unticking removes every entry
                // with that key, including an entry that is a different object with equal keys.
                EventHandler<MouseEventArgs> MusicButtonClick = (sender, e) =>
                {
                    btnCheck.IsSelected = !btnCheck.IsSelected;
                    if (btnCheck.IsSelected)
                    {
                        if (AddDevice.displaydevicelist.Find(dev => dev.Type == device.Type && dev.CommonLoopID == device.CommonLoopID) == null)
                            AddDevice.displaydevicelist.Add(device);
                    }
                    else
                    {
                        AddDevice.displaydevicelist.RemoveAll(dev => dev.Type == device.Type && dev.CommonLoopID == device.CommonLoopID);
                    }
                };
                MusicChoice.MouseUpEventHandler += MusicButtonClick;
                btnName.MouseUpEventHandler += MusicButtonClick;
                btnCheck.MouseUpEventHandler += MusicButtonClick;
            }

        }

        void devicechannelnumber(string name)//分配通道号
        {
            // maxchannelnumber stays 0 for an unknown name. In that case the loop below tries no
            // channel, and every unnumbered device stays at 0.
            var maxchannelnumber = 0;
            if (Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Lights) == name)
                maxchannelnumber = 64;
            else if (Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Curtains) == name)
                maxchannelnumber = 8;
            else if (Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.AC) == name)
                maxchannelnumber = 8;
            else if (Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.MusicModel) == name)
                maxchannelnumber = 8;
            else if (Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.FoolHeat) == name)
                maxchannelnumber = 8;
            else if (Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.ReshAirRead) == name)
                maxchannelnumber = 8;


            // A channel is taken only within the device's own class: switches and dimmers share
            // the lights' channels, and the three curtain types share the curtains'.
            Func<DeviceType, int> largeClass = t => t == DeviceType.LightSwitch || t == DeviceType.LightDimming ? 1 : t == DeviceType.CurtainModel || t == DeviceType.CurtainTrietex || t == DeviceType.CurtainRoller ? 2 : (int)t;
            // Every entry in the shared list that is still on channel 0 is numbered here, whatever
            // its category, using this page's limit. Channels 1 up to maxchannelnumber - 1 are
            // tried (1–63 for lights, 1–7 for the rest), and the first one no device of the same
            // class holds is taken. Numbers set earlier in this pass count as taken. Example: with
            // light channels 1 and 3 in use, two new lights get 2 and then 4. If every channel is
            // taken, the device keeps 0.
            foreach (var device in AddDevice.displaydevicelist)
            {
                if (device.channelnumber == 0)
                {
                    for (int i = 1; i < maxchannelnumber; i++)
                    {
                        if (AddDevice.displaydevicelist.Find(dev => largeClass(dev.Type) == largeClass(device.Type) && 0 != dev.channelnumber && dev.channelnumber == (byte)i) == null)
                        {
                            device.channelnumber = (byte)i;
                            break;
                        }
                    }
                }
            }
        }
    }
}
