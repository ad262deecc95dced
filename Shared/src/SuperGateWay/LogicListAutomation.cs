/*
 * Lists the gateway's saved logics so one can be picked, then opens SelectedLogicStatus for it.
 * Tapping a row highlights it, and the picked logic is held in a local shared by all row handlers
 * and the complete button. Complete shows a prompt if nothing is picked. Only the logics already
 * in gateWay.Logics are shown, because this page has no reload.
 */
using System;
using Shared;
using Shared.SimpleControl;
using R = Shared.SimpleControl.R;

namespace SuperGateWay
{
    public class LogicListAutomation : FrameLayout
    {
        /// <summary>
        /// Last highlighted row button. It starts as a detached placeholder so the first tap has
        /// something to deselect.
        /// </summary>
        private Button beforeClickButton = new Button();

        public LogicListAutomation()
        {
            Tag = "Logic";
        }

        public void Show(GateWay gateWay )
        {
            BackgroundColor = 0xFF1F1F1F;

            #region add title
            AddChidren(new Button() { Height = Application.GetRealHeight(30) });
            FrameLayout frameLayout = new FrameLayout() { Height = Application.GetRealHeight(100), Y = Application.GetRealHeight(30) };
            AddChidren(frameLayout);
            Button title = new Button()
            {
                TextID = R.MyInternationalizationString.automation,
                TextSize = 17
            };

            frameLayout.AddChidren(title);

            Button backbottn = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterY,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };

            frameLayout.AddChidren(backbottn);

            backbottn.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };
            #endregion

            #region  select devive title

            FrameLayout headerLayout = new FrameLayout()
            {
                Y = frameLayout.Bottom,
                Height = Application.GetRealHeight(100),
                BackgroundColor = 0xFF0F0F0F
            };

            AddChidren(headerLayout);

            Button selectTitle = new Button()
            {
                Width = Application.GetRealWidth(400),
                TextID = R.MyInternationalizationString.selectsavedautomation,
                TextSize = 16,
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(40)
            };

            headerLayout.AddChidren(selectTitle);

            #endregion





            #region  device all kind
            VerticalScrolViewLayout devicelist = new VerticalScrolViewLayout();
            devicelist.Y = headerLayout.Bottom;
            // Leaves room for the 130 units above the header, the 100-unit header and the 80-unit
            // complete button placed below the list.
            devicelist.Height = Application.GetRealHeight(Application.DesignHeight - 130 - 100 - 80);
            devicelist.BackgroundColor = 0xFF2F2F2F;
            AddChidren(devicelist);

            // Shared by every row's handler and the complete handler. It holds the last tapped
            // logic and stays null until a row is tapped.
            Logic currentLogic = null;
            foreach (Logic  logics in gateWay.Logics)
            {
                #region device type 
                RowLayout rowLayout = new RowLayout() { Height = Application.GetRealHeight(100) };

                devicelist.AddChidren(rowLayout);


                // Full-width button behind the labels; its SelectedBackgroundColor is what
                // highlights the chosen row.
                Button btn = new Button
                {
                    Height = Application.GetRealHeight(100),
                    Width = LayoutParams.MatchParent,
                    SelectedBackgroundColor = 0xFFFE5E00
                };
                rowLayout.AddChidren(btn);

                Button devicetypename = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Text = logics.name,
                    TextAlignment = TextAlignment.CenterY,
                    X = Application.GetRealWidth(40)
                };

                rowLayout.AddChidren(devicetypename);

                Button nextbtn = new Button
                {
                    Width = Application.GetRealWidth(87),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "MusicIcon/Next.png",
                    SelectedImagePath = "MusicIcon/NextSelecte.png",
                    X = Application.GetRealWidth(525)
                };

                rowLayout.AddChidren(nextbtn);

                // Moves the highlight by deselecting the previous button and selecting this row's,
                // so at most one row shows as selected. Tapping the same row again keeps it
                // selected.
                EventHandler<MouseEventArgs> eventHandler = (sender, e) =>
                {
                    currentLogic = logics;
                    beforeClickButton.IsSelected = false;
                    beforeClickButton = btn;
                    btn.IsSelected = true;
                };

                // Attached to the row and every button on it, so a tap anywhere on the row selects
                // it.
                devicetypename.MouseUpEventHandler += eventHandler;
                rowLayout.MouseUpEventHandler += eventHandler;
                nextbtn.MouseUpEventHandler += eventHandler;
                btn.MouseUpEventHandler += eventHandler;
                #endregion
            }
            #endregion

            #region save
            Button save = new Button()
            {
                Y = devicelist.Bottom,
                Height = Application.GetRealHeight(80),
                TextID = R.MyInternationalizationString.complete,
                BackgroundColor = 0xFF1F1F1F,
                TextSize = 16
            };
            AddChidren(save);

            save.MouseUpEventHandler += (sender, e) =>
            {
                // Blocks going on without a choice; the Logics count check also covers a gateway
                // with no logics.
                if (gateWay.Logics.Count == 0 || currentLogic == null)
                {
                    new Alert(Language.StringByID(R.MyInternationalizationString.Prompt),
                        Language.StringByID(R.MyInternationalizationString.selectlogiccondition),
                        Language.StringByID(R.MyInternationalizationString.OK)
                    ).Show();
                    return;
                }

                SelectedLogicStatus selectedLogicStatus = new SelectedLogicStatus();
                MainPage.MainFrameLayout.AddChidren(selectedLogicStatus);
                selectedLogicStatus.Show(gateWay,currentLogic);
            };

            #endregion
        }
    }
}
