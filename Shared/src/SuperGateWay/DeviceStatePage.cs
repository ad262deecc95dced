/*
 * Builds a full-screen page where the user picks the state that one gateway device should be
 * driven to as a logic output, or reopens such a state to change it. Show reads the device type
 * from SuperGateWayCommon and builds rows, seek bars or bottom pickers for that type. Every
 * handler writes into one shared dictionary holding a "sid", found by Sid from the device's
 * functions by channel byte, and a "value". That dictionary is wrapped in an Output created up
 * front. The complete button passes the Output to Logic.CurrentLogic.AddOutput only after a
 * handler has set SelectedDeviceStatus to "yes". When IsDeviceEditor is set before Show, the
 * current logic's outputs are scanned first so the stored row or number can be preselected.
 */
using System;
using System.Collections.Generic;
using Shared;
using Shared.SimpleControl;
using R = Shared.SimpleControl.R;
namespace SuperGateWay
{
    /// <summary>
    /// Show attaches every view to this instance, and the lambdas it creates capture its locals, so
    /// those locals live as long as the views do. The page removes itself from its parent when the
    /// user taps back or completes.
    /// </summary>
    public class DeviceStatePage : FrameLayout
    {
        /// <summary>
        /// Set to true before calling Show to reopen an existing output. Show then scans
        /// Logic.CurrentLogic.output for this device and preselects the stored state. The flag is
        /// read twice: while Show builds the rows, and later inside the complete handler. The back
        /// button clears it, and so does a complete in editor mode without a new choice.
        /// </summary>
        public bool IsDeviceEditor = false;

        /// <summary>
        /// Only tags the page. No child views exist until Show runs.
        /// </summary>
        public DeviceStatePage()
        {
            Tag = "Logic";
        }

        /// <summary>
        /// common supplies Type, which picks the switch case, plus Name for the subtitle,
        /// CommonLoopID for the editor match and functions for Sid. superGateWay is not used while
        /// building and is only handed to LogicCommunalPage after complete. The locals declared at
        /// the top are captured by the handler lambdas, so one set is shared by every row and
        /// picker of the chosen case.
        /// </summary>
        public void Show(SuperGateWayCommon common,GateWay superGateWay)
        {
            // The only payload this page produces. Handlers keep at most two keys in it, "sid" and
            // "value", and each new choice rewrites both. Only the last choice made before
            // complete is saved, so one visit yields one output.
            var dictionary = new Dictionary<string, object>() { };// 包
            // Starts as "no", and the complete handler tests it against "yes" to choose between
            // AddOutput and the prompt. Tapping a row that only opens a picker does not change it.
            // The picker's done button, or a direct choice row, sets it.
            string SelectedDeviceStatus = "no";//设备状态选择
            // The dictionary is added here before any choice exists, and handlers later change
            // that same dictionary object. Complete therefore hands over this Output as it stands
            // after the last write; no new Output is built at that point.
            Output outputifon = new Output();//存放包
            outputifon.objects.Add(dictionary);
            // The start value 8 equals none of the channels the editor blocks below test for (0,
            // 1, 2, 3, 5 and 0x0a). A device with no matching stored output therefore gets no
            // channel-based preselection. The scan below overwrites it from a decoded sid.
            byte channel = 8;// 第几个通道
            // Default used when not editing. The FreshAir case resets it to mode 0 unless a
            // stored mode was loaded.
            string statevalue = "25";
            // Walks every object of every output in the current logic, looking for one whose sid
            // belongs to this device. statevalue and channel then describe the earlier saved
            // choice that the cases below redraw.
            if (IsDeviceEditor == true)
            {
                foreach (var lo in Logic.CurrentLogic.output)
                {
                    foreach (var item in lo.objects)
                    {
                        // Objects without a "sid" key are skipped. Values are stored as object, so
                        // the sid is read back through ToString before parsing.
                        if (item.ContainsKey("sid"))
                        {
                            // The null test and the read below use the same ?. expression, so a
                            // null stored under "sid" is skipped here instead of reaching the hex
                            // parse.
                            if (item["sid"]?.ToString()!=null)
                            {
                                string b = item["sid"]?.ToString();
                                Convert.ToUInt64(b, 16);
                                // The sid is hex text of a 64-bit id. Example: "1000010203040005"
                                // gives client 1 from the top nibble, area 1 from bits 40–47,
                                // subarea 2 from bits 32–39, device 3 from bits 24–31, channel 4
                                // from bits 16–23 and loop 5 from bits 0–15, so newloopid becomes
                                // "1_2_5". Bits 48–59 are not read anywhere.
                                UInt64 a = Convert.ToUInt64(b, 16);
                                // Only ids whose top four bits equal 1 are decoded further. Any
                                // other client value leaves statevalue and channel as they were.
                                var client = (byte)((a >> 60) & 0x0F);
                                if (client == 1)
                                {
                                    var area = (byte)((a >> 40) & 0xFF);
                                    var subarea = (byte)((a >> 32) & 0xFF);
                                    var device = (byte)((a >> 24) & 0xFF);
                                    // channel is assigned here, ahead of the match test below, for
                                    // every client-1 sid read. After the loops it holds the
                                    // channel byte of the last such sid seen.
                                    channel = (byte)((a >> 16) & 0xFF);
                                    var loop = (UInt32)((a >> 00) & 0xFFFF);
                                    // Built in the area_subarea_loop form that is compared with
                                    // common.CommonLoopID. The device byte is not part of this
                                    // text and only reaches the test through Logic.devicetype.
                                    string newloopid = area.ToString() + "_" + subarea.ToString() + "_" + loop.ToString();
                                    // Both tests must hold: the text returned by Logic.devicetype
                                    // for this device and channel must equal the name of
                                    // common.Type, and the loop id text must match exactly. The &
                                    // operator on two bools evaluates both sides before combining
                                    // them.
                                    if (Logic.devicetype(device, channel) == common.Type.ToString() & common.CommonLoopID == newloopid)
                                    {
                                        // The stored value is kept as text. Later cases compare it
                                        // with "0", "1" and so on, or turn it into a number with
                                        // int.Parse, which throws a FormatException for text that
                                        // is not a plain integer.
                                        statevalue = item["value"]?.ToString();
                                        // break leaves only the loop over this output's objects.
                                        // The outer loop still visits the remaining outputs, so a
                                        // later matching output replaces statevalue.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Dark page background. Below, the highlight colour 0xffff8c00 marks the chosen row,
            // and 0x00000000, which is fully transparent, clears a row.
            BackgroundColor = 0xff1f1f1f;
            // A 30-unit band at the very top with no handler attached. The title bar starts right
            // under it at Y 30.
            var BtnClose = new Button { Height = Application.GetRealHeight(30) };
            AddChidren(BtnClose);
            //标题框
            var flComplete = new FrameLayout()// Tiaozhuan Only display
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(30)
            };
            // Title bar, 100 units tall, holding the centred title and the back button on its left
            // edge.
            AddChidren(flComplete);
            var btntitle = new Button { TextID = R.MyInternationalizationString.adddevice, TextSize = 17f };
            flComplete.AddChidren(btntitle);
            Button btnBack = new Button
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.LeftCenter,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            flComplete.AddChidren(btnBack);
            // Backing out never touches Logic.CurrentLogic, so the dictionary and any choices in
            // it are simply dropped. IsDeviceEditor is cleared on this instance as the page leaves
            // its parent.
            btnBack.MouseDownEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
                IsDeviceEditor = false;
            };

            // Subtitle strip placed directly under the title bar by reading flComplete.Bottom. The
            // scroll area then stacks under this strip in the same way.
            var flSelectCompleteType = new FrameLayout()
            {
                Y = flComplete.Bottom,
                Height = Application.GetRealHeight(100),
                BackgroundColor = 0xff0f0f0f,
            };
            AddChidren(flSelectCompleteType);
            // The subtitle joins three pieces directly: the localized setup text, the device name
            // and the localized state text. No separator is inserted between them.
            Button stateTitle = new Button
            {
                Text = Language.StringByID(R.MyInternationalizationString.setup) + common.Name + Language.StringByID(R.MyInternationalizationString.state),
                TextSize = 16,
                TextAlignment = TextAlignment.LeftCenter,
                X = Application.GetRealWidth(40)
            };
            flSelectCompleteType.AddChidren(stateTitle);
            // The height removes 130 for the top band and title, 100 for the subtitle strip and 80
            // for the complete button from the design height. With a design height of 1000 the
            // list gets 690 design units, and the complete button placed at its bottom ends
            // exactly at 1000.
            var VerticalScrolViewLayout = new Shared.VerticalScrolViewLayout()
            {
                Y = flSelectCompleteType.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 130 - 100- 80),
                BackgroundColor = 0xff323232,
            };

            AddChidren(VerticalScrolViewLayout);
            // One case per DeviceType fills the list and wires its handlers. A type not listed
            // here falls to default and gets an empty list. Complete can then only show the
            // prompt, or leave without adding in editor mode.
            switch (common.Type)
            {
                // Two rows, open and close, both on the sid whose channel byte is 0. Open writes
                // value 1 and close writes value 0.
                case DeviceType.LightSwitch://灯
                    {
                        var openrowlayout = new RowLayout//开行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(openrowlayout);
                        Button btnopen = new Button
                        {
                            TextID = R.MyInternationalizationString.open,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100),
                            SelectedBackgroundColor = 0xffff8c00,
                        };
                        openrowlayout.AddChidren(btnopen);

                        var closerowlayout = new RowLayout//关行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(closerowlayout);
                        Button btnclose = new Button
                        {
                            TextID = R.MyInternationalizationString.close,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        closerowlayout.AddChidren(btnclose);

                        // The same delegate goes on the row and on its label button, so a tap on
                        // either produces the same write. sid is added only when absent and never
                        // swapped, which works here because both rows use channel 0.
                        EventHandler<MouseEventArgs> openmouseuo = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                // Sid returns an empty string when no function of the device has
                                // channel 0, or when a sid fails to parse. That empty string is
                                // then stored as the sid.
                                dictionary.Add("sid", Sid(common,0));
                            }
                            openrowlayout.BackgroundColor = 0xffff8c00;
                            closerowlayout.BackgroundColor = 0x00000000;
                            // Dictionary.Add throws when the key already exists, while Remove on a
                            // missing key just returns false. Removing first therefore lets the
                            // first tap and every later tap both succeed.
                            dictionary.Remove("value");
                            dictionary.Add("value", 1);
                        };
                        openrowlayout.MouseUpEventHandler += openmouseuo;
                        btnopen.MouseUpEventHandler += openmouseuo;

                        EventHandler<MouseEventArgs> closemouseup = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            closerowlayout.BackgroundColor = 0xffff8c00;
                            openrowlayout.BackgroundColor = 0x00000000;
                            dictionary.Remove("value");
                            dictionary.Add("value", 0);
                        };
                        closerowlayout.MouseUpEventHandler += closemouseup;
                        btnclose.MouseUpEventHandler += closemouseup;
                        // Preselection only recolours the rows. It neither writes the dictionary
                        // nor sets SelectedDeviceStatus, so pressing complete without tapping adds
                        // no new output.
                        if (IsDeviceEditor == true)
                        {
                            // Only the exact text "0" highlights close. Any other stored text,
                            // such as "1", highlights open.
                            if (statevalue == "0")
                            {
                                openrowlayout.BackgroundColor = 0x00000000;
                                closerowlayout.BackgroundColor = 0xffff8c00;
                            }
                            else
                            {
                                closerowlayout.BackgroundColor = 0x00000000;
                                openrowlayout.BackgroundColor = 0xffff8c00;
                            }
                        }
                    }
                    break;
                // A seek bar whose progress becomes the value. It is written against the sid with
                // channel byte 1, not channel 0 as in the switch case.
                case DeviceType.LightDimming://调光
                    {
                        var lightFrameLayout = new FrameLayout()
                        {
                            Height = Application.GetRealHeight(100),
                            BackgroundColor = 0xff4d4d4d,
                        };

                        VerticalScrolViewLayout.AddChidren(lightFrameLayout);
                        HorizontalSeekBar LighthorizontalSeekBar = new HorizontalSeekBar
                        {
                            Width = Application.GetRealWidth(490),
                            Height = Application.GetRealHeight(100),
                            Radius = (uint)Application.GetRealHeight(25),
                            X = Application.GetRealWidth(30),
                            Gravity = Gravity.LeftCenter,
                            ProgressColor = 0xffff8c00,
                        };
                        lightFrameLayout.AddChidren(LighthorizontalSeekBar);

                        // Percentage label to the right of the bar. It starts as "0%" and is
                        // rewritten on every progress change.
                        Button tempvalue = new Button
                        {
                            Width = Application.GetRealWidth(120),
                            Height = Application.GetRealHeight(100),
                            Text = 0 + "%",
                            TextColor = 0xff121212,
                            X = Application.GetRealWidth(540),
                        };
                        lightFrameLayout.AddChidren(tempvalue);
                        // Fires on each progress change, so dragging keeps rewriting the value,
                        // and the position at the moment complete is pressed is what gets saved.
                        // Example: dragging to 40 stores the integer 40 and shows "40%".
                        LighthorizontalSeekBar.ProgressChanged += (sender1, e1) =>
                        {
                            SelectedDeviceStatus = "yes";
                            if (dictionary.ContainsKey("sid")== false)
                            {
                                dictionary.Add("sid", Sid(common, 1));
                            }
                            tempvalue.Text = LighthorizontalSeekBar.Progress.ToString() + "%";
                            dictionary.Remove("value");
                            dictionary.Add("value", LighthorizontalSeekBar.Progress);
                        };
                        // Here the stored text itself is the level. A stored "55" puts the bar at
                        // 55 and the label at "55%". Unlike the multi-row cases, channel is not
                        // checked.
                        if (IsDeviceEditor == true)
                        {
                            LighthorizontalSeekBar.Progress = int.Parse(statevalue);
                            tempvalue.Text = LighthorizontalSeekBar.Progress.ToString() + "%";
                        }
                    }
                    break;

                #region 窗帘双控
                // Same two-row layout as LightSwitch, on channel 0, with open storing 1 and close
                // storing 0.
                case DeviceType.CurtainModel:
                    {
                        var openrowlayout = new RowLayout//开行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(openrowlayout);
                        Button btnopen = new Button
                        {
                            TextID = R.MyInternationalizationString.open,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100),
                            SelectedBackgroundColor = 0xffff8c00,
                        };
                        openrowlayout.AddChidren(btnopen);

                        var closerowlayout = new RowLayout//关行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(closerowlayout);
                        Button btnclose = new Button
                        {
                            TextID = R.MyInternationalizationString.close,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        closerowlayout.AddChidren(btnclose);

                        // These handlers add sid only when absent, as in LightSwitch. A later
                        // close tap therefore keeps the channel-0 sid and changes only the value
                        // from 1 to 0.
                        EventHandler<MouseEventArgs> openmouseuo = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            openrowlayout.BackgroundColor = 0xffff8c00;
                            closerowlayout.BackgroundColor = 0x00000000;
                            dictionary.Remove("value");
                            dictionary.Add("value", 1);
                        };
                        openrowlayout.MouseUpEventHandler += openmouseuo;
                        btnopen.MouseUpEventHandler += openmouseuo;

                        EventHandler<MouseEventArgs> closemouseup = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            closerowlayout.BackgroundColor = 0xffff8c00;
                            openrowlayout.BackgroundColor = 0x00000000;
                            dictionary.Remove("value");
                            dictionary.Add("value", 0);
                        };
                        closerowlayout.MouseUpEventHandler += closemouseup;
                        btnclose.MouseUpEventHandler += closemouseup;
                        // A stored "0" highlights close, and any other text highlights open. As
                        // with the switch, nothing is written until a row is tapped.
                        if (IsDeviceEditor == true)
                        {
                            if (statevalue == "0")
                            {
                                closerowlayout.BackgroundColor = 0xffff8c00;
                                openrowlayout.BackgroundColor = 0x00000000;
                            }
                            else
                            {
                                openrowlayout.BackgroundColor = 0xffff8c00;
                                closerowlayout.BackgroundColor = 0x00000000;
                            }
                        }
                    }
                    break;
                    #endregion
                    #region 窗帘单控
                // Same seek bar pattern as LightDimming, on the channel-1 sid. Setting
                // SelectedDeviceStatus after the sid changes nothing, because both steps run in
                // one handler call.
                case DeviceType.CurtainRoller://窗帘单控
                    {
                        var curtainFrameLayout = new FrameLayout()
                        {
                            Height = Application.GetRealHeight(100),
                            BackgroundColor = 0xff4d4d4d,
                        };

                        VerticalScrolViewLayout.AddChidren(curtainFrameLayout);
                        HorizontalSeekBar curtainhorizontalSeekBar = new HorizontalSeekBar
                        {
                            Width = Application.GetRealWidth(490),
                            Height = Application.GetRealHeight(100),
                            Radius = (uint)Application.GetRealHeight(25),
                            X = Application.GetRealWidth(30),
                            Gravity = Gravity.LeftCenter,
                            ProgressColor = 0xffff8c00,
                        };
                        curtainFrameLayout.AddChidren(curtainhorizontalSeekBar);

                        Button tempvalue = new Button
                        {
                            Width = Application.GetRealWidth(120),
                            Height = Application.GetRealHeight(100),
                            Text = 0 + "%",
                            TextColor = 0xff121212,
                            X = Application.GetRealWidth(540),
                        };
                        curtainFrameLayout.AddChidren(tempvalue);

                        // The label and the value both follow the bar. A curtain dragged to 75
                        // shows "75%" and stores 75 as an int.
                        curtainhorizontalSeekBar.ProgressChanged += (sender1, e1) =>
                        {
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid",Sid(common, 1));
                            }
                            SelectedDeviceStatus = "yes";
                            tempvalue.Text = curtainhorizontalSeekBar.Progress.ToString() + "%";
                            dictionary.Remove("value");
                            dictionary.Add("value", curtainhorizontalSeekBar.Progress);
                        };
                        if (IsDeviceEditor == true)
                        {
                            // Puts the bar at the stored number, so reopening shows the earlier
                            // level. An empty or non-numeric value stops Show with a
                            // FormatException at this line.
                            curtainhorizontalSeekBar.Progress = int.Parse(statevalue);
                            tempvalue.Text = curtainhorizontalSeekBar.Progress.ToString() + "%";
                        }
                    }
                    #endregion
                    break;
                // Rows for power, set temperature and mode, each on its own channel: power on 0
                // with 1 or 0, temperature on 3 and mode on 1. Since the payload holds only one
                // sid, each handler swaps out another channel's sid. Tapping open and then setting
                // 26° therefore saves only the temperature output.
                case DeviceType.HVAC://空调
                    {
                        var openrowlayout = new RowLayout//开行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(openrowlayout);
                        Button btnopen = new Button
                        {
                            TextID = R.MyInternationalizationString.open,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100),
                            SelectedBackgroundColor = 0xffff8c00,
                        };
                        openrowlayout.AddChidren(btnopen);

                        var closerowlayout = new RowLayout//关行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(closerowlayout);
                        Button btnclose = new Button
                        {
                            TextID = R.MyInternationalizationString.close,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        closerowlayout.AddChidren(btnclose);

                        var currenttemperaturerow = new RowLayout//当前温度行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        Button btncurrenttemperature = new Button
                        {
                            TextID = R.MyInternationalizationString.currenttemperature,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        currenttemperaturerow.AddChidren(btncurrenttemperature);

                        var temperaturerow = new RowLayout//温度行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(temperaturerow);
                        Button btnactemperature = new Button
                        {
                            TextID = R.MyInternationalizationString.actemperature,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        temperaturerow.AddChidren(btnactemperature);

                        // Shows the chosen set point as "N°" after the picker's done button, or
                        // the stored one in editor mode. It stays empty until then.
                        var btnSelectedtemperature = new Button
                        {
                            X = Application.GetRealWidth(540),
                            Width = Application.GetRealWidth(80),
                            Height = Application.GetRealHeight(100)
                        };
                        temperaturerow.AddChidren(btnSelectedtemperature);

                        var moderow = new RowLayout//模式行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(moderow);
                        Button btnmode = new Button
                        {
                            TextID = R.MyInternationalizationString.Mode,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        moderow.AddChidren(btnmode);

                        // Mode icon on the mode row. ACupdateModeImage gives it an image when the
                        // mode picker opens, when its done button runs, or when a stored mode is
                        // loaded.
                        var btnModeIcon = new Button()
                        {
                            X = Application.GetRealWidth(520),
                            Width = Application.GetRealWidth(105),
                            Height = Application.GetRealHeight(105)
                        };
                        moderow.AddChidren(btnModeIcon);

                        // Besides the power write, the handler clears every other row's highlight,
                        // because only one choice is kept at a time.
                        EventHandler<MouseEventArgs> openmouseuo = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            openrowlayout.BackgroundColor = 0xffff8c00;
                            closerowlayout.BackgroundColor = 0x00000000;
                            currenttemperaturerow.BackgroundColor = 0x00000000;
                            temperaturerow.BackgroundColor = 0x00000000;
                            moderow.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            // sid may still hold a temperature or mode id from an earlier choice.
                            // Comparing it with Sid(common, 0) and swapping when different keeps
                            // sid and value on the same channel.
                            if (dictionary["sid"]?.ToString() != Sid(common, 0))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 1);
                        };
                        openrowlayout.MouseUpEventHandler += openmouseuo;
                        btnopen.MouseUpEventHandler += openmouseuo;

                        EventHandler<MouseEventArgs> closemouseup = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            closerowlayout.BackgroundColor = 0xffff8c00;
                            openrowlayout.BackgroundColor = 0x00000000;
                            currenttemperaturerow.BackgroundColor = 0x00000000;
                            temperaturerow.BackgroundColor = 0x00000000;
                            moderow.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 0))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 0);
                        };
                        closerowlayout.MouseUpEventHandler += closemouseup;
                        btnclose.MouseUpEventHandler += closemouseup;

                        // The picker opened here shows a title and a done button only. Neither
                        // writes the dictionary or SelectedDeviceStatus, so this path changes the
                        // highlighting and nothing else.
                        EventHandler<MouseEventArgs> currenttemperaturemouseup = (object sender, MouseEventArgs e) =>
                        {
                            closerowlayout.BackgroundColor = 0x00000000;
                            openrowlayout.BackgroundColor = 0x00000000;
                            currenttemperaturerow.BackgroundColor = 0xffff8c00;
                            temperaturerow.BackgroundColor = 0x00000000;
                            moderow.BackgroundColor = 0x00000000;
                            // A transparent layer covering the page. Tapping it removes the layer
                            // and the panel inside it, which dismisses the picker without saving.
                            FrameLayout flMain = new FrameLayout
                            {
                                BackgroundColor = 0x00000000
                            };
                            AddChidren(flMain);
                            flMain.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                flMain.RemoveFromParent();
                            };
                            // A white panel 320 units tall, docked at the bottom because its Y is
                            // the design height minus 320.
                            var flroom = new FrameLayout()
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Height = Application.GetRealHeight(320),
                                BackgroundColor = 0xffffffff
                            };
                            flMain.AddChidren(flroom);

                            // The done button sits on the panel's top edge at X 540. Its only
                            // action is to close the layer.
                            Button btnenter = new Button//完成
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Width = Application.GetRealWidth(100),
                                Height = Application.GetRealHeight(50),
                                Text = Language.StringByID(R.MyInternationalizationString.complete),
                                X = Application.GetRealWidth(540)
                            };
                            flMain.AddChidren(btnenter);
                            btnenter.MouseUpEventHandler += (object sender2, MouseEventArgs e2) =>
                            {
                                flMain.RemoveFromParent();
                            };

                            var btntemperature = new Button//当前温度
                            {
                                Y = Application.GetRealHeight(20),
                                Width = Application.GetRealWidth(300),
                                Height = Application.GetRealHeight(80),
                                X = Application.GetRealWidth(170),
                                TextID = R.MyInternationalizationString.Selectiontemperature,
                                TextColor = 0xff121212,
                                TextSize = 16,
                            };
                            flroom.AddChidren(btntemperature);
                        };
                        currenttemperaturerow.MouseUpEventHandler += currenttemperaturemouseup;
                        btncurrenttemperature.MouseUpEventHandler += currenttemperaturemouseup;

                        // Declared outside the picker handler, so the value survives closing and
                        // reopening the picker. Editor mode seeds it from a stored channel-3
                        // value; otherwise it starts at 25.
                        int Temperature = 25; //温度
                        // Each opening builds a new overlay and panel. The arrows change
                        // Temperature and the panel label at once, but only done copies the value
                        // to the row label and the dictionary.
                        EventHandler<MouseEventArgs> temperaturemouseup = (object sender, MouseEventArgs e) =>
                        {
                            closerowlayout.BackgroundColor = 0x00000000;
                            openrowlayout.BackgroundColor = 0x00000000;
                            currenttemperaturerow.BackgroundColor = 0x00000000;
                            temperaturerow.BackgroundColor = 0xffff8c00;
                            moderow.BackgroundColor = 0x00000000;
                            FrameLayout flMain = new FrameLayout
                            {
                                BackgroundColor = 0x00000000
                            };
                            AddChidren(flMain);
                            flMain.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                flMain.RemoveFromParent();
                            };
                            var flroom = new FrameLayout()
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Height = Application.GetRealHeight(320),
                                BackgroundColor = 0xffffffff
                            };
                            flMain.AddChidren(flroom);
                            //完成按钮
                            Button btnenter = new Button
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Width = Application.GetRealWidth(100),
                                Height = Application.GetRealHeight(50),
                                Text = Language.StringByID(R.MyInternationalizationString.complete),
                                X = Application.GetRealWidth(540)
                            };
                            flMain.AddChidren(btnenter);
                            btnenter.MouseUpEventHandler += (object sender2, MouseEventArgs e2) =>
                            {
                                // done writes against the channel-3 sid. Example: from 25, three
                                // taps on plus followed by done show "28°" on the row and store
                                // the integer 28.
                                SelectedDeviceStatus = "yes";
                                flMain.RemoveFromParent();
                                btnSelectedtemperature.Text = Temperature.ToString() + "°";
                                if (dictionary.ContainsKey("sid") == false)
                                {
                                    dictionary.Add("sid", Sid(common, 3));
                                }
                                if (dictionary["sid"]?.ToString() != Sid(common, 3))
                                {
                                    dictionary.Remove("sid");
                                    dictionary.Add("sid", Sid(common, 3));
                                }
                                dictionary.Remove("value");
                                dictionary.Add("value", Temperature);
                            };
                            var btntemperature = new Button//当前温度
                            {
                                Y = Application.GetRealHeight(20),
                                Width = Application.GetRealWidth(300),
                                Height = Application.GetRealHeight(80),
                                X = Application.GetRealWidth(170),
                                TextID = R.MyInternationalizationString.acSelectiontemperature,
                                TextColor = 0xff121212,
                                TextSize = 16,
                            };
                            flroom.AddChidren(btntemperature);
                            var btnReduceTemperature = new Button//减少按钮
                            {
                                Width = Application.GetRealWidth(94),
                                Height = Application.GetRealHeight(94),
                                X = Application.GetRealWidth(106),
                                Y = Application.GetRealHeight(120),
                                UnSelectedImagePath = "AC/AC-.png",
                                SelectedImagePath = "AC/AC-Selected.png"
                            };
                            flroom.AddChidren(btnReduceTemperature);
                            var btnActemperature = new Button//空调温度
                            {
                                Width = Application.GetRealWidth(100),
                                Height = Application.GetRealHeight(94),
                                X = Application.GetRealWidth(260),
                                Y = Application.GetRealHeight(120),
                                Text = Temperature.ToString() + "°",
                                TextColor = 0xff121212,
                                TextSize = 16
                            };
                            // The panel label starts from Temperature, so a value changed during
                            // an earlier opening and then dismissed shows up again here.
                            flroom.AddChidren(btnActemperature);
                            var btnAddTemperature = new Button//增加按钮
                            {
                                Width = Application.GetRealWidth(94),
                                Height = Application.GetRealHeight(94),
                                X = Application.GetRealWidth(450),
                                Y = Application.GetRealHeight(120),
                                UnSelectedImagePath = "AC/AC+.png",
                                SelectedImagePath = "AC/AC+Selected.png"
                            };
                            flroom.AddChidren(btnAddTemperature);

                            // Lower bound 16. At 16 a tap leaves the value unchanged and only
                            // redraws the label.
                            btnReduceTemperature.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnReduceTemperature.IsSelected = false;
                                if (Temperature > 16)
                                {
                                    Temperature--;
                                }
                                btnActemperature.Text = Temperature.ToString() + "°";
                            };
                            // Pressing selects the button, which shows its SelectedImagePath, and
                            // releasing deselects it again, giving a pressed look for the duration
                            // of the touch.
                            btnReduceTemperature.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnReduceTemperature.IsSelected = true;
                            };
                            btnAddTemperature.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnAddTemperature.IsSelected = false;
                                // Upper bound 30, so together with the lower check the set point
                                // stays within 16–30.
                                if (Temperature < 30)
                                {
                                    Temperature++;
                                }
                                btnActemperature.Text = Temperature.ToString() + "°";
                            };
                            btnAddTemperature.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnAddTemperature.IsSelected = true;
                            };
                        };
                        btnactemperature.MouseUpEventHandler += temperaturemouseup;
                        temperaturerow.MouseUpEventHandler += temperaturemouseup;

                        //模式设置
                        int acMode = 0;
                        // acMode lives outside this handler, so a mode chosen earlier carries into
                        // the next opening. The panel mirrors the row's layout: a minus and a plus
                        // button around a mode icon.
                        EventHandler<MouseEventArgs> modemouseup = (object sender, MouseEventArgs e) =>
                        {
                            closerowlayout.BackgroundColor = 0x00000000;
                            openrowlayout.BackgroundColor = 0x00000000;
                            currenttemperaturerow.BackgroundColor = 0x00000000;
                            temperaturerow.BackgroundColor = 0x00000000;
                            moderow.BackgroundColor = 0xffff8c00;
                            FrameLayout flMain = new FrameLayout
                            {
                                BackgroundColor = 0x00000000
                            };
                            AddChidren(flMain);
                            flMain.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                flMain.RemoveFromParent();
                            };
                            var flroom = new FrameLayout()
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Height = Application.GetRealHeight(320),
                                BackgroundColor = 0xff2f2f2f
                            };
                            flMain.AddChidren(flroom);
                            //完成按钮
                            Button btnenter = new Button
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Width = Application.GetRealWidth(100),
                                Height = Application.GetRealHeight(50),
                                Text = Language.StringByID(R.MyInternationalizationString.complete),
                                X = Application.GetRealWidth(540)
                            };
                            flMain.AddChidren(btnenter);

                            var btntemperature = new Button//当前模式
                            {
                                Y = Application.GetRealHeight(20),
                                Width = Application.GetRealWidth(300),
                                Height = Application.GetRealHeight(80),
                                X = Application.GetRealWidth(170),
                                TextID = R.MyInternationalizationString.selectedmode,
                                TextColor = 0xff121212,
                                TextSize = 16
                            };
                            flroom.AddChidren(btntemperature);

                            var btnReduceTemperature = new Button()//减少按钮
                            {
                                Width = Application.GetRealWidth(94),
                                Height = Application.GetRealHeight(94),
                                X = Application.GetRealWidth(106),
                                Y = Application.GetRealHeight(120),
                                UnSelectedImagePath = "AC/AC-.png",
                                SelectedImagePath = "AC/AC-Selected.png"
                            };
                            flroom.AddChidren(btnReduceTemperature);

                            var btnmodeic = new Button
                            {
                                Y = Application.GetRealHeight(107),
                                X = Application.GetRealWidth(260),
                                Width = Application.GetRealWidth(105),
                                Height = Application.GetRealHeight(105)
                            };
                            flroom.AddChidren(btnmodeic);

                            var btnAddTemperature = new Button//增加按钮
                            {
                                Width = Application.GetRealWidth(94),
                                Height = Application.GetRealHeight(94),
                                X = Application.GetRealWidth(450),
                                Y = Application.GetRealHeight(120),
                                UnSelectedImagePath = "AC/AC+.png",
                                SelectedImagePath = "AC/AC+Selected.png"
                            };
                            flroom.AddChidren(btnAddTemperature);

                            // Called when the picker opens, before done. Opening therefore also
                            // redraws the row icon from the current acMode.
                            ACupdateModeImage(acMode, btnModeIcon, btnmodeic);
                            btnenter.MouseUpEventHandler += (object sender2, MouseEventArgs e2) =>
                            {
                                // done stores acMode as the value on the channel-1 sid and redraws
                                // the row icon. Dismissing through the overlay leaves acMode
                                // changed but unsaved, and the row icon keeps the old mode until
                                // the next opening.
                                SelectedDeviceStatus = "yes";
                                flMain.RemoveFromParent();
                                ACupdateModeImage(acMode, btnModeIcon, btnmodeic);
                                // Both branches end in the same state, with value equal to acMode.
                                if (dictionary.ContainsKey("value"))
                                {
                                    dictionary.Remove("value");
                                    dictionary.Add("value", acMode);
                                }
                                else
                                {
                                    dictionary.Add("value", acMode);
                                }
                                if (dictionary.ContainsKey("sid") == false)
                                {
                                    dictionary.Add("sid", Sid(common, 1));
                                }
                                if (dictionary["sid"]?.ToString() != Sid(common, 1))
                                {
                                    dictionary.Remove("sid");
                                    dictionary.Add("sid", Sid(common, 1));
                                }
                            };
                            // The minus arrow steps forward through 0→1→2→3→4→0, the same way as
                            // plus. A value outside 0–4, which can only come from a stored mode,
                            // restarts at 0.
                            btnReduceTemperature.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnReduceTemperature.IsSelected = false;
                                switch (acMode)
                                {
                                    case 0:
                                        acMode = 1;
                                        break;
                                    case 1:
                                        acMode = 2;
                                        break;
                                    case 2:
                                        acMode = 3;
                                        break;
                                    case 3:
                                        acMode = 4;
                                        break;
                                    case 4:
                                        acMode = 0;
                                        break;
                                    default:
                                        acMode = 0;
                                        break;
                                }
                                // The new unattached Button receives the row icon update and is
                                // discarded, so while browsing only the panel icon changes.
                                ACupdateModeImage(acMode, new Button(), btnmodeic);
                            };
                            btnReduceTemperature.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnReduceTemperature.IsSelected = true;
                            };
                            btnAddTemperature.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnAddTemperature.IsSelected = false;
                                switch (acMode)
                                {
                                    case 0:
                                        acMode = 1;
                                        break;
                                    case 1:
                                        acMode = 2;
                                        break;
                                    case 2:
                                        acMode = 3;
                                        break;
                                    case 3:
                                        acMode = 4;
                                        break;
                                    case 4:
                                        acMode = 0;
                                        break;
                                    default:
                                        acMode = 0;
                                        break;
                                }
                                ACupdateModeImage(acMode, new Button(), btnmodeic);
                            };
                            btnAddTemperature.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnAddTemperature.IsSelected = true;
                            };
                        };
                        moderow.MouseUpEventHandler += modemouseup;
                        btnmode.MouseUpEventHandler += modemouseup;
                        // The highlighted row follows channel, the channel byte of the scanned
                        // sid: 0 for power, 3 for temperature, 1 for mode. Any other channel,
                        // including the start value 8, leaves all rows plain.
                        if (IsDeviceEditor == true)
                        {
                            if (channel == 0x00)
                            {
                                // Only the text "1" highlights open. Any other stored power value
                                // highlights close.
                                if (statevalue == "1")
                                {
                                    closerowlayout.BackgroundColor = 0x00000000;
                                    openrowlayout.BackgroundColor = 0xffff8c00;
                                    currenttemperaturerow.BackgroundColor = 0x00000000;
                                    temperaturerow.BackgroundColor = 0x00000000;
                                    moderow.BackgroundColor = 0x00000000;
                                }
                                else
                                {
                                    closerowlayout.BackgroundColor = 0xffff8c00;
                                    openrowlayout.BackgroundColor = 0x00000000;
                                    currenttemperaturerow.BackgroundColor = 0x00000000;
                                    temperaturerow.BackgroundColor = 0x00000000;
                                    moderow.BackgroundColor = 0x00000000;
                                }
                            }
                            else if (channel == 0x03)
                            {
                                closerowlayout.BackgroundColor = 0x00000000;
                                openrowlayout.BackgroundColor = 0x00000000;
                                currenttemperaturerow.BackgroundColor = 0x00000000;
                                temperaturerow.BackgroundColor = 0xffff8c00;
                                moderow.BackgroundColor = 0x00000000;
                                // Seeds the picker so it reopens at the stored set point. A stored
                                // "22" gives Temperature 22 and a row label of "22°".
                                Temperature = int.Parse(statevalue);
                                btnSelectedtemperature.Text = statevalue + "°";
                            }
                            else if (channel == 0x01)
                            {
                                closerowlayout.BackgroundColor = 0x00000000;
                                openrowlayout.BackgroundColor = 0x00000000;
                                currenttemperaturerow.BackgroundColor = 0x00000000;
                                temperaturerow.BackgroundColor = 0x00000000;
                                moderow.BackgroundColor = 0xffff8c00;
                                // Only the row icon gets the stored mode; the panel does not exist
                                // yet, so a throwaway button takes the second slot. acMode is set
                                // too, so the picker and done start from the stored mode.
                                ACupdateModeImage(int.Parse(statevalue), btnModeIcon, new Button());
                                acMode = int.Parse(statevalue);
                            }
                        }
                    }
                    break;
                // Power rows on channel 0, with 1 or 0, and a temperature row whose picker stores
                // an integer on channel 1.
                case DeviceType.FoolHeat://地暖
                    {
                        var openrowlayout = new RowLayout//开行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(openrowlayout);
                        Button btnopen = new Button
                        {
                            TextID = R.MyInternationalizationString.open,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100),
                            SelectedBackgroundColor = 0xffff8c00,
                        };
                        openrowlayout.AddChidren(btnopen);

                        var closerowlayout = new RowLayout//关行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(closerowlayout);
                        Button btnclose = new Button
                        {
                            TextID = R.MyInternationalizationString.close,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        closerowlayout.AddChidren(btnclose);

                        var rowLayout = new RowLayout//当前温度
                        {
                            Height = Application.GetRealHeight(100)
                        };

                        Button currentTemperature = new Button
                        {
                            TextID = R.MyInternationalizationString.currenttemperature,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        rowLayout.AddChidren(currentTemperature);

                        var btnSelectedtemperature = new Button
                        {
                            X = Application.GetRealWidth(540),
                            Width = Application.GetRealWidth(80),
                            Height = Application.GetRealHeight(100)
                        };
                        rowLayout.AddChidren(btnSelectedtemperature);

                        var temperaturerow = new RowLayout//温度行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(temperaturerow);
                        Button btntemperature = new Button
                        {
                            TextID = R.MyInternationalizationString.foolheattemperature,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        temperaturerow.AddChidren(btntemperature);

                        var btnSelectedtemperature2 = new Button
                        {
                            X = Application.GetRealWidth(540),
                            Width = Application.GetRealWidth(80),
                            Height = Application.GetRealHeight(100)
                        };
                        temperaturerow.AddChidren(btnSelectedtemperature2);

                        // Same swap-and-write pattern as the HVAC power rows, but only three row
                        // highlights are kept in step here.
                        EventHandler<MouseEventArgs> openmouseuo = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            openrowlayout.BackgroundColor = 0xffff8c00;
                            closerowlayout.BackgroundColor = 0x00000000;
                            temperaturerow.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 0))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 1);
                        };
                        openrowlayout.MouseUpEventHandler += openmouseuo;
                        btnopen.MouseUpEventHandler += openmouseuo;

                        EventHandler<MouseEventArgs> closemouseup = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            closerowlayout.BackgroundColor = 0xffff8c00;
                            openrowlayout.BackgroundColor = 0x00000000;
                            temperaturerow.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 0))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 0);
                        };
                        closerowlayout.MouseUpEventHandler += closemouseup;
                        btnclose.MouseUpEventHandler += closemouseup;

                        // Kept outside the picker like the HVAC Temperature, starting at 25.
                        // Editor mode replaces it with a stored channel-1 value.
                        int intvalue = 25; //温度
                        // Opens a white bottom panel with minus and plus arrows around a number
                        // label. intvalue is captured, so changes made during one opening remain
                        // on the next, even without done.
                        EventHandler<MouseEventArgs> temperaturemouseup = (object sender, MouseEventArgs e) =>
                        {
                            closerowlayout.BackgroundColor = 0x00000000;
                            openrowlayout.BackgroundColor = 0x00000000;
                            temperaturerow.BackgroundColor = 0xffff8c00;
                            FrameLayout flMain = new FrameLayout
                            {
                                BackgroundColor = 0x00000000
                            };
                            AddChidren(flMain);
                            flMain.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                flMain.RemoveFromParent();
                            };
                            var flroom = new FrameLayout()
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Height = Application.GetRealHeight(320),
                                BackgroundColor = 0xffffffff
                            };
                            flMain.AddChidren(flroom);
                            Button btnenter = new Button//完成
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Width = Application.GetRealWidth(100),
                                Height = Application.GetRealHeight(50),
                                Text = Language.StringByID(R.MyInternationalizationString.complete),
                                X = Application.GetRealWidth(540)
                            };
                            flMain.AddChidren(btnenter);
                            // done shows the value on the temperature row and stores it against
                            // channel 1. Example: opened at 25, two minus taps and done store 23
                            // and show "23°".
                            btnenter.MouseUpEventHandler += (object sender2, MouseEventArgs e2) =>
                            {
                                SelectedDeviceStatus = "yes";
                                flMain.RemoveFromParent();
                                btnSelectedtemperature2.Text = intvalue.ToString() + "°";
                                if (dictionary.ContainsKey("sid") == false)
                                {
                                    dictionary.Add("sid", Sid(common, 1));
                                }
                                if (dictionary["sid"]?.ToString() != Sid(common, 1))
                                {
                                    dictionary.Remove("sid");
                                    dictionary.Add("sid", Sid(common, 1));
                                }
                                dictionary.Remove("value");
                                dictionary.Add("value", intvalue);
                            };

                            var btntemperaturetitle = new Button//选择温度
                            {
                                Y = Application.GetRealHeight(20),
                                Width = Application.GetRealWidth(300),
                                Height = Application.GetRealHeight(80),
                                X = Application.GetRealWidth(170),
                                TextID = R.MyInternationalizationString.acSelectiontemperature,
                                TextColor = 0xff121212,
                                TextSize = 16,
                            };
                            flroom.AddChidren(btntemperaturetitle);

                            var btnReduceTemperature2 = new Button//减少按钮
                            {
                                Width = Application.GetRealWidth(94),
                                Height = Application.GetRealHeight(94),
                                X = Application.GetRealWidth(106),
                                Y = Application.GetRealHeight(120),
                                UnSelectedImagePath = "AC/AC-.png",
                                SelectedImagePath = "AC/AC-Selected.png"
                            };
                            flroom.AddChidren(btnReduceTemperature2);
                            var btnActemperature = new Button//空调温度
                            {
                                Width = Application.GetRealWidth(100),
                                Height = Application.GetRealHeight(94),
                                X = Application.GetRealWidth(260),
                                Y = Application.GetRealHeight(120),
                                Text = statevalue + "°",
                                TextColor = 0xff121212,
                                TextSize = 16
                            };
                            flroom.AddChidren(btnActemperature);
                            var btnAddTemperature = new Button//增加按钮
                            {
                                Width = Application.GetRealWidth(94),
                                Height = Application.GetRealHeight(94),
                                X = Application.GetRealWidth(450),
                                Y = Application.GetRealHeight(120),
                                UnSelectedImagePath = "AC/AC+.png",
                                SelectedImagePath = "AC/AC+Selected.png"
                            };
                            flroom.AddChidren(btnAddTemperature);

                            btnReduceTemperature2.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnReduceTemperature2.IsSelected = false;
                                // The range here is 0–100, wider than the 16–30 of the HVAC
                                // picker.
                                if (intvalue > 0)
                                {
                                    intvalue--;
                                }
                                btnActemperature.Text = intvalue.ToString() + "°";
                            };
                            btnReduceTemperature2.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnReduceTemperature2.IsSelected = true;
                            };
                            btnAddTemperature.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnAddTemperature.IsSelected = false;
                                if (intvalue < 100)
                                {
                                    intvalue++;
                                }
                                btnActemperature.Text = intvalue.ToString() + "°";
                            };
                            btnAddTemperature.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnAddTemperature.IsSelected = true;
                            };
                        };
                        btntemperature.MouseUpEventHandler += temperaturemouseup;
                        temperaturerow.MouseUpEventHandler += temperaturemouseup;

                        // channel 0 highlights open or close from the stored text. channel 1
                        // highlights the temperature row and seeds both its label and intvalue.
                        // Any other channel leaves the rows plain.
                        if (IsDeviceEditor == true)
                        {
                            if (channel == 0x00)
                            {
                                if (statevalue == "1")
                                {
                                    closerowlayout.BackgroundColor = 0x00000000;
                                    openrowlayout.BackgroundColor = 0xffff8c00;
                                    temperaturerow.BackgroundColor = 0x00000000;
                                }
                                else
                                {
                                    closerowlayout.BackgroundColor = 0xffff8c00;
                                    openrowlayout.BackgroundColor = 0x00000000;
                                    temperaturerow.BackgroundColor = 0x00000000;
                                }
                            }
                            else if (channel == 0x01)
                            {
                                closerowlayout.BackgroundColor = 0x00000000;
                                openrowlayout.BackgroundColor = 0x00000000;
                                temperaturerow.BackgroundColor = 0xffff8c00;
                                btnSelectedtemperature2.Text = statevalue + "°";
                                // intvalue takes the stored number so the arrows continue from it.
                                // A stored "40" makes the next plus tap give 41.
                                intvalue = int.Parse(statevalue);

                            }
                        }
                    }
                    break;
                // Power on channel 0 and a mode on channel 1 with four modes numbered 0–3. Unlike
                // HVAC, the mode is kept in statevalue itself as text: each step reads it with
                // int.Parse and writes it back with ToString.
                case DeviceType.FreshAir://新风
                    {

                        var openrowlayout = new RowLayout//开行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(openrowlayout);
                        Button btnopen = new Button
                        {
                            TextID = R.MyInternationalizationString.open,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100),
                            SelectedBackgroundColor = 0xffff8c00,
                        };
                        openrowlayout.AddChidren(btnopen);

                        var closerowlayout = new RowLayout//关行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(closerowlayout);
                        Button btnclose = new Button
                        {
                            TextID = R.MyInternationalizationString.close,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        closerowlayout.AddChidren(btnclose);

                        var moderow = new RowLayout//模式行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(moderow);
                        Button btnmode = new Button
                        {
                            TextID = R.MyInternationalizationString.freshairmode,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        moderow.AddChidren(btnmode);

                        var btnModeIcon = new Button()
                        {
                            X = Application.GetRealWidth(520),
                            Width = Application.GetRealWidth(105),
                            Height = Application.GetRealHeight(105)
                        };
                        moderow.AddChidren(btnModeIcon);

                        // Same power handler as HVAC, limited to three rows: it recolours them,
                        // swaps in the channel-0 sid and stores 1.
                        EventHandler<MouseEventArgs> openmouseuo = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            openrowlayout.BackgroundColor = 0xffff8c00;
                            closerowlayout.BackgroundColor = 0x00000000;
                            moderow.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 0))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 1);
                        };
                        openrowlayout.MouseUpEventHandler += openmouseuo;
                        btnopen.MouseUpEventHandler += openmouseuo;

                        EventHandler<MouseEventArgs> closemouseup = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            closerowlayout.BackgroundColor = 0xffff8c00;
                            openrowlayout.BackgroundColor = 0x00000000;
                            moderow.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 0))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 0);
                        };
                        closerowlayout.MouseUpEventHandler += closemouseup;
                        btnclose.MouseUpEventHandler += closemouseup;


                        //模式设置
                        EventHandler<MouseEventArgs> modemouseup = (object sender, MouseEventArgs e) =>
                        {
                            // Opens a dark bottom panel with arrows around a mode icon. All reads
                            // and writes of the current mode go through statevalue.
                            closerowlayout.BackgroundColor = 0x00000000;
                            openrowlayout.BackgroundColor = 0x00000000;
                            moderow.BackgroundColor = 0xffff8c00;
                            FrameLayout flMain = new FrameLayout
                            {
                                BackgroundColor = 0x00000000
                            };
                            AddChidren(flMain);
                            flMain.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                flMain.RemoveFromParent();
                            };
                            var flroom = new FrameLayout()
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Height = Application.GetRealHeight(320),
                                BackgroundColor = 0xff2f2f2f
                            };
                            flMain.AddChidren(flroom);
                            //完成按钮
                            Button btnenter = new Button
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Width = Application.GetRealWidth(100),
                                Height = Application.GetRealHeight(50),
                                Text = Language.StringByID(R.MyInternationalizationString.complete),
                                X = Application.GetRealWidth(540)
                            };
                            flMain.AddChidren(btnenter);

                            var btntemperature = new Button//当前模式
                            {
                                Y = Application.GetRealHeight(20),
                                Width = Application.GetRealWidth(300),
                                Height = Application.GetRealHeight(80),
                                X = Application.GetRealWidth(170),
                                TextID = R.MyInternationalizationString.selectedmode,
                                TextColor = 0xff121212,
                                TextSize = 16
                            };
                            flroom.AddChidren(btntemperature);

                            var btnReduceTemperature = new Button()//减少按钮
                            {
                                Width = Application.GetRealWidth(94),
                                Height = Application.GetRealHeight(94),
                                X = Application.GetRealWidth(106),
                                Y = Application.GetRealHeight(120),
                                UnSelectedImagePath = "AC/AC-.png",
                                SelectedImagePath = "AC/AC-Selected.png"
                            };
                            flroom.AddChidren(btnReduceTemperature);

                            var btnmodeic = new Button
                            {
                                Y = Application.GetRealHeight(107),
                                X = Application.GetRealWidth(260),
                                Width = Application.GetRealWidth(105),
                                Height = Application.GetRealHeight(105)
                            };
                            flroom.AddChidren(btnmodeic);

                            var btnAddTemperature = new Button//增加按钮
                            {
                                Width = Application.GetRealWidth(94),
                                Height = Application.GetRealHeight(94),
                                X = Application.GetRealWidth(450),
                                Y = Application.GetRealHeight(120),
                                UnSelectedImagePath = "AC/AC+.png",
                                SelectedImagePath = "AC/AC+Selected.png"
                            };
                            flroom.AddChidren(btnAddTemperature);

                            // Both icons are redrawn from statevalue as the picker opens, so the
                            // row icon may change at this point, before done.
                            FreshAirReadupdateModeImage(int.Parse(statevalue), btnModeIcon, btnmodeic);
                            btnenter.MouseUpEventHandler += (object sender2, MouseEventArgs e2) =>
                            {
                                SelectedDeviceStatus = "yes";
                                flMain.RemoveFromParent();
                                // done parses statevalue again and stores it as an int on the
                                // channel-1 sid. The arrows have already written each step back
                                // into statevalue.
                                FreshAirReadupdateModeImage(int.Parse(statevalue), btnModeIcon, btnmodeic);
                                if (dictionary.ContainsKey("value"))
                                {
                                    dictionary.Remove("value");
                                    dictionary.Add("value", int.Parse(statevalue));
                                }
                                else
                                {
                                    dictionary.Add("value", int.Parse(statevalue));
                                }
                                if (dictionary.ContainsKey("sid") == false)
                                {
                                    dictionary.Add("sid", Sid(common, 1));
                                }
                                if (dictionary["sid"]?.ToString() != Sid(common, 1))
                                {
                                    dictionary.Remove("sid");
                                    dictionary.Add("sid", Sid(common, 1));
                                }
                            };
                            btnReduceTemperature.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnReduceTemperature.IsSelected = false;
                                // Each tap reads statevalue, steps it 0→1→2→3→0 and writes it
                                // back. The next opening therefore continues from the last step
                                // even if the picker was dismissed.
                                int i = int.Parse(statevalue);
                                switch (i)
                                {
                                    case 0:
                                        i = 1;
                                        break;
                                    case 1:
                                        i = 2;
                                        break;
                                    case 2:
                                        i = 3;
                                        break;
                                    case 3:
                                        i = 0;
                                        break;
                                    default:
                                        i = 0;
                                        break;
                                }
                                // As in HVAC, a throwaway button takes the row icon update, so
                                // only the panel icon changes while browsing.
                                FreshAirReadupdateModeImage(i, new Button(), btnmodeic);
                                statevalue = i.ToString();
                            };
                            btnReduceTemperature.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnReduceTemperature.IsSelected = true;
                            };
                            btnAddTemperature.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnAddTemperature.IsSelected = false;
                                // The plus arrow runs the same forward cycle as minus. Anything
                                // outside 0–3 restarts at 0.
                                int i = int.Parse(statevalue);
                                switch (i)
                                {
                     
                                    case 0:
                                        i = 1;
                                        break;
                                    case 1:
                                        i = 2;
                                        break;
                                    case 2:
                                        i = 3;
                                        break;
                                    case 3:
                                        i = 0;
                                        break;
                                    default:
                                        i = 0;
                                        break;
                                }
                                FreshAirReadupdateModeImage(i, new Button(), btnmodeic);
                                statevalue = i.ToString();
                            };
                            btnAddTemperature.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnAddTemperature.IsSelected = true;
                            };
                        };
                        moderow.MouseUpEventHandler += modemouseup;
                        btnmode.MouseUpEventHandler += modemouseup;
                        // channel 0 picks open or close from the stored text. channel 1 highlights
                        // the mode row and draws the stored mode on the row icon only.
                        if (IsDeviceEditor == true)
                        {
                            if (channel == 0x00)
                            {
                                if (statevalue == "1")
                                {
                                    closerowlayout.BackgroundColor = 0x00000000;
                                    openrowlayout.BackgroundColor = 0xffff8c00;
                                    moderow.BackgroundColor = 0x00000000;
                                }
                                else
                                {
                                    closerowlayout.BackgroundColor = 0xffff8c00;
                                    openrowlayout.BackgroundColor = 0x00000000;
                                    moderow.BackgroundColor = 0x00000000;
                                }
                            }
                            else if (channel == 0x01)
                            {
                                closerowlayout.BackgroundColor = 0x00000000;
                                openrowlayout.BackgroundColor = 0x00000000;
                                moderow.BackgroundColor = 0xffff8c00;
                                FreshAirReadupdateModeImage(int.Parse(statevalue), btnModeIcon, new Button());

                            }
                        }
                    }
                    // Runs after the editor block and before any tap, and the handlers read
                    // statevalue only when called. Example: editing a stored power output (channel
                    // 0, statevalue "1") makes the mode picker start at mode 0, not 1.
                    if (channel != 0x01)
                    {
                        statevalue = "0";
                    }
                    break;
                // Same open/close pair as LightSwitch on channel 0: open stores 1 and close stores
                // 0. The sid is added once and never swapped.
                case DeviceType.MechanicalSwitch://无线开关
                    {
                        var openrowlayout = new RowLayout//开行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(openrowlayout);
                        Button btnopen = new Button
                        {
                            TextID = R.MyInternationalizationString.open,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100),
                            SelectedBackgroundColor = 0xffff8c00,
                        };
                        openrowlayout.AddChidren(btnopen);

                        var closerowlayout = new RowLayout//关行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(closerowlayout);
                        Button btnclose = new Button
                        {
                            TextID = R.MyInternationalizationString.close,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        closerowlayout.AddChidren(btnclose);

                        EventHandler<MouseEventArgs> openmouseuo = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            openrowlayout.BackgroundColor = 0xffff8c00;
                            closerowlayout.BackgroundColor = 0x00000000;
                            dictionary.Remove("value");
                            dictionary.Add("value", 1);
                        };
                        openrowlayout.MouseUpEventHandler += openmouseuo;
                        btnopen.MouseUpEventHandler += openmouseuo;

                        EventHandler<MouseEventArgs> closemouseup = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            closerowlayout.BackgroundColor = 0xffff8c00;
                            openrowlayout.BackgroundColor = 0x00000000;
                            dictionary.Remove("value");
                            dictionary.Add("value", 0);
                        };
                        closerowlayout.MouseUpEventHandler += closemouseup;
                        btnclose.MouseUpEventHandler += closemouseup;
                        // Only the text "0" highlights close. Every other stored value highlights
                        // open.
                        if (IsDeviceEditor == true)
                        {
                            if (statevalue == "0")
                            {
                                openrowlayout.BackgroundColor = 0x00000000;
                                closerowlayout.BackgroundColor = 0xffff8c00;
                            }
                            else
                            {
                                closerowlayout.BackgroundColor = 0x00000000;
                                openrowlayout.BackgroundColor = 0xffff8c00;
                            }
                        }
                    }
                    break;
                // Four exclusive rows on the channel-1 sid: single click stores 1, long press 2,
                // long-press release 3 and double click 4. sid is only added when missing, which
                // holds because all four rows use channel 1.
                case DeviceType.AutomaticSwitch://自动开关
                    {
                        var clickrowlayout = new RowLayout//单击
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(clickrowlayout);
                        Button btnclick = new Button
                        {
                            TextID = R.MyInternationalizationString.singleclick,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100),
                            SelectedBackgroundColor = 0xffff8c00,
                        };
                        clickrowlayout.AddChidren(btnclick);

                        var Longpressrowlayout = new RowLayout//长按
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(Longpressrowlayout);
                        Button btnLongpress = new Button
                        {
                            TextID = R.MyInternationalizationString.longpress,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        Longpressrowlayout.AddChidren(btnLongpress);

                        var Longpressreleaserowlayout = new RowLayout//长按放开
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(Longpressreleaserowlayout);
                        Button btnLongpressrelease = new Button
                        {
                            TextID = R.MyInternationalizationString.longpressrelease,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100),
                            SelectedBackgroundColor = 0xffff8c00,
                        };
                        Longpressreleaserowlayout.AddChidren(btnLongpressrelease);

                        var doubleclickrowlayout = new RowLayout//双击
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(doubleclickrowlayout);
                        Button btndoubleclick = new Button
                        {
                            TextID = R.MyInternationalizationString.doubleclick,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        doubleclickrowlayout.AddChidren(btndoubleclick);

                        // Each of the four handlers recolours all four rows, so exactly one stays
                        // highlighted, and then stores its own number.
                        EventHandler<MouseEventArgs> clickmouse = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            clickrowlayout.BackgroundColor = 0xffff8c00;
                            Longpressrowlayout.BackgroundColor = 0x00000000;
                            Longpressreleaserowlayout.BackgroundColor = 0x00000000;
                            doubleclickrowlayout.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 1));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 1);
                        };
                        clickrowlayout.MouseUpEventHandler += clickmouse;
                        btnclick.MouseUpEventHandler += clickmouse;

                        EventHandler<MouseEventArgs> Longpressmouse = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            clickrowlayout.BackgroundColor = 0x00000000;
                            Longpressrowlayout.BackgroundColor = 0xffff8c00;
                            Longpressreleaserowlayout.BackgroundColor = 0x00000000;
                            doubleclickrowlayout.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 1));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 2);
                        };
                        Longpressrowlayout.MouseUpEventHandler += Longpressmouse;
                        btnLongpress.MouseUpEventHandler += Longpressmouse;

                        EventHandler<MouseEventArgs> Longpressreleasemouse = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            clickrowlayout.BackgroundColor = 0x00000000;
                            Longpressrowlayout.BackgroundColor = 0x00000000;
                            Longpressreleaserowlayout.BackgroundColor = 0xffff8c00;
                            doubleclickrowlayout.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 1));
                            } 
                            dictionary.Remove("value");
                            dictionary.Add("value", 3);
                        };
                        Longpressreleaserowlayout.MouseUpEventHandler += Longpressreleasemouse;
                        btnLongpressrelease.MouseUpEventHandler += Longpressreleasemouse;

                        EventHandler<MouseEventArgs> doubleclickmouse = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            clickrowlayout.BackgroundColor = 0x00000000;
                            Longpressrowlayout.BackgroundColor = 0x00000000;
                            Longpressreleaserowlayout.BackgroundColor = 0x00000000;
                            doubleclickrowlayout.BackgroundColor = 0xffff8c00;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 1));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 4);
                        };
                        doubleclickrowlayout.MouseUpEventHandler += doubleclickmouse;
                        btndoubleclick.MouseUpEventHandler += doubleclickmouse;
                        // A stored value outside "1"–"4" leaves all four rows plain, and channel
                        // is not consulted here.
                        if (IsDeviceEditor == true)
                        {
                            if (statevalue == "1")// 单击
                            {
                                clickrowlayout.BackgroundColor = 0xffff8c00;
                                Longpressrowlayout.BackgroundColor = 0x00000000;
                                Longpressreleaserowlayout.BackgroundColor = 0x00000000;
                                doubleclickrowlayout.BackgroundColor = 0x00000000;
                            }
                            else if (statevalue == "2")// 长按
                            {
                                clickrowlayout.BackgroundColor = 0x00000000;
                                Longpressrowlayout.BackgroundColor = 0xffff8c00;
                                Longpressreleaserowlayout.BackgroundColor = 0x00000000;
                                doubleclickrowlayout.BackgroundColor = 0x00000000;
                            }
                            else if (statevalue == "3")// 长按释放
                            {
                                clickrowlayout.BackgroundColor = 0x00000000;
                                Longpressrowlayout.BackgroundColor = 0x00000000;
                                Longpressreleaserowlayout.BackgroundColor = 0xffff8c00;
                                doubleclickrowlayout.BackgroundColor = 0x00000000;
                            }
                            else if (statevalue == "4")// 双击
                            {
                                clickrowlayout.BackgroundColor = 0x00000000;
                                Longpressrowlayout.BackgroundColor = 0x00000000;
                                Longpressreleaserowlayout.BackgroundColor = 0x00000000;
                                doubleclickrowlayout.BackgroundColor = 0xffff8c00;
                            }
                        }
                    }
                    break;
                // Same open/close pair on channel 0 as the switch cases, with open storing 1 and
                // close 0.
                case DeviceType.DryContact://干接点
                    {
                        var openrowlayout = new RowLayout//开行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(openrowlayout);
                        Button btnopen = new Button
                        {
                            TextID = R.MyInternationalizationString.open,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100),
                            SelectedBackgroundColor = 0xffff8c00,
                        };
                        openrowlayout.AddChidren(btnopen);

                        var closerowlayout = new RowLayout//关行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(closerowlayout);
                        Button btnclose = new Button
                        {
                            TextID = R.MyInternationalizationString.close,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        closerowlayout.AddChidren(btnclose);

                        EventHandler<MouseEventArgs> openmouseuo = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            openrowlayout.BackgroundColor = 0xffff8c00;
                            closerowlayout.BackgroundColor = 0x00000000;
                            dictionary.Remove("value");
                            dictionary.Add("value", 1);
                        };
                        openrowlayout.MouseUpEventHandler += openmouseuo;
                        btnopen.MouseUpEventHandler += openmouseuo;

                        EventHandler<MouseEventArgs> closemouseup = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            closerowlayout.BackgroundColor = 0xffff8c00;
                            openrowlayout.BackgroundColor = 0x00000000;
                            dictionary.Remove("value");
                            dictionary.Add("value", 0);
                        };
                        closerowlayout.MouseUpEventHandler += closemouseup;
                        btnclose.MouseUpEventHandler += closemouseup;
                        // Only the text "0" highlights close. Any other stored text highlights
                        // open.
                        if (IsDeviceEditor == true)
                        {
                            if (statevalue == "0")
                            {
                                openrowlayout.BackgroundColor = 0x00000000;
                                closerowlayout.BackgroundColor = 0xffff8c00;
                            }
                            else
                            {
                                closerowlayout.BackgroundColor = 0x00000000;
                                openrowlayout.BackgroundColor = 0xffff8c00;
                            }
                        }
                    }
                    break;
                // Play stores 1, pause 2 and stop 0, all on channel 0. Volume is picked with a
                // seek bar and stored on channel 1.
                case DeviceType.MusicModel://音乐模块
                    {
                        var openrowlayout = new RowLayout // 播放
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(openrowlayout);
                        var btnopen = new Button
                        {
                            TextID = R.MyInternationalizationString.play,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100),
                            SelectedBackgroundColor = 0xffff8c00,
                        };
                        openrowlayout.AddChidren(btnopen);
                        var closerowlayout = new RowLayout//暂停
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(closerowlayout);
                        var btnclose = new Button
                        {
                            TextID = R.MyInternationalizationString.pause,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        closerowlayout.AddChidren(btnclose);

                        var stoprowlayout = new RowLayout//停止
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(stoprowlayout);
                        var btnstop = new Button
                        {
                            TextID = R.MyInternationalizationString.stop,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        stoprowlayout.AddChidren(btnstop);

                        var volrowlayout = new RowLayout//音量行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(volrowlayout);
                        var btnvol1 = new Button
                        {
                            TextID = R.MyInternationalizationString.Volume,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100),
                            SelectedBackgroundColor = 0xffff8c00,
                        };
                        volrowlayout.AddChidren(btnvol1);
                        var btnvol = new Button
                        {
                            X = Application.GetRealWidth(540),
                            Width = Application.GetRealWidth(80),
                            Height = Application.GetRealHeight(100)
                        };
                        volrowlayout.AddChidren(btnvol);

                        EventHandler<MouseEventArgs> openmouseuo = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            openrowlayout.BackgroundColor = 0xffff8c00;
                            closerowlayout.BackgroundColor = 0x00000000;
                            volrowlayout.BackgroundColor = 0x00000000;
                            stoprowlayout.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 0))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 1);
                        };
                        openrowlayout.MouseUpEventHandler += openmouseuo;
                        btnopen.MouseUpEventHandler += openmouseuo;

                        // Pause stores 2 rather than 0; 0 belongs to the stop row.
                        EventHandler<MouseEventArgs> closemouseup = (object sender, MouseEventArgs e) =>
                        {
                            closerowlayout.BackgroundColor = 0xffff8c00;
                            openrowlayout.BackgroundColor = 0x00000000;
                            volrowlayout.BackgroundColor = 0x00000000;
                            stoprowlayout.BackgroundColor = 0x00000000;
                            SelectedDeviceStatus = "yes";
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 0))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 2);
                        };
                        closerowlayout.MouseUpEventHandler += closemouseup;
                        btnclose.MouseUpEventHandler += closemouseup;

                        EventHandler<MouseEventArgs> stopmouseup = (object sender, MouseEventArgs e) =>
                        {
                            closerowlayout.BackgroundColor = 0x00000000;
                            openrowlayout.BackgroundColor = 0x00000000;
                            volrowlayout.BackgroundColor = 0x00000000;
                            stoprowlayout.BackgroundColor = 0xffff8c00;
                            SelectedDeviceStatus = "yes";
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 0))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 0);
                        };
                        stoprowlayout.MouseUpEventHandler += stopmouseup;
                        btnstop.MouseUpEventHandler += stopmouseup;
                        //音量设置
                        int volvalue = 0;
                        // volvalue lives outside the picker and starts at 0. The seek bar starts
                        // at it, each change updates volvalue and the row label at once, and done
                        // writes it to the dictionary.
                        EventHandler<MouseEventArgs> volmouseup = (object sender, MouseEventArgs e) =>
                        {
                            closerowlayout.BackgroundColor = 0x00000000;
                            openrowlayout.BackgroundColor = 0x00000000;
                            volrowlayout.BackgroundColor = 0xffff8c00;
                            stoprowlayout.BackgroundColor = 0x00000000;
                            FrameLayout flMain = new FrameLayout
                            {
                                BackgroundColor = 0x00000000
                            };
                            AddChidren(flMain);
                            flMain.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                flMain.RemoveFromParent();
                            };
                            // A bottom panel only 100 units tall holding the seek bar; done sits
                            // on its top edge.
                            var flroom = new FrameLayout()
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 100),
                                Height = Application.GetRealHeight(100),
                                BackgroundColor = 0xff2f2f2f
                            };
                            flMain.AddChidren(flroom);
                            //完成按钮
                            Button btnenter = new Button
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 100),
                                Width = Application.GetRealWidth(100),
                                Height = Application.GetRealHeight(50),
                                Text = Language.StringByID(R.MyInternationalizationString.complete),
                                X = Application.GetRealWidth(540)
                            };
                            flMain.AddChidren(btnenter);

                            var flSeekBar = new FrameLayout()// 滑动条
                            {
                                Width = Application.GetRealWidth(458),
                                Height = Application.GetRealHeight(50),
                                Gravity = Gravity.LeftCenter,
                                X = Application.GetRealWidth(30)
                            };
                            flroom.AddChidren(flSeekBar);
                            // Max 100 bounds the volume, so the stored value and the "N%" label
                            // run from 0 to 100 as far as the bar enforces it.
                            var horizontalSeekBarVol = new HorizontalSeekBar()
                            {
                                Width = Application.GetRealWidth(432),
                                Height = Application.GetRealHeight(50),
                                Radius = (uint)Application.GetRealHeight(25),
                                X = Application.GetRealWidth(13),
                                Gravity = Gravity.LeftCenter,
                                ProgressColor = 0xffff8c00,
                                Max = 100,
                                SleepTime = 1000,
                                ThumbRadius = 9,
                                Progress = volvalue
                            };
                            flSeekBar.AddChidren(horizontalSeekBarVol);
                            var btntemperature = new Button
                            {
                                Y = Application.GetRealHeight(20),
                                Width = Application.GetRealWidth(300),
                                Height = Application.GetRealHeight(80),
                                X = Application.GetRealWidth(170),
                                TextColor = 0xff121212,
                                TextSize = 16,
                            };
                            // done stores volvalue on the channel-1 sid and writes "N%" on the
                            // row. Example: dragging to 35 and tapping done stores 35 and shows
                            // "35%".
                            btnenter.MouseUpEventHandler += (object sender2, MouseEventArgs e2) =>
                            {
                                SelectedDeviceStatus = "yes";
                                flMain.RemoveFromParent();
                                if (dictionary.ContainsKey("value"))
                                {
                                    dictionary.Remove("value");
                                    dictionary.Add("value", volvalue);
                                }
                                else
                                {
                                    dictionary.Add("value", volvalue);
                                }
                                if (dictionary.ContainsKey("sid") == false)
                                {
                                    dictionary.Add("sid", Sid(common, 1));
                                }
                                if (dictionary["sid"]?.ToString() != Sid(common, 1))
                                {
                                    dictionary.Remove("sid");
                                    dictionary.Add("sid", Sid(common, 1));
                                }
                                btnvol.Text = volvalue.ToString() + "%";
                            };
                            // The row label already follows the bar while dragging. If the overlay
                            // is tapped instead of done, volvalue and the label keep the new
                            // number but the dictionary does not.
                            horizontalSeekBarVol.ProgressChanged += (sender11, e11) =>
                            {
                                volvalue = horizontalSeekBarVol.Progress;
                                btnvol.Text = volvalue.ToString() + "%";
                            };
                        };
                        volrowlayout.MouseUpEventHandler += volmouseup;
                        btnvol1.MouseUpEventHandler += volmouseup;
                        if (IsDeviceEditor == true)
                        {
                            // channel 0: "1" highlights play, "2" pause, anything else stop.
                            // channel 1 highlights volume and seeds volvalue, while the row label
                            // stays empty until the picker is used.
                            if (channel == 0x00)
                            {
                                if (statevalue == "1")//文件状态
                                {
                                    openrowlayout.BackgroundColor = 0xffff8c00;
                                    closerowlayout.BackgroundColor = 0x00000000;
                                    volrowlayout.BackgroundColor = 0x00000000;
                                    stoprowlayout.BackgroundColor = 0x00000000;
                                }
                                else if (statevalue == "2")
                                {
                                    closerowlayout.BackgroundColor = 0xffff8c00;
                                    openrowlayout.BackgroundColor = 0x00000000;
                                    volrowlayout.BackgroundColor = 0x00000000;
                                    stoprowlayout.BackgroundColor = 0x00000000;
                                }
                                else
                                {
                                    closerowlayout.BackgroundColor = 0x00000000;
                                    openrowlayout.BackgroundColor = 0x00000000;
                                    volrowlayout.BackgroundColor = 0x00000000;
                                    stoprowlayout.BackgroundColor = 0xffff8c00;
                                }
                            }
                            else if (channel == 0x01)
                            {
                                closerowlayout.BackgroundColor = 0x00000000;
                                openrowlayout.BackgroundColor = 0x00000000;
                                volrowlayout.BackgroundColor = 0xffff8c00;
                                stoprowlayout.BackgroundColor = 0x00000000;
                                volvalue = int.Parse(statevalue);
                            }
                        }
                    }
                    break;
                // Three pairs of rows on three channels: channel 0 open stores 1 and close 0,
                // channel 1 normal stores 0 and low stores 1, channel 2 non-trigger stores 0 and
                // trigger stores 1.
                case DeviceType.DoorLock:
                    {
                        var openrowlayout = new RowLayout//开行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(openrowlayout);
                        Button btnopen = new Button
                        {
                            TextID = R.MyInternationalizationString.open,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100),
                            SelectedBackgroundColor = 0xffff8c00,
                        };
                        openrowlayout.AddChidren(btnopen);

                        var closerowlayout = new RowLayout//关行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(closerowlayout);
                        Button btnclose = new Button
                        {
                            TextID = R.MyInternationalizationString.close,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        closerowlayout.AddChidren(btnclose);

                        var normalrowlayout = new RowLayout//常开行
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(normalrowlayout);
                        var btnnormal = new Button
                        {
                            TextID = R.MyInternationalizationString.normal,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                            ,SelectedBackgroundColor = 0xffff8c00,
                        };
                        normalrowlayout.AddChidren(btnnormal);

                        var lowrowlayout = new RowLayout//低压合闸
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(lowrowlayout);
                        Button lowlargebtn = new Button
                        {
                            TextID = R.MyInternationalizationString.low,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        lowrowlayout.AddChidren(lowlargebtn);

                        var nontriggerrowlayout = new RowLayout//干接点非触发
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(nontriggerrowlayout);
                        Button nontriggerbtn = new Button
                        {
                            TextID = R.MyInternationalizationString.nontrigger,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                            ,SelectedBackgroundColor = 0xffff8c00,
                        };
                        nontriggerrowlayout.AddChidren(nontriggerbtn);

                        var triggerrowlayout = new RowLayout//干接点触发
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(triggerrowlayout);
                        Button triggerbtn = new Button
                        {
                            TextID = R.MyInternationalizationString.trigger,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        triggerrowlayout.AddChidren(triggerbtn);

                        // Like the other types, each DoorLock handler marks a choice, so a fresh
                        // pick lets the complete button add the output.
                        EventHandler<MouseEventArgs> openmouseuo = (object sender, MouseEventArgs e) =>
                        {
                            // Every DoorLock handler clears all six rows but its own, so a single
                            // row stays highlighted across the three pairs.
                            SelectedDeviceStatus = "yes";
                            openrowlayout.BackgroundColor = 0xffff8c00;
                            closerowlayout.BackgroundColor = 0x00000000;
                            normalrowlayout.BackgroundColor = 0x00000000;
                            lowrowlayout.BackgroundColor = 0x00000000;
                            nontriggerrowlayout.BackgroundColor = 0x00000000;
                            triggerrowlayout.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 0))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 1);
                        };
                        openrowlayout.MouseUpEventHandler += openmouseuo;
                        btnopen.MouseUpEventHandler += openmouseuo;

                        EventHandler<MouseEventArgs> closemouseup = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            closerowlayout.BackgroundColor = 0xffff8c00;
                            openrowlayout.BackgroundColor = 0x00000000;
                            normalrowlayout.BackgroundColor = 0x00000000;
                            lowrowlayout.BackgroundColor = 0x00000000;
                            nontriggerrowlayout.BackgroundColor = 0x00000000;
                            triggerrowlayout.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 0))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 0);
                        };
                        closerowlayout.MouseUpEventHandler += closemouseup;
                        btnclose.MouseUpEventHandler += closemouseup;

                        // The first row of the channel-1 pair stores 0. Moving from open to this
                        // row therefore swaps the sid from channel 0 to channel 1.
                        EventHandler<MouseEventArgs> normalopemouseup = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            openrowlayout.BackgroundColor = 0x00000000;
                            closerowlayout.BackgroundColor = 0x00000000;
                            normalrowlayout.BackgroundColor = 0xffff8c00;
                            lowrowlayout.BackgroundColor = 0x00000000;
                            nontriggerrowlayout.BackgroundColor = 0x00000000;
                            triggerrowlayout.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 1));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 1))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 1));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 0);
                        };
                        normalrowlayout.MouseUpEventHandler += normalopemouseup;
                        btnnormal.MouseUpEventHandler += normalopemouseup;

                        // The second row of the channel-1 pair stores 1 on the same sid as the
                        // normal row.
                        EventHandler<MouseEventArgs> lowlargebtnmouseup = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            openrowlayout.BackgroundColor = 0x00000000;
                            closerowlayout.BackgroundColor = 0x00000000;
                            normalrowlayout.BackgroundColor = 0x00000000;
                            lowrowlayout.BackgroundColor = 0xffff8c00;
                            nontriggerrowlayout.BackgroundColor = 0x00000000;
                            triggerrowlayout.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 1));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 1))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 1));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 1);
                        };
                        lowrowlayout.MouseUpEventHandler += lowlargebtnmouseup;
                        lowlargebtn.MouseUpEventHandler += lowlargebtnmouseup;

                        // The channel-2 pair starts here: non-trigger stores 0, and trigger,
                        // below, stores 1.
                        EventHandler<MouseEventArgs> nontriggerbtnmouseup = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            openrowlayout.BackgroundColor = 0x00000000;
                            closerowlayout.BackgroundColor = 0x00000000;
                            normalrowlayout.BackgroundColor = 0x00000000;
                            lowrowlayout.BackgroundColor = 0x00000000;
                            nontriggerrowlayout.BackgroundColor = 0xffff8c00;
                            triggerrowlayout.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 2));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 2))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 2));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 0);
                        };
                        nontriggerrowlayout.MouseUpEventHandler += nontriggerbtnmouseup;
                        nontriggerbtn.MouseUpEventHandler += nontriggerbtnmouseup;

                        EventHandler<MouseEventArgs> triggerbtnmouseup = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            openrowlayout.BackgroundColor = 0x00000000;
                            closerowlayout.BackgroundColor = 0x00000000;
                            normalrowlayout.BackgroundColor = 0x00000000;
                            lowrowlayout.BackgroundColor = 0x00000000;
                            nontriggerrowlayout.BackgroundColor = 0x00000000;
                            triggerrowlayout.BackgroundColor = 0xffff8c00;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 2));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 2))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 2));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 1);
                        };
                        triggerrowlayout.MouseUpEventHandler += triggerbtnmouseup;
                        triggerbtn.MouseUpEventHandler += triggerbtnmouseup;

                        // channel picks the pair and the stored text picks the row within it: "1"
                        // selects open, low or trigger, and anything else selects close, normal or
                        // non-trigger. Other channels leave all six rows plain.
                        if (IsDeviceEditor == true)
                        {
                            if (channel == 0x00)
                            {
                                if (statevalue == "1")//开
                                {
                                    openrowlayout.BackgroundColor = 0xffff8c00;
                                    closerowlayout.BackgroundColor = 0x00000000;
                                    normalrowlayout.BackgroundColor = 0x00000000;
                                    lowrowlayout.BackgroundColor = 0x00000000;
                                    nontriggerrowlayout.BackgroundColor = 0x00000000;
                                    triggerrowlayout.BackgroundColor = 0x00000000;
                                }
                                else
                                {
                                    openrowlayout.BackgroundColor = 0x00000000;
                                    closerowlayout.BackgroundColor = 0xffff8c00;
                                    normalrowlayout.BackgroundColor = 0x00000000;
                                    lowrowlayout.BackgroundColor = 0x00000000;
                                    nontriggerrowlayout.BackgroundColor = 0x00000000;
                                    triggerrowlayout.BackgroundColor = 0x00000000;
                                }
                            }
                            else if (channel == 0x01)
                            {
                                if (statevalue == "1")//低压合闸
                                {
                                    openrowlayout.BackgroundColor = 0x00000000;
                                    closerowlayout.BackgroundColor = 0x00000000;
                                    normalrowlayout.BackgroundColor = 0x00000000;
                                    lowrowlayout.BackgroundColor = 0xffff8c00;
                                    nontriggerrowlayout.BackgroundColor = 0x00000000;
                                    triggerrowlayout.BackgroundColor = 0x00000000;
                                }
                                else
                                {
                                    openrowlayout.BackgroundColor = 0x00000000;
                                    closerowlayout.BackgroundColor = 0x00000000;
                                    normalrowlayout.BackgroundColor = 0xffff8c00;
                                    lowrowlayout.BackgroundColor = 0x00000000;
                                    nontriggerrowlayout.BackgroundColor = 0x00000000;
                                    triggerrowlayout.BackgroundColor = 0x00000000;
                                }
                            }
                            else if (channel == 0x02)
                            {
                                if (statevalue == "1")//触发
                                {
                                    openrowlayout.BackgroundColor = 0x00000000;
                                    closerowlayout.BackgroundColor = 0x00000000;
                                    normalrowlayout.BackgroundColor = 0x00000000;
                                    lowrowlayout.BackgroundColor = 0x00000000;
                                    nontriggerrowlayout.BackgroundColor = 0x00000000;
                                    triggerrowlayout.BackgroundColor = 0xffff8c00;
                                }
                                else
                                {
                                    openrowlayout.BackgroundColor = 0x00000000;
                                    closerowlayout.BackgroundColor = 0x00000000;
                                    normalrowlayout.BackgroundColor = 0x00000000;
                                    lowrowlayout.BackgroundColor = 0x00000000;
                                    nontriggerrowlayout.BackgroundColor = 0xffff8c00;
                                    triggerrowlayout.BackgroundColor = 0x00000000;
                                }
                            }
                        }

                    }
                    break;
                // Only the trigger pair exists here, on a single sid. The swap test therefore only
                // rewrites sid when an earlier write stored a different string.
                case DeviceType.DoorLockID://门锁智能功能
                    {

                        var nontriggerrowlayout = new RowLayout//非触发输入
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(nontriggerrowlayout);
                        Button nontriggerbtn = new Button
                        {
                            TextID = R.MyInternationalizationString.nontrigger,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                            ,SelectedBackgroundColor = 0xffff8c00,
                        };
                        nontriggerrowlayout.AddChidren(nontriggerbtn);

                        var triggerrowlayout = new RowLayout//触发输入
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(triggerrowlayout);
                        Button triggerbtn = new Button
                        {
                            TextID = R.MyInternationalizationString.trigger,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        triggerrowlayout.AddChidren(triggerbtn);

                        // DoorLockID writes trigger state on channel 0: 0 non-trigger, 1 trigger.
                        // These handlers also mark a choice.
                        EventHandler<MouseEventArgs> nontriggerbtnmouseup = (object sender, MouseEventArgs e) =>
                        {
                            // Recolours both rows and stores 0 on the channel-0 sid.
                            SelectedDeviceStatus = "yes";
                            nontriggerrowlayout.BackgroundColor = 0xffff8c00;
                            triggerrowlayout.BackgroundColor = 0x00000000;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid",Sid(common, 0));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 0))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 0);
                        };
                        nontriggerrowlayout.MouseUpEventHandler += nontriggerbtnmouseup;
                        nontriggerbtn.MouseUpEventHandler += nontriggerbtnmouseup;

                        EventHandler<MouseEventArgs> triggerbtnmouseup = (object sender, MouseEventArgs e) =>
                        {
                            SelectedDeviceStatus = "yes";
                            nontriggerrowlayout.BackgroundColor = 0x00000000;
                            triggerrowlayout.BackgroundColor = 0xffff8c00;
                            if (dictionary.ContainsKey("sid") == false)
                            {
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            if (dictionary["sid"]?.ToString() != Sid(common, 0))
                            {
                                dictionary.Remove("sid");
                                dictionary.Add("sid", Sid(common, 0));
                            }
                            dictionary.Remove("value");
                            dictionary.Add("value", 1);
                        };
                        triggerrowlayout.MouseUpEventHandler += triggerbtnmouseup;
                        triggerbtn.MouseUpEventHandler += triggerbtnmouseup;
                        // A stored "1" highlights trigger; any other text, including "0",
                        // highlights non-trigger. channel is not checked in this case.
                        if (IsDeviceEditor == true)
                        {
                            if (statevalue == "1")//触发输入
                            {
                                nontriggerrowlayout.BackgroundColor = 0x00000000;
                                triggerrowlayout.BackgroundColor = 0xffff8c00;
                            }
                            else
                            {
                                nontriggerrowlayout.BackgroundColor = 0xffff8c00;
                                triggerrowlayout.BackgroundColor = 0x00000000;
                            }
                        }
                    }
                    break;
                // Four rows, each on its own channel: temperature on 0 with a 0–40 picker,
                // humidity on 1 with a seek bar, PM2.5 on 5 and CO on 10 with three fixed levels.
                // The single sid is swapped whenever the chosen row changes.
                case DeviceType.Sensor:
                    {
                        var temperaturerow = new RowLayout // 温度
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(temperaturerow);
                        var btntemperature = new Button
                        {
                            TextID = R.MyInternationalizationString.temperature,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        temperaturerow.AddChidren(btntemperature);

                        var btnSelectedtemperature = new Button
                        {
                            X = Application.GetRealWidth(540),
                            Width = Application.GetRealWidth(80),
                            Height = Application.GetRealHeight(100)
                        };
                        temperaturerow.AddChidren(btnSelectedtemperature);

                        var humidityrow = new RowLayout//湿度
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(humidityrow);
                        var btnhumidity = new Button
                        {
                            TextID = R.MyInternationalizationString.humidity,
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        humidityrow.AddChidren(btnhumidity);

                        var humidityvalue = new Button
                        {
                            X = Application.GetRealWidth(540),
                            Width = Application.GetRealWidth(80),
                            Height = Application.GetRealHeight(100)
                        };
                        humidityrow.AddChidren(humidityvalue);

                        var pmrow = new RowLayout//pm2.5
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(pmrow);
                        var btnPM = new Button
                        {
                            Text = "PM2.5",
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        pmrow.AddChidren(btnPM);
                        var pmvalue = new Button
                        {
                            X = Application.GetRealWidth(540),
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(100)
                        };
                        pmrow.AddChidren(pmvalue);

                        var corow = new RowLayout//co
                        {
                            Height = Application.GetRealHeight(100)
                        };
                        VerticalScrolViewLayout.AddChidren(corow);
                        var btnco = new Button
                        {
                            Text = "CO",
                            TextAlignment = TextAlignment.LeftCenter,
                            X = Application.GetRealWidth(40),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(100)
                        };
                        corow.AddChidren(btnco);
                        var covalue = new Button
                        {
                            X = Application.GetRealWidth(540),
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(100)
                        };
                        corow.AddChidren(covalue);

                        // Kept outside the picker like the other temperature values, starting at
                        // 25. A stored channel-0 value replaces it in editor mode.
                        int temperature = 25; //温度
                        // Same bottom picker as HVAC but with a 0–40 range. done writes the
                        // channel-0 sid and the row label.
                        EventHandler<MouseEventArgs> temperaturemouseup = (object sender, MouseEventArgs e) =>
                        {
                            temperaturerow.BackgroundColor = 0xffff8c00;
                            humidityrow.BackgroundColor = 0x00000000;
                            pmrow.BackgroundColor = 0x00000000;
                            corow.BackgroundColor = 0x00000000;
                            FrameLayout flMain = new FrameLayout
                            {
                                BackgroundColor = 0x00000000
                            };
                            AddChidren(flMain);
                            flMain.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                flMain.RemoveFromParent();
                            };
                            var flroom = new FrameLayout()
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Height = Application.GetRealHeight(320),
                                BackgroundColor = 0xffffffff
                            };
                            flMain.AddChidren(flroom);
                            //完成按钮
                            Button btnenter = new Button
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Width = Application.GetRealWidth(100),
                                Height = Application.GetRealHeight(50),
                                Text = Language.StringByID(R.MyInternationalizationString.complete),
                                X = Application.GetRealWidth(540)
                            };
                            flMain.AddChidren(btnenter);

                            var btntemperature1 = new Button//当前温度
                            {
                                Y = Application.GetRealHeight(20),
                                Width = Application.GetRealWidth(300),
                                Height = Application.GetRealHeight(80),
                                X = Application.GetRealWidth(170),
                                TextID = R.MyInternationalizationString.acSelectiontemperature,
                                TextColor = 0xff121212,
                                TextSize = 16,
                            };
                            flroom.AddChidren(btntemperature1);
                            var btnReduceTemperature1 = new Button//减少按钮
                            {
                                Width = Application.GetRealWidth(94),
                                Height = Application.GetRealHeight(94),
                                X = Application.GetRealWidth(106),
                                Y = Application.GetRealHeight(120),
                                UnSelectedImagePath = "AC/AC-.png",
                                SelectedImagePath = "AC/AC-Selected.png"
                            };
                            flroom.AddChidren(btnReduceTemperature1);
                            var btnActemperature = new Button//空调温度
                            {
                                Width = Application.GetRealWidth(100),
                                Height = Application.GetRealHeight(94),
                                X = Application.GetRealWidth(260),
                                Y = Application.GetRealHeight(120),
                                Text = temperature.ToString() + "°",
                                TextColor = 0xff121212,
                                TextSize = 16
                            };
                            flroom.AddChidren(btnActemperature);
                            var btnAddTemperature = new Button//增加按钮
                            {
                                Width = Application.GetRealWidth(94),
                                Height = Application.GetRealHeight(94),
                                X = Application.GetRealWidth(450),
                                Y = Application.GetRealHeight(120),
                                UnSelectedImagePath = "AC/AC+.png",
                                SelectedImagePath = "AC/AC+Selected.png"
                            };
                            flroom.AddChidren(btnAddTemperature);

                            btnReduceTemperature1.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnReduceTemperature1.IsSelected = false;
                                if (temperature > 0)
                                {
                                    temperature--;
                                }
                                btnActemperature.Text = temperature.ToString() + "°";
                            };
                            btnReduceTemperature1.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnReduceTemperature1.IsSelected = true;
                            };
                            btnAddTemperature.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnAddTemperature.IsSelected = false;
                                // Upper bound 40; with the check for more than 0 above, values
                                // stay within 0–40.
                                if (temperature < 40)
                                {
                                    temperature++;
                                }
                                btnActemperature.Text = temperature.ToString() + "°";
                            };
                            btnAddTemperature.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                btnAddTemperature.IsSelected = true;
                            };
                            // Example: from 25, five plus taps and done store 30 on channel 0 and
                            // show "30°" on the temperature row.
                            btnenter.MouseUpEventHandler += (object sender2, MouseEventArgs e2) =>
                            {
                                SelectedDeviceStatus = "yes";
                                flMain.RemoveFromParent();
                                btnSelectedtemperature.Text = temperature.ToString() + "°";
                                if (dictionary.ContainsKey("sid") == false)
                                {
                                    dictionary.Add("sid", Sid(common, 0));
                                }
                                if (dictionary["sid"]?.ToString() != Sid(common, 0))
                                {
                                    dictionary.Remove("sid");
                                    dictionary.Add("sid", Sid(common, 0));
                                }
                                dictionary.Remove("value");
                                dictionary.Add("value", temperature);
                            };

                        };
                        btntemperature.MouseUpEventHandler += temperaturemouseup;
                        temperaturerow.MouseUpEventHandler += temperaturemouseup;

                        //湿度设置
                        int value = 0;
                        // Humidity works like the music volume: value starts at 0, the bar updates
                        // it and the row label live, and done stores it on channel 1.
                        EventHandler<MouseEventArgs> humiditymouseup = (object sender, MouseEventArgs e) =>
                        {
                            temperaturerow.BackgroundColor = 0x00000000;
                            humidityrow.BackgroundColor = 0xffff8c00;
                            pmrow.BackgroundColor = 0x00000000;
                            corow.BackgroundColor = 0x00000000;
                            FrameLayout flMain = new FrameLayout
                            {
                                BackgroundColor = 0x00000000
                            };
                            AddChidren(flMain);
                            flMain.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                flMain.RemoveFromParent();
                            };
                            var flroom = new FrameLayout()
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 100),
                                Height = Application.GetRealHeight(100),
                                BackgroundColor = 0xff2f2f2f
                            };
                            flMain.AddChidren(flroom);
                            //完成按钮
                            Button btnenter = new Button
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 100),
                                Width = Application.GetRealWidth(100),
                                Height = Application.GetRealHeight(50),
                                Text = Language.StringByID(R.MyInternationalizationString.complete),
                                X = Application.GetRealWidth(540)
                            };
                            flMain.AddChidren(btnenter);

                            var flSeekBar = new FrameLayout()// 滑动条
                            {
                                Width = Application.GetRealWidth(458),
                                Height = Application.GetRealHeight(50),
                                Gravity = Gravity.LeftCenter,
                                X = Application.GetRealWidth(30)
                            };
                            flroom.AddChidren(flSeekBar);
                            // The bar starts at the current value, so reopening continues from the
                            // last drag even when the picker was dismissed.
                            var horizontalSeekBarVol = new HorizontalSeekBar()
                            {
                                Width = Application.GetRealWidth(432),
                                Height = Application.GetRealHeight(50),
                                Radius = (uint)Application.GetRealHeight(25),
                                X = Application.GetRealWidth(13),
                                Gravity = Gravity.LeftCenter,
                                ProgressColor = 0xffff8c00,
                                Max = 100,
                                SleepTime = 1000,
                                ThumbRadius = 9,
                                Progress = value
                            };
                            flSeekBar.AddChidren(horizontalSeekBarVol);
                            var btnhumiditytitle = new Button
                            {
                                Y = Application.GetRealHeight(20),
                                Width = Application.GetRealWidth(300),
                                Height = Application.GetRealHeight(80),
                                X = Application.GetRealWidth(170),
                                TextColor = 0xff121212,
                                TextSize = 16,
                            };
                            btnenter.MouseUpEventHandler += (object sender2, MouseEventArgs e2) =>
                            {
                                SelectedDeviceStatus = "yes";
                                flMain.RemoveFromParent();
                                if (dictionary.ContainsKey("value"))
                                {
                                    dictionary.Remove("value");
                                    dictionary.Add("value", value);
                                }
                                else
                                {
                                    dictionary.Add("value", value);
                                }
                                if (dictionary.ContainsKey("sid") == false)
                                {
                                    dictionary.Add("sid", Sid(common, 1));
                                }
                                if (dictionary["sid"]?.ToString() != Sid(common, 1))
                                {
                                    dictionary.Remove("sid");
                                    dictionary.Add("sid", Sid(common, 1));
                                }
                                humidityvalue.Text = value.ToString() + "%";
                            };
                            horizontalSeekBarVol.ProgressChanged += (sender11, e11) =>
                            {
                                value = horizontalSeekBarVol.Progress;
                                humidityvalue.Text = value.ToString() + "%";
                            };
                        };
                        btnhumidity.MouseUpEventHandler += humiditymouseup;
                        humidityrow.MouseUpEventHandler += humiditymouseup;
                        //PM2.5
                        int pm = 90;
                        // pm starts at 90. The three buttons set the fixed levels 90, 70 and 50,
                        // and done stores the chosen number on channel 5.
                        EventHandler<MouseEventArgs> pmmouseup = (object sender, MouseEventArgs e) =>
                        {
                            temperaturerow.BackgroundColor = 0x00000000;
                            humidityrow.BackgroundColor = 0x00000000;
                            pmrow.BackgroundColor = 0xffff8c00;
                            corow.BackgroundColor = 0x00000000;
                            FrameLayout flMain = new FrameLayout
                            {
                                BackgroundColor = 0x00000000
                            };
                            AddChidren(flMain);
                            flMain.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                flMain.RemoveFromParent();
                            };
                            var flroom = new FrameLayout()
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Height = Application.GetRealHeight(320),
                                BackgroundColor = 0xffffffff
                            };
                            flMain.AddChidren(flroom);
                            Button btnenter = new Button//完成
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Width = Application.GetRealWidth(100),
                                Height = Application.GetRealHeight(50),
                                Text = Language.StringByID(R.MyInternationalizationString.complete),
                                X = Application.GetRealWidth(540)
                            };
                            flMain.AddChidren(btnenter);
                            btnenter.MouseUpEventHandler += (object sender2, MouseEventArgs e2) =>
                            {
                                SelectedDeviceStatus = "yes";
                                flMain.RemoveFromParent();
                                if (dictionary.ContainsKey("sid") == false)
                                {
                                    dictionary.Add("sid", Sid(common, 5));
                                }
                                if (dictionary["sid"]?.ToString() != Sid(common, 5))
                                {
                                    dictionary.Remove("sid");
                                    dictionary.Add("sid", Sid(common, 5));
                                }
                                dictionary.Remove("value");
                                dictionary.Add("value", pm);
                                // Level text: 0–59 gives the difference text, 60–74 middle and
                                // 75–100 excellent. Example: pm 70 falls in the second range. A
                                // number outside 0–100 leaves the label unchanged.
                                if (0 <= pm && pm < 60)
                                {
                                    pmvalue.Text = Language.StringByID(R.MyInternationalizationString.difference);
                                }
                                else if (60 <= pm && pm < 75)
                                {
                                    pmvalue.Text = Language.StringByID(R.MyInternationalizationString.middle);
                                }
                                else if (75 <= pm && pm <= 100)
                                {
                                    pmvalue.Text = Language.StringByID(R.MyInternationalizationString.excellent);
                                }
                            };
                            var y = new Button()
                            {
                                Width = Application.GetRealWidth(186),
                                Height = Application.GetRealHeight(100),
                                X = Application.GetRealWidth(20),
                                Y = Application.GetRealHeight(120),
                                BackgroundColor = 0xff2f2f2f,
                                SelectedBackgroundColor = 0xffff8c00,
                                Text = Language.StringByID(R.MyInternationalizationString.excellent)
                            };
                            flroom.AddChidren(y);
                            var z = new Button()
                            {
                                Width = Application.GetRealWidth(186),
                                Height = Application.GetRealHeight(100),
                                X = Application.GetRealWidth(226),
                                Y = Application.GetRealHeight(120),
                                BackgroundColor = 0xff2f2f2f,
                                SelectedBackgroundColor = 0xffff8c00,
                                Text = Language.StringByID(R.MyInternationalizationString.middle)
                            };
                            flroom.AddChidren(z);
                            var c = new Button()
                            {
                                Width = Application.GetRealWidth(186),
                                Height = Application.GetRealHeight(100),
                                X = Application.GetRealWidth(432),
                                Y = Application.GetRealHeight(120),
                                BackgroundColor = 0xff2f2f2f,
                                SelectedBackgroundColor = 0xffff8c00,
                                Text = Language.StringByID(R.MyInternationalizationString.difference)
                            };
                            flroom.AddChidren(c);
                            // The row label is refreshed from pm as soon as the panel opens,
                            // before any choice. Opening the picker alone can therefore set the
                            // label, for example to the excellent text for the default 90.
                            if (0 <= pm && pm < 60)
                            {
                                pmvalue.Text = Language.StringByID(R.MyInternationalizationString.difference);
                            }
                            else if (60 <= pm && pm < 75)
                            {
                                pmvalue.Text =Language.StringByID(R.MyInternationalizationString.middle);
                            }
                            else if (75 <= pm && pm <= 100)
                            {
                                pmvalue.Text = Language.StringByID(R.MyInternationalizationString.excellent);
                            }
                            // The three buttons are exclusive through IsSelected. None is
                            // preselected when the panel opens, even though pm already holds a
                            // level.
                            y.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                y.IsSelected = true;
                                z.IsSelected = false;
                                c.IsSelected = false;
                                pm = 90;
                            };
                            z.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                y.IsSelected = false;
                                z.IsSelected = true;
                                c.IsSelected = false;
                                pm = 70;
                            };
                            c.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                y.IsSelected = false;
                                z.IsSelected = false;
                                c.IsSelected = true;
                                pm = 50;
                            };
                        };
                        pmrow.MouseUpEventHandler += pmmouseup;
                        btnPM.MouseUpEventHandler += pmmouseup;

                        //CO
                        int co = 90;
                        // CO uses the same three-level picker as PM2.5 with its own co value,
                        // starting at 90, and stores on channel 10.
                        EventHandler<MouseEventArgs> comouseup = (object sender, MouseEventArgs e) =>
                        {
                            temperaturerow.BackgroundColor = 0x00000000;
                            humidityrow.BackgroundColor = 0x00000000;
                            pmrow.BackgroundColor = 0x00000000;
                            corow.BackgroundColor = 0xffff8c00;
                            FrameLayout flMain = new FrameLayout
                            {
                                BackgroundColor = 0x00000000
                            };
                            AddChidren(flMain);
                            flMain.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                flMain.RemoveFromParent();
                            };
                            var flroom = new FrameLayout()
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Height = Application.GetRealHeight(320),
                                BackgroundColor = 0xffffffff
                            };
                            flMain.AddChidren(flroom);
                            Button btnenter = new Button//完成
                            {
                                Y = Application.GetRealHeight(Application.DesignHeight - 320),
                                Width = Application.GetRealWidth(100),
                                Height = Application.GetRealHeight(50),
                                Text = Language.StringByID(R.MyInternationalizationString.complete),
                                X = Application.GetRealWidth(540)
                            };
                            flMain.AddChidren(btnenter);
                            btnenter.MouseUpEventHandler += (object sender2, MouseEventArgs e2) =>
                            {
                                SelectedDeviceStatus = "yes";
                                flMain.RemoveFromParent();
                                if (dictionary.ContainsKey("sid") == false)
                                {
                                    // Channel 10 here is the same number as the 0x0a tested in the
                                    // editor block below.
                                    dictionary.Add("sid", Sid(common, 10));
                                }
                                if (dictionary["sid"]?.ToString() != Sid(common, 10))
                                {
                                    dictionary.Remove("sid");
                                    dictionary.Add("sid", Sid(common, 10));
                                }
                                dictionary.Remove("value");
                                dictionary.Add("value", co);
                                if (0 <= co && co < 60)
                                {
                                    covalue.Text = Language.StringByID(R.MyInternationalizationString.difference);
                                }
                                else if (60 <= co && co < 75)
                                {
                                    covalue.Text = Language.StringByID(R.MyInternationalizationString.middle);
                                }
                                else if (75 <= co && co <= 100)
                                {
                                    covalue.Text = Language.StringByID(R.MyInternationalizationString.excellent);
                                }
                            };
                            var y = new Button()
                            {
                                Width = Application.GetRealWidth(186),
                                Height = Application.GetRealHeight(100),
                                X = Application.GetRealWidth(20),
                                Y = Application.GetRealHeight(120),
                                BackgroundColor = 0xff2f2f2f,
                                SelectedBackgroundColor = 0xffff8c00,
                                Text = Language.StringByID(R.MyInternationalizationString.excellent)
                            };
                            flroom.AddChidren(y);
                            var z = new Button()
                            {
                                Width = Application.GetRealWidth(186),
                                Height = Application.GetRealHeight(100),
                                X = Application.GetRealWidth(226),
                                Y = Application.GetRealHeight(120),
                                BackgroundColor = 0xff2f2f2f,
                                SelectedBackgroundColor = 0xffff8c00,
                                Text = Language.StringByID(R.MyInternationalizationString.middle)
                            };
                            flroom.AddChidren(z);
                            var c = new Button()
                            {
                                Width = Application.GetRealWidth(186),
                                Height = Application.GetRealHeight(100),
                                X = Application.GetRealWidth(432),
                                Y = Application.GetRealHeight(120),
                                BackgroundColor = 0xff2f2f2f,
                                SelectedBackgroundColor = 0xffff8c00,
                                Text = Language.StringByID(R.MyInternationalizationString.difference)
                            };
                            flroom.AddChidren(c);
                            // As with PM2.5, opening the panel rewrites the CO row label from the
                            // current co before any button is pressed.
                            if (0 <= co && co < 60)
                            {
                                covalue.Text = Language.StringByID(R.MyInternationalizationString.difference);
                            }
                            else if (60 <= co && co < 75)
                            {
                                covalue.Text = Language.StringByID(R.MyInternationalizationString.middle);
                            }
                            else if (75 <= co && co <= 100)
                            {
                                covalue.Text = Language.StringByID(R.MyInternationalizationString.excellent);
                            }
                            y.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                y.IsSelected = true;
                                z.IsSelected = false;
                                c.IsSelected = false;
                                co = 90;
                            };
                            z.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                y.IsSelected = false;
                                z.IsSelected = true;
                                c.IsSelected = false;
                                co = 70;
                            };
                            c.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                y.IsSelected = false;
                                z.IsSelected = false;
                                c.IsSelected = true;
                                co = 50;
                            };
                        };
                        corow.MouseUpEventHandler += comouseup;
                        btnco.MouseUpEventHandler += comouseup;
                        // channel picks the row: 0 temperature, 1 humidity, 5 PM2.5 and 0x0a CO.
                        // Each branch also seeds the matching captured number so its picker
                        // continues from the stored value.
                        if (IsDeviceEditor == true)
                        {
                            if (channel == 0x00)
                            {
                                temperaturerow.BackgroundColor = 0xffff8c00;
                                humidityrow.BackgroundColor = 0x00000000;
                                pmrow.BackgroundColor = 0x00000000;
                                corow.BackgroundColor = 0x00000000;
                                btnSelectedtemperature.Text = statevalue + "°";
                                temperature = int.Parse(statevalue);
                            }
                            else if (channel == 0x01)//湿度
                            {
                                temperaturerow.BackgroundColor = 0x00000000;
                                humidityrow.BackgroundColor = 0xffff8c00;
                                pmrow.BackgroundColor = 0x00000000;
                                corow.BackgroundColor = 0x00000000;
                                humidityvalue.Text = statevalue + "%";
                                value = int.Parse(statevalue);
                            }
                            else if (channel == 0x05)//pm2.5
                            {
                                temperaturerow.BackgroundColor = 0x00000000;
                                humidityrow.BackgroundColor = 0x00000000;
                                pmrow.BackgroundColor = 0xffff8c00;
                                corow.BackgroundColor = 0x00000000;

                                // The stored number is mapped to a level text with the same
                                // thresholds as done. A stored "80" shows the excellent text.
                                pm = int.Parse(statevalue);
                                if (0 <= pm && pm < 60)
                                {
                                    pmvalue.Text = Language.StringByID(R.MyInternationalizationString.difference);
                                }
                                else if (60 <= pm && pm < 75)
                                {
                                    pmvalue.Text = Language.StringByID(R.MyInternationalizationString.middle);
                                }
                                else if (75 <= pm && pm <= 100)
                                {
                                    pmvalue.Text = Language.StringByID(R.MyInternationalizationString.excellent);
                                }
                            }
                            else if (channel == 0x0a)
                            {
                                temperaturerow.BackgroundColor = 0x00000000;
                                humidityrow.BackgroundColor = 0x00000000;
                                pmrow.BackgroundColor = 0x00000000;
                                corow.BackgroundColor = 0xffff8c00;
                                // Same mapping for CO. A stored "65" falls in 60–74 and shows the
                                // middle text.
                                co = int.Parse(statevalue);
                                if (0 <= co && co < 60)
                                {
                                    covalue.Text = Language.StringByID(R.MyInternationalizationString.difference);
                                }
                                else if (60 <= co && co < 75)
                                {
                                    covalue.Text = Language.StringByID(R.MyInternationalizationString.middle);
                                }
                                else if (75 <= co && co <= 100)
                                {
                                    covalue.Text = Language.StringByID(R.MyInternationalizationString.excellent);
                                }
                            }

                        }

                    }
                    break;
                    default:break;
            };

            // Full-width complete button under the list, 80 units tall.
            var btncomplete = new Button// 完成
            {
                Y = VerticalScrolViewLayout.Bottom,
                Height = Application.GetRealHeight(80),
                TextID = R.MyInternationalizationString.complete,
                TextSize = 16
            };
            AddChidren(btncomplete);
            btncomplete.MouseUpEventHandler += (sender, e) =>
            {
                // A choice made on this visit always wins, in editor mode too: the Output is added
                // with the dictionary as the last handler left it.
                if (SelectedDeviceStatus == "yes")
                {
                    Logic.CurrentLogic.AddOutput(outputifon);
                }
                else
                {
                    // Without a choice, a new output gets a prompt and the page stays open,
                    // because return skips the navigation below.
                    if (IsDeviceEditor == false)
                    {
                        var alert = new Alert(Language.StringByID(R.MyInternationalizationString.Prompt), Language.StringByID(R.MyInternationalizationString.selectdevicestatuscondition), Language.StringByID(R.MyInternationalizationString.OK));
                        alert.Show();
                        return;
                    }
                    else
                    {
                        // In editor mode without a new choice nothing is added and the flag is
                        // cleared, and the page still leaves below.
                        IsDeviceEditor = false;
                    }
                }
                // Removes this page, then opens a new LogicCommunalPage on
                // MainPage.MainFrameLayout for the same gateway, with an empty callback.
                RemoveFromParent();
                var logiccommunalpage = new LogicCommunalPage();
                MainPage.MainFrameLayout.AddChidren(logiccommunalpage);
                logiccommunalpage.Show(superGateWay, () =>
                {
                });
            };
        }
        #region 空调修改状态
        /// <summary>
        /// Puts the same icon on both buttons for HVAC modes 0–4: 0 ACRefrigeration, 1 ACHeating, 2
        /// ACModeAuto, 3 ACAuto, 4 ACDehumidification. Any other number shows the mode-0 icon.
        /// Callers pass a new unattached Button for whichever of the two should stay as it is.
        /// </summary>
        private void ACupdateModeImage(int mode, Button btn, Button btn1)
        {
            switch (mode)
            {
                case 0:
                    btn.UnSelectedImagePath = "AC/ACRefrigeration.png";//制冷
                    btn1.UnSelectedImagePath = "AC/ACRefrigeration.png";
                    break;
                case 1:
                    btn.UnSelectedImagePath = "AC/ACHeating.png";//制热
                    btn1.UnSelectedImagePath = "AC/ACHeating.png";
                    break;
                case 2:
                    btn.UnSelectedImagePath = "AC/ACModeAuto.png";//自动
                    btn1.UnSelectedImagePath = "AC/ACModeAuto.png";
                    break;
                case 3:
                    btn.UnSelectedImagePath = "AC/ACAuto.png";//自动
                    btn1.UnSelectedImagePath = "AC/ACAuto.png";
                    break;
                case 4:
                    btn.UnSelectedImagePath = "AC/ACDehumidification.png";//除湿
                    btn1.UnSelectedImagePath = "AC/ACDehumidification.png";
                    break;
                default:
                    btn.UnSelectedImagePath = "AC/ACRefrigeration.png";
                    btn1.UnSelectedImagePath = "AC/ACRefrigeration.png";
                    break;
            }
        }
        #endregion
        #region 新风修改状态
        /// <summary>
        /// Puts the same icon on both buttons for fresh-air modes 0–3: 0 FASmart, 1 FAManual, 2
        /// FAInternalCirculation, 3 FAConstantTemp. Any other number falls back to FASmart. Callers
        /// pass a throwaway Button to leave one side unchanged.
        /// </summary>
        private void FreshAirReadupdateModeImage(int mode, Button btn, Button btn1)
        {
            switch (mode)
            {
                case 0:
                    btn.UnSelectedImagePath = "FreshAir/FASmart.png";//智能
                    btn1.UnSelectedImagePath = "FreshAir/FASmart.png";
                    break;
                case 1:
                    btn.UnSelectedImagePath = "FreshAir/FAManual.png";//手动
                    btn1.UnSelectedImagePath = "FreshAir/FAManual.png";
                    break;
                case 2:
                    btn.UnSelectedImagePath = "FreshAir/FAInternalCirculation.png";//内循环
                    btn1.UnSelectedImagePath = "FreshAir/FAInternalCirculation.png";
                    break;
                case 3:
                    btn.UnSelectedImagePath = "FreshAir/FAConstantTemp.png";//恒温
                    btn1.UnSelectedImagePath = "FreshAir/FAConstantTemp.png";
                    break;
                default:
                    btn.UnSelectedImagePath = "FreshAir/FASmart.png";
                    btn1.UnSelectedImagePath = "FreshAir/FASmart.png";
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Returns the sid of the function in common whose channel byte, bits 16–23 of the hex id,
        /// equals val. When several match, the last one wins. It returns "" when none matches, and
        /// also when any sid fails to parse, functions is null or a parse overflows, because the
        /// catch turns every exception into "".
        /// </summary>
        private string Sid(SuperGateWayCommon common,int val)
        {
            List<string> sidlist = new List<string>();
            List<int> channellist = new List<int>();
            string sid = "";
            try
            {
                foreach (Function item in common.functions)
                {
                    if (item.sid != null)
                    {
                        // All non-null sids are gathered before any is parsed. A single bad sid
                        // anywhere in the list therefore makes the whole call return "", even if a
                        // good match exists.
                        sidlist.Add((item.sid));
                    }
                }
                foreach (var item in sidlist)
                {
                    // Only the channel byte is compared. Example: for val 1, "1000010203010005"
                    // matches because its hex digits 11–12 are "01", while "1000010203000005" does
                    // not. val 10 matches channel 0x0a, and a val above 255 can never match.
                    var channel = (byte)((Convert.ToUInt64(item, 16) >> 16) & 0xFF);
                    if (channel == val)
                    {
                        sid = item;
                    }
                }
            }
            catch
            {
                return "";
            }
            return sid;
        }
    }
}
