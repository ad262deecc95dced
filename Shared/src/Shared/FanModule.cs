/*
 * Declares FanModule, a Common device typed FanModule with the Fan text ID, starting at WindSpeed
 * 1, Switch 1 and GearsCount 8.
 */
using System;

namespace Shared
{
    [Serializable]
    /// <summary>
    /// 风模块
    /// </summary>
    public class FanModule : Common
    {
        public FanModule()
        {
            Type = DeviceType.FanModule;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.Fan;
        }
        //风速
        public byte WindSpeed = 1;

        //风扇开关
        public byte Switch = 1;

        public byte GearsCount = 8;
    }
}
