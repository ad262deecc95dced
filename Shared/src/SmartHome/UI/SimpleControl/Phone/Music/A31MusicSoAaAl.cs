/*
 * Shows the tracks of one list, and when a track is tapped hands the surrounding window of the
 * play list to a networked player as a queue, then starts playback at that track. Show builds the
 * rows. A row tap highlights the row, removes this page and the three layers under it, opens
 * A31PlayMusicPage and runs pushList on a worker thread. pushList picks a window of up to about 50
 * tracks around the tapped one and sends a CreateQueue SOAP request that nests escaped XML two
 * levels deep. It then sends PlayQueueWithIndex, naming the same queue and the tapped track's
 * 1-based position. Both requests go to the same PlayQueue control URL and ignore replies and
 * errors.
 */
using Shared;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone.Music;
using com.renveto.on;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Threading;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
    class A31MusicSoAaAl : FrameLayout
    {
        /// <summary>
        /// Listname is both the page title and the queue name sent to the player. musicList is the
        /// list displayed here and passed on to the play page.
        /// </summary>
        public void Show(A31MusicModel a31, string Listname, List<MusicInfo> musicList)
        {
            AddChidren(new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            });
            FrameLayout frameTitle = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            };
            AddChidren(frameTitle);
            var title = new Button()
            {
                Text = Listname,
                TextColor = SkinStyle.Current.MusicTextColor,
            };
            frameTitle.AddChidren(title);
            //返回键
            var btnBack = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            frameTitle.AddChidren(btnBack);
            // Unlike the title-row taps, the back button removes only this page.
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
            };
            VerticalScrolViewLayout verticalScrolViewLayout = new VerticalScrolViewLayout();
            verticalScrolViewLayout.Y = frameTitle.Bottom;
            // 136 is the 36 strip plus the 100 title bar, so the list fills the rest of the design
            // height.
            verticalScrolViewLayout.Height = Application.GetRealHeight(Application.DesignHeight - 136);
            verticalScrolViewLayout.BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout;
            AddChidren(verticalScrolViewLayout);
            for (int i = 0; i < musicList.Count; i++)
            {
                // Captured per iteration, so each row's handlers refer to their own track.
                var musicInfo = musicList[i];
                RowLayout rowmisc = new RowLayout()
                {
                    Height = Application.GetRealHeight(100),
                    LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
                };
                verticalScrolViewLayout.AddChidren(rowmisc);
                var labelicon = new Button()
                {
                    Width = Application.GetRealWidth(61),
                    Height = Application.GetRealHeight(61),
                    X = Application.GetRealWidth(20),
                    Gravity = Gravity.CenterVertical,
                    Radius = (uint)Application.GetRealHeight(4),
                    UnSelectedImagePath = "MusicIcon/musicplay1.png",
                };
                rowmisc.AddChidren(labelicon);

                var btnadd = new Button()
                {
                    Width = Application.GetRealWidth(72),
                    Height = Application.GetRealHeight(58),
                    X = Application.GetRealWidth(560),
                    UnSelectedImagePath = "MusicIcon/add.png",
                    Gravity = Gravity.CenterVertical,
                };
                rowmisc.AddChidren(btnadd);
                // Opens A31MyList on the main frame for this track and leaves this page in place
                // underneath.
                btnadd.MouseUpEventHandler += (sender1, e1) =>
                {
                    A31MyList myList = new A31MyList();
                    MainPage.MainFrameLayout.AddChidren(myList);
                    myList.Show(musicInfo);
                };



                // Tag holds the track object that pushList later looks up by reference. Text is
                // reused as the title shown in the play status.
                var btnplay = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),
                    Text = musicInfo.Title,
                    TextAlignment = TextAlignment.BottomLeft,
                    X = Application.GetRealWidth(100),
                    Tag = musicInfo,
                    TextColor = SkinStyle.Current.MusicTextColor,
                };
                rowmisc.AddChidren(btnplay);
                var  labelArtist = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),

                    TextAlignment = TextAlignment.TopLeft,
                    X = Application.GetRealWidth(100),
                    Y = btnplay.Bottom,
                    Text = musicInfo.Artist + "-" + musicInfo.Album,
                    Tag = musicInfo,
                    TextColor = SkinStyle.Current.MusicArtistTextColor,
                };
                rowmisc.AddChidren(labelArtist);

                EventHandler<MouseEventArgs> onclick = (sender, e) =>
                {
                    // The row turns orange at once. The teardown waits 50 ms on a worker thread
                    // before returning to the main thread, so the highlight is briefly visible.
                    rowmisc.BackgroundColor = 0xFFFE5E00;
                    Task.Run(() =>
                    {
                        Thread.Sleep(50);
                        Shared.Application.RunOnMainThread(() =>
                        {
                            // Each RemoveAt shrinks the count, so with N children and this page
                            // last, all three calls land on index N-4. They remove the children
                            // originally at N-4, N-3 and N-2, the three layers directly under this
                            // page. This needs this page on top and at least four children.
                            this.Parent.RemoveAt(this.Parent.ChildrenCount - 4);
                            this.Parent.RemoveAt(this.Parent.ChildrenCount - 3);
                            this.Parent.RemoveAt(this.Parent.ChildrenCount - 2);
                            this.RemoveFromParent();

                            A31PlayMusicPage A3 = new A31PlayMusicPage();
                            MainPage.MainFrameLayout.AddChidren(A3);
                            A3.Show(musicList);

                          
                            // Sets the status title from the row text before the queue has been
                            // sent.
                            a31.A31PlayStatus.Title = btnplay.Text;
                            // pushList makes two blocking HTTP posts, so it runs off the main
                            // thread.
                            Task.Run(() =>
                            {
                                pushList(a31, btnplay.Tag  as MusicInfo, Listname);
                              
                            });
                        });
                    });
                };
                btnplay.MouseUpEventHandler += onclick;
                labelArtist.MouseUpEventHandler += onclick;
            }
        }
        /// <summary>
        /// Builds the queue from a window of the current play list and sends it. It then asks the
        /// player to play that queue starting at the tapped track.
        /// </summary>
        public void pushList(A31MusicModel a31 , MusicInfo musicInfo,string listName)
        {
            int PageSize = 50;
            // Matches by reference, so only the very object from the tapped row is found.
            // Otherwise the result is -1.
            int musicIndex = A31MusicModel.Current.CurrentPlayMusicInfoList.FindIndex((obj) => { return obj == musicInfo; });
            int tailMusicCount = A31MusicModel.Current.CurrentPlayMusicInfoList.Count - musicIndex;
            int start, end;
            // With 120 tracks and the tap at index 10, the tail is 110, so the window is 10..59
            // (50 tracks). With the tap at index 100, the tail is 20, so the window is the last
            // tracks, 69..119.
            if (PageSize < tailMusicCount)
            {
                start = musicIndex;
                end = musicIndex + PageSize - 1;
            }
            else
            {
                // This branch yields Count - PageSize - 1 as start, so a long list gets a 51-track
                // window ending at the last track.
                start = A31MusicModel.Current.CurrentPlayMusicInfoList.Count - PageSize - 1;
                end = A31MusicModel.Current.CurrentPlayMusicInfoList.Count - 1;
            }
            // Lists shorter than the page size give a negative start. For example, 30 tracks give
            // -21, which becomes 0, so the window is 0..29.
            if (start < 0)
            {
                start = 0;
            }
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(@"<?xml version=""1.0"" encoding=""utf-8""?>");
            stringBuilder.AppendLine(@"<s:Envelope s:encodingStyle=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/"">");
            stringBuilder.AppendLine(@"<s:Body>");
            stringBuilder.AppendLine(@"<u:CreateQueue xmlns:u=""urn:schemas-wiimu-com:service:PlayQueue:1"">");
            // The queue is an XML document carried as escaped text inside the SOAP element, so its
            // tags appear as &lt; and &gt;.
            stringBuilder.AppendLine(@"<QueueContext>&lt;?xml version=""1.0""?&gt;");
            stringBuilder.AppendLine(@"&lt;PlayList&gt;");
            // Escaped twice: the name is text in the PlayList XML, and that XML is itself text
            // inside the SOAP element.
            stringBuilder.AppendLine(@"&lt;ListName&gt;" + xmlEscape(listName, 2) + "&lt;/ListName&gt;");
            stringBuilder.AppendLine(@"&lt;ListInfo&gt;");
            stringBuilder.AppendLine(@"&lt;MarkSearch&gt;0&lt;/MarkSearch&gt;");
            // The count of tracks in the window, e.g. 50 for 10..59.
            stringBuilder.AppendLine(@"&lt;TrackNumber&gt;" + (end - start + 1) + "&lt;/TrackNumber&gt;");
            stringBuilder.AppendLine(@"&lt;Quality&gt;0&lt;/Quality&gt;");
            stringBuilder.AppendLine(@"&lt;UpdateTime&gt;5367&lt;/UpdateTime&gt;");
            stringBuilder.AppendLine(@"&lt;LastPlayIndex&gt;2&lt;/LastPlayIndex&gt;");
            stringBuilder.AppendLine(@"&lt;SwitchPageMode&gt;0&lt;/SwitchPageMode&gt;");
            stringBuilder.AppendLine(@"&lt;CurrentPage&gt;0&lt;/CurrentPage&gt;");
            stringBuilder.AppendLine(@"&lt;TotalPages&gt;0&lt;/TotalPages&gt;");
            stringBuilder.AppendLine(@"&lt;/ListInfo&gt;");
            stringBuilder.AppendLine(@"&lt;Tracks&gt;");
            // playIndex is the 1-based position of the tapped track inside the window, and it
            // stays 1 if the track is not in it. musicIndex1 numbers the Track elements from 1.
            int playIndex = 1, musicIndex1 = 1;
            for (int i = start; i <= end; i++)
            {
                // Tracks are read from a31's list here, while the window bounds were computed from
                // A31MusicModel.Current's list.
                var music = a31.CurrentPlayMusicInfoList[i];
                if (music == musicInfo)
                {
                    playIndex = musicIndex1;
                }
                if (music.SourceType == "Local")
                {
                    // A local track's URL is rewritten to point at this device's Wi-Fi address,
                    // Server.Port and the track ID. The new URL is stored on the shared MusicInfo
                    // object.
                    music.URL = "http://" + new Shared.Net.NetWiFi().IpAddress + ":" + Server.Port + "/" + music.ID;
                }
                // Elements are named Track1, Track2, … by position in the window, not by list
                // index.
                stringBuilder.AppendLine(@"&lt;Track" + musicIndex1 + "&gt;");
                stringBuilder.AppendLine(@"&lt;URL&gt;" + music.URL + "&lt;/URL&gt;");
                // Track metadata is DIDL-Lite nested one level deeper, so it is escaped twice
                // (&amp;lt;).
                stringBuilder.AppendLine(@"&lt;Metadata&gt;&amp;lt;?xml version=&amp;quot;1.0&amp;quot; encoding=&amp;quot;UTF-8&amp;quot;?&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;DIDL-Lite xmlns:dc=&amp;quot;http://purl.org/dc/elements/1.1/&amp;quot; xmlns:upnp=&amp;quot;urn:schemas-upnp-org:metadata-1-0/upnp/&amp;quot; xmlns:song=&amp;quot;www.wiimu.com/song/&amp;quot; xmlns=&amp;quot;urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/&amp;quot;&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;upnp:class&amp;gt;object.item.audioItem.musicTrack&amp;lt;/upnp:class&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;item id=&amp;quot;0&amp;quot;&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;song:subid&amp;gt;&amp;lt;/song:subid&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;song:description&amp;gt;unknown&amp;lt;/song:description&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;song:skiplimit&amp;gt;6&amp;lt;/song:skiplimit&amp;gt;");
                // song:id and Id carry the track's index in the full list.
                stringBuilder.AppendLine(@"&amp;lt;song:id&amp;gt;" + i + "&amp;lt;/song:id&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;song:like&amp;gt;0&amp;lt;/song:like&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;song:singerid&amp;gt;0&amp;lt;/song:singerid&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;song:albumid&amp;gt;" + music.AlbumId + "&amp;lt;/song:albumid&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;res protocolInfo=&amp;quot;http-get:*:audio/mpeg:DLNA.ORG_PN=MP3;DLNA.ORG_OP=01;&amp;quot; duration=&amp;quot;" + music.Duration + "&amp;quot;&amp;gt;" + music.URL + "&amp;lt;/res&amp;gt;");
                // Title, artist and album are escaped once per level they are nested in.
                stringBuilder.AppendLine(@"&amp;lt;dc:title&amp;gt;" + xmlEscape(music.Title, 3) + "&amp;lt;/dc:title&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;dc:creator&amp;gt;Sample Artist&amp;lt;/dc:creator&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;upnp:artist&amp;gt;" + xmlEscape(music.Artist, 3) + "&amp;lt;/upnp:artist&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;upnp:album&amp;gt;" + xmlEscape(music.Album, 3) + "&amp;lt;/upnp:album&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;upnp:albumArtURI&amp;gt;unknown&amp;lt;/upnp:albumArtURI&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;/item&amp;gt;");
                stringBuilder.AppendLine(@"&amp;lt;/DIDL-Lite&amp;gt;");
                stringBuilder.AppendLine(@"&lt;/Metadata&gt;");
                stringBuilder.AppendLine(@"&lt;Id&gt;" + i + "&lt;/Id&gt;");
                stringBuilder.AppendLine(@"&lt;Source&gt;iPhone5s_ttpod_search&lt;/Source&gt;");
                stringBuilder.AppendLine(@"&lt;Key&gt;" + music.URL + "&lt;/Key&gt;");
                stringBuilder.AppendLine(@"&lt;/Track" + musicIndex1 + "&gt;");
                musicIndex1++;
            }
            stringBuilder.AppendLine(@"&lt;/Tracks&gt;");
            stringBuilder.AppendLine(@"&lt;/PlayList&gt;");
            stringBuilder.AppendLine(@"</QueueContext>");
            stringBuilder.AppendLine(@"</u:CreateQueue>");
            stringBuilder.AppendLine(@"</s:Body>");
            stringBuilder.AppendLine(@"</s:Envelope>");
            // CreateQueue is sent and finishes (or fails silently) before PlayQueueWithIndex is
            // sent, because the play request names the queue created here.
            sendMusicLists(a31.IPAddress, a31.Port, "CreateQueue", stringBuilder.ToString());

            StringBuilder builder = new StringBuilder();
            builder.AppendLine(@"<?xml version=""1.0"" encoding=""utf-8""?>");
            builder.AppendLine(@"<s:Envelope s:encodingStyle=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/"">");
            builder.AppendLine(@"<s:Body>");
            builder.AppendLine(@"<u:PlayQueueWithIndex xmlns:u=""urn:schemas-wiimu-com:service:PlayQueue:1"">");
            // Escaped only once, because this name sits directly in the SOAP body.
            builder.AppendLine(@"<QueueName>" + xmlEscape(listName, 1) + "</QueueName>");
            builder.AppendLine(@"<Index>" + playIndex + "</Index>");
            builder.AppendLine(@"</u:PlayQueueWithIndex>");
            builder.AppendLine(@"</s:Body>");
            builder.AppendLine(@"</s:Envelope>");
            play(a31.IPAddress, a31.Port, builder.ToString());

        }
        /// <summary>
        /// Applies one round of XML text escaping per nesting level. For example, "A&amp;B" with
        /// times 2 gives "A&amp;amp;B", then "A&amp;amp;amp;B". Null is returned unchanged. Quotes
        /// are not touched.
        /// </summary>
        private static string xmlEscape(string text, int times)
        {
            if (text == null)
            {
                return text;
            }
            for (int n = 0; n < times; n++)
            {
                // "&" is replaced first in each round, so the entities made by the later
                // replacements in the same round are not escaped again.
                text = text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
            }
            return text;
        }
        /// <summary>
        /// Posts a PlayQueue SOAP body to the player's fixed control path, with the action name
        /// placed in the SOAPACTION header.
        /// </summary>
        void sendMusicLists(string ip, int port, string soapAction, string listInfo)
        {
            Shared.Net.MyWebClient client = new Shared.Net.MyWebClient(5000);
            client.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#" + soapAction + "\"");
            client.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            try
            {
                byte[] dataresult = client.UploadData(new Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(listInfo));
                // The reply is decoded but not used, and the empty catch swallows any failure, so
                // the caller is never told whether the queue was accepted.
                string str1 = Encoding.UTF8.GetString(dataresult, 0, dataresult.Length);
            }
            catch { }
        }
        /// <summary>
        /// Same request shape as sendMusicLists, with the action fixed to PlayQueueWithIndex. Its
        /// result and any error are ignored in the same way.
        /// </summary>
        void play(string ip, int port, string info)
        {
            Shared.Net.MyWebClient client = new Shared.Net.MyWebClient(5000);
            client.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#PlayQueueWithIndex\"");
            client.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            try
            {
                byte[] dataresult = client.UploadData(new Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(info));
                string str1 = Encoding.UTF8.GetString(dataresult, 0, dataresult.Length);
            }
            catch { }
        }
    }
}
