/*
 * Builds the video-monitoring entry page: a header with a title and back button above a scroll
 * list of two fixed rows. The first row initialises the EZMonitor Ezviz library and adds its
 * monitor list while a timed loading indicator shows. The second row creates a URLMonitor page,
 * adds it to UserMiddle.DevicePageView and switches to it. The constructor only sets the
 * background, so ShowVideoMonitoring must be called to build any content. The back button steps
 * the parent PageLayout back one page, so this layout has to be hosted directly in a PageLayout.
 */
using System;
using EZMonitor;
using Shared;
using Shared.SimpleControl.R;
using Application = Shared.Application;

namespace Shared.SimpleControl.Phone
{
    public class MonitorType : FrameLayout
    {
        /// <summary>
        /// Assigned in ShowVideoMonitoring and holds the row items.
        /// </summary>
        private VerticalScrolViewLayout middleVerticalScrolViewLayout;

        public MonitorType()
        {
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        public void ShowVideoMonitoring()
        {
            // Head
            FrameLayout videoMonitoringHead = new FrameLayout() { Height = Application.GetRealHeight(136) };
            AddChidren(videoMonitoringHead);

            Button videoMonitoringTitle = new Button()
            {
                Y = Application.GetRealHeight(10),
                TextAlignment = TextAlignment.Center,
                Text = Language.StringByID(MyInternationalizationString.VideoMonitoring),
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
            };
            videoMonitoringHead.AddChidren(videoMonitoringTitle);

            Button videoMonitoringHeadBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Y = Application.GetRealHeight(30)
            };
            videoMonitoringHead.AddChidren(videoMonitoringHeadBack);
            videoMonitoringHeadBack.MouseUpEventHandler += (sender, e) =>
            {
                // Parent is cast with `as` and used at once, so this needs a PageLayout parent.
                // Going back is a page-index change, and the page stays attached.
                PageLayout userLayout = this.Parent as PageLayout;
                userLayout.PageIndex -= 1;
            };

            middleVerticalScrolViewLayout = new VerticalScrolViewLayout()
            {
                Y = videoMonitoringHead.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            AddChidren(middleVerticalScrolViewLayout);

            // The loop index picks the row. Row 0 gets the EZVIZ label and handler, and row 1 gets
            // the URL label and handler.
            for (int i = 0; i < 2; i++)
            {
                FrameLayout videoMonitoringItem = new FrameLayout() { Height = Application.GetRealHeight(110) };
                middleVerticalScrolViewLayout.AddChidren(videoMonitoringItem);

                //图标
                Button videoMonitoringIcon = new Button()
                {
                    Width = Application.GetRealHeight(13),
                    Height = Application.GetRealHeight(13),
                    X = Application.GetRealWidth(40),
                    UnSelectedImagePath = "Item/Point.png",
                    SelectedImagePath = "Item/PointSelected.png",
                    Gravity = Gravity.Center_Vertical
                };
                videoMonitoringItem.AddChidren(videoMonitoringIcon);

                //名称
                Button videoMonitoringName = new Button()
                {
                    X = videoMonitoringIcon.Right + Application.GetRealWidth(20),
                    Width = Application.GetRealWidth(300),
                    Height = Application.GetRealHeight(110),
                    TextAlignment = TextAlignment.CenterLeft,
                    TextColor = SkinStyle.Current.TextColor1,
                };
                videoMonitoringItem.AddChidren(videoMonitoringName);

                if (i == 0)
                {
                    videoMonitoringName.TextID = MyInternationalizationString.EZVIZ;
                }
                else if (i == 1)
                {
                    videoMonitoringName.TextID = MyInternationalizationString.URL;
                }

                Button videoMonitoringRight = new Button()
                {
                    Width = Application.GetRealWidth(28),
                    Height = Application.GetRealHeight(40),
                    X = videoMonitoringName.Right + Application.GetRealWidth(200),
                    UnSelectedImagePath = "Item/Right.png",
                    SelectedImagePath = "Item/RightSelected.png",
                    Gravity = Gravity.Center_Vertical
                };
                videoMonitoringItem.AddChidren(videoMonitoringRight);

                Button videoMonitoringItemLine = new Button()
                {
                    Y = videoMonitoringItem.Height - 1,
                    Height = 1,
                    BackgroundColor = SkinStyle.Current.MainColor,
                };
                videoMonitoringItem.AddChidren(videoMonitoringItemLine);
                // One handler per row is attached to the arrow, icon, row frame and name, so a tap
                // anywhere on the row does the same thing.
                EventHandler<MouseEventArgs> videoMonitoringItemClickEventHandler = null;
                if (i == 0)
                {
                    videoMonitoringItemClickEventHandler = (sender, e) =>
                    {
                        // The background task hides the loading indicator after a fixed 2000 ms,
                        // whatever the library calls below return. Those calls run on the tapping
                        // thread while the indicator shows.
                        MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            System.Threading.Thread.Sleep(2000);
                            Application.RunOnMainThread(() =>
                            {
                                MainPage.Loading.Hide();
                            });
                        });

                        // Any exception from initialisation or adding the monitor list is turned
                        // into a check-internet alert, posted to the main thread.
                        try
                        {
                            EZMonitor.Ezviz.LibInit();
                            EZMonitor.CommonList.AddEzvizMonitor();
                        }
                        catch (Exception)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.CheckInternet), Language.StringByID(MyInternationalizationString.Close)).Show();
                            });
                            return;
                        }

                    };
                }
                else if (i == 1)
                {
                    //URL
                    videoMonitoringItemClickEventHandler = (sender, e) =>
                    {
                        // A new URLMonitor is created on every tap. It is built and then shown by
                        // setting PageIndex to 2 directly, not by a value taken from the page
                        // count.
                        URLMonitor urlMonitor = new URLMonitor();
                        UserMiddle.DevicePageView.AddChidren(urlMonitor);
                        urlMonitor.ShowVideoMonitoring();
                        UserMiddle.DevicePageView.PageIndex = 2;
                    };
                }
                videoMonitoringRight.MouseUpEventHandler += videoMonitoringItemClickEventHandler;
                videoMonitoringIcon.MouseUpEventHandler += videoMonitoringItemClickEventHandler;
                videoMonitoringItem.MouseUpEventHandler += videoMonitoringItemClickEventHandler;
                videoMonitoringName.MouseUpEventHandler += videoMonitoringItemClickEventHandler;
            }
        }
    }
}
