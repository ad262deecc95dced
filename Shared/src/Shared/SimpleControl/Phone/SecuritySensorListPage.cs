/*
 * Builds a phone page that lists rooms, with a header, a scrollable room list and a bottom toggle
 * that hides rooms without scene files. ShowPage lays out the fixed parts and then calls InitRoom,
 * which clears the list and refills it from Room.Lists. The toggle saves its state in UserConfig
 * and calls InitRoom again, so the list follows the saved setting. The page expects to sit inside
 * a PageLayout, which its back button steps back through. Tapping a room name pushes a
 * SecuritySensorPage onto UserMiddle.DevicePageView.
 */
using Shared;
using static Shared.Control;

namespace Shared.SimpleControl.Phone
{
    public class SecuritySensorListPage : FrameLayout
    {
        /// <summary>
        /// Static, so every instance shares it; this code only clears it, in the back button
        /// handler.
        /// </summary>
        static SecuritySensorListPage curView;

        public SecuritySensorListPage()
        {

        }

        public void ShowPage()
        {
            // Clearing first lets ShowPage run again without stacking a second header and list.
            RemoveAll();

            FrameLayout topFrameLayout = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
            };
            AddChidren(topFrameLayout);

            Button lblTitle = new Button()
            {
                TextAlignment = Shared.TextAlignment.Center,
                Text = "房间列表",
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
            };
            topFrameLayout.AddChidren(lblTitle);

            Button btnLogo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
            };
            topFrameLayout.AddChidren(btnLogo);

            Button btnBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            topFrameLayout.AddChidren(btnBack);
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                // Parent must be a PageLayout; for any other parent the as cast gives null and the
                // next line throws.
                PageLayout p = this.Parent as PageLayout;
                p.PageIndex--;
                curView = null;
            };

            // The list fills the space between the header and the 90-unit bar at the bottom of the page.
            VerticalScrolViewLayout roomListView = new VerticalScrolViewLayout()
            {
                Y = topFrameLayout.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 90) - topFrameLayout.Bottom,
            };
            AddChidren(roomListView);

            FrameLayout bottomFrameLayout = new FrameLayout()
            {
                Y = roomListView.Bottom,
                Height = Application.GetRealHeight(90),
            };
            AddChidren(bottomFrameLayout);

            // Text and selection start from the saved setting: with hiding on, the button offers
            // ShowAllRoomList; with hiding off, it offers HideNullRoomScene.
            Button btnHideNullRoom = new Button()
            {
                Width = Shared.LayoutParams.MatchParent,
                Height = Shared.LayoutParams.MatchParent,
                TextID = UserConfig.Instance.HideInvalidRoomScene ? SimpleControl.R.MyInternationalizationString.ShowAllRoomList : SimpleControl.R.MyInternationalizationString.HideNullRoomScene,
                TextAlignment = Shared.TextAlignment.Center,
                IsSelected = UserConfig.Instance.HideInvalidRoomScene,
                TextColor = SkinStyle.Current.TextColor1,
                SelectedTextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.MainColor,
                SelectedBackgroundColor = SkinStyle.Current.MainColor,
            };
            bottomFrameLayout.AddChidren(btnHideNullRoom);
            btnHideNullRoom.MouseUpEventHandler += (sender, e) =>
            {
                // Flip, save, rebuild, then relabel; saving before the rebuild means the stored
                // setting already matches what the list shows.
                btnHideNullRoom.IsSelected = !btnHideNullRoom.IsSelected;
                UserConfig.Instance.HideInvalidRoomScene = btnHideNullRoom.IsSelected;
                UserConfig.Instance.SaveUserConfig();
                InitRoom(btnHideNullRoom.IsSelected, roomListView);
                btnHideNullRoom.TextID = UserConfig.Instance.HideInvalidRoomScene ? SimpleControl.R.MyInternationalizationString.ShowAllRoomList : SimpleControl.R.MyInternationalizationString.HideNullRoomScene;
            };

            InitRoom(btnHideNullRoom.IsSelected, roomListView);
        }

        /// <summary>
        /// Rebuilds every row from scratch on each call, so a toggle leaves no old rows behind.
        /// </summary>
        void InitRoom(bool hideNull, VerticalScrolViewLayout roomListView)
        {
            roomListView.RemoveAll();
            foreach (var item in Room.Lists)
            {
                // A room with a null or empty name gets no row in either mode.
                if (string.IsNullOrEmpty(item.Name))
                    continue;
                // Only with hiding on is a room with zero scene files skipped; for example, three
                // rooms with counts 2, 0 and 1 show as two rows.
                if (hideNull && item.SceneFilePathList.Count == 0)
                    continue;
                FrameLayout rowFrameLayout_SceneList = new FrameLayout()
                {
                    Height = Application.GetRealHeight(110),
                    BackgroundColor = SkinStyle.Current.ViewColor,
                };
                // The row and its count badge are both tagged with the room name.
                rowFrameLayout_SceneList.Tag = item.Name;
                roomListView.AddChidren(rowFrameLayout_SceneList);

                Button btnPoint = new Button()
                {
                    Width = Application.GetRealWidth(10),
                    Height = Application.GetRealHeight(10),
                    X = Application.GetRealWidth(30),
                    Gravity = Shared.Gravity.CenterVertical,
                    UnSelectedImagePath = "Item/Point.png",
                    SelectedImagePath = "Item/Point.png",
                };
                rowFrameLayout_SceneList.AddChidren(btnPoint);

                Button btnRoomName = new Button()
                {
                    Text = item.Name,
                    X = btnPoint.Right + Application.GetRealWidth(20),
                    TextAlignment = TextAlignment.CenterLeft,
                    TextColor = SkinStyle.Current.TextColor1,
                };
                rowFrameLayout_SceneList.AddChidren(btnRoomName);

                // A disabled EditText serves as a read-only badge that shows the room's scene file
                // count.
                EditText lblLightingCount = new EditText()
                {
                    Width = Application.GetRealWidth(50),
                    Height = Application.GetRealHeight(35),
                    X = Application.GetRealWidth(570),
                    Gravity = Shared.Gravity.CenterVertical,
                    UnSelectedImagePath = "Item/LightingCount.png",
                    SelectedImagePath = "Item/LightingCount.png",
                    Enable = false,
                    Text = item.SceneFilePathList.Count.ToString(),
                    TextAlignment = Shared.TextAlignment.Center,
                };
                lblLightingCount.Tag = item.Name;
                rowFrameLayout_SceneList.AddChidren(lblLightingCount);

                // Nothing from the row is passed to the new page, so every room opens the same
                // sensor page; each tap adds another child to DevicePageView and then jumps to
                // page index 2.
                btnRoomName.MouseUpEventHandler += (sender, e) =>
                {
                    SecuritySensorPage securitySensorPage = new SecuritySensorPage();
                    UserMiddle.DevicePageView.AddChidren(securitySensorPage);
                    securitySensorPage.ShowPage();
                    UserMiddle.DevicePageView.PageIndex = 2;
                };
            }
        }
    }
}
