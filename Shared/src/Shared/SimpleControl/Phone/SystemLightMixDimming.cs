/*
 * Builds the settings page for one mixed dimming light loop and connects its controls to the
 * device. The header row renames the loop: a fresh loop-info read is taken, the new name is
 * written into it, and it is sent back with SetDeviceLoopInfo. The body edits the delay time and
 * the minimum and maximum output. It also offers an on/off button and a seek bar that send
 * SetSingleLight straight away. The shared lightDimmingBytes buffer is first filled by a
 * background read at the end of the method, whose byte 25 seeds the seek bar, and the save handler
 * later replaces it with a new read. Device calls that wait for a reply run on worker tasks and
 * return to the main thread for alerts and UI changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Shared.IO;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Page view whose content is built entirely by SystemLightMixDimmingShow; the class keeps no
    /// state of its own.
    /// </summary>
    public class SystemLightMixDimming : FrameLayout
    {
        /// <summary>
        /// Adds the header row and the settings body as children of this layout, so each call adds
        /// another full set of controls. The view must sit directly inside a PageLayout for the
        /// back button to work.
        /// </summary>
        public void SystemLightMixDimmingShow(LightMixDimming lightMixDimming,Common common)
        {
            // Default 26-byte buffer captured by the closures below; both the opening read task
            // and the save handler reassign it, so whichever ran last decides its contents.
            byte[] lightDimmingBytes = new byte[26];
            RowLayout _rowlayt = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            AddChidren(_rowlayt);

            Button _btnBack = new Button
            {
                X = Application.GetRealWidth(0),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.Left
            };
            // Goes back one page by lowering the parent's PageIndex; the parent is cast with as,
            // so this only works when the view's direct parent is a PageLayout.
            _btnBack.MouseUpEventHandler += (sender, e) =>
            {
                PageLayout parent = Parent as PageLayout;
                parent.PageIndex--;
            };
            _rowlayt.AddChidren(_btnBack);

            // Name field starts disabled; the editor button switches it between viewing and
            // editing.
            EditText _textButton = new EditText
            {
                X = Application.GetRealWidth(30) + _btnBack.Right,
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(400),
                Text = lightMixDimming.Name,
                TextAlignment = TextAlignment.LEFT,
                Gravity = Gravity.Left,
                BackgroundColor = SkinStyle.Current.Transparent,
                SelectedBackgroundColor = SkinStyle.Current.SysEditBox,
                Enable = false,
                TextColor = SkinStyle.Current.TextColor1
            };
            _rowlayt.AddChidren(_textButton);

            Button _editor = new Button
            {
                X = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
                Gravity = Gravity.Left
            };
            _rowlayt.AddChidren(_editor);

            // Two-press edit: a press while the editor is unselected enables the name field, and
            // the next press sends the new name and leaves edit mode.
            _editor.MouseUpEventHandler += (sender, e) =>
            {
                if (_editor.IsSelected)
                {
                    MainPage.Loading.Start();
                    // Trimming drops leading and trailing spaces before the name is encoded as
                    // GB2312 bytes for the device.
                    byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(_textButton.Text.Trim());
                    // Edit mode ends at once, before the device answers; on failure the field
                    // stays locked showing the typed text while the model keeps its old name.
                    _textButton.IsSelected = _textButton.Enable 
                    = _editor.IsSelected = false;
                    Task.Run(() =>
                            {
                                // Reads the current loop info (big class, minor class, LoopID) so
                                // the write below can send every other field back unchanged.
                                byte[] localResult = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, lightMixDimming.SubnetID,
                                             lightMixDimming.DeviceID, new byte[] { lightMixDimming.BigClass, lightMixDimming.MinClass, lightMixDimming.LoopID });
                                // A null reply means the device did not answer: the loader is
                                // hidden, the not-online alert is shown and nothing is written.
                                if (localResult == null)
                                {
                                    Application.RunOnMainThread(()=>
                                    {
                                        MainPage.Loading.Hide();
                                        new Alert(Language.StringByID(MyInternationalizationString.Tip), 
                                        Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline),  
                                        Language.StringByID(MyInternationalizationString.Close)) .Show();
                                    });
                                    
                                }
                                else
                                {
                                    // Pads or cuts the name to exactly 20 bytes, e.g. a 6-byte
                                    // name fills bytes 0 to 5 and leaves 6 to 19 zero, while a
                                    // 25-byte name keeps only its first 20.
                                    byte[] remake20Names = new byte[20];
                                    Array.Copy(remakeBytes, 0, remake20Names, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                                    // Writes the 20-byte name into the reply at offsets 3 to 22,
                                    // so the zero padding also clears any longer older name; the
                                    // reply must be at least 23 bytes long or Array.Copy throws.
                                    Array.Copy(remake20Names, 0, localResult, 3, 20 < remake20Names.Length ? 20 : remake20Names.Length);
                                    // Any non-null reply counts as success; only then does the
                                    // model take the new name and get saved to file under its
                                    // LoopID.
                                    if (null != Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo,
                                                             lightMixDimming.SubnetID, lightMixDimming.DeviceID, localResult))
                                    {

                                        Application.RunOnMainThread(() =>
                                        {
                                            lightMixDimming.Name = _textButton.Text.Trim();
                                            FileUtils.SaveEquipmentMessage(lightMixDimming, lightMixDimming.LoopID.ToString());
                                            MainPage.Loading.Hide();
                                        });
                                        
                                    }
                                    else
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Alert(Language.StringByID(MyInternationalizationString.Tip), 
                                            Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline),
                                            Language.StringByID(MyInternationalizationString.Close)).Show();
                                            MainPage.Loading.Hide();
                                        });
                                    }
                                }
                            });
                }
                else
                {
                    // First press: selects both controls and enables typing, so the next press
                    // takes the branch above.
                    _textButton.IsSelected = _editor.IsSelected = true;
                    _textButton.Enable = true;
                }

            };

            // Body area below the 100-high header row; all settings controls are laid out inside
            // it.
            FrameLayout _flayt = new FrameLayout
            {
                Y = Application.GetRealHeight(100),
                Height = Application.GetRealHeight(700)
            };
            AddChidren(_flayt);

            Button _textBtnMaxOut = new Button
            {
                Width = Application.GetRealHeight(150),
                Height = Application.GetRealHeight(45),
                X = _btnBack.Right,
                Y = Application.GetRealHeight(60),
                TextID = MyInternationalizationString.MaximumOutput,
                TextAlignment = TextAlignment.LEFT,
                Enable = false,
                TextColor = SkinStyle.Current.TextColor1
            };
            _flayt.AddChidren(_textBtnMaxOut);

            // Shows the stored maximum level; the save handler parses this text as a byte.
            EditText etMaxout = new EditText
            {
                X = _textBtnMaxOut.Right,
                Y = _textBtnMaxOut.Y,
                Width = Application.GetRealWidth(300),
                Height = _textBtnMaxOut.Height,
                Text = lightMixDimming.MaxLevel.ToString(),
                TextAlignment = TextAlignment.LEFT,
                BackgroundColor = SkinStyle.Current.SubtitleView,
                TextColor = SkinStyle.Current.TextColor1
            };
            _flayt.AddChidren(etMaxout);

            Button _textBtnMinOut = new Button
            {
                Width = Application.GetRealHeight(150),
                Height = Application.GetRealHeight(45),
                X = _btnBack.Right,
                Y = _textBtnMaxOut.Bottom + Application.GetRealHeight(20),
                TextID = MyInternationalizationString.MinimumOutput,
                TextAlignment = TextAlignment.LEFT,
                Enable = false,
                TextColor = SkinStyle.Current.TextColor1
            };
            _flayt.AddChidren(_textBtnMinOut);

            EditText etMinout = new EditText
            {
                X = _textBtnMinOut.Right,
                Y = _textBtnMinOut.Y,
                Width = Application.GetRealWidth(300),
                Height = _textBtnMaxOut.Height,
                Text = lightMixDimming.Minimum.ToString(),
                TextAlignment = TextAlignment.LEFT,
                BackgroundColor = SkinStyle.Current.SubtitleView,
                TextColor = SkinStyle.Current.TextColor1
            };
            _flayt.AddChidren(etMinout);

            Button _textBtnromanticHeartbeat = new Button
            {
                X = _btnBack.Right,
                Y = etMinout.Bottom + Application.GetRealHeight(20),
                Width = Application.GetRealWidth(200),
                Height = _textBtnMaxOut.Height,
                TextID = MyInternationalizationString.DelayTime,
                TextAlignment = TextAlignment.LEFT,
                TextColor = SkinStyle.Current.TextColor1
            };

            // The delay is stored as two bytes and shown as high*256+low, e.g. high 1 and low 44
            // display as 300; the leading space is removed by Trim before parsing.
            EditText etDelayTime = new EditText
            {
                X = _textBtnromanticHeartbeat.Right + Application.GetRealWidth(10),
                Y = etMinout.Bottom + Application.GetRealHeight(20),
                Width = Application.GetRealWidth(240),
                Height = _textBtnromanticHeartbeat.Height,
                TextAlignment = TextAlignment.LEFT,
                Text = " " + (lightMixDimming.DelayTimeHeight * 256 + lightMixDimming.DelayTimeLow).ToString(),
                BackgroundColor = SkinStyle.Current.SubtitleView,
                TextColor = SkinStyle.Current.TextColor1
            };
            Button _savebtn = new Button
            {
                Width = Application.GetRealWidth(150),
                Height = Application.GetRealHeight(50),
                X = (Application.CurrentWidth - Application.GetRealWidth(150)) / 2,
                Y = etMinout.Bottom + Application.GetRealHeight(20),
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                BorderWidth = 1,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                TextID = MyInternationalizationString.SAVE,
                TextAlignment = TextAlignment.CENTER,
                TextColor = SkinStyle.Current.TextColor1
            };
            _flayt.AddChidren(_savebtn);
            // Saves in two stages: the delay time is checked and saved locally first, then the
            // output limits are checked and, if changed, written to the device in the background.
            _savebtn.MouseUpEventHandler += (sender, e) =>
            {
                int delayTime;
                if (int.TryParse((etDelayTime.Text.Trim()).ToString(), out delayTime))
                {
                    // Accepts 0 to 3600 inclusive; 3600, the largest allowed value, splits into
                    // high 14 and low 16.
                    if (delayTime > 3600 || delayTime < 0)
                    {
                        new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                  Language.StringByID(MyInternationalizationString.PleaseEnterTheNumberTwo),
                                  Language.StringByID(MyInternationalizationString.Close)).Show();
                        return;
                    }
                }
                else
                {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                  Language.StringByID(MyInternationalizationString.PleaseEnterTheNumberTwo),
                                  Language.StringByID(MyInternationalizationString.Close)).Show();
                    return;
                }
                // Splits the checked delay into high and low bytes, e.g. 300 gives 1 and 44; it is
                // saved here, before the output fields are checked, so it is kept even when the
                // limits are rejected below.
                lightMixDimming.DelayTimeHeight = (byte)(Convert.ToInt32(etDelayTime.Text.Trim()) / 256);
                lightMixDimming.DelayTimeLow = (byte)(Convert.ToInt32(etDelayTime.Text.Trim()) % 256);
                FileUtils.SaveEquipmentMessage(lightMixDimming, lightMixDimming.LoopID.ToString());

                // Text that is not a number from 0 to 255 shows the correct-data hint before the
                // range check below runs.
                byte MaxoutByte = 0;
                byte MinoutByte = 0;
                if (!byte.TryParse(etMaxout.Text.Trim(), out MaxoutByte) || !byte.TryParse(etMinout.Text.Trim(), out MinoutByte))
                {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip),
                              Language.StringByID(MyInternationalizationString.PleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Close)).Show();
                    return;
                }
                // Unchanged limits need no device write: the model is saved again and success is
                // shown without any network call.
                if (lightMixDimming.MaxLevel == MaxoutByte && lightMixDimming.Minimum == MinoutByte)
                {
                    FileUtils.SaveEquipmentMessage(lightMixDimming, lightMixDimming.LoopID.ToString());
                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.ThePerationWasSuccessful), Language.StringByID(MyInternationalizationString.Close)).Show();
                    return;
                }
                // Device work runs off the UI thread; the parsed MaxoutByte and MinoutByte values
                // are captured for use inside the task.
                Task.Run(() =>
                {
                    try
                    {
                        // Limits must lie within 0 to 100, with the minimum not above the maximum:
                        // min 20 with max 80 passes, while min 80 with max 20, or max 120, fails.
                        // The throw sends every failure to the catch that shows the correct-data
                        // alert.
                        if (MaxoutByte < MinoutByte || MaxoutByte > 100 || MaxoutByte < 0
                                                    || MinoutByte > 100 || MinoutByte < 0) throw new Exception();
                        // Index 23 holds the minimum and index 24 the maximum, the same layout
                        // written again after the read below.
                        lightDimmingBytes[23] = MinoutByte;
                        lightDimmingBytes[24] = MaxoutByte;
                    }
                    catch
                    {
                        Application.RunOnMainThread(() =>
                                 {
                                     new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                               Language.StringByID(MyInternationalizationString.PleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Close)).Show();
                                 });
                        return;
                    }
                    // Reads the loop info again and writes the whole buffer back, so the other
                    // fields come from this read; nothing is written if the read fails.
                    byte[] readResult = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, lightMixDimming.SubnetID, lightMixDimming.DeviceID, new[] { lightMixDimming.BigClass, lightMixDimming.MinClass, lightMixDimming.PhysicsLoopID });
                    if (readResult == null)
                    {
                        Application.RunOnMainThread(() =>
                                                    new Alert(Language.StringByID(MyInternationalizationString.Tip), 
                                                    Language.StringByID(MyInternationalizationString.ModifythefailurePleasechecktheequipmentisonline),
                                                     Language.StringByID(MyInternationalizationString.Close)).Show());
                        return;
                    }
                    // The read reply becomes the shared buffer, so it must be at least 25 bytes
                    // long for the two writes that follow.
                    lightDimmingBytes = readResult;
                    lightDimmingBytes[23] = MinoutByte;
                    lightDimmingBytes[24] = MaxoutByte;
                    // A null reply counts as failure, and the model keeps its old limits.
                    byte[] localResult = Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, lightMixDimming.SubnetID, lightMixDimming.DeviceID, lightDimmingBytes);
                    if (localResult == null)
                    {
                        Application.RunOnMainThread(() =>
                                                    new Alert(Language.StringByID(MyInternationalizationString.Tip), 
                                                    Language.StringByID(MyInternationalizationString.ModifythefailurePleasechecktheequipmentisonline),
                                                     Language.StringByID(MyInternationalizationString.Close)).Show());
                    }
                    else
                    {
                        // The new limits are copied into the model and saved to file only after
                        // the device accepts the write.
                        lightMixDimming.MaxLevel = MaxoutByte;
                        lightMixDimming.Minimum = MinoutByte;
                        FileUtils.SaveEquipmentMessage(lightMixDimming, lightMixDimming.LoopID.ToString());
                        Application.RunOnMainThread(() =>
                                                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.ThePerationWasSuccessful), Language.StringByID(MyInternationalizationString.Close)).Show());
                    }
                });
                
            };

            // Label for the dimming-function checkbox that controls whether the seek bar row is
            // shown.
            Button _btnMaxBrightnessText = new Button
            {
                X = _btnBack.Right,
                Y = _savebtn.Bottom + Application.GetRealHeight(100),
                Width = Application.GetRealWidth(130),
                Height = Application.GetRealHeight(60),
                TextID = MyInternationalizationString.DimmingFunction,
                TextAlignment = TextAlignment.LEFT,
                TextColor = SkinStyle.Current.TextColor1
            };
            _flayt.AddChidren(_btnMaxBrightnessText);
            Button btnDimming = new Button
            {
                X = _btnMaxBrightnessText.Right,
                Y = _savebtn.Bottom + Application.GetRealHeight(100),
                Width = Application.GetRealWidth(60),
                Height = Application.GetRealHeight(59),
                SelectedImagePath = "Light/CheckOn.png",
                UnSelectedImagePath = "Light/Check.png",
            };
            _flayt.AddChidren(btnDimming);
            // The checkbox starts from the model's DimmingFunction flag; its handler below keeps
            // UnEnableDimmingLight in step.
            btnDimming.IsSelected = lightMixDimming.DimmingFunction;

            Button btnSwitch = new Button
            {
                Y = btnDimming.Y,
                X = btnDimming.Right + Application.GetRealWidth(70),
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(60),
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                BorderWidth = 1,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                TextID = MyInternationalizationString.ON,
                TextColor = SkinStyle.Current.TextColor1
            };
            _flayt.AddChidren(btnSwitch);
            // Row holding the seek bar and its two labels; its height is 0 to hide it while
            // dimming is off and 80 while dimming is on.
            FrameLayout MianSeekBarView = new FrameLayout
            {
                Width = Application.GetRealWidth(640),
                Height = Application.GetRealHeight(80),
                Y = btnDimming.Bottom + Application.GetRealHeight(20)
            };
            _flayt.AddChidren(MianSeekBarView);
            // Fixed 0% label at the left end of the seek bar.
            Button _count = new Button
            {
                Width = Application.GetRealWidth(100),
                Height = Application.GetRealHeight(80),
                Text = "0%",
                TextAlignment = TextAlignment.RIGHT
            };
            MianSeekBarView.AddChidren(_count);

            FrameLayout _flaySeekBar = new FrameLayout
            {
                Width = Application.GetRealWidth(440),
                Height = Application.GetRealHeight(80),
                X = _count.Right
            };
            MianSeekBarView.AddChidren(_flaySeekBar);

            HorizontalSeekBar horizontalSeekBar = new HorizontalSeekBar
            {
                ThumbColor = SkinStyle.Current.ThumbColor
            };
            _flaySeekBar.AddChidren(horizontalSeekBar);

            // Right-hand label showing the level as a percentage; the switch and seek bar handlers
            // both rewrite it.
            Button btnMaxBrightness = new Button
            {
                Width = Application.GetRealWidth(100),
                Height = Application.GetRealHeight(80),
                X = _flaySeekBar.Right + Application.GetRealWidth(10),
                Text = lightMixDimming.CurrentBrightness.ToString() + "%",
                TextAlignment = TextAlignment.LEFT,
                TextColor = SkinStyle.Current.TextColor1
            };
            MianSeekBarView.AddChidren(btnMaxBrightness);

            // Holds the level most recently sent by the switch button; the handler below sets it
            // again from the switch state before each send.
            byte switchLighting = 0;
            // The initial switch state follows the stored brightness: any level above 0 shows ON
            // and 0 shows OFF.
            if (lightMixDimming.CurrentBrightness > 0)
            {
                btnSwitch.TextID = MyInternationalizationString.ON;
                switchLighting = 0;
                btnSwitch.IsSelected = true;
            }
            else
            {
                btnSwitch.TextID = MyInternationalizationString.OFF;
                switchLighting = 100;
                btnSwitch.IsSelected = false;
            }
            // Sends the new level to the device, stores it as CurrentBrightness and saves the
            // file; the branch below reads the selection as it was before this press.
            btnSwitch.MouseUpEventHandler += (sender, e) =>
            {
                // When the switch shows on, pressing turns it off (0); otherwise the light goes
                // to full (100).
                if (btnSwitch.IsSelected)
                {
                    switchLighting = 0;
                    btnMaxBrightness.Text = switchLighting.ToString() + "%";
                    btnSwitch.TextID = MyInternationalizationString.OFF;
                }
                else
                {
                    switchLighting = 100;
                    btnSwitch.TextID = MyInternationalizationString.ON;
                    btnMaxBrightness.Text = switchLighting.ToString() + "%";
                }
                // The four payload bytes are PhysicsLoopID, the level, and the delay high and low
                // bytes; the call runs on the UI thread with SendCount.Three and a null last
                // argument.
                Control.ControlBytesSend(Command.SetSingleLight, lightMixDimming.SubnetID, lightMixDimming.DeviceID,
                                         new[] { lightMixDimming.PhysicsLoopID, switchLighting, lightMixDimming.DelayTimeHeight, lightMixDimming.DelayTimeLow }, SendCount.Three, null);
                lightMixDimming.CurrentBrightness = switchLighting;
                FileUtils.SaveEquipmentMessage(lightMixDimming, lightMixDimming.LoopID.ToString());
                // Selection is flipped only after the send, then the seek bar is moved to 0 or 100
                // to match the new level.
                btnSwitch.IsSelected = !btnSwitch.IsSelected;
                horizontalSeekBar.Progress = switchLighting;
            };

            // On release the seek bar level is sent at once with the same payload layout as the
            // switch; a level of 0 shows the switch as OFF and any other level shows ON.
            horizontalSeekBar.MouseUpEventHandler += (sender, e) =>
            {
                Control.ControlBytesSend(Command.SetSingleLight, lightMixDimming.SubnetID, lightMixDimming.DeviceID,
                                         new[] { lightMixDimming.PhysicsLoopID, (byte)horizontalSeekBar.Progress, lightMixDimming.DelayTimeHeight, lightMixDimming.DelayTimeLow }, SendCount.Three, null);
                if (horizontalSeekBar.Progress == 0)
                {
                    btnSwitch.IsSelected = false;
                    btnSwitch.Text = Language.StringByID(MyInternationalizationString.OFF);
                }
                else
                {
                    btnSwitch.IsSelected = true;
                    btnSwitch.Text = Language.StringByID(MyInternationalizationString.ON);
                }
                btnMaxBrightness.Text = horizontalSeekBar.Progress.ToString() + "%";
            };

            // Toggles the checkbox and keeps the loop's CommonLoopID out of UnEnableDimmingLight
            // while enabled and in it while disabled. It then saves both the user config and the
            // equipment file and shows or hides the seek bar row.
            btnDimming.MouseUpEventHandler += (sender, e) =>
            {
                btnDimming.IsSelected = !btnDimming.IsSelected;
                if (btnDimming.IsSelected)
                {
                    // Checking Contains before Remove makes enabling a loop that was never listed
                    // a no-op.
                    if (UserConfig.Instance.UnEnableDimmingLight.Contains(lightMixDimming.CommonLoopID))
                    {
                        UserConfig.Instance.UnEnableDimmingLight.Remove(lightMixDimming.CommonLoopID);
                    }
                }
                else
                {
                    UserConfig.Instance.UnEnableDimmingLight.Add(lightMixDimming.CommonLoopID);
                }
                UserConfig.Instance.SaveUserConfig();
                FileUtils.SaveEquipmentMessage(lightMixDimming, lightMixDimming.LoopID.ToString());
                if (btnDimming.IsSelected)
                {
                    MianSeekBarView.Height = Application.GetRealHeight(80);
                }
                else
                {
                    MianSeekBarView.Height = Application.GetRealHeight(0);
                }
            };

            // Hides the seek bar row at the start when dimming is off, matching the handler above.
            if (!btnDimming.IsSelected)
            {
                MianSeekBarView.Height = 0;
            }
            // Background read of the loop info when the page opens: a failed read leaves a zeroed
            // 26-byte buffer, and a successful one sets the seek bar from byte 25 on the main
            // thread.
            Task.Run(() =>
            {
                lightDimmingBytes = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, lightMixDimming.SubnetID, lightMixDimming.DeviceID, new[] { lightMixDimming.BigClass, lightMixDimming.MinClass, lightMixDimming.PhysicsLoopID });
                if (lightDimmingBytes == null)
                {
                    lightDimmingBytes = new byte[26];
                }
                else
                {
                    Application.RunOnMainThread(() =>
                    {
                        horizontalSeekBar.Progress = lightDimmingBytes[25];
                    });
                }
            });
        }
    }
}
