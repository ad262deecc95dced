/*
 * Shows a networked music player's play queue as a scrollable list and controls that player
 * through SOAP requests posted to its PlayQueue control endpoint. InitFace builds the fixed frame.
 * Musiclist then fills the rows from A31MusicModel.Current.CurrentPlayMusicInfoList and starts
 * worker threads that recolor the playing title, fetch missing cover images and, for one play
 * source, poll the device queue. Tapping a row closes the view and sends a play-by-index request
 * on a background task, and pushList uploads the whole list as a new queue before playing one
 * track. The model list is shared by the UI thread, these workers and the delete buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.Net;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone.Music
{
    /// <summary>
    /// Full-screen overlay that is opened by adding it to a parent and closed by removing it.
    /// Removal also stops the worker threads it started.
    /// </summary>
    class A31PlayList : FrameLayout
    {
        /// <summary>
        /// Holds one RowLayout per track; addView rebuilds it from the model list.
        /// </summary>
        VerticalScrolViewLayout verticalScrolViewLayout;
        /// <summary>
        /// Title label in the header, filled with the localized play-list caption.
        /// </summary>
        Button btnListName;
        /// <summary>
        /// Queue name stored by Musiclist and sent by the row tap handler as QueueName in the play
        /// request.
        /// </summary>
        string listName;
        /// <summary>
        /// Collects cover buttons that still show the placeholder icon; addView fills it and
        /// readImage consumes it. The 100 is only the initial capacity, not a limit.
        /// </summary>
        List<Button> buttonList = new List<Button>(100);
        /// <summary>
        /// All three threads are created in Musiclist's helpers and aborted in RemoveFromParent.
        /// </summary>
        Thread updateSelectedMusicThread;
        Thread readImageThread;
        Thread readPlayListThread;

        /// <summary>
        /// Must run before Musiclist, because addView and updateSelectedMusic use
        /// verticalScrolViewLayout, which is null until this method creates it.
        /// </summary>
        public void InitFace()
        {
            // Top strip 36 design units high; the header below starts at that same offset.
            AddChidren(new Button ()
            {
                Height = Application.GetRealHeight ( 36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            });

            // Header bar of 100 design units; its Bottom becomes the Y of the scroll list.
            var _ = new FrameLayout()
            {
                Height = Application.GetRealHeight ( 100),
                Y = Application.GetRealHeight ( 36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            };
            AddChidren(_);

            btnListName = new Button()
            {
                TextID = MyInternationalizationString.Musicplaylist,
                TextColor = SkinStyle.Current.MusicTextColor

            };
            _.AddChidren(btnListName);
            // The back button is placed one unit left of the header edge and centered vertically.
            Button Back =new Button()
            {
                Width = Application.GetRealWidth(72),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(-1),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/PlayBack.png"
            };
            // Going back only removes the view, which through the override also aborts the
            // workers.
            Back.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };
            _.AddChidren(Back);

            // Fills what is left of the design height: DesignHeight minus the 36-unit strip and
            // the 100-unit header, scaled by GetRealHeight.
            verticalScrolViewLayout = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 36 - 100),
                Y = _.Bottom,
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout,
            };
            AddChidren(verticalScrolViewLayout);
            btnListName.Text =Language.StringByID (MyInternationalizationString.Musicplaylist);

        }

        /// <summary>
        /// Detaches first and then stops the workers. The updateSelectedMusic loop also ends on its
        /// own once Parent is null. On runtimes where Thread.Abort throws
        /// PlatformNotSupportedException, the exception is ignored and that thread keeps running.
        /// </summary>
        public override void RemoveFromParent()
        {
            base.RemoveFromParent();
            if (readPlayListThread != null && readPlayListThread.IsAlive)
            {
                try { readPlayListThread.Abort(); } catch (System.PlatformNotSupportedException) { }
            }

            if (readImageThread != null && readImageThread.IsAlive)
            {
                try { readImageThread.Abort(); } catch (System.PlatformNotSupportedException) { }
            }
            if (updateSelectedMusicThread != null && updateSelectedMusicThread.IsAlive)
            {
                try { updateSelectedMusicThread.Abort(); } catch (System.PlatformNotSupportedException) { }
            }
        }

        /// <summary>
        /// Rebuilds every row from the model list on the UI thread. It runs from Musiclist and
        /// again from readPlayList whenever the device queue grows. It also normalizes each
        /// MusicInfo's Album and Artist in place.
        /// </summary>
        void addView()
        {
            // Clearing both the rows and buttonList keeps the rows and the pending-image list in
            // step after a rebuild.
            verticalScrolViewLayout.RemoveAll();

            buttonList.Clear();

            for (int i = 0; i < A31MusicModel.Current.CurrentPlayMusicInfoList.Count; i++)
            {
                var currentMusicInfo = A31MusicModel.Current.CurrentPlayMusicInfoList[i];
                RowLayout rowsong = new RowLayout()
                {
                    Height = Application.GetRealHeight(100),
                    LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                };
                verticalScrolViewLayout.AddChidren(rowsong);

                // The cover image is the row's first child, so the title button is child 1, which
                // updateSelectedMusic relies on.
                var image = new Button();
                image.Width = Application.GetRealWidth(61);
                image.Height = Application.GetRealHeight(61);
                image.X = Application.GetRealWidth(20);
                image.Gravity = Gravity.CenterVertical;
                image.Radius = (uint)Application.GetRealHeight(4);
                image.UnSelectedImagePath = "MusicIcon/musicplay1.png";
                rowsong.AddChidren(image);

                var imageLocalPath1 = "MusicImage/AlbumArtistImage_";
                // A null Album becomes empty. For Artist only the part before the first slash is
                // kept, so "A/B" becomes "A". The artist label and the cover lookup then use these
                // stored values.
                currentMusicInfo.Album = currentMusicInfo.Album == null ? "" : currentMusicInfo.Album;
                currentMusicInfo.Artist = currentMusicInfo.Artist == null ? "" : currentMusicInfo.Artist.Split('/')[0];

                // Cover images are cached as files named by the prefix plus album or artist. The
                // album file is preferred, and the artist file is used only when the album file is
                // missing.
                var path1 = imageLocalPath1 + currentMusicInfo.Album;
                var path2 = imageLocalPath1 + currentMusicInfo.Artist;
                if (FileUtils.Exists(path1))
                {
                    image.UnSelectedImagePath = path1;
                }
                else if (FileUtils.Exists(path2))
                {
                    image.UnSelectedImagePath = path2;
                }
                else
                {
                    image.UnSelectedImagePath = "MusicIcon/musicplay1.png";
                    // The tags carry the search terms for readImage. A button with both tags empty
                    // is skipped there.
                    image.AddTag("Album", currentMusicInfo.Album);
                    image.AddTag("Artist", currentMusicInfo.Artist);
                    //从百度搜索图片
                    buttonList.Add(image);
                }



                var song = new Button();
                song.Width = Application.GetRealWidth(400);
                song.Text = currentMusicInfo.Title;
                song.Height = Application.GetRealHeight(50);
                song.TextAlignment = TextAlignment.CenterVertical;
                song.X = Application.GetRealWidth(100);
                // The tap handler later reads the MusicInfo back from Tag to find the track's
                // position in the list.
                song.Tag = currentMusicInfo;

                // Matching is by title, so two tracks with the same title are both highlighted.
                // updateSelectedMusic applies the same rule every second.
                song.TextColor = A31MusicModel.Current.A31PlayStatus.Title == currentMusicInfo.Title ? 0xFFFE5E00 : SkinStyle.Current.MusicTextColor;
                rowsong.AddChidren(song);

                var artist = new Button();
                artist.Width = Application.GetRealWidth(400);
                artist.Height = Application.GetRealHeight(50);
                artist.Text = currentMusicInfo.Artist + "-" + currentMusicInfo.Album;
                artist.TextAlignment = TextAlignment.Left;
                artist.X = Application.GetRealWidth(100);
                artist.Y = song.Bottom;
                artist.Tag = currentMusicInfo;
                artist.TextColor = SkinStyle.Current.MusicArtistTextColor;
                rowsong.AddChidren(artist);

                // One handler is shared by the title, the artist label and the cover, so tapping
                // anywhere on the row content plays that track.
                EventHandler<MouseEventArgs> mouseup = (sender, e) =>
                {
                    rowsong.BackgroundColor = 0xFFFE5E00;
                    // The 50 ms pause on a pool thread lets the row color change show before the
                    // view is removed on the main thread.
                    Task.Run(() =>
                    {
                        Thread.Sleep(50);

                        Application.RunOnMainThread(() =>
                        {
                            // Removing first aborts the workers before the play request starts.
                            // Setting Title right away makes the new track look current before the
                            // device reports it.
                            RemoveFromParent();
                            A31MusicModel.Current.A31PlayStatus.Title = song.Text;
                            Task.Run(() =>
                            {
                                // The blocking HTTP call runs on a pool task so the UI thread is
                                // not held while the device answers.
                                listplay(listName, (song.Tag as MusicInfo));
                            });
                        });

                    });
                };

                song.MouseUpEventHandler += mouseup;
                artist.MouseUpEventHandler += mouseup;
                image.MouseUpEventHandler += mouseup;

                var del = new Button();
                del.TextID = MyInternationalizationString.Musicdel;
                del.BackgroundColor = 0xFFFF0000;
                // Deletion is matched by ID rather than by index, because earlier deletes shift
                // the indices captured when the rows were built.
                del.Tag = A31MusicModel.Current.CurrentPlayMusicInfoList[i].ID;
                del.MouseUpEventHandler += (sender, e) =>
                {
                    // Only the first entry with a matching ID is removed from the model list, then
                    // the row is dropped. No request is sent to the device here.
                    for (int _j = 0; _j < A31MusicModel.Current.CurrentPlayMusicInfoList.Count; _j++)
                    {
                        if (A31MusicModel.Current.CurrentPlayMusicInfoList[_j].ID == del.Tag.ToString())
                        {
                            A31MusicModel.Current.CurrentPlayMusicInfoList.RemoveAt(_j);
                            break;
                        }
                    }
                    rowsong.RemoveFromParent();
                };
                rowsong.AddRightView(del);
            }

        }

        /// <summary>
        /// Entry point after InitFace. The order matters: listName must be set before any tap
        /// handler runs, and addView must fill buttonList before readImage starts reading it.
        /// </summary>
        public void Musiclist(string listName)
        {
            this.listName = listName;
            addView();
            updateSelectedMusic();
            readImage();
            readPlayList();
        }


        /// <summary>
        /// Reads the device's current queue and turns it into MusicInfo objects. Any exception ends
        /// parsing and returns the tracks collected so far, which may be none.
        /// </summary>
        List<MusicInfo> playList()
        {
            List<MusicInfo> listinfos = new List<MusicInfo>();
            try
            {
                var _resultplaylist = Shared.SecurityElementParser.FromString(CurrentPlayList());
                // The response nests the queue text in its innermost element. This walks the
                // first-child chain down to the leaf whose Text holds the queue as escaped XML.
                while (_resultplaylist.Children != null)
                {
                    _resultplaylist = (_resultplaylist.Children[0] as SecurityElement);
                }
                // That text is parsed a second time to reach the PlayList document and its Tracks
                // children.
                var _Trlist = Shared.SecurityElementParser.FromString(_resultplaylist.Text);
                var _TrlistSongs = _Trlist.SearchForChildByTag("Tracks").Children;
                foreach (SecurityElement item in _TrlistSongs)
                {
                    MusicInfo info = new MusicInfo();
                    // Each ampersand in the URL is stored as "&amp;amp;". pushList later writes
                    // the URL into the request unchanged, so the stored form is what goes on the
                    // wire.
                    info.URL = item.SearchForTextOfTag("URL").Replace("&", "&amp;amp;");
                    var xml = item.SearchForTextOfTag("Metadata");
                    info.SourceName = item.SearchForTextOfTag("Source");
                    // Tracks without Metadata are dropped, so the returned count can be smaller
                    // than the device's queue.
                    if (!string.IsNullOrEmpty(xml))
                    {
                        // Metadata comes either as JSON, read through the A31QQSong fields album,
                        // title and creator, or as DIDL-Lite XML, which also supplies Duration and
                        // AlbumId.
                        if (A31MusicModel.IsJson(xml))
                        {
                            var an = JsonConvert.DeserializeObject<A31QQSong>(xml);
                            info.Album = an.album;
                            info.Title = an.title;
                            info.Artist = an.creator;
                        }
                        else
                        {
                            // The XML declaration is removed before parsing the DIDL fragment, and
                            // the search for the item element starts from its root.
                            xml = xml.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "").Replace("&", "&amp;amp;"); ;
                            var Meatadata = Shared.SecurityElementParser.FromString(xml).SearchForChildByTag("item");
                            info.Title = Meatadata.SearchForTextOfTag("dc:title");
                            info.Artist = Meatadata.SearchForTextOfTag("upnp:artist");
                            info.Album = Meatadata.SearchForTextOfTag("upnp:album");
                            info.Duration = Meatadata.SearchForTextOfTag("res");
                            info.AlbumId = Meatadata.SearchForTextOfTag("song:albumid");
                        }
                        listinfos.Add(info);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return listinfos;
        }

        /// <summary>
        /// Polls once a second while the view has a parent and marshals the recoloring to the main
        /// thread, where the rows live.
        /// </summary>
        private void updateSelectedMusic()
        {
            updateSelectedMusicThread = new Thread(() =>
            {
                while (Parent != null)
                {
                    Thread.Sleep(1000);
                    Application.RunOnMainThread(() =>
                    {
                        try
                        {
                            for (int i = 0; i < verticalScrolViewLayout.ChildrenCount; i++)
                            {
                                var rowlayout = verticalScrolViewLayout.GetChildren(i) as RowLayout;
                                // Child 1 is the title button, because addView adds the cover
                                // first. The catch also covers rows that are rebuilt or removed
                                // mid-loop.
                                var button = rowlayout.GetChildren(1) as Button;//获取内容                        
                                if (A31MusicModel.Current.A31PlayStatus.Title == button.Text)
                                {
                                    button.TextColor = 0xFFFE5E00;
                                }
                                else
                                {
                                    button.TextColor = SkinStyle.Current.MusicTextColor;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    });
                }
            });
            updateSelectedMusicThread.Start();
        }

        /// <summary>
        /// Runs once per Musiclist call over the placeholder buttons collected by addView. It
        /// fetches covers one by one off the UI thread and applies each result on the main thread.
        /// </summary>
        private void readImage()
        {
            readImageThread = new Thread(() =>
            {
                for (int i = 0; i < buttonList.Count; i++)
                {
                    var button = buttonList[i];
                    var Album = button.GetTagByKey("Album");
                    var Artist = button.GetTagByKey("Artist");
                    // With neither album nor artist there is nothing to search for, so no download
                    // is tried.
                    if (Album.ToString() == "" && Artist.ToString() == "")
                    {
                        continue;
                    }
                    //匹配是否有图片，如果匹配不成功则返回空
                    var imageresult = FileUtils.DownLoadImageFormBaidu(Album.ToString(), Artist.ToString());
                    // A null result leaves the placeholder icon in place.
                    if (imageresult != null)
                    {
                        Application.RunOnMainThread(() =>
                        {
                            button.UnSelectedImagePath = imageresult;
                        });
                    }
                }
            });
            readImageThread.Start();
        }

        /// <summary>
        /// Starts polling only when the play status source equals this one value. For any other
        /// source the list is shown as loaded and never refreshed.
        /// </summary>
        private void readPlayList()
        {
            if (A31MusicModel.Current.A31PlayStatus.playSource == "Tidal")
            {
                readPlayListThread = new Thread(() =>
                {
                    // The loop has no exit condition; it runs until RemoveFromParent aborts the
                    // thread.
                    while(true)
                    {
                        Thread.Sleep(1000);
                        var listinfos = playList();
                        // The model list is replaced only when the device reports more tracks. For
                        // example, a local list of 5 tracks is left alone if the device returns 5
                        // or fewer, but is swapped for a fetched list of 7.
                        if (listinfos.Count > A31MusicModel.Current.CurrentPlayMusicInfoList.Count)
                        {
                            A31MusicModel.Current.CurrentPlayMusicInfoList = listinfos;
                            Application.RunOnMainThread(() =>
                            {
                                // Row rebuilding touches views, so it runs on the main thread.
                                addView();
                            });
                        }
                    }
                    
                });
                readPlayListThread.Start();                
            }
        }

    
        /// <summary>
        /// Sends the whole model list to the device as a new queue named listName, then asks it to
        /// play musicInfo from that queue. The two requests are sent one after the other; their
        /// errors are ignored, so the play request goes out even if queue creation failed.
        /// </summary>
        public void pushList(MusicInfo musicInfo,string listName, string sourceName)
        {
            var listInfo = new StringBuilder();
            listInfo.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            listInfo.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            listInfo.AppendLine("<s:Body>");
            listInfo.AppendLine("<u:CreateQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            listInfo.AppendLine("<QueueContext>");
            listInfo.AppendLine("&lt;PlayList&gt;");
            // listName and sourceName are inserted as they are, without escaping, into the escaped
            // PlayList XML.
            listInfo.AppendLine("&lt;ListName&gt;" + listName + "&lt;/ListName&gt;");
            listInfo.AppendLine("&lt;ListInfo&gt;");
            listInfo.AppendLine("&lt;SourceName&gt;" + sourceName + "&lt;/SourceName&gt;");
            listInfo.AppendLine("&lt;MarkSearch&gt;0&lt;/MarkSearch&gt;");
            // TrackNumber is the model list's count, which is also the number of Track elements
            // written below.
            listInfo.AppendLine("&lt;TrackNumber&gt;" + A31MusicModel.Current.CurrentPlayMusicInfoList.Count.ToString() + "&lt;/TrackNumber&gt;");
            listInfo.AppendLine("&lt;Quality&gt;0&lt;/Quality&gt;");
            listInfo.AppendLine("&lt;UpdateTime&gt;5367&lt;/UpdateTime&gt;");
            listInfo.AppendLine("&lt;LastPlayIndex&gt;2&lt;/LastPlayIndex&gt;");
            listInfo.AppendLine("&lt;SwitchPageMode&gt;0&lt;/SwitchPageMode&gt;");
            listInfo.AppendLine("&lt;CurrentPage&gt;0&lt;/CurrentPage&gt;");
            listInfo.AppendLine("&lt;TotalPages&gt;0&lt;/TotalPages&gt;");
            listInfo.AppendLine("&lt;/ListInfo&gt;");
            listInfo.AppendLine("&lt;Tracks&gt;");

            // count is the 1-based position of musicInfo, found by reference. It stays 1 when
            // musicInfo is not in the list, and the last match wins if the same object appears
            // twice.
            var count = 1;
            var _count = 0;
            foreach (var music in A31MusicModel.Current.CurrentPlayMusicInfoList)
            {
                _count++;
                if (musicInfo == music)
                {
                    count = _count;
                }
                listInfo.AppendLine("&lt;Track" + _count.ToString() + "&gt;");
                // The URL sits two markup levels deep, inside PlayList inside the SOAP body, so it
                // is escaped twice. An ampersand becomes "&amp;" and then "&amp;amp;".
                listInfo.AppendLine("&lt;URL&gt;" + System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(music.URL)) + "&lt;/URL&gt;");
                // Metadata is a DIDL-Lite document nested one level deeper than the track fields,
                // so its markup is written pre-escaped twice.
                listInfo.AppendLine("&lt;Metadata&gt;&amp;lt;?xml version=&amp;quot;1.0&amp;quot; encoding=&amp;quot;UTF-8&amp;quot;?&amp;gt;");
                listInfo.AppendLine("&amp;lt;DIDL-Lite xmlns:dc=&amp;quot;http://purl.org/dc/elements/1.1/&amp;quot; xmlns:upnp=&amp;quot;urn:schemas-upnp-org:metadata-1-0/upnp/&amp;quot; xmlns:song=&amp;quot;www.wiimu.com/song/&amp;quot; xmlns=&amp;quot;urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/&amp;quot;&amp;gt;");
                listInfo.AppendLine("&amp;lt;upnp:class&amp;gt;object.item.audioItem.musicTrack&amp;lt;/upnp:class&amp;gt;");
                listInfo.AppendLine("&amp;lt;item id=&amp;quot;0&amp;quot;&amp;gt;");
                listInfo.AppendLine("&amp;lt;song:subid&amp;gt;&amp;lt;/song:subid&amp;gt;");
                listInfo.AppendLine("&amp;lt;song:description&amp;gt;unknown&amp;lt;/song:description&amp;gt;");
                listInfo.AppendLine("&amp;lt;song:skiplimit&amp;gt;6&amp;lt;/song:skiplimit&amp;gt;");
                listInfo.AppendLine("&amp;lt;song:id&amp;gt;" + music.ID + "&amp;lt;/song:id&amp;gt;");
                listInfo.AppendLine("&amp;lt;song:like&amp;gt;0&amp;lt;/song:like&amp;gt;");
                listInfo.AppendLine("&amp;lt;song:singerid&amp;gt;0&amp;lt;/song:singerid&amp;gt;");
                listInfo.AppendLine("&amp;lt;song:albumid&amp;gt;" + music.AlbumId + "&amp;lt;/song:albumid&amp;gt;");
                // Values inside the DIDL-Lite document are three levels deep and escaped three
                // times. For example, "&" in a title becomes "&amp;amp;amp;".
                listInfo.AppendLine("&amp;lt;res protocolInfo=&amp;quot;http-get:*:audio/mpeg:DLNA.ORG_PN=MP3;DLNA.ORG_OP=01;&amp;quot; duration=&amp;quot;" + music.Duration + "&amp;quot;&amp;gt;" + System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(music.URL))) + "&amp;lt;/res&amp;gt;");
                listInfo.AppendLine("&amp;lt;dc:title&amp;gt;" + System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(music.Title))) + "&amp;lt;/dc:title&amp;gt;");
                listInfo.AppendLine("&amp;lt;dc:creator&amp;gt;DJ Sanny J&amp;lt;/dc:creator&amp;gt;");
                listInfo.AppendLine("&amp;lt;upnp:artist&amp;gt;" + System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(music.Artist))) + "&amp;lt;/upnp:artist&amp;gt;");
                listInfo.AppendLine("&amp;lt;upnp:album&amp;gt;" + System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(music.Album))) + "&amp;lt;/upnp:album&amp;gt;");
                listInfo.AppendLine("&amp;lt;upnp:albumArtURI&amp;gt;unknown&amp;lt;/upnp:albumArtURI&amp;gt;");
                listInfo.AppendLine("&amp;lt;/item&amp;gt;");
                listInfo.AppendLine("&amp;lt;/DIDL-Lite&amp;gt;");
                listInfo.AppendLine("&lt;/Metadata&gt;");
                listInfo.AppendLine("&lt;Source&gt;" + music.SourceName + "&lt;/Source&gt;");
                listInfo.AppendLine("&lt;/Track" + _count.ToString() + "&gt;");
            }
            listInfo.AppendLine("&lt;/Tracks&gt;");
            listInfo.AppendLine("&lt;/PlayList&gt;");
            listInfo.AppendLine("</QueueContext>");
            listInfo.AppendLine("</u:CreateQueue>");
            listInfo.AppendLine("</s:Body>");
            listInfo.AppendLine("</s:Envelope>");

            // The queue must exist on the device before PlayQueueWithIndex can name it, so
            // CreateQueue is sent first and its call blocks until the device answers or fails.
            sendMusicLists(A31MusicModel.Current.IPAddress, A31MusicModel.Current.Port, "CreateQueue", listInfo.ToString());

            var playSonginfo = new StringBuilder();
            playSonginfo.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            playSonginfo.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            playSonginfo.AppendLine("<s:Body>");
            playSonginfo.AppendLine("<u:PlayQueueWithIndex xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            playSonginfo.AppendLine("<QueueName>" + listName + "</QueueName>");
            // Index is the 1-based position computed in the loop above.
            playSonginfo.AppendLine("<Index>" + count.ToString() + "</Index>");
            playSonginfo.AppendLine("</u:PlayQueueWithIndex>");
            playSonginfo.AppendLine("</s:Body>");
            playSonginfo.AppendLine("</s:Envelope>");
            play(A31MusicModel.Current.IPAddress, A31MusicModel.Current.Port, playSonginfo.ToString());
        }

        /// <summary>
        /// Posts one SOAP request to the PlayQueue control endpoint, with the action named in
        /// SOAPACTION. Network and HTTP failures are swallowed, so the caller gets no signal.
        /// </summary>
        private void sendMusicLists(string ip, int port, string soapAction, string listInfo)
        {
            var client = new MyWebClient();
            client.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#" + soapAction + "\"");
            client.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            try
            {
                // UploadData blocks the calling thread until the response arrives or an exception
                // is thrown.
                var resultBytes = client.UploadData("http://" + ip + ":" + port + "/upnp/control/PlayQueue1", "POST", Encoding.UTF8.GetBytes(listInfo));
                var result = Encoding.UTF8.GetString(resultBytes, 0,resultBytes.Length);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same request as sendMusicLists but with the action fixed to PlayQueueWithIndex; failures
        /// are swallowed here too.
        /// </summary>
        private void play(string ip, int port,string info)
        {
            var client = new MyWebClient();
            client.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#PlayQueueWithIndex\"");
            client.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            try
            {
                var resultBytes = client.UploadData("http://" + ip + ":" + port + "/upnp/control/PlayQueue1", "POST", Encoding.UTF8.GetBytes(info));
                Encoding.UTF8.GetString(resultBytes, 0, resultBytes.Length);
            }
            catch(Exception ex)
            {
            }
        }



        //新版本加载本地列表
        private void listplay(string listName,MusicInfo musicInfo)
        {
            // Plays a track from a queue already on the device without uploading the list again.
            // It finds the track's 1-based position by reference in the model list: tapping the
            // second of three tracks sends Index 2, and a track not found sends Index 1.
            var soapBuilder = new StringBuilder();
            var count = 1;
            var _count = 0;
            foreach (var music in A31MusicModel.Current.CurrentPlayMusicInfoList)
            {
                _count++;
                if (musicInfo == music)
                {
                    count = _count;
                }
            }

            soapBuilder.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
            soapBuilder.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            soapBuilder.AppendLine("<s:Body>");
            soapBuilder.AppendLine("<u:PlayQueueWithIndex xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            soapBuilder.AppendLine("<QueueName>" + listName + "</QueueName>");
            soapBuilder.AppendLine("<Index>" + count.ToString() + "</Index>");
            soapBuilder.AppendLine("</u:PlayQueueWithIndex>");
            soapBuilder.AppendLine("</s:Body>");
            soapBuilder.AppendLine("</s:Envelope>");

            var client = new MyWebClient();
            client.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#PlayQueueWithIndex\"");
            client.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            try
            {
                // Runs on the pool task started by the row tap handler, so this blocking call does
                // not hold up the UI.
                var resultBytes = client.UploadData("http://" + A31MusicModel.Current.IPAddress + ":" + A31MusicModel.Current.Port + "/upnp/control/PlayQueue1", "POST", Encoding.UTF8.GetBytes(soapBuilder.ToString()));
                var result = Encoding.UTF8.GetString(resultBytes, 0, resultBytes.Length);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Requests the device's CurrentQueue with BrowseQueue and returns the raw response text.
        /// It returns null when the request fails; playList is its only caller.
        /// </summary>
        private string CurrentPlayList()
        {
            var soapBuilder = new StringBuilder();
            soapBuilder.AppendLine("<?xml version=\"1.0\"encoding=\"utf-8\"?>");
            soapBuilder.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            soapBuilder.AppendLine("<s:Body>");
            soapBuilder.AppendLine("<u:BrowseQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            // CurrentQueue is requested regardless of the listName chosen in Musiclist.
            soapBuilder.AppendLine("<QueueName>CurrentQueue</QueueName>");
            soapBuilder.AppendLine("</u:BrowseQueue>");
            soapBuilder.AppendLine("</s:Body>");
            soapBuilder.AppendLine("</s:Envelope>");
            var client = new MyWebClient();
            client.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#BrowseQueue\"");
            client.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            try
            {
                var resultBytes = client.UploadData("http://" + A31MusicModel.Current.IPAddress + ":" + A31MusicModel.Current.Port.ToString() + "/upnp/control/PlayQueue1", "POST", Encoding.UTF8.GetBytes(soapBuilder.ToString()));
                var result = Encoding.UTF8.GetString(resultBytes, 0 , resultBytes.Length);
                // The response is decoded as UTF-8 and handed to playList, which parses it twice.
                return result;
            }
            catch (Exception ex)
            {
            }
            return null;
        }

    }
}
