/*
 * Builds the music-source menu for one A31MusicModel player and opens the matching page when a row
 * is tapped. Show stores the model in a31MusicModel, lays out a top bar and a scrolling list, and
 * wires all four controls of a row (row, icon, label, arrow) to one shared listener. Listeners
 * that need data start MainPage.Loading and fetch on a Task.Run thread through the private
 * helpers, which use HTTP GET, SOAP POST or SSDP discovery over UDP. They then switch back with
 * Application.RunOnMainThread to hide the loader and push the next page onto
 * MainPage.MainFrameLayout. The helpers swallow network errors and return null, an empty string or
 * a fallback value, so most pages still open with whatever was gathered.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Shared.Net;
using System.Net.Sockets;
using System.Text;
using System.Security;
using Shared.SimpleControl.R;
using System.Collections.Generic;
using SmartHome.UI.SimpleControl.Phone.Music;
using System.Xml;
using System.Net;
using SmartHome;
using Newtonsoft.Json;
using ZXing.Client.Result;
namespace Shared.SimpleControl.Phone.Music
{
    /// <summary>
    /// The class is itself the page: Show fills it with children, and the back button or the delete
    /// flow takes it off its parent again.
    /// </summary>
    internal class A31MusicSourcePage : FrameLayout
    {
        #region USB search 
        private string usbserarchSong(string id)
        {
            MyWebClient mc = new MyWebClient();
            try
            {
                byte[] data = mc.DownloadData(new Uri("http://" + id + "/httpapi.asp?command=getFileInfo:" + 0 + ":" + 1000));
                return Encoding.UTF8.GetString(data, 0, data.Length);

            }
            catch
            {
                return "";
            }
        }
        #endregion

        #region DLNA
        /// <summary>
        /// Posts a UPnP ContentDirectory Browse request to the server found by discovery and
        /// returns the raw SOAP reply as UTF-8 text, or null if the request fails. The dlna
        /// listener calls it with "0", the root container in ContentDirectory, and unescapes the
        /// DIDL-Lite result itself.
        /// </summary>
        private string readDlnaList(DLNAServer dlnaServer, string id)
        {
            // id is put into ObjectID as it is, without XML escaping. BrowseDirectChildren with
            // StartingIndex 0 and RequestedCount 999 asks for one page of at most 999 direct
            // children. "+dc:title" asks the server to sort them ascending by title.
            string xmlbodycode = $"<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>" +
                $"<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">" +
               "<s:Body>" +
               "<u:Browse xmlns:u=\"urn:schemas-upnp-org:service:ContentDirectory:1\">" +
               $"<ObjectID>{id}</ObjectID>" +
               "<BrowseFlag>BrowseDirectChildren</BrowseFlag>" +
               "<Filter>*</Filter>" +
               "<StartingIndex>0</StartingIndex>" +
               "<RequestedCount>999</RequestedCount>" +
               "<SortCriteria>+dc:title</SortCriteria>" +
               "</u:Browse>" +
               "</s:Body>" +
               "</s:Envelope>";
            MyWebClient mc = new MyWebClient();
            // A null Proxy makes WebClient connect straight to the server on the local network
            // instead of going through any system proxy.
            mc.Proxy = null;
            mc.Headers.Add("Content-type", "text/xml;charset=\"utf-8\"");
            // The SOAPAction header names the same service and action as the body. UPnP servers
            // dispatch on this header, so the two must stay in step if the action changes.
            mc.Headers.Add("Soapaction", "\"urn:schemas-upnp-org:service:ContentDirectory:1#Browse\"");
            try
            {
                byte[] data = mc.UploadData(new Uri("http://" + dlnaServer.URL + dlnaServer.ControlURL), "POST", Encoding.UTF8.GetBytes(xmlbodycode));
                return Encoding.UTF8.GetString(data, 0, data.Length);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Loads the UPnP device description at url and returns the controlURL of its
        /// ContentDirectory service. A download or parse failure, a missing device or serviceList
        /// element, or no matching service all fall through to the fixed path
        /// "/ContentDirectory/Control".
        /// </summary>
        private string getCommand(string url)
        {
            MyWebClient mc = new MyWebClient();
            try
            {
                SecurityElement se = Shared.SecurityElementParser.FromString(mc.DownloadString(url));
                // A missing device or serviceList element makes the next lookup throw. The catch
                // below turns that into the fallback path.
                SecurityElement els = se.SearchForChildByTag("device").SearchForChildByTag("serviceList");
                foreach (SecurityElement el in els.Children)
                {
                    // The test is Contains rather than equality, so any version suffix such as
                    // ":1" or ":2" matches. The first matching service in document order wins.
                    if (el.SearchForTextOfTag("serviceType").Contains("urn:schemas-upnp-org:service:ContentDirectory"))
                    {
                        return el.SearchForTextOfTag("controlURL");
                    }
                }
            }
            catch (Exception)
            {
            }
            return "/ContentDirectory/Control";
        }
        #endregion

        #region chainRadios
        /// <summary>
        /// Downloads a radio directory from url and returns it as UTF-8 text, or null on any
        /// failure. Both radio listeners pass the result straight on, and the vTuner listener
        /// retries once when it gets null.
        /// </summary>
        private string readRadioList(string url)
        {
            // Unlike the other helpers, this client is built with 10000 as its constructor
            // argument.
            MyWebClient mc = new MyWebClient(10000);
            mc.Proxy = null;
            mc.Headers.Add("Content-type", "plain/text; charset=UTF-8");
            // The Accept-Language header follows the app language: "zh-cn" when
            // Language.CurrentLanguage is "Chinese", and "en-us" for every other language. This
            // lets the server pick the language of the directory it returns.
            if (Language.CurrentLanguage == "Chinese")
                mc.Headers.Add("Accept-Language", "zh-cn");
            else
                mc.Headers.Add("Accept-Language", "en-us");
            try
            {
                byte[] data = mc.DownloadData(new Uri(url));
                return Encoding.UTF8.GetString(data, 0, data.Length);
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region dontNetDieNow   
        /// <summary>
        /// Asks the player to switch input with setPlayerCmd:switchmode:mode and returns at once.
        /// The request runs on its own Task and any error is dropped. Callers therefore go on
        /// without knowing whether the switch happened.
        /// </summary>
        private void sendCommand(string mode)
        {
            Task.Run(() =>
            {
                MyWebClient mc = new MyWebClient();
                try
                {
                    // a31MusicModel is read when the task runs, so Show must have set it before
                    // any listener calls sendCommand.
                    mc.DownloadData(new Uri("http://" + a31MusicModel.IPAddress + "/httpapi.asp?command=setPlayerCmd:switchmode:" + mode));
                }
                catch (Exception)
                {

                }
            });
        }
        #endregion

        #region 获取内置USB中的本地播放列表
        /// <summary>
        /// Sends a BrowseQueue SOAP request for the queue named USBDiskQueue and returns the reply
        /// text, or null if the request fails. The reply carries the queue as escaped XML inside
        /// the body, and the USB listener unwraps it.
        /// </summary>
        private string getUSBPlayList()
        {
            StringBuilder request = new StringBuilder();
            request.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            request.AppendLine("<s:Body>");
            request.AppendLine("<u:BrowseQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            request.AppendLine("<QueueName>USBDiskQueue</QueueName>");
            request.AppendLine("</u:BrowseQueue>");
            request.AppendLine("</s:Body>");
            request.AppendLine("</s:Envelope>");
            MyWebClient mc = new MyWebClient();
            mc.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#BrowseQueue\"");
            mc.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            try
            {
                // The target is A31MusicModel.Current with its IP address and Port, not the
                // a31MusicModel field. The USB list therefore comes from whichever player is
                // current, on the /upnp/control/PlayQueue1 path.
                byte[] data = mc.UploadData(new Uri("http://" + A31MusicModel.Current.IPAddress + ":" + A31MusicModel.Current.Port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(request.ToString()));
                return Encoding.UTF8.GetString(data, 0, data.Length);
            }
            catch
            {
            }
            return null;
        }
        #endregion

        #region Radio Home

        /// <summary>
        /// These two static fields are shared by every instance. They are joined as
        /// "userName:password" into the Basic Authorization header of ReadRadiohome.
        /// </summary>
        private static string userName = "YOUR_USERNAME";
        private static string password = "YOUR_PASSWORD";

        /// <summary>
        /// Downloads an HTML page and pulls out a JSON object embedded in it as a code block, then
        /// deserializes it into Airable. The method returns null when no block is found or when any
        /// step throws, because the catch keeps the initial null.
        /// </summary>
        public static Airable ReadRadiohome(string url)
        {
            StringReader sr = null;
            Airable airable = null;
            try
            {
                MyWebClient mc = new MyWebClient();
                mc.Headers.Add("CONTENT-TYPE", "text/xml;charset=\"utf-8\"");
                // Basic authentication is the base64 of "name:password" in ASCII. For example,
                // "a:b" becomes "YTpi" and the header reads "Basic YTpi".
                mc.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(userName + ":" + password)));
                byte[] data = mc.DownloadData(new Uri(url));
                Encoding.UTF8.GetString(data, 0, data.Length);
                sr = new StringReader(Encoding.UTF8.GetString(data, 0, data.Length));
                string nextLine = null;
                StringBuilder sb = null;
                // sb being null means the scan has not yet entered the JSON block. Once sb exists,
                // every following line belongs to the block until the closing marker.
                while ((nextLine = sr.ReadLine()) != null)
                {
                    nextLine = nextLine.Trim();
                    if (sb == null)
                    {
                        // The block is recognised by a pair of lines: one ending with the col-50
                        // div, then one that is exactly "<code>{". The second line is read at
                        // once, so a div not followed by that line is simply passed over.
                        if (nextLine.EndsWith("<div class=\"col-50\">"))
                        {
                            nextLine = sr.ReadLine().Trim();
                            if (nextLine == "<code>{")
                            {
                                sb = new StringBuilder();
                                sb.AppendLine("{");
                            }
                        }
                    }
                    else
                    {
                        // The line that ends the code block is not copied. A closing brace is
                        // written in its place, so the object ends with "}" no matter what else
                        // that line held.
                        if (nextLine.EndsWith("</code>"))
                        {
                            sb.AppendLine("}");
                            // Before deserializing, the text is patched in two ways. Every ",}"
                            // becomes "}", and an empty "content" array is turned into an empty
                            // string value, so that key is read as a string. Only the first block
                            // is parsed, because of the break.
                            airable = JsonConvert.DeserializeObject<Airable>(sb.ToString().Replace(",}", "}").Replace("\"content\": []", "\"content\": \"\""));
                            break;
                        }
                        else
                        {
                            if (nextLine.Contains("</a>"))
                            {
                                nextLine = nextLine.Remove(nextLine.IndexOf("<a"), nextLine.IndexOf("\">") - nextLine.IndexOf("<a") + 2).Replace("</a>", "");
                            }
                            sb.AppendLine(nextLine);
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
            return airable;
        }
        #endregion


        #region DeviceName
        /// <summary>
        /// Downloads the document at url and returns the text between &lt;friendlyName&gt; tags, or
        /// null if no such line is met. Each line is trimmed first, and the loop does not stop at a
        /// match, so the last matching line wins.
        /// </summary>
        private string getDeviceName(string url)
        {
            string deviceName = null;
            StreamReader sr = null;
            MyWebClient mc = new MyWebClient();
            try
            {
                sr = new StreamReader(new MemoryStream(mc.DownloadData(new Uri(url))), Encoding.UTF8);
                string line = null;
                while ((line = sr.ReadLine().Trim()) != null)
                {
                    if (line.StartsWith("<friendlyName>"))
                    {
                        // Only the tags themselves are stripped. The line must hold the whole
                        // element, for example "<friendlyName>Living Room</friendlyName>" gives
                        // "Living Room".
                        deviceName = line.Replace("<friendlyName>", "").Replace("</friendlyName>", "");
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
            return deviceName;
        }
        #endregion

        /// <summary>
        /// The player this page was shown for, set by Show. The listeners and sendCommand read it
        /// later, so Show must run before any of them fires.
        /// </summary>
        private A31MusicModel a31MusicModel;

        /// <summary>
        /// Keeps a31 and builds the page from the top down: a 36-unit strip, a 90-unit title bar,
        /// then a scroll area filling the rest. Each source row follows the same layout: icon at X
        /// 30, label at X 130, arrow at X 550, with one listener attached to all four controls.
        /// </summary>
        public void Show(A31MusicModel a31)
        {
            a31MusicModel = a31;

            this.AddChidren(new Button { Height = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout });
            // The bar sits at Y 36, just under the strip, so its Bottom is 36 + 90 = 126. The
            // scroll area below starts there.
            var topFrameLayout = new FrameLayout { Height = Application.GetRealHeight(90), Y = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout };
            AddChidren(topFrameLayout);
            var titleLabel = new Button { TextID = Shared.SimpleControl.R.MyInternationalizationString.MusicSource, TextColor = SkinStyle.Current.MusicTextColor };
            topFrameLayout.AddChidren(titleLabel);
            var backButton = new Button { Width = Application.GetRealWidth(82), Height = Application.GetRealHeight(89), X = Application.GetRealWidth(10), Gravity = Gravity.CenterLeft, UnSelectedImagePath = "MusicIcon/HomepageBack.png" };
            topFrameLayout.AddChidren(backButton);
            // Back only detaches this page from its parent. The page underneath is shown again as
            // it was.
            backButton.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };
            var myMusicButton = new Button { Width = Application.GetRealWidth(154), Height = Application.GetRealHeight(90), X = Application.GetRealWidth(486), Gravity = Gravity.CenterLeft, UnSelectedImagePath = MainPage.LogoString };
            topFrameLayout.AddChidren(myMusicButton);



            // The height is DesignHeight minus the 126 units used above. For example, a
            // DesignHeight of 1136 leaves 1010 units for the list.
            var verticalScrolViewLayoutFrameLayout = new FrameLayout { Y = topFrameLayout.Bottom, Height = Application.GetRealHeight(Application.DesignHeight - 126), BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout };
            this.AddChidren(verticalScrolViewLayoutFrameLayout);

            var verticalScrolViewLayout = new VerticalScrolViewLayout();
            verticalScrolViewLayoutFrameLayout.AddChidren(verticalScrolViewLayout);

            //privateFM
            var privateFM = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            verticalScrolViewLayout.AddChidren(privateFM);
            var privateFMButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/musicMusic.png", SelectedImagePath = "MusicIcon/HomepageMusicSelected.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            privateFM.AddChidren(privateFMButton);
            var privateFMLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.Musicmusic, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), TextColor = SkinStyle.Current.MusicTextColor };
            privateFM.AddChidren(privateFMLabel);
            var privateFM_NextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550) };
            privateFM.AddChidren(privateFM_NextButton);
            // Nothing is fetched here. The background task only posts back to the main thread, so
            // the loader shows for at most one round trip before A31LocalMusic is pushed on top
            // and shown for a31.
            EventHandler<MouseEventArgs> privateFMListener = (sender, e) =>
            {
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                Task.Run(() =>
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                        A31LocalMusic a31LocalMusic = new A31LocalMusic();
                        MainPage.MainFrameLayout.AddChidren(a31LocalMusic);
                        a31LocalMusic.Show(a31);
                    });
                });
            };
            // Attaching the same handler to the row and its three children makes a tap anywhere in
            // the row act the same way.
            privateFM.MouseUpEventHandler += privateFMListener;
            privateFMLabel.MouseUpEventHandler += privateFMListener;
            privateFM_NextButton.MouseUpEventHandler += privateFMListener;
            privateFMButton.MouseUpEventHandler += privateFMListener;

            //USBDISK
            var USBDisk = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            verticalScrolViewLayout.AddChidren(USBDisk);
            var USBDiskButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/USB.png", SelectedImagePath = "MusicIcon/USBselected.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            USBDisk.AddChidren(USBDiskButton);
            var USBDiskLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.MuiscUSB, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), TextColor = SkinStyle.Current.MusicTextColor };
            USBDisk.AddChidren(USBDiskLabel);
            var USBDiskNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550) };
            USBDisk.AddChidren(USBDiskNextButton);
            // Fetches the USB queue on a worker thread and turns each track into a MusicInfo. The
            // finally block always opens A31Usbmusic, so a failed fetch or parse still shows the
            // page, with the tracks parsed so far or an empty list.
            EventHandler<MouseEventArgs> uSBDiskListener = (sender, e) =>
            {
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                Task.Run(() =>
                {
                    List<MusicInfo> musicInfoList = new List<MusicInfo>();
                    try
                    {
                        string usbPlayListStr = getUSBPlayList();
                        // A null reply returns from the task body. The finally still runs, so
                        // A31Usbmusic opens with the empty list.
                        if (usbPlayListStr == null)
                        {
                            return;
                        }
                        SecurityElement usbPlayListSe = Shared.SecurityElementParser.FromString(usbPlayListStr);
                        // The SOAP reply is walked down through the first child at each level
                        // until an element with no children is reached. That innermost element's
                        // text holds the queue document as escaped XML.
                        while (usbPlayListSe.Children != null)
                        {
                            usbPlayListSe = usbPlayListSe.Children[0] as SecurityElement;
                        }
                        // The escaped text is parsed again as its own document. Its Tracks element
                        // holds one child per song.
                        SecurityElement musicListSE = Shared.SecurityElementParser.FromString(usbPlayListSe.Text);
                        SecurityElement musiclistList = musicListSE.SearchForChildByTag("Tracks");
                        // Each Tracks child gives one MusicInfo: URL from the track itself, and
                        // the other fields from the DIDL item inside its Metadata. A track without
                        // Metadata or item throws, which ends the loop, and the list keeps the
                        // tracks read so far.
                        foreach (SecurityElement track in musiclistList.Children)
                        {
                            MusicInfo mi = new MusicInfo();
                            mi.URL = track.SearchForTextOfTag("URL");
                            // A bare & makes SecurityElement.FromString fail, so it is escaped
                            // first. Any & that is already escaped becomes "&amp;amp;", and its
                            // text then keeps the extra entity.
                            string metadataStr = track.SearchForTextOfTag("Metadata").Replace("&", "&amp;");
                            SecurityElement metadataSe = Shared.SecurityElementParser.FromString(metadataStr);
                            // Title, artist, album, res text and album id are read from the first
                            // item element of the metadata.
                            SecurityElement info = metadataSe.SearchForChildByTag("item");
                            mi.Title = info.SearchForTextOfTag("dc:title");
                            mi.Artist = info.SearchForTextOfTag("upnp:artist");
                            mi.Album = info.SearchForTextOfTag("upnp:album");
                            mi.Duration = info.SearchForTextOfTag("res");
                            mi.AlbumId = info.SearchForTextOfTag("song:albumid");
                            musicInfoList.Add(mi);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // The page is built on the main thread, because the worker thread must not
                        // touch MainFrameLayout.
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                            A31Usbmusic usbmusic = new A31Usbmusic();
                            MainPage.MainFrameLayout.AddChidren(usbmusic);
                            usbmusic.show(a31, musicInfoList);
                        });
                    }
                });
            };
            USBDisk.MouseUpEventHandler += uSBDiskListener;
            USBDiskLabel.MouseUpEventHandler += uSBDiskListener;
            USBDiskNextButton.MouseUpEventHandler += uSBDiskListener;
            USBDiskButton.MouseUpEventHandler += uSBDiskListener;

            //Favourite Songs
            var favouriteSongs = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            verticalScrolViewLayout.AddChidren(favouriteSongs);
            var favouriteSongsButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/mylist.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            favouriteSongs.AddChidren(favouriteSongsButton);
            var favouriteSongsLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.Musiclist, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), Gravity = Gravity.CenterLeft, TextColor = SkinStyle.Current.MusicTextColor };
            favouriteSongs.AddChidren(favouriteSongsLabel);
            var favouriteSongsNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550), Gravity = Gravity.CenterLeft };
            favouriteSongs.AddChidren(favouriteSongsNextButton);
            // Like the privateFM row, this posts straight back to the main thread. A31MyList is
            // shown with null rather than the player model.
            EventHandler<MouseEventArgs> favouriteSongsListener = (sender, e) =>
            {
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                Task.Run(() =>
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                        A31MyList a31MyList = new A31MyList();
                        MainPage.MainFrameLayout.AddChidren(a31MyList);
                        a31MyList.Show(null);
                    });
                });
            };
            favouriteSongsLabel.MouseUpEventHandler += favouriteSongsListener;
            favouriteSongsNextButton.MouseUpEventHandler += favouriteSongsListener;
            favouriteSongs.MouseUpEventHandler += favouriteSongsListener;

            //MyLike
            var myLike = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            verticalScrolViewLayout.AddChidren(myLike);
            var myLikeButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/like.png", SelectedImagePath = "MusicIcon/likeSelected.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            myLike.AddChidren(myLikeButton);
            var myLikeLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.Musiclike, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), TextColor = SkinStyle.Current.MusicTextColor };
            myLike.AddChidren(myLikeLabel);
            var myLikeNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550) };
            myLike.AddChidren(myLikeNextButton);
            // Same pattern as the privateFM row: the loader is hidden and A31LikeList is pushed
            // and shown for a31.
            EventHandler<MouseEventArgs> myLikeListener = (sender, e) =>
            {
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                Task.Run(() =>
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                        A31LikeList a31like = new A31LikeList();
                        MainPage.MainFrameLayout.AddChidren(a31like);
                        a31like.Show(a31);
                    });
                });
            };
            myLike.MouseUpEventHandler += myLikeListener;
            myLikeLabel.MouseUpEventHandler += myLikeListener;
            myLikeNextButton.MouseUpEventHandler += myLikeListener;
            myLikeButton.MouseUpEventHandler += myLikeListener;

            //DLNA
            var dlna = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            verticalScrolViewLayout.AddChidren(dlna);
            var dlnaButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/dlnaSource.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            dlna.AddChidren(dlnaButton);
            var dlnaLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.Musicdlna, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), Gravity = Gravity.CenterLeft, TextColor = SkinStyle.Current.MusicTextColor };
            dlna.AddChidren(dlnaLabel);
            var dlnaNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550), Gravity = Gravity.CenterLeft };
            dlna.AddChidren(dlnaNextButton);
            // Finds a media server with SSDP, reads its description to find the ContentDirectory
            // control URL, and browses the root container. If no server answers, an alert is shown
            // instead of the DLNA page. Otherwise A31Dlna opens with the server and the items
            // read.
            EventHandler<MouseEventArgs> dlnaListener = (sender, e) =>
            {
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                Task.Run(() =>
                {
                    List<MusicInfo> list = new List<MusicInfo>();
                    // dlnaServer stays null unless a reply with a LOCATION header arrives. The
                    // finally block uses it to choose between the alert and the page.
                    DLNAServer dlnaServer = null;
                    try
                    {
                        Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                        // The socket is bound to the first free UDP port from 10000 upward. Bind
                        // fails on a port in use, and the catch moves on to the next port.
                        for (int i = 10000; i < 65535; i++)
                        {
                            try
                            {
                                socket.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Any, i));
                                break;
                            }
                            catch
                            {
                                continue;
                            }
                        }
                        // ReceiveFrom fills recv with the sender's address. It starts as an empty
                        // endpoint because any sender is accepted.
                        EndPoint recv = new System.Net.IPEndPoint(0, 0);
                        // An SSDP M-SEARCH for MediaServer:1 devices. Mx:3 lets devices wait up to
                        // 3 seconds before they answer, matching the 3-second send window below.
                        string st = "M-SEARCH * HTTP/1.1\r\n" + "Man:\"ssdp:discover\"\r\n" + "Mx:3\r\n" + "Host:239.255.255.250:1900\r\n" + "St: urn:schemas-upnp-org:device:MediaServer:1\r\n" + "\r\n";
                        var messageBytes = Encoding.ASCII.GetBytes(st);
                        // A second task repeats the search every 500 ms until 3000 ms have passed,
                        // about 6 or 7 sends, and then closes the socket. Closing it ends a
                        // ReceiveFrom that is still waiting, and the exception that follows leads
                        // to the alert.
                        Task.Run(() =>
                        {
                            DateTime dt = DateTime.Now;
                            while (socket != null)
                            {
                                if ((DateTime.Now - dt).TotalMilliseconds > 3000)
                                {
                                    break;
                                }
                                socket.SendTo(messageBytes, new IPEndPoint(System.Net.IPAddress.Parse(Shared.AppSettings.Get("MusicSsdpAddress", "239.255.255.250")), int.Parse(Shared.AppSettings.Get("MusicSsdpPort", "1900"))));
                                System.Threading.Thread.Sleep(500);
                            }

                            if (socket != null)
                            {
                                socket.Close();
                                socket = null;
                            }
                        });
                        byte[] buffer = new byte[1024];
                        // Only the first reply is read, and at most 1024 bytes of it. Any later
                        // answers from other servers are ignored, and the socket is closed right
                        // after.
                        int receive = socket.ReceiveFrom(buffer, ref recv);
                        socket.Close();
                        socket = null;
                        string returnString = Encoding.UTF8.GetString(buffer);
                        if (receive != 0)
                        {
                            MemoryStream ms = new MemoryStream(buffer, 0, receive);
                            StreamReader sr = new StreamReader(ms);
                            string location = null;
                            string lineString = null;
                            while ((lineString = sr.ReadLine()) != null)
                            {
                                if (lineString.StartsWith("LOCATION: http://"))
                                {
                                    dlnaServer = new DLNAServer();
                                    location = lineString.Replace("LOCATION: ", "");
                                    dlnaServer.URL = lineString.Replace("LOCATION: http://", "").Split('/')[0];
                                    break;
                                }
                            }
                            sr.Close();
                            ms.Close();
                            if (dlnaServer == null)
                            {
                                return;
                            }
                            // getCommand always returns a path, at worst its fixed fallback, so
                            // the Browse below always has a target.
                            dlnaServer.ControlURL = getCommand(location);
                            string dlnaList = readDlnaList(dlnaServer, "0");

                            if (dlnaList != null)
                            {
                                // The Browse result is DIDL-Lite escaped inside the SOAP body. It
                                // is unescaped and then cut down to the DIDL-Lite element, so it
                                // can be loaded as its own document. "&amp;" is replaced last, so
                                // "&amp;lt;" ends up as "&lt;" and titles stay valid XML.
                                dlnaList = dlnaList.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&amp;", "&").Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");
                                // index is where the DIDL-Lite element opens and lastindex is just
                                // past its closing tag. For example, 120 and 900 make Substring
                                // take 780 characters, the element alone without the SOAP wrapper.
                                int index = dlnaList.IndexOf("<DIDL-Lite");
                                int lastindex = dlnaList.IndexOf("</DIDL-Lite>") + "</DIDL-Lite>".Length;
                                if (index < lastindex)
                                {
                                    XmlDocument xmlDocument = new XmlDocument();
                                    // With no resolver, LoadXml does not fetch any external DTD or
                                    // entity named in the server's reply.
                                    xmlDocument.XmlResolver = null;
                                    xmlDocument.LoadXml(dlnaList.Substring(index, lastindex - index));
                                    // Every child of the DIDL-Lite root, container or item,
                                    // becomes one MusicInfo with its id attribute and its dc:title
                                    // as dlnalistName. A failure partway stops the loop, but the
                                    // items added so far still reach the page because dlnaServer
                                    // is already set.
                                    foreach (XmlNode xmlNode in xmlDocument.ChildNodes[0].ChildNodes)
                                    {
                                        MusicInfo mi = new MusicInfo();
                                        mi.ID = xmlNode.Attributes["id"].Value;
                                        foreach (XmlNode childNode in xmlNode.ChildNodes)
                                        {
                                            switch (childNode.Name)
                                            {
                                                case "dc:title":
                                                    mi.dlnalistName = childNode.InnerText;
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        list.Add(mi);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                            // A null server covers three cases: no reply within the window, a
                            // reply without a LOCATION line, or an exception before the server was
                            // recorded.
                            if (dlnaServer == null)
                            {
                                new Alert(Language.StringByID(MyInternationalizationString.Musicprompt), Language.StringByID(MyInternationalizationString.Musicdevice), Language.StringByID(MyInternationalizationString.MusicOK)).Show();
                                return;
                            }
                            A31Dlna a31Dlna = new A31Dlna();
                            MainPage.MainFrameLayout.AddChidren(a31Dlna);
                            a31Dlna.show(dlnaServer, list);
                        });
                    }
                });
            };
            dlna.MouseUpEventHandler += dlnaListener;
            dlnaLabel.MouseUpEventHandler += dlnaListener;
            dlnaNextButton.MouseUpEventHandler += dlnaListener;
            dlnaButton.MouseUpEventHandler += dlnaListener;
            
            //CN Radio
            var CNRadio = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            var cnradioButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/local.png", SelectedImagePath = "MusicIcon/localselected.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            CNRadio.AddChidren(cnradioButton);
            var cnRadioLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.cnRadio, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), Gravity = Gravity.CenterLeft, TextColor = SkinStyle.Current.MusicTextColor };
            CNRadio.AddChidren(cnRadioLabel);
            var cnRadioNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550), Gravity = Gravity.CenterLeft };
            CNRadio.AddChidren(cnRadioNextButton);
            // Downloads the radio directory from the TuneInUrl setting with the partnerId query on
            // a worker thread. A31CNRadio then opens with that text, which is null if the download
            // failed.
            EventHandler<MouseEventArgs> cNRadioListener = (sender, e) =>
            {
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                Task.Run(() =>
                {
                    string radioList = readRadioList(Shared.AppSettings.Get("TuneInUrl", "http://opml.radiotime.com") + "/Browse.ashx?partnerId=YOUR_PARTNER_ID");
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                        A31CNRadio cnRadioPage = new A31CNRadio();
                        MainPage.MainFrameLayout.AddChidren(cnRadioPage);
                        cnRadioPage.show(a31MusicModel, radioList);
                    });
                });
            };
            CNRadio.MouseUpEventHandler += cNRadioListener;
            cnRadioLabel.MouseUpEventHandler += cNRadioListener;
            cnRadioNextButton.MouseUpEventHandler += cNRadioListener;
            cnradioButton.MouseUpEventHandler += cNRadioListener;
            
            //global Radio
            var vtunerRadio = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            var vtunerRadioButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/bluetooth.png", SelectedImagePath = "MusicIcon/bluetoothselected.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            vtunerRadio.AddChidren(vtunerRadioButton);
            var vtuner = new Button { Height = Application.GetRealHeight(100), Text = "vTuner", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130) };
            vtunerRadio.AddChidren(vtuner);
            var vtunerNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(550), Gravity = Gravity.CenterLeft };
            vtunerRadio.AddChidren(vtunerNextButton);
            // Loads the vTuner top menu into a31MusicModel.vTunerList and then opens A31vTuner.
            // The finally block opens the page even when the download or parse fails, with the
            // list left empty or partly filled.
            EventHandler<MouseEventArgs> vtunerRadioListener = (sender, e) =>
            {
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                // The list is replaced before the task starts, so A31vTuner only sees entries from
                // this fetch and never stale ones.
                a31MusicModel.vTunerList = new List<MusicInfo>();
                Task.Run(() =>
                {
                    try
                    {
                        string getvTunerList = readRadioList(Shared.AppSettings.Get("VTunerUrl", "http://iriver.vtuner.com") + "/setupapp/iriver/asp/browsexml/loginXML.asp?mac=YOUR_VTUNER_MAC&dlang=eng");
                        if (getvTunerList == null)
                        {
                            // A null result gets exactly one more attempt with the same URL. A
                            // second null makes the parse below throw, and the catch leaves the
                            // list empty.
                            getvTunerList = readRadioList(Shared.AppSettings.Get("VTunerUrl", "http://iriver.vtuner.com") + "/setupapp/iriver/asp/browsexml/loginXML.asp?mac=YOUR_VTUNER_MAC&dlang=eng");
                        }
                        var vtunerChilden = Shared.SecurityElementParser.FromString(getvTunerList);
                        foreach (var item in vtunerChilden.Children)
                        {
                            // Only children tagged "Item" are kept. Title, UrlDir and ItemType
                            // fill Title, URL and Cntype of each entry.
                            if (((SecurityElement)item).Tag == "Item")
                            {
                                a31MusicModel.vTunerList.Add(new MusicInfo
                                {
                                    Title = ((SecurityElement)item).SearchForTextOfTag("Title"),
                                    URL = ((SecurityElement)item).SearchForTextOfTag("UrlDir"),
                                    Cntype = ((SecurityElement)item).SearchForTextOfTag("ItemType")
                                });
                            }
                        }
                    }
                    catch
                    { }
                    finally
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                            A31vTuner a31vTuner = new A31vTuner();
                            MainPage.MainFrameLayout.AddChidren(a31vTuner);
                            // The label text "vTuner" is passed on together with the model.
                            a31vTuner.Show(a31MusicModel, vtuner.Text);
                        });
                    }
                });
            };
            vtunerRadio.MouseUpEventHandler += vtunerRadioListener;
            vtuner.MouseUpEventHandler += vtunerRadioListener;
            vtunerNextButton.MouseUpEventHandler += vtunerRadioListener;
            vtunerRadioButton.MouseUpEventHandler += vtunerRadioListener;

            //Pandora
            var pandora = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            verticalScrolViewLayout.AddChidren(pandora);
            var pandoraButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/pandora.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            pandora.AddChidren(pandoraButton);
            var pandoraLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.Pandora, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), Gravity = Gravity.CenterLeft, TextColor = SkinStyle.Current.MusicTextColor };
            pandora.AddChidren(pandoraLabel);
            var pandoraNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550), Gravity = Gravity.CenterLeft };
            pandora.AddChidren(pandoraNextButton);
            // Same main-thread pattern as the other local rows. A31Pandora is pushed and shown for
            // a31.
            EventHandler<MouseEventArgs> pandoraListener = (sender, e) =>
            {
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                Task.Run(() =>
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                        SmartHome.UI.SimpleControl.Phone.Music.A31Pandora a31Pandora = new SmartHome.UI.SimpleControl.Phone.Music.A31Pandora();
                        MainPage.MainFrameLayout.AddChidren(a31Pandora);
                        a31Pandora.show(a31);
                    });
                });
            };
            pandoraLabel.MouseUpEventHandler += pandoraListener;
            pandoraNextButton.MouseUpEventHandler += pandoraListener;
            pandoraButton.MouseUpEventHandler += pandoraListener;
            pandora.MouseUpEventHandler += pandoraListener;

            //Spotify
            EventHandler<MouseEventArgs> spotifyListener = (sender, e) =>
            {
                string appName = "com.spotify.music";
                if (Application.DeviceType == Device.iOS)
                {
                    appName = "spotify:";
                }
                CommonClass.OpenApp(appName);
            };
            var spotify = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            verticalScrolViewLayout.AddChidren(spotify);
            var spotifyButton = new Button { Width = Application.GetMinRealAverage(61), Height = Application.GetMinRealAverage(81), UnSelectedImagePath = "MusicIcon/Spotify.png", SelectedImagePath = "MusicIcon/Spotifyselected.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            spotify.AddChidren(spotifyButton);
            var spotifyLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.Spotify, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), Gravity = Gravity.CenterLeft, TextColor = SkinStyle.Current.MusicTextColor };
            spotify.AddChidren(spotifyLabel);
            var spotifyNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550), Gravity = Gravity.CenterLeft };
            spotify.AddChidren(spotifyNextButton);
            spotifyButton.MouseUpEventHandler += spotifyListener;
            spotifyLabel.MouseUpEventHandler += spotifyListener;
            spotifyNextButton.MouseUpEventHandler += spotifyListener;
            spotify.MouseUpEventHandler += spotifyListener;

            //QQ Music
            EventHandler<MouseEventArgs> qqMusicListener = (sender, e) =>
            {
                string appName = "com.tencent.qqmusic";
                if (Application.DeviceType == Device.iOS)
                {
                    appName = "qqmusic:";
                }
                CommonClass.OpenApp(appName);
            };
            var qqMusic = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            verticalScrolViewLayout.AddChidren(qqMusic);
            var qqMusicButton = new Button { Width = Application.GetMinRealAverage(61), Height = Application.GetMinRealAverage(81), UnSelectedImagePath = "MusicIcon/qqmusic.png", SelectedImagePath = "MusicIcon/qqmusicselected.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            qqMusic.AddChidren(qqMusicButton);
            var qqMusicLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.qqmusic, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), Gravity = Gravity.CenterLeft, TextColor = SkinStyle.Current.MusicTextColor };
            qqMusic.AddChidren(qqMusicLabel);
            var qqMusicNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550), Gravity = Gravity.CenterLeft };
            qqMusic.AddChidren(qqMusicNextButton);
            qqMusicButton.MouseUpEventHandler += qqMusicListener;
            qqMusicLabel.MouseUpEventHandler += qqMusicListener;
            qqMusicNextButton.MouseUpEventHandler += qqMusicListener;
            qqMusic.MouseUpEventHandler += qqMusicListener;

            //Radio
            var radio = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            var radioButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/Rradio.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            radio.AddChidren(radioButton);
            var radioLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.radio, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), Gravity = Gravity.CenterLeft, TextColor = SkinStyle.Current.MusicTextColor };
            radio.AddChidren(radioLabel);
            var radioNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550), Gravity = Gravity.CenterLeft };
            radio.AddChidren(radioNextButton);
            // Hands the "airable/radios" path to Tidal.ReadPlayList with two callbacks. The first
            // removes this page and opens A31TidalLogin for A31MusicModel.Current. The second
            // receives a path and opens A31PlayListPage titled "Radios". Both switch to the main
            // thread because they may be invoked from elsewhere.
            EventHandler<MouseEventArgs> radioListener = (sender, e) =>
            {
                Tidal.ReadPlayList(
                    "airable/radios",
                    () =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            RemoveFromParent();
                            SmartHome.UI.SimpleControl.Phone.Music.A31TidalLogin tidalLogin = new SmartHome.UI.SimpleControl.Phone.Music.A31TidalLogin();
                            MainPage.MainFrameLayout.AddChidren(tidalLogin);
                            tidalLogin.Show(A31MusicModel.Current);
                        });
                    }, (path) =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                            SmartHome.UI.SimpleControl.Phone.Music.A31PlayListPage playListPage = new SmartHome.UI.SimpleControl.Phone.Music.A31PlayListPage();
                            MainPage.MainFrameLayout.AddChidren(playListPage);
                            playListPage.Show(path, "Radios");
                        });
                    });
            };
            radioNextButton.MouseUpEventHandler += radioListener;
            radioLabel.MouseUpEventHandler += radioListener;
            radioButton.MouseUpEventHandler += radioListener;
            radio.MouseUpEventHandler += radioListener;

            //Podcast
            var podcast = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            var podcastButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/podcast.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            podcast.AddChidren(podcastButton);
            var podcastLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.podcast, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), Gravity = Gravity.CenterLeft };
            podcast.AddChidren(podcastLabel);
            var podcastNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550), Gravity = Gravity.CenterLeft };
            podcast.AddChidren(podcastNextButton);
            // Opens A31CommonLogin for a31 with the feeds path appended to the AirableUrl setting,
            // using the row's label text as the title.
            EventHandler<MouseEventArgs> podcastListener = (sender, e) =>
            {
                SmartHome.UI.SimpleControl.Phone.Music.A31CommonLogin a31CommonLogin = new SmartHome.UI.SimpleControl.Phone.Music.A31CommonLogin();
                MainPage.MainFrameLayout.AddChidren(a31CommonLogin);
                a31CommonLogin.show(a31, Shared.AppSettings.Get("AirableUrl", "http://meta.airable.io") + "/view/airable/feeds", podcastLabel.Text);
            };
            podcastNextButton.MouseUpEventHandler += podcastListener;
            podcastLabel.MouseUpEventHandler += podcastListener;
            podcastButton.MouseUpEventHandler += podcastListener;
            podcast.MouseUpEventHandler += podcastListener;

            //Palco
            var palco = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            var palcoButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/PalcoMP3.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            palco.AddChidren(palcoButton);
            var palcoLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.Palco, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), Gravity = Gravity.CenterLeft };
            palco.AddChidren(palcoLabel);
            var palcoNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550), Gravity = Gravity.CenterLeft };
            palco.AddChidren(palcoNextButton);
            // Same as the podcast row, but the path "/view/palco" is appended to the AirableUrl
            // setting.
            EventHandler<MouseEventArgs> palcoListener = (sender, e) =>
            {
                SmartHome.UI.SimpleControl.Phone.Music.A31CommonLogin a31CommonLogin = new SmartHome.UI.SimpleControl.Phone.Music.A31CommonLogin();
                MainPage.MainFrameLayout.AddChidren(a31CommonLogin);
                a31CommonLogin.show(a31, Shared.AppSettings.Get("AirableUrl", "http://meta.airable.io") + "/view/palco", palcoLabel.Text);
            };
            palcoNextButton.MouseUpEventHandler += palcoListener;
            palcoLabel.MouseUpEventHandler += palcoListener;
            palcoButton.MouseUpEventHandler += palcoListener;
            palco.MouseUpEventHandler += palcoListener;

            //tidal
            var tidalmusic = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            verticalScrolViewLayout.AddChidren(tidalmusic);
            var tidalMusicButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/Tidal.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            tidalmusic.AddChidren(tidalMusicButton);
            var tidalMusicLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.tidal, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), Gravity = Gravity.CenterLeft, TextColor = SkinStyle.Current.MusicTextColor }; 
            tidalmusic.AddChidren(tidalMusicLabel);
            var tidalmusicNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", X = Application.GetRealWidth(550), Gravity = Gravity.CenterLeft };
            tidalmusic.AddChidren(tidalmusicNextButton);
            // Chooses the page by login state. With no Tidal.CurrentTidal, or one whose IsLogin is
            // false, the login page opens for a31MusicModel. Otherwise the Tidal home page opens
            // directly.
            EventHandler<MouseEventArgs> tidalmusicListener = (sender, e) =>
            {
                if (Tidal.CurrentTidal == null||!Tidal.CurrentTidal.IsLogin)
                {
                    SmartHome.UI.SimpleControl.Phone.Music.A31TidalLogin a31TidalMusicLogin = new SmartHome.UI.SimpleControl.Phone.Music.A31TidalLogin();
              
                    MainPage.MainFrameLayout.AddChidren(a31TidalMusicLogin);
                    a31TidalMusicLogin.Show(a31MusicModel);
                }
                else
                {
                    SmartHome.UI.SimpleControl.Phone.Music.A31TidalHomePage a31TidalHomePage = new SmartHome.UI.SimpleControl.Phone.Music.A31TidalHomePage();
                    MainPage.MainFrameLayout.AddChidren(a31TidalHomePage);
                    a31TidalHomePage.Show();
                }
            };
            tidalmusic.MouseUpEventHandler += tidalmusicListener;
            tidalMusicLabel.MouseUpEventHandler += tidalmusicListener;
            tidalmusicNextButton.MouseUpEventHandler += tidalmusicListener;
            tidalMusicButton.MouseUpEventHandler += tidalmusicListener;

            //Bluetooth
            var bluetooth = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            verticalScrolViewLayout.AddChidren(bluetooth);
            var bluetoothButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/bluetooth.png", SelectedImagePath = "MusicIcon/bluetoothselected.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            bluetooth.AddChidren(bluetoothButton);
            var bluetoothLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.Musicbluetooth, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), TextColor = SkinStyle.Current.MusicTextColor };
            bluetooth.AddChidren(bluetoothLabel);
            var bluetoothNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(550), Gravity = Gravity.CenterLeft };
            bluetooth.AddChidren(bluetoothNextButton);
            // Asks the player to switch to bluetooth input, then replaces the top two layers of
            // MainFrameLayout with a fresh A31PlayMusicPage showing an empty song list.
            EventHandler<MouseEventArgs> bluetoothListener = (sender, e) =>
              {
                  MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                  Task.Run(() =>
                  {
                      // sendCommand returns before its request completes, so the page change below
                      // does not wait for the player to switch.
                      sendCommand("bluetooth");
                      Application.RunOnMainThread(() =>
                      {
                          MainPage.Loading.Hide();
                          // Each RemoveAt takes the current last child, so the two calls drop the
                          // two topmost layers. The play page then goes on top.
                          MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                          MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                          A31PlayMusicPage a31PlayMusicPage = new A31PlayMusicPage();
                          MainPage.MainFrameLayout.AddChidren(a31PlayMusicPage);
                          a31PlayMusicPage.Show(new List<MusicInfo>());
                      });
                  });
              };
            bluetooth.MouseUpEventHandler += bluetoothListener;
            bluetoothLabel.MouseUpEventHandler += bluetoothListener;
            bluetoothNextButton.MouseUpEventHandler += bluetoothListener;
            bluetoothButton.MouseUpEventHandler += bluetoothListener;

            //LineInput
            var lineInput = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            verticalScrolViewLayout.AddChidren(lineInput);
            var lineInputButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/muiscline.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            lineInput.AddChidren(lineInputButton);
            var lineInputLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.linein, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), TextColor = SkinStyle.Current.MusicTextColor };
            lineInput.AddChidren(lineInputLabel);
            var lineInputNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(550), Gravity = Gravity.CenterLeft };
            lineInput.AddChidren(lineInputNextButton);
            // Identical to the bluetooth row except that the switchmode value sent is "line-in".
            EventHandler<MouseEventArgs> lineInputListener = (sender, e) =>
              {
                  MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                  Task.Run(() =>
                  {
                      sendCommand("line-in");
                      Application.RunOnMainThread(() =>
                      {
                          MainPage.Loading.Hide();
                          MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                          MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                          A31PlayMusicPage a31PlayMusicPage = new A31PlayMusicPage();
                          MainPage.MainFrameLayout.AddChidren(a31PlayMusicPage);
                          a31PlayMusicPage.Show(new List<MusicInfo>());
                      });
                  });
              };
            lineInput.MouseUpEventHandler += lineInputListener;
            lineInputLabel.MouseUpEventHandler += lineInputListener;
            lineInputNextButton.MouseUpEventHandler += lineInputListener;
            lineInputButton.MouseUpEventHandler += lineInputListener;

            //Setup
            var setUp = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            verticalScrolViewLayout.AddChidren(setUp);
            var setUpButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/set.png", SelectedImagePath = "MusicIcon/setSelected.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            setUp.AddChidren(setUpButton);
            var setUpLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.Musicset, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), Gravity = Gravity.CenterLeft, TextColor = SkinStyle.Current.MusicTextColor };
            setUp.AddChidren(setUpLabel);
            var setUpNextButton = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550), Gravity = Gravity.CenterLeft };
            setUp.AddChidren(setUpNextButton);
            // Opens SetUpPage for a31MusicModel with the same loader and main-thread pattern.
            EventHandler<MouseEventArgs> setUpListener = (sender, e) =>
              {
                  MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                  Task.Run(() =>
                  {
                      Application.RunOnMainThread(() =>
                      {
                          MainPage.Loading.Hide();
                          SmartHome.SetUpPage setUpPage = new SmartHome.SetUpPage();
                          MainPage.MainFrameLayout.AddChidren(setUpPage);
                          setUpPage.Show(a31MusicModel);
                      });
                  });
              };
            setUp.MouseUpEventHandler += setUpListener;
            setUpLabel.MouseUpEventHandler += setUpListener;
            setUpNextButton.MouseUpEventHandler += setUpListener;
            setUpButton.MouseUpEventHandler += setUpListener;
            var deleteRow = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            verticalScrolViewLayout.AddChidren(deleteRow);
            var deleteRadioButton = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), UnSelectedImagePath = "MusicIcon/delplayer.png", TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(30), Gravity = Gravity.CenterLeft };
            deleteRow.AddChidren(deleteRadioButton);
            var deleteLabel = new Button { Height = Application.GetRealHeight(100), TextID = Shared.SimpleControl.R.MyInternationalizationString.Deletemusicplayer, TextAlignment = TextAlignment.CenterVertical, X = Application.GetRealWidth(130), Gravity = Gravity.CenterLeft, TextColor = SkinStyle.Current.MusicTextColor };
            deleteRow.AddChidren(deleteLabel);

            // Asks for confirmation first. Only a true result from the alert removes the player
            // and rebuilds the music list, and cancelling leaves everything unchanged.
            EventHandler<MouseEventArgs> deleteListener = (sender, e) =>
              {
                  Alert alert = new Alert(Language.StringByID(MyInternationalizationString.prompt), Language.StringByID(MyInternationalizationString.Deletemusicplayer), Language.StringByID(MyInternationalizationString.cancel), Language.StringByID(MyInternationalizationString.confirm));
                  alert.ResultEventHandler += (arg1, arg2) =>
                  {
                      if (arg2)
                      {
                          // The model is removed from the shared list and saved before any page
                          // changes, so the rebuilt MyMusic no longer lists it.
                          A31MusicModel.A31MusicModelList.Remove(a31MusicModel);
                          A31MusicModel.Save();
                          // The index is recomputed after each removal. For example, with five
                          // layers 0 to 4 and this page at 4, the first call removes layer 2, and
                          // the second removes the old layer 3 (now at 2). RemoveFromParent then
                          // takes this page off, leaving layers 0 and 1.
                          MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 3);
                          MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 2);
                          RemoveFromParent();
                          MyMusic myMusic = new MyMusic();
                          MainPage.MainFrameLayout.AddChidren(myMusic);
                          // A new MyMusic is pushed on top and shown with true after the removals.
                          myMusic.Show(true);
                      }
                  };
                  alert.Show();
              };
            deleteRow.MouseUpEventHandler += deleteListener;
            deleteLabel.MouseUpEventHandler += deleteListener;
            deleteRadioButton.MouseUpEventHandler += deleteListener;
        }
    }
}
