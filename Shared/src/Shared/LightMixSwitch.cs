/*
 * Switch light whose CommonLoopID is built from the physical loop, e.g. subnet 1, device 2,
 * PhysicsLoopID 3 gives "1_2_3". Socket-list lookups then match on that key.
 */
using System;

namespace Shared
{
    [Serializable]
    public class LightMixSwitch : LightSwitch
    {
        /// <summary>
        /// 物理回路
        /// </summary>
        public byte PhysicsLoopID;
        public LightMixSwitch()
        {
            Type = DeviceType.LightMixSwitch;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.Lights;
        }
        public override string CommonLoopID
        {
            get
            {
                return SubnetID + "_" + DeviceID + "_" + PhysicsLoopID;
            }
        }
    }
}
