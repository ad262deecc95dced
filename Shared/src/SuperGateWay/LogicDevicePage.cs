/*
 * Shows a device-category picker for a gateway: a title bar with back and search buttons, a
 * header, and a scrolling list of ten fixed categories, drawn only when the gateway already has
 * devices in Commons. Choosing a category maps its label to one or more DeviceType values and
 * opens a DeviceTypePage for them. The search button runs refreshDeviceList, which empties
 * superGateWay.Commons and rebuilds it in the background from the device files the Control layer
 * returns, saving as it goes. When the rebuild ends, this page is replaced by a freshly built one
 * so the category list is redrawn against the new data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Shared;
using Shared.SimpleControl;
using R = Shared.SimpleControl.R;

namespace SuperGateWay
{
    public class LogicDevicePage : FrameLayout
    {
        GateWay gateWay;
        public LogicDevicePage()
        {
            Tag = "Logic";
        }

        public void Show(GateWay superGateWay)
        {
            gateWay = superGateWay;
            BackgroundColor = 0xFF1F1F1F;

            #region add title
            // Blank 30-unit spacer at the top; the title bar below starts at Y = 30 so it sits
            // under it.
            AddChidren(new Button() { Height = Application.GetRealHeight(30) });
            FrameLayout frameLayout = new FrameLayout() { Height = Application.GetRealHeight(100), Y = Application.GetRealHeight(30) };
            AddChidren(frameLayout);
            Button title = new Button()
            {
                TextID = R.MyInternationalizationString.adddevice,
                TextSize = 17
            };

            frameLayout.AddChidren(title);

            Button backbottn = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterY,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };

            frameLayout.AddChidren(backbottn);

            // Back closes the page by detaching it, and it reacts on mouse down rather than up.
            backbottn.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };

            Button search = new Button
            {
                Width = Application.GetMinRealAverage(60),
                Height = Application.GetMinRealAverage(80),
                X = Application.GetRealWidth(550),
                Gravity = Gravity.CenterY,
                UnSelectedImagePath = "MusicIcon/seekdevice.png"
            };
            frameLayout.AddChidren(search);

            // Search reloads the devices, then rebuilds the page on the main thread: this instance
            // is removed and a new LogicDevicePage is added and shown, so the rows reflect the
            // refreshed Commons.
            search.MouseUpEventHandler += (sender, e) =>
            {
                refreshDeviceList(superGateWay, 
                    () =>
                    {
                        Application.RunOnMainThread(
                        () =>
                        {
                            RemoveFromParent();
                            LogicDevicePage logicDevicePage = new LogicDevicePage();
                            MainPage.MainFrameLayout.AddChidren(logicDevicePage);
                            logicDevicePage.Show(superGateWay);
                        });
                    });
            };

            #endregion




            #region  select devive title

            FrameLayout headerLayout = new FrameLayout() { Y = frameLayout.Bottom,
                Height = Application.GetRealHeight(100),BackgroundColor = 0xFF0F0F0F };

            AddChidren(headerLayout);

            Button selectTitle = new Button()
            {
                Width = Application.GetRealWidth(200),
                TextID = R.MyInternationalizationString.selectdevice,
                TextSize = 16,
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(40)
            };

            headerLayout.AddChidren(selectTitle);

            #endregion

            #region  device all kind
            VerticalScrolViewLayout devicelist = new VerticalScrolViewLayout();
            devicelist.Y = headerLayout.Bottom;
            // The list takes the rest of the design height: 30 spacer + 100 title bar = 130, then
            // the 100-unit header. For example, if DesignHeight were 1000, 770 would be left for
            // the list.
            devicelist.Height = Application.GetRealHeight(Application.DesignHeight - 130 - 100);
            devicelist.BackgroundColor = 0xFF2F2F2F;
            AddChidren(devicelist);

            // With no loaded devices no categories are drawn and the list stays empty until search
            // fills Commons and the page is rebuilt.
            if (superGateWay.Commons.Count == 0)
                return;

            // Row labels are localized strings, and the click handler later matches on these same
            // strings, so the order here only sets the display order.
            List<string> types = new List<string>();
            types.Add(Language.StringByID(R.MyInternationalizationString.Lights));
            types.Add(Language.StringByID(R.MyInternationalizationString.Curtains));
            types.Add(Language.StringByID(R.MyInternationalizationString.AC));
            types.Add(Language.StringByID(R.MyInternationalizationString.MusicModel));
            types.Add(Language.StringByID(R.MyInternationalizationString.FoolHeat));
            types.Add(Language.StringByID(R.MyInternationalizationString.ReshAirRead));
            types.Add(Language.StringByID(R.MyInternationalizationString.Button));
            types.Add(Language.StringByID(R.MyInternationalizationString.Sensor));
            types.Add(Language.StringByID(R.MyInternationalizationString.DoorLock));
            types.Add(Language.StringByID(R.MyInternationalizationString.DryContactPanel));

            foreach (string devicetype in types)
            {
                #region device type 
                RowLayout rowLayout = new RowLayout() { Height = Application.GetRealHeight(100), BackgroundColor = 0xFF323232 };

                devicelist.AddChidren(rowLayout);

                Button devicetypename = new Button()
                {
                    Width = Application.GetRealWidth(200),
                    Text = devicetype,
                    TextAlignment = TextAlignment.CenterY,
                    X = Application.GetRealWidth(40)
                };

           

                rowLayout.AddChidren(devicetypename);

                Button nextbtn = new Button
                {
                    Width = Application.GetRealWidth(87),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "MusicIcon/Next.png",
                    SelectedImagePath = "MusicIcon/NextSelecte.png",
                    X = Application.GetRealWidth(550)
                };

                rowLayout.AddChidren(nextbtn);

                // Maps the row's label back to device types by comparing it with the same
                // localized strings, and the first matching branch wins; e.g. Lights yields
                // LightDimming and LightSwitch. A label that matches none leaves devs empty, and
                // DeviceTypePage is still opened with it.
                EventHandler<MouseEventArgs> eventHandler = (sender, e) =>
                {
                    List<DeviceType> devs = new List<DeviceType>();
                    if (devicetype == Language.StringByID(R.MyInternationalizationString.Lights))
                    {
                        devs.Add(DeviceType.LightDimming);
                        devs.Add(DeviceType.LightSwitch);
                    }
                    else if (devicetype == Language.StringByID(R.MyInternationalizationString.Curtains))
                    {
                        devs.Add(DeviceType.CurtainModel);
                        devs.Add(DeviceType.CurtainRoller);
                    }
                    else if (devicetype == Language.StringByID(R.MyInternationalizationString.AC))
                    {
                        devs.Add(DeviceType.HVAC);
                    }
                    else if (devicetype == Language.StringByID(R.MyInternationalizationString.MusicModel))
                    {
                        devs.Add(DeviceType.MusicModel);
                    }
                    else if (devicetype == Language.StringByID(R.MyInternationalizationString.FoolHeat))
                    {
                        devs.Add(DeviceType.FoolHeat);
                    }
                    else if (devicetype == Language.StringByID(R.MyInternationalizationString.Button))
                    {
                        devs.Add(DeviceType.MechanicalSwitch);
                        devs.Add(DeviceType.AutomaticSwitch);
                    }
                    else if (devicetype == Language.StringByID(R.MyInternationalizationString.ReshAirRead))
                    {
                        devs.Add(DeviceType.FreshAir);
                    }
                    else if (devicetype == Language.StringByID(R.MyInternationalizationString.Sensor))
                    {
                        devs.Add(DeviceType.Sensor);
                    }
                    else if(devicetype == Language.StringByID(R.MyInternationalizationString.DoorLock))
                    {
                        devs.Add(DeviceType.DoorLock);
                    }
                    else if(devicetype == Language.StringByID(R.MyInternationalizationString.DryContactPanel))
                    {
                        devs.Add(DeviceType.DryContact);
                    }

                    // The loading indicator shows until the main thread runs the queued step,
                    // which hides it and then opens DeviceTypePage with the chosen types, the
                    // row's label as its title, and the gateway.
                    MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                    Task.Run(() =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                            // 设备显示
                            DeviceTypePage deviceTypePage = new DeviceTypePage();
                            MainPage.MainFrameLayout.AddChidren(deviceTypePage);
                            deviceTypePage.Show(devs, devicetypename.Text, superGateWay);
                        });
                    });
                };

                // The same handler is attached to the row and both its buttons, so a tap anywhere
                // on the row opens the category.
                rowLayout.MouseUpEventHandler += eventHandler;
                devicetypename.MouseUpEventHandler += eventHandler;
                nextbtn.MouseUpEventHandler += eventHandler;

                #endregion
            }
            #endregion

        }

        /// <summary>
        /// Rebuilds superGateWay.Commons from the device files and then calls action on the main
        /// thread. Commons is emptied first, so anything reading it during the load sees a partial
        /// list. Each file is fetched by UID (its name minus .json) and deserialized to
        /// SuperCommon. Each object's function field is then parsed as a JSON list of Function
        /// entries, and each entry's sid is turned into a SuperGateWayCommon through
        /// SuperCommon.GetCommon.
        /// </summary>
        async void refreshDeviceList(GateWay superGateWay,Action action)
        {
            superGateWay.Commons.Clear();

            MainPage.Loading.Start();

            await Task.Run(() =>
            {
                try
                {
                    List<string> jsonFilePath = Control.GetDevicesUidList();
                    // A null UID list ends the load early, but the finally block below still runs
                    // action.
                    if (jsonFilePath == null)
                        return;

                    foreach (var item in jsonFilePath)
                    {
                        // A device file that fails to load or parse is skipped, and the rest
                        // still load.
                        try
                        {
                            string json = Control.GetDeviceByUID(item.Replace(".json", ""));
                            if (json == null)
                                continue ;

                            SuperCommon superCommon = Newtonsoft.Json.JsonConvert.DeserializeObject<SuperCommon>(json);
                            if (superCommon == null)
                                continue ;

                            foreach (var common in superCommon.objects)
                            {
                                // Objects with no function key, or with a null value there, are
                                // skipped. The value is itself a JSON string holding a list of
                                // Function entries.
                                string function = common.ContainsKey("function") ? common["function"]?.ToString() : null;
                                if (function == null)
                                    continue ;

                                List<Function> functons
                                    = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Function>>(function);

                                if (functons == null)
                                    continue ;

                                foreach (var funct in functons)
                                {
                                    SuperGateWayCommon device = SuperCommon.GetCommon(funct.sid, superGateWay);

                                    if (device ==  null)
                                        continue;

                                    // A device is added only if no entry with the same Type and
                                    // CommonLoopID is present, so two functions pointing at one
                                    // loop yield one device. Only a newly added device is named,
                                    // from the object's name or an empty string, and the list is
                                    // saved right away.
                                    if(superGateWay.Commons.Find(c=>c.Type == device.Type &&
                                    c.CommonLoopID == device.CommonLoopID) == null)
                                    {
                                        superGateWay.Commons.Add(device);

                                        if(common.ContainsKey("name") && common["name"] != null)
                                        {
                                            device.Name = common["name"]?.ToString();
                                        }
                                        else
                                        {
                                            device.Name = "";
                                        }
                                        superGateWay.save("DeviceListFilePath");
                                    }

                                    // Functions without a sid are not recorded on the device.
                                    if (funct.sid != null)
                                        device.functions.Add(funct);
                                }
                            }
                        }
                        catch { }
                    }
                    // This final save covers the whole rebuilt list, including the case where no
                    // device was new and the per-device save never ran.
                    superGateWay.save("DeviceListFilePath");
                }
                catch
                {
                }
                finally
                {
                    // Runs in finally so the caller's continuation fires whether the load
                    // completed, stopped early or threw.
                    Application.RunOnMainThread(() =>
                    {
                        action();
                    });
                }

            });

            // Hidden only after the background work completes; by then action may already be
            // queued on the main thread.
            MainPage.Loading.Hide();
        }
    }
}
