/*
 * Builds the user-centre screen for universal devices. It shows one summary row per named room
 * that holds any, followed by a collapsible list of every such device with buttons that send
 * switch commands. ShowUniversalDevice builds everything, and the list's expanded state is kept in
 * UserConfig.Instance.ShowRoomLightList and restored on entry by running the same toggle handler.
 * Each list row is tagged with its CommonLoopID under "UpdataKey", and the static UpdateStatus
 * finds rows by that tag through the last constructed instance held in curView. A long press on a
 * device name opens a dialog that changes and saves its custom text size.
 */
using Android.Content;
using Newtonsoft.Json;
using Shared.IO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using static Shared.Common;
namespace Shared.SimpleControl.Phone {
    /// <summary>
    /// 用户中心 通用设备界面
    /// </summary>
    public class UserDeviceToUniversalDevice : FrameLayout {
        /// <summary>
        /// Most recently constructed instance, which lets the static UpdateStatus reach this
        /// screen's list; the back button clears it so later updates return early.
        /// </summary>
        static UserDeviceToUniversalDevice curView;
        /// <summary>
        /// Holds the expanded device rows; its height is 0 while collapsed.
        /// </summary>
        VerticalScrolViewLayout equipmentListScrolView;
        VerticalScrolViewLayout bodyScrolView;
        public UserDeviceToUniversalDevice() {
            // UpdateStatus always targets whichever instance was created last.
            curView = this;
        }

        /// <summary>
        /// Moves onto the main thread through a background task. Unless the screen is gone or the
        /// list is still decelerating from a fling, it walks the list's rows looking for one whose
        /// "UpdataKey" tag, as a string, equals updataFlag, and visits that row's Button children.
        /// </summary>
        public static void UpdateStatus(string updataFlag,byte brightness) {
            Task.Run(() => {
                Application.RunOnMainThread(() => {
                    if(curView == null) {
                        return;
                    }
                    if (curView.equipmentListScrolView.Decelerating) {
                        return ;
                    }
                    for (int i = 0; i < curView.equipmentListScrolView.ChildrenCount; i++) {
                        // This is an exact type check, so only plain FrameLayout rows are
                        // considered, not subclasses.
                        if (curView.equipmentListScrolView.GetChildren(i).GetType() == typeof(FrameLayout)) {
                            FrameLayout lightView = (FrameLayout)curView.equipmentListScrolView.GetChildren(i);
                            object key = lightView.GetTagByKey("UpdataKey");
                            // Rows without the tag are skipped; tags hold CommonLoopID values and
                            // are compared through ToString.
                            if(key != null && key.ToString() == updataFlag ) {
                                for (int j = 0; j < lightView.ChildrenCount; j++) {
                                    if (lightView.GetChildren(j).GetType() == typeof(Button)) {
                                        
                                    }
                                }
                            }
                        }
                    }
                });
            });

        }


        /// <summary>
        /// 显示所有通用设备并且进行管理
        /// </summary>
        public void ShowUniversalDevice() {
            FrameLayout title = new FrameLayout() {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor,
            };

            this.AddChidren(title);
            //添加 标题内容
            Button titleContent = new Button() {
                TextAlignment = TextAlignment.CenterMiddle,
                Text = Language.StringByID(R.MyInternationalizationString.UniversalDevice),
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19
            };
            title.AddChidren(titleContent);
            Button logoButton = new Button() {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString
            };
            title.AddChidren(logoButton);
            Button backButton = new Button() {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            title.AddChidren(backButton);
            backButton.MouseUpEventHandler += (sender, e) => {
                // The cast requires the parent to be a PageLayout; back steps its PageIndex down
                // by one instead of removing this view.
                PageLayout pageLayout = (PageLayout)this.Parent;
                pageLayout.PageIndex -= 1;
                // Clearing curView makes any later UpdateStatus call return at once.
                curView = null;
            };
            // Starts at 126 units, below the 36-unit strip and 90-unit title, and fills the
            // remaining design height.
            bodyScrolView = new VerticalScrolViewLayout() {
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                Y = Application.GetRealHeight(126)
            };
            this.AddChidren(bodyScrolView);
            //创建区域
            foreach (Room room in Room.Lists) {
                // Rooms with empty names are left out here and again in the expanded list.
                if (string.IsNullOrEmpty(room.Name)) {
                    continue;
                }

                // FindAll returns an empty list when nothing matches, so the Count check below is
                // what skips rooms with no universal device.
                List<Common> devices = room.DeviceList.FindAll((obj) => {
                    if(obj.Type == DeviceType.UniversalDevice) {
                        return true;
                    }
                    return false;
                });
                if(devices == null || devices.Count == 0) {
                    continue;
                }
                // Summary row holding a dot, the room name, a read-only count badge and an icon;
                // both the row and the badge are tagged with the room name.
                FrameLayout bg = new FrameLayout() {
                    Height = Application.GetRealHeight(110),
                    BackgroundColor = SkinStyle.Current.ViewColor,
                };
                bg.Tag = room.Name;
                bodyScrolView.AddChidren(bg);
                // This separator is added to the scroll view itself, after the row, not inside it.
                Button bottomLine = new Button() {
                    Height = 1,
                    SelectedBackgroundColor = SkinStyle.Current.MainColor,
                    BackgroundColor = SkinStyle.Current.MainColor,
                };
                bodyScrolView.AddChidren(bottomLine);
                Button roomDot = new Button() {
                    Width = Application.GetRealWidth(10),
                    Height = Application.GetRealHeight(10),
                    X = Application.GetRealWidth(30),

                    Gravity = Gravity.Left,
                    UnSelectedImagePath = "Item/Point.png",
                    SelectedImagePath = "Item/Point.png"
                };
                bg.AddChidren(roomDot);
                Button roomName = new Button() {
                    Text = room.Name,
                    X = roomDot.Right + Application.GetRealWidth(20),
                    TextAlignment = TextAlignment.LeftMiddle,
                    TextColor = SkinStyle.Current.TextColor1,
                    SelectedTextColor = SkinStyle.Current.TextColor1
                };
                bg.AddChidren(roomName);
                // Disabled EditText used as a badge that shows how many universal devices the room
                // has, for example "3".
                EditText eqDetail = new EditText() {
                    Width = Application.GetMinRealAverage(50),
                    Height = Application.GetMinRealAverage(35),
                    X = Application.GetRealWidth(470),
                    Gravity = Gravity.Left,
                    UnSelectedImagePath = "Item/LightingCount.png",
                    SelectedImagePath = "Item/LightingCount.png",
                    Enable = false,
                    Text = devices.Count.ToString(),
                    TextColor = SkinStyle.Current.TextColor1,
                    TextAlignment = TextAlignment.CenterMiddle
                };
                eqDetail.Tag = room.Name;
                bg.AddChidren(eqDetail);
                Button shebeiImage = new Button() {
                    Width = Application.GetRealWidth(50),
                    Height = Application.GetRealHeight(50),
                    Gravity = Gravity.Left,
                    UnSelectedImagePath = "UniversalDevice/UniversalDevice.png",
                    SelectedImagePath = "UniversalDevice/UniversalDeviceOn.png",
                    X = eqDetail.Right + Application.GetRealWidth(30)
                };
                bg.AddChidren(shebeiImage);
                // Only the room name responds to taps. It pushes a UserUniversalPage for this room
                // and jumps DevicePageView straight to page index 2, not to its last child.
                roomName.MouseUpEventHandler += (sender, e) => {
                    //展示设备
                    UserUniversalPage userLightListPageView = new UserUniversalPage(room);
                    UserMiddle.DevicePageView.AddChidren(userLightListPageView);
                    userLightListPageView.ShowUniversalRoom();
                    UserMiddle.DevicePageView.PageIndex = 2;
                };
            }

            // Header of the collapsible list; tapping its text or the arrow toggles the list.
            FrameLayout layoutOne = new FrameLayout() {
                Height = Application.GetRealHeight(85),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            bodyScrolView.AddChidren(layoutOne);
            Button btnShowAll = new Button() {
                X = Application.GetRealWidth(20),
                TextAlignment = TextAlignment.LeftMiddle,
                Text = Language.StringByID(R.MyInternationalizationString.Device),
                TextColor = SkinStyle.Current.TextColor1,
                SelectedTextColor = SkinStyle.Current.TextColor1
            };
            layoutOne.AddChidren(btnShowAll);
            Button downSelectedButton = new Button() {
                X = Application.GetRealWidth(550),
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(55),
                UnSelectedImagePath = "Item/Down.png",
                SelectedImagePath = "Item/DownSelected.png",
                Gravity = Gravity.Left,
                IsSelected = true
            };
            layoutOne.AddChidren(downSelectedButton);
            // Sized to fill what is left of the body under the 85-unit header.
            equipmentListScrolView = new VerticalScrolViewLayout() {
                Height = bodyScrolView.Height - layoutOne.Height
            };
            bodyScrolView.AddChidren(equipmentListScrolView);
            // Counts devices added while expanding and is reset to 0 on collapse.
            int LightCount = 0;
            //创建事件
            EventHandler<MouseEventArgs> MouseEvent = (sender, e) => {
                // Each tap flips the text button's selection, copies it onto the arrow, and saves
                // it as ShowRoomLightList before rebuilding or collapsing the list.
                btnShowAll.IsSelected = !btnShowAll.IsSelected;
                downSelectedButton.IsSelected = btnShowAll.IsSelected;
                UserConfig.Instance.ShowRoomLightList = btnShowAll.IsSelected;
                UserConfig.Instance.SaveUserConfig();
                if (btnShowAll.IsSelected) {
                    // The list is cleared first so that repeated expansions do not duplicate rows.
                    equipmentListScrolView.RemoveAll();

                    foreach (Room room in Room.Lists) {
                        if (string.IsNullOrEmpty(room.Name)) {
                            continue;
                        }
                        foreach (Common device in room.DeviceList) {
                            // Uses the same room filter as the summary rows; each matching device
                            // becomes a 130-unit row labelled "room-device".
                            if (device.Type == DeviceType.UniversalDevice) {
                                LightCount++;
                                UniversalDevice udDevice = (UniversalDevice)device;
                                FrameLayout universalView = new FrameLayout() {
                                    Height = Application.GetRealHeight(130),
                                    Radius = 1,
                                    BorderColor = SkinStyle.Current.Transparent,
                                    BorderWidth = (uint)Application.GetMinRealAverage(5),
                                };
                                // UpdateStatus reads this tag to find the row.
                                universalView.AddTag("UpdataKey", udDevice.CommonLoopID);

                                equipmentListScrolView.AddChidren(universalView);

                                // A 3-unit line at Y 127 closes the bottom of the 130-unit row.
                                Button bottomLine = new Button() {
                                    Y = Application.GetRealHeight(127),
                                    Height = Application.GetRealHeight(3),
                                    BackgroundColor = SkinStyle.Current.MainColor,
                                    SelectedBackgroundColor = SkinStyle.Current.MainColor
                                };
                                universalView.AddChidren(bottomLine);

                                Button tempDeviceName = new Button() {
                                    X = Application.GetRealWidth(20),
                                    TextAlignment = TextAlignment.LeftMiddle,
                                    Text = room.Name + "-" + udDevice.Name,
                                    TextColor = SkinStyle.Current.TextColor1,
                                    SelectedTextColor = SkinStyle.Current.TextColor1,
                                    Width = Application.GetRealWidth(400),
                                };

                                universalView.AddChidren(tempDeviceName);
                                // A CustomTextSize of 0 means no size is set, so the label keeps
                                // its default text size.
                                if ((int)udDevice.CustomTextSize != 0) {
                                    tempDeviceName.TextSize = (int)udDevice.CustomTextSize;
                                }

                                // A long press opens a dialog that previews the name at its
                                // current size and lets Smaller and Bigger step it by one.
                                tempDeviceName.MouseLongEventHandler += (sender1, e1) => {
                                    Dialog changeSizeDialog = new Dialog();
                                    FrameLayout bg = new FrameLayout() {
                                        Gravity = Gravity.Center,
                                        Width = Application.GetRealWidth(500),
                                        Height = Application.GetRealHeight(400),
                                        BackgroundColor = SkinStyle.Current.ViewColor,
                                        BorderColor = SkinStyle.Current.Transparent,
                                        BorderWidth = 1,
                                        Radius = 5,
                                    };
                                    changeSizeDialog.AddChidren(bg);


                                    // Seeds CustomTextSize from the label's current size, so the
                                    // steps start from what is shown.
                                    udDevice.CustomTextSize = tempDeviceName.TextSize;
                                    Button btnChangeName = new Button() {
                                        Y = Application.GetRealHeight(40),
                                        X = Application.GetRealWidth(50),
                                        Width = Application.GetRealWidth(400),
                                        Height = Application.GetRealHeight(130),
                                        TextAlignment = TextAlignment.LeftMiddle,
                                        TextSize = tempDeviceName.TextSize,
                                        Text = udDevice.Name,
                                        TextColor = SkinStyle.Current.TextColor1,
                                        BorderColor = SkinStyle.Current.BorderColor,
                                        BorderWidth = 1,
                                        BackgroundColor = SkinStyle.Current.ButtonColor,
                                        Radius = 1,
                                    };
                                    bg.AddChidren(btnChangeName);

                                    Button btnSmaller = new Button() {
                                        X = Application.GetRealWidth(50),
                                        Y = btnChangeName.Bottom + Application.GetRealHeight(40),
                                        Width = Application.GetRealHeight(150),
                                        Height = Application.GetRealHeight(80),
                                        TextColor = SkinStyle.Current.TextColor1,
                                        TextID = R.MyInternationalizationString.Smaller,
                                        TextAlignment = TextAlignment.CenterMiddle,
                                        BorderWidth = 2,
                                        BorderColor = SkinStyle.Current.BorderColor,
                                        BackgroundColor = SkinStyle.Current.ButtonColor,
                                        Radius = 5
                                    };
                                    bg.AddChidren(btnSmaller);
                                    btnSmaller.MouseUpEventHandler += (sender2, e2) => {
                                        // The lower limit is 6: at 7 the check passes and the size
                                        // becomes 6, and at 6 it returns.
                                        if (udDevice.CustomTextSize < 7) {
                                            return;
                                        }
                                        // The decrement changes the device's stored size first,
                                        // then both the live label and the preview take that
                                        // value.
                                        tempDeviceName.TextSize = btnChangeName.TextSize = --udDevice.CustomTextSize;
                                        Utlis.WriteLine("btnChangeName.TextSize : " + btnChangeName.TextSize.ToString());
                                        btnChangeName.Text = udDevice.Name;
                                    };
                                    Button btnBigger = new Button() {
                                        X = btnSmaller.Right + Application.GetRealWidth(100),
                                        Y = btnChangeName.Bottom + Application.GetRealHeight(40),
                                        Width = Application.GetRealHeight(150),
                                        Height = Application.GetRealHeight(80),
                                        TextColor = SkinStyle.Current.TextColor1,
                                        TextID = R.MyInternationalizationString.Bigger,
                                        TextAlignment = TextAlignment.CenterMiddle,
                                        BorderWidth = 2,
                                        BorderColor = SkinStyle.Current.BorderColor,
                                        BackgroundColor = SkinStyle.Current.ButtonColor,
                                        Radius = 5
                                    };
                                    bg.AddChidren(btnBigger);
                                    btnBigger.MouseUpEventHandler += (sender2, e2) => {

                                        // The upper limit is 50: at 49 the size becomes 50, and at
                                        // 50 nothing happens.
                                        if (udDevice.CustomTextSize >= 50) {
                                            return;
                                        }
                                        tempDeviceName.TextSize = btnChangeName.TextSize = ++udDevice.CustomTextSize;
                                        Utlis.WriteLine("btnChangeName.TextSize : " + btnChangeName.TextSize.ToString());
                                        btnChangeName.Text = udDevice.Name;
                                    };
                                    Button btnSave = new Button() {
                                        Y = Application.GetRealHeight(309),
                                        Height = Application.GetRealHeight(90),
                                        BackgroundColor = SkinStyle.Current.ButtonColor,
                                        TextColor = SkinStyle.Current.TextColor1,
                                        TextID = R.MyInternationalizationString.SAVE,
                                        TextAlignment = TextAlignment.CenterMiddle
                                    };
                                    bg.AddChidren(btnSave);
                                    // Size changes already show on the label; Save writes the
                                    // device through FileUtils.SaveEquipmentMessage under its
                                    // LoopID string and closes the dialog.
                                    btnSave.MouseUpEventHandler += (sender2, e2) => {

                                        //保存信息
                                        FileUtils.SaveEquipmentMessage(udDevice, udDevice.LoopID.ToString());

                                        changeSizeDialog.Close();
                                    };

                                    changeSizeDialog.Show();


                                };

                                // Main action button. ActionType 0 shows ON_Text, 1 shows
                                // OFF_Text, and 2 shows OFF_Text here plus a separate ON button at
                                // x 370.
                                Button tempSwitch = new Button() {
                                    Width = Application.GetRealWidth(110),
                                    Height = Application.GetRealHeight(70),
                                    X = Application.GetRealWidth(510),
                                    Gravity = Gravity.Left,
                                    Radius = 2,
                                    BorderColor = SkinStyle.Current.BorderColor,
                                    TextColor = SkinStyle.Current.TextColor1,
                                    BorderWidth = 2,
                                };
                                universalView.AddChidren(tempSwitch);
                                if (udDevice.ActionType == 0) {
                                    tempSwitch.Text = udDevice.ON_Text;
                                } else if (udDevice.ActionType == 1) {
                                    tempSwitch.Text = udDevice.OFF_Text;
                                } else if (udDevice.ActionType == 2) {

                                    tempSwitch.Text = udDevice.OFF_Text;
                                    //添加ON按钮
                                    Button tempON = new Button() {
                                        Width = Application.GetRealWidth(110),
                                        Height = Application.GetRealHeight(70),
                                        X = Application.GetRealWidth(370),
                                        Gravity = Gravity.Left,
                                        Radius = 2,
                                        BorderColor = SkinStyle.Current.BorderColor,
                                        BorderWidth = 2,
                                        Text = udDevice.ON_Text,
                                        TextColor = SkinStyle.Current.TextColor1,
                                        SelectedTextColor = SkinStyle.Current.TextColor1,
                                    };
                                    universalView.AddChidren(tempON);

                                    tempON.MouseUpEventHandler += (sender3, e3) => {
                                        // Sends SetCommonSwitch with SendBytes[0] and 0xFF, the
                                        // same payload as the ActionType 0 switch, and only for
                                        // UniversalType 57372.
                                        if (udDevice.UniversalType == 57372) {
                                            Control.ControlBytesSend(Command.SetCommonSwitch, udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], 0xFF }, SendCount.Zero, null);
                                        }

                                        universalView.BorderColor = SkinStyle.Current.Transparent;
                                        tempON.BorderColor = SkinStyle.Current.BorderColor;
                                    };
                                    // Pressing highlights the row and button in SelectedColor;
                                    // releasing puts back the transparent row border and the
                                    // normal button border.
                                    tempON.MouseDownEventHandler += (sender3, e3) => {
                                        universalView.BorderColor = SkinStyle.Current.SelectedColor;
                                        tempON.BorderColor = SkinStyle.Current.SelectedColor;
                                    };

                                }
                                tempSwitch.MouseUpEventHandler += (sender3, e3) => {
                                    // Commands are only sent for UniversalType 57372. The second
                                    // payload byte follows the action: 0xFF for ActionType 0, and
                                    // 0x00 for 1 and for 2, whose ON half is the separate button;
                                    // any other ActionType sends nothing.
                                    if (udDevice.UniversalType == 57372) {
                                        if (udDevice.ActionType == 0) {
                                            Control.ControlBytesSend(Command.SetCommonSwitch, udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], 0xFF }, SendCount.Zero, null);

                                        } else if (udDevice.ActionType == 1) {
                                            Control.ControlBytesSend(Command.SetCommonSwitch, udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], 0x00 }, SendCount.Zero, null);
                                        } else if (udDevice.ActionType == 2) {
                                            Control.ControlBytesSend(Command.SetCommonSwitch, udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], 0x00 }, SendCount.Zero, null);
                                        }
                                    }

                                    // The highlight is reset on release whether or not a command
                                    // was sent.
                                    universalView.BorderColor = SkinStyle.Current.Transparent;
                                    tempSwitch.BorderColor = SkinStyle.Current.BorderColor;
                                };

                                tempSwitch.MouseDownEventHandler += (sender3, e3) => {
                                    universalView.BorderColor = SkinStyle.Current.SelectedColor;
                                    tempSwitch.BorderColor = SkinStyle.Current.SelectedColor;
                                };


                            }
                        }
                        // Gives the list the body's full height; this runs once for each named
                        // room processed.
                        equipmentListScrolView.Height = bodyScrolView.Height;
                    }

                } else {
                    // Collapsing hides the list by giving it zero height; its rows stay until the
                    // next expansion clears them.
                    equipmentListScrolView.Height = 0;
                    LightCount = 0;
                }

            };
            btnShowAll.MouseUpEventHandler += MouseEvent;
            downSelectedButton.MouseUpEventHandler += MouseEvent;
            // The handler inverts btnShowAll.IsSelected, so this call re-expands the list when
            // btnShowAll starts unselected, and saves the same flag again.
            if (UserConfig.Instance.ShowRoomLightList) {
                MouseEvent(btnShowAll, new MouseEventArgs());
            }
        }

    }
}
