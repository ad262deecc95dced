namespace Shared
{
	/// <summary>
	/// How many times Control resends a frame after the first send (Control.Send sets
	/// Packet.HaveSendCount = 3 - count; each resend raises it until it reaches 3).
	/// </summary>
	public enum SendCount
	{
		Zero = 0,
		One = 1,
		Three = 3,
	}

	/// <summary>
	/// Curtain state byte as sent with UpdataCurtainModelStutas and read back from the ACK:
	/// 0 stop, 1 open, 2 close. Pause is the stop byte too (SystemCurtainModel sends it for Stop).
	/// </summary>
	public enum CurtainStatus : byte
	{
		Stop = 0,
		Pause = 0,
		Open = 1,
		Close = 2,
		Init = 3,
	}

	/// <summary>
	/// Infrared device kind, the zero-based type byte of the IR controller (DownloadInfraredACK
	/// byte 2 = type code - 1: 3 set-top box, 5 TV); 0xFF is an empty slot.
	/// </summary>
	public enum InfraredType : byte
	{
		STB = 2,
		TV = 4,
		NULL = 0xFF,
	}

	/// <summary>
	/// AC mode byte (SetMode): the setpoint read for mode 0 is the cooling one, 1 heating,
	/// 3 auto, 4 dehumidify (CommonPage, InstructionPanelKey replies).
	/// </summary>
	public enum ACMode : byte
	{
		Refrigeration = 0,
		Heating = 1,
		Ventilation = 2,
		Automatic = 3,
		Dehumidify = 4,
	}

	/// <summary>The same AC mode byte under the names the scene code uses.</summary>
	public enum ACPanelMode : byte
	{
		Cool = 0,
		Hot = 1,
		Floa = 2,
		Auto = 3,
		Dry = 4,
	}

	/// <summary>AC fan speed byte: 3 low, 2 middle, 1 high (UserLongXiACPage), 0 auto.</summary>
	public enum FanSpeedType : byte
	{
		Auto = 0,
		High = 1,
		Mute = 2,
		Low = 3,
	}

	/// <summary>AC temperature unit byte (TemperatureMode 1 = Fahrenheit).</summary>
	public enum TemperatureModeType : byte
	{
		Celsius = 0,
		Fahrenheit = 1,
	}

	/// <summary>Door-lock alarm kinds; 0 means none (DoorLockAlarmSceneTargets).</summary>
	public enum AlarmType
	{
		HIJACK_ALARM = 1,
		DOOR_OPEN_ALARM = 2,
		LOW_VOLATE_ALARM = 3,
		PIN_INCORRECT_ALARM = 4,
		KEY_UNLOCK_ALARM = 5,
		VIBRATION_ALARM = 6,
	}

	/// <summary>Sensor models a room's sensor list distinguishes.</summary>
	public enum ModelType
	{
		TVOC,
		TS01,
		PM25,
	}

	/// <summary>What the app's link to the home is (colour of UserMiddle.LinkStatusTip).</summary>
	public enum AppLinkStatus
	{
		WiFi,
		WiFiUnlink,
		WiFiOffline,
		CloudLink,
		CloudUnlink,
		CloudOffline,
	}

	/// <summary>Kind of a schedule timer.</summary>
	public enum TimerType
	{
		Week,
	}

	/// <summary>Period of a sensor history query.</summary>
	public enum QueryType
	{
		NowYear,
		NowMonth,
		NowDay,
		LatelySevenDay,
	}

	/// <summary>Kind of a panel module.</summary>
	public enum ModuleType
	{
		UnKown,
		YIPanel,
	}

	/// <summary>App update kind from the update info: none, optional, forced.</summary>
	public enum UpdateVersionType
	{
		None,
		Option,
		Force,
		Auto,
	}
}
