/*
 * Builds the logic-building page of a gateway: a header with a back button, then three rows (time
 * condition, device state, automation). Each row opens another page on MainPage.MainFrameLayout
 * and passes the same GateWay to it. The device-state row first makes sure superGateWay.Commons is
 * filled. It uses the gateway's list if it is already there, then the JSON list saved in the
 * "DeviceListFilePath" file, and otherwise rebuilds the list from every device on Control. The
 * rebuild in refreshDeviceList runs on a background task, saves the list back to the same file,
 * and reports completion through a callback run on the main thread.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.SimpleControl;
using Shared.SimpleControl.R;
using System.Text;
using System.Threading.Tasks;

namespace SuperGateWay
{
    /// <summary>
    /// A full-screen layout that has no content until Show is called.
    /// </summary>
    public class AddLogicPage : FrameLayout
    {
        public AddLogicPage()
        {
            Tag = "Logic";
        }
        /// <summary>
        /// Builds all child views and then attaches their handlers. Each call adds a further set of
        /// children, so it is meant to be called once per instance.
        /// </summary>
        public void Show(GateWay superGateWay)
        {
            #region 界面
            // A 30-unit strip across the top; the header and the content area are placed below it.
            AddChidren(new Button()
            {
                Height = Application.GetRealHeight(30),
                BackgroundColor = 0xFF1F1F1F,
            });
            var HeadTabFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(30),
                BackgroundColor = 0xFF1F1F1F
                
            };
            AddChidren(HeadTabFrameLayout);
            var logo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "Logo/Logo.png",
            };
            HeadTabFrameLayout.AddChidren(logo);
           

            var BlockschooseLabel = new Button()
            {
                TextID = MyInternationalizationString.selection,
                TextSize = 17
            };
            HeadTabFrameLayout.AddChidren(BlockschooseLabel);

            var backFHomePageBtn = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };
            HeadTabFrameLayout.AddChidren(backFHomePageBtn);

            // Reacts on mouse-down rather than mouse-up. It removes only this page, so the page it
            // was opened over shows again.
            backFHomePageBtn.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
            {
                RemoveFromParent();
            };
         
            var middleScrollViewLayout = new FrameLayout();
            middleScrollViewLayout.Y = HeadTabFrameLayout.Bottom;
            // The 130 units taken off the design height are the 30-unit top strip plus the
            // 100-unit header. For example, a design height of 1136 leaves 1006 for this area.
            middleScrollViewLayout.Height = Application.GetRealHeight(Application.DesignHeight - 130);
            middleScrollViewLayout.BackgroundColor = 0xFF2F2F2F;
            AddChidren(middleScrollViewLayout);

           // Rows are stacked by setting each Y to the previous row's Bottom: a 110-unit title
           // row, then three 100-unit rows for time, device state and automation.
           var TimeAndSceneAndDevicLayout = new RowLayout() { Height = Application.GetRealHeight(110),BackgroundColor=0xFF0F0F0F };
            middleScrollViewLayout.AddChidren(TimeAndSceneAndDevicLayout);
            TimeAndSceneAndDevicLayout.AddChidren(new Button { X = Application.GetRealWidth(60), TextID = MyInternationalizationString.combination, TextSize = 17,TextAlignment=TextAlignment.Left});

            var TimeLayout = new RowLayout() { Height = Application.GetRealHeight(100),Y= TimeAndSceneAndDevicLayout.Bottom };
            middleScrollViewLayout.AddChidren(TimeLayout);
            var TimeLable = new Button()
            {
                Text = Language.StringByID(MyInternationalizationString.timecondition),
                TextAlignment=TextAlignment.Left,
                X=Application.GetRealWidth(60)
            };
            TimeLayout.AddChidren(TimeLable);
            var TimeButton = new Button()
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath= "MusicIcon/Next.png",
                SelectedImagePath="MusicIcon/NextSelecte.png",
                X=Application.GetRealWidth(550)
            };
            TimeLayout.AddChidren(TimeButton);

            var StateLayout = new RowLayout() { Height =Application.GetRealHeight(100),Y=TimeLayout.Bottom };
            middleScrollViewLayout.AddChidren(StateLayout);
            var StateLabelButton = new Button()
            {
               TextID= MyInternationalizationString.devicestate,
             
                TextAlignment = TextAlignment.Left,
                X = Application.GetRealWidth(60)
            };
            StateLayout.AddChidren(StateLabelButton);
            var StateButton = new Button()
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                SelectedImagePath = "MusicIcon/NextSelecte.png",
                X = Application.GetRealWidth(550)
            };
            StateLayout.AddChidren(StateButton);

            var AutomationLayout = new RowLayout() { Height = Application.GetRealHeight(100),Y=StateLayout.Bottom };

            middleScrollViewLayout.AddChidren(AutomationLayout);
            var AutomationLabelButton = new Button()
            {
               
                TextAlignment = TextAlignment.Left,
                X = Application.GetRealWidth(60),
                TextID=MyInternationalizationString.automation
            };
            AutomationLayout.AddChidren(AutomationLabelButton);
            var AutomationButtonButton = new Button()
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                SelectedImagePath = "MusicIcon/NextSelecte.png",
                X = Application.GetRealWidth(550)
            };
            AutomationLayout.AddChidren(AutomationButtonButton);
            #endregion

            #region 事件

            // Each tap creates a new TimePage on the main frame layout rather than inside this
            // page, so it covers everything. Only the arrow and the label carry this handler;
            // unlike the other two rows, the row itself does not.
            EventHandler<MouseEventArgs> TimeMouseUpEventHandler = delegate (object sender, MouseEventArgs e)
             {
                TimePage time = new TimePage();
                MainPage.MainFrameLayout.AddChidren(time);
                time.Show(superGateWay);
             };

            TimeButton.MouseUpEventHandler += TimeMouseUpEventHandler;
           TimeLable.MouseUpEventHandler += TimeMouseUpEventHandler;

            EventHandler<MouseEventArgs> StateMouseUpEventHandler = delegate (object sender, MouseEventArgs e)
             {
                 // The saved device list is read and parsed on every tap, but it is used only when
                 // the gateway's in-memory list is empty.
                 List<SuperGateWayCommon> commons = JsonConvert.DeserializeObject<List<SuperGateWayCommon>>(Encoding.UTF8.GetString(FileUtils.ReadFile("DeviceListFilePath")));
                // There are three cases: the gateway's list is empty and no saved list parses,
                // which triggers a rebuild; the gateway's list is empty and the saved list parses,
                // so that list is used; or the gateway already has devices, so the page opens at
                // once.
                if (superGateWay.Commons.Count==0)
                {
                    if (commons==null) {
                        // The rebuild runs in the background. The device-state page is opened from
                        // its completion callback, so the page sees the rebuilt list.
                        this.refreshDeviceList(superGateWay,
                                () =>
                                {
                                    Application.RunOnMainThread(() =>
                                   {
                                       var deviceState = new DeviceStateCondition();
                                       MainPage.MainFrameLayout.AddChidren(deviceState);
                                       deviceState.Show(superGateWay);
                                   });
                                });
                       
                        
                    }
                    else
                    {
                        superGateWay.Commons.Clear();
                        // The deserialized list from the file becomes the gateway's list, with no
                        // call to Control.
                        superGateWay.Commons = commons;
                        var deviceState = new DeviceStateCondition();
                        MainPage.MainFrameLayout.AddChidren(deviceState);
                        deviceState.Show(superGateWay);
                    }
                   
                }else
                {
                    var deviceState = new DeviceStateCondition();
                    MainPage.MainFrameLayout.AddChidren(deviceState);
                    deviceState.Show(superGateWay);
                }
               
               

             };
            // The same handler is attached to the arrow, the label and the whole row, so a tap
            // anywhere on the row opens the device-state page.
            StateButton.MouseUpEventHandler += StateMouseUpEventHandler;
            StateLabelButton.MouseUpEventHandler += StateMouseUpEventHandler;
            StateLayout.MouseUpEventHandler += StateMouseUpEventHandler;

            // Opens the automation list page, again on the main frame layout, for the same
            // gateway.
            EventHandler<MouseEventArgs> AutomationMouseUpEventHandler = delegate (object sender, MouseEventArgs e)
             {
                 LogicListAutomation logicListAutomation = new LogicListAutomation();
                 MainPage.MainFrameLayout.AddChidren(logicListAutomation);
                 logicListAutomation.Show(superGateWay);
             };
            AutomationButtonButton.MouseUpEventHandler += AutomationMouseUpEventHandler;
            AutomationLabelButton.MouseUpEventHandler += AutomationMouseUpEventHandler;
            AutomationLayout.MouseUpEventHandler += AutomationMouseUpEventHandler;
            #endregion
        }

        /// <summary>
        /// This is async void, so callers cannot await it; they learn it has finished only through
        /// the action callback. Commons is emptied at once on the calling thread, before the
        /// background work starts.
        /// </summary>
        async void refreshDeviceList(GateWay superGateWay, Action action)
        {
            superGateWay.Commons.Clear();
            MainPage.Loading.Start();
            await Task.Run(() => {
                try
                {
                    // If the UID list is null, this return leaves the task early. The finally
                    // block still posts the callback, so the caller is always notified.
                    var UIDs = Control.GetDevicesUidList();
                    if (UIDs == null) return;
                    foreach (var uid in UIDs)
                    {
                        // A device file that fails to load or parse is skipped, and the rest
                        // still load.
                        try
                        {
                            // Every ".json" is stripped from each entry before lookup, for example
                            // "lamp01.json" becomes "lamp01".
                            var info = Control.GetDeviceByUID(uid.Replace(".json", ""));
                            if (info != null)
                            {
                                var result = JsonConvert.DeserializeObject<SuperCommon>(info);
                                if (result != null)
                                {
                                    foreach (var obj in result.objects)
                                    {
                                        // The "function" field of each object holds a JSON string
                                        // that is parsed a second time into a list of Function.
                                        // Objects with no such key, or with a null value, are
                                        // skipped.
                                        var value = obj.ContainsKey("function") ? obj["function"]?.ToString() : null;
                                        if (value != null)
                                        {
                                            var functions = JsonConvert.DeserializeObject<List<Function>>(value);
                                            if (functions != null)
                                            {
                                                foreach (var function in functions)
                                                {
                                                    // Each function's sid is turned into a device
                                                    // through SuperCommon.GetCommon, and functions it
                                                    // cannot resolve are dropped.
                                                    var Device = SuperCommon.GetCommon(function.sid, superGateWay);
                                                    if (Device != null)
                                                    {
                                                        // Devices are deduplicated on the pair (Type,
                                                        // CommonLoopID). If two functions resolve to Type 3,
                                                        // loop 1, only the first device is added and named.
                                                        // The name comes from the object's "name" field, or
                                                        // is empty when that field is absent or null.
                                                        if (!(superGateWay.Commons.Find(c => c.Type == Device.Type && c.CommonLoopID == Device.CommonLoopID) != null))
                                                        {
                                                            superGateWay.Commons.Add(Device);
                                                            if (obj.ContainsKey("name") && obj["name"] != null)
                                                            {
                                                                Device.Name = obj["name"]?.ToString();
                                                            }
                                                            else
                                                            {
                                                                Device.Name = "";
                                                            }
                                                            // The whole list is saved once for each newly added
                                                            // device, and once more at the end.
                                                            superGateWay.save("DeviceListFilePath");
                                                        }
                                                        // The function is appended to the device object
                                                        // returned by GetCommon, whether or not that object
                                                        // was just added to the list.
                                                        if (function.sid != null)
                                                        {
                                                            Device.functions.Add(function);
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
                    }
                    // The final save is skipped if an exception escapes to the outer catch. In
                    // that case only the per-device saves made so far remain in the file.
                    superGateWay.save("DeviceListFilePath");
                }
                catch { }
                finally
                {
                    // The callback is posted to the main thread from finally, so it runs on
                    // success, on an early return and after a swallowed exception alike.
                    Application.RunOnMainThread(() =>
                    {
                        action();
                    });
                }
            });
            // The loading indicator is hidden only after the background task ends. The callback
            // posted from that task may already have run or be queued by then.
            MainPage.Loading.Hide();
        }
    }
}
