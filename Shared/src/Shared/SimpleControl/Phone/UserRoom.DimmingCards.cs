/*
 * Builds the room-screen cards for two kinds of dimmable light, plus the dialogs they open, and
 * turns touch input into SetSingleLight and colour-temperature commands sent through
 * Control.ControlBytesSend. AddLightDimming lays out a card with brightness and tone sliders, an
 * on/off switch, an edit button that opens a larger brightness-and-tone dialog, and a name button
 * that opens an on/off delay editor saved to the room and the device file. AddLightMixDimming
 * builds a smaller brightness-only card addressed by PhysicsLoopID, and its name button opens a
 * brightness dialog. Each slider keeps the time of its last send in its Tag, so drag events are
 * throttled to roughly one command per 100 ms, while a release always sends the final value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.SimpleControl;
using Shared.SimpleControl.R;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    public partial class UserRoom : FrameLayout
    {
        /// <summary>
        /// Adds one card for the LightDALI to DevicesContentView, with the device as the card's
        /// AssociatedObject. Every handler below captures this same dimming instance, so the card,
        /// its two dialogs and its switch all read and write one shared object.
        /// </summary>
        void AddLightDimming(LightDALI dimming)
        {
            // The outer frame is 200 units tall: a 180-unit panel plus 20 units for the
            // drop-shadow strip placed at Y = 180.
            var light = new FrameLayout()
            {
                Parent = DevicesContentView,
                AssociatedObject = dimming,
                Width = 480,
                Height = 180 + 20,
            };
            // Background panel, offset 30 units to the right so the card's controls sit inside it.
            new FrameLayout()
            {
                Parent = light,
                X = 30,
                Width = 450,
                Height = 180,
                BackgroundColor = 0x70 % SkinStyle.Current.WindowTitle
            };
            // Name label, 180 units wide (380 − 120 − 40 − 40) at X = 70. Tapping it opens the
            // delay-time editor attached further down.
            var name = new Button()
            {
                Parent = light,
                X = 50 + 20,
                Width = 380 - 120 - 40 - 40,
                Y = 30 + 5,
                Height = 40,
                Text = dimming.Name,
                TextColor = SkinStyle.Current.BackGround,
                TextAlignment = TextAlignment.VerticalCenter | TextAlignment.Left,
            };
            // X = 250 is the name label's X plus its width, so the brightness readout starts right
            // where the name ends.
            var curBrightness = new Button()
            {
                Parent = light,
                X = 50 + 20 + 380 - 120 - 40 - 40,
                Y = 30 + 5,
                Width = 160,
                Height = 40,
                Text = Language.StringByID(MyInternationalizationString.Brightness) + "  " + dimming.CurrentBrightness + "  " + Language.StringByID(MyInternationalizationString.unit_bright),
                TextAlignment = TextAlignment.VerticalCenter | TextAlignment.Left,
                TextColor = SkinStyle.Current.White,
            };

            // Declared first and assigned on the next line so the handlers inside the initializer
            // can refer to the seek bar itself.
            HorizontalSeekBar dimmingSeekBar = null;
            // Tag starts at DateTime.MinValue so the first throttled send is never skipped.
            // Progress is taken straight from CurrentBrightness, so the device value is treated as
            // a 0–100 percentage.
            dimmingSeekBar = new HorizontalSeekBar()
            {
                Parent = light,
                Width = 380,
                Height = 60,
                X = 50 + 20,
                Y = 30 + 5 + 40 + 8,
                Gravity = Gravity.Left,
                Tag = DateTime.MinValue,
                ThumbColor = 0xdf % SkinStyle.Current.BackGround,
                ProgressColor = 0xdf % SkinStyle.Current.BackGround,
                ThumbImagePath = "type_brightness_big.png",
                Progress = (int)dimming.CurrentBrightness,
                ProgressChanged = (sender, progress) =>
                {
                    // The label reads the seek bar's Progress property, not the progress argument.
                    curBrightness.Text = Language.StringByID(MyInternationalizationString.Brightness) + "  " + dimmingSeekBar.Progress.ToString() + "  " + Language.StringByID(MyInternationalizationString.unit_bright);
                    // Both the current and the last-open brightness follow every drag step, so
                    // LastOpenBrightness ends up as the last value dragged to, 0 included.
                    dimming.LastOpenBrightness = dimming.CurrentBrightness = (byte)progress;
                    // The two end positions are sent at once on the calling thread, outside the
                    // throttle, so a fast swipe to fully off or fully on is not dropped. Stamping
                    // Tag first makes any throttled thread that runs within the next 100 ms skip
                    // its older value.
                    if (progress == 0 || progress == 100)
                    {
                        dimmingSeekBar.Tag = DateTime.Now;
                        // The SetSingleLight payload is loop, brightness, then two delay bytes.
                        // Slider sends always carry a zero delay.
                        Control.ControlBytesSend(Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.LoopID, (byte)progress, 0, 0 }, SendCount.Zero);
                        // Returning here keeps the throttled thread below from being started for
                        // an end value that has already gone out.
                        dimming.LastOpenBrightness = dimming.CurrentBrightness = (byte)progress; return;
                    }
                    // Each intermediate drag event starts a background thread that sends only if
                    // at least 100 ms have passed since Tag was last stamped. With Tag stamped at
                    // t = 0, events at 40 ms and 120 ms give one skip and one send, and the send
                    // restamps Tag at 120 ms. IsBackground keeps these threads from holding the
                    // process open.
                    new Thread(() =>
                    {
                        if ((DateTime.Now - (DateTime)dimmingSeekBar.Tag).TotalMilliseconds < 100)
                            return;
                        dimmingSeekBar.Tag = DateTime.Now;
                        Control.ControlBytesSend(Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.LoopID, (byte)progress, 0, 0 }, SendCount.Zero);
                    })
                    { IsBackground = true }.Start();
                },
                MouseUpEventHandler = (sender, e) =>
                {
                    // On release the final position is sent with SendCount.Three, whatever the
                    // throttle state. Stamping Tag first makes a drag thread still pending within
                    // 100 ms skip its older value.
                    dimmingSeekBar.Tag = DateTime.Now;
                    // Unlike the drag path, release updates only CurrentBrightness and leaves
                    // LastOpenBrightness as dragging last set it.
                    dimming.CurrentBrightness = (byte)dimmingSeekBar.Progress;
                    curBrightness.Text = Language.StringByID(MyInternationalizationString.Brightness) + "  " + dimmingSeekBar.Progress.ToString() + "  " + Language.StringByID(MyInternationalizationString.unit_bright);
                    Control.ControlBytesSend(Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.LoopID, (byte)dimmingSeekBar.Progress, 0, 0 }, SendCount.Three);
                }
            };

            // Tone readout at Y = 179, below the tone slider, showing CurTone followed by K.
            var curTone = new Button()
            {
                Parent = light,
                X = 50 + 20,
                Y = 30 + 5 + 40 + 8 + 40 + 8 + 40 + 8,
                Width = 160,
                Height = 40,
                Text = Language.StringByID(MyInternationalizationString.Tones) + "  " + dimming.CurTone + "  K",
                TextAlignment = TextAlignment.VerticalCenter | TextAlignment.Left,
                TextColor = SkinStyle.Current.White,
            };

            HorizontalSeekBar toneSeekBar = null;
            // The tone slider works in steps of 100 K above WarmTones. With WarmTones 2700,
            // TonesRange 3800 and CurTone 4000, Max is 38 and Progress is 13. Integer division
            // drops any remainder below 100.
            toneSeekBar = new HorizontalSeekBar()
            {
                Parent = light,
                Width = 380,
                Height = 60,
                X = 50 + 20,
                Y = 30 + 5 + 40 + 8 + 40 + 8,
                Gravity = Gravity.Left,
                Tag = DateTime.MinValue,
                ThumbColor = 0xdf % SkinStyle.Current.BackGround,
                ProgressColor = 0xdf % SkinStyle.Current.BackGround,
                ThumbImagePath = "light_dialog_light.png",
                Max = dimming.TonesRange / 100,
                Progress = (dimming.CurTone - dimming.WarmTones) / 100,
                ProgressChanged = (sender, progress) =>
                {
                    // Converts the slider step back to kelvin and splits it into the command's two
                    // bytes. Step 13 with WarmTones 2700 gives 4000, which is high byte 15 (4000 /
                    // 256) and low byte 160 (4000 − 15 × 256).
                    int val = progress * 100 + dimming.WarmTones;
                    dimming.CurTones_High = (byte)(val / 256);
                    dimming.CurTones_Low = (byte)(val % 256);
                    // The label reads CurTone only after both bytes have been written.
                    curTone.Text = Language.StringByID(MyInternationalizationString.Tones) + "  " + dimming.CurTone + "  K";
                    // Uses the same 100 ms throttle as the brightness slider, but on a pool task
                    // and with no immediate send at either end of the range. The tone bytes are
                    // read from dimming when the task runs, not when the event fires.
                    Task.Run(() =>
                    {
                        if ((DateTime.Now - (DateTime)toneSeekBar.Tag).TotalMilliseconds < 100)
                            return;
                        toneSeekBar.Tag = DateTime.Now;
                        // The control_lamp_color_Temperature payload is loop, high byte, low byte.
                        Control.ControlBytesSend(Command.control_lamp_color_Temperature, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.LoopID, dimming.CurTones_High, dimming.CurTones_Low }, SendCount.Zero);
                    });
                },
                MouseUpEventHandler = (sender, e) =>
                {
                    // Release recomputes the bytes from the final Progress, sends them without the
                    // throttle, and then persists the device through SaveEquipmentMessage keyed by
                    // LoopID. Dragging alone never saves.
                    toneSeekBar.Tag = DateTime.Now;
                    int val = toneSeekBar.Progress * 100 + dimming.WarmTones;
                    dimming.CurTones_High = (byte)(val / 256);
                    dimming.CurTones_Low = (byte)(val % 256);
                    curTone.Text = Language.StringByID(MyInternationalizationString.Tones) + "  " + dimming.CurTone + "  K";
                    Control.ControlBytesSend(Command.control_lamp_color_Temperature, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.LoopID, dimming.CurTones_High, dimming.CurTones_Low }, SendCount.Zero);
                    Shared.IO.FileUtils.SaveEquipmentMessage(dimming, dimming.LoopID.ToString());
                }
            };
            // "Warm" label under the slider's left end, at Y = 224.
            new Button()
            {
                Parent = light,
                X = 50 + 20,
                Y = 30 + 5 + 40 + 8 + 40 + 8 + 40 + 8 + 45,
                Width = 90,
                Height = 40,
                TextAlignment = TextAlignment.VerticalCenter | TextAlignment.Left,
                TextColor = SkinStyle.Current.White,
                TextID = MyInternationalizationString.Warm
            };
            // "Cool" label right-aligned to the slider's right edge: X = 360, which is 70 + 380 −
            // 90.
            new Button()
            {
                Parent = light,
                X = 50 + 20 + 380 - 90,
                Y = 30 + 5 + 40 + 8 + 40 + 8 + 40 + 8 + 45,
                Width = 90,
                Height = 40,
                TextAlignment = TextAlignment.VerticalCenter | TextAlignment.Right,
                TextColor = SkinStyle.Current.White,
                TextID = MyInternationalizationString.CoolTones
            };
            // Edit button at X = 354. Its handler, attached below after the remaining card parts
            // are built, opens the full brightness-and-tone dialog.
            var setting = new Button()
            {
                Parent = light,
                X = 34 + 30 + 50 + 20 + 380 - 120 - 40,
                Y = 30 + 5,
                Width = 40,
                Height = 40,
                UnSelectedImagePath = "page_portrait_editbtn.png",
                IsSelected = false,
            };


            // Small on/off switch at X = 410. It starts selected when CurrentBrightness is above
            // zero at build time.
            var tempSwitch = new Button()
            {
                Parent = light,
                X = 50 + 20 + 380 - 40,
                Y = 144,
                Width = 20,
                Height = 20,
                UnSelectedImagePath = "open_close_selector.png",
                IsSelected = dimming.CurrentBrightness > 0
            };

            // Drop-shadow strip across the card's bottom 20 units.
            new Button()
            {
                Parent = light,
                X = 30,
                Y = 180,
                Width = 480 - 60,
                Height = 20,
                SelectedImagePath = "dimming_drop_bottom.png"
            };

            // Lights whose CommonLoopID is in UserConfig.Instance.UnEnableDimmingLight get no
            // dialog, so for them the edit button does nothing.
            setting.MouseUpEventHandler += (sender, e) =>
            {
                if (UserConfig.Instance.UnEnableDimmingLight.Contains(dimming.CommonLoopID))
                    return;

                // alert fills the dialog and closes it on any tap, which gives
                // tap-outside-to-dismiss. The centred content panel sits inside it.
                Dialog dialogDimming = new Dialog();
                var alert = new FrameLayout();
                dialogDimming.AddChidren(alert);
                alert.MouseUpEventHandler += (object sender1, MouseEventArgs e2) =>
                {
                    dialogDimming.Close();
                };
                // Dialog sizes go through Application.GetRealWidth and GetRealHeight, while the
                // card uses raw units.
                var content = new FrameLayout()
                {
                    Gravity = Gravity.Center,
                    Width = Application.GetRealWidth(500),
                    Height = Application.GetRealHeight(440),
                    Radius = 5,
                    BorderColor = SkinStyle.Current.Transparent,
                    BorderWidth = 0,
                    BackgroundColor = SkinStyle.Current.DialogColor,
                };
                alert.AddChidren(content);
                // The title bar is 90 units tall, and the controls below are chained by Bottom, so
                // each one's Y depends on the one above it.
                Button btntitle = new Button()
                {
                    Height = Application.GetRealHeight(90),
                    Text = dimming.Name,
                    TextAlignment = TextAlignment.Center,
                    BackgroundColor = SkinStyle.Current.DialogTitle,
                };
                content.AddChidren(btntitle);

                // The dialog shows brightness with a percent sign instead of the card's unit
                // string.
                Button btnCurBrightness = new Button()
                {
                    X = Application.GetRealWidth(30),
                    Y = btntitle.Bottom,
                    Width = Application.GetRealWidth(380),
                    Height = Application.GetRealHeight(60),
                    TextAlignment = TextAlignment.CenterLeft,
                    TextColor = SkinStyle.Current.TextColor,
                    Text = Language.StringByID(MyInternationalizationString.brightness) + "  " + dimming.CurrentBrightness.ToString() + "%"
                };
                content.AddChidren(btnCurBrightness);
                FrameLayout horizontalSeekBarView = new FrameLayout()
                {
                    Y = btnCurBrightness.Bottom,
                    Height = Application.GetRealHeight(80),
                };
                content.AddChidren(horizontalSeekBarView);
                // Repeats the card slider's logic against the same dimming object. The card's own
                // seek bars and labels are not touched from here.
                HorizontalSeekBar horizontalSeekBar = new HorizontalSeekBar()
                {
                    Width = Application.GetRealWidth(440),
                    Height = Application.GetRealHeight(80),
                    X = Application.GetRealWidth(30),
                    Gravity = Gravity.CenterVertical,
                    Tag = DateTime.MinValue,
                    ThumbColor = SkinStyle.Current.SelectedColor,
                    Progress = (int)dimming.CurrentBrightness,
                };
                horizontalSeekBarView.AddChidren(horizontalSeekBar);
                // Same end-value shortcut and 100 ms throttled thread as the card slider, keyed on
                // this seek bar's own Tag.
                horizontalSeekBar.ProgressChanged += (sender2, progress) =>
                {
                    btnCurBrightness.Text = Language.StringByID(MyInternationalizationString.brightness) + "  " + horizontalSeekBar.Progress.ToString() + "%";
                    dimming.LastOpenBrightness = dimming.CurrentBrightness = (byte)progress;
                    if (progress == 0 || progress == 100)
                    {
                        horizontalSeekBar.Tag = DateTime.Now;
                        Control.ControlBytesSend(Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.LoopID, (byte)progress, 0, 0 }, SendCount.Zero);
                        dimming.LastOpenBrightness = dimming.CurrentBrightness = (byte)progress; return;
                    }
                    new Thread(() =>
                    {
                        if ((DateTime.Now - (DateTime)horizontalSeekBar.Tag).TotalMilliseconds < 100)
                            return;
                        horizontalSeekBar.Tag = DateTime.Now;
                        Control.ControlBytesSend(Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.LoopID, (byte)progress, 0, 0 }, SendCount.Zero);
                    })
                    { IsBackground = true }.Start();
                };
                // Release sends the final value with SendCount.Three and updates CurrentBrightness
                // only.
                horizontalSeekBar.MouseUpEventHandler += (sender2, e2) =>
                {
                    horizontalSeekBar.Tag = DateTime.Now;
                    dimming.CurrentBrightness = (byte)horizontalSeekBar.Progress;
                    btnCurBrightness.Text = Language.StringByID(MyInternationalizationString.brightness) + "  " + horizontalSeekBar.Progress.ToString() + "%";
                    Control.ControlBytesSend(Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.LoopID, (byte)horizontalSeekBar.Progress, 0, 0 }, SendCount.Three);
                };

                // Tone readout placed 20 units below the brightness slider's frame.
                Button btnCurTone = new Button()
                {
                    X = Application.GetRealWidth(30),
                    Y = horizontalSeekBarView.Bottom + Application.GetRealHeight(20),
                    Width = Application.GetRealWidth(380),
                    Height = Application.GetRealHeight(70),
                    TextAlignment = TextAlignment.CenterLeft,
                    TextColor = SkinStyle.Current.TextColor,
                    Text = Language.StringByID(MyInternationalizationString.Tones) + "  " + dimming.CurTone.ToString() + "K"
                };
                content.AddChidren(btnCurTone);
                FrameLayout toneSeekBarView = new FrameLayout()
                {
                    Y = btnCurTone.Bottom,
                    Height = Application.GetRealHeight(60),
                };
                content.AddChidren(toneSeekBarView);
                // Same Max and Progress mapping as the card's tone slider: steps of 100 K above
                // WarmTones, up to TonesRange / 100.
                HorizontalSeekBar horizontalToneSeekBar = new HorizontalSeekBar()
                {
                    Width = Application.GetRealWidth(440),
                    X = Application.GetRealWidth(30),
                    Gravity = Gravity.CenterVertical,
                    Tag = DateTime.MinValue,
                    ThumbColor = SkinStyle.Current.SelectedColor,
                    Max = dimming.TonesRange / 100,
                    Progress = (dimming.CurTone - dimming.WarmTones) / 100,
                };
                toneSeekBarView.AddChidren(horizontalToneSeekBar);
                content.AddChidren(new Button()
                {
                    Width = Application.GetRealWidth(90),
                    Height = Application.GetRealHeight(60),
                    X = Application.GetRealWidth(30),
                    Y = toneSeekBarView.Bottom,
                    TextID = MyInternationalizationString.Warm,
                    TextAlignment = TextAlignment.TopLeft,
                    TextColor = SkinStyle.Current.TextColor,
                });
                content.AddChidren(new Button()
                {
                    Width = Application.GetRealWidth(90),
                    Height = Application.GetRealHeight(60),
                    X = Application.GetRealWidth(380),
                    Y = toneSeekBarView.Bottom,
                    TextID = MyInternationalizationString.CoolTones,
                    TextAlignment = TextAlignment.TopRight,
                    TextColor = SkinStyle.Current.TextColor,
                });
                // Same tone encoding as the card: progress × 100 + WarmTones, split into high and low
                // bytes.
                horizontalToneSeekBar.ProgressChanged += (sender2, progress) =>
                {
                    int val = progress * 100 + dimming.WarmTones;
                    dimming.CurTones_High = (byte)(val / 256);
                    dimming.CurTones_Low = (byte)(val % 256);
                    btnCurTone.Text = Language.StringByID(MyInternationalizationString.Tones) + "  " + dimming.CurTone.ToString() + "K";

                    // Throttled like the card's tone slider, with no unthrottled send at either
                    // end of the range.
                    Task.Run(() =>
                    {
                        if ((DateTime.Now - (DateTime)horizontalToneSeekBar.Tag).TotalMilliseconds < 100)
                            return;
                        horizontalToneSeekBar.Tag = DateTime.Now;
                        Control.ControlBytesSend(Command.control_lamp_color_Temperature, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.LoopID, dimming.CurTones_High, dimming.CurTones_Low }, SendCount.Zero);
                    });
                };
                // Release sends the final tone without the throttle and saves the device file, as
                // on the card.
                horizontalToneSeekBar.MouseUpEventHandler += (sender2, e2) =>
                {
                    horizontalToneSeekBar.Tag = DateTime.Now;
                    int val = horizontalToneSeekBar.Progress * 100 + dimming.WarmTones;
                    dimming.CurTones_High = (byte)(val / 256);
                    dimming.CurTones_Low = (byte)(val % 256);
                    btnCurTone.Text = Language.StringByID(MyInternationalizationString.Tones) + "  " + dimming.CurTone.ToString() + "K";
                    Control.ControlBytesSend(Command.control_lamp_color_Temperature, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.LoopID, dimming.CurTones_High, dimming.CurTones_Low }, SendCount.Zero);
                    Shared.IO.FileUtils.SaveEquipmentMessage(dimming, dimming.LoopID.ToString());
                };
                // Opening the dialog sends nothing. Commands go out only when its sliders move.
                dialogDimming.Show();
            };

            // Toggles between fully on (100) and off (0) and sends SetSingleLight with the
            // matching delay: the close delay when turning off, the open delay when turning on.
            // This switch is the only path that sends a non-zero delay.
            tempSwitch.MouseUpEventHandler = (sender3, e3) =>
            {
                tempSwitch.IsSelected = !tempSwitch.IsSelected;
                if (tempSwitch.IsSelected)
                    dimming.CurrentBrightness = 100;
                else
                    dimming.CurrentBrightness = 0;
                // The delay is split into high and low bytes. The custom delays are bytes, so the
                // high byte is always 0; a 5 s open delay gives the payload {LoopID, 100, 0, 5}.
                byte byte_delayTime1 = 0;
                byte byte_delayTime2 = 0;
                if (dimming.CurrentBrightness == 0)
                {
                    byte_delayTime1 = Convert.ToByte(dimming.CustomDelayTimeClose / 256);
                    byte_delayTime2 = Convert.ToByte(dimming.CustomDelayTimeClose % 256);
                }
                else
                {
                    byte_delayTime1 = Convert.ToByte(dimming.CustomDelayTimeOpen / 256);
                    byte_delayTime2 = Convert.ToByte(dimming.CustomDelayTimeOpen % 256);
                }
                Control.ControlBytesSend(Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.LoopID, dimming.CurrentBrightness, byte_delayTime1, byte_delayTime2 }, SendCount.Three);
            };

            name.MouseUpEventHandler += (sender, e) =>
            {
                // Editor for the light's open and close delays. Each stepper changes a local copy,
                // so nothing reaches dimming or the room until Save.
                Dialog dialog = new Dialog();
                var content = new FrameLayout()
                {
                    BackgroundColor = SkinStyle.Current.DialogColor,
                    Width = Application.GetRealWidth(480),
                    Height = Application.GetRealHeight(520),
                    Radius = 5,
                    BorderColor = SkinStyle.Current.Transparent,
                    BorderWidth = 0,
                    Gravity = Gravity.Center,
                };
                dialog.AddChidren(content);
                Button btnTitle = new Button()
                {
                    Height = Application.GetRealHeight(70),
                    TextAlignment = TextAlignment.Center,
                    Enable = false,
                    TextID = MyInternationalizationString.DelayTime2,
                    BackgroundColor = SkinStyle.Current.DialogTitle,
                };
                content.AddChidren(btnTitle);

                // Label for the open-delay stepper, with the minus button, the value box and the
                // plus button on the row below it.
                Button btnDelayTimeOn = new Button()
                {
                    Width = Application.GetRealWidth(310),
                    Height = Application.GetRealHeight(80),
                    X = Application.GetRealWidth(30),
                    TextAlignment = TextAlignment.CenterLeft,
                    Y = btnTitle.Bottom,
                    TextColor = SkinStyle.Current.TextColor,
                    TextID = MyInternationalizationString.DelayTimeON,
                };
                content.AddChidren(btnDelayTimeOn);
                Button btnDelayTimeOnReduce = new Button()
                {
                    Width = Application.GetRealWidth(64),
                    Height = Application.GetRealHeight(62),
                    X = Application.GetRealWidth(90),
                    Y = btnDelayTimeOn.Bottom,
                    UnSelectedImagePath = "Light/Light-.png",
                    SelectedImagePath = "Light/Light-On.png",
                };
                content.AddChidren(btnDelayTimeOnReduce);
                // The value box starts from CustomDelayTimeOpen in seconds. After that, only the
                // stepper handlers update it.
                Button btnDelayTimeOnText = new Button()
                {
                    Width = Application.GetRealWidth(180),
                    Height = Application.GetRealHeight(62),
                    X = btnDelayTimeOnReduce.Right,
                    Y = btnDelayTimeOnReduce.Y,
                    BackgroundColor = SkinStyle.Current.LightDialogTextColor,
                    Text = dimming.CustomDelayTimeOpen.ToString() + "s",
                    TextSize = 12,
                    TextColor = SkinStyle.Current.TextColor,
                };
                content.AddChidren(btnDelayTimeOnText);
                Button btnDelayTimeOnAdd = new Button()
                {
                    Width = Application.GetRealWidth(64),
                    Height = Application.GetRealHeight(62),
                    X = btnDelayTimeOnText.Right,
                    Y = btnDelayTimeOnReduce.Y,
                    UnSelectedImagePath = "Light/Light+.png",
                    SelectedImagePath = "Light/Light+On.png",
                };
                content.AddChidren(btnDelayTimeOnAdd);

                // newTime is both the press-and-hold flag and the time the current press began.
                // MaxValue means no stepper is held. All four steppers share it.
                DateTime newTime = DateTime.MaxValue;
                // Working copy of the open delay, captured by both open-delay steppers and by
                // Save.
                byte delayTimeOn = dimming.CustomDelayTimeOpen;
                // A press adds 1 s at once, then starts a task that polls every 100 ms. Once the
                // press has lasted more than 1 s, each poll adds 1 more until release resets
                // newTime. The check before each increment caps the value at 60: 59 can still step
                // up, 60 cannot.
                btnDelayTimeOnAdd.MouseDownEventHandler += (sender2, e2) =>
                {
                    btnDelayTimeOnAdd.IsSelected = true;
                    if (delayTimeOn > 59)
                        return;
                    delayTimeOn++;
                    btnDelayTimeOnText.Text = delayTimeOn.ToString() + "s";
                    newTime = DateTime.Now;
                    // newTime is not restamped after the first second, so auto-repeat runs at the
                    // poll rate, about ten steps a second. Label updates go through
                    // Application.RunOnMainThread because this loop runs off the UI thread.
                    Task.Run(() =>
                    {
                        while (newTime != DateTime.MaxValue)
                        {
                            Thread.Sleep(100);
                            if ((DateTime.Now - newTime).TotalSeconds > 1)
                            {
                                if (delayTimeOn > 59)
                                    break;
                                delayTimeOn++;
                                Application.RunOnMainThread(() =>
                                {
                                    btnDelayTimeOnText.Text = delayTimeOn.ToString() + "s";
                                });
                            }
                        }
                    });
                };
                // Release clears the pressed look and sets newTime back to MaxValue, which ends
                // the polling loop at its next check.
                btnDelayTimeOnAdd.MouseUpEventHandler += (sender2, e2) =>
                {
                    btnDelayTimeOnAdd.IsSelected = false;
                    newTime = DateTime.MaxValue;
                };
                // Mirrors the add button: one step down at once, then auto-repeat after 1 s,
                // stopping at 0 so the byte never goes below zero.
                btnDelayTimeOnReduce.MouseDownEventHandler += (sender2, e2) =>
                {
                    btnDelayTimeOnReduce.IsSelected = true;
                    if (delayTimeOn == 0)
                        return;
                    delayTimeOn--;
                    btnDelayTimeOnText.Text = delayTimeOn.ToString() + "s";
                    newTime = DateTime.Now;
                    Task.Run(() =>
                    {
                        while (newTime != DateTime.MaxValue)
                        {
                            Thread.Sleep(100);
                            if ((DateTime.Now - newTime).TotalSeconds > 1)
                            {
                                if (delayTimeOn == 0)
                                    break;
                                delayTimeOn--;
                                Application.RunOnMainThread(() =>
                                {
                                    btnDelayTimeOnText.Text = delayTimeOn.ToString() + "s";
                                });
                            }
                        }
                    });
                };
                btnDelayTimeOnReduce.MouseUpEventHandler += (sender2, e2) =>
                {
                    btnDelayTimeOnReduce.IsSelected = false;
                    newTime = DateTime.MaxValue;
                };

                // Close-delay section, laid out like the open-delay section directly beneath it.
                Button btnDelayTimeOff = new Button()
                {
                    Width = Application.GetRealWidth(310),
                    Height = Application.GetRealHeight(80),
                    X = Application.GetRealWidth(30),
                    TextAlignment = TextAlignment.CenterLeft,
                    Y = btnDelayTimeOnReduce.Bottom,
                    TextColor = SkinStyle.Current.TextColor,
                    TextID = MyInternationalizationString.DelayTimeOFF,
                };
                content.AddChidren(btnDelayTimeOff);
                Button btnDelayTimeOffReduce = new Button()
                {
                    Width = Application.GetRealWidth(64),
                    Height = Application.GetRealHeight(62),
                    X = Application.GetRealWidth(90),
                    Y = btnDelayTimeOff.Bottom,
                    UnSelectedImagePath = "Light/Light-.png",
                    SelectedImagePath = "Light/Light-On.png",
                };
                content.AddChidren(btnDelayTimeOffReduce);
                Button btnDelayTimeOffText = new Button()
                {
                    Width = Application.GetRealWidth(180),
                    Height = Application.GetRealHeight(62),
                    X = btnDelayTimeOffReduce.Right,
                    Y = btnDelayTimeOffReduce.Y,
                    BackgroundColor = SkinStyle.Current.LightDialogTextColor,
                    Text = dimming.CustomDelayTimeClose.ToString() + "s",
                    TextSize = 12,
                    TextColor = SkinStyle.Current.TextColor,
                };
                content.AddChidren(btnDelayTimeOffText);
                Button btnDelayTimeOffAdd = new Button()
                {
                    Width = Application.GetRealWidth(64),
                    Height = Application.GetRealHeight(62),
                    X = btnDelayTimeOffText.Right,
                    Y = btnDelayTimeOffReduce.Y,
                    UnSelectedImagePath = "Light/Light+.png",
                    SelectedImagePath = "Light/Light+On.png",
                };
                content.AddChidren(btnDelayTimeOffAdd);

                // Working copy of the close delay. Its steppers follow the same rules and share
                // newTime with the open-delay steppers.
                byte delayTimeOff = dimming.CustomDelayTimeClose;
                // Press adds 1 s, then repeats after 1 s held, capped at 60, as for the open
                // delay.
                btnDelayTimeOffAdd.MouseDownEventHandler += (sender2, e2) =>
                {
                    btnDelayTimeOffAdd.IsSelected = true;
                    if (delayTimeOff > 59)
                        return;
                    delayTimeOff++;
                    btnDelayTimeOffText.Text = delayTimeOff.ToString() + "s";
                    newTime = DateTime.Now;
                    Task.Run(() =>
                    {
                        while (newTime != DateTime.MaxValue)
                        {
                            Thread.Sleep(100);
                            if ((DateTime.Now - newTime).TotalSeconds > 1)
                            {
                                if (delayTimeOff > 59)
                                    break;
                                delayTimeOff++;
                                Application.RunOnMainThread(() =>
                                {
                                    btnDelayTimeOffText.Text = delayTimeOff.ToString() + "s";
                                });
                            }
                        }
                    });
                };
                btnDelayTimeOffAdd.MouseUpEventHandler += (sender2, e2) =>
                {
                    btnDelayTimeOffAdd.IsSelected = false;
                    newTime = DateTime.MaxValue;
                };
                // Press removes 1 s, then repeats after 1 s held, stopping at 0.
                btnDelayTimeOffReduce.MouseDownEventHandler += (sender2, e2) =>
                {
                    btnDelayTimeOffReduce.IsSelected = true;
                    if (delayTimeOff == 0)
                        return;
                    delayTimeOff--;
                    btnDelayTimeOffText.Text = delayTimeOff.ToString() + "s";
                    newTime = DateTime.Now;
                    Task.Run(() =>
                    {
                        while (newTime != DateTime.MaxValue)
                        {
                            Thread.Sleep(100);
                            if ((DateTime.Now - newTime).TotalSeconds > 1)
                            {
                                if (delayTimeOff == 0)
                                    break;
                                delayTimeOff--;
                                Application.RunOnMainThread(() =>
                                {
                                    btnDelayTimeOffText.Text = delayTimeOff.ToString() + "s";
                                });
                            }
                        }
                    });
                };
                btnDelayTimeOffReduce.MouseUpEventHandler += (sender2, e2) =>
                {
                    btnDelayTimeOffReduce.IsSelected = false;
                    newTime = DateTime.MaxValue;
                };

                // Button bar fixed at Y = 440 of the 520-tall panel, under the steppers.
                FrameLayout bottomView = new FrameLayout()
                {
                    Y = Application.GetRealHeight(440),
                    Height = Application.GetRealHeight(80),
                    BackgroundColor = SkinStyle.Current.DialogTitle,
                };
                content.AddChidren(bottomView);
                Button btnCancel = new Button()
                {
                    Width = Application.GetRealWidth(239),
                    TextID = MyInternationalizationString.Cancel,
                };
                bottomView.AddChidren(btnCancel);
                // Cancel only closes the dialog. The edited copies are dropped and dimming keeps
                // its old delays.
                btnCancel.MouseUpEventHandler += (sender2, e2) =>
                {
                    dialog.Close();
                };
                // One-unit divider between Cancel and Save. Save is placed at its Right edge.
                Button btnSplit = new Button()
                {
                    BackgroundColor = SkinStyle.Current.White20Transparent,
                    Width = 1,
                    X = btnCancel.Right,
                };
                bottomView.AddChidren(btnSplit);
                Button btnSave = new Button()
                {
                    Width = Application.GetRealWidth(239),
                    X = btnSplit.Right,
                    TextID = MyInternationalizationString.SAVE,
                };
                bottomView.AddChidren(btnSave);
                // Save copies both delays into dimming, then stores them in room.DelayTime under
                // CommonLoopID + "Open" and CommonLoopID + "Close". It then saves the room and the
                // device file, and closes the dialog.
                btnSave.MouseUpEventHandler += (send3er, e3) =>
                {
                    string commonLoopID = dimming.CommonLoopID;
                    dimming.CustomDelayTimeOpen = delayTimeOn;
                    dimming.CustomDelayTimeClose = delayTimeOff;
                    // Each key is either overwritten or added, so saving again for the same light
                    // replaces its earlier values.
                    if (room.DelayTime.ContainsKey(dimming.CommonLoopID + "Open"))
                        room.DelayTime[commonLoopID + "Open"] = delayTimeOn;
                    else
                        room.DelayTime.Add(commonLoopID + "Open", delayTimeOn);
                    if (room.DelayTime.ContainsKey(commonLoopID + "Close"))
                        room.DelayTime[commonLoopID + "Close"] = delayTimeOff;
                    else
                        room.DelayTime.Add(commonLoopID + "Close", delayTimeOff);
                    // typeof(Room).Name is "Room", so the room is saved under "Room_" followed by
                    // its name.
                    room.Save(typeof(Room).Name + "_" + room.Name);
                    Shared.IO.FileUtils.SaveEquipmentMessage(dimming, dimming.LoopID.ToString());
                    dialog.Close();
                };
                dialog.Show();
            };
        }

        /// <summary>
        /// Smaller brightness-only card for a LightMixDimming. Commands address PhysicsLoopID
        /// rather than LoopID, and this card has no tone slider, edit button or delay editor.
        /// </summary>
        void AddLightMixDimming(LightMixDimming dimming)
        {
            // 170 units tall: a 150-unit panel plus the 20-unit shadow strip at Y = 150.
            var light = new FrameLayout()
            {
                Parent = DevicesContentView,
                AssociatedObject = dimming,
                Width = 480,
                Height = 150 + 20,
            };
            new FrameLayout()
            {
                Parent = light,
                X = 30,
                Width = 450,
                Height = 150,
                BackgroundColor = 0x70 % SkinStyle.Current.WindowTitle
            };
            // Name label 250 units wide (380 − 90 − 40). Tapping it opens the brightness dialog.
            var name = new Button()
            {
                Parent = light,
                X = 50 + 20,
                Width = 380 - 90 - 40,
                Y = 30 + 5,
                Height = 40,
                Text = dimming.Name,
                TextColor = SkinStyle.Current.BackGround,
                TextAlignment = TextAlignment.VerticalCenter | TextAlignment.Left,
            };
            // Brightness readout at X = 320, which is where the name label ends.
            var curBrightness = new Button()
            {
                Parent = light,
                X = 50 + 20 + 380 - 90 - 40,
                Y = 30 + 5,
                Width = 130,
                Height = 40,
                Text = Language.StringByID(MyInternationalizationString.Brightness) + "  " + dimming.CurrentBrightness + "  " + Language.StringByID(MyInternationalizationString.unit_bright),
                TextAlignment = TextAlignment.VerticalCenter | TextAlignment.Left,
                TextColor = SkinStyle.Current.White,
            };

            HorizontalSeekBar dimmingSeekBar = null;
            dimmingSeekBar = new HorizontalSeekBar()
            {
                Parent = light,
                Width = 380,
                Height = 60,
                X = 50 + 20,
                Y = 30 + 5 + 40 + 8,
                Gravity = Gravity.Left,
                Tag = DateTime.MinValue,
                ThumbColor = 0xdf % SkinStyle.Current.BackGround,
                ProgressColor = 0xdf % SkinStyle.Current.BackGround,
                ThumbImagePath = "type_brightness_big.png",
                Progress = (int)dimming.CurrentBrightness,
                ProgressChanged = (sender, progress) =>
                {
                    curBrightness.Text = Language.StringByID(MyInternationalizationString.Brightness) + "  " + dimmingSeekBar.Progress.ToString() + "  " + Language.StringByID(MyInternationalizationString.unit_bright);
                    // Dragging on this card updates CurrentBrightness but not LastOpenBrightness.
                    dimming.CurrentBrightness = (byte)progress;

                    // Each drag event starts a throttled task, as on the DALI card, without
                    // returning early.
                    Task.Run(() =>
                    {
                        if ((DateTime.Now - (DateTime)dimmingSeekBar.Tag).TotalMilliseconds < 100)
                            return;
                        dimmingSeekBar.Tag = DateTime.Now;
                        Control.ControlBytesSend(Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.PhysicsLoopID, (byte)progress, 0, 0 }, SendCount.Zero);
                    });

                    // At 0 or 100, a second task also sends without the throttle, so the end
                    // values are not lost. Together with the throttled task, such a value can go
                    // out twice.
                    if (progress == 0 || progress == 100)
                    {
                        Task.Run(() =>
                        {
                            dimmingSeekBar.Tag = DateTime.Now;
                            Control.ControlBytesSend(Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.PhysicsLoopID, (byte)progress, 0, 0 }, SendCount.Zero);
                        });
                    }
                },
                MouseUpEventHandler = (sender, e) =>
                {
                    // Release stamps Tag and sends the final value with SendCount.Three.
                    dimmingSeekBar.Tag = DateTime.Now;
                    dimming.CurrentBrightness = (byte)dimmingSeekBar.Progress;
                    curBrightness.Text = Language.StringByID(MyInternationalizationString.Brightness) + "  " + dimmingSeekBar.Progress.ToString() + "  " + Language.StringByID(MyInternationalizationString.unit_bright);
                    Control.ControlBytesSend(Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.PhysicsLoopID, (byte)dimmingSeekBar.Progress, 0, 0 }, SendCount.Three);

                    dimming.CurrentBrightness = (byte)dimmingSeekBar.Progress;
                }
            };


            // Switch at Y = 114, matching this card's shorter panel. It toggles between 0 and 100
            // like the DALI card's switch.
            var tempSwitch = new Button()
            {
                Parent = light,
                X = 50 + 20 + 380 - 40,
                Y = 114,
                Width = 20,
                Height = 20,
                UnSelectedImagePath = "open_close_selector.png",
                IsSelected = dimming.CurrentBrightness > 0
            };

            new Button()
            {
                Parent = light,
                X = 30,
                Y = 150,
                Width = 480 - 60,
                Height = 20,
                SelectedImagePath = "dimming_drop_bottom.png"
            };

            // On this card the name button opens the brightness dialog, subject to the same
            // UnEnableDimmingLight check.
            name.MouseUpEventHandler += (sender, e) =>
            {
                if (UserConfig.Instance.UnEnableDimmingLight.Contains(dimming.CommonLoopID))
                    return;

                Dialog dialogDimming = new Dialog();
                var alert = new FrameLayout();
                dialogDimming.AddChidren(alert);
                alert.MouseUpEventHandler += (object sender1, MouseEventArgs e2) =>
                {
                    dialogDimming.Close();
                };
                // Only 240 units tall: a 90-unit title and a 150-unit slider row.
                var content = new FrameLayout()
                {
                    Gravity = Gravity.Center,
                    Width = Application.GetRealWidth(500),
                    Height = Application.GetRealHeight(240),
                    Radius = 5,
                    BorderColor = SkinStyle.Current.Transparent,
                    BorderWidth = 0,
                    BackgroundColor = SkinStyle.Current.DialogColor,
                };
                alert.AddChidren(content);
                Button btntitle = new Button()
                {
                    Height = Application.GetRealHeight(90),
                    Text = dimming.Name,
                    TextAlignment = TextAlignment.Center,
                    BackgroundColor = SkinStyle.Current.DialogTitle,
                };
                content.AddChidren(btntitle);
                FrameLayout horizontalSeekBarView = new FrameLayout()
                {
                    Y = btntitle.Bottom,
                    Height = Application.GetRealHeight(150),
                };
                content.AddChidren(horizontalSeekBarView);
                // The seek bar fills seekBarFrame, which is 380 wide. The percent label sits 10
                // units to its right.
                FrameLayout seekBarFrame = new FrameLayout()
                {
                    Width = Application.GetRealWidth(380),
                    Height = Application.GetRealHeight(80),
                    X = Application.GetRealWidth(30),
                    Gravity = Gravity.CenterVertical,
                };
                horizontalSeekBarView.AddChidren(seekBarFrame);
                HorizontalSeekBar horizontalSeekBar = new HorizontalSeekBar()
                {
                    Tag = DateTime.MinValue,
                    ThumbColor = SkinStyle.Current.SelectedColor,
                    Progress = (int)dimming.CurrentBrightness,
                };
                seekBarFrame.AddChidren(horizontalSeekBar);
                Button btnMaxBrightness = new Button()
                {
                    Width = Application.GetRealWidth(90),
                    Height = Application.GetRealHeight(80),
                    X = seekBarFrame.Right + Application.GetRealWidth(10),
                    Gravity = Gravity.CenterVertical,
                    Text = dimming.CurrentBrightness.ToString() + "%",
                    TextAlignment = TextAlignment.CenterLeft,
                    TextColor = SkinStyle.Current.TextColor,
                };
                horizontalSeekBarView.AddChidren(btnMaxBrightness);
                // Dragging in this dialog updates only the percent label and sends commands.
                // CurrentBrightness is not set until release.
                horizontalSeekBar.ProgressChanged += (sender2, progress) =>
                {
                    btnMaxBrightness.Text = horizontalSeekBar.Progress.ToString() + "%";
                    Task.Run(() =>
                    {
                        if ((DateTime.Now - (DateTime)horizontalSeekBar.Tag).TotalMilliseconds < 100)
                            return;
                        horizontalSeekBar.Tag = DateTime.Now;
                        Control.ControlBytesSend(Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.PhysicsLoopID, (byte)progress, 0, 0 }, SendCount.Zero);
                    });

                    // Same extra unthrottled send at the ends of the range as on the card.
                    if (progress == 0 || progress == 100)
                    {
                        Task.Run(() =>
                        {
                            horizontalSeekBar.Tag = DateTime.Now;
                            Control.ControlBytesSend(Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.PhysicsLoopID, (byte)progress, 0, 0 }, SendCount.Zero);
                        });
                    }
                };
                // Release stamps Tag, stores the final value in CurrentBrightness and sends it
                // with SendCount.Three.
                horizontalSeekBar.MouseUpEventHandler += (sender2, e2) =>
                {
                    horizontalSeekBar.Tag = DateTime.Now;
                    dimming.CurrentBrightness = (byte)horizontalSeekBar.Progress;
                    btnMaxBrightness.Text = horizontalSeekBar.Progress.ToString() + "%";
                    Control.ControlBytesSend(Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.PhysicsLoopID, (byte)horizontalSeekBar.Progress, 0, 0 }, SendCount.Three);

                    dimming.CurrentBrightness = (byte)horizontalSeekBar.Progress;
                };
                dialogDimming.Show();
            };

            // Same on/off logic as the DALI card's switch, with the delay chosen by the new state,
            // sent to PhysicsLoopID.
            tempSwitch.MouseUpEventHandler = (sender3, e3) =>
            {
                tempSwitch.IsSelected = !tempSwitch.IsSelected;
                if (tempSwitch.IsSelected)
                    dimming.CurrentBrightness = 100;
                else
                    dimming.CurrentBrightness = 0;
                // High byte is 0 for any byte-sized delay, as on the DALI card.
                byte byte_delayTime1 = 0;
                byte byte_delayTime2 = 0;
                if (dimming.CurrentBrightness == 0)
                {
                    byte_delayTime1 = Convert.ToByte(dimming.CustomDelayTimeClose / 256);
                    byte_delayTime2 = Convert.ToByte(dimming.CustomDelayTimeClose % 256);
                }
                else
                {
                    byte_delayTime1 = Convert.ToByte(dimming.CustomDelayTimeOpen / 256);
                    byte_delayTime2 = Convert.ToByte(dimming.CustomDelayTimeOpen % 256);
                }
                Control.ControlBytesSend(Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte[] { dimming.PhysicsLoopID, dimming.CurrentBrightness, byte_delayTime1, byte_delayTime2 }, SendCount.Three);
            };
        }
    }
}
