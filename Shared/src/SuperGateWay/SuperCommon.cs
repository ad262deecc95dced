/*
 * Packs device addresses into 64-bit hex identifiers and turns such identifiers back into gateway
 * device objects. The static builders nest: MakeDeviceNumber forms the low 16 bits of a uid,
 * MakeUid and MakeOid each fill 32 bits, and MakeSid puts the uid above the oid. CommonToSidValue
 * runs that chain for a few Shared device kinds and emits the result as uppercase hex. GetBySid
 * and GetCommon reverse it, reading subnet, device, target type, property and target number back
 * out of the hex text and choosing a device type from the target type and property. GetBySid
 * builds a fresh object, while GetCommon first reuses a matching entry from the gateway's Commons
 * list; both swallow exceptions, so bad input surfaces as null from GetBySid or as a partly filled
 * object from GetCommon.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SuperGateWay
{
    /// <summary>
    /// Holds a device's uid and names; SubnetID and DeviceID read back the two bytes that
    /// MakeDeviceNumber packed into the uid's low 16 bits.
    /// </summary>
    [Serializable]
    public class SuperCommon
    {
        public string module;
        public string name;
        /// <summary>
        /// Bit layout follows MakeUid: bits 28-31 file type, 16-27 qudongType, 0-15 the device
        /// number with the subnet in bits 8-15 and the device in bits 0-7.
        /// </summary>
        public uint uid;
        /// <summary>
        /// Shift binds tighter than &amp;, so this is (uid &gt;&gt; 8) &amp; 0xFF; uid 0x1001010A
        /// gives 0x01.
        /// </summary>
        public byte SubnetID
        {
            get { return (byte)(uid>>8 &0xFF); }
        }
        /// <summary>
        /// Low byte of uid; uid 0x1001010A gives 0x0A.
        /// </summary>
        public byte DeviceID{
            get { return (byte)(uid & 0xFF); }
        }
        /// <summary>
        /// Built from typeof(SuperCommon) rather than GetType(), so a subclass that does not
        /// override keeps the SuperCommon prefix; uid 0x1001010A yields
        /// SuperGateWay_SuperCommon_1001010A, with no leading zeros in the hex part.
        /// </summary>
        public virtual string FileName {
            get { return "SuperGateWay_" + typeof(SuperCommon).Name + "_" + uid.ToString("X"); }
        }

        /// <summary>
        /// The bytes promote to int before shifting, so the result always fits in 16 bits: subnet
        /// 0x01 and device 0x0A give 0x010A.
        /// </summary>
        public static uint MakeDeviceNumber(byte subnetId, byte deviceId)
        {
            return (uint)(subnetId << 8 | deviceId);
        }

        /// <summary>
        /// Each argument is shifted then masked, so excess high bits are dropped instead of
        /// spilling into a neighbouring field: fileType keeps 4 bits, qudongType 12 and devieNumber
        /// 16. MakeUid(1, 1, 0x010A) = 0x10000000 | 0x00010000 | 0x010A = 0x1001010A.
        /// </summary>
        public static uint MakeUid(uint fileType, uint qudongType, uint devieNumber)
        {
            return fileType << 28 & 0xF0000000 | qudongType << 16 & 0x0FFF0000 | devieNumber & 0x0000FFFF;
        }

        /// <summary>
        /// Same shift-then-mask scheme with 8 bits of targetType, 8 of property and 16 of
        /// targetNumber; MakeOid(0x02, 0x00, 3) = 0x02000003.
        /// </summary>
        public static uint MakeOid(uint targetType, uint property, uint targetNumber)
        {
            return targetType << 24 & 0xFF000000 | property << 16 & 0x00FF0000 | targetNumber & 0x0000FFFF;
        }

        /// <summary>
        /// The uid fills the high 32 bits and the oid, widened to ulong, the low 32; uid 0x1001010A
        /// with oid 0x02000003 gives 0x1001010A02000003.
        /// </summary>
        public static ulong MakeSid(uint uid, uint oid)
        {
            return ((ulong)uid) << 32 | oid;
        }

        /// <summary>
        /// Returns null when the text is not valid hex, overflows 64 bits, names a target type
        /// outside the switch, or for 0x05, 0x06 and 0x07 carries a property other than 0x00 or
        /// 0x01; otherwise returns a new object seeded with one default key when it starts with
        /// none.
        /// </summary>
        public static SuperGateWayCommon GetBySid(string sid)
        {
            SuperGateWayCommon superCommon = null;
            try
            {
                // Parsed as base 16; more than 16 hex digits or a non-hex character throws and
                // lands in the empty catch.
                ulong ssid = Convert.ToUInt64(sid, 16);
                // Bits 40-47 and 32-39 are the subnet and device bytes of the uid's device number;
                // the uid's type bits in 48-63 are ignored. For 1001010A02000003 this gives subnet
                // 0x01 and device 0x0A.
                byte subnetID = (byte)(ssid >> 40 & 0xFF);
                byte deviceID = (byte)(ssid >> 32 & 0xFF);
                // Bits 24-31 and 16-23 are the oid's target type and property, which together pick
                // the device type below.
                byte targetType = (byte)(ssid >> 24 & 0xFF);
                byte property = (byte)(ssid >> 16 & 0xFF);
                // All 16 bits are read, but LoopID keeps only the low byte, so target number
                // 0x0103 becomes loop 0x03.
                uint targetNumber = (uint)(ssid & 0xFFFF);

                switch (targetType)
                {
                    case 0x02:
                        superCommon = new SuperGateWayCommon() { Type = Shared.DeviceType.HVAC, SubnetID = subnetID, DeviceID = deviceID, LoopID = (byte)targetNumber };
                        // The default entry is added only if the new object holds no pairs; each
                        // case seeds its own key and starting value, here Power 0.
                        if (superCommon.keyValuePairs.Count == 0)
                            superCommon.Add("Power", 0);
                        break;
                    case 0x03:
                        superCommon = new SuperGateWayCommon() { Type = Shared.DeviceType.FoolHeat, SubnetID = subnetID, DeviceID = deviceID, LoopID = (byte)targetNumber };
                        if (superCommon.keyValuePairs.Count == 0)
                            superCommon.Add("Power", 0);
                        break;
                    case 0x04:
                        superCommon = new SuperGateWayCommon() { Type = Shared.DeviceType.FreshAir, SubnetID = subnetID, DeviceID = deviceID, LoopID = (byte)targetNumber };
                        if (superCommon.keyValuePairs.Count == 0)
                            superCommon.Add("Power", 0);
                        break;
                    // For 0x05, 0x06 and 0x07 the property byte splits the target type into two
                    // device kinds; any other property leaves superCommon null.
                    case 0x05:
                        if (property == 0x00)
                        {
                            superCommon = new SuperGateWayCommon() { Type = Shared.DeviceType.CurtainModel, SubnetID = subnetID, DeviceID = deviceID, LoopID = (byte)targetNumber };
                            if (superCommon.keyValuePairs.Count == 0)
                                superCommon.Add("Power", 0);
                        }
                        else if (property == 0x01)
                        {
                            superCommon = new SuperGateWayCommon() { Type = Shared.DeviceType.CurtainRoller, SubnetID = subnetID, DeviceID = deviceID, LoopID = (byte)targetNumber };
                            if (superCommon.keyValuePairs.Count == 0)
                                superCommon.Add("Brightness", 0);
                        }
                        break;
                    case 0x06:
                        if (property == 0x00)
                        {
                            superCommon = new SuperGateWayCommon() { Type = Shared.DeviceType.LightSwitch, SubnetID = subnetID, DeviceID = deviceID, LoopID = (byte)targetNumber };
                            if (superCommon.keyValuePairs.Count == 0)
                                superCommon.Add("Power", 0);
                        }
                        else if (property == 0x01)
                        {
                            superCommon = new SuperGateWayCommon() { Type = Shared.DeviceType.LightDimming, SubnetID = subnetID, DeviceID = deviceID, LoopID = (byte)targetNumber };
                            if (superCommon.keyValuePairs.Count == 0)
                                superCommon.Add("Brightness", 0);
                        }
                        break;
                    case 0x07:
                        if (property == 0x00)
                        {
                            superCommon = new SuperGateWayCommon() { Type = Shared.DeviceType.MechanicalSwitch, SubnetID = subnetID, DeviceID = deviceID, LoopID = (byte)targetNumber };
                            if (superCommon.keyValuePairs.Count == 0)
                                superCommon.Add("Power", 0);
                        }
                        else if (property == 0x01)
                        {
                            superCommon = new SuperGateWayCommon() { Type = Shared.DeviceType.AutomaticSwitch, SubnetID = subnetID, DeviceID = deviceID, LoopID = (byte)targetNumber };
                            // Unlike the other switch kinds, automatic switches start with Power
                            // set to 1.
                            if (superCommon.keyValuePairs.Count == 0)
                                superCommon.Add("Power", 1);
                        }
                        break;
                    case 0x08:
                        superCommon = new SuperGateWayCommon() { Type = Shared.DeviceType.MusicModel, SubnetID = subnetID, DeviceID = deviceID, LoopID = (byte)targetNumber };
                        // Music objects start with a Status key of 2 instead of Power.
                        if (superCommon.keyValuePairs.Count == 0)
                            superCommon.Add("Status", 2);
                        break;
                    case 0x09:
                        superCommon = new SuperGateWayCommon() { Type = Shared.DeviceType.Sensor, SubnetID = subnetID, DeviceID = deviceID, LoopID = (byte)targetNumber };
                        // Sensor objects start with a Brightness key of 30.
                        if (superCommon.keyValuePairs.Count == 0)
                            superCommon.Add("Brightness", 30);
                        break;
                    case 0x0A:
                        superCommon = new SuperGateWayCommon() { Type = Shared.DeviceType.DoorLock, SubnetID = subnetID, DeviceID = deviceID, LoopID = (byte)targetNumber };
                        if (superCommon.keyValuePairs.Count == 0)
                            superCommon.Add("Power", 0);
                        break;
                    case 0x0E:
                        superCommon = new SuperGateWayCommon() { Type = Shared.DeviceType.DryContact, SubnetID = subnetID, DeviceID = deviceID, LoopID = (byte)targetNumber };
                        if (superCommon.keyValuePairs.Count == 0)
                            superCommon.Add("Power", 0);
                        break;
                    // Unlisted target types, such as 0x01 or 0x0B, leave superCommon null.
                    default:
                        break;
                }
            }
            catch { }
            return superCommon;
        }


        /// <summary>
        /// Builds a dictionary holding an uppercase hex sid and its value for HVAC, LightDimming,
        /// LightSwitch and CurtainModel objects, encoding the uid with file type 1 and qudongType
        /// 1; any other type, including null, returns null.
        /// </summary>
        public static Dictionary<string, object> CommonToSidValue(Shared.Common common)
        {
            Dictionary<string, object> dic = null;
            if (common is Shared.HVAC)
            {
                var c = common as Shared.HVAC;

                uint uid = MakeUid(1, 1, MakeDeviceNumber(common.SubnetID, common.DeviceID));
                uint oid = MakeOid(0x02, 0x00, common.LoopID);
                // The sid text uses the layout GetBySid reads back: subnet 1, device 0x0A, loop 3
                // and property 0x00 give 1001010A02000003.
                dic = new Dictionary<string, object> { { "sid", MakeSid(uid, oid).ToString("X") }, { "value", c.Power } };

                uid = MakeUid(1, 1, MakeDeviceNumber(common.SubnetID, common.DeviceID));
                oid = MakeOid(0x02, 0x01, common.LoopID);
                dic = new Dictionary<string, object> { { "sid", MakeSid(uid, oid).ToString("X") }, { "value", c.SetMode } };

                uid = MakeUid(1, 1, MakeDeviceNumber(common.SubnetID, common.DeviceID));
                oid = MakeOid(0x02, 0x02, common.LoopID);
                dic = new Dictionary<string, object> { { "sid", MakeSid(uid, oid).ToString("X") }, { "value", c.SetFanSpeed } };

                uid = MakeUid(1, 1, MakeDeviceNumber(common.SubnetID, common.DeviceID));
                oid = MakeOid(0x02, 0x03, common.LoopID);
                dic = new Dictionary<string, object> { { "sid", MakeSid(uid, oid).ToString("X") }, { "value", c.SetTemperature } };
            }
            else if (common is Shared.LightDimming)
            {
                var c = common as Shared.LightDimming;

                uint uid = MakeUid(1, 1, MakeDeviceNumber(common.SubnetID, common.DeviceID));
                // Dimmers use target type 0x06 with property 0x01, the pair GetBySid maps back to
                // LightDimming.
                uint oid = MakeOid(0x06, 0x01, common.LoopID);
                dic = new Dictionary<string, object> { { "sid", MakeSid(uid, oid).ToString("X") }, { "value", c.CurrentBrightness } };
            }
            else if (common is Shared.LightSwitch)
            {
                var c = common as Shared.LightSwitch;
                uint uid = MakeUid(1, 1, MakeDeviceNumber(common.SubnetID, common.DeviceID));
                // Switches share target type 0x06 with dimmers but use property 0x00; the value
                // still comes from CurrentBrightness.
                uint oid = MakeOid(0x06, 0x00, common.LoopID);
                dic = new Dictionary<string, object> { { "sid", MakeSid(uid, oid).ToString("X") }, { "value", c.CurrentBrightness } };
            }
            else if (common is Shared.CurtainModel)
            {
                var c = common as Shared.CurtainModel;
                uint uid = MakeUid(1, 1, MakeDeviceNumber(common.SubnetID, common.DeviceID));
                // Curtains use target type 0x05 with property 0x00, matching the CurtainModel
                // branch of GetBySid.
                uint oid = MakeOid(0x05, 0x00, common.LoopID);
                dic = new Dictionary<string, object> { { "sid", MakeSid(uid, oid).ToString("X") }, { "value", c.Status } };
            }
            return dic;
        }

        /// <summary>
        /// Never returns null: a new object is created before the try and is either filled in or
        /// replaced by the stored instance in gateWay.Commons with the same type and CommonLoopID.
        /// A returned stored instance is the list's own element, so edits to it change the
        /// gateway's entry.
        /// </summary>
        public static SuperGateWayCommon GetCommon(string sid, GateWay gateWay)
        {
            // Created outside the try so a parse failure still returns an object, with no fields
            // set from the sid.
            SuperGateWayCommon common = new SuperGateWayCommon();
            try
            {
                // Same bit layout as GetBySid: bits 40-47 subnet, 32-39 device, 24-31 target type,
                // 16-23 property, 0-15 target number.
                ulong ssid = Convert.ToUInt64(sid, 16);
                byte subnetID = (byte)(ssid >> 40 & 0xFF);
                byte deviceID = (byte)(ssid >> 32 & 0xFF);
                byte targetType = (byte)(ssid >> 24 & 0xFF);
                byte property = (byte)(ssid >> 16 & 0xFF);
                uint targetNumber = (uint)(ssid & 0xFFFF);

                // Assigned before the switch because each Find predicate compares stored objects'
                // CommonLoopID with this object's.
                common.SubnetID = subnetID;
                common.DeviceID = deviceID;
                common.LoopID = (byte)targetNumber;

                switch (targetType)
                {
                    case 0x02:
                        // Find returns the first match in list order; with no match the fresh
                        // object keeps the parsed IDs and gets the type and a default entry
                        // instead.
                        var hvac = gateWay.Commons.Find(c => c.Type == Shared.DeviceType.HVAC && c.CommonLoopID == common.CommonLoopID);
                        if (hvac == null)
                        {
                            common.Type = Shared.DeviceType.HVAC;
                            if (common.keyValuePairs.Count == 0)
                                common.Add("Power", 0);
                        }
                        else
                        {
                            // The lambda captured common, but Find has already finished, so
                            // swapping the reference here does not affect the search.
                            common = hvac;
                        }
                        break;
                    case 0x03:
                        var foolheat = gateWay.Commons.Find(c => c.Type == Shared.DeviceType.FoolHeat && c.CommonLoopID == common.CommonLoopID);
                        if (foolheat == null)
                        {
                            common.Type = Shared.DeviceType.FoolHeat;
                            if (common.keyValuePairs.Count == 0)
                                common.Add("Power", 0);
                        }
                        else
                        {
                            common = foolheat;
                        }
                        break;
                    case 0x04:
                        var freshair = gateWay.Commons.Find(c => c.Type == Shared.DeviceType.FreshAir && c.CommonLoopID == common.CommonLoopID);
                        if (freshair == null)
                        {
                            common.Type = Shared.DeviceType.FreshAir;
                            if (common.keyValuePairs.Count == 0)
                                common.Add("Power", 0);
                        }
                        else
                        {
                            common = freshair;
                        }
                        break;
                    case 0x05:
                        // A property other than 0x00 or 0x01 skips both lookups and returns the
                        // fresh object without a Type assigned here.
                        if (property == 0x00)
                        {
                            var curtainModel = gateWay.Commons.Find(c => c.Type == Shared.DeviceType.CurtainModel && c.CommonLoopID == common.CommonLoopID);
                            if (curtainModel == null)
                            {
                                common.Type = Shared.DeviceType.CurtainModel;
                                if (common.keyValuePairs.Count == 0)
                                    common.Add("Power", 0);
                            }
                            else
                            {
                                common = curtainModel;
                            }
                        }
                        else if (property == 0x01)
                        {
                            var curtainRoller = gateWay.Commons.Find(c => c.Type == Shared.DeviceType.CurtainRoller && c.CommonLoopID == common.CommonLoopID);
                            if (curtainRoller == null)
                            {
                                common.Type = Shared.DeviceType.CurtainRoller;
                                if (common.keyValuePairs.Count == 0)
                                    common.Add("Brightness", 0);
                            }
                            else
                            {
                                common = curtainRoller;
                            }
                        }
                        break;
                    case 0x06:
                        if (property == 0x00)
                        {
                            var lightSwitch = gateWay.Commons.Find(c => c.Type == Shared.DeviceType.LightSwitch && c.CommonLoopID == common.CommonLoopID);
                            if (lightSwitch == null)
                            {
                                common.Type = Shared.DeviceType.LightSwitch;
                                if (common.keyValuePairs.Count == 0)
                                    common.Add("Power", 0);
                            }
                            else
                            {
                                common = lightSwitch;
                            }
                        }
                        else if (property == 0x01)
                        {
                            var lightDimming = gateWay.Commons.Find(c => c.Type == Shared.DeviceType.LightDimming && c.CommonLoopID == common.CommonLoopID);
                            if (lightDimming == null)
                            {
                                common.Type = Shared.DeviceType.LightDimming;
                                if (common.keyValuePairs.Count == 0)
                                    common.Add("Brightness", 0);
                            }
                            else
                            {
                                common = lightDimming;
                            }
                        }
                        break;
                    case 0x07:
                        if (property == 0x00)
                        {
                            var mechanicalSwitch = gateWay.Commons.Find(c => c.Type == Shared.DeviceType.MechanicalSwitch && c.CommonLoopID == common.CommonLoopID);
                            if (mechanicalSwitch == null)
                            {
                                common.Type = Shared.DeviceType.MechanicalSwitch;
                                if (common.keyValuePairs.Count == 0)
                                    common.Add("Power", 0);
                            }
                            else
                            {
                                common = mechanicalSwitch;
                            }
                        }
                        else if (property == 0x01)
                        {
                            var automaticSwitch = gateWay.Commons.Find(c => c.Type == Shared.DeviceType.AutomaticSwitch && c.CommonLoopID == common.CommonLoopID);
                            if (automaticSwitch == null)
                            {
                                common.Type = Shared.DeviceType.AutomaticSwitch;
                                // Automatic switches default Power to 1, matching GetBySid.
                                if (common.keyValuePairs.Count == 0)
                                    common.Add("Power", 1);
                            }
                            else
                            {
                                common = automaticSwitch;
                            }
                        }
                        break;
                    case 0x08:
                        var musicModel = gateWay.Commons.Find(c => c.Type == Shared.DeviceType.MusicModel && c.CommonLoopID == common.CommonLoopID);
                        if (musicModel == null)
                        {
                            common.Type = Shared.DeviceType.MusicModel;
                            if (common.keyValuePairs.Count == 0)
                                common.Add("Status", 2);
                        }
                        else
                        {
                            common = musicModel;
                        }
                        break;
                    case 0x09:
                        var sensor = gateWay.Commons.Find(c => c.Type == Shared.DeviceType.Sensor && c.CommonLoopID == common.CommonLoopID);
                        if (sensor == null)
                        {
                            common.Type = Shared.DeviceType.Sensor;
                            if (common.keyValuePairs.Count == 0)
                                common.Add("Brightness", 30);
                        }
                        else
                        {
                            common = sensor;
                        }
                        break;
                    case 0x0A:
                        var doorLock = gateWay.Commons.Find(c => c.Type == Shared.DeviceType.DoorLock && c.CommonLoopID == common.CommonLoopID);
                        if (doorLock == null)
                        {
                            common.Type = Shared.DeviceType.DoorLock;
                            if (common.keyValuePairs.Count == 0)
                                common.Add("Power", 0);
                        }
                        else
                        {
                            common = doorLock;
                        }
                        break;
                    case 0x0E:
                        var dryContact = gateWay.Commons.Find(c => c.Type == Shared.DeviceType.DryContact && c.CommonLoopID == common.CommonLoopID);
                        if (dryContact == null)
                        {
                            common.Type = Shared.DeviceType.DryContact;
                            if (common.keyValuePairs.Count == 0)
                                common.Add("Power", 0);
                        }
                        else
                        {
                            common = dryContact;
                        }
                        break;

                    // Unknown target types return the fresh object with only its IDs set.
                    default:
                        break;
                }
            }
            catch { }
            // If gateWay or its Commons list is null, the exception is swallowed and the caller
            // gets the fresh object with IDs but no type from this method.
            return common;
        }

        /// <summary>
        /// Starts as an empty list on each construction; nothing in this class reads or writes it.
        /// </summary>
        public List<Dictionary<string, object>> objects = new List<Dictionary<string, object>>();
    }

}
