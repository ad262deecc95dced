/*
 * Rooms are stored as JSON files, and the "RoomList" file lists their paths; InitAllRoom reads
 * that list, makes sure the favorite room is in it, and loads each room into the static Lists
 * cache. Loading rebuilds a room's DeviceList from DeviceFilePathList: each equipment file is
 * read, and the type segment of its file name picks the concrete class in addDevice. DeviceList
 * itself is never written to the room file. Several methods also scan all stored file names for
 * thermostat hosts, the ACZalnetor host, door locks and SuperWireless devices. When such devices
 * are found, the matching entries are removed from UserConfig.Instance.HideDeviceTypes. Add, Save,
 * ReName and Remove keep each room file and RoomList in step.
 */
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using R = Shared.SimpleControl.R;

namespace Shared
{
    [Serializable]
    public class Room
    {
        /// <summary>
        /// Not serialized; it is rebuilt on every load from DeviceFilePathList.
        /// </summary>
        [JsonIgnore]
        public List<Common> DeviceList = new List<Common>();
        // Views of DeviceList for UserRoom's logic rows: the interfaces (all devices), the sensors, and the modules and scenes of the logic list.
        [JsonIgnore] public List<Common> HardwareInterFaces => DeviceList;
        /// <summary>
        /// OfType plus ToList builds a new list on each access, so adding to the result does not
        /// change DeviceList.
        /// </summary>
        [JsonIgnore] public List<Sensor> Sensors => DeviceList.OfType<Sensor>().ToList();
        [JsonIgnore] public List<ILogicModule> LogicModules => DeviceList.OfType<ILogicModule>().ToList();

        public string Name { get; set; }

        public string BackGroundImage = "Room/r1.png";

        public string Floor = "ALL ROOMS";

        /// <summary>
        /// Per-light delays keyed by a light's loop key plus "Open" or "Close"; addDevice copies
        /// them onto dimming and RGB lights as they load.
        /// </summary>
        public Dictionary<string, byte> DelayTime = new Dictionary<string, byte>();

        /// <summary>
        /// An empty Name maps to the favorite room file; otherwise, for example, Name "Kitchen"
        /// gives "Room_Kitchen".
        /// </summary>
        public string RoomFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                    return "FavoriteRoom";
                else
                    return "Room_" + Name;
            }
        }

        /// <summary>
        /// Paths of the equipment files whose devices make up this room; GetRoomByFilePath feeds
        /// them to addDevice.
        /// </summary>
        public readonly List<string> DeviceFilePathList = new List<string>();

        /// <summary>
        /// Scene files owned by this room: Remove deletes them, and ReName renames them to match
        /// the new room name.
        /// </summary>
        public readonly List<string> SceneFilePathList = new List<string>();

        public List<string> LightScenePathList = new List<string>();

        public static Room CurrentRoom = null;

        /// <summary>
        /// Used both as the RoomList entry and as the file path of the favorite room.
        /// </summary>
        public static string FavoriteRoom = "FavoriteRoom";

        /// <summary>
        /// Filled by ReadThermostatHostList; null means the files have not been scanned yet.
        /// </summary>
        private static List<Thermostat> thermostat_HostList = null;

        /// <summary>
        /// Set only by ReadACZalnetor_Host, and left at its previous value when no host file is
        /// found.
        /// </summary>
        private static ACZalnetor mACZalnetorHost = null;
        
        /// <summary>
        /// Reloads the file. If a room with the same Name is already in Lists, that cached object
        /// is refreshed in place. The result is discarded, so a room not in Lists is not added.
        /// </summary>
        public static void UpdateMemorry(string roomFilePath)
        {
            GetRoomByFilePath(roomFilePath);
        }

        /// <summary>
        /// Finds thermostat host files by name, deserializes each one, and sends each host a
        /// ReadThermostatHost command with its HostID. The cache is replaced with the hosts found,
        /// even when none are.
        /// </summary>
        public static List<Thermostat> ReadThermostatHostList()
        {
            var paths = FileUtils.ReadFiles(true).FindAll(obj =>
            {
                var strs = obj.Split('_');
                // A four-part name such as "Equipment_Thermostat_1_20" matches; a five-part
                // equipment name with a loop segment does not.
                return strs.Length == 4 && strs[0] == "Equipment" && strs[1] == DeviceType.Thermostat.ToString();
            });
            List<Thermostat> hosts = new List<Thermostat>();
            if (paths != null && paths.Count > 0)
            {
                foreach (var path in paths)
                {
                    Thermostat host = JsonConvert.DeserializeObject<Thermostat>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(path)));
                    if (host != null)
                    {
                        hosts.Add(host);
                        Control.ControlBytesSend(Command.ReadThermostatHost, host.SubnetID, host.DeviceID, new byte[] { host.HostID }, SendCount.Three, null);
                    }
                }
            }
            thermostat_HostList = hosts;
            return hosts;
        }

        /// <summary>
        /// Scans lazily on first access. On that path each host receives the read command twice:
        /// once inside ReadThermostatHostList and again in the loop here.
        /// </summary>
        public static List<Thermostat> Thermostat_HostList
        {
            get
            {
                if (thermostat_HostList == null)
                {
                    ReadThermostatHostList();
                    foreach (var host in thermostat_HostList)
                    {
                        if (host != null)
                            Control.ControlBytesSend(Command.ReadThermostatHost, host.SubnetID, host.DeviceID, new byte[] { host.HostID }, SendCount.Three, null);
                    }
                }
                return thermostat_HostList;
            }
        }

        /// <summary>
        /// Returns the cached host without touching files; it stays null until ReadACZalnetor_Host,
        /// called from InitAllRoom, finds one.
        /// </summary>
        public static ACZalnetor ACZalnetorHost
        {
            get
            {
                return mACZalnetorHost;
            }
        }


        /// <summary>
        /// ACZalnetor equipment files have five underscore-separated parts; every matching file is
        /// removed and any file error is ignored.
        /// </summary>
        public static void DeleteACZalnetor()
        {
            // Any failure while listing or deleting is swallowed, so files may be left partly
            // deleted.
            try
            {
                var paths = FileUtils.ReadFiles(true).FindAll(obj =>
                {
                    var strs = obj.Split('_');
                    return strs.Length == 5 && strs[0] == "Equipment" && strs[1] == DeviceType.ACZalnetor.ToString();
                });
                foreach (var item in paths)
                {
                    FileUtils.DeleteFile(item);
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// Takes the first matching five-part ACZalnetor file; any further matches are ignored.
        /// </summary>
        public static ACZalnetor ReadACZalnetor_Host()
        {
            var path = FileUtils.ReadFiles(true).Find(obj =>
            {
                var strs = obj.Split('_');
                return strs.Length == 5 && strs[0] == "Equipment" && strs[1] == DeviceType.ACZalnetor.ToString();
            });
            if (path != null)
            {
                ACZalnetor Host = JsonConvert.DeserializeObject<ACZalnetor>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(path)));
                if (Host != null)
                {
                    mACZalnetorHost = Host;
                }
            }
            return mACZalnetorHost;
        }

        /// <summary>
        /// Parses the room file. If Lists already has a room with the same Name, that cached object
        /// is updated and returned instead of the new one, so references held elsewhere stay valid.
        /// Otherwise a fresh room is built from its device files. Any exception gives null.
        /// </summary>
        public static Room GetRoomByFilePath(string roomFilePath)
        {
            try
            {
                // Trimmed so that entries with stray whitespace still resolve to the file.
                var roomFile = FileUtils.ReadFile(roomFilePath.Trim());
                Room nowRoom = JsonConvert.DeserializeObject<Room>(Encoding.UTF8.GetString(roomFile));
                if (nowRoom == null)
                {
                    Utlis.WriteLine("房间文件路径不对，文件路径为：" + roomFilePath);
                    return null;
                }
                // Rooms are matched by Name, not path; the favorite room matches on its empty
                // Name.
                var inList = Lists.Find(obj => obj.Name == nowRoom.Name);
                if (inList != null)
                {

                    //InList 数据 不重复修改
                    List<Common> temp = new List<Common>();
                    // Existing device objects are kept aside. Each device file is then matched on
                    // Type, SubnetID, DeviceID and LoopID, so an existing object and its runtime
                    // state is reused. Only devices with no match are freshly built through
                    // addDevice.
                    temp.AddRange(inList.DeviceList);
                    inList.DeviceList.Clear();

                    //重新 装配 room 里面的 DeviceList
                    foreach (var inFile in inList.DeviceFilePathList)
                    {
                        var file = CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(inFile));
                        Common tempCommon = JsonConvert.DeserializeObject<Common>(file);
                        if (tempCommon != null)
                        {
                            //去找文件是否存在
                            Common findInList = temp.Find(obj => obj.Type == tempCommon.Type
                                    && obj.SubnetID == tempCommon.SubnetID
                                    && obj.DeviceID == tempCommon.DeviceID
                                    && obj.LoopID == tempCommon.LoopID);
                            // Devices whose files are no longer listed are dropped, because only
                            // matched or newly read ones are added back. The cached room's own
                            // DeviceFilePathList drives this rebuild; only the scene list is taken
                            // from the freshly read file.
                            if (findInList != null)
                            {
                                inList.DeviceList.Add(findInList);
                            }
                            else
                            {
                                addDevice(inList, inFile);
                            }
                        }
                    }

                    // Replaces the cached scene paths with those in the file just read.
                    inList.SceneFilePathList.Clear();
                    foreach (var item in nowRoom.SceneFilePathList)
                    {
                        inList.SceneFilePathList.Add(item);
                    }
                    return inList;
                }
                else
                {
                    // The deserialized room has no devices, because DeviceList is not serialized;
                    // it is filled here from each listed path.
                    nowRoom.DeviceList.Clear();
                    foreach (string path in nowRoom.DeviceFilePathList)
                    {
                        addDevice(nowRoom, path);
                    }
                    // Scans hidden types from the end and unhides only the first one that has a
                    // device in this room, then stops.
                    for (int i = UserConfig.Instance.HideDeviceTypes.Count - 1; i >= 0; i--)
                    {
                        var hideType = UserConfig.Instance.HideDeviceTypes[i];
                        var hideDevice = nowRoom.DeviceList.Find(obj => obj.DeviceTextID == hideType);
                        if (hideDevice != null)
                        {
                            UserConfig.Instance.HideDeviceTypes.Remove(hideType);
                            UserConfig.Instance.SaveUserConfig();
                            break;
                        }
                    }
                    // Any SuperWireless equipment file in storage, not just one in this room,
                    // unhides both the SuperWireless and the Sonos entries.
                    var superwireless = FileUtils.ReadFiles(true).FindAll(obj =>
                    {
                        var strs = obj.Split('_');
                        //string Equipment_ + Type + "_" + SubnetID + "_" + DeviceID+"_"+DeviceLoop;
                        return strs.Length == 5 && strs[0] == "Equipment" && strs[1] == DeviceType.SuperWireless.ToString();
                    });
                    if (superwireless.Count > 0)
                    {
                        UserConfig.Instance.HideDeviceTypes.Remove(R.MyInternationalizationString.SuperWireless);
                        UserConfig.Instance.HideDeviceTypes.Remove(R.MyInternationalizationString.Sonos);
                        UserConfig.Instance.SaveUserConfig();
                    }
                    // The new room is not added to Lists here; InitAllRoom does that.
                    return nowRoom;
                }

            }
            catch
            {
                // A missing file, unreadable data or bad JSON all give null.
                return null;
            }
        }

        /// <summary>
        /// The second '_' segment of the file name picks the concrete class. For example,
        /// "Equipment_LightDimming_1_20_3" gives "LightDimming". A type name that matches no branch
        /// adds nothing.
        /// </summary>
        private static void addDevice(Room room, string deviceFilePath)
        {
            // Names without at least one '_' have no type segment and are skipped.
            if (deviceFilePath.Split('_').Length < 2)
            {
                return;
            }
            var temp = CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(deviceFilePath));
            // The base Common parse only guards against empty or null content before the typed
            // parse.
            Common common = JsonConvert.DeserializeObject<Common>(temp);
            if (common == null)
            {
                return;
            }
            var t = deviceFilePath.Split('_')[1];
            if (t == DeviceType.LightDimming.ToString())
            {
                LightDimming lightDimming = JsonConvert.DeserializeObject<LightDimming>(temp);
                //对象解析
                lightDimming.CurrentBrightness = 0;
                string key = lightDimming.CommonLoopID;
                // Only the Open key is checked, so a matching Close key must exist. If it doesn't,
                // the indexer throws KeyNotFoundException, and GetRoomByFilePath turns that into a
                // null room.
                if (room.DelayTime.ContainsKey(key + "Open"))
                {
                    lightDimming.CustomDelayTimeOpen = room.DelayTime[key + "Open"];
                    lightDimming.CustomDelayTimeClose = room.DelayTime[key + "Close"];
                }
                else
                {
                    // A light with no DelayTime entry gets zero delays.
                    lightDimming.CustomDelayTimeOpen = 0;
                    lightDimming.CustomDelayTimeClose = 0;
                }
                room.DeviceList.Add(lightDimming);

            }
            else if (t == DeviceType.LightMixDimming.ToString())
            {
                LightMixDimming lightDimming = JsonConvert.DeserializeObject<LightMixDimming>(temp);
                //对象解析
                lightDimming.CurrentBrightness = 0;
                string key = lightDimming.CommonLoopID;
                if (room.DelayTime.ContainsKey(key + "Open"))
                {
                    lightDimming.CustomDelayTimeOpen = room.DelayTime[key + "Open"];
                    lightDimming.CustomDelayTimeClose = room.DelayTime[key + "Close"];
                }
                else
                {
                    lightDimming.CustomDelayTimeOpen = 0;
                    lightDimming.CustomDelayTimeClose = 0;
                }
                room.DeviceList.Add(lightDimming);
            }
            else if (t == DeviceType.LightDALI.ToString())
            {
                var lightDimming = JsonConvert.DeserializeObject<LightDALI>(temp);
                lightDimming.CurrentBrightness = 0;
                string key = lightDimming.CommonLoopID;
                if (room.DelayTime.ContainsKey(key + "Open"))
                {
                    lightDimming.CustomDelayTimeOpen = room.DelayTime[key + "Open"];
                    lightDimming.CustomDelayTimeClose = room.DelayTime[key + "Close"];
                }
                else
                {
                    lightDimming.CustomDelayTimeOpen = 0;
                    lightDimming.CustomDelayTimeClose = 0;
                }
                room.DeviceList.Add(lightDimming);
            }
            else if (t == DeviceType.LightRGB.ToString())
            {
                LightLogic lightDimming = JsonConvert.DeserializeObject<LightLogic>(temp);
                //对象解析
                lightDimming.CurrentBrightness = 0;
                // RGB lights build their key from SubnetID, DeviceID and LoopID rather than
                // CommonLoopID; for example, 1, 20 and 3 give "1_20_3Open" and "1_20_3Close".
                string key = lightDimming.SubnetID + "_" + lightDimming.DeviceID + "_" + lightDimming.LoopID;
                if (room.DelayTime.ContainsKey(key + "Open"))
                {
                    lightDimming.CustomDelayTimeOpen = room.DelayTime[key + "Open"];
                    lightDimming.CustomDelayTimeClose = room.DelayTime[key + "Close"];
                }
                else
                {
                    lightDimming.CustomDelayTimeOpen = 0;
                    lightDimming.CustomDelayTimeClose = 0;
                }
                room.DeviceList.Add(lightDimming);

            }
            else if (t == DeviceType.LightSwitch.ToString())
            {
                // Switches and the remaining types are added as parsed, with no brightness or
                // delay adjustment.
                LightSwitch lightSwitch = JsonConvert.DeserializeObject<LightSwitch>(temp);
                room.DeviceList.Add(lightSwitch);
            }

            else if (t == DeviceType.LogicModule.ToString())
            {
                LogicModule lightDimming = JsonConvert.DeserializeObject<LogicModule>(temp);
                room.DeviceList.Add(lightDimming);
            }
            else if (t == DeviceType.LightMixSwitch.ToString())
            {
                LightMixSwitch lightMixSwitch = JsonConvert.DeserializeObject<LightMixSwitch>(temp);
                room.DeviceList.Add(lightMixSwitch);
            }
            else if (t == DeviceType.LightEnergySwitch.ToString())
            {
                LightEnergySwitch lightEnerySwitch = JsonConvert.DeserializeObject<LightEnergySwitch>(temp);
                room.DeviceList.Add(lightEnerySwitch);
            }
            else if (t == DeviceType.CurtainModel.ToString())
            {
                var curtainModel = JsonConvert.DeserializeObject<CurtainModel>(temp);
                room.DeviceList.Add(curtainModel);
            }
            else if (t == DeviceType.CurtainTrietex.ToString())
            {
                var curtainTrietex = JsonConvert.DeserializeObject<CurtainTrietex>(temp);
                room.DeviceList.Add(curtainTrietex);
            }
            else if (t == DeviceType.CurtainRoller.ToString())
            {
                var curtainRoller = JsonConvert.DeserializeObject<CurtainRoller>(temp);
                room.DeviceList.Add(curtainRoller);
            }
            else if (t == DeviceType.MusicModel.ToString())
            {
                var music = JsonConvert.DeserializeObject<MusicModel>(temp);
                room.DeviceList.Add(music);
            }
            else if (t == DeviceType.HVAC.ToString())
            {
                var aircondition = JsonConvert.DeserializeObject<HVAC>(temp);
                room.DeviceList.Add(aircondition);
            }
            else if (t == DeviceType.ACPanel.ToString())
            {
                var aircondition = JsonConvert.DeserializeObject<ACPanel>(temp);
                room.DeviceList.Add(aircondition);
            }
            else if (t == DeviceType.ACInfrared.ToString())
            {
                var aircondition = JsonConvert.DeserializeObject<ACInfrared>(temp);
                room.DeviceList.Add(aircondition);
            }
            else if (t == DeviceType.FoolHeat.ToString())
            {
                var aircondition = JsonConvert.DeserializeObject<FoolHeat>(temp);
                room.DeviceList.Add(aircondition);
            }
            else if (t == DeviceType.FoolHeatPanel.ToString())
            {
                var aircondition = JsonConvert.DeserializeObject<FoolHeatPanel>(temp);
                room.DeviceList.Add(aircondition);
            }
            else if (t == DeviceType.DryContact.ToString())
            {
                var security = JsonConvert.DeserializeObject<DryContact>(temp);
                room.DeviceList.Add(security);
            }
            else if (t == DeviceType.Scene.ToString())
            {
                var scene = JsonConvert.DeserializeObject<Scene>(temp);
                room.DeviceList.Add(scene);
            }
            else if (t == DeviceType.InfraredMode.ToString())
            {
                var scene = JsonConvert.DeserializeObject<InfraredMode>(temp);
                room.DeviceList.Add(scene);
            }
            else if (t == DeviceType.FanModule.ToString())
            {
                var fanModule = JsonConvert.DeserializeObject<FanModule>(temp);
                room.DeviceList.Add(fanModule);
            }
            else if (t == DeviceType.DoorLock.ToString())
            {
                var doorLock = JsonConvert.DeserializeObject<DoorLock>(temp);
                room.DeviceList.Add(doorLock);
            }
            else if (t == DeviceType.UniversalDevice.ToString())
            {
                var universal = JsonConvert.DeserializeObject<UniversalDevice>(temp);
                room.DeviceList.Add(universal);
            }
            else if (t == DeviceType.SensorCO2.ToString())
            {
                var sensor = JsonConvert.DeserializeObject<SensorCO2>(temp);
                room.DeviceList.Add(sensor);
            }
            else if (t == DeviceType.SensorTVOC.ToString())
            {
                var sensor = JsonConvert.DeserializeObject<SensorTVOC>(temp);
                room.DeviceList.Add(sensor);
            }
            else if (t == DeviceType.SensorPM25.ToString())
            {
                var sensor = JsonConvert.DeserializeObject<SensorPM25>(temp);
                room.DeviceList.Add(sensor);
            }
            else if (t == DeviceType.SensorTemperature.ToString())
            {
                var sensor = JsonConvert.DeserializeObject<SensorTemperature>(temp);
                room.DeviceList.Add(sensor);
            }
            else if (t == DeviceType.SensorHumidity.ToString())
            {
                var sensor = JsonConvert.DeserializeObject<SensorHumidity>(temp);
                room.DeviceList.Add(sensor);
            }
            else if (t == DeviceType.FreshAir.ToString())
            {
                var sensor = JsonConvert.DeserializeObject<FreshAir>(temp);
                room.DeviceList.Add(sensor);
            }
            else if (t == DeviceType.Thermostat.ToString())
            {
                var sensor = JsonConvert.DeserializeObject<Thermostat>(temp);
                room.DeviceList.Add(sensor);
            }
            else if (t == DeviceType.SensorMobileDetection.ToString())
            {
                var sensor = JsonConvert.DeserializeObject<SenMobileDetection>(temp);
                room.DeviceList.Add(sensor);
            }
            else if (t == DeviceType.FreshAirThirdParty.ToString())
            {
                var sensor = JsonConvert.DeserializeObject<FreshAirThirdParty>(temp);
                room.DeviceList.Add(sensor);
            }
            else if (t == DeviceType.JMFoolHeat.ToString())
            {
                var sensor = JsonConvert.DeserializeObject<JMFoolHeat>(temp);
                room.DeviceList.Add(sensor);
            }
            // After each device is added, at most one hidden type present in the room is unhidden
            // and saved.
            for (int i = UserConfig.Instance.HideDeviceTypes.Count - 1; i >= 0; i--)
            {
                var hideType = UserConfig.Instance.HideDeviceTypes[i];
                var hideDevice = room.DeviceList.Find(obj => obj.DeviceTextID == hideType);
                if (hideDevice != null)
                {
                    UserConfig.Instance.HideDeviceTypes.Remove(hideType);
                    UserConfig.Instance.SaveUserConfig();
                    return;
                }
            }


        }

        /// <summary>
        /// Loads the room first; if it can't be read, neither RoomList nor any file is touched.
        /// Otherwise the path is removed from RoomList, then the room file and its scene files are
        /// deleted.
        /// </summary>
        public static void Remove(string roomFilePath)
        {
            Room room = GetRoomByFilePath(roomFilePath);
            if (room == null)
            {
                return;
            }

            // The RoomList file must hold a JSON list here; a null result would throw on Remove.
            var list = JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(FileUtils.ReadFile(roomListFilePath)));
            list.Remove(roomFilePath);
            FileUtils.WriteFileByBytes(roomListFilePath, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(list)));
            // 删除文件
            FileUtils.DeleteFile(roomFilePath);
            foreach (var item in room.SceneFilePathList)
            {
                FileUtils.DeleteFile(item);
            }
            // Removal from Lists is by reference, so it takes effect only when GetRoomByFilePath
            // returned the cached object.
            Lists.Remove(room);
        }

        /// <summary>
        /// Only registers a room whose file does not yet exist. The path is appended to RoomList
        /// first, and then Save writes the room file.
        /// </summary>
        public void Add(string roomFilePath)
        {
            if (string.IsNullOrEmpty(roomFilePath) || FileUtils.Exists(roomFilePath))
            {
                return;
            }


            var list = JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(FileUtils.ReadFile(roomListFilePath)));
            if (list == null)
            {
                list = new List<string>();
            }
            // A path already listed is not added twice and is not saved again.
            if (list.Contains(roomFilePath))
            {
                return;
            }
            list.Add(roomFilePath);
            FileUtils.WriteFileByBytes(roomListFilePath, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(list)));
            Save(roomFilePath);
        }

        /// <summary>
        /// Writes the room's settings and path lists; an empty path writes nothing.
        /// </summary>
        public void Save(string roomFilePath)
        {
            if (string.IsNullOrEmpty(roomFilePath))
                return;

            // DeviceList is swapped for an empty list during serialization and restored
            // afterwards, so the device objects in memory are kept.
            var temp = this.DeviceList;
            this.DeviceList = new List<Common>();
            FileUtils.WriteFileByBytes(roomFilePath, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this)));
            this.DeviceList = temp;

            // As in addDevice, unhides at most one hidden type that has a device in this room.
            for (int i = UserConfig.Instance.HideDeviceTypes.Count - 1; i >= 0; i--)
            {

                var hideType = UserConfig.Instance.HideDeviceTypes[i];
                var hideDevice = DeviceList.Find(obj => obj.DeviceTextID == hideType);
                if (hideDevice != null)
                {
                    UserConfig.Instance.HideDeviceTypes.Remove(hideType);
                    UserConfig.Instance.SaveUserConfig();
                    return;
                }
            }
        }

        /// <summary>
        /// Name must already hold the new name, because scene paths are rewritten from it. When the
        /// path is unchanged, or the old path has no '_', only Save runs.
        /// </summary>
        public void ReName(string oldRoomFilePath, string newRoomFilePath)
        {
            if (string.IsNullOrEmpty(newRoomFilePath))
            {
                return;
            }
            if (oldRoomFilePath != newRoomFilePath && oldRoomFilePath.Split('_').Length >= 2)
            {
                var list = JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(FileUtils.ReadFile(roomListFilePath)));
                for (int i = 0; i < list.Count; i++)
                {
                    // Only the first matching entry is replaced, keeping the room's position in
                    // RoomList.
                    if (list[i] == oldRoomFilePath)
                    {
                        // 避免保存的时候 名字 不一致
                        list[i] = newRoomFilePath;
                        break;
                    }
                }

                FileUtils.WriteFileByBytes(roomListFilePath, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(list)));
                // For example, "Room_Kitchen" gives "Kitchen". A name containing '_' yields only
                // its first part, so "Room_Living_1" gives "Living".
                var oldName = oldRoomFilePath.Split('_')[1];
                // The old room file is deleted before the new one is written by Save at the end.
                FileUtils.DeleteFile(oldRoomFilePath);


                for (int i = 0; i < SceneFilePathList.Count; i++)
                {
                    var oldSecenePath = SceneFilePathList[i];
                    //合情合理的  场景如果改名了  场景保存的路径也要改
                    var newScenePath = oldSecenePath.Replace("RoomScene_" + oldName + "_", "RoomScene_" + Name + "_");
                    SceneFilePathList[i] = newScenePath;
                    FileUtils.ReNameFile(oldSecenePath, newScenePath);
                }
            }
            Save(newRoomFilePath);

        }

        /// <summary>
        /// The file that lists every room file path, in display order.
        /// </summary>
        private static string roomListFilePath = "RoomList";

        /// <summary>
        /// Reads the file on every access; any read or parse error gives an empty list.
        /// </summary>
        public static List<string> FilePathList
        {
            get
            {
                try
                {
                    var temp = FileUtils.ReadFile(roomListFilePath);
                    return JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(temp));
                }
                catch
                {
                    return new List<string>();
                }

            }
        }


        /// <summary>
        /// Static cache of loaded rooms, filled by InitAllRoom; GetRoomByFilePath refreshes its
        /// entries by Name.
        /// </summary>
        public static List<Room> Lists = new List<Room>();
        /// <summary>
        /// Rebuilds Lists from RoomList. Any exception is logged and leaves Lists holding only the
        /// rooms loaded so far.
        /// </summary>
        public static void InitAllRoom()
        {
            Lists.Clear();
            try
            {
                // An empty file or JSON null is replaced by an empty list, so the next read always
                // yields a list.
                if (JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(FileUtils.ReadFile(roomListFilePath))) == null)
                {
                    //初始化 RoomList 文件
                    FileUtils.WriteFileByBytes(roomListFilePath,
                        Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new List<string>())));
                }

                //得到文件路径列表
                List<string> roomsFilePath = JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(FileUtils.ReadFile(roomListFilePath)));

                //添加收藏页面
                if (!roomsFilePath.Contains(FavoriteRoom))
                {
                    // The favorite room is appended at the end; its file is created with an empty
                    // Name only when missing.
                    roomsFilePath.Add(FavoriteRoom);
                    if (!FileUtils.Exists(FavoriteRoom))
                    {
                        Room r = new Room { Name = "" };
                        r.Save(FavoriteRoom);
                    }
                    FileUtils.WriteFileByBytes(roomListFilePath, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(roomsFilePath)));
                }

                // Trimmed paths are written back, so the stored list no longer carries whitespace.
                for (int i = 0; i < roomsFilePath.Count; i++)
                {
                    roomsFilePath[i] = roomsFilePath[i].Trim();
                }
                FileUtils.WriteFileByBytes(roomListFilePath, CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(roomsFilePath)));

                //解析文件
                foreach (string roomFilePath in roomsFilePath)
                {

                    // Rooms that fail to load are skipped; Lists keeps the RoomList order.
                    var room = GetRoomByFilePath(roomFilePath);
                    if (room != null)
                    {
                        Lists.Add(room);
                    }
                }
                // Checks each hidden type against every loaded room. The break leaves only the
                // inner loop, so every hidden type with a device in any room is unhidden.
                for (int i = UserConfig.Instance.HideDeviceTypes.Count - 1; i >= 0; i--)
                {

                    var hideType = UserConfig.Instance.HideDeviceTypes[i];
                    foreach (var item in Lists)
                    {
                        var hideDevice = item.DeviceList.Find(obj => obj.DeviceTextID == hideType);
                        if (hideDevice != null)
                        {
                            UserConfig.Instance.HideDeviceTypes.Remove(hideType);
                            UserConfig.Instance.SaveUserConfig();
                            break;
                        }
                    }
                }
                CheckACZalnetor_Host();
                CheckDoorLock();
            }
            catch
            {
                Utlis.WriteLine("解析房间列表异常");
            }
        }

        /// <summary>
        /// Unhides the ACZalnetor entry when a host file was found and parsed.
        /// </summary>
        private static void CheckACZalnetor_Host()
        {
            ReadACZalnetor_Host();
            if (mACZalnetorHost != null)
            {
                if (UserConfig.Instance.HideDeviceTypes.Contains(R.MyInternationalizationString.ACZalnetor))
                {
                    UserConfig.Instance.HideDeviceTypes.Remove(R.MyInternationalizationString.ACZalnetor);
                    UserConfig.Instance.SaveUserConfig();
                }
            }
        }

        /// <summary>
        /// Any stored five-part DoorLock, DoorLockRelay or DoorLockYale file unhides the DoorLock
        /// entry; errors are ignored.
        /// </summary>
        private static void CheckDoorLock()
        {
            try
            {
                var paths = FileUtils.ReadFiles(true).FindAll(obj =>
                     {
                         var strs = obj.Split('_');
                         //string Equipment_ + Type + "_" + SubnetID + "_" + DeviceID+"_"+DeviceLoop;
                         return obj.StartsWith("Equipment_") && strs.Length == 5
                          && (strs[1] == DeviceType.DoorLock.ToString()
                           || strs[1] == DeviceType.DoorLockRelay.ToString()
                           || strs[1] == DeviceType.DoorLockYale.ToString());
                     });
                if (paths != null && paths.Count > 0)
                {
                    UserConfig.Instance.HideDeviceTypes.Remove(R.MyInternationalizationString.DoorLock);
                    UserConfig.Instance.SaveUserConfig();
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Writes the scene to roomFilePath plus "_" plus SceneRemark, for example
        /// "Room_Kitchen_Evening", then rewrites the room file. Unlike Save, it performs no unhide
        /// check, and it adds the scene path to neither SceneFilePathList nor LightScenePathList.
        /// </summary>
        public void SaveLightScene(string roomFilePath, string SceneRemark, Scene scene)
        {
            FileUtils.WriteFileByBytes(roomFilePath + "_" + SceneRemark, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(scene)));
            FileUtils.WriteFileByBytes(roomFilePath, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this)));
        }

    }
}
