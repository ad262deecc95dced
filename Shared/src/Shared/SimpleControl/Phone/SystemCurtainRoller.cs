/*
 * Builds the settings page for a roller curtain motor and wires every control to commands
 * addressed by the curtain's subnet and device IDs. The header lets the user go back a page and,
 * outside mix-box mode, rename the loop on the device. The scroll area below holds hold-to-run
 * motor buttons, a rotation toggle, a two-step installation routine with fine-tune dialogs, and
 * up/stop/down test buttons. The rename and the fine-tune repeats run on background tasks and post
 * their UI work back to the main thread. The installation steps are coordinated only through the
 * local initOk flag and the Enable/Visible states of their buttons.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl.R;
using Msg = Shared.SimpleControl.R.MyInternationalizationString;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Full-screen frame whose children are all created by SystemCurtainRollerShow. It is meant to
    /// sit directly inside a PageLayout, because the back button steps that parent's page index.
    /// </summary>
    public class SystemCurtainRoller : FrameLayout
    {
        /// <summary>
        /// Scrollable area under the header that holds every setting section. It is assigned only
        /// by SystemCurtainRollerShow, so it is null before that call; a later call replaces the
        /// reference while the older view stays a child.
        /// </summary>
        public VerticalScrolViewLayout VerticalScrolViewBottom;
        /// <summary>
        /// Adds every control of the page to this layout and attaches its handlers. The handlers
        /// capture curtainRoller and common in closures, so later taps act on the same device
        /// object. The method reads this.Height to size the scroll area, so the frame needs its
        /// final height before the call. Each call appends a new set of children rather than
        /// replacing the old ones.
        /// </summary>
        public void SystemCurtainRollerShow(CurtainRoller curtainRoller, Common common)
        {

            //头部
            var layoutHead = new RowLayout()
            {
                Height = Application.GetRealHeight(100),
                Width = LayoutParams.MatchParent,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            this.AddChidren(layoutHead);

            //返回
            var btnBackHead = new Button()
            {
                X = Application.GetRealWidth(0),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.Left
            };
            btnBackHead.MouseUpEventHandler += (sender, e) =>
            {
                // The as-cast gives null when the parent is not a PageLayout, and the next line
                // then throws. Going back means lowering that parent's page index by one.
                var page = this.Parent as PageLayout;
                page.PageIndex--;
            };
            layoutHead.AddChidren(btnBackHead);

            //名称
            var textNameHead = new EditText()
            {
                X = Application.GetRealWidth(4) + btnBackHead.Right,
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(400),
                Text = curtainRoller.Name,
                Gravity = Gravity.Left,
                TextAlignment = TextAlignment.CenterLeft,
                BackgroundColor = SkinStyle.Current.Transparent,
                SelectedBackgroundColor = SkinStyle.Current.SysEditBox,
                Enable = false,
                TextColor = SkinStyle.Current.TextColor1
            };
            // The name field starts disabled and becomes editable only while the edit button is
            // selected.
            layoutHead.AddChidren(textNameHead);

            //编辑
            var buttonEidtorName = new Button()
            {
                X = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(100),
                Width = Application.GetRealWidth(67),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
                Gravity = Gravity.Left
            };
            // In mix-box mode the edit button is never added, so renaming is not offered there,
            // even though its handler is still attached below.
            if (!common.isMixBox)
            {
                layoutHead.AddChidren(buttonEidtorName);
            }
            // The button works as a two-state toggle held in IsSelected. The first tap unlocks the
            // name field; the second tap locks it again and writes the trimmed text to the device.
            buttonEidtorName.MouseUpEventHandler += (sender, e) =>
            {
                if (buttonEidtorName.IsSelected)
                {
                    // Loading is shown before any network work and is hidden on each exit of the
                    // background task: offline on the read, success on the write, and failure on
                    // the write.
                    MainPage.Loading.Start();
                    // Field and button are reset before the send so the field is locked while the
                    // request runs. If the write fails, the typed text stays in the field but the
                    // stored name is unchanged.
                    textNameHead.IsSelected = textNameHead.Enable = buttonEidtorName.IsSelected = false;
                    // The name is encoded as GB2312 on the UI thread. A character that needs two
                    // bytes counts twice toward the 20-byte limit applied below.
                    byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(textNameHead.Text.Trim());
                    // Two device round trips follow, read and then write, so they run off the UI
                    // thread. Every UI change inside is posted back with RunOnMainThread.
                    Task.Run(() =>
                    {
                        // Reads the current loop-info record for this big class, small class and
                        // loop. Its reply becomes the body of the write request, so every byte
                        // except the name region is sent back exactly as read.
                        byte[] obj = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, curtainRoller.SubnetID, curtainRoller.DeviceID,
                                                                          new byte[] { curtainRoller.BigClass, curtainRoller.MinClass, curtainRoller.LoopID });
                        // A null reply is treated as the device being offline: show the alert,
                        // hide loading, and return without writing.
                        if (obj == null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                          Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline),
                                          Language.StringByID(MyInternationalizationString.Close)).Show();
                                MainPage.Loading.Hide();
                            });
                            return;
                        }
                        // The name buffer is a fixed 20 bytes and starts zero-filled, so shorter
                        // names end up padded with zero bytes.
                        byte[] remake1Bytes = new byte[20];
                        // Copies at most 20 bytes. A 6-byte name fills indexes 0 to 5 and leaves 6
                        // to 19 as zeros; a 26-byte name is cut to its first 20 bytes.
                        Array.Copy(remakeBytes, 0, remake1Bytes, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                        // Overwrites reply bytes 3 through 22 with the padded name and leaves
                        // bytes 0 to 2 as returned by the read. The copy length is always 20, so
                        // the reply must hold at least 23 bytes or Array.Copy throws.
                        Array.Copy(remake1Bytes, 0, obj, 3, 20 < remake1Bytes.Length ? 20 : remake1Bytes.Length);
                        // Any non-null reply to the write counts as success, and only then is the
                        // new name applied locally.
                        if (Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, curtainRoller.SubnetID, curtainRoller.DeviceID, obj) != null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                // The in-memory name and the saved file change only after the
                                // device has accepted the write, which keeps the local copy in
                                // step with the device.
                                curtainRoller.Name = textNameHead.Text.Trim();
                                // Persists the whole device object under its loop number as text;
                                // loop 4, for example, is saved under the key 4.
                                FileUtils.SaveEquipmentMessage(curtainRoller, curtainRoller.LoopID.ToString());
                                MainPage.Loading.Hide();
                            });
                        }
                        else
                        {
                            // A null reply to the write shows the same offline alert as a failed
                            // read.
                            Application.RunOnMainThread(() =>
                            {
                                new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                          Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline),
                                          Language.StringByID(MyInternationalizationString.Close)).Show();
                                MainPage.Loading.Hide();
                            });

                        }
                    });
                }
                else
                {
                    // Entering edit mode selects both controls and enables the field so the user
                    // can type.
                    textNameHead.IsSelected = buttonEidtorName.IsSelected = textNameHead.Enable = true;
                }
            };

            //垂直滚动层
            VerticalScrolViewBottom = new VerticalScrolViewLayout()
            {
                Y = Application.GetRealHeight(100),
                Height = this.Height - layoutHead.Height,
                Width = LayoutParams.MatchParent,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            // Sits 100 scaled units down, directly under the header, and its height is this.Height
            // minus the header height.
            this.AddChidren(VerticalScrolViewBottom);

            //电机行程方向
            var btnMotorTravelDirection = new Button()
            {
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(50),
                X = Application.GetRealWidth(55),
                Y = Application.GetRealHeight(20),
                TextID = MyInternationalizationString.MotorTravelDirection,
                TextAlignment = TextAlignment.CenterLeft,
                TextColor = SkinStyle.Current.TextColor1
            };
            // Section title for the direction buttons. A successful first installation save also
            // clears its selected state.
            VerticalScrolViewBottom.AddChidren(btnMotorTravelDirection);
            var btnMotorInstallationLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(180),
            };
            VerticalScrolViewBottom.AddChidren(btnMotorInstallationLayout);

            //电机-正
            var MotorForward = new Button()
            {
                Width = Application.GetRealWidth(130),
                Height = Application.GetRealHeight(50),
                X = Application.GetRealWidth(120),
                Y = Application.GetRealHeight(20),
                TextID = MyInternationalizationString.Up,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor
            };
            btnMotorInstallationLayout.AddChidren(MotorForward);
            // Hold-to-run control. Pressing sends the loop number with 1 and releasing sends the
            // same loop with 0, so the command to move lasts only while the button is held.
            MotorForward.MouseUpEventHandler += (sender, e) =>
             {
                 MotorForward.IsSelected = false;
                 // Both press and release pass SendCount.Three and a null last argument, and
                 // neither inspects any result.
                 Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID, new byte[] { curtainRoller.LoopID, 0 }, SendCount.Three, null);
             };
            // The press sets the highlight and the release handler above clears it, so the
            // selected look lasts as long as the press.
            MotorForward.MouseDownEventHandler += (sender, e) =>
            {
                MotorForward.IsSelected = true;
                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID, new byte[] { curtainRoller.LoopID, 1 }, SendCount.Three, null);
            };

            //电机-负
            var MotorBackforward = new Button()
            {
                Width = Application.GetRealWidth(130),
                Height = Application.GetRealHeight(50),
                X = MotorForward.Right + Application.GetRealWidth(130),
                Y = Application.GetRealHeight(20),
                TextID = MyInternationalizationString.Down,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor
            };
            btnMotorInstallationLayout.AddChidren(MotorBackforward);
            // Mirrors the up button, except that the press sends 2 instead of 1; release sends the
            // same 0.
            MotorBackforward.MouseUpEventHandler += (sender, e) =>
            {
                MotorBackforward.IsSelected = false;
                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID, new byte[] { curtainRoller.LoopID, 0 }, SendCount.Three, null);
            };
            MotorBackforward.MouseDownEventHandler += (sender, e) =>
            {
                MotorBackforward.IsSelected = true;
                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID, new byte[] { curtainRoller.LoopID, 2 }, SendCount.Three, null);
            };

            //电机换向
            var btnMotorRotationChange = new Button()
            {
                X = MotorForward.X,
                Y = MotorForward.Bottom + Application.GetRealHeight(30),
                Width = Application.GetRealWidth(390),
                Height = Application.GetRealHeight(50),
                TextID = MyInternationalizationString.SwicthingMotorRotation,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor
            };
            btnMotorInstallationLayout.AddChidren(btnMotorRotationChange);
            // Release only clears the highlight, because the rotation change is sent on press.
            btnMotorRotationChange.MouseUpEventHandler += (sender, e) =>
            {
                btnMotorRotationChange.IsSelected = false;
            };
            btnMotorRotationChange.MouseDownEventHandler += (sender, e) =>
            {
                btnMotorRotationChange.IsSelected = true;
                // Toggles the stored rotation: 1 becomes 0, and 0 or any other value becomes 1, so
                // a stored 2 becomes 1.
                if (curtainRoller.MotorRotation == 0x01)
                {
                    curtainRoller.MotorRotation = 0X00;
                }
                else
                {
                    curtainRoller.MotorRotation = 0X01;
                }
                Utlis.WriteLine("MotorRotation ==" + curtainRoller.MotorRotation.ToString());
                // Sends a nine-byte user-setting payload with the rotation in the first byte and
                // zeros in the other eight. The local MotorRotation has already changed before
                // this send, whatever its outcome.
                Control.ControlBytesSend(Command.CommandCurtainUserseting, curtainRoller.SubnetID, curtainRoller.DeviceID,
                                                      new byte[] { curtainRoller.MotorRotation, 0X00, 0x00, 0X00, 0x00, 0x00, 0X00, 0x00, 0x00 }, SendCount.Three, null);
            };

            //安装调试
            var btnInstallationDebuggingTitle = new Button()
            {
                Width = Application.GetRealWidth(390),
                Height = Application.GetRealHeight(50),
                X = Application.GetRealWidth(55),
                TextID = MyInternationalizationString.Initialinstallationsettings,
                TextAlignment = TextAlignment.CenterLeft,
                TextColor = SkinStyle.Current.TextColor1
            };
            VerticalScrolViewBottom.AddChidren(btnInstallationDebuggingTitle);
            var btnInstallationDebuggingLayout = new FrameLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(180),
            };
            VerticalScrolViewBottom.AddChidren(btnInstallationDebuggingLayout);
            // Starting button of the installation routine. It stays shown until the device
            // confirms the start, then hides while the up and down buttons take its place.
            var btnInstallationDebugging = new Button()
            {
                X = MotorForward.X,
                Width = Application.GetRealWidth(390),
                Height = Application.GetRealHeight(70),
                TextID = MyInternationalizationString.InitializationSettings,
                TextAlignment = TextAlignment.Center,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor
            };
            btnInstallationDebuggingLayout.AddChidren(btnInstallationDebugging);
            // This hint and the two direction buttons below start hidden and disabled. They are
            // shown together once a start is confirmed and hidden together when a round completes.
            var btnTipInit = new Button()
            {
                X = MotorForward.X,
                Width = Application.GetRealWidth(390),
                Height = Application.GetRealHeight(40),
                TextID = MyInternationalizationString.LongPressConfigurationHeight,
                Visible = false,
                TextAlignment = TextAlignment.CenterLeft
            };
            btnInstallationDebuggingLayout.AddChidren(btnTipInit);
            var btnInitUp = new Button()
            {
                Width = Application.GetMinRealAverage(170),
                Height = Application.GetMinRealAverage(120),
                X = Application.GetRealWidth(120),
                Y = Application.GetRealHeight(50),
                TextID = MyInternationalizationString.Up,
                TextAlignment = TextAlignment.Center,
                Enable = false,
                Visible = false,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 1,
                Radius = 5
            };
            btnInstallationDebuggingLayout.AddChidren(btnInitUp);
            var btnInitDown = new Button()
            {
                Width = Application.GetMinRealAverage(170),
                Height = Application.GetMinRealAverage(120),
                X = btnInitUp.Right + Application.GetRealWidth(50),
                Y = Application.GetRealHeight(50),
                TextID = MyInternationalizationString.Down,
                TextAlignment = TextAlignment.Center,
                Enable = false,
                Visible = false,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 1,
                Radius = 5
            };
            btnInstallationDebuggingLayout.AddChidren(btnInitDown);

            // Shared by the up and down save handlers. False means no save has succeeded yet in
            // the current round; true means one has, and the next successful save completes the
            // round and sets it back to false.
            var initOk = false;

            // Pressing sends the loop number with 1, the same as the motor up button. A reply is
            // requested but not examined.
            btnInitUp.MouseDownEventHandler += (sender, e) =>
            {
                btnInitUp.IsSelected = true;
                Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID,
                                                  new byte[] { curtainRoller.LoopID, 0x01 });
            };

            //上行给安装模式  结束安装
            btnInitUp.MouseUpEventHandler += (sender, e) =>
            {
                // Release sends the fixed first byte 33 with 1. A fine-tune dialog then opens, and
                // its buttons keep sending that first byte with 1 or 2.
                btnInitUp.IsSelected = false;
                Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID,
                                                  new byte[] { 33, 0x01 });


                // A new dialog with its own controls and its own sendFlag is built on every
                // release, so nothing from an earlier dialog carries over except initOk.
                var dialog = new Dialog()
                {
                    BackgroundColor = SkinStyle.Current.TextColor1,
                    Width = Application.GetRealWidth(480),
                    Height = Application.GetRealHeight(480)
                };
                var widFind = Application.GetRealWidth(420);
                var siglenTitle = new Button()
                {
                    Width = dialog.Width,
                    Height = Application.GetRealHeight(85),
                    BackgroundColor = SkinStyle.Current.TitileView,
                    TextID = MyInternationalizationString.FineTune,
                    TextAlignment = TextAlignment.Center,
                    Radius = 1
                };
                dialog.AddChidren(siglenTitle);


                //上行
                var btnFineTuneUp = new Button()
                {
                    X = Application.GetRealWidth(30),
                    Y = Application.GetRealHeight(125),
                    Width = widFind,
                    Height = Application.GetRealHeight(65),
                    TextID = MyInternationalizationString.Up,
                    TextAlignment = TextAlignment.Center,
                    BackgroundColor = SkinStyle.Current.ButtonColor,
                    SelectedBackgroundColor = SkinStyle.Current.SelectedColor
                };
                dialog.AddChidren(btnFineTuneUp);
                // Time of the last repeated send. Both fine-tune buttons of this dialog share it,
                // so the 200 ms spacing holds across them. Starting at MinValue makes the first
                // press send at once.
                var sendFlag = DateTime.MinValue;
                btnFineTuneUp.MouseUpEventHandler += (sender1, e1) =>
                {
                    btnFineTuneUp.IsSelected = false;
                };
                // Pressing starts a background loop that runs while IsSelected stays true.
                // Releasing clears IsSelected, which ends the loop at its next check.
                btnFineTuneUp.MouseDownEventHandler += (sender1, e1) =>
                {
                    btnFineTuneUp.IsSelected = true;
                    //循环发送
                    Task.Run(() =>
                    {
                        while (btnFineTuneUp.IsSelected)
                        {
                            // Sends only when more than 200 ms have passed since the last send. A
                            // send at 0 ms is followed by the next one at the first check after
                            // 200 ms, so a one-second hold gives at most five sends.
                            if ((DateTime.Now - sendFlag).TotalMilliseconds > 200)
                            {
                                Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID,
                                                                  new byte[] { 33, 0x01 });
                                // The timestamp is taken after the call returns, so the time spent
                                // waiting for a reply adds to the spacing.
                                sendFlag = DateTime.Now;
                            }
                        }
                    });
                };

                //下行
                var btnFineTuneDown = new Button()
                {
                    X = Application.GetRealWidth(30),
                    Y = btnFineTuneUp.Y + btnFineTuneUp.Height + Application.GetRealHeight(50),
                    Width = widFind,
                    Height = Application.GetRealHeight(65),
                    TextID = MyInternationalizationString.Down,
                    TextAlignment = TextAlignment.Center,
                    BackgroundColor = SkinStyle.Current.ButtonColor,
                    SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                };
                dialog.AddChidren(btnFineTuneDown);
                btnFineTuneDown.MouseUpEventHandler += (sender1, e1) =>
                {
                    btnFineTuneDown.IsSelected = false;
                };
                // Same repeat loop as the up button, with 2 as the second byte.
                btnFineTuneDown.MouseDownEventHandler += (sender1, e1) =>
                {
                    btnFineTuneDown.IsSelected = true;
                    //循环发送
                    Task.Run(() =>
                    {
                        while (btnFineTuneDown.IsSelected)
                        {
                            if ((DateTime.Now - sendFlag).TotalMilliseconds > 200)
                            {
                                Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID,
                                                                  new byte[] { 33, 0x02 });
                                sendFlag = DateTime.Now;
                            }
                        }
                    });
                };


                // The save bar sits at the bottom of the dialog: dialog height 480 minus bar
                // height 85, in the same scaled units.
                var siglenOk = new Button()
                {
                    Width = Application.GetRealWidth(480),
                    Height = Application.GetRealHeight(85),
                    BackgroundColor = SkinStyle.Current.TitileView,
                    Y = Application.GetRealHeight(480) - Application.GetRealHeight(85),
                    TextID = MyInternationalizationString.SAVE,
                    TextAlignment = TextAlignment.Center,
                    Radius = 1
                };
                siglenOk.MouseUpEventHandler += (s, e1) =>
                {
                    // The up path sends the finish command with payload 3; the down path sends 2.
                    var revice = Control.ControlBytesSendHasReturn(Command.UpdataCurtainLocalFinish, curtainRoller.SubnetID, curtainRoller.DeviceID,
                                                                    new byte[] { 0x03 });
                    // A reply of at least 2 bytes counts as success. A shorter reply or no reply
                    // changes nothing, and the dialog just closes.
                    if (revice != null && revice.Length >= 2)
                    {
                        if (revice != null)
                        {
                            // Disables the up button so this direction cannot be saved again in
                            // the current round.
                            btnInitUp.Enable = false;
                            // The first successful save of a round only records progress; the
                            // second, from either direction, completes the round.
                            if (!initOk)
                            {
                                initOk = true;
                                btnMotorTravelDirection.IsSelected = false;
                            }
                            else
                            {
                                // Completion sends the progress loop number with 0xee and brings
                                // back the start button. It then hides the hint and both direction
                                // buttons, reports success, and resets initOk for the next round.
                                Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID,
                                                                  new byte[] { curtainRoller.ProgressLoopID, 0xee });
                                btnInstallationDebugging.Enable = btnInstallationDebugging.Visible = true;
                                btnTipInit.Visible = btnInitUp.Enable = btnInitDown.Enable = btnInitDown.Visible = btnInitUp.Visible = false;
                                new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                          Language.StringByID(MyInternationalizationString.ThePerationWasSuccessful),
                                          Language.StringByID(MyInternationalizationString.Confrim)).Show();
                                initOk = false;
                            }
                        }
                    }

                    // The dialog closes after every save tap, whether it succeeded or not.
                    dialog.Close();


                };
                dialog.AddChidren(siglenOk);
                dialog.Show();
            };

            //下行
            btnInitDown.MouseDownEventHandler += (sender, e) =>
            {
                btnInitDown.IsSelected = true;
                // The down press mirrors the up press, with 2 as the second byte.
                Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID,
                                                  new byte[] { curtainRoller.LoopID, 0x02 });
            };


            //下行安装---结束安装
            btnInitDown.MouseUpEventHandler += (sender, e) =>
            {
                btnInitDown.IsSelected = false;
                // Release sends the fixed first byte 33 with 2, then opens a fine-tune dialog
                // built the same way as on the up path.
                Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID,
                                                               new byte[] { 33, 02 });


                var dialog = new Dialog()
                {
                    BackgroundColor = SkinStyle.Current.TextColor1,
                    Width = Application.GetRealWidth(480),
                    Height = Application.GetRealHeight(480)
                };
                var widFind = Application.GetRealWidth(420);
                var siglenTitle = new Button()
                {
                    Width = dialog.Width,
                    Height = Application.GetRealHeight(85),
                    BackgroundColor = SkinStyle.Current.TitileView,
                    TextID = MyInternationalizationString.FineTune,
                    TextAlignment = TextAlignment.Center,
                    Radius = 1
                };
                dialog.AddChidren(siglenTitle);


                var btnFineTuneUp = new Button()
                {
                    X = Application.GetRealWidth(30),
                    Y = Application.GetRealHeight(125),
                    Width = widFind,
                    Height = Application.GetRealHeight(65),
                    TextID = MyInternationalizationString.Up,
                    TextAlignment = TextAlignment.Center,
                    BackgroundColor = SkinStyle.Current.ButtonColor,
                    SelectedBackgroundColor = SkinStyle.Current.SelectedColor
                };
                dialog.AddChidren(btnFineTuneUp);
                // Separate timestamp for this dialog, shared by its two fine-tune buttons.
                var sendFlag = DateTime.MinValue;
                btnFineTuneUp.MouseUpEventHandler += (sender1, e1) =>
                {
                    btnFineTuneUp.IsSelected = false;
                };
                btnFineTuneUp.MouseDownEventHandler += (sender1, e1) =>
                {
                    btnFineTuneUp.IsSelected = true;
                    //循环发送
                    Task.Run(() =>
                    {
                        while (btnFineTuneUp.IsSelected)
                        {
                            if ((DateTime.Now - sendFlag).TotalMilliseconds > 200)
                            {
                                Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID,
                                                                  new byte[] { 33, 01 });
                                sendFlag = DateTime.Now;
                            }
                        }
                    });
                };

                //下行
                var btnFineTuneDown = new Button()
                {
                    X = Application.GetRealWidth(30),
                    Y = btnFineTuneUp.Y + btnFineTuneUp.Height + Application.GetRealHeight(50),
                    Width = widFind,
                    Height = Application.GetRealHeight(65),
                    TextID = MyInternationalizationString.Down,
                    TextAlignment = TextAlignment.Center,
                    BackgroundColor = SkinStyle.Current.ButtonColor,
                    SelectedBackgroundColor = SkinStyle.Current.SelectedColor
                };
                dialog.AddChidren(btnFineTuneDown);
                btnFineTuneDown.MouseUpEventHandler += (sender1, e1) =>
                {
                    btnFineTuneDown.IsSelected = false;
                };
                btnFineTuneDown.MouseDownEventHandler += (sender1, e1) =>
                {
                    btnFineTuneDown.IsSelected = true;
                    //循环发送
                    Task.Run(() =>
                    {
                        while (btnFineTuneDown.IsSelected)
                        {
                            if ((DateTime.Now - sendFlag).TotalMilliseconds > 200)
                            {
                                Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID,
                                                                  new byte[] { 33, 02 });
                                sendFlag = DateTime.Now;
                            }
                        }
                    });
                };


                var siglenOk = new Button()
                {
                    Width = Application.GetRealWidth(480),
                    Height = Application.GetRealHeight(85),
                    Y = Application.GetRealHeight(480) - Application.GetRealHeight(85),
                    BackgroundColor = SkinStyle.Current.TitileView,
                    TextID = MyInternationalizationString.SAVE,
                    TextAlignment = TextAlignment.Center,
                    Radius = 1
                };
                siglenOk.MouseUpEventHandler += (s, e1) =>
                {

                    // The down path finishes with payload 2. The checks that follow match the up
                    // path, with null tested before length.
                    var revice = Control.ControlBytesSendHasReturn(Command.UpdataCurtainLocalFinish, curtainRoller.SubnetID, curtainRoller.DeviceID,
                                                                    new byte[] { 0x02 });

                    if (revice != null)
                    {
                        if (revice.Length >= 2)
                        {
                            // Disables the down button for the rest of the round; the up button
                            // stays usable until its own save succeeds.
                            btnInitDown.Enable = false;
                            if (!initOk)
                            {
                                btnMotorTravelDirection.IsSelected = false;
                                initOk = true;
                            }
                            else
                            {
                                Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID, new byte[] { curtainRoller.ProgressLoopID, 0xee });
                                btnInstallationDebugging.Enable = btnInstallationDebugging.Visible = true;
                                btnTipInit.Visible = btnInitUp.Enable = btnInitDown.Enable = btnInitDown.Visible = btnInitUp.Visible = false;
                                new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                          Language.StringByID(MyInternationalizationString.ThePerationWasSuccessful),
                                          Language.StringByID(MyInternationalizationString.Confrim)).Show();
                                initOk = false;
                            }
                        }
                    }

                    dialog.Close();

                };
                dialog.AddChidren(siglenOk);
                dialog.Show();
            };

            // Starts a round. After a confirmed choice, the progress loop number with 0xee is
            // sent, and the reply decides whether the direction buttons appear.
            btnInstallationDebugging.MouseUpEventHandler += (sender, e) =>
            {
                var alert = new Alert(Language.StringByID(Msg.Tip),
                                      Language.StringByID(Msg.TipInitializeSettings),
                                      Language.StringByID(Msg.Cancel),
                                      Language.StringByID(Msg.Confrim));
                alert.Show();
                alert.ResultEventHandler += (sender3, e3) =>
                {
                    // Only a true result goes on; any other result sends nothing.
                    if (e3)
                    {
                        var revice = Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID,
                                                      new byte[] { curtainRoller.ProgressLoopID, 0xee });
                        if (revice != null)
                        {
                            // A reply shorter than 3 bytes changes no button and shows no alert.
                            // Only a null reply raises the offline alert.
                            if (revice.Length >= 3)
                            {
                                btnInstallationDebugging.Enable = btnInstallationDebugging.Visible = false;
                                // Enables and shows the hint and both direction buttons. initOk is
                                // not touched here, so a round left half done keeps its value.
                                btnTipInit.Visible = btnInitUp.Enable = btnInitDown.Enable = btnInitDown.Visible = btnInitUp.Visible = true;
                            }
                        }
                        else
                        {
                            new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                        Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline),
                                        Language.StringByID(MyInternationalizationString.Close)).Show();
                        }

                    }
                };
            };

            #region 测试

            //测试
            var btnTestTitle = new Button()
            {
                Width = Application.GetRealWidth(600),
                Height = Application.GetRealHeight(80),
                X = Application.GetRealWidth(55),
                TextID = MyInternationalizationString.Test,
                TextAlignment = TextAlignment.CenterLeft,
                TextColor = SkinStyle.Current.TextColor1
            };
            // Test section: buttons that drive the curtain through CurtainControl and store the
            // acknowledged status.
            VerticalScrolViewBottom.AddChidren(btnTestTitle);
            var btnTestLayout = new FrameLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(200),
            };
            VerticalScrolViewBottom.AddChidren(btnTestLayout);

            //控制上按键
            var btnControlUp = new Button()
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetMinRealAverage(124),
                X = Application.GetRealWidth(90),
                UnSelectedImagePath = "Curtain/CurtainRollerUp.png",
                SelectedImagePath = "Curtain/CurtainRollerUpOn.png",

            };
            btnTestLayout.AddChidren(btnControlUp);

            var tipBtnControlUp = new Button()
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetRealHeight(30),
                X = Application.GetRealWidth(90),
                Y = btnControlUp.Bottom,
                TextID = MyInternationalizationString.Up,
                TextColor = SkinStyle.Current.TextColor1
            };
            btnTestLayout.AddChidren(tipBtnControlUp);


            //停止
            var btnStopCurtain = new Button()
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetMinRealAverage(124),
                X = btnControlUp.Right + Application.GetRealWidth(40),
                UnSelectedImagePath = "Curtain/CurtainTimeOut.png",
                SelectedImagePath = "Curtain/CurtainTimeOutSelected.png",

            };
            btnTestLayout.AddChidren(btnStopCurtain);

            var tipTopStopCurtain = new Button()
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetRealHeight(30),
                X = btnControlUp.Right + Application.GetRealWidth(40),
                Y = btnStopCurtain.Bottom,
                TextID = MyInternationalizationString.Stop,
                TextColor = SkinStyle.Current.TextColor1
            };
            btnTestLayout.AddChidren(tipTopStopCurtain);

            //控制下按键
            var btnCurtainDown = new Button()
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetMinRealAverage(124),
                X = btnStopCurtain.Right + Application.GetRealWidth(40),
                UnSelectedImagePath = "Curtain/CurtainRollerDown.png",
                SelectedImagePath = "Curtain/CurtainRollerDownOn.png",

            };
            btnTestLayout.AddChidren(btnCurtainDown);

            var tipbtnCurtainDown = new Button()
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetRealHeight(30),
                X = btnStopCurtain.Right + Application.GetRealWidth(40),
                Y = btnCurtainDown.Bottom,
                TextID = MyInternationalizationString.Down,
                TextColor = SkinStyle.Current.TextColor1
            };
            btnTestLayout.AddChidren(tipbtnCurtainDown);

            // Test buttons act on press. Each calls CurtainControl with its status byte (2 for
            // down, 1 for up, 0 for stop) and highlights only itself.
            btnCurtainDown.MouseDownEventHandler += (sender, e) =>
            {

                CurtainControl(curtainRoller, 0x02);
                btnStopCurtain.IsSelected = false;
                btnCurtainDown.IsSelected = true;
                btnControlUp.IsSelected = false;
            };
            // Release clears all three highlights and sends no command.
            btnCurtainDown.MouseUpEventHandler += (sender, e) =>
             {
                 btnStopCurtain.IsSelected = false;
                 btnCurtainDown.IsSelected = false;
                 btnControlUp.IsSelected = false;
             };

            btnControlUp.MouseDownEventHandler += (sender, e) =>
            {
                CurtainControl(curtainRoller, 0x01);
                btnStopCurtain.IsSelected = false;
                btnCurtainDown.IsSelected = false;
                btnControlUp.IsSelected = true;
            };
            btnControlUp.MouseUpEventHandler += (sender, e) =>
            {
                btnStopCurtain.IsSelected = false;
                btnCurtainDown.IsSelected = false;
                btnControlUp.IsSelected = false;
            };

            // Stop sends status 0 through the same path as up and down.
            btnStopCurtain.MouseDownEventHandler += (sender, e) =>
              {
                  CurtainControl(curtainRoller, 0x00);
                  btnStopCurtain.IsSelected = true;
                  btnCurtainDown.IsSelected = false;
                  btnControlUp.IsSelected = false;
              };

            btnStopCurtain.MouseUpEventHandler += (sender, e) =>
            {
                btnStopCurtain.IsSelected = false;
                btnCurtainDown.IsSelected = false;
                btnControlUp.IsSelected = false;
            };



            #endregion
        }
        /// <summary>
        /// Sends the status byte for this loop and waits for a reply. On success it stores the byte
        /// as CurtainStatus and saves the device object, so the stored state changes only for
        /// acknowledged commands.
        /// </summary>
        private static void CurtainControl(CurtainRoller curtainRoller, byte status)
        {
            var obj = Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID,
                                                      new byte[] { curtainRoller.LoopID, status });
            // A null reply means the device is offline: the alert is posted to the main thread and
            // the stored status stays as it was.
            if (obj == null)
            {
                Application.RunOnMainThread(() =>
                {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip),
                              Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline),
                              Language.StringByID(MyInternationalizationString.Close)).Show();
                });
            }
            else
            {
                // The raw byte is cast straight to the enum, so 2 becomes (CurtainStatus)2 whether
                // or not a member has that value.
                curtainRoller.Status = (CurtainStatus)status;
                // Saved under the loop number as text, the same key the rename path uses.
                FileUtils.SaveEquipmentMessage(curtainRoller, curtainRoller.LoopID.ToString());
            }
        }
    }
}
