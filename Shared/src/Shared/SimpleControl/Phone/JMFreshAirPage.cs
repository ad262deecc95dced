/*
 * Builds and drives a phone screen for one fresh-air unit, held as a FreshAirThirdParty object.
 * ShowPage stacks a header image, a status strip and four setting rows (energy-saving mode, mode,
 * wind speed, humidity) into a vertical scroll view. Each arrow or picker handler edits a field on
 * the shared mFreshAir object, passes the whole object to JMFreshAirBLL.Current.ControlFreshAir,
 * and redraws only its own row. RefreshDeviceStatusView redraws everything from mFreshAir. The
 * static curView lets UpdateStatus push incoming status onto whichever page is open.
 */
using System;
using System.Collections.Generic;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Status and control page for a single fresh-air device. It is opened with the device object
    /// and the path of the header background image.
    /// </summary>
    public class JMFreshAirPage : BasePage
    {
        /// <summary>
        /// Power toggle. Its selected state mirrors SwitchStatus == 1, and while it is off every
        /// setting arrow and the humidity value are disabled.
        /// </summary>
        private Button btnSwitch;
        private Button btnInTemp;
        private Button btnInHumidity;
        private Button btnFilterRemaining;
        /// <summary>
        /// Warning icon beside the filter reading. RefreshDeviceStatusView shows it only when
        /// TimeoutState is above zero.
        /// </summary>
        private ImageView caveatImg;
        private Button btnCozyModeImg;
        private Button btnCozyModeText;
        private Button btnCozyModeLeft;
        private Button btnCozyModeRight;
        private Button btnModeImg;
        private Button btnModeText;
        private Button btnModeLeft;
        private Button btnModeRight;
        private Button btnSpeedImg;
        private Button btnSpeedText;
        private Button btnSpeedLeft;
        private Button btnSpeedRight;
        private Button btnHumidityText;
        private Button btnHumidityLeft;
        private Button btnHumidityRight;
        /// <summary>
        /// Scroll container that holds every section. Rows are added to it in order, so the order
        /// of AddChidren calls is the on-screen order.
        /// </summary>
        private VerticalScrolViewLayout mVerticalScrolViewMiddle;

        /// <summary>
        /// Device whose values the page shows and edits. Handlers read this field when they run,
        /// not when they are attached, so once UpdateStatus swaps in a new object the existing
        /// buttons act on the new one.
        /// </summary>
        private FreshAirThirdParty mFreshAir;
        private string BackGroundImage;

        /// <summary>
        /// Choices for the humidity picker as strings. It holds exactly 11 entries, "0" to "100" in
        /// steps of 10, after InitSetHumidityList runs.
        /// </summary>
        private List<string> mSetHumidityList = new List<string>();

        /// <summary>
        /// Registers this instance as curView right away, so UpdateStatus can reach it even before
        /// ShowPage has built the controls.
        /// </summary>
        public JMFreshAirPage(FreshAirThirdParty mFreshAir, string BackGroundImage)
        {
            this.BackgroundColor = SkinStyle.Current.MainColor;
            this.mFreshAir = mFreshAir;
            this.BackGroundImage = BackGroundImage;
            curView = this;
        }

        /// <summary>
        /// Unregisters the page once it leaves the screen, so later UpdateStatus calls find curView
        /// null and do nothing.
        /// </summary>
        public override void RemoveFromParent()
        {
            MainPage.Loading.Hide();
            base.RemoveFromParent();
            curView = null;
        }

        /// <summary>
        /// Builds the whole layout. The Init methods must run before RefreshDeviceStatusView,
        /// because the refresh writes into the button fields they create.
        /// </summary>
        public override void ShowPage()
        {
            base.ShowPage();
            if (!string.IsNullOrEmpty(mFreshAir.Name))
            {
                topTitleBtn.Text = mFreshAir.Name;
            }
            // Removes the top-right item button from the base page; this screen puts nothing
            // there.
            topItemButton.RemoveFromParent();

            // Sized to the base content height so the header and the four 180-unit setting rows
            // scroll inside it.
            mVerticalScrolViewMiddle = new VerticalScrolViewLayout()
            {
                Height = this.BaseContentView.Height
            };
            this.BaseContentView.AddChidren(mVerticalScrolViewMiddle);

            FrameLayout imgTopFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(360),
                Width = Application.GetRealWidth(Application.DesignWidth),
                BackgroundImagePath = BackGroundImage
            };
            mVerticalScrolViewMiddle.AddChidren(imgTopFrameLayout);

            InitSwitchView();

            InitSettingView();

            // Fills the picker choices before anything can open the picker through the humidity
            // value.
            InitSetHumidityList();

            // Fills in every value from the device object passed to the constructor.
            RefreshDeviceStatusView();
        }

        /// <summary>
        /// Replaces the list made by the field initializer, so calling this twice never leaves
        /// duplicate entries. The loop runs i = 0..10, adding "0", "10", … "100".
        /// </summary>
        private void InitSetHumidityList()
        {
            mSetHumidityList = new List<string>();
            for (int i = 0; i <= 10; i++)
            {
                mSetHumidityList.Add((i*10).ToString());
            }
        }

        /// <summary>
        /// Builds the 108-unit strip under the header. It holds the power toggle on the right and
        /// two lines of readings on the left: indoor temperature and humidity on the first line,
        /// filter remaining on the second.
        /// </summary>
        private void InitSwitchView()
        {
            FrameLayout switchFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(108),
                Width = Application.GetRealWidth(Application.DesignWidth),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            mVerticalScrolViewMiddle.AddChidren(switchFrameLayout);

            btnSwitch = new Button()
            {
                Width = Application.GetMinRealAverage(115),
                Height = Application.GetMinRealAverage(115),
                X = Application.GetRealWidth(Application.DesignWidth - 120),
                UnSelectedImagePath = "FH/FH_Switch.png",
                SelectedImagePath = "FH/FH_Switch_on.png",
                Gravity = Gravity.CenterVertical,
            };
            // Sets the starting state from the device. RefreshDeviceStatusView sets it again when
            // new status arrives.
            btnSwitch.IsSelected = (mFreshAir.SwitchStatus == 1);
            // Flips the toggle locally and sends the new SwitchStatus (1 on, 0 off) right away.
            // The arrow buttons' Enable states change only inside RefreshDeviceStatusView.
            btnSwitch.MouseUpEventHandler += (sender, e) =>
            {
                btnSwitch.IsSelected = !btnSwitch.IsSelected;
                if (btnSwitch.IsSelected)
                {
                    mFreshAir.SwitchStatus = 1;
                }
                else
                {
                    mFreshAir.SwitchStatus = 0;
                }


                JMFreshAirBLL.Current.ControlFreshAir(mFreshAir);
            };
            switchFrameLayout.AddChidren(btnSwitch);

            Button btnInTMText = new Button()
            {
                X = Application.GetRealWidth(28),
                Width = Application.GetRealWidth(110),
                Height = Application.GetRealHeight(54),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterLeft,
                TextID = R.MyInternationalizationString.ACInterior
            };
            switchFrameLayout.AddChidren(btnInTMText);
            // A label grows to fit its text plus 15 units of padding when that is wider than the
            // default 110. For example, a text 120 wide gives 135, so the label widens to 135. The
            // value button created next takes X from this label's Right, so the widening has to
            // happen first.
            int btnInTMTextW = btnInTMText.GetTextWidth() + Application.GetRealWidth(15);
            if (btnInTMTextW > btnInTMText.Width)
            {
                btnInTMText.Width = btnInTMTextW;
            }

            btnInTemp = new Button()
            {
                X = btnInTMText.Right,
                Width = Application.GetRealWidth(80),
                Height = Application.GetRealHeight(54),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterLeft,
            };
            switchFrameLayout.AddChidren(btnInTemp);

            // A 2-unit vertical divider 10 units right of the temperature value. Its position
            // follows any widening of the temperature label.
            Button btnSplitLine = new Button()
            {
                X = btnInTemp.Right + Application.GetRealWidth(10),
                Y = Application.GetRealHeight(17),
                Width = Application.GetRealWidth(2),
                Height = Application.GetRealHeight(20),
                BackgroundColor = SkinStyle.Current.TextColor1
            };
            switchFrameLayout.AddChidren(btnSplitLine);

            Button btnInHumidityText = new Button()
            {
                X = btnSplitLine.Right + Application.GetRealWidth(20),
                Width = Application.GetRealWidth(110),
                Height = Application.GetRealHeight(54),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterLeft,
                TextID = R.MyInternationalizationString.IndoorHumidity
            };
            switchFrameLayout.AddChidren(btnInHumidityText);
            int btnInHumidityTextW = btnInHumidityText.GetTextWidth() + Application.GetRealWidth(15);
            if (btnInHumidityTextW > btnInHumidityText.Width)
            {
                btnInHumidityText.Width = btnInHumidityTextW;
            }

            btnInHumidity = new Button()
            {
                X = btnInHumidityText.Right,
                Width = Application.GetRealWidth(80),
                Height = Application.GetRealHeight(54),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterLeft,
            };
            switchFrameLayout.AddChidren(btnInHumidity);

            // The second line starts at Y = 54, below the first 54-unit line, with the same
            // label-then-value pattern.
            Button btnInFilterRemainingText = new Button()
            {
                X = Application.GetRealWidth(28),
                Y = Application.GetRealHeight(54),
                Width = Application.GetRealWidth(110),
                Height = Application.GetRealHeight(54),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterLeft,
                TextID = R.MyInternationalizationString.FilterEmaining
            };
            switchFrameLayout.AddChidren(btnInFilterRemainingText);
            int btnInFilterRemainingTextW = btnInFilterRemainingText.GetTextWidth() + Application.GetRealWidth(15);
            if (btnInFilterRemainingTextW > btnInFilterRemainingText.Width)
            {
                btnInFilterRemainingText.Width = btnInFilterRemainingTextW;
            }

            btnFilterRemaining = new Button()
            {
                X = btnInFilterRemainingText.Right,
                Y = Application.GetRealHeight(54),
                Width = Application.GetRealWidth(80),
                Height = Application.GetRealHeight(54),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterLeft,
            };
            switchFrameLayout.AddChidren(btnFilterRemaining);

            // Placed right after the filter value and hidden at first. Its width comes from
            // GetRealHeight so the icon stays square.
            caveatImg = new ImageView()
            {
                ImagePath = "FreshAir/FACaveat.png",
                X = btnFilterRemaining.Right,
                Y = Application.GetMinRealAverage(66),
                Width = Application.GetRealHeight(30),
                Height = Application.GetRealHeight(30),
                Visible = false,
            };
            switchFrameLayout.AddChidren(caveatImg);
        }

        /// <summary>
        /// Builds four identical 180-unit rows, each followed by a 1-unit divider. A row has left
        /// and right arrows, a caption at the top, and a centre showing the current value. The
        /// arrows start enabled only when SwitchStatus is 1.
        /// </summary>
        private void InitSettingView()
        {
            FrameLayout cosyModeFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(180),
                Width = Application.GetRealWidth(Application.DesignWidth),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            mVerticalScrolViewMiddle.AddChidren(cosyModeFrameLayout);

            // The right arrow's X is DesignWidth - 129 - 30, which mirrors this 30-unit left
            // margin for a 129-unit button.
            btnCozyModeLeft = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "AC/ac_left.png",
                SelectedImagePath = "AC/ACLeftSelected.png",
                Enable = (mFreshAir.SwitchStatus == 1),
            };
            cosyModeFrameLayout.AddChidren(btnCozyModeLeft);

            Button btnSettingText = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(30),
                Gravity = Gravity.CenterHorizontal,
                Y = Application.GetRealHeight(25),
                TextID = R.MyInternationalizationString.Setting,
                TextColor = SkinStyle.Current.ButtonColor
            };
            cosyModeFrameLayout.AddChidren(btnSettingText);

            btnCozyModeImg = new Button()
            {
                Width = Application.GetMinRealAverage(110),
                Height = Application.GetMinRealAverage(112),
                Gravity = Gravity.Center,
            };
            cosyModeFrameLayout.AddChidren(btnCozyModeImg);

            // Sits 65 units above the row's bottom edge, under the centre icon.
            btnCozyModeText = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(50),
                Gravity = Gravity.CenterHorizontal,
                TextColor = SkinStyle.Current.TextColor1,
                Y = cosyModeFrameLayout.Height - Application.GetRealHeight(65)
            };
            cosyModeFrameLayout.AddChidren(btnCozyModeText);

            btnCozyModeRight = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(Application.DesignWidth - 129 - 30),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "AC/ac_right.png",
                SelectedImagePath = "AC/ACRightSelected.png",
                Enable = (mFreshAir.SwitchStatus == 1),
            };
            cosyModeFrameLayout.AddChidren(btnCozyModeRight);


            // The arrow shows its pressed image from mouse-down until mouse-up, when the action
            // runs.
            btnCozyModeRight.MouseDownEventHandler += (sender, e) =>
            {
                btnCozyModeRight.IsSelected = true;
            };
            // Energy-saving mode has two states. Either arrow swaps 1 and 2, and any other value
            // becomes 1. The change is sent, then only this row is redrawn.
            btnCozyModeRight.MouseUpEventHandler += (sender, e) =>
            {
                btnCozyModeRight.IsSelected = false;
                if (mFreshAir.SetEnergySavingMode == 1)
                {
                    mFreshAir.SetEnergySavingMode = 2;
                }
                else
                {
                    mFreshAir.SetEnergySavingMode = 1;
                }

                JMFreshAirBLL.Current.ControlFreshAir(mFreshAir);

                RefreshBtnCozyMode(mFreshAir);
            };

            btnCozyModeLeft.MouseDownEventHandler += (sender, e) =>
            {
                btnCozyModeLeft.IsSelected = true;
            };
            // Does the same swap as the right arrow, since a two-state cycle gives the same result
            // in both directions.
            btnCozyModeLeft.MouseUpEventHandler += (sender, e) =>
            {
                btnCozyModeLeft.IsSelected = false;
                if (mFreshAir.SetEnergySavingMode == 1)
                {
                    mFreshAir.SetEnergySavingMode = 2;
                }
                else
                {
                    mFreshAir.SetEnergySavingMode = 1;
                }

                JMFreshAirBLL.Current.ControlFreshAir(mFreshAir);

                RefreshBtnCozyMode(mFreshAir);
            };

            Button lblln1 = new Button()
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.MainColor

            };
            mVerticalScrolViewMiddle.AddChidren(lblln1);

            FrameLayout modeFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(180),
                Width = Application.GetRealWidth(Application.DesignWidth),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            mVerticalScrolViewMiddle.AddChidren(modeFrameLayout);

            btnModeLeft = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "AC/ac_left.png",
                SelectedImagePath = "AC/ACLeftSelected.png",
                Enable = (mFreshAir.SwitchStatus == 1),
            };
            modeFrameLayout.AddChidren(btnModeLeft);

            Button btnModeName = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(30),
                Gravity = Gravity.CenterHorizontal,
                Y = Application.GetRealHeight(25),
                TextID = R.MyInternationalizationString.UserACMode,
                TextColor = SkinStyle.Current.ButtonColor
            };
            modeFrameLayout.AddChidren(btnModeName);

            btnModeImg = new Button()
            {
                Width = Application.GetMinRealAverage(110),
                Height = Application.GetMinRealAverage(112),
                Gravity = Gravity.Center,
            };
            modeFrameLayout.AddChidren(btnModeImg);

            // Positioned with cozyModeFrameLayout's height. That is 180, the same as this row's
            // height, so the text lands in the same place as in the first row.
            btnModeText = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(50),
                Gravity = Gravity.CenterHorizontal,
                TextColor = SkinStyle.Current.TextColor1,
                Y = cosyModeFrameLayout.Height - Application.GetRealHeight(65)
            };
            modeFrameLayout.AddChidren(btnModeText);

            btnModeRight = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(Application.DesignWidth - 129 - 30),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "AC/ac_right.png",
                SelectedImagePath = "AC/ACRightSelected.png",
                Enable = (mFreshAir.SwitchStatus == 1),
            };
            modeFrameLayout.AddChidren(btnModeRight);


            btnModeRight.MouseDownEventHandler += (sender, e) =>
            {
                btnModeRight.IsSelected = true;
            };
            // Mode has two states, handled like energy-saving mode: 1 and 2 swap, and any other
            // value becomes 1.
            btnModeRight.MouseUpEventHandler += (sender, e) =>
            {
                btnModeRight.IsSelected = false;
                if (mFreshAir.SetMode == 1)
                {
                    mFreshAir.SetMode = 2;
                }
                else
                {
                    mFreshAir.SetMode = 1;
                }

                JMFreshAirBLL.Current.ControlFreshAir(mFreshAir);

                RefreshBtnMode(mFreshAir);

            };

            btnModeLeft.MouseDownEventHandler += (sender, e) =>
            {
                btnModeLeft.IsSelected = true;
            };
            btnModeLeft.MouseUpEventHandler += (sender, e) =>
            {
                btnModeLeft.IsSelected = false;
                if (mFreshAir.SetMode == 1)
                {
                    mFreshAir.SetMode = 2;
                }
                else
                {
                    mFreshAir.SetMode = 1;
                }

                JMFreshAirBLL.Current.ControlFreshAir(mFreshAir);

                RefreshBtnMode(mFreshAir);
            };

            Button lblln2 = new Button()
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.MainColor

            };
            mVerticalScrolViewMiddle.AddChidren(lblln2);


            FrameLayout speedFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(180),
                Width = Application.GetRealWidth(Application.DesignWidth),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            mVerticalScrolViewMiddle.AddChidren(speedFrameLayout);

            btnSpeedLeft = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "AC/ac_left.png",
                SelectedImagePath = "AC/ACLeftSelected.png",
                Enable = (mFreshAir.SwitchStatus == 1),
            };
            speedFrameLayout.AddChidren(btnSpeedLeft);

            Button btnSpeedName = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(30),
                Gravity = Gravity.CenterHorizontal,
                Y = Application.GetRealHeight(25),
                TextID = R.MyInternationalizationString.Speed,
                TextColor = SkinStyle.Current.ButtonColor
            };
            speedFrameLayout.AddChidren(btnSpeedName);

            btnSpeedImg = new Button()
            {
                Width = Application.GetMinRealAverage(110),
                Height = Application.GetMinRealAverage(112),
                Gravity = Gravity.Center,
            };
            speedFrameLayout.AddChidren(btnSpeedImg);

            btnSpeedText = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(50),
                Gravity = Gravity.CenterHorizontal,
                TextColor = SkinStyle.Current.TextColor1,
                Y = cosyModeFrameLayout.Height - Application.GetRealHeight(65)
            };
            speedFrameLayout.AddChidren(btnSpeedText);

            btnSpeedRight = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(Application.DesignWidth - 129 - 30),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "AC/ac_right.png",
                SelectedImagePath = "AC/ACRightSelected.png",
                Enable = (mFreshAir.SwitchStatus == 1),
            };
            speedFrameLayout.AddChidren(btnSpeedRight);


            btnSpeedRight.MouseDownEventHandler += (sender, e) =>
            {
                btnSpeedRight.IsSelected = true;
            };
            // Wind speed steps up through 0..3 and wraps. For example, 3 + 1 = 4 is reset to 0.
            btnSpeedRight.MouseUpEventHandler += (sender, e) =>
            {
                btnSpeedRight.IsSelected = false;
                mFreshAir.SetWindSpeed += 1;
                if (mFreshAir.SetWindSpeed == 4)
                {
                    mFreshAir.SetWindSpeed = 0;
                }

                JMFreshAirBLL.Current.ControlFreshAir(mFreshAir);

                RefreshBtnSpeed(mFreshAir);

            };

            btnSpeedLeft.MouseDownEventHandler += (sender, e) =>
            {
                btnSpeedLeft.IsSelected = true;
            };
            // Steps down with wrap. A value of 0 is first raised to 4 so the decrement gives 3;
            // otherwise 2 becomes 1, and so on.
            btnSpeedLeft.MouseUpEventHandler += (sender, e) =>
            {
                btnSpeedLeft.IsSelected = false;

                if (mFreshAir.SetWindSpeed == 0)
                {
                    mFreshAir.SetWindSpeed = 4;
                }
                mFreshAir.SetWindSpeed -= 1;

                JMFreshAirBLL.Current.ControlFreshAir(mFreshAir);

                RefreshBtnSpeed(mFreshAir);
            };

            Button lblln3 = new Button()
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.MainColor

            };
            mVerticalScrolViewMiddle.AddChidren(lblln3);

            FrameLayout humidityFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(180),
                Width = Application.GetRealWidth(Application.DesignWidth),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            mVerticalScrolViewMiddle.AddChidren(humidityFrameLayout);

            btnHumidityLeft = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "AC/ac_left.png",
                SelectedImagePath = "AC/ACLeftSelected.png",
                Enable = (mFreshAir.SwitchStatus == 1),
            };
            humidityFrameLayout.AddChidren(btnHumidityLeft);

            Button btnHumidityName = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(30),
                Gravity = Gravity.CenterHorizontal,
                Y = Application.GetRealHeight(25),
                TextID = R.MyInternationalizationString.Humidity,
                TextColor = SkinStyle.Current.ButtonColor
            };
            humidityFrameLayout.AddChidren(btnHumidityName);

            // The humidity row has no icon. It shows a large clickable value in ButtonColor, which
            // switches to TextColor1 while selected. RefreshDeviceStatusView keeps it selected
            // only while the unit is on.
            btnHumidityText = new Button()
            {
                Width = Application.GetRealWidth(250),
                Height = Application.GetRealHeight(100),
                Gravity = Gravity.Center,
                TextColor = SkinStyle.Current.ButtonColor,
                TextSize = 28,
                SelectedTextColor = SkinStyle.Current.TextColor1,
                IsSelected = true,
            };
            humidityFrameLayout.AddChidren(btnHumidityText);

            // Tapping the value opens a picker with the 0–100 choices instead of stepping by 10.
            btnHumidityText.MouseUpEventHandler += (sender, e) =>
            {
                ShowSetHumidityPickerView();
            };

            btnHumidityRight = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(Application.DesignWidth - 129 - 30),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "AC/ac_right.png",
                SelectedImagePath = "AC/ACRightSelected.png",
                Enable = (mFreshAir.SwitchStatus == 1),
            };
            humidityFrameLayout.AddChidren(btnHumidityRight);

            btnHumidityRight.MouseDownEventHandler += (sender, e) =>
            {
                btnHumidityRight.IsSelected = true;
            };
            // Raises the target humidity by 10 and caps it at 100. For example, 95 gives 105,
            // which is set to 100, and a value already at 100 or above is set to 100. The label is
            // updated directly because this row has no refresh helper.
            btnHumidityRight.MouseUpEventHandler += (sender, e) =>
            {
                btnHumidityRight.IsSelected = false;
                if (mFreshAir.SetHumidity >= 100)
                {
                    mFreshAir.SetHumidity = 100;
                }
                else
                {
                    mFreshAir.SetHumidity += 10;
                    if (mFreshAir.SetHumidity >= 100)
                    {
                        mFreshAir.SetHumidity = 100;
                    }
                }

                JMFreshAirBLL.Current.ControlFreshAir(mFreshAir);

                btnHumidityText.Text = mFreshAir.SetHumidity.ToString() + "%";

            };

            btnHumidityLeft.MouseDownEventHandler += (sender, e) =>
            {
                btnHumidityLeft.IsSelected = true;
            };
            // Lowers by 10 with a floor of 0. For example, 35 gives 25, and any value of 10 or
            // less is set straight to 0 without subtracting.
            btnHumidityLeft.MouseUpEventHandler += (sender, e) =>
            {
                btnHumidityLeft.IsSelected = false;

                if (mFreshAir.SetHumidity <= 10)
                {
                    mFreshAir.SetHumidity = 0;
                }
                else
                {
                    mFreshAir.SetHumidity -= 10;
                    if (mFreshAir.SetHumidity <= 0)
                    {
                        mFreshAir.SetHumidity = 0;
                    }
                }

                JMFreshAirBLL.Current.ControlFreshAir(mFreshAir);

                btnHumidityText.Text = mFreshAir.SetHumidity.ToString() + "%";

            };

            Button lblln4 = new Button()
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.MainColor

            };
            mVerticalScrolViewMiddle.AddChidren(lblln4);
        }

        /// <summary>
        /// Redraws every reading and setting from mFreshAir, then sets the toggle and all setting
        /// controls to on or off according to SwitchStatus. It only works after ShowPage has
        /// created the controls.
        /// </summary>
        private void RefreshDeviceStatusView()
        {
            if (mFreshAir == null)
            {
                return;
            }

            btnInTemp.Text = mFreshAir.InTemp.ToString() + "°C";
            btnInHumidity.Text = mFreshAir.InHumidity.ToString() + "%";
            btnFilterRemaining.Text = mFreshAir.FilterRemaining.ToString() + "%";


            RefreshBtnCozyMode(mFreshAir);

            RefreshBtnMode(mFreshAir);

            RefreshBtnSpeed(mFreshAir);

            btnHumidityText.Text = mFreshAir.SetHumidity.ToString() + "%";

            // The warning icon appears for any TimeoutState above zero.
            caveatImg.Visible = mFreshAir.TimeoutState > 0;

            // Anything other than 1 counts as off and disables every arrow and the humidity value.
            if (mFreshAir.SwitchStatus == 1)
            {
                btnSwitch.IsSelected = true;

                btnCozyModeLeft.Enable = true;
                btnCozyModeRight.Enable = true;
                btnModeLeft.Enable = true;
                btnModeRight.Enable = true;
                btnSpeedLeft.Enable = true;
                btnSpeedRight.Enable = true;
                btnHumidityLeft.Enable = true;
                btnHumidityRight.Enable = true;
                btnHumidityText.Enable = true;
                btnHumidityText.IsSelected = true;
            }
            else
            {
                btnSwitch.IsSelected = false;

                btnCozyModeLeft.Enable = false;
                btnCozyModeRight.Enable = false;
                btnModeLeft.Enable = false;
                btnModeRight.Enable = false;
                btnSpeedLeft.Enable = false;
                btnSpeedRight.Enable = false;
                btnHumidityLeft.Enable = false;
                btnHumidityRight.Enable = false;
                btnHumidityText.Enable = false;
                btnHumidityText.IsSelected = false;
            }
        }

        /// <summary>
        /// Icon and text for energy-saving mode both come from JMFreshAirBLL, looked up by the
        /// current value. Only UnSelectedImagePath is set, because the centre button is never
        /// selected.
        /// </summary>
        private void RefreshBtnCozyMode(FreshAirThirdParty mmFreshAir)
        {
            btnCozyModeImg.UnSelectedImagePath = JMFreshAirBLL.Current.GetEnergySavingModeIcon(mmFreshAir.SetEnergySavingMode);
            btnCozyModeText.TextID = JMFreshAirBLL.Current.GetEnergySavingModeTextID(mmFreshAir.SetEnergySavingMode);
        }

        private void RefreshBtnMode(FreshAirThirdParty mmFreshAir)
        {
            btnModeImg.UnSelectedImagePath = JMFreshAirBLL.Current.GetModeIcon(mmFreshAir.SetMode);
            btnModeText.TextID = JMFreshAirBLL.Current.GetModeTextID(mmFreshAir.SetMode);
        }

        private void RefreshBtnSpeed(FreshAirThirdParty mmFreshAir)
        {
            btnSpeedImg.UnSelectedImagePath = JMFreshAirBLL.Current.GetWindIcon(mmFreshAir.SetWindSpeed);
            btnSpeedText.TextID = JMFreshAirBLL.Current.GetWindTextID(mmFreshAir.SetWindSpeed);
        }

        /// <summary>
        /// The page currently open, or null. The constructor sets it and RemoveFromParent clears
        /// it, so only the most recently built page gets updates.
        /// </summary>
        private static JMFreshAirPage curView;

        /// <summary>
        /// Entry point for incoming device status, which may be called from any thread. The work is
        /// posted to the main thread, and nothing happens unless an open page shows a device with
        /// the same CommonLoopID. On a match, the page's device object is replaced by the incoming
        /// one, so any local edits not yet confirmed by the device are overwritten.
        /// </summary>
        public static void UpdateStatus(FreshAirThirdParty freshAir)
        {
            Application.RunOnMainThread(() =>
            {
                if (curView == null)
                {
                    return;
                }
                if (curView.mFreshAir.CommonLoopID == freshAir.CommonLoopID)
                {
                    curView.mFreshAir = freshAir;
                    // Exceptions during the redraw are logged rather than thrown, so a failure
                    // can't escape the main-thread callback. This includes a refresh arriving
                    // before ShowPage has created the controls.
                    try
                    {
                        curView.RefreshDeviceStatusView();
                    }catch (Exception e)
                    {
                        Utlis.WriteLine(e.ToString());
                    }
                }
            });
            
        }

        /// <summary>
        /// Opens the picker at the entry closest below the current target humidity. The index is
        /// SetHumidity / 10 with integer division, so 45 gives index 4 ("40"). It is clamped to
        /// 0..10 so values above 100 start at the last entry.
        /// </summary>
        private void ShowSetHumidityPickerView()
        {
            var selectIndex = int.Parse(mFreshAir.SetHumidity.ToString()) / 10;
            if (selectIndex > mSetHumidityList.Count-1)
            {
                selectIndex = mSetHumidityList.Count - 1;
            }

            if (selectIndex<0)
            {
                selectIndex = 0;
            }

            string title = Language.StringByID(R.MyInternationalizationString.Humidity);
            
            // On confirm, the chosen string is parsed back to a byte. Every entry is 0–100, so the
            // parse always fits. The new value is sent and shown the same way the arrows do it.
            PickerView.Show(mSetHumidityList, (selectIndex1) =>
              {
                  mFreshAir.SetHumidity = byte.Parse(mSetHumidityList[selectIndex1]);

                  JMFreshAirBLL.Current.ControlFreshAir(mFreshAir);

                  btnHumidityText.Text = mFreshAir.SetHumidity.ToString() + "%";

              }, selectIndex, title, Language.StringByID(R.MyInternationalizationString.Confrim), Language.StringByID(R.MyInternationalizationString.Cancel));
        }
    }
}
