/*
 * Shows one level of a Tidal listing taken from Tidal.TempMusicInfoList. Entries whose Tag matches
 * the given key are drawn as folder rows first and then as track rows, under a fixed header with a
 * back button. Tapping a folder asks Tidal.ReadPlayList for that folder's "/tracks" path;
 * depending on which callback runs, it either stacks a new A31GenresListPage on top or replaces
 * this page with A31TidalLogin. Tapping a track pops every stacked genre page, opens
 * A31PlayMusicPage and passes the tapped track and this page's track list to
 * A31NewPage.tidalpushList on a background task. Meanwhile a background task feeds each track to
 * Tidal.ReadRealUrl until the page is removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared;
using Shared.Net;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone.Music;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
    class A31GenresListPage : FrameLayout
    {
        /// <summary>
        /// Set by RemoveFromParent and read by the background loop at the end of Show. Once it is
        /// true the loop stops at its next iteration, and any tracks not yet reached are not passed
        /// to ReadRealUrl.
        /// </summary>
        bool isExit = false;
        /// <summary>
        /// Detaches the page first and then raises isExit so that the background loop started by
        /// Show ends. The back button, the login-page callback and the track-tap cleanup loop all
        /// come through here.
        /// </summary>
        public override void RemoveFromParent()
        {
            base.RemoveFromParent();
            isExit = true;
        }

        /// <summary>
        /// str is the Tag value used to select entries from Tidal.TempMusicInfoList, and listname
        /// is the header title, shown upper-cased, so listname must not be null. Each call adds all
        /// views again.
        /// </summary>
        public void Show(string str, string listname)
        {

            // Top strip of 36 design units, sitting above the 100-unit header frame placed at Y =
            // 36.
            AddChidren(new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            });

            var f1 = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            };
            AddChidren(f1);

            var t = new Button()
            {
                Text = listname.ToUpper(),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            f1.AddChidren(t);

            Button devBtn = new Button()
            {
                Width = Application.GetMinRealAverage(60),
                Height = Application.GetMinRealAverage(80),
                X = Application.GetRealWidth(535),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/seekdevice.png"
            };
            devBtn.MouseUpEventHandler += (sender, e) =>
            {
               
            };

            Button backBtn = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };
            f1.AddChidren(backBtn);
            backBtn.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };

            // The two header parts take 36 + 100 = 136 design units, so the scroll area starts at
            // the header's bottom and is DesignHeight - 136 tall to fill the rest of the screen.
            var allLayout = new VerticalScrolViewLayout()
            {
                Y = f1.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 136),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout
            };
            AddChidren(allLayout);


            // Directory entries with the matching Tag are listed first, and the second pass below
            // adds plain tracks. Tag.ToString() throws if any entry has a null Tag.
            foreach (var itemPlaylist in Tidal.TempMusicInfoList.FindAll(obj => obj.Tag.ToString() == str && obj.IsDirectory))
            {
                var row = new RowLayout()
                {
                    Height = Application.GetRealHeight(100),
                    LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                };

                allLayout.AddChidren(row);

                // The entry's Image is used only when it names an existing local file; otherwise
                // the default music icon is shown.
                var tu = new Button()
                {
                    Width = Application.GetRealWidth(80),
                    Height = Application.GetRealHeight(70),
                    X = Application.GetRealWidth(30),
                    Gravity = Gravity.CenterVertical,
                    Radius = (uint)Application.GetRealHeight(4),
                    UnSelectedImagePath = File.Exists(itemPlaylist.Image) ? itemPlaylist.Image : "MusicIcon/musicplay1.png"
                };

                row.AddChidren(tu);


                // Tag holds the folder's ID, which the click handler reads back to build the
                // request path.
                var btnPlaylist = new Button()
                {
                    Height = Application.GetRealHeight(100),
                    Width = Application.GetRealWidth(400),
                    Text = itemPlaylist.Title,
                    TextAlignment = TextAlignment.Left,
                    X = Application.GetRealWidth(140),
                    Tag = itemPlaylist.ID,
                    TextColor = SkinStyle.Current.MusicTextColor
                };


                row.AddChidren(btnPlaylist);

                var seekBtn = new Button()
                {
                    Width = Application.GetRealWidth(87),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "MusicIcon/Next.png",
                    TextAlignment = TextAlignment.Left,
                    X = Application.GetRealWidth(550),
                    Gravity = Gravity.CenterVertical
                };
                row.AddChidren(seekBtn);

                // Shared by the row's icon, title and arrow. It starts the loading indicator and
                // requests the folder ID plus "/tracks", so ID 42 gives "42/tracks". Both
                // callbacks are marshalled to the main thread. The first removes this page and
                // shows A31TidalLogin for A31MusicModel.Current. The second hides the indicator
                // and stacks a new A31GenresListPage keyed by the returned path and titled with
                // this row's text, leaving this page underneath it.
                EventHandler<MouseEventArgs> outloadgenresfun = (sender, e) =>
                {
                    Shared.SimpleControl.MainPage.Loading.Start(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.load));
                    Tidal.ReadPlayList(btnPlaylist.Tag.ToString() + "/tracks", () =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            RemoveFromParent();
                            A31TidalLogin tidalLogin = new A31TidalLogin();
                            Shared.SimpleControl.MainPage.MainFrameLayout.AddChidren(tidalLogin);
                            tidalLogin.Show(A31MusicModel.Current);
                        });
                    }, path =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            Shared.SimpleControl.MainPage.Loading.Hide();
                            A31GenresListPage ed = new A31GenresListPage();
                          
                            Shared.SimpleControl.MainPage.MainFrameLayout.AddChidren(ed);
                            ed.Show(path, btnPlaylist.Text);
                        });
                    });
                };
                seekBtn.MouseUpEventHandler += outloadgenresfun;
                btnPlaylist.MouseUpEventHandler += outloadgenresfun;
                tu.MouseUpEventHandler += outloadgenresfun;
            }

            // Non-directory entries with the same Tag. This list is both the queue handed to
            // tidalpushList on a tap and the work list of the background loop.
            List<MusicInfo> trackList = Tidal.TempMusicInfoList.FindAll(obj => obj.Tag.ToString() == str && !obj.IsDirectory);
            foreach (var music in trackList)
            {
                var row = new RowLayout()
                {
                    Height = Application.GetRealHeight(100),
                    LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                };
                allLayout.AddChidren(row);
                // All three track buttons carry the MusicInfo in Tag, but only the title button's
                // Tag is read when a row is tapped.
                var imageBtn = new Button()
                {
                    Width = Application.GetRealWidth(61),
                    Height = Application.GetRealHeight(61),
                    X = Application.GetRealWidth(20),
                    Gravity = Gravity.CenterVertical,
                    Radius = (uint)Application.GetRealHeight(4),
                    UnSelectedImagePath = File.Exists(music.Image) ? music.Image : "MusicIcon/musicplay1.png",
                    Tag = music
                };
                row.AddChidren(imageBtn);

                var listmusic = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),
                    Text = music.Title,
                    TextAlignment = TextAlignment.CenterVertical,
                    X = Application.GetRealWidth(100),
                    Tag = music,
                    TextColor = SkinStyle.Current.MusicTextColor
                };

                row.AddChidren(listmusic);

                var artist = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),
                    TextAlignment = TextAlignment.Left,
                    X = Application.GetRealWidth(100),
                    Y = listmusic.Bottom,
                    Text = music.Artist,
                    Tag = music,
                    TextColor = SkinStyle.Current.MusicArtistTextColor
                };

                row.AddChidren(artist);

                // Highlights the tapped row, then on the main thread walks MainFrameLayout's
                // children from the top down. It removes each A31GenresListPage and stops at the
                // first child of another type, so every drill-down page stacked by folder taps
                // goes at once. It then removes the three topmost children left, adds a fresh
                // A31PlayMusicPage shown with an empty list, sets the play status title and starts
                // the queue push.
                EventHandler<MouseEventArgs> mouseUpFunc = (sender, e) =>
                {
                    row.BackgroundColor = 0xFFFE5E00;
                    Task.Run(() =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            // Counting down keeps the index valid while children are removed from
                            // the top. For example, with 5 children where indices 3 and 4 are
                            // genre pages, it removes 4, then 3, and breaks at 2.
                            for (int i = Shared.SimpleControl.MainPage.MainFrameLayout.ChildrenCount - 1; 0 <= i; i--)
                            {
                                View item = Shared.SimpleControl.MainPage.MainFrameLayout.GetChildren(i);
                                if (item.GetType() != typeof(A31GenresListPage))
                                {
                                    break;
                                }
                                item.RemoveFromParent();
                            }

                            // Three more removals from the top; each call re-reads ChildrenCount,
                            // so it removes whatever child is last at that moment.
                            Shared.SimpleControl.MainPage.MainFrameLayout.RemoveAt(Shared.SimpleControl.MainPage.MainFrameLayout.ChildrenCount - 1);
                            Shared.SimpleControl.MainPage.MainFrameLayout.RemoveAt(Shared.SimpleControl.MainPage.MainFrameLayout.ChildrenCount - 1);
                            Shared.SimpleControl.MainPage.MainFrameLayout.RemoveAt(Shared.SimpleControl.MainPage.MainFrameLayout.ChildrenCount - 1);
                            var playPage = new Shared.SimpleControl.Phone.Music.A31PlayMusicPage();
                            Shared.SimpleControl.MainPage.MainFrameLayout.AddChidren(playPage);
                            playPage.Show(new List<MusicInfo>());

                            // The title comes straight from the tapped row, while the URL lookups
                            // and HTTP posts in tidalpushList run on a separate task, off the main
                            // thread.
                            A31MusicModel.Current.A31PlayStatus.Title = listmusic.Text;
                            Task.Run(() =>
                            {
                                // The MusicInfo stored in the title button's Tag is the track that
                                // tidalpushList starts playing from within trackList.
                                A31NewPage.tidalpushList(listmusic.Tag as MusicInfo, trackList);
                            });
                        });
                    });
                };
                imageBtn.MouseUpEventHandler += mouseUpFunc;
                listmusic.MouseUpEventHandler += mouseUpFunc;
                artist.MouseUpEventHandler += mouseUpFunc;
            }
            // Passes the page's tracks to ReadRealUrl one at a time in list order. isExit is
            // checked before each lookup, so removing the page stops further lookups, but a lookup
            // already running still finishes.
            Task.Run(() =>
            {
                for (int i = 0; i < trackList.Count; i++)
                {
                    if(isExit)
                    {
                        break;
                    }
                    Shared.SimpleControl.Phone.Music.Tidal.ReadRealUrl(trackList[i]);
                }
            });
        }
    }
}
