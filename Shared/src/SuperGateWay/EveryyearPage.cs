/*
 * Builds a screen for picking a yearly repeat range: a title bar with a back button, a "repeat"
 * header row, and a scrolling body with a date row that expands into start-date and end-date rows.
 * Show lays out every control, then reads any saved every_year range from CurrentLogic.date and
 * shows it as MM/DD in the date row. The parsed start and end strings live in locals shared with
 * the date row's tap handler, which copies them into the start and end buttons when the panel is
 * first opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static SuperGateWay.Logic;
using Shared.SimpleControl.R;
using Shared;
using Shared.SimpleControl;
namespace SuperGateWay
{
    public class EveryyearPage : FrameLayout
    {
        /// <summary>
        /// Assigned only on the first opening of the date panel, so they stay null until then;
        /// later openings reuse the same instances.
        /// </summary>
        Button btnStartdate;
        Button btndateEnddate;
        /// <summary>
        /// Every call adds a new set of controls to this layout, so it is meant to run once per
        /// page instance.
        /// </summary>
        public void Show(GateWay superGateWay)
        {
            // A 30-unit strip in the bar's colour fills the top, so the title bar below starts at
            // Y = 30.
            AddChidren(new Button() { Height = Application.GetRealHeight(30), BackgroundColor = 0xff1f1f1f });
            FrameLayout _horizontalScrolViewLayout1 = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(30),
                BackgroundColor = 0xff1f1f1f
            };
            AddChidren(_horizontalScrolViewLayout1);
            Button centerbutton = new Button() { TextID = MyInternationalizationString.cycle, TextSize = 17 };
            _horizontalScrolViewLayout1.AddChidren(centerbutton);

            Button logo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "Logo/Logo.png"
            };
            _horizontalScrolViewLayout1.AddChidren(logo);
            Button BackButton = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            _horizontalScrolViewLayout1.AddChidren(BackButton);
            // Removing the page from its parent is all going back does; nothing is saved here.
            BackButton.MouseDownEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
            };
            RowLayout relayout = new RowLayout()
            {
                Height = Application.GetRealHeight(100),
                BackgroundColor = (0xff0f0f0f),
                Y = Application.GetRealHeight(130)
            };
            AddChidren(relayout);
            relayout.AddChidren(new Button() { X = Application.GetRealWidth(40), TextID = MyInternationalizationString.repeat, TextSize = 17, TextAlignment = TextAlignment.Left });
            VerticalScrolViewLayout verticalScrolViewLayouttv = new VerticalScrolViewLayout();
            // The body starts at the bottom of the repeat row (30 + 100 + 100 = 230 design units)
            // and its height, DesignHeight - 230, fills the rest of the screen.
            verticalScrolViewLayouttv.Y = relayout.Bottom;
            verticalScrolViewLayouttv.Height = Application.GetRealHeight(Application.DesignHeight - 130 - 100);
            verticalScrolViewLayouttv.BackgroundColor = 0xff2f2f2f;
            AddChidren(verticalScrolViewLayouttv);

            RowLayout dateRowLayout = new RowLayout()
            {
                Height = Application.GetRealHeight(100)
            };
            verticalScrolViewLayouttv.AddChidren(dateRowLayout);
            // Height 0 keeps this panel collapsed until the date row is tapped.
            VerticalScrolViewLayout dateVerticalScrolViewLayout = new Shared.VerticalScrolViewLayout()
            {
                Height = 0,
                BackgroundColor = (0xff121212),
            };
            verticalScrolViewLayouttv.AddChidren(dateVerticalScrolViewLayout);

            Button dateButton = new Button() { Width = Application.GetRealWidth(200), X = Application.GetRealHeight(40), TextAlignment = Shared.TextAlignment.Left, TextID = MyInternationalizationString.date, TextSize = 16 };
            dateRowLayout.AddChidren(dateButton);
            Button btndisplaydate = new Button()
            {
                TextAlignment = Shared.TextAlignment.Left,
                X = Application.GetRealWidth(150),
                Width = Application.GetRealWidth(300),
                Gravity = Shared.Gravity.CenterVertical,
            };
            dateRowLayout.AddChidren(btndisplaydate);
            Button dateNextbtn = new Button()
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                SelectedImagePath = "MusicIcon/NextSelecte.png",
                X = Application.GetRealWidth(550)
            };
            dateRowLayout.AddChidren(dateNextbtn);
            // Shared with the datemouse closure: they stay empty when nothing is saved, and the
            // every_year parsing at the end of Show fills them as MM/DD.
            string startvalue = "";
            string endvalue = "";
            // One entry per month of the current year: the key is the month number plus the
            // localized "month" word, the value is "1 day" up to the last day. DaysInMonth sets
            // that count, so February gives 28 or 29 entries depending on the year.
            var dayString = new List<KeyValuePair<string, string[]>>();
            for (int i = 1; i <= 12; i++)
            {
                int days = DateTime.DaysInMonth(DateTime.Now.Year, i);
                var dayNames = new List<string>();
                for (int j = 1; j <= days; j++)
                {
                    dayNames.Add(j + " " + Language.StringByID(MyInternationalizationString.day));
                }
                dayString.Add(new KeyValuePair<string, string[]>(i + " " + Language.StringByID(MyInternationalizationString.month), dayNames.ToArray()));
            }

            // Each tap toggles the panel. Opening gives it two rows' height and, the first time,
            // adds the start and end rows. Closing only sets the height back to 0.
            bool dateRowsAdded = false;
            // btndisplaydate.IsSelected doubles as the open or closed flag, so whichever of the
            // four registered controls is tapped, the state flips the same way.
            EventHandler<MouseEventArgs> datemouse = (sender, e) =>
            {
                dateRowLayout.BackgroundColor = (0xfffe5e00);
                btndisplaydate.IsSelected = !btndisplaydate.IsSelected;
                if (btndisplaydate.IsSelected)
                {
                    // 200 units is room for the two 100-unit rows added below.
                    dateVerticalScrolViewLayout.Height = Application.GetRealWidth(200);
                    if (dateRowsAdded)
                    {
                        return;
                    }
                    dateRowsAdded = true;
                    var rowLayout0 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    dateVerticalScrolViewLayout.AddChidren(rowLayout0);

                    var startdate = new Button()
                    {
                        X = Application.GetRealWidth(40),
                        TextAlignment = TextAlignment.Left,
                        Gravity = Gravity.CenterVertical,
                        Width = Application.GetRealWidth(210),
                        TextID = MyInternationalizationString.startdate
                    };
                    rowLayout0.AddChidren(startdate);
                    btnStartdate = new Button()
                    {
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(100),
                        X = Application.GetRealWidth(250),
                        Gravity = Gravity.CenterVertical,
                        Tag = 0,
                        TextAlignment = TextAlignment.Left,
                    };
                    rowLayout0.AddChidren(btnStartdate);
                    var dayNextbtn0 = new Button()
                    {
                        Width = Application.GetRealWidth(87),
                        Height = Application.GetRealHeight(100),
                        UnSelectedImagePath = "MusicIcon/Next.png",
                        SelectedImagePath = "MusicIcon/NextSelecte.png",
                        X = Application.GetRealWidth(550)
                    };
                    rowLayout0.AddChidren(dayNextbtn0);



                    var rowLayout1 = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    dateVerticalScrolViewLayout.AddChidren(rowLayout1);
                    var enddate = new Button()
                    {
                        X = Application.GetRealWidth(40),
                        TextAlignment = TextAlignment.Left,
                        Gravity = Gravity.CenterVertical,
                        TextID = MyInternationalizationString.enddate,
                        Width = Application.GetRealWidth(210)
                    };
                    rowLayout1.AddChidren(enddate);
                    btndateEnddate = new Button()
                    {
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(100),
                        X = Application.GetRealWidth(250),
                        Gravity = Gravity.CenterVertical,
                        Tag = 0,
                        TextAlignment = TextAlignment.Left,
                    };
                    rowLayout1.AddChidren(btndateEnddate);
                    var enddateNextbtn = new Button()
                    {
                        Width = Application.GetRealWidth(87),
                        Height = Application.GetRealHeight(100),
                        UnSelectedImagePath = "MusicIcon/Next.png",
                        SelectedImagePath = "MusicIcon/NextSelecte.png",
                        X = Application.GetRealWidth(550)
                    };
                    rowLayout1.AddChidren(enddateNextbtn);
                    // Both values must be set before either is copied. The Tag changes from the
                    // int 0 to the value without slashes, e.g. "03/05" becomes "0305".
                    if (startvalue != "" && endvalue != "")
                    {
                        btnStartdate.Text = startvalue;
                        btndateEnddate.Text = endvalue;
                        btnStartdate.Tag = (startvalue).Replace("/", "");
                        btndateEnddate.Tag = (endvalue).Replace("/", "");
                    }
                    var year1 = DateTime.Now.ToString("yyyy");
                    EventHandler<MouseEventArgs> tiemtapp = (sender33, e33) =>
                    {
                        return;
                    };
                    rowLayout0.MouseUpEventHandler += tiemtapp;
                    btnStartdate.MouseUpEventHandler += tiemtapp;
                    startdate.MouseUpEventHandler += tiemtapp;
                    dayNextbtn0.MouseUpEventHandler += tiemtapp;
                    EventHandler<MouseEventArgs> tiemtapp1 = (sender1, e1) =>
                    {
                        return;
                    };
                    rowLayout1.MouseUpEventHandler += tiemtapp1;
                    enddate.MouseUpEventHandler += tiemtapp1;
                    btndateEnddate.MouseUpEventHandler += tiemtapp1;
                    enddateNextbtn.MouseUpEventHandler += tiemtapp1;
                }
                else
                {
                    dateVerticalScrolViewLayout.Height = 0;
                }
            };
            // The handler goes on the row and on each of its children, so a tap anywhere on the
            // date row toggles the panel.
            dateRowLayout.MouseUpEventHandler += datemouse;
            dateButton.MouseUpEventHandler += datemouse;
            btndisplaydate.MouseUpEventHandler += datemouse;
            dateNextbtn.MouseUpEventHandler += datemouse;
            // Only "every_year" is handled; any other type leaves btndisplaydate blank and
            // startvalue and endvalue empty.
            if (CurrentLogic.date.ContainsKey("type"))
            {
                switch (CurrentLogic.date["type"]?.ToString())
                {
                    case "every_year":
                        // Expected form is year/month/day-year/month/day. In each half split on
                        // '/', index 1 is the month and index 2 the day. A string without '-', or
                        // a half with fewer than three '/' parts, throws IndexOutOfRangeException.
                        var str = CurrentLogic.date["date"]?.ToString();
                        if (!string.IsNullOrEmpty(str))
                        {
                            var enddatestr = str.Split('-');
                            var startMonth = str.Split('-')[0].Split('/')[1];
                            var startDay = str.Split('-')[0].Split('/')[2];
                            // Single digits get a leading zero, so month "3" becomes "03"; longer
                            // values are kept as they are.
                            if (startMonth.Length < 2)
                            {
                                startMonth = "0" + startMonth;
                            }
                            if (startDay.Length < 2)
                            {
                                startDay = "0" + startDay;
                            }
                            var endMonth = str.Split('-')[1].Split('/')[1];
                            var endDay = str.Split('-')[1].Split('/')[2];
                            if (endMonth.Length < 2)
                            {
                                endMonth = "0" + endMonth;
                            }
                            if (endDay.Length < 2)
                            {
                                endDay = "0" + endDay;
                            }
                            // These run after datemouse was created, but the closure reads the
                            // variables when tapped, so the first opening of the panel sees the
                            // parsed values.
                            startvalue = startMonth + "/" + startDay;
                            endvalue = endMonth + "/" + endDay;
                            // The whole halves are compared, years included. If they are equal,
                            // only one date shows, e.g. "03/05"; otherwise the range shows as
                            // "03/05-12/31".
                            if (enddatestr[0] == enddatestr[1])
                            {
                                btndisplaydate.Text = startMonth + "/" + startDay;
                            }
                            else
                            {
                                btndisplaydate.Text = startMonth + "/" + startDay + "-" + endMonth + "/" + endDay;
                            }
                        }
                        break;
                }
            }
        }
    }
}
