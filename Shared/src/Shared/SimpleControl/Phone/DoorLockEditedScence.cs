/*
 * Builds a full-screen editor that lets a user choose lights, curtains and logic modules as scene
 * targets for a door lock, and sends those targets to the lock. The constructor gathers matching
 * equipment files, builds a title bar, two tabs, a scrolling device list and a save bar, then
 * starts a background read of the lock's stored targets into the lock's own list. Tapping a row's
 * right button records it in currentBtn and opens TargetDeviceConfigure, a per-type dialog that
 * edits a 12-byte target frame and adds it to targetList; most types also send the frame at once.
 * The main save button resends every frame in targetList by position, and AddBytesInfo copies each
 * saved frame into the lock and writes the lock to storage. targetList starts empty and grows only
 * when a dialog's save is pressed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Each entry of targetList is a 12-byte frame in the field order readStatus uses: loop, type,
    /// scene method, user, serial number, control type, target subnet, target device, target loop,
    /// then three parameters. The dialogs write byte 5 as 89, 92 or 85 depending on the device
    /// kind. They use byte 9 as a level, a curtain command or percentage, or a scene number, and
    /// keep a delay in bytes 10 and 11. Roller and Trietex curtains reuse byte 8 as a mode value.
    /// </summary>
    public class DoorLockEditedScence : Dialog
    {
        /// <summary>
        /// Set to the instance under construction and cleared by the back button, so while an
        /// editor is open it refers to that editor. Building a second editor replaces the
        /// reference.
        /// </summary>
        public static DoorLockEditedScence curView;
        /// <summary>
        /// Scrolling area under the tabs. showEquipments clears and refills it each time a tab is
        /// chosen.
        /// </summary>
        private VerticalScrolViewLayout bodyFrameLayout;
        //按钮列表
        private List<byte[]> targetList = new List<byte[]>();
        /// <summary>
        /// Equipment file names kept by the constructor's filter. The unedited tab lists all of
        /// them, and the edited tab picks from them the files that match frames in targetList.
        /// </summary>
        private List<String> deviceFileList;
        /// <summary>
        /// Right-side button of the row tapped last. TargetDeviceConfigure, UpdataStatus and the
        /// logic-module branch read the device from its DeviceFilePath tag, so it must be set
        /// before any of them runs.
        /// </summary>
        private Button currentBtn;
        /// <summary>
        /// The order inside matters: the device file list must exist before showUserEditeScene
        /// builds rows from it. readStatus starts only after the page is built, and its work runs
        /// off the UI thread.
        /// </summary>
        public DoorLockEditedScence(DoorLock door_lock)
        {
            DoorLockEditedScence.curView = this;
            #region 场景编辑
            this.BackgroundColor = 0xFF3B3D3C;
            // Keeps names that start with "Equipment_" and split on '_' into exactly five parts,
            // where the second part names one of six device types. For example,
            // "Equipment_LightDimming_1_20_03" passes, and a four-part name is dropped. Parts 2, 3
            // and 4 are later compared with a frame's subnet, device and loop bytes.
            deviceFileList = FileUtils.ReadFiles(true).FindAll((obj) => {
                string[] strInfos = obj.Split('_');
                if(obj.StartsWith("Equipment_") && strInfos.Length == 5)
                {
                    if (strInfos[1] == DeviceType.LightSwitch.ToString() || strInfos[1] == DeviceType.LightDimming.ToString() || strInfos[1] == DeviceType.CurtainModel.ToString() || strInfos[1] == DeviceType.CurtainRoller.ToString() || strInfos[1] == DeviceType.CurtainTrietex.ToString() || strInfos[1] == DeviceType.LogicModule.ToString())
                        return true;
                }
                return false;
            });
            showUserEditeScene(door_lock);
            readStatus(door_lock);
            #endregion
        }
        /// <summary>
        /// Reads up to 19 stored target slots from the lock on a Task thread and copies each reply
        /// into door_lock.doorLockSceneTargetsList, then writes the lock to storage. The loading
        /// indicator is started and hidden through RunOnMainThread because this body does not run
        /// on the UI thread. The call returns at once, so the page is usable while the read is
        /// still going.
        /// </summary>
        private void readStatus(DoorLock door_lock)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                Application.RunOnMainThread(() =>
                {
                    MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                });
                try
                {
                    // Counts consecutive empty replies. Any reply resets it, so a single gap is
                    // read past, but two misses in a row end the scan. Example: data for slot 0,
                    // then null for slots 1 and 2, stops the loop after slot 2. Slots 0 to 2 then
                    // have entries, and only slot 0 is filled.
                    int failCount = 0;
                    // The slot index i goes out as the last request byte, so slots 0 through 18
                    // are requested in order and answered one at a time, because each call waits
                    // for its reply.
                    for (int i = 0; i < 19; i++)
                    {
                        // An empty entry is appended when index i has none yet, even when the reply
                        // is null. Existing slots are reused, and index i always has an
                        // entry for a reply to fill.
                        if (door_lock.doorLockSceneTargetsList.Count <= i)
                            door_lock.doorLockSceneTargetsList.Add(new DoorLockSceneTargets());
                        //01  01(场景01号) 01(添加模式) * 01（role角色） 00 00 00 00 00 00 00 00 00 00 00 00 
                        byte[] bytes = Control.ControlBytesSendHasReturn(Command.ReadDoorLockSceneObj, door_lock.SubnetID, door_lock.DeviceID, new byte[] { door_lock.PhysicsLoopID, 1, (byte)door_lock.doorLockSceneTargetsMethod, (byte)door_lock.doorLockSceneTargetsUserID, (byte)i });
                        // A null reply leaves the slot's entry as it was: either the empty one
                        // just appended or one kept from an earlier read of this lock.
                        if (bytes == null)
                        {
                            failCount++;
                        }
                        else
                        {
                            failCount = 0;
                            // The reply is read as at least 12 bytes and copied field by field in
                            // frame order. A shorter reply throws, and the empty catch below then
                            // ends the scan without reaching the save.
                            DoorLockSceneTargets dlst = door_lock.doorLockSceneTargetsList[i];
                            //01 04 01 00 00 59 04 0B 00 01 01 00 
                            dlst.LoopID = bytes[0];
                            dlst.Type = bytes[1];
                            dlst.SceneMethod = bytes[2];
                            dlst.UserID = bytes[3];
                            dlst.TargetSerialNum = bytes[4];
                            dlst.ControlType = bytes[5];
                            dlst.TargetSunbetID = bytes[6];
                            dlst.TargetDeviceID = bytes[7];
                            dlst.TargetLoopID = bytes[8];
                            dlst.Parameter1 = bytes[9];
                            dlst.Parameter2 = bytes[10];
                            dlst.Parameter3 = bytes[11];
                        }
                        if (failCount >= 2)
                            break;
                    }
                    // Runs only after the loop finishes without an exception. It stores the lock
                    // under its LoopID text, the same key that AddBytesInfo uses.
                    FileUtils.SaveEquipmentMessage(door_lock, door_lock.LoopID.ToString());
                }
                catch { }
                finally
                {
                    // Placed in finally, so the indicator is hidden after a full scan, after an
                    // early break and after a caught exception.
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                }
            });
        }
        /// <summary>
        /// Builds the page from top to bottom using fixed design heights: a title bar at 36 that is
        /// 90 high, tabs 80 high under it, the device list, and a save bar at the bottom. Most
        /// blocks take their Y from the previous block's Bottom, so resizing one shifts the ones
        /// below it.
        /// </summary>
        private void showUserEditeScene(DoorLock door_lock)
        {
            currentBtn = null;
            #region 标题栏
            FrameLayout topFl = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = 0XFF1E1F20
            };
            base.AddChidren(topFl);
            Button btnTitle = new Button
            {
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.EditScence,
                TextSize = 19
            };
            topFl.AddChidren(btnTitle);
            Button btnLogo = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.Left
            };
            topFl.AddChidren(btnLogo);
            Button btnBack = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.Left
            };
            topFl.AddChidren(btnBack);
            // Clearing curView together with Close keeps the static reference from pointing at a
            // closed editor.
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                this.Close();
                curView = null;
            };
            // Y of the bar height minus one puts the one-pixel dark line on the title bar's last
            // row.
            Button btnTopBorder = new Button()
            {
                Height = 1,
                BackgroundColor = 0xFF000000,
                Y = topFl.Height - 1
            };
            topFl.AddChidren(btnTopBorder);
            #endregion
            #region 分组
            FrameLayout menu = new FrameLayout()
            {
                Height = Application.GetRealHeight(80),
                BackgroundColor = 0xFF000000,
                Y = topFl.Bottom
            };
            base.AddChidren(menu);
            // The first tab lists every filtered device, and the second lists only devices that
            // already have a frame in targetList. Both tabs mark the active one through
            // SelectedBackgroundColor.
            Button btnUnEditedScence = new Button
            {
                Height = Application.GetRealHeight(80),
                Width = Application.GetRealWidth(310),
                X = Application.GetRealWidth(8),
                TextAlignment = TextAlignment.Center,
                BackgroundColor = 0XFFAAAAAA,
                SelectedBackgroundColor = 0xFFEB642C,
                Text = Language.StringByID(R.MyInternationalizationString.UnEditedScene),
                Padding = new Padding(0, 20, 0, 0),
                Radius = 5
            };
            menu.AddChidren(btnUnEditedScence);
            Button menuSpace = new Button
            {
                Width = 8,
                X = btnUnEditedScence.Right
            };
            menu.AddChidren(menuSpace);
            Button btnEditedDevice = new Button
            {
                Width = Application.GetRealWidth(310),
                Height = Application.GetRealHeight(80),
                TextAlignment = TextAlignment.Center,
                BackgroundColor = 0XFFAAAAAA,
                SelectedBackgroundColor = 0xFFEB642C,
                Text = Language.StringByID(R.MyInternationalizationString.EditScence),
                Radius = 5,
                X = menuSpace.Right
            };
            menu.AddChidren(btnEditedDevice);
            #endregion
            #region 设备列表
            // The height is the design height minus the title offset (36), the title bar (90) and
            // the tabs (80). For example, a design height of 1136 gives a list 930 high.
            bodyFrameLayout = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 36 - 90 - 80),
                Y = menu.Bottom
            };
            base.AddChidren(bodyFrameLayout);
            // Fills the list once. The direct call to showUneditedTab below then clears it,
            // selects the first tab, and fills it again.
            showEquipments(door_lock);
            // Each tab handler clears the list, flips the two selection flags and rebuilds the
            // rows. showEquipments also resets currentBtn, so a row picked before a tab switch is
            // forgotten.
            EventHandler<MouseEventArgs> showUneditedTab = (sender1, e1) =>
            {
                bodyFrameLayout.RemoveAll();
                btnUnEditedScence.IsSelected = true;
                btnEditedDevice.IsSelected = false;
                showEquipments(door_lock);
            };
            btnUnEditedScence.MouseUpEventHandler += showUneditedTab;
            EventHandler<MouseEventArgs> showEditedTab = (sender1, e1) =>
            {
                bodyFrameLayout.RemoveAll();
                btnUnEditedScence.IsSelected = false;
                btnEditedDevice.IsSelected = true;
                showEquipments(door_lock, true);
            };
            btnEditedDevice.MouseUpEventHandler += showEditedTab;
            // Calls the handler directly with null event args to open on the unedited tab. The
            // handler does not read its arguments.
            showUneditedTab(btnEditedDevice, null);
            #endregion
            //保存并发送
            FrameLayout frameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(98),
                Y = Application.GetRealHeight(Application.DesignHeight - 1 - 96)
            };
            base.AddChidren(frameLayout);
            Button btnTopBar = new Button { Height = Application.GetRealHeight(1), BackgroundColor = 0xFFFFFFFF };
            frameLayout.AddChidren(btnTopBar);
            Button btnSave = new Button
            {
                Y = btnTopBar.Bottom,
                Height = Application.GetRealHeight(97),
                TextID = R.MyInternationalizationString.SAVE,
                TextSize = 15,
                BackgroundColor = 0XFF121212,
                SelectedBackgroundColor = 0xFFFC5806
            };
            frameLayout.AddChidren(btnSave);
            // Sends one SetDoorLockSceneObj per frame. The slot byte is the frame's position in
            // targetList, followed by the frame's bytes 5 to 11, and the frame's own byte 4 is not
            // used. Example: with two saved frames, the first goes to slot 0 and the second to
            // slot 1. The header bytes come from the lock's current fields, and no reply is
            // awaited.
            btnSave.MouseUpEventHandler += (sender, e) =>
            {
                for (int i = 0; i < targetList.Count; i++)
                {
                    //设置设备
                    Control.ControlBytesSend(Command.SetDoorLockSceneObj, door_lock.SubnetID, door_lock.DeviceID, new Byte[] { door_lock.PhysicsLoopID, 0x01, (byte)door_lock.doorLockSceneTargetsMethod,
                        (byte)door_lock.doorLockSceneTargetsUserID, (byte)i, targetList[i][5], targetList[i][6], targetList[i][7], targetList[i][8], targetList[i][9], targetList[i][10], targetList[i][11] });
                }
            };
        }
        /// <summary>
        /// Rebuilds the device rows. With onlyShowSelected false it lists every filtered file. With
        /// true it lists, for each frame in targetList, the first file that matches the frame's
        /// target, so the edited tab follows the order of targetList.
        /// </summary>
        private void showEquipments(DoorLock door_lock, bool onlyShowSelected = false)
        {
            bodyFrameLayout.RemoveAll();
            currentBtn = null;
            List<String> dataList = new List<String>();
            if (onlyShowSelected)
            {//OnlyShowSelected
                foreach (byte[] bytes in targetList)
                {
                    foreach (string f in deviceFileList)
                    {
                        string[] fInfos = f.Split('_');
                        // A file matches when its subnet and device parts equal bytes 6 and 7. For
                        // types other than roller and Trietex curtains, its loop part with leading
                        // zeros removed must also equal byte 8. Example: bytes 1, 20 and 3 match
                        // "Equipment_LightSwitch_1_20_03" because "03" trims to "3". Curtains skip
                        // the loop check because their byte 8 holds a mode value.
                        if (bytes[6] + "_" + bytes[7] == fInfos[2] + "_" + fInfos[3] && (fInfos[1] == DeviceType.CurtainRoller.ToString() || fInfos[1] == DeviceType.CurtainTrietex.ToString() || bytes[8].ToString() == fInfos[4].TrimStart('0')))
                        {
                            dataList.Add(f);
                            // Stops at the first match, so each frame adds at most one row. Two
                            // frames that match the same file would add that file twice.
                            break;
                        }
                    }
                }
            }
            else
            {
                // Uses the same list instance as deviceFileList, and nothing in this method
                // changes it.
                dataList = deviceFileList;
            }

            //设备
            foreach (String deviceFilePath in dataList)
            {
                RowLayout row = new RowLayout
                {
                    Height = Application.GetRealHeight(93)
                };
                bodyFrameLayout.AddChidren(row);
                Button btnDel = new Button { TextID = R.MyInternationalizationString.Del, BackgroundColor = 0xFFFF0000 };
                row.AddRightView(btnDel);
                btnDel.MouseUpEventHandler += (sender, e) =>
                {
                };
                // Reads the device from its file. When the result is null, the loop moves on and
                // the row already added keeps only its delete view.
                Common device = JsonConvert.DeserializeObject<Common>(Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                if (device == null) continue;
                Button btnIcon = new Button
                {
                    Width = Application.GetRealHeight(13),
                    Height = Application.GetRealHeight(13),
                    X = Application.GetRealWidth(40),
                    UnSelectedImagePath = "Item/Point.png",
                    SelectedImagePath = "Item/PointSelected.png",
                    Gravity = Gravity.Left
                };
                row.AddChidren(btnIcon);
                Button btnName = new Button
                {
                    Width = Application.GetRealWidth(300),
                    Height = Application.GetRealHeight(80),
                    TextAlignment = TextAlignment.Left,
                    Text = device.Name
                };
                btnName.Tag = false;
                btnName.X = btnIcon.Right + Application.GetRealWidth(20);
                row.AddChidren(btnName);
                Button btnRight = new Button
                {
                    Width = Application.GetRealWidth(28),
                    Height = Application.GetRealHeight(40),
                    X = btnName.Right + Application.GetRealWidth(200),
                    UnSelectedImagePath = "Item/Right.png",
                    SelectedImagePath = "Item/CheckSelected.png",
                    Gravity = Gravity.Left
                };
                row.AddChidren(btnRight);
                // Runs before the configure handler added further down, because multicast handlers
                // run in the order they were attached.
                btnRight.MouseUpEventHandler += (sender, e) =>
                {
                    if (currentBtn != null)
                    {
                        // Sets this button's selection from the previously tapped button's Tag:
                        // selected when that Tag is true, cleared otherwise. With no earlier tap,
                        // the selection is left unchanged.
                        if (currentBtn.Tag is bool && (bool)currentBtn.Tag)
                        {
                            btnRight.IsSelected = true;
                        }
                        else
                        {
                            btnRight.IsSelected = false;
                        }
                    }
                    // Must happen before TargetDeviceConfigure runs, because that method reads the
                    // device file path from currentBtn rather than from the row.
                    currentBtn = btnRight;
                    btnRight.BackgroundColor = 0xFF990088;
                };
                String[] strInfos = deviceFilePath.Split('_');
                // Marks rows whose device already has a frame in targetList, using the same
                // subnet, device and loop comparison as the edited-tab filter. The Tag set to true
                // here feeds the selection rule in the first handler.
                if (targetList.Find((bytes) =>
                {
                    if (device.Type == DeviceType.CurtainRoller || device.Type == DeviceType.CurtainTrietex)
                        return bytes[6] + "_" + bytes[7] == strInfos[2] + "_" + strInfos[3];
                    return bytes[6] + "_" + bytes[7] + "_" + bytes[8] == strInfos[2] + "_" + strInfos[3] + "_" + strInfos[4].TrimStart('0');
                }) != null)
                {//已配置
                    btnRight.BackgroundColor = 0x99123456;
                    btnRight.Tag = true;
                }
                // The path stored under this key is what TargetDeviceConfigure, UpdataStatus and
                // the logic-module branch read back from currentBtn.
                btnRight.AddTag("DeviceFilePath", deviceFilePath);
                btnRight.MouseUpEventHandler += (sender, e) =>
                {//Add device types
                    // currentBtn is read when the tap happens, after the first handler has set it
                    // to this row's button, so the dialog opens for the row just tapped.
                    TargetDeviceConfigure(sender, e, device, currentBtn, door_lock);
                };
            }
        }
        #region 设置目标设备
        /// <summary>
        /// Opens a dialog for the tapped device, finds or creates its 12-byte frame, and wires
        /// controls for that device type that edit the frame's bytes. The dialog's save button adds
        /// the frame to targetList and records it on the lock. The device is read again from
        /// currentBtn's file, and common supplies the subnet, device and loop of a new frame.
        /// </summary>
        public void TargetDeviceConfigure(object sender, EventArgs e, Common common, Button currentBtn, DoorLock door_lock)
        {
            Common commonObj = JsonConvert.DeserializeObject<Common>(Encoding.UTF8.GetString(FileUtils.ReadFile(currentBtn.GetTagByKey("DeviceFilePath").ToString())));
            // If the device file deserializes to null, the method returns before building any
            // dialog.
            if (commonObj == null) return;
            Byte[] sendBytes = new byte[12];
            Byte[] tempBytes;
            // Roller and Trietex curtains are looked up by subnet and device only, because their
            // byte 8 is reused for the mode. Other types also compare byte 8 with the device's
            // LoopID.
            if (commonObj.Type == DeviceType.CurtainRoller || commonObj.Type == DeviceType.CurtainTrietex)
            {
                tempBytes = targetList.Find((obj) =>
                {
                    return obj[6] + "_" + obj[7] == commonObj.SubnetID + "_" + commonObj.DeviceID;
                });
            }
            else
            {
                tempBytes = targetList.Find((obj) =>
                {
                    return obj[6] + "_" + obj[7] + "_" + obj[8] == commonObj.SubnetID + "_" + commonObj.DeviceID + "_" + commonObj.LoopID;
                });
            }
            // A new frame takes its header from the lock's current method and user fields, with
            // serial number 0, control type 0 and zero parameters. Its first dialog therefore
            // shows a delay of 0 and an off or stopped state.
            if (tempBytes == null)
            {
                sendBytes = new Byte[]{
                door_lock.PhysicsLoopID,
                0x01,
                (byte)door_lock.doorLockSceneTargetsMethod,
                (byte)door_lock.doorLockSceneTargetsUserID,
                0x00,//target serial number
                0x00,
                common.SubnetID,
                common.DeviceID,
                common.LoopID,
                0x00,
                0x00,
                0x00};
            }
            else
            {
                // Reuses the stored array itself, so edits made in this dialog change the entry in
                // targetList directly.
                sendBytes = tempBytes;
            }
            // The type name chooses one of the branches below. A type that matches none gets a
            // dialog with only its title, exit and save buttons, and its save button has no
            // handler.
            String tempValue = (commonObj.Type).ToString();
            Dialog dialog = new Dialog
            {
                BackgroundColor = 0xFF111111,
                Width = Application.GetRealWidth(480),
                Height = Application.GetRealHeight(560)
            };
            #region 标题
            Button btnEquipmentTitle = new Button
            {
                X = Application.GetRealWidth(35),
                Y = Application.GetRealHeight(15),
                Width = Application.GetRealWidth(250),
                Height = Application.GetRealHeight(50),
                TextAlignment = TextAlignment.Left,
                TextID = R.MyInternationalizationString.Device
            };
            dialog.AddChidren(btnEquipmentTitle);
            #endregion
            #region 取消 保存按钮
            // The split line sits 87 design units above the dialog's bottom, and the exit and save
            // buttons fill the strip under it.
            Button btnSplitLine2 = new Button
            {
                Width = LayoutParams.MatchParent,
                Height = 1,
                BackgroundColor = 0xF0202020,
                Y = dialog.Height - Application.GetRealHeight(87)
            };
            dialog.AddChidren(btnSplitLine2);
            Button exit = new Button
            {
                UnSelectedImagePath = "Item/PositioningDialogBack.png",
                Width = Application.GetRealWidth(123),
                Height = Application.GetRealHeight(87),
                Y = btnSplitLine2.Bottom
            };
            dialog.AddChidren(exit);
            // Closing through exit leaves targetList and the lock's stored fields as they are.
            exit.MouseUpEventHandler += (senderB, eB) =>
            {
                dialog.Close();
            };
            Button btnSplitLine1 = new Button
            {
                Width = 1,
                Height = Application.GetRealHeight(87),
                BackgroundColor = 0xF0202020,
                X = exit.Right,
                Y = btnSplitLine2.Bottom
            };
            dialog.AddChidren(btnSplitLine1);
            // The save button takes the width left after the exit button and the divider. Each
            // branch below attaches its own handler to it.
            Button btnAdd = new Button
            {
                Width = dialog.Width - Application.GetRealWidth(124),
                Height = Application.GetRealHeight(85),
                X = exit.Width + Application.GetRealWidth(2),
                Y = exit.Y,
                TextID = R.MyInternationalizationString.SAVE,
                UnSelectedImagePath = "Item/DialogSave2.png",
                SelectedImagePath = "Item/DialogSave2.png"
            };
            dialog.AddChidren(btnAdd);
            #endregion
            btnEquipmentTitle.Text = commonObj.Name;
            //继电器 灯光调节器
            if (tempValue == DeviceType.LightDimming.ToString() || tempValue == DeviceType.LightSwitch.ToString())
            {
                //继电器
                if (tempValue == DeviceType.LightSwitch.ToString() || tempValue == DeviceType.LightSwitchSocket.ToString())
                {
                    #region 延时时间
                    Button btnSwitchTitle = new Button
                    {
                        X = Application.GetRealWidth(20),
                        Y = btnEquipmentTitle.Bottom + Application.GetRealHeight(20),
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(60),
                        TextID = R.MyInternationalizationString.DelayTime,
                        TextAlignment = TextAlignment.Left
                    };
                    dialog.AddChidren(btnSwitchTitle);
                    // The delay is bytes 10 and 11 read as a high byte and a low byte, so bytes 1
                    // and 44 show " 300". The leading space is removed by Trim when the value is
                    // saved.
                    EditText etDelayTime = new EditText()
                    {
                        X = btnSwitchTitle.Right + Application.GetRealWidth(10),
                        Y = btnEquipmentTitle.Bottom + Application.GetRealHeight(20),
                        Width = btnSwitchTitle.Width,
                        Height = btnSwitchTitle.Height,
                        TextAlignment = TextAlignment.Left,
                        Text = " " + (sendBytes[10] * 256 + sendBytes[11]),
                        UnSelectedImagePath = "Item/DialogTextBox.png"
                    };
                    dialog.AddChidren(etDelayTime);
                    //测试
                    Button btnTest = new Button
                    {
                        X = btnEquipmentTitle.X,
                        Y = etDelayTime.Bottom + Application.GetRealHeight(30),
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(60),
                        BackgroundColor = 0xFF454545,
                        SelectedBackgroundColor = 0xFFEB642C,
                        BorderWidth = 1,
                        Radius = 5,
                        BorderColor = 0x00FFFFFF,
                        TextID = R.MyInternationalizationString.ON
                    };
                    dialog.AddChidren(btnTest);
                    // The test button starts selected only when byte 9 is 100, the value its own
                    // handler writes for on.
                    if (sendBytes[9] == 100)
                        btnTest.IsSelected = true;
                    else
                        btnTest.IsSelected = false;
                    // Toggles byte 9 between 100 and 0 and sends SetSingleLight straight to the
                    // target with its loop, level and stored delay bytes, so the light reacts
                    // without waiting for save.
                    btnTest.MouseUpEventHandler += (sender3, e3) =>
                    {
                        btnTest.IsSelected = !btnTest.IsSelected;
                        if (btnTest.IsSelected)
                        {
                            sendBytes[9] = 100;
                            btnTest.TextID = R.MyInternationalizationString.ON;
                        }
                        else
                        {
                            sendBytes[9] = 0;
                            btnTest.TextID = R.MyInternationalizationString.OFF;
                        }
                        Control.ControlBytesSend(Command.SetSingleLight, sendBytes[6], sendBytes[7], new Byte[] { sendBytes[8], sendBytes[9], sendBytes[10], sendBytes[11] });
                    };
                    //保存
                    btnAdd.MouseUpEventHandler += (sender2, e2) =>
                    {
                        //设备
                        sendBytes[5] = 89;
                        int res;
                        // Accepts whole numbers from 0 to 3600. Text that does not parse, or falls
                        // outside that range, shows the same alert and keeps the dialog open; byte
                        // 5 has already been set to 89 by then.
                        if (Int32.TryParse(etDelayTime.Text.Trim().ToString(), out res))
                        {
                            if (res > 3600 || res < 0)
                            {//超出范围
                                new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                return;
                            }
                        }
                        else
                        {//非法字符
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                            return;
                        }
                        // Splits the delay into a high and a low byte: 3600 gives 14 and 16, since
                        // 14 × 256 + 16 = 3600. The TryParse check above has already shown that
                        // the trimmed text converts.
                        sendBytes[10] = (byte)(Convert.ToInt32(etDelayTime.Text.Trim()) / 256);
                        sendBytes[11] = (byte)(Convert.ToInt32(etDelayTime.Text.Trim()) % 256);
                        //保存
                        if (!targetList.Contains(sendBytes))
                        {
                            // List.Contains compares arrays by reference, so a reused frame is not
                            // added twice, while a new frame is appended once.
                            targetList.Add(sendBytes);
                        }
                        dialog.Close();
                        // Selects the tapped row's right button, which then shows its checked
                        // image.
                        currentBtn.IsSelected = true;

                        // Copies the saved frame into the lock's target fields and stores the
                        // lock. The main save button sends each entry of targetList.
                        AddBytesInfo(door_lock, sendBytes);
                    };
                    #endregion
                }
                else if (tempValue == DeviceType.LightDimming.ToString())
                {
                    //可调光灯
                    #region 延时时间
                    Button btnDimmingTitle = new Button
                    {
                        X = Application.GetRealWidth(10),
                        Y = btnEquipmentTitle.Bottom + Application.GetRealHeight(20),
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(60),
                        TextID = R.MyInternationalizationString.DelayTime,
                        TextAlignment = TextAlignment.Left
                    };
                    dialog.AddChidren(btnDimmingTitle);
                    // Uses the same delay encoding and the same leading space as the switch
                    // branch.
                    EditText etDelayTime = new EditText()
                    {
                        X = btnDimmingTitle.Right + Application.GetRealWidth(10),
                        Y = btnEquipmentTitle.Bottom + Application.GetRealHeight(20),
                        Width = btnDimmingTitle.Width,
                        Height = btnDimmingTitle.Height,
                        TextAlignment = TextAlignment.Left,
                        Text = " " + (sendBytes[10] * 256 + sendBytes[11]),
                        UnSelectedImagePath = "Item/DialogTextBox.png"
                    };
                    dialog.AddChidren(etDelayTime);
                    bool isShowProgress = true;
                    // Hides the brightness controls when UserConfig lists this frame under the key
                    // made from bytes 6, 7 and 9. The slider is still created inside its
                    // background, but that background is not added to the dialog.
                    if (UserConfig.Instance.UnEnableDimmingLight.Contains(sendBytes[6] + "_" + sendBytes[7] + "_" + sendBytes[9]))
                    {//调光灯是否支持亮度
                        isShowProgress = false;
                    }
                    Button zero = new Button
                    {
                        Width = Application.GetRealWidth(50),
                        Height = Application.GetRealHeight(80),
                        X = Application.GetRealWidth(10),
                        Y = btnDimmingTitle.Bottom + Application.GetRealHeight(30),
                        Text = "0%",
                        TextColor = 0xFF555555,
                        TextAlignment = TextAlignment.Center
                    };
                    if (isShowProgress)
                        dialog.AddChidren(zero);
                    FrameLayout seekBarBackgroud = new FrameLayout
                    {
                        Width = Application.GetRealWidth(330),
                        Height = Application.GetRealHeight(80),
                        X = zero.Right,
                        Y = zero.Y,
                        BackgroundImagePath = "Item/SeekBarBackground.png"
                    };
                    if (isShowProgress)
                        dialog.AddChidren(seekBarBackgroud);
                    // The slider starts at byte 9, the stored brightness percentage.
                    var horizontalSeekBar = new HorizontalSeekBar
                    {
                        Gravity = Gravity.Left,
                        Progress = sendBytes[9]
                    };
                    seekBarBackgroud.AddChidren(horizontalSeekBar);
                    var btnMaxBrightness = new Button
                    {
                        Width = Application.GetRealWidth(100),
                        Height = Application.GetRealHeight(80),
                        X = seekBarBackgroud.Right,
                        Y = zero.Y,
                        Text = sendBytes[9] + "%",
                        TextColor = 0xFF555555
                    };
                    if (isShowProgress)
                        dialog.AddChidren(btnMaxBrightness);
                    // Each slider move writes the level into byte 9 and sends SetSingleLight with
                    // zero delay bytes, so the light previews the level immediately.
                    horizontalSeekBar.ProgressChanged += (s, ee) =>
                    {
                        sendBytes[9] = (byte)ee;
                        btnMaxBrightness.Text = sendBytes[9] + "%";
                        Control.ControlBytesSend(Command.SetSingleLight, sendBytes[6], sendBytes[7], new Byte[] { sendBytes[8], sendBytes[9], 0, 0 });
                    };
                    //测试
                    Button btnTest = new Button
                    {
                        X = btnEquipmentTitle.X,
                        Y = seekBarBackgroud.Bottom + Application.GetRealHeight(30),
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(60),
                        BackgroundColor = 0xFF454545,
                        SelectedBackgroundColor = 0xFFEB642C,
                        BorderWidth = 1,
                        Radius = 5,
                        BorderColor = 0x00FFFFFF,
                        TextID = R.MyInternationalizationString.ON,
                        Gravity = Gravity.Bottom
                    };
                    dialog.AddChidren(btnTest);
                    // Toggles between full and off, and keeps byte 9, the slider and the
                    // percentage label in step before sending the same preview command.
                    btnTest.MouseUpEventHandler += (sender3, e3) =>
                    {
                        btnTest.IsSelected = !btnTest.IsSelected;
                        if (btnTest.IsSelected)
                        {
                            sendBytes[9] = 100;
                            btnTest.TextID = R.MyInternationalizationString.ON;
                            horizontalSeekBar.Progress = 100;
                            btnMaxBrightness.Text = "100%";
                        }
                        else
                        {
                            sendBytes[9] = 0;
                            btnTest.TextID = R.MyInternationalizationString.OFF;
                            horizontalSeekBar.Progress = 0;
                            btnMaxBrightness.Text = "0%";
                        }
                        Control.ControlBytesSend(Command.SetSingleLight, sendBytes[6], sendBytes[7], new Byte[] { sendBytes[8], sendBytes[9], 0, 0 });
                    };
                    // For the initial selection, any nonzero level counts as on.
                    if (sendBytes[9] == 0)
                        btnTest.IsSelected = false;
                    else
                        btnTest.IsSelected = true;
                    // Uses the same validation and delay split as the switch branch. This branch
                    // also sends the whole frame with SetDoorLockSceneObj right away, carrying
                    // whatever serial number byte 4 holds.
                    btnAdd.MouseUpEventHandler += (sender2, e2) =>
                    {
                        //设备
                        sendBytes[5] = 89;
                        int res;
                        if (Int32.TryParse(etDelayTime.Text.Trim().ToString(), out res))
                        {
                            if (res > 3600 || res < 0)
                            {//超出范围
                                new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                return;
                            }
                        }
                        else
                        {//非法字符
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                            return;
                        }
                        sendBytes[10] = (byte)(Convert.ToInt32(etDelayTime.Text.Trim()) / 256);
                        sendBytes[11] = (byte)(Convert.ToInt32(etDelayTime.Text.Trim()) % 256);
                        //保存
                        if (!targetList.Contains(sendBytes))
                        {
                            targetList.Add(sendBytes);
                        }
                        //设置设备
                        Control.ControlBytesSend(Command.SetDoorLockSceneObj, door_lock.SubnetID, door_lock.DeviceID, sendBytes);
                        dialog.Close();
                        AddBytesInfo(door_lock, sendBytes);
                        currentBtn.IsSelected = true;
                    };
                    #endregion
                }

            }
            else if (tempValue == DeviceType.CurtainModel.ToString() || tempValue == DeviceType.CurtainTrietex.ToString() || tempValue == DeviceType.CurtainRoller.ToString())
            {
                //开合帘
                if (tempValue == DeviceType.CurtainModel.ToString())
                {
                    #region 开合帘
                    //开
                    var btnOpenCurtain = new Button
                    {
                        Width = Application.GetRealWidth(124),
                        Height = Application.GetRealHeight(125),
                        UnSelectedImagePath = "Curtain/CurtainOpen.png",
                        SelectedImagePath = "Curtain/CurtainOpenSelected.png",
                        X = btnEquipmentTitle.X,
                        Y = Application.GetRealHeight(255)
                    };
                    dialog.AddChidren(btnOpenCurtain);
                    var btnOpenCurtainTitle = new Button
                    {
                        Width = Application.GetRealWidth(124),
                        Height = Application.GetRealHeight(30),
                        X = btnOpenCurtain.X,
                        Y = btnOpenCurtain.Bottom + Application.GetRealHeight(5),
                        TextID = R.MyInternationalizationString.Open,
                        TextColor = 0xffffffff
                    };
                    dialog.AddChidren(btnOpenCurtainTitle);
                    //暂停
                    var btnStopCurtain = new Button
                    {
                        Width = Application.GetRealWidth(124),
                        Height = Application.GetRealHeight(125),
                        X = Application.GetRealWidth(178),
                        Y = btnOpenCurtain.Y,
                        SelectedImagePath = "Curtain/CurtainTimeOutSelected.png",
                        UnSelectedImagePath = "Curtain/CurtainTimeOut.png"
                    };
                    dialog.AddChidren(btnStopCurtain);
                    var btnStopCurtainTitle = new Button
                    {
                        Width = Application.GetRealWidth(124),
                        Height = Application.GetRealHeight(30),
                        X = btnStopCurtain.X,
                        Y = btnOpenCurtainTitle.Y,
                        TextID = R.MyInternationalizationString.Stop,
                        TextColor = 0xffffffff
                    };
                    dialog.AddChidren(btnStopCurtainTitle);
                    //关
                    var btnCloseCurtain = new Button
                    {
                        Width = Application.GetRealWidth(124),
                        Height = Application.GetRealHeight(125),
                        X = Application.GetRealWidth(321),
                        Y = btnOpenCurtain.Y,
                        UnSelectedImagePath = "Curtain/CurtainClose.png",
                        SelectedImagePath = "Curtain/CurtainCloseSelected.png"
                    };
                    // Byte 9 holds the curtain command: 1 selects open, 2 close and 0 stop, and
                    // the matching button starts selected.
                    if (sendBytes[9] == 2)
                    {
                        btnCloseCurtain.IsSelected = true;
                        btnStopCurtain.IsSelected = false;
                        btnOpenCurtain.IsSelected = false;
                    }
                    else if (sendBytes[9] == 0)
                    {
                        btnCloseCurtain.IsSelected = false;
                        btnStopCurtain.IsSelected = true;
                        btnOpenCurtain.IsSelected = false;
                    }
                    else if (sendBytes[9] == 1)
                    {
                        btnCloseCurtain.IsSelected = false;
                        btnStopCurtain.IsSelected = false;
                        btnOpenCurtain.IsSelected = true;
                    }
                    // The three handlers keep one button selected and store its command in byte 9.
                    // Nothing is sent until save is pressed.
                    btnCloseCurtain.MouseUpEventHandler += (sender3, e3) =>
                    {
                        btnCloseCurtain.IsSelected = true;
                        btnOpenCurtain.IsSelected = false;
                        btnStopCurtain.IsSelected = false;
                        sendBytes[9] = 2;
                    };
                    btnOpenCurtain.MouseUpEventHandler += (sender3, e3) =>
                    {
                        btnCloseCurtain.IsSelected = false;
                        btnOpenCurtain.IsSelected = true;
                        btnStopCurtain.IsSelected = false;
                        sendBytes[9] = 1;
                    };
                    btnStopCurtain.MouseUpEventHandler += (sender3, e3) =>
                    {
                        btnCloseCurtain.IsSelected = false;
                        btnOpenCurtain.IsSelected = false;
                        btnStopCurtain.IsSelected = true;
                        sendBytes[9] = 0;
                    };
                    dialog.AddChidren(btnCloseCurtain);
                    btnStopCurtain.IsSelected = true;

                    var btnCloseCurtainTitle = new Button
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(30),
                        X = btnCloseCurtain.X,
                        Y = btnOpenCurtainTitle.Y,
                        TextID = R.MyInternationalizationString.Close,
                        TextColor = 0xffffffff
                    };
                    dialog.AddChidren(btnCloseCurtainTitle);
                    //添加
                    btnAdd.MouseUpEventHandler += (sender2, e2) =>
                    {
                        //保存
                        if (!targetList.Contains(sendBytes))
                        {
                            targetList.Add(sendBytes);
                        }
                        sendBytes[5] = 92;
                        Control.ControlBytesSend(Command.SetDoorLockSceneObj, door_lock.SubnetID, door_lock.DeviceID, sendBytes);
                        dialog.Close();
                        AddBytesInfo(door_lock, sendBytes);
                        currentBtn.IsSelected = true;
                    };
                    #endregion
                }
                else if (tempValue == DeviceType.CurtainTrietex.ToString() || tempValue == DeviceType.CurtainRoller.ToString())
                {
                    #region 三纤帘 窗帘输出模块
                    //分组
                    HorizontalScrolViewLayout horizontalScrolViewLayout = new HorizontalScrolViewLayout()
                    {
                        Height = Application.GetRealHeight(78),
                        Y = Application.GetRealHeight(75)
                    };
                    dialog.AddChidren(horizontalScrolViewLayout);
                    // Holds the content of whichever tab is active. Each tab handler clears it and
                    // builds its own controls.
                    FrameLayout middleLayout = new FrameLayout
                    {
                        Height = Application.GetRealHeight(292),
                        Y = horizontalScrolViewLayout.Bottom
                    };
                    dialog.AddChidren(middleLayout);
                    #region 状态
                    Button curtainState = new Button
                    {
                        Width = Application.GetRealWidth(240),
                        Height = LayoutParams.MatchParent,
                        UnSelectedImagePath = "Item/Menu.png",
                        SelectedImagePath = "Item/MenuSelected.png",
                        TextID = R.MyInternationalizationString.CurtainState,
                        TextAlignment = TextAlignment.Center,
                        IsSelected = true
                    };
                    horizontalScrolViewLayout.AddChidren(curtainState);
                    Button curtainProgress = new Button
                    {
                        Width = Application.GetRealWidth(240),
                        Height = LayoutParams.MatchParent,
                        UnSelectedImagePath = "Item/Menu.png",
                        SelectedImagePath = "Item/MenuSelected.png",
                        TextID = R.MyInternationalizationString.CurtainProgress,
                        TextAlignment = TextAlignment.Center
                    };
                    horizontalScrolViewLayout.AddChidren(curtainProgress);
                    // State tab: a byte 8 of 1 marks the frame as a state command, and byte 9 then
                    // picks open (1), stop (0) or close (2).
                    EventHandler<MouseEventArgs> click1 = (sender1, e1) =>
                    {
                        middleLayout.RemoveAll();
                        curtainState.IsSelected = true;
                        curtainProgress.IsSelected = false;
                        //打开
                        var btnOpenCurtain = new Button
                        {
                            Width = Application.GetRealWidth(124),
                            Height = Application.GetRealHeight(125),
                            UnSelectedImagePath = "Curtain/CurtainOpen.png",
                            SelectedImagePath = "Curtain/CurtainOpenSelected.png",
                            X = btnEquipmentTitle.X,
                            Y = Application.GetRealHeight(85)
                        };
                        middleLayout.AddChidren(btnOpenCurtain);
                        if (sendBytes[8] == 1 && sendBytes[9] == 1)
                        {
                            btnOpenCurtain.IsSelected = true;
                        }
                        var btnOpenCurtainTitle = new Button
                        {
                            Width = Application.GetRealWidth(124),
                            Height = Application.GetRealHeight(30),
                            X = btnOpenCurtain.X,
                            Y = btnOpenCurtain.Bottom + Application.GetRealHeight(5),
                            TextID = R.MyInternationalizationString.Open,
                            TextColor = 0xffffffff
                        };
                        middleLayout.AddChidren(btnOpenCurtainTitle);
                        //暂停
                        var btnStopCurtain = new Button
                        {
                            Width = Application.GetRealWidth(124),
                            Height = Application.GetRealHeight(125),
                            X = Application.GetRealWidth(178),
                            Y = btnOpenCurtain.Y,
                            UnSelectedImagePath = "Curtain/CurtainTimeOut.png",
                            SelectedImagePath = "Curtain/CurtainTimeOutSelected.png"
                        };
                        middleLayout.AddChidren(btnStopCurtain);
                        if (sendBytes[8] == 1 && sendBytes[9] == 0)
                        {
                            btnStopCurtain.IsSelected = true;
                        }
                        var btnStopCurtainTitle = new Button
                        {
                            Width = Application.GetRealWidth(124),
                            Height = Application.GetRealHeight(30),
                            X = btnStopCurtain.X,
                            Y = btnOpenCurtainTitle.Y,
                            TextID = R.MyInternationalizationString.Stop,
                            TextColor = 0xffffffff
                        };
                        middleLayout.AddChidren(btnStopCurtainTitle);
                        //关
                        var btnCloseCurtain = new Button
                        {
                            Width = Application.GetRealWidth(124),
                            Height = Application.GetRealHeight(125),
                            X = Application.GetRealWidth(321),
                            Y = btnOpenCurtain.Y,
                            UnSelectedImagePath = "Curtain/CurtainClose.png",
                            SelectedImagePath = "Curtain/CurtainCloseSelected.png"
                        };
                        middleLayout.AddChidren(btnCloseCurtain);
                        if (sendBytes[8] == 1 && sendBytes[9] == 2)
                        {
                            btnCloseCurtain.IsSelected = true;
                        }
                        var btnCloseCurtainTitle = new Button
                        {
                            Width = Application.GetRealWidth(94),
                            Height = Application.GetRealHeight(30),
                            X = btnCloseCurtain.X,
                            Y = btnOpenCurtainTitle.Y,
                            TextID = R.MyInternationalizationString.Close,
                            TextColor = 0xffffffff
                        };
                        middleLayout.AddChidren(btnCloseCurtainTitle);

                        // Each button writes mode 1 and its command. It then calls UpdataStatus,
                        // which overwrites bytes 6 and 7 from currentBtn's device and queries that
                        // device synchronously on the UI thread.
                        btnCloseCurtain.MouseUpEventHandler += (sender3, e3) =>
                        {
                            btnCloseCurtain.IsSelected = true;
                            btnOpenCurtain.IsSelected = false;
                            btnStopCurtain.IsSelected = false;
                            sendBytes[8] = 1;
                            sendBytes[9] = 2;
                            UpdataStatus(sendBytes);
                        };
                        btnOpenCurtain.MouseUpEventHandler += (sender3, e3) =>
                        {
                            btnCloseCurtain.IsSelected = false;
                            btnOpenCurtain.IsSelected = true;
                            btnStopCurtain.IsSelected = false;
                            sendBytes[8] = 1;
                            sendBytes[9] = 1;
                            UpdataStatus(sendBytes);
                        };
                        btnStopCurtain.MouseUpEventHandler += (sender3, e3) =>
                        {
                            btnCloseCurtain.IsSelected = false;
                            btnOpenCurtain.IsSelected = false;
                            btnStopCurtain.IsSelected = true;
                            sendBytes[8] = 1;
                            sendBytes[9] = 0;
                            UpdataStatus(sendBytes);
                        };
                    };
                    curtainState.MouseUpEventHandler += click1;
                    // Progress tab: shows byte 9 as a percentage with a slider. Building it does
                    // not send anything.
                    EventHandler<MouseEventArgs> click2 = (sender1, e1) =>
                    {
                        middleLayout.RemoveAll();
                        curtainProgress.IsSelected = true;
                        curtainState.IsSelected = false;
                        Button btnLine = new Button
                        {
                            Width = Application.GetRealWidth(640),
                            Height = 1,
                            BackgroundColor = 0xF0000000
                        };
                        middleLayout.AddChidren(btnLine);
                        var curtainbtnCurrentStatus = new Button
                        {
                            Width = Application.GetRealWidth(400),
                            Height = Application.GetRealHeight(50),
                            X = Application.GetRealWidth(20),
                            Y = Application.GetRealHeight(80),
                            TextAlignment = TextAlignment.Left,
                            Text = Language.StringByID(R.MyInternationalizationString.CurrentStatusProgress) + ":" + sendBytes[9] + "%"
                        };
                        middleLayout.AddChidren(curtainbtnCurrentStatus);
                        //亮度
                        var cZero = new Button
                        {
                            Width = Application.GetRealWidth(50),
                            Height = Application.GetRealHeight(40),
                            X = Application.GetRealWidth(2),
                            Y = curtainbtnCurrentStatus.Bottom + Application.GetRealHeight(30),
                            Text = "0%",
                            TextColor = 0xFF555555,
                            TextAlignment = TextAlignment.Center
                        };
                        middleLayout.AddChidren(cZero);
                        FrameLayout cSeekBarBackgroud = new FrameLayout
                        {
                            Width = Application.GetRealWidth(348),
                            Height = Application.GetRealHeight(80),
                            X = cZero.Right,
                            Y = cZero.Y,
                            BackgroundImagePath = "Item/SeekBarBackground.png"
                        };
                        middleLayout.AddChidren(cSeekBarBackgroud);
                        var curtainhorizontalSeekBar = new HorizontalSeekBar
                        {
                            Width = Application.GetRealWidth(347),
                            Height = LayoutParams.MatchParent,
                            Gravity = Gravity.Left,
                            Progress = sendBytes[9]
                        };
                        cSeekBarBackgroud.AddChidren(curtainhorizontalSeekBar);
                        // When the frame holds a state command, open is shown as 100% and close as
                        // 0%, and byte 9 is rewritten to match while byte 8 stays 1. Stop, stored
                        // as 0, already reads as 0%.
                        if (sendBytes[8] == 1)
                        {
                            if (sendBytes[9] == 1)
                            {
                                sendBytes[9] = 100;
                                curtainbtnCurrentStatus.Text = Language.StringByID(R.MyInternationalizationString.CurrentStatusProgress) + ":" + 100 + "%";
                                curtainhorizontalSeekBar.Progress = 100;
                            }
                            else if (sendBytes[9] == 2)
                            {
                                sendBytes[9] = 0;
                                curtainhorizontalSeekBar.Progress = 0;
                                curtainbtnCurrentStatus.Text = Language.StringByID(R.MyInternationalizationString.CurrentStatusProgress) + ":" + 0 + "%";
                            }
                            else
                            {
                                curtainhorizontalSeekBar.Progress = sendBytes[9];
                                curtainbtnCurrentStatus.Text = Language.StringByID(R.MyInternationalizationString.CurrentStatusProgress) + ":" + sendBytes[9] + "%";
                            }
                        }
                        var cMaxBrightness = new Button
                        {
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(40),
                            X = cSeekBarBackgroud.Right,
                            Y = cZero.Y,
                            Text = "100%",
                            TextColor = 0xFF555555
                        };
                        middleLayout.AddChidren(cMaxBrightness);
                        // Moving the slider switches byte 8 to 0x11, the progress mode, and stores
                        // the percentage in byte 9. Example: dragging to 40 leaves bytes 8 and 9
                        // as 0x11 and 40.
                        curtainhorizontalSeekBar.ProgressChanged += (s, ee) =>
                        {
                            sendBytes[8] = 0x11;
                            sendBytes[9] = (byte)ee;
                            curtainhorizontalSeekBar.Progress = sendBytes[9];
                            curtainbtnCurrentStatus.Text = Language.StringByID(R.MyInternationalizationString.CurrentStatusProgress) + ":" + sendBytes[9] + "%";
                        };
                    };
                    curtainProgress.MouseUpEventHandler += click2;
                    // The tab shown first follows byte 8: a value of 1 opens the state tab, and
                    // anything else opens the progress tab. A new frame's byte 8 is the device's
                    // LoopID, so loop 1 starts on the state tab and other loops on the progress
                    // tab.
                    if (sendBytes[8] == 1)
                    {
                        click1(curtainState, null);
                    }
                    else
                    {
                        click2(curtainProgress, null);
                    }
                    #endregion
                    //保存
                    btnAdd.MouseUpEventHandler += (sender2, e2) =>
                    {
                        //保存
                        if (!targetList.Contains(sendBytes))
                        {
                            targetList.Add(sendBytes);
                        }
                        // Byte 5 gets 92, as in the open-close curtain branch, before the frame is
                        // sent to the lock.
                        sendBytes[5] = 92;
                        Control.ControlBytesSend(Command.SetDoorLockSceneObj, door_lock.SubnetID, door_lock.DeviceID, sendBytes);
                        dialog.Close();
                        AddBytesInfo(door_lock, sendBytes);
                        currentBtn.IsSelected = false;
                    };
                    #endregion
                }
            }
            else if (tempValue == DeviceType.LogicModule.ToString())
            {
                #region 逻辑模块场景
                var btnTest = new Button
                {
                    Width = Application.GetRealWidth(170),
                    Height = Application.GetRealHeight(70),
                    TextID = R.MyInternationalizationString.Test,
                    Gravity = Gravity.Center,
                    SelectedBackgroundColor = 0xF0EF5800,
                    BackgroundColor = 0xF06A6A6A
                };
                dialog.AddChidren(btnTest);
                // Releasing the button only clears its highlight. The scene is sent on press.
                btnTest.MouseUpEventHandler += (sender2, e2) =>
                {
                    btnTest.IsSelected = false;
                };
                // Reads the module again as LogicModule from currentBtn's file to get its AreaID
                // and AreaSceneID for the test and save handlers.
                LogicModule device = JsonConvert.DeserializeObject<LogicModule>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(currentBtn.GetTagByKey("DeviceFilePath").ToString())));
                // On press, selects the button and sends SetScene to the module with its area and
                // scene numbers, so the scene can be tried before it is saved.
                btnTest.MouseDownEventHandler += (sender2, e2) =>
                {
                    btnTest.IsSelected = true;
                    byte[] sceneBytes = new Byte[2];
                    sceneBytes[0] = device.AreaID;
                    sceneBytes[1] = device.AreaSceneID;
                    Control.ControlBytesSendHasReturn(Command.SetScene, device.SubnetID, device.DeviceID, sceneBytes);
                };
                #endregion
                //保存
                btnAdd.MouseUpEventHandler += (sender2, e2) =>
                {
                    //保存
                    if (!targetList.Contains(sendBytes))
                    {
                        targetList.Add(sendBytes);
                    }
                    // Byte 5 gets 85, and byte 9 gets the module's scene number. Byte 8 keeps the
                    // module's LoopID from when the frame was created.
                    sendBytes[5] = 85;
                    sendBytes[9] = device.AreaSceneID;
                    Control.ControlBytesSend(Command.SetDoorLockSceneObj, door_lock.SubnetID, door_lock.DeviceID, sendBytes);
                    dialog.Close();
                    currentBtn.IsSelected = true;
                    AddBytesInfo(door_lock, sendBytes);
                };
            }
            // Shown last, after every control and handler is in place.
            dialog.Show();
        }
        #endregion
        #region 修改数据库状态状态
        /// <summary>
        /// Writes the tapped device's subnet and device into bytes 6–7, then asks the curtain on its
        /// loop for its status. A null reply shows the offline alert on the main thread.
        /// </summary>
        private void UpdataStatus(Byte[] sendBytes)
        {
            // Reads from currentBtn's file, not from the frame, so bytes 6 and 7 always follow the
            // row tapped last.
            Common commonObj = JsonConvert.DeserializeObject<Common>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(currentBtn.GetTagByKey("DeviceFilePath").ToString())));
            if (commonObj == null)
                return;
            sendBytes[6] = commonObj.SubnetID;
            sendBytes[7] = commonObj.DeviceID;
            byte loopID = commonObj.LoopID;
            // Waits for the call to return before the tap handler continues, because it is called
            // from curtain button handlers on the UI thread.
            byte[] bytes = Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, sendBytes[6], sendBytes[7], new Byte[] { loopID, 0x01 });
            if (bytes == null)
            {
                // The alert is posted through RunOnMainThread, and the frame bytes already written
                // stay in place.
                Application.RunOnMainThread(() =>
                {
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                });
            }
        }
        #endregion
        #region 添加目标属性
        /// <summary>
        /// Copies bytes 5 to 11 of one frame into the lock's single set of target fields and saves
        /// the lock under its LoopID text. Each save overwrites these fields, so they hold only the
        /// most recent target; per-slot data lives in doorLockSceneTargetsList.
        /// </summary>
        private void AddBytesInfo(DoorLock door_lock, byte[] sendBytes)
        {
            door_lock.doorLockSceneTargetsControlType = sendBytes[5];
            door_lock.doorLockSceneTargetSunbetID = sendBytes[6];
            door_lock.doorLockSceneTargetDeviceID = sendBytes[7];
            door_lock.doorLockSceneTargetLoopID = sendBytes[8];
            door_lock.doorLockSceneTargetsParameter1 = sendBytes[9];
            door_lock.doorLockSceneTargetParameter2 = sendBytes[10];
            door_lock.doorLockSceneParameter3 = sendBytes[11];
            FileUtils.SaveEquipmentMessage(door_lock, door_lock.LoopID.ToString());
        }
        #endregion
    }
}
