using Android.Graphics;
using Android.Views;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Shared.SimpleControl.Phone
{
    public partial class UserRoom : FrameLayout
    {
        /// <summary>
        /// Starts with an empty visible-device list and takes the full design height, scaled to the
        /// real screen by Application.GetRealHeight.
        /// </summary>
        public UserRoom()
        {
            this.showList = new List<string>();
            this.Height = Application.GetRealHeight(Application.DesignHeight);
        }

        /// <summary>
        /// The list the device cards go into (UserRoom.DimmingCards.cs adds cards with Parent = DevicesContentView).
        /// </summary>
        VerticalScrolViewLayout DevicesContentView => RoomView;

        /// <summary>
        /// Builds the screen of the room saved at roomFilePath (Room.FavoriteRoom for the Favorite tab):
        /// a top bar, then one card per device of the room. Cards are tagged "Type_CommonLoopID"
        /// and their buttons "Switch", "Temperature", "Mode", "Wind",
        /// "Sen", so the static Update* methods below find them when a status packet arrives.
        /// </summary>
        public void InitRoomView(string roomFilePath)
        {
            this.roomFilePath = roomFilePath;
            curView = this;
            room = Room.GetRoomByFilePath(roomFilePath) ?? new Room { Name = roomFilePath };
            RemoveAll();
            var topView = new FrameLayout { Height = Application.GetRealHeight(126), BackgroundColor = SkinStyle.Current.MainColor };
            AddChidren(topView);
            var btnTitle = new Button { Y = Application.GetRealHeight(36), Height = Application.GetRealHeight(90), TextAlignment = TextAlignment.Center, TextSize = 19, TextColor = SkinStyle.Current.TextColor1 };
            if (roomFilePath == Room.FavoriteRoom)
                btnTitle.TextID = R.MyInternationalizationString.Favorite;
            else
                btnTitle.Text = room.Name;
            topView.AddChidren(btnTitle);
            var btnLeft = new Button { Y = Application.GetRealHeight(36), Width = Application.GetRealWidth(85), Height = Application.GetRealHeight(90), UnSelectedImagePath = "Item/Back.png", SelectedImagePath = "Item/BackSelected.png" };
            topView.AddChidren(btnLeft);
            var btnRight = new Button { X = Application.GetRealWidth(550), Y = Application.GetRealHeight(36), Width = Application.GetRealWidth(90), Height = Application.GetRealHeight(90), UnSelectedImagePath = "Item/Editor.png", SelectedImagePath = "Item/EditorSelected.png" };
            topView.AddChidren(btnRight);
            if (roomFilePath == Room.FavoriteRoom)
            {
                // On the Favorite tab the left button switches the home, the right one picks the devices (as in a room)
                // and the one beside it the home-page sensors.
                btnLeft.UnSelectedImagePath = "Item/Menu.png"; btnLeft.SelectedImagePath = "Item/MenuSelected.png";
                btnLeft.MouseUpEventHandler += ClickChange;
                btnRight.MouseUpEventHandler += ClickEdit;
                var btnSensor = new Button { X = Application.GetRealWidth(460), Y = Application.GetRealHeight(36), Width = Application.GetRealWidth(90), Height = Application.GetRealHeight(90), UnSelectedImagePath = "Sensor/Sensor.png", SelectedImagePath = "Sensor/Sensor.png" };
                topView.AddChidren(btnSensor);
                btnSensor.MouseUpEventHandler += (sender, e) => ShowSettingHomePageSensor();
            }
            else
            {
                btnLeft.MouseUpEventHandler += ClickBack;
                btnRight.MouseUpEventHandler += ClickEdit;
            }
            RoomView = new VerticalScrolViewLayout { Y = topView.Bottom, Height = Height - topView.Height };
            AddChidren(RoomView);
            if (roomFilePath == Room.FavoriteRoom && UserConfig.Instance.IsSetHomePageSensor)
                AddHomePageSensorRow();
            showList.Clear();
            EnergtLightList.Clear();
            foreach (var common in room.DeviceList)
            {
                showList.Add(common.Type + "_" + common.CommonLoopID);
                AddDeviceCard(common);
            }
            if (EnergtLightList.Count > 0 && (readEnergyThead == null || !readEnergyThead.IsAlive))
            {
                readEnergyThead = new Thread(ReadLightEnergy) { IsBackground = true };
                readEnergyThead.Start();
            }
        }

        /// <summary>
        /// The Favorite tab's row of the home-page sensors chosen in ShowSettingHomePageSensor (temperature, PM2.5,
        /// humidity): name and value. Each chosen sensor is asked once (ReadAnalog); its answers and reports
        /// (ReadAnalogACK) reach the value buttons through CommonPage and UpdateHomePageSensor.
        /// </summary>
        void AddHomePageSensorRow()
        {
            var row = new FrameLayout { Height = Application.GetRealHeight(130), BackgroundColor = SkinStyle.Current.ViewColor };
            RoomView.AddChidren(row);
            var sensors = new[] { UserConfig.Instance.temp, UserConfig.Instance.pm25, UserConfig.Instance.humidity };
            var types = new[] { DeviceType.SensorTemperature, DeviceType.SensorPM25, DeviceType.SensorHumidity };
            var values = new Button[sensors.Length];
            for (int i = 0; i < sensors.Length; i++)
            {
                row.AddChidren(new Button { X = Application.GetRealWidth(213 * i), Width = Application.GetRealWidth(213), Height = Application.GetRealHeight(60), Text = sensors[i].Name, TextColor = SkinStyle.Current.TextColor1 });
                values[i] = new Button { X = Application.GetRealWidth(213 * i), Y = Application.GetRealHeight(60), Width = Application.GetRealWidth(213), Height = Application.GetRealHeight(70), Text = string.IsNullOrEmpty(sensors[i].Name) ? "" : sensors[i].values + "", TextColor = SkinStyle.Current.TextColor1 };
                row.AddChidren(values[i]);
                if (!string.IsNullOrEmpty(sensors[i].Name))
                    Control.ControlBytesSend(Command.ReadAnalog, sensors[i].SubnetID, sensors[i].DeviceID, new byte[] { (byte)((int)types[i] / 256), (byte)((int)types[i] % 256), sensors[i].LoopID });
            }
            btnTempSensorValues = values[0];
            btnPM25Values = values[1];
            btnhumidityValues = values[2];
        }

        /// <summary>
        /// One card: a name button, and a switch button wired by the device kind through the Add*,
        /// Switch*, Show* methods and handler classes of this class.
        /// </summary>
        void AddDeviceCard(Common common)
        {
            if (common is SensorPM25 pm25)
            {
                AddRow(pm25);
                return;
            }
            var card = new FrameLayout { Height = Application.GetRealHeight(130), Tag = common.Type + "_" + common.CommonLoopID, BackgroundColor = SkinStyle.Current.ViewColor };
            RoomView.AddChidren(card);
            var btnName = new Button { X = Application.GetRealWidth(30), Width = Application.GetRealWidth(380), Text = common.Name, TextAlignment = TextAlignment.CenterLeft, TextColor = SkinStyle.Current.TextColor1 };
            card.AddChidren(btnName);
            var tempSwitch = new Button { X = Application.GetRealWidth(520), Width = Application.GetRealWidth(90), Height = Application.GetRealHeight(90), Gravity = Gravity.CenterVertical, Tag = "Switch", UnSelectedImagePath = "Item/SwitchClose.png", SelectedImagePath = "Item/SwitchOpen.png" };
            card.AddChidren(tempSwitch);
            card.AddChidren(new Button { Y = card.Height - 1, Height = 1, BackgroundColor = SkinStyle.Current.LineColor });
            if (common is LightSwitch lightSwitch)
            {
                tempSwitch.IsSelected = lightSwitch.CurrentBrightness > 0;
                AddLight(lightSwitch, tempSwitch);
                if (common.Type == DeviceType.LightEnergySwitch)
                {
                    card.AddChidren(new Button { X = Application.GetRealWidth(400), Width = Application.GetRealWidth(110), Tag = DeviceType.LightEnergySwitch.ToString(), TextColor = SkinStyle.Current.TextColor1 });
                    EnergtLightList.Add(common);
                }
            }
            else if (common is LightDimming dimming)
            {
                tempSwitch.IsSelected = dimming.CurrentBrightness > 0;
                tempSwitch.MouseUpEventHandler += (sender, e) => SwitchDimming(dimming, tempSwitch);
                btnName.MouseUpEventHandler += (sender, e) => ShowDimmingDialog(dimming);
            }
            else if (common is LightLogic rgbLight)
            {
                tempSwitch.IsSelected = rgbLight.CurrentBrightness > 0;
                AddLightLogicSwitch(rgbLight, tempSwitch);
                btnName.MouseUpEventHandler += (sender, e) => AddLight(rgbLight);
            }
            else if (common is CurtainModel curtainModel)
                AddCurtain(curtainModel, tempSwitch);
            else if (common is CurtainTrietex curtainTrietex)
                AddCurtain(curtainTrietex, tempSwitch);
            else if (common is CurtainRoller curtainRoller)
                AddCurtain(curtainRoller, tempSwitch);
            else if (common is FanModule fanModule)
            {
                tempSwitch.IsSelected = fanModule.Switch > 0;
                tempSwitch.MouseUpEventHandler += (sender, e) => SwitchFan(fanModule, tempSwitch);
                btnName.MouseUpEventHandler += (sender, e) => ShowFanPage(fanModule);
            }
            else if (common is FoolHeat fh)
            {
                tempSwitch.IsSelected = fh.Status == 1;
                tempSwitch.MouseUpEventHandler += (sender, e) => SwitchFoolHeat(fh, tempSwitch);
                btnName.MouseUpEventHandler += (sender, e) => ShowFoolHeatPage(fh, common.Type == DeviceType.JMFoolHeat);
            }
            else if (common is AC ac)
            {
                tempSwitch.IsSelected = ac.Power == 1;
                var btnSetTemperature = new Button { X = Application.GetRealWidth(400), Width = Application.GetRealWidth(110), Tag = "Temperature", Text = ac.SetTemperature + (ac.TemperatureMode == 0 ? "°C" : "°F"), TextColor = SkinStyle.Current.TextColor1 };
                card.AddChidren(btnSetTemperature);
                var acHandler = new ACHandler { ac = ac, tempSiwtch = tempSwitch, btnSetTemperature = btnSetTemperature, userRoom = this };
                tempSwitch.MouseUpEventHandler += acHandler.OnSwitchClick;
                btnName.MouseUpEventHandler += acHandler.OnACClick;
                System.Threading.Tasks.Task.Run(() => ReadACStatus(ac));
            }
            else if (common is Thermostat thermostat)
            {
                tempSwitch.Tag = "CapillaryACCurMode";
                card.AddChidren(new Button { X = Application.GetRealWidth(300), Width = Application.GetRealWidth(100), Tag = "CapillaryACThermometerValues", TextColor = SkinStyle.Current.TextColor1 });
                card.AddChidren(new Button { X = Application.GetRealWidth(400), Width = Application.GetRealWidth(100), Tag = "CapillaryACHumidityValues", TextColor = SkinStyle.Current.TextColor1 });
                btnName.MouseUpEventHandler += new ThermostatClickHandler { capillaryAC = thermostat, userRoom = this }.OnThermostatClick;
                Control.ControlBytesSend(Command.ReadThermostatExtension, thermostat.SubnetID, thermostat.DeviceID, new byte[] { thermostat.ExtensionID });
            }
            else if (common is FreshAir freshAir)
            {
                tempSwitch.IsSelected = freshAir.SwitchStatus == 1;
                var freshAirHandler = new FreshAirHandler { freshAirCommon = freshAir, tempSiwtch = tempSwitch, context = new FreshAirContext { bLL = new FreshAirBLL(), userRoom = this } };
                tempSwitch.MouseUpEventHandler += freshAirHandler.OnSwitchClick;
                btnName.MouseUpEventHandler += freshAirHandler.OnFreshAirClick;
                Control.ControlBytesSend(Command.FreshAirRead, freshAir.SubnetID, freshAir.DeviceID, new byte[] { freshAir.LoopID });
            }
            else if (common is FreshAirThirdParty thirdParty)
            {
                tempSwitch.IsSelected = thirdParty.SwitchStatus == 1;
                var thirdPartyHandler = new ThirdPartyFreshAirHandler { freshAirCommon = thirdParty, tempSiwtch = tempSwitch, userRoom = this };
                tempSwitch.MouseUpEventHandler += thirdPartyHandler.OnSwitchClick;
                btnName.MouseUpEventHandler += thirdPartyHandler.OnFreshAirClick;
            }
            else if (common is InfraredMode infrared)
                AddInfraredTV(infrared, tempSwitch);
            else if (common is UniversalDevice universalDevice)
                AddIO(universalDevice, card, tempSwitch);
            else if (common is LightDoorLock lightDoorLock)
                AddmLightDoorLock(lightDoorLock, tempSwitch);
            else if (common is SensorCO2 || common is SensorHumidity || common is SensorTVOC)
            {
                tempSwitch.Visible = false;
                if (common is SensorCO2 co2) AddSensorCO2(co2, card);
                else if (common is SensorHumidity humidity) AddSensorHumidity(humidity, card);
                else AddSensorTVOC((SensorTVOC)common, card);
            }
            else if (common is SensorTemperature temperature)
            {
                // The temperature is shown beside the name and read again once a minute, as the other sensors, while
                // the reader is in UserMiddle.updateSensorhreadList (RemoveFromParent and a page switch empty it).
                tempSwitch.Visible = false;
                var btnValues = new Button { X = Application.GetRealWidth(400), Width = Application.GetRealWidth(110), TextColor = SkinStyle.Current.TextColor1, Text = temperature.CurrentTemperature + "°C" };
                card.AddChidren(btnValues);
                var reader = new Thread(() =>
                {
                    while (UserMiddle.updateSensorhreadList.Contains(Thread.CurrentThread))
                    {
                        Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, temperature.SubnetID, temperature.DeviceID, new byte[] { temperature.BigClass, temperature.MinClass, temperature.LoopID });
                        Application.RunOnMainThread(() => btnValues.Text = temperature.CurrentTemperature + "°C");
                        Thread.Sleep(60000);
                    }
                }) { IsBackground = true };
                UserMiddle.updateSensorhreadList.Add(reader);
                reader.Start();
            }
            else if (common is SenMobileDetection)
            {
                tempSwitch.Tag = "Sen";
                btnName.MouseUpEventHandler += (sender, e) => ShowSensorPage(common, btnName);
            }
            else
                tempSwitch.Visible = false;
        }

        #region Update All Status

        /// <summary>
        /// Writes the rounded indoor temperature and humidity onto the thermostat tile. Runs on the
        /// main thread because it touches views, and any exception inside is swallowed so a bad
        /// packet cannot crash the screen.
        /// </summary>
        public static void UpdateThermostatExtensionTempAndHumidityValues(Thermostat cac)
        {
            Application.RunOnMainThread(() =>
            {
                try
                {
                    // curView is null once the screen has been removed, so late status packets are
                    // dropped here.
                    if (curView == null)
                    {
                        return;
                    }
                    //滑行不刷新
                    if (curView.RoomView.Decelerating)
                    {
                        // Skipping the refresh while the list is still flinging avoids rewriting
                        // children mid-scroll; the value is simply picked up by the next packet.
                        return;
                    }
                    //不是当前房间设备刷新过滤
                    var dev = room.DeviceList.Find(obj => obj.SubnetID == cac.SubnetID && obj.DeviceID == cac.DeviceID && obj.LoopID == cac.LoopID && obj.Type == DeviceType.Thermostat);
                    if (dev == null)
                    {
                        return;
                    }
                    // Only direct FrameLayout children are device tiles. The exact type check
                    // means subclasses of FrameLayout are skipped.
                    for (var i = 0; i < curView.RoomView.ChildrenCount; i++)
                    {
                        if (curView.RoomView.GetChildren(i).GetType() == typeof(FrameLayout))
                        {
                            var viewItem = (FrameLayout)curView.RoomView.GetChildren(i);
                            if (viewItem.Tag != null)
                            {
                                // Tiles are matched by the type name and the loop, so only this
                                // thermostat's tile receives these values.
                                if (viewItem.Tag != null && viewItem.Tag.ToString() == cac.Type + "_" + cac.CommonLoopID)
                                {
                                    for (var j = 0; j < viewItem.ChildrenCount; j++)
                                    {
                                        if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                        {
                                            var btn = (Button)viewItem.GetChildren(j);
                                            if (btn.Tag != null)
                                            {
                                                if (btn.Tag.ToString() == "CapillaryACThermometerValues")
                                                {
                                                    // Math.Round uses banker's rounding by default, so
                                                    // 22.5 shows as 22°C and 23.5 as 24°C.
                                                    btn.Text = Math.Round(cac.Indoor_Temperature_Values) + "°C";
                                                }
                                                else if (btn.Tag.ToString() == "CapillaryACHumidityValues")
                                                {
                                                    btn.Text = Math.Round(cac.Indoor_Humidity_Values) + "%";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch { }
            });
        }

        /// <summary>
        /// Swaps the mode icon on the thermostat tile to match the current mode. Unlike the
        /// temperature update, this has no try/catch around its work.
        /// </summary>
        public static void UpdateThermostatModeStatus(Thermostat cac)
        {
            Application.RunOnMainThread(() =>
            {
                if (curView == null)
                {
                    return;
                }
                //滑行不刷新
                if (curView.RoomView.Decelerating)
                {
                    return;
                }
                //不是当前房间设备刷新过滤
                var dev = room.DeviceList.Find(obj => obj.SubnetID == cac.SubnetID && obj.DeviceID == cac.DeviceID && obj.Type == DeviceType.Thermostat);
                if (dev == null)
                {
                    return;
                }
                for (var i = 0; i < curView.RoomView.ChildrenCount; i++)
                {
                    if (curView.RoomView.GetChildren(i).GetType() == typeof(FrameLayout))
                    {
                        var viewItem = (FrameLayout)curView.RoomView.GetChildren(i);
                        if (viewItem.Tag != null)
                        {
                            if (viewItem.Tag != null && viewItem.Tag.ToString() == cac.Type + "_" + cac.CommonLoopID)
                            {
                                for (var j = 0; j < viewItem.ChildrenCount; j++)
                                {
                                    if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                    {
                                        var btn = (Button)viewItem.GetChildren(j);
                                        if (btn.Tag != null)
                                        {
                                            if (btn.Tag != null && btn.Tag.ToString() == "CapillaryACCurMode")
                                            {
                                                // Modes 1 to 5 each map to one icon, and both
                                                // selected and unselected paths are set so the icon
                                                // stays the same whichever state the button is in.
                                                // Any other mode value leaves the current icon in
                                                // place.
                                                switch (cac.CurrentMode)
                                                {
                                                    case 5:
                                                        {
                                                            btn.UnSelectedImagePath = "CapillaryAC/HeatingAndDehumidification.png";
                                                            btn.SelectedImagePath = "CapillaryAC/HeatingAndDehumidification.png";
                                                            break;
                                                        }
                                                    case 1:
                                                        {
                                                            btn.UnSelectedImagePath = "CapillaryAC/Cooling.png";
                                                            btn.SelectedImagePath = "CapillaryAC/Cooling.png";
                                                            break;
                                                        }
                                                    case 2:
                                                        {
                                                            btn.UnSelectedImagePath = "CapillaryAC/Heating.png";
                                                            btn.SelectedImagePath = "CapillaryAC/Heating.png";
                                                            break;
                                                        }
                                                    case 4:
                                                        {
                                                            btn.UnSelectedImagePath = "CapillaryAC/Dehumidification.png";
                                                            btn.SelectedImagePath = "CapillaryAC/Dehumidification.png";
                                                            break;
                                                        }
                                                    case 3:
                                                        {
                                                            btn.UnSelectedImagePath = "CapillaryAC/Aeration.png";
                                                            btn.SelectedImagePath = "CapillaryAC/Aeration.png";
                                                            break;
                                                        }
                                                    default:
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Shows an energy reading in watts on the tile whose tag equals updataFlag. Only the
        /// button tagged with the LightEnergySwitch type name is changed.
        /// </summary>
        public static void UpdataEnergy(string updataFlag, int energy)
        {
            Application.RunOnMainThread(() =>
            {
                if (curView == null)
                {
                    return;
                }
                //滑行不刷新
                if (curView.RoomView.Decelerating)
                {
                    return;
                }
                // There is no room-device filter here; the caller's flag alone decides which tile
                // is updated.
                for (var i = 0; i < curView.RoomView.ChildrenCount; i++)
                {
                    if (curView.RoomView.GetChildren(i).GetType() == typeof(FrameLayout))
                    {
                        var viewItem = (FrameLayout)curView.RoomView.GetChildren(i);
                        if (viewItem.Tag != null)
                        {
                            if (viewItem.Tag != null && viewItem.Tag.ToString() == updataFlag)
                            {
                                for (var j = 0; j < viewItem.ChildrenCount; j++)
                                {
                                    if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                    {
                                        var btn = (Button)viewItem.GetChildren(j);
                                        if (btn.Tag != null)
                                        {
                                            if (btn.Tag.ToString() == DeviceType.LightEnergySwitch.ToString())
                                            {
                                                btn.Text = energy + " W";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Sets the floor-heating tile's temperature label. This path does not check Decelerating,
        /// so it also refreshes while scrolling.
        /// </summary>
        public static void Update_FoolHeatPanel_WorkingTemp(string updataFalg, byte workingTemp)
        {
            Application.RunOnMainThread(() =>
            {
                if (curView == null)
                {
                    return;
                }
                // Assumes RoomView is not null. The power update below checks it, but this one
                // does not.
                for (var i = 0; i < curView.RoomView.ChildrenCount; i++)
                {
                    if (curView.RoomView.GetChildren(i).GetType() == typeof(FrameLayout))
                    {
                        var viewItem = (FrameLayout)curView.RoomView.GetChildren(i);
                        if (viewItem.Tag != null && viewItem.Tag.ToString() == updataFalg)
                        {
                            for (var j = 0; j < viewItem.ChildrenCount; j++)
                            {
                                if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                {
                                    var btn = (Button)viewItem.GetChildren(j);
                                    if (btn.Tag != null && btn.Tag.ToString() == "Temperature")
                                    {
                                        btn.Text = workingTemp + "°";
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Selects the floor-heating switch button when power is non-zero and clears it when power
        /// is 0.
        /// </summary>
        public static void Update_FoolHeatPanel_Power(string updataFalg, byte power)
        {
            Application.RunOnMainThread(() =>
            {
                if ((curView == null) || (curView.RoomView == null))
                {
                    return;
                }
                for (var i = 0; i < curView.RoomView.ChildrenCount; i++)
                {
                    if (curView.RoomView.GetChildren(i).GetType() == typeof(FrameLayout))
                    {
                        var viewItem = (FrameLayout)curView.RoomView.GetChildren(i);
                        if (viewItem.Tag != null && viewItem.Tag.ToString() == updataFalg)
                        {
                            for (var j = 0; j < viewItem.ChildrenCount; j++)
                            {
                                if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                {
                                    var btn = (Button)viewItem.GetChildren(j);
                                    if (btn.Tag != null && btn.Tag.ToString() == "Switch")
                                    {
                                        if (power == 0)
                                        {
                                            btn.IsSelected = false;
                                        }
                                        else
                                        {
                                            btn.IsSelected = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Sets the air-conditioning tile's temperature label to workingTemp. The temperatureMode
        /// argument is not used in the shown code.
        /// </summary>
        public static void Update_ACPanel_WorkingTemp(string updataFalg, byte workingTemp, byte temperatureMode)
        {
            Application.RunOnMainThread(() =>
            {
                if (curView == null)
                {
                    return;
                }
                for (var i = 0; i < curView.RoomView.ChildrenCount; i++)
                {
                    if (curView.RoomView.GetChildren(i).GetType() == typeof(FrameLayout))
                    {
                        var viewItem = (FrameLayout)curView.RoomView.GetChildren(i);
                        if (viewItem.Tag != null && viewItem.Tag.ToString() == updataFalg)
                        {
                            for (var j = 0; j < viewItem.ChildrenCount; j++)
                            {
                                if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                {
                                    var btn = (Button)viewItem.GetChildren(j);
                                    if (btn.Tag != null)
                                    {
                                        ACMethod acMethod = new ACMethod();
                                        if (btn.Tag.ToString() == "Temperature")
                                        {
                                            btn.Text = workingTemp + "°";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Hands the mode byte to ACMethod, which picks the mode icon for the button tagged "Mode".
        /// </summary>
        public static void Update_ACPanel_ModeIcon(string updataFalg, byte mode)
        {
            Application.RunOnMainThread(() =>
            {
                if (curView == null)
                {
                    return;
                }
                for (var i = 0; i < curView.RoomView.ChildrenCount; i++)
                {
                    if (curView.RoomView.GetChildren(i).GetType() == typeof(FrameLayout))
                    {
                        var viewItem = (FrameLayout)curView.RoomView.GetChildren(i);
                        if (viewItem.Tag != null && viewItem.Tag.ToString() == updataFalg)
                        {
                            for (var j = 0; j < viewItem.ChildrenCount; j++)
                            {
                                if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                {
                                    var btn = (Button)viewItem.GetChildren(j);
                                    if (btn.Tag != null)
                                    {
                                        ACMethod acMethod = new ACMethod();
                                        if (btn.Tag.ToString() == "Mode")
                                        {
                                            acMethod.UpdataACHostModeIcon(mode, btn);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Hands the fan speed byte to ACMethod, which picks the fan icon for the button tagged
        /// "Wind".
        /// </summary>
        public static void Update_ACPanel_FanIcon(string updataFalg, byte fanMode)
        {
            Application.RunOnMainThread(() =>
            {
                if (curView == null)
                {
                    return;
                }
                for (var i = 0; i < curView.RoomView.ChildrenCount; i++)
                {
                    if (curView.RoomView.GetChildren(i).GetType() == typeof(FrameLayout))
                    {
                        var viewItem = (FrameLayout)curView.RoomView.GetChildren(i);
                        if (viewItem.Tag != null && viewItem.Tag.ToString() == updataFalg)
                        {
                            for (var j = 0; j < viewItem.ChildrenCount; j++)
                            {
                                if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                {
                                    var btn = (Button)viewItem.GetChildren(j);
                                    if (btn.Tag != null)
                                    {
                                        ACMethod acMethod = new ACMethod();
                                        if (btn.Tag.ToString() == "Wind")
                                        {
                                            acMethod.UpdataACHostWindIcon(fanMode, btn);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Selects the air-conditioning switch button when power is non-zero and clears it
        /// otherwise. Returns early if the screen or its scroll view is gone.
        /// </summary>
        public static void Update_ACPanel_Power(string updataFalg, byte power)
        {
            Application.RunOnMainThread(() =>
            {
                if ((curView == null) || (curView.RoomView == null))
                {
                    return;
                }
                for (var i = 0; i < curView.RoomView.ChildrenCount; i++)
                {
                    if (curView.RoomView.GetChildren(i).GetType() == typeof(FrameLayout))
                    {
                        var viewItem = (FrameLayout)curView.RoomView.GetChildren(i);
                        if (viewItem.Tag != null && viewItem.Tag.ToString() == updataFalg)
                        {
                            for (var j = 0; j < viewItem.ChildrenCount; j++)
                            {
                                if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                {
                                    var btn = (Button)viewItem.GetChildren(j);
                                    if (btn.Tag != null)
                                    {
                                        ACMethod acMethod = new ACMethod();
                                        if (btn.Tag.ToString() == "Switch")
                                        {
                                            if (power == 0)
                                            {
                                                btn.IsSelected = false;
                                            }
                                            else
                                            {
                                                btn.IsSelected = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 远程网络等状态更新
        /// </summary>
        /// <param name="common"></param>
        public static void UpdataDeviceStatus(Common common)
        {
            // The work is queued to a pool thread, which then posts back to the main thread. The
            // catch below only covers the posting itself; exceptions raised inside the main-thread
            // lambda are not caught by it.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    Application.RunOnMainThread(() =>
                    {
                        if ((curView == null) || (curView.RoomView == null))
                        {
                            return;
                        }
                        for (var i = 0; i < curView.RoomView.ChildrenCount; i++)
                        {
                            if (curView.RoomView.GetChildren(i).GetType() == typeof(FrameLayout))
                            {
                                var viewItem = (FrameLayout)curView.RoomView.GetChildren(i);
                                // Tiles here are keyed as the type name plus "_" plus the loop ID,
                                // for example "LightSwitch_3", so this tag must match the one used
                                // when the tile was built.
                                if (viewItem.Tag != null && viewItem.Tag.ToString() == (common.Type.ToString() + "_" + common.CommonLoopID))
                                {
                                    for (var j = 0; j < viewItem.ChildrenCount; j++)
                                    {
                                        // All light kinds and the fan module share one rule: the
                                        // button shows on when brightness or switch state is
                                        // non-zero.
                                        if (common.Type == DeviceType.LightCCT || common.Type == DeviceType.LightRGB || common.Type == DeviceType.LightDALI || common.Type == DeviceType.LightRGBW || common.Type == DeviceType.LightLogic || common.Type == DeviceType.LightSwitch || common.Type == DeviceType.LightDimming || common.Type == DeviceType.LightMixSwitch || common.Type == DeviceType.LightMixDimming || common.Type == DeviceType.LightEnergySwitch || common.Type == DeviceType.LightSwitchSocket || common.Type == DeviceType.FanModule)
                                        {
                                            if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                            {
                                                var btn = (Button)viewItem.GetChildren(j);
                                                try
                                                {
                                                    if (common.Type == DeviceType.LightRGB || common.Type == DeviceType.LightLogic)
                                                    {
                                                        // LightRGB is cast to LightLogic here. If the object
                                                        // is not that class, the cast throws and the
                                                        // surrounding empty catch leaves the button
                                                        // unchanged.
                                                        if (((LightLogic)common).CurrentBrightness == 0)
                                                        {
                                                            btn.IsSelected = false;
                                                        }
                                                        else
                                                        {
                                                            btn.IsSelected = true;
                                                        }
                                                    }
                                                    else if (common.Type == DeviceType.LightSwitch || common.Type == DeviceType.LightMixSwitch || common.Type == DeviceType.LightSwitchSocket || common.Type == DeviceType.LightEnergySwitch)
                                                    {
                                                        if (((LightSwitch)common).CurrentBrightness == 0)
                                                        {
                                                            btn.IsSelected = false;
                                                        }
                                                        else
                                                        {
                                                            btn.IsSelected = true;
                                                        }
                                                    }
                                                    else if (common.Type == DeviceType.LightDimming || common.Type == DeviceType.LightMixDimming || common.Type == DeviceType.LightDALI)
                                                    {
                                                        if (((LightDimming)common).CurrentBrightness == 0)
                                                        {
                                                            btn.IsSelected = false;
                                                        }
                                                        else
                                                        {
                                                            btn.IsSelected = true;
                                                        }
                                                    }
                                                    else if (common.Type == DeviceType.FanModule)
                                                    {
                                                        if (((FanModule)common).Switch == 0)
                                                        {
                                                            btn.IsSelected = false;
                                                        }
                                                        else
                                                        {
                                                            btn.IsSelected = true;
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            else if (viewItem.GetChildren(j).GetType() == typeof(HorizontalSeekBar))
                                            {
                                                // The seek bar's Tag is expected to hold a DateTime.
                                                // A null or non-DateTime tag throws here, and
                                                // nothing catches it inside this lambda.
                                                if (3 < (DateTime.Now - (DateTime)(viewItem.GetChildren(j).Tag)).TotalSeconds)
                                                {
                                                }
                                            }
                                        }
                                        else if (common.Type == DeviceType.FoolHeat)
                                        {
                                            if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                            {
                                                var btn = (Button)viewItem.GetChildren(j);
                                                if (btn.Tag != null)
                                                {
                                                    if (btn.Tag.ToString() == "Switch")
                                                    {
                                                        if (((FoolHeat)common).Status == 0)
                                                        {
                                                            btn.IsSelected = false;
                                                        }
                                                        else
                                                        {
                                                            btn.IsSelected = true;
                                                        }
                                                    }
                                                    else if (btn.Tag.ToString() == "Temperature")
                                                    {
                                                        // Floor heating shows the raw working temperature
                                                        // with a degree sign and no unit conversion.
                                                        btn.Text = ((FoolHeat)common).WorkingTemperature + "°";
                                                    }
                                                }
                                            }
                                        }
                                        else if (common.Type == DeviceType.JMFoolHeat)
                                        {
                                            if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                            {
                                                var btn = (Button)viewItem.GetChildren(j);
                                                if (btn.Tag != null && btn.Tag.ToString() == "Switch")
                                                {
                                                    if (((JMFoolHeat)common).Status == 0)
                                                    {
                                                        btn.IsSelected = false;
                                                    }
                                                    else
                                                    {
                                                        btn.IsSelected = true;
                                                    }
                                                }
                                            }
                                        }
                                        else if (common.Type == DeviceType.HVAC || common.Type == DeviceType.ACInfrared)
                                        {
                                            // The cast is done before the child type check, so it
                                            // runs once per child; a non-AC object with an HVAC or
                                            // infrared type would throw on every tile child.
                                            var ac = (AC)common;
                                            if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                            {
                                                var btn = (Button)viewItem.GetChildren(j);
                                                if (btn.Tag != null)
                                                {
                                                    ACMethod acMethod = new ACMethod();
                                                    if (btn.Tag.ToString() == "Switch")
                                                    {
                                                        if (ac.Power == 0)
                                                        {
                                                            btn.IsSelected = false;
                                                        }
                                                        else
                                                        {
                                                            btn.IsSelected = true;
                                                        }
                                                    }
                                                    else if (btn.Tag.ToString() == "Temperature")
                                                    {
                                                        // Temperature text depends on the set mode, so
                                                        // ACMethod is given both the device and its mode.
                                                        acMethod.UpdataACModeTemperature(ac, ac.SetMode, btn, true);
                                                    }
                                                    else if (btn.Tag.ToString() == "Mode")
                                                    {
                                                        acMethod.UpdataACHostModeIcon(ac.SetMode, btn);
                                                    }
                                                    else if (btn.Tag.ToString() == "Wind")
                                                    {
                                                        acMethod.UpdataACHostWindIcon(ac.SetFanSpeed, btn);
                                                    }
                                                }
                                            }
                                        }
                                        else if (common.Type == DeviceType.FreshAir)
                                        {
                                            var freshAir = (FreshAir)common;
                                            if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                            {
                                                var btn = (Button)viewItem.GetChildren(j);
                                                if (btn.Tag != null)
                                                {
                                                    FreshAirBLL bLL = new FreshAirBLL();
                                                    if (btn.Tag.ToString() == "Switch")
                                                    {
                                                        if (freshAir.SwitchStatus == 0)
                                                        {
                                                            btn.IsSelected = false;
                                                        }
                                                        else
                                                        {
                                                            btn.IsSelected = true;
                                                        }
                                                    }
                                                    else if (btn.Tag.ToString() == "Temperature")
                                                    {
                                                        btn.Text = freshAir.InTemp + "°";
                                                    }
                                                    else if (btn.Tag.ToString() == "Mode")
                                                    {
                                                        // Only the unselected image is changed, so a button
                                                        // drawn in its selected state keeps its old icon.
                                                        btn.UnSelectedImagePath = bLL.GetModeIcon(freshAir.SetPattern);
                                                    }
                                                    else if (btn.Tag.ToString() == "Wind")
                                                    {
                                                        btn.UnSelectedImagePath = bLL.GetWindIcon(freshAir.WindSpeed);
                                                    }
                                                }
                                            }
                                        }
                                        else if (common.Type == DeviceType.FreshAirThirdParty)
                                        {
                                            var freshAir = (FreshAirThirdParty)common;
                                            if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                            {
                                                var btn = (Button)viewItem.GetChildren(j);
                                                if (btn.Tag != null)
                                                {
                                                    if (btn.Tag.ToString() == "Switch")
                                                    {
                                                        if (freshAir.SwitchStatus == 0)
                                                        {
                                                            btn.IsSelected = false;
                                                        }
                                                        else
                                                        {
                                                            btn.IsSelected = true;
                                                        }
                                                    }
                                                    else if (btn.Tag.ToString() == "Temperature")
                                                    {
                                                        btn.Text = freshAir.InTemp + "°";
                                                    }
                                                    else if (btn.Tag.ToString() == "Mode")
                                                    {
                                                        // The third-party fresh-air unit uses the shared
                                                        // JMFreshAirBLL instance instead of a new helper for
                                                        // each button.
                                                        btn.UnSelectedImagePath = JMFreshAirBLL.Current.GetModeIcon(freshAir.SetMode);
                                                    }
                                                    else if (btn.Tag.ToString() == "Wind")
                                                    {
                                                        btn.UnSelectedImagePath = JMFreshAirBLL.Current.GetWindIcon(freshAir.SetWindSpeed);
                                                    }
                                                }
                                            }
                                        }
                                        else if (common.Type == DeviceType.CurtainModel)
                                        {
                                        }
                                        else if (common.Type == DeviceType.SensorMobileDetection)
                                        {
                                            if (viewItem.GetChildren(j).GetType() == typeof(Button))
                                            {
                                                var btn = (Button)viewItem.GetChildren(j);
                                                if (btn.Tag != null)
                                                {
                                                    SenMobileDetection senMobileDetection = (SenMobileDetection)common;
                                                    if (btn.Tag.ToString() == "Sen")
                                                    {
                                                        // The sensor's status code is turned into display
                                                        // text by Utlis rather than shown as a number.
                                                        btn.Text = Utlis.GetSensorCurrentStatusString(senMobileDetection.Status);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    });
                }
                catch (Exception e)
                {
                    // Only exceptions raised while posting to the main thread reach this log line.
                    Utlis.WriteLine(e.Message);
                }
            });
        }

        #endregion Update All Status

        /// <summary>
        /// Static, so the update methods can filter by the room that is currently shown; it holds
        /// its value after the screen closes.
        /// </summary>
        private static Room room;//当前房间
        private string roomFilePath;
        private System.Collections.Generic.List<string> showList;//显示设备
        private VerticalScrolViewLayout RoomView;//上下滑竖直方向滚动条

        private System.Threading.Thread readEnergyThead;//读取所有能耗
        /// <summary>
        /// Static, so it outlives this screen and is shared by every instance.
        /// </summary>
        public static System.Action ReadAirAction;//读取净化器

        private System.Collections.Generic.List<Common> EnergtLightList = new List<Common>();

        Button btnformaldehydeValues;
        Button btnTvocValues;
        Button btnco2Values;
        Button btnhumidityValues;
        Button btnPM25Values;
        Button btnTempSensorValues;

        /// <summary>
        /// Detaches the view first, then stops the background reader threads so none keep polling
        /// for a screen that is gone.
        /// </summary>
        public override void RemoveFromParent()
        {
            base.RemoveFromParent();
            // The list is shared through UserMiddle. It is cleared after the aborts so the same
            // threads are not aborted again next time.
            foreach (var thread in UserMiddle.updateSensorhreadList)
            {
                // Thread.Abort raises ThreadAbortException inside the target thread; where the
                // runtime does not support it (.NET 5+), it throws, and the thread runs on.
                try { thread.Abort(); } catch (System.PlatformNotSupportedException) { }
                Utlis.WriteLine("abortThread");
            }
            UserMiddle.updateSensorhreadList.Clear();
            if (readEnergyThead != null)
            {
                try { readEnergyThead.Abort(); } catch (System.PlatformNotSupportedException) { }
            }
            // Clearing curView last makes every pending or later status callback return early.
            curView = null;
        }
    }
}
