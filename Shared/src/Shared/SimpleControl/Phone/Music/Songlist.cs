/*
 * Shows a scrollable list of songs from one source and starts playing the one that is tapped. Show
 * builds a header and one row per KeyAndValue, with each song button tagged with its number. On
 * release, the row turns yellow. After a short delay, on the main thread, this list and the two
 * layers beneath it are removed and a new PlayPage is shown. The page's source is then set and a
 * SONG command is sent to the device.
 */
using Shared;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone.Music
{
    class Songlist : FrameLayout
    {
        int sourceId;
        public void Show(List<KeyAndValue> listmusic,MusicModel musicMode,int sourceId)
        {
           
            this.sourceId = sourceId;

            this.AddChidren(new Button() { Height = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout });//顶部
            FrameLayout defence = new FrameLayout() { Height = Application.GetRealHeight(100), Y= Application.GetRealHeight(36),BackgroundColor = SkinStyle.Current.MusicTopFrameLayout };//第二导航栏
            this.AddChidren(defence);
            Button back = new Button { Width = Application.GetMinRealAverage(82), Height = Application.GetMinRealAverage(89), X = Application.GetRealWidth(10), Gravity = Gravity.CenterV, UnSelectedImagePath= "MusicIcon/PlayBack.png" };
            defence.AddChidren(back);
            back.MouseDownEventHandler += Back_MouseDownEventHandler;
            defence.AddChidren(new Button
            {
                Width = Application.GetRealWidth(200),

                Height = Application.GetRealHeight(150),
                TextID = R.MyInternationalizationString.Musicplaylist,
                
                X = Application.GetRealWidth(200),
                Gravity = Gravity.CenterH,
                TextColor = SkinStyle.Current.MusicTextColor,
            }
            ) ;
            FrameLayout VerticalScrolViewLayoutHost = new FrameLayout { Width = LayoutParams.MatchParent, Height = Application.GetRealHeight(Application.DesignHeight-136),BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout, Y = defence.Bottom };
             
            this.AddChidren(VerticalScrolViewLayoutHost);

            VerticalScrolViewLayout songlist = new VerticalScrolViewLayout();
          
           
          
          
            VerticalScrolViewLayoutHost.AddChidren(songlist);
           
            // A null list leaves an empty scroll area, and an empty list gives the same result
            // through the loop.
            if (listmusic == null)
            {
                return;
            }
           
            for (int i = 0; i < listmusic.Count; i++)
            {
                RowLayout  rowsong = new RowLayout
                {
                    Width = LayoutParams.MatchParent,
                    Height = Application.GetRealHeight(100),
                    LineColor=SkinStyle.Current.MusicRowLayoutLineColor,
                };
                songlist.AddChidren(rowsong);

                Button TitlePic = new Button
                {
                    Width = Application.GetRealWidth(80),
                    Height = Application.GetRealHeight(70),
                    X = Application.GetRealWidth(10),

                    Gravity = Gravity.CenterV,
                    UnSelectedImagePath = "MusicIcon/PlayMusic.png",
                };
                rowsong.AddChidren(TitlePic);
                Button song = new Button
                {
                    Width = LayoutParams.MatchParent,
                    Height = LayoutParams.MatchParent,
                    Text = listmusic[i].name,

                    TextAlignment = TextAlignment.Left,

                    X = Application.GetRealWidth(120),
                    Tag = listmusic[i].number,
                    
                    
                    TextColor = SkinStyle.Current.MusicTextColor,

                };
                rowsong.AddChidren(song);
                // The row highlight is set first. The teardown then waits 50 ms off the main
                // thread before running back on it.
                song.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                  {
                      rowsong.BackgroundColor = 0xffffca00;
                      Task.Run(() => {
                          Thread.Sleep(50);
                          Application.RunOnMainThread(() => {
                              // This assumes the page is its parent's last child. With n children,
                              // the child at n-3 is removed first. At the new count, n-1, index
                              // n-3 holds the child that was at n-2, and that is removed next.
                              // Finally this page goes, so three top layers are removed in all.
                              this.Parent.RemoveAt(this.Parent.ChildrenCount - 3);

                              this.Parent.RemoveAt(this.Parent.ChildrenCount - 2);
                              this.RemoveFromParent();

                              // The play page is added to the main frame before Show so its
                              // refresh loop finds a parent. SourceId is set after Show because it
                              // reads the model set there, and it sends a source switch only if
                              // the source differs.
                              PlayPage playpage = new PlayPage();

                              MainPage.MainFrameLayout.AddChidren(playpage);
                              playpage.Show(musicMode, listmusic);
                              playpage.SourceId = sourceId;
                              // The song is requested with "*Z01", the source, "SONG", the tag and
                              // a trailing "2". For example, source 1 and tag "123" give
                              // "*Z011SONG1232".
                              Control.ControlBytesSend(Command.ControlMusicModel2, musicMode.SubnetID, musicMode.DeviceID, MusicModel.MusiceBytes("*Z01" + sourceId + "SONG" + song.Tag + "2"));
                              });
                      });

                  };

            }

        }

        /// <summary>
        /// Only this list page is removed, and the layers beneath it stay in place.
        /// </summary>
        private void Back_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            this.RemoveFromParent();
        }
    }
}
