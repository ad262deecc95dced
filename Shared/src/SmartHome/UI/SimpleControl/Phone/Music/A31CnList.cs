/*
 * Builds a phone screen that lists radio entries from the shared A31MusicModel. Link rows open a
 * deeper list and audio rows start playback. A link tap downloads an outline document on a worker
 * thread and parses its outline nodes into a31.CnRadioInfoList, then stacks another A31CnList on
 * MainPage.MainFrameLayout. An audio tap unwinds those stacked pages and opens the play page. It
 * then posts two SOAP requests to the speaker at a31.IPAddress and a31.Port: first CreateQueue
 * with a one-track playlist, then PlayQueueWithIndex naming that same queue. Each list page reads
 * a31.CnRadioInfoList while it is built, and both tap paths replace or refill that shared list.
 */
namespace SmartHome.UI.SimpleControl.Phone.Music
{
    using Shared;
    using Shared.Net;
    using Shared.SimpleControl;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;
    using R = Shared.SimpleControl.R;

    /// <summary>
    /// Full-screen layer that callers add to MainPage.MainFrameLayout and then fill by calling
    /// Show; opening a sub-list stacks further instances on the same parent.
    /// </summary>
    class A31CnList : FrameLayout
    {
        /// <summary>
        /// Draws the header and one row per "audio" or "link" entry of a31.CnRadioInfoList, and
        /// wires the taps; Name is shown as the title and is later used as the queue name for
        /// playback.
        /// </summary>
        public void Show(A31MusicModel a31, string Name)
        {
            this.AddChidren(new Button { Height = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout });

            FrameLayout topFrameLayout = new FrameLayout { Height = Application.GetRealHeight(100), Y = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout };
            this.AddChidren(topFrameLayout);

            Button cnText = new Button { Text = Name, TextColor = SkinStyle.Current.MusicTextColor };
            topFrameLayout.AddChidren(cnText);

            Button logoButton = new Button { Width = Application.GetRealWidth(154), Height = Application.GetRealHeight(90), X = Application.GetRealWidth(486), Gravity = Gravity.Left | Gravity.VCenter, UnSelectedImagePath = Shared.SimpleControl.MainPage.LogoString };
            topFrameLayout.AddChidren(logoButton);

            Button backButton = new Button { Width = Application.GetRealWidth(82), Height = Application.GetRealHeight(89), X = Application.GetRealWidth(10), Gravity = Gravity.Left | Gravity.VCenter, UnSelectedImagePath = "MusicIcon/HomepageBack.png" };
            topFrameLayout.AddChidren(backButton);
            // Back removes only this page, so the page below it, possibly an earlier list level,
            // becomes visible again.
            backButton.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
            {
                this.RemoveFromParent();
            };

            VerticalScrolViewLayout verticalScrolView = new VerticalScrolViewLayout();
            verticalScrolView.Y = topFrameLayout.Bottom;
            // The scroll area takes the design height less 136, which is the 36-high strip plus
            // the 100-high header above it.
            verticalScrolView.Height = Application.GetRealHeight(Application.DesignHeight - 136);
            verticalScrolView.BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout;
            this.AddChidren(verticalScrolView);

            // Collects the audio entries of this page only; when an audio row is tapped it
            // replaces the shared list, so the play page sees just this level's playable items.
            List<MusicInfo> cnlistMusicInfo = new List<MusicInfo>();
            // Entries whose Cntype is neither "audio" nor "link", including the empty string set
            // when the type attribute was missing, get no row.
            foreach (var item in a31.CnRadioInfoList)
            {
                if (item.Cntype == "audio")
                {
                    cnlistMusicInfo.Add(item);
                    var cnrow = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
                    verticalScrolView.AddChidren(cnrow);

                    // Falls back to the bundled icon while the downloaded image file is not yet on
                    // disk, for example while the download started during parsing is still
                    // running.
                    var cnimage = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(61), X = Application.GetRealWidth(20), Gravity = Gravity.Left | Gravity.VCenter, Radius = (uint)Application.GetRealHeight(4), UnSelectedImagePath = (System.IO.File.Exists(item.Image) ? item.Image : "MusicIcon/musicplay1.png") };
                    cnrow.AddChidren(cnimage);

                    // Tag carries the MusicInfo itself, which the handler hands to pushList.
                    var cntext = new Button { Text = item.Title, X = Application.GetRealWidth(100), Width = Application.GetRealWidth(400), TextAlignment = TextAlignment.Left | TextAlignment.VCenter, Gravity = Gravity.Left | Gravity.VCenter, Tag = item, TextColor = SkinStyle.Current.MusicTextColor };
                    cnrow.AddChidren(cntext);

                    // One handler serves both the image and the title button of the row.
                    EventHandler<MouseEventArgs> re = delegate (object sen, MouseEventArgs e)
                    {
                        // Highlights the tapped row right away on the UI thread.
                        cnrow.BackgroundColor = 0xFFFE5E00;
                        System.Threading.Tasks.Task.Run(delegate ()
                        {
                            // The short pause on a worker thread lets the highlight be drawn
                            // before the main-thread work below replaces the screen.
                            System.Threading.Thread.Sleep(50);
                            Application.RunOnMainThread(delegate ()
                            {
                                // Walks the children from the top down, removing every consecutive
                                // A31CnList page and stopping at the first child of another type.
                                for (int i = MainPage.MainFrameLayout.ChildrenCount - 1; i >= 0; i -= 1)
                                {
                                    var p = MainPage.MainFrameLayout.GetChildren(i);
                                    if (p.GetType() == typeof(A31CnList))
                                    {
                                        p.RemoveFromParent();
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                // Then removes the three topmost children that remain once the
                                // list pages are gone; this assumes at least three are there.
                                MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                                MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                                MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                                // By now the loop in Show has finished, so cnlistMusicInfo holds
                                // every audio entry of this page.
                                a31.CnRadioInfoList = cnlistMusicInfo;
                                var playMusicPage = new Shared.SimpleControl.Phone.Music.A31PlayMusicPage();
                                MainPage.MainFrameLayout.AddChidren(playMusicPage);
                                // The play page is shown with an empty list; the queue itself is
                                // sent to the device by pushList.
                                playMusicPage.Show(new List<MusicInfo>());
                                a31.A31PlayStatus.Title = cntext.Text;
                                System.Threading.Tasks.Task.Run(delegate ()
                                {
                                    // pushList makes blocking HTTP calls, so it runs on a worker
                                    // thread and the UI stays responsive.
                                    this.pushList(a31, cntext.Tag as MusicInfo, Name);
                                });
                            });
                        });
                    };
                    cnimage.MouseUpEventHandler += re;
                    cntext.MouseUpEventHandler += re;
                }
                if (item.Cntype == "link")
                {
                    var cnrow = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
                    verticalScrolView.AddChidren(cnrow);

                    var cnlink = new Button { Width = Application.GetRealWidth(36), Height = Application.GetRealHeight(36), TextAlignment = TextAlignment.Left | TextAlignment.VCenter, X = Application.GetRealWidth(20), UnSelectedImagePath = "MusicIcon/radius.png", Gravity = Gravity.Left | Gravity.VCenter };
                    cnrow.AddChidren(cnlink);

                    // Tag holds the outline URL fetched on tap; in the shown title "&" is replaced
                    // by "/".
                    var cntextlink = new Button { Gravity = Gravity.Left | Gravity.VCenter, Text = item.Title.Replace("&", "/"), X = Application.GetRealWidth(80), Tag = item.URL, TextAlignment = TextAlignment.Left | TextAlignment.VCenter, TextColor = SkinStyle.Current.MusicTextColor };
                    cnrow.AddChidren(cntextlink);

                    var nextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550) };
                    cnrow.AddChidren(nextButton);

                    // Shared by the title and the arrow button; fetches the linked outline and, on
                    // success, opens it as a new list level.
                    EventHandler<MouseEventArgs> re = delegate (object sender, MouseEventArgs e)
                    {
                        MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                        System.Threading.Tasks.Task.Run(delegate ()
                        {
                            bool loaded = false;
                            try
                            {
                                // readRadioList returns null on any download failure, and the
                                // early return still passes through finally, which hides the
                                // loader.
                                var cnlisturl = this.readRadioList((cntextlink.Tag).ToString());
                                if (cnlisturl == null)
                                {
                                    return;
                                }
                                // Cuts out the text from "<body>" through "</body>". Example:
                                // "<body>" at 40 and "</body>" at 200 give flagend 207, so a
                                // substring of length 167 starting at 40.
                                int flagstart = cnlisturl.IndexOf("<body>");
                                int flagend = cnlisturl.IndexOf("</body>") + "</body>".Length;
                                // If "</body>" is missing, flagend is -1 + 7 = 6, which stops the
                                // parse unless "<body>" sits before index 6. If "<body>" alone is
                                // missing, flagstart is -1, Substring throws, and the catch leaves
                                // loaded false.
                                if (flagend <= flagstart)
                                {
                                    return;
                                }
                                var cnlist = cnlisturl.Substring(flagstart, flagend - flagstart);
                                XmlDocument xmlDoc = new XmlDocument();
                                // With no resolver, external DTDs or entities referenced by the
                                // downloaded text are not fetched.
                                xmlDoc.XmlResolver = null;
                                xmlDoc.LoadXml(cnlist);
                                // The substring starts at <body>, so body is the document element
                                // and this relative path selects it.
                                XmlNode xmlNode = xmlDoc.SelectSingleNode("body");
                                if (xmlNode == null)
                                {
                                    return;
                                }
                                // The shared list is cleared only after the body parsed. An early
                                // return or an exception before this point leaves the previous
                                // entries in place, and no new page is opened.
                                a31.CnRadioInfoList.Clear();
                                // Walks the direct children of body and, through the inner loop,
                                // their children; outlines nested deeper are not read.
                                foreach (XmlNode node in xmlNode.ChildNodes)
                                {
                                    #region 写入数据
                                    // A top-level outline is listed only when it has a URL
                                    // attribute. Its own outline children are still added by the
                                    // inner loop, so parent and children end up side by side in
                                    // one flat list.
                                    if (node.Name == "outline" && node.Attributes["URL"] != null)
                                    {
                                        var fmInfo = new MusicInfo();
                                        fmInfo.URL = node.Attributes["URL"] == null ? "" : node.Attributes["URL"].Value;
                                        fmInfo.Title = node.Attributes["text"] == null ? "" : node.Attributes["text"].Value;
                                        if (node.Attributes["image"] != null)
                                        {
                                            string imagePath = "";
                                            if (Application.IsPad)
                                            {
                                                imagePath = "Pad/MusicImage/";
                                            }
                                            else
                                            {
                                                imagePath = "Phone/MusicImage/";
                                            }
                                            imagePath = System.IO.Path.Combine(Shared.IO.FileUtils.RootPath, imagePath + node.Attributes["image"].Value.Replace('/', '_').Replace('\\', '_').Replace(':', '_').Replace('*', '_').Replace('?', '_').Replace('"', '_').Replace('<', '_').Replace('>', '_').Replace('|', '_'));
                                            fmInfo.Image = imagePath;
                                            // Receives the local path and the remote image value;
                                            // the row icon uses this path once the file exists.
                                            Shared.IO.FileUtils.DownLoadImage(fmInfo.Image, node.Attributes["image"].Value);
                                        }
                                        // The type attribute decides later whether the next page
                                        // shows this entry as an audio row or a link row.
                                        fmInfo.Cntype = node.Attributes["type"] == null ? "" : node.Attributes["type"].Value;
                                        a31.CnRadioInfoList.Add(fmInfo);
                                    }
                                    #endregion

                                    #region 继续一层
                                    foreach (XmlNode item2 in node.ChildNodes)
                                    {
                                        // Nested outlines are added whether or not they carry a
                                        // URL attribute, unlike the top-level check above.
                                        if (item2.Name == "outline")
                                        {
                                            var fmInfo = new MusicInfo();
                                            fmInfo.URL = item2.Attributes["URL"] == null ? "" : item2.Attributes["URL"].Value;
                                            fmInfo.Title = item2.Attributes["text"] == null ? "" : item2.Attributes["text"].Value;
                                            if (item2.Attributes["image"] != null)
                                            {
                                                string imagePath = "";
                                                if (Application.IsPad)
                                                {
                                                    imagePath = "Pad/MusicImage/";
                                                }
                                                else
                                                {
                                                    imagePath = "Phone/MusicImage/";
                                                }
                                                imagePath = System.IO.Path.Combine(Shared.IO.FileUtils.RootPath, imagePath + item2.Attributes["image"].Value.Replace('/', '_').Replace('\\', '_').Replace(':', '_').Replace('*', '_').Replace('?', '_').Replace('"', '_').Replace('<', '_').Replace('>', '_').Replace('|', '_'));
                                                fmInfo.Image = imagePath;
                                                Shared.IO.FileUtils.DownLoadImage(fmInfo.Image, item2.Attributes["image"].Value);
                                            }
                                            fmInfo.Cntype = item2.Attributes["type"] == null ? "" : item2.Attributes["type"].Value;
                                            a31.CnRadioInfoList.Add(fmInfo);
                                        }
                                    }
                                    #endregion
                                }
                                // Set only after the whole body was read, so any return or
                                // exception above leaves it false.
                                loaded = true;
                            }
                            catch { }
                            finally
                            {
                                // UI work goes back to the main thread; this runs on every path,
                                // so the loader started at the tap is always hidden.
                                Application.RunOnMainThread(delegate ()
                                {
                                    MainPage.Loading.Hide();
                                    if (!loaded)
                                    {
                                        return;
                                    }
                                    // The new level is built from the refilled shared list and
                                    // titled with the tapped link's text.
                                    var fm = new A31CnList();
                                    MainPage.MainFrameLayout.AddChidren(fm);
                                    fm.Show(a31, cntextlink.Text);
                                });
                            }

                        });
                    };
                    cntextlink.MouseUpEventHandler += re;
                    nextButton.MouseUpEventHandler += re;
                }
            }
        }

        /// <summary>
        /// Resolves the entry's URL to a stream address and sends the device a one-track queue
        /// named listName, then asks it to play that queue. It returns before sending anything if
        /// the stream address cannot be fetched.
        /// </summary>
        public void pushList(A31MusicModel a31, MusicInfo musicInfo, string listName)
        {
            StringBuilder xml = new StringBuilder();
            // The outer SOAP envelope is real XML; the PlayList inside QueueContext is escaped
            // once, and the DIDL-Lite metadata inside it is escaped twice.
            xml.AppendLine(@"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?>");
            xml.AppendLine(@"<s:Envelope s:encodingStyle=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/"">");
            xml.AppendLine(@"<s:Body>");

            xml.AppendLine(@"<u:CreateQueue xmlns:u=""urn:schemas-wiimu-com:service:PlayQueue:1"">");
            xml.AppendLine(@"<QueueContext>");
            xml.AppendLine("&lt;?xml version=&quot;1.0&quot; ?&gt;");
            xml.AppendLine("&lt;PlayList&gt;");
            xml.AppendLine("&lt;ListName&gt;" + listName + "&lt;/ListName&gt;");
            xml.AppendLine("&lt;ListInfo&gt;");
            xml.AppendLine("&lt;Radio&gt;1&lt;/Radio&gt;");
            xml.AppendLine("&lt;SourceName&gt;TuneIn&lt;/SourceName&gt;");
            xml.AppendLine("&lt;TrackNumber&gt;1&lt;/TrackNumber&gt;");
            xml.AppendLine("&lt;SearchUrl&gt;http://opml.radiotime.com/Tune.ashx?id=s112201&amp;amp;partnerId=YOUR_PARTNER_ID&lt;/SearchUrl&gt;");
            xml.AppendLine("&lt;Quality&gt;3&lt;/Quality&gt;");
            xml.AppendLine("&lt;RealIndex&gt;0&lt;/RealIndex&gt;");
            xml.AppendLine("&lt;SrcParent&gt;&lt;/SrcParent&gt;");
            xml.AppendLine("&lt;PicUrl&gt;&lt;/PicUrl&gt;");
            xml.AppendLine("&lt;/ListInfo&gt;");

            xml.AppendLine("&lt;Tracks&gt;");
            // The response body of musicInfo.URL is used as the stream address itself.
            var cnlisturl = this.readRadioList(musicInfo.URL);
            if (cnlisturl != null)
            {
                // The queue is sent as escaped text inside QueueContext, so an "&" in the stream
                // URL must survive one unescape as "&amp;". This matches how the Key and SearchUrl
                // lines encode "&". Trailing newlines from the response are cut so the URL ends
                // cleanly inside the tag.
                cnlisturl = cnlisturl.TrimEnd('\n').Replace("&", "&amp;amp;");
            }
            else { return; }
            // The single track is numbered 1, which is the Index later sent in PlayQueueWithIndex.
            xml.AppendLine("&lt;Track" + (1) + "&gt;");
            xml.AppendLine("&lt;Source&gt;TuneIn&lt;/Source&gt;");
            xml.AppendLine("&lt;URL&gt;" + cnlisturl + "&lt;/URL&gt;");
            xml.AppendLine("&lt;Source&gt;TuneIn&lt;/Source&gt;");
            xml.AppendLine("&lt;Id&gt;0&lt;/Id&gt;");
            xml.AppendLine("&lt;Key&gt;http://so.ard.iyyin.com/s/song_with_out?q=%E8%8A%B1%E9%83%BD%E7%94%B5%E5%8F%B0+100.5+%28%E6%B5%81%E8%A1%8C%E9%9F%B3%E4%B9%90%E5%89%8D40%29%20TuneIn&amp;amp;size=50&amp;amp;page=1&lt;/Key&gt;");
            xml.AppendLine("&lt;Metadata&gt;");
            xml.AppendLine("&amp;lt;DIDL-Lite xmlns:dc=&amp;quot;http://purl.org/dc/elements/1.1/&amp;quot; xmlns:upnp=&amp;quot;urn:schemas-upnp-org:metadata-1-0/upnp/&amp;quot; xmlns:song=&amp;quot;www.wiimu.com/song/&amp;quot; xmlns=&amp;quot;urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/&amp;quot;&amp;gt;");
            xml.AppendLine("&amp;lt;upnp:class&amp;gt;object.item.audioItem.musicTrack&amp;lt;/upnp:class&amp;gt;");
            xml.AppendLine("&amp;lt;item&amp;gt;");
            xml.AppendLine("&amp;lt;song:bitrate&amp;gt;0&amp;lt;/song:bitrate&amp;gt;");
            xml.AppendLine("&amp;lt;song:id&amp;gt;0&amp;lt;/song:id&amp;gt;");
            xml.AppendLine("&amp;lt;song:singerid&amp;gt;0&amp;lt;/song:singerid&amp;gt;");
            xml.AppendLine("&amp;lt;song:albumid&amp;gt;0&amp;lt;/song:albumid&amp;gt;");
            xml.AppendLine("&amp;lt;res protocolInfo=&amp;quot;http-get:*:audio/mpeg:DLNA.ORG_PN=MP3;DLNA.ORG_OP=01;&amp;quot; duration=&amp;quot;1000&amp;quot;&amp;gt;" + cnlisturl + "&amp;lt;/res&amp;gt;");
            // The title sits three escaping levels deep. "A&B" is written as "A&amp;amp;amp;B",
            // which becomes "A&amp;amp;B" after the SOAP parse, then "A&amp;B" after the PlayList
            // parse, and finally "A&B" inside DIDL-Lite.
            xml.AppendLine("&amp;lt;dc:title&amp;gt;" + musicInfo.Title.Replace("&", "&amp;amp;amp;") + "&amp;lt;/dc:title&amp;gt;");
            xml.AppendLine("&amp;lt;upnp:artist&amp;gt;TuneIn&amp;lt;/upnp:artist&amp;gt;");
            xml.AppendLine("&amp;lt;upnp:album&amp;gt;&amp;lt;/upnp:album&amp;gt;");
            xml.AppendLine("&amp;lt;upnp:albumArtURI&amp;gt;" + musicInfo.Image + "&amp;lt;/upnp:albumArtURI&amp;gt;");
            //item
            xml.AppendLine("&amp;lt;/item&amp;gt;");
            //DIDL-Lite
            xml.AppendLine("&amp;lt;/DIDL-Lite&amp;gt;");
            xml.AppendLine("&lt;/Metadata&gt;");
            xml.AppendLine("&lt;/Track" + (1) + "&gt;");
            xml.AppendLine("&lt;/Tracks&gt;");
            xml.AppendLine("&lt;/PlayList&gt;");
            xml.AppendLine(@"</QueueContext>");
            xml.AppendLine(@"</u:CreateQueue>");
            xml.AppendLine(@"</s:Body>");
            xml.AppendLine(@"</s:Envelope>");
            // CreateQueue is posted first and synchronously, so the queue named listName has been
            // sent before the play request refers to it.
            sendMusicLists(a31.IPAddress, a31.Port, "CreateQueue", xml.ToString());
            StringBuilder xmlPlay = new StringBuilder();
            xmlPlay.AppendLine(@"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?>");
            xmlPlay.AppendLine(@"<s:Envelope s:encodingStyle=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/"">");
            xmlPlay.AppendLine(@"<s:Body>");
            xmlPlay.AppendLine(@"<u:PlayQueueWithIndex xmlns:u=""urn:schemas-wiimu-com:service:PlayQueue:1"">");
            // The queue is addressed by the same listName used in ListName above.
            xmlPlay.AppendLine(@"<QueueName>" + listName + "</QueueName>");
            xmlPlay.AppendLine(@"<Index>" + (1) + "</Index>");
            xmlPlay.AppendLine(@"</u:PlayQueueWithIndex>");
            xmlPlay.AppendLine(@"</s:Body>");
            xmlPlay.AppendLine(@"</s:Envelope>");
            play(a31.IPAddress, a31.Port, xmlPlay.ToString());
        }

        /// <summary>
        /// Posts a PlayQueue SOAP body to the device's PlayQueue1 control endpoint, with soapAction
        /// appended to the service URN in the SOAPACTION header. Any exception is caught, so
        /// pushList carries on to play either way.
        /// </summary>
        private void sendMusicLists(string ip, int port, string soapAction, string listInfo)
        {
            MyWebClient webclient = new MyWebClient(5000);
            webclient.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#" + soapAction + "\"");
            webclient.Headers.Add("CONTENT-TYPE", @"text/xml; charset=""utf-8""");
            try
            {
                Byte[] pageData = webclient.UploadData(new Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"), "POST", System.Text.Encoding.UTF8.GetBytes(listInfo));
                System.Text.Encoding.UTF8.GetString(pageData, 0, pageData.Length);
            }
            catch { }
        }

        /// <summary>
        /// Same request shape as sendMusicLists, but with the action fixed to PlayQueueWithIndex;
        /// failures are caught and nothing is returned.
        /// </summary>
        private void play(string ip, int port, string info)
        {
            MyWebClient webclient = new MyWebClient(5000);
            webclient.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#PlayQueueWithIndex\"");
            webclient.Headers.Add("CONTENT-TYPE", @"text/xml; charset=""utf-8""");
            try
            {
                Byte[] pageData = webclient.UploadData(new Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"), "POST", System.Text.Encoding.UTF8.GetBytes(info));
                System.Text.Encoding.UTF8.GetString(pageData, 0, pageData.Length);
            }
            catch
            { }
        }

        /// <summary>
        /// Downloads url and returns the body decoded as UTF-8, or null if the URI is invalid or
        /// the request fails.
        /// </summary>
        private string readRadioList(string url)
        {
            MyWebClient mywebCient = new MyWebClient();
            // With Proxy set to null the request goes straight to the host instead of through a
            // system proxy.
            mywebCient.Proxy = null;
            mywebCient.Headers.Add("Content-type", "plain/text; charset=UTF-8");
            // The Accept-Language header follows the app language, Chinese asking for zh-cn and
            // any other language for en-us.
            if (Language.CurrentLanguage == "Chinese")
            {
                mywebCient.Headers.Add("Accept-Language", "zh-cn");
            }
            else
            {
                mywebCient.Headers.Add("Accept-Language", "en-us");
            }
            try
            {
                var pageData1 = mywebCient.DownloadData(new Uri(url));
                return System.Text.Encoding.UTF8.GetString(pageData1, 0, pageData1.Length);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
