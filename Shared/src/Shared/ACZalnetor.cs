using System;
using System.Collections.Generic;

namespace Shared
{
	/// <summary>
	/// Central air-conditioning controller (one per home, Room.ACZalnetorHost) with its indoor
	/// units. Scene and work mode are set with SetCommonSwitch {1, scene} / {3, mode}; the energy
	/// values come from ReadAnalogACK.
	/// </summary>
	[Serializable]
	public class ACZalnetor : Common
	{
		public byte Power;
		/// <summary>0 at home, above 0 away.</summary>
		public byte ScenesMode;
		/// <summary>0 cooling, 1 heating, 2 fan.</summary>
		public byte WorkMode;
		/// <summary>kWh today.</summary>
		public float DailyPowerConsumption;
		/// <summary>kWh this month.</summary>
		public float MonthlyPowerConsumption;
		/// <summary>kW now.</summary>
		public float CurrentPower;
		public List<ACZalnetorLoop> mACZalnetorLoopList = new List<ACZalnetorLoop>();

		public ACZalnetor()
		{
			Type = DeviceType.ACZalnetor;
		}
	}

	/// <summary>
	/// One indoor unit of the controller. Its state is read with ReadACMode {loop} and written
	/// with SetACMode, whose payload is the AC state record (see GetACSendBytes).
	/// </summary>
	[Serializable]
	public class ACZalnetorLoop : AC
	{
		public byte IndoorHumidity;

		public ACZalnetorLoop()
		{
			Type = DeviceType.ACZalnetor;
		}

		/// <summary>
		/// The SetACMode payload, laid out as ReadACModeACK reads it back: loop, temperature unit,
		/// indoor temperature, cooling / heating / auto / dehumidify setpoints, real mode and fan,
		/// power, set mode, set fan speed, set temperature, humidity. The setpoint of the current
		/// mode takes SetTemperature first.
		/// </summary>
		public byte[] GetACSendBytes()
		{
			switch (SetMode)
			{
				case (byte)ACMode.Refrigeration:
				case (byte)ACMode.Ventilation:
					CoolTemperature = SetTemperature;
					break;
				case (byte)ACMode.Heating:
					HeatTemperature = SetTemperature;
					break;
				case (byte)ACMode.Automatic:
					AutoTemperature = SetTemperature;
					break;
				case (byte)ACMode.Dehumidify:
					ChuShiTemperature = SetTemperature;
					break;
			}
			return new byte[] {
				LoopID, TemperatureMode, IndoorTemperature,
				CoolTemperature, HeatTemperature, AutoTemperature, ChuShiTemperature,
				RealModeAndFanSpeed, Power, SetMode, SetFanSpeed, SetTemperature, IndoorHumidity
			};
		}
	}
}
