/*
 * Builds a full-screen page that lists a gateway's device categories and opens a per-category page
 * when a row is tapped. Show lays out a top spacer, a header with back and refresh buttons, a
 * label bar and a scroll list, and adds the category rows only when the gateway's Commons list is
 * not empty. A tap on a row turns its label back into one or more DeviceType values and hands
 * them, with the label and gateway, to a new DeviceStateTpye page. Refresh runs refreshDeviceList,
 * which rebuilds Commons from the stored device files on a worker thread. Its callback then swaps
 * this page for a fresh instance so the rows are built from the new list.
 */
using System;
using System.Collections.Generic;
using Shared;
using Shared.SimpleControl;
using MyInternationalizationString = Shared.SimpleControl.R.MyInternationalizationString;

namespace SuperGateWay
{
    public class DeviceStateCondition : FrameLayout
    {
        GateWay gateWay = null;

        public DeviceStateCondition()
        {
            Tag = "Logic";
        }

        public void Show(GateWay superGateWay)
        {
            gateWay = superGateWay;
            this.BackgroundColor = 0xff1f1f1f;
            // An empty button sits in the top 30 design units as a spacer, and the header below
            // starts at Y = 30 to leave that strip clear.
            this.AddChidren(new Button { Height = Application.GetRealHeight(30) });

            FrameLayout controlMeg = new FrameLayout { Height = Application.GetRealHeight(100), Y = Application.GetRealHeight(30) };

            this.AddChidren(controlMeg);

            Button title = new Button
            {
                TextID = MyInternationalizationString.devicestate,
                TextSize = 17,
            };
            controlMeg.AddChidren(title);

            Button back = new Button
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            controlMeg.AddChidren(back);
            // The back button acts on mouse down, while the other controls act on mouse up; it
            // only detaches this page from its parent.
            back.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };

            Button Refresh = new Button
            {
                Width = Application.GetMinRealAverage(60),
                Height = Application.GetMinRealAverage(80),
                X = Application.GetRealWidth(550),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/seekdevice.png",
            };
            controlMeg.AddChidren(Refresh);
            Refresh.MouseUpEventHandler += (sender, e) =>
            {
                // The callback is invoked from refreshDeviceList's finally block, so the page is
                // rebuilt even when reading the device list fails. A new instance is shown instead
                // of calling Show again, because Show only appends children and would stack a
                // second layout on this one.
                refreshDeviceList(superGateWay, () =>
                {
                    Application.RunOnMainThread(() =>
                    {
                        RemoveFromParent();
                        var conditionPage = new DeviceStateCondition();
                        MainPage.MainFrameLayout.AddChidren(conditionPage);
                        conditionPage.Show(superGateWay);
                    });
                });
            };

            FrameLayout Message = new FrameLayout { Y = controlMeg.Bottom, Height = Application.GetRealHeight(100), BackgroundColor = 0xff0f0f0f };
            this.AddChidren(Message);


            Button devicelistshow = new Button
            {
                Width = Application.GetRealWidth(200),
                TextID = MyInternationalizationString.selectdevice,
                TextSize = 16,
                TextAlignment = TextAlignment.CenterLeft,
                X = Application.GetRealWidth(40),
            };
            Message.AddChidren(devicelistshow);

            VerticalScrolViewLayout DeviceList = new VerticalScrolViewLayout();
            DeviceList.Y = Message.Bottom;
            // Fills the height left under the fixed bars: 130 is the 30-unit spacer plus the
            // 100-unit header, and 100 is the label bar. With a design height of 1136, for
            // example, the list gets 1136 - 230 = 906 units before scaling.
            DeviceList.Height = Application.GetRealHeight(Application.DesignHeight - 130 - 100);
            DeviceList.BackgroundColor = 0xff2f2f2f;
            this.AddChidren(DeviceList);

            // With no devices loaded, the page keeps its header and an empty list, and no category
            // rows exist until a refresh fills Commons. Once Commons has any entry, every category
            // row is shown, whether or not devices of that type were found.
            if (superGateWay.Commons.Count == 0)
            {
                return;
            }

            // The rows hold localized strings, and the tap handler matches on these same strings.
            // If two labels were equal in the current language, the earlier branch would win for
            // both rows.
            List<string> devicetypelist = new List<string>();
            devicetypelist.Add(Language.StringByID(MyInternationalizationString.Lights));
            devicetypelist.Add(Language.StringByID(MyInternationalizationString.Curtains));
            devicetypelist.Add(Language.StringByID(MyInternationalizationString.AC));
            devicetypelist.Add(Language.StringByID(MyInternationalizationString.MusicModel));
            devicetypelist.Add(Language.StringByID(MyInternationalizationString.FoolHeat));
            devicetypelist.Add(Language.StringByID(MyInternationalizationString.ReshAirRead));
            devicetypelist.Add(Language.StringByID(MyInternationalizationString.Button));
            devicetypelist.Add(Language.StringByID(MyInternationalizationString.Sensor));
            devicetypelist.Add(Language.StringByID(MyInternationalizationString.DoorLock));
            devicetypelist.Add(Language.StringByID(MyInternationalizationString.DryContactPanel));
            // Each foreach iteration gets its own devicetype variable, so each row's handler
            // captures its own label.
            foreach (var devicetype in devicetypelist)
            {
                RowLayout DeviceName = new RowLayout { Height = Application.GetRealHeight(100), BackgroundColor = 0xff323232 };
                DeviceList.AddChidren(DeviceName);

                Button devicetypename = new Button
                {
                    Width = Application.GetRealWidth(200),
                    Text = devicetype,
                    TextAlignment = TextAlignment.CenterLeft,
                    X = Application.GetRealWidth(40),
                };
                DeviceName.AddChidren(devicetypename);

                Button dataSource = new Button
                {
                    Width = Application.GetRealWidth(87),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "MusicIcon/Next.png",
                    SelectedImagePath = "MusicIcon/NextSelecte.png",
                    X = Application.GetRealWidth(550),
                };
                DeviceName.AddChidren(dataSource);

                // One handler is attached to the row, its label and its arrow button, so a tap
                // anywhere on the row opens the same page.
                EventHandler<MouseEventArgs> rowMouseUpEventHandler = (sender, e) =>
               {
                   // The category is recovered by comparing the row label with each localized
                   // string. For example, the Lights row gives [LightDimming, LightSwitch], and a
                   // label matching no branch leaves the list empty.
                   var list = new List<DeviceType>();

                   if (devicetype == Language.StringByID(MyInternationalizationString.Lights))
                   {
                       list.Add(DeviceType.LightDimming);
                       list.Add(DeviceType.LightSwitch);
                   }
                   else if (devicetype == Language.StringByID(MyInternationalizationString.Curtains))
                   {
                       list.Add(DeviceType.CurtainModel);
                       list.Add(DeviceType.CurtainRoller);
                   }
                   else if (devicetype == Language.StringByID(MyInternationalizationString.AC))
                   {
                       list.Add(DeviceType.HVAC);
                   }
                   else if (devicetype == Language.StringByID(MyInternationalizationString.MusicModel))
                   {
                       list.Add(DeviceType.MusicModel);
                   }
                   else if (devicetype == Language.StringByID(MyInternationalizationString.FoolHeat))
                   {
                       list.Add(DeviceType.FoolHeat);
                   }
                   else if (devicetype == Language.StringByID(MyInternationalizationString.Button))
                   {
                       list.Add(DeviceType.MechanicalSwitch);
                       list.Add(DeviceType.AutomaticSwitch);
                   }
                   else if (devicetype == Language.StringByID(MyInternationalizationString.ReshAirRead))
                   {
                       list.Add(DeviceType.FreshAir);
                   }
                   else if (devicetype == Language.StringByID(MyInternationalizationString.Sensor))
                   {
                       list.Add(DeviceType.Sensor);
                   }
                   else if (devicetype == Language.StringByID(MyInternationalizationString.DoorLock))
                   {
                       list.Add(DeviceType.DoorLock);
                   }
                   else if (devicetype == Language.StringByID(MyInternationalizationString.DryContactPanel))
                   {
                       list.Add(DeviceType.DryContact);
                   }

                   // The loading indicator is hidden inside the main-thread callback, just before
                   // the type page is added on top of MainFrameLayout. This page is not removed
                   // and stays beneath it.
                   MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                   System.Threading.Tasks.Task.Run(() =>
                   {
                       Application.RunOnMainThread(() =>
                       {
                           MainPage.Loading.Hide();
                           var GetData = new DeviceStateTpye();
                           MainPage.MainFrameLayout.AddChidren(GetData);
                           GetData.Show(list, devicetypename.Text, superGateWay);
                       });
                   });
               };

                DeviceName.MouseUpEventHandler += rowMouseUpEventHandler;
                devicetypename.MouseUpEventHandler += rowMouseUpEventHandler;
                dataSource.MouseUpEventHandler += rowMouseUpEventHandler;
            }
        }

        /// <summary>
        /// Rebuilds superGateWay.Commons from every stored device file and saves it. As an async
        /// void method it can't be awaited, so the caller learns of completion only through action,
        /// which is posted to the main thread.
        /// </summary>
        private async void refreshDeviceList(GateWay superGateWay, Action action)
        {
            // The gateway's device list is emptied before the rebuild starts; if reading the
            // device list throws, the catch returns and the list stays empty, with no rollback.
            superGateWay.Commons.Clear();
            MainPage.Loading.Start();
            await System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    // Entries in the device list carry a ".json" suffix that is stripped before
                    // the device is looked up by UID.
                    foreach (var uid in Control.GetDevicesUidList())
                    {
                        // A device file that fails to load or parse is skipped, and the rest
                        // still load.
                        try
                        {
                            var deviceData = Control.GetDeviceByUID(uid.Replace(".json", ""));
                            if (deviceData != null)
                            {
                                // Each device file is read as a SuperCommon whose objects are
                                // dictionaries. An object's "function" value is turned back into
                                // text and parsed again below as a JSON array of Function.
                                var superObj = Newtonsoft.Json.JsonConvert.DeserializeObject<SuperCommon>(deviceData);
                                if (superObj != null)
                                {
                                    foreach (var objects in superObj.objects)
                                    {
                                        var functionlist = objects.ContainsKey("function") ? objects["function"]?.ToString() : null;
                                        if (functionlist != null)
                                        {
                                            var actionlist = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Function>>(functionlist);
                                            if (actionlist == null) continue;
                                            foreach (var action1 in actionlist)
                                            {
                                                // Each function's sid is resolved to a device
                                                // through SuperCommon.GetCommon, and a function that
                                                // resolves to no device is dropped.
                                                var _device = SuperCommon.GetCommon(action1.sid, superGateWay);
                                                if (_device != null)
                                                {
                                                    // Devices are unique by Type plus CommonLoopID. For
                                                    // example, two objects whose functions both resolve
                                                    // to HVAC loop 3 give one entry named after the
                                                    // first object, and the later object only adds its
                                                    // functions to it.
                                                    if (superGateWay.Commons.Find(c => c.Type == _device.Type && c.CommonLoopID == _device.CommonLoopID) == null)
                                                    {
                                                        superGateWay.Commons.Add(_device);
                                                        if (objects.ContainsKey("name") && objects["name"] != null)
                                                        {
                                                            _device.Name = objects["name"]?.ToString();
                                                        }
                                                        else
                                                        {
                                                            _device.Name = "";
                                                        }
                                                        // The list is saved after each newly added device
                                                        // and once more at the end, so a failure later in
                                                        // the loop still leaves the devices found so far on
                                                        // disk.
                                                        superGateWay.save("DeviceListFilePath");
                                                    }
                                                    // Functions are appended whether the device was just
                                                    // added or already present, so one entry can gather
                                                    // functions from several objects and files.
                                                    if (action1.sid != null)
                                                        _device.functions.Add(action1);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    superGateWay.save("DeviceListFilePath");
                }
                catch
                {
                    // Returning here still runs the finally block, so the callback is posted even
                    // after a failure.
                    return;
                }
                finally
                {
                    Application.RunOnMainThread(() =>
                    {
                        action.Invoke();
                    });
                }
            });
            // Runs after the worker task ends. The callback was already queued to the main thread
            // in the finally block, so the order of this Hide and that callback is not fixed by
            // this method.
            MainPage.Loading.Hide();
        }
    }
}
