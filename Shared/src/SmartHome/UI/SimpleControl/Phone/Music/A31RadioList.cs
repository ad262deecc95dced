/*
 * Shows one level of a radio directory as a scrolling page and starts playback of a chosen station
 * on the speaker. show renders the entries of an Airable response. Playable entries become station
 * rows, and their details are collected into a list shared through a31.CnRadioInfoList. Other
 * entries become folder rows, which fetch the next level with credentials read from the
 * RadioConfig file and push another page of this type. Tapping a station clears the stack of
 * directory pages and opens the play page. Off the main thread it then calls pushList, which
 * resolves the stream address through GetPlayUrl and posts a one-track CreateQueue request
 * followed by PlayQueueWithIndex to the device.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.Net;
using Shared.SimpleControl;
using Shared.SimpleControl.R;
using Shared.SimpleControl.Phone.Music;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
    /// <summary>
    /// Each instance is one directory level, and nested levels are stacked as siblings on
    /// MainPage.MainFrameLayout; the station tap handler relies on this to find and remove them by
    /// type.
    /// </summary>
    class A31RadioList : FrameLayout
    {
        /// <summary>
        /// 判断条目是否为可播放的电台、节目或曲目
        /// </summary>
        private bool isRadios(object[] ob)
        {
            // Returns true as soon as any element of the id array has the text radio, feed.episode
            // or track, and false for an empty array. Entries that pass this test are the only
            // ones counted into the station indexes in show.
            bool isHave = false;
            foreach (object o in ob)
            {
                if (o.ToString() == "radio")
                {
                    isHave = true;
                    break;
                }
                else if (o.ToString() == "feed.episode")
                {
                    isHave = true;
                    break;
                }
                else if (o.ToString() == "track")
                {
                    isHave = true;
                    break;
                }
            }

            return isHave;
        }

        /// <summary>
        /// currname is both the header title and the queue name that pushList later sends for any
        /// station tapped on this page.
        /// </summary>
        public void show(A31MusicModel a31, Airable airable, string currname)
        {
            this.AddChidren(new Button() { Height = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MainColor });
            FrameLayout top = new FrameLayout() { Height = Application.GetRealHeight(90), Y = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MainColor };
            this.AddChidren(top);
            Button name = new Button() { Text = currname };
            top.AddChidren(name);
            Button home = new Button() { Width = Application.GetRealWidth(154), Height = Application.GetRealHeight(90), X = Application.GetRealWidth(486), Gravity = Shared.Gravity.CenterVertical, UnSelectedImagePath = MainPage.LogoString };
            top.AddChidren(home);

            Button back = new Button() { Width = Application.GetRealWidth(82), Height = Application.GetRealHeight(89), X = Application.GetRealWidth(10), Gravity = Shared.Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/HomepageBack.png" };
            top.AddChidren(back);

            // Back reacts on press rather than release and removes only this page, so earlier
            // directory levels stay stacked beneath it.
            back.MouseDownEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
            };
            VerticalScrolViewLayout middle = new VerticalScrolViewLayout();
            middle.Y = top.Bottom;
            // The list fills the screen below the 36-unit strip and the 90-unit bar, hence
            // DesignHeight - 126.
            middle.Height = Application.GetRealHeight(Application.DesignHeight - 126);
            middle.BackgroundColor = 0xFF2F2F2F;
            this.AddChidren(middle);
            // The header is already built, so a null response, content or entry list still leaves
            // a page with a working back button and an empty list.
            if (airable == null)
            {
                return;
            }
            if (airable.content == null)
            {
                return;
            }
            if (airable.content.entries == null)
            {
                return;
            }
            // i counts station rows only, so it equals each station's position in radioList;
            // folder rows do not advance it. Example: entries folder, radio, track give the two
            // stations tags 0 and 1.
            int i = 0;
            // Each level keeps its own station list; opening a sub-directory replaces
            // CnRadioInfoList, so a tapped station puts its level's list back before pushList.
            List<MusicInfo> radioList = new List<MusicInfo>();
            a31.CnRadioInfoList = radioList;
            foreach (Airable radio in airable.content.entries)
            {
                if (isRadios(radio.id))
                {
                    a31.CnRadioInfoList.Add(new MusicInfo { URL = radio.url ,Title = radio.title});
                    RowLayout rowsong = new RowLayout { Height = Application.GetRealHeight(100) };
                    middle.AddChidren(rowsong);
                    Button songImage = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(61), X = Application.GetRealWidth(20), Gravity = Gravity.CenterVertical, Radius = (uint)Application.GetRealHeight(4), UnSelectedImagePath = "MusicIcon/musicplay1.png" };
                    rowsong.AddChidren(songImage);
                    Button radioname = new Button
                    {
                        Width = Application.GetRealWidth(400),
                        Text = radio.title,
                        TextAlignment = TextAlignment.LeftCenter,
                        X = Application.GetRealWidth(130),
                        Tag = i++
                    };
                    rowsong.AddChidren(radioname);
                    radioname.MouseUpEventHandler += (sender, e) =>
                    {
                        // The row is highlighted at once, and the teardown is deferred by at least
                        // 10 ms and posted back to the main thread.
                        rowsong.BackgroundColor = 0xFFFE5E00;
                        Task.Run(() =>
                        {
                            Thread.Sleep(10);
                            Application.RunOnMainThread(() =>
                            {
                                // Walks down from the topmost child and removes only the
                                // contiguous run of directory pages, stopping at the first view of
                                // another type. Example: [X, P1, P2, P3, L1, L2] loses L2 and L1
                                // here, the three RemoveAt calls below drop P3, P2 and P1, and [X]
                                // is left before the play page is added.
                                for (int j = MainPage.MainFrameLayout.ChildrenCount - 1; j >= 0; j--)
                                {
                                    View v = MainPage.MainFrameLayout.GetChildren(j);
                                    if (v.GetType() != typeof(A31RadioList))
                                        break;

                                    v.RemoveFromParent();
                                }

                                // These three calls require at least three views to remain under
                                // the directory pages; with fewer, the index passed to RemoveAt
                                // goes negative.
                                MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                                MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                                MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                                A31PlayMusicPage ac = new A31PlayMusicPage();
                                MainPage.MainFrameLayout.AddChidren(ac);
                                // The play page gets an empty list, and the station title reaches
                                // it through a31.A31PlayStatus instead.
                                ac.Show(new List<MusicInfo>());
                                a31.A31PlayStatus.Title = radioname.Text;
                                a31.CnRadioInfoList = radioList;
                                // pushList makes blocking network calls, so it runs on a worker
                                // thread; radioname.Tag is the boxed station index.
                                Task.Run(() =>
                                {
                                    pushList(a31, radioname.Tag, currname);
                                });
                            });
                        });
                    };
                }
                else
                {
                    // Entries titled 搜索 or Suche get no row at all.
                    if (radio.title == "搜索" || radio.title == "Suche")
                        continue;

                    RowLayout rowsong = new RowLayout { Height = Application.GetRealHeight(100) };
                    middle.AddChidren(rowsong);
                    Button songimage = new Button { Width = Application.GetRealWidth(36), Height = Application.GetRealHeight(36), TextAlignment = TextAlignment.LeftCenter, X = Application.GetRealWidth(20), UnSelectedImagePath = "MusicIcon/radius.png", Gravity = Gravity.CenterVertical };
                    rowsong.AddChidren(songimage);
                    // On folder rows Tag holds the entry url rather than an index, and goradio
                    // reads it back to request the next level.
                    Button radioname = new Button { Width = Application.GetRealWidth(440), Gravity = Gravity.CenterVertical, Text = radio.title, X = Application.GetRealWidth(80), TextAlignment = TextAlignment.LeftCenter, Tag = radio.url };
                    rowsong.AddChidren(radioname);

                    Button next = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550) };
                    rowsong.AddChidren(next);
                    // Shared by the icon, the name and the arrow, so a tap anywhere on the row
                    // opens the folder. The config file is read and parsed on the UI thread before
                    // the loading indicator starts.
                    EventHandler<MouseEventArgs> goradio = (sender, e) =>
                    {
                        string json = Encoding.UTF8.GetString(FileUtils.ReadFile(RadioConfig.FileName));
                        RadioConfig radioConfig = JsonConvert.DeserializeObject<RadioConfig>(json);

                        MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                        Task.Run(() =>
                        {
                            Airable mstry = null;
                            // A second request is made only when the first returns null. Any
                            // exception is swallowed, and because mstry is assigned only by a
                            // returning call, an exception always leaves it null.
                            try
                            {
                                mstry = A31CommonLogin.ReadRadiohome(radioConfig.UserName, radioConfig.Passwrod, radioname.Tag.ToString());
                                if (mstry == null)
                                {
                                    mstry = A31CommonLogin.ReadRadiohome(radioConfig.UserName, radioConfig.Passwrod, radioname.Tag.ToString());
                                }
                            }
                            catch
                            {

                            }
                            finally
                            {
                                // The finally block always pushes a new level, so a failed request
                                // still opens a page, which show leaves empty apart from its
                                // header.
                                Application.RunOnMainThread(() =>
                                {
                                    MainPage.Loading.Hide();
                                    A31RadioList im = new A31RadioList();
                                    MainPage.MainFrameLayout.AddChidren(im);
                                    im.show(a31, mstry, radioname.Text);
                                });
                            }
                        });
                    };
                    songimage.MouseUpEventHandler += goradio;
                    radioname.MouseUpEventHandler += goradio;
                    next.MouseUpEventHandler += goradio;
                }
            }
        }
        /// <summary>
        /// Resolves a station url in up to three blocking requests: the entry itself, then its
        /// first stream's url with one retry. An entry without streams returns its own url, and an
        /// empty string is returned when the last request made gives null.
        /// </summary>
        public static string GetPlayUrl(string url)
        {
            string json1 = Encoding.UTF8.GetString(FileUtils.ReadFile(RadioConfig.FileName));
            RadioConfig config = JsonConvert.DeserializeObject<RadioConfig>(json1);

            Airable mis = A31CommonLogin.ReadRadiohome(config.UserName, config.Passwrod, url);
            if (mis != null && mis.streams != null)
            {
                string streamUrl = mis.streams[0].url;
                mis = A31CommonLogin.ReadRadiohome(config.UserName, config.Passwrod, streamUrl);
                if (mis == null)
                {
                    mis = A31CommonLogin.ReadRadiohome(config.UserName, config.Passwrod, streamUrl);
                }
            }

            if (mis == null)
            {
                return "";
            }

            return mis.url;
        }

        /// <summary>
        /// Sends two SOAP requests to the device: CreateQueue with a one-track playlist named
        /// listName, then PlayQueueWithIndex to start track 1 of it. The PlayList XML travels as
        /// escaped text inside QueueContext, so every value inside it is escaped one level more
        /// than the element around it.
        /// </summary>
        public void pushList(A31MusicModel a31, object tag, string listName)
        {
            StringBuilder createstr = new StringBuilder();
            createstr.AppendLine(@"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?>");
            createstr.AppendLine(@"<s:Envelope s:encodingStyle=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/"">");
            createstr.AppendLine(@"<s:Body>");
            createstr.AppendLine(@"<u:CreateQueue xmlns:u=""urn:schemas-wiimu-com:service:PlayQueue:1"">");
            createstr.AppendLine(@"<QueueContext>");
            createstr.AppendLine(@"&lt;?xml version=&quot;1.0&quot; ?&gt;");
            createstr.AppendLine(@"&lt;PlayList&gt;");
            // ListName sits in the once-escaped PlayList, so it is escaped twice; parsing the SOAP
            // body removes one level and parsing PlayList removes the other. Example: a&b becomes
            // a&amp;amp;b.
            createstr.AppendLine(@"&lt;ListName&gt;" + SecurityElement.Escape(SecurityElement.Escape(listName)) + "&lt;/ListName&gt;");
            createstr.AppendLine(@"&lt;ListInfo&gt;");
            createstr.AppendLine(@"&lt;SourceName&gt;&lt;/SourceName&gt;");
            createstr.AppendLine(@"&lt;TrackNumber&gt;1&lt;/TrackNumber&gt;");
            createstr.AppendLine(@"&lt;SearchUrl&gt;searchurl&lt;/SearchUrl&gt;");
            createstr.AppendLine(@"&lt;/ListInfo&gt;");
            createstr.AppendLine(@"&lt;Tracks&gt;");
            // tag is the row index set in show, into the list of the tapped station's level.
            MusicInfo mi = a31.CnRadioInfoList[int.Parse(tag.ToString())];
            // GetPlayUrl blocks on the network, and whatever it returns, even an empty string, is
            // written into both URL and res.
            string playurl = GetPlayUrl(mi.URL);
            createstr.AppendLine(@"&lt;Track" + 1 + "&gt;");
            createstr.AppendLine(@"&lt;URL&gt;" + playurl + "&lt;/URL&gt;");
            createstr.AppendLine(@"&lt;Source&gt;&lt;/Source&gt;");
            createstr.AppendLine(@"&lt;Metadata&gt;");
            // DIDL-Lite metadata sits inside the escaped PlayList, so it is escaped twice
            // (&amp;lt; becomes &lt; then <).
            createstr.AppendLine(@"&amp;lt;DIDL-Lite xmlns:dc=&amp;quot;http://purl.org/dc/elements/1.1/&amp;quot; xmlns:upnp=&amp;quot;urn:schemas-upnp-org:metadata-1-0/upnp/&amp;quot; xmlns:song=&amp;quot;www.wiimu.com/song/&amp;quot; xmlns=&amp;quot;urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/&amp;quot;&amp;gt;");
            createstr.AppendLine(@"&amp;lt;upnp:class&amp;gt;object.item.audioItem.musicTrack&amp;lt;/upnp:class&amp;gt;");
            createstr.AppendLine(@"&amp;lt;item&amp;gt;");
            createstr.AppendLine(@"&amp;lt;song:bitrate&amp;gt;0&amp;lt;/song:bitrate&amp;gt;");
            createstr.AppendLine(@"&amp;lt;song:id&amp;gt;0&amp;lt;/song:id&amp;gt;");
            createstr.AppendLine(@"&amp;lt;song:singerid&amp;gt;0&amp;lt;/song:singerid&amp;gt;");
            createstr.AppendLine(@"&amp;lt;song:albumid&amp;gt;0&amp;lt;/song:albumid&amp;gt;");
            createstr.AppendLine(@"&amp;lt;res protocolInfo=&amp;quot;http-get:*:audio/mpeg:DLNA.ORG_PN=MP3;DLNA.ORG_OP=01;&amp;quot; duration=&amp;quot;1000&amp;quot;&amp;gt;" + playurl + "&amp;lt;/res&amp;gt;");
            // The title lies inside DIDL-Lite, one level deeper than ListName, so it is escaped
            // three times to match the &amp;lt; markup around it.
            createstr.AppendLine(@"&amp;lt;dc:title&amp;gt;" + SecurityElement.Escape(SecurityElement.Escape(SecurityElement.Escape(mi.Title))) + "&amp;lt;/dc:title&amp;gt;");
            createstr.AppendLine(@"&amp;lt;upnp:artist&amp;gt;TuneIn&amp;lt;/upnp:artist&amp;gt;");
            createstr.AppendLine(@"&amp;lt;upnp:album&amp;gt;&amp;lt;/upnp:album&amp;gt;");
            createstr.AppendLine(@"&amp;lt;upnp:albumArtURI&amp;gt;" + mi.Image + "&amp;lt;/upnp:albumArtURI&amp;gt;");
            createstr.AppendLine(@"&amp;lt;/item&amp;gt;");
            createstr.AppendLine(@"&amp;lt;/DIDL-Lite&amp;gt;");
            createstr.AppendLine(@"&lt;/Metadata&gt;");
            createstr.AppendLine(@"&lt;/Track" + 1 + "&gt;");
            createstr.AppendLine(@"&lt;/Tracks&gt;");
            createstr.AppendLine(@"&lt;/PlayList&gt;");
            createstr.AppendLine(@"</QueueContext>");
            createstr.AppendLine(@"</u:CreateQueue>");
            createstr.AppendLine(@"</s:Body>");
            createstr.AppendLine(@"</s:Envelope>");

            // sendMusicLists returns only after its request finishes or fails, and it swallows
            // failures, so the play request below is sent in either case.
            sendMusicLists(a31.IPAddress, a31.Port, "CreateQueue", createstr.ToString());

            StringBuilder play = new StringBuilder();
            play.AppendLine(@"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?>");
            play.AppendLine(@"<s:Envelope s:encodingStyle=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/"">");
            play.AppendLine(@"<s:Body>");
            play.AppendLine(@"<u:PlayQueueWithIndex xmlns:u=""urn:schemas-wiimu-com:service:PlayQueue:1"">");
            // QueueName is a direct SOAP element, so one escape is enough here; once both are
            // unescaped it equals the ListName sent in CreateQueue.
            play.AppendLine(@"<QueueName>" + SecurityElement.Escape(listName) + "</QueueName>");
            play.AppendLine(@"<Index>" + 1 + "</Index>");
            play.AppendLine(@"</u:PlayQueueWithIndex>");
            play.AppendLine(@"</s:Body>");
            play.AppendLine(@"</s:Envelope>");

            this.play(a31.IPAddress, a31.Port, play.ToString());
        }
        /// <summary>
        /// Posts a SOAP body to the device's PlayQueue1 control path, with the SOAPACTION header
        /// naming soapAction in the PlayQueue:1 service. The reply is decoded but not used, and any
        /// exception is dropped, so the caller learns nothing about success.
        /// </summary>
        void sendMusicLists(string ip, int port, string soapAction, string listInfo)
        {
            MyWebClient wc = new MyWebClient(5000);
            wc.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#" + soapAction + "\"");
            wc.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            try
            {
                byte[] result = wc.UploadData(new Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(listInfo));
                string ret = Encoding.UTF8.GetString(result, 0, result.Length);

            }
            catch
            {
            }
        }
        /// <summary>
        /// Sends the same kind of request as sendMusicLists, with the action fixed to
        /// PlayQueueWithIndex; the reply is ignored and errors are swallowed.
        /// </summary>
        private void play(string ip, int port, string info)
        {
            MyWebClient wc = new MyWebClient(5000);
            wc.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#PlayQueueWithIndex\"");
            wc.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            try
            {
                byte[] result = wc.UploadData(new Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(info));
                string ret = Encoding.UTF8.GetString(result, 0, result.Length);


            }
            catch
            {
            }


        }

    }
}
