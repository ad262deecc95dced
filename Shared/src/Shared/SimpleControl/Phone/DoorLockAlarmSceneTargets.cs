/*
 * Shows a full-screen page that binds one of a door lock's alarm types to a scene, and sends that
 * binding to the lock when the user picks a scene. The constructor turns a tab index into an alarm
 * type value, and DoorLockAlarmSceneShow then draws a header, a one-row area for the currently
 * bound scene, and a scrolling list of every readable scene. The bound scene is looked up in the
 * lock's DictionaryList under a key built from the alarm type. Tapping a row checks the scene,
 * highlights the row, and on a background task sends logic-module entries to the lock through
 * sceneControl, which stores the new binding when the lock accepts it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl.R;
using System.Threading.Tasks;
using System.Text;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Page for one alarm type of one lock. The constructor and DoorLockAlarmSceneShow must receive
    /// the same index: the constructor uses it to pick the alarm type that is sent and used as a
    /// key, and the show method uses it only to pick the title text.
    /// </summary>
    public class DoorLockAlarmSceneTargets : FrameLayout
    {
        /// <summary>
        /// Fallback text for the bound-scene row. It is used when the lock has no scene stored for
        /// this alarm type, or when the stored scene file does not load.
        /// </summary>
        public string SceneName = Language.StringByID(MyInternationalizationString.NotConfigured);
        /// <summary>
        /// Lock whose DictionaryList holds the alarm-to-scene bindings. sceneControl saves this
        /// same lock object after a binding changes.
        /// </summary>
        DoorLock doorLock;
        /// <summary>
        /// Alarm type value chosen by the constructor. It goes into the DictionaryList key, for
        /// example a value of 5 gives "002_005", and into byte 2 of every command sent to the lock.
        /// </summary>
        int sceneType;
        /// <summary>
        /// Text button in the bound-scene area. It is created in DoorLockAlarmSceneShow and renamed
        /// by the row click handler, so the show method must run before any row can be tapped.
        /// </summary>
        Button btnEditedName;
        public DoorLockAlarmSceneTargets(DoorLock door_Lock, int currentTypeIndex)
        {
            // Indices 0 to 5 each map to one AlarmType. Any other index matches no branch and
            // leaves sceneType at its default of 0.
            BackgroundColor = SkinStyle.Current.MainColor;
            doorLock = door_Lock;
            if (currentTypeIndex == 0) sceneType = (int)AlarmType.HIJACK_ALARM;
            else if (currentTypeIndex == 1) sceneType = (int)AlarmType.DOOR_OPEN_ALARM;
            else if (currentTypeIndex == 2)
                sceneType = (int)AlarmType.LOW_VOLATE_ALARM;
            else if (currentTypeIndex == 3)
                sceneType = (int)AlarmType.PIN_INCORRECT_ALARM;
            else if (currentTypeIndex == 4)
                sceneType = (int)AlarmType.KEY_UNLOCK_ALARM;
            else if (currentTypeIndex == 5)
                sceneType = (int)AlarmType.VIBRATION_ALARM;

        }
        /// <summary>
        /// 显示网关情景
        /// </summary>
        public void DoorLockAlarmSceneShow(int currentTypeIndex)
        {
            //顶部界面
            FrameLayout topLayout = new FrameLayout
            {
                Height = Application.GetRealHeight(130),
                BackgroundColor = 0xff1e1f20,
            };
            // The header goes in first at the top. The rows below are placed by chaining their Y
            // to the Bottom of the view above them.
            AddChidren(topLayout);
            Button TypeNameButton = new Button
            {
                TextAlignment = TextAlignment.Center,
                TextSize = 19,
                Y = Application.GetRealHeight(10)
            };
            // The title is picked with the same index order the constructor uses, from hijack (0)
            // through tamper (5). Any other index leaves the title without text.
            topLayout.AddChidren(TypeNameButton);
            if (currentTypeIndex == 0)
            {
                TypeNameButton.TextID = MyInternationalizationString.HijackAlarm;
            }
            else if (currentTypeIndex == 1)
            {
                TypeNameButton.TextID = MyInternationalizationString.DoorUncloseAlarm;
            }
            else if (currentTypeIndex == 2)
            {
                TypeNameButton.TextID = MyInternationalizationString.LowVoltageAlarm;
            }
            else if (currentTypeIndex == 3)
            {
                TypeNameButton.TextID = MyInternationalizationString.ErrorAlarm;
            }
            else if (currentTypeIndex == 4)
            {
                TypeNameButton.TextID = MyInternationalizationString.KeyUnlockAlarm;
            }
            else if (currentTypeIndex == 5)
            {
                TypeNameButton.TextID = MyInternationalizationString.TamperResistantAlarm;
            }

            Button returnBtn = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Y = Application.GetRealHeight(30)
            };
            // The back button only removes this page from its parent. Any binding has already been
            // saved by sceneControl when the lock accepted it.
            topLayout.AddChidren(returnBtn);
            returnBtn.MouseUpEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
            };

            Button GatewaySceneButton = new Button
            {
                Height = Application.GetRealHeight(80),
                TextAlignment = TextAlignment.LeftCenter,
                Y = topLayout.Bottom,
                BackgroundColor = SkinStyle.Current.TitileView,
                TextID = MyInternationalizationString.SceneTriggering
            };
            // Section header above the bound-scene area. Tapping it sets the area back to its
            // fixed one-row height.
            AddChidren(GatewaySceneButton);
            VerticalScrolViewLayout middleVerticalScrolViewLayoutEdited = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(80),
                Y = GatewaySceneButton.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            // Holds a single row that names the scene currently bound to this alarm type.
            AddChidren(middleVerticalScrolViewLayoutEdited);

            
            string gatewayOne = null;
            // Looks up the bound scene's file path under "002_" plus the alarm type padded to
            // three digits. If the key is missing, gatewayOne stays null and the else branch shows
            // SceneName.
            doorLock.DictionaryList.TryGetValue("002_" + sceneType.ToString("000"), out gatewayOne);
            if (gatewayOne != null)
            {
                //先默认第一行为编辑行
                RowLayout rowLayout = new RowLayout
                {
                    Height = Application.GetRealHeight(80),
                    BackgroundColor = SkinStyle.Current.ViewColor
                };
                middleVerticalScrolViewLayoutEdited.AddChidren(rowLayout);

                // A stored path whose scene file no longer loads still gets a row, but it shows
                // the SceneName fallback instead of a name.
                Scene sceneOne = Scene.GetSceneByFilePath(gatewayOne);
                btnEditedName = new Button()
                {
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Center,
                    Text = sceneOne == null ? SceneName : sceneOne.Name,
                };
                rowLayout.AddChidren(btnEditedName);

            }
            else
            {
                // No binding exists, so a plain frame holds the placeholder button in place of a
                // RowLayout.
                FrameLayout frameLayout = new FrameLayout()
                {
                    Height = Application.GetRealHeight(80),
                };
                middleVerticalScrolViewLayoutEdited.AddChidren(frameLayout);
                btnEditedName = new Button()
                {
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Center,
                    Text = SceneName
                };
                frameLayout.AddChidren(btnEditedName);

            }

            GatewaySceneButton.MouseUpEventHandler += (sender, e) =>
            {
                middleVerticalScrolViewLayoutEdited.Height = Application.GetRealHeight(80);

            };
            // Section header for the list of scenes that can be picked. It sits directly under the
            // bound-scene area.
            Button btnReplace = new Button()
            {
                Height = Application.GetRealHeight(80),
                TextAlignment = TextAlignment.LeftCenter,
                BackgroundColor = SkinStyle.Current.TitileView,
                Text = Language.StringByID(MyInternationalizationString.AlternativeScenes),
                Y = middleVerticalScrolViewLayoutEdited.Bottom,
            };

            AddChidren(btnReplace);
            // The list fills what is left of the design height after fixed offsets and the
            // bound-scene area's height are taken away. The button's click handler repeats the
            // same formula to restore this height.
            VerticalScrolViewLayout middleVerticalScrolViewLayout = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - 160) - middleVerticalScrolViewLayoutEdited.Height,
                Y = btnReplace.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            AddChidren(middleVerticalScrolViewLayout);

            btnReplace.MouseUpEventHandler += (sender, e) =>
            {
                middleVerticalScrolViewLayout.Height = Application.GetRealHeight(Application.DesignHeight - 126 - 160) - middleVerticalScrolViewLayoutEdited.Height;

            };
            // Collects candidate scene file paths: global scenes first, then each room's scenes in
            // Room.Lists order. Rooms with an empty or null name are skipped.
            List<string> SceneFilePathList = new List<string>();
            //所有房间场景
            List<string> globalSceneFilePathList = JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(FileUtils.ReadFile(Scene.GlobalSceneFilePath)));
            
            SceneFilePathList.AddRange(globalSceneFilePathList);
            foreach (Room room in Room.Lists)
            {
                if (!string.IsNullOrEmpty(room.Name))
                {
                    SceneFilePathList.AddRange(room.SceneFilePathList);
                }
            }

            // Counts only scenes that produced a row. This keeps each row's number equal to its
            // child position in middleVerticalScrolViewLayout, which the click handler compares
            // against.
            int currentSceneClickIndex = 0;

            foreach (string sceneFilePath in SceneFilePathList)
            {
                // Paths whose scene does not load are skipped without a row and without moving the
                // counter.
                Scene scene = Scene.GetSceneByFilePath(sceneFilePath);
                if (scene != null)
                {
                    RowLayout rowLayout = new RowLayout
                    {
                        Height = Application.GetRealHeight(115),
                        BackgroundImagePath = "DoorLockPic/door_lock_ scene.png"
                    };
                    middleVerticalScrolViewLayout.AddChidren(rowLayout);
                    // Highlights the row whose path equals the bound path. If gatewayOne is null,
                    // no row is highlighted.
                    if (gatewayOne == sceneFilePath)
                    {
                        rowLayout.BackgroundImagePath = "DoorLockPic/door_lock_ scene_on.png";
                    }
                    Button btnRemarkName = new Button
                    {
                        Width = Application.GetRealWidth(420),
                        Height = LayoutParams.MatchParent,
                        Text = scene.Name,
                        TextAlignment = TextAlignment.LeftCenter,
                        X = Application.GetRealWidth(80),
                    };
                    rowLayout.AddChidren(btnRemarkName);
                    // A per-row copy of the counter. Without it, every handler would capture the
                    // shared variable and see its final value after the loop ends.
                    int currentSceneClickIndexTemp = currentSceneClickIndex;
                    // One handler is attached to both the row and its label, so a tap on either
                    // one does the same thing. Each tap reads the scene file again, so it uses the
                    // scene's device list as it is on disk at that moment.
                    EventHandler<MouseEventArgs> rowLayoutMouseUpeventHandler = (sender, e) =>
                    {
                        Scene curtainScene = JsonConvert.DeserializeObject<Scene>(Encoding.UTF8.GetString(FileUtils.ReadFile(sceneFilePath)));
                        //没有设置过设备
                        if (curtainScene.DeviceFilePathList.Count == 0)
                        {
                            new Tip
                            {
                                MaxWidth = 150,
                                Text = Language.StringByID(MyInternationalizationString.EmptyTargetsLeadToControlFailure),
                                Direction = AMPopTipDirection.Up,
                                CloseTime = 4
                            }.Show((View)sender);
                            return;
                        }
                        else
                        {//没有含有逻辑模块
                            // Counts logic-module devices by taking the second
                            // underscore-separated part of each device path. For example, a path
                            // of the form "a_LogicModule_b" gives "LogicModule". Only logic-module
                            // entries ever reach sceneControl, so a scene without one is rejected
                            // here.
                            int logicModuleNumber = 0;
                            foreach (string filePath in curtainScene.DeviceFilePathList)
                            {
                                string deviceName = filePath.Split('_')[1];
                                if (deviceName == DeviceType.LogicModule.ToString())
                                {
                                    logicModuleNumber += 1;
                                }
                            }
                            // With no logic module, a tip is shown and the highlight, the
                            // bound-scene text and the stored binding are all left unchanged.
                            if (logicModuleNumber == 0)
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    new Tip
                                    {
                                        MaxWidth = 150,
                                        Text = Language.StringByID(MyInternationalizationString.PleaseAddLogicModule),
                                        Direction = AMPopTipDirection.Up,
                                        CloseTime = 4
                                    }.Show((View)sender);
                                });
                                return;
                            }
                            //设备状态显示
                            for (int j = 0; j < middleVerticalScrolViewLayout.ChildrenCount; j++)
                            {
                                // Moves the highlight to the tapped row and clears it from every
                                // other row. The bound-scene button takes the new name now, before
                                // the lock has replied.
                                View childrenTemp = middleVerticalScrolViewLayout.GetChildren(j);
                                if (childrenTemp.GetType() == typeof(RowLayout))
                                {
                                    if (currentSceneClickIndexTemp == j)
                                    {
                                        btnEditedName.Text = btnRemarkName.Text;
                                        ((RowLayout)childrenTemp).BackgroundImagePath = "DoorLockPic/door_lock_ scene_on.png";
                                    }
                                    else
                                    {
                                        ((RowLayout)childrenTemp).BackgroundImagePath = "DoorLockPic/door_lock_ scene.png";
                                    }
                                }
                            }
                            //情景控制
                            Task.Run(() =>
                            {
                                // Position of each device within the scene. A device skipped by
                                // continue does not move it forward.
                                int deviceOrder = 0;
                                byte[] sendBytes = new byte[12];
                                foreach (string filePathTemp in curtainScene.DeviceFilePathList)
                                {
                                    // Caps the order at 19, so byte 4 never goes past 19; for
                                    // example, the 25th device is also sent as 19.
                                    if (deviceOrder > 19)
                                    {
                                        deviceOrder = 19;
                                    }

                                    // Bytes 0 to 4 are the same for every device: the lock's loop,
                                    // a fixed 2, the alarm type, the action flag and the device
                                    // order. Bytes 5 and up depend on the device type.
                                    sendBytes[0] = doorLock.PhysicsLoopID;
                                    sendBytes[1] = 2;

                                    sendBytes[2] = (byte)sceneType;
                                    sendBytes[3] = (byte)0;//设备场景预设要执行的动作  0-》执行动作 1-》设置动作
                                    sendBytes[4] = (byte)deviceOrder;

                                    Common deviceCommon = JsonConvert.DeserializeObject<Common>(Encoding.UTF8.GetString(FileUtils.ReadFile(filePathTemp)));
                                    // The device type is the second underscore-separated part of
                                    // the path. The same rule is used by the logic-module count
                                    // above.
                                    string filePathDeviceType = filePathTemp.Split('_')[1];
                                    //调光
                                    if (filePathDeviceType == DeviceType.LightDimming.ToString())
                                    {
                                        LightDimming lightDimming = JsonConvert.DeserializeObject<LightDimming>(Encoding.UTF8.GetString(FileUtils.ReadFile(filePathTemp)));
                                        if (lightDimming == null)
                                        {
                                            continue;
                                        }
                                        // For dimmers, bytes 5 to 11 hold a type code, the device
                                        // address, the target brightness and the delay time split
                                        // into two bytes.
                                        sendBytes[5] = 0x59;
                                        sendBytes[6] = lightDimming.SubnetID;
                                        sendBytes[7] = lightDimming.DeviceID;
                                        sendBytes[8] = lightDimming.LoopID;
                                        sendBytes[9] = lightDimming.CurrentBrightness;
                                        sendBytes[10] = lightDimming.DelayTimeHeight;
                                        sendBytes[11] = lightDimming.DelayTimeLow;
                                    }
                                    //彩灯
                                    else if (filePathDeviceType == DeviceType.LightRGB.ToString())
                                    {
                                        LightLogic lightLogic = JsonConvert.DeserializeObject<LightLogic>(Encoding.UTF8.GetString(FileUtils.ReadFile(filePathTemp)));
                                    }
                                    //LightSwitch
                                    else if (filePathDeviceType == DeviceType.LightSwitch.ToString())
                                    {
                                        LightSwitch lightSwitch = JsonConvert.DeserializeObject<LightSwitch>(Encoding.UTF8.GetString(FileUtils.ReadFile(filePathTemp)));
                                        if (lightSwitch == null)
                                        {
                                            continue;
                                        }
                                        sendBytes[5] = 0x59;
                                        sendBytes[6] = lightSwitch.SubnetID;
                                        sendBytes[7] = lightSwitch.DeviceID;
                                        sendBytes[8] = lightSwitch.LoopID;
                                        sendBytes[9] = lightSwitch.CurrentBrightness;
                                        sendBytes[10] = lightSwitch.DelayTimeHeight;
                                        sendBytes[11] = lightSwitch.DelayTimeLow;

                                    }
                                    //CurtainModel
                                    else if (filePathDeviceType == DeviceType.CurtainModel.ToString())
                                    {
                                        CurtainModel curtainModel = JsonConvert.DeserializeObject<CurtainModel>(Encoding.UTF8.GetString(FileUtils.ReadFile(filePathTemp)));
                                        if (curtainModel == null)
                                        {
                                            continue;
                                        }
                                        // Curtain modules take a type code, the address and loop,
                                        // and their Status as the target in byte 9.
                                        sendBytes[5] = 0x5c;
                                        sendBytes[6] = curtainModel.SubnetID;
                                        sendBytes[7] = curtainModel.DeviceID;
                                        sendBytes[8] = curtainModel.LoopID;
                                        sendBytes[9] = (byte)curtainModel.Status;
                                    }
                                    //CurtainRoller
                                    else if (filePathDeviceType == DeviceType.CurtainRoller.ToString())
                                    {
                                        CurtainRoller curtainRoller = JsonConvert.DeserializeObject<CurtainRoller>(Encoding.UTF8.GetString(FileUtils.ReadFile(filePathTemp)));
                                        if (curtainRoller == null)
                                        {
                                            continue;
                                        }
                                        sendBytes[5] = 0x5c;
                                        sendBytes[6] = curtainRoller.SubnetID;
                                        sendBytes[7] = curtainRoller.DeviceID;
                                        sendBytes[8] = curtainRoller.LoopID;
                                        sendBytes[9] = (byte)curtainRoller.Status;
                                    }
                                    //CurtainTrietex
                                    else if (filePathDeviceType == DeviceType.CurtainTrietex.ToString())
                                    {
                                        CurtainTrietex curtainTrietex = JsonConvert.DeserializeObject<CurtainTrietex>(Encoding.UTF8.GetString(FileUtils.ReadFile(filePathTemp)));
                                        if (curtainTrietex == null)
                                        {
                                            continue;
                                        }
                                        sendBytes[5] = 0x5c;
                                        sendBytes[6] = curtainTrietex.SubnetID;
                                        sendBytes[7] = curtainTrietex.DeviceID;
                                        // This curtain type sends a fixed loop of 1 instead of
                                        // reading a LoopID from the device.
                                        sendBytes[8] = 1;
                                        sendBytes[9] = (byte)curtainTrietex.Status;

                                    }
                                    //HVAC
                                    else if (filePathDeviceType == DeviceType.HVAC.ToString() || filePathDeviceType == DeviceType.ACInfrared.ToString())
                                    {
                                        HVAC hVAC = JsonConvert.DeserializeObject<HVAC>(Encoding.UTF8.GetString(FileUtils.ReadFile(filePathTemp)));
                                        if (hVAC == null)
                                        {
                                            continue;
                                        }
                                    }
                                    //FoolHeat
                                    else if (filePathDeviceType == DeviceType.FoolHeat.ToString())
                                    {

                                    }

                                    else if (filePathDeviceType == DeviceType.FanModule.ToString())
                                    {
                                        FanModule fanModule = JsonConvert.DeserializeObject<FanModule>(Encoding.UTF8.GetString(FileUtils.ReadFile(filePathTemp)));
                                        if (fanModule == null)
                                        {
                                            continue;
                                        }
                                    }
                                    else if (filePathDeviceType == DeviceType.LogicModule.ToString())
                                    {
                                        LogicModule logicModule = JsonConvert.DeserializeObject<LogicModule>(Encoding.UTF8.GetString(FileUtils.ReadFile(filePathTemp)));
                                        if (logicModule == null)
                                        {
                                            continue;
                                        }
                                        // For a logic module, bytes 5 to 9 are its type code, its
                                        // subnet and device, and its area and area scene numbers.
                                        sendBytes[5] = 0x55;
                                        sendBytes[6] = logicModule.SubnetID;
                                        sendBytes[7] = logicModule.DeviceID;
                                        sendBytes[8] = logicModule.AreaID;
                                        sendBytes[9] = logicModule.AreaSceneID;
                                        // Only this branch sends anything. There is one send per
                                        // logic module, and each one blocks the loop until the
                                        // lock replies or the call returns null.
                                        sceneControl(doorLock, sendBytes, btnRemarkName, sender, sceneFilePath);

                                    }
                                    // Counts up for each device that was not skipped, including
                                    // device types that send nothing.
                                    deviceOrder++;
                                }

                            });
                        }


                    };
                    // Both handlers are added once per row while the page is built, so each row
                    // runs its handler once per tap.
                    rowLayout.MouseUpEventHandler += rowLayoutMouseUpeventHandler;
                    btnRemarkName.MouseUpEventHandler += rowLayoutMouseUpeventHandler;
                    currentSceneClickIndex++;
                }



            }
        }
      
        /// <summary>
        /// 场景控制
        /// </summary>
        private void sceneControl(DoorLock door_lock,byte[] sendBytes, Button btnRemarkName, object sender, string sceneFilePath)
        {
            // Runs on the background task. The loading indicator is posted to the main thread and
            // hidden again at the end, whatever the result.
            Application.RunOnMainThread(() =>
            {
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.TargetsConfiguring) + "...");
            });
            // Sends the command to the lock's subnet and device and waits for a reply. A null
            // reply is treated as the device being offline.
            byte[] returnBytes = Control.ControlBytesSendHasReturn(Command.SetDoorLockSceneObj, door_lock.SubnetID, door_lock.DeviceID, sendBytes);
            if (returnBytes == null)
            {
                Application.RunOnMainThread(() =>
                {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                });
            }
            else if (returnBytes[0] == 0xf8)
            {
                Application.RunOnMainThread(() =>
                {
                    new Tip
                    {
                        MaxWidth = 150,
                        Text = Language.StringByID(MyInternationalizationString.TargetsControlSuccessfully),
                        Direction = AMPopTipDirection.Up,
                        CloseTime = 2
                    }.Show((View)sender);
                });
                string key = "002_" + sceneType.ToString("000");
                //脏数据
                door_lock.DictionaryList.Remove(key);
                door_lock.DictionaryList.Add(key, sceneFilePath);
                // Saves the whole lock, keyed by its LoopID, so the new binding is found the next
                // time the page is built.
                FileUtils.SaveEquipmentMessage(door_lock, door_lock.LoopID.ToString());
            }
            else
            {
                Application.RunOnMainThread(() =>
                {
                    new Tip
                    {
                        MaxWidth = 150,
                        Text = Language.StringByID(MyInternationalizationString.FuquencyLyVertify),
                        Direction = AMPopTipDirection.Up,
                        CloseTime = 4
                    }.Show((View)sender);
                });
            }
            // Hides the loading indicator on every path, including after an offline or rejected
            // reply.
            Application.RunOnMainThread(() =>
            {
                MainPage.Loading.Hide();
            });
        }

    }
}
