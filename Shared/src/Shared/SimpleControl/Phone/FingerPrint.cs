/*
 * Shows a paged list of the fingerprint users stored in a door lock: ten pages of ten slots, with
 * per-row edit and scene buttons and a refresh button. The lock's fingerprintList is the shared
 * cache, indexed by page * 10 + row. readHistory pads the cache and fills the current page in the
 * background with one remark-read command per slot. showPage rebuilds that page's scroll view from
 * the cache. First open, page swipes and refresh all go through readHistory when a read is needed,
 * and redraw through its callback, which runs only if that page is still shown. Editing a remark
 * sends the new text to the lock; an accepted reply updates the row, the cache and the saved
 * equipment file.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// 指纹模块页面
    /// </summary>
    public class FingerPrint : Dialog
    {
        /// <summary>
        /// Shared with the edit dialog and the scene page; its fingerprintList holds one entry per
        /// slot.
        /// </summary>
        private DoorLock doorLock;
        /// <summary>
        /// Holds ten scroll views, where child N is page N, so slot indexes run from 0 to 99.
        /// </summary>
        private PageLayout bodyView;
        /// <summary>
        /// Current page, set at construction and on each PageChange; readHistory compares it with
        /// its own snapshot to tell whether the user has moved on.
        /// </summary>
        private int pageIndex;
        private string flag;
        public FingerPrint(DoorLock door_lock, int pageIndex = 0)
        {
            doorLock = door_lock;
            // pageIndex is assigned before showUserFingerprint runs, so the first read and draw
            // use the page that was passed.
            this.pageIndex = pageIndex;
            showUserFingerprint();
            BackgroundColor = SkinStyle.Current.MainColor;
        }
        /// <summary>
        /// Reads the remarks for the current page from the lock and then, if that page is still
        /// shown, runs action on the UI thread; the loading spinner stays up until that point.
        /// </summary>
        private void readHistory(Action action)
        {
            // Snapshot of pageIndex taken before the task starts; the slot range and the final
            // check both use it, so a swipe during the read does not change which slots are
            // filled.
            int page = pageIndex;
            Task.Run(() =>
            {
                // The loading indicator is started by posting to the main thread, because the rest
                // of this body runs on a pool thread.
                Application.RunOnMainThread(new Action(() =>
                {
                    MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                }));
                try
                {
                    // Pads the cache with placeholder entries up to page * 10 + 10 so every slot
                    // of the page can be indexed; for example, 5 entries and page 1 grow to 20,
                    // while a list that is already long enough is left as is.
                    for (int i = doorLock.fingerprintList.Count; i < page * 10 + 10; i++)
                    {
                        if (doorLock.fingerprintList.Count - 1 < i)
                        {
                            doorLock.fingerprintList.Add(new DoorLockFingerprintInfo()
                            {
                                fingerprintRemark = "Unknown",
                                fingerprintImage = "DoorLockPic/door_lock_ headshot.png"
                            });
                        }
                    }
                    int invalidTimesTotal = 0;
                    // Reads the page's ten slots in order; each request carries the physics loop
                    // ID, user type 1 and the slot index.
                    for (int i = page * 10; i < page * 10 + 10; i++)
                    {
                        // The slot index is sent as a byte, and the highest slot on the tenth page
                        // is 99.
                        var res = Control.ControlBytesSendHasReturn(Command.ReadDoorLockUseRemark, doorLock.SubnetID, doorLock.DeviceID, new byte[] { doorLock.PhysicsLoopID, 1, (byte)i });
                        if (res == null)
                        {
                            // invalidTimesTotal counts missing replies in a row, and any reply
                            // resets it. Two misses in a row end the page read, and the later
                            // slots keep their earlier or placeholder values.
                            invalidTimesTotal++;
                        }
                        else
                        {
                            invalidTimesTotal = 0;
                            // The remark is the 20 bytes from reply offset 3, decoded as GB2312
                            // with trailing NUL padding removed, so the reply must hold at least
                            // 23 bytes.
                            string remark = CommonPage.MyEncodingGB2312.GetString(res, 3, 20).TrimEnd('\0');
                            doorLock.fingerprintList[i].fingerprintRemark = remark;
                            // A remark containing the fixed marker text is replaced by the
                            // add-fingerprint-user prompt instead of being shown raw.
                            if (remark.Contains("ÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿ"))
                            {
                                doorLock.fingerprintList[i].fingerprintRemark = Language.StringByID(MyInternationalizationString.AddFingerprintUser);
                            }
                            // The user ID shown in the first column comes from reply byte 2, not
                            // from the slot index.
                            doorLock.fingerprintList[i].userFingerprintID = res[2];
                        }
                        if (invalidTimesTotal >= 2)
                        {
                            break;
                        }
                    }
                }
                catch
                {

                }
                finally
                {
                    // Because this runs in finally, the spinner is hidden whether or not a read
                    // throws. For example, reading page 2 and swiping to page 3 before it ends
                    // hides the spinner but skips drawing page 2.
                    Application.RunOnMainThread(new Action(() =>
                    {
                        MainPage.Loading.Hide();
                        if (page == pageIndex)
                        {
                            action();
                        }
                    }));
                }
            });
        }
        /// <summary>
        /// Rebuilds the current page from the cache, with no device traffic; it is called directly
        /// when the cache already covers the page and otherwise through readHistory.
        /// </summary>
        private void showPage()
        {
            //添加显示内容
            // 按照指定索引获取当前显示内容列表
            var verticalScrolViewLayout = bodyView.GetChildren(pageIndex) as VerticalScrolViewLayout;
            // The page's scroll view is emptied and rebuilt each time, so the earlier rows and
            // their handlers are dropped.
            verticalScrolViewLayout.RemoveAll();
            for (int i = 0; i < 10; i++)
            {
                // Indexes the cache directly, so the list needs at least pageIndex * 10 + 10
                // entries before this runs.
                DoorLockFingerprintInfo item = doorLock.fingerprintList[pageIndex * 10 + i];
                // A null slot gets an empty info object so the row can still be drawn.
                if (item == null)
                {
                    item = new DoorLockFingerprintInfo();
                }
                // 包含「指纹编号，指纹头像，指纹名字」的行
                FrameLayout frameLayout = new FrameLayout()
                {
                    Height = Application.GetRealHeight(90),
                    BackgroundColor = SkinStyle.Current.ViewColor,
                };
                verticalScrolViewLayout.AddChidren(frameLayout);
                //指纹编号
                Button btnId = new Button()
                {
                    Width = Application.GetRealWidth(70),
                    Height = LayoutParams.MatchParent,
                    Text = item.userFingerprintID.ToString(),
                    TextAlignment = TextAlignment.Center,
                    X = Application.GetRealWidth(10),
                    TextColor = SkinStyle.Current.TextColor1
                };
                frameLayout.AddChidren(btnId);
                //指纹头像
                Button btnHeadshot = new Button()
                {
                    X = btnId.Right,
                    Gravity = Gravity.CenterVertical,
                    Width = Application.GetRealWidth(0),
                    Height = Application.GetRealHeight(0),
                    UnSelectedImagePath = item.fingerprintImage,
                    Radius = 5
                };
                // The headshot is given zero width and height, so the remark column begins 15
                // units after the ID column.
                frameLayout.AddChidren(btnHeadshot);
                //指纹备注
                Button btnRemarkName = new Button()
                {
                    Width = Application.GetRealWidth(342),
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Left,
                    X = btnHeadshot.Right + Application.GetRealWidth(15),
                    Text = item.fingerprintRemark,
                    TextColor = SkinStyle.Current.TextColor1
                };
                frameLayout.AddChidren(btnRemarkName);
                //修改备注指纹按钮
                Button btnFingerChangeInformation = new Button()
                {
                    X = Application.GetRealWidth(460),
                    Gravity = Gravity.CenterVertical,
                    Width = Application.GetRealWidth(80),
                    Height = Application.GetRealHeight(80),
                    UnSelectedImagePath = "Item/Editor.png",
                    SelectedImagePath = "Item/EditorSelected.png",
                };
                frameLayout.AddChidren(btnFingerChangeInformation);
                // Absolute slot index captured per row for the edit and scene handlers; for
                // example, row 3 on page 2 is slot 23.
                int indexOfClick = pageIndex * 10 + i;
                btnFingerChangeInformation.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    // The slot index is cast to a byte and becomes the user number in the
                    // remark-set request.
                    showSetFingerInfoDialog(btnHeadshot, btnRemarkName, (byte)(indexOfClick));
                };
                //场景
                Button btnScence = new Button()
                {
                    X = btnFingerChangeInformation.Right,
                    Width = Application.GetRealWidth(120),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "DoorLockPic/door_lock_unedit_scene.png",
                    SelectedImagePath = "DoorLockPic/door_lock_edit_scene_on.png",
                };
                frameLayout.AddChidren(btnScence);
                // Sets the scene button from two lock dictionaries that share a key built from
                // "001_", method 1 and the user ID padded to three digits, so user 7 gives
                // "001_001_007". The button is selected only when a scene is found for the stored
                // path and the HaveSceneTargets flag is true.
                void action()
                {
                    bool result = false;
                    doorLock.HaveSceneTargets.TryGetValue("001_" + 1.ToString("000") + "_" + doorLock.fingerprintList[indexOfClick].userFingerprintID.ToString("000"), out result);
                    string str = null;
                    doorLock.DictionaryList.TryGetValue("001_" + 1.ToString("000") + "_" + doorLock.fingerprintList[indexOfClick].userFingerprintID.ToString("000"), out str);
                    if (Scene.GetSceneByFilePath(str) == null)
                    {
                        btnScence.IsSelected = false;
                        return;
                    }
                    if (result)
                    {
                        btnScence.IsSelected = true;
                    }
                    else
                    {
                        btnScence.IsSelected = false;
                    }
                }
                // Runs once to set the initial state, and the same local function is handed to the
                // scene page as its Action.
                action();
                btnScence.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    // Before the scene page opens, the lock it receives is given this slot's user
                    // ID, remark and method 1.
                    doorLock.doorLockSceneTargetsUserID = doorLock.fingerprintList[indexOfClick].userFingerprintID;
                    doorLock.doorLockSceneRemark = doorLock.fingerprintList[indexOfClick].fingerprintRemark;
                    doorLock.doorLockSceneTargetsMethod = 1;
                    FingerprintAndProximityScene fingerprintAndProximityScene = new FingerprintAndProximityScene(doorLock) { Action = action };
                    fingerprintAndProximityScene.Show();
                };
                //分割线
                Button line = new Button()
                {
                    Y = Application.GetRealHeight(90) - 1,
                    Height = 1,
                    BackgroundColor = SkinStyle.Current.TitileView
                };
                // The divider is left off the tenth row, the last one on the page.
                if (i < 9)
                {
                    frameLayout.AddChidren(line);
                }
            }
        }
        /// <summary>
        /// Builds the title bar, the ten-page body and the refresh strip, then starts the first
        /// read or draw for pageIndex.
        /// </summary>
        private void showUserFingerprint()
        {
            FrameLayout titileLayout = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            AddChidren(titileLayout);
            Button btnTitle = new Button()
            {
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.UneditFingerprint,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19
            };
            titileLayout.AddChidren(btnTitle);
            Button btnLogo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.CenterVertical
            };
            titileLayout.AddChidren(btnLogo);
            Button btnBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.CenterVertical
            };
            titileLayout.AddChidren(btnBack);
            // Back closes this dialog.
            btnBack.MouseUpEventHandler += (object sender, MouseEventArgs e) => { Close(); };
            // body内容--PageLayout
            bodyView = new PageLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - 100),
                BackgroundColor = SkinStyle.Current.ViewColor,
                Y = titileLayout.Bottom,
            };
            // The body height is the design height less 126 and 100, leaving room for the 36-unit
            // offset and the title bar above it and the 100-unit refresh strip below it.
            AddChidren(bodyView);
            for (int i = 0; i < 10; i++)
            {
                bodyView.AddChidren(new VerticalScrolViewLayout()
                {
                    Height = Application.GetRealHeight(Application.DesignHeight - 126 - 100),
                    BackgroundColor = SkinStyle.Current.TitileView
                });
            }
            // The starting page is set before the PageChange handler is attached; the first read
            // or draw for it is started explicitly below.
            bodyView.PageIndex = pageIndex;
            bodyView.PageChange += (PageLayout s, int i) =>
            {
                pageIndex = i;
                // On a swipe, the page is read from the lock only when the cache holds fewer than
                // page * 10 + 9 entries; for example, moving to page 2 with 25 entries reads,
                // while with 30 it redraws from the cache.
                if (doorLock.fingerprintList.Count < pageIndex * 10 + 9)
                {
                    readHistory(new Action(() =>
                    {
                        showPage();
                    }));
                }
                else
                {
                    showPage();
                }
            };
            // On first open, a list that does not reach the end of the requested page means that
            // page has not been filled, so it is read from the lock.
            if (doorLock.fingerprintList.Count == 0 || doorLock.fingerprintList.Count < pageIndex * 10 + 10)
            {
                readHistory(new Action(() =>
                {
                    showPage();
                }));
            }
            else
            {
                showPage();
            }
            //刷新按钮
            FrameLayout refreshLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(90),
                Y = Application.GetRealHeight(Application.DesignHeight - 100)
            };
            // The refresh strip occupies the last 100 design units, just below the page view.
            AddChidren(refreshLayout);
            Button btnLine0 = new Button()
            {
                Height = Application.GetRealHeight(1),
                BackgroundColor = SkinStyle.Current.TitileView
            };
            refreshLayout.AddChidren(btnLine0);
            Button btnRefresh = new Button()
            {
                Y = btnLine0.Bottom,
                Height = Application.GetRealHeight(97),
                TextID = MyInternationalizationString.ReFresh,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 15
            };
            refreshLayout.AddChidren(btnRefresh);
            // Refresh rereads the current page from the lock even when the cache already covers
            // it, then redraws it.
            btnRefresh.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                readHistory(new Action(() =>
                {
                    showPage();
                }));
            };
        }
        /// <summary>
        /// 编辑该指纹对应用户
        /// </summary>
        /// <param name="btnHeadshot"></param>
        /// <param name="btnRemarkName"></param>
        /// <param name="indexOfClick"></param>
        private void showSetFingerInfoDialog(Button btnHeadshot, Button btnRemarkName, byte indexOfClick)
        {
            // Modal editor for one slot's remark, prefilled with the row's current text after
            // trimming.
            Dialog dialog = new Dialog();
            FrameLayout middleLayout = new FrameLayout()
            {
                BackgroundColor = SkinStyle.Current.DialogColor,
                Width = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(350),
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                Gravity = Gravity.CenterHorizontal
            };
            dialog.AddChidren(middleLayout);
            Button btnTitle = new Button()
            {
                Width = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(80),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                TextID = MyInternationalizationString.ChangeInformation,
                TextAlignment = TextAlignment.Center,
                Gravity = Gravity.Center,
                TextColor = SkinStyle.Current.DialogTextColor
            };
            middleLayout.AddChidren(btnTitle);
            Button btnUserName = new Button()
            {
                Gravity = Gravity.Center,
                Y = Application.GetRealHeight(80),
                Width = Application.GetRealWidth(450),
                Height = Application.GetRealHeight(60),
                TextID = MyInternationalizationString.Remark,
                TextAlignment = TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor
            };
            middleLayout.AddChidren(btnUserName);
            EditText etRemarkBox = new EditText()
            {
                Gravity = Gravity.Center,
                Y = btnUserName.Bottom + Application.GetRealHeight(10),
                Width = Application.GetRealWidth(450),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.Left,
                Radius = 2,
                BorderWidth = 1,
                BorderColor = SkinStyle.Current.ButtonColor,
                TextColor = SkinStyle.Current.TextColor,
                Text = btnRemarkName.Text.Trim()
            };
            middleLayout.AddChidren(etRemarkBox);
            FrameLayout confirmOrcancelLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                Y = middleLayout.Height - Application.GetRealHeight(90),
            };
            middleLayout.AddChidren(confirmOrcancelLayout);
            Button btnCancel = new Button()
            {
                Width = Application.GetRealWidth(119),
                Height = LayoutParams.MatchParent,
                UnSelectedImagePath = "Item/PositioningDialogBack.png",
                SelectedImagePath = "Item/PositioningDialogBack.png",

            };
            confirmOrcancelLayout.AddChidren(btnCancel);
            btnCancel.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
            {
                dialog.Close();
            };
            Button segmentationLine = new Button()
            {
                Width = 1,
                Height = LayoutParams.MatchParent,
                BackgroundColor = SkinStyle.Current.White20Transparent,
                X = btnCancel.Right
            };
            confirmOrcancelLayout.AddChidren(segmentationLine);
            Button btnOK = new Button()
            {
                Width = Application.GetRealWidth(400),
                Height = LayoutParams.MatchParent,
                X = segmentationLine.Right,
                TextID = MyInternationalizationString.SAVE,
                TextAlignment = TextAlignment.Center,
                Radius = 1,
                TextColor = SkinStyle.Current.DialogTextColor
            };
            confirmOrcancelLayout.AddChidren(btnOK);
            btnOK.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
            {
                // A remark that is empty after trimming is rejected with a tip, and nothing is
                // sent.
                if (string.IsNullOrEmpty(etRemarkBox.Text.Trim()))
                {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.RemarkIsEmpty), Language.StringByID(MyInternationalizationString.Close)).Show();
                    return;
                }
                MainPage.Loading.Start("Saving.....");
                // The trimmed text is encoded as GB2312 on the UI thread, and the task below sends
                // those bytes.
                byte[] remarkBytes = CommonPage.MyEncodingGB2312.GetBytes(etRemarkBox.Text.Trim());
                Task.Run(() =>
                {
                    bool isSuccess = false;
                    try
                    {
                        // 设置备注 = 门锁信息 + 用户类型 + 设置用户编号 + 20字节备注Byte[]
                        byte[] request = new byte[1 + 1 + 1 + 20];
                        request[0] = doorLock.PhysicsLoopID;
                        // Byte 1 is user type 1, the same value the read uses, and byte 2 is the
                        // slot index from the row.
                        request[1] = 1;
                        request[2] = indexOfClick;
                        // At most 20 remark bytes are copied; longer text is cut at 20 and shorter
                        // text leaves the rest zero, so a 6-byte remark fills offsets 3 to 8.
                        Array.Copy(remarkBytes, 0, request, 3, remarkBytes.Length < 20 ? remarkBytes.Length : 20);
                        byte[] response = Control.ControlBytesSendHasReturn(Command.SetDoorLockUseRemark, doorLock.SubnetID, doorLock.DeviceID, request);
                        // Only a reply whose first byte is 248 counts as success; a null or any
                        // other reply shows the device-offline tip.
                        if (response != null && response[0] == 248)
                        {
                            isSuccess = true;
                        }
                        else
                        {
                            Application.RunOnMainThread(new Action(() =>
                            {
                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                            }));
                            isSuccess = false;
                        }
                    }
                    catch { }
                    finally
                    {
                        // The dialog closes in every case, while the row text, the cached remark
                        // and headshot path, and the saved file change only on success.
                        Application.RunOnMainThread(new Action(() =>
                        {
                            MainPage.Loading.Hide();
                            if (isSuccess)
                            {
                                btnRemarkName.Text = etRemarkBox.Text;
                                doorLock.fingerprintList[indexOfClick].fingerprintRemark = etRemarkBox.Text;
                                doorLock.fingerprintList[indexOfClick].fingerprintImage = btnHeadshot.UnSelectedImagePath;
                                // The equipment file is saved under the physics loop ID after the
                                // cache has been updated.
                                IO.FileUtils.SaveEquipmentMessage(doorLock, doorLock.PhysicsLoopID.ToString());
                            }
                            dialog.Close();
                        }));
                    }
                });
            };
            dialog.Show();
        }
    }
}
