/*
 * Builds a full-screen page for editing which gateway devices belong to one scene, and a dialog
 * for picking those devices. The page shows the scene's current devices in a scrolling list
 * (loadDevices draws one row per device through scenedevicelistview). The "add device" dialog
 * lists the gateway's known devices in gateWay.Commons, optionally filtered by device type,
 * through deviceListView. Ticking a checkbox there changes scene.deviceList at once. When the
 * gateway list is empty, it is first filled from a cached file or rebuilt by refreshDeviceList.
 * That method parses device JSON on a background task and then calls back on the main thread. Show
 * must run before any other member, because it sets the gateWay, scene and
 * middleVerticalScrolViewLayout fields they all read.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text;
using System.Threading.Tasks;
using Shared;
using Shared.IO;
using Shared.SimpleControl.Phone;
using Shared.SimpleControl;
using Shared.SimpleControl.R;

namespace SuperGateWay
{
    /// <summary>
    /// Page control that owns the whole layout. Its three fields are set once in Show and shared by
    /// every handler and helper below.
    /// </summary>
    class GatewayAddDevice:FrameLayout
    {
        /// <summary>
        /// Gateway whose Commons list is the pool of devices the dialog offers, and which is saved
        /// when the page is left or the pool is rebuilt.
        /// </summary>
        GateWay gateWay;
        /// <summary>
        /// Scene being edited. Its deviceList is changed in place by checkbox clicks, delete
        /// buttons and the dialog's cancel restore.
        /// </summary>
        Scene scene;
        /// <summary>
        /// Scrolling area that holds the scene's device rows. loadDevices empties and refills it,
        /// and scenedevicelistview appends to it.
        /// </summary>
        VerticalScrolViewLayout middleVerticalScrolViewLayout;
        /// <summary>
        /// Builds the page top to bottom and loads the scene rows. The action callback is run only
        /// when the back button is released.
        /// </summary>
        public void Show(GateWay superGateWay, Scene superGateWayScene,Action action) 
        {
            this.gateWay = superGateWay;
            this.scene = superGateWayScene;
            // A 36-unit status strip, which is why the top bar below starts at Y = 36.
            this.AddChidren(new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor=0xFF2F2F2F
                
            });
            FrameLayout topFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Width = LayoutParams.MatchParent,
                Y = Application.GetRealHeight(36),
                BackgroundColor = 0xFF2F2F2F
                
            };
            AddChidren(topFrameLayout);
            Button backButton = new Button()
            {
                X = Application.GetRealWidth(0),
                Height = Application.GetRealHeight(100),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.Left
            };
            // Leaving the page detaches it first, then runs the caller's callback, then persists
            // the gateway under the scene-list key.
            backButton.MouseUpEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
                action.Invoke();
                gateWay.save("SceneListFilePath");
            };

            topFrameLayout.AddChidren(backButton);
            Button textButton = new Button()
            {
                X = Application.GetRealWidth(20) + backButton.Right,
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(400),
                Text = superGateWayScene.name,
                Gravity = Gravity.Left,
                TextAlignment = TextAlignment.MiddleLeft
            };
            topFrameLayout.AddChidren(textButton);
            Button editorButton = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
                Gravity = Gravity.Left,
                X = Application.GetRealWidth(50) + textButton.Right,
            };
            topFrameLayout.AddChidren(editorButton);
            editorButton.MouseUpEventHandler += (sender, e) =>
            {
                // Opens the editor for the scene's base details. The callback copies the scene's
                // possibly changed name back into the title button.
                ScenePhoneMethod.AddOrUpdataSuperGateWaySceneBaseMassage(superGateWay, superGateWayScene, () =>
                {
                    textButton.Text = superGateWayScene.name;
                });
            };
            FrameLayout titleFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(80),
                BackgroundColor = 0xFF000000,
                Y = topFrameLayout.Bottom
            };
            AddChidren(titleFrameLayout);
            Button titleButton = new Button()
            {
                Height = Application.GetRealHeight(80),
                X = Application.GetRealWidth(30),
                Text = Language.StringByID(MyInternationalizationString.DeviceList),
                TextAlignment = TextAlignment.MiddleLeft,

            };
            titleFrameLayout.AddChidren(titleButton);

            // Vertical layout adds up to 36 + 100 + 80 + 818 + 100 = 1134 real-height units, with
            // the bottom bar placed directly under this list.
            this.middleVerticalScrolViewLayout = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(818),
                Y = titleFrameLayout.Bottom,
                BackgroundColor = 0xFF2F2F2F
            };
            AddChidren(middleVerticalScrolViewLayout);
            // The gateway device pool must be filled before rows are drawn, because
            // scenedevicelistview looks up each scene device in gateWay.Commons for its displayed
            // name and functions. An empty scene needs no lookup, and a non-empty pool is used as
            // is.
            if (scene.deviceList.Count == 0)
            {
                this.loadDevices();
            }
            else  if (gateWay.Commons.Count == 0) 
            {
                // The cached device pool is read as UTF-8 JSON. If it deserializes to null, the
                // pool is rebuilt from the device files instead.
                string CommonListString = Encoding.UTF8.GetString(FileUtils.ReadFile("DeviceListFilePath"));
                List<SuperGateWayCommon> common = JsonConvert.DeserializeObject<List<SuperGateWayCommon>>(CommonListString);
                // The loading indicator started here is hidden in both branches below, just before
                // the rows are drawn.
                MainPage.Loading.Start();
                if (common == null)
                {
                    // The refresh completes asynchronously, so the rows are drawn only inside its
                    // callback, on the main thread.
                    this.refreshDeviceList(() =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                            loadDevices();
                            
                        });
                    });
                }
                else
                {
                    // The pool is replaced with the list read from the cache file, after which the
                    // rows are drawn on the main thread.
                    gateWay.Commons.Clear();
                    gateWay.Commons = common;
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                        this.loadDevices();
                    });
                }
            }
            else
            {
                this.loadDevices();
            }

            // Bottom bar holding the add button, positioned from the scroll list's bottom edge.
            FrameLayout bottomFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                BackgroundColor = 0xFF2F2F2F,
                Y = middleVerticalScrolViewLayout.Bottom
            };
            AddChidren(bottomFrameLayout);
            Button addNewDeviceBtn = new Button()
            {
                TextAlignment = TextAlignment.MiddleCenter,
                TextID = MyInternationalizationString.AddNewDevice
            };
            bottomFrameLayout.AddChidren(addNewDeviceBtn);
            // A 2-unit divider line drawn at the top of the bottom bar.
            Button ButtomLineBackgroundColor = new Button()
            {
                BackgroundColor = 0xFFD7D7D7,
                Height=Application.GetRealHeight(2)
            };
            bottomFrameLayout.AddChidren(ButtomLineBackgroundColor);
            // Each release builds a new picker dialog from scratch, so no state carries over
            // between openings except the scene's own deviceList.
            addNewDeviceBtn.MouseUpEventHandler += (sender, e) =>
            {
                // Dialog is 480 by 720 real units; the confirm/cancel footer below is positioned
                // from this height.
                Dialog deviceListDialog = new Dialog()
                {
                    BackgroundColor = 0xFFF5F6F7,
                    Width = Application.GetRealWidth(480),
                    Height = Application.GetRealHeight(720)
                };
                FrameLayout handFrameLayout = new FrameLayout()
                {
                    Width = deviceListDialog.Width,
                    BackgroundColor = 0xFF484848,
                    Height = Application.GetRealHeight(80)
                };
                deviceListDialog.AddChidren(handFrameLayout);
                Button handName = new Button()
                {
                    Width = deviceListDialog.Width,
                    TextAlignment = TextAlignment.MiddleCenter,
                    TextID = MyInternationalizationString.AddNewDevice
                };
                handFrameLayout.AddChidren(handName);
                // Search button that rebuilds the device pool from the device files, as wired
                // further down.
                Button seekDeviceBtn = new Button()
                {
                    Width = Application.GetMinRealAverage(60),
                    Height = Application.GetMinRealAverage(80),
                    X = Application.GetRealWidth(380),
                    Gravity = Gravity.Left,
                    UnSelectedImagePath = "MusicIcon/seekdevice.png"
                };
                handFrameLayout.AddChidren(seekDeviceBtn);

                FrameLayout heFrameLayout = new FrameLayout()
                {
                    Width = deviceListDialog.Width,
                    Height = Application.GetRealHeight(70),
                    Y = handName.Height,
                    BackgroundColor = 0xFF000000
                };
                deviceListDialog.AddChidren(heFrameLayout);
                // Icon, text and arrow in this header show the current type filter. Tapping any of
                // them opens the type menu.
                Button btnEquipmentIcon = new Button()
                {
                    Width = Application.GetRealHeight(65),
                    Height = Application.GetRealHeight(65),
                    UnSelectedImagePath = "Item/PointBig.png",
                    X = Application.GetRealWidth(10),
                    Gravity = Gravity.Left
                };
                heFrameLayout.AddChidren(btnEquipmentIcon);

                Button btnEquipmentType = new Button()
                {
                    Width = Application.GetRealHeight(460),
                    Height = Application.GetRealHeight(70),
                    X = Application.GetRealWidth(20) + btnEquipmentIcon.Right,
                    TextAlignment = TextAlignment.MiddleLeft,
                    Text = Language.StringByID(MyInternationalizationString.All)
                };
                heFrameLayout.AddChidren(btnEquipmentType);

                Button btnDrodIcon = new Button()
                {
                    Width = Application.GetRealWidth(47),
                    Height = Application.GetRealHeight(46),
                    Gravity = Gravity.Left,
                    X = Application.GetRealWidth(380),
                    UnSelectedImagePath = "Item/Down.png",
                    SelectedImagePath = "Item/DownSelected.png",
                };
                heFrameLayout.AddChidren(btnDrodIcon);
                // Selected arrow means the list area shows devices; deviceIconAction clears it
                // while the type menu is shown.
                btnDrodIcon.IsSelected = true;

                
                // Single scroll area reused for two contents: the device checklist or the type
                // menu.
                VerticalScrolViewLayout deviceList = new VerticalScrolViewLayout()
                {
                    Height = Application.GetRealHeight(490),
                    Width = Application.GetRealWidth(500),
                    Y = heFrameLayout.Bottom
                };
                deviceListDialog.AddChidren(deviceList);


                // A re-scan resets the filter header to "All" and empties the list. Then it
                // rebuilds gateWay.Commons from the device files and shows every device once the
                // callback returns on the main thread.
                seekDeviceBtn.MouseUpEventHandler += (sender1, e1) =>
                {
                    btnDrodIcon.IsSelected = true;
                    btnEquipmentIcon.UnSelectedImagePath = "Item/PointBig.png";
                    btnEquipmentType.Text = Language.StringByID(MyInternationalizationString.All);
                    deviceList.RemoveAll();

                    MainPage.Loading.Start();
                    this.refreshDeviceList(() =>
                        {
                            Application.RunOnMainThread(() =>
                            {
                                MainPage.Loading.Hide();
                                deviceListView(deviceList, new List<DeviceType>());
                            });
                        });
                };

                // Replaces the list contents with a menu of device type names on a darker
                // background. The three header controls share this one handler.
                EventHandler<MouseEventArgs> deviceIconAction = (sender12, e12) =>
                {
                    btnDrodIcon.IsSelected = false;
                    deviceList.BackgroundColor = 0xFF484848;
                    deviceList.RemoveAll();

                    // Display names in menu order. The first entry, "All", maps to an empty filter
                    // in ClickBlock.
                    List<string> deviceTypeList = new List<string>();
                    deviceTypeList.Add(Language.StringByID(MyInternationalizationString.All));
                    deviceTypeList.Add(Language.StringByID(MyInternationalizationString.Lights));
                    deviceTypeList.Add(Language.StringByID(MyInternationalizationString.Curtains));
                    deviceTypeList.Add(Language.StringByID(MyInternationalizationString.AC));
                    deviceTypeList.Add(Language.StringByID(MyInternationalizationString.MusicModel));
                    deviceTypeList.Add(Language.StringByID(MyInternationalizationString.FoolHeat));
                    deviceTypeList.Add(Language.StringByID(MyInternationalizationString.ReshAirRead));
                    deviceTypeList.Add(Language.StringByID(MyInternationalizationString.Button));
                    deviceTypeList.Add(Language.StringByID(MyInternationalizationString.Sensor));
                    deviceTypeList.Add(Language.StringByID(MyInternationalizationString.DoorLock));
                    deviceTypeList.Add(Language.StringByID(MyInternationalizationString.DryContactPanel));

                    foreach (string typename in deviceTypeList)
                    {
                        RowLayout deviceTypeLayout = new RowLayout()
                        {
                            Height = Application.GetRealHeight(80)
                        };
                        deviceList.AddChidren(deviceTypeLayout);
                        Button typeIconButton = new Button()
                        {
                            Width = Application.GetRealHeight(65),
                            Height = Application.GetRealHeight(65),
                            UnSelectedImagePath = "Item/PointBig.png",
                            X = Application.GetRealWidth(10),
                            Gravity = Gravity.Left
                        };
                        deviceTypeLayout.AddChidren(typeIconButton);

                        Button typeButton = new Button()
                        {
                            Gravity = Gravity.Left,
                            TextAlignment = TextAlignment.MiddleLeft,
                            X = Application.GetRealWidth(70),
                            SelectedBackgroundColor = 0xFFE9652D,
                            Text = typename
                        };
                        deviceTypeLayout.AddChidren(typeButton);
                        // Maps the tapped display name back to a filter by comparing it with the
                        // same localized strings. For example, Lights gives [LightDimming,
                        // LightSwitch] and the light icon. "All" reaches the else branch with an
                        // empty list, which deviceListView treats as no filter.
                        EventHandler<MouseEventArgs> ClickBlock = (sender33, e33) =>
                        {
                            btnDrodIcon.IsSelected = true;
                            deviceList.BackgroundColor = 0xFFD7D7D7;
                            btnEquipmentType.Text = typename;

                            List<DeviceType> deviceTypes = new List<DeviceType>();
                            if (typename == Language.StringByID(MyInternationalizationString.Lights))
                            {
                                btnEquipmentIcon.UnSelectedImagePath = "Item/Light.png";
                                deviceTypes.Add(DeviceType.LightDimming);
                                deviceTypes.Add(DeviceType.LightSwitch);

                            }
                            else if (typename == Language.StringByID(MyInternationalizationString.Curtains))
                            {
                                btnEquipmentIcon.UnSelectedImagePath = "Curtain/Curtain.png";
                                deviceTypes.Add(DeviceType.CurtainModel);
                                deviceTypes.Add(DeviceType.CurtainRoller);
                            }
                            else if (typename == Language.StringByID(MyInternationalizationString.AC))
                            {
                                btnEquipmentIcon.UnSelectedImagePath = "AC/AC.png";
                                deviceTypes.Add(DeviceType.HVAC);
                            }
                            else if (typename == Language.StringByID(MyInternationalizationString.MusicModel))
                            {
                                btnEquipmentIcon.UnSelectedImagePath = "Item/Music.png";
                                deviceTypes.Add(DeviceType.MusicModel);
                            }
                            else if (typename == Language.StringByID(MyInternationalizationString.FoolHeat))
                            {
                                btnEquipmentIcon.UnSelectedImagePath = "FH/FH_Heat.png";
                                deviceTypes.Add(DeviceType.FoolHeat);
                            }
                            else if (typename == Language.StringByID(MyInternationalizationString.Button))
                            {
                                btnEquipmentIcon.UnSelectedImagePath = "Item/Panel.png";
                                deviceTypes.Add(DeviceType.MechanicalSwitch);
                                deviceTypes.Add(DeviceType.AutomaticSwitch);
                            }
                            else if (typename == Language.StringByID(MyInternationalizationString.ReshAirRead))
                            {
                                btnEquipmentIcon.UnSelectedImagePath = "FreshAir/FreshAir.png";
                                deviceTypes.Add(DeviceType.FreshAir);
                            }
                            else if (typename == Language.StringByID(MyInternationalizationString.Sensor))
                            {
                                btnEquipmentIcon.UnSelectedImagePath = "Sensor/Sensor.png";
                                deviceTypes.Add(DeviceType.Sensor);
                            }

                            else if (typename == Language.StringByID(MyInternationalizationString.DoorLock))
                            {
                                deviceTypes.Add(DeviceType.DoorLock);
                                btnEquipmentIcon.UnSelectedImagePath = "DoorLockPic/doorLockHomePage.png";
                            }
                            else if (typename == Language.StringByID(MyInternationalizationString.DryContactPanel))
                            {
                                btnEquipmentIcon.UnSelectedImagePath = "Item/DryContact.png";
                                deviceTypes.Add(DeviceType.DryContact);
                            }
                            else
                            {
                                btnEquipmentIcon.UnSelectedImagePath = "Item/PointBig.png";
                            }
                            // Redraws the device checklist in place of the type menu, filtered to
                            // the chosen types.
                            this.deviceListView(deviceList, deviceTypes);
                            
                        };
                        // The same handler goes on the row and both of its buttons, so a tap
                        // anywhere on the row selects that type.
                        deviceTypeLayout.MouseUpEventHandler += ClickBlock;
                        typeIconButton.MouseUpEventHandler += ClickBlock;
                        typeButton.MouseUpEventHandler += ClickBlock;

                    }

                };
                btnDrodIcon.MouseUpEventHandler += deviceIconAction;
                btnEquipmentType.MouseUpEventHandler += deviceIconAction;
                btnEquipmentIcon.MouseUpEventHandler += deviceIconAction;

                // Footer Y is the dialog height minus its own 80 units, which keeps it flush with
                // the dialog's bottom edge.
                FrameLayout ensurebackFrameLayout = new FrameLayout()
                {
                    Width = LayoutParams.MatchParent,
                    Height = Application.GetRealHeight(80),
                    BackgroundColor = 0xF0121212,
                    Y = deviceListDialog.Height - Application.GetRealHeight(80)
                };
                deviceListDialog.AddChidren(ensurebackFrameLayout);
                Button cancelButton = new Button()
                {
                    Width = Application.GetRealWidth(240),
                    TextAlignment = TextAlignment.MiddleCenter,
                    TextID = MyInternationalizationString.Cancel
                };
                ensurebackFrameLayout.AddChidren(cancelButton);

                // Snapshot of the scene's devices taken when the dialog opens. Checkbox clicks
                // change scene.deviceList directly, so cancel restores it from this copy of the
                // element references.
                List<SuperGateWayCommon> targetList = new List<SuperGateWayCommon>();
                targetList.AddRange(scene.deviceList.ToArray());
                // Cancel closes the dialog and puts the scene's device list back as it was when
                // the dialog opened, discarding every checkbox change.
                cancelButton.MouseUpEventHandler += (sender1, e1) =>
                {
                    deviceListDialog.Close();
                    this.scene.deviceList.Clear();
                    this.scene.deviceList.AddRange(targetList.ToArray());
                };
                Button lineButton = new Button()
                {
                    Width = 1,
                    BackgroundColor = 0xF0313131,
                    X = cancelButton.Right
                };
                ensurebackFrameLayout.AddChidren(lineButton);
                Button ensureButton = new Button()
                {
                    Width = Application.GetRealWidth(240),
                    X = lineButton.Right,
                    TextAlignment = TextAlignment.MiddleCenter,
                    TextID = MyInternationalizationString.confirm,
                    Radius = 1
                };
                ensurebackFrameLayout.AddChidren(ensureButton);
                // Confirm keeps the edits already made to scene.deviceList, redraws the page rows
                // and sends the changed scene through Control.ModifyScene with an empty callback.
                ensureButton.MouseUpEventHandler += (sender11, e11) =>
                {
                    deviceListDialog.Close();
                    this.loadDevices();
                    Control.ModifyScene(scene, (obj) => { });
                };
                deviceListDialog.Show();
                // The dialog first shows every pool device unfiltered, with checkboxes preset from
                // the scene's current members.
                this.deviceListView(deviceList, new List<DeviceType>());

            };
        }

        /// <summary>
        /// Redraws the scene rows from scene.deviceList, choosing an icon by device type. A type
        /// not named in the switch gets no row, though it stays in the scene.
        /// </summary>
        void loadDevices()
        {
            middleVerticalScrolViewLayout.RemoveAll();
            foreach (SuperGateWayCommon common in scene.deviceList)
            {
                switch (common.Type)
                {
                    case DeviceType.LightSwitch:
                        this.scenedevicelistview(common, "Item/Light.png");
                        break;
                    case DeviceType.LightDimming:
                        this.scenedevicelistview(common, "Item/Light.png");
                        break;
                    case DeviceType.CurtainModel:
                        this.scenedevicelistview(common, "Curtain/Curtain.png");
                        break;
                    case DeviceType.CurtainRoller:
                        this.scenedevicelistview(common, "Curtain/Curtain.png");
                        break;
                    case DeviceType.HVAC:
                        this.scenedevicelistview(common, "AC/AC.png");
                        break;
                    case DeviceType.MechanicalSwitch:
                        this.scenedevicelistview(common, "Item/Panel.png");
                        break;
                    case DeviceType.AutomaticSwitch:
                        this.scenedevicelistview(common, "Item/Panel.png");
                        break;
                    case DeviceType.FreshAir:
                        this.scenedevicelistview(common, "FreshAir/FreshAir.png");
                        break;
                    case DeviceType.FoolHeat:
                        this.scenedevicelistview(common, "FH/FH_Heat.png");
                        break;
                    case DeviceType.DryContact:
                        this.scenedevicelistview(common, "Item/DryContact.png");
                        break;
                    case DeviceType.DoorLock:
                        this.scenedevicelistview(common, "DoorLockPic/doorLockHomePage.png");
                        break;
                    case DeviceType.Sensor:
                        this.scenedevicelistview(common, "Sensor/Sensor.png");
                        break;
                    case DeviceType.MusicModel:
                        this.scenedevicelistview(common, "Item/Music.png");
                        break;
                }
            }
        }
        /// <summary>
        /// Rebuilds gateWay.Commons from every device file on a background task. The pool is
        /// cleared on the calling thread before the task starts, so it is empty while the rebuild
        /// runs. The finally block always posts the callback to the main thread, including on early
        /// return or failure.
        /// </summary>
        async void refreshDeviceList(Action action)
        {
            gateWay.Commons.Clear();
            await Task.Run(() =>
            {
                try
                {
                    List<string> DeviceUidList = Control.GetDevicesUidList();
                    // With no device list, the task returns with an empty pool. The finally below
                    // still runs the callback.
                    if (DeviceUidList == null)
                    {
                        return;
                    }
                    foreach (string fileuid in DeviceUidList)
                    {
                        // A device file that fails to load or parse is skipped, and the rest
                        // still load.
                        try
                        {
                            // Device IDs come from file names, so the ".json" suffix is removed
                            // before the device's JSON is fetched.
                            string jsonString = Control.GetDeviceByUID(fileuid.Replace(".json", ""));
                            if (jsonString != null)
                            {
                                SuperCommon superCommon = JsonConvert.DeserializeObject<SuperCommon>(jsonString);
                                if (superCommon != null)
                                {
                                    // Each object's "function" entry holds a JSON array of
                                    // Function items. It is turned back into a string and parsed a
                                    // second time.
                                    foreach (Dictionary<string, object> item in superCommon.objects)
                                    {
                                        string superFunctionList = item.ContainsKey("function") ? item["function"]?.ToString() : null;
                                        if (superFunctionList != null)
                                        {
                                            List<Function> functionList = JsonConvert.DeserializeObject<List<Function>>(superFunctionList);
                                            if (functionList != null)
                                            {
                                                foreach (Function function in functionList)
                                                {
                                                    // Each function is resolved to a device through its
                                                    // sid and the gateway. A null result skips the
                                                    // function.
                                                    SuperGateWayCommon device = SuperCommon.GetCommon(function.sid, this.gateWay);
                                                    if (device != null)
                                                    {
                                                        // Devices are unique by Type plus CommonLoopID. Only
                                                        // the first match is added to the pool and named
                                                        // from the object's "name" entry, falling back to an
                                                        // empty string.
                                                        if (gateWay.Commons.Find((c) => { return c.Type == device.Type && c.CommonLoopID == device.CommonLoopID; }) == null)
                                                        {
                                                            gateWay.Commons.Add(device);
                                                            if (item.ContainsKey("name") && item["name"] != null)
                                                            {
                                                                device.Name = item["name"]?.ToString();
                                                            }
                                                            else
                                                            {
                                                                device.Name = "";
                                                            }
                                                            // The pool is saved after each newly added device as
                                                            // well as once after the loop, so a partial pool is
                                                            // already on disk if a later step fails.
                                                            gateWay.save("DeviceListFilePath");
                                                        }
                                                        if (function.sid != null)
                                                        {
                                                            // A function is appended only when its sid is set.
                                                            device.functions.Add(function);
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
                    // Final save of the complete pool under the device-list key that Show reads
                    // back from.
                    gateWay.save("DeviceListFilePath");
                }
                catch
                {
                    return;
                }
                finally
                {
                    Application.RunOnMainThread(() =>
                        {
                            action.Invoke();
                        });
                }
            });
        }
        /// <summary>
        /// Redraws the dialog list with one checkbox row per pool device whose type is in
        /// deviceType; an empty deviceType shows all. Rows are matched to scene members by Type
        /// plus CommonLoopID, not by reference.
        /// </summary>
        void deviceListView(VerticalScrolViewLayout deviceListViewv, List<DeviceType> deviceType)
        {
            deviceListViewv.RemoveAll();
            deviceListViewv.BackgroundColor = 0xFFD7D7D7;
            foreach (SuperGateWayCommon common in gateWay.Commons)
            {
                if (deviceType.Count == 0 || deviceType.Contains(common.Type))
                {
                    RowLayout deviceTypeRow = new RowLayout()
                    {
                        Height = Application.GetRealHeight(80)
                    };
                    deviceListViewv.AddChidren(deviceTypeRow);
                    Button IconButton = new Button()
                    {
                        Width = Application.GetRealHeight(65),
                        Height = Application.GetRealHeight(65),
                        UnSelectedImagePath = "Item/PointBig.png",
                        X = Application.GetRealWidth(10),
                        Gravity = Gravity.Left
                    };
                    deviceTypeRow.AddChidren(IconButton);
                    Button nameButton = new Button()
                    {
                        Gravity = Gravity.Left,
                        TextAlignment = TextAlignment.MiddleLeft,
                        X = Application.GetRealWidth(70),
                        Width = Application.GetRealWidth(300),
                        TextColor = 0xFF121212,
                        Text = common.Name
                    };
                    deviceTypeRow.AddChidren(nameButton);
                    Button btnCheck = new Button()
                    {
                        Width = Application.GetRealWidth(60),
                        Height = Application.GetRealHeight(59),
                        Gravity = Gravity.Left,
                        X = Application.GetRealWidth(380),
                        SelectedImagePath = "Light/CheckOn.png",
                        UnSelectedImagePath = "Light/Check.png"
                    };
                    deviceTypeRow.AddChidren(btnCheck);
                    // The checkbox starts ticked when the scene already holds a device with the
                    // same Type and CommonLoopID.
                    if (scene.deviceList.Find((obj) => { return obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID; }) != null)
                    {
                        btnCheck.IsSelected = true;
                    }
                    // Shared by the row and all three of its buttons. It flips the checkbox first
                    // and then acts on the new state.
                    EventHandler<MouseEventArgs> ClickBlock = (sender1, e1) =>
                    {
                        btnCheck.IsSelected = !btnCheck.IsSelected;
                        if (btnCheck.IsSelected)
                        {
                            if (this.scene.deviceList.Find((obj) => { return obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID; }) == null)
                            {
                                // The pool's own object is added to the scene, and only when no
                                // entry with the same key is present, which avoids duplicates.
                                this.scene.deviceList.Add(common);
                            }
                        }
                        else
                        {
                            // Unticking removes every scene entry with this Type and CommonLoopID,
                            // not just one.
                            this.scene.deviceList.RemoveAll((obj) => { return obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID; });
                        }

                    };
                    deviceTypeRow.MouseUpEventHandler += ClickBlock;
                    IconButton.MouseUpEventHandler += ClickBlock;
                    nameButton.MouseUpEventHandler += ClickBlock;
                    btnCheck.MouseUpEventHandler += ClickBlock;
                }

            }
        }
        /// <summary>
        /// Adds one scene device row to the page list, with a red delete button as the row's right
        /// view. Tapping the row opens the device's detail page.
        /// </summary>
        void scenedevicelistview(SuperGateWayCommon common, string iconfilepath)
        {
            RowLayout row = new RowLayout()
            {
                Height = Application.GetRealHeight(93)
            };
            middleVerticalScrolViewLayout.AddChidren(row);
            Button deletebutton = new Button()
            {
                TextID = MyInternationalizationString.Musicdel,
                BackgroundColor = 0xFFFF0000
            };
            row.AddRightView(deletebutton);
            // Presence is checked by Type and CommonLoopID. The removal passes the same object
            // that built this row, after which the row is detached and the scene is sent through
            // Control.ModifyScene.
            deletebutton.MouseUpEventHandler += (sender, e) =>
            {
                if (scene.deviceList.Find((c) => { return c.Type == common.Type && c.CommonLoopID == common.CommonLoopID; }) != null)
                {
                    scene.deviceList.Remove(common);
                    row.RemoveFromParent();
                    Control.ModifyScene(scene, (obj) => { });
                }
            };
            Button iconbtn = new Button()
            {
                Width = Application.GetRealHeight(43),
                Height = Application.GetRealHeight(43),
                X = Application.GetRealWidth(30),
                UnSelectedImagePath = iconfilepath,
                Gravity = Gravity.Left
            };
            row.AddChidren(iconbtn);
            // Matching pool entry, used below to prefer the gateway's name and functions over the
            // scene's stored copy.
            SuperGateWayCommon gatewayCommon = this.gateWay.Commons.Find((obj) => { return obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID; });
            Button btnName = new Button()
            {
                Width = Application.GetRealWidth(342),
                Height = LayoutParams.MatchParent,
                Text = common.Name == null ? "unkown" : common.Name,
                TextAlignment = TextAlignment.MiddleLeft,
                X = iconbtn.X + iconbtn.Width + Application.GetRealWidth(10)
            };
            row.AddChidren(btnName);
            if (gatewayCommon != null && gatewayCommon.Name != null)
            {
                btnName.Text = gatewayCommon.Name;
                // The scene entry takes the pool entry's function list object, so later changes
                // through either reference affect both.
                common.functions = gatewayCommon.functions;
            }
            Button btnchev = new Button()
            {
                Width = Application.GetRealWidth(28),
                Height = Application.GetRealHeight(40),
                Gravity = Gravity.Left,
                X = Application.GetRealWidth(580),
                UnSelectedImagePath = "Item/Right.png",
                SelectedImagePath = "Item/RightSelected.png"
            };
            row.AddChidren(btnchev);
            // The detail page gets the name currently shown, which may be the pool name rather
            // than common.Name.
            EventHandler<MouseEventArgs> ClickBlock = (sender, e) =>
            {
                new DeviceIfonChangedataPage().Show(scene, common, btnName.Text);
            };
            row.MouseUpEventHandler += ClickBlock;
            iconbtn.MouseUpEventHandler += ClickBlock;
            btnName.MouseUpEventHandler += ClickBlock;
            btnchev.MouseUpEventHandler += ClickBlock;
        }
    }
}
