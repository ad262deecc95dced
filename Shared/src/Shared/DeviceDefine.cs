/*
 * Device models that set their Type and DeviceTextID in the constructor, so a new instance already
 * identifies itself; FreshAirThirdParty also packs its settings into one byte packet.
 */
using System;

using Newtonsoft.Json;

namespace Shared
{
    [Serializable]
    public class YaleDoorLock : Common
    {
        public byte CurrentStatus;
        public byte PhysicsLoopID;
        public YaleDoorLock()
        {
            Type = DeviceType.DoorLockYale;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.DoorLock;
        }
    }

    [Serializable]
    public class FreshAirThirdParty : Common
    {
        public byte FreshAirType;
        public byte SwitchStatus;
        public byte SetWindSpeed;
        public byte SetHumidity;
        public byte InTemp;
        public byte InHumidity;
        public byte FilterRemaining;
        public byte TimeoutState;
        /// <summary>
        /// This field and SetEnergySavingMode are left out of JSON, so they are never stored;
        /// Newtonsoft.Json runs the constructor, which leaves both at 1 after every load.
        /// </summary>
        [JsonIgnore]
        public byte SetMode = 1;
        [JsonIgnore]
        public byte SetEnergySavingMode = 1;
        public FreshAirThirdParty()
        {
            Type = DeviceType.FreshAirThirdParty;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.FreshAir;
        }

        /// <summary>
        /// Rebuilt on each read as 11 bytes in a fixed order, with LoopID first and TimeoutState
        /// last; reordering the fields here changes the packet layout.
        /// </summary>
        [JsonIgnore]

        public byte[] SendBytes
        {
            get
            {
                return new byte[] { LoopID, FreshAirType, SwitchStatus, SetMode, SetEnergySavingMode, SetWindSpeed, SetHumidity, InTemp, InHumidity, FilterRemaining, TimeoutState };
            }
        }
    }

    [Serializable]

    public class JMFoolHeat : FoolHeat
    {
        public JMFoolHeat()
        {
            Type = DeviceType.JMFoolHeat;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.FoolHeat;
        }
    }
}
