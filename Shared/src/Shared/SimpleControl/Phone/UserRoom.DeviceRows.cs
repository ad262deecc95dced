/*
 * Builds a room's device list: SetRoomDetail walks the static room's hardware interfaces, sensors
 * and logic modules in that order and appends one FrameLayout row per shown item to RoomView, then
 * closes the list with a spacer. Hardware interfaces go to AddDeviceCard, and the first matching
 * sensor gets a row whose reading a background thread refreshes every minute. Badges and scenes
 * get icon-and-name rows whose icons come from matching one generated config per DeviceType name.
 * UserMiddle.pageType decides what taps do: on "User" a badge tap reads its state, while on other
 * pages it flips the module's Visible flag in UserConfig.DeviceSetting and scene rows gain a
 * switch that opens a scene editor.
 */
using Android.Content;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading;
using static Shared.Global;

namespace Shared.SimpleControl.Phone
{
    public partial class UserRoom : FrameLayout
    {
        //  Change Language
        public void ChangeLanguage()
        {
        }
        /// <summary>
        /// Static lookup over the static room's LogicModules; it reads no instance state.
        /// </summary>
        public static ILogicModule GetDeviceByID(int deviceID)
        {
            // Any exception, such as room or its LogicModules being null, is swallowed, so the
            // caller gets null exactly as for an ID that isn't found.
            try
            {
                foreach (ILogicModule deviceDesktop in room.LogicModules)
                {
                    // Only DeviceID is compared, not SubnetID, so when two modules share a
                    // DeviceID the first in list order is returned.
                    if (deviceDesktop.DeviceID == deviceID)
                        return deviceDesktop;
                    continue;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        //  Set Room Detail
        public void SetRoomDetail()
        {
            // The outer catch swallows every exception, so a failure partway through keeps the
            // rows already added and skips the rest, including the closing spacer from
            // AddEndDevice.
            try
            {
                //  Create DeviceRow
                int index = 0;
                // Interfaces whose Type is not one of the listed kinds get no row at all.
                foreach (Common common in room.HardwareInterFaces)
                {
                    if (common.Type == DeviceType.ACZalnetor)
                    {//  Air Conditioner for MRVF
                        index++;
                        // Only the first ACZalnetor interface gets a row; the counter keeps
                        // climbing for the rest, so a room with three of them still shows one.
                        if (index <= 1)
                        {
                            //  Create DeviceRow
                            AddRow(common);
                        }
                    }
                    else if (common.Type == DeviceType.Thermostat)
                    {
                        //  Create DeviceRow
                        AddRow(common);
                    }
                    else if (common.Type == DeviceType.FreshAirThirdParty)
                    {
                        //  Create DeviceRow
                        AddRow(common);
                    }
                    else if (common.Type == DeviceType.FreshAir)
                    {
                        //  Create DeviceRow
                        AddRow(common);
                    }
                    else if (common.Type == DeviceType.HVAC || common.Type == DeviceType.ACInfrared || common.Type == DeviceType.ACPanel)
                    {
                        //  Create DeviceRow
                        AddRow(common);
                    }
                    else if (common.Type == DeviceType.FoolHeat|| common.Type == DeviceType.FoolHeatPanel || common.Type == DeviceType.JMFoolHeat)
                    {
                        AddRow(common);
                    }
                }
                // A room without a sensor list simply shows no sensor row.
                if (room.Sensors != null) {
                    // The break in each branch stops the loop at the first sensor whose Model is
                    // TVOC, TS01 or PM25, so a room shows at most one sensor row; sensors of other
                    // models are passed over.
                    foreach (var shDevice in room.Sensors)
                    {
                        if (shDevice.Model == ModelType.TVOC)
                        {
                            // The as-cast yields null when the object's class does not match its
                            // Model, and AddRow then throws on Name, which the outer catch turns
                            // into an early end of SetRoomDetail.
                            var shDevice1 = shDevice as SensorTVOC;
                            AddRow(shDevice1);
                            break;
                        }
                        else if (shDevice.Model == ModelType.TS01)
                        {
                            var shDevice1 = shDevice as SensorTemperature;
                            AddRow(shDevice1);
                            break;
                        }
                        else if (shDevice.Model == ModelType.PM25)
                        {
                            var shDevice1 = shDevice as SensorPM25;
                            AddRow(shDevice1);
                            break;
                        }
                    }
                }
                int num = 0;
                // Only Badge and Scene modules produce rows here; their order in LogicModules is
                // their order on screen.
                foreach (ILogicModule logicModule in room.LogicModules)
                {
                    if (logicModule.Type == DeviceType.Badge)
                    {
                        //  DeviceName
                        string deviceName = logicModule.Name;
                        //  DeviceRowView
                        FrameLayout DeviceRowView = GetDeviceRow();
                        // The row's Tag holds the module itself, while the click closure captures
                        // logicModule directly.
                        DeviceRowView.Tag = logicModule;
                        // What a tap does depends on the page type at the moment of the tap, not
                        // at the moment the row was built.
                        DeviceRowView.MouseClick += (object sender, MouseEventArgs e) =>
                        {
                            // On PlanEdit or PlanClone pages the room config is looked up by name
                            // in PlanRoom.DeviceConfigs, on other non-User pages in
                            // OtherRoom.DeviceConfigs; Find gives null when no name matches, and
                            // any exception in the handler is dropped.
                            try
                            {
                                {   if (UserMiddle.pageType == "User")
                                        ControlInGrid(logicModule);
                                    else if (UserMiddle.pageType == "PlanEdit"|| UserMiddle.pageType == "PlanClone")
                                        PlanControlSetting(PlanRoom.DeviceConfigs.Find(room => room.Name == PlanRoom.room.Name), logicModule);
                                    else
                                        OtherControlSetting(OtherRoom.DeviceConfigs.Find(room => room.Name == OtherRoom.room.Name), logicModule);
                                }
                            }
                            catch
                            {
                            }
                        };
                        //  DeviceIcon
                        Button btnIcon = new Button();
                        {   //  DeviceStatus
                            byte[] array = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, logicModule.SubnetID, logicModule.DeviceID, new byte[]
                            {
                                        logicModule.BigClass,
                                        logicModule.MinClass,
                                        logicModule.LoopID
                            });
                            //  DeviceIconPic
                            var deviceIconKey = DeviceImageManager.GetIcon(logicModule);
                            // The generated configs have distinct ImageKey values, so at most one
                            // entry matches; with no match the button keeps no images.
                            foreach (DeviceIconConfig config in GetDeviceIconConfigs())
                            {
                                if (config.ImageKey == deviceIconKey)
                                {
                                    btnIcon.SetButtonImages(this.GetImageFormImageList(config.UnSelectedImageKey), this.GetImageFormImageList(config.SelectedImageKey), null);
                                }
                            }
                        }
                        //  DeviceName
                        Button btnName = new Button()
                        {
                            Text = deviceName,
                        };

                        // The icon sits before the name in the row's bottom strip.
                        DeviceRowView.BottomAddChidren(btnIcon, btnName);
                        AddDevice(DeviceRowView);
                    }
                    if (logicModule.Type == DeviceType.Scene)
                    {
                        //  DeviceRowView
                        FrameLayout DeviceRowView = GetDeviceRow();
                        // Gives the scene row a "Path" tag of FileFolderPath + "\\" + FileName,
                        // the same key that DeviceSetting uses below.
                        AddPathTag(ref DeviceRowView, logicModule);
                        // scenFilePath is captured by the mouse-up and switch handlers; the switch
                        // callback reassigns it, so later taps run the newly chosen scene file.
                        string scenFilePath = logicModule.FileFolderPath + "\\" + logicModule.FileName;
                        //  DeviceName
                        string sceneName = string.Equals("Floor", room.Name) ? logicModule.AreaSceneName.Split('(')[0] : Path.GetFileNameWithoutExtension(logicModule.FileName);
                        // The name above comes from the part of AreaSceneName before the first '('
                        // in a room named "Floor", e.g. "Hall(1F)" gives "Hall"; in other rooms it
                        // is the file name without its extension.
                        Button btnName = new Button() { Text = sceneName, Tag = logicModule.FileFolderPath + "\\" + logicModule.FileName };
                        // Tag and the "Path" entry from AddTag are separate: Tag holds the module,
                        // while the "Path" entry holds the path string.
                        DeviceRowView.Tag = logicModule;
                        //  DeviceIcon
                        Button btnIcon = new Button();
                        {

                            //  DeviceIconPic
                            var deviceIconKey = DeviceImageManager.GetIcon(logicModule);
                            foreach (DeviceIconConfig config in GetDeviceIconConfigs())
                            {
                                if (config.ImageKey == deviceIconKey)
                                {
                                    btnIcon.SetButtonImages(this.GetImageFormImageList(config.UnSelectedImageKey), this.GetImageFormImageList(config.SelectedImageKey), null);
                                }
                            }
                            // Outside the User page a scene shows the grey PlanScene3 icon and
                            // grey text when its setting is missing or not Visible; on the User
                            // page the setting is ignored.
                            if (UserMiddle.pageType != "User")
                            {
                                // This key matches the one OtherControlSetting toggles, but rows
                                // only read it when they are built, so a toggle shows after the
                                // list is rebuilt.
                                UserConfig.Instance.DeviceSetting.TryGetValue(logicModule.FileFolderPath + "\\" + logicModule.FileName, out var setting);
                                if (setting != null && !setting.Visible)
                                {
                                    btnIcon.SetButtonImages(this.GetImageFormImageList("PlanScene3"), null, null);
                                    btnName.SetTextColor(Android.Graphics.Color.Argb(255, 144, 145, 147));
                                }
                                else if (setting == null)
                                {
                                    btnIcon.SetButtonImages(this.GetImageFormImageList("PlanScene3"), null, null);
                                    btnName.SetTextColor(Android.Graphics.Color.Argb(255, 144, 145, 147));
                                }
                            }

                           
                        }
                        // Pressing selects both buttons and flashes the row border in the skin's
                        // selected colour for half a second.
                        DeviceRowView.MouseDownEventHandler += (object sender2, MouseEventArgs e2) =>
                        {
                            btnIcon.IsSelected = btnName.IsSelected = true;
                            // The flash runs on a background thread so that the 500 ms sleep does
                            // not block the UI; border changes are marshalled back with
                            // RunOnMainThread.
                            new Thread(() =>
                            {
                                Application.RunOnMainThread(() => { DeviceRowView.BorderColor = SkinStyle.Current.SelectedColor; });
                                Thread.Sleep(500);
                                Application.RunOnMainThread(() => { DeviceRowView.BorderColor = SkinStyle.Current.Transparent; });
                            })
                            { IsBackground = true }.Start();
                        };
                        // Releasing clears the selection and runs the scene on every page type,
                        // not only on User.
                        DeviceRowView.MouseUpEventHandler += (object sender3, MouseEventArgs e3) =>
                        {
                            btnIcon.IsSelected = btnName.IsSelected = false;
                            //  RunScene
                            new ScenePhoneMethod().ControlScene(scenFilePath);
                        };
                        // The switch uses PlanIconSwitch1 and PlanIconSwitch2 as its normal and
                        // pressed images.
                        Button tempSwitch = new Button();
                        tempSwitch.SetButtonImages(GetImageFormImageList("PlanIconSwitch1"), GetImageFormImageList("PlanIconSwitch2"), null);
                        // The row's padding is removed and the switch gets 15 units on its left
                        // and right sides instead.
                        DeviceRowView.RemovePadding();
                        tempSwitch.SetPadding(15, 0, 15, 0);
                        // Hover sets the pressed look, and the click handler clears it again.
                        tempSwitch.MouseHover += (sender, e) =>
                        {
                            tempSwitch.IsSelected = true;
                        };
                        // The switch is only visible outside the User page; on User it is Gone and
                        // takes no space.
                        tempSwitch.Visibility = (UserMiddle.pageType != "User" ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone);
                        tempSwitch.MouseClick += (object sender, MouseEventArgs e) =>
                        {
                            tempSwitch.IsSelected = false;
                            // The editor is keyed by "Room_" plus the room name, since
                            // typeof(Room).Name is "Room", and it starts from the current scene
                            // path.
                            UserAddSceneDevice under = new UserAddSceneDevice(typeof(Room).Name + "_" + room.Name, scenFilePath);
                            UserMiddle.RoomPageView.AddChidren(under);
                            under.ShowScene((string newSceneFilePath) =>
                            {
                                try
                                {
                                    // The path and btnName.Tag are updated before the text, so if
                                    // the path has fewer than three '_' parts the caught
                                    // IndexOutOfRangeException leaves the old label but the new
                                    // path in place.
                                    scenFilePath = newSceneFilePath;
                                    btnName.Tag = newSceneFilePath;
                                    // The label is the third '_'-separated part, e.g.
                                    // "Room_Hall_Party" gives "Party".
                                    btnName.Text = newSceneFilePath.Split('_')[2];
                                }
                                catch
                                {
                                }
                            });

                            // Switches RoomPageView to page 2, where the editor just added is
                            // expected to show.
                            UserMiddle.RoomPageView.PageIndex = 2;
                        };
                        // The switch goes on the row's right side, and the icon and name go on its
                        // bottom strip.
                        DeviceRowView.RightAddChidren(tempSwitch);

                        DeviceRowView.BottomAddChidren(btnIcon, btnName);
                        AddDevice(DeviceRowView);
                    }
                } 
                // Runs after all rows, so the spacer always closes the list when no exception
                // occurred.
                AddEndDevice();
            }
            catch
            {
            }
        }
        //  Add Row
        private void AddRow(SensorTVOC shDevice)
        {
            //  DeviceName
            string deviceName = shDevice.Name;
            //  DeviceRowView
            FrameLayout DeviceRowView = GetDeviceRow();
            // Sensors are neither ILogicModule nor Common here unless they implement those types,
            // in which case the "Path" entry may be null.
            AddPathTag(ref DeviceRowView, shDevice);
            DeviceRowView.Tag = shDevice;
            //  Value
            Button btnValues = new Button()
            {
                Text = shDevice.CurrentTVOC + " mg/m3",
            };
            //  DeviceIcon
            Button btnIcon = new Button();
            {
                // Each call starts its own polling thread that loops for the life of the process;
                // IsBackground keeps it from holding the process open when the app exits.
                new Thread(() =>
                {
                    while (true)
                    {
                        // The first request goes out at once, and each later one follows 60 s
                        // after the previous one.
                        byte[] array = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, shDevice.SubnetID, shDevice.DeviceID, new byte[]
                        {
                                        shDevice.BigClass,
                                        shDevice.MinClass,
                                        shDevice.LoopID
                        });
                        // After each request the label is rebuilt from CurrentTVOC on the main
                        // thread, so the shown value is whatever the property holds at that time.
                        Application.RunOnMainThread(() => { btnValues.Text = shDevice.CurrentTVOC + " mg/m3"; });
                        Thread.Sleep(60000);
                    }
                })
                { IsBackground = true }.Start();
                //  DeviceIconPic
                var deviceIconKey = DeviceImageManager.GetIcon(shDevice);

        
                // Same icon matching as for badges: at most one generated config has an ImageKey
                // equal to the device's icon key.
                foreach (DeviceIconConfig config in GetDeviceIconConfigs())
                {
                    if (config.ImageKey == deviceIconKey)
                    {
                        btnIcon.SetButtonImages(this.GetImageFormImageList(config.UnSelectedImageKey), this.GetImageFormImageList(config.SelectedImageKey), null);
                    }
                }
            }
            //  DeviceName
            Button btnName = new Button()
            {
                Text = deviceName,
            };

            // The bottom strip holds the icon, the name and the live reading, in that order.
            DeviceRowView.BottomAddChidren(btnIcon, btnName,btnValues);
            AddDevice(DeviceRowView);
            return;
        }
        //  Add Row
        private void AddRow(SensorTemperature shDevice)
        {
            //  DeviceName
            string deviceName = shDevice.Name;
            //  DeviceRowView
            FrameLayout DeviceRowView = GetDeviceRow();
            AddPathTag(ref DeviceRowView, shDevice);
            DeviceRowView.Tag = shDevice;
            //  Value
            Button btnValues = new Button()
            {
                Text = shDevice.CurrentTemperature + "°",
            };
            //  DeviceIcon
            Button btnIcon = new Button();
            {
                // Same minute-long polling loop as the TVOC row, refreshing the label from
                // CurrentTemperature with a degree sign.
                new Thread(() =>
                {
                    while (true)
                    {
                        byte[] array = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, shDevice.SubnetID, shDevice.DeviceID, new byte[]
                        {
                                        shDevice.BigClass,
                                        shDevice.MinClass,
                                        shDevice.LoopID
                        });
                        Application.RunOnMainThread(() => { btnValues.Text = shDevice.CurrentTemperature + "°"; });
                        Thread.Sleep(60000);
                    }
                })
                { IsBackground = true }.Start();
                //  DeviceIconPic
                var deviceIconKey = DeviceImageManager.GetIcon(shDevice);
                foreach (DeviceIconConfig config in GetDeviceIconConfigs())
                {
                    if (config.ImageKey == deviceIconKey)
                    {
                        btnIcon.SetButtonImages(this.GetImageFormImageList(config.UnSelectedImageKey), this.GetImageFormImageList(config.SelectedImageKey), null);
                    }
                }
            }
            //  DeviceName
            Button btnName = new Button()
            {
                Text = deviceName,
            };

            // The icon, name and reading are laid out as in the TVOC row.
            DeviceRowView.BottomAddChidren(btnIcon, btnName, btnValues);
            AddDevice(DeviceRowView);
            return;
        }
        //  Add Row
        private void AddRow(SensorPM25 shDevice)
        {
            //  DeviceName
            string deviceName = shDevice.Name;
            //  DeviceRowView
            FrameLayout DeviceRowView = GetDeviceRow();
            AddPathTag(ref DeviceRowView, shDevice);
            DeviceRowView.Tag = shDevice;
            //  Value
            Button btnValues = new Button()
            {
                Text = shDevice.CurrentPM25.ToString(),
            };
            //  DeviceIcon
            Button btnIcon = new Button();
            {
                // Same polling loop again; the PM2.5 value is shown as a bare number without a
                // unit.
                new Thread(() =>
                {
                    while (true)
                    {
                        byte[] array = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, shDevice.SubnetID, shDevice.DeviceID, new byte[]
                        {
                                        shDevice.BigClass,
                                        shDevice.MinClass,
                                        shDevice.LoopID
                        });
                        Application.RunOnMainThread(() => { btnValues.Text = shDevice.CurrentPM25.ToString(); });
                        Thread.Sleep(60000);
                    }
                })
                { IsBackground = true }.Start();
                //  DeviceIconPic
                var deviceIconKey = DeviceImageManager.GetIcon(shDevice);
                foreach (DeviceIconConfig config in GetDeviceIconConfigs())
                {
                    if (config.ImageKey == deviceIconKey)
                    {
                        btnIcon.SetButtonImages(this.GetImageFormImageList(config.UnSelectedImageKey), this.GetImageFormImageList(config.SelectedImageKey), null);
                    }
                }
            }
            //  DeviceName
            Button btnName = new Button()
            {
                Text = deviceName,
            };

            DeviceRowView.BottomAddChidren(btnIcon, btnName, btnValues);
            AddDevice(DeviceRowView);
            return;
        }
        //  Add Row: a device of the room's hardware interfaces gets the same card as in InitRoomView
        private void AddRow(Common common)
        {
            AddDeviceCard(common);
        }
        //  Row of the device list
        private FrameLayout GetDeviceRow()
        {
            // Every row has the same scaled height of 130 and the skin's view colour, so rows look
            // alike whatever they hold.
            return new FrameLayout { Height = Application.GetRealHeight(130), BackgroundColor = SkinStyle.Current.ViewColor };
        }
        //  Keeps the file the row's device or scene is stored in on the row
        private void AddPathTag(ref FrameLayout deviceRowView, object device)
        {
            var logicModule = device as ILogicModule;
            var common = device as Common;
            // A module gives its folder and file path; a Common gives "Equipment_" plus type,
            // subnet, device and a two-digit loop, e.g. Thermostat, subnet 1, device 20, loop 3
            // gives "Equipment_Thermostat_1_20_03"; anything else gives null. A module is tested
            // first.
            deviceRowView.AddTag("Path", logicModule != null ? logicModule.FileFolderPath + "\\" + logicModule.FileName : common == null ? null : "Equipment_" + common.Type + "_" + common.SubnetID + "_" + common.DeviceID + "_" + common.LoopID.ToString("D2"));
        }
        private void AddDevice(FrameLayout deviceRowView)
        {
            // Rows are appended, so the call order in SetRoomDetail is the on-screen order.
            RoomView.AddChidren(deviceRowView);
        }
        //  Closes the list with a margin under the last row
        private void AddEndDevice()
        {
            // A blank 20-unit-high layout, with no tag or handler.
            RoomView.AddChidren(new FrameLayout { Height = Application.GetRealHeight(20) });
        }
        //  One icon config a device type: the image-list keys are the type name, pressed: + "Selected"
        private static System.Collections.Generic.IEnumerable<DeviceIconConfig> GetDeviceIconConfigs()
        {
            // Lazily yields a new config for each DeviceType name on each call, e.g. Scene maps to
            // "Scene" and "SceneSelected".
            foreach (var name in Enum.GetNames(typeof(DeviceType)))
                yield return new DeviceIconConfig { ImageKey = name, UnSelectedImageKey = name, SelectedImageKey = name + "Selected" };
        }
        //  Image path of an image-list key
        private string GetImageFormImageList(string key)
        {
            // A null key gives a null path, so SetButtonImages receives null for that state; any
            // other key becomes "Item/" + key + ".png", e.g. "PlanScene3" gives
            // "Item/PlanScene3.png".
            return key == null ? null : "Item/" + key + ".png";
        }
        //  A badge tapped on the User page: reads its loop state and shows it on the card
        private void ControlInGrid(ILogicModule logicModule)
        {
            // The request runs off the UI thread, and the tip is shown back on the main thread.
            new Thread(() =>
            {
                var state = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, logicModule.SubnetID, logicModule.DeviceID, new byte[] { logicModule.BigClass, logicModule.MinClass, logicModule.LoopID });
                // The tip shows the module name and then " -" when no reply came, or the reply
                // bytes as dashed hex, e.g. {1, 0, 255} gives "01-00-FF".
                Application.RunOnMainThread(() => MainPage.AddTip(logicModule.Name + (state == null ? " -" : " " + BitConverter.ToString(state))));
            }) { IsBackground = true }.Start();
        }
        //  Outside the User page a tap shows or hides the module: its Visible setting in UserConfig.DeviceSetting, keyed by its path
        private void PlanControlSetting(Room configRoom, ILogicModule logicModule)
        {
            // Plan pages share the toggle behaviour of other non-User pages.
            OtherControlSetting(configRoom, logicModule);
        }
        private void OtherControlSetting(Room configRoom, ILogicModule logicModule)
        {
            var key = logicModule.FileFolderPath + "\\" + logicModule.FileName;
            // A path with no setting yet gets a fresh DeviceSettingInfo stored under it before the
            // flip, so its first state is that type's default Visible value.
            if (!UserConfig.Instance.DeviceSetting.TryGetValue(key, out var setting))
                UserConfig.Instance.DeviceSetting[key] = setting = new UserConfig.DeviceSettingInfo();
            // Each tap flips Visible, so two taps restore the previous state.
            setting.Visible = !setting.Visible;
            // Saves after every toggle, so the change is kept even if the page is left at once.
            UserConfig.Instance.SaveUserConfig();
        }
    }
}
