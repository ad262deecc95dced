/*
 * Builds the per-device controls of a user room: dialogs, toggle handlers and sensor rows for RGB
 * logic lights, plain lights, curtains, infrared TVs, universal IO, gateways, door locks and CO2,
 * humidity and TVOC sensors. Each method wires handlers onto buttons or rows passed in by the
 * caller. On a tap, the handler either sends a control frame through Control, or adds a detail
 * page to UserMiddle's favourite or room page view and switches to it. Blocking reads,
 * hold-to-repeat counters and sensor polling run on worker tasks, and every UI change they make
 * goes through Application.RunOnMainThread. The RGB dialog edits a local copy of the device's
 * colour frame and sends that same array back. Its Save handler is the only code here that
 * persists to the room file or the equipment record.
 */
using Shared.IO;
using System;
using Shared;
using System.Threading.Tasks;
using System.Threading;

namespace Shared.SimpleControl.Phone
{
    public partial class UserRoom:FrameLayout
    {
        //Light RGB
        public void AddLight(LightLogic rgbLight)
        {
            // Opens the colour dialog for an RGB logic light. The device's current colour frame is
            // read on a worker first, because the dialog's swatch, brightness bar and later sends
            // all start from that frame. The 11-byte array is only a placeholder until the reply
            // replaces it.
            byte[] lightLigicBytes = new byte[11];

            // ControlBytesSendHasReturn hands back the reply bytes directly, so it waits for the
            // device; running it here keeps that wait off the main thread.
            Task.Run(() =>
            {
                try
                {
                    // The loading indicator is started on the main thread because this code
                    // already runs on the worker.
                    Application.RunOnMainThread(() => {
                        MainPage.Loading.Start("Loading..");
                    });

                    // The request carries only the loop ID. The reply is used with byte 1 as
                    // brightness (0–100, matching the seek bar's Max) and bytes 6, 7 and 8 as red,
                    // green and blue. The same array is later sent back whole with
                    // SetLogicLoopColor, so edits must keep this layout.
                    lightLigicBytes = Control.ControlBytesSendHasReturn(Command.ReadLogicLoopColor, rgbLight.SubnetID, rgbLight.DeviceID, new byte[] { rgbLight.LoopID });
                    // With no reply, the dialog still opens on 11 zero bytes: a black swatch and
                    // 0% brightness, and the first edit sends that zeroed frame with only the
                    // changed bytes set.
                    if (lightLigicBytes == null)
                    {
                        lightLigicBytes = new byte[11];
                    }
                    Application.RunOnMainThread(() =>
                    {
                        // The indicator is hidden before the dialog is shown. The finally block
                        // hides it again, so it also goes away when the read throws.
                        MainPage.Loading.Hide();
                        // Each control below takes its Y from an earlier control's Bottom, so the
                        // order in which they are created sets the layout.
                        Dialog dialogSetLoopColor = new Dialog();
                        dialogSetLoopColor.BackgroundColor = SkinStyle.Current.ViewColor;
                        //SystemTitle
                        Button btnSystemTitle = new Button()
                        {
                            Height = Application.GetRealHeight(36),
                            BackgroundColor = SkinStyle.Current.MainColor
                        };
                        dialogSetLoopColor.AddChidren(btnSystemTitle);
                        //Light Name
                        Button btnLightNameText = new Button()
                        {
                            Y = btnSystemTitle.Bottom,
                            Height = Application.GetRealHeight(90),
                            TextAlignment = TextAlignment.Center,
                            Enable = false,
                            Text = rgbLight.Name,
                            SelectedTextColor = SkinStyle.Current.TextColor1,
                            TextColor = SkinStyle.Current.TextColor1,
                            BackgroundColor = SkinStyle.Current.MainColor,
                            TextSize = 19
                        };
                        dialogSetLoopColor.AddChidren(btnLightNameText);
                        //Current Color
                        Button btnCurrentColor = new Button()
                        {
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(40),
                            X = Application.GetRealWidth(20),
                            Y = btnLightNameText.Bottom + Application.GetRealHeight(50),
                            Radius = 5,
                            BackgroundColor = (uint)(0xFF000000 + lightLigicBytes[6] * 256 * 256 + lightLigicBytes[7] * 256 + lightLigicBytes[8])
                        };
                        // The swatch colour packs the RGB bytes into an opaque ARGB value. For
                        // example, bytes 255, 128, 0 give 0xFF000000 + 255·65536 + 128·256 + 0 =
                        // 0xFFFF8000.
                        dialogSetLoopColor.AddChidren(btnCurrentColor);
                        //Color
                        Button btnColor = new Button()
                        {
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(40),
                            X = btnCurrentColor.X,
                            Y = btnCurrentColor.Bottom,
                            SelectedTextColor = SkinStyle.Current.TextColor1,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = "Color"
                        };
                        dialogSetLoopColor.AddChidren(btnColor);
                        //Color Picker
                        ColorPicker colorPicker = new ColorPicker()
                        {
                            X = Application.GetRealWidth(140),
                            Y = btnLightNameText.Bottom + Application.GetRealHeight(30),
                            Width = Application.GetMinRealAverage(440),
                            Height = Application.GetMinRealAverage(440),
                            ColorImagePath = "Item/PickerColorWheel.png"
                            
                        };
                        // The picker sits right of the swatch and is sized with GetMinRealAverage
                        // on both axes, so it stays square.
                        dialogSetLoopColor.AddChidren(colorPicker);

                        // This send stamp is shared by the colour picker and the brightness bar.
                        // It starts at MinValue, so the first change of either always sends at
                        // once.
                        DateTime colorChangeTime = DateTime.MinValue;
                        colorPicker.ColorChaged += (sender1, e1) =>
                        {
                            // Sends at most one colour frame every 300 ms while the wheel is
                            // dragged. A move inside that window is sent later by the trailing
                            // send.
                            // Only the RGB bytes change; the brightness in byte 1 and the
                            // other bytes go back to the device unchanged.
                            lightLigicBytes[6] = e1[0];
                            lightLigicBytes[7] = e1[1];
                            lightLigicBytes[8] = e1[2];
                            // The swatch follows every move, even when the frame for that move is
                            // deferred.
                            btnCurrentColor.BackgroundColor = (uint)(0xFF000000 + lightLigicBytes[6] * 256 * 256 + lightLigicBytes[7] * 256 + lightLigicBytes[8]);
                            // Worked example: a move at 0 ms sends and stamps. A move at 120 ms is
                            // deferred by 300 ms and leaves the stamp alone, so a move at 310 ms
                            // sends directly again.
                            if ((DateTime.Now - colorChangeTime).TotalMilliseconds > 300)
                            {
                                Control.ControlBytesSend(Command.SetLogicLoopColor, rgbLight.SubnetID, rgbLight.DeviceID, lightLigicBytes);
                                colorChangeTime = DateTime.Now;
                            }
                            else
                            {
                                // The deferred branch does not touch the stamp, so a steady drag
                                // still gets a direct send once each window has passed.
                                Control.ControlBytesSendLater(Command.SetLogicLoopColor, rgbLight.SubnetID, rgbLight.DeviceID, lightLigicBytes, 300);
                            }
                        };
                        //Delay Time on
                        Button btnDelayTimeOn = new Button()
                        {
                            Width = Application.GetRealWidth(310),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(30),
                            TextAlignment = TextAlignment.CenterLeft,
                            Y = colorPicker.Bottom,
                            SelectedTextColor = SkinStyle.Current.TextColor1,
                            TextColor = SkinStyle.Current.TextColor1,
                            TextID = R.MyInternationalizationString.DelayTimeON
                        };
                        // The two delay rows that follow each show a seconds value between a minus
                        // button and a plus button. Holding either button repeats the step.
                        dialogSetLoopColor.AddChidren(btnDelayTimeOn);
                        //Reduce Time on
                        Button btnDelayTimeOnReduce = new Button()
                        {
                            Width = Application.GetRealWidth(64),
                            Height = Application.GetRealHeight(62),
                            X = Application.GetRealWidth(170),
                            Y = btnDelayTimeOn.Bottom,
                            UnSelectedImagePath = "Light/Light-.png",
                            SelectedImagePath = "Light/Light-On.png",
                        };
                        dialogSetLoopColor.AddChidren(btnDelayTimeOnReduce);
                        //Delay Time on
                        Button btnDelayTimeOnText = new Button()
                        {
                            Width = Application.GetRealWidth(180),
                            Height = Application.GetRealHeight(62),
                            X = btnDelayTimeOnReduce.Right,
                            Y = btnDelayTimeOnReduce.Y,
                            BackgroundColor = SkinStyle.Current.LightDialogTextColor,
                            Text = rgbLight.CustomDelayTimeOpen + "s",
                            TextSize = 12,
                            SelectedTextColor = SkinStyle.Current.TextColor,
                            TextColor = SkinStyle.Current.TextColor
                        };
                        dialogSetLoopColor.AddChidren(btnDelayTimeOnText);
                        //Add Time on
                        Button btnDelayTimeOnAdd = new Button()
                        {
                            Width = Application.GetRealWidth(64),
                            Height = Application.GetRealHeight(62),
                            X = btnDelayTimeOnText.Right,
                            Y = btnDelayTimeOnReduce.Y,
                            UnSelectedImagePath = "Light/Light+.png",
                            SelectedImagePath = "Light/Light+On.png",
                        };
                        dialogSetLoopColor.AddChidren(btnDelayTimeOnAdd);
                        // One hold stamp serves all four delay buttons. MaxValue means no button
                        // is held, so any MouseUp clears it and ends whichever repeat loop is
                        // running.
                        DateTime newTime = DateTime.MaxValue;
                        // A local working copy of the on-delay. It is written back to rgbLight and
                        // the room only by Save.
                        byte delayTimeOn = rgbLight.CustomDelayTimeOpen;
                        btnDelayTimeOnAdd.MouseDownEventHandler += (sender1, e1) =>
                        {
                            btnDelayTimeOnAdd.IsSelected = true;
                            // The upper limit is 60 s. At 59 a press still gives 60; at 60 the
                            // handler returns before stamping, so no repeat loop starts.
                            if (delayTimeOn > 59)
                            {
                                return;
                            }
                            delayTimeOn++;
                            btnDelayTimeOnText.Text = delayTimeOn + "s";
                            // Stamping the press time arms the repeat loop below and sets the
                            // one-second wait before repeating begins.
                            newTime = DateTime.Now;

                            // The loop polls every 100 ms. Once the press is more than one second
                            // old it adds one on every poll, about ten per second, until release
                            // or the limit. Holding from 10 s for roughly two seconds ends near 20
                            // s.
                            Task.Run(() => {
                                while (newTime != DateTime.MaxValue)
                                {
                                    Thread.Sleep(100);
                                    if ((DateTime.Now - newTime).TotalSeconds > 1)
                                    {
                                        // The limit is checked again inside the loop because
                                        // repeats bypass the handler's own check. Hitting it
                                        // leaves the loop even while the button is still held.
                                        if (delayTimeOn > 59)
                                        {
                                            break;
                                        }
                                        delayTimeOn++;
                                        // The label is updated through the main thread because
                                        // this loop runs on a worker task.
                                        Application.RunOnMainThread(() =>
                                        {
                                            btnDelayTimeOnText.Text = delayTimeOn + "s";
                                        });
                                    }
                                }
                            });
                        };
                        btnDelayTimeOnAdd.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnDelayTimeOnAdd.IsSelected = false;
                            // Release clears the shared stamp, which makes the loop's while
                            // condition fail on its next poll.
                            newTime = DateTime.MaxValue;
                        };
                        btnDelayTimeOnReduce.MouseDownEventHandler += (sender1, e1) =>
                        {
                            btnDelayTimeOnReduce.IsSelected = true;
                            // The lower limit is 0, since the byte value cannot go below it. A
                            // press at 0 returns without stamping, so no repeat loop starts.
                            if (delayTimeOn == 0)
                            {
                                return;
                            }
                            // The first step happens at once on press; the worker only adds the
                            // repeats after the one-second hold.
                            delayTimeOn--;
                            btnDelayTimeOnText.Text = delayTimeOn + "s";
                            newTime = DateTime.Now;

                            Task.Run(() => {
                                while (newTime != DateTime.MaxValue)
                                {
                                    // Same polling as the plus button, 100 ms per check, stepping
                                    // down once the hold exceeds one second.
                                    Thread.Sleep(100);
                                    if ((DateTime.Now - newTime).TotalSeconds > 1)
                                    {
                                        if (delayTimeOn == 0)
                                        {
                                            break;
                                        }
                                        delayTimeOn--;
                                        Application.RunOnMainThread(() =>
                                        {
                                            btnDelayTimeOnText.Text = delayTimeOn + "s";
                                        });
                                    }
                                }
                            });
                        };
                        btnDelayTimeOnReduce.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnDelayTimeOnReduce.IsSelected = false;
                            // Releasing either on-delay button ends the loop, since they share the
                            // same stamp.
                            newTime = DateTime.MaxValue;
                        };
                        //Delay Time off
                        Button btnDelayTimeOff = new Button()
                        {
                            Width = Application.GetRealWidth(310),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(30),
                            TextAlignment = TextAlignment.CenterLeft,
                            Y = btnDelayTimeOnReduce.Bottom + Application.GetRealHeight(10),
                            SelectedTextColor = SkinStyle.Current.TextColor1,
                            TextColor = SkinStyle.Current.TextColor1,
                            TextID = R.MyInternationalizationString.DelayTimeOFF
                        };
                        dialogSetLoopColor.AddChidren(btnDelayTimeOff);
                        //Reduce Time off
                        Button btnDelayTimeOffReduce = new Button()
                        {
                            Width = Application.GetRealWidth(64),
                            Height = Application.GetRealHeight(62),
                            X = Application.GetRealWidth(170),
                            Y = btnDelayTimeOff.Bottom,
                            UnSelectedImagePath = "Light/Light-.png",
                            SelectedImagePath = "Light/Light-On.png",
                        };
                        dialogSetLoopColor.AddChidren(btnDelayTimeOffReduce);
                        //Delay Time off
                        Button btnDelayTimeOffText = new Button()
                        {
                            Width = Application.GetRealWidth(180),
                            Height = Application.GetRealHeight(62),
                            X = btnDelayTimeOffReduce.Right,
                            Y = btnDelayTimeOffReduce.Y,
                            BackgroundColor = SkinStyle.Current.LightDialogTextColor,
                            Text = rgbLight.CustomDelayTimeClose + "s",
                            TextSize = 12,
                            SelectedTextColor = SkinStyle.Current.TextColor,
                            TextColor = SkinStyle.Current.TextColor
                        };
                        dialogSetLoopColor.AddChidren(btnDelayTimeOffText);
                        //Add Time off
                        Button btnDelayTimeOffAdd = new Button()
                        {
                            Width = Application.GetRealWidth(64),
                            Height = Application.GetRealHeight(62),
                            X = btnDelayTimeOffText.Right,
                            Y = btnDelayTimeOffReduce.Y,
                            UnSelectedImagePath = "Light/Light+.png",
                            SelectedImagePath = "Light/Light+On.png",
                        };
                        dialogSetLoopColor.AddChidren(btnDelayTimeOffAdd);
                        // The off-delay gets its own working copy but shares the hold stamp with
                        // the on-delay buttons, so releasing any of the four stops every repeat
                        // loop.
                        byte delayTimeOff = rgbLight.CustomDelayTimeClose;
                        btnDelayTimeOffAdd.MouseDownEventHandler += (sender1, e1) =>
                        {
                            btnDelayTimeOffAdd.IsSelected = true;
                            // Same 0–60 range as the on-delay: 59 still steps to 60, and at 60 the
                            // press does nothing.
                            if (delayTimeOff > 59)
                            {
                                return;
                            }
                            delayTimeOff++;
                            btnDelayTimeOffText.Text = delayTimeOff + "s";
                            newTime = DateTime.Now;
                            // Same repeat scheme: poll every 100 ms and step on each poll once the
                            // hold passes one second.
                            Task.Run(() =>
                            {
                                while (newTime != DateTime.MaxValue)
                                {
                                    Thread.Sleep(100);
                                    if ((DateTime.Now - newTime).TotalSeconds > 1)
                                    {
                                        if (delayTimeOff > 59)
                                        {
                                            break;
                                        }
                                        delayTimeOff++;
                                        Application.RunOnMainThread(() =>
                                        {
                                            btnDelayTimeOffText.Text = delayTimeOff + "s";
                                        });
                                    }
                                }
                            });
                        };
                        btnDelayTimeOffAdd.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnDelayTimeOffAdd.IsSelected = false;
                            newTime = DateTime.MaxValue;
                        };
                        btnDelayTimeOffReduce.MouseDownEventHandler += (sender1, e1) =>
                        {
                            btnDelayTimeOffReduce.IsSelected = true;
                            // At 0 the press is ignored and no repeat loop is started.
                            if (delayTimeOff == 0)
                            {
                                return;
                            }
                            delayTimeOff--;
                            btnDelayTimeOffText.Text = delayTimeOff + "s";
                            newTime = DateTime.Now;
                            // The down-repeat loop stops at 0 or on release.
                            Task.Run(() =>
                            {
                                while (newTime != DateTime.MaxValue)
                                {
                                    Thread.Sleep(100);
                                    if ((DateTime.Now - newTime).TotalSeconds > 1)
                                    {
                                        if (delayTimeOff == 0)
                                        {
                                            break;
                                        }
                                        delayTimeOff--;
                                        Application.RunOnMainThread(() =>
                                        {
                                            btnDelayTimeOffText.Text = delayTimeOff + "s";
                                        });
                                    }
                                }
                            });
                        };
                        btnDelayTimeOffReduce.MouseUpEventHandler += (sender1, e1) =>
                        {
                            btnDelayTimeOffReduce.IsSelected = false;
                            newTime = DateTime.MaxValue;
                        };
                        //HorizontalSeekBarColor
                        HorizontalSeekBar horizontalSeekBarColor = new HorizontalSeekBar()
                        {
                            X = Application.GetRealWidth(50),
                            Y = btnDelayTimeOffReduce.Bottom + Application.GetRealHeight(50),
                            Width = Application.GetRealWidth(480),
                            Height = Application.GetRealHeight(50),
                            Progress = lightLigicBytes[1],
                            ThumbColor = (uint)(0xFF000000 + lightLigicBytes[6] * 256 * 256 + lightLigicBytes[7] * 256 + lightLigicBytes[8]),
                            Max = 100
                        };
                        // The bar starts at the frame's brightness byte. Its thumb colour is taken
                        // from the RGB bytes once at creation; the picker handler does not change
                        // it later.
                        dialogSetLoopColor.AddChidren(horizontalSeekBarColor);

                        //Brightness
                        Button btnLightingText = new Button()
                        {
                            X = horizontalSeekBarColor.Right + Application.GetRealWidth(5),
                            Y = horizontalSeekBarColor.Y,
                            Width = Application.GetRealWidth(80),
                            Height = Application.GetRealHeight(50),
                            SelectedTextColor = SkinStyle.Current.TextColor1,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = lightLigicBytes[1] + "%",
                        };
                        dialogSetLoopColor.AddChidren(btnLightingText);
                        
                        // Every change writes the new value into byte 1 of the shared frame,
                        // updates the percentage label and records LastOpenBrightness. Only the
                        // timing of the send differs between the branches.
                        horizontalSeekBarColor.ProgressChanged += (sender2, e2) =>
                        {
                            // The ends, 0 and 100, skip the throttle, so fully off and fully on
                            // always go out at once even during a drag.
                            if (e2 == 0 || e2 == 100)
                            {
                                lightLigicBytes[1] = (byte)e2;
                                Control.ControlBytesSend(Command.SetLogicLoopColor, rgbLight.SubnetID, rgbLight.DeviceID, lightLigicBytes);
                                // The stamp is set here as for any send, so the next value
                                // waits out the 500 ms window.
                                colorChangeTime = DateTime.Now;
                                btnLightingText.Text = e2 + "%";
                                // LastOpenBrightness is recorded for every value, including 0.
                                rgbLight.LastOpenBrightness = (byte)e2;
                            }

                            // Other values are throttled to one send every 500 ms; a value inside
                            // the window is sent later by the trailing send. The stamp is shared
                            // with the colour picker, so a recent colour send also holds back
                            // brightness.
                            else if ((DateTime.Now - colorChangeTime).TotalMilliseconds > 500)
                            {
                                // Outside the window the frame is sent directly and the stamp is
                                // renewed.
                                lightLigicBytes[1] = (byte)e2;
                                Control.ControlBytesSend(Command.SetLogicLoopColor, rgbLight.SubnetID, rgbLight.DeviceID, lightLigicBytes);
                                colorChangeTime = DateTime.Now;
                                btnLightingText.Text = e2 + "%";
                                rgbLight.LastOpenBrightness = (byte)e2;
                            }
                            else
                            {
                                // Inside the window the stamp is left as it is. Example: a send at
                                // 0 ms, a change at 200 ms deferred by 500 ms, then a change at
                                // 600 ms sends directly.
                                lightLigicBytes[1] = (byte)e2;
                                btnLightingText.Text = e2 + "%";
                                rgbLight.LastOpenBrightness = (byte)e2;
                                Control.ControlBytesSendLater(Command.SetLogicLoopColor, rgbLight.SubnetID, rgbLight.DeviceID, lightLigicBytes, 500);
                            }
                        };
                        //close ,save button panel
                        FrameLayout bottomPanel = new FrameLayout()
                        {
                            Y = dialogSetLoopColor.Height - Application.GetRealHeight(100),
                            Height = Application.GetRealHeight(100)
                        };
                        // The panel is pinned to the bottom 100 units of the dialog, whatever the
                        // height of the controls above it.
                        dialogSetLoopColor.AddChidren(bottomPanel);
                        //close button
                        Button btnClose = new Button()
                        {
                            Width = Application.GetRealWidth(322),
                            TextID = R.MyInternationalizationString.Close,
                            BackgroundColor = SkinStyle.Current.MainColor,
                            TextColor = SkinStyle.Current.TextColor1
                        };
                        bottomPanel.AddChidren(btnClose);
                        // Closing drops the delay edits and the RGB status update. Colour and
                        // brightness frames already sent during the session are not undone.
                        btnClose.MouseUpEventHandler += (sender2, e2) =>
                        {
                            // The dialog instance is captured by this handler, so Close acts on
                            // the same dialog that Show opened.
                            dialogSetLoopColor.Close();
                        };
                        //space
                        Button btnSpace = new Button()
                        {
                            BackgroundColor = SkinStyle.Current.White20Transparent,
                            Width = Application.GetRealWidth(3),
                            X = btnClose.Right
                        };
                        bottomPanel.AddChidren(btnSpace);
                        //save button
                        Button btnSave = new Button()
                        {
                            Width = Application.GetRealWidth(322),
                            X = btnSpace.Right,
                            TextID = R.MyInternationalizationString.SAVE,
                            BackgroundColor = SkinStyle.Current.MainColor,
                            TextColor = SkinStyle.Current.TextColor1
                        };
                        bottomPanel.AddChidren(btnSave);
                        // Save persists only what changed: the delays into the room file and the
                        // RGB into the equipment record. It then closes the dialog in either case.
                        btnSave.MouseUpEventHandler += (sender3, e3) =>
                        {
                            // When neither delay differs from the light's stored values, the room
                            // file is not rewritten.
                            if (rgbLight.CustomDelayTimeOpen != delayTimeOn || rgbLight.CustomDelayTimeClose != delayTimeOff)
                            {
                                // Each key is built from subnet, device and loop, then gets a
                                // suffix. For subnet 1, device 12, loop 3 the keys are
                                // "1_12_3Open" and "1_12_3Close".
                                string lightSingleID = rgbLight.SubnetID + "_" + rgbLight.DeviceID + "_" + rgbLight.LoopID;
                                rgbLight.CustomDelayTimeOpen = delayTimeOn;
                                rgbLight.CustomDelayTimeClose = delayTimeOff;
                                // Each key is updated in place if present and added otherwise, so
                                // a light never gets duplicate entries.
                                if (room.DelayTime.ContainsKey(lightSingleID + "Open"))
                                {
                                    room.DelayTime[lightSingleID + "Open"] = delayTimeOn;
                                }
                                else
                                {
                                    room.DelayTime.Add(lightSingleID + "Open", delayTimeOn);
                                }
                                if (room.DelayTime.ContainsKey(lightSingleID + "Close"))
                                {
                                    room.DelayTime[lightSingleID + "Close"] = delayTimeOff;
                                }
                                else
                                {
                                    room.DelayTime.Add(lightSingleID + "Close", delayTimeOff);
                                }
                                // The room is saved under "Room_" followed by the room's name.
                                room.Save(nameof(Room) + "_" + room.Name);
                            }

                            // Comparing the frame's RGB bytes with the light's stored status skips
                            // the equipment file write when the colour was not changed.
                            if (lightLigicBytes[6] != rgbLight.RStatus || lightLigicBytes[7] != rgbLight.GStatus || lightLigicBytes[8] != rgbLight.BStatus)
                            {
                                rgbLight.RStatus = lightLigicBytes[6];
                                rgbLight.GStatus = lightLigicBytes[7];
                                rgbLight.BStatus = lightLigicBytes[8];
                                // The equipment record is saved under the loop ID as a string, for
                                // example "3".
                                FileUtils.SaveEquipmentMessage(rgbLight, rgbLight.LoopID + "");
                            }
                            // Close runs after both saves, so a Save with no changes just closes
                            // the dialog.
                            dialogSetLoopColor.Close();
                        };
                        // Nothing is shown until every control and handler above is in place.
                        dialogSetLoopColor.Show();
                    });

                }
                catch
                {
                    // An exception on the worker, including a failed read, ends the task silently
                    // without opening the dialog. The finally block still runs.
                    return;
                }
                finally
                {
                    // This runs on every exit path, so the loading indicator started at the top is
                    // always hidden.
                    Application.RunOnMainThread(() => {
                        MainPage.Loading.Hide();
                    });
                }

            });
        }

        //Light RGB Switch
        public void AddLightLogicSwitch(LightLogic rgbLight, Button tempSwitch)
        {
            // The RGB on/off toggle changes only brightness, so the light keeps its colour.
            tempSwitch.MouseUpEventHandler += (sender3, e3) =>
            {
                // The selection is flipped before the worker starts, so the worker reads the new
                // state.
                tempSwitch.IsSelected = !tempSwitch.IsSelected;
                Task.Factory.StartNew(() =>
                {
                    // The current frame is read first so the colour bytes are sent back as they
                    // are and only byte 1 changes.
                    byte[] lightBytes = Control.ControlBytesSendHasReturn(Command.ReadLogicLoopColor, rgbLight.SubnetID, rgbLight.DeviceID, new byte[] { rgbLight.LoopID });
                    if (lightBytes == null)
                    {
                        // With no reply nothing is sent and CurrentBrightness is left unchanged,
                        // but the button stays flipped.
                        return;
                    }
                    // Selected means full brightness (100) and unselected means 0. Both the model
                    // and byte 1 are set to match.
                    if (tempSwitch.IsSelected)
                    {
                        rgbLight.CurrentBrightness = 100;
                        lightBytes[1] = 100;
                    }
                    else
                    {
                        rgbLight.CurrentBrightness = 0;
                        lightBytes[1] = 0;
                    }
                    // The whole frame read from the device goes back with only the brightness byte
                    // replaced.
                    Control.ControlBytesSend(Command.SetLogicLoopColor, rgbLight.SubnetID, rgbLight.DeviceID, lightBytes);
                });
            };
        }

        //Light Switch Common
        public void AddLight(LightSwitch switchLight, Button tempSwitch)
        {
            // A plain light toggles between 100 and 0. The model's CurrentBrightness is set before
            // the frame goes out.
            tempSwitch.MouseUpEventHandler += (sender3, e3) =>
            {
                tempSwitch.IsSelected = !tempSwitch.IsSelected;
                if (tempSwitch.IsSelected)
                {
                    switchLight.CurrentBrightness = 100;
                    // The payload is the loop ID, the level and two zero bytes, and
                    // SendCount.Three is passed with it.
                    Control.ControlBytesSend(Command.SetSingleLight, switchLight.SubnetID, switchLight.DeviceID, new byte[] { switchLight.LoopID, 100, 0, 0 }, SendCount.Three);
                }
                else
                {
                    switchLight.CurrentBrightness = 0;
                    // The off frame differs from the on frame only in the level byte, 0 instead of
                    // 100.
                    Control.ControlBytesSend(Command.SetSingleLight, switchLight.SubnetID, switchLight.DeviceID, new byte[] { switchLight.LoopID, 0, 0, 0 }, SendCount.Three);
                }
            };
        }

        //Curtain Rod
        public void AddCurtain(CurtainModel curtain, Button tempSwitch)
        {
            //Switch
            tempSwitch.MouseUpEventHandler += (sender, e) =>
            {
                // Two MouseUp handlers are attached to the same button. They run in the order they
                // were added: this one opens the curtain page, and the next one toggles the button
                // and sends the command.
                var curtainPage = new UserCurtainPage(curtain, room);
                if (roomFilePath == Room.FavoriteRoom)
                {
                    // The page is added to the favourite view when the room is the favourite room,
                    // and to the room view otherwise.
                    UserMiddle.FavoritePageView.AddChidren(curtainPage);
                }
                else
                {
                    UserMiddle.RoomPageView.AddChidren(curtainPage);
                }
                // The page's content is built after it is added to a view and before that view
                // switches to it.
                curtainPage.showCurtainsRoom();
                if (roomFilePath == Room.FavoriteRoom)
                {
                    // The favourite view switches to index 1 and the room view to index 2.
                    UserMiddle.FavoritePageView.PageIndex = 1;
                }
                else
                {
                    UserMiddle.RoomPageView.PageIndex = 2;
                }
            };
            tempSwitch.MouseUpEventHandler += (sender3, e3) =>
            {
                // Selected sends 0x01 and unselected sends 0x02 after the loop ID, with
                // SendCount.Three.
                tempSwitch.IsSelected = !tempSwitch.IsSelected;
                if (tempSwitch.IsSelected)
                {
                    Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtain.SubnetID, curtain.DeviceID, new byte[] { curtain.LoopID, 0x01 }, SendCount.Three);
                }
                else
                {
                    Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtain.SubnetID, curtain.DeviceID, new byte[] { curtain.LoopID, 0x02 }, SendCount.Three);
                }
            };
        }

        //Curtain Trietex
        public void AddCurtain(CurtainTrietex curtain, Button tempSwitch)
        {
            //Switch
            tempSwitch.MouseUpEventHandler += (sender, e) =>
            {
                // Same two-handler flow as the other curtain overloads: open the curtain page,
                // then toggle and send.
                var curtainPage = new UserCurtainPage(curtain, room);
                if (roomFilePath == Room.FavoriteRoom)
                {
                    UserMiddle.FavoritePageView.AddChidren(curtainPage);
                }
                else
                {
                    UserMiddle.RoomPageView.AddChidren(curtainPage);
                }
                curtainPage.showCurtainsRoom();
                if (roomFilePath == Room.FavoriteRoom)
                {
                    UserMiddle.FavoritePageView.PageIndex = 1;
                }
                else
                {
                    UserMiddle.RoomPageView.PageIndex = 2;
                }
            };
            // Selected sends 0x01 and unselected sends 0x02 for this curtain type too.
            tempSwitch.MouseUpEventHandler += (sender3, e3) =>
            {
                tempSwitch.IsSelected = !tempSwitch.IsSelected;
                if (tempSwitch.IsSelected)
                {
                    Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtain.SubnetID, curtain.DeviceID, new byte[] { curtain.LoopID, 0x01 }, SendCount.Three);
                }
                else
                {
                    Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtain.SubnetID, curtain.DeviceID, new byte[] { curtain.LoopID, 0x02 }, SendCount.Three);
                }
            };
        }

        //Curtain Rooler
        public void AddCurtain(CurtainRoller curtain, Button tempSwitch)
        {
            //Switch
            tempSwitch.MouseUpEventHandler += (sender, e) =>
            {
                // Same page-then-command flow for roller curtains.
                var curtainPage = new UserCurtainPage(curtain, room);
                if (roomFilePath == Room.FavoriteRoom)
                {
                    UserMiddle.FavoritePageView.AddChidren(curtainPage);
                }
                else
                {
                    UserMiddle.RoomPageView.AddChidren(curtainPage);
                }
                curtainPage.showCurtainsRoom();
                if (roomFilePath == Room.FavoriteRoom)
                {
                    UserMiddle.FavoritePageView.PageIndex = 1;
                }
                else
                {
                    UserMiddle.RoomPageView.PageIndex = 2;
                }
            };
            // The toggle sends the same 0x01 or 0x02 values as the other curtain types.
            tempSwitch.MouseUpEventHandler += (sender3, e3) =>
            {
                tempSwitch.IsSelected = !tempSwitch.IsSelected;
                if (tempSwitch.IsSelected)
                {
                    Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtain.SubnetID, curtain.DeviceID, new byte[] { curtain.LoopID, 0x01 }, SendCount.Three);
                }
                else
                {
                    Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtain.SubnetID, curtain.DeviceID, new byte[] { curtain.LoopID, 0x02 }, SendCount.Three);
                }
            };
        }

        //InfraredTV
        public void AddInfraredTV(InfraredMode infraredTV, Button tempSwitch)
        {
            tempSwitch.MouseUpEventHandler += (sender, e) =>
            {
                // The TV page receives the tapped button through ShowUserTV. No command is sent
                // from here.
                var tvPage = new UserTVFrameLayout(infraredTV);
                if (roomFilePath == Room.FavoriteRoom)
                {
                    UserMiddle.FavoritePageView.AddChidren(tvPage);
                }
                else
                {
                    UserMiddle.RoomPageView.AddChidren(tvPage);
                }
                // The page is filled after it is added to a view and before that view switches to
                // it.
                tvPage.ShowUserTV(tempSwitch);
                if (roomFilePath == Room.FavoriteRoom)
                {
                    UserMiddle.FavoritePageView.PageIndex = 1;
                }
                else
                {
                    UserMiddle.RoomPageView.PageIndex = 2;
                }
            };
        }

        //IO DO
        public void AddIO(UniversalDevice udDevice, ViewGroup DeviceRowView, Button tempSwitch)
        {
            // Tapping the row sends the first byte of SendBytes followed by 0xFF, whatever the
            // ActionType is.
            DeviceRowView.MouseUpEventHandler += (sender3, e3) =>
            {
                // Both handlers act only when UniversalType equals 0xE01C; for any other type,
                // taps do nothing.
                if (udDevice.UniversalType == 0xE01C)
                {
                    Control.ControlBytesSend(Command.SetCommonSwitch, udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], 0xFF });
                }
            };

            // The switch maps ActionType to the second byte: 0 sends 0xFF, 1 and 2 both send 0x00,
            // and any other value sends nothing.
            tempSwitch.MouseUpEventHandler += (sender3, e3) =>
            {
                if (udDevice.UniversalType == 0xE01C)
                {
                    if (udDevice.ActionType == 0)
                    {
                        Control.ControlBytesSend(Command.SetCommonSwitch, udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], 0xFF });
                    }
                    else if (udDevice.ActionType == 1)
                    {
                        Control.ControlBytesSend(Command.SetCommonSwitch, udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], 0x00 });
                    }
                    else if (udDevice.ActionType == 2)
                    {

                        Control.ControlBytesSend(Command.SetCommonSwitch, udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], 0x00 });
                    }
                }
            };
        }

        //Gateway
        public void AddGateWay(ViewGroup DeviceRowView, Button tempON, Button tempSwitch)
        {
            // The gateway tap is only visual: it highlights the row and the ON button for half a
            // second and sends no command.
            tempSwitch.MouseUpEventHandler += (sender, e) =>
            {
                Task.Factory.StartNew(() =>
                {
                    Application.RunOnMainThread(() =>
                    {
                        DeviceRowView.BorderColor = SkinStyle.Current.SelectedColor;
                        tempON.BorderColor = SkinStyle.Current.SelectedColor;
                    });
                    // The 500 ms wait runs on the worker task, so the UI stays responsive while
                    // the highlight shows.
                    Thread.Sleep(500);
                    Application.RunOnMainThread(() =>
                    {
                        DeviceRowView.BorderColor = SkinStyle.Current.Transparent;
                        // The row's border goes back to transparent, and the ON button's border to
                        // the skin's normal border colour.
                        tempON.BorderColor = SkinStyle.Current.BorderColor;
                    });
                });
            };
        }

        //mLightDoorLock
        public void AddmLightDoorLock(LightDoorLock mLightDoorLock, Button tempSwitch)
        {
            tempSwitch.MouseUpEventHandler += (sender, e) =>
            {
                // Same page flow as the curtains: add to the favourite or room view, fill the
                // page, then switch to index 1 or 2.
                var DoorLockRelayPage = new DoorLockRelayPage(mLightDoorLock);
                if (roomFilePath == Room.FavoriteRoom)
                {
                    UserMiddle.FavoritePageView.AddChidren(DoorLockRelayPage);
                }
                else
                {
                    UserMiddle.RoomPageView.AddChidren(DoorLockRelayPage);
                }
                DoorLockRelayPage.showmLightDoorLocksRoom();
                if (roomFilePath == Room.FavoriteRoom)
                {
                    UserMiddle.FavoritePageView.PageIndex = 1;
                }
                else
                {
                    UserMiddle.RoomPageView.PageIndex = 2;
                }
            };
        }

        public void AddSensorCO2(SensorCO2 udDevice, ViewGroup DeviceRowView)
        {
            // Adds a value label under the row's name area and starts polling that never ends.
            // Each call starts one more loop, which keeps running as long as the process does.
            Button btnValues = new Button()
            {
                X = Application.GetRealWidth(130),
                Width = Application.GetRealWidth(130),
                Height = Application.GetRealHeight(40),
                TextAlignment = TextAlignment.CenterLeft,
                Y = Application.GetRealHeight(44),
                SelectedTextColor = SkinStyle.Current.SelectedColor,
                TextColor = SkinStyle.Current.TextColor,
                TextSize = 12
            };
            DeviceRowView.AddChidren(btnValues);
            // The name button gets a clone of the table loaded from "UserSensor.xml", not the
            // loaded instance itself.
            TextImageTable mTextImageTable1 = new TextImageTable("UserSensor.xml");
            Button buttonName1 = new Button()
            {
                Width = Application.GetRealWidth(256),
                X = Application.GetRealWidth(130),
                TextAlignment = TextAlignment.CenterLeft,
                Table = (TextImageTable)mTextImageTable1.Clone()
            };
            DeviceRowView.AddChidren(buttonName1);

            // Each pass sends a read for the sensor's class and loop, updates the label and
            // sleeps.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    // The reply is not used here. The label shows whatever CurrentCO2 holds when
                    // the UI update runs.
                    Control.ControlBytesSendHasReturn(
                                          Command.ReadDeviceLoopInfo,
                                          udDevice.SubnetID, udDevice.DeviceID,
                                          new byte[] { udDevice.BigClass, udDevice.MinClass, udDevice.LoopID });

                    Application.RunOnMainThread(() =>
                    {
                        btnValues.Text = udDevice.CurrentCO2 + " ppm";
                    });
                    // The loop waits 60 seconds between reads.
                    Thread.Sleep(60000);
                }
            });
        }

        public void AddSensorHumidity(SensorHumidity shDevice, ViewGroup DeviceRowView)
        {

            // The humidity row uses the same layout and polling loop as the CO2 row, differing
            // only in the value shown.
            Button btnValues = new Button()
            {
                X = Application.GetRealWidth(130),
                Width = Application.GetRealWidth(130),
                Height = Application.GetRealHeight(40),
                TextAlignment = TextAlignment.CenterLeft,
                Y = Application.GetRealHeight(44),
                SelectedTextColor = SkinStyle.Current.SelectedColor,
                TextColor = SkinStyle.Current.TextColor,
                TextSize = 12
            };
            DeviceRowView.AddChidren(btnValues);
            TextImageTable mTextImageTable1 = new TextImageTable("UserSensor.xml");
            Button buttonName1 = new Button()
            {
                Width = Application.GetRealWidth(256),
                X = Application.GetRealWidth(130),
                TextAlignment = TextAlignment.CenterLeft,
                Table = (TextImageTable)mTextImageTable1.Clone()
            };
            DeviceRowView.AddChidren(buttonName1);

            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    // The reply is discarded; the label reads CurrentHumidity and appends "%".
                    Control.ControlBytesSendHasReturn(
                                          Command.ReadDeviceLoopInfo,
                                          shDevice.SubnetID, shDevice.DeviceID,
                                          new byte[] { shDevice.BigClass, shDevice.MinClass, shDevice.LoopID });

                    Application.RunOnMainThread(() =>
                    {
                        btnValues.Text = shDevice.CurrentHumidity + "%";
                    });
                    // The 60-second wait runs on the worker task, so the UI is not blocked.
                    Thread.Sleep(60000);
                }
            });
        }

        public void AddSensorTVOC(SensorTVOC shDevice, ViewGroup DeviceRowView)
        {

            // The TVOC row uses the same layout and polling loop as the other sensors.
            Button btnValues = new Button()
            {
                X = Application.GetRealWidth(130),
                Width = Application.GetRealWidth(130),
                Height = Application.GetRealHeight(40),
                TextAlignment = TextAlignment.CenterLeft,
                Y = Application.GetRealHeight(44),
                SelectedTextColor = SkinStyle.Current.SelectedColor,
                TextColor = SkinStyle.Current.TextColor,
                TextSize = 12
            };
            DeviceRowView.AddChidren(btnValues);
            TextImageTable mTextImageTable1 = new TextImageTable("UserSensor.xml");
            Button buttonName1 = new Button()
            {
                Width = Application.GetRealWidth(256),
                X = Application.GetRealWidth(130),
                TextAlignment = TextAlignment.CenterLeft,
                Table = (TextImageTable)mTextImageTable1.Clone()
            };
            DeviceRowView.AddChidren(buttonName1);

            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    // The reply is not used; the model's CurrentTVOC is read for the label.
                    Control.ControlBytesSendHasReturn(
                                          Command.ReadDeviceLoopInfo,
                                          shDevice.SubnetID, shDevice.DeviceID,
                                          new byte[] { shDevice.BigClass, shDevice.MinClass, shDevice.LoopID });

                    Application.RunOnMainThread(() =>
                    {
                        // Appending "" turns the value into text with no unit, unlike the CO2 and
                        // humidity labels.
                        btnValues.Text = shDevice.CurrentTVOC + "";
                    });
                    Thread.Sleep(60000);
                }
            });
        }
    }
}
