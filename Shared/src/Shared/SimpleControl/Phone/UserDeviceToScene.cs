/*
 * Builds the phone scene page, which has two modes chosen by UserConfig.Instance.SceneOfGloba and
 * saved whenever the user switches tabs. Global mode reads the global scene index file and lays
 * its scenes out two per row, ending with an add tile. Long-pressing a tile opens edit and delete
 * actions, and tapping it runs the scene and stores it as the current scene. Room mode lists named
 * rooms with their scene counts and opens a room's scene page when the room is tapped. A static
 * reference to the visible instance, together with a static modified flag, lets Refresh rebuild
 * the page after an edit callback.
 */
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Shared.IO;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// ShowAllScene must be called after construction to create any controls.
    /// </summary>
    public class UserDeviceToScene : FrameLayout
    {
        /// <summary>
        /// Recreated by each ShowAllScene call; InitView only clears and refills it.
        /// </summary>
        private VerticalScrolViewLayout bodyScrolView;//界面容器


        /// <summary>
        /// Holds the overlay created by the most recent long press. The overlay's own tap handler
        /// and the edit handlers remove whatever overlay this field holds at that moment.
        /// </summary>
        private FrameLayout LongPressFrameLayout = new FrameLayout();//长按删除修改容器



        /// <summary>
        /// Holds the instance Refresh rebuilds. The constructor sets it, and RemoveFromParent and
        /// the back button clear it, so Refresh does nothing once the page is gone.
        /// </summary>
        static UserDeviceToScene curView;
        /// <summary>
        /// Holds the tile currently drawn as selected, so a tap on another tile can clear it.
        /// </summary>
        Button beforeClickButton;
        Button lastSceneButton;

        public UserDeviceToScene()
        {
            BackgroundColor = SkinStyle.Current.MainColor;

            curView = this;
        }

        /// <summary>
        /// Clears the static reference before detaching so a later Refresh cannot rebuild a removed
        /// page. It also updates the scene count shown in UserDeviceView.
        /// </summary>
        public override void RemoveFromParent()
        {
            curView = null;
            UserDeviceView.UpdataScenesCountNumber();
            base.RemoveFromParent();
        }

        /// <summary>
        /// Rebuilds only when hasModify was set and this page is still current. The flag is reset
        /// after the rebuild, so repeated calls do nothing until the next edit.
        /// </summary>
        public static void Refresh()//局部刷新
        {
            if (curView == null) return;

            if (hasModify)
            {
                curView.ShowAllScene();
                hasModify = false;
            }
        }

        /// <summary>
        /// Set by the edit callbacks before they call Refresh.
        /// </summary>
        public static bool hasModify;
        /// <summary>
        /// Clears every child first, so it can be called again to rebuild the page. Refresh relies
        /// on this.
        /// </summary>
        public void ShowAllScene()//显示所有场景
        {
            RemoveAll();

            FrameLayout topContainer = new FrameLayout();
            topContainer.Y = Application.GetRealHeight(36);
            topContainer.Height = Application.GetRealHeight(90);
            AddChidren(topContainer);

            Button btnTitle = new Button();
            btnTitle.TextAlignment = TextAlignment.Center;
            btnTitle.Text = Language.StringByID(MyInternationalizationString.Scenes);
            btnTitle.TextSize = 19;
            btnTitle.TextColor = SkinStyle.Current.TextColor1;
            topContainer.AddChidren(btnTitle);

            Button btnBackLogo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
            };
            topContainer.AddChidren(btnBackLogo);

            Button btnBack = new Button();
            btnBack.Height = Application.GetRealHeight(90);
            btnBack.Width = Application.GetRealWidth(85);
            btnBack.UnSelectedImagePath = "Item/Back.png";
            btnBack.SelectedImagePath = "Item/BackSelected.png";
            topContainer.AddChidren(btnBack);
            // Goes back one page in the parent PageLayout instead of removing this view. The cast
            // assumes the parent is a PageLayout.
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                var pageView = this.Parent as PageLayout;
                pageView.PageIndex = pageView.PageIndex - 1;
                curView = null;
            };

            FrameLayout modelContainer = new FrameLayout();
            modelContainer.Height = Application.GetRealHeight(110);
            modelContainer.BackgroundColor = SkinStyle.Current.TitileView;
            modelContainer.Y = topContainer.Bottom;
            AddChidren(modelContainer);

            // The two tabs are mutually exclusive. Their initial selection comes from the saved
            // SceneOfGloba flag.
            Button btnRoomArea = new Button
            {
                Width = Application.GetRealWidth(320),
                TextSize = 16,
                SelectedTextColor = SkinStyle.Current.SelectedColor,
                TextColor = SkinStyle.Current.TextColor1,
                TextID = MyInternationalizationString.RoomArea,
                IsSelected = !UserConfig.Instance.SceneOfGloba,
            };
            modelContainer.AddChidren(btnRoomArea);

            Button btnGloba = new Button
            {
                Width = Application.GetRealWidth(320),
                X = btnRoomArea.Right,
                TextSize = 16,
                SelectedTextColor = SkinStyle.Current.SelectedColor,
                TextColor = SkinStyle.Current.TextColor1,
                TextID = MyInternationalizationString.GlobaScene,
                IsSelected = UserConfig.Instance.SceneOfGloba,
            };
            modelContainer.AddChidren(btnGloba);

            Button lineButton = new Button()
            {
                Width = 1,
                Height = Application.GetRealHeight(110) - 1,
                BackgroundColor = SkinStyle.Current.White20Transparent,
                X = btnRoomArea.Right,
                Y = 1,
            };
            modelContainer.AddChidren(lineButton);

            // Each tab saves the chosen mode and redraws only the scroll view's contents, not the
            // header.
            btnRoomArea.MouseUpEventHandler += (sender, e) =>
              {
                  btnRoomArea.IsSelected = true;
                  btnGloba.IsSelected = false;

                  UserConfig.Instance.SceneOfGloba = false;
                  UserConfig.Instance.SaveUserConfig();
                  InitView(UserConfig.Instance.SceneOfGloba);
              };

            btnGloba.MouseUpEventHandler += (sender, e) =>
            {
                btnGloba.IsSelected = true;
                btnRoomArea.IsSelected = false;

                UserConfig.Instance.SceneOfGloba = true;
                UserConfig.Instance.SaveUserConfig();
                InitView(UserConfig.Instance.SceneOfGloba);
            };

            // The body fills the remaining design height below the tab bar.
            FrameLayout bodyContainer = new FrameLayout()
            {
                BackgroundColor = SkinStyle.Current.ViewColor,
                Height = Application.GetRealHeight(Application.DesignHeight) - modelContainer.Bottom,
                Width = LayoutParams.MatchParent,
                Y = modelContainer.Bottom,
            };
            AddChidren(bodyContainer);

            bodyScrolView = new VerticalScrolViewLayout();
            bodyContainer.AddChidren(bodyScrolView);


            // The list is drawn in the mode that was last saved.
            InitView(UserConfig.Instance.SceneOfGloba);
        }

        /// <summary>
        /// Refills bodyScrolView in global or room mode. It is called again after adds and deletes,
        /// with isGolba captured from the original call.
        /// </summary>
        void InitView(bool isGolba)
        {
            var bodyScrolView = this.bodyScrolView;
            bodyScrolView.RemoveAll();
            if (isGolba)
            {
              
                // The index file is a JSON array of scene file paths.
                var userCustomSceneString = FileUtils.ReadFile(Scene.GlobalSceneFilePath);
                var userCustomScene = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(userCustomSceneString));
                // A null result, for example from a literal "null", is replaced by an empty list
                // and written back, so the index file holds an array afterwards.
                if (userCustomScene == null)
                {
                    userCustomScene = new List<string>();
                    FileUtils.WriteFileByBytes(Scene.GlobalSceneFilePath, Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(userCustomScene)));
                }
                // The empty string is a placeholder for the trailing add tile. It is appended only
                // to this in-memory list and must be removed before the list is saved again.
                userCustomScene.Add("");

                FrameLayout rowContainer = null;
                for (int i = 0; i < userCustomScene.Count; i++)
                {
                    var sceneFilePath = userCustomScene[i];
                    var scene = Scene.GetSceneByFilePath(sceneFilePath);//用户场景添加按钮
                    // Paths that do not resolve, including the empty placeholder, get a blank
                    // Scene so the tile can still be built.
                    if (scene == null) scene = new Scene();
                    // Two tiles per row. For example, with scenes a and b the list is [a, b, ""].
                    // Indexes 0 and 1 share the first row, and index 2, the add tile, starts a
                    // second row.
                    if (i % 2 == 0)
                    {
                        rowContainer = new FrameLayout()
                        {
                            Height = Application.GetRealWidth(250),
                        };
                        bodyScrolView.AddChidren(rowContainer);
                    }

                    var sceneView = new FrameLayout()
                    {
                        Width = Application.GetRealWidth(320),
                        BackgroundImagePath = scene.BackgroundImagePath,
                    };
                    rowContainer.AddChidren(sceneView);

                    // Odd indexes go in the right column, one tile width across.
                    if (i % 2 == 1)
                    {
                        sceneView.X = Application.GetRealWidth(320);
                    }

                    // The last element is always the placeholder added above, so this branch
                    // always builds the add tile.
                    if (i == userCustomScene.Count - 1)//添加按钮
                    {
                        sceneView.BackgroundImagePath = "Item/SceneAdd.png";
                        sceneView.MouseUpEventHandler += (sender, e) =>
                        {
                            //全局场景
                            new ScenePhoneMethod().AddOrUpdataSceneBaseMassage(Scene.GlobalSceneFilePath, null, newGlobaFile =>
                            {
                                InitView(isGolba);
                            });
                        };


                    }
                    else
                    {
                        //建筑底部颜色
                        Button btnBackgroundImageView = new Button()
                        {
                            Height = Application.GetRealWidth(40),
                            Y = Application.GetRealWidth(210),
                            BackgroundColor = SkinStyle.Current.Black50Transparent,
                        };
                        sceneView.AddChidren(btnBackgroundImageView);

                        var btnBGC = new Button()
                        {
                            UnSelectedImagePath = "Item/Transparent.png",
                            SelectedImagePath = "Item/SceneSettingBackground.png",
                            TextAlignment = TextAlignment.BottomCenter,
                            Text = scene.Name,
                            TextColor = SkinStyle.Current.TextColor1,
                            TextSize = 15,
                            IsSelected = UserConfig.Instance.CurScene == sceneFilePath//判断当前场景
                        };
                        sceneView.AddChidren(btnBGC);

                        // Remembered so that the next tap can clear this highlight.
                        if (UserConfig.Instance.CurScene == sceneFilePath)
                        {
                            beforeClickButton = btnBGC;
                        }
                        //长按删除修改  
                        btnBGC.MouseLongEventHandler += (sender, e) =>
                        {
                            // Each long press creates a new overlay on this tile and replaces the
                            // field. Tapping the overlay's background removes it.
                            LongPressFrameLayout = new FrameLayout()
                            {
                                BackgroundColor = SkinStyle.Current.SceneTransparentBackColor,
                            };
                            sceneView.AddChidren(LongPressFrameLayout);
                            LongPressFrameLayout.MouseUpEventHandler += (sender1, e1) =>
                            {
                                this.LongPressFrameLayout.RemoveFromParent();
                            };
                            //修改按钮
                            var btnEdit = new Button()
                            {
                                Width = Application.GetRealWidth(70),
                                Height = Application.GetMinRealAverage(76),
                                UnSelectedImagePath = "Item/UserSceneEditIcon.png",
                                X = Application.GetRealWidth(220),
                                Y = Application.GetRealHeight(13),
                            };
                            LongPressFrameLayout.AddChidren(btnEdit);
                            btnEdit.MouseUpEventHandler += (sender1, e1) =>
                            {
                                // Scenes with busScene set are edited through the base settings
                                // dialog. Other scenes open the device page for the scene. Either
                                // way, the callback updates the captured path and scene, then
                                // marks the page modified and calls Refresh to rebuild it.
                                if (scene.busScene)
                                {
                                    //全局场景
                                    new ScenePhoneMethod().AddOrUpdataSceneBaseMassage(Scene.GlobalSceneFilePath, sceneFilePath, newGlobaFile =>
                                    {
                                        sceneFilePath = newGlobaFile;
                                        scene = Scene.GetSceneByFilePath(sceneFilePath);
                                        sceneView.BackgroundImagePath = scene.BackgroundImagePath;
                                        hasModify = true;
                                        Refresh();
                                    });
                                    this.LongPressFrameLayout.RemoveFromParent();
                                }
                                else
                                {
                                    // The new page is pushed onto the shared device pager. It is
                                    // then shown by moving to the last page index, which is that
                                    // page.
                                    UserAddSceneDevice userAddSceneDevice = new UserAddSceneDevice(Scene.GlobalSceneFilePath, sceneFilePath);
                                    UserMiddle.DevicePageView.AddChidren(userAddSceneDevice);
                                    userAddSceneDevice.ShowScene((newSceneFilePath) =>
                                    {
                                        sceneFilePath = newSceneFilePath;
                                        scene = Scene.GetSceneByFilePath(sceneFilePath);
                                        sceneView.BackgroundImagePath = scene.BackgroundImagePath;
                                        hasModify = true;
                                        Refresh();
                                    });
                                    UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                                    this.LongPressFrameLayout.RemoveFromParent();
                                }
                            };
                            //删除按钮
                            var btnDel = new Button()
                            {
                                Width = Application.GetRealWidth(70),
                                Height = Application.GetRealHeight(76),
                                UnSelectedImagePath = "Item/UserSceneDelIcon.png",
                                X = Application.GetRealWidth(40),
                                Y = Application.GetRealHeight(20),
                            };
                            LongPressFrameLayout.AddChidren(btnDel);
                            // Deletes the scene file and rewrites the index file. The path and the
                            // empty placeholder are removed first, so the placeholder is not
                            // saved. Remove drops only the first match of each. The grid is then
                            // rebuilt from the file.
                            btnDel.MouseUpEventHandler += (senderDel, eDel) =>
                            {
                                FileUtils.DeleteFile(sceneFilePath);
                                userCustomScene.Remove(sceneFilePath);
                                userCustomScene.Remove("");
                                FileUtils.WriteFileByBytes(Scene.GlobalSceneFilePath, Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(userCustomScene)));
                                InitView(isGolba);
                            };
                        };
                      //设置当前场景
                        btnBGC.MouseUpEventHandler += (sender, e) =>
                        {
                            // Moves the highlight from the previous tile to this one before
                            // running the scene.
                            if (beforeClickButton != null)
                            {
                                beforeClickButton.IsSelected = false;
                            }

                            beforeClickButton = btnBGC;
                            btnBGC.IsSelected = true;

                            // The scene is run first, and then its path is saved as the current
                            // scene so it stays highlighted on the next build.
                            new ScenePhoneMethod().ControlScene(sceneFilePath);
                            UserConfig.Instance.CurScene = sceneFilePath;
                            UserConfig.Instance.SaveUserConfig();
                        };
                    }
                }
            }
            else
            {

                VerticalScrolViewLayout roomListView;
                // The room list takes the body height minus the 90-unit toggle bar placed below
                // it.
                bodyScrolView.AddChidren(roomListView = new VerticalScrolViewLayout() { Height = bodyScrolView.Height - Application.GetRealHeight(90), });

                FrameLayout hideNullRoomContainer = new FrameLayout()
                {
                    Height = Application.GetRealHeight(90),
                };
                bodyScrolView.AddChidren(hideNullRoomContainer);

                // The button's text shows the action it will take next. When empty rooms are
                // hidden, it offers to show all rooms.
                Button btnHideNullRoom = new Button()
                {
                    Width = LayoutParams.MatchParent,
                    Height = LayoutParams.MatchParent,
                    TextID = UserConfig.Instance.HideInvalidRoomScene ? MyInternationalizationString.ShowAllRoomList : MyInternationalizationString.HideNullRoomScene,
                    TextAlignment = TextAlignment.Center,
                    IsSelected = UserConfig.Instance.HideInvalidRoomScene,
                    TextColor = SkinStyle.Current.TextColor1,
                    SelectedTextColor = SkinStyle.Current.TextColor1,
                    BackgroundColor = SkinStyle.Current.MainColor,
                    SelectedBackgroundColor = SkinStyle.Current.MainColor,
                };
                hideNullRoomContainer.AddChidren(btnHideNullRoom);

                // Flips the saved hide flag, rebuilds only the room list, and then updates the
                // label to match the new state.
                btnHideNullRoom.MouseUpEventHandler += (sender, e) =>
                {
                    btnHideNullRoom.IsSelected = !btnHideNullRoom.IsSelected;

                    UserConfig.Instance.HideInvalidRoomScene = btnHideNullRoom.IsSelected;
                    UserConfig.Instance.SaveUserConfig();
                    InitRoomScene(btnHideNullRoom.IsSelected, roomListView);
                    btnHideNullRoom.TextID = UserConfig.Instance.HideInvalidRoomScene ? MyInternationalizationString.ShowAllRoomList : MyInternationalizationString.HideNullRoomScene;
                };


                InitRoomScene(btnHideNullRoom.IsSelected, roomListView);
            }
        }

        /// <summary>
        /// Fills roomListView with one row per named room. With hideNull set, rooms that have no
        /// scenes are also skipped.
        /// </summary>
        void InitRoomScene(bool hideNull, VerticalScrolViewLayout roomListView)
        {
            roomListView.RemoveAll();
            foreach (var room in Room.Lists)
            {
                if (string.IsNullOrEmpty(room.Name)) continue;//屏蔽空白
                if (hideNull && room.SceneFilePathList.Count == 0) continue;//屏蔽空场景


                FrameLayout roomContainer = new FrameLayout()
                {
                    Height = Application.GetRealHeight(110),
                    BackgroundColor = SkinStyle.Current.ViewColor,
                    Tag = room.Name
                };
                roomListView.AddChidren(roomContainer);
                //点
                var pointBitmap = new Button()
                {
                    Width = Application.GetRealWidth(10),
                    Height = Application.GetRealHeight(10),
                    X = Application.GetRealWidth(30),
                    Gravity = Gravity.CenterVertical,
                    UnSelectedImagePath = "Item/Point.png",
                    SelectedImagePath = "Item/Point.png",
                };
                roomContainer.AddChidren(pointBitmap);

                Button pointBitmapName = new Button()
                {
                    Text = room.Name,
                    X = pointBitmap.Right + Application.GetRealWidth(20),
                    TextAlignment = TextAlignment.CenterLeft,
                    TextColor = SkinStyle.Current.TextColor1,
                };
                roomContainer.AddChidren(pointBitmapName);
                //数字

                EditText lightingCount = new EditText
                {
                    Width = Application.GetRealWidth(50),
                    Height = Application.GetRealHeight(35),
                    X = Application.GetRealWidth(570),
                    Gravity = Gravity.CenterVertical,
                    UnSelectedImagePath = "Item/LightingCount.png",
                    SelectedImagePath = "Item/LightingCount.png",
                    Enable = false,
                    Text = room.SceneFilePathList.Count.ToString(),
                    TextAlignment = TextAlignment.Center,
                    Tag = room.Name
                };
                // The count is the room's number of scene paths at build time. It is read-only and
                // is not updated until the list is rebuilt.
                roomContainer.AddChidren(lightingCount);


                // Only the room name opens the room's scenes; the rest of the row does not
                // respond.
                pointBitmapName.MouseUpEventHandler += (sender, e) =>
                {
                    UserScenePage userScenePage = new UserScenePage();
                    UserMiddle.DevicePageView.AddChidren(userScenePage);
                    userScenePage.ShowUserScene(room);
                    // The page index is fixed at 2, unlike the edit path, which uses the last
                    // child index.
                    UserMiddle.DevicePageView.PageIndex = 2;
                };

                Button line = new Button()
                {
                    Y = roomContainer.Height - Application.GetRealHeight(3),
                    Height = Application.GetRealHeight(3),
                    BackgroundColor = SkinStyle.Current.TitileView,
                };
                roomContainer.AddChidren(line);

            }
        }
    }
}
