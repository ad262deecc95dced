/*
 * Builds a settings page for one dimmable light loop. It first reads the loop info from the device
 * on a background task, before any controls are made. The controls are then built on the main
 * thread, and their handlers share the loop object and the reply from that read. The name editor
 * and the save button each read the loop info again, change one region of it and send the whole
 * buffer back. The switch and the slider send level commands directly. Changes are stored with
 * FileUtils.SaveEquipmentMessage keyed by the loop id, and the dimming checkbox also updates
 * UserConfig.
 */
using System.Threading.Tasks;
using Shared.SimpleControl.R;
using System;
using Shared.SimpleControl.Phone;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// The page holds no controls until SystemLightDimmingShow adds its top bar and the settings
    /// area as children.
    /// </summary>
    public class SystemLightDALI : FrameLayout
    {
        /// <summary>
        /// Returns at once, because all of the work runs inside Task.Run. The loading indicator is
        /// started on the calling thread and hidden in the finally block, so it is hidden on every
        /// path, including the not-online return.
        /// </summary>
        public void SystemLightDimmingShow(LightDALI lightDimming, Common common)
        {
            MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
            // Device reads and writes run on this background task. Every change to the UI is
            // posted back through Application.RunOnMainThread.
            Task.Run(() =>
            {
                try
                {
                    // The reply is kept for the whole page. The save handler reads it again when
                    // it can, writes the limits into bytes 23 and 24 and sends the whole buffer
                    // back, so every field the app does not edit goes back to the device as read.
                    var lightDimmingBytes = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.BigClass, lightDimming.MinClass, lightDimming.LoopID });
                    // If the first read returns null, one more read is made. When that read also
                    // returns null, the not-online alert is shown and no controls are built.
                    if (lightDimmingBytes == null)
                    {
                        lightDimmingBytes = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.BigClass, lightDimming.MinClass, lightDimming.LoopID });
                        if (lightDimmingBytes == null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                            });
                            return;
                        }
                        // Only on the retry path are bytes 0 to 2 of the reply set to the big
                        // class, min class and loop id used in the request. This is done before
                        // the buffer is kept for the save handler.
                        lightDimmingBytes[0] = lightDimming.BigClass;
                        lightDimmingBytes[1] = lightDimming.MinClass;
                        lightDimmingBytes[2] = lightDimming.LoopID;
                    }
                    // The controls are built here on the main thread, after the read has
                    // succeeded. The fields show values from lightDimming, not from the reply
                    // bytes.
                    Application.RunOnMainThread(() =>
                    {
                        RowLayout rlTopBar = new RowLayout();
                        rlTopBar.Height = Application.GetRealHeight(100);
                        rlTopBar.BackgroundColor = SkinStyle.Current.MainColor;
                        AddChidren(rlTopBar);
                        Button back = new Button();
                        back.X = Application.GetRealWidth(0);
                        back.Height = Application.GetRealHeight(90);
                        back.Width = Application.GetRealWidth(85);
                        back.UnSelectedImagePath = "Item/Back.png";
                        back.SelectedImagePath = "Item/BackSelected.png";
                        back.Gravity = Gravity.CenterVertical;
                        back.MouseUpEventHandler += (sender, e) =>
                        {
                            // Going back assumes the page sits directly inside a PageLayout.
                            // Lowering PageIndex by one shows the previous page.
                            PageLayout pageLayout = this.Parent as PageLayout;
                            pageLayout.PageIndex -= 1;
                        };
                        rlTopBar.AddChidren(back);
                        var textButton = new EditText();
                        textButton.X = back.Right + Application.GetRealWidth(30);
                        textButton.Height = Application.GetRealHeight(50);
                        textButton.Width = Application.GetRealWidth(400);
                        textButton.Text = lightDimming.Name;
                        textButton.TextAlignment = TextAlignment.CenterLeft;
                        textButton.Gravity = Gravity.CenterVertical;
                        textButton.BackgroundColor = SkinStyle.Current.Transparent;
                        textButton.SelectedBackgroundColor = SkinStyle.Current.SysEditBox;
                        // The name field starts read-only. Only the editor button turns editing
                        // on.
                        textButton.Enable = false;
                        textButton.TextColor = SkinStyle.Current.TextColor1;
                        rlTopBar.AddChidren(textButton);
                        var editor = new Button();
                        editor.X = Application.GetRealWidth(520);
                        editor.Height = Application.GetRealHeight(90);
                        editor.Width = Application.GetRealWidth(70);
                        editor.UnSelectedImagePath = "Item/Editor.png";
                        editor.SelectedImagePath = "Item/EditorSelected.png";
                        editor.Gravity = Gravity.CenterVertical;
                        rlTopBar.AddChidren(editor);
                        // The editor works in two taps. A tap while it is unselected enables the
                        // name field. A tap while it is selected saves the name and turns editing
                        // off again.
                        editor.MouseUpEventHandler += (sender, e) =>
                        {
                            if (editor.IsSelected)
                            {
                                MainPage.Loading.Start();
                                // The trimmed name is encoded as GB2312 on the main thread before
                                // the background task starts, so the task works from the text as
                                // it was at the moment of saving.
                                byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(textButton.Text.Trim());
                                editor.IsSelected = textButton.IsSelected = textButton.Enable = false;
                                Task.Run(() =>
                                {
                                    // The name is written into a fresh read of the loop info, not
                                    // into the buffer kept from page open.
                                    var reData = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.BigClass, lightDimming.MinClass, lightDimming.LoopID });
                                    if (reData == null)
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            MainPage.Loading.Hide();
                                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                                        });
                                        return;
                                    }
                                    // The name region is always 20 bytes. A longer name is cut at
                                    // 20 bytes, and a shorter one is padded with zeros. For
                                    // example, a 4-byte name fills bytes 3 to 6 of the reply, and
                                    // bytes 7 to 22 become 0.
                                    byte[] buffer20 = new byte[20];
                                    Array.Copy(remakeBytes, 0, buffer20, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                                    // Copies all 20 bytes to offsets 3 to 22, which sit just below
                                    // the limit bytes 23 and 24 used by the save handler.
                                    Array.Copy(buffer20, 0, reData, 3, (20 < buffer20.Length ? 20 : buffer20.Length));
                                    // Any non-null reply to the set command counts as success. The
                                    // model name is changed and saved only on that path, so after
                                    // a failure the object keeps its old name while the field
                                    // shows the new text.
                                    if (Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, lightDimming.SubnetID, lightDimming.DeviceID, reData) != null)
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            lightDimming.Name = textButton.Text.Trim();
                                            FileUtils.SaveEquipmentMessage(lightDimming, lightDimming.LoopID + "");
                                            MainPage.Loading.Hide();
                                        });
                                    }
                                    else
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                                            MainPage.Loading.Hide();
                                        });
                                    }
                                });
                            }
                            else
                            {
                                // Setting Enable and IsSelected together makes the name field
                                // editable and shows it with the selected edit-box background.
                                editor.IsSelected = textButton.IsSelected = textButton.Enable = true;
                            }
                        };
                        FrameLayout flTop = new FrameLayout();
                        flTop.Y = Application.GetRealHeight(100);
                        flTop.Height = Application.GetRealHeight(700);
                        AddChidren(flTop);
                        Button btnMaxout = new Button();
                        btnMaxout.Width = Application.GetRealHeight(150);
                        btnMaxout.Height = Application.GetRealHeight(45);
                        btnMaxout.X = back.Right;
                        btnMaxout.Y = Application.GetRealHeight(60);
                        btnMaxout.TextID = MyInternationalizationString.MaximumOutput;
                        btnMaxout.TextAlignment = TextAlignment.CenterLeft;
                        btnMaxout.Enable = false;
                        btnMaxout.TextColor = SkinStyle.Current.TextColor1;
                        flTop.AddChidren(btnMaxout);
                        var etMaxout = new EditText();
                        etMaxout.X = btnMaxout.Right;
                        etMaxout.Y = btnMaxout.Y;
                        etMaxout.Width = Application.GetRealWidth(300);
                        etMaxout.Height = btnMaxout.Height;
                        // The limit fields start from the model's MaxLevel and Minimum, as plain
                        // integers.
                        etMaxout.Text = lightDimming.MaxLevel.ToString();
                        etMaxout.TextAlignment = TextAlignment.CenterLeft;
                        etMaxout.BorderColor = SkinStyle.Current.BorderColor;
                        etMaxout.BorderWidth = 1;
                        etMaxout.Radius = 5;
                        etMaxout.TextColor = SkinStyle.Current.TextColor1;
                        flTop.AddChidren(etMaxout);
                        Button btnMinout = new Button();
                        btnMinout.Width = Application.GetRealHeight(150);
                        btnMinout.Height = Application.GetRealHeight(45);
                        btnMinout.X = back.Right;
                        btnMinout.Y = btnMaxout.Bottom + Application.GetRealHeight(20);
                        btnMinout.TextID = MyInternationalizationString.MinimumOutput;
                        btnMinout.TextAlignment = TextAlignment.CenterLeft;
                        btnMinout.Enable = false;
                        btnMinout.TextColor = SkinStyle.Current.TextColor1;
                        flTop.AddChidren(btnMinout);
                        var etMinout = new EditText();
                        etMinout.X = btnMinout.Right;
                        etMinout.Y = btnMinout.Y;
                        etMinout.Width = Application.GetRealWidth(300);
                        etMinout.Height = btnMaxout.Height;
                        etMinout.Text = lightDimming.Minimum.ToString();
                        etMinout.TextAlignment = TextAlignment.CenterLeft;
                        etMinout.BorderColor = SkinStyle.Current.BorderColor;
                        etMinout.BorderWidth = 1;
                        etMinout.Radius = 5;
                        etMinout.TextColor = SkinStyle.Current.TextColor1;
                        flTop.AddChidren(etMinout);
                        Button btnDelayTime = new Button();
                        btnDelayTime.X = back.Right;
                        btnDelayTime.Y = etMinout.Bottom + Application.GetRealHeight(20);
                        btnDelayTime.Width = Application.GetRealWidth(200);
                        btnDelayTime.Height = btnMaxout.Height;
                        btnDelayTime.TextID = MyInternationalizationString.DelayTime;
                        btnDelayTime.TextAlignment = TextAlignment.CenterLeft;
                        btnDelayTime.TextColor = SkinStyle.Current.TextColor1;
                        EditText etDelayTime = new EditText();
                        etDelayTime.X = btnDelayTime.Right + Application.GetRealWidth(10);
                        etDelayTime.Y = etMinout.Bottom + Application.GetRealHeight(20);
                        etDelayTime.Width = Application.GetRealWidth(240);
                        etDelayTime.Height = btnDelayTime.Height;
                        etDelayTime.TextAlignment = TextAlignment.CenterLeft;
                        // The delay is rebuilt from two bytes as high × 256 + low. For example, a
                        // high byte of 1 and a low byte of 44 give 300. The text starts with a
                        // space.
                        etDelayTime.Text = " " + (lightDimming.DelayTimeHeight * 256 + lightDimming.DelayTimeLow);
                        etDelayTime.BackgroundColor = SkinStyle.Current.SubtitleView;
                        etDelayTime.TextColor = SkinStyle.Current.TextColor1;
                        Button btnSave = new Button();
                        btnSave.Width = Application.GetRealWidth(150);
                        btnSave.Height = Application.GetRealHeight(50);
                        // Centres the save button across the full screen width. For example, a
                        // width of 720 and a scaled button width of 150 give X = 285.
                        btnSave.X = (Application.CurrentWidth - Application.GetRealWidth(150)) / 2;
                        btnSave.Y = etMinout.Bottom + Application.GetRealHeight(20);
                        btnSave.BackgroundColor = SkinStyle.Current.ButtonColor;
                        btnSave.SelectedBackgroundColor = SkinStyle.Current.SelectedColor;
                        btnSave.BorderWidth = 1;
                        btnSave.Radius = 5;
                        btnSave.BorderColor = SkinStyle.Current.Transparent;
                        btnSave.TextID = MyInternationalizationString.SAVE;
                        btnSave.TextAlignment = TextAlignment.Center;
                        btnSave.TextColor = SkinStyle.Current.TextColor1;
                        flTop.AddChidren(btnSave);
                        btnSave.MouseUpEventHandler += (sender, e) =>
                        {
                            // If TryParse fails, it leaves the out value at 0 and the matching
                            // model field is not assigned. For example, "abc" in the maximum field
                            // keeps the old MaxLevel, but maxLevel is 0 for the checks below.
                            int maxLevel = 0;
                            int minimum = 0;
                            if (int.TryParse(etMaxout.Text.Trim(), out maxLevel))
                            {
                                // The cast wraps values outside 0 to 255. For example, 300 becomes
                                // 44. The model field is assigned before the range check, so a
                                // rejected value stays in lightDimming.
                                lightDimming.MaxLevel = (byte)maxLevel;
                            }
                            if (int.TryParse(etMinout.Text.Trim(), out minimum))
                            {
                                lightDimming.Minimum = (byte)minimum;
                            }
                            // Validation, the re-read and the send run off the main thread, so the
                            // tap returns at once.
                            Task.Run(() =>
                            {
                                try
                                {
                                    // After the byte cast, the < 0 checks can never be true, so
                                    // the typed values are checked too. Out-of-range or inverted
                                    // limits raise an alert, and nothing is written or sent.
                                    if (lightDimming.MaxLevel < lightDimming.Minimum || lightDimming.MaxLevel > 100 || lightDimming.MaxLevel < 0 || lightDimming.Minimum > 100 || lightDimming.Minimum < 0 || maxLevel > 100 || maxLevel < 0 || minimum > 100 || minimum < 0)
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Close)).Show();
                                        });
                                        return;
                                    }
                                    // The loop info is read again so fields changed since the page
                                    // opened, such as the name, are not overwritten.
                                    var reData = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.BigClass, lightDimming.MinClass, lightDimming.LoopID });
                                    if (reData != null)
                                    {
                                        // If the re-read returns null, the buffer read when the
                                        // page opened is used instead.
                                        lightDimmingBytes = reData;
                                    }
                                    // Byte 23 holds the minimum and byte 24 the maximum. For
                                    // example, limits of 10 and 90 set byte 23 to 10 and byte 24
                                    // to 90.
                                    lightDimmingBytes[23] = lightDimming.Minimum;
                                    lightDimmingBytes[24] = lightDimming.MaxLevel;
                                }
                                catch
                                {
                                    Application.RunOnMainThread(() =>
                                    {
                                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Close)).Show();
                                    });
                                }
                                // This send runs even when the catch ran. The device gets
                                // whatever values were placed in the buffer.
                                var send = Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, lightDimming.SubnetID, lightDimming.DeviceID, lightDimmingBytes);
                                // A null reply means the device did not answer. The failure alert
                                // is shown and the model is not saved to file.
                                if (send == null)
                                {
                                    Application.RunOnMainThread(() =>
                                    {
                                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.ModifythefailurePleasechecktheequipmentisonline), Language.StringByID(MyInternationalizationString.Close)).Show();
                                    });
                                    return;
                                }
                                // The object is stored only after the device has accepted the
                                // write. The success alert follows.
                                FileUtils.SaveEquipmentMessage(lightDimming, lightDimming.LoopID + "");
                                Application.RunOnMainThread(() =>
                                {
                                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.ThePerationWasSuccessful), Language.StringByID(MyInternationalizationString.Close)).Show();
                                });
                            });
                        };
                        Button btnDimming = new Button();
                        btnDimming.X = back.Right;
                        btnDimming.Y = btnSave.Bottom + Application.GetRealHeight(100);
                        btnDimming.Width = Application.GetRealWidth(130);
                        btnDimming.Height = Application.GetRealHeight(60);
                        btnDimming.TextID = MyInternationalizationString.DimmingFunction;
                        btnDimming.TextAlignment = TextAlignment.CenterLeft;
                        btnDimming.TextColor = SkinStyle.Current.TextColor1;
                        flTop.AddChidren(btnDimming);
                        //选中/未选中
                        var btnDimmingSelect = new Button();
                        btnDimmingSelect.X = btnDimming.Right;
                        btnDimmingSelect.Y = btnSave.Bottom + Application.GetRealHeight(100);
                        btnDimmingSelect.Width = Application.GetRealWidth(60);
                        btnDimmingSelect.Height = Application.GetRealHeight(59);
                        btnDimmingSelect.SelectedImagePath = "Light/CheckOn.png";
                        btnDimmingSelect.UnSelectedImagePath = "Light/Check.png";
                        flTop.AddChidren(btnDimmingSelect);
                        // The checkbox starts from the model's DimmingFunction flag. Its handler
                        // below keeps UserConfig and the slider row in step with it.
                        btnDimmingSelect.IsSelected = lightDimming.DimmingFunction;
                        Button btnSwitch = new Button();
                        btnSwitch.Y = btnDimmingSelect.Y;
                        btnSwitch.X = btnDimmingSelect.Right + Application.GetRealWidth(70);
                        btnSwitch.Width = Application.GetRealWidth(200);
                        btnSwitch.Height = Application.GetRealHeight(60);
                        btnSwitch.BackgroundColor = SkinStyle.Current.ButtonColor;
                        btnSwitch.SelectedBackgroundColor = SkinStyle.Current.SelectedColor;
                        btnSwitch.BorderWidth = 1;
                        btnSwitch.Radius = 5;
                        btnSwitch.BorderColor = SkinStyle.Current.Transparent;
                        btnSwitch.TextID = MyInternationalizationString.ON;
                        btnSwitch.TextColor = SkinStyle.Current.TextColor1;
                        flTop.AddChidren(btnSwitch);

                        //Slider Box
                        FrameLayout MianSeekBarView = new FrameLayout();
                        MianSeekBarView.Width = Application.GetRealWidth(640);
                        MianSeekBarView.Height = Application.GetRealHeight(80);
                        MianSeekBarView.Y = btnDimmingSelect.Bottom + Application.GetRealHeight(20);
                        flTop.AddChidren(MianSeekBarView);

                        //Minimum
                        Button btnSeekStart = new Button();
                        btnSeekStart.Width = Application.GetRealWidth(100);
                        btnSeekStart.Height = Application.GetRealHeight(80);
                        btnSeekStart.Text = "0%";
                        btnSeekStart.TextAlignment = TextAlignment.Left;
                        MianSeekBarView.AddChidren(btnSeekStart);

                        FrameLayout flMain = new FrameLayout();
                        flMain.Width = Application.GetRealWidth(440);
                        flMain.Height = Application.GetRealHeight(80);
                        flMain.X = btnSeekStart.Right;
                        MianSeekBarView.AddChidren(flMain);

                        //seekbar
                        HorizontalSeekBar horizontalSeekBar = new HorizontalSeekBar();
                        horizontalSeekBar.ThumbColor = SkinStyle.Current.ThumbColor;
                        flMain.AddChidren(horizontalSeekBar);

                        Button btnMaxBrightness = new Button();
                        btnMaxBrightness.Width = Application.GetRealWidth(100);
                        btnMaxBrightness.Height = Application.GetRealHeight(80);
                        btnMaxBrightness.X = flMain.Right + Application.GetRealWidth(10);
                        // The right-hand label shows the current level, not the maximum. Both the
                        // switch and the slider rewrite it.
                        btnMaxBrightness.Text = lightDimming.CurrentBrightness + "%";
                        btnMaxBrightness.TextAlignment = TextAlignment.CenterLeft;
                        btnMaxBrightness.TextColor = SkinStyle.Current.TextColor1;
                        MianSeekBarView.AddChidren(btnMaxBrightness);

                        // The switch handler captures switchLighting and reuses it as the level it
                        // sends. Its starting value is replaced on the first tap.
                        byte switchLighting = 0;
                        if (lightDimming.CurrentBrightness > 0)
                        {
                            //打开
                            btnSwitch.TextID = MyInternationalizationString.ON;
                            switchLighting = 0;
                            btnSwitch.IsSelected = true;
                        }
                        else
                        {
                            //关闭
                            btnSwitch.TextID = MyInternationalizationString.OFF;
                            switchLighting = 100;
                            btnSwitch.IsSelected = false;
                        }

                        // The switch decides what to send from lightDimming.CurrentBrightness, not
                        // from its own selected state. For example, after the slider is moved to
                        // 40, CurrentBrightness is 40, so a tap sends 0. At 0, a tap sends 100.
                        btnSwitch.MouseUpEventHandler += (s, e) =>
                        {
                            //开关
                            if (lightDimming.CurrentBrightness > 0)
                            {
                                switchLighting = 0;
                                btnMaxBrightness.Text = switchLighting + "%";
                                btnSwitch.TextID = MyInternationalizationString.OFF;
                            }
                            else
                            {
                                switchLighting = 100;
                                btnSwitch.TextID = MyInternationalizationString.ON;
                                btnMaxBrightness.Text = switchLighting + "%";
                            }
                            // The SetSingleLight payload is the loop id, the level, then the delay
                            // high and low bytes. It is sent with SendCount.Three and does not
                            // wait for a reply.
                            Control.ControlBytesSend(Command.SetSingleLight, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.LoopID, switchLighting, lightDimming.DelayTimeHeight, lightDimming.DelayTimeLow }, SendCount.Three);
                            // The new level is stored in the model and saved, so the next tap sees
                            // it.
                            lightDimming.CurrentBrightness = switchLighting;
                            FileUtils.SaveEquipmentMessage(lightDimming, lightDimming.LoopID + "");
                            // The selected state flips instead of being set from the level. It
                            // therefore stays in step only while it matches CurrentBrightness.
                            btnSwitch.IsSelected = !btnSwitch.IsSelected;
                            // The slider is moved to the sent level, 0 or 100, so it matches the
                            // switch.
                            horizontalSeekBar.Progress = switchLighting;
                        };

                        // The command is sent on every release of the slider, using the same
                        // payload layout as the switch.
                        horizontalSeekBar.MouseUpEventHandler += (s, e) =>
                        {
                            // The slider sends the level and writes CurrentBrightness without
                            // saving it, so the switch handler sees the slider's level.
                            Control.ControlBytesSend(Command.SetSingleLight, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.LoopID, (byte)horizontalSeekBar.Progress, lightDimming.DelayTimeHeight, lightDimming.DelayTimeLow }, SendCount.Three);
                            lightDimming.CurrentBrightness = (byte)horizontalSeekBar.Progress;
                            // The switch text follows the slider: a progress of 0 shows OFF, and
                            // any other value shows ON.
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
                            btnMaxBrightness.Text = horizontalSeekBar.Progress + "%";
                        };
                        // Checking the box removes the loop's CommonLoopID from
                        // UnEnableDimmingLight, and unchecking adds it. The list therefore names
                        // the loops that have dimming turned off.
                        btnDimmingSelect.MouseUpEventHandler += (sender, e) =>
                        {
                            btnDimmingSelect.IsSelected = !btnDimmingSelect.IsSelected;
                            if (btnDimmingSelect.IsSelected)
                            {
                                // Removal happens only when the id is listed, so checking a loop
                                // that was never listed changes nothing.
                                if (UserConfig.Instance.UnEnableDimmingLight.Contains(lightDimming.CommonLoopID))
                                {
                                    UserConfig.Instance.UnEnableDimmingLight.Remove(lightDimming.CommonLoopID);
                                }
                            }
                            else
                            {
                                UserConfig.Instance.UnEnableDimmingLight.Add(lightDimming.CommonLoopID);
                            }
                            // UserConfig is saved first, and the loop object is saved after it.
                            // The order is the same on both paths.
                            UserConfig.Instance.SaveUserConfig();
                            FileUtils.SaveEquipmentMessage(lightDimming, lightDimming.LoopID.ToString());
                            if (btnDimmingSelect.IsSelected)
                            {
                                // The slider row is shown at height 80 when dimming is on and
                                // collapsed to 0 when it is off.
                                MianSeekBarView.Height = Application.GetRealHeight(80);
                            }
                            else
                            {
                                MianSeekBarView.Height = Application.GetRealHeight(0);
                            }
                        };
                        // The initial checkbox state is applied here, so a loop with dimming off
                        // opens with the slider row hidden.
                        if (!btnDimmingSelect.IsSelected)
                        {
                            MianSeekBarView.Height = 0;
                        }
                    });
                }
                catch
                {

                }
                finally
                {
                    // The call to hide is posted to the main thread, which is also where the
                    // indicator was started.
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                }
            });
        }
    }
}
