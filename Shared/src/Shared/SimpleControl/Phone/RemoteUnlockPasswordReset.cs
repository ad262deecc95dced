/*
 * Builds a form that changes a door lock's unlock password after checking the current one, then
 * moves to the remote unlock page. Show must be called after construction to create the title bar,
 * three masked fields (old, new and repeated password) and an OK button. The OK release handler
 * checks four things in order: that no field is empty, that the old entry equals
 * doorLock.GetDoorLockPassword(), that the trimmed new entry has six characters, and that it
 * matches the trimmed repeat. The first failed check shows an alert or tip and stops. On success
 * the lock gets the trimmed new password, is saved through FileUtils.SaveEquipmentMessage, and
 * this page is replaced by a RemotelyUnlock page for the same lock.
 */
using System;
using Shared.IO;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /**
    * 重置二次开锁密码
    */
    /// <summary>
    ///重置二次开锁密码
    /// </summary>
    public class RemoteUnLockPasswordReset : FrameLayout
    {
        /// <summary>
        /// The lock whose stored password is checked and replaced. It is handed to the
        /// RemotelyUnlock page on success.
        /// </summary>
        private DoorLock doorLock;

        /// <summary>
        ///重置二次开锁密码
        /// </summary>
        public RemoteUnLockPasswordReset(DoorLock doorLock)
        {
            this.doorLock = doorLock;
            // Only the lock and background are set here; the form exists only after Show has run.
            this.BackgroundColor = SkinStyle.Current.MainColor;
        }
        /// <summary>
        ///门锁重新设置开锁密码
        /// </summary>
        public void Show()
        {
            // The title bar is 90 tall at Y 36, ending at 126, which is why the content frame
            // below is DesignHeight - 126 tall.
            FrameLayout topFrameLayout = new FrameLayout
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            this.AddChidren(topFrameLayout);

            Button btnTitle = new Button
            {
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                TextID = MyInternationalizationString.ResetPassword,
                TextSize = 19
            };
            topFrameLayout.AddChidren(btnTitle);

            Button btnLogo = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.CenterVertical
            };
            topFrameLayout.AddChidren(btnLogo);

            Button btnBack = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.CenterVertical
            };
            topFrameLayout.AddChidren(btnBack);
            // Back detaches the form without saving; any typed text is discarded with it.
            btnBack.MouseUpEventHandler += (sender, e) => { this.RemoveFromParent(); };

            FrameLayout frameRoot = new FrameLayout
            {
                Y = topFrameLayout.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            this.AddChidren(frameRoot);

            // Each label and field is placed by the Bottom of the control above. Labels add a
            // 20-unit gap, so resizing one control moves all the ones below it.
            Button btnOriginalPassword = new Button
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = Application.GetRealHeight(20),
                TextID = MyInternationalizationString.PleaseEnterOldPassword,
                TextAlignment = TextAlignment.Left,
                TextSize = 12,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameRoot.AddChidren(btnOriginalPassword);

            // Masked entry for the current password. Its raw, untrimmed text is compared with the
            // lock's stored password.
            EditText etOrigialPassword = new EditText
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = btnOriginalPassword.Bottom,
                TextAlignment = TextAlignment.Center,
                Radius = (uint)Application.GetRealHeight(3),
                BorderColor = (uint)Application.GetMinRealAverage(3),
                SecureTextEntry = true,
                UnSelectedImagePath = "Register/Register_Password_kuang.png",
                
            };
            frameRoot.AddChidren(etOrigialPassword);

            // Despite its name, this label sits above the new password field etNewPasswrod.
            Button btnOldPassword = new Button
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = etOrigialPassword.Bottom + Application.GetRealHeight(20),
                TextID = MyInternationalizationString.SetTheNewSixDigitPassword,
                TextAlignment = TextAlignment.Left,
                TextSize = 12,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameRoot.AddChidren(btnOldPassword);

            // New password entry. It is trimmed before the length test, the match test and
            // storage.
            EditText etNewPasswrod = new EditText
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = btnOldPassword.Bottom,
                SecureTextEntry = true,
                UnSelectedImagePath = "Register/Register_Password_kuang.png",
                TextAlignment = TextAlignment.Center,
                Radius = (uint)Application.GetRealHeight(0)
            };
            frameRoot.AddChidren(etNewPasswrod);

            // Although named like a field, this is a Button used as the label above the repeat
            // entry.
            Button etRepeatPassword = new Button
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = etNewPasswrod.Bottom + Application.GetRealHeight(20),
                TextID = MyInternationalizationString.RepeatPassword,              
                TextAlignment = TextAlignment.Left,
                TextSize = 12,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameRoot.AddChidren(etRepeatPassword);

            EditText etConfirmPassword = new EditText
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = etRepeatPassword.Bottom,
                SecureTextEntry = true,
                UnSelectedImagePath = "Register/Register_Password_kuang.png",
                TextAlignment = TextAlignment.Center,
                Radius = (uint)Application.GetRealHeight(0)
            };
            frameRoot.AddChidren(etConfirmPassword);

            // OK spans design X 196 to 443 at Y 700 within the content frame.
            Button btnOK = new Button
            {
                Width = Application.GetRealWidth(247),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(196),
                Y = Application.GetRealHeight(700),
                BackgroundColor = SkinStyle.Current.MainColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextID = MyInternationalizationString.OK,
                TextColor = SkinStyle.Current.TextColor1,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                TextSize = 18
            };
            frameRoot.AddChidren(btnOK);
            // Press marks the button selected and the first release handler clears it, so it looks
            // pressed only while held.
            btnOK.MouseDownEventHandler += (sender, e) => { btnOK.IsSelected = true; };
            btnOK.MouseUpEventHandler += (sender, e) => { btnOK.IsSelected = false; };
            // The second release handler holds all validation, so it runs on every release of OK.
            btnOK.MouseUpEventHandler += (sender, e) =>
            {
                // Because the three tests are joined with ||, any single empty field stops here.
                // These tests use untrimmed text, so a field holding only spaces is not treated as
                // empty.
                if (etOrigialPassword.Text == "" || etNewPasswrod.Text == "" || etConfirmPassword.Text == "")
                {
                    Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseWriteTheCompleteContent), Language.StringByID(MyInternationalizationString.Close));
                    alert.Show();
                }
                else
                {
                    
                    // This compares exactly, without Trim, while later checks trim. With "123456"
                    // stored, an old entry of "123456 " shows OldPasswordIsError here.
                    if (etOrigialPassword.Text != doorLock.GetDoorLockPassword())
                    {
                        Tip tip = new Tip()
                        {
                            MaxWidth = 150,
                            Text = Language.StringByID(MyInternationalizationString.OldPasswordIsError),
                            Direction = AMPopTipDirection.Down,
                            CloseTime = 2
                        };
                        tip.Show((View)sender);
                    }
                    else
                    {
                        
                        // Length rule on the trimmed new entry: "12345" gives 5 and shows this tip
                        // with CloseTime 4, while "123456" moves on. Letters are not rejected,
                        // since only the length is tested.
                        if (etNewPasswrod.Text.Trim().Length != 6)
                        {
                            Tip tip = new Tip()
                            {
                                MaxWidth = 150,
                                Text = Language.StringByID(MyInternationalizationString.PasswordNotFormedFromSixDigitalCodes),
                                Direction = AMPopTipDirection.Down,
                                CloseTime = 4
                            };
                            tip.Show((View)sender);
                        }
                        else
                        {
                            // Both entries are trimmed before comparing, so surrounding spaces
                            // never cause a mismatch.
                            if (etNewPasswrod.Text.Trim() != etConfirmPassword.Text.Trim())
                            {
                                Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.RepeatPasswordsDidNotmatch), Language.StringByID(MyInternationalizationString.Close));
                                alert.Show();
                            }
                            else
                            {
                                // The lock is updated before the save call, so the save receives
                                // the object with the new password already added.
                                doorLock.AddDoorLockPassword(etNewPasswrod.Text.Trim());
                                FileUtils.SaveEquipmentMessage(doorLock, "");
                                Tip successTip = new Tip()
                                {
                                    MaxWidth = 150,
                                    Text = Language.StringByID(MyInternationalizationString.SetSuccessfully),
                                    Direction = AMPopTipDirection.Down,
                                    CloseTime = 2
                                };
                                // The success tip is anchored to OK just before this form
                                // detaches.
                                successTip.Show((View)sender);
                                // Unlike the forgot-password form, this page detaches before the
                                // next one is added. The RemotelyUnlock page is then the newest
                                // child, so ChildrenCount - 1 selects it.
                                this.RemoveFromParent();
                                RemotelyUnlock remoteUnlock = new RemotelyUnlock(this.doorLock);
                                UserMiddle.DevicePageView.AddChidren(remoteUnlock);
                                remoteUnlock.ShowUserRemoteUnLock();
                                UserMiddle.DevicePageView.PageIndex =
                                    UserMiddle.DevicePageView.ChildrenCount - 1;
                            }
                        }
                    }
                }
            };
        }
    }
}
