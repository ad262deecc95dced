/*
 * Shows a full-screen picker of scenes for one room and hands the chosen scene file paths back
 * through a callback. The constructor copies the room's SceneFilePathList into showList. ShowPage
 * then builds the header, a type drop-down row, the scrolling list and a confirm button, and calls
 * InitDeviceList. InitDeviceList gathers scene paths on a background task, from the global scene
 * file and from every named room, and posts one row per readable scene to the main thread. Each
 * row's choose button keeps showList (ids) and roomSceneFilePathList (paths) in step, and confirm
 * passes the path lists to saveAction before closing the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    public class AlexaSettingScenePage : Dialog
    {
        /// <summary>
        /// Room whose scenes are being linked; its RoomFilePath decides whether InitDeviceList asks
        /// ScenePhoneMethod to update the room's scene data.
        /// </summary>
        Room room;
        /// <summary>
        /// Scrolling list that each InitDeviceList call empties and refills; it starts right below
        /// the type row, at the same Y as typeLayout.
        /// </summary>
        VerticalScrolViewLayout deviceScrolView;
        /// <summary>
        /// Drop-down holding the type names, filled once by InitEquipmentTypeView.
        /// </summary>
        VerticalScrolViewLayout typeLayout;
        /// <summary>
        /// Root of all page content, created in the constructor so that ShowPage has something to
        /// add to.
        /// </summary>
        FrameLayout bodyView;
        /// <summary>
        /// Holds scene ids: the caller seeds room.SceneFilePathList with the ids of the linked
        /// scenes, and a row shows as pre-selected when its SceneObj.Id equals an entry here.
        /// </summary>
        List<string> showList = new List<string>();
        /// <summary>
        /// Holds "Scene" or "All", and only InitEquipmentTypeView changes it; row taps change
        /// roomSceneFilePathList only while it is "Scene".
        /// </summary>
        String selectedDeviceType = "Scene";
        /// <summary>
        /// Scene file paths handed to saveAction on confirm; it gains each pre-selected row's path
        /// as the row is drawn and then follows each toggle while the type is "Scene".
        /// </summary>
        List<string> roomSceneFilePathList = new List<string>();
        List<string> roomDeviceFilePathList = new List<string>();
        /// <summary>
        /// Drop-down state: 99 before the drop-down is built, 0 collapsed, 1 expanded. The first
        /// tap only builds it (still at height 0) and moves to 0; after that each tap flips between
        /// 0 and 1.
        /// </summary>
        int show = 99;

        /// <summary>
        /// AddRange puts the ids into a separate list, so later toggles add to and remove from
        /// showList without changing room.SceneFilePathList.
        /// </summary>
        public AlexaSettingScenePage(Room r)
        {
            this.room = r;
            this.showList.Clear();
            this.showList.AddRange(room.SceneFilePathList);
            bodyView = new FrameLayout()
            {
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            AddChidren(bodyView);
        }
        /// <summary>
        /// Needs the bodyView made by the constructor; each element takes its Y from the Bottom of
        /// the one above it, so the order of creation sets the layout. saveAction receives
        /// roomSceneFilePathList first and roomDeviceFilePathList second.
        /// </summary>
        public void ShowPage(Action action, Action<List<string>, List<string>> saveAction)
        {
            RowLayout titleLayout = new RowLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(640),
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            bodyView.AddChidren(titleLayout);

            Button btnBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            titleLayout.AddChidren(btnBack);
            btnBack.MouseUpEventHandler += delegate
            {
                Close();
            };

            Button btnTitle = new Button()
            {
                Width = Application.GetRealWidth(400),
                Height = Application.GetMinReal(90),
                TextID = R.MyInternationalizationString.addscene,
                SelectedTextColor = SkinStyle.Current.TextColor1,
                TextColor = SkinStyle.Current.TextColor1,
                Gravity = Gravity.CENTER_HORIZONTAL,
                TextAlignment = TextAlignment.CENTER,
                TextSize = 19,
            };
            titleLayout.AddChidren(btnTitle);

            RowLayout chooseTypeView = new RowLayout()
            {
                Y = titleLayout.Bottom,
                Height = Application.GetRealHeight(110),
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            bodyView.AddChidren(chooseTypeView);


            Button btnEquipmentIcon = new Button()
            {
                Width = Application.GetRealHeight(65),
                Height = Application.GetRealHeight(65),
                UnSelectedImagePath = "Scene/Scene.png",
                X = Application.GetRealWidth(30),
                Gravity = Gravity.LEFT,
            };
            chooseTypeView.AddChidren(btnEquipmentIcon);

            Button btnDown = new Button()
            {
                X = Application.GetRealWidth(540),
                Height = Application.GetRealHeight(46),
                Width = Application.GetRealWidth(47),
                UnSelectedImagePath = "Item/Down.png",
                SelectedImagePath = "Item/DownSelected.png",
                Gravity = Gravity.LEFT,
            };
            chooseTypeView.AddChidren(btnDown);

            Button btnEquipmentType = new Button()
            {
                Width = Application.GetRealHeight(460),
                X = btnEquipmentIcon.Right + Application.GetRealWidth(20),
                TextAlignment = TextAlignment.TEXT_START,
                Text = Language.StringByID(R.MyInternationalizationString.scene),
                TextColor = SkinStyle.Current.TextColor1,
                SelectedTextColor = SkinStyle.Current.DialogTextColor,
            };

            chooseTypeView.AddChidren(btnEquipmentType);


            // Built here with zero height and kept out of bodyView until the first tap on the type
            // row.
            typeLayout = new VerticalScrolViewLayout()
            {
                Y = chooseTypeView.Bottom,
                Height = Application.GetRealHeight(0),
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            // The same handler goes on the label, the arrow and the row itself, so a tap anywhere
            // on the row steps the show state.
            EventHandler<MouseEventArgs> handler = delegate
            {
                if (show == 99)
                {
                    InitEquipmentTypeView(btnEquipmentType,btnEquipmentIcon,chooseTypeView);
                    show = 0;
                }
                else if (show == 0)
                {
                    // Opening gives typeLayout 920 design units from the same Y as
                    // deviceScrolView, so it spreads over the list; the row colour marks the open
                    // state.
                    typeLayout.Height = Application.GetRealHeight(920);
                    chooseTypeView.BackgroundColor = SkinStyle.Current.MainColor;
                    show = 1;
                }
                else if (show == 1)
                {
                    typeLayout.Height = 0;
                    chooseTypeView.BackgroundColor = SkinStyle.Current.ViewColor;
                    show = 0;
                }
            };
            btnEquipmentType.MouseUpEventHandler += handler;
            btnDown.MouseUpEventHandler += handler;
            chooseTypeView.MouseUpEventHandler += handler;


            deviceScrolView = new VerticalScrolViewLayout()
            {
                Y =chooseTypeView.Bottom,
                Height = Application.GetRealHeight(811),
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            bodyView.AddChidren(deviceScrolView);
            // Rows arrive later from a background task, so the page can show before the list is
            // complete.
            InitDeviceList();

            Button btnConfrim = new Button()
            {
                Height = Application.GetRealHeight(90),
                Y = deviceScrolView.Bottom,
                BackgroundColor = SkinStyle.Current.MainColor,
                TextID = R.MyInternationalizationString.Confrim,
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CENTER,
                TextSize = 16,
            };
            bodyView.AddChidren(btnConfrim);
            // Passes this page's own list objects rather than copies, then closes the dialog.
            btnConfrim.MouseUpEventHandler += delegate
            {
                saveAction(roomSceneFilePathList, roomDeviceFilePathList);
                Close();
            };

        }


        /// <summary>
        /// Empties the list on the calling thread, does all file reading on a worker, and creates
        /// every view inside Application.RunOnMainThread. Each qualifying scene gets its own posted
        /// delegate, so rows appear one at a time in sceneObjList order.
        /// </summary>
        void InitDeviceList()
        {
            deviceScrolView.RemoveAll();
            Task.Run(() =>
            {
                var files = FileUtils.ReadFiles(true).FindAll(obj =>
                {
                    var strs = obj.Split('_', StringSplitOptions.None);
                    return obj.StartsWith("Equipment_") && strs.Length == 5;
                });

                // The global scene file holds a JSON array of scene file paths; JSON null or empty
                // text gives null, which is replaced by an empty list.
                List<string> sceneList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(FileUtils.ReadFile(Scene.GlobalSceneFilePath)));
                if (sceneList == null)
                {
                    sceneList = new List<string>();
                }
                // Collects the scene paths linked to every named room, this room included, so
                // scenes already linked anywhere also get rows.
                List<String> usedScenesList = new List<string>();
                foreach (var mRoom in Room.Lists)
                {
                    if (!string.IsNullOrEmpty(mRoom.Name))
                    {
                        if (mRoom != null)
                        {
                            usedScenesList.AddRange(mRoom.SceneFilePathList);
                        }
                    }
                }
                List<SceneObj> sceneObjList = new List<SceneObj>();
                // The room's scene data is updated only for a real room (a non-empty path that is
                // not the favourite room), and that call is posted to the main thread without
                // waiting for it.
                if (selectedDeviceType == "Scene")
                {
                    if (!string.IsNullOrEmpty(room.RoomFilePath) && room.RoomFilePath != Room.FavoriteRoom)
                    {
                        Application.RunOnMainThread(delegate
                        {
                            var scene = new ScenePhoneMethod();
                            scene.AddOrUpdataSceneBaseMassage(room.RoomFilePath);
                        });
                    }
                }
                // Global paths are added first and room paths second, with no check for repeats,
                // so a path found in both sources gives two entries; a path whose scene cannot be
                // loaded is dropped.
                foreach (var path in sceneList)
                {
                    Scene scene = Scene.GetSceneByFilePath(path);
                    if (scene != null)
                    {
                        sceneObjList.Add(new SceneObj()
                        {
                            Id = scene.SceneID,
                            FilePath = path,
                        });

                    }
                }
                foreach (String filePath in usedScenesList)
                {
                    Scene scene = Scene.GetSceneByFilePath(filePath);
                    if (scene != null)
                    {
                        sceneObjList.Add(new SceneObj()
                        {
                            Id = scene.SceneID,
                            FilePath = filePath,
                        });

                    }
                }
                foreach (var mSceneObj in sceneObjList)
                {
                    Common device;
                    try
                    {
                        var strs = mSceneObj.FilePath.Split('_', StringSplitOptions.None);
                        var bytes = FileUtils.ReadFile(mSceneObj.FilePath);
                        // Empty and one-byte files are skipped before parsing; any other read or
                        // parse failure lands in the catch below and also skips that scene.
                        if (bytes.Length == 0)
                        {
                            Utlis.WriteLine("length loss");
                            continue;
                        }
                        if (bytes.Length == 1)
                        {
                            Utlis.WriteLine("length loss 1");
                            continue;
                        }
                        // The scene file is read as a Common only to get the Name and Type used
                        // for the row.
                        device = Newtonsoft.Json.JsonConvert.DeserializeObject<Common>(Encoding.UTF8.GetString(bytes));
                        // Scenes whose Type is one of these device types get no row.
                        if (device.Type == DeviceType.OnePortBus ||
                            device.Type == DeviceType.OnePortWirelessFR ||
                            device.Type == DeviceType.OnePortMqttFR ||
                            device.Type == DeviceType.RCU ||
                            device.Type == DeviceType.A31MusicModel ||
                            device.Type == DeviceType.MusicA31)
                        {
                            continue;
                        }
                        else
                        {
                            // device is declared inside the loop body and mSceneObj is the loop
                            // variable, so each posted delegate keeps its own pair.
                            Application.RunOnMainThread(delegate
                            {
                                RowLayout layout = new RowLayout()
                                {
                                    Height = Application.GetRealHeight(120),
                                };
                                deviceScrolView.AddChidren(layout);

                                Button btnDICon = new Button()
                                {
                                    Width = Application.GetMinRealAverage(10),
                                    Height = Application.GetMinRealAverage(10),
                                    Radius = (uint)Application.GetMinRealAverage(5),
                                    X = Application.GetRealWidth(50),
                                    Gravity = Gravity.LEFT,
                                    BackgroundColor = SkinStyle.Current.TextColor1,
                                    SelectedBackgroundColor = SkinStyle.Current.SelectedColor
                                };
                                layout.AddChidren(btnDICon);

                                Button btnDI = new Button()
                                {
                                    X = btnDICon.Right + Application.GetRealWidth(30),
                                    Width = Application.GetRealWidth(310),
                                    TextAlignment = TextAlignment.TEXT_START,
                                    SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                                    SelectedTextColor = SkinStyle.Current.DialogTextColor,
                                    TextColor = SkinStyle.Current.TextColor1,
                                    Text = device.Name,
                                    Tag = mSceneObj.FilePath,
                                };
                                layout.AddChidren(btnDI);

                                // Selection state comes from showList, matched by scene id, while
                                // Tag and the "DeviceFilePath" tag carry the file path.
                                Button btnChoose = new Button()
                                {
                                    X = Application.GetRealWidth(552),
                                    Width = Application.GetRealWidth(75),
                                    Height = Application.GetRealHeight(72),
                                    Gravity = Gravity.LEFT,
                                    UnSelectedImagePath = "SyterioAdd/Choose.png",
                                    SelectedImagePath = "SyterioAdd/ChooseOn.png",
                                    IsSelected = showList.Contains(mSceneObj.Id),
                                    Tag = mSceneObj.FilePath,
                                };
                                btnChoose.AddTag("DeviceFilePath", mSceneObj.FilePath);
                                layout.AddChidren(btnChoose);
                                // Scenes already linked are locked on and count toward the saved
                                // list even if the user never taps them.
                                if (showList.Contains(mSceneObj.Id))
                                {
                                    btnChoose.Enable = false;
                                    // Pre-selected paths are added only once, even when
                                    // InitDeviceList runs again, such as after a type change.
                                    if (!roomSceneFilePathList.Contains(mSceneObj.FilePath))
                                        roomSceneFilePathList.Add(mSceneObj.FilePath);
                                }
                                // Toggling keeps both lists in step. For example, selecting a
                                // scene with id "5" and path P adds P and "5", and tapping again
                                // removes both; with type "All" only showList changes.
                                btnChoose.MouseUpEventHandler += delegate
                                {
                                    btnChoose.IsSelected = !btnChoose.IsSelected;
                                    if (btnChoose.IsSelected)
                                    {
                                        if (selectedDeviceType == "Scene")
                                        {
                                            // There is no repeat check because this row's id was
                                            // not in showList when the row was drawn, and
                                            // pre-selected rows are disabled.
                                            roomSceneFilePathList.Add(mSceneObj.FilePath);
                                        }
                                        showList.Add(mSceneObj.Id);
                                    }
                                    else
                                    {
                                        if (selectedDeviceType == "Scene")
                                        {
                                            roomSceneFilePathList.Remove(mSceneObj.FilePath);
                                        }
                                        showList.Remove(mSceneObj.Id);
                                    }
                                };
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error message goes to the log and the loop moves on to the next
                        // scene, so one bad file does not stop the rest.
                        Utlis.WriteLine(ex.Message);
                        continue;
                    }
                }
            });
        }

        /// <summary>
        /// Builds the type drop-down once. Only the Scenes entry exists, so the "All" branch can
        /// only run if more names are added to typeNames.
        /// </summary>
        void InitEquipmentTypeView(Button btnEquipmentType, Button btnEquipmentIcon, RowLayout chooseTypeView)
        {
            // typeLayout joins the tree here, after deviceScrolView, and only once, because show
            // leaves 99 right after this call.
            bodyView.AddChidren(typeLayout);
            List<String> typeNames = new List<string>();
            typeNames.Add(Language.StringByID(R.MyInternationalizationString.Scenes));
            foreach (String typeName in typeNames)
            {
                RowLayout typeItemLayout = new RowLayout()
                {
                    Height = Application.GetRealHeight(110),
                };
                typeLayout.AddChidren(typeItemLayout);
                Button btnEquipmentTypecon = new Button()
                {
                    Width = Application.GetMinRealAverage(10),
                    Height = Application.GetMinRealAverage(10),
                    Radius = (uint)Application.GetMinRealAverage(5),
                    X = Application.GetRealWidth(70),
                    Gravity = Gravity.LEFT,
                    BackgroundColor = SkinStyle.Current.TextColor1,
                    SelectedBackgroundColor = SkinStyle.Current.SelectedColor
                };
                typeItemLayout.AddChidren(btnEquipmentTypecon);
                Button btnEquipmentTypeItem = new Button()
                {
                    Width = Application.GetRealHeight(400),
                    X = btnEquipmentTypecon.Right + Application.GetRealWidth(30),
                    Text = typeName,
                    TextAlignment = TextAlignment.TEXT_START,
                    TextColor = SkinStyle.Current.TextColor1,
                };

                typeItemLayout.AddChidren(btnEquipmentTypeItem);
                // Choosing a type collapses the drop-down and updates the label and icon. It sets
                // selectedDeviceType by comparing the localized name, then reloads the list.
                EventHandler<MouseEventArgs> typeAction = delegate (object sender1, MouseEventArgs e1)
                {
                    typeLayout.Height = 0;
                    btnEquipmentType.Text = typeName;
                    if (typeName == Language.StringByID(R.MyInternationalizationString.Scenes))
                    {
                        btnEquipmentIcon.UnSelectedImagePath = "Scene/Scene.png";
                        selectedDeviceType = "Scene";
                    }
                    else
                    {

                        btnEquipmentIcon.UnSelectedImagePath = "Item/LogicModule.png";
                        selectedDeviceType = "All";

                    }
                    chooseTypeView.BackgroundColor = SkinStyle.Current.ViewColor;
                    // showList is kept across the reload, so rows chosen earlier come back
                    // pre-selected and locked.
                    InitDeviceList();
                };
                typeItemLayout.MouseUpEventHandler += typeAction;
                btnEquipmentTypeItem.MouseUpEventHandler += typeAction;
            }
        }

    }

    /// <summary>
    /// Pairs a scene id, which is matched against showList, with the file path used to read the
    /// scene and fill the saved list.
    /// </summary>
    public class SceneObj
    {
        public string Id;
        public String FilePath;
    }
}
