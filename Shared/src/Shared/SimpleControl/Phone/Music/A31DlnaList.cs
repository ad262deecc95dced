/*
 * Builds a screen that lists DLNA containers under a header bar and lets the user open one.
 * Tapping a row's arrow or title sends a UPnP ContentDirectory Browse request on a background task
 * and parses the DIDL-Lite reply into MusicInfo entries. The same list passed to show is cleared
 * and refilled with those children, then handed to a new A31DlnaListMusic view. The loading
 * indicator is hidden and that view is opened even when the request or parsing fails.
 */
using System;
using Android.Views;
using Android.Content;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Shared.SimpleControl.Phone.Music
{
	class A31DlnaList : FrameLayout
	{
		// 浏览
		public void show(DLNAServer dlnaServer, String ListName, List<MusicInfo> list)
		{
			AddChidren(new Button() { Height = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout });

			FrameLayout sf = new FrameLayout() { Height = Application.GetRealHeight(100), Y = Application.GetRealHeight(30), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout };
			AddChidren(sf);

			Button tit = new Button() { Text = ListName, TextColor = SkinStyle.Current.MusicTextColor };
			sf.AddChidren(tit);

			Button logo = new Button() { Width = Application.GetRealWidth(154), Height = Application.GetRealHeight(90), X = Application.GetRealWidth(486), Gravity = Gravity.CenterVertical, UnSelectedImagePath = MainPage.LogoString };
			sf.AddChidren(logo);


			Button bak = new Button() { Width = Application.GetRealWidth(82), Height = Application.GetRealHeight(89), X = Application.GetRealWidth(10), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/HomepageBack.png" };
			sf.AddChidren(bak);

			// Back simply detaches this whole view from its parent; nothing else is torn down.
			bak.MouseDownEventHandler += delegate { RemoveFromParent(); };

			VerticalScrolViewLayout sv = new VerticalScrolViewLayout();
			sv.Y = sf.Bottom;
			// Height is the design height minus the 100-unit header and the 36-unit top strip, so
			// the scroll area fills the rest of the screen.
			sv.Height = Application.GetRealHeight(Application.DesignHeight - 100 - 36);
			sv.BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout;
			AddChidren(sv);

			// One row per entry; each row's handler captures its own MusicInfo plus the shared
			// list and server.
			for (int i = 0; i < list.Count; i++)
			{
				MusicInfo music = list[i];

				RowLayout row = new RowLayout() { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor};
				sv.AddChidren(row);

				Button icon = new Button() { Width = Application.GetRealWidth(36), Height = Application.GetRealHeight(36), TextAlignment = TextAlignment.VCenterLeft, X = Application.GetRealWidth(20), UnSelectedImagePath = "MusicIcon/radius.png", Gravity = Gravity.CenterVertical };
				row.AddChidren(icon);


				Button next = new Button() { Width=Application.GetRealWidth(87),Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", X = Application.GetRealWidth(550) };
				row.AddChidren(next);

				Button rowTit = new Button() { TextAlignment = TextAlignment.VCenterLeft, X = Application.GetRealWidth(80), Text = music.dlnalistName, TextColor = SkinStyle.Current.MusicTextColor };
				row.AddChidren(rowTit);

				// A local function, so the arrow button and the title button share one handler.
				void gotoclick(object sender, MouseEventArgs e)
				{
					MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
					// The network call and parsing run off the UI thread; all UI work goes back to
					// the main thread in the finally block.
					System.Threading.Tasks.Task.Run(() => {
						try
						{
							string res = dlnalistsong(dlnaServer, music.ID);
							// Null means the request threw; the list is then left unchanged, but
							// finally still opens the next view with it.
							if (res == null)
							{
								return ;
							}
							// Clearing changes the caller's list object; rows already built keep
							// their own captured MusicInfo.
							list.Clear();

							// The DIDL-Lite listing arrives escaped inside the SOAP reply, so
							// entities are unescaped first. "&amp;" is replaced last so only one
							// level is removed and entities inside titles stay valid XML.
							res = res.Replace("&lt;", ("<")).Replace("&gt;", (">")).Replace("&quot;", ("\"")).Replace("&amp;", "&").Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");
							int start = res.IndexOf("<DIDL-Lite");
							// The closing tag's length is added so the substring includes it, e.g.
							// start 10 and the closing tag at 500 give end 512 and a length of
							// 502.
							int end = res.IndexOf("</DIDL-Lite>") + "</DIDL-Lite>".Length;
							if (end <= start)
							{
								return ;
							}
							var mxl = new System.Xml.XmlDocument();
							// With no resolver, loading does not fetch external DTDs or entities.
							mxl.XmlResolver = null;
							mxl.LoadXml(res.Substring(start, end - start));
							// The XML declaration was stripped, so the first child is the
							// DIDL-Lite root and each of its children is one item or container.
							foreach (System.Xml.XmlNode node in mxl.ChildNodes[0].ChildNodes)
							{
								MusicInfo info = new MusicInfo();
								info.ID = node.Attributes["id"].Value;

								foreach (System.Xml.XmlNode song in node.ChildNodes)
								{
									switch (song.Name)
									{
										case "upnp:class":
											// Any class other than a music track is treated as a
											// browsable directory.
											info.IsDirectory = song.InnerText != "object.item.audioItem.musicTrack";
											break;
										case "upnp:album":
											info.Album = song.InnerText;
											break;
										case "dc:title":
											info.Title = song.InnerText;
											break;
										case "upnp:artist":
											info.Artist = song.InnerText;
											break;
										case "upnp:albumArtURI":
											string Middlestring = "";
											if (Application.IsPad)
											{
												Middlestring = "Pad/MusicImage/";
											}
											else
											{
												Middlestring = "Phone/MusicImage/";
											}
											Middlestring = System.IO.Path.Combine(Shared.IO.FileUtils.RootPath, Middlestring + song.InnerText.Replace('/', '_').Replace('\\', '_').Replace(':', '_').Replace('*', '_').Replace('?', '_').Replace('"', '_').Replace('<', '_').Replace('>', '_').Replace('|', '_'));


											info.Image = Middlestring;
											// The image is downloaded from the URL to the local
											// path just stored in Image.
											Shared.IO.FileUtils.DownLoadImage(info.Image, song.InnerText);
											break;

										case "res":
											info.URL = song.InnerText;
											// Duration is optional on res, so Duration stays unset
											// when the attribute is absent.
											var attr = song.Attributes["duration"];
											if (attr != null)
												info.Duration = attr.Value;
											break;
									}
								}
								list.Add(info);
							}
						}
						catch
						{
						}
						finally
						{
							Application.RunOnMainThread(() => {
								MainPage.Loading.Hide();
								A31DlnaListMusic a31 = new A31DlnaListMusic();
								MainPage.MainFrameLayout.AddChidren(a31);

								a31.show(dlnaServer, music.dlnalistName, list);
							});
						}
					});
				}

				next.MouseUpEventHandler += gotoclick;
				rowTit.MouseUpEventHandler += gotoclick;
			}

		}

		private string dlnalistsong(DLNAServer dlnaServer, string id)
		{
			// Asks for up to 999 direct children from index 0, sorted by title ascending; the id
			// is inserted into the XML as-is.
			string post = @"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?><s:Envelope s:encodingStyle=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/""><s:Body><u:Browse xmlns:u=""urn:schemas-upnp-org:service:ContentDirectory:1""><ObjectID>" + id + "</ObjectID><BrowseFlag>BrowseDirectChildren</BrowseFlag><Filter>*</Filter><StartingIndex>0</StartingIndex><RequestedCount>999</RequestedCount><SortCriteria>+dc:title</SortCriteria></u:Browse></s:Body></s:Envelope>";
			Shared.Net.MyWebClient wc = new Shared.Net.MyWebClient();
			wc.Proxy = null;
			wc.Headers.Add("Content-type", "text/xml;charset=\"utf-8\"");
			wc.Headers.Add("Soapaction", "\"urn:schemas-upnp-org:service:ContentDirectory:1#Browse\"");
			try
			{
				// The endpoint is the server's host part followed by its control path.
				byte[] res = wc.UploadData(new Uri("http://" + dlnaServer.URL + dlnaServer.ControlURL), "POST", System.Text.Encoding.UTF8.GetBytes(post));
				return System.Text.Encoding.UTF8.GetString(res, 0, res.Length);
			}
			catch (Exception ex)
			{
				String str = ex.Message;
			}
			// Reached only when the POST threw; callers treat null as no result.
			return null;
		}
	}
}
