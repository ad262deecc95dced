/*
 * Shows the list of regional message servers, measures the delay to each one and lets the user
 * switch to another server. ShowView builds the page and calls GetServerList, which fetches the
 * list on a worker task and passes it to ShowServerListView on the main thread. ShowServerListView
 * adds one row per server and starts a background thread that keeps pinging every server and
 * writes each delay into that server's row. Tapping a row that is not the current server opens a
 * password dialog, and the switch request runs on a worker task. CheckIfAutoSelectServer runs the
 * same list request without any UI and picks the fastest server when none is selected.
 */
using EZMonitor;
using Newtonsoft.Json;
using Shared.SimpleControl.R;
using SmartHome;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    public class AccountSelectServer : FrameLayout
    {
        /// <summary>
        /// Set by ShowServerListView and read by the ping thread, so each round pings the list that
        /// is currently shown.
        /// </summary>
        List<EmqServerInfoRes> mEmqServerList;

        VerticalScrolViewLayout mVerticalScrolViewLayout;

        /// <summary>
        /// The ping thread and the flag that keeps its loop running; RemoveFromParent clears the
        /// flag to end the loop.
        /// </summary>
        Thread readSpeedThead;
        bool IsReadSpeed;

        public AccountSelectServer()
        {
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        public override void RemoveFromParent()
        {
            // Clearing the flag first lets the loop leave on its next check even where Abort is
            // not available.
            IsReadSpeed = false;
            if (readSpeedThead != null)
            {
                // Thread.Abort throws PlatformNotSupportedException on runtimes that do not
                // support it, so that case is ignored and the flag alone ends the loop.
                try { readSpeedThead.Abort(); } catch (System.PlatformNotSupportedException) { }
            }
            // Hides the spinner in case a list or switch request is still running when the page is
            // closed.
            MainPage.Loading.Hide();

            base.RemoveFromParent();
        }

        public void ShowView()
        {
            FrameLayout mFrameLayout;
            FrameLayout mTopFrameLayout = new FrameLayout
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90)
            };
            AddChidren(mTopFrameLayout);

            mTopFrameLayout.AddChidren(new Button
            {
                TextAlignment = TextAlignment.Center,
                Text = Language.StringByID(MyInternationalizationString.SelectServer),
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1
            });

            mTopFrameLayout.AddChidren(new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.Top | Gravity.Left
            });

            Button mBackButton = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                Gravity = Gravity.Top | Gravity.Left
            };
            mTopFrameLayout.AddChidren(mBackButton);
            mBackButton.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                // Moves the settings pager to the second-to-last page, which closes this page.
                UserMiddle.SettingPageView.PageIndex = UserMiddle.SettingPageView.ChildrenCount - 2;
            };

            // The content height leaves room for the top area (36 + 90 = 126) and the 60-high tip
            // bar at the bottom.
            AddChidren(mFrameLayout = new FrameLayout
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - 60),
                Y = mTopFrameLayout.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            });


            mFrameLayout.AddChidren(mVerticalScrolViewLayout = new VerticalScrolViewLayout());

            AddChidren(new Button
            {
                Width = LayoutParams.MatchParent,
                Y = Application.GetRealHeight(Application.DesignHeight - 60),
                Height = Application.GetRealHeight(60),
                BackgroundColor = 0xffffffe0,
                TextSize = 11,
                TextID = MyInternationalizationString.TipsSelectServer,
                TextColor = 0xff1f1f1f,
                IsMoreLines = true
            });

            // The list request starts only after the scroll view exists, because
            // ShowServerListView fills mVerticalScrolViewLayout.
            GetServerList();
        }

        void GetServerList()
        {
            // The spinner is started through the main thread so that this method can be called
            // from any thread.
            Application.RunOnMainThread(new Action(delegate ()
            {
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
            }));

            Task.Run(new Action(delegate ()
            {
                BaseRequestObj mBaseRequestObj = new BaseRequestObj
                {
                    LoginAccessToken = MainPage.LoginUser.LoginTokenString
                };
                string requestBody = JsonConvert.SerializeObject(mBaseRequestObj);
                // A list of servers is requested with the login token, passing 10 as the timeout
                // argument.
                ResponsePackNew mResponsePackNew = MainPage.RequestHttpsNew(API.GetAllRegionEmqServerList, requestBody, "", 10, "POST");
                // The state code is upper-cased, so "success" in any letter case counts as
                // success.
                if (mResponsePackNew.StateCode.ToUpper() == "SUCCESS")
                {
                    // This local list shadows the field; the field is set in ShowServerListView on
                    // the main thread.
                    List<EmqServerInfoRes> mEmqServerList = JsonConvert.DeserializeObject<List<EmqServerInfoRes>>(mResponsePackNew.ResponseData.ToString());

                    Application.RunOnMainThread(new Action(delegate ()
                    {
                        ShowServerListView(mEmqServerList);
                    }));
                }
                else
                {
                    Application.RunOnMainThread(new Action(delegate ()
                    {
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.FailureToServer), Language.StringByID(MyInternationalizationString.Close)).Show();
                    }));
                }
                // Posted after either branch, so the spinner is hidden whether or not the request
                // succeeded.
                Application.RunOnMainThread(new Action(delegate ()
                {
                    MainPage.Loading.Hide();
                }));
            }));
        }

        void ShowServerListView(List<EmqServerInfoRes> mServerList)
        {
            // Clears old rows first so that loading the list again does not add duplicate rows.
            mVerticalScrolViewLayout.RemoveAll();
            // The field is assigned before the null check, so a null list leaves an empty view and
            // no ping thread is started.
            this.mEmqServerList = mServerList;
            if (mServerList == null)
            {
                return;
            }
            foreach (EmqServerInfoRes mServerInfo in mServerList)
            {
                AddServerView(mServerInfo, mVerticalScrolViewLayout);
            }

            StartCheckServerSpeed();

        }

        /// <summary>
        /// Builds one 110-high row for a server and tags both the row and its delay label with the
        /// server Id. UpdateCheckTime uses those tags to find the label.
        /// </summary>
        void AddServerView(EmqServerInfoRes mServerInfo, VerticalScrolViewLayout VerticalScrolViewMiddle)
        {
            RowLayout mItem;
            VerticalScrolViewMiddle.AddChidren(mItem = new RowLayout
            {
                Height = Application.GetRealHeight(110)
            });

            // The row tag is how UpdateCheckTime finds this server's row among the rows of the
            // scroll view.
            mItem.AddTag("ID", mServerInfo.Id);

            mItem.AddChidren(new Button
            {
                Y = Application.GetRealHeight(107),
                Height = Application.GetRealHeight(3),
                BackgroundColor = SkinStyle.Current.Black50Transparent
            });
            // The bullet is hidden for the current server, whose row gets the check image added
            // below.
            mItem.AddChidren(new Button
            {
                Width = Application.GetRealWidth(10),
                Height = Application.GetRealHeight(10),
                X = Application.GetRealWidth(50),
                Gravity = Gravity.Top | Gravity.Left,
                UnSelectedImagePath = "Item/Point.png",
                SelectedImagePath = "Item/Point.png",
                Visible = !mServerInfo.IsCurrentSelect,
            });

            Button mAreaName;

            mItem.AddChidren(mAreaName = new Button
            {
                Width = Application.GetRealWidth(370),
                Text = mServerInfo.Name,
                TextAlignment = TextAlignment.Left,
                X = Application.GetRealWidth(90),
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 14
            });

            Button mPindDelay;
            mItem.AddChidren(mPindDelay = new Button
            {
                X = Application.GetRealWidth(470),
                Width = Application.GetRealWidth(108),
                Height = Application.GetRealHeight(40),
                Gravity = Gravity.Right,
                TextColor = 0xff00ff00,
                TextSize = 12
            });

            // Only the delay label has an "ID" tag, which is how UpdateCheckTime tells it apart
            // from the other buttons in the row.
            mPindDelay.AddTag("ID", mServerInfo.Id);

            EventHandler<MouseEventArgs> mMouseUpEventHandler = delegate (object sender, MouseEventArgs e)
            {
                // Tapping the server that is already in use does nothing.
                if (mServerInfo.IsCurrentSelect)
                {
                    return;
                }
                ShowConfirmDialog(mServerInfo.Id);
            };
            // The same handler goes on the row and on the name button so that a tap on either one
            // opens the dialog.
            mItem.MouseUpEventHandler += mMouseUpEventHandler;
            mAreaName.MouseUpEventHandler += mMouseUpEventHandler;

            if (mServerInfo.IsCurrentSelect)
            {
                mItem.AddChidren(new Button
                {
                    X = Application.GetRealWidth(20),
                    Y = Application.GetRealHeight(25),
                    Width = Application.GetRealWidth(72),
                    Height = Application.GetRealHeight(61),
                    UnSelectedImagePath = "Skin/Check.png"
                });
            }
        }

        /// <summary>
        /// Runs pings until IsReadSpeed is cleared: one server at a time, 100 ms between servers
        /// and 5 s between rounds. Each result goes to the UI thread.
        /// </summary>
        void StartCheckServerSpeed()
        {
            IsReadSpeed = true;
            readSpeedThead = new Thread(delegate (object obj)
            {
                while (IsReadSpeed)
                {
                    try
                    {
                        // Any exception, such as a null list, is caught below and the loop simply
                        // starts again while the flag is set.
                        foreach (EmqServerInfoRes mServerInfo in mEmqServerList)
                        {
                            // The ping blocks this thread for up to the 2000 ms timeout per
                            // server.
                            long mTime = PingServerAddress(mServerInfo.EmqDomainOrIp);
                            // mTime is declared inside the loop, so each posted update gets its
                            // own value.
                            Application.RunOnMainThread(new Action(delegate ()
                            {
                                Utlis.WriteLine(string.Format("ping：{0}  {1}", mServerInfo.EmqDomainOrIp, mTime));
                                UpdateCheckTime(mServerInfo.Id, mTime);
                            }));


                            Thread.Sleep(100);
                        }
                        Thread.Sleep(5000);


                    }
                    catch
                    {

                    }
                }
            })
            {
                // As a background thread, it does not keep the process running after the UI exits.
                IsBackground = true
            };
            readSpeedThead.Start();
        }

        /// <summary>
        /// Goes through the scroll view for the RowLayout whose "ID" tag equals ID, then through
        /// that row for the Button with the same tag, and shows the delay on it.
        /// </summary>
        void UpdateCheckTime(string ID, long mTime)
        {
            for (int i = 0; i < mVerticalScrolViewLayout.ChildrenCount; i++)
            {
                // The exact type is compared, so subclasses of RowLayout or Button are not
                // matched.
                if (mVerticalScrolViewLayout.GetChildren(i).GetType() == typeof(RowLayout))
                {
                    RowLayout mRowLayout = (RowLayout)mVerticalScrolViewLayout.GetChildren(i);
                    if (mRowLayout.GetTagByKey("ID").ToString() == ID)
                    {
                        for (int j = 0; j < mRowLayout.ChildrenCount; j++)
                        {
                            if (mRowLayout.GetChildren(j).GetType() == typeof(Button))
                            {
                                Button mButton = (Button)mRowLayout.GetChildren(j);
                                // The other buttons in the row have no "ID" tag, so the null check
                                // skips them.
                                if (mButton.GetTagByKey("ID") != null && mButton.GetTagByKey("ID").ToString() == ID)
                                {
                                    UpdateCheckTimeWithButton(mButton, mTime);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows a delay and picks a color for it: 150 shows "150ms" in the first color; 200
        /// through 1000 show in the orange color; 1500 shows "1500ms" in red; 2000 or more shows
        /// "&gt;2s" in red.
        /// </summary>
        void UpdateCheckTimeWithButton(Button mButton, long mTime)
        {
            if (mTime > 1000)
            {

                // Both ping methods return 2000 on failure, so a server that cannot be reached
                // shows ">2s".
                if (mTime >= 2000)
                {
                    mButton.Text = ">2s";
                }
                else
                {
                    mButton.Text = mTime.ToString() + "ms";
                }
                mButton.TextColor = 0xffff0000;
                return;
            }
            mButton.Text = mTime.ToString() + "ms";
            if (mTime < 200)
            {
                mButton.TextColor = 0xff00ff00;
            }
            else
            {
                mButton.TextColor = 0xffffa500;
            }
        }

        /// <summary>
        /// Measures the time an HTTP request to port 18083 takes, with a 2000 ms timeout. Any
        /// exception, including an error status, returns 2000.
        /// </summary>
        static long PingServerAddressIos(string serverAddress)
        {
            String site = "http://" + serverAddress + ":18083";
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(site));
                request.Timeout = 2000;

                DateTime d0 = DateTime.Now;

                // The time is measured until the response is received and does not include reading
                // its body.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) { TimeSpan ts = DateTime.Now - d0; return (long)ts.TotalMilliseconds; }
            }
            catch (Exception ex)
            {
                Utlis.WriteLine("PingServerAddressIos catch：" + ex.ToString());
            }
            return 2000;
        }

        /// <summary>
        /// Sends an ICMP echo with a 2000 ms timeout and returns the round-trip time. It keeps the
        /// default of 2000 when the status is not Success or when Send throws.
        /// </summary>
        static long PingServerAddressAndroid(string serverAddress)
        {
            long mTime = 2000;
            try
            {
                Ping pingSender = new Ping();

                byte[] buffer = Encoding.ASCII.GetBytes("");

                PingReply reply = pingSender.Send(serverAddress, 2000, buffer);
                if (reply.Status == IPStatus.Success)
                {
                    Utlis.WriteLine("Address: " + reply.Address.ToString());
                    mTime = reply.RoundtripTime;
                }
            }
            catch (Exception ex)
            {
                Utlis.WriteLine("Ping catch：" + ex.ToString());
            }
            return mTime;


        }
        /// <summary>
        /// The ICMP variant is used on every platform.
        /// </summary>
        static long PingServerAddress(string serverAddress)
        {
            return PingServerAddressAndroid(serverAddress);
        }


        /// <summary>
        /// Asks for a yes/no confirmation and switches servers only when the result is true.
        /// </summary>
        void ShowConfirmAlter(string mEmqServerId)
        {
            Alert alert = new Alert("", Language.StringByID(MyInternationalizationString.IfConfirmSelectEmqRegion), Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
            alert.Show();
            // The handler is attached after Show, which works only if the alert raises its result
            // after later user input.
            alert.ResultEventHandler += (sender1, e1) =>
            {
                if (e1 == true)
                {
                    ConfirmSelectEmqRegion(mEmqServerId);
                }
            };
        }

        /// <summary>
        /// Sends the selected server Id with the login token, passing 60 as the timeout argument.
        /// On success it stores the Id on the logged-in user, disconnects any remote connection,
        /// reports success and leaves the page. On failure it only shows an alert.
        /// </summary>
        void ConfirmSelectEmqRegion(string mEmqServerId)
        {
            Application.RunOnMainThread(new Action(delegate ()
            {
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.SwitchingServers));
            }));
            Task.Run(new Action(delegate ()
            {
                ConfirmSelectEmqRegionRequestObj mConfirmSelectEmqRegionRequestObj = new ConfirmSelectEmqRegionRequestObj
                {
                    LoginAccessToken = MainPage.LoginUser.LoginTokenString,
                    EmqServerId = mEmqServerId
                };
                string requestBody = JsonConvert.SerializeObject(mConfirmSelectEmqRegionRequestObj);
                ResponsePackNew mResponsePackNew = MainPage.RequestHttpsNew(API.ConfirmSelectEmqRegion, requestBody, "", 60, "POST");
                if (mResponsePackNew.StateCode.ToUpper() == "SUCCESS")
                {
                    // The new Id is stored before the disconnect, so anything that reads
                    // LoginUser.EmqServerId afterwards sees the new server.
                    MainPage.LoginUser.EmqServerId = mEmqServerId;
                    if (CommonPage.IsRemote)
                    {
                        // Drops the open remote connection only when the app is in remote mode.
                        MqttCommon.DisConnectRemote("SelectEmqRegionSuccess", true);
                    }
                    Application.RunOnMainThread(new Action(delegate ()
                    {
                        new Alert("", Language.StringByID(MyInternationalizationString.SelectEmqRegionSuccess), Language.StringByID(MyInternationalizationString.Close)).Show();
                        UserMiddle.SettingPageView.PageIndex = UserMiddle.SettingPageView.ChildrenCount - 2;
                    }));
                }
                else
                {
                    Application.RunOnMainThread(new Action(delegate ()
                    {

                        new Alert("", Language.StringByID(MyInternationalizationString.SelectEmqRegionFail), Language.StringByID(MyInternationalizationString.Close)).Show();
                    }));
                }
                Application.RunOnMainThread(new Action(delegate ()
                {
                    MainPage.Loading.Hide();
                }));

            }));

        }



        /// <summary>
        /// Opens a password dialog for the switch. The two buttons are each 250 wide, side by side,
        /// with a 2-unit gap inside the 500-wide frame. Confirm calls ConfirmSelectEmqRegion only
        /// when the trimmed input equals a fixed string.
        /// </summary>
        void ShowConfirmDialog(string mEmqServerId)
        {
            Dialog dialog = new Dialog();
            FrameLayout mFrameLayout;
            dialog.AddChidren(mFrameLayout = new FrameLayout
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(400),
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                BackgroundColor = SkinStyle.Current.DialogColor,
                Gravity = Gravity.HCenter,
            });

            Button btnTitle;
            mFrameLayout.AddChidren(btnTitle = new Button
            {
                Height = Application.GetRealHeight(80),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.SelectServer,
                TextColor = SkinStyle.Current.DialogTextColor
            });

            TextView mTVHint;

            mFrameLayout.AddChidren(mTVHint = new TextView
            {
                X = Application.GetRealWidth(50),
                Y = btnTitle.Bottom,
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(120),
                TextColor = SkinStyle.Current.TextColor,
                TextID = MyInternationalizationString.ConfirmSwitchingServer,
                Enable = false,
                TextSize = 14,
                IsMoreLines = true
            });

            mTVHint.IsMoreLines = true;

            EditText etPw = new EditText
            {
                X = Application.GetRealWidth(50),
                Y = mTVHint.Bottom + Application.GetRealHeight(10),
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(70),
                TextColor = SkinStyle.Current.TextColor,
                Radius = 5,
                BorderColor = SkinStyle.Current.BorderColor,
                BorderWidth = 1,
                SecureTextEntry = true
            };

            mFrameLayout.AddChidren(etPw);

            FrameLayout mButtonFrame;

            mFrameLayout.AddChidren(mButtonFrame = new FrameLayout
            {
                Y = Application.GetRealHeight(312),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.Black50Transparent
            });

            Button btnClose = new Button
            {
                Width = Application.GetRealWidth(250),
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.DialogTextColor,
                TextID = MyInternationalizationString.Close,
                BackgroundColor = SkinStyle.Current.DialogTitle
            };
            mButtonFrame.AddChidren(btnClose);
            btnClose.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                dialog.Close();
            };

            Button btnConfirm = new Button
            {
                X = Application.GetRealWidth(252),
                Width = Application.GetRealWidth(250),
                TextColor = SkinStyle.Current.DialogTextColor,
                TextID = MyInternationalizationString.confirm,
                BackgroundColor = SkinStyle.Current.DialogTitle,
                TextAlignment = TextAlignment.Center
            };
            mButtonFrame.AddChidren(btnConfirm);
            btnConfirm.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                String password = etPw.Text.Trim();
                // Empty or whitespace-only input is ignored silently and the dialog stays open.
                if (string.IsNullOrEmpty(password))
                {
                    return;
                }
                if (password != "<ADMIN_PASSWORD>")
                {
                    // A wrong password shows an alert and keeps the dialog open so the user can
                    // try again.
                    new Alert("", Language.StringByID(MyInternationalizationString.PasswordIsError), Language.StringByID(MyInternationalizationString.Close)).Show();
                    return;
                }
                // The dialog is closed before the switch so that it does not stay over the loading
                // spinner.
                dialog.Close();
                ConfirmSelectEmqRegion(mEmqServerId);
            };
            dialog.Show();
        }


        /// <summary>
        /// Starts an automatic selection only when no server Id is set; otherwise it does nothing.
        /// </summary>
        public static void CheckIfAutoSelectServer(string mEmqServerId)
        {
            if (string.IsNullOrEmpty(mEmqServerId))
            {
                Utlis.WriteLine("ConfirmSelectEmqRegion");
                GetServerListAndAutoSelect();
            }

        }


        /// <summary>
        /// Does the same list request as GetServerList but shows nothing. If no server is marked
        /// current, it pings the others and confirms the fastest one.
        /// </summary>
        static void GetServerListAndAutoSelect()
        {


            Task.Run(new Action(delegate ()
            {


                BaseRequestObj mBaseRequestObj = new BaseRequestObj
                {
                    LoginAccessToken = MainPage.LoginUser.LoginTokenString
                };
                string requestBody = JsonConvert.SerializeObject(mBaseRequestObj);
                ResponsePackNew mResponsePackNew = MainPage.RequestHttpsNew(API.GetAllRegionEmqServerList, requestBody, "", 10, "POST");
                if (mResponsePackNew.StateCode.ToUpper() == "SUCCESS")
                {
                    List<EmqServerInfoRes> mEmqServerList = JsonConvert.DeserializeObject<List<EmqServerInfoRes>>(mResponsePackNew.ResponseData.ToString());


                    // Lists with zero or one server are left unchanged.
                    if (mEmqServerList != null && mEmqServerList.Count > 1)
                    {
                        string mEmqServerId = "";
                        // The starting value of 3000 is above the 2000 that a failed ping returns,
                        // so the first server checked always becomes the choice. Later servers
                        // replace it only with a strictly lower time: delays 2000, 80 and 80 pick
                        // the second server.
                        long mSpeed = 3000;
                        bool IsHaveCurrentSelect = false;
                        foreach (EmqServerInfoRes mServerInfo in mEmqServerList)
                        {
                            // The current server is not pinged; its presence alone stops the
                            // automatic switch below.
                            if (mServerInfo.IsCurrentSelect)
                            {
                                IsHaveCurrentSelect = true;
                                continue;
                            }

                            long mTime = PingServerAddress(mServerInfo.EmqDomainOrIp);
                            if (mTime < mSpeed)
                            {
                                mSpeed = mTime;
                                mEmqServerId = mServerInfo.Id;
                            }
                            Thread.Sleep(100);
                        }
                        // A switch is sent only when no server was marked current.
                        if (IsHaveCurrentSelect == false)
                        {
                            ConfirmSelectEmqRegionRequestObj mConfirmSelectEmqRegionRequestObj = new ConfirmSelectEmqRegionRequestObj
                            {
                                LoginAccessToken = MainPage.LoginUser.LoginTokenString,
                                EmqServerId = mEmqServerId
                            };
                            string requestBody1 = JsonConvert.SerializeObject(mConfirmSelectEmqRegionRequestObj);
                            // This confirm call passes 10 as the timeout argument, where the
                            // user-driven switch passes 60.
                            ResponsePackNew mResponsePackNew1 = MainPage.RequestHttpsNew(API.ConfirmSelectEmqRegion, requestBody1, "", 10, "POST");
                            if (mResponsePackNew1.StateCode.ToUpper() == "SUCCESS")
                            {
                                MainPage.LoginUser.EmqServerId = mEmqServerId;
                                // As in ConfirmSelectEmqRegion, the remote connection is dropped
                                // only in remote mode.
                                if (CommonPage.IsRemote)
                                {
                                    MqttCommon.DisConnectRemote("SelectEmqRegionSuccess", true);
                                }

                            }
                        }
                    }
                }
            }));
        }
    }
}
