// Stand-in for the bus gateway: the table of devices behind it (read from devices.json) and their state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Shared;

namespace BusGateway
{
	/// <summary>One channel of a device. Which fields matter depends on the channel type.</summary>
	public class Loop
	{
		public byte LoopID;
		public string Name;
		/// <summary>Channel type; the device's type when not given.</summary>
		[JsonConverter(typeof(StringEnumConverter))]
		public DeviceType? Type;
		/// <summary>Brightness 0-100, switch, curtain status (0 stop, 1 open, 2 close), roller percent, sensor value,
		/// dry contact / lock status, security arm type.</summary>
		public int Level;
		/// <summary>Dry contact mode, curtain run time (s) etc.</summary>
		public int Mode;
		/// <summary>Dimmer: lowest and highest output (%).</summary>
		public int Min;
		public int Max = 100;
		/// <summary>Full state block: HVAC (13 bytes as ReadACModeACK), floor heat module (14 bytes as ReadFoolHeatACK),
		/// fresh air (6 bytes: loop, switch, wind, pattern, enable1, enable2), thermostat host (53 bytes).</summary>
		public int[] State;
		/// <summary>Fresh air readings: in temp, out temp, humidity, PM2.5, TVOC, CO2.</summary>
		public float[] Values;
		/// <summary>Panel keys (InstructionPanelKey): key number -> value.</summary>
		public Dictionary<int, int> Keys = new Dictionary<int, int>();
		public byte HostID;
		public byte ExtensionID;
		public byte AreaID;
		public byte AreaSceneID;
		/// <summary>Door lock: user remarks by "kind,number" (1 fingerprint, 2 password, 3 card) as 20 bytes hex; scene slots
		/// (SetDoorLockSceneObj) by their 5-byte address in hex; event records (type, user, year, month, day, hour, minute,
		/// second); temporary password (enable, uses, valid time low, high, six digits).</summary>
		public Dictionary<string, string> Remarks = new Dictionary<string, string>();
		public Dictionary<string, string> Slots = new Dictionary<string, string>();
		public List<int[]> Records = new List<int[]>();
		public int[] TempPassword;

		[JsonIgnore]
		public DeviceType RealType;
	}

	/// <summary>One action of a scene: set a channel of some device to a level.</summary>
	public class SceneAction
	{
		public byte SubnetID;
		public byte DeviceID;
		public byte LoopID;
		public int Level;
	}

	public class SceneDef
	{
		public byte Area;
		public byte Scene;
		public string Name;
		public List<SceneAction> Actions = new List<SceneAction>();
	}

	/// <summary>One bus device (module or gateway).</summary>
	public class Device
	{
		public byte SubnetID;
		public byte DeviceID;
		public string Name;
		[JsonConverter(typeof(StringEnumConverter))]
		public DeviceType Type;
		/// <summary>8-byte MAC as "xx.xx.xx.xx.xx.xx.xx.xx" (gateways); other devices derive one from their address.</summary>
		public string MAC;
		public List<Loop> Loops = new List<Loop>();
		public List<SceneDef> Scenes = new List<SceneDef>();
		/// <summary>SetCommonSwitch states: switch number -> value.</summary>
		public Dictionary<int, int> Switches = new Dictionary<int, int>();
		/// <summary>Gateway settings kept as the bytes the Set command wrote (hex), by setting name (e.g. GateWayModelInfo).</summary>
		public Dictionary<string, string> Settings = new Dictionary<string, string>();
		/// <summary>Super gateway logic rules switched by SetSeries: sid (bytes 1-2) -> 1 on / 0 off.</summary>
		public Dictionary<int, int> LogicStates = new Dictionary<int, int>();
		/// <summary>Super gateway file system: path -> text.</summary>
		public Dictionary<string, string> Files = new Dictionary<string, string>();
		/// <summary>Music module zone.</summary>
		public bool MusicOn;
		public int MusicSource = 1;
		public int MusicVolume = 40;
		/// <summary>Sonos player (volume in MusicVolume): its uid (first 8 hex digits of its sids), the uid of the player
		/// whose group it joined (null: its own), play state (1 playing, 2 paused), play mode, mute, queue, track and position
		/// (at PlayingSince).</summary>
		public string SonosUid;
		public string Coordinator;
		public int PlaybackState = 2;
		public int PlayModes = 3;
		public bool Muted;
		public List<SonosTrack> Queue = new List<SonosTrack>();
		public int Track;
		public int PositionMillis;
		[JsonIgnore]
		public DateTime PlayingSince = DateTime.Now;

		public bool IsGateway
		{
			get
			{
				return Type == DeviceType.OnePortBus || Type == DeviceType.OnePortBusMqtt || Type == DeviceType.OnePortMqttFR
					|| Type == DeviceType.OnePortWirelessFR || Type == DeviceType.RCU || Type == DeviceType.SuperWireless
					|| Type == DeviceType.MusicModel || Type == DeviceType.MusicA31;
			}
		}

		public byte[] MacBytes
		{
			get
			{
				if (string.IsNullOrEmpty(MAC))
					return new byte[] { 0x48, 0x44, 0x4C, 0x00, 0x00, 0x00, SubnetID, DeviceID };
				return MAC.Split('.', ':').Select(s => Convert.ToByte(s, 16)).ToArray();
			}
		}

		public Loop FindLoop(int loopID)
		{
			return Loops.Find(l => l.LoopID == loopID);
		}
	}

	public class DeviceTable
	{
		public List<Device> Devices = new List<Device>();

		public static DeviceTable Load(string path)
		{
			var table = JsonConvert.DeserializeObject<DeviceTable>(File.ReadAllText(path));
			foreach (var d in table.Devices)
				foreach (var l in d.Loops)
					l.RealType = l.Type ?? d.Type;
			return table;
		}

		public Device Find(byte subnetID, byte deviceID)
		{
			return Devices.Find(d => d.SubnetID == subnetID && d.DeviceID == deviceID);
		}
	}
}
