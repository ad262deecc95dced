/*
 * Shows the user's own homes, leaving out those shared by others, and opens a sub-account manager
 * for the home the user taps. ShowHomeList starts the loading indicator and then fetches the home
 * list on a worker thread through LoadHomeLists. That method stores the result in
 * UserConfig.Instance.HomeLists and saves it. Back on the main thread, the indicator is hidden and
 * ShowHomeListView builds the page from that cached list. Tapping a row pushes a
 * HomeSubaccountListView onto UserMiddle.SettingPageView and advances that page layout's index.
 */
using Newtonsoft.Json;
using Shared.SimpleControl.R;
using System;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    public class HomeListSubManage : FrameLayout
    {
        public HomeListSubManage()
        {
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        /// <summary>
        /// The HTTP call inside LoadHomeLists blocks, so it runs in Task.Run, and only the hide and
        /// the rebuild are sent back to the main thread. If the request fails, the view is still
        /// built, using whatever HomeLists held before.
        /// </summary>
        public void ShowHomeList()
        {
            Application.RunOnMainThread(() =>
            {
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
            });
            Task.Run(delegate
            {
                LoadHomeLists();
                Application.RunOnMainThread(delegate
                {
                    MainPage.Loading.Hide();
                    ShowHomeListView();
                });
            });
        }

        public void ShowHomeListView()
        {
            // Clearing first lets this method be called again to rebuild the page instead of
            // stacking a second header and list.
            RemoveAll();
            FrameLayout frameLayout = new FrameLayout
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90)
            };
            AddChidren(frameLayout);
            Button btnTitle = new Button
            {
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.selects,
                TextSize = 19f,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameLayout.AddChidren(btnTitle);
            Button btnLogo = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.Left
            };
            frameLayout.AddChidren(btnLogo);
            Button backBtn = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                Gravity = Gravity.Left
            };
            frameLayout.AddChidren(backBtn);
            // Back detaches this whole layout from its parent; nothing else is reset.
            backBtn.MouseUpEventHandler += delegate
            {
                RemoveFromParent();
            };
            // The header starts at Y 36 and is 90 high, so it ends at 126. The list starts at
            // frameLayout.Bottom and is DesignHeight - 126 high, which fills the rest of the
            // screen.
            FrameLayout listLayout = new FrameLayout
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                Y = frameLayout.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            AddChidren(listLayout);
            VerticalScrolViewLayout VerticalScrolViewMiddle = new VerticalScrolViewLayout();
            listLayout.AddChidren(VerticalScrolViewMiddle);
            LoadHomeListView(VerticalScrolViewMiddle);
        }

        /// <summary>
        /// Starts and stops its own loading indicator. The finally block hides it even if
        /// enumeration throws, and the empty catch keeps any rows already added.
        /// </summary>
        private void LoadHomeListView(VerticalScrolViewLayout VerticalScrolViewMiddle)
        {
            try
            {
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                foreach (RegionInfoRes homeList in UserConfig.Instance.HomeLists)
                {
                    // Shared homes are skipped here and again in GotoHomeSubaccountListView, so
                    // only homes the user owns can be opened.
                    if (!homeList.IsOthreShare)
                    {
                        AddRow(homeList, VerticalScrolViewMiddle);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                MainPage.Loading.Hide();
            }
        }

        private void AddRow(RegionInfoRes home, VerticalScrolViewLayout VerticalScrolViewMiddle)
        {
            RowLayout rowLayout = new RowLayout
            {
                Height = Application.GetRealHeight(110)
            };
            VerticalScrolViewMiddle.AddChidren(rowLayout);
            // The 3-unit separator sits at Y 107, filling the last 3 units of the 110-high row.
            Button btnLine = new Button
            {
                Y = Application.GetRealHeight(107),
                Height = Application.GetRealHeight(3),
                BackgroundColor = SkinStyle.Current.Black50Transparent
            };
            rowLayout.AddChidren(btnLine);
            Button btnPoint = new Button
            {
                Width = Application.GetRealWidth(10),
                Height = Application.GetRealHeight(10),
                X = Application.GetRealWidth(50),
                Gravity = Gravity.Left,
                UnSelectedImagePath = "Item/Point.png",
                SelectedImagePath = "Item/Point.png"
            };
            rowLayout.AddChidren(btnPoint);
            Button btnName = new Button
            {
                Width = Application.GetRealWidth(350),
                Text = home.Name,
                TextAlignment = TextAlignment.Left,
                X = Application.GetRealWidth(90),
                TextColor = SkinStyle.Current.TextColor1
            };
            rowLayout.AddChidren(btnName);
            Button btnRight = new Button
            {
                X = Application.GetRealWidth(550),
                Width = Application.GetRealWidth(28),
                Height = Application.GetRealHeight(40),
                Gravity = Gravity.Left,
                UnSelectedImagePath = "Item/Right.png",
                SelectedImagePath = "Item/RightSelected.png"
            };
            rowLayout.AddChidren(btnRight);
            // One handler is attached to the row, the name and the arrow, so a tap on any of them
            // opens the home this row was built for.
            EventHandler<MouseEventArgs> openHome = delegate
            {
                GotoHomeSubaccountListView(home);
            };
            rowLayout.MouseUpEventHandler += openHome;
            btnRight.MouseUpEventHandler += openHome;
            btnName.MouseUpEventHandler += openHome;
        }

        /// <summary>
        /// Runs on a worker thread. The state code is compared after ToUpper, so any casing of
        /// SUCCESS counts. On success the cached list is replaced and persisted. Any other code
        /// leaves the cache unchanged and shows nothing. Any exception, including a failed
        /// deserialization, calls MainPage.FailureToServer.
        /// </summary>
        private void LoadHomeLists()
        {
            try
            {
                // ReqDto is set with a nested initializer without new, which assigns
                // LoginAccessToken on the ReqDto instance that GetHomePagerObj already holds.
                GetHomePagerObj reqObj = new GetHomePagerObj
                {
                    ReqDto =
                    {
                        LoginAccessToken = MainPage.LoginUser.LoginTokenString
                    }
                };
                string requestParamsJsonString = JsonConvert.SerializeObject(reqObj);
                ResponsePackNew responsePackNew = MainPage.RequestHttpsNew(API.GetHomePager, requestParamsJsonString);
                if (responsePackNew.StateCode.ToUpper() == "SUCCESS")
                {
                    ResidenceRes revertObj = JsonConvert.DeserializeObject<ResidenceRes>(responsePackNew.ResponseData.ToString());
                    UserConfig.Instance.HomeLists = revertObj.PageData;
                    UserConfig.Instance.SaveUserConfig();
                }
            }
            catch
            {
                MainPage.FailureToServer();
            }
        }

        /// <summary>
        /// The view is added to SettingPageView and filled before PageIndex is incremented to show
        /// it. Its back button later decrements the same index.
        /// </summary>
        private void GotoHomeSubaccountListView(RegionInfoRes mHome)
        {
            if (!mHome.IsOthreShare)
            {
                HomeSubaccountListView view = new HomeSubaccountListView(mHome);
                UserMiddle.SettingPageView.AddChidren(view);
                view.ShowSubaccountListView();
                UserMiddle.SettingPageView.PageIndex++;
            }
        }
    }
}
