/*
 * Builds the dialogs that create or edit a scene's name and background picture, and runs a saved
 * scene by sending its stored device states over the control bus. Editing a room or global scene
 * writes JSON to a scene file named after the scene, plus either the global scene list file or the
 * owning room's path list, so a rename moves the file and rewrites every matching list entry.
 * ControlScene reads each device file on worker threads, sends the matching command, and waits on
 * a shared counter before hiding the loading overlay. Bus scenes skip device files and send raw
 * command bytes from each stored entry. The super-gateway dialog checks the name locally, then
 * leaves saving to the gateway's append or modify call and finishes in its callback.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using Shared.IO;
namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Holds per-instance state used only by ControlScene: the tip flag and the counter lock. The
    /// two dialog methods keep all their state in locals captured by the button handlers, so each
    /// open dialog is independent of the others.
    /// </summary>
    public class ScenePhoneMethod
    {

        /// <summary>
        /// Gates the failure tip in ControlScene. Each run sets it to true, and the first tip's
        /// three-second timer sets it back to false, so failures after that timer fires show no tip
        /// for the rest of the run. It is an instance field, so two runs on the same object share
        /// it.
        /// </summary>
        private Boolean showTip = true;
        /// <summary>
        /// Serialises the changes that worker threads in ControlScene make to the captured
        /// mSendCount local; in both branches every increment and decrement done by a worker
        /// happens inside this lock.
        /// </summary>
        private readonly object SendLocker = new object();
        /// <summary>
        /// Opens the add/edit dialog for a room scene or a global scene. A roomFilePath equal to
        /// Scene.GlobalSceneFilePath selects the global list; any other value must resolve to a
        /// room. A null sceneFilePath means a new scene, a non-null one means editing that file.
        /// action receives the scene's final file path after a successful save, and
        /// actionRefreshRoom runs afterwards only in the room branch. Nothing is written until Save
        /// is tapped.
        /// </summary>
        public void AddOrUpdataSceneBaseMassage(string roomFilePath, string sceneFilePath = null, Action<string> action = null, Action actionRefreshRoom = null)
        {
            Room room = null;
            // The global scene path works as a marker here: for it no room is loaded and room
            // stays null, which holds up because only the room branch of the save handler
            // dereferences room.
            if (roomFilePath != Scene.GlobalSceneFilePath)
            {
                // A room path that resolves to no room ends the method with no dialog shown and no
                // callbacks run.
                room = Room.GetRoomByFilePath(roomFilePath);
                if (room == null)
                    return;
            }
            // When no scene can be read from sceneFilePath, a blank Scene is edited instead, and
            // its Name and BackgroundImagePath start at whatever Scene's constructor gives them.
            Scene scene = Scene.GetSceneByFilePath(sceneFilePath);
            if (scene == null)
            {
                scene = new Scene();
            }
            //对话框
            Dialog AddNewSceneDialog = new Dialog();
            // The dialog body is one 520 by 740 panel centred in the dialog; every other control
            // is placed in it by absolute Y, so the positions below must stay consistent with this
            // height.
            FrameLayout frameLayout = new FrameLayout();
            frameLayout.BackgroundColor = SkinStyle.Current.DialogColor;
            frameLayout.Width = Application.GetRealWidth(520);
            frameLayout.Height = Application.GetRealHeight(740);
            frameLayout.Gravity = Gravity.Center;
            frameLayout.Radius = 5;
            frameLayout.BorderWidth = 0;
            frameLayout.BorderColor = SkinStyle.Current.Transparent;
            AddNewSceneDialog.AddChidren(frameLayout);
            //对话框的标题
            Button lblAddNewRoom = new Button();
            lblAddNewRoom.Width = Application.GetRealWidth(520);
            lblAddNewRoom.Height = Application.GetRealHeight(70);
            lblAddNewRoom.BackgroundColor = SkinStyle.Current.DialogTitle;
            // This title text and the tip text below are replaced before the dialog is shown, by
            // the AddNewScenes and SceneName assignments after the button bar, and the title again
            // by ChangeInformation when editing.
            lblAddNewRoom.TextID = R.MyInternationalizationString.AddNewRoom;
            lblAddNewRoom.TextAlignment = TextAlignment.Center;
            lblAddNewRoom.Gravity = Gravity.CenterHorizontal;
            frameLayout.AddChidren(lblAddNewRoom);
            //提示文本框
            Button lblSceneTip = new Button();
            lblSceneTip.Gravity = Gravity.CenterHorizontal;
            lblSceneTip.Y = Application.GetRealHeight(80);
            lblSceneTip.Width = Application.GetRealWidth(450);
            lblSceneTip.Height = Application.GetRealHeight(50);
            lblSceneTip.TextID = R.MyInternationalizationString.RoomName;
            lblSceneTip.TextAlignment = TextAlignment.CenterLeft;
            lblSceneTip.TextColor = SkinStyle.Current.TextColor;
            frameLayout.AddChidren(lblSceneTip);
            //文本输入框
            EditText sceneTextBox = new EditText();
            sceneTextBox.Gravity = Gravity.CenterHorizontal;
            // Controls are stacked by chaining Bottom; in the values passed to GetRealHeight, the
            // title covers about 0 to 70, the tip 80 to 130, this box 140 to 200, the background
            // label 210 to 280, and the picture area 280 to 480.
            sceneTextBox.Y = lblSceneTip.Bottom + Application.GetRealHeight(10);
            sceneTextBox.Width = Application.GetRealWidth(450);
            sceneTextBox.Height = Application.GetRealHeight(60);
            sceneTextBox.TextAlignment = TextAlignment.CenterLeft;
            sceneTextBox.TextColor = SkinStyle.Current.TextColor;
            sceneTextBox.Text = scene.Name;
            sceneTextBox.Radius = 2;
            sceneTextBox.BorderColor = SkinStyle.Current.DialogTitle;
            sceneTextBox.BorderWidth = 1;
            frameLayout.AddChidren(sceneTextBox);
            // Pressing the keyboard's enter key only hides the soft keyboard; it does not save.
            sceneTextBox.EditorEnterAction += (View) => {
                Application.HideSoftInput();
            };

            //dialog的第二个Lable
            Button lblAddNewIcon = new Button();
            lblAddNewIcon.Gravity = Gravity.CenterHorizontal;
            lblAddNewIcon.Y = sceneTextBox.Bottom + Application.GetRealHeight(10);
            lblAddNewIcon.Width = Application.GetRealWidth(450);
            // Reuses the title's height, so changing the title height also moves the picture
            // scroll view chained to this label's bottom.
            lblAddNewIcon.Height = lblAddNewRoom.Height;

            lblAddNewIcon.TextID = R.MyInternationalizationString.Backgroud;
            lblAddNewIcon.TextAlignment = TextAlignment.CenterLeft;
            lblAddNewIcon.TextColor = SkinStyle.Current.TextColor;
            frameLayout.AddChidren(lblAddNewIcon);
            //滑动按钮框
            VerticalScrolViewLayout verticalScrolViewLayout2 = new VerticalScrolViewLayout();
            verticalScrolViewLayout2.Gravity = Gravity.CenterHorizontal;
            verticalScrolViewLayout2.Y = lblAddNewIcon.Bottom;
            verticalScrolViewLayout2.Width = sceneTextBox.Width;
            verticalScrolViewLayout2.Height = Application.GetRealHeight(200);
            frameLayout.AddChidren(verticalScrolViewLayout2);

            // Inner panel inside the vertical scroll view, holding the preview on the left and the
            // take-photo and select-picture buttons on the right; it is given the same 200 height
            // as the scroll view.
            FrameLayout frameLayout1 = new FrameLayout();
            frameLayout1.Width = lblAddNewIcon.Width;
            frameLayout1.Height = Application.GetRealHeight(200);

            verticalScrolViewLayout2.AddChidren(frameLayout1);
            FrameLayout frameLayout3 = new FrameLayout();
            frameLayout3.Height = Application.GetRealHeight(160);
            // Row for the built-in thumbnails, fixed at 480 so it sits just under the picture area
            // that ends at 480 and, being 160 high, ends at 640, before the button bar at 650.
            frameLayout3.Y = Application.GetRealHeight(480);
            frameLayout.AddChidren(frameLayout3);
            Button btnBG = new Button();//背景图
            btnBG.Width = Application.GetRealWidth(270);
            btnBG.Height = LayoutParams.MatchParent;
            // btnBG doubles as the store for the picture choice: its UnSelectedImagePath starts as
            // the scene's saved background, is overwritten by the camera, gallery and thumbnail
            // handlers, and is copied into scene.BackgroundImagePath by the save handler.
            btnBG.UnSelectedImagePath = scene.BackgroundImagePath;
            frameLayout1.AddChidren(btnBG);
            Button btntakePhoto = new Button();//拍照
            // The right column takes the space left beside the preview: 450 minus 270 leaves 180
            // in GetRealWidth units, and half the panel height, 100, goes to each of the two
            // buttons.
            btntakePhoto.Width = frameLayout1.Width - btnBG.Width;
            btntakePhoto.Height = frameLayout1.Height / 2;
            btntakePhoto.TextID = R.MyInternationalizationString.TakePhoto;
            btntakePhoto.TextColor = SkinStyle.Current.TextColor1;
            btntakePhoto.BackgroundColor = SkinStyle.Current.ButtonColor;
            btntakePhoto.X = btnBG.Right;
            frameLayout1.AddChidren(btntakePhoto);
            // One Guid variable is shared by both picture handlers. Each tap replaces it and
            // passes its text as the file name; a non-null result from the camera or gallery sets
            // the preview to that text, so the saved background path is the Guid string.
            Guid guid = Guid.NewGuid();
            btntakePhoto.MouseUpEventHandler += (sender, e) =>
            {
                guid = Guid.NewGuid();
                Camera.TakePicture((obj) =>
                {
                    if (obj != null)
                    {
                        btnBG.UnSelectedImagePath = guid.ToString();
                    }
                }, guid.ToString(), false);
            };

            Button btnline = new Button();
            btnline.Width = btntakePhoto.Width;
            btnline.Height = 1;
            btnline.BackgroundColor = SkinStyle.Current.Black50Transparent;
            btnline.X = btnBG.Right;
            btnline.Y = btntakePhoto.Bottom;
            frameLayout1.AddChidren(btnline);
            Button btnSelectPicture = new Button();//选择图片
            btnSelectPicture.Width = btntakePhoto.Width;
            btnSelectPicture.Height = btntakePhoto.Height;
            btnSelectPicture.TextColor = SkinStyle.Current.TextColor1;
            btnSelectPicture.TextID = R.MyInternationalizationString.SelectPicture;
            btnSelectPicture.BackgroundColor = SkinStyle.Current.ButtonColor;
            btnSelectPicture.X = btnBG.Right;
            btnSelectPicture.Y = btnline.Bottom;
            frameLayout1.AddChidren(btnSelectPicture);
            btnSelectPicture.MouseUpEventHandler += (sender, e) =>
            {
                guid = Guid.NewGuid();
                Camera.SelectPicture((obj) =>
                {
                    if (obj != null)
                    {
                        btnBG.UnSelectedImagePath = guid.ToString();
                    }
                }, guid.ToString(), false);
            };



            //系统图片框
            HorizontalScrolViewLayout hsvlicon = new HorizontalScrolViewLayout();
            hsvlicon.Width = Application.GetRealWidth(450);
            hsvlicon.Gravity = Gravity.CenterHorizontal;
            frameLayout3.AddChidren(hsvlicon);
            // Adds 22 fixed thumbnails, Scene/s0.png through Scene/s21.png, to a horizontal
            // scroller; tapping one copies its asset path into the preview, so the scene stores
            // that asset path rather than a copied image file.
            for (int i = 0; i < 22; i++)
            {
                Button butscene = new Button();
                butscene.Width = Application.GetRealWidth(200);
                butscene.Height = LayoutParams.MatchParent;
                butscene.MouseUpEventHandler += new EventHandler<MouseEventArgs>((object sender, MouseEventArgs e) =>
                {
                    btnBG.UnSelectedImagePath = butscene.UnSelectedImagePath;
                });
                butscene.UnSelectedImagePath = "Scene/s" + i + ".png";
                hsvlicon.AddChidren(butscene);
            }



            //创建排座度场景的panel
            FrameLayout GPRSControlLayout = new FrameLayout();
            // The button bar is pinned to the panel's bottom: 740 minus 90 puts it at 650,
            // computed from frameLayout.Height so it follows any change to the panel height.
            GPRSControlLayout.Y = frameLayout.Height - Application.GetRealHeight(90);
            GPRSControlLayout.Height = Application.GetRealHeight(90);
            GPRSControlLayout.BackgroundColor = SkinStyle.Current.DialogTitle;
            frameLayout.AddChidren(GPRSControlLayout);

            Button btnUnSelectSaveScene = new Button();//取消
            btnUnSelectSaveScene.Width = Application.GetRealWidth(119);
            btnUnSelectSaveScene.UnSelectedImagePath = "Item/PositioningDialogBack.png";//ok图片
            btnUnSelectSaveScene.SelectedImagePath = "Item/PositioningDialogBack.png";//ok图片
            GPRSControlLayout.AddChidren(btnUnSelectSaveScene);
            // Cancel only closes the dialog; since nothing is written before Save, an edit
            // abandoned here leaves the scene and list files untouched.
            btnUnSelectSaveScene.MouseUpEventHandler += delegate
            {
                AddNewSceneDialog.Close();
            };

            Button btnline1 = new Button();
            btnline1.Width = 1;
            btnline1.Height = LayoutParams.MatchParent;
            btnline1.BackgroundColor = SkinStyle.Current.White20Transparent;
            btnline1.X = btnUnSelectSaveScene.Right;
            GPRSControlLayout.AddChidren(btnline1);

            Button btnSaveScene = new Button();//保存
            btnSaveScene.Width = Application.GetRealWidth(400);
            btnSaveScene.X = btnline1.Right;
            btnSaveScene.TextID = R.MyInternationalizationString.SAVE;
            btnSaveScene.TextAlignment = TextAlignment.Center;
            btnSaveScene.Radius = 1;
            GPRSControlLayout.AddChidren(btnSaveScene);

            lblAddNewRoom.TextID = R.MyInternationalizationString.AddNewScenes;
            lblSceneTip.TextID = R.MyInternationalizationString.SceneName;
            
            // Both save handlers below keep the same order: trim and check the name, settle the
            // background path, check for a name clash, rename the old file when the name changed,
            // then write the scene and its list. They differ in the list they update and the path
            // prefix.
            if (roomFilePath == Scene.GlobalSceneFilePath)
            {
                // The global path list is read once, when the dialog opens; the save handler edits
                // this in-memory copy and writes the whole list back to the same file.
                List<String> sceneFileList = JsonConvert.DeserializeObject<List<String>>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(Scene.GlobalSceneFilePath)));
                if (!string.IsNullOrEmpty(sceneFilePath))
                {
                    lblAddNewRoom.TextID = R.MyInternationalizationString.ChangeInformation;
                }
                //dialog的保存事件
                btnSaveScene.MouseUpEventHandler += (sender, e) =>
                {
                    // The file name comes from the trimmed text, so a name of " Movie " becomes
                    // GlobalScene_Movie. The path is built before the empty check, which then
                    // rejects text that is blank after trimming.
                    string path = "GlobalScene_" + sceneTextBox.Text.Trim();
                    if (String.IsNullOrEmpty(sceneTextBox.Text.Trim()))
                    {
                        // A blank name shows a Tip alert and returns, leaving the dialog open so
                        // the name can be corrected.
                        new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterSceneName), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                        return;
                    }

                    // Only when the preview's path equals the literal "SecenPicture" is that file
                    // renamed to Image_ plus the scene path, for example Image_GlobalScene_Movie;
                    // Guid and thumbnail paths are stored unchanged.
                    if (btnBG.UnSelectedImagePath == "SecenPicture")
                    {
                        FileUtils.ReNameFile(btnBG.UnSelectedImagePath, "Image_" + path);
                        btnBG.UnSelectedImagePath = "Image_" + path;
                    }
                    // The scene object is updated before the clash checks, but a rejected save
                    // returns before any write, and a later tap of Save sets these values again
                    // from the current controls.
                    scene.BackgroundImagePath = btnBG.UnSelectedImagePath;
                    scene.Name = sceneTextBox.Text.Trim();
                    //防止存储的场景名称相同
                    if (sceneFilePath == null)
                    {
                        // A new scene is refused when a file with its path already exists;
                        // otherwise its path is appended to the list, and both reach disk only
                        // through the two writes after this block.
                        if (FileUtils.Exists(path))
                        {
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.HaveTheSame), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                            return;
                        }
                        // The list gains the path only after the clash check has passed, so a
                        // refused name adds nothing.
                        sceneFileList.Add(path);
                    }
                    else
                    {
                        // When editing, only the scene's own name is allowed. Any other name in
                        // this list, or any existing file, blocks the save.
                        if (path != sceneFilePath && (sceneFileList.Contains(path) || FileUtils.Exists(path)))
                        {
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.HaveTheSame), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                            return;
                        }
                        // Renaming moves the old file to the new path, then replaces every list
                        // entry equal to the old path; the write below then overwrites the moved
                        // file with the updated scene.
                        if (sceneFilePath != path)
                        {
                            FileUtils.ReNameFile(sceneFilePath, path);
                            for (int i = 0; i < sceneFileList.Count; i++)
                            {
                                if (sceneFileList[i] == sceneFilePath)
                                {
                                    sceneFileList[i] = path;
                                }
                            }
                        }

                    }
                    // The scene file is written first, then the whole list; action receives the
                    // final path, which differs from sceneFilePath after a rename.
                    FileUtils.WriteFileByBytes(path, CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(scene)));
                    FileUtils.WriteFileByBytes(Scene.GlobalSceneFilePath, CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(sceneFileList)));
                    // action runs before Close, while the dialog is still on screen.
                    if (action != null)
                        action(path);
                    AddNewSceneDialog.Close();
                };
            }
            else
            {
                if (!string.IsNullOrEmpty(sceneFilePath))
                {
                    lblAddNewRoom.TextID = R.MyInternationalizationString.ChangeInformation;
                }
                // Sets the same 400 width already given when the button was built, so both
                // branches end with the same button bar.
                btnSaveScene.Width = Application.GetRealWidth(400);
                //dialog的保存事件
                btnSaveScene.MouseUpEventHandler += (sender, e) =>
                {
                    // room is non-null here because a room path that failed to resolve returned
                    // before the dialog was built. The room name is part of the file name, so room
                    // Living and scene Relax give RoomScene_Living_Relax, and equal scene names in
                    // different rooms do not clash.
                    string path = "RoomScene_" + room.Name + "_" + sceneTextBox.Text.Trim();
                    if (String.IsNullOrEmpty(sceneTextBox.Text.Trim()))
                    {
                        new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterSceneName), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                        return;
                    }

                    // As in the global branch, the literal "SecenPicture" path is renamed to
                    // Image_ plus the scene path; this branch also writes the scene to
                    // sceneFilePath at this point, before its name and background are updated
                    // below.
                    if (btnBG.UnSelectedImagePath == "SecenPicture")
                    {
                        FileUtils.ReNameFile(btnBG.UnSelectedImagePath, "Image_" + path);
                        btnBG.UnSelectedImagePath = "Image_" + path;
                        FileUtils.WriteFileByBytes(sceneFilePath, CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(scene)));
                    }
                    scene.BackgroundImagePath = btnBG.UnSelectedImagePath;
                    scene.Name = sceneTextBox.Text.Trim();
                    //防止存储的场景名称相同
                    if (sceneFilePath == null)
                    {
                        if (FileUtils.Exists(path))
                        {
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.HaveTheSame), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                            return;
                        }
                        // A new room scene is recorded only in room.SceneFilePathList here; the
                        // room file itself is written by room.Save further down.
                        room.SceneFilePathList.Add(path);
                    }
                    else
                    {
                        // An edit may keep its own name; a different name is refused when the
                        // room's list already holds that path or a file with it exists.
                        if (path != sceneFilePath && (room.SceneFilePathList.Contains(path) || FileUtils.Exists(path)))
                        {
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.HaveTheSame), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                            return;
                        }
                        if (sceneFilePath != path)
                        {
                            FileUtils.ReNameFile(sceneFilePath, path);
                            for (int i = 0; i < room.SceneFilePathList.Count; i++)
                            {
                                if (room.SceneFilePathList[i] == sceneFilePath)
                                {
                                    room.SceneFilePathList[i] = path;
                                }
                            }
                        }

                    }
                  
                    // Write order: the scene file, then room.Save to persist the updated path
                    // list, then Room.UpdateMemorry for the same room path, then the two
                    // callbacks, and last the dialog closes.
                    FileUtils.WriteFileByBytes(path, CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(scene)));
                    room.Save(roomFilePath);
                    Room.UpdateMemorry(roomFilePath);
                    if (action != null)
                        action(path);
                    // actionRefreshRoom is called only in this branch; the global branch ignores
                    // it.
                    if (actionRefreshRoom != null)
                        actionRefreshRoom();
                    AddNewSceneDialog.Close();
                };
            }
            AddNewSceneDialog.Show();
        }

        /// <summary>
        /// Runs a saved scene. It returns at once when the scene file cannot be read; otherwise it
        /// shows the loading overlay and does all sending on a background thread, so the caller is
        /// not blocked. The overlay is hidden on the main thread once the chosen branch's wait loop
        /// ends, or when the outer work throws.
        /// </summary>
        public void ControlScene(string sceneFilePath)
        {
            Scene tempScene = Scene.GetSceneByFilePath(sceneFilePath);
            if (tempScene == null)
                return;
            // The overlay stays up until the outer finally hides it, covering the whole send
            // phase.
            MainPage.Loading.Start("Sending...");
            // Reset on every run so a previous run's timer does not silence this run's first
            // failure tip.
            showTip = true;
            new Thread(() =>
            {
                try
                {
                    // sceneDeviceCount and controlDeviceIndex feed the tip text, such as 3/8;
                    // mSendCount tracks worker threads still running and is what the wait loop
                    // polls.
                    int sceneDeviceCount = tempScene.DeviceFilePathList.Count;
                    Int32 controlDeviceIndex = 0;
                    Int32 mSendCount = 0;
                    // busScene picks where the commands come from: false reads each device's own
                    // JSON file, true uses the raw entries in GlobalSceneDeviceList.
                    if (tempScene.busScene==false)
                    {
                        foreach (var deviceFilePath in tempScene.DeviceFilePathList)
                        {
                          
                            // The index is bumped on this thread before the worker starts; a
                            // worker reads it only when it builds a tip, so the number shown is
                            // the count of workers started by then.
                            controlDeviceIndex++;
                            // One worker per device. Each worker increments mSendCount under
                            // SendLocker on entry and decrements it in finally, so an exception
                            // while reading, parsing or sending still lets the count fall back.
                            new Thread(() =>
                            {
                                try
                                {//记录发送的条数，该条数会在业务结束时减少，一旦操作超时，界面将取消遮罩
                                    // replyBytes stays null only when a send call returned null;
                                    // every path that sends nothing assigns a one-byte array
                                    // instead.
                                    Byte[] replyBytes = null;
                                    lock (SendLocker)
                                    {
                                        mSendCount = mSendCount + 1;
                                    }
                                    // The file is parsed twice: first as Common only to read Type,
                                    // then as the concrete device class whose fields build the
                                    // payload.
                                    Common common = JsonConvert.DeserializeObject<Common>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                    if (common.Type == DeviceType.FanModule)
                                    {
                                        FanModule fan = JsonConvert.DeserializeObject<FanModule>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (fan == null)
                                        {
                                            // A device that parses to null gets a one-byte dummy
                                            // reply, so it counts as answered and shows no tip;
                                            // the same holds for types with no branch below.
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, fan.SubnetID, fan.DeviceID, new Byte[] { fan.LoopID, fan.WindSpeed });
                                        }
                                    }
                                    else if (common.Type == DeviceType.LightDimming)
                                    {
                                        LightDimming dimming = JsonConvert.DeserializeObject<LightDimming>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (dimming == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            // Most light types share SetSingleLight with four
                                            // bytes: loop, brightness, then the two delay bytes,
                                            // high first.
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new Byte[] { dimming.LoopID, dimming.CurrentBrightness, dimming.DelayTimeHeight, dimming.DelayTimeLow });
                                        }
                                    }
                                    else if (common.Type == DeviceType.LightDALI)
                                    {
                                        LightDALI light = JsonConvert.DeserializeObject<LightDALI>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (light == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            // DALI lights send two frames: the colour-temperature
                                            // frame with SendCount.Zero and no callback, then the
                                            // brightness frame, whose reply alone decides whether
                                            // a tip appears.
                                            Control.ControlBytesSend(Command.control_lamp_color_Temperature, light.SubnetID, light.DeviceID, new Byte[] { light.LoopID, light.CurTones_High, light.CurTones_Low }, SendCount.Zero, null);
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, light.SubnetID, light.DeviceID, new Byte[] { light.LoopID, light.CurrentBrightness, light.DelayTimeHeight, light.DelayTimeLow });
                                        }
                                    }
                                    else if (common.Type == DeviceType.LightMixDimming)
                                    {
                                        LightMixDimming mixlight = JsonConvert.DeserializeObject<LightMixDimming>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (mixlight == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            // Mix dimmers, and mix switches below, address
                                            // PhysicsLoopID rather than LoopID.
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, mixlight.SubnetID, mixlight.DeviceID, new Byte[] { mixlight.PhysicsLoopID, mixlight.CurrentBrightness, mixlight.DelayTimeHeight, mixlight.DelayTimeLow });
                                        }
                                    }
                                    else if (common.Type == DeviceType.LightEnergySwitch)
                                    {
                                        LightEnergySwitch switchs = JsonConvert.DeserializeObject<LightEnergySwitch>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (switchs == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, switchs.SubnetID, switchs.DeviceID, new Byte[] { switchs.LoopID, switchs.CurrentBrightness, switchs.DelayTimeHeight, switchs.DelayTimeLow });
                                        }
                                    }
                                    else if (common.Type == DeviceType.LightRGB)
                                    {
                                        LightLogic logic = JsonConvert.DeserializeObject<LightLogic>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (logic == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            // RGB lights use SetLogicLoopColor with an eleven-byte
                                            // payload: loop, brightness, fixed bytes around the
                                            // delay pair, then the R, G and B values and two zero
                                            // bytes.
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetLogicLoopColor, logic.SubnetID, logic.DeviceID, new Byte[] { logic.LoopID, logic.CurrentBrightness, 0xFE, logic.DelayTimeHeigh, logic.DelayTimeLow, 0x03, logic.RStatus, logic.GStatus, logic.BStatus, 0x00, 0x00 });
                                        }
                                    }
                                    else if (common.Type == DeviceType.LightSwitch || common.Type == DeviceType.LightSwitchSocket)
                                    {
                                        // Plain switches and switch sockets are both read as
                                        // LightSwitch and sent like the dimmers.
                                        LightSwitch switchs = JsonConvert.DeserializeObject<LightSwitch>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (switchs == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, switchs.SubnetID, switchs.DeviceID, new Byte[] { switchs.LoopID, switchs.CurrentBrightness, switchs.DelayTimeHeight, switchs.DelayTimeLow });
                                        }
                                    }
                                    else if (common.Type == DeviceType.LightMixSwitch)
                                    {
                                        LightMixSwitch mixSwitchs = JsonConvert.DeserializeObject<LightMixSwitch>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (mixSwitchs == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, mixSwitchs.SubnetID, mixSwitchs.DeviceID, new Byte[] { mixSwitchs.PhysicsLoopID, mixSwitchs.CurrentBrightness, mixSwitchs.DelayTimeHeight, mixSwitchs.DelayTimeLow });
                                        }
                                    }
                                    else if (common.Type == DeviceType.CurtainModel)
                                    {
                                        CurtainModel curt = JsonConvert.DeserializeObject<CurtainModel>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (curt == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            // CurtainModel sends its Status cast to a byte; the
                                            // roller and Trietex types instead send their progress
                                            // loop and CurtainProress value with the same command.
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curt.SubnetID, curt.DeviceID, new Byte[] { curt.LoopID, (Byte)curt.Status });
                                        }
                                    }
                                    else if (common.Type == DeviceType.CurtainRoller)
                                    {
                                        CurtainRoller curt = JsonConvert.DeserializeObject<CurtainRoller>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (curt == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curt.SubnetID, curt.DeviceID, new Byte[] { curt.ProgressLoopID, curt.CurtainProress });
                                        }
                                    }
                                    else if (common.Type == DeviceType.CurtainTrietex)
                                    {
                                        CurtainTrietex curt = JsonConvert.DeserializeObject<CurtainTrietex>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (curt == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curt.SubnetID, curt.DeviceID, new Byte[] { curt.ProgressLoopID, curt.CurtainProress });
                                        }
                                    }
                                    else if (common.Type == DeviceType.HVAC || common.Type == DeviceType.ACInfrared)
                                    {
                                        // HVAC and infrared AC share one thirteen-byte SetACMode
                                        // frame copied field by field from the stored HVAC object,
                                        // so reordering these fields changes the frame.
                                        HVAC hvac = JsonConvert.DeserializeObject<HVAC>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (hvac == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetACMode, hvac.SubnetID, hvac.DeviceID, new Byte[] { hvac.LoopID, hvac.TemperatureMode, hvac.IndoorTemperature, hvac.CoolTemperature, hvac.HeatTemperature, hvac.AutoTemperature, hvac.ChuShiTemperature, hvac.RealModeAndFanSpeed, hvac.Power, hvac.SetMode, hvac.SetFanSpeed, hvac.SetTemperature, hvac.ShaoFanMode });
                                        }
                                    }
                                    else if (common.Type == DeviceType.ACPanel)
                                    {
                                        ACPanel hvac = JsonConvert.DeserializeObject<ACPanel>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (hvac == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            // ACPanel mode translation: Auto 4, Cool 7, Hot 2, Dry
                                            // 8, Floa 19; any other SetMode value keeps the
                                            // initial 4.
                                            Byte modeByte = 4;
                                            switch (hvac.SetMode)
                                            {
                                                case (int)ACPanelMode.Auto:
                                                    modeByte = 4;//自动模式	制冷模式	除湿模式	送风模式	制热模式
                                                    break;
                                                case (int)ACPanelMode.Cool:
                                                    modeByte = 7;
                                                    break;
                                                case (int)ACPanelMode.Hot:
                                                    modeByte = 2;
                                                    break;
                                                case (int)ACPanelMode.Dry:
                                                    modeByte = 8;
                                                    break;
                                                case (int)ACPanelMode.Floa:
                                                    modeByte = 19;
                                                    break;
                                                default:
                                                    break;
                                            }
                                            // Four InstructionPanelKey frames go out in order:
                                            // mode with temperature, SetMode, fan speed, and last
                                            // the frame carrying Power. The first three use
                                            // SendCount.Three with no callback; only the Power
                                            // frame waits for a reply, which feeds the failure
                                            // tip.
                                            Control.ControlBytesSend(Command.InstructionPanelKey, hvac.SubnetID, hvac.DeviceID, new Byte[] { modeByte, hvac.SetTemperature, hvac.LoopID }, SendCount.Three, null);
                                            Control.ControlBytesSend(Command.InstructionPanelKey, hvac.SubnetID, hvac.DeviceID, new Byte[] { 0x06, hvac.SetMode, hvac.LoopID }, SendCount.Three, null);
                                            Control.ControlBytesSend(Command.InstructionPanelKey, hvac.SubnetID, hvac.DeviceID, new Byte[] { 0x05, hvac.SetFanSpeed, hvac.LoopID }, SendCount.Three, null);
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.InstructionPanelKey, hvac.SubnetID, hvac.DeviceID, new Byte[] { 0x03, hvac.Power, hvac.LoopID });//开关命令排最后

                                        }
                                    }
                                    else if (common.Type == DeviceType.FoolHeat)
                                    {
                                        FoolHeat fool = JsonConvert.DeserializeObject<FoolHeat>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (fool == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            // The second byte packs two fields: Status plus
                                            // WorkingMode times 16, so Status 1 and WorkingMode 2
                                            // give 1 + 32 = 33, or 0x21. The cast keeps only the
                                            // low eight bits, so a WorkingMode of 16 or more
                                            // wraps.
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetFoolHeat, fool.SubnetID, fool.DeviceID, new Byte[] { fool.LoopID, (Byte)(fool.Status + fool.WorkingMode * 16), (Byte)fool.WorkingMode, 0x01, (Byte)fool.WorkingTemperature, fool.DayTemperature, fool.NightTemperature, fool.AwayTemperature, 0x00, 0x00 });
                                        }
                                    }
                                    else if (common.Type == DeviceType.FanModule)
                                    {
                                        FanModule curt = JsonConvert.DeserializeObject<FanModule>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (curt == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, curt.SubnetID, curt.DeviceID, new Byte[] { curt.LoopID, curt.WindSpeed });
                                        }
                                    }
                                    else if (common.Type == DeviceType.LogicModule)
                                    {//场景功能
                                        LogicModule lm = JsonConvert.DeserializeObject<LogicModule>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (lm == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            // A LogicModule entry triggers a scene on another
                                            // module: SetScene with its AreaID and AreaSceneID.
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetScene, lm.SubnetID, lm.DeviceID, new Byte[] { lm.AreaID, lm.AreaSceneID });
                                        }
                                    }
                                    else if (common.Type == DeviceType.UniversalDevice)
                                    {
                                        UniversalDevice universal = JsonConvert.DeserializeObject<UniversalDevice>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                                        if (universal == null)
                                        {
                                            replyBytes = new byte[1];
                                        }
                                        else
                                        {
                                            // Universal devices send the first two bytes of
                                            // SendBytes; fewer than two stored bytes throws, which
                                            // the worker's catch absorbs, so the device counts as
                                            // done with no tip.
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetCommonSwitch, universal.SubnetID, universal.DeviceID, new Byte[] { universal.SendBytes[0], universal.SendBytes[1] });
                                        }
                                    }
                                    else
                                    {
                                        // Types with no branch above also count as answered,
                                        // without sending anything.
                                        replyBytes = new Byte[1];
                                    }
                                    try
                                    {
                                        // A null reply from ControlBytesSendHasReturn is the only
                                        // failure shown; the tip is built on the main thread
                                        // because it adds a view.
                                        if (showTip && replyBytes == null)
                                        {
                                            Application.RunOnMainThread(() =>
                                            {
                                                string controlFailure = Language.StringByID(R.MyInternationalizationString.ControlFailure);
                                                // The tip is a strip 140 high on the main frame with
                                                // the device name, the failure text and the x/y
                                                // progress; tapping it removes it early.
                                                Button btnTip = new Button()
                                                {
                                                    Height = Application.GetRealHeight(140),
                                                    Text = common.Name + controlFailure + "..." + controlDeviceIndex + "/" + sceneDeviceCount,
                                                    BackgroundColor = SkinStyle.Current.TitileView,
                                                };
                                                MainPage.MainFrameLayout.AddChidren(btnTip);
                                                btnTip.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                                                {
                                                    btnTip.RemoveFromParent();
                                                };

                                                // A background timer removes the tip after 3000 ms
                                                // and then clears showTip, ending tips for the rest
                                                // of this run.
                                                new Thread(() =>
                                                {
                                                    Thread.Sleep(3000);
                                                    Application.RunOnMainThread(() =>
                                                    {
                                                        btnTip.RemoveFromParent();
                                                        showTip = false;
                                                        return;
                                                    });
                                                })
                                                { IsBackground = true }.Start();
                                            });
                                        }
                                    }
                                    catch { }

                                }
                                catch { }
                                finally
                                {
                                    lock (SendLocker)
                                    {
                                        mSendCount = mSendCount - 1;
                                    }
                                }
                            })
                            { IsBackground = true }.Start();

                            // Starts are spaced 100 ms apart, so a scene of 8 devices spends at
                            // least 800 ms launching workers before the wait loop begins.
                            Thread.Sleep(100);
                        }

                        // Polls every 100 ms until the worker count is zero; the outer finally
                        // then hides the overlay.
                        while (mSendCount > 0)
                        {
                            Thread.Sleep(100);
                        }
                    }
                    else
                    {
                        // Here the count is preset to the number of entries before any worker
                        // starts, and each worker only decrements it.
                        mSendCount = tempScene.GlobalSceneDeviceList.Count;
                        foreach (Common common in tempScene.GlobalSceneDeviceList)
                        {
                            new Thread(() =>
                            {
                                try
                                { 
                                    Byte[] replyBytes = null;
                                    // obj1 chooses the command and obj2 to obj5 are sent as the
                                    // four payload bytes. Codes 85 and 100 both map to SetScene,
                                    // and 89 and 101 both to SetSingleLight; any other code sends
                                    // nothing. Unlike the device-file branch, no failure tip is
                                    // shown here.
                                    switch (common.obj1)
                                    {
                                        case 85:
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetScene, common.SubnetID, common.DeviceID, new Byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                                            break;
                                        case 86:
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetSeries, common.SubnetID, common.DeviceID, new Byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                                            break;
                                        case 88:
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetCommonSwitch, common.SubnetID, common.DeviceID, new Byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                                            break;
                                        case 89:
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new Byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                                            break;

                                        case 92:
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, common.SubnetID, common.DeviceID, new Byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                                            break;
                                        case 94:
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.GPRSControl, common.SubnetID, common.DeviceID, new Byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                                            break;
                                        case 95:
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.InstructionPanelKey, common.SubnetID, common.DeviceID, new Byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                                            break;
                                        case 100:
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetScene, common.SubnetID, common.DeviceID, new Byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                                            break;

                                        case 101:
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new Byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                                            break;

                                        case 102:
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.ReadArm, common.SubnetID, common.DeviceID, new Byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                                            break;
                                        case 103:
                                            replyBytes = Control.ControlBytesSendHasReturn(Command.MusicControl, common.SubnetID, common.DeviceID, new Byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                                            break;
                                    }

                                   
                                }
                                catch { }
                                finally
                                {
                                    lock (SendLocker)
                                    {
                                        mSendCount = mSendCount - 1;
                                    }
                                }
                            })
                            { IsBackground = true }.Start();

                            Thread.Sleep(100);
                        }

                        while (mSendCount > 0)
                        {
                            Thread.Sleep(100);
                        }
                    }
                }
                catch { }
                finally
                {
                    // Runs whether the work finished or threw, so the overlay started at the top
                    // of ControlScene is hidden in both cases.
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                }
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Sends one bus-scene entry on the calling thread, using the same obj1-to-command table as
        /// the bus branch of ControlScene: obj2 to obj5 form the payload, and an unlisted obj1
        /// sends nothing. The reply is discarded, and there is no overlay, counter or tip.
        /// </summary>
        public void ControlBusSceneDevice(Common common)
        {
            switch (common.obj1)
            {
                case 85:
                    Control.ControlBytesSendHasReturn(Command.SetScene, common.SubnetID, common.DeviceID, new byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                    break;
                case 86:
                    Control.ControlBytesSendHasReturn(Command.SetSeries, common.SubnetID, common.DeviceID, new byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                    break;
                case 88:
                    Control.ControlBytesSendHasReturn(Command.SetCommonSwitch, common.SubnetID, common.DeviceID, new byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                    break;
                case 89:
                    Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                    break;
                case 92:
                    Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, common.SubnetID, common.DeviceID, new byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                    break;
                case 94:
                    Control.ControlBytesSendHasReturn(Command.GPRSControl, common.SubnetID, common.DeviceID, new byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                    break;
                case 95:
                    Control.ControlBytesSendHasReturn(Command.InstructionPanelKey, common.SubnetID, common.DeviceID, new byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                    break;
                case 100:
                    Control.ControlBytesSendHasReturn(Command.SetScene, common.SubnetID, common.DeviceID, new byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                    break;

                case 101:
                    Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                    break;
                case 102:
                    Control.ControlBytesSendHasReturn(Command.ReadArm, common.SubnetID, common.DeviceID, new byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                    break;
                case 103:
                    Control.ControlBytesSendHasReturn(Command.MusicControl, common.SubnetID, common.DeviceID, new byte[] { common.obj2, common.obj3, common.obj4, common.obj5 });
                    break;
            }
        }



        /// <summary>
        /// Add/edit dialog for a super-gateway scene; a null scene starts a new one. The save
        /// handler checks the name locally, then passes the scene to the gateway's append or modify
        /// call; the dialog closes and refreshAction runs only from that call's callback.
        /// </summary>
        public static void AddOrUpdataSuperGateWaySceneBaseMassage(SuperGateWay.GateWay superGateWay, SuperGateWay.Scene scene, Action refreshAction)
        {
            if (scene == null)
            {
                scene = new SuperGateWay.Scene();
            }
            //对话框
            Dialog AddNewSceneDialog = new Dialog();
            // Unlike the room dialog, this one places controls straight on the Dialog, sized 520
            // by 740, with fixed ARGB colours instead of SkinStyle.
            AddNewSceneDialog.BackgroundColor = 0xFFf5f6f7;

            AddNewSceneDialog.Width = Application.GetRealWidth(520);
            AddNewSceneDialog.Height = Application.GetRealHeight(740);

            //对话框的标题
            Button lblAddNewRoom = new Button();
            lblAddNewRoom.Width = Application.GetRealWidth(520);
            lblAddNewRoom.Height = Application.GetRealHeight(70);
            lblAddNewRoom.BackgroundColor = 0xFF484848;
            lblAddNewRoom.TextID = R.MyInternationalizationString.AddNewRoom;
            lblAddNewRoom.TextAlignment = TextAlignment.Center;
            lblAddNewRoom.Gravity = Gravity.CenterHorizontal;
            AddNewSceneDialog.AddChidren(lblAddNewRoom);
            //提示文本框
            Button lblSceneTip = new Button();
            lblSceneTip.Gravity = Gravity.CenterHorizontal;
            lblSceneTip.Y = Application.GetRealHeight(80);
            lblSceneTip.Width = Application.GetRealWidth(450);
            lblSceneTip.Height = Application.GetRealHeight(50);
            lblSceneTip.TextID = R.MyInternationalizationString.RoomName;
            lblSceneTip.TextAlignment = TextAlignment.CenterLeft;
            lblSceneTip.TextColor = 0xF01A1A1A;

            AddNewSceneDialog.AddChidren(lblSceneTip);
            //文本输入框
            EditText sceneTextBox = new EditText();
            sceneTextBox.Gravity = Gravity.CenterHorizontal;
            sceneTextBox.Y = lblSceneTip.Bottom + Application.GetRealHeight(10);
            sceneTextBox.Width = Application.GetRealWidth(450);
            sceneTextBox.Height = Application.GetRealHeight(50);
            sceneTextBox.TextAlignment = TextAlignment.CenterLeft;
            sceneTextBox.UnSelectedImagePath = "Item/DialogTextBox.png";
            sceneTextBox.SelectedImagePath = "Item/DialogTextBox.png";
            sceneTextBox.TextColor = 0xF01A1A1A;
            sceneTextBox.Text = scene.name;
            sceneTextBox.BorderWidth = 1;
            sceneTextBox.BorderColor = 0xFF505050;
            sceneTextBox.Radius = 1;
            AddNewSceneDialog.AddChidren(sceneTextBox);
            //dialog的第二个Lable
            Button lblAddNewIcon = new Button();
            lblAddNewIcon.Gravity = Gravity.CenterHorizontal;
            lblAddNewIcon.Y = sceneTextBox.Bottom + Application.GetRealHeight(10);
            lblAddNewIcon.Width = Application.GetRealWidth(450);
            lblAddNewIcon.Height = lblAddNewRoom.Height;

            lblAddNewIcon.TextID = R.MyInternationalizationString.Backgroud;
            lblAddNewIcon.TextAlignment = TextAlignment.CenterLeft;
            lblAddNewIcon.TextColor = 0xF01A1A1A;
            AddNewSceneDialog.AddChidren(lblAddNewIcon);
            //滑动按钮框'
            VerticalScrolViewLayout verticalScrolViewLayout2 = new VerticalScrolViewLayout();
            verticalScrolViewLayout2.Gravity = Gravity.CenterHorizontal;
            // Placed 5 below the label, computed from Y plus Height rather than Bottom.
            verticalScrolViewLayout2.Y = lblAddNewIcon.Y + lblAddNewIcon.Height + Application.GetRealHeight(5);
            verticalScrolViewLayout2.Width = sceneTextBox.Width;
            verticalScrolViewLayout2.Height = Application.GetRealHeight(200);
            verticalScrolViewLayout2.BackgroundImagePath = "Item/RoomIconBackground.png";
            FrameLayout frameLayout1 = new FrameLayout();
            frameLayout1.X = 0;
            frameLayout1.Width = lblAddNewIcon.Width;
            frameLayout1.Height = Application.GetRealHeight(200);
            verticalScrolViewLayout2.AddChidren(frameLayout1);
            AddNewSceneDialog.AddChidren(verticalScrolViewLayout2);
            // Stays empty until the System Picture button is tapped; it then hosts the thumbnail
            // scroller at Y 478.
            FrameLayout systempictureLayout = new FrameLayout();
            systempictureLayout.Height = Application.GetRealHeight(260);
            systempictureLayout.Y = Application.GetRealHeight(478);
            AddNewSceneDialog.AddChidren(systempictureLayout);

            Button btnBG = new Button();//背景图
            btnBG.Width = Application.GetRealWidth(270);
            btnBG.Height = LayoutParams.MatchParent;
            btnBG.UnSelectedImagePath = scene.BackgoundImagePath;
            frameLayout1.AddChidren(btnBG);
            Button btntakePhoto = new Button();//拍照
            btntakePhoto.Width = frameLayout1.Width - btnBG.Width;
            // Three buttons share the column, so the panel height divided by 3 gives each about a
            // third of 200, with 1-high separators between them.
            btntakePhoto.Height = frameLayout1.Height / 3;
            btntakePhoto.TextID = R.MyInternationalizationString.TakePhoto;
            btntakePhoto.TextColor = 0xFF000000;
            btntakePhoto.BackgroundColor = 0xF0D7D7D7;
            btntakePhoto.X = btnBG.Right;
            frameLayout1.AddChidren(btntakePhoto);
            // Shared by the camera and gallery handlers as in the room dialog: each tap makes a
            // new Guid, and a non-null result sets the preview's path to its text.
            Guid guid = Guid.NewGuid();
            btntakePhoto.MouseUpEventHandler += (sender, e) =>
            {
                guid = Guid.NewGuid();
                Camera.TakePicture((obj) =>
                {
                    if (obj != null)
                    {
                        btnBG.UnSelectedImagePath = guid.ToString();
                    }
                }, guid.ToString(), false);
            };

            Button btnline = new Button();
            btnline.Width = btntakePhoto.Width;
            btnline.Height = 1;
            btnline.BackgroundColor = 0xF0FFFFFF;
            btnline.X = btnBG.Right;
            btnline.Y = btntakePhoto.Bottom;
            frameLayout1.AddChidren(btnline);
            Button btnSelectPicture = new Button();//选择图片
            btnSelectPicture.Width = btntakePhoto.Width;
            btnSelectPicture.Height = btntakePhoto.Height;
            btnSelectPicture.TextColor = 0xFF000000;
            btnSelectPicture.TextID = R.MyInternationalizationString.SelectPicture;
            btnSelectPicture.BackgroundColor = 0xF0D7D7D7;
            btnSelectPicture.X = btnBG.Right;
            btnSelectPicture.Y = btnline.Bottom;
            frameLayout1.AddChidren(btnSelectPicture);
            btnSelectPicture.MouseUpEventHandler += (sender, e) =>
            {
                guid = Guid.NewGuid();
                Camera.SelectPicture((obj) =>
                {
                    if (obj != null)
                    {
                        btnBG.UnSelectedImagePath = guid.ToString();
                    }
                }, guid.ToString(), false);
            };

            Button btnline1 = new Button();
            btnline1.Width = btntakePhoto.Width;
            btnline1.Height = 1;
            btnline1.BackgroundColor = 0xF0FFFFFF;
            btnline1.X = btnBG.Right;
            btnline1.Y = btnSelectPicture.Bottom;
            frameLayout1.AddChidren(btnline1);
            Button btnSystemPirture = new Button();//系统图片
            btnSystemPirture.Width = btntakePhoto.Width;
            btnSystemPirture.Height = btntakePhoto.Height;
            btnSystemPirture.TextID = R.MyInternationalizationString.SystemPicture;
            btnSystemPirture.TextColor = 0xFF000000;
            btnSystemPirture.BackgroundColor = 0xF0D7D7D7;
            btnSystemPirture.X = btnBG.Right;
            btnSystemPirture.Y = btnline1.Bottom;
            frameLayout1.AddChidren(btnSystemPirture);
            // Clears systempictureLayout first, so repeated taps replace the scroller instead of
            // stacking another, then fills it with the same 22 Scene/sN.png thumbnails.
            EventHandler<MouseEventArgs> SystemPirtureEvent = (sender1, e1) =>
            {
                systempictureLayout.RemoveAll();

                //系统图片框
                HorizontalScrolViewLayout hsvlicon = new HorizontalScrolViewLayout();
                hsvlicon.Width = Application.GetRealWidth(500);
                hsvlicon.Height = Application.GetRealHeight(180);
                hsvlicon.Y = Application.GetRealHeight(10);
                hsvlicon.Gravity = Gravity.CenterHorizontal;
                systempictureLayout.AddChidren(hsvlicon);
                for (int i = 0; i < 22; i++)
                {
                    Button butscene = new Button();
                    butscene.Width = Application.GetRealWidth(200);
                    butscene.Height = LayoutParams.MatchParent;
                    butscene.UnSelectedImagePath = "Scene/s" + i + ".png";
                    hsvlicon.AddChidren(butscene);
                    butscene.MouseUpEventHandler += new EventHandler<MouseEventArgs>((object sender, MouseEventArgs e) =>
                    {
                        btnBG.UnSelectedImagePath = butscene.UnSelectedImagePath;
                    });
                }
            };
            btnSystemPirture.MouseUpEventHandler += SystemPirtureEvent;//触发系统图片选取方法

            //createButton创建按钮对话框
            FrameLayout GPRSControlLayout = new FrameLayout();
            GPRSControlLayout.Width = LayoutParams.MatchParent;
            GPRSControlLayout.Height = Application.GetRealHeight(90);
            GPRSControlLayout.BackgroundColor = 0xF0121212;
            // Bar pinned to the dialog's bottom edge: dialog height minus 90.
            GPRSControlLayout.Y = AddNewSceneDialog.Height - Application.GetRealHeight(90);
            AddNewSceneDialog.AddChidren(GPRSControlLayout);

            Button btnUnSelectSaveScene = new Button();//取消
            btnUnSelectSaveScene.Width = Application.GetRealWidth(119);
            btnUnSelectSaveScene.Height = LayoutParams.MatchParent;
            btnUnSelectSaveScene.UnSelectedImagePath = "Item/PositioningDialogBack.png"/*ok图片*/;
            btnUnSelectSaveScene.SelectedImagePath = "Item/PositioningDialogBack.png"/*ok图片*/;
            GPRSControlLayout.AddChidren(btnUnSelectSaveScene);
            btnUnSelectSaveScene.MouseUpEventHandler += delegate
            {
                AddNewSceneDialog.Close();
            };

            Button btnline2 = new Button();
            btnline2.Width = 1;
            btnline2.Height = LayoutParams.MatchParent;
            btnline2.BackgroundColor = 0xF0909090;
            btnline2.X = btnUnSelectSaveScene.Right;
            GPRSControlLayout.AddChidren(btnline2);

            Button btnSaveScene = new Button();//保存
            btnSaveScene.Width = Application.GetRealWidth(400);
            btnSaveScene.Height = LayoutParams.MatchParent;
            btnSaveScene.X = btnline2.Right;
            btnSaveScene.TextID = R.MyInternationalizationString.SAVE;
            btnSaveScene.TextAlignment = TextAlignment.Center;
            btnSaveScene.Radius = 1;
            GPRSControlLayout.AddChidren(btnSaveScene);
            
            // Three writes in a row: the tip ends as SceneName and the title as ChangeInformation
            // for new and existing scenes alike, since the last write wins.
            lblAddNewRoom.TextID = R.MyInternationalizationString.AddNewScenes;
            lblSceneTip.TextID = R.MyInternationalizationString.SceneName;
            lblAddNewRoom.TextID = R.MyInternationalizationString.ChangeInformation;
            //dialog的保存事件
            btnSaveScene.MouseUpEventHandler += (sender, e) =>
            {
                // Blank or whitespace-only names are refused before any other check.
                if (String.IsNullOrEmpty(sceneTextBox.Text.Trim()))
                {
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterSceneName), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    return;
                }
                // A clash needs another scene with the same trimmed name that is neither this
                // object nor shares its uid. Editing Night and keeping Night finds only this
                // scene, so it saves; renaming it to Day fails if any other scene is named Day.
                if (superGateWay.Scenes.Find(o => (object)o != (object)scene && o.uid != scene.uid && o.name == sceneTextBox.Text.Trim()) != null)
                {
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.HaveTheSame), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    return;
                }

                // The name is set on the scene before the gateway call so the request carries it;
                // a request that fails still leaves the new name on this in-memory object.
                scene.name = sceneTextBox.Text.Trim();

                // Completion callback for the gateway request, run on the main thread. It renames
                // the literal "ScenePicture" image to SuperGateWay_BackgoundImage_ plus the sid,
                // records the sid with the image path through SuperGateWay.Scene.Add, and appends
                // the returned scene unless one with its uid is listed. Any exception is
                // swallowed, and the finally still closes the dialog and calls refreshAction.
                Action<SuperGateWay.Scene> action = new Action<SuperGateWay.Scene>((SuperGateWay.Scene obj) =>
                {
                    Application.RunOnMainThread(() =>
                    {
                        try
                        {
                            if (btnBG.UnSelectedImagePath == "ScenePicture")
                            {//背景图如果是默认的，则使用Room名称-Device进行存储。
                                FileUtils.ReNameFile(btnBG.UnSelectedImagePath, "SuperGateWay_BackgoundImage_" + scene.sid);
                                btnBG.UnSelectedImagePath = "SuperGateWay_BackgoundImage_" + scene.sid;
                            }
                            // Scene.Add runs for new and modified scenes alike, keyed by sid,
                            // whether or not the picture was renamed.
                            SuperGateWay.Scene.Add(scene.sid, btnBG.UnSelectedImagePath);
                            if (obj != null)
                            {
                                // The uid check keeps an already listed scene, as after a modify,
                                // from being added a second time.
                                if (superGateWay.Scenes.Find(o => o.uid == obj.uid) == null)
                                    superGateWay.Scenes.Add(obj);
                            }

                        }
                        catch { }
                        finally
                        {
                            Application.RunOnMainThread(() =>
                            {
                                AddNewSceneDialog.Close();
                                refreshAction();
                            });
                        }
                    });
                });
                // A null sid marks a new scene: it gets a fresh SuperGateWay.Scene.NewSid before
                // AppendScene, so the callback's image key uses that sid; a scene that already has
                // a sid goes through ModifyScene.
                if (scene.sid == null)
                {
                    scene.sid = SuperGateWay.Scene.NewSid;
                    SuperGateWay.Control.AppendScene(scene, action, null);
                }
                else
                {
                    SuperGateWay.Control.ModifyScene(scene, action);
                }
                // Saves the gateway under the name "SceneListFilePath" in the handler itself,
                // right after the append or modify call returns, not inside the callback.
                superGateWay.save("SceneListFilePath");
            };
            AddNewSceneDialog.Show();
        }
    }
}
