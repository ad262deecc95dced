/*
 * Builds the page for choosing what kind of target a logic acts on. It has three fixed rows
 * (devices, scenes, and the already-automated list), and each row opens its own page on
 * MainPage.MainFrameLayout for the same gateway. Show lays out the spacer, the title bar and a
 * header row, then places the rows by hand, taking each row's Y from the previous row's Bottom.
 * Before it opens its page, the device row makes sure superGateWay.Commons is filled. It uses the
 * cached JSON file when that parses, and otherwise rebuilds the list through refreshDeviceList,
 * which scans the device files on a background task and calls back on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.SimpleControl;
using static Shared.SimpleControl.MainPage;
using R = Shared.SimpleControl.R;

namespace SuperGateWay
{
    public class DeviceTarget : FrameLayout
    {
        public DeviceTarget()
        {
            Tag = "Logic";
        }
        /// <summary>
        /// Every control is created here, and the handlers capture superGateWay. As a result, the
        /// pages opened later work on the same object and see any list that this page assigns to
        /// its Commons.
        /// </summary>
        public void Show( GateWay superGateWay)
        {
            BackgroundColor = 0xFF1F1F1F;
            AddChidren(new Button
            {
                Height = Application.GetRealHeight(30)
            });
            var title = new FrameLayout
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(30),

            };
            AddChidren(title);//标题
            var btnTitle = new Button
            {
                 TextID=R.MyInternationalizationString.addImplementationgoals,
                TextSize = 17,
            };

            title.AddChidren(btnTitle);
            var btnBck = new Button
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            title.AddChidren(btnBck);
            btnBck.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };
            var topRowLayout = new FrameLayout
            {
                Y = title.Bottom,
                Height = Application.GetRealHeight(100),
                BackgroundColor = 0xFF0F0F0F,
            };
            AddChidren(topRowLayout);
            //顶部行
            var btnTop = new Button
            {
                Width = Application.GetRealWidth(200),
                TextID=R.MyInternationalizationString.selecttype,
                TextSize = 16,
                TextAlignment = TextAlignment.CenterVertical,
                X = Application.GetRealWidth(40)
            };
            topRowLayout.AddChidren(btnTop);
            // Despite its name, this is a plain FrameLayout, so it does not scroll. Its height of
            // DesignHeight - 230 fills the space under the 30-unit spacer, the 100-unit title and
            // the 100-unit header row.
            var verticalScrolViewLayout = new FrameLayout
            {
                Y = topRowLayout.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 130 - 100),
                BackgroundColor = 0xFF2F2F2F,
            };
            AddChidren(verticalScrolViewLayout);


            var rowLayoutDevice = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                BackgroundColor = 0xFF323232,
            };
            verticalScrolViewLayout.AddChidren(rowLayoutDevice);
            var btnRowDevice = new Button
            {
                Width = Application.GetRealWidth(200),
                  TextID=R.MyInternationalizationString.device,
                TextSize = 16,
                TextAlignment = TextAlignment.CenterVertical,
                X = Application.GetRealWidth(40)
            };
            rowLayoutDevice.AddChidren(btnRowDevice);
            var btnNextDevice = new Button
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                SelectedImagePath = "MusicIcon/NextSelecte.png",
                X = Application.GetRealWidth(525),

            };
            rowLayoutDevice.AddChidren(btnNextDevice);
            // If Commons is already filled, LogicDevicePage opens at once. If Commons is empty,
            // the handler tries the cached list in the file named by the literal key
            // "DeviceListFilePath". When that parses to a non-null list, the list becomes Commons.
            // Otherwise the list is rebuilt from the device files, and the page opens only when
            // that finishes.
            EventHandler<MouseEventArgs> btnMouseUpDeviceEventHandler = (sender, e) =>
            {
                var str = FileUtils.ReadFile("DeviceListFilePath");
                // The file is read whole and decoded as UTF-8 before it is deserialized into
                // SuperGateWayCommon entries.
                var list = JsonConvert.DeserializeObject<List<SuperGateWayCommon>>(Encoding.UTF8.GetString(str));
                if (superGateWay.Commons.Count == 0)
                {
                    if (list != null)
                    {
                        superGateWay.Commons.Clear();
                        superGateWay.Commons = list;
                        LogicDevicePage LogicDevicePage = new LogicDevicePage();
                        MainPage.MainFrameLayout.AddChidren(LogicDevicePage);
                        LogicDevicePage.Show(superGateWay);
                    }
                    else
                    {
                        // refreshDeviceList already invokes this action through RunOnMainThread.
                        // The inner RunOnMainThread queues the page creation on the main thread
                        // once more.
                        refreshDeviceList(superGateWay, new Action(() =>
                         {
                             Application.RunOnMainThread(new Action(() =>
                             {
                                 LogicDevicePage LogicDevicePage = new LogicDevicePage();
                                 MainPage.MainFrameLayout.AddChidren(LogicDevicePage);
                                 LogicDevicePage.Show(superGateWay);
                             }));
                         }));
                    }
                }
                else
                {
                    LogicDevicePage LogicDevicePage = new LogicDevicePage();
                    MainPage.MainFrameLayout.AddChidren(LogicDevicePage);
                    LogicDevicePage.Show(superGateWay);
                }
            };
            rowLayoutDevice.MouseUpEventHandler += btnMouseUpDeviceEventHandler;
            btnRowDevice.MouseUpEventHandler += btnMouseUpDeviceEventHandler;
            btnNextDevice.MouseUpEventHandler += btnMouseUpDeviceEventHandler;


            var rowLayoutScene = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                BackgroundColor = 0xFF323232,
                Y = rowLayoutDevice.Bottom
            };
            verticalScrolViewLayout.AddChidren(rowLayoutScene);
            var btnRowScene = new Button
            {
                Width = Application.GetRealWidth(200),
                  TextID=R.MyInternationalizationString.scene,
                TextSize = 16,
                TextAlignment = TextAlignment.CenterVertical,
                X = Application.GetRealWidth(40)
            };
            rowLayoutScene.AddChidren(btnRowScene);
            var btnNextScene = new Button
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                SelectedImagePath = "MusicIcon/NextSelecte.png",
                X = Application.GetRealWidth(525),

            };
            rowLayoutScene.AddChidren(btnNextScene);
            // This shows the loading indicator, then a background task immediately posts back to
            // the main thread to hide it and open AddScenePage. The indicator is therefore visible
            // only for the round trip between threads.
            EventHandler<MouseEventArgs> btnMouseUpSceneEventHandler = (sender, e) =>
            {
                MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                Task.Run(() =>
                {
                    Application.RunOnMainThread(new Action(() =>
                    {
                        MainPage.Loading.Hide();
                        AddScenePage LogicListPage = new AddScenePage();
                        MainPage.MainFrameLayout.AddChidren(LogicListPage);
                        LogicListPage.Show(superGateWay);
                    }));
                });
            };
            rowLayoutScene.MouseUpEventHandler += btnMouseUpSceneEventHandler;

            btnRowScene.MouseUpEventHandler += btnMouseUpSceneEventHandler;
            btnNextScene.MouseUpEventHandler += btnMouseUpSceneEventHandler;
            // This row is added to verticalScrolViewLayout under the scene row.
            var rowLayoutHome = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                BackgroundColor = 0xFF323232,
                Y = rowLayoutScene.Bottom
            };
            verticalScrolViewLayout.AddChidren(rowLayoutHome);
            var btnRowHome = new Button
            {
                Width = Application.GetRealWidth(200),
                  TextID=R.MyInternationalizationString.Alreadyautomated,
                TextSize = 16,
                TextAlignment = TextAlignment.CenterVertical,
                X = Application.GetRealWidth(40)
            };
            rowLayoutHome.AddChidren(btnRowHome);
            var btnNextHome = new Button
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                SelectedImagePath = "MusicIcon/NextSelecte.png",
                X = Application.GetRealWidth(525),

            };
            rowLayoutHome.AddChidren(btnNextHome);
            // This opens LogicListPage for the same gateway. Unlike the device row, it does not
            // fill the device list first.
            EventHandler<MouseEventArgs> btnMouseUpHomeEventHandler = (sender, e) =>
            {
                LogicListPage LogicListPage = new LogicListPage();
                MainPage.MainFrameLayout.AddChidren(LogicListPage);
                LogicListPage.Show(superGateWay);
            };
            rowLayoutHome.MouseUpEventHandler += btnMouseUpHomeEventHandler;
    
            btnRowHome.MouseUpEventHandler += btnMouseUpHomeEventHandler;
            btnNextHome.MouseUpEventHandler += btnMouseUpHomeEventHandler;

        }

        /// <summary>
        /// Rebuilds superGateWay.Commons from the per-device JSON files. It empties Commons, shows
        /// the loading indicator, and does the file work on a pool thread. The finally block queues
        /// action on the main thread whether the scan succeeded or not, and the indicator is hidden
        /// only after the awaited task has finished. An exception outside the per-device try is
        /// swallowed, which leaves Commons holding whatever had been added up to that point.
        /// </summary>
        private async void refreshDeviceList(GateWay superGateWay,Action action)
        {
            superGateWay.Commons.Clear();
            MainPage.Loading.Start();
            await Task.Run(() =>
            {
                try
                {
                    // The uids come back as file names, so the ".json" suffix is stripped before
                    // each device is looked up.
                    var uidlist = Control.GetDevicesUidList();
                    if (uidlist != null)
                    {
                        foreach (var uid in uidlist)
                        {
                            // A device file that fails to load or parse is skipped, and the rest
                            // still load.
                            try
                            {
                                var strDevice = Control.GetDeviceByUID(uid.Replace(".json", ""));
                                if (strDevice != null)
                                {
                                    var classDevice = JsonConvert.DeserializeObject<SuperCommon>(strDevice);
                                    if (classDevice != null)
                                    {

                                        // Each object's "function" value is itself a JSON string
                                        // that holds a list of Function entries, so it is parsed
                                        // in a second pass.
                                        foreach (Dictionary<string, object> obj in classDevice.objects)
                                        {
                                            // An object without a "function" key is skipped.
                                            var functionSting = obj.ContainsKey("function") ? obj["function"]?.ToString() : null;
                                            if (functionSting != null)
                                            {
                                                List<Function> functionlist = JsonConvert.DeserializeObject<List<Function>>(functionSting);
                                                if (functionlist != null)
                                                {
                                                    foreach (Function function in functionlist)
                                                    {
                                                        // GetCommon maps a function's sid to a device entry
                                                        // of this gateway. A null result skips that
                                                        // function.
                                                        SuperGateWayCommon device = SuperCommon.GetCommon(function.sid, superGateWay);
                                                        if (device != null)
                                                        {
                                                            // A device is identified by its Type and
                                                            // CommonLoopID together. Only the first device with
                                                            // a given pair is added, named and saved. For
                                                            // example, two functions whose sids both resolve to
                                                            // type T on loop 3 produce one list entry.
                                                            if (superGateWay.Commons.Find(c => c.Type == device.Type && c.CommonLoopID == device.CommonLoopID) == null)//设备加入列表
                                                            {
                                                                   superGateWay.Commons.Add(device);
                                                                // The name comes from the object's "name" key. When
                                                                // the key is missing or its value is null, the name
                                                                // is set to empty text.
                                                                if (obj.ContainsKey("name") && obj["name"] != null)
                                                                {
                                                                    device.Name = obj["name"]?.ToString();
                                                                }
                                                                else
                                                                {
                                                                    device.Name = "";
                                                                }
                                                                   // Saving after each new device keeps the cache file
                                                                   // up to date even if a later device file throws.
                                                                   superGateWay.save("DeviceListFilePath");
                                                            }
                                                            // Functions whose sid is null are not added to the
                                                            // device's function list.
                                                            if (function.sid != null)
                                                            {
                                                                device.functions.Add(function);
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
                        // This final save after all the files are scanned leaves the cache that
                        // the device row reads matching the result of the scan.
                        superGateWay.save("DeviceListFilePath");
                    }
                }
                catch
                {
                }
                finally
                {
                    // Because this runs in finally, the caller's action runs even when listing or
                    // parsing failed, and in that case Commons may be empty or only partly filled.
                    Application.RunOnMainThread(new Action(() =>
                     {
                         action.Invoke();
                     }));
                }
            });
            // This line runs only once the background task has completed, and it closes the
            // indicator that was opened at the start of the method.
            MainPage.Loading.Hide();
        }
    }
}
