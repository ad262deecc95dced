/*
 * Shows a door lock's proximity-card users as a paged list, reads each card's ID and remark from
 * the lock, and lets the user rename a card and choose its picture. The constructor builds a title
 * bar, a PageLayout with ten pages (six when doorLock.isDoorLockConverter) and a refresh bar. Page
 * changes, the first display and refresh all call readHistory, which queries the lock on a worker
 * thread and then runs showPage on the main thread. doorLock.proximityCarList is the shared cache:
 * readHistory pads and fills it, showPage reads it by page * 10 + row, and showDialog writes an
 * edited remark to the lock and then into the list and the saved equipment file.
 */
using System;
using System.Threading.Tasks;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Full-screen dialog for one door lock. Rows are indexed globally as pageIndex * 10 + row, so
    /// page 2, row 3 is list entry 23 and card slot 23 on the lock.
    /// </summary>
    public class ProximityCard : Dialog
    {
        /// <summary>
        /// Supplies the device address (SubnetID, DeviceID, PhysicsLoopID) for every command. It
        /// also holds proximityCarList, the cache of card rows that outlives this dialog, so a
        /// later instance can show pages without reading them again.
        /// </summary>
        private DoorLock doorLock;

        /// <summary>
        /// Holds one VerticalScrolViewLayout child per page; showPage finds the current page by
        /// pageIndex with GetChildren.
        /// </summary>
        private PageLayout bodyView;

        /// <summary>
        /// The page currently on screen. PageChange writes it on the main thread, and readHistory
        /// compares it with the page it captured, so a finished read only redraws if the user has
        /// not swiped away.
        /// </summary>
        private int pageIndex;

        /// <summary>
        /// Tick-based name of the last photo request. The camera callbacks read this field when
        /// they complete, so the preview uses whatever name the most recent request set.
        /// </summary>
        private string flag;

        /// <summary>
        /// pageIndex is assigned before the layout is built, so the first read and draw use the
        /// page that was passed.
        /// </summary>
        public ProximityCard(DoorLock door_lock, int pageIndex = 0)
        {
            doorLock = door_lock;
            this.pageIndex = pageIndex;
            showUserProximitycard();
            BackgroundColor = SkinStyle.Current.MainColor;
        }
        /// <summary>
        /// 优先读同一页面的使用记录
        /// </summary>
        /// <param name="action"></param>
        private void readHistory(Action action)
        {
            // Captured once so the reads and the final check work on the page that asked, even if
            // pageIndex changes while the worker runs.
            int page = pageIndex;
            // Each ControlBytesSendHasReturn call waits for its reply, so the whole loop runs on a
            // worker thread and every UI call is sent back with RunOnMainThread.
            Task.Run(() => {
                Application.RunOnMainThread(() =>
                {
                    MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                });
                try
                {
                    //查看使用历史
                    int ReadCnt = 10;
                    // ReadCnt only limits how far the list is padded: normally to the end of the
                    // page (page * 10 + 10), but for a converter lock on page 6 only up to 66.
                    if (doorLock.isDoorLockConverter && page == 6)
                        ReadCnt = 6;
                    // Pads proximityCarList with "Unknown" placeholders from its current length up
                    // to that bound, so showPage can index every row; existing entries are kept.
                    // For example, with 12 entries and page 2, entries 12..29 are added.
                    for (int i = doorLock.proximityCarList.Count; i < page * 10 + ReadCnt; i++)
                    {
                        if (doorLock.proximityCarList.Count - 1 < i)
                        {
                            doorLock.proximityCarList.Add(new DoorLockProximityCardInfo
                            {
                                proximityCardRemark = "Unknown",
                                proximityCardImage = "DoorLockPic/door_lock_ headshot.png"
                            });
                        }
                    }
                    //2020年9月16日 优化 读卡记录中断时，若超过2次后不在读取
                    int ErrorCount = 0;
                    // Queries the ten slots of the page one by one. The payload is the loop ID,
                    // the value 3 (also used as the scene method further down) and the slot number
                    // k.
                    for (int k = page * 10; k < page * 10 + 10; k++)
                    {
                        byte[] result = Control.ControlBytesSendHasReturn(Command.ReadDoorLockUseRemark,
                            doorLock.SubnetID, doorLock.DeviceID, new byte[]
                        {
                        doorLock.PhysicsLoopID,
                        3,
                        (byte)k
                        });
                        // A null result means no reply for this slot, and the entry keeps its
                        // previous or placeholder values.
                        if (result == null)
                        {
                            ErrorCount++;
                        }
                        else
                        {
                            // ErrorCount counts consecutive misses only, so one reply between
                            // failures resets it, while two misses in a row end the page read.
                            ErrorCount = 0;
                            // Reply layout as used here: byte 2 is the card ID and bytes 3..22 are
                            // the remark in GB2312, padded with zero bytes that TrimEnd removes.
                            doorLock.proximityCarList[k].proximityCardRemark = CommonPage.MyEncodingGB2312.GetString(result, 3, 20).TrimEnd('\0');
                            // An empty remark is shown as the localized add-user text.
                            if (doorLock.proximityCarList[k].proximityCardRemark == "")
                                doorLock.proximityCarList[k].proximityCardRemark = Language.StringByID(R.MyInternationalizationString.AddProximityUser);
                            // A remark containing this run of characters is also shown as the
                            // add-user text.
                            if (doorLock.proximityCarList[k].proximityCardRemark.Contains("ÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿ"))
                                doorLock.proximityCarList[k].proximityCardRemark = Language.StringByID(R.MyInternationalizationString.AddProximityUser);
                            doorLock.proximityCarList[k].proximityCardID = result[2];
                        }
                        // For example, if slots 20 and 21 both fail, the loop stops before 22..29,
                        // which keep whatever they held before.
                        if (ErrorCount >= 2) break;
                    }
                }
                catch
                {

                }
                finally
                {
                    // Runs on the main thread whether the read succeeded, failed or threw, so the
                    // loader is always hidden and the page is redrawn if it is still shown.
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                        if (page == pageIndex)
                        {
                            // action is the caller's showPage. It also runs when some or all slots
                            // failed, drawing placeholder or cached values.
                            action();
                        }
                    });
                }
            });
        }
        /// <summary>
        /// 显示界面内容
        /// </summary>
        void showPage()
        {
            // The cast assumes page pageIndex exists and is a scroll view, as built in
            // showUserProximitycard. RemoveAll clears the rows of an earlier draw before
            // rebuilding.
            VerticalScrolViewLayout scrolView = bodyView.GetChildren(pageIndex) as VerticalScrolViewLayout;
            scrolView.RemoveAll();
            // A converter lock shows six rows per page instead of ten.
            int showCount = 10;
            if (doorLock.Type == DeviceType.DoorLockConverter)
                showCount = 6;
            for (int i = 0; i < showCount; i++)
            {
                // Index pageIndex * 10 + i must already exist in the list, which readHistory's
                // padding or an earlier read provides. A null entry is drawn from a fresh, empty
                // info object.
                DoorLockProximityCardInfo cardInfo = doorLock.proximityCarList[pageIndex * 10 + i];
                if (cardInfo == null)
                    cardInfo = new DoorLockProximityCardInfo();
                FrameLayout frameCard = new FrameLayout
                {
                    Height = Application.GetRealHeight(90),
                    BackgroundColor = SkinStyle.Current.ViewColor
                };
                scrolView.AddChidren(frameCard);
                //编号
                Button btnSeverity = new Button
                {
                    Width = Application.GetRealWidth(70),
                    Height = LayoutParams.MatchParent,
                    Text = cardInfo.proximityCardID.ToString(),
                    TextAlignment = TextAlignment.Center,
                    X = Application.GetRealWidth(11),
                    TextColor = SkinStyle.Current.TextColor1
                };
                frameCard.AddChidren(btnSeverity);
                //头像
                Button btnHeadshot = new Button
                {
                    X = btnSeverity.Right + Application.GetRealWidth(5),
                    Gravity = Gravity.CenterVertical | Gravity.Left,
                    Width = Application.GetRealWidth(0),
                    Height = Application.GetRealHeight(0),
                    UnSelectedImagePath = cardInfo.proximityCardImage
                };
                frameCard.AddChidren(btnHeadshot);
                //昵称
                Button btnRemarkName = new Button
                {
                    Width = Application.GetRealWidth(342),
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.CenterVertical | TextAlignment.Left,
                    X = btnHeadshot.Right + Application.GetRealWidth(15),
                    Text = cardInfo.proximityCardRemark,
                    TextColor = SkinStyle.Current.TextColor1
                };
                frameCard.AddChidren(btnRemarkName);
                //编辑按钮
                Button btnEditor = new Button
                {
                    X = Application.GetRealWidth(460),
                    Gravity = Gravity.CenterVertical | Gravity.Left,
                    Width = Application.GetRealWidth(80),
                    Height = Application.GetRealHeight(80),
                    UnSelectedImagePath = "Item/Editor.png",
                    SelectedImagePath = "Item/EditorSelected.png"
                };
                frameCard.AddChidren(btnEditor);
                // Global index of this row, captured per iteration so each handler edits its own
                // slot. It fits in a byte because ten pages of ten rows give at most 99.
                int indexOfClick = pageIndex * 10 + i;
                btnEditor.MouseUpEventHandler += (s, e) => {
                    // showDialog receives this row's headshot and remark buttons, so a successful
                    // save updates the row without redrawing the page.
                    showDialog(btnHeadshot, btnRemarkName, (byte)indexOfClick);
                };
                Button btnScence = new Button
                {
                    X = btnEditor.Right,
                    Gravity = Gravity.CenterVertical | Gravity.Left,
                    Width = Application.GetRealWidth(120),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "DoorLockPic/door_lock_unedit_scene.png",
                    SelectedImagePath = "DoorLockPic/door_lock_edit_scene_on.png"
                };
                frameCard.AddChidren(btnScence);
                // The key is "001_" + "003" + "_" plus the card ID in three digits; for example,
                // card 7 gives "001_003_007". The ID is read from the list each time the check
                // runs, so it follows later reads.
                Action btnSenceCheck = () => {
                    bool bIsBind = false;
                    doorLock.HaveSceneTargets.TryGetValue("001_" + 3.ToString("000") + "_" +
                        doorLock.proximityCarList[indexOfClick].proximityCardID.ToString("000"), out bIsBind);
                    string path = null;
                    doorLock.DictionaryList.TryGetValue("001_" + 3.ToString("000") + "_" +
                        doorLock.proximityCarList[indexOfClick].proximityCardID.ToString("000"), out path);
                    // If no scene is found for the stored path, the button is off whatever
                    // HaveSceneTargets says; otherwise it mirrors the bound flag.
                    if (Scene.GetSceneByFilePath(path) == null)
                    {
                        btnScence.IsSelected = false;
                        return;
                    }
                    if (bIsBind)
                        btnScence.IsSelected = true;
                    else
                        btnScence.IsSelected = false;
                };
                // Sets the scene button's state while the row is being drawn.
                btnSenceCheck();
                btnScence.MouseUpEventHandler += (s, e) => {
                    // These doorLock fields tell the scene page which card (ID, remark and method
                    // 3) it is editing, and they are saved to the equipment file before that page
                    // opens.
                    doorLock.doorLockSceneTargetsUserID = doorLock.proximityCarList[indexOfClick].proximityCardID;
                    doorLock.doorLockSceneRemark = doorLock.proximityCarList[indexOfClick].proximityCardRemark;
                    doorLock.doorLockSceneTargetsMethod = 3;
                    FileUtils.SaveEquipmentMessage(doorLock, doorLock.LoopID.ToString());
                    // btnSenceCheck is passed as Action so the scene page can re-run it and
                    // refresh this button's state.
                    new FingerprintAndProximityScene(doorLock) { Action = btnSenceCheck }.Show();
                };
                //线
                Button btnLine = new Button
                {
                    Y = Application.GetRealHeight(90) - 1,
                    Height = 1,
                    BackgroundColor = SkinStyle.Current.TitileView
                };
                // With ten rows, every row except the last gets a bottom line; with six rows, all
                // six get one.
                if (i < 9)
                {
                    frameCard.AddChidren(btnLine);
                }
            }
        }
        /// <summary>
        /// 显示门锁使用记录
        /// </summary>
        void showUserProximitycard()
        {
            FrameLayout frameTitle = new FrameLayout
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            AddChidren(frameTitle);
            Button btnTitle = new Button()
            {
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.ProximityCard,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameTitle.AddChidren(btnTitle);
            Button btnLogo = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.CenterVertical | Gravity.Left
            };
            frameTitle.AddChidren(btnLogo);
            Button btnBack = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.CenterVertical | Gravity.Left
            };
            frameTitle.AddChidren(btnBack);
            // Back only closes the dialog; the cache in doorLock keeps everything read so far.
            btnBack.MouseUpEventHandler += (s, e) => {
                Close();
            };
            //主体内容显示
            bodyView = new PageLayout
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - 100),
                BackgroundColor = SkinStyle.Current.ViewColor,
                Y = frameTitle.Bottom
            };
            // The body fills the space between the title bar, which ends at 36 + 90 = 126, and the
            // bottom bar that starts at DesignHeight - 100.
            AddChidren(bodyView);
            int showCount = 10;            //pageview 界面添加page
            if (doorLock.isDoorLockConverter)
                showCount = 6;
            // One page per block of ten card slots.
            for (int i = 0; i < showCount; i++)
            {
                bodyView.AddChidren(new VerticalScrolViewLayout
                {
                    Height = Application.GetRealHeight(Application.DesignHeight - 126 - 100),
                    BackgroundColor = SkinStyle.Current.ViewColor
                });
            }
            // Selects the starting page. That page is loaded by the explicit check below, not by
            // the PageChange handler, which is attached afterwards.
            bodyView.PageIndex = pageIndex;
            //pageview 改变时读取卡的记录显示界面
            bodyView.PageChange += (s, i) => {
                pageIndex = i;
                // Reads from the lock when the list is shorter than page * 10 + 9; for example,
                // page 3 with fewer than 39 entries. Otherwise it draws from the cache with no
                // device traffic.
                if (doorLock.proximityCarList.Count < pageIndex * 10 + 9)
                {
                    readHistory(() =>
                    {
                        showPage();
                    });
                }
                else
                {
                    showPage();
                }
            };
            //第一次界面显示 当记录未到所请求页的末尾时则读取该页的内容显示
            if (doorLock.proximityCarList.Count == 0 || doorLock.proximityCarList.Count < pageIndex * 10 + 10)
            {
                // For example, pageIndex 1 with 15 entries reads (15 < 20), while 20 or more
                // entries draw straight from the cache.
                readHistory(() =>
                {
                    showPage();
                });
            }
            else
            {
                showPage();
            }
            // Bottom bar anchored at DesignHeight - 100, directly below the body.
            FrameLayout frameBottom = new FrameLayout
            {
                Height = Application.GetRealHeight(90),
                Y = Application.GetRealHeight(Application.DesignHeight - 100)
            };
            AddChidren(frameBottom);
            Button btnLine = new Button
            {
                Height = Application.GetRealHeight(1),
                BackgroundColor = SkinStyle.Current.TitileView
            };
            frameBottom.AddChidren(btnLine);
            Button btnRefresh = new Button
            {
                Y = btnLine.Bottom,
                Height = Application.GetRealHeight(97),
                TextID = R.MyInternationalizationString.ReFresh,
                TextSize = 15,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameBottom.AddChidren(btnRefresh);
            //刷新读取加闭锁记录
            btnRefresh.MouseUpEventHandler += (s, e) => {
                // Refresh always re-queries the ten slots of the current page, even if they are
                // cached, and redraws it if it is still shown.
                readHistory(() =>
                {
                    showPage();
                });
            };
        }

        /// <summary>
        /// 弹出界面编辑吊炸卡的备注和头像
        /// </summary>
        /// <param name="btnHeadshot"></param>
        /// <param name="btnRemarkName"></param>
        /// <param name="indexOfClick"></param>
        void showDialog(Button btnHeadshot, Button btnRemarkName, byte indexOfClick)
        {
            // A new dialog is built per edit. Nothing is written until Save succeeds, and Cancel
            // discards both the typed text and the chosen picture.
            Dialog dialog = new Dialog();
            FrameLayout frameEditor = new FrameLayout
            {
                BackgroundColor = SkinStyle.Current.DialogColor,
                Width = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(350),
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                Gravity = Gravity.CenterVertical | Gravity.Center
            };
            dialog.AddChidren(frameEditor);

            Button btnTitle = new Button
            {
                Width = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(80),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                TextID = R.MyInternationalizationString.ChangeInformation,
                TextAlignment = TextAlignment.Center,
                Gravity = Gravity.CenterVertical | Gravity.Bottom,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameEditor.AddChidren(btnTitle);

            Button btnRemarkTitle = new Button
            {
                Gravity = Gravity.CenterVertical | Gravity.Bottom,
                Y = Application.GetRealHeight(80),
                Width = Application.GetRealWidth(450),
                Height = Application.GetRealHeight(60),
                TextID = R.MyInternationalizationString.Remark,
                TextAlignment = TextAlignment.CenterVertical | TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor
            };
            frameEditor.AddChidren(btnRemarkTitle);

            // The box starts with the row's current remark, trimmed.
            EditText etRemarkBox = new EditText
            {
                Gravity = Gravity.CenterVertical | Gravity.Bottom,
                Y = btnRemarkTitle.Bottom + Application.GetRealHeight(10),
                Width = Application.GetRealWidth(450),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.CenterVertical | TextAlignment.Left,
                Radius = 2,
                BorderWidth = 1,
                BorderColor = SkinStyle.Current.ButtonColor,
                TextColor = SkinStyle.Current.TextColor,
                Text = btnRemarkName.Text.Trim()
            };
            frameEditor.AddChidren(etRemarkBox);

            Button btnHeadshotTitle = new Button
            {
                Gravity = Gravity.CenterVertical | Gravity.Bottom,
                Y = etRemarkBox.Bottom + Application.GetRealHeight(10),
                Width = Application.GetRealWidth(450),
                Height = btnTitle.Height,
                TextID = R.MyInternationalizationString.Headshot,
                TextAlignment = TextAlignment.CenterVertical | TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor
            };

            VerticalScrolViewLayout TakePictureScroll = new VerticalScrolViewLayout
            {
                Gravity = Gravity.CenterVertical | Gravity.Bottom,
                Y = btnHeadshotTitle.Bottom + Application.GetRealHeight(5),
                Width = Application.GetRealWidth(450),
                Height = Application.GetRealHeight(200),
                BackgroundColor = SkinStyle.Current.ViewColor,
                ScrollEnabled = false
            };
            FrameLayout frameTakePicture = new FrameLayout
            {
                Width = btnHeadshotTitle.Width,
                Height = Application.GetRealHeight(200)
            };
            TakePictureScroll.AddChidren(frameTakePicture);
            //拍照
            Button btnBG = new Button
            {
                Width = Application.GetRealWidth(270),
                Height = LayoutParams.MatchParent,
                UnSelectedImagePath = btnHeadshot.UnSelectedImagePath
            };
            // btnBG is the picture preview and the value that Save copies to the row; it starts as
            // the row's current headshot.
            frameTakePicture.AddChidren(btnBG);
            Button btnTakePictute = new Button
            {
                Width = frameTakePicture.Width - btnBG.Width,
                Height = frameTakePicture.Height / 2,
                TextID = R.MyInternationalizationString.TakePhoto,
                TextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                X = btnBG.Right
            };
            frameTakePicture.AddChidren(btnTakePictute);
            btnTakePictute.MouseUpEventHandler += (s1, e1) => {
                // A new name from the current tick count gives each photo its own file name. The
                // callback ignores a null result and keeps the previous preview.
                flag = DateTime.Now.Ticks.ToString();
                Camera.TakePicture(obj =>
                {
                    if (obj == null)
                        return;
                    btnBG.UnSelectedImagePath = flag;
                }, flag, false);
            };
            Button btnLineOne = new Button
            {
                Width = btnTakePictute.Width,
                Height = 1,
                BackgroundColor = SkinStyle.Current.White20Transparent,
                X = btnBG.Right,
                Y = btnTakePictute.Bottom
            };
            frameTakePicture.AddChidren(btnLineOne);

            Button btnSelectFile = new Button
            {
                Width = btnTakePictute.Width,
                Height = btnTakePictute.Height,
                TextID = R.MyInternationalizationString.SelectPicture,
                TextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                X = btnBG.Right,
                Y = btnLineOne.Bottom
            };
            frameTakePicture.AddChidren(btnSelectFile);
            btnSelectFile.MouseUpEventHandler += (s1, e1) => {
                // Uses the same naming and null handling for a picture picked from the device.
                flag = DateTime.Now.Ticks.ToString();
                Camera.SelectPicture(obj =>
                {
                    if (obj == null)
                        return;
                    btnBG.UnSelectedImagePath = flag;
                }, flag, false);
            };
            Button btnLineTwo = new Button
            {
                Width = btnTakePictute.Width,
                Height = 1,
                BackgroundColor = SkinStyle.Current.White20Transparent,
                X = btnBG.Right,
                Y = btnSelectFile.Bottom
            };
            frameTakePicture.AddChidren(btnLineTwo);

            FrameLayout frameBottomTitle = new FrameLayout
            {
                Height = Application.GetRealHeight(260),
                Y = TakePictureScroll.Bottom + Application.GetRealHeight(20)
            };
            frameEditor.AddChidren(frameBottomTitle);
            HorizontalScrolViewLayout hSrolView = new HorizontalScrolViewLayout
            {
                Width = Application.GetRealWidth(450),
                Height = Application.GetRealHeight(180),
                BackgroundColor = SkinStyle.Current.ViewColor,
                Gravity = Gravity.CenterVertical | Gravity.Bottom
            };
            frameBottomTitle.AddChidren(hSrolView);
            // Offers seven bundled headshots, door_lock_ headshot_h0 to h6, each followed by a
            // one-pixel spacer; tapping one only changes the preview.
            for (int i = 0; i < 7; i++)
            {
                Button butHeadshotPic = new Button
                {
                    Width = Application.GetRealWidth(200),
                    Height = LayoutParams.MatchParent
                };
                butHeadshotPic.UnSelectedImagePath = "DoorLockPic/door_lock_ headshot_h" + i + ".png";
                butHeadshotPic.MouseUpEventHandler += (s1, e1) => {
                    btnBG.UnSelectedImagePath = butHeadshotPic.UnSelectedImagePath;
                };
                hSrolView.AddChidren(butHeadshotPic);
                Button btnSpacer = new Button
                {
                    Width = 1
                };
                hSrolView.AddChidren(btnSpacer);
            }
            FrameLayout frameSaveTitle = new FrameLayout
            {
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                Y = frameEditor.Height - Application.GetRealHeight(90)
            };
            // The save bar sits at the bottom of frameEditor, its own 90 units up from the
            // editor's height.
            frameEditor.AddChidren(frameSaveTitle);
            Button btnCancelSave = new Button
            {
                Width = Application.GetRealWidth(119),
                Height = LayoutParams.MatchParent,
                UnSelectedImagePath = "Item/PositioningDialogBack.png",
                SelectedImagePath = "Item/PositioningDialogBack.png"
            };
            frameSaveTitle.AddChidren(btnCancelSave);
            btnCancelSave.MouseUpEventHandler += (s1, e1) => {
                // Cancel closes without sending anything or touching the row.
                dialog.Close();
            };
            Button btnLine = new Button
            {
                Width = 1,
                Height = LayoutParams.MatchParent,
                BackgroundColor = SkinStyle.Current.White20Transparent,
                X = btnCancelSave.Right
            };
            frameSaveTitle.AddChidren(btnLine);

            Button btnSave = new Button
            {
                Width = Application.GetRealWidth(400),
                Height = LayoutParams.MatchParent,
                X = btnLine.Right,
                TextID = R.MyInternationalizationString.SAVE,
                TextAlignment = TextAlignment.Center,
                Radius = 1
            };
            frameSaveTitle.AddChidren(btnSave);
            btnSave.MouseUpEventHandler += (s1, e1) => {
                // An empty or whitespace-only remark stops here with an alert, and nothing is
                // sent.
                if (string.IsNullOrEmpty(etRemarkBox.Text.Trim()))
                {
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip),
                        Language.StringByID(R.MyInternationalizationString.RemarkIsEmpty), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    return;
                }
                MainPage.Loading.Start("Saving.....");
                // Encoded on the main thread from the trimmed text before the worker starts.
                byte[] remarkBytes = CommonPage.MyEncodingGB2312.GetBytes(etRemarkBox.Text.Trim());
                Task.Run(() =>
                {
                    bool isSuccess = false;
                    try
                    {
                        // The 23-byte payload mirrors the read reply: loop ID, 3, slot index, then
                        // up to 20 remark bytes. A 6-byte remark fills bytes 3..8 and leaves 9..22
                        // at zero, which the read trims off; longer remarks are cut at 20 bytes.
                        byte[] byteWrite = new byte[23];
                        byteWrite[0] = doorLock.PhysicsLoopID;
                        byteWrite[1] = 3;
                        byteWrite[2] = indexOfClick;
                        Array.Copy(remarkBytes, 0, byteWrite, 3, remarkBytes.Length <= 20 ? remarkBytes.Length : 20);
                        byte[] result = Control.ControlBytesSendHasReturn(Command.SetDoorLockUseRemark,
                        doorLock.SubnetID, doorLock.DeviceID, byteWrite);
                        // Only a reply whose first byte is 0xF8 counts as success; no reply or any
                        // other first byte shows the not-online alert.
                        if (result != null && result[0] == 0xF8)
                        {
                            isSuccess = true;
                        }
                        else
                        {
                            Application.RunOnMainThread(() =>
                            {
                                new Alert(Language.StringByID(R.MyInternationalizationString.Tip),
                                    Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline),
                                    Language.StringByID(R.MyInternationalizationString.Close)).Show();
                            });
                            isSuccess = false;
                        }
                    }
                    catch
                    {

                    }
                    finally
                    {
                        // Runs whether the write succeeded, failed or threw. isSuccess stays false
                        // on an exception, so only a confirmed write changes the row or the cache.
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                            if (isSuccess)
                            {
                                // The row, list entry and file get the untrimmed box text, while
                                // the lock received the trimmed bytes. The picture is stored only
                                // in the list and the equipment file, never sent to the lock.
                                btnRemarkName.Text = etRemarkBox.Text;
                                btnHeadshot.UnSelectedImagePath = btnBG.UnSelectedImagePath;
                                doorLock.proximityCarList[(int)indexOfClick].proximityCardRemark = etRemarkBox.Text;
                                doorLock.proximityCarList[(int)indexOfClick].proximityCardImage = btnHeadshot.UnSelectedImagePath;
                                FileUtils.SaveEquipmentMessage(doorLock, doorLock.LoopID.ToString());
                            }
                            // The dialog closes on failure too, so a failed edit has to be entered
                            // again.
                            dialog.Close();
                        });
                    }
                });
            };
            dialog.Show();
        }
    }
}
