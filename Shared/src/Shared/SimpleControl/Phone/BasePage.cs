/*
 * Builds a base phone page with a title bar at the top and a content area filling the rest of the
 * screen. The constructor only sets the background. ShowPage builds the controls, so the public
 * control fields stay null until it has run. Both the back button and BackAction step the parent
 * PageLayout back one page, which requires this page to sit directly inside a PageLayout.
 */
namespace Shared.SimpleControl.Phone
{
    public class BasePage : FrameLayout
    {
        public FrameLayout TopView;
        public Button topBackBtn;
        public Button topTitleBtn;
        public Button topItemButton;

        public FrameLayout BaseContentView;

        public BasePage()
        {
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        /// <summary>
        /// Virtual so a derived page can extend it. TopView is placed 36 design units down, and
        /// BaseContentView is laid out from TopView.Bottom, so TopView must be created and sized
        /// first.
        /// </summary>
        public virtual void ShowPage()
        {

            TopView = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            AddChidren(TopView);

            topBackBtn = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            TopView.AddChidren(topBackBtn);

            topBackBtn.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                var pageLayout = Parent as PageLayout;
                pageLayout.PageIndex = pageLayout.PageIndex - 1;
            };

            topTitleBtn = new Button()
            {
                Width = Application.GetMinRealAverage(400),
                Height = Application.GetMinRealAverage(90),
                TextColor = SkinStyle.Current.TextColor1,
                Gravity = Gravity.CenterVertical,
                TextAlignment = TextAlignment.CenterHorizontal,
                TextSize = 20f
            };
            TopView.AddChidren(topTitleBtn);

            topItemButton = new Button()
            {
                Width = Application.GetMinRealAverage(55),
                Height = Application.GetMinRealAverage(55),
                UnSelectedImagePath = "Item/+.png",
                SelectedImagePath = "Item/+.png",
                Gravity = Gravity.CenterVertical,
                X = Application.GetRealWidth(560)
            };
            TopView.AddChidren(topItemButton);

            // Height is the full scaled design height minus TopView.Bottom, so the content fills
            // exactly the space under the title bar.
            BaseContentView = new FrameLayout()
            {
                Y = TopView.Bottom,
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight) - TopView.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            AddChidren(BaseContentView);
        }

        /// <summary>
        /// Gives code the same one-page-back step that the back button performs on mouse up.
        /// </summary>
        public void BackAction()
        {
            var pageLayout = Parent as PageLayout;
            pageLayout.PageIndex = pageLayout.PageIndex - 1;
        }

     }
}
