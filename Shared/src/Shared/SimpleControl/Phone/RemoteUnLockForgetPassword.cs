/*
 * Builds a form that records a new six-character remote unlock password for a door lock and then
 * opens the remote unlock page. ShowDoorLockRemoteSetPassword must follow construction. It creates
 * the title bar, a column of labelled input fields and an OK button whose release handler
 * validates the two masked password fields in stages. The first failed stage shows an alert or tip
 * and stops. On success the trimmed password is set on the DoorLock, the lock is saved through
 * FileUtils.SaveEquipmentMessage, a success tip shows, and a RemotelyUnlock page for the same lock
 * is added and selected before this page detaches itself.
 */
using System;
using Shared.SimpleControl.R;
using Shared.IO;

/**
 * 和手机相关。
*/
namespace Shared.SimpleControl.Phone
{
    /// <summary>
    ///忘记门锁解锁密码界面
    /// </summary>
    public class RemoteUnLockForgetPassword : FrameLayout
    {
        /// <summary>
        /// The lock whose password this form sets. The same object is passed to the RemotelyUnlock
        /// page opened on success.
        /// </summary>
        private DoorLock doorLock;

        /// <summary>
        /// Static, so a single value is shared by every instance of this page rather than held per
        /// lock.
        /// </summary>
        private static string unlockPassword;
        /// <summary>
        ///返回解锁密码
        /// </summary>
        private String getUnlockPassword()
        {
            return unlockPassword;
        }

        public RemoteUnLockForgetPassword(DoorLock doorLock)
        {
            this.doorLock = doorLock;
            // The constructor only keeps the lock and paints the background; all controls come
            // from ShowDoorLockRemoteSetPassword.
            this.BackgroundColor = SkinStyle.Current.MainColor;
        }

        /// <summary>
        ///忘记门锁解锁界面显示
        /// </summary>
        public void ShowDoorLockRemoteSetPassword()
        {
            // Same 36 + 90 = 126 title bar as the other remote unlock pages. The content frame's
            // height of DesignHeight - 126 depends on these two values.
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
                TextID = MyInternationalizationString.RemoteUnlock,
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
            btnBack.MouseUpEventHandler += (sender, e) => { this.RemoveFromParent(); };

            // The content frame starts at the title bar's Bottom and holds every label, field and
            // the OK button below.
            FrameLayout frameRoot = new FrameLayout
            {
                Y = topFrameLayout.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            this.AddChidren(frameRoot);

            // Labels and fields stack by Bottom. Each field starts at its label's Bottom, and each
            // next label adds 20 design units of gap, so changing one height shifts every control
            // below it.
            Button btnAccount = new Button
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = Application.GetRealHeight(20),
                TextID = MyInternationalizationString.Account,
                TextAlignment = TextAlignment.Left,
                TextSize = 12,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameRoot.AddChidren(btnAccount);

            EditText etPassword = new EditText
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = btnAccount.Bottom,
                TextAlignment = TextAlignment.Center,
                Radius = (uint)Application.GetRealHeight(3),
                BorderColor = (uint)Application.GetMinRealAverage(3),
                UnSelectedImagePath = "Register/Register_Password_kuang.png"
                
            };
            frameRoot.AddChidren(etPassword);

            Button btnPassword = new Button
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = etPassword.Bottom + Application.GetRealHeight(20),
                TextID = MyInternationalizationString.Password,
                TextAlignment = TextAlignment.Left,
                TextSize = 12,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameRoot.AddChidren(btnPassword);

            // First masked password field. Its trimmed text is what gets validated and stored on
            // the lock.
            EditText etConfirmPasswrod = new EditText
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = btnPassword.Bottom,
                UnSelectedImagePath = "Register/Register_Password_kuang.png",
                TextAlignment = TextAlignment.Center,
                Radius = (uint)Application.GetRealHeight(0),
                SecureTextEntry = true
            };
            frameRoot.AddChidren(etConfirmPasswrod);

            Button etRepeatPassword = new Button
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = etConfirmPasswrod.Bottom + Application.GetRealHeight(20),
                TextID = MyInternationalizationString.RepeatPassword,              
                TextAlignment = TextAlignment.Left,
                TextSize = 12,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameRoot.AddChidren(etRepeatPassword);

            // Repeat field. It is compared with the first field after both are trimmed.
            EditText txtRepeatPassword = new EditText
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = etRepeatPassword.Bottom,
                UnSelectedImagePath = "Register/Register_Password_kuang.png",
                TextAlignment = TextAlignment.Center,
                Radius = (uint)Application.GetRealHeight(0),
                SecureTextEntry = true
            };
            frameRoot.AddChidren(txtRepeatPassword);

            // OK spans design X 196 to 443 (196 + 247) at Y 700 inside the content frame.
            Button btnOK = new Button
            {
                Width = Application.GetRealWidth(247),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(196),
                Y = Application.GetRealHeight(700),
                BackgroundColor = SkinStyle.Current.MainColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextID = MyInternationalizationString.OK,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                TextSize = 18
            };
            frameRoot.AddChidren(btnOK);
            // The press handler marks the button selected, and the first release handler clears
            // it, giving a pressed look only while held.
            btnOK.MouseDownEventHandler += (sender, e) => { btnOK.IsSelected = true; };
            btnOK.MouseUpEventHandler += (sender, e) => { btnOK.IsSelected = false; };
            // A second release handler runs the validation, so each release both clears the
            // pressed look and checks the form.
            btnOK.MouseUpEventHandler += (sender, e) =>
            {
                
                // The alert shows only when both fields are empty. If only one is empty, the later
                // checks handle it: an empty first field fails the length test (0 ≠ 6), and an
                // empty repeat field fails the match test.
                if (etConfirmPasswrod.Text == "" && txtRepeatPassword.Text == "")
                {
                    Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseWriteTheCompleteContent), Language.StringByID(MyInternationalizationString.Close));
                    alert.Show();
                }
                else
                {
                    // Only the trimmed length is tested, not the kind of characters. For example,
                    // " 123456 " trims to 6 characters and passes, while "12345" gives 5 and shows
                    // this tip with CloseTime 4.
                    if (etConfirmPasswrod.Text.Trim().Length != 6)
                    {
                        Tip tip = new Tip()
                        {
                            MaxWidth = 150,
                            Text = Language.StringByID(MyInternationalizationString.PasswordNotFormedFromSixDigitalCodes),
                            Direction = AMPopTipDirection.Down,
                            CloseTime = 4
                        };
                        // The tip is anchored to the OK button, which is the sender of this event.
                        tip.Show((View)sender);
                    }
                    else
                    {
                        // Both sides are trimmed before comparing, so "123456" and " 123456" count
                        // as a match.
                        if (etConfirmPasswrod.Text.Trim() != txtRepeatPassword.Text.Trim())
                        {
                            Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.RepeatPasswordsDidNotmatch), Language.StringByID(MyInternationalizationString.Close));
                            alert.Show();
                        }
                        else
                        {
                            // The lock is updated before the save call, so the save receives the
                            // object with the new password already added.
                            doorLock.AddDoorLockPassword(etConfirmPasswrod.Text.Trim());
                            FileUtils.SaveEquipmentMessage(doorLock, "");
                            // The success tip uses CloseTime 2, shorter than the 4 used for the
                            // length tip.
                            Tip successTip = new Tip()
                            {
                                MaxWidth = 150,
                                Text = Language.StringByID(MyInternationalizationString.SetSuccessfully),
                                Direction = AMPopTipDirection.Down,
                                CloseTime = 2
                            };
                            // The tip is shown on the OK button just before the page switch that
                            // follows.
                            successTip.Show((View)sender);

                            // Here the next page is created, added, built and selected while this
                            // form is still attached. This form detaches itself only in the last
                            // step.
                            RemotelyUnlock remotelyUnlock = new RemotelyUnlock(this.doorLock);
                            UserMiddle.DevicePageView.AddChidren(remotelyUnlock);
                            remotelyUnlock.ShowUserRemoteUnLock();
                            // The RemotelyUnlock page is the newest child, so ChildrenCount - 1
                            // selects it.
                            UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                            this.RemoveFromParent();
                        }
                    }
                }
            };
        }
    }
}
