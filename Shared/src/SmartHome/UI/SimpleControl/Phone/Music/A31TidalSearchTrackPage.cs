/*
 * Builds a Tidal track search page: a header with a back button, a bar holding a text box and a
 * search button, and a scrolling result list. Pressing the button clears old results and sends the
 * escaped text as a tidal search query through Tidal.ReadPlayList. On the path callback, it lists
 * every cached entry in Tidal.TempMusicInfoList whose Tag equals that path. Tapping a result
 * removes this page and the three children below it from the parent, opens A31PlayMusicPage, and
 * pushes the tapped track with the whole result list to A31NewPage.tidalpushList. Each search also
 * starts a background loop that resolves the results' real URLs until the page is removed.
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
    class A31TidalSearchTrackPage : FrameLayout
    {
        /// <summary>
        /// Set only by the RemoveFromParent override, after detaching, and read before each item by
        /// every URL loop that a search on this page started.
        /// </summary>
        bool isExit;
        public override void RemoveFromParent()
        {
            base.RemoveFromParent();

            isExit = true;
        }

        /// <summary>
        /// Show takes no input; the header text is the localised search string, upper-cased.
        /// </summary>
        public void Show()
        {
            this.AddChidren(new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MainColor,
            });

            FrameLayout top = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            AddChidren(top);

            Button name = new Button()
            {
                Text = Language.StringByID(MyInternationalizationString.search).ToUpper(),
                TextColor = SkinStyle.Current.MusicTextColor,
            };
            top.AddChidren(name);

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

            var middleTop = new FrameLayout()
            {
                Height = Application.GetRealHeight(80),
                BackgroundColor = SkinStyle.Current.MusicMiddleBackgroundColor,
                Y = top.Bottom,
            };
            AddChidren(middleTop);

            VerticalScrolViewLayout middle = new VerticalScrolViewLayout();
            middle.Y = middleTop.Bottom;
            // The result list fills the space left below the 36-unit status strip, the 100-unit
            // top bar and the 80-unit search bar, which is the design height minus 216.
            middle.Height = Application.GetRealHeight(Application.DesignHeight - 136 - 80);
            this.BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout;
            this.AddChidren(middle);

            //输入框
            EditText search = new EditText()
            {
                Width = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(60),
                X = Application.GetRealWidth(25),
                Y = Application.GetRealHeight(10),
                TextAlignment = Shared.TextAlignment.CenterLeft,
                Radius = (uint)Application.GetRealHeight(6),
                PlaceholderText = "关键字",
                BackgroundColor = SkinStyle.Current.MusicEditTextBackgroundColor,
                PlaceholderTextColor = SkinStyle.Current.MusicEditTextPlaceholderTextColor,
                TextColor = SkinStyle.Current.MusicTextColor,
                BorderWidth = 2,
                BorderColor = SkinStyle.Current.MusicEditBorderColor,
            };
            middleTop.AddChidren(search);

            //搜索播放器
            Button seekdevice = new Button()
            {
                Width = Application.GetMinRealAverage(60),
                Height = Application.GetMinRealAverage(80),
                X = Application.GetRealWidth(555),
                Gravity = Shared.Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/seekdevice.png",
            };
            middleTop.AddChidren(seekdevice);
            // The button with the seekdevice icon is the search trigger on this page.
            // middle.RemoveAll runs before the request, so an earlier search's results never mix
            // with the new ones.
            seekdevice.MouseUpEventHandler += (sender, e) =>
            {
                middle.RemoveAll();
                // For example, the text "a b" becomes q=a%20b, because Uri.EscapeDataString
                // encodes the space. An & typed into the box is escaped too, so it cannot start
                // another query parameter.
                string str = search.Text;

                // The text is URL-encoded before it is joined into the query. An empty box sends
                // an empty q.
                Tidal.ReadPlayList("tidal/search?q=" + Uri.EscapeDataString(str ?? string.Empty) + "&t=tracks", () =>
                {
                    Application.RunOnMainThread(() =>
                    {
                        // This callback detaches the search page and shows A31TidalLogin with the
                        // current music model.
                        RemoveFromParent();
                        var a31musics = new A31TidalLogin();
                        MainPage.MainFrameLayout.AddChidren(a31musics);
                        a31musics.Show(A31MusicModel.Current);
                    });
                }, (p) =>
                {
                    Application.RunOnMainThread(() =>
                    {
                        Shared.SimpleControl.MainPage.Loading.Hide();

                        // Only the Tag is matched, with no IsDirectory filter, so every entry
                        // cached under the returned path becomes a track-style row. Each entry's
                        // Tag must be non-null for ToString.
                        List<MusicInfo> list = Tidal.TempMusicInfoList.FindAll((obj) => obj.Tag.ToString() == p);
                        foreach (MusicInfo musicInfo in list)
                        {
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
                            }; imagePlaylist.UnSelectedImagePath = File.Exists(musicInfo.Image) ? musicInfo.Image : "MusicIcon/musicplay1.png";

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

                            // Each row's handler captures its own row, its listmusic button and
                            // the shared result list, so all three buttons play the same track.
                            EventHandler<MouseEventArgs> onTouchPlaylist = (sender1, e1) =>
                            {
                                row.BackgroundColor = 0xfffe5e00;
                                Task.Run(() =>
                                {
                                    Application.RunOnMainThread(() =>
                                    {
                                        // Each RemoveAt sees the count left by the one before, so
                                        // with this page topmost the three calls remove the three
                                        // children directly below it. For example, with six
                                        // children they remove index 2, then the child first at 3,
                                        // then the one first at 4, and the next call removes this
                                        // page.
                                        Parent.RemoveAt(Parent.ChildrenCount - 4);
                                        Parent.RemoveAt(Parent.ChildrenCount - 3);
                                        Parent.RemoveAt(Parent.ChildrenCount - 2);

                                        // Detaching this page sets isExit, which ends the URL loop
                                        // of the search that produced these rows.
                                        RemoveFromParent();

                                        var a31musicPage = new A31PlayMusicPage();
                                        MainPage.MainFrameLayout.AddChidren(a31musicPage);
                                        a31musicPage.Show(new System.Collections.Generic.List<MusicInfo>());

                                        A31MusicModel.Current.A31PlayStatus.Title = listmusic.Text;
                                        Task.Run(() =>
                                        {
                                            // The tapped track is sent with the full result list
                                            // of this search, including any directory entries it
                                            // holds.
                                            A31NewPage.tidalpushList(listmusic.Tag as MusicInfo, list);
                                        });
                                    });
                                });
                            };

                            imagePlaylist.MouseUpEventHandler += onTouchPlaylist;
                            listmusic.MouseUpEventHandler += onTouchPlaylist;
                            artistMusic.MouseUpEventHandler += onTouchPlaylist;

                            
                        }

                        // Each search starts its own loop, and none stops another. Only removing
                        // the page stops them, since isExit is checked before each item.
                        Task.Run(() => 
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                if(isExit)
                                {
                                    return;
                                }
                                Tidal.ReadRealUrl(list[i]);
                            }
                        });
                    });
                });
            };

        }
    }
}
