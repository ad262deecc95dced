/*
 * Extends the dimming light with tone limits held as high/low byte pairs and combines each pair
 * into one 16-bit value. The tone range and the tone flag come from the warm and cool values. The
 * base constructor runs first, so this constructor's Type overwrites LightDimming's.
 */
using System;

namespace Shared
{
    [Serializable]
    public class LightDALI : LightDimming
    {
        public byte LinkLightStatus;
        public byte Online;
        public byte WarmTones_High_Modular;
        public byte WarmTones_Low_Modular;
        public byte CoolTones_High_Modular;
        public byte CoolTones_Low_Modular;
        public byte WarmTones_High;
        public byte WarmTones_Low;
        public byte CoolTones_High;
        public byte CoolTones_Low;
        public byte CurTones_High;
        public byte CurTones_Low;
        public bool DALIModule = true;
        public byte LoopType = 8;
        public LightDALI()
        {
            Type = DeviceType.LightDALI;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.Lights;
        }
        /// <summary>
        /// Each pair combines as high*256+low, so high 10 and low 100 give 2660. Results stay
        /// within 0–65535.
        /// </summary>
        public int WarmTones_Modular { get { return WarmTones_High_Modular * 256 + WarmTones_Low_Modular; } }
        public int CoolTones_Modular { get { return CoolTones_High_Modular * 256 + CoolTones_Low_Modular; } }
        public int WarmTones { get { return WarmTones_High * 256 + WarmTones_Low; } }
        public int CoolTones { get { return CoolTones_High * 256 + CoolTones_Low; } }
        public int CurTone { get { return CurTones_High * 256 + CurTones_Low; } }
        /// <summary>
        /// Absolute difference, so swapping the warm and cool limits gives the same range. With
        /// warm 2700 and cool 6500 the range is 3800.
        /// </summary>
        public int TonesRange { get { return Math.Abs(CoolTones - WarmTones); } }
        public int TonesRange_Modular { get { return Math.Abs(CoolTones_Modular - WarmTones_Modular); } }
        /// <summary>
        /// Tone control is reported only when the warm and cool limits differ. Both at zero, the
        /// default, gives false.
        /// </summary>
        public bool TonesFunction
        {
            get
            {
                return TonesRange > 0;
            }
        }
    }
}
