using System;
using Newtonsoft.Json;

namespace Shared
{
	/// <summary>
	/// Capillary air-conditioning thermostat: a host (HostID, modes, scenes, air values) with
	/// extensions (ExtensionID, room setpoints). Measured and set values arrive on the bus as
	/// 4-byte floats, most significant byte first (Values1 .. Values4; ThermostatExtensionPage
	/// writes the setpoint the same way).
	/// </summary>
	[Serializable]
	public class Thermostat : Common
	{
		public byte HostID;
		public byte ExtensionID;
		public byte Power;
		/// <summary>Cooling 1, Heating 2, Aeration 3, Dehumidification 4, HeatingAndDehumidification 5.</summary>
		public int CurrentMode;
		/// <summary>atHome 1, awayHome 2, sleep 3.</summary>
		public int CurrentScene;
		public byte HumidityLevel;
		public byte StrainerState;
		public byte ExtensionCount;
		public int FaultInformation1;
		public byte AnalogActivationByte;
		public byte AnalogActivationByte2;

		public byte Indoor_Temperature_Values1, Indoor_Temperature_Values2, Indoor_Temperature_Values3, Indoor_Temperature_Values4;
		public byte Setting_Temperature_Values1, Setting_Temperature_Values2, Setting_Temperature_Values3, Setting_Temperature_Values4;
		public byte Indoor_Humidity_Values1, Indoor_Humidity_Values2, Indoor_Humidity_Values3, Indoor_Humidity_Values4;
		public byte Setting_Humidity_Values1, Setting_Humidity_Values2, Setting_Humidity_Values3, Setting_Humidity_Values4;
		public byte Indoor_CO2_Values1, Indoor_CO2_Values2, Indoor_CO2_Values3, Indoor_CO2_Values4;
		public byte Indoor_TVOC_Values1, Indoor_TVOC_Values2, Indoor_TVOC_Values3, Indoor_TVOC_Values4;
		public byte Indoor_PM25_Values1, Indoor_PM25_Values2, Indoor_PM25_Values3, Indoor_PM25_Values4;
		public byte Outdoor_Temperature_Values1, Outdoor_Temperature_Values2, Outdoor_Temperature_Values3, Outdoor_Temperature_Values4;
		public byte Outdoor_Humidity_Values1, Outdoor_Humidity_Values2, Outdoor_Humidity_Values3, Outdoor_Humidity_Values4;
		public byte Outdoor_PM25_Values1, Outdoor_PM25_Values2, Outdoor_PM25_Values3, Outdoor_PM25_Values4;

		public Thermostat()
		{
			Type = DeviceType.Thermostat;
		}

		static float ToFloat(byte b1, byte b2, byte b3, byte b4)
		{
			var bytes = BitConverter.IsLittleEndian ? new byte[] { b4, b3, b2, b1 } : new byte[] { b1, b2, b3, b4 };
			return BitConverter.ToSingle(bytes, 0);
		}

		[JsonIgnore]
		public float Indoor_Temperature_Values { get { return ToFloat(Indoor_Temperature_Values1, Indoor_Temperature_Values2, Indoor_Temperature_Values3, Indoor_Temperature_Values4); } }
		[JsonIgnore]
		public float Setting_Temperature_Values { get { return ToFloat(Setting_Temperature_Values1, Setting_Temperature_Values2, Setting_Temperature_Values3, Setting_Temperature_Values4); } }
		[JsonIgnore]
		public float Indoor_Humidity_Values { get { return ToFloat(Indoor_Humidity_Values1, Indoor_Humidity_Values2, Indoor_Humidity_Values3, Indoor_Humidity_Values4); } }
		[JsonIgnore]
		public float Indoor_CO2_Values { get { return ToFloat(Indoor_CO2_Values1, Indoor_CO2_Values2, Indoor_CO2_Values3, Indoor_CO2_Values4); } }
		[JsonIgnore]
		public float Indoor_TVOC_Values { get { return ToFloat(Indoor_TVOC_Values1, Indoor_TVOC_Values2, Indoor_TVOC_Values3, Indoor_TVOC_Values4); } }
		[JsonIgnore]
		public float Indoor_PM25_Values { get { return ToFloat(Indoor_PM25_Values1, Indoor_PM25_Values2, Indoor_PM25_Values3, Indoor_PM25_Values4); } }

		/// <summary>Tag of the mode icon on ThermostatHostPage.</summary>
		[JsonIgnore]
		public string CurrentModeString
		{
			get
			{
				switch (CurrentMode)
				{
					case 1: return "Cooling";
					case 2: return "Heating";
					case 3: return "Aeration";
					case 4: return "Dehumidification";
					case 5: return "HeatingAndDehumidification";
					default: return string.Empty;
				}
			}
		}

		/// <summary>Tag of the scene icon on ThermostatHostPage.</summary>
		[JsonIgnore]
		public string CurrentSceneString
		{
			get
			{
				switch (CurrentScene)
				{
					case 1: return "atHome";
					case 2: return "awayHome";
					case 3: return "sleep";
					default: return string.Empty;
				}
			}
		}

		/// <summary>
		/// Writes power, mode and scene to the host and waits for SetThermostatHostACK (which
		/// CommonPage applies like ReadThermostatHostACK). Blocks; the pages call it off the UI thread.
		/// </summary>
		public byte[] SetHost()
		{
			return Control.ControlBytesSendHasReturn(Command.SetThermostatHost, SubnetID, DeviceID,
				new byte[] { HostID, Power, (byte)CurrentMode, (byte)CurrentScene });
		}

		/// <summary>
		/// Writes power and the set temperature and humidity of this extension and waits for
		/// SetThermostatExtensionACK. Blocks; the pages call it off the UI thread.
		/// </summary>
		public byte[] SetExtension()
		{
			return Control.ControlBytesSendHasReturn(Command.SetThermostatExtension, SubnetID, DeviceID,
				new byte[] { ExtensionID, Power,
					Setting_Temperature_Values1, Setting_Temperature_Values2, Setting_Temperature_Values3, Setting_Temperature_Values4,
					Setting_Humidity_Values1, Setting_Humidity_Values2, Setting_Humidity_Values3, Setting_Humidity_Values4 });
		}
	}
}
