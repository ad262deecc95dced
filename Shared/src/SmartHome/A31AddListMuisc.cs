/*
 * Builds a full-screen list of a named playlist's tracks and, when a track is tapped, sends that
 * playlist to a networked speaker and starts playback there. Show builds the header and one
 * swipeable row per MusicInfo. It then starts a background task that fills in cover images for
 * rows with no cached art. A tap replaces this view with A31PlayMusicPage and runs pushList off
 * the UI thread. pushList builds a CreateQueue SOAP request for a window of up to about 50 tracks,
 * then a PlayQueueWithIndex request, and sends them in that order to the address held in
 * A31MusicModel.Current.
 */
using System;
using Shared;
using Shared.IO;
using Shared.Net;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone.Music;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SmartHome
{
	public class A31AddListMuisc : FrameLayout
	{
		/// <summary>
		/// Set only by the back button and polled by the cover-download task, so that task stops
		/// once the page has been left.
		/// </summary>
		private bool isExited = false;
		/// <summary>
		/// Lays out a 36-unit strip plus a 100-unit header, then a body of DesignHeight-136 units
		/// that holds the scrolling rows. With a null list it stops after the empty scroll view, so
		/// no rows are built and no cover task starts.
		/// </summary>
		public void Show(string listname,List<MusicInfo> musicInfoList)
		{
			this.AddChidren(new Button() { Height = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout});

			FrameLayout flyout = new FrameLayout() { Height = Application.GetRealHeight(100),BackgroundColor = SkinStyle.Current.MusicTopFrameLayout ,Y= Application.GetRealHeight(36) };
			this.AddChidren(flyout);

			Button lblTitle = new Button() { Text = listname, TextColor = SkinStyle.Current.MusicTextColor};
			flyout.AddChidren(lblTitle);

			Button btnHomeLogo = new Button() { Width=Application.GetRealWidth(154), Height=Application.GetRealHeight(90), X = Application.GetRealWidth(486), Gravity = Gravity.CenterVertical, UnSelectedImagePath = Shared.SimpleControl.MainPage.LogoString};
			flyout.AddChidren(btnHomeLogo);

			Button btnBack = new Button() { Width=Application.GetRealWidth(82), Height=Application.GetRealHeight(89), X = Application.GetRealWidth(10), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/HomepageBack.png" };
			flyout.AddChidren(btnBack);
			btnBack.MouseDownEventHandler += (sender, e) =>
			{
				RemoveFromParent();
				isExited = true;

			};

			FrameLayout flyout1 = new FrameLayout() { Y=flyout.Bottom,Height = Application.GetRealHeight(Application.DesignHeight-100-36), BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout};
			this.AddChidren(flyout1);

			VerticalScrolViewLayout verticalScrolViewLayout = new VerticalScrolViewLayout();
			flyout1.AddChidren(verticalScrolViewLayout);

			if(musicInfoList==null)
			{
				return;
			}
			// Collects only the cover buttons that had no cached image, so the background task
			// downloads art for those alone.
			List<Button> buttonList = new List<Button>(100);

			for (int i = 0; i < musicInfoList.Count; i++)
			{
				var item = musicInfoList[i];

				RowLayout usbrowL = new RowLayout() { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
				verticalScrolViewLayout.AddChidren(usbrowL);

				Button btnMusicPic = new Button() { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(61), X = Application.GetRealWidth(20), Gravity = Gravity.CenterVertical, Radius =(uint) Application.GetRealHeight(4) };
				btnMusicPic.UnSelectedImagePath = "MusicIcon/musicplay1.png";
				usbrowL.AddChidren(btnMusicPic);
				// Cached art is looked up by album name first, then by artist name, under a pad-
				// or phone-specific folder prefix.
				string fileDir = "";
				if (Application.IsPad)
				{
					fileDir = "Pad/MusicImage/AlbumArtistImage_";
				}
				else
				{
					fileDir = "Phone/MusicImage/AlbumArtistImage_";
				}

				if (FileUtils.Exists(fileDir + item.Album))
				{
					btnMusicPic.UnSelectedImagePath = fileDir + item.Album;
				}
				else if (FileUtils.Exists(fileDir + item.Artist))
				{
					btnMusicPic.UnSelectedImagePath = fileDir + item.Artist;
				}
				else
				{
					btnMusicPic.UnSelectedImagePath = "MusicIcon/musicplay1.png";
					// The album and artist tags are the only input the download loop reads. A
					// button with no cached file keeps the default icon until that loop replaces
					// it.
					btnMusicPic.AddTag("Album", item.Album);
					btnMusicPic.AddTag("Artist", item.Artist);
					buttonList.Add(btnMusicPic);
				}

                var btnMusicName = new Button()
				{
					Width = Application.GetRealWidth(400),
					Height = Application.GetRealHeight(50),
					Text = musicInfoList[i].Title,
					TextAlignment = TextAlignment.Left,
					X = Application.GetRealWidth(100),
					Tag = item,
					TextColor = SkinStyle.Current.MusicTextColor

                };
				usbrowL.AddChidren(btnMusicName);

                var btnMusicInfo = new Button()
				{ 
					Width = Application.GetRealWidth(400),
					Height = Application.GetRealHeight(50),
					Text = item.Artist + "-" + item.Album,
					TextAlignment = TextAlignment.Top,
					X = Application.GetRealWidth(100),
					Y = btnMusicName.Bottom,
					Tag = item,
					TextColor = SkinStyle.Current.MusicArtistTextColor
                };
				usbrowL.AddChidren(btnMusicInfo);

				// Shared by the title and artist lines of a row. It reads the track from
				// btnMusicName.Tag, so both lines start the same track.
				EventHandler < MouseEventArgs > playEvent = (sender, e) =>
				{
					usbrowL.BackgroundColor = 4294860288;
					Task.Run(() => {

						Thread.Sleep(50);

						Application.RunOnMainThread(() =>
						{
							// After the first removal the count drops by one, so both calls hit
							// the same relative slot. With children [P, Q, this] at the end, P is
							// removed first and then Q, before this view removes itself.
							Parent.RemoveAt(Parent.ChildrenCount - 3);
							Parent.RemoveAt(Parent.ChildrenCount - 2);
							RemoveFromParent();

							MainPage.MainFrameLayout.RemoveViewByTag("A31PlayMusicPage");
							var a31PlayMusicPage = new A31PlayMusicPage();
							MainPage.MainFrameLayout.AddChidren(a31PlayMusicPage);
							a31PlayMusicPage.Show(musicInfoList);

							A31MusicModel.Current.A31PlayStatus.Title = btnMusicName.Text;

							// pushList makes two blocking HTTP posts, so it runs on a worker
							// thread rather than the main thread.
							Task.Run(() => {

								MusicInfo musicInfo = (btnMusicName.Tag as MusicInfo);
								pushList(musicInfo, listname, musicInfoList);
							});
						});
					});
					
				};
				btnMusicName.MouseUpEventHandler += playEvent;
				btnMusicInfo.MouseUpEventHandler += playEvent;

				Button del = new Button() { TextID = Shared.SimpleControl.R.MyInternationalizationString.Musicdel, BackgroundColor = 0xFFFF0000,Tag= item };
				del.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
				{
					// Removes the entry from the same list object the play events and pushList
					// use, so a later tap queues the list without it.
					musicInfoList.Remove(del.Tag as MusicInfo);
					usbrowL.RemoveFromParent();
					A31MusicModel.Save();
				};
				usbrowL.AddRightView(del);
			}


			// Each iteration has its own catch, so a failed download for one button does not stop
			// the rest. The image path is set back on the main thread because the control belongs
			// to the UI.
			Task.Run(() => {

				for (int i = 0; i < buttonList.Count; i++)
				{
					try
					{
						if (isExited)
						{ 
							return;
						}

						Button coverButton = buttonList[i];
						var album = coverButton.GetTagByKey("Album");
						var artist = coverButton.GetTagByKey("Artist");

						// Buttons whose tags hold null for album or artist are skipped instead of
						// passed to the downloader.
						if (album == null || artist == null)
						{
							continue;
						}

						string path1 = FileUtils.DownLoadImageFormBaidu(album.ToString(), artist.ToString());
						if (path1 != null)
						{
							Application.RunOnMainThread(() => {
								coverButton.UnSelectedImagePath = path1;
							});
						}
					}
					catch
					{

					}
				}
			});
		}

		/// <summary>
		/// Works out a window [FindIndex, End] of the list around the tapped track, lists those
		/// tracks in the queue, and then plays the queue at the tapped track's 1-based position in
		/// that window.
		/// </summary>
		public void pushList(MusicInfo musicInfo,string listname, List<MusicInfo> musiclist)
		{
			int 每次加入数量 = 50;
			int FindIndex = musiclist.FindIndex(obj=> musicInfo == obj);
			// Counts the tapped track and everything after it. Example: Count 120 and tapped index
			// 10 give 110 remaining, so the window is 10..59 (50 tracks).
			int 剩余数量 = musiclist.Count - FindIndex;
			int End = 0;

			if(每次加入数量 < 剩余数量)
			{
				End = FindIndex + 每次加入数量 - 1;
			}
			else
			{
				// When 50 or fewer tracks remain, the window is pinned to the end of the list.
				// Example: Count 120 and index 100 give start 69 and End 119, so 51 tracks. With
				// Count 30 the start is -21, which the clamp below raises to 0.
				FindIndex = musiclist.Count -每次加入数量 - 1;
				End = musiclist.Count - 1;
			}
			if(FindIndex < 0)
			{
				FindIndex = 0;
			}
			StringBuilder tracksb = new StringBuilder();

			tracksb.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			tracksb.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
			tracksb.AppendLine("<s:Body>");
			tracksb.AppendLine("<u:CreateQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
			// QueueContext carries a whole XML document as text, so its markup is entity-escaped
			// once. Values inside it are escaped twice: once for the inner document, once for the
			// SOAP body.
			tracksb.AppendLine("<QueueContext>&lt;?xml version=\"1.0\"?&gt;");
			tracksb.AppendLine("&lt;PlayList&gt;");
			// The "DLNA" prefix plus the list name must match the QueueName sent in the play
			// request, or the speaker is asked to play a different queue.
			tracksb.AppendLine("&lt;ListName&gt;DLNA" + EscapeXml(EscapeXml(listname)) + "&lt;/ListName&gt;");
			tracksb.AppendLine("&lt;ListInfo&gt;");
			tracksb.AppendLine("&lt;Radio&gt;0&lt;/Radio&gt;");
			tracksb.AppendLine("&lt;SourceName&gt;UPnPServer&lt;/SourceName&gt;");
			tracksb.AppendLine("&lt;MarkSearch&gt;0&lt;/MarkSearch&gt;");
			// Example: window 69..119 gives TrackNumber 51.
			tracksb.AppendLine("&lt;TrackNumber&gt;"+ (End-FindIndex+1).ToString() + "&lt;/TrackNumber&gt;");
			tracksb.AppendLine("&lt;Quality&gt;0&lt;/Quality&gt;");
			tracksb.AppendLine("&lt;UpdateTime&gt;5367&lt;/UpdateTime&gt;");
			tracksb.AppendLine("&lt;LastPlayIndex&gt;2&lt;/LastPlayIndex&gt;");
			tracksb.AppendLine("&lt;SwitchPageMode&gt;0&lt;/SwitchPageMode&gt;");
			tracksb.AppendLine("&lt;CurrentPage&gt;0&lt;/CurrentPage&gt;");
			tracksb.AppendLine("&lt;TotalPages&gt;0&lt;/TotalPages&gt;");
			tracksb.AppendLine("&lt;/ListInfo&gt;");
			tracksb.AppendLine("&lt;Tracks&gt;");

            // Stays 1 if the tapped track is not inside the window. Otherwise it becomes that
            // track's 1-based position among the queued tracks.
            int index = 1;
			for (int i = FindIndex,j=1 ;i<=End ;i++,j++)
			{
				MusicInfo item = musiclist[i];
				
				if(musicInfo == item)
				{
					index = j;
				}

				if(item.SourceType == "Local")
				{
					// Local tracks get their URL rewritten to this device's Wi-Fi address, the
					// port from com.renveto.on.Server.Port, and the track ID. The change is made
					// on the MusicInfo in the list itself.
					item.URL = "http://" + new NetWiFi().IpAddress + ":" + com.renveto.on.Server.Port + "/" + item.ID;
				}

				tracksb.AppendLine("&lt;Track"+j+"&gt;");
				tracksb.AppendLine("&lt;URL&gt;"+ EscapeXml(EscapeXml(item.URL)) +"&lt;/URL&gt;");
				// The DIDL-Lite metadata sits one level deeper, inside Metadata, so its markup is
				// escaped twice and its values three times. Example: "<" becomes "&amp;amp;lt;"
				// after three passes.
				tracksb.AppendLine("&lt;Metadata&gt;&amp;lt;?xml version=&amp;quot;1.0&amp;quot; encoding=&amp;quot;UTF-8&amp;quot;?&amp;gt;");
				tracksb.AppendLine("&amp;lt;DIDL-Lite xmlns:dc=&amp;quot;http://purl.org/dc/elements/1.1/&amp;quot; xmlns:upnp=&amp;quot;urn:schemas-upnp-org:metadata-1-0/upnp/&amp;quot; xmlns:song=&amp;quot;www.wiimu.com/song/&amp;quot; xmlns=&amp;quot;urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/&amp;quot;&amp;gt;");
				tracksb.AppendLine("&amp;lt;upnp:class&amp;gt;object.item.audioItem.musicTrack&amp;lt;/upnp:class&amp;gt;");
				tracksb.AppendLine("&amp;lt;item id=&amp;quot;0&amp;quot;&amp;gt;");
				tracksb.AppendLine("&amp;lt;song:subid&amp;gt;&amp;lt;/song:subid&amp;gt;");
				tracksb.AppendLine("&amp;lt;song:description&amp;gt;unknown&amp;lt;/song:description&amp;gt;");
				tracksb.AppendLine("&amp;lt;song:skiplimit&amp;gt;6&amp;lt;/song:skiplimit&amp;gt;");
				tracksb.AppendLine("&amp;lt;song:id&amp;gt;"+ item.ID +"&amp;lt;/song:id&amp;gt;");
				tracksb.AppendLine("&amp;lt;song:like&amp;gt;0&amp;lt;/song:like&amp;gt;");
				tracksb.AppendLine("&amp;lt;song:singerid&amp;gt;0&amp;lt;/song:singerid&amp;gt;");
				tracksb.AppendLine("&amp;lt;song:albumid&amp;gt;"+ item.AlbumId +"&amp;lt;/song:albumid&amp;gt;");
				tracksb.AppendLine("&amp;lt;res protocolInfo=&amp;quot;http-get:*:audio/mpeg:DLNA.ORG_PN=MP3;DLNA.ORG_OP=01;&amp;quot; duration=&amp;quot;0:0:0.0&amp;quot;&amp;gt;"+ EscapeXml(EscapeXml(EscapeXml(item.URL)))  +"&amp;lt;/res&amp;gt;");
				tracksb.AppendLine("&amp;lt;dc:title&amp;gt;"+ EscapeXml(EscapeXml(EscapeXml(item.Title)))  +"&amp;lt;/dc:title&amp;gt;");
				tracksb.AppendLine("&amp;lt;dc:creator&amp;gt;DJ Sanny J&amp;lt;/dc:creator&amp;gt;");
				tracksb.AppendLine("&amp;lt;upnp:artist&amp;gt;"+ EscapeXml(EscapeXml(EscapeXml(item.Artist)))  +"&amp;lt;/upnp:artist&amp;gt;");
				tracksb.AppendLine("&amp;lt;upnp:album&amp;gt;"+ EscapeXml(EscapeXml(EscapeXml(item.Album)))  +"&amp;lt;/upnp:album&amp;gt;");
				tracksb.AppendLine("&amp;lt;upnp:albumArtURI&amp;gt;unknown&amp;lt;/upnp:albumArtURI&amp;gt;");
				tracksb.AppendLine("&amp;lt;/item&amp;gt;");
				tracksb.AppendLine("&amp;lt;/DIDL-Lite&amp;gt;");
				tracksb.AppendLine("&lt;/Metadata&gt;");

				tracksb.AppendLine("&lt;Id&gt;" + item.ID + "&lt;/Id&gt;");
				tracksb.AppendLine("&lt;Source&gt;STATION-NETWORK&lt;/Source&gt;");
				tracksb.AppendLine("&lt;Key&gt;"+ EscapeXml(EscapeXml(item.URL)) +"&lt;/Key&gt;");
				tracksb.AppendLine("&lt;/Track"+j+"&gt;");
			}

			tracksb.AppendLine("&lt;/Tracks&gt;");
			tracksb.AppendLine("&lt;/PlayList&gt;");
			tracksb.AppendLine("</QueueContext>");
			tracksb.AppendLine("</u:CreateQueue>");
			tracksb.AppendLine("</s:Body>");
			tracksb.AppendLine("</s:Envelope>");

			// The queue is created before the play request that names it. A failed post is
			// ignored, and the play request is sent regardless.
			sendMusicLists(A31MusicModel.Current.IPAddress, A31MusicModel.Current.Port, "CreateQueue", tracksb.ToString());

			StringBuilder playSb = new StringBuilder();

			playSb.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			playSb.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
			playSb.AppendLine("<s:Body>");
			playSb.AppendLine("<u:PlayQueueWithIndex xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
			// This element sits directly in the SOAP body, so the name is escaped only once.
			playSb.AppendLine("<QueueName>DLNA" + EscapeXml(listname) + "</QueueName>");
			playSb.AppendLine("<Index>" + index.ToString() + "</Index>");
			playSb.AppendLine("</u:PlayQueueWithIndex>");
			playSb.AppendLine("</s:Body>");
			playSb.AppendLine("</s:Envelope>");

			play(A31MusicModel.Current.IPAddress, A31MusicModel.Current.Port, playSb.ToString());
		}
		/// <summary>
		/// POSTs a SOAP body to the speaker's PlayQueue control URL, with the action name in the
		/// SOAPACTION header. The response is decoded and discarded, and any exception is
		/// swallowed, so callers get no sign of success or failure.
		/// </summary>
		private void sendMusicLists(string ip, int port, string soapAction, string listInfo)
		{
			MyWebClient wc = new MyWebClient();

			wc.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#" + soapAction + "\"");
			wc.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");

			try
			{
				Byte[] pageData = wc.UploadData(new Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"), "POST",
					Encoding.UTF8.GetBytes(listInfo));

				Encoding.UTF8.GetString(pageData, 0, pageData.Length);
			}

			catch
			{
			}
		}

		/// <summary>
		/// Same request as sendMusicLists, with the action fixed to PlayQueueWithIndex.
		/// </summary>
		private void play(string ip, int port, string info)
		{
			MyWebClient wc = new MyWebClient();

			wc.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#" + "PlayQueueWithIndex" + "\"");
			wc.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");

			try
			{
				Byte[] pageData = wc.UploadData(new Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(info));

				Encoding.UTF8.GetString(pageData, 0, pageData.Length);
			}

			catch
			{
			}
		}

		/// <summary>
		/// Returns null for null input. When that result is concatenated it adds nothing, so the
		/// element is left empty.
		/// </summary>
		private static string EscapeXml(string value)
		{
			if (value == null)
			{
				return null;
			}
			// "&" is replaced first so the "&" in entities added by the later replacements is not
			// escaped again in the same pass. Example: "a<b" becomes "a&lt;b" after one call and
			// "a&amp;lt;b" after two.
			return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
		}

	}
}
