/*
 * Declares CustomAC, an AC typed CustomAC with the AC text ID, and CustomACControlList, a
 * four-byte entry that CustomAC keeps in a list starting empty.
 */
using System;
using System.Collections.Generic;

namespace Shared
{
    [Serializable]
    public class CustomAC : AC
    {
        public CustomAC()
        {
            Type = DeviceType.CustomAC;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.AC;
        }
        public List<CustomACControlList> customACControlLists = new List<CustomACControlList>();
    }

    [Serializable]
    public class CustomACControlList
    {
        public byte UniversalID;
        public byte UniversalModeType;
        public byte UniversalFanSpeed;
        public byte UniversalTemp;
    }
}
