/*
 * Builds a scrolling page for one level of a Tidal browse result: the entries in
 * Tidal.TempMusicInfoList whose Tag matches the given path, with folders listed first and tracks
 * after them. Tapping a folder calls Tidal.ReadPlayList. One of its callbacks opens A31TidalLogin;
 * the other stacks another A31PlayListPage for the returned path. Tapping a track unwinds the
 * stacked list pages and three more top children of MainFrameLayout, opens A31PlayMusicPage, and
 * passes the track and the whole track list to A31NewPage.tidalpushList. Meanwhile a background
 * loop resolves each track's real URL until the page is removed.
 */
using Shared;
using SmartHome.UI.SimpleControl.Phone.Music;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
    class A31PlayListPage : FrameLayout
    {
        /// <summary>
        /// Raised once the page leaves its parent. The background URL loop at the end of Show
        /// checks it before each track, so closing the page stops further lookups.
        /// </summary>
        bool isExit = false;
        /// <summary>
        /// Removal goes through this override, whether it comes from the close button, a folder
        /// callback or the unwinding loop of a track tap, so isExit is set in each case.
        /// </summary>
        public override void RemoveFromParent()
        {
            base.RemoveFromParent();
            isExit = true;
        }
        /// <summary>
        /// path picks which entries of TempMusicInfoList belong on this page, and listname becomes
        /// the upper-cased title, so it must not be null. Show builds every view once and should be
        /// called only once per instance.
        /// </summary>
        public void Show(string path, string listname)
        {
            // A 36-unit strip in the header colour fills the top, which is why the header below
            // starts at Y 36.
            AddChidren(new Button
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            });


            FrameLayout top = new FrameLayout
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout

            };
            AddChidren(top);

            var titlename = new Button
            {
                Text = listname.ToUpper(),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            top.AddChidren(titlename);
            var jump = new Button
            {
                Width = Application.GetMinRealAverage(60),
                Height = Application.GetMinRealAverage(80),
                X = Application.GetRealWidth(535),
                Gravity = Gravity.Left | Gravity.VerticalCenter,
                UnSelectedImagePath = "MusicIcon/seekdevice.png"
            };
            jump.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
            {
            };

            var close = new Button
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.Left | Gravity.VerticalCenter,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };
            top.AddChidren(close);
            // Closing happens on mouse down rather than mouse up, and through the override it also
            // ends the URL loop.
            close.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };

            // The list fills whatever is left below the 36-unit strip and the 100-unit header. If
            // DesignHeight were 1136, it would get GetRealHeight(1000).
            var list = new VerticalScrolViewLayout
            {
                Y = top.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 36 - 100),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout
            };
            AddChidren(list);
            // Tag is compared through ToString, so every entry in the shared list needs a non-null
            // Tag. Entries belonging to other paths are left out.
            var playlists = Shared.SimpleControl.Phone.Music.Tidal.TempMusicInfoList.FindAll(obj => obj.Tag.ToString() == path && obj.IsDirectory);
            foreach (var item in playlists)
            {
                var row = new RowLayout
                {
                    Height = Application.GetRealHeight(100),
                    LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                };
                list.AddChidren(row);
                var playlistCover = new Button
                {
                    Width = Application.GetRealWidth(80),
                    Height = Application.GetRealHeight(70),
                    X = Application.GetRealWidth(30),
                    Gravity = Gravity.Left | Gravity.VerticalCenter,
                    Radius = (uint)Application.GetRealHeight(4),
                    UnSelectedImagePath = File.Exists(item.Image) ? item.Image : "MusicIcon/musicplay1.png"
                };
                row.AddChidren(playlistCover);
                var btnPlaylist = new Button
                {
                    Height = Application.GetRealHeight(100),
                    Width = Application.GetRealWidth(400),
                    Text = item.Title,
                    TextAlignment = TextAlignment.VCenter | TextAlignment.Left,
                    X = Application.GetRealWidth(130),
                    Tag = item.URL,
                    TextColor = SkinStyle.Current.MusicTextColor
                };
                row.AddChidren(btnPlaylist);
                var download = new Button
                {
                    Width = Application.GetRealWidth(87),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "MusicIcon/Next.png",
                    TextAlignment = TextAlignment.VCenter | TextAlignment.Left,
                    X = Application.GetRealWidth(550),
                    Gravity = Gravity.Left | Gravity.VerticalCenter
                };
                row.AddChidren(download);
                // One handler is shared by the cover, the title and the arrow button, so any of
                // them opens the folder by its ID. The foreach variable is fresh on each pass, so
                // each handler captures its own item and btnPlaylist.
                EventHandler<MouseEventArgs> onPlaylistClick = (sender, e) =>
                {
                    Shared.SimpleControl.Phone.Music.Tidal.ReadPlayList(item.ID,
                        () =>
                        {
                            // Both callbacks switch to the main thread before touching views and
                            // hide the shared Loading indicator first.
                            Application.RunOnMainThread(() =>
                            {
                                Shared.SimpleControl.MainPage.Loading.Hide();
                                // The parameterless callback drops this page before showing the
                                // login page on MainFrameLayout.
                                RemoveFromParent();
                                var a31TidalLogin = new A31TidalLogin();
                                Shared.SimpleControl.MainPage.MainFrameLayout.AddChidren(a31TidalLogin);
                                a31TidalLogin.Show(A31MusicModel.Current);
                            });
                        },
                        (p) =>
                        {
                            Application.RunOnMainThread(() =>
                            {
                                Shared.SimpleControl.MainPage.Loading.Hide();
                                // The callback that receives a path keeps this page and stacks a
                                // new one above it, titled with the tapped row's text. Nested
                                // folders therefore pile up as consecutive A31PlayListPage
                                // children.
                                var a31TidalCoverPage = new A31PlayListPage();
                                Shared.SimpleControl.MainPage.MainFrameLayout.AddChidren(a31TidalCoverPage);
                                a31TidalCoverPage.Show(p, btnPlaylist.Text);
                            });
                        });
                };
                download.MouseUpEventHandler += onPlaylistClick;
                btnPlaylist.MouseUpEventHandler += onPlaylistClick;
                playlistCover.MouseUpEventHandler += onPlaylistClick;
            }
            // The same path filter, keeping only non-folders. This list is rendered here and also
            // passed whole to tidalpushList and to the URL loop.
            var trackList = Shared.SimpleControl.Phone.Music.Tidal.TempMusicInfoList.FindAll(obj => obj.Tag.ToString() == path && !obj.IsDirectory);
            foreach (var item in trackList)
            {
                var row = new RowLayout
                {
                    Height = Application.GetRealHeight(100),
                    LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                };
                list.AddChidren(row);
                var details = new Button
                {
                    Width = Application.GetRealWidth(61),
                    Height = Application.GetRealHeight(61),
                    X = Application.GetRealWidth(20),
                    Gravity = Gravity.Left | Gravity.VerticalCenter,
                    Radius = (uint)Application.GetRealHeight(4),
                    UnSelectedImagePath = File.Exists(item.Image) ? item.Image : "MusicIcon/musicplay1.png",
                    Tag = item
                };
                row.AddChidren(details);
                var listmusic = new Button
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),
                    Text = item.Title,
                    TextAlignment = TextAlignment.VCenter | TextAlignment.Right,
                    X = Application.GetRealWidth(100),
                    Tag = item,
                    TextColor = SkinStyle.Current.MusicTextColor
                };
                row.AddChidren(listmusic);
                var artist = new Button
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),
                    TextAlignment = TextAlignment.Center,
                    X = Application.GetRealWidth(100),
                    Y = listmusic.Bottom,
                    Text = item.Artist,
                    Tag = item,
                    TextColor = SkinStyle.Current.MusicArtistTextColor
                };
                row.AddChidren(artist);
                // The row is highlighted at once with an opaque orange ARGB value, and the page
                // switch follows.
                EventHandler<MouseEventArgs> onMusicClick = (sender, e) =>
                {
                    row.BackgroundColor = 0xFFFE5E00;
                    // The background task only posts straight back to the main thread, so the
                    // switch runs after the current touch event has returned.
                    Task.Run(() =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            // Walking down from the topmost child, consecutive A31PlayListPage
                            // children are removed until another type is met. With children [X, Y,
                            // Z, P1, P2], it removes P2 and P1 and stops at Z.
                            for (int i = Shared.SimpleControl.MainPage.MainFrameLayout.ChildrenCount - 1; 0 <= i; i--)
                            {
                                var child = Shared.SimpleControl.MainPage.MainFrameLayout.GetChildren(i);
                                if (child.GetType() != typeof(A31PlayListPage)) break;
                                child.RemoveFromParent();
                            }

                            // Next, the three topmost remaining children are removed whatever
                            // their type, which in the example are Z, Y and X.
                            Shared.SimpleControl.MainPage.MainFrameLayout.RemoveAt(Shared.SimpleControl.MainPage.MainFrameLayout.ChildrenCount - 1);
                            Shared.SimpleControl.MainPage.MainFrameLayout.RemoveAt(Shared.SimpleControl.MainPage.MainFrameLayout.ChildrenCount - 1);
                            Shared.SimpleControl.MainPage.MainFrameLayout.RemoveAt(Shared.SimpleControl.MainPage.MainFrameLayout.ChildrenCount - 1);
                            var a31PlayMusicPage = new Shared.SimpleControl.Phone.Music.A31PlayMusicPage();
                            Shared.SimpleControl.MainPage.MainFrameLayout.AddChidren(a31PlayMusicPage);

                            // The player page starts with an empty list, and its title is then
                            // taken from the tapped row.
                            a31PlayMusicPage.Show(new List<MusicInfo>());
                            A31MusicModel.Current.A31PlayStatus.Title = listmusic.Text;
                            Task.Run(() =>
                            {
                                // The tapped track and the full track list are handed over on
                                // another background task, keeping that work off the main thread.
                                A31NewPage.tidalpushList(listmusic.Tag as MusicInfo, trackList);
                            });
                        });
                    });
                };

                details.MouseUpEventHandler += onMusicClick;
                listmusic.MouseUpEventHandler += onMusicClick;
                artist.MouseUpEventHandler += onMusicClick;
            }
            // Real URLs are resolved one track at a time in list order, with isExit checked before
            // each. A lookup already running when the page closes still finishes.
            Task.Run(() =>
            {
                for (int i = 0; i < trackList.Count; i++)
                {
                    if (isExit)
                    {
                        return;
                    }
                    Shared.SimpleControl.Phone.Music.Tidal.ReadRealUrl(trackList[i]);
                }
            });

        }
    }
}
