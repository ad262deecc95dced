/*
 * Lets the user edit which devices a scene contains and what state each device should take in it.
 * ShowScene reloads the scene from sceneFilePath and redraws the page. InitAllDevice turns each
 * stored device path into a row through initDevice, and tapping a row opens
 * SetDialogForAddEquipment, which edits the scene's own copy of that device file, sends live
 * commands while the user adjusts, and writes the copy back only on Save. The add button's handler
 * comes from AddEquipment, whose dialog fills a grid through initAllLocalEquipment; selecting a
 * device copies it into a working list, and Confirm writes that list into the scene before calling
 * back into ShowScene. The two-argument constructor sets up the fields every step shares:
 * roomFilePath, sceneFilePath, room, scene and filesList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.SimpleControl.Phone;

namespace Shared.SimpleControl.Phone
{
    
    /// <summary>
    /// A full-screen FrameLayout page for one scene. Its paths and loaded objects live in fields so
    /// that dialogs and event handlers, which run long after the building method has returned, can
    /// reload and save the same files.
    /// </summary>
    public class UserAddSceneDevice : FrameLayout
    {
        /// <summary>
        /// Path of the room the scene belongs to. AddEquipment compares it with
        /// Scene.GlobalSceneFilePath to decide whether logic modules may be offered and which
        /// branch Confirm takes. The editor button also passes it on when the scene details are
        /// changed.
        /// </summary>
        string roomFilePath;
        /// <summary>
        /// Path of the scene JSON file. Every refresh, delete and confirm reads the scene again
        /// from this path. The editor callback in ShowScene can replace it, and all later reads and
        /// writes then use the new path.
        /// </summary>
        string sceneFilePath;
        /// <summary>
        /// Working Scene object. InitAllDevice and initAllLocalEquipment read DeviceFilePathList
        /// from it, so it must hold the contents loaded by ShowScene. The delete handler in
        /// initDevice also reassigns it from disk.
        /// </summary>
        Scene scene;
        /// <summary>
        /// Snapshot of candidate device file names, taken once in the constructor. AddEquipment
        /// filters this same list each time its dialog opens, so files created after construction
        /// are not offered by this instance.
        /// </summary>
        List<string>filesList;
        /// <summary>
        /// Room looked up from roomFilePath. initAllLocalEquipment uses its DeviceFilePathList to
        /// hide devices that belong to other rooms; when it is null, no room filter is applied.
        /// </summary>
        Room room;
        

        /// <summary>
        /// Sets only the background colour. The paths, room, scene and file list stay null, so the
        /// other methods depend on the two-argument constructor having been used.
        /// </summary>
        public UserAddSceneDevice()
        {

            this.BackgroundColor = SkinStyle.Current.MainColor;
        }

        /// <summary>
        /// Prepares the shared state: it stores both paths, resolves the room, gives scene a
        /// placeholder and takes the file snapshot. The scene file itself is not read here;
        /// ShowScene does that.
        /// </summary>
        public UserAddSceneDevice(string roomFilePath, string sceneFilePath)
        {
            this.roomFilePath = roomFilePath;
            // Resolved once here, so a later change to the room's device list is not seen by the
            // room filter in initAllLocalEquipment.
            this.room = Room.GetRoomByFilePath(roomFilePath);
            this.sceneFilePath = sceneFilePath;
            this.BackgroundColor = SkinStyle.Current.DialogColor;
            // A new instance always reaches this check with scene null, so a blank Scene is
            // created. It stands in until ShowScene replaces it with the stored scene.
            if (scene == null)
            {
                scene = new Scene();
            }
            // Keeps file names that split on '_' into exactly five parts; AddEquipment later reads
            // part 1 as the device type name. For example, a name made of Equipment, LightDimming
            // and three more parts is kept, while a name with only four parts is dropped.
            this.filesList = Shared.IO.FileUtils.ReadFiles(true).FindAll(obj => obj.Split('_').Length == 5);

        }

        /// <summary>
        /// Rebuilds the whole page from the file at sceneFilePath: a header with back, title and
        /// editor buttons, a caption bar, the scrolling device rows and, for scenes that are not
        /// bus scenes, an add button. This is the single refresh path. It runs again after a row is
        /// deleted and after devices are added, and its action is handed on so the back button can
        /// report the final scene path.
        /// </summary>
        public void ShowScene(Action<string> action)
        {
         
            this.BackgroundColor = SkinStyle.Current.MainColor;
            // Clears the previous build so that a repeated call does not stack a second copy of
            // every view on top of the first.
            this.RemoveAll();
            // Reloads the scene from disk so the rows show the latest saved list, including
            // changes written by the delete and add handlers. InitAllDevice below reads this
            // field.
            scene = Scene.GetSceneByFilePath(sceneFilePath);
            // Header strip 126 design units tall. The device list height below subtracts this same
            // 126 together with two 90-unit bars.
            var sceneView = new FrameLayout()
            {
                Height = Application.GetRealHeight(126),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            this.AddChidren(sceneView);

            var btnBack = new Button
            {
                Y = Application.GetRealHeight(35),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png"
            };
            // Reports sceneFilePath rather than the constructor argument, so a path changed by the
            // editor callback reaches the caller. The page then detaches itself from its parent.
            btnBack.MouseUpEventHandler += delegate
            {
                action(this.sceneFilePath);
                this.RemoveFromParent();
            };
            sceneView.AddChidren(btnBack);

            // Kept in a local so that the editor callback can rewrite the title after the scene
            // details change.
            var textButton = new Button
            {
                
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(400),
                TextAlignment = TextAlignment.Center,
                Text = scene.Name,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19f,
                Gravity = Gravity.CenterHorizontal
            };
            sceneView.AddChidren(textButton);

            // Editor button at the right of the header. It opens the scene detail editor rather
            // than acting on devices.
            var editor = new Button
            {
                X = Application.GetRealWidth(550),
                Y = Application.GetRealHeight(40),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png"
            };
            sceneView.AddChidren(editor);
            // Opens the scene detail editor only when the button is not in its selected state. The
            // callback receives the scene path after saving, stores it, reloads the scene and
            // shows the new name; later calls in this class use the stored path.
            editor.MouseUpEventHandler += delegate
            {
                if (!editor.IsSelected)
                {
                    new ScenePhoneMethod().AddOrUpdataSceneBaseMassage(this.roomFilePath, this.sceneFilePath, (newSceneFilePath) =>
                {
                    sceneFilePath = newSceneFilePath;
                    scene = Scene.GetSceneByFilePath(sceneFilePath);
                    textButton.Text = scene.Name;
                }, null);
                }
              
            };
            // Bar under the header, placed by reading sceneView.Bottom, that only carries the
            // device list caption.
            var sceneMessage = new FrameLayout()
            {
                Width =LayoutParams.MatchParent,
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.TitileView,
                Y = sceneView.Bottom
            };
            this.AddChidren(sceneMessage);

            // Caption text comes from the localized DeviceList string and is inset 30 units from
            // the left edge.
            var sceneName = new Button
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(30),
                TextID = R.MyInternationalizationString.DeviceList,
                TextAlignment = TextAlignment.CenterVertical,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 15f,
                BackgroundColor = SkinStyle.Current.TitileView
            };
            sceneMessage.AddChidren(sceneName);

            // The height is the design height minus 126 for the header and 90 for the caption bar,
            // less another 90 kept free at the bottom for the add button. With a design height of
            // 1000, the list is 694 units tall and ends at 910, and the 80-unit add button starts
            // at 920.
            var deviceList = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - 90 - 90),
                Y = sceneMessage.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            };

            this.AddChidren(deviceList);
            // Fills the list from the scene just loaded. The action is passed along so that rows
            // can rebuild the page through ShowScene after a delete.
            InitAllDevice(deviceList, action);
            // Bus scenes get no add button. Their rows can still be opened and deleted, but no
            // devices can be added from here.
            if (!scene.busScene)
            {
                var addButton = new Button
                {
                    Width = LayoutParams.MatchParent,
                    Height = Application.GetRealHeight(80),
                    Y = Application.GetRealHeight(Application.DesignHeight - 80),
                    BackgroundColor = SkinStyle.Current.MainColor,
                    TextAlignment = TextAlignment.Center,
                    TextID = R.MyInternationalizationString.AddNewDevice,
                    TextColor = SkinStyle.Current.TextColor1

                };
                // AddEquipment returns a new handler. The callback it is given redraws this page
                // with the same action after Confirm has saved the new list.
                addButton.MouseUpEventHandler += AddEquipment(() =>
                   ShowScene(action));
                this.AddChidren(addButton);
            }
           
       
        }

        /// <summary>
        /// Turns each path in scene.DeviceFilePathList into a row. Each file is read and parsed as
        /// Common only to learn its type and name; the type picks an icon and initDevice builds the
        /// row. Entries whose JSON parses to null are skipped. A type with no icon match still gets
        /// a row, with an empty icon path.
        /// </summary>
        public void InitAllDevice(VerticalScrolViewLayout deviceListView, Action<string> action)
        {
            foreach (var itemDeviceFilePath in scene.DeviceFilePathList)
            {
                // Reads the scene's copy of the device, not the Equipment_ file it was copied
                // from, so the names and states shown are the ones saved for this scene.
                var common = Newtonsoft.Json.JsonConvert.DeserializeObject<Common>(CommonPage.MyEncodingUTF8.GetString(Shared.IO.FileUtils.ReadFile(itemDeviceFilePath)));

                if (common == null)
                    continue;

                var imagePath = "";
                // Icons are grouped by family: universal devices, all light kinds, all curtain
                // kinds and all air conditioner kinds, plus single icons for floor heating, dry
                // contacts, fans and logic modules.
                if (common.Type == DeviceType.UniversalDevice)
                {
                    imagePath = "UniversalDevice/UniversalDevice.png";
                }
                else if (
                    common.Type == DeviceType.LightDimming ||
                    common.Type == DeviceType.LightSwitch ||
                    common.Type == DeviceType.LightRGB ||
                    common.Type == DeviceType.LightDALI ||
                    common.Type == DeviceType.LightMixSwitch ||
                    common.Type == DeviceType.LightMixDimming ||
                    common.Type == DeviceType.LightEnergySwitch)
                {
                    imagePath = "Item/Light.png";
                }
                else if (
                    common.Type == DeviceType.CurtainModel ||
                    common.Type == DeviceType.CurtainTrietex ||
                    common.Type == DeviceType.CurtainRoller)
                {
                    imagePath = "Curtain/Curtain.png";
                }
                else if (
                   common.Type == DeviceType.HVAC ||
                   common.Type == DeviceType.ACInfrared ||
                   common.Type == DeviceType.ACPanel)
                {
                    imagePath = "AC/AC.png";
                }
                else if (common.Type == DeviceType.FoolHeat)
                {
                    imagePath = "Item/FloorHeating.png";
                }
                else if (common.Type == DeviceType.DryContact)
                {
                    imagePath = "Item/DryContact.png";
                }
                else if (common.Type == DeviceType.FanModule)
                {
                    imagePath = "Fan/Fan.png";
                }
                else if (common.Type == DeviceType.LogicModule)
                {
                    imagePath = "Item/LogicModule.png";
                }


                // The device path travels with the row so that its delete and edit handlers act on
                // this exact scene entry.
                initDevice(common, action, imagePath, itemDeviceFilePath, deviceListView);
            }
        }

        /// <summary>
        /// Adds one row for a scene device: a Del view revealed on the right, the icon, the name
        /// and, except for logic modules, an arrow. Tapping the row, the name or the arrow opens
        /// the device editor; Del removes the entry from the scene and redraws the page.
        /// </summary>
        public void initDevice(Common common, Action<string> action, string iconPath, string deviceFilePath, VerticalScrolViewLayout v)
        {
            // The type is compared below as text against DeviceType names, the same form that
            // SetDialogForAddEquipment switches on.
            var deviceType = common.Type.ToString();
            // Appending an empty string turns a null name into empty label text.
            var deviceName = common.Name + "";
           
            var sceneRow = new RowLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(93)
            };
            v.AddChidren(sceneRow);

            // Attached with AddRightView, so the row reveals it from the right side instead of
            // laying it out with the other children.
            var btnRightDelete = new Button
            {
                Text = "Del",
                BackgroundColor = SkinStyle.Current.DelColor,
            };

            sceneRow.AddRightView( btnRightDelete);

            // Reloads the scene from disk instead of trusting the field, removes this path,
            // deletes the copied device file, writes the scene back and redraws. If the scene
            // cannot be loaded, nothing is changed.
            btnRightDelete.MouseUpEventHandler += delegate
            {
                scene = Scene.GetSceneByFilePath(sceneFilePath);
                if (scene == null)
                    return;
                scene.DeviceFilePathList.Remove(deviceFilePath);

                // Logic module files are kept because a global scene lists a logic module by its
                // source path rather than by a copy, so deleting that file would remove the shared
                // device record.
                if (deviceType != DeviceType.LogicModule.ToString())
                {
                    Shared.IO.FileUtils.DeleteFile(deviceFilePath);
                }
          
            // The scene must be written before ShowScene runs, because ShowScene reloads it from
            // this path; in the reverse order the page would redraw the old list.
            Shared.IO.FileUtils.WriteFileByBytes(sceneFilePath, CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(scene)));
                this.ShowScene(action);
                
            };



            // Icon is sized with GetRealHeight on both sides, so it stays square whatever the
            // screen's width scale.
            var sceneDeviceIcon = new Button
            {
                Width = Application.GetRealHeight(43),
                Height = Application.GetRealHeight(43),
                X = Application.GetRealWidth(30),
                UnSelectedImagePath = iconPath,
                Gravity = Gravity.CenterVertical,

            };
            sceneRow.AddChidren(sceneDeviceIcon);

            // The name label starts 10 units after the icon's right edge, computed from the icon's
            // own X and Width.
            var sceneDeviceName = new Button
            {
                Width = Application.GetRealWidth(342),
                Height = LayoutParams.MatchParent,
                Text = deviceName,
                TextAlignment = TextAlignment.CenterVertical,
                X = sceneDeviceIcon.X + sceneDeviceIcon.Width + Application.GetRealWidth(10),
                TextColor = SkinStyle.Current.TextColor1
            };
            sceneRow.AddChidren(sceneDeviceName);

            var sceneDeviceRightIcon = new Button
            {
                Width = Application.GetMinRealAverage(28),
                Height = Application.GetMinRealAverage(40),
                Gravity = Gravity.CenterVertical,
                X = Application.GetRealWidth(580),
                UnSelectedImagePath = "Item/Right.png",
                SelectedImagePath = "Item/RightSelected.png"
            };
            // Logic modules have no editor, so they get no arrow, and the shared handler below
            // returns early for them.
            if (deviceType != DeviceType.LogicModule.ToString())
            {
                sceneRow.AddChidren(sceneDeviceRightIcon);
            }
           

            // One handler serves the whole row, the name and the arrow, so a tap anywhere on the
            // row opens the same editor.
            EventHandler<MouseEventArgs> eventHandler = delegate
            {
                if (deviceType == DeviceType.LogicModule.ToString())
                {
                    return;
                }
                SetDialogForAddEquipment(deviceType, deviceFilePath);
            };
            sceneRow.MouseUpEventHandler += eventHandler;
            sceneDeviceRightIcon.MouseUpEventHandler += eventHandler;
            sceneDeviceName.MouseUpEventHandler += eventHandler;

        }        

        /// <summary>
        /// Opens a modal editor for one scene device. A common frame is built first (title, bottom
        /// bar, Cancel and Save). The switch on the type name then reads the device file into its
        /// concrete class, adds the controls for that type and attaches the Save handler. Controls
        /// change the in-memory object, and many also send live commands to the device. Only Save
        /// writes the object back to deviceFilePath; Cancel closes without writing. If the device
        /// file parses to null, the method returns before dialog.Show, so nothing appears.
        /// </summary>
        public void SetDialogForAddEquipment(string deviceType, string deviceFilePath)
        {
            Dialog dialog = new Dialog();

            // Default panel of 480 by 560. The DALI branch adds a larger panel and the RGB branch
            // enlarges this one.
            var dialogView = new FrameLayout()
            {
                BackgroundColor = SkinStyle.Current.SceneDialogColor,
                Width = Application.GetRealWidth(480),
                Height =
                                Application.GetRealHeight(560),
                Radius =5,
                BorderWidth = 0,
                BorderColor = SkinStyle.Current.Transparent,
              
                Gravity = Gravity.Center
            };

            dialog.AddChidren(dialogView);

            // The title text is filled in by each case with the device name.
            var title = new Button
            {
                Height = Application.GetRealHeight(80),
                BackgroundColor = SkinStyle.Current.SceneDialogTitleColor,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.DialogTextColor,
            };

            dialogView.AddChidren(title);

            // Placed at 480 with a height of 83, so it sits along the bottom of the 560-unit
            // panel.
            var bottomBar = new FrameLayout()
            {
                Y = Application.GetRealHeight(480),
                BackgroundColor = SkinStyle.Current.LineColor2,
                Height = Application.GetRealHeight(83)
            };

            dialogView.AddChidren(bottomBar);

            // Cancel only closes the dialog. State already sent to the device while editing stays
            // sent, but the file is unchanged.
            var btnCancel = new Button
            {
                Width = Application.GetRealWidth(238),
                TextID = R.MyInternationalizationString.Cancel,
                BackgroundColor = SkinStyle.Current.SceneDialogTitleColor
            };
            bottomBar.AddChidren(btnCancel);
            btnCancel.MouseUpEventHandler += delegate
            {
                dialog.Close();
            };

            // Starts at 242, beside the 238-wide Cancel button. Its handler is added inside each
            // case, and some cases assign a new button to this variable before attaching the
            // handler.
            var savebtn = new Button
            {
                Width = Application.GetRealWidth(240),
                BackgroundColor = SkinStyle.Current.SceneDialogTitleColor,
                X = Application.GetRealWidth(242),
                TextID = R.MyInternationalizationString.SAVE
            };
            bottomBar.AddChidren(savebtn);

            // Matches the type name string, so each case label must equal the DeviceType member
            // name that initDevice passed in.
            switch (deviceType)
            {
                // Plain switches, energy switches and switch sockets share one editor: a delay
                // field and On/Off buttons.
                case "LightSwitch":
                case "LightEnergySwitch":
                case "LightSwitchSocket":
                    #region
                    // Reads with System.Text.Encoding.UTF8, while the Save handler writes with
                    // CommonPage.MyEncodingUTF8.
                    var lightSwitch = Newtonsoft.Json.JsonConvert.DeserializeObject<LightSwitch>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));

                    if (lightSwitch == null)
                        return;

                    title.Text = lightSwitch.Name;


                    var delayTimeText = new Button()
                    {
                        X = Application.GetRealWidth(30),
                        Y = Application.GetRealHeight(100),
                        Width = Application.GetRealWidth(420),
                        Height = Application.GetRealHeight(70),
                        TextID = R.MyInternationalizationString.DelayTime,
                        TextAlignment = TextAlignment.CenterVertical,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    // Sockets hide the delay label and field. The field is still created and
                    // filled, though, so for sockets the Save handler's delay check passes with
                    // the stored value.
                    if (!lightSwitch.IsSocket) {
                        dialogView.AddChidren(delayTimeText);
                    }
                   

                    var etDelayTime = new EditText
                    {
                        X = delayTimeText.X,
                        Y = delayTimeText.Bottom + Application.GetRealHeight(10),
                        Width = delayTimeText.Width,
                        Height = delayTimeText.Height,
                        TextAlignment = TextAlignment.CenterVertical
                    };
                    // The delay is stored as two bytes: high times 256 plus low. High 1 and low 44
                    // give 300, shown with a leading space; Trim removes that space before parsing
                    // on Save.
                    etDelayTime.Text = " " + (lightSwitch.DelayTimeHeight * 256 + lightSwitch.DelayTimeLow).ToString();

                    etDelayTime.BackgroundColor = SkinStyle.Current.SceneDialogColor;
                    etDelayTime.TextColor = SkinStyle.Current.TextColor1;
                    etDelayTime.BorderColor = SkinStyle.Current.BorderColor;

                    etDelayTime.BorderWidth = 2;
                    etDelayTime.Radius = 5;
                    if (!lightSwitch.IsSocket)
                    {
                        dialogView.AddChidren(etDelayTime);
                    }

                    // On and Off sit side by side at Y 320, 40 units apart, and only one of them
                    // is selected at a time.
                    var btnOn = new Button
                    {
                        Width = Application.GetRealWidth(150),
                        Height = Application.GetRealHeight(70),
                        X = Application.GetRealWidth(70),
                        Y = Application.GetRealHeight(320),
                        BackgroundColor = SkinStyle.Current.ButtonColor,
                        SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                        BorderWidth = 0,
                        Radius = 5,
                        TextColor = SkinStyle.Current.TextColor1,
                        BorderColor = SkinStyle.Current.BorderColor,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.ON
                    };
                    dialogView.AddChidren(btnOn);

                    var btnOff = new Button
                    {
                        Width = Application.GetRealWidth(150),
                        Height = Application.GetRealHeight(70),
                        X = btnOn.Right + Application.GetRealWidth(40),
                        Y = Application.GetRealHeight(320),
                        BackgroundColor = SkinStyle.Current.ButtonColor,
                        SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                        BorderWidth = 0,
                        Radius = 5,
                        TextColor = SkinStyle.Current.TextColor1,
                        BorderColor = SkinStyle.Current.BorderColor,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.OFF
                    };
                    dialogView.AddChidren(btnOff);

                    // The initial choice follows the stored brightness: 0 selects Off, and any
                    // other value selects On.
                    if (lightSwitch.CurrentBrightness == 0)
                    {
                        btnOn.IsSelected = false;
                        btnOff.IsSelected = true;
                    }
                    else
                    {
                        btnOn.IsSelected = true;
                        btnOff.IsSelected = false;
                    }

                    // Sets brightness to 100 and immediately sends SetSingleLight with the loop,
                    // the brightness and two zero bytes, so the light reacts while the user edits.
                    // The value is kept for the scene only if Save is pressed.
                    btnOn.MouseUpEventHandler += delegate
                    {
                        btnOn.IsSelected = true;
                        btnOff.IsSelected = false;
                        lightSwitch.CurrentBrightness = 100;
                        Control.ControlBytesSend(Command.SetSingleLight, lightSwitch.SubnetID, lightSwitch.DeviceID, new byte[] { lightSwitch.LoopID, lightSwitch.CurrentBrightness, 0, 0 });
                    };

                    // Same as On, with brightness 0.
                    btnOff.MouseUpEventHandler += delegate
                    {
                        btnOn.IsSelected = false;
                        btnOff.IsSelected = true;
                        lightSwitch.CurrentBrightness = 0;
                        Control.ControlBytesSend(Command.SetSingleLight, lightSwitch.SubnetID, lightSwitch.DeviceID, new byte[] { lightSwitch.LoopID, lightSwitch.CurrentBrightness, 0, 0 });
                    };
                    // Accepts a whole number from 0 to 3600. Anything else, including text that
                    // does not parse, shows the same alert and leaves the dialog open without
                    // writing.
                    savebtn.MouseUpEventHandler += delegate
                    {
                        int delay;
                        if (int.TryParse(etDelayTime.Text.Trim().ToString(), out delay))
                        {
                            if (delay > 3600 || delay < 0)
                            {
                                Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close));
                                alert.Show();
                                return;
                            }
                        }
                        else
                        {
                            Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close));
                            alert.Show();
                            return;
                        }

                        // Splits the delay back into two bytes. 3600 gives high 14 and low 16,
                        // since 14 times 256 is 3584; any value up to 3600 keeps the high byte at
                        // 14 or below.
                        lightSwitch.DelayTimeHeight = (byte)(System.Convert.ToInt32(etDelayTime.Text.Trim())/256);
                        lightSwitch.DelayTimeLow = (byte)(System.Convert.ToInt32(etDelayTime.Text.Trim()) %256);
                        // Writes the whole edited object, including any On/Off change, over the
                        // scene's copy of the device.
                        Shared.IO.FileUtils.WriteFileByBytes(deviceFilePath, CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(lightSwitch)));
                        dialog.Close();
                    };
                    #endregion
                    break;
                // Mixed-module switches use the same editor as plain switches, but their commands
                // address the device by PhysicsLoopID instead of LoopID.
                case "LightMixSwitch"://混动开关
                    var lightSwitch2 = Newtonsoft.Json.JsonConvert.DeserializeObject<LightMixSwitch>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));
                    title.Text = lightSwitch2.Name;

                    var delayTimeText2 = new Button()
                    {
                        X = Application.GetRealWidth(30),
                        Y = Application.GetRealHeight(100),
                        Width = Application.GetRealWidth(420),
                        Height = Application.GetRealHeight(70),
                        TextID = R.MyInternationalizationString.DelayTime,
                        TextAlignment = TextAlignment.CenterVertical,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    if (!lightSwitch2.IsSocket)
                    {
                        dialogView.AddChidren(delayTimeText2);
                    }

                 

                    var etDelayTime2 = new EditText
                    {
                        X = delayTimeText2.X,
                        Y = delayTimeText2.Bottom + Application.GetRealHeight(10),
                        Width = delayTimeText2.Width,
                        Height = delayTimeText2.Height,
                        TextAlignment = TextAlignment.CenterVertical
                    };
                    // Same two-byte delay encoding as the plain switch editor: high times 256 plus
                    // low.
                    etDelayTime2.Text = " " + (lightSwitch2.DelayTimeHeight * 256 + lightSwitch2.DelayTimeLow).ToString();

                    etDelayTime2.BackgroundColor = SkinStyle.Current.SceneDialogColor;
                    etDelayTime2.TextColor = SkinStyle.Current.TextColor1;
                    etDelayTime2.BorderColor = SkinStyle.Current.BorderColor;

                    etDelayTime2.BorderWidth = 2;
                    etDelayTime2.Radius = 5;
                    if (!lightSwitch2.IsSocket)
                    {
                        dialogView.AddChidren(etDelayTime2);
                    }

                    var btnOn2 = new Button
                    {
                        Width = Application.GetRealWidth(150),
                        Height = Application.GetRealHeight(70),
                        X = Application.GetRealWidth(70),
                        Y = Application.GetRealHeight(320),
                        BackgroundColor = SkinStyle.Current.ButtonColor,
                        SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                        BorderWidth = 0,
                        Radius = 5,
                        TextColor = SkinStyle.Current.TextColor1,
                        BorderColor = SkinStyle.Current.BorderColor,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.ON
                    };
                    dialogView.AddChidren(btnOn2);

                    var btnOff2 = new Button
                    {
                        Width = Application.GetRealWidth(150),
                        Height = Application.GetRealHeight(70),
                        X = btnOn2.Right + Application.GetRealWidth(40),
                        Y = Application.GetRealHeight(320),
                        BackgroundColor = SkinStyle.Current.ButtonColor,
                        SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                        BorderWidth = 0,
                        Radius = 5,
                        TextColor = SkinStyle.Current.TextColor1,
                        BorderColor = SkinStyle.Current.BorderColor,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.OFF
                    };
                    dialogView.AddChidren(btnOff2);

                    // The initial selection follows the stored brightness in the same way: 0
                    // selects Off.
                    if (lightSwitch2.CurrentBrightness == 0)
                    {
                        btnOn2.IsSelected = false;
                        btnOff2.IsSelected = true;
                    }
                    else
                    {
                        btnOn2.IsSelected = true;
                        btnOff2.IsSelected = false;
                    }

                    // Sets brightness to 100 and sends it at once, with PhysicsLoopID as the first
                    // payload byte.
                    btnOn2.MouseUpEventHandler += delegate
                    {
                        btnOn2.IsSelected = true;
                        btnOff2.IsSelected = false;
                        lightSwitch2.CurrentBrightness = 100;

                        Control.ControlBytesSend(Command.SetSingleLight, lightSwitch2.SubnetID, lightSwitch2.DeviceID, new byte[] { lightSwitch2.PhysicsLoopID, lightSwitch2.CurrentBrightness, 0, 0 });
                    };

                    btnOff2.MouseUpEventHandler += delegate
                    {
                        btnOn2.IsSelected = false;
                        btnOff2.IsSelected = true;
                        lightSwitch2.CurrentBrightness = 0;

                        Control.ControlBytesSend(Command.SetSingleLight, lightSwitch2.SubnetID, lightSwitch2.DeviceID, new byte[] { lightSwitch2.PhysicsLoopID, lightSwitch2.CurrentBrightness, 0, 0 });
                    };

                    // Same 0 to 3600 validation and two-byte split as the plain switch editor;
                    // only the object and its fields differ.
                    savebtn.MouseUpEventHandler += delegate
                    {
                        int delay;
                        if (int.TryParse(etDelayTime2.Text.Trim().ToString(),out delay))
                        {
                            if (delay > 3600 || delay < 0) 
                            {
                                Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip),Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo),Language.StringByID(R.MyInternationalizationString.Close));
                                alert.Show();
                                return;
                            }
                        }
                        else
                        {
                            Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close));
                            alert.Show();
                            return;
                        }
                       
                        lightSwitch2.DelayTimeHeight = (byte)(System.Convert.ToInt32(etDelayTime2.Text.Trim()) / 256);
                        lightSwitch2.DelayTimeLow = (byte)(System.Convert.ToInt32(etDelayTime2.Text.Trim()) % 256);
                        Shared.IO.FileUtils.WriteFileByBytes(deviceFilePath, CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(lightSwitch2)));
                        dialog.Close();
                    };

                    break;
                // Dimmers show a delay field plus either On/Off buttons or a brightness slider,
                // depending on whether CommonLoopID is listed in
                // UserConfig.Instance.UnEnableDimmingLight.
                case "LightDimming":
                    #region
                    var lightDimming = Newtonsoft.Json.JsonConvert.DeserializeObject<LightDimming>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));

                    if (lightDimming == null)
                        return;

                    title.Text = lightDimming.Name;

                    var delayTimeText3 = new Button()
                    {
                        X = Application.GetRealWidth(30),
                        Y = Application.GetRealHeight(100),
                        Width = Application.GetRealWidth(420),
                        Height = Application.GetRealHeight(70),
                        TextID = R.MyInternationalizationString.DelayTime,
                        TextAlignment = TextAlignment.CenterVertical,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    dialogView.AddChidren(delayTimeText3);

                    var etDelayTime3 = new EditText
                    {
                        X = delayTimeText3.X,
                        Y = delayTimeText3.Bottom + Application.GetRealHeight(10),
                        Width = delayTimeText3.Width,
                        Height = delayTimeText3.Height,
                        TextAlignment = TextAlignment.CenterVertical
                    };
                    // The same two-byte delay value is shown here, with the leading space that
                    // Trim later removes.
                    etDelayTime3.Text = " " + (lightDimming.DelayTimeHeight * 256 + lightDimming.DelayTimeLow).ToString();

                    etDelayTime3.BackgroundColor = SkinStyle.Current.SceneDialogColor;
                    etDelayTime3.TextColor = SkinStyle.Current.TextColor1;

                    etDelayTime3.Radius = 5;
                    etDelayTime3.BorderColor = SkinStyle.Current.BorderColor;
                    etDelayTime3.BorderWidth = 2;
                    dialogView.AddChidren(etDelayTime3);

                    // Loops listed in UnEnableDimmingLight get On/Off buttons; every other loop
                    // gets a slider.
                    if (UserConfig.Instance.UnEnableDimmingLight.Contains(lightDimming.CommonLoopID))
                    {
                        var btnOn3 = new Button
                        {
                            Width = Application.GetRealWidth(150),
                            Height = Application.GetRealHeight(50),
                            X = Application.GetRealWidth(70),
                            Y = Application.GetRealHeight(300),
                            BackgroundColor = SkinStyle.Current.ButtonColor,
                            SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                            BorderWidth = 1,
                            Radius = 5,
                            BorderColor = SkinStyle.Current.Transparent,
                            TextAlignment = TextAlignment.Center,
                            TextID = R.MyInternationalizationString.ON
                        };
                        dialogView.AddChidren(btnOn3);

                        var btnOff3 = new Button
                        {
                            Width = Application.GetRealWidth(150),
                            Height = Application.GetRealHeight(50),
                            X = btnOn3.Right + Application.GetRealWidth(40),
                            Y = Application.GetRealHeight(300),
                            BackgroundColor = SkinStyle.Current.ButtonColor,
                            SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                            BorderWidth = 1,
                            Radius = 5,
                            BorderColor = SkinStyle.Current.Transparent,
                            TextAlignment = TextAlignment.Center,
                            TextID = R.MyInternationalizationString.OFF
                        };
                        dialogView.AddChidren(btnOff3);

                        // Initial selection follows the stored brightness: 0 selects Off, any
                        // other value selects On.
                        if (lightDimming.CurrentBrightness == 0)
                        {
                            btnOn3.IsSelected = false;
                            btnOff3.IsSelected = true;
                        }
                        else
                        {
                            btnOn3.IsSelected = true;
                            btnOff3.IsSelected = false;
                        }
                        // These buttons only set CurrentBrightness to 100 or 0 in memory and send
                        // no command. The value is stored when Save is pressed.
                        btnOn3.MouseUpEventHandler += delegate
                        {
                            btnOn3.IsSelected = true;
                            btnOff3.IsSelected = false;
                            lightDimming.CurrentBrightness = 100;
                        };

                        btnOff3.MouseUpEventHandler += delegate
                        {
                            btnOn3.IsSelected = false;
                            btnOff3.IsSelected = true;
                            lightDimming.CurrentBrightness = 0;
                        };
                    }
                    else
                    {

                        // Frame for the slider, 320 wide; the percentage label is placed 10 units
                        // after its right edge.
                        var brightnessLayout = new FrameLayout
                        {
                            Width = Application.GetRealWidth(320),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(70),
                            Y = Application.GetRealHeight(300)

                        };
                        dialogView.AddChidren(brightnessLayout);

                        // Tag holds the time of the last command sent from this slider. MinValue
                        // lets the first change send at once.
                        var horizontalSeekBar = new HorizontalSeekBar
                        {
                            Tag = DateTime.MinValue,
                            ThumbColor = SkinStyle.Current.ThumbColor2,
                        };
                        brightnessLayout.AddChidren(horizontalSeekBar);
                        // The slider starts at the stored brightness.
                        horizontalSeekBar.Progress = lightDimming.CurrentBrightness;



                        //最大亮度
                        var btnMaxBrightness = new Button
                        {
                            Width = Application.GetRealWidth(90),
                            Height = Application.GetRealHeight(80),
                            X = brightnessLayout.Right + Application.GetRealWidth(10),
                            Y = Application.GetRealHeight(300),

                            Text = lightDimming.CurrentBrightness + "%",
                            TextAlignment = TextAlignment.CenterVertical,
                            TextColor = SkinStyle.Current.TextColor1
                        };
                        dialogView.AddChidren(btnMaxBrightness);



                        // Updates the percentage on every change but sends at most one command per
                        // 100 ms. Each change starts a background task that compares the current
                        // time with the time in Tag, so changes at 0, 40 and 120 ms send only at 0
                        // and 120. The stored brightness changes here only at the ends, 0 and 100;
                        // the release handler stores the final value.
                        horizontalSeekBar.ProgressChanged += delegate (View sender, int e)
                        {
                            btnMaxBrightness.Text = horizontalSeekBar.Progress + "%";
                            System.Threading.Tasks.Task.Run(() =>
                            {
                                if ((DateTime.Now - (DateTime)sender.Tag).TotalMilliseconds < 100)
                                    return;
                                sender.Tag = DateTime.Now;

                                Control.ControlBytesSend(Command.SetSingleLight, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.LoopID, (byte)e, 0, 0 });
                            });
                            if (horizontalSeekBar.Progress == 100 || horizontalSeekBar.Progress == 0)
                            {
                                lightDimming.CurrentBrightness = (byte)horizontalSeekBar.Progress;
                            }

                        };


                        // On release, Tag is stamped first, so throttled tasks still pending
                        // within 100 ms skip their send. The final position is then stored and
                        // sent with SendCount.Three, so the end value does not depend on the
                        // throttle.
                        horizontalSeekBar.MouseUpEventHandler += delegate
                        {
                            horizontalSeekBar.Tag = DateTime.Now;
                            lightDimming.CurrentBrightness = (byte)horizontalSeekBar.Progress;
                            btnMaxBrightness.Text = horizontalSeekBar.Progress + "%";
                            Control.ControlBytesSend(Command.SetSingleLight, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.LoopID, (byte)horizontalSeekBar.Progress, 0, 0 }, SendCount.Three);
                            lightDimming.CurrentBrightness = (byte)horizontalSeekBar.Progress;
                        };
                    }
                  

                    // Validates and stores the delay as in the switch editors. The brightness set
                    // by the buttons or slider is saved in the same write.
                    savebtn.MouseUpEventHandler += delegate
                    {
                        int delay;
                        if (int.TryParse(etDelayTime3.Text.Trim().ToString(), out delay))
                        {
                            if (delay > 3600 || delay < 0)
                            {
                                Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close));
                                alert.Show();
                                return;
                            }
                        }
                        else
                        {
                            Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close));
                            alert.Show();
                            return;
                        }
                        lightDimming.DelayTimeHeight = (byte)(System.Convert.ToInt32(etDelayTime3.Text.Trim()) / 256);
                        lightDimming.DelayTimeLow = (byte)(System.Convert.ToInt32( etDelayTime3.Text.Trim()) % 256);
                        Shared.IO.FileUtils.WriteFileByBytes(deviceFilePath, CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(lightDimming)));
                        dialog.Close();
                    };
                    #endregion
                    break;
                // DALI lights get a larger editor with delay, brightness and colour temperature
                // controls. A new 500 by 660 panel is added to the same dialog, the title is moved
                // onto it, and a new bottom bar, Cancel and Save are built. Because savebtn now
                // refers to the new button, the Save handler attached later in this case goes to
                // it.
                case "LightDALI":
                    #region
                    var lightDALI = Newtonsoft.Json.JsonConvert.DeserializeObject<LightDALI>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));

                    if (lightDALI == null)
                        return;

                    dialogView = new FrameLayout()
                    {
                        BackgroundColor = SkinStyle.Current.SceneDialogColor,
                        Width = Application.GetRealWidth(500),
                        Height = Application.GetRealHeight(660),
                        Radius = 5,
                        BorderWidth = 0,
                        BorderColor = SkinStyle.Current.Transparent,
                        Gravity = Gravity.Center
                    };

                    dialog.AddChidren(dialogView);
                    dialogView.AddChidren(title);

                    // Bottom bar placed at 570 with a height of 91, so it ends at the bottom of
                    // the 660-unit panel.
                    bottomBar = new FrameLayout()
                    {
                        Y = Application.GetRealHeight(570),
                        BackgroundColor = SkinStyle.Current.LineColor2,
                        Height = Application.GetRealHeight(91)
                    };

                    dialogView.AddChidren(bottomBar);

                    // Reassigned so that the new Cancel on the larger panel gets its own close
                    // handler.
                    btnCancel = new Button
                    {
                        Width = Application.GetRealWidth(250),
                        TextID = R.MyInternationalizationString.Cancel,
                        BackgroundColor = SkinStyle.Current.SceneDialogTitleColor
                    };
                    bottomBar.AddChidren(btnCancel);
                    btnCancel.MouseUpEventHandler += delegate
                    {
                        dialog.Close();
                    };

                    // The new Save sits at 252, beside the 250-wide Cancel.
                    savebtn = new Button
                    {
                        Width = Application.GetRealWidth(250),
                        BackgroundColor = SkinStyle.Current.SceneDialogTitleColor,
                        X = Application.GetRealWidth(252),
                        TextID = R.MyInternationalizationString.SAVE
                    };
                    bottomBar.AddChidren(savebtn);

                    title.Text = lightDALI.Name;

                    var delayTextTitle = new Button()
                    {
                        X = Application.GetRealWidth(30),
                        Y = Application.GetRealHeight(100),
                        Width = Application.GetRealWidth(420),
                        Height = Application.GetRealHeight(70),
                        TextID = R.MyInternationalizationString.DelayTime,
                        TextAlignment = TextAlignment.CenterVertical,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    dialogView.AddChidren(delayTextTitle);

                    var etDelayTime4 = new EditText
                    {
                        X = delayTextTitle.X,
                        Y = delayTextTitle.Bottom + Application.GetRealHeight(10),
                        Width = delayTextTitle.Width,
                        Height = delayTextTitle.Height,
                        TextAlignment = TextAlignment.CenterVertical
                    };
                    // Same two-byte delay encoding as the other light editors.
                    etDelayTime4.Text = " " + (lightDALI.DelayTimeHeight * 256 + lightDALI.DelayTimeLow).ToString();

                    etDelayTime4.BackgroundColor = SkinStyle.Current.SceneDialogColor;
                    etDelayTime4.TextColor = SkinStyle.Current.TextColor1;
                    etDelayTime4.Radius = 5;
                    etDelayTime4.BorderColor = SkinStyle.Current.BorderColor;
                    etDelayTime4.BorderWidth = 2;
                    dialogView.AddChidren(etDelayTime4);

                    // Shows the localized brightness word followed by the value and a percent
                    // sign, and is rewritten as the slider moves.
                    var curBrightnessText = new Button
                    {
                        X = Application.GetRealWidth(30),
                        Y = etDelayTime4.Bottom + Application.GetRealHeight(10),
                        Width = Application.GetRealWidth(380),
                        Height = Application.GetRealHeight(60),
                        TextAlignment = TextAlignment.CenterVertical,
                        TextColor = SkinStyle.Current.TextColor1,
                        Text = Language.StringByID(R.MyInternationalizationString.brightness) + "  " + lightDALI.CurrentBrightness + "%"
                    };
                    dialogView.AddChidren(curBrightnessText);

                    //最大亮度
                    var brightnessLayout4 = new FrameLayout
                    {

                        Y = curBrightnessText.Bottom,
                        Height = Application.GetRealHeight(80)
                    };
                    dialogView.AddChidren(brightnessLayout4);

                    var horizontalSeekBar4 = new HorizontalSeekBar
                    {
                        Width = Application.GetRealWidth(440),
                        Height = Application.GetRealHeight(80),
                        X = Application.GetRealWidth(30),
                        Gravity = Gravity.CenterVertical
                    };
                    // Tag is this slider's own throttle timestamp, separate from the tone slider's
                    // timestamp.
                    horizontalSeekBar4.Tag = DateTime.MinValue;
                    horizontalSeekBar4.ThumbColor = SkinStyle.Current.SelectedColor;
                    horizontalSeekBar4.Progress = lightDALI.CurrentBrightness;


                    brightnessLayout4.AddChidren(horizontalSeekBar4);

                    // Stores every value in both CurrentBrightness and LastOpenBrightness. The
                    // ends, 0 and 100, are sent right away on the UI thread and stamp Tag, so the
                    // throttle never drops them. Values in between go to a background thread that
                    // sends only if 100 ms have passed since the last stamp.
                    horizontalSeekBar4.ProgressChanged += delegate (View sender, int e)
                    {
                        curBrightnessText.Text = Language.StringByID(R.MyInternationalizationString.brightness) + "  " + horizontalSeekBar4.Progress + "%";
                        lightDALI.LastOpenBrightness = lightDALI.CurrentBrightness = (byte)e;
                        if (e == 0 || e == 100)
                        {
                            sender.Tag = DateTime.Now;
                            Control.ControlBytesSend(Command.SetSingleLight, lightDALI.SubnetID, lightDALI.DeviceID, new byte[] { lightDALI.LoopID, (byte)e, 0, 0 });
                            lightDALI.LastOpenBrightness = lightDALI.CurrentBrightness = (byte)e;
                        }
                        else
                        {
                            new System.Threading.Thread(() =>
                            {
                                if ((DateTime.Now - (DateTime)sender.Tag).TotalMilliseconds < 100)
                                    return;
                                sender.Tag = DateTime.Now;

                                Control.ControlBytesSend(Command.SetSingleLight, lightDALI.SubnetID, lightDALI.DeviceID, new byte[] { lightDALI.LoopID, (byte)e, 0, 0 });
                            })
                            { IsBackground = true }.Start();
                        }

                    };


                    // On release, Tag is stamped and the final position is stored and sent with
                    // SendCount.Three, so throttled sends still pending skip.
                    horizontalSeekBar4.MouseUpEventHandler += delegate
                    {
                        horizontalSeekBar4.Tag = DateTime.Now;
                        lightDALI.CurrentBrightness = (byte)horizontalSeekBar4.Progress;
                        curBrightnessText.Text = Language.StringByID(R.MyInternationalizationString.brightness) + "  " + horizontalSeekBar4.Progress + "%";
                        Control.ControlBytesSend(Command.SetSingleLight, lightDALI.SubnetID, lightDALI.DeviceID, new byte[] { lightDALI.LoopID, (byte)horizontalSeekBar4.Progress, 0, 0 }, SendCount.Three);
                    };

                    // The tone label shows the localized tone word, the CurTone value and a K
                    // suffix, and is rewritten whenever the tone slider changes.
                    var curColorText = new Button
                    {
                        X = Application.GetRealWidth(30),
                        Y = brightnessLayout4.Bottom,
                        Width = Application.GetRealWidth(380),
                        Height = Application.GetRealHeight(70),

                        TextAlignment = TextAlignment.CenterVertical,
                        TextColor = SkinStyle.Current.TextColor1,
                        Text = Language.StringByID(R.MyInternationalizationString.Tones) + "  " + lightDALI.CurTone + "K"
                    };
                    var btnCurTone = curColorText;
                    dialogView.AddChidren(btnCurTone);

                    //色温
                    var toneLayout = new FrameLayout
                    {
                        Y = btnCurTone.Bottom,
                        Height = Application.GetRealHeight(60)

                    };
                    dialogView.AddChidren(toneLayout);

                    var horizontalSeekBar2 = new HorizontalSeekBar
                    {
                        Width = Application.GetRealWidth(440),
                        X = Application.GetRealWidth(30),
                        Gravity = Gravity.CenterVertical
                    };
                    horizontalSeekBar2.Tag = DateTime.MinValue;
                    horizontalSeekBar2.ThumbColor = SkinStyle.Current.SelectedColor;
                    // Each slider step is 100 kelvin. Max is the tone range divided by 100, and
                    // the position is the offset from the warm end divided by 100. With WarmTones
                    // 2700, TonesRange 3800 and CurTone 4000, Max is 38 and the slider starts at
                    // 13.
                    horizontalSeekBar2.Max = lightDALI.TonesRange / 100;
                    horizontalSeekBar2.Progress = (lightDALI.CurTone - lightDALI.WarmTones) / 100;
                    var horizontalToneSeekBar = horizontalSeekBar2;

                    toneLayout.AddChidren(horizontalToneSeekBar);

                    // Warm and cool captions sit under the left and right ends of the tone slider,
                    // which is where the lowest and highest steps lie.
                    var warmTones = new Button
                    {
                        Width = Application.GetRealWidth(90),
                        Height = Application.GetRealHeight(60),
                        X = Application.GetRealWidth(30),
                        TextID = R.MyInternationalizationString.Warm,
                        Y = toneLayout.Bottom,
                        TextAlignment = TextAlignment.Left,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    dialogView.AddChidren(warmTones);

                    var coldTones = new Button
                    {
                        Width = Application.GetRealWidth(90),
                        Height = Application.GetRealHeight(60),
                        X = Application.GetRealWidth(380),
                        Y = toneLayout.Bottom,

                        TextID = R.MyInternationalizationString.CoolTones,
                        TextAlignment = TextAlignment.Right,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    dialogView.AddChidren(coldTones);

                    horizontalToneSeekBar.ProgressChanged += delegate (View sender, int e)
                    {
                        // Converts the step back to kelvin and splits it into two bytes. Step 13
                        // with WarmTones 2700 gives 4000, stored as high 15 and low 160, because
                        // 15 times 256 is 3840.
                        int curTone = e * 100 + lightDALI.WarmTones;

                        lightDALI.CurTones_High = (byte)(curTone / 256);
                        lightDALI.CurTones_Low = (byte)(curTone % 256);

                        // The label is refreshed from lightDALI.CurTone after the two bytes have
                        // changed.
                        btnCurTone.Text = Language.StringByID(R.MyInternationalizationString.Tones) + "  " + lightDALI.CurTone + "K";
                        // Sends control_lamp_color_Temperature with the loop, high and low bytes,
                        // throttled to one send per 100 ms through the slider's Tag.
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            if ((DateTime.Now - (DateTime)sender.Tag).TotalMilliseconds < 100)
                                return;

                            sender.Tag = DateTime.Now;

                            Control.ControlBytesSend(Command.control_lamp_color_Temperature, lightDALI.SubnetID, lightDALI.DeviceID, new byte[] { lightDALI.LoopID, lightDALI.CurTones_High, lightDALI.CurTones_Low });
                        });
                    };


                    // On release, stamps Tag, recomputes the tone from the final step, sends it
                    // without the throttle and calls FileUtils.SaveEquipmentMessage with the
                    // device and its LoopID as text. The scene copy itself is written only by
                    // Save.
                    horizontalToneSeekBar.MouseUpEventHandler += delegate
                    {
                        horizontalToneSeekBar.Tag = DateTime.Now;
                        int curTone = horizontalToneSeekBar.Progress * 100 + lightDALI.WarmTones;

                        lightDALI.CurTones_High = (byte)(curTone / 256);
                        lightDALI.CurTones_Low = (byte)(curTone % 256);

                        btnCurTone.Text = Language.StringByID(R.MyInternationalizationString.Tones) + "  " + lightDALI.CurTone + "K";
                        Control.ControlBytesSend(Command.control_lamp_color_Temperature, lightDALI.SubnetID, lightDALI.DeviceID, new byte[] { lightDALI.LoopID,
                            lightDALI.CurTones_High,
                                lightDALI.CurTones_Low });
                        Shared.IO.FileUtils.SaveEquipmentMessage(lightDALI, lightDALI.LoopID.ToString());

                    };


                    // Validates the delay as in the other light editors and writes the DALI
                    // object, which already carries the brightness and tone bytes set by the
                    // sliders.
                    savebtn.MouseUpEventHandler += delegate
                    {

                        int delay;
                        if (int.TryParse(etDelayTime4.Text.Trim().ToString(), out delay))
                        {
                            if (delay > 3600 || delay < 0)
                            {
                                Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close));
                                alert.Show();
                                return;
                            }
                        }
                        else
                        {
                            Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close));
                            alert.Show();
                            return;
                        }
                        lightDALI.DelayTimeHeight = (byte)(System.Convert.ToInt32(etDelayTime4.Text.Trim()) / 256);
                        lightDALI.DelayTimeLow = (byte)(System.Convert.ToInt32(etDelayTime4.Text.Trim()) % 256);
                        Shared.IO.FileUtils.WriteFileByBytes(deviceFilePath, CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(lightDALI)));
                        dialog.Close();
                    };
                    #endregion
                    break;
                // Mixed-module dimmers work like the plain dimmer editor, but their commands carry
                // PhysicsLoopID and their slider stores every value, not only the ends.
                case "LightMixDimming":
                    #region
                    var lightDimming2 = Newtonsoft.Json.JsonConvert.DeserializeObject<LightMixDimming>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));

                    if (lightDimming2 == null)
                        return;

                    title.Text = lightDimming2.Name;

                    var delayTimeText4 = new Button()
                    {
                        X = Application.GetRealWidth(30),
                        Y = Application.GetRealHeight(100),
                        Width = Application.GetRealWidth(420),
                        Height = Application.GetRealHeight(70),
                        TextID = R.MyInternationalizationString.DelayTime,
                        TextAlignment = TextAlignment.CenterVertical,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    dialogView.AddChidren(delayTimeText4);

                    var etDelayTime5 = new EditText
                    {
                        X = delayTimeText4.X,
                        Y = delayTimeText4.Bottom + Application.GetRealHeight(10),
                        Width = delayTimeText4.Width,
                        Height = delayTimeText4.Height,
                        TextAlignment = TextAlignment.CenterVertical
                    };
                    // Same two-byte delay encoding, shown with a leading space that Trim removes
                    // on Save.
                    etDelayTime5.Text =" "+(lightDimming2.DelayTimeHeight * 256 + lightDimming2.DelayTimeLow).ToString();

                    etDelayTime5.BackgroundColor = SkinStyle.Current.SceneDialogColor;
                    etDelayTime5.TextColor = SkinStyle.Current.TextColor1;

                    etDelayTime5.Radius = 5;
                    etDelayTime5.BorderColor = SkinStyle.Current.BorderColor;

                    etDelayTime5.BorderWidth = 2;
                    dialogView.AddChidren(etDelayTime5);

                    // For loops listed in UnEnableDimmingLight, the On/Off buttons set the value
                    // in memory only, as for plain dimmers.
                    if (UserConfig.Instance.UnEnableDimmingLight.Contains(lightDimming2.CommonLoopID))
                    {
                        var btnOn4 = new Button
                        {
                            Width = Application.GetRealWidth(150),
                            Height = Application.GetRealHeight(50),
                            X = Application.GetRealWidth(70),
                            Y = Application.GetRealHeight(300),
                            BackgroundColor = SkinStyle.Current.ButtonColor,
                            SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                            BorderWidth = 1,
                            Radius = 5,
                            BorderColor = SkinStyle.Current.Transparent,
                            TextAlignment = TextAlignment.Center,
                            TextID = R.MyInternationalizationString.ON
                        };
                        dialogView.AddChidren(btnOn4);

                        var btnOff4 = new Button
                        {
                            Width = Application.GetRealWidth(150),
                            Height = Application.GetRealHeight(50),
                            X = btnOn4.Right + Application.GetRealWidth(40),
                            Y = Application.GetRealHeight(300),
                            BackgroundColor = SkinStyle.Current.ButtonColor,
                            SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                            BorderWidth = 1,
                            Radius = 5,
                            BorderColor = SkinStyle.Current.Transparent,
                            TextAlignment = TextAlignment.Center,
                            TextID = R.MyInternationalizationString.OFF
                        };
                        dialogView.AddChidren(btnOff4);

                        if (lightDimming2.CurrentBrightness == 0)
                        {
                            btnOn4.IsSelected = false;
                            btnOff4.IsSelected = true;
                        }
                        else
                        {
                            btnOn4.IsSelected = true;
                            btnOff4.IsSelected = false;
                        }
                        btnOn4.MouseUpEventHandler += delegate
                        {
                            btnOn4.IsSelected = true;
                            btnOff4.IsSelected = false;
                            lightDimming2.CurrentBrightness = 100;
                        };

                        btnOff4.MouseUpEventHandler += delegate
                        {
                            btnOn4.IsSelected = false;
                            btnOff4.IsSelected = true;
                            lightDimming2.CurrentBrightness = 0;
                        };

                    }
                    else
                    {
                        //亮度调节
                        var brightnessLayout2 = new FrameLayout
                        {
                            Width = Application.GetRealWidth(320),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(70),
                            Y = Application.GetRealHeight(300)

                        };
                        dialogView.AddChidren(brightnessLayout2);

                        var horizontalSeekBar3 = new HorizontalSeekBar
                        {
                            Tag = DateTime.MinValue,
                            ThumbColor = SkinStyle.Current.ThumbColor2,
                        };
                        brightnessLayout2.AddChidren(horizontalSeekBar3);
                        // The slider starts at the stored brightness, cast to int for Progress.
                        horizontalSeekBar3.Progress = (int)lightDimming2.CurrentBrightness;



                        //最大亮度
                        var btnMaxBrightness2 = new Button
                        {
                            Width = Application.GetRealWidth(90),
                            Height = Application.GetRealHeight(80),
                            X = brightnessLayout2.Right + Application.GetRealWidth(10),
                            Y = Application.GetRealHeight(300),

                            Text = lightDimming2.CurrentBrightness + "%",
                            TextAlignment = TextAlignment.CenterVertical,
                            TextColor = SkinStyle.Current.TextColor1
                        };
                        dialogView.AddChidren(btnMaxBrightness2);



                        // Uses the same 100 ms throttle on Tag as the plain dimmer.
                        // CurrentBrightness follows every change here, so the release handler
                        // below does not need to store it.
                        horizontalSeekBar3.ProgressChanged += delegate (View sender, int e)
                        {
                            btnMaxBrightness2.Text = horizontalSeekBar3.Progress + "%";
                            System.Threading.Tasks.Task.Run(() =>
                            {
                                if ((DateTime.Now - (DateTime)sender.Tag).TotalMilliseconds < 100)
                                    return;
                                sender.Tag = DateTime.Now;

                                Control.ControlBytesSend(Command.SetSingleLight, lightDimming2.SubnetID, lightDimming2.DeviceID, new byte[] { lightDimming2.PhysicsLoopID, (byte)e, 0, 0 });
                            });
                            lightDimming2.CurrentBrightness = System.Convert.ToByte(horizontalSeekBar3.Progress);

                        };


                        // Stamps Tag and sends the final position three times. The stored
                        // brightness already follows each change through the ProgressChanged
                        // handler.
                        horizontalSeekBar3.MouseUpEventHandler += delegate
                        {
                            horizontalSeekBar3.Tag = DateTime.Now;
                            btnMaxBrightness2.Text = horizontalSeekBar3.Progress + "%";
                            Control.ControlBytesSend(Command.SetSingleLight, lightDimming2.SubnetID, lightDimming2.DeviceID, new byte[] { lightDimming2.PhysicsLoopID, (byte)horizontalSeekBar3.Progress, 0, 0 }, SendCount.Three);
                        };
                    }
                  

                    // Same delay validation and two-byte split as the other light editors.
                    savebtn.MouseUpEventHandler += delegate
                    {
                        int delay;
                        if (int.TryParse(etDelayTime5.Text.Trim().ToString(),out delay))
                        {
                            if (delay > 3600 || delay < 0)
                            {
                                Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close));
                                alert.Show();
                                return;
                            }
                        }
                        else
                        {
                            Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip),Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo),Language.StringByID(R.MyInternationalizationString.Close));
                            alert.Show();
                            return;
                        }
                        lightDimming2.DelayTimeHeight = (byte)(System.Convert.ToInt32 (etDelayTime5.Text.Trim())/256);
                        lightDimming2.DelayTimeLow = (byte)(System.Convert.ToInt32(etDelayTime5.Text.Trim())%256);
                        Shared.IO.FileUtils.WriteFileByBytes(deviceFilePath, CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(lightDimming2)));
                        dialog.Close();
                    };

                    #endregion
                    break;
                // RGB lights are read as LightLogic and edited on a full-height panel with a
                // colour wheel, an on-delay stepper and a brightness slider. The controls write
                // into an 11-byte payload that SetLogicLoopColor sends, and Save copies the
                // payload's colour and brightness back into the object.
                case "LightRGB":
                  
                    LightLogic lightRGB = Newtonsoft.Json.JsonConvert.DeserializeObject<LightLogic>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));

                    if (lightRGB != null)
                    {
                        #region
                        // Payload layout: loop, brightness, a fixed 0xFE, open delay, close delay,
                        // a fixed 3, red, green, blue and two zeros. The colour wheel writes
                        // indices 6 to 8 and the slider writes index 1.
                        byte[] lightLigicBytes = new byte[] {
                            lightRGB.LoopID,
                             lightRGB.CurrentBrightness,
                             0XFE,
                             lightRGB.CustomDelayTimeOpen,
                             lightRGB.CustomDelayTimeClose,
                             3,
                             lightRGB.RStatus,
                             lightRGB.GStatus,
                             lightRGB.BStatus,
                             0,
                             0
                        };

                        if (lightLigicBytes == null)
                            lightLigicBytes = new byte[11];

                        // The RGB editor replaces the default panel size with the full design
                        // height so that the wheel, stepper and slider fit.
                        dialogView.Height = Application.GetRealHeight(Application.DesignHeight);
                        dialogView.Width = Application.GetRealHeight(640);
                        dialogView.Gravity = Gravity.Center;

                        // A 36-unit strip at the top, with the device name in a 90-unit bar below
                        // it, matching the header layout of the scene page.
                        var btnStatusBarHeight = new Button()
                        {
                            Height = Application.GetRealHeight(36),
                            BackgroundColor = SkinStyle.Current.MainColor,
                        };
                        dialogView.AddChidren(btnStatusBarHeight);
                        var editScene = new Button
                        {
                            Y = Application.GetRealHeight(36),
                            Height = Application.GetRealHeight(90),
                            TextAlignment = TextAlignment.Center,
                            Enable = false,
                            Text = lightRGB.Name,
                            TextColor = SkinStyle.Current.TextColor1,
                            BackgroundColor = SkinStyle.Current.MainColor,

                            TextSize = 19f
                        };
                        dialogView.AddChidren(editScene);

                        // The swatch colour is opaque ARGB built from bytes 6 to 8: 0xFF000000
                        // plus red times 65536, plus green times 256, plus blue. Red 255, green
                        // 128 and blue 0 give 0xFFFF8000.
                        var color = new Button()
                        {
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(40),
                            X = Application.GetRealWidth(20),
                            Y = editScene.Bottom + Application.GetRealHeight(50),
                            Radius = 5,
                            BackgroundColor = (uint)(
                                 0xff000000 +
                                lightLigicBytes[6] * 256 * 256 +
                                lightLigicBytes[7] * 256 +
                                lightLigicBytes[8])
                        };
                        dialogView.AddChidren(color);

                        // Caption under the swatch.
                        var colorText = new Button
                        {
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(40),
                            X = color.X,
                            Y = color.Bottom,
                            TextColor = SkinStyle.Current.TextColor,
                            Text = "Color"
                        };
                        dialogView.AddChidren(colorText);

                        //颜色选择
                        var colorPicker = new ColorPicker
                        {
                            X = Application.GetRealWidth(140),
                            Y = editScene.Bottom + Application.GetRealHeight(30),
                            Width = Application.GetMinRealAverage(440),
                            Height = Application.GetMinRealAverage(440),
                            ColorImagePath = "Item/PickerColorWheel.png"
                        };
                        // The wheel reports red, green and blue as a three-byte array through
                        // ColorChaged.
                        dialogView.AddChidren(colorPicker);
                        // The colour wheel and the brightness slider share one timestamp, so
                        // together they send at most one command per 50 ms. A change inside the
                        // window is kept and sent once the window has passed, so the last position
                        // of a drag reaches the light and the scene.
                        DateTime colorChangeTime = DateTime.MinValue;
                        Action sendColor = () =>
                        {
                            // The stamp moves only on an immediate send, so queued sends do not
                            // extend the window. For example, a send at 0 ms is followed by a
                            // change at 30 ms, which is queued for 50 ms later; a change at 60 ms
                            // then sends at once and restamps.
                            if ((DateTime.Now - colorChangeTime).TotalMilliseconds > 50)
                            {
                                Control.ControlBytesSend(Command.SetLogicLoopColor, lightRGB.SubnetID, lightRGB.DeviceID, lightLigicBytes);
                                colorChangeTime = DateTime.Now;
                            }
                            else
                            {
                                Control.ControlBytesSendLater(Command.SetLogicLoopColor, lightRGB.SubnetID, lightRGB.DeviceID, lightLigicBytes, 50);
                            }
                        };
                        // Copies the picked red, green and blue into the payload, sends through
                        // the shared throttle and repaints the swatch.
                        colorPicker.ColorChaged += delegate (View sender, byte[] e)
                        {
                            lightLigicBytes[6] = e[0];
                            lightLigicBytes[7] = e[1];
                            lightLigicBytes[8] = e[2];

                            sendColor();

                            color.BackgroundColor = (uint)(
                              0xff000000 +
                             lightLigicBytes[6] * 256 * 256 +
                             lightLigicBytes[7] * 256 +
                             lightLigicBytes[8]);
                        };



                        //时间设置
                        var delayTopInfo = new Button
                        {
                            Width = Application.GetRealWidth(310),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(30),
                            TextAlignment = TextAlignment.CenterVertical,
                            Y = colorPicker.Bottom + Application.GetRealHeight(20),
                            TextColor = SkinStyle.Current.TextColor,
                            TextID = R.MyInternationalizationString.DelayTime
                        };
                        dialogView.AddChidren(delayTopInfo);

                        // Minus and plus buttons on either side of the delay text form a stepper
                        // for the on-delay in seconds.
                        var btnDelayTimeReduce = new Button
                        {
                            Width = Application.GetMinRealAverage(74),
                            Height = Application.GetMinRealAverage(72),
                            X = Application.GetRealWidth(140),
                            Y = delayTopInfo.Bottom,
                            UnSelectedImagePath = "Light/Light-.png",
                            SelectedImagePath = "Light/Light-On.png",
                        };
                        dialogView.AddChidren(btnDelayTimeReduce);

                        var btnDelayTimeOnText = new Button
                        {
                            Width = Application.GetRealWidth(220),
                            Height = Application.GetRealHeight(72),
                            X = btnDelayTimeReduce.Right,
                            Y = btnDelayTimeReduce.Y,
                            BackgroundColor = SkinStyle.Current.LightDialogTextColor,
                            Text = lightRGB.CustomDelayTimeOpen.ToString() + "s",
                            TextSize = 12f,
                            TextColor = SkinStyle.Current.TextColor,
                        };
                        dialogView.AddChidren(btnDelayTimeOnText);

                        var btnDelayTimeAdd = new Button
                        {
                            Width = Application.GetMinRealAverage(74),
                            Height = Application.GetMinRealAverage(72),
                            X = btnDelayTimeOnText.Right,
                            Y = btnDelayTimeReduce.Y,
                            UnSelectedImagePath = "Light/Light+.png",
                            SelectedImagePath = "Light/Light+On.png",
                        };
                        dialogView.AddChidren(btnDelayTimeAdd);
                        // MaxValue marks that neither stepper button is held. A press stores the
                        // press time, and a release restores MaxValue, which ends the background
                        // repeat loop.
                        DateTime newTime = DateTime.MaxValue;
                        // Working copy of the on-delay in seconds. It goes back into the object
                        // only on Save.
                        byte delayTime = lightRGB.CustomDelayTimeOpen;
                        // A press steps once straight away. A background loop then checks every
                        // 100 ms and, once the button has been held for more than 1 second, steps
                        // on each check, about ten times a second. Values stop at 60: from 58, a
                        // press gives 59, and after a second the loop gives 60 and then stops.
                        btnDelayTimeAdd.MouseDownEventHandler += delegate
                        {
                            btnDelayTimeAdd.IsSelected = true;
                            if (delayTime > 59)
                                return;

                            btnDelayTimeOnText.Text = (++delayTime).ToString() + "s";

                            newTime = DateTime.Now;
                            System.Threading.Tasks.Task.Run(() =>
                            {
                                while (newTime != DateTime.MaxValue)
                                {
                                    System.Threading.Thread.Sleep(100);
                                    if ((DateTime.Now - newTime).TotalSeconds > 1)
                                    {
                                        if (delayTime > 59)
                                            break;
                                        delayTime++;
                                        // The label is a view, so the background task hands the
                                        // update to the main thread.
                                        Application.RunOnMainThread(() =>
                                        {
                                            btnDelayTimeOnText.Text = delayTime.ToString() + "s";
                                        });
                                    }
                                }
                            });
                        };

                        // Clearing newTime makes the repeat loop exit at its next check.
                        btnDelayTimeAdd.MouseUpEventHandler += delegate
                        {
                            btnDelayTimeAdd.IsSelected = false;
                            newTime = DateTime.MaxValue;
                        };

                        // Same repeat scheme as the plus button, counting down and stopping at 0.
                        btnDelayTimeReduce.MouseDownEventHandler += delegate
                        {
                            btnDelayTimeReduce.IsSelected = true;
                            if (delayTime == 0)
                                return;

                            btnDelayTimeOnText.Text = (--delayTime).ToString() + "s";
                            newTime = DateTime.Now;

                            System.Threading.Tasks.Task.Run(() =>
                            {
                                while (newTime != DateTime.MaxValue)
                                {
                                    System.Threading.Thread.Sleep(100);
                                    if ((DateTime.Now - newTime).TotalSeconds > 1)
                                    {
                                        if (delayTime == 0)
                                            break;
                                        delayTime--;
                                        Application.RunOnMainThread(() => btnDelayTimeOnText.Text = delayTime.ToString() + "s");
                                    }
                                }
                            });
                        };

                        // Release ends the countdown loop in the same way as the plus button.
                        btnDelayTimeReduce.MouseUpEventHandler += delegate
                        {
                            btnDelayTimeReduce.IsSelected = false;
                            newTime = DateTime.MaxValue;
                        };


                        // Brightness slider from 0 to 100, starting at payload byte 1.
                        var seekBarLighting = new HorizontalSeekBar
                        {
                            X = Application.GetRealWidth(50),
                            Y = btnDelayTimeReduce.Bottom + Application.GetRealHeight(90),
                            Width = Application.GetRealWidth(500),
                            Height = Application.GetRealHeight(50),
                            Progress = lightLigicBytes[1],
                            ThumbColor = SkinStyle.Current.ThumbColor2,
                            Max = 100
                        };
                        dialogView.AddChidren(seekBarLighting);

                        var btnLightingText = new Button()
                        {
                            X = seekBarLighting.Right + Application.GetRealWidth(5),
                            Y = seekBarLighting.Y,
                            Width = Application.GetRealWidth(80),
                            Height = Application.GetRealHeight(50),
                            TextColor = SkinStyle.Current.TextColor,
                            Text = lightLigicBytes[1] + "%",
                            TextSize = 12f
                        };
                        dialogView.AddChidren(btnLightingText);

                        // Writes the value to payload byte 1 and to CurrentBrightness, and shares
                        // sendColor with the wheel so that both controls stay within one throttle
                        // window.
                        seekBarLighting.ProgressChanged += delegate (View sender, int e)
                        {
                            lightLigicBytes[1] = (byte)e;

                            sendColor();

                            btnLightingText.Text = e + "%";
                            lightRGB.CurrentBrightness = (byte)e;
                        };

                        
                        // The default bottom bar is detached, and a full-width bar is built at the
                        // bottom of the tall panel.
                        bottomBar.RemoveFromParent();

                        bottomBar = new FrameLayout()
                        {
                            Y = Application.GetRealHeight(Application.DesignHeight - 90),
                            Height = Application.GetRealHeight(95),
                            BackgroundColor = SkinStyle.Current.Black50Transparent
                        };
                        dialogView.AddChidren(bottomBar);

                        // Cancel on the new bar closes the dialog without writing, like the
                        // default one.
                        var btnCancel2 = new Button
                        {
                            Width = Application.GetRealWidth(318),
                            TextColor = SkinStyle.Current.TextColor1,
                            TextID = R.MyInternationalizationString.Cancel,
                            BackgroundColor = SkinStyle.Current.MainColor
                        };
                        bottomBar.AddChidren(btnCancel2);
                        btnCancel2.MouseUpEventHandler += delegate
                        {
                            dialog.Close();
                        };

                        // A new Save button is assigned to savebtn, so the handler below is
                        // attached to this button and not to the default one.
                        savebtn = new Button
                        {
                            Width = Application.GetRealWidth(318),
                            X = btnCancel2.Right + 1,
                            TextColor = SkinStyle.Current.TextColor1,
                            TextID = R.MyInternationalizationString.SAVE,
                            BackgroundColor = SkinStyle.Current.MainColor
                        };
                        bottomBar.AddChidren(savebtn);

                        // Copies the stepper value and the payload back into the object and writes
                        // it. delayTime stays between 0 and 60, so the two-byte split always gives
                        // a high byte of 0; for example, 45 is stored as 0 and 45.
                        savebtn.MouseUpEventHandler += delegate
                        {
                            lightRGB.DelayTimeHeigh = (byte)(delayTime / 256);
                            lightRGB.DelayTimeLow = (byte)(delayTime % 256);
                            lightRGB.CustomDelayTimeOpen = delayTime;
                            lightRGB.RStatus = lightLigicBytes[6];
                            lightRGB.GStatus = lightLigicBytes[7];
                            lightRGB.BStatus = lightLigicBytes[8];
                            lightRGB.CurrentBrightness = (byte)seekBarLighting.Progress;
                            Shared.IO.FileUtils.WriteFileByBytes(deviceFilePath, CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(lightRGB)));
                            dialog.Close();
                        };
                        #endregion

                    }
                    else
                    {
                        dialog.Close();
                    }

                    break;
                // The three curtain kinds share these case labels; the inner checks pick the
                // concrete class and the layout.
                case "CurtainModel":
                case "CurtainTrietex":
                case "CurtainRoller":
                    // Plain curtain modules get only Open, Stop and Close buttons. The buttons set
                    // Status in memory without sending commands, and Save stores it.
                    if (deviceType == DeviceType.CurtainModel.ToString())
                    {
                        CurtainModel curtainmodel = Newtonsoft.Json.JsonConvert.DeserializeObject<CurtainModel>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));

                        if (curtainmodel == null)
                            return;

                        title.Text = curtainmodel.Name;
                        //打开
                        var btnOpenCurtain = new Button
                        {
                            Width = Application.GetMinRealAverage(124),
                            Height = Application.GetMinRealAverage(125),
                            UnSelectedImagePath = "Curtain/CurtainOpen.png",
                            SelectedImagePath = "Curtain/CurtainOpenSelected.png",
                            X = Application.GetRealWidth(20),
                            Y = Application.GetRealHeight(155)
                        };
                        dialogView.AddChidren(btnOpenCurtain);

                        var openText = new Button
                        {
                            Width = Application.GetRealWidth(124),
                            Height = Application.GetRealHeight(30),
                            X = btnOpenCurtain.X,
                            Y = btnOpenCurtain.Bottom + Application.GetRealHeight(5),
                            TextID = R.MyInternationalizationString.Open,
                            TextAlignment = TextAlignment.Center,
                            TextColor = SkinStyle.Current.TextColor1
                        };
                        dialogView.AddChidren(openText);

                        //停止
                        var btnStopCurtain = new Button
                        {
                            Width = Application.GetMinRealAverage(124),
                            Height = Application.GetMinRealAverage(125),
                            X = Application.GetRealWidth(178),
                            Y = btnOpenCurtain.Y,
                            UnSelectedImagePath = "Curtain/CurtainTimeOut.png",
                            SelectedImagePath = "Curtain/CurtainTimeOutSelected.png"
                        };
                        dialogView.AddChidren(btnStopCurtain);

                        var stopText = new Button
                        {
                            Width = Application.GetRealWidth(124),
                            Height = Application.GetRealHeight(30),
                            X = btnStopCurtain.X,
                            Y = openText.Y,
                            TextID = R.MyInternationalizationString.Stop,
                            TextAlignment = TextAlignment.Center,
                            TextColor = SkinStyle.Current.TextColor1
                        };
                        dialogView.AddChidren(stopText);

                        //关闭
                        var btnCloseCurtain = new Button
                        {
                            Width = Application.GetMinRealAverage(124),
                            Height = Application.GetMinRealAverage(125),
                            X = Application.GetRealWidth(321),
                            Y = btnOpenCurtain.Y,
                            UnSelectedImagePath = "Curtain/CurtainClose.png",
                            SelectedImagePath = "Curtain/CurtainCloseSelected.png"
                        };
                        dialogView.AddChidren(btnCloseCurtain);

                        var closeText = new Button
                        {
                            Width = Application.GetRealWidth(124),
                            Height = Application.GetRealHeight(30),
                            X = btnCloseCurtain.X,
                            Y = openText.Y,
                            TextID =R.MyInternationalizationString.Close,
                            TextColor = SkinStyle.Current.TextColor1,
                            TextAlignment = TextAlignment.Center
                        };
                        dialogView.AddChidren(closeText);

                        // Each of the three buttons selects itself, clears the other two and
                        // records the matching Status.
                        btnCloseCurtain.MouseUpEventHandler += delegate
                        {
                            btnCloseCurtain.IsSelected = true;
                            btnOpenCurtain.IsSelected = false;
                            btnStopCurtain.IsSelected = false;
                            curtainmodel.Status = CurtainStatus.Close;
                        };
                        btnOpenCurtain.MouseUpEventHandler += delegate
                        {
                            btnCloseCurtain.IsSelected = false;
                            btnOpenCurtain.IsSelected = true;
                            btnStopCurtain.IsSelected = false;
                            curtainmodel.Status = CurtainStatus.Open;
                        };
                        btnStopCurtain.MouseUpEventHandler += delegate
                        {
                            btnCloseCurtain.IsSelected = false;
                            btnOpenCurtain.IsSelected = false;
                            btnStopCurtain.IsSelected = true;
                            curtainmodel.Status = CurtainStatus.Stop;
                        };
                        // The initial selection follows the stored Status; any other value leaves
                        // all three buttons unselected.
                        if (curtainmodel.Status == CurtainStatus.Stop)
                        {
                            btnStopCurtain.IsSelected = true;
                        }
                        else if (curtainmodel.Status == CurtainStatus.Open)
                        {
                            btnOpenCurtain.IsSelected = true;
                        }
                        else if (curtainmodel.Status == CurtainStatus.Close)
                        {
                            btnCloseCurtain.IsSelected = true;
                        }
     
                        // Writes the curtain object with the chosen Status.
                        savebtn.MouseUpEventHandler += delegate
                        {
                            Shared.IO.FileUtils.WriteFileByBytes(deviceFilePath, CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(curtainmodel)));
                            dialog.Close();
                        };

                    }
                    else if (deviceType == DeviceType.CurtainTrietex.ToString())
                    {
                        // Position-controlled curtains get a 0 to 100 slider plus Open, Stop and
                        // Close. Moving the slider sends UpdataCurtainModelStutas with
                        // ProgressLoopID and the position; Open and Close send 100 and 0.
                        var curtaintretex = Newtonsoft.Json.JsonConvert.DeserializeObject<CurtainTrietex>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));

                        if (curtaintretex == null)
                            return;

                        title.Text = curtaintretex.Name;
                        //调节                     
                        var brightnessLayout5 = new FrameLayout
                        {
                            Width = Application.GetRealWidth(370),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(20),
                            Y = title.Bottom + Application.GetRealHeight(10)
                        };
                        dialogView.AddChidren(brightnessLayout5);

                        var horizontalSeekBar8 = new HorizontalSeekBar
                        {
                            Tag = DateTime.MinValue,
                            ThumbColor = SkinStyle.Current.ThumbColor2,
                        };
                        brightnessLayout5.AddChidren(horizontalSeekBar8);

                        // The percentage label starts from CurtainProress and follows the slider.
                        var btnMaxBrightness = new Button
                        {
                            Width = Application.GetRealWidth(90),
                            Height = Application.GetRealHeight(80),
                            X = brightnessLayout5.Right + Application.GetRealWidth(10),
                            Y = brightnessLayout5.Y,

                            Text = curtaintretex.CurtainProress + "%",
                            TextAlignment = TextAlignment.CenterVertical,
                            TextColor = SkinStyle.Current.TextColor
                        };
                        dialogView.AddChidren(btnMaxBrightness);
                        // Throttle stamp captured by the slider handler. Drags send at most once
                        // per 100 ms, and release sends the final position without the throttle.
                        DateTime controlDateTime = DateTime.MinValue;
                        // Changes inside the 100 ms window return before the label is updated, so
                        // the label keeps the last sent position until the next send or the
                        // release.
                        horizontalSeekBar8.ProgressChanged += delegate (View sender, int e)
                        {
                            if ((DateTime.Now - controlDateTime).TotalMilliseconds < 100)
                                return;
                            controlDateTime = DateTime.Now;
                            Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtaintretex.SubnetID, curtaintretex.DeviceID, new byte[] { curtaintretex.ProgressLoopID, (byte)(horizontalSeekBar8.Progress) }, SendCount.Three);
                            btnMaxBrightness.Text = horizontalSeekBar8.Progress + "%";
                        };
                        //打开
                        var btnOpenCurtain = new Button
                        {
                            Width = Application.GetMinRealAverage(124),
                            Height = Application.GetMinRealAverage(125),
                            UnSelectedImagePath = "Curtain/CurtainOpen.png",
                            SelectedImagePath = "Curtain/CurtainOpenSelected.png",
                            X = Application.GetRealWidth(20),
                            Y = brightnessLayout5.Bottom + Application.GetRealHeight(40)
                        };
                        dialogView.AddChidren(btnOpenCurtain);

                        var openText = new Button
                        {
                            Width = Application.GetRealWidth(124),
                            Height = Application.GetRealHeight(30),
                            X = btnOpenCurtain.X,
                            Y = btnOpenCurtain.Bottom + Application.GetRealHeight(5),
                            TextID = R.MyInternationalizationString.Open,
                            TextAlignment = TextAlignment.Center,
                            TextColor = SkinStyle.Current.TextColor1
                        };
                        dialogView.AddChidren(openText);

                        //停止
                        var btnStopCurtain = new Button
                        {
                            Width = Application.GetMinRealAverage(124),
                            Height = Application.GetMinRealAverage(125),
                            X = Application.GetRealWidth(178),
                            Y = btnOpenCurtain.Y,
                            UnSelectedImagePath = "Curtain/CurtainTimeOut.png",
                            SelectedImagePath = "Curtain/CurtainTimeOutSelected.png"
                        };
                        var stopText = new Button
                        {
                            Width = Application.GetRealWidth(124),
                            Height = Application.GetRealHeight(30),
                            X = btnStopCurtain.X,
                            Y = openText.Y,
                            TextID = R.MyInternationalizationString.Stop,
                            TextAlignment = TextAlignment.Center,
                            TextColor = SkinStyle.Current.TextColor1
                        };

                        //关闭
                        var btnCloseCurtain = new Button
                        {
                            Width = Application.GetMinRealAverage(124),
                            Height = Application.GetMinRealAverage(125),
                            X = Application.GetRealWidth(321),
                            Y = btnOpenCurtain.Y,
                            UnSelectedImagePath = "Curtain/CurtainClose.png",
                            SelectedImagePath = "Curtain/CurtainCloseSelected.png"
                        };
                        dialogView.AddChidren(btnCloseCurtain);

                        var closeText = new Button
                        {
                            Width = Application.GetRealWidth(124),
                            Height = Application.GetRealHeight(30),
                            X = btnCloseCurtain.X,
                            Y = openText.Y,
                            TextID = R.MyInternationalizationString.Close,
                            TextColor = SkinStyle.Current.TextColor1,
                            TextAlignment = TextAlignment.Center
                        };
                        dialogView.AddChidren(closeText);

                        // Close sends position 0 three times, moves the slider and percentage to 0
                        // and records Status Close. Open, below, does the same with 100.
                        btnCloseCurtain.MouseUpEventHandler += delegate
                        {
                            Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtaintretex.SubnetID, curtaintretex.DeviceID, new byte[] { curtaintretex.ProgressLoopID, (byte)(0) }, SendCount.Three);
                            btnMaxBrightness.Text = "0%";
                            horizontalSeekBar8.Progress = 0;
                            btnCloseCurtain.IsSelected = true;
                            btnOpenCurtain.IsSelected = false;
                            btnStopCurtain.IsSelected = false;
                            curtaintretex.Status = CurtainStatus.Close;
                        };
                        btnOpenCurtain.MouseUpEventHandler += delegate
                        {
                            Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtaintretex.SubnetID, curtaintretex.DeviceID, new byte[] { curtaintretex.ProgressLoopID, (byte)(100) }, SendCount.Three);
                            btnMaxBrightness.Text = "100%";
                            horizontalSeekBar8.Progress = 100;
                            btnCloseCurtain.IsSelected = false;
                            btnOpenCurtain.IsSelected = true;
                            btnStopCurtain.IsSelected = false;
                            curtaintretex.Status = CurtainStatus.Open;
                        };
                        // Stop changes only the selection and Status; no command is sent.
                        btnStopCurtain.MouseUpEventHandler += delegate
                        {
                            btnCloseCurtain.IsSelected = false;
                            btnOpenCurtain.IsSelected = false;
                            btnStopCurtain.IsSelected = true;
                            curtaintretex.Status = CurtainStatus.Stop;
                        };
                        // Open is selected for any position above 0, and Close for 0.
                        if (curtaintretex.CurtainProress > 0)
                        {
                            btnOpenCurtain.IsSelected = true;
                            btnCloseCurtain.IsSelected = false;
                        }
                        else
                        {
                            btnOpenCurtain.IsSelected = false;
                            btnCloseCurtain.IsSelected = true;
                        }
                        horizontalSeekBar8.Progress = (int)(curtaintretex.CurtainProress);
                        // Release sends the final position three times and selects Open or Close
                        // depending on whether it is above 0.
                        horizontalSeekBar8.MouseUpEventHandler += delegate
                        {
                            Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtaintretex.SubnetID, curtaintretex.DeviceID, new byte[] { curtaintretex.ProgressLoopID, (byte)(horizontalSeekBar8.Progress) }, SendCount.Three);
                            btnMaxBrightness.Text = horizontalSeekBar8.Progress + "%";
                            if (horizontalSeekBar8.Progress > 0)
                            {
                                btnOpenCurtain.IsSelected = true;
                                btnCloseCurtain.IsSelected = false;
                            }
                            else
                            {
                                btnOpenCurtain.IsSelected = false;
                                btnCloseCurtain.IsSelected = true;
                            }
                        };

                        // The saved position comes from the slider, and the Status set by the
                        // buttons is saved with it.
                        savebtn.MouseUpEventHandler += delegate
                        {
                            curtaintretex.CurtainProress = (byte)horizontalSeekBar8.Progress;
                            Shared.IO.FileUtils.WriteFileByBytes(deviceFilePath, CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(curtaintretex)));
                            dialog.Close();
                        };
                    }
                    else if (deviceType == DeviceType.CurtainRoller.ToString())
                    {
                        // Roller blinds use the same slider scheme as the position curtain, with
                        // roller up and down images.
                        var curtainroller = Newtonsoft.Json.JsonConvert.DeserializeObject<CurtainRoller>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));
                        if (curtainroller == null)
                            return;

                        title.Text = curtainroller.Name;
                        var brightnessLayout6 = new FrameLayout
                        {
                            Width = Application.GetRealWidth(360),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(30),
                            Y = title.Bottom + Application.GetRealHeight(10)
                        };
                        dialogView.AddChidren(brightnessLayout6);

                        var horizontalSeekBar9 = new HorizontalSeekBar
                        {
                            Tag = DateTime.MinValue,
                            ThumbColor = SkinStyle.Current.ThumbColor2,
                        };
                        brightnessLayout6.AddChidren(horizontalSeekBar9);

                        var btnMaxBrightness = new Button
                        {
                            Width = Application.GetRealWidth(90),
                            Height = Application.GetRealHeight(80),
                            X = brightnessLayout6.Right + Application.GetRealWidth(10),
                            Y = brightnessLayout6.Y,

                            Text = curtainroller.CurtainProress + "%",
                            TextAlignment = TextAlignment.CenterVertical,
                            TextColor = SkinStyle.Current.TextColor
                        };
                        dialogView.AddChidren(btnMaxBrightness);
                        DateTime controlDateTime = DateTime.MinValue;
                        // Same 100 ms throttle on a captured timestamp as the position curtain
                        // slider.
                        horizontalSeekBar9.ProgressChanged += delegate (View sender, int e)
                        {
                            if ((DateTime.Now - controlDateTime).TotalMilliseconds < 100)
                                return;
                            controlDateTime = DateTime.Now;
                            Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainroller.SubnetID, curtainroller.DeviceID, new byte[] { curtainroller.ProgressLoopID, (byte)(horizontalSeekBar9.Progress) }, SendCount.Three);
                            btnMaxBrightness.Text = horizontalSeekBar9.Progress + "%";
                        };

                        //打开
                        var btnOpenCurtain = new Button
                        {
                            Width = Application.GetMinRealAverage(124),
                            Height = Application.GetMinRealAverage(125),
                            UnSelectedImagePath = "Curtain/CurtainRollerUp.png",
                            SelectedImagePath = "Curtain/CurtainRollerUpOn.png",
                            X = Application.GetRealWidth(20),
                            Y = brightnessLayout6.Bottom + Application.GetRealHeight(40)
                        };
                        dialogView.AddChidren(btnOpenCurtain);
                        // Open and Close each get two MouseUp handlers. This one sends the
                        // position command and moves the slider; a second one, attached further
                        // down, sets the selection and Status.
                        btnOpenCurtain.MouseUpEventHandler += delegate
                        {
                            Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainroller.SubnetID, curtainroller.DeviceID, new byte[] { curtainroller.ProgressLoopID, (byte)(100) }, SendCount.Three);
                            horizontalSeekBar9.Progress = 100;
                            btnMaxBrightness.Text = "100%";
                        };

                        var openText = new Button
                        {
                            Width = Application.GetRealWidth(124),
                            Height = Application.GetRealHeight(30),
                            X = btnOpenCurtain.X,
                            Y = btnOpenCurtain.Bottom + Application.GetRealHeight(5),
                            TextID = R.MyInternationalizationString.Open,
                            TextAlignment = TextAlignment.Center,
                            TextColor = SkinStyle.Current.TextColor1
                        };
                        dialogView.AddChidren(openText);

                        //停止
                        var btnStopCurtain = new Button
                        {
                            Width = Application.GetMinRealAverage(124),
                            Height = Application.GetMinRealAverage(125),
                            X = Application.GetRealWidth(178),
                            Y = btnOpenCurtain.Y,
                            UnSelectedImagePath = "Curtain/CurtainTimeOut.png",
                            SelectedImagePath = "Curtain/CurtainTimeOutSelected.png"
                        };
                        var stopText = new Button
                        {
                            Width = Application.GetRealWidth(124),
                            Height = Application.GetRealHeight(30),
                            X = btnStopCurtain.X,
                            Y = openText.Y,
                            TextID = R.MyInternationalizationString.Stop,
                            TextAlignment = TextAlignment.Center,
                            TextColor = SkinStyle.Current.TextColor1
                        };

                        //关闭
                        var btnCloseCurtain = new Button
                        {
                            Width = Application.GetMinRealAverage(124),
                            Height = Application.GetMinRealAverage(125),
                            X = Application.GetRealWidth(321),
                            Y = btnOpenCurtain.Y,
                            UnSelectedImagePath = "Curtain/CurtainRollerDown.png",
                            SelectedImagePath = "Curtain/CurtainRollerDownOn.png"
                        };
                        dialogView.AddChidren(btnCloseCurtain);
                        // Sends position 0 three times and resets the slider and label; the
                        // selection is handled by the later handler.
                        btnCloseCurtain.MouseUpEventHandler += delegate
                        {
                            Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainroller.SubnetID, curtainroller.DeviceID, new byte[] { curtainroller.ProgressLoopID, (byte)(0) }, SendCount.Three);
                            horizontalSeekBar9.Progress = 0;
                            btnMaxBrightness.Text = "0%";
                        };
                        var closeText = new Button
                        {
                            Width = Application.GetRealWidth(124),
                            Height = Application.GetRealHeight(30),
                            X = btnCloseCurtain.X,
                            Y = openText.Y,
                            TextID = R.MyInternationalizationString.Close,
                            TextColor = SkinStyle.Current.TextColor1,
                            TextAlignment = TextAlignment.Center
                        };
                        dialogView.AddChidren(closeText);

                        btnCloseCurtain.MouseUpEventHandler += delegate
                        {
                            btnCloseCurtain.IsSelected = true;
                            btnOpenCurtain.IsSelected = false;
                            btnStopCurtain.IsSelected = false;
                            curtainroller.Status = CurtainStatus.Close;
                        };
                        btnOpenCurtain.MouseUpEventHandler += delegate
                        {
                            btnCloseCurtain.IsSelected = false;
                            btnOpenCurtain.IsSelected = true;
                            btnStopCurtain.IsSelected = false;
                            curtainroller.Status = CurtainStatus.Open;
                        };
                        btnStopCurtain.MouseUpEventHandler += delegate
                        {
                            btnCloseCurtain.IsSelected = false;
                            btnOpenCurtain.IsSelected = false;
                            btnStopCurtain.IsSelected = true;
                            curtainroller.Status = CurtainStatus.Stop;
                        };
                        // The initial selection comes from the stored position: above 0 selects
                        // Open, 0 selects Close.
                        if (curtainroller.CurtainProress > 0)
                        {
                            btnOpenCurtain.IsSelected = true;
                            btnCloseCurtain.IsSelected = false;
                        }
                        else
                        {
                            btnOpenCurtain.IsSelected = false;
                            btnCloseCurtain.IsSelected = true;
                        }
                        horizontalSeekBar9.Progress = (int)(curtainroller.CurtainProress);
                        
                            // Release sends the final position three times and updates the
                            // Open/Close selection from it.
                            horizontalSeekBar9.MouseUpEventHandler += delegate
                            {
                                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainroller.SubnetID, curtainroller.DeviceID, new byte[] { curtainroller.ProgressLoopID, (byte)(horizontalSeekBar9.Progress) }, SendCount.Three);
                                btnMaxBrightness.Text = horizontalSeekBar9.Progress + "%";
                                if (horizontalSeekBar9.Progress > 0)
                                {
                                    btnOpenCurtain.IsSelected = true;
                                    btnCloseCurtain.IsSelected = false;
                                }
                                else
                                {
                                    btnOpenCurtain.IsSelected = false;
                                    btnCloseCurtain.IsSelected = true;
                                }
                            };
                        // Stores the slider position as CurtainProress and writes the roller
                        // object.
                        savebtn.MouseUpEventHandler += delegate
                        {
                            curtainroller.CurtainProress = (byte)horizontalSeekBar9.Progress;
                            Shared.IO.FileUtils.WriteFileByBytes(deviceFilePath, CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(curtainroller)));
                            dialog.Close();
                        };

                    }
                    break;
                // Infrared, panel and HVAC air conditioners share one editor for power, set
                // temperature, mode and fan speed. ACMethod.ControlAC sends the whole object after
                // power, temperature and most mode and speed changes. Save maps the mode to a
                // per-mode temperature field and to icons, then writes the file.
                case "HVAC":
                case "ACInfrared"://红外 暖通
                case "ACPanel":
                    AC ac = Newtonsoft.Json.JsonConvert.DeserializeObject<AC>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));

                    if (ac == null)
                        return;

                    var acBLL = new ACMethod();

                    title.Text = ac.Name;
                    //温度调节
                    var btnSetTemperature = new Button
                    {
                        X = Application.GetRealWidth(35),
                        Y = Application.GetRealHeight(85),
                        Width = Application.GetRealHeight(410),
                        Height = Application.GetRealHeight(50),
                        Text = Language.StringByID(R.MyInternationalizationString.SetTemperature).Replace("--", ac.SetTemperature.ToString()),
                        TextAlignment = TextAlignment.CenterVertical,
                        TextColor = SkinStyle.Current.TextColor1,
                        Enable = false
                    };
                    // The label is the localized SetTemperature string with its "--" placeholder
                    // replaced by the value, and it is rebuilt the same way on every change.
                    dialogView.AddChidren(btnSetTemperature);

                    var btnReduceTemperature = new Button
                    {
                        Width = Application.GetMinRealAverage(94),
                        Height = Application.GetMinRealAverage(94),
                        X = Application.GetRealWidth(20),
                        Y = btnSetTemperature.Bottom + Application.GetRealHeight(20),
                        UnSelectedImagePath = "AC/AC-.png",
                        SelectedImagePath = "AC/AC-Selected.png"
                    };
                    dialogView.AddChidren(btnReduceTemperature);

                    var switchAC = new Button
                    {
                        Width = Application.GetMinRealAverage(94),
                        Height = Application.GetMinRealAverage(94),
                        X = Application.GetRealWidth(193),
                        Y = btnReduceTemperature.Y,
                        UnSelectedImagePath = "AC/ACClose.png",
                        SelectedImagePath = "AC/ACCloseSelected.png"
                    };
                    dialogView.AddChidren(switchAC);
                    // Toggles power, sets Power to 1 or 0 to match, and sends the air conditioner
                    // state at once.
                    switchAC.MouseUpEventHandler += delegate
                    {
                        switchAC.IsSelected = !switchAC.IsSelected;
                        if (switchAC.IsSelected)
                        {
                            switchAC.IsSelected = true;
                            ac.Power = 1;
                        }
                        else
                        {
                            ac.Power = 0;
                            switchAC.IsSelected = false;
                        }
                        acBLL.ControlAC(ac);

                    };
                    // The initial power selection follows Power: 1 selects, any other value does
                    // not.
                    if (ac.Power == 1)
                    {
                        switchAC.IsSelected = true;
                    }
                    else
                    {
                        switchAC.IsSelected = false;
                    }

                    var btnAddTemperature = new Button
                    {
                        Width = Application.GetMinRealAverage(94),
                        Height = Application.GetMinRealAverage(94),
                        X = Application.GetRealWidth(366),
                        Y = btnReduceTemperature.Y,
                        UnSelectedImagePath = "AC/AC+.png",
                        SelectedImagePath = "AC/AC+Selected.png"
                    };
                    dialogView.AddChidren(btnAddTemperature);

                    btnReduceTemperature.MouseDownEventHandler += delegate
                    {
                        btnReduceTemperature.IsSelected = true;
                    };
                    // Steps down only while above 16, so the set point never goes below 16. The
                    // new value is sent at once.
                    btnReduceTemperature.MouseUpEventHandler += delegate
                    {
                        btnReduceTemperature.IsSelected = false;
                        if (ac.SetTemperature > 16)
                        {
                            btnSetTemperature.Text = Language.StringByID(R.MyInternationalizationString.SetTemperature).Replace("--", (--ac.SetTemperature).ToString());
                            acBLL.ControlAC(ac);
                        }
                    };
                    btnAddTemperature.MouseDownEventHandler += delegate
                    {
                        btnAddTemperature.IsSelected = true;
                    };
                    // Steps up only while below 30, so 30 is the ceiling: at 29, a press gives 30,
                    // and further presses do nothing.
                    btnAddTemperature.MouseUpEventHandler += delegate
                    {
                        btnAddTemperature.IsSelected = false;
                        btnReduceTemperature.IsSelected = false;
                        if (ac.SetTemperature < 30)
                        {
                            btnSetTemperature.Text = Language.StringByID(R.MyInternationalizationString.SetTemperature).Replace("--", (++ac.SetTemperature).ToString());
                            acBLL.ControlAC(ac);
                        }
                    };

                    // Row holding the mode arrows and icon. The fan-speed row below uses the same
                    // layout.
                    var fl = new FrameLayout
                    {
                        Height = Application.GetRealHeight(97),
                        Width = LayoutParams.MatchParent,
                        Y = btnReduceTemperature.Bottom + Application.GetRealHeight(7)
                    };
                    dialogView.AddChidren(fl);

                    var btnACModeLeft = new Button
                    {
                        Width = Application.GetMinRealAverage(129),
                        Height = Application.GetMinRealAverage(129),
                        X = btnReduceTemperature.X - Application.GetRealWidth(17),
                        Gravity = Gravity.CenterVertical,
                        UnSelectedImagePath = "AC/ACLeft.png",
                        SelectedImagePath = "AC/ACLeft.png",

                    };
                    fl.AddChidren(btnACModeLeft);

                    // The mode icon is display-only; ACMethod.UpdataACHostModeIcon repaints it
                    // from SetMode.
                    var btnModeIcon = new Button
                    {
                        Width = Application.GetRealWidth(105),
                        Height = Application.GetRealHeight(105),
                        Gravity = Gravity.Center,
                        UnSelectedImagePath = ac.Modepicture,
                        Enable = false


                    };
                    fl.AddChidren(btnModeIcon);


                    var btnACModeRight = new Button
                    {
                        Width = Application.GetMinRealAverage(129),
                        Height = Application.GetMinRealAverage(129),
                        X = btnAddTemperature.X - Application.GetRealWidth(17),
                        Gravity = Gravity.CenterVertical,
                        UnSelectedImagePath = "AC/ACRight.png",
                        SelectedImagePath = "AC/ACRightSelected.png"

                    };
                    fl.AddChidren(btnACModeRight);

                    btnACModeRight.MouseDownEventHandler += delegate
                    {
                        btnACModeRight.IsSelected = true;
                    };
                    // Cycles the mode upward through 0 to 4, wrapping 4 to 0, and updates the
                    // icon. This handler does not call ControlAC.
                    btnACModeRight.MouseUpEventHandler += delegate
                    {
                        btnACModeRight.IsSelected = false;
                        if (++ac.SetMode > 4)
                        {
                            ac.SetMode = 0;
                        }
                        acBLL.UpdataACHostModeIcon(ac.SetMode, btnModeIcon);
                    };

                    btnACModeLeft.MouseDownEventHandler += delegate
                    {
                        btnACModeLeft.IsSelected = true;
                    };
                    // Cycles the mode downward, wrapping to 4 when the value leaves 0 to 4; the
                    // catch also sets 4. The new mode is sent with ControlAC.
                    btnACModeLeft.MouseUpEventHandler += delegate
                    {
                        btnACModeLeft.IsSelected = false;
                        try
                        {
                            --ac.SetMode;
                            if (ac.SetMode < 0 || ac.SetMode > 4)
                            {
                                ac.SetMode = 4;
                            }
                        }
                        catch
                        {
                            ac.SetMode = 4;
                        }

                        acBLL.UpdataACHostModeIcon(ac.SetMode, btnModeIcon);
                        acBLL.ControlAC(ac);
                    };

                    var fl2 = new FrameLayout
                    {
                        Height = Application.GetRealHeight(97),
                        Width = LayoutParams.MatchParent,
                        Y = fl.Bottom + Application.GetRealHeight(1)
                    };
                    dialogView.AddChidren(fl2);

                    var btnACWindLeft = new Button
                    {
                        Width = Application.GetMinRealAverage(129),
                        Height = Application.GetMinRealAverage(129),
                        X = btnReduceTemperature.X - Application.GetRealWidth(17),
                        Gravity = Gravity.CenterVertical,
                        UnSelectedImagePath = "AC/ACLeft.png",
                        SelectedImagePath = "AC/ACLeft.png",

                    };
                    fl2.AddChidren(btnACWindLeft);

                    // The fan icon is display-only; ACMethod.UpdataACHostWindIcon repaints it from
                    // SetFanSpeed.
                    var btnWindIcon = new Button
                    {
                        Width = Application.GetRealWidth(105),
                        Height = Application.GetRealHeight(105),
                        Gravity = Gravity.Center,
                        UnSelectedImagePath = ac.Windpicture,
                        Enable = false
                    };
                    fl2.AddChidren(btnWindIcon);

                    var btnACWindRight = new Button
                    {
                        Width = Application.GetMinRealAverage(129),
                        Height = Application.GetMinRealAverage(129),
                        X = btnAddTemperature.X - Application.GetRealWidth(17),
                        Gravity = Gravity.CenterVertical,
                        UnSelectedImagePath = "AC/ACRight.png",
                        SelectedImagePath = "AC/ACRightSelected.png"
                    };

                    btnACWindLeft.MouseDownEventHandler += delegate
                    {
                        btnACWindLeft.IsSelected = true;
                    };
                    // Fan speed runs from 0 to 3. The left arrow wraps any value below 0 or above
                    // 3 to 3, with the same catch fallback, and the change is sent at once.
                    btnACWindLeft.MouseUpEventHandler += delegate
                    {
                        btnACWindLeft.IsSelected = false;
                        try
                        {
                            --ac.SetFanSpeed;
                            if (ac.SetFanSpeed < 0 || ac.SetFanSpeed > 3)
                            {
                                ac.SetFanSpeed = 3;
                            }
                        }
                        catch
                        {
                            ac.SetFanSpeed = 3;
                        }
                        acBLL.UpdataACHostWindIcon(ac.SetFanSpeed, btnWindIcon);

                        acBLL.ControlAC(ac);

                    };
                    fl2.AddChidren(btnACWindRight);
                    btnACWindRight.MouseDownEventHandler += delegate
                    {
                        btnACWindRight.IsSelected = true;
                    };
                    // The right arrow wraps 3 to 0 and sends the new speed.
                    btnACWindRight.MouseUpEventHandler += delegate
                    {
                        btnACWindRight.IsSelected = false;
                        if (++ac.SetFanSpeed > 3)
                        {
                            ac.SetFanSpeed = 0;
                        }
                        acBLL.UpdataACHostWindIcon(ac.SetFanSpeed, btnWindIcon);
                        acBLL.ControlAC(ac);
                    };
                    // Refreshes both icons through ACMethod, copies SetTemperature into the field
                    // for the current mode, and picks the mode and fan images before writing the
                    // object.
                    savebtn.MouseUpEventHandler += delegate
                    {
                        acBLL.UpdataACHostModeIcon(ac.SetMode, btnModeIcon);
                        acBLL.UpdataACHostWindIcon(ac.SetFanSpeed, btnWindIcon);
                        // Mode 0 fills CoolTemperature, 1 HeatTemperature, 2 IndoorTemperature, 3
                        // AutoTemperature and 4 ChuShiTemperature. With mode 1 and a set point of
                        // 26, HeatTemperature becomes 26. Other mode values change nothing.
                        switch (ac.SetMode)
                        {
                            case 0:
                                ac.CoolTemperature = ac.SetTemperature;
                                ac.Modepicture = "AC/ACRefrigeration.png";
                                break;
                            case 1:
                                ac.HeatTemperature = ac.SetTemperature;
                                ac.Modepicture = "AC/ACHeating.png";
                                break;
                            case 2:
                                ac.IndoorTemperature = ac.SetTemperature;
                                ac.Modepicture = "AC/ACModeAuto.png";
                                break;
                            case 3:
                                ac.AutoTemperature = ac.SetTemperature;
                                ac.Modepicture = "AC/ACAuto.png";
                                break;
                            case 4:
                                ac.ChuShiTemperature = ac.SetTemperature;
                                ac.Modepicture = "AC/ACDehumidification.png";
                                break;
                            default:
                                break;
                        }
                        btnSetTemperature.Text = ac.SetTemperature.ToString();
                        btnModeIcon.UnSelectedImagePath = ac.Modepicture;

                        // Fan speeds 0, 1, 2 and 3 each map to their own image; any other value
                        // keeps the current Windpicture.
                        switch (ac.SetFanSpeed)
                        {
                            case 0:
                                ac.Windpicture = "AC/ACAuto.png";
                                break;
                            case 3:
                                ac.Windpicture = "AC/ACLowWind.png";
                                break;
                            case 2:
                                ac.Windpicture = "AC/ACStroke.png";
                                break;
                            case 1:
                                ac.Windpicture = "AC/ACHighWind.png";
                                break;
                            default:
                                break;
                        }
                        btnModeIcon.UnSelectedImagePath = ac.Windpicture;
                        Shared.IO.FileUtils.WriteFileByBytes(deviceFilePath, CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(ac)));
                        dialog.Close();
                    };
                    break;

                // Floor heating devices and panels share an editor with power and a set point from
                // 5 to 35 degrees; only FoolHeat devices also get the heat/cool mode button. Each
                // change calls Serverx_FH_CMD on the object with the matching command type, and
                // Save writes the object.
                case "FoolHeat":
                case "FoolHeatPanel":
                    FoolHeat fh = Newtonsoft.Json.JsonConvert.DeserializeObject<FoolHeat>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));
                    if (fh == null)
                        return;

                    title.Text = fh.Name;
                    var FH_Heat = new Button
                    {
                        Width = Application.GetMinRealAverage(120),
                        Height = Application.GetMinRealAverage(120),
                        X = Application.GetRealWidth(20),
                        Y = Application.GetRealHeight(120),
                        UnSelectedImagePath = "FH/FH_Heat_on.png",
                        SelectedImagePath = "FH/FH_Cold_on.png"
                    };
                    {
                        // Panels skip this button, but its state and handler are still set up.
                        if (deviceType == DeviceType.FoolHeat.ToString())
                        {
                            dialogView.AddChidren(FH_Heat);
                        }
                        // WorkingMode 0 shows the unselected image; any other value shows the
                        // selected one.
                        if (fh.WorkingMode == 0)
                        {
                            FH_Heat.IsSelected = false;
                        }
                        else
                            FH_Heat.IsSelected = true;

                    }

                    // Toggles WorkingMode between 0 and 1 and sends the WorkMode command on the UI
                    // thread, whereas the power and temperature handlers send from a background
                    // task.
                    FH_Heat.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        if (!FH_Heat.IsSelected)
                        {

                            FH_Heat.IsSelected = true;
                            fh.WorkingMode = 1;
                        }
                        else
                        {
                            FH_Heat.IsSelected = false;
                            fh.WorkingMode = 0;
                        }
                        fh.Serverx_FH_CMD(FoolHeat.CommandType.WorkMode);
                    };

                    var btnFHSwitch = new Button
                    {
                        Width = Application.GetMinRealAverage(80),
                        Height = Application.GetMinRealAverage(80),
                        X = Application.GetRealWidth(360),
                        Y = Application.GetRealHeight(140),
                        UnSelectedImagePath = "AC/ACClose.png",
                        SelectedImagePath = "AC/ACCloseSelected.png"
                    };
                    dialogView.AddChidren(btnFHSwitch);

                    // Status 1 shows power on; any other value shows off.
                    if (fh.Status == 1)
                    {
                        btnFHSwitch.IsSelected = true;
                    }
                    else
                    {
                        btnFHSwitch.IsSelected = false;
                    }
                    // Flips Status between 1 and 0 and sends the Switch command from a background
                    // task.
                    btnFHSwitch.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        if (!btnFHSwitch.IsSelected)
                        {
                            btnFHSwitch.IsSelected = true;
                            fh.Status = 1;
                        }
                        else
                        {
                            btnFHSwitch.IsSelected = false;
                            fh.Status = 0;
                        }
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            fh.Serverx_FH_CMD(FoolHeat.CommandType.Switch);
                        });
                    };

                    var fl3 = new FrameLayout
                    {
                        Height = Application.GetRealHeight(97),
                        Width = LayoutParams.MatchParent,
                        Y = btnFHSwitch.Bottom + Application.GetRealHeight(60)
                    };
                    dialogView.AddChidren(fl3);

                    var btnReduceTemperature2 = new Button
                    {
                        Width = Application.GetMinRealAverage(90),
                        Height = Application.GetMinRealAverage(90),
                        X = Application.GetRealWidth(40),
                        Gravity = Gravity.CenterVertical,
                        UnSelectedImagePath = "AC/AC-.png",
                        SelectedImagePath = "Item/AC-Selected2.png"
                    };
                    fl3.AddChidren(btnReduceTemperature2);

                    // Display-only label showing the set point with a degree sign; both stepper
                    // buttons rewrite it.
                    var btnSetTemperature2 = new Button
                    {
                        Width = Application.GetRealWidth(120),
                        Height = Application.GetRealHeight(65),
                        Gravity = Gravity.Center,
                        Text = fh.WorkingTemperature + "°",
                        TextSize = 22f,
                        Enable = false,
                        TextColor = SkinStyle.Current.TextColor1,


                    };
                    fl3.AddChidren(btnSetTemperature2);


                    var btnAddTemperature2 = new Button
                    {
                        Width = Application.GetMinRealAverage(90),
                        Height = Application.GetMinRealAverage(90),
                        X = Application.GetRealWidth(350),
                        Gravity = Gravity.CenterVertical,
                        UnSelectedImagePath = "AC/AC+.png",
                        SelectedImagePath = "AC/AC+Selected.png"
                    };
                    fl3.AddChidren(btnAddTemperature2);

                    btnAddTemperature2.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnAddTemperature2.IsSelected = true;
                    };
                    // Raises the set point and clamps it at 35, so 35 becomes 36 and is pulled
                    // back to 35. The Temperatrue command is sent from a background task.
                    btnAddTemperature2.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnAddTemperature2.IsSelected = false;
                        if (++fh.WorkingTemperature > 35)
                        {
                            fh.WorkingTemperature = 35;
                        }
                        btnSetTemperature2.Text = fh.WorkingTemperature + "°";
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            fh.Serverx_FH_CMD(FoolHeat.CommandType.Temperatrue);
                        });
                    };

                    btnReduceTemperature2.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnReduceTemperature2.IsSelected = true;
                    };
                    // Lowers the set point with a floor of 5: 6 becomes 5, and 5 becomes 4 and is
                    // pulled back to 5.
                    btnReduceTemperature2.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {

                        btnReduceTemperature2.IsSelected = false;
                        if (--fh.WorkingTemperature <= 5)
                        {
                            fh.WorkingTemperature = 5;
                        }
                        btnSetTemperature2.Text = fh.WorkingTemperature + "°";
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            fh.Serverx_FH_CMD(FoolHeat.CommandType.Temperatrue);
                        });
                    };


                    savebtn.MouseUpEventHandler += delegate
                    {
                        Shared.IO.FileUtils.WriteFileByBytes(deviceFilePath, CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(fh)));
                        dialog.Close();
                    };

                    break;
                // Dry contacts, music modules and fan modules share these case labels, but only
                // the fan module builds a body. For the other two, the dialog shows the bare frame
                // and Save has no handler.
                case "DryContact":
                case "MusicModel":
                case "FanModule"://新风
                    if (deviceType == DeviceType.FanModule.ToString())
                    {

                        FanModule fanModule = Newtonsoft.Json.JsonConvert.DeserializeObject<FanModule>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));

                        if (fanModule == null)
                            return;

                        title.Text = fanModule.Name;
                        //风速调节
                        var fl8 = new FrameLayout
                        {
                            Height = Application.GetRealHeight(400),
                            Y = title.Bottom
                        };
                        dialogView.AddChidren(fl8);

                        var windSpeedText = new Button
                        {

                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(30),
                            TextAlignment = TextAlignment.CenterVertical,
                            TextID = R.MyInternationalizationString.WindSpeed
                        };
                        fl8.AddChidren(windSpeedText);

                        var btnWindSpeedReduce = new Button
                        {
                            X = Application.GetRealWidth(100),
                            Y = windSpeedText.Bottom,
                            Width = Application.GetMinRealAverage(64),
                            Height = Application.GetMinRealAverage(62),
                            UnSelectedImagePath = "Light/Light-.png",
                            SelectedImagePath = "Light/Light-On.png"
                        };
                        fl8.AddChidren(btnWindSpeedReduce);

                        // Shows the current fan speed as a plain number.
                        var btnWindSpeedText = new Button()
                        {
                            Width = Application.GetRealWidth(180),
                            Height = Application.GetRealHeight(62),
                            BackgroundColor = SkinStyle.Current.SceneDialogColor,
                            TextSize = 12f,
                            TextColor = SkinStyle.Current.TextColor,
                            X = btnWindSpeedReduce.Right,
                            Y = btnWindSpeedReduce.Y,
                            Text = fanModule.WindSpeed.ToString(),
                        };
                        fl8.AddChidren(btnWindSpeedText);

                        var btnWindSpeedAdd = new Button
                        {
                            Width = Application.GetMinRealAverage(64),
                            Height = Application.GetMinRealAverage(62),
                            UnSelectedImagePath = "Light/Light+.png",
                            SelectedImagePath = "Light/Light+On.png",
                            X = btnWindSpeedText.Right,
                            Y = btnWindSpeedReduce.Y,
                        };
                        fl8.AddChidren(btnWindSpeedAdd);

                        // Pressing steps the fan speed up while it is below 8, so 8 is the top.
                        // Each step sends the loop and speed with the SetSingleLight command three
                        // times and calls FileUtils.SaveEquipmentMessage at once, before Save.
                        btnWindSpeedAdd.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                        {
                            btnWindSpeedAdd.IsSelected = true;
                            if (fanModule.WindSpeed < 8)
                            {

                                fanModule.WindSpeed = ++fanModule.WindSpeed;
                                Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[] { fanModule.LoopID, fanModule.WindSpeed }, SendCount.Three);
                                btnWindSpeedText.Text = fanModule.WindSpeed + "";
                                Shared.IO.FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
                            }
                        };
                        btnWindSpeedAdd.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                        {
                            btnWindSpeedAdd.IsSelected = false;
                        };
                        // Same as the plus button, stepping down to 0.
                        btnWindSpeedReduce.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                        {
                            btnWindSpeedReduce.IsSelected = true;
                            if (fanModule.WindSpeed > 0)
                            {
                                fanModule.WindSpeed = --fanModule.WindSpeed;
                                Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[] { fanModule.LoopID, fanModule.WindSpeed }, SendCount.Three);
                                btnWindSpeedText.Text = fanModule.WindSpeed + "";
                                Shared.IO.FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
                            }
                        };
                        btnWindSpeedReduce.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                        {
                            btnWindSpeedReduce.IsSelected = false;
                        };
                        // Writes the fan object, with the last speed, to the scene copy.
                        savebtn.MouseUpEventHandler += delegate
                        {
                            Shared.IO.FileUtils.WriteFileByBytes(deviceFilePath, CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(fanModule)));
                            dialog.Close();
                        };
                    }

                    break;
                // Universal devices show one or two buttons depending on ActionType: 0 gives one
                // button labelled ON_Text that sends 255, 1 gives one Off button that sends 0, and
                // 2 gives both On and Off. Commands are sent only when UniversalType equals 57372,
                // and SendBytes keeps the loop and the last value so that Save stores them.
                case "UniversalDevice":
                    var udDevice = Newtonsoft.Json.JsonConvert.DeserializeObject<UniversalDevice>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));

                    if (udDevice == null)
                        return;

                    title.Text = udDevice.Name;

                    var tempLayout = new FrameLayout
                    {
                        Height =Application.GetRealHeight(400),
                        Y = title.Bottom
                    };
                    dialogView.AddChidren(tempLayout);

                    var tempSiwtch = new Button
                    {
                        Gravity = Gravity.CenterHorizontal,
                        Y =Application.GetRealHeight(100),
                        Width =Application.GetRealWidth(110),
                        Height =Application.GetRealHeight(70),
                        Radius =2,
                        BorderColor =SkinStyle.Current.White20Transparent,
                        BorderWidth =2,

                        Text = udDevice.ON_Text
                    };
                    tempLayout.AddChidren(tempSiwtch);
                    
                        if (udDevice.ActionType == 0)
                        {
                            tempSiwtch.Text = udDevice.ON_Text;
                            tempSiwtch.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                            {
                                if (udDevice.UniversalType == 57372)
                                {
                                    if (udDevice.ActionType == 0)
                                    {
                                        // An empty SendBytes is created as loop and value;
                                        // otherwise only index 1 is overwritten. The command takes
                                        // its loop byte from index 0.
                                        if (udDevice.SendBytes.Count == 0)
                                        {
                                            udDevice.SendBytes = new List<byte>()
                            {
                                udDevice.LoopID,
                                255
                            };

                                        }
                                        else
                                            udDevice.SendBytes[1] = byte.MaxValue;
                                        Control.ControlBytesSend(Command.SetCommonSwitch, udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], byte.MaxValue });

                                    }
                                    // The highlight is applied only when the UniversalType check
                                    // passed, so taps on other types give no visual change.
                                    tempSiwtch.BorderColor = SkinStyle.Current.SelectedColor;
                                }

                            };

                        }
                        else if (udDevice.ActionType == 1)
                        {

                            // ActionType 1 relabels the same button as Off; its handler sends 0
                            // instead of 255.
                            tempSiwtch.TextID = R.MyInternationalizationString.OFF;
                            tempSiwtch.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                            {
                                if (udDevice.UniversalType == 57372)
                                {
                                    if (udDevice.ActionType == 1)
                                    {
                                        if (udDevice.SendBytes.Count == 0)
                                        {
                                            udDevice.SendBytes = new List<byte>()
                            {
                                udDevice.LoopID,
                                0x0
                            };

                                        }
                                        else
                                            udDevice.SendBytes[1] = 0x0;
                                        Control.ControlBytesSend(Command.SetCommonSwitch, udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], 0x0 });
                                     
                                    }
                                    tempSiwtch.BorderColor = SkinStyle.Current.SelectedColor;
                                }

                            };
                        }
                        else if (udDevice.ActionType == 2)
                        {
                            // For ActionType 2, the existing button becomes Off at X 100, and a
                            // matching On button is placed at 270. Pressing one highlights it and
                            // clears the other's border.
                            tempSiwtch.TextID = R.MyInternationalizationString.OFF;
                            tempSiwtch.X =Application.GetRealWidth(100);
                            tempSiwtch.Y =Application.GetRealHeight(100);
                            var tempON = new Button
                            {
                                Width = Application.GetRealWidth(110),
                                Height = Application.GetRealHeight(70),
                                X = Application.GetRealWidth(270),
                                Y = tempSiwtch.Y,
                                Radius = 2,
                                BorderColor = SkinStyle.Current.White20Transparent,
                                BorderWidth = 2,
                                TextID = R.MyInternationalizationString.ON
                            };
                            tempLayout.AddChidren(tempON);



                            // Sets the value to 255 and sends it. The highlight changes whether or
                            // not UniversalType matched.
                            tempON.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                            {
                                if (udDevice.UniversalType == 57372)
                                {
                                    if (udDevice.SendBytes.Count == 0)
                                    {
                                        udDevice.SendBytes = new List<byte>()
                            {
                                udDevice.LoopID,
                                byte.MaxValue
                            };

                                    }
                                    else
                                        udDevice.SendBytes[1] = byte.MaxValue;
                                    Control.ControlBytesSend(Command.SetCommonSwitch, udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], byte.MaxValue });
                                }
                                tempON.BorderColor = SkinStyle.Current.SelectedColor;
                                tempSiwtch.BorderColor = SkinStyle.Current.Transparent;



                            };


                            // Off counterpart of the On handler, with value 0.
                            tempSiwtch.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                            {
                                if (udDevice.UniversalType == 57372)
                                {
                                    if (udDevice.SendBytes.Count == 0)
                                    {
                                        udDevice.SendBytes = new List<byte>()
                            {
                                udDevice.LoopID,
                                0X0
                            };

                                    }
                                    else
                                        udDevice.SendBytes[1] = 0X0;
                                    Control.ControlBytesSend(Command.SetCommonSwitch, udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], 0X0 });
                                }
                                tempSiwtch.BorderColor = SkinStyle.Current.SelectedColor;
                                tempON.BorderColor = SkinStyle.Current.Transparent;



                            };
                        }

                    

                    // Writes the device object, including SendBytes.
                    savebtn.MouseUpEventHandler += delegate
                    {
                        Shared.IO.FileUtils.WriteFileByBytes(deviceFilePath, CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(udDevice)));
                        dialog.Close();
                    };
                    break;
                // initDevice returns before opening the editor for logic modules, so this case
                // adds nothing.
                case "LogicModule":
                    break;
                default:
                    break;

            }

            // Shown after the case has built its controls; an early return from a case skips this.
            dialog.Show();
        }

        /// <summary>
        /// Returns a click handler that opens the add-device dialog. On each tap, the handler
        /// filters filesList, loads the scene and uses its DeviceFilePathList as the working list.
        /// initAllLocalEquipment fills a grid whose buttons add or remove copies in that list, and
        /// a type picker refills the grid. Confirm rewrites the scene's list from the working list,
        /// saves it and invokes the callback.
        /// </summary>
        public EventHandler<MouseEventArgs> AddEquipment(Action action = null)
    {
            return new EventHandler<MouseEventArgs>((sender, e) =>
            {
                // Replaced below by the loaded scene's own list; the grid handlers add and remove
                // entries in it.
                var targetDeviceList = new List<string>();

            // Keeps Equipment_ files with five name parts whose type part is one of the editable
            // kinds. Because && binds tighter than ||, the global-room condition applies only to
            // LogicModule, which is offered only when roomFilePath is the global scene path. A
            // UniversalDevice name passes through the final || without the prefix and length
            // checks.
            var localEquipments = filesList.FindAll(obj =>
            {
                var array = obj.Split('_');
                return obj.StartsWith("Equipment_") &&
                array.Length == 5 &&
                (array[1] == DeviceType.LightSwitch.ToString() ||
                 array[1] == DeviceType.LightSwitchSocket.ToString() ||
                 array[1] == DeviceType.LightDimming.ToString() ||
                 array[1] == DeviceType.LightDALI.ToString() ||
                 array[1] == DeviceType.LightRGB.ToString() ||
                 array[1] == DeviceType.LightMixDimming.ToString() ||
                 array[1] == DeviceType.LightMixSwitch.ToString() ||
                 array[1] == DeviceType.LightEnergySwitch.ToString() ||
                 array[1] == DeviceType.CurtainModel.ToString() ||
                 array[1] == DeviceType.CurtainRoller.ToString() ||
                 array[1] == DeviceType.CurtainTrietex.ToString() ||
                 array[1] == DeviceType.ACInfrared.ToString() ||
                 array[1] == DeviceType.HVAC.ToString() ||
                 array[1] == DeviceType.ACPanel.ToString() ||
                 array[1] == DeviceType.FoolHeat.ToString() ||
                 array[1] == DeviceType.FanModule.ToString()
                 || array[1] == DeviceType.LogicModule.ToString()
                 && roomFilePath == Scene.GlobalSceneFilePath)
                || array[1] == DeviceType.UniversalDevice.ToString();
            });
       
            // Both branches load the scene the same way, so toggles in the grid change this
            // in-memory list until Confirm saves it.
            if (roomFilePath == Scene.GlobalSceneFilePath)
            {

                Scene scene = Scene.GetSceneByFilePath(sceneFilePath);
                targetDeviceList = scene.DeviceFilePathList;

            }
            else
            {
                Scene scene = Scene.GetSceneByFilePath(sceneFilePath);
                targetDeviceList = scene.DeviceFilePathList;
            }

            Dialog dialog = new Dialog();

                FrameLayout addDeviceDialog, vBackFrom;
                Button  addDeviceDialogTitle, btnEquipmentIcon, btnConfirm, btnLine;
                FrameLayout addDeviceDialogTitleParent;
                Button btnEquipmentType;
                Button btnCancel;
                Button btnDrodIcon;
          
                // Panel of 520 by 725: a title of 80, a type bar of 85, the device grid of 470
                // after a gap of 5, and an 80-unit button bar along the bottom at 645.
                addDeviceDialog = new FrameLayout()
            {
                BackgroundColor =SkinStyle.Current.DialogColor,
                Width = Application.GetRealWidth(520),
                Height =
                Application.GetRealHeight(725),
                Gravity = Gravity.Center,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0
            };

            dialog.AddChidren(addDeviceDialog);

            addDeviceDialogTitle = new Button
            {
                Height =Application.GetRealHeight(80),
                BackgroundColor =SkinStyle.Current.DialogTitle,
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.AddNewDevice
            };
            addDeviceDialog.AddChidren(addDeviceDialogTitle);

            // Type bar placed directly under the title by using the title's height as its Y.
            addDeviceDialogTitleParent = new FrameLayout
            {
                Height =Application.GetRealHeight(85),
                Y = addDeviceDialogTitle.Height,
                BackgroundColor =SkinStyle.Current.SubtitleView
            };
            addDeviceDialog.AddChidren(addDeviceDialogTitleParent);

            btnEquipmentIcon = new Button
            {
                Width =Application.GetRealHeight(65),
                Height =Application.GetRealHeight(65),
                UnSelectedImagePath = "Item/PointBig.png",
                X =Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical
            };
            addDeviceDialogTitleParent.AddChidren(btnEquipmentIcon);

            // Drop-down arrow placed 80 units in from the panel's right edge; it shows as selected
            // while the type list is open.
            btnDrodIcon = new Button
            {
               X = addDeviceDialog.Width -Application.GetRealWidth(80),
                Height =Application.GetMinRealAverage(46),
                Width =Application.GetMinRealAverage(47),
                UnSelectedImagePath = "Item/Down.png",
                SelectedImagePath = "Item/DownSelected.png",
                Gravity = Gravity.CenterVertical
            };
            addDeviceDialogTitleParent.AddChidren(btnDrodIcon);

            // Shows the current type filter, starting at All; tapping it toggles the type list.
            btnEquipmentType = new Button
            {
                Width =Application.GetRealHeight(460),
                X = btnEquipmentIcon.Right +Application.GetRealWidth(20),
                TextAlignment = TextAlignment.CenterVertical,
                Text = Language.StringByID(R.MyInternationalizationString.All),
                TextColor =SkinStyle.Current.TextColor1,
                SelectedTextColor =SkinStyle.Current.SelectedColor,
            };
            addDeviceDialogTitleParent.AddChidren(btnEquipmentType);
        
            var DeviceListScrolView = new VerticalScrolViewLayout
            {
                Height =Application.GetRealHeight(470),
                Y = addDeviceDialogTitleParent.Bottom +Application.GetRealHeight(5)
            };
            addDeviceDialog.AddChidren(DeviceListScrolView);


            // Inner frame that holds the grid. initAllLocalEquipment clears and refills it and
            // sets its height.
            var inScrolView_DeviceListView = new FrameLayout();
            DeviceListScrolView.AddChidren(inScrolView_DeviceListView);

            // Bottom bar placed by subtracting its own 80-unit height from the panel height.
            vBackFrom = new FrameLayout()
            {
                Width = LayoutParams.MatchParent,
                Height =Application.GetRealHeight(80),
                BackgroundColor =SkinStyle.Current.DialogTitle,
                Y = addDeviceDialog.Height -Application.GetRealHeight(80)
            };
            addDeviceDialog.AddChidren(vBackFrom);

            btnCancel = new Button
            {
                Width =Application.GetRealWidth(260),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.Cancel,
                TextColor =SkinStyle.Current.TextColor1,
            };
            vBackFrom.AddChidren(btnCancel);
            btnCancel.MouseUpEventHandler += delegate (object sender1, MouseEventArgs e1)
            {
                dialog.Close();
            };
            // One-unit divider between Cancel and Confirm.
            btnLine = new Button
            {
                Width = 1,
                X = btnCancel.Right,
                BackgroundColor =SkinStyle.Current.White20Transparent
            };
            vBackFrom.AddChidren(btnLine);

            btnConfirm = new Button
            {
                Width =Application.GetRealWidth(250),
                Height = LayoutParams.MatchParent,
                X = btnLine.Right,
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.Confrim,
                Radius = 1,
                TextColor =SkinStyle.Current.TextColor1
            };
            vBackFrom.AddChidren(btnConfirm);

            // Closes first, then loads the scene again, clears its list and adds each working
            // entry once, so a list of a, b, a becomes a, b. The scene is then saved, and the
            // callback redraws the page. In the global branch, nothing is written when no callback
            // was given.
            btnConfirm.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
            {

                dialog.Close();
                if (roomFilePath == Scene.GlobalSceneFilePath)
                {

                    if (action != null)
                    {

                        Scene glocalScene = Scene.GetSceneByFilePath(sceneFilePath);

                        glocalScene.DeviceFilePathList.Clear();
                        foreach (var item in targetDeviceList)
                        {
                            if (!glocalScene.DeviceFilePathList.Contains(item))
                            {
                                glocalScene.DeviceFilePathList.Add(item);
                            }

                        }

                        glocalScene.Save(sceneFilePath);

                        action.Invoke();
                    }
                }
                else
                {
                    Scene roomScene = Scene.GetSceneByFilePath(sceneFilePath);

                    roomScene.DeviceFilePathList.Clear();
                    foreach (var item in targetDeviceList)
                    {
                        if (!roomScene.DeviceFilePathList.Contains(item))
                        {
                            roomScene.DeviceFilePathList.Add(item);
                        }

                    }
                    roomScene.Save(sceneFilePath);
                    action.Invoke();
                }

            };

            // First fill, with no type filter, showing every device that passes the room filter.
            initAllLocalEquipment(targetDeviceList, inScrolView_DeviceListView, localEquipments);
            // The type list starts with height 0, hidden; the type button swaps heights between it
            // and the grid.
            var typeLayout = new VerticalScrolViewLayout
            {
                Height = 0,
                Y = addDeviceDialogTitleParent.Bottom
            };
            addDeviceDialog.AddChidren(typeLayout);

            // Toggles between the grid and the type list by checking the grid's height: a nonzero
            // height hides the grid and shows the list at 485, and zero restores the grid at 470.
            btnEquipmentType.MouseUpEventHandler += delegate (object sender3, MouseEventArgs e3)
            {
                // Ten localized type names. Their displayed text is also what the selection
                // handler compares when choosing a filter key.
                var types = new List<string>
                {
                    Language.StringByID( R.MyInternationalizationString.All),
                    Language.StringByID( R.MyInternationalizationString.Lights),
                    Language.StringByID( R.MyInternationalizationString.Curtains),
                    Language.StringByID( R.MyInternationalizationString.AC),
                    Language.StringByID( R.MyInternationalizationString.FoolHeat),
                    Language.StringByID( R.MyInternationalizationString.TV),
                    Language.StringByID( R.MyInternationalizationString.ElectricalControl),
                    Language.StringByID( R.MyInternationalizationString.Fan),
                    Language.StringByID( R.MyInternationalizationString.UniversalDevice),
                    Language.StringByID( R.MyInternationalizationString.LogicModule),
                };
                if (DeviceListScrolView.Height != 0)
                {

                    DeviceListScrolView.Height = 0;
                    typeLayout.Height =Application.GetRealHeight(485);
                    btnEquipmentType.IsSelected = btnDrodIcon.IsSelected = true;

                    // Entries are built only on the first opening; later openings reuse them.
                    if (typeLayout.ChildrenCount == 0)
                    {
                        foreach (var typeName in types)
                        {
                            var typ_item = new FrameLayout
                            {
                                Height =Application.GetRealHeight(82),
                            };
                            typeLayout.AddChidren(typ_item);


                            // One-unit divider added after each entry.
                            var btn2 = new Button
                            {
                                Height = 1,
                                BackgroundColor =SkinStyle.Current.Black50Transparent
                            };
                            typeLayout.AddChidren(btn2);

                            var typeIcon = new Button
                            {
                                Width =Application.GetRealHeight(65),
                                Height =Application.GetRealHeight(65),
                                X =Application.GetRealWidth(30),
                                UnSelectedImagePath = "Item/PointBig.png",
                                Gravity = Gravity.CenterVertical
                            };
                            typ_item.AddChidren(typeIcon);

                            var btnTypeName = new Button
                            {
                                Width =Application.GetRealHeight(400),
                                Height =Application.GetRealHeight(82),
                                X = btnEquipmentIcon.Right +Application.GetRealWidth(10),
                                Text = typeName,
                                TextAlignment = TextAlignment.CenterVertical,
                                TextColor =SkinStyle.Current.TextColor
                            };
                            typ_item.AddChidren(btnTypeName);

                            // Choosing a type hides the list, restores the grid, shows the chosen
                            // name and icon, maps the name to a filter key and refills the grid.
                            EventHandler<MouseEventArgs> eventHandler = delegate (object sender1, MouseEventArgs e1)
                            {
                                typeLayout.Height = 0;
                                DeviceListScrolView.Height =Application.GetRealHeight(470);
                                btnEquipmentType.IsSelected = btnDrodIcon.IsSelected = false;
                                btnEquipmentType.Text = typeName;

                                //设备类型赋值
                                string localEquipmentType = typeName;
                                if (typeName == Language.StringByID(R.MyInternationalizationString.Lights))
                                {
                                    btnEquipmentIcon.UnSelectedImagePath = "Item/Light.png";
                                    localEquipmentType = "Light";
                                }
                                else if (typeName == Language.StringByID(R.MyInternationalizationString.Curtains))
                                {
                                    btnEquipmentIcon.UnSelectedImagePath = "Curtain/Curtain.png";
                                    localEquipmentType = "Curtain";
                                }
                                else if (typeName == Language.StringByID(R.MyInternationalizationString.AC))
                                {
                                    btnEquipmentIcon.UnSelectedImagePath = "AC/AC.png";
                                    localEquipmentType = "AC";

                                }
                                else if (typeName == Language.StringByID(R.MyInternationalizationString.FoolHeat))
                                {
                                    btnEquipmentIcon.UnSelectedImagePath = "Item/FloorHeating.png";
                                    localEquipmentType = "FoolHeat";

                                }
                                else if (typeName == Language.StringByID(R.MyInternationalizationString.DryContactPanel))
                                {
                                    btnEquipmentIcon.UnSelectedImagePath = "Item/DryContact.png";
                                    localEquipmentType = "DryContact";

                                }
                                else if (typeName == Language.StringByID(R.MyInternationalizationString.MusicModel))
                                {
                                    btnEquipmentIcon.UnSelectedImagePath = "Item/Music.png";
                                    localEquipmentType = "Music";

                                }
                                else if (typeName == Language.StringByID(R.MyInternationalizationString.InfraredMode))
                                {
                                    btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredTV.png";
                                    localEquipmentType = "InfraredMode";

                                }
                                else if (typeName == Language.StringByID(R.MyInternationalizationString.TV))
                                {
                                    btnEquipmentIcon.UnSelectedImagePath = "Item/InfraredTV.png";
                                    localEquipmentType = "InfraredMode";

                                }
                                else if (typeName == Language.StringByID(R.MyInternationalizationString.ElectricalControl))
                                {
                                    btnEquipmentIcon.UnSelectedImagePath = "Light/Socket.png";
                                    localEquipmentType = "EC";

                                }
                                else if (typeName == Language.StringByID(R.MyInternationalizationString.Fan))
                                {
                                    btnEquipmentIcon.UnSelectedImagePath = "Fan/Fan.png";
                                    localEquipmentType = "Fan";

                                }
                                else if (typeName == Language.StringByID(R.MyInternationalizationString.LogicModule))
                                {
                                    btnEquipmentIcon.UnSelectedImagePath = "Item/PointBig.png";
                                    localEquipmentType = "LogicModule";
                                   
                                }
                                else if (typeName == Language.StringByID(R.MyInternationalizationString.UniversalDevice))
                                {
                                    btnEquipmentIcon.UnSelectedImagePath = "UniversalDevice/UniversalDevice.png";
                                    localEquipmentType = "UniversalDevice";

                                }
                                else
                                {
                                    btnEquipmentIcon.UnSelectedImagePath = "Item/LogicModule.png";
                                    localEquipmentType = "All";

                                }

                                // Refilling rebuilds every button in the grid and reads each
                                // button's selection from the scene field again.
                                initAllLocalEquipment(targetDeviceList, inScrolView_DeviceListView, localEquipments, localEquipmentType);
                            };
                            typ_item.MouseUpEventHandler += eventHandler;
                            btnTypeName.MouseUpEventHandler += eventHandler;
                            typeIcon.MouseUpEventHandler += eventHandler;
                        }


                    }
                }
                else
                {
                    typeLayout.Height =Application.GetRealHeight(0);
                    DeviceListScrolView.Height =Application.GetRealHeight(470);
                    btnEquipmentType.IsSelected = btnDrodIcon.IsSelected = false;

                }

            };


            dialog.Show();
            });
    }

        /// <summary>
        /// Fills the grid with one toggle button for each local device file that passes the room
        /// and type filters and is not empty. Buttons flow in two columns. A button starts selected
        /// when the scene already holds an entry whose path ends with this file's path. Toggling on
        /// writes a copy of the device under a new scene-prefixed name and adds it to
        /// addDeviceList; toggling off removes that entry from the list.
        /// </summary>
        private void initAllLocalEquipment(List<string> addDeviceList, FrameLayout inScrolView_DeviceListView, List<string> localEquipments, string selectedDeviceType = null)
    {
        // Cleared first, because type changes call this again on the same frame.
        inScrolView_DeviceListView.RemoveAll();
        // localX counts the buttons actually placed and drives the grid position and the final
        // height; count counts every file seen.
        int localX = 0;
            int count = 0;
            foreach (var deviceFilePath in localEquipments)
            {
                // Incremented before any filter, so the number first set as button text is the
                // file's position in localEquipments. The device name replaces it later.
                count++;
                // Devices not listed in the room are skipped, except logic modules. With no room,
                // every device passes this filter.
                if (room != null && !room.DeviceFilePathList.Contains(deviceFilePath))
                {
                    if (deviceFilePath.Split('_')[1] != DeviceType.LogicModule.ToString())
                    {
                        continue;
                    }
                }
                var deviceFilePathArray = deviceFilePath.Split('_');
                if (deviceFilePathArray[4].Length == 2 && deviceFilePathArray[4][0] == '0')
                {
                    deviceFilePathArray[4] = deviceFilePathArray[4][1] + "";
                }
                
            

                // The EC key keeps only LightSwitch-type files whose parsed IsSocket is true. The
                // Light key keeps light types but drops sockets. Any other key is a substring test
                // on the type part.
                if (selectedDeviceType != null && selectedDeviceType != "All")
                {
                    if (selectedDeviceType == "EC")
                    {
                        // The Contains test also matches LightSwitchSocket, since that name
                        // contains LightSwitch.
                        if (!deviceFilePathArray[1].Contains(DeviceType.LightSwitch.ToString()) ||
                            !Newtonsoft.Json.JsonConvert.DeserializeObject<LightSwitch>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath))).IsSocket)
                        {
                            continue;
                        }
                    }
                    else if (selectedDeviceType == "Light")
                    {
                        if (deviceFilePathArray[1].Contains(DeviceType.LightSwitch.ToString()))
                        {
                            if (Newtonsoft.Json.JsonConvert.DeserializeObject<LightSwitch>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath))).IsSocket)
                            {
                                continue;
                            }
                        }
                        else if (!deviceFilePathArray[1].Contains(selectedDeviceType))
                        {
                            continue;
                        }
                    }
                    else if (!deviceFilePathArray[1].Contains(selectedDeviceType))
                    {
                        continue;
                    }
                }

            // Type part of the file name, used for the copy's name and for the LogicModule check
            // in the toggle handler.
            var deviceType = deviceFilePathArray[1];
            // Half the frame width less 50, so two buttons and their margins fit in one row. X and
            // Y are replaced by the grid placement below.
            var btnEquipment = new Button
            {
                Width = (inScrolView_DeviceListView.Width -Application.GetRealWidth(50)) / 2,
                Height =Application.GetRealHeight(90),
                X =Application.GetRealHeight(30),
                Y =Application.GetRealHeight(5),
                TextAlignment = TextAlignment.Center,
                BackgroundColor =SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor =SkinStyle.Current.SelectedColor,
                TextColor =SkinStyle.Current.TextColor1,
                Text =count.ToString(),
            };

            var byteArray = Shared.IO.FileUtils.ReadFile(deviceFilePath);
            // Files of zero or one byte are skipped with a log line instead of being parsed.
            if (byteArray.Length == 0)
            {
                Utlis.WriteLine("length loss");
                continue;
            }
            if (byteArray.Length == 1)
            {
                Utlis.WriteLine("length loss 1");
                continue;
            }
            // Parsed as Common for the name and type; the toggle handler serializes this object
            // for types that are not re-read as a concrete class.
            var commonDevice = Newtonsoft.Json.JsonConvert.DeserializeObject<Common>(System.Text.Encoding.UTF8.GetString(byteArray));
            // Infrared files are listed only when they are TV types.
            if (deviceType == DeviceType.InfraredMode.ToString())
            {
                 var  infarredDevice = Newtonsoft.Json.JsonConvert.DeserializeObject<InfraredMode>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));
                if (infarredDevice.InfraredType != InfraredType.TV)
                {
                    continue;
                }
            }


            // The column is localX mod 2 and the row is localX div 2; the first branch gives the
            // same result for the first two buttons. With localX 3, the button goes to column 1,
            // row 1: X is one button width plus 15 plus 20, and Y is 90 plus 10 plus 10, which is
            // 110 design units.
            if (localX < 2)
            {
                btnEquipment.X = localX * (btnEquipment.Width +Application.GetRealWidth(15)) +Application.GetRealWidth(20);
                btnEquipment.Y =Application.GetRealHeight(10);
                localX++;
            }
            else
            {
                btnEquipment.X = (localX % 2) * (btnEquipment.Width +Application.GetRealWidth(15)) +Application.GetRealWidth(20);
                btnEquipment.Y =
                    (localX / 2) * (btnEquipment.Height +Application.GetRealHeight(10)) +Application.GetRealHeight(10);
                localX++;
            }
     
            // Shows the device name; Tag keeps the Equipment_ path used to match entries in the
            // scene and in the working list.
            btnEquipment.Text = commonDevice.Name;
            btnEquipment.Tag = deviceFilePath;


            inScrolView_DeviceListView.AddChidren(btnEquipment);


            // Both branches preselect the same way. Scene entries are copies named with a prefix,
            // the type and the source path joined by underscores, so an entry that ends with this
            // path is this device's copy. For example, RoomScene123_LightDimming_ followed by the
            // Equipment_ path ends with that path.
            if (sceneFilePath == Scene.GlobalSceneFilePath)
            {

                foreach (var item in scene.DeviceFilePathList)
                {
                    Utlis.WriteLine(item);
                    if (item.EndsWith(deviceFilePath))
                    {
                        btnEquipment.IsSelected = true;
                        break;
                    }
                }
            }
            else
            {
                foreach (var item in scene.DeviceFilePathList)
                {
                    if (item.EndsWith(deviceFilePath))
                    {
                        btnEquipment.IsSelected = true;
                        break;
                    }
                }
            }

         
            // Flips the selection, then picks the global or room naming branch depending on
            // whether sceneFilePath contains Scene.GlobalSceneFilePath.
            EventHandler<MouseEventArgs> eventHandler = delegate (object sender, MouseEventArgs e)
            {
                btnEquipment.IsSelected = !btnEquipment.IsSelected;
                String newSceneName;
                if (sceneFilePath.Contains(Scene.GlobalSceneFilePath))
                {
                    {
                        if (btnEquipment.IsSelected)
                        {
                            // A copy is made only when addDeviceList has no entry for this device
                            // yet, so the confirm step does not duplicate it.
                            if (addDeviceList.Find(obj => obj.EndsWith(btnEquipment.Tag + "")) == null)
                            {
                                // The name is GlobalScene directly followed by the current tick
                                // count, then the type and the source path, joined by underscores.
                                // The ticks keep repeated selections of one device apart, and the
                                // trailing path lets the EndsWith lookups find the entry.
                                newSceneName = "GlobalScene" + DateTime.Now.Ticks + "_" + deviceType + "_" + btnEquipment.Tag;
                                // In a global scene, a logic module is listed by its own source
                                // path, and no copy is written.
                                if (deviceType == DeviceType.LogicModule.ToString())
                                {
                                    newSceneName = btnEquipment.Tag + "";
                                }
                                else
                                {
                                    // Logic modules, universal devices and DALI lights are re-read
                                    // as their concrete classes before writing; every other type
                                    // is written from the object read as Common.
                                    switch (commonDevice.Type)
                                    {
                                        case DeviceType.LogicModule:
                                            var logicModule = Newtonsoft.Json.JsonConvert.DeserializeObject<LogicModule>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));
                                            Shared.IO.FileUtils.WriteFileByBytes(newSceneName, System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(logicModule)));
                                            break;
                                        case DeviceType.UniversalDevice:
                                            var ud = Newtonsoft.Json.JsonConvert.DeserializeObject<UniversalDevice>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));
                                            Shared.IO.FileUtils.WriteFileByBytes(newSceneName, System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(ud)));
                                            break;
                                        case DeviceType.LightDALI:
                                            var dali = Newtonsoft.Json.JsonConvert.DeserializeObject<LightDALI>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));
                                            Shared.IO.FileUtils.WriteFileByBytes(newSceneName, System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(dali)));
                                            break;
                                        default:
                                            Shared.IO.FileUtils.WriteFileByBytes(newSceneName, System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(commonDevice)));
                                            break;
                                    }
                                }

                                // The path is only added to the working list; Confirm writes the
                                // scene.
                                addDeviceList.Add(newSceneName);
                            }
                        }
                        else
                        {
                            // Deselecting looks the entry up in addDeviceList, so a device
                            // selected earlier in the same dialog session is found too. Its
                            // copied file is not deleted here.
                            var addingDeviceFilePath = addDeviceList.Find(
                            obj => obj.EndsWith(btnEquipment.Tag + ""));
                            if (addingDeviceFilePath != null)
                            {
                                addDeviceList.Remove(addingDeviceFilePath);
                            }
                        }
                    }
                }
                else
                {
                    // Room scenes copy every type, logic modules included, under a RoomScene
                    // prefix with the same tick-based naming. Mixed-module lights and DALI lights
                    // are re-read as their concrete classes.
                    if (btnEquipment.IsSelected)
                    {
                        if (addDeviceList.Find(
                            obj => obj.EndsWith(btnEquipment.Tag + "")) == null)
                        {
                                newSceneName = "RoomScene" + DateTime.Now.Ticks + "_" + deviceType + "_" + btnEquipment.Tag;
                            switch (commonDevice.Type)
                            {
                                case DeviceType.LogicModule:
                                    var logicModule = Newtonsoft.Json.JsonConvert.DeserializeObject<LogicModule>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));
                                    Shared.IO.FileUtils.WriteFileByBytes(newSceneName, System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(logicModule)));
                                    break;
                                case DeviceType.LightMixDimming:
                                    var lightMixDimming = Newtonsoft.Json.JsonConvert.DeserializeObject<LightMixDimming>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));
                                    Shared.IO.FileUtils.WriteFileByBytes(newSceneName, System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(lightMixDimming)));
                                    break;
                                case DeviceType.LightMixSwitch:
                                    var lightMixSwitch = Newtonsoft.Json.JsonConvert.DeserializeObject<LightMixSwitch>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));
                                    Shared.IO.FileUtils.WriteFileByBytes(newSceneName, System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(lightMixSwitch)));
                                    break;
                                case DeviceType.LightDALI:
                                    var lightDali = Newtonsoft.Json.JsonConvert.DeserializeObject<LightDALI>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(deviceFilePath)));
                                    Shared.IO.FileUtils.WriteFileByBytes(newSceneName, System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(lightDali)));
                                    break;
                                default:
                                    Shared.IO.FileUtils.WriteFileByBytes(newSceneName, System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(commonDevice)));
                                    break;
                            }
                            addDeviceList.Add(newSceneName);
                        }
                    }
                    else
                    {
                        // Deselecting in a room scene removes the matching working entry in the
                        // same way as in the global branch.
                        var addingDeviceFilePath = addDeviceList.Find(
                            obj => obj.EndsWith(btnEquipment.Tag + ""));
                        if (addingDeviceFilePath != null)
                        {
                            addDeviceList.Remove(addingDeviceFilePath);
                        }
                    }
                }
            };
            btnEquipment.MouseUpEventHandler += eventHandler;

            // Recomputed after each placed button, so the last placement decides the height. Above
            // 8 buttons, the frame gets one 100-unit row per pair, plus one more row, plus 10: 11
            // buttons give 6 rows, 610 units in total. Up to 8 buttons use a fixed 480.
            if (localX > 8)
            {
                inScrolView_DeviceListView.Height =(localX / 2 + 1) *Application.GetRealHeight(100) +Application.GetRealHeight(10);
            }
            else
            {
                inScrolView_DeviceListView.Height =Application.GetRealHeight(480);

            }
        }
    }
    }
}
