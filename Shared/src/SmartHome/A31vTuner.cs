/*
 * Shows one level of a browsable radio directory as a full-screen page, with one row per station
 * or folder in the shared a31.vTunerList. Tapping a folder clears that list, downloads the
 * folder's XML on a worker thread, refills the list from it and stacks a new A31vTuner on
 * MainFrameLayout. Tapping a station replaces the stacked tuner pages with an A31PlayMusicPage. It
 * then posts two SOAP requests to the device: CreateQueue, which holds a one-track playlist, and
 * PlayQueueWithIndex, which starts it. Each row keeps its own entry or URL in its Tag, so clearing
 * the shared list later leaves rows already built unchanged.
 */
using System;
using Shared;
using Shared.Net;
using Shared.SimpleControl;
using System.Collections.Generic;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using SimpleControl = Shared.SimpleControl;
using R = Shared.SimpleControl.R;

namespace SmartHome
{
	public class A31vTuner : FrameLayout
	{
		/// <summary>
		/// Builds the page from the current contents of a31.vTunerList, so the list must be filled
		/// before this is called; listname becomes the header title.
		/// </summary>
		public void Show(A31MusicModel a31,string listname)
		{

			//状态栏
			this.AddChidren(new Button{Height=Application.GetRealHeight(36),BackgroundColor=SkinStyle.Current.MainColor});

			//repeat上一步
			FrameLayout repeat = new FrameLayout { Height = Application.GetRealHeight(90), Y = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MainColor };
			this.AddChidren(repeat);

			//标题
			Button name = new Button{Text = listname};
			repeat.AddChidren(name);

			//logo
			Button logo = new Button{Width=Application.GetRealWidth(154),Height=Application.GetRealHeight(90),X=Application.GetRealWidth(486),Gravity=Gravity.VCenter,UnSelectedImagePath=Shared.SimpleControl.MainPage.LogoString};
			repeat.AddChidren(logo);

			//返回箭头图
			Button rev = new Button { Width=Application.GetRealWidth(82),Height=Application.GetRealHeight(89),X=Application.GetRealWidth(10),Gravity=Gravity.VCenter,UnSelectedImagePath="MusicIcon/HomepageBack.png"};
			// The back arrow pops only this page and leaves a31.vTunerList as the deeper level
			// filled it.
			repeat.AddChidren(rev);
			rev.MouseDownEventHandler += (sender, e) => {
				RemoveFromParent();
			};


			//第二部分是歌曲列表
			VerticalScrolViewLayout listView = new VerticalScrolViewLayout { Y = repeat.Bottom, Height = Application.GetRealHeight(Application.DesignHeight - 130), BackgroundColor = 0xFF2F2F2F };
			this.AddChidren(listView);

			// Entries whose Cntype is neither "Station" nor "Dir" get no row.
			for (int i = 0; i < a31.vTunerList.Count; i++)
			{
				if (a31.vTunerList[i].Cntype=="Station")
				{
					// cnrow and vtuner are declared inside the loop body, so each handler below
					// captures its own row's controls rather than the last row's.
					RowLayout cnrow = new RowLayout { Height = Application.GetRealHeight(100) };
					listView.AddChidren(cnrow);
					Button btnVideo = new Button
					{
						Width = Application.GetRealWidth(61),
						Height = Application.GetRealHeight(61),
						X = Application.GetRealWidth(20),
						Gravity = Gravity.VCenter,
						Radius = (uint)Application.GetRealHeight(4),
						UnSelectedImagePath = "MusicIcon/musicplay1.png",
					};
					cnrow.AddChidren(btnVideo);

					Button vtuner = new Button{Gravity=Gravity.VCenter,Text=a31.vTunerList[i].Title,X=Application.GetRealWidth(130)};
					// The Tag holds the MusicInfo object itself, which is read back when the row
					// is tapped.
					vtuner.Tag = a31.vTunerList[i];
					vtuner.TextAlignment = TextAlignment.VCenter|TextAlignment.L;
					cnrow.AddChidren(vtuner);

					
					// The same handler serves the icon and the title, so tapping either one plays
					// the station.
					EventHandler<MouseEventArgs> action = (sender, e) =>
					{
						
						cnrow.BackgroundColor=0xFFFE5E00;
						Task.Run(()=>{
							// The 50 ms pause leaves the orange highlight on screen briefly before
							// the page is replaced.
							Thread.Sleep(50);
							Application.RunOnMainThread(() =>
								{
									// Walks MainFrameLayout from the top and removes each
									// A31vTuner, stopping at the first child of another type, so
									// every nested directory level opened from the same stack is
									// closed.
									for (int count = SimpleControl.MainPage.MainFrameLayout.ChildrenCount - 1; count >= 0; count--)
									{
										View view = SimpleControl.MainPage.MainFrameLayout.GetChildren(count);
										if (view.GetType() != typeof(A31vTuner))
											break;
										view.RemoveFromParent();
									}
									// After the tuner pages are gone, the two topmost remaining
									// children are removed as well, before the play page is added.
									SimpleControl.MainPage.MainFrameLayout.RemoveAt(SimpleControl.MainPage.MainFrameLayout.ChildrenCount - 1);
									SimpleControl.MainPage.MainFrameLayout.RemoveAt(SimpleControl.MainPage.MainFrameLayout.ChildrenCount - 1);
									var NextSongList = new SimpleControl.Phone.Music.A31PlayMusicPage();
									SimpleControl.MainPage.MainFrameLayout.AddChidren(NextSongList);
									// The play page is shown with an empty list; the station
									// reaches the device only through pushList.
									NextSongList.Show(new List<MusicInfo>());
								}
							);
							// These lines run on the worker thread right after queuing the UI
							// work, so they may run before the page swap does.
							a31.A31PlayStatus.Title = vtuner.Text;
							MusicInfo musicinfo = vtuner.Tag as MusicInfo;
							string _listname = vtuner.Text;
							Task.Run(() =>
							{
								// The network calls run on a separate task, so a slow device never
								// holds the UI thread.
								pushList(a31,musicinfo,_listname);
							});

						});
						                              
					};
					btnVideo.MouseUpEventHandler +=action;
					vtuner.MouseUpEventHandler+=action;
				}

				if (a31.vTunerList[i].Cntype=="Dir")
				{
					RowLayout cndir = new RowLayout { Height = Application.GetRealHeight(100) };
					listView.AddChidren(cndir);
					Button jtImge = new Button
					{
						Width = Application.GetRealWidth(36),
						Height = Application.GetRealHeight(36),
						TextAlignment=TextAlignment.VCenter|TextAlignment.L,
						X = Application.GetRealWidth(20),
						UnSelectedImagePath = "MusicIcon/radius.png",
						Gravity = Gravity.VCenter,
					};
					cndir.AddChidren(jtImge);
					Button cntext = new Button { Gravity = Gravity.VCenter, Text = a31.vTunerList[i].Title, X = Application.GetRealWidth(80 )};
					// Folder rows keep only the folder URL in the Tag, not the MusicInfo.
					cntext.Tag = a31.vTunerList[i].URL;
					cntext.TextAlignment = TextAlignment.VCenter|TextAlignment.L;
					cndir.AddChidren(cntext);

					Button cnwhere = new Button
					{
						Width = Application.GetRealWidth(87),
						Height = Application.GetRealHeight(100),
						UnSelectedImagePath = "MusicIcon/Next.png",
						SelectedImagePath = "MusicIcon/NextSelecte.png",
						X = Application.GetRealWidth(550),
					};
					cndir.AddChidren(cnwhere);

					// Shared by the bullet, the title and the arrow of the folder row.
					EventHandler<MouseEventArgs> action = (sender, e) =>
					{
							Shared.SimpleControl.MainPage.Loading.Start(Shared.Language.StringByID(R.MyInternationalizationString.load));
							// The shared list is emptied before the download, so the new page
							// lists only this folder's items.
							a31.vTunerList.Clear();
							Task.Run(()=>
							{
										try
										{
										// If the Tag is null or the download returns null, the
										// failure is caught below and the new page still opens.
										var _xml = Shared.SecurityElementParser.FromString(loginvTunerList(cntext.Tag.ToString() + "&mac=YOUR_VTUNER_MAC"));
										foreach(SecurityElement securityElement in _xml.Children)
										{
											if(securityElement.Tag=="Item")
											{
												// Only "Item" children with ItemType "Station" or
												// "Dir" are kept; other items are skipped.
												var _type = securityElement.SearchForTextOfTag("ItemType");
												if (_type=="Station")
												{
													a31.vTunerList.Add(new MusicInfo() { Title = securityElement.SearchForTextOfTag("StationName"), URL = securityElement.SearchForTextOfTag("StationUrl"),Cntype = _type });
												}
												if (_type=="Dir")
												{
													// A folder's title comes from Title, or from
													// IconTitle when Title is missing.
													a31.vTunerList.Add(new MusicInfo() { Title = securityElement.SearchForTextOfTag("Title")==null?securityElement.SearchForTextOfTag("IconTitle"):securityElement.SearchForTextOfTag("Title"), URL = securityElement.SearchForTextOfTag("UrlDir"), Cntype = _type }); 
												}
											}
										}
										}
                                        catch
										{
                                            // Returning from catch still runs the finally block,
                                            // so a failed fetch still opens a page holding
                                            // whatever entries were added before the error.
                                            return;
										}
										finally
										{
											// The loading indicator is hidden and the next level
											// is pushed on the UI thread, whether the parse
											// succeeded or not.
											Application.RunOnMainThread(() =>
											{
												SimpleControl.MainPage.Loading.Hide();
												A31vTuner a31vTuner = new A31vTuner();
												SimpleControl.MainPage.MainFrameLayout.AddChidren(a31vTuner);
												a31vTuner.Show(a31, cntext.Text);
											});
										}
							});



					};
					jtImge.MouseUpEventHandler +=action;
					cntext.MouseUpEventHandler += action;
					cnwhere.MouseUpEventHandler += action;

				}
			}

			
		}

		/// <summary>
		/// Sends two requests in order: CreateQueue defines a queue named listName, then
		/// PlayQueueWithIndex starts track 1 of that queue by the same name.
		/// </summary>
		public void pushList(A31MusicModel a31,MusicInfo musicInfo, string listName)
		{
			//  A31 push

			//播放队列
			StringBuilder CreateQueue = new StringBuilder();
			CreateQueue.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
			CreateQueue.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
			CreateQueue.AppendLine("<s:Body>");
			CreateQueue.AppendLine("<u:CreateQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
			CreateQueue.AppendLine("<QueueContext>");
			CreateQueue.AppendLine("&lt;?xml version=&quot;1.0&quot; ?&gt;");
			CreateQueue.AppendLine("&lt;PlayList&gt;");
			// Escaped twice because the PlayList sits as escaped text inside QueueContext: "A&B"
			// becomes "A&amp;amp;B", the SOAP layer turns that into "A&amp;B", and the PlayList
			// parse gives "A&B".
			CreateQueue.AppendLine("&lt;ListName&gt;" + SecurityElement.Escape(SecurityElement.Escape(listName)) + "&lt;/ListName&gt;");
			CreateQueue.AppendLine("&lt;ListInfo&gt;");
			CreateQueue.AppendLine("&lt;Radio&gt;1&lt;/Radio&gt;");
			CreateQueue.AppendLine("&lt;SourceName&gt;TuneIn&lt;/SourceName&gt;");
			CreateQueue.AppendLine("&lt;TrackNumber&gt;1&lt;/TrackNumber&gt;");
			CreateQueue.AppendLine("&lt;SearchUrl&gt;&lt;/SearchUrl&gt;");
			CreateQueue.AppendLine("&lt;Quality&gt;3&lt;/Quality&gt;");
			CreateQueue.AppendLine("&lt;RealIndex&gt;0&lt;/RealIndex&gt;");
			CreateQueue.AppendLine("&lt;SrcParent&gt;&lt;/SrcParent&gt;");
			CreateQueue.AppendLine("&lt;PicUrl&gt;&lt;/PicUrl&gt;");
			CreateQueue.AppendLine("&lt;/ListInfo&gt;");
			CreateQueue.AppendLine("&lt;Tracks&gt;");
			string url = musicInfo.URL;

			// A station without a URL sends nothing: neither CreateQueue nor PlayQueueWithIndex is
			// posted. Trailing newlines are trimmed, and each '&' becomes "&amp;amp;" because the
			// URL sits two escaping levels deep: once in the escaped PlayList XML inside
			// QueueContext, and once more inside the Metadata DIDL. For example, "a?x=1&y=2"
			// reaches the device's PlayList as "a?x=1&amp;y=2".
			if (url != null)
				url = url.TrimEnd('\n').Replace("&", "&amp;amp;");
			else return;

			// The queue holds exactly one track, and it is numbered 1 to match the Index sent in
			// PlayQueueWithIndex.
			CreateQueue.AppendLine("&lt;Track" + 1 + "&gt;");
			CreateQueue.AppendLine("&lt;Source&gt;TuneIn&lt;/Source&gt;");
			CreateQueue.AppendLine("&lt;URL&gt;" + url + "&lt;/URL&gt;");
			CreateQueue.AppendLine("&lt;Source&gt;TuneIn&lt;/Source&gt;");
			CreateQueue.AppendLine("&lt;Id&gt;0&lt;/Id&gt;");
			CreateQueue.AppendLine("&lt;Key&gt;http://so.ard.iyyin.com/s/song_with_out?q=%E8%8A%B1%E9%83%BD%E7%94%B5%E5%8F%B0+100.5+%28%E6%B5%81%E8%A1%8C%E9%9F%B3%E4%B9%90%E5%89%8D40%29%20TuneIn&amp;amp;size=50&amp;amp;page=1&lt;/Key&gt;");
			CreateQueue.AppendLine("&lt;Metadata&gt;");
			// This DIDL-Lite block is escaped twice ("&amp;lt;"). Unwrapping QueueContext yields
			// the PlayList XML, and the Metadata text inside that still holds an escaped DIDL
			// document.
			CreateQueue.AppendLine("&amp;lt;DIDL-Lite xmlns:dc=&amp;quot;http://purl.org/dc/elements/1.1/&amp;quot; xmlns:upnp=&amp;quot;urn:schemas-upnp-org:metadata-1-0/upnp/&amp;quot; xmlns:song=&amp;quot;www.wiimu.com/song/&amp;quot; xmlns=&amp;quot;urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/&amp;quot;&amp;gt;");
			CreateQueue.AppendLine("&amp;lt;upnp:class&amp;gt;object.item.audioItem.musicTrack&amp;lt;/upnp:class&amp;gt;");
			CreateQueue.AppendLine("&amp;lt;item&amp;gt;");
			CreateQueue.AppendLine("&amp;lt;song:bitrate&amp;gt;0&amp;lt;/song:bitrate&amp;gt;");
			CreateQueue.AppendLine("&amp;lt;song:id&amp;gt;0&amp;lt;/song:id&amp;gt;");
			CreateQueue.AppendLine("&amp;lt;song:singerid&amp;gt;0&amp;lt;/song:singerid&amp;gt;");
			CreateQueue.AppendLine("&amp;lt;song:albumid&amp;gt;0&amp;lt;/song:albumid&amp;gt;");
			CreateQueue.AppendLine("&amp;lt;res protocolInfo=&amp;quot;http-get:*:audio/mpeg:DLNA.ORG_PN=MP3;DLNA.ORG_OP=01;&amp;quot; duration=&amp;quot;1000&amp;quot;&amp;gt;" + url + "&amp;lt;/res&amp;gt;");
			// The title is escaped three times, one more than listName, because it sits inside the
			// DIDL that is itself escaped within Metadata.
			CreateQueue.AppendLine("&amp;lt;dc:title&amp;gt;" + SecurityElement.Escape(SecurityElement.Escape(SecurityElement.Escape(musicInfo.Title))) + "&amp;lt;/dc:title&amp;gt;");
			CreateQueue.AppendLine("&amp;lt;upnp:artist&amp;gt;TuneIn&amp;lt;/upnp:artist&amp;gt;");
			CreateQueue.AppendLine("&amp;lt;upnp:album&amp;gt;&amp;lt;/upnp:album&amp;gt;");
			CreateQueue.AppendLine("&amp;lt;upnp:albumArtURI&amp;gt;" + musicInfo.Image + "&amp;lt;/upnp:albumArtURI&amp;gt;");
			CreateQueue.AppendLine("&amp;lt;/item&amp;gt;");
			CreateQueue.AppendLine("&amp;lt;/DIDL-Lite&amp;gt;");
			CreateQueue.AppendLine("&lt;/Metadata&gt;");
			CreateQueue.AppendLine("&lt;/Track" + 1 + "&gt;");
			CreateQueue.AppendLine("&lt;/Tracks&gt;");
			CreateQueue.AppendLine("&lt;/PlayList&gt;");
			CreateQueue.AppendLine("</QueueContext>");
			CreateQueue.AppendLine("</u:CreateQueue>");
			CreateQueue.AppendLine("</s:Body>");
			CreateQueue.AppendLine("</s:Envelope>");

			// 传送播放列表信息
			sendMusicLists(a31.IPAddress, a31.Port, "CreateQueue", CreateQueue.ToString());

			// 播放列表
			StringBuilder PlayQueueWithIndex = new StringBuilder();
			PlayQueueWithIndex.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
			PlayQueueWithIndex.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
			PlayQueueWithIndex.AppendLine("<s:Body>");
			PlayQueueWithIndex.AppendLine("<u:PlayQueueWithIndex xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
			// Escaped once because QueueName is plain SOAP text, with no inner XML layer.
			PlayQueueWithIndex.AppendLine("<QueueName>" + SecurityElement.Escape(listName) + "</QueueName>");
			PlayQueueWithIndex.AppendLine("<Index>" + 1 + "</Index>");
			PlayQueueWithIndex.AppendLine("</u:PlayQueueWithIndex>");
			PlayQueueWithIndex.AppendLine("</s:Body>");
			PlayQueueWithIndex.AppendLine("</s:Envelope>");
			play(a31.IPAddress, a31.Port, PlayQueueWithIndex.ToString());
			                            
		}

        /// <summary>
        /// Posts a SOAP body to the device's PlayQueue1 control endpoint, with soapAction put into
        /// the SOAPACTION header. Any failure is ignored, and the caller learns nothing of the
        /// result.
        /// </summary>
        private void sendMusicLists(string ip, int port, string soapAction, string listInfo)
        {
            MyWebClient webClient = new MyWebClient();
            webClient.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#" + soapAction + "\"");
            webClient.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            try
            {
                // The body is UTF-8 encoded to match the charset given in CONTENT-TYPE.
                Byte[] response = webClient.UploadData(new Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(listInfo));
                string a = Encoding.UTF8.GetString(response, 0, response.Length);
            }
            catch { }
        }

        /// <summary>
        /// Does the same as sendMusicLists, but with the action fixed to PlayQueueWithIndex.
        /// </summary>
        private void play(string ip, int port, string info)
        {
            MyWebClient webClient = new MyWebClient();
            webClient.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#PlayQueueWithIndex\"");
            webClient.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            try
            {
                Byte[] response = webClient.UploadData(new Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(info));
                string a = Encoding.UTF8.GetString(response, 0, response.Length);
            }
            catch { }
        }



		/// <summary>
		/// Downloads a directory listing and returns its body decoded as UTF-8, or null if anything
		/// fails.
		/// </summary>
		private string loginvTunerList(string url)
		{


			MyWebClient webClient = new MyWebClient();
			// Asks for Chinese listings when the app language is "Chinese" and English otherwise.
			if (Shared.Language.CurrentLanguage == "Chinese")
			{
				webClient.Headers.Add("Accept-Language", "zh-cn");
			}
			else
			{
				webClient.Headers.Add("Accept-Language", "en-us");
			}

			try
			{
				Byte[] response = webClient.DownloadData(new Uri(url));
				string a = Encoding.UTF8.GetString(response, 0, response.Length);

				return a;
			}
			catch (Exception)
			{
				return null;
			}

		}

	}
}
