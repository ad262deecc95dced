/*
 * Extends LightSwitch with byte readings for voltage, current, power and energy, each limited to
 * 0–255, and sets its own device type and text ID on creation.
 */
using System;
using Shared.SimpleControl;
namespace Shared
{
	/// <summary>
	/// 智能电能路灯开关信息
	/// </summary>
    [Serializable]
    public class LightEnergySwitch : LightSwitch
	{
        public byte Voltage;
        public byte ElectricCurrent;
		public byte Power;
		public byte ElectricEnergy;

		public LightEnergySwitch()
            {
                Type = DeviceType.LightEnergySwitch;
                DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.ElectricalControl;
            }
	}
}
