/*
 * Holds air conditioner state in AC, a serializable Common subclass made of public byte fields and
 * two image paths. It also declares ACInfrared, ACPanel and HVAC, whose constructors only set Type
 * to their own DeviceType and DeviceTextID to the AC text ID.
 */
using System;

namespace Shared
{
    /// <summary>
    ///  空调
    /// </summary>
    [Serializable]
    public class AC : Common
    {
        /// <summary>
        /// 模式
        /// </summary>
        public byte TemperatureMode;

        /// <summary>
        /// 室内温度
        /// </summary>
        public byte IndoorTemperature;

        /// <summary>
        /// 制冷
        /// </summary>
        public byte CoolTemperature;

        /// <summary>
        /// 制热
        /// </summary>
        public byte HeatTemperature;

        /// <summary>
        /// 自动
        /// </summary>
        public byte AutoTemperature;

        /// <summary>
        /// 除湿
        /// </summary>
        public byte ChuShiTemperature;

        /// <summary>
        /// 风速及风模式
        /// </summary>
        public byte RealModeAndFanSpeed;

        public byte Power;

        public byte SetMode;

        public byte SetFanSpeed;

        public byte ShaoFanMode;

        /// <summary>
        /// Starts at 25 rather than the byte default of 0, so a new object carries 25 until
        /// something assigns it.
        /// </summary>
        public byte SetTemperature = 25;

        /// <summary>
        /// These are relative image paths under AC/, defaulting to the auto and refrigeration
        /// pictures until code assigns others.
        /// </summary>
        public String Windpicture = "AC/ACAuto.png";

        public String Modepicture = "AC/ACRefrigeration.png";

    }

    /// <summary>
    /// The three subclasses add no fields, so only the Type value set in each constructor tells
    /// them apart.
    /// </summary>
    [Serializable]
    public class ACInfrared : AC
    {
        public ACInfrared()
        {
            Type = DeviceType.ACInfrared;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.AC;
        }
    }

    [Serializable]
    public class ACPanel : AC
    {
        public ACPanel()
        {
            Type = DeviceType.ACPanel;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.AC;
        }
    }

    [Serializable]
    public class HVAC : AC
    {
        public HVAC()
        {
            Type = DeviceType.HVAC;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.AC;
        }
    }
}
