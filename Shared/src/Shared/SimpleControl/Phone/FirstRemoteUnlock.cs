/*
 * Shows a one-time prompt offering to set a door lock's remote unlock password now or later. The
 * constructor only stores the lock and paints the background, so ShowDoorLockRoom must be called
 * to build the title bar and content. Both choices pass the same DoorLock object to the next page.
 * That page is added to UserMiddle.DevicePageView, built with its show call, and selected as the
 * last page. Set Now opens RemoteUnlockPasswordSet at once, while Set Later first asks for
 * confirmation in an alert and then opens RemotelyUnlock; back only detaches this prompt.
 */
using Shared.IO;
using Shared.SimpleControl.R;

/**
 * 和手机相关。
*/
namespace Shared.SimpleControl.Phone
{
    /// <summary>
    ///首次门锁远程解锁
    /// </summary>
    public class FirstRemoteUnlock : FrameLayout
    {
        /// <summary>
        /// The lock this prompt is about. It is handed unchanged to whichever page opens next, so
        /// both follow-up pages work on this same object.
        /// </summary>
        private DoorLock doorLock;

        /// <summary>
        ///门锁实体类
        /// </summary>
        public FirstRemoteUnlock(DoorLock doorLock)
        {
            this.doorLock = doorLock;
            // Only the background is set here; every control is added later by ShowDoorLockRoom,
            // so a constructed page that is never shown stays empty.
            this.BackgroundColor = SkinStyle.Current.MainColor;
        }
        /// <summary>
        ///显示门锁远程解锁界面
        /// </summary>
        public void ShowDoorLockRoom()
        {
            // The title bar starts 36 design units down and is 90 tall, so it ends at 126. The
            // content frame below sizes itself as DesignHeight - 126 to fill the rest, so changing
            // either value means changing that expression too.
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
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1
            };
            topFrameLayout.AddChidren(btnTitle);

            // The logo spans design X 486 to 640 (486 + 154) at the right end of the title bar.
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
            // Back only detaches this page; no other page is added or selected here.
            btnBack.MouseUpEventHandler += (sender, e) => { this.RemoveFromParent(); };

            // Y follows the title bar's Bottom, so the content starts directly under it.
            FrameLayout frameRoot = new FrameLayout
            {
                Y = topFrameLayout.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            this.AddChidren(frameRoot);

            Button btnTipDirections = new Button
            {
                Height = Application.GetRealHeight(80),
                Y = Application.GetRealHeight(50),
                TextID = MyInternationalizationString.WelcomeToUseRemoteUnLock,
                TextAlignment = TextAlignment.Center,
                TextSize = 20,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameRoot.AddChidren(btnTipDirections);

            Button buttonDescription = new Button
            {
                Height = Application.GetRealHeight(70),
                Y = btnTipDirections.Bottom,
                TextID = MyInternationalizationString.FirstUnLockRemind,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 15
            };
            frameRoot.AddChidren(buttonDescription);

            // Row holding the two choice buttons at design Y 280. The buttons use X 50 and 360 and
            // are each 240 wide, so they span 50–290 and 360–600 with a 70-unit gap.
            FrameLayout buttonOption = new FrameLayout
            {
                Height = Application.GetRealHeight(80),
                Y = Application.GetRealHeight(280),
                Radius = 10
            };
            frameRoot.AddChidren(buttonOption);

            Button btnSetNow = new Button
            {
                Height = Application.GetRealHeight(80),
                Width = Application.GetRealWidth(240),
                X = Application.GetRealWidth(50),
                TextID = MyInternationalizationString.SetNow,
                TextSize = 16,
                BackgroundColor = SkinStyle.Current.TitileView,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextColor = SkinStyle.Current.TextColor1,
                Radius = 5
            };
            buttonOption.AddChidren(btnSetNow);
            // The move happens on press, not release: the page detaches itself, then the password
            // set page is created, added, built and selected.
            btnSetNow.MouseDownEventHandler += (sender, e) =>
            {
                btnSetNow.IsSelected = true;
                this.RemoveFromParent();
                RemoteUnlockPasswordSet remoteUnlockPasswordSet = new RemoteUnlockPasswordSet(this.doorLock);
                UserMiddle.DevicePageView.AddChidren(remoteUnlockPasswordSet);
                // The new page's constructor sets only the lock and background, so this call is
                // what creates its fields and OK button.
                remoteUnlockPasswordSet.ShowDoorLockRemoteSetPassword();
                // The new page was added last, so ChildrenCount - 1 is its index; with three
                // children after the add, PageIndex becomes 2.
                UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
            };
            // By the time this release handler runs, the press handler has already detached the
            // page; this only clears the pressed look.
            btnSetNow.MouseUpEventHandler += (sender, e) => { btnSetNow.IsSelected = false; };

            Button btnSetLater = new Button
            {
                Width = Application.GetRealWidth(240),
                Height = Application.GetRealHeight(80),
                X = Application.GetRealWidth(360),
                TextID = MyInternationalizationString.SetLater,
                TextAlignment = TextAlignment.Center,
                TextSize = 16,
                BackgroundColor = SkinStyle.Current.TitileView,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextColor = SkinStyle.Current.TextColor1,
                Radius = 5
            };
            buttonOption.AddChidren(btnSetLater);
            btnSetLater.MouseDownEventHandler += (sender, e) =>
            {
                // Alert with Cancel and Confirm buttons asking the user to confirm putting the
                // setup off. Nothing changes until its result arrives.
                Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.SetLaterRemind),Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
                alert.Show();
                // The result comes later through this event, so attaching the handler after Show
                // still receives it.
                alert.ResultEventHandler += (sender2, e2) =>
                {
                    // Only a true result moves on; any other result leaves this prompt in place so
                    // the user can choose again.
                    if (e2)
                    {
                        this.RemoveFromParent();
                        //跳转到远程解锁界面
                        RemotelyUnlock remotelyUnLock = new RemotelyUnlock(this.doorLock);
                        UserMiddle.DevicePageView.AddChidren(remotelyUnLock);
                        remotelyUnLock.ShowUserRemoteUnLock();
                        // Same last-child selection as for Set Now: the RemotelyUnlock page is the
                        // newest child, so it becomes the current page.
                        UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                    }
                };
            };
            // This button's press handler opens the alert without setting IsSelected, so this only
            // resets the pressed look.
            btnSetLater.MouseUpEventHandler += (sender, e) => { btnSetLater.IsSelected = false; };
        }
    }
}
