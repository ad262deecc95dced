/*
 * Builds and wires the account settings screen: a title bar with a back button, the signed-in
 * account's details, a scrolling list of setting rows and a logout bar pinned to the bottom.
 * Widgets are stacked top to bottom by reading the Bottom of the previous widget, so the order of
 * the steps sets the layout. Tapping most rows adds a new page to UserMiddle.SettingPageView and
 * jumps to it. The other rows open modal dialogs whose handlers act on local variables captured by
 * their closures. Logout goes through LogoutAccount, which clears the saved session and hands
 * disconnection to a background thread. LogIn builds a separate dialog that signs in another
 * account over HTTPS on a worker thread, moves the old files into a region folder, loads the new
 * account's homes and records the account in the given AccountListDB.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Threading;
using Shared.SimpleControl.R;
using static SmartHome.MqttCommon;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Settings page for the current account. The constructor creates nothing, so a caller must
    /// place the instance in a page container and then call ShouwAccountView to fill it.
    /// </summary>
    public class AccountView : FrameLayout
    {
        /// <summary>
        /// Empty on purpose. All widgets come from ShouwAccountView, and each call to it creates a
        /// new set of widgets and adds them to this view.
        /// </summary>
        public AccountView()
        {
        }

        /// <summary>
        /// Builds the whole page in one pass. Each top-level block takes its Y from the Bottom of
        /// the block before it: title bar, info frame, strip, scroll list, logout bar. Moving or
        /// resizing one block therefore shifts every block after it. Rows inside the scroll list
        /// get no Y and rely on the vertical scroll layout to stack them. Each handler is a closure
        /// over the widgets built here.
        /// </summary>
        public void ShouwAccountView()
        {
            // Title bar sits 36 design units from the top and is 90 high. The info frame below
            // starts at 36 + 90 for the same reason.
            FrameLayout frameTitle = new FrameLayout();
            frameTitle.Y = Application.GetRealHeight(36);
            frameTitle.Height = Application.GetRealHeight(90);
            frameTitle.BackgroundColor = SkinStyle.Current.MainColor;
            AddChidren(frameTitle);

            // No height or X is set. Horizontal centring comes from Gravity together with centred
            // text alignment.
            Button btnTitle = new Button();
            btnTitle.Width = Application.GetRealWidth(400);
            btnTitle.TextID = MyInternationalizationString.Account;
            btnTitle.TextColor = SkinStyle.Current.TextColor1;
            btnTitle.Gravity = Gravity.CenterHorizontal;
            btnTitle.TextAlignment = TextAlignment.Center;
            btnTitle.TextSize = 20;
            frameTitle.AddChidren(btnTitle);

            // Logo image on the right of the title bar, spanning design x 486 to 486 + 154 = 640.
            Button btnLog = new Button();
            btnLog.Width = Application.GetRealWidth(154);
            btnLog.Height = Application.GetRealHeight(90);
            btnLog.X = Application.GetRealWidth(486);
            btnLog.UnSelectedImagePath = MainPage.LogoString;
            frameTitle.AddChidren(btnLog);

            // Back arrow at the left edge, with separate images for the normal and pressed states.
            Button btnBack = new Button();
            btnBack.Height = Application.GetRealHeight(90);
            btnBack.Width = Application.GetRealWidth(85);
            btnBack.UnSelectedImagePath = "Item/Back.png";
            btnBack.SelectedImagePath = "Item/BackSelected.png";
            frameTitle.AddChidren(btnBack);

            // 返回
            btnBack.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                // Moves the parent pager back one page. The view must be a direct child of a
                // PageLayout: with any other parent, the 'as' cast gives null and the decrement
                // throws a NullReferenceException.
                var pagerLayout = this.Parent as PageLayout;
                pagerLayout.PageIndex--;
            };

            // Account info block, 175 high, placed directly under the title bar.
            FrameLayout frameInfo = new FrameLayout();
            frameInfo.Y = Application.GetRealHeight(36 + 90);
            frameInfo.Height = Application.GetRealHeight(175);
            frameInfo.BackgroundColor = SkinStyle.Current.ViewColor;
            AddChidren(frameInfo);

            // Width and height both come from GetMinRealAverage(96), so the avatar stays square.
            // It is centred vertically in the info frame.
            Button btnHead = new Button();
            btnHead.X = Application.GetRealWidth(27);
            btnHead.Width = Application.GetMinRealAverage(96);
            btnHead.Height = Application.GetMinRealAverage(96);
            btnHead.Gravity = Gravity.CenterVertical;
            btnHead.Radius = 5;
            btnHead.BorderColor = SkinStyle.Current.Transparent;
            btnHead.BorderWidth = 0;
            btnHead.UnSelectedImagePath = "AccountSettings/User.png";
            frameInfo.AddChidren(btnHead);

            Button btnAccount = new Button();
            // Placed 20 units to the right of the avatar's right edge, so btnHead must have its X
            // and Width set before this line runs.
            btnAccount.X = btnHead.Right + Application.GetRealWidth(20);
            btnAccount.Y = Application.GetRealHeight(40);
            btnAccount.Width = Application.GetRealWidth(400);
            btnAccount.Height = Application.GetRealHeight(50);
            btnAccount.TextAlignment = TextAlignment.Left;
            btnAccount.TextColor = SkinStyle.Current.TextColor1;
            btnAccount.TextID = MyInternationalizationString.Account;
            frameInfo.AddChidren(btnAccount);

            // Copies btnAccount's X, width and height and sits right under it, forming the second
            // line of the info text.
            Button btnText = new Button();
            btnText.X = btnAccount.X;
            btnText.Y = btnAccount.Bottom;
            btnText.Width = btnAccount.Width;
            btnText.Height = btnAccount.Height;
            btnText.TextAlignment = TextAlignment.Left;
            btnText.Text = "";
            btnText.TextColor = SkinStyle.Current.TextColor1;
            frameInfo.AddChidren(btnText);
            // Text starts empty and the account string is appended only when a user is logged in.
            // With no user the line stays blank.
            if (MainPage.LoginUser != null)
            {
                btnText.Text += MainPage.LoginUser.AccountString;
            }

            // Coloured strip, 50 high, with no text or handler. Its Bottom is the anchor for the
            // scroll list.
            Button btnFunction = new Button();
            btnFunction.Y = frameInfo.Bottom;
            btnFunction.BackgroundColor = SkinStyle.Current.MainColor;
            btnFunction.Height = Application.GetRealHeight(50);
            AddChidren(btnFunction);

            var ScrollLayout = new VerticalScrolViewLayout();
            ScrollLayout.Y = btnFunction.Bottom;
            // Height is the real height of (DesignHeight − userMenuItemHeight) minus the strip's
            // bottom. The list therefore ends where the logout bar begins. For example, with a
            // design height of 1136 and a menu height of 100, the list runs from the strip down to
            // GetRealHeight(1036).
            ScrollLayout.Height = (Application.GetRealHeight(Application.DesignHeight - UserMiddle.userMenuItemHeight) - btnFunction.Bottom);
            ScrollLayout.BackgroundColor = SkinStyle.Current.ViewColor;
            AddChidren(ScrollLayout);

            // Every row below follows one pattern: a 100-high frame, a left-aligned title at x 40
            // and an arrow image at x 580. The same handler is attached to all three, so a tap
            // anywhere on the row acts the same.
            var frameGetBack = new FrameLayout();
            frameGetBack.Height = Application.GetRealHeight(100);
            ScrollLayout.AddChidren(frameGetBack);

            Button btnGetBackTitle = new Button();
            btnGetBackTitle.X = Application.GetRealWidth(40);
            btnGetBackTitle.TextID = MyInternationalizationString.Subaccount;
            btnGetBackTitle.TextAlignment = TextAlignment.Left;
            btnGetBackTitle.TextColor = SkinStyle.Current.TextColor1;
            frameGetBack.AddChidren(btnGetBackTitle);

            Button btnGetBackNext = new Button();
            btnGetBackNext.X = Application.GetRealWidth(580);
            btnGetBackNext.Width = Application.GetRealWidth(28);
            btnGetBackNext.Height = Application.GetRealHeight(40);
            btnGetBackNext.Gravity = Gravity.CenterVertical;
            btnGetBackNext.UnSelectedImagePath = "Item/Right.png";
            btnGetBackNext.SelectedImagePath = "Item/RightSelected.png";
            frameGetBack.AddChidren(btnGetBackNext);


            // 进入 副账户管理界面
            EventHandler<MouseEventArgs> GetBackReset = (object sender, MouseEventArgs e) =>
            {
                HomeListSubManage SubaccountListView = new HomeListSubManage();
                UserMiddle.SettingPageView.AddChidren(SubaccountListView);
                SubaccountListView.ShowHomeListView();
                UserMiddle.SettingPageView.PageIndex++;
            };
            // The same delegate instance goes on the frame, the arrow and the title, so all three
            // start the same navigation.
            frameGetBack.MouseUpEventHandler += GetBackReset;
            btnGetBackNext.MouseUpEventHandler += GetBackReset;
            btnGetBackTitle.MouseUpEventHandler += GetBackReset;


            // Five-unit strip in the main colour that separates two rows in the list.
            Button btnLine4 = new Button();
            btnLine4.Height = Application.GetRealHeight(5);
            btnLine4.BackgroundColor = SkinStyle.Current.MainColor;
            ScrollLayout.AddChidren(btnLine4);

            var framePasswrod = new FrameLayout();
            framePasswrod.Height = Application.GetRealHeight(100);
            ScrollLayout.AddChidren(framePasswrod);

            Button btnPasswordTitle = new Button();
            btnPasswordTitle.X = Application.GetRealWidth(40);
            btnPasswordTitle.TextID = MyInternationalizationString.ModifyPasswrod;
            btnPasswordTitle.TextAlignment = TextAlignment.Left;
            btnPasswordTitle.TextColor = SkinStyle.Current.TextColor1;
            framePasswrod.AddChidren(btnPasswordTitle);

            Button btnPasswordNext = new Button();
            btnPasswordNext.X = Application.GetRealWidth(580);
            btnPasswordNext.Width = Application.GetRealWidth(28);
            btnPasswordNext.Height = Application.GetRealHeight(40);
            btnPasswordNext.Gravity = Gravity.CenterVertical;
            btnPasswordNext.UnSelectedImagePath = "Item/Right.png";
            btnPasswordNext.SelectedImagePath = "Item/RightSelected.png";
            framePasswrod.AddChidren(btnPasswordNext);

            // 进入修改密码界面
            EventHandler<MouseEventArgs> PasswrodReset = delegate (object sender, MouseEventArgs e)
            {
                // Adds a new password page on each tap. Setting PageIndex to ChildrenCount − 1
                // shows the page just added, whatever page the pager was on before.
                AccountModifyPassword accountModifyPassword = new AccountModifyPassword();
                UserMiddle.SettingPageView.AddChidren(accountModifyPassword);
                accountModifyPassword.ShowAccountModifyPassword();
                UserMiddle.SettingPageView.PageIndex = UserMiddle.SettingPageView.ChildrenCount - 1;
            };
            framePasswrod.MouseUpEventHandler += PasswrodReset;
            btnPasswordNext.MouseUpEventHandler += PasswrodReset;
            btnPasswordTitle.MouseUpEventHandler += PasswrodReset;

            Button btnLine3 = new Button();
            btnLine3.Height = Application.GetRealHeight(5);
            btnLine3.BackgroundColor = SkinStyle.Current.MainColor;
            ScrollLayout.AddChidren(btnLine3);

            var frameClearData = new FrameLayout();
            frameClearData.Height = Application.GetRealHeight(100);
            ScrollLayout.AddChidren(frameClearData);

            Button btnClearDataTitle = new Button();
            btnClearDataTitle.X = Application.GetRealWidth(40);
            btnClearDataTitle.TextID = MyInternationalizationString.ClearData;
            btnClearDataTitle.TextAlignment = TextAlignment.Left;
            btnClearDataTitle.TextColor = SkinStyle.Current.TextColor1;
            frameClearData.AddChidren(btnClearDataTitle);

            Button btnClearData = new Button();
            btnClearData.X = Application.GetRealWidth(580);
            btnClearData.Width = Application.GetRealWidth(28);
            btnClearData.Height = Application.GetRealHeight(40);
            btnClearData.Gravity = Gravity.CenterVertical;
            btnClearData.UnSelectedImagePath = "Item/Right.png";
            btnClearData.SelectedImagePath = "Item/RightSelected.png";
            frameClearData.AddChidren(btnClearData);

            // 清除数据
            EventHandler<MouseEventArgs> ClearData = delegate (object sender, MouseEventArgs e)
            {
                // Confirmation dialog for wiping local data. The full-size bgMask is the dialog's
                // first child, and a tap on it closes the dialog without changing anything.
                Dialog alertDialog = new Dialog();
                FrameLayout bgMask = new FrameLayout();
                alertDialog.AddChidren(bgMask);

                bgMask.MouseUpEventHandler += delegate (object sender1, MouseEventArgs e1)
                {
                    alertDialog.Close();
                };

                // Centred 500 × 250 box that holds the message and the two buttons.
                FrameLayout bgFrame = new FrameLayout();
                bgFrame.Gravity = Gravity.Center;
                bgFrame.Width = Application.GetRealWidth(500);
                bgFrame.Height = Application.GetRealHeight(250);
                bgFrame.BackgroundColor = SkinStyle.Current.DialogTitle;
                bgFrame.Radius = 5;
                bgFrame.BorderColor = SkinStyle.Current.Transparent;
                bgFrame.BorderWidth = 1;
                bgMask.AddChidren(bgFrame);

                // The message may wrap because IsMoreLines is set. The button strip starts at this
                // label's Bottom.
                TextView labInfo = new TextView();
                labInfo.X = Application.GetRealWidth(20);
                labInfo.Height = Application.GetRealHeight(130);
                labInfo.Width = Application.GetRealWidth(460);
                labInfo.IsMoreLines = true;
                labInfo.TextColor = SkinStyle.Current.TextColor2;
                labInfo.TextID = MyInternationalizationString.ClearAllDate;
                labInfo.TextSize = 16f;
                bgFrame.AddChidren(labInfo);

                FrameLayout frameButton = new FrameLayout();
                frameButton.Y = labInfo.Bottom;
                frameButton.Height = Application.GetRealHeight(123);
                frameButton.BackgroundColor = SkinStyle.Current.MainColor;
                bgFrame.AddChidren(frameButton);


                // In design units, Yes spans x 40 to 240 and No starts 30 after Yes's right edge,
                // so 270 to 470 inside the 500-wide box.
                Button btnOk = new Button();
                btnOk.X = Application.GetRealWidth(40);
                btnOk.Y = Application.GetRealHeight(20);
                btnOk.Height = Application.GetRealHeight(70);
                btnOk.Width = Application.GetRealWidth(200);
                btnOk.BackgroundColor = SkinStyle.Current.ButtonColor;
                btnOk.TextColor = SkinStyle.Current.TextColor1;
                btnOk.TextID = MyInternationalizationString.Yes;
                btnOk.TextAlignment = TextAlignment.Center;
                btnOk.Radius = 5;
                btnOk.BorderColor = SkinStyle.Current.Transparent;
                btnOk.BorderWidth = 1;
                frameButton.AddChidren(btnOk);

                Button btnCancle = new Button();
                btnCancle.X = btnOk.Right + Application.GetRealWidth(30);
                btnCancle.Y = Application.GetRealHeight(20);
                btnCancle.Height = Application.GetRealHeight(70);
                btnCancle.Width = Application.GetRealWidth(200);
                btnCancle.BackgroundColor = SkinStyle.Current.ButtonColor;
                btnCancle.TextColor = SkinStyle.Current.TextColor1;
                btnCancle.TextID = MyInternationalizationString.No;
                btnCancle.TextAlignment = TextAlignment.Center;
                btnCancle.Radius = 5;
                btnCancle.BorderColor = SkinStyle.Current.Transparent;
                btnCancle.BorderWidth = 1;
                frameButton.AddChidren(btnCancle);

                // Closes the dialog first, then resets the local-encryption flag and the curtain
                // counter, and deletes the stored files. The user record and config are saved
                // after the deletions. They are therefore written again after the wipe rather than
                // being lost with it.
                btnOk.MouseUpEventHandler += delegate (object sender1, MouseEventArgs e1)
                {
                    alertDialog.Close();
                    BusSocket.IsLocalEncrypt = false;
                    UserDeviceView.CurtainCount = 0;
                    Shared.IO.FileUtils.DeleteAllFile();

                    // For each home in HomeLists, the region path is computed and that folder's
                    // files are deleted. An empty HomeLists leaves all region folders untouched.
                    foreach (var item in UserConfig.Instance.HomeLists)
                    {
                        string regionPath = Shared.IO.FileUtils.CreateRegionBackup(item.Id.ToString());
                        Shared.IO.FileUtils.DeleteRegionFiles(regionPath);
                    }

                    // Saves the current time as the user's last time only when someone is logged
                    // in. A logged-out wipe just saves the config.
                    if (MainPage.LoginUser != null)
                    {
                        MainPage.LoginUser.LastTime = DateTime.Now;
                        MainPage.LoginUser.SaveUserInfo();
                    }
                    UserConfig.Instance.SaveUserConfig();
                    // Clears the in-memory room list to match the deleted files. The link status
                    // indicator is then set back to WiFi.
                    Room.Lists.Clear();
                    Utlis.ShowAppLinkStatus(AppLinkStatus.WiFi);
                };

                btnCancle.MouseUpEventHandler += delegate (object sender1, MouseEventArgs e1)
                {
                    alertDialog.Close();
                };
                alertDialog.Show();
            };
            frameClearData.MouseUpEventHandler += ClearData;
            btnClearDataTitle.MouseUpEventHandler += ClearData;
            btnClearData.MouseUpEventHandler += ClearData;


            Button btnLine5 = new Button();
            btnLine5.Height = Application.GetRealHeight(5);
            btnLine5.BackgroundColor = SkinStyle.Current.MainColor;
            ScrollLayout.AddChidren(btnLine5);

            var frameLanguageSettings = new FrameLayout();
            frameLanguageSettings.Height = Application.GetRealHeight(100);
            ScrollLayout.AddChidren(frameLanguageSettings);

            Button btnLanguageSettingsTitle = new Button();
            btnLanguageSettingsTitle.X = Application.GetRealWidth(40);
            btnLanguageSettingsTitle.TextID = MyInternationalizationString.LanguageSettings;
            btnLanguageSettingsTitle.TextAlignment = TextAlignment.Left;
            btnLanguageSettingsTitle.TextColor = SkinStyle.Current.TextColor1;
            frameLanguageSettings.AddChidren(btnLanguageSettingsTitle);

            Button btnLanguageSettingsNext = new Button();
            btnLanguageSettingsNext.X = Application.GetRealWidth(580);
            btnLanguageSettingsNext.Width = Application.GetRealWidth(28);
            btnLanguageSettingsNext.Height = Application.GetRealHeight(40);
            btnLanguageSettingsNext.Gravity = Gravity.CenterVertical;
            btnLanguageSettingsNext.UnSelectedImagePath = "Item/Right.png";
            btnLanguageSettingsNext.SelectedImagePath = "Item/RightSelected.png";
            frameLanguageSettings.AddChidren(btnLanguageSettingsNext);

            // 进入语言设置页面
            EventHandler<MouseEventArgs> LanguageSettingsReset = delegate (object sender, MouseEventArgs e)
            {
                // setLanguage is a local copy of the stored language. Row taps change only this
                // copy and the check marks. Nothing is saved until Confirm is tapped.
                Dialog dialogSetLanguage = new Dialog();
                string setLanguage = UserConfig.Instance.SetLanguage;

                FrameLayout frameSetLanguage = new FrameLayout();
                frameSetLanguage.Width = Application.GetRealWidth(500);
                frameSetLanguage.Height = Application.GetRealHeight(520);
                frameSetLanguage.Gravity = Gravity.Center;
                frameSetLanguage.Radius = 5;
                frameSetLanguage.BorderColor = SkinStyle.Current.Transparent;
                frameSetLanguage.BorderWidth = 0;
                frameSetLanguage.BackgroundColor = SkinStyle.Current.DialogColor;
                dialogSetLanguage.AddChidren(frameSetLanguage);

                Button btnTitle = new Button();
                btnTitle.Height = Application.GetRealHeight(90);
                btnTitle.BackgroundColor = SkinStyle.Current.DialogTitle;
                btnTitle.TextID = MyInternationalizationString.LanguageSettings;
                btnTitle.TextColor = SkinStyle.Current.DialogTextColor;
                btnTitle.TextAlignment = TextAlignment.Center;
                frameSetLanguage.AddChidren(btnTitle);

                // Scrolling is turned off. The three 110-high rows fill the 330-high content area
                // exactly (3 × 110).
                VerticalScrolViewLayout frameContent = new VerticalScrolViewLayout();
                frameContent.Y = btnTitle.Bottom;
                frameContent.Height = Application.GetRealHeight(330);
                frameContent.ScrollEnabled = false;
                frameSetLanguage.AddChidren(frameContent);

                // Chinese row: a small round dot, the language name and a check button.
                RowLayout frameChina = new RowLayout();
                frameChina.Height = Application.GetRealHeight(110);
                frameContent.AddChidren(frameChina);

                Button btnLine = new Button();
                btnLine.X = Application.GetMinRealAverage(30);
                btnLine.Width = Application.GetMinRealAverage(10);
                btnLine.Height = Application.GetMinRealAverage(10);
                btnLine.Radius = (uint)Application.GetMinRealAverage(5);
                btnLine.BackgroundColor = SkinStyle.Current.ButtonColor;
                btnLine.BorderColor = SkinStyle.Current.Transparent;
                btnLine.BorderWidth = 0;
                btnLine.Gravity = Gravity.CenterVertical;
                frameChina.AddChidren(btnLine);

                Button btnChina = new Button();
                btnChina.X = btnLine.Right + Application.GetRealWidth(20);
                btnChina.Width = Application.GetRealWidth(350);
                btnChina.TextColor = SkinStyle.Current.TextColor;
                btnChina.TextAlignment = TextAlignment.Left;
                btnChina.TextID = MyInternationalizationString.SimplifiedChinese;
                frameChina.AddChidren(btnChina);

                Button btnCheckChinese = new Button();
                btnCheckChinese.X = btnChina.Right + Application.GetRealWidth(10);
                btnCheckChinese.Y = Application.GetRealHeight(15);
                btnCheckChinese.Width = Application.GetRealWidth(72);
                btnCheckChinese.Height = Application.GetRealHeight(61);
                btnCheckChinese.SelectedImagePath = "Skin/Check.png";
                btnCheckChinese.UnSelectedImagePath = "Item/Transparent.png";
                // Checked only if the stored value is exactly "Chinese". If the stored value
                // matches none of the three strings, no row starts checked.
                btnCheckChinese.IsSelected = setLanguage == "Chinese";
                frameChina.AddChidren(btnCheckChinese);

                // English row, with the same layout and check logic as the Chinese row.
                RowLayout frameEnglish = new RowLayout();
                frameEnglish.Height = Application.GetRealHeight(110);
                frameContent.AddChidren(frameEnglish);

                Button btnLine2 = new Button();
                btnLine2.X = Application.GetMinRealAverage(30);
                btnLine2.Width = Application.GetMinRealAverage(10);
                btnLine2.Height = Application.GetMinRealAverage(10);
                btnLine2.Radius = (uint)Application.GetMinRealAverage(5);
                btnLine2.BackgroundColor = SkinStyle.Current.ButtonColor;
                btnLine2.BorderColor = SkinStyle.Current.Transparent;
                btnLine2.Gravity = Gravity.CenterVertical;
                btnLine2.BorderWidth = 0;
                frameEnglish.AddChidren(btnLine2);

                Button btnEnglish = new Button();
                btnEnglish.X = btnLine2.Right + Application.GetRealWidth(20);
                btnEnglish.Width = Application.GetRealWidth(350);
                btnEnglish.TextColor = SkinStyle.Current.TextColor;
                btnEnglish.TextAlignment = TextAlignment.Left;
                btnEnglish.TextID = MyInternationalizationString.English;
                frameEnglish.AddChidren(btnEnglish);

                Button btnCheckEnglish = new Button();
                btnCheckEnglish.X = btnEnglish.Right + Application.GetRealWidth(10);
                btnCheckEnglish.Y = Application.GetRealHeight(15);
                btnCheckEnglish.Width = Application.GetRealWidth(72);
                btnCheckEnglish.Height = Application.GetRealHeight(61);
                btnCheckEnglish.SelectedImagePath = "Skin/Check.png";
                btnCheckEnglish.UnSelectedImagePath = "Item/Transparent.png";
                btnCheckEnglish.IsSelected = setLanguage == "English";
                frameEnglish.AddChidren(btnCheckEnglish);


                // Czech row, with the same layout and check logic.
                RowLayout frameCZ = new RowLayout();
                frameCZ.Height = Application.GetRealHeight(110);
                frameContent.AddChidren(frameCZ);

                Button btnLine3 = new Button();
                btnLine3.X = Application.GetMinRealAverage(30);
                btnLine3.Width = Application.GetMinRealAverage(10);
                btnLine3.Height = Application.GetMinRealAverage(10);
                btnLine3.Radius = (uint)Application.GetMinRealAverage(5);
                btnLine3.BackgroundColor = SkinStyle.Current.ButtonColor;
                btnLine3.BorderColor = SkinStyle.Current.Transparent;
                btnLine3.Gravity = Gravity.CenterVertical;
                btnLine3.BorderWidth = 0;
                frameCZ.AddChidren(btnLine3);

                Button btnCZ = new Button();
                btnCZ.X = btnLine3.Right + Application.GetRealWidth(20);
                btnCZ.Width = Application.GetRealWidth(350);
                btnCZ.TextColor = SkinStyle.Current.TextColor;
                btnCZ.TextAlignment = TextAlignment.Left;
                btnCZ.TextID = MyInternationalizationString.Czech;
                frameCZ.AddChidren(btnCZ);

                Button btnCheckCzech = new Button();
                btnCheckCzech.X = btnCZ.Right + Application.GetRealWidth(10);
                btnCheckCzech.Y = Application.GetRealHeight(15);
                btnCheckCzech.Width = Application.GetRealWidth(72);
                btnCheckCzech.Height = Application.GetRealHeight(61);
                btnCheckCzech.SelectedImagePath = "Skin/Check.png";
                btnCheckCzech.UnSelectedImagePath = "Item/Transparent.png";
                btnCheckCzech.IsSelected = setLanguage == "Czech";
                frameCZ.AddChidren(btnCheckCzech);

                // Radio behaviour: each handler sets the local choice and selects exactly one
                // check mark, clearing the other two. It is attached to the row, the label and the
                // check button.
                EventHandler<MouseEventArgs> LanguageChinaReset = delegate (object sender2, MouseEventArgs e2)
                {
                    setLanguage = "Chinese";
                    btnCheckChinese.IsSelected = true;
                    btnCheckCzech.IsSelected = false;
                    btnCheckEnglish.IsSelected = false;
                };
                btnChina.MouseUpEventHandler += LanguageChinaReset;
                btnCheckChinese.MouseUpEventHandler += LanguageChinaReset;
                frameChina.MouseUpEventHandler += LanguageChinaReset;

                EventHandler<MouseEventArgs> LanguageEnglishReset = delegate (object sender2, MouseEventArgs e2)
                {
                    setLanguage = "English";
                    btnCheckChinese.IsSelected = false;
                    btnCheckEnglish.IsSelected = true;
                    btnCheckCzech.IsSelected = false;
                };
                btnEnglish.MouseUpEventHandler += LanguageEnglishReset;
                btnCheckEnglish.MouseUpEventHandler += LanguageEnglishReset;
                frameEnglish.MouseUpEventHandler += LanguageEnglishReset;


                EventHandler<MouseEventArgs> LanguageCZReset = delegate (object sender2, MouseEventArgs e2)
                {
                    setLanguage = "Czech";
                    btnCheckChinese.IsSelected = false;
                    btnCheckEnglish.IsSelected = false;
                    btnCheckCzech.IsSelected = true;
                };
                btnCZ.MouseUpEventHandler += LanguageCZReset;
                btnCheckCzech.MouseUpEventHandler += LanguageCZReset;
                frameCZ.MouseUpEventHandler += LanguageCZReset;


                // Button bar placed below the content area, with Cancel on the left and Confirm
                // one unit to the right of Cancel's right edge.
                FrameLayout frameButton = new FrameLayout();
                frameButton.Y = frameContent.Bottom;
                frameButton.Height = Application.GetRealHeight(110);
                frameButton.BackgroundColor = SkinStyle.Current.White20Transparent;
                frameSetLanguage.AddChidren(frameButton);

                Button btnCancel = new Button();
                btnCancel.Width = Application.GetRealWidth(250);
                btnCancel.BackgroundColor = SkinStyle.Current.DialogTitle;
                btnCancel.TextID = MyInternationalizationString.cancel;
                btnCancel.TextAlignment = TextAlignment.Center;
                frameButton.AddChidren(btnCancel);
                // Cancel only closes the dialog. The local choice is thrown away and the config is
                // not touched.
                btnCancel.MouseUpEventHandler += delegate (object sender1, MouseEventArgs e1)
                {
                    dialogSetLanguage.Close();
                };

                Button btnConfirm = new Button();
                btnConfirm.X = btnCancel.Right + 1;
                btnConfirm.Width = Application.GetRealWidth(250);
                btnConfirm.BackgroundColor = SkinStyle.Current.DialogTitle;
                btnConfirm.TextID = MyInternationalizationString.Confrim;
                btnConfirm.TextAlignment = TextAlignment.Center;
                frameButton.AddChidren(btnConfirm);
                btnConfirm.MouseUpEventHandler += delegate (object sender1, MouseEventArgs e1)
                {
                    // Only a real change is applied. The config value, the runtime language and
                    // the saved config are updated in that order. This view is then removed from
                    // its parent and UserMiddle.Init rebuilds the main interface in the new
                    // language. Picking the language already in use just closes the dialog.
                    if (UserConfig.Instance.SetLanguage != setLanguage)
                    {
                        UserConfig.Instance.SetLanguage = setLanguage;
                        Language.CurrentLanguage = setLanguage;
                        UserConfig.Instance.SaveUserConfig();
                        this.RemoveFromParent();
                        UserMiddle.Init();
                    }
                    dialogSetLanguage.Close();
                };
                dialogSetLanguage.Show();
            };
            frameLanguageSettings.MouseUpEventHandler += LanguageSettingsReset;
            btnLanguageSettingsTitle.MouseUpEventHandler += LanguageSettingsReset;
            btnLanguageSettingsNext.MouseUpEventHandler += LanguageSettingsReset;

            Button btnLine6 = new Button();
            btnLine6.Height = Application.GetRealHeight(5);
            btnLine6.BackgroundColor = SkinStyle.Current.MainColor;
            ScrollLayout.AddChidren(btnLine6);

            var frameHideFunctionCatalog = new FrameLayout();
            frameHideFunctionCatalog.Height = Application.GetRealHeight(100);
            ScrollLayout.AddChidren(frameHideFunctionCatalog);

            Button btnFunctionCatalogManage = new Button();
            btnFunctionCatalogManage.X = Application.GetRealWidth(40);
            btnFunctionCatalogManage.TextID = MyInternationalizationString.FunctionCatalogueManagement;
            btnFunctionCatalogManage.TextAlignment = TextAlignment.Left;
            btnFunctionCatalogManage.TextColor = SkinStyle.Current.TextColor1;
            frameHideFunctionCatalog.AddChidren(btnFunctionCatalogManage);

            Button btnFunctionCatalogManageNext = new Button();
            btnFunctionCatalogManageNext.X = Application.GetRealWidth(580);
            btnFunctionCatalogManageNext.Width = Application.GetRealWidth(28);
            btnFunctionCatalogManageNext.Height = Application.GetRealHeight(40);
            btnFunctionCatalogManageNext.Gravity = Gravity.CenterVertical;
            btnFunctionCatalogManageNext.UnSelectedImagePath = "Item/Right.png";
            btnFunctionCatalogManageNext.SelectedImagePath = "Item/RightSelected.png";
            frameHideFunctionCatalog.AddChidren(btnFunctionCatalogManageNext);

            // 功能列表管理
            EventHandler<MouseEventArgs> FunctionCatalogReset = delegate (object sender, MouseEventArgs e)
            {
                // 功能列表管理
                Dialog dialogSetFunctionList = new Dialog();
                // Device-type visibility dialog. The frame variable reuses the name from the
                // language dialog but holds the function list.
                string setLanguage = UserConfig.Instance.SetLanguage;

                FrameLayout frameSetLanguage = new FrameLayout();
                frameSetLanguage.Width = Application.GetRealWidth(500);
                frameSetLanguage.Height = Application.GetRealHeight(720);
                frameSetLanguage.Gravity = Gravity.Center;
                frameSetLanguage.Radius = 5;
                frameSetLanguage.BorderColor = SkinStyle.Current.Transparent;
                frameSetLanguage.BorderWidth = 0;
                frameSetLanguage.BackgroundColor = SkinStyle.Current.DialogColor;
                dialogSetFunctionList.AddChidren(frameSetLanguage);

                Button btnTitle = new Button();
                btnTitle.Height = Application.GetRealHeight(90);
                btnTitle.BackgroundColor = SkinStyle.Current.DialogTitle;
                btnTitle.TextID = MyInternationalizationString.FunctionCatalogueManagement;
                btnTitle.TextColor = SkinStyle.Current.DialogTextColor;
                btnTitle.TextAlignment = TextAlignment.Center;
                frameSetLanguage.AddChidren(btnTitle);

                // Content area is 530 high and can scroll, because its row count depends on
                // DeviceTypes.
                VerticalScrolViewLayout frameContent = new VerticalScrolViewLayout();
                frameContent.Y = btnTitle.Bottom;
                frameContent.Height = Application.GetRealHeight(530);
                frameSetLanguage.AddChidren(frameContent);


                var hide = UserConfig.Instance.HideDeviceTypes.Distinct().ToList();
                var show = UserConfig.Instance.DeviceTypes.Distinct().ToList();
                // One row per entry in DeviceTypes, except VideoIntercom. That entry is never
                // offered here; the login flow adds it to or removes it from HideDeviceTypes based
                // on the account.
                foreach (var functionIndex in UserConfig.Instance.DeviceTypes)
                {
                    if (functionIndex == MyInternationalizationString.VideoIntercom)
                    {
                        continue;
                    }

                    RowLayout frameLine = new RowLayout();
                    frameLine.Height = Application.GetRealHeight(110);
                    frameContent.AddChidren(frameLine);

                    Button btnLine = new Button();
                    btnLine.X = Application.GetMinRealAverage(30);
                    btnLine.Width = Application.GetMinRealAverage(10);
                    btnLine.Height = Application.GetMinRealAverage(10);
                    btnLine.Radius = (uint)Application.GetMinRealAverage(5);
                    btnLine.BackgroundColor = SkinStyle.Current.ButtonColor;
                    btnLine.BorderColor = SkinStyle.Current.Transparent;
                    btnLine.BorderWidth = 0;
                    btnLine.Gravity = Gravity.CenterVertical;
                    frameLine.AddChidren(btnLine);

                    Button btnLog = new Button();
                    btnLog.X = btnLine.Right + Application.GetRealWidth(20);
                    btnLog.Width = Application.GetRealWidth(350);
                    btnLog.TextColor = SkinStyle.Current.TextColor;
                    btnLog.TextAlignment = TextAlignment.Left;
                    // The device-type value is an internationalisation ID, so the label is looked
                    // up in the current language.
                    btnLog.Text = Language.StringByID(functionIndex);
                    frameLine.AddChidren(btnLog);

                    Button btnCheck = new Button();
                    btnCheck.X = btnLog.Right + Application.GetRealWidth(10);
                    btnCheck.Y = Application.GetRealHeight(15);
                    btnCheck.Width = Application.GetRealWidth(72);
                    btnCheck.Height = Application.GetRealHeight(61);
                    btnCheck.SelectedImagePath = "Skin/Check.png";
                    btnCheck.UnSelectedImagePath = "Item/Transparent.png";
                    // Checked means visible: a type starts checked when it is not in
                    // HideDeviceTypes.
                    btnCheck.IsSelected = !UserConfig.Instance.HideDeviceTypes.Contains(functionIndex);
                    frameLine.AddChidren(btnCheck);
                    // Flips the check, then removes the type from HideDeviceTypes when it becomes
                    // checked and adds it when it becomes unchecked. The config is saved on every
                    // tap, so each toggle is stored at once.
                    EventHandler<MouseEventArgs> HideDeviceTypeReset = delegate (object sender2, MouseEventArgs e2)
                    {
                        btnCheck.IsSelected = !btnCheck.IsSelected;
                        if (btnCheck.IsSelected)
                        {
                            UserConfig.Instance.HideDeviceTypes.Remove(functionIndex);
                        }
                        else
                        {
                            UserConfig.Instance.HideDeviceTypes.Add(functionIndex);
                        }
                        UserConfig.Instance.SaveUserConfig();
                    };
                    frameLine.MouseUpEventHandler += HideDeviceTypeReset;
                    btnCheck.MouseUpEventHandler += HideDeviceTypeReset;
                    btnLog.MouseUpEventHandler += HideDeviceTypeReset;
                }

                FrameLayout frameButton = new FrameLayout();
                frameButton.Y = frameContent.Bottom;
                frameButton.Height = Application.GetRealHeight(110);
                frameButton.BackgroundColor = SkinStyle.Current.White20Transparent;
                frameSetLanguage.AddChidren(frameButton);

                // The single Confirm button only closes the dialog, because every toggle has
                // already been saved.
                Button ok = new Button();
                ok.BackgroundColor = SkinStyle.Current.DialogTitle;
                ok.TextID = MyInternationalizationString.Confrim;
                ok.TextAlignment = TextAlignment.Center;
                frameButton.AddChidren(ok);
                ok.MouseUpEventHandler += delegate (object sender1, MouseEventArgs e1)
                {
                    dialogSetFunctionList.Close();
                };

                dialogSetFunctionList.Show();
            };
            frameHideFunctionCatalog.MouseUpEventHandler += FunctionCatalogReset;
            btnFunctionCatalogManage.MouseUpEventHandler += FunctionCatalogReset;
            btnFunctionCatalogManageNext.MouseUpEventHandler += FunctionCatalogReset;

            Button btnLine2 = new Button();
            btnLine2.Height = Application.GetRealHeight(5);
            btnLine2.BackgroundColor = SkinStyle.Current.MainColor;
            ScrollLayout.AddChidren(btnLine2);

            // Server selection and voice device rows appear only when there is a current region,
            // that region is not shared from another account, and a gateway MAC is stored.
            // Otherwise the list goes straight from the function list row to local connection.
            if (UserConfig.Instance.CurrentRegion != null && !UserConfig.Instance.CurrentRegion.IsOthreShare &&
                !string.IsNullOrEmpty(UserConfig.Instance.GatewayMAC))
            {
                var frameGatewayMaintenance = new FrameLayout();
                frameGatewayMaintenance.Height = Application.GetRealHeight(100);
                ScrollLayout.AddChidren(frameGatewayMaintenance);

                Button btnGatewayMaintenance = new Button();
                btnGatewayMaintenance.X = Application.GetRealWidth(40);
                btnGatewayMaintenance.TextID = MyInternationalizationString.SelectServer;
                btnGatewayMaintenance.TextAlignment = TextAlignment.Left;
                btnGatewayMaintenance.TextColor = SkinStyle.Current.TextColor1;
                frameGatewayMaintenance.AddChidren(btnGatewayMaintenance);

                Button btnGatewayMaintenanceNext = new Button();
                btnGatewayMaintenanceNext.X = Application.GetRealWidth(580);
                btnGatewayMaintenanceNext.Width = Application.GetRealWidth(28);
                btnGatewayMaintenanceNext.Height = Application.GetRealHeight(40);
                btnGatewayMaintenanceNext.Gravity = Gravity.CenterVertical;
                btnGatewayMaintenanceNext.UnSelectedImagePath = "Item/Right.png";
                btnGatewayMaintenanceNext.SelectedImagePath = "Item/RightSelected.png";
                frameGatewayMaintenance.AddChidren(btnGatewayMaintenanceNext);

                // 进入本地服务器选择界面
                EventHandler<MouseEventArgs> GatewayMaintenanceReset = delegate (object sender, MouseEventArgs e)
                {
                    // Adds a new server selection page, fills it with ShowView and jumps to it as
                    // the last page of the settings pager.
                    AccountSelectServer localConnectionSettings = new AccountSelectServer();
                    UserMiddle.SettingPageView.AddChidren(localConnectionSettings);
                    localConnectionSettings.ShowView();
                    UserMiddle.SettingPageView.PageIndex = UserMiddle.SettingPageView.ChildrenCount - 1;
                };

                frameGatewayMaintenance.MouseUpEventHandler += GatewayMaintenanceReset;
                btnGatewayMaintenance.MouseUpEventHandler += GatewayMaintenanceReset;
                btnGatewayMaintenanceNext.MouseUpEventHandler += GatewayMaintenanceReset;

                Button btnLine9 = new Button();
                btnLine9.Height = Application.GetRealHeight(5);
                btnLine9.BackgroundColor = SkinStyle.Current.MainColor;
                ScrollLayout.AddChidren(btnLine9);

                var frameVoiceDevice = new FrameLayout();
                frameVoiceDevice.Height = Application.GetRealHeight(100);
                ScrollLayout.AddChidren(frameVoiceDevice);

                Button btnVoiceDevice = new Button();
                btnVoiceDevice.X = Application.GetRealWidth(40);
                btnVoiceDevice.TextID = MyInternationalizationString.VoiceDevice;
                btnVoiceDevice.TextAlignment = TextAlignment.Left;
                btnVoiceDevice.TextColor = SkinStyle.Current.TextColor1;
                frameVoiceDevice.AddChidren(btnVoiceDevice);

                Button btnVoiceDeviceNext = new Button();
                btnVoiceDeviceNext.X = Application.GetRealWidth(580);
                btnVoiceDeviceNext.Width = Application.GetRealWidth(28);
                btnVoiceDeviceNext.Height = Application.GetRealHeight(40);
                btnVoiceDeviceNext.Gravity = Gravity.CenterVertical;
                btnVoiceDeviceNext.UnSelectedImagePath = "Item/Right.png";
                btnVoiceDeviceNext.SelectedImagePath = "Item/RightSelected.png";
                frameVoiceDevice.AddChidren(btnVoiceDeviceNext);

                // 进入语音设备(Alexa)的设备和场景列表
                EventHandler<MouseEventArgs> VoiceDeviceReset = delegate (object sender, MouseEventArgs e)
                {
                    // Adds the voice device list page, fills it and makes it the visible last
                    // page.
                    AlexaDeviceListPage alexaDeviceListPage = new AlexaDeviceListPage();
                    UserMiddle.SettingPageView.AddChidren(alexaDeviceListPage);
                    alexaDeviceListPage.ShowPage();
                    UserMiddle.SettingPageView.PageIndex = UserMiddle.SettingPageView.ChildrenCount - 1;
                };

                frameVoiceDevice.MouseUpEventHandler += VoiceDeviceReset;
                btnVoiceDevice.MouseUpEventHandler += VoiceDeviceReset;
                btnVoiceDeviceNext.MouseUpEventHandler += VoiceDeviceReset;

                Button btnLine10 = new Button();
                btnLine10.Height = Application.GetRealHeight(5);
                btnLine10.BackgroundColor = SkinStyle.Current.MainColor;
                ScrollLayout.AddChidren(btnLine10);
            }

            var frameLocalConnection = new FrameLayout();
            frameLocalConnection.Height = Application.GetRealHeight(100);
            ScrollLayout.AddChidren(frameLocalConnection);

            Button btnLocalConnection = new Button();
            btnLocalConnection.X = Application.GetRealWidth(40);
            btnLocalConnection.TextID = MyInternationalizationString.LocalConnectionSettings;
            btnLocalConnection.TextAlignment = TextAlignment.Left;
            btnLocalConnection.TextColor = SkinStyle.Current.TextColor1;
            frameLocalConnection.AddChidren(btnLocalConnection);

            Button btnLocalConnectionNext = new Button();
            btnLocalConnectionNext.X = Application.GetRealWidth(580);
            btnLocalConnectionNext.Width = Application.GetRealWidth(28);
            btnLocalConnectionNext.Height = Application.GetRealHeight(40);
            btnLocalConnectionNext.Gravity = Gravity.CenterVertical;
            btnLocalConnectionNext.UnSelectedImagePath = "Item/Right.png";
            btnLocalConnectionNext.SelectedImagePath = "Item/RightSelected.png";
            frameLocalConnection.AddChidren(btnLocalConnectionNext);

            // Opens the local connection settings (encryption of the bus traffic and its key).
            EventHandler<MouseEventArgs> LocalConnectionReset = delegate (object sender, MouseEventArgs e)
            {
                // Like the other navigation rows, a new page instance is created on every tap and
                // appended to the settings pager.
                LocalConnectionSettingsPage localConnectionSettingsPage = new LocalConnectionSettingsPage();
                UserMiddle.SettingPageView.AddChidren(localConnectionSettingsPage);
                localConnectionSettingsPage.ShowPage();
                UserMiddle.SettingPageView.PageIndex = UserMiddle.SettingPageView.ChildrenCount - 1;
            };
            frameLocalConnection.MouseUpEventHandler += LocalConnectionReset;
            btnLocalConnection.MouseUpEventHandler += LocalConnectionReset;
            btnLocalConnectionNext.MouseUpEventHandler += LocalConnectionReset;

            Button btnLine11 = new Button();
            btnLine11.Height = Application.GetRealHeight(5);
            btnLine11.BackgroundColor = SkinStyle.Current.MainColor;
            ScrollLayout.AddChidren(btnLine11);

            // Logout bar starts where the scroll list ends and is userMenuItemHeight + 3 high,
            // taking the space the list height left free.
            FrameLayout btnLogoutFrame = new FrameLayout();
            btnLogoutFrame.Y = ScrollLayout.Bottom;
            btnLogoutFrame.Height = Application.GetRealHeight(UserMiddle.userMenuItemHeight + 3);
            btnLogoutFrame.BackgroundColor = SkinStyle.Current.MainColor;
            AddChidren(btnLogoutFrame);

            var btnLogout = new Button();
            btnLogout.Height = Application.GetRealHeight(90);
            btnLogout.TextColor = SkinStyle.Current.TextColor1;
            btnLogout.BackgroundColor = SkinStyle.Current.MainColor;
            btnLogout.TextID = MyInternationalizationString.LogoutAccount;
            btnLogout.TextAlignment = TextAlignment.Center;
            btnLogoutFrame.AddChidren(btnLogout);
            // With no logged-in user, the tap opens the login screen with empty fields and stops.
            // Otherwise a confirmation alert is shown, and LogoutAccount runs only when its result
            // is true.
            btnLogout.MouseUpEventHandler += delegate (object sender1, MouseEventArgs e1)
            {
                ///切换账户首页重新初始化
                btnLogout.IsSelected = false;
                if (MainPage.LoginUser == null)
                {
                    new AccountLogin("", "").Show();
                    return;
                }

                // The title is empty. The message and both button labels are looked up in the
                // current language.
                Alert alert = new Alert("", Language.StringByID(MyInternationalizationString.LogoutAccountTip), Language.StringByID(MyInternationalizationString.No), Language.StringByID(MyInternationalizationString.Yes));
                alert.Show();
                alert.ResultEventHandler += (sender, isok) =>
                {
                    if (isok)
                        LogoutAccount();
                };
            };
        }

        /// <summary>
        /// Ends the current session. It expects MainPage.LoginUser to be set; the logout handler
        /// only calls it after checking for null. LastTime is set to DateTime.MinValue and saved,
        /// the room list is cleared and a login screen opens with the account pre-filled and an
        /// empty password. This view then detaches itself and the shared current-page reference is
        /// cleared.
        /// </summary>
        void LogoutAccount()
        {
            MainPage.LoginUser.LastTime = DateTime.MinValue;
            MainPage.LoginUser.SaveUserInfo();
            Room.Lists.Clear();
            AccountLogin accountLogin = new AccountLogin(MainPage.LoginUser.AccountString, "");
            accountLogin.Show();

            MainPage.LoginUser.LastTime = DateTime.MinValue;
            this.RemoveFromParent();
            SharedMethod.SharedMethod.CurPageLayout = null;

            // Disconnection runs off the main thread. The lambda is async and is passed where a
            // void delegate is expected. The thread's own body therefore ends at the first await,
            // and the rest continues wherever the awaited task completes.
            Thread thread = new Thread(async () =>
            {
                try
                {
                    if (CommonPage.IsRemote)
                    {
                        // The remote flag is cleared before the awaited disconnect, so other code
                        // sees remote mode as off while the disconnect is still in progress.
                        CommonPage.IsRemote = false;
                        await SmartHome.MqttCommon.DisConnectRemote("LogoutAccount");
                    }

                    // Signs out of the update service and sets the link indicator back to WiFi
                    // after any remote link is dropped.
                    ForceUpdateUtlis.Current.SignOut();
                    Utlis.ShowAppLinkStatus(AppLinkStatus.WiFi);
                }
                catch (Exception ex)
                {

                }
            });
            // As a background thread it does not keep the process alive.
            thread.IsBackground = true;
            thread.Start();

            // Video logout runs immediately on the calling thread, only for users that have a
            // video registration ID. It does not wait for the background thread.
            if (!string.IsNullOrEmpty(MainPage.LoginUser.AllVisionRegisterDevUserNameGuid))
                com.calrabex.global.Video.Logout();
        }

        /// <summary>
        /// Appends a blank frame to the settings pager and makes it the visible last page.
        /// </summary>
        private void SubaccountListView()
        {
            FrameLayout frameSubaccountListView = new FrameLayout();
            UserMiddle.SettingPageView.AddChidren(frameSubaccountListView);
            UserMiddle.SettingPageView.PageIndex = UserMiddle.SettingPageView.ChildrenCount - 1;
        }

        /// <summary>
        /// Dialog for signing in an additional account. accountListDB holds the accounts already
        /// saved on the device. account pre-fills the account field and is later overwritten with
        /// the trimmed, lowercased entry.
        /// </summary>
        void LogIn(AccountListDB accountListDB, string account = "")
        {
            // Centred 550 × 480 box holding the title, both input fields and the two buttons.
            Dialog dgLogin = new Dialog();
            FrameLayout bgFrame = new FrameLayout();
            bgFrame.Gravity = Gravity.Center;
            bgFrame.Width = Application.GetRealWidth(550);
            bgFrame.Height = Application.GetRealHeight(480);
            bgFrame.BackgroundColor = SkinStyle.Current.ViewColor;
            bgFrame.BorderColor = SkinStyle.Current.Transparent;
            bgFrame.BorderWidth = 1;
            bgFrame.Radius = 5;
            dgLogin.AddChidren(bgFrame);

            Button btnLoginTitle = new Button();
            btnLoginTitle.Height = Application.GetRealHeight(80);
            btnLoginTitle.BackgroundColor = SkinStyle.Current.ButtonColor;
            btnLoginTitle.TextAlignment = TextAlignment.Center;
            btnLoginTitle.TextID = MyInternationalizationString.AccoutLogin;
            btnLoginTitle.TextColor = SkinStyle.Current.TextColor1;
            bgFrame.AddChidren(btnLoginTitle);

            // Account field sits 30 units below the title, on an image background, with the text
            // box starting at x 100.
            FrameLayout frameAccount = new FrameLayout();
            frameAccount.Width = Application.GetRealWidth(510);
            frameAccount.Height = Application.GetRealHeight(80);
            frameAccount.X = Application.GetRealWidth(20);
            frameAccount.Y = btnLoginTitle.Bottom + Application.GetRealHeight(30);
            frameAccount.BackgroundImagePath = "Register/Register_Email_Address.png";
            frameAccount.Radius = (uint)Application.GetRealHeight(0);
            bgFrame.AddChidren(frameAccount);

            EditText etAccount = new EditText();
            etAccount.Width = Application.GetRealWidth(400);
            etAccount.X = Application.GetRealWidth(100);
            etAccount.PlaceholderText = Language.StringByID(MyInternationalizationString.Account);

            etAccount.PlaceholderTextColor = SkinStyle.Current.PlaceholderTextColor;

            etAccount.TextAlignment = TextAlignment.Left;
            etAccount.Radius = (uint)Application.GetRealHeight(0);
            etAccount.TextColor = SkinStyle.Current.TextColor1;
            // Pre-filled from the account parameter. The empty-string default leaves only the
            // placeholder visible.
            etAccount.Text = account;
            frameAccount.AddChidren(etAccount);

            FrameLayout framePassword = new FrameLayout();
            framePassword.Width = Application.GetRealWidth(510);
            framePassword.Height = Application.GetRealHeight(80);
            framePassword.X = Application.GetRealWidth(20);
            framePassword.Y = frameAccount.Bottom + Application.GetRealHeight(50);
            framePassword.BackgroundImagePath = "Register/Register_Password_kuang.png";
            bgFrame.AddChidren(framePassword);

            // Password box is narrower (327) than the account box, leaving room for the show/hide
            // toggle at its right edge.
            EditText etPasswrod = new EditText();
            etPasswrod.Width = Application.GetRealWidth(327);
            etPasswrod.X = Application.GetRealWidth(100);
            etPasswrod.PlaceholderText = Language.StringByID(MyInternationalizationString.PleaseEnterPassword);
            etPasswrod.PlaceholderTextColor = SkinStyle.Current.PlaceholderTextColor;
            etPasswrod.TextAlignment = TextAlignment.Left;
            etPasswrod.SecureTextEntry = true;
            etPasswrod.TextColor = SkinStyle.Current.TextColor1;
            framePassword.AddChidren(etPasswrod);

            Button btnShowPassword = new Button();
            btnShowPassword.X = etPasswrod.Right;
            btnShowPassword.Y = etPasswrod.Y + Application.GetRealHeight(12);
            btnShowPassword.Width = Application.GetRealWidth(73);
            btnShowPassword.Height = Application.GetRealHeight(60);
            btnShowPassword.SelectedImagePath = "SyterioAdd/ShowPW.png";
            btnShowPassword.UnSelectedImagePath = "SyterioAdd/HidePW.png";
            btnShowPassword.BorderColor = SkinStyle.Current.Transparent;
            btnShowPassword.BorderWidth = 2;
            btnShowPassword.Radius = 1;
            framePassword.AddChidren(btnShowPassword);
            // Toggle: selected means the password is shown, so SecureTextEntry is always set to
            // the opposite of the selection.
            btnShowPassword.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
            {
                btnShowPassword.IsSelected = !btnShowPassword.IsSelected;
                etPasswrod.SecureTextEntry = !btnShowPassword.IsSelected;
            };
            // Enter in the account field hides the keyboard and moves focus to the password. Enter
            // in the password field only hides the keyboard and does not submit.
            etAccount.EditorEnterAction += (obj) =>
            {
                Application.HideSoftInput();
                etPasswrod.Foucs = true;
            };
            etPasswrod.EditorEnterAction += (obj) =>
            {
                Application.HideSoftInput();
            };

            // Cancel and Login share a row 70 units below the password frame. Login starts one
            // unit to the right of Cancel and uses Cancel's Y.
            Button btnCancel = new Button();
            btnCancel.Width = Application.GetRealWidth(274);
            btnCancel.Height = Application.GetRealHeight(89);
            btnCancel.Y = framePassword.Bottom + Application.GetRealHeight(70);
            btnCancel.BackgroundColor = SkinStyle.Current.ButtonColor;
            btnCancel.SelectedBackgroundColor = SkinStyle.Current.SelectedColor;
            btnCancel.TextID = MyInternationalizationString.cancel;
            btnCancel.TextSize = 15;
            btnCancel.TextColor = SkinStyle.Current.TextColor1;
            bgFrame.AddChidren(btnCancel);
            btnCancel.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                dgLogin.Close();
            };

            Button btnLogin = new Button();
            btnLogin.Width = Application.GetRealWidth(274);
            btnLogin.Height = Application.GetRealHeight(89);
            btnLogin.X = btnCancel.Right + 1;
            btnLogin.Y = btnCancel.Y;
            btnLogin.BackgroundColor = SkinStyle.Current.ButtonColor;
            btnLogin.SelectedBackgroundColor = SkinStyle.Current.SelectedColor;
            btnLogin.TextID = MyInternationalizationString.Login;
            btnLogin.TextSize = 15;
            btnLogin.TextColor = SkinStyle.Current.TextColor1;
            bgFrame.AddChidren(btnLogin);
            // MouseDown gives the pressed look. The MouseUp handler clears it before doing any
            // work.
            btnLogin.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
            {
                btnLogin.IsSelected = true;
            };
            btnLogin.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
            {
                btnLogin.IsSelected = false;
                account = etAccount.Text.Trim().ToLower();
                string password = Utlis.MD5Encrypt(etPasswrod.Text.Trim());

                //先判断本地是否已经添加过账户，如果有，则提示不允许重复添加
                if (accountListDB.AccountInfo.ContainsKey(account))
                {
                    new Tip
                    {
                        Text = Language.StringByID(MyInternationalizationString.AccountHasBeenSaved_NoNeedToAddAgain),
                        Direction = AMPopTipDirection.Up,
                        CloseTime = 3
                    }.Show(etAccount);
                    return;
                }
                // Cached per tap: the ?? assignment builds each delegate on first use and reuses
                // it afterwards. Each new tap starts with fresh nulls.
                Action actionShowError = null;
                Action actionUpdate = null;
                // All network and file work runs on this worker thread, and every UI change goes
                // through RunOnMainThread. The finally block always hides the loading indicator
                // and closes the dialog, on the early return for no network, on success and on
                // failure.
                Thread thread = new Thread(delegate ()
                {
                    try
                    {
                        //开启线程发送请求
                        Application.RunOnMainThread(() =>
                        {
                            // Loading text is chosen by comparing the current language with
                            // "Chinese"; any other language gets the English text.
                            if (Language.CurrentLanguage == "Chinese")
                            {
                                MainPage.Loading.Start("登录中...");
                            }
                            else
                            {
                                MainPage.Loading.Start("Login...");
                            }
                        });

                        // No network, either from the stored status 0 or from a failed live check,
                        // queues an error tip and returns. The finally block still closes the
                        // dialog.
                        if (UserConfig.Instance.internetStatus == 0 || !MainPage.checeInternet())
                        {
                            Application.RunOnMainThread(actionShowError ?? (actionShowError =
                             () =>
                             {
                                 new Tip
                                 {
                                     Text = Language.StringByID(MyInternationalizationString.NetworkAbnormal),
                                     Direction = AMPopTipDirection.Up,
                                     CloseTime = 3
                                 }.Show(btnLogin);
                             }));
                            return;
                        }
                        // A Connection request must succeed before credentials are sent. If either
                        // request returns a code other than SUCCESS, the flow drops to the finally
                        // block with no further message.
                        ResponsePack rp = MainPage.RequestHttps("Connection", "", true);
                        if (rp.StateCode == "SUCCESS")
                        {
                            // Login payload: the normalised account, the hashed password and the
                            // app's company type, serialised to JSON.
                            LoginObj loginObj = new LoginObj();
                            loginObj.Account = account;
                            loginObj.Password = password;
                            loginObj.Company = MainPage.SoftSmsType;
                            string json = Newtonsoft.Json.JsonConvert.SerializeObject(loginObj);
                            rp = MainPage.RequestHttps("Login", json);
                            if (rp.StateCode == "SUCCESS")
                            {
                                // Tears down the previous session before switching: drops any
                                // remote link, signs out of the update service and resets the link
                                // indicator. MainPage.LoginUser still holds the previous user
                                // here, because it is replaced only after the file move below.
                                if (CommonPage.IsRemote)
                                {
                                    // Called without qualification through the static import of
                                    // MqttCommon.
                                    DisConnectRemote("");
                                }

                                ForceUpdateUtlis.Current.SignOut();
                                Utlis.ShowAppLinkStatus(AppLinkStatus.WiFi);
                                // Video logout uses the previous user's registration ID, checked
                                // before the new user object is built.
                                if (!string.IsNullOrEmpty(MainPage.LoginUser.AllVisionRegisterDevUserNameGuid))
                                    com.calrabex.global.Video.Logout();

                                Application.RunOnMainThread(() =>
                                {
                                    // Loading text is cleared; the migration below then writes
                                    // percentages into it.
                                    MainPage.Loading.Start("");
                                });

                                //迁移数据
                                try
                                {
                                    // Moves the previous account's files into the folder of the
                                    // current region, which is still the old account's region at
                                    // this point, after clearing that folder. Files with the two
                                    // listed names are skipped and stay in the root.
                                    var backuplist = Shared.IO.FileUtils.ReadFiles(true);
                                    int index = 0;
                                    string regionPath = Shared.IO.FileUtils.CreateRegionBackup(UserConfig.Instance.CurrentRegion.Id.ToString());
                                    Shared.IO.FileUtils.DeleteRegionFiles(regionPath);
                                    foreach (var item in backuplist)
                                    {
                                        if (item == "linphonerc" || item == "AccountListDB")
                                        {
                                            continue;
                                        }
                                        System.IO.FileInfo fi = new System.IO.FileInfo(Shared.IO.FileUtils.RootPath + item);
                                        if (fi != null)
                                        {
                                            if (fi.Exists)
                                            {
                                                // The region path and the file name are joined by
                                                // plain string concatenation, so regionPath must end
                                                // with a directory separator for the file to land
                                                // inside the folder.
                                                fi.MoveTo(regionPath + item);
                                                Utlis.WriteLine("move file : " + item);
                                            }
                                            // Counts files that did not exist as well, but skipped
                                            // names are not counted. With 20 entries and 2
                                            // skipped, the bar stops at 18 / 20 × 50 = 45%.
                                            index++;
                                            Application.RunOnMainThread(() =>
                                            {
                                                // The 1.0 forces floating-point division; integer
                                                // division would show 0% until the last file. For 10
                                                // of 20 files this gives 10 × 1.0 / 20 × 50 = 25%.
                                                // The closure captures index itself, so the number
                                                // shown is computed when the main thread runs the
                                                // callback and may already reflect later files.
                                                int number = (int)(index * 1.0 / backuplist.Count * 50.0);
                                                MainPage.Loading.Text = number.ToString() + "%";
                                            });
                                        }
                                    }

                                    // After moving, any remote link is dropped again and the root
                                    // files are deleted. If an exception is thrown during
                                    // migration, it is logged and the login continues.
                                    DisConnectRemote("");
                                    Shared.IO.FileUtils.DeleteAllFile();
                                }
                                catch (Exception ex)
                                {
                                    Utlis.WriteLine(ex.Message);
                                }
                                // The new session object is built from the login response, the
                                // normalised account and the hashed password, with LastTime set to
                                // now.
                                UserLoginRes loginRes = Newtonsoft.Json.JsonConvert.DeserializeObject<UserLoginRes>(rp.ResponseData.ToString());
                                MainPage.LoginUser = new UserInfo
                                {
                                    ID = loginRes.UserId,
                                    MasterID = loginRes.MainUserId,
                                    AccountType = loginRes.UserType,
                                    AccountString = account,
                                    Password = password,
                                    LastTime = DateTime.Now,
                                    AllVisionRegisterDevUserNameGuid = loginRes.AllVisionRegisterDevUserNameGuid,
                                };

                                // Registers this device's push token and name under the new
                                // account.
                                AddRegIDObj addRegIDObj = new AddRegIDObj();
                                addRegIDObj.RegID = UserConfig.Instance.tokenID;
                                addRegIDObj.Alias = UserConfig.Instance.phoneName;
                                addRegIDObj.Account = account;
                                addRegIDObj.UserMode = MainPage.PushUserMode;
                                string jsonstr = Newtonsoft.Json.JsonConvert.SerializeObject(addRegIDObj);
                                rp = MainPage.RequestHttps("AddRegID", jsonstr, true, false);
                                // An account with a video registration ID gets the video module
                                // started from the main thread, but only if ReadWriteContact
                                // reports true. VideoIntercom is then removed from the hidden
                                // types so it shows; accounts without the ID get it added to the
                                // hidden types.
                                if (!string.IsNullOrEmpty(MainPage.LoginUser.AllVisionRegisterDevUserNameGuid))
                                {
                                    Application.RunOnMainThread(() =>
                                    {
                                        (Application.Activity as BaseActivity).ReadWriteContact(b =>
                                        {
                                            if (b)
                                                com.calrabex.global.Video.Init(MainPage.LoginUser.LoginTokenString, MainPage.LoginUser.AllVisionRegisterDevUserNameGuid);
                                        });
                                    });
                                    var hide = UserConfig.Instance.HideDeviceTypes.Distinct().ToList();
                                    var show = UserConfig.Instance.DeviceTypes.Distinct().ToList();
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

                                // Fetches the new account's homes with the token from the login
                                // session.
                                GetHomePagerObj getHomePagerObj = new GetHomePagerObj();
                                getHomePagerObj.ReqDto.LoginAccessToken = MainPage.LoginUser.LoginTokenString;
                                string requestString = Newtonsoft.Json.JsonConvert.SerializeObject(getHomePagerObj);
                                ResponsePackNew rp2 = MainPage.RequestHttpsNew(API.GetHomePager, requestString);

                                // The state code is uppercased before comparing, so "success" in
                                // any letter case passes.
                                if (rp2.StateCode.ToUpper() == "SUCCESS")
                                {
                                    UserConfig.Instance.HomeLists = Newtonsoft.Json.JsonConvert.DeserializeObject<ResidenceRes>(rp2.ResponseData.ToString()).PageData;
                                    // The first home becomes current by default. The loop then
                                    // picks the first home that already has region data on disk,
                                    // restores its files, reloads the config and makes it current.
                                    // With no homes, CurrentRegion keeps its previous value.
                                    if (UserConfig.Instance.HomeLists.Count > 0)
                                    {
                                        UserConfig.Instance.CurrentRegion = UserConfig.Instance.HomeLists[0];
                                        foreach (var home in UserConfig.Instance.HomeLists)
                                        {
                                            bool isExistRegion = Shared.IO.FileUtils.ExistRegion(home.Id.ToString());
                                            Utlis.WriteLine("IO.FileUtils.ExistRegion (home.RegionID.ToString()); " + isExistRegion);
                                            if (isExistRegion)
                                            {
                                                Shared.IO.FileUtils.RestoreRegionFiles(Shared.IO.FileUtils.CreateRegionBackup(home.Id.ToString()));
                                                UserConfig.Instance.RefreshUserConfig();
                                                UserConfig.Instance.CurrentRegion = home;
                                                break;
                                            }
                                        }
                                    }
                                    // Adds the account to the device's saved list and stores its
                                    // hashed password, session and home list under the lowercased
                                    // key. TryAdd leaves an existing entry unchanged. The account
                                    // DB, config and user info are then saved and the rooms
                                    // rebuilt from the restored files.
                                    MainPage.LoginUser.LastTime = DateTime.Now;
                                    accountListDB.account.Add(account);
                                    accountListDB.AccountInfo.TryAdd(account.ToLower(), new AccountInfo { Password = password, UserInfo = MainPage.LoginUser, RegionList = UserConfig.Instance.HomeLists });
                                    accountListDB.SaveAccountListDB();
                                    UserConfig.Instance.SaveUserConfig();
                                    MainPage.LoginUser.SaveUserInfo();
                                    Room.InitAllRoom();
                                    // Back on the main thread: show a success alert, rebuild the
                                    // main interface and check the remote link using the stored
                                    // network status.
                                    Application.RunOnMainThread(() =>
                                    {
                                        new Alert(
                                            Language.StringByID(MyInternationalizationString.Tip),
                                            Language.StringByID(MyInternationalizationString.SwitchRegionSuccessfully),
                                            Language.StringByID(MyInternationalizationString.Close))
                                            .Show();
                                        UserMiddle.Init();

                                        EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus);
                                    });
                                    // Returns after success; the finally block still hides the
                                    // loading indicator and closes the dialog.
                                    return;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the request or setup steps reports a server failure and
                        // logs the message.
                        MainPage.FailureToServer();
                        Utlis.WriteLine(ex.Message);
                    }
                    finally
                    {
                        // Runs on every path out of the worker, so the dialog never stays open
                        // behind a finished attempt.
                        Application.RunOnMainThread(
                            actionUpdate ?? (actionUpdate =
                            () =>
                            {
                                MainPage.Loading.Hide();
                                dgLogin.Close();
                            }));
                    }

                });
                // Background thread, so it does not keep the process alive if the app exits
                // mid-login.
                thread.IsBackground = true;
                thread.Start();
            };
            // The dialog is shown only after every widget and handler is attached.
            dgLogin.Show();
        }
    }
}
