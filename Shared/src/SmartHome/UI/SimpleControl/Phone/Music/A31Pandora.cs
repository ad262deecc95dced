/*
 * Logs a networked audio player into its Pandora queue and loads the resulting station list, then
 * hands off to A31PandoraList to show it. show builds the login page, and if saved credentials
 * deserialize from PandoraConfig.FileName it tries to load the list straight away. A manual login
 * posts a BackUpQueue SOAP request carrying the credentials, polls the device's "Pandora" queue
 * until its MarkSearch value is 1, and then fetches the full queue list. Every device request goes
 * over HTTP POST to /upnp/control/PlayQueue1 at the player's IPAddress and Port. All network and
 * parsing work runs in Task.Run, and UI updates return through Application.RunOnMainThread.
 */
using Shared;
using SmartHome.UI.SimpleControl.Phone.Music;
using System;
using System.Xml;
using System.Net;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.IO;
using Shared.Net;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
    using SimpleControl = Shared.SimpleControl;
    using R = Shared.SimpleControl.R;

    class A31Pandora : FrameLayout
    {
        /// <summary>
        /// Player whose IPAddress and Port Login, readList() and PandoraList use. show must set it
        /// before any of those methods run, and readList(a31, ...) adds parsed stations to its
        /// PanRadioInfoList.
        /// </summary>
        A31MusicModel currentMusiceA31;
        /// <summary>
        /// Builds the page and wires up its handlers. The 36-unit strip plus the 100-unit top bar
        /// give the 136-unit offset at which the content area starts.
        /// </summary>
        public void show(A31MusicModel a31)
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
            Button singUpbtn = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = SimpleControl.MainPage.LogoString
            };
            topframelayout.AddChidren(singUpbtn);
            Button back = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };
            topframelayout.AddChidren(back);
            // Closing the page only detaches it from its parent; no request is cancelled.
            back.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
            {
                this.RemoveFromParent();
            };

            FrameLayout verticalScrolViewLayout = new FrameLayout();
            // Fills the rest of the design height below the two top bars (DesignHeight minus the
            // 36 + 100 units above).
            verticalScrolViewLayout.Height = Application.GetRealHeight(Application.DesignHeight - 136);
            verticalScrolViewLayout.Y = Application.GetRealHeight(136);
            verticalScrolViewLayout.BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout;
            this.AddChidren(verticalScrolViewLayout);

            Button loginBtn = new Button()
            {
                Height = Application.GetRealHeight(100),
                TextID = SimpleControl.R.MyInternationalizationString.Tologin,
                TextAlignment = TextAlignment.Left,
                X = Application.GetRealWidth(25),
                Y = Application.GetRealHeight(10),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            verticalScrolViewLayout.AddChidren(loginBtn);

            EditText username = new EditText()
            {
                Width = Application.GetRealWidth(590),
                Height = Application.GetRealHeight(80),
                X = Application.GetRealWidth(25),
                Y = Application.GetRealHeight(130),
                TextAlignment = TextAlignment.Center,
                BackgroundColor = SkinStyle.Current.MusicEditTextBackgroundColor,
                PlaceholderText = Language.StringByID(R.MyInternationalizationString.Youremail),
                PlaceholderTextColor = SkinStyle.Current.MusicEditTextPlaceholderTextColor,
                TextColor = SkinStyle.Current.MusicTextColor,
                BorderWidth = 2,
                BorderColor = SkinStyle.Current.MusicEditBorderColor,
                Radius = 2
            };
            verticalScrolViewLayout.AddChidren(username);

            EditText password = new EditText()
            {
                Width = Application.GetRealWidth(590),
                Height = Application.GetRealHeight(80),
                X = Application.GetRealWidth(25),
                Y = Application.GetRealHeight(230),
                TextAlignment = TextAlignment.Center,
                BackgroundColor = SkinStyle.Current.MusicEditTextBackgroundColor,
                SecureTextEntry = true,
                PlaceholderText = Language.StringByID(R.MyInternationalizationString.Yourpassword),
                PlaceholderTextColor = SkinStyle.Current.MusicEditTextPlaceholderTextColor,
                TextColor = SkinStyle.Current.MusicTextColor,
                BorderWidth = 2,
                BorderColor = SkinStyle.Current.MusicEditBorderColor,
                Radius = 2
            };
            verticalScrolViewLayout.AddChidren(password);

            Button rigister = new Button()
            {
                Height = Application.GetRealHeight(100),
                TextID = SimpleControl.R.MyInternationalizationString.Toregister,
                TextAlignment = TextAlignment.Left,
                X = Application.GetRealWidth(25),
                Y = Application.GetRealHeight(350),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            verticalScrolViewLayout.AddChidren(rigister);

            Button login = new Button()
            {
                Width = Application.GetRealWidth(590),
                Height = Application.GetRealHeight(100),
                TextID = SimpleControl.R.MyInternationalizationString.login,
                TextSize = 18,
                X = Application.GetRealWidth(25),
                Y = Application.GetRealHeight(450),
                BackgroundColor = 0xff656565
            };
            verticalScrolViewLayout.AddChidren(login);
            // The press highlight set on MouseDown is reset here, so the button returns to grey
            // even when validation fails.
            login.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                login.BackgroundColor = 0xff656565;
                // Input that is only whitespace counts as empty. Nothing is sent, and only a tip
                // alert is shown.
                if (username.Text.Trim() == "" || password.Text.Trim() == "")
                {
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    return;
                }
                SimpleControl.MainPage.Loading.Start("Loging...");
                // The texts are copied on the main thread so the background task never reads the
                // EditText controls. The copied values are untrimmed.
                string temusername = username.Text;
                string tempassword = password.Text;
                // The polling login can block for up to about 9 seconds, so it runs off the UI
                // thread while the loading indicator is shown.
                Task.Run(() =>
                {
                    int result = loginPadora(a31, temusername, tempassword);
                    Application.RunOnMainThread(() =>
                    {
                        SimpleControl.MainPage.Loading.Hide();
                        // 1 means the device accepted the login and the list was loaded, 3 means
                        // bad credentials, and any other value, including the 0 returned on
                        // exceptions or timeout, is reported as a network error.
                        switch (result)
                        {
                            case 1:
                                {
                                    this.RemoveFromParent();
                                    SimpleControl.MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.successful), 1000);
                                    A31PandoraList a31Search = new A31PandoraList();
                                    SimpleControl.MainPage.MainFrameLayout.AddChidren(a31Search);
                                    // The list page reads a31.PanRadioInfoList, which readList has
                                    // already filled during loginPadora.
                                    a31Search.show(a31, username.Text.Trim(), password.Text.Trim());
                                    break;
                                }
                            case 3:
                                {
                                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.Accountorpassworderro),
                                        Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                    break;
                                }
                            default:
                                {
                                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.networkerrors), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                    break;
                                }
                        }
                    });
                });
            };
            // Highlight colour while pressed. MouseUp restores the grey.
            login.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
            {
                login.BackgroundColor = 0xfffe5e00;
            };

            // Saved credentials come from an earlier successful readList. If they deserialize to a
            // non-null config, the fields are prefilled and the station list is loaded without
            // waiting for the login button.
            PandoraConfig pandoraConfig = JsonConvert.DeserializeObject<PandoraConfig>(Encoding.UTF8.GetString(FileUtils.ReadFile(PandoraConfig.FileName)));
            if (pandoraConfig != null)
            {
                SimpleControl.MainPage.Loading.Start();
                username.Text = pandoraConfig.UserName;
                password.Text = pandoraConfig.Passwrod;
                Task.Run(() =>
                {
                    bool loaded = false;
                    // Any exception from the requests or the XML parsing leaves loaded false, so
                    // the login page simply stays visible for a manual attempt.
                    try
                    {
                        loaded = readList(a31, pandoraConfig.UserName, pandoraConfig.Passwrod);
                    }
                    catch
                    {
                    }
                    Application.RunOnMainThread(() =>
                    {
                        SimpleControl.MainPage.Loading.Hide();
                        // On failure the prefilled fields remain, so the user can press login with
                        // the saved values.
                        if (!loaded)
                        {
                            return;
                        }
                        this.RemoveFromParent();
                        A31PandoraList a31Search = new A31PandoraList();
                        SimpleControl.MainPage.MainFrameLayout.AddChidren(a31Search);
                        a31Search.show(a31, pandoraConfig.UserName, pandoraConfig.Passwrod);
                    });
                });
            }
        }
        /// <summary>
        /// Sends the credentials through Login, then polls the device's "Pandora" queue every 500
        /// ms for up to 9000 ms (about 18 attempts) until its MarkSearch value is 1. It returns the
        /// last MarkSearch value read, or 0 if none was parsed. If the device keeps reporting 3,
        /// the loop runs to the timeout and returns 3. Any exception ends the loop and returns the
        /// value reached so far.
        /// </summary>
        private int loginPadora(A31MusicModel a31, string username, string password)
        {
            int result = 0;
            try
            {
                // The BackUpQueue response body is not inspected; the outcome is read only from
                // the polled queue.
                var r = Login(username, password);

                DateTime time = DateTime.Now;
                while ((DateTime.Now - time).TotalMilliseconds < 9000)
                {
                    Thread.Sleep(500);
                    var s = readList();
                    if (s != null)
                    {
                        // Unescapes the inner queue XML, which the SOAP response carries as entity
                        // text. "&amp;" is replaced first, so "&amp;lt;" becomes "&lt;" and then
                        // "<". The XML declaration and any leftover entity fragments are then
                        // stripped so the PlayList element can be cut out and parsed alone.
                        s = s.Replace("&amp;", "&").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "").Replace("&lt", "").Replace("&gt", "").Replace("&amp;", "").Replace("&quot;", "");
                        int startindex = s.IndexOf("<PlayList>");
                        int endindex = s.IndexOf("</PlayList>") + "</PlayList>".Length;
                        // IndexOf gives -1 for a missing tag, so this rejects responses without
                        // the opening tag or where the closing tag does not follow it; the loop
                        // then polls again.
                        if (startindex >= 0 && endindex > startindex)
                        {
                            var s2 = s.Substring(startindex, endindex - startindex);
                            XmlDocument xml = new XmlDocument();
                            xml.LoadXml(s2);
                            var playlist = xml.SelectSingleNode("PlayList");
                            string listName = playlist.SelectSingleNode("ListName").InnerText;

                            // A non-numeric MarkSearch makes int.Parse throw, which ends polling
                            // through the catch below.
                            result = int.Parse(playlist.SelectSingleNode("ListInfo").SelectSingleNode("MarkSearch").InnerText);
                            //1为成功
                            if (result == 1)
                            {
                                // Fills the station list and saves the credentials before
                                // reporting success. Its return value is not checked, so result
                                // stays 1 even if the list could not be read.
                                readList(a31, username, password);
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return result;
        }
        /// <summary>
        /// Fetches all queues through PandoraList, cuts out the PlayQueue element and rebuilds
        /// PanRadioInfoList from the entries List1 to ListN, where N is TotalQueue. It then saves
        /// the credentials as JSON. It returns false only when there is no response or no PlayQueue
        /// element. Parse errors and missing child nodes throw to the caller.
        /// </summary>
        bool readList(A31MusicModel a31, string username, string password)
        {
            var list = PandoraList();
            if (list == null)
            {
                return false;
            }
            // Same unescaping sequence as in loginPadora, so the embedded queue XML becomes
            // parseable markup.
            list = list.Replace("&amp;", "&").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "").Replace("&lt", "").Replace("&gt", "").Replace("&amp;", "").Replace("&quot;", "");
            int startindex = list.IndexOf("<PlayQueue>");
            int endindex = list.IndexOf("</PlayQueue>") + "</PlayQueue>".Length;
            if (startindex < 0 || endindex <= startindex)
            {
                return false;
            }
            string s2 = list.Substring(startindex, endindex - startindex);
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(s2);


            var playlist = xml.SelectSingleNode("PlayQueue");
            // Entry elements are numbered from 1, so the loop below runs from 1 to TotalQueue
            // inclusive. With TotalQueue 3 it reads List1, List2 and List3.
            int TotalQueue = int.Parse(playlist.SelectSingleNode("TotalQueue").InnerText);
            var playListInfo = playlist.SelectSingleNode("PlayListInfo");

            // The old list is cleared first, so a repeated load does not duplicate stations.
            a31.PanRadioInfoList.Clear();
            for (int i = 1; i <= TotalQueue; i++)
            {
                var playItem = playListInfo.SelectSingleNode("List" + i);
                MusicInfo info = new MusicInfo();
                info.Title = playItem.SelectSingleNode("Name").InnerText;
                var playItemInfo = playItem.SelectSingleNode("ListInfo");
                // Only SearchUrl, StationID and PicUrl are read. Other child nodes are ignored.
                foreach (XmlNode node in playItemInfo.ChildNodes)
                {
                    switch (node.Name)
                    {
                        case "SearchUrl":
                            {
                                info.URL = node.InnerText;
                                break;
                            }
                        case "StationID":
                            info.ID = node.InnerText;
                            break;
                        case "PicUrl":
                            {
                                string path = "";
                                if (Application.IsPad)
                                {
                                    path = "Pad/MusicImage/";
                                }
                                else
                                {
                                    path = "Phone/MusicImage/";
                                }
                                // Turns the picture URL into a flat file name by replacing path
                                // separators and characters not allowed in file names with '_'.
                                // For example, "a/b:c.jpg" becomes "a_b_c.jpg", stored under
                                // Pad/MusicImage/ or Phone/MusicImage/ below FileUtils.RootPath.
                                path = System.IO.Path.Combine(FileUtils.RootPath, path + node.InnerText.Replace('/', '_').Replace('\\', '_').Replace(':', '_').Replace('*', '_').Replace('?', '_').Replace('"', '_').Replace('<', '_').Replace('>', '_').Replace('|', '_'));
                                info.Image = path;

                                // The download is started here. The list page uses the local file
                                // only if it exists when rows are built, and otherwise shows a
                                // default icon.
                                FileUtils.DownLoadImage(info.Image, node.InnerText);
                                break;
                            }
                    }
                }
                // Entries without a StationID are dropped, so the shown list can have fewer rows
                // than TotalQueue.
                if (info.ID != null)
                {
                    currentMusiceA31.PanRadioInfoList.Add(info);
                }
            }

            // Credentials are saved only after a list has been parsed successfully. This is the
            // file show reads for automatic login.
            byte[] bytes2 = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new PandoraConfig
            {
                UserName = username,
                Passwrod = password
            }));
            FileUtils.WriteFileByBytes(PandoraConfig.FileName, bytes2);
            return true;
        }
        /// <summary>
        /// Posts a BackUpQueue request whose QueueContext is an entity-escaped PlayList document
        /// holding the login fields. It returns the response text, or null on any request failure.
        /// </summary>
        private string Login(string username, string password)
        {
            StringBuilder str = new StringBuilder();
            str.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
            str.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            str.AppendLine("<s:Body>");
            str.AppendLine("<u:BackUpQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            str.AppendLine("<QueueContext>");
            // The inner document is written already escaped, because it travels as text content of
            // QueueContext rather than as child elements.
            str.AppendLine("&lt;?xml version=&quot;1.0&quot;?&gt;");
            str.AppendLine("&lt;PlayList&gt;");
            str.AppendLine("&lt;ListName&gt;Pandora&lt;/ListName&gt;");
            str.AppendLine("&lt;ListInfo&gt;");
            str.AppendLine("&lt;TrackNumber&gt;0&lt;/TrackNumber&gt;");
            str.AppendLine("&lt;SearchUrl&gt;tuner.pandora.com&lt;/SearchUrl&gt;");
            str.AppendLine("&lt;Quality&gt;0&lt;/Quality&gt;");
            str.AppendLine("&lt;UpdateTime&gt;0&lt;/UpdateTime&gt;");
            str.AppendLine("&lt;Http_proxy&gt;&lt;/Http_proxy&gt;");
            // Values go through two escaping levels: one for the inner PlayList document and one
            // for its embedding as escaped text in the envelope.
            str.AppendLine("&lt;Login_username&gt;" + EscapeQueueContextText(username) + "&lt;/Login_username&gt;");
            str.AppendLine("&lt;Login_password&gt;" + EscapeQueueContextText(password) + "&lt;/Login_password&gt;");
            str.AppendLine("&lt;/ListInfo&gt;");
            str.AppendLine("&lt;/PlayList&gt;");
            str.AppendLine("</QueueContext>");
            str.AppendLine("</u:BackUpQueue>");
            str.AppendLine("</s:Body>");
            str.AppendLine("</s:Envelope>");
            MyWebClient web = new MyWebClient();
            web.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#BackUpQueue\"");
            web.Headers.Add("CONTENT-TYPE", "text/xml;charset=\"utf-8\"");
            try
            {
                // The endpoint is built from currentMusiceA31, so show must have run first.
                var bytes = web.UploadData(new Uri("http://" + currentMusiceA31.IPAddress + ":" + currentMusiceA31.Port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(str.ToString()));
                return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Escapes twice to match the two XML levels. For example, "a&amp;b" becomes "a&amp;amp;b"
        /// and then "a&amp;amp;amp;b", which reads back as "a&amp;b" once the outer and inner
        /// documents are each parsed. A null value becomes an empty string.
        /// </summary>
        private static string EscapeQueueContextText(string value)
        {
            return System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(value ?? ""));
        }
        /// <summary>
        /// Browses the queue named "Pandora". Its PlayList ListInfo carries the MarkSearch value
        /// that loginPadora polls. It returns null on any request failure.
        /// </summary>
        private string readList()
        {
            StringBuilder str = new StringBuilder();
            str.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
            str.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            str.AppendLine("<s:Body>");
            str.AppendLine("<u:BrowseQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            str.AppendLine("<QueueName>Pandora</QueueName>");
            str.AppendLine("</u:BrowseQueue>");
            str.AppendLine("</s:Body>");
            str.AppendLine("</s:Envelope>");
            MyWebClient web = new MyWebClient();
            // With no proxy set, the request goes directly to the player's LAN address.
            web.Proxy = null;
            web.Headers.Add("CONTENT-TYPE", "text/xml;charset=\"utf-8\"");
            web.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#BrowseQueue\"");
            try
            {
                var bytes = web.UploadData(new Uri("http://" + currentMusiceA31.IPAddress + ":" + currentMusiceA31.Port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(str.ToString()));
                return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
            }
            return null;
        }
        //获取网络电台列表
        private string PandoraList()
        {
            // Browses the queue named "TotalQueue", whose response holds the PlayQueue element
            // listing every stored queue, which readList parses into stations. It returns null on
            // failure.
            StringBuilder str = new StringBuilder();
            str.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
            str.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            str.AppendLine("<s:Body>");
            str.AppendLine("<u:BrowseQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            str.AppendLine("<QueueName>TotalQueue</QueueName>");
            str.AppendLine("</u:BrowseQueue>");
            str.AppendLine("</s:Body>");
            str.AppendLine("</s:Envelope>");
            MyWebClient web = new MyWebClient();
            web.Proxy = null;
            web.Headers.Add("CONTENT-TYPE", "text/xml;charset=\"utf-8\"");
            web.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#BrowseQueue\"");
            try
            {
                var bytes = web.UploadData(new Uri("http://" + currentMusiceA31.IPAddress + ":" + currentMusiceA31.Port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(str.ToString()));
                return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Builds a PlayQueueWithIndex request for the queue named listName, starting at index 1,
        /// and sends it through play. The name is escaped once because it is plain element text
        /// here.
        /// </summary>
        public void pushList(A31MusicModel a31, object tag, string listName)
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
        /// Fire-and-forget POST of a PlayQueueWithIndex envelope. The response is decoded but not
        /// used, and every exception is swallowed, so callers cannot tell whether playback started.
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
