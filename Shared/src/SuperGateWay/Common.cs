/*
 * Holds gateway data as three serializable shapes: a generic device record with a free-form
 * key/value bag, a scene whose hex sid strings pack address fields, and a function entry of sid
 * plus attributes. Scene.SidToDevice walks the scene's objects, splits each hex sid into subnet,
 * device, device type, command type and loop, and merges the object's value into deviceList,
 * reusing an entry that matches on Type and CommonLoopID. Scene background image paths live in one
 * static list shared by all scenes, loaded from a file on first use and rewritten on each Add.
 * NewSid reads GateWay.Instance.Scenes to pick the next free scene id.
 */
using System;
using System.Collections.Generic;

namespace SuperGateWay
{
    [Serializable]
    public class SuperGateWayCommon : Shared.Common
    {
        public List<Function> functions = new List<Function>();
        /// <summary>
        /// Values are stored as object, and SidToDevice puts in both byte and int values; the
        /// getters below read them through ToString, so either boxed type parses the same way.
        /// </summary>
        public Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();

        /// <summary>
        /// Upsert: an existing key has its value replaced rather than throwing as Dictionary.Add
        /// would. A null key is dropped silently because the dictionary cannot hold one.
        /// </summary>
        public void Add(string key, object value)
        {
            if (key == null) return;
            if (this.keyValuePairs.ContainsKey(key))
            {
                this.keyValuePairs[key] = value;
            }
            else
            {
                this.keyValuePairs.Add(key, value);
            }
        }

        /// <summary>
        /// Returns defaultValue when the key is absent, maps to null, or its text is not a valid
        /// int, including overflow. A null key makes TryGetValue throw, which the catch also turns
        /// into defaultValue. Example: a stored byte 3 gives "3" and so 3, while a stored "abc"
        /// fails to parse and yields defaultValue.
        /// </summary>
        public int GetIntValueByKey(string key, int defaultValue)
        {
            try
            {
                var value = null as object;
                this.keyValuePairs.TryGetValue(key, out value);
                if (value == null) return defaultValue;
                return int.Parse(value.ToString());
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Same lookup as GetIntValueByKey but with no parsing, so only a missing key, a null value
        /// or a null key fall back to defaultValue.
        /// </summary>
        public string GetStringValueByKey(string key, string defaultValue)
        {
            try
            {
                var value = null as object;
                this.keyValuePairs.TryGetValue(key, out value);
                if (value == null) return defaultValue;
                return value.ToString();
            }
            catch
            {
                return defaultValue;
            }
        }
    }

    [Serializable]
    public class Scene
    {
        public string module = "scene";
        public string sid;
        public string name;
        /// <summary>
        /// Each entry is expected to carry "sid" and "value" keys; SidToDevice reads them with the
        /// indexer, so an entry missing either key throws.
        /// </summary>
        public List<Dictionary<string, object>> objects = new List<Dictionary<string, object>>();

        /// <summary>
        /// Parses sid as a 64-bit hex number and keeps its upper 32 bits. Example: sid
        /// "2001010500000000" gives 0x20010105. NewSid then uses only the low 16 bits, 0x0105, of
        /// that value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public uint uid => (uint)(Convert.ToUInt64(sid, 16) >> 32);
        
        /// <summary>
        /// Filled by SidToDevice and left out of JSON, so it must be rebuilt after a scene is
        /// deserialized.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<SuperGateWayCommon> deviceList = new List<SuperGateWayCommon>();

        /// <summary>
        /// File name passed to FileUtils for reading and writing the sid-to-image list.
        /// </summary>
        static readonly string sceneBackgroundImagePath = "SuperGateWay_Scene_BackgroundImage_FilePaths";

        /// <summary>
        /// Cache shared by every Scene; it stays null until BackgroundImageFilePaths is first read.
        /// </summary>
        static List<KeyValuePair<string, string>> backgroundImageFilePaths;
        static List<KeyValuePair<string, string>> BackgroundImageFilePaths
        {
            get
            {
                // Loads once; later reads return the same list, so changes from Add are seen
                // without reading the file again.
                if (backgroundImageFilePaths == null)
                {
                    backgroundImageFilePaths = Newtonsoft.Json.JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(System.Text.Encoding.UTF8.GetString(Shared.IO.FileUtils.ReadFile(sceneBackgroundImagePath)));
                    // Deserializing JSON text "null" yields null, so an empty list is used instead
                    // and callers can always work with a list.
                    if(backgroundImageFilePaths == null)
                    {
                        backgroundImageFilePaths = new List<KeyValuePair<string, string>>();
                    }
                }
                return backgroundImageFilePaths;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public string BackgoundImagePath
        {
            get
            {
                // Scenes without a stored entry get the built-in "Scene/s20.png" image.
                if(!BackgroundImageFilePaths.Exists(obj=>obj.Key==sid))
                {
                    return "Scene/s20.png";
                }
                // Add keeps at most one entry per sid, so Find returns that single entry.
                return BackgroundImageFilePaths.Find(obj => obj.Key == sid).Value;
            }
        }

        /// <summary>
        /// Drops any existing entry for sid before appending, then writes the whole list back as
        /// UTF-8 JSON. Reading the property first loads the file if needed, so entries saved
        /// earlier are kept when the file is rewritten.
        /// </summary>
        public static void Add(string sid,string filePath)
        {
            BackgroundImageFilePaths.RemoveAll(obj => obj.Key == sid);
            BackgroundImageFilePaths.Add(new KeyValuePair<string, string>(sid, filePath));
            Shared.IO.FileUtils.WriteFileByBytes(sceneBackgroundImagePath, System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(BackgroundImageFilePaths)));
        }

        /// <summary>
        /// Takes the largest low-16-bit uid among current scenes and splits it into a high byte hi,
        /// forced to at least 1, and a low byte lw. A lw of 31 or more rolls over to the next hi
        /// with lw 0; otherwise lw is incremented only when a scene exists. Examples: no scenes
        /// gives 0x0100 and "2001010000000000"; a maximum of 0x0105 gives 0x0106; a maximum of
        /// 0x011F gives 0x0200.
        /// </summary>
        public static string NewSid
        {
            get
            {
                uint uid = 0;
                bool anyScene = false;
                foreach (var scene in GateWay.Instance.Scenes)
                {
                    uint i = scene.uid & 0xFFFF;
                    if (uid < i) { uid = i; }
                    anyScene = true;
                }
                uint hi = (uid & 0xFF00) >> 8;
                if (hi == 0) { hi = 1; }
                uint lw = uid & 0xFF;
                if (lw >= 31) { hi++; lw = 0; } else if (anyScene) { lw++; }
                uid = hi * 256 + lw;
                // Places the constant 0x2001 in the top 16 bits and uid in the next 16, leaving
                // the low 32 bits zero. "X" formatting gives upper-case hex without leading zeros,
                // which the uid property parses back.
                return (((ulong)((0x2001 << 16) | uid)) << 32).ToString("X");
            }
        }

        /// <summary>
        /// Merges values into deviceList without clearing it first, so calling it again updates the
        /// existing entries in place. The single try around the loop means any exception stops
        /// processing the remaining objects, such as a missing key, bad hex, or a value byte.Parse
        /// rejects. Devices merged before the failure are kept.
        /// </summary>
        public void SidToDevice()
        {
            try
            {
                if (this.objects == null) return;
                foreach (var obj in this.objects)
                {
                    // Throws KeyNotFoundException if "sid" is absent, which ends the whole loop
                    // through the outer catch; a null sid value only skips this entry.
                    var sid = obj["sid"]?.ToString();
                    if (sid == null) continue;
                    // A missing-null value is treated as "0", which parses as byte 0 and maps to
                    // Power 0 below.
                    var value = obj["value"]?.ToString(); if (value == null) value = "0";
                    // Bit layout: bits 40–47 subnet, 32–39 device, 24–31 device type, 16–23
                    // command type, 0–15 loop, with bits 48–63 ignored. Example: "010202030005"
                    // gives subnet 1, device 2, type 0x02 (HVAC), command 0x03 and loop 5, so
                    // Temperature is set on HVAC 1/2/5.
                    var address = Convert.ToUInt64(sid, 16);
                    var subnet = (byte)((address >> 40) & 0xff);
                    var device = (byte)((address >> 32) & 0xff);
                    var devicetype = (byte)((address >> 24) & 0xff);
                    var commandtype = (byte)((address >> 16) & 0xff);
                    // Loop is read as 16 bits, but each device below stores only its low byte as
                    // LoopID.
                    var loop = (uint)(address & 0xffff);

                    // Types 0x00 and 0x01 and any type not listed add no device.
                    switch (devicetype)
                    {
                        case 0x00://组网状态信息
                            break;
                        case 0x01://请求组网信息
                            break;
                        case 0x02://空调
                            {
                                // Builds a candidate and reuses an existing entry with the same
                                // Type and CommonLoopID, so each such pair appears once. The entry
                                // is added before the command switch, so an unlisted command type
                                // still creates an empty HVAC device.
                                var common = new SuperGateWayCommon { Type = Shared.DeviceType.HVAC, SubnetID = subnet, DeviceID = device, LoopID = (byte)loop };
                                var deviceCommon = deviceList.Find(obj => obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID);
                                if (deviceCommon == null) { deviceList.Add(common); }
                                else { common = deviceCommon; }
                                switch (commandtype)
                                {
                                    // byte.Parse accepts only decimal text from 0 to 255; anything
                                    // else throws and aborts the rest of SidToDevice.
                                    case 0x00: common.Add("Power", byte.Parse(value)); break;
                                    case 0x01: common.Add("Mode", byte.Parse(value)); break;//模式调整/模式查询
                                    case 0x02: common.Add("Speed", byte.Parse(value)); break;//速度调整/速度查询
                                    case 0x03: common.Add("Temperature", byte.Parse(value)); break;//温度调整/温度查询
                                    case 0x04: common.Add("Scavenging", byte.Parse(value)); break;//新风信息调整/新风信息查询
                                    case 0x05: common.Add("ambienTtemperature", byte.Parse(value)); break;//环境温度上传
                                }
                            }
                            break;
                        case 0x03://地热
                            {
                                var common = new SuperGateWayCommon { Type = Shared.DeviceType.FoolHeat, SubnetID = subnet, DeviceID = device, LoopID = (byte)loop };
                                var deviceCommon = deviceList.Find(obj => obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID);
                                if (deviceCommon == null) { deviceList.Add(common); }
                                else { common = deviceCommon; }
                                switch (commandtype)
                                {
                                    case 0x00: common.Add("Power", byte.Parse(value)); break;//开关状态
                                    case 0x01: common.Add("Temperature", byte.Parse(value)); break;//温度/模式调整/模式查询
                                }
                            }
                            break;
                        case 0x04://新风
                            {
                                var common = new SuperGateWayCommon { Type = Shared.DeviceType.FreshAir, SubnetID = subnet, DeviceID = device, LoopID = (byte)loop };
                                var deviceCommon = deviceList.Find(obj => obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID);
                                if (deviceCommon == null) { deviceList.Add(common); }
                                else { common = deviceCommon; }
                                switch (commandtype)
                                {
                                    case 0x00: common.Add("Power", byte.Parse(value)); break;//开关状态
                                    case 0x01: common.Add("Mode", byte.Parse(value)); break;//模式调整/模式查询
                                    case 0x02: common.Add("Speed", byte.Parse(value)); break;//速度调整/速度查询
                                }
                            }
                            break;
                        case 0x05://窗帘
                            // Here the command type picks the device type, so command 0x00 and
                            // 0x01 on one address become two separate devices. Other command types
                            // create nothing.
                            switch (commandtype)
                            {
                                case 0x00: 
                                    {
                                        var common = new SuperGateWayCommon { Type = Shared.DeviceType.CurtainModel, SubnetID = subnet, DeviceID = device, LoopID = (byte)loop };
                                        var deviceCommon = deviceList.Find(obj => obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID);
                                        if (deviceCommon == null) { deviceList.Add(common); }
                                        else { common = deviceCommon; }
                                        common.Add("Power", byte.Parse(value));
                                    }
                                    break;//开关控制/查询
                                case 0x01:
                                    {
                                        var common = new SuperGateWayCommon { Type = Shared.DeviceType.CurtainRoller, SubnetID = subnet, DeviceID = device, LoopID = (byte)loop };
                                        var deviceCommon = deviceList.Find(obj => obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID);
                                        if (deviceCommon == null) { deviceList.Add(common); }
                                        else { common = deviceCommon; }
                                        common.Add("Brightness", byte.Parse(value));
                                    }
                                    break;//窗帘开合度控制/查询
                            };
                            break;
                        case 0x06://灯
                            switch (commandtype)
                            {
                                case 0x00: 
                                    {
                                        var common = new SuperGateWayCommon { Type = Shared.DeviceType.LightSwitch, SubnetID = subnet, DeviceID = device, LoopID = (byte)loop };
                                        var deviceCommon = deviceList.Find(obj => obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID);
                                        if (deviceCommon == null) { deviceList.Add(common); }
                                        else { common = deviceCommon; }
                                        // Stores an int 0 or 1 rather than a byte, with no
                                        // parsing, so any text other than exactly "0" counts as on
                                        // and cannot throw.
                                        common.Add("Power", value == "0" ? 0 : 1);
                                    }
                                    break;//开关控制
                                case 0x01:
                                    {
                                        var common = new SuperGateWayCommon { Type = Shared.DeviceType.LightDimming, SubnetID = subnet, DeviceID = device, LoopID = (byte)loop };
                                        var deviceCommon = deviceList.Find(obj => obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID);
                                        if (deviceCommon == null) { deviceList.Add(common); }
                                        else { common = deviceCommon; }
                                        common.Add("Brightness", byte.Parse(value));
                                    }
                                    break;//调光控制
                            };
                            break;
                        case 0x07://面板拟态(普通面板)
                            switch (commandtype)
                            {
                                case 0x00: 
                                    {
                                        var common = new SuperGateWayCommon { Type = Shared.DeviceType.MechanicalSwitch, SubnetID = subnet, DeviceID = device, LoopID = (byte)loop };
                                        var deviceCommon = deviceList.Find(obj => obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID);
                                        if (deviceCommon == null) { deviceList.Add(common); }
                                        else { common = deviceCommon; }
                                        common.Add("Power", value == "0" ? 0 : 1);
                                    }
                                    break;//开关控制
                                case 0x01:
                                    {
                                        var common = new SuperGateWayCommon { Type = Shared.DeviceType.AutomaticSwitch, SubnetID = subnet, DeviceID = device, LoopID = (byte)loop };
                                        var deviceCommon = deviceList.Find(obj => obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID);
                                        if (deviceCommon == null) { deviceList.Add(common); }
                                        else { common = deviceCommon; }
                                        // Unlike the 0x00 panel case, this Power is parsed as a
                                        // byte, so a value such as "2" is kept as 2 instead of
                                        // being folded to 1.
                                        common.Add("Power", byte.Parse(value));
                                    }
                                    break;//电动滚动体开关(电动)
                            };
                            break;
                        case 0x08://音乐模块
                            {
                                    var common = new SuperGateWayCommon { Type = Shared.DeviceType.MusicModel, SubnetID = subnet, DeviceID = device, LoopID = (byte)loop };
                                    var deviceCommon = deviceList.Find(obj => obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID);
                                    if (deviceCommon == null) { deviceList.Add(common); }
                                    else { common = deviceCommon; }
                                    // Command types 0x02 and 0x04 are not handled and leave the
                                    // music device's values unchanged.
                                    switch (commandtype)
                                    {
                                        case 0x00: common.Add("Status", byte.Parse(value)); break;//开关控制/查询
                                        case 0x01: common.Add("Volume", byte.Parse(value)); break;//音量调整/查询
                                        case 0x03: common.Add("Source", byte.Parse(value)); break;//音源选择/查询
                                        case 0x05: common.Add("Mode", byte.Parse(value)); break;//播放开关/查询
                                    }
                            }
                            break;
                        case 0x09://传感器
                            {
                                    var common = new SuperGateWayCommon { Type = Shared.DeviceType.Sensor, SubnetID = subnet, DeviceID = device, LoopID = (byte)loop };
                                    var deviceCommon = deviceList.Find(obj => obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID);
                                    if (deviceCommon == null) { deviceList.Add(common); }
                                    else { common = deviceCommon; }
                                    switch (commandtype)
                                    {
                                        case 0x00: common.Add("Temperature", byte.Parse(value)); break;//温度上传
                                        case 0x01: common.Add("Brightness", byte.Parse(value)); break;//亮度上传
                                    }
                            }
                            break;
                        case 0x0a://门锁
                            {
                                    var common = new SuperGateWayCommon { Type = Shared.DeviceType.DoorLock, SubnetID = subnet, DeviceID = device, LoopID = (byte)loop };
                                    var deviceCommon = deviceList.Find(obj => obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID);
                                    if (deviceCommon == null) { deviceList.Add(common); }
                                    else { common = deviceCommon; }
                                    // Lock state is folded to 0 or 1 in the same way as a light
                                    // switch, so the raw value is not kept.
                                    common.Add("Power", value == "0" ? 0 : 1);
                            }
                            break;
                        case 0x0e://干结点（mod2使用）干结点包含子类型，设备类型为【我家人】，子类型为【（接口状态）out[7-0]】
                            {
                                var common = new SuperGateWayCommon { Type = Shared.DeviceType.DryContact, SubnetID = subnet, DeviceID = device, LoopID = (byte)loop };
                                var deviceCommon = deviceList.Find(obj => obj.Type == common.Type && obj.CommonLoopID == common.CommonLoopID);
                                if (deviceCommon == null) { deviceList.Add(common); }
                                else { common = deviceCommon; }
                                // Only the 0/1 Power state is stored; the rest of the value is
                                // discarded.
                                common.Add("Power", value == "0" ? 0 : 1);
                            }
                            break;
                    }
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// One entry of SuperGateWayCommon.functions: a sid string with an open attribute map.
    /// </summary>
    [Serializable]
    public class Function
    {
        public string sid;
        public Dictionary<string, object> attr;
    }
}
