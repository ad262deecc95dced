/*
 * Builds a full-screen system-settings page for one door lock. The page has a title bar, whose
 * back button removes the page from its parent, and a scrolling list of setting rows below it. In
 * each row, the dot, text, arrow and row frame share one tap handler, which picks its action from
 * the row index captured when the row was built. Opening the remote-unlock password page adds it
 * to the shared device page view and turns that view to its last child. A private helper sends a
 * door-lock clock read in the background and then saves the lock's record.
 */
using Shared;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone;
using Shared.SimpleControl.R;
using System;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    public class DoorLockSystemSetting : FrameLayout
    {
        /// <summary>
        /// Lock given at construction; it is passed on to the remote-unlock password page when that
        /// row is tapped.
        /// </summary>
        private DoorLock doorLock;
        /// <summary>
        /// Only stores the lock and sets the background; no controls exist until
        /// ShowUserRemoteUnLock is called, so callers create the page and then call it.
        /// </summary>
        public DoorLockSystemSetting(DoorLock doorLock)
        {
            this.doorLock = doorLock;
            BackgroundColor = SkinStyle.Current.MainColor;
        }
        /// <summary>
        /// 用户系统设置
        /// </summary>
        public void ShowUserRemoteUnLock()
        {
            // The title bar sits below a 36-unit top strip and is 90 units tall; the list below
            // takes its Y from the bar's Bottom, so the bar is sized first.
            FrameLayout titileLayout = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            AddChidren(titileLayout);
            Button btnTitle = new Button()
            {
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.SystemSetting,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19,
            };
            titileLayout.AddChidren(btnTitle);
            Button btnLogo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.CenterVertical
            };
            titileLayout.AddChidren(btnLogo);
            Button btnBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.CenterVertical
            };
            titileLayout.AddChidren(btnBack);
            // Back removes this whole layout from its parent, which takes every row and handler
            // built here with it.
            btnBack.MouseUpEventHandler += (object sender, MouseEventArgs e) => { RemoveFromParent(); };
            // Its height is the design height less 126 units, which is the 36-unit strip plus the
            // 90-unit title bar, so the list fills the rest of the screen.
            VerticalScrolViewLayout middleLayout = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                BackgroundColor = SkinStyle.Current.ViewColor,
                Y = titileLayout.Bottom,
            };
            AddChidren(middleLayout);
            // With a bound of 1 the loop builds a single row, index 0, which gets the
            // improvement-time text below.
            for (int i = 0; i < 1; i++)
            {
                // Per-row copy of i: a C# for loop shares one variable across iterations, so
                // capturing i itself would give every handler the final value.
                int currentIndex = i;
                // 此FrameLayout包裹当前行 ，并提供当前需要显示文字内容的信息
                FrameLayout frameLayout = new FrameLayout()
                {
                    Height = Application.GetRealHeight(110),
                    BackgroundColor = SkinStyle.Current.ViewColor
                };
                middleLayout.AddChidren(frameLayout);
                //小圆点
                Button btnPoint = new Button
                {
                    Width = Application.GetRealHeight(13),
                    Height = Application.GetRealHeight(13),
                    X = Application.GetRealWidth(40),
                    UnSelectedImagePath = "Item/Point.png",
                    SelectedImagePath = "Item/PointSelected.png",
                    Gravity = Gravity.CenterVertical
                };
                frameLayout.AddChidren(btnPoint);
                // 文字说明
                Button btnExplain = new Button()
                {
                    X = btnPoint.Right + Application.GetRealWidth(20),
                    Width = Application.GetRealWidth(300),
                    Height = Application.GetRealHeight(110),
                    TextAlignment = TextAlignment.Left,
                    TextColor = SkinStyle.Current.TextColor1,
                };
                // The text column starts 20 scaled units after the dot's right edge and is 300
                // units wide, which sets where the arrow lands.
                frameLayout.AddChidren(btnExplain);
                // 根据索引 显示文字
                if (i == 0)
                {
                    btnExplain.TextID = MyInternationalizationString.ImprovementTime;
                }
                else if (i == 1)
                {
                    btnExplain.TextID = MyInternationalizationString.RemoteUnLockPasswordSetOrModify;
                }
                // 提供—个右箭头
                Button btnRight = new Button()
                {
                    Width = Application.GetRealWidth(28),
                    Height = Application.GetRealHeight(40),
                    X = btnExplain.Right + Application.GetRealWidth(200),
                    UnSelectedImagePath = "Item/Right.png",
                    SelectedImagePath = "Item/RightSelected.png",
                    Gravity = Gravity.CenterVertical
                };
                // The arrow's X is the text's Right plus 200 units, so changing the dot or text
                // width moves the arrow too.
                frameLayout.AddChidren(btnRight);
                // 底部分割线
                Button btnLast = new Button()
                {
                    Y = frameLayout.Height - 1,
                    Height = 1,
                    BackgroundColor = SkinStyle.Current.TitileView
                };
                // The 1-pixel divider is drawn at the row height minus one, along the bottom edge
                // inside the 110-unit row.
                frameLayout.AddChidren(btnLast);
                // 点击事件回调
                EventHandler<MouseEventArgs> cb = (object sender, MouseEventArgs e) =>
                {
                    if (currentIndex == 0)
                    {
                        // 蓝牙闪烁
                        Task.Run(() =>
                        {
                        });
                    }
                    else if (currentIndex == 1)
                    {
                        RemoteUnLockPasswordSetOrModify remoteUnLockPasswordSetOrModify = new RemoteUnLockPasswordSetOrModify(this.doorLock);
                        UserMiddle.DevicePageView.AddChidren(remoteUnLockPasswordSetOrModify);
                        remoteUnLockPasswordSetOrModify.ShowShowUserRemoteUnLock();
                        // Turns the shared page view to its last child, the page added just
                        // before; for example, with four children the index becomes 3.
                        UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                    }
                };
                // 为当前行中的不同控件 绑定回调事件
                btnRight.MouseUpEventHandler += cb;
                // The same handler is attached to the dot, text, arrow and row frame, so a tap
                // anywhere on the row does the same thing.
                btnPoint.MouseUpEventHandler += cb;
                frameLayout.MouseUpEventHandler += cb;
                btnExplain.MouseUpEventHandler += cb;
            }
        }

        /// <summary>
        /// 读取门锁状态
        /// </summary>
        /// <param name="door_lock"></param>
        private void readStatus(DoorLock door_lock)
        {
            // Runs on a pool thread so the UI is not held while the command and the file save
            // complete.
            Task.Run(() =>
            {
                // Sends the clock-read command to the lock's subnet and device ID, with the
                // physics loop ID as the only payload byte; the return value is not examined here.
                Control.ControlBytesSendHasReturn(Command.ReadDoorLockClock, door_lock.SubnetID, door_lock.DeviceID, new byte[] { door_lock.PhysicsLoopID });
                // The save runs after the send on the same task, and keys the record by LoopID.
                Shared.IO.FileUtils.SaveEquipmentMessage(door_lock, door_lock.LoopID.ToString());
            });
        }
        private void RemoveOnTap(object sender, MouseEventArgs e)
        {
            RemoveFromParent();
        }
    }
}
