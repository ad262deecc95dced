/*
 * Builds a full-screen phone dialog for choosing which devices and scenes belong to one room, and
 * for renaming and quick-testing those devices. The constructor copies the room's scene and device
 * path lists into working lists. ShowPage must then be called to build the title bar, a
 * collapsible type-filter row, the scrolling device list and a confirm bar. InitDeviceList scans
 * local "Equipment_" files on a background task, filters them by the selected type, and posts one
 * row per device to the main thread. Choices touch only the working lists until Confirm hands both
 * lists to the caller's save callback; Back discards them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Dialog that lists local device files (or scenes) and lets the user mark which ones belong to
    /// the room passed to the constructor. Its state is the two working path lists, the set of
    /// currently ticked paths, the current type filter and the expand state of the filter list.
    /// Every handler created in InitDeviceList and InitEquipmentTypeView reads or writes these
    /// fields.
    /// </summary>
    public class UserDeviceListPage : Dialog
    {
        /// <summary>
        /// Room whose scene and device lists seed the working lists; it is only read, so the room
        /// object itself is never edited here.
        /// </summary>
        Room room;
        /// <summary>
        /// Path of the room file being edited. It is compared with Room.FavoriteRoom when the scene
        /// filter is chosen, and it is passed to the scene editor otherwise.
        /// </summary>
        string roomFilePath;
        /// <summary>
        /// Scroll view holding one row per listed device, followed by a 1-pixel separator; it is
        /// cleared and refilled on every InitDeviceList call.
        /// </summary>
        VerticalScrolViewLayout deviceScrolView;
        /// <summary>
        /// Drop-down list of type filters. It is created with zero height in ShowPage and only
        /// added to bodyView by InitEquipmentTypeView.
        /// </summary>
        VerticalScrolViewLayout typeLayout;
        FrameLayout bodyView;

        /// <summary>
        /// Callback from ShowPage, run before the dialog closes on Back, on Confirm, and by the
        /// scene editor opened for non-favorite rooms.
        /// </summary>
        Action action;
        /// <summary>
        /// Paths currently ticked. Each row's choose button starts selected when its path is in
        /// this list, and toggling it adds or removes that path here as well as in one of the two
        /// working lists.
        /// </summary>
        List<string> showList = new List<string>();
        /// <summary>
        /// Filter key used by InitDeviceList. "All" lists every accepted device file, "Scene"
        /// switches to scene paths, "Light" and "EC" have special rules, and any other key is
        /// matched as a substring of the type part of the file name.
        /// </summary>
        string selectedDeviceType = "All";

        /// <summary>
        /// Working copies of the room's scene and device paths. Only these two lists are handed to
        /// the save callback on Confirm.
        /// </summary>
        List<string> roomSceneFilePathList = new List<string>();
        List<string> roomDeviceFilePathList = new List<string>();

        /// <summary>
        /// Expand state of the type filter: 99 means the filter rows have not been built yet, 0
        /// means collapsed and 1 means expanded.
        /// </summary>
        int show = 99;

        /// <summary>
        /// Copies the room's lists into new working lists, so the room's own lists stay untouched
        /// until the caller's save callback decides what to do. The UI itself is built only by
        /// ShowPage.
        /// </summary>
        public UserDeviceListPage(Room r, List<string> sl, string rfp)
        {
            this.room = r;
            showList.Clear();

            this.roomFilePath = rfp;

            // AddRange copies the path strings into fresh lists, so removing entries here later
            // does not change room.SceneFilePathList or room.DeviceFilePathList.
            this.roomSceneFilePathList.AddRange(room.SceneFilePathList);
            this.roomDeviceFilePathList.AddRange(room.DeviceFilePathList);

            // Ticked set starts as scenes followed by devices. A path present in both lists
            // appears twice, and unticking it removes only one copy.
            this.showList.AddRange(roomSceneFilePathList);
            this.showList.AddRange(roomDeviceFilePathList);

            // Root container for all page content; ShowPage and InitEquipmentTypeView add their
            // views into it.
            bodyView = new FrameLayout { BackgroundColor = SkinStyle.Current.MainColor };
            this.AddChidren(bodyView);          
        }

        /// <summary>
        /// Builds the whole page, top to bottom, and then starts the first device scan. action1
        /// runs when the page is left either way. saveAction receives the scene list first and the
        /// device list second, but only on Confirm. Calling this more than once would stack a
        /// second set of views in bodyView.
        /// </summary>
        public void ShowPage(Action action1, Action<List<string>, List<string>> saveAction)
        {
            action = action1;

            #region 标题栏

            // Title bar sits 36 design units from the top and is 90 high, so its bottom is at 126,
            // which is the 126 subtracted in the height calculations below.
            var titleView = new RowLayout
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(640),
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            this.bodyView.AddChidren(titleView);

            var btnBack = new Button
            {
                Height = Application.GetMinRealAverage(90),
                Width = Application.GetMinRealAverage(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            titleView.AddChidren(btnBack);
            // Back reloads every room with Room.InitAllRoom and calls the caller's callback
            // without calling saveAction. Ticks made on this page are therefore dropped.
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                Room.InitAllRoom();
                action();
                this.Close();
            };

            var btnTitle = new Button
            {
                Width = Application.GetRealWidth(400),
                Height = Application.GetMinReal(90),
                TextID = R.MyInternationalizationString.AddNewDevice,
                SelectedTextColor = SkinStyle.Current.TextColor1,
                TextColor = SkinStyle.Current.TextColor1,
                Gravity = Gravity.CenterHorizontal,
                TextAlignment = TextAlignment.CenterVertical,
                TextSize = 20
            };
            titleView.AddChidren(btnTitle);

            var logoButton = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
            };
            titleView.AddChidren(logoButton);
            #endregion


            #region 选择类型区域
            // Row that shows the current filter's icon and name; tapping anywhere on it, its text
            // or its arrow opens or closes the filter list.
            var chooseTypeView = new RowLayout
            {
                Y = titleView.Bottom,
                Height = Application.GetRealHeight(110),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            this.bodyView.AddChidren(chooseTypeView);

            var btnEquipmentIcon = new Button
            {
                Width = Application.GetRealHeight(65),
                Height = Application.GetRealHeight(65),
                UnSelectedImagePath = "Item/LogicModule.png",
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical
            };
            chooseTypeView.AddChidren(btnEquipmentIcon);

            var btnSwitch = new Button
            {
                X = Application.GetRealWidth(540),
                Height = Application.GetRealHeight(46),
                Width = Application.GetRealWidth(47),
                UnSelectedImagePath = "Item/Down.png",
                SelectedImagePath = "Item/DownSelected.png",
                Gravity = Gravity.CenterVertical
            };
            chooseTypeView.AddChidren(btnSwitch);

            var btnEquipmentType = new Button
            {
                Width = Application.GetRealHeight(460),
                X = btnEquipmentIcon.Right + Application.GetRealWidth(20),
                TextAlignment = TextAlignment.CenterHorizontal,
                Text = Language.StringByID(R.MyInternationalizationString.All),
                TextColor = SkinStyle.Current.TextColor1,
                SelectedTextColor = SkinStyle.Current.DialogTextColor

            };
            chooseTypeView.AddChidren(btnEquipmentType);

            // Filter list starts with zero height directly under the filter row, so it overlays
            // the device list once it is given a height.
            typeLayout = new VerticalScrolViewLayout
            {
                Y = chooseTypeView.Bottom,
                Height = Application.GetRealHeight(0),
                BackgroundColor = SkinStyle.Current.ViewColor
            };

            // Three-state toggle driven by show. The first tap only builds the filter rows, which
            // stay at height 0, and moves to state 0. Later taps alternate between expanding
            // (state 1, filter row recoloured) and collapsing (state 0).
            EventHandler<MouseEventArgs> spreadEquipmentTypeView = (sender, e) =>
            {
                if (show == 99)
                {
                    this.InitEquipmentTypeView(btnEquipmentType, btnEquipmentIcon, chooseTypeView);
                    show = 0;
                }
                else if (show == 0)
                {
                    // Expanded height fills the screen below the filter row. For example, with a
                    // design height of 1136 it is 1136 - 126 - 110 = 900 design units, converted
                    // to pixels.
                    this.typeLayout.Height = Application.GetRealHeight(Application.DesignHeight - 126 - 110);
                    chooseTypeView.BackgroundColor = SkinStyle.Current.MainColor;
                    show = 1;
                }
                else if (show == 1)
                {
                    this.typeLayout.Height = 0;
                    chooseTypeView.BackgroundColor = SkinStyle.Current.ViewColor;
                    show = 0;
                }
            };

            // The same handler instance is attached to all three controls, so they share one show
            // state.
            btnEquipmentType.MouseUpEventHandler += spreadEquipmentTypeView;
            btnSwitch.MouseUpEventHandler += spreadEquipmentTypeView;
            chooseTypeView.MouseUpEventHandler += spreadEquipmentTypeView;

            #endregion

            #region 设备展示区域
            // Device list fills the space between the filter row and the bottom bar, whose height
            // is UserMiddle.userMenuItemHeight (plus 3 for the bar itself below).
            deviceScrolView = new VerticalScrolViewLayout
            {
                Y = chooseTypeView.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - 110 - UserMiddle.userMenuItemHeight),
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            this.bodyView.AddChidren(deviceScrolView);

            // First scan runs with the default "All" filter.
            this.InitDeviceList();
            #endregion

            #region 底部按钮区域
            // Bottom bar starts at the device list's bottom and holds the confirm button.
            var cancelButton = new FrameLayout
            {
                Y = deviceScrolView.Bottom,
                Height = Application.GetRealHeight(UserMiddle.userMenuItemHeight + 3),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            this.bodyView.AddChidren(cancelButton);

            var btnCancel = new Button
            {
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor,
                TextID = MyInternationalizationString.confirm,
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterVertical,
                TextSize = 16
            };
            cancelButton.AddChidren(btnCancel);
         

            // Confirm passes the working lists, with every tick and untick made here, to the
            // caller. It then runs the close callback and closes the page. Room.InitAllRoom is not
            // called on this path.
            btnCancel.MouseUpEventHandler += (sender, e) =>
            {          
                saveAction(roomSceneFilePathList, roomDeviceFilePathList);
                action();
                this.Close();
            };
            #endregion

        }

        /// <summary>
        /// Rebuilds the device list for the current selectedDeviceType. File reading, JSON parsing
        /// and filtering run on a pool thread, and every view is created inside
        /// Application.RunOnMainThread. It is called once from ShowPage and again each time a
        /// filter row is tapped.
        /// </summary>
        private void InitDeviceList()
        {
            // Clearing happens on the calling thread before the task starts, so old rows disappear
            // at once and new rows arrive one by one as the task posts them.
            this.deviceScrolView.RemoveAll();

            #region  视图
            // Work is done off the UI thread because it reads and deserializes every device file.
            Task.Run(() =>
             {
                 // Keeps only names that start with "Equipment_" and split into exactly five parts
                 // on '_'. For example "Equipment_LightDimming_1_2_3" passes, while a name with
                 // four or six parts is dropped before its type is looked at.
                 var fileList = FileUtils.ReadFiles(true).FindAll(obj => { var parts = obj.Split('_'); return obj.StartsWith("Equipment_") && parts.Length == 5; });

                 fileList = fileList.FindAll(obj =>
                 {
                     // Second part of the name is compared with DeviceType enum names, so only the
                     // types in this whitelist can ever be listed. Any type not named here is
                     // hidden under every filter.
                     var type = obj.Split('_')[1];
                     return type == DeviceType.LightCCT.ToString() || type == DeviceType.LightRGB.ToString() || type == DeviceType.LightDALI.ToString() || type == DeviceType.LightRGBW.ToString() || type == DeviceType.LightLogic.ToString() ||
                     type == DeviceType.LightSwitch.ToString() || type == DeviceType.LightDimming.ToString() || type == DeviceType.LightMixSwitch.ToString() || type == DeviceType.LightRGBandCCT.ToString() || type == DeviceType.LightMixDimming.ToString() || type == DeviceType.LightEnergySwitch.ToString() || type == DeviceType.LightSwitchSocket.ToString() || type == DeviceType.DMX48.ToString() ||
                     type == DeviceType.SensorCH4.ToString() || type == DeviceType.SensorCO2.ToString() || type == DeviceType.SensorLPG.ToString() || type == DeviceType.SensorCOH2.ToString() || type == DeviceType.SensorPM25.ToString() || type == DeviceType.SensorTVOC.ToString() || type == DeviceType.SensorPower.ToString() || type == DeviceType.SensorSmoke.ToString() || type == DeviceType.SensorWater.ToString() || type == DeviceType.SensorWeight.ToString() ||
                     type == DeviceType.SensorCurrent.ToString() || type == DeviceType.SensorVoltage.ToString() || type == DeviceType.SensorRainfall.ToString() || type == DeviceType.SensorVelocity.ToString() || type == DeviceType.SensorMenciAndwindowMagnetic.ToString() || type == DeviceType.SensorMobileDetection.ToString() || type == DeviceType.SensorLiquidPressure.ToString() || type == DeviceType.SensorVibration.ToString() || type == DeviceType.SensorLiquidFlow.ToString() || type == DeviceType.SensorLiquidDepth.ToString() ||
                     type == DeviceType.SensorTemperature.ToString() || type == DeviceType.SensorHeightLength.ToString() || type == DeviceType.SensorIllumination.ToString() || type == DeviceType.SensorWindPressure.ToString() ||
                     type == DeviceType.SensorHumidity.ToString() ||
                     type == DeviceType.SensorMobileDetection.ToString() ||
                     type == DeviceType.CurtainModel.ToString() || type == DeviceType.CurtainRoller.ToString() ||
                     type == DeviceType.CurtainTrietex.ToString() ||
                     type == DeviceType.ACPanel.ToString() || type == DeviceType.ACDevice.ToString() || type == DeviceType.ACInfrared.ToString() || type == DeviceType.ACCoolmaster.ToString() || type == DeviceType.CustomAC.ToString() ||
                     type == DeviceType.HVAC.ToString() || type == DeviceType.Thermostat.ToString() ||
                     type == DeviceType.FoolHeat.ToString() ||
                     type == DeviceType.FoolHeatPanel.ToString() ||
                     type == DeviceType.JMFoolHeat.ToString() ||
                     type == DeviceType.InfraredMode.ToString() ||
                     type == DeviceType.FanModule.ToString() ||
                     type == DeviceType.FreshAir.ToString() ||
                     type == DeviceType.FreshAirThirdParty.ToString() ||
                     type == DeviceType.InfraredTV.ToString() ||
                     type == DeviceType.UniversalDevice.ToString() ||
                     type == DeviceType.MusicModel.ToString() ||
                     type == DeviceType.SecurityModule.ToString() ||
                     type == DeviceType.LogicModule.ToString() ||
                     type == DeviceType.SecurityPanel.ToString();
                 });

                 // Global scene list is a JSON array of path strings stored as UTF-8 at
                 // Scene.GlobalSceneFilePath. A JSON null becomes an empty list, so the
                 // favorite-room branch below can always AddRange it.
                 var sceneFileList = JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(FileUtils.ReadFile(Scene.GlobalSceneFilePath)));
                 if (sceneFileList == null)
                     sceneFileList = new List<string>();

                 var allRoomScenes = new List<string>();
                 // Gathers scene paths from every named room. These are only used when the
                 // favorite room is being edited.
                 foreach (var room in Room.Lists)
                 {
                     if (!String.IsNullOrEmpty(room.Name) && room != null)
                         allRoomScenes.AddRange(room.SceneFilePathList);
                 }

                 var filterPathList = new List<string>();
                 // In scene mode the list shows scene paths instead of equipment files.
                 if (selectedDeviceType == "Scene")
                 {
                     // For the favorite room the list shows global scenes followed by every room's
                     // scenes; duplicates are removed below.
                     if (roomFilePath == Room.FavoriteRoom)
                     {
                         filterPathList.AddRange(sceneFileList);
                         filterPathList.AddRange(allRoomScenes);
                     }
                     else
                     {
                         // For any other room, scene mode opens the scene editor for that room on
                         // the main thread and closes this page. filterPathList stays empty, so
                         // the task adds no rows.
                         Application.RunOnMainThread(() =>
                         {
                             new ScenePhoneMethod().AddOrUpdataSceneBaseMassage(this.roomFilePath, null, null, action);
                             this.Close();
                         });
                     }
                 }
                 else
                 {
                     // Every mode other than "Scene" starts from the whitelisted equipment files
                     // and is narrowed per file in the loop below.
                     filterPathList.AddRange(fileList);
                 }

                 // Removes duplicate paths and keeps one copy of each. i advances only when the
                 // current entry is unique. Otherwise List.Remove deletes the earliest copies
                 // until one is left, and the same index is checked again. Example: [a, b, a] at
                 // i=0 finds a twice and removes the first a, giving [b, a]; then b and a each
                 // count 1, so the loop ends with [b, a].
                 for (int i = 0; i < filterPathList.Count; )
                 {
                     string taget = filterPathList[i];
                     int count = filterPathList.FindAll(
                       delegate (string temp) { return temp == taget; }
                     ).Count;

                     if (count == 1)
                     {
                         i++;
                         continue;
                     }
                     // Each pass removes the first remaining match, so the copy that survives is
                     // the last one in the original order.
                     for (; count > 1; count--)
                     {
                         filterPathList.Remove(taget);
                     }
                 }

                 // Each surviving path is filtered, read and, if accepted, posted to the UI as one
                 // row.
                 foreach (string deviceFilePath in filterPathList)
                 {
                     // Errors are caught per path, so one unreadable or malformed file only skips
                     // its own row.
                     try
                     {
                         var temps = deviceFilePath.Split('_');
                         // "All" and "Scene" skip type filtering; every other key is checked
                         // against the type part of the file name (temps[1]).
                         if (selectedDeviceType != null && selectedDeviceType != "Scene" && selectedDeviceType != "All")
                         {                           
                             // "EC" keeps only switch files whose stored object has IsSocket set.
                             // Contains also matches "LightSwitchSocket", so those files are
                             // opened and checked the same way, and every other type is skipped.
                             if (selectedDeviceType == "EC")
                             {
                                 if (temps[1].Contains(DeviceType.LightSwitch.ToString()))
                                 {
                                     var bytes = FileUtils.ReadFile(deviceFilePath);
                                     var obj = JsonConvert.DeserializeObject<LightSwitch>(Encoding.UTF8.GetString(bytes));
                                     if (!obj.IsSocket)
                                         continue;
                                 }
                                 else
                                 {
                                     continue;
                                 }
                             }
                             else if (selectedDeviceType == "Light")
                             {                                 
                                 // "Light" drops LightSwitch-family files flagged as sockets (the
                                 // reverse of "EC"). Every other type must contain "Light" in its
                                 // name, for example LightDimming or LightRGBW.
                                 if (temps[1].Contains(DeviceType.LightSwitch.ToString()))
                                 {
                                     var bytes = FileUtils.ReadFile(deviceFilePath);
                                     var obj = JsonConvert.DeserializeObject<LightSwitch>(Encoding.UTF8.GetString(bytes));
                                     if (obj.IsSocket)
                                         continue;
                                 }                                 
                                 else if (!temps[1].Contains(selectedDeviceType))
                                 {
                                     continue;
                                 }
                             }                        
                             else if(!temps[1].Contains(selectedDeviceType))
                             {
                                 // Other keys are plain substring tests on the type name. "AC"
                                 // matches ACPanel, ACDevice, ACInfrared, ACCoolmaster, CustomAC
                                 // and HVAC. "FoolHeat" matches FoolHeat, FoolHeatPanel and
                                 // JMFoolHeat. "Fan" matches FanModule. "InfraredMode" matches
                                 // only InfraredMode, not InfraredTV.
                                 continue;
                             }
                         }

                         // File is read again for the base fields even if it was already read for
                         // the socket check above.
                         var commonBytes = FileUtils.ReadFile(deviceFilePath);

                         // Files of zero or one byte are logged and skipped before JSON parsing.
                         if (commonBytes.Length == 0)
                         {
                             Utlis.WriteLine("length loss");
                             continue;
                         }
                         else if(commonBytes.Length == 1)
                         {
                             Utlis.WriteLine("length loss 1");
                             continue;
                         }

                         // Only the shared fields (name, type, address, loop and class values) are
                         // needed to draw the row and send commands.
                         var commonDevice = JsonConvert.DeserializeObject<Common>(Encoding.UTF8.GetString(commonBytes));

                         // These bus, RCU and A31 music types are never listed, even if their file
                         // names passed the filters above.
                         if (commonDevice.Type == DeviceType.OnePortBus || commonDevice.Type == DeviceType.OnePortWirelessFR || commonDevice.Type == DeviceType.RCU || commonDevice.Type == DeviceType.A31MusicModel || commonDevice.Type == DeviceType.MusicA31)
                         {
                             continue;
                         }

                         // The row is built on the UI thread. Each posted closure captures this
                         // iteration's commonDevice, commonBytes and deviceFilePath, so each row's
                         // handlers act on their own device.
                         Application.RunOnMainThread(() =>
                         {
                             var fl = new FrameLayout
                             {
                                 Height = Application.GetRealHeight(120),
                             };
                             this.deviceScrolView.AddChidren(fl);

                             var btnTip = new Button
                             {
                                 Width = Application.GetMinRealAverage(10),
                                 Height = Application.GetMinRealAverage(10),
                                 Radius = (uint)Application.GetMinRealAverage(5),
                                 X = Application.GetRealWidth(50),
                                 Gravity = Gravity.CenterVertical,
                                 BackgroundColor = SkinStyle.Current.TextColor1,
                                 SelectedBackgroundColor = SkinStyle.Current.SelectedColor
                             };
                             fl.AddChidren(btnTip);

                             // Name button carries the file path in Tag; the rename handler later
                             // updates its Text.
                             var btnEquipment = new Button
                             {
                                 X = btnTip.Right + Application.GetRealWidth(30),
                                 Width = Application.GetRealWidth(310),
                                 TextAlignment = TextAlignment.CenterHorizontal,
                                 SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                                 SelectedTextColor = SkinStyle.Current.DialogTextColor,
                                 TextColor = SkinStyle.Current.TextColor1,
                                 Text = commonDevice.Name,
                                 Tag = deviceFilePath
                             };
                             fl.AddChidren(btnEquipment);

                             // Any type whose enum name contains "Light" gets a test button that
                             // switches that loop fully on or off.
                             if (commonDevice.Type.ToString().Contains("Light"))
                             {
                                 var btnPositon = new Button
                                 {
                                     X = btnEquipment.Right,
                                     Width = Application.GetMinRealAverage(75),
                                     Height = Application.GetMinRealAverage(72),
                                     Gravity = Gravity.CenterVertical,
                                     UnSelectedImagePath = "SyterioAdd/Position.png",
                                     SelectedImagePath = "SyterioAdd/PositionOn.png",
                                 };
                                 fl.AddChidren(btnPositon);

                                 btnPositon.MouseUpEventHandler += (sender, e) =>
                                 {
                                     // Toggle state decides the level sent: selected sends 100,
                                     // unselected sends 0. SetSingleLight goes to the device's
                                     // subnet and device ID with the loop number and level, using
                                     // SendCount.Three.
                                     btnPositon.IsSelected = !btnPositon.IsSelected;
                                     byte lightLevel = 0;
                                     if (btnPositon.IsSelected)
                                         lightLevel = 100;
                                     Control.ControlBytesSend(Command.SetSingleLight, commonDevice.SubnetID, commonDevice.DeviceID, new byte[] { commonDevice.LoopID, lightLevel }, SendCount.Three);
                                 };
                             }

                             // Edit opens a rename dialog that writes the new name to the device
                             // first and saves it locally only after the device answers.
                             var btnEdit = new Button
                             {
                                 X = btnEquipment.Right + Application.GetRealWidth(80),
                                 Width = Application.GetMinRealAverage(75),
                                 Height = Application.GetMinRealAverage(72),
                                 Gravity = Gravity.CenterVertical,
                                 UnSelectedImagePath = "SyterioAdd/Edit.png",
                                 SelectedImagePath = "SyterioAdd/EditOn.png",
                             };
                             fl.AddChidren(btnEdit);

                             btnEdit.MouseUpEventHandler += (sender, e) =>
                             {
                                 // Result callbacks are created on first use and kept in these
                                 // locals, so pressing Save again in the same dialog reuses the
                                 // same delegates.
                                 Action notOnlineAction = null;
                                 Action savedAction = null;
                                 Action failedAction = null;

                                 // Standalone dialog on top of this page; every outcome path below
                                 // closes it.
                                 var dialog = new Dialog();

                                 var bodyView = new FrameLayout
                                 {
                                     Gravity = Gravity.Center,
                                     Width = Application.GetRealWidth(500),
                                     Height = Application.GetRealHeight(300),
                                     BackgroundColor = SkinStyle.Current.DialogColor,
                                     Radius = 5,
                                     BorderColor = SkinStyle.Current.Transparent,
                                     BorderWidth = 1
                                 };
                                 dialog.AddChidren(bodyView);

                                 // Field is prefilled with the stored name; the text is trimmed
                                 // when it is sent and when it is saved.
                                 var etDeviceName = new EditText
                                 {
                                     Y = Application.GetRealHeight(80),
                                     Gravity = Gravity.CenterHorizontal,
                                     Width = Application.GetRealWidth(350),
                                     Height = Application.GetRealHeight(70),
                                     Text = commonDevice.Name,
                                     TextAlignment = TextAlignment.CenterVertical,
                                     TextColor = SkinStyle.Current.TextColor,
                                     Radius = 1,
                                     BorderWidth = 1,
                                     BorderColor = SkinStyle.Current.BorderColor
                                 };
                                 bodyView.AddChidren(etDeviceName);

                                 var okFl = new FrameLayout
                                 {
                                     Y = Application.GetRealHeight(213),
                                     Height = Application.GetRealHeight(90),
                                     BackgroundColor = SkinStyle.Current.Black50Transparent
                                 };
                                 bodyView.AddChidren(okFl);

                                 var btnHide = new Button
                                 {
                                     Width = Application.GetRealWidth(250),
                                     TextAlignment = TextAlignment.CenterVertical,
                                     TextID = MyInternationalizationString.cancel,
                                     TextColor = SkinStyle.Current.TextColor,
                                     BackgroundColor = SkinStyle.Current.ButtonColor
                                 };
                                 okFl.AddChidren(btnHide);

                                 // Cancel closes only the rename dialog and changes nothing.
                                 btnHide.MouseUpEventHandler += (sender1, e1) =>
                                 {
                                     dialog.Close();
                                 };

                                 var btnSave = new Button
                                 {
                                     X = btnHide.Right + 1,
                                     Width = Application.GetRealWidth(250),
                                     TextAlignment = TextAlignment.CenterVertical,
                                     TextID = MyInternationalizationString.SAVE,
                                     TextColor = SkinStyle.Current.TextColor,
                                     BackgroundColor = SkinStyle.Current.ButtonColor
                                 };
                                 okFl.AddChidren(btnSave);

                                 // Save shows the loading indicator, then does a read-modify-write
                                 // of the loop info on a background task. The indicator is hidden
                                 // on every outcome: saved, rejected, no answer or exception.
                                 btnSave.MouseUpEventHandler += (sender1, e1) =>
                                 {
                                     MainPage.Loading.Start();
                                     // Name is encoded as GB2312 before any network call.
                                     // Non-ASCII characters can take more than one byte each,
                                     // which counts against the 20-byte limit below.
                                     var remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(etDeviceName.Text.Trim());
                                     // Device calls use ControlBytesSendHasReturn and run off the
                                     // UI thread; results are posted back with RunOnMainThread.
                                     Task.Run(() =>
                                     {
                                         try
                                         {
                                             byte[] sendBytes = null;
                                             // LightSwitchSocket devices are read with a fixed
                                             // second class byte of 1; all other types send their
                                             // own BigClass, MinClass and LoopID.
                                             if (commonDevice.Type == DeviceType.LightSwitchSocket)
                                             {
                                                 sendBytes = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, commonDevice.SubnetID, commonDevice.DeviceID, new byte[] { commonDevice.BigClass, 1, commonDevice.LoopID });
                                             }
                                             else
                                             {
                                                 sendBytes = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, commonDevice.SubnetID, commonDevice.DeviceID, new byte[] { commonDevice.BigClass, commonDevice.MinClass, commonDevice.LoopID });
                                             }

                                             // A null reply to the read is reported as the device
                                             // not being online, and nothing is written.
                                             if (sendBytes != null)
                                             {
                                                 // Name is truncated or zero-padded to exactly 20
                                                 // bytes. For example a 5-byte name fills bytes 0-4
                                                 // and leaves bytes 5-19 as 0, while a 25-byte name
                                                 // keeps only its first 20 bytes.
                                                 byte[] remakeBufBytes = new byte[20];
                                                 Array.Copy(remakeBytes, 0, remakeBufBytes, 0, (remakeBytes.Length < 20) ? remakeBytes.Length : 20);
                                                 // The 20 name bytes overwrite reply bytes 3 to 22
                                                 // and the first three bytes are kept as read. A
                                                 // reply shorter than 23 bytes makes Array.Copy
                                                 // throw, which the catch below reports as a failed
                                                 // change.
                                                 Array.Copy(remakeBufBytes, 0, sendBytes, 3, 20 < remakeBufBytes.Length ? 20 : remakeBufBytes.Length);

                                                 // Modified reply is sent back as the new loop info;
                                                 // a null answer means the write was not confirmed.
                                                 var readBytes = Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, commonDevice.SubnetID, commonDevice.DeviceID, sendBytes);
                                                 if (readBytes != null)
                                                 {
                                                     // Local state is changed only after the device
                                                     // confirms the write.
                                                     Application.RunOnMainThread(savedAction ?? (savedAction = () =>
                                                         {
                                                             // New name goes to both the row label and the
                                                             // in-memory device object before saving.
                                                             btnEquipment.Text = commonDevice.Name = etDeviceName.Text.Trim();

                                                             // Motion-detection devices are saved as their full
                                                             // type, parsed again from the bytes read when the
                                                             // list was built, so fields beyond the base ones are
                                                             // kept. If that parse yields null, the base object
                                                             // is saved instead.
                                                             if (commonDevice.Type == DeviceType.SensorMobileDetection)
                                                             {
                                                                 var list = JsonConvert.DeserializeObject<SenMobileDetection>(Encoding.UTF8.GetString(commonBytes));
                                                                 if (list == null)
                                                                 {
                                                                     FileUtils.SaveEquipmentMessage(commonDevice, commonDevice.LoopID.ToString());
                                                                 }
                                                                 else
                                                                 {
                                                                     list.Name = etDeviceName.Text.Trim();
                                                                     FileUtils.SaveEquipmentMessage(list, list.LoopID.ToString());
                                                                 }
                                                             }
                                                             // 风机盘管专有，其他设备无此处理
                                                             else if (commonDevice.Type == DeviceType.FanModule)
                                                             {
                                                                 // Fan modules are reloaded from the device's
                                                                 // SavePath, renamed and saved as their full type. If
                                                                 // that JSON parses to null, nothing is saved.
                                                                 var savePath = Encoding.UTF8.GetString(FileUtils.ReadFile(commonDevice.SavePath));
                                                                 if (savePath != null)
                                                                 {
                                                                     var fanBean = JsonConvert.DeserializeObject<FanModule>(savePath);
                                                                     if (fanBean != null)
                                                                     {
                                                                         fanBean.Name = btnEquipment.Text;
                                                                         FileUtils.SaveEquipmentMessage(fanBean, fanBean.LoopID.ToString());
                                                                     }                                                              
                                                                 }
                                                             }
                                                             else
                                                             {
                                                                 // Every other type is saved as the base object,
                                                                 // keyed by its loop number.
                                                                 FileUtils.SaveEquipmentMessage(commonDevice, commonDevice.LoopID.ToString());                                                                
                                                             }

                                                             MainPage.Loading.Hide();
                                                             dialog.Close();
                                                         }
                                                     ));
                                                 }
                                                 else
                                                 {
                                                     // Device answered the read but not the write: show a
                                                     // failure alert and close the dialog without saving.
                                                     Application.RunOnMainThread(failedAction ?? (failedAction = () =>
                                                         {
                                                             new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.FailureToModify), Language.StringByID(MyInternationalizationString.Close)).Show();
                                                             MainPage.Loading.Hide();
                                                             dialog.Close();
                                                         })
                                                     );
                                                 }
                                             }
                                             else
                                             {
                                                 // No answer to the read: show the not-online alert
                                                 // and close the dialog.
                                                 Application.RunOnMainThread(notOnlineAction ?? (notOnlineAction = () =>
                                                     {
                                                         new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                                                         MainPage.Loading.Hide();
                                                         dialog.Close();
                                                     })
                                                 );
                                             }

                                         }
                                         catch (Exception ex)
                                         {
                                             // Any exception in the exchange, including a short
                                             // reply, is logged and shown as a failed change.
                                             Utlis.WriteLine(ex.Message);
                                             Application.RunOnMainThread(() =>
                                             {
                                                 new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.FailureToModify), Language.StringByID(MyInternationalizationString.Close)).Show();
                                                 MainPage.Loading.Hide();
                                                 dialog.Close();
                                             });
                                         }
                                     });
                                 };
                                 dialog.Show();
                             };

                             // Tick button starts selected when its path is already in showList,
                             // so items already in the room appear ticked.
                             var btnChoose = new Button
                             {
                                 X = btnEdit.Right + Application.GetRealWidth(10),
                                 Width = Application.GetMinRealAverage(75),
                                 Height = Application.GetMinRealAverage(72),
                                 Gravity = Gravity.CenterVertical,
                                 UnSelectedImagePath = "SyterioAdd/Choose.png",
                                 SelectedImagePath = "SyterioAdd/ChooseOn.png",
                                 IsSelected = showList.Contains(deviceFilePath),
                                 Tag = deviceFilePath
                             };
                             fl.AddChidren(btnChoose);

                             // Toggling updates showList and one working list. Which working list
                             // is chosen depends on the filter active at the time of the tap, not
                             // on the kind of path: in scene mode the path goes to the scene list,
                             // in any other mode to the device list.
                             btnChoose.MouseUpEventHandler += (sender, e) =>
                             {
                                 btnChoose.IsSelected = !btnChoose.IsSelected;
                                 if (btnChoose.IsSelected)
                                 {
                                     // Ticking appends without a duplicate check.
                                     if (selectedDeviceType == "Scene")
                                         this.roomSceneFilePathList.Add(((Button)sender).Tag.ToString());
                                     else
                                         this.roomDeviceFilePathList.Add(((Button)sender).Tag.ToString());

                                     this.showList.Add(((Button)sender).Tag.ToString());
                                 }
                                 else
                                 {
                                     if (selectedDeviceType == "Scene")
                                         this.roomSceneFilePathList.Remove(((Button)sender).Tag.ToString());
                                     else
                                         this.roomDeviceFilePathList.Remove(((Button)sender).Tag.ToString());

                                     // Unticking uses List.Remove, which deletes only the first
                                     // matching copy from each list.
                                     this.showList.Remove(((Button)sender).Tag.ToString());
                                 }
                             };

                             // Thin separator added after each device row.
                             var btnLine = new Button
                             {
                                 Height = 1,
                                 BackgroundColor = SkinStyle.Current.LineColor,
                                 SelectedBackgroundColor = SkinStyle.Current.LineColor
                             };
                             this.deviceScrolView.AddChidren(btnLine);
                         });
                     }
                     catch (Exception ex)
                     {
                         Utlis.WriteLine(ex.Message);
                     }
                 }

             });
            #endregion
        }

        /// <summary>
        /// Builds the filter rows once, on the first tap of the filter row. Each row's handler sets
        /// selectedDeviceType, updates the filter icon and label, collapses the list and rescans
        /// the devices. The parameters are the filter row's label, icon and container, which the
        /// handlers update.
        /// </summary>
        void InitEquipmentTypeView(Button btnEquipmentType, Button btnEquipmentIcon, RowLayout chooseTypeView)
        {
            // typeLayout joins bodyView only here, after the device list and bottom bar, so it is
            // drawn above them when expanded.
            this.bodyView.AddChidren(typeLayout);

            // Fifteen localized filter labels, shown in this order.
            var allTypeList = new List<string>();

            allTypeList.Add(Language.StringByID(R.MyInternationalizationString.All));
            allTypeList.Add(Language.StringByID(R.MyInternationalizationString.Scenes));
            allTypeList.Add(Language.StringByID(R.MyInternationalizationString.Lights));
            allTypeList.Add(Language.StringByID(R.MyInternationalizationString.AC));
            allTypeList.Add(Language.StringByID(R.MyInternationalizationString.Curtains));
            allTypeList.Add(Language.StringByID(R.MyInternationalizationString.FoolHeat));
            allTypeList.Add(Language.StringByID(R.MyInternationalizationString.FreshAir));
            allTypeList.Add(Language.StringByID(R.MyInternationalizationString.TV));
            allTypeList.Add(Language.StringByID(R.MyInternationalizationString.Fan));
            allTypeList.Add(Language.StringByID(R.MyInternationalizationString.ElectricalControl));
            allTypeList.Add(Language.StringByID(R.MyInternationalizationString.MusicModel));
            allTypeList.Add(Language.StringByID(R.MyInternationalizationString.UniversalDevice));
            allTypeList.Add(Language.StringByID(R.MyInternationalizationString.LogicModule));
            allTypeList.Add(Language.StringByID(R.MyInternationalizationString.Sensor));
            allTypeList.Add(Language.StringByID(R.MyInternationalizationString.Thermostat));

            // Each entry gets its own row, and the handler below captures that row's typeName.
            for (var i = 0; i < allTypeList.Count; i++)
            {
                var typeName = allTypeList[i];
                var fl = new FrameLayout
                {
                    Height = Application.GetRealHeight(110),
                };
                this.typeLayout.AddChidren(fl);

                var btnTip = new Button
                {
                    Width = Application.GetMinRealAverage(10),
                    Height = Application.GetMinRealAverage(10),
                    Radius = (uint)Application.GetMinRealAverage(5),
                    X = Application.GetRealWidth(70),
                    Gravity = Gravity.CenterVertical,
                    BackgroundColor = SkinStyle.Current.TextColor1,
                    SelectedBackgroundColor = SkinStyle.Current.SelectedColor
                };
                fl.AddChidren(btnTip);

                var btntypeName = new Button
                {
                    Width = Application.GetRealHeight(400),
                    X = btnTip.Right + Application.GetRealWidth(30),
                    Text = typeName,
                    TextAlignment = TextAlignment.CenterHorizontal,
                    TextColor = SkinStyle.Current.TextColor1

                };
                fl.AddChidren(btntypeName);

                // Tapping a row or its label collapses the list, shows the chosen label and sets
                // the filter key. The key is looked up by comparing the label with localized
                // strings, so if two resource IDs share the same text, the earlier branch wins.
                EventHandler<MouseEventArgs> eventHandler11 = (sender1, e1) =>
                 {
                     this.typeLayout.Height = 0;
                     btnEquipmentType.Text = typeName;

                     // Lights selects the "Light" key, which has its own socket rule in
                     // InitDeviceList.
                     if (typeName == Language.StringByID(R.MyInternationalizationString.Lights))
                     {
                         btnEquipmentIcon.UnSelectedImagePath = "Item/Light.png";
                         selectedDeviceType = "Light";
                     }
                     else if (typeName == Language.StringByID(R.MyInternationalizationString.Curtains))
                     {
                         btnEquipmentIcon.UnSelectedImagePath = "Curtain/Curtain.png";
                         selectedDeviceType = "Curtain";
                     }
                     else if (typeName == Language.StringByID(R.MyInternationalizationString.AC))
                     {
                         btnEquipmentIcon.UnSelectedImagePath = "AC/AC.png";
                         selectedDeviceType = "AC";
                     }
                     else if (typeName == Language.StringByID(R.MyInternationalizationString.FoolHeat))
                     {
                         btnEquipmentIcon.UnSelectedImagePath = "Item/FloorHeating.png";
                         selectedDeviceType = "FoolHeat";
                     }
                     else if (typeName == Language.StringByID(R.MyInternationalizationString.DryContactPanel))
                     {
                         btnEquipmentIcon.UnSelectedImagePath = "Item/DryContact.png";
                         selectedDeviceType = "DryContact";
                     }
                     else if (typeName == Language.StringByID(R.MyInternationalizationString.MusicModel))
                     {
                         btnEquipmentIcon.UnSelectedImagePath = "Item/Music.png";
                         selectedDeviceType = "Music";
                     }
                     else if (typeName == Language.StringByID(R.MyInternationalizationString.InfraredMode))
                     {
                         // Both the InfraredMode and TV labels select the "InfraredMode" key. By
                         // the substring rule it lists only InfraredMode devices, not InfraredTV.
                         btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredTV.png";
                         selectedDeviceType = "InfraredMode";
                     }
                     else if (typeName == Language.StringByID(R.MyInternationalizationString.TV))
                     {
                         btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredTV.png";
                         selectedDeviceType = "InfraredMode";
                     }
                     else if (typeName == Language.StringByID(R.MyInternationalizationString.ElectricalControl))
                     {
                         // Electrical control selects the "EC" key, which lists only switches
                         // flagged as sockets.
                         btnEquipmentIcon.UnSelectedImagePath = "Light/Socket.png";
                         selectedDeviceType = "EC";
                     }
                     else if (typeName == Language.StringByID(R.MyInternationalizationString.Fan))
                     {
                         btnEquipmentIcon.UnSelectedImagePath = "Fan/Fan.png";
                         selectedDeviceType = "Fan";
                     }
                     else if (typeName == Language.StringByID(R.MyInternationalizationString.LogicModule))
                     {
                         btnEquipmentIcon.UnSelectedImagePath = "Item/LogicModule.png";
                         selectedDeviceType = "LogicModule";
                     }
                     else if (typeName == Language.StringByID(R.MyInternationalizationString.Scenes))
                     {
                         // Scenes selects "Scene". For a non-favorite room the next scan opens the
                         // scene editor and closes this page instead of listing anything.
                         btnEquipmentIcon.UnSelectedImagePath = "Scene/Scene.png";
                         selectedDeviceType = "Scene";
                     }
                     else if (typeName == Language.StringByID(R.MyInternationalizationString.UniversalDevice))
                     {
                         btnEquipmentIcon.UnSelectedImagePath = "UniversalDevice/UniversalDevice.png";
                         selectedDeviceType = "UniversalDevice";
                     }
                     else if (typeName == Language.StringByID(R.MyInternationalizationString.Sensor))
                     {
                         // Sensor uses the universal-device icon, and its key matches every type
                         // name containing "Sensor".
                         btnEquipmentIcon.UnSelectedImagePath = "UniversalDevice/UniversalDevice.png";
                         selectedDeviceType = "Sensor";
                     }
                     else if (typeName == Language.StringByID(R.MyInternationalizationString.FreshAir))
                     {
                         btnEquipmentIcon.UnSelectedImagePath = "FreshAir/FreshAir.png";
                         selectedDeviceType = "FreshAir";
                     }
                     else if (typeName == Language.StringByID(R.MyInternationalizationString.Thermostat))
                     {
                         btnEquipmentIcon.UnSelectedImagePath = "CapillaryAC/CapillaryACIcon.png";
                         selectedDeviceType = "Thermostat";
                     }
                     else
                     {
                         // Any label not matched above, including "All", resets the key to "All"
                         // and the default icon.
                         btnEquipmentIcon.UnSelectedImagePath = "Item/LogicModule.png";
                         selectedDeviceType = "All";
                     }
                     // Restores the collapsed colour of the filter row; the show field is left as
                     // it is.
                     chooseTypeView.BackgroundColor = SkinStyle.Current.ViewColor;

                     // Clears and refills the device list with the new filter.
                     this.InitDeviceList();
                 };
                // Handler is attached to both the row and its label so a tap anywhere on the row
                // selects it.
                fl.MouseUpEventHandler += eventHandler11;
                btntypeName.MouseUpEventHandler += eventHandler11;

                var btnLine = new Button
                {
                    Height = 1,
                    BackgroundColor = SkinStyle.Current.LineColor,
                    SelectedBackgroundColor = SkinStyle.Current.LineColor
                };
                // Separator line after each filter row.
                this.typeLayout.AddChidren(btnLine);
            }
        }
    }
}
