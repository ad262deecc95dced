using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Shared.IO;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone {
    /// <summary>
    ///     系统红外（就是控制红外的模块）
    /// </summary>
    public class SystemInfrared : FrameLayout {
        /// <summary>
        /// Held statically because the static UpdataInfrared reads the subnet and device IDs from
        /// it; ShowSystemInfrared sets it before any upload can run.
        /// </summary>
        private static InfraredMode infraredBase;
        /// <summary>
        /// Slot number that candidate codes are uploaded to while testing. Test key presses address
        /// this slot, and only Save swaps in the channel's LoopID (see sure's handler).
        /// </summary>
        private static byte TestByteIndex = 12;
        private int nameNum;
        private object btnBrandData_Tag;
        List<string> modulTypeList;
        string modulTypeNumber;
        private Button btnTypeName;
        private Button btnEquipmentIcon;
        private VerticalScrolViewLayout brandView;
        private FrameLayout brandFlipView;
        private Button btnTextButton;
        private Button btnBrandName; //设备名称
        List<string> brandDataList = new List<string>();
        int pageIndex = 1;
        int pageCount = 1;
        bool isFindBrand = true;
        /// <summary>
        /// One slot per code number listed in the chosen brand record, in that record's order. A
        /// slot stays null when no matching line is found in the code file.
        /// </summary>
        string[] infraredDataList;
        /// <summary>
        /// Index into infraredDataList of the code currently on the controller. The manual and
        /// automatic stepping in the test dialog move it.
        /// </summary>
        int infraredDataIndex;
        /// <summary>
        /// Upload header. Bytes 0-5 are set per candidate (slot, 0, type-1, code number high/low,
        /// code length) and byte 26 is the AC flag set in ShowSystemInfrared; the remaining bytes
        /// stay zero.
        /// </summary>
        byte[] updateInfraredBytes = new byte[27];

        /// <summary>
        /// Key code of the last remote button pressed in the test dialog. Auto-test and manual
        /// stepping resend this key after each new code is uploaded.
        /// </summary>
        byte textByte = 6;
        /// <summary>
        /// Auto-test interval in seconds, kept between 1 and 10 by the time buttons.
        /// </summary>
        int textTime = 5;
        public SystemInfrared() {

        }



        /// <summary>
        /// 打开系统红外学习和测试界面
        /// </summary>
        /// <param name="infrared">红外测试实体</param>
        public void ShowSystemInfrared(InfraredMode infrared, Common common, bool isACInfrared = false) {
            // Must be assigned before any upload or key send, since those read only this static.
            infraredBase = infrared;
            RemoveAll();
            RowLayout dialogTitle = new RowLayout() {
                Height = Application.GetRealHeight(98),
                Width = LayoutParams.MatchParent,
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            AddChidren(dialogTitle);

            Button back = new Button {
                X = Application.GetRealWidth(0),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.CenterLeft,
            };
            // The screen sits in a PageLayout, so going back means stepping that layout's page
            // index down by one.
            back.MouseUpEventHandler += (sender, e) => {
                PageLayout pageLayout = this.Parent as PageLayout;
                pageLayout.PageIndex--;
            };
            dialogTitle.AddChidren(back);

            EditText textButton = new EditText() {
                X = Application.GetRealWidth(30) + back.Right,
                Height = Application.GetRealHeight(41),
                Width = Application.GetRealWidth(400),
                Text = infrared.Name,
                Gravity = Gravity.CenterLeft,
                TextAlignment = TextAlignment.CenterLeft,
                BackgroundColor = SkinStyle.Current.Transparent,
                SelectedBackgroundColor = 0xFF000000,
                Enable = false,
                TextSize = 15,
                TextColor = SkinStyle.Current.TextColor1,
            };
            dialogTitle.AddChidren(textButton);

            Button editor = new Button() {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
                Gravity = Gravity.CenterLeft,
            };
            editor.X = dialogTitle.Width - editor.Width - Application.GetRealWidth(30);
            dialogTitle.AddChidren(editor);
            editor.MouseUpEventHandler += (sender, e) => {
                // The edit button toggles. The first tap unlocks the name field, and the second
                // tap (while selected) writes the name to the device and locks the field again.
                if (editor.IsSelected) {
                    textButton.IsSelected = false;
                    MainPage.Loading.Start();
                    // The name goes to the device as GB2312 bytes, so its byte length, not its
                    // character count, is limited to 20 below.
                    byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(textButton.Text.Trim());
                    textButton.IsSelected = textButton.IsSelected = editor.IsSelected = textButton.Enable = false;
                    Task.Run(() => {
                        // The existing loop info is read first so that only the name bytes change
                        // when it is written back.
                        byte[] readLoopsBytes = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, infrared.SubnetID, infrared.DeviceID, new byte[] { infrared.BigClass, infrared.MinClass, infrared.LoopID });
                        if (readLoopsBytes != null) {
                            // A zeroed 20-byte buffer clears the tail of a longer old name. For
                            // example, a 6-byte name is followed by 14 zero bytes.
                            byte[] remakeNameBytes = new byte[(20)];
                            Array.Copy(remakeBytes, 0, remakeNameBytes, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                            // The name field starts at offset 3 of the loop info reply, after the
                            // three class/loop bytes.
                            Array.Copy(remakeNameBytes, 0, readLoopsBytes, 3, (20 < remakeNameBytes.Length) ? 20 : remakeNameBytes.Length);
                            if (Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, infrared.SubnetID, infrared.DeviceID, readLoopsBytes) != null) {
                                Application.RunOnMainThread(() => {
                                    // The local name and file are updated only after the device
                                    // acknowledges the write.
                                    infrared.Name = textButton.Text.Trim();
                                    FileUtils.SaveEquipmentMessage(infrared, infrared.LoopID.ToString());
                                    MainPage.Loading.Hide();
                                });
                            } else {
                                Application.RunOnMainThread(() => {
                                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                                    MainPage.Loading.Hide();
                                });
                            }
                        } else {
                            Application.RunOnMainThread(() => {
                                MainPage.Loading.Hide();
                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                            });
                        }
                    });
                } else {
                    textButton.IsSelected = textButton.IsSelected = editor.IsSelected = textButton.Enable = true;
                }
            };


            // Entries use the form "type_name__0_0_0_0_0". Field 0 is the numeric type that
            // selects the InfraredType file and icon, and field 1 is the label shown in the type
            // dialog.
            modulTypeList = new List<string>();
            if (isACInfrared) {
                if (Language.CurrentLanguage == "English") {
                    modulTypeList.Add("6_AC__0_0_0_0_0");
                } else {
                    modulTypeList.Add("6_空调__0_0_0_0_0");

                }
                // Byte 26 of the upload header marks an AC code set (1) versus STB/TV (0).
                updateInfraredBytes[26] = 1;

            } else {
                if (Language.CurrentLanguage == "English") {
                    modulTypeList.Add("3_STB__0_0_0_0_0");
                    modulTypeList.Add("5_TV__0_0_0_0_0");
                } else {
                    modulTypeList.Add("3_机顶盒__0_0_0_0_0");
                    modulTypeList.Add("5_电视机__0_0_0_0_0");

                }
                updateInfraredBytes[26] = 0;

            }

            RowLayout equipmentTypeIcon = new RowLayout {
                Y = Application.GetRealHeight(98),
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(93),
            };
            AddChidren(equipmentTypeIcon);
            btnEquipmentIcon = new Button() {
                Width = Application.GetRealHeight(63),
                Height = Application.GetRealHeight(63),
                X = Application.GetRealWidth(60),
                Gravity = Gravity.CenterLeft,
            };
            equipmentTypeIcon.AddChidren(btnEquipmentIcon);
            btnTypeName = new Button() {
                Width = Application.GetRealHeight(343),
                Height = Application.GetRealHeight(83),
                X = btnEquipmentIcon.Right + Application.GetRealWidth(5),
                TextAlignment = TextAlignment.CenterLeft,
                Text = Language.StringByID(MyInternationalizationString.ChooseType),
                TextColor = SkinStyle.Current.TextColor1,
            };
            equipmentTypeIcon.AddChidren(btnTypeName);
            Button btnRightDown = new Button {
                X = equipmentTypeIcon.Width - Application.GetRealWidth(100),
                Height = Application.GetRealHeight(46),
                Width = Application.GetRealWidth(47),
                UnSelectedImagePath = "Item/Down.png",
                SelectedImagePath = "Item/DownSelected.png",
                Gravity = Gravity.CenterLeft,
            };
            equipmentTypeIcon.AddChidren(btnRightDown);

            RowLayout equipmentBrandIcon = new RowLayout {
                Y = equipmentTypeIcon.Bottom,
                Height = Application.GetRealHeight(93),
            };
            AddChidren(equipmentBrandIcon);
            btnBrandName = new Button {
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.ChooseType,
                TextColor = SkinStyle.Current.TextColor1,
            };
            equipmentBrandIcon.AddChidren(btnBrandName);

            brandView = new VerticalScrolViewLayout() {
                Gravity = Gravity.Top,
                Y = equipmentBrandIcon.Bottom,
                Height = Application.GetRealHeight(560),
            };
            AddChidren(brandView);

            //翻页
            brandFlipView = new FrameLayout() {
                X = brandView.X,
                Y = brandView.Bottom,
                Width = brandView.Width,
                Height = Application.GetRealHeight(90),
                BackgroundColor = 0xFF2F2F2F,
                Visible = false,
            };
            AddChidren(brandFlipView);
            //翻页
            Button btnAutoTestLeft = new Button {
                Width = Application.GetRealWidth(158),
                UnSelectedImagePath = "AC/ACDialogRegresses.png",
                SelectedImagePath = "AC/ACDialogRegressesOn.png",
            };
            brandFlipView.AddChidren(btnAutoTestLeft);
            btnAutoTestLeft.MouseDownEventHandler += (sender, e) => {
                btnAutoTestLeft.IsSelected = true;
            };
            Button btnAutoTest = new Button {
                X = btnAutoTestLeft.Right,
                Width = Application.GetRealWidth(324),
                Text = pageIndex.ToString(),
            };
            brandFlipView.AddChidren(btnAutoTest);
            Button btnAutoTestRight = new Button {
                Width = Application.GetRealWidth(158),
                X = btnAutoTest.Right,
                UnSelectedImagePath = "AC/ACDialogForward.png",
                SelectedImagePath = "AC/ACDialogForwardOn.png",
            };
            brandFlipView.AddChidren(btnAutoTestRight);
            btnAutoTestRight.MouseDownEventHandler += (sender, e) => {
                btnAutoTestRight.IsSelected = true;
            };

            btnAutoTestLeft.MouseUpEventHandler += (sender, e) => {
                btnAutoTestLeft.IsSelected = false;
                // Stepping is clamped to pages 1..pageCount, so taps past either end do nothing.
                if (pageIndex > 1) {
                    MainPage.Loading.Start();
                    Task.Run(() => {
                        Application.RunOnMainThread(() => {
                            try {
                                pageIndex--;
                                btnAutoTest.Text = pageIndex.ToString();
                                InitInfraredView();
                            } catch {
                            } finally {
                                MainPage.Loading.Hide();
                            }
                        });
                    });
                }
            };
            btnAutoTestRight.MouseUpEventHandler += (sender, e) => {
                btnAutoTestRight.IsSelected = false;
                if (pageIndex < pageCount) {
                    MainPage.Loading.Start();
                    Task.Run(() => {
                        Application.RunOnMainThread(() => {
                            try {
                                pageIndex++;
                                btnAutoTest.Text = pageIndex.ToString();
                                InitInfraredView();
                            } catch {
                            } finally {
                                MainPage.Loading.Hide();
                            }
                        });
                    });
                }
            };

            Button btnTemp = new Button {
                Width = LayoutParams.MatchParent,
                Height = 1,
                BackgroundColor = 0xFFDBDDDF,
            };
            brandFlipView.AddChidren(btnTemp);

            EventHandler<MouseEventArgs> openModulType = (sender, e) => {
                Dialog dialog = new Dialog() {
                    BackgroundColor = SkinStyle.Current.DialogColor,
                    Width = Application.GetRealWidth(480),
                    Height = Application.GetRealHeight(600),
                };

                Button btnDialogTitle = new Button {
                    Width = dialog.Width,
                    Height = Application.GetRealHeight(105),
                    UnSelectedImagePath = "Item/Menu.png",
                    TextAlignment = TextAlignment.Center,
                    TextID = MyInternationalizationString.ChooseType,
                    TextColor = SkinStyle.Current.TextColor1,
                    Enable = false,
                };
                dialog.AddChidren(btnDialogTitle);
                VerticalScrolViewLayout verticalScrolView = new VerticalScrolViewLayout {
                    Width = Application.GetRealWidth(440),
                    Height = Application.GetRealHeight(350),
                    Gravity = Gravity.Top,
                    Y = btnDialogTitle.Height + Application.GetRealHeight(20),
                    BackgroundColor = SkinStyle.Current.ViewColor,
                };
                dialog.AddChidren(verticalScrolView);

                FrameLayout btnClose = new FrameLayout {
                    Width = LayoutParams.MatchParent,
                    Height = Application.GetRealHeight(90),
                    BackgroundColor = SkinStyle.Current.ViewColor,
                    Y = dialog.Height - Application.GetRealHeight(90),
                };
                dialog.AddChidren(btnClose);

                Button cancel = new Button {
                    Height = LayoutParams.MatchParent,
                    TextID = MyInternationalizationString.cancel,
                    TextAlignment = TextAlignment.Center,
                    TextColor = uint.MaxValue,
                };
                btnClose.AddChidren(cancel);
                cancel.MouseUpEventHandler += (sender1, e1) => {
                    dialog.Close();
                };

                // Tag keeps the index into modulTypeList; FindBrand and InitBrandView read the
                // type back through it.
                for (int i = 0; i < modulTypeList.Count; i++) {
                    string modulType = modulTypeList[i].Split('_')[1];
                    Button btnModulName = new Button {
                        Width = LayoutParams.MatchParent,
                        Height = Application.GetRealHeight(78),
                        Text = modulType,
                        TextAlignment = TextAlignment.Center,
                        TextColor = SkinStyle.Current.TextColor1,
                        Tag = i,
                    };
                    verticalScrolView.AddChidren(btnModulName);

                    Button btn1 = new Button {
                        Width = LayoutParams.MatchParent,
                        Height = 1,
                        BackgroundColor = 0xFFDBDDDF,
                    };
                    verticalScrolView.AddChidren(btn1);

                    btnModulName.MouseUpEventHandler += (sender1, e1) => {
                        dialog.Close();
                        FindBrand(brandView, btnModulName);
                    };
                }

                dialog.Show();
            };

            btnRightDown.MouseUpEventHandler += openModulType;
            equipmentTypeIcon.MouseUpEventHandler += openModulType;
            btnEquipmentIcon.MouseUpEventHandler += openModulType;
            Task.Run(() => {
                // Asks the controller which code is loaded on this loop, to prefill the brand
                // label and type icon.
                byte[] infraredType = Control.ControlBytesSendHasReturn(Command.DownloadInfrared, infrared.SubnetID, infrared.DeviceID, new byte[] { infrared.LoopID, 0x00, infrared.LoopID });
                if (infraredType != null) {
                    // Bytes 7..26 of the reply hold a GB2312 "brand-type" text padded with NULs,
                    // which are trimmed before splitting on '-'.
                    string infraredData = CommonPage.MyEncodingGB2312.GetString(infraredType, 7, 20).Trim('\0');
                    string[] infraredDataList = infraredData.Split('-');
                    Application.RunOnMainThread(() => {
                        btnBrandName.Text = infraredDataList[0];
                        // A reply without a '-' makes index 1 throw; the empty catch leaves the
                        // icon unset.
                        try {
                            foreach (string item in modulTypeList) {
                                // Substring match against the whole entry, so the type text in the
                                // reply only has to appear somewhere in it.
                                if (item.Contains(infraredDataList[1])) {
                                    switch (Convert.ToInt32(item.Split('_')[0])) {
                                        case 1:
                                            btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredProjector.png";
                                            break;
                                        case 2:
                                            btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredFan.png";
                                            break;
                                        case 3:
                                            btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredSTB.png";
                                            break;
                                        case 4:
                                            btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredDVD.png";
                                            break;
                                        case 5:
                                            btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredTV.png";
                                            break;
                                        case 6:
                                            btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredAC.png";
                                            break;
                                        case 7:
                                            btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredIPTV.png";
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        } catch {
                        }
                    });
                }
            });
        }

        /// <summary>
        /// 查找品牌
        /// </summary>
        /// <param name="brandView">滚动控件</param>
        private void FindBrand(VerticalScrolViewLayout brandView, Button btnModulName) {
            MainPage.Loading.Start();
            // Lets the forward page button in the brand dialog rebuild the brand list.
            isFindBrand = true;
            Task.Run(() => {
                Application.RunOnMainThread(() => {
                    Dialog dialog = new Dialog() {
                        BackgroundColor = SkinStyle.Current.DialogColor,
                        Width = Application.GetRealWidth(540),
                        Height = Application.GetRealHeight(824),
                    };
                    Button title = new Button {
                        Width = dialog.Width,
                        Height = Application.GetRealHeight(90),
                        BackgroundColor = SkinStyle.Current.ViewColor,
                        TextAlignment = TextAlignment.Center,
                        TextID = MyInternationalizationString.ChooseType,
                        TextColor = SkinStyle.Current.TextColor1,
                        Enable = false,
                    };
                    dialog.AddChidren(title);
                    VerticalScrolViewLayout verticalScrolView = new VerticalScrolViewLayout() {
                        Height = Application.GetRealHeight(520),
                        Width = Application.GetRealWidth(480),
                        Gravity = Gravity.Top,
                        Y = title.Height + Application.GetRealHeight(20),
                        BackgroundColor = SkinStyle.Current.ViewColor,
                    };
                    dialog.AddChidren(verticalScrolView);


                    FrameLayout brandViewFlipView = new FrameLayout() {
                        X = verticalScrolView.X,
                        Y = verticalScrolView.Bottom,
                        Width = verticalScrolView.Width,
                        Height = Application.GetRealHeight(80),
                        BackgroundColor = SkinStyle.Current.ViewColor,
                    };
                    dialog.AddChidren(brandViewFlipView);
                    Button btnAutoTestLeft = new Button {
                        Width = Application.GetRealWidth(158),
                        UnSelectedImagePath = "AC/ACDialogRegresses.png",
                        SelectedImagePath = "AC/ACDialogRegressesOn.png",
                    };
                    brandViewFlipView.AddChidren(btnAutoTestLeft);
                    btnAutoTestLeft.MouseDownEventHandler += (sender, e) => {
                        btnAutoTestLeft.IsSelected = true;
                    };
                    Button btnPageText = new Button {
                        X = btnAutoTestLeft.Right,
                        Width = Application.GetRealWidth(164),
                        Text = pageIndex.ToString(),
                        TextColor = SkinStyle.Current.TextColor1,
                    };
                    brandViewFlipView.AddChidren(btnPageText);
                    Button btnAutoTestRight = new Button {
                        Width = Application.GetRealWidth(158),
                        X = btnPageText.Right,
                        UnSelectedImagePath = "AC/ACDialogForward.png",
                        SelectedImagePath = "AC/ACDialogForwardOn.png",
                    };
                    brandViewFlipView.AddChidren(btnAutoTestRight);
                    btnAutoTestRight.MouseDownEventHandler += (sender, e) => {
                        btnAutoTestRight.IsSelected = true;
                    };

                    btnAutoTestLeft.MouseUpEventHandler += (sender, e) => {
                        btnAutoTestLeft.IsSelected = false;
                        if (pageIndex > 1) {
                            MainPage.Loading.Start();
                            Task.Run(() => {
                                Application.RunOnMainThread(() => {
                                    try {
                                        pageIndex--;
                                        btnPageText.Text = pageIndex.ToString();
                                        InitBrandView(verticalScrolView, btnModulName, dialog);
                                    } catch {
                                    } finally {
                                        MainPage.Loading.Hide();
                                    }
                                });
                            });
                        }
                    };
                    btnAutoTestRight.MouseUpEventHandler += (sender, e) => {
                        btnAutoTestRight.IsSelected = false;
                        if (pageIndex < pageCount) {
                            MainPage.Loading.Start();
                            Task.Run(() => {
                                Application.RunOnMainThread(() => {
                                    try {
                                        pageIndex++;
                                        btnPageText.Text = pageIndex.ToString();
                                        if (isFindBrand) {
                                            InitBrandView(verticalScrolView, btnModulName, dialog);
                                        }
                                    } catch {
                                    } finally {
                                        MainPage.Loading.Hide();
                                    }
                                });
                            });
                        }
                    };
                    Button btnTemp = new Button {
                        Width = LayoutParams.MatchParent,
                        Height = 1,
                        BackgroundColor = 0xFFDBDDDF,
                    };
                    brandViewFlipView.AddChidren(btnTemp);

                    FrameLayout btnClose = new FrameLayout {
                        Width = LayoutParams.MatchParent,
                        Height = Application.GetRealHeight(90),
                        BackgroundColor = SkinStyle.Current.ViewColor,
                        Y = dialog.Height - Application.GetRealHeight(90),
                    };
                    dialog.AddChidren(btnClose);

                    Button cancel = new Button {
                        Height = LayoutParams.MatchParent,
                        TextID = MyInternationalizationString.cancel,
                        TextAlignment = TextAlignment.Center,
                        TextColor = SkinStyle.Current.TextColor1,
                    };
                    btnClose.AddChidren(cancel);
                    cancel.MouseUpEventHandler += (sender1, e1) => {
                        dialog.Close();
                    };
                    Button btnFristLine = new Button {
                        Width = 1,
                        Height = LayoutParams.MatchParent,
                        BackgroundColor = SkinStyle.Current.MainColor,
                        X = cancel.Right,
                    };
                    btnClose.AddChidren(btnFristLine);

                    dialog.Show();
                    // Both lists are emptied before loading, so a new type never shows brands or
                    // codes from the previous one.
                    verticalScrolView.RemoveAll();

                    brandView.RemoveAll();

                    MainPage.Loading.Start();
                    title.TextID = MyInternationalizationString.ChooseBrand;
                    // Index of the brand-name field inside a brand record: field 2 for Chinese
                    // labels, field 6 for English ones.
                    nameNum = 2;
                    if (Language.CurrentLanguage == "English") {
                        nameNum = 6;
                    }
                    try {
                        modulTypeNumber = modulTypeList[((int)btnModulName.Tag)].Split('_')[0];
                        string infraredListFilePath = "InfraredType/" + modulTypeNumber + ".txt";
                        // Prefers a copy under FileUtils.RootPath and otherwise opens the path as
                        // given.
                        if (File.Exists(Path.Combine(FileUtils.RootPath, infraredListFilePath))) {
                            infraredListFilePath = Path.Combine(FileUtils.RootPath, infraredListFilePath);
                        }
                        StreamReader sr = new StreamReader(infraredListFilePath, CommonPage.MyEncodingUTF8);
                        string line = "";
                        brandDataList = new List<string>();
                        // A record can span several lines. Reads are appended until the
                        // "_0_0_0_0_0" marker appears, then the buffer is reset. The loop stops
                        // when a read after a reset yields an empty string; at end of file the
                        // null read appends nothing.
                        while ((line = line + sr.ReadLine()) != null && line != "") {
                            if (line.Contains("_0_0_0_0_0")) {
                                brandDataList.Add(line);
                                line = "";
                            }
                        }
                        sr.Close();
                        pageIndex = 1;
                        // 100 brands per page, rounded up. For example, 250 brands give 2 full
                        // pages plus 1, so 3 pages.
                        pageCount = brandDataList.Count / 100;
                        if (brandDataList.Count % 100 > 0) {
                            pageCount++;
                        }
                        InitBrandView(verticalScrolView, btnModulName, dialog);
                    } catch (Exception ex) {
                        Utlis.WriteLine(ex.ToString());
                    } finally {
                        MainPage.Loading.Hide();
                    }
                });
            });
        }

        /// <summary>
        /// 设备品牌赋值
        /// </summary>
        public void InitBrandView(VerticalScrolViewLayout verticalScrolView, Button btnModulName, Dialog dialog) {
            verticalScrolView.RemoveAll();
            // Shows records (pageIndex-1)*100 up to pageIndex*100-1. Page 2 covers indexes
            // 100..199, cut short at the list end.
            for (int i = (pageIndex - 1) * 100;
                i < pageIndex * 100; i++) {
                if (i >= brandDataList.Count) {
                    break;
                }

                string item = brandDataList[i];
                string brandData = item.Split('_')[nameNum];

                RowLayout rowLayout = new RowLayout {
                    Height = Application.GetRealHeight(78),
                };
                verticalScrolView.AddChidren(rowLayout);
                Button btnBrandName_InDialog = new Button {
                    Text = brandData.Trim(),
                    TextAlignment = TextAlignment.Center,
                    TextColor = SkinStyle.Current.TextColor1,
                    Tag = item,
                };
                rowLayout.AddChidren(btnBrandName_InDialog);


                btnBrandName_InDialog.MouseUpEventHandler += (sender2, e2) => {
                    btnTypeName.Text = modulTypeList[((int)btnModulName.Tag)].ToString().Split('_')[1];
                    switch (Convert.ToInt32(modulTypeNumber)) {
                        case 1:
                            btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredProjector.png";
                            break;
                        case 2:
                            btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredFan.png";
                            break;
                        case 3:
                            btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredSTB.png";
                            break;
                        case 4:
                            btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredDVD.png";
                            break;
                        case 5:
                            btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredTV.png";
                            break;
                        case 6:
                            btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredAC.png";
                            break;
                        case 7:
                            btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredIPTV.png";
                            break;
                    }
                    dialog.Close();
                    try {
                        for (int j = 0; j < verticalScrolView.ChildrenCount; j++) {
                            verticalScrolView.GetChildren(j).RemoveFromParent();
                        }
                    } catch (Exception exc2) {
                        Utlis.WriteLine(exc2.Message);
                    }
                    Utlis.WriteLine("设备类型文本与图标");

                    // The brand record is stored in btnBrandData_Tag before FindInrared runs,
                    // because that method parses it.
                    btnBrandName.Text = btnBrandName_InDialog.Tag.ToString().Split('_')[nameNum];
                    btnBrandData_Tag = btnBrandName_InDialog.Tag;
                    FindInrared(verticalScrolView);
                };
            }
        }
        private void FindInrared(VerticalScrolViewLayout verticalScrolView_Dialog) {
            try {
                for (int k = 0; k < verticalScrolView_Dialog.ChildrenCount; k++) {
                    verticalScrolView_Dialog.GetChildren(k).RemoveFromParent();
                }
            } catch (Exception exc3) {
                Utlis.WriteLine(exc3.Message);
            }
            MainPage.Loading.Start();
            Task.Run(() => {
                string[] listStrInfrared = btnBrandData_Tag.ToString().Split('_');
                // Field 5 of the brand record is a comma list of code numbers. Braces, line breaks
                // and spaces are stripped, and the first comma entry is dropped as not being a
                // code number.
                List<string> listInfrared = new List<string>(listStrInfrared[5].Replace("}", "").Replace("\r\n", "").Replace(" ", "").Split(','));
                listInfrared.RemoveAt(0);
                // One slot per listed code number, so a code's position in the brand list decides
                // where it shows and in what order it is tried.
                infraredDataList = new string[listInfrared.Count];
                string tempStr = null;
                // Field 0 (the type number) names the code file and must match field 0 of each
                // code line.
                string modelNumber = listStrInfrared[0];
                string infraredCodeFilePath = "InfraredCode/" + modelNumber + ".txt";
                if (File.Exists(Path.Combine(FileUtils.RootPath, infraredCodeFilePath))) {
                    infraredCodeFilePath = Path.Combine(FileUtils.RootPath, infraredCodeFilePath);
                }
                StreamReader sr = new StreamReader(infraredCodeFilePath, CommonPage.MyEncodingUTF8);
                string line = "";
                Application.RunOnMainThread(() => {
                    try {
                        // Code lines may also span several lines. The buffer is cut at each '}',
                        // which ends a code record.
                        while ((line = line + sr.ReadLine()) != null && line != "") {
                            if (line.Contains("}")) {
                                tempStr = line;
                                if (tempStr.Split('_')[0] == listStrInfrared[0]) {
                                    string v = tempStr.Split('_')[1].Trim();
                                    // Only code numbers listed for this brand are kept. Each one
                                    // lands at its listed position, and a later duplicate line
                                    // overwrites an earlier one.
                                    if (listInfrared.Contains(v)) {
                                        infraredDataList[listInfrared.IndexOf(v)] = tempStr;
                                    }
                                }
                                line = "";
                            }
                        }
                        pageIndex = 1;
                        // Same 100-per-page rounding as for brands, counted over all slots
                        // including empty ones.
                        pageCount = infraredDataList.Length / 100;
                        if (infraredDataList.Length % 100 > 0) {
                            pageCount++;
                        }
                        InitInfraredView();
                    } catch (Exception exc) {
                        Utlis.WriteLine("dbnew3 error :" + exc.ToString());
                    } finally {
                        MainPage.Loading.Hide();
                    }
                });
            });
        }


        public void InitInfraredView() {
            brandFlipView.Visible = true;
            brandView.RemoveAll();
            for (int i = (pageIndex - 1) * 100;
                i < pageIndex * 100; i++) {
                if (i >= infraredDataList.Length) {
                    break;
                }

                // Slots with no matching code line are skipped, so a page can show fewer than 100
                // rows.
                if (infraredDataList[i] != null) {
                    RowLayout rowLayout = new RowLayout {
                        Height = Application.GetRealHeight(90),
                    };
                    brandView.AddChidren(rowLayout);
                    // Default label is the brand name plus the 1-based position, for example
                    // "Brand  3" for slot 2.
                    string infraredName = btnBrandData_Tag.ToString().Split('_')[nameNum] + "  " + (i + 1);
                    string modelData = btnBrandData_Tag.ToString();
                    // Comma field i+1 of the brand record lines up with slot i because the first
                    // comma entry was dropped. A '%' in it marks a custom label, with '%' shown as
                    // ';'.
                    if (modelData.Split(',')[(i + 1)].Contains("%")) {
                        infraredName = modelData.Split(',')[(i + 1)].Replace('%', ';').Trim();
                    }
                    Button btnInfraredCode = new Button {
                        Width = Application.GetRealWidth(400),
                        X = Application.GetRealWidth(50),
                        TextAlignment = TextAlignment.CenterLeft,
                        Text = infraredName,
                        Tag = i,
                        TextColor = SkinStyle.Current.TextColor1,
                    };
                    rowLayout.AddChidren(btnInfraredCode);



                    btnInfraredCode.MouseUpEventHandler += (sender, e) => {
                        // Long labels may be cut off in the row, so a tap shows the full text in
                        // an alert.
                        if (btnInfraredCode.Text.Length > 10) {
                            new Alert("", infraredName, Language.StringByID(MyInternationalizationString.Close)).Show();
                        }
                    };




                    Button btnTest = new Button() {
                        Width = Application.GetRealWidth(140),
                        Height = Application.GetRealHeight(80),
                        TextID = MyInternationalizationString.Test,
                        X = btnInfraredCode.Right + Application.GetRealWidth(10),
                        Gravity = Gravity.CenterLeft,
                        BackgroundColor = SkinStyle.Current.ButtonColor,
                        Radius = 5,
                        BorderColor = SkinStyle.Current.Transparent,
                        BorderWidth = 0,
                        TextColor = SkinStyle.Current.TextColor1,
                    };
                    rowLayout.AddChidren(btnTest);

                    btnTest.MouseUpEventHandler += (sender3, e3) => {

                        Application.RunOnMainThread(() => {
                            MainPage.Loading.Start();
                        });


                        Task.Run(() => {


                            infraredDataIndex = Convert.ToInt32(btnInfraredCode.Tag);

                            string infraredString = infraredDataList[infraredDataIndex];
                            string iCode = infraredString.Split('_')[2];
                            // The code body sits between '{' and '}' in field 2, as
                            // comma-separated hex byte strings.
                            string[] byteICode = iCode.Substring(0, iCode.IndexOf("}")).Replace("{", "").Trim().Split(',');
                            // The code number is split into big-endian bytes. For example, 300
                            // gives high 1 and low 44. Numbers above 65535 make Convert.ToByte
                            // throw.
                            byte hByte = Convert.ToByte(Convert.ToInt32(infraredString.Split('_')[1].Trim()) / 256);
                            byte lByte = Convert.ToByte(Convert.ToInt32(infraredString.Split('_')[1].Trim()) % 256);
                            byte InfraredTypeCode = Convert.ToByte(infraredString.Split('_')[0]);//(1:投影仪，2：风扇，3，机顶盒，4：DVD,5:电视机,6:空调,7:IPTV)


                            updateInfraredBytes[0] = TestByteIndex;
                            updateInfraredBytes[1] = 0x00;
                            // The controller's type index is zero-based. For example, type 6 (AC)
                            // is sent as 5.
                            updateInfraredBytes[2] = Convert.ToByte((InfraredTypeCode - 1));
                            updateInfraredBytes[3] = hByte;
                            updateInfraredBytes[4] = lByte;
                            // The entry count must fit in one byte, so at most 255 entries.
                            updateInfraredBytes[5] = Convert.ToByte(byteICode.Length);


                            // Header plus code body go to the test slot. Only a failed header
                            // reply is reported as offline.
                            bool resule = UpdataInfrared(updateInfraredBytes, byteICode);

                            Application.RunOnMainThread(() => {
                                btnBrandName.Text = btnInfraredCode.Text;

                                MainPage.Loading.Hide();

                                if (!resule) {
                                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                                    return;
                                }

                                //按键测试
                                Dialog dialog = new Dialog() {
                                    Width = Application.GetRealWidth(520),
                                    Height = Application.GetRealHeight(940),
                                };
                                FrameLayout dialogBody = new FrameLayout() {
                                    BackgroundColor = SkinStyle.Current.MainColor,
                                };
                                dialog.AddChidren(dialogBody);


                                FrameLayout btnTitle = new FrameLayout {
                                    Height = Application.GetRealHeight(80),
                                    BackgroundColor = SkinStyle.Current.ViewColor,
                                };
                                dialogBody.AddChidren(btnTitle);
                                Button btnInfraredName_Dialog = new Button() {
                                    Text = infraredName,
                                    Enable = false,
                                    TextAlignment = TextAlignment.Center,
                                };
                                btnTitle.AddChidren(btnInfraredName_Dialog);




                                FrameLayout btnPort = new FrameLayout() {
                                    Height = Application.GetRealHeight(90),
                                    Y = btnTitle.Bottom,
                                };
                                dialogBody.AddChidren(btnPort);
                                Button types = new Button() {
                                    X = Application.GetRealWidth(50),
                                    Width = Application.GetRealWidth(130),
                                    TextColor = SkinStyle.Current.TextColor1,
                                    TextID = MyInternationalizationString.Port,
                                };
                                btnPort.AddChidren(types);
                                EditText etPort = new EditText() {
                                    X = types.Right,
                                    Y = Application.GetRealHeight(20),
                                    Width = Application.GetRealWidth(210),
                                    Height = Application.GetRealHeight(50),
                                    Text = infraredBase.Port,
                                    TextAlignment = TextAlignment.CenterLeft,
                                    Enable = false,
                                    TextColor = SkinStyle.Current.TextColor1,
                                };
                                btnPort.AddChidren(etPort);
                                Button btnSavePort = new Button() {
                                    X = etPort.Right,
                                    Y = etPort.Y - Application.GetRealHeight(20),
                                    Height = Application.GetRealHeight(90),
                                    Width = Application.GetRealWidth(70),
                                    UnSelectedImagePath = "Item/Editor.png",
                                    SelectedImagePath = "Item/EditorSelected.png",
                                };
                                // AC codes have no editable port and show the LoopID instead.
                                // Other types let the port be edited and saved.
                                if (InfraredTypeCode != 6) {
                                    btnPort.AddChidren(btnSavePort);
                                }else {
                                    etPort.Text = infraredBase.LoopID.ToString();
                                }
                                btnSavePort.MouseUpEventHandler += (sender, e) => {
                                    try {
                                        if (etPort.IsSelected) {
                                            btnSavePort.IsSelected = false;
                                            etPort.Enable = false;
                                            etPort.IsSelected = false;
                                            etPort.BackgroundColor = SkinStyle.Current.Transparent;
                                            int port = 1;
                                            // Only a port that parses as an integer is saved. Any
                                            // other text throws into the catch, which shows the
                                            // invalid-data alert.
                                            if (int.TryParse(etPort.Text, out port)) {
                                                infraredBase.Port = etPort.Text.Trim();
                                                FileUtils.SaveEquipmentMessage(infraredBase, infraredBase.LoopID.ToString());
                                            } else {
                                                throw new Exception();
                                            }
                                        } else {
                                            btnSavePort.IsSelected = true;
                                            etPort.Enable = true;
                                            etPort.IsSelected = true;
                                            etPort.BackgroundColor = SkinStyle.Current.ViewColor;
                                        }
                                    } catch {
                                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Close)).Show();
                                    }
                                };



                                switch (InfraredTypeCode) {
                                    case 3:
                                    case 5: {
                                        // One generator per dialog. The last byte of every key
                                        // frame is random, so repeated presses of the same key
                                        // give different frames.
                                        Random ran = new Random();
                                        // Keeps a single key highlighted; pressing a new key
                                        // clears the previous one.
                                        EventHandler<MouseEventArgs> selectKey = (sender, e) => {
                                            Button key = (Button)sender;
                                            key.IsSelected = true;
                                            if (btnTextButton != null) {
                                                btnTextButton.IsSelected = false;
                                            }
                                            btnTextButton = key;
                                        };
                                        //设备
                                        //电源
                                        Button btnSwitch = new Button() {
                                            Width = Application.GetRealWidth(150),
                                            Height = Application.GetRealHeight(55),
                                            X = Application.GetRealWidth(25),
                                            Y = btnPort.Bottom + Application.GetRealHeight(20),
                                            Radius = 5,
                                            BackgroundColor = SkinStyle.Current.ViewColor,
                                            SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                                            TextID = MyInternationalizationString.Power,
                                        };
                                        dialog.AddChidren(btnSwitch);
                                        btnSwitch.MouseDownEventHandler += selectKey;
                                        //频道增
                                        Button btnChannelUp = new Button() {
                                            Width = Application.GetRealWidth(150),
                                            Height = Application.GetRealHeight(55),
                                            X = btnSwitch.Right + Application.GetRealWidth(10),
                                            Y = btnSwitch.Y,
                                            Radius = 5,
                                            BackgroundColor = SkinStyle.Current.ViewColor,
                                            SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                                            TextID = MyInternationalizationString.ChannelUp,
                                        };
                                        dialog.AddChidren(btnChannelUp);
                                        btnChannelUp.MouseDownEventHandler += selectKey;
                                        //频道减
                                        Button btnChannelDown = new Button() {
                                            Width = Application.GetRealWidth(150),
                                            Height = Application.GetRealHeight(55),
                                            X = btnChannelUp.Right + Application.GetRealWidth(10),
                                            Y = btnChannelUp.Y,
                                            Radius = 5,
                                            BackgroundColor = SkinStyle.Current.ViewColor,
                                            SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                                            TextID = MyInternationalizationString.ChannelDown,
                                        };
                                        dialog.AddChidren(btnChannelDown);
                                        btnChannelDown.MouseDownEventHandler += selectKey;
                                        //静音
                                        Button btnMute = new Button() {
                                            Width = Application.GetRealWidth(150),
                                            Height = Application.GetRealHeight(55),
                                            X = Application.GetRealWidth(25),
                                            Y = btnSwitch.Bottom + Application.GetRealHeight(20),
                                            Radius = 5,
                                            BackgroundColor = SkinStyle.Current.ViewColor,
                                            SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                                            TextID=MyInternationalizationString.Menu,
                                        };
                                        dialog.AddChidren(btnMute);
                                        btnMute.MouseDownEventHandler += selectKey;
                                        //音量增
                                        Button btnVolumeUp = new Button() {
                                            Width = Application.GetRealWidth(150),
                                            Height = Application.GetRealHeight(55),
                                            X = btnMute.Right + Application.GetRealWidth(10),
                                            Y = btnSwitch.Bottom + Application.GetRealHeight(20),
                                            Radius = 5,
                                            BackgroundColor = SkinStyle.Current.ViewColor,
                                            SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                                            TextID = MyInternationalizationString.VolumeUp,
                                        };
                                        dialog.AddChidren(btnVolumeUp);
                                        btnVolumeUp.MouseDownEventHandler += selectKey;
                                        //音量减
                                        Button btnVolumeDown = new Button() {
                                            Width = Application.GetRealWidth(150),
                                            Height = Application.GetRealHeight(55),
                                            X = btnVolumeUp.Right + Application.GetRealWidth(10),
                                            Y = btnVolumeUp.Y,
                                            Radius = 5,
                                            BackgroundColor = SkinStyle.Current.ViewColor,
                                            SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                                            TextID = MyInternationalizationString.VolumeDown,
                                        };
                                        dialog.AddChidren(btnVolumeDown);
                                        btnVolumeDown.MouseDownEventHandler += selectKey;
                                        //编号1-9，0，确认
                                        Button btn1 = new Button() {
                                            X = Application.GetRealWidth(30),
                                            Y = btnMute.Bottom + Application.GetRealHeight(30),
                                            Width = Application.GetRealWidth(104),
                                            Height = Application.GetRealHeight(90),
                                            UnSelectedImagePath = "TV/TV2_1.png",
                                            SelectedImagePath = "TV/TV2_1_on.png",
                                        };
                                        dialog.AddChidren(btn1);
                                        btn1.MouseDownEventHandler += selectKey;

                                        Button btn2 = new Button() {
                                            X = btn1.Right + Application.GetRealWidth(15),
                                            Y = btn1.Y,
                                            Width = Application.GetRealWidth(104),
                                            Height = Application.GetRealHeight(90),
                                            UnSelectedImagePath = "TV/TV2_2.png",
                                            SelectedImagePath = "TV/TV2_2_on.png",
                                        };
                                        dialog.AddChidren(btn2);
                                        btn2.MouseDownEventHandler += selectKey;

                                        Button btn3 = new Button() {
                                            X = btn2.Right + Application.GetRealWidth(15),
                                            Y = btn2.Y,
                                            Width = Application.GetRealWidth(104),
                                            Height = Application.GetRealHeight(90),
                                            UnSelectedImagePath = "TV/TV2_3.png",
                                            SelectedImagePath = "TV/TV2_3_on.png",
                                        };
                                        dialog.AddChidren(btn3);
                                        btn3.MouseDownEventHandler += selectKey;
                                        Button btn4 = new Button() {
                                            X = btn3.Right + Application.GetRealWidth(15),
                                            Y = btn3.Y,
                                            Width = Application.GetRealWidth(104),
                                            Height = Application.GetRealHeight(90),
                                            UnSelectedImagePath = "TV/TV2_4.png",
                                            SelectedImagePath = "TV/TV2_4_on.png",
                                        };
                                        dialog.AddChidren(btn4);
                                        btn4.MouseDownEventHandler += selectKey;
                                        Button btn5 = new Button() {
                                            X = btn1.X,
                                            Y = btn1.Bottom + Application.GetRealHeight(20),
                                            Width = Application.GetRealWidth(104),
                                            Height = Application.GetRealHeight(90),
                                            UnSelectedImagePath = "TV/TV2_5.png",
                                            SelectedImagePath = "TV/TV2_5_on.png",
                                        };
                                        dialog.AddChidren(btn5);
                                        btn5.MouseDownEventHandler += selectKey;
                                        Button btn6 = new Button() {
                                            X = btn5.Right + Application.GetRealWidth(15),
                                            Y = btn5.Y,
                                            Width = Application.GetRealWidth(104),
                                            Height = Application.GetRealHeight(90),
                                            UnSelectedImagePath = "TV/TV2_6.png",
                                            SelectedImagePath = "TV/TV2_6_on.png",
                                        };
                                        dialog.AddChidren(btn6);
                                        btn6.MouseDownEventHandler += selectKey;
                                        Button btn7 = new Button() {
                                            X = btn6.Right + Application.GetRealWidth(15),
                                            Y = btn6.Y,
                                            Width = Application.GetRealWidth(104),
                                            Height = Application.GetRealHeight(90),
                                            UnSelectedImagePath = "TV/TV2_7.png",
                                            SelectedImagePath = "TV/TV2_7_on.png",
                                        };
                                        dialog.AddChidren(btn7);
                                        btn7.MouseDownEventHandler += selectKey;
                                        Button btn8 = new Button() {
                                            X = btn7.Right + Application.GetRealWidth(15),
                                            Y = btn7.Y,
                                            Width = Application.GetRealWidth(104),
                                            Height = Application.GetRealHeight(90),
                                            UnSelectedImagePath = "TV/TV2_8.png",
                                            SelectedImagePath = "TV/TV2_8_on.png",
                                        };
                                        dialog.AddChidren(btn8);
                                        btn8.MouseDownEventHandler += selectKey;
                                        Button btn9 = new Button() {
                                            X = btn1.X,
                                            Y = btn5.Bottom + Application.GetRealHeight(20),
                                            Width = Application.GetRealWidth(104),
                                            Height = Application.GetRealHeight(90),
                                            UnSelectedImagePath = "TV/TV2_9.png",
                                            SelectedImagePath = "TV/TV2_9_on.png",
                                        };
                                        dialog.AddChidren(btn9);
                                        btn9.MouseDownEventHandler += selectKey;
                                        Button btn0 = new Button() {
                                            X = btn9.Right + Application.GetRealWidth(15),
                                            Y = btn9.Y,
                                            Width = Application.GetRealWidth(100),
                                            Height = Application.GetRealHeight(90),
                                            UnSelectedImagePath = "TV/TVNum0.png",
                                            SelectedImagePath = "TV/TVNum0_on.png",
                                        };
                                        dialog.AddChidren(btn0);
                                        btn0.MouseDownEventHandler += selectKey;

                                        Button btnOK = new Button() {
                                            X = btn0.Right + Application.GetRealWidth(35),
                                            Y = btn0.Y,
                                            Width = Application.GetRealWidth(190),
                                            Height = Application.GetRealHeight(90),
                                            UnSelectedImagePath = "TV/TV2_OK.png",
                                            SelectedImagePath = "TV/TV2_OK_on.png",
                                        };
                                        dialog.AddChidren(btnOK);
                                        btnOK.MouseDownEventHandler += selectKey;

                                        Button btn = new Button {
                                            Height = 1,
                                            BackgroundColor = 0xFF2F2F2F,
                                            Y = Application.GetRealHeight(670) - 1,
                                        };
                                        dialogBody.AddChidren(btn);

                                        // STB and TV attach different key codes to the same
                                        // buttons. Each handler records its code in textByte so
                                        // auto-test can replay the last key.
                                        if (InfraredTypeCode == 3) {
                                            infraredBase.InfraredType = InfraredType.STB;
                                            btnSwitch.MouseUpEventHandler += (sender1, e1) => {
                                                // Next(0, 255) returns 0..254, so the byte
                                                // conversion cannot overflow.
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x01;
                                                Control.ControlBytesSend(
                                                    Command.InfraredControl,
                                                    infraredBase.SubnetID,
                                                    infraredBase.DeviceID,
                                                    new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        (byte)voiceValue
                                                    }, SendCount.Three, null);

                                            };
                                            btnChannelUp.MouseUpEventHandler += (sender1, e1) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x15;
                                                Control.ControlBytesSend(
                                                     Command.InfraredControl,
                                                     infraredBase.SubnetID,
                                                     infraredBase.DeviceID,
                                                     new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                     }, SendCount.Three, null);
                                            };
                                            btnChannelDown.MouseUpEventHandler += (sender1, e1) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x16;
                                                Control.ControlBytesSend(
                                                     Command.InfraredControl,
                                                     infraredBase.SubnetID,
                                                     infraredBase.DeviceID,
                                                     new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                     }, SendCount.Three, null);
                                            };
                                            btnMute.MouseUpEventHandler += (sender1, e1) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x17;
                                                Control.ControlBytesSend(
                                                     Command.InfraredControl,
                                                     infraredBase.SubnetID,
                                                     infraredBase.DeviceID,
                                                     new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                     }, SendCount.Three, null);
                                            };
                                            btnVolumeUp.MouseUpEventHandler += (sender1, e1) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x13;
                                                Control.ControlBytesSend(
                                                     Command.InfraredControl,
                                                     infraredBase.SubnetID,
                                                     infraredBase.DeviceID,
                                                     new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                     }, SendCount.Three, null);
                                            };
                                            btnVolumeDown.MouseUpEventHandler += (sender1, e1) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x14;
                                                Control.ControlBytesSend(
                                                     Command.InfraredControl,
                                                     infraredBase.SubnetID,
                                                     infraredBase.DeviceID,
                                                     new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                     }, SendCount.Three, null);
                                            };
                                            btn1.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x02;
                                                Control.ControlBytesSend(
                                                     Command.InfraredControl,
                                                     infraredBase.SubnetID,
                                                     infraredBase.DeviceID,
                                                     new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                     }, SendCount.Three, null);
                                            };
                                            btn2.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x03;
                                                Control.ControlBytesSend(
                                                     Command.InfraredControl,
                                                     infraredBase.SubnetID,
                                                     infraredBase.DeviceID,
                                                     new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                     }, SendCount.Three, null);
                                            };
                                            btn3.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x04;
                                                Control.ControlBytesSend(
                                                 Command.InfraredControl,
                                                 infraredBase.SubnetID,
                                                 infraredBase.DeviceID,
                                                 new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                 }, SendCount.Three, null);
                                            };
                                            btn4.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x05;
                                                Control.ControlBytesSend(
                                                 Command.InfraredControl,
                                                 infraredBase.SubnetID,
                                                 infraredBase.DeviceID,
                                                 new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                 }, SendCount.Three, null);
                                            };
                                            btn5.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x06;
                                                Control.ControlBytesSend(
                                                 Command.InfraredControl,
                                                 infraredBase.SubnetID,
                                                 infraredBase.DeviceID,
                                                 new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                 }, SendCount.Three, null);
                                            };
                                            btn6.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x07;
                                                Control.ControlBytesSend(
                                                 Command.InfraredControl,
                                                 infraredBase.SubnetID,
                                                 infraredBase.DeviceID,
                                                 new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                 }, SendCount.Three, null);
                                            };
                                            btn7.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x08;
                                                Control.ControlBytesSend(
                                                 Command.InfraredControl,
                                                 infraredBase.SubnetID,
                                                 infraredBase.DeviceID,
                                                 new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                 }, SendCount.Three, null);
                                            };
                                            btn8.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x09;
                                                Control.ControlBytesSend(
                                                 Command.InfraredControl,
                                                 infraredBase.SubnetID,
                                                 infraredBase.DeviceID,
                                                 new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                 }, SendCount.Three, null);
                                            };
                                            btn9.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x0a;
                                                Control.ControlBytesSend(
                                                    Command.InfraredControl,
                                                    infraredBase.SubnetID,
                                                    infraredBase.DeviceID,
                                                    new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                    }, SendCount.Three, null);
                                            };
                                            btn0.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x0c;
                                                Control.ControlBytesSend(
                                                 Command.InfraredControl,
                                                 infraredBase.SubnetID,
                                                 infraredBase.DeviceID,
                                                 new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                 }, SendCount.Three, null);
                                            };
                                            btnOK.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x10;
                                                Control.ControlBytesSend(
                                                 Command.InfraredControl,
                                                 infraredBase.SubnetID,
                                                 infraredBase.DeviceID,
                                                 new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                 }, SendCount.Three, null);
                                            };

                                        }
                                        if (InfraredTypeCode == 5) {
                                            infraredBase.InfraredType = InfraredType.TV;
                                            btnSwitch.MouseUpEventHandler += (sender1, e1) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x06;
                                                Control.ControlBytesSend(
                                                   Command.InfraredControl,
                                                   infraredBase.SubnetID,
                                                   infraredBase.DeviceID,
                                                   new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        (byte)voiceValue
                                                   }, SendCount.Three, null);
                                            };
                                            // On TV the Menu button is relabelled Mute.
                                            btnMute.TextID = MyInternationalizationString.Mute;
                                            btnMute.MouseUpEventHandler += (sender1, e1) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x07;
                                                Control.ControlBytesSend(
                                                    Command.InfraredControl,
                                                    infraredBase.SubnetID,
                                                    infraredBase.DeviceID,
                                                    new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        (byte)voiceValue
                                                    }, SendCount.Three, null);
                                            };
                                            // Sends 0x02 directly without updating textByte, so
                                            // auto-test keeps replaying the previously pressed
                                            // key.
                                            btnChannelUp.MouseUpEventHandler += (sender1, e1) => {
                                                int voiceValue = ran.Next(0, 255);
                                                Control.ControlBytesSend(
                                                     Command.InfraredControl,
                                                     infraredBase.SubnetID,
                                                     infraredBase.DeviceID,
                                                     new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        0x02,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                     }, SendCount.Three, null);
                                            };
                                            btnChannelDown.MouseUpEventHandler += (sender1, e1) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x04;
                                                Control.ControlBytesSend(
                                                     Command.InfraredControl,
                                                     infraredBase.SubnetID,
                                                     infraredBase.DeviceID,
                                                     new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                     }, SendCount.Three, null);
                                            };
                                            btnVolumeUp.MouseUpEventHandler += (sender1, e1) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x05;
                                                Control.ControlBytesSend(
                                                     Command.InfraredControl,
                                                     infraredBase.SubnetID,
                                                     infraredBase.DeviceID,
                                                     new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        (byte)voiceValue
                                                     }, SendCount.Three, null);
                                            };
                                            btnVolumeDown.MouseUpEventHandler += (sender1, e1) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x01;
                                                Control.ControlBytesSend(
                                                     Command.InfraredControl,
                                                     infraredBase.SubnetID,
                                                     infraredBase.DeviceID,
                                                     new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        (byte)voiceValue
                                                     }, SendCount.Three, null);
                                            };
                                            btn1.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x08;
                                                Control.ControlBytesSend(
                                                     Command.InfraredControl,
                                                     infraredBase.SubnetID,
                                                     infraredBase.DeviceID,
                                                     new byte[]{
                                                    Convert.ToByte(infraredBase.Port),
                                                    TestByteIndex,
                                                    textByte,
                                                    0x00,
                                                    0x00,
                                                    (byte)voiceValue
                                                    }, SendCount.Three, null);
                                            };
                                            btn2.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x09;
                                                Control.ControlBytesSend(
                                                         Command.InfraredControl,
                                                         infraredBase.SubnetID,
                                                         infraredBase.DeviceID,
                                                         new byte[] {
                                                             Convert.ToByte(infraredBase.Port),
                                                             TestByteIndex,
                                                             textByte,
                                                             0x00,
                                                             0x00,
                                                             (byte)voiceValue
                                                    }, SendCount.Three, null);
                                            };
                                            btn3.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x0a;
                                                Control.ControlBytesSend(
                                                         Command.InfraredControl,
                                                         infraredBase.SubnetID,
                                                         infraredBase.DeviceID,
                                                         new byte[] {
                                                                Convert.ToByte(infraredBase.Port),
                                                                TestByteIndex,
                                                                textByte,
                                                                0x00,
                                                                0x00,
                                                                (byte)voiceValue
                                                    }, SendCount.Three, null);
                                            };
                                            btn4.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x0b;
                                                Control.ControlBytesSend(
                                                         Command.InfraredControl,
                                                         infraredBase.SubnetID,
                                                         infraredBase.DeviceID,
                                                         new byte[] {
                                                                Convert.ToByte(infraredBase.Port),
                                                                TestByteIndex,
                                                                textByte,
                                                                0x00,
                                                                0x00,
                                                                (byte)voiceValue
                                                    }, SendCount.Three, null);
                                            };
                                            btn5.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x0c;
                                                Control.ControlBytesSend(
                                                         Command.InfraredControl,
                                                         infraredBase.SubnetID,
                                                         infraredBase.DeviceID,
                                                         new byte[] {
                                                                Convert.ToByte(infraredBase.Port),
                                                                TestByteIndex,
                                                                textByte,
                                                                0x00,
                                                                0x00,
                                                                (byte)voiceValue
                                                    }, SendCount.Three, null);
                                            };
                                            btn6.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x0d;
                                                Control.ControlBytesSend(
                                                         Command.InfraredControl,
                                                         infraredBase.SubnetID,
                                                         infraredBase.DeviceID,
                                                         new byte[] {
                                                                Convert.ToByte(infraredBase.Port),
                                                                TestByteIndex,
                                                                textByte,
                                                                0x00,
                                                                0x00,
                                                                (byte)voiceValue
                                                    }, SendCount.Three, null);
                                            };
                                            btn7.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x0e;
                                                Control.ControlBytesSend(
                                                         Command.InfraredControl,
                                                         infraredBase.SubnetID,
                                                         infraredBase.DeviceID,
                                                         new byte[] {
                                                                Convert.ToByte(infraredBase.Port),
                                                                TestByteIndex,
                                                                textByte,
                                                                0x00,
                                                                0x00,
                                                                (byte)voiceValue
                                                    }, SendCount.Three, null);
                                            };
                                            btn8.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x0f;
                                                Control.ControlBytesSend(
                                                         Command.InfraredControl,
                                                         infraredBase.SubnetID,
                                                         infraredBase.DeviceID,
                                                         new byte[] {
                                                                Convert.ToByte(infraredBase.Port),
                                                                TestByteIndex,
                                                                textByte,
                                                                0x00,
                                                                0x00,
                                                                (byte)voiceValue
                                                    }, SendCount.Three, null);
                                            };
                                            btn9.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x10;
                                                Control.ControlBytesSend(
                                                         Command.InfraredControl,
                                                         infraredBase.SubnetID,
                                                         infraredBase.DeviceID,
                                                         new byte[] {
                                                                Convert.ToByte(infraredBase.Port),
                                                                TestByteIndex,
                                                                textByte,
                                                                0x00,
                                                                0x00,
                                                                (byte)voiceValue
                                                    }, SendCount.Three, null);
                                            };
                                            btn0.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x12;
                                                Control.ControlBytesSend(
                                                         Command.InfraredControl,
                                                         infraredBase.SubnetID,
                                                         infraredBase.DeviceID,
                                                         new byte[] {
                                                                Convert.ToByte(infraredBase.Port),
                                                                TestByteIndex,
                                                                textByte,
                                                                0x00,
                                                                0x00,
                                                                (byte)voiceValue
                                                    }, SendCount.Three, null);
                                            };
                                            btnOK.MouseUpEventHandler += (sender, e) => {
                                                int voiceValue = ran.Next(0, 255);
                                                textByte = 0x15;
                                                Control.ControlBytesSend(
                                                         Command.InfraredControl,
                                                         infraredBase.SubnetID,
                                                         infraredBase.DeviceID,
                                                         new byte[] {
                                                                Convert.ToByte(infraredBase.Port),
                                                                TestByteIndex,
                                                                textByte,
                                                                0x00,
                                                                0x00,
                                                                (byte)voiceValue
                                                    }, SendCount.Three, null);
                                            };
                                        }

                                        break;
                                    }
                                    case 6: {//空调
                                        // AC state frame. Byte 8 is power (0/1), byte 9 is mode
                                        // 0..4, byte 10 is fan 0..3 and byte 11 is temperature.
                                        // The whole frame is resent on every change.
                                        byte[] acHostBytes = new byte[] { 0x81, 0x00, 0x00, 0x10, 0x10, 0x10, 0x10, 0x10, 0x00, 0x00, 0x00, 0x10, 0x00 };
                                        //设置温度
                                        byte temperature = 0x10;
                                        Button btnSwitch = new Button {
                                            Width = Application.GetRealWidth(61),
                                            Height = Application.GetRealHeight(64),
                                            X = Application.GetRealWidth(440),
                                            Y = Application.GetRealHeight(5),
                                            UnSelectedImagePath = "AC/ACDialogSwitch.png",
                                            SelectedImagePath = "AC/ACDialogSwitchOn.png",
                                        };
                                        btnTitle.AddChidren(btnSwitch);

                                        btnSwitch.MouseUpEventHandler += (sender, e) => {
                                            // Toggles power, and the switch highlight follows the
                                            // new state.
                                            if (acHostBytes[8] == 0x00) {
                                                acHostBytes[8] = 0x01;
                                                btnSwitch.IsSelected = true;
                                            } else {
                                                acHostBytes[8] = 0x00;
                                                btnSwitch.IsSelected = false;
                                            }
                                            Task.Run(() => {
                                                Control.ControlBytesSend(Command.SetACMode, infraredBase.SubnetID, infraredBase.DeviceID, acHostBytes, SendCount.Three, null);
                                            });
                                        };
                                        FrameLayout temperatureLayout = new FrameLayout() {
                                            Height = Application.GetRealHeight(135),
                                            Y = btnPort.Bottom,
                                        };
                                        dialogBody.AddChidren(temperatureLayout);
                                        Button btnTemp1 = new Button() {
                                            Height = 1,
                                            Y = 1,
                                            BackgroundColor = 0xFF2F2F2F,
                                        };
                                        temperatureLayout.AddChidren(btnTemp1);
                                        Button btnTemp2 = new Button() {
                                            Height = 1,
                                            Y = temperatureLayout.Height - 1,
                                            BackgroundColor = 0xFF2F2F2F,
                                        };
                                        temperatureLayout.AddChidren(btnTemp2);

                                        Button btnReduceTemperature = new Button() {
                                            Width = Application.GetMinRealAverage(129),
                                            Height = Application.GetMinRealAverage(129),
                                            X = Application.GetRealWidth(30),
                                            Gravity = Gravity.CenterLeft,
                                            UnSelectedImagePath = "AC/ACDialog-.png",
                                            SelectedImagePath = "AC/ACDialog-On.png",
                                        };
                                        temperatureLayout.AddChidren(btnReduceTemperature);
                                        Button btnSetTemperature = new Button {
                                            Width = Application.GetRealWidth(194),
                                            Height = Application.GetRealHeight(94),
                                            Gravity = Gravity.Top,
                                            Y = btnReduceTemperature.Y,
                                            Text = "16°",
                                            TextSize = 24f,
                                            TextAlignment = TextAlignment.Center,
                                            Enable = false,
                                        };
                                        temperatureLayout.AddChidren(btnSetTemperature);

                                        Button btnAddTemperature = new Button() {
                                            Width = Application.GetMinRealAverage(129),
                                            Height = Application.GetMinRealAverage(129),
                                            X = Application.GetRealWidth(361),
                                            Gravity = Gravity.CenterLeft,
                                            UnSelectedImagePath = "AC/ACDialog+.png",
                                            SelectedImagePath = "AC/ACDialog+On.png",
                                        };
                                        temperatureLayout.AddChidren(btnAddTemperature);

                                        btnReduceTemperature.MouseDownEventHandler += (sender, e) => {
                                            btnReduceTemperature.IsSelected = true;
                                        };

                                        btnReduceTemperature.MouseUpEventHandler += (sender, e) => {
                                            btnReduceTemperature.IsSelected = false;
                                            // Stops at the 16-degree floor; taps below it send
                                            // nothing.
                                            if (temperature > 0x10) {
                                                temperature--;
                                                btnSetTemperature.Text = temperature.ToString() + "°";
                                                acHostBytes[11] = temperature;
                                                Control.ControlBytesSend(Command.SetACMode, infraredBase.SubnetID, infraredBase.DeviceID, acHostBytes, SendCount.Three, null);
                                            }
                                        };
                                        btnAddTemperature.MouseDownEventHandler += (sender, e) => {
                                            btnAddTemperature.IsSelected = true;
                                        };
                                        btnAddTemperature.MouseUpEventHandler += (sender, e) => {
                                            btnAddTemperature.IsSelected = false;
                                            btnReduceTemperature.IsSelected = false;
                                            // Stops at the 30-degree ceiling.
                                            if (temperature < 0x1e) {
                                                temperature++;
                                                btnSetTemperature.Text = temperature.ToString() + "°";
                                                acHostBytes[11] = temperature;
                                                Control.ControlBytesSend(Command.SetACMode, infraredBase.SubnetID, infraredBase.DeviceID, acHostBytes, SendCount.Three, null);
                                            }
                                        };


                                        // List order must match the mode byte values 0..4 used by
                                        // UpdataACHostModeIcon.
                                        List<string> ModelList = new List<string>();
                                        List<string> WindModelList = new List<string>();
                                        if (Language.CurrentLanguage == "Chinese") {
                                            ModelList.Add("制冷");
                                            ModelList.Add("制热");
                                            ModelList.Add("通风");
                                            ModelList.Add("自动");
                                            ModelList.Add("除湿");

                                            WindModelList.Add("自动");
                                            WindModelList.Add("高风");
                                            WindModelList.Add("中风");
                                            WindModelList.Add("低风");
                                        } else {
                                            ModelList.Add("Cool");
                                            ModelList.Add("Hot");
                                            ModelList.Add("Ventilae");
                                            ModelList.Add("Auto");
                                            ModelList.Add("Dehumidify");

                                            WindModelList.Add("Auto");
                                            WindModelList.Add("High");
                                            WindModelList.Add("Stroke");
                                            WindModelList.Add("Low");
                                        }


                                        FrameLayout acMode = new FrameLayout() {
                                            Height = Application.GetRealHeight(180),
                                            Width = LayoutParams.MatchParent,
                                            Y = temperatureLayout.Bottom,
                                        };
                                        dialogBody.AddChidren(acMode);

                                        Button btnTem1 = new Button() {
                                            Height = 1,
                                            BackgroundColor = SkinStyle.Current.MainColor,
                                            Y = acMode.Height - 1,
                                        };
                                        acMode.AddChidren(btnTem1);


                                        Button btnACModeLeft = new Button() {
                                            Width = Application.GetMinRealAverage(129),
                                            Height = Application.GetMinRealAverage(129),
                                            X = Application.GetRealWidth(30),
                                            Gravity = Gravity.CenterLeft,
                                            UnSelectedImagePath = "AC/ACLeft.png",
                                            SelectedImagePath = "AC/ACLeft.png",
                                        };
                                        acMode.AddChidren(btnACModeLeft);

                                        Button btnThreemodel = new Button() {
                                            Width = Application.GetRealWidth(200),
                                            Height = Application.GetRealHeight(30),
                                            Gravity = Gravity.Top,
                                            Y = Application.GetRealHeight(15),
                                            TextID = MyInternationalizationString.UserACMode,
                                            TextColor = SkinStyle.Current.ViewColor,
                                        };
                                        acMode.AddChidren(btnThreemodel);

                                        Button btnModeIcon = new Button() {
                                            Width = Application.GetMinRealAverage(110),
                                            Height = Application.GetMinRealAverage(112),
                                            Gravity = Gravity.Center,
                                            Y = btnThreemodel.Bottom + Application.GetRealHeight(10),
                                            UnSelectedImagePath = "AC/ACRefrigeration.png",
                                        };
                                        acMode.AddChidren(btnModeIcon);

                                        Button btnModeText = new Button() {
                                            Width = Application.GetRealWidth(200),
                                            Height = Application.GetRealHeight(50),
                                            Text = ModelList[0],
                                            Gravity = Gravity.Top,
                                            TextAlignment = TextAlignment.TopCenter,
                                            Y = btnModeIcon.Bottom - Application.GetRealHeight(15),
                                        };
                                        acMode.AddChidren(btnModeText);

                                        Button btnACModeRight = new Button() {
                                            Width = Application.GetMinRealAverage(129),
                                            Height = Application.GetMinRealAverage(129),
                                            X = Application.GetRealWidth(361),
                                            Gravity = Gravity.CenterLeft,
                                            UnSelectedImagePath = "AC/ACRight.png",
                                            SelectedImagePath = "AC/ACRightSelected.png",
                                        };
                                        btnACModeRight.MouseDownEventHandler += (sender, e) => {
                                            btnACModeRight.IsSelected = true;
                                        };
                                        acMode.AddChidren(btnACModeRight);

                                        btnACModeRight.MouseUpEventHandler += (sender, e) => {
                                            btnACModeRight.IsSelected = false;
                                            // Mode wraps forward from 4 to 0.
                                            acHostBytes[9]++;
                                            if (acHostBytes[9] > 4) {
                                                acHostBytes[9] = 0x00;
                                            }
                                            UpdataACHostModeIcon(acHostBytes[9], btnModeIcon, btnModeText, ModelList);
                                            Control.ControlBytesSend(Command.SetACMode, infraredBase.SubnetID, infraredBase.DeviceID, acHostBytes, SendCount.Three, null);
                                        };
                                        btnACModeLeft.MouseDownEventHandler += (sender, e) => {
                                            btnACModeLeft.IsSelected = true;
                                        };
                                        btnACModeLeft.MouseUpEventHandler += (sender, e) => {
                                            btnACModeLeft.IsSelected = false;
                                            // Mode wraps backward from 0 to 4.
                                            if (acHostBytes[9] == 0x00) {
                                                acHostBytes[9] = 0x04;
                                            } else {
                                                acHostBytes[9]--;
                                            }
                                            UpdataACHostModeIcon(acHostBytes[9], btnModeIcon, btnModeText, ModelList);
                                            Control.ControlBytesSend(Command.SetACMode, infraredBase.SubnetID, infraredBase.DeviceID, acHostBytes, SendCount.Three, null);
                                        };

                                        FrameLayout acWind = new FrameLayout() {
                                            Height = Application.GetRealHeight(180),
                                            Width = LayoutParams.MatchParent,
                                            Y = acMode.Bottom,
                                        };
                                        dialogBody.AddChidren(acWind);

                                        Button btnACWindLeft = new Button() {
                                            Width = Application.GetMinRealAverage(129),
                                            Height = Application.GetMinRealAverage(129),
                                            X = Application.GetRealWidth(30),
                                            Gravity = Gravity.CenterLeft,
                                            UnSelectedImagePath = "AC/ACLeft.png",
                                            SelectedImagePath = "AC/ACLeft.png",
                                        };
                                        acWind.AddChidren(btnACWindLeft);

                                        Button btnWinds = new Button() {
                                            Width = Application.GetRealWidth(200),
                                            Height = Application.GetRealHeight(30),
                                            Gravity = Gravity.Top,
                                            Y = Application.GetRealHeight(15),
                                            TextID = MyInternationalizationString.Speed,
                                            TextColor = SkinStyle.Current.ViewColor,
                                        };
                                        acWind.AddChidren(btnWinds);

                                        Button btnWindIcon = new Button() {
                                            Width = Application.GetMinRealAverage(110),
                                            Height = Application.GetMinRealAverage(112),
                                            Gravity = Gravity.Center,
                                            Y = btnWinds.Bottom + Application.GetRealHeight(10),
                                            UnSelectedImagePath = "AC/ACAuto.png",
                                        };
                                        acWind.AddChidren(btnWindIcon);

                                        Button btnWindModeText = new Button() {
                                            Width = Application.GetRealWidth(200),
                                            Height = Application.GetRealHeight(50),
                                            Text = WindModelList[0],
                                            Gravity = Gravity.Top,
                                            Y = btnWindIcon.Bottom - Application.GetRealHeight(15),
                                        };
                                        acWind.AddChidren(btnWindModeText);

                                        Button btnACWindRight = new Button() {
                                            Width = Application.GetMinRealAverage(129),
                                            Height = Application.GetMinRealAverage(129),
                                            X = btnACModeRight.X,
                                            Gravity = Gravity.CenterLeft,
                                            UnSelectedImagePath = "AC/ACRight.png",
                                            SelectedImagePath = "AC/ACRightSelected.png",
                                        };
                                        btnACWindLeft.MouseDownEventHandler += (sender, e) => {
                                            btnACWindLeft.IsSelected = true;
                                        };
                                        btnACWindLeft.MouseDownEventHandler += (sender, e) => {
                                            btnACWindLeft.IsSelected = true;
                                        };
                                        btnACWindLeft.MouseUpEventHandler += (sender, e) => {
                                            btnACWindLeft.IsSelected = false;
                                            // Fan wraps backward from 0 to 3.
                                            if (acHostBytes[10] == 0x00) {
                                                acHostBytes[10] = 0x03;
                                            } else {
                                                acHostBytes[10]--;
                                            }
                                            UpdataACHostWindIcon(acHostBytes[10], btnWindIcon, btnWindModeText, WindModelList);
                                            Control.ControlBytesSend(Command.SetACMode, infraredBase.SubnetID, infraredBase.DeviceID, acHostBytes, SendCount.Three, null);
                                        };
                                        acWind.AddChidren(btnACWindRight);
                                        btnACWindRight.MouseDownEventHandler += (sender, e) => {
                                            btnACWindRight.IsSelected = true;
                                        };
                                        btnACWindRight.MouseUpEventHandler += (sender, e) => {
                                            btnACWindRight.IsSelected = false;
                                            // Fan wraps forward from 3 to 0.
                                            acHostBytes[10]++;
                                            if (acHostBytes[10] > 3) {
                                                acHostBytes[10] = 0x00;
                                            }
                                            UpdataACHostWindIcon(acHostBytes[10], btnWindIcon, btnWindModeText, WindModelList);
                                            Control.ControlBytesSend(Command.SetACMode, infraredBase.SubnetID, infraredBase.DeviceID, acHostBytes, SendCount.Three, null);
                                        };

                                        Button btnBottomLine = new Button() {
                                            Height = 1,
                                            BackgroundColor = 0xFF2F2F2F,
                                            Y = acWind.Height - 1,
                                        };
                                        acWind.AddChidren(btnBottomLine);
                                    }
                                    break;
                                }


                                RowLayout autoTest = new RowLayout() {
                                    Height = Application.GetRealHeight(90),
                                    Y = Application.GetRealHeight(670),
                                };
                                dialogBody.AddChidren(autoTest);

                                Button btnAutoTestTimeLeft = new Button {
                                    Width = Application.GetRealWidth(158),
                                    UnSelectedImagePath = "AC/DialogTime-.png",
                                    SelectedImagePath = "AC/DialogTime-On.png",
                                };
                                autoTest.AddChidren(btnAutoTestTimeLeft);
                                Button btnAutoTestTime = new Button {
                                    X = btnAutoTestTimeLeft.Right,
                                    Width = Application.GetRealWidth(204),
                                    TextColor = SkinStyle.Current.TextColor1,
                                    BorderWidth = 2,
                                    BorderColor = SkinStyle.Current.Transparent,
                                    Radius = 5,
                                    Text = Language.StringByID(MyInternationalizationString.IntervalTime).Replace("--", textTime.ToString()),
                                };
                                autoTest.AddChidren(btnAutoTestTime);
                                Button btnAutoTestTimeRight = new Button {
                                    Width = Application.GetRealWidth(158),
                                    X = btnAutoTestTime.Right,
                                    UnSelectedImagePath = "AC/DialogTime+.png",
                                    SelectedImagePath = "AC/DialogTime+On.png",
                                };
                                autoTest.AddChidren(btnAutoTestTimeRight);
                                btnAutoTestTimeLeft.MouseDownEventHandler += (sender, e) => {
                                    btnAutoTestTimeLeft.IsSelected = true;
                                };
                                btnAutoTestTimeLeft.MouseUpEventHandler += (sender, e) => {
                                    btnAutoTestTimeLeft.IsSelected = false;
                                    // Interval kept within 1..10 seconds.
                                    if (textTime > 1) {
                                        textTime--;
                                        btnAutoTestTime.Text = Language.StringByID(MyInternationalizationString.IntervalTime).Replace("--", textTime.ToString());
                                    }
                                };
                                btnAutoTestTimeRight.MouseDownEventHandler += (sender, e) => {
                                    btnAutoTestTimeRight.IsSelected = true;
                                };
                                btnAutoTestTimeRight.MouseUpEventHandler += (sender, e) => {
                                    btnAutoTestTimeRight.IsSelected = false;
                                    if (textTime < 10) {
                                        textTime++;
                                        btnAutoTestTime.Text = Language.StringByID(MyInternationalizationString.IntervalTime).Replace("--", textTime.ToString());
                                    }
                                };



                                RowLayout autoTest1 = new RowLayout() {
                                    Height = Application.GetRealHeight(90) - 1,
                                    Y = Application.GetRealHeight(760) + 1,
                                };
                                dialogBody.AddChidren(autoTest1);

                                Button btnAutoTestLeft = new Button {
                                    Width = Application.GetRealWidth(158),
                                    UnSelectedImagePath = "AC/ACDialogRegresses.png",
                                    SelectedImagePath = "AC/ACDialogRegressesOn.png",
                                };
                                autoTest1.AddChidren(btnAutoTestLeft);
                                Button btnAutoTest = new Button {
                                    X = btnAutoTestLeft.Right,
                                    Width = Application.GetRealWidth(204),
                                    Tag = i,
                                    TextColor = SkinStyle.Current.TextColor1,
                                    BorderWidth = 2,
                                    BorderColor = SkinStyle.Current.Transparent,
                                    Radius = 5,
                                    TextID = MyInternationalizationString.AutoTest,
                                };
                                autoTest1.AddChidren(btnAutoTest);
                                Button btnAutoTestRight = new Button {
                                    Width = Application.GetRealWidth(158),
                                    X = btnAutoTest.Right,
                                    UnSelectedImagePath = "AC/ACDialogForward.png",
                                    SelectedImagePath = "AC/ACDialogForwardOn.png",
                                };
                                autoTest1.AddChidren(btnAutoTestRight);

                                btnAutoTestLeft.MouseDownEventHandler += (sender, e) => {
                                    btnAutoTestLeft.IsSelected = true;
                                };
                                btnAutoTestRight.MouseDownEventHandler += (sender, e) => {
                                    btnAutoTestRight.IsSelected = true;
                                };
                                btnAutoTestLeft.MouseUpEventHandler += (sender, e) => {
                                    btnAutoTestLeft.IsSelected = false;
                                    // At the first code there is nothing earlier to try.
                                    if (infraredDataIndex < 1) {
                                        return;
                                    }
                                    Task.Run(() => {
                                        try {
                                            Application.RunOnMainThread(() => {
                                                MainPage.Loading.Start();
                                            });

                                            infraredDataIndex--;
                                            infraredString = infraredDataList[infraredDataIndex];
                                            iCode = infraredString.Split('_')[2];
                                            byteICode = iCode.Substring(0, iCode.IndexOf("}")).Replace("{", "").Trim().Split(',');
                                            Utlis.WriteLine(iCode);
                                            hByte = Convert.ToByte(Convert.ToInt32(infraredString.Split('_')[1].Trim()) / 256);
                                            lByte = Convert.ToByte(Convert.ToInt32(infraredString.Split('_')[1].Trim()) % 256);
                                            InfraredTypeCode = Convert.ToByte(infraredString.Split('_')[0]);//(1:投影仪，2：风扇，3，机顶盒，4：DVD,5:电视机,6:空调,7:IPTV)


                                            updateInfraredBytes[0] = TestByteIndex;
                                            updateInfraredBytes[1] = 0x00;
                                            updateInfraredBytes[2] = Convert.ToByte((InfraredTypeCode - 1));
                                            updateInfraredBytes[3] = hByte;
                                            updateInfraredBytes[4] = lByte;
                                            updateInfraredBytes[5] = Convert.ToByte(byteICode.Length);

                                            // Each step uploads the new candidate to the test slot
                                            // and then fires a key, so the user can see whether
                                            // the device reacts.
                                            UpdataInfrared(updateInfraredBytes, byteICode);

                                            if (InfraredTypeCode == 6) {
                                                // For AC, a fixed power-on state frame is sent as
                                                // the test signal instead of a key.
                                                Control.ControlBytesSendHasReturn(Command.SetACMode, infraredBase.SubnetID, infraredBase.DeviceID, new byte[] { 0x81, 0x00, 0x00, 0x10, 0x10, 0x10, 0x10, 0x10, 0x01, 0x00, 0x00, 0x10, 0x00 });
                                            } else {
                                                int voiceValue = new Random().Next(0, 255);
                                                Control.ControlBytesSend(
                                                       Command.InfraredControl,
                                                       infraredBase.SubnetID,
                                                       infraredBase.DeviceID,
                                                       new byte[] {
                                                            Convert.ToByte(infraredBase.Port),
                                                            TestByteIndex,
                                                            textByte,
                                                            0x00,
                                                            0x00,
                                                            Convert.ToByte(voiceValue)
                                                       }, SendCount.Three, null);
                                            }
                                            Application.RunOnMainThread(() => {
                                                btnBrandName.Text = btnInfraredCode.Text;

                                                infraredName = btnBrandData_Tag.ToString().Split('_')[nameNum] + "  " + (infraredDataIndex + 1);
                                                modelData = btnBrandData_Tag.ToString();
                                                if (modelData.Split(',')[(infraredDataIndex + 1)].Contains("%")) {
                                                    infraredName = modelData.Split(',')[(infraredDataIndex + 1)].Replace('%', ';').Trim();
                                                }

                                                btnInfraredName_Dialog.Text = infraredName;
                                            });
                                        } catch (Exception ex) {
                                            Utlis.WriteLine(ex.Message);
                                        } finally {
                                            Application.RunOnMainThread(() => {
                                                MainPage.Loading.Hide();
                                            });
                                        }
                                    });
                                };
                                btnAutoTestRight.MouseUpEventHandler += (sender, e) => {
                                    btnAutoTestRight.IsSelected = false;
                                    // At the last slot there is nothing further to try.
                                    if (infraredDataIndex >= infraredDataList.Length - 1) {
                                        return;
                                    }
                                    Task.Run(() => {
                                        try {
                                        Application.RunOnMainThread(() => {
                                            MainPage.Loading.Start();
                                        });

                                        infraredDataIndex++;
                                        infraredString = infraredDataList[infraredDataIndex];
                                        iCode = infraredString.Split('_')[2];
                                        byteICode = iCode.Substring(0, iCode.IndexOf("}")).Replace("{", "").Trim().Split(',');
                                        Utlis.WriteLine(iCode);
                                        hByte = Convert.ToByte(Convert.ToInt32(infraredString.Split('_')[1].Trim()) / 256);
                                        lByte = Convert.ToByte(Convert.ToInt32(infraredString.Split('_')[1].Trim()) % 256);
                                        InfraredTypeCode = Convert.ToByte(infraredString.Split('_')[0]);//(1:投影仪，2：风扇，3，机顶盒，4：DVD,5:电视机,6:空调,7:IPTV)


                                        updateInfraredBytes[0] = TestByteIndex;
                                        updateInfraredBytes[1] = 0x00;
                                        updateInfraredBytes[2] = Convert.ToByte((InfraredTypeCode - 1));
                                        updateInfraredBytes[3] = hByte;
                                        updateInfraredBytes[4] = lByte;
                                        updateInfraredBytes[5] = Convert.ToByte(byteICode.Length);

                                        UpdataInfrared(updateInfraredBytes, byteICode);

                                        if (InfraredTypeCode == 6) {
                                            Control.ControlBytesSendHasReturn(Command.SetACMode, infraredBase.SubnetID, infraredBase.DeviceID, new byte[] { 0x81, 0x00, 0x00, 0x10, 0x10, 0x10, 0x10, 0x10, 0x01, 0x00, 0x00, 0x10, 0x00 });
                                        } else {
                                            int voiceValue = new Random().Next(0, 255);
                                            Control.ControlBytesSend(
                                                   Command.InfraredControl,
                                                   infraredBase.SubnetID,
                                                   infraredBase.DeviceID,
                                                   new byte[] {
                                                        Convert.ToByte(infraredBase.Port),
                                                        TestByteIndex,
                                                        textByte,
                                                        0x00,
                                                        0x00,
                                                        Convert.ToByte(voiceValue)
                                                   }, SendCount.Three, null);
                                        }
                                        Application.RunOnMainThread(() => {
                                            btnBrandName.Text = btnInfraredCode.Text;

                                            infraredName = btnBrandData_Tag.ToString().Split('_')[nameNum] + "  " + (infraredDataIndex + 1);
                                            modelData = btnBrandData_Tag.ToString();
                                            if (modelData.Split(',')[(infraredDataIndex + 1)].Contains("%")) {
                                                infraredName = modelData.Split(',')[(infraredDataIndex + 1)].Replace('%', ';').Trim();
                                            }

                                            btnInfraredName_Dialog.Text = infraredName;
                                            MainPage.Loading.Hide();
                                        });
                                        } catch (Exception ex) {
                                            Utlis.WriteLine(ex.Message);
                                        } finally {
                                            Application.RunOnMainThread(() => {
                                                MainPage.Loading.Hide();
                                            });
                                        }
                                    });
                                };
                                btnAutoTest.MouseUpEventHandler += (sender, e) => {
                                    // The button toggles. While selected, a background loop steps
                                    // through codes; clearing IsSelected (here, by Close or by
                                    // Save) ends the loop after its current sleep.
                                    if (!btnAutoTest.IsSelected) {
                                        btnAutoTest.IsSelected = true;
                                        btnAutoTest.TextColor = SkinStyle.Current.SelectedColor;
                                        btnAutoTest.BorderColor = SkinStyle.Current.SelectedColor;
                                        Task.Run(() => {
                                            try {
                                            while (btnAutoTest.IsSelected) {
                                                Application.RunOnMainThread(() => {
                                                    MainPage.Loading.Start();
                                                });

                                                infraredDataIndex++;
                                                // Past the last slot the loop is stopped through the
                                                // UI thread.
                                                if (infraredDataIndex >= infraredDataList.Length) {
                                                    Application.RunOnMainThread(() => {
                                                        btnAutoTest.IsSelected = false;
                                                        MainPage.Loading.Hide();
                                                    });
                                                }
                                                infraredString = infraredDataList[infraredDataIndex];
                                                iCode = infraredString.Split('_')[2];
                                                byteICode = iCode.Substring(0, iCode.IndexOf("}")).Replace("{", "").Trim().Split(',');
                                                Utlis.WriteLine(iCode);
                                                hByte = Convert.ToByte(Convert.ToInt32(infraredString.Split('_')[1].Trim()) / 256);
                                                lByte = Convert.ToByte(Convert.ToInt32(infraredString.Split('_')[1].Trim()) % 256);
                                                InfraredTypeCode = Convert.ToByte(infraredString.Split('_')[0]);


                                                updateInfraredBytes[0] = TestByteIndex;
                                                updateInfraredBytes[1] = 0x00;
                                                updateInfraredBytes[2] = Convert.ToByte((InfraredTypeCode - 1));
                                                updateInfraredBytes[3] = hByte;
                                                updateInfraredBytes[4] = lByte;
                                                updateInfraredBytes[5] = Convert.ToByte(byteICode.Length);

                                                UpdataInfrared(updateInfraredBytes, byteICode);

                                                if (InfraredTypeCode == 6) {
                                                    Control.ControlBytesSendHasReturn(Command.SetACMode, infraredBase.SubnetID, infraredBase.DeviceID, new byte[] { 0x81, 0x00, 0x00, 0x10, 0x10, 0x10, 0x10, 0x10, 0x01, 0x00, 0x00, 0x10, 0x00 });
                                                } else {
                                                    int voiceValue = new Random().Next(0, 255);
                                                    Control.ControlBytesSend(
                                                           Command.InfraredControl,
                                                           infraredBase.SubnetID,
                                                           infraredBase.DeviceID,
                                                           new byte[] {
                                                                Convert.ToByte(infraredBase.Port),
                                                                TestByteIndex,
                                                                textByte,
                                                                0x00,
                                                                0x00,
                                                                Convert.ToByte(voiceValue)
                                                           }, SendCount.Three, null);
                                                }

                                                Application.RunOnMainThread(() => {
                                                    btnBrandName.Text = btnInfraredCode.Text;

                                                    // Labels here use infraredDataIndex directly,
                                                    // without the +1 used elsewhere.
                                                    infraredName = btnBrandData_Tag.ToString().Split('_')[nameNum] + "  " + infraredDataIndex;
                                                    modelData = btnBrandData_Tag.ToString();
                                                    if (modelData.Split(',')[infraredDataIndex].Contains("%")) {
                                                        infraredName = modelData.Split(',')[infraredDataIndex].Replace('%', ';').Trim();
                                                    }

                                                    btnInfraredName_Dialog.Text = infraredName;
                                                    MainPage.Loading.Hide();
                                                });

                                                // Waits the chosen interval between candidates so
                                                // the user can watch the appliance.
                                                Thread.Sleep(textTime * 1000);
                                            }
                                            } catch (Exception ex) {
                                                Utlis.WriteLine(ex.Message);
                                            } finally {
                                                Application.RunOnMainThread(() => {
                                                    MainPage.Loading.Hide();
                                                });
                                            }
                                        });
                                    } else {
                                        btnAutoTest.IsSelected = false;
                                        btnAutoTest.TextColor = SkinStyle.Current.TextColor1;
                                        btnAutoTest.BorderColor = SkinStyle.Current.Transparent;
                                    }
                                };

                                FrameLayout dialogBottomBar = new FrameLayout {
                                    Height = Application.GetRealHeight(90),
                                    BackgroundColor = SkinStyle.Current.ViewColor,
                                    Y = Application.GetRealHeight(850),
                                };
                                dialogBody.AddChidren(dialogBottomBar);
                                Button close = new Button {
                                    Width = Application.GetRealWidth(258),
                                    TextID = MyInternationalizationString.Close,
                                    TextAlignment = TextAlignment.Center,
                                    TextColor = SkinStyle.Current.TextColor1,
                                };
                                dialogBottomBar.AddChidren(close);
                                close.MouseUpEventHandler += (sender, e) => {
                                    // Clearing the selection lets the auto-test loop exit after
                                    // its current sleep.
                                    btnAutoTest.IsSelected = false;
                                    dialog.Close();
                                };
                                Button btnFristLine = new Button {
                                    Width = Application.GetRealWidth(4),
                                    BackgroundColor = SkinStyle.Current.White20Transparent,
                                    X = close.Right,
                                    Y = close.Y,
                                };
                                dialogBottomBar.AddChidren(btnFristLine);
                                Button sure = new Button {
                                    Width = Application.GetRealWidth(258),
                                    X = btnFristLine.Right,
                                    TextID = MyInternationalizationString.SAVE,
                                    TextAlignment = TextAlignment.Center,
                                    BackgroundColor = SkinStyle.Current.ViewColor,
                                };
                                dialogBottomBar.AddChidren(sure);



                                sure.MouseUpEventHandler += (sender, e) => {
                                    //保存遥控器类型
                                    if (InfraredTypeCode == 5) {
                                        infraredBase.DeviceTextID = MyInternationalizationString.TV;
                                        infraredBase.InfraredType = InfraredType.TV;
                                    }
                                    if (InfraredTypeCode == 3) {
                                        infraredBase.DeviceTextID = MyInternationalizationString.STB;
                                        infraredBase.InfraredType = InfraredType.STB;
                                    }
                                    // The last uploaded code is written again, this time to the
                                    // channel's own LoopID slot instead of the test slot. This
                                    // step is what makes the choice persist on the controller.
                                    updateInfraredBytes[0] = infraredBase.LoopID;
                                    // Auto-test is stopped first, so it cannot overwrite the
                                    // header while the save is in progress.
                                    btnAutoTest.IsSelected = false;
                                    UpdataInfrared(updateInfraredBytes, byteICode);
                                    FileUtils.SaveEquipmentMessage(infraredBase, infraredBase.LoopID.ToString());
                                    dialog.Close();
                                };
                                dialog.Show();

                            });
                        });
                    };
                }
            }
        }
        /// <summary>
        /// Sends the header, then the code body. The result reflects only whether the header got a
        /// reply; body sends are not checked, and any exception is swallowed and still returns the
        /// current result.
        /// </summary>
        private static bool UpdataInfrared(byte[] sendBytes, string[] byteICode) {
            bool isSucceed = true;
            try {
                Application.RunOnMainThread(() => { MainPage.Loading.Start(); });
                if (Control.ControlBytesSendHasReturn(Command.UpLoadInfrared, infraredBase.SubnetID, infraredBase.DeviceID, sendBytes) == null) {
                    isSucceed = false;
                }
                // Bodies longer than 64 entries go out in 0x42-byte frames: 0x19, then the frame
                // number from 1, then the next 64 entries parsed as hex (the last frame padded
                // with zeros). A frame is sent when k reaches its last byte, 0x41.
                if (byteICode.Length > 0x40) {
                    byte[] sendICodeBytes_Longer = new byte[0x42];
                    sendICodeBytes_Longer[0] = 0x19;
                    for (int i = 1; i <= (byteICode.Length + 0x3F) / 0x40; i++) {
                        sendICodeBytes_Longer[1] = (byte)i;
                        for (int k = 2; k < 0x42; k++) {
                            int n = (i - 1) * 0x40 + k - 2;
                            sendICodeBytes_Longer[k] = n < byteICode.Length ? Convert.ToByte(byteICode[n], 16) : (byte)0;
                            if (k == 0x41) {
                                Control.ControlBytesSendHasReturn(Command.UpLoadInfrared, infraredBase.SubnetID, infraredBase.DeviceID, sendICodeBytes_Longer);
                            }
                        }
                    }
                } else {
                    // Short bodies go in one frame: slot byte, 0x01, then each entry parsed as
                    // hex. For example, "1A,2B" becomes [slot, 1, 0x1A, 0x2B].
                    byte[] sendICodeBytes = new byte[2 + byteICode.Length];
                    sendICodeBytes[0] = sendBytes[0];
                    sendICodeBytes[1] = 0x01;
                    for (int i = 0; i < byteICode.Length; i++) {
                        sendICodeBytes[i + 2] = Convert.ToByte(byteICode[i], 16);
                    }

                    Control.ControlBytesSendHasReturn(Command.UpLoadInfrared, infraredBase.SubnetID, infraredBase.DeviceID, sendICodeBytes);
                }

            } catch (Exception) {
            } finally {
                Application.RunOnMainThread(() => { MainPage.Loading.Hide(); });
            }

            return isSucceed;
        }
        /// <summary>
        /// Maps AC mode byte 0..4 to an icon and to the label at the same index of modeList. Other
        /// values leave both unchanged.
        /// </summary>
        private void UpdataACHostModeIcon(byte modeByte, Button btn, Button btn2, List<string> modeList) {
            switch (modeByte) {
                case 0x00:
                btn.UnSelectedImagePath = "AC/ACRefrigeration.png";
                btn2.Text = modeList[0];
                break;
                case 0x01:
                btn.UnSelectedImagePath = "AC/ACDehumidification.png";
                btn2.Text = modeList[1];
                break;
                case 0x02:
                btn.UnSelectedImagePath = "AC/ ACAuto.png";
                btn2.Text = modeList[2];
                break;
                case 0x03:
                btn.UnSelectedImagePath = "AC/ACAuto.png";
                btn2.Text = modeList[3];
                break;
                case 0x04:
                btn.UnSelectedImagePath = "AC/ACDehumidification.png";
                btn2.Text = modeList[4];
                break;
            }
        }

        /// <summary>
        /// Maps AC fan byte 0..3 to an icon and a label. Other values leave both unchanged.
        /// </summary>
        private void UpdataACHostWindIcon(byte windByte, Button btn, Button btn2, List<string> windModelList) {
            switch (windByte) {
                case 0x00:
                btn.UnSelectedImagePath = "AC/ACAuto.png";
                btn2.Text = windModelList[0];
                break;
                case 0x03:
                btn.UnSelectedImagePath = "AC/ACLowWind.png";
                btn2.Text = windModelList[3];
                break;
                case 0x02:
                btn.UnSelectedImagePath = "AC/ACStroke.png";
                btn2.Text = windModelList[2];
                break;
                case 0x01:
                btn.UnSelectedImagePath = "AC/ACHighWind.png";
                btn2.Text = windModelList[1];
                break;
            }
        }
    }
}
