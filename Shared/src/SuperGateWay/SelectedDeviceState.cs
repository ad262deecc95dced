/*
 * Builds a full-screen picker where the user chooses the state of one gateway device that a logic
 * rule should react to, and records that choice as a single Input. Show lays out a header, a
 * scrolling list whose rows depend on common.Type, and a complete button. The selection handlers
 * all write into one shared Input (inputifon) and set the local flag SelectedDeviceStatuscondition
 * to "yes". The Input's sid comes from Sid, which picks, among the device's function sids, the one
 * whose state byte equals the row's state number; its value holds the chosen setting. When
 * IsDeviceEditor is set before Show, the current rule's inputs are scanned for this device so a
 * row can be preselected. Pressing complete passes the Input to Logic.CurrentLogic.AddInput,
 * removes the picker and opens a LogicCommunalPage.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Shared;
using Shared.SimpleControl;
using Shared.SimpleControl.R;

namespace SuperGateWay
{
    /// <summary>
    /// Layout that holds the whole picker. A caller constructs it, sets IsDeviceEditor when an
    /// existing condition is being edited, and calls Show, which builds every child view into this
    /// layout and wires all handlers. Nothing else in the class keeps state between calls: the
    /// selection state lives in locals captured by Show's lambdas, so each Show call gets its own
    /// Input and its own flag.
    /// </summary>
    public class SelectedDeviceState:FrameLayout
    {

        /// <summary>
        /// Only sets a tag on the layout. Nothing in this class reads the tag back, and no views
        /// are created until Show runs.
        /// </summary>
        public SelectedDeviceState()
        {
            // The tag string "Logic" is the only state the constructor sets; every other property
            // is left at the FrameLayout defaults until Show assigns the background color.
            Tag = "Logic";
        }
        /// <summary>
        /// Edit-mode switch that Show reads synchronously while it builds the rows, so it has to be
        /// set before Show is called; setting it afterwards changes only the complete button's
        /// behaviour. When true, Show looks up this device's existing input in Logic.CurrentLogic
        /// and highlights the matching row. The back button always resets it to false. The complete
        /// button resets it only when nothing new was chosen in edit mode, so an instance reused
        /// after a recorded edit keeps the flag set.
        /// </summary>
        public bool IsDeviceEditor = false;
        /// <summary>
        /// 设备状态
        /// </summary>
        /// <param name="common">选中设备</param>
        public void Show(SuperGateWayCommon common,GateWay superGateWay)
        {
            // Dark background for the whole page. The 30-unit button added next has no text, image
            // or handler, so it shows only as a blank strip at the top; the banner below starts at
            // Y 30 to sit right under it.
            BackgroundColor = 0xFF1F1F1F;
            AddChidren(new Button()
            {
                Height= Application.GetRealHeight(30),
            });
            // Banner of height 100 placed at Y 30. Together the strip and the banner take 130
            // design units, which is the 130 subtracted when the scroll list's height is worked
            // out below.
            var flNaheBanner = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(30),
            };
            AddChidren(flNaheBanner);
            // Title showing the localized device-state text at size 17. No position or size is
            // set, so it takes the control's default placement inside the banner, and the back
            // button added next is drawn over its left side.
            Button lblTitle = new Button()
            {
                TextID = MyInternationalizationString.devicestate,
                TextSize = 17,
            };
            flNaheBanner.AddChidren(lblTitle);
            // Back icon 82 wide and 89 tall, 10 units from the left and centered vertically in the
            // 100-unit banner. It uses MouseDown rather than MouseUp, so the page closes as soon
            // as the icon is pressed.
            var btnBack = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            flNaheBanner.AddChidren(btnBack);
            // Back discards the picker without touching the current logic: nothing chosen on this
            // page is added. The edit flag is cleared so that, if the same object is shown again,
            // it starts in add mode.
            btnBack.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
                IsDeviceEditor = false;
            };
            // Subtitle band of height 100 directly under the banner. Its Y is read from
            // flNaheBanner.Bottom, so it follows the banner if the banner's height or position
            // changes.
            var buttonValue = new FrameLayout()
            {
                Y = flNaheBanner.Bottom,
                Height = Application.GetRealHeight(100),
                BackgroundColor = 0xFF0F0F0F,
            };
            AddChidren(buttonValue);

            // Subtitle text is the localized "setup" string, then common.Name, then the localized
            // "state" string, joined with nothing in between. Any spacing between the words
            // therefore has to come from the translations or the device name itself.
            var lblname = new Button()
            {
                Text = Language.StringByID(MyInternationalizationString.setup) + common.Name + Language.StringByID(MyInternationalizationString.state),
                TextSize = 16,
                TextAlignment= TextAlignment.CenterLeft,
                X = Application.GetRealWidth(40),
            };
            buttonValue.AddChidren(lblname);

            // List height is the design height minus 130 (top strip plus banner), minus 100 for
            // the subtitle band and minus 80 for the complete button. With a design height of
            // 1136, for example, the list starts at 230 and is 826 tall, so the 80-unit complete
            // button placed at scrl.Bottom ends exactly at 1136. Changing any of those heights
            // needs the same change in this sum.
            var scrl = new VerticalScrolViewLayout
            {
                Y = buttonValue.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight- 130-100-80),
                BackgroundColor = 0xFF323232,
            };
            AddChidren(scrl);

            // Becomes "yes" as soon as any selection handler or popup commit records a choice. The
            // complete handler adds the Input only when it reads "yes". It is a local captured by
            // the lambdas, so every Show call starts again at "no".
            string SelectedDeviceStatuscondition = "no";
            // The only Input this page fills. Each selection handler overwrites its sid and value,
            // so only the last choice made before complete is kept. This same object is what the
            // complete handler passes to AddInput, so later taps on this page, if it were still
            // shown, would change that object.
            Input inputifon = new Input();
            // State number of the existing input that edit mode matches, taken from bits 16 to 23
            // of its sid. The 8 it starts with is replaced by the scan below whenever any input
            // with a head-1 sid is found. The cases whose rows target several state numbers (air
            // conditioner, floor heating, fresh air, music, door lock, sensor) use it to decide
            // which row to highlight.
            byte devicetid = 8;
            // Value of the matched existing input as text, or "25" when nothing matched or edit
            // mode is off. Several edit branches below pass it to int.Parse, which throws
            // FormatException for text that is not a whole number, so those branches need the
            // stored value to be an integer.
            string value = "25";
            // Edit mode only: walk the current logic's inputs in order and stop at the first one
            // whose decoded device type and loop id both match the selected device. Outside edit
            // mode devicetid stays 8 and value stays "25", and neither is read.
            if (IsDeviceEditor)
            {
                foreach (Input input in Logic.CurrentLogic.input)
                {
                    // Inputs whose sid is null are skipped without being decoded.
                    if (input.sid != null)
                    {
                        // The sid is parsed as a base-16 number into 64 bits. Convert.ToUInt64
                        // with base 16 throws FormatException for text that is not hex and
                        // OverflowException when the digits do not fit in 64 bits; such an
                        // exception leaves this loop and Show.
                        string inputsstr = input.sid;
                        Convert.ToUInt64(inputsstr, 16);
                        ulong intsidstr = Convert.ToUInt64(inputsstr, 16);
                        // The top four bits (60 to 63) select how the rest of the sid is laid out.
                        // Only layout 1 is decoded here; inputs with any other head are passed
                        // over, leaving devicetid and value as they were.
                        byte head = (byte)((intsidstr >> 60) & 15);
                        if (head == 1)
                        {
                            // Decoding of a head-1 sid, traced for 1000010203040005: netType is 1
                            // (bits 40 to 47), channel is 2 (bits 32 to 39), device type is 3
                            // (bits 24 to 31), state number is 4 (bits 16 to 23) and the low
                            // 16-bit field is 5, which gives the loop id "1_2_5". Bits 48 to 59
                            // are not read.
                            var netType = (byte)((intsidstr >> 40) & 0xFF);
                            var channel = (byte)((intsidstr >> 32) & 0xFF);
                            var devicetype = (byte)((intsidstr >> 24) & 0xFF);
                            // devicetid is written for every head-1 input before the type and
                            // loop-id checks. If no input matches, it therefore holds the state
                            // number of the last head-1 input seen, while value keeps the "25"
                            // default; it stays 8 only when no input has a head-1 sid.
                            devicetid = (byte)((intsidstr >> 16) & 0xFF);
                            uint Value = (uint)((intsidstr) & 0xFFFF);
                            // The loop id joins network type, channel and the low 16-bit field
                            // with underscores and is compared as plain text with
                            // common.CommonLoopID, so both sides must use the same decimal
                            // formatting; "1_2_5" does not equal "01_02_05".
                            string loopid = netType.ToString() + "_" + channel.ToString() + "_" + Value.ToString();
                            // Logic.devicetype turns the type byte and state number into a type
                            // name, which has to equal the name of common.Type's enum value for
                            // this input to count as the selected device's.
                            if (Logic.devicetype(devicetype, devicetid) == common.Type.ToString())
                            {
                                if (common.CommonLoopID == loopid)
                                {
                                    // First match wins: its value, turned to text, becomes the
                                    // preselection and the loop stops, which leaves devicetid at
                                    // this input's state number. A later input for the same device
                                    // and loop is never looked at.
                                    value = input.value.ToString();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // Each case adds its own rows to the scroll list and wires their handlers. The number
            // each handler passes to Sid is the state number of the device function the condition
            // targets, and inputifon.value is what that function has to equal. A device type with
            // no case gets an empty list; complete then shows the prompt in add mode and simply
            // leaves in edit mode.
            switch (common.Type)
            {
                // On/off switch. Both rows target state number 0: open records value 1 and close
                // records value 0.
                case DeviceType.LightSwitch:
                    // Open row, 100 tall. The row and the label button on it get the same handler,
                    // so a tap on either one records the choice; the same pairing is used for
                    // every row in the cases below.
                    var openrowlayout = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(openrowlayout);
                    // Label 300 wide, indented 40 from the left, filling the row's height. The
                    // SelectedBackgroundColor is set on this label only; the handlers color the
                    // rows themselves by changing BackgroundColor.
                    var open = new Button()
                    {
                        TextID = MyInternationalizationString.open,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                        SelectedBackgroundColor = 0xFFFE5E00,
                    };
                    openrowlayout.AddChidren(open);
                    var closerowlayout = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(closerowlayout);
                    var close = new Button()
                    {
                        TextID = MyInternationalizationString.close,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    closerowlayout.AddChidren(close);

                    // Open: color this row with the accent color and make the close row
                    // transparent, then record value 1. The sid is filled from Sid(common, 0) only
                    // while it is still the empty string; because both rows here use state 0, a
                    // sid once found is never replaced, and when Sid returns "" the next tap tries
                    // again.
                    openrowlayout.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout.BackgroundColor = 0xFFFE5E00;
                        closerowlayout.BackgroundColor = 0x00000000;
                        inputifon.value = 1;

                        if (inputifon.sid == "")
                        {
                            inputifon.sid = Sid(common, 0);
                        }
                    };
                    // Same as the row handler above, for taps on the open label.
                    open.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout.BackgroundColor = 0xFFFE5E00;
                        closerowlayout.BackgroundColor = 0x00000000;
                        inputifon.value = 1;

                        if (inputifon.sid == "")
                        {
                            inputifon.sid = Sid(common, 0);
                        }
                    };
                    // Close: record value 0 under the same state-0 sid. The sid is checked before
                    // the colors change here, which does not affect the result because nothing
                    // reads the colors.
                    closerowlayout.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        if (inputifon.sid == "")
                        {
                            inputifon.sid = Sid(common, 0);
                        }
                        closerowlayout.BackgroundColor = 0xFFFE5E00;
                        openrowlayout.BackgroundColor = 0x00000000;
                        inputifon.value = 0;
                    };
                    // Same as the close row handler, for taps on the close label.
                    close.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        if (inputifon.sid == "")
                        {
                            inputifon.sid = Sid(common, 0);
                        }
                        closerowlayout.BackgroundColor = 0xFFFE5E00;
                        openrowlayout.BackgroundColor = 0x00000000;
                        inputifon.value = 0;
                    };
                    // Preselection in edit mode: exactly "0" highlights close, any other text,
                    // including the "25" used when nothing matched, highlights open. Only colors
                    // change; inputifon stays empty and the flag stays "no", so pressing complete
                    // without tapping a row leaves the logic as it was and just returns to the
                    // logic page.
                    if (IsDeviceEditor == true)
                    {
                        if (value == "0")
                        {
                            openrowlayout.BackgroundColor = 0x00000000;
                            closerowlayout.BackgroundColor = 0xFFFE5E00;
                        }
                        else
                        {
                            closerowlayout.BackgroundColor = 0x00000000;
                            openrowlayout.BackgroundColor = 0xFFFE5E00;
                        }
                    }
                    break;
                // Dimmer: a seek bar whose progress becomes the value under state number 1, shown
                // as a percentage next to it.
                case DeviceType.LightDimming:
                    // Grey band of height 100 holding the bar on the left and the percentage label
                    // on the right.
                    var flvaluedefault = new FrameLayout()
                    {
                        Height = Application.GetRealHeight(100),
                        BackgroundColor = 0xFF4D4D4D,
                    };

                    scrl.AddChidren(flvaluedefault);
                    // Bar 490 wide starting 30 from the left, leaving room for the 120-wide label
                    // at X 540. Its range is left at the control's default.
                    var LighthorizontalSeekBar = new HorizontalSeekBar()
                    {
                        Width = Application.GetRealWidth(490),
                        Height = Application.GetRealHeight(100),
                        Radius = (uint)Application.GetRealHeight(25),
                        X = Application.GetRealWidth(30),
                        Gravity = Gravity.CenterVertical,
                        ProgressColor = 0xFFFE5E00
                    };
                    flvaluedefault.AddChidren(LighthorizontalSeekBar);
                    // Percentage label, starting at "0%" until the bar moves or edit mode puts a
                    // stored level on it.
                    var tempvalue = new Button()
                    {
                        Width = Application.GetRealWidth(120),
                        Height = Application.GetRealHeight(100),
                        Text = "0%",
                        TextColor = 0xFF121212,
                        X = Application.GetRealWidth(540),
                    };
                    flvaluedefault.AddChidren(tempvalue);
                    // Every progress change records the level and refreshes the label; dragging to
                    // 60, for example, sets value 60 and shows "60%". The sid comes from state 1
                    // and is filled only while still empty, so it is looked up on the first
                    // change.
                    LighthorizontalSeekBar.ProgressChanged += (sender1, e1) =>
                    {
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                        SelectedDeviceStatuscondition = "yes";
                        tempvalue.Text = LighthorizontalSeekBar.Progress.ToString() + "%";
                        inputifon.value = LighthorizontalSeekBar.Progress;
                    };

                    // Edit mode puts the stored level on the bar, for example "80" gives progress
                    // 80. With no matching input the bar shows the "25" default. int.Parse throws
                    // if the stored value is not a whole number.
                    if(IsDeviceEditor == true)
                    {
                        LighthorizontalSeekBar.Progress = int.Parse(value);
                        // The label is set directly from the bar's progress so it shows the
                        // restored level without waiting for a change event.
                        tempvalue.Text = LighthorizontalSeekBar.Progress.ToString()+"%";
                    }
                    break;
                // Curtain open and close: same rows and values as the on/off switch, state 0 with
                // 1 for open and 0 for close.
                case DeviceType.CurtainModel:
                    {
                    // Open row; its label and the close row below are built exactly as in the
                    // on/off switch case.
                    var openrowlayout1 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(openrowlayout1);
                    var open1 = new Button()
                    {
                        TextID = MyInternationalizationString.open,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                        SelectedBackgroundColor = 0xFFFE5E00,
                    };
                    openrowlayout1.AddChidren(open1);
                    var closerowlayout1 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(closerowlayout1);
                    var close1 = new Button()
                    {
                        TextID = MyInternationalizationString.close,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    closerowlayout1.AddChidren(close1);

                    // Open: record value 1 under the state-0 sid, which is looked up on the first
                    // tap only, then color this row and clear the close row.
                    openrowlayout1.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        if (inputifon.sid == "")
                        {
                            inputifon.sid = Sid(common, 0);
                        }
                        openrowlayout1.BackgroundColor = 0xFFFE5E00;
                        closerowlayout1.BackgroundColor = 0x00000000;
                        inputifon.value = 1;
                    };
                    // Same as the open row handler, for taps on the open label.
                    open1.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        if (inputifon.sid == "")
                        {
                            inputifon.sid = Sid(common, 0);
                        }
                        openrowlayout1.BackgroundColor = 0xFFFE5E00;
                        closerowlayout1.BackgroundColor = 0x00000000;
                        inputifon.value = 1;
                    };
                    // Close: record value 0 under state 0 and swap the highlight to the close row.
                    closerowlayout1.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        if (inputifon.sid == "")
                        {
                            inputifon.sid = Sid(common, 0);
                        }
                        closerowlayout1.BackgroundColor = 0xFFFE5E00;
                        openrowlayout1.BackgroundColor = 0x00000000;
                        inputifon.value = 0;
                    };
                    // Same as the close row handler, for taps on the close label.
                    close1.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        if (inputifon.sid == "")
                        {
                            inputifon.sid = Sid(common, 0);
                        }
                        closerowlayout1.BackgroundColor = 0xFFFE5E00;
                        openrowlayout1.BackgroundColor = 0x00000000;
                        inputifon.value = 0;
                    };
                    // Edit mode: exactly "0" highlights close; anything else, including the "25"
                    // used when nothing matched, highlights open. Nothing is recorded until a row
                    // is tapped.
                    if (IsDeviceEditor == true)
                    {
                        if (value == "0")
                        {
                            closerowlayout1.BackgroundColor = 0xFFFE5E00;
                            openrowlayout1.BackgroundColor = 0x00000000;
                        }
                        else
                        {
                            openrowlayout1.BackgroundColor = 0xFFFE5E00;
                            closerowlayout1.BackgroundColor = 0x00000000;
                        }
                    }
                    break;
                    }
                // Roller curtain: a seek bar like the dimmer's whose progress is the position
                // under state number 1.
                case DeviceType.CurtainRoller:
                    {
                    // Grey band holding the position bar and its percentage label, laid out like
                    // the dimmer's.
                    var flvaluedefault1 = new FrameLayout()
                    {
                        Height = Application.GetRealHeight(100),
                        BackgroundColor = 0xFF4D4D4D,
                    };

                    scrl.AddChidren(flvaluedefault1);
                    // Bar 490 wide at X 30 with the control's default range; the label next to it
                    // sits at X 540.
                    var curtainhorizontalSeekBar = new HorizontalSeekBar()
                    {
                        Width = Application.GetRealWidth(490),
                        Height = Application.GetRealHeight(100),
                        Radius = (uint)Application.GetRealHeight(25),
                        X = Application.GetRealWidth(30),
                        Gravity = Gravity.CenterVertical,
                        ProgressColor = 0xFFFE5E00
                    };
                    flvaluedefault1.AddChidren(curtainhorizontalSeekBar);
                    // Percentage label starting at "0%".
                    var tempvalue1 = new Button()
                    {
                        Width = Application.GetRealWidth(120),
                        Height = Application.GetRealHeight(100),
                        Text = "0%",
                        TextColor = 0xFF121212,
                        X = Application.GetRealWidth(540),
                    };
                    flvaluedefault1.AddChidren(tempvalue1);
                    // Every progress change writes the position into the Input and the label; 35,
                    // for example, records value 35 and shows "35%". Here the flag is set before
                    // the sid is looked up, which gives the same result as the dimmer's order.
                    curtainhorizontalSeekBar.ProgressChanged += (sender1, e1) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                        tempvalue1.Text = curtainhorizontalSeekBar.Progress.ToString() + "%";
                        inputifon.value = curtainhorizontalSeekBar.Progress;
                    };
                    // Edit mode restores the stored position on the bar and in the label; the
                    // value has to parse as a whole number.
                    if (IsDeviceEditor == true)
                    {
                        curtainhorizontalSeekBar.Progress = int.Parse(value);
                        tempvalue1.Text = curtainhorizontalSeekBar.Progress.ToString() + "%";
                    }
                    break;
                    }
                // Air conditioner: open and close on state 0, set temperature on state 3, mode on
                // state 1. These rows target different state numbers but share one Input, so every
                // handler that records a choice forces the sid to its own state; switching rows
                // therefore switches the targeted function as well as the value.
                case DeviceType.HVAC:
                    {
                    // Open row, followed by the close row; both are built like the on/off switch
                    // rows.
                    var openrowlayout2 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(openrowlayout2);
                    var open2 = new Button()
                    {
                        TextID = MyInternationalizationString.open,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                        SelectedBackgroundColor = 0xFFFE5E00,
                    };
                    openrowlayout2.AddChidren(open2);
                    var closerowlayout2 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(closerowlayout2);
                    var close2 = new Button()
                    {
                        TextID = MyInternationalizationString.close,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    closerowlayout2.AddChidren(close2);
                    // Current-temperature row. It is built with its label and gets a handler below
                    // that opens a popup, but that popup records nothing.
                    RowLayout currenttemperaturerow = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    Button currentTemperature = new Button()
                    {
                        TextID = MyInternationalizationString.currenttemperature,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    currenttemperaturerow.AddChidren(currentTemperature);
                    // Set-temperature row: a label on the left and the committed temperature on
                    // the right.
                    RowLayout temperaturerow = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(temperaturerow);
                    Button setTemperature = new Button()
                    {
                        TextID = MyInternationalizationString.actemperature,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    temperaturerow.AddChidren(setTemperature);
                    // Shows the committed set temperature, for example "23°", after the
                    // temperature popup's complete is pressed or when edit mode restores a state-3
                    // input.
                    Button btnSelectedtemperature = new Button()
                    {
                        X = Application.GetRealWidth(540),
                        Width = Application.GetRealWidth(80),
                        Height = Application.GetRealHeight(100),
                    };
                    temperaturerow.AddChidren(btnSelectedtemperature);
                    // Mode row: a label and an icon that shows the committed mode.
                    RowLayout moderow = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(moderow);
                    Button mode = new Button()
                    {
                        TextID = MyInternationalizationString.Mode,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    moderow.AddChidren(mode);
                    // Mode icon 105 by 105 at X 520. It has no image until ACupdateModeImage sets
                    // one, which happens when the mode popup opens, when a mode is committed, or
                    // in edit mode.
                    Button btnModeIcon = new Button()
                    {
                        X = Application.GetRealWidth(520),
                        Width = Application.GetRealWidth(105),
                        Height = Application.GetRealHeight(105),
                    };
                    moderow.AddChidren(btnModeIcon);
                    // Open: highlight only this row and clear the close, temperature and mode
                    // rows, then force the sid to state 0 and record value 1. The first check
                    // covers an empty sid; the second rewrites a sid left by the temperature or
                    // mode rows, so together they always leave Sid(common, 0).
                    openrowlayout2.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout2.BackgroundColor = 0xFFFE5E00;
                        closerowlayout2.BackgroundColor = 0x00000000;
                        temperaturerow.BackgroundColor = 0x00000000;
                        moderow.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;
                    };
                    // Same as the open row handler, for taps on the open label.
                    open2.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout2.BackgroundColor = 0xFFFE5E00;
                        closerowlayout2.BackgroundColor = 0x00000000;
                        temperaturerow.BackgroundColor = 0x00000000;
                        moderow.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;

                    };
                    // Close: the same clearing and state-0 sid as open, with value 0.
                    closerowlayout2.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        closerowlayout2.BackgroundColor = 0xFFFE5E00;
                        openrowlayout2.BackgroundColor = 0x00000000;
                        temperaturerow.BackgroundColor = 0x00000000;
                        moderow.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };
                    // Same as the close row handler, for taps on the close label.
                    close2.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        closerowlayout2.BackgroundColor = 0xFFFE5E00;
                        openrowlayout2.BackgroundColor = 0x00000000;
                        temperaturerow.BackgroundColor = 0x00000000;
                        moderow.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };
                    // Opens a bottom popup titled with the temperature-selection text. Its
                    // complete button and the transparent overlay both just remove the popup; the
                    // flag, sid and value are left as they were. It highlights the
                    // current-temperature row but does not clear the mode row.
                    EventHandler<MouseEventArgs> currentTemperatureHandler = (sender, e) =>
                    {
                        closerowlayout2.BackgroundColor = 0x00000000;
                        openrowlayout2.BackgroundColor = 0x00000000;
                        currenttemperaturerow.BackgroundColor = 0xFFFE5E00;
                        temperaturerow.BackgroundColor = 0x00000000;
                        // Transparent overlay added to this page above all other children, so the
                        // popup covers the whole screen; a tap on it removes the popup without
                        // recording anything.
                        FrameLayout flMain = new FrameLayout()
                        {
                            BackgroundColor = 0x00000000,
                        };
                        AddChidren(flMain);
                        flMain.MouseUpEventHandler += (sender1, e1) =>
                        {
                            flMain.RemoveFromParent();
                        };
                        // White panel covering the bottom 320 design units of the screen.
                        var flPrse = new FrameLayout()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Height = Application.GetRealHeight(320),
                            BackgroundColor = 0xFFFFFFFF,
                        };
                        flMain.AddChidren(flPrse);
                        // Named btnCancel but labelled with the complete text. It is added to the
                        // overlay, not to the panel, at the panel's top edge and 540 from the
                        // left, so it lines up with the panel's top-right corner.
                        var btnCancel = new Button()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(50),
                            Text = Language.StringByID(MyInternationalizationString.complete),
                            X = Application.GetRealWidth(540),
                        };
                        flMain.AddChidren(btnCancel);
                        btnCancel.MouseUpEventHandler += (sender2, e2) =>
                        {
                            flMain.RemoveFromParent();
                        };
                        var temperaturetext = new Button()
                        {
                            Y = Application.GetRealHeight(20),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(170),
                            TextID = MyInternationalizationString.Selectiontemperature,
                            TextColor = 0xFF121212,
                            TextSize = 16
                        };
                        flPrse.AddChidren(temperaturetext);
                    };
                    currenttemperaturerow.MouseUpEventHandler += currentTemperatureHandler;
                    currentTemperature.MouseUpEventHandler += currentTemperatureHandler;
                    // Working temperature for the set-temperature popup. It starts at 25 and,
                    // being a captured local, keeps the last stepped value between openings, even
                    // when the popup was closed by tapping the overlay. Edit mode may replace it
                    // with the stored temperature.
                    int temperature = 25;
                    // Set-temperature popup: minus and plus step the captured temperature between
                    // 16 and 30 and complete commits it under state 3. A new overlay and panel are
                    // built on every opening and removed on closing.
                    EventHandler<MouseEventArgs> temperatureHandler = (sender, e) =>
                    {
                        closerowlayout2.BackgroundColor = 0x00000000;
                        openrowlayout2.BackgroundColor = 0x00000000;
                        moderow.BackgroundColor = 0x00000000;
                        temperaturerow.BackgroundColor = 0xFFFE5E00;
                        FrameLayout flMain = new FrameLayout()
                        {
                            BackgroundColor = 0x00000000,
                        };
                        AddChidren(flMain);
                        flMain.MouseUpEventHandler += (sender1, e1) =>
                        {
                            flMain.RemoveFromParent();
                        };
                        var flPrse = new FrameLayout()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Height = Application.GetRealHeight(320),
                            BackgroundColor = 0xFFFFFFFF,
                        };
                        flMain.AddChidren(flPrse);
                        var btnCancel = new Button()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(50),
                            Text = Language.StringByID(MyInternationalizationString.complete),
                            X = Application.GetRealWidth(540),
                        };
                        flMain.AddChidren(btnCancel);
                        // Commit: remove the popup, mark a choice, force the sid to state 3
                        // (rewriting a sid left by the on/off or mode rows), store the temperature
                        // as the value and show it on the row, so 23 becomes value 23 and "23°".
                        btnCancel.MouseUpEventHandler += (sender2, e2) =>
                        {
                            flMain.RemoveFromParent();
                            SelectedDeviceStatuscondition = "yes";
                            if (inputifon.sid == "") { inputifon.sid = Sid(common, 3); }
                            if (inputifon.sid != Sid(common, 3)) { inputifon.sid = Sid(common, 3); }
                            inputifon.value = temperature;
                            btnSelectedtemperature.Text = temperature.ToString() + "°";
                        };
                        // Popup title, dark text on the white panel.
                        var temperaturetext = new Button()
                        {
                            Y = Application.GetRealHeight(20),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(170),
                            TextID = MyInternationalizationString.acSelectiontemperature,
                            TextColor = 0xFF121212,
                            TextSize = 16
                        };
                        flPrse.AddChidren(temperaturetext);
                        // Minus button at X 106. Its two image paths let IsSelected switch between
                        // the normal and pressed pictures.
                        var btnReduceTemperature = new Button()
                        {
                            Width = Application.GetRealWidth(94),
                            Height = Application.GetRealHeight(94),
                            X = Application.GetRealWidth(106),
                            Y = Application.GetRealHeight(120),
                            UnSelectedImagePath = "AC/AC-.png",
                            SelectedImagePath = "AC/AC-Selected.png",
                        };
                        flPrse.AddChidren(btnReduceTemperature);
                        // Middle label showing the working temperature with a degree sign; the
                        // step handlers refresh it after each tap.
                        var btnActemperature = new Button()
                        {
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(94),
                            X = Application.GetRealWidth(260),
                            Y = Application.GetRealHeight(120),
                            Text = temperature.ToString()+"°",
                            TextColor = 0xFF121212,
                            TextSize = 16,
                        };
                        flPrse.AddChidren(btnActemperature);
                        // Plus button at X 450, mirroring the minus button.
                        var btnAddTemperature = new Button()
                        {
                            Width = Application.GetRealWidth(94),
                            Height = Application.GetRealHeight(94),
                            X = Application.GetRealWidth(450),
                            Y = Application.GetRealHeight(120),
                            UnSelectedImagePath = "AC/AC+.png",
                            SelectedImagePath = "AC/AC+Selected.png",
                        };
                        flPrse.AddChidren(btnAddTemperature);
                        // Minus: lower the temperature by one but not below 16, so at 16 another
                        // tap leaves 16. IsSelected is set on press and cleared on release,
                        // showing the pressed image only while the finger is down.
                        btnReduceTemperature.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnReduceTemperature.IsSelected = false;
                            if (temperature > 16)
                            {
                                temperature--; 
                            }
                            btnActemperature.Text = temperature.ToString() + "°";
                        };
                        btnReduceTemperature.MouseDownEventHandler += (sender1, e1) =>
                        {
                            btnReduceTemperature.IsSelected = true;
                        };
                        // Plus: raise by one but not above 30; 29 becomes 30 and a further tap
                        // keeps 30.
                        btnAddTemperature.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnAddTemperature.IsSelected = false;
                            if (temperature < 30)
                            {
                                temperature++;
                            }
                            btnActemperature.Text = temperature.ToString() + "°";
                        };
                        btnAddTemperature.MouseDownEventHandler += (sender1, e1) =>
                        {
                            btnAddTemperature.IsSelected = true;
                        };
                    };
                    // The set-temperature label and its row both open the same popup.
                    setTemperature.MouseUpEventHandler += temperatureHandler;
                    temperaturerow.MouseUpEventHandler += temperatureHandler;
                    // Working mode number, kept between 0 and 4 by the arrow handlers, and
                    // captured so it survives between popup openings. Edit mode may set it from
                    // the stored value.
                    int acMode = 0;
                    // Mode popup: the arrows cycle acMode, and complete commits it under state 1
                    // and updates the row icon. It highlights the mode row and clears the others
                    // without touching the current-temperature row.
                    EventHandler<MouseEventArgs> modeHandler = (sender5, e5) =>
                    {
                        closerowlayout2.BackgroundColor = 0x00000000;
                        openrowlayout2.BackgroundColor = 0x00000000;
                        temperaturerow.BackgroundColor = 0x00000000;
                        moderow.BackgroundColor = 0xFFFE5E00;
                        FrameLayout flMain = new FrameLayout()
                        {
                            BackgroundColor = 0x00000000,
                        };
                        AddChidren(flMain);
                        flMain.MouseUpEventHandler += (sender1, e1) =>
                        {
                            flMain.RemoveFromParent();
                        };
                        // Dark panel of height 320 at the bottom, unlike the white temperature
                        // panel; the title keeps the dark text color.
                        var flPrse = new FrameLayout()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Height = Application.GetRealHeight(320),
                            BackgroundColor = 0xFF2F2F2F,
                        };
                        flMain.AddChidren(flPrse);
                        // Complete button, right-aligned and added to the overlay at the panel's
                        // top-right, like the temperature popup's.
                        var btnCancel = new Button()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(50),
                            Text = Language.StringByID(MyInternationalizationString.complete),
                            TextAlignment = TextAlignment.CenterRight,
                            X = Application.GetRealWidth(540),
                        };
                        flMain.AddChidren(btnCancel);
                        var modetext = new Button()
                        {
                            Y = Application.GetRealHeight(20),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(170),
                            TextID = MyInternationalizationString.selectedmode,
                            TextColor = 0xFF121212,
                            TextSize = 16
                        };
                        flPrse.AddChidren(modetext);
                        // Left arrow, built from the same minus images as the temperature popup.
                        var btnReduceTemperature = new Button()
                        {
                            Width = Application.GetRealWidth(94),
                            Height = Application.GetRealHeight(94),
                            X = Application.GetRealWidth(106),
                            Y = Application.GetRealHeight(120),
                            UnSelectedImagePath = "AC/AC-.png",
                            SelectedImagePath = "AC/AC-Selected.png",
                        };
                        flPrse.AddChidren(btnReduceTemperature);
                        // Icon of the mode being chosen, between the two arrows.
                        var btnmodeic = new Button()
                        {
                            Y = Application.GetRealHeight(107),
                            X = Application.GetRealWidth(260),
                            Width = Application.GetRealWidth(105),
                            Height = Application.GetRealHeight(105),
                        };
                        flPrse.AddChidren(btnmodeic);
                        // Right arrow, built from the plus images.
                        var btnAddTemperature = new Button()
                        {
                            Width = Application.GetRealWidth(94),
                            Height = Application.GetRealHeight(94),
                            X = Application.GetRealWidth(450),
                            Y = Application.GetRealHeight(120),
                            UnSelectedImagePath = "AC/AC+.png",
                            SelectedImagePath = "AC/AC+Selected.png",
                        };
                        flPrse.AddChidren(btnAddTemperature);

                        // When the popup opens, both the popup icon and the row icon are set to
                        // the current acMode, so with acMode 2 both show the auto-mode image.
                        ACupdateModeImage(acMode, btnModeIcon, btnmodeic);
                        // Commit: remove the popup, force the sid to state 1, refresh both icons
                        // and store acMode as the value; choosing mode 1, for example, records
                        // value 1.
                        btnCancel.MouseUpEventHandler += (sender2, e2) =>
                        {
                            flMain.RemoveFromParent();
                            SelectedDeviceStatuscondition = "yes";
                            if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                            if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                            ACupdateModeImage(acMode, btnModeIcon, btnmodeic);
                            inputifon.value = acMode;
                        };

                        // Left arrow on release: advance the mode forward through 0 to 4 and wrap,
                        // so 4 becomes 0; any number outside that range also becomes 0. A fresh
                        // Button that is never shown is passed as the row icon, so only the popup
                        // icon changes before complete.
                        btnReduceTemperature.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnReduceTemperature.IsSelected = false;
                            switch (acMode)
                            {
                                case 0: acMode = 1; break;
                                case 1: acMode = 2; break;
                                case 2: acMode = 3; break;
                                case 3: acMode = 4; break;
                                case 4: acMode = 0; break;
                                default: acMode = 0; break;
                            }
                            ACupdateModeImage(acMode, new Button(), btnmodeic);
                        };
                        btnReduceTemperature.MouseDownEventHandler += (sender1, e1) =>
                        {
                            btnReduceTemperature.IsSelected = true;
                        };
                        // Right arrow: the same forward step as the left arrow, 0 to 1 to 2 to 3
                        // to 4 and back to 0, with the same popup-only icon update.
                        btnAddTemperature.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnAddTemperature.IsSelected = false;
                            switch (acMode)
                            {
                                case 0: acMode = 1; break;
                                case 1: acMode = 2; break;
                                case 2: acMode = 3; break;
                                case 3: acMode = 4; break;
                                case 4: acMode = 0; break;
                                default: acMode = 0; break;
                            }
                            ACupdateModeImage(acMode, new Button(), btnmodeic);
                        };
                        btnAddTemperature.MouseDownEventHandler += (sender1, e1) =>
                        {
                            btnAddTemperature.IsSelected = true;
                        };
                    };
                    // The mode label and its row both open the mode popup.
                    moderow.MouseUpEventHandler += modeHandler;
                    mode.MouseUpEventHandler += modeHandler;
                    // Edit mode picks the row from the stored state number. State 0 highlights
                    // open for value "1" and close for anything else; state 3 highlights the
                    // temperature row and restores the temperature and its label; state 1
                    // highlights the mode row and restores the mode. Any other state number leaves
                    // every row uncolored.
                    if (IsDeviceEditor == true)
                    {
                        if (devicetid == 0)
                        {
                            if (value == "1")
                            {
                                closerowlayout2.BackgroundColor = 0x00000000;
                                openrowlayout2.BackgroundColor = 0xFFFE5E00;
                                currenttemperaturerow.BackgroundColor = 0x00000000;
                                temperaturerow.BackgroundColor = 0x00000000;
                                moderow.BackgroundColor = 0x00000000;
                            }
                            else
                            {
                                closerowlayout2.BackgroundColor = 0xFFFE5E00;
                                openrowlayout2.BackgroundColor = 0x00000000;
                                currenttemperaturerow.BackgroundColor = 0x00000000;
                                temperaturerow.BackgroundColor = 0x00000000;
                                moderow.BackgroundColor = 0x00000000;
                            }
                        }
                        else if (devicetid == 3)
                        {
                            closerowlayout2.BackgroundColor = 0x00000000;
                            openrowlayout2.BackgroundColor = 0x00000000;
                            currenttemperaturerow.BackgroundColor = 0x00000000;
                            temperaturerow.BackgroundColor = 0xFFFE5E00;
                            moderow.BackgroundColor = 0x00000000;
                            // Restoring into the captured temperature makes the popup open on the
                            // stored value, for example 26 instead of 25. int.Parse needs a whole
                            // number.
                            temperature = int.Parse(value);
                            btnSelectedtemperature.Text = value + "°";
                        }
                        else if (devicetid == 1)
                        {
                            closerowlayout2.BackgroundColor = 0x00000000;
                            openrowlayout2.BackgroundColor = 0x00000000;
                            currenttemperaturerow.BackgroundColor = 0x00000000;
                            temperaturerow.BackgroundColor = 0x00000000;
                            moderow.BackgroundColor = 0xFFFE5E00;
                            // The popup does not exist yet, so a fresh unshown Button takes the
                            // popup icon's place; the row icon gets the stored mode's image and
                            // acMode is set so the popup opens on that mode.
                            ACupdateModeImage(int.Parse(value), btnModeIcon, new Button());
                            acMode = int.Parse(value);
                        }
                    }
                    break;
                    }

                // Floor heating: open and close on state 0, and a set temperature on state 1 that
                // ranges from 0 to 100.
                case DeviceType.FoolHeat:
                    {
                    // Open row and, below it, the close row, built like the other open and close
                    // rows.
                    var openrowlayout3 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(openrowlayout3);
                    var open3 = new Button()
                    {
                        TextID = MyInternationalizationString.open,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                        SelectedBackgroundColor = 0xFFFE5E00,
                    };
                    openrowlayout3.AddChidren(open3);
                    var closerowlayout3 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(closerowlayout3);
                    var close3 = new Button()
                    {
                        TextID = MyInternationalizationString.close,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    closerowlayout3.AddChidren(close3);

                    // Current-temperature row with a value label on the right. None of its views
                    // get a handler.
                    var temperaturerow1 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    Button currentTemperature1 = new Button()
                    {
                        TextID = MyInternationalizationString.currenttemperature,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    temperaturerow1.AddChidren(currentTemperature1);

                    Button btnSelectedtemperature2 = new Button()
                    {
                        X = Application.GetRealWidth(540),
                        Width = Application.GetRealWidth(80),
                        Height = Application.GetRealHeight(100),

                    };
                    temperaturerow1.AddChidren(btnSelectedtemperature2);

                    // Set-temperature row; its label and the row open the temperature popup.
                    var temperaturerow = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(temperaturerow);
                    Button setTemperature = new Button()
                    {
                        TextID = MyInternationalizationString.foolheattemperature,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    temperaturerow.AddChidren(setTemperature);
                    // Shows the committed temperature, for example "28°", after complete or in
                    // edit mode.
                    Button btnSelectedtemperature = new Button()
                    {
                        X = Application.GetRealWidth(540),
                        Width = Application.GetRealWidth(80),
                        Height = Application.GetRealHeight(100),
                    };
                    temperaturerow.AddChidren(btnSelectedtemperature);
                    // Open: highlight this row, clear the close and temperature rows, force the
                    // sid to state 0 and record value 1, so a sid left by the temperature popup is
                    // replaced.
                    openrowlayout3.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout3.BackgroundColor = 0xFFFE5E00;
                        closerowlayout3.BackgroundColor = 0x00000000;
                        temperaturerow.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;
                    };
                    // Same as the open row handler, for taps on the open label.
                    open3.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout3.BackgroundColor = 0xFFFE5E00;
                        closerowlayout3.BackgroundColor = 0x00000000;
                        temperaturerow.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;

                    };
                    // Close: the same clearing and state-0 sid, with value 0.
                    closerowlayout3.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        closerowlayout3.BackgroundColor = 0xFFFE5E00;
                        openrowlayout3.BackgroundColor = 0x00000000;
                        temperaturerow.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };
                    // Same as the close row handler, for taps on the close label.
                    close3.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        closerowlayout3.BackgroundColor = 0xFFFE5E00;
                        openrowlayout3.BackgroundColor = 0x00000000;
                        temperaturerow.BackgroundColor = 0x00000000;

                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };
                    // Working temperature starting at 25 and kept between popup openings because
                    // it is captured.
                    int intvalue = 25;
                    // Temperature popup: highlights the temperature row, steps intvalue between 0
                    // and 100 and commits it under state 1 when complete is pressed.
                    EventHandler<MouseEventArgs> temperatureHandler = (sender, e) =>
                    {
                        closerowlayout3.BackgroundColor = 0x00000000;
                        openrowlayout3.BackgroundColor = 0x00000000;
                        temperaturerow.BackgroundColor = 0xFFFE5E00;
                        FrameLayout flMain = new FrameLayout()
                        {
                            BackgroundColor = 0x00000000,
                        };
                        AddChidren(flMain);
                        flMain.MouseUpEventHandler += (sender1, e1) =>
                        {
                            flMain.RemoveFromParent();
                        };
                        // White bottom panel of height 320, the same layout as the air
                        // conditioner's temperature popup.
                        var flPrse = new FrameLayout()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Height = Application.GetRealHeight(320),
                            BackgroundColor = 0xFFFFFFFF,
                        };
                        flMain.AddChidren(flPrse);
                        var btnCancel = new Button()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(50),
                            Text = Language.StringByID(MyInternationalizationString.complete),
                            X = Application.GetRealWidth(540),
                        };
                        flMain.AddChidren(btnCancel);
                        // Commit: remove the popup, show the temperature on the row (so 28 shows
                        // "28°"), force the sid to state 1 and store intvalue as the value.
                        btnCancel.MouseUpEventHandler += (sender2, e2) =>
                        {
                            SelectedDeviceStatuscondition = "yes";
                            flMain.RemoveFromParent();
                            btnSelectedtemperature.Text = intvalue.ToString() + "°";
                            if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                            if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                            inputifon.value = intvalue;
                        };
                        var temperaturetext = new Button()
                        {
                            Y = Application.GetRealHeight(20),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(170),
                            TextID = MyInternationalizationString.acSelectiontemperature,
                            TextColor = 0xFF121212,
                            TextSize = 16
                        };
                        flPrse.AddChidren(temperaturetext);
                        var btnReduceTemperature = new Button()
                        {
                            Width = Application.GetRealWidth(94),
                            Height = Application.GetRealHeight(94),
                            X = Application.GetRealWidth(106),
                            Y = Application.GetRealHeight(120),
                            UnSelectedImagePath = "AC/AC-.png",
                            SelectedImagePath = "AC/AC-Selected.png",
                        };
                        flPrse.AddChidren(btnReduceTemperature);
                        // Middle label with the working temperature, refreshed after each step.
                        var btnActemperature = new Button()
                        {
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(94),
                            X = Application.GetRealWidth(260),
                            Y = Application.GetRealHeight(120),
                            Text = intvalue.ToString() + "°",
                            TextColor = 0xFF121212,
                            TextSize = 16,
                        };
                        flPrse.AddChidren(btnActemperature);
                        var btnAddTemperature = new Button()
                        {
                            Width = Application.GetRealWidth(94),
                            Height = Application.GetRealHeight(94),
                            X = Application.GetRealWidth(450),
                            Y = Application.GetRealHeight(120),
                            UnSelectedImagePath = "AC/AC+.png",
                            SelectedImagePath = "AC/AC+Selected.png",
                        };
                        flPrse.AddChidren(btnAddTemperature);
                        // Minus: step down by one, stopping at 0; from 0 another tap keeps 0.
                        btnReduceTemperature.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnReduceTemperature.IsSelected = false;
                            if (intvalue > 0)
                            {
                                intvalue--;
                            }
                            btnActemperature.Text = intvalue.ToString() + "°";
                        };
                        btnReduceTemperature.MouseDownEventHandler += (sender1, e1) =>
                        {
                            btnReduceTemperature.IsSelected = true;
                        };
                        // Plus: step up by one, stopping at 100; 99 becomes 100 and a further tap
                        // keeps 100.
                        btnAddTemperature.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnAddTemperature.IsSelected = false;
                            if (intvalue < 100)
                            {
                                intvalue++;
                            }
                            btnActemperature.Text = intvalue.ToString() + "°";
                        };
                        btnAddTemperature.MouseDownEventHandler += (sender1, e1) =>
                        {
                            btnAddTemperature.IsSelected = true;
                        };
                    };
                    setTemperature.MouseUpEventHandler += temperatureHandler;
                    temperaturerow.MouseUpEventHandler += temperatureHandler;
                    // Edit mode: state 0 highlights open for value "1" and close otherwise; state
                    // 1 highlights the temperature row, restores intvalue and shows the stored
                    // value with a degree sign. Any other state number highlights nothing.
                    if (IsDeviceEditor == true)
                    {
                        if (devicetid == 0)
                        {
                            if (value == "1")
                            {
                                closerowlayout3.BackgroundColor = 0x00000000;
                                openrowlayout3.BackgroundColor = 0xFFFE5E00;
                                temperaturerow.BackgroundColor = 0x00000000;
                            }
                            else
                            {
                                closerowlayout3.BackgroundColor = 0xFFFE5E00;
                                openrowlayout3.BackgroundColor = 0x00000000;
                                temperaturerow.BackgroundColor = 0x00000000;
                            }
                        }
                        else if (devicetid == 1)
                        {
                            closerowlayout3.BackgroundColor = 0x00000000;
                            openrowlayout3.BackgroundColor = 0x00000000;
                            temperaturerow.BackgroundColor = 0xFFFE5E00;
                            intvalue = int.Parse(value);
                            btnSelectedtemperature.Text = value + "°";
                        }
                    }
                    break;
                    }
                // Fresh-air unit: open and close on state 0, and a mode on state 1 with four modes
                // numbered 0 to 3.
                case DeviceType.FreshAir:
                    {
                    // Open row followed by the close row, built like the other open and close
                    // rows.
                    var openrowlayout4 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(openrowlayout4);
                    var open4 = new Button()
                    {
                        TextID = MyInternationalizationString.open,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                        SelectedBackgroundColor = 0xFFFE5E00,
                    };
                    openrowlayout4.AddChidren(open4);
                    var closerowlayout4 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(closerowlayout4);
                    var close4 = new Button()
                    {
                        TextID = MyInternationalizationString.close,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    closerowlayout4.AddChidren(close4);
                    // Mode row with a label and an icon for the committed mode.
                    RowLayout moderow3 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(moderow3);
                    Button mode3 = new Button()
                    {
                        TextID = MyInternationalizationString.freshairmode,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    moderow3.AddChidren(mode3);
                    // Mode icon; it gets an image from FreshAirReadupdateModeImage when the popup
                    // opens, when a mode is committed, or in edit mode.
                    Button btnModeIcon = new Button()
                    {
                        X = Application.GetRealWidth(520),
                        Width = Application.GetRealWidth(105),
                        Height = Application.GetRealHeight(105),
                    };
                    moderow3.AddChidren(btnModeIcon);
                    // Open: highlight this row, clear the close and mode rows, force the sid to
                    // state 0 and record value 1.
                    openrowlayout4.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout4.BackgroundColor = 0xFFFE5E00;
                        closerowlayout4.BackgroundColor = 0x00000000;
                        moderow3.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;
                    };
                    // Same as the open row handler, for taps on the open label.
                    open4.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout4.BackgroundColor = 0xFFFE5E00;
                        closerowlayout4.BackgroundColor = 0x00000000;
                        moderow3.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;
                    };
                    // Close: same clearing and state-0 sid, value 0.
                    closerowlayout4.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        closerowlayout4.BackgroundColor = 0xFFFE5E00;
                        openrowlayout4.BackgroundColor = 0x00000000;
                        moderow3.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };
                    // Same as the close row handler, for taps on the close label.
                    close4.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        closerowlayout4.BackgroundColor = 0xFFFE5E00;
                        openrowlayout4.BackgroundColor = 0x00000000;
                        moderow3.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };

                    // Working fresh-air mode, kept between 0 and 3 by the arrow handlers and
                    // captured between popup openings.
                    int acMode = 0;
                    // Mode popup like the air conditioner's, but with four modes and fresh-air
                    // icons.
                    EventHandler<MouseEventArgs> modeHandler = (sender5, e5) =>
                    {
                        openrowlayout4.BackgroundColor = 0x00000000;
                        closerowlayout4.BackgroundColor = 0x00000000;
                        moderow3.BackgroundColor = 0xFFFE5E00;
                        FrameLayout flMain = new FrameLayout()
                        {
                            BackgroundColor = 0x00000000,
                        };
                        AddChidren(flMain);

                        flMain.MouseUpEventHandler += (sender1, e1) =>
                        {
                            flMain.RemoveFromParent();
                        };
                        // Dark bottom panel of height 320.
                        var flPrse = new FrameLayout()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Height = Application.GetRealHeight(320),
                            BackgroundColor = 0xFF2F2F2F,
                        };
                        flMain.AddChidren(flPrse);

                        // Complete button on the overlay at the panel's top-right corner.
                        var btnCancel = new Button()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(50),
                            Text = Language.StringByID(MyInternationalizationString.complete),
                            X = Application.GetRealWidth(540),
                        };
                        flMain.AddChidren(btnCancel);

                        var modetext = new Button()
                        {
                            Y = Application.GetRealHeight(20),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(170),
                            TextID = MyInternationalizationString.selectedmode,
                            TextColor = 0xFF121212,
                            TextSize = 16
                        };
                        flPrse.AddChidren(modetext);

                        var btnReduceTemperature = new Button()
                        {
                            Width = Application.GetRealWidth(94),
                            Height = Application.GetRealHeight(94),
                            X = Application.GetRealWidth(106),
                            Y = Application.GetRealHeight(120),
                            UnSelectedImagePath = "AC/AC-.png",
                            SelectedImagePath = "AC/AC-Selected.png",
                        };
                        flPrse.AddChidren(btnReduceTemperature);

                        var btnmodeic = new Button()
                        {
                            Y = Application.GetRealHeight(107),
                            X = Application.GetRealWidth(260),
                            Width = Application.GetRealWidth(105),
                            Height = Application.GetRealHeight(105),
                        };
                        flPrse.AddChidren(btnmodeic);

                        var btnAddTemperature = new Button()
                        {
                            Width = Application.GetRealWidth(94),
                            Height = Application.GetRealHeight(94),
                            X = Application.GetRealWidth(450),
                            Y = Application.GetRealHeight(120),
                            UnSelectedImagePath = "AC/AC+.png",
                            SelectedImagePath = "AC/AC+Selected.png",
                        };
                        flPrse.AddChidren(btnAddTemperature);

                        // On opening, both the popup icon and the row icon show the current mode.
                        FreshAirReadupdateModeImage(acMode, btnModeIcon, btnmodeic);
                        // Commit: remove the popup, refresh both icons, force the sid to state 1
                        // and store the mode number; mode 3, for example, records value 3.
                        btnCancel.MouseUpEventHandler += (sender2, e2) =>
                        {
                            SelectedDeviceStatuscondition = "yes";
                            flMain.RemoveFromParent();
                            FreshAirReadupdateModeImage(acMode, btnModeIcon, btnmodeic);
                            if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                            if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                            inputifon.value = acMode;
                        };

                        // Left arrow: step forward 0, 1, 2, 3 and back to 0, with anything out of
                        // range going to 0. A fresh unshown Button takes the row icon's place, so
                        // only the popup icon changes before complete.
                        btnReduceTemperature.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnReduceTemperature.IsSelected = false;
                            switch (acMode)
                            {
                                case 0: acMode = 1; break;
                                case 1: acMode = 2; break;
                                case 2: acMode = 3; break;
                                case 3: acMode = 0; break;
                                default: acMode = 0; break;
                            }
                            FreshAirReadupdateModeImage(acMode, new Button(), btnmodeic);
                        };
                        btnReduceTemperature.MouseDownEventHandler += (sender1, e1) =>
                        {
                            btnReduceTemperature.IsSelected = true;
                        };
                        // Right arrow: the same forward cycle as the left arrow.
                        btnAddTemperature.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnAddTemperature.IsSelected = false;
                            switch (acMode)
                            {
                                case 0: acMode = 1; break;
                                case 1: acMode = 2; break;
                                case 2: acMode = 3; break;
                                case 3: acMode = 0; break;
                                default: acMode = 0; break;
                            }
                            FreshAirReadupdateModeImage(acMode, new Button(), btnmodeic);
                        };
                        btnAddTemperature.MouseDownEventHandler += (sender1, e1) =>
                        {
                            btnAddTemperature.IsSelected = true;
                        };
                    };
                    // The mode row and its label both open the mode popup.
                    moderow3.MouseUpEventHandler += modeHandler;
                    mode3.MouseUpEventHandler += modeHandler;
                    // Edit mode: state 0 highlights open for "1" and close otherwise; state 1
                    // highlights the mode row, sets the row icon through a fresh unshown Button
                    // for the popup side, and restores acMode so the popup opens on the stored
                    // mode.
                    if (IsDeviceEditor == true)
                    {
                        if (devicetid == 0)
                        {
                            if (value == "1")
                            {
                                closerowlayout4.BackgroundColor = 0x00000000;
                                openrowlayout4.BackgroundColor = 0xFFFE5E00;
                                moderow3.BackgroundColor = 0x00000000;
                            }
                            else
                            {
                                closerowlayout4.BackgroundColor = 0xFFFE5E00;
                                openrowlayout4.BackgroundColor = 0x00000000;
                                moderow3.BackgroundColor = 0x00000000;
                            }
                        }
                        else if (devicetid == 1)
                        {
                            closerowlayout4.BackgroundColor = 0x00000000;
                            openrowlayout4.BackgroundColor = 0x00000000;
                            moderow3.BackgroundColor = 0xFFFE5E00;
                            FreshAirReadupdateModeImage(int.Parse(value), btnModeIcon, new Button());
                            acMode = int.Parse(value);
                        }
                    }
                    break;
                    }

                // Mechanical switch: open records 1 and close records 0, both on state 0. All four
                // handlers only fill an empty sid, which is enough here because every row targets
                // the same state.
                case DeviceType.MechanicalSwitch:
                    {
                    // Open row followed by the close row, built like the other open and close
                    // rows.
                    var openrowlayout5 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(openrowlayout5);
                    var open5 = new Button()
                    {
                        TextID = MyInternationalizationString.open,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                        SelectedBackgroundColor = 0xFFFE5E00,
                    };
                    openrowlayout5.AddChidren(open5);
                    var closerowlayout5 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(closerowlayout5);
                    var close5 = new Button()
                    {
                        TextID = MyInternationalizationString.close,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    closerowlayout5.AddChidren(close5);

                    // Open: highlight this row, clear the close row, record value 1.
                    openrowlayout5.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout5.BackgroundColor = 0xFFFE5E00;
                        closerowlayout5.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;
                    };
                    open5.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout5.BackgroundColor = 0xFFFE5E00;
                        closerowlayout5.BackgroundColor = 0x00000000;
                                                if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;
                    };
                    // Close: highlight this row, clear the open row, record value 0.
                    closerowlayout5.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        closerowlayout5.BackgroundColor = 0xFFFE5E00;
                        openrowlayout5.BackgroundColor = 0x00000000;
                                                if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };
                    close5.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        closerowlayout5.BackgroundColor = 0xFFFE5E00;
                        openrowlayout5.BackgroundColor = 0x00000000;
                                                if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };

                    // Edit mode: exactly "0" highlights close; anything else, including the "25"
                    // default, highlights open.
                    if (IsDeviceEditor == true)
                    {
                        if (value == "0")
                        {
                            openrowlayout5.BackgroundColor = 0x00000000;
                            closerowlayout5.BackgroundColor = 0xFFFE5E00;
                        }
                        else
                        {
                            closerowlayout5.BackgroundColor = 0x00000000;
                            openrowlayout5.BackgroundColor = 0xFFFE5E00;
                        }
                    }
                    break;
                    }

                // Switch actions, all on state 1: single click records 1, long press 2, long press
                // release 3, double click 4.
                case DeviceType.AutomaticSwitch:
                    {
                    // Four rows in a fixed order: single click, long press, long press release,
                    // double click.
                    var singleclickrowlayout = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(singleclickrowlayout);
                    var singleclick1 = new Button()
                    {
                        TextID = MyInternationalizationString.singleclick,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                        SelectedBackgroundColor = 0xFFFE5E00,
                    };
                    singleclickrowlayout.AddChidren(singleclick1);
                    var Longpressrowlayout = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(Longpressrowlayout);
                    var Longpress = new Button()
                    {
                        TextID = MyInternationalizationString.longpress,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    Longpressrowlayout.AddChidren(Longpress);
                    var Longpressreleaserowlayout = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(Longpressreleaserowlayout);
                    var Longpressrelease = new Button()
                    {
                        TextID = MyInternationalizationString.longpressrelease,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                        SelectedBackgroundColor = 0xFFFE5E00,
                    };
                    Longpressreleaserowlayout.AddChidren(Longpressrelease);

                    var doubleclickrowlayout = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(doubleclickrowlayout);
                    var doubleclick = new Button()
                    {
                        TextID = MyInternationalizationString.doubleclick,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    doubleclickrowlayout.AddChidren(doubleclick);

                    // Single click: color this row, clear the other three, force the sid to state
                    // 1 and record value 1.
                    singleclickrowlayout.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        singleclickrowlayout.BackgroundColor = 0xFFFE5E00;
                        Longpressrowlayout.BackgroundColor = 0x00000000;
                        Longpressreleaserowlayout.BackgroundColor = 0x00000000;
                        doubleclickrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                        if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                        inputifon.value = 1;
                    };
                    // Same as the single-click row handler, for taps on its label.
                    singleclick1.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        singleclickrowlayout.BackgroundColor = 0xFFFE5E00;
                        Longpressrowlayout.BackgroundColor = 0x00000000;
                        Longpressreleaserowlayout.BackgroundColor = 0x00000000;
                        doubleclickrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                        if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                        inputifon.value = 1;

                    };
                    // Long press: same clearing and state-1 sid, value 2.
                    Longpressrowlayout.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        singleclickrowlayout.BackgroundColor = 0x00000000;
                        Longpressrowlayout.BackgroundColor = 0xFFFE5E00;
                        Longpressreleaserowlayout.BackgroundColor = 0x00000000;
                        doubleclickrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                        if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                        inputifon.value = 2;
                    };
                    // Same as the long-press row handler, for taps on its label.
                    Longpress.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        singleclickrowlayout.BackgroundColor = 0x00000000;
                        Longpressrowlayout.BackgroundColor = 0xFFFE5E00;
                        Longpressreleaserowlayout.BackgroundColor = 0x00000000;
                        doubleclickrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                        if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                        inputifon.value = 2;
                    };
                    // Long press release: value 3.
                    Longpressreleaserowlayout.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        singleclickrowlayout.BackgroundColor = 0x00000000;
                        Longpressrowlayout.BackgroundColor = 0x00000000;
                        Longpressreleaserowlayout.BackgroundColor = 0xFFFE5E00;
                        doubleclickrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                        if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                        inputifon.value = 3;
                    };
                    // Same as the long-press-release row handler, for taps on its label.
                    Longpressrelease.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        singleclickrowlayout.BackgroundColor = 0x00000000;
                        Longpressrowlayout.BackgroundColor = 0x00000000;
                        Longpressreleaserowlayout.BackgroundColor = 0xFFFE5E00;
                        doubleclickrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                        if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                        inputifon.value = 3;
                    };
                    // Double click: value 4.
                    doubleclickrowlayout.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        singleclickrowlayout.BackgroundColor = 0x00000000;
                        Longpressrowlayout.BackgroundColor = 0x00000000;
                        Longpressreleaserowlayout.BackgroundColor = 0x00000000;
                        doubleclickrowlayout.BackgroundColor = 0xFFFE5E00;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                        if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                        inputifon.value = 4;
                    };
                    // Same as the double-click row handler, for taps on its label.
                    doubleclick.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        singleclickrowlayout.BackgroundColor = 0x00000000;
                        Longpressrowlayout.BackgroundColor = 0x00000000;
                        Longpressreleaserowlayout.BackgroundColor = 0x00000000;
                        doubleclickrowlayout.BackgroundColor = 0xFFFE5E00;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                        if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                        inputifon.value = 4;
                    };

                    // Edit mode highlights the row whose value text is "1" to "4" and does not
                    // look at devicetid. Any other text, such as the "25" used when nothing
                    // matched, leaves all four rows uncolored.
                    if (IsDeviceEditor == true)
                    {
                        if (value == "1")
                        {
                            singleclickrowlayout.BackgroundColor = 0xFFFE5E00;
                            Longpressrowlayout.BackgroundColor = 0x00000000;
                            Longpressreleaserowlayout.BackgroundColor = 0x00000000;
                            doubleclickrowlayout.BackgroundColor = 0x00000000;
                        }
                        else if (value == "2")
                        {
                            singleclickrowlayout.BackgroundColor = 0x00000000;
                            Longpressrowlayout.BackgroundColor = 0xFFFE5E00;
                            Longpressreleaserowlayout.BackgroundColor = 0x00000000;
                            doubleclickrowlayout.BackgroundColor = 0x00000000;
                        }
                        else if (value == "3")
                        {
                            singleclickrowlayout.BackgroundColor = 0x00000000;
                            Longpressrowlayout.BackgroundColor = 0x00000000;
                            Longpressreleaserowlayout.BackgroundColor = 0xFFFE5E00;
                            doubleclickrowlayout.BackgroundColor = 0x00000000;
                        }
                        else if (value == "4")
                        {
                            singleclickrowlayout.BackgroundColor = 0x00000000;
                            Longpressrowlayout.BackgroundColor = 0x00000000;
                            Longpressreleaserowlayout.BackgroundColor = 0x00000000;
                            doubleclickrowlayout.BackgroundColor = 0xFFFE5E00;
                        }
                    }
                    break;
                    }

                // Dry contact: open records 1 and close records 0 on state 0; the sid is only
                // filled while empty, as with the mechanical switch.
                case DeviceType.DryContact:
                    {
                    // Open row followed by the close row, built like the other open and close
                    // rows.
                    var openrowlayout6 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(openrowlayout6);
                    var open6 = new Button()
                    {
                        TextID = MyInternationalizationString.open,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                        SelectedBackgroundColor = 0xFFFE5E00,
                    };
                    openrowlayout6.AddChidren(open6);
                    var closerowlayout6 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(closerowlayout6);
                    var close6 = new Button()
                    {
                        TextID = MyInternationalizationString.close,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    closerowlayout6.AddChidren(close6);

                    // Open: highlight this row, clear the close row, record value 1.
                    openrowlayout6.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout6.BackgroundColor = 0xFFFE5E00;
                        closerowlayout6.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;
                    };
                    open6.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout6.BackgroundColor = 0xFFFE5E00;
                        closerowlayout6.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;
                    };
                    // Close: highlight this row, clear the open row, record value 0.
                    closerowlayout6.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        closerowlayout6.BackgroundColor = 0xFFFE5E00;
                        openrowlayout6.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };
                    close6.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        closerowlayout6.BackgroundColor = 0xFFFE5E00;
                        openrowlayout6.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };
                    // Edit mode: exactly "0" highlights close; anything else highlights open.
                    if (IsDeviceEditor == true)
                    {
                        if (value == "0")
                        {
                            openrowlayout6.BackgroundColor = 0x00000000;
                            closerowlayout6.BackgroundColor = 0xFFFE5E00;
                        }
                        else
                        {
                            closerowlayout6.BackgroundColor = 0x00000000;
                            openrowlayout6.BackgroundColor = 0xFFFE5E00;
                        }
                    }
                    break;
                    }

                // Music: play records 1, pause 2 and stop 0, all on state 0; volume is a 0 to 100
                // level on state 1.
                case DeviceType.MusicModel:
                    {
                    // Rows in order: play, pause, stop, volume; the play and pause labels reuse
                    // the open and close layout with their own texts.
                    var openrowlayout7 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(openrowlayout7);
                    var open7 = new Button()
                    {
                        TextID = MyInternationalizationString.play,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                        SelectedBackgroundColor = 0xFFFE5E00,
                    };
                    openrowlayout7.AddChidren(open7);
                    var closerowlayout7 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(closerowlayout7);
                    var close7 = new Button()
                    {
                        TextID = MyInternationalizationString.pause,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    closerowlayout7.AddChidren(close7);

                    var stoprowlayout = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(stoprowlayout);
                    var stop = new Button()
                    {
                        TextID = MyInternationalizationString.stop,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    stoprowlayout.AddChidren(stop);

                    var volrowlayout = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(volrowlayout);
                    var vol1 = new Button()
                    {
                        TextID = MyInternationalizationString.Volume,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                        SelectedBackgroundColor = 0xFFFE5E00,
                    };
                    volrowlayout.AddChidren(vol1);
                    // Shows the volume as a percentage. The volume popup's seek bar updates it
                    // while dragging, and complete sets it again.
                    Button btnvol = new Button()
                    {
                        X = Application.GetRealWidth(540),
                        Width = Application.GetRealWidth(80),
                        Height = Application.GetRealHeight(100),

                    };
                    volrowlayout.AddChidren(btnvol);

                    // Play: highlight this row, clear the pause, stop and volume rows, force the
                    // sid to state 0 and record value 1.
                    openrowlayout7.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout7.BackgroundColor = 0xFFFE5E00;
                        closerowlayout7.BackgroundColor = 0x00000000;
                        volrowlayout.BackgroundColor = 0x00000000;
                        stoprowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;
                    };
                    // Same as the play row handler, for taps on its label.
                    open7.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout7.BackgroundColor = 0xFFFE5E00;
                        closerowlayout7.BackgroundColor = 0x00000000;
                        volrowlayout.BackgroundColor = 0x00000000;
                        stoprowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;
                    };
                    // Pause: same clearing, state-0 sid, value 2.
                    closerowlayout7.MouseUpEventHandler += (sender, e) =>
                    {
                        closerowlayout7.BackgroundColor = 0xFFFE5E00;
                        openrowlayout7.BackgroundColor = 0x00000000;
                        volrowlayout.BackgroundColor = 0x00000000;
                        stoprowlayout.BackgroundColor = 0x00000000;
                        SelectedDeviceStatuscondition = "yes";
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 2;
                    };
                    // Same as the pause row handler, for taps on its label.
                    close7.MouseUpEventHandler += (sender, e) =>
                    {
                        closerowlayout7.BackgroundColor = 0xFFFE5E00;
                        openrowlayout7.BackgroundColor = 0x00000000;
                        volrowlayout.BackgroundColor = 0x00000000;
                        stoprowlayout.BackgroundColor = 0x00000000;

                        SelectedDeviceStatuscondition = "yes";
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 2;
                    };
                    // Stop: state-0 sid, value 0.
                    stoprowlayout.MouseUpEventHandler += (sender, e) =>
                    {
                        closerowlayout7.BackgroundColor = 0x00000000;
                        openrowlayout7.BackgroundColor = 0x00000000;
                        volrowlayout.BackgroundColor = 0x00000000;
                        stoprowlayout.BackgroundColor = 0xFFFE5E00;

                        SelectedDeviceStatuscondition = "yes";
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };
                    // Same as the stop row handler, for taps on its label.
                    stop.MouseUpEventHandler += (sender, e) =>
                    {
                        closerowlayout7.BackgroundColor = 0x00000000;
                        openrowlayout7.BackgroundColor = 0x00000000;
                        volrowlayout.BackgroundColor = 0x00000000;
                        stoprowlayout.BackgroundColor = 0xFFFE5E00;

                        SelectedDeviceStatuscondition = "yes";
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };
                    // Working volume starting at 0, captured so the popup reopens on the last
                    // level.
                    int volvalue = 0;
                    // Volume popup: a bottom panel only 100 tall holding a seek bar. Dragging
                    // updates volvalue and the row's label at once, and complete commits the level
                    // under state 1.
                    EventHandler<MouseEventArgs> volHandler = (sender, e) =>
                    {
                        closerowlayout7.BackgroundColor = 0x00000000;
                        openrowlayout7.BackgroundColor = 0x00000000;
                        volrowlayout.BackgroundColor = 0xFFFE5E00;
                        stoprowlayout.BackgroundColor = 0x00000000;

                        FrameLayout flMain = new FrameLayout()
                        {
                            BackgroundColor = 0x00000000,
                        };
                        AddChidren(flMain);

                        flMain.MouseUpEventHandler += (sender1, e1) =>
                        {
                            flMain.RemoveFromParent();
                        };
                        // Panel covering the bottom 100 design units; the complete button on the
                        // overlay is aligned with its top edge.
                        var flPrse = new FrameLayout()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 100),
                            Height = Application.GetRealHeight(100),
                            BackgroundColor = 0xFF2F2F2F,
                        };
                        flMain.AddChidren(flPrse);
                        var btnCancel = new Button()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 100),
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(50),
                            Text = Language.StringByID(MyInternationalizationString.complete),
                            X = Application.GetRealWidth(540),
                        };
                        flMain.AddChidren(btnCancel);

                        // Holder for the seek bar, 458 wide and 50 tall, centered vertically in
                        // the panel.
                        var hflVol = new FrameLayout()
                        {
                            Width = Application.GetRealWidth(458),
                            Height = Application.GetRealHeight(50),
                            Gravity = Gravity.CenterVertical,
                            X = Application.GetRealWidth(30),
                        };
                        flPrse.AddChidren(hflVol);
                        // Range 0 to 100, so the level reads directly as a percent. It starts at
                        // the captured volvalue, so reopening the popup shows the last dragged or
                        // restored level.
                        HorizontalSeekBar horizontalSeekBarVol = new HorizontalSeekBar()
                        {
                            Width = Application.GetRealWidth(432),
                            Height = Application.GetRealHeight(50),
                            Radius = (uint)Application.GetRealHeight(25),
                            X = Application.GetRealWidth(13),
                            Gravity = Gravity.CenterVertical,
                            ProgressColor = 0xFFFE5E00,
                            Max = 100,
                            SleepTime = 1000,
                            ThumbRadius = 9,
                            Progress = volvalue
                        };
                        hflVol.AddChidren(horizontalSeekBarVol);
                        var btnright = new Button()
                        {
                            Y = Application.GetRealHeight(20),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(170),
                            TextColor = 0xFF121212,
                            TextSize = 16
                        };

                        // Commit: remove the popup, force the sid to state 1, store volvalue and
                        // show it, so 40 records value 40 and "40%". Closing by tapping the
                        // overlay records nothing, while the row label keeps the level shown while
                        // dragging.
                        btnCancel.MouseUpEventHandler += (sender2, e2) =>
                        {
                            SelectedDeviceStatuscondition = "yes";
                            flMain.RemoveFromParent();
                            if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                            if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                            inputifon.value = volvalue;
                            btnvol.Text = volvalue.ToString() + "%";

                        };
                        // Live update that keeps volvalue and the row label in step with the bar
                        // on every change.
                        horizontalSeekBarVol.ProgressChanged += (sender11, e11) =>
                        {
                            volvalue = horizontalSeekBarVol.Progress;
                            btnvol.Text = volvalue.ToString() + "%";
                        };
                    };
                    // The volume row and its label both open the volume popup.
                    volrowlayout.MouseUpEventHandler += volHandler;
                    vol1.MouseUpEventHandler += volHandler;
                    // Edit mode: state 0 maps "1" to play, "2" to pause and any other text to
                    // stop; state 1 highlights the volume row and restores volvalue so the popup
                    // opens on the stored level.
                    if (IsDeviceEditor == true)
                    {
                        if (devicetid == 0)
                        {
                            if (value == "1")
                            {
                                openrowlayout7.BackgroundColor = 0xFFFE5E00;
                                closerowlayout7.BackgroundColor = 0x00000000;
                                volrowlayout.BackgroundColor = 0x00000000;
                                stoprowlayout.BackgroundColor = 0x00000000;
                            }
                            else if (value == "2")
                            {
                                closerowlayout7.BackgroundColor = 0xFFFE5E00;
                                openrowlayout7.BackgroundColor = 0x00000000;
                                volrowlayout.BackgroundColor = 0x00000000;
                                stoprowlayout.BackgroundColor = 0x00000000;
                            }
                            else
                            {
                                closerowlayout7.BackgroundColor = 0x00000000;
                                openrowlayout7.BackgroundColor = 0x00000000;
                                volrowlayout.BackgroundColor = 0x00000000;
                                stoprowlayout.BackgroundColor = 0xFFFE5E00;
                            }
                        }
                        else if (devicetid == 1)
                        {
                            closerowlayout7.BackgroundColor = 0x00000000;
                            openrowlayout7.BackgroundColor = 0x00000000;
                            volrowlayout.BackgroundColor = 0xFFFE5E00;
                            stoprowlayout.BackgroundColor = 0x00000000;
                            volvalue = int.Parse(value);
                        }
                    }
                    break;
                    }
                // Door lock: open records 1 and close 0 on state 0, normal 0 and low 1 on state 1,
                // non-trigger 0 and trigger 1 on state 2. Six rows share one Input, so every
                // handler clears the other five and forces the sid to its own state.
                case DeviceType.DoorLock:
                    {
                    var openrowlayout8 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(openrowlayout8);
                    var open8 = new Button()
                    {
                        TextID = MyInternationalizationString.open,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                        SelectedBackgroundColor = 0xFFFE5E00,
                    };
                    openrowlayout8.AddChidren(open8);
                    var closerowlayout8 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(closerowlayout8);
                    var close8 = new Button()
                    {
                        TextID = MyInternationalizationString.close,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    closerowlayout8.AddChidren(close8);

                    // Normal row; the low row below targets the same state 1.
                    var normalrowlayout = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(normalrowlayout);
                    var btnnormal = new Button()
                    {
                        TextID = MyInternationalizationString.normal,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                        SelectedBackgroundColor = 0xFFFE5E00,
                    };
                    normalrowlayout.AddChidren(btnnormal);

                    var lowrowlayout = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(lowrowlayout);
                    var btnlow = new Button()
                    {
                        TextID = MyInternationalizationString.low,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    lowrowlayout.AddChidren(btnlow);

                    // Non-trigger row; the trigger row below targets the same state 2.
                    var nontriggerrowlayout = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(nontriggerrowlayout);
                    var btnnontrigger = new Button()
                    {
                        TextID = MyInternationalizationString.nontrigger,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                        SelectedBackgroundColor = 0xFFFE5E00,
                    };
                    nontriggerrowlayout.AddChidren(btnnontrigger);

                    var triggerrowlayout = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(triggerrowlayout);
                    var btntrigger = new Button()
                    {
                        TextID = MyInternationalizationString.trigger,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    triggerrowlayout.AddChidren(btntrigger);

                    // As with the other devices, each door-lock handler sets
                    // SelectedDeviceStatuscondition so Complete saves the choice.
                    openrowlayout8.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout8.BackgroundColor = 0xFFFE5E00;
                        closerowlayout8.BackgroundColor = 0x00000000;
                        normalrowlayout.BackgroundColor = 0x00000000;
                        lowrowlayout.BackgroundColor = 0x00000000;
                        nontriggerrowlayout.BackgroundColor = 0x00000000;
                        triggerrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;
                    };
                    open8.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout8.BackgroundColor = 0xFFFE5E00;
                        closerowlayout8.BackgroundColor = 0x00000000;
                        normalrowlayout.BackgroundColor = 0x00000000;
                        lowrowlayout.BackgroundColor = 0x00000000;
                        nontriggerrowlayout.BackgroundColor = 0x00000000;
                        triggerrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;
                    };
                    // Close: highlight only this row, force the sid to state 0, value 0.
                    closerowlayout8.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout8.BackgroundColor = 0x00000000;
                        closerowlayout8.BackgroundColor = 0xFFFE5E00;
                        normalrowlayout.BackgroundColor = 0x00000000;
                        lowrowlayout.BackgroundColor = 0x00000000;
                        nontriggerrowlayout.BackgroundColor = 0x00000000;
                        triggerrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };
                    close8.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout8.BackgroundColor = 0x00000000;
                        closerowlayout8.BackgroundColor = 0xFFFE5E00;
                        normalrowlayout.BackgroundColor = 0x00000000;
                        lowrowlayout.BackgroundColor = 0x00000000;
                        nontriggerrowlayout.BackgroundColor = 0x00000000;
                        triggerrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };

                    // Normal: highlight only this row, force the sid to state 1, value 0.
                    normalrowlayout.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout8.BackgroundColor = 0x00000000;
                        closerowlayout8.BackgroundColor = 0x00000000;
                        normalrowlayout.BackgroundColor = 0xFFFE5E00;
                        lowrowlayout.BackgroundColor = 0x00000000;
                        nontriggerrowlayout.BackgroundColor = 0x00000000;
                        triggerrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                        if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                        inputifon.value = 0;
                    };
                    // Same as the normal row handler, for taps on its label.
                    btnnormal.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout8.BackgroundColor = 0x00000000;
                        closerowlayout8.BackgroundColor = 0x00000000;
                        normalrowlayout.BackgroundColor = 0xFFFE5E00;
                        lowrowlayout.BackgroundColor = 0x00000000;
                        nontriggerrowlayout.BackgroundColor = 0x00000000;
                        triggerrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                        if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                        inputifon.value = 0;
                    };
                    // Low: state 1, value 1.
                    lowrowlayout.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout8.BackgroundColor = 0x00000000;
                        closerowlayout8.BackgroundColor = 0x00000000;
                        normalrowlayout.BackgroundColor = 0x00000000;
                        lowrowlayout.BackgroundColor = 0xFFFE5E00;
                        nontriggerrowlayout.BackgroundColor = 0x00000000;
                        triggerrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                        if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                        inputifon.value = 1;
                    };
                    // Same as the low row handler, for taps on its label.
                    btnlow.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout8.BackgroundColor = 0x00000000;
                        closerowlayout8.BackgroundColor = 0x00000000;
                        normalrowlayout.BackgroundColor = 0x00000000;
                        lowrowlayout.BackgroundColor = 0xFFFE5E00;
                        nontriggerrowlayout.BackgroundColor = 0x00000000;
                        triggerrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                        if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                        inputifon.value = 1;
                    };
                    // Non-trigger: highlight only this row, force the sid to state 2, value 0.
                    nontriggerrowlayout.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout8.BackgroundColor = 0x00000000;
                        closerowlayout8.BackgroundColor = 0x00000000;
                        normalrowlayout.BackgroundColor = 0x00000000;
                        lowrowlayout.BackgroundColor = 0x00000000;
                        nontriggerrowlayout.BackgroundColor = 0xFFFE5E00;
                        triggerrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 2); }
                        if (inputifon.sid != Sid(common, 2)) { inputifon.sid = Sid(common, 2); }
                        inputifon.value = 0;
                    };
                    // Same as the non-trigger row handler, for taps on its label.
                    btnnontrigger.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout8.BackgroundColor = 0x00000000;
                        closerowlayout8.BackgroundColor = 0x00000000;
                        normalrowlayout.BackgroundColor = 0x00000000;
                        lowrowlayout.BackgroundColor = 0x00000000;
                        nontriggerrowlayout.BackgroundColor = 0xFFFE5E00;
                        triggerrowlayout.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 2); }
                        if (inputifon.sid != Sid(common, 2)) { inputifon.sid = Sid(common, 2); }
                        inputifon.value = 0;
                    };
                    // Trigger: state 2, value 1.
                    triggerrowlayout.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout8.BackgroundColor = 0x00000000;
                        closerowlayout8.BackgroundColor = 0x00000000;
                        normalrowlayout.BackgroundColor = 0x00000000;
                        lowrowlayout.BackgroundColor = 0x00000000;
                        nontriggerrowlayout.BackgroundColor = 0x00000000;
                        triggerrowlayout.BackgroundColor = 0xFFFE5E00;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 2); }
                        if (inputifon.sid != Sid(common, 2)) { inputifon.sid = Sid(common, 2); }
                        inputifon.value = 1;
                    };
                    // Same as the trigger row handler, for taps on its label.
                    btntrigger.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        openrowlayout8.BackgroundColor = 0x00000000;
                        closerowlayout8.BackgroundColor = 0x00000000;
                        normalrowlayout.BackgroundColor = 0x00000000;
                        lowrowlayout.BackgroundColor = 0x00000000;
                        nontriggerrowlayout.BackgroundColor = 0x00000000;
                        triggerrowlayout.BackgroundColor = 0xFFFE5E00;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 2); }
                        if (inputifon.sid != Sid(common, 2)) { inputifon.sid = Sid(common, 2); }
                        inputifon.value = 1;
                    };
                    // Edit mode: the state number picks the pair (0 open and close, 1 low and
                    // normal, 2 trigger and non-trigger). Value "1" then highlights open, low or
                    // trigger, and any other text highlights close, normal or non-trigger. Other
                    // state numbers highlight nothing.
                    if (IsDeviceEditor == true)
                    {
                        if (devicetid == 0)
                        {
                            if (value == "1")
                            {
                                openrowlayout8.BackgroundColor = 0xFFFE5E00;
                                closerowlayout8.BackgroundColor = 0x00000000;
                                normalrowlayout.BackgroundColor = 0x00000000;
                                lowrowlayout.BackgroundColor = 0x00000000;
                                nontriggerrowlayout.BackgroundColor = 0x00000000;
                                triggerrowlayout.BackgroundColor = 0x00000000;
                            }
                            else
                            {
                                openrowlayout8.BackgroundColor = 0x00000000;
                                closerowlayout8.BackgroundColor = 0xFFFE5E00;
                                normalrowlayout.BackgroundColor = 0x00000000;
                                lowrowlayout.BackgroundColor = 0x00000000;
                                nontriggerrowlayout.BackgroundColor = 0x00000000;
                                triggerrowlayout.BackgroundColor = 0x00000000;
                            }
                        }
                        else if (devicetid == 1)
                        {
                            if (value == "1")
                            {
                                openrowlayout8.BackgroundColor = 0x00000000;
                                closerowlayout8.BackgroundColor = 0x00000000;
                                normalrowlayout.BackgroundColor = 0x00000000;
                                lowrowlayout.BackgroundColor = 0xFFFE5E00;
                                nontriggerrowlayout.BackgroundColor = 0x00000000;
                                triggerrowlayout.BackgroundColor = 0x00000000;
                            }
                            else
                            {
                                openrowlayout8.BackgroundColor = 0x00000000;
                                closerowlayout8.BackgroundColor = 0x00000000;
                                normalrowlayout.BackgroundColor = 0xFFFE5E00;
                                lowrowlayout.BackgroundColor = 0x00000000;
                                nontriggerrowlayout.BackgroundColor = 0x00000000;
                                triggerrowlayout.BackgroundColor = 0x00000000;
                            }
                        }
                        else if (devicetid == 2)
                        {
                            if (value == "1")
                            {
                                openrowlayout8.BackgroundColor = 0x00000000;
                                closerowlayout8.BackgroundColor = 0x00000000;
                                normalrowlayout.BackgroundColor = 0x00000000;
                                lowrowlayout.BackgroundColor = 0x00000000;
                                nontriggerrowlayout.BackgroundColor = 0x00000000;
                                triggerrowlayout.BackgroundColor = 0xFFFE5E00;
                            }
                            else
                            {
                                openrowlayout8.BackgroundColor = 0x00000000;
                                closerowlayout8.BackgroundColor = 0x00000000;
                                normalrowlayout.BackgroundColor = 0x00000000;
                                lowrowlayout.BackgroundColor = 0x00000000;
                                nontriggerrowlayout.BackgroundColor = 0xFFFE5E00;
                                triggerrowlayout.BackgroundColor = 0x00000000;
                            }
                        }
                    }
                    break;
                    }
                // Door-lock ID condition. Uses state id 0: value 1 means trigger, 0 means
                // non-trigger. These handlers also set SelectedDeviceStatuscondition.
                case DeviceType.DoorLockID:
                    {
                    var nontriggerrowlayout1 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(nontriggerrowlayout1);
                    var btnnontrigger1 = new Button()
                    {
                        TextID = MyInternationalizationString.nontrigger,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                        SelectedBackgroundColor = 0xFFFE5E00,
                    };
                    nontriggerrowlayout1.AddChidren(btnnontrigger1);

                    var triggerrowlayout1 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(triggerrowlayout1);
                    var btntrigger1 = new Button()
                    {
                        TextID = MyInternationalizationString.trigger,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    triggerrowlayout1.AddChidren(btntrigger1);

                    // Both rows force the sid to state 0, so only the value tells the two choices
                    // apart.
                    nontriggerrowlayout1.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        nontriggerrowlayout1.BackgroundColor = 0xFFFE5E00;
                        triggerrowlayout1.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };
                    // Same as the non-trigger row handler, for taps on its label.
                    btnnontrigger1.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        nontriggerrowlayout1.BackgroundColor = 0xFFFE5E00;
                        triggerrowlayout1.BackgroundColor = 0x00000000;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 0;
                    };
                    // Trigger row: state 0, value 1.
                    triggerrowlayout1.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        nontriggerrowlayout1.BackgroundColor = 0x00000000;
                        triggerrowlayout1.BackgroundColor = 0xFFFE5E00;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;
                    };
                    // Same as the trigger row handler, for taps on its label.
                    btntrigger1.MouseUpEventHandler += (sender, e) =>
                    {
                        SelectedDeviceStatuscondition = "yes";
                        nontriggerrowlayout1.BackgroundColor = 0x00000000;
                        triggerrowlayout1.BackgroundColor = 0xFFFE5E00;
                        if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                        if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                        inputifon.value = 1;
                    };

                    // Edit mode: exactly "1" highlights trigger and anything else non-trigger;
                    // devicetid is not checked.
                    if (IsDeviceEditor == true)
                    {
                        if (value == "1")
                        {
                            nontriggerrowlayout1.BackgroundColor = 0x00000000;
                            triggerrowlayout1.BackgroundColor = 0xFFFE5E00;
                        }
                        else
                        {
                            nontriggerrowlayout1.BackgroundColor = 0xFFFE5E00;
                            triggerrowlayout1.BackgroundColor = 0x00000000;
                        }
                    }
                    break;
                    }
                // Sensor thresholds: temperature on state 0 (0 to 40), humidity on state 1 (0 to
                // 100 percent), PM2.5 on state 5 and CO on state 10, each of the last two a
                // three-level rating stored as 90, 70 or 50.
                case DeviceType.Sensor:
                    {
                    // Temperature row with a label for the committed value; the row and its label
                    // open the temperature popup.
                    var temperaturerow1 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(temperaturerow1);
                    Button currentTemperature = new Button()
                    {
                        TextID = MyInternationalizationString.temperature,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    temperaturerow1.AddChidren(currentTemperature);
                    Button btnSelectedtemperature = new Button()
                    {
                        X = Application.GetRealWidth(540),
                        Width = Application.GetRealWidth(80),
                        Height = Application.GetRealHeight(100),

                    };
                    temperaturerow1.AddChidren(btnSelectedtemperature);
                    // Humidity row; its label on the right shows the level as a percentage.
                    var humidityrow = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(humidityrow);
                    Button humidity = new Button()
                    {
                        TextID = MyInternationalizationString.humidity,
                        TextAlignment = TextAlignment.CenterLeft,

                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    humidityrow.AddChidren(humidity);
                    Button humidityvalue = new Button()
                    {
                        X = Application.GetRealWidth(540),
                        Width = Application.GetRealWidth(80),
                        Height = Application.GetRealHeight(100),

                    };
                    humidityrow.AddChidren(humidityvalue);

                    // PM2.5 row; the label on the right shows a rating word rather than a number.
                    var pmrow = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(pmrow);
                    Button pm1 = new Button()
                    {
                        Text = "PM2.5",
                        TextAlignment = TextAlignment.CenterLeft,
                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    pmrow.AddChidren(pm1);
                    var pmvalue = new Button()
                    {
                        X = Application.GetRealWidth(540),
                        Width = Application.GetRealWidth(100),
                        Height = Application.GetRealHeight(100),
                    };
                    pmrow.AddChidren(pmvalue);

                    // CO row, built like the PM2.5 row.
                    var corow = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    scrl.AddChidren(corow);
                    Button co1 = new Button()
                    {
                        Text = "CO",
                        TextAlignment = TextAlignment.CenterLeft,
                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(100),
                    };
                    corow.AddChidren(co1);
                    var covalue = new Button()
                    {
                        X = Application.GetRealWidth(540),
                        Width = Application.GetRealWidth(100),
                        Height = Application.GetRealHeight(100),
                    };
                    corow.AddChidren(covalue);
                    // Working temperature starting at 25 and kept between popup openings.
                    int temperature = 25;
                    // Temperature popup: highlights the temperature row and clears the other
                    // three, steps the temperature between 0 and 40, and commits it under state 0.
                    EventHandler<MouseEventArgs> temperatureHandler = (sender, e) =>
                    {
                        temperaturerow1.BackgroundColor = 0xFFFE5E00;
                        humidityrow.BackgroundColor = 0x00000000;
                        pmrow.BackgroundColor = 0x00000000;
                        corow.BackgroundColor = 0x00000000;
                        FrameLayout flMain = new FrameLayout()
                        {
                            BackgroundColor = 0x00000000,
                        };
                        AddChidren(flMain);
                        flMain.MouseUpEventHandler += (sender1, e1) =>
                        {
                            flMain.RemoveFromParent();
                        };
                        var flPrse = new FrameLayout()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Height = Application.GetRealHeight(320),
                            BackgroundColor = 0xFFFFFFFF,
                        };
                        flMain.AddChidren(flPrse);
                        var btnCancel = new Button()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(50),
                            Text = Language.StringByID(MyInternationalizationString.complete),
                            X = Application.GetRealWidth(540),
                        };
                        flMain.AddChidren(btnCancel);
                        // Commit: remove the popup, show the value (so 18 shows "18°"), force the
                        // sid to state 0 and store the temperature.
                        btnCancel.MouseUpEventHandler += (sender2, e2) =>
                        {
                            SelectedDeviceStatuscondition = "yes";
                            flMain.RemoveFromParent();
                            btnSelectedtemperature.Text = temperature.ToString() + "°";
                            if (inputifon.sid == "") { inputifon.sid = Sid(common, 0); }
                            if (inputifon.sid != Sid(common, 0)) { inputifon.sid = Sid(common, 0); }
                            inputifon.value = temperature;
                        };
                        var temperaturetext = new Button()
                        {
                            Y = Application.GetRealHeight(20),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(170),
                            TextID = MyInternationalizationString.acSelectiontemperature,
                            TextColor = 0xFF121212,
                            TextSize = 16
                        };
                        flPrse.AddChidren(temperaturetext);
                        var btnReduceTemperature = new Button()
                        {
                            Width = Application.GetRealWidth(94),
                            Height = Application.GetRealHeight(94),
                            X = Application.GetRealWidth(106),
                            Y = Application.GetRealHeight(120),
                            UnSelectedImagePath = "AC/AC-.png",
                            SelectedImagePath = "AC/AC-Selected.png",
                        };
                        flPrse.AddChidren(btnReduceTemperature);

                        var btnActemperature = new Button()
                        {
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(94),
                            X = Application.GetRealWidth(260),
                            Y = Application.GetRealHeight(120),
                            Text = temperature.ToString() + "°",
                            TextColor = 0xFF121212,
                            TextSize = 16,
                        };
                        flPrse.AddChidren(btnActemperature);
                        var btnAddTemperature = new Button()
                        {
                            Width = Application.GetRealWidth(94),
                            Height = Application.GetRealHeight(94),
                            X = Application.GetRealWidth(450),
                            Y = Application.GetRealHeight(120),
                            UnSelectedImagePath = "AC/AC+.png",
                            SelectedImagePath = "AC/AC+Selected.png",
                        };
                        flPrse.AddChidren(btnAddTemperature);

                        // Minus: step down by one, stopping at 0.
                        btnReduceTemperature.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnReduceTemperature.IsSelected = false;
                            if (temperature > 0)
                            {
                             temperature--;
                            }
                            btnActemperature.Text = temperature.ToString() + "°";
                        };
                        btnReduceTemperature.MouseDownEventHandler += (sender1, e1) =>
                        {
                            btnReduceTemperature.IsSelected = true;
                        };
                        // Plus: step up by one, stopping at 40; 39 becomes 40 and another tap
                        // keeps 40.
                        btnAddTemperature.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnAddTemperature.IsSelected = false;
                            if (temperature < 40)
                            {
                                temperature++;
                            }
                            btnActemperature.Text = temperature.ToString() + "°";
                        };
                        btnAddTemperature.MouseDownEventHandler += (sender1, e1) =>
                        {
                            btnAddTemperature.IsSelected = true;
                        };
                    };
                    currentTemperature.MouseUpEventHandler += temperatureHandler;
                    temperaturerow1.MouseUpEventHandler += temperatureHandler;
                    // Working humidity level, 0 to 100, captured between openings.
                    int humidityLevel = 0;
                    // Humidity popup: a 100-tall panel with a seek bar that updates the level and
                    // the row label while dragging; complete commits it under state 1.
                    EventHandler<MouseEventArgs> humidityHandler = (sender, e) =>
                    {
                        temperaturerow1.BackgroundColor = 0x00000000;
                        humidityrow.BackgroundColor = 0xFFFE5E00;
                        pmrow.BackgroundColor = 0x00000000;
                        corow.BackgroundColor = 0x00000000;
                        FrameLayout flMain = new FrameLayout()
                        {
                            BackgroundColor = 0x00000000,
                        };
                        AddChidren(flMain);
                        flMain.MouseUpEventHandler += (sender1, e1) =>
                        {
                            flMain.RemoveFromParent();
                        };
                        var flPrse = new FrameLayout()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 100),
                            Height = Application.GetRealHeight(100),
                            BackgroundColor = 0xFF2F2F2F,
                        };
                        flMain.AddChidren(flPrse);
                        var btnCancel = new Button()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 100),
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(50),
                            Text = Language.StringByID(MyInternationalizationString.complete),
                            X = Application.GetRealWidth(540),
                        };
                        flMain.AddChidren(btnCancel);

                        var hflVol = new FrameLayout()
                        {
                            Width = Application.GetRealWidth(458),
                            Height = Application.GetRealHeight(50),
                            Gravity = Gravity.CenterVertical,
                            X = Application.GetRealWidth(30),
                        };
                        flPrse.AddChidren(hflVol);
                        // Range 0 to 100, starting at the captured humidity level.
                        HorizontalSeekBar horizontalSeekBarVol = new HorizontalSeekBar()
                        {
                            Width = Application.GetRealWidth(432),
                            Height = Application.GetRealHeight(50),
                            Radius = (uint)Application.GetRealHeight(25),
                            X = Application.GetRealWidth(13),
                            Gravity = Gravity.CenterVertical,
                            ProgressColor = 0xFFFE5E00,
                            Max = 100,
                            SleepTime = 1000,
                            ThumbRadius = 9,
                            Progress = humidityLevel
                        };
                        hflVol.AddChidren(horizontalSeekBarVol);
                        var btnright = new Button()
                        {
                            Y = Application.GetRealHeight(20),
                            Width = Application.GetRealWidth(300),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(170),
                            TextColor = 0xFF121212,
                            TextSize = 16
                        };
                        // Commit: remove the popup, force the sid to state 1, store the level and
                        // show it, so 45 records value 45 and "45%".
                        btnCancel.MouseUpEventHandler += (sender2, e2) =>
                        {
                            SelectedDeviceStatuscondition = "yes";
                            flMain.RemoveFromParent();
                            if (inputifon.sid == "") { inputifon.sid = Sid(common, 1); }
                            if (inputifon.sid != Sid(common, 1)) { inputifon.sid = Sid(common, 1); }
                            inputifon.value = humidityLevel;
                            humidityvalue.Text = humidityLevel.ToString() + "%";

                        };
                        // Live update of the captured level and the row label on every bar change.
                        horizontalSeekBarVol.ProgressChanged += (sender11, e11) =>
                        {
                            humidityLevel = (horizontalSeekBarVol.Progress);
                            humidityvalue.Text = humidityLevel.ToString() + "%";
                        };
                    };
                    humidity.MouseUpEventHandler += humidityHandler;
                    humidityrow.MouseUpEventHandler += humidityHandler;
                    // PM2.5 rating kept as a number: 90 for excellent, 70 for middle, 50 for
                    // difference. It starts at 90 and edit mode may restore a stored number.
                    int pm = 90;
                    // PM2.5 popup: three rating buttons set pm, and complete commits it under
                    // state 5 and writes the rating word on the row.
                    EventHandler<MouseEventArgs> pmHandler = (sender, e) =>
                    {
                        temperaturerow1.BackgroundColor = 0x00000000;
                        humidityrow.BackgroundColor = 0x00000000;
                        pmrow.BackgroundColor = 0xFFFE5E00;
                        corow.BackgroundColor = 0x00000000;
                        FrameLayout flMain = new FrameLayout()
                        {
                            BackgroundColor = 0x00000000,
                        };
                        AddChidren(flMain);
                        flMain.MouseUpEventHandler += (sender1, e1) =>
                        {
                            flMain.RemoveFromParent();
                        };
                        var flPrse = new FrameLayout()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Height = Application.GetRealHeight(320),
                            BackgroundColor = 0xFFFFFFFF,
                        };
                        flMain.AddChidren(flPrse);
                        var btnCancel = new Button()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(50),
                            Text = Language.StringByID(MyInternationalizationString.complete),
                            X = Application.GetRealWidth(540),
                        };
                        flMain.AddChidren(btnCancel);
                        // Commit turns pm back into a word: below 60 is difference, 60 to 74
                        // middle, 75 to 100 excellent. For example 70 shows middle and 50 shows
                        // difference; a number outside 0 to 100 leaves the label as it was.
                        btnCancel.MouseUpEventHandler += (sender1, e1) =>
                        {
                            SelectedDeviceStatuscondition = "yes";
                            flMain.RemoveFromParent();
                            if (inputifon.sid == "") { inputifon.sid = Sid(common, 5); }
                            if (inputifon.sid != Sid(common, 5)) { inputifon.sid = Sid(common, 5); }
                            inputifon.value = pm;
                            if (0 <= pm && pm < 60)
                            {
                                pmvalue.Text = Language.StringByID(MyInternationalizationString.difference);
                            }
                            else if (60 <= pm && pm < 75)
                            {
                                pmvalue.Text = Language.StringByID(MyInternationalizationString.middle);
                            }
                            else if (75 <= pm && pm <= 100)
                            {
                                pmvalue.Text = Language.StringByID(MyInternationalizationString.excellent);
                            }
                        };
                        // Three rating buttons side by side, 186 wide at X 20, 226 and 432,
                        // leaving 20-unit gaps; each uses the accent color while selected.
                        var btnExcellent = new Button()
                        {
                            Width = Application.GetRealWidth(186),
                            Height = Application.GetRealHeight(100),
                            X = Application.GetRealWidth(20),
                            Y = Application.GetRealHeight(120),
                            BackgroundColor = 0xFF2F2F2F,
                            SelectedBackgroundColor = 0xFFFE5E00,
                            Text = Language.StringByID(MyInternationalizationString.excellent),

                        };
                        flPrse.AddChidren(btnExcellent);
                        var btnMiddle = new Button()
                        {
                            Width = Application.GetRealWidth(186),
                            Height = Application.GetRealHeight(100),
                            X = Application.GetRealWidth(226),
                            Y = Application.GetRealHeight(120),
                            BackgroundColor = 0xFF2F2F2F,
                            SelectedBackgroundColor = 0xFFFE5E00,
                            Text = Language.StringByID(MyInternationalizationString.middle),
                        };
                        flPrse.AddChidren(btnMiddle);
                        var btnDifference = new Button()
                        {
                            Width = Application.GetRealWidth(186),
                            Height = Application.GetRealHeight(100),
                            X = Application.GetRealWidth(432),
                            Y = Application.GetRealHeight(120),
                            BackgroundColor = 0xFF2F2F2F,
                            SelectedBackgroundColor = 0xFFFE5E00,
                            Text = Language.StringByID(MyInternationalizationString.difference),

                        };
                        flPrse.AddChidren(btnDifference);

                        // The row label is refreshed from the current pm as soon as the popup
                        // opens, before any rating is pressed, using the same thresholds as the
                        // commit.
                        if(0 <= pm && pm <60)
                        {
                            pmvalue.Text = Language.StringByID(MyInternationalizationString.difference);
                        }
                        else if(60 <= pm && pm <75)
                        {
                            pmvalue.Text = Language.StringByID(MyInternationalizationString.middle);
                        }
                        else if(75 <= pm && pm <=100)
                        {
                            pmvalue.Text = Language.StringByID(MyInternationalizationString.excellent);
                        }
                        // Each rating button selects itself, clears the other two and sets pm to
                        // its number; nothing is recorded until complete.
                        btnExcellent.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnExcellent.IsSelected = true;
                            btnMiddle.IsSelected = false;
                            btnDifference.IsSelected = false;
                            pm = 90;
                        };
                        btnMiddle.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnExcellent.IsSelected = false;
                            btnMiddle.IsSelected = true;
                            btnDifference.IsSelected = false;
                            pm = 70;
                        };
                        btnDifference.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnExcellent.IsSelected = false;
                            btnMiddle.IsSelected = false;
                            btnDifference.IsSelected = true;
                            pm = 50;
                        };
                    };
                    pmrow.MouseUpEventHandler += pmHandler;
                    pm1.MouseUpEventHandler += pmHandler;
                    // CO rating: the same 90, 70 and 50 scheme and the same thresholds as PM2.5,
                    // committed under state 10.
                    int co = 90;
                    // CO popup: highlights the CO row and clears the others, then works like the
                    // PM2.5 popup.
                    EventHandler<MouseEventArgs> coHandler = (sender, e) =>
                    {
                        temperaturerow1.BackgroundColor = 0x00000000;
                        humidityrow.BackgroundColor = 0x00000000;
                        pmrow.BackgroundColor = 0x00000000;
                        corow.BackgroundColor = 0xFFFE5E00;
                        FrameLayout flMain = new FrameLayout()
                        {
                            BackgroundColor = 0x00000000,
                        };
                        AddChidren(flMain);
                        flMain.MouseUpEventHandler += (sender1, e1) =>
                        {
                            flMain.RemoveFromParent();
                        };
                        var flPrse = new FrameLayout()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Height = Application.GetRealHeight(320),
                            BackgroundColor = 0xFFFFFFFF,
                        };
                        flMain.AddChidren(flPrse);
                        var btnCancel = new Button()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 320),
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(50),
                            Text = Language.StringByID(MyInternationalizationString.complete),
                            X = Application.GetRealWidth(540),
                        };
                        flMain.AddChidren(btnCancel);
                        // Commit: remove the popup, force the sid to state 10, store co and
                        // relabel the row, so 50 shows difference.
                        btnCancel.MouseUpEventHandler += (sender1, e1) =>
                        {
                            SelectedDeviceStatuscondition = "yes";
                            flMain.RemoveFromParent();
                            if (inputifon.sid == "") { inputifon.sid = Sid(common, 10); }
                            if (inputifon.sid != Sid(common, 10)) { inputifon.sid = Sid(common, 10); }
                            inputifon.value = co;
                            if (0 <= co && co < 60)
                            {
                                covalue.Text = Language.StringByID(MyInternationalizationString.difference);
                            }
                            else if (60 <= co && co < 75)
                            {
                                covalue.Text = Language.StringByID(MyInternationalizationString.middle);
                            }
                            else if (75 <= co && co <= 100)
                            {
                                covalue.Text = Language.StringByID(MyInternationalizationString.excellent);
                            }

                        };
                        var btnExcellent = new Button()
                        {
                            Width = Application.GetRealWidth(186),
                            Height = Application.GetRealHeight(100),
                            X = Application.GetRealWidth(20),
                            Y = Application.GetRealHeight(120),
                            BackgroundColor = 0xFF2F2F2F,
                            SelectedBackgroundColor = 0xFFFE5E00,
                            Text = Language.StringByID(MyInternationalizationString.excellent),

                        };
                        flPrse.AddChidren(btnExcellent);
                        var btnMiddle = new Button()
                        {
                            Width = Application.GetRealWidth(186),
                            Height = Application.GetRealHeight(100),
                            X = Application.GetRealWidth(226),
                            Y = Application.GetRealHeight(120),
                            BackgroundColor = 0xFF2F2F2F,
                            SelectedBackgroundColor = 0xFFFE5E00,
                            Text = Language.StringByID(MyInternationalizationString.middle),
                        };
                        flPrse.AddChidren(btnMiddle);
                        var btnDifference = new Button()
                        {
                            Width = Application.GetRealWidth(186),
                            Height = Application.GetRealHeight(100),
                            X = Application.GetRealWidth(432),
                            Y = Application.GetRealHeight(120),
                            BackgroundColor = 0xFF2F2F2F,
                            SelectedBackgroundColor = 0xFFFE5E00,
                            Text = Language.StringByID(MyInternationalizationString.difference),

                        };
                        flPrse.AddChidren(btnDifference);

                        // The row label is refreshed from the current co when the popup opens.
                        if (0 <= co && co < 60)
                        {
                            covalue.Text = Language.StringByID(MyInternationalizationString.difference);
                        }
                        else if (60 <= co && co < 75)
                        {
                            covalue.Text = Language.StringByID(MyInternationalizationString.middle);
                        }
                        else if (75 <= co && co <= 100)
                        {
                            covalue.Text = Language.StringByID(MyInternationalizationString.excellent);
                        }
                        // Rating buttons set co to 90, 70 or 50 and mark themselves selected.
                        btnExcellent.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnExcellent.IsSelected = true;
                            btnMiddle.IsSelected = false;
                            btnDifference.IsSelected = false;
                            co = 90;
                        };
                        btnMiddle.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnExcellent.IsSelected = false;
                            btnMiddle.IsSelected = true;
                            btnDifference.IsSelected = false;
                            co = 70;
                        };
                        btnDifference.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnExcellent.IsSelected = false;
                            btnMiddle.IsSelected = false;
                            btnDifference.IsSelected = true;
                            co = 50;
                        };
                    };
                    corow.MouseUpEventHandler += coHandler;
                    co1.MouseUpEventHandler += coHandler;
                    // Edit mode: state 0 restores the temperature and shows it with a degree sign,
                    // 1 restores humidity and shows it with a percent sign, 5 restores pm and its
                    // rating word, 10 restores co and its rating word. Each branch parses the
                    // value as a whole number.
                    if (IsDeviceEditor == true)
                    {
                        if (devicetid == 0)
                        {
                            temperaturerow1.BackgroundColor = 0xFFFE5E00;
                            humidityrow.BackgroundColor = 0x00000000;
                            pmrow.BackgroundColor = 0x00000000;
                            corow.BackgroundColor = 0x00000000;
                            btnSelectedtemperature.Text = value + "°";
                            temperature = int.Parse(value);
                        }
                        else if (devicetid == 1)
                        {
                            temperaturerow1.BackgroundColor = 0x00000000;
                            humidityrow.BackgroundColor = 0xFFFE5E00;
                            pmrow.BackgroundColor = 0x00000000;
                            corow.BackgroundColor = 0x00000000;
                            humidityvalue.Text = value + "%";
                            humidityLevel = int.Parse(value);
                        }
                        else if (devicetid == 5)
                        {
                            temperaturerow1.BackgroundColor = 0x00000000;
                            humidityrow.BackgroundColor = 0x00000000;
                            pmrow.BackgroundColor = 0xFFFE5E00;
                            corow.BackgroundColor = 0x00000000;
                            pm = int.Parse(value);
                            if (0 <= pm && pm < 60)
                            {
                                pmvalue.Text = Language.StringByID(MyInternationalizationString.difference);
                            }
                            else if (60 <= pm && pm < 75)
                            {
                                pmvalue.Text = Language.StringByID(MyInternationalizationString.middle);
                            }
                            else if (75 <= pm && pm <= 100)
                            {
                                pmvalue.Text = Language.StringByID(MyInternationalizationString.excellent);
                            }
                        }
                        else if (devicetid == 10)
                        {
                            temperaturerow1.BackgroundColor = 0x00000000;
                            humidityrow.BackgroundColor = 0x00000000;
                            pmrow.BackgroundColor = 0x00000000;
                            corow.BackgroundColor = 0xFFFE5E00;
                            co = int.Parse(value);
                            if (0 <= co && co < 60)
                            {
                                covalue.Text = Language.StringByID(MyInternationalizationString.difference);
                            }
                            else if (60 <= co && co < 75)
                            {
                                covalue.Text = Language.StringByID(MyInternationalizationString.middle);
                            }
                            else if (75 <= co && co <= 100)
                            {
                                covalue.Text = Language.StringByID(MyInternationalizationString.excellent);
                            }
                        }
                    }
                    break;
                    }
            }

            // Complete button 80 tall placed at scrl.Bottom, which by the height sum above puts
            // its bottom edge at the design height.
            var btnComplete = new Button()
            {
                Y = scrl.Bottom,
                Height = Application.GetRealHeight(80),
                TextID = MyInternationalizationString.complete,
                BackgroundColor = 0xFF1F1F1F,
                TextSize = 16
            };

            AddChidren(btnComplete);

            // Complete: capacity check first, then record or refuse, then return to the logic
            // page.
            btnComplete.MouseUpEventHandler += (sender, e) =>
            {

                // At exactly eight existing inputs the alert is shown and nothing else happens.
                // This check runs before the edit branch, so it also blocks completing an edit.
                if (Logic.CurrentLogic.input.Count == 8)
                {

                    Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.Morethan8), Language.StringByID(MyInternationalizationString.Close));
                    alert.Show();
                    return;
                }

                // A choice was made on this page: hand the shared Input to AddInput. In edit mode
                // this is a new Input object; this handler does not itself change or remove the
                // input that the scan matched.
                if (SelectedDeviceStatuscondition == "yes")
                {
                    Logic.CurrentLogic.AddInput(inputifon);
                }
                else
                {
                    // Add mode with nothing chosen: prompt the user and keep the page open.
                    if (IsDeviceEditor == false)
                    {
                        Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Prompt), Language.StringByID(MyInternationalizationString.selectdevicestatuscondition), Language.StringByID(MyInternationalizationString.OK));
                        alert.Show();
                        return;

                    }
                    else
                    {
                        // Edit mode with nothing chosen: nothing is added, the flag is cleared and
                        // the page closes.
                        IsDeviceEditor = false;
                    }

                }
                // Remove the picker, then add a fresh LogicCommunalPage to the main frame and show
                // it for the same gateway with an empty callback.
                RemoveFromParent();
                var page = new LogicCommunalPage();

                MainPage.MainFrameLayout.AddChidren(page);
                page.Show(superGateWay, () =>
                {

                });
            };
        }

        /// <summary>
        /// 空调左下角图标
        /// </summary>
        /// <param name="mode">模式</param>
        /// <param name="btn">左边图标</param>
        /// <param name="btn1">右边图标</param>
        private void ACupdateModeImage(int mode, Button btn, Button btn1)
        {
            // Gives both buttons the same image for air-conditioner modes 0 to 4; any other number
            // falls back to mode 0's image. Callers pass a fresh unshown Button for whichever side
            // should stay unchanged.
            switch (mode)
            {
                case 0:
                    btn.UnSelectedImagePath = "AC/ACRefrigeration.png";
                    btn1.UnSelectedImagePath = "AC/ACRefrigeration.png";
                    break;
                case 1:
                    btn.UnSelectedImagePath = "AC/ACHeating.png";
                    btn1.UnSelectedImagePath = "AC/ACHeating.png";
                    break;
                case 2:
                    btn.UnSelectedImagePath = "AC/ACModeAuto.png";
                    btn1.UnSelectedImagePath = "AC/ACModeAuto.png";
                    break;
                case 3:
                    btn.UnSelectedImagePath = "AC/ACAuto.png";
                    btn1.UnSelectedImagePath = "AC/ACAuto.png";
                    break;
                case 4:
                    btn.UnSelectedImagePath = "AC/ACDehumidification.png";
                    btn1.UnSelectedImagePath = "AC/ACDehumidification.png";
                    break;

                default:
                    btn.UnSelectedImagePath = "AC/ACRefrigeration.png";
                    btn1.UnSelectedImagePath = "AC/ACRefrigeration.png";
                    break;
            }
        }

        private void FreshAirReadupdateModeImage(int mode, Button btn, Button btn1)
        {
            // Same scheme for the four fresh-air modes 0 to 3, with any other number falling back
            // to mode 0's image.
            switch (mode)
            {
                case 0:
                    btn.UnSelectedImagePath = "FreshAir/FASmart.png";
                    btn1.UnSelectedImagePath = "FreshAir/FASmart.png";
                    break;
                case 1:
                    btn.UnSelectedImagePath = "FreshAir/FAManual.png";
                    btn1.UnSelectedImagePath = "FreshAir/FAManual.png";
                    break;
                case 2:
                    btn.UnSelectedImagePath = "FreshAir/FAInternalCirculation.png";
                    btn1.UnSelectedImagePath = "FreshAir/FAInternalCirculation.png";
                    break;
                case 3:
                    btn.UnSelectedImagePath = "FreshAir/FAConstantTemp.png";
                    btn1.UnSelectedImagePath = "FreshAir/FAConstantTemp.png";
                    break;
                default:
                    btn.UnSelectedImagePath = "FreshAir/FASmart.png";
                    btn1.UnSelectedImagePath = "FreshAir/FASmart.png";
                    break;
            }
        }

        //根据设备类型和状态值找到对应的sid
        private string Sid(SuperGateWayCommon common, int val)
        {
            // First collects the device's non-null function sids, then tests each one.
            List<string> sids = new List<string>();
            string sid = "";
            try
            {
                // If common.functions is null, the foreach throws NullReferenceException, which
                // the catch below turns into "".
                foreach (Function data in common.functions)
                {
                    if (data.sid != null)
                    {
                        sids.Add(data.sid);
                    }
                }
                foreach (var sidstr in sids)
                {
                    // The state number is bits 16 to 23 of the parsed sid, the same field Show
                    // decodes as devicetid; for example "1000000000030000" gives 3 and matches val
                    // 3.
                    var stateval = (byte)((Convert.ToUInt64(sidstr, 16) >> 16) & 0xFF);
                    // There is no break, so when several sids carry the same state number the last
                    // one in the list is returned.
                    if (stateval == val)
                    {
                        sid = sidstr;
                    }
                }
            }
            catch
            {
                // Any exception, such as a sid that is not hex, returns "" instead of a partial
                // result; the handlers that fill only an empty sid then try again on the next tap.
                return "";
            }
            // Also "" when no sid carries the requested state number.
            return sid;
        }
    }
}
