/*
 * Shows one level of a DLNA media server's content as a scrollable page. Folders open a deeper
 * page of the same type, and tracks start playback on a networked player. show builds one row per
 * entry. Tapping a folder sends a ContentDirectory Browse through dlnalistsong, parses the
 * DIDL-Lite reply into MusicInfo items and pushes a new page with them. Tapping a track pops the
 * stacked pages, opens the play page, and then pushList sends CreateQueue and PlayQueueWithIndex
 * on a worker to the player address held in A31MusicModel.Current.
 */
using System;
using System.Net;
using System.Xml;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Shared.Net;
using Shared.IO;
namespace Shared.SimpleControl.Phone.Music
{
	class A31DlnaListMusic:FrameLayout
	{
		/// <summary>
		/// Set only by the back button. The background cover-art loop at the end of show checks it
		/// before each download and stops fetching once the page is closed.
		/// </summary>
		bool isExited = false;
		/// <summary>
		/// Builds the whole page in one call. list holds the entries of the current level, and a
		/// folder tap clears and refills this same list object for the next page. The folder
		/// handler calls it on the main thread, since it creates and adds views directly.
		/// </summary>
		public void show(DLNAServer dlnaServer, string listName, List<MusicInfo>list)
		{
			var topLayout = new Button()
			{
				Height = Application.GetRealHeight(36),
				BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
			};
			this.AddChidren(topLayout);
			// Header strip below the 36-unit top bar. Together they take 136 design units, which
			// is what the scroll view subtracts from DesignHeight to fill the rest of the screen.
			var bottomLayout = new FrameLayout()
			{
				Height = Application.GetRealHeight(100),
				Y = Application.GetRealHeight(36),
				BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
			};
			this.AddChidren(bottomLayout);
			var titleButton = new Button()
			{
				Text = listName,
				TextColor = SkinStyle.Current.MusicTextColor,
			};
			bottomLayout.AddChidren(titleButton);
			var A31Img = new Button()
			{
				Width = Application.GetRealWidth(154),
				Height = Application.GetRealHeight(90),
				X = Application.GetRealWidth(486),
				Gravity = Gravity.Center_Vertical,
				UnSelectedImagePath = MainPage.LogoString,
			};
			bottomLayout.AddChidren(A31Img);
			var backButton = new Button()
			{
				Width = Application.GetRealWidth(82),
				Height = Application.GetRealHeight(89),
				X = Application.GetRealWidth(10),
				Gravity = Gravity.Center_Vertical,
				UnSelectedImagePath = "MusicIcon/HomepageBack.png",
			};
			bottomLayout.AddChidren(backButton);
			// Closing the page also raises isExited so the cover download loop stops early.
			backButton.MouseDownEventHandler += (sender, e) => {
				this.RemoveFromParent();
				isExited = true;
			};
			var verticalLayout = new VerticalScrolViewLayout()
			{
				Y = bottomLayout.Bottom,
				Height = Application.GetRealHeight(Application.DesignHeight - 136),
				BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout,
			};
			this.AddChidren(verticalLayout);
			// Holds only the tracks, in display order. It becomes the play list handed to the
			// player page and to pushList, so folder entries never get a queue position.
			var listMusicInfo = new List<MusicInfo>();
			// Album buttons still showing the placeholder, each tagged with album and artist for
			// the background download loop. The 100 is only a starting capacity.
			var buttonList = new List<Button>(100);
			foreach(var music in list)
			{
				if (!music.IsDirectory) {
					listMusicInfo.Add (music);
					var dlnarowLayout = new RowLayout () {
						Height = Application.GetRealHeight (100),
						LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
					};
					verticalLayout.AddChidren (dlnarowLayout);
					var albumImage = new Button () {
						Width = Application.GetRealWidth (61),
						Height = Application.GetRealHeight (61),
						X = Application.GetRealWidth (20),
						Gravity = Gravity.Center_Vertical,
						Radius = (uint)Application.GetRealHeight (4),
					};
					dlnarowLayout.AddChidren (albumImage);
					string basestr = "";
					// Cover lookup tries a file named after the album first, then one named after
					// the artist, under a Pad or Phone prefix. For example, album "X" on a phone
					// checks Phone/MusicImage/AlbumArtistImage_X.
					if (Application.IsPad)
						basestr = "Pad/MusicImage/AlbumArtistImage_";
					else
						basestr = "Phone/MusicImage/AlbumArtistImage_";
					if (FileUtils.Exists (basestr + music.Album))
						albumImage.UnSelectedImagePath = basestr + music.Album;
					else if (FileUtils.Exists (basestr + music.Artist))
						albumImage.UnSelectedImagePath = basestr + music.Artist;
					else {
						// No local file matched, so a placeholder is shown and the button is
						// queued with its tags for download after all rows are built.
						albumImage.UnSelectedImagePath = "MusicIcon/musicplay1.png";
						albumImage.AddTag ("Album", music.Album);
						albumImage.AddTag ("Artist", music.Artist);
						buttonList.Add (albumImage);
					}
					// Tag holds the MusicInfo itself. The tap handler passes it to pushList, which
					// finds it in the play list by reference.
					var titles=new Button () {
						Width = Application.GetRealWidth (400),
						Height = Application.GetRealHeight (50),
						TextAlignment = TextAlignment.Left_Center,
						X = Application.GetRealWidth (100),
						Text = music.Title,
						Tag=music,
						TextColor = SkinStyle.Current.MusicTextColor,
					};
					dlnarowLayout.AddChidren (titles);
					var artistAlbum = new Button () {
						Width = Application.GetRealWidth (400),
						Height = Application.GetRealHeight (50),
						TextAlignment = TextAlignment.Center,
						X = Application.GetRealWidth (100),
						Y = titles.Bottom,
						Text = music.Artist+"-"+music.Album,
						Tag=music,
						TextColor = SkinStyle.Current.MusicArtistTextColor,
					};
					dlnarowLayout.AddChidren (artistAlbum);
					var addListImage = new Button () {
						Width = Application.GetRealWidth (72),
						Height = Application.GetRealHeight (58),
						X = Application.GetRealWidth (560),
						UnSelectedImagePath = "MusicIcon/add.png",
						Gravity = Gravity.Center_Vertical,
					};
					dlnarowLayout.AddChidren (addListImage);
					// Hands the list dialog a fresh MusicInfo marked as a URL source, copying only
					// title, URL, artist and album from the browsed entry.
					addListImage.MouseUpEventHandler += (sender, e) => {
						var dlaog=new A31MyList();
						MainPage.MainFrameLayout.AddChidren (dlaog);
						dlaog.Show (new MusicInfo () {
							SourceType = "URL",
							Title = music.Title,
							URL = music.URL,
							Artist = music.Artist,
							Album = music.Album,
						});
					};
					// One handler serves both text buttons of the row. It paints the row
					// highlighted and waits 50 ms on a worker so the colour is seen, then makes
					// all view changes back on the main thread.
					EventHandler<MouseEventArgs>eventHandler = (sender, e) => {
						dlnarowLayout.BackgroundColor = 0xfffe5e00;
						Task.Run (() => {
							Thread.Sleep (50);
							Application.RunOnMainThread (() => {
								// Walks down from the top child and removes each stacked
								// A31DlnaListMusic page, stopping at the first view of another
								// type.
								for(int i=MainPage.MainFrameLayout.ChildrenCount-1;i>=0;i--){
									var view=MainPage.MainFrameLayout.GetChildren(i);
									if(view.GetType()!=typeof(A31DlnaListMusic))
										break;
									view.RemoveFromParent();
								}
								// The four views now on top are removed by position alone, with no
								// type check, so changing what is stacked below the list pages
								// changes what is removed here.
								MainPage.MainFrameLayout.RemoveAt (MainPage.MainFrameLayout.ChildrenCount-1);
								MainPage.MainFrameLayout.RemoveAt (MainPage.MainFrameLayout.ChildrenCount - 1);
								MainPage.MainFrameLayout.RemoveAt (MainPage.MainFrameLayout.ChildrenCount - 1);
								MainPage.MainFrameLayout.RemoveAt (MainPage.MainFrameLayout.ChildrenCount - 1);
								// Set before pushList runs, because pushList reads both the track
								// window and the tapped track's index from this list.
								A31MusicModel.Current.CurrentPlayMusicInfoList = listMusicInfo;
								var playPage = new A31PlayMusicPage ();
								MainPage.MainFrameLayout.AddChidren (playPage);
								playPage.Show (listMusicInfo);
								A31MusicModel.Current.A31PlayStatus.Title = titles.Text;
								// Queueing and playback make blocking HTTP calls, so they run on a
								// worker and not on the main thread.
								Task.Run (() => {
									this.pushList (titles.Tag as MusicInfo, listName);
								});
							});
						});
					};
					artistAlbum.MouseUpEventHandler += eventHandler;
					titles.MouseUpEventHandler += eventHandler;
				} else {
					var dlnarowLayout = new RowLayout () {
						Height = Application.GetRealHeight (100),
						LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
					};
					verticalLayout.AddChidren (dlnarowLayout);
					var radiusbutton = new Button () {
						Width = Application.GetRealWidth (36),
						Height = Application.GetRealHeight (36),
						TextAlignment = TextAlignment.Left_Top,
						X = Application.GetRealWidth (20),
						UnSelectedImagePath = "MusicIcon/radius.png",
						Gravity = Gravity.Center_Vertical,
					};
					dlnarowLayout.AddChidren (radiusbutton);
					var dlnalistsnext = new Button () {
						Width = Application.GetRealWidth (87),
						Height = Application.GetRealHeight (100),
						UnSelectedImagePath = "MusicIcon/Next.png",
						SelectedImagePath = "MusicIcon/NextSelecte.png",
						X = Application.GetRealWidth (550),
						Gravity = Gravity.Center_Vertical,
					};
					dlnarowLayout.AddChidren (dlnalistsnext);
					// Tag carries the container ID that dlnalistsong sends as ObjectID.
					var dlnalists1=new Button () {
						Width = Application.GetRealWidth (400),
						TextAlignment = TextAlignment.Left_Top,
						X = Application.GetRealWidth (80),
						Text = music.Title,
						Tag=music.ID,
						TextColor = SkinStyle.Current.MusicTextColor,
					};
					dlnarowLayout.AddChidren (dlnalists1);
					dlnalists1.MouseUpEventHandler += (sender, e) => {
						// The loading overlay is hidden in the finally block, which also runs
						// after the early returns below.
						MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
						Task.Run (()=>{
							try{
								// null means the request threw. The return skips Clear, and the
								// finally block still opens a page with list as it stands.
								var text = this.dlnalistsong(dlnaServer,dlnalists1.Tag.ToString()); 
								if (text == null)
									return;
								// The same list object this page was built from is emptied and
								// refilled for the next page. This page's rows and play list keep
								// their own references to the entries.
								list.Clear ();
								// The Browse reply carries DIDL-Lite as escaped text, so the
								// entities are decoded once, "&amp;" last, so that entities inside
								// names and URLs stay valid XML and LoadXml gives them back.
								text=text.Replace ("&lt;", "<").Replace ("&gt;", ">").Replace ("&quot;", "\"").Replace ("&amp;", "&").Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>","");
								// start is the position of the root tag and end is the position
								// just past its closing tag. When the closing tag is missing,
								// IndexOf gives -1 and end becomes 11.
								int start=text.IndexOf("<DIDL-Lite"), end = text.IndexOf("</DIDL-Lite>") + "</DIDL-Lite>".Length;
								if (end <= start)
									return;
								var xmlDocument = new XmlDocument ();
								xmlDocument.LoadXml (text.Substring(start,end-start));
								// ChildNodes[0] is the DIDL-Lite root because the substring starts
								// there, and each child becomes one MusicInfo. A node without an
								// id attribute throws here, the catch ends parsing, and the
								// entries already added stay in list.
								foreach (XmlNode node in xmlDocument.ChildNodes[0].ChildNodes) {
									var newMusic = new MusicInfo ();
									newMusic.ID = node.Attributes ["id"].Value;
									foreach (XmlNode childNode in node.ChildNodes) {
										switch (childNode.Name) {
										case "upnp:class":
											// Anything whose class is not exactly a music track,
											// containers included, is treated as a folder.
											newMusic.IsDirectory = childNode.InnerText != "object.item.audioItem.musicTrack";
											break;
										case "upnp:album":
											newMusic.Album = childNode.InnerText;
											break;
										case "dc:title":
											newMusic.Title = childNode.InnerText;
											break;
										case "upnp:artist":
											newMusic.Artist = childNode.InnerText;
											break;
										case "res":
											// Only the first res sets the URL. Each res carrying a
											// duration overwrites Duration, so the last such res
											// wins.
											if (newMusic.URL == null)
												newMusic.URL = childNode.InnerText;
											var durationAttributs = childNode.Attributes ["duration"];
											if (durationAttributs!=null)
												newMusic.Duration = durationAttributs.Value;
											break;
										default:
											break;
										}
									}
									list.Add (newMusic);
								}
							}catch{
							}finally{
								Application.RunOnMainThread (() => {
									MainPage.Loading.Hide();
									var dlnaPage=new A31DlnaListMusic();
									MainPage.MainFrameLayout.AddChidren(dlnaPage);
									dlnaPage.show(dlnaServer,music.Title,list);
								});
							}
						});
					};
				}
			}
			// Downloads run one at a time on a worker, and each file path found is applied on the
			// main thread. A failure on one button is swallowed and the loop moves on to the next.
			Task.Run (()=>{
				for (int i = 0; i < buttonList.Count; i++) {
					try{
						if(isExited)
							break;
						var button = buttonList [i];
						var album = button.GetTagByKey ("Album") as string;
						var artist = button.GetTagByKey ("Artist") as string;
						// Skips a button whose album or artist tag came back null.
						if (album == null || artist == null)
							continue;
						var filePath = FileUtils.DownLoadImageFormBaidu (album, artist);
						if (filePath != null) {
							Application.RunOnMainThread (() => {
								button.UnSelectedImagePath = filePath;
							});
						}
					}catch{
					}
				}
			});
		}
		/// <summary>
		/// Sends the player a queue of at most 51 tracks taken around the tapped one. It then asks
		/// the player to play that track by its 1-based place in the queue.
		/// </summary>
		public void pushList(MusicInfo musicInfo,string listname)
		{
			//更新
			int PushCounts = 50;
			int count = A31MusicModel.Current.CurrentPlayMusicInfoList.Count;
			int musicIndex = A31MusicModel.Current.CurrentPlayMusicInfoList.FindIndex ((MusicInfo obj) => {
				return obj == musicInfo;
			});
			// Picks the window over CurrentPlayMusicInfoList. With 120 tracks and the tapped one
			// at 30, tailCount is 90, so tracks 30..79 are sent and Index is 1. With 60 tracks and
			// index 40, tailCount is 20, so start is 60 - 50 - 1 = 9 and end is 59: 51 tracks,
			// Index 32. With 20 tracks, start goes negative and is clamped to 0, so all 20 are
			// sent.
			int tailCount = count - musicIndex;
			int start,end=0;
			if (PushCounts < tailCount)
			{
				start = musicIndex;
				end = start + PushCounts-1;
			}
			else
			{
				start = count - PushCounts - 1;
				end = count - 1;
			}
			if (start < 0)
				start = 0;
			StringBuilder createQueue = new StringBuilder ();
			createQueue.AppendLine ("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			createQueue.AppendLine ("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
			createQueue.AppendLine ("<s:Body>");
			createQueue.AppendLine ("<u:CreateQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
			createQueue.AppendLine ("<QueueContext>&lt;?xml version=\"1.0\"?&gt;");
			createQueue.AppendLine ("&lt;PlayList&gt;");
			createQueue.AppendLine ("&lt;ListName&gt;DLNA" + listname + "&lt;/ListName&gt;");
			createQueue.AppendLine ("&lt;ListInfo&gt;");
			createQueue.AppendLine ("&lt;Radio&gt;0&lt;/Radio&gt;");
			createQueue.AppendLine ("&lt;SourceName&gt;UPnPServer&lt;/SourceName&gt;");
			createQueue.AppendLine ("&lt;MarkSearch&gt;0&lt;/MarkSearch&gt;");
			// TrackNumber equals the number of Track entries the loop below writes.
			createQueue.AppendLine ("&lt;TrackNumber&gt;" + (end - start + 1).ToString () + "&lt;/TrackNumber&gt;");
			createQueue.AppendLine ("&lt;Quality&gt;0&lt;/Quality&gt;");
			createQueue.AppendLine ("&lt;UpdateTime&gt;5367&lt;/UpdateTime&gt;");
			createQueue.AppendLine ("&lt;LastPlayIndex&gt;2&lt;/LastPlayIndex&gt;");
			createQueue.AppendLine ("&lt;SwitchPageMode&gt;0&lt;/SwitchPageMode&gt;");
			createQueue.AppendLine ("&lt;CurrentPage&gt;0&lt;/CurrentPage&gt;");
			createQueue.AppendLine ("&lt;TotalPages&gt;0&lt;/TotalPages&gt;");
			createQueue.AppendLine ("&lt;/ListInfo&gt;");
			createQueue.AppendLine ("&lt;Tracks&gt;");
			int playIndex = 1;
			// Track elements are numbered from 1 within the window. playIndex records the tapped
			// track's number there for PlayQueueWithIndex.
			for (int i = start; i <= end; i++) {
				var music = A31MusicModel.Current.CurrentPlayMusicInfoList [i];
				if (musicInfo == music) {
					playIndex = i - start + 1;
				}
				createQueue.AppendLine ("&lt;Track" + (i - start + 1).ToString () + "&gt;");
				// Values are escaped once per layer they sit in: the URL twice, the metadata three
				// times, so an '&' or '<' in a URL, title, artist or album reaches the player as is.
				createQueue.AppendLine ("&lt;URL&gt;" + System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(music.URL)) + "&lt;/URL&gt;");
				// The metadata is DIDL-Lite inside the PlayList XML, which itself sits as text
				// inside the SOAP body. It is therefore escaped twice, as &amp;lt; and not &lt;.
				createQueue.AppendLine ("&lt;Metadata&gt;&amp;lt;?xml version=&amp;quot;1.0&amp;quot; encoding=&amp;quot;UTF-8&amp;quot;?&amp;gt;");
				createQueue.AppendLine ("&amp;lt;DIDL-Lite xmlns:dc=&amp;quot;http://purl.org/dc/elements/1.1/&amp;quot; xmlns:upnp=&amp;quot;urn:schemas-upnp-org:metadata-1-0/upnp/&amp;quot; xmlns:song=&amp;quot;www.wiimu.com/song/&amp;quot; xmlns=&amp;quot;urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/&amp;quot;&amp;gt;");
				createQueue.AppendLine ("&amp;lt;upnp:class&amp;gt;object.item.audioItem.musicTrack&amp;lt;/upnp:class&amp;gt;");
				createQueue.AppendLine ("&amp;lt;item id=&amp;quot;0&amp;quot;&amp;gt;");
				createQueue.AppendLine ("&amp;lt;song:subid&amp;gt;&amp;lt;/song:subid&amp;gt;");
				createQueue.AppendLine ("&amp;lt;song:description&amp;gt;unknown&amp;lt;/song:description&amp;gt;");
				createQueue.AppendLine ("&amp;lt;song:skiplimit&amp;gt;6&amp;lt;/song:skiplimit&amp;gt;");
				createQueue.AppendLine ("&amp;lt;song:id&amp;gt;" + music.ID + "&amp;lt;/song:id&amp;gt;");
				createQueue.AppendLine ("&amp;lt;song:like&amp;gt;0&amp;lt;/song:like&amp;gt;");
				createQueue.AppendLine ("&amp;lt;song:singerid&amp;gt;0&amp;lt;/song:singerid&amp;gt;");
				createQueue.AppendLine ("&amp;lt;song:albumid&amp;gt;" + music.AlbumId + "&amp;lt;/song:albumid&amp;gt;");
				createQueue.AppendLine ("&amp;lt;res protocolInfo=&amp;quot;http-get:*:audio/mpeg:DLNA.ORG_PN=MP3;DLNA.ORG_OP=01;&amp;quot; duration=&amp;quot;0:0:0.0&amp;quot;&amp;gt;" + System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(music.URL))) + "&amp;lt;/res&amp;gt;");
				createQueue.AppendLine ("&amp;lt;dc:title&amp;gt;" + System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(music.Title))) + "&amp;lt;/dc:title&amp;gt;");
				createQueue.AppendLine ("&amp;lt;dc:creator&amp;gt;DJ Sanny J&amp;lt;/dc:creator&amp;gt;");
				createQueue.AppendLine ("&amp;lt;upnp:artist&amp;gt;" + System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(music.Artist))) + "&amp;lt;/upnp:artist&amp;gt;");
				createQueue.AppendLine ("&amp;lt;upnp:album&amp;gt;" + System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(music.Album))) + "&amp;lt;/upnp:album&amp;gt;");
				createQueue.AppendLine ("&amp;lt;upnp:albumArtURI&amp;gt;unknown&amp;lt;/upnp:albumArtURI&amp;gt;");
				createQueue.AppendLine ("&amp;lt;/item&amp;gt;");
				createQueue.AppendLine ("&amp;lt;/DIDL-Lite&amp;gt;");
				createQueue.AppendLine ("&lt;/Metadata&gt;");
				createQueue.AppendLine ("&lt;Id&gt;" + music.ID + "&lt;/Id&gt;");
				createQueue.AppendLine ("&lt;Source&gt;UPnPServer&lt;/Source&gt;");
				createQueue.AppendLine ("&lt;Key&gt;" + System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(music.URL)) + "&lt;/Key&gt;");
				createQueue.AppendLine ("&lt;/Track" + (i - start + 1).ToString () + "&gt;");
			}
			createQueue.AppendLine ("&lt;/Tracks&gt;");
			createQueue.AppendLine ("&lt;/PlayList&gt;");  
			createQueue.AppendLine ("</QueueContext>");
			createQueue.AppendLine ("</u:CreateQueue>");
			createQueue.AppendLine ("</s:Body>");
			createQueue.AppendLine ("</s:Envelope>");
			// The queue is created before PlayQueueWithIndex names it, and both requests use the
			// same "DLNA" + listname name. Both calls block and ignore failures.
			this.sendMusicLists (A31MusicModel.Current.IPAddress, A31MusicModel.Current.Port, "CreateQueue", createQueue.ToString ());
		
			//播放
			StringBuilder playQueue = new StringBuilder();
			playQueue.AppendLine ("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			playQueue.AppendLine ("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
			playQueue.AppendLine ("<s:Body>");
			playQueue.AppendLine ("<u:PlayQueueWithIndex xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
			playQueue.AppendLine ("<QueueName>DLNA" + listname + "</QueueName>");
			playQueue.AppendLine ("<Index>" + playIndex.ToString () + "</Index>");
			playQueue.AppendLine ("</u:PlayQueueWithIndex>");
			playQueue.AppendLine ("</s:Body>");
			playQueue.AppendLine ("</s:Envelope>");
			this.play (A31MusicModel.Current.IPAddress, A31MusicModel.Current.Port, playQueue.ToString ());
		}
		/// <summary>
		/// Posts a SOAP body to the player's PlayQueue control path, with the given action in the
		/// SOAPACTION header. The reply is decoded and discarded, and any error is swallowed.
		/// </summary>
		private void sendMusicLists(string ip,int port,string soapAction,string listInfo){
			MyWebClient webClient = new MyWebClient ();
			webClient.Headers.Add ("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#"+soapAction+"\"");
			webClient.Headers.Add ("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
			try{
				var msg=Encoding.UTF8.GetString (webClient.UploadData (new Uri ("http://" + ip + ":" + port.ToString () + "/upnp/control/PlayQueue1"),
					"POST",Encoding.UTF8.GetBytes(listInfo)));
			}catch{
			}
		}
		/// <summary>
		/// Sends the same request as sendMusicLists, with the action fixed to PlayQueueWithIndex.
		/// </summary>
		private void play(string ip,int port,string info){
			MyWebClient webClient = new MyWebClient ();
			webClient.Headers.Add ("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#PlayQueueWithIndex\"");
			webClient.Headers.Add ("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
			try{
				var msg=Encoding.UTF8.GetString (webClient.UploadData (new Uri ("http://" + ip + ":" + port.ToString () + "/upnp/control/PlayQueue1"),
					"POST",Encoding.UTF8.GetBytes(info)));
			}catch{
			}
		}
		/// <summary>
		/// Asks the media server for the direct children of one object, up to 999, sorted ascending
		/// by title. It returns the raw SOAP reply, or null when the request throws.
		/// </summary>
		private String dlnalistsong(DLNAServer dlnaServer,string id){
			String requestStr = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>"
				+ "<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
				+ "<u:Browse xmlns:u=\"urn:schemas-upnp-org:service:ContentDirectory:1\">"
				+ "<ObjectID>"+id+"</ObjectID>" 
				+ "<BrowseFlag>BrowseDirectChildren</BrowseFlag>"
				+ "<Filter>*</Filter>"
				+ "<StartingIndex>0</StartingIndex><RequestedCount>999</RequestedCount><SortCriteria>+dc:title</SortCriteria>"
				+ "</u:Browse></s:Body></s:Envelope>";
			MyWebClient webClient = new MyWebClient();
			webClient.Proxy =null;
			webClient.Headers.Add("Content-type", "text/xml;charset=\"utf-8\"");
			webClient.Headers.Add("Soapaction", "\"urn:schemas-upnp-org:service:ContentDirectory:1#Browse\"");  
			try{
				var msg=Encoding.UTF8.GetString(webClient.UploadData(new Uri("http://"+dlnaServer.URL+dlnaServer.ControlURL),"POST",Encoding.UTF8.GetBytes(requestStr)));
				return msg;
			}catch(Exception e) {
				var exception = e.Message;
			}
			return null;
		}
	}
}
