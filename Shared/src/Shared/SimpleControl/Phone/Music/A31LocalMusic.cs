/*
 * Builds a full-screen local-music browser with three tabs (songs, artists and albums) and hands a
 * chosen song to a networked player over SOAP. Show lays out a top bar, a scrolling middle list
 * and a bottom tab bar, and fills the list with one row per track in the shared
 * MusicInfo.MusicInfoList. Rows with no cached cover image are collected, and a background task
 * downloads their covers until the view exits. Tapping a track replaces this view with the play
 * page and, off the main thread, calls pushList. pushList sends a window of up to about fifty
 * tracks as a CreateQueue request, then a PlayQueueWithIndex request that starts the chosen track.
 */
using Shared.IO;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone.Music
{
    /// <summary>
    /// View added to a parent layout and filled by one call to Show; it holds no data of its own
    /// beyond the tab buttons and the exit flag.
    /// </summary>
    class A31LocalMusic : FrameLayout
    {
        /// <summary>
        /// The three tab buttons are fields rather than locals so that each tab's handler can reset
        /// the other two tabs' text colours.
        /// </summary>
        Button songs;
        Button artists;
        Button albums;
        /// <summary>
        /// Set only by the home button and read by the background cover-download loop, which stops
        /// at its next item once this is true.
        /// </summary>
        bool isExited;
        /// <summary>
        /// Builds the whole view from the current MusicInfo.MusicInfoList and binds every handler
        /// to the given player model a31, which later supplies the play status title, the address
        /// and port for the SOAP requests, and the queue passed to pushList.
        /// </summary>
        public void Show(A31MusicModel a31)
        {
            // Plain coloured strip 36 units tall at the top; the top bar is placed directly below
            // it at Y 36.
            AddChidren(new Button { Height = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout });
            FrameLayout top = new FrameLayout { Height = Application.GetRealHeight(100),Y= Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout };
            AddChidren(top);
            Button btnLocalmusic = new Button { TextID = R.MyInternationalizationString.LocalMusic, TextColor = SkinStyle.Current.MusicTextColor };
            top.AddChidren(btnLocalmusic);
            //logo
            Button btnphonelogo = new Button { Width = Application.GetRealWidth(154), Height = Application.GetRealHeight(90), X = Application.GetRealWidth(486), Gravity = Gravity.Center, UnSelectedImagePath = MainPage.LogoString };
            top.AddChidren(btnphonelogo);//添加电话的logo图片
            //Home键
            Button btnHome = new Button { Width = Application.GetRealWidth(82), Height = Application.GetRealHeight(89), X = Application.GetRealWidth(10), Gravity = Gravity.Center, UnSelectedImagePath = "MusicIcon/HomepageBack.png" };
            top.AddChidren(btnHome);

            // The home button removes this view and raises isExited, so the background download
            // loop stops instead of setting images on buttons that are no longer shown.
            btnHome.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
                isExited = true;
            };

            //中间
            VerticalScrolViewLayout middle = new VerticalScrolViewLayout();
            middle.Y = top.Bottom;
            // The middle list fills what is left between the top (36 strip plus 100 bar, hence
            // 136) and the 110 bottom tab bar, so it ends exactly where the bottom bar starts.
            middle.Height = Application.GetRealHeight(Application.DesignHeight - 136 - 110);
            middle.BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout;
            AddChidren(middle);

            // Collects the image buttons that still show the default icon, so the background task
            // at the end of Show can fetch covers for them; the songs tab adds to the same list
            // when it rebuilds rows.
            List<Button> buttonList = new List<Button>(100);


            // The initial view is the songs tab: one row per non-null track, in list order.
            foreach (MusicInfo musicInfo in MusicInfo.MusicInfoList)
            {
                if (musicInfo != null)
                {
                    // Each track's URL is rebuilt from the address reported by NetWiFi,
                    // Server.Port and the track ID, so the stored URL follows the current network
                    // address.
                    musicInfo.URL = "http://" + new Shared.Net.NetWiFi().IpAddress + ":" + com.renveto.on.Server.Port + "/" + musicInfo.ID;

                    RowLayout rowLa = new RowLayout() { Height = Application.GetRealHeight(100),LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
                    middle.AddChidren(rowLa);

                    Button listMusicImage = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(61), X = Application.GetRealWidth(20), Gravity = Gravity.Center, Radius = (uint)Application.GetRealHeight(4), UnSelectedImagePath = "MusicIcon/musicplay1.png" };
                    rowLa.AddChidren(listMusicImage);

                    // The image path is a prefix plus the album or artist name, with a separate
                    // folder for pad and phone layouts.
                    string dlnaPath = "";
                    if(Application.IsPad)
                    {
                        dlnaPath = "Pad/MusicImage/AlbumArtistImage_";
                    }
                    else
                    {
                        dlnaPath = "Phone/MusicImage/AlbumArtistImage_";
                    }

                    // An album image is preferred, an artist image is the fallback, and only when
                    // neither file exists is the row queued for download.
                    if (FileUtils.Exists(dlnaPath + musicInfo.Album))
                    {
                        listMusicImage.UnSelectedImagePath = dlnaPath + musicInfo.Album;
                    }
                    else if (FileUtils.Exists(dlnaPath + musicInfo.Artist))
                    {
                        listMusicImage.UnSelectedImagePath = dlnaPath + musicInfo.Artist;
                    }
                    else
                    {
                        // The album and artist are stored as tags on the button, because the
                        // download loop reads them back from the button alone.
                        listMusicImage.UnSelectedImagePath = "MusicIcon/musicplay1.png";
                        listMusicImage.AddTag("Album", musicInfo.Album);
                        listMusicImage.AddTag("Artist", musicInfo.Artist);
                        buttonList.Add(listMusicImage);
                    }

                    Button listmyList = new Button { Width = Application.GetRealWidth(72), Height = Application.GetRealHeight(58), X = Application.GetRealWidth(560), UnSelectedImagePath = "MusicIcon/add.png", Gravity = Gravity.Center };
                    rowLa.AddChidren(listmyList);
                    // The add button opens A31MyList on the main layout for this row's track; the
                    // lambda captures the loop's musicInfo, which is a fresh variable per foreach
                    // pass.
                    listmyList.MouseUpEventHandler += (sender1, e1) =>
                    {
                        A31MyList a31MyList = new A31MyList();
                        MainPage.MainFrameLayout.AddChidren(a31MyList);
                        a31MyList.Show(musicInfo);
                    };

                    Button listmusic = new Button { Width = Application.GetRealWidth(400), Height = Application.GetRealHeight(50), Text = musicInfo.Title, TextAlignment = TextAlignment.Left, X = Application.GetRealWidth(100),Tag= musicInfo };
                    listmusic.TextColor = SkinStyle.Current.MusicTextColor;
                    rowLa.AddChidren(listmusic);

                    Button listArtist = new Button { Width = Application.GetRealWidth(400), Height = Application.GetRealHeight(50), TextAlignment = TextAlignment.VCenter, X = Application.GetRealWidth(100), Y = listmusic.Bottom, Text = musicInfo.Artist + "-" + musicInfo.Album,Tag= musicInfo };
                    listArtist.TextColor = SkinStyle.Current.MusicArtistTextColor;

                    rowLa.AddChidren(listArtist);
                    // One handler serves both the title and the artist line, so a tap anywhere on
                    // the text of a row plays that track.
                    EventHandler<MouseEventArgs> onMouseUp = new EventHandler<MouseEventArgs>((sender, e) =>
                    {
                        // The row is highlighted with the same value used for the selected tab's
                        // text before the page changes.
                        rowLa.BackgroundColor = 0xfff9dc00;
                        Task.Run(() =>
                        {
                            // The short pause on a worker thread gives the highlight a chance to
                            // draw; the page change itself is marshalled back to the main thread.
                            Thread.Sleep(50);
                            Application.RunOnMainThread(()=>
                            {
                                // The view just below this one in the parent is removed, then this
                                // view, before any existing play page is removed by tag and a new
                                // one is shown with the full track list.
                                Parent.RemoveAt(Parent.ChildrenCount - 2);
                                RemoveFromParent();
                                MainPage.MainFrameLayout.RemoveViewByTag(nameof(A31PlayMusicPage));
                                A31PlayMusicPage a31PlayMusicPage = new A31PlayMusicPage();
                                MainPage.MainFrameLayout.AddChidren(a31PlayMusicPage);
                                a31PlayMusicPage.Show(MusicInfo.MusicInfoList);
                                // The title is set on the play status from the label text at once,
                                // so the play page shows the new title before the player confirms
                                // anything.
                                a31.A31PlayStatus.Title = listmusic.Text;
                                // pushList makes two blocking HTTP posts, so it runs on a worker
                                // thread instead of the main thread; the track comes from the
                                // label's Tag, set when the row was built.
                                Task.Run(() =>
                                {
                                    pushList(a31, listmusic.Tag as MusicInfo, Language.StringByID(R.MyInternationalizationString.LocalMusic));
                                });
                            });
                        });
                    });
                    // Both labels share the same delegate instance.
                    listmusic.MouseUpEventHandler += onMouseUp;
                    listArtist.MouseUpEventHandler += onMouseUp;
                }

            }

            // The bottom bar's Y is middle.Bottom, which puts it directly under the list and makes
            // it 110 tall, matching the space left for it.
            FrameLayout bottom = new FrameLayout { Width = LayoutParams.MatchParent, Height = Application.GetRealHeight(110), BackgroundColor = SkinStyle.Current.MusicMiddleBackgroundColor,Y=middle.Bottom };
            AddChidren(bottom);

            // The songs tab starts in the selected colour because the initial list above is
            // already the songs view.
            songs = new Button() { Width = Application.GetRealWidth(213), Height = Application.GetRealHeight(100), TextID = R.MyInternationalizationString.Musicsong, TextSize = 18F ,Tag=a31};
            songs.TextColor = 0xfff9dc00;
            bottom.AddChidren(songs);
            // Selecting songs recolours the three tabs, clears the list and rebuilds every track
            // row in the same way as the initial view.
            songs.MouseDownEventHandler += (sender, e) =>
                {
                    songs.TextColor = 0xfff9dc00;
                    artists.TextColor = SkinStyle.Current.MusicTextColor;
                albums.TextColor = SkinStyle.Current.MusicTextColor;
                    middle.RemoveAll();
                    // Unlike the initial loop, this one indexes the list and does not skip null
                    // entries.
                    for (int i = 0; i < MusicInfo.MusicInfoList.Count; i++)
                    {
                        MusicInfo musicInfo = MusicInfo.MusicInfoList[i];
                        // URLs are rebuilt here too, so a network change between opening the view
                        // and switching tabs is reflected.
                        musicInfo.URL = "http://" + new Shared.Net.NetWiFi().IpAddress + ":" + com.renveto.on.Server.Port + "/" + musicInfo.ID;

                        RowLayout listMusicRow = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
                        middle.AddChidren(listMusicRow);

                        Button listMusicImage = new Button { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(61), X = Application.GetRealWidth(20), Gravity = Gravity.Center, Radius = (uint)Application.GetRealHeight(4), UnSelectedImagePath = "MusicIcon/musicplay1.png" };
                        listMusicRow.AddChidren(listMusicImage);

                        string dlnaPath = "";
                        if (Application.IsPad)
                        {
                            dlnaPath = "Pad/MusicImage/AlbumArtistImage_";
                        }
                        else
                        {
                            dlnaPath = "Phone/MusicImage/AlbumArtistImage_";
                        }

                        if (FileUtils.Exists(dlnaPath + musicInfo.Album))
                        {
                            listMusicImage.UnSelectedImagePath = dlnaPath + musicInfo.Album;
                        }
                        else if (FileUtils.Exists(dlnaPath + musicInfo.Artist))
                        {
                            listMusicImage.UnSelectedImagePath = dlnaPath + musicInfo.Artist;
                        }
                        else
                        {
                            listMusicImage.UnSelectedImagePath = "MusicIcon/musicplay1.png";
                            listMusicImage.AddTag("Album", musicInfo.Album);
                            listMusicImage.AddTag("Artist", musicInfo.Artist);
                            // Buttons added here go into the same buttonList the background task
                            // walks; if that task has already finished, these rows keep the
                            // default icon.
                            buttonList.Add(listMusicImage);
                        }

                        Button listmyList = new Button { Width = Application.GetRealWidth(72), Height = Application.GetRealHeight(58), X = Application.GetRealWidth(560), UnSelectedImagePath = "MusicIcon/add.png", Gravity = Gravity.Center };
                        listMusicRow.AddChidren(listmyList);
                        listmyList.MouseUpEventHandler += (sender1, e1) =>
                        {
                            A31MyList a31MyList = new A31MyList();
                            MainPage.MainFrameLayout.AddChidren(a31MyList);
                            a31MyList.Show(musicInfo);
                        };

                        // In the rebuilt songs rows the labels are 450 wide, with heights of 60
                        // for the title and 40 for the artist line, instead of the 400 and 50 used
                        // in the initial view.
                        Button listmusic = new Button { Width = Application.GetRealWidth(450), Height = Application.GetRealHeight(60), Text = musicInfo.Title, TextAlignment = TextAlignment.Left, X = Application.GetRealWidth(100),Tag= musicInfo };
                        listmusic.TextColor = SkinStyle.Current.MusicTextColor;
                        listMusicRow.AddChidren(listmusic);

                        Button listArtist = new Button { Width = Application.GetRealWidth(450), Height = Application.GetRealHeight(40), TextAlignment = TextAlignment.VCenter, X = Application.GetRealWidth(100), Y = listmusic.Bottom, Text = musicInfo.Artist + "-" + musicInfo.Album,Tag= musicInfo };
                        listArtist.TextColor = SkinStyle.Current.MusicArtistTextColor;

                        listMusicRow.AddChidren(listArtist);
                        // Same tap behaviour as onMouseUp in the initial view: highlight, short
                        // pause, replace the page, set the title and push the queue on a worker
                        // thread.
                        EventHandler<MouseEventArgs> onMusicTouchUp = new EventHandler<MouseEventArgs>((sender1, e1) =>
                        {
                            listMusicRow.BackgroundColor = 0xfff9dc00;
                            Task.Run(() =>
                            {
                                Thread.Sleep(50);
                                Application.RunOnMainThread(() =>
                                {
                                    Parent.RemoveAt(Parent.ChildrenCount - 2);
                                    RemoveFromParent();
                                    MainPage.MainFrameLayout.RemoveViewByTag(nameof(A31PlayMusicPage));
                                    A31PlayMusicPage a31PlayMusicPage = new A31PlayMusicPage();
                                    MainPage.MainFrameLayout.AddChidren(a31PlayMusicPage);
                                    a31PlayMusicPage.Show(MusicInfo.MusicInfoList);
                                    a31.A31PlayStatus.Title = listmusic.Text;
                                    Task.Run(() =>
                                    {
                                        pushList(a31, listmusic.Tag as MusicInfo, Language.StringByID(R.MyInternationalizationString.LocalMusic));
                                    });
                                });
                            });
                        });
                        listmusic.MouseUpEventHandler += onMusicTouchUp;
                        listArtist.MouseUpEventHandler += onMusicTouchUp;
                    }
                };

            // The artists tab sits right after songs; its Tag holds the model, but its handler
            // uses the captured a31 directly.
            artists = new Button() { Width = Application.GetRealWidth(213), Height = Application.GetRealHeight(100), X = songs.Right, TextID = R.MyInternationalizationString.Musicartist, TextSize = 18F, Tag= a31 };
            artists.TextColor = SkinStyle.Current.MusicTextColor;
            bottom.AddChidren(artists);
            // Replaces the list with one row per distinct artist name.
            artists.MouseDownEventHandler += (sender, e) =>
            {
                songs.TextColor = SkinStyle.Current.MusicTextColor;
                artists.TextColor = 0xfff9dc00;
                albums.TextColor = SkinStyle.Current.MusicTextColor;
                middle.RemoveAll();
                
                // The distinct names keep first-seen order; for example, artists A, B, A, C give
                // the rows A, B, C.
                List<string> artistList = new List<string>();
                //将同名艺术家保存到List
                foreach (var item in MusicInfo.MusicInfoList)
                {
                    if (!artistList.Contains(item.Artist))
                    {
                        artistList.Add(item.Artist);
                    }
                }
                //遍历List输出到ListMusic
                foreach (string artist in artistList)
                {
                    RowLayout listMusicRows = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
                    middle.AddChidren(listMusicRows);
                    // The row's text is the artist name itself, which the tap handler later
                    // compares against each track's Artist.
                    Button musicartistsList = new Button { Height = Application.GetRealHeight(100), Text = artist, TextAlignment = TextAlignment.Center, X = Application.GetRealWidth(20) };
                    musicartistsList.TextColor = SkinStyle.Current.MusicTextColor;
                    listMusicRows.AddChidren(musicartistsList);
                    // A tap shows the loading indicator, adds an A31MusicSoAaAl page and filters
                    // the tracks whose Artist equals this row's text exactly.
                    musicartistsList.MouseUpEventHandler += (sender1, e1) =>
                    {
                        MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                        SmartHome.UI.SimpleControl.Phone.Music.A31MusicSoAaAl a31SoAaAl = new SmartHome.UI.SimpleControl.Phone.Music.A31MusicSoAaAl();
                        MainPage.MainFrameLayout.AddChidren(a31SoAaAl);

                        List<MusicInfo> musicInfoList = new List<MusicInfo>();
                        //遍历音乐信息
                        for (int i = 0; i < MusicInfo.MusicInfoList.Count; i++)
                        {
                            //在音乐信息中找到同名的艺术家
                            if (MusicInfo.MusicInfoList[i].Artist == musicartistsList.Text.ToString())
                            {
                                //将找到的同名艺术家音乐信息保存到MusicInfoList
                                musicInfoList.Add(MusicInfo.MusicInfoList[i]);
                            }
                        }
                        // The filtering is already done on the main thread; the worker task only
                        // posts back to hide the loading indicator and show the page with the
                        // filtered list.
                        Task.Run(() =>
                        {
                            Application.RunOnMainThread(() =>
                            {
                                MainPage.Loading.Hide();
                                a31SoAaAl.Show(a31, artist, musicInfoList);
                            });
                        });
                    };
                }

            };

            // The albums tab is the third tab, placed right after the artists tab; unlike the
            // other two it carries no Tag.
            albums = new Button() { Width = Application.GetRealWidth(213), Height = Application.GetRealHeight(100), X = artists.Right, TextID = R.MyInternationalizationString.Musicalbum, TextSize = 18F };
            albums.TextColor = SkinStyle.Current.MusicTextColor;
            bottom.AddChidren(albums);
            // Same flow as the artists tab, grouped by Album instead of Artist.
            albums.MouseDownEventHandler += (sender, e) =>
            {
                songs.TextColor = SkinStyle.Current.MusicTextColor;
                artists.TextColor = SkinStyle.Current.MusicTextColor;
                albums.TextColor = 0xfff9dc00;
                middle.RemoveAll();
                //先声明一个List
                List<string> AlbumList = new List<string>();
                //遍历内容
                foreach (var item in MusicInfo.MusicInfoList)
                {
                    // Distinct album names keep first-seen order, including the empty name, which
                    // gets its own row.
                    if (!AlbumList.Contains(item.Album))
                        AlbumList.Add(item.Album);
                }
                //遍历List输出到ListMusic
                foreach (string album in AlbumList)
                {
                    RowLayout listMusicRows = new RowLayout { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
                    middle.AddChidren(listMusicRows);
                    // An empty album name is shown as "Unkown". The filter below compares against
                    // the stored name.
                    Button btnmusicalbum = new Button { Height = Application.GetRealHeight(100), Text = album == "" ? "Unkown" : album, TextAlignment = TextAlignment.Center, X = Application.GetRealWidth(20) };
                    btnmusicalbum.TextColor = SkinStyle.Current.MusicTextColor;
                    listMusicRows.AddChidren(btnmusicalbum);

                    // A tap adds an A31MusicSoAaAl page filtered to the tracks whose Album equals
                    // the captured album string.
                    btnmusicalbum.MouseUpEventHandler += (sender1, e1) =>
                    {
                        MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                        SmartHome.UI.SimpleControl.Phone.Music.A31MusicSoAaAl a31MusicSoAaAl = new SmartHome.UI.SimpleControl.Phone.Music.A31MusicSoAaAl();
                        MainPage.MainFrameLayout.AddChidren(a31MusicSoAaAl);
                        List<MusicInfo> albummusiclist = new List<MusicInfo>();
                        for (int i = 0; i < MusicInfo.MusicInfoList.Count; i++)
                        {
                            // The match uses the captured album value rather than the button text,
                            // so a row labelled for an empty name still selects the tracks whose
                            // Album is empty.
                            if (MusicInfo.MusicInfoList[i].Album == album)
                            {
                                albummusiclist.Add(MusicInfo.MusicInfoList[i]);
                            }
                        }

                        Task.Run(() =>
                        {
                            Application.RunOnMainThread(() =>
                            {
                                MainPage.Loading.Hide();
                                a31MusicSoAaAl.Show(a31, album, albummusiclist);
                            });
                        });

                    };
                }
            };

            // Fetches covers for the queued buttons in order, one at a time, on a worker thread.
            Task.Run(() =>
            {
                for (int i = 0; i < buttonList.Count; i++)
                {
                    try
                    {
                        // The exit flag is checked before each item, so a download already in
                        // progress still finishes after the home button is pressed.
                        if (isExited)
                        {
                            break;
                        }
                        Button btn = buttonList[i];
                        object album = btn.GetTagByKey("Album");
                        object artist = btn.GetTagByKey("Artist");
                        // Buttons with a missing tag are skipped rather than stopping the loop.
                        if (album == null || artist == null) continue;
                        // A null path means no image was obtained, and the button keeps its
                        // default icon.
                        string filePath = FileUtils.DownLoadImageFormBaidu(album.ToString(), artist.ToString());
                        if (filePath != null)
                        {
                            // Button properties are changed only on the main thread; the captured
                            // btn and filePath are per-iteration locals.
                            Application.RunOnMainThread(() =>
                            {
                                btn.UnSelectedImagePath = filePath;
                            });
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
            });
        }

        /// <summary>
        /// Builds and sends a play queue around musicInfo from the model's current play list, then
        /// asks the player to start the chosen track by its 1-based position in that queue. The
        /// window is located in A31MusicModel.Current's list but read from a31's list.
        /// </summary>
        public static void pushList(A31MusicModel a31, MusicInfo musicInfo, string listName)
        {
            // Largest window size; the cases below pick which slice of the list is sent.
            int headCount = 50;
            // The match is by reference, so the same MusicInfo object must be in the current play
            // list.
            int index = A31MusicModel.Current.CurrentPlayMusicInfoList.FindIndex(obj =>
            {
                return obj == musicInfo;
            });
            int lastCount = A31MusicModel.Current.CurrentPlayMusicInfoList.Count - index;
            int end = 0;
            // When more than 50 tracks lie from index onward, the window starts at the chosen
            // track: for 120 tracks and index 10, end is 59 and tracks 10 to 59 (50 tracks) are
            // sent.
            if (headCount < lastCount)
            {
                end = index + headCount - 1;
            }
            else
            {
                // Otherwise the window ends at the last track: for 100 tracks and index 80, index
                // becomes 49 and end 99, so 51 tracks are sent.
                index = A31MusicModel.Current.CurrentPlayMusicInfoList.Count - headCount - 1;
                end = A31MusicModel.Current.CurrentPlayMusicInfoList.Count - 1;
            }
            // For short lists the start goes below zero and is clamped: for 30 tracks, index
            // becomes -21 and then 0, end is 29, and all 30 are sent.
            if (index < 0)
            {
                index = 0;
            }
            // The outer SOAP envelope is real XML; the PlayList inside QueueContext is carried as
            // escaped text, which is why its tags are written as &lt; and &gt;.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            stringBuilder.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            stringBuilder.AppendLine("<s:Body>");
            stringBuilder.AppendLine("<u:CreateQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            stringBuilder.AppendLine("<QueueContext>");
            stringBuilder.AppendLine("&lt;PlayList&gt;");
            stringBuilder.AppendLine("&lt;ListName&gt;" + listName + "&lt;/ListName&gt;");
            stringBuilder.AppendLine("&lt;ListInfo&gt;");
            stringBuilder.AppendLine("&lt;MarkSearch&gt;0&lt;/MarkSearch&gt;");
            // The track count is the inclusive window size, end minus index plus one.
            stringBuilder.AppendLine("&lt;TrackNumber&gt;" + (end - index + 1) + "&lt;/TrackNumber&gt;");
            stringBuilder.AppendLine("&lt;Quality&gt;0&lt;/Quality&gt;");
            stringBuilder.AppendLine("&lt;UpdateTime&gt;5367&lt;/UpdateTime&gt;");
            stringBuilder.AppendLine("&lt;LastPlayIndex&gt;2&lt;/LastPlayIndex&gt;");
            stringBuilder.AppendLine("&lt;SwitchPageMode&gt;0&lt;/SwitchPageMode&gt;");
            stringBuilder.AppendLine("&lt;CurrentPage&gt;0&lt;/CurrentPage&gt;");
            stringBuilder.AppendLine("&lt;TotalPages&gt;0&lt;/TotalPages&gt;");
            stringBuilder.AppendLine("&lt;/ListInfo&gt;");
            stringBuilder.AppendLine("&lt;Tracks&gt;");
            // i2 numbers the Track elements from 1 within the window; i1 records which of them is
            // the chosen track and stays 1 if that track is not in the window.
            int i1 = 1;
            int i2 = 1;
            for (int i = index; i <= end; i++)
            {
                MusicInfo music = a31.CurrentPlayMusicInfoList[i];
                // The reference match picks out the chosen track, and its window position becomes
                // the Index sent in the play request.
                if(musicInfo==music)
                {
                    i1 = i2;
                }
                // Only tracks whose SourceType is "Local" have their URL rebuilt from the address
                // reported by NetWiFi and Server.Port; other tracks keep their stored URL.
                if (music.SourceType == "Local")
                {
                    music.URL = "http://" + new Shared.Net.NetWiFi().IpAddress + ":" + com.renveto.on.Server.Port + "/" + music.ID;
                }
                // The URL is text of the playlist, itself text of the SOAP body, so XML special
                // characters such as & are escaped twice (three times inside the Metadata). The
                // escaped value is kept in a local copy.
                string url = System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(music.URL));
                stringBuilder.AppendLine("&lt;Track" + i2 + "&gt;");
                stringBuilder.AppendLine("&lt;URL&gt;" + url + "&lt;/URL&gt;");
                stringBuilder.AppendLine("&lt;Metadata&gt;");
                // The DIDL-Lite metadata sits one level deeper, as text inside the already-escaped
                // playlist, so it is escaped twice, for example &amp;lt;.
                stringBuilder.AppendLine("&amp;lt;DIDL-Lite xmlns:dc=&amp;quot;http://purl.org/dc/elements/1.1/&amp;quot; xmlns:upnp=&amp;quot;urn:schemas-upnp-org:metadata-1-0/upnp/&amp;quot; xmlns:song=&amp;quot;www.wiimu.com/song/&amp;quot; xmlns=&amp;quot;urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/&amp;quot;&amp;gt;");
                stringBuilder.AppendLine("&amp;lt;upnp:class&amp;gt;object.item.audioItem.musicTrack&amp;lt;/upnp:class&amp;gt;");
                stringBuilder.AppendLine("&amp;lt;item id=&amp;quot;0&amp;quot;&amp;gt;");
                stringBuilder.AppendLine("&amp;lt;song:subid&amp;gt;&amp;lt;/song:subid&amp;gt;");
                stringBuilder.AppendLine("&amp;lt;song:description&amp;gt;unknown&amp;lt;/song:description&amp;gt;");
                stringBuilder.AppendLine("&amp;lt;song:skiplimit&amp;gt;6&amp;lt;/song:skiplimit&amp;gt;");
                // song:id and Id use i, the position in the full play list, not the 1-based window
                // counter i2.
                stringBuilder.AppendLine("&amp;lt;song:id&amp;gt;" + i + "&amp;lt;/song:id&amp;gt;");
                stringBuilder.AppendLine("&amp;lt;song:like&amp;gt;0&amp;lt;/song:like&amp;gt;");
                stringBuilder.AppendLine("&amp;lt;song:singerid&amp;gt;0&amp;lt;/song:singerid&amp;gt;");
                stringBuilder.AppendLine("&amp;lt;song:albumid&amp;gt;" + music.AlbumId + "&amp;lt;/song:albumid&amp;gt;");
                stringBuilder.AppendLine("&amp;lt;res protocolInfo=&amp;quot;http-get:*:audio/mpeg:DLNA.ORG_PN=MP3;DLNA.ORG_OP=01;&amp;quot; duration=&amp;quot;" + music.Duration + "&amp;quot;&amp;gt;" + System.Security.SecurityElement.Escape(url) + "&amp;lt;/res&amp;gt;");
                // Title, artist and album are escaped three times because they sit inside the
                // metadata, which is nested one level deeper than the playlist text.
                stringBuilder.AppendLine("&amp;lt;dc:title&amp;gt;" + System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(music.Title))) + "&amp;lt;/dc:title&amp;gt;");
                stringBuilder.AppendLine("&amp;lt;dc:creator&amp;gt;DJ Sanny J&amp;lt;/dc:creator&amp;gt;");
                stringBuilder.AppendLine("&amp;lt;upnp:artist&amp;gt;" + System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(music.Artist))) + "&amp;lt;/upnp:artist&amp;gt;");
                stringBuilder.AppendLine("&amp;lt;upnp:album&amp;gt;" + System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(System.Security.SecurityElement.Escape(music.Album))) + "&amp;lt;/upnp:album&amp;gt;");
                stringBuilder.AppendLine("&amp;lt;upnp:albumArtURI&amp;gt;unknown&amp;lt;/upnp:albumArtURI&amp;gt;");
                stringBuilder.AppendLine("&amp;lt;/item&amp;gt;");
                stringBuilder.AppendLine("&amp;lt;/DIDL-Lite&amp;gt;");
                stringBuilder.AppendLine("&lt;/Metadata&gt;");
                stringBuilder.AppendLine("&lt;Id&gt;" + i + "&lt;/Id&gt;");
                stringBuilder.AppendLine("&lt;Source&gt;iPhone5s_ttpod_Local&lt;/Source&gt;");
                // The Key repeats the twice-escaped URL used in the URL element.
                stringBuilder.AppendLine("&lt;Key&gt;" + url + "&lt;/Key&gt;");
                stringBuilder.AppendLine("&lt;/Track" + i2 + "&gt;");
                i2++;
            }
            stringBuilder.AppendLine("&lt;/Tracks&gt;");
            stringBuilder.AppendLine("&lt;/PlayList&gt;");
            stringBuilder.AppendLine("</QueueContext>");
            stringBuilder.AppendLine("</u:CreateQueue>");
            stringBuilder.AppendLine("</s:Body>");
            stringBuilder.AppendLine("</s:Envelope>");
            // CreateQueue is sent before the play request so that the queue named listName exists
            // and holds this window when PlayQueueWithIndex refers to it.
            sendMusicLists(a31.IPAddress, a31.Port, "CreateQueue", stringBuilder.ToString());

            // The second request is plain SOAP with no nested escaping, naming the queue and the
            // 1-based index of the chosen track.
            StringBuilder stringBuilder1 = new StringBuilder();
            stringBuilder1.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            stringBuilder1.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            stringBuilder1.AppendLine("<s:Body>");
            stringBuilder1.AppendLine("<u:PlayQueueWithIndex xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            stringBuilder1.AppendLine("<QueueName>"+listName+"</QueueName>");
            // For example, if the window starts at list index 49 and the chosen track is at 80, i1
            // is 32.
            stringBuilder1.AppendLine("<Index>"+i1.ToString() + "</Index>");
            stringBuilder1.AppendLine("</u:PlayQueueWithIndex>");
            stringBuilder1.AppendLine("</s:Body>");
            stringBuilder1.AppendLine("</s:Envelope>");
            // This runs even if CreateQueue failed, because sendMusicLists catches and ignores
            // every exception.
            play(a31.IPAddress, a31.Port, stringBuilder1.ToString());
        }

        /// <summary>
        /// Posts a SOAP request to the PlayQueue control path on the player at ip and port, with
        /// the action name set in the SOAPACTION header.
        /// </summary>
        private static void sendMusicLists(string ip, int port, string soapAction, string listInfo)
        {
            Shared.Net.MyWebClient myWebClient = new Shared.Net.MyWebClient();
            // The header value is the service type, '#' and the action name, wrapped in double
            // quotes.
            myWebClient.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#" + soapAction + "\"");
            myWebClient.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            try
            {
                // UploadData blocks until the player replies, so callers run this on a worker
                // thread.
                byte[] bufArr = myWebClient.UploadData(new Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(listInfo));
                // The response is decoded but not kept; any failure, including a network error, is
                // caught and ignored below, leaving the caller no signal.
                Encoding.UTF8.GetString(bufArr, 0, bufArr.Length);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same request shape as sendMusicLists, with the action fixed to PlayQueueWithIndex.
        /// </summary>
        private static void play(string ip, int port, string info)
        {
            Shared.Net.MyWebClient myWebClient = new Shared.Net.MyWebClient();
            myWebClient.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#PlayQueueWithIndex\"");
            myWebClient.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            try
            {
                byte[] bufArr = myWebClient.UploadData(new Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(info));
                // The reply text is stored in a local that nothing reads, and exceptions are
                // caught and ignored as in sendMusicLists.
                string msg = Encoding.UTF8.GetString(bufArr, 0, bufArr.Length);
            }
            catch
            {
            }
        }

    }
}
