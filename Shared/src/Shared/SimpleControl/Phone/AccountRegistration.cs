/*
 * Builds an account registration dialog with an email mode and a phone mode, shown in a paged
 * layout below a title bar. Email mode checks the form locally and then sends one "SignIn"
 * request. Phone mode chains requests: "IsExistingAccount" and then "SignPhone" add an SMS code
 * page, "ValidateSmsCode" adds a password page, and "SignIn" finishes. Each request runs on a
 * background task, and every view change is posted back with Application.RunOnMainThread. After a
 * successful sign-up the dialog closes and opens AccountLogin with the new credentials filled in.
 */
using System;
using Android.OS;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Shared.SimpleControl;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Everything is built in the constructor, so a new instance is ready to Show without further
    /// calls.
    /// </summary>
    public class AccountRegistration : Dialog
    {
        /// <summary>
        /// Page 0 holds the mode switch and the form. The phone flow appends pages and navigates to
        /// the last one. Pages are removed again when the user pages back.
        /// </summary>
        private PageLayout bodyPageView;
        public AccountRegistration() {
            BackgroundColor = SkinStyle.Current.MainColor;
            //创建注册界面
            ShowRegisterView();
        }

        public void ShowRegisterView() {
            // The title bar occupies design rows 36 to 126. Those two numbers are subtracted when
            // sizing bodyPageView and registrationView, so changing them here means changing those
            // heights too.
            var titlebarView = new FrameLayout {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            AddChidren(titlebarView);

            var titleView = new Button {
                TextAlignment = TextAlignment.Center,
                Text = Language.StringByID(R.MyInternationalizationString.UserAccount),
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1
            };
            titlebarView.AddChidren(titleView);

            var logoView = new Button {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.Left
            };
            titlebarView.AddChidren(logoView);

            var backView = new Button {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.Left
            };
            titlebarView.AddChidren(backView);
            // Going back throws away everything typed here and opens a login dialog with an empty
            // account and password.
            backView.MouseUpEventHandler += (sender, e) => {
                Close();
                new AccountLogin("", "").Show();
            };
            // The body fills the rest of the design height below the title bar. For example, a
            // design height of 1000 leaves 1000 - 36 - 90 = 874 design units before scaling.
            bodyPageView = new PageLayout {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight - 36 - 90),
                Y = titlebarView.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            AddChidren(bodyPageView);
            // When the event value equals the index of the second-to-last page, the last page is
            // dropped. For example, with three pages (form, SMS, password), a value of 1 removes
            // the password page. A later success then builds a fresh page instead of reusing a
            // stale one.
            bodyPageView.PageChange += (sender, e) => {
                if (bodyPageView.ChildrenCount - 2 == e)
                    //移除下一页视图
                    bodyPageView.RemoveAt(bodyPageView.ChildrenCount - 1);
            };
            // This frame is page 0. It holds the mode switch bar and the form container.
            var registrationStylew = new FrameLayout();
            bodyPageView.AddChidren(registrationStylew);

            bodyPageView.IsShowPoint = false;
            // The bar is 500 wide and holds two 250-wide buttons side by side, so their widths
            // must add up to the bar width.
            var registrationStyleLayout = new FrameLayout {
                Gravity = Gravity.Bottom,
                Y = Application.GetRealHeight(20),
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0
            };
            registrationStylew.AddChidren(registrationStyleLayout);

            // Selected from the start because email is the form built at the end of
            // ShowRegisterView.
            var btnEmailRegistration = new Button {
                Width = Application.GetRealWidth(250),
                BackgroundColor = SkinStyle.Current.SubtitleView,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextID = R.MyInternationalizationString.MailboxRegistration,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                IsSelected = true
            };
            registrationStyleLayout.AddChidren(btnEmailRegistration);

            // Placed at the email button's right edge, so it depends on that button's width
            // already being set.
            var btnPhoneRegistration = new Button {
                X = btnEmailRegistration.Right,
                Width = Application.GetRealWidth(250),
                BackgroundColor = SkinStyle.Current.SubtitleView,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextID = R.MyInternationalizationString.MobileRegistration,
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.Center
            };
            registrationStyleLayout.AddChidren(btnPhoneRegistration);

            // Both forms are rebuilt inside this container. Its height removes 126 for the title
            // bar (36 + 90) and 105 for the switch bar (20 offset + 85 height).
            var registrationView = new FrameLayout {
                Y = registrationStyleLayout.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - 105)
            };
            registrationStylew.AddChidren(registrationView);

            //邮箱注册
            btnEmailRegistration.MouseUpEventHandler += (sender, e) => {
                // Only one mode button is highlighted at a time. Each tap rebuilds the form, so
                // anything already typed is lost, even when the current mode is tapped again.
                btnEmailRegistration.IsSelected = true;
                btnPhoneRegistration.IsSelected = false;
                EmailRegistrationView(registrationView);
            };

            //手机注册
            btnPhoneRegistration.MouseUpEventHandler += (sender, e) => {
                btnEmailRegistration.IsSelected = false;
                btnPhoneRegistration.IsSelected = true;
                PhoneReagistrationView(registrationView);
            };
            EmailRegistrationView(registrationView);
        }

        /// <summary>
        /// Clears the shared container and stacks label and field pairs. Each field starts at its
        /// label's bottom, with a 20-unit gap before the next label. The OK handler validates the
        /// fields and sends the sign-up request.
        /// </summary>
        private void EmailRegistrationView(FrameLayout registrationView) {
            // The mode buttons call this builder and the phone builder repeatedly. Without
            // clearing, the forms would pile on top of each other.
            registrationView.RemoveAll();
            var lblAccount = new Button {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                X = Application.GetRealWidth(70),
                Y = Application.GetRealHeight(20),
                TextID = R.MyInternationalizationString.Account,
                TextAlignment = TextAlignment.CenterLeft,
                TextSize = 12,
                TextColor = SkinStyle.Current.TextColor1
            };
            registrationView.AddChidren(lblAccount);

            //邮箱
            var etEmailAddress = new EditText {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                X = Application.GetRealWidth(70),
                Y = lblAccount.Bottom,
                TextAlignment = TextAlignment.Center,
                BorderWidth = 1,
                Radius = 5,
                BorderColor = SkinStyle.Current.BorderColor,
                TextColor = SkinStyle.Current.TextColor1
            };
            registrationView.AddChidren(etEmailAddress);

            // Heights chain in design units: the account label spans 20 to 105, the email field
            // 105 to 190, and this label starts at 210.
            var lblPassword = new Button {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                X = Application.GetRealWidth(70),
                Y = etEmailAddress.Bottom + Application.GetRealHeight(20),
                TextID = R.MyInternationalizationString.Password,
                TextAlignment = TextAlignment.CenterLeft,
                TextSize = 12,
                TextColor = SkinStyle.Current.TextColor1
            };
            registrationView.AddChidren(lblPassword);

            //密码
            var etPasswrod = new EditText {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                X = Application.GetRealWidth(70),
                Y = lblPassword.Bottom,
                BorderWidth = 1,
                Radius = 5,
                BorderColor = SkinStyle.Current.BorderColor,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                SecureTextEntry = true
            };
            registrationView.AddChidren(etPasswrod);

            var lblRepeatPassword = new Button {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                X = Application.GetRealWidth(70),
                Y = etPasswrod.Bottom + Application.GetRealHeight(20),
                TextID = R.MyInternationalizationString.RepeatPassword,
                TextAlignment = TextAlignment.CenterLeft,
                TextSize = 12,
                TextColor = SkinStyle.Current.TextColor1
            };
            registrationView.AddChidren(lblRepeatPassword);

            //重复密码
            var etConfirmPassword = new EditText {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                X = Application.GetRealWidth(70),
                Y = lblRepeatPassword.Bottom,
                BorderWidth = 1,
                Radius = 5,
                BorderColor = SkinStyle.Current.BorderColor,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                SecureTextEntry = true
            };
            registrationView.AddChidren(etConfirmPassword);

            //确定按钮
            var btnOK = new Button {
                Width = Application.GetRealWidth(247),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(196),
                Y = Application.GetRealHeight(700),
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextID = R.MyInternationalizationString.OK,
                TextColor = SkinStyle.Current.TextColor1,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                TextSize = 18
            };
            registrationView.AddChidren(btnOK);

            //所有事件委托都从这里添加开始
            btnOK.MouseDownEventHandler += (sender, e) => {
                btnOK.IsSelected = true;
            };
            btnOK.MouseUpEventHandler += (sender, e) => {
                btnOK.IsSelected = false;
            };
            btnOK.MouseUpEventHandler += (sender, e) => {

                var emailRule = new Regex(@"^\s*([A-Za-z0-9_-]+(\.\w+)*@(\w+\.)+\w{2,5})\s*$");
                Match match = emailRule.Match(etEmailAddress.Text);
                // The account is trimmed to match the regex, which tolerates spaces around the
                // address.
                var account = etEmailAddress.Text.Trim();
                var passwordText = etPasswrod.Text.Trim();
                // Checks run in order, and the first one that fails shows an alert and returns, so
                // the user sees one message at a time.
                if (!match.Success)
                {
                    //如果邮箱地址书写不正确则提示错误
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseCheckEmailAddressCorrectly), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    return;
                }
              
                else if (etPasswrod.Text.Trim().Length < 6)
                {
                    //如果密码长度小于6位则提示错误
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PasswordLenghtTip), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    return;
                }
                else if (etPasswrod.Text == "" && etConfirmPassword.Text == "")
                {
                    //如果所有栏都有空的则通知用户填写
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseWriteTheCompleteContent), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    return;
                }
                else if (string.IsNullOrEmpty(etConfirmPassword.Text.Trim()))
                {
                    //确认密码为空则提示错误
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterConfirmationPassword), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    return;
                }
                else if (etPasswrod.Text.Trim() != etConfirmPassword.Text.Trim())
                {
                    //重复密码不一致则提示错误
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.RepeatPasswordsDidNotmatch), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    return;
                }
                // The request runs off the UI thread. The loading indicator and any dialogs are
                // posted back to it.
                System.Threading.Tasks.Task.Run(() => {
                    try {
                        Application.RunOnMainThread(() => {
                            MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));

                        });
                        // The payload carries the trimmed account and password, the current
                        // language, and MainPage.SoftSmsType as Company.
                        string parameter = JsonConvert.SerializeObject(new SignInObj { Account = account, Password = passwordText, Language = Language.CurrentLanguage,Company= MainPage.SoftSmsType});
                        // Only a state code of "SUCCESS" moves on. Any other code leaves the
                        // dialog open, and this handler shows nothing.
                        if (MainPage.RequestHttps("SignIn", parameter, false, true, "").StateCode == "SUCCESS")
                            Application.RunOnMainThread(() => {
                                // Shows the notice, closes this dialog, and opens login prefilled
                                // with the account and password just registered.
                                new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.AuthenticationMail), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                Close();
                                new AccountLogin(account, passwordText).Show();
                            });
                    } catch {
                        MainPage.FailureToServer();
                        return;
                    } finally {
                        Application.RunOnMainThread(() => {
                            MainPage.Loading.Hide();
                        });
                    }
                });
            };
        }

        /// <summary>
        /// Clears the container and builds a single number field with a Next button. The button
        /// starts disabled and is toggled by the field's text-change handler.
        /// </summary>
        private void PhoneReagistrationView(FrameLayout registrationView) {
            registrationView.RemoveAll();
            //手机号码 
            var phoneTitle = new Button {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = Application.GetRealHeight(20),
                TextID = R.MyInternationalizationString.PhoneNumber,
                TextAlignment = TextAlignment.CenterLeft,
                TextSize = 12,
                TextColor = SkinStyle.Current.TextColor1
            };
            registrationView.AddChidren(phoneTitle);

            // A bordered frame around the number field. The EditText gets no size of its own
            // inside it.
            var phoneView = new FrameLayout {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = phoneTitle.Bottom,
                BorderWidth = 1,
                Radius = 5,
                BorderColor = SkinStyle.Current.BorderColor,
            };
            registrationView.AddChidren(phoneView);

            var etPhoneNumber = new EditText {
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
            };
            phoneView.AddChidren(etPhoneNumber);

            var btnNext = new Button {
                Y = phoneView.Bottom + Application.GetRealHeight(20),
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                BackgroundColor = SkinStyle.Current.SubtitleView,
                SelectedBackgroundColor = SkinStyle.Current.MainColor,
                TextID = R.MyInternationalizationString.Next,
                TextAlignment = TextAlignment.Center,
                Enable = false,
                TextColor = SkinStyle.Current.TextColor1,
            };
            registrationView.AddChidren(btnNext);

            btnNext.MouseUpEventHandler += (sender, e) => {
                // Only digits are accepted. A mismatch shows an alert and clears the field, so the
                // user starts over.
                var mobileNumber = etPhoneNumber.Text.Trim();
                var mobileRule = new Regex(@"^\d+$");
                Match match = mobileRule.Match(etPhoneNumber.Text.Trim());
                if (!match.Success) {
                    //如果手机号码者错误则提示用户
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PhoneNumberErorr), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    etPhoneNumber.Text = "";
                    return;
                }
                // Loading starts here, before the task is queued, whereas the email flow posts
                // Start from inside its task.
                MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));// 添加一个正在加载

                System.Threading.Tasks.Task.Run(() => {
                    try {
                        string parameter = JsonConvert.SerializeObject(new IsExistingAccountObj { Account=mobileNumber});

                        //首先判断是否已经注册
                        if (MainPage.RequestHttps("IsExistingAccount", parameter, false, true, "").StateCode == "SUCCESS") {
                            //如果未注册则进入发送验证码界面
                            string smsParameter = JsonConvert.SerializeObject(new SignPhoneObj { Phone=mobileNumber, Company = MainPage.SoftSmsType});
                            if (MainPage.RequestHttps("SignPhone", smsParameter, false, true, "").StateCode == "SUCCESS") {
                                Application.RunOnMainThread(() => {
                                    // The page must be appended first. Setting PageIndex to
                                    // ChildrenCount - 1 then lands on it; the reverse order would
                                    // point at the previous last page.
                                    InitSMSView(mobileNumber);
                                    bodyPageView.PageIndex = bodyPageView.ChildrenCount - 1;
                                });
                            }
                        }
                    } catch {
                        MainPage.FailureToServer();
                        return;
                    } finally {
                        Application.RunOnMainThread(() => {
                            MainPage.Loading.Hide();//取消正在加载
                        });
                    }
                });
            };

            // The handler receives the new text. Over 11 characters, the text is cut to the first
            // 11. From 7 to 11, Next is enabled before the digit check, and a non-digit only shows
            // a 3-second tip above the field. Under 6, Next is disabled. Exactly 6 matches no
            // branch, so the button keeps its last state: typing "1234567" enables it, deleting to
            // "123456" leaves it enabled, and "12345" disables it.
            etPhoneNumber.TextChangeEventHandler += (sender, e) => {
                if (e.Length > 11)
                    etPhoneNumber.Text = e.Remove(11);
                else if (e.Length > 6) {
                    btnNext.IsSelected = btnNext.Enable = true;
                    var mobileRule = new Regex(@"^\d+$");
                    Match match = mobileRule.Match(etPhoneNumber.Text.Trim());
                    if (match.Success)
                        btnNext.IsSelected = btnNext.Enable = true;
                    else
                        new Tip {
                            CloseTime = 3,
                            Text = Language.StringByID(R.MyInternationalizationString.PhoneNumberErorr),
                            Direction = AMPopTipDirection.Top
                        }.Show(etPhoneNumber);

                } else if (e.Length < 6)
                    btnNext.IsSelected = btnNext.Enable = false;
            };
        }

        /// <summary>
        /// Appends the SMS code page to bodyPageView. The number is captured by the handlers so the
        /// code request and the later pages can use it.
        /// </summary>
        void InitSMSView(string mobileNumber)
        {
            var smsView = new FrameLayout();
            bodyPageView.AddChidren(smsView);
            //label
            var mobileVerificationCode = new Button {
                Gravity = Gravity.Bottom,
                Y = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                TextID = R.MyInternationalizationString.MobileVerificationCode,
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterLeft
            };
            smsView.AddChidren(mobileVerificationCode);
            //添加验证码输入框
            EditText etCode = new EditText {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = mobileVerificationCode.Bottom,
                BorderWidth = 1,
                Radius = 5,
                BorderColor = SkinStyle.Current.BorderColor,
                TextAlignment = TextAlignment.Center
            };
            smsView.AddChidren(etCode);

            var btnNext = new Button() {
                Y = etCode.Bottom + Application.GetRealHeight(20),
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                BackgroundColor = SkinStyle.Current.SubtitleView,
                SelectedBackgroundColor = SkinStyle.Current.MainColor,
                TextID = R.MyInternationalizationString.Next,
                TextAlignment = TextAlignment.Center,
                Enable = false,
                TextColor = SkinStyle.Current.TextColor1,
            };
            smsView.AddChidren(btnNext);

            //验证码框的监听事件
            etCode.TextChangeEventHandler += (sender, e) => {
                // Caps the code at 6 characters and enables Next only at exactly 6. For example, 5
                // characters keeps it disabled, and a 7th character is cut off.
                if (e.Length > 6)
                    etCode.Text = e.Remove(6);
                else if (e.Length == 6)
                    btnNext.IsSelected = btnNext.Enable = true;
                else
                    btnNext.IsSelected = btnNext.Enable = false;
            };

            //点击下一步按钮进行验证
            btnNext.MouseUpEventHandler += (sender, e) => {
                // The trimmed code and the captured number form the verification payload.
                string vCode = etCode.Text.Trim();
                MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));// 添加一个正在加载
                System.Threading.Tasks.Task.Run(() => {
                    try {
                        string parameter = JsonConvert.SerializeObject(new ValidateSmsCodeObj { Phone=mobileNumber ,Code=vCode});
                        //验证验证码是否输入正确
                        if (MainPage.RequestHttps("ValidateSmsCode", parameter, false, true, "").StateCode == "SUCCESS") {
                            Application.RunOnMainThread(() => {
                                // Same order as the SMS step: append the password page, then move
                                // to the last index.
                                InitMobilePasswrod(mobileNumber);
                                bodyPageView.PageIndex = bodyPageView.ChildrenCount - 1;
                            });
                        }
                    } catch {
                        MainPage.FailureToServer();
                        return;
                    } finally {
                        Application.RunOnMainThread(() => {
                            MainPage.Loading.Hide();//取消正在加载
                        });
                    }
                });
            };
        }
        /// <summary>
        /// Appends the password page. Finish checks the two fields and sends the phone "SignIn"
        /// request.
        /// </summary>
        void InitMobilePasswrod(string mobileNumber) {
            var mpasswordView = new FrameLayout();
            bodyPageView.AddChidren(mpasswordView);
            //密码 
            var lblPassword = new Button {
                Gravity = Gravity.Bottom,
                Y = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                TextID = R.MyInternationalizationString.Password,
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterLeft,
            };
            mpasswordView.AddChidren(lblPassword);
            //添加密码输入框
            EditText etPassword = new EditText {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = lblPassword.Bottom,
                BorderWidth = 1,
                Radius = 5,
                BorderColor = SkinStyle.Current.BorderColor,
                SecureTextEntry = true,
                TextAlignment = TextAlignment.Center
            };
            mpasswordView.AddChidren(etPassword);

            //验证密码 
            var lblConfirmPassword = new Button {
                Gravity = Gravity.Bottom,
                Y = etPassword.Bottom + Application.GetRealHeight(20),
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                TextID = R.MyInternationalizationString.ConfirmPassword,
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterLeft,
            };
            mpasswordView.AddChidren(lblConfirmPassword);
            //添加验证密码输入框
            EditText etConfrimPassword = new EditText {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                Gravity = Gravity.Bottom,
                Y = lblConfirmPassword.Bottom,
                BorderWidth = 1,
                Radius = 5,
                BorderColor = SkinStyle.Current.BorderColor,
                SecureTextEntry = true,
                TextAlignment = TextAlignment.Center
            };
            mpasswordView.AddChidren(etConfrimPassword);

            //确定按钮
            var btnFinish = new Button {
                Gravity = Gravity.Bottom,
                Y = etConfrimPassword.Bottom + Application.GetRealHeight(50),
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(85),
                TextID = R.MyInternationalizationString.Confrim,
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.Center,
                BackgroundColor = SkinStyle.Current.MainColor
            };
            mpasswordView.AddChidren(btnFinish);
            btnFinish.MouseUpEventHandler += (sender, e) => {
                // Same order as the email checks: a length of at least 6 after trimming, then a
                // non-empty confirmation, then a match.
                if (etPassword.Text.Trim().Length < 6) {
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PasswordLenghtTip), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    return;
                }
                if (string.IsNullOrEmpty(etConfrimPassword.Text.Trim())) {
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterConfirmationPassword), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    return;
                }
                if (etPassword.Text.Trim() != etConfrimPassword.Text.Trim()) {
                    //重复密码不一致则提示错误
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.RepeatPasswordsDidNotmatch), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    return;
                }
                // Loading starts before the task, and the finally block inside the task hides it.
                MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));// 添加一个正在加载

                // Read on the calling thread so the task uses the value from the moment of the
                // tap.
                string passwordText = etPassword.Text.Trim();
                System.Threading.Tasks.Task.Run(() => {
                    try {
                        // Account is the phone number. Company is not set in this payload, unlike
                        // the email request.
                        string parameter = JsonConvert.SerializeObject(new SignInObj { Account = mobileNumber, Password = passwordText, Language = Language.CurrentLanguage});

                        //手机账号注册
                        if (MainPage.RequestHttps("SignIn", parameter, false, true, "").StateCode == "SUCCESS") {
                            Application.RunOnMainThread(() => {
                                new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TheAccountTegistrationIsSuccessful), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                Close();
                                // Login opens prefilled with the phone number and the trimmed
                                // password.
                                new AccountLogin(mobileNumber, passwordText).Show(); //返回登陆界面
                            });
                        }
                    } catch {
                        // Exceptions go to MainPage.FailureToServer; the finally block still hides
                        // loading.
                        MainPage.FailureToServer();
                        return;
                    } finally {
                        Application.RunOnMainThread(() => {
                            MainPage.Loading.Hide();//取消正在加载
                        });
                    }
                });
            };
        }

        
    }
}
