/*
 * Builds and runs a phone page for one ACZalnetor unit. ShowView lays out three energy readings,
 * an all-on/off switch, scene and work-mode pickers and a list of ACZalnetorLoop rows. Each
 * confirmed choice updates the model and sends a SetCommonSwitch command. ReadAllStatus then sends
 * read requests from a background thread. Replies come in through the static Update methods, which
 * move to the main thread and write into the page held in the static curView. The constructor sets
 * curView and leaving the page clears it, so replies that arrive later are dropped.
 */
using MQTTnet.Protocol;
using System;
using System.Threading;
using Shared;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// The page expects to sit inside a PageLayout: the back button and the row handlers cast
    /// Parent to PageLayout to change pages.
    /// </summary>
    public class ACZalnetorHomePage : FrameLayout
    {
        /// <summary>
        /// Selected means the unit is on. ShowView sets it from mACZalnetor.Power &gt; 0, and
        /// UpdateZalnetorModeStatus sets it again from channel 2 replies.
        /// </summary>
        private Button tempSwitch;
        /// <summary>
        /// Their text starts from the stored model values in ShowView. UpdateZalnetorAnalogStatus
        /// replaces it when an analog reply arrives, formatted with two decimals plus a unit
        /// suffix.
        /// </summary>
        private Button todayValueBtn, monthValueBtn, kwValueBtn;
        /// <summary>
        /// A 16-unit separator above the AC list. Its Bottom is used in ShowView and LoadACList to
        /// work out how much height the list gets.
        /// </summary>
        private Button btnLine3;
        private Button atHomeBtn, outHomeBtn;
        private Button strokeBtn, heatingBtn, coolingBtn;
        /// <summary>
        /// The outer scroll view holding every section. Its Decelerating flag makes UpdateACStatus
        /// skip row refreshes while a scroll is still moving.
        /// </summary>
        private VerticalScrolViewLayout bodyScrolView;
        /// <summary>
        /// Holds one ACZalnetorRowView per loop. LoadACList rebuilds it and UpdateACStatus searches
        /// it.
        /// </summary>
        private VerticalScrolViewLayout mACListScrolView;

        /// <summary>
        /// The same ARGB value the three reading buttons set as a literal.
        /// </summary>
        private uint MLTextColor = 0xffeb5c19;
        /// <summary>
        /// The single page that the static update methods write to. It is set in the constructor
        /// and nulled on removal or back, and every static updater returns early when it is null.
        /// </summary>
        private static ACZalnetorHomePage curView;
        ACZalnetor mACZalnetor;
        /// <summary>
        /// The background thread of the current status-read pass, or null when no pass is running.
        /// </summary>
        Thread thread;
        public ACZalnetorHomePage(ACZalnetor mmACZalnetor)
        {
            // The constructor only stores the model and registers the page. The widgets exist only
            // after ShowView, and the static updaters reach those widgets through curView.
            mACZalnetor = mmACZalnetor;
            curView = this;
        }

        public override void RemoveFromParent()
        {
            // Saving has to come before curView is cleared, because SaveMerrilEquipmentMessage
            // reads the model through curView and returns without saving when it is null.
            SaveMerrilEquipmentMessage();

            // Hides any loading indicator still showing, so it does not stay up after the page
            // goes away.
            MainPage.Loading.Hide();
            base.RemoveFromParent();
            // From here on, replies for this unit are ignored by the static updaters.
            curView = null;
        }

        /// <summary>
        /// Creates every widget first, then calls UpdateACHomeView, LoadACList and ReadAllStatus in
        /// that order. Each of those reads widgets created above, so moving them earlier would
        /// dereference unset fields.
        /// </summary>
        public void ShowView()
        {
            //title
            var topBarImageView = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            AddChidren(topBarImageView);


            var titleView = new Button()
            {
                Width = Application.GetRealWidth(400),
                TextAlignment = TextAlignment.Center,
                Text = Language.StringByID(R.MyInternationalizationString.ACZalnetor),
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
                Height = Application.GetMinReal(90),
                Gravity = GravityFlags.Center,
            };
            topBarImageView.AddChidren(titleView);

            //Back
            var topBarBackButton = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                Gravity = GravityFlags.Left,
            };
            topBarImageView.AddChidren(topBarBackButton);
            // Back only moves the PageLayout one page left; this page stays a child of the layout.
            // The model is then saved and curView cleared, in that order, because the save reads
            // curView.
            topBarBackButton.MouseUpEventHandler += (sender, e) =>
            {
                PageLayout bodyPageLayout = Parent as PageLayout;
                bodyPageLayout.PageIndex = bodyPageLayout.PageIndex - 1;
                SaveMerrilEquipmentMessage();
                curView = null;
            };

            // The body fills the design height minus 126 units, which is the 36-unit top offset
            // plus the 90-unit bar it starts below.
            bodyScrolView = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                Y = topBarImageView.Bottom,
            };
            AddChidren(bodyScrolView);

            var btnLine1 = new FrameLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(298),
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            bodyScrolView.AddChidren(btnLine1);

            var myHomeBtn = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(38),
                X = Application.GetRealWidth(33),
                Y = Application.GetRealHeight(32),
                TextAlignment = TextAlignment.CenterLeft,
                TextID = R.MyInternationalizationString.MyHome,
                TextSize = 20,
                TextColor = SkinStyle.Current.TextColor1,
            };
            btnLine1.AddChidren(myHomeBtn);

            // The switch image only reflects state. Tapping it asks for confirmation and does not
            // toggle on its own.
            tempSwitch = new Button()
            {
                Width = Application.GetMinRealAverage(89),
                Height = Application.GetMinRealAverage(54),
                X = Application.GetRealWidth(519),
                Y = Application.GetRealHeight(24),
                UnSelectedImagePath = "Item/SwitchClose.png",
                SelectedImagePath = "Item/SwitchOpen.png"
            };
            btnLine1.AddChidren(tempSwitch);
            // The toggle and the command happen only after the user confirms in
            // ShowAllAcOpenAlter.
            tempSwitch.MouseUpEventHandler += (sender3, e3) =>
            {
                ShowAllAcOpenAlter();
            };

            var btnLineCount = new Button()
            {
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(27),
                X = Application.GetRealWidth(34),
                Y = Application.GetRealHeight(109),
                TextAlignment = TextAlignment.CenterLeft,
                TextID = R.MyInternationalizationString.TotalEnergyConsumption,
                TextSize = 14,
                TextColor = SkinStyle.Current.TextColor1,
            };
            btnLine1.AddChidren(btnLineCount);

            // 640 / 3 is integer division, giving 213 design units. The three columns therefore
            // start at 0, 213 and 426.
            int btnWidth = Application.GetRealWidth(640 / 3);
            todayValueBtn = new Button()
            {
                Width = btnWidth,
                Height = Application.GetRealHeight(27),
                Y = Application.GetRealHeight(183),
                TextAlignment = TextAlignment.Center,
                TextSize = 14,
                TextColor = 0xffeb5c19,
            };
            btnLine1.AddChidren(todayValueBtn);
            var btnLine6 = new Button()
            {
                Width = btnWidth,
                Height = Application.GetRealHeight(27),
                Y = Application.GetRealHeight(228),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.DailyPowerConsumption,
                TextSize = 12,
                TextColor = 0x90ffffff,
            };
            btnLine1.AddChidren(btnLine6);
            monthValueBtn = new Button()
            {
                Width = btnWidth,
                Height = Application.GetRealHeight(27),
                X = todayValueBtn.Right,
                Y = Application.GetRealHeight(183),
                TextAlignment = TextAlignment.Center,
                TextSize = 14,
                TextColor = 0xffeb5c19,
            };
            btnLine1.AddChidren(monthValueBtn);
            var btnLine10 = new Button()
            {
                Width = btnWidth,
                Height = Application.GetRealHeight(27),
                X = todayValueBtn.Right,
                Y = Application.GetRealHeight(228),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.MonthlyPowerConsumption,
                TextSize = 12,
                TextColor = 0x90ffffff,
            };
            btnLine1.AddChidren(btnLine10);
            kwValueBtn = new Button()
            {
                Width = btnWidth,
                Height = Application.GetRealHeight(27),
                X = monthValueBtn.Right,
                Y = Application.GetRealHeight(183),
                TextAlignment = TextAlignment.Center,
                TextSize = 14,
                TextColor = 0xffeb5c19,
            };
            btnLine1.AddChidren(kwValueBtn);
            var btnLine12 = new Button()
            {
                Width = btnWidth,
                Height = Application.GetRealHeight(27),
                X = monthValueBtn.Right,
                Y = Application.GetRealHeight(228),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.ElectricPower,
                TextSize = 12,
                TextColor = 0x90ffffff,
            };
            btnLine1.AddChidren(btnLine12);

            // The model values are formatted with "F2". For example, 3.5 shows as "3.50KWH". Any
            // exception leaves the buttons blank until an analog reply fills them.
            try
            {
                todayValueBtn.Text = mACZalnetor.DailyPowerConsumption.ToString("F2") + "KWH";
                monthValueBtn.Text = mACZalnetor.MonthlyPowerConsumption.ToString("F2") + "KWH";
                kwValueBtn.Text = mACZalnetor.CurrentPower.ToString("F2") + "KW";
            }
            catch
            {

            }

            // A 1-unit line divider. The same pattern separates the later sections.
            var btnLine2 = new Button()
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.LineColor,
            };
            bodyScrolView.AddChidren(btnLine2);

            var btnLine4 = new FrameLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(175),
                Y = btnLine1.Bottom,
            };
            bodyScrolView.AddChidren(btnLine4);

            var atHomeLabelBtn = new Button()
            {
                Width = btnWidth,
                Height = Application.GetRealHeight(27),
                Y = Application.GetRealHeight(117),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.AtHome,
                TextSize = 14,
                TextColor = SkinStyle.Current.TextColor1,
            };
            btnLine4.AddChidren(atHomeLabelBtn);
            // Left offset that centres the 94-unit icon in a btnWidth column. With no scaling,
            // that is (213 - 94) / 2 = 59. Columns two and three add btnWidth and btnWidth * 2.
            int btnSubY = (btnWidth - Application.GetMinRealAverage(94)) / 2;
            atHomeBtn = new Button()
            {
                Width = Application.GetMinRealAverage(94),
                Height = Application.GetMinRealAverage(94),
                X = btnSubY,
                Y = Application.GetRealHeight(16),
                UnSelectedImagePath = "ACZalnetor/ACAtHome.png",
                SelectedImagePath = "ACZalnetor/ACAtHomeSelected.png",
            };
            btnLine4.AddChidren(atHomeBtn);

            var outHomeLabelBtn = new Button()
            {
                Width = btnWidth,
                Height = Application.GetRealHeight(27),
                X = btnWidth * 2,
                Y = Application.GetRealHeight(117),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.OutHome,
                TextSize = 14,
                TextColor = SkinStyle.Current.TextColor1,
            };
            btnLine4.AddChidren(outHomeLabelBtn);
            outHomeBtn = new Button()
            {
                Width = Application.GetMinRealAverage(94),
                Height = Application.GetMinRealAverage(94),
                X = btnSubY + btnWidth * 2,
                Y = Application.GetRealHeight(16),
                UnSelectedImagePath = "ACZalnetor/ACOutHome.png",
                SelectedImagePath = "ACZalnetor/ACOutHomeSelected.png",
            };
            btnLine4.AddChidren(outHomeBtn);
            // Scene choice: the handler shows a confirm alert, and only a positive result changes
            // the selection and sends the command.
            EventHandler<MouseEventArgs> atHomeEvent = (button, mouseEventArgs) =>
            {
                Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.IfSetToAtHomeMode), Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
                alert.Show();
                alert.ResultEventHandler += (sender2, e2) =>
                {
                    // e2 is true only for the confirm button. Cancel leaves both the buttons and
                    // the model unchanged.
                    if (e2)
                    {
                        atHomeBtn.IsSelected = true;
                        outHomeBtn.IsSelected = false;
                        // The buttons are switched before the command is sent, so the UI shows the
                        // new mode even if sending fails. A later scene reply can still change
                        // them.
                        SetSceneModeIsAtHome(true);
                    }
                };
            };
            EventHandler<MouseEventArgs> outHomeEvent = (button, mouseEventArgs) =>
            {
                Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.IfSetToOutHomeMode), Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
                alert.Show();
                alert.ResultEventHandler += (sender2, e2) =>
                {
                    if (e2)
                    {
                        atHomeBtn.IsSelected = false;
                        outHomeBtn.IsSelected = true;
                        SetSceneModeIsAtHome(false);
                    }
                };
            };
            // Plain assignment, not +=, so each icon and its label end up with exactly one shared
            // handler. Tapping either one gives the same confirm flow.
            atHomeBtn.MouseUpEventHandler = atHomeEvent;
            atHomeLabelBtn.MouseUpEventHandler = atHomeEvent;
            outHomeLabelBtn.MouseUpEventHandler = outHomeEvent;
            outHomeBtn.MouseUpEventHandler = outHomeEvent;

            var btnLine5 = new Button()
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.LineColor,
            };
            bodyScrolView.AddChidren(btnLine5);
            var btnLine7 = new FrameLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(181),
                Y = btnLine1.Bottom,
            };
            bodyScrolView.AddChidren(btnLine7);
            var ventilationLabelBtn = new Button()
            {
                Width = btnWidth,
                Height = Application.GetRealHeight(27),
                Y = Application.GetRealHeight(117),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.Ventila,
                TextSize = 14,
                TextColor = SkinStyle.Current.TextColor1,
            };
            btnLine7.AddChidren(ventilationLabelBtn);
            strokeBtn = new Button()
            {
                Width = Application.GetMinRealAverage(94),
                Height = Application.GetMinRealAverage(94),
                X = btnSubY,
                Y = Application.GetRealHeight(16),
                UnSelectedImagePath = "ACZalnetor/ACStroke.png",
                SelectedImagePath = "ACZalnetor/ACStrokeSelected.png",
            };
            btnLine7.AddChidren(strokeBtn);
            var heatingLabelBtn = new Button()
            {
                Width = btnWidth,
                Height = Application.GetRealHeight(27),
                X = btnWidth,
                Y = Application.GetRealHeight(117),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.Heating,
                TextSize = 14,
                TextColor = SkinStyle.Current.TextColor1,
            };
            btnLine7.AddChidren(heatingLabelBtn);
            heatingBtn = new Button()
            {
                Width = Application.GetMinRealAverage(94),
                Height = Application.GetMinRealAverage(94),
                X = btnSubY + btnWidth,
                Y = Application.GetRealHeight(16),
                UnSelectedImagePath = "ACZalnetor/ACHeating.png",
                SelectedImagePath = "ACZalnetor/ACHeatingSelected.png",
            };
            btnLine7.AddChidren(heatingBtn);
            var coolingLabelBtn = new Button()
            {
                Width = btnWidth,
                Height = Application.GetRealHeight(27),
                X = btnWidth * 2,
                Y = Application.GetRealHeight(117),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.Cool,
                TextSize = 14,
                TextColor = SkinStyle.Current.TextColor1,
            };
            btnLine7.AddChidren(coolingLabelBtn);
            coolingBtn = new Button()
            {
                Width = Application.GetMinRealAverage(94),
                Height = Application.GetMinRealAverage(94),
                X = btnSubY + btnWidth * 2,
                Y = Application.GetRealHeight(16),
                UnSelectedImagePath = "ACZalnetor/ACCooling.png",
                SelectedImagePath = "ACZalnetor/ACCoolingSelected.png",
            };
            btnLine7.AddChidren(coolingBtn);
            // The three work-mode handlers follow the same pattern. Exactly one of cooling,
            // heating and ventilation is selected, then SetWorkMode sends the matching code.
            EventHandler<MouseEventArgs> coolingEvent = (button, mouseEventArgs) =>
            {
                Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.IfSetToCoolingMode), Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
                alert.Show();
                alert.ResultEventHandler += (sender2, e2) =>
                {
                    if (e2)
                    {
                        coolingBtn.IsSelected = true;
                        heatingBtn.IsSelected = false;
                        strokeBtn.IsSelected = false;
                        // Codes used here and in UpdateACHomeView and UpdateZalnetorModeStatus: 0
                        // is cooling, 1 is heating and 2 is ventilation (strokeBtn).
                        SetWorkMode(0);
                    }
                };
            };
            EventHandler<MouseEventArgs> heatingEvent = (button, mouseEventArgs) =>
            {
                Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.IfSetToHeatingMode), Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
                alert.Show();
                alert.ResultEventHandler += (sender2, e2) =>
                {
                    if (e2)
                    {
                        coolingBtn.IsSelected = false;
                        heatingBtn.IsSelected = true;
                        strokeBtn.IsSelected = false;
                        SetWorkMode(1);
                    }
                };
            };
            EventHandler<MouseEventArgs> strokeEvent = (button, mouseEventArgs) =>
            {
                Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.IfSetToVentilationMode), Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
                alert.Show();
                alert.ResultEventHandler += (sender2, e2) =>
                {
                    if (e2)
                    {
                        coolingBtn.IsSelected = false;
                        heatingBtn.IsSelected = false;
                        strokeBtn.IsSelected = true;
                        SetWorkMode(2);
                    }
                };
            };
            coolingBtn.MouseUpEventHandler = coolingEvent;
            coolingLabelBtn.MouseUpEventHandler = coolingEvent;
            heatingBtn.MouseUpEventHandler = heatingEvent;
            heatingLabelBtn.MouseUpEventHandler = heatingEvent;
            strokeBtn.MouseUpEventHandler = strokeEvent;
            ventilationLabelBtn.MouseUpEventHandler = strokeEvent;

            // This separator must be added before the list. The list's initial height is
            // bodyScrolView.Height minus this separator's Bottom.
            btnLine3 = new Button()
            {
                Height = Application.GetRealHeight(16),
                BackgroundColor = SkinStyle.Current.LineColor,
            };
            bodyScrolView.AddChidren(btnLine3);

            // Shows the stored model state before any reply arrives. Replies then overwrite it
            // through the static updaters.
            UpdateACHomeView();

            // Starts with the space left below btnLine3. LoadACList then grows it when the rows
            // need more.
            mACListScrolView = new VerticalScrolViewLayout()
            {
                Height = bodyScrolView.Height - btnLine3.Bottom,
            };
            bodyScrolView.AddChidren(mACListScrolView);
            // Fills the rows from the stored loop list first, then asks the device for fresh
            // state.
            LoadACList();
            ReadAllStatus();
        }

        /// <summary>
        /// 更新主页显示
        /// </summary>
        private void UpdateACHomeView()
        {
            // Encodings: Power greater than 0 is on. ScenesMode 0 is at home and anything above 0
            // is out. WorkMode uses 0, 1 and 2 as in SetWorkMode.
            tempSwitch.IsSelected = mACZalnetor.Power > 0;
            atHomeBtn.IsSelected = mACZalnetor.ScenesMode == 0;
            outHomeBtn.IsSelected = mACZalnetor.ScenesMode > 0;
            // These lines go through curView rather than this. They reach the same page only while
            // no later page has been constructed.
            curView.coolingBtn.IsSelected = mACZalnetor.WorkMode == 0;
            curView.heatingBtn.IsSelected = mACZalnetor.WorkMode == 1;
            curView.strokeBtn.IsSelected = mACZalnetor.WorkMode == 2;
        }

        private void LoadACList()
        {
            try
            {
                // Clearing first lets the list be rebuilt any number of times, for example from
                // UpdateACRowView, without duplicating rows.
                mACListScrolView.RemoveAll();
                foreach (ACZalnetorLoop ac in this.mACZalnetor.mACZalnetorLoopList)
                {
                    this.AddAcView(ac, this.mACListScrolView);
                }
                // The list takes whichever is larger: the rows' total height or the space left.
                // For example, with 3 loops and no scaling, the rows need 474 units. If 600 units
                // remain, the list takes 600 and fills the page; with 5 loops, 790 exceeds 600 and
                // the list grows to fit.
                int spaceLeft = this.bodyScrolView.Height - this.btnLine3.Bottom;
                int rowsHeight = Application.GetRealHeight(158) * this.mACZalnetor.mACZalnetorLoopList.Count;
                if (rowsHeight > spaceLeft)
                {
                    this.mACListScrolView.Height = rowsHeight;
                }
                else
                {
                    this.mACListScrolView.Height = spaceLeft;
                }
            }
            catch
            {
                
            }
        }

        private void AddAcView(ACZalnetorLoop mACZalnetorLoop, VerticalScrolViewLayout VerticalScrolViewMiddle)
        {
            // The closure captures this loop, so each row opens its own device page.
            EventHandler<MouseEventArgs> mouseup = (button, mouseEventArgs) =>
            {
                // The device page is added to the parent layout, built with ShowView, and only
                // then made current. Setting PageIndex to ChildrenCount - 1 selects the page just
                // added.
                ACZalnetorDevicePage acZalnetorDevicePage = new ACZalnetorDevicePage(mACZalnetorLoop);
                (Parent as PageLayout).AddChidren(acZalnetorDevicePage);
                acZalnetorDevicePage.ShowView();
                (Parent as PageLayout).PageIndex = (Parent as PageLayout).ChildrenCount - 1;
            };
            // 158 must stay equal to the per-row height used in LoadACList, or the computed list
            // height will not match the rows.
            var rowView = new ACZalnetorRowView(mACZalnetorLoop,mouseup)
            {
                Height = Application.GetRealHeight(158)
            };
            VerticalScrolViewMiddle.AddChidren(rowView);
        }

        /// <summary>
        /// These values are the channel bytes sent by ReadZalnetorStatus and the set methods.
        /// </summary>
        enum ZalnetorMasterMode
        {
            SceneMode = 1, //场景模式
            AllOnAndOffMode = 2, //全开全关模式 
            WorkMode = 3, //工作模式
        }

        enum AnalogID
        {
            KW = 0x18,  //24
            DayPowerConsumption = 0x19, //25
            MonthlyPowerConsumption = 0x1a, //26
        }

        /// <summary>
        /// The prompt is based on the switch's current state. While it is on, the alert asks to
        /// turn all units off; otherwise it asks to turn all on.
        /// </summary>
        void ShowAllAcOpenAlter()
        {
            string message = tempSwitch.IsSelected ? Language.StringByID(R.MyInternationalizationString.AllACOff) : Language.StringByID(R.MyInternationalizationString.AllACOpen);
            Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), message, Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
            alert.Show();
            alert.ResultEventHandler += (sender2, e2) =>
            {
                if (e2)
                {
                    // The switch flips first, and its new state decides the command.
                    tempSwitch.IsSelected = !tempSwitch.IsSelected;
                    SetAllAcOpen(tempSwitch.IsSelected);
                }
            };
        }

        void SetAllAcOpen(bool isOn)
        {
            try
            {
                // The model is set before sending, so Power reads 1 or 0 even if the send throws,
                // which is swallowed.
                mACZalnetor.Power = isOn ? (Byte)1 : (Byte)0;
                // Payload is {channel, value}. Turning all on sends {2, 1} on SetCommonSwitch. The
                // other set methods use the same shape with channels 1 and 3.
                Control.ControlBytesSend(Command.SetCommonSwitch, mACZalnetor.SubnetID, mACZalnetor.DeviceID, new byte[] { (byte)ZalnetorMasterMode.AllOnAndOffMode, mACZalnetor.Power }, SendCount.Three);
            }
            catch
            {
            }
        }

        void SetSceneModeIsAtHome(bool isAtHome)
        {
            try
            {
                // At home is stored and sent as 0 and out as 1. For example, choosing out sends
                // {1, 1}.
                mACZalnetor.ScenesMode = isAtHome ? (Byte)0 : (Byte)1;
                Control.ControlBytesSend(Command.SetCommonSwitch, mACZalnetor.SubnetID, mACZalnetor.DeviceID, new byte[] { (byte)ZalnetorMasterMode.SceneMode, mACZalnetor.ScenesMode }, SendCount.Three);
            }
            catch
            {
            }
        }

        void SetWorkMode(byte mWorkMode)
        {
            try
            {
                // Stores the code before sending, like the other setters. Choosing heating sends
                // {3, 1}.
                mACZalnetor.WorkMode = mWorkMode;
                Control.ControlBytesSend(Command.SetCommonSwitch, mACZalnetor.SubnetID, mACZalnetor.DeviceID, new byte[] { (byte)ZalnetorMasterMode.WorkMode, mWorkMode }, SendCount.Three);
            }
            catch
            {
            }
        }

        /*模拟量*/
        void ReadZalnetorAnalogStatus(AnalogID readId)
        {
            // Send errors are swallowed. A lost request just means the matching reading keeps its
            // previous text.
            try
            {
                // Payload is {5, analog ID, 1}. The leading 5 is what UpdateZalnetorAnalogStatus
                // checks for in the reply.
                Control.ControlBytesSend(Command.ReadAnalog, mACZalnetor.SubnetID, mACZalnetor.DeviceID, new byte[] { 5, (Byte)readId, 1 }, SendCount.Three);
            }
            catch
            {
            }
        }

        /*01-当前模式*/
        void ReadZalnetorStatus(ZalnetorMasterMode readId)
        {
            // The read goes out as Command.ReadHornLoopAlarm. Errors are swallowed, as in the
            // other senders.
            try
            {
                // The single payload byte selects the channel to read: 1 for scene, 2 for all
                // on/off, 3 for work mode. Replies come back through UpdateZalnetorModeStatus with
                // the same IDs.
                Control.ControlBytesSend(Command.ReadHornLoopAlarm, mACZalnetor.SubnetID, mACZalnetor.DeviceID, new byte[] { (Byte)readId }, SendCount.Three);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike the other senders, this has no try/catch. When called from ReadAllStatus, an
        /// exception ends the whole pass in that thread's catch, so later loops are not read.
        /// </summary>
        void ReadACStatus(ACZalnetorLoop mAC)
        {
            // The loop's own SubnetID and DeviceID are the target, and its LoopID is the only
            // payload byte.
            Control.ControlBytesSend(Command.ReadACMode, mAC.SubnetID, mAC.DeviceID, new byte[] { mAC.LoopID }, SendCount.Three);
        }

        void ReadAllStatus()
        {
            // Only one read pass runs at a time: a pass still running is aborted before a new one
            // starts. PlatformNotSupportedException is caught because Thread.Abort throws it on
            // runtimes that do not support aborting threads.
            if (thread != null) try { thread.Abort(); } catch (System.PlatformNotSupportedException) { }
            // The sends run off the main thread so the 200 ms sleeps do not block the UI. Replies
            // come back through the static Update methods.
            thread = new Thread(() =>
            {
                try
                {
                    // Fixed order: the three analog readings, then channels 2, 1 and 3. Sends are
                    // spaced 200 ms apart.
                    ReadZalnetorAnalogStatus(AnalogID.DayPowerConsumption);
                    Thread.Sleep(200);
                    ReadZalnetorAnalogStatus(AnalogID.MonthlyPowerConsumption);
                    Thread.Sleep(200);
                    ReadZalnetorAnalogStatus(AnalogID.KW);
                    Thread.Sleep(200);
                    ReadZalnetorStatus(ZalnetorMasterMode.AllOnAndOffMode);
                    Thread.Sleep(200);
                    ReadZalnetorStatus(ZalnetorMasterMode.SceneMode);
                    Thread.Sleep(200);
                    ReadZalnetorStatus(ZalnetorMasterMode.WorkMode);
                    // Only loops whose LastUpdateTime is at least Common.Time minutes old are
                    // polled. With Common.Time at 5, a loop updated 3 minutes ago is skipped and
                    // one updated 6 minutes ago is read.
                    foreach (ACZalnetorLoop ac in mACZalnetor.mACZalnetorLoopList.FindAll(obj => { return obj.LastUpdateTime.AddMinutes(Common.Time) <= DateTime.Now; }))
                    {
                        // Null entries in the list are skipped rather than read.
                        if (ac != null)
                        {
                            Thread.Sleep(200);
                            ReadACStatus(ac);
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                finally
                {
                    // Clearing the field marks the pass as finished. This happens whether it ended
                    // normally or through the catch.
                    thread = null;
                }
            });
            thread.Start();
        }

        //用于更新网络中取得的值
        /*01-当前模式*/
        public static void UpdateZalnetorModeStatus(Byte SwitchID, Byte StatusID)
        {
            // Replies may come from a network thread, so all widget and model writes are posted to
            // the main thread. Any SwitchID other than 1, 2 or 3 is ignored.
            Application.RunOnMainThread(() =>
            {
                if (curView == null)
                    return;
                if (curView.mACZalnetor == null)
                    return;
                //总开关
                if (SwitchID == (byte)ZalnetorMasterMode.AllOnAndOffMode)
                {
                    // The switch and the model are updated together. Any status above 0 counts as
                    // on.
                    curView.tempSwitch.IsSelected = StatusID > 0;
                    curView.mACZalnetor.Power = StatusID;
                }
                //场景模式
                else if (SwitchID == (byte)ZalnetorMasterMode.SceneMode)
                {
                    curView.mACZalnetor.ScenesMode = StatusID;
                    // Status 0 selects at home. Any non-zero value selects out, matching the > 0
                    // test in UpdateACHomeView.
                    curView.atHomeBtn.IsSelected = StatusID <= 0;
                    curView.outHomeBtn.IsSelected = StatusID > 0;
                }
                //工作模式
                else if (SwitchID == (byte)ZalnetorMasterMode.WorkMode)
                {
                    // A status other than 0, 1 or 2 clears all three buttons but is still stored
                    // in the model.
                    curView.coolingBtn.IsSelected = StatusID == 0;
                    curView.heatingBtn.IsSelected = StatusID == 1;
                    curView.strokeBtn.IsSelected = StatusID == 2;
                    curView.mACZalnetor.WorkMode = StatusID;
                }
            });

        }

        /*模拟量*/
        public static void UpdateZalnetorAnalogStatus(Byte[] usefullBytes)
        {
            Application.RunOnMainThread(() =>
            {
                if (curView == null)
                    return;
                if (curView.mACZalnetor == null)
                    return;
                // At least nine bytes are needed because the value is read from indexes 5 to 8.
                if (usefullBytes.Length < 9)
                    return;
                // Byte 0 must be 5, the same leading byte that ReadZalnetorAnalogStatus sends. Byte
                // 1 then names the AnalogID that was read.
                if (usefullBytes[0] != 0x05)
                    return;

                try
                {
                    Byte analogId = usefullBytes[1];
                    // Passing bytes 8, 7, 6, 5 into floatChange, which reverses its arguments,
                    // gives BitConverter bytes 5..8 in their received order. On a little-endian
                    // device, 00 00 80 3F in bytes 5..8 decodes to 1.0.
                    float analogValue = floatChange(usefullBytes[8], usefullBytes[7], usefullBytes[6], usefullBytes[5]);
                    string valueString = analogValue.ToString("F2");
                    // The ID echoed in byte 1 picks which reading is updated. Any other ID is
                    // ignored.
                    if (analogId == (Byte)AnalogID.DayPowerConsumption)
                    {
                        curView.mACZalnetor.DailyPowerConsumption = analogValue;
                        curView.todayValueBtn.Text = valueString + "KWH";
                    }
                    else if (analogId == (Byte)AnalogID.MonthlyPowerConsumption)
                    {
                        curView.mACZalnetor.MonthlyPowerConsumption = analogValue;
                        curView.monthValueBtn.Text = valueString + "KWH";
                    }
                    else if (analogId == (Byte)AnalogID.KW)
                    {
                        curView.mACZalnetor.CurrentPower = analogValue;
                        curView.kwValueBtn.Text = valueString + "KW";
                    }
                }
                catch
                {

                }
            });
        }

        public static float floatChange(byte b1, byte b2, byte b3, byte b4)
        {
            try
            {
                // The arguments are reversed into the buffer, so b4 is the first byte BitConverter
                // reads. BitConverter.ToSingle uses the host's byte order.
                byte[] buf = new byte[] { b4, b3, b2, b1 };
                return BitConverter.ToSingle(buf, 0);
            }
            catch
            {
                // A conversion error gives 0 instead of throwing, so the caller shows "0.00".
                return 0;
            }
        }

        public static void SaveMerrilEquipmentMessage()
        {
            // Nothing is saved once curView is cleared. For that reason RemoveFromParent and the
            // back handler call this before nulling curView.
            if (curView == null)
                return;
            if (curView.mACZalnetor == null)
                return;

            // The model is saved with its LoopID as text as the second argument.
            Shared.IO.FileUtils.SaveEquipmentMessage(curView.mACZalnetor, curView.mACZalnetor.LoopID.ToString());
        }

        public static void UpdateACStatus(ACZalnetorLoop ac, bool selfUpdate = false)
        {
            Application.RunOnMainThread(() =>
            {
                try
                {
                    if (curView == null)
                        return;
                    // An update that arrives while the body is still decelerating is dropped, not
                    // queued. The row keeps its old state until another update arrives.
                    if (curView.bodyScrolView.Decelerating)
                        return;
                    for (int i = 0; i < curView.mACListScrolView.ChildrenCount; i++)
                    {
                        // Only ACZalnetorRowView children are checked; other children of the list
                        // are passed over.
                        if (curView.mACListScrolView.GetChildren(i).GetType() == typeof(ACZalnetorRowView))
                        {
                            ACZalnetorRowView label = (ACZalnetorRowView)curView.mACListScrolView.GetChildren(i);
                            var tag = label.Tag;
                            // A row matches when its Tag's string equals the loop's CommonLoopID.
                            // Every matching row is refreshed, not just the first.
                            if (tag != null && tag.ToString() == ac.CommonLoopID)
                            {
                                label.UpdateButton(ac);
                            }

                        }
                    }
                }
                catch
                {

                }
            });
        }

        public static void UpdateACRowView()
        {
            // Unlike the other static updaters, this calls LoadACList on the caller's thread
            // instead of through RunOnMainThread.
            if (curView == null)
                return;
            // Rebuilds the whole list from mACZalnetorLoopList and recomputes its height.
            curView.LoadACList();
        }
    }
}
