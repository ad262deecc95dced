/*
 * Builds a phone login dialog and carries out the login that follows. The dialog shows an account
 * field, a password field, register and forgot-password buttons and a login button. Accounts that
 * logged in before are read from the cached "AccountListDB" file and offered as suggestions under
 * the account field while the user types. Pressing login validates the input, then on a background
 * thread calls "Connection" and then "Login", stores the returned user in MainPage.LoginUser,
 * registers the push token and shows or hides the video intercom device type. GetHomeList then
 * reads that LoginUser and the shared accountListDB, loads the homes, picks the current region and
 * rebuilds the main UI on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Dialog whose whole UI is built by LoginViewShow; it can close itself to open the
    /// registration, forgot-password or account pages.
    /// </summary>
    public class AccountLogin : Dialog
    {
        /// <summary>
        /// Both arguments only prefill the text fields. With the empty defaults, the account is
        /// taken from the current LoginUser when one exists.
        /// </summary>
        public AccountLogin(string account = "", string password = "")
        {
            LoginViewShow(account, password);
        }

        /// <summary>
        /// Builds every control and wires all handlers in one pass. The lambdas close over local
        /// variables (accountListDB, accountList, account, password), so that state lives as long
        /// as the dialog's controls.
        /// </summary>
        public void LoginViewShow(string account = "", string password = "")
        {
            FrameLayout bodyView = new FrameLayout { BackgroundColor = SkinStyle.Current.ViewColor };
            AddChidren(bodyView);

            //如果已经登录，展示在设置
            if (MainPage.LoginUser is { IsLogin: true })
            {
                // When a user is already logged in, the dialog closes and an AccountView is
                // appended to the settings page. PageIndex is set to ChildrenCount - 1 so the view
                // just added is the one shown; with 3 children after the add, the index becomes 2.
                Close();
                AccountView view = new AccountView();
                UserMiddle.SettingPageView.AddChidren(view);
                view.ShouwAccountView();
                UserMiddle.SettingPageView.PageIndex = UserMiddle.SettingPageView.ChildrenCount - 1;
            }

            // Only an empty account argument is replaced. A non-empty argument passed by the
            // caller wins over the logged-in user's account.
            if (account == "" && MainPage.LoginUser != null)
            {
                account = MainPage.LoginUser.AccountString;
            }

            // Top area holding the logo. Later controls chain their Y from btnLogo.Bottom, so
            // moving the logo moves the form below it.
            var login = new FrameLayout
            {
                Height = Application.GetRealHeight(400)
            };
            bodyView.AddChidren(login);
            var btnLogo = new Button()
            {
                Y = Application.GetRealHeight(30),
                Height = Application.GetMinRealAverage(430),
                UnSelectedImagePath = MainPage.RegisterLogoString
            };
            login.AddChidren(btnLogo);

            //账号
            var accountBg = new FrameLayout
            {
                Width = Application.GetMinRealAverage(500),
                Height = Application.GetMinRealAverage(85),
                X = Application.GetRealWidth(70),
                Y = btnLogo.Bottom + Application.GetRealHeight(30),
                BackgroundImagePath = "Register/Register_Email_Address.png",
                Radius = (uint)Application.GetRealHeight(0)
            };
            bodyView.AddChidren(accountBg);

            // The account field sits inside accountBg at X 100, on top of the background image's
            // left part.
            EditText etAccount = new EditText
            {
                Width = Application.GetRealWidth(400),
                X = Application.GetRealWidth(100),
                PlaceholderTextColor = SkinStyle.Current.PlaceholderTextColor,
                PlaceholderText = Language.StringByID(MyInternationalizationString.Account),
                TextAlignment = TextAlignment.CenterVertical,
                Radius = (uint)Application.GetRealHeight(0),
                TextColor = SkinStyle.Current.TextColor1,
                Text = account
            };
            accountBg.AddChidren(etAccount);

            //读取缓存登录账号列表
            byte[] data = FileUtils.ReadFile("AccountListDB");

            var accountListDBString = CommonPage.MyEncodingUTF8.GetString(data);

            AccountListDB accountListDB = null;

            if (accountListDBString != null)
            {
                accountListDB = JsonConvert.DeserializeObject<AccountListDB>(accountListDBString);
            }
            // Falls back to an empty AccountListDB when deserializing yields null. The focus and
            // text handlers and GetHomeList use accountListDB.account without null checks.
            if (accountListDB == null) accountListDB = new AccountListDB();
            // Holds the current suggestion subset. The focus and text-change handlers reassign it
            // on each filter.
            List<string> accountList = accountListDB.account;

            //密码
            var passwordBg = new FrameLayout
            {
                Width = Application.GetMinRealAverage(500),
                Height = Application.GetMinRealAverage(85),
                X = Application.GetRealWidth(70),
                Y = accountBg.Bottom + Application.GetRealHeight(50),
                BackgroundImagePath = "Register/Register_Password_kuang.png"
            };
            bodyView.AddChidren(passwordBg);

            var etPasswrod = new EditText
            {
                Width = Application.GetRealWidth(327),
                X = Application.GetRealWidth(100),
                PlaceholderTextColor = SkinStyle.Current.PlaceholderTextColor,
                PlaceholderText = Language.StringByID(MyInternationalizationString.PleaseEnterPassword),
                TextAlignment = TextAlignment.CenterVertical,
                SecureTextEntry = true,
                TextColor = SkinStyle.Current.TextColor1,
                Text = password
            };
            passwordBg.AddChidren(etPasswrod);

            // Placed right after the password field's right edge inside passwordBg. Selected shows
            // the "ShowPW" image, unselected shows "HidePW".
            var btnShowPassword = new Button
            {
                X = etPasswrod.Right,
                Y = etPasswrod.Y + Application.GetRealHeight(12),
                Width = Application.GetRealWidth(73),
                Height = Application.GetRealHeight(60),
                SelectedImagePath = "SyterioAdd/ShowPW.png",
                UnSelectedImagePath = "SyterioAdd/HidePW.png",
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 2,
                Radius = 1
            };
            passwordBg.AddChidren(btnShowPassword);

            btnShowPassword.MouseUpEventHandler += (sender, e) =>
            {
                // Flips the selection, and secure entry follows as its inverse. The button starts
                // unselected while the field starts with SecureTextEntry = true, so the two stay
                // in step: selected means visible text.
                btnShowPassword.IsSelected = !btnShowPassword.IsSelected;
                etPasswrod.SecureTextEntry = !btnShowPassword.IsSelected;
            };

            // Enter in the account field hides the keyboard and moves focus to the password field.
            // Enter in the password field only hides the keyboard and does not log in.
            etAccount.EditorEnterAction += (obj) =>
            {
                Application.HideSoftInput();
                etPasswrod.Foucs = true;
            };
            etPasswrod.EditorEnterAction += (obj) => { Application.HideSoftInput(); };

            var btnRegister = new Button
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(85),
                X = Application.GetRealWidth(70),
                Y = passwordBg.Bottom + Application.GetRealHeight(10),
                TextID = MyInternationalizationString.Register,
                TextSize = 15f,
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterVertical
            };
            // Register closes this dialog before showing registration. Forgot-password shows its
            // page first and closes afterwards; both leave this dialog closed.
            btnRegister.MouseUpEventHandler += (sender, e) =>
            {
                Close();
                new AccountRegistration().Show();
            };
            bodyView.AddChidren(btnRegister);

            var btnForgetPassword = new Button
            {
                Width = Application.GetRealWidth(250),
                Height = Application.GetRealHeight(85),
                X = btnRegister.Right + Application.GetRealWidth(50),
                Y = passwordBg.Bottom + Application.GetRealHeight(10),
                TextID = MyInternationalizationString.ForgotPassword,
                TextSize = 15f,
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.Right
            };
            btnForgetPassword.MouseUpEventHandler += (sender, e) =>
            {
                new ForgotPassword().Show();
                Close();
            };
            bodyView.AddChidren(btnForgetPassword);

            var btnLogin = new Button
            {
                Width = Application.GetRealWidth(504),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(60),
                Y = btnRegister.Bottom + Application.GetRealHeight(70),
                BackgroundColor = SkinStyle.Current.MainColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextID = MyInternationalizationString.Login,
                TextSize = 15f,
                TextColor = SkinStyle.Current.TextColor1,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0
            };
            bodyView.AddChidren(btnLogin);
            // Down highlights the button and up clears it, so the pressed look lasts only while
            // the finger is down.
            btnLogin.MouseDownEventHandler += (sender, e) => { btnLogin.IsSelected = true; };
            btnLogin.MouseUpEventHandler += (sender, e) =>
            {
                btnLogin.IsSelected = false;
                // Both fields are trimmed, so whitespace-only input counts as empty. The
                // both-empty check comes first so that case gets its own combined message rather
                // than the account-only one.
                account = etAccount.Text.Trim();
                password = etPasswrod.Text.Trim();
                if (string.IsNullOrEmpty(account) && string.IsNullOrEmpty(password))
                {
                    Application.RunOnMainThread(() =>
                    {
                        new Tip
                        {
                            Text = Language.StringByID(MyInternationalizationString
                                .PleaseEnterYourLoginDetails),
                            Direction = Shared.AMPopTipDirection.AMPopTipDirectionNone,
                            CloseTime = 3
                        }.Show(btnLogo);
                    });
                    return;
                }
                if (string.IsNullOrEmpty(account))
                {
                    Application.RunOnMainThread(() =>
                    {
                        new Tip
                        {
                            Text = Language.StringByID(MyInternationalizationString
                                .PleaseEnterYourUserLogonName),
                            Direction = Shared.AMPopTipDirection.AMPopTipDirectionNone,
                            CloseTime = 3
                        }.Show(btnLogo);
                    });
                    return;
                }
                if (string.IsNullOrEmpty(password))
                {
                    Application.RunOnMainThread(() =>
                    {
                        new Tip
                        {
                            Text = Language.StringByID(MyInternationalizationString
                                .PleaseEnterYourUserLogonPassword),
                            Direction = Shared.AMPopTipDirection.AMPopTipDirectionNone,
                            CloseTime = 3
                        }.Show(btnLogo);
                    });
                    return;
                }
                // The network calls run on a background thread so the UI is not blocked.
                // IsBackground keeps the thread from holding the process open. All UI work inside
                // is posted back with RunOnMainThread.
                new Thread(() =>
                {
                    try
                    {
                        Application.RunOnMainThread(() =>
                        {
                            // The loading text is chosen by the exact language name "Chinese"; any
                            // other language gets the English text.
                            if (Language.CurrentLanguage == "Chinese")
                            {
                                MainPage.Loading.Start("登录中...");
                                return;
                            }
                            MainPage.Loading.Start("Login...");
                        });

                        // A zero internetStatus or a failed connectivity check shows a network tip
                        // and returns. The finally block still hides the loading indicator.
                        if (UserConfig.Instance.internetStatus == 0 || !MainPage.checeInternet())
                        {
                            Application.RunOnMainThread(() =>
                            {
                                new Tip
                                {
                                    Text = Language.StringByID(MyInternationalizationString
                                        .NetworkAbnormal),
                                    Direction = Shared.AMPopTipDirection.AMPopTipDirectionUp,
                                    CloseTime = 3
                                }.Show(btnLogo);
                            });
                            return;
                        }

                        //账号连接成功
                        if (MainPage.RequestHttps("Connection", "", true, true,"").StateCode == "SUCCESS")
                        {
                            Application.RunOnMainThread(() => MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.LinkServerSuccessful)));
                            //发送登录指令
                            var md5Password = Utlis.MD5Encrypt(password);
                            var json = JsonConvert.SerializeObject(new LoginObj
                            {
                                Account = account,
                                Password = md5Password,
                                Company = MainPage.SoftSmsType
                            });
                            var loginResult = MainPage.RequestHttps("Login", json, false, true, "");

                            if (loginResult.StateCode == "SUCCESS")
                            {
                                //账号登陆成功，把账号存储起来
                                if (!accountListDB.account.Contains(account))
                                {
                                    accountListDB.account.Add(account);
                                    accountListDB.SaveAccountListDB();
                                }

                                UserLoginRes userLoginRes =
                                    JsonConvert.DeserializeObject<UserLoginRes>(loginResult.ResponseData
                                        .ToString());

                                // LoginUser is replaced before GetHomeList runs, because
                                // GetHomeList reads its login token and saves it into the cached
                                // account entry.
                                MainPage.LoginUser = new UserInfo //保存用户信息
                                {
                                    ID = userLoginRes.UserId,
                                    MasterID = userLoginRes.MainUserId,
                                    AccountType = userLoginRes.UserType,
                                    AccountString = account,
                                    Password = md5Password,
                                    LastTime = DateTime.Now,
                                    AllVisionRegisterDevUserNameGuid = userLoginRes.AllVisionRegisterDevUserNameGuid,
                                    EmqServerId = userLoginRes.EmqServerId
                                };
                                //当当账号登陆成功后，提交推送
                                var jsonRegId = JsonConvert.SerializeObject(new AddRegIDObj
                                {
                                    RegID = UserConfig.Instance.tokenID,
                                    Alias = UserConfig.Instance.phoneName,
                                    Account = account,
                                    UserMode = MainPage.PushUserMode
                                });
                                // The push registration result is not checked, so a failure here
                                // does not stop the login.
                                MainPage.RequestHttps("AddRegID", jsonRegId, true, false, "");


                                // The video intercom type follows the server data. A non-empty
                                // AllVisionRegisterDevUserNameGuid un-hides it, and the video
                                // library is initialized only if the contact permission callback
                                // reports true. An empty value hides it. The Contains checks keep
                                // that entry in HideDeviceTypes at most once.
                                if (!string.IsNullOrEmpty(MainPage.LoginUser.AllVisionRegisterDevUserNameGuid))
                                {
                                    Application.RunOnMainThread(() =>
                                    {
                                        (Application.Activity as BaseActivity).ReadWriteContact(b =>
                                        {
                                            if (b)
                                            {
                                                com.calrabex.@global.Video.Init(MainPage.LoginUser.LoginTokenString, MainPage.LoginUser.AllVisionRegisterDevUserNameGuid);
                                            }
                                        });
                                    });


                                    var sipTypes = UserConfig.Instance.HideDeviceTypes.Distinct().ToList();
                                    var deviceTypes = UserConfig.Instance.DeviceTypes.Distinct().ToList();
                                    if (UserConfig.Instance.HideDeviceTypes.Contains(MyInternationalizationString.VideoIntercom))
                                    {
                                        UserConfig.Instance.HideDeviceTypes.Remove(MyInternationalizationString.VideoIntercom);
                                    }
                                }
                                else
                                {
                                    if (!UserConfig.Instance.HideDeviceTypes.Contains(MyInternationalizationString.VideoIntercom))
                                    {
                                        UserConfig.Instance.HideDeviceTypes.Add(MyInternationalizationString.VideoIntercom);
                                    }
                                }

                                // Runs on this same background thread, so the home request also
                                // stays off the UI thread and inside this try block.
                                GetHomeList(accountListDB, account, md5Password);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any exception in the steps above, including those raised in GetHomeList,
                        // is reported through FailureToServer and its message is logged.
                        MainPage.FailureToServer();
                        Utlis.WriteLine(exception.Message);
                    }
                    finally
                    {
                        Application.RunOnMainThread(() => { MainPage.Loading.Hide(); });
                    }
                })
                { IsBackground = true }.Start();
            };

            // Suggestion list placed directly under the account field, at its X and bottom edge.
            // It starts hidden and is filled by the handlers below.
            VerticalScrolViewLayout accountListView = new VerticalScrolViewLayout
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(170),
                Y = accountBg.Bottom,
                X = accountBg.X,
                BackgroundColor = SkinStyle.Current.ViewColor,
                Visible = false
            };
            bodyView.AddChidren(accountListView);

            etAccount.FoucsChanged += (sender, e) =>
            {
                foreach (var dbAccount in accountListDB.account)
                {
                    Utlis.WriteLine(dbAccount);
                }


                // On focus gain, suggestions are cached accounts that contain the typed text but
                // differ from it. With a cache of "alice", "alice2" and "bob", the text "ali"
                // gives alice and alice2, while "alice" gives only alice2. Empty text gives no
                // suggestions.
                if (e.Focus)
                {
                    if (etAccount.Text == "")
                    {
                        accountList = new List<string>();
                    }
                    else
                    {
                        accountList = accountListDB.account.FindAll(obj => obj.Contains(etAccount.Text) && obj != etAccount.Text);
                    }
                    // The list is added back to bodyView if it has been detached, so later Visible
                    // changes have an effect.
                    if (accountListView.Parent == null)
                    {
                        Utlis.WriteLine("accountListView");
                        bodyView.AddChidren(accountListView);
                    }
                    // The list is rebuilt only when there are matches. With zero matches, its
                    // visibility is left as it was.
                    if (accountList.Count > 0)
                    {
                        accountListView.Visible = e.Focus;
                        accountListView.RemoveAll();

                        foreach (var dbAccount in accountList)
                        {
                            var button = new Button
                            {
                                Height = Application.GetRealHeight(85),
                                Radius = 1,
                                BorderColor = SkinStyle.Current.BorderColor,
                                BorderWidth = 1,
                                BackgroundColor = SkinStyle.Current.ViewColor,
                                TextAlignment = TextAlignment.CenterBoth,
                                TextColor = SkinStyle.Current.TextColor1,
                                Text = dbAccount
                            };
                            accountListView.AddChidren(button);
                            button.MouseUpEventHandler += (sender1, e1) =>
                            {
                                // Tapping a suggestion moves focus to the password field first,
                                // which fires this handler's focus-loss branch and hides the list.
                                // It then fills the account text.
                                etPasswrod.Foucs = true;
                                etAccount.Text = dbAccount;
                            };
                        }
                    }
                }
                else
                {
                    // Losing focus always hides the list.
                    accountListView.Visible = e.Focus;
                }
            };

            etAccount.TextChangeEventHandler += (sender, e) =>
            {
                foreach (var dbAccount in accountListDB.account)
                {
                    Utlis.WriteLine(dbAccount);
                }

                // Uses the same contains-but-not-equal filter as the focus handler, applied to the
                // new text. Empty text or zero matches hide the list and return before any
                // rebuild.
                if (e.Length == 0)
                {
                    accountListView.Visible = false;
                    return;
                }

                accountList = accountListDB.account.FindAll(obj => obj.Contains(e) && obj != e);

                Utlis.WriteLine(accountList.Count);
                if (accountList.Count == 0)
                {
                    accountListView.Visible = false;
                    return;
                }

                accountListView.Visible = true;
                // Old buttons are removed before new ones are added, so the list never mixes
                // results from earlier keystrokes.
                accountListView.RemoveAll();

                foreach (var dbAccount in accountList)
                {
                    var button = new Button
                    {
                        Height = Application.GetRealHeight(85),
                        Radius = 1,
                        BorderColor = SkinStyle.Current.BorderColor,
                        TextColor = SkinStyle.Current.TextColor1,
                        BorderWidth = 1,
                        BackgroundColor = SkinStyle.Current.ViewColor,
                        TextAlignment = TextAlignment.CenterBoth,
                        Text = dbAccount
                    };
                    accountListView.AddChidren(button);
                    button.MouseUpEventHandler += (sender1, e1) =>
                    {
                        etPasswrod.Foucs = true;
                        etAccount.Text = dbAccount;
                        // Unlike the focus-path buttons, these also hide the list explicitly after
                        // filling the account.
                        accountListView.Visible = false;
                    };
                }
            };

            // Tapping the logo or empty background dismisses the soft keyboard.
            btnLogo.MouseDownEventHandler += (sender, e) => { Application.HideSoftInput(); };
            bodyView.MouseDownEventHandler += (sender, e) => { Application.HideSoftInput(); };
        }
        /// <summary>
        /// Runs on the login thread after a successful login. It fetches the user's homes with the
        /// token from LoginUser, caches the account, then picks the current region before reopening
        /// the main UI. A non-SUCCESS result does nothing, and the dialog stays open.
        /// </summary>
        void GetHomeList(AccountListDB accountListDB, string account, string password)
        {
            #region 查询房屋信息HomePagerReq
            string json1 = JsonConvert.SerializeObject(new GetHomePagerObj
            {
                ReqDto =
                {
                    LoginAccessToken = MainPage.LoginUser.LoginTokenString
                }
            });
            var result = MainPage.RequestHttpsNew(API.GetHomePager, json1, "", 10, "POST");
            // ToUpper makes the state-code comparison case-insensitive.
            if (result.StateCode.ToUpper() == "SUCCESS")
            {
                MqttInfoConfig.Instance.IfGetMqttInfoSuccess = false;

                // The response's PageData list becomes the app-wide HomeLists. The same list
                // object is also stored in the cached account entry below.
                List<RegionInfoRes> homelist = JsonConvert.DeserializeObject<ResidenceRes>(result.ResponseData.ToString()).PageData;

                UserConfig.Instance.HomeLists = homelist;
                MainPage.LoginUser.LastTime = DateTime.Now;

                // The entry is keyed by the lower-cased account, so "Bob" and "bob" map to one
                // key. It stores the hashed password, the new LoginUser and the home list, then
                // writes the cache back.
                accountListDB.AccountInfo.TryAdd(account.ToLower(), new AccountInfo
                {
                    Password = password,
                    UserInfo = MainPage.LoginUser,
                    RegionList = UserConfig.Instance.HomeLists
                });
                accountListDB.SaveAccountListDB();

                // Looks for the previously selected region in the new list by Id. When found, the
                // fresh object from the server replaces the stored one and the local files are
                // kept.
                var locationRegion = UserConfig.Instance.HomeLists.Find(obj => obj.Id == UserConfig.Instance.CurrentRegion.Id);

                if (locationRegion != null)
                {
                    UserConfig.Instance.CurrentRegion = locationRegion;
                    UserConfig.Instance.SaveUserConfig();
                    MainPage.LoginUser.SaveUserInfo();
                    Room.InitAllRoom();

                    // UI updates are posted to the main thread because this method runs on the
                    // background login thread. The dialog closes before UserMiddle.Init rebuilds
                    // the main view.
                    Application.RunOnMainThread(() =>
                    {
                        Utlis.ShowAppLinkStatus(AppLinkStatus.WiFi);
                        Close();
                        UserMiddle.Init();
                        EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus, true);
                    });

                }


                else
                {
                    // When the previous region is not in the list, all local files are deleted.
                    // The first home becomes the default, then the homes are scanned in order for
                    // one with a stored region backup. With homes A, B and C where only B has a
                    // backup, B is restored and selected; with no backups, A stays. An empty list
                    // leaves CurrentRegion unchanged.
                    FileUtils.DeleteAllFile();

                    if (UserConfig.Instance.HomeLists.Count > 0)
                    {
                        UserConfig.Instance.CurrentRegion = UserConfig.Instance.HomeLists[0];
                        foreach (var home in UserConfig.Instance.HomeLists)
                        {
                            var b = FileUtils.ExistRegion(home.Id.ToString());
                            Utlis.WriteLine("IO.FileUtils.ExistRegion (home.RegionID.ToString()); " + b);
                            if (b)
                            {
                                // Creates the backup from the home's Id and restores its files.
                                // The loop then stops at this first home that has one.
                                FileUtils.RestoreRegionFiles(FileUtils.CreateRegionBackup(home.Id.ToString()));
                                UserConfig.Instance.RefreshUserConfig();
                                // CurrentRegion is set after RefreshUserConfig, so the value saved
                                // below is the chosen home whatever the refresh does.
                                UserConfig.Instance.CurrentRegion = home;
                                break;
                            }
                        }
                    }
                    // Both branches save the config and the user info and initialize the rooms
                    // before the UI switch, so the main view opens on the saved region.
                    UserConfig.Instance.SaveUserConfig();
                    MainPage.LoginUser.SaveUserInfo();

                    Room.InitAllRoom();

                    Application.RunOnMainThread(() =>
                    {
                        Utlis.ShowAppLinkStatus(AppLinkStatus.WiFi);
                        Close();
                        UserMiddle.Init();
                        EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus, true);
                    });
                }
            }

            #endregion
        }


    }
}
