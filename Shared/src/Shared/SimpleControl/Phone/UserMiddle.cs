/*
 * Builds and switches the phone user interface. It has a bottom menu of four buttons and four page
 * containers: favorites, device categories, rooms and settings. UserHomePage's static constructor
 * loads rooms and requests device statuses before its root frame is first used, and its Init
 * attaches that frame once before calling UserMiddle.Init. UserMiddle.Init sends a user who is not
 * logged in to the login screen. Otherwise it builds the home page, then re-logs in on a
 * background thread, where it registers the push token, may start video and may check for a new
 * version. Every tab switch goes through CleanPageView, which empties all containers, moves the
 * menu into the target body and aborts sensor threads before the tab builds its own tree. UserTop
 * is a header bar with logo and title.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Views;
using Newtonsoft.Json;
using Android.Content;
using System.Threading;

namespace Shared.SimpleControl.Phone
{
    public static class UserHomePage
    {
        /// <summary>
        /// Root container of the user interface, created when the class is first used; Init adds it
        /// to MainPage.MainFrameLayout.
        /// </summary>
        public static readonly FrameLayout FrameLayoutMain = new FrameLayout() { BackgroundColor = SkinStyle.Current.ViewColor };


        /// <summary>
        /// Runs once, on first use of UserHomePage, after FrameLayoutMain's initializer. Rooms are
        /// loaded before the status reads, which need the room device lists.
        /// </summary>
        static UserHomePage()
        {
            Room.InitAllRoom();
            UserDeviceToCurtains.readAllStatus();
            UserDeviceToLight.readAllStatus();
            UserDeviceToSocket.readAllStatus();
            UserDeviceToAC.readAllStatus();
            UserDeviceToFH.readAllStatus();
            ValsanixSensorListPage.readAllStatus();
        }

        public static void Init()
        {
            // A parent means the frame is already attached; returning keeps a second call from
            // adding it twice and re-running UserMiddle.Init.
            if (FrameLayoutMain.Parent != null)
            {
                return;
            }


            MainPage.MainFrameLayout.AddChidren(FrameLayoutMain);
            UserMiddle.Init();
        }



    }

    public static class UserMiddle
    {
        /// <summary>
        /// Menu bar height in design units, PixelScale times 90 rounded to an int; for example, a
        /// PixelScale of 1.5 gives 135.
        /// </summary>
        public static int userMenuItemHeight
        {
            get
            {
                return System.Convert.ToInt32(MainPage.PixelScale * 90);
            }

        }

        /// <summary>
        /// 0 favorites, 1 devices, 2 rooms, 3 settings, as set by the tab handlers and the Show
        /// methods.
        /// </summary>
        static int curPageView = 0;

        /// <summary>
        /// Holds whichever tab page is showing; each tab switch empties it and adds one PageLayout.
        /// </summary>
        public static FrameLayout UserPageView = new FrameLayout();

        public static Button LinkStatusTip = new Button()
        {
            Height = Application.GetRealHeight(System.Convert.ToInt32(MainPage.PixelScale * 36)),
            BackgroundColor = SkinStyle.Current.LinkStatusTipColor
        };

        /**
         * 
         * Favorite
         * */
        public static Button btnFavorite = new Button()
        {
            Width = Application.GetRealWidth(160),
            Height = MainPage.GetDesignHeight(90),
            TextID = Shared.SimpleControl.R.MyInternationalizationString.Favorite,
            TextColor = SkinStyle.Current.TextColor1,
            SelectedTextColor = SkinStyle.Current.SelectedColor,
            BackgroundColor = SkinStyle.Current.MainColor,
            SelectedBackgroundColor = SkinStyle.Current.UserMenuItemButton,
            UnSelectedImagePath = "Navigation/MenuFavorite.png",
            SelectedImagePath = "Navigation/MenuFavoriteOn.png",
            TextSize = 10f,
            Padding = new Padding(Application.GetRealHeight(50), 0, 0, 0),
            IsSelected = true

        };
        /// <summary>
        /// Favorites pager; its PageChange handler in InitHomePageView drops the last page when the
        /// user moves back.
        /// </summary>
        public static PageLayout FavoritePageView = new PageLayout() { IsShowPoint = false };

        public static FrameLayout FavoriteBodyView = new FrameLayout();

        /**
         * Favorite的界面布局
         * **/
        public static UserRoom FavoriteRoom = new UserRoom()
        {
            Height = Application.GetRealHeight(Application.DesignHeight - userMenuItemHeight)
        };







        /**
         * Device
         * */
        public static Button btnDevice = new Button()
        {
            X = Application.GetRealWidth(160),
            Width = Application.GetRealWidth(160),
            Height = MainPage.GetDesignHeight(90),
            TextID = Shared.SimpleControl.R.MyInternationalizationString.Category,
            SelectedTextColor = SkinStyle.Current.SelectedColor,
            TextColor = SkinStyle.Current.TextColor1,
            BackgroundColor = SkinStyle.Current.MainColor,
            SelectedBackgroundColor = SkinStyle.Current.UserMenuItemButton,
            UnSelectedImagePath = "Navigation/MenuCategory.png",
            SelectedImagePath = "Navigation/MenuCategoryOn.png",
            TextSize = 10f,
            Padding = new Padding(Application.GetRealHeight(50), 0, 0, 0)

        };

        public static PageLayout DevicePageView = new PageLayout() { IsShowPoint = false };
        public static FrameLayout DeviceBodyView = new FrameLayout()
        {
            Height = Application.GetRealHeight(Application.DesignHeight)

        };
        /// <summary>
        /// Starts below the 126-unit header and ends where the menu starts, for example
        /// DesignHeight minus 261 when userMenuItemHeight is 135.
        /// </summary>
        public static VerticalScrolViewLayout DeviceView = new VerticalScrolViewLayout()
        {
            Y = Application.GetRealHeight(126),
            Height = Application.GetRealHeight(Application.DesignHeight - 126 - userMenuItemHeight)
        };


        /**
         * Room
         * */
        public static Button btnRoom = new Button()
        {
            X = Application.GetRealWidth(320),
            Width = Application.GetRealWidth(160),
            Height = MainPage.GetDesignHeight(90),
            TextID = Shared.SimpleControl.R.MyInternationalizationString.Rooms,
            SelectedTextColor = SkinStyle.Current.SelectedColor,
            TextColor = SkinStyle.Current.TextColor1,
            BackgroundColor = SkinStyle.Current.MainColor,
            SelectedBackgroundColor = SkinStyle.Current.UserMenuItemButton,
            UnSelectedImagePath = "Navigation/MenuRoom.png",
            SelectedImagePath = "Navigation/MenuRoomOn.png",
            TextSize = 10f,
            Padding = new Padding(Application.GetRealHeight(50), 0, 0, 0)

        };

        public static PageLayout RoomPageView = new PageLayout() { IsShowPoint = false };
        public static FrameLayout RoomBodyView = new FrameLayout()
        {
            Width = Application.GetRealWidth(640),
            Height = Application.GetRealHeight(Application.DesignHeight)

        };


        /**
         * Setting 
         * */
        public static Button btnSetting = new Button()
        {
            X = Application.GetRealWidth(480),
            Width = Application.GetRealWidth(160),
            Height = MainPage.GetDesignHeight(90),
            TextID = Shared.SimpleControl.R.MyInternationalizationString.Setting,
            SelectedTextColor = SkinStyle.Current.SelectedColor,
            TextColor = SkinStyle.Current.TextColor1,
            BackgroundColor = SkinStyle.Current.MainColor,
            SelectedBackgroundColor = SkinStyle.Current.UserMenuItemButton,
            UnSelectedImagePath = "Navigation/MenuSettings.png",
            SelectedImagePath = "Navigation/MenuSettingsOn.png",
            TextSize = 10f,
            Padding = new Padding(Application.GetRealHeight(50), 0, 0, 0)
        };

        public static PageLayout SettingPageView = new PageLayout() { IsShowPoint = false };


        public static FrameLayout SettingBodyView = new FrameLayout()
        {

            BackgroundColor = SkinStyle.Current.MainColor,
            Height = Application.GetRealHeight(Application.DesignHeight)

        };
        /// <summary>
        /// Same geometry as DeviceView, with scrolling turned off.
        /// </summary>
        public static VerticalScrolViewLayout SettingView = new VerticalScrolViewLayout()
        {

            Y = Application.GetRealHeight(126),
            Width = Application.GetRealWidth(640),
            Height = Application.GetRealHeight(Application.DesignHeight - 126 - userMenuItemHeight),
            BackgroundColor = SkinStyle.Current.ViewColor,
            ScrollEnabled = false
        };



        /**
         * 底部的菜单
         * */
        public static FrameLayout UserMenuItem = new FrameLayout()
        {

            Y = Application.GetRealHeight(Application.DesignHeight - userMenuItemHeight),
            Height = Application.GetRealHeight(userMenuItemHeight + 5),
            BackgroundColor = SkinStyle.Current.MainColor
        };

        /// <summary>
        /// Threads registered by pages that poll sensors; CleanPageView aborts and forgets them on
        /// every tab switch.
        /// </summary>
        public static List<Thread> updateSensorhreadList = new List<Thread>();
        /// <summary>Which page the room rows serve: "User" (control), "PlanEdit"/"PlanClone" (plan pages) or another setting page.</summary>
        public static string pageType = "User";

        /// <summary>
        /// Deselects all four tab buttons, then selects the given one; a button outside the four
        /// leaves every tab deselected.
        /// </summary>
        public static void SelectedBottomButton(Button btn)
        {

            btnFavorite.IsSelected = false;
            btnDevice.IsSelected = false;
            btnRoom.IsSelected = false;
            btnSetting.IsSelected = false;

            btn.IsSelected = true;

        }

        /// <summary>
        /// The menu must be added only after every body is emptied, because the body that held it
        /// before also loses it in its RemoveAll. Every container is cleared, including the one
        /// being reopened, so each tab rebuilds its content from scratch.
        /// </summary>
        static void CleanPageView(FrameLayout BodyView)
        {


            UserMenuItem.RemoveAll();

            FavoriteRoom.RemoveAll();
            FavoriteBodyView.RemoveAll();
            FavoritePageView.RemoveAll();

            DeviceView.RemoveAll();
            DeviceBodyView.RemoveAll();
            DevicePageView.RemoveAll();

            RoomBodyView.RemoveAll();
            RoomPageView.RemoveAll();

            SettingView.RemoveAll();
            SettingBodyView.RemoveAll();
            SettingPageView.RemoveAll();

            UserPageView.RemoveAll();


            BodyView.AddChidren(UserMenuItem);

            UserMenuItem.AddChidren(btnFavorite);
            UserMenuItem.AddChidren(btnDevice);
            UserMenuItem.AddChidren(btnRoom);
            UserMenuItem.AddChidren(btnSetting);


            foreach (var thread in updateSensorhreadList)
            {
                // Thread.Abort throws PlatformNotSupportedException on runtimes that lack it; that
                // exception is caught so the remaining threads are still handled, and the list is
                // cleared either way.
                try { thread.Abort(); } catch (System.PlatformNotSupportedException) { }
            }
            updateSensorhreadList.Clear();

        }

		public static void Init()
		{
			// Loads the saved user from the register file only when none is in memory.
			if (MainPage.LoginUser == null)
			{
				MainPage.LoginUser = JsonConvert.DeserializeObject<UserInfo>(System.Text.Encoding.UTF8.GetString(IO.FileUtils.ReadFile(UserInfo.GlobalRegisterFile)));
			}
            // A missing or logged-out user gets the login screen, with the saved account filled in
            // when there is one. The home page is not built, and the config is saved before
            // returning.
            if (MainPage.LoginUser == null || MainPage.LoginUser.IsLogin == false)
            {
                if (MainPage.LoginUser != null)
                {
                    new AccountLogin(MainPage.LoginUser.AccountString, "").Show();
                }
                else
                {
                    new AccountLogin("", "").Show();
                }
                UserConfig.Instance.SaveUserConfig();
                return;
            }

            // The home page is built before the network login so the interface shows at once; the
            // background thread only refreshes account data.
            InitHomePageView();

            new Thread(delegate () {

                try
                {

                    LoginObj login = new LoginObj();
                    login.Account = MainPage.LoginUser.AccountString;
                    login.Password = MainPage.LoginUser.Password;
                    string jsondata = JsonConvert.SerializeObject(login);

                    // Repeats the login with the stored account and password; a null response
                    // skips both the success and failure branches.
                    var response = MainPage.RequestHttps("Login", jsondata);
                    if (response != null)
                    {
                        if (response.StateCode == "SUCCESS")
                        {
                            var userLoginRes = JsonConvert.DeserializeObject<UserLoginRes>(response.ResponseData.ToString());
                            MainPage.LoginUser.AllVisionRegisterDevUserNameGuid = userLoginRes.AllVisionRegisterDevUserNameGuid;
                            // A successful login refreshes LastTime and persists it with the
                            // returned guid.
                            MainPage.LoginUser.LastTime = DateTime.Now;
                            MainPage.LoginUser.SaveUserInfo();
                            AddRegIDObj addRegIDObj = new AddRegIDObj();
                            addRegIDObj.RegID = UserConfig.Instance.tokenID;
                            addRegIDObj.Alias = UserConfig.Instance.phoneName;
                            addRegIDObj.Account = MainPage.LoginUser.AccountString;
                            addRegIDObj.UserMode = MainPage.PushUserMode;
                            var AddRegIDPost = JsonConvert.SerializeObject(addRegIDObj);
                            // Registers this phone's push token under its name for the account;
                            // the result is not checked.
                            MainPage.RequestHttps("AddRegID", AddRegIDPost, true, false);

                            // Video setup needs a returned guid and granted contact permission.
                            // The permission request is started on the main thread.
                            if (String.IsNullOrEmpty(MainPage.LoginUser.AllVisionRegisterDevUserNameGuid) == false)
                            {
                                Application.RunOnMainThread(delegate ()
                                {
                                    (Application.Activity as BaseActivity).ReadWriteContact(delegate (bool granted)
                                    {
                                        if (granted)
                                        {
                                            com.calrabex.@global.Video.Init(MainPage.LoginUser.LoginTokenString, MainPage.LoginUser.AllVisionRegisterDevUserNameGuid);
                                        }
                                    });
                                });
                            }


                        }
                        else
                        {
                            // Any failure state except "Net_Error" moves LastTime 30 days back,
                            // saves it and shows an empty login screen on the main thread. A
                            // "Net_Error" state leaves the stored session as it is.
                            if (response.StateCode != "Net_Error")
                            {
                                MainPage.LoginUser.LastTime = DateTime.Now.AddDays(-30);
                                MainPage.LoginUser.SaveUserInfo();
                                Application.RunOnMainThread(delegate ()
                                {
                                    new AccountLogin("", "").Show();
                                });
                            }
                        }
                    }

                    // Runs whatever the login outcome was, unless an earlier step threw.
                    if(UserConfig.Instance.UpdateVersionType == UpdateVersionType.Auto)
                    {
                        UserSettingView.CheckVersionInfo();
                    }

                }
                catch
                { }
                finally
                {
                    // Exceptions on this thread are swallowed, and the user config is saved
                    // whether the login worked or failed.
                    UserConfig.Instance.SaveUserConfig();
                }


            })
            { IsBackground = true }.Start();


            // Runs on the calling thread right after the background thread starts, so it does not
            // wait for the login result.
            ForceUpdateUtlis.Current.CheckAndBuildGateway();
            ForceUpdateUtlis.Current.CheckIfNeedForceUpdate();

        }




        /// <summary>
        /// The first call, when UserPageView has no parent, builds the tree and attaches the
        /// handlers. Later calls only reset to the Favorites tab and return early, so the handlers
        /// are never attached twice.
        /// </summary>
        static void InitHomePageView()
        {
            if (UserPageView.Parent != null)
            {

                CleanPageView(FavoriteBodyView);
                UserPageView.AddChidren(FavoritePageView);
                FavoritePageView.AddChidren(FavoriteBodyView);
                FavoriteBodyView.AddChidren(FavoriteRoom);


                FavoriteRoom.InitRoomView(Room.FavoriteRoom);

                SelectedBottomButton(btnFavorite);
                curPageView = 0;
                // Labels are set again from their resource IDs each time the home page is reset.
                btnFavorite.TextID = Shared.SimpleControl.R.MyInternationalizationString.Favorite;
                btnDevice.TextID = Shared.SimpleControl.R.MyInternationalizationString.Category;
                btnRoom.TextID = Shared.SimpleControl.R.MyInternationalizationString.Rooms;
                btnSetting.TextID = Shared.SimpleControl.R.MyInternationalizationString.Setting;

                FavoritePageView.PageIndex = 0;
                return;
            }


            UserHomePage.FrameLayoutMain.AddChidren(UserPageView);
            UserHomePage.FrameLayoutMain.AddChidren(LinkStatusTip);


            /**
             * 添加 Favorite
             * **/
            UserPageView.AddChidren(FavoritePageView);
            FavoritePageView.AddChidren(FavoriteBodyView);
            // On the first build the menu goes straight into the Favorites body, since
            // CleanPageView has not run yet.
            FavoriteBodyView.AddChidren(UserMenuItem);
            FavoriteBodyView.AddChidren(FavoriteRoom);
            FavoriteRoom.InitRoomView(Room.FavoriteRoom);


            /**
             * 添加底部菜单
             */
            UserMenuItem.AddChidren(btnFavorite);
            UserMenuItem.AddChidren(btnDevice);
            UserMenuItem.AddChidren(btnRoom);
            UserMenuItem.AddChidren(btnSetting);


            SelectedBottomButton(btnFavorite);




            btnFavorite.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
            {
                CleanPageView(FavoriteBodyView);
                UserPageView.AddChidren(FavoritePageView);
                FavoritePageView.AddChidren(FavoriteBodyView);
                FavoriteBodyView.AddChidren(FavoriteRoom);


                // The favorites view is rebuilt from Room.FavoriteRoom each time this tab is
                // opened.
                FavoriteRoom.InitRoomView(Room.FavoriteRoom);

                curPageView = 0;
                SharedMethod.SharedMethod.CurPageLayout = FavoritePageView;
                SelectedBottomButton(btnFavorite);
            };





            // Errors while building the device page are only written to the log, so the tap does
            // not throw.
            btnDevice.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
            {
                try
                {
                    CleanPageView(DeviceBodyView);
                    UserPageView.AddChidren(DevicePageView);
                    DevicePageView.AddChidren(DeviceBodyView);
                    DeviceBodyView.AddChidren(DeviceView);
                    UserDeviceView.DeviceMode();

                    curPageView = 1;
                    SharedMethod.SharedMethod.CurPageLayout = DevicePageView;
                    DevicePageView.PageIndex = 0;
                    SelectedBottomButton(btnDevice);

                }
                catch (Exception ex)
                {
                    Utlis.WriteLine(ex.Message);
                }

            };


            btnRoom.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
            {
                CleanPageView(RoomBodyView);
                UserPageView.AddChidren(RoomPageView);
                RoomPageView.AddChidren(RoomBodyView);
                UserRooms.ShowRoomList();
                curPageView = 2;
                SharedMethod.SharedMethod.CurPageLayout = RoomPageView;
                RoomPageView.PageIndex = 0;
                SelectedBottomButton(btnRoom);
            };


            btnSetting.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
            {
                CleanPageView(SettingBodyView);
                UserPageView.AddChidren(SettingPageView);
                SettingPageView.AddChidren(SettingBodyView);
                SettingBodyView.AddChidren(SettingView);
                UserSettingView.InitUserSettingView();

                curPageView = 3;
                SharedMethod.SharedMethod.CurPageLayout = SettingPageView;
                SettingPageView.PageIndex = 0;
                SelectedBottomButton(btnSetting);
            };


            // Moving back to page e removes only the last page per event. For example, with pages
            // 0 to 3 and a move to 1, page 3 goes and pages 0 to 2 stay.
            FavoritePageView.PageChange += delegate (PageLayout sender, int e)
            {
                if (e < FavoritePageView.ChildrenCount - 1)
                {
                    FavoritePageView.GetChildren(FavoritePageView.ChildrenCount - 1).RemoveFromParent();
                }
            };

            SettingPageView.PageChange += delegate (PageLayout sender, int e)
            {
                if (e < SettingPageView.ChildrenCount - 1)
                {
                    SettingPageView.GetChildren(SettingPageView.ChildrenCount - 1).RemoveFromParent();
                }
            };

            RoomPageView.PageChange += delegate (PageLayout sender, int e)
            {
                if (e < RoomPageView.ChildrenCount - 1)
                {
                    RoomPageView.GetChildren(RoomPageView.ChildrenCount - 1).RemoveFromParent();
                }
            };


            DevicePageView.PageChange += delegate (PageLayout sender, int e)
            {

                // Unlike the other pagers, this removes pages until e is the last, so with pages 0
                // to 3 and a move to 1, pages 3 and 2 both go.
                while (e < DevicePageView.ChildrenCount - 1)
                {
                    DevicePageView.GetChildren(DevicePageView.ChildrenCount - 1).RemoveFromParent();
                }

                // Swiping is turned back on whenever the first device page is shown again.
                if (e == 0)
                {
                    DevicePageView.ScrollEnabled = true;
                }

            };


        }



        /// <summary>
        /// Opens the Settings tab from outside the menu with the same steps as the setting tab
        /// button, and also logs the current page layout.
        /// </summary>
        public static void ShowSettingView()
        {
            CleanPageView(SettingBodyView);
            UserPageView.AddChidren(SettingPageView);
            SettingPageView.AddChidren(SettingBodyView);
            SettingBodyView.AddChidren(SettingView);
            UserSettingView.InitUserSettingView();
            SettingPageView.PageIndex = 0;
            curPageView = 3;
            SharedMethod.SharedMethod.CurPageLayout = SettingPageView;
            Utlis.WriteLine(SharedMethod.SharedMethod.CurPageLayout);
            SelectedBottomButton(btnSetting);
        }


        /// <summary>
        /// Opens the Rooms tab like the room tab button, but leaves CurPageLayout and
        /// RoomPageView.PageIndex as they were.
        /// </summary>
        public static void ShowRoomsView()
        {
            CleanPageView(RoomBodyView);
            UserPageView.AddChidren(RoomPageView);
            RoomPageView.AddChidren(RoomBodyView);
            UserRooms.ShowRoomList();
            curPageView = 2;
            SelectedBottomButton(btnRoom);
        }


        public static void ReadAllDeviceStatus()
        {
            // Status reads are skipped when no user is logged in.
            if (MainPage.LoginUser == null || MainPage.LoginUser.IsLogin == false)
            {
                return;
            }

            UserDeviceToCurtains.readAllStatus(true);
            UserDeviceToLight.readAllStatus(true);
            UserDeviceToSocket.readAllStatus(true);
            UserDeviceToAC.readAllStatus(true);
            UserDeviceToFH.readAllStatus(true);
            // Besides the groups read in UserHomePage's static constructor, this also reads the
            // fresh air list.
            UserFresAirList.readAllStatus(true);
            ValsanixSensorListPage.readAllStatus();
        }

    }



    /// <summary>
    /// Header bar 126 units high, the same offset DeviceView and SettingView leave at their top.
    /// </summary>
    public class UserTop : FrameLayout
    {

        public UserTop()
        {
            this.Height = Application.GetRealHeight(126);

            this.BackgroundColor = SkinStyle.Current.MainColor;
            initTopFrameLaout();
        }

        void initTopFrameLaout()
        {

            // Logo image at the left of the header.
            Button btn = new Button()
            {

                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                UnSelectedImagePath = MainPage.LogoString
            };


            this.AddChidren(btn);

            // Title text from MainPage.SoftTitle, shifted 30 units down and centered.
            Button btn1 = new Button()
            {

                Width = Application.GetRealWidth(400),
                Height = Application.GetMinReal(90),
                Text = MainPage.SoftTitle,
                TextColor = SkinStyle.Current.TextColor1,
                Gravity = Gravity.CenterVertical,
                TextAlignment = TextAlignment.Center,
                Y = Application.GetRealHeight(30),
                TextSize = 20
            };

            this.AddChidren(btn1);


        }
    }
}
