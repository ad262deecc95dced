/*
 * Builds the app update page: a header with a back button, the current and latest version labels,
 * and a button that downloads the update. The back button moves the parent page container back one
 * page. The check button first asks the activity for permission. Only when permission is granted
 * does it start the download on a background task. Download progress comes back as a percent
 * string, and each value is shown in the shared loading indicator on the main thread.
 * UpdateAppInfo is a plain holder for a version string and a per-platform update type.
 */
using System;
using System.Threading.Tasks;
using SharedMethod;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// The constructor only sets the background colour. ShowUpdateAppPage must be called to build
    /// any of the page's children.
    /// </summary>
    public class UpdateAppPage : FrameLayout
    {
        public UpdateAppPage()
        {
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        private VerticalScrolViewLayout middleVerticalScrolViewLayout;

        /// <summary>
        /// Appends every control directly to this page and never clears existing children, so each
        /// call adds another full set of controls.
        /// </summary>
        public void ShowUpdateAppPage()
        {
            var topFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(136)
            };
            AddChidren(topFrameLayout);

            //title
            Button btnTopTitle = new Button
            {
                Y = Application.GetRealHeight(10),
                TextAlignment = TextAlignment.CenterHorizontal,
                Text = Language.StringByID(R.MyInternationalizationString.UpdateApp),
                TextSize = 19f,
                TextColor = SkinStyle.Current.TextColor1
            };
            topFrameLayout.AddChidren(btnTopTitle);

            //back
            var back = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Y = Application.GetRealHeight(30)
            };
            topFrameLayout.AddChidren(back);

            back.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                // The cast assumes this page has already been added to a PageLayout; any other
                // parent makes the cast throw.
                var pageLayout = (PageLayout)Parent;
                // Lowering PageIndex by one returns to the page shown before this one.
                pageLayout.PageIndex = pageLayout.PageIndex - 1;
            };

            // Sits directly under the header bar, with a height of the design height minus 126,
            // scaled to the device.
            var bodyFrameLayout = new FrameLayout()
            {
                Y = topFrameLayout.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            AddChidren(bodyFrameLayout);
            // The version label is the localized prefix followed by MainPage.CodeIDString, joined
            // with no separator.
            var btnVersion = new Button
            {
                X = Application.GetRealWidth(60),
                Y = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.BaseLine,
                Text = Language.StringByID(R.MyInternationalizationString.CurrentVersion) + MainPage.CodeIDString,
                TextColor = SkinStyle.Current.TextColor1,
                Width = Application.GetRealHeight(500),
                Height = Application.GetRealHeight(80),
            };
            bodyFrameLayout.AddChidren(btnVersion);

            // The null-coalescing fallback keeps Text an empty string if the localized lookup
            // returns null.
            var versionBaseView = new Button
            {
                X = Application.GetRealWidth(60),
                Y = btnVersion.Bottom + Application.GetRealHeight(30),
                TextAlignment = TextAlignment.BaseLine,
                Text = Language.StringByID(R.MyInternationalizationString.LatestVersion) ?? "",
                TextColor = SkinStyle.Current.TextColor1,
                Width = Application.GetRealHeight(500),
                Height = Application.GetRealHeight(80),
            };
            bodyFrameLayout.AddChidren(versionBaseView);

            //update
            Button btnDownVersion = new Button
            {
                Gravity = Gravity.CenterVertical,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                TextID = R.MyInternationalizationString.CheckVersion,
                TextAlignment = TextAlignment.CenterHorizontal,
                Y = versionBaseView.Bottom + Application.GetRealHeight(50),
                Width = Application.GetRealHeight(300),
                Height = Application.GetRealHeight(80),
                TextColor = SkinStyle.Current.TextColor1
            };
            bodyFrameLayout.AddChidren(btnDownVersion);
            btnDownVersion.MouseUpEventHandler += (sender, e) =>
            {
                // Progress callback for the download. It receives the percent as a string: "42"
                // shows "42 %", and "100" shows "100 %" and then hides the indicator. A string
                // that is not an integer makes Convert.ToInt32 throw.
                Action<string> action = (pre) =>
                {
                    // The download calls this callback from a background task, so the UI work is
                    // marshalled back onto the main thread.
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Start(pre + " %");
                        if (Convert.ToInt32(pre) >= 100)
                        {
                            MainPage.Loading.Hide();
                        }
                    });
                };
                ((BaseActivity)Shared.Application.Activity).SetImagePermission((obj) =>
                        {
                            if (obj)
                            {
                                // Task.Run keeps the download off the UI thread; progress reaches
                                // the screen only through the action callback.
                                Task.Run(() => { SharedMethod.SharedMethod.DownloadFile(action); });
                            }
                        });
            };
        }
    }
    /// <summary>
    /// Plain data holder for update details. CodeIDString defaults to an empty string, and the two
    /// platform fields keep their enum default until they are set.
    /// </summary>
    public class UpdateAppInfo
    {
        public UpdateAppInfo() { }
        public string CodeIDString = "";
        public UpdateVersionType UpdateVersionType_IOS;
        public UpdateVersionType UpdateVersionType_Android;
    }
}
