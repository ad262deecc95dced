/*
 * Builds and runs a phone page that lists music players. Bus-controlled music modules come from
 * the room device lists. Network players are found by an SSDP search and queried over HTTP and
 * UPnP. Show lays out the header and rows, then either searches afresh through refreshDevice or
 * draws the cached A31MusicModel.A31MusicModelList and searches in the background.
 * readServerOrClientMode then sorts that shared list into masters, each followed by its slaves.
 * Every row gets a background poller registered in the static threadLists, and taking a thread off
 * that list ends its loop.
 */
namespace Shared.SimpleControl.Phone.Music
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Security;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Shared;
    using Shared.IO;
    using Shared.Net;
    using Shared.SimpleControl;
    using SmartHome;
    using SmartHome.UI.SimpleControl.Phone.Music;

    /// <summary>
    /// My music.
    /// </summary>
    internal class MyMusic : FrameLayout
    {
        /// <summary>
        /// The verticalScrolViewLayout.
        /// </summary>
        private MusicVerticalScrolViewLayout verticalScrolViewLayout;

        /// <summary>
        /// Removes from parent.
        /// </summary>
        public override void RemoveFromParent()
        {
            // Show turns page scrolling off, so it is turned back on here before the page is
            // detached.
            UserMiddle.DevicePageView.ScrollEnabled = true;
            base.RemoveFromParent();

            // Taking the pollers off threadLists is what ends their loops. Without these two
            // calls, the A31 and Old pollers would keep querying devices and updating controls on
            // a page that is no longer shown.
            clearA31Threads();
            clearOldThreads();
        }

        /// <summary>
        /// The dateTime.
        /// </summary>
        public static DateTime dateTime = DateTime.Now.AddSeconds(-1);

        /// <summary>
        /// The threadLists.
        /// </summary>
        static List<Thread> threadLists = new List<Thread>();

        /// <summary>
        /// Opens the web.
        /// </summary>
        /// <param name="url">The url<see cref="string"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private string openWeb(string url)
        {
            // Returns the body of an HTTP GET made with a MyWebClient created with 2000. On any
            // exception it logs the message and returns null. Callers treat null as "no answer",
            // and several of them retry once before giving up.
            try
            {
                var web = new MyWebClient(2000);
                return web.DownloadString(url);
            }
            catch (Exception ex)
            {
                Utlis.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The clearA31Threads.
        /// </summary>
        private static void clearA31Threads()
        {
            // FindAll returns a separate list, so removing entries from threadLists inside this
            // loop does not disturb the enumeration.
            foreach (var thread in threadLists.FindAll(obj => obj.Name == "A31"))
            {
                try
                {
                    // The thread is taken off threadLists before Abort is tried. The poller loops
                    // check Contains on every pass, so this removal alone makes them exit at their
                    // next check.
                    threadLists.Remove(thread);

                    // Only threads still running are aborted here. Any exception from Abort is
                    // logged and the loop moves on to the next thread.
                    if (thread.IsAlive)
                    {
                        thread.Abort();
                    }
                }
                catch (Exception ex)
                {
                    Utlis.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// The clearOldThreads.
        /// </summary>
        private static void clearOldThreads()
        {
            // Follows the same pattern as clearA31Threads, but for the bus-module pollers named
            // "Old" that initOldMusic starts. Removal from threadLists stops their loops; here
            // Abort is called without checking IsAlive.
            foreach (var thread in threadLists.FindAll(obj => obj.Name == "Old"))
            {
                try
                {
                    threadLists.Remove(thread);

                    thread.Abort();
                }
                catch (Exception ex)
                {
                    Utlis.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Shows the reload.
        /// </summary>
        /// <param name="reload">The reload<see cref="bool"/>.</param>
        public void Show(bool reload)
        {
            // Disables swiping of the device page while this page is up; RemoveFromParent restores
            // it.
            UserMiddle.DevicePageView.ScrollEnabled = false;

            BackgroundColor = 0xff2f2f2f;
            // The three frames stack vertically. A 36-high strip comes first, then a 100-high
            // title bar placed at the strip's Bottom. Last is a 1000-high background frame, placed
            // at the title bar's Bottom, which holds the player list.
            var topframeLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            };
            AddChidren(topframeLayout);

            var framelayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = topframeLayout.Bottom,
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            };
            AddChidren(framelayout);

            var backframelayout = new FrameLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(1000),
                BackgroundImagePath = "MusicIcon/MusicBackgroun.png",
                Y = framelayout.Bottom,
            };
            AddChidren(backframelayout);

            // The list raises ReplaceChanged with two rows and LongPressAction with one row. Both
            // handlers act only when the row Tags are A31MusicModel instances.
            verticalScrolViewLayout = new MusicVerticalScrolViewLayout();
            // Groups the player in arg2 under the group of the player in arg1. b records whether
            // the page is rebuilt afterwards. It is cleared only in the three cases below that
            // need no change, so failures later in the task still lead to a rebuild.
            verticalScrolViewLayout.ReplaceChanged += (arg1, arg2) =>
            {
                var b = true;

                // Rows for bus music modules carry other Tag types and are ignored here.
                if (arg1.Tag.GetType() == typeof(A31MusicModel) && arg2.Tag.GetType() == typeof(A31MusicModel))
                {
                    MainPage.Loading.Start($"{Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.disposition)}...");

                    Task.Run(() =>
                    {
                        try
                        {
                            var fristMusic = arg1.Tag as A31MusicModel;
                            var clientMusic = arg2.Tag as A31MusicModel;

                            // Case 1: the target is itself a master, so it is not moved. The
                            // values used throughout are 1 for master, -1 for slave and 0 for
                            // standalone, as set in readServerOrClientMode.
                            if (clientMusic.ServerClientType == 1)
                            {
                                b = false;
                                return;
                            }

                            // Case 2: both players are slaves with the same ServerIP, so they are
                            // already in one group.
                            if (fristMusic.ServerClientType == -1 && clientMusic.ServerClientType == -1 && fristMusic.ServerIP == clientMusic.ServerIP)
                            {
                                b = false;
                                return;
                            }

                            // Case 3: the first player is the master whose IPAddress is the
                            // target's ServerIP, so the target already belongs to it.
                            if (fristMusic.ServerClientType == 1 && clientMusic.ServerClientType == -1 && fristMusic.IPAddress == clientMusic.ServerIP)
                            {
                                b = false;
                                return;
                            }

                            // Stops the row pollers so they do not query players while the
                            // grouping changes.
                            clearA31Threads();

                            string ip = "";

                            // The group master is addressed. If the first row is a slave, its
                            // ServerIP is used; otherwise the first row's own IPAddress is used.
                            // Example: a first row that is a slave of master M gives ip equal to
                            // M's address.
                            if (fristMusic.ServerClientType == -1)
                            {
                                ip = fristMusic.ServerIP;
                            }
                            else
                            {
                                ip = fristMusic.IPAddress;
                            }

                            // getStatusEx is tried twice. If both tries fail, the task ends and
                            // the finally block still rebuilds the page, because b is still true.
                            var messageResult = openWeb($@"http://{ip}/httpapi.asp?command=getStatusEx");

                            if (messageResult == null)
                            {
                                messageResult = openWeb($@"http://{ip}/httpapi.asp?command=getStatusEx");
                            }

                            if (messageResult == null)
                            {
                                return;
                            }

                            // The master's status JSON supplies ssid, WifiChannel, eth2, ra0 and
                            // uuid, and all of these go into the join command below.
                            var wifimessage = Newtonsoft.Json.JsonConvert.DeserializeObject<a31wifi>(messageResult);

                            if (wifimessage == null)
                            {
                                return;
                            }

                            string wifi = "";

                            // Each character of ssid becomes upper-case hex, padded with a leading
                            // 0 when it has one digit. Example: "AB" gives "4142" (0x41 and 0x42),
                            // and a character of value 9 gives "09". Characters above 0xFF give
                            // more than two digits.
                            foreach (var c in wifimessage.ssid)
                            {
                                wifi += Convert.ToString(c, 16).ToUpper().Length < 2 ? "0" + Convert.ToString(c, 16).ToUpper() : Convert.ToString(c, 16).ToUpper();
                            }

                            // A one-second pause separates the status read on the master from the
                            // join command sent to the target.
                            Thread.Sleep(1000);

                            // The join command goes to the target player (clientMusic) and carries
                            // the master's network details and uuid. Because of &&, the second
                            // identical call runs only when the first returns null, and the task
                            // gives up only if both fail.
                            if (openWeb($@"http://{clientMusic.IPAddress}/httpapi.asp?command=ConnectMasterAp:ssid={wifi}:ch={wifimessage.WifiChannel}:auth=OPEN:encry=NONE:pwd=:chext=0:JoinGroupMaster:eth{wifimessage.eth2}:wifi{wifimessage.ra0}:uuid{wifimessage.uuid}") == null && openWeb($@"http://{clientMusic.IPAddress}/httpapi.asp?command=ConnectMasterAp:ssid={wifi}:ch={wifimessage.WifiChannel}:auth=OPEN:encry=NONE:pwd=:chext=0:JoinGroupMaster:eth{wifimessage.eth2}:wifi{wifimessage.ra0}:uuid{wifimessage.uuid}") == null)
                            {
                                return;
                            }

                            // After the join, the master's slave list is read once a second for up
                            // to 10 seconds. The wait ends early once the target's
                            // UniqueDeviceName appears, compared with the "uuid:" prefix stripped
                            // from each listed uuid.
                            var d = DateTime.Now;

                            while ((DateTime.Now - d).TotalSeconds < 10)
                            {
                                Thread.Sleep(1000);
                                try
                                {
                                    var reCheck = openWeb($@"http://{fristMusic.IPAddress}/httpapi.asp?command=multiroom:getSlaveList");

                                    if (reCheck != null)
                                    {
                                        var slave = Newtonsoft.Json.JsonConvert.DeserializeObject<Slaves>(reCheck);

                                        if (slave != null && slave.slave_list != null)
                                        {
                                            if (slave.slave_list.Find(obj => obj.uuid.Replace("uuid:", "") == clientMusic.UniqueDeviceName) != null)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Utlis.WriteLine(ex.Message);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception in the steps above is logged; the finally block still
                            // runs afterwards.
                            Utlis.WriteLine(ex.Message);
                        }
                        finally
                        {
                            // UI work is posted to the main thread. The loading indicator always
                            // closes, and when b is still true the page is rebuilt with a fresh
                            // search.
                            Application.RunOnMainThread(() =>
                            {
                                MainPage.Loading.Hide();

                                if (b)
                                {
                                    // Every refresh path in this file uses the same rebuild
                                    // sequence. It switches DevicePageView to page 0, adds a new
                                    // MyMusic, calls Show(true) so the new page searches afresh,
                                    // then switches to page 1.
                                    UserMiddle.DevicePageView.PageIndex = 0;

                                    var music = new MyMusic();
                                    UserMiddle.DevicePageView.AddChidren(music);
                                    music.Show(true);

                                    UserMiddle.DevicePageView.PageIndex = 1;
                                }
                            });
                        }
                    });
                }
            };
            // A long press removes a slave from its group; only rows whose player has
            // ServerClientType -1 react.
            verticalScrolViewLayout.LongPressAction += (arg) =>
            {
                if (arg.Tag.GetType() == typeof(A31MusicModel))
                {
                    var fristMusic = arg.Tag as A31MusicModel;

                    if (fristMusic != null && fristMusic.ServerClientType == -1)
                    {
                        MainPage.Loading.Start();

                        Task.Run(() =>
                        {
                            // SlaveKickout is sent to the master at ServerIP and names the slave's
                            // IPAddress. The result in q is not checked, and the page is rebuilt
                            // whether or not the call succeeded.
                            var q = openWeb($@"http://{fristMusic.ServerIP}/httpapi.asp?command=multiroom:SlaveKickout:{fristMusic.IPAddress}");

                            Application.RunOnMainThread(() =>
                            {
                                MainPage.Loading.Hide();

                                UserMiddle.DevicePageView.PageIndex = 0;

                                var music = new MyMusic();
                                UserMiddle.DevicePageView.AddChidren(music);
                                music.Show(true);

                                UserMiddle.DevicePageView.PageIndex = 1;
                            });
                        });
                    }
                }
            };
            backframelayout.AddChidren(verticalScrolViewLayout);

            // The back button at the left edge of the title bar removes the page on mouse down,
            // through back_MouseDownEventHandler.
            var backBtn = new Button()
            {
                Width = Application.GetMinRealAverage(72),
                Height = Application.GetMinRealAverage(89),
                X = Application.GetRealWidth(-1),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/MusicBack.png"
            };
            framelayout.AddChidren(backBtn);
            backBtn.MouseDownEventHandler += back_MouseDownEventHandler;

            var wifiBtn = new Button()
            {
                Width = Application.GetMinRealAverage(50),
                Height = Application.GetMinRealAverage(50),
                UnSelectedImagePath = "MusicIcon/wifi.png",
                X = Application.GetRealWidth(450),
                Gravity = Gravity.Left | Gravity.CenterVertical,
            };
            framelayout.AddChidren(wifiBtn);

            // Opens the Wi-Fi settings page with a loading indicator. The Task.Run only posts back
            // to the main thread, so Init runs after this handler has returned, and the indicator
            // is hidden just before Init.
            wifiBtn.MouseUpEventHandler += (sender, e) =>
            {
                var wifiSetpage = new WiFiSet();
                MainPage.MainFrameLayout.AddChidren(wifiSetpage);
                wifiSetpage.Show();
                MainPage.Loading.Start(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.load));

                Task.Run(() =>
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                        wifiSetpage.Init();
                    });
                });
            };

            var tiplabel = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(60),
                TextID = Shared.SimpleControl.R.MyInternationalizationString.MusicDevicelist,
                Gravity = Gravity.CenterHorizontal | Gravity.CenterVertical,
                TextColor = SkinStyle.Current.MusicTextColor
            };
            framelayout.AddChidren(tiplabel);

            var refreshBtn = new Button()
            {
                Width = Application.GetMinRealAverage(60),
                Height = Application.GetMinRealAverage(80),
                X = Application.GetRealWidth(545),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/seekdevice.png"
            };
            framelayout.AddChidren(refreshBtn);

            // Refresh rebuilds the page with reload set, so the new page runs a full search
            // through refreshDevice.
            refreshBtn.MouseUpEventHandler += (sender, e) =>
            {
                UserMiddle.DevicePageView.PageIndex = 0;

                var music = new MyMusic();
                UserMiddle.DevicePageView.AddChidren(music);
                music.Show(true);

                UserMiddle.DevicePageView.PageIndex = 1;
            };

            // Bus music module rows are added first, so network player rows follow them. Every
            // row's Y is computed from the list's ChildrenCount at the moment it is added.
            initOldMusic(verticalScrolViewLayout);

            // A full search runs when reload is set or when no players are cached. Otherwise the
            // cached players are drawn at once as offline rows, and a background search marks the
            // ones that answer as online.
            if (reload || A31MusicModel.A31MusicModelList.Count == 0)
            {
                refreshDevice(verticalScrolViewLayout);
            }
            else
            {
                // Pollers from an earlier page are stopped before the new rows start their own.
                clearA31Threads();

                for (int i = 0; i < A31MusicModel.A31MusicModelList.Count; i++)
                {
                    var a31player = A31MusicModel.A31MusicModelList[i];

                    // Only players marked showable in the cached list get a row.
                    if (a31player.IsCanShow)
                    {
                        // For a master with slaves (slaves not "0"), only the last entry of its
                        // slave_list is looked up, where j equals Count - 1. Example: with three
                        // slaves, only j = 2 sets that player's IsEnd, which addViews clears
                        // whenever it draws a slave row.
                        if (a31player.ServerClientType == 1 && a31player.Slave != null && "0" != a31player.Slave.slaves)
                        {
                            for (var j = 0; j < a31player.Slave.slave_list.Count; j++)
                            {
                                if (a31player.Slave.slave_list.Count - 1 == j)
                                {
                                    var a31Slave = A31MusicModel.A31MusicModelList.Find(obj =>
                                    a31player.Slave.slave_list[j].uuid.Replace("uuid:", "") == obj.UniqueDeviceName);

                                    if (a31Slave != null && !a31Slave.IsEnd)
                                    {
                                        a31Slave.IsEnd = true;
                                    }
                                }
                            }
                        }

                        // Rows start offline so their pollers stay idle; the search callback below
                        // sets IsOnLine on players that answer.
                        a31player.IsOnLine = false;
                        addViews(a31player);
                    }
                }

                // The callback runs on a background thread. Each reply updates the cached player
                // with the same UniqueDeviceName, and players not in the cache are ignored on this
                // path. The null call marks the end of the search; groups are then re-read without
                // device type probing, and the list is saved.
                seach(new Action<A31MusicModel>(obj =>
                {
                    try
                    {
                        if (obj == null)
                        {
                            // No rows are rebuilt here. The pollers check IsOnLine every second
                            // and begin reading status for players that were just marked online.
                            readServerOrClientMode(false);

                            A31MusicModel.Save();

                            return;
                        }

                        var a31OldPlayer = A31MusicModel.A31MusicModelList.Find(music => music.UniqueDeviceName == obj.UniqueDeviceName);
                        if (a31OldPlayer != null)
                        {
                            a31OldPlayer.IPAddress = obj.IPAddress;
                            a31OldPlayer.Port = obj.Port;
                            a31OldPlayer.Name = obj.Name;
                            a31OldPlayer.IsCanShow = true;
                            a31OldPlayer.IsOnLine = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Utlis.WriteLine(ex.Message);
                    }
                }), 5000, "AllUniqueDeviceName");
            }
        }

        /// <summary>
        /// The initOldMusic.
        /// </summary>
        /// <param name="verticalScrolViewLayout">The verticalScrolViewLayout<see cref="MusicVerticalScrolViewLayout"/>.</param>
        private void initOldMusic(MusicVerticalScrolViewLayout verticalScrolViewLayout)
        {
            // Adds one row per device of type MusicModel in every room. The frame sizes match
            // addViews: a 210-high row holding a 190-high card placed 20 down.
            foreach (var room in Room.Lists)
            {
                var devices = room.DeviceList.FindAll(tempDevice => tempDevice.Type == DeviceType.MusicModel);

                foreach (var device in devices)
                {
                    // Row Y is ChildrenCount times 210, so rows stack in the order they are added.
                    // Example: with two rows already in the list, the third gets Y = 2 ×
                    // GetRealHeight(210).
                    var contentframelayout = new FrameLayout()
                    {
                        Width = Application.GetRealWidth(616),
                        Height = Application.GetRealHeight(210),
                        X = Application.GetRealWidth(12),
                        Y = verticalScrolViewLayout.ChildrenCount * Application.GetRealHeight(210),
                        Tag = device,
                    };

                    verticalScrolViewLayout.AddChidren(contentframelayout);

                    var frameLayout = new FrameLayout()
                    {
                        Y = Application.GetRealHeight(20),
                        X = Application.GetRealWidth(12),
                        Width = Application.GetRealWidth(616),
                        Height = Application.GetRealHeight(190),
                        BackgroundColor = SkinStyle.Current.MusicPalyerView,
                        Tag = device,
                    };

                    contentframelayout.AddChidren(frameLayout);

                    var namelelout = new FrameLayout()
                    {
                        Height = Application.GetRealHeight(80),
                        Y = Application.GetRealHeight(3),
                    };

                    frameLayout.AddChidren(namelelout);

                    var namelabel = new Button()
                    {
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(80),
                        Text = device.Name,
                        TextAlignment = TextAlignment.CenterVertical,
                        X = Application.GetRealWidth(29),
                        Gravity = Gravity.Left | Gravity.CenterVertical,
                        TextColor = SkinStyle.Current.MusicTextColor
                    };

                    namelelout.AddChidren(namelabel);

                    var btnPlayMusic = new Button()
                    {
                        Width = Application.GetRealWidth(80),
                        Height = Application.GetRealHeight(80),
                        X = Application.GetRealWidth(515),
                        Gravity = Gravity.Left | Gravity.CenterVertical,
                        UnSelectedImagePath = "MusicIcon/MusicPlay.png",
                        SelectedImagePath = "MusicIcon/MusicPlaySelected.png",
                        Tag = device,
                    };

                    namelelout.AddChidren(btnPlayMusic);

                    // Toggles the play button and sends a text command through ControlBytesSend to
                    // the module's SubnetID and DeviceID. Modules with MusicType 2 get zone ON and
                    // OFF commands. All others get the same PLAYSTOP command for their SourceID,
                    // whichever way the button goes.
                    btnPlayMusic.MouseUpEventHandler += (sender, e) =>
                    {
                        var b = (sender as Button);
                        var model = b.Tag as MusicModel;

                        if (b.IsSelected)
                        {
                            b.IsSelected = false;

                            if (model.MusicType == 2)
                            {
                                Control.ControlBytesSend(Command.ControlMusicModel, model.SubnetID, model.DeviceID, MusicModel.MusiceBytes("*Z1OFF"), SendCount.Three);
                            }
                            else
                            {
                                Control.ControlBytesSend(Command.ControlMusicModel, model.SubnetID, model.DeviceID, MusicModel.MusiceBytes($@"*S{model.SourceID}PLAYSTOP"), SendCount.Three);
                            }
                        }
                        else
                        {
                            b.IsSelected = true;

                            if (model.MusicType == 2)
                            {
                                Control.ControlBytesSend(Command.ControlMusicModel, model.SubnetID, model.DeviceID, MusicModel.MusiceBytes("*Z1ON"), SendCount.Three);
                            }
                            else
                            {
                                Control.ControlBytesSend(Command.ControlMusicModel, model.SubnetID, model.DeviceID, MusicModel.MusiceBytes($@"*S{model.SourceID}PLAYSTOP"), SendCount.Three);
                            }
                        }
                    };

                    var image = new Button()
                    {
                        Width = Application.GetRealWidth(80),
                        Height = Application.GetRealHeight(80),
                        X = Application.GetRealWidth(30),
                        UnSelectedImagePath = "MusicIcon/musicplay1.png",
                        Y = Application.GetRealHeight(90),
                        Tag = device,
                    };
                    frameLayout.AddChidren(image);

                    var currentMusic = new Button()
                    {
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(50),
                        X = Application.GetRealWidth(135),
                        Y = Application.GetRealHeight(80),
                        Text = "UnKown",
                        Tag = device,
                        TextSize = 12,
                        TextAlignment = TextAlignment.CenterVertical,
                        TextColor = SkinStyle.Current.MusicTextColor
                    };
                    frameLayout.AddChidren(currentMusic);

                    // Tapping the image, the song text or the name sets Room.CurrentRoom to this
                    // row's room and opens a player page. SourceID "5" opens RadioPage; any other
                    // value opens PlayPage with the module's SDCardSongList.
                    EventHandler<MouseEventArgs> btnShowAllMusicListClick = (sender, e) =>
                    {
                        Room.CurrentRoom = room;

                        var b = image;

                        if ((b.Tag as MusicModel).SourceID == "5")
                        {
                            var musicListPage = new RadioPage();
                            MainPage.MainFrameLayout.AddChidren(musicListPage);
                            musicListPage.Show(b.Tag as MusicModel);
                        }
                        else
                        {
                            var musicListPage = new PlayPage();
                            MainPage.MainFrameLayout.AddChidren(musicListPage);
                            musicListPage.Show(b.Tag as MusicModel, (b.Tag as MusicModel).SDCardSongList);
                        }
                    };

                    image.MouseUpEventHandler += btnShowAllMusicListClick;
                    currentMusic.MouseUpEventHandler += btnShowAllMusicListClick;
                    namelabel.MouseUpEventHandler += btnShowAllMusicListClick;

                    var voice = new Button()
                    {
                        Width = Application.GetRealWidth(33),
                        Height = Application.GetRealHeight(31),
                        X = Application.GetRealWidth(145),
                        Y = Application.GetRealHeight(145),
                        UnSelectedImagePath = "MusicIcon/MusicVoice.png"
                    };
                    frameLayout.AddChidren(voice);

                    // Max is 79 when the device's runtime type is exactly MusicModel, and 100
                    // otherwise.
                    var horizontalSeekBarvol = new HorizontalSeekBar()
                    {
                        Width = Application.GetRealWidth(380),
                        Height = Application.GetRealHeight(50),
                        Radius = (uint)Application.GetRealHeight(25),
                        Y = Application.GetRealHeight(135),
                        X = Application.GetRealWidth(200),
                        Max = device.GetType() == typeof(MusicModel) ? 79 : 100,
                        Tag = device,
                        ProgressColor = 0xffff9300,
                        ThumbRadius = 9,
                        ThumbColor = SkinStyle.Current.HorizontalSeekBarThumbColor
                    };

                    frameLayout.AddChidren(horizontalSeekBarvol);

                    // The slider is inverted against the module volume, because the command sends
                    // 79 minus Progress. Example: Progress 79 sends VOL0, Progress 20 sends VOL59
                    // and Progress 0 sends VOL79.
                    horizontalSeekBarvol.ProgressChanged += (sender, e) =>
                    {
                        var seekletvolm = sender as HorizontalSeekBar;
                        var model = (sender as HorizontalSeekBar).Tag as MusicModel;

                        Control.ControlBytesSend(Command.ControlMusicModel, model.SubnetID, model.DeviceID, MusicModel.MusiceBytes($@"*Z1VOL{79 - seekletvolm.Progress}"), SendCount.Three);
                    };

                    if (device.Type == DeviceType.MusicModel)
                    {
                        var music = device as MusicModel;

                        // This poller thread is named "Old" and registered in threadLists, so
                        // clearOldThreads can end it.
                        Task.Run(() =>
                        {
                            Thread.CurrentThread.Name = "Old";
                            threadLists.Add(Thread.CurrentThread);
                            // d starts five seconds in the past, so the first pass sends the
                            // status query at once. After that, the query goes out at most every 5
                            // seconds, while the row is refreshed every 500 ms.
                            var d = DateTime.Now.AddSeconds(-5);

                            // The loop stops when clearOldThreads takes the thread off threadLists
                            // (Thread.Abort does nothing on this runtime).
                            while (threadLists.Contains(Thread.CurrentThread))
                            {
                                if ((DateTime.Now - d).TotalSeconds >= 5)
                                {
                                    d = DateTime.Now;
                                    Control.ControlBytesSend(Command.ControlMusicModel, music.SubnetID, music.DeviceID, MusicModel.MusiceBytes($@"*Z1STATUS?"), SendCount.Zero);
                                }

                                // Copies the module's last reported state into the row's controls
                                // on the main thread.
                                Application.RunOnMainThread(() =>
                                {
                                    try
                                    {
                                        // PlayStatus Play is shown as the selected (playing) state of
                                        // the button.
                                        if (music.PlayStatus == MusicModel.Status.Play)
                                        {
                                            btnPlayMusic.IsSelected = true;
                                        }
                                        else
                                        {
                                            btnPlayMusic.IsSelected = false;
                                        }

                                        // ".mp3" is removed from the reported song name, and an
                                        // empty result is shown as "UnKown".
                                        currentMusic.Text = music.curPlayMusicName.Replace(".mp3", "") == string.Empty ? "UnKown" : music.curPlayMusicName.Replace(".mp3", "");
                                        // Uses the same inversion as the slider, so a CurVol of
                                        // "59" shows as Progress 20. A CurVol that is not a number
                                        // throws inside the catch, which leaves the button and
                                        // song text already updated on this pass.
                                        horizontalSeekBarvol.Progress = 79 - int.Parse(music.CurVol);
                                    }
                                    catch (Exception ex)
                                    {
                                        var a = ex.Message;
                                    }
                                });

                                Thread.Sleep(500);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The seach.
        /// </summary>
        /// <param name="action">The action<see cref="Action{A31MusicModel}"/>.</param>
        /// <param name="time">The time<see cref="int"/>.</param>
        /// <param name="uid">The uid<see cref="string"/>.</param>
        private void seach(Action<A31MusicModel> action, int time = 5000, string uid = "AllUniqueDeviceName")
        {
            // The whole search runs on a background task and reports through action. It calls
            // action once per reply with a new A31MusicModel, then once with null when it ends.
            // The method returns before any reply arrives.
            Task.Run(() =>
            {
                UdpClient udpClient = null;

                // Binds to the highest free local port, trying 65535 down to 1025; the first
                // UdpClient that opens ends the loop.
                var localPort = 65535;
                for (; localPort > 1024; localPort--)
                {
                    try
                    {
                        udpClient = new UdpClient(localPort);
                        break;
                    }
                    catch (Exception ex)
                    {
                        Utlis.WriteLine(ex.Message);
                    }
                }

                Task.Run(() =>
                {
                    var d = DateTime.Now;

                    while (udpClient != null)
                    {
                        try
                        {
                            if ((DateTime.Now - d).TotalMilliseconds > time)
                            {
                                var end = Encoding.UTF8.GetBytes("完成");
                                udpClient.Send(end, end.Length, new IPEndPoint(IPAddress.Parse("127.0.0.1"), localPort));
                            }
                            else
                            {
                                // Builds an SSDP discovery request with search target
                                // ssdp:wiimudevice; only devices that answer that target reply.
                                var msg = new StringBuilder();

                                msg.AppendLine("M-SEARCH * HTTP/1.1");
                                msg.AppendLine("St: ssdp:wiimudevice");
                                msg.AppendLine("Mx: 3");
                                msg.AppendLine("Host: 239.255.255.250:1900");
                                msg.AppendLine("Man: \"ssdp:discover\"");
                                msg.AppendLine();

                                var data = Encoding.ASCII.GetBytes(msg.ToString());

                                // The destination comes from the AppSettings keys MusicSsdpAddress
                                // and MusicSsdpPort, which default to the standard SSDP multicast
                                // group and port.
                                udpClient.Send(data, data.Length, new IPEndPoint(IPAddress.Parse(Shared.AppSettings.Get("MusicSsdpAddress", "239.255.255.250")), int.Parse(Shared.AppSettings.Get("MusicSsdpPort", "1900"))));
                                udpClient.Send(data, data.Length, new IPEndPoint(IPAddress.Parse(Shared.AppSettings.Get("MusicSsdpAddress", "239.255.255.250")), int.Parse(Shared.AppSettings.Get("MusicSsdpPort", "1900"))));
                            }

                            Thread.Sleep(500);
                        }
                        catch (Exception ex)
                        {
                            Utlis.WriteLine(ex.Message);
                        }
                    }
                });

                // In the receive loop, each datagram is either the end marker, which ends the
                // search, or an SSDP reply to parse. Exceptions are logged and the loop keeps
                // reading.
                while (true)
                {
                    try
                    {
                        IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                        byte[] data = udpClient.Receive(ref remote);
                        if (data == null)
                        {
                            break;
                        }

                        // The end marker is matched by exact UTF-8 text. It triggers action(null),
                        // closes the socket and sets udpClient to null, which also stops the
                        // sender task.
                        if ("完成" == Encoding.UTF8.GetString(data))
                        {
                            if (action != null)
                            {
                                action(null);
                            }

                            try
                            {
                                udpClient.Close();
                                udpClient = null;
                            }
                            catch (Exception ex)
                            {
                                Utlis.WriteLine(ex.Message);
                            }

                            break;
                        }

                        var stream = new StreamReader(new MemoryStream(data, 0, data.Length));

                        string line = null;
                        string ip = null;
                        var port = 0;
                        string UniqueDeviceName = null;

                        while ((line = stream.ReadLine()) != null)
                        {
                            if (line.StartsWith("LOCATION: http://"))
                            {
                                line = line.Replace("LOCATION: http://", string.Empty).Split('/')[0];
                                var strings = line.Split(':');
                                ip = strings[0];
                                // A LOCATION value without a port leaves strings with a single
                                // element, so strings[1] throws and the outer catch drops that
                                // reply.
                                port = int.Parse(strings[1]);
                            }
                            else if (line.StartsWith("USN: uuid:"))
                            {
                                UniqueDeviceName = line.Replace("USN: uuid:", string.Empty).Split(':')[0];
                            }
                        }

                        stream.Close();

                        if (action != null)
                        {
                            // In "AllUniqueDeviceName" mode every reply is passed on, with Name
                            // fetched from the device description. getDeviceName returns null for
                            // devices that fail its manufacturer check.
                            if ("AllUniqueDeviceName" == uid)
                            {
                                action(new A31MusicModel()
                                {
                                    IPAddress = ip,
                                    Port = port,
                                    Name = getDeviceName(ip, port),
                                    UniqueDeviceName = UniqueDeviceName
                                });
                            }
                            else
                            {
                                // With any other uid, the search stops at the first reply whose
                                // UniqueDeviceName equals uid and reports only action(null),
                                // without the device itself.
                                if (uid == UniqueDeviceName)
                                {
                                    if (action != null)
                                    {
                                        action(null);
                                    }

                                    try
                                    {
                                        udpClient.Close();
                                        udpClient = null;
                                    }
                                    catch (Exception ex)
                                    {
                                        Utlis.WriteLine(ex.Message);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Utlis.WriteLine(ex.Message);
                    }
                }
            });
        }

        /// <summary>
        /// The addViews.
        /// </summary>
        /// <param name="a31player">The a31player<see cref="A31MusicModel"/>.</param>
        private void addViews(A31MusicModel a31player)
        {
            // Adds one row per network player, built like the bus-module rows: a 210-high row at Y
            // = ChildrenCount × 210 holding a 190-high card.
            var contentframelayout = new FrameLayout()
            {
                Width = Application.GetRealWidth(616),
                Height = Application.GetRealHeight(210),
                X = Application.GetRealWidth(12),
                Y = verticalScrolViewLayout.ChildrenCount * Application.GetRealHeight(210),
                Tag = a31player,
            };

            verticalScrolViewLayout.AddChidren(contentframelayout);

            var a31frameLayout = new FrameLayout()
            {
                Y = Application.GetRealHeight(20),
                X = Application.GetRealWidth(12),
                Width = Application.GetRealWidth(616),
                Height = Application.GetRealHeight(190),
                BackgroundColor = SkinStyle.Current.MusicPalyerView,
                Tag = a31player,
            };

            contentframelayout.AddChidren(a31frameLayout);

            var topframelayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(80),
                Y = Application.GetRealHeight(3),
            };

            a31frameLayout.AddChidren(topframelayout);

            var a31palyername = new Button()
            {
                Width = Application.GetRealWidth(350),
                Height = Application.GetRealHeight(80),
                Text = a31player.Name,
                TextAlignment = TextAlignment.CenterVertical,
                X = Application.GetRealWidth(29),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                TextColor = SkinStyle.Current.MusicTextColor
            };

            topframelayout.AddChidren(a31palyername);

            // A thin stripe on the card's left edge, which refreshUI shows only for masters.
            var colorBtn = new Button()
            {
                Height = LayoutParams.MatchParent,
                Width = Application.GetRealWidth(5),
                BackgroundColor = 0xffff9300,
                Visible = false
            };

            a31frameLayout.AddChidren(colorBtn);

            // refreshUI makes this icon visible for masters and slaves, with a different image for
            // each; its click handler returns without doing anything.
            var serverOrClientBtn = new Button()
            {
                Width = Application.GetRealWidth(80),
                Height = Application.GetRealHeight(80),
                X = Application.GetRealWidth(410),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                Visible = false,
            };

            serverOrClientBtn.MouseUpEventHandler += (sender, e) =>
            {
                return;
            };

            var a31btnPlayMusic = new Button()
            {
                Width = Application.GetMinRealAverage(80),
                Height = Application.GetMinRealAverage(80),
                X = Application.GetRealWidth(518),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/MusicPlay.png",
                SelectedImagePath = "MusicIcon/MusicPlaySelected.png"
            };

            topframelayout.AddChidren(a31btnPlayMusic);

            // Play and pause go through the player model. status is also set locally so the next
            // refreshUI keeps the button state until readStatus reports again.
            a31btnPlayMusic.MouseUpEventHandler += (sender1, e1) =>
            {
                if (a31btnPlayMusic.IsSelected)
                {
                    a31btnPlayMusic.IsSelected = false;

                    a31player.Pause();
                    a31player.A31PlayStatus.status = "pause";
                }
                else
                {
                    a31btnPlayMusic.IsSelected = true;

                    a31player.Play();
                    a31player.A31PlayStatus.status = "play";
                }
            };

            var a31image = new ImageView()
            {
                Width = Application.GetRealWidth(80),
                Height = Application.GetRealHeight(80),
                X = Application.GetRealWidth(30),
                Y = Application.GetRealHeight(90),
                Radius = (uint)Application.GetRealHeight(8),
                ImagePath = "MusicIcon/musicplay1.png"
            };
            a31frameLayout.AddChidren(a31image);

            // A long press on the image asks for confirmation. On confirm, the player is removed
            // from the shared list, the list is saved and the page is rebuilt with a fresh search.
            // In that search refreshDevice adds the player back if it still answers with a name.
            a31image.MouseLongEventHandler += (sender, e) =>
            {
                var alert = new Alert(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.prompt), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Deletemusicplayer), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.cancel), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.confirm));
                alert.ResultEventHandler += (sender1, e1) =>
                {
                    if (e1)
                    {
                        A31MusicModel.A31MusicModelList.Remove(a31player);

                        a31frameLayout.RemoveFromParent();
                        A31MusicModel.Save();

                        UserMiddle.DevicePageView.PageIndex = 0;

                        var music = new MyMusic();
                        UserMiddle.DevicePageView.AddChidren(music);
                        music.Show(true);

                        UserMiddle.DevicePageView.PageIndex = 1;
                    }
                };
                alert.Show();
            };

            var a31currentMusic = new Button()
            {
                Width = Application.GetRealWidth(350),
                Height = Application.GetRealHeight(50),
                X = Application.GetRealWidth(135),
                Y = Application.GetRealHeight(60),
                TextSize = 12,
                TextAlignment = TextAlignment.CenterVertical,
                Text = "UnKown",
                TextColor = SkinStyle.Current.MusicTextColor
            };
            a31frameLayout.AddChidren(a31currentMusic);

            var a31currentartist = new Button()
            {
                Height = Application.GetRealHeight(50),
                X = Application.GetRealWidth(135),
                Y = Application.GetRealHeight(95),
                TextSize = 12,
                TextAlignment = TextAlignment.CenterVertical,
                Text = "UnKown",
                TextColor = SkinStyle.Current.MusicArtistTextColor
            };
            a31frameLayout.AddChidren(a31currentartist);

            // Tapping a slave row does nothing. Any other row makes the player
            // A31MusicModel.Current and opens A31PlayMusicPage with MusicInfo.MusicInfoList.
            EventHandler<MouseEventArgs> btnShowAllMusicListClick = (sender, e) =>
            {
                if (-1 == a31player.ServerClientType)
                {
                    return;
                }

                A31MusicModel.Current = a31player;
                var CmdMusicPage = new A31PlayMusicPage();
                MainPage.MainFrameLayout.AddChidren(CmdMusicPage);

                CmdMusicPage.Show(MusicInfo.MusicInfoList);
            };

            a31palyername.MouseUpEventHandler += btnShowAllMusicListClick;
            a31image.MouseUpEventHandler += btnShowAllMusicListClick;
            a31currentMusic.MouseUpEventHandler += btnShowAllMusicListClick;
            a31currentartist.MouseUpEventHandler += btnShowAllMusicListClick;

            var voice = new Button()
            {
                Width = Application.GetRealWidth(33),
                Height = Application.GetRealHeight(31),
                X = Application.GetRealWidth(135),
                Y = Application.GetRealHeight(145),
                UnSelectedImagePath = "MusicIcon/MusicVoice.png"
            };
            a31frameLayout.AddChidren(voice);

            // A volume slider on a 0 to 100 scale, sent to the player without inversion.
            var a31horizontalSeekBarvol = new HorizontalSeekBar()
            {
                Width = Application.GetRealWidth(380),
                Height = Application.GetRealHeight(50),
                Radius = (uint)Application.GetRealHeight(25),
                Y = Application.GetRealHeight(135),
                X = Application.GetRealWidth(190),
                SleepTime = 1000,
                ProgressColor = 0xffff9300,
                ThumbRadius = 9,
                Max = 100,
                ThumbColor = SkinStyle.Current.HorizontalSeekBarThumbColor
            };

            a31frameLayout.AddChidren(a31horizontalSeekBarvol);

            // Slave rows are indented by 26. The card moves from X 12 to 38 and narrows from 616
            // to 590. The name-bar buttons and the slider shift or shrink by the same 26: 410 to
            // 384, 518 to 492 and 380 to 354.
            if (a31player.ServerClientType == -1)
            {
                a31frameLayout.X = Application.GetRealWidth(38);
                a31frameLayout.Width = Application.GetRealWidth(590);
                serverOrClientBtn.X = Application.GetRealWidth(384);
                a31btnPlayMusic.X = Application.GetRealWidth(492);
                a31horizontalSeekBarvol.Width = Application.GetRealWidth(354);

                // A connector image is drawn in the indent: the shorter line1 for the last slave
                // of a group (IsEnd) and the full-height line for the others. IsEnd is cleared
                // after use, and Show sets it again before it redraws cached rows.
                if (a31player.IsEnd)
                {
                    a31player.IsEnd = false;
                    var ephmeral = new Button()
                    {
                        Height = Application.GetRealHeight(115),
                        Width = Application.GetRealWidth(31),
                        X = Application.GetRealWidth(12),
                        UnSelectedImagePath = "MusicIcon/line1.png"
                    };
                    contentframelayout.AddChidren(ephmeral);
                }
                else
                {
                    var ephmeral = new Button()
                    {
                        Height = Application.GetRealHeight(210),
                        Width = Application.GetRealWidth(26),
                        X = Application.GetRealWidth(12),
                        UnSelectedImagePath = "MusicIcon/line.png"
                    };
                    contentframelayout.AddChidren(ephmeral);
                }
            }

            // Moving the slider sends the volume and copies it into A31PlayStatus.vol, so
            // refreshUI keeps that value until the next status read.
            a31horizontalSeekBarvol.ProgressChanged += (sender1, e1) =>
            {
                a31player.ControlVolume(a31horizontalSeekBarvol.Progress);
                a31player.A31PlayStatus.vol = a31horizontalSeekBarvol.Progress.ToString();
            };

            // Fills the row from the cached status straight away, before the first poll.
            refreshUI(a31image, a31player, a31horizontalSeekBarvol, a31btnPlayMusic, a31palyername, a31currentMusic, a31currentartist, serverOrClientBtn, a31frameLayout, colorBtn);

            // There is one poller per row. It checks once a second but only queries the device
            // while IsOnLine is true, and it runs until clearA31Threads removes it.
            Task.Run(() =>
            {
                // The poller for this row is named "A31" so that clearA31Threads can find it.
                Thread.CurrentThread.Name = "A31";
                threadLists.Add(Thread.CurrentThread);

                // album and artist hold the last values seen, so the cover image is looked up only
                // when either of them changes.
                string album = null;
                string artist = null;

                // Runs until clearA31Threads takes the thread off threadLists.
                while (threadLists.Contains(Thread.CurrentThread))
                {
                    Thread.Sleep(1000);

                    if (a31player.IsOnLine)
                    {
                        // readStatus makes its network calls on this worker thread; only the
                        // control updates go to the main thread.
                        readStatus(a31player);

                        Application.RunOnMainThread(() =>
                        {
                            try
                            {
                                if (a31player.A31PlayStatus.Album != album || a31player.A31PlayStatus.Artist != artist)
                                {
                                    album = a31player.A31PlayStatus.Album;
                                    artist = a31player.A31PlayStatus.Artist;

                                    var path = "MusicImage/AlbumArtistImage_";

                                    // The cover lookup prefers a stored file named after the
                                    // album, then one named after the artist. If neither exists,
                                    // the default icon is shown and a download for album and
                                    // artist starts. A non-null path from that download replaces
                                    // the image on the main thread.
                                    if (FileUtils.Exists(path + a31player.A31PlayStatus.Album))
                                    {
                                        a31image.ImagePath = path + a31player.A31PlayStatus.Album;
                                    }
                                    else if (FileUtils.Exists(path + a31player.A31PlayStatus.Artist))
                                    {
                                        a31image.ImagePath = path + a31player.A31PlayStatus.Artist;
                                    }
                                    else
                                    {
                                        a31image.ImagePath = "MusicIcon/musicplay1.png";

                                        Task.Run(() =>
                                        {
                                            var filePath = FileUtils.DownLoadImageFormBaidu(album, artist);

                                            if (filePath != null)
                                            {
                                                Application.RunOnMainThread(() =>
                                                {
                                                    a31image.ImagePath = filePath;
                                                });
                                            }
                                        });
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Utlis.WriteLine(ex.Message);
                            }

                            // refreshUI runs on every online pass, even when the cover is
                            // unchanged.
                            refreshUI(a31image, a31player, a31horizontalSeekBarvol, a31btnPlayMusic, a31palyername, a31currentMusic, a31currentartist, serverOrClientBtn, a31frameLayout, colorBtn);
                        });
                    }
                }
            });
        }

        /// <summary>
        /// The readServerOrClientMode.
        /// </summary>
        /// <param name="readType">The readType<see cref="bool"/>.</param>
        private void readServerOrClientMode(bool readType)
        {
            // Works out groups in three passes over A31MusicModel.A31MusicModelList, looking only
            // at players with IsOnLine set. The passes read each slave list, mark masters and
            // their slaves, then rebuild the list in display order.
            try
            {
                for (var i = 0; i < A31MusicModel.A31MusicModelList.Count; i++)
                {
                    var a31player = A31MusicModel.A31MusicModelList[i];

                    if (a31player.IsOnLine)
                    {
                        try
                        {
                            if (readType)
                            {
                                // Device type probing is optional: refreshDevice asks for it, and
                                // Show's cached path does not.
                                readMusicType(a31player);
                            }

                            // Every online player starts as standalone (0) before its slave list
                            // is read, and it stays 0 when no list is returned.
                            a31player.ServerClientType = 0;

                            var messageResult = openWeb($@"http://{a31player.IPAddress}/httpapi.asp?command=multiroom:getSlaveList");
                            if (messageResult == null)
                            {
                                messageResult = openWeb($@"http://{a31player.IPAddress}/httpapi.asp?command=multiroom:getSlaveList");
                            }

                            if (messageResult != null)
                            {
                                a31player.Slave = Newtonsoft.Json.JsonConvert.DeserializeObject<Slaves>(messageResult);
                            }
                        }
                        catch (Exception ex)
                        {
                            var a = ex.Message;
                        }
                    }
                }

                for (var i = 0; i < A31MusicModel.A31MusicModelList.Count; i++)
                {
                    var a31player = A31MusicModel.A31MusicModelList[i];
                    if (a31player.IsOnLine)
                    {
                        try
                        {
                            // A player whose slave list reports slaves other than "0" becomes a
                            // master (1). Each listed slave is matched by uuid with the "uuid:"
                            // prefix removed. A match is updated; otherwise a new model is
                            // appended. Either way the slave gets type -1, ServerIP set to the
                            // master's IPAddress, and IsCanShow set.
                            if (a31player.Slave != null && "0" != a31player.Slave.slaves)
                            {
                                a31player.ServerClientType = 1;

                                for (int j = 0; j < a31player.Slave.slave_list.Count; j++)
                                {
                                    var slave = a31player.Slave.slave_list[j];
                                    var slaveTempMusic = A31MusicModel.A31MusicModelList.Find(obj => slave.uuid.Replace("uuid:", "") == obj.UniqueDeviceName);
                                    if (slaveTempMusic == null)
                                    {
                                        A31MusicModel.A31MusicModelList.Add(new A31MusicModel()
                                        {
                                            ServerClientType = -1,
                                            IPAddress = slave.ip,
                                            ServerIP = a31player.IPAddress,
                                            UniqueDeviceName = slave.uuid.Replace("uuid:", ""),
                                            Name = slave.name,
                                            IsCanShow = true
                                        });
                                    }
                                    else
                                    {
                                        slaveTempMusic.ServerClientType = -1;
                                        slaveTempMusic.IPAddress = slave.ip;
                                        slaveTempMusic.ServerIP = a31player.IPAddress;
                                        slaveTempMusic.Name = slave.name;
                                        slaveTempMusic.UniqueDeviceName = slave.uuid.Replace("uuid:", "");
                                        slaveTempMusic.IsCanShow = true;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            var a = ex.Message;
                        }
                    }
                }

                #region 判断

                // Sets the display order: each online master, then its slaves in slave_list order,
                // with the last one marked IsEnd for the connector image. Example: master M with
                // slaves S1 and S2 gives M, S1, S2, with S2.IsEnd true.
                var sortA31PlayList = new List<A31MusicModel>();

                for (int i = 0; i < A31MusicModel.A31MusicModelList.Count; i++)
                {
                    var music = A31MusicModel.A31MusicModelList[i];

                    if (music.IsOnLine && music.ServerClientType == 1)
                    {
                        sortA31PlayList.Add(music);

                        if (music.Slave != null && "0" != music.Slave.slaves)
                        {
                            for (int j = 0; j < music.Slave.slave_list.Count; j++)
                            {
                                var Slave = music.Slave.slave_list[j];
                                var slaveTempMusic = A31MusicModel.A31MusicModelList.Find(obj => obj.UniqueDeviceName == Slave.uuid.Replace("uuid:", ""));

                                if (slaveTempMusic != null)
                                {
                                    slaveTempMusic.ServerClientType = -1;
                                    slaveTempMusic.IPAddress = Slave.ip;
                                    slaveTempMusic.ServerIP = music.IPAddress;
                                    slaveTempMusic.Name = Slave.name;
                                    slaveTempMusic.UniqueDeviceName = Slave.uuid.Replace("uuid:", "");
                                    slaveTempMusic.IsCanShow = true;
                                    sortA31PlayList.Add(slaveTempMusic);

                                    if (music.Slave.slave_list.Count - 1 == j)
                                    {
                                        slaveTempMusic.IsEnd = true;
                                    }
                                }
                                else
                                {
                                    var newSlaveMusic = new A31MusicModel()
                                    {
                                        ServerClientType = -1,
                                        IPAddress = Slave.ip,
                                        Name = Slave.name,
                                        UniqueDeviceName = Slave.uuid.Replace("uuid:", ""),
                                        ServerIP = music.IPAddress,
                                        IsCanShow = true
                                    };
                                    sortA31PlayList.Add(newSlaveMusic);

                                    if (music.Slave.slave_list.Count - 1 == j)
                                    {
                                        newSlaveMusic.IsEnd = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // Online standalone players (0) are appended after all groups, and the shared list
                // is replaced by the ordered one. Offline players, and slaves not listed by an
                // online master, drop out of the list here. When no master exists, the list is
                // left as it was.
                if (sortA31PlayList.Count != 0)
                {
                    for (int i = 0; i < A31MusicModel.A31MusicModelList.Count; i++)
                    {
                        var music = A31MusicModel.A31MusicModelList[i];

                        if (music.IsOnLine && music.ServerClientType == 0)
                        {
                            sortA31PlayList.Add(A31MusicModel.A31MusicModelList[i]);
                        }
                    }

                    A31MusicModel.A31MusicModelList.Clear();

                    A31MusicModel.A31MusicModelList = sortA31PlayList;
                }

                #endregion
            }
            catch (Exception ex)
            {
                var a = ex.Message;
            }
        }

        /// <summary>
        /// The refreshUI.
        /// </summary>
        /// <param name="a31image">The a31image<see cref="ImageView"/>.</param>
        /// <param name="a31player">The a31player<see cref="A31MusicModel"/>.</param>
        /// <param name="a31horizontalSeekBarvol">The a31horizontalSeekBarvol<see cref="HorizontalSeekBar"/>.</param>
        /// <param name="a31btnPlayMusic">The a31btnPlayMusic<see cref="Button"/>.</param>
        /// <param name="a31palyername">The a31palyername<see cref="Button"/>.</param>
        /// <param name="a31currentMusic">The a31currentMusic<see cref="Button"/>.</param>
        /// <param name="a31currentartist">The a31currentartist<see cref="Button"/>.</param>
        /// <param name="serverOrClientBtn">The serverOrClientBtn<see cref="Button"/>.</param>
        /// <param name="a31frameLayout">The a31frameLayout<see cref="FrameLayout"/>.</param>
        /// <param name="colorBtn">The colorBtn<see cref="Button"/>.</param>
        private void refreshUI(ImageView a31image, A31MusicModel a31player, HorizontalSeekBar a31horizontalSeekBarvol,
            Button a31btnPlayMusic, Button a31palyername, Button a31currentMusic, Button a31currentartist, Button serverOrClientBtn, FrameLayout a31frameLayout,
            Button colorBtn)
        {
            // Copies A31PlayStatus into the row's controls. int.Parse on vol throws for a missing
            // or non-numeric value, and the catch then skips every later step of this refresh.
            try
            {
                // A muted player shows 0 on the slider, whatever vol holds.
                if (a31player.A31PlayStatus.IsMute)
                {
                    a31horizontalSeekBarvol.Progress = 0;
                }
                else
                {
                    a31horizontalSeekBarvol.Progress = int.Parse(a31player.A31PlayStatus.vol);
                }

                a31btnPlayMusic.IsSelected = a31player.A31PlayStatus.status == "play";
                a31palyername.Text = a31player.Name;
                a31currentMusic.Text = a31player.A31PlayStatus.Title;
                a31currentartist.Text = a31player.A31PlayStatus.Artist;

                // Controls are reset to full opacity and enabled first, so a row whose player
                // stops being a slave loses the dimmed look.
                a31btnPlayMusic.Alpha = 1f;
                a31btnPlayMusic.Enable = true;

                a31image.Alpha = 1f;

                a31palyername.Enable = true;

                a31currentMusic.Alpha = 1f;
                a31currentMusic.Enable = true;

                // Masters show the stripe and the group icon. For standalone players (0), the
                // stripe and icon are left as they were.
                if (1 == a31player.ServerClientType)
                {
                    colorBtn.Visible = true;
                    serverOrClientBtn.Visible = true;
                    serverOrClientBtn.UnSelectedImagePath = "MusicIcon/lifeSelected.png";
                }
                else if (-1 == a31player.ServerClientType)
                {
                    // A slave row is dimmed to 0.5, its play button and name are disabled, and the
                    // song texts are cleared. The volume slider is not disabled.
                    a31btnPlayMusic.IsSelected = false;

                    a31currentMusic.Text = "";
                    a31currentartist.Text = "";

                    colorBtn.Visible = false;
                    serverOrClientBtn.Visible = true;
                    serverOrClientBtn.UnSelectedImagePath = "MusicIcon/life.png";

                    a31btnPlayMusic.Alpha = 0.5f;
                    a31btnPlayMusic.Enable = false;

                    a31image.Alpha = 0.5f;

                    a31palyername.Enable = false;

                    a31currentMusic.Alpha = 0.5f;
                    a31currentMusic.Enable = false;
                }
            }
            catch (Exception ex)
            {
                Utlis.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The refreshDevice.
        /// </summary>
        /// <param name="verticalScrolViewLayout">The verticalScrolViewLayout<see cref="MusicVerticalScrolViewLayout"/>.</param>
        private void refreshDevice(MusicVerticalScrolViewLayout verticalScrolViewLayout)
        {
            // Stops the existing row pollers, then hides every cached player and marks it offline,
            // so only players that answer this search are shown.
            clearA31Threads();

            for (var i = 0; i < A31MusicModel.A31MusicModelList.Count; i++)
            {
                var a31player = A31MusicModel.A31MusicModelList[i];

                a31player.IsCanShow = false;
                a31player.IsOnLine = false;
            }

            MainPage.Loading.Start();
            // When the null end signal arrives, groups and device types are read and the list is
            // saved. Rows are then added on the main thread for each player still showable, in the
            // order readServerOrClientMode produced.
            seach(new Action<A31MusicModel>(obj =>
            {
                if (obj == null)
                {
                    readServerOrClientMode(true);

                    A31MusicModel.Save();

                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();

                        for (int i = 0; i < A31MusicModel.A31MusicModelList.Count; i++)
                        {
                            var a31player = A31MusicModel.A31MusicModelList[i];
                            if (a31player.IsCanShow)
                            {
                                addViews(a31player);
                            }
                        }
                    });

                    return;
                }

                // A reply with a known UniqueDeviceName updates that player's address, port and
                // name and marks it showable and online. An unknown player is added only when
                // getDeviceName returned a name for it.
                var a31OldPlayer = A31MusicModel.A31MusicModelList.Find(music => music.UniqueDeviceName == obj.UniqueDeviceName);
                if (a31OldPlayer == null)
                {
                    if (obj.Name != null) {
                        A31MusicModel.A31MusicModelList.Add(obj);
                    }
                }
                else
                {
                    a31OldPlayer.IPAddress = obj.IPAddress;
                    a31OldPlayer.Port = obj.Port;
                    a31OldPlayer.Name = obj.Name;
                    a31OldPlayer.IsCanShow = true;
                    a31OldPlayer.IsOnLine = true;
                }
            }), 5000, "AllUniqueDeviceName");
        }

        /// <summary>
        /// The readMusicType.
        /// </summary>
        /// <param name="a31player">The a31player<see cref="A31MusicModel"/>.</param>
        private void readMusicType(A31MusicModel a31player)
        {
            // Sends ReadRemark to the player's IP on port 6000 every 200 ms for about a second.
            // Meanwhile it listens on Packet.ReceviceAllDadaAction for a ReadRemarkACK from that
            // IP. The first reply's device type is stored in A31DeviceType; with no reply, that
            // field is left unchanged.
            var tempDeviceType = 0;

            Action<byte, byte, int, Command, byte, byte, byte[], IPEndPoint> api = (subnetID, deviceId, deviceType, command, targetSubnetID, targetDeviceID, usefullBytes, ipEndPoint) =>
            {
                if (command == Command.ReadRemarkACK && ipEndPoint.Address.ToString() == a31player.IPAddress.ToString())
                {
                    tempDeviceType = deviceType;
                }
            };

            // The handler is attached before any request is sent and detached at the end, so it
            // only listens during this read.
            Packet.ReceviceAllDadaAction += api;

            var read = DateTime.Now;

            while ((DateTime.Now - read).TotalMilliseconds <= 1000)
            {
                // The target subnet and device are both 0xff. The payload is two random bytes,
                // each from 0 to 254, because Random.Next excludes its upper bound.
                Control.ControlBytesSend(Command.ReadRemark, 0xff, 0xff, new byte[] { (byte)new Random().Next(0, 0xff), (byte)new Random().Next(0, 0xff) }, SendCount.One, new IPEndPoint(IPAddress.Parse(a31player.IPAddress.ToString()), 6000));

                Thread.Sleep(200);

                // A tempDeviceType of 0 means no reply yet, so a device that reports type 0 is
                // treated the same as silence.
                if (tempDeviceType != 0)
                {
                    a31player.A31DeviceType = tempDeviceType;
                    break;
                }
            }

            Packet.ReceviceAllDadaAction -= api;
        }

        /// <summary>
        /// The readStatus.
        /// </summary>
        /// <param name="a31MusicModel">The a31MusicModel<see cref="A31MusicModel"/>.</param>
        private void readStatus(A31MusicModel a31MusicModel)
        {
            // Refreshes A31PlayStatus for one player. Any failure is logged, and fields already
            // set on this pass keep their new values.
            try
            {
                // A slave is not queried directly. Only its volume is read, from its master's
                // slave list, matched by uuid without the "uuid:" prefix.
                if (a31MusicModel.ServerClientType == -1)
                {
                    var red = openWeb($@"http://{a31MusicModel.ServerIP}/httpapi.asp?command=multiroom:getSlaveList");

                    if (red != null)
                    {
                        var a31Musics = Newtonsoft.Json.JsonConvert.DeserializeObject<Slaves>(red);

                        if (a31Musics != null && a31Musics.slave_list != null)
                        {
                            var a31Music = a31Musics.slave_list.Find(obj => obj.uuid.Replace("uuid:", "") == a31MusicModel.UniqueDeviceName);

                            if (a31Music != null)
                            {
                                a31MusicModel.A31PlayStatus.vol = a31Music.volume;
                            }
                        }
                    }

                    return;
                }

                // Other players get a UPnP AVTransport GetInfoEx SOAP request on the port from
                // their search reply. The response element s:Body/u:GetInfoExResponse holds every
                // field read below.
                var publicWebClient = new MyWebClient(1000);
                publicWebClient.Headers.Add(@"Soapaction", @"""urn:schemas-upnp-org:service:AVTransport:1#GetInfoEx""");
                publicWebClient.Headers.Add(@"CONTENT-TYPE", "text/xml; charset=\"utf-8\"");

                var b = publicWebClient.UploadData(new Uri($@"http://{a31MusicModel.IPAddress}:{a31MusicModel.Port}/upnp/control/rendertransport1"), @"POST", Encoding.UTF8.GetBytes(@"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?><s:Envelope s:encodingStyle=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:s=""http://schemas.xmlsoap.org/soap/envelope/""><s:Body><u:GetInfoEx xmlns:u=""urn:schemas-upnp-org:service:AVTransport:1""><InstanceID>0</InstanceID></u:GetInfoEx></s:Body></s:Envelope>"));
                // LastDateTime is stamped only after a response arrives.
                a31MusicModel.LastDateTime = DateTime.Now;
                var securityElement = Shared.SecurityElementParser.FromString(Encoding.UTF8.GetString(b)).SearchForChildByTag("s:Body").SearchForChildByTag("u:GetInfoExResponse");

                // Only PLAYING counts as play; every other transport state is stored as "stop".
                if ("PLAYING" == securityElement.SearchForTextOfTag("CurrentTransportState"))
                {
                    a31MusicModel.A31PlayStatus.status = "play";
                }
                else
                {
                    a31MusicModel.A31PlayStatus.status = "stop";
                }

                // Durations of the form hh:mm:ss are parsed as a time of day, and midnight is
                // subtracted to get milliseconds. Example: "00:03:25" gives 205000.
                a31MusicModel.A31PlayStatus.totlen = (DateTime.Parse(securityElement.SearchForTextOfTag("TrackDuration")) - DateTime.Parse("00:00:00")).TotalMilliseconds.ToString();

                var trackMetaData = securityElement.SearchForTextOfTag("TrackMetaData");

                // Without track metadata the method returns here, so curpos, vol, loop, Source,
                // playSource and TrackURL keep their earlier values.
                if (string.IsNullOrEmpty(trackMetaData))
                {
                    return;
                }

                // The metadata comes either as JSON, read into A31QQSong, or as XML whose item
                // element supplies dc:title, upnp:artist and upnp:album.
                if (A31MusicModel.IsJson(trackMetaData))
                {
                    var trackData = Newtonsoft.Json.JsonConvert.DeserializeObject<A31QQSong>(trackMetaData);
                    a31MusicModel.A31PlayStatus.Title = trackData.title;
                    a31MusicModel.A31PlayStatus.Album = trackData.album;
                    a31MusicModel.A31PlayStatus.Artist = trackData.creator;

                }
                else
                {
                    // The XML declaration is removed and each & is replaced by an escaped form
                    // before parsing.
                    var trackDataSecurityElement = Shared.SecurityElementParser.FromString(trackMetaData.Replace(@"<?xml version=""1.0"" encoding=""UTF-8""?>",
                        "").Replace("&", "&amp;amp;")).SearchForChildByTag("item");
                    a31MusicModel.A31PlayStatus.Title = trackDataSecurityElement.SearchForTextOfTag("dc:title");
                    a31MusicModel.A31PlayStatus.Artist = trackDataSecurityElement.SearchForTextOfTag("upnp:artist");
                    a31MusicModel.A31PlayStatus.Album = trackDataSecurityElement.SearchForTextOfTag("upnp:album");
                }

                a31MusicModel.A31PlayStatus.curpos = (DateTime.Parse(securityElement.SearchForTextOfTag("RelTime")) - DateTime.Parse("00:00:00")).TotalMilliseconds.ToString();
                a31MusicModel.A31PlayStatus.vol = securityElement.SearchForTextOfTag("CurrentVolume");

                a31MusicModel.A31PlayStatus.loop = securityElement.SearchForTextOfTag("LoopMode");
                a31MusicModel.A31PlayStatus.Source = securityElement.SearchForTextOfTag("PlayMedium");
                a31MusicModel.A31PlayStatus.playSource = securityElement.SearchForTextOfTag("TrackSource");
                a31MusicModel.A31PlayStatus.TrackURL = securityElement.SearchForTextOfTag("TrackURI");
            }
            catch (Exception ex)
            {
                Utlis.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The getDeviceName.
        /// </summary>
        /// <param name="ip">The ip<see cref="string"/>.</param>
        /// <param name="port">The port<see cref="int"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private string getDeviceName(string ip, int port)
        {
            // Downloads the device's description.xml and reads friendlyName and manufacturer from
            // lines that start with those tags, so a tag preceded by spaces is not matched. The
            // name is returned only when the manufacturer is one of two accepted values;
            // otherwise, or on any error, the result is null.
            string name = null;
            StreamReader sr = null;
            var publicWebClient = new MyWebClient();

            try
            {
                sr = new StreamReader(new MemoryStream(publicWebClient.DownloadData(new Uri($@"http://{ip}:{port}/description.xml"))),
                        Encoding.UTF8);

                string line = null;
                string Manufacturer = null;

                while ((line = sr.ReadLine()) != null)
                {
                    if (line.StartsWith("<friendlyName>"))
                    {
                        name = line.Replace("<friendlyName>", string.Empty).Replace("</friendlyName>", string.Empty);
                    }
                    else if (line.StartsWith("<manufacturer>"))
                    {
                        Manufacturer = line.Replace("<manufacturer>", string.Empty).Replace("</manufacturer>", string.Empty);
                    }
                }

                // A missing manufacturer, or any other value, nulls the name. refreshDevice then
                // skips unknown players whose name is null.
                if (Manufacturer == null || (Manufacturer != "iEAST" && Manufacturer != "Linkplay Technology Inc."))
                {
                    name = null;
                }
            }
            catch (Exception ex)
            {
                Utlis.WriteLine(ex.Message);
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }

            return name;
        }

        /// <summary>
        /// The sendCommand.
        /// </summary>
        /// <param name="a31">The a31<see cref="A31MusicModel"/>.</param>
        /// <param name="cmd">The cmd<see cref="string"/>.</param>
        private void sendCommand(A31MusicModel a31, string cmd)
        {
            // Sends setPlayerCmd with cmd to the player's IPAddress on a background task. The
            // response is discarded and errors are logged.
            Task.Run(() =>
            {
                var web = new MyWebClient();
                try
                {
                    web.DownloadData(new Uri($@"http://{a31.IPAddress}/httpapi.asp?command=setPlayerCmd:{cmd}"));
                }
                catch (Exception ex)
                {
                    Utlis.WriteLine(ex.Message);
                }
            });
        }

        /// <summary>
        /// The back_MouseDownEventHandler.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="MouseEventArgs"/>.</param>
        private void back_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            // Mouse down on the back button removes the page, which also re-enables page scrolling
            // and stops the pollers.
            RemoveFromParent();
        }

        /// <summary>
        /// Defines the <see cref="a31wifimessage" />.
        /// </summary>
        [Serializable]
        private class a31wifimessage
        {
            /// <summary>
            /// Defines the res.
            /// </summary>
            public string res;

            /// <summary>
            /// Defines the aplist.
            /// </summary>
            public List<a31message> aplist;
        }

        /// <summary>
        /// Defines the <see cref="a31message" />.
        /// </summary>
        [Serializable]
        private class a31message
        {
            /// <summary>
            /// Defines the ssid.
            /// </summary>
            public string ssid;

            /// <summary>
            /// Defines the channel.
            /// </summary>
            public string channel;

            /// <summary>
            /// Defines the auth.
            /// </summary>
            public string auth;

            /// <summary>
            /// Defines the encry.
            /// </summary>
            public string encry;

            /// <summary>
            /// Defines the extch.
            /// </summary>
            public string extch;
        }
    }
}
