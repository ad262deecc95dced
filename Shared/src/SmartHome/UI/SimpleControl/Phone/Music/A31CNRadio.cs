/*
 * Builds a full-screen menu of radio categories. show first has initList parse the XML text it is
 * given into a31.CnRadioInfoList, then draws a header and one row per list entry. Tapping any part
 * of a row downloads that entry's URL on a background task with readRadioList and parses the
 * returned outline document. It then refills the same shared CnRadioInfoList with the sub-entries
 * and opens an A31CnList on the main thread. The rows keep their URL in Tag, so they still work
 * after the list is replaced.
 */
using Shared;
using Shared.SimpleControl;
using Shared.SimpleControl.R;
using System;
using System.Text;
using System.Xml;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
    class A31CNRadio:FrameLayout
    {
        /// <summary>
        /// If data is null or has no usable body element, initList returns before clearing, and the
        /// rows are built from whatever the list already held.
        /// </summary>
        public void show(A31MusicModel a31, string data)
        {
            initList(a31, data);
            AddChidren(new Button() { Height = Application.GetRealHeight(36), BackgroundColor =SkinStyle.Current.MusicTopFrameLayout});
            FrameLayout topFrameLayout = new FrameLayout() { Height = Application.GetRealHeight(100), Y = Application.GetRealHeight(36), BackgroundColor =SkinStyle.Current.MusicTopFrameLayout};
            AddChidren(topFrameLayout);
            Button title = new Button() { TextID = MyInternationalizationString.cnRadio, TextColor =SkinStyle.Current.MusicTextColor};

            topFrameLayout.AddChidren(title);

            Button logoBtn = new Button() { Width = Application.GetRealWidth(154), Height = Application.GetRealHeight(90), X = Application.GetRealWidth(486), Gravity = Gravity.Left | Gravity.CenterVertical, UnSelectedImagePath = MainPage.LogoString };
            topFrameLayout.AddChidren(logoBtn);

            Button backBtn = new Button() { Width = Application.GetRealWidth(82), Height = Application.GetRealHeight(89), X = Application.GetRealWidth(10), Gravity = Gravity.Left | Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/HomepageBack.png" };
            topFrameLayout.AddChidren(backBtn);
            backBtn.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
            {
                RemoveFromParent();
            };

            // The height is DesignHeight minus the 36-unit strip and the 100-unit bar, so the list
            // fills the rest of the screen below topFrameLayout.
            VerticalScrolViewLayout scrollLayout = new VerticalScrolViewLayout() { Y = topFrameLayout.Bottom, Height = Application.GetRealHeight(Application.DesignHeight - 36 - 100), BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout};
            AddChidren(scrollLayout);
            // Each entry gets one 100-unit row. The index ii is read only while the row is built;
            // the click handler works from url and its Tag instead.
            for (int ii = 0; ii < a31.CnRadioInfoList.Count; ii++)
            {
                

                RowLayout rowLayout = new RowLayout() { Height =Application.GetRealHeight(100),LineColor=SkinStyle.Current.MusicRowLayoutLineColor};
                scrollLayout.AddChidren(rowLayout);
                Button musicTypeImg = new Button() { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), X = Application.GetRealWidth(30), Gravity = Gravity.Left | Gravity.CenterVertical };
                rowLayout.AddChidren(musicTypeImg);



                // Text starts as the entry's Cnkey so the chain below can pick an icon, and is
                // replaced by the Title at the end of the loop. Tag keeps the URL that the click
                // handler downloads.
                Button url = new Button() { Gravity = Gravity.Left | Gravity.CenterVertical, Text = a31.CnRadioInfoList[ii].Cnkey, X = Application.GetRealWidth(130), Tag= a31.CnRadioInfoList[ii].URL, TextAlignment = TextAlignment.Left,TextColor=SkinStyle.Current.MusicTextColor};

                rowLayout.AddChidren(url);

                Button nextPathImg = new Button() { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550) };
                rowLayout.AddChidren(nextPathImg);

                // The icon, the label and the arrow all share this handler, so a tap anywhere on
                // the row starts the same load. The download and parsing run off the UI thread,
                // and only the finally block touches controls, through RunOnMainThread.
                EventHandler<MouseEventArgs> rowLayoutClickEventHandler = delegate (object sender, MouseEventArgs e)
                {
                    MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        // Stays false on every early return and on any exception, so the finally
                        // block hides the spinner without opening the sub-list.
                        bool loaded = false;
                        try
                        {
                            // readRadioList builds its Uri outside its own try, so a malformed Tag
                            // throws into the empty catch below, with loaded still false.
                            string data = readRadioList(url.Tag.ToString());
                            if (data == null)
                            {
                                return;
                            }
                            // Cuts out the body element itself. For "x<body>a</body>y", beginIndex
                            // is 1 and endIndex is 8 + 7 = 15, giving "<body>a</body>". A missing
                            // "</body>" gives endIndex -1 + 7 = 6, which is rejected unless it
                            // lies past beginIndex. A missing "<body>" gives -1, and Substring
                            // then throws.
                            int beginIndex = data.IndexOf("<body>");
                            int endIndex = data.IndexOf("</body>") + "</body>".Length;
                            if (endIndex <= beginIndex)
                            {
                                return;
                            }
                            string body = data.Substring(beginIndex, endIndex - beginIndex);
                            XmlDocument document = new XmlDocument();
                            // With no resolver, LoadXml does not fetch external DTDs or entities
                            // that the downloaded text refers to.
                            document.XmlResolver = null;
                            document.LoadXml(body);
                            XmlNode node = document.SelectSingleNode("body");
                            if (node == null)
                            {
                                return;
                            }
                            // The list is cleared only after the body has parsed, so a failed
                            // download keeps the current entries. An exception inside the loop
                            // leaves the list partly refilled. From here on, the shared list holds
                            // the sub-entries that A31CnList reads.
                            a31.CnRadioInfoList.Clear();
                            foreach (XmlNode subNodeOfNode in node.ChildNodes)
                            {
                                // A top-level outline becomes an entry only when it has a URL. Its
                                // own outline children are scanned below either way, so grouping
                                // nodes contribute just their children.
                                if (subNodeOfNode.Name == "outline" && subNodeOfNode.Attributes["URL"] != null)
                                {
                                    MusicInfo info = new MusicInfo();

                                    info.URL = subNodeOfNode.Attributes["URL"] == null ? "" : subNodeOfNode.Attributes["URL"].Value;
                                    info.Title = subNodeOfNode.Attributes["text"] == null ? "" : subNodeOfNode.Attributes["text"].Value;
                                    info.Image = subNodeOfNode.Attributes["image"] == null ? "" : subNodeOfNode.Attributes["image"].Value;
                                    info.Cntype = subNodeOfNode.Attributes["type"] == null ? "" : subNodeOfNode.Attributes["type"].Value;
                
                                    a31.CnRadioInfoList.Add(info);
                                }
                                foreach (XmlNode childResultInfo in subNodeOfNode.ChildNodes)//获取子节点
                                {
                                    if (childResultInfo.Name == "outline")
                                    {
                                        MusicInfo info = new MusicInfo();

                                        info.URL = childResultInfo.Attributes["URL"] == null ? "" : childResultInfo.Attributes["URL"].Value;
                                        info.Title = childResultInfo.Attributes["text"] == null ? "" : childResultInfo.Attributes["text"].Value;
                                        if (childResultInfo.Attributes["image"] != null)
                                        {

                                            string tempPath = "";
                                            if (Shared.Application.IsPad)
                                            {
                                                tempPath = "Pad/MusicImage/";

                                            }
                                            else
                                            {
                                                tempPath = "Phone/MusicImage/";
                                            }
                                            tempPath = System.IO.Path.Combine(Shared.IO.FileUtils.RootPath, tempPath + childResultInfo.Attributes["image"].Value.Replace('/', '_').Replace('\\', '_').Replace(':', '_').Replace('*', '_').Replace('?', '_').Replace('\"', '_').Replace('<', '_').Replace('>', '_').Replace('|', '_'));
                                            info.Image = tempPath;
                                            // info.Image holds the local path, while the download
                                            // is given the original attribute value.
                                            Shared.IO.FileUtils.DownLoadImage(info.Image, childResultInfo.Attributes["image"].Value);

                                        }
                                        info.Cntype = childResultInfo.Attributes["type"] == null ? "" : childResultInfo.Attributes["type"].Value;

                                        a31.CnRadioInfoList.Add(info);
                                    }
                                }
                            }
                            loaded = true;
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // Runs after the early returns inside try as well, so the loading
                            // indicator started on tap is hidden on every path.
                            Application.RunOnMainThread(delegate ()
                            {
                                MainPage.Loading.Hide();
                                if (!loaded)
                                {
                                    return;
                                }
                                A31CnList a31cnList0 = new A31CnList();
                                MainPage.MainFrameLayout.AddChidren(a31cnList0);
                                // By now url.Text holds the entry's Title, set at the end of the
                                // building loop, so the title is what A31CnList receives.
                                a31cnList0.Show(a31, url.Text);



                            });
                        }
                    });
                };
                musicTypeImg.MouseUpEventHandler += rowLayoutClickEventHandler;
                nextPathImg.MouseUpEventHandler += rowLayoutClickEventHandler;
                url.MouseUpEventHandler += rowLayoutClickEventHandler;
                // The key, still in url.Text at this point, picks the row icon. Any key not listed
                // falls back to the podcast icon, the same as "podcast".
                if (url.Text == "local")
                {
                    musicTypeImg.UnSelectedImagePath = "MusicIcon/ocalradio.png";
                }
                else if (url.Text == "recent")
                {
                    musicTypeImg.UnSelectedImagePath = "MusicIcon/Lately.png";
                }
                else if (url.Text == "trending")
                {
                    musicTypeImg.UnSelectedImagePath = "MusicIcon/popular.png";
                }
                else if (url.Text == "music")
                {
                    musicTypeImg.UnSelectedImagePath = "MusicIcon/musiccn.png";

                }
                else if (url.Text == "talk")
                {
                    musicTypeImg.UnSelectedImagePath = "MusicIcon/Talk.png";
                }
                else if (url.Text == "sports")
                {
                    musicTypeImg.UnSelectedImagePath = "MusicIcon/sports.png";
                }
                else if (url.Text == "language")
                {
                    musicTypeImg.UnSelectedImagePath = "MusicIcon/language.png";
                }
                else if (url.Text == "location")
                {
                    musicTypeImg.UnSelectedImagePath = "MusicIcon/place.png";
                }
                else if (url.Text == "news")
                {
                    musicTypeImg.UnSelectedImagePath = "MusicIcon/news.png";
                }
                else if (url.Text == "podcast")
                {
                    musicTypeImg.UnSelectedImagePath = "MusicIcon/podcast.png";
                }
                else
                {
                    musicTypeImg.UnSelectedImagePath = "MusicIcon/podcast.png";
                }
                // Swapping the key for the title has to come after the icon chain, because that
                // chain compares against the key.
                url.Text = a31.CnRadioInfoList[ii].Title;
            }
           
        }
        /// <summary>
        /// Parses the category list passed to show, using the same body slicing as the click
        /// handler. Every outline child of body must carry text, URL and key attributes. A missing
        /// attribute throws, the empty catch stops parsing there, and the entries already added
        /// stay in the list.
        /// </summary>
        private void initList(A31MusicModel a31, string data)
        {
            try
            {
                string radioListData = data;
                if (radioListData == null)
                {
                    return;
                }
                int beginIndex = radioListData.IndexOf("<body>");
                int endIndex = radioListData.IndexOf("</body>") + "</body>".Length;
                if (endIndex <= beginIndex)
                {
                    return;
                }
                string body = radioListData.Substring(beginIndex, endIndex - beginIndex);
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.LoadXml(body);
                XmlNode node = document.SelectSingleNode("body");
                if (node == null)
                {
                    return;
                }
                a31.CnRadioInfoList.Clear();
                foreach (XmlNode subNodeOfNode in node.ChildNodes)
                {
                    if (subNodeOfNode.Name == "outline")
                    {
                        MusicInfo info = new MusicInfo();

                        info.Title = subNodeOfNode.Attributes["text"].Value;
                        info.URL = subNodeOfNode.Attributes["URL"].Value;
                        info.Cnkey = subNodeOfNode.Attributes["key"].Value;
                        a31.CnRadioInfoList.Add(info);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Downloads a page and decodes it as UTF-8, returning null when the download throws.
        /// Accept-Language is "zh-cn" when the app language is "Chinese" and "en-us" otherwise.
        /// </summary>
        private string readRadioList(string url)
        {

            Shared.Net.MyWebClient webClient = new Shared.Net.MyWebClient(10000);
            webClient.Proxy = null;
            webClient.Headers.Add("Content-type", "plain/text; charset=UTF-8");
            if (Language.CurrentLanguage == "Chinese")
            {
                webClient.Headers.Add("Accept-Language", "zh-cn");
            }
            else
            {
                webClient.Headers.Add("Accept-Language", "en-us");
            }
            // The Uri is built outside the try, so an invalid URL throws to the caller instead of
            // producing null.
            System.Uri downUri = new Uri(url);
            try
            {
                Byte[] pageData = webClient.DownloadData(downUri);
                return Encoding.UTF8.GetString(pageData, 0, pageData.Length);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
