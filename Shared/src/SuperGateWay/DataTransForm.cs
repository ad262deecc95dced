/*
 * Models a gateway logic rule for Newtonsoft.Json and decodes the hexadecimal sid strings that
 * address the rule's device inputs and outputs. A sid is parsed as a 64-bit number. Its top nibble
 * is a category, followed by bytes for subnet, device, kind and property, and its low 16 bits are
 * the loop. Input.InputBySid and Output.OutputBySid turn sids into SuperGateWayCommon objects that
 * carry the set value under a property name. Logic.AddInput and Logic.AddOutput merge new entries
 * into a Logic, replacing any entry that addresses the same target. Logic.devicetype turns a kind
 * and property into the tag those merges compare, and Logic.NewSid numbers a new logic from those
 * already in GateWay.Instance.Logics.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Shared;

namespace SuperGateWay
{
    [Serializable]
    public class Sunrise
    {
        public int type=0;
        public string time="";//时间

    }
    /// <summary>
    /// One trigger of a logic, kept as the JSON fields sid, compare, value and continueX.
    /// InputBySid is [JsonIgnore], so the decoded form is rebuilt on every read and is never
    /// written out.
    /// </summary>
    [Serializable]
    public class Input
    {
        /// <summary>
        /// Hex sid of the watched device, read by InputBySid and AddInput as a 64-bit number.
        /// </summary>
        public string sid="";
        public string compare = "=";//比较值
        /// <summary>
        /// InputBySid passes this unchanged as the property value, except for the switch-like
        /// kinds, which reduce it to 0 or 1.
        /// </summary>
        public int value;//设定值
        public int continueX = 0;//持续条件

        /// <summary>
        /// Builds a new SuperGateWayCommon with Type, SubnetID, DeviceID and LoopID set, and stores
        /// value under the property name chosen by the kind byte and the property byte. It returns
        /// null for an empty sid, for text that isn't hex, and for a kind the switch does not list.
        /// LoopID keeps only the low byte of the 16-bit loop field, so loops 5 and 261 (0x0105)
        /// decode alike.
        /// </summary>
        [JsonIgnore]
        public SuperGateWayCommon InputBySid {
            get
            {
                try
                {
                    SuperGateWayCommon superGateWayCommon = null;
                    if (string.IsNullOrEmpty(sid))
                    {
                        return null;
                    }
                    Convert.ToUInt64(sid, 16);
                    // Example: "1001020302010005" gives subnet 0x02, device 0x03, kind 0x02,
                    // property 0x01 and loop 5. That is an HVAC common with value stored under
                    // "Mode".
                    var sidUInt64Value = Convert.ToUInt64(sid, 16);
                    byte sidbyte2 = (byte)((sidUInt64Value >> (8 * 5)) & 0xff);
                    byte sidbyte3 = (byte)((sidUInt64Value >> (8 * 4)) & 0xff);
                    byte sidbyte4 = (byte)((sidUInt64Value >> (8 * 3)) & 0xff);
                    byte sidbyte5 = (byte)((sidUInt64Value >> (8 * 2)) & 0xff);
                    UInt32 sidUInt32Value = (UInt32)(sidUInt64Value & 0xffff);
                    // For kinds 0x02, 0x03, 0x04, 0x08 and 0x09 the object is created before the
                    // property check. An unrecognised property therefore still yields a device,
                    // but with no value entry.
                    switch (sidbyte4)//属性
                    {
                        case 0x02://暖通控制器property:参数id
                            {

                                // HVAC properties 0 to 5 map to Power, Mode, Speed, Temperature,
                                // Scavenging and ambienTtemperature, in that order.
                                superGateWayCommon = new SuperGateWayCommon { Type = DeviceType.HVAC, SubnetID = sidbyte2, DeviceID = sidbyte3, LoopID = (byte)sidUInt32Value };
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon.Add("Power",value);
                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon.Add("Mode",value);
                                }
                                else if (sidbyte5 == 2)
                                {
                                    superGateWayCommon.Add("Speed",value);
                                }
                                else if (sidbyte5 == 3)
                                {
                                    superGateWayCommon.Add("Temperature",value);
                                }
                                else if (sidbyte5 == 4)
                                {
                                    superGateWayCommon.Add("Scavenging",value);
                                }
                                else if (sidbyte5 == 5)
                                {
                                    superGateWayCommon.Add("ambienTtemperature",value);
                                }
                            }
                            break;
                        case 0x03://地暖控制器property:参数id
                            {

                                // The FoolHeat kind knows only property 0 (Power) and property 1
                                // (Temperature).
                                superGateWayCommon = new SuperGateWayCommon { Type = DeviceType.FoolHeat, SubnetID = sidbyte2, DeviceID = sidbyte3, LoopID = (byte)sidUInt32Value };
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon.Add("Power",value);
                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon.Add("Temperature",value);
                                }

                            }
                            break;
                        case 0x04://新风控制器property:参数id
                            {

                                superGateWayCommon = new SuperGateWayCommon { Type = DeviceType.FreshAir, SubnetID = sidbyte2, DeviceID = sidbyte3, LoopID = (byte)sidUInt32Value };
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon.Add("Power",value);
                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon.Add("Mode",value);
                                }
                                else if (sidbyte5 == 2)
                                {
                                    superGateWayCommon.Add("Speed",value);
                                }

                            }
                            break;
                        // Here the property byte chooses the device type itself. The object is
                        // created only in a matching branch, so any property other than 0 or 1
                        // leaves the result null.
                        case 0x05://窗帘代表property:参数id
                            {
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon = new SuperGateWayCommon { Type = DeviceType.CurtainModel, SubnetID = sidbyte2, DeviceID = sidbyte3, LoopID = (byte)sidUInt32Value };
                                    superGateWayCommon.Add("Power",value);
                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon = new SuperGateWayCommon { Type = DeviceType.CurtainRoller, SubnetID = sidbyte2, DeviceID = sidbyte3, LoopID = (byte)sidUInt32Value };
                                    superGateWayCommon.Add("Brightness",value);
                                }

                            }
                            break;
                        case 0x06://灯光控制property:参数id
                            {
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon = new SuperGateWayCommon { Type = DeviceType.LightSwitch, SubnetID = sidbyte2, DeviceID = sidbyte3, LoopID = (byte)sidUInt32Value };
                                    // Switch-like targets reduce value to 0 or 1. A value of 0
                                    // stays 0, and any other int, negatives included, becomes 1.
                                    superGateWayCommon.Add("Power", (value.ToString() == "0") ? 0 : 1);

                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon = new SuperGateWayCommon { Type = DeviceType.LightDimming, SubnetID = sidbyte2, DeviceID = sidbyte3, LoopID = (byte)sidUInt32Value };
                                    superGateWayCommon.Add("Brightness",value);
                                }
                            }
                            break;
                        // Property 0 gives a MechanicalSwitch with power reduced to 0 or 1.
                        // Property 1 gives an AutomaticSwitch that keeps the raw value.
                        case 0x07:
                            {
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon = new SuperGateWayCommon { Type = DeviceType.MechanicalSwitch, SubnetID = sidbyte2, DeviceID = sidbyte3, LoopID = (byte)sidUInt32Value };
                                    superGateWayCommon.Add("Power", (value.ToString() == "0") ? 0 : 1);
                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon = new SuperGateWayCommon { Type = DeviceType.AutomaticSwitch, SubnetID = sidbyte2, DeviceID = sidbyte3, LoopID = (byte)sidUInt32Value };
                                    superGateWayCommon.Add("Power",value);
                                }
                            }
                            break;
                        // Music properties 2 and 4 have no name here, so such sids give a music
                        // device that has no value entry.
                        case 0x08://音乐控制器property:参数id
                            {
                                superGateWayCommon = new SuperGateWayCommon { Type = DeviceType.MusicModel, SubnetID = sidbyte2, DeviceID = sidbyte3, LoopID = (byte)sidUInt32Value };
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon.Add("Status",value);
                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon.Add("Volume",value);
                                }
                                else if (sidbyte5 == 3)
                                {
                                    superGateWayCommon.Add("Source",value);
                                }
                                else if (sidbyte5 == 5)
                                {
                                    superGateWayCommon.Add("Mode",value);
                                }
                            }
                            break;
                        case 0x09://sensor专属 property:参数id
                            {
                                superGateWayCommon = new SuperGateWayCommon { Type = DeviceType.Sensor, SubnetID = sidbyte2, DeviceID = sidbyte3, LoopID = (byte)sidUInt32Value };
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon.Add("Temperature",value);
                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon.Add("Brightness",value);
                                }

                            }
                            break;
                        // Door lock and dry contact ignore the property byte entirely and always
                        // store Power as 0 or 1.
                        case 0x0a://智能门锁property:参数id
                            {
                                superGateWayCommon = new SuperGateWayCommon { Type = DeviceType.DoorLock, SubnetID = sidbyte2, DeviceID = sidbyte3, LoopID = (byte)sidUInt32Value };
                                superGateWayCommon.Add("Power", (value.ToString() == "0") ? 0 : 1);

                            }
                            break;
                        case 0x0e:
                            {
                                superGateWayCommon = new SuperGateWayCommon { Type = DeviceType.DryContact, SubnetID = sidbyte2, DeviceID = sidbyte3, LoopID = (byte)sidUInt32Value };
                                superGateWayCommon.Add("Power", (value.ToString() == "0") ? 0 : 1);
                            }
                            break;
                        default:
                            break;
                    }
                    // Still null here if the kind matched no case, or if a curtain, light or 0x07
                    // property matched no branch.
                    return superGateWayCommon;
                }
                catch
                {
                    // Any exception thrown while decoding is swallowed and reported as null.
                    return null;
                }
            }
        }

    }
    /// <summary>
    /// One action group of a logic. Its objects hold raw dictionaries with the keys sid, value and
    /// delay, and OutputBySid decodes them on demand.
    /// </summary>
    public class Output
    {
        /// <summary>
        /// AddOutput and OutputBySid index each dictionary's "sid" key directly, so every entry
        /// needs that key.
        /// </summary>
        public List<Dictionary<string, object>> objects = new List<Dictionary<string, object>>();

        /// <summary>
        /// Decodes every dictionary in objects, in order, into one SuperGateWayCommon each. Unlike
        /// InputBySid, it keeps value and delay as strings. An entry whose kind is unknown is still
        /// added, carrying only its address and delay. The whole result becomes null if any entry
        /// has a null sid, lacks one of the three keys, or has a sid that fails to parse.
        /// </summary>
        [JsonIgnore]
        public List<SuperGateWayCommon> OutputBySid {
            get
            {
                try
                {
                    List<SuperGateWayCommon> superGateWayCommons = new List<SuperGateWayCommon>();


                    foreach (var v in objects)
                    {
                        SuperGateWayCommon superGateWayCommon = new SuperGateWayCommon();
                        // A null sid makes the whole list null; the entry is not simply skipped.
                        var sid = v["sid"]?.ToString();//tostring 可能为空 ??赋默认值
                        if (sid==null)
                        {
                            return null;
                        }
                        // A null value or delay falls back to "0", but the key itself must exist,
                        // or the indexer throws and the getter returns null.
                        var value = v["value"]?.ToString() ?? "0";
                        var delay = v["delay"]?.ToString() ?? "0";
                        Convert.ToUInt64(sid, 16);
                        var sidUInt64Value = Convert.ToUInt64(sid, 16);
                        byte sidbyte2 = (byte)((sidUInt64Value >> 8 * 5) & 0xff);
                        byte sidbyte3 = (byte)((sidUInt64Value >> 8 * 4) & 0xff);
                        byte sidbyte4 = (byte)((sidUInt64Value >> 8 * 3) & 0xff);
                        byte sidbyte5 = (byte)((sidUInt64Value >> 8 * 2) & 0xff);
                        UInt32 sidUInt32Value = (UInt32)(sidUInt64Value & 0xffff);
                        superGateWayCommon.SubnetID = sidbyte2;
                        superGateWayCommon.DeviceID = sidbyte3;
                        superGateWayCommon.LoopID = (byte)sidUInt32Value;
                        // The delay is added before the switch, so every decoded entry carries it,
                        // even one whose kind is unknown.
                        superGateWayCommon.Add("delay", delay);
                        switch (sidbyte4)
                        {
                            case 0x02:
                                superGateWayCommon.Type = DeviceType.HVAC;
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon.Add("Power", value);
                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon.Add("Mode", value);
                                }
                                else if (sidbyte5 == 2)
                                {
                                    superGateWayCommon.Add("Speed", value);
                                }
                                else if (sidbyte5 == 3)
                                {
                                    superGateWayCommon.Add("Temperature", value);
                                }
                                else if (sidbyte5 == 4)
                                {
                                    superGateWayCommon.Add("Scavenging", value);
                                }
                                else if (sidbyte5 == 5)
                                {
                                    superGateWayCommon.Add("ambienTtemperature", value);
                                }

                                break;
                            case 0x03:
                                superGateWayCommon.Type = DeviceType.FoolHeat;
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon.Add("Power", value);
                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon.Add("Temperature", value);
                                }
                                break;
                            case 0x04:
                                superGateWayCommon.Type = DeviceType.FreshAir;
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon.Add("Power", value);
                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon.Add("Mode", value);
                                }
                                else if (sidbyte5 == 2)
                                {
                                    superGateWayCommon.Add("Speed", value);
                                }
                                break;
                            case 0x05:
                                // Unlike InputBySid, an unrecognised curtain, light or 0x07
                                // property does not drop the entry. It is kept with the default
                                // Type and only its address and delay.
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon.Type = DeviceType.CurtainModel;
                                    superGateWayCommon.Add("Power", value);
                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon.Type = DeviceType.CurtainRoller;
                                    superGateWayCommon.Add("Brightness", value);
                                }
                                break;
                            case 0x06:
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon.Type = DeviceType.LightSwitch;
                                    // Value is a string here, so only the exact text "0" maps to
                                    // 0. Text such as "00" or "off" becomes 1.
                                    superGateWayCommon.Add("Power", (value.ToString() == "0") ? 0 : 1);
                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon.Type = DeviceType.LightDimming;
                                    superGateWayCommon.Add("Brightness", value);
                                }
                                break;
                            case 0x07:
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon.Type = DeviceType.MechanicalSwitch;
                                    superGateWayCommon.Add("Power", (value.ToString() == "0") ? 0 : 1);
                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon.Type = DeviceType.AutomaticSwitch;
                                    superGateWayCommon.Add("Power", value);
                                }
                                break;
                            case 0x08:
                                superGateWayCommon.Type = DeviceType.MusicModel;
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon.Add("Status", value);
                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon.Add("Volume", value);
                                }
                                else if (sidbyte5 == 3)
                                {
                                    superGateWayCommon.Add("Source", value);
                                }
                                else if (sidbyte5 == 5)
                                {
                                    superGateWayCommon.Add("Mode", value);
                                }
                                break;
                            case 0x09:
                                superGateWayCommon.Type = DeviceType.Sensor;
                                if (sidbyte5 == 0)
                                {
                                    superGateWayCommon.Add("Temperature", value);
                                }
                                else if (sidbyte5 == 1)
                                {
                                    superGateWayCommon.Add("Brightness", value);
                                }

                                break;
                            case 0x0a:
                                superGateWayCommon.Type = DeviceType.DoorLock;
                                superGateWayCommon.Add("Power", (value.ToString() == "0") ? 0 : 1);
                                break;
                            case 0x0e:
                                superGateWayCommon.Type = DeviceType.DryContact;
                                superGateWayCommon.Add("Power", (value.ToString() == "0") ? 0 : 1);
                                break;
                            default:
                                break;
                        }
                        // Each dictionary adds exactly one entry, so the result lines up index for
                        // index with objects.
                        superGateWayCommons.Add(superGateWayCommon);
                    }
                    return superGateWayCommons;
                }
                catch
                {
                    return null;
                }

            }
        }
    }
    /// <summary>
    /// Typed shape with the same sid, value and delay members that the Output dictionaries carry.
    /// </summary>
    public class Objects
    {
        public string sid;
        public int value;
        public int delay;
    }

    /// <summary>
    /// One automation rule as GateWay.save writes it to the logic list file. It holds the rule's
    /// sid, name and module, its time and date conditions, sunrise settings, input triggers and
    /// output groups.
    /// </summary>
    public class Logic
    {

        public string module="";
        public string name="";
        public string sid="";
        [JsonIgnore]
        public uint uid { get => (uint)(Convert.ToUInt64(sid,16) >> 32);}
        [JsonIgnore]
        public string Tag = "false";

          public List<string> time=new List<string>();

          public Dictionary<string, object> param = new Dictionary<string, object>();

          /// <summary>
          /// WeekPage stores "type" = "week" here together with an int array of weekday numbers
          /// under "week", and removes any "date" entry.
          /// </summary>
          public Dictionary<string, object> date = new Dictionary<string, object>();

         public Sunrise sunrise=new Sunrise();
         /// <summary>
         /// AddInput replaces a matching trigger in place, so a changed trigger keeps its position
         /// in this list.
         /// </summary>
         public List<Input> input = new List<Input>();

         /// <summary>
         /// AddOutput creates a new group only when this list is empty; otherwise it merges into
         /// the first group.
         /// </summary>
         public List<Output> output = new List<Output>();

        [JsonIgnore]
        public byte[] ByteState;

        /// <summary>
        /// The logic being edited. WeekPage reads and writes its date through this field, so it
        /// must be set before that page is shown.
        /// </summary>
        public static Logic CurrentLogic;
        /// <summary>
        /// Takes one more than the largest logic number among the existing uids, ORs it under the
        /// fixed prefix 0x3001 and shifts the result into the top half. Example: numbers 3 and 7
        /// give 8, and (0x30010008 &lt;&lt; 32) prints as "3001000800000000". With no logics the
        /// result is "3001000100000000".
        /// </summary>
        public static string NewSid
        {
            get
            {
                uint id = 0;
                foreach (var item in GateWay.Instance.Logics)
                {
                    var tempId = (item.uid & 0xffff);
                    if (id < tempId)
                    {
                        id = tempId;
                    }
                }
                id = id + 1;
                return ((ulong)(0x30010000 | id) << 32).ToString("X");
            }
        }

        /// <summary>
        /// 通过唯一ID删除制定对象
        /// </summary>
        /// <param name="common"></param>
        public void InputRemoveByTag(SuperGateWayCommon common)
        {
            // Removes only the first input whose decoded device has the same Type and CommonLoopID
            // as common. Inputs whose sid does not decode (InputBySid is null) are passed over.
            // The break stops the scan right after Remove, so the shifted indexes are never used.
            for (int i = 0; i < input.Count; i++)
            {
                var inputCommon = input[i].InputBySid;
                if (inputCommon != null && inputCommon.Type == common.Type && inputCommon.CommonLoopID == common.CommonLoopID)
                {
                    input.Remove(input[i]);
                    break;
                }
            }
        }

        /// <summary>
        /// The category is the high nibble of the top byte. In category 1 a trigger replaces, in
        /// place, an existing one with the same subnet, device, loop, kind and property; in
        /// category 3 it replaces one with an identical sid. Anything else is appended, and other
        /// categories are ignored.
        /// </summary>
        public void AddInput(Input deviceinput)
        {
            // An input without a sid is dropped and the list stays unchanged.
            if (deviceinput.sid == null || deviceinput.sid == "")
            {
                return;
            }
            string sid = deviceinput.sid;
            Convert.ToUInt64(sid, 16);
            var sidUInt64Value = Convert.ToUInt64(sid, 16);
            //分类

            var targetcategory = (byte)((sidUInt64Value >> 60) & 0x0f);
            // The category is read from the parsed number, so the sid must carry all 16 digits for
            // its first digit to be the category. For example, "1002" parses to 0x1002, whose top
            // nibble is 0, so it lands in default and is not added.
            switch (targetcategory)
            {
                case 0x01:
                    {
                        byte sidbyte2 = (byte)((sidUInt64Value >> (8 * 5)) & 0xff);
                        byte sidbyte3 = (byte)((sidUInt64Value >> (8 * 4)) & 0xff);
                        byte sidbyte4 = (byte)((sidUInt64Value >> (8 * 3)) & 0xff);
                        byte sidbyte5 = (byte)((sidUInt64Value >> (8 * 2)) & 0xff);
                        UInt32 sidUInt32Value = (UInt32)(sidUInt64Value & 0xffff);
                        // The loop key uses the full 16-bit loop, unlike the one-byte LoopID the
                        // decoders keep. Loops 5 and 261 are therefore different targets here.
                        var loopkey1 = $"{sidbyte2}_{sidbyte3}_{sidUInt32Value}";
                        // The tag alone does not separate HVAC or music properties, which is why
                        // the property byte is compared as well. Kinds that devicetype does not
                        // know all give an empty tag, so they match each other when address and
                        // property agree.
                        var propertykey1 = devicetype(sidbyte4, sidbyte5);
                        for (int i = 0; i < input.Count; i++)
                        {
                            string sid1 = input[i].sid;
                            // Every stored input is parsed with no catch, so a single stored sid
                            // that isn't hex makes AddInput throw.
                            Convert.ToUInt64(sid1, 16);
                            var sidUInt64Value1 = Convert.ToUInt64(sid1, 16);
                            byte sidbyte21 = (byte)((sidUInt64Value1 >> (8 * 5)) & 0xff);
                            byte sidbyte31 = (byte)((sidUInt64Value1 >> (8 * 4)) & 0xff);
                            byte sidbyte41 = (byte)((sidUInt64Value1 >> (8 * 3)) & 0xff);
                            byte sidbyte51 = (byte)((sidUInt64Value1 >> (8 * 2)) & 0xff);
                            UInt32 sidUInt32Value1 = (UInt32)(sidUInt64Value1 & 0xffff);

                            var loopkey2 = $"{sidbyte21}_{sidbyte31}_{sidUInt32Value1}";
                            var propertykey2 = devicetype(sidbyte41, sidbyte51);
                            if (loopkey1 == loopkey2 && propertykey1 == propertykey2 && sidbyte5 == sidbyte51)
                            {
                                // Replacing at the same index keeps the trigger order of the list.
                                input.RemoveAt(i);
                                input.Insert(i, deviceinput);//指定位置i上插入元素
                                return;
                            }
                        }
                        input.Add(deviceinput);//尾部添加元素
                        break;
                    }
                case 0x03:
                    for (int i = 0; i < input.Count; i++)
                    {
                        string sid1 = input[i].sid;
                        // Category 3 matches by exact, case-sensitive text, so "3a…" and "3A…" are
                        // different sids here.
                        if (sid == sid1)
                        {
                            input.RemoveAt(i);
                            input.Insert(i, deviceinput);
                            return;
                        }
                    }
                    input.Add(deviceinput);
                    break;
                // Sids of any other category, 2 included, are not added.
                default:
                    break;
            }
        }
        /// <summary>
        /// Merges one action into output. The loop below leaves dictionary as the last entry of
        /// objects.objects, so only that entry is used. If the list is empty or the entry lacks a
        /// non-empty sid, nothing changes.
        /// </summary>
        public void AddOutput(Output objects)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            foreach (var item in objects.objects)
            {
                dictionary = item;
            }
            if (!dictionary.ContainsKey("sid"))
            {
                return;
            }
            var sid = dictionary["sid"]?.ToString();
            if (sid == null || sid == "")
            {
                return;
            }
            Convert.ToUInt64(sid, 16);
            var sidUInt64Value = Convert.ToUInt64(sid, 16);
            //分类
            var targetcategory = (byte)((sidUInt64Value >> 60) & 0x0f);
            switch (targetcategory)
            {
                case 0x01:
                    {
                        byte sidbyte2 = (byte)((sidUInt64Value >> (8 * 5)) & 0xff);
                        byte sidbyte3 = (byte)((sidUInt64Value >> (8 * 4)) & 0xff);
                        byte sidbyte4 = (byte)((sidUInt64Value >> (8 * 3)) & 0xff);
                        byte sidbyte5 = (byte)((sidUInt64Value >> (8 * 2)) & 0xff);
                        UInt32 sidUInt32Value = (UInt32)(sidUInt64Value & 0xffff);
                        var loopkey1 = $"{sidbyte2}_{sidbyte3}_{sidUInt32Value}";
                        var propertykey1 = devicetype(sidbyte4, sidbyte5);

                        // The loop over output returns during its first pass, so only
                        // output[0].objects is searched. A match is replaced in place, otherwise
                        // the dictionary is appended there. The passed Output is added as a new
                        // group only when output is empty.
                        for (int j = 0; j < output.Count; j++)
                        {
                            var v = output[j];
                            var vobjects = v.objects;
                            for (int i = 0; i < vobjects.Count; i++)
                            {
                                // Matching uses the same address, tag and property test as
                                // AddInput. A stored entry without a "sid" key makes the indexer
                                // throw.
                                var opsid = vobjects[i]["sid"]?.ToString();
                                Convert.ToUInt64(opsid, 16);
                                var opsidUInt64Value = Convert.ToUInt64(opsid, 16);
                                byte sidbyte21 = (byte)((opsidUInt64Value >> (8 * 5)) & 0xff);
                                byte sidbyte31 = (byte)((opsidUInt64Value >> (8 * 4)) & 0xff);
                                byte sidbyte41 = (byte)((opsidUInt64Value >> (8 * 3)) & 0xff);
                                byte sidbyte51 = (byte)((opsidUInt64Value >> (8 * 2)) & 0xff);
                                UInt32 sidUInt32Value1 = (UInt32)(opsidUInt64Value & 0xffff);
                                var loopkey2 = $"{sidbyte21}_{sidbyte31}_{sidUInt32Value1}";
                                var propertykey2 = devicetype(sidbyte41, sidbyte51);
                                if (loopkey1 == loopkey2 && propertykey1 == propertykey2 && sidbyte5 == sidbyte51)
                                {
                                    vobjects.RemoveAt(i);
                                    vobjects.Insert(i, dictionary);
                                    return;
                                }
                            }
                            vobjects.Add(dictionary);
                            return;
                        }

                        output.Add(objects);

                        break;
                    }
                // Categories 2 and 3 follow the same first-group rule, but match by exact sid
                // text.
                case 0x02:
                    {
                        for (int j = 0; j < output.Count; j++)
                        {
                            var v = output[j];
                            var vobjects = v.objects;
                            for (int i = 0; i < vobjects.Count; i++)
                            {
                                var opsid = vobjects[i]["sid"]?.ToString();
                                if (sid == opsid)
                                {
                                    vobjects.RemoveAt(i);
                                    vobjects.Insert(i, dictionary);
                                    return;
                                }
                            }
                            vobjects.Add(dictionary);
                            return;
                        }

                        output.Add(objects);
                        break;
                    }
                case 0x03:
                    {
                        //场景控制器
                        for (int j = 0; j < output.Count; j++)
                        {
                            var v = output[j];
                            var vobjects = v.objects;
                            for (int i = 0; i < vobjects.Count; i++)
                            {
                                var opsid = vobjects[i]["sid"]?.ToString();
                                if (sid == opsid)
                                {
                                    vobjects.RemoveAt(i);
                                    vobjects.Insert(i, dictionary);
                                    return;
                                }
                            }
                            vobjects.Add(dictionary);
                            return;
                        }
                        output.Add(objects);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps a kind byte to the device-type name the decoders use; for kinds 0x05, 0x06 and 0x07
        /// the property byte is taken into account as well. It returns an empty string for any
        /// other kind, and for those three kinds when the property is anything but 0 or 1. HVAC,
        /// FoolHeat, fresh air, music, sensor, door lock and dry contact ignore the property.
        /// </summary>
        public static string devicetype(byte targetType, byte property)
        {
            string Tag = "";
            switch (targetType)
            {
                case 0x02://暖通控制器property:参数id
                    Tag = "HVAC";

                    break;
                case 0x03://地暖控制器property:参数id

                    Tag = "FoolHeat";

                    break;
                case 0x04://新风控制器property:参数id

                    Tag = "FreshAir";

                    break;
                case 0x05://窗帘代表property:参数id
                    if (property == 0)
                    {

                        Tag = "CurtainModel";
                    }
                    else if (property == 1)
                    {

                        Tag = "CurtainRoller";
                    }


                    break;
                case 0x06://灯光控制property:参数id
                    if (property == 0)
                    {

                        Tag = "LightSwitch";

                    }
                    else if (property == 1)
                    {

                        Tag = "LightDimming";
                        break;
                    }
                    break;
                case 0x07:
                    if (property == 0)
                    {

                        Tag = "MechanicalSwitch";
                    }
                    else if (property == 1)
                    {

                        Tag = "AutomaticSwitch";
                    }
                    break;
                case 0X08:
                    Tag = "MusicModel";
                    break;
                case 0x09://sensor专属 property:参数id

                    Tag = "Sensor";

                    break;
                case 0x0a://智能门锁property:参数id

                    Tag = "DoorLock";

                    break;
                case 0x0e:

                    Tag = "DryContact";

                    break;
                default:
                    break;
            }
            return Tag;
        }
    }

}
