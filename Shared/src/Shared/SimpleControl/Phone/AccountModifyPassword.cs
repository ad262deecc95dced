/*
 * Builds a phone settings screen that changes the logged-in user's password. The constructor only
 * sets the background, so ShowAccountModifyPassword must be called before the view shows any
 * content. That method adds a header with a back button, a read-only account row, three masked
 * text fields and a save button. Their handlers are lambdas that capture these local controls. On
 * save, the new password is checked and sent with the old one as JSON to the "UpdatePassword"
 * request. After a SUCCESS reply, the MD5 of the new password is stored on MainPage.LoginUser and
 * this view is removed.
 */
using System;
using Newtonsoft.Json;

namespace Shared.SimpleControl.Phone
{
    public class AccountModifyPassword : FrameLayout
    {
        public AccountModifyPassword()
        {
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        /// <summary>
        /// Every control is a local variable, and the event lambdas below capture them, so no
        /// fields are needed to read the fields' text later.
        /// </summary>
        public void ShowAccountModifyPassword()
        {
            // The header starts 36 design units down and is 90 tall, so it ends at 126; the body
            // frame's height below subtracts the same 126.
            FrameLayout Frame01 = new FrameLayout
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
            };
            AddChidren(Frame01);

            Button btnTitle = new Button
            {
                TextAlignment = TextAlignment.Middle_Center,
                Text = Language.StringByID(R.MyInternationalizationString.Account),
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
            };
            Frame01.AddChidren(btnTitle);
            //logo图片
            Button btnLogo = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.Left_Center
            };
            Frame01.AddChidren(btnLogo);
            //返回
            Button btnBack = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                Gravity = Gravity.Left_Center,
            };
            Frame01.AddChidren(btnBack);
            // Going back only changes the page index of UserMiddle.SettingPageView; it does not
            // remove this view from it.
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                // Selects the second-to-last page: with 5 pages, ChildrenCount - 2 gives index 3.
                UserMiddle.SettingPageView.PageIndex
                    = UserMiddle.SettingPageView.ChildrenCount - 2;
            };

            // Placed at the header's bottom and sized to DesignHeight - 126, so it fills the
            // screen below the 36-unit offset and the 90-unit header.
            FrameLayout Frame01Main = new FrameLayout
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight - 126),//添加缩放比
                Y = Frame01.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            AddChidren(Frame01Main);


            // Disabled so it only shows the account string and takes no taps; it occupies 140
            // design units.
            Button btn_NickName = new Button
            {
                Height = Application.GetRealHeight(140),
                Text = MainPage.LoginUser.AccountString,
                Enable = false,
                TextColor = SkinStyle.Current.TextColor1
            };
            Frame01Main.AddChidren(btn_NickName);


            // The height leaves out both the 126 units above the body and the 140-unit account
            // row.
            FrameLayout Frame01Main02 = new FrameLayout
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - 140),//添加缩放比
            };
            Frame01Main.AddChidren(Frame01Main02);

            // In design units the three fields sit at Y 200, 360 and 520: each is 90 tall and the
            // next starts 70 below the previous bottom. The last one ends at 610, which leaves
            // space above the save button at 750.
            EditText originalPassword = new EditText
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(70),
                Y = Application.GetRealHeight(200),
                PlaceholderText = Language.StringByID(R.MyInternationalizationString.PleaseEnterOldPassword),
                UnSelectedImagePath = "Register/Register_Password_kuang.png",
                PlaceholderTextColor = SkinStyle.Current.PlaceholderTextColor,
                TextAlignment = TextAlignment.Middle_Center,
                Radius = (uint)Application.GetRealHeight(0),
                SecureTextEntry = true,
                TextColor = SkinStyle.Current.TextColor1
            };
            originalPassword.MouseUpEventHandler += (sender, e) =>
            {
            };
            Frame01Main02.AddChidren(originalPassword);

            // The new-password and confirmation fields are masked in the same way as the
            // old-password field.
            EditText etNewPassword = new EditText
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(70),
                Y = originalPassword.Bottom + Application.GetRealHeight(70),
                UnSelectedImagePath = "Register/Register_Password_kuang.png",
                PlaceholderText = Language.StringByID(R.MyInternationalizationString.PleaseSetNewPasword),
                PlaceholderTextColor = SkinStyle.Current.PlaceholderTextColor,
                TextAlignment = TextAlignment.Middle_Center,
                Radius = (uint)Application.GetRealHeight(0),
                TextColor = SkinStyle.Current.TextColor1,
                SecureTextEntry = true,
            };
            Frame01Main02.AddChidren(etNewPassword);

            EditText etNewPassword2 = new EditText
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(70),
                Y = etNewPassword.Bottom + Application.GetRealHeight(70),
                UnSelectedImagePath = "Register/Register_Password_kuang.png",
                PlaceholderText = Language.StringByID(R.MyInternationalizationString.PleaseConfirmNewPassword),
                PlaceholderTextColor = SkinStyle.Current.PlaceholderTextColor,
                TextAlignment = TextAlignment.Middle_Center,
                Radius = (uint)Application.GetRealHeight(0),
                TextColor = SkinStyle.Current.TextColor1,
                SecureTextEntry = true
            };
            Frame01Main02.AddChidren(etNewPassword2);

            Button btnSave = new Button
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(70),
                Y = Application.GetRealHeight(750),
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextID = R.MyInternationalizationString.SAVE,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 16
            };

            Frame01Main02.AddChidren(btnSave);

            // Shown under the confirmation field when the two new passwords differ; it stays for
            // 20, much longer than the length tip's 3.
            Tip tipConfrimPW = new Tip()
            {
                MaxWidth = 250,
                Text = Language.StringByID(R.MyInternationalizationString.NewCipherInconsistencies),
                Direction = AMPopTipDirection.Top,
                CloseTime = 20
            };

            Tip tipPasswordLength = new Tip()
            {
                MaxWidth = 250,
                Text = Language.StringByID(R.MyInternationalizationString.PasswordLenghtTip),
                Direction = AMPopTipDirection.Top,//方向上
                CloseTime = 3
            };


            // Runs on every edit of the confirmation field. The tip appears only when both trimmed
            // texts have the same length but differ. "abc1" against "abc2" shows it, while "abc"
            // against "abc1" does not, so the user is not warned while still typing.
            etNewPassword2.TextChangeEventHandler += (sender, e) =>
            {
                if (etNewPassword.Text.Trim().Length == etNewPassword2.Text.Trim().Length && etNewPassword.Text.Trim() != etNewPassword2.Text.Trim())
                {
                    tipConfrimPW.Show(etNewPassword2);
                }
            };

            btnSave.MouseDownEventHandler += (sender, e) =>
            {
                // Marks the button as pressed so SelectedBackgroundColor shows; the mouse-up
                // handler clears it first thing.
                btnSave.IsSelected = true;
            };

            btnSave.MouseUpEventHandler += (sender, e) =>
            {
                try
                {
                    btnSave.IsSelected = false;

                    // With no logged-in user the save silently does nothing.
                    if (MainPage.LoginUser == null) return;
                    // The text is trimmed first, so a new password of only spaces counts as empty
                    // and shows the empty-password alert.
                    if (string.IsNullOrEmpty(etNewPassword.Text.Trim()))
                    {
                        new Alert(Language.StringByID(R.MyInternationalizationString.Tip),
                        Language.StringByID(R.MyInternationalizationString.NewPasswordIsEmpty),
                        Language.StringByID(R.MyInternationalizationString.Close)
                        ).Show();
                        return;
                    }
                    else
                    {
                        // Comparison uses trimmed values, so "abc " and "abc" are treated as
                        // equal, and the trimmed value is what gets sent.
                        if (etNewPassword.Text.Trim() != etNewPassword2.Text.Trim())
                        {
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip),
                            Language.StringByID(R.MyInternationalizationString.PleaseConfirmPasswordIsCorrect),
                            Language.StringByID(R.MyInternationalizationString.Close)
                            ).Show();
                            return;
                        }
                        else
                        {
                            string oldpw = originalPassword.Text.Trim();
                            string newPassword = etNewPassword.Text.Trim();

                            try
                            {
                                try
                                {
                                    // The request body is the serialized UpdatePasswordObj,
                                    // carrying the trimmed old password and the new one.
                                    var changeJSON = JsonConvert.SerializeObject(new UpdatePasswordObj()
                                    {
                                        OldPassword = oldpw,
                                        Password = newPassword
                                    });
                                    // Only a StateCode of exactly "SUCCESS" changes anything; any
                                    // other code skips the success block and falls through to the
                                    // finally step.
                                    var result = MainPage.RequestHttps("UpdatePassword", changeJSON, true, true);
                                    if (result.StateCode == "SUCCESS")
                                    {
                                        // The stored password is the Utlis.MD5Encrypt hash of the
                                        // new password, not the plain text. SaveUserInfo then
                                        // persists it so the saved login matches the server.
                                        var md5pass = Utlis.MD5Encrypt(newPassword);
                                        MainPage.LoginUser.Password = md5pass;
                                        MainPage.LoginUser.SaveUserInfo();
                                        // UI changes are sent to the main thread. The view is
                                        // removed from its parent before the success alert is
                                        // shown.
                                        Application.RunOnMainThread(() =>
                                        {
                                            RemoveFromParent();
                                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip),
                                                Language.StringByID(R.MyInternationalizationString.PasswordModificationSuccess),
                                                Language.StringByID(R.MyInternationalizationString.Close)
                                               ).Show();
                                        });
                                    }
                                }
                                catch
                                {
                                    // Any exception from serializing, the request or saving user
                                    // info ends here and shows the server-failure alert.
                                    Application.RunOnMainThread(() =>
                                    {
                                        new Alert(Language.StringByID(R.MyInternationalizationString.Tip),
                                      Language.StringByID(R.MyInternationalizationString.FailureToServer),
                                      Language.StringByID(R.MyInternationalizationString.Close)
                                     ).Show();
                                    });
                                }
                            }
                            finally
                            {
                                // Runs on success, on a non-SUCCESS reply and after the inner
                                // catch alike, so the shared MainPage.Loading indicator is always
                                // hidden.
                                Application.RunOnMainThread(() =>
                                {
                                    MainPage.Loading.Hide();
                                });
                            }

                        }
                    }
                }
                catch (Exception)
                {
                    // Catches exceptions thrown outside the inner try, such as while reading the
                    // text fields, and shows the check-internet alert directly without switching
                    // to the main thread.
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip),
                      Language.StringByID(R.MyInternationalizationString.CheckInternet),
                      Language.StringByID(R.MyInternationalizationString.Close)
                     ).Show();
                }

            };
        }
    }
}
