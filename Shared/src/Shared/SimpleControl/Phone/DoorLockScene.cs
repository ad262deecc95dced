using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    public class DoorLockScene : FrameLayout
    {
        private DoorLock doorLock;

        //通知内容
        private string NotificationContent;

        private bool showMessageFormulaBar;

        // 发送通知button
        private Button btnLine;

        // 编辑或显示button
        private Button btnEditedName;

        // 门锁场景改变后的回调
        public Action sceneChangeAction;

        private bool canShowPushView;

        // 基础view
        private FrameLayout bodyFrameLayout = new FrameLayout();

        public DoorLockScene(DoorLock doorLock)
        {
            this.BackgroundColor = SkinStyle.Current.MainColor;
            this.doorLock = doorLock;

        }

        /// <summary>
        /// Show rebuilds the whole screen from doorLock's dictionaries. It is called again after a
        /// delete so the view shows the new state. RemoveAll clears the old children first so the
        /// rows are not added twice.
        /// </summary>
        public void Show()
        {
            // AddChidren is called on every Show, including the one after a delete.
            AddChidren(bodyFrameLayout);
            bodyFrameLayout.RemoveAll();

            // 顶部part
            FrameLayout topView = new FrameLayout()
            {
                Height = Application.GetRealHeight(130),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            bodyFrameLayout.AddChidren(topView);

            Button deviceNameButton = new Button
            {
                TextAlignment = TextAlignment.Center,
                Text = doorLock.doorLockSceneRemark,
                TextSize = 19f,
                Y = Application.GetRealHeight(10),
                TextColor = SkinStyle.Current.TextColor1,
            };
            topView.AddChidren(deviceNameButton);
            // Pressing the title drops every saved snapshot. The "scene edited" tip then stays off
            // until a scene is written again.
            deviceNameButton.MouseDownEventHandler += (sender, e) =>
            {
                doorLock.DictionaryOldList.Clear();
            };

            Button btnBack = new Button
            {
                Height = Application.GetMinRealAverage(90),
                Width = Application.GetMinRealAverage(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Y = Application.GetRealHeight(30)
            };
            topView.AddChidren(btnBack);
            // The change callback runs before the page is removed, so the owner can refresh while
            // this page is still attached.
            btnBack.MouseUpEventHandler += delegate
            {
                if (sceneChangeAction != null)
                {
                    sceneChangeAction.Invoke();
                }
                this.RemoveFromParent();
            };

            Button buttonTitle1 = new Button
            {
                Height = Application.GetRealHeight(90),
                TextAlignment = TextAlignment.Left,
                Y = Application.GetRealHeight(220),
                BackgroundColor = SkinStyle.Current.TitileView,
                TextID = Shared.SimpleControl.R.MyInternationalizationString.SceneTriggering
            };
            bodyFrameLayout.AddChidren(buttonTitle1);

            // 触发场景体
            VerticalScrolViewLayout buttonVerticalScrolViewLayout1 = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(90),
                Y = Application.GetRealHeight(310),
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            bodyFrameLayout.AddChidren(buttonVerticalScrolViewLayout1);
            string sceneFile = null;
            // The key for the lock's assignment is "001_" plus the method and the user ID, each
            // padded to three digits. For example, method 2 and user 7 give "001_002_007". The
            // same key is built everywhere this screen reads or writes DictionaryList,
            // HaveSceneTargets and DictionaryOldList.
            doorLock.DictionaryList.TryGetValue("001_" + doorLock.doorLockSceneTargetsMethod.ToString("000") + "_" + doorLock.doorLockSceneTargetsUserID.ToString("000"), out sceneFile);
            // With no stored assignment, the row still offers Delete, so the lock can be cleared
            // even when the app has no record of a target.
            if (sceneFile == null)
            {
                RowLayout rowLayout = new RowLayout
                {
                    Height = Application.GetRealHeight(90),
                };

                buttonVerticalScrolViewLayout1.AddChidren(rowLayout);

                btnEditedName = new Button
                {
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Center,
                    Text = Language.StringByID(MyInternationalizationString.NotConfigured),
                };
                rowLayout.AddChidren(btnEditedName);

                Button btnDel = new Button
                {
                    TextID = MyInternationalizationString.Del,
                    BackgroundColor = SkinStyle.Current.DelColor
                };
                rowLayout.AddRightView(btnDel);
                btnDel.MouseUpEventHandler += (sender, e) =>
                {
                    DelSceneControl(btnDel);//exe delete control
                };
            }
            else
            {
                RowLayout rowLayout = new RowLayout
                {
                    Height = Application.GetRealHeight(90),
                    BackgroundColor = 0x007F7F7F
                };

                buttonVerticalScrolViewLayout1.AddChidren(rowLayout);

                // The stored path may point to a scene that no longer loads. In that case the row
                // shows "not configured", but deleting it still clears the assignment on the lock.
                var scene = Scene.GetSceneByFilePath(sceneFile);
                btnEditedName = new Button
                {
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Center,
                    Text = scene == null ? Language.StringByID(MyInternationalizationString.NotConfigured) : scene.Name,
                };
                rowLayout.AddChidren(btnEditedName);

                Button btnDel = new Button
                {
                    TextID = MyInternationalizationString.Del,
                    BackgroundColor = SkinStyle.Current.DelColor
                };
                rowLayout.AddRightView(btnDel);
                btnDel.MouseUpEventHandler += (sender, e) =>
                {
                    DelSceneControl(btnDel);//exe delete control
                };
            }
            FrameLayout buttonTitle2 = new FrameLayout
            {
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.TitileView,
                Y = Application.GetRealHeight(400)
            };
            bodyFrameLayout.AddChidren(buttonTitle2);
            Button buttonRemarkName2 = new Button
            {
                X = Application.GetRealWidth(20),
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.AlternativeScenes,
                TextColor = SkinStyle.Current.TextColor1,
                SelectedTextColor = SkinStyle.Current.TextColor1
            };
            buttonTitle2.AddChidren(buttonRemarkName2);

            Button btnDown = new Button
            {
                X = Application.GetRealWidth(560),
                Gravity = Gravity.CenterVertical,
                Width = Application.GetMinRealAverage(50),
                Height = Application.GetMinRealAverage(55),
                UnSelectedImagePath = "Item/Down.png",
                SelectedImagePath = "Item/DownSelected.png",
                IsSelected = true
            };
            buttonTitle2.AddChidren(btnDown);

            VerticalScrolViewLayout middleVerticalScrolViewLayout = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 130 - 360),
                Y = Application.GetRealHeight(490),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            bodyFrameLayout.AddChidren(middleVerticalScrolViewLayout);

            var paths = new List<string>();
            // The candidate list holds the global scenes first, then the scenes of every room that
            // has a non-empty name. Paths that fail to load as a scene are skipped and get no row.
            var globalScenes = JsonConvert.DeserializeObject<List<string>>(
                                            Encoding.UTF8.GetString(
                                                FileUtils.ReadFile(Scene.GlobalSceneFilePath)));
            paths.AddRange(globalScenes);
            foreach (var room in Room.Lists)
            {
                if (!string.IsNullOrEmpty(room.Name))
                {
                    paths.AddRange(room.SceneFilePathList);
                }
            }

            int index = 0;
            foreach (var sceneFilePath in paths)
            {
                var scene = Scene.GetSceneByFilePath(sceneFilePath);
                if (scene != null)
                {
                    RowLayout rowLayout = new RowLayout
                    {
                        Height = Application.GetMinRealAverage(115),
                        BackgroundImagePath = "DoorLockPic/door_lock_ scene.png"
                    };
                    middleVerticalScrolViewLayout.AddChidren(rowLayout);
                    if (sceneFile == sceneFilePath)
                    {
                        rowLayout.BackgroundImagePath = "DoorLockPic/door_lock_ scene_on.png";
                        var scenenum = "001_" + doorLock.doorLockSceneTargetsMethod.ToString("000") +
                                       "_" + doorLock.doorLockSceneTargetsUserID.ToString("000");
                        Scene saveScene = null;
                        // DictionaryOldList keys add "::" and the scene file path to the
                        // assignment key, for example "001_002_007::" followed by the path. Each
                        // value is a snapshot of the scene taken when it was last written to the
                        // lock.
                        doorLock.DictionaryOldList.TryGetValue("001_" + doorLock.doorLockSceneTargetsMethod.ToString("000") +
                                                     "_" + doorLock.doorLockSceneTargetsUserID.ToString("000") + "::" + sceneFilePath, out saveScene);
                        if (saveScene != null)
                        {
                            var keys = new List<string>();
                            foreach (var pair in doorLock.DictionaryOldList)
                            {
                                keys.Add(pair.Key);
                            }

                            for (var i = 0; i < keys.Count; i++)
                            {
                                var key = keys[i];
                                var items = key.Split(new[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                                if (items.Length > 1 && items[0] == scenenum && items[1] == sceneFilePath)
                                {
                                    var scene1 = JsonConvert.DeserializeObject<Scene>(
                                        Encoding.UTF8.GetString(
                                            FileUtils.ReadFile(sceneFilePath)));
                                    // The tip is shown only when the saved snapshot and the scene
                                    // file on disk have a different number of devices. A scene
                                    // that was edited without changing its device count raises no
                                    // tip.
                                    if (saveScene.DeviceFilePathList.Count != scene1.DeviceFilePathList.Count)
                                    {
                                        // This small button is used only as an anchor for the
                                        // tip's position.
                                        Button editedView = new Button
                                        {
                                            Width = Application.GetRealWidth(5),
                                            Height = Application.GetRealHeight(5),
                                            Y = Application.GetRealHeight(220),
                                            X = Application.GetRealWidth(5),
                                        };
                                        bodyFrameLayout.AddChidren(editedView);
                                        new Tip()
                                        {
                                            BackgroundColor = 0xFFFF0000,
                                            MaxWidth = 350,
                                            Text = Language.StringByID(10252),
                                            Direction = AMPopTipDirection.Down,
                                            CloseTime = 3
                                        }.Show(editedView);
                                    }
                                }

                            }
                        }


                    }
                    Button buttonRemarkName1 = new Button
                    {
                        Width = Application.GetRealWidth(420),
                        Height = LayoutParams.MatchParent,
                        Text = scene.Name,
                        TextAlignment = TextAlignment.Left,
                        X = Application.GetRealWidth(80)
                    };
                    rowLayout.AddChidren(buttonRemarkName1);

                    // The row index is copied to a local so that each handler keeps its own value
                    // and not the shared counter. index grows only for scenes that load, so it
                    // matches the row's position among the scroll view's children.
                    int currentIndex = index;
                    // The same handler is attached to both the row and its label, so a tap on
                    // either one selects the scene.
                    EventHandler<MouseEventArgs> actionName = (sender, e) =>
                    {
                        // The action starts on the calling thread, and the clear packet is sent
                        // before the work moves to Task.Run.
                        Action action = () =>
                        {
                            var scenefile = JsonConvert.DeserializeObject<Scene>(
                                Encoding.UTF8.GetString(
                                    FileUtils.ReadFile(sceneFilePath)));
                            if (scenefile == null)
                            {
                                return;
                            }
                            var haveDevice = false;
                            // A scene with no targets is refused before the clear, because the lock
                            // would otherwise end up cleared and configured with nothing. Which list
                            // is checked depends on busScene.
                            if (!scenefile.busScene)
                            {
                                if (scenefile.DeviceFilePathList.Count == 0)
                                {
                                    haveDevice = true;
                                }
                            }
                            else
                            {
                                if (scenefile.GlobalSceneDeviceList.Count == 0)
                                {
                                    haveDevice = true;
                                }
                            }
                            if (haveDevice)
                            {
                                new Tip() { MaxWidth = 300, Text = Language.StringByID(MyInternationalizationString.EmptyTargetsLeadToControlFailure), Direction = AMPopTipDirection.Up, CloseTime = 2 }.Show((View)sender);
                                return;
                            }
                            // The lock's current targets are cleared before any new ones are
                            // written. If the clear fails, nothing else is sent and the stored
                            // assignment stays as it was.
                            if (!ClearSceneControl())
                            {
                                new Tip() { MaxWidth = 300, Text = Language.StringByID(10246), Direction = AMPopTipDirection.Up, CloseTime = 2 }.Show((View)sender);
                                return;
                            }

                            //修改view
                            for (int i = 0; i < middleVerticalScrolViewLayout.ChildrenCount; i++)
                            {
                                var child = middleVerticalScrolViewLayout.GetChildren(i);
                                if (child.GetType() == typeof(RowLayout))
                                {
                                    // Rows are matched by their child position. This works only
                                    // while every child of the scroll view is one of these scene
                                    // rows, added in the same order.
                                    if (currentIndex == i)
                                    {
                                        ((RowLayout)child).BackgroundImagePath = "DoorLockPic/door_lock_ scene_on.png";
                                    }
                                    else
                                    {
                                        ((RowLayout)child).BackgroundImagePath = "DoorLockPic/door_lock_ scene.png";
                                    }
                                }
                            }

                            // The loading indicator is hidden in the finally block below, so it
                            // closes on every path through the task, including exceptions.
                            Application.RunOnMainThread(new Action(() =>
                            {
                                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.TargetsConfiguring) + "...");
                            }));
                            Task.Run(() =>
                            {
                                try
                                {
                                    // index2 is the 1-based slot number on the lock for the next
                                    // target. It is shared across all devices and rises once per
                                    // packet, so a light that takes four packets uses four slots.
                                    // Slots run from 1 to 99. When the next write would need slot
                                    // 100, writing stops and isFull and failed are both set.
                                    var index2 = 1;
                                    bool failed = false;
                                    bool result = false;
                                    bool acked = false;
                                    bool isFull = false;
                                    if (!scenefile.busScene)
                                    {
                                        foreach (string devicePath in scenefile.DeviceFilePathList)
                                        {
                                            Common common = JsonConvert.DeserializeObject<Common>(
                                                                        Encoding.UTF8.GetString(
                                                                            FileUtils.ReadFile(devicePath)));
                                            if (common != null)
                                            {
                                                if (index2 > 99)
                                                {
                                                    failed = true;
                                                    isFull = true;
                                                    break;
                                                }

                                                byte[] sendBytes = new byte[] { };
                                                if (common.Type == DeviceType.LightRGB)
                                                {
                                                    var device = JsonConvert.DeserializeObject<LightLogic>(
                                                                        Encoding.UTF8.GetString(
                                                                            FileUtils.ReadFile(devicePath)));
                                                    if (device != null)
                                                    {
                                                        int[] pacData = new int[] { };
                                                        // An RGB light takes four packets, numbered 1 to 4
                                                        // in the first element of pacData: loop and
                                                        // brightness, then the two delay bytes, then the R,
                                                        // G and B levels, then a fixed trailing packet. Each
                                                        // packet takes its own slot.
                                                        for (int pacIndex = 1; pacIndex < 5; pacIndex++)
                                                        {
                                                            switch (pacIndex)
                                                            {
                                                                case 1:
                                                                    pacData = new int[]
                                                                    {
                                                                        1,
                                                                        device.LoopID,
                                                                        device.CurrentBrightness,
                                                                        0xFE
                                                                    };
                                                                    break;
                                                                case 2:
                                                                    pacData =
                                                                        new int[]
                                                                        {
                                                                            2,
                                                                            device.DelayTimeHeigh, device.DelayTimeLow,
                                                                            0x03
                                                                        };
                                                                    break;
                                                                case 3:
                                                                    pacData = new int[]
                                                                    {
                                                                        3,
                                                                        device.RStatus, device.GStatus, device.BStatus
                                                                    };
                                                                    break;
                                                                case 4:
                                                                    pacData = new int[]
                                                                    {4, 0, 0};
                                                                    break;

                                                            }
                                                            // The slot limit is checked again for every packet,
                                                            // so a light can stop partway through its four
                                                            // packets when slot 99 is used up.
                                                            if (index2 > 99)
                                                            {
                                                                failed = true;
                                                                isFull = true;
                                                                break;
                                                            }
                                                            sendBytes = DoorLockCommonInfo.LocalSceneData(doorLock, common,
                                                                 scenefile, index2, devicePath, 0, pacData);
                                                            // Every packet sets result for its own failure tip,
                                                            // and acked keeps whether any packet was acknowledged.
                                                            // The success branch below runs whenever the lock took
                                                            // part of the scene after the clear, and the failures
                                                            // only change the tip through failed.
                                                            result = SceneControl(doorLock, sendBytes);
                                                            acked |= result;
                                                            if (!result)
                                                            {
                                                                // failed is also set inside these main-thread
                                                                // callbacks. They can run after the check at the end
                                                                // of the task, so a failure here may not be seen by
                                                                // the "if (failed)" test below.
                                                                Application.RunOnMainThread(new Action(() =>
                                                                {
                                                                    if (common != null)
                                                                    {
                                                                        failed = true;
                                                                        new Tip()
                                                                        {
                                                                            BackgroundColor = 0xFFFF0000,
                                                                            MaxWidth = 300,
                                                                            Text = device.Name + "_Index" + pacIndex + Language.StringByID(MyInternationalizationString.TargetsSetFail),
                                                                            Direction = AMPopTipDirection.Up,
                                                                            CloseTime = 2
                                                                        }.Show((View)sender);
                                                                    }

                                                                }));
                                                            }
                                                            index2++;
                                                        }
                                                    }
                                                }
                                                else if (common.Type == DeviceType.ACPanel
                                                         || common.Type == DeviceType.HVAC
                                                         || common.Type == DeviceType.ACInfrared)
                                                {
                                                    // These air-conditioning types take four packets
                                                    // (index3 from 1 to 4). Each is labelled with its
                                                    // own string, so a failure tip names the packet that
                                                    // failed.
                                                    for (int index3 = 1; index3 < 5; index3++)
                                                    {
                                                        string tipString = string.Empty;
                                                        switch (index3)
                                                        {
                                                            case 1:
                                                                tipString = Language.StringByID(10245);
                                                                break;
                                                            case 2:
                                                                tipString = Language.StringByID(10242);
                                                                break;
                                                            case 3:
                                                                tipString = Language.StringByID(10243);
                                                                break;
                                                            case 4:
                                                                tipString = Language.StringByID(10244);
                                                                break;
                                                        }
                                                        if (index2 > 99)
                                                        {
                                                            failed = true;
                                                            isFull = true;
                                                            break;
                                                        }
                                                        sendBytes = DoorLockCommonInfo.LocalSceneData(doorLock, common,
                                                            scenefile, index2, devicePath, index3);
                                                        result = SceneControl(doorLock, sendBytes);
                                                        acked |= result;
                                                        if (!result)
                                                        {
                                                            Application.RunOnMainThread(new Action(() =>
                                                            {
                                                                if (common != null)
                                                                {
                                                                    failed = true;
                                                                    new Tip()
                                                                    {
                                                                        BackgroundColor = 0xFFFF0000,
                                                                        MaxWidth = 300,
                                                                        Text = tipString + Language.StringByID(MyInternationalizationString.TargetsSetFail),
                                                                        Direction = AMPopTipDirection.Up,
                                                                        CloseTime = 2
                                                                    }.Show((View)sender);
                                                                }

                                                            }));
                                                        }
                                                        index2++;
                                                    }
                                                }
                                                else if (common.Type == DeviceType.FoolHeat)
                                                {
                                                    // Floor heating takes two packets (index3 1 and 2),
                                                    // each with its own label for the failure tip.
                                                    for (int index3 = 1; index3 < 3; index3++)
                                                    {
                                                        string tipString = string.Empty;
                                                        switch (index3)
                                                        {
                                                            case 1:
                                                                tipString = Language.StringByID(10250);
                                                                break;
                                                            case 2:
                                                                tipString = Language.StringByID(10251);
                                                                break;
                                                        }
                                                        if (index2 > 99)
                                                        {
                                                            failed = true;
                                                            isFull = true;
                                                            break;
                                                        }
                                                        sendBytes = DoorLockCommonInfo.LocalSceneData(doorLock, common,
                                                            scenefile, index2, devicePath, index3);
                                                        result = SceneControl(doorLock, sendBytes);
                                                        acked |= result;
                                                        if (!result)
                                                        {
                                                            Application.RunOnMainThread(new Action(() =>
                                                            {
                                                                if (common != null)
                                                                {
                                                                    failed = true;
                                                                    new Tip()
                                                                    {
                                                                        BackgroundColor = 0xFFFF0000,
                                                                        MaxWidth = 300,
                                                                        Text = tipString + Language.StringByID(MyInternationalizationString.TargetsSetFail),
                                                                        Direction = AMPopTipDirection.Up,
                                                                        CloseTime = 2
                                                                    }.Show((View)sender);
                                                                }

                                                            }));
                                                        }
                                                        index2++;
                                                    }
                                                }
                                                else
                                                {
                                                    // Every other device type takes a single packet,
                                                    // with sub-index 0.
                                                    sendBytes = DoorLockCommonInfo.LocalSceneData(doorLock, common, scenefile, index2, devicePath, 0);
                                                    result = SceneControl(doorLock, sendBytes);
                                                    acked |= result;
                                                    if (!result)
                                                    {
                                                        Application.RunOnMainThread(new Action(() =>
                                                        {
                                                            if (common != null)
                                                            {
                                                                failed = true;
                                                                new Tip()
                                                                {
                                                                    BackgroundColor = 0xFFFF0000,
                                                                    MaxWidth = 300,
                                                                    Text = common.Name + Language.StringByID(MyInternationalizationString.TargetsSetFail),
                                                                    Direction = AMPopTipDirection.Up,
                                                                    CloseTime = 2
                                                                }.Show((View)sender);
                                                            }

                                                        }));
                                                    }
                                                    index2++;
                                                }
                                            }

                                        }
                                    }
                                    else
                                    {
                                        // Bus scenes write one packet per entry in
                                        // GlobalSceneDeviceList, built by BusSceneData instead of
                                        // LocalSceneData. Null entries are skipped and use no
                                        // slot.
                                        foreach (Common common in scenefile.GlobalSceneDeviceList)
                                        {
                                            if (common != null)
                                            {
                                                if (index2 > 99)
                                                {
                                                    failed = true;
                                                    isFull = true;
                                                    break;
                                                }

                                                byte[] sendBytes =
                                                    DoorLockCommonInfo.BusSceneData(doorLock, scenefile, index2, common);
                                                result = SceneControl(doorLock, sendBytes);
                                                acked |= result;
                                                if (!result)
                                                {
                                                    Application.RunOnMainThread(new Action(() =>
                                                    {
                                                        if (common != null)
                                                        {
                                                            failed = true;
                                                            new Tip()
                                                            {
                                                                BackgroundColor = 0xFFFF0000,
                                                                MaxWidth = 300,
                                                                Text = common.Name + Language.StringByID(MyInternationalizationString.TargetsSetFail),
                                                                Direction = AMPopTipDirection.Up,
                                                                CloseTime = 2
                                                            }.Show((View)sender);
                                                        }

                                                    }));
                                                }

                                                index2++;
                                            }
                                        }
                                    }

                                    // The local records are updated when any write was
                                    // acknowledged. In that case the dictionaries, the old-scene
                                    // snapshot and the saved device file all move to the new
                                    // scene, even if some targets failed or the slots ran out.
                                    if (acked)
                                    {
                                        //成功
                                        Application.RunOnMainThread(new Action(() =>
                                        {
                                            if (failed)
                                            {
                                                if (isFull)
                                                {
                                                    new Tip()
                                                    {
                                                        BackgroundColor = 0xFFFF0000,
                                                        MaxWidth = 300,
                                                        Text = Language.StringByID(10247),
                                                        Direction = AMPopTipDirection.Up,
                                                        CloseTime = 2
                                                    }.Show((View)sender);
                                                }
                                                else
                                                {
                                                    new Tip()
                                                    {
                                                        BackgroundColor = 0xFFFF0000,
                                                        MaxWidth = 300,
                                                        Text = Language.StringByID(10253),
                                                        Direction = AMPopTipDirection.Up,
                                                        CloseTime = 2
                                                    }.Show((View)sender);
                                                }
                                            }
                                            else
                                            {
                                                new Tip()
                                                {
                                                    MaxWidth = 300,
                                                    Text = Language.StringByID(MyInternationalizationString.TargetsControlSuccessfully) + ".",//设置成功.
                                                    Direction = AMPopTipDirection.Up,
                                                    CloseTime = 1
                                                }.Show((View)sender);
                                            }
                                            btnEditedName.Text = buttonRemarkName1.Text;
                                            var scenenum = "001_" + doorLock.doorLockSceneTargetsMethod.ToString("000") +
                                                            "_" + doorLock.doorLockSceneTargetsUserID.ToString("000");
                                            // Remove and then Add replaces the entry.
                                            // Dictionary.Add throws on a key that is already
                                            // present.
                                            doorLock.DictionaryList.Remove(scenenum);
                                            doorLock.DictionaryList.Add(scenenum, sceneFilePath);
                                            doorLock.HaveSceneTargets.Remove(scenenum);
                                            doorLock.HaveSceneTargets.Add(scenenum, true);

                                            if (sceneChangeAction != null)
                                            {
                                                sceneChangeAction.Invoke();
                                            }

                                            // All snapshots for this assignment key are removed
                                            // before the new one is added. A snapshot of the scene
                                            // that was replaced cannot then trigger the "edited"
                                            // tip later.
                                            var keys = new List<string>();
                                            foreach (var pair in doorLock.DictionaryOldList)
                                            {
                                                keys.Add(pair.Key);
                                            }

                                            for (var i = 0; i < keys.Count; i++)
                                            {
                                                var key = keys[i];
                                                var items = key.Split(new[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                                                if (items.Length > 0 && items[0] == scenenum)
                                                {
                                                    doorLock.DictionaryOldList.Remove(key);
                                                }
                                            }

                                            var s = "001_" + doorLock.doorLockSceneTargetsMethod.ToString("000") +
                                                    "_" + doorLock.doorLockSceneTargetsUserID.ToString("000") + "::" + sceneFilePath;
                                            var cscene = JsonConvert.DeserializeObject<Scene>(
                                                Encoding.UTF8.GetString(
                                                    FileUtils.ReadFile(sceneFilePath)));
                                            // The snapshot is re-read from disk, so it matches the
                                            // file at the moment of writing. That keeps the count
                                            // comparison made when the screen is next shown
                                            // accurate.
                                            if (cscene != null && !doorLock.DictionaryOldList.ContainsKey(s))
                                            {
                                                doorLock.DictionaryOldList.Add(s, cscene);
                                            }
                                            FileUtils.SaveEquipmentMessage(doorLock, doorLock.LoopID.ToString());
                                        }));
                                    }

                                    //重置
                                    for (int index3 = index2; index3 < 100; index3++)
                                    {

                                        var readBytes = Control.ControlBytesSendHasReturn(Command.ReadDoorLockSceneObj, doorLock.SubnetID, doorLock.DeviceID,
                                            new byte[]
                                            {
                                                doorLock.PhysicsLoopID,
                                                1,
                                                (byte) doorLock.doorLockSceneTargetsMethod,
                                                (byte) doorLock.doorLockSceneTargetsUserID,
                                                (byte)index3
                                            });
                                        if (readBytes == null)
                                        {
                                            // The reset loop runs on a worker thread, so this tip
                                            // is shown through RunOnMainThread.
                                            Application.RunOnMainThread(new Action(() =>
                                            {
                                                new Tip()
                                                {
                                                    MaxWidth = 300,
                                                    Text = Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline),
                                                    Direction = AMPopTipDirection.Up,
                                                    CloseTime = 2
                                                }.Show((View)sender);
                                            }));
                                            break;
                                        }
                                        // Reply byte 5 holds the control type of the slot that was
                                        // read.
                                        if (readBytes[5] == 0 || readBytes[5] == 0xff)
                                        {
                                            break;
                                        }

                                        // Bytes 0 to 4 address the slot in the same way the read
                                        // does. Bytes 5 to 11 are zeroed to empty the slot.
                                        var rest = new byte[12];
                                        rest[0] = doorLock.PhysicsLoopID;
                                        rest[1] = 1;
                                        rest[2] = (byte)doorLock.doorLockSceneTargetsMethod;
                                        rest[3] = (byte)doorLock.doorLockSceneTargetsUserID;
                                        rest[4] = (byte)index3;
                                        rest[5] = 0;
                                        rest[6] = 0;
                                        rest[7] = 0;
                                        rest[8] = 0;
                                        rest[9] = 0;
                                        rest[10] = 0;
                                        rest[11] = 0;

                                        var reply = Control.ControlBytesSendHasReturn(Command.SetDoorLockSceneObj, doorLock.SubnetID, doorLock.DeviceID,
                                            rest);

                                        if (reply == null)
                                        {
                                            Application.RunOnMainThread(new Action(() =>
                                            {
                                                new Tip()
                                                {
                                                    MaxWidth = 300,
                                                    Text = Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline),
                                                    Direction = AMPopTipDirection.Up,
                                                    CloseTime = 2
                                                }.Show((View)sender);
                                            }));
                                        }
                                    }
                                }
                                catch (System.Exception ex)
                                {

                                    var s = ex.Message;
                                }
                                finally
                                {
                                    Application.RunOnMainThread(new Action(() => { MainPage.Loading.Hide(); }));
                                }
                            });
                        };

                        string assignedScenePath = null;
                        doorLock.DictionaryList.TryGetValue("001_" + doorLock.doorLockSceneTargetsMethod.ToString("000") + "_" + doorLock.doorLockSceneTargetsUserID.ToString("000"), out assignedScenePath);
                        // Before writing, the current assignment is checked. Choosing the same
                        // scene again only shows a tip. Choosing a different one asks for
                        // confirmation first. If the stored path no longer resolves to a scene,
                        // the write goes ahead with no prompt.
                        if (Scene.GetSceneByFilePath(assignedScenePath) != null)
                        {
                            if (assignedScenePath != null)
                            {
                                if (assignedScenePath == sceneFilePath)
                                {
                                    Application.RunOnMainThread(new Action(() =>
                                    {
                                        new Tip() { MaxWidth = 300, Text = Language.StringByID(MyInternationalizationString.ThisSceneHasBeenChoosen), Direction = AMPopTipDirection.Up, CloseTime = 2 }.Show((View)sender);
                                    }));
                                    return;
                                }
                                var alert = new Alert(
                                                    Language.StringByID(MyInternationalizationString.Tip),
                                                    Language.StringByID(MyInternationalizationString.SureToReplaceExistedScene),
                                                    Language.StringByID(MyInternationalizationString.Cancel),
                                                    Language.StringByID(MyInternationalizationString.Confrim));
                                alert.Show();
                                // The handler is attached after Show. The write runs only if the
                                // user confirms.
                                alert.ResultEventHandler += (alerter, e2) =>
                                {
                                    if (e2)
                                    {
                                        action.Invoke();
                                    }
                                };
                                return;
                            }
                        }
                        action.Invoke();
                    };
                    rowLayout.MouseUpEventHandler += actionName;
                    buttonRemarkName1.MouseUpEventHandler += actionName;

                    index++;
                }
            }//end foreach

            // The toggle state is saved to user config so the expanded or collapsed list is kept
            // between sessions. The list height depends on showMessageFormulaBar and
            // canShowPushView, and collapsing sets it to 0.
            btnDown.MouseUpEventHandler += (sender, e) =>
            {
                btnDown.IsSelected = !btnDown.IsSelected;

                UserConfig.Instance.ShowAlternativeScene = btnDown.IsSelected;
                UserConfig.Instance.SaveUserConfig();

                if (btnDown.IsSelected)
                {
                    if (showMessageFormulaBar)
                    {
                        if (canShowPushView)
                        {
                            middleVerticalScrolViewLayout.Height = Application.GetRealHeight(Application.DesignHeight - 130 - 360 - 180);
                        }
                        else
                        {
                            middleVerticalScrolViewLayout.Height = Application.GetRealHeight(556);
                        }
                    }
                    else
                    {
                        if (canShowPushView)
                        {
                            middleVerticalScrolViewLayout.Height = Application.GetRealHeight(Application.DesignHeight - 130 - 360);
                        }
                        else
                        {
                            middleVerticalScrolViewLayout.Height = Application.GetRealHeight(736);
                        }
                    }
                }
                else
                {
                    middleVerticalScrolViewLayout.Height = Application.GetRealHeight(0);
                }
            };

            // With no push view, the sections move up, starting right under the 130-unit header,
            // and the list takes a fixed height of 736.
            if (!canShowPushView)
            {
                buttonTitle1.Y = Application.GetRealHeight(130);
                buttonVerticalScrolViewLayout1.Y = Application.GetRealHeight(220);
                buttonTitle2.Y = Application.GetRealHeight(310);
                middleVerticalScrolViewLayout.Height = Application.GetRealHeight(736);
                middleVerticalScrolViewLayout.Y = Application.GetRealHeight(400);
            }
        }

        /// <summary>
        /// Posts the UTF-8 JSON body and returns the reply decoded as UTF-8. Network errors come
        /// out of UploadData as exceptions, which the caller catches.
        /// </summary>
        private string requestWeb(string data, string url)
        {
            WebClient webc = new WebClient();
            webc.Headers.Remove("Content-Type");
            webc.Headers.Add("Content-Type", "application/json");
            byte[] pagedata = webc.UploadData(url, "POST", Encoding.UTF8.GetBytes(data));
            if (pagedata == null)
            {
                return null;
            }
            return Encoding.UTF8.GetString(pagedata);
        }

        /// <summary>
        /// 推送消息json字符转换
        /// </summary>
        /// <returns>The json.</returns>
        /// <param name="pushMessage">Push message.</param>
        public static string messageJson(PushMessageEntity pushMessage)
        {

            if (pushMessage == null)
            {
                return null;
            }
            return JsonConvert.SerializeObject(pushMessage);
        }

        /// <summary>
        /// 获取网关mac
        /// </summary>
        /// <returns>The mac.</returns>
        private string getMac()
        {
            string cacheData = CommonPage.MyEncodingUTF8.GetString(Shared.IO.FileUtils.ReadFile(UserConfig.Instance.RemoteModeFile));
            if ((cacheData == null) || (UserConfig.Instance.RemoteModeFile.Split('_').Length < 2))
            {
                return null;
            }
            Common cacheCommon = JsonConvert.DeserializeObject<Common>(cacheData);
            if (cacheCommon == null)
            {
                return null;
            }
            if (cacheCommon.Type == Shared.DeviceType.OnePortWirelessFR)
            {
                OnePortWirelessFR onePortWireless = JsonConvert.DeserializeObject<OnePortWirelessFR>(cacheData);
                string macString = onePortWireless.MAC.Replace(".", "");
                return macString;
            }
            if (cacheCommon.Type == Shared.DeviceType.OnePortBus)
            {
                OnePortBus onePortBus = JsonConvert.DeserializeObject<OnePortBus>(cacheData);
                string macString = onePortBus.MAC.Replace(".", "");
                return macString;
            }
            return null;
        }

        /// <summary>
        /// The message is posted on a worker thread, and each outcome is shown through a tip on the
        /// main thread. A failed request, an unreadable reply or a null result all end in the catch
        /// block and show the "unsuccessful" tip.
        /// </summary>
        public async void NoticePushServer(string message)
        {
            await Task.Run(() =>
            {
                var pushMessage = new PushMessageEntity
                {
                    Mac = getMac(),
                    SubnetID = doorLock.SubnetID,
                    DeviceID = doorLock.DeviceID,
                    SwitchNum = doorLock.doorLockSceneTargetsUserID,
                    MessageMode = 0,
                    AlarmEmail = new byte[] { 0x02 },
                    DetailMessage = message
                };
                string pushMessageJson = messageJson(pushMessage);
                try
                {
                    PushMessageResult result = JsonConvert.DeserializeObject<PushMessageResult>(requestWeb(pushMessageJson, AppSettings.Get("DoorLockScene.PushApi", "https://push.example/api/") + "AddPushMessage"));
                    if (result.StateCode == "SUCCESS")
                    {
                        Application.RunOnMainThread(new Action(() =>
                        {
                            new Tip() { MaxWidth = 150, Text = Language.StringByID(MyInternationalizationString.SendNotificationsSuccessfully), Direction = AMPopTipDirection.Down, CloseTime = 2 }.Show(btnLine);
                        }));
                    }
                    else
                    {
                        Application.RunOnMainThread(new Action(() =>
                        {
                            new Tip() { MaxWidth = 150, Text = Language.StringByID(MyInternationalizationString.SendNotificationsUnsuccessfully), Direction = AMPopTipDirection.Down, CloseTime = 2 }.Show(btnLine);
                        }));
                    }
                }
                catch (Exception)
                {
                    Application.RunOnMainThread(new System.Action(() =>
                    {
                        new Tip() { MaxWidth = 150, Text = Language.StringByID(MyInternationalizationString.SendNotificationsUnsuccessfully), Direction = AMPopTipDirection.Down, CloseTime = 2 }.Show(btnLine);
                    }));
                }
            });

        }

        //查询状态
        public void readStatus(Action<bool> action)
        {
            // Reads slot 0 of method 2 for this user on a worker thread. The callback runs on that
            // thread too and gets true only when the target is the lock's own subnet, device 0 and
            // control type 0x58. No reply gives false.
            Task.Run(() =>
            {
                var readBytes = Control.ControlBytesSendHasReturn(Command.ReadDoorLockSceneObj, doorLock.SubnetID, doorLock.DeviceID,
                    new byte[]
                    {
                        doorLock.PhysicsLoopID,
                        1,
                        (byte) 2,
                        (byte) doorLock.doorLockSceneTargetsUserID,
                        0x00
                    });
                if (readBytes == null)
                {
                    action.Invoke(false);
                    return;
                }
                DoorLockSceneTargets sceneTargets = new DoorLockSceneTargets();
                // The slot fields start at reply byte 4, so the reply must be at least 12 bytes
                // long.
                sceneTargets.TargetSerialNum = readBytes[4];
                sceneTargets.ControlType = readBytes[5];
                sceneTargets.TargetSunbetID = readBytes[6];
                sceneTargets.TargetDeviceID = readBytes[7];
                sceneTargets.TargetLoopID = readBytes[8];
                sceneTargets.Parameter1 = readBytes[9];
                sceneTargets.Parameter2 = readBytes[10];
                sceneTargets.Parameter3 = readBytes[11];

                var type = readBytes[5];
                if (sceneTargets.TargetSunbetID == doorLock.SubnetID && sceneTargets.TargetDeviceID == 0 && type == 0x58) // 表示全局
                {
                    action.Invoke(true);
                    return;
                }
                action.Invoke(false);
            });
        }

        /// <summary>
        /// Writes slot 0 for this method and user. Control type 0x58 is used when the switch is
        /// selected and 0 otherwise, with the lock's own subnet, device 0 and the user ID as the
        /// target. This is the same pattern readStatus checks for.
        /// </summary>
        private void NoticePushDoorLock(DoorLock door_lock, Button btnSwitch)//DoorLock scene notification
        {
            byte[] newArry = new byte[12];
            newArry[0] = doorLock.PhysicsLoopID;
            newArry[1] = 0x01;
            newArry[2] = (byte)doorLock.doorLockSceneTargetsMethod;
            newArry[3] = (byte)doorLock.doorLockSceneTargetsUserID;
            newArry[4] = 0x00;

            if (btnSwitch.IsSelected)
            {
                newArry[5] = 0x58;
            }
            else
            {
                newArry[5] = 0x00;
            }
            newArry[6] = doorLock.SubnetID;
            newArry[7] = 0x00;
            newArry[8] = (byte)doorLock.doorLockSceneTargetsUserID;
            newArry[9] = 0x00;
            newArry[10] = 0x00;
            newArry[11] = 0x00;

            byte[] readBytes = Control.ControlBytesSendHasReturn(Command.SetDoorLockSceneObj, door_lock.SubnetID, door_lock.DeviceID, newArry);//exe control
            if (readBytes == null)
            {
                Application.RunOnMainThread(new Action(() =>
                {
                    new Tip() { MaxWidth = 150, Text = Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Direction = AMPopTipDirection.Up, CloseTime = 2 }.Show(btnSwitch);
                }));
            }
            else if (readBytes[0] == 0xf8)
            {
                Application.RunOnMainThread(new Action(() =>
                {
                    new Tip() { MaxWidth = 150, Text = Language.StringByID(MyInternationalizationString.SetSuccessfully), Direction = AMPopTipDirection.Up, CloseTime = 2 }.Show(btnSwitch);
                }));
            }
            else
            {
                Application.RunOnMainThread(new Action(() =>
                {
                    new Tip() { MaxWidth = 150, Text = Language.StringByID(MyInternationalizationString.ControlFailure), Direction = AMPopTipDirection.Up, CloseTime = 2 }.Show(btnSwitch);
                }));
            }
        }

        //执行场景设置
        private bool SceneControl(DoorLock door_lock, byte[] sendBytes)
        {
            byte[] readBytes = Control.ControlBytesSendHasReturn(Command.SetDoorLockSceneObj, door_lock.SubnetID, door_lock.DeviceID, sendBytes);//exe control
            if (readBytes == null)
            {
                return false;
            }
            if (readBytes[0] == 0xf8)
            {
                return true;
            }
            return false;
        }

        //删除场景
        private void DelSceneControl(Button btnDel)
        {
            // Delete sends slot index 0xFF for this method and user. The local assignment and its
            // snapshots are removed only after the lock acknowledges with 0xF8 in the first reply
            // byte.
            Task.Run(() =>
            {
                try
                {
                    byte[] newArry = new byte[12];
                    newArry[0] = doorLock.PhysicsLoopID;
                    newArry[1] = 0x01;
                    newArry[2] = (byte)doorLock.doorLockSceneTargetsMethod;
                    newArry[3] = (byte)doorLock.doorLockSceneTargetsUserID;
                    newArry[4] = 0xff;

                    Application.RunOnMainThread(new Action(() =>
                    {
                        MainPage.Loading.Start();
                    }));
                    byte[] readBytes = Control.ControlBytesSendHasReturn(Command.SetDoorLockSceneObj, doorLock.SubnetID, doorLock.DeviceID, newArry);//exe control
                    if (readBytes == null)
                    {
                        Application.RunOnMainThread(new Action(() =>
                        {
                            new Tip() { MaxWidth = 150, Text = Language.StringByID(MyInternationalizationString.DeleteFailed), Direction = AMPopTipDirection.Down, CloseTime = 2 }.Show(btnDel);
                            MainPage.Loading.Hide();
                        }));
                    }
                    else if (readBytes[0] == 0xf8)
                    {
                        Application.RunOnMainThread(new Action(() =>
                        {
                            var scenenum = "001_" + doorLock.doorLockSceneTargetsMethod.ToString("000") +
                                           "_" + doorLock.doorLockSceneTargetsUserID.ToString("000");
                            doorLock.DictionaryList.Remove(scenenum);
                            doorLock.HaveSceneTargets.Remove(scenenum);
                            if (sceneChangeAction != null)
                            {
                                sceneChangeAction.Invoke();
                            }
                            var keys = new List<string>();
                            foreach (var pair in doorLock.DictionaryOldList)
                            {
                                keys.Add(pair.Key);
                            }

                            for (var i = 0; i < keys.Count; i++)
                            {
                                var key = keys[i];
                                var items = key.Split(new[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                                if (items.Length > 0 && items[0] == scenenum)
                                {
                                    doorLock.DictionaryOldList.Remove(key);
                                }
                            }
                            FileUtils.SaveEquipmentMessage(doorLock, doorLock.LoopID.ToString());
                            // The screen is rebuilt on the main thread after the records are
                            // saved, so the top row shows "not configured".
                            this.Show();
                            MainPage.Loading.Hide();
                        }));
                    }
                    else
                    {
                        Application.RunOnMainThread(new Action(() =>
                        {
                            new Tip() { BackgroundColor = 0xFFFF0000, MaxWidth = 150, Text = Language.StringByID(MyInternationalizationString.DeleteFailed), Direction = AMPopTipDirection.Down, CloseTime = 2 }.Show(btnDel);
                            MainPage.Loading.Hide();
                        }));
                    }
                }
                catch
                {
                }
            });
        }

        //清空场景
        private bool ClearSceneControl()
        {
            byte[] newArry = new byte[12];
            newArry[0] = doorLock.PhysicsLoopID;
            newArry[1] = 0x01;
            newArry[2] = (byte)doorLock.doorLockSceneTargetsMethod;
            newArry[3] = (byte)doorLock.doorLockSceneTargetsUserID;
            newArry[4] = 0xfe;
            byte[] readBytes = Control.ControlBytesSendHasReturn(Command.SetDoorLockSceneObj, doorLock.SubnetID, doorLock.DeviceID, newArry);//exe control
            if (readBytes == null)
            {
                return false;
            }
            if (readBytes[0] == 0xf8)
            {
                return true;
            }
            return false;
        }
    }
}
