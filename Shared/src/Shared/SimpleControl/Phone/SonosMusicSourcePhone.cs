/*
 * Builds three Sonos music pages as stacked FrameLayouts: a source menu, a list of saved
 * playlists, and the songs of one playlist. Each page draws the same 36-unit strip and 90-unit top
 * bar with a back button that removes the page, then fills a scroll view starting at Y=126 in
 * design units. Pages open one another by adding a new instance to MainPage.MainFrameLayout and
 * then calling its Show with the shared SonosMusic object. That object carries the playlist
 * collection, the play status and the eventsend call. Gateway reads, image downloads and the
 * highlight loop run off the main thread and post their UI changes back through
 * Application.RunOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Shared.IO;
using Shared.SimpleControl.R;
using Newtonsoft.Json;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Menu page with three rows: liked music, playlists and local music. It keeps no state besides
    /// its children, and every row handler captures the SonosMusic passed to Show.
    /// </summary>
    public class SonosMusicSource : FrameLayout
    {
        /// <summary>
        /// Nothing is cleared before building, so calling Show twice on one instance would stack a
        /// second copy of every control.
        /// </summary>
        public void Show(SonosMusic sonosMusic) {
            // Plain button used only as a 36-unit coloured strip; the top bar below starts at
            // Y=36, so the two sit one above the other.
            this.AddChidren(new Button() { Height = Application.GetRealHeight(36), BackgroundColor= SkinStyle.Current.MusicTopFrameLayout }) ;
            var frameLayoutTop = new FrameLayout() { Height = Application.GetRealHeight(90), Y = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout };
            this.AddChidren(frameLayoutTop) ;


            var Button_SonosMusicSource = new Button() { TextID = MyInternationalizationString.MusicSource, TextColor = SkinStyle.Current.MusicTextColor };
            frameLayoutTop.AddChidren(Button_SonosMusicSource) ;
            var Button_back = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };

            frameLayoutTop.AddChidren(Button_back) ;
            // Back removes only this page, so whatever was beneath it in the parent shows again.
            // It fires on mouse down, while the row actions fire on mouse up.
            Button_back.MouseDownEventHandler += (sender, e) =>
             {
                 this.RemoveFromParent();
             };

            var Button_logo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = MainPage.LogoString
            };

            frameLayoutTop.AddChidren(Button_logo) ;

            // Content starts at the bottom of the top bar (36 + 90 = 126 design units) and is
            // DesignHeight - 126 tall, so it fills the rest of the screen.
            var frameLayoutContext = new FrameLayout()
            {
                Y = frameLayoutTop.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout
            };
            this.AddChidren(frameLayoutContext);

            var verticalScrolViewLayout = new VerticalScrolViewLayout();
            frameLayoutContext.AddChidren(verticalScrolViewLayout);


            {
                //一行喜爱音乐
                var rowLayout = new RowLayout() { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
                // Rows are added to the scroll view in order, so they appear top to bottom as
                // liked music, playlists, local music.
                verticalScrolViewLayout.AddChidren(rowLayout);

                var button_luffyIcon = new Button()
                {
                    Width = Application.GetRealWidth(61),
                    Height = Application.GetRealHeight(81),
                    UnSelectedImagePath = "MusicIcon/like.png",
                    SelectedImagePath = "MusicIcon/likeSelected.png",
                    TextAlignment = TextAlignment.CenterLeft,
                    X = Application.GetRealWidth(30),
                    Gravity = Gravity.Left | Gravity.CenterVertical,
                };
                rowLayout.AddChidren(button_luffyIcon) ;

                var button_Musiclike = new Button()
                {
                    Height = Application.GetRealHeight(100),
                    TextID = MyInternationalizationString.Musiclike,
                    TextAlignment = TextAlignment.CenterLeft,
                    X = Application.GetRealWidth(130),
                    TextColor = SkinStyle.Current.MusicTextColor
                };

                rowLayout.AddChidren(button_Musiclike) ;

                // Arrow at X=550; tapping it does the same as tapping the row text.
                var button_Next = new Button()
                {
                    Width = Application.GetRealWidth(87),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "MusicIcon/Next.png",
                    SelectedImagePath = "MusicIcon/NextSelecte.png",
                    X = Application.GetRealWidth(550),
                };
                rowLayout.AddChidren(button_Next) ;

                //選擇顯示列表
                EventHandler<MouseEventArgs> sonosMyListBtn_MouseDownEventHandler = (sender, e) =>
                   {
                       // The background task does no work of its own and only posts back to the
                       // main thread. There the indicator is hidden before the liked-music page is
                       // built.
                       MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                       Task.Run(() =>
                       {
                           Application.RunOnMainThread(() =>
                           {
                               MainPage.Loading.Hide();
                               // The new page is added to MainFrameLayout before Show, so it sits
                               // on top of this menu and Show builds into an attached layout.
                               var sonosLikeList = new SonosLikeList();
                               MainPage.MainFrameLayout.AddChidren(sonosLikeList);
                               sonosLikeList.Show(sonosMusic);

                           });
                       });


                   };

                // One handler serves text, arrow and icon, so the row acts as one target; each tap
                // creates a fresh page instance.
                button_Musiclike.MouseUpEventHandler += sonosMyListBtn_MouseDownEventHandler;
                button_Next.MouseUpEventHandler += sonosMyListBtn_MouseDownEventHandler;
                button_luffyIcon.MouseUpEventHandler += sonosMyListBtn_MouseDownEventHandler;


            }

            {
                //一行歌單列表
                var rowLayout = new RowLayout() { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
                verticalScrolViewLayout.AddChidren(rowLayout) ;

                var button_luffyIcon = new Button()
                {
                    Width = Application.GetRealWidth(61),
                    Height = Application.GetRealHeight(81),
                    UnSelectedImagePath = "MusicIcon/mylist.png",
                    TextAlignment = TextAlignment.CenterLeft,
                    X = Application.GetRealWidth(30),
                    Gravity = Gravity.Left | Gravity.CenterVertical
                };
                rowLayout.AddChidren(button_luffyIcon) ;

                var button_Musiclist = new Button()
                {
                    Height = Application.GetRealHeight(100),
                    TextID = MyInternationalizationString.Musiclist,
                    TextAlignment = TextAlignment.CenterLeft,
                    X = Application.GetRealWidth(130),
                    Gravity = Gravity.Left | Gravity.CenterVertical,
                    TextColor = SkinStyle.Current.MusicTextColor
                };

                rowLayout.AddChidren(button_Musiclist) ;

                var button_Next = new Button()
                {
                    Width = Application.GetRealWidth(87),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "MusicIcon/Next.png",
                    SelectedImagePath = "MusicIcon/NextSelecte.png",
                    X = Application.GetRealWidth(550),
                    Gravity = Gravity.Left | Gravity.CenterVertical
                };
                rowLayout.AddChidren(button_Next) ;

                //選擇顯示列表
                EventHandler<MouseEventArgs> sonosMyListBtn_MouseDownEventHandler = (sender, e) =>
                   {
                       MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                       Task.Run(() =>
                       {
                           Application.RunOnMainThread(() =>
                           {
                               MainPage.Loading.Hide();
                               // Despite the variable name, this row opens SonosMyList, the
                               // playlist page defined below.
                               var sonosLikeList = new SonosMyList();
                               MainPage.MainFrameLayout.AddChidren(sonosLikeList);
                               sonosLikeList.Show(sonosMusic);

                           });
                       });


                   };

                button_Musiclist.MouseUpEventHandler += sonosMyListBtn_MouseDownEventHandler;
                button_Next.MouseUpEventHandler += sonosMyListBtn_MouseDownEventHandler;
            }

            {
                //一行本地音乐
                var rowLayout = new RowLayout() { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
                verticalScrolViewLayout.AddChidren(rowLayout) ;

                var button_luffyIcon = new Button()
                {
                    Width = Application.GetRealWidth(61),
                    Height = Application.GetRealHeight(81),
                    UnSelectedImagePath = "MusicIcon/musicMusic.png",
                    SelectedImagePath = "MusicIcon/HomepageMusicSelected.png",
                    TextAlignment = TextAlignment.CenterLeft,
                    X = Application.GetRealWidth(30),
                    Gravity = Gravity.Left | Gravity.CenterVertical
                };
                rowLayout.AddChidren(button_luffyIcon) ;

                var button_Musicmusic = new Button()
                {
                    Height = Application.GetRealHeight(100),
                    TextID = MyInternationalizationString.Musicmusic,
                    TextAlignment = TextAlignment.CenterLeft,
                    X = Application.GetRealWidth(130),
                    TextColor = SkinStyle.Current.MusicTextColor
                };

                rowLayout.AddChidren(button_Musicmusic) ;

                var button_Next = new Button()
                {
                    Width = Application.GetRealWidth(87),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "MusicIcon/Next.png",
                    SelectedImagePath = "MusicIcon/NextSelecte.png",
                    X = Application.GetRealWidth(550)
                };
                rowLayout.AddChidren(button_Next) ;

                //選擇顯示列表
                EventHandler<MouseEventArgs> sonosMyListBtn_MouseDownEventHandler = (sender, e) =>
                   {
                       MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                       Task.Run(() =>
                       {
                           Application.RunOnMainThread(() =>
                           {
                               MainPage.Loading.Hide();
                               // Local music opens with the same SonosMusic object as the other
                               // two rows.
                               var sonosLocal = new SonosLocal();
                               MainPage.MainFrameLayout.AddChidren(sonosLocal);
                               sonosLocal.Show(sonosMusic);

                           });
                       });


                   };

                button_Musicmusic.MouseUpEventHandler += sonosMyListBtn_MouseDownEventHandler;
                button_Next.MouseUpEventHandler += sonosMyListBtn_MouseDownEventHandler;
                button_luffyIcon.MouseUpEventHandler += sonosMyListBtn_MouseDownEventHandler;
            }
          
        }
    }

    /// <summary>
    /// Page listing saved playlists. Each time Show runs it refills sonosMusic.SonosMyList from the
    /// gateway and builds one row per non-empty playlist.
    /// </summary>
    public class SonosMyList : FrameLayout
    {
        public void Show(SonosMusic sonosMusic) {

            this.AddChidren(new Button() { Height = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout }) ;
            var frameLayoutTop = new FrameLayout() { Height = Application.GetRealHeight(90), Y = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout };
            this.AddChidren(frameLayoutTop) ;

            var Button_back = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };
           
            frameLayoutTop.AddChidren(Button_back) ;
            Button_back.MouseDownEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
            };

            var Button_SonosLikeList = new Button() { Width = Application.GetRealWidth(200), Height = Application.GetRealHeight(150), TextID = MyInternationalizationString.MusicMylist, TextSize= 15, X = Application.GetRealWidth(200), Gravity = Gravity.Left | Gravity.CenterVertical };
            frameLayoutTop.AddChidren(Button_SonosLikeList) ;

            // The scroll view itself is placed at Y=126 with a fixed dark background, instead of
            // sitting inside a content frame as on the menu page.
            var verticalScrolViewLayout = new VerticalScrolViewLayout() { Height = Application.GetRealHeight(Application.DesignHeight - 126), Y = frameLayoutTop.Bottom, BackgroundColor = 0XFF2F2F2F };
            this.AddChidren(verticalScrolViewLayout) ;

            // Indicator started without text; it is hidden in the finally block below, whether the
            // load succeeds, fails or finds nothing.
            MainPage.Loading.Start();
            // Clearing first discards lists from a previous load, so the rows reflect only this
            // read.
            sonosMusic.SonosMyList.Clear();
            Task.Run(() =>
            {
                try
                {

                    // A null result returns early, but the finally block still runs and builds
                    // rows from the empty collection, leaving the page blank.
                    var listJson = SuperGateWay.Control.getsonosMyList();
                    if (listJson == null) return;
                    foreach (var name in listJson) {
                        // Per-item try with an empty catch: a list whose read or JSON parse throws
                        // is skipped, and the loop moves on to the next name.
                        try
                        {
                            // The '.json' extension is stripped before asking for that list's
                            // songs; a name 'Party.json' is requested as 'Party'.
                            var listifonJson = SuperGateWay.Control.getsonosMySongs(name.Replace(".json", ""));
                            if (listifonJson != null)
                            {
                                var item = JsonConvert.DeserializeObject<listifon>(listifonJson);
                                if (item != null)
                                {
                                    // Lists with zero songs get no row. A null songitems throws
                                    // here and the catch above drops that list as well.
                                    if (item.songitems.Count == 0)
                                    {
                                       
                                        continue;
                                    }
                                        
                                    // Items are added on the background thread; the UI reads the
                                    // collection only in finally, after the loop has ended.
                                    sonosMusic.SonosMyList.Add(item);
                                }
                                   
                            }


                        }
                        catch { }
                    }
                }
                catch { return; }
                finally
                {
                    // finally runs after success, after the early return and after the outer
                    // catch. The indicator is hidden each time, and rows are built from whatever
                    // lists were collected before any failure.
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();

                        for (int i = 0; i < sonosMusic.SonosMyList.Count; i++)
                        {
                            var rowLayout = new RowLayout() { Height = Application.GetRealHeight(100) };
                            verticalScrolViewLayout.AddChidren(rowLayout) ;

                            var Button_listName = new Button()
                            {
                                Height = Application.GetRealHeight(100),
                                TextAlignment = TextAlignment.CenterLeft,
                                X = Application.GetRealWidth(30),
                                Gravity = Gravity.Left | Gravity.CenterVertical,
                                TextColor = SkinStyle.Current.MusicTextColor,
                                Text = sonosMusic.SonosMyList[i].listname
                            };
                            // The playlist object rides on the button's Tag; the tap handler reads
                            // it back from there rather than indexing SonosMyList.
                            Button_listName.Tag = sonosMusic.SonosMyList[i];
                            rowLayout.AddChidren(Button_listName);

                            var Button_luffyNext = new Button()
                            {
                                Width = Application.GetRealWidth(87),
                                Height = Application.GetRealHeight(100),
                                UnSelectedImagePath = "MusicIcon/Next.png",
                                SelectedImagePath = "MusicIcon/NextSelecte.png",
                                X = Application.GetRealWidth(550),
                                Gravity = Gravity.Left | Gravity.CenterVertical
                            };
                            rowLayout.AddChidren(Button_luffyNext) ;

                            //選擇顯示列表
                            EventHandler<MouseEventArgs> sonosMyListBtn_MouseDownEventHandler = (sender, e) =>
                            {
                                // Opens the song page for this row, passing the Tag as a listifon
                                // and the button text as the page title.
                                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                                Task.Run(() =>
                                {
                                    Application.RunOnMainThread(() =>
                                    {
                                        MainPage.Loading.Hide();
                                        var sonosMyListMusic = new SonosMyListMusic();
                                        MainPage.MainFrameLayout.AddChidren(sonosMyListMusic);
                                        sonosMyListMusic.Show(sonosMusic, Button_listName.Tag as listifon, Button_listName.Text);
                                    });
                                });


                            };
                            // Row, name and arrow share one handler, so a tap anywhere on the row
                            // opens the playlist.
                            rowLayout.MouseUpEventHandler += sonosMyListBtn_MouseDownEventHandler;
                            Button_listName.MouseUpEventHandler += sonosMyListBtn_MouseDownEventHandler;
                            Button_luffyNext.MouseUpEventHandler += sonosMyListBtn_MouseDownEventHandler;
                        }
                    });
                }

            });

        }


    }


    /// <summary>
    /// Song page for one playlist. Besides building rows, it owns two background threads: one
    /// refreshes the now-playing highlight every second and one downloads missing cover images.
    /// </summary>
    public class SonosMyListMusic : FrameLayout
    {
        /// <summary>
        /// Kept as a field so the highlight thread can walk the rows after Show returns.
        /// </summary>
        VerticalScrolViewLayout verticalScrolViewLayout;
        System.Threading.Thread updateSelectedMusicThread;
        System.Threading.Thread readImageThread;
        /// <summary>
        /// Icon buttons whose album and artist images were not found locally. Show fills it and
        /// readImage consumes it; 100 is only an initial capacity, not a limit.
        /// </summary>
        List<Button> buttonList=new List<Button>(100);
        /// <summary>
        /// The page is detached first, which ends the highlight loop at its next check of Parent.
        /// Abort is then tried on both threads. Where Thread.Abort is unsupported, the
        /// PlatformNotSupportedException is swallowed and the download thread finishes its loop on
        /// its own.
        /// </summary>
        public override void RemoveFromParent()
        {
            base.RemoveFromParent();
            if (readImageThread != null && readImageThread.IsAlive) try { readImageThread.Abort(); } catch (System.PlatformNotSupportedException) { }
            if (updateSelectedMusicThread != null && updateSelectedMusicThread.IsAlive) try { updateSelectedMusicThread.Abort(); } catch (System.PlatformNotSupportedException) { }
        }
        /// <summary>
        /// Builds the header and one row per song, calls eventsend, then starts the highlight and
        /// image threads. Those start last because they read verticalScrolViewLayout and
        /// buttonList, which must already be filled.
        /// </summary>
        public void Show(SonosMusic sonosMusic, listifon songlist ,string name) {
            

            this.AddChidren(new Button() { Height = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout }) ;
            var frameLayoutTop = new FrameLayout() { Height = Application.GetRealHeight(90), Y = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout };
            this.AddChidren(frameLayoutTop) ;

            var Button_back = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };
            frameLayoutTop.AddChidren(Button_back) ;
            Button_back.MouseDownEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
            };

            // Title text is the playlist name handed in by SonosMyList.
            var Button_SonosLikeList = new Button() {  Width= Application.GetRealWidth(200), Height = Application.GetRealHeight(150), Text = name, X = Application.GetRealWidth(200), Gravity = Gravity.Left | Gravity.CenterVertical };
            frameLayoutTop.AddChidren(Button_SonosLikeList) ;

            verticalScrolViewLayout = new VerticalScrolViewLayout() 
            {
                Width=LayoutParams.MatchParent,
                Height =Application.GetRealHeight(Application.DesignHeight - 126), 
                Y = frameLayoutTop.Bottom, BackgroundColor = 0XFF2F2F2F };
            this.AddChidren(verticalScrolViewLayout) ;


            // The same eventsend call with 34 and songlist.id is made again in the tap handler
            // below, after the play page opens.
            sonosMusic.eventsend(sonosMusic, 34, songlist.id);
            // Drops icons queued by an earlier Show on this instance before queuing new ones.
            buttonList.Clear();
            for (var i = 0; i < songlist.songitems.Count; i++) { 

                var song = songlist.songitems[i];
                var rowmusic = new RowLayout() { Height = Application.GetRealHeight(100) };
                verticalScrolViewLayout.AddChidren(rowmusic);

                // The icon is child 0 and the name button child 1 of each row; updateSelectedMusic
                // depends on that order to find the name.
                var Button_icon = new Button()
                {
                    Width = Application.GetRealWidth(61),
                    Height = Application.GetRealHeight(61),
                    X = Application.GetRealWidth(20),
                    Gravity = Gravity.Left | Gravity.CenterVertical,
                    Radius = (uint)(Application.GetRealHeight(4)),
                    UnSelectedImagePath = "MusicIcon/musicplay1.png"
                };
                rowmusic.AddChidren(Button_icon) ;

                // Cached files are looked up as this prefix plus the album or artist name; album
                // 'Blue' gives 'MusicImage/AlbumArtistImage_Blue'.
                var AlbumArtistImagePath = $"MusicImage/AlbumArtistImage_";

                // Keeps only the part before the first '/', so 'A/B' becomes 'A'. This writes back
                // into the song object, and the trimmed artist is used for lookup, tags and
                // subtitle.
                song.artist = song.artist.Split('/')[0];

                //專輯圖片
                if (FileUtils.Exists(AlbumArtistImagePath + song.album))
                {
                    Button_icon.UnSelectedImagePath = AlbumArtistImagePath + song.album;
                }
                //歌手圖片
                else if (FileUtils.Exists(AlbumArtistImagePath + song.artist))
                {
                    Button_icon.UnSelectedImagePath = AlbumArtistImagePath + song.artist;
                }
                //没有圖片则从網絡下載
                else
                {
                    // Only when neither file exists is the button tagged with album and artist and
                    // queued for readImage to download.
                    Button_icon.UnSelectedImagePath = "MusicIcon/musicplay1.png";
                    Button_icon.AddTag("Album", song.album);
                    Button_icon.AddTag("Artist", song.artist);
                    buttonList.Add(Button_icon);
                }

                var Button_name = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),
                    Text = song.name,
                    TextAlignment = TextAlignment.TopLeft,
                    X = Application.GetRealWidth(100),
                    TextColor=SkinStyle.Current.MusicTextColor
                };

                rowmusic.AddChidren(Button_name) ;

                // Subtitle reads 'artist-album', built from the trimmed artist.
                var Button_ArtistName = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),
                    Text = song.artist + "-" + song.album,
                    TextAlignment = TextAlignment.Center,
                    X = Application.GetRealWidth(100),
                    Y = Button_name.Bottom,
                    TextColor = SkinStyle.Current.MusicArtistTextColor
                };

                rowmusic.AddChidren(Button_ArtistName) ;

                EventHandler<MouseEventArgs> musicAction = (sender, e) =>
                {

                    // The tapped row is coloured at once, before the page switch is queued.
                    rowmusic.BackgroundColor = 0XFFFE5E00;

                    //发送播放列表
                    Task.Run(() =>
                    {

                        Application.RunOnMainThread(() =>
                        {

                            // If this page is the parent's last child, each removal shifts later
                            // indices, so the three calls remove the three children directly
                            // beneath it. With six children and this page at index 5, they remove
                            // original indices 2, 3 and 4.
                            this.Parent.RemoveAt(this.Parent.ChildrenCount - 4);
                            this.Parent.RemoveAt(this.Parent.ChildrenCount - 3);
                            this.Parent.RemoveAt(this.Parent.ChildrenCount - 2);
                            // This calls the override above, so both background threads are
                            // stopped as the page leaves.
                            this.RemoveFromParent();
                            var sonosPlay = new SonosPlay();
                            MainPage.MainFrameLayout.AddChidren(sonosPlay);
                            sonosPlay.Show(sonosMusic);



                            // eventsend is repeated off the main thread once the play page is
                            // shown.
                            Task.Run(() =>
                            {
                                sonosMusic.eventsend(sonosMusic, 34, songlist.id);

                            });
                        });
                    });
                };
                // Row, icon, subtitle and name share the handler, so any tap on the row starts the
                // switch.
                rowmusic.MouseUpEventHandler += musicAction;
                Button_icon.MouseUpEventHandler += musicAction;
                Button_ArtistName.MouseUpEventHandler += musicAction;
                Button_name.MouseUpEventHandler += musicAction;
            }

            // Both threads start after the loop, so all rows and queued icons exist when they
            // first run.
            updateSelectedMusic(sonosMusic);
            readImage();

        }

        /// <summary>
        /// Compares each row's name with sonosPlayStatus.songName and colours matches orange,
        /// resetting the rest. Matching is by text, so two songs with the same name are both
        /// highlighted.
        /// </summary>
        void updateSelectedMusic(SonosMusic sonosMusic) {
            updateSelectedMusicThread = new System.Threading.Thread(() =>
            {
                // Parent becomes null after RemoveFromParent, so the loop stops at its next check;
                // at most one more update is posted.
                while (this.Parent != null)
                {
                    System.Threading.Thread.Sleep(1000);
                    Application.RunOnMainThread(() =>
                    {
                        // Any exception, such as a null play status or a row without a Button at
                        // child 1, is swallowed, and the next tick tries again.
                        try
                        {
                            for (var i = 0; i < verticalScrolViewLayout.ChildrenCount; i++)
                            {
                                // Relies on every child being a RowLayout whose child 1 is the
                                // name button, as built in Show.
                                var btn = ((verticalScrolViewLayout.GetChildren(i) as RowLayout).GetChildren(1) as Button);
                                if (sonosMusic.sonosPlayStatus.songName == btn.Text)
                                {
                                    btn.TextColor = 0xFFFE5E00;
                                }
                                else
                                {
                                    btn.TextColor = SkinStyle.Current.MusicTextColor;
                                }
                            }

                        }
                        catch { }

                    });

                }
            });
            updateSelectedMusicThread.Start();
        }


        /// <summary>
        /// Walks buttonList once on its own thread, asking FileUtils.DownLoadImageFormBaidu for an
        /// image by album and artist. Each non-null path replaces that button's icon on the main
        /// thread; there is no retry.
        /// </summary>
        void readImage()
        {
            readImageThread = new System.Threading.Thread(() =>
            {


                // Downloads run one after another, so icons are replaced in row order.
                for (int i = 0; i < buttonList.Count; i++)
                {
                    var button = buttonList[i];

                    var Album = button.GetTagByKey("Album");
                    var Artist = button.GetTagByKey("Artist");
                    // Skips only when both names are empty; one non-empty name is enough to try a
                    // download.
                    if (Album.ToString() == "" && Artist.ToString() == "") continue;


                    var filePath = FileUtils.DownLoadImageFormBaidu(Album.ToString(), Artist.ToString());
                    // A null path means no image was obtained, and the default icon stays.
                    if (filePath != null)
                    {
                        Application.RunOnMainThread(() =>
                        {
                            // button is declared inside the loop, so each posted update targets
                            // its own row's icon.
                            button.UnSelectedImagePath = filePath;
                        });
                    }

                }

            });
            readImageThread.Start();
        }
    }
}
