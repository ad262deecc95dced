/*
 * Shows a page that lists door locks of three kinds, loaded from saved device files, and lets the
 * user rename each lock or open its control page. ShowAllRoomDoorLock builds the header, the title
 * strip and the scrolling list. For each file path it reads the type from the second '_'-separated
 * segment and deserializes the JSON file into a DoorLock, LightDoorLock or YaleDoorLock. The three
 * Show*View methods each add one row to the shared equipmentListScrolView field, so
 * ShowAllRoomDoorLock must create that field before any of them runs. Each row's edit dialog
 * pushes the new name to the device and to the saved file in a way that differs by lock type, and
 * tapping a row pushes a page for that type onto UserMiddle.DevicePageView.
 */
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl.R;
using System;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// 选择门锁页面，別墅下面的室内机可控制的门锁(有夜光显示的门锁和普通门锁)
    /// </summary>
    public class UserDeviceToDoorLock : FrameLayout
    {
        /// <summary>
        /// Outer scroll area under the title strip. It holds equipmentListScrolView and is set by
        /// ShowAllRoomDoorLock.
        /// </summary>
        VerticalScrolViewLayout bodyScrolView;
        /// <summary>
        /// Inner list that receives one row per lock. Every row builder adds to this field, so it
        /// must already be created by ShowAllRoomDoorLock or they have nothing to add to.
        /// </summary>
        VerticalScrolViewLayout equipmentListScrolView;


        /// <summary>
        /// Only sets the background colour. All visible content is built later by
        /// ShowAllRoomDoorLock.
        /// </summary>
        public UserDeviceToDoorLock()
        {
            this.BackgroundColor = SkinStyle.Current.MainColor;
        }
        /// <summary>
        /// Adds nothing to the base call. The back button's handler calls it to close this page.
        /// </summary>
        public override void RemoveFromParent()
        {
            base.RemoveFromParent();
        }

        /// <summary>
        /// 将当前所有可处理的门锁都添加到列表中 包含有夜光的门锁 和普通门锁
        /// </summary>
        /// <param name="doorLockList"></param>
        public void ShowAllRoomDoorLock(System.Collections.Generic.List<string> doorLockList)
        {

            // The header bar starts 36 design units down and is 90 tall, so it ends at 126. That
            // 126 is the figure subtracted when the body height is computed below.
            FrameLayout BarLayout = new FrameLayout
            {
                Y = Application.GetRealHeight(1 * 36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            this.AddChidren(BarLayout);

            Button middleButton = new Button
            {
                TextAlignment = TextAlignment.Center,
                Text = Language.StringByID(MyInternationalizationString.DoorLock),
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
            };
            BarLayout.AddChidren(middleButton);

            // Logo image, placed at design X 9 * 54 = 486.
            Button rightButton = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(9 * 54),
                UnSelectedImagePath = MainPage.LogoString,
            };
            BarLayout.AddChidren(rightButton);

            //左边可点击部分，显示返回箭头图片
            Button leftButton = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.Left | Gravity.CenterVertical,
            };
            BarLayout.AddChidren(leftButton);
            // Tapping the back arrow removes this whole page from its parent. No other state is
            // touched.
            leftButton.MouseUpEventHandler +=
                (Object sender, MouseEventArgs e) =>    //返回按钮点击，关闭当前页面
                {      
                    this.RemoveFromParent();
                };

            // Title strip, 110 tall, directly under the header. Its Bottom gives the body scroll
            // area its Y.
            FrameLayout frame = new FrameLayout
            {
                Height = Application.GetRealHeight(110),
                BackgroundColor = SkinStyle.Current.TitileView,
                Y = BarLayout.Bottom,
            };
            this.AddChidren(frame);
            Button listNameBu = new Button
            {
                Height = Application.GetRealHeight(108),
                TextAlignment = TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor1,
                TextID = MyInternationalizationString.DoorLockList,
                X = Application.GetRealHeight(20),
            };
            frame.AddChidren(listNameBu);

            // Takes the rest of the design height, scaled to the screen: DesignHeight minus 126
            // for the header area and minus 110 for the title strip.
            bodyScrolView = new VerticalScrolViewLayout
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - 110),
                Y = frame.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            this.AddChidren(bodyScrolView);


            // Shorter than its parent by a further 110 real units. No Y is set, so it sits at the
            // top of bodyScrolView.
            equipmentListScrolView = new VerticalScrolViewLayout
            {
                Height = bodyScrolView.Height - Application.GetRealHeight(110)
            };
            bodyScrolView.AddChidren(equipmentListScrolView);

            // Empties the list before the loop fills it, one row per recognised entry.
            equipmentListScrolView.RemoveAll();
            foreach (var deviceName in doorLockList)
            {
                // Each entry is used twice: split on '_' to read the type from the second segment,
                // and passed whole to FileUtils.ReadFile as the file to load. An entry needs at
                // least one '_' so that index 1 exists. An entry whose type matches none of the
                // three branches adds no row.
                string[] tempDevicePath = deviceName.Split('_');
                if (tempDevicePath[1] == DeviceType.DoorLock.ToString())  //显示普通门锁
                {
                    // The file bytes are decoded as UTF-8 text and deserialized as JSON into the
                    // class this branch handles, then handed to the row builder for that class.
                    DoorLock doorLock = Newtonsoft.Json.JsonConvert.DeserializeObject<DoorLock>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(deviceName)));
                    ShowDoorLockView(doorLock);
                }
                else if (tempDevicePath[1] == DeviceType.DoorLockRelay.ToString())  //显示有夜光门锁
                {
                    // Same read-and-deserialize step, into LightDoorLock, for entries typed
                    // DoorLockRelay.
                    LightDoorLock doorLock = Newtonsoft.Json.JsonConvert.DeserializeObject<LightDoorLock>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(deviceName)));
                    ShowLightDoorLockView(doorLock);
                }
                else if (tempDevicePath[1] == DeviceType.DoorLockYale.ToString())    //显示耶鲁锁
                {
                    // Same step again, into YaleDoorLock, for entries typed DoorLockYale.
                    YaleDoorLock doorLock = JsonConvert.DeserializeObject<YaleDoorLock>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(deviceName)));
                    ShowYaleDoorLockView(doorLock);
                }
            }
        }
        /// <summary>
        /// Adds one row for a plain door lock: a dot, the name, an edit button that opens a rename
        /// dialog, and an arrow. Tapping the row, the name or the arrow opens UserDoorLock for this
        /// lock.
        /// </summary>
        private void ShowDoorLockView(DoorLock doorLock)
        {
            FrameLayout temButton = new FrameLayout
            {
                Height = Application.GetRealHeight(110),
            };
            // The row tag joins the lock's ToString text with DeviceID and PhysicsLoopID. The
            // other two builders use LoopID instead of PhysicsLoopID.
            temButton.Tag = doorLock.ToString() + doorLock.DeviceID.ToString() + doorLock.PhysicsLoopID.ToString();
            FrameLayout frame = temButton;
            equipmentListScrolView.AddChidren(frame);

            Button image = new Button
            {
                Width = Application.GetRealWidth(10),
                Height = Application.GetRealHeight(10),
                X = Application.GetRealWidth(40),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "Item/Point.png",
                SelectedImagePath = "Item/Point.png",
            };
            frame.AddChidren(image);

            // The name label keeps the lock object in Tag. The edit dialog starts from this
            // label's text and writes back to it on save.
            var tempDeviceName = new Button
            {
                Width = Application.GetRealWidth(340),
                X = image.Right + Application.GetRealWidth(20),
                TextAlignment = TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor1,
                Text = doorLock.Name,
                Tag = doorLock,
            };
            frame.AddChidren(tempDeviceName);

            Button editorButton = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
                Gravity = Gravity.Left | Gravity.CenterVertical,
                X = tempDeviceName.Right + Application.GetRealHeight(20),
            };
            frame.AddChidren(editorButton);
            editorButton.MouseUpEventHandler += (Object sender, MouseEventArgs e) =>
            {
                // A fresh dialog is built each time the edit button is tapped. Either footer
                // button closes it.
                var dialog = new Dialog();
                var dialogContent = new FrameLayout
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(300),
                    BackgroundColor = SkinStyle.Current.DialogColor,
                    Radius = 5,
                    BorderColor = (SkinStyle.Current.Transparent),
                    BorderWidth = (uint)0,
                    Gravity = Gravity.CenterHorizontal,
                };
                dialog.AddChidren(dialogContent);

                Button title = new Button
                {
                    Height = Application.GetRealHeight(80),
                    BackgroundColor = (SkinStyle.Current.DialogTitle),
                    TextAlignment = TextAlignment.Center,
                    TextID = MyInternationalizationString.ChangeInformation,
                };
                dialogContent.AddChidren(title);

                // The edit box is prefilled with the label's current text, which matches
                // doorLock.Name because a save here sets both.
                var textButton = new EditText
                {
                    X = Application.GetRealWidth(30),
                    Y = title.Bottom + Application.GetRealHeight(25),
                    Height = Application.GetRealHeight(80),
                    Width = Application.GetRealWidth(340),
                    Text = tempDeviceName.Text,
                    Gravity = Gravity.Left | Gravity.CenterVertical,
                    TextAlignment = TextAlignment.Center,
                    Tag = doorLock,
                    TextColor = SkinStyle.Current.TextColor,
                    BorderWidth = 1,
                    Radius = 5,
                    BorderColor = SkinStyle.Current.BorderColor,
                };
                dialogContent.AddChidren(textButton);

                // Footer pinned to the bottom of the dialog: its Y is the dialog height minus its
                // own height of 80.
                var ok_cancelLayout = new FrameLayout
                {
                    Y = dialogContent.Height - Application.GetRealHeight(80),
                    Height = Application.GetRealHeight(80),
                    BackgroundColor = (SkinStyle.Current.DialogTitle),
                };
                dialogContent.AddChidren(ok_cancelLayout);

                var cancel = new Button
                {
                    Width = Application.GetRealWidth(119),
                    UnSelectedImagePath = ("Item/PositioningDialogBack.png"),
                    SelectedImagePath = ("Item/PositioningDialogBack.png"),
                };
                ok_cancelLayout.AddChidren(cancel);
                cancel.MouseUpEventHandler += (sender1, e1) =>//取消建议时关闭Dialog页面
                {
                    dialog.Close();
                };

                // One-pixel divider between the narrow cancel button and the wider save button.
                Button line = new Button //分割竖线
                {
                    Width = 1,
                    Height = LayoutParams.MatchParent,
                    BackgroundColor = SkinStyle.Current.White20Transparent,
                    X = cancel.Right,
                };
                ok_cancelLayout.AddChidren(line);

                var ok = new Button
                {
                    Width = Application.GetRealWidth(280),
                    X = line.Right,
                    TextID = MyInternationalizationString.SAVE,
                    TextAlignment = TextAlignment.Center,
                    TextColor = SkinStyle.Current.DialogTextColor,
                };
                ok_cancelLayout.AddChidren(ok);

                ok.MouseUpEventHandler += (sender1, e1) => //保存时重新保存设备信息到文件夹 并关闭当前Dialog页面
                {
                    // The label and the model's Name change straight away, before the device is
                    // contacted, and they keep the new text whatever the device later replies.
                    tempDeviceName.Text = textButton.Text.Trim();
                    doorLock.Name = textButton.Text.Trim();
                    #region
                    // Locks loaded with isDoorLockConverter set are renamed with a raw command
                    // built here. All others go through CommonPage.UpdateRemark.
                    if (doorLock.isDoorLockConverter)//加载的门锁是门锁转换器添加的
                    {
                        // The name is encoded on the UI thread, before the task starts, so the
                        // task only works with these bytes.
                        byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(doorLock.Name);
                        Task.Run(() =>
                        {
                            // Payload of 21 bytes: byte 0 is LoopID and bytes 1 to 20 hold the
                            // name, cut to 20 bytes and zero-padded. For example, a name that
                            // encodes to 6 bytes fills bytes 1 to 6 and leaves bytes 7 to 20 as 0.
                            // A name that encodes to 25 bytes keeps only its first 20.
                            byte[] bytes = new byte[21];
                            Array.Copy(remakeBytes, 0, bytes, 1, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                            bytes[0] = doorLock.LoopID;
                            // Runs on a worker thread and waits for a reply, addressed by SubnetID
                            // and DeviceID. Neither outcome shows anything to the user.
                            byte[] returnBytes = Control.ControlBytesSendHasReturn(Command.UpdateWirelessPanelButtonKeyRemark, doorLock.SubnetID, doorLock.DeviceID, bytes);
                            if (returnBytes != null)  //更新设备信息
                            {
                                // The file is saved only when a reply arrives, keyed with the
                                // LoopID text. With no reply, the label and model already hold the
                                // new name but the file does not.
                                FileUtils.SaveEquipmentMessage(doorLock, doorLock.LoopID.ToString());
                            }
                        });
                    }
                    else
                    {
                        // Non-converter path: the remark call and the file save run one after the
                        // other inside the click handler. This save passes an empty key rather
                        // than the LoopID text.
                        CommonPage.UpdateRemark(doorLock.SubnetID, doorLock.DeviceID, textButton.Text.Trim());//修改备注后更新本地保存的信息，光感门锁按键描述接口跟网关提供的一样，所以不用分别调用
                        FileUtils.SaveEquipmentMessage(doorLock, "");
                    }
                    #endregion
                  
                    // The dialog closes at once in both branches, even while the converter send
                    // may still be running on its worker thread.
                    dialog.Close();
                };
                dialog.Show();
            };

            Button rightButton = new Button
            {
                Width = Application.GetRealWidth(28),
                Height = Application.GetRealHeight(40),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "Item/Right.png",
                SelectedImagePath = "Item/RightSelected.png",
                X = Application.GetRealWidth(580),
            };
            frame.AddChidren(rightButton);

            // One handler is shared by the row frame, the name label and the arrow, so a tap on
            // any of them opens the same lock page.
            EventHandler<MouseEventArgs> rightMouseUpEventHandler
                = (object button, MouseEventArgs mouseEventArgs) =>
                { //进入到只能显示门锁界面
                    // The new page is added to DevicePageView, filled for this lock, then made
                    // current. ChildrenCount - 1 is the index of the page just added.
                    UserDoorLock userDoorLock = new UserDoorLock();
                    UserMiddle.DevicePageView.AddChidren(userDoorLock);
                    userDoorLock.ShowDoorLockRoom(doorLock);
                    UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                };

            frame.MouseUpEventHandler += rightMouseUpEventHandler;
            tempDeviceName.MouseUpEventHandler += rightMouseUpEventHandler;
            rightButton.MouseUpEventHandler += rightMouseUpEventHandler;

            // A 3-unit separator at Y 107 fills the bottom of the 110-tall row.
            Button line = new Button
            {
                Y = Application.GetRealHeight(1 * 107),
                Height = Application.GetRealHeight(3),
                BackgroundColor = SkinStyle.Current.TitileView
            };
            frame.AddChidren(line);
        }
        /// <summary>
        /// 可控制的门锁列表中添加一行显示门锁 
        /// </summary>
        /// <param name="doorLock"></param>
        private void ShowLightDoorLockView(LightDoorLock doorLock)
        {
            FrameLayout temButton = new FrameLayout
            {
                Height = Application.GetRealHeight(110),
            };
            // The tag uses LoopID, so two rows for the same device with different loops get
            // different tags.
            temButton.Tag = doorLock.ToString() + doorLock.DeviceID.ToString() + doorLock.LoopID.ToString();
            FrameLayout frame = temButton;
            equipmentListScrolView.AddChidren(frame);

            Button image = new Button
            {
                Width = Application.GetRealWidth(10),
                Height = Application.GetRealHeight(10),
                X = Application.GetRealWidth(40),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "Item/Point.png",
                SelectedImagePath = "Item/Point.png",
            };
            frame.AddChidren(image);

            var tempDeviceName = new Button
            {
                Width = Application.GetRealWidth(340),
                X = image.Right + Application.GetRealWidth(20),
                TextAlignment = TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor1,
                Text = doorLock.Name,
                Tag = doorLock,
            };
            frame.AddChidren(tempDeviceName);

            Button editorButton = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
                Gravity = Gravity.Left | Gravity.CenterVertical,
                X = tempDeviceName.Right + Application.GetRealHeight(20),
            };
            frame.AddChidren(editorButton);
            editorButton.MouseUpEventHandler += (Object sender, MouseEventArgs e) =>
            {
                var dialog = new Dialog();
                var dialogContent = new FrameLayout
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(300),
                    BackgroundColor = SkinStyle.Current.DialogColor,
                    Radius = 5,
                    BorderColor = (SkinStyle.Current.Transparent),
                    BorderWidth = (uint)0,
                    Gravity = Gravity.CenterHorizontal,
                };
                dialog.AddChidren(dialogContent);

                Button title = new Button
                {
                    Height = Application.GetRealHeight(80),
                    BackgroundColor = (SkinStyle.Current.DialogTitle),
                    TextAlignment = TextAlignment.Center,
                    TextID = MyInternationalizationString.ChangeInformation,
                };
                dialogContent.AddChidren(title);

                EditText textButton = new EditText
                {
                    X = Application.GetRealWidth(30),
                    Y= title.Bottom + Application.GetRealHeight(25),
                    Height = Application.GetRealHeight(80),
                    Width = Application.GetRealWidth(340),
                    Text = tempDeviceName.Text,
                    Gravity = Gravity.Left | Gravity.CenterVertical,
                    TextAlignment = TextAlignment.Center,
                    Tag = doorLock,
                    TextColor = SkinStyle.Current.TextColor,
                    BorderWidth = 1,
                    Radius = 5,
                    BorderColor = SkinStyle.Current.BorderColor,
                };
                dialogContent.AddChidren(textButton);

                var ok_cancelLayout = new FrameLayout
                {
                    Y = dialogContent.Height - Application.GetRealHeight(80),
                    Height = Application.GetRealHeight(80),
                    BackgroundColor = (SkinStyle.Current.DialogTitle),
                };
                dialogContent.AddChidren(ok_cancelLayout);


                var cancel = new Button
                {
                    Width = Application.GetRealWidth(119),
                    UnSelectedImagePath = ("Item/PositioningDialogBack.png"),
                    SelectedImagePath = ("Item/PositioningDialogBack.png"),
                };
                ok_cancelLayout.AddChidren(cancel);
                cancel.MouseUpEventHandler += (sender1, e1) =>
                {
                    dialog.Close();
                };

                Button line = new Button
                {
                    Width = 1,
                    Height = LayoutParams.MatchParent,
                    BackgroundColor = SkinStyle.Current.White20Transparent,
                    X = cancel.Right,
                };
                ok_cancelLayout.AddChidren(line);

                var ok = new Button
                {
                    Width = Application.GetRealWidth(280),
                    X = line.Right,
                    TextID = MyInternationalizationString.SAVE,
                    TextAlignment = TextAlignment.Center,
                    TextColor = SkinStyle.Current.DialogTextColor,
                };
                ok_cancelLayout.AddChidren(ok);

                // The rename sets the label and the model first, then sends the remark by subnet
                // and device ID and saves the file with an empty key. There is no converter branch
                // and no wait for a device reply, so the dialog closes at once.
                ok.MouseUpEventHandler += (sender1, e1) => //门锁保存数据时相关操作
                {
                    tempDeviceName.Text = textButton.Text.Trim();
                    doorLock.Name = textButton.Text.Trim();
           
                    #region
                    CommonPage.UpdateRemark(doorLock.SubnetID, doorLock.DeviceID, textButton.Text.Trim());
                    FileUtils.SaveEquipmentMessage(doorLock, "");
                    #endregion
                    dialog.Close();
                };
                dialog.Show();
            };

            Button rightButton = new Button
            {
                Width = Application.GetRealWidth(28),
                Height = Application.GetRealHeight(40),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "Item/Right.png",
                SelectedImagePath = "Item/RightSelected.png",
                X = Application.GetRealWidth(580),
            };
            frame.AddChidren(rightButton);

            EventHandler<MouseEventArgs> rightMouseUpEventHandler
                = (object button, MouseEventArgs mouseEventArgs) =>
                {
                    // The lock is passed to the page's constructor rather than to its show method,
                    // unlike UserDoorLock. The push-then-select order is otherwise the same.
                    DoorLockRelayPage lightDoorLocks = new DoorLockRelayPage(doorLock);
                    UserMiddle.DevicePageView.AddChidren(lightDoorLocks);
                    lightDoorLocks.showmLightDoorLocksRoom();
                    // Selects the page just added, which is the last child.
                    UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                };
            frame.MouseUpEventHandler += rightMouseUpEventHandler;
            tempDeviceName.MouseUpEventHandler += rightMouseUpEventHandler;
            rightButton.MouseUpEventHandler += rightMouseUpEventHandler;

            Button line = new Button
            {
                Y = Application.GetRealHeight(1 * 107),
                Height = Application.GetRealHeight(3),
                BackgroundColor = SkinStyle.Current.TitileView
            };
            frame.AddChidren(line);
        }

        /// <summary>
        /// 获取耶鲁智能锁显示的信息
        /// </summary>
        /// <param name="doorLock"></param>
        private void ShowYaleDoorLockView(YaleDoorLock doorLock)
        { 
            FrameLayout temButton = new FrameLayout
            {
                Height = Application.GetRealHeight(110),
            };

            // Tag built from ToString, DeviceID and LoopID, the same as the DoorLockRelay rows.
            temButton.Tag = doorLock.ToString() + doorLock.DeviceID.ToString() + doorLock.LoopID.ToString();
            FrameLayout frame = temButton;
            equipmentListScrolView.AddChidren(frame);

            Button image = new Button
            {
                Width = Application.GetRealWidth(10),
                Height = Application.GetRealHeight(10),
                X = Application.GetRealWidth(40),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "Item/Point.png",
                SelectedImagePath = "Item/Point.png",
            };
            frame.AddChidren(image);

            var tempDeviceName = new Button
            {
                Width = Application.GetRealWidth(340),
                X = image.Right + Application.GetRealWidth(20),
                TextAlignment = TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor1,
                Text = doorLock.Name,
                Tag = doorLock,
            };
            frame.AddChidren(tempDeviceName);

            Button editorButton = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
                Gravity = Gravity.Left | Gravity.CenterVertical,
                X = tempDeviceName.Right + Application.GetRealHeight(20),
            };
            frame.AddChidren(editorButton);
            editorButton.MouseUpEventHandler += (Object sender, MouseEventArgs e) =>
            {
                var dialog = new Dialog();
                var dialogContent = new FrameLayout
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(300),
                    BackgroundColor = SkinStyle.Current.DialogColor,
                    Radius = 5,
                    BorderColor = (SkinStyle.Current.Transparent),
                    BorderWidth = (uint)0,
                    Gravity = Gravity.CenterHorizontal,
                };
                dialog.AddChidren(dialogContent);

                Button title = new Button
                {
                    Height = Application.GetRealHeight(80),
                    BackgroundColor = (SkinStyle.Current.DialogTitle),
                    TextAlignment = TextAlignment.Center,
                    TextID = MyInternationalizationString.ChangeInformation,
                };
                dialogContent.AddChidren(title);

                var textButton = new EditText
                {
                    X = Application.GetRealWidth(30),
                    Y = title.Bottom + Application.GetRealHeight(25),
                    Height = Application.GetRealHeight(80),
                    Width = Application.GetRealWidth(340),
                    Text = tempDeviceName.Text,
                    Gravity = Gravity.Left | Gravity.CenterVertical,
                    TextAlignment = TextAlignment.Center,
                    Tag = doorLock,
                    TextColor = SkinStyle.Current.TextColor,
                    BorderWidth = 1,
                    Radius = 5,
                    BorderColor = SkinStyle.Current.BorderColor,
                };
                dialogContent.AddChidren(textButton);

                var ok_cancelLayout = new FrameLayout
                {
                    Y = dialogContent.Height - Application.GetRealHeight(80),
                    Height = Application.GetRealHeight(80),
                    BackgroundColor = (SkinStyle.Current.DialogTitle),
                };
                dialogContent.AddChidren(ok_cancelLayout);


                var cancel = new Button
                {
                    Width = Application.GetRealWidth(119),
                    UnSelectedImagePath = ("Item/PositioningDialogBack.png"),
                    SelectedImagePath = ("Item/PositioningDialogBack.png"),
                };
                ok_cancelLayout.AddChidren(cancel);
                cancel.MouseUpEventHandler += (sender1, e1) =>//取消建立时关闭dialog页面
                {
                    dialog.Close();
                };

                Button line = new Button
                {
                    Width = 1,
                    Height = LayoutParams.MatchParent,
                    BackgroundColor = SkinStyle.Current.White20Transparent,
                    X = cancel.Right,
                };
                ok_cancelLayout.AddChidren(line);

                var ok = new Button
                {
                    Width = Application.GetRealWidth(280),
                    X = line.Right,
                    TextID = MyInternationalizationString.SAVE,
                    TextAlignment = TextAlignment.Center,
                    TextColor = SkinStyle.Current.DialogTextColor,
                };
                ok_cancelLayout.AddChidren(ok);

                // Unlike the other rows, nothing local changes until the device confirms. The
                // loading indicator stays up across both round trips and is hidden on every exit
                // path.
                ok.MouseUpEventHandler += (sender1, e1) =>
                {
                    // The trimmed text is taken once, on the UI thread, and both the encoding and
                    // the later label update use this copy.
                    string nameStr = textButton.Text.Trim();
                    MainPage.Loading.Start();
                    byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(nameStr);
                    Task.Run(() =>
                    {
                        byte[] bytes = null;
                        // First round trip. The request payload is BigClass, MinClass and LoopID,
                        // and the reply becomes the base of the write that follows.
                        bytes = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, doorLock.SubnetID, doorLock.DeviceID, new byte[] { doorLock.BigClass, doorLock.MinClass, doorLock.LoopID });
                        // No reply means the lock is treated as offline. The handler shows the
                        // not-online alert, hides the loading indicator, closes the dialog and
                        // stops before any write.
                        if (bytes == null)
                        {
                            // Work from the worker thread that touches the UI is posted to the
                            // main thread.
                            Application.RunOnMainThread(() =>
                            {
                                new Alert(
                                    Language.StringByID(MyInternationalizationString.Tip) ,
                                    Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline),
                                    Language.StringByID(MyInternationalizationString.Close)).Show();
                                MainPage.Loading.Hide();
                                dialog.Close();
                            });
                            return;
                        }
                        // The name is padded or cut to exactly 20 bytes and then written over
                        // reply bytes 3 to 22. Bytes 0 to 2, and any bytes after 22, stay as the
                        // device returned them, so the reply must be at least 23 bytes long. For
                        // example, a 4-byte name gives 4 name bytes followed by 16 zeros at
                        // offsets 3 to 22.
                        byte[] remakeBytes2 = new byte[20];
                        Array.Copy(remakeBytes,0, remakeBytes2, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                        Array.Copy(remakeBytes2, 0, bytes, 3, 20 < remakeBytes2.Length ? 20 : remakeBytes2.Length);
                        // Second round trip sends the edited loop data back to the same subnet and
                        // device.
                        byte[] returnBytes = Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, doorLock.SubnetID, doorLock.DeviceID, bytes);
                        if (returnBytes != null)  //更新设备信息
                        {
                            // Only on this path do the label, the model and the file take the new
                            // name. The file is keyed with the LoopID text.
                            Application.RunOnMainThread(() =>
                            {
                                tempDeviceName.Text = nameStr;
                                doorLock.Name = nameStr;
                                FileUtils.SaveEquipmentMessage(doorLock, doorLock.LoopID.ToString());
                                MainPage.Loading.Hide();
                                dialog.Close();
                            });
                        }
                        else
                        {
                            // The write got no reply. The handler shows the modify-failed alert
                            // and leaves the label, model and file unchanged.
                            Application.RunOnMainThread(() =>
                            {
                                new Alert(
                                    Language.StringByID(MyInternationalizationString.Tip) ,
                                    Language.StringByID(MyInternationalizationString.FailureToModify),
                                    Language.StringByID(MyInternationalizationString.Close)).Show();
                                MainPage.Loading.Hide();
                                dialog.Close();
                            });
                        }
                    });
                };
                dialog.Show();
            };

            Button rightButton = new Button
            {
                Width = Application.GetRealWidth(28),
                Height = Application.GetRealHeight(40),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "Item/Right.png",
                SelectedImagePath = "Item/RightSelected.png",
                X = Application.GetRealWidth(580),
            };
            frame.AddChidren(rightButton);

            EventHandler<MouseEventArgs> rightMouseUpEventHandler
                = (object button, MouseEventArgs mouseEventArgs) =>
                { //进入到只能显示门锁界面
                    // The lock is passed to DoorLockYalePage's constructor, then the same
                    // push-and-select order as the other rows is used.
                    DoorLockYalePage userDoorLock = new DoorLockYalePage(doorLock);
                    UserMiddle.DevicePageView.AddChidren(userDoorLock);
                    userDoorLock.showDoorLockRoom();
                    UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                };
            frame.MouseUpEventHandler += rightMouseUpEventHandler;
            tempDeviceName.MouseUpEventHandler += rightMouseUpEventHandler;
            rightButton.MouseUpEventHandler += rightMouseUpEventHandler;

            // Row separator, placed and sized as in the other two builders.
            Button line = new Button
            {
                Y = Application.GetRealHeight(1 * 107),
                Height = Application.GetRealHeight(3),
                BackgroundColor = SkinStyle.Current.TitileView
            };
            frame.AddChidren(line);
        }
    }
}
