/*
 * Builds the time-condition screen of a logic, with a header bar, a collapsible time-range
 * section, a sunrise/sunset row and a complete button. The start and end rows each open a
 * DiaLogTime, which reports minutes since midnight, or -1 when dismissed, through its Action. The
 * page keeps that number in the button's Tag and a zero-padded "HH:mm" string in its Text. Callers
 * set IsDeviceEditor and str before Show, because Show reads both while building rows. On
 * complete, the range is written to Logic.CurrentLogic.time as "HH:mm:00-HH:mm:00", then
 * LogicCommunalPage is shown.
 */
using System;
using Shared;
using Shared.SimpleControl;
using R = Shared.SimpleControl.R;

namespace SuperGateWay
{
    /// <summary>
    /// Full-screen page that edits or adds one entry of Logic.CurrentLogic.time. Its fields are
    /// filled by Show and initTime and are then read by the event handlers those methods attach.
    /// </summary>
    public class TimePage : FrameLayout
    {
        //true为编辑模式,false为新建模式
        public bool IsDeviceEditor = false;
        /// <summary>
        /// The range being edited, read as "H:m[:s]-H:m[:s]". The value "false" shows only the
        /// sunrise row, null shows both rows, and any other value shows only the time row. In edit
        /// mode the complete handler also uses it to find which list entry to replace.
        /// </summary>
        public string str;
        /// <summary>
        /// btnStartTime and btnEndTime keep minutes since midnight in Tag, starting at 0, and the
        /// displayed "HH:mm" in Text. A Tag of 0 counts as "not set", so 00:00 is never used in the
        /// order checks. btnSun starts with the disable1 text, and the complete handler compares
        /// against that text.
        /// </summary>
        Button btnStartTime, btnEndTime,btnSun;
        /// <summary>
        /// Header row of the time section. The picker handlers in initTime clear its highlight, so
        /// Show assigns it before calling initTime.
        /// </summary>
        RowLayout timerowlayout;
        public TimePage()
        {
            Tag = "Logic";
        }
        /// <summary>
        /// Adds the start row and the end row to viewGroup, which is the collapsible container
        /// created in Show. Each row wires one shared handler to its four controls, so a tap
        /// anywhere on the row opens the picker. This method creates btnStartTime and btnEndTime,
        /// so it must run before anything writes to them.
        /// </summary>
        void initTime(ViewGroup viewGroup)
        {
            //开始时间
            var startTimeRowLayout = new RowLayout { Height = Shared.Application.GetRealHeight(100) };
            viewGroup.AddChidren(startTimeRowLayout);
            var startTime = new Button { X = Shared.Application.GetRealWidth(40), TextAlignment = TextAlignment.Right, Gravity = Gravity.Left | Gravity.CenterVertical, Width = Shared.Application.GetRealWidth(210), TextID = R.MyInternationalizationString.starttime };
            startTimeRowLayout.AddChidren(startTime);
            btnStartTime = new Button { Width = Shared.Application.GetRealWidth(200), Height = Shared.Application.GetRealHeight(100), Tag = 0, X = Shared.Application.GetRealWidth(250), Gravity = Gravity.Left | Gravity.CenterVertical, TextAlignment = TextAlignment.Right };
            startTimeRowLayout.AddChidren(btnStartTime);
            var startTimeRight = new Button { Width = Shared.Application.GetRealWidth(87), Height = Shared.Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Shared.Application.GetRealWidth(550) };
            startTimeRowLayout.AddChidren(startTimeRight);
            // Highlights the start row, clears the time header highlight, and opens a new picker
            // whose callback validates and stores the chosen minute count.
            EventHandler<MouseEventArgs> click = (sender, e) =>
            {
                startTimeRowLayout.BackgroundColor = Theme.ColorRowLayoutPress;
                timerowlayout.BackgroundColor = 0x00000000;
                var dia = new DiaLogTime();
                dia.Action = time =>
            {
                // The highlight is cleared before the -1 check, so dismissing the picker also
                // restores the row.
                startTimeRowLayout.BackgroundColor = 0x00000000;
                if (time < 0) {
                    return;
                }
                // The range is checked only when an end has been set. Example: with end Tag 540
                // (09:00), picking 600 (10:00) shows the timesetting alert and keeps nothing. A
                // value equal to the end is accepted.
                if (btnEndTime.Tag.ToString() != "0")
                {
                    if (time > int.Parse(btnEndTime.Tag.ToString()))
                    {
                        var alt = new Alert(Language.StringByID(R.MyInternationalizationString.Prompt), Language.StringByID(R.MyInternationalizationString.timesetting), Language.StringByID(R.MyInternationalizationString.OK));
                        alt.Show();
                        return;
                    }
                }
                string timestr = "";
                string timestr1 = "";
                // Builds the zero-padded text. Example: 545 gives 545/60 = 9, shown as "09", and
                // 545%60 = 5, shown as "05", so the button reads "09:05".
                if (time / 60 < 10)
                {
                    timestr = "0" + (time / 60).ToString();
                }
                else
                {
                    timestr = (time / 60).ToString();
                }
                if (time % 60 < 10)
                {
                    timestr1 = "0" + (time % 60).ToString();
                }
                else
                {
                    timestr1 = (time % 60).ToString();
                }
                btnStartTime.Text = timestr + ":" + timestr1;
                btnStartTime.Tag = time;
                // The first start choice is copied into an empty end, Tag included. After that, a
                // later start pick beyond the end is refused until the end is moved.
                if (string.IsNullOrEmpty(btnEndTime.Text))
                {
                    btnEndTime.Text = timestr + ":" + timestr1;
                    btnEndTime.Tag = time;
                }
            };
                dia.Show();
            };
            startTimeRowLayout.MouseUpEventHandler += click;
            btnStartTime.MouseUpEventHandler += click;
            startTime.MouseUpEventHandler += click;
            startTimeRight.MouseUpEventHandler += click;

            //结束时间
            var endTimeRowLayout = new RowLayout { Height = Shared.Application.GetRealHeight(100) };
            viewGroup.AddChidren(endTimeRowLayout);
            var endTime = new Button { X = Shared.Application.GetRealWidth(40), TextAlignment = TextAlignment.Right, Gravity = Gravity.Left | Gravity.CenterVertical, TextID = R.MyInternationalizationString.endtime,Width=Shared.Application.GetRealWidth(210) };
            endTimeRowLayout.AddChidren(endTime);
            btnEndTime = new Button { Width = Shared.Application.GetRealWidth(200), Height = Shared.Application.GetRealHeight(100), Tag = 0, X = Shared.Application.GetRealWidth(250), Gravity = Gravity.Left | Gravity.CenterVertical ,TextAlignment=TextAlignment.Right };
            endTimeRowLayout.AddChidren(btnEndTime);
            var endTimeRight = new Button { Width = Shared.Application.GetRealWidth(87), Height = Shared.Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Shared.Application.GetRealWidth(550) };
            endTimeRowLayout.AddChidren(endTimeRight);
            // Same flow as the start handler, with the order check reversed: an end earlier than a
            // set start is refused.
            EventHandler<MouseEventArgs> clickend = (sender, e) =>
            {
                endTimeRowLayout.BackgroundColor = Theme.ColorRowLayoutPress;
                timerowlayout.BackgroundColor = 0x00000000;
                var dia = new DiaLogTime();
                dia.Action = time =>
            {
                endTimeRowLayout.BackgroundColor = 0x00000000;
                if (time < 0)
                {
                    return;
                }
                // Example: with start Tag 600 (10:00), picking 540 (09:00) for the end raises the
                // alert. Picking 600 is accepted.
                if (btnStartTime.Tag.ToString() != "0")
                {
                    if (time < int.Parse(btnStartTime.Tag.ToString()))
                    {
                        var alts = new Alert(Language.StringByID(R.MyInternationalizationString.Prompt), Language.StringByID(R.MyInternationalizationString.timesetting), Language.StringByID(R.MyInternationalizationString.OK));
                        alts.Show();
                        return;
                    }
                }
                string timestrs = "";
                string timestr1 = "";
                if (time / 60 < 10)
                {
                    timestrs = "0" + (time / 60).ToString();
                }
                else
                {
                    timestrs = (time / 60).ToString();
                }
                if (time % 60 < 10)
                {
                    timestr1 = "0" + (time % 60).ToString();
                }
                else
                {
                    timestr1 = (time % 60).ToString();
                }
                btnEndTime.Text = timestrs + ":" + timestr1;
                btnEndTime.Tag = time;
                // The first end choice fills an empty start the same way, so both buttons always
                // hold a value once either one is chosen.
                if (string.IsNullOrEmpty(btnStartTime.Text))
                {
                    btnStartTime.Text = timestrs + ":" + timestr1;
                    btnStartTime.Tag = time;
                }
            };
                dia.Show();
            };
            endTimeRowLayout.MouseUpEventHandler += clickend;
            btnEndTime.MouseUpEventHandler += clickend;
            endTime.MouseUpEventHandler += clickend;
            endTimeRight.MouseUpEventHandler += clickend;
        }
        /// <summary>
        /// Builds the page from top to bottom. Vertical layout in design units: a 30 strip, a 100
        /// title bar, a 110 section header, the scroll area, and an 80 complete button. It then
        /// fills the values in edit mode and wires the row handlers and the complete handler.
        /// </summary>
        public void Show(GateWay superGateWay)
        {
            this.AddChidren(new Button { Height = Shared.Application.GetRealHeight(30), BackgroundColor=Theme.ColorHeadBG});
            var flBar = new FrameLayout { Height = Shared.Application.GetRealHeight(100),Y = Shared.Application.GetRealHeight(30), BackgroundColor = Theme.ColorHeadBG };
            this.AddChidren(flBar);
            var title = new Button { Text = Language.StringByID(R.MyInternationalizationString.timecondition), TextSize=17f };
            flBar.AddChidren(title);
            var sibtitle = new Button { Width = Shared.Application.GetRealWidth(154), Height = Shared.Application.GetRealHeight(90), X = Shared.Application.GetRealWidth(486), Gravity = Gravity.Left | Gravity.CenterVertical, UnSelectedImagePath = "Logo/Logo.png" };
            flBar.AddChidren(sibtitle);
            var back = new Button { Width = Shared.Application.GetRealWidth(82), Height = Shared.Application.GetRealHeight(89), X = Shared.Application.GetRealWidth(10), Gravity = Gravity.Left | Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/HomepageBack.png" };
            flBar.AddChidren(back);
            // Closes the page without saving anything and clears edit mode on this instance.
            back.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
                IsDeviceEditor = false;
            };
            var rl = new RowLayout { Y = flBar.Bottom, Height = Shared.Application.GetRealHeight(110), BackgroundColor = Theme.ColorRowHeadBG };
            this.AddChidren(rl);
            var rlIcon = new Button { TextSize = 17f, TextID = R.MyInternationalizationString.schedule, X = Shared.Application.GetRealWidth(40), Width = Shared.Application.GetRealWidth(500), Gravity = Gravity.Left | Gravity.CenterVertical, TextAlignment = TextAlignment.Right };
            rl.AddChidren(rlIcon);
            var svl = new VerticalScrolViewLayout();
            svl.Y = rl.Bottom;
            // The subtracted amounts are 130 for the strip plus the title bar, 80 for the complete
            // button, and 110 for the section header. The scroll area takes what remains, and the
            // complete button sits at its bottom.
            svl.Height = Shared.Application.GetRealHeight(Shared.Application.DesignHeight - 130 - 80 - 110);
            svl.BackgroundColor = Theme.ColorHomepageBG;
            this.AddChidren(svl);

            timerowlayout = new RowLayout { Height = Shared.Application.GetRealHeight(100) };
            // True for every value except "false", null included.
            if (str != "false" || str == null)
            {
                svl.AddChidren(timerowlayout);
            }
            var btntime = new Button { TextAlignment = TextAlignment.Right, Width = Shared.Application.GetRealWidth(150), X = Shared.Application.GetRealWidth(40), TextID = R.MyInternationalizationString.time };
            timerowlayout.AddChidren(btntime);
            var timeshow = new Button { X = Shared.Application.GetRealWidth(200), Gravity = Gravity.Left | Gravity.CenterVertical, Width = Shared.Application.GetRealWidth(300), TextAlignment = TextAlignment.Right };
            timerowlayout.AddChidren(timeshow);
            var btntimeright = new Button { Width = Shared.Application.GetRealWidth(87), Height = Shared.Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Shared.Application.GetRealWidth(550) };
            timerowlayout.AddChidren(btntimeright);

            // Holds the start and end rows. It starts at height 0 (collapsed), and time1 switches
            // it between 0 and 200 scaled units, enough for the two 100-unit rows.
            var timeVerticalScrolViewLayout = new VerticalScrolViewLayout { Height = 0, BackgroundColor = Theme.ColorLogicDeviceItem};
            svl.AddChidren(timeVerticalScrolViewLayout);

            var sunriserowlayout = new RowLayout { Height = Shared.Application.GetRealHeight(100) };
            // The sunrise row is added for "false" or null, so a null str shows both sections.
            if (str == "false" || str == null)
            {
            svl.AddChidren(sunriserowlayout);
            }
            var sunrisenames = new Button { TextAlignment = TextAlignment.Right, X = Shared.Application.GetRealWidth(40), Width = Shared.Application.GetRealWidth(150), Gravity = Gravity.Left | Gravity.CenterVertical, TextID = R.MyInternationalizationString.Sunrisesunset };
            sunriserowlayout.AddChidren(sunrisenames);
            btnSun = new Button { TextAlignment = TextAlignment.Right, X = Shared.Application.GetRealWidth(200), Width = Shared.Application.GetRealWidth(300), Gravity = Gravity.Left | Gravity.CenterVertical ,Text=Language.StringByID(R.MyInternationalizationString.disable1) };
            sunriserowlayout.AddChidren(btnSun);
            var sunriseright = new Button { Width = Shared.Application.GetRealWidth(87), Height = Shared.Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Shared.Application.GetRealWidth(550) };
            sunriserowlayout.AddChidren(sunriseright);
            // Must run before the edit-mode block below, because that block writes the Text and
            // Tag of the buttons created here.
            initTime(timeVerticalScrolViewLayout);
            //编辑模式
            if (IsDeviceEditor)
            {
                // Parses str into the two buttons. Example: "8:5:00-9:30:00" splits on '-' into
                // "8:5:00" and "9:30:00". The first splits on ':' into 8, 5 and 00, giving "08:05"
                // and Tag 8*60+5 = 485. The end gives "09:30" and Tag 570, and timeshow reads
                // "08:05-09:30". Only parts 0 and 1 of each side are used.
                if (str != null)
                {
                    if (str != "false")
                    {
                        string starttime = "";
                        string starttimes = "";
                        string endtime = "";
                        string endtimes = "";
                        string[] timestrs = str.Split('-');
                        string[] timeststar = timestrs[0].Split(':');
                        string[] timestend = timestrs[1].Split(':');
                        if (timeststar[0].Length < 2)
                        {
                            starttime = "0" + timeststar[0];
                        }
                        else
                        {
                            starttime = timeststar[0];
                        }
                        if (timeststar[1].Length < 2)
                        {
                            starttimes = "0" + timeststar[1];
                        }
                        else
                        {
                            starttimes = timeststar[1];
                        }
                        if (timestend[0].Length < 2)
                        {
                            endtime = "0" + timestend[0];
                        }
                        else
                        {
                            endtime = timestend[0];
                        }
                        if (timestend[1].Length < 2)
                        {
                            endtimes = "0" + timestend[1];
                        }
                        else
                        {
                            endtimes = timestend[1];
                        }
                        btnStartTime.Text = starttime + ":" + starttimes;
                        btnEndTime.Text = endtime + ":" + endtimes;
                        timeshow.Text = btnStartTime.Text + "-" + btnEndTime.Text;
                        btnStartTime.Tag = int.Parse(timeststar[0]) * 60 + int.Parse(timeststar[1]);
                        btnEndTime.Tag = int.Parse(timestend[0]) * 60 + int.Parse(timestend[1]);
                    }
                }
                // Maps sunrise.type 1 through 6 to its label. Any other type leaves the label
                // empty.
                var sunrisetexts = "";
                if (Logic.CurrentLogic.sunrise.type == 1)
                {
                    sunrisetexts = Language.StringByID(R.MyInternationalizationString.sunrise);
                }
                else if (Logic.CurrentLogic.sunrise.type == 2)
                {
                    sunrisetexts = Language.StringByID(R.MyInternationalizationString.sunset);
                }
                else if (Logic.CurrentLogic.sunrise.type == 3)
                {
                    sunrisetexts = Language.StringByID(R.MyInternationalizationString.beforesunrise1);
                }
                else if (Logic.CurrentLogic.sunrise.type == 4)
                {
                    sunrisetexts = Language.StringByID(R.MyInternationalizationString.aftersunrise1);
                }
                else if (Logic.CurrentLogic.sunrise.type == 5)
                {
                    sunrisetexts = Language.StringByID(R.MyInternationalizationString.beforesunset);
                }
                else if (Logic.CurrentLogic.sunrise.type == 6)
                {
                    sunrisetexts = Language.StringByID(R.MyInternationalizationString.aftersunset);
                }
                // When an offset is stored, the second ':' part of sunrise.time is appended as a
                // minute count. Example: "0:20" with type 3 shows the beforesunrise1 text, then
                // "20", then the minute1 text.
                if (Logic.CurrentLogic.sunrise.time != "")
                {
                    var strtiemsplit = Logic.CurrentLogic.sunrise.time.Split(':');
                    btnSun.Text = sunrisetexts + strtiemsplit[1].ToString() + Language.StringByID(R.MyInternationalizationString.minute1);
                }
                else
                {
                    btnSun.Text = sunrisetexts;
                }
            }
            // Each tap flips btntime.IsSelected and expands or collapses the start/end container
            // to match. The header highlight stays on only while the section is expanded.
            EventHandler<MouseEventArgs> time1=(sender,e)=>
            {
                timerowlayout.BackgroundColor = Theme.ColorRowLayoutPress;
                sunriserowlayout.BackgroundColor = 0x00000000;
                btntime.IsSelected = !btntime.IsSelected;
                if (btntime.IsSelected)
                {
                    // The height uses GetRealWidth, not GetRealHeight, for its scaling.
                    timeVerticalScrolViewLayout.Height = Application.GetRealWidth(200);
                }
                else
                {
                    timerowlayout.BackgroundColor = 0x00000000;
                    timeVerticalScrolViewLayout.Height = 0;
                }
            };
            timerowlayout.MouseUpEventHandler += time1;
            btntime.MouseUpEventHandler += time1;
            btntimeright.MouseUpEventHandler += time1;
            timeshow.MouseUpEventHandler += time1;

            EventHandler<MouseEventArgs> Sunrise1 = (sender, e) =>
                 {
                 };
            sunriserowlayout.MouseUpEventHandler += Sunrise1;
            sunrisenames.MouseUpEventHandler += Sunrise1;
            btnSun.MouseUpEventHandler += Sunrise1;
            sunriseright.MouseUpEventHandler += Sunrise1;
            // Saves the chosen range and moves on. Its position depends on svl.Bottom, so it is
            // created after the scroll area is sized.
            var flcomplete = new Button { Y = svl.Bottom, Height = Shared.Application.GetRealHeight(80), TextID = R.MyInternationalizationString.complete, BackgroundColor = Theme.ColorHeadBG, TextSize = 16 };
            this.AddChidren(flcomplete);
            flcomplete.MouseUpEventHandler += (sender, e) =>
            {
                // The completeNext prompt is shown only when neither time Text is null-free and
                // the sun row still shows its initial disable1 text. If any one of these is set,
                // the code goes on to save.
                if (btnStartTime.Text == null && btnEndTime.Text == null && btnSun.Text == Language.StringByID(R.MyInternationalizationString.disable1))
                {
                    var alt = new Alert(Language.StringByID(R.MyInternationalizationString.Prompt), Language.StringByID(R.MyInternationalizationString.completeNext), Language.StringByID(R.MyInternationalizationString.OK));
                    alt.Show();
                }
                else
                {
                    // If only one side has Text, it is copied to the other, so the saved entry is
                    // never half empty. Tags are not touched here.
                    if ((btnStartTime.Text == null) && (btnEndTime.Text != null))
                    {
                        btnStartTime.Text = btnEndTime.Text;
                    }
                    else if ((btnEndTime.Text == null) && (btnStartTime.Text != null))
                    {
                        btnEndTime.Text = btnStartTime.Text;
                    }
                    // The cap is checked only for new ranges. An edit replaces an existing entry,
                    // so it is allowed even when the list holds eight entries.
                    if (!IsDeviceEditor && Logic.CurrentLogic.time.Count == 8)
                    {
                        var dis = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.Support8), Language.StringByID(R.MyInternationalizationString.Close));
                        dis.Show();
                        return;
                    }
                    // Replaces, in place, the first entry exactly equal to str, keeping its index.
                    // If no entry matches, the list is left unchanged. Example: start "08:05" and
                    // end "09:30" give "08:05:00-09:30:00", the format the edit parse in Show
                    // reads back.
                    if (IsDeviceEditor)
                    {
                        for (int i = 0; i < Logic.CurrentLogic.time.Count; i++)
                        {
                            if (Logic.CurrentLogic.time[i] == str)
                            {
                                Logic.CurrentLogic.time.RemoveAt(i);
                                Logic.CurrentLogic.time.Insert(i, btnStartTime.Text + ":00" + "-" + btnEndTime.Text+":00");
                                break;
                            }
                        }
                    }
                    else
                    {
                        // In new mode, an entry is appended only when both Texts are non-null.
                        if ((btnStartTime.Text != null) && (btnEndTime.Text != null))
                        {
                            Logic.CurrentLogic.time.Add(btnStartTime.Text + ":00" + "-" + btnEndTime.Text+":00");
                        }
                    }
                    // After saving, LogicCommunalPage is stacked on MainPage.MainFrameLayout with
                    // an empty callback. This page stays in its parent.
                    var logicCommunal = new LogicCommunalPage();
                    MainPage.MainFrameLayout.AddChidren(logicCommunal);
                    //逻辑的方法
                    logicCommunal.Show(superGateWay, () => { 

                    });
                }
            };
        }
        /// <summary>
        /// Bottom-sheet time picker. It reports a choice through Action as Hour*60+Minute, or
        /// reports -1 when the transparent layer around the picker is tapped.
        /// </summary>
        private class DiaLogTime : Dialog
        {
            /// <summary>
            /// The dismiss path checks this for null, but the complete button calls it directly. So
            /// it must be set before Show, as both handlers in initTime do.
            /// </summary>
            public Action<int> Action;
            /// <summary>
            /// Transparent layer holding the picker and its button. A tap that reaches its own
            /// handler counts as dismissal.
            /// </summary>
            FrameLayout flMain = new FrameLayout { BackgroundColor = 0x00000000 };

            public DiaLogTime()
            {
                // Removes the layer, closes the dialog, then reports -1. The callers treat a
                // negative value as "keep the current value" and only restore their row highlight.
                flMain.MouseUpEventHandler += (sender, e) =>
                {
                    flMain.RemoveFromParent();
                    Close();
                    if (this.Action != null)
                    {
                        this.Action(-1);
                    }
                };
            }

            /// <summary>
            /// Calls the base Show first, then adds the layer, so flMain is added to a dialog that
            /// is already showing.
            /// </summary>
            public void Show()
            {
                base.Show();
                this.AddChidren(flMain);
                // The picker occupies the last 320 design units of the screen height. The complete
                // button overlaps its top edge at X 540.
                var timeViewStart = new TimeView { Y = Application.GetRealHeight(Application.DesignHeight - 320), Height = Application.GetRealHeight(320), BackgroundColor = 0xffffffff };
                flMain.AddChidren(timeViewStart);
                var dialogbtnbottom = new Button { Y = Application.GetRealHeight(Application.DesignHeight - 320), Width = Application.GetRealWidth(100), Height = Application.GetRealHeight(100), Text = Language.StringByID(R.MyInternationalizationString.complete),TextColor=0xff121212, X = Application.GetRealWidth(540) };
                flMain.AddChidren(dialogbtnbottom);
                dialogbtnbottom.MouseUpEventHandler += (sender2, e2) =>
                {
                    // Example: 14:30 is reported as 14*60+30 = 870. The callback runs before the
                    // dialog closes, so any alert it raises opens while the picker is still up.
                    this.Action(timeViewStart.Hour*60+timeViewStart.Minute);
                    Close();
                    flMain.RemoveFromParent();
                };
            }
        }
    }
}
