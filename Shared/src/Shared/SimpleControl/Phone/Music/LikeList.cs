/*
 * Shows the favourites list of a MusicModel as a scrolling page of rows, one per LovePlayList
 * entry. Each row holds a play icon and a name button, and its right-hand view is a delete button.
 * Delete removes the first list entry whose number matches and then the row itself. Tapping a name
 * highlights the row, waits briefly off the main thread, and then on the main thread replaces this
 * page and two earlier siblings with a PlayPage. It also sends a command that selects that song on
 * the device.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone.Music
{
    /// <summary>
    /// 喜爱列表
    /// </summary>
    internal class LikeList: FrameLayout
    {
        /// <summary>
        /// 喜爱列表界面
        /// </summary>
        public void Show(MusicModel musicModel)
        {

            // A 30-unit strip above a 100-unit title band, so the list below starts at 130 design
            // units.
            AddChidren(new Button
            {
                //背景
                Height = Application.GetRealHeight(30),
                BackgroundColor = 0xFF262626,
            });

            var homePageTitle = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(30),
                BackgroundColor = 0xFF121212,
            };
            AddChidren(homePageTitle);

            Button back = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };

            homePageTitle.AddChidren(back);

            back.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };

            Button likefileName = new Button
            {
                Width =Application.GetRealWidth(200),
                Height = Application.GetRealHeight(150),
                TextID = R.MyInternationalizationString.Musiclike,
                TextSize = 15.0f,
                X = Application.GetRealWidth(200),
                Gravity = Gravity.CenterVertical,
            };
            homePageTitle.AddChidren(likefileName);

            // Height is the design height less the 130 units of the strip and title band above.
            VerticalScrolViewLayout needMiddle = new VerticalScrolViewLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight - 130),
                Y = homePageTitle.Bottom,
                BackgroundColor = 0xFF2F2F2F,
            };
            AddChidren(needMiddle);
            // Rows are built from the list as it is when Show runs; later changes to LovePlayList
            // do not add rows here.
            for (int i = 0; i < musicModel.LovePlayList.Count; i++)
            {
                RowLayout likemusic = new RowLayout()
                {
                    Width=LayoutParams.MatchParent,
                    Height = Application.GetRealHeight(100),
                };
                needMiddle.AddChidren(likemusic);

                Button songmker = new Button()
                {
                    //背景
                    Width = Application.GetRealWidth(80),
                    Height = Application.GetRealHeight(70),
                    X = Application.GetRealWidth(10),
                    Gravity = Gravity.CenterVertical,
                    UnSelectedImagePath = "MusicIcon/PlayMusic.png",
                };
                likemusic.AddChidren(songmker);

                var length = new Button()
                {
                    Width = LayoutParams.MatchParent,
                    Height = LayoutParams.MatchParent,
                    Text = musicModel.LovePlayList[i].name,
                    TextAlignment = TextAlignment.CenterVertical,
                    X = Application.GetRealWidth(120),
                };
                // The tag stores the song's number, not its row index, so play and delete still
                // find the right song after other rows have been removed.
                length.Tag = musicModel.LovePlayList[i].number;
                Button songmker1 = length;
                likemusic.AddChidren(songmker1);
                var del = new Button()
                {
                    TextID = R.MyInternationalizationString.Musicdel,
                    BackgroundColor=0xffff0000,
                };
                del.Tag = musicModel.LovePlayList[i].number;
                Button delsongmker = del;
                // Searches by number rather than by position because earlier deletions shift
                // indexes. When two entries share a number, only the first is removed. The row is
                // removed even when no entry matches.
                delsongmker.MouseUpEventHandler += (sender, e) =>
                {
                    for (int n = 0; n < musicModel.LovePlayList.Count; n++)
                    {
                        if (musicModel.LovePlayList[n].number == del.Tag.ToString())
                        {
                            musicModel.LovePlayList.RemoveAt(n);
                            break;
                        }
                    }
                    likemusic.RemoveFromParent();
                };
                likemusic.AddRightView(delsongmker);
                // The highlight is set right away, and the page switch waits 50 ms on a worker
                // task so the colour change can be seen. UI changes go back through
                // RunOnMainThread.
                songmker1.MouseUpEventHandler += (sender, e) =>
                { 
                    likemusic.BackgroundColor = 0xFFFE5E00;
                    Task.Run(() =>
                    {
                        Thread.Sleep(50);
                        Application.RunOnMainThread(() =>
                        {
                           //移除自己
                            Parent.RemoveAt(Parent.ChildrenCount - 3);
                            // The removal above has already lowered ChildrenCount by one. For
                            // example, with 6 children the first call removes index 3 and this
                            // call removes index 3 of the remaining 5, so the two children that
                            // were at indices 3 and 4 go.
                            Parent.RemoveAt(Parent.ChildrenCount - 2);
                            RemoveFromParent();
                            // The play page gets the whole favourites list as its playlist, and
                            // SourceId is set to 1 after Show has been called.
                            var playPage = new PlayPage();
                            MainPage.MainFrameLayout.AddChidren(playPage);
                            playPage.Show(musicModel, musicModel.LovePlayList);
                            playPage.SourceId =1;
                            // The song number sits between a fixed prefix and suffix. If the tag
                            // is null, the number is left out and the two parts are joined
                            // directly.
                            Control.ControlBytesSend(Command.ControlMusicModel2, musicModel.SubnetID, musicModel.DeviceID, MusicModel.MusiceBytes("*Z011SONG" + songmker1.Tag?.ToString() + "2"), SendCount.Three, null);
 
                        });
                    });
                };
            }

        }

    }
}
