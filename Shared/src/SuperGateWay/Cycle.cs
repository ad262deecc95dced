/*
 * Builds a full-screen page for choosing how often a logic rule repeats, reading and writing the
 * "type", "week" and "date" entries of Logic.CurrentLogic.date. Show lays out a header with a back
 * button, a list of six localized repeat options and a complete button, and highlights the row
 * that matches the stored schedule. Everyday, working days and weekend are written straight into
 * the dictionary by selectedMode. Monthly, every year and custom instead open separate pages on
 * MainPage.MainFrameLayout. Both back and complete remove this page and then run the callback
 * given to the constructor, if there is one.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Shared;
using Shared.SimpleControl;
using R = Shared.SimpleControl.R;

namespace SuperGateWay
{
    public class Cycle : FrameLayout
    {
        /// <summary>
        /// Callback run after the page removes itself through back or complete; it stays null with
        /// the parameterless constructor, so both handlers check it before invoking.
        /// </summary>
        private Action action;
        /// <summary>
        /// Background button of the currently highlighted row. It starts as a detached placeholder
        /// so the first deselect always has a non-null target.
        /// </summary>
        private Button beforeClickButton = new Button();

        /// <summary>
        /// Leaves Tag unset, unlike the parameterless constructor.
        /// </summary>
        public Cycle(Action action) {
            this.action = action;
        }

        /// <summary>
        /// Leaves action null, so back and complete only remove the page.
        /// </summary>
        public Cycle() {
            Tag = "Logic";
        }

        /// <summary>
        /// Rows are stacked at fixed design offsets: a 30-unit strip, a 100-unit header, a 100-unit
        /// repeat label, the scrolling list, then an 80-unit complete button.
        /// </summary>
        public void Show(GateWay superGateWay)
        {
            var bottomButton = new Button() { Height = Application.GetRealHeight(30), BackgroundColor = 0xFF1F1F1F };
            AddChidren(bottomButton);

            var header = new FrameLayout() { Height = Application.GetRealHeight(100), Y = Application.GetRealHeight(30), BackgroundColor = 0xFF1F1F1F };
            AddChidren(header);
            var leftTitle = new Button() { TextID = R.MyInternationalizationString.cycle, TextSize = 17 };
            header.AddChidren(leftTitle);

            var logo = new Button() { Width = Application.GetRealWidth(154), Height = Application.GetRealHeight(90), X = Application.GetRealWidth(486), Gravity = Gravity.Center, UnSelectedImagePath = "Logo/Logo.png" };
            header.AddChidren(logo);

            var back = new Button() { Width = Application.GetRealWidth(82), Height = Application.GetRealHeight(89), X = Application.GetRealWidth(10), Gravity = Gravity.Center, UnSelectedImagePath = "MusicIcon/HomepageBack.png" };
            header.AddChidren(back);
            back.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
            {
                RemoveFromParent();
                if (action != null)
                {
                    action.Invoke();
                }
            };

            var everydayCell = new RowLayout() { Height = Application.GetRealHeight(100), BackgroundColor = 0xFF0F0F0F, Y = Application.GetRealHeight(130) };
            AddChidren(everydayCell);
            everydayCell.AddChidren(new Button() { X = Application.GetRealWidth(40), TextID = R.MyInternationalizationString.repeat, TextSize = 17, TextAlignment = TextAlignment.CenterVertical });

            var verticalScrolViewLayout = new VerticalScrolViewLayout();
            verticalScrolViewLayout.Y = everydayCell.Bottom;
            // Design height minus 130 (strip plus header), 100 (repeat label) and 80 (complete
            // button), so the complete button placed at the list's Bottom fills the last 80 units.
            verticalScrolViewLayout.Height = Application.GetRealHeight(Application.DesignHeight - 130 - 100 - 80);
            verticalScrolViewLayout.BackgroundColor = 0xFF2F2F2F;
            AddChidren(verticalScrolViewLayout);

            // Stays empty unless the stored schedule is every day, working days or weekend; an
            // empty string matches no row label, so then no row is highlighted.
            var nowSelected = "";
            if (Logic.CurrentLogic.date.ContainsKey("type"))
            {
                // A null stored value gives a null type, which matches no case and leaves nothing
                // selected.
                var type = Logic.CurrentLogic.date["type"]?.ToString();
                switch (type)
                {
                    case "week":
                        {
                            // Serializing and re-reading turns whatever is stored, such as the
                            // object[] written by selectedMode or a parsed JSON array, into int[];
                            // the type check below fails only when the result is null.
                            var arr = JsonConvert.DeserializeObject<int[]>(JsonConvert.SerializeObject(Logic.CurrentLogic.date["week"]));
                            if (arr is int[])
                            {
                                var sunday = Array.IndexOf(arr, 0);
                                var monday = Array.IndexOf(arr, 1);
                                var tuesday = Array.IndexOf(arr, 2);
                                var wednesday = Array.IndexOf(arr, 3);
                                var thursday = Array.IndexOf(arr, 4);
                                var friday = Array.IndexOf(arr, 5);
                                var saturday = Array.IndexOf(arr, 6);

                                // Working days needs exactly five entries covering 1 to 5, for
                                // example [1,2,3,4,5]; [1,2,3,4,6] fails because 5 is missing.
                                // Weekend needs exactly the two entries 0 and 6.
                                if (arr.Length == 5 && monday != -1 && tuesday != -1 && wednesday != -1 && thursday != -1 && friday != -1)
                                {
                                    nowSelected = Language.StringByID(R.MyInternationalizationString.workingday);
                                    break;
                                }
                                else if (arr.Length == 2 && sunday != -1 && saturday != -1)
                                {
                                    nowSelected = Language.StringByID(R.MyInternationalizationString.weekend);
                                    break;
                                }
                                else
                                {
                                    // Any other weekday set, such as [1,3], opens the custom page
                                    // at once on top of this one, while Show goes on building the
                                    // list underneath.
                                    var datecycle = new Datecycle();
                                    MainPage.MainFrameLayout.AddChidren(datecycle);
                                    datecycle.Show(superGateWay);
                                    break;
                                }
                            }
                            break;
                        }
                    // A "day" schedule also opens the custom page. Monthly and yearly schedules
                    // open their own pages, and in all three cases no row here is highlighted.
                    case "day":
                        {
                            var datecycle = new Datecycle();
                            MainPage.MainFrameLayout.AddChidren(datecycle);
                            datecycle.Show(superGateWay);
                            break;
                        }
                    case "every_day":
                        {
                            nowSelected = Language.StringByID(R.MyInternationalizationString.everyday);
                            break;
                        }
                    case "every_month":
                        {
                            var everymonthPage = new EverymonthPage();
                            MainPage.MainFrameLayout.AddChidren(everymonthPage);
                            everymonthPage.Show(superGateWay);
                            break;
                        }
                    case "every_year":
                        {
                            var everyyearPage = new EveryyearPage();
                            MainPage.MainFrameLayout.AddChidren(everyyearPage);
                            everyyearPage.Show(superGateWay);
                            break;
                        }
                }
            }

            var list = new List<string>();
            // Rows are identified later only by comparing label text with these localized strings,
            // so the handler and selectedMode depend on the six strings being distinct.
            list.AddRange(new string[] { Language.StringByID(R.MyInternationalizationString.everyday), Language.StringByID(R.MyInternationalizationString.workingday), Language.StringByID(R.MyInternationalizationString.weekend), Language.StringByID(R.MyInternationalizationString.monthly), Language.StringByID(R.MyInternationalizationString.everyyear), Language.StringByID(R.MyInternationalizationString.custom1) });
            foreach (var name in list)
            {
                var row = new RowLayout() { Height = Application.GetRealHeight(100) };
                verticalScrolViewLayout.AddChidren(row);
                var btn = new Button() { Height = Application.GetRealHeight(100), Width = LayoutParams.MatchParent, SelectedBackgroundColor = 0xFFFE5E00 };
                row.AddChidren(btn);

                var btnName = new Button() { Gravity = Gravity.Center, Text = name, Width = Application.GetRealWidth(200), Height = Application.GetRealHeight(100), X = Application.GetRealWidth(30), TextSize = 16, TextAlignment = TextAlignment.CenterVertical };
                row.AddChidren(btnName);
                var btnnext = new Button()
                {
                    Width = Application.GetRealWidth(87),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "MusicIcon/Next.png",
                    SelectedImagePath = "MusicIcon/NextSelecte.png",
                    X = Application.GetRealWidth(550)
                };
                // Only the three options that lead to another page get the arrow icon.
                if (name == Language.StringByID(R.MyInternationalizationString.monthly) || name == Language.StringByID(R.MyInternationalizationString.everyyear) || name == Language.StringByID(R.MyInternationalizationString.custom1)) {
                    row.AddChidren(btnnext);
                }
                // Highlights the row that matches the stored schedule; at most one row can match
                // because nowSelected is a single label.
                if (nowSelected == name)
                {
                    beforeClickButton.IsSelected = false;
                    beforeClickButton = btn;
                    btn.IsSelected = true;
                }

                // One handler is shared by the row, its background, label and arrow, so tapping
                // anywhere in the row has the same effect.
                EventHandler<MouseEventArgs> rowMouseUpEventHandler = (object sender, MouseEventArgs e) =>
                {
                    if (btnName.Text == Language.StringByID(R.MyInternationalizationString.custom1))
                    {
                        var datecycle = new Datecycle();
                        MainPage.MainFrameLayout.AddChidren(datecycle);
                        datecycle.Show(superGateWay);
                    }
                    else if (btnName.Text == Language.StringByID(R.MyInternationalizationString.monthly)) {
                        var everymonthPage = new EverymonthPage();
                        MainPage.MainFrameLayout.AddChidren(everymonthPage);
                        everymonthPage.Show(superGateWay);
                    }
                    else if (btnName.Text == Language.StringByID(R.MyInternationalizationString.everyyear)) {
                        var everyyearPage = new EveryyearPage();
                        MainPage.MainFrameLayout.AddChidren(everyyearPage);
                        everyyearPage.Show(superGateWay);
                    }
                    else
                    {
                        // Only the three directly stored options move the highlight and rewrite
                        // the data. The page-opening options leave both alone for the opened page
                        // to handle.
                        beforeClickButton.IsSelected = false;
                        beforeClickButton = btn;
                        btn.IsSelected = true;
                        selectedMode(btnName.Text);

                    }
                };
                row.MouseUpEventHandler += rowMouseUpEventHandler;
                btn.MouseUpEventHandler += rowMouseUpEventHandler;
                btnName.MouseUpEventHandler += rowMouseUpEventHandler;
                btnnext.MouseUpEventHandler += rowMouseUpEventHandler;
            }

            // Complete writes nothing itself, because each direct choice has already been stored
            // in Logic.CurrentLogic.date when its row was tapped.
            var next = new Button() { Y = verticalScrolViewLayout.Bottom, Height = Application.GetRealHeight(80), TextID = R.MyInternationalizationString.complete, BackgroundColor = 0xFF1F1F1F, TextSize = 16 };
            AddChidren(next);
            next.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                RemoveFromParent();
                action?.Invoke();
            };

        }

        /// <summary>
        /// The type, date and week keys are removed first so the Add calls below never meet an
        /// existing key and no entry from a previous mode survives. Text that matches none of the
        /// three options would leave all three keys removed; the row handler only passes the
        /// everyday, working day or weekend labels.
        /// </summary>
        private void selectedMode(string text)
        {
            if (Logic.CurrentLogic.date.ContainsKey("type"))
                Logic.CurrentLogic.date.Remove("type");
            if (Logic.CurrentLogic.date.ContainsKey("date"))
                Logic.CurrentLogic.date.Remove("date");
            if (Logic.CurrentLogic.date.ContainsKey("week"))
                Logic.CurrentLogic.date.Remove("week");

            if (text == Language.StringByID(R.MyInternationalizationString.everyday))
            {
                // Every day needs no week list.
                Logic.CurrentLogic.date.Add("type", "every_day");
            }
            else if (text == Language.StringByID(R.MyInternationalizationString.workingday))
            {
                // Stores 1 to 5, the numbering the reader in Show treats as Monday to Friday, so
                // reopening the page highlights working days again.
                Logic.CurrentLogic.date.Add("type", "week");
                Logic.CurrentLogic.date.Add("week", new object[] { 1, 2, 3, 4, 5 });
            }
            else if (text == Language.StringByID(R.MyInternationalizationString.weekend))
            {
                // Stores 0 and 6, matching the two-entry weekend check in Show.
                Logic.CurrentLogic.date.Add("type", "week");
                Logic.CurrentLogic.date.Add("week", new object[] { 0, 6 });
            }

        }
    }
}
