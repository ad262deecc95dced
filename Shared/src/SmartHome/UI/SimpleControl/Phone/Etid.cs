/*
 * Builds a page for editing one scene of a panel: its name and which of twelve icons it uses. Show
 * records the scene's name and icon index as they are on opening, then builds a header, a name box
 * and an icon grid. Tapping an icon changes the scene object straight away. The back button
 * rejects a blank name. Otherwise it compares the current values with the recorded ones and sends
 * one modify command to the panel for each value that changed, then closes the page and invokes
 * the caller's callback.
 */
using Shared;
using Shared.SimpleControl;
using System;
using System.Text;
using System.Threading.Tasks;
using R = Shared.SimpleControl.R;
namespace SmartHome.UI.SimpleControl.Phone
{
    public class Etid : FrameLayout
    {
        #region 变量
        /// <summary>
        /// Assigned in Show after the back handler is attached; the handler reads it only when it
        /// runs, not when it is attached.
        /// </summary>
        private EditText sceneTextBox;
        /// <summary>
        /// Scene name captured when Show opens; the back handler compares the trimmed text against
        /// it to decide whether a rename is sent.
        /// </summary>
        public string name = "";
        /// <summary>
        /// Holds the icon button currently shown as selected. It starts as a button that is never
        /// added to any layout, so the first deselect in the grid changes nothing on screen.
        /// </summary>
        private Button IconClickButton = new Button() { };
        // 记录打开时情景图标的序号
        public byte munber = 0;
        #endregion
        #region 主控制面板
        /// <summary>
        /// yipanel supplies the subnet and device addresses the changes are sent to. scene is
        /// edited in place. action runs after the page removes itself on a successful back press.
        /// </summary>
        public void Show(YIPanel yipanel, YiPanelScene scene, Action action)
        {
            // Snapshot taken before any editing. The icon grid writes scene.IconIndex as soon as
            // an icon is tapped, so munber is the only record of the value at opening.
            name = scene.Name;
            munber = scene.IconIndex;
            #region 顶部
            AddChidren(new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            });

            var topFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(90),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            };

            AddChidren(topFrameLayout);
            var text = new Button()
            {
                TextID = R.MyInternationalizationString.etidscene,
                TextColor = SkinStyle.Current.MusicTextColor,
                TextSize = 17f,
            };
            topFrameLayout.AddChidren(text);
            var rtnBtn = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.Left | Gravity.CenterY,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            topFrameLayout.AddChidren(rtnBtn);
            // An empty or whitespace-only name shows an alert and keeps the page open. Nothing is
            // sent and scene.Name is left as it was, though an icon tapped earlier has already
            // changed scene.IconIndex.
            rtnBtn.MouseDownEventHandler += delegate 
            {
                string NAme = sceneTextBox.Text.Trim();
                if (string.IsNullOrEmpty(NAme))
                {
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.thename), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                }
                else
                {
                    // The comparison uses the trimmed text, so adding only leading or trailing
                    // spaces does not count as a rename.
                    if (name != NAme)
                    {
                       
                        scene.Name = sceneTextBox.Text.Trim();
                        // Both sends run on worker tasks and any exception is swallowed; the page
                        // closes and action runs without waiting for them.
                        Task.Run(() =>
                        {
                            try
                            {
                                // 24-byte payload: four fixed header bytes, then at most 20 bytes
                                // of the UTF-8 name starting at offset 4, with unused bytes left
                                // zero. For example, a 6-byte name fills offsets 4 to 9 and leaves
                                // 10 to 23 zero; a 30-byte name is cut to its first 20 bytes.
                                byte[] stringBytes = new byte[24];
                                Array.Copy(new byte[] { scene.LargeClass, 1, scene.Channelnumber, 0 }, 0, stringBytes, 0, 4);
                                var nsme = System.Text.Encoding.UTF8.GetBytes(scene.Name);
                                Array.Copy(nsme, 0, stringBytes, 4, nsme.Length > 20 ? 20 : nsme.Length);
                                Control.ControlBytesSend(Command.YIPanelDeviceModify, yipanel.SubnetID, yipanel.DeviceID, stringBytes, SendCount.Three, null);
                            }
                            catch
                            {
                            }
                        });
                    }
                    // munber was taken at opening and scene.IconIndex follows the last tapped
                    // icon, so tapping away and then back to the original icon sends nothing.
                    if (munber != scene.IconIndex)
                    {
                        Task.Run(() =>
                        {
                            try
                            {
                                // Five bytes: the same first three bytes as the rename payload,
                                // then 8, then the new icon index. This one goes through
                                // ControlBytesSendHasReturn rather than ControlBytesSend.
                                byte[] stringBytes = new byte[5];
                                Array.Copy(new byte[] { scene.LargeClass, 1, scene.Channelnumber, 8, scene.IconIndex }, 0, stringBytes, 0, 5);
                                Control.ControlBytesSendHasReturn(Command.YIPanelDeviceModify, yipanel.SubnetID, yipanel.DeviceID, stringBytes);
                            }
                            catch
                            {
                            }
                        });
                    }
                    // Removal and the callback happen right after the tasks are queued, so action
                    // sees scene already updated while the device may not have received the change
                    // yet.
                    RemoveFromParent();
                    action();
                }
            };
            var etidBtn = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Gravity = Gravity.Left | Gravity.CenterY,
            };
            topFrameLayout.AddChidren(etidBtn);
            #endregion
            var midFrameLayout = new FrameLayout()
            {
                Y = topFrameLayout.Bottom,
                Height = Application.GetRealHeight(1010),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout,
            };
            AddChidren(midFrameLayout);
            var sceneInfoLabel = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(60),
                X = Application.GetRealWidth(30),
                Y = Application.GetRealHeight(40),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.sceneinformation,
            };
            midFrameLayout.AddChidren(sceneInfoLabel);
            // Preview of the scene's icon; each grid tap replaces its image path, so it tracks
            // scene.IconIndex.
            var sceneicon = new Button()
            {
                Y = sceneInfoLabel.Y + sceneInfoLabel.Height + Application.GetRealHeight(40),
                Height = Application.GetRealHeight(80),
                Width = Application.GetRealWidth(83),
                UnSelectedImagePath = string.Format("Yipanel/{0}.png", scene.IconIndex),
                X =Application.GetRealWidth(30),
                TextAlignment = TextAlignment.Center,
            };
            midFrameLayout.AddChidren(sceneicon);

            sceneTextBox = new EditText()
            {
                Y = sceneInfoLabel.Y + sceneInfoLabel.Height + Application.GetRealHeight(40),
                Width = Application.GetRealWidth(440),
                Height = Application.GetRealHeight(80),
                X = sceneicon.X + sceneicon.Width + Application.GetRealWidth(30),
                Radius = (uint)Application.GetRealHeight(2),
                Text = scene.Name,
                TextColor = 0xFF838383,
            };
            midFrameLayout.AddChidren(sceneTextBox);

            var nameLine = new Button()
            {
                Y = sceneTextBox.Bottom,
                Width = Application.GetRealWidth(440),
                Height = Application.GetRealHeight(2),
                X = sceneicon.X + sceneicon.Width + Application.GetRealWidth(30),

                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            };
            midFrameLayout.AddChidren(nameLine);

            var iconLabel = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(60),
                X = Application.GetRealWidth(30),
                Y = sceneTextBox.Y + sceneTextBox.Height + Application.GetRealHeight(100),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.selectedicon,
            };
            midFrameLayout.AddChidren(iconLabel);


            var scroolbkg = new FrameLayout()
            {
                Y = iconLabel.Y + iconLabel.Height + Application.GetRealHeight(30),
                Height = Application.GetRealHeight(320),
                Width = Application.GetRealWidth(520),
                X = Application.GetRealWidth(60),
            };
            midFrameLayout.AddChidren(scroolbkg);
            var scrol = new VerticalScrolViewLayout()
            {
            };

            scroolbkg.AddChidren(scrol);
            // Icon numbers run 1 to 12 across three rows of four. Each button's Tag keeps its
            // number, and its images are Yipanel/{n}.png and Yipanel/{n}Selected.png.
            byte sceneicos = 1;
            for (int i = 1; i <= 3; i++)
            {
                var hlayout = new FrameLayout()
                {
                    Height = Application.GetRealHeight(100),
                };
                scrol.AddChidren(hlayout);
                for (int j = 1; j <= 4; j++)
                {
                    // X = 37j + 83(j-1) in design units places 83-wide icons with 37-unit gaps: j
                    // = 1 to 4 gives 37, 157, 277 and 397 before scaling.
                    var sceneiconbtnclick = new Button()
                    {
                      
                        Height = Application.GetRealHeight(80),
                        Width = Application.GetRealWidth(83),
                        UnSelectedImagePath = string.Format("Yipanel/{0}.png", sceneicos),
                        SelectedImagePath = string.Format("Yipanel/{0}Selected.png", sceneicos),
                        Gravity = Gravity.Left | Gravity.CenterY,
                        X = Application.GetRealWidth(37 * j + 83 * (j - 1)),
                        Tag = sceneicos,
                    };
                    var sceneiconbtn = sceneiconbtnclick;
                    hlayout.AddChidren(sceneiconbtn);
                    sceneicos++;
                    // The icon matching the scene's current index starts selected; an index
                    // outside 1 to 12 leaves every grid icon unselected.
                    if (scene.IconIndex == (byte)(int.Parse(sceneiconbtn.Tag.ToString())))
                    {
                        IconClickButton.IsSelected = false;
                        IconClickButton = sceneiconbtn;
                        sceneiconbtn.IsSelected = true;
                    }

                    // A tap moves the selection to this button and writes its number into
                    // scene.IconIndex at once, before the back button decides whether to send it.
                    sceneiconbtn.MouseDownEventHandler += delegate
                    {
                        IconClickButton.IsSelected = false;
                        IconClickButton = sceneiconbtn;
                        sceneiconbtn.IsSelected = true;
                        scene.IconIndex = (byte)(int.Parse(sceneiconbtn.Tag.ToString())) ;
                        sceneicon.UnSelectedImagePath = string.Format("Yipanel/{0}.png", scene.IconIndex );
                    };
                  
                }
            }

           

        }
        #endregion
    }
}
