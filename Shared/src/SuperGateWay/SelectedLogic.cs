/*
 * Builds a page that shows one gateway logic rule: its time and input conditions, its output
 * targets, and its repeat cycle. Show lays out the view tree from top to bottom. For each
 * condition or target it parses the hex sid, reads a kind code from the top four bits, and looks
 * up the matching device, scene or logic on the GateWay by decoded key or by raw sid. A
 * per-device-type switch then turns the stored raw value into a localized label. updateweek
 * formats the rule's date dictionary into the cycle row, and the complete button opens a
 * LogicCommunalPage for the same gateway.
 */
using Shared;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.SimpleControl;
using R = Shared.SimpleControl.R;

namespace SuperGateWay
{
    /// <summary>
    /// A page with no fields of its own, so all of its state lives in the child views built by
    /// Show. Show can be called with a fresh instance each time the page is opened.
    /// </summary>
    public class SelectedLogic : Shared.FrameLayout
    {
        /// <summary>
        /// Reads logicedit without changing it. logicedit.time, input, output and date, and each
        /// output's objects list, are all dereferenced without null checks, so they must exist
        /// (possibly empty). superGateWay supplies the Commons, Scenes and Logics lists that sids
        /// are resolved against. Bad hex sids or unparsable delays throw out of Show, leaving the
        /// page partly built.
        /// </summary>
        public void Show(GateWay superGateWay, Logic logicedit)
        {
            // Clears any earlier page tagged "Logic" from the main frame. The Tag is set only
            // after this removal, so on a first call the removal matches earlier pages rather than
            // this one.
            Shared.SimpleControl.MainPage.MainFrameLayout.RemoveViewByTag("Logic");
            Tag = "Logic";
            // A 30-unit strip in the header colour at Y 0. The title bar below starts at Y 30 so
            // that it sits just under this strip.
            AddChidren(new Shared.Button() { Height = Shared.Application.GetRealHeight(30), BackgroundColor = Theme.ColorHeadBG });
            // Title bar of 100 units at Y 30, so it ends at 130. bodyView starts at its Bottom.
            Shared.FrameLayout titleBar = new Shared.FrameLayout() { Height = Shared.Application.GetRealHeight(100), Y = Shared.Application.GetRealHeight(30), BackgroundColor = Theme.ColorHeadBG };
            AddChidren(titleBar);
            Shared.Button LogoImagebutton = new Shared.Button() { Width = Shared.Application.GetRealWidth(104), Height = Shared.Application.GetRealHeight(32), X = Shared.Application.GetRealWidth(530), Gravity = Shared.Gravity.CenterVertical };
            LogoImagebutton.UnSelectedImagePath = "Logo/Logo.png";
            // The title text is always the Timecondition string, whatever kind of conditions the
            // logic actually holds.
            Shared.Button FunctionName = new Shared.Button() { TextID = R.MyInternationalizationString.Timecondition, TextSize = 17F };
            titleBar.AddChidren(FunctionName);
            Shared.Button HomeButton = new Shared.Button() { Width = Shared.Application.GetRealWidth(82), Height = Shared.Application.GetRealHeight(89), X = Shared.Application.GetRealWidth(10), Gravity = Shared.Gravity.CenterVertical };
            HomeButton.UnSelectedImagePath = "MusicIcon/HomepageBack.png";
            // The back button is added only when the logic's Tag is exactly the string "true". For
            // any other value, including null, the header has no back control.
            if (logicedit.Tag == "true")
            {
                titleBar.AddChidren(HomeButton);
            }
            // Detaches this whole page from its parent. The handler is attached whether or not the
            // button was added, but it can only fire when the button is on screen.
            HomeButton.MouseDownEventHandler += (sender, e) => { RemoveFromParent(); };
            // Height is the design height minus 130 (the 30-unit strip plus the 100-unit title
            // bar) minus 80 (the action button at the bottom). For example, with a design height
            // of 1136 the scroll area gets 926 design units before GetRealHeight scales it.
            Shared.VerticalScrolViewLayout bodyView = new Shared.VerticalScrolViewLayout() { Y = titleBar.Bottom, Height = Shared.Application.GetRealHeight(Shared.Application.DesignHeight - 130 - 80), BackgroundColor = Theme.ColorHomepageBG };
            AddChidren(bodyView);
            // Header row labelling the conditions section. It is the first child of bodyView, so
            // the conditions list follows right below it.
            Shared.RowLayout conditionRow = new Shared.RowLayout() { Height = Shared.Application.GetRealHeight(100), BackgroundColor = 4281479730 };
            bodyView.AddChidren(conditionRow);
            // Created with zero height and sized at the next assignment, once the number of
            // condition rows is known.
            Shared.VerticalScrolViewLayout conditionList = new Shared.VerticalScrolViewLayout() { Height=0,BackgroundColor= uint.MaxValue };
            bodyView.AddChidren(conditionList);
            conditionRow.AddChidren(new Shared.Button() { Width = Shared.Application.GetRealWidth(200), TextID = R.MyInternationalizationString.condition, TextSize = 16F, TextAlignment = Shared.TextAlignment.CenterVertical, X = Shared.Application.GetRealWidth(40), Gravity = Shared.Gravity.CenterVertical });

            Shared.Button AddOutputButton = new Shared.Button() { Width = Shared.Application.GetRealWidth(72), Height = Shared.Application.GetRealHeight(58), UnSelectedImagePath = "MusicIcon/add.png", X = Shared.Application.GetRealWidth(525), Gravity = Shared.Gravity.CenterVertical };
            // Plus icon drawn at the right end of the condition header.
            conditionRow.AddChidren(AddOutputButton);//加号
            // One 100-unit row is reserved per time entry and per input. For example, 2 time
            // strings and 3 inputs give GetRealHeight(500). Inputs that are skipped for an empty
            // sid, or rows left blank by a failed lookup, still count in this total.
            conditionList.Height = Shared.Application.GetRealHeight(100 * (logicedit.input.Count + logicedit.time.Count));
            // Time conditions come first and are shown as their raw strings in the name column,
            // with no value column.
            foreach (string m in logicedit.time)
            {
                Shared.RowLayout f3 = new Shared.RowLayout() { Height = Shared.Application.GetRealHeight(100), BackgroundColor = 4283453520 };
                conditionList.AddChidren(f3);
                // The raw time string is placed in the name column as it is.
                Shared.Button v = new Shared.Button() { X = Shared.Application.GetRealWidth(40), Width = Shared.Application.GetRealWidth(300), TextAlignment = Shared.TextAlignment.CenterVertical, Gravity = Shared.Gravity.CenterVertical , Text= m };
                f3.AddChidren(v);
            }
            // Shared by the input loop and the output loop. The Find predicates below capture it,
            // and because Find runs at once they always see the sid of the current item.
            string tempSid;

            foreach (Input input in logicedit.input)
            {
                // Inputs with a null or empty sid get no row at all. Everything else gets a row
                // even if nothing can be resolved for it.
                if (input.sid != null && input.sid != "")
                {
                    tempSid = input.sid;
                    // Parses the sid as hexadecimal, upper or lower case. A non-hex string or one
                    // longer than 16 digits throws out of Show, because this is outside the try.
                    ulong sid = Convert.ToUInt64(tempSid, 16);
                    // The top four bits choose the kind of source. For inputs, 1 means a device, 3
                    // means another logic, and any other value leaves the row blank.
                    byte barrier = Convert.ToByte((sid >> 60) & 0xF);
                    // Every label decision below compares this string. A null value throws here,
                    // outside the try.
                    string InputValue = input.value.ToString();
                    // The row is added to the list before the lookup, which is what can leave
                    // empty rows when a later step skips the item.
                    Shared.RowLayout f3 = new Shared.RowLayout() { Height = Shared.Application.GetRealHeight(100), BackgroundColor = 4283453520 };
                    conditionList.AddChidren(f3);
                    // Name column, filled from the resolved device or logic.
                    Shared.Button v = new Shared.Button() {  X = Shared.Application.GetRealWidth(40), Width = Shared.Application.GetRealWidth(300), TextAlignment = Shared.TextAlignment.CenterVertical, Gravity = Shared.Gravity.CenterVertical };
                    f3.AddChidren(v);
                    // Value column at X 500, filled with the localized reading of InputValue.
                    Shared.Button v1 = new Shared.Button() { Width = Shared.Application.GetRealWidth(130), Height = Shared.Application.GetRealHeight(100), Gravity = Shared.Gravity.CenterVertical, X = Shared.Application.GetRealWidth(500) };
                    f3.AddChidren(v1);
                    switch (barrier)
                    {
                        case 1:
                            // Fields are byte slices of the 64-bit sid. For example, sid
                            // 1000050301020007 gives kind 1, linkID 5, SubDevId 3, loopType 1,
                            // loopID 2 and local id 7 (the low 16 bits). Bits 48 to 59 are not
                            // read here.
                            byte linkID = Convert.ToByte((sid >> 40) & 0xFF);
                            byte SubDevId = Convert.ToByte((sid >> 32) & 0xFF);
                            byte loopType = Convert.ToByte((sid >> 24) & 0xFF);
                            byte loopID = Convert.ToByte((sid >> 16) & 0xFF);
                            uint commonLocalId = Convert.ToUInt32(sid & 0xFFFF);
                            // The key joins link, sub-device and low 16 bits, so the example above
                            // gives "5_3_7". loopType and loopID are not part of the key; they
                            // select the device type instead.
                            string commonLoopID = linkID + "_" + SubDevId + "_" + commonLocalId;
                            // The returned string is compared with the string form of each
                            // common's Type, so it has to match that spelling exactly for the
                            // lookup to succeed.
                            string Type = Logic.devicetype(loopType, loopID);
                            // Takes the first common whose type string and CommonLoopID both
                            // match. There is no tie-break if more than one common matches.
                            SuperGateWayCommon common = superGateWay.Commons.Find(obj => obj.Type.ToString() == Type && obj.CommonLoopID == commonLoopID);
                            if (common == null)
                            {
                                // The row has already been added to conditionList, so skipping here
                                // leaves a blank row behind. The scroll height is still counted
                                // per input.
                                continue;
                            }
                            // The name is set before the try, so if a conversion below throws, the
                            // row still shows the device name with an empty value column.
                            v.Text = common.Name;

                            try
                            {

                                // Device types that are not listed, and loopIDs that are not
                                // handled inside a listed type, leave the value column empty.
                                switch (common.Type)
                                {
                                    case DeviceType.CurtainModel:
                                        // Only the exact string "1" counts as open. "0", "", "2"
                                        // or any other text shows close.
                                        if (InputValue == "1")
                                        {
                                            v1.Text = Language.StringByID(R.MyInternationalizationString.open);
                                        }
                                        else
                                        {
                                            v1.Text = Language.StringByID(R.MyInternationalizationString.close);
                                        }
                                        break;
                                    case DeviceType.CurtainRoller:
                                        // The raw value is shown as a percentage with no range
                                        // check, so "50" becomes "50%" and "150" becomes "150%".
                                        v1.Text = InputValue + "%";
                                        break;
                                    case DeviceType.LightDimming:
                                        v1.Text = InputValue + "%";
                                        break;
                                    case DeviceType.LightSwitch:
                                        if (InputValue == "1")
                                        {
                                            v1.Text = Language.StringByID(R.MyInternationalizationString.open);
                                        }
                                        else
                                        {
                                            v1.Text = Language.StringByID(R.MyInternationalizationString.close);
                                        }
                                        break;
                                    case DeviceType.HVAC:
                                        // For HVAC, loopID picks the channel: 0 is on/off, 1 is
                                        // mode, and 3 and 5 are shown as percentages. Any other
                                        // loopID leaves the value blank.
                                        if (loopID == 0)
                                        {
                                            if (InputValue == "1")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.open);
                                            }
                                            else
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.close);
                                            }
                                        }
                                        else if (loopID == 1)
                                        {
                                            // Mode codes 0 to 4 map to cool, heating, ventilation,
                                            // auto and dehumidify. Any other code leaves the value
                                            // blank rather than falling back to a default.
                                            if (InputValue == "0")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.Cool);
                                            }
                                            else if (InputValue == "1")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.Heating);
                                            }
                                            else if (InputValue == "2")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.Ventila);
                                            }
                                            else if (InputValue == "3")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.Auto);
                                            }
                                            else if (InputValue == "4")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.Dehumidify);
                                            }
                                        }
                                        else if (loopID == 3)
                                        {
                                            v1.Text = InputValue + "%";
                                        }
                                        else if (loopID == 5)
                                        {
                                            v1.Text = InputValue + "%";
                                        }
                                        break;
                                    case DeviceType.FoolHeat:
                                        // For this type, loopID 0 is on/off and loopID 2 is a
                                        // temperature shown with a degree sign.
                                        if (loopID == 0)
                                        {
                                            if (InputValue == "1")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.open);
                                            }
                                            else
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.close);
                                            }
                                        }
                                        else if (loopID == 2)
                                        {
                                            // The value is shown as stored, so "26" becomes "26℃"
                                            // with no scaling.
                                            v1.Text = InputValue + "℃";
                                        }
                                        break;
                                    case DeviceType.FreshAir:
                                        // Fresh-air channel 0 is on/off and channel 1 is a mode
                                        // whose codes 0 to 3 get labels. Other codes and channels
                                        // stay blank.
                                        if (loopID == 0)
                                        {
                                            if (InputValue == "1")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.open);
                                            }
                                            else
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.close);
                                            }
                                        }
                                        else if (loopID == 1)
                                        {
                                            if (InputValue == "0")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.Smart);
                                            }
                                            else if (InputValue == "1")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.FreshAir);
                                            }
                                            else if (InputValue == "2")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.InternalCirculation);
                                            }
                                            else if (InputValue == "3")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.ConstantTemp);
                                            }

                                        }
                                        break;
                                    case DeviceType.MechanicalSwitch:
                                        // Only channel 0 of a mechanical switch is labelled. Its
                                        // other channels show just the device name.
                                        if (loopID == 0)
                                        {
                                            if (InputValue == "1")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.open);
                                            }
                                            else
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.close);
                                            }

                                        }
                                        break;
                                    case DeviceType.AutomaticSwitch:
                                        // Only channel 1 is labelled, with press codes 1 to 4 for
                                        // single click, long press, long-press release and double
                                        // click. Code 0 or anything above 4 stays blank.
                                        if (loopID == 1)
                                        {
                                            if (InputValue == "1")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.singleclick);
                                            }
                                            else if (InputValue == "2")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.longpress);
                                            }
                                            else if (InputValue == "3")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.longpressrelease);
                                            }
                                            else if (InputValue == "4")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.doubleclick);
                                            }
                                        }

                                        break;
                                    case DeviceType.DryContact:
                                        // Dry contacts follow the same open/close rule as
                                        // switches, and only on channel 0.
                                        if (loopID == 0)
                                        {
                                            if (InputValue == "1")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.open);
                                            }
                                            else
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.close);
                                            }

                                        }
                                        break;
                                    case DeviceType.MusicModel:
                                        // Channel 0 is playback state with 1 for play and 2 for
                                        // pause, and other codes stay blank. Channel 1 is shown as
                                        // a percentage.
                                        if (loopID == 0)
                                        {
                                            if (InputValue == "1")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.play);
                                            }
                                            else if (InputValue == "2")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.pause);
                                            }
                                        }
                                        else if (loopID == 1)
                                        {
                                            v1.Text = InputValue + "%";
                                        }
                                        break;
                                    case DeviceType.DoorLock:
                                        // A door lock uses three channels. Channel 0 is
                                        // open/close, channel 1 maps "1" to low and anything else
                                        // to normal, and channel 2 maps "1" to trigger and
                                        // anything else to non-trigger.
                                        if (loopID == 0)
                                        {
                                            if (InputValue == "1")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.open);
                                            }
                                            else
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.close);
                                            }
                                        }
                                        else if (loopID == 1)
                                        {
                                            if (InputValue == "1")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.low);
                                            }
                                            else
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.normal);
                                            }
                                        }
                                        else if (loopID == 2)
                                        {
                                            if (InputValue == "1")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.trigger);
                                            }
                                            else
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.nontrigger);
                                            }
                                        }
                                        break;
                                    // This type has only channel 0 labelled, with trigger for "1"
                                    // and non-trigger otherwise.
                                    case DeviceType.DoorLockID:
                                        if (loopID == 0)
                                        {
                                            if (InputValue == "1")
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.trigger);
                                            }
                                            else
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.nontrigger);
                                            }
                                        }
                                        break;
                                    case DeviceType.Sensor:
                                        // Sensor channel 0 is a temperature and channel 1 a
                                        // percentage, both shown raw. Channels 5 and 10 are graded
                                        // into quality bands below.
                                        if (loopID == 0)
                                        {
                                            v1.Text = InputValue + "℃";
                                        }
                                        else if (loopID == 1)
                                        {
                                            v1.Text = InputValue + "%";
                                        }
                                        else if (loopID == 5)
                                        {
                                            int quality = 90;
                                            // int.Parse throws on text like "" or "7.5". The catch
                                            // below then moves on to the next input with the value
                                            // column left empty. The initial 90 is always
                                            // overwritten before use.
                                            quality = int.Parse(InputValue);
                                            // Bands are 0 to 59, 60 to 74 and 75 to 100. For
                                            // example, 59 is graded difference, 60 middle and 75
                                            // excellent. Negative numbers or values above 100
                                            // match no band and leave the value blank.
                                            if (0 <= quality && quality < 60)
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.difference);
                                            }
                                            else if (60 <= quality && quality < 75)
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.middle);
                                            }
                                            else if (75 <= quality && quality <= 100)
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.excellent);
                                            }
                                        }
                                        else if (loopID == 10)
                                        {
                                            // Channel 10 is graded with exactly the same bands as
                                            // channel 5.
                                            int quality = 90;
                                            quality = int.Parse(InputValue);
                                            if (0 <= quality && quality < 60)
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.difference);
                                            }
                                            else if (60 <= quality && quality < 75)
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.middle);
                                            }
                                            else if (75 <= quality && quality <= 100)
                                            {
                                                v1.Text = Language.StringByID(R.MyInternationalizationString.excellent);
                                            }
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            catch
                            {
                                // Any conversion failure skips only the rest of this input. The
                                // row, already showing the device name, stays in the list.
                                continue;
                            }
                            break;
                        case 3:
                            // Resolves a nested logic by comparing the raw sid text, not the
                            // parsed number. A stored sid differing only in letter case or leading
                            // zeros will therefore not match, even though both parse to the same
                            // value.
                            Logic logic = superGateWay.Logics.Find(obj => obj.sid == tempSid);
                            if (logic == null)
                            {
                                continue;
                            }
                            v.Text = logic.name;
                            // "1" shows the enabled label. Any other value, including "0" or "",
                            // shows disable.
                            if (InputValue == "1")
                            { v1.Text = Language.StringByID(R.MyInternationalizationString.open1); }
                            else
                            { v1.Text = Language.StringByID(R.MyInternationalizationString.disable); }
                            break;
                        // Kinds other than 1 and 3, including scenes (kind 2), leave this input's
                        // row with both columns empty.
                        default:
                            break;
                    }
                }
            }
            // Header row for the targets section. It is added after conditionList, so it always
            // sits below every condition row.
            Shared.RowLayout targetRow = new Shared.RowLayout() { Height = Shared.Application.GetRealHeight(100), BackgroundColor = 4281479730 };
            bodyView.AddChidren(targetRow);

            // Starts at zero height and grows as each Output is read below.
            Shared.VerticalScrolViewLayout targetList = new Shared.VerticalScrolViewLayout() { Height = 0, BackgroundColor = uint.MaxValue };
            bodyView.AddChidren(targetList);

            // Section title text, placed at X 40 like the condition header.
            Shared.Button targetTitle = new Shared.Button() { TextSize = 16F, TextAlignment = Shared.TextAlignment.CenterVertical, X = Shared.Application.GetRealWidth(40), Gravity = Shared.Gravity.CenterVertical , TextID=R.MyInternationalizationString.Implementationgoals };
            targetRow.AddChidren(targetTitle);
            Shared.Button AddOutputButton1 = new Shared.Button() { Width = Shared.Application.GetRealWidth(72), Height = Shared.Application.GetRealHeight(58), UnSelectedImagePath = "MusicIcon/add.png", X = Shared.Application.GetRealWidth(525), Gravity = Shared.Gravity.CenterVertical };
            // Plus icon drawn at the right end of the target header.
            targetRow.AddChidren(AddOutputButton1);//加号
            // Outputs are shown in list order. Within each output, its objects keep their own
            // order, so the rows follow the stored sequence.
            foreach (Output output in logicedit.output)
            {
                // This height is added up over every Output, one 100-unit row per object.
                targetList.Height += Shared.Application.GetRealHeight((100 * (output.objects.Count)));

                // Each target is a loose key/value map. sid, value and delay are read only if
                // present.
                foreach (Dictionary<string, object> objects in output.objects)
                {
                    // An object without a "sid" key gets no row, but its 100 units were already
                    // added to the list height.
                    if (objects.ContainsKey("sid"))
                    {
                        // A null sid value leaves tempSid null. It passes the empty check, and
                        // Convert.ToUInt64 returns 0 for a null string, so such an object ends up
                        // in the default case with a blank row.
                        tempSid = objects["sid"]?.ToString();
                        if (tempSid != "")
                        {
                            // Parsed the same way as the input sids. Invalid hex throws out of
                            // Show.
                            ulong sid = Convert.ToUInt64(tempSid, 16);
                            byte barrier = Convert.ToByte((sid >> 60) & 0xF);
                            // Missing "value" or "delay" keys leave these as "", which shows as
                            // close, blank or no delay depending on the device branch.
                            string obj_delay = "";
                            string obj_value = "";
                            if (objects.ContainsKey("value"))
                            {
                                obj_value = objects["value"]?.ToString();
                            }
                            if (objects.ContainsKey("delay"))
                            {
                                obj_delay = objects["delay"]?.ToString();
                            }
                            // The row is added before the lookup, as in the inputs loop, so an
                            // unresolved target leaves an empty row.
                            Shared.RowLayout f3 = new Shared.RowLayout() { Height = Shared.Application.GetRealHeight(100), BackgroundColor = 4283453520 };
                            targetList.AddChidren(f3);
                            Shared.Button name = new Shared.Button() { X = Shared.Application.GetRealWidth(40), Width = Shared.Application.GetRealWidth(300), TextAlignment = Shared.TextAlignment.CenterVertical, Gravity = Shared.Gravity.CenterVertical };

                            f3.AddChidren(name);

                            // Delay column between the name and value columns, drawn in its own
                            // text colour and left empty when there is no delay.
                            Shared.Button btnsec = new Shared.Button() { Width = Shared.Application.GetRealWidth(150), Height = Shared.Application.GetRealHeight(50), X = Shared.Application.GetRealWidth(300), Y = Shared.Application.GetRealHeight(25), TextAlignment = Shared.TextAlignment.Center, TextColor = 4291611852 };
                            f3.AddChidren(btnsec);
                            // No delay label is shown for "" or "0". Any other text must parse as
                            // an integer, or int.Parse throws out of Show, since this is outside
                            // the try.
                            if (obj_delay != "" && obj_delay != "0")
                            {
                                // Integer division by 10 drops the remainder. For example, "25"
                                // shows "2s", "5" shows "0s" and "100" shows "10s".
                                int seconds =int.Parse(obj_delay) / 10;
                                btnsec.Text = seconds.ToString() + "s";
                            }
                            // Value column at X 500, matching the input rows.
                            Shared.Button typename = new Shared.Button() { Width = Shared.Application.GetRealWidth(130), Height = Shared.Application.GetRealHeight(100), Gravity = Shared.Gravity.CenterVertical, X = Shared.Application.GetRealWidth(500) };
                            f3.AddChidren(typename);
                            switch (barrier)
                            {
                                // Same bit layout as the inputs. Bits 40 to 47 go into the key in
                                // the same position as linkID there, so both loops build identical
                                // keys for the same sid.
                                case 1:
                                    byte RoomID = Convert.ToByte((sid >> 40) & 0xFF);
                                    byte SubDevId = Convert.ToByte((sid >> 32) & 0xFF);
                                    byte loopType = Convert.ToByte((sid >> 24) & 0xFF);
                                    byte loopID = Convert.ToByte((sid >> 16) & 0xFF);
                                    uint deviceID = Convert.ToUInt32(sid & 0xFFFF);
                                    // Same key form as the conditions: with the earlier example
                                    // sid it is "5_3_7".
                                    string commonLoopID = RoomID + "_" + SubDevId + "_" + deviceID;
                                    string Type= Logic.devicetype(loopType, loopID);
                                    SuperGateWayCommon common = superGateWay.Commons.Find(obj => obj.Type.ToString() == Type && obj.CommonLoopID == commonLoopID);
                                    // Unknown targets keep an empty row, with only the delay
                                    // column possibly filled.
                                    if (common == null)
                                    {
                                        continue;
                                    }
                                    // The name is set before the try, so a conversion failure
                                    // still leaves the target's name visible.
                                    name.Text = common.Name;
                                    try
                                    {
                                        // Labels follow the same rules as in the conditions
                                        // section, but they read obj_value. A missing value key
                                        // therefore falls into the not-"1" branches.
                                        switch (common.Type)
                                        {
                                            case DeviceType.CurtainModel:
                                                // Exact match on "1" gives open. Everything else,
                                                // including a missing value, gives close.
                                                if (obj_value == "1")
                                                {
                                                    typename.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                }
                                                else
                                                {
                                                    typename.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                }
                                                break;
                                            case DeviceType.CurtainRoller:
                                                // Shown as stored with a percent sign, with no range
                                                // check.
                                                typename.Text = obj_value + "%";
                                                break;
                                            case DeviceType.LightDimming:
                                                typename.Text = obj_value + "%";
                                                break;
                                            case DeviceType.LightSwitch:
                                                if (obj_value == "1")
                                                {
                                                    typename.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                }
                                                else
                                                {
                                                    typename.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                }
                                                break;
                                            case DeviceType.HVAC:
                                                // Same HVAC channel mapping as for inputs: 0 is
                                                // on/off, 1 is mode, and 3 and 5 are percentages.
                                                if (loopID == 0)
                                                {
                                                    if (obj_value == "1")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                    }
                                                    else
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                    }
                                                }
                                                else if (loopID == 1)
                                                {
                                                    // Same mode codes 0 to 4 as for inputs. Unknown
                                                    // codes leave typename blank.
                                                    if (obj_value == "0")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.Cool);
                                                    }
                                                    else if (obj_value == "1")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.Heating);
                                                    }
                                                    else if (obj_value == "2")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.Ventila);
                                                    }
                                                    else if (obj_value == "3")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.Auto);
                                                    }
                                                    else if (obj_value == "4")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.Dehumidify);
                                                    }
                                                }
                                                else if (loopID == 3)
                                                {
                                                    typename.Text = obj_value + "%";
                                                }
                                                else if (loopID == 5)
                                                {
                                                    typename.Text = obj_value + "%";
                                                }
                                                break;
                                            case DeviceType.FoolHeat:
                                                // Channel 0 is on/off and channel 2 a temperature
                                                // with a degree sign.
                                                if (loopID == 0)
                                                {
                                                    if (obj_value == "1")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                    }
                                                    else
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                    }
                                                }
                                                else if (loopID == 2)
                                                {
                                                    typename.Text = obj_value + "℃";
                                                }
                                                break;
                                            case DeviceType.FreshAir:
                                                if (loopID == 0)
                                                {
                                                    if (obj_value == "1")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                    }
                                                    else
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                    }
                                                }
                                                else if (loopID == 1)
                                                {
                                                    // Fresh-air mode codes 0 to 3, as in the input
                                                    // section.
                                                    if (obj_value == "0")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.Smart);
                                                    }
                                                    else if (obj_value == "1")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.FreshAir);
                                                    }
                                                    else if (obj_value == "2")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.InternalCirculation);
                                                    }
                                                    else if (obj_value == "3")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.ConstantTemp);
                                                    }
                                                }
                                                break;
                                            case DeviceType.MechanicalSwitch:
                                                if (loopID == 0)
                                                {
                                                    if (obj_value == "1")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                    }
                                                    else
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                    }

                                                }
                                                break;
                                            case DeviceType.AutomaticSwitch:
                                                // Press codes 1 to 4 on channel 1 only.
                                                if (loopID == 1)
                                                {
                                                    if (obj_value == "1")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.singleclick);
                                                    }
                                                    else if (obj_value == "2")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.longpress);
                                                    }
                                                    else if (obj_value == "3")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.longpressrelease);
                                                    }
                                                    else if (obj_value == "4")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.doubleclick);
                                                    }
                                                }
                                                break;
                                            case DeviceType.DryContact:
                                                if (loopID == 0)
                                                {
                                                    if (obj_value == "1")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                    }
                                                    else
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                    }

                                                }
                                                break;
                                            case DeviceType.MusicModel:
                                                if (loopID == 0)
                                                {
                                                    if (obj_value == "1")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.play);
                                                    }
                                                    else if (obj_value == "2")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.pause);
                                                    }
                                                }
                                                else if (loopID == 1)
                                                {
                                                    typename.Text = obj_value + "%";
                                                }
                                                break;
                                            case DeviceType.DoorLock:
                                                // Same three-channel door lock mapping as for
                                                // inputs.
                                                if (loopID == 0)
                                                {
                                                    if (obj_value == "1")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                    }
                                                    else
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                    }
                                                }
                                                else if (loopID == 1)
                                                {
                                                    if (obj_value == "1")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.low);
                                                    }
                                                    else
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.normal);
                                                    }
                                                }
                                                else if (loopID == 2)
                                                {
                                                    if (obj_value == "1")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.trigger);
                                                    }
                                                    else
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.nontrigger);
                                                    }
                                                }
                                                break;
                                            case DeviceType.DoorLockID:
                                                if (loopID == 0)
                                                {
                                                    if (obj_value == "1")
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.trigger);
                                                    }
                                                    else
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.nontrigger);
                                                    }
                                                }
                                                break;
                                            case DeviceType.Sensor:
                                                // Channels 0 and 1 are shown raw with ℃ and %.
                                                // Channels 5 and 10 are graded into bands.
                                                if (loopID == 0)
                                                {
                                                    typename.Text = obj_value + "℃";
                                                }
                                                else if (loopID == 1)
                                                {
                                                    typename.Text = obj_value + "%";
                                                }
                                                else if (loopID == 5)
                                                {
                                                    int quality = 90;
                                                    // A missing or non-integer value makes int.Parse
                                                    // throw, and the catch skips to the next object.
                                                    quality = int.Parse(obj_value);
                                                    // Same 0 to 59, 60 to 74 and 75 to 100 bands as for
                                                    // inputs. Out-of-range numbers leave the label
                                                    // blank.
                                                    if (0 <= quality && quality < 60)
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.difference);
                                                    }
                                                    else if (60 <= quality && quality < 75)
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.middle);
                                                    }
                                                    else if (75 <= quality && quality <= 100)
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.excellent);
                                                    }
                                                }
                                                else if (loopID == 10)
                                                {
                                                    int quality = 90;
                                                    // Channel 10 uses the same grading as channel 5.
                                                    quality = int.Parse(obj_value);
                                                    if (0 <= quality && quality < 60)
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.difference);
                                                    }
                                                    else if (60 <= quality && quality < 75)
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.middle);
                                                    }
                                                    else if (75 <= quality && quality <= 100)
                                                    {
                                                        typename.Text = Language.StringByID(R.MyInternationalizationString.excellent);
                                                    }
                                                }
                                                break;
                                            default:
                                                break;
                                        }

                                    }
                                    catch
                                    {
                                        // Continues with the next object of the same Output. The
                                        // row stays, showing the name and any delay.
                                        continue;
                                    }
                                    break;
                                // Scenes can appear only as targets. They are matched by raw sid
                                // text and show only a name, so their value column stays empty.
                                case 2:
                                    Scene scene = superGateWay.Scenes.Find(obj => obj.sid == tempSid);
                                    if (scene == null)
                                    {
                                        continue;
                                    }
                                    // Scene rows ignore obj_value entirely.
                                    name.Text = scene.name;
                                    break;
                                case 3:
                                    // Target logics are matched on raw sid text, the same way as
                                    // logic conditions.
                                    Logic logic = superGateWay.Logics.Find(obj => obj.sid == tempSid);
                                    if (logic == null)
                                    {
                                        continue;
                                    }
                                    name.Text = logic.name;
                                    // "1" shows the enabled label. Anything else, including a
                                    // missing value, shows disable.
                                    if (obj_value == "1")
                                    { typename.Text = Language.StringByID(R.MyInternationalizationString.open1); }
                                    else
                                    { typename.Text = Language.StringByID(R.MyInternationalizationString.disable); }
                                    break;
                                // Any other kind leaves both the name and value columns blank.
                                default:
                                    break;

                            }
                        }


                    }
                }
            }
            // Repeat-cycle row, added after targetList so it follows the last target.
            Shared.RowLayout repeatRow = new Shared.RowLayout() { Height = Shared.Application.GetRealHeight(100), BackgroundColor = 4281479730 };
            bodyView.AddChidren(repeatRow);
            // Row title showing the cycle label.
            Shared.Button repeatTitle = new Shared.Button() {TextSize = 16F, TextAlignment = Shared.TextAlignment.CenterVertical, X = Shared.Application.GetRealWidth(40),Width= Shared.Application.GetRealWidth(210), Gravity = Shared.Gravity.CenterVertical , TextID=R.MyInternationalizationString.cycle};
            repeatRow.AddChidren(repeatTitle);
            // Holds the formatted cycle text. It is empty when the logic's date has no recognised
            // type.
            Shared.Button btndisplaycycle= new Shared.Button() {TextAlignment = Shared.TextAlignment.CenterVertical, X = Shared.Application.GetRealWidth(250), Width = Shared.Application.GetRealWidth(300), Gravity = Shared.Gravity.CenterVertical };
            repeatRow.AddChidren(btndisplaycycle);
            // Must run after btndisplaycycle exists. It overwrites any text on the button.
            updateweek(btndisplaycycle,logicedit);
            // Arrow icon with separate images for the normal and selected states.
            Shared.Button repeatNext = new Shared.Button() { Width = Shared.Application.GetRealWidth(87), Height = Shared.Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Shared.Application.GetRealWidth(525)};
            repeatRow.AddChidren(repeatNext);
            // Placed at bodyView.Bottom, so it fills the 80 units kept free in bodyView's height.
            Shared.Button actionButton = new Shared.Button() { Height = Shared.Application.GetRealHeight(80), Y = bodyView.Bottom, TextID = R.MyInternationalizationString.complete, TextSize = 16F, BackgroundColor = Theme.ColorHeadBG };
            AddChidren(actionButton);
            // Fires on release, not on press, unlike the back button.
            actionButton.MouseUpEventHandler += (sender, e) =>
            {
                // A new page is made on every tap. This page is not removed, so the new one is
                // added on top of it in the main frame.
                LogicCommunalPage logicCommunalPage = new LogicCommunalPage();
                Shared.SimpleControl.MainPage.MainFrameLayout.AddChidren(logicCommunalPage);
                // Called after the page is attached, with the same gateway and a callback that
                // does nothing.
                logicCommunalPage.Show(superGateWay, () => { });
            };
        }
        /// <summary>
        /// Writes a readable cycle description onto the button from logicedit.date. It reads only
        /// the "type", "week" and "date" entries.
        /// </summary>
        private void updateweek(Shared.Button btndisplaycycle, Logic logicedit)
        {
            // Cleared first, because the weekday branch builds its text by appending and needs to
            // start from empty.
            btndisplaycycle.Text = "";
            // Without a "type" entry, or with a type not listed below, the button stays empty.
            if (logicedit.date.ContainsKey("type"))
            {
                string type = logicedit.date["type"]?.ToString();
                switch (type)
                {
                    case "week":
                        // Serializing and then deserializing turns whatever object holds the
                        // weekday list into a plain int array. A missing or null "week" value
                        // comes back as null here.
                        int[] Weekday = JsonConvert.DeserializeObject<int[]>(JsonConvert.SerializeObject(logicedit.date["week"]));
                        if (Weekday != null)
                        {
                            // Day codes run from 0 for Sunday to 6 for Saturday. Each index is -1
                            // when that day is absent.
                            int sundayIndex =Array.IndexOf(Weekday, 0);
                            int mondayIndex = Array.IndexOf(Weekday, 1);
                            int tuesdayIndex = Array.IndexOf(Weekday, 2);
                            int wednesdayIndex = Array.IndexOf(Weekday, 3);
                            int thursdayIndex = Array.IndexOf(Weekday, 4);
                            int fridayIndex = Array.IndexOf(Weekday, 5);
                            int saturdayIndex = Array.IndexOf(Weekday, 6);
                            // Exactly two entries that include 0 and 6 show the weekend label.
                            // [0,6] matches, while [0,6,6] does not because its length is 3.
                            if (Weekday.Length == 2 && sundayIndex != -1 && saturdayIndex != -1)
                            {
                                btndisplaycycle.Text = Language.StringByID(R.MyInternationalizationString.weekend);
                                // Leaves the switch, so the per-day list is not built.
                                break;
                            }
                            // Exactly five entries that include 1 to 5 show the working-day label.
                            if (Weekday.Length == 5 && mondayIndex != -1 && tuesdayIndex != -1 && wednesdayIndex != -1 && thursdayIndex != -1 && fridayIndex != -1)
                            {
                                btndisplaycycle.Text = Language.StringByID(R.MyInternationalizationString.workingday);
                                break;
                            }
                            // Days are appended in code order starting at 0, so Sunday comes
                            // first. For example, [3,1,0] gives "sun,mon,wed". Duplicates appear
                            // once, and codes outside 0 to 6 are ignored.
                            for (int i = 0; i < 7; i++)
                            {
                                if (Array.IndexOf(Weekday, i) != -1)
                                {
                                    if (i == 1)
                                    {
                                        btndisplaycycle.Text = btndisplaycycle.Text + Language.StringByID(R.MyInternationalizationString.mon) + ",";
                                    }
                                    else if (i == 2)
                                    {
                                        btndisplaycycle.Text = btndisplaycycle.Text + Language.StringByID(R.MyInternationalizationString.tue) + ",";
                                    }
                                    else if (i == 3)
                                    {
                                        btndisplaycycle.Text = btndisplaycycle.Text + Language.StringByID(R.MyInternationalizationString.wed) + ",";
                                    }
                                    else if (i == 4)
                                    {
                                        btndisplaycycle.Text = btndisplaycycle.Text + Language.StringByID(R.MyInternationalizationString.thu) + ",";
                                    }
                                    else if (i == 5)
                                    {
                                        btndisplaycycle.Text = btndisplaycycle.Text + Language.StringByID(R.MyInternationalizationString.frl) + ",";
                                    }
                                    else if (i == 6)
                                    {
                                        btndisplaycycle.Text = btndisplaycycle.Text + Language.StringByID(R.MyInternationalizationString.sat) + ",";
                                    }
                                    else if (i == 0)
                                    {
                                        btndisplaycycle.Text = btndisplaycycle.Text + Language.StringByID(R.MyInternationalizationString.sun) + ",";
                                    }
                                }
                            }
                            // Removes the trailing comma from the last appended day. An empty
                            // array leaves the text as "".
                            btndisplaycycle.Text = btndisplaycycle.Text.TrimEnd(',');
                            break;
                        }
                        // Reached only when the weekday array was null, leaving the text empty.
                        break;
                    case "day":
                        // One-off dates are shown as the stored text, without reformatting.
                        string month_day2 = logicedit.date["date"]?.ToString();
                        btndisplaycycle.Text = month_day2;
                        break;
                    case "every_day":
                        // Every-day cycles show a single localized label and ignore the date
                        // entry.
                        btndisplaycycle.Text = Language.StringByID(R.MyInternationalizationString.everyday);
                        break;
                    case "every_month":
                        // The date must have the form a/b/c-d/e/f. A null date, a missing "-" or
                        // fewer than three slash parts throws out of Show.
                        string month_day1 = logicedit.date["date"]?.ToString();
                        // Takes the third slash field on each side of "-". For example,
                        // "x/1/5-x/1/20" gives 5 and 20.
                        string startDay = month_day1.Split('-')[0].Split('/')[2];
                        string endDay = month_day1.Split('-')[1].Split('/')[2];
                        // With days 5 and 20 this reads monthly, 5, Number, "-", monthly, 20,
                        // Number, each label localized.
                        btndisplaycycle.Text = Language.StringByID(R.MyInternationalizationString.monthly) + startDay + Language.StringByID(R.MyInternationalizationString.Number) + "-" + Language.StringByID(R.MyInternationalizationString.monthly) + endDay + Language.StringByID(R.MyInternationalizationString.Number);
                        break;
                    case "every_year":
                        // Same a/b/c-d/e/f form as the monthly case, with the same throwing
                        // behaviour on shorter text.
                        string month_day3 = logicedit.date["date"]?.ToString();
                        // Keeps the second and third slash fields, dropping the first. For
                        // example, "x/3/1-x/4/15" gives "3/1" and "4/15", shown as "3/1-4/15".
                        string startDate = month_day3.Split('-')[0].Split('/')[1] + "/" + month_day3.Split('-')[0].Split('/')[2];
                        string endDate = month_day3.Split('-')[1].Split('/')[1] + "/" + month_day3.Split('-')[1].Split('/')[2];
                        btndisplaycycle.Text = startDate + "-" + endDate;
                        break;

                }


            }
        }
    }
}
