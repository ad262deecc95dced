/*
 * Defines a Sensor base type and one subclass per kind of reading, each holding its latest value,
 * and every subclass except SensorTemperature also has an Enable flag that starts true.
 * Construction runs the base constructor first, then the subclass overwrites Type, DeviceTextID
 * and SensorTypeTestID with its own values; for example new SensorCO2() moves Type from Sensor to
 * SensorCO2 and DeviceTextID from the sensor text ID to the environmental one. The JSON-ignored
 * Model property picks a model by runtime type: SensorTVOC gives TVOC, SensorTemperature gives
 * TS01, SensorPM25 gives PM25, and every other sensor gives null.
 */
using System;
using Shared.SimpleControl;
using R = Shared.SimpleControl.R;
namespace Shared
{
    [Serializable]
    public class Sensor : Common
    {
        /// <summary>
        /// Starts as the generic sensor text ID; each subclass constructor replaces it, so only a
        /// plain Sensor keeps this value.
        /// </summary>
        public int SensorTypeTestID = R.MyInternationalizationString.Sensor;
        /// <summary>Model of an air sensor (UserRoom's sensor row): TVOC, TS01 (temperature) or PM25; null for the others.</summary>
        [Newtonsoft.Json.JsonIgnore] public ModelType? Model => this is SensorTVOC ? ModelType.TVOC : this is SensorTemperature ? ModelType.TS01 : this is SensorPM25 ? ModelType.PM25 : (ModelType?)null;

        /// <summary>
        /// Runs before any subclass constructor body, so the values set here are only defaults that
        /// subclasses overwrite.
        /// </summary>
        public Sensor()
        {
            Type = DeviceType.Sensor;
            DeviceTextID = R.MyInternationalizationString.Sensor;
        }
    }

    /// <summary>
    /// 移动侦测
    /// </summary>
    [Serializable]
    public class SenMobileDetection : Sensor
    {
        /// <summary>
        /// Sensitivity is one byte, so it ranges 0–255.
        /// </summary>
        public byte Sensitivity;
        public bool Enable = true;
        /// <summary>
        /// Starts at -1 rather than 0, so a new object does not look as if it holds status 0.
        /// </summary>
        public int Status = -1;

        /// <summary>
        /// Keeps the generic sensor DeviceTextID and sets its own ID only in SensorTypeTestID;
        /// Model gives null for it.
        /// </summary>
        public SenMobileDetection()
        {
            Type = DeviceType.SensorMobileDetection;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorMobileDetection;
        }
    }

    /// <summary>
    /// 温度传感器
    /// </summary>
    [Serializable]
    public class SensorTemperature : Sensor
    {
        /// <summary>
        /// Held as a double; this is the only sensor subclass with no Enable flag.
        /// </summary>
        public double CurrentTemperature;

        /// <summary>
        /// One of five subclasses whose DeviceTextID is the environmental text ID, and the only one
        /// of them Model maps to TS01.
        /// </summary>
        public SensorTemperature()
        {
            Type = DeviceType.SensorTemperature;
            DeviceTextID = R.MyInternationalizationString.Environmental;
            SensorTypeTestID = R.MyInternationalizationString.SensorTemperature;
        }
    }

    /// <summary>
    /// 湿度传感器
    /// </summary>
    [Serializable]
    public class SensorHumidity : Sensor
    {
        /// <summary>
        /// Held as a double, like temperature and TVOC.
        /// </summary>
        public double CurrentHumidity;
        public bool Enable = true;

        /// <summary>
        /// Uses the environmental text ID, yet Model gives null for it.
        /// </summary>
        public SensorHumidity()
        {
            Type = DeviceType.SensorHumidity;
            DeviceTextID = R.MyInternationalizationString.Environmental;
            SensorTypeTestID = R.MyInternationalizationString.SensorHumidity;
        }
    }

    /// <summary>
    /// 照度传感器
    /// </summary>
    [Serializable]
    public class SensorIllumination : Sensor
    {
        /// <summary>
        /// Illumination is a whole number, unlike the double readings of temperature and humidity.
        /// </summary>
        public int CurrentIllumination;
        public bool Enable = true;

        /// <summary>
        /// Environmental text ID; Model gives null.
        /// </summary>
        public SensorIllumination()
        {
            Type = DeviceType.SensorIllumination;
            DeviceTextID = R.MyInternationalizationString.Environmental;
            SensorTypeTestID = R.MyInternationalizationString.SensorIllumination;
        }
    }

    /// <summary>
    /// TVOC传感器
    /// </summary>
    [Serializable]
    public class SensorTVOC : Sensor
    {
        /// <summary>
        /// Held as a double.
        /// </summary>
        public double CurrentTVOC;
        public bool Enable = true;

        /// <summary>
        /// Environmental text ID, and Model maps this subclass to TVOC.
        /// </summary>
        public SensorTVOC()
        {
            Type = DeviceType.SensorTVOC;
            DeviceTextID = R.MyInternationalizationString.Environmental;
            SensorTypeTestID = R.MyInternationalizationString.SensorTVOC;
        }
    }

    /// <summary>
    /// PM25
    /// </summary>
    [Serializable]
    public class SensorPM25 : Sensor
    {
        /// <summary>
        /// Held as an int, while TVOC uses a double.
        /// </summary>
        public int CurrentPM25;
        public bool Enable = true;

        /// <summary>
        /// Keeps the generic sensor DeviceTextID rather than the environmental one, yet Model still
        /// maps it to PM25.
        /// </summary>
        public SensorPM25()
        {
            Type = DeviceType.SensorPM25;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorPM25;
        }
    }

    /// <summary>
    /// CO2
    /// </summary>
    [Serializable]
    public class SensorCO2 : Sensor
    {
        /// <summary>
        /// Held as an int.
        /// </summary>
        public int CurrentCO2;
        public bool Enable = true;

        /// <summary>
        /// Last of the five environmental-text subclasses; Model gives null for it.
        /// </summary>
        public SensorCO2()
        {
            Type = DeviceType.SensorCO2;
            DeviceTextID = R.MyInternationalizationString.Environmental;
            SensorTypeTestID = R.MyInternationalizationString.SensorCO2;
        }
    }

    /// <summary>
    /// LPG
    /// </summary>
    [Serializable]
    public class SensorLPG : Sensor
    {
        /// <summary>
        /// A byte, so this reading is limited to 0–255, unlike the int readings of the other gas
        /// sensors.
        /// </summary>
        public byte CurrentLPG;
        public bool Enable = true;

        /// <summary>
        /// From here on every subclass keeps the generic sensor DeviceTextID and differs only in
        /// Type, SensorTypeTestID and its reading field; Model gives null for all of them.
        /// </summary>
        public SensorLPG()
        {
            Type = DeviceType.SensorLPG;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorLPG;
        }
    }

    /// <summary>
    /// COH2
    /// </summary>
    [Serializable]
    public class SensorCOH2 : Sensor
    {
        /// <summary>
        /// Int reading; no unit or scale is stored with it.
        /// </summary>
        public int CurrentCOH2;
        public bool Enable = true;

        public SensorCOH2()
        {
            // Type and SensorTypeTestID both name COH2, so code checking either field sees the
            // same kind.
            Type = DeviceType.SensorCOH2;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorCOH2;
        }
    }

    /// <summary>
    /// CH4
    /// </summary>
    [Serializable]
    public class SensorCH4 : Sensor
    {
        /// <summary>
        /// Int reading, like the COH2 sensor before it.
        /// </summary>
        public int CurrentCH4;
        public bool Enable = true;

        public SensorCH4()
        {
            Type = DeviceType.SensorCH4;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorCH4;
        }
    }

    /// <summary>
    /// 烟雾浓度传感器
    /// </summary>
    [Serializable]
    public class SensorSmoke : Sensor
    {
        /// <summary>
        /// Holds a status value in an int field named CurrentStatus, not a field named after the
        /// reading as the other subclasses do.
        /// </summary>
        public int CurrentStatus;
        public bool Enable = true;

        public SensorSmoke()
        {
            Type = DeviceType.SensorSmoke;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorSmoke;
        }
    }

    /// <summary>
    /// 风速传感器
    /// </summary>
    [Serializable]
    public class SensorWindSpeed : Sensor
    {
        /// <summary>
        /// Int reading; no unit is stored with it.
        /// </summary>
        public int CurrentWindSpeed;
        public bool Enable = true;

        public SensorWindSpeed()
        {
            Type = DeviceType.SensorWindSpeed;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorWindSpeed;
        }
    }

    /// <summary>
    /// 气压传感器
    /// </summary>
    [Serializable]
    public class SensorWindPressure : Sensor
    {
        /// <summary>
        /// Int reading.
        /// </summary>
        public int CurrentWindPressure;
        public bool Enable = true;

        public SensorWindPressure()
        {
            Type = DeviceType.SensorWindPressure;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorWindPressure;
        }
    }

    /// <summary>
    /// 液体流量传感器
    /// </summary>
    [Serializable]
    public class SensorLiquidFlow : Sensor
    {
        /// <summary>
        /// Int reading; the liquid flow, pressure and depth subclasses each hold their own field
        /// and are built the same way.
        /// </summary>
        public int CurrentLiquidFlow;
        public bool Enable = true;

        public SensorLiquidFlow()
        {
            Type = DeviceType.SensorLiquidFlow;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorLiquidFlow;
        }
    }

    /// <summary>
    /// 液体压力传感器
    /// </summary>
    [Serializable]
    public class SensorLiquidPressure : Sensor
    {
        public int CurrentLiquidPressure;
        public bool Enable = true;

        public SensorLiquidPressure()
        {
            Type = DeviceType.SensorLiquidPressure;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorLiquidPressure;
        }
    }

    /// <summary>
    /// 液体深度传感器
    /// </summary>
    [Serializable]
    public class SensorLiquidDepth : Sensor
    {
        public int CurrentLiquidDepth;
        public bool Enable = true;

        public SensorLiquidDepth()
        {
            Type = DeviceType.SensorLiquidDepth;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorLiquidDepth;
        }
    }

    /// <summary>
    /// 降雨量传感器
    /// </summary>
    [Serializable]
    public class SensorRainfall : Sensor
    {
        /// <summary>
        /// Int reading.
        /// </summary>
        public int CurrentRainfall;
        public bool Enable = true;

        public SensorRainfall()
        {
            Type = DeviceType.SensorRainfall;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorRainfall;
        }
    }

    /// <summary>
    /// 重量传感器
    /// </summary>
    [Serializable]
    public class SensorWeight : Sensor
    {
        /// <summary>
        /// Int reading.
        /// </summary>
        public int CurrentWeight;
        public bool Enable = true;

        public SensorWeight()
        {
            Type = DeviceType.SensorWeight;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorWeight;
        }
    }

    /// <summary>
    /// 高度长度传感器
    /// </summary>
    [Serializable]
    public class SensorHeightLength : Sensor
    {
        /// <summary>
        /// Int reading.
        /// </summary>
        public int CurrentHeightLength;
        public bool Enable = true;

        public SensorHeightLength()
        {
            Type = DeviceType.SensorHeightLength;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorHeightLength;
        }
    }

    /// <summary>
    /// 速度传感器
    /// </summary>
    [Serializable]
    public class SensorVelocity : Sensor
    {
        /// <summary>
        /// Int reading.
        /// </summary>
        public int CurrentVelocity;
        public bool Enable = true;

        public SensorVelocity()
        {
            Type = DeviceType.SensorVelocity;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorVelocity;
        }
    }

    /// <summary>
    /// 震动传感器
    /// </summary>
    [Serializable]
    public class SensorVibration : Sensor
    {
        /// <summary>
        /// Int reading.
        /// </summary>
        public int CurrentVibration;
        public bool Enable = true;

        public SensorVibration()
        {
            Type = DeviceType.SensorVibration;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorVibration;
        }
    }

    /// <summary>
    /// 电压传感器
    /// </summary>
    [Serializable]
    public class SensorVoltage : Sensor
    {
        /// <summary>
        /// Int reading; voltage, current and power each have their own subclass and field.
        /// </summary>
        public int CurrentVoltage;
        public bool Enable = true;

        public SensorVoltage()
        {
            Type = DeviceType.SensorVoltage;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorVoltage;
        }
    }

    /// <summary>
    /// 电流传感器
    /// </summary>
    [Serializable]
    public class SensorCurrent : Sensor
    {
        /// <summary>
        /// The reading of the current sensor, held as an int.
        /// </summary>
        public int CurrentCurrent;
        public bool Enable = true;

        public SensorCurrent()
        {
            Type = DeviceType.SensorCurrent;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorCurrent;
        }
    }

    /// <summary>
    /// 功率传感器
    /// </summary>
    [Serializable]
    public class SensorPower : Sensor
    {
        /// <summary>
        /// Int reading.
        /// </summary>
        public int CurrentPower;
        public bool Enable = true;

        public SensorPower()
        {
            Type = DeviceType.SensorPower;
            DeviceTextID = R.MyInternationalizationString.Sensor;
            SensorTypeTestID = R.MyInternationalizationString.SensorPower;
        }
    }
}
