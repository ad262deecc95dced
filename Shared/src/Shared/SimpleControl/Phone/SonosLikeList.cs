/*
 * Shows the Sonos favourites screen: a header with a back button and title above a scrolling list
 * of liked songs. Show clears sonosMusic.SonosLovePlayList and starts the loading indicator. A
 * worker task then asks the gateway for each favourite collection and its songs and appends them
 * to that list. Its finally block returns to the main thread to hide the indicator and call
 * likeView. likeView makes one row per song, with cover art loaded in the background, a tap
 * handler that swaps this screen for a SonosPlay screen and sends the song id, and a polling
 * thread that colours the playing song's name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared;
using Shared.IO;
using Shared.SimpleControl.Phone;
using SuperGateWay;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    public class SonosLikeList  : FrameLayout
    {
        /// <summary>
        /// The caller must add this frame to a parent before a row is tapped, because the tap
        /// handlers work through Parent.
        /// </summary>
        public void Show(SonosMusic sonosMusic)
        {
            Button statusFrameLayout = new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            };

            this.AddChidren(statusFrameLayout);

            FrameLayout topFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(90),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            };
            this.AddChidren(topFrameLayout);

            Button btnBack = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Shared.Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            topFrameLayout.AddChidren(btnBack);
            // Uses mouse-down, so the screen closes as soon as the back button is pressed.
            btnBack.MouseDownEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
            };
            Button btnLikeTitle = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(150),
                TextID = SimpleControl.R.MyInternationalizationString.Musiclike,
                X=Application.GetRealWidth(200),
                Gravity = Shared.Gravity.CenterVertical,
            };
            topFrameLayout.AddChidren(btnLikeTitle);
            VerticalScrolViewLayout likelistview = new VerticalScrolViewLayout()
            {
                Height=Application.GetRealHeight(Application.DesignHeight-126),
                Y=topFrameLayout.Bottom,
                BackgroundColor = 0xFF2F2F2F,
            };
            this.AddChidren(likelistview);

            // Cleared on the UI thread before the worker starts, so favourites from an earlier
            // visit are not mixed in.
            sonosMusic.SonosLovePlayList.Clear();
            MainPage.Loading.Start();

            Task.Run(() =>
            {

                 try
                 {
                     // Runs off the UI thread and fills the shared SonosLovePlayList; the list is
                     // read later, in likeView on the main thread.
                     var favoriteCollectionList = SuperGateWay.Control.getsonosLikeList();
                     if (favoriteCollectionList == null)
                     {
                         // Returning here still runs the finally block, so the loading indicator
                         // hides and an empty list is drawn.
                         return;
                     }
                     if (favoriteCollectionList != null)
                     {
                         foreach (var item in favoriteCollectionList)
                         {
                             try
                             {
                                // The ".json" suffix is removed to form the request key; for
                                // example, "party.json" becomes "party".
                                string favoriteCollection = SuperGateWay.Control.getsonosLikeSongs(item.Replace(".json",""));
                                 if (favoriteCollection != null)
                                 {
                                     JObject json = JObject.Parse(favoriteCollection);
                                     // Songs sit under "songitems"; a failure on one collection is
                                     // caught per item, so the other collections still load.
                                     string temp = json["songitems"]?.ToString();
                                     List<songifon> songs = JsonConvert.DeserializeObject<List<songifon>>(temp);
                                     foreach (var song in songs)
                                     {
                                         // Only id, imageUrl and songname are copied into the
                                         // shared list.
                                         songifon item1 = new songifon();
                                         item1.id = song.id;
                                         item1.imageUrl = song.imageUrl;
                                         item1.songname = song.songname;
                                         sonosMusic.SonosLovePlayList.Add(item1);
                                     }
                                 }
                             }
                             catch
                             {
                             }
                         }
                     }

                }
                 catch
                 {
                 }
                 finally
                {
                    // Runs whether loading succeeded, failed or returned early, so the indicator
                    // is hidden in each case.
                    Shared.Application.RunOnMainThread(() =>
                     {
                         MainPage.Loading.Hide();
                         likeView(likelistview, sonosMusic);
                     });
                 }

            });
        }

        /// <summary>
        /// Appends rows without clearing likelistview, relying on Show to create a fresh view.
        /// </summary>
        void likeView(VerticalScrolViewLayout likelistview, SonosMusic sonosMusic)
        {

            for (int i = 0; i < sonosMusic.SonosLovePlayList.Count; i++)
            {
                songifon music = sonosMusic.SonosLovePlayList[i];
                var sonoslike = new RowLayout()
                {
                    Width = LayoutParams.MatchParent,
                    Height = Application.GetRealHeight(100),
                };
                likelistview.AddChidren(sonoslike);

                Button titleSonos = new Button()
                {
                    Width = Application.GetRealWidth(61),
                    Height = Application.GetRealHeight(61),
                    X = Application.GetRealWidth(20),
                    Gravity = Shared.Gravity.CenterVertical,
                    Radius = (uint)Application.GetRealHeight(4),
                    UnSelectedImagePath = "MusicIcon/musicplay1.png",
                };
                sonoslike.AddChidren(titleSonos);

                // Cover art is cached as a file named with this prefix plus the song name; when no
                // such file exists, the placeholder stays until the download finishes.
                string dirImage = "SonosMusicImage_";
                if (FileUtils.Exists(dirImage + music.songname))
                {
                    titleSonos.UnSelectedImagePath = dirImage + music.songname;
                }
                else
                {
                    titleSonos.UnSelectedImagePath = "MusicIcon/musicplay1.png";
                   Task.Run(() =>
                    {
                        string filePath = SonosMusic.SonosMusicImage(music.imageUrl, music.songname);
                        // A null path means no image was obtained, and the placeholder is kept.
                        if (filePath == null)
                        {
                            return;
                        }
                        Shared.Application.RunOnMainThread(() =>
                        {
                            titleSonos.UnSelectedImagePath = filePath;
                        });
                    });
                }

                Button btnsonosMusic = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),
                    TextAlignment = Shared.TextAlignment.BottomLeft,
                    X = Application.GetRealWidth(100),
                    Text = music.songname,
                    TextColor = SkinStyle.Current.MusicTextColor,
                };
                sonoslike.AddChidren(btnsonosMusic);

                Button artistsonos = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(40),
                    TextAlignment = Shared.TextAlignment.TopLeft,
                    X = Application.GetRealWidth(100),
                    Y = btnsonosMusic.Bottom,
                    Text = "unkown",
                    TextColor = SkinStyle.Current.MusicArtistTextColor,
                };
                sonoslike.AddChidren(artistsonos);


                // The row and all three of its children share this handler, so a tap anywhere on
                // the row plays the song.
                EventHandler<MouseEventArgs> playclike = (sender, e) =>
                {
                    sonoslike.BackgroundColor = 0xFFFE5E00;

                    Task.Run(() =>
                    {
                        Shared.Application.RunOnMainThread(() =>
                        {
                            // Suppose this screen is the parent's last child, at index N-1. The
                            // first call removes index N-3 and the count drops to N-1. The second
                            // call then removes index N-3 again, which held the original N-2.
                            // Together they drop the two children just under this screen, and then
                            // this screen removes itself.
                            Parent.RemoveAt(Parent.ChildrenCount - 3);
                            Parent.RemoveAt(Parent.ChildrenCount - 2);
                            RemoveFromParent();
                            SonosPlay sonosPlay = new SonosPlay();
                            MainPage.MainFrameLayout.AddChidren(sonosPlay);
                            sonosPlay.Show(sonosMusic);

                            Task.Run(() =>
                            {
                               // Sent off the UI thread after the play screen is shown; 6 and
                               // music.id are passed as given.
                               sonosMusic.eventsend(sonosMusic, 6, music.id);

                            });
                        });
                    });

                };
               sonoslike.MouseUpEventHandler += playclike;
                titleSonos.MouseUpEventHandler += playclike;
                btnsonosMusic.MouseUpEventHandler += playclike;
                artistsonos.MouseUpEventHandler += playclike;

                 // One such thread is started for each row; each runs once a second until this
                 // screen has no parent, then ends.
                 new Thread(() =>
                 {
                     while (Parent != null)
                     {
                         Thread.Sleep(1000);
                         Application.RunOnMainThread(() =>
                         {
                             try
                             {
                                 for (int index = 0; index < likelistview.ChildrenCount; index++)
                                 {
                                     // Child index 1 of each row is the song-name button, the
                                     // second child added; any cast failure is swallowed by the
                                     // catch.
                                     Button button = (Button)((RowLayout)likelistview.GetChildren(index)).GetChildren(1);
                                     // Matching is by song name text, so two rows with the same
                                     // name are both highlighted.
                                     if (sonosMusic.sonosPlayStatus.songName == button.Text)
                                     {
                                         button.TextColor = 0xFFFE5E00;
                                     }
                                     else
                                     {
                                         button.TextColor = SkinStyle.Current.MusicTextColor;
                                     }
                                 }
                             }
                             catch
                             {
                             }
                         });
                     }
                 })
                 { IsBackground = true }.Start();
            }
        }
    }
}
