/*
 * Builds a full-screen user-management page for a door lock, with a title bar and a scrolling list
 * of three rows for fingerprints, the password list and proximity cards. The title bar's back
 * button removes the page. Tapping any part of a row creates a UserPageList for the same lock with
 * type 1, 2 or 3 to match the row. The handler adds that list to the shared device page view,
 * calls its ShowPage, and turns the view to its last child so the new page appears. The
 * constructor only stores the lock, so ShowUserManagement must be called to build the controls.
 */
using Shared.SimpleControl.R;
using System;

namespace Shared.SimpleControl.Phone
{
    public class DoorLockUserMangement : FrameLayout
    {
        /// <summary>
        /// Lock whose users are listed; every row's tap passes it to the new UserPageList.
        /// </summary>
        private DoorLock tempDoorLock;
        public DoorLockUserMangement(DoorLock door_lock)
        {
            tempDoorLock = door_lock;
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        /// <summary>
        /// 用户管理
        /// </summary>
        public void ShowUserManagement()
        {
            // Title bar 36 units down and 90 units tall; the list below is placed at its Bottom.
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
                TextID = MyInternationalizationString.UserManagement,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1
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
            // Back removes this layout from its parent, taking the list and all row handlers with
            // it.
            btnBack.MouseUpEventHandler += (object sender, MouseEventArgs e) => { RemoveFromParent(); };
            // The list height is the design height minus 126, the 36-unit offset plus the 90-unit
            // title bar, so it reaches the bottom of the screen.
            VerticalScrolViewLayout middleLayout = new VerticalScrolViewLayout()
            {
                Y = titileLayout.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            AddChidren(middleLayout);
            #region // 添加数据
            //用户信息管理区 区块添加
            //小圆点--文字--箭头
            for (int i = 0; i < 3; i++) // 总共需要显示 3行内容
            {
                // 此FrameLayout包裹当前行 ，并提供当前需要显示文字内容的信息
                FrameLayout frameLayout = new FrameLayout()
                {
                    Height = Application.GetRealHeight(110),
                    BackgroundColor = SkinStyle.Current.ViewColor
                };
                // Each row is a 110-unit frame in the scroll view, holding a dot, a label, an
                // arrow and a divider.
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
                    TextColor = SkinStyle.Current.TextColor1
                };
                frameLayout.AddChidren(btnExplain);
                // 根据索引 显示文字
                if (i == 0)
                {
                    // The label follows the loop index (0 fingerprints, 1 password list, 2
                    // proximity card), and the tap handler maps the same index to a page type, so
                    // the two mappings must stay in step.
                    btnExplain.TextID = MyInternationalizationString.UneditFingerprint;
                }
                else if (i == 1)
                {
                    btnExplain.TextID = MyInternationalizationString.PasswordList;
                }
                else if (i == 2)
                {
                    btnExplain.TextID = MyInternationalizationString.ProximityCard;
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
                // The arrow's X is the label's Right plus 200 units, so it moves with the dot and
                // label widths.
                frameLayout.AddChidren(btnRight);
                // 底部分割线
                Button btnLast = new Button()
                {
                    Y = Application.GetRealHeight(107),
                    Height = Application.GetRealHeight(3),
                    BackgroundColor = SkinStyle.Current.TitileView
                };
                // The divider starts at 107 units and is 3 units tall, filling the last 3 units of
                // the 110-unit row.
                frameLayout.AddChidren(btnLast);
                // Per-row copy of the loop variable; capturing i directly would give all three
                // handlers the value 3 that ends the loop.
                int currentIndex = i;
                // 点击事件回调
                EventHandler<MouseEventArgs> cb = (object sender, MouseEventArgs e) =>
                {
                    // Type 1 is the default and rows 1 and 2 replace it, so row 0 opens type 1,
                    // row 1 type 2 and row 2 type 3.
                    UserPageList userPageList = new UserPageList(tempDoorLock, 1);
                    if (currentIndex == 1)
                    {
                        userPageList = new UserPageList(tempDoorLock, 2);
                    }
                    else if (currentIndex == 2)
                    {
                        userPageList = new UserPageList(tempDoorLock, 3);
                    }
                    // The list is added to the page view before ShowPage runs, and then the view
                    // is turned to its last child, the page just added.
                    UserMiddle.DevicePageView.AddChidren(userPageList);
                    // 页面的显示通讯指令内容
                    userPageList.ShowPage();
                    UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                };
                #region 回调函数的写法
                // 为当前行中的不同控件 绑定回调事件
                btnRight.MouseUpEventHandler += cb;
                // One handler on the dot, label, arrow and row frame makes the whole row a single
                // tap target.
                btnPoint.MouseUpEventHandler += cb;
                frameLayout.MouseUpEventHandler += cb;
                btnExplain.MouseUpEventHandler += cb;
                #endregion
            }
            #endregion
        }
    }
}
