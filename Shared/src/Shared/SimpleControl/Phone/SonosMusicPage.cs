/*
 * Builds a phone page that lists the Sonos players found on the gateway, with a play/pause button,
 * a volume slider and a grouping dialog for each one. Show lays out the page, points
 * SuperGateWay.ScenePage at the current gateway and clears the static SonosMusic.SonosMusicList.
 * It then calls seachsonosMusic, which reads device files on a background task and fills that
 * list. The callback then runs readGroup and then sonosMusicView on the main thread.
 * sonosMusicView starts one endless polling task per SonosMusic-typed card, and those tasks
 * register their threads in the static threadLists so that RemoveFromParent can abort them. The
 * list, the thread registry and the ScenePage address are all static, so every instance of this
 * page shares them.
 */
using Newtonsoft.Json.Linq;
using Shared;
using Shared.IO;
using Shared.SimpleControl;
using Shared.SimpleControl.R;
using SuperGateWay;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    public class SonosMusicPage : FrameLayout
    {
        /// <summary>
        /// Registry shared by every page instance. Each polling task started in sonosMusicView adds
        /// its current thread here under the name "sonos", and clearA31Threads removes and aborts
        /// them.
        /// </summary>
        static List<Thread> threadLists = new List<Thread>();
        /// <summary>
        /// Target shape for each element of an object's "function" JSON array in seachsonosMusic.
        /// Only sid is read there. It is a hex string whose bit fields give subnet, device, type,
        /// service byte and channel.
        /// </summary>
        [Serializable]
        class Function
        {


            public string sid;
            public Dictionary<string, object> attr;
        }
        /// <summary>
        /// Created in Show and passed to sonosMusicView, which stacks one card per shown player
        /// inside it.
        /// </summary>
        MusicVerticalScrolViewLayout verticalScrolViewLayout;
        /// <summary>
        /// Re-enables scrolling of the shared device page view, which Show turned off, before
        /// detaching. It then stops the polling threads, so no further UI updates are queued for
        /// this page's controls.
        /// </summary>
        public override void RemoveFromParent()
        {
            UserMiddle.DevicePageView.ScrollEnabled = true;
            base.RemoveFromParent();
            clearA31Threads();
        }

        /// <summary>
        /// Works on a FindAll snapshot of the "sonos" threads, so removing entries from threadLists
        /// inside the loop does not break enumeration. Because the registry is static, this stops
        /// the threads started by every page instance, not just this one.
        /// </summary>
        static void clearA31Threads()
        {
            var list = threadLists.FindAll(obj=>obj.Name== "sonos");
            foreach (var t in list)
            {
                try
                {
                    threadLists.Remove(t);
                    if (t.IsAlive)
                    {
                        // On runtimes that do not support Thread.Abort, the
                        // PlatformNotSupportedException is swallowed and the thread is only
                        // removed from the registry.
                        try { t.Abort(); } catch (System.PlatformNotSupportedException) { }
                    }
                }
                catch (Exception ee)
                {
                    Utlis.WriteLine(ee.Message);
                }
            }
        }

        /// <summary>
        /// Must run after the page has been added to its parent. Layout is three bands stacked by
        /// Bottom: a 36-unit strip, a 100-unit header with back, title and refresh buttons, then a
        /// 1000-unit body that holds the card list. The Sonos search starts only after the layout
        /// is built.
        /// </summary>
        public void Show()
        {
            // RemoveFromParent turns scrolling back on.
            UserMiddle.DevicePageView.ScrollEnabled = false;
            BackgroundColor = 0xFF2F2F2F;
            var topView = new FrameLayout
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            };
            AddChidren(topView);
            var middleTopView = new FrameLayout
            {
                Height = Application.GetRealHeight(100),
                Y = topView.Bottom,
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            };
            AddChidren(middleTopView);
            var middleView = new FrameLayout
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(1000),
                BackgroundImagePath = "MusicIcon/MusicBackgroun.png",
                Y = middleTopView.Bottom
            };
            AddChidren(middleView);




            verticalScrolViewLayout = new MusicVerticalScrolViewLayout
            {
            };
            verticalScrolViewLayout.ReplaceChanged += (arg1, arg2) =>
            {
            };
            verticalScrolViewLayout.LongPressAction += (arg) =>
           {
           };


            middleView.AddChidren(verticalScrolViewLayout);




            // The back button reacts on MouseDown, not MouseUp. It goes through the overridden
            // RemoveFromParent, so leaving the page also clears the polling threads.
            var backImage = new Button
            {
                Width = Application.GetMinRealAverage(72),
                Height = Application.GetMinRealAverage(89),
                X = Application.GetRealWidth(-1),
                Gravity = Gravity.Left | Gravity.Center,
                UnSelectedImagePath = "MusicIcon/MusicBack.png",
            };
            middleTopView.AddChidren(backImage);
            backImage.MouseDownEventHandler += (sender, e) =>
            {

                RemoveFromParent();
            };

            var titleButton = new Button
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(60),
                TextID = MyInternationalizationString.MusicDevicelist,
                Gravity = Gravity.Center,
                TextColor = SkinStyle.Current.MusicTextColor,

            };
            middleTopView.AddChidren(titleButton);

            Button btn = new Button
            {
                Width = Application.GetMinRealAverage(60),
                Height = Application.GetMinRealAverage(80),
                X = Application.GetRealWidth(545),
                Gravity = Gravity.Left | Gravity.Center,
                UnSelectedImagePath = "MusicIcon/seekdevice.png",
            };
            middleTopView.AddChidren(btn);
            // Refresh builds a brand new SonosMusicPage on the same DevicePageView. It moves
            // PageIndex to 0 before adding the page and to 1 after Show, which runs the whole
            // search and group read again. The same sequence is used after a group change is sent.
            btn.MouseUpEventHandler += (sender, e) =>
            {
                UserMiddle.DevicePageView.PageIndex = 0;
                SonosMusicPage page = new SonosMusicPage();
                UserMiddle.DevicePageView.AddChidren(page);
                page.Show();
                UserMiddle.DevicePageView.PageIndex = 1;
            };



            // Supplies the subnet and device address used for every Sonos command on this page.
            var gateWay = SuperGateWay.GateWay.gateWay();
            // The gateway named "GateWay_RENVETO_ABC" is skipped, so the page stays empty for it.
            if (gateWay.Name != "GateWay_RENVETO_ABC")
            {
                // These static fields are the destination that readGroup and the grouping dialog
                // pass to ControlBytesSendHasReturn. They must be set before the search callback
                // runs.
                SuperGateWay.ScenePage.SubnetID = gateWay.SubnetID;
                SuperGateWay.ScenePage.DeviceID = gateWay.DeviceID;
                // The list is static and shared. Clearing it here means a rebuilt page starts from
                // an empty set, and the CommonLoopID check in seachsonosMusic only deduplicates
                // within this search.
                SonosMusic.SonosMusicList.Clear();
                // The callback runs on the main thread after the loading indicator is hidden. It
                // runs even when the search failed or found nothing.
                seachsonosMusic(() =>
                {

                    // With no players found, no cards are drawn and the page stays with only its
                    // header.
                    if (SonosMusic.SonosMusicList.Count == 0)
                        return;
                    // readGroup must run before sonosMusicView. It fills slaves and sets
                    // ServerClientType and IsCanShow, which the cards read when they are built and
                    // on every poll.
                    readGroup();

                    sonosMusicView(verticalScrolViewLayout);

                });
            }


        }






        /// <summary>
        /// Builds one card for each list entry whose IsCanShow is set. Each card's buttons and
        /// polling task capture that entry, so later changes to the entry show up on the card. Only
        /// entries whose Type is SonosMusic get a polling task.
        /// </summary>
        void sonosMusicView(MusicVerticalScrolViewLayout verticalScrolViewLayout)
        {
            foreach (var tempSonosMusic in SonosMusic.SonosMusicList)
            {
                if (tempSonosMusic.IsCanShow)
                {

                    // Cards stack by child count. The first card sits at Y 0, the second at 1 ×
                    // 210, the third at 2 × 210, all in real-height units. The card's Tag holds
                    // its player.
                    var bottombackView = new FrameLayout
                    {
                        Width = Application.GetRealWidth(616),
                        Height = Application.GetRealHeight(210),
                        X = Application.GetRealWidth(12),
                        Y = verticalScrolViewLayout.ChildrenCount * Application.GetRealHeight(210),
                        Tag = tempSonosMusic
                    };
                    verticalScrolViewLayout.AddChidren(bottombackView);


                    // The inner panel is offset 20 units down inside the 210-unit slot and is 190
                    // high, which leaves a gap between cards.
                    var backView = new FrameLayout
                    {
                        Y = Application.GetRealHeight(20),
                        X = Application.GetRealWidth(12),
                        Width = Application.GetRealWidth(616),
                        Height = Application.GetRealHeight(190),
                        BackgroundColor = SkinStyle.Current.MusicPalyerView,
                        Tag = tempSonosMusic
                    };
                    bottombackView.AddChidren(backView);

                    var topbackView = new FrameLayout
                    {
                        Height = Application.GetRealHeight(80),
                        Y = Application.GetRealHeight(3)
                    };
                    backView.AddChidren(topbackView);
                    // An empty player name is shown as the literal "UnKown".
                    var sonoslabel = new Button
                    {
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(80),
                        Text = tempSonosMusic.name == "" ? "UnKown" : tempSonosMusic.name,
                        TextAlignment = TextAlignment.Left,
                        X = Application.GetRealWidth(29),
                        Gravity = Gravity.Left | Gravity.Center,
                        TextColor = SkinStyle.Current.MusicTextColor,

                    };
                    topbackView.AddChidren(sonoslabel);




                    // This text button opens the grouping dialog for the player on this card. The
                    // poller blanks and disables it when the player is a group member.
                    var btntext = new Button
                    {

                        Width = Application.GetRealWidth(100),
                        Height = Application.GetRealHeight(80),
                        TextID = MyInternationalizationString.sync,
                        TextAlignment = TextAlignment.Left,
                        X = Application.GetRealWidth(380),
                        Gravity = Gravity.Left | Gravity.Center,
                        TextColor = SkinStyle.Current.MusicTextColor,

                    };
                    topbackView.AddChidren(btntext);
                    btntext.MouseUpEventHandler += (sender, e) =>
                    {

                        // Transparent layer over the whole main frame that hosts the dialog.
                        // Tapping the layer itself closes it without sending anything.
                        var flMain = new FrameLayout
                        {
                            BackgroundColor = 0x00000000
                        };
                        MainPage.MainFrameLayout.AddChidren(flMain);
                        flMain.MouseUpEventHandler += (sender, e) =>
                        {

                            flMain.RemoveFromParent();
                        };

                        // The three dialog parts stack up from the bottom of the design height.
                        // The header starts at DesignHeight − 500, the 300-unit list at
                        // DesignHeight − 400, and the 100-unit button at the list's bottom,
                        // DesignHeight − 100.
                        var btnOk = new Button()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 300 - 100 - 100),
                            Height = Application.GetRealHeight(100),
                            TextID = MyInternationalizationString.addtogroup,
                            TextSize = 16,
                            BackgroundColor = 0xFF1F1F1F,
                        };
                        flMain.AddChidren(btnOk);

                        var devicelist = new VerticalScrolViewLayout
                        {
                            Height = Application.GetRealHeight(300),
                            Y = Application.GetRealHeight(Application.DesignHeight - 300 - 100),
                            BackgroundColor = 0xFF2F2F2F
                        };
                        flMain.AddChidren(devicelist);

                        var btnCancel = new Button()
                        {
                            Y = devicelist.Bottom,
                            Height = Application.GetRealHeight(100),
                            TextID = MyInternationalizationString.complete,
                            TextSize = 16,
                            BackgroundColor = 0xFF1F1F1F,
                        };
                        flMain.AddChidren(btnCancel);

                        // Holds the uids ticked in this dialog. A new list is built each time the
                        // dialog opens.
                        var uidlist = new List<string>();
                        uidlist.Clear();
                        // Every player in the shared list gets a row, including this card's own
                        // player and entries that are not shown as cards.
                        foreach (var musics in SonosMusic.SonosMusicList)
                        {
                            var rowlayout = new RowLayout
                            {
                                Height = Application.GetRealHeight(100),

                            };
                            devicelist.AddChidren(rowlayout);
                            Button btnCode = new Button
                            {
                                Width = Application.GetRealWidth(300),
                                Height = Application.GetRealHeight(100),
                                X = Application.GetRealWidth(30),
                                TextAlignment = TextAlignment.Left,
                                Gravity = Gravity.Left | Gravity.Center,
                                Text = musics.name == "" ? "UnKown" : musics.name,
                            };
                            rowlayout.AddChidren(btnCode);

                            Button btnCheck = new Button
                            {
                                Width = Application.GetRealWidth(60),
                                Height = Application.GetRealHeight(59),
                                Gravity = Gravity.Left | Gravity.Center,
                                X = Application.GetRealWidth(515),
                                SelectedImagePath = "Light/CheckOn.png",
                                UnSelectedImagePath = "Light/Check.png"
                            };
                            rowlayout.AddChidren(btnCheck);

                            // Players already in this card's group (slaves.playerIds from
                            // readGroup) start ticked and are put into uidlist, so confirming
                            // without changes sends the current group.
                            if (tempSonosMusic.slaves.playerIds.Find(obj => obj == musics.uid) != null)
                            {
                                btnCheck.IsSelected = true;
                                uidlist.Add(musics.uid);
                            }
                            // One toggle handler is attached to the row, its label and its check
                            // box, so a tap on any of them flips the tick. The Contains checks
                            // keep uidlist free of duplicates and keep a remove from touching
                            // absent uids.
                            EventHandler<MouseEventArgs> func = (sender1, e1) =>
                            {
                                btnCheck.IsSelected = !btnCheck.IsSelected;
                                if (btnCheck.IsSelected)
                                {
                                    if (!uidlist.Contains(musics.uid.ToString()))
                                    {
                                        uidlist.Add(musics.uid.ToString());
                                    }
                                }
                                else
                                {
                                    if (uidlist.Contains(musics.uid.ToString()))
                                    {
                                        uidlist.Remove(musics.uid.ToString());
                                    }
                                }
                            };
                            rowlayout.MouseUpEventHandler += func;
                            btnCode.MouseUpEventHandler += func;
                            btnCheck.MouseUpEventHandler += func;

                        }


                        // The "complete" button closes the dialog first, then builds and sends the
                        // setGroup request. Any exception, including a reply that is not valid
                        // JSON, is swallowed, and the page is then not rebuilt.
                        btnCancel.MouseUpEventHandler += (sender, e) =>
                        {
                            flMain.RemoveFromParent();
                            
                            // With nothing ticked, the group is sent as just this card's own
                            // player.
                            if (uidlist.Count == 0)
                            {
                                uidlist.Add(tempSonosMusic.uid);
                            }
                            var sid = "";
                            try
                            {
                                // Chooses the first sid whose service byte, bits 16–23, equals
                                // 0x12. For example, "0A0B0C120001" shifted right by 16 gives
                                // 0x0A0B0C12, and masking with 0xFF leaves 0x12, so that sid is
                                // picked.
                                foreach (var id in tempSonosMusic.sidlist)
                                {
                                    var ser = (byte)((Convert.ToUInt64(id, 16) >> 16) & 0xFF);
                                    if (ser == 0x12)
                                    {
                                        sid = id;
                                        break;
                                    }
                                }
                                // If no sid carries that service byte, nothing is sent and the
                                // page is left as it is.
                                if (sid != "")
                                {
                                    // Builds {"sid": sid, "event": {"type": "music", "cmd":
                                    // "setGroup", "cmdData": {"playerIds": [...]}}}, with the
                                    // ticked uids under playerIds.
                                    JObject json = new JObject();

                                    JObject jobject = new JObject();
                                    JObject jobject1 = new JObject();
                                    JArray palyers = new JArray();

                                    json.Add("sid", sid);
                                    json.Add("event", jobject);
                                    jobject.Add("type", "music");
                                    jobject.Add("cmd", "setGroup");
                                    jobject.Add("cmdData", jobject1);
                                    jobject1.Add("playerIds", palyers);
                                    palyers.Add(uidlist);


                                    byte[] rbytes = System.Text.Encoding.UTF8.GetBytes(json.ToString());
                                    // Sends the UTF-8 JSON as a SonosControl command to the
                                    // gateway address set in Show and waits for the returned
                                    // bytes. The result can be null.
                                    var recData = Control.ControlBytesSendHasReturn(Command.SonosControl, SuperGateWay.ScenePage.SubnetID, SuperGateWay.ScenePage.DeviceID, rbytes);
                                    DateTime dtstart = DateTime.Now;
                                    // Checks the reply once for event.success true, then
                                    // rebuilds the page whatever the outcome.
                                    while ((DateTime.Now - dtstart).TotalSeconds < 10)
                                    {
                                        if (recData != null)
                                        {
                                            var retData = System.Text.Encoding.UTF8.GetString(recData);
                                            if (retData != null)
                                            {
                                                var jsondata = JObject.Parse(retData);
                                                if (jsondata != null && Convert.ToBoolean(jsondata["event"]["success"]))
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        break;
                                    }

                                    // The page is rebuilt whether or not the reply reported
                                    // success, so the new page's readGroup shows whatever grouping
                                    // the gateway now reports.
                                    UserMiddle.DevicePageView.PageIndex = 0;
                                    SonosMusicPage page = new SonosMusicPage();
                                    UserMiddle.DevicePageView.AddChidren(page);
                                    page.Show();
                                    UserMiddle.DevicePageView.PageIndex = 1;




                                }
                            }
                            catch
                            {

                            }
                        };
                    };
                    // Play/pause toggle. Its selected state means playing, and the poller keeps it
                    // in step with sonosPlayStatus.playbackState.
                    var sync = new Button
                    {
                        Width = Application.GetRealWidth(80),
                        Height = Application.GetRealHeight(80),
                        X = Application.GetRealWidth(515),
                        Gravity = Gravity.Left | Gravity.Center,
                        UnSelectedImagePath = "MusicIcon/MusicPlay.png",
                        SelectedImagePath = "MusicIcon/MusicPlaySelected.png",
                        Tag = tempSonosMusic
                    };
                    topbackView.AddChidren(sync);



                    // Sends control 0 with value 2 when the button was selected and with value 1
                    // when it was not. The cached playbackState is updated at once to match, so
                    // the next 500 ms poll keeps the new state instead of flipping the button back
                    // before fresh status arrives.
                    sync.MouseUpEventHandler += (sender, e) =>
                    {
                        Button tempsync = (Button)sender;

                        if (tempsync.IsSelected)
                        {
                            tempsync.IsSelected = false;
                            tempSonosMusic.eventsend(tempSonosMusic, 0, 2);
                            tempSonosMusic.sonosPlayStatus.playbackState = 2;
                        }
                        else
                        {
                            tempsync.IsSelected = true;
                            tempSonosMusic.eventsend(tempSonosMusic, 0, 1);
                            tempSonosMusic.sonosPlayStatus.playbackState = 1;
                        }


                    };


                    // Cover art. It starts with the default icon, and the poller replaces it with
                    // a cached or downloaded image.
                    ImageView sonosimage = new ImageView
                    {
                        Width = Application.GetRealWidth(80),
                        Height = Application.GetRealHeight(80),
                        X = Application.GetRealWidth(30),
                        Y = Application.GetRealHeight(90),
                        Radius = (uint)Application.GetRealHeight(8),
                        ImagePath = "MusicIcon/musicplay1.png",
                    };
                    backView.AddChidren(sonosimage);

                    var currentMusic = new Button
                    {
                        Width = Application.GetRealWidth(350),
                        Height = Application.GetRealHeight(50),
                        X = Application.GetRealWidth(135),
                        Y = Application.GetRealHeight(60),
                        TextSize = 12,
                        TextAlignment = TextAlignment.Left,
                        Text = "UnKown",
                        TextColor = SkinStyle.Current.MusicTextColor,

                    };

                    backView.AddChidren(currentMusic);

                    var currentartist = new Button
                    {
                        Height = Application.GetRealHeight(50),
                        X = Application.GetRealWidth(135),
                        Y = Application.GetRealHeight(95),
                        TextSize = 12,
                        TextAlignment = TextAlignment.Left,
                        Text = "UnKown",
                        TextColor = SkinStyle.Current.MusicArtistTextColor,

                    };
                    backView.AddChidren(currentartist);
                    // Tapping the cover, title or artist opens the SonosPlay detail page for this
                    // player. Nothing happens for a group member, whose ServerClientType is −1.
                    EventHandler<MouseEventArgs> func1 = (sender, e) =>
                       {
                           if (tempSonosMusic.ServerClientType == -1)
                               return;
                           SonosPlay playPage = new SonosPlay();
                           MainPage.MainFrameLayout.AddChidren(playPage);
                           playPage.Show(tempSonosMusic);
                       };
                    sonosimage.MouseUpEventHandler += func1;
                    currentMusic.MouseUpEventHandler += func1;
                    currentartist.MouseUpEventHandler += func1;

                    var btnvolume = new Button
                    {
                        Width = Application.GetRealWidth(33),
                        Height = Application.GetRealHeight(31),
                        X = Application.GetRealWidth(145),
                        Y = Application.GetRealHeight(145),
                        UnSelectedImagePath = "MusicIcon/MusicVoice.png",
                    };
                    backView.AddChidren(btnvolume);

                    // Volume slider from 0 to 100. The poller sets its Progress from the cached
                    // vol string.
                    HorizontalSeekBar sliderBarView = new HorizontalSeekBar
                    {
                        Width = Application.GetRealWidth(380),
                        Height = Application.GetRealHeight(50),
                        Radius = (uint)Application.GetRealHeight(25),
                        Y = Application.GetRealHeight(135),
                        X = Application.GetRealWidth(200),
                        Max = 100,
                        ProgressColor = 0xFFFE5E00,
                        ThumbRadius = 9,
                        ThumbColor = SkinStyle.Current.HorizontalSeekBarThumbColor,
                        Tag = tempSonosMusic
                    };

                    // Each progress change sends control 28 with the new value and stores it in
                    // the cached vol as a string, so the next poll does not move the thumb back.
                    sliderBarView.ProgressChanged += (sender, e) =>
                    {
                        tempSonosMusic.eventsend(tempSonosMusic, 28, sliderBarView.Progress);
                        tempSonosMusic.sonosPlayStatus.vol = sliderBarView.Progress.ToString();
                    };



                    backView.AddChidren(sliderBarView);
                    // Starts an endless polling loop for this card on a pool task. It ends only
                    // through clearA31Threads or process exit.
                    if (tempSonosMusic.Type == DeviceType.SonosMusic)
                    {
                        Task.Run(() =>
                          {
                              // The "sonos" name is what clearA31Threads filters on. Registering
                              // the thread is what lets the page stop it.
                              Thread.CurrentThread.Name = "sonos";
                              threadLists.Add(Thread.CurrentThread);
                              // The timer starts 5 seconds in the past, so the first pass sends a
                              // status request at once and later passes send one every 5 seconds.
                              var curtime = DateTime.Now.AddSeconds(-5);
                              while (true)
                              {
                                  if ((DateTime.Now - curtime).TotalSeconds >= 5)
                                  {
                                      curtime = DateTime.Now;
                                      // Control 35 with value 999 asks the player for status. The
                                      // reply is not read here. The loop only shows what is cached
                                      // in sonosPlayStatus.
                                      tempSonosMusic.eventsend(tempSonosMusic, 35, 999);
                                  }

                                  // Each 500 ms pass queues one UI refresh on the main thread from
                                  // the cached status. The refresh is independent of the 5-second
                                  // request cadence.
                                  Application.RunOnMainThread(() =>
                                  {
                                      try
                                      {
                                          // Cover images are cached as files named this prefix
                                          // plus the song name. If no such file exists, the
                                          // default icon is shown and a separate task downloads
                                          // from imageUrl. The downloaded path is applied only
                                          // when SonosMusicImage returns a non-null path.
                                          var sonosMusicImage = "SonosMusicImage_";
                                          if (FileUtils.Exists(sonosMusicImage + tempSonosMusic.sonosPlayStatus.songName))
                                          {
                                              sonosimage.ImagePath = sonosMusicImage + tempSonosMusic.sonosPlayStatus.songName;
                                          }
                                          else
                                          {
                                              sonosimage.ImagePath = "MusicIcon/musicplay1.png";
                                              Task.Run(() =>
                                              {
                                                  var filePath = SonosMusic.SonosMusicImage(tempSonosMusic.sonosPlayStatus.imageUrl, tempSonosMusic.sonosPlayStatus.songName);
                                                  if (filePath != null)
                                                  {
                                                      Application.RunOnMainThread(() =>
                                                      {
                                                          sonosimage.ImagePath = filePath;

                                                      });
                                                  }
                                              });
                                          }

                                          // A playbackState of 1 means playing and selects the
                                          // toggle. Any other value deselects it.
                                          if (tempSonosMusic.sonosPlayStatus.playbackState == 1)
                                          {
                                              sync.IsSelected = true;
                                          }
                                          else
                                          {
                                              sync.IsSelected = false;
                                          }
                                          currentMusic.Text = tempSonosMusic.sonosPlayStatus.songName;
                                          currentartist.Text = tempSonosMusic.sonosPlayStatus.artist;
                                          // int.Parse throws when vol is not an integer. The catch
                                          // then skips only the volume update, because the title
                                          // and artist were already set.
                                          sliderBarView.Progress = int.Parse(tempSonosMusic.sonosPlayStatus.vol);
                                      }
                                      catch (Exception ee)
                                      {
                                          var temp = ee.Message;
                                      }
                                      // Every control is first re-enabled at full alpha. They are
                                      // dimmed to 0.5 and disabled only while the player is a
                                      // group member (−1), so a player that leaves a group becomes
                                      // usable again on the next pass. The volume icon and slider
                                      // are not touched.
                                      try
                                      {
                                          btntext.Alpha = 1;
                                          btntext.Enable = true;
                                          sync.Alpha = 1;
                                          sync.Enable = true;
                                          sonosimage.Alpha = 1;
                                          sonosimage.Enable = true;
                                          currentMusic.Alpha = 1;
                                          currentMusic.Enable = true;
                                          currentartist.Alpha = 1;
                                          currentartist.Enable = true;
                                          if (tempSonosMusic.ServerClientType == -1)
                                          {
                                              sync.IsSelected = false;
                                              currentMusic.Text = "";
                                              currentartist.Text = "";
                                              btntext.Text = "";


                                              btntext.Alpha = 0.5f;
                                              btntext.Enable = false;
                                              sync.Alpha = 0.5f;
                                              sync.Enable = false;
                                              sonosimage.Alpha = 0.5f;
                                              sonosimage.Enable = false;
                                              currentMusic.Alpha = 0.5f;
                                              currentMusic.Enable = false;
                                              currentartist.Alpha = 0.5f;
                                              currentartist.Enable = false;
                                          }
                                      }
                                      catch
                                      { }
                                  });
                                  // Sets the 500 ms period of the loop.
                                  System.Threading.Thread.Sleep(500);
                              }
                          });
                    }
                }
            }


        }
        /// <summary>
        /// Asks the gateway for the current Sonos groups and writes the result into the shared
        /// list. A coordinator gets its group in slaves and ServerClientType 0 (alone) or 1
        /// (leading two or more players). Every other member present in the list gets −1. Any
        /// exception is swallowed, leaving the entries updated so far as they are.
        /// </summary>
        void readGroup()
        {
            var sid = "";
            SonosMusic music = null;
            try
            {
                // The break leaves only the inner loop, so the outer loop keeps going. sid ends as
                // the first 0x0F sid of the last player that has one, and music ends as the last
                // player in the list.
                foreach (var temp in SonosMusic.SonosMusicList)
                {
                    foreach (var id in (music = temp).sidlist)
                    {
                        if (id != null)
                        {
                            var ser = (byte)((Convert.ToUInt64(id, 16) >> 16) & 0xFF);
                            if (ser == 0x0F)
                            {
                                sid = id;
                                break;
                            }
                        }
                    }
                }
                // A non-empty list always sets music, so in practice this check depends on finding
                // a sid whose service byte is 0x0F.
                if (sid != "" && music != null)
                {
                    // Builds {"sid": sid, "event": {"type": "music", "cmd": "getGroupInfo"}} with
                    // no cmdData. The unused palyers array is not attached.
                    JObject json = new JObject();

                    JObject jobject = new JObject();
                    JObject jobject1 = new JObject();
                    JArray palyers = new JArray();

                    json.Add("sid", sid);
                    json.Add("event", jobject);
                    jobject.Add("type", "music");
                    jobject.Add("cmd", "getGroupInfo");

                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json.ToString());
                    var data = Control.ControlBytesSendHasReturn(Command.SonosControl, SuperGateWay.ScenePage.SubnetID, SuperGateWay.ScenePage.DeviceID, bytes);
                    if (data != null)
                    {
                        var jsondata = JObject.Parse(System.Text.Encoding.UTF8.GetString(data));
                        if (jsondata == null)
                            return;
                        // Only a reply whose event.success converts to true is used. Its
                        // event.data.groups array holds one object per group.
                        if (Convert.ToBoolean(jsondata["event"]["success"]))
                        {
                            var item = jsondata["event"]["data"]["groups"];
                            if (item != null)
                            {

                                foreach (var groups in item)
                                {

                                    // Each group object is deserialized into SonosSlaves, which
                                    // carries coordinatorId and playerIds.
                                    var slaves = Newtonsoft.Json.JsonConvert.DeserializeObject<SonosMusic.SonosSlaves>(groups.ToString());
                                    if (slaves != null)
                                    {
                                        // The group is applied only if its coordinator uid matches
                                        // a player found by the search. Groups led by unknown
                                        // players are ignored.
                                        var currentsonosMusic = SonosMusic.SonosMusicList.Find(obj => slaves.coordinatorId == obj.uid);
                                        if (currentsonosMusic != null)
                                        {
                                            currentsonosMusic.slaves = slaves;
                                            currentsonosMusic.IsCanShow = true;
                                            currentsonosMusic.ServerClientType = 0;
                                            // For example, a group with coordinatorId A and
                                            // playerIds [A, B] sets A to 1 and B to −1. Both stay
                                            // shown, and the poller then greys B out.
                                            if (currentsonosMusic.slaves.playerIds.Count >= 2)
                                            {
                                                currentsonosMusic.ServerClientType = 1;
                                                foreach (var id in currentsonosMusic.slaves.playerIds)
                                                {
                                                    foreach (var tempsonosMusic in SonosMusic.SonosMusicList)
                                                    {
                                                        if (id == tempsonosMusic.uid && tempsonosMusic.uid != currentsonosMusic.uid)
                                                        {
                                                            tempsonosMusic.ServerClientType = -1;
                                                            tempsonosMusic.IsCanShow = true;
                                                        }
                                                    }

                                                }

                                            }



                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch
            {

            }

        }
        /// <summary>
        /// Runs on the main thread up to the await. It starts the loading indicator and moves the
        /// device scan to a pool task that fills SonosMusic.SonosMusicList. The finally block
        /// always hides the indicator and invokes the callback on the main thread, even after an
        /// early return or a swallowed exception.
        /// </summary>
        async void seachsonosMusic(Action action)
        {

            MainPage.Loading.Start();
            await Task.Run(() =>
            {
                try
                {
                    // Device identifiers can carry a ".json" suffix, which is stripped before each
                    // lookup. A null result ends the scan, and the finally block still runs the
                    // callback.
                    var devices = SuperGateWay.Control.GetDevicesUidList();
                    if (devices == null)
                        return;
                    foreach (var device in devices)
                    {
                        // A device file that fails to load or parse is skipped, and the rest
                        // still load.
                        try
                        {
                            // Only UIDs whose fourth character is "8" are opened. A UID shorter than
                            // four characters makes Substring throw, and that entry is skipped too.
                            if (device.Substring(3, 1) == "8")
                            {
                                var devicejson = SuperGateWay.Control.GetDeviceByUID(device.Replace(".json", ""));
                                if (devicejson != null)
                                {

                                    var data = Newtonsoft.Json.JsonConvert.DeserializeObject<SuperGateWay.SuperCommon>(devicejson);
                                    if (data != null)
                                    {
                                        // Each gateway object is a dictionary. Its "function"
                                        // value is turned back into a JSON string and deserialized
                                        // as a list of Function entries.
                                        foreach (var obj in data.objects)
                                        {
                                            var function = obj.ContainsKey("function") ? obj["function"]?.ToString() : null;
                                            if (function != null)
                                            {
                                                List<Function> functionList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Function>>(function);
                                                if (functionList != null)
                                                {

                                                    // One SonosMusic is built per gateway object, and
                                                    // every function of that object appends its sid to
                                                    // the current instance. A function on a new channel
                                                    // starts a new entry.
                                                    SonosMusic tempsonosMusic = new SonosMusic();
                                                    foreach (var fun in functionList)
                                                    {
                                                        if (fun.sid != null)
                                                        {

                                                            // The sid is read as a 48-bit hex value: bits 40–47
                                                            // are the subnet, 32–39 the device, 24–31 the type,
                                                            // 16–23 the service byte and the low 16 bits the
                                                            // channel. For example, "0102030F0004" gives subnet
                                                            // 1, device 2, type 3, service 0x0F, channel 4, and
                                                            // CommonLoopID "1_2_4".
                                                            var o = Convert.ToUInt64(fun.sid, 16);
                                                            byte subnetId = (byte)((o >> 40) & 0xFF);
                                                            byte deviceId = (byte)((o >> 32) & 0xFF);
                                                            byte type = (byte)((o >> 24) & 0xFF);
                                                            byte ser = (byte)((o >> 16) & 0xFF);
                                                            UInt16 chn = (UInt16)((o) & 0xFFFF);

                                                            // Players are keyed by subnet, device and full
                                                            // channel. The key keeps the whole 16-bit channel,
                                                            // while LoopID below keeps only its low byte.
                                                            // Channel 0x0104 gives the key suffix "260" but
                                                            // LoopID 4.
                                                            var CommonLoopID = subnetId.ToString() + "_" + deviceId.ToString() + "_" + chn.ToString();
                                                            // An unseen key creates an entry. If the current
                                                            // instance was already added for an earlier channel,
                                                            // a fresh SonosMusic replaces it first, so two
                                                            // channels never share one object.
                                                            if (SonosMusic.SonosMusicList.Find(c => c.CommonLoopID == CommonLoopID) == null)
                                                            {
                                                                if (SonosMusic.SonosMusicList.Contains(tempsonosMusic))
                                                                    tempsonosMusic = new SonosMusic();
                                                                tempsonosMusic.SubnetID = subnetId;
                                                                tempsonosMusic.DeviceID = deviceId;
                                                                tempsonosMusic.LoopID = (byte)chn;
                                                                tempsonosMusic.Type = DeviceType.SonosMusic;
                                                                tempsonosMusic.IsCanShow = true;
                                                                // The entry name comes from the gateway object's
                                                                // "name" field when present. Otherwise it keeps its
                                                                // default, and the card shows "UnKown" when the name
                                                                // is empty.
                                                                if (obj.ContainsKey("name") && obj["name"] != null)
                                                                {
                                                                    tempsonosMusic.name = obj["name"]?.ToString();
                                                                }
                                                                SonosMusic.SonosMusicList.Add(tempsonosMusic);
                                                            }
                                                            if (fun.sid != null)
                                                            {
                                                                // Every sid of the function is appended to sidlist,
                                                                // where readGroup looks for service byte 0x0F and
                                                                // the grouping dialog looks for 0x12.
                                                                tempsonosMusic.sidlist.Add(fun.sid);
                                                                // The entry's primary sid is the first one appended,
                                                                // as long as the instance starts with an empty sid.
                                                                if (tempsonosMusic.sid == "")
                                                                {
                                                                    tempsonosMusic.sid = fun.sid;
                                                                }
                                                            }




                                                        }

                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        catch { }
                    }
                }
                catch
                {
                }
                finally
                {
                    // Hiding the indicator and running the callback are posted to the main thread
                    // because the callback builds UI and this block runs on the pool task.
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                        action();
                    });

                }

            });
        }

    }
}
