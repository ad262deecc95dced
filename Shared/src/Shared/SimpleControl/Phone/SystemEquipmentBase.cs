/*
 * Shows one bus device's page of sub-devices: a title bar with a back button and an editable name,
 * a scrolling list of child entries, and a refresh button at the bottom. EquipmentBaseViewShow
 * builds this frame and calls SaveAndReadDevices. That method runs LoadDevice on a worker thread,
 * which queries the device's loops when no cached files exist. It then picks the device's cached
 * "Equipment" file names on the main thread and hands them to InitDevicesList. InitDevicesList
 * deserializes each file's JSON into its device class and adds a row through LoadInterface, and
 * each row's tap handler pushes a detail page onto SystemHomePage.sysMiddleDevicePageView. The
 * shared CommonPage.LocalPhoneFindDevice flag is raised while queries run and lowered afterwards,
 * and the refresh button deletes the cache and rebuilds the whole view.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Shared.SimpleControl;
using Shared.IO;
using Newtonsoft.Json;
using System.Text;
using System.Threading;
using Shared;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// A frame layout whose content is rebuilt from scratch on every EquipmentBaseViewShow call;
    /// the only device state it keeps between calls lives in the closures it hands to its buttons
    /// and rows.
    /// </summary>
    public class SystemEquipmentBase : FrameLayout
    {
        /// <summary>
        /// Scrolling list that holds the section headers and rows. It is replaced on every
        /// EquipmentBaseViewShow, so InitDevicesList and LoadInterface must only run after that
        /// call has created it, and rows always go into the newest list.
        /// </summary>
        private VerticalScrolViewLayout EquipmentScrolView;
        /// <summary>
        /// Fills the list for the given device and for each entry of SysMiddle.hideListCommon with
        /// the same subnet and device ID. Network queries through LoadDevice run on a worker thread
        /// because they block waiting for replies, while file filtering and view creation are
        /// posted back to the main thread. The loading indicator started here is hidden only by the
        /// finally block of the device's own step, not by the hidden-entry steps.
        /// </summary>
        private void SaveAndReadDevices(Common device)
        {
            // Started on the calling thread before the worker starts, so the indicator is already
            // visible while LoadDevice blocks.
            MainPage.Loading.Start();
            // Everything below runs on a thread-pool thread. An exception inside LoadDevice ends
            // the task before the main-thread step that hides the indicator is queued.
            Task.Run(() => {
                
  
                // A null or empty hidden list skips straight to the device itself.
                if (SysMiddle.hideListCommon != null && SysMiddle.hideListCommon.Count != 0)
                {
                    foreach (Common hideCommon in SysMiddle.hideListCommon)
                    {
                        // Matching is by subnet and device ID only; type is compared later,
                        // against file names. Several matching entries give several sections in
                        // the list.
                        if (hideCommon.SubnetID == device.SubnetID && hideCommon.DeviceID == device.DeviceID)
                        {
                            // Blocks this worker until the entry's loops have been queried or its
                            // cached files have been found.
                            LoadDevice(hideCommon);//加载主设备的子设备
                            // View work is posted to the main thread; the lambda captures
                            // hideCommon from this iteration of the loop.
                            Shared.Application.RunOnMainThread(() =>
                            {
                                try
                                {
                                    // Address marker searched for as a substring of each file
                                    // name: subnet 1 and device 12 give "_1_12_".
                                    string flag2 = "_" + hideCommon.SubnetID.ToString() + "_" + hideCommon.DeviceID.ToString() + "_";
                                    List<string> listChildren = new List<string>();
                                    // The file list is read when the posted step runs, which is
                                    // after LoadDevice has returned for this entry.
                                    var fileAll = FileUtils.ReadFiles();//找出主设备需要的设备
                                    // Keeps only names that split on underscores into exactly five
                                    // parts and start with "Equipment", such as a name of the form
                                    // Equipment_<type>_1_12_<x>.
                                    List<string> findAll = fileAll.FindAll(obj =>
                                    {
                                        return obj.Split('_')[0] == "Equipment" && obj.Split('_').Length == 5;
                                    });
                                    foreach (string fileName in findAll)
                                    {
                                        // Unlike the device's own filter below, the type segment
                                        // must equal the hidden entry's type name exactly, not
                                        // just appear somewhere in the name.
                                        if (fileName.Contains(flag2) && hideCommon.Type.ToString() == fileName.Split('_')[1])
                                        {
                                            listChildren.Add(fileName);
                                        }
                                    }
                                    // An empty result adds nothing to the list, not even a section
                                    // header.
                                    if (listChildren.Count > 0)
                                    {
                                        InitDevicesList(listChildren, device);
                                    }
                                }
                                catch
                                {

                                }

                            });
                            // Logged once the view work has been queued, which can be before that
                            // work actually runs.
                            Utlis.WriteLine("loadChildren");
                        }
                    }
                }
                // Runs after all hidden entries have been handled, on the same worker thread.
                LoadDevice(device);//加载当前设备的子设备
               
                Shared.Application.RunOnMainThread(() =>
                {
                    try
                    {
                        // Same "_subnet_device_" marker as above, built from the device itself.
                        string flag = "_" + device.SubnetID.ToString() + "_" + device.DeviceID.ToString() + "_";
                        List<string> listLight = new List<string>();
                        var files = FileUtils.ReadFiles();
                        foreach (var item in files)
                        {
                            // The five-part check comes first, so names with more or fewer
                            // underscore parts are ignored even if they contain the marker.
                            if (item.Contains(flag) && item.Split('_').Length == 5)
                            {
                                // A name passes if the device is a LightLogic or a ZBConverter, in
                                // which case any child type is accepted. Otherwise it passes only
                                // if the device's type name appears anywhere in the file name.
                                // Passing names must still start with "Equipment" to be listed.
                                if (device.Type.ToString() == typeof(LightLogic).Name || item.Contains(device.Type.ToString()) || device.Type == DeviceType.ZBConverter)
                                {
                                    if (item.Split('_')[0] == "Equipment")
                                    {
                                        listLight.Add(item);
                                    }
                                    else continue;
                                }
                            }

                        }
                        // An empty list raises the "not online" alert, except for InfraredMode and
                        // RCU devices, which get no alert.
                        if (listLight.Count == 0 && device.Type != DeviceType.InfraredMode && device.Type != DeviceType.RCU)
                        {
                        new Alert(
                    Language.StringByID(R.MyInternationalizationString.Tip),
                    Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline),
                    Language.StringByID(R.MyInternationalizationString.Close)).Show();
                        }
                        // Called even when the list is empty; InitDevicesList then returns before
                        // adding any header.
                        InitDevicesList(listLight, device);
                    }
                    catch (Exception ex)
                    {

                    }
                    finally
                    {
                        // Sits in finally, so an exception while filtering or building the list
                        // still hides the indicator.
                        MainPage.Loading.Hide();
                    }
                });
            });
         }
        /// <summary>
        /// Builds the full page for one device. It clears every child, adds the title bar and a
        /// scroll list between scaled positions 91 and 844, starts filling that list, and puts a
        /// refresh bar below it. Calling it again rebuilds everything, which is how the refresh
        /// handler redraws the page.
        /// </summary>
        public void EquipmentBaseViewShow(Common device)
        {
            // Needed because each call appends new children; without it, repeated calls would
            // stack a new page on top of the old one.
            this.RemoveAll();//先移除所有界面
            AddTopLayout(device);
            // Starts at 91 to clear the 90-high title bar. Since 91 + 753 = 844, the list ends
            // exactly where the refresh bar begins.
            EquipmentScrolView = new VerticalScrolViewLayout
            {
                Y = Application.GetRealHeight(91),
                Height = Application.GetRealHeight(753)
            };
            AddChidren(EquipmentScrolView);
            // Called only after EquipmentScrolView exists, because the rows it queues are added to
            // that field.
            SaveAndReadDevices(device);
            // Refresh handler: deletes this device's cached child files, sends a fresh module read
            // and then redraws the page with EquipmentBaseViewShow. All of this runs off the main
            // thread except the loading indicator and the redraw.
            EventHandler<MouseEventArgs> eventHandler = (object sender, MouseEventArgs e) =>
            {
               Task.Run(() =>
                {
                    Shared.Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Start();
                    });
                    // Same address marker as in SaveAndReadDevices.
                    string delFlag = "_" + device.SubnetID.ToString() + "_" + device.DeviceID.ToString() + "_";
                    List<string> deleteList = FileUtils.ReadFiles().FindAll(w => {
                        return w.Contains(delFlag);
                    });
                    for (int i = 0; i < deleteList.Count; i++)//清除缓存文件
                    {
                        // This test ignores the type segment, so every cached five-part
                        // "Equipment" file of this address is deleted, wider than the set the
                        // device's list would show.
                        if (deleteList[i].Split('_').Length == 5 && deleteList[i].Split('_')[0] == "Equipment")
                        {

                            FileUtils.DeleteFile(deleteList[i]);
                        }
                    }
                  
                    //重新搜索子设备列表
                    Random rd = new Random();
                    // Two random bytes are sent with the module read and stored in the shared
                    // CommonPage fields before the send. Next(0, 255) yields 0 to 254, so 255
                    // never occurs.
                    CommonPage.RandomHigh = (byte)rd.Next(0, 255);
                    CommonPage.RandomLow = (byte)rd.Next(0, 255);
                    // The flag is raised and DeviceList emptied before the send, and the flag is
                    // lowered as soon as ControlBytesSendHasReturn returns, so it covers only this
                    // request.
                    CommonPage.LocalPhoneFindDevice = true;
                    CommonPage.DeviceList.Clear();
                    // The call waits for a reply; its return value is not used here.
                    Control.ControlBytesSendHasReturn(Command.ReadDeviceModul, device.SubnetID, device.DeviceID, new byte[] { CommonPage.RandomHigh, CommonPage.RandomLow });
                    CommonPage.LocalPhoneFindDevice = false;
                    Shared.Application.RunOnMainThread(() =>
                    {
                        // Rebuilding reruns SaveAndReadDevices. With the cache files deleted,
                        // LoadDevice goes on to per-loop queries unless matching files exist again
                        // by then.
                        EquipmentBaseViewShow(device);
                    });
                });
            };
            // Bottom bar placed at 844, directly below the scroll list, and 90 high.
            FrameLayout fl = new FrameLayout
            {
                Height = Application.GetRealHeight(90),
                Y = Application.GetRealHeight(844)
            };
            AddChidren(fl);
            
            Button btnRefresh = new Button
            {
                Width = LayoutParams.MatchParent,
                Height = LayoutParams.MatchParent,
                TextID = R.MyInternationalizationString.ReFresh,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.MainColor
            };
            fl.AddChidren(btnRefresh);
            btnRefresh.MouseUpEventHandler += eventHandler;
            // One-pixel separator drawn across the top of the bottom bar, added after the refresh
            // button.
            Button line = new Button()
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.White20Transparent
            };
            fl.AddChidren(line);
           
        }
        /// <summary>
        /// Builds the title bar: a back button, the device name field (read-only until edit mode)
        /// and an edit toggle that saves the name on its second tap.
        /// </summary>
        private void AddTopLayout(Common device)
        {
            RowLayout top = new RowLayout
            {
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            AddChidren(top);
            Button btnDown = new Button
            {
                X = Application.GetRealWidth(0),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.Left
            };
            // Goes back by lowering the parent's PageIndex. This needs the view to sit directly
            // inside a PageLayout; otherwise the cast yields null and the decrement throws.
            btnDown.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                PageLayout pageLayout = (Parent as PageLayout);
                pageLayout.PageIndex--;
            };
            top.AddChidren(btnDown);
            // Shows device.Name as it was when the view was built. Enable false keeps the field
            // read-only until the edit button is tapped.
            EditText textButton = new EditText
            {
                X = Application.GetRealWidth(30) + btnDown.Right,
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(400),
                Text = device.Name,
                Gravity = Gravity.Left,
                TextAlignment = TextAlignment.CenterLeft,
                SelectedBackgroundColor = SkinStyle.Current.SubtitleView,
                TextSize = 15,
                Enable = false,
                TextColor = SkinStyle.Current.TextColor1,
            };
            top.AddChidren(textButton);

            // In scaled units the name field spans 115 to 515 (30 after the 85-wide back button,
            // plus 400), so the toggle at 520 sits just to its right.
            Button editor = new Button
            {
                X = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
                Gravity = Gravity.Left
            };
            top.AddChidren(editor);
            // Toggles between edit and view state, using editor.IsSelected as the mode flag.
            editor.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                
                if (editor.IsSelected)
                {
                    // Leaving edit mode: the chained assignment deselects both controls and
                    // disables the field. The trimmed text is then written to the device, sent
                    // through CommonPage.UpdateRemark and saved with
                    // FileUtils.SaveEquipmentMessage. For example, "  Hall " is saved as "Hall",
                    // and an all-blank field saves an empty name.
                    textButton.IsSelected = editor.IsSelected = textButton.Enable = false;
                    device.Name = textButton.Text.Trim();
                    CommonPage.UpdateRemark(device.SubnetID, device.DeviceID, textButton.Text.Trim());
                    FileUtils.SaveEquipmentMessage(device);
                }
                else
                {
                    // Entering edit mode selects both controls and enables the field for typing.
                    textButton.IsSelected = editor.IsSelected = textButton.Enable = true;
                }
               
            };
        }
        /// <summary>
        /// Makes sure a device's children are known before its list is built. If matching
        /// "Equipment" files already exist it returns at once; otherwise it sends a loop-info read
        /// for each loop from 1 to LoopCount and blocks on each reply. It is only called from
        /// worker threads here. CommonPage.LocalPhoneFindDevice is true for the whole run, and
        /// every return path sets it back to false.
        /// </summary>
        private void LoadDevice(Common device)
        {
            CommonPage.LocalPhoneFindDevice = true;
 
           
            // Uses the same address marker and the same name test that SaveAndReadDevices applies
            // to the device's own list, so a cache that would give a non-empty list skips the
            // queries.
            string flag=  "_" + device.SubnetID.ToString() + "_" + device.DeviceID.ToString() + "_";

            List<string> loadList = new List<string>();
            var filesAll = FileUtils.ReadFiles();
            foreach (var item in filesAll)
            {
                if (item.Contains(flag) && item.Split('_').Length == 5)
                {
                    if (device.Type.ToString() == DeviceType.LightLogic.ToString() || item.Contains(device.Type.ToString()) || device.Type == DeviceType.ZBConverter)
                    {
                        if (item.Split('_')[0] == "Equipment")
                        {
                            loadList.Add(item);
                        }
                        else continue;
                    }
                }

            }
            // A single cached child file is enough: no query is sent, and there is no check that
            // every loop has a file.
            if (loadList.Count != 0)
            {
                CommonPage.LocalPhoneFindDevice = false;
                return;
            }
           
            byte bigclass = device.BigClass;
            byte minclass = device.MinClass;
            int loopCount = device.LoopCount;
            // Devices with big class 0xFE are never queried here.
            if (bigclass == 0xFE)
            {
                CommonPage.LocalPhoneFindDevice = false;
                return;
            }
            int contNo = 0;
            // The shared loop list is emptied before the queries, so earlier results are gone even
            // if every query below fails.
            CommonPage.DeviceLoopList.Clear();
            // Loops are numbered from 1, so a LoopCount of 0 or less sends nothing. For example,
            // LoopCount 3 sends loop bytes 1, 2 and 3, each together with the device's big and
            // minor class.
            for (int i = 1; i <= loopCount; i++)
            {
                // The reply's content is not read here; only whether it is null decides which path
                // runs.
                byte[] temp = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo,device.SubnetID, device.DeviceID, new byte[] { bigclass, minclass, (byte)i });
                if (temp != null)
                {

                }
                else
                {
                    // After a missing reply, waits in 200 ms steps for as long as
                    // SystemWirelessGateway.Waiting stays true.
                    while (SystemWirelessGateway.Waiting) { Thread.Sleep(200); }
                    contNo++;
                    // contNo counts missing replies over the whole run, and the early stop happens
                    // only when it reaches 2 exactly at loop 2, meaning loops 1 and 2 both gave no
                    // reply. Example with 8 loops: no reply from 1 and 2 stops after two sends. No
                    // reply from 1 but a reply from 2 leaves contNo at 1, and all 8 loops are
                    // tried however many later ones fail.
                    if (contNo == 2 && i == 2)
                    {
                        break;
                    }
                    continue;

                }

            }
            CommonPage.LocalPhoneFindDevice = false;
        }
      
        /// <summary>
        /// Adds one 93-high row to EquipmentScrolView: a dot icon, the name, and a right arrow when
        /// eHandler is not null. The same handler is attached to the row, the name and the arrow,
        /// so a tap on any of them runs it. With a null handler the row has no arrow and taps do
        /// nothing. An optional extra button, such as a status display, is appended last.
        /// </summary>
        private void LoadInterface(EventHandler<MouseEventArgs> eHandler, string textName, Button btn = null)
        {
            RowLayout item = new RowLayout
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(93)
            };
            item.MouseUpEventHandler += eHandler;
            EquipmentScrolView.AddChidren(item);
            // Both sides use the height scale, so the dot stays square.
            Button left = new Button
            {
                Width = Application.GetRealHeight(13),
                Height = Application.GetRealHeight(13),
                X = Application.GetRealWidth(86),
                UnSelectedImagePath = "Item/Point.png",
                SelectedImagePath = "Item/PointSelected.png",
                Gravity = Gravity.Left
            };
            item.AddChidren(left);
            Button Text = new Button
            {
                Width = Application.GetRealWidth(242),
                Height = LayoutParams.MatchParent,
                Text = textName,
                TextAlignment = TextAlignment.CenterLeft,
                X = Application.GetRealWidth(135),
                TextColor = SkinStyle.Current.TextColor1
            };
            Text.MouseUpEventHandler += eHandler;
            item.AddChidren(Text);
            if (eHandler != null)
            {
                Button right = new Button
                {
                    Width = Application.GetRealWidth(28),
                    Height = Application.GetRealHeight(40),
                    Gravity = Gravity.Left,
                    UnSelectedImagePath = "Item/Right.png",
                    SelectedImagePath = "Item/RightSelected.png"
                };
                // Right-aligned inside the row, with a scaled 30-unit margin from its right edge.
                right.X = item.Width - right.Width - Application.GetRealWidth(30);
                right.MouseUpEventHandler += eHandler;
                item.AddChidren(right);
            }

            if (btn != null)
            {
                item.AddChidren(btn);
            }
        }
        
        /// <summary>
        /// Adds one section to the list: a header row, then one row per cached file name. Each file
        /// is read from storage and deserialized from JSON into the class its type segment names.
        /// Each matched branch sets the header text in turn, so after the loop it shows the label
        /// of the last matched file. An empty list adds nothing, not even the header; the method is
        /// called only on the main thread here.
        /// </summary>
        private void InitDevicesList(List<String> listDevice, Common device)
        {
            if (listDevice.Count == 0)
            {
                return;
            }
            RowLayout center = new RowLayout
            {
                Height = Application.GetRealHeight(93),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            EquipmentScrolView.AddChidren(center);
            Button labCenterText = new Button
            {
                Width = Application.GetRealWidth(303),
                Height = Application.GetRealHeight(55),
                X = Application.GetRealWidth(86),
                Y = Application.GetRealHeight(20),
                TextAlignment = TextAlignment.CenterLeft,
                TextColor = SkinStyle.Current.TextColor1
            };
            center.AddChidren(labCenterText);
            // One try covers the whole loop: a missing file or bad JSON stops at that entry, keeps
            // the rows already added and logs the error.
            try
            {
                for (int i = 0; i < listDevice.Count; i++)
                {
                    // Segment 1 is the type. Most branches test it with Contains, so branch order
                    // decides which branch takes a name that includes more than one type name.
                    if (listDevice[i].Split('_').Length == 5)
                    {//Light和LightDimming,Thermostat,LightMixSwitch
                        if (listDevice[i].Split('_')[1].Contains(DeviceType.Thermostat.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.Thermostat;
                            Thermostat thermostat = JsonConvert.DeserializeObject<Thermostat>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            // Thermostats get a row with no handler, so they show no arrow and
                            // open no page.
                            LoadInterface(null, thermostat.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.LightDimming.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.DimmingLights;
                            LightDimming lightDimming = JsonConvert.DeserializeObject<LightDimming>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            // Each tap creates a new detail page and adds it to
                            // SystemHomePage.sysMiddleDevicePageView. It then sets PageIndex to
                            // ChildrenCount - 1, the index of the page just added, so the view
                            // turns to it; the branches below repeat this pattern. The lambda
                            // captures the object deserialized here, so the detail page gets that
                            // instance rather than a fresh read of the file.
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                SystemLightDimming systemLightDimming = new SystemLightDimming();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemLightDimming);
                                systemLightDimming.SystemLightDimmingShow(lightDimming, device);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, lightDimming.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.LightDALI.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.DimmingLights;
                            LightDALI lightDimming = JsonConvert.DeserializeObject<LightDALI>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                SystemLightDALI systemLightDimming = new SystemLightDALI();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemLightDimming);
                                systemLightDimming.SystemLightDimmingShow(lightDimming, device);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, lightDimming.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.LightMixDimming.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.DimmingLights;
                            LightMixDimming lightDimming = JsonConvert.DeserializeObject<LightMixDimming>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                SystemLightMixDimming systemLightDimming = new SystemLightMixDimming();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemLightDimming);
                                systemLightDimming.SystemLightMixDimmingShow(lightDimming, device);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, lightDimming.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.LightRGB.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.DimmingLights;
                            // LightRGB files are deserialized as LightLogic and open the
                            // LightLogic page with the list's device.
                            LightLogic lightRGB = JsonConvert.DeserializeObject<LightLogic>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                SystemLightLogic systemLight = new SystemLightLogic();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemLight);
                                systemLight.SystemLightLogicShow(lightRGB, device);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, lightRGB.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.LightSwitch.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.SwitchLights;
                            LightSwitch lightSwitch = JsonConvert.DeserializeObject<LightSwitch>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                SystemLightSwitch systemLightSwitch = new SystemLightSwitch();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemLightSwitch);
                                systemLightSwitch.SystemLightSwitchShow(lightSwitch, device);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, lightSwitch.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.LightMixSwitch.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.SwitchLights;
                            LightMixSwitch lightSwitch = JsonConvert.DeserializeObject<LightMixSwitch>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                SystemLightMixSwitch systemLightSwitch = new SystemLightMixSwitch();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemLightSwitch);
                                systemLightSwitch.SystemLightSwitchShow(lightSwitch, device);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, lightSwitch.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.LightEnergySwitch.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.SwitchLights;
                            LightEnergySwitch lightSwitch = JsonConvert.DeserializeObject<LightEnergySwitch>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                SystemLightEnergySwitch systemLightSwitch = new SystemLightEnergySwitch();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemLightSwitch);
                                systemLightSwitch.SystemLightEnergySwitchShow(lightSwitch, device);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, lightSwitch.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.LightCCT.ToString()) || listDevice[i].Split('_')[1].Contains(DeviceType.LightRGBW.ToString()) || listDevice[i].Split('_')[1].Contains(DeviceType.LightRGBandCCT.ToString()))
                        {
                            // These three types get a row whose tap handler is empty, so the arrow
                            // is shown but nothing opens.
                            labCenterText.TextID = R.MyInternationalizationString.DimmingLights;
                            LightLogic lightRGB = JsonConvert.DeserializeObject<LightLogic>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                            }, lightRGB.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.ButtonPanel.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.ButtonKey;
                            // The panel's cached JSON is read once, when the list is built; the
                            // tap below refreshes only its Mode before opening the panel page.
                            ButtonPanel wpButtonKey = JsonConvert.DeserializeObject<ButtonPanel>(Encoding.UTF8.GetString(FileUtils.ReadFile(listDevice[i])));

                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                              
                               
                                // The loop read blocks, so it runs on a worker thread while the
                                // loading indicator is shown, and the page is opened on the main
                                // thread afterwards.
                                MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                                Task.Run(() => {
                                 
                                byte[] res = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, wpButtonKey.SubnetID, wpButtonKey.DeviceID, new byte[] { wpButtonKey.BigClass, wpButtonKey.MinClass, wpButtonKey.LoopID });
                                    if (res != null)
                                    {
                                        // Byte 23 of the reply replaces Mode. With no reply, the
                                        // cached Mode is kept and the page still opens.
                                        wpButtonKey.Mode = res[23];
                                    }
                                    Shared.Application.RunOnMainThread(() => {
                                        MainPage.Loading.Hide();
                                        SystemPanel systemPanel = new SystemPanel();
                                        SystemHomePage.sysMiddleDevicePageView.AddChidren(systemPanel);
                                        systemPanel.SystemWirelessPanelButtonKeyShow(wpButtonKey, device);
                                        SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                                    });
                                });

                                
                            }, wpButtonKey.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.CurtainModel.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.CurtainModel;
                            CurtainModel curtainModel = JsonConvert.DeserializeObject<CurtainModel>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                SystemCurtainModel systemCurtainModel = new SystemCurtainModel();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemCurtainModel);
                                systemCurtainModel.SystemCurtainModelShow(curtainModel, device);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, curtainModel.Name);

                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.CurtainTrietex.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.CurtainTrietex;
                            CurtainTrietex curtainTrietex = JsonConvert.DeserializeObject<CurtainTrietex>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                SystemCurtainTrietex systemCurtainTrietex = new SystemCurtainTrietex();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemCurtainTrietex);
                                systemCurtainTrietex.SystemCurtainTrietexShow(curtainTrietex, device);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, curtainTrietex.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.CurtainRoller.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.CurtainRoller;
                            CurtainRoller curtainRoller = JsonConvert.DeserializeObject<CurtainRoller>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                SystemCurtainRoller systemCurtainRoller = new SystemCurtainRoller();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemCurtainRoller);
                                systemCurtainRoller.SystemCurtainRollerShow(curtainRoller, device);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, curtainRoller.Name);
                        }
                        else if (listDevice[i].Split('_')[1] == DeviceType.HVAC.ToString())
                        {
                            HVAC acHost2 = JsonConvert.DeserializeObject<HVAC>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            labCenterText.TextID = R.MyInternationalizationString.ACHost;
                            // Appends a colon to the localized text just set, so a label "X"
                            // becomes "X:".
                            labCenterText.Text = labCenterText.Text + ":";
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                SystemACHost systemACHost = new SystemACHost();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemACHost);
                                systemACHost.ShowACHost(acHost2, device);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, acHost2.Name);
                        }
                        else if (listDevice[i].Split('_')[1] == DeviceType.ACPanel.ToString())
                        {
                            ACPanel acPanel = JsonConvert.DeserializeObject<ACPanel>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            labCenterText.TextID = R.MyInternationalizationString.ACPanel;
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                // The panel page also needs ButtonPanel data of the device this
                                // list belongs to. It is read at tap time from the four-part name
                                // Equipment_ButtonPanel_<subnet>_<device>, not from the AC panel's
                                // own file. Errors here occur after InitDevicesList has returned,
                                // so its catch does not cover them.
                                byte[] moduleFileBytes = FileUtils.ReadFile("Equipment_ButtonPanel_" + device.SubnetID.ToString() + "_" + device.DeviceID.ToString());
                                ButtonPanel wpButtonKey = JsonConvert.DeserializeObject<ButtonPanel>(CommonPage.MyEncodingUTF8.GetString(moduleFileBytes));
                                SystemACPanel systemACPanel = new SystemACPanel();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemACPanel);
                                systemACPanel.ShowSystemACPanel(acPanel, wpButtonKey);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, acPanel.Name);
                            labCenterText.Text = labCenterText.Text + ":";
                        }
                        else if (listDevice[i].Split('_')[1] == DeviceType.FoolHeat.ToString())//地暖
                        {
                            // HVAC, ACPanel, FoolHeat and FoolHeatPanel compare the type with
                            // exact equality rather than Contains. For the heating pair this keeps
                            // FoolHeatPanel names, which contain FoolHeat, out of this branch.
                            FoolHeat terrestrialHeat = JsonConvert.DeserializeObject<FoolHeat>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            

                            labCenterText.TextID = R.MyInternationalizationString.FoolHeat;
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                SystemFoolHeat systemTerrestrialHeat = new SystemFoolHeat();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemTerrestrialHeat);
                                systemTerrestrialHeat.SystemTerrestrialHeatShow(terrestrialHeat, device);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, terrestrialHeat.Name);
                        }

                        else if (listDevice[i].Split('_')[1] == DeviceType.FoolHeatPanel.ToString())//地暖
                        {
                            FoolHeatPanel terrestrialHeat = JsonConvert.DeserializeObject<FoolHeatPanel>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            labCenterText.TextID = R.MyInternationalizationString.TerrestrialHeatPanel;
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                              
                                // Reads the same ButtonPanel file of the list's device as the AC
                                // panel branch, also at tap time.
                                byte[] moduleFileBytes = FileUtils.ReadFile("Equipment_ButtonPanel_" + device.SubnetID.ToString() + "_" + device.DeviceID.ToString());
                                ButtonPanel wpButtonKey = JsonConvert.DeserializeObject<ButtonPanel>(CommonPage.MyEncodingUTF8.GetString(moduleFileBytes));
                                SystemFloorHeatingPanel systemTerrestrialHeat = new SystemFloorHeatingPanel();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemTerrestrialHeat);
                                systemTerrestrialHeat.ShowSystemFloorHeatingPanel(terrestrialHeat, wpButtonKey);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, terrestrialHeat.Name);
                        }
                       
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.DryContact.ToString()))
                        {
                            DryContact dcp = JsonConvert.DeserializeObject<DryContact>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            labCenterText.TextID = R.MyInternationalizationString.DryContactPanel;
                            // Status button shown next to the name. Its first text comes from the
                            // cached Status, where 0 means OFF and any other value means ON.
                            Button btnSwitchLight = new Button
                            {
                                Width = Application.GetRealWidth(142),
                                Height = Application.GetRealHeight(50),
                                Text = dcp.Status == 0 ? "state:OFF" : "state:ON",
                                TextAlignment = TextAlignment.Center,
                                X = Application.GetRealWidth(385),
                                Y = Application.GetRealHeight(16),
                                BorderWidth = 2,
                                Radius = 5,
                                BorderColor = SkinStyle.Current.ButtonColor
                            };
                            // Live status is read on a worker thread with no loading indicator,
                            // one request per dry-contact row, while the list stays usable.
                            Task.Run(() => {
                                // Request data is 0x01 followed by the contact's loop number.
                                byte[] statusBytes = Control.ControlBytesSendHasReturn(Command.ReadDryContactStatus, dcp.SubnetID, dcp.DeviceID, new byte[] { 0x01, dcp.LoopID });
                                if (statusBytes != null)
                                {

                                    Application.RunOnMainThread(() =>
                                    {
                                        // A zero at reply byte 2 sets Status to 100, shown as ON;
                                        // any other value sets 0, shown as OFF. No save call is
                                        // made, so the new status exists only in this object.
                                        if (statusBytes[2] == 0x00)
                                        {
                                            dcp.Status = 100;
                                        }
                                        else
                                        {
                                            dcp.Status = 0;
                                        }
                                        btnSwitchLight.Text = dcp.Status == 0 ? "state:OFF" : "state:ON";

                                    });

                                }
                            });
                            // With no handler the row has no arrow; the status button is appended
                            // as the row's extra control.
                            LoadInterface(
                                null,
                                dcp.Name,
                                btnSwitchLight
                                );
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.InfraredMode.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.InfraredEquipments;
                            InfraredMode infrared = JsonConvert.DeserializeObject<InfraredMode>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));

                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                SystemInfrared systemInfrared = new SystemInfrared();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemInfrared);
                                // Infrared devices open with the list's device and false, while
                                // the AC infrared branch below passes two infrared objects and
                                // true.
                                systemInfrared.ShowSystemInfrared(infrared,device, false);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, infrared.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.ACInfrared.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.ACIfrared;
                            InfraredMode acInfrared = JsonConvert.DeserializeObject<InfraredMode>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                // The AC infrared page also needs the infrared module data of the
                                // list's device, read at tap time from
                                // Equipment_InfraredMode_<subnet>_<device>.
                                byte[] moduleFileBytes = FileUtils.ReadFile("Equipment_InfraredMode_" + device.SubnetID.ToString() + "_" + device.DeviceID.ToString());
                                InfraredMode infrared2 = JsonConvert.DeserializeObject<InfraredMode>(CommonPage.MyEncodingUTF8.GetString(moduleFileBytes));

                                SystemInfrared systemInfrared = new SystemInfrared();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemInfrared);
                                systemInfrared.ShowSystemInfrared(acInfrared,infrared2,true);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, acInfrared.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.MusicModel.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.MusicModel;
                           
                            MusicModel musicModel = JsonConvert.DeserializeObject<MusicModel>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                byte[] moduleFileBytes = FileUtils.ReadFile("Equipment_" + DeviceType.MusicModel.ToString() + device.SubnetID.ToString() + "_" + device.DeviceID.ToString());
                                string moduleJson = CommonPage.MyEncodingUTF8.GetString(moduleFileBytes);
                            }, musicModel.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.FanModule.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.Fan;
                             FanModule fanModule = JsonConvert.DeserializeObject<FanModule>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                byte[] moduleFileBytes = FileUtils.ReadFile("Equipment_" + DeviceType.FanModule.ToString() + device.SubnetID.ToString() + "_" + device.DeviceID.ToString());
                                string moduleJson = CommonPage.MyEncodingUTF8.GetString(moduleFileBytes);
                                SystemFan systemFan = new SystemFan();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemFan);
                                systemFan.SystemFanShow(fanModule, device);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, fanModule.Name);
                        }//判断是否是多媒体面板
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.MusicPanel.ToString()))
                        {
                            // Music panel files are skipped without a row; the header added above
                            // stays in the list.
                            continue;
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.LogicModule.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.LogicModule;
                            LogicModule logicModule = JsonConvert.DeserializeObject<LogicModule>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            // Logic modules, like door locks and thermostats, are listed by name
                            // only, with no tap action.
                            LoadInterface(null, logicModule.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.DoorLock.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.DoorLock;
                            DoorLock logicModule = JsonConvert.DeserializeObject<DoorLock>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            LoadInterface(null, logicModule.Name);
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.Sensor.ToString()))
                        {
                            Sensor sensorModule = JsonConvert.DeserializeObject<Sensor>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                           
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                SystemSensor systemSensor = new SystemSensor();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemSensor);
                                systemSensor.SystemSensorShow(sensorModule, device);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, sensorModule.Name);
                            // The header label here comes from the sensor object itself, set after
                            // the row is added, instead of from a fixed string.
                            labCenterText.TextID = sensorModule.SensorTypeTestID;
                        }
                        else if (listDevice[i].Split('_')[1].Contains(DeviceType.FreshAir.ToString()))
                        {
                            labCenterText.TextID = R.MyInternationalizationString.FreshAir;
                            FreshAir sensorModule = JsonConvert.DeserializeObject<FreshAir>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(listDevice[i])));
                            LoadInterface((object sender, MouseEventArgs e) =>
                            {
                                SysFresAir systemSensor = new SysFresAir();
                                SystemHomePage.sysMiddleDevicePageView.AddChidren(systemSensor);
                                systemSensor.SysFresAirShow(sensorModule, device);
                                SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;//翻转界面
                            }, sensorModule.Name);
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                // Logged under the name AddDevicesList; the entries after the failing one are not
                // shown.
                Utlis.WriteLine("SystemEquipmentBase,AddDevicesList" + ex.ToString());
            }
        }
    }
}
