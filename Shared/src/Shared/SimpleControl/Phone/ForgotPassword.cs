/*
 * Builds a full-screen password recovery dialog with two routes, chosen by a pair of tabs. The
 * email route checks the address and posts a ForgetPassword request. The phone route walks a
 * PageLayout through three pages: SignPhone success appends an SMS code page, ValidateSmsCode
 * success appends a new-password page, and ForgetPasswordAction success closes the dialog and
 * opens AccountLogin prefilled. Each network call runs on a background task and hands UI work back
 * through Application.RunOnMainThread, with MainPage.Loading started before the call and hidden in
 * a finally. The bodyPageView field is shared by every step, so later pages can be appended to it
 * and navigated to.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.SimpleControl.R;
using Xamarin.Essentials;


namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// 忘记密码
    /// </summary>
	public class ForgotPassword : Dialog
    {
        //SMS 用
        private PageLayout bodyPageView;
        /// <summary>
        /// Builds the title bar, the tab strip and the email form at construction; the SMS and
        /// new-password pages are only added later, after the server replies.
        /// </summary>
        public ForgotPassword()
        {
            BackgroundColor = SkinStyle.Current.MainColor;
            ForgotPasswordShow();
        }


        #region -----UI-----
        /// <summary>
        /// 忘记添加模块的位置
        /// </summary>
        void ForgotPasswordShow()
        {
            // The title bar starts 36 design units down and is 90 tall, so its Bottom (126 design
            // units) is where the body begins.
            var titleView = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90)
            };
            AddChidren(titleView);

            var title = new Button()
            {
                TextAlignment = TextAlignment.Center,
                Text = Language.StringByID(MyInternationalizationString.ForgotPassword),
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
            };
            titleView.AddChidren(title);


            //This logo
            var logo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.LeftCenter,
            };
            titleView.AddChidren(logo);

            //返回按钮
            var btnBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png", 
                Gravity = Gravity.LeftCenter,
            };
            titleView.AddChidren(btnBack);

            // Back discards this dialog and returns to a new AccountLogin with empty account and
            // password fields.
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                new AccountLogin("", "").Show();
                Close();
            };

            ///登錄 body
            bodyPageView = new PageLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                Y = titleView.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            // The body height of DesignHeight - 126 is the space left under the 36 + 90 unit title
            // area.
            AddChidren(bodyPageView);

            // Keeps the page stack in step with the visible page. When the user pages back so that
            // the new index e equals ChildrenCount - 2, the last page is removed. With three pages
            // (form, SMS, password), going back to index 1 drops the password page, so a later
            // successful code check appends a fresh one and PageIndex = ChildrenCount - 1 lands on
            // it.
            bodyPageView.PageChange += (sender, e) =>
            {
                if (bodyPageView.ChildrenCount - 2 == e)
                {
                    bodyPageView.RemoveAt(bodyPageView.ChildrenCount - 1);
                }
                Utlis.WriteLine("D" + e);
            };

            // First pager page, at index 0: it holds the tab strip and the form container that
            // both tabs redraw, and the phone steps append their pages after it.
            var bpSigin = new FrameLayout();
            bodyPageView.AddChidren(bpSigin);
            //去掉分页
            bodyPageView.IsShowPoint = false;
            // Tab strip of two 250-wide buttons side by side filling the 500-wide frame;
            // IsSelected marks the active tab.
            var defaultargumentsView = new FrameLayout()
            {
                Gravity = Gravity.CenterHorizontal,
                Y = Application.GetRealHeight(20),
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0
            };
            bpSigin.AddChidren(defaultargumentsView);

            var btnEmailRegistration = new Button()
            {
                Width = Application.GetRealWidth(250),
                BackgroundColor = SkinStyle.Current.SubtitleView,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextID = MyInternationalizationString.MailboxAccount,
                TextAlignment = TextAlignment.Center,
                IsSelected = true,
                TextColor = SkinStyle.Current.TextColor2
            };
            defaultargumentsView.AddChidren(btnEmailRegistration);

            var btnPhoneRegistration = new Button()
            {
                X = btnEmailRegistration.Right,
                Width = Application.GetRealWidth(250),
                BackgroundColor = SkinStyle.Current.SubtitleView,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextID = MyInternationalizationString.MobileAccount,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor2
            };
            defaultargumentsView.AddChidren(btnPhoneRegistration);

            // Shared container for whichever form is active; its height takes a further 105 units
            // (20 offset + 85 strip height) off the body height so it fits under the tab strip.
            var FrameLayoutView = new FrameLayout()
            {
                Y = defaultargumentsView.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - 105),
            };
            bpSigin.AddChidren(FrameLayoutView);

            // Each tab sets both selection flags and rebuilds the container, so switching tabs
            // discards anything typed in the other form.
            btnEmailRegistration.MouseUpEventHandler += (sender, e) =>
            {
                btnEmailRegistration.IsSelected = true;
                btnPhoneRegistration.IsSelected = false;
                EmailForgot(FrameLayoutView);
            };

            btnPhoneRegistration.MouseUpEventHandler += (sender, e) =>
            {
                btnEmailRegistration.IsSelected = false;
                btnPhoneRegistration.IsSelected = true;
                PhoneReagistrationView(FrameLayoutView);
            };

            // Email is the default route, matching the email tab's initial IsSelected = true.
            EmailForgot(FrameLayoutView);
        }

        /// <summary>
        /// 忘记用邮箱
        /// </summary>
        void EmailForgot(FrameLayout FrameLayoutView)
        {
            // Clearing first lets this method run again on the same container without stacking
            // duplicate fields.
            FrameLayoutView.RemoveAll();

            var Register_Email_Address = new EditText()
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                X = Application.GetRealWidth(70),
                Y = Application.GetRealHeight(100),
                UnSelectedImagePath = "Register/Register_Email_Address.png",
                PlaceholderText = Language.StringByID(MyInternationalizationString.EmailAddress),
                PlaceholderTextColor = SkinStyle.Current.PlaceholderTextColor,
                TextAlignment = TextAlignment.Center,
                Radius = (uint)Application.GetRealHeight(0),
                TextColor = SkinStyle.Current.TextColor1,
            };
            FrameLayoutView.AddChidren(Register_Email_Address);

            var Register_Send = new Button()
            {
                Width = Application.GetRealWidth(247),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(196),
                Y = Register_Email_Address.Bottom + Application.GetRealHeight(80),
                BackgroundColor = SkinStyle.Current.ButtonColor1,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextID = MyInternationalizationString.Send,
                TextColor = SkinStyle.Current.TextColor2,
                TextAlignment = TextAlignment.Center,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0
            };
            FrameLayoutView.AddChidren(Register_Send);

            // The pressed look is set on mouse down and cleared at the start of the mouse-up
            // handler.
            Register_Send.MouseDownEventHandler += (sender, e) =>
            {
                Register_Send.IsSelected = true;
            };

            Register_Send.MouseUpEventHandler += (sender, e) =>
            {
                try
                {
                    MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                    Register_Send.IsSelected = false;
                    var emailAccount = Register_Email_Address.Text.Trim();
                    if (!new Regex("^\\s*([A-Za-z0-9_-]+(\\.\\w+)*@(\\w+\\.)+\\w{2,5})\\s*$").Match(emailAccount).Success)
                    {
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseCheckEmailAddressCorrectly), Language.StringByID(MyInternationalizationString.Close)).Show();
                        // Returning here still runs the finally block, so the loading indicator is
                        // hidden behind the alert.
                        return;
                    }

                    // The HTTP call runs off the UI thread. Only a SUCCESS state code produces a
                    // visible result; any other code leaves the dialog open with no message.
                    Task.Run(() =>
                    {
                        // Company carries MainPage.SoftSmsType, the same value the phone route
                        // sends with SignPhone.
                        var SignEmailObject = new ForgetPasswordObj()
                        {
                            Account = emailAccount,
                            Company = MainPage.SoftSmsType
                        };
                        var sendationJson = JsonConvert.SerializeObject(SignEmailObject);
                        var result = MainPage.RequestHttps("ForgetPassword", sendationJson);
                        if (result.StateCode == "SUCCESS")
                        {
                            // Dialog and navigation changes go back to the main thread; the login
                            // screen is prefilled with the submitted email.
                            Application.RunOnMainThread(() =>
                            {
                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.AuthenticationMail), Language.StringByID(MyInternationalizationString.Close)).Show();
                                Close();
                                new AccountLogin(emailAccount, "").Show();
                            });
                        }
                    });

                }
                catch
                {
                    Application.RunOnMainThread(() =>
                    {
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.CheckInternet), Language.StringByID(MyInternationalizationString.Close)).Show();
                    });
                }
                finally
                {
                    // Runs on every exit from the try, including the early return after a failed
                    // format check.
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                }


            };


        }

        /// <summary>
        /// 手机注册视图
        /// </summary>
        void PhoneReagistrationView(FrameLayout registrationView)
        {
            // Clears the shared container so that switching from the email tab replaces its
            // fields.
            registrationView.RemoveAll();

            // A plain label above the input, not an interactive control.
            var defaultargumentsView = new Button()
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.CenterHorizontal,
                Y = Application.GetRealHeight(20),
                TextID = MyInternationalizationString.PhoneNumber,
                TextAlignment = TextAlignment.Left,
                TextSize = 12,
                TextColor = SkinStyle.Current.TextColor1
            };
            registrationView.AddChidren(defaultargumentsView);

            var FrameLayoutView = new FrameLayout()
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.CenterHorizontal,
                Y = defaultargumentsView.Bottom,
                BorderWidth = 1,
                Radius = 5,
                BorderColor = SkinStyle.Current.BorderColor
            };
            registrationView.AddChidren(FrameLayoutView);

            // The field sits inside the bordered frame, which supplies the border and the rounded
            // corners.
            var etPhoneNumber = new EditText()
            {
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1
            };
            FrameLayoutView.AddChidren(etPhoneNumber);

            // Next starts disabled and is only enabled by the text-change handler once more than
            // six characters are entered.
            var btnNext = new Button()
            {
                Y = FrameLayoutView.Bottom + Application.GetRealHeight(20),
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.CenterHorizontal,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                BackgroundColor = SkinStyle.Current.SubtitleView,
                SelectedBackgroundColor = SkinStyle.Current.MainColor,
                TextID = MyInternationalizationString.Next,
                TextAlignment = TextAlignment.Center,
                Enable = false,
                TextColor = SkinStyle.Current.TextColor2
            };
            registrationView.AddChidren(btnNext);

            btnNext.MouseUpEventHandler += (sender, e) =>
            {
                // The number is read on the UI thread before the task starts, so the background
                // code works on a fixed string.
                var phoneNum = etPhoneNumber.Text.Trim();
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                Task.Run(() =>
                {
                    try
                    {
                        var SignEmailObject = new SignPhoneObj()
                        {
                            Phone = phoneNum,
                            Company = MainPage.SoftSmsType
                        };
                        var sendationJson = JsonConvert.SerializeObject(SignEmailObject);
                        var result = MainPage.RequestHttps("SignPhone", sendationJson, true);
                        // Only a SUCCESS reply moves on. InitSMSView must run before the page
                        // index is set, because the target index is the child count after the new
                        // page is appended. For example, with only the form page present, the SMS
                        // page becomes child 1 and PageIndex is set to 1.
                        if (result.StateCode == "SUCCESS")
                        {
                            Application.RunOnMainThread(() =>
                            {
                                InitSMSView(phoneNum);
                                //跳到下一页
                                bodyPageView.PageIndex = bodyPageView.ChildrenCount - 1;
                            });
                        }
                    }
                    catch
                    {
                        // Any exception while building, sending or reading the request is reported
                        // through MainPage.FailureToServer; the finally block still hides the
                        // loading indicator.
                        MainPage.FailureToServer();
                    }
                    finally
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                        });
                    }
                });
            };

            // Allows at most 11 characters and gates Next on length. More than six characters
            // enables it, fewer than six disables it, and exactly six leaves it as it was.
            etPhoneNumber.TextChangeEventHandler += (sender, e) =>
            {
                // A 12-character input is cut back to its first 11 characters, and the handler
                // returns without changing the button.
                if (e.Length > 11)
                {
                    etPhoneNumber.Text = e.Remove(11);
                    return;
                }
                if (e.Length > 6)
                {
                    btnNext.IsSelected = btnNext.Enable = true;
                    // A digits-only check on the trimmed text decides whether a tip appears below
                    // the field for three seconds. For example 1234567 returns quietly, while
                    // 12345a7 shows the PhoneNumberErorr tip.
                    if (new Regex("^\\d+$").Match(etPhoneNumber.Text.Trim()).Success)
                    {
                        btnNext.IsSelected = btnNext.Enable = true;
                        return;
                    }
                    new Tip()
                    {
                        CloseTime = 3,
                        Text = Language.StringByID(MyInternationalizationString.PhoneNumberErorr),
                        Direction = AMPopTipDirection.Bottom,
                    }.Show(etPhoneNumber);
                }
                else if (e.Length < 6)
                {
                    btnNext.IsSelected = btnNext.Enable = false;
                }
            };
        }

        /// <summary>
        /// 初始化短信验证
        /// </summary>
        /// <param name="mobileNumber">电话号</param>
        void InitSMSView(string mobileNumber)
        {

            // Appended as a new pager page after the current last one; the PageChange handler
            // removes it again if the user pages back to the form.
            var bpSMSView = new FrameLayout();
            bodyPageView.AddChidren(bpSMSView);

            var tvTag = new Button()
            {
                Gravity = Gravity.CenterHorizontal,
                Y = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                TextID = MyInternationalizationString.MobileVerificationCode,
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.Left
            };
            bpSMSView.AddChidren(tvTag);

            var etCode = new EditText()
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.CenterHorizontal,
                Y = tvTag.Bottom,
                BorderWidth = 1,
                Radius = 5,
                BorderColor = SkinStyle.Current.BorderColor,
                TextAlignment = TextAlignment.Center,
            };
            bpSMSView.AddChidren(etCode);

            var btnNext = new Button()
            {
                Y = etCode.Bottom + Application.GetRealHeight(20),
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.CenterHorizontal,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                BackgroundColor = SkinStyle.Current.SubtitleView,
                SelectedBackgroundColor = SkinStyle.Current.MainColor,
                TextID = MyInternationalizationString.Next,
                TextAlignment = TextAlignment.Center,
                Enable = false,
                TextColor = SkinStyle.Current.TextColor1
            };
            bpSMSView.AddChidren(btnNext);

            // Caps the code at six characters and enables Next only at exactly six. For example,
            // typing a seventh digit trims the text back to six, and five digits disable the
            // button.
            etCode.TextChangeEventHandler += (sender, e) =>
            {
                if (e.Length > 6)
                {
                    etCode.Text = e.Remove(6);
                }
                else if (e.Length == 6)
                {
                    btnNext.IsSelected = btnNext.Enable = true;
                }
                else
                {
                    btnNext.IsSelected = btnNext.Enable = false;
                }
            };

            btnNext.MouseUpEventHandler += (sender, e) =>
            {
                // The code is captured on the UI thread and sent with the phone number this page
                // was created for.
                var vCode = etCode.Text.Trim();

                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));

                Task.Run(() =>
                {
                    try
                    {
                        var signEamilActionObj = new ValidateSmsCodeObj()
                        {
                            Phone = mobileNumber,
                            Code = vCode
                        };
                        var sendationJson = JsonConvert.SerializeObject(signEamilActionObj);
                        var result = MainPage.RequestHttps("ValidateSmsCode", sendationJson);
                        // On SUCCESS the password page is appended and shown; with the form and
                        // SMS pages present it becomes child 2, and PageIndex becomes 2.
                        if (result.StateCode == "SUCCESS")
                        {
                            Application.RunOnMainThread(() =>
                            {
                                InitMobilePasswrod(mobileNumber);
                                //跳到下一页
                                bodyPageView.PageIndex = bodyPageView.ChildrenCount - 1;
                            });
                        }
                    }
                    catch
                    {
                        // Failures are reported the same way as in the SignPhone step, and the
                        // finally block still hides the loading indicator.
                        MainPage.FailureToServer();
                    }
                    finally
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                        });
                    }
                });
            };
        }

        /// <summary>
        /// 校验码验证通过后设置新密码
        /// </summary>
        void InitMobilePasswrod(string mobileNumber)
        {
            // Third pager page, reached only after the SMS code is accepted.
            var bpSMSView = new FrameLayout();
            bodyPageView.AddChidren(bpSMSView);

            //密码
            var tvPasswordTag = new Button()
            {
                Gravity = Gravity.CenterHorizontal,
                Y = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                TextID = MyInternationalizationString.Password,
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.Left
            };
            bpSMSView.AddChidren(tvPasswordTag);

            // SecureTextEntry masks the typed characters in both password fields.
            var etPassword = new EditText()
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.CenterHorizontal,
                Y = tvPasswordTag.Bottom,
                BorderWidth = 1,
                Radius = 5,
                BorderColor = SkinStyle.Current.BorderColor,
                SecureTextEntry = true,
                TextAlignment = TextAlignment.Center,
            };
            bpSMSView.AddChidren(etPassword);

            //重複输入密码标签
            var tvConfirmPasswordTag = new Button()
            {
                Gravity = Gravity.CenterHorizontal,
                Y = etPassword.Bottom + Application.GetRealHeight(20),
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                TextID = MyInternationalizationString.ConfirmPassword,
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.Left,
            };
            bpSMSView.AddChidren(tvConfirmPasswordTag);

            var etConfrimPassword = new EditText()
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.CenterHorizontal,
                Y = tvConfirmPasswordTag.Bottom,
                BorderWidth = 1,
                Radius = 5,
                BorderColor = SkinStyle.Current.BorderColor,
                SecureTextEntry = true,
                TextAlignment = TextAlignment.Center,
            };
            bpSMSView.AddChidren(etConfrimPassword);

            //確認按鈕下一步按鈕
            var btnNext = new Button()
            {
                Gravity = Gravity.CenterHorizontal,
                Y = etConfrimPassword.Bottom + Application.GetRealHeight(50),
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                TextID = MyInternationalizationString.Confrim,
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.Center,
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            bpSMSView.AddChidren(btnNext);

            // Checks run in order: first a trimmed password length of at least six, then equality
            // of the two trimmed fields. Either failure shows an alert and sends nothing. For
            // example '12345' fails the length check, and '123456' against '123457' fails the
            // match check.
            btnNext.MouseUpEventHandler += (sender, e) =>
            {
                if (etPassword.Text.Trim().Length < 6)
                {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PasswordLenghtTip), Language.StringByID(MyInternationalizationString.Close)).Show();
                    return;
                }
                if (etPassword.Text.Trim() != etConfrimPassword.Text.Trim())
                {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.RepeatPasswordsDidNotmatch), Language.StringByID(MyInternationalizationString.Close)).Show();
                    return;
                }

                // Both trimmed values are equal at this point, so the confirm field's text is used
                // as the new password.
                var newpw = etConfrimPassword.Text.Trim();


                MainPage.Loading.Start("Lading...");
                // Kept to prefill the login screen after success.
                var passwordText = etPassword.Text.Trim();
                Task.Run(() =>
                {
                    try
                    {
                        // Account is the phone number carried in from the SMS step.
                        var signEamilActionObj = new ForgetPasswordActionObj()
                        {
                            Account = mobileNumber,
                            Password = newpw
                        };
                        var sendationJson = JsonConvert.SerializeObject(signEamilActionObj);
                        var result = MainPage.RequestHttps("ForgetPasswordAction", sendationJson);
                        if (result.StateCode == "SUCCESS")
                        {
                            // Closes the dialog and opens AccountLogin with both the phone number
                            // and the new password filled in.
                            Application.RunOnMainThread(() =>
                            {
                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.ThePerationWasSuccessful), Language.StringByID(MyInternationalizationString.Close)).Show();
                                Close();
                                new AccountLogin(mobileNumber, passwordText).Show();
                            });
                        }
                    }
                    catch
                    {
                        // Unlike the two earlier phone steps, a failure here shows an alert
                        // directly rather than calling MainPage.FailureToServer.
                        Application.RunOnMainThread(() =>
                        {
                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.FailureToServer), Language.StringByID(MyInternationalizationString.Close)).Show();
                        });
                    }
                    finally
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                        });
                    }
                });
            };
        }


        #endregion

    }
}
