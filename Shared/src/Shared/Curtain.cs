/*
 * Declares three curtain classes on Common, each setting its own Type and the Curtain text ID. The
 * roller and Trietex classes add progress and motor rotation bytes, a speed derived from RunTime
 * and a second loop ID offset from LoopID.
 */
using System;
using Newtonsoft.Json;

namespace Shared
{
    [Serializable]
    public class CurtainModel : Common
    {
        public CurtainModel()
        {
            Type = DeviceType.CurtainModel;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.Curtain;
        }

        public CurtainStatus Status;

        public Double RunTime = 100;
    }

    [Serializable]
    public class CurtainRoller : Common
    {
        public CurtainRoller()
        {
            Type = DeviceType.CurtainRoller;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.Curtain;
        }

        public CurtainStatus Status;

        public byte CurtainProress;

        public byte MotorRotation;

        public double RunTime = 50;

        /// <summary>
        /// Computed as 100 divided by RunTime, so the default 50 gives 2. RunTime is a double, so 0
        /// yields positive infinity rather than an exception. JsonIgnore keeps it out of Json.NET
        /// output.
        /// </summary>
        [JsonIgnore]
        public double Speed
        {
            get
            {
                return 100 / RunTime;
            }
        }

        /// <summary>
        /// LoopID plus 16 cast back to a byte, e.g. 3 gives 19. In the default unchecked context,
        /// 240 wraps to 0.
        /// </summary>
        public byte ProgressLoopID
        {
            get
            {
                return (byte)(LoopID + 16);
            }
        }
    }

    [Serializable]
    public class CurtainTrietex : Common
    {
        public CurtainTrietex()
        {
            Type = DeviceType.CurtainTrietex;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.Curtain;
        }

        public CurtainStatus Status;

        public int CurtainLength;
        
        public byte CurtainProress;

        public byte MotorRotation;

        public double RunTime = 50;

        /// <summary>
        /// Same formula as CurtainRoller.Speed but without JsonIgnore, so Json.NET writes it out;
        /// having no setter, it is never read back.
        /// </summary>
        public double Speed
        {
            get
            {
                return 100 / RunTime;
            }
        }

        public byte ProgressLoopID
        {
            get
            {
                return (byte)(LoopID + 16);
            }
        }
    }
}
