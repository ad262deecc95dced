/*
 * Builds a screen with a top bar (back button, current region name, logo), a two-tab strip and a
 * paged area. Page 0 of that area holds a gateway pager and page 1 a device pager. The two inner
 * pagers are static and are replaced in the constructor, so Init detaches them from any earlier
 * parent and resets them before re-adding them with new SystemMiddle and SysMiddle content. Tab
 * taps set the page indices, and the outer pager's PageChange keeps the tab highlight in step,
 * including after a swipe. Init must run after construction, because it builds the visible UI.
 */
using ZXing.Mobile;
using Newtonsoft.Json;


namespace Shared.SimpleControl.Phone
{
    public class SystemHomePage : FrameLayout
    {
        private SystemMiddle systemMiddle;
        private SysMiddle sysMiddle;
        /// <summary>
        /// Outer pager sits directly below the 126-high top bar and the 80-high tab strip, so its Y
        /// is 126 + 80 = 206.
        /// </summary>
        private PageLayout sysMiddlePageView = new PageLayout
        {
            Height = Application.GetRealHeight(936),
            Y = Application.GetRealHeight(206),
            BackgroundColor = SkinStyle.Current.ViewColor,
            IsShowPoint = false,
        };
        /// <summary>
        /// Static, so one pair of inner pagers is shared by every instance, and each new instance's
        /// constructor replaces both.
        /// </summary>
        public static PageLayout sysMiddleGatewayPageView = new PageLayout{IsShowPoint = false,};
        public static PageLayout sysMiddleDevicePageView = new PageLayout{ IsShowPoint = false,};
        public SystemHomePage() : base()
        {
            sysMiddlePageView.BackgroundColor = SkinStyle.Current.ViewColor;
            this.AddChidren(sysMiddlePageView);

            sysMiddleDevicePageView = new PageLayout
            {
                IsShowPoint = false,
            };

            sysMiddleGatewayPageView = new PageLayout
            {
                IsShowPoint = false,
            };

            sysMiddleGatewayPageView.PageChange += (sender, e) =>
            {
                // Drops every page after the one just shown, so pages pushed while drilling down
                // are discarded on going back. With 4 children and e = 1, children 3 and 2 are
                // removed, leaving 2.
                while (e < sysMiddleGatewayPageView.ChildrenCount - 1)
                {
                    sysMiddleGatewayPageView.GetChildren(sysMiddleGatewayPageView.ChildrenCount - 1).RemoveFromParent();
                }
            };

            sysMiddleDevicePageView.PageChange += (sender, e) =>
            {
                while (e < sysMiddleDevicePageView.ChildrenCount - 1)
                {
                    sysMiddleDevicePageView.GetChildren(sysMiddleDevicePageView.ChildrenCount - 1).RemoveFromParent();
                }
            };
        }

        public void Init()
        {
            this.BackgroundColor = SkinStyle.Current.MainColor;
            InitTop();
            InitMiddleTop();

            // A static pager may still be attached to an earlier instance's outer pager, so it is
            // detached before being added to this instance's.
            if (sysMiddleGatewayPageView.Parent != null)
            {
                sysMiddleGatewayPageView.PageIndex = 0;
                sysMiddleGatewayPageView.RemoveFromParent();
            }
            if (sysMiddleDevicePageView.Parent != null)
            {
                sysMiddleDevicePageView.PageIndex = 0;
                sysMiddleDevicePageView.RemoveFromParent();
            }

            // Adding order fixes the page numbers: gateway becomes page 0 and device page 1, the
            // indices that the tab handlers and PageChange rely on.
            sysMiddlePageView.AddChidren(sysMiddleGatewayPageView);

            systemMiddle = new SystemMiddle();
            sysMiddleGatewayPageView.AddChidren(systemMiddle);
            systemMiddle.Init();

            sysMiddlePageView.AddChidren(sysMiddleDevicePageView);

            sysMiddle = new SysMiddle();
            sysMiddleDevicePageView.AddChidren(sysMiddle);
            sysMiddle.Init();

            // All three pagers are reset to their first page only after the content has been
            // added.
            sysMiddleGatewayPageView.PageIndex = 0;
            sysMiddleDevicePageView.PageIndex = 0;
            sysMiddlePageView.PageIndex = 0;
        }
        private void InitTop()
        {

            var systemBar = new FrameLayout
            {
                Height = Application.GetRealHeight(126),
            };
            AddChidren(systemBar);


            var back = new Button
            {
                Y = Application.GetRealHeight(35),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            systemBar.AddChidren(back);
            // Clears all three pagers before paging back. Requires this page to sit directly in a
            // PageLayout; otherwise pageView is null.
            back.MouseUpEventHandler += (sender, e) =>
            {
                sysMiddleGatewayPageView.RemoveAll();
                sysMiddleDevicePageView.RemoveAll();
                sysMiddlePageView.RemoveAll();
                var pageView = Parent as PageLayout;
                pageView.PageIndex -= 1;
            };


            // The region name is read once, when Init runs, so later region changes are not shown
            // until Init runs again.
            var title3 = new Button
            {
                Width = Application.GetRealWidth(400),
                Height = Application.GetMinReal(90),
                Text = UserConfig.Instance.CurrentRegion.Name,
                TextColor = SkinStyle.Current.TextColor1,
                Gravity = Gravity.CenterVertical,
                TextAlignment = TextAlignment.Center,
                Y = Application.GetRealHeight(30),
                TextSize = 20,
            };
            systemBar.AddChidren(title3);


            var logo = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Y = Application.GetRealHeight(36),
                UnSelectedImagePath = MainPage.LogoString
            };
            systemBar.AddChidren(logo);
        }
        private void InitMiddleTop()
        {
            // Scrolling is off; the two tabs (320 + 322 wide) fill the strip.
            var barView = new HorizontalScrolViewLayout
            {
                Y = Application.GetRealHeight(126),
                Height = Application.GetRealHeight(80),
                ScrollEnabled = false,
            };
            this.AddChidren(barView);


            var gateWay = new Button
            {
                Width = Application.GetRealWidth(320),
                Height = LayoutParams.MatchParent,
                BackgroundColor = SkinStyle.Current.SysTitleView,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextID = R.MyInternationalizationString.GateWay,
                TextAlignment = TextAlignment.Center,
                IsSelected = true,
                SelectedTextColor = SkinStyle.Current.TextColor1,
                TextColor = SkinStyle.Current.TextColor1,
            };
            barView.AddChidren(gateWay);


            var equipmentButton = new Button
            {
                Width = Application.GetRealWidth(322),
                Height = LayoutParams.MatchParent,
                BackgroundColor = SkinStyle.Current.SysTitleView,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextID = R.MyInternationalizationString.Equipment,
                TextAlignment = TextAlignment.Center,
                SelectedTextColor = SkinStyle.Current.TextColor1,
                TextColor = SkinStyle.Current.TextColor1,
            };
            barView.AddChidren(equipmentButton);

            gateWay.MouseUpEventHandler += (sender, e) =>
           {
               sysMiddleGatewayPageView.PageIndex = 0;
               sysMiddleDevicePageView.PageIndex = 0;
               sysMiddlePageView.PageIndex = 0;
           };
            equipmentButton.MouseUpEventHandler += (sender, e) =>
            {

                CommonPage.FindGatewayChilrenIPAddress = AppSettings.Get("SystemHomePage.FindGatewayChilrenIPAddress", "255.255.255.255");
                sysMiddleGatewayPageView.PageIndex = 0;
                sysMiddleDevicePageView.PageIndex = 0;
                sysMiddlePageView.PageIndex = 1;
                sysMiddle.Init();
            };
            // Index 1 marks the device tab as selected; every other index selects the gateway tab.
            sysMiddlePageView.PageChange += (sender, e) =>
            {
                if (e == 1)
                {
                    equipmentButton.IsSelected = true;
                    gateWay.IsSelected = false;
                }
                else
                {
                    equipmentButton.IsSelected = false;
                    gateWay.IsSelected = true;
                }
            };


        }
    }
}
