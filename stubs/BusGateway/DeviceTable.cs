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
		/// dry contact / lock / motion status, security arm type, thermostat extension power.</summary>
		public int Level;
		/// <summary>Dry contact mode, curtain run time (s), motion sensitivity etc.</summary>
		public int Mode;
		/// <summary>Dimmer: lowest and highest output (%).</summary>
		public int Min;
		public int Max = 100;
		/// <summary>Full state block: HVAC (13 bytes as ReadACModeACK), floor heat module (14 bytes as ReadFoolHeatACK),
		/// fresh air (6 bytes: loop, switch, wind, pattern, enable1, enable2), thermostat host (53 bytes as ReadThermostatHostACK:
		/// host, power, mode, scene, humidity level, filter %, extension count ...; the readings from Values).</summary>
		public int[] State;
		/// <summary>Fresh air readings: in temp, out temp, humidity, PM2.5, TVOC, CO2. Thermostat: the host's indoor temp,
		/// humidity, CO2, TVOC, PM2.5, outdoor temp, humidity, PM2.5, then the extension's indoor temp, set temp, humidity,
		/// set humidity.</summary>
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
		/// <summary>Security area: the zones bypassed (SetSecurityByPass): zone number -> 1 bypassed, 0 not.</summary>
		public Dictionary<int, int> ByPass = new Dictionary<int, int>();
		/// <summary>Security area: its zones' state (console set): zone number -> 0 closed (at first), 1 open.</summary>
		public Dictionary<int, int> Zones = new Dictionary<int, int>();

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

	/// <summary>A list of songs on a music module's source (SD card, NAS).</summary>
	public class MusicList
	{
		public string Name;
		public List<MusicSong> Songs = new List<MusicSong>();
	}

	public class MusicSong
	{
		public string Name;
		public int Seconds = 180;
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
		/// <summary>Gateway network settings (SetGateway, UpdateGatewayIp) as dotted quads; null: the stand-in's own address,
		/// router 127.0.0.1, mask 255.0.0.0.</summary>
		public string IPAddress;
		public string RouteIPAddress;
		public string SubnetMask;
		public bool DHCP;
		/// <summary>Super gateway logic rules switched by SetSeries: sid (bytes 1-2) -> 1 on / 0 off.</summary>
		public Dictionary<int, int> LogicStates = new Dictionary<int, int>();
		/// <summary>Super gateway file system: path -> text.</summary>
		public Dictionary<string, string> Files = new Dictionary<string, string>();
		/// <summary>Music module zone.</summary>
		public bool MusicOn;
		public int MusicSource = 1;
		public int MusicVolume = 40;
		/// <summary>Music module: the song lists of each source (1 SD card, 2 NAS) and the list playing (index); the song
		/// (index), play state, play mode and position are kept in Track, PlaybackState, PlayModes and PositionMillis below.</summary>
		public Dictionary<int, List<MusicList>> Library = new Dictionary<int, List<MusicList>>();
		public int MusicListIndex;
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
		/// <summary>Smart panel (in Panels): its classes (large class, subclass, channel count); its channels' fields by
		/// "large,sub,channel" (field number -> bytes hex); its scene buttons' target entries by "channel,entry" (bytes hex).</summary>
		public List<int[]> Classes = new List<int[]>();
		public Dictionary<string, Dictionary<int, string>> Channels = new Dictionary<string, Dictionary<int, string>>();
		public Dictionary<string, string> ButtonKeys = new Dictionary<string, string>();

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
		/// <summary>Smart panels ("granite"): answered only by their address, so the installer's search does not list them.</summary>
		public List<Device> Panels = new List<Device>();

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
