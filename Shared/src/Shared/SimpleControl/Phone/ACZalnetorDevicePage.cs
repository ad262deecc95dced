/*
 * Shows a detail page for one AC loop: a title bar with rename and back buttons, indoor
 * temperature and humidity readings, a power switch, set-temperature buttons and mode arrows. Each
 * press changes a field on the ACZalnetorLoop in place, refreshes the controls through
 * UpdateACStatus and sends the loop's bytes with a SetACMode command. The static curView holds the
 * page that is open, so the static UpdateACStatus can be called from outside; it posts its work to
 * the main thread and only touches the page whose loop matches. ShowView must run after the
 * constructor, since it builds the controls that UpdateACStatus reads, and it ends by asking the
 * device for its current mode.
 */
using System;
using R = Shared.SimpleControl.R;


namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// A full-screen frame for one loop; its buttons are fields because UpdateACStatus reaches them
    /// through curView after ShowView has built them.
    /// </summary>
    public class ACZalnetorDevicePage : FrameLayout
    {
        /// <summary>
        /// Runs when the page leaves its parent: hides the shared loading indicator, detaches,
        /// clears curView so later status updates return early, then calls
        /// ACZalnetorHomePage.UpdateACRowView.
        /// </summary>
        public override void RemoveFromParent()
        {
            MainPage.Loading.Hide();
            base.RemoveFromParent();
            curView = null;
            ACZalnetorHomePage.UpdateACRowView();
        }

        Button titleBtn;

        Button btnTempIcon;
        Button btnIndoorTempValues;

        Button btnHumidityIcon;
        Button btnIndoorHumidityValues;

        Button btnModeIcon;
        Button btnACSwitch;
        Button btnSetTemperature;

        Button btnModeText;
        Button btnReduceTemperature;
        Button BtnAddTemperature;

        Button btnACModeRight;
        Button btnACModeLeft;

        uint MLTextColor = 0xffEB5C19;
        uint MLTextColorG = 0x90FFFFFF;

        /// <summary>
        /// Unit suffixes that UpdateIndoorButton appends to the readings.
        /// </summary>
        string TempTypeString = "°C";
        string HumidityTypeString = "%";

        /// <summary>
        /// The page currently on screen, or null; set by the constructor and cleared by
        /// RemoveFromParent and the back button. Only one page is tracked, so constructing a second
        /// page moves all updates to the newer one.
        /// </summary>
        static ACZalnetorDevicePage curView;
        /// <summary>
        /// Only stores the loop and registers the page; no controls exist until ShowView is called,
        /// so ShowView has to follow before any status update can succeed.
        /// </summary>
        public ACZalnetorDevicePage(ACZalnetorLoop mmACZalnetorLoop)
        {
            ac = mmACZalnetorLoop;
            curView = this;
        }
        VerticalScrolViewLayout bodyScrolView;

        /// <summary>
        /// The loop this page shows and edits; every handler changes its fields directly before
        /// sending its bytes.
        /// </summary>
        ACZalnetorLoop ac;

        /// <summary>
        /// 显示空调设备详情页
        /// </summary>
        public void ShowView()
        {

            //用颜色表示标题栏的位置
            FrameLayout titleFrameLayout = new FrameLayout
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor,

            };
            AddChidren(titleFrameLayout);


            //用一个按的钮显示标题栏文字内容
            titleBtn = new Button
            {
                Width = Application.GetRealWidth(400),
                TextAlignment = TextAlignment.Center,
                Text = ac.Name,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
                Height = Application.GetMinReal(90),
                SelectedTextColor = SkinStyle.Current.TextColor1,
                Gravity = Gravity.Center,
            };
            titleFrameLayout.AddChidren(titleBtn);

            // Edit opens the rename dialog on release; the press and release handlers toggle
            // IsSelected only to show the pressed image.
            var editButton = new Button
            {
                X = Application.GetRealWidth(545),
                Width = Application.GetMinRealAverage(75),
                Height = Application.GetMinRealAverage(72),
                Gravity = Gravity.Left,
                UnSelectedImagePath = "SyterioAdd/Edit.png",
                SelectedImagePath = "SyterioAdd/EditOn.png",
            };
            titleFrameLayout.AddChidren(editButton);
            editButton.MouseUpEventHandler += (sender, e) =>
            {
                editButton.IsSelected = false;
                ShowDialog(ac);
            };
            editButton.MouseDownEventHandler += (sender, e) =>
            {
                editButton.IsSelected = true;
            };

            //用一个按钮显示返回按钮
            var titleBack = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",

                Gravity = Gravity.Left,
            };
            titleFrameLayout.AddChidren(titleBack);
            // Back steps the parent PageLayout one page back and clears curView, so later
            // UpdateACStatus calls stop touching this page.
            titleBack.MouseUpEventHandler += (sender, e) =>
            {
                var parentPage = this.Parent as PageLayout;
                parentPage.PageIndex--;
                curView = null;
            };


            // Fills the height below the title: DesignHeight minus 126, which is the title's
            // offset 36 plus its height 90. Children stack in the order they are added: readings
            // block, separator, temperature block, mode block.
            bodyScrolView = new VerticalScrolViewLayout
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                Y = titleFrameLayout.Bottom,
            };
            AddChidren(bodyScrolView);

            FrameLayout bodyFrameLayout = new FrameLayout
            {
                Height = Application.GetRealHeight(158),
            };
            bodyScrolView.AddChidren(bodyFrameLayout);

            bodyFrameLayout.AddTag("ID", ac.LoopID);

            var textIndoor = new Button
            {
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(26),
                TextAlignment = TextAlignment.Left,
                Y = Application.GetRealWidth(32),
                X = Application.GetRealWidth(34),
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 14,
                TextID = R.MyInternationalizationString.IndoorEnvironment,
            };
            bodyFrameLayout.AddChidren(textIndoor);

            btnACSwitch = new Button
            {
                Width = Application.GetMinRealAverage(90),
                Height = Application.GetMinRealAverage(53),
                X = Application.GetRealWidth(518),
                Y = Application.GetRealHeight(18),
                UnSelectedImagePath = "Item/SwitchClose.png",
                SelectedImagePath = "Item/SwitchOpen.png",
                Tag = "Switch",
            };
            bodyFrameLayout.AddChidren(btnACSwitch);
            // Flips the switch and stores Power as 1 or 0. UpdateACStatus then enables or disables
            // the temperature and mode buttons to match, and SetACMode sends the new state.
            btnACSwitch.MouseUpEventHandler += (sender3, e3) =>
            {
                Utlis.WriteLine("============>tempSiwtch: " + ac.Name);
                btnACSwitch.IsSelected = !btnACSwitch.IsSelected;
                ac.Power = btnACSwitch.IsSelected ? (byte)1 : (byte)0;
                UpdateACStatus(ac, true);
                SetACMode(ac);
            };
            // Initial switch position, where any Power above 0 counts as on; UpdateACStatus later
            // sets it again from Power equal to 1.
            if (0 < ac.Power)
            {
                btnACSwitch.IsSelected = true;
            }

            btnTempIcon = new Button
            {
                X = Application.GetRealWidth(23),
                Y = Application.GetRealHeight(86),
                Width = Application.GetMinRealAverage(44), Height = Application.GetMinRealAverage(44),
                UnSelectedImagePath = "ACZalnetor/ACTempG.png",
                SelectedImagePath = "ACZalnetor/ACTemp.png",
            };
            bodyFrameLayout.AddChidren(btnTempIcon);

            // The starting text is the raw value; UpdateIndoorButton, run from UpdateACStatus at
            // the end of ShowView, replaces it with "--" when the value is 0 or less.
            btnIndoorTempValues = new Button
            {
                X = Application.GetRealWidth(78),
                Width = Application.GetRealWidth(120),
                Height = Application.GetMinRealAverage(36),
                Y = Application.GetRealHeight(90),
                Text = ac.IndoorTemperature.ToString() + "°C",
                TextColor = MLTextColor,
                TextAlignment = TextAlignment.Left,
                TextSize = 18,
                Tag = "Temp",
            };
            bodyFrameLayout.AddChidren(btnIndoorTempValues);

            btnHumidityIcon = new Button
            {
                X = Application.GetRealWidth(203),
                Y = Application.GetRealHeight(86),
                Width = Application.GetMinRealAverage(44), Height = Application.GetMinRealAverage(44),
                UnSelectedImagePath = "ACZalnetor/ACHumidityG.png",
                SelectedImagePath = "ACZalnetor/ACHumidity.png",
            };
            bodyFrameLayout.AddChidren(btnHumidityIcon);

            btnIndoorHumidityValues = new Button
            {
                X = Application.GetRealWidth(258),
                Width = Application.GetRealWidth(120),
                Height = Application.GetMinRealAverage(36),
                Y = Application.GetRealHeight(90),
                Text = ac.IndoorHumidity.ToString() + "%",
                TextColor = MLTextColor,
                TextAlignment = TextAlignment.Left,
                TextSize = 18,
                Tag = "Humidity",
            };
            bodyFrameLayout.AddChidren(btnIndoorHumidityValues);



            Button hLine2 = new Button
            {
                Y = bodyFrameLayout.Bottom,
                Height = Application.GetRealHeight(16),
                BackgroundColor = SkinStyle.Current.LineColor,
            };
            bodyScrolView.AddChidren(hLine2);


            // These blocks must be built before UpdateACStatus, which reads their buttons through
            // curView; a missing button would throw inside its try and skip the rest of the
            // refresh.
            AddTempView();
            AddModeView();

            UpdateACStatus(ac, true);
            // Requests the current mode for this loop from the device.
            ReadStatus(ac);
        }
        void AddTempView()
        {

            FrameLayout bodyFrameLayout = new FrameLayout
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(138),
            };
            bodyScrolView.AddChidren(bodyFrameLayout);

            Button hLine3 = new Button
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.LineColor,
            };
            bodyScrolView.AddChidren(hLine3);

            // Display only: Enable is false so it takes no touches, and UpdateACSetTemperature
            // rewrites its text after each change.
            btnSetTemperature = new Button
            {
                Width = Application.GetMinRealAverage(200),
                Height = Application.GetRealHeight(80),
                Y = Application.GetRealHeight(39),
                Gravity = Gravity.Center,
                Text = ac.SetTemperature.ToString() + "°",
                TextSize = 42,
                TextAlignment = TextAlignment.Center,
                Enable = false,
                TextColor = SkinStyle.Current.TextColor1,
            };
            bodyFrameLayout.AddChidren(btnSetTemperature);

            btnReduceTemperature = new Button
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),

                Gravity = Gravity.Left,
                UnSelectedImagePath = "AC/ac-1.png",
                SelectedImagePath = "AC/ac_on-.png",
            };
            bodyFrameLayout.AddChidren(btnReduceTemperature);

            btnReduceTemperature.MouseDownEventHandler += (sender, e) =>
            {
                btnReduceTemperature.IsSelected = true;
            };

            btnReduceTemperature.MouseUpEventHandler += (sender, e) =>
            {
                btnReduceTemperature.IsSelected = false;

                // Lower limit 5: a press at 5 does nothing, and from 6 the value becomes 5 and
                // stays. Afterwards anything below 5 is raised to 6 and anything above 35 is
                // clamped to 35, so 3 becomes 2 and then 6, and 40 becomes 39 and then 35.
                if (ac.SetTemperature == 5) { return; }
                ac.SetTemperature = (byte)(ac.SetTemperature - 1);

                if (ac.SetTemperature < 5)
                {
                    ac.SetTemperature = 6;
                }
                else if (ac.SetTemperature > 35)
                {
                    ac.SetTemperature = 35;
                }

                // Refresh first so the new value shows, then send the whole loop state.
                UpdateACStatus(ac, true);
                SetACMode(ac);
            };

            BtnAddTemperature = new Button
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(511),
                Gravity = Gravity.Left,
                UnSelectedImagePath = "AC/ac+1.png",
                SelectedImagePath = "AC/ac_on+.png",
            };
            bodyFrameLayout.AddChidren(BtnAddTemperature);

            BtnAddTemperature.MouseDownEventHandler += (sender, e) =>
            {
                BtnAddTemperature.IsSelected = true;
            };

            BtnAddTemperature.MouseUpEventHandler += (sender, e) =>
            {
                BtnAddTemperature.IsSelected = false;

                // Upper limit 35: a press at 35 does nothing, and from 20 the value becomes 21. A
                // value below 5 is raised to 6 afterwards, so 3 becomes 4 and then 6.
                if (ac.SetTemperature == 35) { return; }
                ac.SetTemperature = (byte)(ac.SetTemperature + 1);

                if (ac.SetTemperature < 5)
                {
                    ac.SetTemperature = 6;
                }
                else if (ac.SetTemperature > 35)
                {
                    ac.SetTemperature = 35;
                }

                UpdateACStatus(ac, true);
                SetACMode(ac);
            };
        }
        void AddModeView()
        {
            FrameLayout bodyFrameLayout = new FrameLayout
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(231),
            };
            bodyScrolView.AddChidren(bodyFrameLayout);

            Button hLine4 = new Button
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.LineColor,
            };
            bodyScrolView.AddChidren(hLine4);

            btnACModeLeft = new Button
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                Gravity = Gravity.Left,
                UnSelectedImagePath = "AC/ac_left.png",
                SelectedImagePath = "AC/ACLeftSelected.png",
            };
            bodyFrameLayout.AddChidren(btnACModeLeft);

            //运行模式
            Button btnModeName = new Button
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(30),
                Gravity = Gravity.Center,
                Y = Application.GetRealHeight(32),
                TextID = R.MyInternationalizationString.UserACMode,
                TextColor = SkinStyle.Current.ButtonColor,
                TextSize = 16,
            };
            bodyFrameLayout.AddChidren(btnModeName);

            // The icon and text start as cooling; UpdateACHostModeIcon replaces them from SetMode
            // whenever Power is 1.
            btnModeIcon = new Button
            {
                Width = Application.GetMinRealAverage(60),
                Height = Application.GetMinRealAverage(60),
                Gravity = Gravity.CenterHorizontal,
                Y = btnModeName.Bottom + Application.GetRealHeight(26),
                UnSelectedImagePath = "ACZalnetor/ACCooling.png",
            };
            bodyFrameLayout.AddChidren(btnModeIcon);


            btnModeText = new Button
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(26),
                TextID = R.MyInternationalizationString.Cool,
                Gravity = Gravity.Center,
                Y = Application.GetRealHeight(169),
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 14,
            };
            bodyFrameLayout.AddChidren(btnModeText);

            btnACModeRight = new Button
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(511),
                Gravity = Gravity.Left,
                UnSelectedImagePath = "AC/ac_right.png",
                SelectedImagePath = "AC/ACRightSelected.png",
            };
            bodyFrameLayout.AddChidren(btnACModeRight);

            btnACModeRight.MouseDownEventHandler += (sender, e) =>
            {
                btnACModeRight.IsSelected = true;
            };

            // Steps SetMode forward through 0, 1, 2 and back to 0; a value above 2 is first set to
            // 2, so it also wraps to 0. Any exception is swallowed, which skips both the refresh
            // and the send.
            btnACModeRight.MouseUpEventHandler += (sender, e) =>
            {
                btnACModeRight.IsSelected = false;

                try
                {
                    if (ac.SetMode > 2) { ac.SetMode = 2; }
                    ac.SetMode = ++ac.SetMode;
                    if (ac.SetMode > 2) { ac.SetMode = 0; }
                    UpdateACStatus(ac, true);
                    SetACMode(ac);
                }
                catch { }
            };

            btnACModeLeft.MouseDownEventHandler += (sender, e) =>
            {
                btnACModeLeft.IsSelected = true;
            };

            // Steps SetMode backward: 0 goes to 2 and anything else drops by one, so 2 becomes 1,
            // then 0, then 2. If that throws, SetMode is set to 2, and the refresh and send run
            // either way.
            btnACModeLeft.MouseUpEventHandler += (sender, e) =>
            {
                btnACModeLeft.IsSelected = false;
                try
                {
                    if (ac.SetMode == 0)
                    {
                        ac.SetMode = 2;
                    }
                    else
                    {
                        ac.SetMode = --ac.SetMode;
                    }
                }
                catch
                {
                    ac.SetMode = 2;
                }

                UpdateACStatus(ac, true);
                SetACMode(ac);
            };
        }

        /// <summary>
        /// Can be called from any thread: the work is posted to the main thread, and it returns
        /// when no page is open or the open page shows another loop. Only Power equal to 1
        /// refreshes the mode and set temperature and enables the four adjust buttons. Any other
        /// value turns the switch off and disables them, leaving the mode and temperature text as
        /// they were. Exceptions are logged with Utlis.WriteLine.
        /// </summary>
        public static void UpdateACStatus(ACZalnetorLoop ac, bool selfUpdate = false)
        {
            Application.RunOnMainThread(() =>
            {
                if (curView == null) { return; }
                if (curView.ac != ac) { return; }
                try
                {
                    curView.UpdateIndoorButton(ac);

                    if (ac.Power == 1)
                    {
                        curView.btnACSwitch.IsSelected = true;
                        curView.UpdateACHostModeIcon(ac.SetMode, curView.btnModeIcon, curView.btnModeText);
                        curView.UpdateACSetTemperature(ac, curView.btnSetTemperature);
                        curView.btnReduceTemperature.Enable = true;
                        curView.BtnAddTemperature.Enable = true;
                        curView.btnACModeLeft.Enable = true;
                        curView.btnACModeRight.Enable = true;
                    }
                    else
                    {
                        curView.btnACSwitch.IsSelected = false;

                        curView.btnReduceTemperature.Enable = false;
                        curView.BtnAddTemperature.Enable = false;
                        curView.btnACModeLeft.Enable = false;
                        curView.btnACModeRight.Enable = false;
                    }
                }
                catch (Exception e)
                {
                    Utlis.WriteLine(e.ToString());
                }
            });
        }

        /// <summary>
        /// Shows "--" for any reading of 0 or less, so 0 gives "--°C" and 23 gives "23°C". When
        /// Power is 0, both values are hidden and both icons show their unselected image.
        /// </summary>
        public void UpdateIndoorButton(ACZalnetorLoop ac)
        {
            if (ac.IndoorTemperature <= 0)
            {
                btnIndoorTempValues.Text = "--" + TempTypeString;
            }
            else
            {
                btnIndoorTempValues.Text = ac.IndoorTemperature.ToString() + TempTypeString;
            }

            if (ac.IndoorHumidity <= 0)
            {
                btnIndoorHumidityValues.Text = "--" + HumidityTypeString;
            }
            else
            {
                btnIndoorHumidityValues.Text = ac.IndoorHumidity.ToString() + HumidityTypeString;
            }

            if (ac.Power > 0)
            {
                btnTempIcon.IsSelected = true;
                btnHumidityIcon.IsSelected = true;
                btnIndoorHumidityValues.Visible = true;
                btnIndoorTempValues.Visible = true;
            }
            else
            {
                btnTempIcon.IsSelected = false;
                btnHumidityIcon.IsSelected = false;
                btnIndoorHumidityValues.Visible = false;
                btnIndoorTempValues.Visible = false;
            }
        }

        /// <summary>
        /// Maps mode 0 to the cooling icon and Cool text, 1 to heating and Heating, and 2 to
        /// ACStroke and Ventila. Any other byte leaves both buttons unchanged, and a null button is
        /// skipped.
        /// </summary>
        public void UpdateACHostModeIcon(byte modeByte, Button btn = null, Button btn2 = null)
        {
            switch (modeByte)
            {
                case 0x00:
                    if (btn != null)
                    {
                        btn.UnSelectedImagePath = "ACZalnetor/ACCooling.png";
                    }
                    if (btn2 != null)
                    {
                        btn2.TextID = R.MyInternationalizationString.Cool;
                    }
                    break;
                case 0x01:
                    if (btn != null)
                    {
                        btn.UnSelectedImagePath = "ACZalnetor/ACHeating.png";
                    }
                    if (btn2 != null)
                    {
                        btn2.TextID = R.MyInternationalizationString.Heating;
                    }
                    break;
                case 0x02:
                    if (btn != null)
                    {
                        btn.UnSelectedImagePath = "ACZalnetor/ACStroke.png";
                    }
                    if (btn2 != null)
                    {
                        btn2.TextID = R.MyInternationalizationString.Ventila;
                    }
                    break;
            }
        }
        /// <summary>
        /// Writes the set temperature with a degree sign and no unit, so 24 gives "24°".
        /// </summary>
        public void UpdateACSetTemperature(ACZalnetorLoop ac, Button btn, bool showTempType = true)
        {
            btn.Text = ac.SetTemperature.ToString() + "°";
        }

        /// <summary>
        /// Sends ReadACMode with the loop's LoopID as data, addressed by the loop's SubnetID and
        /// DeviceID.
        /// </summary>
        void ReadStatus(ACZalnetorLoop mAC)
        {
            Control.ControlBytesSend(Command.ReadACMode, mAC.SubnetID, mAC.DeviceID, new byte[] { mAC.LoopID }, SendCount.Three);
        }
        /// <summary>
        /// Sends the whole loop state from GetACSendBytes with SetACMode; send errors are
        /// swallowed, so the calling handler carries on.
        /// </summary>
        void SetACMode(ACZalnetorLoop mAC)
        {
            try
            {
                Control.ControlBytesSend(Command.SetACMode, mAC.SubnetID, mAC.DeviceID, mAC.GetACSendBytes(), SendCount.Three);
            }
            catch { }
        }
        /// <summary>
        /// A rename dialog prefilled with the loop name. Cancel only closes it. Save writes the
        /// text, empty or not, to the title and the loop, calls SaveMerrilEquipmentMessage on the
        /// home page, closes the dialog and shows a success alert.
        /// </summary>
        void ShowDialog(ACZalnetorLoop mACZalnetorLoop)
        {
            Dialog dialog = new Dialog();
            FrameLayout bodyFrameLayout = new FrameLayout
            {
                Gravity = Gravity.CenterHorizontal,
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(300),
                BackgroundColor = SkinStyle.Current.DialogColor,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 1,
            };
            dialog.AddChidren(bodyFrameLayout);


            EditText etDeviceName = new EditText
            {
                Y = Application.GetRealHeight(80),
                Gravity = Gravity.Center,
                Width = Application.GetRealWidth(350),
                Height = Application.GetRealHeight(70),
                Text = mACZalnetorLoop.Name,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor,
                Radius = 1,
                BorderWidth = 1,
                BorderColor = SkinStyle.Current.BorderColor,
            };
            bodyFrameLayout.AddChidren(etDeviceName);


            FrameLayout bottomFrameLayout = new FrameLayout
            {
                Y = Application.GetRealHeight(213),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.Black50Transparent,
            };
            bodyFrameLayout.AddChidren(bottomFrameLayout);

            Button texitCancel = new Button
            {
                Width = Application.GetRealWidth(250),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.cancel,
                TextColor = SkinStyle.Current.TextColor,
                BackgroundColor = SkinStyle.Current.ButtonColor,
            };
            bottomFrameLayout.AddChidren(texitCancel);
            texitCancel.MouseUpEventHandler += (sender, e) =>
            {
                dialog.Close();
            };

            // Placed one unit right of Cancel, so a 1-wide gap separates the two 250-wide buttons.
            Button texitSave = new Button
            {
                X = texitCancel.Right + 1,
                Width = Application.GetRealWidth(250),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.SAVE,
                TextColor = SkinStyle.Current.TextColor,
                BackgroundColor = SkinStyle.Current.ButtonColor,
            };
            bottomFrameLayout.AddChidren(texitSave);
            texitSave.MouseUpEventHandler += (sender, e) =>
            {
                titleBtn.Text = etDeviceName.Text;
                mACZalnetorLoop.Name = etDeviceName.Text;
                ACZalnetorHomePage.SaveMerrilEquipmentMessage();
                dialog.Close();
                new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.AmendTheSuccess), Language.StringByID(R.MyInternationalizationString.Close)).Show();
            };

            dialog.Show();
        }
    }
}
