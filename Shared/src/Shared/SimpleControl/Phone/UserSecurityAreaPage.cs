/*
 * Phone page for one security module. It shows the module's name and a tab strip that switches a
 * content area between an arm-mode panel and a sensor list, and it sends arm, disarm and bypass
 * commands to the device through Control.ControlBytesSendHasReturn. A caller constructs the page
 * with a SecurityModul and then calls ShowSecurityArea, which builds the layout and opens the arm
 * panel by default. Device exchanges run on Task.Run workers, their results reach the views
 * through Application.RunOnMainThread, and MainPage.Loading is shown around the longer exchanges.
 * The static curView points at the page last constructed, so the static UpdateStatus can push an
 * arm state received elsewhere into its mode buttons, and disarming first requires an eight-digit
 * keypad entry equal to UserConfig.Instance.ArmPW.
 */
using Shared;
using Shared.SimpleControl.R;
using System;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    public class UserSecurityAreaPage : FrameLayout
    {
        /// <summary>
        /// Page most recently constructed; the static UpdateStatus and UnSelectedStatus reach the
        /// buttons only through it. The constructor sets it and the back button clears it to null,
        /// so updates that arrive after leaving the page are dropped.
        /// </summary>
        static UserSecurityAreaPage curView;

        /// <summary>
        /// Area below the title row holding the background picture, the tab strip and the
        /// switchable content area. UpdateStatus loops over its children count, so ShowSecurityArea
        /// must have built it before an update is applied.
        /// </summary>
        FrameLayout BodyView = null;
        /// <summary>
        /// Module this page controls. Its SubnetID and DeviceID address every command, LoopID
        /// selects the area, and UpdateStatus compares all three before it accepts an update.
        /// </summary>
        SecurityModul sm = null;

        /// <summary>
        /// Mode buttons, created anew each time initArmView rebuilds the arm panel. One of them is
        /// marked selected to show the current arm state, and ControlArm ignores a tap on the
        /// button already selected.
        /// </summary>
        Button btnDay = null;
        Button btnAtNight = null;
        Button btnGoAway = null;
        Button btnVacation = null;
        Button btnReception = null;
        Button btnDisarm = null;

        /// <summary>
        /// Registers the new page as curView at once, so UpdateStatus can target it even before
        /// ShowSecurityArea has built the buttons.
        /// </summary>
        public UserSecurityAreaPage(SecurityModul fh)
        {
            sm = fh;
            curView = this;
            this.BackgroundColor = SkinStyle.Current.MainColor;
        }

        /// <summary>
        /// Clears the selected mark on all six mode buttons of curView. It needs curView to be
        /// non-null and initArmView to have created the buttons; callers then select the single
        /// button that matches the new state.
        /// </summary>
        public static void UnSelectedStatus()
        {


            curView.btnDay.IsSelected = false;
            curView.btnDisarm.IsSelected = false;
            curView.btnGoAway.IsSelected = false;
            curView.btnAtNight.IsSelected = false;
            curView.btnVacation.IsSelected = false;
            curView.btnReception.IsSelected = false;
        }

        /// <summary>
        /// Applies an arm state to the open page's mode buttons. The update is dropped when no page
        /// is open, or when SubnetID, DeviceID or LoopID differ from the page's module, so a state
        /// from another device or area leaves this page unchanged.
        /// </summary>
        public static void UpdateStatus(SecurityModul updataSM)
        {
            if (curView == null) return;

            if (curView.sm.SubnetID != updataSM.SubnetID)
                return;
            if (curView.sm.DeviceID != updataSM.DeviceID)
                return;
            if (curView.sm.LoopID != updataSM.LoopID)
                return;
            // The caller may run on any thread, including a worker, so the buttons are changed on
            // the main thread.
            Application.RunOnMainThread(() =>
            {
                // The clear-and-select body runs once per child of BodyView, and every pass
                // selects the same button. With no children, nothing changes.
                for (int i = 0; i < curView.BodyView.ChildrenCount; i++)
                {
                    try
                    {
                        UnSelectedStatus();
                        // Maps the AreaType code to a button, mirroring the codes ControlArm
                        // sends: 1 vacation, 2 away, 3 night, 4 reception, 5 day. Any other value,
                        // including the 6 that ControlArm sends for disarm, selects the disarm
                        // button.
                        switch (updataSM.AreaType)
                        {
                            case 0x01: //假期
                                curView.btnVacation.IsSelected = true;
                                break;
                            case 0x02: //離家
                                curView.btnGoAway.IsSelected = true;
                                break;
                            case 0x03: //在家
                                curView.btnAtNight.IsSelected = true;
                                break;
                            case 0x04: //接待
                                curView.btnReception.IsSelected = true;
                                break;
                            case 0x05:
                                curView.btnDay.IsSelected = true;
                                break;
                            default:
                                curView.btnDisarm.IsSelected = true;
                                break;
                        }

                    }
                    catch (Exception ex)
                    {
                        Utlis.WriteLine( "UserACPage " + ex.ToString());
                    }

                }
            });
        }

        /// <summary>
        /// Builds the whole page. A title row (name, logo, back button) occupies design heights 36
        /// to 126, and BodyView below it holds a 360-high picture, a 100-high tab strip and the
        /// content area. Call it once after construction; it ends by opening the arm panel, which
        /// also reads the current state from the device.
        /// </summary>
        public void ShowSecurityArea()
        {
            FrameLayout LineView = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
            };
            AddChidren(LineView);
            // Full-width name label centered in the title row. The logo and back buttons are added
            // after it, so they sit on top at the right and left.
            Button LableButton = new Button()
            {
                TextAlignment = TextAlignment.Center,
                Text = sm.Name,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,

            };
            LineView.AddChidren(LableButton);

            Button LogoButton = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
            };
            LineView.AddChidren(LogoButton);

            Button Back1Button = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            LineView.AddChidren(Back1Button);
            // Back steps the hosting PageLayout one page back and clears curView, so later
            // UpdateStatus calls stop touching this page's buttons.
            Back1Button.MouseUpEventHandler += (sender, e) =>
            {
                PageLayout on = Parent as PageLayout;
                on.PageIndex -= 1;
                curView = null;
            };

            // Takes the rest of the design height below the 36 offset and the 90 title row. For
            // example, if DesignHeight were 1136, it would be 1136 - 126 = 1010 design units
            // before scaling.
            BodyView = new FrameLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 36 - 90),
                Y = Application.GetRealHeight(36 + 90)
            };
            AddChidren(BodyView);
            ////top
            FrameLayout topView = new FrameLayout()
            {
                Height = Application.GetRealHeight(360),
                BackgroundImagePath = "Security/SecurityBackgoround.png",
            };
            BodyView.AddChidren(topView);
            FrameLayout centerView = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = topView.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            BodyView.AddChidren(centerView);

            // Takes what is left after the 126 above BodyView, the 360 picture and the 100 tab
            // strip. Both tab handlers clear and refill this one view, so only one panel is shown
            // at a time.
            FrameLayout contentView = new FrameLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - 360 - 100),
                Y = centerView.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            BodyView.AddChidren(contentView);

            // First tab, 320 wide at the left of the strip; the second tab starts 4 units to its
            // right.
            Button armButton = new Button()
            {
                Width = Application.GetRealWidth(320),

                BackgroundColor = SkinStyle.Current.SubtitleView,
                TextID = MyInternationalizationString.SecurityState,
                TextAlignment = TextAlignment.Center,

            };
            centerView.AddChidren(armButton);
            // Rebuilds the arm panel, which recreates the six mode buttons and reads the state
            // from the device again.
            armButton.MouseUpEventHandler += (sender, e) =>
            {

                initArmView(contentView);
            };
            ////SEP.drycontact
            Button drycontactButton = new Button()
            {
                X = armButton.Right + Application.GetRealWidth(4),
                Width = Application.GetRealWidth(320),
                //點擊sensor_status下的列表
                TextID = MyInternationalizationString.SensorState,
                TextAlignment = TextAlignment.Center,
                BackgroundColor = SkinStyle.Current.SubtitleView,

            };
            centerView.AddChidren(drycontactButton);
            // Replaces the content with the sensor list, which queries each sensor in turn.
            drycontactButton.MouseUpEventHandler += (sender, e) =>
            {

                showDrycontactList(contentView);
            };

            //default view
            initArmView(contentView);
        }

        /// <summary>
        /// Clears the content area and fills a vertical scroll list with one row per entry of
        /// sm.SensorList, in list order. The device reads run one after another on a worker thread.
        /// Each row is appended on the main thread right after its read, so rows appear
        /// progressively while the loading indicator shows.
        /// </summary>
        void showDrycontactList(FrameLayout cView)
        {
            cView.RemoveAll();


            VerticalScrolViewLayout contentView = new VerticalScrolViewLayout()
            {
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            cView.AddChidren(contentView);
            // The reads wait for replies, so they run off the main thread; the loading indicator
            // is started through the main thread because views are only touched there.
            Task.Run(() =>
            {
                try
                {
                    //讀取 Scurity drycontact 會讀取時間久所以顯示搜尋中
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Start("");
                    });
                    // Counts consecutive failed reads. After three in a row, the remaining sensors
                    // are not queried and their rows show the cached Status; a successful reply
                    // resets the count. For example, with sensors A to E where A, B and C get no
                    // reply, D and E are skipped, but if C had answered, D would be queried.
                    int IsError = 0;
                    foreach (var dr in sm.SensorList)
                    {
                        // Empty means the row shows Open or Close from dr.Status; otherwise this
                        // text replaces it. It is declared inside the loop, so each row's
                        // main-thread closure keeps its own value.
                        string btnTipString = "";
                        if (IsError < 3)
                        {
                            // Request payload is the area number, the sensor index and a zero
                            // byte. In the reply, byte 2 is stored as the sensor's Status and byte
                            // 3 as its ByPass flag, where 1 is shown as Bypass.
                            var resultB = Control.ControlBytesSendHasReturn(Command.ReadSecurityStatus, sm.SubnetID, sm.DeviceID,
                                new byte[] { dr.AreaNumber, dr.IndexOfScurity, 0x00 });
                            if (resultB != null)
                            {
                                IsError = 0;
                                dr.Status = resultB[2];
                                dr.ByPass = resultB[3];
                                if(resultB[3]==1)
                                {
                                    btnTipString = "Bypass";
                                }

                            }
                            else
                            {
                                // A null reply counts toward the failure limit, and the row reads
                                // not online.
                                IsError = IsError + 1;
                                btnTipString = Language.StringByID(MyInternationalizationString.NotOnline);

                            }
                        }
                        //顯示status
                        Application.RunOnMainThread(() =>
                        {
                            // Row 100 units high holding a type icon, the sensor name, the status
                            // text and a 3-unit divider at its bottom.
                            FrameLayout onItem = new FrameLayout()
                            {
                                Height = Application.GetRealHeight(100),
                                BackgroundColor = SkinStyle.Current.ViewColor,
                            };
                            contentView.AddChidren(onItem);
                            Button dTypeButton = new Button()
                            {
                                X = Application.GetRealWidth(10),
                                Y = Application.GetRealHeight(5),
                                Width = Application.GetRealWidth(95),
                                Height = Application.GetRealHeight(90)
                            };
                            onItem.AddChidren(dTypeButton);
                            // Icon by SensorType: 0 window, 1 door; 2 and any other value use the
                            // induction icon.
                            switch (dr.SensorType)
                            {
                                case 0:
                                    dTypeButton.UnSelectedImagePath = "Security/IconWindow.png";
                                    dTypeButton.SelectedImagePath = "Security/IconWindowOn.png";
                                    break;
                                case 1:
                                    dTypeButton.UnSelectedImagePath = "Security/IconDoor.png";
                                    dTypeButton.SelectedImagePath = "Security/IconDoorOn.png";
                                    break;
                                case 2:
                                default:
                                    dTypeButton.UnSelectedImagePath = "Security/IconInduction.png";
                                    dTypeButton.SelectedImagePath = "Security/IconInductionOn.png";
                                    break;
                            }
                            Button drycontactButton = new Button()
                            {
                                X = dTypeButton.Right + Application.GetRealWidth(5),
                                Width = Application.GetRealWidth(360),
                                TextAlignment = TextAlignment.NearCenter,
                                TextColor = SkinStyle.Current.TextColor1,
                                Text = dr.Name
                            };
                            onItem.AddChidren(drycontactButton);
                            Button btnStatus = new Button()
                            {
                                X = drycontactButton.Right + Application.GetRealWidth(5),
                                Width = Application.GetRealWidth(140),
                                TextAlignment = TextAlignment.Center,
                                TextColor = SkinStyle.Current.TextColor1,
                            };
                            onItem.AddChidren(btnStatus);
                            // Long press toggles the sensor's bypass on the device, and sensors
                            // with Status 2 ignore it. The flag in dr is flipped before sending
                            // and the new value is sent, so a sensor at ByPass 1 is sent 0 and one
                            // at 0 is sent 1.
                            btnStatus.MouseLongEventHandler += (sender, e) =>
                            {
                                if (dr.Status == 2)
                                    return;
                                MainPage.Loading.Start("");
                                // Written by the worker and read in the finally callback. It stays
                                // null when the send threw or no reply came.
                                byte[] byResult = null;                               
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        //bypass
                                        if (dr.ByPass == 1)
                                        {
                                            dr.ByPass = 0;
                                            byResult = Control.ControlBytesSendHasReturn(Command.SetSecurityByPass, sm.SubnetID, sm.DeviceID,
                                                new byte[] { dr.AreaNumber, dr.IndexOfScurity,dr.ByPass });
                                        }
                                        else
                                        {
                                            dr.ByPass = 1;
                                            byResult = Control.ControlBytesSendHasReturn(Command.SetSecurityByPass, sm.SubnetID, sm.DeviceID,
                                                new byte[] { dr.AreaNumber, dr.IndexOfScurity, dr.ByPass });
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                       Utlis.WriteLine( "Bypass " + ex.ToString());
                                    }
                                    finally
                                    {
                                        // Whatever the outcome, the result is shown and the
                                        // loading indicator hidden on the main thread.
                                        Application.RunOnMainThread(() =>
                                        {
                                           // 為null代表沒送出或是無回應
                                            if (byResult == null)
                                            {
                                                Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                                Language.StringByID(MyInternationalizationString.OperationFailed),
                                                Language.StringByID(MyInternationalizationString.Close));
                                                alert.Show();
                                            }
                                            else
                                            {
                                            // On success the status text is redrawn from the new
                                            // flag: Bypass when set, otherwise Open or Close from
                                            // the cached Status, the same rule the row used when
                                            // first built.
                                            if (dr.ByPass == 1)
                                            {
                                                btnStatus.Text = "Bypass";
                                            }
                                            else
                                            {
                                                if (dr.Status == 0)
                                                {
                                                    btnStatus.TextID = MyInternationalizationString.Close;
                                                }
                                                else
                                                {
                                                    btnStatus.TextID = MyInternationalizationString.Open;
                                                }
                                            }
                                            }
                                            MainPage.Loading.Hide();
                                        });

                                    }
                                });
                            };
                            //顯示開關狀態
                            if (btnTipString == "")
                            {
                                // Status 0 reads Close, and any other value reads Open.
                                if (dr.Status == 0)
                                {
                                    btnStatus.TextID = MyInternationalizationString.Close;
                                }
                                else
                                {
                                    btnStatus.TextID = MyInternationalizationString.Open;
                                }
                            }
                            else
                            {
                                btnStatus.Text = btnTipString;
                            }
                            Button LineButton = new Button()
                            {
                                Y = Application.GetRealHeight(97),
                                Height = Application.GetRealHeight(3),
                                BackgroundColor = SkinStyle.Current.White20Transparent
                            };
                            onItem.AddChidren(LineButton);

                        });
                    }
                }
                catch (Exception ex)
                {
                    Utlis.WriteLine("ShowDry" + ex.ToString());
                }
                finally
                {
                    // Hides the loading indicator even when a read throws, which ends the list at
                    // the row reached.
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                }


            });
        }

        /// <summary>
        /// Clears the content area and lays out six mode buttons in two rows of three: day, night
        /// and away on top, vacation, reception and disarm below. It then reads the current arm
        /// state of sm.LoopID from the device to mark one of them. The button fields are reassigned
        /// on each call, so the static helpers act on the newest set.
        /// </summary>
        void initArmView(FrameLayout contentView)
        {
            contentView.RemoveAll();
            // Left text padding for each mode button: 120 scaled height units on a tablet and 110
            // otherwise.
            Padding bP = (Application.DeviceType == Device.TabletPC) ? new Padding(Application.GetRealHeight(120), 0, 0, 0) : new Padding(Application.GetRealHeight(110), 0, 0, 0);

            btnDay = new Button()
            {
                X = Application.GetRealWidth(30),
                Y = Application.GetRealHeight(60),
                Width = Application.GetRealWidth(140),
                Height = Application.GetRealHeight(140),
                UnSelectedImagePath = "Security/Day.png",
                SelectedImagePath = "Security/DayOn.png",
                TextID = MyInternationalizationString.Day,
                Padding = bP,
                SelectedTextColor = SkinStyle.Current.SelectedColor,
                TextColor = SkinStyle.Current.TextColor1,
            };
            contentView.AddChidren(btnDay);
            // Each mode button sends its own code through ControlArm: day 5, night 3, away 2,
            // vacation 1, reception 4. These match the codes UpdateStatus maps back to buttons.
            btnDay.MouseUpEventHandler += (sender, e) =>
            {
                ControlArm(btnDay, 5);
            };
            //各种模式
            btnAtNight = new Button()
            {
                Gravity = Gravity.Right,
                Y = btnDay.Y,
                Width = Application.GetRealWidth(140),
                Height = Application.GetRealHeight(140),
                UnSelectedImagePath = "Security/Night.png",
                SelectedImagePath = "Security/NightOn.png",
                TextID = MyInternationalizationString.AtNight,
                SelectedTextColor = SkinStyle.Current.SelectedColor,
                TextColor = SkinStyle.Current.TextColor1,
                Padding = bP
            };
            contentView.AddChidren(btnAtNight);
            btnAtNight.MouseUpEventHandler += (sender, e) =>
            {
                //月光模式改變LOOP狀態
                ControlArm(btnAtNight, 3);
            };
            btnGoAway = new Button()
            {
                X = Application.GetRealWidth(470),
                Y = btnDay.Y,
                Width = Application.GetRealWidth(140),
                Height = Application.GetRealHeight(140),
                UnSelectedImagePath = "Security/Away.png",
                SelectedImagePath = "Security/AwayOn.png",
                TextID = MyInternationalizationString.GoAway,
                SelectedTextColor = SkinStyle.Current.SelectedColor,
                TextColor = SkinStyle.Current.TextColor1,
                Padding = bP
            };
            contentView.AddChidren(btnGoAway);
            btnGoAway.MouseUpEventHandler += (sender, e) =>
            {
                ControlArm(btnGoAway, 2);
            };
            btnVacation = new Button()
            {
                X = Application.GetRealWidth(30),
                Y = btnDay.Bottom + Application.GetRealHeight(50),
                Width = Application.GetRealWidth(140),
                Height = Application.GetRealHeight(140),
                UnSelectedImagePath = "Security/Vacation.png",
                SelectedImagePath = "Security/VacationOn.png",
                TextID = MyInternationalizationString.Vacation,
                SelectedTextColor = SkinStyle.Current.SelectedColor,
                TextColor = SkinStyle.Current.TextColor1,
                Padding = bP
            };
            contentView.AddChidren(btnVacation);
            btnVacation.MouseUpEventHandler += (sender, e) =>
            {
                ControlArm(btnVacation, 1);
            };
            btnReception = new Button()
            {
                Gravity = Gravity.Right,
                Y = btnVacation.Y,
                Width = Application.GetRealWidth(140),
                Height = Application.GetRealHeight(140),
                UnSelectedImagePath = "Security/Reception.png",
                SelectedImagePath = "Security/ReceptionOn.png",
                TextID = MyInternationalizationString.Reception,
                SelectedTextColor = SkinStyle.Current.SelectedColor,
                TextColor = SkinStyle.Current.TextColor1,
                Padding = bP
            };
            contentView.AddChidren(btnReception);
            btnReception.MouseUpEventHandler += (sender, e) =>
            {
                ControlArm(btnReception, 4);
            };
            btnDisarm = new Button()
            {
                X = Application.GetRealWidth(470),
                Y = btnVacation.Y,
                Width = Application.GetRealWidth(140),
                Height = Application.GetRealHeight(140),
                UnSelectedImagePath = "Security/Disarm.png",
                SelectedImagePath = "Security/DisarmOn.png",
                TextID = MyInternationalizationString.Disarm,
                SelectedTextColor = SkinStyle.Current.SelectedColor,
                TextColor = SkinStyle.Current.TextColor1,
                Padding = bP
            };
            contentView.AddChidren(btnDisarm);
            // Disarm does not call ControlArm directly; it first opens the password keypad over
            // this panel.
            btnDisarm.MouseUpEventHandler += (sender, e) =>
            {
                Disarm(contentView);
            };


            // Reads the current mode with the loop number as the only payload; byte 1 of the reply
            // is the area type. The result goes through UpdateStatus rather than setting a button
            // here, so the same device, loop and curView checks apply. A null reply leaves every
            // button unselected.
            Task.Run(() =>
            {
                try
                {
                    var resultBytes = Control.ControlBytesSendHasReturn(Command.ReadArm, sm.SubnetID, sm.DeviceID, new byte[] { sm.LoopID });
                    Application.RunOnMainThread(() =>
                    {

                        if (resultBytes != null)
                        {
                            sm.AreaType = resultBytes[1];
                            UpdateStatus(sm);
                        }
                    });
                }
                catch (Exception ex)
                {
                   Utlis.WriteLine( "arm : " + ex.ToString());
                }
                finally
                {
                    // Hides the shared loading indicator once the read ends, whether or not it
                    // succeeded.
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                }
            });
        }


        /// <summary>
        /// Sends SetArm with payload LoopID and armType and reports the outcome in an alert. A tap
        /// on the button already selected sends nothing. The reply must echo the requested mode in
        /// byte 1; only then are the other buttons cleared and btn selected. Code 6 is the disarm
        /// request and uses the disarm texts, and every other code uses the arm texts.
        /// </summary>
        void ControlArm(Button btn, byte armType)
        {
            //up 向server 下開關請求
            if (!btn.IsSelected)
            {
                // Started on the caller's thread, the main thread for button handlers, and hidden
                // in the finally block after the reply has been handled.
                MainPage.Loading.Start("");
                Task.Run(() =>
                {
                    try
                    {
                        var resultBytes = Control.ControlBytesSendHasReturn(Command.SetArm, sm.SubnetID, sm.DeviceID, new byte[] { sm.LoopID, armType });
                        Application.RunOnMainThread(() =>
                        {
                            // A null reply means no answer came back, and the alert reports the
                            // device as not online.
                            if (resultBytes == null)
                            {
                                //離線 時解除警報 不返回值
                                Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                 Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline),
                                 Language.StringByID(MyInternationalizationString.Close));
                                alert.Show();
                            }
                            else
                            {
                                if (armType == 0x06)
                                {
                                    if (resultBytes[1] == armType)
                                    {
                                        UnSelectedStatus();

                                        btn.IsSelected = true;
                                        Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                           Language.StringByID(MyInternationalizationString.TipDisarmSuccess),
                                           Language.StringByID(MyInternationalizationString.Close));
                                        alert.Show();
                                    }
                                    else
                                    {
                                        Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                         Language.StringByID(MyInternationalizationString.TipDisarmFail),
                                         Language.StringByID(MyInternationalizationString.Close));
                                        alert.Show();
                                    }

                                }
                                else
                                {
                                    //假如當下要修改的模式等於伺服器返回值則顯示模式改變完成
                                    if (resultBytes[1] == armType)
                                    {
                                        UnSelectedStatus();

                                        btn.IsSelected = true;

                                        Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                            Language.StringByID(MyInternationalizationString.TipArmSuccess),
                                            Language.StringByID(MyInternationalizationString.Close));
                                        alert.Show();
                                    }
                                    //若當下要更改的模式跟主機回覆的模式不同時，則顯示修改異常
                                    else
                                    {
                                        Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                         Language.StringByID(MyInternationalizationString.TipArmFail),
                                         Language.StringByID(MyInternationalizationString.Close));
                                        alert.Show();
                                    }

                                }

                            }
                        });

                    }
                    catch (Exception ex)
                    {
                       Utlis.WriteLine( "arm : " + ex.ToString());
                    }
                    finally
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                        });
                    }
                });
            }

        }

        /// <summary>
        /// Shows a password keypad as a new layer added to the given panel, on top of the mode
        /// buttons. Digits are collected in pwString, shown masked and capped at eight. Confirm
        /// sends disarm code 6 through ControlArm only when the entry equals
        /// UserConfig.Instance.ArmPW. Cancel or a correct entry removes the layer; a wrong entry
        /// clears the digits and keeps the layer open.
        /// </summary>
        void Disarm(FrameLayout securityTypeView)
        {
            FrameLayout contentView = new FrameLayout()
            {
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            securityTypeView.AddChidren(contentView);
            //輸入解除密碼
            Button NameButton = new Button()
            {
                X = Application.GetRealWidth(40),
                Y = Application.GetRealHeight(20),
                Width = Application.GetRealWidth(600),
                Height = Application.GetRealHeight(80),
                TextID = MyInternationalizationString.PleaseEnterPassword,
                TextAlignment = TextAlignment.NearCenter,
            };
            contentView.AddChidren(NameButton);

            // Entered digits, shared by the keypad, clear and confirm handlers through closure
            // capture.
            string pwString = "";;
            // Eight dash placeholders; each entered digit replaces one with a star.
            Button btnPW = new Button()
            {
                Y = NameButton.Bottom,
                Height = Application.GetRealHeight(70),
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 34,
                Text = "- - - - - - - -"
            };
            contentView.AddChidren(btnPW);

            FrameLayout topView = new FrameLayout()
            {
                X = Application.GetRealWidth(25),
                Y = btnPW.Bottom,
                Height = Application.GetRealHeight(120 * 2),
            };
            contentView.AddChidren(topView);
            // Running key number from 1 to 10, used for the image names and the key's Tag.
            int tempI = 1;

            FrameLayout bottomView = new FrameLayout()
            {
                Y = topView.Bottom + Application.GetRealHeight(20),
                Height = Application.GetRealHeight(140),
            };
            contentView.AddChidren(bottomView);
            // Labelled cancel until a digit is entered, then clear. The label decides what a tap
            // does.
            Button btnClear = new Button()
            {
                X = Application.GetRealWidth(40),
                Y = Application.GetRealHeight(20),
                Width = Application.GetRealWidth(250),
                Height = Application.GetRealHeight(80),
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.cancel,
                BackgroundColor = SkinStyle.Current.ButtonColor1,
                SelectedBackgroundColor = SkinStyle.Current.ButtonColor1,
                BorderColor = SkinStyle.Current.Transparent,
                TextColor = SkinStyle.Current.DialogTextColor,
                BorderWidth = 0,
                Radius = 5
            };
            bottomView.AddChidren(btnClear);
            Button btnSave = new Button()
            {

                X = btnClear.Right + Application.GetRealWidth(70),
                Y = Application.GetRealHeight(20),
                Width = Application.GetRealWidth(250),
                Height = Application.GetRealHeight(80),
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.confirm,
                BackgroundColor = SkinStyle.Current.ButtonColor1,
                SelectedBackgroundColor = SkinStyle.Current.ButtonColor1,
                BorderColor = SkinStyle.Current.Transparent,
                TextColor = SkinStyle.Current.DialogTextColor,
                BorderWidth = 0,
                Radius = 5
            };
            bottomView.AddChidren(btnSave);

            // Two rows of five keys, each 120 units square. Key number is row times 5 plus column
            // plus 1, so row 0 holds 1 to 5 and row 1 holds 6 to 10; row 1, column 4 gives 10.
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < 5; i++)
                {
                    string unString = "TV/TV2_" + tempI.ToString();
                    string SeString = "TV/TV2_" + tempI.ToString() + "_on";
                    Button numberButton = new Button()
                    {
                        X = Application.GetRealWidth(120 * i),
                        Y = Application.GetRealHeight(120 * j),
                        Width = Application.GetRealWidth(120),
                        Height = Application.GetRealHeight(120),
                        UnSelectedImagePath = unString + ".png",
                        SelectedImagePath = SeString + ".png",
                    };
                    numberButton.Tag = tempI;
                    topView.AddChidren(numberButton);
                    // Press and release switch the key's image to give touch feedback.
                    numberButton.MouseDownEventHandler += (sender2, e2) =>
                    {
                        numberButton.IsSelected = true;
                    };
                    // Appends one digit unless eight are already held, and switches the cancel
                    // button to clear.
                    numberButton.MouseUpEventHandler += (sender2, e2) =>
                    {
                        numberButton.IsSelected = false;
                        btnClear.TextID = MyInternationalizationString.Clear;
                        //依目前字串長短補上*號
                        if (pwString.Length != 8)
                        {
                            string temp = numberButton.Tag.ToString();
                            // Key 10 enters the digit 0, so the keys cover 0 to 9.
                            if (temp == "10") { temp = "0"; }
                            pwString += temp;
                            string show = "";
                            // Rebuilds the mask from the length, one star or dash plus a space per
                            // position. After three digits it reads "* * * - - - - - ".
                            for (int t = 0; t < 8; t++)
                            {
                                if (t < pwString.Length)
                                {
                                    show += "* ";
                                }
                                else
                                {
                                    show += "- ";
                                }
                            }
                            btnPW.Text = show;
                            //若字串數量夠的話可保存
                            if (pwString.Length == 8)
                            {
                                // Confirm is enabled and marked selected once the eighth digit is
                                // entered.
                                btnSave.IsSelected = btnSave.Enable = true;
                            }
                        }

                    };
                    tempI += 1;
                }
            }

            // In clear mode it empties the entry, resets the mask, disables confirm and returns to
            // cancel. In cancel mode it closes the keypad layer without sending anything.
            btnClear.MouseUpEventHandler += (sender2, e2) =>
            {
                if (btnClear.TextID == MyInternationalizationString.Clear)
                {
                    pwString = "";
                    btnPW.Text = "- - - - - - - -";
                    //保存無法點擊
                    btnSave.IsSelected = btnSave.Enable = false;
                    btnClear.TextID = MyInternationalizationString.cancel;
                }
                else
                {
                    contentView.RemoveFromParent();
                }

            };
            // Does nothing below eight digits. A matching password closes the layer before
            // ControlArm runs, so the result alert shows over the mode buttons. ControlArm sends
            // nothing if the disarm button is already selected.
            btnSave.MouseUpEventHandler += (sender2, e2) =>
            {
                //結果
                if (pwString.Length == 8)
                {
                    if (pwString == UserConfig.Instance.ArmPW)
                    {
                        pwString = "";
                        btnPW.Text = "- - - - - - - -";
                        contentView.RemoveFromParent();
                        ControlArm(btnDisarm, 6);
                    }
                    else
                    {
                        // A wrong password shows an alert and resets the entry. Confirm stays
                        // enabled, but the length check blocks it until eight new digits are
                        // entered.
                        Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip),
                        Language.StringByID(MyInternationalizationString.PasswordIsError),
                        Language.StringByID(MyInternationalizationString.Close));
                        alert.Show();

                        pwString = "";
                        btnPW.Text = "- - - - - - - -";
                    }
                }

            };
        }
    }
}
