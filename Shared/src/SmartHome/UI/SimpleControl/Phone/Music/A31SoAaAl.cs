/*
 * Fills this frame with a header, a back arrow and a scrolling list drawn from the shared
 * MusicInfo.MusicInfoList, from which the user starts a song or opens an artist or album. Picking
 * a song replaces this page and three views beneath it with an A31PlayMusicPage. A background task
 * then calls pushList, which sends the device a CreateQueue SOAP request followed by a
 * PlayQueueWithIndex request naming that queue and the chosen position. Artist and album rows
 * instead open an A31MusicSoAaAl with the matching songs. escapeXml supplies the nested escaping,
 * and sendMusicLists and play do the HTTP posts.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Shared;
using Shared.Net;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone.Music;
using SmartHome.UI.SimpleControl;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
	/// <summary>
	/// Browses the local library. A listType of 1 lists songs, 2 lists artists and 3 lists albums, and
	/// any other value shows only the header and an empty list.
	/// </summary>
	internal class A31SoAaAl : FrameLayout
	{
		/// <summary>
		/// Header title; Show overwrites its text with the label of the chosen list type.
		/// </summary>
		private Button listName;

		public void Show(A31MusicModel a31, int listType, string Listname)
		{
			AddChidren(new Button
			{
				Height = Application.GetRealHeight(30),
				BackgroundColor = SkinStyle.Current.MainColor
			});
			FrameLayout frameLayout = new FrameLayout();
			frameLayout.Height = Application.GetRealHeight(100);
			frameLayout.Y = Application.GetRealHeight(30);
			frameLayout.BackgroundColor = SkinStyle.Current.MainColor;
			AddChidren(frameLayout);
			listName = new Button();
			listName.TextID = Shared.SimpleControl.R.MyInternationalizationString.LocalMusic;
			listName.TextSize = 18f;
			frameLayout.AddChidren(listName);
			Button backButton = new Button
			{
				Width = Application.GetRealWidth(82),
				Height = Application.GetRealHeight(89),
				X = Application.GetRealWidth(10),
				Gravity = Gravity.CenterLeft,
				UnSelectedImagePath = "MusicIcon/HomepageBack.png"
			};
			frameLayout.AddChidren(backButton);
			// Bound to mouse-down rather than mouse-up, so the page closes as soon as the arrow is
			// pressed.
			backButton.MouseDownEventHandler += delegate
			{
				RemoveFromParent();
			};
			VerticalScrolViewLayout scroll = new VerticalScrolViewLayout();
			scroll.Y = frameLayout.Bottom;
			scroll.Height = Application.GetRealHeight(Application.DesignHeight - 130);
			scroll.BackgroundColor = 4281282351u;
			AddChidren(scroll);
			if (listType == 1)
			{
				listName.Text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.LocalMusic);
				// position is incremented before it is stored, so Tags are 1-based: the third song
				// gets Tag 3, which later becomes the Index sent in PlayQueueWithIndex.
				int position = 0;
				foreach (MusicInfo item in MusicInfo.MusicInfoList)
				{
					position++;
					RowLayout rowsong = new RowLayout
					{
						Height = Application.GetRealHeight(100)
					};
					scroll.AddChidren(rowsong);
					Button playIcon = new Button
					{
						Width = Application.GetRealWidth(80),
						Height = Application.GetRealHeight(70),
						X = Application.GetRealWidth(10),
						Gravity = Gravity.CenterLeft,
						UnSelectedImagePath = "MusicIcon/PlayMusic.png"
					};
					rowsong.AddChidren(playIcon);
					Button btnplayMusic = new Button();
					btnplayMusic.Height = Application.GetRealHeight(100);
					btnplayMusic.TextAlignment = TextAlignment.CenterLeft;
					btnplayMusic.X = Application.GetRealWidth(120);
					btnplayMusic.Gravity = Gravity.CenterLeft;
					btnplayMusic.Text = item.Title;
					btnplayMusic.Tag = position;
					rowsong.AddChidren(btnplayMusic);
					// Highlights the row, then waits 100 ms on a worker thread so the highlight
					// can be drawn before the page is torn down on the main thread.
					btnplayMusic.MouseUpEventHandler += delegate
					{
						rowsong.BackgroundColor = 4294860288u;
						global::System.Threading.Tasks.Task.Run(delegate
						{
							Thread.Sleep(100);
							Application.RunOnMainThread(delegate
							{
								// The page may have been closed during the delay; in that case
								// nothing further happens.
								if (base.Parent == null)
								{
									return;
								}
								// Each RemoveAt shrinks ChildrenCount, so all three calls hit
								// index N-4 of the original N children. For N = 6, index 2 is
								// removed three times, taking the views first at 2, 3 and 4. The
								// parent needs at least four children or the index goes negative.
								base.Parent.RemoveAt(base.Parent.ChildrenCount - 4);
								base.Parent.RemoveAt(base.Parent.ChildrenCount - 3);
								base.Parent.RemoveAt(base.Parent.ChildrenCount - 2);
								RemoveFromParent();
								A31PlayMusicPage a31PlayMusicPage = new A31PlayMusicPage();
								MainPage.MainFrameLayout.AddChidren(a31PlayMusicPage);
								a31PlayMusicPage.Show(MusicInfo.MusicInfoList);
								// Tag and queue name are captured before the worker task starts,
								// so pushList gets the tapped row's position and the localized
								// list name. pushList's blocking HTTP calls stay off the UI
								// thread.
								object playIndex = btnplayMusic.Tag;
								string queueName = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.LocalMusic);
								global::System.Threading.Tasks.Task.Run(delegate
								{
									pushList(a31, playIndex, queueName);
								});
							});
						});
					};
				}
			}
			if (listType == 2)
			{
				listName.Text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Musicartist);
				// Distinct artists in first-seen library order; a null artist forms one entry like
				// any other value.
				List<string> artists = new List<string>();
				foreach (MusicInfo music in MusicInfo.MusicInfoList)
				{
					if (!artists.Contains(music.Artist))
					{
						artists.Add(music.Artist);
					}
				}
				foreach (string currenAritst in artists)
				{
					RowLayout rowlist = new RowLayout
					{
						Height = Application.GetRealHeight(100)
					};
					scroll.AddChidren(rowlist);
					Button artistButton = new Button
					{
						Height = Application.GetRealHeight(100),
						X = Application.GetRealWidth(20),
						TextAlignment = TextAlignment.CenterLeft,
						Text = currenAritst
					};
					rowlist.AddChidren(artistButton);
					// Each artist's songs are collected while the row is built, not on tap. The
					// list opened later therefore reflects MusicInfoList as it was when this page
					// was shown.
					List<MusicInfo> currentMusicinfo = new List<MusicInfo>();
					int i;
					for (i = 0; i < MusicInfo.MusicInfoList.Count; i++)
					{
						if (MusicInfo.MusicInfoList[i].Artist == artistButton.Text.ToString())
						{
							currentMusicinfo.Add(MusicInfo.MusicInfoList[i]);
						}
					}
					artistButton.MouseUpEventHandler += delegate
					{
						A31MusicSoAaAl a31MusicSoAaAl = new A31MusicSoAaAl();
						MainPage.MainFrameLayout.AddChidren(a31MusicSoAaAl);
						a31MusicSoAaAl.Show(a31, currenAritst, currentMusicinfo);
					};
				}
			}
			// Types 1 and 2 stop here; only type 3 goes on to build album rows.
			if (listType != 3)
			{
				return;
			}
			listName.Text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Musicalbum);
			// Albums are grouped the same way as artists: distinct values in first-seen order,
			// each row holding a precomputed list of its songs.
			List<string> albums = new List<string>();
			foreach (MusicInfo music in MusicInfo.MusicInfoList)
			{
				if (!albums.Contains(music.Album))
				{
					albums.Add(music.Album);
				}
			}
			foreach (string currenAlbum in albums)
			{
				RowLayout albumRow = new RowLayout
				{
					Height = Application.GetRealHeight(100)
				};
				scroll.AddChidren(albumRow);
				Button albumButton = new Button
				{
					Height = Application.GetRealHeight(100),
					Text = currenAlbum,
					X = Application.GetRealWidth(20),
					TextAlignment = TextAlignment.CenterLeft
				};
				albumRow.AddChidren(albumButton);
				List<MusicInfo> albumMusicinfo = new List<MusicInfo>();
				int j;
				for (j = 0; j < MusicInfo.MusicInfoList.Count; j++)
				{
					if (MusicInfo.MusicInfoList[j].Album == albumButton.Text.ToString())
					{
						albumMusicinfo.Add(MusicInfo.MusicInfoList[j]);
					}
				}
				albumButton.MouseUpEventHandler += delegate
				{
					A31MusicSoAaAl a31MusicSoAaAl = new A31MusicSoAaAl();
					MainPage.MainFrameLayout.AddChidren(a31MusicSoAaAl);
					a31MusicSoAaAl.Show(a31, currenAlbum, albumMusicinfo);
				};
			}
		}

		/// <summary>
		/// Sends two requests in order on the calling thread. The first is CreateQueue, whose play
		/// list is built from a31.CurrentPlayMusicInfoList; the second is PlayQueueWithIndex,
		/// naming listName and starting at tag. Both senders swallow errors, so the play request is
		/// sent even when queue creation failed.
		/// </summary>
		public void pushList(A31MusicModel a31, object tag, string listName)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			stringBuilder.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
			stringBuilder.AppendLine("<s:Body>");
			stringBuilder.AppendLine("<u:CreateQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
			// QueueContext carries a whole XML document as text, so its markup is escaped once.
			// Each track's Metadata holds a DIDL-Lite document one level deeper, escaped twice
			// (&amp;lt;).
			stringBuilder.AppendLine("<QueueContext>&lt;?xml version=\"1.0\"?&gt;");
			stringBuilder.AppendLine("&lt;PlayList&gt;");
			// The list name, title, artist and album are escaped once per level they are nested in.
			stringBuilder.AppendLine("&lt;ListName&gt;" + escapeXml(listName, 2) + "&lt;/ListName&gt;");
			stringBuilder.AppendLine("&lt;ListInfo&gt;");
			stringBuilder.AppendLine("&lt;MarkSearch&gt;0&lt;/MarkSearch&gt;");
			// TrackNumber equals the number of Track elements appended below, which are numbered
			// Track1 to TrackN in list order.
			stringBuilder.AppendLine("&lt;TrackNumber&gt;" + a31.CurrentPlayMusicInfoList.Count + "&lt;/TrackNumber&gt;");
			stringBuilder.AppendLine("&lt;Quality&gt;0&lt;/Quality&gt;");
			stringBuilder.AppendLine("&lt;UpdateTime&gt;5367&lt;/UpdateTime&gt;");
			stringBuilder.AppendLine("&lt;LastPlayIndex&gt;2&lt;/LastPlayIndex&gt;");
			stringBuilder.AppendLine("&lt;SwitchPageMode&gt;0&lt;/SwitchPageMode&gt;");
			stringBuilder.AppendLine("&lt;CurrentPage&gt;0&lt;/CurrentPage&gt;");
			stringBuilder.AppendLine("&lt;TotalPages&gt;0&lt;/TotalPages&gt;");
			stringBuilder.AppendLine("&lt;/ListInfo&gt;");
			stringBuilder.AppendLine("&lt;Tracks&gt;");
			int trackNumber = 0;
			foreach (MusicInfo item in a31.CurrentPlayMusicInfoList)
			{
				trackNumber++;
				stringBuilder.AppendLine("&lt;Track" + trackNumber + "&gt;");
				stringBuilder.AppendLine("&lt;URL&gt;" + item.URL + "&lt;/URL&gt;");
				stringBuilder.AppendLine("&lt;Metadata&gt;&amp;lt;?xml version=&amp;quot;1.0&amp;quot; encoding=&amp;quot;UTF-8&amp;quot;?&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;DIDL-Lite xmlns:dc=&amp;quot;http://purl.org/dc/elements/1.1/&amp;quot; xmlns:upnp=&amp;quot;urn:schemas-upnp-org:metadata-1-0/upnp/&amp;quot; xmlns:song=&amp;quot;www.wiimu.com/song/&amp;quot; xmlns=&amp;quot;urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/&amp;quot;&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;upnp:class&amp;gt;object.item.audioItem.musicTrack&amp;lt;/upnp:class&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;item id=&amp;quot;0&amp;quot;&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;song:subid&amp;gt;&amp;lt;/song:subid&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;song:description&amp;gt;unknown&amp;lt;/song:description&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;song:skiplimit&amp;gt;6&amp;lt;/song:skiplimit&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;song:id&amp;gt;" + item.ID + "&amp;lt;/song:id&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;song:like&amp;gt;0&amp;lt;/song:like&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;song:singerid&amp;gt;0&amp;lt;/song:singerid&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;song:albumid&amp;gt;" + item.AlbumId + "&amp;lt;/song:albumid&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;res protocolInfo=&amp;quot;http-get:*:audio/mpeg:DLNA.ORG_PN=MP3;DLNA.ORG_OP=01;&amp;quot; duration=&amp;quot;" + item.Duration + "&amp;quot;&amp;gt;" + item.URL + "&amp;lt;/res&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;dc:title&amp;gt;" + escapeXml(item.Title, 3) + "&amp;lt;/dc:title&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;dc:creator&amp;gt;DJ Sanny J&amp;lt;/dc:creator&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;upnp:artist&amp;gt;" + escapeXml(item.Artist, 3) + "&amp;lt;/upnp:artist&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;upnp:album&amp;gt;" + escapeXml(item.Album, 3) + "&amp;lt;/upnp:album&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;upnp:albumArtURI&amp;gt;unknown&amp;lt;/upnp:albumArtURI&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;/item&amp;gt;");
				stringBuilder.AppendLine("&amp;lt;/DIDL-Lite&amp;gt;");
				stringBuilder.AppendLine("&lt;/Metadata&gt;");
				stringBuilder.AppendLine("&lt;Id&gt;" + item.ID + "&lt;/Id&gt;");
				stringBuilder.AppendLine("&lt;Source&gt;iPhone5s_ttpod_search&lt;/Source&gt;");
				stringBuilder.AppendLine("&lt;Key&gt;" + item.URL + "&lt;/Key&gt;");
				stringBuilder.AppendLine("&lt;/Track" + trackNumber + "&gt;");
			}
			stringBuilder.AppendLine("&lt;/Tracks&gt;");
			stringBuilder.AppendLine("&lt;/PlayList&gt;");
			stringBuilder.AppendLine("</QueueContext>");
			stringBuilder.AppendLine("</u:CreateQueue>");
			stringBuilder.AppendLine("</s:Body>");
			stringBuilder.AppendLine("</s:Envelope>");
			// CreateQueue is posted and completes or fails before the play request is built.
			sendMusicLists(a31.IPAddress, a31.Port, "CreateQueue", stringBuilder.ToString());
			StringBuilder stringBuilder2 = new StringBuilder();
			stringBuilder2.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			stringBuilder2.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
			stringBuilder2.AppendLine("<s:Body>");
			stringBuilder2.AppendLine("<u:PlayQueueWithIndex xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
			// Here the name is element text directly in the SOAP body, so one escape pass is
			// applied, against two for ListName inside QueueContext.
			stringBuilder2.AppendLine("<QueueName>" + escapeXml(listName, 1) + "</QueueName>");
			// tag is the row's 1-based position boxed as object; its string form becomes the index
			// text.
			stringBuilder2.AppendLine("<Index>" + tag + "</Index>");
			stringBuilder2.AppendLine("</u:PlayQueueWithIndex>");
			stringBuilder2.AppendLine("</s:Body>");
			stringBuilder2.AppendLine("</s:Envelope>");
			play(a31.IPAddress, a31.Port, stringBuilder2.ToString());
		}

		/// <summary>
		/// Applies XML escaping `times` times. "&amp;" is replaced first in each pass, so the
		/// entities created for "&lt;" and "&gt;" in that pass are not escaped again. With times =
		/// 2, "A&amp;B" becomes "A&amp;amp;B", then "A&amp;amp;amp;B". Null becomes an empty
		/// string, and quotes are left unchanged.
		/// </summary>
		private static string escapeXml(string value, int times)
		{
			string text = value ?? string.Empty;
			for (int i = 0; i < times; i++)
			{
				text = text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
			}
			return text;
		}

		/// <summary>
		/// Posts the body as UTF-8 to the device's PlayQueue control URL, with SOAPACTION formed
		/// from the service URN, "#" and soapAction. The reply is decoded and discarded, and any
		/// exception is ignored, so callers never learn of a failure.
		/// </summary>
		private void sendMusicLists(string ip, int port, string soapAction, string listInfo)
		{
			MyWebClient myWebClient = new MyWebClient();
			myWebClient.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#" + soapAction + "\"");
			myWebClient.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
			try
			{
				byte[] bytes = myWebClient.UploadData(new global::System.Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(listInfo));
				Encoding.UTF8.GetString(bytes, 0, bytes.Length);
			}
			catch
			{
			}
		}

		/// <summary>
		/// The same post as sendMusicLists with the action fixed to PlayQueueWithIndex.
		/// </summary>
		private void play(string ip, int port, string info)
		{
			MyWebClient myWebClient = new MyWebClient();
			myWebClient.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#PlayQueueWithIndex\"");
			myWebClient.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
			try
			{
				byte[] bytes = myWebClient.UploadData(new global::System.Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(info));
				Encoding.UTF8.GetString(bytes, 0, bytes.Length);
			}
			catch
			{
			}
		}
	}
}
