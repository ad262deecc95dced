/*
 * Shows the entries of one Tidal listing as playable track rows and turns a chosen track into a
 * play queue on the A31 player in A31MusicModel.Current. Show lists every Tidal.TempMusicInfoList
 * entry whose Tag equals the path and starts a static reader thread that passes each entry to
 * Tidal.ReadRealUrl. A tap clears the stacked pages, opens A31PlayMusicPage and calls
 * tidalpushList. That method stops the reader and builds a SOAP CreateQueue request from the
 * tracks whose URL no longer starts with the AirableUrl prefix. It asks the player to play the
 * tapped track by index, then keeps resolving the rest, re-sending the whole queue each time one
 * resolves. Both requests are POSTed to the player's PlayQueue control endpoint at its address and
 * port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared;
using Shared.Net;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone.Music;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
    class A31NewPage : FrameLayout
    {
        /// <summary>
        /// Static, so one reader slot is shared by all instances. Each Show replaces the reference,
        /// and RemoveFromParent or tidalpushList abort whichever reader it holds at that moment.
        /// </summary>
        static System.Threading.Thread readThread = null;

        /// <summary>
        /// Aborts the shared reader after detaching the page. On runtimes where Thread.Abort throws
        /// PlatformNotSupportedException, the exception is ignored and the reader runs to the end
        /// of its list.
        /// </summary>
        public override void RemoveFromParent()
        {
            base.RemoveFromParent();
            if (readThread != null && readThread.IsAlive)
            {
                try { readThread.Abort(); } catch (System.PlatformNotSupportedException) { }
            }
        }

        /// <summary>
        /// path selects entries by Tag, and listname is the upper-cased header title, so it must
        /// not be null. The header, back button and 136-unit scroll offset follow the same layout
        /// as A31GenresListPage.
        /// </summary>
        public void Show(string path, string listname)
        {
            AddChidren(new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            });

            var f1 = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            };
            AddChidren(f1);

            var t = new Button()
            {
                Text = listname.ToUpper(),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            f1.AddChidren(t);

            Button devBtn = new Button()
            {
                Width = Application.GetMinRealAverage(60),
                Height = Application.GetMinRealAverage(80),
                X = Application.GetRealWidth(535),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/seekdevice.png"
            };
            devBtn.MouseUpEventHandler += (sender, e) =>
            {
                
            };

            Button backBtn = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };
            f1.AddChidren(backBtn);
            backBtn.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };

            var allLayout = new VerticalScrolViewLayout()
            {
                Y = f1.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 136),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout
            };
            AddChidren(allLayout);

            var f = new FrameLayout
            {
                Height = Application.GetRealHeight(96)
            };
     

            var trackTitle = new Button
            {
                Width = Application.GetRealWidth(300),
                X = Application.GetRealWidth(30),
                TextAlignment = TextAlignment.Left,
                Text = "TRACKS"
            };
  

            var moreBtn = new Button
            {
                Width = Application.GetRealWidth(200),
                X = Application.GetRealWidth(420),
                Text = "More"
            };
            moreBtn.MouseUpEventHandler += (sender, e) =>
            {
                
            };



            var seekBtn = new Button()
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                TextAlignment = TextAlignment.Left,
                X = Application.GetRealWidth(550),
                Gravity = Gravity.CenterVertical
            };
       



            var f2 = new FrameLayout()
            {
                Height = Application.GetRealHeight(4),
                BackgroundColor = 0xFF121212
            };

            // There is no IsDirectory filter here, so every entry with this Tag becomes a track
            // row. The same list is the queue source on a tap and the reader thread's work list.
            List<MusicInfo> list = Tidal.TempMusicInfoList.FindAll(obj => obj.Tag.ToString() == path);
            for (int i = 0; i < list.Count; i++)
            {
                MusicInfo listmusicInfo = list[i];
                var row = new RowLayout()
                {
                    Height = Application.GetRealHeight(100),
                    LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
                    Y = f2.Bottom
                };
                allLayout.AddChidren(row);
                // Image is shown only when it names an existing local file; otherwise the default
                // icon is used.
                var imageBtn = new Button()
                {
                    Width = Application.GetRealWidth(61),
                    Height = Application.GetRealHeight(61),
                    X = Application.GetRealWidth(20),
                    Gravity = Gravity.CenterVertical,
                    Radius = (uint)Application.GetRealHeight(4),
                    UnSelectedImagePath = File.Exists(listmusicInfo.Image) ? listmusicInfo.Image : "MusicIcon/musicplay1.png",
                    Tag = listmusicInfo
                };
                row.AddChidren(imageBtn);

                var listmusic = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),
                    Text = listmusicInfo.Title,
                    TextAlignment = TextAlignment.CenterVertical,
                    X = Application.GetRealWidth(100),
                    Tag = listmusicInfo,
                    TextColor = SkinStyle.Current.MusicTextColor
                };

                row.AddChidren(listmusic);

                var artist = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),
                    TextAlignment = TextAlignment.Left,
                    X = Application.GetRealWidth(100),
                    Y = listmusic.Bottom,
                    Text = listmusicInfo.Artist,
                    Tag = listmusicInfo,
                    TextColor = SkinStyle.Current.MusicArtistTextColor
                };

                row.AddChidren(artist);

                // Highlights the row, then on the main thread removes every A31NewPage from the
                // top of MainFrameLayout down to the first child of another type, and then removes
                // the next three topmost children. It adds A31PlayMusicPage with an empty list,
                // sets the status title from the row, and runs tidalpushList with the tapped track
                // and this page's whole list on a background task.
                EventHandler<MouseEventArgs> mouseUpFunc = (sender, e) =>
                {
                    row.BackgroundColor = 0xFFFE5E00;
                    Task.Run(() =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            // Counting down from the last child means each removal leaves the
                            // indices still to be visited unchanged.
                            for (int k = Shared.SimpleControl.MainPage.MainFrameLayout.ChildrenCount - 1; 0 <= k; k--)
                            {
                                View item = Shared.SimpleControl.MainPage.MainFrameLayout.GetChildren(k);
                                if (item.GetType() != typeof(A31NewPage))
                                {
                                    break;
                                }
                                item.RemoveFromParent();
                            }

                            // Each RemoveAt re-reads ChildrenCount, so these three calls strip
                            // whichever three children are topmost after the loop.
                            Shared.SimpleControl.MainPage.MainFrameLayout.RemoveAt(Shared.SimpleControl.MainPage.MainFrameLayout.ChildrenCount - 1);
                            Shared.SimpleControl.MainPage.MainFrameLayout.RemoveAt(Shared.SimpleControl.MainPage.MainFrameLayout.ChildrenCount - 1);
                            Shared.SimpleControl.MainPage.MainFrameLayout.RemoveAt(Shared.SimpleControl.MainPage.MainFrameLayout.ChildrenCount - 1);
                            var playPage = new Shared.SimpleControl.Phone.Music.A31PlayMusicPage();
                            Shared.SimpleControl.MainPage.MainFrameLayout.AddChidren(playPage);
                            playPage.Show(new List<MusicInfo>());

                            A31MusicModel.Current.A31PlayStatus.Title = listmusic.Text;
                            Task.Run(() =>
                            {
                                tidalpushList(listmusic.Tag as MusicInfo, list);
                            });
                        });
                    });
                };
                imageBtn.MouseUpEventHandler += mouseUpFunc;
                listmusic.MouseUpEventHandler += mouseUpFunc;
                artist.MouseUpEventHandler += mouseUpFunc;
            }
            // Passes the entries to ReadRealUrl in list order. tidalpushList aborts this thread
            // when a track is tapped, before it starts its own lookups.
            readThread = new System.Threading.Thread(() =>
            {
                for (int i = 0; i < list.Count; i++)
                {
                    Shared.SimpleControl.Phone.Music.Tidal.ReadRealUrl(list[i]);
                }
            });
            readThread.Start();
        }

        /// <summary>
        /// Builds a CreateQueue SOAP request whose QueueContext holds an inner PlayList document,
        /// written already escaped. The queue is named tidal, TrackNumber equals the list count,
        /// and tracks appear as Track1 to TrackN in list order. The URL sits one escape level in
        /// and is escaped twice; the DIDL-Lite fields sit one level deeper and are escaped three
        /// times. An empty list still sends a request with TrackNumber 0.
        /// </summary>
        static void pushMusicList(List<MusicInfo> musicList)
        {
            StringBuilder list = new StringBuilder();
            list.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
            list.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            list.AppendLine("<s:Body>");
            list.AppendLine("<u:CreateQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            list.AppendLine("<QueueContext>");
            list.AppendLine("&lt;?xml version=&quot;1.0&quot; ?&gt;");
            list.AppendLine("&lt;PlayList&gt;");
            list.AppendLine("&lt;ListName&gt;tidal&lt;/ListName&gt;");
            list.AppendLine("&lt;ListInfo&gt;");
            list.AppendLine("&lt;SourceName&gt;Tidal&lt;/SourceName&gt;");
            list.AppendLine("&lt;TrackNumber&gt;" + musicList.Count.ToString() + "&lt;/TrackNumber&gt;");
            list.AppendLine("&lt;SearchUrl&gt;searchurl&lt;/SearchUrl&gt;");
            list.AppendLine("&lt;/ListInfo&gt;");
            list.AppendLine("&lt;Tracks&gt;");
            // i starts at 1 so that element names begin at Track1, while musicList[i - 1] keeps
            // list access zero-based.
            for (int i = 1; i <= musicList.Count; i++)
            {
                MusicInfo info = musicList[i - 1];
                list.AppendLine("&lt;Track" + i.ToString() + "&gt;");
                list.AppendLine("&lt;URL&gt;" + escapeText(info.URL, 2) + "&lt;/URL&gt;");
                list.AppendLine("&lt;Source&gt;Tidal&lt;/Source&gt;");
                list.AppendLine("&lt;Metadata&gt;");
                // The DIDL-Lite metadata sits inside the escaped QueueContext, so it is escaped
                // twice (&amp;lt; turns into &lt; and then <).
                list.AppendLine("&amp;lt;DIDL-Lite xmlns:dc=&amp;quot;http://purl.org/dc/elements/1.1/&amp;quot; xmlns:upnp=&amp;quot;urn:schemas-upnp-org:metadata-1-0/upnp/&amp;quot; xmlns:song=&amp;quot;www.wiimu.com/song/&amp;quot; xmlns=&amp;quot;urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/&amp;quot;&amp;gt;");
                list.AppendLine("&amp;lt;upnp:class&amp;gt;object.item.audioItem.musicTrack&amp;lt;/upnp:class&amp;gt;");
                list.AppendLine("&amp;lt;item&amp;gt;");
                list.AppendLine("&amp;lt;song:bitrate&amp;gt;0&amp;lt;/song:bitrate&amp;gt;");
                list.AppendLine("&amp;lt;song:id&amp;gt;0&amp;lt;/song:id&amp;gt;");
                list.AppendLine("&amp;lt;song:singerid&amp;gt;0&amp;lt;/song:singerid&amp;gt;");
                list.AppendLine("&amp;lt;song:albumid&amp;gt;0&amp;lt;/song:albumid&amp;gt;");
                list.AppendLine("&amp;lt;res protocolInfo=&amp;quot;http-get:*:audio/mpeg:DLNA.ORG_PN=MP3;DLNA.ORG_OP=01;&amp;quot; duration=&amp;quot;1000&amp;quot;&amp;gt;" + escapeText(info.URL, 3) + "&amp;lt;/res&amp;gt;");
                list.AppendLine("&amp;lt;dc:title&amp;gt;" + escapeText(info.Title, 3) + "&amp;lt;/dc:title&amp;gt;");
                list.AppendLine("&amp;lt;upnp:artist&amp;gt;" + escapeText(info.Artist, 3) + "&amp;lt;/upnp:artist&amp;gt;");
                list.AppendLine("&amp;lt;upnp:album&amp;gt;&amp;lt;/upnp:album&amp;gt;");
                list.AppendLine("&amp;lt;upnp:albumArtURI&amp;gt;" + escapeText(info.Image, 3) + "&amp;lt;/upnp:albumArtURI&amp;gt;");
                list.AppendLine("&amp;lt;/item&amp;gt;");
                list.AppendLine("&amp;lt;/DIDL-Lite&amp;gt;");
                list.AppendLine("&lt;/Metadata&gt;");
                list.AppendLine("&lt;/Track" + i.ToString() + "&gt;");
            }
            list.AppendLine("&lt;/Tracks&gt;");
            list.AppendLine("&lt;/PlayList&gt;");
            list.AppendLine("</QueueContext>");
            list.AppendLine("</u:CreateQueue>");
            list.AppendLine("</s:Body>");
            list.AppendLine("</s:Envelope>");
            sendMusicLists(A31MusicModel.Current.IPAddress, A31MusicModel.Current.Port, "CreateQueue", list.ToString());
        }

        /// <summary>
        /// Escapes XML markup characters the given number of times, once per nesting level.
        /// </summary>
        private static string escapeText(string s, int times)
        {
            // A null field, such as a missing Image or Artist, becomes an empty element instead of
            // throwing.
            if (s == null)
            {
                return string.Empty;
            }
            // & is replaced first in each pass, so the & of entities created later in the same
            // pass is not escaped again; across passes it is. For example, "a<b" becomes "a&lt;b"
            // after one pass and "a&amp;lt;b" after two.
            for (int n = 0; n < times; n++)
            {
                s = s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
            }
            return s;
        }

        /// <summary>
        /// Static like readThread. It holds the background thread of the latest tidalpushList call,
        /// which the next call aborts before starting its own.
        /// </summary>
        static System.Threading.Thread thread = null;
        /// <summary>
        /// Stops the page reader and any earlier push thread, then resolves the tapped track,
        /// calling ReadRealUrl a second time if its URL still starts with the AirableUrl prefix.
        /// Tracks already off that prefix form the first queue, which is pushed and played at once.
        /// The rest are resolved on a new thread and appended one at a time, and each addition
        /// re-sends the whole queue. Every tidallist entry needs a non-null URL, since StartsWith
        /// is called on each one.
        /// </summary>
        public static void tidalpushList(MusicInfo musicInfo, List<MusicInfo> tidallist)
        {
            if (readThread != null && readThread.IsAlive)
            {
                try { readThread.Abort(); } catch (System.PlatformNotSupportedException) { }
                readThread = null;
            }
            if (thread != null && thread.IsAlive)
            {
                try { thread.Abort(); } catch (System.PlatformNotSupportedException) { }
                thread = null;
            }
            Shared.SimpleControl.Phone.Music.Tidal.ReadRealUrl(musicInfo);
            if (musicInfo.URL.StartsWith(Shared.AppSettings.Get("AirableUrl", "https://meta.airable.io")))
            {
                Shared.SimpleControl.Phone.Music.Tidal.ReadRealUrl(musicInfo);
            }
            // FindAll keeps list order, so the first queue is the page order with the
            // still-unresolved entries left out.
            List<MusicInfo> musicList = tidallist.FindAll(obj => !obj.URL.StartsWith(Shared.AppSettings.Get("AirableUrl", "https://meta.airable.io")));
            pushMusicList(musicList);
            // The player index is 1-based, like the Track numbering, so a tapped track at
            // musicList index 2 sends Index 3. If the tapped track is still unresolved it is
            // missing from musicList, FindIndex returns -1, and Index 0 is sent.
            playMusicByIndex(musicList.FindIndex(obj => obj == musicInfo) + 1);
            // musicList is captured and grows inside this thread. Tracks resolved here go to the
            // end of the queue, after those resolved before the tap, so queue order can differ
            // from page order.
            thread = new System.Threading.Thread(obj =>
            {
                List<MusicInfo> infos = tidallist.FindAll(m => m.URL.StartsWith(Shared.AppSettings.Get("AirableUrl", "https://meta.airable.io")));
                for (int i = 0; i < infos.Count; i++)
                {
                    var j = infos[i];
                    Shared.SimpleControl.Phone.Music.Tidal.ReadRealUrl(j);
                    if (!j.URL.StartsWith(Shared.AppSettings.Get("AirableUrl", "https://meta.airable.io")))
                    {
                        musicList.Add(j);
                        pushMusicList(musicList);
                    }
                }
            });
            thread.Start();
        }

        /// <summary>
        /// Sends PlayQueueWithIndex for the queue named tidal, the same name pushMusicList writes
        /// as ListName, passing the index through unchanged.
        /// </summary>
        static void playMusicByIndex(int playIndex)
        {
            StringBuilder list = new StringBuilder();
            list.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
            list.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            list.AppendLine("<s:Body>");
            list.AppendLine("<u:PlayQueueWithIndex xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            list.AppendLine("<QueueName>tidal</QueueName>");
            list.AppendLine("<Index>" + playIndex.ToString() + "</Index>");
            list.AppendLine("</u:PlayQueueWithIndex>");
            list.AppendLine("</s:Body>");
            list.AppendLine("</s:Envelope>");
            play(A31MusicModel.Current.IPAddress, A31MusicModel.Current.Port, list.ToString());
        }

        /// <summary>
        /// POSTs the body to the player's /upnp/control/PlayQueue1 URL, with SOAPACTION set to the
        /// PlayQueue service URN followed by "#" and soapAction. The reply is decoded but not used,
        /// and any exception is caught and dropped, so callers get no sign of failure.
        /// </summary>
        static void sendMusicLists(string ip, int port, string soapAction, string listInfo)
        {
            Shared.Net.MyWebClient client = new Shared.Net.MyWebClient(5000);
            client.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#" + soapAction + "\"");
            client.Headers.Add("CONTENT-TYPE", @"text/xml; charset=""utf-8""");
            try
            {
                byte[] resultData = client.UploadData(new Uri("http://" + ip + ":" + port.ToString() + "/upnp/control/PlayQueue1"), "POST", UTF8Encoding.UTF8.GetBytes(listInfo)); //得到返回字符流
                string result = Encoding.UTF8.GetString(resultData, 0, resultData.Length);//解码
            }
            catch { }
        }


        /// <summary>
        /// Sends the same request as sendMusicLists but with the action fixed to
        /// PlayQueueWithIndex; its reply and any exception are discarded the same way.
        /// </summary>
        static void play(string ip, int port, string info)
        {
            Shared.Net.MyWebClient client = new Shared.Net.MyWebClient(5000);
            client.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#PlayQueueWithIndex\"");
            client.Headers.Add("CONTENT-TYPE", @"text/xml; charset=""utf-8""");
            try
            {
                byte[] resultData = client.UploadData(new Uri("http://" + ip + ":" + port.ToString() + "/upnp/control/PlayQueue1"), "POST", UTF8Encoding.UTF8.GetBytes(info)); //得到返回字符流
                string result = Encoding.UTF8.GetString(resultData, 0, resultData.Length);//解码
            }
            catch { }
        }

    }
}
