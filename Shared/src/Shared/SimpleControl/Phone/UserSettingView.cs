/*
 * Builds the settings screen. A title bar with a logo and title goes into
 * UserMiddle.SettingBodyView. UserMiddle.SettingView then receives, in order, an account block
 * followed by rows for home list, backup, alarm messages, schedule, skin and version, each
 * separated by a main-color strip. Each row wires one shared handler to its background, icon and
 * label, so a tap anywhere on the row does the same thing. Rows that open a sub-page add a new
 * view to UserMiddle.SettingPageView and then move its PageIndex. CheckVersionInfo runs a
 * background thread that fetches update info as JSON and marshals prompts, download progress and
 * the final config save back to the main thread.
 */
using System;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    public static class UserSettingView
    {
        /// <summary>
        /// Each call creates and adds a whole new set of views and handlers to the UserMiddle
        /// containers. It removes nothing that an earlier call added, so callers decide whether
        /// those containers are cleared first. Colors are read from SkinStyle.Current at build
        /// time, which is why a skin change rebuilds the page instead of recoloring it.
        /// </summary>
        public static void InitUserSettingView()
        {
            // The title bar is 90 units high at Y 36 and spans the full 640 width. It goes into
            // SettingBodyView rather than SettingView, so it stays apart from the list of rows
            // built below.
            var vTopBackground = new FrameLayout
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(640),

                BackgroundColor = SkinStyle.Current.MainColor
            };
            UserMiddle.SettingBodyView.AddChidren(vTopBackground);

            //---------logo---------------------
            var btnIcon = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                UnSelectedImagePath = MainPage.LogoString
            };
            vTopBackground.AddChidren(btnIcon);
            // A tap on the logo passes the stored internet status, plus true, to CheckLinkRemote.
            // The logo does nothing else on this page.
            btnIcon.MouseUpEventHandler += (sender, e) =>
            {
                EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus, true);
            };
            // A long press on the logo hands off to the current TemporaryHomeFileUtils to check
            // region data for upload. Nothing else here depends on the outcome.
            btnIcon.MouseLongEventHandler += (object sender, MouseEventArgs e) =>
            {
                TemporaryHomeFileUtils.Current.CheckUploadRegionData();
            };

            //---------设 置---------------------
            var txtSetting = new Button
            {
                Width = Application.GetRealWidth(400),
                Height = Application.GetMinReal(90),
                TextID = R.MyInternationalizationString.Setting,
                TextColor = SkinStyle.Current.TextColor1,
                Gravity = Gravity.Center,
                TextAlignment = TextAlignment.Center,
                TextSize = 20
            };
            vTopBackground.AddChidren(txtSetting);

            if (MainPage.LoginUser != null && MainPage.LoginUser.AccountString == "tester@mail.example")
            {
                txtSetting.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    new Alert("", UserConfig.Instance.tokenID, "close").Show();
                };
            }

            //----------------------账号----------------------
            var vTopSettingBackground = new FrameLayout
            {
                Y = Application.GetRealHeight(126),
                Height = Application.GetRealHeight(175),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            UserMiddle.SettingView.AddChidren(vTopSettingBackground);

            // The avatar is a fixed image. Its square size comes from GetMinRealAverage, so width
            // and height scale by the same factor.
            var btnAccountIcon = new Button
            {
                X = Application.GetRealWidth(27),
                Width = Application.GetMinRealAverage(96),
                Height = Application.GetMinRealAverage(96),
                Gravity = Gravity.CenterVertical,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                UnSelectedImagePath = "AccountSettings/User.png"
            };
            vTopSettingBackground.AddChidren(btnAccountIcon);
            var txtAccount = new Button
            {
                X = btnAccountIcon.Right + Application.GetRealWidth(20),
                Y = Application.GetRealHeight(40),
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(50),
                TextAlignment = TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor1,
                TextID = R.MyInternationalizationString.Account
            };
            vTopSettingBackground.AddChidren(txtAccount);
            // This label reuses txtAccount's X, width and height, and sits directly under it by
            // starting at its Bottom.
            var txtAccountString = new Button
            {
                X = txtAccount.X,
                Y = txtAccount.Bottom,
                Width = txtAccount.Width,
                Height = txtAccount.Height,
                TextAlignment = TextAlignment.Left,
                Text = "",
                TextColor = SkinStyle.Current.TextColor1
            };
            vTopSettingBackground.AddChidren(txtAccountString);
            // The text starts empty and is filled only when a user is logged in. With no login the
            // second line stays blank, but the block still opens the login page.
            if (MainPage.LoginUser != null)
            {
                txtAccountString.Text += MainPage.LoginUser.AccountString;
            }
            var imgSettingIcon = new Button
            {
                X = Application.GetRealWidth(570),
                Width = Application.GetRealWidth(28),
                Height = Application.GetRealHeight(40),
                Gravity= Gravity.CenterVertical,
                UnSelectedImagePath = "Item/Right.png",
                SelectedImagePath = "Item/RightSelected.png",
            };
            vTopSettingBackground.AddChidren(imgSettingIcon);

            // One handler opens AccountLogin with two empty strings. It is attached to the block,
            // both labels and the arrow, so a tap anywhere on the block behaves the same.
            System.EventHandler<MouseEventArgs> accountEvent = (object sender, MouseEventArgs e) =>
            {
                new AccountLogin("", "").Show();
            };
            txtAccount.MouseUpEventHandler += accountEvent;
            txtAccountString.MouseUpEventHandler += accountEvent;
            vTopSettingBackground.MouseUpEventHandler += accountEvent;
            imgSettingIcon.MouseUpEventHandler += accountEvent;
            //-------------------------设置--------------------------
            //---------第四块的东东----
            var vFourthsettingBackground = new Button
            {
                BackgroundColor = SkinStyle.Current.MainColor,
                Height = Application.GetRealHeight(50)
            };
            UserMiddle.SettingView.AddChidren(vFourthsettingBackground);

            //-------------家居--------------------
            var vDeviceSettingBackground = new FrameLayout
            {
                Width = Application.GetRealWidth(640),
                Height = Application.GetRealHeight(100),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            UserMiddle.SettingView.AddChidren(vDeviceSettingBackground);

            var btnDeviceIcon = new Button
            {
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical,
                Width = Application.GetMinRealAverage(75),
                Height = Application.GetMinRealAverage(75),
                UnSelectedImagePath = "AccountSettings/DeviceManagement.png"
            };
            vDeviceSettingBackground.AddChidren(btnDeviceIcon);
            var txtHomeLists = new Button
            {
                X = btnDeviceIcon.Right + Application.GetRealWidth(20),
                TextAlignment = TextAlignment.Left,
                TextID = R.MyInternationalizationString.HouseList,
                TextColor = SkinStyle.Current.TextColor1
            };
            vDeviceSettingBackground.AddChidren(txtHomeLists);
            // Each tap builds a fresh HomeListView and appends it to SettingPageView. Setting
            // PageIndex to ChildrenCount - 1 then selects the page just added. For example, with
            // one child before the tap the count becomes 2 and the index becomes 1.
            System.EventHandler<MouseEventArgs> homelist = delegate (object sender, MouseEventArgs e)
            {
                var mHomeListView = new HomeListView();
                UserMiddle.SettingPageView.AddChidren(mHomeListView);
                mHomeListView.ShowHomeList();
                UserMiddle.SettingPageView.PageIndex = UserMiddle.SettingPageView.ChildrenCount - 1;
            };
            vDeviceSettingBackground.MouseUpEventHandler += homelist;
            btnDeviceIcon.MouseUpEventHandler += homelist;
            txtHomeLists.MouseUpEventHandler += homelist;
            // A 5-high separator in the main color. The same pattern follows every row below.
            var vFivthSettingBackground = new Button
            {
                Height = Application.GetRealHeight(5),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            UserMiddle.SettingView.AddChidren(vFivthSettingBackground);

            //-------------备份--------------------
            var vBackupSettingBackground = new FrameLayout
            {
                Width = Application.GetRealWidth(640),
                Height = Application.GetRealHeight(100),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            UserMiddle.SettingView.AddChidren(vBackupSettingBackground);
            var btnBackupIcon = new Button
            {
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical,
                Width = Application.GetMinRealAverage(75),
                Height = Application.GetMinRealAverage(75),
                UnSelectedImagePath = "AccountSettings/Backup.png"
            };
            vBackupSettingBackground.AddChidren(btnBackupIcon);
            var txtBackup = new Button
            {
                X = btnBackupIcon.Right + Application.GetRealWidth(20),
                TextAlignment = TextAlignment.Left,
                TextID = R.MyInternationalizationString.BackupManage,
                TextColor = SkinStyle.Current.TextColor1
            };
            vBackupSettingBackground.AddChidren(txtBackup);
            // Each tap builds a new Databackup page and calls DatabackupShow on it. PageIndex is
            // then set to a fixed 1 rather than to the last child, so the new page is the one
            // shown only while it is SettingPageView's second child.
            System.EventHandler<MouseEventArgs> backup = delegate (object sender, MouseEventArgs e)
            {
                var btnBackup = new Databackup();
                UserMiddle.SettingPageView.AddChidren(btnBackup);
                btnBackup.DatabackupShow();
                UserMiddle.SettingPageView.PageIndex = 1;
            };
            vBackupSettingBackground.MouseUpEventHandler += backup;
            btnBackupIcon.MouseUpEventHandler += backup;
            txtBackup.MouseUpEventHandler += backup;
            var vSettingBackground = new Button
            {
                Height = Application.GetRealHeight(5),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            UserMiddle.SettingView.AddChidren(vSettingBackground);
            //------清除缓存-----

            btnBackupIcon.MouseLongEventHandler += (object sender, MouseEventArgs e) =>
            {
                Dialog alertDialog = new Dialog();
                FrameLayout vAllSettingBackground = new FrameLayout();
                alertDialog.AddChidren(vAllSettingBackground);
                // Tapping the outer backdrop frame closes the dialog without deleting anything.
                // The colored box inside it holds the message text and the Yes and No buttons.
                vAllSettingBackground.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                {
                    alertDialog.Close();
                };
                //------主体部分---------
                FrameLayout vRedColor = new FrameLayout
                {
                    Gravity = Gravity.CenterHorizontal,
                    Width = Application.GetRealWidth(500),
                    Height = Application.GetRealHeight(250),
                    BackgroundColor = SkinStyle.Current.DialogTitle,
                    Radius = 5,
                    BorderColor = SkinStyle.Current.Transparent,
                    BorderWidth = 1
                };
                vAllSettingBackground.AddChidren(vRedColor);

                // The prompt uses a multi-line TextView 130 high. The button strip below starts at
                // this view's Bottom, so changing this height moves the buttons too.
                var txtClearDate = new TextView
                {
                    X = Application.GetRealWidth(20),
                    Height = Application.GetRealHeight(130),
                    Width = Application.GetRealWidth(460),
                    IsMoreLines = true,
                    TextColor = SkinStyle.Current.TextColor2,
                    TextID = R.MyInternationalizationString.ClearAllDate,
                    TextSize = 16
                };
                vRedColor.AddChidren(txtClearDate);
                var vBottomBackground = new FrameLayout
                {
                    Y = txtClearDate.Bottom,
                    Height = Application.GetRealHeight(120),
                    BackgroundColor = SkinStyle.Current.ViewColor
                };
                vRedColor.AddChidren(vBottomBackground);
                var btnHouseOkRegion = new Button
                {
                    X = Application.GetRealWidth(40),
                    Y = Application.GetRealHeight(20),
                    Height = Application.GetRealHeight(70),
                    Width = Application.GetRealWidth(200),
                    BackgroundColor = SkinStyle.Current.ButtonColor,
                    TextColor = SkinStyle.Current.TextColor1,
                    TextID = R.MyInternationalizationString.Yes,
                    TextAlignment = TextAlignment.Center,
                    Radius = 5,
                    BorderColor = SkinStyle.Current.Transparent,
                    BorderWidth = 1
                };
                vBottomBackground.AddChidren(btnHouseOkRegion);
                // Yes closes the dialog first and then deletes data. DeleteAllFile runs before the
                // per-home loop. If HomeLists is empty, that general delete is the only file work
                // done before the rooms are reloaded.
                btnHouseOkRegion.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                {
                    alertDialog.Close();
                    FileUtils.DeleteAllFile();
                    foreach (var item in UserConfig.Instance.HomeLists)
                    {
                        // For each home, the id string goes to CreateRegionBackup, and whatever
                        // that returns is passed straight to DeleteRegionFiles.
                        FileUtils.DeleteRegionFiles(FileUtils.CreateRegionBackup(item.Id.ToString()));
                    }
                    // The static room list is cleared before InitAllRoom runs, so no entries from
                    // before the deletion remain in Room.Lists when it is rebuilt.
                    Room.Lists.Clear();
                    Room.InitAllRoom();
                };
                var btnHouseCancelRegion = new Button
                {
                    X = btnHouseOkRegion.Right + Application.GetRealWidth(30),
                    Y = Application.GetRealHeight(20),
                    Height = Application.GetRealHeight(70),
                    Width = Application.GetRealWidth(200),
                    BackgroundColor = SkinStyle.Current.ButtonColor,
                    TextColor = SkinStyle.Current.TextColor1,
                    TextID = R.MyInternationalizationString.No,
                    TextAlignment = TextAlignment.Center,
                    Radius = 5,
                    BorderColor = SkinStyle.Current.Transparent,
                    BorderWidth = 1
                };
                vBottomBackground.AddChidren(btnHouseCancelRegion);
                // No just closes the dialog; no files or rooms are touched.
                btnHouseCancelRegion.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                {
                    alertDialog.Close();
                };
                alertDialog.Show();
            };
            //-------------------------报警--------------------------
            //-------------报警--------------------
            var vMessageBackupSettingBackground = new FrameLayout
            {
                Width = Application.GetRealWidth(640),
                Height = Application.GetRealHeight(100),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            UserMiddle.SettingView.AddChidren(vMessageBackupSettingBackground);
            var btnMessageBackupIcon = new Button
            {
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical,
                Width = Application.GetMinRealAverage(75),
                Height = Application.GetMinRealAverage(75),
                UnSelectedImagePath = "RemoteMsg/RemoteIcon.png",
                SelectedImagePath = "RemoteMsg/RemoteIconOn.png",
            };
            vMessageBackupSettingBackground.AddChidren(btnMessageBackupIcon);
            var txtMessageBackup = new Button
            {
                X = btnMessageBackupIcon.Right + Application.GetRealWidth(20),
                TextAlignment = TextAlignment.Left,
                TextID = R.MyInternationalizationString.MessageAlert,
                TextColor = SkinStyle.Current.TextColor1
            };
            vMessageBackupSettingBackground.AddChidren(txtMessageBackup);



            // The alarm message row builds a new WarningList on each tap, shows it, and moves
            // PageIndex to 1, using the same fixed-index approach as the backup row.
            System.EventHandler<MouseEventArgs> backups = (object sender, MouseEventArgs e) =>
            {
                var vWarningList = new WarningList();
                UserMiddle.SettingPageView.AddChidren(vWarningList);
                vWarningList.ShowWarningListPage();
                UserMiddle.SettingPageView.PageIndex = 1;
            };
            vMessageBackupSettingBackground.MouseUpEventHandler += backups;
            btnMessageBackupIcon.MouseUpEventHandler += backups;
            txtMessageBackup.MouseUpEventHandler += backups;
            var vBottomSettingBackground = new Button
            {
                Height = Application.GetRealHeight(5),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            UserMiddle.SettingView.AddChidren(vBottomSettingBackground);
            //-------------定时--------------------
            var vScheduleSettingBackground = new FrameLayout
            {
                Width = Application.GetRealWidth(640),
                Height = Application.GetRealHeight(100),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            UserMiddle.SettingView.AddChidren(vScheduleSettingBackground);
            // This row has no icon. Its label is placed at X 125, the same X as the skins label,
            // so the two columns line up.
            var txtSchedule = new Button
            {
                X = Application.GetRealWidth(125),
                TextAlignment = TextAlignment.Left,
                TextID = R.MyInternationalizationString.Schedule,
                TextColor = SkinStyle.Current.TextColor1
            };
            vScheduleSettingBackground.AddChidren(txtSchedule);
            // Each tap creates a new UserSchedule page, calls ShowPage on it, and selects index 1
            // of SettingPageView.
            System.EventHandler<MouseEventArgs> schedule = (object sender, MouseEventArgs e) =>
            {
                var vUserSchedule = new UserSchedule();
                UserMiddle.SettingPageView.AddChidren(vUserSchedule);
                vUserSchedule.ShowPage();
                UserMiddle.SettingPageView.PageIndex = 1;
            };
            vScheduleSettingBackground.MouseUpEventHandler += schedule;
            txtSchedule.MouseUpEventHandler += schedule;
            UserMiddle.SettingView.AddChidren(new Button
            {
                Height = Application.GetRealHeight(5),
                BackgroundColor = SkinStyle.Current.MainColor
            });
            //-------------皮肤----------------
            var fSkinsSettingBackground = new FrameLayout
            {
                Width = Application.GetRealWidth(640),
                Height = Application.GetRealHeight(100),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            UserMiddle.SettingView.AddChidren(fSkinsSettingBackground);
            var btnSkinsIcon = new Button
            {
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical,
                Width = Application.GetMinRealAverage(75),
                Height = Application.GetMinRealAverage(75),
                UnSelectedImagePath = "Skin/Skin.png",
                SelectedImagePath = "Skin/SkinOn.png"
            };
            fSkinsSettingBackground.AddChidren(btnSkinsIcon);
            var txtSkins = new Button
            {
                X = Application.GetRealWidth(125),
                TextAlignment = TextAlignment.Left,
                TextID = R.MyInternationalizationString.Skin,
                TextColor = SkinStyle.Current.TextColor1
            };
            fSkinsSettingBackground.AddChidren(txtSkins);
            // Each tap builds a new skin dialog. useSkineCode starts as a copy of the saved
            // SkinCode. The choice buttons change only this captured local value, so nothing is
            // stored until Confirm is pressed.
            System.EventHandler<MouseEventArgs> skins = (object sender, MouseEventArgs e) =>
            {
                var vSkins = new Dialog();
                int useSkineCode = UserConfig.Instance.SkinCode;
                //------总背景------
                FrameLayout vSkinBackground = new FrameLayout
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(420),
                    Gravity= Gravity.CenterHorizontal,
                    Radius=5,
                    BorderColor= SkinStyle.Current.Transparent,
                    BorderWidth=0,
                    BackgroundColor = SkinStyle.Current.DialogColor
                };
                vSkins.AddChidren(vSkinBackground);
                
                //--------标题-----------
                Button vTitleBackground = new Button
                {
                    Height = Application.GetRealHeight(80),
                    BackgroundColor = SkinStyle.Current.DialogTitle,
                    TextID = R.MyInternationalizationString.Skin,
                    TextColor = SkinStyle.Current.DialogTextColor,
                    TextAlignment = TextAlignment.Center
                };
                vSkinBackground.AddChidren(vTitleBackground);
                // Scrolling is turned off. The 270-high area is only expected to hold the two
                // 90-high choice rows.
                var vScrollSkinArea = new VerticalScrolViewLayout
                {
                    Y = vTitleBackground.Bottom,
                    Height = Application.GetRealHeight(270),
                    ScrollEnabled=false
                };
                vSkinBackground.AddChidren(vScrollSkinArea);
                RowLayout vBlackStyle = new RowLayout
                {
                    Height = Application.GetRealHeight(90)
                };
                vScrollSkinArea.AddChidren(vBlackStyle);
                // The colored dot is 10 units square with a radius of half that, which renders it
                // as a circle.
                var btnSkinIconBlack = new Button
                {
                    X = Application.GetMinRealAverage(30),
                    Width = Application.GetMinRealAverage(10),
                    Height = Application.GetMinRealAverage(10),
                    Radius = (uint)Application.GetMinRealAverage(5),
                    BackgroundColor = SkinStyle.Current.ButtonColor,
                    BorderColor = SkinStyle.Current.Transparent,
                    BorderWidth = 0,
                    Gravity= Gravity.CenterVertical
                };
                vBlackStyle.AddChidren(btnSkinIconBlack);
                var txtSkinBlack = new Button
                {
                    X = btnSkinIconBlack.Right + Application.GetRealWidth(20),
                    Width = Application.GetRealWidth(250),
                    TextColor = SkinStyle.Current.TextColor,
                    TextAlignment = TextAlignment.Left,
                    TextID = R.MyInternationalizationString.BlackStyle,
                };
                vBlackStyle.AddChidren(txtSkinBlack);
                // The check mark shows its selected image only while the local code is 0.
                // Otherwise it shows the transparent image, so it looks empty.
                var btnSkinCheck = new Button
                {
                    X = txtSkinBlack.Right + Application.GetRealWidth(10),
                    Y = Application.GetRealHeight(15),
                    Width = Application.GetRealWidth(72),
                    Height = Application.GetRealHeight(61),
                    SelectedImagePath = "Skin/Check.png",
                    UnSelectedImagePath = "Item/Transparent.png",
                    IsSelected = useSkineCode == 0 ? true : false
                };
                vBlackStyle.AddChidren(btnSkinCheck);
                RowLayout vWhiteStyle = new RowLayout
                {
                    Height = Application.GetRealHeight(90)
                };
                vScrollSkinArea.AddChidren(vWhiteStyle);
                var btnSkinIconWhite = new Button
                {
                    X = Application.GetMinRealAverage(30),
                    Width = Application.GetMinRealAverage(10),
                    Height = Application.GetMinRealAverage(10),
                    Radius = (uint)Application.GetMinRealAverage(5),
                    BackgroundColor = SkinStyle.Current.ButtonColor,
                    BorderColor = SkinStyle.Current.Transparent,
                    Gravity= Gravity.CenterVertical,
                    BorderWidth = 0,
                };
                vWhiteStyle.AddChidren(btnSkinIconWhite);
                var txtSkinWhite = new Button
                {
                    X = btnSkinIconWhite.Right + Application.GetRealWidth(20),
                    Width = Application.GetRealWidth(250),
                    TextColor = SkinStyle.Current.TextColor,
                    TextAlignment = TextAlignment.Left,
                    TextID = R.MyInternationalizationString.WhiteStyle,
                };
                vWhiteStyle.AddChidren(txtSkinWhite);
                // This check mark mirrors the black one, selected when the local code is 1.
                var btnSkinCheckWhite = new Button
                {
                    X = txtSkinWhite.Right + Application.GetRealWidth(10),
                    Y = Application.GetRealHeight(15),
                    Width = Application.GetRealWidth(72),
                    Height = Application.GetRealHeight(61),
                    SelectedImagePath = "Skin/Check.png",
                    UnSelectedImagePath = "Item/Transparent.png",
                    IsSelected = useSkineCode == 1 ? true : false
                };
                vWhiteStyle.AddChidren(btnSkinCheckWhite);

                // Choosing black sets the local code to 0 and flips both check marks, so exactly
                // one of them appears selected at any time.
                System.EventHandler<MouseEventArgs> selectBlack=(object sender, MouseEventArgs e) =>
                {
                    useSkineCode = 0;
                    btnSkinCheck.IsSelected = true;
                    btnSkinCheckWhite.IsSelected = false;
                };
                txtSkinBlack.MouseUpEventHandler += selectBlack;
                btnSkinCheck.MouseUpEventHandler += selectBlack;
                vBlackStyle.MouseUpEventHandler += selectBlack;

                // Choosing white sets the local code to 1 and flips the check marks the other way.
                System.EventHandler<MouseEventArgs> selectWhite = (object sender, MouseEventArgs e) =>
                {
                    useSkineCode = 1;
                    btnSkinCheck.IsSelected = false;
                    btnSkinCheckWhite.IsSelected = true;
                };
                txtSkinWhite.MouseUpEventHandler += selectWhite;
                btnSkinCheckWhite.MouseUpEventHandler += selectWhite;
                vWhiteStyle.MouseUpEventHandler += selectWhite;
                //-------下面操作地方-----
                FrameLayout vCancelBack = new FrameLayout
                {
                    Y = vScrollSkinArea.Bottom,
                    Height=Application.GetRealHeight(80),
                    BackgroundColor = SkinStyle.Current.White20Transparent
                };
                vSkinBackground.AddChidren(vCancelBack);
                var btnSkinCancelBackup = new Button
                {
                    Width = Application.GetRealWidth(200),
                    BackgroundColor = SkinStyle.Current.DialogTitle,
                    TextID = R.MyInternationalizationString.cancel,
                    TextAlignment = TextAlignment.Center,
                };
                vCancelBack.AddChidren(btnSkinCancelBackup);
                // Cancel closes the dialog and drops the local choice. The saved SkinCode is
                // untouched.
                btnSkinCancelBackup.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                {
                    vSkins.Close();
                };
                var btnSkinOkBackup = new Button
                {
                    X = btnSkinCancelBackup.Right+1,
                    Width = Application.GetRealWidth(200),
                    BackgroundColor = SkinStyle.Current.DialogTitle,
                    TextID = R.MyInternationalizationString.Confrim,
                    TextAlignment = TextAlignment.Center
                };
                vCancelBack.AddChidren(btnSkinOkBackup);
                // Confirm saves only when the choice differs from the saved SkinCode. The saved
                // code is written and persisted first, then the skin is restored, the settings
                // view is rebuilt, and the link status is shown again. For example, with saved 0
                // and white picked, 1 differs from 0, so all of this runs; picking black again
                // gives 0 equal to 0, so the dialog only closes.
                btnSkinOkBackup.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                {
                    if (UserConfig.Instance.SkinCode != useSkineCode)
                    {
                        UserConfig.Instance.SkinCode = useSkineCode;
                        UserConfig.Instance.SaveUserConfig();
                        MainPage.RestroeSkin();
                        UserMiddle.ShowSettingView();
                        Utlis.ShowAppLinkStatus(Utlis.APPLinkStatus);

                    }
                    vSkins.Close();
                    
                };
                vSkins.Show();
            };
            fSkinsSettingBackground.MouseUpEventHandler += skins;
            btnSkinsIcon.MouseUpEventHandler += skins;
            txtSkins.MouseUpEventHandler += skins;

            var vSkinSettingBackground = new Button
            {
                Height = Application.GetRealHeight(5),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            UserMiddle.SettingView.AddChidren(vSkinSettingBackground);


            //-------------版本--------------------
            var fVersionSettingBackground = new FrameLayout
            {
                Width = Application.GetRealWidth(640),
                Height = Application.GetRealHeight(100),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            UserMiddle.SettingView.AddChidren(fVersionSettingBackground);
            var btnVersionIcon = new Button
            {
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical,
                Width = Application.GetMinRealAverage(75),
                Height = Application.GetMinRealAverage(75),
                UnSelectedImagePath = "Item/VersionIcon.png",
                SelectedImagePath = "Item/VersionIcon.png"
            };
            fVersionSettingBackground.AddChidren(btnVersionIcon);
            // The label text is built once from the localized word, a colon and
            // MainPage.CodeIDString. It does not update if that string changes later.
            var txtVersion = new Button
            {
                X = btnVersionIcon.Right + Application.GetRealWidth(20),
                TextAlignment = TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor1,
                Text = Language.StringByID(R.MyInternationalizationString.Version) + " : " + MainPage.CodeIDString
            };
            fVersionSettingBackground.AddChidren(txtVersion);
            // The badge showing "1" is added only while IsAppStoreVersionNewer is false.
            // CheckVersionInfo sets that flag to false when the server reports a higher version,
            // and to true otherwise. The flag is read only when this page is built, so a check
            // that finishes later shows up only on the next rebuild.
            if (!MainPage.IsAppStoreVersionNewer)
            {
                var imgRemarkBackground = new Button
                {
                    X = Application.GetRealWidth(550),
                    Gravity = Gravity.CenterVertical,
                    Width = Application.GetMinRealAverage(40),
                    Height = Application.GetMinRealAverage(40),
                    Radius = (uint)Application.GetMinRealAverage(20),
                    Text = "1",
                    TextSize = 16,
                    BackgroundColor = 0xFFFE5E01,
                    TextColor = SkinStyle.Current.TextColor1,
                };
                fVersionSettingBackground.AddChidren(imgRemarkBackground);
            }
            // Resetting TipUpdataVersion to MinValue clears the one-day hold in CheckVersionInfo.
            // As a result, a manual tap always shows the optional-update prompt when a newer
            // version exists.
            System.EventHandler<MouseEventArgs> version = (object sender, MouseEventArgs e) =>
            {
                UserConfig.Instance.TipUpdataVersion = DateTime.MinValue;
                CheckVersionInfo();
            };
            fVersionSettingBackground.MouseUpEventHandler += version;
            btnVersionIcon.MouseUpEventHandler += version;
            txtVersion.MouseUpEventHandler += version;

            var vVersionSettingBackground = new Button
            {
                Height = Application.GetRealHeight(5),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            UserMiddle.SettingView.AddChidren(vVersionSettingBackground);

            // A second 5-high strip ends the list right after the version separator.
            var vBottomTestBackground = new Button
            {
                Height = Application.GetRealHeight(5),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            UserMiddle.SettingView.AddChidren(vBottomTestBackground);
        }

        /// <summary>
        /// Returns at once after starting a background thread. The thread downloads the update info
        /// JSON, records the Android update type, compares versions, and, when the server is ahead,
        /// shows an optional or forced prompt on the main thread. Any exception in that work is
        /// only logged. The finally block always saves the user config on the main thread, whatever
        /// the outcome.
        /// </summary>
        static public void CheckVersionInfo()
        {
            #region 线程检测服务器的升级情况
            System.Threading.Thread vRequestServer = new System.Threading.Thread(() =>
            {
                try
                {
                    // The address is read from AppSettings under this key. The second argument is
                    // used when the key has no value.
                    string url = AppSettings.Get("UserSettingView.UpdateInfoUrl", "http://updates.example/AppDownload/apk/app.json");
                    WebClient MyWebClient = new WebClient();
                    // DownloadData blocks this worker thread, not the UI thread. Network failures
                    // throw and land in the catch below.
                    var data = MyWebClient.DownloadData(url);
                    if (data != null)
                    {
                        var jsonData = Encoding.UTF8.GetString(data);
                        // Only the Android update type is copied into UserConfig. It is stored
                        // before the version comparison, so the finally block persists it even if
                        // that comparison throws.
                        UpdateAppInfo appInfo = JsonConvert.DeserializeObject<UpdateAppInfo>(jsonData);
                        UserConfig.Instance.UpdateVersionType = appInfo.UpdateVersionType_Android;
                        Utlis.WriteLine(" sss.CodeIDString : " + appInfo.CodeIDString);
                        Utlis.WriteLine($"UserConfig.Instance.UpdateVersionType {UserConfig.Instance.UpdateVersionType}");
                        // Both version strings are parsed as doubles and compared numerically. For
                        // example, a server value of 2.1 against a local 2.0 gives 2.1 > 2.0, so
                        // the prompt path runs. A string that cannot be parsed throws
                        // FormatException, which is only logged.
                        if (Convert.ToDouble(appInfo.CodeIDString) > Convert.ToDouble(MainPage.CodeIDString))
                        {
                            MainPage.IsAppStoreVersionNewer = false;
                            // The prompt texts default to Chinese. They are swapped for English
                            // whenever Language.CurrentLanguage is anything other than "Chinese".
                            string tip1 = "更新可用";
                            string tip2 = "RENVETO-ON的新版本可用。请立即更新。";
                            string tip3 = "下一次";
                            if (Language.CurrentLanguage != "Chinese")
                            {
                                tip1 = "Update Available";
                                tip2 = "A new version of RENVETO-ON is available.Please update now.";
                                tip3 = "Next time";
                            }
                            // Option and Force each get their own prompt. Any other update type
                            // shows nothing, yet IsAppStoreVersionNewer has already been set to
                            // false, so the badge still appears on the next rebuild.
                            if (UserConfig.Instance.UpdateVersionType == UpdateVersionType.Option)
                            {
                                // An optional prompt is shown at most once per day after a
                                // decline. For example, declined at 10:00, a check at 09:00 the
                                // next day finds 10:00 not earlier than now and skips the prompt;
                                // a check at 10:01 shows it.
                                if (UserConfig.Instance.TipUpdataVersion.AddDays(1) < DateTime.Now)
                                {
                                    Application.RunOnMainThread(() =>
                                    {
                                        // This alert has a "Next time" choice and an Update
                                        // choice. The handler below treats a true result as
                                        // Update.
                                        Alert vAlert = new Alert(tip1, tip2, tip3, Language.StringByID(R.MyInternationalizationString.Update));
                                        vAlert.Show();
                                        vAlert.ResultEventHandler += (Alert arg1, bool arg2) =>
                                        {
                                            if (arg2)
                                            {
                                                // Accepting resets the stamp to MinValue. Declining
                                                // records the current time, which starts the one-day
                                                // hold. Both branches then save the config.
                                                UserConfig.Instance.TipUpdataVersion = DateTime.MinValue;
                                                    // The progress callback receives the percentage as
                                                    // text and shows it in the loading overlay on the
                                                    // main thread. The text must parse with
                                                    // Convert.ToInt32. The overlay is hidden once the
                                                    // value reaches 100 or more.
                                                    Action<string> action = new System.Action<string>((pre) =>
                                                    {
                                                        Application.RunOnMainThread(() =>
                                                        {
                                                            MainPage.Loading.Start(pre + " %");
                                                            if (Convert.ToInt32(pre) >= 100)
                                                            {
                                                                MainPage.Loading.Hide();
                                                            }
                                                        });
                                                    });
                                                (Application.Activity as BaseActivity).SetImagePermission((bool obj) => {
                                                    // The download starts only if the activity's
                                                    // permission callback reports true. Task.Run keeps
                                                    // DownloadFile off the main thread, while progress
                                                    // still reaches the UI through the action above.
                                                    if (obj)
                                                    {
                                                        System.Threading.Tasks.Task.Run(() =>
                                                        {
                                                            SharedMethod.SharedMethod.DownloadFile(action);
                                                        });
                                                    }
                                                });
                                            }
                                            else
                                            {
                                                UserConfig.Instance.TipUpdataVersion = DateTime.Now;
                                            }
                                            UserConfig.Instance.SaveUserConfig();
                                        };
                                    });
                                }
                            }
                            else if (UserConfig.Instance.UpdateVersionType == UpdateVersionType.Force)
                            {
                                // A forced update skips the one-day hold and offers a single
                                // Update button. Its result handler ignores the result value and
                                // always moves on to the permission request and download.
                                Application.RunOnMainThread(() =>
                                {
                                    Alert vAlert = new Alert(tip1,tip2, Language.StringByID(R.MyInternationalizationString.Update));
                                        vAlert.Show();
                                        vAlert.ResultEventHandler += (Alert arg1, bool arg2) =>
                                        {
                                        Action<string> action = new System.Action<string>((pre) =>
                                        {
                                            Application.RunOnMainThread(() =>
                                            {
                                                // Unlike the optional path, the progress text here
                                                // carries a localized "downloading" prefix before
                                                // the percentage.
                                                if (Language.CurrentLanguage == "Chinese")
                                                {
                                                    MainPage.Loading.Start("正在下载最新版本 : " + pre + " %");
                                                }
                                                else
                                                {
                                                    MainPage.Loading.Start("Downloading the latest version : " + pre + " %");
                                                }
                                                if (Convert.ToInt32(pre) >= 100)
                                                {
                                                    MainPage.Loading.Hide();
                                                }
                                            });
                                        });
                                        (Application.Activity as BaseActivity).SetImagePermission((bool obj) => {
                                            if (obj)
                                            {
                                                System.Threading.Tasks.Task.Run(() =>
                                                {
                                                    SharedMethod.SharedMethod.DownloadFile(action);
                                                });
                                            }
                                        });
                                    };
                                });
                            }
                        }
                        else
                        {
                            // When the server version is not higher, the update type is reset to
                            // None and IsAppStoreVersionNewer becomes true. The badge then
                            // disappears on the next page build.
                            UserConfig.Instance.UpdateVersionType = UpdateVersionType.None;
                            MainPage.IsAppStoreVersionNewer = true;
                        }
                    }
                }
                catch (Exception mE)
                {
                    // Only the exception message is written to the log. The user sees no error,
                    // and no prompt appears on this run.
                    Utlis.WriteLine(mE.Message);
                }
                finally {
                    // The config is saved on the main thread after every outcome: success, no
                    // update, or exception. This also persists any UpdateVersionType written
                    // before a failure.
                    Application.RunOnMainThread(()=> {
                        UserConfig.Instance.SaveUserConfig();
                    });
                }
            })
            {
                // As a background thread, it does not keep the process alive if the app shuts down
                // while a request is still pending.
                IsBackground = true
            };
            // Start returns immediately. Callers such as the version row handler carry on without
            // waiting for the request to finish.
            vRequestServer.Start();
            #endregion
        }
    }
}
