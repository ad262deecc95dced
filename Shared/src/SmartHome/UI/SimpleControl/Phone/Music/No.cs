/*
 * Phone music screens that talk to an A31MusicModel device, plus small credential records.
 * A31Tidalhome builds a login page whose button sends one authenticated GET request to an address
 * taken from app settings. A31UserLogin collects an email and a password and posts them to the
 * device in a SOAP request. It then polls the device's queue on a background task until the device
 * reports a login state. On success it reloads the model's station list, saves the credentials as
 * JSON and replaces both login screens with an A31PandoraList page. All control changes from the
 * background task go through Application.RunOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.Net;
using SmartHome.UI.SimpleControl.Phone.Music;
namespace SmartHome.UI.SimpleControl.Phone.Music
{
    /// <summary>
    /// Full-screen page with a title bar, two text boxes and a login button; the button handler
    /// calls ReadRadiohome with fixed credential strings and a URL built from settings, and does
    /// not read the text boxes.
    /// </summary>
    class A31Tidalhome : FrameLayout
    {
        EditText password;
        EditText username;
        /// <summary>
        /// Set by show and kept for the life of the page.
        /// </summary>
        A31MusicModel currentMusiceA31;
        /// <summary>
        /// Builds the whole control tree on each call, so calling it twice stacks a second set of
        /// controls on the first.
        /// </summary>
        public void show(A31MusicModel a31)
        {
            this.currentMusiceA31 = a31;
            // A 36-unit coloured strip at the top; the title bar starts at Y 36, directly below
            // it.
            this.AddChidren(new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MainColor
            });
            FrameLayout TopFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(90),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            this.AddChidren(TopFrameLayout);
            Button btnTitle = new Button()
            {
                Text = "TIDAL LOGIN",

            };
           
            TopFrameLayout.AddChidren(btnTitle);
            // Logo sits at X 486 with width 154, so its right edge is at 640 design units.
            Button btnLogo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Gravity = Shared.Gravity.CenterVertical,
                UnSelectedImagePath = Shared.SimpleControl.MainPage.LogoString,

            };
            TopFrameLayout.AddChidren(btnLogo);


            Button Btnback = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Shared.Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",

            };
            TopFrameLayout.AddChidren(Btnback);
            // The page closes on mouse down, not on release.
            Btnback.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
            {
                this.RemoveFromParent();
            };
            // Starts at the title bar's bottom (36 + 90 = 126 units) and is DesignHeight - 130
            // units high.
            FrameLayout midFrameLayout = new FrameLayout();
            midFrameLayout.Y = TopFrameLayout.Bottom;
            midFrameLayout.Height = Application.GetRealHeight(Application.DesignHeight - 130);
            midFrameLayout.BackgroundColor = 0xff2f2f2f;
            this.AddChidren(midFrameLayout);

            username = new EditText()
            {
                Width = Application.GetRealWidth(580),
                Height = Application.GetRealHeight(80),
                X = Application.GetRealWidth(30),
                Y = Application.GetRealHeight(180),
                TextAlignment = TextAlignment.Center,
                BackgroundColor = 0xff4d4d4d
            };
            midFrameLayout.AddChidren(username);
            password = new EditText()
            {
                Width = Application.GetRealWidth(580),
                Height = Application.GetRealHeight(80),
                X = Application.GetRealWidth(30),
                Y = Application.GetRealHeight(300),
                TextAlignment = TextAlignment.Center,
                BackgroundColor = 0xff4d4d4d
            };
            midFrameLayout.AddChidren(password);
            Button login = new Button()
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(100),
                X = Application.GetRealWidth(70),
                Y = Application.GetRealHeight(460),
                BackgroundColor = 0xff009999,
                Text= "Login",
                TextSize=18,
                Radius = (uint)Application.GetRealHeight(16),
            };
            // Release restores the idle colour that mouse down replaced, then runs the request on
            // the UI thread, because DownloadData blocks until it finishes.
            login.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
            {
                login.BackgroundColor = 0xff009999;
                // The base URL comes from an app setting, with a built-in default when the setting
                // is absent; a fixed path is appended to it.
                ReadRadiohome("<airable-user>", "<airable-password>", Shared.AppSettings.Get("AirableUrl", "http://meta.airable.io") + "/view/tidal");
            };
            login.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
            {
                login.BackgroundColor = 0xfffe5e00;
            };
            midFrameLayout.AddChidren(login);
        }
        /// <summary>
        /// Sends a GET with a Basic Authorization header, decodes the body as UTF-8 and wraps it in
        /// a StringReader that the finally block closes. Any exception is swallowed, and the method
        /// returns null on every path.
        /// </summary>
        private string ReadRadiohome(string userName, string password, string url)
        {
            StringReader r = null;
            try
            {
                MyWebClient WebClient = new MyWebClient();
                WebClient.Headers.Add("CONTENT-TYPE", "text/xml;charset=\"utf-8\"");
                // The header value is Base64 of the ASCII text "user:password"; for example "a"
                // and "b" give "Basic YTpi". Non-ASCII characters become '?' under ASCII encoding.
                WebClient.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(userName + ":" + password)));
                byte[] getStationsResult = WebClient.DownloadData(new Uri(url));
                string CollectedXml = Encoding.UTF8.GetString(getStationsResult, 0, getStationsResult.Length);
                r = new StringReader(CollectedXml);
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // r stays null when the download or decoding throws, hence the check before Close.
                if (r != null) { r.Close(); }
            }

            return null;
        }
    }
    /// <summary>
    /// Login page: takes an email and a password, hands them to the device, polls the device until
    /// it accepts or rejects them, and on success fills the model's station list and opens the list
    /// page.
    /// </summary>
    class A31UserLogin : FrameLayout
    {
        EditText username;
        EditText password;
        /// <summary>
        /// Target of every SOAP request (IPAddress and Port); show assigns it before the button
        /// exists, so no request runs without it.
        /// </summary>
        A31MusicModel currentMusiceA31;
        /// <summary>
        /// TextUserName and TextPasswrod are used as the initial text of the two boxes.
        /// </summary>
        public void show(A31MusicModel a31, string TextUserName, string TextPasswrod)
        {
            this.currentMusiceA31 = a31;
            this.AddChidren(new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            });
            FrameLayout TopFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            };
            this.AddChidren(TopFrameLayout);
            Button btnTitle = new Button()
            {
                TextID = Shared.SimpleControl.R.MyInternationalizationString.PANDORA,
                TextColor = SkinStyle.Current.MusicTextColor
            };
            TopFrameLayout.AddChidren(btnTitle);
            Button btnLogo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Gravity = Shared.Gravity.CenterVertical,
                UnSelectedImagePath = Shared.SimpleControl.MainPage.LogoString,

            };
            TopFrameLayout.AddChidren(btnLogo);


            Button Btnback = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Shared.Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",

            };
            TopFrameLayout.AddChidren(Btnback);
            Btnback.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
            {
                this.RemoveFromParent();
            };
            // The status strip (36) plus the top bar (100) end at 136, so this area starts there
            // and fills the remaining DesignHeight - 136 units.
            FrameLayout midFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 136),
                Y = Application.GetRealHeight(136),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout
            };
            this.AddChidren(midFrameLayout);
            Button button = new Button()
            {
                Height = Application.GetRealHeight(100),
                TextID = Shared.SimpleControl.R.MyInternationalizationString.Tologin,
                TextAlignment = TextAlignment.Center,
                X = Application.GetRealWidth(25),
                Y = Application.GetRealHeight(10),
                TextColor = SkinStyle.Current.MusicTextColor

            };
            midFrameLayout.AddChidren(button);

            username = new EditText()
            {
                Width = Application.GetRealWidth(590),
                Height = Application.GetRealHeight(80),
                X = Application.GetRealWidth(25),
                Y = Application.GetRealHeight(130),
                TextAlignment = TextAlignment.Left,
                Text = TextUserName,
                BackgroundColor = SkinStyle.Current.MusicEditTextBackgroundColor,
                PlaceholderText = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Youremail),
                PlaceholderTextColor = SkinStyle.Current.MusicEditTextPlaceholderTextColor,
                TextColor = SkinStyle.Current.MusicTextColor,
                Radius = 2,
                BorderWidth = 2,
                BorderColor = SkinStyle.Current.MusicEditBorderColor
            };
            midFrameLayout.AddChidren(username);
            // SecureTextEntry masks the typed characters.
            password = new EditText()
            {
                Width = Application.GetRealWidth(590),
                Height = Application.GetRealHeight(80),
                X = Application.GetRealWidth(25),
                Y = Application.GetRealHeight(230),
                TextAlignment = TextAlignment.Left,
                PlaceholderText = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.yourpassword),
                SecureTextEntry = true,
                Text = TextPasswrod,
                BackgroundColor = SkinStyle.Current.MusicEditTextBackgroundColor,
                TextColor = SkinStyle.Current.MusicTextColor,
                Radius = 2,
                BorderWidth = 2,
                BorderColor = SkinStyle.Current.MusicEditBorderColor
            };
            midFrameLayout.AddChidren(password);
            Button register = new Button()
            {
                Height = Application.GetRealHeight(100),
                TextID = Shared.SimpleControl.R.MyInternationalizationString.Toregister,
                TextAlignment = TextAlignment.Center,
                X = Application.GetRealWidth(25),
                Y = Application.GetRealHeight(350),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            midFrameLayout.AddChidren(register);
            Button login = new Button()
            {
                Width = Application.GetRealWidth(590),
                Height = Application.GetRealHeight(100),
                TextID = Shared.SimpleControl.R.MyInternationalizationString.login,
                TextSize = 18,
                X = Application.GetRealWidth(25),
                Y = Application.GetRealHeight(450),
                BackgroundColor = 0xff656565,
            };
            midFrameLayout.AddChidren(login);
            // Release handler: restores the idle colour, validates the input, then moves all
            // network work off the UI thread.
            login.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
            {
                login.BackgroundColor = 0xff656565;
                // Whitespace-only entries are rejected; the text is sent untrimmed when it passes.
                if (username.Text.Trim() == "" || password.Text.Trim() == "")
                {
                    new Alert(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Tip), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Close)).Show();
                    return;
                }

                // The overlay stays up until a main-thread callback below hides it; every exit
                // path of the task hides it.
                Shared.SimpleControl.MainPage.Loading.Start("Loging...");
                // The text is copied on the UI thread, so the background task works on plain
                // strings instead of touching the controls.
                string tempusername = username.Text;
                string temppassword = password.Text;
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        // Login returns null only when the POST throws; its reply body is not
                        // examined otherwise.
                        string result = Login(tempusername, temppassword);
                        if (result == null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                Shared.SimpleControl.MainPage.Loading.Hide();
                                new Alert(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Tip), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.networkerrors), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Close)).Show();
                            });
                            return;
                        }
                        // Starts at 3, so when no poll within the time window yields a parsable
                        // play list, the flow ends in the account-or-password alert.
                        int markSearch = 3;
                        DateTime date = DateTime.Now;
                        // The loop runs for up to 9000 ms, with a 500 ms sleep before each read,
                        // which gives about 18 reads; the first read happens half a second after
                        // the login request.
                        while ((DateTime.Now - date).TotalMilliseconds < 9000)
                        {
                            Thread.Sleep(500);

                            // A failed read just waits for the next round; malformed XML or a
                            // non-numeric MarkSearch throws out of the loop into the outer catch.
                            string listresult = readList();
                            if (listresult == null)
                            {
                                continue;
                            }
                            // Removes one level of escaping so the nested play list becomes real
                            // markup. &amp; is replaced first, so "&amp;lt;" becomes "&lt;" and
                            // then "<". The XML declaration is dropped, and the last replacements
                            // strip any "&lt" or "&gt" left without a semicolon.
                            listresult = listresult.Replace("&amp;", "&")
                                           .Replace("&lt;", "<")
                                           .Replace("&gt;", ">")
                                           .Replace("&quot;", "\"")
                                           .Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "")
                                           .Replace("&lt", "")
                                           .Replace("&gt", "")
                                           .Replace("&amp;", "")
                                           .Replace("&quot;", "");
                            // A missing closing tag makes IndexOf return -1, so playListPos2
                            // becomes -1 + 11 = 10; the check below skips the round when that end
                            // does not lie after the start.
                            int playListPos1 = listresult.IndexOf("<PlayList>");
                            int playListPos2 = listresult.IndexOf("</PlayList>") + "</PlayList>".Length;
                            if (playListPos1 < 0 || playListPos2 <= playListPos1)
                            {
                                continue;
                            }
                            string listXml1 = listresult.Substring(playListPos1, playListPos2 - playListPos1);
                            System.Xml.XmlDocument xmldoc1 = new System.Xml.XmlDocument();
                            xmldoc1.LoadXml(listXml1);
                            System.Xml.XmlNode playListXN1 = xmldoc1.SelectSingleNode("PlayList");
                            string ListName1 = playListXN1.SelectSingleNode("ListName").InnerText;
                            // The MarkSearch value under ListInfo is the device's login state; a
                            // value of 1 ends the polling early.
                            markSearch = int.Parse(playListXN1.SelectSingleNode("ListInfo").SelectSingleNode("MarkSearch").InnerText);
                            if (markSearch == 1)
                            {
                                break;
                            }
                        }
                        // After polling, 1 loads the station list; 3, which is also the value when
                        // nothing was read, shows the credentials alert; any other value shows the
                        // network alert.
                        if (markSearch == 1)
                        {
                            // A second BrowseQueue request, for the queue named TotalQueue, whose
                            // reply lists its entries as List1 to ListN under PlayListInfo.
                            string listresult = PandoraList();
                            if (listresult == null)
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    Shared.SimpleControl.MainPage.Loading.Hide();
                                    new Alert(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Tip), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.networkerrors), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Close)).Show();
                                });
                                return;
                            }
                            listresult = listresult.Replace("&amp;", "&")
                                           .Replace("&lt;", "<")
                                           .Replace("&gt;", ">")
                                           .Replace("&quot;", "\"")
                                           .Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "")
                                           .Replace("&lt", "")
                                           .Replace("&gt", "")
                                           .Replace("&amp;", "")
                                           .Replace("&quot;", "");
                            // Same unescaping and slicing as in the poll, applied to PlayQueue,
                            // whose closing tag is 12 characters long. Here a missing element ends
                            // the task after only hiding the overlay, with no alert.
                            int playListPos1 = listresult.IndexOf("<PlayQueue>");
                            int playListPos2 = listresult.IndexOf("</PlayQueue>") + "</PlayQueue>".Length;
                            if (playListPos1 < 0 || playListPos2 <= playListPos1)
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    Shared.SimpleControl.MainPage.Loading.Hide();
                                });
                                return;
                            }
                            string listXml1 = listresult.Substring(playListPos1, playListPos2 - playListPos1);
                            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                            xmldoc.LoadXml(listXml1);
                            System.Xml.XmlNode playQueueXN = xmldoc.SelectSingleNode("PlayQueue");
                           
                            // TotalQueue is the entry count, and each entry is looked up by name;
                            // for example, 3 reads List1, List2 and List3. A missing entry gives a
                            // null node, and the next call on it throws into the outer catch.
                            int TotalQueue = int.Parse(playQueueXN.SelectSingleNode("TotalQueue").InnerText);
                            System.Xml.XmlNode playListXNLists = playQueueXN.SelectSingleNode("PlayListInfo");

                            // Cleared before refilling, so the model holds only the entries from
                            // this reply.
                            a31.PanRadioInfoList.Clear();
                            for (int i = 1; i <= TotalQueue; i++)
                            {
                                System.Xml.XmlNode ListXN = playListXNLists.SelectSingleNode("List" + i.ToString());
                                MusicInfo MyPandoraInfo = new MusicInfo();
                                MyPandoraInfo.Title = ListXN.SelectSingleNode("Name").InnerText;
                                foreach (System.Xml.XmlNode childNode in ListXN.SelectSingleNode("ListInfo").ChildNodes)
                                {
                                    switch (childNode.Name)
                                    {
                                        case "SearchUrl":
                                            //播放地址
                                            MyPandoraInfo.URL = childNode.InnerText;
                                            break;
                                        case "StationID":
                                            MyPandoraInfo.ID = childNode.InnerText;
                                            break;
                                        case "PicUrl":
                                            {
                                                // Image files go under a Pad or Phone folder, chosen
                                                // by device type.
                                                string musicPagePath = "";
                                                if (Application.IsPad)
                                                {
                                                    musicPagePath = "Pad/MusicImage/";
                                                }
                                                else
                                                {
                                                    musicPagePath = "Phone/MusicImage/";
                                                }
                                                string imagePicUrl = childNode.InnerText
                                               .Replace('/', '_')
                                               .Replace('\\', '_')
                                               .Replace(':', '_')
                                               .Replace('*', '_')
                                               .Replace('?', '_')
                                               .Replace('"', '_')
                                               .Replace('<', '_')
                                               .Replace('>', '_')
                                               .Replace('|', '_');
                                                // The local path is stored on the entry, and the
                                                // picture is then fetched from the original URL into
                                                // that path.
                                                MyPandoraInfo.Image = System.IO.Path.Combine(FileUtils.RootPath, musicPagePath + imagePicUrl);
                                                FileUtils.DownLoadImage(MyPandoraInfo.Image, childNode.InnerText);
                                            }
                                            break;
                                    }
                                }
                                // Entries without a StationID child are left out; currentMusiceA31
                                // is the same object as a31, assigned at the start of show.
                                if (MyPandoraInfo.ID != null)
                                {
                                    this.currentMusiceA31.PanRadioInfoList.Add(MyPandoraInfo);
                                }
                            }
                            // Saves the entered name and password as JSON, for example
                            // {"UserName":"u","Passwrod":"p"}; the static FileName is not
                            // serialized and serves as the file name.
                            byte[] configBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new PandoraConfig() { UserName = tempusername, Passwrod = temppassword }));
                            FileUtils.WriteFileByBytes(PandoraConfig.FileName, configBytes);
                            Application.RunOnMainThread(() =>
                            {
                                // Main-thread finish: hide the overlay and show a 1000 ms success
                                // tip, then RemoveAt and RemoveFromParent close two pages. The
                                // index is computed while this page is still a child, so with this
                                // page last, ChildrenCount - 2 is the page beneath it; the order
                                // of the two calls matters.
                                Shared.SimpleControl.MainPage.Loading.Hide();
                                Shared.SimpleControl.MainPage.AddTip(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.successful), 1000);
                                //关闭当前页面
                                this.Parent.RemoveAt((this.Parent.ChildrenCount -2));
                                this.RemoveFromParent();
                                //开启列表页面
                                A31PandoraList PandoraListpage = new A31PandoraList();
                                // The list page is added to the main frame, then shown with the
                                // same device and the current box texts.
                                Shared.SimpleControl.MainPage.MainFrameLayout.AddChidren(PandoraListpage);
                                PandoraListpage.show(a31, username.Text, password.Text);
                            });

                        }
                        else if (markSearch == 3)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                Shared.SimpleControl.MainPage.Loading.Hide();
                                new Alert(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Tip), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Accountorpassworderro), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Close)).Show();
                            });
                        }
                        else
                        {
                            Application.RunOnMainThread(() =>
                            {
                                Shared.SimpleControl.MainPage.Loading.Hide();
                                new Alert(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Tip), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.networkerrors), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Close)).Show();
                            });
                        }
                    }
                    catch
                    {
                        // Any exception in the task, such as malformed XML, a non-numeric count or
                        // a missing node, ends here with the network alert.
                        Application.RunOnMainThread(() =>
                        {
                            Shared.SimpleControl.MainPage.Loading.Hide();
                            new Alert(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Tip), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.networkerrors), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Close)).Show();
                        });
                    }
                });

            };
            // Pressed colour shown while the button is held.
            login.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
            {
                login.BackgroundColor = 0xfffe5e00;
            };
        }
        /// <summary>
        /// Builds a SOAP BackUpQueue request whose QueueContext carries an escaped play list with
        /// the login fields, and posts it to the device's PlayQueue1 control path. Returns the
        /// reply text, or null on any exception.
        /// </summary>
        private string Login(string username, string password)
        {
            // Escaped twice because the value sits in XML that is itself carried as escaped text;
            // "a&b" becomes "a&amp;b" and then "a&amp;amp;b", so removing two levels of escaping
            // gives back "a&b".
            string escapedUsername = System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(username));
            string escapedPassword = System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(password));
            StringBuilder b = new StringBuilder();
            b.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
            b.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            b.AppendLine("<s:Body>");
            b.AppendLine("<u:BackUpQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            b.AppendLine("<QueueContext>");
            // These lines are written already escaped, so the envelope sees QueueContext as text
            // rather than as child elements.
            b.AppendLine("&lt;?xml version=&quot;1.0&quot;?&gt;");
            b.AppendLine("&lt;PlayList&gt;");
            b.AppendLine("&lt;ListName&gt;Pandora&lt;/ListName&gt;");
            b.AppendLine("&lt;ListInfo&gt;");
            b.AppendLine("&lt;TrackNumber&gt;0&lt;/TrackNumber&gt;");
            b.AppendLine("&lt;SearchUrl&gt;tuner.pandora.com&lt;/SearchUrl&gt;");
            b.AppendLine("&lt;Quality&gt;0&lt;/Quality&gt;");
            b.AppendLine("&lt;UpdateTime&gt;0&lt;/UpdateTime&gt;");
            b.AppendLine("&lt;Http_proxy&gt;&lt;/Http_proxy&gt;");
            b.AppendLine("&lt;Login_username&gt;" + escapedUsername + "&lt;/Login_username&gt;");
            b.AppendLine("&lt;Login_password&gt;" + escapedPassword + "&lt;/Login_password&gt;");
            b.AppendLine("&lt;/ListInfo&gt;");
            b.AppendLine("&lt;/PlayList&gt;");
            b.AppendLine("</QueueContext>");
            b.AppendLine("</u:BackUpQueue>");
            b.AppendLine("</s:Body>");
            b.AppendLine("</s:Envelope>");
            MyWebClient WebClient = new MyWebClient();
            WebClient.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#BackUpQueue\"");
            WebClient.Headers.Add("CONTENT-TYPE", "text/xml;charset=\"utf-8\"");

            try
            {
                // The URL is built from the model's IPAddress and Port; the body is sent as UTF-8
                // bytes and the reply is decoded the same way.
                byte[] result = WebClient.UploadData(new Uri("http://" + currentMusiceA31.IPAddress + ":" + currentMusiceA31.Port.ToString() + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(b.ToString()));
                return Encoding.UTF8.GetString(result, 0, result.Length);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 读取流里面的歌曲
        /// </summary>
        /// <returns></returns>
        private string readList()
        {
            // Sends BrowseQueue for the same fixed queue name that Login wrote into its play list,
            // and returns the raw reply or null on any exception; the login poll calls it
            // repeatedly.
            StringBuilder getStation = new StringBuilder();
            getStation.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
            getStation.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            getStation.AppendLine("<s:Body>");
            getStation.AppendLine("<u:BrowseQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            getStation.AppendLine("<QueueName>Pandora</QueueName>");
            getStation.AppendLine("</u:BrowseQueue>");
            getStation.AppendLine("</s:Body>");
            getStation.AppendLine("</s:Envelope>");


            MyWebClient WebClient = new MyWebClient();
            // A null Proxy makes WebClient connect directly instead of using the system proxy.
            WebClient.Proxy = null;
            WebClient.Headers.Add("CONTENT-TYPE", "text/xml;charset=\"utf-8\"");
            WebClient.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#BrowseQueue\"");
            try
            {
                byte[] getStationsResult = WebClient.UploadData(new Uri("http://" + currentMusiceA31.IPAddress + ":" + currentMusiceA31.Port.ToString() + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(getStation.ToString()));
                string xml = Encoding.UTF8.GetString(getStationsResult, 0, getStationsResult.Length);
                return xml;

            }
            catch (Exception ex)
            {
                return null;

            }
        }

        /// <summary>
        /// Same request as readList except that it browses the queue named TotalQueue; it runs
        /// once, after the poll reports success.
        /// </summary>
        private string PandoraList()
        {

            StringBuilder getStation = new StringBuilder();
            getStation.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
            getStation.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            getStation.AppendLine("<s:Body>");
            getStation.AppendLine("<u:BrowseQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            getStation.AppendLine("<QueueName>TotalQueue</QueueName>");
            getStation.AppendLine("</u:BrowseQueue>");
            getStation.AppendLine("</s:Body>");
            getStation.AppendLine("</s:Envelope>");


            MyWebClient WebClient = new MyWebClient();
            WebClient.Proxy = null;
            WebClient.Headers.Add("CONTENT-TYPE", "text/xml;charset=\"utf-8\"");
            WebClient.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#BrowseQueue\"");
            try
            {
                byte[] getStationsResult = WebClient.UploadData(new Uri("http://" + currentMusiceA31.IPAddress + ":" + currentMusiceA31.Port.ToString() + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(getStation.ToString()));
                string xml = Encoding.UTF8.GetString(getStationsResult, 0, getStationsResult.Length);
                return xml;

            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
 /// <summary>
 /// Shape saved as JSON after a successful login; FileName is static, so it stays out of the JSON
 /// and names the file.
 /// </summary>
 [Serializable]
    public class PandoraConfig
    {
        public string UserName;
        public string Passwrod;
        public static readonly string FileName = "PandoraConfig";
    }
 /// <summary>
 /// Same two fields as PandoraConfig, with its own file name.
 /// </summary>
 [Serializable]
    public class RadioConfig
    {
        public string UserName;
        public string Passwrod;
        public static readonly string FileName = "RadioConfig";
    }

    /// <summary>
    /// Same two fields again, with its own file name.
    /// </summary>
    [Serializable]
    public class WifiConfig
    {
        public string UserName;
        public string Passwrod;
        public static readonly string FileName = "WifiConfig";
    }
}
