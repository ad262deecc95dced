/*
 * Builds the form that sets a door lock's first remote unlock password; FirstRemoteUnlock opens it
 * from Set Now. ShowDoorLockRemoteSetPassword must follow construction, since it creates the title
 * bar, two masked fields for the password and its confirmation, and an OK button. The OK release
 * handler checks emptiness, then the six-character trimmed length, then whether the two fields
 * match, and stops at the first failure with an alert or tip. On success the trimmed password is
 * set on the lock, the lock is saved through FileUtils.SaveEquipmentMessage, this page detaches,
 * and a RemotelyUnlock page for the same lock is added and selected.
 */
using System;
using Shared.IO;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// 首次门锁解锁密码设置
    /// </summary>
    public class RemoteUnlockPasswordSet : FrameLayout
    {
        /// <summary>
        /// The lock that receives the new password. It is the same object FirstRemoteUnlock held,
        /// and it is passed on to RemotelyUnlock.
        /// </summary>
        private DoorLock doorLock;

        public RemoteUnlockPasswordSet(DoorLock doorLock)
        {
            this.doorLock = doorLock;
            // Only the lock and background are set here; the fields exist only after
            // ShowDoorLockRemoteSetPassword.
            this.BackgroundColor = SkinStyle.Current.MainColor;
        }

        /// <summary>
        ///重置门锁密码
        /// </summary>
        public void ShowDoorLockRemoteSetPassword()
        {
            // Same 36 + 90 title bar as the sibling pages; the content frame's DesignHeight - 126
            // depends on it.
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
                TextID = MyInternationalizationString.ResetPassword,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1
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

            FrameLayout frameRoot = new FrameLayout
            {
                Y = topFrameLayout.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            this.AddChidren(frameRoot);
            
            // With only two fields, the first label sits lower than on the sibling pages, at Y 150
            // instead of 20.
            Button btnOldPassword = new Button
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = Application.GetRealHeight(150),
                TextID = MyInternationalizationString.SetTheSixDigitPassword,
                TextAlignment = TextAlignment.Left,
                TextSize = 12,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameRoot.AddChidren(btnOldPassword);

            // Despite its name, this field holds the password being set. Its trimmed text is
            // validated and stored.
            EditText etOldPassword = new EditText
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = btnOldPassword.Bottom,
                TextAlignment = TextAlignment.Center,
                Radius = (uint)Application.GetRealHeight(3),
                BorderColor = (uint)Application.GetMinRealAverage(3),
                UnSelectedImagePath = "Register/Register_Password_kuang.png",
                TextColor = SkinStyle.Current.TextColor1,
                 
                SecureTextEntry = true,
            };
            frameRoot.AddChidren(etOldPassword);

            // This label leaves a 70-unit gap below the first field, larger than the 20 used on
            // the other forms.
            Button btnConfirmPassword = new Button
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = etOldPassword.Bottom + Application.GetRealHeight(70),
                TextID = MyInternationalizationString.ConfirmPassword,              
                TextAlignment = TextAlignment.Left,
                TextSize = 12,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameRoot.AddChidren(btnConfirmPassword);

            EditText etConfirmPasswrod = new EditText
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = btnConfirmPassword.Bottom,
                UnSelectedImagePath = "Register/Register_Password_kuang.png",
                TextAlignment = TextAlignment.Center,
                Radius = (uint)Application.GetRealHeight(0),
                TextColor = SkinStyle.Current.TextColor1,
                SecureTextEntry=true
            };
            frameRoot.AddChidren(etConfirmPasswrod);

            // OK uses ButtonColor for its background, where the sibling forms use MainColor. It
            // spans design X 196 to 443 at Y 700.
            Button btnOK = new Button
            {
                Width = Application.GetRealWidth(247),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(196),
                Y = Application.GetRealHeight(700),
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextID = MyInternationalizationString.OK,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                TextColor = SkinStyle.Current.TextColor1,
                BorderWidth = 0,
                TextSize = 18
            };
            frameRoot.AddChidren(btnOK);
            // Press selects the button and the first release handler unselects it, so it looks
            // pressed only while held.
            btnOK.MouseDownEventHandler += (sender, e) => { btnOK.IsSelected = true; };
            btnOK.MouseUpEventHandler += (sender, e) => { btnOK.IsSelected = false; };
            // The second release handler runs validation on every release of OK.
            btnOK.MouseUpEventHandler += (sender, e) =>
            {
                // The alert appears only when both fields are empty. With just one empty, an empty
                // first field fails the length test (0 ≠ 6) and an empty confirmation fails the
                // match test.
                if (etOldPassword.Text == "" && etConfirmPasswrod.Text=="")
                {
                    Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseWriteTheCompleteContent), Language.StringByID(MyInternationalizationString.Close));
                    alert.Show();
                }
                else
                {
                    // Only the trimmed length counts: " 123456" becomes 6 and passes, while
                    // "1234567" gives 7 and shows this tip with CloseTime 4.
                    if (etOldPassword.Text.Trim().Length != 6)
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
                        // Both sides are trimmed, so a confirmation with extra surrounding spaces
                        // still matches.
                        if (etOldPassword.Text.Trim() != etConfirmPasswrod.Text.Trim())
                        {
                            Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.RepeatPasswordsDidNotmatch), Language.StringByID(MyInternationalizationString.Close));
                            alert.Show();
                        }
                        else
                        {
                            // The lock is updated before the save call, so the save receives the
                            // object with the password already added.
                            doorLock.AddDoorLockPassword(etOldPassword.Text.Trim());
                            FileUtils.SaveEquipmentMessage(doorLock, "");
                            Tip successTip = new Tip()
                            {
                                MaxWidth = 150,
                                Text = Language.StringByID(MyInternationalizationString.SetSuccessfully),
                                Direction = AMPopTipDirection.Down,
                                CloseTime = 2
                            };
                            // The success tip is anchored to OK, the sender, just before the page
                            // switch.
                            successTip.Show((View)sender);
                            // The page detaches first. The RemotelyUnlock page is then added as
                            // the newest child, so ChildrenCount - 1 selects it.
                            this.RemoveFromParent();
                            RemotelyUnlock remotelyUnlock = new RemotelyUnlock(this.doorLock);
                            UserMiddle.DevicePageView.AddChidren(remotelyUnlock);
                            remotelyUnlock.ShowUserRemoteUnLock();
                            UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                        }
                    }
                }
            };
        }
    }
}
