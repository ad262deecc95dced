/*
 * Builds a full-screen page listing the tracks in A31MusicModel.Current.TidalLikelist, one row per
 * track, below a header bar with the upper-cased list name and a back button. The image, title and
 * artist buttons of a row share one tap handler. That handler highlights the row, clears pages off
 * MainPage.MainFrameLayout, shows a new A31PlayMusicPage, and hands the tapped track and the whole
 * like-list to A31NewPage.tidalpushList on a background task. Each row's right-side delete button
 * removes its track from the shared like-list and then calls A31MusicModel.Save. Each call to Show
 * appends another full set of children to the page.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Shared;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone.Music;
using Shared.SimpleControl.R;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
    class A31TidalMymusic : FrameLayout
    {
        /// <summary>
        /// A null listname throws NullReferenceException at the ToUpper call, and by then the
        /// status strip and the top bar have already been added.
        /// </summary>
        public void Show(string listname)
        {
            AddChidren(new Button()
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
            // the 100-unit top bar, so the three parts together fill the design height.
            VerticalScrolViewLayout middle = new VerticalScrolViewLayout()
            {
                Y = top.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 136),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout,
            };
            AddChidren(middle);


            // Rows are built from TidalLikelist as it stands when Show runs. Later changes to the
            // list only show up here through a delete button, which removes its own row.
            foreach (var music in A31MusicModel.Current.TidalLikelist)
            {
                //列表中的每一行的布局
                var row = new RowLayout()
                {
                    Height = Application.GetRealHeight(100),
                    LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
                };
                middle.AddChidren(row);
                //歌曲图标
                Button imagePlaylist = new Button()
                {
                    Width = Application.GetRealWidth(61),
                    Height = Application.GetRealHeight(61),
                    X = Application.GetRealWidth(20),
                    Gravity = Shared.Gravity.CenterVertical,
                    Radius = (uint)Application.GetRealHeight(4),
                }; imagePlaylist.UnSelectedImagePath = File.Exists(music.Image) ? music.Image : "MusicIcon/musicplay1.png";
                // The icon assigned just above uses the track's local image only when File.Exists
                // finds it. Null, empty or missing paths fall back to the bundled default icon.
                imagePlaylist.Tag = music;
                row.AddChidren(imagePlaylist);
                //歌曲列表中的歌曲
                Button listmusic = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),
                    Text = music.Title,
                    TextAlignment = Shared.TextAlignment.BottomLeft,
                    X = Application.GetRealWidth(100),
                };
                listmusic.Tag = music;
                listmusic.TextColor = SkinStyle.Current.MusicTextColor;
                row.AddChidren(listmusic);
                //歌手
                Button artistMusic = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),
                    TextAlignment = Shared.TextAlignment.TopLeft,
                    X = Application.GetRealWidth(100),
                    Y = listmusic.Bottom,
                    Text = music.Artist,
                };
                artistMusic.Tag = music;
                artistMusic.TextColor = SkinStyle.Current.MusicArtistTextColor;
                row.AddChidren(artistMusic);
                //从列表中删除
                Button del = new Button()
                {
                    TextID = MyInternationalizationString.Musicdel,
                    BackgroundColor = 0xffff0000,
                };
                del.Tag = music;
                // This runs long after the foreach has finished, so changing TidalLikelist here
                // does not break the enumeration. Remove drops the first entry equal to the tagged
                // MusicInfo, and Save runs only after both the list and the row have been updated.
                del.MouseUpEventHandler += (sender1, e1) =>
                {
                    A31MusicModel.Current.TidalLikelist.Remove(del.Tag as MusicInfo);
                    row.RemoveFromParent();
                    A31MusicModel.Save();
                };
                row.AddRightView(del);

                // One handler serves all three buttons of the row, so tapping the image, the title
                // or the artist plays the same track.
                EventHandler<MouseEventArgs> onTouchPlaylist = (sender, e) =>
                {
                    row.BackgroundColor = 0xfffe5e00;
                    // Task.Run at once posts the work back through RunOnMainThread, so the
                    // page-stack changes run on the main thread outside this handler.
                    Task.Run(() =>
                    {
                        Application.RunOnMainThread(() => 
                        {
                            // Walks MainFrameLayout from the topmost child down and removes
                            // consecutive A31PlayListPage instances, stopping at the first child
                            // of any other type. If the topmost child is of another type, nothing
                            // is removed here.
                            for (int i = MainPage.MainFrameLayout.ChildrenCount - 1; 0 <= i; i--)
                            {
                                var v = MainPage.MainFrameLayout.GetChildren(i);
                                if (v.GetType() != typeof(A31PlayListPage))
                                {
                                    break;
                                }
                                v.RemoveFromParent();
                            }
                            // Each RemoveAt recomputes the last index, so the three calls remove
                            // the three topmost children left after the loop. For example, with
                            // five children left they remove indices 4, 3 and 2 in turn.
                            MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                            MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                            MainPage.MainFrameLayout.RemoveAt((MainPage.MainFrameLayout.ChildrenCount - 1));

                            // The play page is shown with an empty list. The title is written into
                            // the shared play status afterwards, and the track list is pushed on a
                            // separate task.
                            A31PlayMusicPage a31musicPage = new A31PlayMusicPage();
                            MainPage.MainFrameLayout.AddChidren(a31musicPage);
                            a31musicPage.Show(new System.Collections.Generic.List<MusicInfo>());

                            A31MusicModel.Current.A31PlayStatus.Title = listmusic.Text;
                            Task.Run(() => 
                            {
                                // listmusic.Tag holds the row's MusicInfo, so the as-cast yields
                                // the tapped track, which is sent together with the whole
                                // like-list.
                                A31NewPage.tidalpushList(listmusic.Tag as MusicInfo, 
                                                         A31MusicModel.Current.TidalLikelist);
                            });
                        });
                    });
                };

                imagePlaylist.MouseUpEventHandler += onTouchPlaylist;
                listmusic.MouseUpEventHandler += onTouchPlaylist;
                artistMusic.MouseUpEventHandler += onTouchPlaylist;
            }
        }
    }
}
