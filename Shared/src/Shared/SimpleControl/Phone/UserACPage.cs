/*
 * Shows a control page for one air conditioner and keeps it in step with both the user's taps and
 * the device's reports. The constructor records the AC and room, makes the instance the static
 * curView, picks the unit suffix and may queue background status reads. showRoomAC then builds the
 * buttons and wires their handlers, so it has to run before the static updaters touch any button.
 * Each handler edits the AC model, repaints through UpdateStatus, and sends one command once taps
 * have paused for 0.8 seconds. The static Update* methods apply device reports to curView, except
 * within 0.8 seconds of a tap, which moves the shared controlTime.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Shared.IO;
using Shared.SimpleControl.R;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone;
using Newtonsoft.Json;
using ZXing.Mobile;
using ZXing;
using ZXing.Common;



namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// A page-sized layout bound to one AC and its room. The static updaters can reach only one
    /// instance at a time: the one most recently constructed, until its back button clears it.
    /// </summary>
    public class UserACPage : FrameLayout
    {
        /// <summary>
        /// Target of every static updater. Each constructor sets it, so a newer page replaces an
        /// older one, and the back button sets it to null. Every updater returns early while it is
        /// null.
        /// </summary>
        static UserACPage curView;
        FrameLayout acBodyView;
        /// <summary>
        /// The device model this page edits in place. Handlers change its fields before sending,
        /// senders read them after their wait, and UpdateStatus compares incoming models with it by
        /// reference.
        /// </summary>
        AC ac;
        Room room;
        /// <summary>
        /// Time of the latest tap on any control of the page. Because it is static, every page
        /// instance shares it. Senders wait until it is 0.8 seconds old, and the updaters drop
        /// device reports that arrive sooner, so the values the user just picked are not
        /// overwritten on screen.
        /// </summary>
        private static DateTime controlTime = DateTime.MinValue;
        /// <summary>
        /// Unit suffix appended to temperature texts. It is static, so the latest constructor or
        /// UpdateACTempType reply decides it for all pages. A mode value of 0 selects °C and any
        /// other value selects °F.
        /// </summary>
        private static string TempTypeString = "°C";
        /// <summary>
        /// Only stores state and starts the reads; showRoomAC creates the visible controls later,
        /// and the caller has to invoke it before the page can be used.
        /// </summary>
        public UserACPage(AC ac, Room room)
        {
            this.ac = ac;
            this.room = room;

            curView = this;
            acM = new ACMethod();
            this.BackgroundColor = SkinStyle.Current.MainColor;

            if (ac.TemperatureMode == 0)
            {
                TempTypeString = "°C";
            }
            else
            {
                TempTypeString = "°F";
            }

            // Returns at once. readStatus only queues its requests on a background task, and it
            // sends nothing when the stored status is still recent.
            readStatus(ac);

        }
        //更新室内温度
        public static void UpdateIndoorTemp(string updateFalg, byte indoorTemp)
        {
            // Unlike the other updaters, this one does all its filtering inside the main-thread
            // callback, so curView is checked at the moment the text is written. It ignores a
            // report when no page is open, when updateFalg names another loop, or when a tap
            // happened less than 0.8 seconds ago.
            Application.RunOnMainThread(() =>
            {
                if (curView == null)
                {
                    return;
                }
                if (curView.ac.CommonLoopID != updateFalg)
                {
                    return;
                }
                if (controlTime.AddSeconds(0.8) > DateTime.Now)
                {
                    return;
                }
                try
                {
                    //室内温度
                    if (curView.ac.TemperatureMode == 1)
                    {
                        // The Fahrenheit text comes from the stored IndoorTemperature through
                        // integer arithmetic, which truncates. 25 gives 225/5 + 32 = 77, and 23
                        // gives 207/5 = 41, plus 32 = 73 instead of 73.4. The Celsius branch
                        // prints the reported indoorTemp unchanged.
                        int c = curView.ac.IndoorTemperature * 9 / 5 + 32;
                        curView.btnInterior.Text = c.ToString() + "°F";

                    }
                    else
                    {
                        curView.btnInterior.Text = indoorTemp.ToString() + "°C";
                    }
                }
                catch (Exception ex)
                {
                    // An exception is written to the log and this report is skipped; the next
                    // report tries again.
                    Utlis.WriteLine(ex.ToString());
                }
            });
        }
        //更新工作温度

        public static void UpdateWorkingTemp(string updateFalg, byte workingTemp)
        {
            // The filters run on the calling thread, and only the write is posted to the main
            // thread. The reported value is shown with the current unit suffix. It is also stored
            // as SetTemperature, so the next tap on - or + starts from it.
            if (curView == null)
            {
                return;
            }
            if (curView.ac.CommonLoopID != updateFalg)
            {
                return;
            }
            if (controlTime.AddSeconds(0.8) > DateTime.Now)
            {
                return;
            }
            Application.RunOnMainThread(() =>
            {
                curView.btnSetTemperature.Text = workingTemp.ToString() + TempTypeString;
                curView.ac.SetTemperature = workingTemp;

            });
        }
        //开关机
        public static void UpdatePower(string updateFalg, byte power)
        {
            // Applies the same three filters as the other updaters. Here the power value only
            // drives the buttons; it is not written into the AC model.
            if (curView == null)
            {
                return;
            }
            if (curView.ac.CommonLoopID != updateFalg)
            {
                return;
            }
            if (controlTime.AddSeconds(0.8) > DateTime.Now)
            {
                return;
            }

            Application.RunOnMainThread(() =>
            {
                // A value of 1 enables the six temperature, mode and wind arrows and selects the
                // switch; any other value disables them. The switch is never disabled, so the user
                // can still turn the unit back on.
                if (power == 1)
                {
                    curView.btnReduceTemperature.Enable = true;
                    curView.BtnAddTemperature.Enable = true;
                    curView.btnACModeLeft.Enable = true;
                    curView.btnACModeRight.Enable = true;
                    curView.btnACWindRight.Enable = true;
                    curView.btnACWindLeft.Enable = true;
                    curView.btnACSwitch.IsSelected = true;

                }
                else
                {
                    curView.btnACSwitch.IsSelected = false;
                    curView.btnReduceTemperature.Enable = false;
                    curView.BtnAddTemperature.Enable = false;
                    curView.btnACModeLeft.Enable = false;
                    curView.btnACModeRight.Enable = false;
                    curView.btnACWindRight.Enable = false;
                    curView.btnACWindLeft.Enable = false;
                    curView.btnACSwitch.IsSelected = false;


                }
                // Counts the powered units across every room with a non-empty name. It reads the
                // stored Power of each HVAC, ACInfrared, ACPanel or LongXiAC device and hands the
                // total to the device list's AC counter. The power argument above does not enter
                // this count; only the models' stored Power does.
                int onCount = 0;
                foreach (var item in Room.Lists)
                {
                    if (!string.IsNullOrEmpty(item.Name))
                    {
                        foreach (var commonitem in item.DeviceList)
                        {
                            if (commonitem.Type == DeviceType.HVAC
                                || commonitem.Type == DeviceType.ACInfrared || commonitem.Type == DeviceType.ACPanel || commonitem.Type == DeviceType.LongXiAC)
                            {
                                var ac = commonitem as AC;
                                if (ac.Power == 1)
                                {
                                    onCount++;
                                }
                            }
                        }
                    }
                }
                UserDeviceView.UpdataDeviceCountNumber(onCount, MyInternationalizationString.AC);
            });
        }
        /// <summary>
        /// Helper that turns mode and fan-speed codes into icons and texts. It is created in the
        /// constructor and used by the updaters and by UpdateStatus.
        /// </summary>
        ACMethod acM;
        //更新工作模式图标
        public static void UpdateSetMode(string updateFalg, byte setMode)
        {
            // After the usual no-page, loop and 0.8-second filters, acM chooses the icon and text
            // for the reported mode code.
            if (curView == null)
            {
                return;
            }
            if (curView.ac.CommonLoopID != updateFalg)
            {
                return;
            }
            if (controlTime.AddSeconds(0.8) > DateTime.Now)
            {
                return;
            }
            Application.RunOnMainThread(() =>
            {
                curView.acM.UpdataACHostModeIcon(setMode, curView.btnModeIcon, curView.btnModeText);
            });
        }
        //更新工作风速

        public static void UpdateSetFanSpeed(string updateFalg, byte setFanSpeed)
        {
            if (curView == null)
            {
                return;
            }
            if (curView.ac.CommonLoopID != updateFalg)
            {
                return;
            }
            if (controlTime.AddSeconds(0.8) > DateTime.Now)
            {
                return;
            }
            // Errors while drawing the fan icon are swallowed silently, whereas UpdateIndoorTemp
            // and UpdateStatus log theirs.
            Application.RunOnMainThread(() =>
            {
                try
                {
                    curView.acM.UpdataACHostWindIcon(setFanSpeed, curView.btnWindIcon, curView.btnWindModeText);
                }
                catch { }
            });
        }
        /// <summary>
        /// Static and independent of curView: it needs only the AC's address and loop. It sends
        /// nothing while LastUpdateTime is less than Common.Time minutes old, so a page reopened
        /// soon after a refresh sends no requests.
        /// </summary>
        static void readStatus(AC ac)
        {

            Task.Run(() =>
            {
                if (ac.LastUpdateTime.AddMinutes(Common.Time) <= DateTime.Now)
                {
                    if (ac.Type == DeviceType.ACPanel)
                    {
                        // A panel is queried key by key, using the same key numbers the handlers
                        // below write: 3 for power, 4, 7, 8 and 19 for the per-mode setpoints, 5
                        // for fan speed and 6 for mode. Each request carries the loop number
                        // twice. The unit type and the indoor temperature are then read with their
                        // own commands.
                        Control.ControlBytesSend(Command.ReadInstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[]{     
                                3,  
                                ac.LoopID, ac.LoopID });

                        Control.ControlBytesSend(Command.ReadInstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[] {     
                                4,   
                                ac.LoopID, ac.LoopID });

                        Control.ControlBytesSend(Command.ReadInstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[]{     
                                 5,   
                                ac.LoopID, ac.LoopID });

                        Control.ControlBytesSend(Command.ReadInstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[]{     
                                6,   
                                ac.LoopID, ac.LoopID });

                        Control.ControlBytesSend(Command.ReadInstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[]{     
                                 7,   
                                ac.LoopID, ac.LoopID });

                        Control.ControlBytesSend(Command.ReadInstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[]{     
                                 8,   
                                ac.LoopID, ac.LoopID });

                        Control.ControlBytesSend(Command.ReadInstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[]{     
                                 19,   
                                ac.LoopID, ac.LoopID });
                        //panel 切换摄氏度华氏度
                        Control.ControlBytesSend(Command.ReadPanelTempType, ac.SubnetID, ac.DeviceID, new byte[] { });


                        //室内温度
                        Control.ControlBytesSend(Command.ReadPanleTemp, ac.SubnetID, ac.DeviceID, new byte[]{ 
                                ac.LoopID});

                    }
                    // HVAC and ACInfrared units get a single combined mode read. ACDevice,
                    // CustomAC and LongXiAC units get no read from this method.
                    if (ac.Type == DeviceType.HVAC || ac.Type == DeviceType.ACInfrared)
                    {
                        Control.ControlBytesSendHasReturn(Command.ReadACMode, ac.SubnetID, ac.DeviceID, new byte[]{ 
                                ac.LoopID});
                    }
                }
            });
        }

        //更新状态
        public static void UpdateStatus(AC ac,bool selfUpdate=false)
        {
            // Repaints the whole page from an AC model. The handlers call it with selfUpdate true
            // so that each tap shows at once, and showRoomAC calls it for the first paint.
            Application.RunOnMainThread(() =>
            {
                if (curView == null)
                {
                    return;
                }
                // Reference comparison: only the very object this page was opened with is drawn,
                // and a separate object for the same device is ignored.
                if (curView.ac != ac)
                {
                    return;
                }
                // selfUpdate skips the 0.8-second window. Without it, a second tap within 0.8
                // seconds of the first would not repaint, because the first tap had already set
                // controlTime.
                if (controlTime.AddSeconds(0.8) > DateTime.Now&&!selfUpdate)
                {
                    return;
                }
                try
                {


                    if (ac.Power == 1)
                    {
                        //开关机
                        curView.btnACSwitch.IsSelected = true;
                        //室内温度

                        curView.btnInterior.Text = ac.IndoorTemperature.ToString() + TempTypeString;
                        // In Fahrenheit mode the Celsius-valued text set just above is overwritten
                        // with the truncated conversion; for example, 26 becomes 234/5 = 46, plus
                        // 32 = 78.
                        if (ac.TemperatureMode == 1)
                        {
                            int c = ac.IndoorTemperature * 9 / 5 + 32;
                            curView.btnInterior.Text = c.ToString() + TempTypeString;

                        }

                        //更新工作模式
                        curView.acM.UpdataACHostModeIcon(ac.SetMode, curView.btnModeIcon, curView.btnModeText);

                        //更新工作风速
                        curView.acM.UpdataACHostWindIcon(ac.SetFanSpeed, curView.btnWindIcon, curView.btnWindModeText);

                        //更新工作温度
                        curView.acM.UpdataACModeTemperature(ac,ac.SetMode, curView.btnSetTemperature, true);

                        // The arrows are enabled only after the icons and setpoint are drawn. The
                        // off branch below changes only the switch and the enable states, so mode,
                        // wind and setpoint keep whatever was last drawn.
                        curView.btnReduceTemperature.Enable = true;
                        curView.BtnAddTemperature.Enable = true;
                        curView.btnACModeLeft.Enable = true;
                        curView.btnACModeRight.Enable = true;
                        curView.btnACWindRight.Enable = true;
                        curView.btnACWindLeft.Enable = true;

                    }
                    else
                    {
                        curView.btnACSwitch.IsSelected = false;
                        curView.btnReduceTemperature.Enable = false;
                        curView.BtnAddTemperature.Enable = false;
                        curView.btnACModeLeft.Enable = false;
                        curView.btnACModeRight.Enable = false;
                        curView.btnACWindRight.Enable = false;
                        curView.btnACWindLeft.Enable = false;


                    }
                }
                catch (Exception ex)
                {
                    Utlis.WriteLine(ex.ToString());
                }
            });
        }
        /// <summary>
        /// Asks the device for its unit setting on a worker task and handles the reply there.
        /// showRoomAC calls it for every device type. A null or empty reply leaves both the page
        /// and the model unchanged.
        /// </summary>
        public void UpdateACTempType()
        {
            Task.Factory.StartNew(() =>
            {
                byte[] bts = Control.ControlBytesSendHasReturn(Command.ReadPanelTempType, ac.SubnetID, ac.DeviceID, new byte[] { });
                if (bts != null)
                {
                    try
                    {
                        if (bts.Length > 0)
                        {
                            // 0 selects Celsius and any other byte selects Fahrenheit. Only the
                            // indoor value is converted; SetTemperature is shown as stored, with
                            // the new suffix. The buttons and TempTypeString change inside the
                            // posted callback, so they can update after the model and the file
                            // below.
                            if (bts[0] == 0)
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    btnInterior.Text = ac.IndoorTemperature.ToString() + "°C";
                                    btnSetTemperature.Text = ac.SetTemperature.ToString() + "°C";
                                    TempTypeString = "°C";
                                });
                            }
                            else
                            {

                                // Computed on the worker task from the model before posting; for
                                // example, 20 gives 180/5 = 36, plus 32 = 68.
                                int c = ac.IndoorTemperature * 9 / 5 + 32;
                                Application.RunOnMainThread(() =>
                                {
                                    btnInterior.Text = c.ToString() + "°F";
                                    btnSetTemperature.Text = ac.SetTemperature.ToString() + "°F";
                                    TempTypeString = "°F";
                                });

                            }
                            // The reply byte becomes the model's TemperatureMode, which the
                            // constructor and the + handler read. The AC is then saved under its
                            // loop number.
                            ac.TemperatureMode = bts[0];

                            FileUtils.SaveEquipmentMessage(ac, ac.LoopID.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        Utlis.WriteLine(ex.Message);
                    }
                }
            });

        }
        /// <summary>
        /// showRoomAC creates these buttons, and they stay null until it runs. The static updaters
        /// and UpdateStatus write to them through curView.
        /// </summary>
        Button btnInterior;
        Button btnACSwitch;
        Button btnSetTemperature;
        Button btnModeIcon;
        Button btnWindIcon;
        Button btnModeText;
        Button btnWindModeText;
        Button btnReduceTemperature;
        Button BtnAddTemperature;
        Button btnACModeRight;
        Button btnACModeLeft;
        Button btnACWindRight;
        Button btnACWindLeft;


        /// <summary>
        /// Builds the page: a header row, the room picture, a row with the power switch and indoor
        /// temperature, then three equal rows for setpoint, mode and fan speed, separated by
        /// one-pixel lines. Each row's controls edit the model, repaint through UpdateStatus and
        /// start or extend a delayed send. The method ends with a full repaint.
        /// </summary>
        public void showRoomAC()
        {
            FrameLayout bottomLayout = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(640)

            };

            AddChidren(bottomLayout);


            Button lblDeviceTittle = new Button
            {
                TextAlignment = TextAlignment.Center,
                Text = ac.Name,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19
            };

            bottomLayout.AddChidren(lblDeviceTittle);
            //公司logo
            Button label = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
            };
            bottomLayout.AddChidren(label);
            //返回按钮
            Button btnBack = new Button
            {
                Height = Application.GetRealHeight(100),
                Width = Application.GetRealWidth(85),
                            UnSelectedImagePath="Item/Back.png",
                            SelectedImagePath="Item/BackSelected.png",
            };
            bottomLayout.AddChidren(btnBack);
            // Moves the parent PageLayout back one page, so the page must be hosted in one.
            // Clearing curView afterwards stops the static updaters from writing to this page's
            // buttons.
            btnBack.MouseUpEventHandler+= (sender, e) =>
            {
                (Parent as PageLayout).PageIndex -= 1;
                curView = null;
            };//返回主页面
            // Everything below the 126-unit header sits in this frame, whose height is the design
            // height minus that header.
            acBodyView = new FrameLayout
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                Y = Application.GetRealHeight(126)
            };
            AddChidren(acBodyView);
            //主背景
            FrameLayout roomBackgroundImageView = new FrameLayout()
            { 
                Height= MainPage.GetDesignHeight(360)
            };
            acBodyView.AddChidren(roomBackgroundImageView);
            // The room's stored picture fills the top of the body; the long-press handler below
            // can replace it.
            roomBackgroundImageView.BackgroundImagePath = room.BackGroundImage;

            FrameLayout bottomTitleFrame = new FrameLayout
            {
                Height = Application.GetMinRealAverage( 106),
                Width = Application.GetRealWidth(640),
                BackgroundColor = SkinStyle.Current.MainColor,
                Y = Application.GetMinRealAverage( 360)
            };
            acBodyView.AddChidren(bottomTitleFrame);
            btnACSwitch = new Button
            {
                Width = Application.GetMinRealAverage(115),
                Height = Application.GetMinRealAverage(115),
                X = Application.GetRealWidth(488),
                UnSelectedImagePath="FH/FH_Switch.png",
                SelectedImagePath="FH/FH_Switch_on.png"
            };
            // The switch starts selected exactly when the model reports power 1.
            btnACSwitch.IsSelected = ac.Power == 1;
            // Time of the latest tap on the switch only, captured by its handler. Because it
            // starts at DateTime.MinValue, the first tap always starts a sender.
            DateTime powerTime = DateTime.MinValue;
            btnACSwitch.MouseUpEventHandler += (sender, e) => {
                btnACSwitch.IsSelected = !btnACSwitch.IsSelected;
                ac.Power = btnACSwitch.IsSelected ? (byte)1 : (byte)0;
                // Repaints before sending, so the arrows are enabled or disabled for the new power
                // state right away.
                UpdateStatus(ac,true);
                // A tap within 0.8 seconds of the previous switch tap only moves both timestamps
                // forward and returns; the sender already running then picks up the newest Power.
                // Otherwise the timestamps are set and a new sender starts. In both cases the
                // model and the display were already updated above.
                if (powerTime.AddSeconds(0.8) > DateTime.Now)
                {
                    controlTime = DateTime.Now;
                    powerTime = controlTime;
                    return;
                }
                else
                {
                    controlTime = DateTime.Now;
                    powerTime = controlTime;
                    Utlis.WriteLine("controlTime reset");
                }

                Task.Run(() =>
                {
                    // Waits in 800 ms steps until controlTime is 0.8 seconds old. With taps at 0,
                    // 0.5 and 1.0 s, the loop checks at 0 and sleeps, checks at 0.8 (1.3 > 0.8)
                    // and sleeps, checks at 1.6 (1.8 > 1.6) and sleeps, then exits at 2.4 and
                    // sends once. Values are read after the wait, so the command carries the state
                    // left by the last tap.
                    while (controlTime.AddSeconds(0.8) > DateTime.Now)
                    {
                        Thread.Sleep(800);
                        Utlis.WriteLine("sleep 800");
                    }
                    Utlis.WriteLine("Control ac switch");
                    // A panel gets a single key write: key 3 with the new Power value on the AC's
                    // loop.
                    if (ac.Type == DeviceType.ACPanel)
                    {

                        Control.ControlBytesSend(Command.InstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[]{     
                                3,  ac.Power,
                                ac.LoopID},SendCount.Three);


                    }
                    else if (ac.Type == DeviceType.ACDevice || ac.Type == DeviceType.ACInfrared || ac.Type == DeviceType.HVAC)
                    {
                        // Other units receive the whole 13-byte state every time. The order is
                        // loop, unit mode, indoor, the four per-mode setpoints,
                        // RealModeAndFanSpeed, power, mode, fan speed, setpoint and ShaoFanMode.
                        // The mode, wind and temperature senders build the same layout, so any
                        // change to the order has to be made in all of them.
                        Control.ControlBytesSend(Command.SetACMode, ac.SubnetID, ac.DeviceID, new byte[]{
                                ac.LoopID,ac.TemperatureMode, 
                                ac.IndoorTemperature,   
                                ac.CoolTemperature,
                                ac.HeatTemperature,  
                                ac.AutoTemperature,   
                                ac.ChuShiTemperature,   
                                ac.RealModeAndFanSpeed, 
                                ac.Power,    
                                ac.SetMode, 
                                ac.SetFanSpeed, 
                                ac.SetTemperature, 
                                ac.ShaoFanMode
                            }, SendCount.Three);
                    }
                    else if (ac.Type == DeviceType.CustomAC)
                    {
                        CustomAC customAC = ac as CustomAC;

                        // For a CustomAC, the power value selects the stored control entry whose
                        // UniversalModeType equals Power. Its UniversalID is sent together with
                        // 255, and the AC is saved. If no entry matches, nothing is sent.
                        var c = customAC.customACControlLists.Find(obj => obj.UniversalModeType == ac.Power);
                        if (c != null)
                        {
                            Control.ControlBytesSend(Command.SetCommonSwitch, customAC.SubnetID,
                            customAC.DeviceID,
                            new byte[]{
                                c.UniversalID,
                                (byte)255
                            });
                            FileUtils.SaveEquipmentMessage(customAC, customAC.LoopID.ToString());
                        }
                    }
                });

            };//开关机
            bottomTitleFrame.AddChidren(btnACSwitch);
            Button lblInterior = new Button
            {
                Width = Application.GetRealWidth(150),
                Height = Application.GetRealHeight(40),
                X = Application.GetRealWidth(15),
                Y = Application.GetRealHeight(22),
                TextID = MyInternationalizationString.ACInterior,
                TextAlignment = TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor1
            };
            bottomTitleFrame.AddChidren(lblInterior);//室内
            btnInterior = new Button
            {
                Width = Application.GetRealWidth(150),
                Height = Application.GetRealHeight(40),
                X = Application.GetRealWidth(10),
                Y = lblInterior.Bottom,
                TextSize = 14,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1
            };
            
            bottomTitleFrame.AddChidren(btnInterior);//室内温度
            // Initial indoor text; UpdateACTempType below can replace it once the device reports
            // its unit.
            if (ac.TemperatureMode == 1)
            {
                int c = ac.IndoorTemperature * 9 / 5 + 32;
                btnInterior.Text = c.ToString() + "°F";
            }
            else
            {
                btnInterior.Text = ac.IndoorTemperature.ToString() + "°C";
            }

            UpdateACTempType();


            roomBackgroundImageView.MouseLongEventHandler+= (sender, e) => {

                // A long press lets the user pick a new picture. A null path changes nothing;
                // otherwise the room keeps the path and is saved under "Room_" followed by its
                // name.
                Camera.SelectPicture((path) =>
                {
                    if (path != null)
                    {
                        room.BackGroundImage=path;
                         roomBackgroundImageView.BackgroundImagePath=path;
                        room.Save(nameof(Room) + "_" + room.Name);
                    }

                },room.Name, false);
            };
            // Each of the three rows gets a third of the height left below the picture and the
            // switch row, using integer division; for example, 700 left gives 233 per row.
            FrameLayout middleGroundTemperatureFrame = new FrameLayout
            {
                Height = ((((int)acBodyView.Height - bottomTitleFrame.Height) - roomBackgroundImageView.Height) / 3),
                BackgroundColor = SkinStyle.Current.ViewColor,
                Y = bottomTitleFrame.Bottom
            };
            acBodyView.AddChidren(middleGroundTemperatureFrame);
            //温度部分
            Button lblTemperature = new Button
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(30),
                Gravity = Gravity.Top,
                Y = Application.GetRealHeight(19),
                TextID = MyInternationalizationString.Temperature,
                TextColor = SkinStyle.Current.ButtonColor
            };
            middleGroundTemperatureFrame.AddChidren(lblTemperature);//温度
            // For display only: Enable false stops it from reacting to taps, and the value changes
            // only through - and +.
            btnSetTemperature = new Button
            {
                Width = Application.GetMinRealAverage(120),
                Y = Application.GetRealHeight(10),
                Gravity = Gravity.Top,
                Text = ac.SetTemperature.ToString() + TempTypeString,
                TextSize = 20,
                TextAlignment = TextAlignment.Center,
                Enable = false,
                TextColor = SkinStyle.Current.TextColor1
            };
            middleGroundTemperatureFrame.AddChidren(btnSetTemperature);//工作温度
            // The initial setpoint text takes its suffix from the model's TemperatureMode rather
            // than from TempTypeString.
            if (ac.TemperatureMode == 1)
            {
                btnSetTemperature.Text = ac.SetTemperature.ToString() + "°F";
            }
            else
            {
                btnSetTemperature.Text = ac.SetTemperature.ToString() + "°C";
            }



            btnReduceTemperature = new Button
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(30),
                Gravity = Gravity.CenterVertical,

                UnSelectedImagePath = "AC/ac-1.png",
                SelectedImagePath = "AC/ac_on-.png"
            };
            middleGroundTemperatureFrame.AddChidren(btnReduceTemperature);//降温
            // Press feedback only: the button looks selected while it is held. The MouseUp handler
            // releases it and does the work.
            btnReduceTemperature.MouseDownEventHandler+= (sender, e) => {
              
                        btnReduceTemperature.IsSelected = true;

            };
            // Shared by - and + for their debounce, so alternating taps on the two buttons merge
            // into one pending send.
            DateTime temperatureTime = DateTime.MinValue;
            btnReduceTemperature.MouseUpEventHandler += (sender, e) =>
            {
                btnReduceTemperature.IsSelected = false;
                // Mode 2 ignores setpoint changes: the handler returns before touching the model
                // or sending anything.
                if (ac.SetMode == 2)
                {
                    return;

                }
                // The lower bound is checked before decrementing. At 17 the setpoint becomes 16;
                // at 16 or below the tap does nothing. The same bound applies in Fahrenheit mode.
                if (ac.SetTemperature < 17)
                {
                    return;
                }
                ac.SetTemperature--;
                byte modeKey = 4;
                // Copies the new setpoint into the field for the current mode and picks the panel
                // key. Mode 0 writes CoolTemperature with key 4, mode 1 HeatTemperature with key
                // 7, mode 3 AutoTemperature with key 8, and mode 4 ChuShiTemperature with key 19.
                // A mode above 4 keeps key 4 and changes no per-mode field.
                switch (ac.SetMode)
                {
                    case 0:

                        {
                            ac.CoolTemperature = ac.SetTemperature;
                            modeKey = 4;
                        }
                        break;
                    case 1:
                        {
                            ac.HeatTemperature = ac.SetTemperature;
                            modeKey = 7;
                        }
                        break;
                    case 2:
                        {
                            ac.IndoorTemperature = ac.SetTemperature;
                            modeKey = 2;
                        }
                        break;
                    case 3:
                        {
                            ac.AutoTemperature = ac.SetTemperature;
                            modeKey = 8;
                        }
                        break;
                    case 4:
                        {
                            ac.ChuShiTemperature = ac.SetTemperature;
                            modeKey = 19;
                        }
                        break;
                }
               
                // Repaints before the debounce, so every tap shows even when it only extends a
                // pending send.
                UpdateStatus(ac, true);
                // Only taps on - and + merge into their own pending sender. controlTime is static, so a
                // tap on any control on this page extends the wait of a sender already pending
                // from another control.
                if (temperatureTime.AddSeconds(0.8) > DateTime.Now)
                {
                    controlTime = DateTime.Now;
                    temperatureTime = controlTime;
                    return;
                }
                else
                {
                    controlTime = DateTime.Now;
                    temperatureTime = controlTime;
                    Utlis.WriteLine("controlTime reset");
                }

                Task.Run(() =>
                {
                    while (controlTime.AddSeconds(0.8) > DateTime.Now)
                    {
                        Thread.Sleep(800);
                        Utlis.WriteLine("sleep 800");
                    }


                    if (ac.Type == DeviceType.ACPanel)
                    {
                        // For a panel, the mode's key and the setpoint are read after the wait, so
                        // a run of taps sends only the final value.
                        Control.ControlBytesSend(Command.InstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[]{     
                                        modeKey, 
                                        ac.SetTemperature,
                                        ac.LoopID},SendCount.Three);


                    }
                    else if (ac.Type == DeviceType.ACDevice || ac.Type == DeviceType.ACInfrared || ac.Type == DeviceType.HVAC)
                    {
                        // The power byte here comes from the switch's selection rather than
                        // ac.Power; the switch handler keeps the two equal.
                        Control.ControlBytesSend(Command.SetACMode, ac.SubnetID, ac.DeviceID, new byte[]{
                                ac.LoopID,ac.TemperatureMode, 
                                ac.IndoorTemperature,   
                                ac.CoolTemperature,
                                ac.HeatTemperature,  
                                ac.AutoTemperature,   
                                ac.ChuShiTemperature,   
                                ac.RealModeAndFanSpeed, 
                                btnACSwitch.IsSelected ? (byte)1 : (byte)0,    
                                ac.SetMode, 
                                ac.SetFanSpeed, 
                                ac.SetTemperature, 
                                ac.ShaoFanMode
                            }, SendCount.Three);
                    }
                    else if (ac.Type == DeviceType.CustomAC)
                    {
                        CustomAC customAC = ac as CustomAC;

                        // CustomAC entries are matched on UniversalModeType against Power, as well
                        // as on fan speed and setpoint. A combination with no stored entry sends
                        // nothing.
                        var c = customAC.customACControlLists.Find(obj => obj.UniversalModeType == ac.Power &&
                            obj.UniversalFanSpeed == ac.SetFanSpeed && obj.UniversalTemp == ac.SetTemperature);
                        if (c != null)
                        {
                            Control.ControlBytesSend(Command.SetCommonSwitch, customAC.SubnetID,
                            customAC.DeviceID,
                            new byte[]{
                                c.UniversalID,
                                (byte)255
                            });
                            FileUtils.SaveEquipmentMessage(customAC, customAC.LoopID.ToString());
                        }
                    }
                });



            };
            BtnAddTemperature = new Button
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(481),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "AC/ac+1.png",
                SelectedImagePath = "AC/ac_on+.png"

            };
            middleGroundTemperatureFrame.AddChidren(BtnAddTemperature);//升温
            BtnAddTemperature.MouseDownEventHandler += (sender, e) =>
            {
                    BtnAddTemperature.IsSelected = true;
            };
            BtnAddTemperature.MouseUpEventHandler += (sender, e) =>
            {
                BtnAddTemperature.IsSelected = false;
                // The same mode-2 guard as the - button.
                if (ac.SetMode == 2)
                {
                    return;


                }

            byte setTemperature;
                // The setpoint is incremented first and checked afterwards. In Celsius, 37 becomes
                // 38 and is sent, while 38 becomes 39, is reset to 38 and returns without a
                // repaint or a send. In Fahrenheit mode the cap is 120.
                if (ac.TemperatureMode == 0)
                {
                    setTemperature =  ++ac.SetTemperature;
                    if (setTemperature > 38)
                    {
                      ac.SetTemperature = 38;
                        return;
                }
                    
                }
                else
                {
                    //华氏度
                    setTemperature =  ++ac.SetTemperature;
                    if (setTemperature > 120)
                    {
                      ac.SetTemperature = 120;
                        return;
                }
                }
                // The same mode-to-field and key mapping as the - handler.
                byte modeKey = 4;
                switch (ac.SetMode)
                {
                    case 0:

                        {
                            ac.CoolTemperature = ac.SetTemperature;
                            modeKey = 4;
                        }
                        break;
                    case 1:
                        {
                            ac.HeatTemperature = ac.SetTemperature;
                            modeKey = 7;
                        }
                        break;
                    case 2:
                        {
                            ac.IndoorTemperature = ac.SetTemperature;
                        }
                        break;
                    case 3:
                        {
                            ac.AutoTemperature = ac.SetTemperature;
                            modeKey = 8;
                        }
                        break;
                    case 4:
                        {
                            ac.ChuShiTemperature = ac.SetTemperature;
                            modeKey = 19;
                        }
                        break;
                }
                UpdateStatus(ac, true);
                // If a - sender is already pending, this tap only extends it, and that sender
                // sends the setpoint as it stands after its wait.
                if (temperatureTime.AddSeconds(0.8) > DateTime.Now)
                {
                    controlTime = DateTime.Now;
                    temperatureTime = controlTime;
                    return;
                }
                else
                {
                    controlTime = DateTime.Now;
                    temperatureTime = controlTime;
                    Utlis.WriteLine("controlTime reset");
                }
                Task.Run(() =>
                {
                    while (controlTime.AddSeconds(0.8) > DateTime.Now)
                    {
                        Thread.Sleep(800);
                        Utlis.WriteLine("sleep 800");
                    }
                    if (ac.Type == DeviceType.ACPanel)
                    {
                        Control.ControlBytesSend(Command.InstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[]{     
                                        modeKey, 
                                        ac.SetTemperature,
                                        ac.LoopID},SendCount.Three);


                    }
                    else if (ac.Type == DeviceType.ACDevice || ac.Type == DeviceType.ACInfrared || ac.Type == DeviceType.HVAC)
                    {
                        Control.ControlBytesSend(Command.SetACMode, ac.SubnetID, ac.DeviceID, new byte[]{
                                ac.LoopID,ac.TemperatureMode, 
                                ac.IndoorTemperature,   
                                ac.CoolTemperature,
                                ac.HeatTemperature,  
                                ac.AutoTemperature,   
                                ac.ChuShiTemperature,   
                                ac.RealModeAndFanSpeed, 
                                btnACSwitch.IsSelected ? (byte)1 : (byte)0,    
                                ac.SetMode, 
                                ac.SetFanSpeed, 
                                ac.SetTemperature, 
                                ac.ShaoFanMode
                            }, SendCount.Three);
                    }
                    else if (ac.Type == DeviceType.CustomAC)
                    {
                        CustomAC customAC = ac as CustomAC;

                        var c = customAC.customACControlLists.Find(obj => obj.UniversalModeType == ac.Power &&
                            obj.UniversalFanSpeed == ac.SetFanSpeed && obj.UniversalTemp == ac.SetTemperature);
                        if (c != null)
                        {
                            Control.ControlBytesSend(Command.SetCommonSwitch, customAC.SubnetID,
                            customAC.DeviceID,
                            new byte[]{
                                c.UniversalID,
                                (byte)255
                            });
                            FileUtils.SaveEquipmentMessage(customAC, customAC.LoopID.ToString());
                        }
                    }
                });
            };

            //横线
            Button btnLine = new Button
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.MainColor,
                Y = middleGroundTemperatureFrame.Bottom
            };
            acBodyView.AddChidren(btnLine);

            //工作模式部分
            FrameLayout middleGroundModeFrame = new FrameLayout
            {
                Height = ((((int)acBodyView.Height - bottomTitleFrame.Height) - roomBackgroundImageView.Height) / 3),
                Width = Application.GetRealWidth(640),
                BackgroundColor = SkinStyle.Current.ViewColor,
                Y = btnLine.Bottom
            };
            // Mode row: the arrows step through mode codes 0 to 4, and the centre shows the icon
            // and text that acM draws.
            acBodyView.AddChidren(middleGroundModeFrame);
            btnACModeLeft = new Button
            {
                Width = Application.GetMinRealAverage( 129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(30),
                Gravity= Gravity.CenterVertical,
                UnSelectedImagePath="AC/ac_left.png",
                SelectedImagePath="AC/ACLeftSelected.png"
            };
            middleGroundModeFrame.AddChidren(btnACModeLeft);
            Button lblMode = new Button
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(30),
                Gravity = Gravity.Top,
                Y = Application.GetRealHeight(25),
                TextID = MyInternationalizationString.UserACMode,
                TextColor = SkinStyle.Current.ButtonColor
            };
            middleGroundModeFrame.AddChidren(lblMode);//模式

            // Initial icon and text. The repaint at the end of this method replaces them when the
            // AC is on; when it is off they remain until a report arrives or a mode arrow is
            // tapped.
            btnModeIcon = new Button
            {
                Width = Application.GetMinRealAverage(110),
                Height = Application.GetMinRealAverage(112),
                Gravity = Gravity.CenterHorizontal,
                Y = lblMode.Bottom + Application.GetRealHeight(10),
                UnSelectedImagePath = "AC/ACRefrigeration.png"
            };
            middleGroundModeFrame.AddChidren(btnModeIcon);//工作模式图片
            btnModeText = new Button
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(50),
                TextID = MyInternationalizationString.Cool,
                Gravity = Gravity.Top,
                Y = btnModeIcon.Bottom - Application.GetRealHeight(20),
                TextColor = SkinStyle.Current.TextColor1
            };
            middleGroundModeFrame.AddChidren(btnModeText);//工作模式
            btnACModeRight = new Button
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(481),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "AC/ac_right.png",
                SelectedImagePath = "AC/ACRightSelected.png"
            };
            middleGroundModeFrame.AddChidren(btnACModeRight);
            btnACModeRight.MouseDownEventHandler += (sender, e) => { btnACModeRight.IsSelected = true;};
            // Shared by both mode arrows, so left and right taps in quick succession merge into
            // one pending send.
            DateTime modeTime = DateTime.MinValue;
            btnACModeRight.MouseUpEventHandler += (sender, e) =>
            {

                                
                btnACModeRight.IsSelected = false;
                try
                {
                    // Steps forward through 0 to 4 and wraps, so 4 becomes 0. An out-of-range
                    // value is first clamped to 4, so 7 also ends at 0.
                    if (ac.SetMode > 4)
                    {
                        ac.SetMode = 4;
                    }
                    ac.SetMode += 1;
                    if (ac.SetMode > 4)
                    {
                        ac.SetMode = 0;
                    }
                    UpdateStatus(ac, true);
                    if (modeTime.AddSeconds(0.8) > DateTime.Now)
                    {
                        controlTime = DateTime.Now;
                        modeTime = controlTime;
                        return;
                    }
                    else
                    {
                        controlTime = DateTime.Now;
                        modeTime = controlTime;
                        Utlis.WriteLine("controlTime reset");
                    }
                    Task.Run(() =>
                    {
                        while (controlTime.AddSeconds(0.8) > DateTime.Now)
                        {
                            Thread.Sleep(800);
                            Utlis.WriteLine("sleep 800");
                        }
                        
                            if (ac.Type == DeviceType.ACPanel)
                            {
                                // For a panel, key 6 carries the new mode code.
                                Control.ControlBytesSend(Command.InstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[]{
                                            6, 
                                        ac.SetMode,
                                        ac.LoopID},SendCount.Three);


                            }
                            else if (ac.Type == DeviceType.ACDevice || ac.Type == DeviceType.ACInfrared || ac.Type == DeviceType.HVAC)
                            {
                                Control.ControlBytesSend(Command.SetACMode, ac.SubnetID, ac.DeviceID, new byte[]{
                                ac.LoopID,ac.TemperatureMode, 
                                ac.IndoorTemperature,   
                                ac.CoolTemperature,
                                ac.HeatTemperature,  
                                ac.AutoTemperature,   
                                ac.ChuShiTemperature,   
                                ac.RealModeAndFanSpeed, 
                                btnACSwitch.IsSelected ? (byte)1 : (byte)0,    
                                ac.SetMode, 
                                ac.SetFanSpeed, 
                                ac.SetTemperature, 
                                ac.ShaoFanMode
                            }, SendCount.Three);
                            }
                            else if (ac.Type == DeviceType.CustomAC)
                            {
                                CustomAC customAC = ac as CustomAC;

                                var c = customAC.customACControlLists.Find(obj => obj.UniversalModeType == ac.Power &&
                                    obj.UniversalFanSpeed == ac.SetFanSpeed && obj.UniversalTemp == ac.SetTemperature);
                                if (c != null)
                                {
                                    Control.ControlBytesSend(Command.SetCommonSwitch, customAC.SubnetID,
                                    customAC.DeviceID,
                                    new byte[]{
                                c.UniversalID,
                                (byte)255
                                    });
                                    FileUtils.SaveEquipmentMessage(customAC, customAC.LoopID.ToString());
                                }
                            }
                       
                    });


                }
                catch
                {
                }


            };//右箭头按钮
            btnACModeLeft.MouseDownEventHandler += (sender, e) => { btnACModeLeft.IsSelected = true; };
            btnACModeLeft.MouseUpEventHandler += (sender, e) =>
            {
                      
                btnACModeLeft.IsSelected = false;
                try
                {

                    // Steps backward: 0 wraps to 4, and any other value drops by one. A value
                    // above 4, such as 7, becomes 6 and takes more taps to reach the range.
                    if (ac.SetMode == 0)
                    {
                        ac.SetMode = 4;
                    }
                    else
                    {
                        ac.SetMode -= 1;
                    }
                }
                catch
                {
                    // If the step throws, the mode falls back to 4, and the handler still repaints
                    // and sends.
                    ac.SetMode = 4;
                }
                UpdateStatus(ac, true);
                if (modeTime.AddSeconds(0.8) > DateTime.Now)
                {
                    controlTime = DateTime.Now;
                    modeTime = controlTime;
                    return;
                }
                else
                {
                    controlTime = DateTime.Now;
                    modeTime = controlTime;
                    Utlis.WriteLine("controlTime reset");
                }
                Task.Run(() =>
                {
                    while (controlTime.AddSeconds(0.8) > DateTime.Now)
                    {
                        Thread.Sleep(800);
                        Utlis.WriteLine("sleep 800");
                    }
                    
                    // This icon update is posted from the sender task to the main thread.
                    Application.RunOnMainThread(() => acM.UpdataACHostModeIcon(ac.SetMode, btnModeIcon));
                        if (ac.Type == DeviceType.ACPanel)
                        {
                            Control.ControlBytesSend(Command.InstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[]{
                                            6, 
                                        ac.SetMode,
                                        ac.LoopID},SendCount.Three);


                        }
                        else if (ac.Type == DeviceType.ACDevice || ac.Type == DeviceType.ACInfrared || ac.Type == DeviceType.HVAC)
                        {
                            Control.ControlBytesSend(Command.SetACMode, ac.SubnetID, ac.DeviceID, new byte[]{
                                ac.LoopID,ac.TemperatureMode, 
                                ac.IndoorTemperature,   
                                ac.CoolTemperature,
                                ac.HeatTemperature,  
                                ac.AutoTemperature,   
                                ac.ChuShiTemperature,   
                                ac.RealModeAndFanSpeed, 
                                btnACSwitch.IsSelected ? (byte)1 : (byte)0,    
                                ac.SetMode, 
                                ac.SetFanSpeed, 
                                ac.SetTemperature, 
                                ac.ShaoFanMode
                            }, SendCount.Three);
                        }
                        else if (ac.Type == DeviceType.CustomAC)
                        {
                            CustomAC customAC = ac as CustomAC;

                            var c = customAC.customACControlLists.Find(obj => obj.UniversalModeType == ac.Power &&
                                obj.UniversalFanSpeed == ac.SetFanSpeed && obj.UniversalTemp == ac.SetTemperature);
                            if (c != null)
                            {
                                Control.ControlBytesSend(Command.SetCommonSwitch, customAC.SubnetID,
                                customAC.DeviceID,
                                new byte[]{
                                c.UniversalID,
                                (byte)255
                                });
                                FileUtils.SaveEquipmentMessage(customAC, customAC.LoopID.ToString());
                            }
                        }
                    
                });
            };//左箭头按钮
            Button btnLine1 = new Button
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.MainColor,
                Y = middleGroundModeFrame.Bottom
            };
            acBodyView.AddChidren(btnLine1);

            //速度部分
            FrameLayout middleGroundWindFrame = new FrameLayout()
            {
                Height = ((((int)acBodyView.Height - bottomTitleFrame.Height) - roomBackgroundImageView.Height) / 3),
                Y = btnLine1.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            // Fan row: speeds 0 to 3, shown by acM as an icon with text.
            acBodyView.AddChidren(middleGroundWindFrame);
            btnACWindLeft = new Button
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(30),
                Y = Application.GetMinRealAverage(44),
                UnSelectedImagePath="AC/ac_left.png",
                SelectedImagePath="AC/ACLeftSelected.png"
            };
            middleGroundWindFrame.AddChidren(btnACWindLeft);
            Button lblWind = new Button
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(30),
                Gravity = Gravity.Top,
                Y = Application.GetRealHeight(21),
                TextID = MyInternationalizationString.Speed,
                TextColor = SkinStyle.Current.ButtonColor
            };
            //速度
            middleGroundWindFrame.AddChidren(lblWind);

            btnWindIcon = new Button
            {
                Width = Application.GetMinRealAverage(110),
                Height = Application.GetMinRealAverage(112),
                X = Application.GetRealWidth(262),
                Y = Application.GetMinRealAverage(44),
                UnSelectedImagePath="AC/ACAuto.png"
            };
            middleGroundWindFrame.AddChidren(btnWindIcon);//工作速度图片

            btnWindModeText = new Button
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(50),
                TextID = MyInternationalizationString.High,
                Gravity = Gravity.Top,
                TextColor = SkinStyle.Current.TextColor1,
                Y = btnWindIcon.Bottom - Application.GetRealHeight(16),
            };

            middleGroundWindFrame.AddChidren(btnWindModeText);
            // Takes the X of the mode row's right arrow, so the two right arrows line up.
            btnACWindRight = new Button
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = btnACModeRight.X,
                Y = Application.GetMinRealAverage(44),
                UnSelectedImagePath="AC/ac_right.png",
                SelectedImagePath= "AC/ACRightSelected.png"
            };

            btnACWindLeft.MouseDownEventHandler += (sender, e) => { btnACWindLeft.IsSelected = true; };
            // Shared by both fan arrows, so taps on either within 0.8 seconds feed one sender.
            DateTime windTime = DateTime.MinValue;
            btnACWindLeft.MouseUpEventHandler += (sender, e) =>
            {
                                
                btnACWindLeft.IsSelected = false;

                // This handler steps the fan speed upward. A value above 3 is clamped to 3, then
                // one is added and 4 wraps to 0; so 3 becomes 0 and 1 becomes 2.
                if (ac.SetFanSpeed > 3)
                {
                    ac.SetFanSpeed = 3;
                }

                ac.SetFanSpeed = (byte)(ac.SetFanSpeed + 1);
                if (ac.SetFanSpeed > 3)
                {
                    ac.SetFanSpeed = 0;
                }
                UpdateStatus(ac, true);
                if (windTime.AddSeconds(0.8) > DateTime.Now)
                {
                    controlTime = DateTime.Now;
                    windTime = controlTime;
                    return;
                }
                else
                {
                    controlTime = DateTime.Now;
                    windTime = controlTime;
                    Utlis.WriteLine("controlTime reset");
                }

                Task.Run(() =>
                {
                    while (controlTime.AddSeconds(0.8) > DateTime.Now)
                    {
                        Thread.Sleep(800);
                        Utlis.WriteLine("sleep 800");
                    }

                    if (ac.Type == DeviceType.ACPanel)
                    {

                        // For a panel, key 5 carries the new fan speed.
                        Control.ControlBytesSend(Command.InstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[]{     
                                5,  ac.SetFanSpeed,
                                ac.LoopID},SendCount.Three);


                    }
                    else if (ac.Type == DeviceType.ACDevice || ac.Type == DeviceType.ACInfrared || ac.Type == DeviceType.HVAC)
                    {
                        Control.ControlBytesSend(Command.SetACMode, ac.SubnetID, ac.DeviceID, new byte[]{
                                ac.LoopID,ac.TemperatureMode, 
                                ac.IndoorTemperature,   
                                ac.CoolTemperature,
                                ac.HeatTemperature,  
                                ac.AutoTemperature,   
                                ac.ChuShiTemperature,   
                                ac.RealModeAndFanSpeed, 
                                btnACSwitch.IsSelected ? (byte)1 : (byte)0,    
                                ac.SetMode, 
                                ac.SetFanSpeed, 
                                ac.SetTemperature, 
                                ac.ShaoFanMode
                            }, SendCount.Three);
                    }
                    else if (ac.Type == DeviceType.CustomAC)
                    {
                        CustomAC customAC = ac as CustomAC;

                        var c = customAC.customACControlLists.Find(obj => obj.UniversalModeType == ac.Power &&
                            obj.UniversalFanSpeed == ac.SetFanSpeed && obj.UniversalTemp == ac.SetTemperature);
                        if (c != null)
                        {
                            Control.ControlBytesSend(Command.SetCommonSwitch, customAC.SubnetID,
                            customAC.DeviceID,
                            new byte[]{
                                c.UniversalID,
                                (byte)255
                            });
                            FileUtils.SaveEquipmentMessage(customAC, customAC.LoopID.ToString());
                        }
                    }
                });
            };
            middleGroundWindFrame.AddChidren(btnACWindRight);
            btnACWindRight.MouseDownEventHandler += (sender, e) => { btnACWindRight.IsSelected = true; };
            btnACWindRight.MouseUpEventHandler += (sender, e) => {

                btnACWindRight.IsSelected = false;
                try
                {
                    // This handler steps downward. At 0, the subtraction cast to byte wraps to 255
                    // in the default unchecked context, fails the range check and becomes 3; so 0
                    // goes to 3 and 2 goes to 1.
                    ac.SetFanSpeed = (byte)(ac.SetFanSpeed - 1);
                    if (ac.SetFanSpeed < 0 || ac.SetFanSpeed > 3)
                    {
                        ac.SetFanSpeed = 3;
                    }
                }
                catch
                { ac.SetFanSpeed = 3; }
                UpdateStatus(ac, true);
                if (windTime.AddSeconds(0.8) > DateTime.Now)
                {
                    controlTime = DateTime.Now;
                    windTime = controlTime;
                    return;
                }
                else
                {
                    controlTime = DateTime.Now;
                    windTime = controlTime;
                    Utlis.WriteLine("controlTime reset");
                }

                Task.Run(() =>
                {
                    while (controlTime.AddSeconds(0.8) > DateTime.Now)
                    {
                        Thread.Sleep(800);
                        Utlis.WriteLine("sleep 800");
                    }
                    Utlis.WriteLine("control ac wind");
                    if (ac.Type == DeviceType.ACPanel)
                    {

                        Control.ControlBytesSend(Command.InstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[]{     
                                5,  ac.SetFanSpeed,
                                ac.LoopID},SendCount.Three);


                    }
                    else if (ac.Type == DeviceType.ACDevice || ac.Type == DeviceType.ACInfrared || ac.Type == DeviceType.HVAC)
                    {
                        Control.ControlBytesSend(Command.SetACMode, ac.SubnetID, ac.DeviceID, new byte[]{
                                ac.LoopID,ac.TemperatureMode, 
                                ac.IndoorTemperature,   
                                ac.CoolTemperature,
                                ac.HeatTemperature,  
                                ac.AutoTemperature,   
                                ac.ChuShiTemperature,   
                                ac.RealModeAndFanSpeed, 
                                btnACSwitch.IsSelected ? (byte)1 : (byte)0,    
                                ac.SetMode, 
                                ac.SetFanSpeed, 
                                ac.SetTemperature, 
                                ac.ShaoFanMode
                            }, SendCount.Three);
                    }
                    else if (ac.Type == DeviceType.CustomAC)
                    {
                        CustomAC customAC = ac as CustomAC;

                        var c = customAC.customACControlLists.Find(obj => obj.UniversalModeType == ac.Power &&
                            obj.UniversalFanSpeed == ac.SetFanSpeed && obj.UniversalTemp == ac.SetTemperature);
                        if (c != null)
                        {
                            Control.ControlBytesSend(Command.SetCommonSwitch, customAC.SubnetID,
                            customAC.DeviceID,
                            new byte[]{
                                c.UniversalID,
                                (byte)255
                            });
                            FileUtils.SaveEquipmentMessage(customAC, customAC.LoopID.ToString());
                        }
                    }
                });
            };
            // First paint from the model, skipping the debounce. Until it runs, icons and enable
            // states keep the placeholders set above.
            UpdateStatus(ac,true);    
        }
    }
}
