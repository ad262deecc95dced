/*
 * Builds the sensor list page that opens from the room list. It has the same header of title, logo
 * and back button, plus an empty scroll view as its body. ShowPage clears the page first, and the
 * back button moves the parent PageLayout back one page.
 */
using Shared;
using static Shared.Control;

namespace Shared.SimpleControl.Phone
{
    public class SecuritySensorPage : FrameLayout
    {
        /// <summary>
        /// Static and typed as the room list page; this class only ever sets it to null.
        /// </summary>
        static SecuritySensorListPage curView;
        /// <summary>
        /// Kept in a field so the body list stays reachable after ShowPage; ShowPage adds it with
        /// default size and no children.
        /// </summary>
        VerticalScrolViewLayout bodyScrolView;
        public SecuritySensorPage()
        {

        }

        public void ShowPage()
        {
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
                Text = "传感器列表",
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
                // Requires a PageLayout parent; any other parent makes p null.
                PageLayout p = Parent as PageLayout;
                p.PageIndex--;
                curView = null;
            };

            bodyScrolView = new VerticalScrolViewLayout() ;
            this.AddChidren(bodyScrolView);
        }
    }
}
