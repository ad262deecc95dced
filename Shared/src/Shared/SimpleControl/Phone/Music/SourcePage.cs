/*
 * Builds a music source picker for one MusicModel: a top bar with a back button and title, then a
 * scroll view of rows for the SD card, NAS, Bluetooth, FM radio, CD and FD sources. The SD card
 * and NAS rows can ask the device to refresh its lists, and can read the playlists back on a
 * worker task through readPlayList. readPlayList stores the playlists and songs on the shared
 * MusicModel and writes the current room to a file. The expand toggles then draw one row per
 * stored playlist, and tapping a playlist opens a Songlist filtered by that playlist's number
 * prefix. The Bluetooth, CD and FD rows swap this page for a PlayPage, and the radio row sends a
 * source command and opens a RadioPage; all new pages go into MainPage.MainFrameLayout.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl;
using Shared.SimpleControl.R;
using SmartHome.UI.SimpleControl.Phone.Music;

namespace Shared.SimpleControl.Phone.Music
{
    /// <summary>
    /// Has no fields; every piece of state lives in locals inside Show that the event handlers
    /// capture, so each call to Show builds an independent set of controls.
    /// </summary>
    internal class SourcePage : FrameLayout
    {
        /// <summary>
        /// Builds the whole page for musicModel, which every handler captures. The lists that
        /// readPlayList writes onto this same model are what the expand toggles later read, so
        /// reading must happen before expanding shows anything.
        /// </summary>
        public new void Show(MusicModel musicModel)
        {
            // A 36-unit strip at the top in the top-bar colour; the top frame below starts at Y 36
            // so it sits right under it.
            AddChidren(new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            });
            // Top bar 100 units tall starting at 36, so it ends at 136, the Y where
            // bottomFrameLayout begins.
            var topFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            };
            AddChidren(topFrameLayout);

            var backButton = new Button()
            {
                Width = Application.GetMinRealAverage(72),
                Height = Application.GetMinRealAverage(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/PlayBack.png"
            };
            topFrameLayout.AddChidren(backButton);
            // Going back only detaches this page from its parent; it sends nothing to the device
            // and saves nothing.
            backButton.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };

            var textButton = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(150),
                TextID = MyInternationalizationString.MusicSource,
                Gravity = Gravity.Center,
                TextColor = SkinStyle.Current.MusicTextColor
            };
            topFrameLayout.AddChidren(textButton);

            // Takes the rest of the screen below the 136 units used by the strip and top bar; if
            // DesignHeight were 1136, this area would be 1000 design units tall before scaling.
            var bottomFrameLayout = new FrameLayout();
            bottomFrameLayout.Y =Application. GetRealHeight(136);
            bottomFrameLayout.Height =Application. GetRealHeight(Application.DesignHeight - 136);
            bottomFrameLayout.BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout;
            AddChidren(bottomFrameLayout);

            // Holds every source row and both playlist panels, stacked in the order they are
            // added: SD row, SD panel, NAS row, NAS panel, Bluetooth, radio, CD, FD.
            var scrolViewLayout = new VerticalScrolViewLayout();
            bottomFrameLayout.AddChidren(scrolViewLayout);





            // SD card row: icon at X 30, label at 130, read-list button at 365, refresh at 460 and
            // the expand toggle at 550, all in design units.
            var deviceRowLayout = new RowLayout()
            {
                Height = Application.GetRealHeight(100),
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor
            };
            scrolViewLayout.AddChidren(deviceRowLayout);
            var deviceButton = new Button()
            {
                Width = Application.GetRealWidth(80),
                 Height = Application.GetRealHeight(76),
                UnSelectedImagePath = "MusicIcon/card.png",
                SelectedImagePath = "MusicIcon/cardSelected.png",
                 TextAlignment = TextAlignment.Center,
                 X=Application.GetRealWidth(30),
                 Gravity = Gravity.CenterVertical
            };
            deviceRowLayout.AddChidren(deviceButton);

            var deviceTextButton = new Button()
            {
                Height = Application.GetRealHeight(100),
                TextID = MyInternationalizationString.SDcard,
                TextAlignment = TextAlignment.Center,
                X=Application.GetRealWidth(130),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            deviceRowLayout.AddChidren(deviceTextButton);

            // Reads the SD playlists from the device; its handler is attached further down, after
            // nextSD and sdContentSD exist, because it updates both.
            var readSDList = new Button()
            {
                Width = Application.GetRealWidth(65),
                Height = Application.GetRealHeight(76),
                UnSelectedImagePath = "MusicIcon/Listreading.png", SelectedImagePath = "MusicIcon/ListreadingSelected.png",
                X = Application.GetRealWidth(365),
                Gravity = Gravity.CenterVertical
            };
            deviceRowLayout.AddChidren(readSDList);
       

            // Asks the device to rebuild its SD list; the panel rows are not changed by this
            // button.
            var refreshSDList = new Button()
            {
                Width = Application.GetRealWidth(80), 
                Height = Application.GetRealHeight(76),
                UnSelectedImagePath = "MusicIcon/refurbish.png",                                 SelectedImagePath = "MusicIcon/refurbishSelected.png",
                X = Application.GetRealWidth(460),
                Gravity = Gravity.CenterVertical
            };
            deviceRowLayout.AddChidren(refreshSDList);
            // Sends the update request and waits; no reply is read, so the rows shown change only
            // when readSDList or nextSD rebuilds them.
            refreshSDList.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
              {
                  refreshSDList.IsSelected = true;
                  MainPage.Loading.Start();
                  // Runs on a worker thread so the four-second sleep does not freeze the UI; the
                  // loading indicator and selection are reset on the main thread because controls
                  // must be touched there.
                  Task.Run(new Action(() =>
                  {
                    //设置指定音源列表
                    Control.ControlBytesSend(Command.ControlMusicModel, musicModel.SubnetID, musicModel.DeviceID, MusicModel.MusiceBytes("*S1UPDATELIST"), SendCount.Three);
                      // A fixed 4000 ms wait no matter how fast the device finishes, keeping the
                      // button selected and the loading indicator up for that time.
                      Thread.Sleep(4000);
                      Application.RunOnMainThread(new System.Action(() =>
                      {
                          MainPage.Loading.Hide();
                          refreshSDList.IsSelected = false;
                      }));
                  }));

              };
            // Expand toggle for the SD panel; its IsSelected value doubles as the panel's open
            // flag, which the read handler also sets.
            var nextSD = new Button()
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Homepagedown.png",
                   SelectedImagePath = "MusicIcon/HomepagedownSelected.png",
                X = Application.GetRealWidth(550)
            };
            deviceRowLayout.AddChidren(nextSD);
            // Panel that holds one row per SD playlist; height 0 keeps it invisible until a
            // rebuild sets a real height, and it joins the scroll view only after both handlers
            // are wired.
            var sdContentSD = new VerticalScrolViewLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = 0,
                BackgroundColor = SkinStyle.Current.MusicMiddleBackgroundColor,
                 
            };

            // Reads the SD card lists off the UI thread, then builds one row per list on the main
            // thread. Old rows are removed from sdContentSD before the new ones are added.
            readSDList.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                // Selection and the loading indicator stay on until the worker task finishes,
                // which can take many device round trips.
                readSDList.IsSelected = true;
                MainPage.Loading.Start();
                Task.Run(new System.Action(() =>
                {
                    // Blocking device reads run here; readPlayList replaces
                    // musicModel.SDCardListList and SDCardSongList before the main-thread block
                    // below reads them.
                    readPlayList(musicModel, 1);
                    Application.RunOnMainThread(new System.Action(() =>
                    {
                        MainPage.Loading.Hide();
                        readSDList.IsSelected = false;
                        // Marks the panel as open so the next tap on nextSD flips it to closed
                        // rather than rebuilding again.
                        nextSD.IsSelected=true;
                        while (sdContentSD.ChildrenCount > 0) sdContentSD.RemoveAt(0);
                        // Builds one row per playlist just read: the name button fills the row and
                        // an arrow button sits on top of it at the right.
                        for (int i = 0; i < musicModel.SDCardListList.Count; i++)
                        {
                            var rowLayout = new RowLayout()
                            {
                                Height = Application.GetRealHeight(100),
                                LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                            };
                            sdContentSD.AddChidren(rowLayout);

                            var myButton = new Button()
                            {
                                Width = LayoutParams.MatchParent,
                                Height = LayoutParams.MatchParent,
                                Text = musicModel.SDCardListList[i].name,
                                TextColor = SkinStyle.Current.MusicTextColor
                            };
                            rowLayout.AddChidren(myButton);
                            // Copied to a local on each pass so every handler keeps its own
                            // playlist number; capturing the loop variable i instead would see its
                            // final value when the handler runs.
                            string typeAndListNumber = musicModel.SDCardListList[i].number;
                            // Tapping the name opens a Songlist on top of the main frame without
                            // closing this page.
                            myButton.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                var button = (Button)sender1;
                                var songlist = new Songlist();
                                ((MainPage.MainFrameLayout)).AddChidren(songlist);
                                // Keeps songs whose number starts with the playlist number, so for
                                // playlist 001002 song 001002005 matches and 001003001 does not;
                                // the 1 is the same source value readPlayList uses for the SD
                                // lists.
                                songlist.Show(musicModel.SDCardSongList.FindAll(song => song.number.StartsWith(typeAndListNumber)), musicModel, 1);
                            };
                            // Arrow at X 550 over the right end of the name button; it opens the
                            // same filtered list on mouse down instead of mouse up.
                            var next = new Button()
                            {
                                Width = Application.GetRealWidth(87),
                                Height = Application.GetRealHeight(100),
                                UnSelectedImagePath = "MusicIcon/Next.png",
                                X = Application.GetRealWidth(550),
                                Tag = musicModel
                            };
                            rowLayout.AddChidren(next);
                            // Same result as the name button, with the Songlist sized to fill its
                            // parent.
                            next.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                            {
                                var button = (Button)sender1;
                                var scrollview = new Songlist()
                                {
                                    Width = LayoutParams.MatchParent,
                                    Height = LayoutParams.MatchParent
                                };
                                ((MainPage.MainFrameLayout)).AddChidren(scrollview);
                                scrollview.Show(musicModel.SDCardSongList.FindAll(song => song.number.StartsWith(typeAndListNumber)), musicModel, 1);

                            };
                        }
                        // One 100-unit row per playlist, so three playlists give
                        // GetRealHeight(300) and an empty list gives 0, leaving the panel
                        // collapsed.
                        sdContentSD.Height = Application.GetRealHeight(musicModel.SDCardListList.Count * 100);
                    }));
                }));
            };  
            // Toggles the SD panel without reading from the device; it only redraws what
            // musicModel already holds.
            nextSD.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                // Flips the open flag first, so the branch below acts on the new state.
                nextSD.IsSelected = !nextSD.IsSelected;
                // Opening clears old rows and rebuilds them from SDCardListList, so a previous
                // read's playlists reappear; with an empty list the panel stays at height 0.
                if (nextSD.IsSelected)
                {
                    while (sdContentSD.ChildrenCount > 0) sdContentSD.RemoveAt(0);
                    for (int i = 0; i < musicModel.SDCardListList.Count; i++)
                    {
                        var rowLayout = new RowLayout()
                        {
                            Height = Application.GetRealHeight(100),
                            LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                        };
                        sdContentSD.AddChidren(rowLayout);

                        var myButton = new Button()
                        {
                            Width = LayoutParams.MatchParent,
                            Height = LayoutParams.MatchParent,
                            Text = musicModel.SDCardListList[i].name,
                            TextColor = SkinStyle.Current.MusicTextColor
                        };
                        rowLayout.AddChidren(myButton);
                        string typeAndListNumber = musicModel.SDCardListList[i].number;
                        // Unlike the read handler, this name button reacts on mouse down.
                        myButton.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                        {
                            var button = (Button)sender1;
                            var scrollview = new Songlist()
                            {
                                Width = LayoutParams.MatchParent,
                                Height = LayoutParams.MatchParent
                            };
                            ((MainPage.MainFrameLayout)).AddChidren(scrollview);
                            scrollview.Show(musicModel.SDCardSongList.FindAll(song => song.number.StartsWith(typeAndListNumber)), musicModel, 1);
                        };
                        // Same arrow as in the read handler, also opening on mouse down.
                        var next = new Button()
                        {
                            Width = Application.GetRealWidth(87),
                            Height = Application.GetRealHeight(100),
                            UnSelectedImagePath = "MusicIcon/Next.png",
                            X = Application.GetRealWidth(550),
                            Tag = musicModel
                        };
                        rowLayout.AddChidren(next);
                        next.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                        {
                            var button = (Button)sender1;
                            var scrollview = new Songlist()
                            {
                                Width = LayoutParams.MatchParent,
                                Height = LayoutParams.MatchParent
                            };
                            ((MainPage.MainFrameLayout)).AddChidren(scrollview);
                            scrollview.Show(musicModel.SDCardSongList.FindAll(song => song.number.StartsWith(typeAndListNumber)), musicModel, 1);
                        };
                    }
                    // Same sizing as after a read: 100 design units per row.
                    sdContentSD.Height = Application.GetRealHeight(musicModel.SDCardListList.Count * 100);
                }
                else
                {
                    // Closing also clears readSDList's selection; height 0 hides the rows while
                    // they stay as children until the next rebuild removes them.
                    readSDList.IsSelected = false;
                    sdContentSD.Height = 0;
                }
            }    ;
            // Added right after the SD row, so the panel opens directly beneath it.
            scrolViewLayout.AddChidren(sdContentSD);

            //NASList
            var NASListLayout = new RowLayout()
            {
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
                Height = Application.GetRealHeight(100)
            };
            // NAS row laid out like the SD row: icon, label, read-list, refresh and expand toggle.
            scrolViewLayout.AddChidren(NASListLayout);
            var NASTextButton = new Button()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(100),
                TextID = MyInternationalizationString.NAS,
                TextAlignment = TextAlignment.Center,
                X=Application.GetRealWidth(130),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            NASListLayout.AddChidren(NASTextButton);
            var NASListButton = new Button()
            {
                Width = Application.GetRealWidth(80),
                Height = Application.GetRealHeight(76),
                UnSelectedImagePath = "MusicIcon/nas.png",
                SelectedImagePath = "MusicIcon/nasSelected.png",
                TextAlignment = TextAlignment.Center,
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical
            };
            NASListLayout.AddChidren(NASListButton);


            // Reads the NAS playlists; handled like readSDList but with source 2 and the NAS
            // collections.
            var readListNAS = new Button()
            {
                Width = Application.GetRealWidth(65),
                Height = Application.GetRealHeight(76),
                UnSelectedImagePath = "MusicIcon/Listreading.png",
                SelectedImagePath = "MusicIcon/ListreadingSelected.png",
                X = Application.GetRealWidth(365),
                Gravity = Gravity.CenterVertical
            };
            NASListLayout.AddChidren(readListNAS);
            // Expand toggle for the NAS panel; as with nextSD, its IsSelected value is the panel's
            // open flag.
            var nextnas = new Button()
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Homepagedown.png",
                SelectedImagePath = "MusicIcon/HomepagedownSelected.png",
                TextAlignment = TextAlignment.Center,
                X = Application.GetRealWidth(550),
                Gravity = Gravity.CenterVertical
            };

            NASListLayout.AddChidren(nextnas);
            // NAS panel, collapsed at height 0 until a read or expand sets its height from
            // NASListList.
            var sdContentNAS = new VerticalScrolViewLayout()
            {
                Height = 0,
                BackgroundColor = SkinStyle.Current.MusicMiddleBackgroundColor
            };


            // Mirrors the SD read handler: marks the button, shows loading, reads on a worker
            // task, then rebuilds the NAS rows on the main thread.
            readListNAS.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
             {
                 readListNAS.IsSelected = true;
                    //取NAS列表
                    MainPage.Loading.Start();
                 Task.Run(new System.Action(() =>
                 {
                     // Source 2 makes readPlayList store its results in NASListList and
                     // NasSongList instead of the SD lists.
                     readPlayList(musicModel, 2);
                     Application.RunOnMainThread(new System.Action(() =>
                     {
                         MainPage.Loading.Hide();
                         readListNAS.IsSelected = false;
                         // Opens the NAS panel flag so the next nextnas tap collapses it.
                         nextnas.IsSelected = true;
                         while (sdContentNAS.ChildrenCount > 0) sdContentNAS.RemoveAt(0);
                         for (int i = 0; i < musicModel.NASListList.Count; i++)
                         {
                             var rowLayout = new RowLayout()
                             {
                                 Height = Application.GetRealHeight(100),
                                 LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                             };
                             sdContentNAS.AddChidren(rowLayout);

                             // Here the name button is called next and the arrow next1; the name
                             // button is shifted 30 units to the right.
                             var next = new Button()
                             {
                                 Width = LayoutParams.MatchParent,
                                 Height = LayoutParams.MatchParent,
                                     X = Application.GetRealWidth(30),
                                 Text = musicModel.NASListList[i].name,
                                 TextColor = SkinStyle.Current.MusicTextColor
                             };
                             rowLayout.AddChidren(next);
                             // Local copy per pass so each handler filters by its own playlist
                             // number, not the final loop value.
                             string ListNumberNas = musicModel.NASListList[i].number;
                             next.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                             {
                                 var songlist = new Songlist()
                                 {
                                     Width = LayoutParams.MatchParent,
                                     Height = LayoutParams.MatchParent
                                 };
                                 ((MainPage.MainFrameLayout)).AddChidren(songlist);
                                 // Filters NasSongList by playlist prefix; the 2 matches the
                                 // source value used for the NAS read.
                                 songlist.Show(musicModel.NasSongList.FindAll(music => music.number.StartsWith(ListNumberNas)), musicModel, 2);
                             };
                             var next1 = new Button()
                             {
                                 Width = Application.GetRealWidth(87),
                                 Height = Application.GetRealHeight(100),
                                 UnSelectedImagePath = "MusicIcon/Next.png",
                                 X = Application.GetRealWidth(550),
                                 Tag = musicModel
                             };
                             rowLayout.AddChidren(next1);
                             // Arrow opens the same filtered NAS songs on mouse down.
                             next1.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                             {
                                 var button = (Button)sender1;
                                 var scrollview = new Songlist()
                                 {
                                     Width = LayoutParams.MatchParent,
                                     Height = LayoutParams.MatchParent
                                 };
                                 ((MainPage.MainFrameLayout)).AddChidren(scrollview);
                                 scrollview.Show(musicModel.NasSongList.FindAll(song => song.number.StartsWith(ListNumberNas)), musicModel, 2);
                             };
                         }
                         // Height is 100 design units per NAS playlist, 0 when none were read.
                         sdContentNAS.Height = Application.GetRealHeight(musicModel.NASListList.Count * 100);
                     }));
                 }));
             };
            // Toggles the NAS panel from the lists already stored on musicModel, with no device
            // traffic.
            nextnas.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                nextnas.IsSelected = !nextnas.IsSelected;
                if (nextnas.IsSelected)
                {
                    while (sdContentNAS.ChildrenCount > 0) sdContentNAS.RemoveAt(0);
                    // Rebuilds every NAS row from scratch after the old rows are removed, so
                    // repeated opens never stack duplicates.
                    for (int j = 0; j < musicModel.NASListList.Count; j++) 
                    {
                        var rowLayout = new RowLayout()
                        {
                            LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
                            Height = Application.GetRealHeight(100)
                        };
                        sdContentNAS.AddChidren(rowLayout);

                        var next = new Button ()
                        {
                            Width = LayoutParams.MatchParent,
                            Height = LayoutParams.MatchParent,
                            Text = musicModel.NASListList[j].name,
                            TextColor = SkinStyle.Current.MusicTextColor
                        };
                        rowLayout.AddChidren(next);
                        // Per-pass copy of the playlist number captured by both handlers in this
                        // row.
                        string typeAndListNumber = musicModel.NASListList[j].number;
                        next.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                        {
                            var button = (Button)sender1;
                            var scrollview = new Songlist()
                            {
                                Width = LayoutParams.MatchParent,
                                Height = LayoutParams.MatchParent
                            };
                            ((MainPage.MainFrameLayout)).AddChidren(scrollview);
                            scrollview.Show(musicModel.NasSongList.FindAll(song => song.number.StartsWith(typeAndListNumber)), musicModel, 2);
                        };
                        var next1 = new Button()
                        {
                            Width = Application.GetRealWidth(87),
                            Height = Application.GetRealHeight(100),
                            UnSelectedImagePath = "MusicIcon/Next.png",
                            X = Application.GetRealWidth(550),
                            Tag = musicModel
                        };
                        rowLayout.AddChidren(next1);
                        next1.MouseDownEventHandler += (object sender1, MouseEventArgs e1) =>
                        {
                            var button = (Button)sender1;
                            var scrollview = new Songlist()
                            {
                                Width = LayoutParams.MatchParent,
                                Height = LayoutParams.MatchParent
                            };
                            ((MainPage.MainFrameLayout)).AddChidren(scrollview);
                            scrollview.Show(musicModel.NasSongList.FindAll(song => song.number.StartsWith(typeAndListNumber)), musicModel, 2);
                        };
                    }

                    // Opened panel height follows the row count, 0 for an empty list.
                    sdContentNAS.Height = Application.GetRealHeight(musicModel.NASListList.Count * 100);

                }
                else
                {
                    readListNAS.UnSelectedImagePath = "MusicIcon/Listreading.png";
                    // Collapses the NAS panel to zero height; its rows stay until the next rebuild
                    // clears them.
                    sdContentNAS.Height = 0;
                }
            };
            scrolViewLayout.AddChidren(sdContentNAS);


            // Created after the NAS panel but placed into NASListLayout, so it shows in the NAS
            // row at X 460 beside the read button.
            var refurbishNAS = new Button()
            {
                Width = Application.GetRealWidth(80),
                Height = Application.GetRealHeight(76),
                UnSelectedImagePath = "MusicIcon/refurbish.png",
                 SelectedImagePath = "MusicIcon/refurbishSelected.png",
                         X = Application.GetRealWidth(460),
                         Gravity = Gravity.CenterVertical
            };
            NASListLayout.AddChidren(refurbishNAS);
            refurbishNAS.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
             {
                 refurbishNAS.IsSelected = true;
                 MainPage.Loading.Start();
                 // Same as the SD refresh except for the command string: the update request is
                 // sent, the worker sleeps four seconds, then loading and selection are reset on
                 // the main thread.
                 Task.Run(new Action(() =>
                 {
                     //设置指定音源列表
                     Control.ControlBytesSend(Command.ControlMusicModel, musicModel.SubnetID, musicModel.DeviceID, MusicModel.MusiceBytes("*S2UPDATELIST"), SendCount.Three);
                     Thread.Sleep(4000);
                     Application.RunOnMainThread(new Action(() =>
                     {
                         MainPage.Loading.Hide();
                         refurbishNAS.IsSelected = false;
                     }));
                 }));
             };

            // Bluetooth row; both its label and its arrow open a PlayPage.
            var BluetoothLayout = new RowLayout()
            {
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
                Height = Application.GetRealHeight(100)
            };
            scrolViewLayout.AddChidren(BluetoothLayout);
            var BluetoothButton = new Button()
            {
                Width = Application.GetRealWidth(61),
                Height = Application.GetRealHeight(81),
                UnSelectedImagePath = "MusicIcon/bluetooth.png",
                SelectedImagePath = "MusicIcon/bluetoothselected.png",
                TextAlignment = TextAlignment.Center,
                X = Application.GetRealWidth(40),
                Gravity = Gravity.CenterVertical
            };
            BluetoothLayout.AddChidren(BluetoothButton);
            var BluetoothText = new Button()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(100),
                TextID = MyInternationalizationString.Musicbluetooth,
                TextSize = 15,
                TextAlignment = TextAlignment.Center,
                X=Application.GetRealWidth(130),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            BluetoothLayout.AddChidren(BluetoothText);
            var Bluetoothnext = new Button()
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                TextAlignment = TextAlignment.Center,
                X = Application.GetRealWidth(550),
                Gravity = Gravity.CenterVertical
            };
            BluetoothLayout.AddChidren(Bluetoothnext);
            // Both Bluetooth controls do the same three things: remove one sibling below this
            // page, detach this page, then open a PlayPage.
            BluetoothText.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
             {
                 // Runs before RemoveFromParent, while Parent still refers to the container; if
                 // this page is the parent's last child, index ChildrenCount - 2 is the child
                 // directly beneath it.
                 Parent.RemoveAt(Parent.ChildrenCount - 2);
                 RemoveFromParent();
                 // The PlayPage goes into MainPage.MainFrameLayout and is shown with an empty list
                 // of songs.
                 var playPage = new PlayPage();
                 ((MainPage.MainFrameLayout)).AddChidren(playPage);
                 playPage.Show(musicModel, new List<KeyAndValue>());
                 // SourceId is set only after Show returns; both Bluetooth handlers use 8, the CD
                 // handlers use 6 and the FD handlers use 9.
                 playPage.SourceId = 8;
             };
            Bluetoothnext.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
             {
                 Parent.RemoveAt(Parent.ChildrenCount - 2);
                 RemoveFromParent();
                 var playPage = new PlayPage();
                 ((MainPage.MainFrameLayout)).AddChidren(playPage);
                 playPage.Show(musicModel, new List<KeyAndValue>());

                 playPage.SourceId = 8;
             };
            // Radio row; unlike the other rows that open a page, it sends a source command to the
            // device before opening the page.
            var radioLayout = new RowLayout()
            {
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
                Height = Application.GetRealHeight(100)
            };
            scrolViewLayout.AddChidren(radioLayout);
            var radioButton = new Button()
            {
                Width = Application.GetRealWidth(80),
                Height = Application.GetRealHeight(76),
                UnSelectedImagePath = "MusicIcon/FM.png",
                 SelectedImagePath = "MusicIcon/FMselected.png",
                TextAlignment = TextAlignment.Center,
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical
            };
            radioLayout.AddChidren(radioButton);
            var radioText = new Button()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(100),
                TextID = MyInternationalizationString.MusicFM,
                TextSize = 15,
                TextAlignment = TextAlignment.Center,
                X=Application.GetRealWidth(130),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            radioLayout.AddChidren(radioText);

            // Closes this page and the sibling below it, sends the source command, then opens a
            // RadioPage filling the main frame.
            radioText.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
             {
                 // Reads Parent before this page is detached on the next line, as in the Bluetooth
                 // handlers.
                 Parent.RemoveAt(Parent.ChildrenCount - 2);
                 RemoveFromParent();
                 // Sent on the UI thread with SendCount.Three before the RadioPage is built.
                 Control.ControlBytesSend(Command.ControlMusicModel, musicModel.SubnetID, musicModel.DeviceID, MusicModel.MusiceBytes("*Z1SRC5"),SendCount.Three);

                 var radioPage = new RadioPage()
                 {
                     Width = LayoutParams.MatchParent,
                     Height = LayoutParams.MatchParent
                 };
                 ((MainPage.MainFrameLayout)).AddChidren(radioPage);
                 radioPage.Show(musicModel);

             };
            // This arrow goes into radioLayout, and its handler does the same as radioText's.
            var CDnext = new Button()
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                TextAlignment = TextAlignment.Center,
                X = Application.GetRealWidth(550),
                Gravity = Gravity.CenterVertical
            };
            radioLayout.AddChidren(CDnext);

            CDnext.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
             {
                 Parent.RemoveAt(Parent.ChildrenCount - 2);
                 RemoveFromParent();
                 // Same source command as the radio label sends, again before the RadioPage is
                 // created.
                 Control.ControlBytesSend(Command.ControlMusicModel, musicModel.SubnetID, musicModel.DeviceID, MusicModel.MusiceBytes("*Z1SRC5"), SendCount.Three);

                 var radioPage = new RadioPage()
                 {
                     Width = LayoutParams.MatchParent,
                     Height = LayoutParams.MatchParent
                 };
                 ((MainPage.MainFrameLayout)).AddChidren(radioPage);
                 radioPage.Show(musicModel);
             };

            // CD row; its label and arrow both open a PlayPage with SourceId 6.
            var CDlayout = new RowLayout()
            {
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
                Height = Application.GetRealHeight(100)
            };
            scrolViewLayout.AddChidren(CDlayout);

            var CDImageButton = new Button()
            {
                Width = Application.GetRealWidth(80),
                Height = Application.GetRealHeight(76),
                UnSelectedImagePath = "MusicIcon/CD.png",
                 SelectedImagePath = "MusicIcon/CDSelected.png",
                TextAlignment = TextAlignment.Center,
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical
            };
            CDlayout.AddChidren(CDImageButton);
            var CDTextButton = new Button()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(100),
                TextID = MyInternationalizationString.MusicCD,
                TextSize = 15,
                TextAlignment = TextAlignment.Center,
                X=Application.GetRealWidth(130),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            CDlayout.AddChidren(CDTextButton);
            var CDnext1 = new Button()
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                TextAlignment = TextAlignment.Center,
                X = Application.GetRealWidth(550),
                Gravity = Gravity.CenterVertical
            };
            CDlayout.AddChidren(CDnext1);

            CDnext1.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
             {
                 // Sibling removal then self removal, in the same order as the other source rows.
                 Parent.RemoveAt(Parent.ChildrenCount - 2);
                 RemoveFromParent();
                 var playPage = new PlayPage();
                 ((MainPage.MainFrameLayout)).AddChidren(playPage);
                 playPage.Show(musicModel, new List<KeyAndValue>());
                 // SourceId 6 is set after Show, the same as in the CD label handler below.
                 playPage.SourceId = 6;
             };
            CDTextButton.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
             {
                 Parent.RemoveAt(Parent.ChildrenCount - 2);
                 RemoveFromParent();
                 var playPage = new PlayPage();
                 ((MainPage.MainFrameLayout)).AddChidren(playPage);
                 playPage.Show(musicModel, new List<KeyAndValue>());
                 playPage.SourceId = 6;
             };


            // FD row; its label and arrow both open a PlayPage with SourceId 9.
            var FDLayout = new RowLayout()
            {
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
                Height = Application.GetRealHeight(100)
            };
            scrolViewLayout.AddChidren(FDLayout);
            var FDImageButton = new Button()
            {
                Width = Application.GetRealWidth(80),
                Height = Application.GetRealHeight(76),
                UnSelectedImagePath = "MusicIcon/FD.png",
                 SelectedImagePath = "MusicIcon/FDSelected.png",
                TextAlignment = TextAlignment.Center,
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical
            };
            FDLayout.AddChidren(FDImageButton);
            var FDTextButton = new Button()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(100),
                TextID = MyInternationalizationString.MusicFD,
                TextSize = 15,
                TextAlignment = TextAlignment.Center,
                X=Application.GetRealWidth(130),
                TextColor =  SkinStyle.Current.MusicTextColor
            };
            FDLayout.AddChidren(FDTextButton);
            FDTextButton.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
             {
                 // Removes the sibling below this page and then this page before opening the
                 // PlayPage.
                 Parent.RemoveAt(Parent.ChildrenCount - 2);
                 RemoveFromParent();
                 var playPage = new PlayPage();
                 ((MainPage.MainFrameLayout)).AddChidren(playPage);
                 playPage.Show(musicModel, new List<KeyAndValue>());
                 playPage.SourceId = 9;
             };

            var FDnext = new Button()
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                TextAlignment = TextAlignment.Center,
                X = Application.GetRealWidth(550),
                Gravity = Gravity.CenterVertical
            };
            FDLayout.AddChidren(FDnext);

            FDnext.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
             {
                 Parent.RemoveAt(Parent.ChildrenCount - 2);
                 RemoveFromParent();
                 var playPage = new PlayPage();
                 ((MainPage.MainFrameLayout)).AddChidren(playPage);
                 playPage.Show(musicModel, new List<KeyAndValue>());
                 // Same SourceId 9 as the FD label handler.
                 playPage.SourceId = 9;
             };
            var btnLayout = new RowLayout()
            {
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
                Height = Application.GetRealHeight(100)
            };
            var btnLike = new Button()
            {
                Width = Application.GetRealWidth(105),
                Height = Application.GetRealHeight(113),
                UnSelectedImagePath = "MusicIcon/like.png",
                 SelectedImagePath = "MusicIcon/likeSelected.png",
                TextAlignment = TextAlignment.Center,
                X = Application.GetRealWidth(20),
                Gravity = Gravity.CenterVertical
            };
            btnLayout.AddChidren(btnLike);
            var btnLikeText = new Button()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(100),
                TextID = MyInternationalizationString.Musiclike,
                TextAlignment = TextAlignment.Center,
                X=Application.GetRealWidth(130)
            };
            btnLayout.AddChidren(btnLikeText);
            btnLikeText.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
             {
                 LikeList rakeList = new LikeList();
                 ((MainPage.MainFrameLayout)).AddChidren(rakeList);
                 rakeList.Show(musicModel);
             };
            var likeNext = new Button()
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                X = Application.GetRealWidth(550)
            };
            btnLayout.AddChidren(likeNext);
            likeNext.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
             {
                 LikeList rakeList = new LikeList();
                 ((MainPage.MainFrameLayout)).AddChidren(rakeList);
                 rakeList.Show(musicModel);
             };
        }
        /// <summary>
        /// Blocking; call it off the UI thread, as both read handlers do. Fetches playlist names
        /// and then song names one request at a time, stores them on musicModel for the SD source
        /// (1) or any other source value, then writes the current room out as JSON.
        /// </summary>
        private void readPlayList(MusicModel musicModel, int sourceID)
        {

            // Fresh lists are built and assigned at the end, so the model's previous lists are
            // replaced whole rather than merged.
            List<KeyAndValue> typeList = new List<KeyAndValue>();
            List<KeyAndValue> listList = new List<KeyAndValue>();
            List<KeyAndValue> songList = new List<KeyAndValue>();

            // The only type entry, so the outer loop below runs exactly once with type number 001.
            typeList.Add(new KeyAndValue() { number = "001", name = "Default" });

            for (int i = 0; i < typeList.Count; i++)
            {
                string typeNumberString = typeList[i].number;
                int j = 0;
                byte[] b;
                // Requests list 1, 2, 3 and so on until a reply has byte 15 equal to 0x31 or a
                // request returns null; the break on null leaves before the loop condition reads
                // b.
                do
                {
                    j++;
                    string listNumberStr = "";
                    // Pads the index to three digits: 7 gives 007, 42 gives 042, and 123 stays
                    // 123; from 1000 on the number has four digits.
                    if (j < 10)
                    {
                        listNumberStr = "00" + j.ToString();
                    }
                    else if (j < 100)
                    {
                        listNumberStr = "0" + j.ToString();
                    }
                    else
                    {
                        listNumberStr = j.ToString();
                    }
                    // The request text is the fixed prefix, the source value, LIST, the type
                    // number, the list number and a final 1; with source 1, type 001 and list 2
                    // that is *Z011LIST0010021.
                    b = Control.ControlBytesSendHasReturn(Command.ControlMusicModel2, musicModel.SubnetID, musicModel.DeviceID, MusicModel.MusiceBytes("*Z01" + sourceID.ToString() + "LIST" + typeNumberString + listNumberStr + "1"));
                    if (b == null)
                    {
                        break;
                    }
                    // The name starts at byte 18; the loop steps two bytes at a time until the
                    // pair 0x00 0x03 or the end, swapping each pair in place so the big-endian
                    // UTF-16 text decodes with Encoding.Unicode, which is little-endian. strLength
                    // counts the bytes kept, so four characters before the terminator give 8.
                    int strLength = 0;
                    //转unicode
                    for (int q = 18; q < b.Length - 1; q += 2)
                    {
                        if (b[q] == (byte)0x00 && b[q + 1] == (byte)0x03)
                        {
                            break;
                        }
                        strLength += 2;

                        var temp = b[q];
                        b[q] = b[q + 1];
                        b[q + 1] = temp;
                    }
                    // Decodes only the strLength bytes from offset 18, so the terminator pair and
                    // anything after it are left out.
                    var listText = Encoding.Unicode.GetString(b, 18, strLength);
                    // The key is type number plus list number, such as 001002; a repeated key
                    // keeps the first name read.
                    if (listList.Find(kv => kv.number == typeNumberString + listNumberStr) == null)
                    {
                        listList.Add(new KeyAndValue() { number = typeNumberString + listNumberStr, name = listText });

                    }
                } while (b[15] != (byte)0x31);
            }

            // Second phase: for every playlist found, fetch its songs in batches until an end
            // marker or a failed request.
            for (int i = 0; i < listList.Count; i++)
            {
                string listNumberString = listList[i].number;
                //分批取
                int j = 0;
                // Exits only through a null reply or an end marker on a newly added song.
                while (true)
                {
                    // Song indices restart at 1 for each playlist and are padded to three digits
                    // the same way as list numbers.
                    j++;
                    string songNumberStr = "";
                    if (j < 10)
                    {
                        songNumberStr = "00" + j.ToString();
                    }
                    else if (j < 100)
                    {
                        songNumberStr = "0" + j.ToString();
                    }
                    else
                    {
                        songNumberStr = j.ToString();
                    }
                    // Same request layout as the list read but with SONG and the full playlist
                    // number, so list 001002 and song 5 give *Z011SONG0010020051 for source 1.
                    byte[] b = Control.ControlBytesSendHasReturn(Command.ControlMusicModel2, musicModel.SubnetID, musicModel.DeviceID, MusicModel.MusiceBytes("*Z01" + sourceID.ToString() + "SONG" + listNumberString + songNumberStr + "1"));
                    if (b == null)
                    {
                        break;
                    }
                    int strLength = 0;
                    // Song names start at byte 21 and end at the same 0x00 0x03 pair, with the
                    // same in-place byte swap.
                    for (int q = 21; q < b.Length - 1; q += 2)
                    {
                        if (b[q] == (byte)0x00 && b[q + 1] == (byte)0x03)
                        {
                            break;
                        }
                        strLength += 2;

                        var temp = b[q];
                        b[q] = b[q + 1];
                        b[q + 1] = temp;
                    }
                    var songText = Encoding.Unicode.GetString(b, 21, strLength);
                    // Song keys extend the playlist key, so song 5 of 001002 becomes 001002005,
                    // which is what the StartsWith filters in Show rely on.
                    if (songList.Find(kv => kv.number == listNumberString + songNumberStr) == null)
                    {
                        songList.Add(new KeyAndValue() { number = listNumberString + songNumberStr, name = songText });
                        // The end marker at byte 18 is checked only when the song was new; a
                        // repeated number skips the check and the loop asks for the next index.
                        var songendType = b[18];
                        if (songendType == (byte)0x31)
                        {
                            break;
                        }
                    }
                }
            }
            // Source 1 fills the SD card collections; every other value fills the NAS collections.
            if (sourceID == 1)
            {
                musicModel.SDCardTypeList = typeList;
                musicModel.SDCardListList = listList;
                musicModel.SDCardSongList = songList;
            }
            else
            {
                musicModel.NASTypeList = typeList;
                musicModel.NASListList = listList;
                musicModel.NasSongList = songList;
            }

            // Serializes the whole current room, not only this model, and writes it as UTF-8 bytes
            // to a file named from the room name.
            var json = JsonConvert.SerializeObject(Room.CurrentRoom);
            FileUtils.WriteFileByBytes("Room_" + Room.CurrentRoom.Name, CommonPage.MyEncodingUTF8.GetBytes(json));
        }
    }
}
