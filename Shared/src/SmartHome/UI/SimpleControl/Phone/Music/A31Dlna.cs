/*
 * Shows a page listing the DLNA entries in a given list, and opens the next level of a DLNA media
 * server when a row is tapped. A tap sends a UPnP ContentDirectory Browse request from a worker
 * thread through readDlnaList. The reply's DIDL-Lite children are parsed into MusicInfo entries
 * (ID and title only), which replace the contents of the list passed to show. The loading
 * indicator is then hidden on the main thread and an A31DlnaList page is opened with that list.
 */
using Shared;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone.Music;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using R = Shared.SimpleControl.R;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
    class A31Dlna : FrameLayout
    {
        /// <summary>
        /// Builds the whole page on each call. The list is displayed here, and a row tap later
        /// clears and refills this same instance before handing it on, so the caller's list is
        /// changed.
        /// </summary>
        public void show(DLNAServer dlnaServer, List<MusicInfo> list)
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
                TextID = R.MyInternationalizationString.Musicdlna,
                TextColor = SkinStyle.Current.MusicTextColor,
            };
            frameTitle.AddChidren(title);

            var imgLogo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),

                X = Application.GetRealWidth(486),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = MainPage.LogoString,
            };
            frameTitle.AddChidren(imgLogo);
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
            // Uses MouseDown, so the page is removed as soon as the back button is pressed.
            btnBack.MouseDownEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
            };

            FrameLayout bottomTitle = new FrameLayout();
            bottomTitle.Width = LayoutParams.MatchParent;
            bottomTitle.Height = Application.GetRealHeight(100);
            bottomTitle.Y = frameTitle.Bottom;
            bottomTitle.BackgroundColor = SkinStyle.Current.MusicMiddleBackgroundColor;
            AddChidren(bottomTitle);

            var labelIcon = new Button()
            {
                Width = Application.GetRealWidth(80),
                Height = Application.GetRealHeight(76),
                UnSelectedImagePath = "MusicIcon/dlna.png",
                TextAlignment = TextAlignment.CenterLeft,
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical,
            };
            bottomTitle.AddChidren(labelIcon);

            var labelArtist = new Button()
            {
                Height = Application.GetRealHeight(100),
                TextID = R.MyInternationalizationString.Musicmediaplayer,
                TextAlignment = TextAlignment.CenterLeft,
                X = Application.GetRealWidth(130),
                Gravity = Gravity.CenterVertical,
                TextColor = SkinStyle.Current.MusicTextColor,
            };
            bottomTitle.AddChidren(labelArtist);

            var btnsao = new Button()
            {
                Width = Application.GetRealWidth(65),
                Height = Application.GetRealHeight(49),
                UnSelectedImagePath = "MusicIcon/Homepagexiala.png",
                X = Application.GetRealWidth(550),
                Gravity = Gravity.CenterVertical,
            };
            bottomTitle.AddChidren(btnsao);

            VerticalScrolViewLayout verticalScrolViewLayout = new VerticalScrolViewLayout();
            verticalScrolViewLayout.Y = bottomTitle.Bottom;
            // Gives the scroll area the rest of the design height below the 36 strip, the 100
            // title bar and the 100 middle bar.
            verticalScrolViewLayout.Height = Application.GetRealHeight(Application.DesignHeight - 36 - 100 - 100);
            verticalScrolViewLayout.BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout;
            AddChidren(verticalScrolViewLayout);
            for (int i = 0; i < list.Count; i++)
            {
                // Each row's handlers capture this iteration's entry, so a tap browses that row's
                // own ID.
                var music = list[i];
                RowLayout rowmisc = new RowLayout()
                {
                    Height = Application.GetRealHeight(100),
                    LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
                };
                verticalScrolViewLayout.AddChidren(rowmisc);

                var btnradius = new Button()
                {
                    Width = Application.GetRealWidth(36),
                    Height = Application.GetRealHeight(36),
                    TextAlignment = TextAlignment.CenterLeft,
                    X = Application.GetRealWidth(20),
                    UnSelectedImagePath = "MusicIcon/radius.png",
                    Gravity = Gravity.CenterVertical,
                };
                rowmisc.AddChidren(btnradius);

                var btnadd = new Button()
                {
                    Width = Application.GetRealWidth(87),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "MusicIcon/Next.png",
                    X = Application.GetRealWidth(550),
                };
                rowmisc.AddChidren(btnadd);

                var btnplay = new Button()
                {
                    TextAlignment = TextAlignment.CenterLeft,
                    X = Application.GetRealWidth(80),
                    Text = music.dlnalistName,
                    TextColor = SkinStyle.Current.MusicTextColor,
                };
                rowmisc.AddChidren(btnplay);

                // One handler is shared by the icon, the label and the arrow, so a tap anywhere on
                // the row does the same thing.
                EventHandler<MouseEventArgs> onclick = (sender, e) =>
                {
                    // Started on the UI thread before the background work. The finally block below
                    // hides it on every path.
                    MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                    Task.Run(() =>
                    {
                        try
                        {
                            // Blocking HTTP call, kept off the main thread by Task.Run.
                            var xml = readDlnaList(dlnaServer, music.ID);
                            // A failed request returns before the list is cleared. The finally
                            // block still opens the next page, with the list unchanged.
                            if (xml == null)
                            {
                                return;
                            }
                            // The list is cleared only once a reply has arrived. If parsing fails
                            // after this point, the list keeps whatever entries were added before
                            // the failure.
                            list.Clear();
                            // The Browse result arrives escaped inside the SOAP body; unescaping
                            // turns it into raw DIDL-Lite markup. "&amp;" is replaced last so only
                            // one level is removed and entities inside titles stay valid XML.
                            xml = xml.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&amp;", "&").Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");
                            int start = xml.IndexOf("<DIDL-Lite");
                            int end = xml.IndexOf("</DIDL-Lite>") + "</DIDL-Lite>".Length;
                            // A missing closing tag makes IndexOf return -1, so end becomes 11 (-1
                            // + 12) and this check stops whenever the opening tag is further in. A
                            // missing opening tag leaves start at -1, and Substring then throws
                            // into the empty catch.
                            if (end <= start)
                            {
                                return;
                            }
                            var res = xml.Substring(start, end - start);
                            var doc = new XmlDocument();
                            doc.LoadXml(res);
                            // The declaration was stripped above, so ChildNodes[0] is the
                            // DIDL-Lite root. Every child of it becomes one entry, whether
                            // container or item. A child with no id attribute throws here.
                            foreach (XmlNode item in doc.ChildNodes[0].ChildNodes)
                            {
                                var node = new MusicInfo();
                                node.ID = item.Attributes["id"].Value;
                                foreach (XmlNode info in item.ChildNodes)
                                {
                                    // Only dc:title is read. Any other child element is skipped,
                                    // so the other MusicInfo fields are left at their defaults.
                                    switch (info.Name)
                                    {
                                        case "dc:title":
                                            node.dlnalistName = info.InnerText;
                                            break;
                                    }
                                }
                                list.Add(node);
                            }
                        }
                        catch
                        { }
                        finally
                        {
                            // The finally block also runs after the early returns and after a
                            // swallowed exception. The UI work is marshalled back to the main
                            // thread.
                            Application.RunOnMainThread(() =>
                            {
                                MainPage.Loading.Hide();
                                A31DlnaList page = new A31DlnaList();
                                MainPage.MainFrameLayout.AddChidren(page);
                                page.show(dlnaServer, music.dlnalistName, list);
                            });
                        }
                    });

                };
                btnplay.MouseUpEventHandler += onclick;
                btnadd.MouseUpEventHandler += onclick;
                btnradius.MouseUpEventHandler += onclick;
            }

        }
        /// <summary>
        /// Sends a Browse request for the direct children of the object with the given ID. It
        /// returns the raw response body as a UTF-8 string, or null if the request throws.
        /// </summary>
        string readDlnaList(DLNAServer dlnaServer, string id)
        {
            // Asks for up to 999 children starting at index 0, with all properties (Filter *) and
            // sorted by ascending title. The ID is inserted into the body as given.
            string soap = @"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?><s:Envelope s:encodingStyle=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/""><s:Body><u:Browse xmlns:u=""urn:schemas-upnp-org:service:ContentDirectory:1""><ObjectID>" + id + @"</ObjectID><BrowseFlag>BrowseDirectChildren</BrowseFlag><Filter>*</Filter><StartingIndex>0</StartingIndex><RequestedCount>999</RequestedCount><SortCriteria>+dc:title</SortCriteria></u:Browse></s:Body></s:Envelope>";
            Shared.Net.MyWebClient client = new Shared.Net.MyWebClient();
            client.Proxy = null;
            client.Headers.Add("Content-type", "text/xml;charset=\"utf-8\"");
            client.Headers.Add("Soapaction", "\"urn:schemas-upnp-org:service:ContentDirectory:1#Browse\"");
            try
            {
                byte[] retData = client.UploadData(new Uri("http://" + dlnaServer.URL + dlnaServer.ControlURL), "POST", Encoding.UTF8.GetBytes(soap));
                return Encoding.UTF8.GetString(retData, 0, retData.Length);
            }
            catch (Exception ex)
            {
                // Any exception becomes null, which the caller treats as "no result".
                return null;
            }
        }
    }
}
