/*
 * Dimming light whose CommonLoopID is built from the physical loop, e.g. subnet 1, device 2,
 * PhysicsLoopID 3 gives "1_2_3". Config lookups keyed by CommonLoopID, such as the dimming check,
 * use that key.
 */
using System;

namespace Shared
{
    [Serializable]
    public class LightMixDimming : LightDimming
    {
        public override string CommonLoopID
        {
            get
            {
                return SubnetID + "_" + DeviceID + "_" + PhysicsLoopID;
            }
        }
        /// <summary>
        /// 物理回路
        /// </summary>
        public byte PhysicsLoopID;
        public LightMixDimming()
        {
            Type = DeviceType.LightMixDimming;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.Lights;
        }
    }
}
