/*
 * Builds the monthly-repeat page of a logic's schedule. The page has a title bar with a logo and a
 * back button, a "repeat" header, and a date row that expands into start-day and end-day rows.
 * Show reads Logic.CurrentLogic.date, and when its type is "every_month" it shows the saved day
 * range in the date row and keeps the two days in local variables. Tapping the date row toggles
 * the expansion. Each time the expansion opens, its two rows are rebuilt and filled from those
 * saved days. The start and end buttons are stored in fields, which are replaced on every
 * expansion.
 */
using System;
using Shared;
using Shared.SimpleControl;
using R = Shared.SimpleControl.R;

namespace SuperGateWay
{
    public class EverymonthPage : FrameLayout
    {
        /// <summary>
        /// These fields point at the start-day and end-day buttons of the most recent expansion.
        /// They stay null until the date row is first opened.
        /// </summary>
        private Button btnStartdate;
        private Button btndateEnddate;
        public void Show(GateWay superGateWay)
        {


            AddChidren(new Button
            {
                Height = Application.GetRealHeight(30),
                BackgroundColor = 0xFF1F1F1F,
            });

            var title = new FrameLayout
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(30),
                BackgroundColor = 0xFF1F1F1F,
            };
            AddChidren(title);//标题

            var btnTitle = new Button
            {
                TextID=R.MyInternationalizationString.cycle,
                TextSize = 17,
            };
            title.AddChidren(btnTitle);

            var btnLogo = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "Logo/Logo.png",
            };
            title.AddChidren(btnLogo);

            var btnBck = new Button
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            title.AddChidren(btnBck);
            btnBck.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };
            // The header row is placed at 130 units, directly under the 30-unit spacer and the
            // 100-unit title bar.
            var topRowLayout = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                BackgroundColor = 0xFF0F0F0F,
                Y = Application.GetRealHeight(130),
            };
            AddChidren(topRowLayout);
            var topBtnTitle = new Button
            {
                X=Application.GetRealWidth(40),
                TextID=R.MyInternationalizationString.repeat,
                TextSize = 17,
                TextAlignment = TextAlignment.CenterVertical,
            };
            topRowLayout.AddChidren(topBtnTitle);
            // A height of DesignHeight - 230 fills the rest of the canvas below the header row.
            var verticalScrolViewLayout = new VerticalScrolViewLayout
            {
                Y = topRowLayout.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 130 - 100),
                BackgroundColor = 0xFF2F2F2F,
            };
            AddChidren(verticalScrolViewLayout);
            var dateRowLayout = new RowLayout
            {
                Height = Application.GetRealHeight(100),
            };

            verticalScrolViewLayout.AddChidren(dateRowLayout);
            // The expansion area starts collapsed at height 0. The date row's handler gives it a
            // height when opening and sets it back to 0 when closing, so it takes no space while
            // closed.
            VerticalScrolViewLayout dateVerticalScrolViewLayout = new VerticalScrolViewLayout
            {
                Height = 0,
                BackgroundColor = 0xFF121212,
            };
            verticalScrolViewLayout.AddChidren(dateVerticalScrolViewLayout);
            var btnDate = new Button
            {
                Width = Application.GetRealWidth(200),
                X = Application.GetRealHeight(40),
                TextAlignment = TextAlignment.CenterVertical,
                TextID=R.MyInternationalizationString.date,
                TextSize = 16,
            };
            dateRowLayout.AddChidren(btnDate);

            var btndisplaydate = new Button
            {
                TextAlignment = TextAlignment.CenterVertical,
                X = Application.GetRealWidth(150),
                Width = Application.GetRealWidth(300),
                Gravity = Gravity.CenterVertical,
            };
            dateRowLayout.AddChidren(btndisplaydate);
            var btnArrow = new Button
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                SelectedImagePath = "MusicIcon/NextSelecte.png",
                X = Application.GetRealWidth(550),

            };
            dateRowLayout.AddChidren(btnArrow);

            // These saved days are assigned further down, from Logic.CurrentLogic.date, after the
            // handler below has been created. The handler reads them only when it runs, so it sees
            // the assigned values.
            string startvalue = "";//记录开始时间
            string endvalue = "";//记录结束时间


            // Each open clears dateVerticalScrolViewLayout and adds two new rows, and closing only
            // sets the height to 0.
            EventHandler<MouseEventArgs> btnMouseUpEventHandler = (sender, e) =>
              {

                  // The row takes the highlight colour on every tap, whether opening or closing,
                  // and nothing here resets that colour.
                  dateRowLayout.BackgroundColor = 0xFFFE5E00;
                  // btndisplaydate.IsSelected doubles as the open or closed flag of the expansion.
                  btndisplaydate.IsSelected = !btndisplaydate.IsSelected;
                  if (btndisplaydate.IsSelected)
                  {
                      dateVerticalScrolViewLayout.Height = Application.GetRealWidth(200);
                      dateVerticalScrolViewLayout.RemoveAll();

                      RowLayout rowLayout1 = new RowLayout
                      {
                          Height = Application.GetRealHeight(100),
                      };
                      dateVerticalScrolViewLayout.AddChidren(rowLayout1);
                      var startDateLabel = new Button
                      {
                          X = Application.GetRealWidth(40),
                          TextAlignment = TextAlignment.CenterVertical,
                          Gravity = Gravity.CenterVertical,
                          Width = Application.GetRealWidth(210),
                          TextID=R.MyInternationalizationString.startdate,
                      };
                      rowLayout1.AddChidren(startDateLabel);
                      // Tag starts as the int 0. It is replaced by the saved day string only when
                      // both saved days exist.
                      this.btnStartdate = new Button
                      {
                          Width = Application.GetRealWidth(200),
                          Height = Application.GetRealHeight(100),
                          X = Application.GetRealWidth(250),
                          Gravity = Gravity.CenterVertical,
                          Tag = 0,
                          TextAlignment = TextAlignment.CenterVertical,
                      };
                      rowLayout1.AddChidren(btnStartdate);

                      var btnEnd = new Button
                      {
                          Width = Application.GetRealWidth(87),
                          Height = Application.GetRealHeight(100),
                          UnSelectedImagePath = "MusicIcon/Next.png",
                          SelectedImagePath = "MusicIcon/NextSelecte.png",
                          X = Application.GetRealWidth(550),

                      };
                      rowLayout1.AddChidren(btnEnd);

                      RowLayout rowLayout2 = new RowLayout
                      {
                          Height = Application.GetRealHeight(100),
                      };
                      dateVerticalScrolViewLayout.AddChidren(rowLayout2);
                      var endDateLabel = new Button
                      {
                          X = Application.GetRealWidth(40),
                          TextAlignment = TextAlignment.CenterVertical,
                          Gravity = Gravity.CenterVertical,
                          TextID=R.MyInternationalizationString.enddate,
                          Width = Application.GetRealWidth(210),
                      };
                      rowLayout2.AddChidren(endDateLabel);
                      this.btndateEnddate = new Button
                      {
                          Width = Application.GetRealWidth(200),
                          Height = Application.GetRealHeight(100),
                          X = Application.GetRealWidth(250),
                          Gravity = Gravity.CenterVertical,
                          Tag = 0,
                          TextAlignment = TextAlignment.CenterVertical,
                      };
                      rowLayout2.AddChidren(btndateEnddate);
                      var startBtnEnd = new Button
                      {
                          Width = Application.GetRealWidth(87),
                          Height = Application.GetRealHeight(100),
                          UnSelectedImagePath = "MusicIcon/Next.png",
                          SelectedImagePath = "MusicIcon/NextSelecte.png",
                          X = Application.GetRealWidth(550),

                      };
                      rowLayout2.AddChidren(startBtnEnd);

                      //回显
                      if (startvalue != "" && endvalue != "")
                      {

                          btnStartdate.Text = Language.StringByID(R.MyInternationalizationString.monthly) + startvalue + Language.StringByID(R.MyInternationalizationString.day);
                          btndateEnddate.Text = Language.StringByID(R.MyInternationalizationString.monthly) + endvalue + Language.StringByID(R.MyInternationalizationString.day);
                          btnStartdate.Tag = startvalue;
                          btndateEnddate.Tag = endvalue;
                      }
                      string nowyear = DateTime.Now.ToString("yyyy");
                      string nofmonth = DateTime.Now.ToString("MM");
                      EventHandler<MouseEventArgs> eventHandler1 =
                          (sender33, e33) =>
                          {
                          };

                      rowLayout1.MouseUpEventHandler += eventHandler1;
                      btnStartdate.MouseUpEventHandler += eventHandler1;
                      startDateLabel.MouseUpEventHandler += eventHandler1;
                      btnEnd.MouseUpEventHandler += eventHandler1;

                      EventHandler<MouseEventArgs> eventHandler =
                          (sender1, e1) =>
                          {
                          };

                      rowLayout2.MouseUpEventHandler += eventHandler;
                      endDateLabel.MouseUpEventHandler += eventHandler;
                      btndateEnddate.MouseUpEventHandler += eventHandler;
                      startBtnEnd.MouseUpEventHandler += eventHandler;

                  }
                  else
                  {
                      dateVerticalScrolViewLayout.Height = 0;
                  }

              };
            dateRowLayout.MouseUpEventHandler += btnMouseUpEventHandler;
            btnDate.MouseUpEventHandler += btnMouseUpEventHandler;
            btndisplaydate.MouseUpEventHandler += btnMouseUpEventHandler;
            btnArrow.MouseUpEventHandler += btnMouseUpEventHandler;



            // If date has no "type" key, or its type is not "every_month", the date row stays
            // blank and startvalue and endvalue stay empty.
            if (Logic.CurrentLogic.date.ContainsKey("type"))
            {
                if (Logic.CurrentLogic.date["type"]?.ToString() == "every_month")
                {
                    string Date = Logic.CurrentLogic.date["date"]?.ToString();
                    if (!string.IsNullOrEmpty(Date))
                    {
                        // This expects "date" as two halves joined by '-', each with at least
                        // three '/'-separated parts, the third part being the day. For a value
                        // shaped a/b/5-a/b/20, start is "5" and end is "20". A value missing those
                        // parts raises IndexOutOfRangeException here.
                        var dates = Date.Split('-');
                        string start = Date.Split('-')[0].Split('/')[2];
                        string end = Date.Split('-')[1].Split('/')[2];
                        startvalue = start;
                        endvalue = end;
                        // This compares the whole halves, not just the days. Equal halves show a
                        // single day; otherwise the row shows "start-end", with the monthly and
                        // day words around each number. For a/b/5-a/b/5, the row shows one day.
                        if (dates[0] == dates[1])
                        {

                            btndisplaydate.Text = Language.StringByID(R.MyInternationalizationString.monthly)+start+Language.StringByID(R.MyInternationalizationString.day);
                        }
                        else
                        {
                            btndisplaydate.Text = Language.StringByID(R.MyInternationalizationString.monthly) + start+ Language.StringByID(R.MyInternationalizationString.day) + "-" + Language.StringByID(R.MyInternationalizationString.monthly) + end + Language.StringByID(R.MyInternationalizationString.day);
                        }
                    }


                }

            }



        }
        /// <summary>
        /// The constructor builds nothing. All controls are created in Show.
        /// </summary>
        public EverymonthPage()
        {

        }
    }
}
