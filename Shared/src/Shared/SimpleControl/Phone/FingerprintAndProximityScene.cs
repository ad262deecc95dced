/*
 * Lets the user bind one of a door lock's triggers, chosen by the lock's
 * doorLockSceneTargetsMethod and doorLockSceneTargetsUserID, to a stored scene. The same trigger
 * can also be tied to push-notification content. DoorLockSceneShow builds the whole screen at
 * once: a header, the row for the currently bound scene, and a list of candidate scenes. A tap on
 * a candidate writes each of the scene's device targets to the lock as a numbered slot frame
 * through sceneControl, then clears any leftover slots. The binding is kept under the key
 * "001_MMM_UUU" in both DictionaryList and HaveSceneTargets. The push helpers find the gateway MAC
 * from the remote-mode file, and readStatus and NoticePushDoorLock read and write slot 0.
 */
using Shared;
using Shared.IO;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Shared.SimpleControl.R;
using System.Text;
using System.Collections.Concurrent;
using System.Net;
using System.Threading.Tasks;
using Shared.SimpleControl.Phone;

namespace Shared.SimpleControl.Phone
{
    // 门锁指纹及接近传感器 操作界面
    public class FingerprintAndProximityScene : Dialog
    {
        /// <summary>
        /// Callback that the back button runs after closing. The delete handlers pass it to the
        /// rebuilt dialog so the caller still gets notified. It is invoked directly, so the caller
        /// must assign it before the user can tap back.
        /// </summary>
        public Action Action;
        /// <summary>
        /// The lock being configured. Its PhysicsLoopID, doorLockSceneTargetsMethod and
        /// doorLockSceneTargetsUserID form the first four bytes of every frame and the dictionary
        /// key, so every method here acts on the trigger selected by those values.
        /// </summary>
        DoorLock doorLock;
        // 触发控件
        Button btn;
        bool showMessageFormulaBar = false;
        string NotificationContent;                  // 通知内容
        public string SceneType;            // 情景类型
        public int SceneID;                  // 情景ID
        /// <summary>
        /// Placeholder name, shown when the trigger has no binding or its stored path no longer
        /// resolves to a Scene. It is looked up when the dialog is constructed, so it follows the
        /// language active at that moment.
        /// </summary>
        public string SceneName = Language.StringByID(MyInternationalizationString.NotConfigured);
        /// <summary>
        /// Label of the bound-scene row. sceneControl overwrites its text with the chosen row's
        /// name once the lock accepts a target, so both branches of DoorLockSceneShow must assign
        /// it before any selection can run.
        /// </summary>
        Button btnEditedName; // 情景名称

        /// <summary>
        /// The constructor builds the complete screen and has no refresh method. Any change that
        /// alters the bound scene is shown by closing this dialog and constructing a new one, as
        /// the delete handlers do.
        /// </summary>
        public FingerprintAndProximityScene(DoorLock doorLock)
        {
            BackgroundColor = SkinStyle.Current.MainColor;
            this.doorLock = doorLock;

            DoorLockSceneShow();
        }

        // 门锁情景显示
        void DoorLockSceneShow()
        {
            // The header takes the top 130 design units. The later sections stack below it at
            // fixed offsets: the title bar at 220, the bound row at 310, the list heading at 400
            // and the list at 490, each 90 tall except the list.
            FrameLayout fragment = new FrameLayout
            {
                Height = Application.GetRealHeight(130),
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            AddChidren(fragment);

            Button doorLockScene = new Button()
            {
                TextAlignment = TextAlignment.Center,
                Text = doorLock.doorLockSceneRemark,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
                Y = Application.GetRealHeight(10),
            };
            fragment.AddChidren(doorLockScene);

            Button button = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Y = Application.GetRealHeight(30),
            };
            fragment.AddChidren(button);
            // Closes before invoking Action, so the caller's callback runs after this dialog is
            // gone.
            button.MouseUpEventHandler += delegate
            {
                Close();
                Action();
            };

            Button button2 = new Button()
            {
                Height = Application.GetRealHeight(90),
                TextAlignment = TextAlignment.Center,
                Y = Application.GetRealHeight(220),
                BackgroundColor = SkinStyle.Current.TitileView,
                TextID = MyInternationalizationString.SceneTriggering,
                TextColor = SkinStyle.Current.TextColor1,
            };
            AddChidren(button2);

            // Holds a single row for the trigger's current binding. It is 90 units tall, so it
            // fits exactly one RowLayout.
            VerticalScrolViewLayout middle = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(90),
                Y = Application.GetRealHeight(310),
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            AddChidren(middle);
            string sceneFilePath;
            // The key pads method and user ID to three digits; for example, method 1 and user 5
            // give "001_001_005". When there is no binding, TryGetValue leaves sceneFilePath null,
            // which selects the first branch below. The value is also reused later to highlight
            // the matching list row.
            doorLock.DictionaryList.TryGetValue("001_" + doorLock.doorLockSceneTargetsMethod.ToString("000") + "_" + doorLock.doorLockSceneTargetsUserID.ToString("000"), out sceneFilePath);

            // 是否有情景
            if (sceneFilePath == null)
            {
                // No binding exists, so the row shows the SceneName placeholder, but the delete
                // action is still offered on the right-hand view.
                RowLayout middleRowLayout = new RowLayout
                {
                    Height = Application.GetRealHeight(90),
                };
                middle.AddChidren(middleRowLayout);

                btnEditedName = new Button()
                {
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Center,
                    Text = SceneName
                };
                middleRowLayout.AddChidren(btnEditedName);

                Button btnDel = new Button()
                {
                    TextID = MyInternationalizationString.Del,
                    BackgroundColor = SkinStyle.Current.DelColor
                };
                middleRowLayout.AddRightView(btnDel);

                // Removes the binding from both dictionaries and saves the lock file named by
                // PhysicsLoopID. It then rebuilds the dialog so the placeholder and highlight
                // reflect the removal. No frame is sent to the lock here; only the stored binding
                // changes.
                btnDel.MouseUpEventHandler += delegate
                {
                    string key = "001_" + doorLock.doorLockSceneTargetsMethod.ToString("000") + "_" + doorLock.doorLockSceneTargetsUserID.ToString("000");
                    doorLock.DictionaryList.Remove(key);
                    doorLock.HaveSceneTargets.Remove(key);
                    FileUtils.SaveEquipmentMessage(doorLock, doorLock.PhysicsLoopID.ToString());
                    Close();
                    // 重新加载页面
                    FingerprintAndProximityScene door_lock_scene = new FingerprintAndProximityScene(doorLock);
                    door_lock_scene.Action = Action;
                    door_lock_scene.Show();
                };
            }
            else
            {
                RowLayout middleRowLayout = new RowLayout
                {
                    Height = Application.GetRealHeight(90),
                    BackgroundColor = 0x007F7F7F,
                };
                middle.AddChidren(middleRowLayout);

                // The stored path may point to a scene that can no longer be loaded. In that case
                // GetSceneByFilePath yields null and the row falls back to the placeholder name.
                Scene scene = Scene.GetSceneByFilePath(sceneFilePath);
                btnEditedName = new Button()
                {
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Center,
                    Text = scene == null ? SceneName : scene.Name
                };
                middleRowLayout.AddChidren(btnEditedName);

                Button btnDel = new Button()
                {
                    TextID = MyInternationalizationString.Del,
                    BackgroundColor = SkinStyle.Current.DelColor
                };
                middleRowLayout.AddRightView(btnDel);
                // Same removal and rebuild as the unbound branch: clear both dictionaries under
                // the key, save, close and show a fresh instance that carries Action.
                btnDel.MouseUpEventHandler += delegate
                {
                    string key = "001_" + doorLock.doorLockSceneTargetsMethod.ToString("000") + "_" + doorLock.doorLockSceneTargetsUserID.ToString("000");
                    doorLock.DictionaryList.Remove(key);
                    doorLock.HaveSceneTargets.Remove(key);
                    FileUtils.SaveEquipmentMessage(doorLock, doorLock.PhysicsLoopID.ToString());
                    Close();
                    // 重新加载页面
                    FingerprintAndProximityScene door_lock_scene = new FingerprintAndProximityScene(doorLock);
                    door_lock_scene.Action = Action;
                    door_lock_scene.Show();
                };
            }

            // 下拉框
            FrameLayout bottomLayout = new FrameLayout
            {
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.TitileView,
                Y = Application.GetRealHeight(400),
            };
            AddChidren(bottomLayout);

            Button buttonStatus = new Button()
            {
                X = Application.GetRealWidth(20),
                TextAlignment = TextAlignment.Left,
                Text = Language.StringByID(R.MyInternationalizationString.AlternativeScenes),
                TextColor = SkinStyle.Current.TextColor1,
                SelectedTextColor = SkinStyle.Current.TextColor1,
            };
            bottomLayout.AddChidren(buttonStatus);

            // Visual indicator only. No handler is attached to this button here, so the list below
            // is always shown.
            Button downUpButton = new Button
            {
                X = Application.GetRealWidth(560),
                Gravity = Gravity.CenterVertical,
                Width = Application.GetMinRealAverage(50),
                Height = Application.GetMinRealAverage(55),
                UnSelectedImagePath = "Item/Down.png",
                SelectedImagePath = "Item/DownSelected.png",
                IsSelected = true,
            };
            bottomLayout.AddChidren(downUpButton);

            // The height subtracts 130 + 90 + 270 = 490, which is the list's own Y. The list
            // therefore runs from 490 to the bottom of the design height.
            VerticalScrolViewLayout middleVerticalScrolViewLayout = new VerticalScrolViewLayout
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 130 - 90 - 270),
                Y = Application.GetRealHeight(490),
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            AddChidren(middleVerticalScrolViewLayout);

            List<string> sceneFilePathList = new List<string>();
            // Global scenes come first. The global file is a JSON array of scene file paths, read
            // and decoded as UTF-8.
            var cloud = JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(FileUtils.ReadFile(Scene.GlobalSceneFilePath)));
            sceneFilePathList.AddRange(cloud);
            // Room scenes are appended in Room.Lists order, and rooms with a null or empty Name
            // are skipped. Paths are not de-duplicated, so a path listed twice produces two rows.
            foreach (Room room in Room.Lists)
            {
                if (!string.IsNullOrEmpty(room.Name))
                {
                    sceneFilePathList.AddRange(room.SceneFilePathList);
                }
            }
            // Counts only the rows actually added. The highlight loop compares it with child
            // positions in middleVerticalScrolViewLayout, so the two agree because that layout
            // receives only these rows.
            uint currentIndex = 0;
            foreach (string sceneFilePath2 in sceneFilePathList)
            {
                Scene scene = Scene.GetSceneByFilePath(sceneFilePath2);
                // Paths that do not resolve to a Scene get no row and do not advance currentIndex.
                if (scene != null)
                {
                    RowLayout rowLayout = new RowLayout
                    {
                        Height = Application.GetRealHeight(115),
                        BackgroundImagePath = "DoorLockPic/door_lock_ scene.png",
                    };
                    middleVerticalScrolViewLayout.AddChidren(rowLayout);
                    // The bound scene is found by exact string equality with the path read from
                    // DictionaryList when the screen was built.
                    if (sceneFilePath == sceneFilePath2)
                    {
                        rowLayout.BackgroundImagePath = "DoorLockPic/door_lock_ scene_on.png";
                    }

                    Button btnRemarkName = new Button()
                    {
                        Width = Application.GetRealWidth(420),
                        Height = LayoutParams.MatchParent,
                        Text = scene.Name,
                        TextAlignment = TextAlignment.Left,
                        X = Application.GetRealWidth(80),
                    };
                    rowLayout.AddChidren(btnRemarkName);

                    // Copies the row's index per iteration. currentIndex is declared outside the
                    // loop and keeps changing, so a handler that captured it directly would see
                    // the final count instead of its own row.
                    uint e_index = currentIndex;
                    // Shared by the row and its label so a tap on either one selects the scene. It
                    // decides between refusing, asking for confirmation, or applying straight
                    // away.
                    EventHandler<MouseEventArgs> selectScene = (sender, e) =>
                    {
                        // 更换底色
                        void action()
                        {
                            // Re-reads the scene file at tap time instead of reusing the Scene
                            // loaded for the list, so the targets sent match the file's current
                            // contents.
                            Scene tempScene = JsonConvert.DeserializeObject<Scene>(Encoding.UTF8.GetString(FileUtils.ReadFile(sceneFilePath2)));
                            // A scene with no devices sends nothing and leaves the highlight and
                            // binding unchanged. A tip on the tapped view explains why.
                            if (tempScene.DeviceFilePathList.Count == 0)
                            {
                                new Tip()
                                {
                                    MaxWidth = 150,
                                    Text = Language.StringByID(MyInternationalizationString.EmptyTargetsLeadToControlFailure),
                                    Direction = AMPopTipDirection.Bottom,
                                    CloseTime = 2
                                }.Show(sender as View);
                                return;
                            }
                            // Moves the highlight before any device reply arrives. Only RowLayout
                            // children are considered, and the one at e_index gets the "on" image.
                            for (int i = 0; i < middleVerticalScrolViewLayout.ChildrenCount; i++)
                            {
                                View row = middleVerticalScrolViewLayout.GetChildren(i);
                                if (row.GetType() == typeof(RowLayout))
                                {
                                    if (e_index == i)
                                    {
                                        (row as RowLayout).BackgroundImagePath = "DoorLockPic/door_lock_scene_on.png";
                                    }
                                    else
                                    {
                                        (row as RowLayout).BackgroundImagePath = "DoorLockPic/door_lock_scene.png";
                                    }
                                }
                            }
                            // The loading indicator is started on the UI thread. The blocking
                            // device exchanges then run in Task.Run so the UI stays responsive.
                            Application.RunOnMainThread(delegate
                            {
                                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.TargetsConfiguring) + "...");
                            });
                            Task.Run(delegate
                            {
                                // Becomes true as soon as any single target is accepted. The
                                // closing tip therefore reports success even if other targets were
                                // rejected.
                                bool isSuccessControl = false;
                                try
                                {
                                    // Slot number written into byte 4, starting at 1. It advances
                                    // after every handled device type whether or not the lock
                                    // accepted the frame. Null deserialisations and unknown types
                                    // `continue` without using a slot.
                                    int sceneCount = 1;
                                    foreach (string deviceEquipmentPath in tempScene.DeviceFilePathList)
                                    {
                                        // Caps writing at slots 1 to 19. With 25 devices, slots
                                        // 1–19 are written and the 20th pass breaks with
                                        // sceneCount 20, so the clearing loop below runs zero
                                        // times.
                                        if (sceneCount > 19)
                                        {
                                            sceneCount = 20;
                                            break;
                                        }
                                        // Frame layout: byte 0 is the loop, byte 1 is 1, bytes 2–3
                                        // are the trigger, byte 4 is the slot, byte 5 is the
                                        // control type, bytes 6–7 are the target subnet and
                                        // device, and bytes 8–11 are parameters. readStatus parses
                                        // the same positions. Unset bytes stay zero.
                                        byte[] sendbytes = new byte[12];
                                        sendbytes[0] = doorLock.PhysicsLoopID;
                                        sendbytes[1] = 1;
                                        sendbytes[2] = (byte)doorLock.doorLockSceneTargetsMethod;
                                        sendbytes[3] = (byte)doorLock.doorLockSceneTargetsUserID;
                                        sendbytes[4] = (byte)sceneCount;
                                        Common commonBase = JsonConvert.DeserializeObject<Common>(Encoding.UTF8.GetString(FileUtils.ReadFile(deviceEquipmentPath)));
                                        // The device type comes from the second '_'-separated
                                        // segment of the file path, compared with the enum name. A
                                        // path with no underscore throws, and the empty catch
                                        // below absorbs it. That ends the remaining targets and
                                        // the clearing step.
                                        if (deviceEquipmentPath.Split('_')[1] == DeviceType.LightDimming.ToString())
                                        {
                                            LightDimming lightDimming = JsonConvert.DeserializeObject<LightDimming>(Encoding.UTF8.GetString(FileUtils.ReadFile(deviceEquipmentPath)));
                                            if (lightDimming == null) continue;
                                            // Dimmer target. Byte 9 is the current brightness and
                                            // bytes 10–11 carry the delay as high and low bytes.
                                            sendbytes[5] = 0x59;
                                            sendbytes[6] = lightDimming.SubnetID;
                                            sendbytes[7] = lightDimming.DeviceID;
                                            sendbytes[8] = lightDimming.LoopID;
                                            sendbytes[9] = lightDimming.CurrentBrightness;
                                            sendbytes[10] = lightDimming.DelayTimeHeight;
                                            sendbytes[11] = lightDimming.DelayTimeLow;
                                            if (sceneControl(doorLock, sendbytes, btnEditedName, btnRemarkName, sender, sceneFilePath2))
                                            {
                                                isSuccessControl = true;
                                            }
                                        }
                                        else if (deviceEquipmentPath.Split('_')[1] == DeviceType.LightSwitch.ToString())
                                        {
                                            LightSwitch lightSwitch = JsonConvert.DeserializeObject<LightSwitch>(Encoding.UTF8.GetString(FileUtils.ReadFile(deviceEquipmentPath)));
                                            if (lightSwitch == null) continue;
                                            // Switches are packed exactly like dimmers, including
                                            // brightness and both delay bytes.
                                            sendbytes[5] = 0x59;
                                            sendbytes[6] = lightSwitch.SubnetID;
                                            sendbytes[7] = lightSwitch.DeviceID;
                                            sendbytes[8] = lightSwitch.LoopID;
                                            sendbytes[9] = lightSwitch.CurrentBrightness;
                                            sendbytes[10] = lightSwitch.DelayTimeHeight;
                                            sendbytes[11] = lightSwitch.DelayTimeLow;
                                            if (sceneControl(doorLock, sendbytes, btnEditedName, btnRemarkName, sender, sceneFilePath2))
                                            {
                                                isSuccessControl = true;
                                            }
                                        }
                                        else if (deviceEquipmentPath.Split('_')[1] == DeviceType.CurtainModel.ToString())
                                        {
                                            CurtainModel curtainModel = JsonConvert.DeserializeObject<CurtainModel>(Encoding.UTF8.GetString(FileUtils.ReadFile(deviceEquipmentPath)));
                                            if (curtainModel == null) continue;
                                            // Curtain target. Byte 9 holds Status cast to a byte,
                                            // and bytes 10–11 stay zero.
                                            sendbytes[5] = 0x5C;
                                            sendbytes[6] = curtainModel.SubnetID;
                                            sendbytes[7] = curtainModel.DeviceID;
                                            sendbytes[8] = curtainModel.LoopID;
                                            sendbytes[9] = (byte)curtainModel.Status;
                                            if (sceneControl(doorLock, sendbytes, btnEditedName, btnRemarkName, sender, sceneFilePath2))
                                            {
                                                isSuccessControl = true;
                                            }
                                        }
                                        else if (deviceEquipmentPath.Split('_')[1] == DeviceType.CurtainRoller.ToString())
                                        {
                                            CurtainRoller curtainRoller = JsonConvert.DeserializeObject<CurtainRoller>(Encoding.UTF8.GetString(FileUtils.ReadFile(deviceEquipmentPath)));
                                            if (curtainRoller == null) continue;
                                            sendbytes[5] = 0x5C;
                                            sendbytes[6] = curtainRoller.SubnetID;
                                            sendbytes[7] = curtainRoller.DeviceID;
                                            sendbytes[8] = curtainRoller.LoopID;
                                            sendbytes[9] = (byte)curtainRoller.Status;
                                            if (sceneControl(doorLock, sendbytes, btnEditedName, btnRemarkName, sender, sceneFilePath2))
                                            {
                                                isSuccessControl = true;
                                            }
                                        }
                                        else if (deviceEquipmentPath.Split('_')[1] == DeviceType.CurtainTrietex.ToString())
                                        {
                                            CurtainTrietex curtainTrietex = JsonConvert.DeserializeObject<CurtainTrietex>(Encoding.UTF8.GetString(FileUtils.ReadFile(deviceEquipmentPath)));
                                            if (curtainTrietex == null) continue;
                                            sendbytes[5] = 0x5C;
                                            sendbytes[6] = curtainTrietex.SubnetID;
                                            sendbytes[7] = curtainTrietex.DeviceID;
                                            // This curtain type always sends loop 1 in byte 8
                                            // rather than a stored LoopID.
                                            sendbytes[8] = 1;
                                            sendbytes[9] = (byte)curtainTrietex.Status;
                                            if (sceneControl(doorLock, sendbytes, btnEditedName, btnRemarkName, sender, sceneFilePath2))
                                            {
                                                isSuccessControl = true;
                                            }
                                        }
                                        else if (deviceEquipmentPath.Split('_')[1] == DeviceType.FanModule.ToString())
                                        {
                                            FanModule fanModule = JsonConvert.DeserializeObject<FanModule>(Encoding.UTF8.GetString(FileUtils.ReadFile(deviceEquipmentPath)));
                                            if (fanModule == null) continue;
                                            sendbytes[5] = 0x59;
                                            sendbytes[6] = fanModule.SubnetID;
                                            sendbytes[7] = fanModule.DeviceID;
                                            sendbytes[8] = fanModule.LoopID;
                                            // Fan target. Byte 9 is fixed at 1 and byte 10 carries
                                            // WindSpeed.
                                            sendbytes[9] = 1;
                                            sendbytes[10] = fanModule.WindSpeed;
                                            if (sceneControl(doorLock, sendbytes, btnEditedName, btnRemarkName, sender, sceneFilePath2))
                                            {
                                                isSuccessControl = true;
                                            }
                                        }
                                        else if (deviceEquipmentPath.Split('_')[1] == DeviceType.LogicModule.ToString())
                                        {
                                            LogicModule logicModule = JsonConvert.DeserializeObject<LogicModule>(Encoding.UTF8.GetString(FileUtils.ReadFile(deviceEquipmentPath)));
                                            if (logicModule == null) continue;
                                            // Logic target. Bytes 8–9 carry the area and area
                                            // scene in place of a loop and level.
                                            sendbytes[5] = 0x55;
                                            sendbytes[6] = logicModule.SubnetID;
                                            sendbytes[7] = logicModule.DeviceID;
                                            sendbytes[8] = logicModule.AreaID;
                                            sendbytes[9] = logicModule.AreaSceneID;
                                            if (sceneControl(doorLock, sendbytes, btnEditedName, btnRemarkName, sender, sceneFilePath2))
                                            {
                                                isSuccessControl = true;
                                            }
                                        }
                                        else if (deviceEquipmentPath.Split('_')[1] == DeviceType.UniversalDevice.ToString())
                                        {
                                            UniversalDevice universalDevice = JsonConvert.DeserializeObject<UniversalDevice>(Encoding.UTF8.GetString(FileUtils.ReadFile(deviceEquipmentPath)));
                                            if (universalDevice == null)
                                                continue;
                                            // Only universal devices whose UniversalType equals
                                            // 57372 are written. Others are skipped without using
                                            // a slot.
                                            if (universalDevice.UniversalType != 57372)
                                                continue;
                                            sendbytes[5] = 0x58;
                                            sendbytes[6] = universalDevice.SubnetID;
                                            sendbytes[7] = universalDevice.DeviceID;
                                            // Takes the first two stored SendBytes and pads with
                                            // zero when fewer exist; for example, one stored byte
                                            // gives bytes 8 = that byte and 9 = 0.
                                            sendbytes[8] = universalDevice.SendBytes.Count > 0 ? universalDevice.SendBytes[0] : (byte)0x00;
                                            sendbytes[9] = universalDevice.SendBytes.Count > 1 ? universalDevice.SendBytes[1] : (byte)0x00;
                                            if (sceneControl(doorLock, sendbytes, btnEditedName, btnRemarkName, sender, sceneFilePath2))
                                            {
                                                isSuccessControl = true;
                                            }
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                        // Reached only after a target frame was attempted, so each
                                        // attempted device consumes exactly one slot.
                                        sceneCount++;
                                    }
                                    // Clears slots left from a previously bound, longer scene. If
                                    // the old scene filled slots 1–5 and the new one has 3
                                    // targets, slots 4 and 5 are read and zeroed, and the read of
                                    // slot 6 finds it empty and stops.
                                    for (int i = sceneCount; i < 20; i++)
                                    {
                                        byte[] readBytes = Control.ControlBytesSendHasReturn(Command.ReadDoorLockSceneObj, doorLock.SubnetID, doorLock.DeviceID, new byte[] { doorLock.PhysicsLoopID, 0x01, (byte)doorLock.doorLockSceneTargetsMethod, (byte)doorLock.doorLockSceneTargetsUserID, (byte)i });
                                        // No reply means the lock did not answer. Clearing stops
                                        // here, but the success flag from the writes above is
                                        // kept.
                                        if (readBytes == null)
                                        {
                                            new Tip()
                                            {
                                                MaxWidth = 150,
                                                Text = Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline),
                                                Direction = AMPopTipDirection.Bottom,
                                                CloseTime = 2
                                            }.Show(sender as View);
                                            break;
                                        }
                                        // A control-type byte of 0x00 or 0xFF marks the end of the
                                        // old list, so later slots are not read.
                                        if (readBytes[5] == (byte)0x00 || readBytes[5] == (byte)0xFF)
                                            break;
                                        // Zeroes the slot by keeping the trigger header and slot
                                        // number and sending all seven payload bytes as 0x00.
                                        byte[] sendBytes = new byte[]
                                        {
                                        doorLock.PhysicsLoopID,
                                        0x01,
                                        (byte)doorLock.doorLockSceneTargetsMethod,
                                        (byte)doorLock.doorLockSceneTargetsUserID,
                                        (byte)i,
                                        (byte)0x00,
                                        (byte)0x00,
                                        (byte)0x00,
                                        (byte)0x00,
                                        (byte)0x00,
                                        (byte)0x00,
                                        (byte)0x00,
                                    };
                                        byte[] bytes = Control.ControlBytesSendHasReturn(Command.SetDoorLockSceneObj, doorLock.SubnetID, doorLock.DeviceID, sendBytes);
                                        // A failed clear only shows a tip. The loop continues with
                                        // the next slot, and the reported outcome still depends on
                                        // isSuccessControl alone.
                                        if (bytes == null)
                                        {
                                            new Tip()
                                            {
                                                MaxWidth = 150,
                                                Text = Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline),
                                                Direction = AMPopTipDirection.Bottom,
                                                CloseTime = 2
                                            }.Show(sender as View);
                                        }
                                    }
                                }
                                catch
                                {

                                }
                                finally
                                {
                                    // Runs after success, failure or an exception, so the loading
                                    // indicator is always dismissed.
                                    Application.RunOnMainThread(delegate
                                    {
                                        MainPage.Loading.Hide();
                                    });
                                    // The final tip reflects isSuccessControl only, so a run where
                                    // every frame failed or threw shows the "set failed" text.
                                    if (isSuccessControl)
                                    {
                                        Application.RunOnMainThread(delegate
                                        {
                                            new Tip()
                                            {
                                                MaxWidth = 150,
                                                Text = Language.StringByID(MyInternationalizationString.TargetsControlSuccessfully),
                                                Direction = AMPopTipDirection.Bottom,
                                                CloseTime = 2
                                            }.Show(sender as View);
                                        });
                                    }
                                    else
                                    {
                                        Application.RunOnMainThread(delegate
                                        {
                                            new Tip()
                                            {
                                                MaxWidth = 150,
                                                Text = Language.StringByID(MyInternationalizationString.TargetsSetFail),
                                                Direction = AMPopTipDirection.Bottom,
                                                CloseTime = 2
                                            }.Show(sender as View);
                                        });
                                    }
                                }
                            });
                        }

                        string tempSceneFilePath;
                        // Reads the binding at tap time rather than the path captured when the
                        // screen was built. An earlier selection in this same dialog may already
                        // have replaced it through sceneControl.
                        doorLock.DictionaryList.TryGetValue("001_" + doorLock.doorLockSceneTargetsMethod.ToString("000") + "_" + doorLock.doorLockSceneTargetsUserID.ToString("000"), out tempSceneFilePath);
                        // When the current binding resolves to a scene, re-selecting the same path
                        // just shows a tip. Selecting a different path asks for confirmation
                        // first. A missing or unresolvable binding is applied at once.
                        if (Scene.GetSceneByFilePath(tempSceneFilePath) != null)
                        {
                            if (tempSceneFilePath != null)
                            {
                                if (tempSceneFilePath == sceneFilePath2)
                                {
                                    Application.RunOnMainThread(delegate
                                    {
                                        new Tip()
                                        {
                                            MaxWidth = 150,
                                            Text = Language.StringByID(MyInternationalizationString.ThisSceneHasBeenChoosen),
                                            Direction = AMPopTipDirection.Bottom,
                                            CloseTime = 2
                                        }.Show(sender as View);
                                    });
                                    return;
                                }
                                else
                                {
                                    // 弹出确认框
                                    Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.SureToReplaceExistedScene),
                                        Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
                                    alert.Show();
                                    // The handler is attached right after Show. Only a true result
                                    // (confirm) applies the scene; cancelling leaves the binding
                                    // and highlight as they were.
                                    alert.ResultEventHandler += delegate (Alert sender2, bool e2)
                                    {
                                        if (e2)
                                        {
                                            action();
                                        }
                                    };
                                }
                            }
                            else
                            {
                                action();
                            }
                        }
                        else
                        {
                            action();
                        }
                    };
                    // Both the row background and the label raise the same selection, so the label
                    // does not swallow taps meant for the row.
                    rowLayout.MouseUpEventHandler += selectScene;
                    btnRemarkName.MouseUpEventHandler += selectScene;
                    // Advanced only for rows actually added, keeping e_index equal to the row's
                    // position in the list.
                    currentIndex++;
                }
            }

        }

        /// <summary>
        /// Posts data as a UTF-8 JSON body and decodes the reply as UTF-8. The call is synchronous
        /// and is only made inside Task.Run here. WebClient.UploadData throws on network or HTTP
        /// errors, which both callers catch. Removing the header first leaves a single Content-Type
        /// value.
        /// </summary>
        string requestWeb(string data, string url)
        {
            WebClient client = new WebClient();
            client.Headers.Remove("Content-Type");
            client.Headers.Add("Content-Type", "application/json");
            byte[] response = client.UploadData(url, "POST", Encoding.UTF8.GetBytes(data));
            return response == null ? null : Encoding.UTF8.GetString(response);
        }

        /// <summary>
        /// Returns null for a null entity instead of serialising it, and otherwise gives the
        /// Json.NET serialisation.
        /// </summary>
        public static string messageJson(PushMessageEntity pushMessage)
        {
            return pushMessage == null ? null : JsonConvert.SerializeObject(pushMessage);
        }

        // 向推送服务器发送推送内容
        public async void NoticePushServer(string message, Action pushContentAction)
        {
            // Carries a gateway-lookup message out of the background task. It stays null when a
            // gateway was found, and push failures show their own tips instead.
            string result = null;
            await Task.Run(delegate
            {
                // The gateway comes from the remote-mode file. Its name must split into at least
                // two '_' parts, and its JSON Type must be OnePortWirelessFR or OnePortBus;
                // anything else yields the "no gateway" message.
                string data = CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(UserConfig.Instance.RemoteModeFile));
                if (data == null || UserConfig.Instance.RemoteModeFile.Split('_').Length < 2)
                {
                    result = Language.StringByID(MyInternationalizationString.NoGateway);
                    return;
                }
                Common commonBase = JsonConvert.DeserializeObject<Common>(data);
                if (commonBase == null)
                {
                    result = Language.StringByID(MyInternationalizationString.NoGateway);
                    return;
                }
                string Mac = null;
                if (commonBase.Type == DeviceType.OnePortWirelessFR)
                {
                    OnePortWirelessFR onePortWirelessFR = JsonConvert.DeserializeObject<OnePortWirelessFR>(data);
                    // Dot separators are removed from the stored MAC before it is sent as the push
                    // key.
                    Mac = onePortWirelessFR.MAC.Replace(".", "");
                }
                else if (commonBase.Type == DeviceType.OnePortBus)
                {
                    OnePortBus onePortBus = JsonConvert.DeserializeObject<OnePortBus>(data);
                    Mac = onePortBus.MAC.Replace(".", "");
                }
                else
                {
                    result = Language.StringByID(MyInternationalizationString.NoGateway);
                    return;
                }
                PushMessageEntity pushMessageEntity = new PushMessageEntity();
                pushMessageEntity.Mac = Mac;
                pushMessageEntity.SubnetID = doorLock.SubnetID;
                pushMessageEntity.DeviceID = doorLock.DeviceID;
                // SwitchNum offsets the user ID by the trigger method: method 1 and user 5 give
                // 15, method 3 and user 5 give 115. Any other method leaves SwitchNum at its
                // default. NoticePushDoorLock writes the same sums into byte 8.
                if (doorLock.doorLockSceneTargetsMethod == 1)
                {
                    pushMessageEntity.SwitchNum = doorLock.doorLockSceneTargetsUserID + 10;
                }
                else if (doorLock.doorLockSceneTargetsMethod == 3)
                {
                    pushMessageEntity.SwitchNum = doorLock.doorLockSceneTargetsUserID + 110;
                }
                pushMessageEntity.MessageMode = 0;
                pushMessageEntity.AlarmEmail = new byte[] { 2 };
                pushMessageEntity.DetailMessage = message;
                string messageJsonStr = messageJson(pushMessageEntity);
                try
                {
                    // The endpoint is the configured base address, or a built-in default, with
                    // "AddPushMessage" appended. Only an exact "SUCCESS" StateCode counts as sent.
                    // A null reply or parse failure throws and lands in the catch, which shows the
                    // failure tip.
                    PushMessageResult pushMessageResult = JsonConvert.DeserializeObject<PushMessageResult>(requestWeb(messageJsonStr, AppSettings.Get("FingerprintAndProximityScene.PushApi", "https://developer.example/api/") + "AddPushMessage"));
                    if (pushMessageResult.StateCode == "SUCCESS")
                    {
                        Application.RunOnMainThread(delegate
                        {
                            new Tip()
                            {
                                MaxWidth = 150,
                                Text = Language.StringByID(MyInternationalizationString.SendNotificationsSuccessfully),
                                Direction = AMPopTipDirection.Bottom,
                                CloseTime = 2
                            }.Show(btn);
                        });
                    }
                    else
                    {
                        Application.RunOnMainThread(delegate
                        {
                            new Tip()
                            {
                                MaxWidth = 150,
                                Text = Language.StringByID(MyInternationalizationString.SendNotificationsUnsuccessfully),
                                Direction = AMPopTipDirection.Bottom,
                                CloseTime = 2
                            }.Show(btn);
                        });
                    }
                }
                catch (Exception)
                {
                    Application.RunOnMainThread(delegate
                    {
                        new Tip()
                        {
                            MaxWidth = 150,
                            Text = Language.StringByID(MyInternationalizationString.SendNotificationsUnsuccessfully),
                            Direction = AMPopTipDirection.Bottom,
                            CloseTime = 2
                        }.Show(btn);
                    });
                }
            });
            // Runs once the background work completes, whatever the outcome, including the case
            // where no gateway was found.
            pushContentAction();
            // Only gateway problems set result. The tip is shown for one second on btn.
            if (result != null)
            {
                Application.RunOnMainThread(delegate
                {
                    new Tip()
                    {
                        MaxWidth = 150,
                        Text = result,
                        Direction = AMPopTipDirection.Bottom,
                        CloseTime = 1
                    }.Show(btn);
                });
            }
        }

        // 向推送服务器查询推送内容,为空则显示可编辑字符提示
        public async void GetOnePushMsg(EditText editbox)
        {
            // Carries the "no gateway" text out of the task in the same way as NoticePushServer.
            string result = null;
            await Task.Run(delegate
            {
                string data = CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(UserConfig.Instance.RemoteModeFile));
                if (data == null || UserConfig.Instance.RemoteModeFile.Split('_').Length < 2)
                {
                    result = Language.StringByID(MyInternationalizationString.NoGateway);
                    return;
                }
                Common commonBase = JsonConvert.DeserializeObject<Common>(data);
                if (commonBase == null)
                {
                    result = Language.StringByID(MyInternationalizationString.NoGateway);
                    return;
                }
                string Mac = null;
                if (commonBase.Type == DeviceType.OnePortWirelessFR)
                {
                    OnePortWirelessFR onePortWirelessFR = JsonConvert.DeserializeObject<OnePortWirelessFR>(data);
                    Mac = onePortWirelessFR.MAC.Replace(".", "");
                }
                else if (commonBase.Type == DeviceType.OnePortBus)
                {
                    OnePortBus onePortBus = JsonConvert.DeserializeObject<OnePortBus>(data);
                    Mac = onePortBus.MAC.Replace(".", "");
                }
                else
                {
                    result = Language.StringByID(MyInternationalizationString.NoGateway);
                    return;
                }
                PushMessageEntity pushMessageEntity = new PushMessageEntity();
                pushMessageEntity.Mac = Mac;
                pushMessageEntity.SubnetID = doorLock.SubnetID;
                pushMessageEntity.DeviceID = doorLock.DeviceID;
                if (doorLock.doorLockSceneTargetsMethod == 1)
                {
                    pushMessageEntity.SwitchNum = doorLock.doorLockSceneTargetsUserID + 10;
                }
                else if (doorLock.doorLockSceneTargetsMethod == 3)
                {
                    pushMessageEntity.SwitchNum = doorLock.doorLockSceneTargetsUserID + 110;
                }
                // Only the gateway MAC, subnet, device and SwitchNum are sent, so the lookup is
                // keyed on the same trigger identity the push used.
                string messageJsonStr = JsonConvert.SerializeObject(pushMessageEntity);
                try
                {
                    // The query uses the same base address as the push, with "GetOnePushMsg"
                    // appended.
                    string resutlJsonStr = requestWeb(messageJsonStr, AppSettings.Get("FingerprintAndProximityScene.PushApi", "https://developer.example/api/") + "GetOnePushMsg");
                    PushMessageResult pushMessageResult = JsonConvert.DeserializeObject<PushMessageResult>(resutlJsonStr);
                    if (pushMessageResult.StateCode == "SUCCESS")
                    {
                        // ResponseData is re-serialised with ToString and parsed as a message
                        // list. Each message overwrites the text, so the last one stays visible,
                        // and an empty list leaves the box unchanged.
                        foreach (MessageInfoRes msg in JsonConvert.DeserializeObject<List<MessageInfoRes>>(pushMessageResult.ResponseData.ToString()))
                        {
                            Application.RunOnMainThread(delegate
                            {
                                editbox.Text = msg.DetailMessage;
                            });
                        }
                    }
                    else
                    {
                        // A non-success reply puts the response's ErrorInfo_Zh text into the box
                        // instead of a message.
                        Application.RunOnMainThread(delegate
                        {
                            if (Language.CurrentLanguage == "Chinese")
                            {
                                editbox.Text = pushMessageResult.ErrorInfo_Zh;
                            }
                            else
                            {
                                editbox.Text = pushMessageResult.ErrorInfo_Zh;
                            }
                        });
                    }
                }
                catch (Exception)
                {
                    // Network errors, a null reply or a parse failure only set the placeholder
                    // hint, leaving any existing text in place.
                    Application.RunOnMainThread(delegate
                    {
                        editbox.PlaceholderText = Language.StringByID(MyInternationalizationString.EditPushContent);
                    });
                }
            });
            if (result != null)
            {
                Application.RunOnMainThread(delegate
                {
                    new Tip()
                    {
                        MaxWidth = 150,
                        Text = result,
                        Direction = AMPopTipDirection.Bottom,
                        CloseTime = 1
                    }.Show(btn);
                });
            }
        }

        // 读取状态
        public void readStatus(Action<bool> action)
        {
            // Reads slot 0 of the trigger in a background task. The callback is invoked on that
            // background thread, so callers must marshal any UI work themselves.
            Task.Run(delegate
            {
                byte[] red_bytes = Control.ControlBytesSendHasReturn(Command.ReadDoorLockSceneObj, doorLock.SubnetID, doorLock.DeviceID, new byte[] { doorLock.PhysicsLoopID, 0x01, (byte)doorLock.doorLockSceneTargetsMethod, (byte)doorLock.doorLockSceneTargetsUserID, 0x00 });
                // No reply counts as "not enabled".
                if (red_bytes == null)
                {
                    action(false);
                    return;
                }

                // Parses the reply at the same byte positions that the write frames use, from the
                // slot in byte 4 through the three parameters in bytes 9–11.
                DoorLockSceneTargets doorLockSceneTargets = new DoorLockSceneTargets();

                doorLockSceneTargets.TargetSerialNum = red_bytes[4];
                doorLockSceneTargets.ControlType = red_bytes[5];
                doorLockSceneTargets.TargetSunbetID = red_bytes[6];
                doorLockSceneTargets.TargetDeviceID = red_bytes[7];
                doorLockSceneTargets.TargetLoopID = red_bytes[8];
                doorLockSceneTargets.Parameter1 = red_bytes[9];
                doorLockSceneTargets.Parameter2 = red_bytes[10];
                doorLockSceneTargets.Parameter3 = red_bytes[11];

                byte Configuration = red_bytes[5];

                // Reports true only for the exact pattern NoticePushDoorLock writes when its
                // switch is selected: the lock's own subnet, device 0 and control type 0x58.
                if (doorLockSceneTargets.TargetSunbetID == doorLock.SubnetID && doorLockSceneTargets.TargetDeviceID == 0x00
                    && Configuration == 0x58)
                {
                    action(true);
                    return;
                }
                else
                {
                    action(false);
                    return;
                }
            });
        }

        /// <summary>
        /// Writes slot 0 for the current trigger from the switch's state. The call blocks until the
        /// lock replies, so it belongs off the UI thread, and its tips are posted to the main
        /// thread.
        /// </summary>
        void NoticePushDoorLock(DoorLock door_lock, Button Switch)
        {
            byte[] sendBytes = new byte[12];
            sendBytes[0] = doorLock.PhysicsLoopID;
            sendBytes[1] = 1;
            sendBytes[2] = (byte)doorLock.doorLockSceneTargetsMethod;
            sendBytes[3] = (byte)doorLock.doorLockSceneTargetsUserID;
            sendBytes[4] = 0;

            // A selected switch writes control type 0x58. An unselected one writes 0x00, which
            // readStatus then reports as false.
            if (Switch.IsSelected)
            {
                sendBytes[5] = 0x58;
            }
            else
            {
                sendBytes[5] = 0x00;
            }
            sendBytes[6] = doorLock.SubnetID;
            sendBytes[7] = 0;
            // Byte 8 uses the same offsets as SwitchNum, so method 3 and user 2 give 112. The byte
            // cast wraps sums above 255; for example, user 150 with method 3 gives 260, which
            // becomes 4. Other methods leave byte 8 at 0.
            if (doorLock.doorLockSceneTargetsMethod == 1)
            {
                sendBytes[8] = (byte)(doorLock.doorLockSceneTargetsUserID + 10);
            }
            else if (doorLock.doorLockSceneTargetsMethod == 3)
            {
                sendBytes[8] = (byte)(doorLock.doorLockSceneTargetsUserID + 110);
            }
            sendBytes[9] = 0x00;
            sendBytes[10] = 0x00;
            sendBytes[11] = 0x00;
            byte[] bytes = Control.ControlBytesSendHasReturn(Command.SetDoorLockSceneObj, door_lock.SubnetID, door_lock.DeviceID, sendBytes);
            if (bytes == null)
            {
                Application.RunOnMainThread(delegate
                {
                    new Tip()
                    {
                        MaxWidth = 150,
                        Text = Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline),
                        Direction = AMPopTipDirection.Bottom,
                        CloseTime = 2
                    }.Show(Switch);
                });
            }
            else
            {
                // A reply whose first byte is 0xF8 is treated as accepted. Any other reply shows
                // the control-failure tip.
                if (bytes[0] == (byte)0xF8)
                {
                    Application.RunOnMainThread(delegate
                    {
                        new Tip()
                        {
                            MaxWidth = 150,
                            Text = Language.StringByID(MyInternationalizationString.SetSuccessfully),
                            Direction = AMPopTipDirection.Bottom,
                            CloseTime = 2
                        }.Show(Switch);
                    });
                }
                else
                {
                    Application.RunOnMainThread(delegate
                    {
                        new Tip()
                        {
                            MaxWidth = 150,
                            Text = Language.StringByID(MyInternationalizationString.ControlFailure),
                            Direction = AMPopTipDirection.Bottom,
                            CloseTime = 2
                        }.Show(Switch);
                    });
                }
            }
        }

        /// <summary>
        /// Sends one target frame and returns whether the lock accepted it. It is called once per
        /// target, so an accepted target rebinds the trigger to sceneFilePath every time, with the
        /// same result each time. The caller aggregates the returned values into isSuccessControl.
        /// </summary>
        bool sceneControl(DoorLock door_lock, byte[] sendBytes, Button btnEditedName, Button btnRemarkName, object sender, string sceneFilePath)
        {
            byte[] bytes = Control.ControlBytesSendHasReturn(Command.SetDoorLockSceneObj, door_lock.SubnetID, door_lock.DeviceID, sendBytes);
            // No reply returns false without a tip, because the caller reports the overall outcome
            // once at the end.
            if (bytes == null)
            {
                return false;
            }
            if (bytes[0] == (byte)0xF8)
            {
                Application.RunOnMainThread(delegate
                {
                    // The binding update is posted to the main thread, so the method returns true
                    // before the label, dictionaries and saved file change.
                    btnEditedName.Text = btnRemarkName.Text;
                    string key = "001_" + door_lock.doorLockSceneTargetsMethod.ToString("000") + "_" + door_lock.doorLockSceneTargetsUserID.ToString("000");
                    // The key is removed first so Add never meets an existing key when the trigger
                    // is rebound from an older scene.
                    door_lock.DictionaryList.Remove(key);
                    door_lock.DictionaryList.Add(key, sceneFilePath);
                    doorLock.HaveSceneTargets.Remove(key);
                    // HaveSceneTargets marks the trigger as configured under the same key used by
                    // DictionaryList, and the delete handlers clear both together.
                    doorLock.HaveSceneTargets.Add(key, true);
                    // The lock file is saved under its PhysicsLoopID, the same name the delete
                    // handlers write to.
                    FileUtils.SaveEquipmentMessage(door_lock, door_lock.PhysicsLoopID.ToString());
                });
                return true;
            }
            else
            {
                return false;
            }
        }

    }
}
