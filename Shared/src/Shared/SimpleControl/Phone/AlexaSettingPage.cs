/*
 * Builds a dialog where the user picks which devices and scenes of a room go into two lists, which
 * are handed back when the user confirms. The constructor seeds both selection lists and showList
 * from the room. ShowPage draws the header, a collapsible type filter and the device list, and
 * must run before any list is loaded, since it creates deviceScrolView and typeLayout.
 * InitDeviceList reads device files on a background task, filters and de-duplicates them, then
 * posts one row per file to the main thread, dropping rows from an outdated load by comparing
 * listVersion. Choosing a type in the menu built by InitEquipmentTypeView sets selectedDeviceType
 * and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;


using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl.R;

using Color = Android.Graphics.Color;

namespace Shared.SimpleControl.Phone
{
	/// <summary>
	/// 设置Alexa界面
	/// </summary>
    public class AlexaSettingPage: Dialog
    {
        /// <summary>
        /// The room's lists are copied into this page's own lists, so ticking and unticking here
        /// does not change the room's lists. showList starts as the union of both, devices first,
        /// and decides which check buttons open selected.
        /// </summary>
        public AlexaSettingPage(Room r)
        {
            room = r;

            this.showList.Clear();
            this.roomSceneFilePathList.AddRange(this.room.SceneFilePathList);
            this.roomDeviceFilePathList.AddRange(this.room.DeviceFilePathList);
            
            // showList holds the same paths as the two save lists at this point; the check
            // handlers later keep it in step with them.
            this.showList.AddRange(this.roomDeviceFilePathList);
            this.showList.AddRange(this.roomSceneFilePathList);
            
            // bodyView is the dialog's only direct child; ShowPage adds every other view to it.
            this.bodyView = new FrameLayout() { BackgroundColor = SkinStyle.Current.MainColor };
            AddChidren(this.bodyView);
        }

        /// <summary>
        /// Source of the initial selection and of RoomFilePath, which InitDeviceList checks in
        /// scene mode.
        /// </summary>
        private Room room;

        /// <summary>
        /// Created in ShowPage and cleared and refilled by every InitDeviceList call, so
        /// InitDeviceList can only run after ShowPage.
        /// </summary>
        VerticalScrolViewLayout deviceScrolView;
        /// <summary>
        /// The type menu. It is created in ShowPage with zero height and added to bodyView only by
        /// InitEquipmentTypeView.
        /// </summary>
        VerticalScrolViewLayout typeLayout;
        FrameLayout bodyView;
        
        // 将要显示的设备filepath
        List<string> showList = new List<string>();
        /// <summary>
        /// Filter key read by InitDeviceList. "All" and "Scene" disable per-file filtering, "EC"
        /// keeps socket LightSwitch files, and any other value is matched as a substring of the
        /// type part of the file name.
        /// </summary>
        string selectedDeviceType = "All";


        /// <summary>
        /// 将要保存的房间的Scene
        /// </summary>
        List<string> roomSceneFilePathList = new List<string>();
        
        /// <summary>
        /// 将要保存的房间的设备
        /// </summary>
        List<string> roomDeviceFilePathList = new List<string>();

        /// <summary>
        /// 是否显示全部的类型 0表示不显示 1表示显示 99表示没初始化
        /// </summary>
        int show = 99;

        /// <summary>
        /// 当前设备列表的加载序号
        /// </summary>
        int listVersion = 0;


        /// <summary>
        /// 显示
        /// </summary>
        /// <param name="action"></param>
        /// <param name="saveAction"></param>
        public void ShowPage(Action action, Action<List<string>, List<string>> saveAction)
        {
            RowLayout titleView = new RowLayout() { Y = Application.GetRealHeight(36), Height = Application.GetRealHeight(90), Width = Application.GetRealWidth(640), BackgroundColor = SkinStyle.Current.MainColor };
            this.bodyView.AddChidren(titleView);

            Button btnBack = new Button() { Height = Application.GetRealHeight(90), Width = Application.GetRealWidth(85), UnSelectedImagePath = "Item/Back.png", SelectedImagePath = "Item/BackSelected.png" };
            titleView.AddChidren(btnBack);

            // Back closes without calling saveAction, so changes made on this page are dropped.
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                Close();
            };

            Button btnSetting = new Button() { Width = Application.GetRealWidth(400), Height = Application.GetMinReal(90), TextID = MyInternationalizationString.AddNewDevice, SelectedTextColor = SkinStyle.Current.TextColor1, TextColor = SkinStyle.Current.TextColor1, Gravity = Gravity.CENTER, TextAlignment = TextAlignment.CENTER, TextSize = 19 };
            titleView.AddChidren(btnSetting);

            RowLayout chooseTypeView = new RowLayout() { Y = titleView.Bottom, Height = Application.GetRealHeight(110), BackgroundColor = SkinStyle.Current.ViewColor };
            bodyView.AddChidren(chooseTypeView);

            Button btnEquipmentIcon = new Button() { Width = Application.GetRealHeight(65), Height = Application.GetRealHeight(65), UnSelectedImagePath = "Item/LogicModule.png", X = Application.GetRealWidth(30), Gravity = Gravity.LEFT };
            chooseTypeView.AddChidren(btnEquipmentIcon);

            Button btnDown = new Button() { X = Application.GetRealWidth(540), Height = Application.GetRealHeight(46), Width = Application.GetRealWidth(47), UnSelectedImagePath = "Item/Down.png", SelectedImagePath = "Item/DownSelected.png", Gravity = Gravity.LEFT };
            chooseTypeView.AddChidren(btnDown);

            // Starts on the "All" label, which matches the initial selectedDeviceType.
            Button btnEquipmentType = new Button() { Width = Application.GetRealHeight(460), X = btnEquipmentIcon.Right + Application.GetRealWidth(20), TextAlignment = TextAlignment.VIEW_START, Text = Language.StringByID(MyInternationalizationString.All), TextColor = SkinStyle.Current.TextColor1, SelectedTextColor = SkinStyle.Current.DialogTextColor };
            chooseTypeView.AddChidren(btnEquipmentType);

            // Starts with zero height. InitEquipmentTypeView adds it to bodyView on the first tap,
            // and the handler below opens and closes it by changing its height.
            typeLayout = new VerticalScrolViewLayout() { Y = chooseTypeView.Bottom, Height = Application.GetRealHeight(0), BackgroundColor = SkinStyle.Current.ViewColor };

            // Shared by the label, the arrow and the whole filter row. The first tap (show == 99)
            // only builds the menu, which is still 0 high, and sets show to 0. Later taps switch
            // between 1 (menu 920 high, row in MainColor) and 0 (collapsed, row in ViewColor).
            EventHandler<MouseEventArgs> typeAction = (sender, e) =>
            {
                if (show == 99)
                {
                    InitEquipmentTypeView(btnEquipmentType, btnEquipmentIcon, chooseTypeView);
                    show = 0;
                }
                else if (show == 0)
                {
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
            btnEquipmentType.MouseUpEventHandler += typeAction;
            btnDown.MouseUpEventHandler += typeAction;
            chooseTypeView.MouseUpEventHandler += typeAction;

            // Placed directly under the filter row, at the same Y as typeLayout.
            deviceScrolView = new VerticalScrolViewLayout() { Y = chooseTypeView.Bottom, Height = Application.GetRealHeight(811), BackgroundColor = SkinStyle.Current.ViewColor };
            bodyView.AddChidren(deviceScrolView);

            // The first load runs with the initial "All" filter.
            InitDeviceList();

            Button btnConfrim = new Button()
            {
                Height = Application.GetRealHeight(90),
                Y = deviceScrolView.Bottom,
                BackgroundColor = SkinStyle.Current.MainColor,
                TextID = MyInternationalizationString.Confrim,
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CENTER,
                TextSize = 16
            };
            this.bodyView.AddChidren(btnConfrim);
            btnConfrim.MouseUpEventHandler += (sender, e) =>
            {
                // Passes the page's own list objects to the callback, then closes the dialog.
                saveAction.Invoke(roomSceneFilePathList, roomDeviceFilePathList);
                Close();
            };
        }
        
        /// <summary>
        /// 初始化设备列表
        /// </summary>
        private void InitDeviceList()
        {
            // Old rows are removed and the version is raised before the task starts. Rows still
            // being posted by an earlier load then see a different listVersion and skip
            // themselves.
            this.deviceScrolView.RemoveAll();
            int version = ++this.listVersion;

            // File reads and JSON parsing run off the UI thread. Every view change is posted back
            // through Application.RunOnMainThread.
            Task.Run(() =>
            {
                // 获得所有的设备文件名
                List<string> allLoadFilePath = FileUtils.ReadFiles(true)
								.FindAll(obj => obj.StartsWith("Equipment_") && obj.Split('_').Length == 5)
								.FindAll(obj =>
								{
									// Only names with exactly five '_' parts are kept, and part 1
									// is the type. For example, Equipment_LightDimming_1_2_3 gives
									// LightDimming, which matches the list below exactly, so a
									// type not named here never reaches the device list.
									string deviceType = obj.Split('_')[1];

									if (deviceType == DeviceType.LightCCT.ToString() ||
										  deviceType == DeviceType.LightRGB.ToString() ||
										  deviceType == DeviceType.LightRGBW.ToString() ||
										  deviceType == DeviceType.LightLogic.ToString() ||
										  deviceType == DeviceType.LightSwitch.ToString() ||
										  deviceType == DeviceType.LightDimming.ToString() ||
										  deviceType == DeviceType.LightMixSwitch.ToString() ||
										  deviceType == DeviceType.LightRGBandCCT.ToString() ||
										  deviceType == DeviceType.LightMixDimming.ToString() ||
										  deviceType == DeviceType.LightEnergySwitch.ToString() ||
										  deviceType == DeviceType.LightSwitchSocket.ToString() ||
										  deviceType == DeviceType.DMX48.ToString() ||
										  deviceType == DeviceType.CurtainModel.ToString() ||
										  deviceType == DeviceType.CurtainRoller.ToString() ||
										  deviceType == DeviceType.CurtainTrietex.ToString() ||
										  deviceType == DeviceType.ACPanel.ToString() ||
										  deviceType == DeviceType.ACDevice.ToString() ||
										  deviceType == DeviceType.ACInfrared.ToString() ||
										  deviceType == DeviceType.ACCoolmaster.ToString() ||
										  deviceType == DeviceType.CustomAC.ToString() ||
										  deviceType == DeviceType.HVAC.ToString() ||
										  deviceType == DeviceType.FanModule.ToString() ||
										  deviceType == DeviceType.UniversalDevice.ToString()
										  )
									{
										return true;
									}

									return false;
								});

                // The global scene file holds a JSON array of scene paths; a null result from the
                // deserializer becomes an empty list.
                string globalSceneFileString = System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(Scene.GlobalSceneFilePath));
                List<string> globalSceneFileList = JsonConvert.DeserializeObject<List<string>>(globalSceneFileString);
                if (globalSceneFileList == null)
                {
                    globalSceneFileList = new List<string>();
                }

                // 获得房间的scene
                List<string> roomFileList = new List<string>();
                // Collects scenes from every room that has a name, not only from the room being
                // edited.
                foreach (Room r in Room.Lists)
                {
                    if (r != null && !string.IsNullOrEmpty(r.Name))
                    {
                        roomFileList.AddRange(r.SceneFilePathList);
                    }
                }

                List<string> loadFilePath = new List<string>();
                // In scene mode, an empty room path or the favorite room offers every global and
                // room scene. A normal room adds nothing to loadFilePath; instead it posts
                // AddOrUpdataSceneBaseMassage with the room path to the main thread.
                if (selectedDeviceType == "Scene")
                {
                    /*----------------当房间为空的时候， 或者为全局的情况下显示所有的scene-------------------*/
                    if (string.IsNullOrEmpty(this.room.RoomFilePath) || this.room.RoomFilePath == Room.FavoriteRoom)
                    {
                        loadFilePath.AddRange(globalSceneFileList);
                        loadFilePath.AddRange(roomFileList);
                    }
                    else
                    {
                        Application.RunOnMainThread(() =>
                        {
                            new ScenePhoneMethod().AddOrUpdataSceneBaseMassage(this.room.RoomFilePath, null, null, null);
                        });
                    }
                }
                else
                {
                    // Any other filter starts from all eligible device files, and the per-file
                    // checks below narrow them.
                    loadFilePath.AddRange(allLoadFilePath);
                }

                // 去除重复的文件路径
                int index = 0;
                // Example: [a, b, a, c, a]. At index 0, a is counted 3 times and removed twice,
                // giving [b, c, a]. Then b, c and a each count 1 and the index advances, so the
                // result is [b, c, a].
                while (index < loadFilePath.Count)
                {
                    string taget = loadFilePath[index];
                    int count = loadFilePath.FindAll(obj => obj == taget).Count;
                    if (count == 1)
                    {
                        index++;
                    }
                    // List.Remove deletes the first match, so the last copy survives. index is not
                    // advanced here, so the next pass rechecks whatever element moved into that
                    // slot.
                    while (count > 1)
                    {
                        loadFilePath.Remove(taget);
                        count--;
                    }
                }

                foreach (string filePath in loadFilePath)
                {
                    // A failure for one file (bad JSON, a missing field, or a path without '_'
                    // that makes fileInfo[1] throw) is logged, and only that file is skipped.
                    try
                    {
                        string[] fileInfo = filePath.Split('_');
                        // Per-file type filtering applies only when a specific type is chosen;
                        // "All" and "Scene" show everything loaded.
                        if (this.selectedDeviceType != null && this.selectedDeviceType != "Scene" && this.selectedDeviceType != "All")
                        {
                            if (this.selectedDeviceType == "EC")
                            {
                                bool isSocket = false;
                                // Contains also matches LightSwitchSocket, so those files are read
                                // as LightSwitch too. Only files whose IsSocket is true survive;
                                // every other type is skipped because isSocket stays false.
                                if (fileInfo[1].Contains(DeviceType.LightSwitch.ToString()))
                                {
                                    byte[] eloadData = FileUtils.ReadFile(filePath);
                                    LightSwitch ls = JsonConvert.DeserializeObject<LightSwitch>(System.Text.Encoding.UTF8.GetString(eloadData));
                                    isSocket = ls.IsSocket;
                                }

                                // 不是插座就跳过
                                if (!isSocket)
                                {
                                    continue;
                                }
                            }
                            else if (!fileInfo[1].Contains(this.selectedDeviceType))
                            {
                                // This is a substring test on the type part. "Light" keeps
                                // LightRGB, LightDimming and so on, "Curtain" keeps all three
                                // curtain types, and "AC" keeps ACPanel and CustomAC but also
                                // HVAC.
                                continue;
                            }
                        }
                        
                        // The file is read again even if the EC branch already read it.
                        byte[] loadData = FileUtils.ReadFile(filePath);

                        // 如果是空文件的话就直接跳过
                        if (loadData.Length == 0)
                        {
                            // Files of 0 or 1 bytes hold no usable device data and are skipped
                            // before parsing.
                            Utlis.WriteLine("length loss");
                            continue;
                        }
                        else if (loadData.Length == 1)
                        {
                            Utlis.WriteLine("length loss 1");
                            continue;
                        }

                        // 如果这个文件是红外音响文件但类型不是TV的话就跳过
                        if (fileInfo[1] == DeviceType.InfraredMode.ToString())
                        {
                            // Infrared modules are listed only when their InfraredType is TV.
                            InfraredMode infraredMode = JsonConvert.DeserializeObject<InfraredMode>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(filePath)));
                            if (infraredMode.InfraredType != InfraredType.TV)
                            {
                                continue;
                            }
                        }

                        // deviceFilePath is a normalized key used for showList and the
                        // "DeviceFilePath" tag, while filePath stays the real file name and goes
                        // into Tag. For example, Equipment_LightEnergySwitch_1_2_3 becomes
                        // Equipment_LightSwitch_1_2_3. Only the first matching replacement is
                        // applied.
                        string deviceFilePath = filePath;
                        if (deviceFilePath.Contains("LightEnergySocket"))
                        {
                            deviceFilePath = deviceFilePath.Replace("LightEnergySocket", "LightSwitch");
                        }
                        else if (deviceFilePath.Contains("LightEnergySwitch"))
                        {
                            deviceFilePath = deviceFilePath.Replace("LightEnergySwitch", "LightSwitch");
                        }
                        else if (deviceFilePath.Contains("LightSwitchSocket"))
                        {
                            deviceFilePath = deviceFilePath.Replace("LightSwitchSocket", "LightSwitch");
                        }
                        else if (deviceFilePath.Contains("ACInfrared"))
                        {
                            deviceFilePath = deviceFilePath.Replace("ACInfrared", "HVAC");
                        }

                        // The file is parsed only as Common, to read Type and Name. The types
                        // tested here are left out of the list.
                        Common commonDevice = JsonConvert.DeserializeObject<Common>(System.Text.Encoding.UTF8.GetString(loadData));
                        if (commonDevice.Type == DeviceType.OnePortBus || 
                            commonDevice.Type == DeviceType.OnePortWirelessFR || 
                            commonDevice.Type == DeviceType.OnePortMqttFR || 
                            commonDevice.Type == DeviceType.RCU || 
                            commonDevice.Type == DeviceType.A31MusicModel || 
                            commonDevice.Type == DeviceType.MusicA31)
                        {
                            continue;
                        }

                        // Each row is posted on its own. The captured version is compared with the
                        // current one, so a row from a load that a newer filter choice replaced is
                        // not added.
                        Application.RunOnMainThread(() =>
                        {
                            if (version != this.listVersion)
                            {
                                return;
                            }
                            RowLayout rowlayout = new RowLayout() { Height = Application.GetRealHeight(120) };
                            this.deviceScrolView.AddChidren(rowlayout);

                            Button btnCircle = new Button()
                            {
                                Width = Application.GetMinRealAverage(10),
                                Height = Application.GetMinRealAverage(10),
                                Radius = (uint)Application.GetMinRealAverage(5),
                                X = Application.GetRealWidth(50),
                                Gravity = Gravity.LEFT,
                                BackgroundColor = SkinStyle.Current.TextColor1,
                                SelectedBackgroundColor = SkinStyle.Current.SelectedColor
                            };
                            rowlayout.AddChidren(btnCircle);

                            // Tag carries the real file path, the same value as the check button's
                            // Tag.
                            Button btnName = new Button()
                            {
                                X = btnCircle.Right + Application.GetRealWidth(30),
                                Width = Application.GetRealWidth(310),
                                TextAlignment = TextAlignment.VIEW_START,
                                Tag = filePath,
                                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                                SelectedTextColor = SkinStyle.Current.DialogTextColor,
                                TextColor = SkinStyle.Current.TextColor1,
                                Text = commonDevice.Name
                            };
                            rowlayout.AddChidren(btnName);

                            // Opens selected when the normalized path is in showList. A path saved
                            // under its LightSwitch form therefore also marks a file named with an
                            // energy or socket type.
                            Button btnChoose = new Button()
                            {
                                X = Application.GetRealWidth(552),
                                Width = Application.GetRealWidth(75),
                                Height = Application.GetRealHeight(72),
                                Gravity = Gravity.LEFT,
                                Tag = filePath,
                                UnSelectedImagePath = "SyterioAdd/Choose.png",
                                SelectedImagePath = "SyterioAdd/ChooseOn.png",
                                IsSelected = (showList.Contains(deviceFilePath)),
                            };
                            btnChoose.AddTag("DeviceFilePath", deviceFilePath);
                            rowlayout.AddChidren(btnChoose);

                            // Which save list is edited depends on selectedDeviceType at tap time.
                            // The real path (Tag) goes into the save list, while showList tracks
                            // the normalized path.
                            btnChoose.MouseUpEventHandler += (sender, e) =>
                            {
                                btnChoose.IsSelected = !btnChoose.IsSelected;
                                if (btnChoose.IsSelected)
                                {
                                    if (this.selectedDeviceType == "Scene")
                                    {
                                        this.roomSceneFilePathList.Add(((View)sender).Tag.ToString());
                                    }
                                    else
                                    {
                                        this.roomDeviceFilePathList.Add(((View)sender).Tag.ToString());
                                    }
                                    this.showList.Add(((View)sender).GetTagByKey("DeviceFilePath").ToString());
                                }
                                else
                                {
                                    if (this.selectedDeviceType == "Scene")
                                    {
                                        this.roomSceneFilePathList.Remove(((View)sender).Tag.ToString());
                                    }
                                    else
                                    {
                                        // Both the normalized and the real form are removed, each
                                        // with List.Remove (first match only), so the entry goes
                                        // whichever form it was saved in. When the two strings are
                                        // equal, up to two copies are removed.
                                        this.roomDeviceFilePathList.Remove(((View)sender).GetTagByKey("DeviceFilePath").ToString());
                                        this.roomDeviceFilePathList.Remove(((View)sender).Tag.ToString());
                                    }
                                    this.showList.Remove(((View)sender).GetTagByKey("DeviceFilePath").ToString());
                                }
                            };
                        });
                    }
                    catch (Exception ex)
                    {
                        // Only the message is logged; the loop continues with the next file.
                        Utlis.WriteLine(ex.Message);
                    }
                }
            });
        }

        /// <summary>
        /// 选择设备类型
        /// </summary>
        private void InitEquipmentTypeView(Button btnType, Button btnIcon, RowLayout chooseTypeView)
        {
            // Called only from the first tap on the filter row, so typeLayout joins bodyView once.
            this.bodyView.AddChidren(this.typeLayout);
            List<string> list = new List<string>();

            // Only these six labels are offered. Each row's handler maps the label text back to a
            // filter key by comparing it with localized strings.
            list.Add(Language.StringByID(MyInternationalizationString.All));
            list.Add(Language.StringByID(MyInternationalizationString.Lights));
            list.Add(Language.StringByID(MyInternationalizationString.AC));
            list.Add(Language.StringByID(MyInternationalizationString.Curtains));
            list.Add(Language.StringByID(MyInternationalizationString.Fan));
            list.Add(Language.StringByID(MyInternationalizationString.UniversalDevice));
            foreach (string typeName in list)
            {
                RowLayout rowlayout = new RowLayout() { Height = Application.GetRealHeight(110) };
                typeLayout.AddChidren(rowlayout);

                Button btnCircle = new Button()
                {
                    Width = Application.GetMinRealAverage(10),
                    Height = Application.GetMinRealAverage(10),
                    Radius = (uint)Application.GetMinRealAverage(5),
                    X = Application.GetRealWidth(70),
                    Gravity = Gravity.LEFT,
                    BackgroundColor = SkinStyle.Current.TextColor1,
                    SelectedBackgroundColor = SkinStyle.Current.SelectedColor
                };
                rowlayout.AddChidren(btnCircle);

                Button btnName = new Button() { Width = Application.GetRealHeight(400), X = btnCircle.Right + Application.GetRealWidth(30), Text = typeName, TextAlignment = TextAlignment.VIEW_START, TextColor = SkinStyle.Current.TextColor1 };
                rowlayout.AddChidren(btnName);

                // Collapses the menu, shows the chosen label, then picks the icon and
                // selectedDeviceType from the label text. A label that matches none of the tested
                // strings, such as "All", falls through to the last branch.
                EventHandler<MouseEventArgs> typeAction = (sender1, e1) =>
                {
                    this.typeLayout.Height = 0;
                    btnType.Text = typeName;

                    if (typeName == Language.StringByID(MyInternationalizationString.Lights))
                    {
                        btnIcon.UnSelectedImagePath = "Item/Light.png";
                        this.selectedDeviceType = "Light";
                    }
                    else if (typeName == Language.StringByID(MyInternationalizationString.Curtains))
                    {
                        btnIcon.UnSelectedImagePath = "Curtain/Curtain.png";
                        this.selectedDeviceType = "Curtain";
                    }
                    else if (typeName == Language.StringByID(MyInternationalizationString.AC))
                    {
                        btnIcon.UnSelectedImagePath = "AC/AC.png";
                        this.selectedDeviceType = "AC";
                    }
                    else if (typeName == Language.StringByID(MyInternationalizationString.FoolHeat))
                    {
                        btnIcon.UnSelectedImagePath = "Item/FloorHeating.png";
                        this.selectedDeviceType = "FoolHeat";
                    }
                    else if (typeName == Language.StringByID(MyInternationalizationString.DryContactPanel))
                    {
                        btnIcon.UnSelectedImagePath = "Item/DryContact.png";
                        this.selectedDeviceType = "DryContact";
                    }
                    else if (typeName == Language.StringByID(MyInternationalizationString.MusicModel))
                    {
                        btnIcon.UnSelectedImagePath = "Item/Music.png";
                        this.selectedDeviceType = "Music";
                    }
                    else if (typeName == Language.StringByID(MyInternationalizationString.InfraredMode))
                    {
                        btnIcon.UnSelectedImagePath = "Item/InfraredTV.png";
                        this.selectedDeviceType = "InfraredMode";
                    }
                    else if (typeName == Language.StringByID(MyInternationalizationString.TV))
                    {
                        btnIcon.UnSelectedImagePath = "Item/InfraredTV.png";
                        this.selectedDeviceType = "InfraredMode";
                    }
                    else if (typeName == Language.StringByID(MyInternationalizationString.ElectricalControl))
                    {
                        btnIcon.UnSelectedImagePath = "Light/Socket.png";
                        this.selectedDeviceType = "EC";
                    }
                    else if (typeName == Language.StringByID(MyInternationalizationString.Fan))
                    {
                        btnIcon.UnSelectedImagePath = "Fan/Fan.png";
                        this.selectedDeviceType = "Fan";
                    }
                    else if (typeName == Language.StringByID(MyInternationalizationString.UniversalDevice))
                    {
                        btnIcon.UnSelectedImagePath = "UniversalDevice/UniversalDevice.png";
                        this.selectedDeviceType = "UniversalDevice";
                    }
                    else if (typeName == Language.StringByID(MyInternationalizationString.Sensor))
                    {
                        btnIcon.UnSelectedImagePath = "UniversalDevice/UniversalDevice.png";
                        this.selectedDeviceType = "Sensor";
                    }
                    else if (typeName == Language.StringByID(MyInternationalizationString.FreshAir))
                    {
                        btnIcon.UnSelectedImagePath = "FreshAir/FreshAir.png";
                        this.selectedDeviceType = "FreshAir";
                    }
                    else
                    {
                        btnIcon.UnSelectedImagePath = "Item/LogicModule.png";
                        this.selectedDeviceType = "All";
                    }

                    // Restores the collapsed row color and reloads with the new filter. The
                    // version bump in InitDeviceList stops rows still arriving from the previous
                    // load.
                    chooseTypeView.BackgroundColor = SkinStyle.Current.ViewColor;
                    this.InitDeviceList();
                };

                // Both the name and the whole row react, so a tap anywhere on a row chooses that
                // type.
                btnName.MouseUpEventHandler += typeAction;
                rowlayout.MouseUpEventHandler += typeAction;
            }
        }
    }
}
