/*
 * Shows the Sonos local-music screen, with the same flow as the favourites screen but for local
 * playlists. Show clears sonosMusic.SonosLocalList and starts the loading indicator. A worker task
 * asks the gateway for each local playlist and its tones and fills that list. Its finally block
 * hides the indicator and calls localSongView on the main thread. localSongView builds one row per
 * track with a fixed placeholder icon, a tap handler that opens a SonosPlay screen and sends the
 * track id, and a per-row thread that colours the playing track's name.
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
    public class SonosLocal : FrameLayout
    {
        /// <summary>
        /// The frame must already have a parent before a row is tapped, because the tap handler
        /// removes siblings through Parent.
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
            // Mouse-down closes the screen on press rather than on release.
            btnBack.MouseDownEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
            };
            Button btnsonocpMusic = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(150),
                TextID = SimpleControl.R.MyInternationalizationString.Musicmusic,
                X = Application.GetRealWidth(200),
                Gravity = Shared.Gravity.CenterVertical,
            };
            topFrameLayout.AddChidren(btnsonocpMusic);
            VerticalScrolViewLayout localview = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                Y = topFrameLayout.Bottom,
                BackgroundColor = 0xFF2F2F2F,
            };
            this.AddChidren(localview);
            // Clearing before the task starts keeps tracks from an earlier visit out of the new
            // list.
            sonosMusic.SonosLocalList.Clear();
            MainPage.Loading.Start();

            Task.Run(() =>
            {

                try
                {
                    var String = SuperGateWay.Control.getsonosLocalList();
                    if (String == null)
                    {
                        // An early return still reaches finally, so the indicator hides and an
                        // empty view is built.
                        return;
                    }
                    if (String != null)
                    {
                        foreach (var item in String)
                        {
                            try
                            { 
                                // Playlist names come back as file names; dropping ".json" gives
                                // the key, so "chill.json" becomes "chill".
                                string playList = SuperGateWay.Control.getsonosLocalSongs(item.Replace(".json", ""));
                                if (playList != null)
                                {
                                    JObject json = JObject.Parse(playList);
                                    // Tracks sit under "tones"; if one playlist fails to fetch or
                                    // parse, the inner catch skips it and the loop goes on.
                                    string temp = json["tones"]?.ToString();
                                    List<local> locals = JsonConvert.DeserializeObject<List<local>>(temp);
                                    foreach (var local in locals)
                                    {
                                        // Only id and name are carried over into the shared list.
                                        local item1 = new local();
                                        item1.id = local.id;
                                        item1.name = local.name;
                                        sonosMusic.SonosLocalList.Add(item1);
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
                    Shared.Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                        localSongView(localview, sonosMusic);
                    });
                }

            });
        }

        /// <summary>
        /// Adds rows to the view passed in without clearing it first.
        /// </summary>
        void localSongView(VerticalScrolViewLayout localview, SonosMusic sonosMusic)
        {

            for (int i = 0; i < sonosMusic.SonosLocalList.Count; i++)
            {
                local music = sonosMusic.SonosLocalList[i];
                var localRow = new RowLayout()
                {
                    Height = Application.GetRealHeight(100),
                };
                localview.AddChidren(localRow);

                // Unlike favourites, local rows keep the placeholder icon, and no cover art is
                // fetched.
                Button gridsonosMusic = new Button()
                {
                    Width = Application.GetRealWidth(61),
                    Height = Application.GetRealHeight(61),
                    X = Application.GetRealWidth(20),
                    Gravity = Shared.Gravity.CenterVertical,
                    Radius = (uint)Application.GetRealHeight(4),
                    UnSelectedImagePath = "MusicIcon/musicplay1.png",
                };
                localRow.AddChidren(gridsonosMusic);

                Button btnsonosMusic = new Button()
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(50),
                    TextAlignment = Shared.TextAlignment.BottomLeft,
                    X = Application.GetRealWidth(100),
                    Text = music.name,
                    TextColor = SkinStyle.Current.MusicTextColor,
                };
                localRow.AddChidren(btnsonosMusic);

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
                localRow.AddChidren(artistsonos);


                EventHandler<MouseEventArgs> playclike = (sender, e) =>
                {
                    localRow.BackgroundColor = 0xFFFE5E00;

                    Task.Run(() =>
                    {
                        Shared.Application.RunOnMainThread(() =>
                        {
                            // With this screen last, at index N-1, the first call removes N-3 and
                            // the count falls to N-1. The second call removes N-3 again, which
                            // held the old N-2. So the two children below this screen go, and then
                            // this screen removes itself.
                            Parent.RemoveAt(Parent.ChildrenCount - 3);
                            Parent.RemoveAt(Parent.ChildrenCount - 2);
                            RemoveFromParent();
                            SonosPlay sonosPlay = new SonosPlay();
                            MainPage.MainFrameLayout.AddChidren(sonosPlay);
                            sonosPlay.Show(sonosMusic);

                            Task.Run(() =>
                            {
                                // music.id has to be decimal integer text; int.Parse throws on
                                // anything else, inside this task.
                                sonosMusic.eventsend(sonosMusic, 25, int.Parse(music.id));
                            });
                        });
                    });

                };
                // Each part of the row gets the same handler, so the whole row can be tapped.
                localRow.MouseUpEventHandler += playclike;
                gridsonosMusic.MouseUpEventHandler += playclike;
                btnsonosMusic.MouseUpEventHandler += playclike;
                artistsonos.MouseUpEventHandler += playclike;

                // Started once per row; each thread wakes every second and stops after this screen
                // leaves its parent.
                new Thread(() =>
                {
                    while (Parent != null)
                    {
                        Thread.Sleep(1000);
                        Application.RunOnMainThread(() =>
                        {
                            try
                            {
                                for (int index = 0; index < localview.ChildrenCount; index++)
                                {
                                    // Relies on child 1 of each row being the track-name button;
                                    // the catch hides any cast or lookup error.
                                    Button button = (Button)((RowLayout)localview.GetChildren(index)).GetChildren(1);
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
