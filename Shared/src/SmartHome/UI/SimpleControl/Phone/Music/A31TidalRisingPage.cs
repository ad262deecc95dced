/*
 * Builds a page for one level of a Tidal listing cached in Tidal.TempMusicInfoList: entries whose
 * Tag string equals the given path are shown, directories first and tracks after. Tapping a
 * directory calls Tidal.ReadPlayList with the entry's ID. On the path callback, it stacks another
 * A31TidalRisingPage for the next level on MainPage.MainFrameLayout and leaves this one
 * underneath. The other callback replaces this page with A31TidalLogin. Tapping a track clears the
 * stacked pages, opens A31PlayMusicPage and pushes the tapped track with this level's track list
 * to A31NewPage.tidalpushList. A background task then resolves each track's real URL in order and
 * stops once isExit shows the page was removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Shared;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone.Music;
using Shared.SimpleControl.R;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
	class A31TidalRisingPage:FrameLayout
	{
        /// <summary>
        /// 当中断页面的时候
        /// </summary>
        bool isExit;
        /// <summary>
        /// Every way of leaving the page goes through this override and sets isExit after
        /// detaching. That includes the back button, the login callback and the track-tap loop,
        /// which calls it on each stacked instance.
        /// </summary>
        public override void RemoveFromParent()
        {
            base.RemoveFromParent();

            isExit = true;
        }

		/// <summary>
		/// path picks this level's entries by matching their Tag, and listname becomes the
		/// upper-cased header text.
		/// </summary>
		public void Show(string path,string listname)
        {
            this.AddChidren(new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            });

			FrameLayout top = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
				Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            };
            AddChidren(top);

            Button name = new Button()
            {
                Text = listname.ToUpper(),
                TextColor = SkinStyle.Current.MusicTextColor,
            };
            top.AddChidren(name);

            //搜索播放器
            Button seekdevice = new Button()
            {
                Width = Application.GetMinRealAverage(60),
                Height = Application.GetMinRealAverage(80),
                X = Application.GetRealWidth(535),
                Gravity = Shared.Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/seekdevice.png",
            };
            seekdevice.MouseUpEventHandler += (sender, e) =>
            {

            };

            Button buttonBack = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Shared.Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            top.AddChidren(buttonBack);
            buttonBack.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };

            // The height is the design height minus 136, which is the 36-unit status strip plus
            // the 100-unit top bar.
            VerticalScrolViewLayout middle = new VerticalScrolViewLayout()
            {
                Y = top.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 136),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout,
            };
            AddChidren(middle);

            // FindAll calls ToString on each entry's Tag, so every cached entry needs a non-null
            // Tag. A path with no matching entries leaves the list empty.
            foreach (var musicInfo in Tidal.TempMusicInfoList.FindAll((obj)=>obj.Tag.ToString() == path && obj.IsDirectory))
            {
                var row = new RowLayout()
                {
                    Height = Application.GetRealHeight(100),
                    LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
                };
                middle.AddChidren(row);


                //歌曲图标
                Button image = new Button()
                {
                    Width = Application.GetRealWidth(80),
                    Height = Application.GetRealHeight(70),
                    X = Application.GetRealWidth(30),
                    Gravity = Shared.Gravity.CenterVertical,
                    Radius = (uint)Application.GetRealHeight(4),
                    UnSelectedImagePath = File.Exists(musicInfo.Image) ? musicInfo.Image : "MusicIcon/musicplay1.png",
                };
                row.AddChidren(image);

                //歌曲列表
                    Button btnPlaylist = new Button()
                {
                    Height = Application.GetRealHeight(100),
                    Width = Application.GetRealWidth(400),
                    Text = musicInfo.Title,
                    TextAlignment = Shared.TextAlignment.CenterLeft,
                    X = Application.GetRealWidth(130),
                };

                btnPlaylist.Tag = musicInfo.URL;
                btnPlaylist.TextColor = SkinStyle.Current.MusicTextColor;
                row.AddChidren(btnPlaylist);

                //下一级
                Button buttonNext = new Button()
                {
                    Width = Application.GetRealWidth(87),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "MusicIcon/Next.png",
                    TextAlignment = Shared.TextAlignment.CenterLeft,
                    X = Application.GetRealWidth(550),
                    Gravity = Shared.Gravity.CenterVertical,
                };
                row.AddChidren(buttonNext);


                // Each directory row gets its own handler capturing musicInfo and btnPlaylist, so
                // the image, the title and the arrow button all open the same entry.
                EventHandler<MouseEventArgs> onTouchPlaylist = (sender,e)=> 
                {
                    // ReadPlayList receives the entry's ID and two callbacks. Both move to the
                    // main thread and hide the shared loading indicator before changing pages.
                    Tidal.ReadPlayList(musicInfo.ID, () =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            Shared.SimpleControl.MainPage.Loading.Hide();
                            RemoveFromParent();

                            // In this branch the page is removed first, and A31TidalLogin is then
                            // shown with the current music model.
                            var a31musics = new A31TidalLogin();
                            MainPage.MainFrameLayout.AddChidren(a31musics);
                            a31musics.Show(A31MusicModel.Current);
                        });
                    }, (p) =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            Shared.SimpleControl.MainPage.Loading.Hide();

                            // Here this page stays in MainFrameLayout, so the new level sits above
                            // it and its back button returns here. p becomes the child page's
                            // path, and the row's title becomes its header.
                            var a31musics = new A31TidalRisingPage();
                            MainPage.MainFrameLayout.AddChidren(a31musics);
                            a31musics.Show(p,btnPlaylist.Text);
                        });
                    });
                };

                buttonNext.MouseUpEventHandler += onTouchPlaylist;
                btnPlaylist.MouseUpEventHandler += onTouchPlaylist;
                image.MouseUpEventHandler += onTouchPlaylist;
            }

            // Track entries are collected once into listMusic, and that same list feeds the rows,
            // the play request and the URL loop below.
            List<MusicInfo> listMusic;
            listMusic = Tidal.TempMusicInfoList.FindAll((obj) => obj.Tag.ToString() == path && !obj.IsDirectory);
            for (int i = 0; i < listMusic.Count; i++)
            {
                var musicInfo = listMusic[i];
                var row = new RowLayout()
                {
                    Height = Application.GetRealHeight(100),
                    LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
                };

                middle.AddChidren(row);

                Button imagePlaylist = new Button()
                {
                    Width = Application.GetRealWidth(61),
                    Height = Application.GetRealHeight(61),
                    X = Application.GetRealWidth(20),
                    Gravity = Shared.Gravity.CenterVertical,
                    Radius = (uint)Application.GetRealHeight(4),
                };imagePlaylist.UnSelectedImagePath = File.Exists(musicInfo.Image) ? musicInfo.Image : "MusicIcon/musicplay1.png";
                imagePlaylist.Tag = musicInfo;
                row.AddChidren(imagePlaylist);

                Button listmusic = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),
                    Text = musicInfo.Title,
                    TextAlignment = Shared.TextAlignment.BottomLeft,
                    X = Application.GetRealWidth(100),
                };

                listmusic.Tag = musicInfo;
                listmusic.TextColor = SkinStyle.Current.MusicTextColor;
                row.AddChidren(listmusic);

                Button artistMusic = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),
                    TextAlignment = Shared.TextAlignment.TopLeft,
                    X = Application.GetRealWidth(100),
                    Y = listmusic.Bottom,
                    Text = musicInfo.Artist,
                };

                artistMusic.Tag = musicInfo;
                artistMusic.TextColor = SkinStyle.Current.MusicArtistTextColor;
                row.AddChidren(artistMusic);

                EventHandler<MouseEventArgs> onTouchPlaylist = (sender, e) =>
                {
                    row.BackgroundColor = 0xfffe5e00;
                    Task.Run(() =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            // Strips consecutive A31TidalRisingPage instances from the top of
                            // MainFrameLayout, so a chain of nested levels goes in one pass. Each
                            // removal runs the override above and sets that page's isExit.
                            for (int k = MainPage.MainFrameLayout.ChildrenCount - 1; 0 <= k; k--)
                            {
                                var v = MainPage.MainFrameLayout.GetChildren(k);
                                if (v.GetType() != typeof(A31TidalRisingPage))
                                {
                                    break;
                                }
                                v.RemoveFromParent();
                            }
                            // The three topmost remaining children are then removed, with the last
                            // index recomputed on each call. For example, with four children left
                            // they remove indices 3, 2 and 1.
                            MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                            MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                            MainPage.MainFrameLayout.RemoveAt((MainPage.MainFrameLayout.ChildrenCount - 1));

                            A31PlayMusicPage a31musicPage = new A31PlayMusicPage();
                            MainPage.MainFrameLayout.AddChidren(a31musicPage);
                            a31musicPage.Show(new System.Collections.Generic.List<MusicInfo>());

                            // The title in the shared play status comes from the row's text and is
                            // set after the play page has been shown.
                            A31MusicModel.Current.A31PlayStatus.Title = listmusic.Text;
                            Task.Run(() =>
                            {
                                A31NewPage.tidalpushList(listmusic.Tag as MusicInfo, listMusic);
                            });
                        });
                    });
                };

                imagePlaylist.MouseUpEventHandler += onTouchPlaylist;
                listmusic.MouseUpEventHandler += onTouchPlaylist;
                artistMusic.MouseUpEventHandler += onTouchPlaylist;
            }

            // Runs on a pool thread alongside the UI and reads isExit before each track, so
            // leaving the page stops it at the next item. A ReadRealUrl call that is already
            // running is not interrupted.
            Task.Run(() => 
            {
                for (int i = 0; i < listMusic.Count; i++)
                {
                    if(isExit)
                    {
                        return;
                    }
                    Tidal.ReadRealUrl(listMusic[i]);
                }
            });
        }
    }
}
