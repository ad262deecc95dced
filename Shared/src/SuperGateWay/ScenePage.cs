/*
 * Shows a gateway page with two tabs, one listing scenes and one listing logics, in a single
 * scroll area. The title bar has an add button, and a bottom button reloads whichever list is
 * active from the gateway. Both lists live on the GateWay object. When a list is empty it is
 * filled from a local cache file, or fetched through Control calls, and every change is written
 * back with gateWay.save. addview and addlogicview clear the shared addscenelView and rebuild it
 * completely, so they can run again after any add, edit, delete or refresh. The static isScene
 * flag records the active tab and outlives the page, so Show reopens on the last tab used.
 */
using System.Threading.Tasks;
using System;
using System.Text;
using Newtonsoft.Json;
using System.Collections.Generic;
using Shared;
using Shared.IO;
using Shared.SimpleControl;
using SimpleControl = Shared.SimpleControl;
using R = Shared.SimpleControl.R;
namespace SuperGateWay
{
    /// <summary>
    /// A full-screen page whose constructor builds nothing, so Show must be called after
    /// construction before anything appears.
    /// </summary>
    public class ScenePage : FrameLayout
    {
        /// <summary>
        /// Overlay placed over a scene tile after a long press. Each long press, tile tap, overlay
        /// tap or edit tap removes the current one first, so at most one is attached at a time.
        /// </summary>
        FrameLayout LongPressFrameLayout = new FrameLayout();
        /// <summary>
        /// Scene button tapped most recently. The next tap or long press clears its selected state.
        /// It starts as a detached placeholder, so that clearing step always has a button to act
        /// on.
        /// </summary>
        Button beforeClickButton = new Button();
        public ScenePage()
        {

        }
        /// <summary>
        /// Shared container inside the scroll view that holds both scene tiles and logic rows.
        /// Every render and refresh empties it first, so the two lists never mix.
        /// </summary>
        private VerticalScrolViewLayout addscenelView;
        private Button btnlogiclist;
        private Button btnscenelist;

        /// <summary>
        /// Static, so the active tab carries over to the next ScenePage: false while scenes are
        /// shown, true while logics are shown. Show, the refresh button and the add button all
        /// branch on it.
        /// </summary>
        public static bool isScene = false;
        /// <summary>
        /// Gateway set at the start of Show. Its Scenes, Logics and Commons lists back every view,
        /// and its SubnetID and DeviceID address the frames built in control.
        /// </summary>
        private GateWay gateWay;
        public static byte SubnetID;
        public static byte DeviceID;
        /// <summary>
        /// Builds the title bar, tab bar, scroll area and bottom button, renders the list for the
        /// active tab, then wires the handlers. Each handler captures this call's local buttons and
        /// superGateWay.
        /// </summary>
        public void Show(GateWay superGateWay)
        {
            this.BackgroundColor = 0xFF1F1F1F;
            this.gateWay = superGateWay;
            var titlebarView = new FrameLayout() { Y = Application.GetRealHeight(36), Height = Application.GetRealHeight(90) };
            this.AddChidren(titlebarView);
            var titlebarlblView = new Button() { TextAlignment = TextAlignment.Center, Text = Language.StringByID(R.MyInternationalizationString.gateway), TextSize = 19 };
            titlebarView.AddChidren(titlebarlblView);

            var btnadd = new Button() { X = Application.GetRealWidth(534), Width = Application.GetRealWidth(80), Height = Application.GetRealHeight(60), UnSelectedImagePath = @"MusicIcon/add.png", Gravity = Gravity.Right };
            titlebarView.AddChidren(btnadd);
            var btnback = new Button()
            {
                Height = Application.GetRealHeight(100),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = @"Item/Back.png",
                SelectedImagePath = @"Item/BackSelected.png",
                Gravity = Gravity.Right
            };
            titlebarView.AddChidren(btnback);
            // Back only detaches this page; the lists stay on gateWay, so a later page can render
            // them without fetching again.
            btnback.MouseUpEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
            };
            var titlebarLineView = new Button() { Height = 1, BackgroundColor = 0xFF2F2F2F, Y = titlebarView.Height - 1 };
            titlebarView.AddChidren(titlebarLineView);
            var navigationView = new FrameLayout() { Height = Application.GetRealHeight(110), BackgroundColor = 0xFF0F0F0F, Y = titlebarView.Bottom };
            this.AddChidren(navigationView);
            // The scene tab starts with the active text color 0xFFEB642C. The tab handlers swap it
            // with 0xFFFFFFFF, so the active tab always has the first color.
            btnscenelist = new Button()
            {
                Width = Application.GetRealWidth(320),
                TextSize = 16,
                TextColor = 0xFFEB642C,
                Text = Language.StringByID(R.MyInternationalizationString.SceneList)
            };
            navigationView.AddChidren(btnscenelist);
            btnlogiclist = new Button()
            {
                Width = Application.GetRealWidth(320),
                X = btnscenelist.Right,
                TextSize = 16,
                Text = Language.StringByID(R.MyInternationalizationString.LogicList)
            };
            navigationView.AddChidren(btnlogiclist);

            var viewline2 = new Button() { Width = 1, BackgroundColor = 0xFF2D2D2D, X = this.btnscenelist.Right };
            navigationView.AddChidren(viewline2);

            var viewline = new Button() { Height = 1, Y = navigationView.Height - 1, BackgroundColor = 0xFF2D2D2D };
            navigationView.AddChidren(viewline);
            // Height is the real height of DesignHeight - 80 minus the tab bar's bottom. This
            // leaves an 80-unit strip for bottomView, which is placed at centerView.Bottom.
            var centerView = new VerticalScrolViewLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight - 80) - navigationView.Bottom,
                Y = navigationView.Bottom,
                BackgroundColor = 0xFF2F2F2F
            };
            this.AddChidren(centerView);
            addscenelView = new VerticalScrolViewLayout();
            centerView.AddChidren(addscenelView);
            var bottomView = new FrameLayout() { Height = Application.GetRealHeight(80), Y = centerView.Bottom };
            this.AddChidren(bottomView);
            var btnrefresscene = new Button() { TextSize = 16, Text = Language.StringByID(R.MyInternationalizationString.UpdateScene) };
            bottomView.AddChidren(btnrefresscene);

            View titlebarLineView1 = new Button() { BackgroundColor = 0xFFD7D7D7, Height = Application.GetRealHeight(2) };
            // Scene tab path. The cache file is read first so an empty in-memory list can be
            // filled without contacting the gateway.
            if (isScene == false)
            {
                // Parses the file named "SceneListFilePath" into scenes. Each cached scene gets
                // SidToDevice, the same step that scenes fetched in refreshscenelist receive, so
                // cached and fetched scenes end up in the same form.
                List<Scene> cachedScenes = JsonConvert.DeserializeObject<List<Scene>>(Encoding.UTF8.GetString(FileUtils.ReadFile("SceneListFilePath")));
                if (cachedScenes != null)
                {
                    for (int i = 0; i < cachedScenes.Count; i++)
                    {
                        cachedScenes[i].SidToDevice();
                    }
                }
                // Three cases. With no in-memory scenes and no cache, scenes are fetched from the
                // gateway. With no in-memory scenes but a cache, the cache is used. With in-memory
                // scenes, those are rendered and the parsed cache is ignored.
                if (gateWay.Scenes.Count == 0)
                {
                    if (cachedScenes == null)
                    {
                        // Old tiles are removed before the fetch, so nothing stale shows while the
                        // loader runs.
                        addscenelView.RemoveAll();
                       
                        refreshscenelist(() =>
                        {
                            addview();
                        });
                    }
                    else
                    {
                        gateWay.Scenes.Clear();
                        // gateWay.Scenes now refers to the parsed cache list itself, so later
                        // edits on the page change that list.
                        gateWay.Scenes = cachedScenes;
                        // The loader starts here. The background task's only work is to post back
                        // to the main thread, where the loader is hidden and addview builds the
                        // views.
                        SimpleControl.MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                        Task.Run(() =>
                        {
                            Application.RunOnMainThread(() =>
                            {
                                SimpleControl.MainPage.Loading.Hide();
                                addview();
                            });
                        });
                    }
                }
                else
                {
                    SimpleControl.MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                    Task.Run(() =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            SimpleControl.MainPage.Loading.Hide();
                            addview();
                        });
                    });
                }
            }
            else
            {
                // The logic tab was last active. It renders gateWay.Logics as currently held,
                // without reading the cache or fetching, and sets the tab colors and refresh label
                // for logics.
                addlogicview();
                btnlogiclist.TextColor = 0xFFEB642C;
                btnscenelist.TextColor = 0xFFFFFFFF;
                btnrefresscene.Text = Language.StringByID(R.MyInternationalizationString.Updatelogic);
            }


            // Switching to scenes renders gateWay.Scenes as currently held. Unlike Show, it reads
            // no cache and fetches nothing, so an empty list gives an empty view until the refresh
            // button is used.
            btnscenelist.MouseUpEventHandler += (sender, e) =>
            {
                isScene = false;
                addscenelView.RemoveAll();
                btnscenelist.TextColor = 0xFFEB642C;
                btnlogiclist.TextColor = 0xFFFFFFFF;
                btnrefresscene.Text = Language.StringByID(R.MyInternationalizationString.UpdateScene);
                SimpleControl.MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                Task.Run(() =>
                {
                    Application.RunOnMainThread(() =>
                    {
                        SimpleControl.MainPage.Loading.Hide();
                        addview();
                    });
                });
            };
            // Switching to logics follows the same three cases as the scene path in Show. The
            // "LogicListFilePath" cache is read on every click, before the in-memory count is
            // checked.
            btnlogiclist.MouseUpEventHandler += (sender, e) =>
            {
                List<Logic> cachedLogics = JsonConvert.DeserializeObject<List<Logic>>(Encoding.UTF8.GetString(FileUtils.ReadFile("LogicListFilePath")));
                isScene = true;
                addscenelView.RemoveAll();
                btnlogiclist.TextColor = 0xFFEB642C;
                btnscenelist.TextColor = 0xFFFFFFFF;
                btnrefresscene.Text = Language.StringByID(R.MyInternationalizationString.Updatelogic);
                if (gateWay.Logics.Count == 0)
                {
                    if (cachedLogics == null)
                    {
                        refreshlogiclist(() =>
                        {
                            addlogicview();
                        });
                    }
                    else
                    {
                        gateWay.Logics.Clear();
                        gateWay.Logics = cachedLogics;
                        SimpleControl.MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                        Task.Run(() =>
                        {
                            Application.RunOnMainThread(() =>
                            {
                                SimpleControl.MainPage.Loading.Hide();
                                addlogicview();
                            });
                        });
                    }
                }
                else
                {
                    SimpleControl.MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                    Task.Run(() =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            SimpleControl.MainPage.Loading.Hide();
                            addlogicview();
                        });
                    });
                }
            };
            // The bottom button always refetches the active list from the gateway. It empties the
            // view first, and the refresh clears the in-memory list before refilling it.
            btnrefresscene.MouseUpEventHandler += (sender, e) =>
            {
                addscenelView.RemoveAll();
                if (isScene == false)
                {
                    refreshscenelist(() =>
                    {
                        addview();
                    });
                }
                else
                {
                    refreshlogiclist(() =>
                    {
                        addlogicview();
                    });
                }
            };
            // For scenes, creation goes to ScenePhoneMethod with a null scene, and its callback
            // re-renders the tiles. For logics, a new Logic is stored in Logic.CurrentLogic before
            // AddLogicPage is shown.
            btnadd.MouseUpEventHandler += (sender, e) =>
            {
                if (isScene == false)
                {
                    SimpleControl.Phone.ScenePhoneMethod.AddOrUpdataSuperGateWaySceneBaseMassage(gateWay, null, () =>
                    {
                        addview();
                    });
                }
                else
                {
                    Logic.CurrentLogic = new Logic();
                    AddLogicPage newView = new AddLogicPage();
                    SimpleControl.MainPage.MainFrameLayout.AddChidren(newView);
                    newView.Show(superGateWay);
                }
            };

        }
        /// <summary>
        /// Lays scenes out two per row. An even index starts a new row 250 high, and an odd index
        /// joins that row shifted right by 320. For example, with 5 scenes, indexes 0, 2 and 4
        /// start rows while 1 and 3 sit beside them, giving three rows with one tile in the last.
        /// </summary>
        private void addview()
        {
            addscenelView.RemoveAll();
            FrameLayout sceneView = null;
            // Loops over a copy of gateWay.Scenes, so the loop count is fixed when the loop
            // starts.
            List<Scene> scenes = new List<Scene>(gateWay.Scenes);
            for (int i = 0; i < scenes.Count; i++)
            {
                Scene scene = scenes[i];
                if (i % 2 == 0)
                {
                    sceneView = new FrameLayout
                    {
                        Height = Application.GetRealHeight(250)
                    };
                    addscenelView.AddChidren(sceneView);
                }
                var scenelView = new FrameLayout
                {
                    Width = Application.GetRealWidth(320),
                    BackgroundImagePath = scene.BackgoundImagePath
                };
                // sceneView is set here because index 0 always creates the first row before any
                // tile is added.
                sceneView.AddChidren(scenelView);
                if (i % 2 == 1)
                {
                    scenelView.X = Application.GetRealWidth(320);
                }
                var btnBGC = new Button()
                {
                    UnSelectedImagePath = "Item/nextbutton.png",
                    SelectedImagePath = "Item/SceneSettingBackground.png",
                    TextAlignment = TextAlignment.BottomRight,
                    Text = scene.name,
                    TextColor = 0xFFFFFFFF,
                    TextSize = 15
                };
                // A band 40 high at Y 210 covers the bottom of the 250-high tile, where btnBGC's
                // bottom-right name text sits. It is added to the tile before btnBGC.
                var btnbcg1 = new Button
                {
                    Height = Application.GetRealHeight(40),
                    Y = Application.GetRealHeight(210),
                    BackgroundColor = SkinStyle.Current.Black50Transparent
                };
                scenelView.AddChidren(btnbcg1);
                scenelView.AddChidren(btnBGC);

                // A long press opens the edit/delete overlay for this tile. A scene with a null or
                // empty name gets no overlay. The previous tap selection and previous overlay are
                // cleared first.
                btnBGC.MouseLongEventHandler += (sender, e) =>
                {
                    if (string.IsNullOrEmpty(scene.name))
                        return;
                    beforeClickButton.IsSelected = false;
                    this.LongPressFrameLayout.RemoveFromParent();
                    LongPressFrameLayout = new FrameLayout() { BackgroundImagePath = "Item/SceneSettingBackground.png", };
                    scenelView.AddChidren(LongPressFrameLayout);
                    // Tapping the overlay background closes it without any action.
                    LongPressFrameLayout.MouseUpEventHandler += (sender2, e2) =>
                    {
                        this.LongPressFrameLayout.RemoveFromParent();
                    };
                    var btnset = new Button()
                    {
                        Width = Application.GetRealWidth(70),
                        Height = Application.GetRealHeight(76),
                        UnSelectedImagePath = "Item/UserSceneEditIcon.png",
                        X = Application.GetRealWidth(220),
                        Y = Application.GetRealHeight(13)
                    };
                    LongPressFrameLayout.AddChidren(btnset);
                    // Edit opens GatewayAddDevice for this scene. Its callback copies the scene's
                    // possibly changed name and background image onto this tile directly, without
                    // rebuilding the grid.
                    btnset.MouseUpEventHandler += (sender1, e1) =>
                    {
                        this.LongPressFrameLayout.RemoveFromParent();
                        GatewayAddDevice addDevicePage = new GatewayAddDevice();
                        SimpleControl.MainPage.MainFrameLayout.AddChidren(addDevicePage);
                        addDevicePage.Show(gateWay, scene, () =>
                        {
                            btnBGC.Text = scene.name;//改名字
                            scenelView.BackgroundImagePath = scene.BackgoundImagePath;//改图片
                        });
                    };

                    var btndel = new Button()
                    {
                        Width = Application.GetRealWidth(70),
                        Height = Application.GetRealHeight(76),
                        UnSelectedImagePath = "Item/UserSceneDelIcon.png",
                        X = Application.GetRealWidth(40),
                        Y = Application.GetRealHeight(20)
                    };
                    LongPressFrameLayout.AddChidren(btndel);
                    // The scene is removed from the in-memory list and the grid is rebuilt before
                    // the gateway delete is sent and the cache is saved, so the saved file no
                    // longer contains it.
                    btndel.MouseUpEventHandler += (senderDel, eDel) =>
                    {
                        gateWay.Scenes.Remove(scene);
                        this.addview();
                        Control.DeleteScene(scene);
                        gateWay.save("SceneListFilePath");
                    };
                };
                // A short tap closes any overlay, moves the selected state from the previously
                // tapped button to this one, and sends the scene through Control.ControlScene.
                btnBGC.MouseUpEventHandler += (sender, e) =>
                {
                    this.LongPressFrameLayout.RemoveFromParent();
                    beforeClickButton.IsSelected = false;
                    beforeClickButton = btnBGC;
                    btnBGC.IsSelected = true;
                    Control.ControlScene(scene);
                };
            }
        }

        /// <summary>
        /// Replaces gateWay.Scenes with scenes fetched from the gateway on a worker thread. The
        /// loader is hidden and action runs once the work ends, even if it failed, because every
        /// exception inside is swallowed. Since the method is async void, callers continue at once.
        /// </summary>
        private async void refreshscenelist(Action action)
        {
            this.gateWay.Scenes.Clear();
            SimpleControl.MainPage.Loading.Start();
            await Task
                .Run(() =>
                {
                    try
                    {
                        // A null id list ends the fetch with an empty scene list, and action still
                        // runs afterwards.
                        var ids = Control.getSceneList();
                        if (ids == null)
                            return;
                        // Ids are sorted, so scenes are added in id order. For example, "b.json"
                        // and "a.json" load as a, then b.
                        var sortedIds = ids.ToArray();
                        Array.Sort(sortedIds);
                        foreach (var id in sortedIds)
                        {
                            // Each id has its own try, so one id that fails to load or parse is
                            // skipped while the rest still load.
                            try
                            {
                                // ".json" is stripped from the id to form the uid passed to
                                // getSceneByUID, and a null reply skips that id.
                                var parsestring = Control.getSceneByUID(id.Replace(".json", ""));
                                if (parsestring == null)
                                {
                                    continue;
                                }
                                var scene = JsonConvert.DeserializeObject<Scene>(parsestring);
                                // A scene whose uid is already in the list is dropped, so the
                                // first one wins. The cache is saved after each addition, so the
                                // file holds everything fetched so far.
                                if (scene != null && gateWay.Scenes.Find((obj) => { return obj.uid == scene.uid; }) == null)
                                {
                                    scene.SidToDevice();
                                    gateWay.Scenes.Add(scene);
                                    gateWay.save("SceneListFilePath");
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }
                });
            SimpleControl.MainPage.Loading.Hide();
            action();
        }
        /// <summary>
        /// Builds one row per logic, iterating gateWay.Logics directly. Each row shows the name, an
        /// on/off switch and a delay label, and AddRightView attaches delay, edit and delete
        /// actions to the row.
        /// </summary>
        private void addlogicview()
        {
            this.addscenelView.RemoveAll();
            var logicList = this.gateWay.Logics;
            foreach (var logic in logicList)
            {
                var headView = new RowLayout() { Height = Application.GetRealHeight(100) };
                this.addscenelView.AddChidren(headView);
                var btnname = new Button()
                {
                    Text = logic.name,
                    X = Application.GetRealWidth(50),
                    TextAlignment = TextAlignment.Left,
                    Gravity = Gravity.Right
                };
                headView.AddChidren(btnname);
                var btnswitch = new Button()
                {
                    Width = Application.GetMinRealAverage(90),
                    Height = Application.GetMinRealAverage(53),
                    UnSelectedImagePath = "Item/SwitchClose.png",
                    SelectedImagePath = "Item/SwitchOpen.png",
                    X = Application.GetRealWidth(520),
                    Gravity = Gravity.Right
                };
                headView.AddChidren(btnswitch);
                // A tap flips the switch first, then sends the new state: 0x01 when it is now
                // selected, 0x00 otherwise.
                btnswitch.MouseUpEventHandler += (sender1, e1) =>
                {
                    btnswitch.IsSelected = !btnswitch.IsSelected;
                    if (btnswitch.IsSelected)
                        this.control(0x01, logic);
                    else
                        this.control(0x00, logic);
                };
                // The starting switch state comes from ByteState, which control fills during
                // refreshlogiclist. The switch is on only when the third byte is 1, and it shows
                // off when ByteState is null.
                if (logic.ByteState != null && logic.ByteState[2] == 1)
                {
                    btnswitch.IsSelected = true;
                }
                else
                {
                    btnswitch.IsSelected = false;
                }

                var btndelay = new Button()
                {
                    Width = Application.GetRealWidth(150),
                    Height = Application.GetRealHeight(50),
                    X = Application.GetRealWidth(300),
                    Y = Application.GetRealHeight(25),
                    TextAlignment = TextAlignment.Center,
                    TextColor = 0xFFCCCCCC,
                };
                
                headView.AddChidren(btndelay);
                var btndl = new Button { BackgroundColor = 0xFF676767, Text = Language.StringByID(R.MyInternationalizationString.delayed) };
                headView.AddRightView(btndl);//延时操作
                // The stored delay is ten times the seconds entered, so the label shows the stored
                // value divided by 10 with integer division. For example, "35" becomes "3s". A
                // value of "" or "0" leaves the label blank.
                if (logic.param.ContainsKey("delay")) {
                        string delay = logic.param["delay"]?.ToString();
                        if (delay != "" && delay != "0")
                        {//不为空或0显示出来
                            int time = int.Parse(delay) / 10;
                            btndelay.Text = time.ToString() + "s";
                        }
                    }
                // Opens a dialog with a number field, Cancel and Confirm. Only Confirm changes the
                // logic; Cancel just closes the window.
                btndl.MouseUpEventHandler += (sender, e) =>
                {
                    var window = new Dialog();  
                    window.Show();
                    //外框式白色box
                    var dialogBox = new FrameLayout()
                    {
                        Width = Application.GetRealWidth(580),
                        Height = Application.GetRealHeight(300),
                        X = Application.GetRealWidth(30),
                        Y = Application.GetRealHeight(330),
                        BackgroundColor = 0xFFFFFFFF,
                    };
                    window.AddChidren(dialogBox);

                    //标题
                    var tipLabel = new Button
                    {
                        Width = Application.GetRealWidth(580),
                        Height = Application.GetRealHeight(80),
                        TextID = R.MyInternationalizationString.devicedelaytime,
                        Y = Application.GetRealHeight(10),
                        TextSize = 16,
                        TextColor = SkinStyle.Current.MusicTipTextColor,
                    };
                    dialogBox.AddChidren(tipLabel);

                    //输入
                    var delaytext = new EditText
                    {
                        Width = Application.GetRealWidth(540),
                        Height = Application.GetRealHeight(80),
                        Y = Application.GetRealHeight(80),
                        X = Application.GetRealWidth(20),
                        Gravity = Gravity.Right,
                        BackgroundColor = SkinStyle.Current.MusicTipBackgroundColor,
                        Radius = 1,
                        BorderWidth = 1,
                        BorderColor = SkinStyle.Current.MusicEditBorderColor,
                        TextColor = SkinStyle.Current.MusicTextColor,
                    };
                    dialogBox.AddChidren(delaytext);
                    //分割线1
                    var horizontalDivider = new Button()
                    {
                        Height = Application.GetRealHeight(2),
                        Y = Application.GetRealHeight(218),
                        BackgroundColor = 0xFF666666
                    };
                    dialogBox.AddChidren(horizontalDivider);
                    //左 取消
                    var lefthanbox = new RowLayout()
                    {
                        Y = Application.GetRealHeight(220),
                        Height = Application.GetRealHeight(80),
                        Width = Application.GetRealWidth(289),
                        BackgroundColor = 0xFFCCCCCC,
                    };
                    dialogBox.AddChidren(lefthanbox);
                    var canclebutton = new Button { TextID = R.MyInternationalizationString.cancel, TextSize = 18, TextColor = SkinStyle.Current.MusicTextColor };
                    lefthanbox.AddChidren(canclebutton);
                    canclebutton.MouseUpEventHandler += (sender1, e1) =>
                    {
                        window.Close();
                    };
                    //分割线2
                    var verticalDivider = new Button()
                    {
                        Y = Application.GetRealHeight(220),
                        Height = Application.GetRealHeight(80),
                        Width = Application.GetRealWidth(2),
                        X = Application.GetRealHeight(289),
                        BackgroundColor = 0xFF666666
                    };
                    dialogBox.AddChidren(verticalDivider);
                    //右 确定
                    var rightbox = new RowLayout()
                    {
                        Y = Application.GetRealHeight(220),
                        X = Application.GetRealWidth(291),
                        Height = Application.GetRealHeight(80),
                        Width = Application.GetRealWidth(289),
                        BackgroundColor = 0xFFCCCCCC,
                    };
                    dialogBox.AddChidren(rightbox);
                    var confirbutton = new Button { TextID = R.MyInternationalizationString.confirm, TextSize = 18, TextColor = SkinStyle.Current.MusicTextColor };
                    rightbox.AddChidren(confirbutton);
                    confirbutton.MouseUpEventHandler += (sender1, e1) =>
                    {
                        string temp = delaytext.Text.Trim();
                        // Only text that parses as a whole number after trimming is accepted.
                        // Anything else shows an alert and leaves the dialog open for another try.
                        if (!int.TryParse(temp, out int i) || temp == "")
                        {
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip),
                            Language.StringByID(R.MyInternationalizationString.inputnumber),
                            Language.StringByID(R.MyInternationalizationString.Close)).Show();
                            return;
                        }
                        // The value is stored times ten. For example, typing 5 stores 50, and
                        // addlogicview later turns it back into "5s".
                        int delay = int.Parse(temp);
                        // An existing "delay" entry is removed first, so the Add that follows sets
                        // the new value in either branch.
                        if (logic.param.ContainsKey("delay"))
                        {
                            logic.param.Remove("delay");
                            logic.param.Add("delay", delay * 10);
                        }
                        else
                        {
                            logic.param.Add("delay", delay * 10);

                        }
                        // The label shows the trimmed typed text directly. The rebuild after the
                        // send recomputes it from the stored value.
                        btndelay.Text = (temp + "s");
                        window.Close();
                        // modifylogic is sent on a worker thread, then the rows are rebuilt on the
                        // main thread. The save below runs immediately with the updated param and
                        // does not wait for the send.
                        Task.Run(() =>
                        {
                            Control.modifylogic(logic);
                            Application.RunOnMainThread(() =>
                            {
                                this.addlogicview();
                            });
                        });
                        gateWay.save("LogicListFilePath");
                    };
                };

                var editButton = new Button { BackgroundColor = 0xFF253451, Text = Language.StringByID(R.MyInternationalizationString.edit) };
                headView.AddRightView(editButton);//编辑操作
                // Makes this logic Logic.CurrentLogic with Tag "true", then opens
                // LogicCommunalPage. If gateWay.Commons is empty, it is filled first from the
                // device cache or, if that does not parse, by refreshDeviceList, and the page
                // opens only after that. The page's callback refreshes this row's name and
                // rebuilds all rows.
                editButton.MouseUpEventHandler += (sender, e) =>
                {
                    Logic.CurrentLogic = logic;
                    Logic.CurrentLogic.Tag = "true";
                    if (gateWay.Commons.Count == 0)
                    {
                        var cachedDevices = JsonConvert.DeserializeObject<List<SuperGateWayCommon>>(Encoding.UTF8.GetString(FileUtils.ReadFile("DeviceListFilePath")));
                        if (cachedDevices == null)
                        {
                            // The page is opened from the refresh callback once devices are
                            // loaded. The return below prevents a second page from opening
                            // straight away.
                            this.refreshDeviceList(() =>
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    LogicCommunalPage addLogicTiming = new LogicCommunalPage();
                                    SimpleControl.MainPage.MainFrameLayout.AddChidren(addLogicTiming);
                                    addLogicTiming.Show(this.gateWay, () =>
                                    {
                                        btnname.Text = logic.name;
                                        this.addlogicview();
                                    });
                                });
                            });


                            return;
                        }
                        // The parsed cache list becomes gateWay.Commons itself.
                        gateWay.Commons = cachedDevices;
                        LogicCommunalPage addLogic = new LogicCommunalPage();
                        SimpleControl.MainPage.MainFrameLayout.AddChidren(addLogic);
                        addLogic.Show(this.gateWay, () =>
                        {
                            btnname.Text = logic.name;
                            this.addlogicview();
                        });
                    }
                    else
                    {
                        LogicCommunalPage addLogic = new LogicCommunalPage();
                        SimpleControl.MainPage.MainFrameLayout.AddChidren(addLogic);
                        addLogic.Show(this.gateWay, () =>
                        {
                            btnname.Text = logic.name;
                            this.addlogicview();
                        });
                    }
                };
                var btnDele = new Button { BackgroundColor = 0xFFFF0000, Text = Language.StringByID(R.MyInternationalizationString.del) };
                headView.AddRightView(btnDele);
                // Delete removes the logic from the in-memory list, sends the delete, saves the
                // cache without it, then rebuilds the rows.
                btnDele.MouseUpEventHandler += (sender, e) =>
                {
                    this.gateWay.Logics.Remove(logic);
                    Control.DeleteLogic(logic);
                    this.gateWay.save("LogicListFilePath");
                    this.addlogicview();
                };

            }
        }
        /// <summary>
        /// Works like refreshscenelist but for logics, dropping entries whose sid is already
        /// present. Each new logic is also passed to control with 0x03 on the worker thread, so its
        /// ByteState is filled before addlogicview draws its switch.
        /// </summary>
        private async void refreshlogiclist(Action action)
        {
            this.gateWay.Logics.Clear();
            SimpleControl.MainPage.Loading.Start();
            await Task
                .Run(() =>
                {
                    try
                    {
                        var ids = Control.getLogiclist();
                        if (ids == null)
                        {
                            return;
                        }
                        var sortedIds = ids.ToArray();
                        Array.Sort(sortedIds);
                        // The inner try skips one failing id and moves on, and the outer catch
                        // ends the fetch quietly. In both cases the loader is hidden and action
                        // runs.
                        foreach (var id in sortedIds)
                        {
                            try
                            {
                                var parsestring = Control.getLogicByUID(id.Replace(".json", ""));
                                if (parsestring == null)
                                {
                                    continue;
                                }
                                var logicstring = JsonConvert.DeserializeObject<Logic>(parsestring);
                                if (logicstring != null && gateWay.Logics.Find((obj) => { return obj.sid == logicstring.sid; }) == null)
                                {
                                    gateWay.Logics.Add(logicstring);
                                    gateWay.save("LogicListFilePath");
                                    control(0x03, logicstring);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }
                });
            SimpleControl.MainPage.Loading.Hide();
            action();
        }

        /// <summary>
        /// Rebuilds gateWay.Commons from the gateway's device records, without showing a loader.
        /// Each record's objects may carry a "function" entry holding a JSON list of Function. Each
        /// function is mapped by sid to a SuperGateWayCommon through SuperCommon.GetCommon.
        /// </summary>
        private async void refreshDeviceList(Action action)
        {
            // Commons is cleared before the worker starts, so it stays empty until records are
            // added.
            this.gateWay.Commons.Clear();
            await Task
                .Run(() =>
                {
                    try
                    {
                        var uids = Control.GetDevicesUidList();
                        if (uids == null)
                            return;
                        foreach (var id in uids)
                        {
                            // A device file that fails to load or parse is skipped, and the rest
                            // still load.
                            try
                            {
                                var parsestring = Control.GetDeviceByUID(id.Replace(".json", ""));
                                if (parsestring != null)
                                {
                                    SuperCommon common = JsonConvert.DeserializeObject<SuperCommon>(parsestring);
                                    if (common != null)
                                    {
                                        foreach (Dictionary<string, object> obj in common.objects)
                                        {
                                            // The "function" value is JSON text that is parsed a
                                            // second time into a list. Objects without it, or with
                                            // a null value, add nothing.
                                            string function = obj.ContainsKey("function") ? obj["function"]?.ToString() : null;
                                            if (function != null)
                                            {
                                                List<Function> fun = JsonConvert.DeserializeObject<List<Function>>(function);
                                                if (fun != null)
                                                {
                                                    foreach (var f in fun)
                                                    {
                                                        SuperGateWayCommon device = SuperCommon.GetCommon(f.sid, this.gateWay);
                                                        if (device != null)
                                                        {
                                                            // A device whose Type and CommonLoopID pair is not
                                                            // yet in Commons is added. Its name comes from the
                                                            // object's "name", or is "" when that is missing or
                                                            // null, and the cache is saved. A later device with
                                                            // the same pair is not added again.
                                                            if (this.gateWay.Commons.Find((c) => { return (c.Type == device.Type && c.CommonLoopID == device.CommonLoopID); }) == null)
                                                            {
                                                                this.gateWay.Commons.Add(device);
                                                                if (obj.ContainsKey("name") && obj["name"] != null)
                                                                {
                                                                    device.Name = obj["name"]?.ToString();
                                                                }
                                                                else
                                                                {
                                                                    device.Name = "";
                                                                }
                                                                this.gateWay.save("DeviceListFilePath");

                                                            }
                                                            // The function is appended to device.functions
                                                            // whenever its sid is not null, whether or not the
                                                            // device was just added.
                                                            if (f.sid != null)
                                                            {
                                                                device.functions.Add(f);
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
                        // A final save after all records stores the device list once more,
                        // including functions appended after the last addition.
                        this.gateWay.save("DeviceListFilePath");
                    }
                    catch
                    {
                        return;
                    }
                    finally
                    {
                        // finally runs after success, after the early return on null uids and
                        // after the catch's return, so action runs once on the main thread in
                        // every case.
                        Application.RunOnMainThread(() => { action(); });
                    }
                });
        }

        /// <summary>
        /// A val of 0x00 or 0x01 sends SetSeries with the two sid bytes and val. Any other val asks
        /// the gateway for the logic's state. The sid is hex text, and bits 40-47 and 32-39 give
        /// the two bytes: for example, "0A0B00000000" gives sid1 0x0A and sid2 0x0B.
        /// </summary>
        private void control(byte val, Logic logic)
        {
            // Exceptions are swallowed, including a sid that is not valid hex, so a failed call
            // leaves ByteState unchanged and changes nothing else.
            try
            {
                if (logic == null || logic.sid == null)
                    return;
                UInt64 sidValue = Convert.ToUInt64(logic.sid, 16);
                byte sid1 = (byte)((sidValue >> 40) & 0xFF);
                byte sid2 = (byte)((sidValue >> 32) & 0xFF);
                if (val == 0x00 || val == 0x01)
                {
                    Shared.Control.ControlBytesSend(Command.SetSeries, this.gateWay.SubnetID, this.gateWay.DeviceID, new byte[]{sid1,sid2,
                            val}, SendCount.Three);
                }
                else
                {
                    byte[] data = Shared.Control.ControlBytesSendHasReturn(Command.LogicstateControl, this.gateWay.SubnetID, this.gateWay.DeviceID, new byte[] { sid1, sid2 });
                    // The reply is kept only when its first two bytes echo sid1 and sid2.
                    // addlogicview then reads the third byte as the on/off state.
                    if (data != null && data[0] == sid1 && data[1] == sid2)
                    {
                        logic.ByteState = data;
                    }
                }
            }
            catch
            {
            }
        }
    }
}
