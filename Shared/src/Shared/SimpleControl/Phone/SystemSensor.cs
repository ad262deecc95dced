/*
 * Builds a phone page that shows one sensor's name and current reading, and lets the user rename
 * the sensor on the device. SystemSensorShow lays out a title bar and a rounded panel, picks the
 * panel heading from sensor.Type, and then calls ReadStatus, which fills in the reading.
 * ReadStatus sends a loop-info read to the device on a worker task. Back on the main thread, it
 * deserializes the sensor's saved JSON file and formats its current value. Renaming reads the same
 * loop-info block, overwrites its name bytes and writes it back, and saves the new name locally
 * only after the device accepts it.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// A FrameLayout that the caller fills by calling SystemSensorShow; the class has no fields, so
    /// all state lives in the widgets it creates and in the Sensor passed in.
    /// </summary>
    public class SystemSensor : FrameLayout
    {
        /// <summary>
        /// Fills btnContent with one sensor's reading. The device request runs on a thread-pool
        /// task so the UI does not wait on it. The shown value comes from the file at
        /// sensor.SavePath, deserialized into the class that matches sensor.Type. btnContent is
        /// only changed inside RunOnMainThread.
        /// </summary>
        private void ReadStatus(Sensor sensor, Button btnContent)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                // The device is addressed by SubnetID and DeviceID, and the payload is the three
                // bytes BigClass, MinClass and LoopID; the rename path in SystemSensorShow sends
                // the same request.
                byte[] v = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, sensor.SubnetID, sensor.DeviceID, new byte[] { sensor.BigClass, sensor.MinClass, sensor.LoopID });
                Application.RunOnMainThread(() =>
                {
                    // Each case reads and deserializes the saved file again, then writes one field
                    // to btnContent. A sensor type with no case here leaves btnContent at the "--"
                    // it was created with.
                    switch (sensor.Type)
                    {
                        case DeviceType.SensorLPG:
                            {
                                // The file bytes are decoded with CommonPage.MyEncodingUTF8 and
                                // must hold JSON for the matching class, because only the named
                                // current-value field is read from the result.
                                SensorLPG sensorLPG = JsonConvert.DeserializeObject<SensorLPG>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                // Numeric readings are shown as ToString plus a unit suffix; for
                                // example, a CurrentLPG of 120 shows "120 ppm", and a
                                // CurrentTemperature of 25 in the later case shows "25 °".
                                btnContent.Text = sensorLPG.CurrentLPG.ToString() + " ppm";
                                break;
                            }
                        case DeviceType.SensorCH4:
                            {
                                SensorCH4 sensorCH4 = JsonConvert.DeserializeObject<SensorCH4>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorCH4.CurrentCH4.ToString() + " ppm";
                                break;
                            }
                        case DeviceType.SensorCOH2:
                            {
                                SensorCOH2 sensorCOH2 = JsonConvert.DeserializeObject<SensorCOH2>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorCOH2.CurrentCOH2.ToString() + " ppm";
                                break;
                            }
                        case DeviceType.SensorSmoke:
                            {
                                SensorSmoke sensorSmoke = JsonConvert.DeserializeObject<SensorSmoke>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                // Smoke, mobile detection and vibration are shown as on/off text
                                // instead of a number: a value of 0 selects the Close string and
                                // any other value the Open string, so a status of 1 shows Open.
                                btnContent.TextID = sensorSmoke.CurrentStatus == 0 ? MyInternationalizationString.Close : MyInternationalizationString.Open;
                                break;
                            }
                        case DeviceType.SensorMobileDetection:
                            {
                                SenMobileDetection sensorMobileDetection = JsonConvert.DeserializeObject<SenMobileDetection>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.TextID = sensorMobileDetection.Status == 0 ? MyInternationalizationString.Close : MyInternationalizationString.Open;
                                break;
                            }
                        case DeviceType.SensorTemperature:
                            {
                                SensorTemperature sensorTemperature = JsonConvert.DeserializeObject<SensorTemperature>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorTemperature.CurrentTemperature.ToString() + " °";
                                break;
                            }
                        case DeviceType.SensorHumidity:
                            {
                                SensorHumidity sensorHumidity = JsonConvert.DeserializeObject<SensorHumidity>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorHumidity.CurrentHumidity.ToString() + " %";
                                break;
                            }
                        case DeviceType.SensorIllumination:
                            {
                                SensorIllumination sensorIllumination = JsonConvert.DeserializeObject<SensorIllumination>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                // Illumination gets a percent suffix, the same as humidity above.
                                btnContent.Text = sensorIllumination.CurrentIllumination.ToString() + " %";
                                break;
                            }
                        case DeviceType.SensorTVOC:
                            {
                                SensorTVOC sensorTVOC = JsonConvert.DeserializeObject<SensorTVOC>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorTVOC.CurrentTVOC.ToString() + " mg/m3";
                                break;
                            }
                        case DeviceType.SensorPM25:
                            {
                                SensorPM25 sensorPM25 = JsonConvert.DeserializeObject<SensorPM25>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                // The PM25 case, and the wind speed, wind pressure, liquid flow,
                                // liquid pressure, liquid depth and rainfall cases below, show the
                                // bare value with no unit suffix.
                                btnContent.Text = sensorPM25.CurrentPM25.ToString();
                                break;
                            }
                        case DeviceType.SensorCO2:
                            {
                                SensorCO2 sensorCO2 = JsonConvert.DeserializeObject<SensorCO2>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorCO2.CurrentCO2.ToString() + " ppm";
                                break;
                            }
                        case DeviceType.SensorWindSpeed:
                            {
                                SensorWindSpeed sensorWindSpeed = JsonConvert.DeserializeObject<SensorWindSpeed>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorWindSpeed.CurrentWindSpeed.ToString();
                                break;
                            }
                        case DeviceType.SensorWindPressure:
                            {
                                SensorWindPressure sensorWindPressure = JsonConvert.DeserializeObject<SensorWindPressure>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorWindPressure.CurrentWindPressure.ToString();
                                break;
                            }
                        case DeviceType.SensorLiquidFlow:
                            {
                                SensorLiquidFlow sensorLiquidFlow = JsonConvert.DeserializeObject<SensorLiquidFlow>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorLiquidFlow.CurrentLiquidFlow.ToString();
                                break;
                            }
                        case DeviceType.SensorLiquidPressure:
                            {
                                SensorLiquidPressure sensorLiquidPressure = JsonConvert.DeserializeObject<SensorLiquidPressure>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorLiquidPressure.CurrentLiquidPressure.ToString();
                                break;
                            }
                        case DeviceType.SensorLiquidDepth:
                            {
                                SensorLiquidDepth sensorLiquidDepth = JsonConvert.DeserializeObject<SensorLiquidDepth>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorLiquidDepth.CurrentLiquidDepth.ToString();
                                break;
                            }
                        case DeviceType.SensorRainfall:
                            {
                                SensorRainfall sensorRainfall = JsonConvert.DeserializeObject<SensorRainfall>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorRainfall.CurrentRainfall.ToString();
                                break;
                            }
                        case DeviceType.SensorWeight:
                            {
                                SensorWeight sensorWeight = JsonConvert.DeserializeObject<SensorWeight>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorWeight.CurrentWeight.ToString() + " KG";
                                break;
                            }
                        case DeviceType.SensorHeightLength:
                            {
                                SensorHeightLength sensorHeightLength = JsonConvert.DeserializeObject<SensorHeightLength>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorHeightLength.CurrentHeightLength.ToString() + " mm";
                                break;
                            }
                        case DeviceType.SensorVelocity:
                            {
                                SensorVelocity sensorVelocity = JsonConvert.DeserializeObject<SensorVelocity>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorVelocity.CurrentVelocity.ToString() + " m/s";
                                break;
                            }
                        case DeviceType.SensorVibration:
                            {
                                SensorVibration sensorVibration = JsonConvert.DeserializeObject<SensorVibration>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                // Same 0 → Close, otherwise → Open mapping as the smoke and mobile
                                // detection cases.
                                btnContent.TextID = sensorVibration.CurrentVibration == 0 ? MyInternationalizationString.Close : MyInternationalizationString.Open;
                                break;
                            }
                        case DeviceType.SensorVoltage:
                            {
                                SensorVoltage sensorVoltage = JsonConvert.DeserializeObject<SensorVoltage>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorVoltage.CurrentVoltage.ToString() + " V";
                                break;
                            }
                        case DeviceType.SensorCurrent:
                            {
                                SensorCurrent sensorCurrent = JsonConvert.DeserializeObject<SensorCurrent>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorCurrent.CurrentCurrent.ToString() + " A";
                                break;
                            }
                        case DeviceType.SensorPower:
                            {
                                SensorPower sensorPower = JsonConvert.DeserializeObject<SensorPower>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(sensor.SavePath)));
                                btnContent.Text = sensorPower.CurrentPower.ToString() + " W";
                                break;
                            }
                    }
                });
            });
        }

        /// <summary>
        /// Builds the whole page into this layout. It adds children without clearing the existing
        /// ones, so a second call on the same instance would stack a second copy of the page. The
        /// order matters: btnContent has to be created before ReadStatus runs at the end, because
        /// ReadStatus writes into it.
        /// </summary>
        public void SystemSensorShow(Sensor sensor, Common common)
        {
            //标题
            RowLayout titleBar = new RowLayout { Height = Application.GetRealHeight(100), BackgroundColor = SkinStyle.Current.MainColor };
            // The title bar is 100 scaled units tall, and the body below starts at Y 100 so the
            // two do not overlap.
            this.AddChidren(titleBar);

            Button btnBack = new Button { Height = Application.GetRealHeight(90), Width = Application.GetRealWidth(85), UnSelectedImagePath = "Item/Back.png", SelectedImagePath = "Item/BackSelected.png", Gravity = Gravity.Left };
            // Going back assumes this view's direct parent is a PageLayout; lowering PageIndex by
            // one shows the page before this one.
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                PageLayout page = this.Parent as PageLayout;
                page.PageIndex--;
            };
            titleBar.AddChidren(btnBack);

            // The sensor name sits in a disabled EditText. The editor button enables it for typing
            // and disables it again when the name is saved.
            EditText textButton = new EditText { X = btnBack.Right + Application.GetRealWidth(30), Height = Application.GetRealHeight(50), Width = Application.GetRealWidth(400), Text = sensor.Name, TextAlignment = TextAlignment.Left, Gravity = Gravity.Left, BackgroundColor = SkinStyle.Current.Transparent, SelectedBackgroundColor = SkinStyle.Current.SubtitleView, Enable = false, TextColor = SkinStyle.Current.TextColor1 };
            titleBar.AddChidren(textButton);

            Button btnEditor = new Button { X = Application.GetRealWidth(520), Height = Application.GetRealHeight(90), Width = Application.GetRealWidth(70), UnSelectedImagePath = "Item/Editor.png", SelectedImagePath = "Item/EditorSelected.png", Gravity = Gravity.Left };
            titleBar.AddChidren(btnEditor);
            // The editor button works as a two-state toggle. When it is not selected, a tap
            // selects it and enables the name field. When it is selected, a tap saves the name:
            // editing is switched off at once and the new name is sent to the device on a worker
            // task.
            btnEditor.MouseUpEventHandler += (sender, e) =>
            {
                if (btnEditor.IsSelected)
                {
                    MainPage.Loading.Start();
                    // The trimmed text is captured and encoded with CommonPage.MyEncodingGB2312 at
                    // tap time, before the field is disabled; these bytes are what gets written to
                    // the device.
                    byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(textButton.Text.Trim());
                    // Clearing the selection returns the toggle to its first state whatever the
                    // outcome, so the next tap enables editing again even after a failed save.
                    btnEditor.IsSelected = textButton.IsSelected = textButton.Enable = false;
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        // The current loop-info block is read first, so the write-back changes
                        // only the name bytes and sends every other byte back as the device
                        // reported it. A null reply is treated as the device being offline:
                        // loading is hidden, an alert is shown, and nothing is written.
                        byte[] readValue = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, sensor.SubnetID, sensor.DeviceID, new byte[] { sensor.BigClass, sensor.MinClass, sensor.LoopID });
                        if (readValue == null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                MainPage.Loading.Hide();
                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                            });
                            return;
                        }
                        // The name goes into a fixed 20-byte field. Bytes after the encoded name
                        // stay zero, and a name longer than 20 bytes is cut at 20. For example, a
                        // 4-byte name fills bytes 0–3, and bytes 4–19 are zero.
                        byte[] toSendBytes = new byte[20];
                        Array.Copy(remakeBytes, 0, toSendBytes, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                        // The 20-byte field overwrites readValue bytes 3 through 22, and bytes 0–2
                        // of the reply are kept. readValue must therefore be at least 23 bytes
                        // long, or Array.Copy throws. With the 4-byte example, readValue[3..6]
                        // hold the name and readValue[7..22] become zero.
                        Array.Copy(toSendBytes, 0, readValue, 3, 20 < toSendBytes.Length ? 20 : toSendBytes.Length);
                        // The modified block is written back with SetDeviceLoopInfo, and any
                        // non-null reply counts as success.
                        if (Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, sensor.SubnetID,
                        sensor.DeviceID, readValue) != null)
                        {
                            // sensor.Name is updated and the sensor is saved under its LoopID only
                            // after the device accepts the write. A failed write therefore leaves
                            // the stored name unchanged, while the text field keeps the typed
                            // name.
                            Application.RunOnMainThread(() =>
                            {
                                sensor.Name = textButton.Text.Trim();
                                Shared.IO.FileUtils.SaveEquipmentMessage(sensor, sensor.LoopID.ToString());
                                MainPage.Loading.Hide();
                            });
                        }
                        else
                        {
                            // The write got no reply, so the same offline alert as the failed read
                            // is shown before loading is hidden.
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
                    btnEditor.IsSelected = textButton.IsSelected = textButton.Enable = true;
                }
            };

            FrameLayout bodyFrameLayout = new FrameLayout { Y = Application.GetRealHeight(100), Height = Application.GetRealHeight(700) };
            this.AddChidren(bodyFrameLayout);

            // The centered panel is 300 by 200 scaled units. Its corner radius of 100 is half the
            // height, so the short sides become full semicircles; all of these values use
            // GetMinRealAverage, so the shape keeps its proportions on any screen.
            FrameLayout FrameLayoutMain = new FrameLayout { Gravity = Gravity.Center, Y = Application.GetRealHeight(80), Width = Application.GetMinRealAverage(300), Height = Application.GetMinRealAverage(200), BorderWidth = (uint)Application.GetMinRealAverage(3), BorderColor = SkinStyle.Current.TextColor1, Radius = (uint)Application.GetMinRealAverage(100) };
            bodyFrameLayout.AddChidren(FrameLayoutMain);

            Button btnTitle = new Button { Y = Application.GetMinRealAverage(20), Width = Application.GetMinRealAverage(300), Height = Application.GetMinRealAverage(80), TextAlignment = TextAlignment.Center, TextColor = SkinStyle.Current.TextColor1 };
            FrameLayoutMain.AddChidren(btnTitle);

            // The reading starts as "--" and stays so until ReadStatus writes a value; it also
            // stays for sensor types that ReadStatus has no case for.
            Button btnContent = new Button { Y = btnTitle.Bottom, Width = Application.GetMinRealAverage(300), Height = Application.GetMinRealAverage(80), TextAlignment = TextAlignment.Center, TextColor = SkinStyle.Current.TextColor1 ,Text="--"};
            FrameLayoutMain.AddChidren(btnContent);

            // Picks the panel heading from sensor.Type, using the same set of types that
            // ReadStatus handles; an unmatched type falls to default and sets no heading.
            switch (sensor.Type)
            {
                case DeviceType.SensorLPG: btnTitle.TextID = MyInternationalizationString.SensorLPG; break;
                case DeviceType.SensorCH4: btnTitle.TextID = MyInternationalizationString.SensorCH4; break;
                case DeviceType.SensorCOH2: btnTitle.TextID = MyInternationalizationString.SensorCOH2; break;
                case DeviceType.SensorSmoke: btnTitle.TextID = MyInternationalizationString.SensorSmoke; break;
                case DeviceType.SensorMobileDetection: btnTitle.TextID = MyInternationalizationString.SensorMobileDetection; break;
                case DeviceType.SensorTemperature: btnTitle.TextID = MyInternationalizationString.SensorTemperature; break;
                case DeviceType.SensorHumidity: btnTitle.TextID = MyInternationalizationString.SensorHumidity; break;
                case DeviceType.SensorIllumination: btnTitle.TextID = MyInternationalizationString.SensorIllumination; break;
                case DeviceType.SensorTVOC: btnTitle.TextID = MyInternationalizationString.SensorTVOC; break;
                case DeviceType.SensorPM25: btnTitle.TextID = MyInternationalizationString.SensorPM25; break;
                case DeviceType.SensorCO2: btnTitle.TextID = MyInternationalizationString.SensorCO2; break;
                case DeviceType.SensorWindSpeed: btnTitle.TextID = MyInternationalizationString.SensorWindSpeed; break;
                case DeviceType.SensorWindPressure: btnTitle.TextID = MyInternationalizationString.SensorWindPressure; break;
                case DeviceType.SensorLiquidFlow: btnTitle.TextID = MyInternationalizationString.SensorLiquidFlow; break;
                case DeviceType.SensorLiquidPressure: btnTitle.TextID = MyInternationalizationString.SensorLiquidPressure; break;
                case DeviceType.SensorLiquidDepth: btnTitle.TextID = MyInternationalizationString.SensorLiquidDepth; break;
                case DeviceType.SensorRainfall: btnTitle.TextID = MyInternationalizationString.SensorRainfall; break;
                case DeviceType.SensorWeight: btnTitle.TextID = MyInternationalizationString.SensorWeight; break;
                case DeviceType.SensorHeightLength: btnTitle.TextID = MyInternationalizationString.SensorHeightLength; break;
                case DeviceType.SensorVelocity: btnTitle.TextID = MyInternationalizationString.SensorVelocity; break;
                case DeviceType.SensorVibration: btnTitle.TextID = MyInternationalizationString.SensorVibration; break;
                case DeviceType.SensorVoltage: btnTitle.TextID = MyInternationalizationString.SensorVoltage; break;
                case DeviceType.SensorCurrent: btnTitle.TextID = MyInternationalizationString.SensorCurrent; break;
                case DeviceType.SensorPower: btnTitle.TextID = MyInternationalizationString.SensorPower; break;
                default: break;
            }
            // Called last, once btnContent is in the panel; the reading arrives later from the
            // background task.
            ReadStatus(sensor, btnContent);

        }
    }
}
