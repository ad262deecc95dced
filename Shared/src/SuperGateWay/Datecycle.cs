/*
 * Builds the repeat-schedule screen for a logic entry and writes the chosen schedule into
 * Logic.CurrentLogic.date. Show lays out a header with a back button and then two choices. The
 * week row opens WeekPage and turns the day indices it returns into localized names. The date row
 * toggles a panel with start and end pickers; each pick checks the range by comparing zero-padded
 * yyyyMMdd numbers, then replaces the type, week and date keys with a day-range entry. The local
 * datetext carries the last range between the restore at the end of Show, panel rebuilds and
 * picks.
 */
using Newtonsoft.Json;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleControl = Shared.SimpleControl;

namespace SuperGateWay
{
    /// <summary>
    /// A full page that removes itself when Back is pressed; the constructor only sets Tag, so Show
    /// must be called before the page has any content.
    /// </summary>
    public class Datecycle:FrameLayout
    {
        /// <summary>
        /// Start and end buttons of the date panel, replaced each time the panel is rebuilt; the
        /// picker handlers read these fields, so they always act on the current panel's buttons.
        /// Tag is the int 0 while no date is set, otherwise a yyyyMMdd string.
        /// </summary>
        Button btnStartdate;
        Button btndateEnddate;
        /// <summary>
        /// Set true when week mode is chosen and false for day mode, both by the row handlers and
        /// by the restore at the end of Show.
        /// </summary>
        bool IsSelected = false;
        public Datecycle()
        {
            Tag = "Logic";
        }
        /// <summary>
        /// Builds all controls, wires the handlers, then restores any saved schedule; superGateWay
        /// is only handed on to WeekPage.Show.
        /// </summary>
        public void Show(GateWay superGateWay)
        {

            // A 30-unit strip on top, then the 100-unit header at Y 30, so the header ends at 130,
            // where the repeat row begins.
            AddChidren(new Button { Height = Application.GetRealHeight(30), BackgroundColor = 0xff1f1f1f });
            FrameLayout frameLayout4 = new FrameLayout { Height = Application.GetRealHeight(100), Y = Application.GetRealHeight(30), BackgroundColor = 0xff1f1f1f };
            AddChidren(frameLayout4);
            Button btnsuper1 = new Button { TextID = SimpleControl.R.MyInternationalizationString.cycle, TextSize = 17f };
            frameLayout4.AddChidren(btnsuper1);
            Button imgAircondLogo = new Button { Width = Application.GetRealWidth(154), Height = Application.GetRealHeight(90), X = Application.GetRealWidth(486), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "Logo/Logo.png"};
            frameLayout4.AddChidren(imgAircondLogo);

            Button Back = new Button { Width = Application.GetRealWidth(82), Height = Application.GetRealHeight(89), X = Application.GetRealWidth(10), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/HomepageBack.png" };
            frameLayout4.AddChidren(Back);
            Back.MouseDownEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
            };
            // Placed at Y 130, directly under the strip and header.
            RowLayout rowLayout = new RowLayout {Height = Application.GetRealHeight(100), BackgroundColor = 0xff0f0f0f,Y= Application.GetRealHeight(130) };
            AddChidren(rowLayout);
            rowLayout.AddChidren(new Button { X = Application.GetRealWidth(40), TextID = SimpleControl.R.MyInternationalizationString.repeat, TextSize = 17f, TextAlignment = TextAlignment.MiddleCenter });
            // Fills the rest of the design height below the 130 units of strip plus header and the
            // 100-unit repeat row.
            VerticalScrolViewLayout verticalScrolViewLayout = new VerticalScrolViewLayout { Y = rowLayout.Bottom, Height = Application.GetRealHeight(Application.DesignHeight - 130 - 100), BackgroundColor = 0xff2f2f2f };
            this.AddChidren(verticalScrolViewLayout);
            RowLayout weekRowLayout = new RowLayout { Height = Application.GetRealHeight(100) };
            verticalScrolViewLayout.AddChidren(weekRowLayout);
            Button btnmondoy = new Button { Width = Application.GetRealWidth(150), X = Application.GetRealHeight(40), TextAlignment = TextAlignment.MiddleCenter, TextID = SimpleControl.R.MyInternationalizationString.week, TextSize = 16 };
            weekRowLayout.AddChidren(btnmondoy);
            Button btndisplay = new Button {Width = Application.GetRealWidth(400), X = Application.GetRealHeight(150), TextAlignment = TextAlignment.MiddleCenter };
            weekRowLayout.AddChidren(btndisplay);
            Button btnWeekPass = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550) };
            weekRowLayout.AddChidren(btnWeekPass);
            RowLayout dateRowLayout = new RowLayout {Y=weekRowLayout.Bottom, Height = Application.GetRealHeight(100) };
            verticalScrolViewLayout.AddChidren(dateRowLayout);
            // Starts at height 0, so the start/end panel stays hidden until the date row is
            // toggled open.
            VerticalScrolViewLayout dateVerticalScrolViewLayout = new VerticalScrolViewLayout { Height= 0, BackgroundColor =0xff121212};
            verticalScrolViewLayout.AddChidren(dateVerticalScrolViewLayout);
            Button btnerveyday = new Button { Width = Application.GetRealWidth(200), X = Application.GetRealHeight(40), TextAlignment = TextAlignment.MiddleCenter, TextID = SimpleControl.R.MyInternationalizationString.date, TextSize = 16f };
            dateRowLayout.AddChidren(btnerveyday);
            Button btndisplaydate = new Button { TextAlignment = TextAlignment.MiddleCenter, X= Application.GetRealWidth(150), Width = Application.GetRealWidth(300), Gravity= Gravity.CenterVertical };
            dateRowLayout.AddChidren(btndisplaydate);
            Button btndatePass = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550) };
            dateRowLayout.AddChidren(btndatePass);
            // Captured by every closure below, so it is shared by the restore, the panel rebuild
            // and both pickers. It holds "start-end", with each date written as year/month/day.
            string datetext = "";
            // Week mode: highlights the week row, clears the date row highlight, collapses the
            // date panel and opens WeekPage over the main frame. Only the callback below changes
            // the week text.
            EventHandler<MouseEventArgs> clickWekk = (sender, e) =>
            {
                IsSelected = true;
                weekRowLayout.BackgroundColor = 0xfffe5e00;
                dateRowLayout.BackgroundColor = 0;
                dateVerticalScrolViewLayout.Height = 0;
                WeekPage weekPage = new WeekPage();
                SimpleControl.MainPage.MainFrameLayout.AddChidren(weekPage);
                // The callback receives day indices. An empty list leaves the previous text
                // untouched; otherwise the text is rebuilt from scratch.
                weekPage.Show(superGateWay, list =>
                {
                    if (list.Count != 0)
                    {
                        btndisplay.Text = "";
                        // Index 0 is Sunday and 1–6 are Monday–Saturday, and names are appended in
                        // index order. For example, a list {3, 0, 1} yields Sunday, Monday,
                        // Wednesday in that order, whatever order the list had.
                        for (int i = 0; i < 7; i++)
                        {
                            if (list.Count != 0)
                            {
                                if (list.Contains(i))
                                {
                                    if (i == 1)
                                    {
                                        btndisplay.Text += Language.StringByID(SimpleControl.R.MyInternationalizationString.mon) + ",";
                                    }
                                    else if (i == 2)
                                    {
                                        btndisplay.Text += Language.StringByID(SimpleControl.R.MyInternationalizationString.tue) + ",";
                                    }
                                    else if (i == 3)
                                    {
                                        btndisplay.Text += Language.StringByID(SimpleControl.R.MyInternationalizationString.wed) + ",";
                                    }
                                    else if (i == 4)
                                    {
                                        btndisplay.Text += Language.StringByID(SimpleControl.R.MyInternationalizationString.thu) + ",";
                                    }
                                    else if (i == 5)
                                    {
                                        btndisplay.Text += Language.StringByID(SimpleControl.R.MyInternationalizationString.frl) + ",";
                                    }
                                    else if (i == 6)
                                    {
                                        btndisplay.Text += Language.StringByID(SimpleControl.R.MyInternationalizationString.sat) + ",";
                                    }
                                    else if (i == 0)
                                    {
                                        btndisplay.Text += Language.StringByID(SimpleControl.R.MyInternationalizationString.sun) + ",";
                                    }
                                }
                            }
                        }
                        // Drops the comma left after the last appended name.
                        btndisplay.Text = btndisplay.Text.TrimEnd(',');
                    }
                });
            };
            // The same handler is attached to the row and to each of its children, so a tap
            // anywhere on the row opens the week picker.
            btnWeekPass.MouseUpEventHandler += clickWekk;
            btndisplay.MouseUpEventHandler += clickWekk;
            btnmondoy.MouseUpEventHandler += clickWekk;
            weekRowLayout.MouseUpEventHandler += clickWekk;
            // Day mode: highlights the date row and toggles btndisplaydate.IsSelected to open or
            // close the start/end panel.
            EventHandler<MouseEventArgs> clickDate = (sender, e) =>
            {
                IsSelected = false;
                weekRowLayout.BackgroundColor = 0;
                dateRowLayout.BackgroundColor = 0xfffe5e00;
                btndisplaydate.IsSelected = !btndisplaydate.IsSelected;
                if (btndisplaydate.IsSelected)
                {
                    // Opening sets the panel height, then clears and rebuilds both rows, so every
                    // open creates fresh buttons whose Tag is 0 until filled from datetext or a
                    // pick.
                    dateVerticalScrolViewLayout.Height = Application.GetRealWidth(200);
                    dateVerticalScrolViewLayout.RemoveAll();
                    RowLayout startdateRowLayout = new RowLayout { Height = Application.GetRealHeight(100) };
                    dateVerticalScrolViewLayout.AddChidren(startdateRowLayout);
                    Button startdateBtn = new Button { X=Application.GetRealWidth(40),TextAlignment=TextAlignment.MiddleCenter,Gravity=Gravity.CenterVertical, Width=Application.GetRealWidth(210),TextID=SimpleControl.R.MyInternationalizationString.startdate };
                    startdateRowLayout.AddChidren(startdateBtn);
                    // Tag 0 marks "no date"; the pickers test Tag.ToString() against "0" before
                    // comparing.
                    btnStartdate = new Button { Tag = 0, Width = Application.GetRealWidth(200), Height = Application.GetRealHeight(100), X = Application.GetRealWidth(250), Gravity = Gravity.CenterVertical };
                    btnStartdate.TextAlignment = TextAlignment.MiddleCenter;
                    startdateRowLayout.AddChidren(btnStartdate);
                    Button startPass = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550) };
                    startdateRowLayout.AddChidren(startPass);
                    RowLayout enddateRowLayout = new RowLayout { Height = Application.GetRealHeight(100) };
                    dateVerticalScrolViewLayout.AddChidren(enddateRowLayout);
                    Button enddateBtn = new Button { X = Application.GetRealWidth(40), TextAlignment = TextAlignment.MiddleCenter, Gravity = Gravity.CenterVertical, TextID = SimpleControl.R.MyInternationalizationString.enddate,Width=Application.GetRealWidth(210) };
                    enddateRowLayout.AddChidren(enddateBtn);
                    btndateEnddate = new Button { Tag = 0, Width = Application.GetRealWidth(200), Height = Application.GetRealHeight(100), X = Application.GetRealWidth(250), Gravity = Gravity.CenterVertical };
                    btndateEnddate.TextAlignment = TextAlignment.MiddleCenter;
                    enddateRowLayout.AddChidren(btndateEnddate);
                    Button endPass = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550) };
                    enddateRowLayout.AddChidren(endPass);

                    // datetext holds the saved range with two different dates or the last picked range, so this
                    // block refills both date buttons and their yyyyMMdd Tags from a stored
                    // "yyyy/MM/dd-yyyy/MM/dd" range. Without it, the range checks would see Tag
                    // "0" and skip validation against the saved dates.
                    if (datetext!="")
                    {
                        btnStartdate.Text = datetext.Split('-')[0];
                        btndateEnddate.Text = datetext.Split('-')[1];
                        string a = btnStartdate.Text.Split('/')[0];
                        string b = btnStartdate.Text.Split('/')[1];
                        string s = btnStartdate.Text.Split('/')[2];
                        // Month and day parts are padded to two digits so the Tag always has eight
                        // digits. For example, parts "3" and "7" become "03" and "07", giving year
                        // + "0307".
                        if (b.Length < 2)
                        {
                            b = "0" + b;
                        }
                        if (s.Length < 2)
                        {
                            s = "0" + s;
                        }
                        btnStartdate.Tag = a + b + s;

                        string c = btndateEnddate.Text.Split('/')[0];
                        string d = btndateEnddate.Text.Split('/')[1];
                        string f = btndateEnddate.Text.Split('/')[2];
                        if (d.Length < 2)
                        {
                            d = "0" + d;
                        }
                        if (f.Length < 2)
                        {
                            f = "0" + f;
                        }
                        btndateEnddate.Tag = c + d + f;
                    }
                    // Opens a date picker overlay for the start date; the shared handler is
                    // attached to the start row and all of its children.
                    EventHandler<MouseEventArgs> clickStartDate = (sender33, e33) =>
                    {
                        // A full-size overlay with a transparent background. A tap on it outside
                        // the picker closes it without changing anything.
                        FrameLayout flMain = new FrameLayout { BackgroundColor = 0 };
                        this.AddChidren(flMain);
                        flMain.MouseUpEventHandler += (sender12, e12) =>
                        {
                            flMain.RemoveFromParent();
                        };
                        // The picker occupies the bottom 320 design units. The complete button
                        // sits at the picker's top edge, at X 540.
                        DateView dateViewStart = new DateView { Y = Application.GetRealHeight(Application.DesignHeight - 320), Height = Application.GetRealHeight(320), BackgroundColor = 0xffffffff };
                        flMain.AddChidren(dateViewStart);
                        Button start = new Button { Y = Application.GetRealHeight(Application.DesignHeight - 320), Width = Application.GetRealWidth(100), Height = Application.GetRealHeight(100), Text = Language.StringByID(SimpleControl.R.MyInternationalizationString.complete), TextColor = 0xff121212, X = Application.GetRealWidth(540) };
                        flMain.AddChidren(start);
                        start.MouseUpEventHandler += (sender2, e2) =>
                        {
                            // The overlay is closed first, so it is gone even when the range alert
                            // is shown.
                            flMain.RemoveFromParent();
                            string year = dateViewStart.Year.ToString();
                            string month = dateViewStart.Month.ToString();
                            string day = dateViewStart.Day.ToString();
                            if (month.Length < 2)
                            {
                                month = "0" + month;
                            }
                            if (day.Length < 2)
                            {
                                day = "0" + day;
                            }
                            // The padded parts form an eight-digit yyyyMMdd number whose numeric
                            // order matches calendar order. For example, month 9 day 30 gives year
                            // + "0930", which is less than year + "1001" for month 10 day 1.
                            string content = year + month + day;
                            // Rejects a start later than an already chosen end: the alert is shown
                            // and neither button changes. A start equal to the end is accepted.
                            if (btndateEnddate.Tag.ToString() != "0" && int.Parse(btndateEnddate.Tag.ToString()) < int.Parse(content))
                            {
                                Alert alert = new Alert(Language.StringByID(SimpleControl.R.MyInternationalizationString.Prompt), Language.StringByID(SimpleControl.R.MyInternationalizationString.monthday), Language.StringByID(SimpleControl.R.MyInternationalizationString.OK));
                                alert.Show();
                            }
                            else
                            {
                                btnStartdate.Text = year + "/" + month + "/" + day;
                                btnStartdate.Tag = content;
                                // With no end date yet, the end takes the same date, so the stored
                                // range is never half empty.
                                if (string.IsNullOrEmpty(btndateEnddate.Text))
                                {
                                    btndateEnddate.Text = year + "/" + month + "/" + day;
                                    btndateEnddate.Tag = content;
                                }

                            }
                            // Each key is removed before being added, so the Add calls below never
                            // meet an existing key. Dropping "week" also discards any weekly
                            // schedule, leaving only the day range.
                            if (Logic.CurrentLogic.date.ContainsKey("type"))
                            {
                                Logic.CurrentLogic.date.Remove("type");
                            }
                            if (Logic.CurrentLogic.date.ContainsKey("week"))
                            {
                                Logic.CurrentLogic.date.Remove("week");
                            }
                            if (Logic.CurrentLogic.date.ContainsKey("date"))
                            {
                                Logic.CurrentLogic.date.Remove("date");
                            }
                            // Runs even after the alert, so the stored range is rewritten from the
                            // buttons' current, unchanged texts.
                            Logic.CurrentLogic.date.Add("type", "day");
                            Logic.CurrentLogic.date.Add("date", btnStartdate.Text + "-" + btndateEnddate.Text);
                            // Kept in step with the stored value, so reopening the panel restores
                            // these same dates.
                            datetext = btnStartdate.Text + "-" + btndateEnddate.Text;
                        };

                    };
                    startdateRowLayout.MouseUpEventHandler += clickStartDate;
                    btnStartdate.MouseUpEventHandler+= clickStartDate;
                    startdateBtn.MouseUpEventHandler+= clickStartDate;
                    startPass.MouseUpEventHandler+= clickStartDate;

                    // Mirror of the start picker for the end date, attached to the end row and all
                    // of its children.
                    EventHandler<MouseEventArgs> Enddatacilck = (sender1, e1) =>
                    {
                        FrameLayout flMainend = new FrameLayout { BackgroundColor = 0 };
                        this.AddChidren(flMainend);
                        flMainend.MouseUpEventHandler += (sender12, e12) =>
                        {
                            flMainend.RemoveFromParent();
                        };
                        DateView dateViewend = new DateView { Y = Application.GetRealHeight(Application.DesignHeight - 320), Height = Application.GetRealHeight(320), BackgroundColor = 0xffffffff };
                        flMainend.AddChidren(dateViewend);
                        Button startend = new Button { Y = Application.GetRealHeight(Application.DesignHeight - 320), Width = Application.GetRealWidth(100), Height = Application.GetRealHeight(100), Text = Language.StringByID(SimpleControl.R.MyInternationalizationString.complete), TextColor = 0xff121212, X = Application.GetRealWidth(540) };
                        flMainend.AddChidren(startend);
                        startend.MouseUpEventHandler += (sender2, e2) =>
                        {
                            flMainend.RemoveFromParent();
                            string year = dateViewend.Year.ToString();
                            string month = dateViewend.Month.ToString();
                            string day = dateViewend.Day.ToString();
                            if (month.Length < 2)
                            {
                                month = "0" + month;
                            }
                            if (day.Length < 2)
                            {
                                day = "0" + day;
                            }
                            string content = year + month + day;
                            // Rejects an end earlier than an already chosen start. An equal date
                            // is accepted, and the same yyyyMMdd comparison is used.
                            if (btnStartdate.Tag.ToString() != "0" && int.Parse(btnStartdate.Tag.ToString()) > int.Parse(content))
                            {
                                Alert alert = new Alert(Language.StringByID(SimpleControl.R.MyInternationalizationString.Prompt), Language.StringByID(SimpleControl.R.MyInternationalizationString.monthday), Language.StringByID(SimpleControl.R.MyInternationalizationString.OK));
                                alert.Show();
                            }
                            else
                            {
                                btndateEnddate.Text = year + "/" + month + "/" + day;
                                btndateEnddate.Tag = content;
                                // With no start date yet, the start takes the same date.
                                if (string.IsNullOrEmpty(btnStartdate.Text))
                                {
                                    btnStartdate.Text = year + "/" + month + "/" + day;
                                    btnStartdate.Tag = content;
                                }

                            }
                            if (Logic.CurrentLogic.date.ContainsKey("type"))
                            {
                                Logic.CurrentLogic.date.Remove("type");
                            }
                            if (Logic.CurrentLogic.date.ContainsKey("week"))
                            {
                                Logic.CurrentLogic.date.Remove("week");
                            }
                            if (Logic.CurrentLogic.date.ContainsKey("date"))
                            {
                                Logic.CurrentLogic.date.Remove("date");
                            }
                            // As in the start picker, type becomes "day" and date becomes
                            // "start-end", whether or not the alert fired.
                            Logic.CurrentLogic.date.Add("type", "day");
                            Logic.CurrentLogic.date.Add("date", btnStartdate.Text + "-" + btndateEnddate.Text);
                            datetext = btnStartdate.Text + "-" + btndateEnddate.Text;
                        };

                    };

                    enddateRowLayout.MouseUpEventHandler += Enddatacilck;
                    enddateBtn.MouseUpEventHandler += Enddatacilck;
                    btndateEnddate.MouseUpEventHandler += Enddatacilck;
                    endPass.MouseUpEventHandler += Enddatacilck;
                }
                else
                {
                    // Closing only collapses the panel; its buttons stay in place until the next
                    // open clears them.
                    dateVerticalScrolViewLayout.Height = 0;
                }
            };
            dateRowLayout.MouseUpEventHandler += clickDate;
            btnerveyday.MouseUpEventHandler += clickDate;
            btndisplaydate.MouseUpEventHandler += clickDate;
            btndatePass.MouseUpEventHandler += clickDate;
            // Restores the saved schedule into the display when the page opens; with no "type"
            // key, both rows stay empty.
            if (Logic.CurrentLogic.date.ContainsKey("type"))
            {
                switch (Logic.CurrentLogic.date["type"]?.ToString())
                {
                    case "week":
                        {
                            IsSelected = true;
                            btndisplay.Text = "";
                            // Serializing and deserializing converts whatever JSON-compatible form
                            // the stored "week" value has into an int array.
                            int[] intArr = JsonConvert.DeserializeObject<int[]>(JsonConvert.SerializeObject(Logic.CurrentLogic.date[ "week"]));
                            // Same index-to-name mapping as the WeekPage callback, with Sunday at
                            // 0 listed first.
                            for (int i = 0; i < 7; i++)
                            {
                                if (Array.IndexOf(intArr, i) != -1)
                                {
                                    if (i == 1)
                                    {
                                        btndisplay.Text += Language.StringByID(SimpleControl.R.MyInternationalizationString.mon) + ",";
                                    }
                                    else if (i == 2)
                                    {
                                        btndisplay.Text += Language.StringByID(SimpleControl.R.MyInternationalizationString.tue) + ",";
                                    }
                                    else if (i == 3)
                                    {
                                        btndisplay.Text += Language.StringByID(SimpleControl.R.MyInternationalizationString.wed) + ",";
                                    }
                                    else if (i == 4)
                                    {
                                        btndisplay.Text += Language.StringByID(SimpleControl.R.MyInternationalizationString.thu) + ",";
                                    }
                                    else if (i == 5)
                                    {
                                        btndisplay.Text += Language.StringByID(SimpleControl.R.MyInternationalizationString.frl) + ",";
                                    }
                                    else if (i == 6)
                                    {
                                        btndisplay.Text += Language.StringByID(SimpleControl.R.MyInternationalizationString.sat) + ",";
                                    }
                                    else if (i == 0)
                                    {
                                        btndisplay.Text += Language.StringByID(SimpleControl.R.MyInternationalizationString.sun) + ",";
                                    }
                                }
                            }
                            btndisplay.Text = btndisplay.Text.TrimEnd(',');
                        }
                        break;
                    case "day":
                        {
                            IsSelected = false;
                            // The stored value has the form "start-end"; the dates use '/' inside,
                            // so '-' only separates the two ends.
                            string monstr1 = Logic.CurrentLogic.date["date"]?.ToString();
                            var dateStr = monstr1.Split('-');
                            // A one-day range shows a single date, and datetext stays empty, so
                            // the reopened panel starts with blank buttons and Tag 0.
                            if (dateStr[0] == dateStr[1])
                            {
                                btndisplaydate.Text = dateStr[0];
                            }
                            else
                            {
                                // A multi-day range is shown whole and copied into datetext, so
                                // the panel refills both buttons and their Tags when opened.
                                btndisplaydate.Text = monstr1;
                                datetext = monstr1;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
