using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl.Phone;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    public class UserLightPage : FrameLayout/*用户灯光界面*/
    {
        static UserLightPage curView;
        VerticalScrolViewLayout lightListView;
        VerticalScrolViewLayout lightSceneListView;
        Button btnLineInSceneViewBottom;
        Button btnLastClickScene;
        Room room;
        public UserLightPage(Room Room)
        {
            // The static curView lets bus callbacks reach the open page. Back sets it to null,
            // which stops UpdateStatus from touching views that are gone.
            curView = this;
            this.room = Room;
            this.BackgroundColor = SkinStyle.Current.MainColor;
            readStatus(room);
        }

        /// <summary>
        /// Applies a brightness report from the bus to the row whose "UpdataKey" tag equals
        /// updataFlag. Any non-zero brightness marks every Button in that row as selected, and zero
        /// clears them. The work runs on the UI thread and does nothing once the page has been
        /// left, because curView is then null.
        /// </summary>
        public static void UpdateStatus(string updataFlag, byte brightness)
        {
            Application.RunOnMainThread(() =>
            {
                if (curView == null)
                    return;
                for (int k = 0; k < curView.lightListView.ChildrenCount; k++)
                {
                    // Only direct FrameLayout rows are matched, using the exact type, so the
                    // divider and scene views added to the same list are skipped. RGB rows carry
                    // the key with an "RGB" suffix, so a plain loop id never matches them.
                    if (curView.lightListView.GetChildren(k).GetType() == typeof(FrameLayout))
                    {
                        FrameLayout frameLayout = (FrameLayout)curView.lightListView.GetChildren(k);
                        object tag = frameLayout.GetTagByKey("UpdataKey");
                        if (tag != null && tag.ToString() == updataFlag)
                        {
                            for (int i = 0; i < frameLayout.ChildrenCount; i++)
                            {
                                View child = frameLayout.GetChildren(i);
                                if (child.GetType() == typeof(Button))
                                {
                                    Button tempSwitch = (Button)child;
                                    if (brightness == 0)
                                    {
                                        tempSwitch.IsSelected = false;
                                    }
                                    else
                                    {
                                        tempSwitch.IsSelected = true;
                                    }
                                }
                                else if (child.GetType() == typeof(HorizontalSeekBar))
                                {
                                    // The seek bar Tag holds the time of the user's last touch.
                                    // For 3 seconds after a drag or tap, bus reports do not move
                                    // the slider, so the thumb does not jump back while the lamp
                                    // fades. Bars tagged "SeekBar" (the tone slider) never take
                                    // brightness values. The cast needs every seek bar's Tag to be
                                    // a DateTime, which is why each one is seeded with
                                    // DateTime.MinValue.
                                    if ((DateTime.Now - (DateTime)(child.Tag)).TotalSeconds > 3 && (child as HorizontalSeekBar).GetTagByKey("SeekBar") == null)
                                    {
                                        (child as HorizontalSeekBar).Progress = brightness;
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        public void showLightsRoom()
        {
            FrameLayout backView = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
            };
            AddChidren(backView);

            Button lableRoomName = new Button()
            {
                TextAlignment = TextAlignment.Center,
                Text = room.Name,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19,
            };
            backView.AddChidren(lableRoomName);

            Button btnLogo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
            };
            backView.AddChidren(btnLogo);

            Button btnBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            backView.AddChidren(btnBack);
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                // Leaving the page clears curView so that later bus reports are ignored.
                PageLayout parent = Parent as PageLayout;
                parent.PageIndex--;
                curView = null;
            };

            VerticalScrolViewLayout allBackScrollView = new VerticalScrolViewLayout()//设备列表
            {
                Height = Application.GetRealHeight(Application.DesignHeight) - backView.Bottom,
                Y = backView.Bottom,
            };
            AddChidren(allBackScrollView);

            FrameLayout roomBackgroundImage = new FrameLayout()
            {
                Height = Application.GetRealHeight(360),
            };
            allBackScrollView.AddChidren(roomBackgroundImage);
            roomBackgroundImage.BackgroundImagePath = room.BackGroundImage;
            roomBackgroundImage.MouseLongEventHandler += (sender, e) =>
            {
                Camera.SelectPicture((obj) =>
                {
                    if (obj != null)
                    {
                        room.BackGroundImage = obj;
                        roomBackgroundImage.BackgroundImagePath = obj;
                        // The room file name is "Room_<name>". It is saved only when a picture was
                        // actually chosen.
                        room.Save(nameof(Room) + "_" + room.Name);
                    }
                }, this.room.Name,false);
            };
            Button btnAddLightScene = new Button()
            {
                Width = Application.GetMinRealAverage(100),
                Height = Application.GetMinRealAverage(100),
                X = Application.GetRealWidth(520),
                Y = Application.GetRealHeight(20),
                UnSelectedImagePath = "Light/UserLightAddScene.png",
            };
            roomBackgroundImage.AddChidren(btnAddLightScene);
            btnAddLightScene.MouseUpEventHandler += (sender, e) =>
            {
                LightSceneDialog();
            };


            Button firstLine = new Button()
            {
                BackgroundColor = 0xFF000000,
                Height = Application.GetRealHeight(5),
            };
            allBackScrollView.AddChidren(firstLine);
            lightSceneListView = new VerticalScrolViewLayout()
            {
                BackgroundColor = SkinStyle.Current.ViewColor,
                Height = Application.GetRealHeight(0),
                Y = roomBackgroundImage.Bottom,
            };

            allBackScrollView.AddChidren(lightSceneListView);


            btnLineInSceneViewBottom = new Button()
            {
                BackgroundColor = SkinStyle.Current.MainColor,
                Height = 0,
            };

            lightListView = new VerticalScrolViewLayout()
            {
                BackgroundColor = SkinStyle.Current.ViewColor,
                Y = lightSceneListView.Bottom,
            };
            // Scenes must be laid out before the divider and device list are placed, because they
            // take their Y positions from the scene area's height.
            addLightScenes();
            allBackScrollView.AddChidren(btnLineInSceneViewBottom);
            // The device list is placed again here because its Y was read before addLightScenes
            // changed the scene area's height.
            lightListView.Y = lightSceneListView.Bottom;
            allBackScrollView.AddChidren(lightListView);
            addLights();
        }

        void addLightScenes()
        {
            lightSceneListView.RemoveAll();
            int height = 0;
            // The scene area height depends on the scene count: none gives 0, one or two give one
            // row of 108, and three or more give two rows of 218, with anything beyond that
            // scrolling.
            if (room.LightScenePathList.Count < 3)
            {
                if (room.LightScenePathList.Count == 0)
                {
                    height = 0;
                }
                else
                {
                    height = Application.GetRealHeight(108);
                }
            }
            else
            {
                height = Application.GetRealHeight(218);
            }
            lightSceneListView.Height = height;
            // The device list takes whatever height is left below the header and the scene area.
            // The sum of the two must stay fixed, or the page will overflow or leave a gap.
            lightListView.Height = Application.GetRealHeight(Application.DesignHeight - 126 - 10) - height;

            if (height > 0)
            {
                btnLineInSceneViewBottom.Height = Application.GetRealHeight(5);
            }
            btnLineInSceneViewBottom.Y = lightSceneListView.Bottom;

            HorizontalScrolViewLayout lightSceneItemView = new HorizontalScrolViewLayout()
            {
                Height = Application.GetRealHeight(110),
                ScrollEnabled = false,
            };
            lightSceneListView.AddChidren(lightSceneItemView);

            btnLastClickScene = new Button()
            {
                Height = Application.GetRealHeight(7),
                BackgroundColor = SkinStyle.Current.SelectedColor,
                Y = Application.GetRealHeight(103),
            };

            // Each scene path is loaded. A path whose file no longer loads is removed from the
            // room and saved, and the list is rebuilt from scratch. The return is needed because
            // the list was changed during the foreach.
            foreach (string lightSceneFilePath in room.LightScenePathList)
            {
                Scene scene = Scene.GetSceneByFilePath(lightSceneFilePath);
                if (scene == null)
                {
                    room.LightScenePathList.Remove(lightSceneFilePath);
                    room.Save(nameof(Room) + "_" + room.Name);
                    addLightScenes();

                    return;
                }
                // Scenes are laid out two per row. Every even index from 2 on starts a new
                // horizontal row. For example, indexes 2 and 3 share the second row and index 4
                // starts the third.
                if (room.LightScenePathList.IndexOf(lightSceneFilePath) > 1 && room.LightScenePathList.IndexOf(lightSceneFilePath) % 2 == 0)
                {
                    lightSceneItemView = new HorizontalScrolViewLayout()
                    {
                        Height = Application.GetRealHeight(110),
                    };
                    lightSceneListView.AddChidren(lightSceneItemView);
                }
                RowLayout lightSceneView = new RowLayout()
                {
                    Height = Application.GetRealHeight(110),
                    Width = Application.GetRealWidth(318),
                    X = Application.GetRealWidth((room.LightScenePathList.IndexOf(lightSceneFilePath) % 2) * 110),
                };
                lightSceneItemView.AddChidren(lightSceneView);

                Button line = new Button()
                {
                    Y = Application.GetRealHeight(107),
                    Height = Application.GetRealHeight(3),
                    BackgroundColor = SkinStyle.Current.MainColor,
                };
                lightSceneView.AddChidren(line);
                if(room.LightScenePathList.IndexOf(lightSceneFilePath) % 2 == 0)
                {
                    Button splitLine = new Button()
                    {
                        Width = Application.GetRealWidth(4),
                        Height = Application.GetRealHeight(110),
                        BackgroundColor = SkinStyle.Current.MainColor,
                    };
                    lightSceneItemView.AddChidren(splitLine);
                }
                Button btnDel = new Button()
                {
                    TextID = MyInternationalizationString.Del,
                    BackgroundColor = SkinStyle.Current.DelColor,
                };
                lightSceneView.AddRightView(btnDel);
                // Deleting a scene removes each device snapshot file, then the scene file, then
                // the path from the room. The room is saved before the list is rebuilt.
                btnDel.MouseUpEventHandler += (sender, e) =>
                {
                    foreach (string path in scene.DeviceFilePathList)
                    {
                        FileUtils.DeleteFile(path);
                    }
                    FileUtils.DeleteFile(lightSceneFilePath);
                    room.LightScenePathList.Remove(lightSceneFilePath);
                    room.Save(nameof(Room) + "_" + room.Name);
                    addLightScenes();
                };

                Button btnIcon = new Button()
                {
                    Width = Application.GetRealWidth(111),
                    Height = Application.GetRealHeight(110),
                    Gravity = Gravity.Left,
                    UnSelectedImagePath = scene.SceneIconPath,
                    SelectedImagePath = scene.SceneIconPath,
                };
                lightSceneView.AddChidren(btnIcon);

                Button btnRoomName = new Button()
                {
                    Width = Application.GetRealWidth(244),
                    X = Application.GetRealWidth(111),
                    BorderColor = SkinStyle.Current.Transparent,
                    BorderWidth = 1,
                    Radius = 1,
                    Text = scene.Name,
                    TextAlignment = TextAlignment.Left,
                    TextColor = SkinStyle.Current.TextColor1,
                };
                lightSceneView.AddChidren(btnRoomName);
                btnRoomName.MouseLongEventHandler += (sender, e) =>
                {
                    LightSceneDialog(scene);
                };
                // Tapping a scene moves the selection underline to that scene and replays every
                // stored device state on a worker task. The finally block runs as soon as the task
                // has started, not when it ends.
                btnRoomName.MouseUpEventHandler += (sender, e) =>
                {
                    try
                    {
                        btnLastClickScene.RemoveFromParent();
                        lightSceneView.AddChidren(btnLastClickScene);
                        MainPage.Loading.Start();
                        Task.Run(() =>
                        {
                            foreach (string path in scene.DeviceFilePathList)
                            {
                                // Snapshot paths are
                                // "RoomLightScene<ticks>_<Type>_<subnet>_<device>_<loop>", so
                                // field 1 is the device type name. A path without an underscore
                                // would throw here and end the task.
                                string[] strs = path.Split('_');
                                switch (strs[1])
                                {
                                    case nameof(DeviceType.LightDimming):
                                    case nameof(DeviceType.LightDALI):
                                    case nameof(DeviceType.LightMixDimming):
                                        // A mixed dimmer is read as its own class so its PhysicsLoopID, the loop
                                        // that live control drives, is kept for the send below.
                                        LightDimming tempLightDimming = (LightDimming)JsonConvert.DeserializeObject(UTF8Encoding.UTF8.GetString(FileUtils.ReadFile(path)), strs[1] == nameof(DeviceType.LightMixDimming) ? typeof(LightMixDimming) : typeof(LightDimming));
                                        if (tempLightDimming == null)
                                            continue;
                                        byte delayTime = 0;
                                        // Only plain dimmers look up a per-loop delay. A missing
                                        // key throws and is treated as 0, which means no delay.
                                        // Open is used when the stored level is above 0, and Close
                                        // otherwise.
                                        if (tempLightDimming.Type == DeviceType.LightDimming)
                                        {
                                            if (tempLightDimming.CurrentBrightness > 0)
                                            {
                                                try
                                                {
                                                    delayTime = room.DelayTime[tempLightDimming.CommonLoopID + "Open"];
                                                }
                                                catch
                                                {
                                                    delayTime = 0;
                                                }
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    delayTime = room.DelayTime[tempLightDimming.CommonLoopID + "Close"];
                                                }
                                                catch
                                                {
                                                    delayTime = 0;
                                                }
                                            }
                                        }
                                        Control.ControlBytesSendHasReturn(Command.SetSingleLight, tempLightDimming.SubnetID, tempLightDimming.DeviceID, new byte[] { tempLightDimming is LightMixDimming ? ((LightMixDimming)tempLightDimming).PhysicsLoopID : tempLightDimming.LoopID, tempLightDimming.CurrentBrightness, 0, delayTime });
                                        break;
                                    case nameof(DeviceType.LightSwitch):
                                    case nameof(DeviceType.LightMixSwitch):
                                        LightSwitch tempLightSwitch = (LightSwitch)JsonConvert.DeserializeObject(UTF8Encoding.UTF8.GetString(FileUtils.ReadFile(path)), strs[1] == nameof(DeviceType.LightMixSwitch) ? typeof(LightMixSwitch) : typeof(LightSwitch));
                                        if (tempLightSwitch == null)
                                            continue;
                                        Control.ControlBytesSendHasReturn(Command.SetSingleLight, tempLightSwitch.SubnetID, tempLightSwitch.DeviceID, new byte[] { tempLightSwitch is LightMixSwitch ? ((LightMixSwitch)tempLightSwitch).PhysicsLoopID : tempLightSwitch.LoopID, tempLightSwitch.CurrentBrightness, 0, 0 });
                                        break;
                                    case nameof(DeviceType.LightLogic):
                                        LightLogic tempLightRGB = JsonConvert.DeserializeObject<LightLogic>(UTF8Encoding.UTF8.GetString(FileUtils.ReadFile(path)));
                                        if (tempLightRGB != null)
                                        {
                                            if (tempLightRGB.Type == DeviceType.LightLogic)
                                            {
                                                if (tempLightRGB.CurrentBrightness > 0)
                                                {
                                                    try
                                                    {

                                                        byte delayTimeOpen = room.DelayTime[tempLightRGB.LightDimmingID + "Open"];

                                                    }
                                                    catch
                                                    {
                                                    }

                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        byte delayTimeClose = room.DelayTime[tempLightRGB.LightDimmingID + "Close"];
                                                    }
                                                    catch
                                                    {
                                                    }

                                                }
                                            }
                                            Control.ControlBytesSend(Command.SetLogicLoopColor, tempLightRGB.SubnetID, tempLightRGB.DeviceID, new byte[] { tempLightRGB.LoopID, tempLightRGB.CurrentBrightness, 254, tempLightRGB.CustomDelayTimeOpen, tempLightRGB.CustomDelayTimeClose, 3, tempLightRGB.RStatus, tempLightRGB.GStatus, tempLightRGB.BStatus, 0, 0 });
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        });
                    }
                    catch
                    {

                    }
                    finally
                    {
                        MainPage.Loading.Hide();
                    }
                };
            }
        }

        /// <summary>
        /// Adds a scene when called with no argument, and edits the given scene otherwise. Device
        /// buttons build matching lists of snapshot paths and devices. On Save, each chosen
        /// device's current state is written as a snapshot, and the scene is saved under
        /// "&lt;room&gt;_LightScene_&lt;name&gt;".
        /// </summary>
        private void LightSceneDialog(Scene scene = null)
        {
            Dialog dialog = new Dialog();
            FrameLayout dialogView = new FrameLayout()
            {
                BackgroundColor = SkinStyle.Current.DialogColor,
                Width = Application.GetRealWidth(478),
                Height = Application.GetRealHeight(710),
                Gravity = Gravity.Center,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                Radius = 5,
            };
            dialog.AddChidren(dialogView);
            Button title = new Button()
            {
                Height = Application.GetRealHeight(80),
                TextAlignment = TextAlignment.Center,
                Enable = false,
                TextID = MyInternationalizationString.AddLightScene,
                BackgroundColor = SkinStyle.Current.DialogTitle,
            };
            dialogView.AddChidren(title);

            FrameLayout remarkView = new FrameLayout()
            {
                Height = Application.GetRealHeight(80),
                Y = title.Bottom,
                BackgroundColor = SkinStyle.Current.SubtitleView,
            };
            dialogView.AddChidren(remarkView);

            Button btnRemark = new Button()
            {
                Width = Application.GetRealWidth(110),
                X = Application.GetRealWidth(20),
                TextID = MyInternationalizationString.Remark,
                TextColor = SkinStyle.Current.DialogTextColor,
            };
            remarkView.AddChidren(btnRemark);
            EditText etRemark = new EditText()
            {
                Width = Application.GetRealWidth(300),
                Height = Application.GetRealHeight(50),
                X = btnRemark.Right + Application.GetRealWidth(10),
                Y = Application.GetRealHeight(15),
                BorderColor = SkinStyle.Current.White20Transparent,
                TextColor = SkinStyle.Current.TextColor,
                TextAlignment = TextAlignment.Center,
                BackgroundColor = SkinStyle.Current.DialogColor,
                BorderWidth = 1,
                Radius = 5,
            };
            if (scene != null)
            {
                etRemark.Text = scene.Name;
                title.TextID = MyInternationalizationString.ModifyLightScene;
            }
            remarkView.AddChidren(etRemark);

            VerticalScrolViewLayout contentView = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(380),
                Y = remarkView.Bottom + Application.GetRealHeight(10),
            };
            dialogView.AddChidren(contentView);
            FrameLayout equipmentListView = new FrameLayout()
            {
                BackgroundColor = SkinStyle.Current.DialogColor,
            };
            contentView.AddChidren(equipmentListView);
            int count = 0;
            List<Common> lightEquipmentList = room.DeviceList.FindAll(obj => obj.Type == DeviceType.LightSwitch
                || obj.Type == DeviceType.LightDimming
                || obj.Type == DeviceType.LightRGB
                 || obj.Type == DeviceType.LightDALI
                 || obj.Type == DeviceType.LightMixSwitch
                || obj.Type == DeviceType.LightMixDimming);
            List<string> lightScenePathList = new List<string>();
            List<Common> lightSceneList = new List<Common>();
            // The device grid grows only past 10 devices, at 105 units per pair. For example, 12
            // devices give 12/2*105 = 630, and an odd count loses its last half row to integer
            // division.
            if (lightEquipmentList.Count > 10)
            {
                equipmentListView.Height = Application.GetRealHeight(lightEquipmentList.Count / 2 * 105);
            }

            if (scene == null)
                scene = new Scene();

            foreach (Common tempCurtain in lightEquipmentList)
            {
                Button btnEquipment = new Button()
                {
                    Width = (equipmentListView.Width - Application.GetRealWidth(50)) / 2,
                    Height = Application.GetRealHeight(85),
                    X = Application.GetRealHeight(30),
                    Y = Application.GetRealHeight(5),
                    TextAlignment = TextAlignment.Center,
                    BackgroundColor = SkinStyle.Current.ButtonColor,
                    SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                    TextColor = SkinStyle.Current.TextColor1,
                };
                btnEquipment.Tag = tempCurtain;
                btnEquipment.Text = tempCurtain.Name;

                foreach (string path in scene.DeviceFilePathList)
                {
                    // A device is pre-selected when a stored path contains its class name (as
                    // the path was made, so LightLogic for an RGB light), subnet, device and
                    // two-digit loop. The matching path is then found by the same class name.
                    if (path.Contains(tempCurtain.GetType().Name + "_" + tempCurtain.SubnetID.ToString() + "_" + tempCurtain.DeviceID.ToString() + "_" + (tempCurtain.LoopID < 10 ? "0" + tempCurtain.LoopID.ToString() : tempCurtain.LoopID.ToString())))
                    {
                        btnEquipment.IsSelected = true;
                        Common common = (Common)btnEquipment.Tag;
                        string str = scene.DeviceFilePathList.Find(obj => obj.EndsWith(common.GetType().Name + "_" + common.SubnetID.ToString() + "_" + common.DeviceID.ToString() + "_" + (common.LoopID < 10 ? "0" + common.LoopID.ToString() : common.LoopID.ToString())));
                        lightScenePathList.Add(str);
                        lightSceneList.Add(common);
                    }
                }
                // Buttons fill two columns. count/2 gives the row and count%2 gives the column.
                // For example, the fifth device (count 4) goes in row 2, column 0.
                if (count < 2)
                {
                    btnEquipment.X = count * (btnEquipment.Width + Application.GetRealWidth(10)) + Application.GetRealWidth(20);
                    count++;
                }
                else
                {
                    btnEquipment.X = (count % 2) * (btnEquipment.Width + Application.GetRealWidth(10)) + Application.GetRealWidth(20);
                    btnEquipment.Y = (count / 2) * (btnEquipment.Height + Application.GetRealHeight(10)) + Application.GetRealHeight(10);
                    count++;
                }
                equipmentListView.AddChidren(btnEquipment);
                btnEquipment.MouseUpEventHandler += (sender3, e3) =>
                {
                    Common common = (Common)btnEquipment.Tag;
                    string filePath;
                    if (btnEquipment.IsSelected)
                    {
                        filePath = lightScenePathList.Find(obj => obj.EndsWith(common.GetType().Name + "_" + common.SubnetID.ToString() + "_" + common.DeviceID.ToString() + "_" + (common.LoopID < 10 ? "0" + common.LoopID.ToString() : common.LoopID.ToString())));
                        lightScenePathList.Remove(filePath);
                        lightSceneList.Remove(common);
                        btnEquipment.IsSelected = false;
                    }
                    else
                    {
                        // A new snapshot path gets the current tick count so that every save makes
                        // a unique file. The type, subnet, device and padded loop are added after
                        // it and read back when the scene is replayed.
                        filePath = "RoomLightScene" + DateTime.Now.Ticks + "_" + common.GetType().Name + "_" + common.SubnetID.ToString() + "_" + common.DeviceID.ToString() + "_" + (common.LoopID < 10 ? "0" + common.LoopID.ToString() : common.LoopID.ToString());
                        lightScenePathList.Add(filePath);
                        lightSceneList.Add(common);
                        btnEquipment.IsSelected = true;
                    }
                };
            }

            HorizontalScrolViewLayout iconView = new HorizontalScrolViewLayout()
            {
                Y = contentView.Bottom + Application.GetRealHeight(5),
                Height = Application.GetRealHeight(75),
                BackgroundColor = SkinStyle.Current.SubtitleView,
            };
            dialogView.AddChidren(iconView);
            for (int index = 1; index < 7; index++)
            {
                string title1 = "Light/LightSceneIcon" + index + ".png";
                string title2 = "Light/LightSceneIcon" + index + "On.png";
                Button btnIcon = new Button()
                {
                    Width = Application.GetRealWidth(79),
                    UnSelectedImagePath = title1,
                    SelectedImagePath = title2,
                    IsSelected = scene.SceneIconPath == (title1) ? true : false,
                };
                btnIcon.Tag = index;
                iconView.AddChidren(btnIcon);
                if (index < 6)
                {
                    Button line1 = new Button()
                    {
                        Width = Application.GetRealWidth(2),
                        BackgroundColor = SkinStyle.Current.DialogColor,
                    };
                    iconView.AddChidren(line1);
                }
                btnIcon.MouseUpEventHandler += (sender2, e2) =>
                {

                    // The icon buttons and the divider lines sit in the same row, and dividers
                    // have a null Tag, so they are cleared as well. The tapped icon toggles, and
                    // only the selected icon's path is stored on the scene.
                    for (int z = 0; z < iconView.ChildrenCount; z++)
                    {
                        if ((((Button)(iconView.GetChildren(z))).Tag != btnIcon.Tag))
                        {
                            ((Button)(iconView.GetChildren(z))).IsSelected = false;
                        }
                    }
                    btnIcon.IsSelected = btnIcon.IsSelected ? false : true;
                    if (btnIcon.IsSelected)
                        scene.SceneIconPath = btnIcon.UnSelectedImagePath;
                };
            }


            FrameLayout line = new FrameLayout()
            {
                Y = iconView.Bottom + Application.GetRealHeight(1),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.DialogTitle,
            };
            dialogView.AddChidren(line);

            Button btnNo = new Button()
            {
                Width = Application.GetRealWidth(239),
                TextID = MyInternationalizationString.Cancel,
            };
            line.AddChidren(btnNo);
            btnNo.MouseUpEventHandler += (sender, e) =>
            {
                dialog.Close();
            };

            Button line2 = new Button()
            {
                BackgroundColor = SkinStyle.Current.DialogColor,
                Width = 1,
                X = btnNo.Right,
                Y = 3,
            };
            line.AddChidren(line2);

            Button btnYes = new Button()
            {
                Width = Application.GetRealWidth(239),
                X = line2.Right,
                TextID = MyInternationalizationString.SAVE,
            };
            line.AddChidren(btnYes);
            btnYes.MouseUpEventHandler += (sender, e) =>
            {
                string remark = etRemark.Text.Trim();
                if (string.IsNullOrEmpty(remark))
                {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseEnterSceneName), Language.StringByID(MyInternationalizationString.Close)).Show();
                    return;
                }
                else
                {
                    string newName = room.Name + "_LightScene_" + remark;
                    // On a rename, the new name must not already be in the room's list. The old
                    // scene file and list entry are then removed. When the name is unchanged, the
                    // existing entry is kept.
                    if (remark != scene.Name)
                    {
                        if (room.LightScenePathList.Contains(newName))
                        {
                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.HaveTheSame), Language.StringByID(MyInternationalizationString.Close)).Show();
                            return;
                        }
                        else
                        {
                            FileUtils.DeleteFile(room.Name + "_LightScene_" + scene.Name);
                            room.LightScenePathList.Remove(room.Name + "_LightScene_" + scene.Name);
                            room.LightScenePathList.Add(newName);
                        }
                    }

                    // The snapshot list is rebuilt from the dialog's choices. The two lists are
                    // parallel, so index i of the paths belongs to index i of the devices.
                    scene.DeviceFilePathList.Clear();
                    for (int index = 0; index < lightScenePathList.Count; index++)
                    {
                        string lightScenePath = lightScenePathList[index];
                        Common lightDevice = lightSceneList[index];
                        switch (lightDevice.Type)
                        {
                            case DeviceType.LightDimming:
                                FileUtils.WriteFileByBytes(lightScenePath, CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject((LightDimming)lightDevice)));
                                break;
                            case DeviceType.LightSwitch:
                                FileUtils.WriteFileByBytes(lightScenePath, CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject((LightSwitch)lightDevice)));
                                break;
                            case DeviceType.LightRGB:
                                FileUtils.WriteFileByBytes(lightScenePath, CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject((LightLogic)lightDevice)));
                                break;
                            case DeviceType.LightDALI:
                                FileUtils.WriteFileByBytes(lightScenePath, CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject((LightDALI)lightDevice)));
                                break;
                            case DeviceType.LightMixDimming:
                                FileUtils.WriteFileByBytes(lightScenePath, CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject((LightMixDimming)lightDevice)));
                                break;
                            case DeviceType.LightMixSwitch:
                                FileUtils.WriteFileByBytes(lightScenePath, CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject((LightMixSwitch)lightDevice)));
                                break;
                            default:
                                break;
                        }
                    }
                    scene.DeviceFilePathList.AddRange(lightScenePathList);
                    scene.Name = etRemark.Text.Trim();
                    room.Save(nameof(Room) + "_" + room.Name);
                    scene.Save(newName);
                    addLightScenes();
                    dialog.Close();
                }
            };
            dialog.Show();
        }

        void addLights()
        {
            foreach (Common tempCurtain in room.DeviceList.FindAll(obj => obj.Type == DeviceType.LightSwitch || obj.Type == DeviceType.LightMixSwitch))
            {
                LightSwitch tempSiwtch = tempCurtain as LightSwitch;
                FrameLayout currentBackView = new FrameLayout()
                {
                    Height = Application.GetRealHeight(130),
                };
                currentBackView.AddTag("UpdataKey", tempCurtain.CommonLoopID);
                lightListView.AddChidren(currentBackView);

                Button lineh1 = new Button()
                {
                    Y = Application.GetRealHeight(127),
                    Height = Application.GetRealHeight(3),
                    BackgroundColor = SkinStyle.Current.MainColor,
                    SelectedBackgroundColor = SkinStyle.Current.MainColor,
                };
                currentBackView.AddChidren(lineh1);

                Button btnName = new Button()
                {
                    X = Application.GetRealWidth(20),
                    TextAlignment = TextAlignment.Left,
                    Text = tempCurtain.Name,
                    Enable = false,
                    TextColor = SkinStyle.Current.TextColor1,
                    SelectedTextColor = SkinStyle.Current.TextColor1,
                };
                currentBackView.AddChidren(btnName);

                Button btnMode = new Button()
                {
                    Width = Application.GetMinRealAverage(90),
                    Height = Application.GetMinRealAverage(53),
                    X = Application.GetRealWidth(530),
                    Gravity = Gravity.Left,
                    UnSelectedImagePath = "Item/SwitchClose.png",
                    SelectedImagePath = "Item/SwitchOpen.png",
                };
                currentBackView.AddChidren(btnMode);
                btnMode.MouseUpEventHandler += (sender3, e3) =>
                {
                    btnMode.IsSelected = !btnMode.IsSelected;
                    if (btnMode.IsSelected)
                    {
                        // A switched light has only two levels on the bus: 100 for on and 0 for
                        // off.
                        tempSiwtch.CurrentBrightness = 100;
                    }
                    else
                    {
                        tempSiwtch.CurrentBrightness = 0;
                    }
                    if (tempSiwtch.Type == DeviceType.LightMixSwitch)
                    {
                        // Mixed switches are addressed by PhysicsLoopID rather than LoopID. Each
                        // press is sent three times.
                        Control.ControlBytesSend(Command.SetSingleLight, tempSiwtch.SubnetID, tempSiwtch.DeviceID, new byte[] { ((LightMixSwitch)tempSiwtch).PhysicsLoopID, tempSiwtch.CurrentBrightness, tempSiwtch.DelayTimeHeight, tempSiwtch.DelayTimeLow }, SendCount.Three);
                    }
                    else
                    {
                        Control.ControlBytesSend(Command.SetSingleLight, tempSiwtch.SubnetID, tempSiwtch.DeviceID, new byte[] { tempSiwtch.LoopID, tempSiwtch.CurrentBrightness, tempSiwtch.DelayTimeHeight, tempSiwtch.DelayTimeLow }, SendCount.Three);
                    }
                };
                // Only exactly 100 shows as on. Any other stored level leaves the switch shown as
                // off.
                if (tempSiwtch.CurrentBrightness == 100)
                {
                    btnMode.IsSelected = true;
                }
            }


            foreach (Common tempCurtain in room.DeviceList.FindAll(obj => obj.Type == DeviceType.LightDimming || obj.Type == DeviceType.LightMixDimming || obj.Type == DeviceType.LightDALI))
            {
                if (tempCurtain.Type == DeviceType.LightDALI)
                {
                    LightDALI light = tempCurtain as LightDALI;
                    if (light == null)
                    {
                        Utlis.WriteLine(" lightDali is null ");
                    }
                    FrameLayout currentBackView = new FrameLayout()
                    {
                        Height = Application.GetRealHeight(140),
                    };
                    // light is only logged when null, so a non-DALI object of DALI type would
                    // still fail here.
                    currentBackView.AddTag("UpdataKey", light.CommonLoopID);
                    if (light.TonesFunction)
                    {
                        currentBackView.Height = Application.GetRealHeight(230);
                    }
                    lightListView.AddChidren(currentBackView);

                    Button lineh1 = new Button()
                    {
                        Y = light.TonesFunction ? Application.GetRealHeight(227) : Application.GetRealHeight(127),
                        Height = Application.GetRealHeight(3),
                        BackgroundColor = SkinStyle.Current.MainColor,
                        SelectedBackgroundColor = SkinStyle.Current.MainColor,
                    };
                    currentBackView.AddChidren(lineh1);

                    Button btnName = new Button()
                    {
                        X = Application.GetRealWidth(20),
                        Y = Application.GetRealHeight(10),
                        TextAlignment = light.DimmingFunction ? TextAlignment.TopLeft : TextAlignment.Left,
                        Text = room.Name + "-" + light.Name,
                        TextColor = SkinStyle.Current.TextColor1,
                        SelectedTextColor = SkinStyle.Current.TextColor1,
                        Enable = false,
                    };
                    if (!light.DimmingFunction)
                    {
                        btnName.Y = 0;
                    }
                    currentBackView.AddChidren(btnName);

                    Button brightnessTextView = new Button()
                    {
                        Width = Application.GetRealWidth(420),
                        Height = Application.GetRealHeight(25),
                        X = Application.GetRealWidth(20),
                        Y = Application.GetRealHeight(60),
                        TextSize = 10,
                        TextID = MyInternationalizationString.brightness,
                        TextAlignment = TextAlignment.Left,
                    };
                    currentBackView.AddChidren(brightnessTextView);
                    HorizontalSeekBar tempLightSeekBar = new HorizontalSeekBar()
                    {
                        Width = Application.GetRealWidth(420),
                        Height = Application.GetRealHeight(70),
                        X = Application.GetRealWidth(20),
                        Y = brightnessTextView.Bottom,
                        Visible = light.DimmingFunction,
                    };
                    tempLightSeekBar.Tag = DateTime.MinValue;
                    tempLightSeekBar.Progress = (int)light.CurrentBrightness;
                    tempLightSeekBar.ThumbColor = SkinStyle.Current.ThumbColor;
                    currentBackView.AddChidren(tempLightSeekBar);

                    if (light.TonesFunction)
                    {
                        Button tempTone = new Button()
                        {
                            Width = Application.GetRealWidth(420),
                            Height = Application.GetRealHeight(25),
                            X = Application.GetRealWidth(20),
                            Y = tempLightSeekBar.Bottom,
                            TextID = MyInternationalizationString.Tones,
                            TextAlignment = TextAlignment.Left,
                            TextSize = 10,
                        };
                        currentBackView.AddChidren(tempTone);
                        HorizontalSeekBar lightTonesSeekBar = new HorizontalSeekBar()
                        {
                            Width = Application.GetRealWidth(420),
                            Height = Application.GetRealHeight(60),
                            X = Application.GetRealWidth(20),
                            Y = tempTone.Bottom,
                        };
                        lightTonesSeekBar.Tag = DateTime.MinValue;
                        lightTonesSeekBar.Max = light.TonesRange / 100;
                        // Tone values travel in steps of 100, so progress is the offset from
                        // WarmTones in hundreds. For example, with WarmTones 2700 and CurTone 3900
                        // the progress is 12, and with TonesRange 3800 the maximum is 38.
                        lightTonesSeekBar.Progress = (light.CurTone - light.WarmTones) / 100;
                        lightTonesSeekBar.ThumbColor = SkinStyle.Current.ThumbColor;
                        currentBackView.AddChidren(lightTonesSeekBar);
                        lightTonesSeekBar.AddTag("SeekBar", "Tones");
                        lightTonesSeekBar.ProgressChanged += (sender2, e4) =>
                        {
                            // The slider position goes back to a tone value in steps of 100 and is
                            // sent high byte first. For example, progress 12 with WarmTones 2700
                            // gives 3900, which is sent as high 15 and low 60 (15*256 + 60 =
                            // 3900).
                            int tones = e4 * 100 + light.WarmTones;
                            light.CurTones_High = (byte)(tones / 256);
                            light.CurTones_Low = (byte)(tones % 256);
                            // The 100 ms gate reads and writes the seek bar Tag, so sends during a
                            // drag happen at most about ten times a second. Release always sends
                            // the final tone, whatever the gate did.
                            Task.Run(() =>
                            {
                                if ((DateTime.Now - (DateTime)lightTonesSeekBar.Tag).TotalMilliseconds < 100)
                                    return;
                                lightTonesSeekBar.Tag = DateTime.Now;
                                Control.ControlBytesSend(Command.control_lamp_color_Temperature, light.SubnetID, light.DeviceID, new byte[] { light.LoopID, light.CurTones_High, light.CurTones_Low });
                            });
                        };
                        lightTonesSeekBar.MouseUpEventHandler += (sender2, e4) =>
                        {
                            // Stamping the Tag on release also blocks the ProgressChanged sender
                            // and the 3-second guard in UpdateStatus. Without it, a bus reply
                            // arriving just after release could jump the slider back.
                            lightTonesSeekBar.Tag = DateTime.Now;
                            int tones = lightTonesSeekBar.Progress * 100 + light.WarmTones;
                            light.CurTones_High = (byte)(tones / 256);
                            light.CurTones_Low = (byte)(tones % 256);
                            Control.ControlBytesSend(Command.control_lamp_color_Temperature, light.SubnetID, light.DeviceID, new byte[] { light.LoopID, light.CurTones_High, light.CurTones_Low });
                            FileUtils.SaveEquipmentMessage(light, light.LoopID.ToString());
                        };
                    }

                    Button tempSwitch = new Button()
                    {
                        Width = Application.GetMinRealAverage(90),
                        Height = Application.GetMinRealAverage(53),
                        X = Application.GetRealWidth(530),
                        Y = Application.GetRealHeight(50),
                        UnSelectedImagePath = "Item/SwitchClose.png",
                        SelectedImagePath = "Item/SwitchOpen.png",
                    };
                    currentBackView.AddChidren(tempSwitch);
                    // The seek bar carries the row key as well as the row. UpdateStatus matches
                    // rows, and bars tagged "SeekBar" are skipped there.
                    tempLightSeekBar.AddTag("UpdataKey", light.CommonLoopID);
                    tempLightSeekBar.ProgressChanged += (senderp, ep) =>
                    {
                        tempLightSeekBar.Tag = DateTime.Now;
                        if (tempLightSeekBar.Progress > 0)
                        {
                            tempSwitch.IsSelected = true;
                        }
                        else
                        {
                            tempSwitch.IsSelected = false;
                        }
                        light.LastOpenBrightness = light.CurrentBrightness = (byte)ep;
                        // The Tag was stamped on the line above, so this difference is always
                        // under 500 ms. During a drag only the ends, 0 and 100, are sent at once,
                        // and other levels go out when the finger is released.
                        if ((DateTime.Now - (DateTime)tempLightSeekBar.Tag).TotalMilliseconds < 500)
                        {
                            if (tempLightSeekBar.Progress == 0 || tempLightSeekBar.Progress == 100)
                                Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[] { light.LoopID, (byte)ep, 0, 0 });
                        }
                        else
                        {
                            Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[] { light.LoopID, (byte)ep, 0, 0 });
                        }
                    };
                    tempLightSeekBar.MouseUpEventHandler += (sender1, e1) =>
                    {
                        tempLightSeekBar.Tag = DateTime.Now;
                        light.LastOpenBrightness = Convert.ToByte(tempLightSeekBar.Progress);
                        Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[] { light.LoopID, (byte)tempLightSeekBar.Progress, 0, 0 }, SendCount.Three);
                        if (tempLightSeekBar.Progress > 0)
                        {
                            tempSwitch.IsSelected = true;
                            light.LastOpenBrightness = light.CurrentBrightness = (byte)tempLightSeekBar.Progress;
                        }
                        else
                        {
                            tempSwitch.IsSelected = false;
                        }
                    };
                    tempSwitch.MouseUpEventHandler += (sender3, e3) =>
                    {
                        tempSwitch.IsSelected = !tempSwitch.IsSelected;
                        if (tempSwitch.IsSelected)
                        {
                            // Switching on restores the last level the user chose, and falls back
                            // to 100 when none is stored.
                            tempLightSeekBar.Progress = light.LastOpenBrightness <= 0 ? 100 : light.LastOpenBrightness;
                        }
                        else
                        {
                            tempLightSeekBar.Progress = 0;
                        }
                        light.CurrentBrightness = (byte)tempLightSeekBar.Progress;
                        Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[] { light.LoopID, light.CurrentBrightness, 0, 0 }, SendCount.Three);
                    };
                    if (light.CurrentBrightness > 0)
                    {
                        tempSwitch.IsSelected = true;
                    }
                }
                else
                {
                    LightDimming lightDimming = tempCurtain as LightDimming;
                    FrameLayout currentBackView = new FrameLayout()
                    {
                        Height = Application.GetRealHeight(130),
                    };
                    currentBackView.AddTag("UpdataKey", tempCurtain.CommonLoopID);
                    lightListView.AddChidren(currentBackView);

                    Button lineh1 = new Button()
                    {
                        Y = Application.GetRealHeight(127),
                        Height = Application.GetRealHeight(3),
                        BackgroundColor = SkinStyle.Current.MainColor,
                        SelectedBackgroundColor = SkinStyle.Current.MainColor,
                    };
                    currentBackView.AddChidren(lineh1);
                    Button btnName = new Button()
                    {
                        X = Application.GetRealWidth(20),
                        Y = Application.GetRealHeight(10),
                        Height = Application.GetRealHeight(40),
                        TextAlignment = TextAlignment.Left,
                        TextColor = SkinStyle.Current.TextColor1,
                        SelectedTextColor = SkinStyle.Current.TextColor1,
                        Text = tempCurtain.Name,
                    };
                    if (!lightDimming.DimmingFunction)
                    {
                        btnName.Gravity = Gravity.Left;
                        btnName.Y = 0;
                    }

                    currentBackView.AddChidren(btnName);

                    HorizontalSeekBar tempLightSeekBar = new HorizontalSeekBar()
                    {
                        Width = Application.GetRealWidth(380),
                        Height = Application.GetRealHeight(70),
                        X = Application.GetRealWidth(20),
                        Y = Application.GetRealHeight(50),
                        Visible = lightDimming.DimmingFunction,
                        Progress = (int)lightDimming.CurrentBrightness,
                        ThumbColor = SkinStyle.Current.ThumbColor,
                    };
                    tempLightSeekBar.Tag = DateTime.MinValue;
                    currentBackView.AddChidren(tempLightSeekBar);

                    Button btnLightSetting = new Button()
                    {
                        Width = Application.GetMinRealAverage(60),
                        Height = Application.GetMinRealAverage(60),
                        Radius = (uint)Application.GetRealHeight(30),
                        X = tempLightSeekBar.Right + Application.GetRealWidth(40),
                        Gravity = Gravity.Left,
                        UnSelectedImagePath = "Light/DimmingSetting.png",
                        SelectedImagePath = "Light/DimmingSetting.png",
                        Visible = lightDimming.DimmingFunction,
                    };
                    currentBackView.AddChidren(btnLightSetting);
                    btnLightSetting.MouseUpEventHandler += (sender, e) =>
                    {
                        Dialog dialog = new Dialog();
                        FrameLayout dialogView = new FrameLayout()
                        {
                            BackgroundColor = SkinStyle.Current.DialogColor,
                            Width = Application.GetRealWidth(480),
                            Height = Application.GetRealHeight(520),
                            Radius = 5,
                            BorderColor = SkinStyle.Current.Transparent,
                            BorderWidth = 0,
                            Gravity = Gravity.Center,
                        };
                        dialog.AddChidren(dialogView);
                        Button title = new Button()
                        {
                            Height = Application.GetRealHeight(70),
                            TextAlignment = TextAlignment.Center,
                            Enable = false,
                            TextID = MyInternationalizationString.DelayTime2,
                            BackgroundColor = SkinStyle.Current.DialogTitle,
                        };
                        dialogView.AddChidren(title);

                        Button btnDelayTimeON = new Button()
                        {
                            Width = Application.GetRealWidth(310),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(30),
                            TextAlignment = TextAlignment.Left,
                            Y = title.Bottom,
                            TextColor = SkinStyle.Current.TextColor,
                            TextID = MyInternationalizationString.DelayTimeON,
                        };
                        dialogView.AddChidren(btnDelayTimeON);

                        Button btnDelayTimeOnReduce = new Button()
                        {
                            Width = Application.GetRealWidth(64),
                            Height = Application.GetRealHeight(62),
                            X = Application.GetRealWidth(90),
                            Y = btnDelayTimeON.Bottom,
                            UnSelectedImagePath = "Light/Light-.png",
                            SelectedImagePath = "Light/Light-On.png",
                        };
                        dialogView.AddChidren(btnDelayTimeOnReduce);
                        Button btnDelayTimeOnText = new Button()
                        {
                            Width = Application.GetRealWidth(180),
                            Height = Application.GetRealHeight(62),
                            X = btnDelayTimeOnReduce.Right,
                            Y = btnDelayTimeOnReduce.Y,
                            BackgroundColor = SkinStyle.Current.LightDialogTextColor,
                            Text = (lightDimming.CustomDelayTimeOpen.ToString() + "s"),
                            TextSize = 12,
                            TextColor = SkinStyle.Current.TextColor,
                        };
                        dialogView.AddChidren(btnDelayTimeOnText);
                        Button btnDelayTimeOnAdd = new Button()
                        {
                            Width = Application.GetRealWidth(64),
                            Height = Application.GetRealHeight(62),
                            X = btnDelayTimeOnText.Right,
                            Y = btnDelayTimeOnReduce.Y,
                            UnSelectedImagePath = "Light/Light+.png",
                            SelectedImagePath = "Light/Light+On.png",
                        };
                        dialogView.AddChidren(btnDelayTimeOnAdd);
                        // newTime is shared by all four +/- buttons of this dialog.
                        // DateTime.MaxValue means no button is held. Any button's release sets it
                        // back, which ends whichever repeat loop is running.
                        DateTime newTime = DateTime.MaxValue;
                        byte delayTimeOn = lightDimming.CustomDelayTimeOpen;
                        btnDelayTimeOnAdd.MouseDownEventHandler += (sender2, e2) =>
                        {
                            btnDelayTimeOnAdd.IsSelected = true;
                            // The delay is kept between 0 and 60 seconds. The + button stops at 60
                            // and the - button stops at 0, so the byte never wraps.
                            if (delayTimeOn > 59)
                                return;
                            btnDelayTimeOnText.Text = (++delayTimeOn).ToString() + "s";
                            newTime = DateTime.Now;
                            Task.Run(() =>
                            {
                                // The repeat loop runs while the button is held. After the first
                                // full second it steps once every 100 ms, and each step posts its
                                // text update to the UI thread.
                                while (newTime != DateTime.MaxValue)
                                {
                                    Thread.Sleep(100);
                                    if ((DateTime.Now - newTime).TotalSeconds > 1)
                                    {
                                        if (delayTimeOn > 59)
                                            break;
                                        else
                                        {
                                            delayTimeOn++;
                                            Application.RunOnMainThread(() =>
                                            {
                                                btnDelayTimeOnText.Text = delayTimeOn.ToString() + "s";
                                            });
                                        }
                                    }
                                }
                            });
                        };
                        btnDelayTimeOnAdd.MouseUpEventHandler += (sender2, e2) =>
                        {
                            btnDelayTimeOnAdd.IsSelected = false;
                            newTime = DateTime.MaxValue;
                        };
                        btnDelayTimeOnReduce.MouseDownEventHandler += (sender2, e2) =>
                        {
                            btnDelayTimeOnReduce.IsSelected = true;
                            if (delayTimeOn == 0)
                                return;
                            btnDelayTimeOnText.Text = (--delayTimeOn).ToString() + "s";
                            newTime = DateTime.Now;
                            Task.Run(() =>
                            {
                                while (newTime != DateTime.MaxValue)
                                {
                                    Thread.Sleep(100);
                                    if ((DateTime.Now - newTime).TotalSeconds > 1)
                                    {
                                        if (delayTimeOn == 0)
                                            break;
                                        else
                                        {
                                            delayTimeOn--;
                                            Application.RunOnMainThread(() =>
                                            {
                                                btnDelayTimeOnText.Text = delayTimeOn.ToString() + "s";
                                            });
                                        }
                                    }
                                }
                            });
                        };
                        btnDelayTimeOnReduce.MouseUpEventHandler += (sender2, e2) =>
                        {
                            btnDelayTimeOnReduce.IsSelected = false;
                            newTime = DateTime.MaxValue;
                        };

                        Button btnDelayTimeOFF = new Button()
                        {
                            Width = Application.GetRealWidth(310),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(30),
                            TextAlignment = TextAlignment.Left,
                            Y = btnDelayTimeOnReduce.Bottom,
                            TextColor = SkinStyle.Current.TextColor,
                            TextID = MyInternationalizationString.DelayTimeOFF,
                        };
                        dialogView.AddChidren(btnDelayTimeOFF);

                        Button btnDelayTimeOffReduce = new Button()
                        {
                            Width = Application.GetRealWidth(64),
                            Height = Application.GetRealHeight(62),
                            X = Application.GetRealWidth(90),
                            Y = btnDelayTimeOFF.Bottom,
                            UnSelectedImagePath = "Light/Light-.png",
                            SelectedImagePath = "Light/Light-On.png",
                        };
                        dialogView.AddChidren(btnDelayTimeOffReduce);
                        Button btnDelayTimeOffText = new Button()
                        {
                            Width = Application.GetRealWidth(180),
                            Height = Application.GetRealHeight(62),
                            X = btnDelayTimeOffReduce.Right,
                            Y = btnDelayTimeOffReduce.Y,
                            BackgroundColor = SkinStyle.Current.LightDialogTextColor,
                            Text = (lightDimming.CustomDelayTimeClose.ToString() + "s"),
                            TextSize = 12,
                            TextColor = SkinStyle.Current.TextColor,
                        };
                        dialogView.AddChidren(btnDelayTimeOffText);
                        Button btnDelayTimeOffAdd = new Button()
                        {
                            Width = Application.GetRealWidth(64),
                            Height = Application.GetRealHeight(62),
                            X = btnDelayTimeOffText.Right,
                            Y = btnDelayTimeOffReduce.Y,
                            UnSelectedImagePath = "Light/Light+.png",
                            SelectedImagePath = "Light/Light+On.png",
                        };
                        dialogView.AddChidren(btnDelayTimeOffAdd);
                        byte delayTimeOff = lightDimming.CustomDelayTimeClose;
                        btnDelayTimeOffAdd.MouseDownEventHandler += (sender2, e2) =>
                        {
                            btnDelayTimeOffAdd.IsSelected = true;
                            if (delayTimeOff > 59)
                                return;
                            btnDelayTimeOffText.Text = (++delayTimeOff).ToString() + "s";
                            newTime = DateTime.Now;
                            Task.Run(() =>
                            {
                                while (newTime != DateTime.MaxValue)
                                {
                                    Thread.Sleep(100);
                                    if ((DateTime.Now - newTime).TotalSeconds > 1)
                                    {
                                        if (delayTimeOff > 59)
                                            break;
                                        else
                                        {
                                            delayTimeOff++;
                                            Application.RunOnMainThread(() =>
                                            {
                                                btnDelayTimeOffText.Text = delayTimeOff.ToString() + "s";
                                            });
                                        }
                                    }
                                }
                            });
                        };
                        btnDelayTimeOffAdd.MouseUpEventHandler += (sender2, e2) =>
                        {
                            btnDelayTimeOffAdd.IsSelected = false;
                            newTime = DateTime.MaxValue;
                        };
                        btnDelayTimeOffReduce.MouseDownEventHandler += (sender2, e2) =>
                        {
                            btnDelayTimeOffReduce.IsSelected = true;
                            if (delayTimeOff == 0)
                                return;
                            btnDelayTimeOffText.Text = (--delayTimeOff).ToString() + "s";
                            newTime = DateTime.Now;
                            Task.Run(() =>
                            {
                                while (newTime != DateTime.MaxValue)
                                {
                                    Thread.Sleep(100);
                                    if ((DateTime.Now - newTime).TotalSeconds > 1)
                                    {
                                        if (delayTimeOff == 0)
                                            break;
                                        else
                                        {
                                            delayTimeOff--;
                                            Application.RunOnMainThread(() =>
                                            {
                                                btnDelayTimeOffText.Text = delayTimeOff.ToString() + "s";
                                            });
                                        }
                                    }
                                }
                            });
                        };
                        btnDelayTimeOffReduce.MouseUpEventHandler += (sender2, e2) =>
                        {
                            btnDelayTimeOffReduce.IsSelected = false;
                            newTime = DateTime.MaxValue;
                        };

                        FrameLayout backView = new FrameLayout()
                        {
                            Y = Application.GetRealHeight(440),
                            Height = Application.GetRealHeight(80),
                            BackgroundColor = SkinStyle.Current.DialogTitle,
                        };
                        dialogView.AddChidren(backView);

                        Button btnNo = new Button()
                        {
                            Width = Application.GetRealWidth(239),
                            TextID = MyInternationalizationString.Cancel,
                        };
                        backView.AddChidren(btnNo);
                        btnNo.MouseUpEventHandler += (sender2, e2) =>
                        {
                            dialog.Close();
                        };

                        Button line = new Button()
                        {
                            BackgroundColor = SkinStyle.Current.White20Transparent,
                            Width = 1,
                            X = btnNo.Right,
                        };
                        backView.AddChidren(line);

                        Button btnYes = new Button()
                        {
                            Width = Application.GetRealWidth(239),
                            X = line.Right,
                            TextID = MyInternationalizationString.SAVE,
                        };
                        backView.AddChidren(btnYes);
                        btnYes.MouseUpEventHandler += (sender3, e3) =>
                        {
                            // Delays are written both to the device object and to room.DelayTime
                            // under CommonLoopID + "Open"/"Close". The scene replay reads only the
                            // room dictionary.
                            lightDimming.CustomDelayTimeOpen = delayTimeOn;
                            lightDimming.CustomDelayTimeClose = delayTimeOff;
                            string id = lightDimming.CommonLoopID;
                            // The key is added when it is missing and overwritten when present, so
                            // saving twice never throws on a duplicate key.
                            if (room.DelayTime.ContainsKey(lightDimming.CommonLoopID + "Open"))
                            {
                                room.DelayTime[id + "Open"] = delayTimeOn;
                            }
                            else
                            {
                                room.DelayTime.Add(id + "Open", delayTimeOn);
                            }
                            if (room.DelayTime.ContainsKey(id + "Close"))
                            {
                                room.DelayTime[id + "Close"] = delayTimeOff;
                            }
                            else
                            {
                                room.DelayTime.Add(id + "Close", delayTimeOff);
                            }
                            room.Save(nameof(Room) + "_" + room.Name);
                            FileUtils.SaveEquipmentMessage(lightDimming, lightDimming.LoopID.ToString());
                            dialog.Close();
                        };
                        dialog.Show();
                    };

                    Button tempSwitch = new Button()
                    {
                        Width = Application.GetMinRealAverage(90),
                        Height = Application.GetMinRealAverage(53),
                        X = Application.GetRealWidth(530),
                        Gravity = Gravity.Left,
                        UnSelectedImagePath = "Item/SwitchClose.png",
                        SelectedImagePath = "Item/SwitchOpen.png",
                    };
                    currentBackView.AddChidren(tempSwitch);


                    tempLightSeekBar.ProgressChanged += (senderp, ep) =>
                    {
                        if (ep > 0)
                        {
                            tempSwitch.IsSelected = true;
                        }
                        else
                        {
                            tempSwitch.IsSelected = false;
                        }

                        // The ends of the range, 0 and 100, are always sent and reset the
                        // throttle. Values in between are sent at most once every 300 ms, so a
                        // drag does not flood the bus.
                        if (ep == 0 || ep == 100)
                        {
                            lightDimming.LastOpenBrightness = lightDimming.CurrentBrightness = (byte)ep;
                            if (lightDimming.Type == DeviceType.LightMixDimming)
                            {
                                Control.ControlBytesSend(Command.SetSingleLight, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { ((LightMixDimming)lightDimming).PhysicsLoopID, (byte)ep, 0, 0 });
                            }
                            else
                            {
                                Control.ControlBytesSend(Command.SetSingleLight, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.LoopID, (byte)ep, 0, 0 });
                            }
                            tempLightSeekBar.Tag = DateTime.Now;
                        }
                        else
                        {
                            // A move that lands inside the 300 ms window is dropped entirely and
                            // CurrentBrightness is not updated. The release handler sends the
                            // final Progress and keeps the state right.
                            if ((DateTime.Now - (DateTime)tempLightSeekBar.Tag).TotalMilliseconds < 300)
                                return;
                            tempLightSeekBar.Tag = DateTime.Now;
                            if (lightDimming.Type == DeviceType.LightMixDimming)
                            {
                                Control.ControlBytesSend(Command.SetSingleLight, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { ((LightMixDimming)lightDimming).PhysicsLoopID, (byte)ep, 0, 0 });
                            }
                            else
                            {
                                Control.ControlBytesSend(Command.SetSingleLight, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.LoopID, (byte)ep, 0, 0 });
                            }
                            lightDimming.LastOpenBrightness = lightDimming.CurrentBrightness = (byte)ep;
                        }
                    };
                    tempLightSeekBar.MouseUpEventHandler += (sender, e) =>
                    {
                        tempLightSeekBar.Tag = DateTime.Now;
                        if (lightDimming.Type == DeviceType.LightMixDimming)
                        {
                            Control.ControlBytesSend(Command.SetSingleLight, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { ((LightMixDimming)lightDimming).PhysicsLoopID, (byte)tempLightSeekBar.Progress, 0, 0 });
                        }
                        else
                        {
                            Control.ControlBytesSend(Command.SetSingleLight, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.LoopID, (byte)tempLightSeekBar.Progress, 0, 0 });
                        }

                        if (tempLightSeekBar.Progress > 0)
                        {
                            tempSwitch.IsSelected = true;
                            FileUtils.WriteFileByBytes("Equipment_" + typeof(LightDimming).Name + "_" + lightDimming.SubnetID.ToString() + "_" + lightDimming.DeviceID.ToString() + "_" + (lightDimming.LoopID < 10 ? "0" + lightDimming.LoopID.ToString() : lightDimming.LoopID.ToString()), CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(lightDimming)));
                        }
                        else
                        {
                            tempSwitch.IsSelected = false;
                        }
                        lightDimming.CurrentBrightness = (byte)tempLightSeekBar.Progress;
                    };
                    tempLightSeekBar.AddTag("UpdataKey", lightDimming.CommonLoopID);
                    tempSwitch.MouseUpEventHandler += (sender3, e3) =>
                    {
                        tempSwitch.IsSelected = !tempSwitch.IsSelected;
                        // A stored open level of 0 becomes 100, so switching on always lights the
                        // lamp fully rather than sending 0.
                        if (lightDimming.LastOpenBrightness == 0)
                        {
                            lightDimming.LastOpenBrightness = 100;
                        }
                        if (tempSwitch.IsSelected)
                        {
                            tempLightSeekBar.Progress = lightDimming.LastOpenBrightness;
                            FileUtils.WriteFileByBytes("Equipment_" + typeof(LightDimming).Name + "_" + lightDimming.SubnetID.ToString() + "_" + lightDimming.DeviceID.ToString() + "_" + (lightDimming.LoopID < 10 ? "0" + lightDimming.LoopID.ToString() : lightDimming.LoopID.ToString()), CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(lightDimming)));
                        }
                        else
                        {
                            tempLightSeekBar.Progress = 0;
                        }
                        lightDimming.CurrentBrightness = (byte)tempLightSeekBar.Progress;
                        byte delayTimeOpenHeight = 0;
                        byte delayTimeOpenLow = 0;
                        if (lightDimming.CurrentBrightness == 0)
                        {
                            // The delay is split into high and low bytes. Because delays are at
                            // most 60, the high byte is 0 and the low byte is the seconds. The
                            // close delay is used when turning off and the open delay when turning
                            // on.
                            delayTimeOpenHeight = Convert.ToByte(lightDimming.CustomDelayTimeClose / 256);
                            delayTimeOpenLow = Convert.ToByte(lightDimming.CustomDelayTimeClose % 256);
                        }
                        else
                        {
                            delayTimeOpenHeight = Convert.ToByte(lightDimming.CustomDelayTimeOpen / 256);
                            delayTimeOpenLow = Convert.ToByte(lightDimming.CustomDelayTimeOpen % 256);
                        }
                        if (lightDimming.Type == DeviceType.LightMixDimming)
                        {
                            Control.ControlBytesSend(Command.SetSingleLight, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { ((LightMixDimming)lightDimming).PhysicsLoopID, (byte)tempLightSeekBar.Progress, delayTimeOpenHeight, delayTimeOpenLow });
                        }
                        else
                        {
                            Control.ControlBytesSend(Command.SetSingleLight, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.LoopID, (byte)tempLightSeekBar.Progress, delayTimeOpenHeight, delayTimeOpenLow });
                        }
                        // Progress is set three times in this handler. The value left at the end
                        // comes from the switch state, so the slider shows LastOpenBrightness (or
                        // 100 if it is 0) when on, and 0 when off.
                        tempLightSeekBar.Progress = lightDimming.CurrentBrightness;
                        if (tempSwitch.IsSelected == true)
                        {
                            tempLightSeekBar.Progress = lightDimming.LastOpenBrightness <= 0 ? 100 : lightDimming.LastOpenBrightness;
                        }
                        else
                        {
                            tempLightSeekBar.Progress = 0;
                        }
                    };
                    if (lightDimming.CurrentBrightness > 0)
                    {
                        tempSwitch.IsSelected = true;
                    }
                }
            }

            foreach (Common tempCurtain in room.DeviceList.FindAll(obj => obj.Type == DeviceType.LightRGB))
            {
                LightLogic tempLightRGB = tempCurtain as LightLogic;
                // The type is forced to LightRGB on the shared device object. The scene save
                // dialog switches on Type and writes these as LightLogic, so the two must stay in
                // step.
                tempLightRGB.Type = DeviceType.LightRGB;
                FrameLayout currentBackView = new FrameLayout()
                {
                    Height = Application.GetRealHeight(130),
                };
                currentBackView.AddTag("UpdataKey", tempLightRGB.CommonLoopID + "RGB");
                lightListView.AddChidren(currentBackView);
                Button lineh21 = new Button()
                {
                    Y = Application.GetRealHeight(127),
                    Height = Application.GetRealHeight(3),
                    BackgroundColor = SkinStyle.Current.MainColor,
                    SelectedBackgroundColor = SkinStyle.Current.MainColor,
                };
                currentBackView.AddChidren(lineh21);
                Button btnName21 = new Button()
                {
                    X = Application.GetRealWidth(20),
                    Y = Application.GetRealHeight(10),
                    Height = Application.GetRealHeight(40),
                    TextAlignment = TextAlignment.Left,
                    Text = tempLightRGB.Name,
                    TextColor = SkinStyle.Current.TextColor1,
                    SelectedTextColor = SkinStyle.Current.TextColor1,
                };
                if (!tempLightRGB.DimmingFunction)
                    btnName21.Gravity = Gravity.Left;
                if (!tempLightRGB.DimmingFunction)
                    btnName21.Y = 0;
                currentBackView.AddChidren(btnName21);

                HorizontalSeekBar tempLightSeekBar = new HorizontalSeekBar()
                {
                    Width = Application.GetRealWidth(380),
                    Height = Application.GetRealHeight(70),
                    X = Application.GetRealWidth(20),
                    Y = Application.GetRealHeight(50),
                    Visible = tempLightRGB.DimmingFunction,
                    Progress = (int)tempLightRGB.CurrentBrightness,
                };
                tempLightSeekBar.Tag = DateTime.MinValue;
                tempLightSeekBar.ThumbColor = SkinStyle.Current.ThumbColor;
                currentBackView.AddChidren(tempLightSeekBar);

                Button btnLightSetting = new Button()
                {
                    Width = Application.GetRealWidth(60),
                    Height = Application.GetRealHeight(60),
                    Radius = (uint)Application.GetRealHeight(30),
                    X = tempLightSeekBar.Right + Application.GetRealWidth(20),
                    Gravity = Gravity.Left,
                    BackgroundColor = (uint)(0xFF000000 + tempLightRGB.RStatus * 256 * 256 + tempLightRGB.GStatus * 256 + tempLightRGB.BStatus),
                    SelectedBackgroundColor = (uint)(0xFF000000 + tempLightRGB.RStatus * 256 * 256 + tempLightRGB.GStatus * 256 + tempLightRGB.BStatus)
                };
                currentBackView.AddChidren(btnLightSetting);
                Button btnLightRGBSetting = new Button()
                {
                    Width = Application.GetRealWidth(60),
                    Height = Application.GetRealHeight(60),
                    Radius = (uint)Application.GetRealHeight(30),
                    X = tempLightSeekBar.Right + Application.GetRealWidth(20),
                    Gravity = Gravity.Left,
                    UnSelectedImagePath = "Light/RGBSetting.png",
                    SelectedImagePath = "Light/RGBSetting.png",
                };
                currentBackView.AddChidren(btnLightRGBSetting);
                btnLightRGBSetting.MouseUpEventHandler += (sender, e) =>
                 {
                     // lightLigicBytes is replaced by the read result. It stays null when the
                     // device does not answer, which is how the offline alert below is chosen.
                     byte[] lightLigicBytes = new byte[11];
                     Task.Run(() =>
                     {
                         try
                         {
                             Application.RunOnMainThread(() =>
                             {
                                 MainPage.Loading.Start("Loading..");
                             });
                             lightLigicBytes = Control.ControlBytesSendHasReturn(Command.ReadLogicLoopColor, tempLightRGB.SubnetID, tempLightRGB.DeviceID, new byte[] { tempLightRGB.LoopID });
                             Application.RunOnMainThread(() =>
                             {
                                 try
                                 {
                                     MainPage.Loading.Hide();
                                     if (lightLigicBytes == null)
                                     {
                                         new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                                         return;
                                     }
                                     // If the reply is not exactly 11 bytes, a zeroed frame is
                                     // used, so the colour starts black and brightness starts at 0
                                     // rather than indexing past the end.
                                     if (lightLigicBytes.Length != 11)
                                     {
                                         lightLigicBytes = new byte[11];
                                     }
                                     Dialog dialog = new Dialog()
                                     {
                                         BackgroundColor = SkinStyle.Current.ViewColor,
                                     };
                                     Button btnTop = new Button()
                                     {
                                         Height = Application.GetRealHeight(36),
                                         BackgroundColor = SkinStyle.Current.MainColor,
                                     };
                                     dialog.AddChidren(btnTop);
                                     Button btnTitle = new Button()
                                     {
                                         Y = btnTop.Bottom,
                                         Height = Application.GetRealHeight(90),
                                         TextAlignment = TextAlignment.Center,
                                         Enable = false,
                                         TextID = MyInternationalizationString.Setting,
                                         TextColor = SkinStyle.Current.TextColor1,
                                         BackgroundColor = SkinStyle.Current.MainColor,
                                         TextSize = 19,
                                     };
                                     dialog.AddChidren(btnTitle);
                                     Button btnColor = new Button()
                                     {
                                         Width = Application.GetRealWidth(100),
                                         Height = Application.GetRealHeight(40),
                                         X = Application.GetRealWidth(20),
                                         Y = btnTitle.Bottom + Application.GetRealHeight(50),
                                         Radius = 5,
                                         BackgroundColor = (uint)(0xFF000000 + lightLigicBytes[6] * 256 * 256 + lightLigicBytes[7] * 256 + lightLigicBytes[8])
                                     };
                                     dialog.AddChidren(btnColor);
                                     Button btnTextColor = new Button()
                                     {
                                         Width = Application.GetRealWidth(100),
                                         Height = Application.GetRealHeight(40),
                                         X = btnColor.X,
                                         Y = btnColor.Bottom,
                                         TextColor = SkinStyle.Current.TextColor1,
                                         Text = "Color",
                                     };
                                     dialog.AddChidren(btnTextColor);
                                     ColorPicker colorPicker = new ColorPicker()
                                     {
                                         X = Application.GetRealWidth(100),
                                         Y = btnTitle.Bottom + Application.GetRealHeight(30),
                                         Width = Application.GetMinRealAverage(440),
                                         Height = Application.GetMinRealAverage(440),
                                         ColorImagePath = "Item/PickerColorWheel.png",
                                     };
                                     dialog.AddChidren(colorPicker);
                                     DateTime colorChangeTime = DateTime.MinValue;
                                     colorPicker.ColorChaged += (sender2, e2) =>
                                     {
                                         // Colour changes are sent at most once every 500 ms; a
                                         // change inside the window is sent later by the trailing
                                         // send. colorChangeTime is shared with the brightness
                                         // slider below, so a colour send also holds off brightness
                                         // sends for that moment, and the other way round.
                                         lightLigicBytes[6] = e2[0];
                                         lightLigicBytes[7] = e2[1];
                                         lightLigicBytes[8] = e2[2];
                                         btnColor.BackgroundColor = (uint)(0xFF000000 + lightLigicBytes[6] * 256 * 256 + lightLigicBytes[7] * 256 + lightLigicBytes[8]);
                                         if ((DateTime.Now - colorChangeTime).TotalMilliseconds > 500)
                                         {
                                             Control.ControlBytesSend(Command.SetLogicLoopColor, tempLightRGB.SubnetID, tempLightRGB.DeviceID, lightLigicBytes);
                                             colorChangeTime = DateTime.Now;
                                         }
                                         else
                                         {
                                             Control.ControlBytesSendLater(Command.SetLogicLoopColor, tempLightRGB.SubnetID, tempLightRGB.DeviceID, lightLigicBytes, 500);
                                         }
                                     };
                                     Button btnDelayTimeON = new Button()
                                     {
                                         Width = Application.GetRealWidth(310),
                                         Height = Application.GetRealHeight(80),
                                         X = Application.GetRealWidth(30),
                                         TextAlignment = TextAlignment.Left,
                                         Y = colorPicker.Bottom,
                                         TextColor = SkinStyle.Current.TextColor1,
                                         TextID = MyInternationalizationString.DelayTimeON,
                                     };
                                     dialog.AddChidren(btnDelayTimeON);

                                     Button btnDelayTimeOnReduce = new Button()
                                     {
                                         Width = Application.GetRealWidth(64),
                                         Height = Application.GetRealHeight(62),
                                         X = Application.GetRealWidth(170),
                                         Y = btnDelayTimeON.Bottom,
                                         UnSelectedImagePath = "Light/Light-.png",
                                         SelectedImagePath = "Light/Light-On.png",
                                     };
                                     dialog.AddChidren(btnDelayTimeOnReduce);
                                     Button btnDelayTimeOnText = new Button()
                                     {
                                         Width = Application.GetRealWidth(180),
                                         Height = Application.GetRealHeight(62),
                                         X = btnDelayTimeOnReduce.Right,
                                         Y = btnDelayTimeOnReduce.Y,
                                         BackgroundColor = SkinStyle.Current.LightDialogTextColor,
                                         Text = (tempLightRGB.CustomDelayTimeOpen.ToString() + "s"),
                                         TextSize = 12,
                                         TextColor = SkinStyle.Current.TextColor1,
                                     };
                                     dialog.AddChidren(btnDelayTimeOnText);
                                     Button btnDelayTimeOnAdd = new Button()
                                     {
                                         Width = Application.GetRealWidth(64),
                                         Height = Application.GetRealHeight(62),
                                         X = btnDelayTimeOnText.Right,
                                         Y = btnDelayTimeOnReduce.Y,
                                         UnSelectedImagePath = "Light/Light+.png",
                                         SelectedImagePath = "Light/Light+On.png",
                                     };
                                     dialog.AddChidren(btnDelayTimeOnAdd);
                                     DateTime newTime = DateTime.MaxValue;
                                     byte delayTimeOn = tempLightRGB.CustomDelayTimeOpen;
                                     btnDelayTimeOnAdd.MouseDownEventHandler += (sender2, e2) =>
                                     {
                                         btnDelayTimeOnAdd.IsSelected = true;
                                         if (delayTimeOn > 59)
                                             return;
                                         btnDelayTimeOnText.Text = (++delayTimeOn).ToString() + "s";
                                         newTime = DateTime.Now;
                                         Task.Run(() =>
                                         {
                                             while (newTime != DateTime.MaxValue)
                                             {
                                                 Thread.Sleep(100);
                                                 if ((DateTime.Now - newTime).TotalSeconds > 1)
                                                 {
                                                     if (delayTimeOn > 59)
                                                         break;
                                                     else
                                                     {
                                                         delayTimeOn++;
                                                         Application.RunOnMainThread(() =>
                                                         {
                                                             btnDelayTimeOnText.Text = delayTimeOn.ToString() + "s";
                                                         });
                                                     }
                                                 }
                                             }
                                         });
                                     };
                                     btnDelayTimeOnAdd.MouseUpEventHandler += (sender2, e2) =>
                                     {
                                         btnDelayTimeOnAdd.IsSelected = false;
                                         newTime = DateTime.MaxValue;
                                     };
                                     btnDelayTimeOnReduce.MouseDownEventHandler += (sender2, e2) =>
                                     {
                                         btnDelayTimeOnReduce.IsSelected = true;
                                         if (delayTimeOn == 0)
                                             return;
                                         btnDelayTimeOnText.Text = (--delayTimeOn).ToString() + "s";
                                         newTime = DateTime.Now;
                                         Task.Run(() =>
                                         {
                                             while (newTime != DateTime.MaxValue)
                                             {
                                                 Thread.Sleep(100);
                                                 if ((DateTime.Now - newTime).TotalSeconds > 1)
                                                 {
                                                     if (delayTimeOn == 0)
                                                         break;
                                                     else
                                                     {
                                                         delayTimeOn--;
                                                         Application.RunOnMainThread(() =>
                                                         {
                                                             btnDelayTimeOnText.Text = delayTimeOn.ToString() + "s";
                                                         });
                                                     }
                                                 }
                                             }
                                         });
                                     };
                                     btnDelayTimeOnReduce.MouseUpEventHandler += (sender2, e2) =>
                                     {
                                         btnDelayTimeOnReduce.IsSelected = false;
                                         newTime = DateTime.MaxValue;
                                     };

                                     Button btnDelayTimeOFF = new Button()
                                     {
                                         Width = Application.GetRealWidth(310),
                                         Height = Application.GetRealHeight(80),
                                         X = Application.GetRealWidth(30),
                                         TextAlignment = TextAlignment.Left,
                                         Y = btnDelayTimeOnReduce.Bottom + Application.GetRealHeight(10),
                                         TextColor = SkinStyle.Current.TextColor1,
                                         TextID = MyInternationalizationString.DelayTimeOFF,
                                     };
                                     dialog.AddChidren(btnDelayTimeOFF);

                                     Button btnDelayTimeOffReduce = new Button()
                                     {
                                         Width = Application.GetRealWidth(64),
                                         Height = Application.GetRealHeight(62),
                                         X = Application.GetRealWidth(170),
                                         Y = btnDelayTimeOFF.Bottom,
                                         UnSelectedImagePath = "Light/Light-.png",
                                         SelectedImagePath = "Light/Light-On.png",
                                     };
                                     dialog.AddChidren(btnDelayTimeOffReduce);
                                     Button btnDelayTimeOffText = new Button()
                                     {
                                         Width = Application.GetRealWidth(180),
                                         Height = Application.GetRealHeight(62),
                                         X = btnDelayTimeOffReduce.Right,
                                         Y = btnDelayTimeOffReduce.Y,
                                         BackgroundColor = SkinStyle.Current.LightDialogTextColor,
                                         Text = (tempLightRGB.CustomDelayTimeClose.ToString() + "s"),
                                         TextSize = 12,
                                         TextColor = SkinStyle.Current.TextColor1,
                                     };
                                     dialog.AddChidren(btnDelayTimeOffText);
                                     Button btnDelayTimeOffAdd = new Button()
                                     {
                                         Width = Application.GetRealWidth(64),
                                         Height = Application.GetRealHeight(62),
                                         X = btnDelayTimeOffText.Right,
                                         Y = btnDelayTimeOffReduce.Y,
                                         UnSelectedImagePath = "Light/Light+.png",
                                         SelectedImagePath = "Light/Light+On.png",
                                     };
                                     dialog.AddChidren(btnDelayTimeOffAdd);
                                     byte delayTimeOff = tempLightRGB.CustomDelayTimeClose;
                                     btnDelayTimeOffAdd.MouseDownEventHandler += (sender2, e2) =>
                                     {
                                         btnDelayTimeOffAdd.IsSelected = true;
                                         if (delayTimeOff > 59)
                                             return;
                                         btnDelayTimeOffText.Text = (++delayTimeOff).ToString() + "s";
                                         newTime = DateTime.Now;
                                         Task.Run(() =>
                                         {
                                             while (newTime != DateTime.MaxValue)
                                             {
                                                 Thread.Sleep(100);
                                                 if ((DateTime.Now - newTime).TotalSeconds > 1)
                                                 {
                                                     if (delayTimeOff > 59)
                                                         break;
                                                     else
                                                     {
                                                         delayTimeOff++;
                                                         Application.RunOnMainThread(() =>
                                                         {
                                                             btnDelayTimeOffText.Text = delayTimeOff.ToString() + "s";
                                                         });
                                                     }
                                                 }
                                             }
                                         });
                                     };
                                     btnDelayTimeOffAdd.MouseUpEventHandler += (sender2, e2) =>
                                     {
                                         btnDelayTimeOffAdd.IsSelected = false;
                                         newTime = DateTime.MaxValue;
                                     };
                                     btnDelayTimeOffReduce.MouseDownEventHandler += (sender2, e2) =>
                                     {
                                         btnDelayTimeOffReduce.IsSelected = true;
                                         if (delayTimeOff == 0)
                                             return;
                                         btnDelayTimeOffText.Text = (--delayTimeOff).ToString() + "s";
                                         newTime = DateTime.Now;
                                         Task.Run(() =>
                                         {
                                             while (newTime != DateTime.MaxValue)
                                             {
                                                 Thread.Sleep(100);
                                                 if ((DateTime.Now - newTime).TotalSeconds > 1)
                                                 {
                                                     if (delayTimeOff == 0)
                                                         break;
                                                     else
                                                     {
                                                         delayTimeOff--;
                                                         Application.RunOnMainThread(() =>
                                                         {
                                                             btnDelayTimeOffText.Text = delayTimeOff.ToString() + "s";
                                                         });
                                                     }
                                                 }
                                             }
                                         });
                                     };
                                     btnDelayTimeOffReduce.MouseUpEventHandler += (sender2, e2) =>
                                     {
                                         btnDelayTimeOffReduce.IsSelected = false;
                                         newTime = DateTime.MaxValue;
                                     };

                                     uint lightValueColor = (uint)(0xFF000000 + lightLigicBytes[6] * 256 * 256 + lightLigicBytes[7] * 256 + lightLigicBytes[8]);
                                     HorizontalSeekBar lightingSeekBar = new HorizontalSeekBar()
                                     {
                                         X = Application.GetRealWidth(50),
                                         Y = btnDelayTimeOffReduce.Bottom + Application.GetRealHeight(50),
                                         Width = Application.GetRealWidth(480),
                                         Height = Application.GetRealHeight(50),
                                         Progress = (int)lightLigicBytes[1],
                                         ThumbColor = lightValueColor == 0xFFFFFFFF ? SkinStyle.Current.ThumbColor : lightValueColor,
                                         Max = 100,
                                     };
                                     dialog.AddChidren(lightingSeekBar);
                                     Button btnLightingText = new Button()
                                     {
                                         X = lightingSeekBar.Right + Application.GetRealWidth(15),
                                         Y = lightingSeekBar.Y,
                                         Width = Application.GetRealWidth(80),
                                         Height = Application.GetRealHeight(50),
                                         TextColor = SkinStyle.Current.TextColor1,
                                         Text = lightLigicBytes[1].ToString() + "%",
                                     };
                                     dialog.AddChidren(btnLightingText);
                                     lightingSeekBar.ProgressChanged += (sender3, e3) =>
                                     {
                                         // Brightness sends in this dialog reuse the whole 11-byte
                                         // frame read from the device, so colour and delay bytes
                                         // go out unchanged and only byte 1, the level, changes.
                                         lightLigicBytes[1] = (byte)e3;
                                         btnLightingText.Text = e3.ToString() + "%";
                                         tempLightRGB.LastOpenBrightness = (byte)e3;
                                         if ((DateTime.Now - colorChangeTime).TotalMilliseconds > 50)
                                         {
                                             Control.ControlBytesSend(Command.SetLogicLoopColor, tempLightRGB.SubnetID, tempLightRGB.DeviceID, lightLigicBytes);
                                             colorChangeTime = DateTime.Now;
                                         }
                                         else
                                         {
                                             Control.ControlBytesSendLater(Command.SetLogicLoopColor, tempLightRGB.SubnetID, tempLightRGB.DeviceID, lightLigicBytes, 50);
                                         }
                                     };
                                     FrameLayout backView = new FrameLayout()
                                     {
                                         Y = dialog.Height - Application.GetRealHeight(100),
                                         Height = Application.GetRealHeight(100),
                                         BackgroundColor = SkinStyle.Current.MainColor,
                                     };
                                     dialog.AddChidren(backView);
                                     Button btnNo = new Button()
                                     {
                                         Width = Application.GetRealWidth(319),
                                         TextID = MyInternationalizationString.Cancel,
                                         TextColor = SkinStyle.Current.TextColor1,
                                     };
                                     backView.AddChidren(btnNo);
                                     btnNo.MouseUpEventHandler += (sender2, e2) =>
                                     {
                                         dialog.Close();
                                     };
                                     Button line = new Button()
                                     {
                                         BackgroundColor = SkinStyle.Current.White20Transparent,
                                         Width = 1,
                                         X = btnNo.Right,
                                     };
                                     backView.AddChidren(line);
                                     Button btnYes = new Button()
                                     {
                                         Width = Application.GetRealWidth(319),
                                         X = line.Right,
                                         TextColor = SkinStyle.Current.TextColor1,
                                         TextID = MyInternationalizationString.SAVE,
                                     };
                                     backView.AddChidren(btnYes);
                                     btnYes.MouseUpEventHandler += (sender3, e3) =>
                                     {
                                         if (tempLightRGB.CustomDelayTimeOpen != delayTimeOn || tempLightRGB.CustomDelayTimeClose != delayTimeOff)
                                         {
                                             // This key is built from subnet, device and loop
                                             // joined by underscores. The scene replay looks
                                             // delays up by CommonLoopID or LightDimmingID
                                             // instead, so this format must match whichever key
                                             // the reader uses.
                                             string id = tempLightRGB.SubnetID.ToString() + "_" + tempLightRGB.DeviceID.ToString() + "_" + tempLightRGB.LoopID.ToString();
                                             tempLightRGB.CustomDelayTimeOpen = delayTimeOn;
                                             tempLightRGB.CustomDelayTimeClose = delayTimeOff;
                                             if (room.DelayTime.ContainsKey(id + "Open"))
                                             {
                                                 room.DelayTime[id + "Open"] = delayTimeOn;
                                             }
                                             else
                                             {
                                                 room.DelayTime.Add(id + "Open", delayTimeOn);
                                             }
                                             if (room.DelayTime.ContainsKey(id + "Close"))
                                             {
                                                 room.DelayTime[id + "Close"] = delayTimeOff;
                                             }
                                             else
                                             {
                                                 room.DelayTime.Add(id + "Close", delayTimeOff);
                                             }
                                             room.Save(nameof(Room) + "_" + room.Name);
                                         }
                                         // Colour is saved to the device file only when it differs
                                         // from the stored values, so Cancel leaves
                                         // RStatus/GStatus/BStatus untouched even though the lamp
                                         // itself already changed live.
                                         if (lightLigicBytes[6] != tempLightRGB.RStatus || lightLigicBytes[7] != tempLightRGB.GStatus || lightLigicBytes[8] != tempLightRGB.BStatus)
                                         {
                                             tempLightRGB.RStatus = lightLigicBytes[6];
                                             tempLightRGB.GStatus = lightLigicBytes[7];
                                             tempLightRGB.BStatus = lightLigicBytes[8];
                                             btnLightSetting.BackgroundColor = (uint)(0xFF000000 + lightLigicBytes[6] * 256 * 256 + lightLigicBytes[7] * 256 + lightLigicBytes[8]);
                                             FileUtils.SaveEquipmentMessage(tempLightRGB, tempLightRGB.LoopID.ToString());
                                         }
                                         dialog.Close();
                                     };
                                     dialog.Show();
                                 }
                                 catch
                                 {
                                 }
                             });
                         }
                         catch
                         {
                         }
                     });
                 };
                Button tempSwitch = new Button()
                {
                    Width = Application.GetMinRealAverage(90),
                    Height = Application.GetMinRealAverage(53),
                    X = Application.GetRealWidth(530),
                    Gravity = Gravity.Left,
                    UnSelectedImagePath = "Item/SwitchClose.png",
                    SelectedImagePath = "Item/SwitchOpen.png",
                };
                currentBackView.AddChidren(tempSwitch);

                tempLightSeekBar.ProgressChanged += (senderp, ep) =>
                {
                    // Moves within 500 ms of the last send are ignored. The frame carries
                    // CurrentBrightness, which is updated only after the send, so each send uses
                    // the value from the previous accepted move.
                    if ((DateTime.Now - (DateTime)tempLightSeekBar.Tag).TotalMilliseconds < 500)
                        return;
                    tempLightSeekBar.Tag = DateTime.Now;
                    Control.ControlBytesSend(Command.SetLogicLoopColor, tempLightRGB.SubnetID, tempLightRGB.DeviceID, new byte[] { tempLightRGB.LoopID, tempLightRGB.CurrentBrightness, 254, 0, 0, 3, tempLightRGB.RStatus, tempLightRGB.GStatus, tempLightRGB.BStatus, 0, 0 });
                    if (tempLightSeekBar.Progress > 0)
                    {
                        tempSwitch.IsSelected = true;
                    }
                    else
                    {
                        tempSwitch.IsSelected = false;
                    }
                    tempLightRGB.CurrentBrightness = (byte)ep;
                };
                tempLightSeekBar.MouseUpEventHandler += (sender, e) =>
                {
                    tempLightSeekBar.Tag = DateTime.Now;
                    tempLightRGB.CurrentBrightness = Convert.ToByte(tempLightSeekBar.Progress);
                    Control.ControlBytesSend(Command.SetLogicLoopColor, tempLightRGB.SubnetID, tempLightRGB.DeviceID, new byte[] { tempLightRGB.LoopID, tempLightRGB.CurrentBrightness, 254, 0, 0, 3, tempLightRGB.RStatus, tempLightRGB.GStatus, tempLightRGB.BStatus, 0, 0 });
                    if (tempLightSeekBar.Progress > 0)
                    {
                        tempSwitch.IsSelected = true;
                        tempLightRGB.LastOpenBrightness = (byte)tempLightSeekBar.Progress;
                        // The device is written under a LightDimming-named equipment file, with
                        // the loop id padded to two digits. For example, loop 7 becomes "07" and
                        // loop 12 stays "12".
                        FileUtils.WriteFileByBytes("Equipment_" + typeof(LightDimming).Name + "_" + tempLightRGB.SubnetID.ToString() + "_" + tempLightRGB.DeviceID.ToString() + "_" + (tempLightRGB.LoopID < 10 ? "0" + tempLightRGB.LoopID.ToString() : tempLightRGB.LoopID.ToString()), CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(tempLightRGB)));
                    }
                    else
                    {
                        tempSwitch.IsSelected = false;
                    }
                    tempLightRGB.CurrentBrightness = (byte)tempLightSeekBar.Progress;
                };
                tempLightSeekBar.AddTag("UpdataKey", tempLightRGB.CommonLoopID + "RGB");
                tempSwitch.MouseUpEventHandler += (sender3, e3) =>
                {
                    tempSwitch.IsSelected = !tempSwitch.IsSelected;
                    if (tempLightRGB.LastOpenBrightness == 0)
                    {
                        tempLightRGB.LastOpenBrightness = 100;
                    }
                    if (tempSwitch.IsSelected)
                    {
                        tempLightSeekBar.Progress = tempLightRGB.LastOpenBrightness;
                        FileUtils.WriteFileByBytes("Equipment_" + typeof(LightDimming).Name + "_" + tempLightRGB.SubnetID.ToString() + "_" + tempLightRGB.DeviceID.ToString() + "_" + (tempLightRGB.LoopID < 10 ? "0" + tempLightRGB.LoopID.ToString() : tempLightRGB.LoopID.ToString()), CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(tempLightRGB)));
                    }
                    else
                    {
                        tempLightSeekBar.Progress = 0;
                    }
                    tempLightRGB.CurrentBrightness = (byte)tempLightSeekBar.Progress;
                    byte delayTimeOpenHeight = 0;
                    byte delayTimeOpenLow = 0;
                    if (tempLightRGB.CurrentBrightness == 0)
                    {
                        delayTimeOpenHeight = Convert.ToByte(tempLightRGB.CustomDelayTimeClose / 256);
                        delayTimeOpenLow = Convert.ToByte(tempLightRGB.CustomDelayTimeClose % 256);
                    }
                    else
                    {
                        delayTimeOpenHeight = Convert.ToByte(tempLightRGB.CustomDelayTimeOpen / 256);
                        delayTimeOpenLow = Convert.ToByte(tempLightRGB.CustomDelayTimeOpen % 256);
                    }
                    // The bytes sent are loop, level, 254, open delay, close delay, 3, then R, G,
                    // B and two zeros. The same layout is used by the scene replay, so the two
                    // must change together.
                    Control.ControlBytesSend(Command.SetLogicLoopColor, tempLightRGB.SubnetID, tempLightRGB.DeviceID, new byte[] { tempLightRGB.LoopID, tempLightRGB.CurrentBrightness, 254, tempLightRGB.CustomDelayTimeOpen, tempLightRGB.CustomDelayTimeClose, 3, tempLightRGB.RStatus, tempLightRGB.GStatus, tempLightRGB.BStatus, 0, 0 });
                    tempLightSeekBar.Progress = tempLightRGB.CurrentBrightness;
                };
                if (tempLightRGB.CurrentBrightness > 0)
                {
                    tempSwitch.IsSelected = true;
                }
            }
        }


        /// <summary>
        /// Asks the bus for the brightness of every loop on light devices not updated within
        /// Common.Time minutes. The request goes once per type, subnet and device, not once per
        /// loop, and runs on a background thread so the page opens without waiting.
        /// </summary>
        static void readStatus(Room room)
        {
            new Thread(() =>
            {
                List<string> readedSubnet = new List<string>();
                foreach (var tempCurtain in room.DeviceList.FindAll(obj =>
                    obj.LastUpdateTime.AddMinutes(Common.Time) <= DateTime.Now && (
                    obj.Type == DeviceType.LightDimming ||
                    obj.Type == DeviceType.LightSwitch ||
                    obj.Type == DeviceType.LightMixDimming ||
                    obj.Type == DeviceType.LightMixSwitch)))
                {
                    string key = tempCurtain.Type.ToString() + "_" + tempCurtain.SubnetID.ToString() + "_" + tempCurtain.DeviceID.ToString();
                    if (!readedSubnet.Contains(key))
                    {
                        readedSubnet.Add(key);
                        Control.ControlBytesSendHasReturn(Command.ReadLightEquipmentAllLoopBrightness, tempCurtain.SubnetID, tempCurtain.DeviceID, new byte[0]);
                    }
                }
            })
            { IsBackground = true }.Start();
        }
    }
}
