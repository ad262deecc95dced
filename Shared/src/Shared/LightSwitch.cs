/*
 * Switch light or socket. The user config's socket list, keyed by CommonLoopID, decides which one.
 * It is checked once in the constructor to pick the type and label, and again on every IsSocket
 * read.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Shared
{
    [Serializable]
    public class LightSwitch : Common
    {
        public byte CurrentBrightness;
        public byte DelayTimeHeight;
        public byte DelayTimeLow;
        bool IsSwitch = false;
        public LightSwitch()
        {
            // The constructor body runs before a caller or deserializer assigns fields, so
            // CommonLoopID is read while fields still hold their initial values. For
            // LightMixSwitch, PhysicsLoopID is still 0 at this point.
            if (UserConfig.Instance.SocketList.Contains(CommonLoopID) || IsSwitch)
            {
                Type = DeviceType.LightSwitchSocket;    
                DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.ElectricalControl;
            }
            else
            {
                Type = DeviceType.LightSwitch;
                DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.Lights;
            }
        }
        /// <summary>
        /// Re-evaluated on each read, so later socket-list changes show here even if Type was fixed
        /// earlier. JsonIgnore keeps it out of Json.NET output.
        /// </summary>
        [JsonIgnore]
        public bool IsSocket
        {
            get
            {
                bool isSoccket = UserConfig.Instance.SocketList.Contains(CommonLoopID);
                if (isSoccket)
                {
                    return isSoccket;
                }
                return IsSwitch;
            }
        } 
    }
}
