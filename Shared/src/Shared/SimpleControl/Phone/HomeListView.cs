/*
 * Builds the phone screen that lists the user's homes (regions) and runs the home actions started
 * from it. ShowHomeList fetches the list into UserConfig.Instance.HomeLists on a worker task. It
 * then rebuilds the view on the main thread, one row per home. Each successful add, rename,
 * delete, gateway change or region switch calls ShowHomeList again, so the list is fetched and
 * drawn anew. Rows open a dialog to edit a home's name and gateway MAC, open the settings pages,
 * or switch the active region by moving local files into a per-region backup folder and restoring
 * the target region's folder. Server calls run off the main thread and post UI work back through
 * Application.RunOnMainThread, with MainPage.Loading shown while they run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Shared.IO;
using Shared.SimpleControl.R;
using static Shared.Utlis;
namespace Shared.SimpleControl.Phone
{
    //功能布局文件_ _ _设备列表
   public class HomeListView: FrameLayout
    {
        //数据初始化
            public HomeListView()
            {
                    //init 初始化
                    BackgroundColor = SkinStyle.Current.MainColor;
            }


        /// <summary>
        /// 首页列表入口
        /// </summary>
        public void ShowHomeList()
        {
            // The loading indicator is started through the main thread because it is a UI control;
            // the fetch itself then runs on a worker task so the UI stays responsive.
            Application.RunOnMainThread(()=> {
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
            });
            // The view is built only after loadHomeLists returns. If that call fails or the server
            // answers with a non-success code, HomeLists keeps its earlier contents and the list
            // shows those cached homes.
            Task.Run(new Action(()=> {
                loadHomeLists();
                Application.RunOnMainThread(() => {
                    MainPage.Loading.Hide();
                    ShowHomeListView();
                });
            }));
        }

            /// <summary>
            /// 设备列表容器控件
            /// </summary>
            public void ShowHomeListView()
            {
                    // Clears every child first, because ShowHomeList is called again after each
                    // change; without this each refresh would stack a new layout on top of the old
                    // one.
                    RemoveAll();
                //---------------------------------------------------------------------
                    FrameLayout frameLayoutTop = new FrameLayout();
                    // The top bar sits 36 design units down and is 90 tall, so it ends at 126; the
                    // middle area below starts at frameLayoutTop.Bottom.
                    frameLayoutTop.Y = Application.GetRealHeight(36);
                    frameLayoutTop.Height = Application.GetRealHeight(90);
                    AddChidren(frameLayoutTop);


                    //国际化
                    Button txtViewTop = new Button();
                    txtViewTop.TextAlignment = TextAlignment.Center;
                    txtViewTop.TextID = MyInternationalizationString.HouseList;
                    txtViewTop.TextSize = 19;
                    txtViewTop.TextColor = SkinStyle.Current.TextColor1;
                    frameLayoutTop.AddChidren(txtViewTop);

                    // Logo image placed at x 486 with width 154, so it reaches the 640-unit right
                    // edge in design units, left-aligned and vertically centred in the bar.
                    Button btnLogo = new Button();
                    btnLogo.Width = Application.GetRealWidth(154);
                    btnLogo.Height = Application.GetRealHeight(90);
                    btnLogo.X = Application.GetRealWidth(486);
                    btnLogo.UnSelectedImagePath = MainPage.LogoString;
                    btnLogo.Gravity = Gravity.Left | Gravity.CenterVertical;
                    frameLayoutTop.AddChidren(btnLogo);

                    Button btnBack = new Button();
                    btnBack.Height = Application.GetRealHeight(90);
                    btnBack.Width = Application.GetRealWidth(85);
                    btnBack.UnSelectedImagePath = "Item/Back.png";
                    btnBack.Gravity = Gravity.Left | Gravity.CenterVertical;
                    frameLayoutTop.AddChidren(btnBack);
                    // Back only detaches this view from its parent; it does not cancel a fetch or
                    // dialog that is still running.
                    btnBack.MouseUpEventHandler += (sender, e) => {
                        RemoveFromParent();
                };

                //MIDDLE-------------------------------------------------------------------
                FrameLayout frameLayoutMiddle = new FrameLayout();
                frameLayoutMiddle.Width = LayoutParams.MatchParent;
                // 126 is the top bar's 36 offset plus its 90 height, and 90 is the bottom button's
                // height, so the middle area fills exactly the space between them.
                frameLayoutMiddle.Height = Application.GetRealHeight(Application.DesignHeight - 126 - 90);
                frameLayoutMiddle.Y = frameLayoutTop.Bottom;
                frameLayoutMiddle.BackgroundColor = SkinStyle.Current.ViewColor;
                AddChidren(frameLayoutMiddle);

                VerticalScrolViewLayout VerticalScrolViewMiddle = new VerticalScrolViewLayout();
                frameLayoutMiddle.AddChidren(VerticalScrolViewMiddle);

                // Rows are added into the scroll view here, before the bottom button is created,
                // so the list is already filled when the button is added.
                LoadHomeListView(VerticalScrolViewMiddle);

                //底部-------------------------------------------------------------------
                Button btnBottom = new Button();
                // Placed at DesignHeight minus its own 90 height, so the button ends flush with
                // the bottom of the design area.
                btnBottom.Y = Application.GetRealHeight(Application.DesignHeight - 90);
                btnBottom.Height = Application.GetRealHeight(90);
                btnBottom.TextColor = SkinStyle.Current.TextColor1;
                btnBottom.BackgroundColor = SkinStyle.Current.MainColor;
                btnBottom.TextID =MyInternationalizationString.IncreaseTheArea;
                btnBottom.TextAlignment = TextAlignment.Center;
                AddChidren(btnBottom);
                // AddHomeDialog with no arguments opens the dialog in add mode: home is null, so a
                // blank RegionInfoRes is used and the confirm button is fixed to SAVE.
                btnBottom.MouseUpEventHandler += (sender1, e1) => {
                    AddHomeDialog();
                };
            }

            /// <summary>
            /// Adds one row per entry in UserConfig.Instance.HomeLists to the given scroll view; an
            /// empty list simply produces no rows. Any exception while building rows ends the loop
            /// silently, and the finally block always hides the loading indicator.
            /// </summary>
            private void LoadHomeListView(VerticalScrolViewLayout VerticalScrolViewMiddle)
            {
                try
                {
                        // Started here as well as by ShowHomeList, because ShowHomeListView can
                        // also be reached without ShowHomeList.
                        MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                        foreach (var homeInfo in UserConfig.Instance.HomeLists)
                        {
                            // Each row gets the home's first gateway, or null when the home has
                            // none. With null, addRow leaves the MAC as an empty string, and the
                            // edit dialog then opens with an empty MAC field.
                            addRow(homeInfo, VerticalScrolViewMiddle, homeInfo.HomeGateways.Count == 0?null:homeInfo.HomeGateways[0]);
                        }
                }
                catch
                {
                }
                finally
                {
                    MainPage.Loading.Hide();
                }
            }


            /// <summary>
            /// Builds one list row for a home and wires its taps. What a row allows depends on two
            /// flags: whether the home is the current region, and IsOthreShare. A non-shared home
            /// gets an arrow that opens settings or switches region. A shared home's row opens the
            /// edit dialog instead. Non-current, non-shared homes also get a delete button that
            /// needs the login password.
            /// </summary>
            private void addRow(RegionInfoRes home, VerticalScrolViewLayout VerticalScrolViewMiddle, HomeGateways gatewayObj)
            {
                // gatewayMAC stays empty when the home has no gateway; this value is what a
                // confirmed region switch from this row passes to ChangeRegion.
                string gatewayMAC = "";
                if (gatewayObj != null)
                {
                    gatewayMAC = gatewayObj.GatewayUniqueId;
                }

               
                    RowLayout rayout = new RowLayout();
                    rayout.Height = Application.GetRealHeight(110);
                    VerticalScrolViewMiddle.AddChidren(rayout);

                    // A 3-unit separator at y 107 in a 110-unit row, so it covers the last 3 units
                    // of the row.
                    Button btnBottomLine = new Button();
                    btnBottomLine.Y = Application.GetRealHeight(107);
                    btnBottomLine.Height = Application.GetRealHeight(3);
                    btnBottomLine.BackgroundColor = SkinStyle.Current.Black50Transparent;
                    rayout.AddChidren(btnBottomLine);


                    Button btnPoint = new Button();
                    btnPoint.Width = Application.GetRealWidth(10);
                    btnPoint.Height = Application.GetRealHeight(10);
                    btnPoint.X = Application.GetRealWidth(50);
                    btnPoint.Gravity = Gravity.CenterVertical | Gravity.Left;
                    btnPoint.UnSelectedImagePath = "Item/Point.png";
                    btnPoint.SelectedImagePath = "Item/Point.png";
                    // The dot marks every home except the current region; the current one gets the
                    // check mark added further down instead.
                    btnPoint.Visible = home.Id != UserConfig.Instance.CurrentRegion.Id;
                    rayout.AddChidren(btnPoint);


                    Button btnScan = new Button();//变红处
                    btnScan.Width = Application.GetRealWidth(350);
                    btnScan.Text = home.Name;
                    btnScan.TextAlignment = TextAlignment.CenterVertical | TextAlignment.Left;
                    btnScan.X = Application.GetRealWidth(90);
                    btnScan.TextColor = SkinStyle.Current.TextColor1;
                    rayout.AddChidren(btnScan);
                    // A name tap is ignored only for a shared home that is also the current
                    // region; any other home opens the edit dialog with its first gateway
                    // prefilled.
                    EventHandler<MouseEventArgs> CLICK=(sender, e) => {
                        if (home.Id == UserConfig.Instance.CurrentRegion.Id && home.IsOthreShare) return;
                        AddHomeDialog(home, gatewayObj);
                    };
                    btnScan.MouseUpEventHandler += CLICK;

                    // Non-shared homes get the arrow button, and both the arrow and the whole row
                    // run CLICK1. Shared homes skip the arrow, and their row runs CLICK instead.
                    if (!home.IsOthreShare)
                    {
                        Button btnScam = new Button();
                        btnScam.X = Application.GetRealWidth(550);
                        btnScam.Width = Application.GetRealWidth(28);
                        btnScam.Height = Application.GetRealHeight(40);
                        btnScam.Gravity = Gravity.CenterVertical | Gravity.Left;
                        btnScam.UnSelectedImagePath = "Item/Right.png";
                        btnScam.SelectedImagePath = "Item/RightSelected.png";
                        rayout.AddChidren(btnScam);
                        // For the current region the tap goes straight to the settings pages. For
                        // any other home the user must first confirm a switch, because the
                        // settings pages act on the current region.
                        EventHandler<MouseEventArgs> CLICK1 = (sender, e) => {
                            if (home.Id == UserConfig.Instance.CurrentRegion.Id)
                            {
                                if (home.IsOthreShare)
                                {
                                    return;
                                }
                                goSearchView();
                                return;
                            }
                            // The alert text asks the user to switch residence before entering the
                            // device list; the switch only starts from the result handler below.
                            var tip = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.SwitchResidentialToGoInDeviceList), Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
                            tip.ResultEventHandler += (sender2, e2) =>
                            {
                                // Only when the alert reports a true result does the switch start.
                                // goSystem is true here, so ChangeRegion opens the settings pages
                                // once its loading indicator is hidden.
                                if (e2)
                                    ChangeRegion(home, gatewayMAC, true);
                            };
                            tip.Show();
                        };
                        btnScam.MouseUpEventHandler += CLICK1;
                        // The same handler is added to the row as well as the arrow, so a tap
                        // anywhere on the row behaves like a tap on the arrow.
                        rayout.MouseUpEventHandler += CLICK1;
                    }
                    else
                    {
                        // Shared homes have no arrow, so a row tap reuses the name-button handler,
                        // which opens the edit dialog.
                        rayout.MouseUpEventHandler += CLICK;
                    }

                    // The check mark is shown only for the current region, mirroring the dot's
                    // visibility rule above.
                    if (home.Id == UserConfig.Instance.CurrentRegion.Id)
                    {
                        Button btnCheck = new Button();
                        btnCheck.X = Application.GetRealWidth(20);
                        btnCheck.Y = Application.GetRealHeight(25);
                        btnCheck.Width = Application.GetRealWidth(72);
                        btnCheck.Height = Application.GetRealHeight(61);
                        btnCheck.UnSelectedImagePath = "Skin/Check.png";
                        rayout.AddChidren(btnCheck);
                    }


                //del
                    if (UserConfig.Instance.CurrentRegion.Id != home.Id && !home.IsOthreShare)
                    {
                        // The delete button is attached with AddRightView and exists only for
                        // homes that are neither the current region nor shared, so the active
                        // region cannot be deleted from here.
                        Button btnDel = new Button();
                        btnDel.TextID = MyInternationalizationString.Del;
                        btnDel.BackgroundColor = SkinStyle.Current.DelColor;
                        rayout.AddRightView(btnDel);
                        // Each tap builds a fresh password dialog; deleting requires the user's
                        // login password to be typed again.
                        EventHandler<MouseEventArgs> CLICK2=(sender, e) => {
                            Dialog diag = new Dialog();
                            FrameLayout frameLayoutPassword = new FrameLayout();
                            frameLayoutPassword.Width = Application.GetRealWidth(500);
                            frameLayoutPassword.Height = Application.GetRealHeight(400);
                            frameLayoutPassword.Radius = 5;
                            frameLayoutPassword.BorderColor = SkinStyle.Current.Transparent;
                            frameLayoutPassword.BorderWidth = 0;
                            frameLayoutPassword.BackgroundColor = SkinStyle.Current.DialogColor;
                            frameLayoutPassword.Gravity = Gravity.Center;
                            {
                                    diag.AddChidren(frameLayoutPassword);
                            }

                            //输入进入密码
                            {
                                    Button btnTitlePassword = new Button();
                                    btnTitlePassword.Height = Application.GetRealHeight(80);
                                    btnTitlePassword.BackgroundColor = SkinStyle.Current.DialogTitle;
                                    btnTitlePassword.TextAlignment = TextAlignment.Center;
                                    btnTitlePassword.TextID = MyInternationalizationString.DeleteTheArea;
                                    btnTitlePassword.TextColor = SkinStyle.Current.DialogTextColor;
                                    frameLayoutPassword.AddChidren(btnTitlePassword);

                                    TextView etPasswordTip = new TextView();
                                    etPasswordTip.X = Application.GetRealWidth(50);
                                    etPasswordTip.Y = btnTitlePassword.Bottom;
                                    etPasswordTip.Width = Application.GetRealWidth(400);
                                    etPasswordTip.Height = Application.GetRealHeight(120);
                                    etPasswordTip.TextColor = SkinStyle.Current.TextColor;
                                    etPasswordTip.TextID = MyInternationalizationString.TipDelArea;
                                    // The tip TextView is disabled so its text is only shown and
                                    // cannot be edited.
                                    etPasswordTip.Enable = false;
                                    etPasswordTip.TextSize = 14;
                                    etPasswordTip.IsMoreLines = true;
                                    frameLayoutPassword.AddChidren(etPasswordTip);
                                    etPasswordTip.IsMoreLines = true;

                                    EditText etPw = new EditText();
                                    etPw.X = Application.GetRealWidth(50);
                                    etPw.Y = etPasswordTip.Bottom + Application.GetRealHeight(10);
                                    etPw.Width = Application.GetRealWidth(400);
                                    etPw.Height = Application.GetRealHeight(70);
                                    etPw.TextColor = SkinStyle.Current.TextColor;
                                    etPw.Radius = 5;
                                    etPw.BorderColor = SkinStyle.Current.BorderColor;
                                    etPw.BorderWidth = 1;
                                    // SecureTextEntry masks the typed password.
                                    etPw.SecureTextEntry = true;
                                    frameLayoutPassword.AddChidren(etPw);


                              FrameLayout FrameBottom = new FrameLayout();
                                    FrameBottom.Y = Application.GetRealHeight(312);
                                    FrameBottom.Height = Application.GetRealHeight(90);
                                    FrameBottom.BackgroundColor = SkinStyle.Current.Black50Transparent;
                                    frameLayoutPassword.AddChidren(FrameBottom);



                                    Button btnCancelPassword = new Button();
                                    btnCancelPassword.Width = Application.GetRealWidth(250);
                                    btnCancelPassword.TextAlignment = TextAlignment.Center;
                                    btnCancelPassword.TextColor = SkinStyle.Current.DialogTextColor;
                                    btnCancelPassword.TextID = MyInternationalizationString.Close;
                                    btnCancelPassword.BackgroundColor = SkinStyle.Current.DialogTitle;
                                    FrameBottom.AddChidren(btnCancelPassword);
                                    // Close just dismisses the dialog; nothing has been sent to
                                    // the server at that point.
                                    btnCancelPassword.MouseUpEventHandler += (sender1, e1) =>
                                    {
                                        diag.Close();
                                    };

                                    Button btnOptionPassword = new Button();
                                    btnOptionPassword.X = Application.GetRealWidth(252);
                                    btnOptionPassword.Width = Application.GetRealWidth(250);
                                    btnOptionPassword.TextColor = SkinStyle.Current.DialogTextColor;
                                    btnOptionPassword.TextID = MyInternationalizationString.confirm;
                                    btnOptionPassword.BackgroundColor = SkinStyle.Current.DialogTitle;
                                    btnOptionPassword.TextAlignment = TextAlignment.Center;
                                    FrameBottom.AddChidren(btnOptionPassword);
                                    btnOptionPassword.MouseUpEventHandler += (sender1, e1) =>
                                    {
                                        // Surrounding spaces are trimmed. An empty result returns
                                        // without any message and leaves the dialog open.
                                        string password = etPw.Text.Trim();
                                        if (string.IsNullOrEmpty(password))
                                        {
                                            return;
                                        }
                                        // The check and the server call run on a worker task. The
                                        // loading indicator is started through the main thread and
                                        // always hidden in finally, whatever the outcome.
                                        Task.Run(() =>
                                        {
                                            try
                                            {
                                                Application.RunOnMainThread(() =>
                                                {
                                                    MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                                                });
                                                // The typed password is passed through
                                                // Utlis.MD5Encrypt and compared with the stored
                                                // MainPage.LoginUser.Password. A mismatch sends
                                                // nothing to the server and only shows the
                                                // wrong-password alert.
                                                if (Utlis.MD5Encrypt(password) == MainPage.LoginUser.Password)
                                                {
                                                    // The delete request carries only the home id and
                                                    // the current login token, serialized to JSON for
                                                    // the DelHome API.
                                                    DelHomeObj deLhome = new DelHomeObj();
                                                    deLhome.HomeId = home.Id;
                                                    deLhome.LoginAccessToken = MainPage.LoginUser.LoginTokenString;
                                                    string jwstString = Newtonsoft.Json.JsonConvert.SerializeObject(deLhome);

                                                    ResponsePackNew deLgot = MainPage.RequestHttpsNew(API.DelHome, jwstString);
                                                    // The state code is compared with Success
                                                    // case-insensitively. On any other code the error is
                                                    // shown and the method returns; the dialog stays
                                                    // open, and finally still hides loading.
                                                    if (deLgot.StateCode.ToUpper() != ReponseState.Success.ToString().ToUpper())
                                                    {
                                                        IMessageCommon.Current.ShowErrorInfoAlter(API.DelHome, deLgot.StateCode);
                                                        return;
                                                    }
                                                    //del sucess
                                                    Application.RunOnMainThread(() =>
                                                    {
                                                        // On success the list is refetched and redrawn, so
                                                        // the deleted home disappears, and only then is the
                                                        // dialog closed.
                                                        ShowHomeList();
                                                        diag.Close();
                                                    });
                                                }
                                                else
                                                {
                                                    // A wrong password keeps the dialog open so the user
                                                    // can try again.
                                                    Application.RunOnMainThread(() =>
                                                    {
                                                        new Alert("", Language.StringByID(MyInternationalizationString.PasswordIsError), Language.StringByID(MyInternationalizationString.Close)).Show();
                                                    });
                                                }
                                            }
                                            catch (Exception)
                                            {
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
                            diag.Show();
                        };
                        btnDel.MouseUpEventHandler += CLICK2;
                    }
            }


            /// <summary>
            /// Opens the settings pages in two layers. First a new SystemHomePage is added to
            /// UserMiddle.SettingPageView and shown. Then a new SysHomePage is added to
            /// SystemHomePage's static gateway pager and shown. Each call adds new pages; it never
            /// reuses existing ones.
            /// </summary>
            private void goSearchView()
            {
                //加载设置页面
               
                    SystemHomePage systemHomePage = new SystemHomePage();
                    // The page is added to the pager before Init is called, and the pager is then
                    // turned to it.
                    UserMiddle.SettingPageView.AddChidren(systemHomePage);
                    systemHomePage.Init();
                    // ChildrenCount - 1 is the index of the page just added, so the pager jumps to
                    // it; for example, with two pages already present the new one is index 2.
                    UserMiddle.SettingPageView.PageIndex = UserMiddle.SettingPageView.ChildrenCount - 1;
                    // goSearchView: the search page (SysHomePage) goes on the gateway tab's pager, where it opens the gateways it finds.
                    SysHomePage sysHomePage = new SysHomePage();
                    // sysMiddleGatewayPageView is a static member of SystemHomePage and is used
                    // only after systemHomePage.Init() has run.
                    SystemHomePage.sysMiddleGatewayPageView.AddChidren(sysHomePage);
                    sysHomePage.Init();
                    SystemHomePage.sysMiddleGatewayPageView.PageIndex = SystemHomePage.sysMiddleGatewayPageView.ChildrenCount - 1;
            }

        /// <summary>
        /// Switches the active region to home on a worker task. Steps: the current region's files
        /// are moved into its backup folder, the working files are deleted, the target region's
        /// backup is restored, and then the new CurrentRegion is saved and the rooms are reloaded.
        /// The gatewayMAC parameter is not read in the body shown. When goSystem is true, the
        /// settings pages open in finally, after a failed switch as well as a successful one.
        /// </summary>
        private void ChangeRegion(RegionInfoRes home, string gatewayMAC, bool goSystem = false)
        {
            // Empty loading text, because the per-file loop below overwrites it with a percentage.
            MainPage.Loading.Start("");
            Task.Run(new Action(() => {
                try
                {
                    // The file list is read once, before anything moves, and its Count is the
                    // denominator of the progress shown below.
                    List<string> backuplist = FileUtils.ReadFiles(true);
                    int index = 0;
                    // If the current region has no name, the first entry of HomeLists is taken as
                    // the current region, so that the backup below is made under a real region id.
                    // An empty HomeLists would make this throw, and the catch then shows the
                    // check-internet alert.
                    if (string.IsNullOrEmpty(UserConfig.Instance.CurrentRegion.Name))
                    {
                        UserConfig.Instance.CurrentRegion = UserConfig.Instance.HomeLists[0];
                    }


                    //备份当前区域
                    string regionBackupPath = FileUtils.CreateRegionBackup(UserConfig.Instance.CurrentRegion.Id.ToString());
                    // The current region's backup folder is cleared before files are moved into
                    // it, so stale files from an earlier backup cannot mix with the new ones.
                    FileUtils.DeleteRegionFiles(regionBackupPath);


                    foreach (string fileName in backuplist)
                    {
                        // These two files are left in the root and are never moved into the region
                        // backup; every other listed file that exists is moved.
                        if (fileName == "linphonerc" ||
                             fileName == "AccountListDB"
                            )
                        {
                            continue;
                        }

                        System.IO.FileInfo file = new System.IO.FileInfo(FileUtils.RootPath + fileName);
                        if (file.Exists)
                        {
                            // MoveTo relocates the file into the current region's backup folder,
                            // so its data is kept in that folder rather than lost by the delete
                            // step below.
                            file.MoveTo(regionBackupPath + fileName);
                            WriteLine("move file : " + fileName);
                        }
                        // index counts every listed name, whether or not the file existed. For
                        // example, 5 of 20 files gives (5 / 20) × 50 = 12.5, truncated to 12,
                        // shown as "12%", so the move phase fills at most the first half of the
                        // scale.
                        index++;
                        Application.RunOnMainThread(() => {
                            int i = (int)(((index * 1.0) / backuplist.Count) * 50);
                            MainPage.Loading.Text = i + "%";
                        });
                    }

                    // Runs only after the moves above, so the current region's files are already
                    // in its backup folder when the working files are cleared.
                    FileUtils.DeleteAllFile();//删除所有文件

                    // The target region's folder is looked up by its id, the same way as the
                    // backup path above, and its files are then restored into place.
                    string regionPath = FileUtils.CreateRegionBackup(home.Id.ToString());
                    FileUtils.RestoreRegionFiles(regionPath);


                    // CurrentRegion changes only after the files are restored, so the saved config
                    // and Room.InitAllRoom see the new region and its files.
                    UserConfig.Instance.CurrentRegion = home;
                    UserConfig.Instance.SaveUserConfig();
                    Room.InitAllRoom();

                    // Config refresh, success alert, list rebuild and remote-link check all touch
                    // UI or view state, so they are posted to the main thread.
                    Application.RunOnMainThread(() =>
                    {
                        UserConfig.Instance.RefreshUserConfig();
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.SwitchRegionSuccessfully), Language.StringByID(MyInternationalizationString.Close)).Show();
                        ShowHomeList();
                        EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus, true);
                    });


                    MainPage.LoginUser.SaveUserInfo();
                }
                catch (Exception ex)
                {
                    // Any exception during the switch ends here with the check-internet alert;
                    // files already moved stay where the failed step left them.
                    Application.RunOnMainThread(() =>
                    {
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.CheckInternet), Language.StringByID(MyInternationalizationString.Close)).Show();
                    });
                    WriteLine(ex.Message);
                }
                finally
                {
                    // Loading is always hidden here, and goSystem opens the settings pages whether
                    // or not the switch succeeded.
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                        if (goSystem)
                        {
                            goSearchView();
                        }
                    });
                }
            }));
        }

       


            /// <summary>
            /// Opens the home dialog. With no home it is in add mode, which validates and calls
            /// AddHome. With a home, the confirm button either switches to that home or saves
            /// edits, calling ChangeHomeName for a changed name and ChangeHomeMACByHomeId for a
            /// changed MAC. For shared homes the inputs are disabled.
            /// </summary>
            private void AddHomeDialog(RegionInfoRes home = null, HomeGateways gatewayObj = null)
            {
                string gatewayMAC = "";
                if (gatewayObj != null)
                {
                    gatewayMAC = gatewayObj.GatewayUniqueId;
                }
                // isModify is taken before home is replaced with a blank object, so later code can
                // still tell add mode from edit mode.
                bool isModify = home != null;
                if (!isModify)
                {
                    home = new RegionInfoRes();
                }

                // The background thread only queues two actions on the main thread. The loading
                // indicator is started and then hidden again, and the dialog is built in the
                // second action.
                new System.Threading.Thread(new System.Threading.ThreadStart(() => {
                    Application.RunOnMainThread(() => { MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load)); });
                    Application.RunOnMainThread(() => {
                        MainPage.Loading.Hide();
                        //-------------------------------------------

                        Dialog dialog = new Dialog();
                        FrameLayout frameLayout = new FrameLayout();
                        frameLayout.Gravity = Gravity.Center;
                        frameLayout.Width = Application.GetRealWidth(500);
                        frameLayout.Height = Application.GetRealHeight(600);
                        frameLayout.Radius = 5;
                        frameLayout.BorderColor = SkinStyle.Current.Transparent;
                        frameLayout.BorderWidth = 0;
                        frameLayout.BackgroundColor = SkinStyle.Current.DialogColor;
                        dialog.AddChidren(frameLayout);

                        //---------------------------------------------------
                        //国际化
                        Button txtViewTop = new Button();
                        txtViewTop.Height = Application.GetRealHeight(80);
                        txtViewTop.TextAlignment = TextAlignment.Center;
                        txtViewTop.TextID = MyInternationalizationString.HonseManagement;
                        txtViewTop.TextColor = SkinStyle.Current.DialogTextColor;
                        txtViewTop.BackgroundColor = SkinStyle.Current.DialogTitle;
                        frameLayout.AddChidren(txtViewTop);

                        Button btnTip = new Button();
                        btnTip.X = Application.GetRealWidth(50);
                        btnTip.Y = txtViewTop.Bottom + Application.GetRealHeight(10);
                        btnTip.Width = Application.GetRealWidth(400);
                        btnTip.Height = Application.GetRealHeight(80);
                        btnTip.TextAlignment = TextAlignment.CenterVertical | TextAlignment.Left;
                        btnTip.TextColor = SkinStyle.Current.TextColor;
                        btnTip.TextID = MyInternationalizationString.ResidentialName;
                        frameLayout.AddChidren(btnTip);

                        EditText etZoneName = new EditText();
                        etZoneName.X = Application.GetRealWidth(50);
                        etZoneName.Y = btnTip.Bottom + Application.GetRealHeight(10);
                        etZoneName.Width = Application.GetRealWidth(400);
                        etZoneName.Height = Application.GetRealHeight(80);
                        etZoneName.TextColor = SkinStyle.Current.TextColor;
                        etZoneName.TextAlignment = TextAlignment.Center;
                        etZoneName.Radius = 5;
                        etZoneName.BorderColor = SkinStyle.Current.BorderColor;
                        etZoneName.BorderWidth = 2;
                        // The name field starts with the home's stored name; in add mode that
                        // comes from the blank RegionInfoRes.
                        etZoneName.Text = home.Name;
                        frameLayout.AddChidren(etZoneName);

                        Button btnZoneMAC = new Button();
                        btnZoneMAC.X = Application.GetRealWidth(50);
                        btnZoneMAC.Y = etZoneName.Bottom + Application.GetRealHeight(10);
                        btnZoneMAC.Width = Application.GetRealWidth(310);
                        btnZoneMAC.Height = Application.GetRealHeight(80);
                        btnZoneMAC.TextAlignment = TextAlignment.CenterVertical | TextAlignment.Left;
                        btnZoneMAC.TextColor = SkinStyle.Current.TextColor;
                        btnZoneMAC.TextID = MyInternationalizationString.GatewayMAC;
                        frameLayout.AddChidren(btnZoneMAC);

                        Button btnScan = new Button();
                        btnScan.X = btnZoneMAC.Right;
                        btnScan.Y = etZoneName.Bottom + Application.GetRealHeight(5);
                        btnScan.Width = Application.GetRealWidth(90);
                        btnScan.Height = Application.GetRealHeight(90);
                        btnScan.UnSelectedImagePath = "Item/Scan.png";
                        frameLayout.AddChidren(btnScan);

                        EditText etZoneMAC = new EditText();
                        etZoneMAC.X = Application.GetRealWidth(50);
                        etZoneMAC.Y = btnZoneMAC.Bottom + Application.GetRealHeight(10);
                        etZoneMAC.Width = Application.GetRealWidth(400);
                        etZoneMAC.Height = Application.GetRealHeight(80);
                        etZoneMAC.TextAlignment = TextAlignment.Center;
                        etZoneMAC.TextColor = SkinStyle.Current.TextColor;
                        etZoneMAC.Radius = 5;
                        etZoneMAC.BorderColor = SkinStyle.Current.BorderColor;
                        etZoneMAC.BorderWidth = 2;
                        // The MAC field starts with the first gateway's id passed in, or empty
                        // when there is none.
                        etZoneMAC.Text = gatewayMAC;
                        frameLayout.AddChidren(etZoneMAC);

                        // The scan callback may arrive off the main thread, so the result is
                        // handled inside RunOnMainThread before the field is touched.
                        btnScan.MouseUpEventHandler += (sender, e) => {
                            com.renveto.on.Scan.OpenScan((scanMAC) => {
                                Application.RunOnMainThread(() => {
                                    ulong macNumber = 0;
                                    // The scanned text must parse as a decimal ulong; anything
                                    // else shows a short scan-failed tip under the MAC field and
                                    // leaves the field unchanged.
                                    if (!ulong.TryParse(scanMAC, out macNumber))
                                    {
                                        new Tip() { MaxWidth = 150, Text = Language.StringByID(MyInternationalizationString.ScanFail), Direction = AMPopTipDirection.Up, CloseTime = 2 }.Show(etZoneMAC);
                                        return;
                                    }

                                    // The number is written as uppercase hexadecimal and
                                    // left-padded with zeros to 16 characters. For example, "255"
                                    // becomes "FF" and then "00000000000000FF". A ulong never
                                    // needs more than 16 hex digits, so padCount is never negative
                                    // and scanned values always pass the 16-character check.
                                    string _macString = macNumber.ToString("X");
                                    int padCount = 16 - _macString.Length;
                                    for (int i = 0; i < padCount; i++)
                                    {
                                        _macString = "0" + _macString;
                                    }
                                    etZoneMAC.Text = _macString;
                                });

                            });
                        };


                        // A shared home can be viewed but its name, MAC and scan button cannot be
                        // changed here.
                        if (home.IsOthreShare)
                        {
                            etZoneName.Enable = false;
                            etZoneMAC.Enable = false;
                            btnScan.Enable = false;
                        }



                        FrameLayout FrameBottom = new FrameLayout();
                        FrameBottom.Y = Application.GetRealHeight(512);
                        FrameBottom.Height = Application.GetRealHeight(90);
                        FrameBottom.BackgroundColor = SkinStyle.Current.Black50Transparent;
                        frameLayout.AddChidren(FrameBottom);

                        Button btnCancel = new Button();
                        btnCancel.Width = Application.GetRealWidth(250);
                        btnCancel.TextID = MyInternationalizationString.Close;
                        btnCancel.TextColor = SkinStyle.Current.DialogTextColor;
                        btnCancel.BackgroundColor = SkinStyle.Current.DialogTitle;
                        FrameBottom.AddChidren(btnCancel);

                        btnCancel.MouseUpEventHandler += (sender, e) => {
                            dialog.Close();
                        };


                        Button btnOption = new Button();
                        btnOption.X = btnCancel.Right + Application.GetRealWidth(2);
                        btnOption.Width = Application.GetRealWidth(250);
                        // An existing home that is the current region gets SAVE; any other
                        // existing home gets Change, which makes the button switch to that home.
                        btnOption.TextID = home.Id == UserConfig.Instance.CurrentRegion.Id ? MyInternationalizationString.SAVE : MyInternationalizationString.Change;
                        btnOption.TextColor = SkinStyle.Current.DialogTextColor; btnOption.BackgroundColor = SkinStyle.Current.DialogTitle;
                        FrameBottom.AddChidren(btnOption);

                        // In add mode the button is always SAVE, because there is no existing home
                        // to switch to.
                        if (!isModify)
                        {
                            btnOption.TextID = MyInternationalizationString.SAVE;
                        }

                        // The action is chosen from the button's current TextID, which the name
                        // field's handler below can change while the dialog is open.
                        btnOption.MouseUpEventHandler += (sender, e) =>
                        {
                            // Change passes the trimmed MAC field, but ChangeRegion does not read
                            // it in the body shown; goSystem keeps its default of false, so no
                            // settings page opens afterwards.
                            if (btnOption.TextID == MyInternationalizationString.Change)
                            {
                                ChangeRegion(home, etZoneMAC.Text.Trim());
                            }
                            else
                            {
                                // Dots are removed before the length check, so
                                // "0000.0000.0000.00FF" (19 characters) becomes the 16-character
                                // "00000000000000FF".
                                string macString = etZoneMAC.Text.Trim().Replace(".", "");
                                if (!isModify)
                                {
                                    if (etZoneName.Text.Trim() == "")
                                    {
                                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseEnterZoneName), Language.StringByID(MyInternationalizationString.Close)).Show();
                                        return;
                                    }
                                    // A new home needs a non-empty name and exactly 16 MAC
                                    // characters. Failing either shows an alert, returns, and
                                    // leaves the dialog open.
                                    if (macString.Length != 16)
                                    {
                                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEntryMACLenght), Language.StringByID(MyInternationalizationString.Close)).Show();
                                        return;
                                    }

                                    // home.Name is set locally before the request; the list shows
                                    // the server's data again only after AddHome succeeds and
                                    // calls ShowHomeList.
                                    home.Name = etZoneName.Text.Trim();
                                    AddHome(home.Name, macString);
                                }
                                else
                                {
                                    // Only a changed name is sent. The rename request is started
                                    // before the MAC is checked, so it still goes out when the MAC
                                    // check below fails.
                                    if (home.Name != etZoneName.Text.Trim())
                                    {
                                        home.Name = etZoneName.Text.Trim();
                                        ChangeHomeName(home.Id, home.Name);
                                    }

                                    // In edit mode an invalid MAC returns with the dialog open,
                                    // after any rename has already been sent.
                                    if (macString.Length != 16)
                                    {
                                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEntryMACLenght), Language.StringByID(MyInternationalizationString.Close)).Show();
                                        return;
                                    }

                                    // The gateway request is sent only when the cleaned MAC
                                    // differs from the gateway id the dialog opened with.
                                    if (macString != gatewayMAC)
                                    {
                                    ChangeHomeMACByHomeId(home.Id, macString);
                                    }
                                }
                            }
                            // Reached after Change or a passed save; each branch that fails
                            // validation returns earlier, so the dialog stays open for correction.
                            dialog.Close();
                        };

                        // The button follows the name field: any name that differs from the stored
                        // one sets SAVE, and a name equal to the stored one sets Change.
                        etZoneName.TextChangeEventHandler += (sender, e) =>
                        {
                            if (etZoneName.Text.Trim() != home.Name)
                            {
                                btnOption.TextID = MyInternationalizationString.SAVE;
                            }
                            else
                            {
                                btnOption.TextID = MyInternationalizationString.Change;
                            }
                        };

                        dialog.Show();

                    });
                }))
                { IsBackground = true }.Start();
            }
            /// <summary>
            /// Creates a home and binds its gateway in a single request on a worker task. Success
            /// shows an alert and refetches the list. An already-bound gateway shows the owning
            /// account. Any other code shows the generic error, and an exception calls
            /// MainPage.FailureToServer.
            /// </summary>
            private void AddHome(string homeName, string macString)
            {
            MainPage.Loading.Start("");
            Task.Run(new Action(() => {
                    try
                    {
                        AddHomeAndBindMacObj addHome = new AddHomeAndBindMacObj();
                        addHome.HomeName = homeName;
                        addHome.Mac = macString;
                        addHome.LoginAccessToken = MainPage.LoginUser.LoginTokenString;
                        string strJson = Newtonsoft.Json.JsonConvert.SerializeObject(addHome);
                        ResponsePackNew gotcode = MainPage.RequestHttpsNew(API.AddHomeAndBindMac, strJson);
                        // The success test ignores case; the GatewayYesBind test below compares
                        // the code exactly.
                        if (gotcode.StateCode.ToUpper() != ReponseState.Success.ToString().ToUpper())
                        {
                            if (gotcode.StateCode == ErrorCode.GatewayYesBind.ToString())
                            {
                                //showMessage: 该网关已成功绑定 XXX 账号
                                EditHomeMacORes editMacGet = Newtonsoft.Json.JsonConvert.DeserializeObject<EditHomeMacORes>(gotcode.ResponseData.ToString());
                                // When the gateway is already bound, the response data names the
                                // account that holds it; ShowGatewayIsBoundBy posts that message
                                // to the main thread itself.
                                ShowGatewayIsBoundBy(editMacGet.Account);
                            }
                        else
                        {
                            // Other error codes are passed to the shared error display, keyed by
                            // API.AddHome.
                            IMessageCommon.Current.ShowErrorInfoAlter(API.AddHome, gotcode.StateCode);
                        }
                    }
                    else
                    {
                        // The alert and the list refresh run on the main thread; ShowHomeList then
                        // starts its own fetch on a new task.
                        Application.RunOnMainThread(() =>
                        {
                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.addsuccess), Language.StringByID(MyInternationalizationString.Close)).Show();
                            ShowHomeList();
                        });
                    }
                }
                    catch
                    {
                        // A thrown exception during the request is reported as a server failure;
                        // the finally block still hides loading.
                        MainPage.FailureToServer();
                    }
                    finally
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                        });
                    }
                }));
            }


        /// <summary>
        /// Fetches the home list synchronously on the caller's thread; it is called only from
        /// ShowHomeList's worker task. Only a success code replaces HomeLists and saves the config.
        /// Other codes leave the old list without any message, and an exception calls
        /// FailureToServer.
        /// </summary>
        private void loadHomeLists()
        {
            try
            {
                GetHomePagerObj getHomePagerObj = new GetHomePagerObj();
                getHomePagerObj.ReqDto.LoginAccessToken = MainPage.LoginUser.LoginTokenString;
                string strJson = Newtonsoft.Json.JsonConvert.SerializeObject(getHomePagerObj);
                // The request carries only the login token inside ReqDto.
                ResponsePackNew gotstrJson = MainPage.RequestHttpsNew(API.GetHomePager, strJson);
                if (gotstrJson.StateCode.ToUpper() == ReponseState.Success.ToString().ToUpper())
                {
                    ResidenceRes getHomeListGet = Newtonsoft.Json.JsonConvert.DeserializeObject<ResidenceRes>(gotstrJson.ResponseData.ToString());
                    // The whole cached list is replaced with PageData, so homes missing from the
                    // server's answer disappear from the view.
                    UserConfig.Instance.HomeLists = getHomeListGet.PageData;
                    UserConfig.Instance.SaveUserConfig();

                }
            }
            catch
            {
                // Called from the worker task, so whatever FailureToServer does runs off the main
                // thread.
                MainPage.FailureToServer();
            }

        }

        //=====================================

        private void ChangeHomeName(string homeID, string homeName)
            {

                // No request is sent when the new name equals the current region's stored name.
                if (UserConfig.Instance.CurrentRegion.Name == homeName)
                {
                    return;
                }

            MainPage.Loading.Start("");
                Task.Run(new Action(() => {
                    try
                    {
                        EditHomeObj postData = new EditHomeObj();
                        postData.HomeId = homeID;
                        postData.Name = homeName;
                        postData.LoginAccessToken = MainPage.LoginUser.LoginTokenString;
                        string baseUrl = MainPage.RequestHttpsHostZigbee;
                        // When IsOtherAccountCtrl is set, the request goes to the master account's
                        // base URL with the master account's token instead of the user's host and
                        // login token.
                        if (postData.IsOtherAccountCtrl)
                        {
                            baseUrl = UserConfig.Instance.MasterAccountRequestBaseUrl;
                            postData.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
                        }
                        string strJson = Newtonsoft.Json.JsonConvert.SerializeObject(postData);
                        // Unlike the other calls in this view, this one passes an explicit base
                        // URL chosen above.
                        ResponsePackNew responseData = MainPage.RequestHttpsNew(API.EditHome, strJson, baseUrl);
                        if (responseData.StateCode.ToUpper() != ReponseState.Success.ToString().ToUpper())
                        {
                            IMessageCommon.Current.ShowErrorInfoAlter(API.EditHome, responseData.StateCode);
                            return;
                        }
                        //成功
                        if (homeID == UserConfig.Instance.CurrentRegion.Id)
                        {
                            // The folder is renamed before CurrentRegion.Name changes, because the
                            // old name is needed to find the folder.
                            FileUtils.ReNameFoler(UserConfig.Instance.CurrentRegion.Name, homeName);
                            UserConfig.Instance.CurrentRegion.Name = homeName;
                        }
                        // Saved for any home after a successful rename; only the current region
                        // also has its name stored locally here.
                        UserConfig.Instance.SaveUserConfig();

                        Application.RunOnMainThread(() =>
                        {
                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.AmendTheSuccess), Language.StringByID(MyInternationalizationString.Close)).Show();
                            ShowHomeList();
                        });
                    }

                    catch 
                    {
                        MainPage.FailureToServer();
                    }
                    finally
                    {

                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                        });
                    }

                }));
            }

            /// <summary>
            /// Shows that a gateway is already bound, by appending the account to the localized
            /// message. It posts to the main thread itself, so the worker tasks in AddHome and
            /// ChangeHomeMACByHomeId can call it directly.
            /// </summary>
            private void ShowGatewayIsBoundBy(string acountString)
            {
                Application.RunOnMainThread(() =>
                {
                    string text = Language.StringByID(MyInternationalizationString.GatewayIsBound)+ acountString;
                    new Alert("", text,Language.StringByID(MyInternationalizationString.Close) ).Show();
                });
            }

        /// <summary>
        /// Rebinds a home to a new gateway. On success the new gateway is stored as
        /// UserConfig.GatewayMAC when the edited home is the current region, and the remote link is checked again.
        /// </summary>
        private void ChangeHomeMACByHomeId(string homeId, string macString)
        {
            MainPage.Loading.Start("");
            Task.Run(new Action(() => {
                // The flag is set only inside the success branch's main-thread action and is read
                // by the main-thread action posted in finally.
                bool bSUCCESS = false;
                try
                {
                    EditHomeMacObj postObj = new EditHomeMacObj();
                    postObj.LoginAccessToken = MainPage.LoginUser.LoginTokenString;
                    postObj.HomeId = homeId;
                    postObj.Mac = macString;
                    string strJson = Newtonsoft.Json.JsonConvert.SerializeObject(postObj);
                    // The request carries the login token, the home id and the cleaned
                    // 16-character MAC.
                    ResponsePackNew gotstrJson = MainPage.RequestHttpsNew(API.EditHomeMac, strJson);
                    if (gotstrJson.StateCode.ToUpper() == ReponseState.Success.ToString().ToUpper())
                    {//sucess
                        Application.RunOnMainThread(() =>
                        {
                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.AmendTheSuccess), Language.StringByID(MyInternationalizationString.Close)).Show();

                            // The stored gateway MAC is updated only when the edited home is the
                            // current region; the config is saved in both cases.
                            if (homeId == UserConfig.Instance.CurrentRegion.Id)
                            {
                                UserConfig.Instance.GatewayMAC = macString;
                            }
                            UserConfig.Instance.SaveUserConfig();
                            ShowHomeList();
                            bSUCCESS = true;
                        });
                    }
                   else if (gotstrJson.StateCode == ErrorCode.GatewayYesBind.ToString())
                    {
                        //showMessage: 该网关已成功绑定 XXX 账号
                        EditHomeMacORes editMacGet = Newtonsoft.Json.JsonConvert.DeserializeObject<EditHomeMacORes>(gotstrJson.ResponseData.ToString());
                        // Same bound-gateway handling as in AddHome: the response names the
                        // account that already holds the gateway.
                        ShowGatewayIsBoundBy(editMacGet.Account);
                    }
                    else
                    {
                        // Any other error code goes to the shared error display, keyed by
                        // API.EditHomeMac.
                        IMessageCommon.Current.ShowErrorInfoAlter(API.EditHomeMac, gotstrJson.StateCode);
                    }
                }
                catch
                {
                    MainPage.FailureToServer();
                }
                finally
                {
                    // Loading is hidden on every path.
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                        if (bSUCCESS)
                        {
                            EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus, true);
                        }
                    });
                }
            }));
        }
    }
}
