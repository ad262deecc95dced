/*
 * Shows the stations that the login page loaded into a31.PanRadioInfoList, one row per station,
 * and starts playback of a tapped station. The header shows the part of the user name before '@',
 * and tapping it opens A31UserLogin with the same credentials. Tapping a station closes this page
 * along with the two views stacked beneath it, opens A31PlayMusicPage, and then sends a
 * PlayQueueWithIndex request named after the station title on a background thread.
 */
using Shared;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Shared.IO;
using Shared.Net;
using System.Collections.Generic;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
    using SimpleControl = Shared.SimpleControl;

    class A31PandoraList : FrameLayout
    {
        /// <summary>
        /// Set by show. It is the source of the rows, and the player whose title is updated on a
        /// tap.
        /// </summary>
        A31MusicModel currentMusiceA31;

        /// <summary>
        /// The list must be filled before this runs, because the rows are built once from its
        /// current contents and are not refreshed later.
        /// </summary>
        public void show(A31MusicModel a31, string TextUserName, string TextPasswrod)
        {
            currentMusiceA31 = a31;
            AddChidren(new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            });
            FrameLayout topframelayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            };
            this.AddChidren(topframelayout);

            Button pandoratext = new Button()
            {
                TextID = SimpleControl.R.MyInternationalizationString.PANDORA,
                TextColor = SkinStyle.Current.MusicTextColor
            };
            topframelayout.AddChidren(pandoratext);

            Button useremail = new Button()
            {
                Width = Application.GetRealWidth(260),
                Height = Application.GetRealHeight(50),
                X = Application.GetRealWidth(440),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                Text = TextUserName.Split('@')[0],
                TextColor = SkinStyle.Current.MusicTextColor
            };
            topframelayout.AddChidren(useremail);
            useremail.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
            {
                A31UserLogin a31UserLogin = new A31UserLogin();
                SimpleControl.MainPage.MainFrameLayout.AddChidren(a31UserLogin);
                a31UserLogin.show(a31, TextUserName, TextPasswrod);
            };

            Button back = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };
            topframelayout.AddChidren(back);
            back.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
            {
                this.RemoveFromParent();
            };
            VerticalScrolViewLayout verticalScrolViewLayout = new VerticalScrolViewLayout();
            // Placed directly under the top bar, which ends at 36 + 100 units, matching the
            // 136-unit height reduction.
            verticalScrolViewLayout.Y = topframelayout.Bottom;
            verticalScrolViewLayout.Height = Application.GetRealHeight(Application.DesignHeight - 136);
            verticalScrolViewLayout.BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout;
            this.AddChidren(verticalScrolViewLayout);

            for (int i = 0; i < currentMusiceA31.PanRadioInfoList.Count; i++)
            {
                RowLayout panLayout = new RowLayout()
                {
                    Height = Application.GetRealHeight(100),
                    LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                };
                verticalScrolViewLayout.AddChidren(panLayout);

                Button panimage = new Button()
                {
                    Width = Application.GetRealWidth(61),
                    Height = Application.GetRealHeight(61),
                    X = Application.GetRealWidth(20),
                    Gravity = Gravity.Left | Gravity.CenterVertical,
                    Radius = (uint)Application.GetRealHeight(6),
                    UnSelectedImagePath = File.Exists(currentMusiceA31.PanRadioInfoList[i].Image) ?
                        currentMusiceA31.PanRadioInfoList[i].Image : "MusicIcon/musicplay1.png"
                };
                panLayout.AddChidren(panimage);

                Button pansong = new Button()
                {
                    Text = currentMusiceA31.PanRadioInfoList[i].Title,
                    TextAlignment = TextAlignment.Left,
                    X = Application.GetRealWidth(100),
                    TextColor = SkinStyle.Current.MusicTextColor
                };
                panLayout.AddChidren(pansong);
                // Each handler captures its own panLayout and pansong, so a tap acts on the row
                // that was tapped.
                pansong.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {

                    panLayout.BackgroundColor = 0xfffe5e00;
                    Task.Run(() =>
                    {
                        // The short delay lets the highlight colour draw before the page is torn
                        // down.
                        Thread.Sleep(50);
                        Application.RunOnMainThread(() =>
                        {
                            // Removes the two views directly beneath this page, then the page
                            // itself. With parent children [..., A, B, this] and count n, the
                            // first call removes index n-3 (A). The count is then n-1, so index
                            // n-3 now holds B, which the second call removes.
                            Parent.RemoveAt(Parent.ChildrenCount - 3);
                            Parent.RemoveAt(Parent.ChildrenCount - 2);
                            RemoveFromParent();
                            Shared.SimpleControl.Phone.Music.A31PlayMusicPage a31PlayMusicPage = new Shared.SimpleControl.Phone.Music.A31PlayMusicPage();
                            SimpleControl.MainPage.MainFrameLayout.AddChidren(a31PlayMusicPage);
                            // The play page starts with an empty track list, and only the status
                            // title is set from the station name.
                            a31PlayMusicPage.Show(new System.Collections.Generic.List<MusicInfo>());
                            a31.A31PlayStatus.Title = pansong.Text;
                            var tag = pansong.Text;
                            // The network call runs off the main thread so the new page is not
                            // blocked. Failures are swallowed inside play.
                            Task.Run(() =>
                            {
                                pushList(a31, tag);
                            });
                        });
                    });
                };
            }
        }
        /// <summary>
        /// The station's display title is used as the queue name. It is XML-escaped once and played
        /// from index 1.
        /// </summary>
        public void pushList(A31MusicModel a31, string listName)
        {
            StringBuilder st = new StringBuilder();
            st.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
            st.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            st.AppendLine("<s:Body>");
            st.AppendLine("<u:PlayQueueWithIndex xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            st.AppendLine("<QueueName>" + System.Security.SecurityElement.Escape(listName ?? "") + "</QueueName>");
            st.AppendLine("<Index>1</Index>");
            st.AppendLine("</u:PlayQueueWithIndex>");
            st.AppendLine("</s:Body>");
            st.AppendLine("</s:Envelope>");
            play(a31.IPAddress, a31.Port, st.ToString());
        }

        /// <summary>
        /// Posts the envelope to the player's PlayQueue1 control URL and discards both the response
        /// and any exception.
        /// </summary>
        void play(string ip, int port, string info)
        {
            MyWebClient web = new MyWebClient();
            web.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#PlayQueueWithIndex\"");
            web.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            try
            {
                var bytes = web.UploadData(new Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"),
                    "POST", Encoding.UTF8.GetBytes(info));
                var response = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
            catch
            {
            }
        }
    }
}
