/*
 * Builds a full-screen remote-unlock page for a door lock, with a title bar and back button, a
 * six-digit password box, a lock image button and a forgot-password bar. Typing enables the lock
 * button once the text matches the lock's stored password, or on any change when the lock is a
 * converter. Pressing the button runs a two-step exchange on a background task: it opens a
 * connection, takes eight reply bytes as a key, encrypts a 32-byte frame holding the digits and
 * sends it. Results come back as tips posted to the main thread. A shared timestamp enforces a
 * 15-second wait after each success, and the forgot-password dialog checks the account password
 * before opening the password-setting page.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Unlock page for one door lock; the constructor only stores the lock and sets the background,
    /// and no children exist until ShowUserRemoteUnLock is called.
    /// </summary>
    public class RemotelyUnlock : FrameLayout
    {
        /// <summary>
        /// The lock whose password, converter flag, subnet and device IDs and loop ID drive every
        /// check and every frame built on this page.
        /// </summary>
        private DoorLock doorLock;

        public RemotelyUnlock(DoorLock DoorLock)
        {
            doorLock = DoorLock;
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        public void ShowUserRemoteUnLock()
        {
            #region 顶部区域
            //视图父类
            FrameLayout TopView = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
            };
            AddChidren(TopView);

            //标题
            Button labelTitle = new Button()
            {
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.RemotelyUnlock,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
            };
            TopView.AddChidren(labelTitle);

            //Logo
            Button btnLogo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.FillVertical | Gravity.Left,
            };
            TopView.AddChidren(btnLogo);

            //返回按钮
            Button btnBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.FillVertical | Gravity.Left,
            };
            TopView.AddChidren(btnBack);
            // Going back only detaches this page from its parent; any background send already
            // started keeps running.
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };
            #endregion

            #region 中间内容
            // The height is DesignHeight minus 126, which is the 36 offset plus the 90 title
            // height, so the content fills everything below TopView.
            FrameLayout ContentView = new FrameLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                BackgroundColor = SkinStyle.Current.ViewColor,
                Y = TopView.Bottom
            };
            AddChidren(ContentView);
            var passwordText = new EditText()
            {
                Y = Application.GetRealHeight(70),
                Width = Application.GetRealWidth(480),
                Height = Application.GetRealHeight(80),
                Gravity = Gravity.CenterHorizontal,
                PlaceholderText = Language.StringByID(R.MyInternationalizationString.InputSixPassword),
                TextAlignment = TextAlignment.Center, 
                UnSelectedImagePath = "Register/Register_Password_kuang.png",
                PlaceholderTextColor = SkinStyle.Current.PlaceholderTextColor,
                Radius = (uint)Application.GetRealHeight(0),
                TextColor = SkinStyle.Current.TextColor1,
                SecureTextEntry = true,
                TextSize = 15
            }; ;
            ContentView.AddChidren(passwordText);

            // Hidden and disabled, this button is never seen or pressed; it serves only as the
            // anchor that the unlock tips are shown against.
            var btnTip = new Button()
            {
                Height = Application.GetMinRealAverage(60),
                Width = Application.GetMinRealAverage(60),
                Gravity = Gravity.CenterHorizontal,
                Y = Application.GetRealHeight(200),
                Enable = false,
                Visible = false
            };
            ContentView.AddChidren(btnTip);

            // Starts disabled, so it cannot be pressed until the text handler enables it; the
            // selected image shows the open state while the button is held.
            var btnLock = new Button()
            {
                Height = Application.GetMinRealAverage(300),
                Width = Application.GetMinRealAverage(301),
                UnSelectedImagePath = "DoorLockPic/door_lock_close.png",
                SelectedImagePath = "DoorLockPic/door_lock_open.png",
                Gravity = Gravity.CenterHorizontal,
                Y = Application.GetRealHeight(370),
                Enable = false
            };
            ContentView.AddChidren(btnLock);
            #endregion

            #region 底部
            // Placed at DesignHeight minus 100 so the 100-high forgot-password bar sits at the
            // bottom; its height is set at the end of ShowUserRemoteUnLock.
            FrameLayout BottomView = new FrameLayout()
            {
                Y = Application.GetRealHeight(Application.DesignHeight - 100)
            };
            AddChidren(BottomView);
            var btnForgotPassword = new Button()
            {
                Height = Application.GetRealHeight(100),
                TextID = R.MyInternationalizationString.ForgotPassword,
                TextAlignment = TextAlignment.Center,
                TextSize = 18,
                BackgroundColor = SkinStyle.Current.TitileView,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextColor = SkinStyle.Current.TextColor1,
            };
            BottomView.AddChidren(btnForgotPassword);
            #endregion

            // Starts 15 seconds in the past, so the first press passes the wait check. Both
            // handlers capture this local, so after a success moves it 15 seconds ahead, a press
            // within that window shows the wait tip instead of sending.
            DateTime dateTime = DateTime.Now.AddSeconds(-15);
            passwordText.TextChangeEventHandler += (sender, e) =>
            {
                // Converter locks skip the local password check: any text change enables the
                // button, and the typed digits themselves are sent later.
                if (doorLock.isDoorLockConverter)
                {
                    btnLock.Enable = true;
                    return;
                }

                // The comparison runs only at exactly six characters; shorter input leaves the
                // button as it was, and a wrong six-digit entry shows a tip and clears the box.
                if (passwordText.Text.Length == 6)
                {
                    if (passwordText.Text == doorLock.GetDoorLockPassword())
                    {
                        btnLock.Enable = true;
                    }
                    else
                    {
                        new Tip()
                        {
                            MaxWidth = 150,
                            Text = Language.StringByID(R.MyInternationalizationString.PasswordIsError),
                            Direction = AMPopTipDirection.Up,
                            CloseTime = 2
                        }.Show(sender);
                        passwordText.Text = "";
                    }
                }
            }; ;
            btnLock.MouseDownEventHandler += (sender, e) =>
            {
                btnLock.IsSelected = true;
                // Cooldown check against the shared timestamp; the press is refused, with a tip,
                // until 15 seconds after the last success.
                if (DateTime.Now <= dateTime)
                {
                    new Tip()
                    {
                        MaxWidth = 150,
                        Text = Language.StringByID(R.MyInternationalizationString.AfterFifteenSeconds),
                        Direction = AMPopTipDirection.Up,
                        CloseTime = 4
                    }.Show(btnTip);
                    return;
                }
                var password = passwordText.Text.Trim();
                // The password is checked again at press time because the box may have been edited
                // after the button was enabled; converter locks skip this check.
                if (doorLock.GetDoorLockPassword() != password && !doorLock.isDoorLockConverter)
                {
                    new Tip()
                    {
                        MaxWidth = 150,
                        Text = Language.StringByID(R.MyInternationalizationString.PasswordIsError),
                        Direction = AMPopTipDirection.Down,
                        CloseTime = 2
                    }.Show(btnTip);
                    return;
                }

                // Holds the digits put into the frame. It stays "123456" for non-converter locks;
                // for converter locks a callback posted to the main thread replaces it with the
                // trimmed text.
                string number = "123456";
                if (doorLock.isDoorLockConverter)
                {
                    Application.RunOnMainThread(() =>
                    {
                        number = passwordText.Text.Trim();
                    });
                }

                Task.Run(() =>
                {
                    // First exchange, CreatConnection with a one-byte payload of 1; a null reply
                    // takes the outer else branch and reports the device as possibly offline.
                    var Result_OpenConnection = Control.ControlBytesSendHasReturn(Command.CreatConnection, doorLock.SubnetID, doorLock.DeviceID, new byte[] { 1 });
                    if (Result_OpenConnection != null)
                    {
                        // Reply bytes 1 through 8 become the key used for both Encryption calls
                        // below; Array.Copy needs the reply to hold at least nine bytes.
                        byte[] Result_OpenConnection_AESKey = new byte[8];
                        System.Array.Copy(Result_OpenConnection, 1, Result_OpenConnection_AESKey, 0, 8);

                        // Each character is parsed as its own digit, so "482915" becomes {4, 8, 2,
                        // 9, 1, 5}; a non-digit character makes byte.Parse throw.
                        byte[] _NewPassword = new byte[number.Length];
                        for (int i = 0; i < number.Length; i++)
                            _NewPassword[i] = byte.Parse(number[i].ToString());

                        // GB2312 bytes of the ten-character marker text, copied into the frame at
                        // offset 12.
                        byte[] RENVETO_ON = CommonPage.MyEncodingGB2312.GetBytes("RENVETO ON");
                        byte[] Header = new byte[] { 0x1f, 0x56, doorLock.PhysicsLoopID, 0x01 };
                        // Frame layout: bytes 0 to 3 are the header with the lock's PhysicsLoopID
                        // at index 2, bytes 4 to 9 are six digit bytes, 10 and 11 stay zero, 12 to
                        // 21 hold the marker and 22 to 31 stay zero. Copying six digit bytes needs
                        // number to have at least six characters.
                        byte[] TXData = new byte[32];
                        System.Array.Copy(Header, 0, TXData, 0, 4);
                        System.Array.Copy(_NewPassword, 0, TXData, 4, 6);
                        System.Array.Copy(RENVETO_ON, 0, TXData, 12, RENVETO_ON.Length);

                        var Result_Encryption = Security.Encryption(Result_OpenConnection_AESKey, TXData);

                        // Second exchange sends the encrypted frame; a null reply means the
                        // control step failed and the button is reset.
                        var Result_Send = Control.ControlBytesSendHasReturn(Command.SendEncryptionAfterConnected, doorLock.SubnetID, doorLock.DeviceID, Result_Encryption);

                        if (Result_Send == null)
                        {
                            // Runs on the background task, so the tip and button changes are
                            // posted to the main thread; the button is deselected and disabled, so
                            // the user must retype to try again.
                            Application.RunOnMainThread(() =>
                            {
                                new Tip()
                                {
                                    MaxWidth = 150,
                                    Text = Language.StringByID(R.MyInternationalizationString.DoorLockControlUnsuccessfully),
                                    Direction = AMPopTipDirection.Down,
                                    CloseTime = 2
                                }.Show(btnTip);
                                btnLock.IsSelected = false;
                                btnLock.Enable = false;
                            });
                        }
                        else
                        {
                            // The reply goes through Security.Encryption with the same key, and
                            // the byte at index 2 of the result is compared with 0xf8 to pick the
                            // success or failure path.
                            var Result_Encryption_Send = Security.Encryption(Result_OpenConnection_AESKey, Result_Send);

                            if (Result_Encryption_Send[2] == 0xf8)
                            {
                                // Success starts the 15-second wait and leaves the button state
                                // alone; MouseUp handles the reset.
                                dateTime = DateTime.Now.AddSeconds(15);
                                Application.RunOnMainThread(() =>
                                {
                                    new Tip()
                                    {
                                        MaxWidth = 150,
                                        Text = Language.StringByID(R.MyInternationalizationString.VertifyIsSuccess),
                                        Direction = AMPopTipDirection.Down,
                                        CloseTime = 2
                                    }.Show(btnTip);
                                });
                            }
                            else
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    new Tip()
                                    {
                                        MaxWidth = 150,
                                        Text = Language.StringByID(R.MyInternationalizationString.OperationFailed),
                                        Direction = AMPopTipDirection.Down,
                                        CloseTime = 2
                                    }.Show(btnTip);
                                    btnLock.IsSelected = false;
                                    btnLock.Enable = false;
                                });
                            }
                        }
                    }
                    else
                    {
                        Application.RunOnMainThread(() =>
                        {
                            new Tip()
                            {
                                MaxWidth = 150,
                                Text = Language.StringByID(R.MyInternationalizationString.MaybeDeviceOffline),
                                Direction = AMPopTipDirection.Down,
                                CloseTime = 2
                            }.Show(btnTip);
                            btnLock.IsSelected = false;
                            btnLock.Enable = false;
                        });
                    }
                });

            }; ;
            // Release always deselects and disables the button and clears the box, whatever the
            // background task later reports, so each unlock needs the password typed again.
            btnLock.MouseUpEventHandler += (sender, e) =>
            {
                btnLock.IsSelected = false;
                btnLock.Enable = false;
                passwordText.Text = "";
            };
            btnForgotPassword.MouseUpEventHandler += (sender, e) =>
            {
                btnForgotPassword.IsSelected = false;
            };
            // Selection is shown on press and the dialog opens at once; MouseUp only clears the
            // selection.
            btnForgotPassword.MouseDownEventHandler += (sender, e) =>
            {
                btnForgotPassword.IsSelected = true;
                ForgetPassword();
            };

            // For non-converter locks a null stored password collapses the password box and the
            // forgot-password bar to zero height, otherwise they get full height; for converter
            // locks both keep their sizes as created.
            if (!doorLock.isDoorLockConverter)
            {
                if (doorLock.GetDoorLockPassword() == null)
                {
                    passwordText.Height = Application.GetRealHeight(0);
                    passwordText.PlaceholderText = "";
                    BottomView.Height = Application.GetRealHeight(0);
                }
                else
                {
                    passwordText.Height = Application.GetRealHeight(80);
                    BottomView.Height = Application.GetRealHeight(100);
                }
            }
        }

        /// <summary>
        /// Modal dialog that asks for the account password and, if its MD5 matches the logged-in
        /// user's stored value, opens RemoteUnlockPasswordSet for this lock.
        /// </summary>
        private void ForgetPassword()
        {
            Dialog dialog = new Dialog();
            FrameLayout dialogFrame = new FrameLayout()
            {
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(420),
                BackgroundColor = SkinStyle.Current.DialogColor,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                Gravity = Gravity.Center
            };
            dialog.AddChidren(dialogFrame);

            Button labelTitle = new Button()
            {
                Height = Application.GetRealHeight(80),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.FindPassword
            };
            dialogFrame.AddChidren(labelTitle);

            Button labelPassword = new Button()
            {
                X = Application.GetRealWidth(30),
                Y = labelTitle.Bottom + Application.GetRealHeight(25),
                Height = Application.GetRealHeight(80),
                Width = Application.GetRealWidth(340),
                TextID = R.MyInternationalizationString.PasswordForHDLON,
                TextColor = SkinStyle.Current.TextColor,
            };
            dialogFrame.AddChidren(labelPassword);
            EditText accountPassword = new EditText()
            {
                X = Application.GetRealWidth(30),
                Y = labelPassword.Bottom + Application.GetRealHeight(25),
                Height = Application.GetRealHeight(80),
                Width = Application.GetRealWidth(340),
                Gravity = Gravity.CenterHorizontal,
                TextAlignment = TextAlignment.Center,
                BorderColor = SkinStyle.Current.BorderColor,
                BorderWidth = 2,
                Radius = 5,
                SecureTextEntry = true,
                TextColor = SkinStyle.Current.TextColor,
                TextSize = 15,
            }; ;
            dialogFrame.AddChidren(accountPassword);


            // Placed at the dialog height minus 80 so the 80-high button row sits flush with the
            // bottom of the 420-high frame.
            FrameLayout BottomView = new FrameLayout()
            {
                Y = dialogFrame.Height - Application.GetRealHeight(80),
                Height = Application.GetRealHeight(80),
                BackgroundColor = SkinStyle.Current.DialogTitle
            };
            dialogFrame.AddChidren(BottomView);
            Button btnCancel = new Button()
            {
                Width = Application.GetRealWidth(199),
                TextID = R.MyInternationalizationString.cancel,
                TextAlignment = TextAlignment.Center
            };
            BottomView.AddChidren(btnCancel);
            btnCancel.MouseUpEventHandler += (sender, e) =>
            {
                dialog.Close();
            };

            // One-wide divider; Cancel, divider and Reset are chained left to right by setting
            // each X to the previous control's Right.
            Button btnBetween = new Button()
            {
                Width = 1,
                Height = LayoutParams.MatchParent,
                BackgroundColor = SkinStyle.Current.White20Transparent,
                X = btnCancel.Right,
            };
            BottomView.AddChidren(btnBetween);

            Button btnConfirm = new Button()
            {
                Width = Application.GetRealWidth(199),
                X = btnBetween.Right,
                TextID = R.MyInternationalizationString.Reset,
                TextAlignment = TextAlignment.Center
            };
            BottomView.AddChidren(btnConfirm);
            btnConfirm.MouseUpEventHandler += (sender, e) =>
            {
                // An empty entry shows a tip and stops before any hashing or comparison.
                if (string.IsNullOrEmpty(accountPassword.Text))
                {
                    new Tip()
                    {
                        MaxWidth = 150,
                        Text = Language.StringByID(R.MyInternationalizationString.AccountPasswordIsEmpty),
                        Direction = AMPopTipDirection.Up,
                        CloseTime = 2
                    }.Show((View)sender);
                    return;
                }

                // The typed text is hashed with MD5Encrypt and compared with LoginUser.Password; a
                // mismatch keeps the dialog open with a tip.
                if (Utlis.MD5Encrypt(accountPassword.Text) != MainPage.LoginUser.Password)
                {
                    new Tip()
                    {
                        MaxWidth = 150,
                        Text = Language.StringByID(R.MyInternationalizationString.PasswordIsError),
                        Direction = AMPopTipDirection.Up,
                        CloseTime = 2
                    }.Show((View)sender);
                    return;
                }

                dialog.Close();
                // The new page is added to DevicePageView before it builds itself, and PageIndex
                // is then set to the last child, which is this page, so it becomes the visible
                // one.
                var passwordSetting = new RemoteUnlockPasswordSet(doorLock);
                UserMiddle.DevicePageView.AddChidren(passwordSetting);
                passwordSetting.ShowDoorLockRemoteSetPassword();
                UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
            };
            dialog.Show();
        }
    }
}
