using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared;
using Shared.IO;
using Shared.SimpleControl;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static Shared.Control;
using R = Shared.SimpleControl.R;

namespace SmartHome.UI.SimpleControl.Phone
{
    public class YiPanelSceneList :FrameLayout
    {
        YIPanel yipanel;
        public List<YiPanelScene> localSceneList= new List<YiPanelScene>();
        public void Show(YIPanel yipanel, string name)
        {

            this.yipanel = yipanel;
            BackgroundColor = 0xFF2F353F;
            var gap = new Button() { Height = Application.GetRealHeight(30) };
            AddChidren(gap);

            var top = new FrameLayout() { Height = Application.GetRealHeight(100), Y = Application.GetRealHeight(30) };
            AddChidren(top);
            Button subname = new Button() { Text = name, TextSize = 17 };
            top.AddChidren(subname);
            Button Add = new Button() { Width = Application.GetRealWidth(72), Height = Application.GetRealHeight(58), UnSelectedImagePath = "MusicIcon/add.png", X = Application.GetRealWidth(525), Gravity = Gravity.Left | Gravity.CenterVertical };
            top.AddChidren(Add);

            var Back = new Button() { Width = Application.GetRealWidth(82), Height = Application.GetRealHeight(89), X = Application.GetRealWidth(10), Gravity = Gravity.Left | Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/HomepageBack.png" };

            top.AddChidren(Back);
            Back.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
            {
                RemoveFromParent();
            };
            VerticalScrolViewLayout middle = new VerticalScrolViewLayout();
            middle.Y = top.Bottom;
            middle.Height = Application.GetRealHeight(926);
            middle.BackgroundColor = 0xFF2A2F37;
            AddChidren(middle);
            Add.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                // The local scenes are reloaded on every tap. This also merges the local devices
                // into the matching panel scenes before the picker opens.
                localdata();
                MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                // Task.Run only posts back to the UI thread, so the loader is shown for a single
                // frame before the local scene page opens.
                Task.Run(() =>
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                        LocalSceneListPage localpage = new LocalSceneListPage();
                        MainPage.MainFrameLayout.AddChidren(localpage);
                        // When the local page calls back, the list is redrawn from
                        // yipanel.yIPanelSceneList.
                        localpage.Show(() => { sceneview(middle); }, localSceneList, yipanel);
                    });
                });
            };
            // The panel is queried only the first time the page opens. After that, the cached
            // yIPanelSceneList is drawn, including local changes.
            if (yipanel.yIPanelSceneList.Count == 0)
            {
                refreshsecenelist(() =>
                {
                  
                    Application.RunOnMainThread(() =>
                    {
                        sceneview(middle);
                    });
                });
            }
            else
            {
                sceneview(middle);
            }



           
            var bottom = new Button() { Y = middle.Bottom, Height = Application.GetRealHeight(80), TextID = R.MyInternationalizationString.synchronizepaneldata, TextSize = 16 };
            AddChidren(bottom);
            bottom.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                // The user must confirm before the sync runs, because the sync overwrites the
                // panel's scene names, icons and device targets.
                Alert synchronizepaneldataalert = new Alert(Language.StringByID(R.MyInternationalizationString.prompt), Language.StringByID(R.MyInternationalizationString.synchronizepaneldata), Language.StringByID(R.MyInternationalizationString.cancel), Language.StringByID(R.MyInternationalizationString.confirm));
                synchronizepaneldataalert.ResultEventHandler += (Alert sender1, bool e1) =>
                {
                    if (e1)
                    {
                        syncscenedata();
                    }
                };
                synchronizepaneldataalert.Show();
            };
        }


        private void localdata()
        {
            localSceneList.Clear();
            try
            {
                var filelist= FileUtils.ReadFiles(true);
                foreach (string netItem in filelist.FindAll((string obj) =>
                {
                    string[] strtemp = obj.Split('_');
                    // Only files whose names start with RoomScene_ or GlobalScene_ count as local
                    // scenes. The parts produced by Split are not used.
                    return obj.StartsWith("RoomScene_") || obj.StartsWith("GlobalScene_");
                }))
                {
                    try
                    {
                    var json = Encoding.UTF8.GetString(FileUtils.ReadFile(netItem));
                    if (json != null)
                    {
                        var data = JObject.Parse(json);
                        if (data != null)
                        {
                            YiPanelScene yiPanelScene = new YiPanelScene();
                            yiPanelScene.Name = data["Name"]?.ToString();
                            // DeviceFilePathList holds file names of device records. If the key is
                            // missing, JArray.Parse(null) throws and the catch below skips this
                            // file only.
                            var list = JArray.Parse(data["DeviceFilePathList"]?.ToString());
                            foreach (var devicepath in list)
                            {

                                var path = devicepath.ToString();
                                var data1 = Encoding.UTF8.GetString(FileUtils.ReadFile(path));
                                if (data1 != null)
                                {
                                    var devicedata = JObject.Parse(data1);
                                    if (devicedata != null)
                                    {
                                        var type = (DeviceType)devicedata.Value<int>("Type");
                                        YiPanelCommon yiPanelDevice;
                                        switch (type)
                                        {
                                            // FreshAir and unknown device types are skipped, so
                                            // they never reach a scene or the panel.
                                            case DeviceType.FreshAir:
                                                continue;
                                            case DeviceType.LightSwitch:
                                                YiPanelLightSwitch yiPanelLightSwitch = new YiPanelLightSwitch();
                                                yiPanelLightSwitch.large = 1;
                                                yiPanelLightSwitch.Name = devicedata["Name"]?.ToString();
                                                yiPanelLightSwitch.SubnetID = devicedata.Value<byte>("SubnetID");
                                                yiPanelLightSwitch.DeviceID = devicedata.Value<byte>("DeviceID");
                                                yiPanelLightSwitch.LoopID = devicedata.Value<byte>("LoopID");
                                                yiPanelLightSwitch.CurrentBrightness = devicedata.Value<byte>("CurrentBrightness");
                                                // The first free slot among 1..64 within class 1,
                                                // which lights share, is counted per scene. Example:
                                                // if switches already hold channels 1 and 2, the
                                                // next dimmer gets 3. If all 64 are taken,
                                                // channelnumber keeps its default value.
                                                for (int i = 1; i <= 64; i++)
                                                {
                                                    YiPanelCommon yiPanelCommon = yiPanelScene.scenedevicelist.Find((YiPanelCommon c) => c.large == 1 && c.channelnumber == i);
                                                    if (yiPanelCommon == null)
                                                    {
                                                        yiPanelLightSwitch.channelnumber = (byte)i;
                                                        break;
                                                    }
                                                }
                                                yiPanelDevice = yiPanelLightSwitch; break;
                                            case DeviceType.LightDimming:
                                                YiPanelLightDimming yiPanelLightDimming = new YiPanelLightDimming();
                                                yiPanelLightDimming.large = 1;
                                                yiPanelLightDimming.Name = devicedata["Name"]?.ToString();
                                                yiPanelLightDimming.SubnetID = devicedata.Value<byte>("SubnetID");
                                                yiPanelLightDimming.DeviceID = devicedata.Value<byte>("DeviceID");
                                                yiPanelLightDimming.LoopID = devicedata.Value<byte>("LoopID");
                                                yiPanelLightDimming.CurrentBrightness = devicedata.Value<byte>("CurrentBrightness");
                                                for (int i = 1; i <= 64; i++)
                                                {
                                                    YiPanelCommon yiPanelCommon = yiPanelScene.scenedevicelist.Find((YiPanelCommon c) => c.large == 1 && c.channelnumber == i);
                                                    if (yiPanelCommon == null)
                                                    {
                                                        yiPanelLightDimming.channelnumber = (byte)i;
                                                        break;
                                                    }
                                                }
                                                yiPanelDevice = yiPanelLightDimming; break;
                                            case DeviceType.CurtainModel:
                                                YiPanelCurtainModel yiPanelCurtainModel = new YiPanelCurtainModel();
                                                yiPanelCurtainModel.large = 2;
                                                yiPanelCurtainModel.Name = devicedata["Name"]?.ToString();
                                                yiPanelCurtainModel.SubnetID = devicedata.Value<byte>("SubnetID");
                                                yiPanelCurtainModel.DeviceID = devicedata.Value<byte>("DeviceID");
                                                yiPanelCurtainModel.LoopID = devicedata.Value<byte>("LoopID");
                                                yiPanelCurtainModel.Status = (CurtainStatus)devicedata.Value<int>("Status");
                                                for (int i = 1; i <= 8; i++)
                                                {
                                                    YiPanelCommon yiPanelCommon = yiPanelScene.scenedevicelist.Find((YiPanelCommon c) => c.large == 2 && c.channelnumber == i);
                                                    if (yiPanelCommon == null)
                                                    {
                                                        yiPanelCurtainModel.channelnumber = (byte)i;
                                                        break;
                                                    }
                                                }
                                                yiPanelDevice = yiPanelCurtainModel; break;
                                            case DeviceType.CurtainRoller:
                                                YiPanelCurtainRoller yIPanelCurtainRoller = new YiPanelCurtainRoller();
                                                yIPanelCurtainRoller.large = 2;
                                                yIPanelCurtainRoller.Name = devicedata["Name"]?.ToString();
                                                yIPanelCurtainRoller.SubnetID = devicedata.Value<byte>("SubnetID");
                                                yIPanelCurtainRoller.DeviceID = devicedata.Value<byte>("DeviceID");
                                                yIPanelCurtainRoller.LoopID = devicedata.Value<byte>("LoopID");
                                                yIPanelCurtainRoller.CurtainProress = devicedata.Value<byte>("CurtainProress");
                                                for (int i = 1; i <= 8; i++)
                                                {
                                                    YiPanelCommon yiPanelCommon = yiPanelScene.scenedevicelist.Find((YiPanelCommon c) => c.large == 2 && c.channelnumber == i);
                                                    if (yiPanelCommon == null)
                                                    {
                                                        yIPanelCurtainRoller.channelnumber = (byte)i;
                                                        break;
                                                    }
                                                }
                                                yiPanelDevice = yIPanelCurtainRoller; break;
                                            case DeviceType.HVAC:
                                                YiPanelHVAC yiPanelHVAC = new YiPanelHVAC();
                                                yiPanelHVAC.large = 7;
                                                yiPanelHVAC.Name = devicedata["Name"]?.ToString();
                                                yiPanelHVAC.SubnetID = devicedata.Value<byte>("SubnetID");
                                                yiPanelHVAC.DeviceID = devicedata.Value<byte>("DeviceID");
                                                yiPanelHVAC.LoopID = devicedata.Value<byte>("LoopID");
                                                yiPanelHVAC.Power = devicedata.Value<byte>("Power");
                                                yiPanelHVAC.SetFanSpeed = devicedata.Value<byte>("SetFanSpeed");
                                                yiPanelHVAC.SetMode = devicedata.Value<byte>("SetMode");
                                                yiPanelHVAC.SetTemperature = devicedata.Value<byte>("SetTemperature");
                                                for (int i = 1; i <= 8; i++)
                                                {
                                                    YiPanelCommon yiPanelCommon = yiPanelScene.scenedevicelist.Find((YiPanelCommon c) => c.large == 7 && c.channelnumber == i);
                                                    if (yiPanelCommon == null)
                                                    {
                                                        yiPanelHVAC.channelnumber = (byte)i;
                                                        break;
                                                    }
                                                }
                                                yiPanelDevice = yiPanelHVAC; break;
                                            case DeviceType.FoolHeat:
                                                YiPanelFoolHeat yiPanelFoolHeat = new YiPanelFoolHeat();
                                                yiPanelFoolHeat.large = 8;
                                                yiPanelFoolHeat.Name = devicedata["Name"]?.ToString();
                                                yiPanelFoolHeat.SubnetID = devicedata.Value<byte>("SubnetID");
                                                yiPanelFoolHeat.DeviceID = devicedata.Value<byte>("DeviceID");
                                                yiPanelFoolHeat.LoopID = devicedata.Value<byte>("LoopID");
                                                yiPanelFoolHeat.PWDStatus = devicedata.Value<byte>("PWDStatus");
                                                yiPanelFoolHeat.TemperatureType = devicedata.Value<byte>("TemperatureType");
                                                yiPanelFoolHeat.TemperatureTypeValue = devicedata.Value<byte>("TemperatureTypeValue");
                                                for (int i = 1; i <= 8; i++)
                                                {
                                                    YiPanelCommon yiPanelCommon = yiPanelScene.scenedevicelist.Find((YiPanelCommon c) => c.large == 8 && c.channelnumber == i);
                                                    if (yiPanelCommon == null)
                                                    {
                                                        yiPanelFoolHeat.channelnumber = (byte)i;
                                                        break;
                                                    }
                                                }
                                                yiPanelDevice = yiPanelFoolHeat; break;
                                            case DeviceType.MusicModel:
                                                YiPanelMusicModel yiPanelMusicModel = new YiPanelMusicModel();
                                                yiPanelMusicModel.large = 9;
                                                yiPanelMusicModel.Name = devicedata["Name"]?.ToString();
                                                yiPanelMusicModel.SubnetID = devicedata.Value<byte>("SubnetID");
                                                yiPanelMusicModel.DeviceID = devicedata.Value<byte>("DeviceID");
                                                yiPanelMusicModel.LoopID = devicedata.Value<byte>("LoopID");
                                                yiPanelMusicModel.CurVol = devicedata["CurVol"]?.ToString();
                                                yiPanelMusicModel.playMode = devicedata.Value<byte>("PlayMode");
                                                yiPanelMusicModel.PlayStatus = (YiPanelMusicModel.Status)devicedata.Value<byte>("PlayStatus");
                                                // Music searches channels 1..9 here, while the merge
                                                // step below limits music to 8.
                                                for (int i = 1; i <= 9; i++)
                                                {
                                                    YiPanelCommon yiPanelCommon = yiPanelScene.scenedevicelist.Find((YiPanelCommon c) => c.large == 9 && c.channelnumber == i);
                                                    if (yiPanelCommon == null)
                                                    {
                                                        yiPanelMusicModel.channelnumber = (byte)i;
                                                        break;
                                                    }
                                                }
                                                yiPanelDevice = yiPanelMusicModel;
                                                break;
                                            default:
                                                continue;
                                        }
                                        yiPanelScene.scenedevicelist.Add(yiPanelDevice);
                                    }
                                }
                            }
                            localSceneList.Add(yiPanelScene);
                        }
                    }
                    }
                    catch (Exception)
                    {
                    }
                }
                // Merge step: for each panel scene whose name matches, a local device with the
                // same Type and CommonLoopID replaces the existing entry and keeps its channel
                // number. A device that is new takes the first free channel in its class.
                foreach (var localscene in localSceneList)
                {
                    YiPanelScene yIPanelscene = yipanel.yIPanelSceneList.Find((YiPanelScene c) => c.Name== localscene.Name);
                    if (yIPanelscene!=null)
                    {
                        foreach (var device in localscene.scenedevicelist)
                        {
                            var largenum = yIPanelscene.scenedevicelist.Find(c => c.Type==device.Type&& c.CommonLoopID==device.CommonLoopID);

                            if (largenum==null)
                            {
                                int count = 0;
                                switch (device.Type)
                                {
                                    case DeviceType.LightSwitch:
                                    case DeviceType.LightDimming:
                                        device.large = 1;
                                        count = 64;
                                        break;
                                    case DeviceType.CurtainModel:
                                    case DeviceType.CurtainRoller:
                                        device.large = 2;
                                        count = 8;
                                        break;
                                    case DeviceType.HVAC:
                                        device.large = 7;
                                        count = 8;
                                        break;
                                    case DeviceType.FoolHeat:
                                        device.large = 8;
                                       
                                        count = 8;
                                        break;
                                    case DeviceType.MusicModel:
                                        device.large = 9;
                                        count = 8;
                                        break;
                                    case DeviceType.FreshAir:
                                        break;
                                    default:
                                        break;
                                }
                              
                                // The slot limits here are 64 for lights and 8 for everything
                                // else, music included, even though loading allows music up to 9.
                                // If every slot is taken, the device is silently dropped. For
                                // FreshAir and unknown types count stays 0, so those devices are
                                // never added.
                                for (int i = 1; i <= count; i++)
                                {
                                  

                                    YiPanelCommon yiPanelCommon = yIPanelscene.scenedevicelist.Find(c => c.large==device.large&& c.channelnumber == i);
                                    if (yiPanelCommon == null)
                                    {
                                        device.channelnumber = (byte)i;
                                        yIPanelscene.scenedevicelist.Add(device);
                                        break;
                                    }
                                }
                                



                            }
                            else {
                                // The replacement keeps the panel's channel number so that the
                                // panel slot does not move when local settings overwrite it.
                                device.channelnumber = largenum.channelnumber;
                                yIPanelscene.scenedevicelist.Remove(largenum);
                                yIPanelscene.scenedevicelist.Add(device);
                            }


                        }

                        
                    }
                }
            }
            catch (Exception e)
            {
                var b = e.Message;
            }
        }
        private void syncscenedata()
        {
            // Only panel scenes whose name matches a locally stored scene are sent. Panel-only
            // scenes are left untouched, and if several panel scenes share a matching name, all of
            // them are sent.
            List<YiPanelScene> scenelist = new List<YiPanelScene>();
            scenelist.Clear();
            // This reloads the local files and merges their devices into the panel scenes with the
            // same name before the send list is built.
            localdata();

     



            foreach (var yIPanelscene in yipanel.yIPanelSceneList)
            {
                var j = localSceneList.Find((YiPanelScene c) => c.Name == yIPanelscene.Name);
                if (j !=null)
                {
                    scenelist.Add(yIPanelscene);
                }

            }

            MainPage.Loading.Start(Shared.Language.StringByID(R.MyInternationalizationString.insync) + "...");
            new Thread(() => {
                try
                {
                    for (int i = 0; i < scenelist.Count; i++)
                    {
                        YiPanelScene yiPanelScene = scenelist[i];

                        // Name record: byte 3 = 0 selects the name field, and bytes 4..23 carry
                        // the UTF-8 name, cut to 20 bytes. A cut can split a multi-byte character,
                        // and shorter names are padded with zeros.
                        byte[] frame = new byte[24];
                        frame[0] = yiPanelScene.LargeClass;
                        frame[1] = 1;
                        frame[2] = yiPanelScene.Channelnumber;
                        frame[3] = 0;
                        byte[] bytes = Encoding.UTF8.GetBytes(yiPanelScene.Name);
                        Array.Copy(bytes, 0, frame, 4, (bytes.Length > 20) ? 20 : bytes.Length);
                        // If the name write gets no reply, the whole sync stops here and the user
                        // is told the panel is not online. Scenes that were already sent stay
                        // written and the remaining scenes are skipped.
                        if (ControlBytesSendHasReturn(Command.YIPanelDeviceModify, yipanel.SubnetID, yipanel.DeviceID,frame)==null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                new Alert(Language.StringByID(R.MyInternationalizationString.prompt), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.cancel), Language.StringByID(R.MyInternationalizationString.confirm)).Show();
                            });
                            return;
                        };

                        // Subfield 1 is written with value 1 to the same channel. Delete writes
                        // subfield 1 with value 0 to the same channel.
                        frame = new byte[5];
                        frame[0] = yiPanelScene.LargeClass;
                        frame[1] = 1;
                        frame[2] = yiPanelScene.Channelnumber;
                        frame[3] = 1;
                        frame[4] = 1;
                        ControlBytesSendHasReturn(Command.YIPanelDeviceModify, yipanel.SubnetID, yipanel.DeviceID, frame);
                        frame = new byte[5];
                        frame[0] = yiPanelScene.LargeClass;
                        frame[1] = 1;
                        frame[2] = yiPanelScene.Channelnumber;
                        frame[3] = 8;
                        frame[4] = yiPanelScene.IconIndex;
                        ControlBytesSendHasReturn(Command.YIPanelDeviceModify, yipanel.SubnetID, yipanel.DeviceID, frame);
                        // configCount numbers each target entry within one scene, starting at 1.
                        // HVAC and floor heat use four entries each and music uses three, so the
                        // running count is what places each device's entries after the previous
                        // ones.
                        int configCount = 0;
                        for (int j = 0; j < yiPanelScene.scenedevicelist.Count; j++)
                        {
                            YiPanelCommon yiPanelCommon = yiPanelScene.scenedevicelist[j];
                            // Target entry layout: [0] scene channel, [1] entry index, [2] kind,
                            // [3..4] device address, and then either [5] loop and [6] value, or
                            // [5] field, [6] value and [7] loop.
                            byte[] entry = new byte[9];
                            entry[0] = yiPanelScene.Channelnumber;
                            entry[3] = yiPanelCommon.SubnetID;
                            entry[4] = yiPanelCommon.DeviceID;
                            switch (yiPanelCommon.Type)
                            {
                                case DeviceType.CurtainModel:
                                    {
                                        YiPanelCurtainModel yiPanelCurtainModel = yiPanelCommon as YiPanelCurtainModel;
                                        ++configCount;
                                        entry[1] = (byte)configCount;
                                        entry[2] = 92;
                                        entry[5] = yiPanelCommon.LoopID;
                                        entry[6] = (byte)yiPanelCurtainModel.Status;
                                        ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, yipanel.SubnetID, yipanel.DeviceID, entry);
                                        break;
                                    }
                                case DeviceType.CurtainRoller:
                                    {
                                        YiPanelCurtainRoller yIPanelCurtainRoller = yiPanelCommon as YiPanelCurtainRoller;
                                        ++configCount;
                                        entry[1] = (byte)configCount;
                                        entry[2] = 92;
                                        entry[5] = yiPanelCommon.LoopID;
                                        entry[6] = yIPanelCurtainRoller.CurtainProress;
                                        ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, yipanel.SubnetID, yipanel.DeviceID, entry);
                                        break;
                                    }
                                case DeviceType.LightSwitch:
                                    {
                                        YiPanelLightSwitch yiPanelLightSwitch = yiPanelCommon as YiPanelLightSwitch;
                                        ++configCount;
                                        entry[1] = (byte)configCount;
                                        entry[2] = 89;
                                        entry[5] = yiPanelCommon.LoopID;
                                        entry[6] = yiPanelLightSwitch.CurrentBrightness;
                                        ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, yipanel.SubnetID, yipanel.DeviceID, entry);
                                        break;
                                    }
                                case DeviceType.LightDimming:
                                    {
                                        YiPanelLightDimming yiPanelLightDimming = yiPanelCommon as YiPanelLightDimming;
                                        ++configCount;
                                        entry[1] = (byte)configCount;
                                        entry[2] = 89;
                                        entry[5] = yiPanelCommon.LoopID;
                                        entry[6] = yiPanelLightDimming.CurrentBrightness;
                                        ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, yipanel.SubnetID, yipanel.DeviceID, entry);
                                        break;
                                    }
                                case DeviceType.HVAC:
                                    {
                                        YiPanelHVAC yiPanelHVAC = yiPanelCommon as YiPanelHVAC;
                                        ++configCount;
                                        entry[1] = (byte)configCount;
                                        entry[2] = 95;
                                        entry[7] = yiPanelCommon.LoopID;
                                        entry[5] = 3;
                                        entry[6] = yiPanelHVAC.Power;
                                        ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, yipanel.SubnetID, yipanel.DeviceID, entry);
                                        ++configCount;
                                        entry[1] = (byte)configCount;
                                        entry[5] = 5;
                                        entry[6] = yiPanelHVAC.SetFanSpeed;
                                        ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, yipanel.SubnetID, yipanel.DeviceID, entry);
                                        ++configCount;
                                        entry[1] = (byte)configCount;
                                        entry[5] = 6;
                                        entry[6] = yiPanelHVAC.SetMode;
                                        ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, yipanel.SubnetID, yipanel.DeviceID, entry);
                                        // The temperature field depends on the mode: 0→4, 1→7,
                                        // 3→8, 4→19. Mode 2 and any other mode leave byte 5 at 6,
                                        // the mode field, and then no temperature entry is
                                        // sent.
                                        switch (yiPanelHVAC.SetMode)
                                        {
                                            case 0:
                                                entry[5] = 4;
                                                break;
                                            case 1:
                                                entry[5] = 7;
                                                break;
                                          
                                            case 3:
                                                entry[5] = 8;
                                                break;
                                            case 4:
                                                entry[5] = 19;
                                                break;
                                        }
                                        if (entry[5] != 6)
                                        {
                                            ++configCount;
                                            entry[1] = (byte)configCount;
                                            entry[6] = yiPanelHVAC.SetTemperature;
                                            ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, yipanel.SubnetID, yipanel.DeviceID, entry);
                                        }
                                        break;
                                    }
                                case DeviceType.FoolHeat:
                                    {
                                        YiPanelFoolHeat yiPanelFoolHeat = yiPanelCommon as YiPanelFoolHeat;
                                        ++configCount;
                                        entry[1] = (byte)configCount;
                                        entry[2] = 95;
                                        entry[7] = yiPanelCommon.LoopID;
                                        entry[5] = 20;
                                        entry[6] = yiPanelFoolHeat.PWDStatus;
                                        ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, yipanel.SubnetID, yipanel.DeviceID, entry);
                                        ++configCount;
                                        entry[1] = (byte)configCount;
                                        entry[5] = 21;
                                        entry[6] = yiPanelFoolHeat.TemperatureType;
                                        ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, yipanel.SubnetID, yipanel.DeviceID, entry);
                                        // The field for the set value depends on TemperatureType,
                                        // 1..4 mapping to 25..28. Any other type leaves byte 5 at
                                        // 21, the type field, and then no set value is sent.
                                        switch (yiPanelFoolHeat.TemperatureType)
                                        {
                                            case 1:
                                                entry[5] = 25;
                                                break;
                                            case 2:
                                                entry[5] = 26;
                                                break;
                                            case 3:
                                                entry[5] = 27;
                                                break;
                                            case 4:
                                                entry[5] = 28;
                                                break;
                                        }
                                        if (entry[5] != 21)
                                        {
                                            ++configCount;
                                            entry[1] = (byte)configCount;
                                            entry[6] = yiPanelFoolHeat.TemperatureTypeValue;
                                            ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, yipanel.SubnetID, yipanel.DeviceID, entry);
                                        }


                                        break;
                                    }
                                case DeviceType.MusicModel:
                                    {
                                        YiPanelMusicModel yiPanelMusicModel = yiPanelCommon as YiPanelMusicModel;
                                        ++configCount;
                                        entry[1] = (byte)configCount;
                                        entry[2] = 103;
                                        entry[7] = yiPanelCommon.LoopID;
                                        entry[5] = 2;
                                        entry[6] = (byte)yiPanelMusicModel.playMode;
                                        ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, yipanel.SubnetID, yipanel.DeviceID, entry);
                                        ++configCount;
                                        entry[1] = (byte)configCount;
                                        entry[5] = 4;
                                        entry[6] = (byte)yiPanelMusicModel.PlayStatus;
                                        ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, yipanel.SubnetID, yipanel.DeviceID, entry);
                                        ++configCount;
                                        entry[1] = (byte)configCount;
                                        entry[5] = 5;
                                        // CurVol is kept as a string. Convert.ToByte throws if it
                                        // is not a number from 0 to 255, and the catch below then
                                        // ends the whole sync and shows the error.
                                        entry[6] = Convert.ToByte(yiPanelMusicModel.CurVol);
                                        ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, yipanel.SubnetID, yipanel.DeviceID, entry);
                                        break;
                                    }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Application.RunOnMainThread(() =>
                    {
                        new Alert(Language.StringByID(R.MyInternationalizationString.prompt), ex.Message, Language.StringByID(R.MyInternationalizationString.cancel), Language.StringByID(R.MyInternationalizationString.confirm)).Show();
                    });
                }
                finally
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                }
            })
            {
                IsBackground = true
            }.Start();
            return;
        }

        private void refreshsecenelist(Action action)
        {


            // Only a panel that reports a device type with large class 4 has scenes. Without one,
            // the method returns before starting the loader and never calls the callback, so the
            // list is not drawn.
            DeviceIfon type = yipanel.DeviceTypeList.Find((DeviceIfon obj) => obj.largeclass == 4);
            if (type == null)
            {
                return;
            }
            // The panel's list is cleared before the background thread refills it. A sceneview
            // running in the meantime would show an empty list.
            yipanel.yIPanelSceneList.Clear();

            List<int> intlist = new List<int>();
            intlist.Clear();
            MainPage.Loading.Start();
            new Thread(() => {
                try
                {

                    var buffers = new byte[]
                    {
                       type.largeclass,
                       type.subclass,
                    };
                    byte[] reply = ControlBytesSendHasReturn(Command.YIPanelDevice, yipanel.SubnetID, yipanel.DeviceID, buffers);
                    if (reply!=null)
                    {
                        string bits = "";
                        // Only decodes the bitmap when byte 1 of the reply is 1; for any other
                        // value intlist stays empty and the scene list ends up empty.
                        if (reply[1] == 1)
                        {
                            // Reads bytes 3..6 as a 32-bit channel bitmap, least significant bit
                            // first, so channel numbers run 1..32. Example: byte 3 = 0x05 gives
                            // channels 1 and 3; byte 4 = 0x01 gives channel 9.
                            for (int i = 3; i <= 6; i = checked(i + 1))
                            {
                                string binary = Convert.ToString((int)reply[i], 2);
                                // Left-pads the binary string to 8 digits so that every byte adds
                                // exactly 8 positions to bits; without this, bit positions would
                                // shift for small values.
                                string padded = binary.Insert(0, new string('0', 8 - binary.Length));
                                if (padded.Length == 8)
                                {
                                    // Walks the padded string from right to left so that bits
                                    // holds bit 0 first, which makes the string index plus one
                                    // equal the channel number.
                                    for (int index = 7; index >= 0; index = checked(index - 1))
                                        bits += padded.Substring(index, 1);
                                }
                            }
                            for (int index = 0; index < bits.Length; index = checked(index + 1))
                            {
                                if (bits.Substring(index, 1) == "1")
                                    intlist.Add(checked(index + 1));
                            }
                        }
                    }
                    for (int i = 0; i < intlist.Count; i++)
                    {
                        var channel = (byte)intlist[i];
                        YiPanelScene yiPanelScene = new YiPanelScene();
                        yiPanelScene.LargeClass = type.largeclass;
                        yiPanelScene.sub = type.subclass;
                        yiPanelScene.Channelnumber = channel;
                        byte[] nameReply = ControlBytesSendHasReturn(Command.YIPanelDeviceInof, yipanel.SubnetID, yipanel.DeviceID, new byte[]
                            {
                              type.largeclass,
                              type.subclass,
                              channel,0
                            });
                        if (nameReply != null)
                        {
                            // The scene name is the 20 bytes that follow a 4-byte header in the
                            // reply, read as UTF-8 with NUL padding removed. The reply must be at
                            // least 24 bytes long.
                            byte[] nameBytes = new byte[20];
                            for (int j = 0; j < 20; j = checked(j + 1))
                            {
                                nameBytes[j] = nameReply[j + 4];
                            }
                            yiPanelScene.Name = Encoding.UTF8.GetString(nameBytes).Replace("\0", "");
                        }
                        // Subfield 8 of the same channel query returns the icon index in byte 4.
                        // This is the same field that syncscenedata writes with subfield 8.
                        byte[] iconReply = ControlBytesSendHasReturn(Command.YIPanelDeviceInof, yipanel.SubnetID, yipanel.DeviceID, new byte[]
                          {
                             type.largeclass,
                               type.subclass,
                              channel,
                              8
                          });
                        if (iconReply != null)
                        {
                            yiPanelScene.IconIndex = iconReply[4];
                        }
                        yipanel.yIPanelSceneList.Add(yiPanelScene);
                    }
                }
                catch
                {
                }
                finally
                {
                    // The loader is hidden and the callback runs on the UI thread in every case,
                    // even when a send throws, so the screen is always rebuilt with whatever
                    // scenes were gathered.
                    Application.RunOnMainThread(() => {
                        MainPage.Loading.Hide();
                        action();
                    });
                }
            })
            {
                IsBackground = true
            }.Start();
        }
        void sceneview(VerticalScrolViewLayout middle)
        {
            middle.RemoveAll();
            foreach (var scene in yipanel.yIPanelSceneList)
            {
                
                var row = new RowLayout() { Height = Application.GetRealHeight(100), BackgroundColor = 0xFF323840 };
                middle.AddChidren(row);


                var Yipanelicon = new Button() { };
                Yipanelicon.Height = Application.GetRealHeight(80);
                Yipanelicon.Width = Application.GetRealWidth(83);
                // The icon file is chosen by IconIndex, which the panel reports or the edit page
                // changes.
                Yipanelicon.UnSelectedImagePath = string.Format("Yipanel/{0}.png", scene.IconIndex);
                Yipanelicon.Gravity = Gravity.Left | Gravity.CenterVertical;
                Yipanelicon.X = Application.GetRealWidth(10);
                row.AddChidren(Yipanelicon);
                var scenetypename = new Button() { Width = Application.GetRealWidth(350), Text = scene.Name, TextAlignment = TextAlignment.Left | TextAlignment.CenterVertical, X = Yipanelicon.X + Yipanelicon.Width + Application.GetRealWidth(30) };
                row.AddChidren(scenetypename);
                var Edit = new Button() { Height = Application.GetRealHeight(90), Width = Application.GetRealWidth(70), UnSelectedImagePath = "Item/Editor.png", SelectedImagePath = "Item/EditorSelected.png", Gravity = Gravity.Left | Gravity.CenterVertical, X = Application.GetRealWidth(525) };
                row.AddChidren(Edit);
                Button del = new Button() { BackgroundColor = 0xFFFF0000, Text = Language.StringByID(R.MyInternationalizationString.del) };
                row.AddRightView(del);
                //让信息发生变化
                Edit.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                   {

                       MainPage.Loading.Start(Shared.Language.StringByID(R.MyInternationalizationString.load));
                       Task.Run(() =>
                       {
                           Application.RunOnMainThread(() =>
                           {
                               MainPage.Loading.Hide();
                               Etid editpage = new Etid();
                               MainPage.MainFrameLayout.AddChidren(editpage);
                               // After editing, the name label and the icon are refreshed.
                               editpage.Show(yipanel, scene, () =>
                               {
                                   scenetypename.Text = scene.Name;
                                   Yipanelicon.UnSelectedImagePath = string.Format("Yipanel/{0}.png", scene.IconIndex);
                               });
                           });
                       });

                   };
                del.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    // All scenes with this channel number are removed from the list at once. The
                    // panel is then told to clear the channel with subfield 1 = 0, sent up to
                    // three times without waiting for a reply.
                    yipanel.yIPanelSceneList.RemoveAll((YiPanelScene c) => c.Channelnumber == scene.Channelnumber);
                    Task.Run(() => {
                        try
                        {
                            byte[] frame = new byte[10];
                            frame[0] = scene.LargeClass;
                            frame[1] = 1;
                            frame[2] = scene.Channelnumber;
                            frame[3] = 1;
                            frame[4] = 0;
                            Control.ControlBytesSend(Command.YIPanelDeviceModify, yipanel.SubnetID, yipanel.DeviceID, frame, SendCount.Three, null);
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // The list is redrawn after the send whether the send succeeded or
                            // threw, so the row disappears even if the panel never received the
                            // delete.
                            Application.RunOnMainThread(() => sceneview(middle));
                        }
                    });
                };
            }
        }
    }
}
