// Stand-in for the bus gateway and its devices: answers the app's bus frames from the device table, keeps the
// state in memory and broadcasts state changes, over UDP on a loopback address (and over MQTT through Remote).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Shared;

namespace BusGateway
{
	public class Gateway
	{
		public DeviceTable Table;
		public IPAddress Address;
		public int Port;
		/// <summary>Where unsolicited status frames go: the app's socket (127.0.0.1:6000) plus every loopback sender seen.</summary>
		public List<IPEndPoint> AppEndPoints = new List<IPEndPoint>();
		/// <summary>Set by Remote: publishes a frame to the app over MQTT.</summary>
		public Action<byte[]> RemotePublish;
		/// <summary>Set by Remote: reports a sensor channel's new value to the cloud (the sensor history).</summary>
		public Action<Device, Loop> SensorChanged;
		/// <summary>Set by Remote: tells the cloud a door lock's alarm (its switch number 210-214) for the push.</summary>
		public Action<Device, int> DoorLockAlarm;
		public bool Log = true;

		/// <summary>UDP port of the remote-access server the installer registers the gateway with (SendRemoteInfoToServer,
		/// SeviceIP:9999); 0 = not served.</summary>
		public int ServerPort = 9999;
		/// <summary>Registrations the remote-access server took: MAC (hex) -> project, group, user.</summary>
		public Dictionary<string, string> ServerRegistrations = new Dictionary<string, string>();

		Socket socket;
		Socket serverSocket;
		readonly object stateLock = new object();
		readonly Dictionary<Device, FileAgent> fileAgents = new Dictionary<Device, FileAgent>();
		readonly Dictionary<Device, byte[]> sessionKeys = new Dictionary<Device, byte[]>();

		public Gateway(DeviceTable table, IPAddress address, int port, IPEndPoint app)
		{
			Table = table;
			Address = address;
			Port = port;
			AppEndPoints.Add(app);
		}

		public void Start()
		{
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			socket.Bind(new IPEndPoint(Address, Port));
			new Thread(() => ReceiveLoop(socket)) { IsBackground = true, Name = "BusGateway UDP" }.Start();
			if (ServerPort > 0)
			{
				serverSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				serverSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				serverSocket.Bind(new IPEndPoint(Address, ServerPort));
				new Thread(() => ReceiveLoop(serverSocket)) { IsBackground = true, Name = "BusGateway server UDP" }.Start();
			}
		}

		public void Stop()
		{
			var s = socket;
			var s2 = serverSocket;
			socket = null;
			serverSocket = null;
			try { s?.Close(); } catch { }
			try { s2?.Close(); } catch { }
		}

		void ReceiveLoop(Socket sock)
		{
			byte[] buffer = new byte[2048];
			while (socket != null)
			{
				EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
				int n;
				try { n = sock.ReceiveFrom(buffer, ref remote); }
				catch { if (socket == null) return; continue; }
				var from = (IPEndPoint)remote;
				if (!IPAddress.IsLoopback(from.Address)) continue;
				byte[] data = new byte[n];
				Array.Copy(buffer, data, n);
				lock (AppEndPoints)
				{
					if (!AppEndPoints.Any(e => e.Equals(from))) AppEndPoints.Add(from);
				}
				try { HandleUdp(data, reply => SendUdp(sock, reply, from)); }
				catch (Exception e) { Console.WriteLine("error: " + e.Message); }
			}
		}

		void SendUdp(Socket sock, byte[] frame, IPEndPoint to)
		{
			if (!IPAddress.IsLoopback(to.Address)) return;
			try { sock?.SendTo(frame, to); } catch { }
		}

		/// <summary>Sends a frame to every app we know of, by UDP and (when connected) MQTT.</summary>
		public void Broadcast(byte[] frame)
		{
			IPEndPoint[] list;
			lock (AppEndPoints) list = AppEndPoints.ToArray();
			string key = LocalKey();
			foreach (var e in list) SendUdp(socket, key == null ? frame : Aes(frame, key, true), e);
			RemotePublish?.Invoke(frame);
		}

		/// <summary>The local encryption key while the gateway has it on (SetGateWayLocalEncryption: enable byte, then 16 key
		/// characters), else null.</summary>
		string LocalKey()
		{
			string v = null;
			var g = Table.Devices.FirstOrDefault(d => d.Settings.TryGetValue("GateWayLocalEncryption", out v));
			byte[] b = g == null ? null : Hex(v);
			return b != null && b.Length >= 17 && b[0] == 1 ? Encoding.ASCII.GetString(b, 1, 16) : null;
		}

		static byte[] Aes(byte[] data, string key, bool encrypt)
		{
			using (var aes = System.Security.Cryptography.Aes.Create())
			{
				aes.Key = aes.IV = Encoding.UTF8.GetBytes(key);
				using (var t = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
					return t.TransformFinalBlock(data, 0, data.Length);
			}
		}

		/// <summary>A UDP datagram: with local encryption on, a clear frame gets "Locked", one the key does not open gets
		/// "Password error" (as Packet reads them), and the answers go encrypted.</summary>
		void HandleUdp(byte[] datagram, Action<byte[]> reply)
		{
			string key = LocalKey();
			if (key == null)
			{
				Handle(datagram, reply);
				return;
			}
			byte[] clear = null;
			bool isClear = datagram.Length >= 14 && Encoding.ASCII.GetString(datagram, 4, 10) == Frame.Header;
			if (!isClear)
				try { clear = Aes(datagram, key, false); } catch { }
			if (clear == null || clear.Length < 14 || Encoding.ASCII.GetString(clear, 4, 10) != Frame.Header)
			{
				var notice = new List<byte>(Address.GetAddressBytes());
				notice.AddRange(Encoding.ASCII.GetBytes(Frame.Header + (isClear ? "Locked" : "Password error")));
				if (Log) Console.WriteLine("-> {0} (a {1} datagram of {2} bytes)", isClear ? "Locked" : "Password error", isClear ? "clear" : "foreign-key", datagram.Length);
				reply(notice.ToArray());
				return;
			}
			if (Log) Console.WriteLine("   (decrypted {0} bytes with the local key; the answers go encrypted)", datagram.Length);
			Handle(clear, r => reply(Aes(r, key, true)));
		}

		/// <summary>Handles one datagram (UDP or MQTT); reply gets each answer frame.</summary>
		public void Handle(byte[] datagram, Action<byte[]> reply)
		{
			var f = Frame.Parse(datagram);
			if (f == null) return;
			lock (stateLock)
			{
				if (Log) Console.WriteLine("<- {0} {1}/{2} [{3}]", f.Command, f.TargetSubnet, f.TargetDevice, BitConverter.ToString(f.Payload));
				Dispatch(f, reply);
			}
		}

		byte[] Build(Device d, Command c, byte tSubnet, byte tDevice, byte[] data)
		{
			if (Log) Console.WriteLine("-> {0} from {1}/{2} [{3}]", c, d.SubnetID, d.DeviceID, BitConverter.ToString(data));
			return Frame.Build(Address, d.SubnetID, d.DeviceID, (int)d.Type, c, tSubnet, tDevice, data);
		}

		void Answer(Device d, Frame req, Command ack, byte[] data, Action<byte[]> reply)
		{
			reply(Build(d, ack, req.SourceSubnet, req.SourceDevice, data));
		}

		/// <summary>A device reports its own change to everyone (target FF/FF).</summary>
		void Report(Device d, Command c, byte[] data)
		{
			Broadcast(Build(d, c, 0xFF, 0xFF, data));
		}

		static bool Listed(byte[] p, Device d)
		{
			for (int i = 2; i + 1 < p.Length; i += 2)
				if (p[i] == d.SubnetID && p[i + 1] == d.DeviceID) return true;
			return false;
		}

		static byte[] Name20(string name)
		{
			byte[] b = new byte[20];
			byte[] s = Encoding.UTF8.GetBytes(name ?? "");
			Array.Copy(s, b, Math.Min(20, s.Length));
			return b;
		}

		void Dispatch(Frame f, Action<byte[]> reply)
		{
			bool toAll = f.TargetSubnet == 0xFF && f.TargetDevice == 0xFF;
			var p = f.Payload;
			var panel = toAll ? null : Table.Panels.Find(x => x.SubnetID == f.TargetSubnet && x.DeviceID == f.TargetDevice);
			if (panel != null)
			{
				PanelCommand(panel, f, p, reply);
				return;
			}
			if (f.Command == Command.ReadGateway && p.Length >= 2)
			{
				foreach (var g in Table.Devices.Where(d => d.IsGateway))
					if (toAll ? !Listed(p, g) : (g.SubnetID == f.TargetSubnet && g.DeviceID == f.TargetDevice))
						Answer(g, f, Command.ReadGatewayACK, GatewayInfo(g, p[0], p[1]), reply);
				return;
			}
			if (f.Command == Command.ReadDeviceModul && p.Length >= 2)
			{
				foreach (var d in Table.Devices)
					if (toAll ? (!d.IsGateway && d.Type != DeviceType.SonosMusic && !Listed(p, d)) : (d.SubnetID == f.TargetSubnet && d.DeviceID == f.TargetDevice))
						Answer(d, f, Command.ReadDeviceModulACK, ModuleInfo(d, p[0], p[1]), reply);
				return;
			}
			if (f.Command == Command.SendRemoteInfoToServer && f.TargetSubnet == 251 && f.TargetDevice == 251 && p.Length >= 56)
			{
				// The remote-access server: keeps project (0-19), group (20-39), user (40-47) by MAC (48-55); answers
				// 1 (accepted) and the user bytes, which the app matches against its request.
				string mac = BitConverter.ToString(p, 48, 8).Replace("-", "");
				ServerRegistrations[mac] = string.Join(",", new[] { 0, 20, 40 }.Select(i => Encoding.UTF8.GetString(p, i, i == 40 ? 8 : 20).TrimEnd('\0')));
				byte[] answer = new byte[9];
				answer[0] = 1;
				Array.Copy(p, 40, answer, 1, 8);
				var server = new Device { SubnetID = 251, DeviceID = 251, Type = DeviceType.UnKown };
				Answer(server, f, Command.SendRemoteInfoToServerACK, answer, reply);
				return;
			}
			var dev = Table.Find(f.TargetSubnet, f.TargetDevice);
			if (dev == null) return;
			DeviceCommand(dev, f, p, reply);
		}

		byte[] GatewayInfo(Device g, byte r0, byte r1)
		{
			int len = g.Type == DeviceType.OnePortMqttFR ? 97 : (g.Type == DeviceType.SuperWireless || g.Type == DeviceType.OnePortWirelessFR) ? 80 : 62;
			byte[] b = new byte[len];
			b[0] = r0;
			b[1] = r1;
			b[2] = (byte)((int)g.Type / 256);
			b[3] = (byte)((int)g.Type % 256);
			b[4] = (byte)Math.Max(1, g.Loops.Count);
			Array.Copy(g.MacBytes, 0, b, 5, 8);
			Array.Copy(Name20(g.Name), 0, b, 13, 20);
			Array.Copy(IPAddress.Parse(g.IPAddress ?? Address.ToString()).GetAddressBytes(), 0, b, 33, 4);
			Array.Copy(IPAddress.Parse(g.RouteIPAddress ?? "127.0.0.1").GetAddressBytes(), 0, b, 37, 4);
			Array.Copy(g.MacBytes, 2, b, 41, 6);
			Array.Copy(IPAddress.Parse(g.SubnetMask ?? "255.0.0.0").GetAddressBytes(), 0, b, 47, 4);
			b[51] = (byte)(g.DHCP ? 1 : 0);
			// What SetGateway wrote past the DHCP flag (wireless gateways: encryption, password, band, channel, Wi-Fi password).
			string v;
			if (g.Settings.TryGetValue("Gateway", out v)) { byte[] set = Hex(v); Array.Copy(set, 50, b, 52, Math.Min(set.Length - 50, len - 52)); }
			return b;
		}

		/// <summary>Keeps a gateway's network settings from 4-byte fields of a set command (IP, router, mask at the given
		/// offsets, DHCP flag) and logs the table row.</summary>
		void SetNetwork(Device g, byte[] p, int ip, int router, int mask, int dhcp)
		{
			g.IPAddress = new IPAddress(p.Skip(ip).Take(4).ToArray()).ToString();
			g.RouteIPAddress = new IPAddress(p.Skip(router).Take(4).ToArray()).ToString();
			g.SubnetMask = new IPAddress(p.Skip(mask).Take(4).ToArray()).ToString();
			g.DHCP = p[dhcp] != 0;
			if (Log) Console.WriteLine("   table: {0}/{1} \"{2}\" ip {3} router {4} mask {5} dhcp {6}", g.SubnetID, g.DeviceID, g.Name, g.IPAddress, g.RouteIPAddress, g.SubnetMask, g.DHCP);
		}

		/// <summary>ReadDeviceModulACK: random(2), name(20) at 2, then (type hi, type lo, channel count) per channel type; the count
		/// is the highest channel number of that type, as the app reads channels 1 to it (lights by number alone, whatever type).</summary>
		byte[] ModuleInfo(Device d, byte r0, byte r1)
		{
			var types = new List<DeviceType> { d.Type };
			foreach (var l in d.Loops)
				if (!types.Contains(l.RealType)) types.Add(l.RealType);
			byte[] b = new byte[22 + 3 * types.Count];
			b[0] = r0;
			b[1] = r1;
			Array.Copy(Name20(d.Name), 0, b, 2, 20);
			for (int i = 0; i < types.Count; i++)
			{
				b[22 + 3 * i] = (byte)((int)types[i] / 256);
				b[23 + 3 * i] = (byte)((int)types[i] % 256);
				b[24 + 3 * i] = (byte)Math.Max(d.Loops.Where(l => l.RealType == types[i]).Select(l => (int)l.LoopID).DefaultIfEmpty(0).Max(), d.IsGateway && i == 0 ? 1 : 0);
			}
			return b;
		}

		static bool IsLight(DeviceType t)
		{
			return t == DeviceType.LightDimming || t == DeviceType.LightSwitch || t == DeviceType.LightDALI || t == DeviceType.LightEnergySwitch
				|| t == DeviceType.LightMixDimming || t == DeviceType.LightMixSwitch || t == DeviceType.LightSwitchSocket || t == DeviceType.FanModule;
		}

		static int Clamp(DeviceType t, int level)
		{
			if (t == DeviceType.LightSwitch || t == DeviceType.LightMixSwitch || t == DeviceType.LightSwitchSocket || t == DeviceType.LightEnergySwitch)
				return level > 0 ? 100 : 0;
			return Math.Max(0, Math.Min(100, level));
		}

		static int[] Ensure(Loop l, int size)
		{
			if (l.State == null) l.State = new int[size];
			if (l.State.Length < size) { var s = new int[size]; Array.Copy(l.State, s, l.State.Length); l.State = s; }
			l.State[0] = l.LoopID;
			return l.State;
		}

		static byte[] Bytes(int[] a)
		{
			return a.Select(v => (byte)v).ToArray();
		}

		static void FloatBE(byte[] b, int at, float v)
		{
			byte[] f = BitConverter.GetBytes(v);
			if (BitConverter.IsLittleEndian) Array.Reverse(f);
			Array.Copy(f, 0, b, at, 4);
		}

		/// <summary>ReadDeviceLoopInfoACK: type(2), loop, name(20) at 3, then type-specific bytes from 23 (as CommonPage reads them).</summary>
		byte[] LoopInfo(Device d, Loop l)
		{
			var extra = new List<byte>();
			switch (l.RealType)
			{
				case DeviceType.LightDimming:
				case DeviceType.LightDALI:
					extra.AddRange(new byte[] { (byte)l.Min, (byte)l.Max, (byte)l.Level, l.LoopID });
					break;
				case DeviceType.LightMixDimming:
					extra.AddRange(new byte[] { (byte)l.Min, (byte)l.Max, (byte)l.Level, l.LoopID });
					break;
				case DeviceType.LightSwitch:
				case DeviceType.LightEnergySwitch:
				case DeviceType.LightMixSwitch:
				case DeviceType.FanModule:
					extra.AddRange(new byte[] { (byte)l.Level, l.LoopID });
					break;
				case DeviceType.CurtainModel:
					{
						// In hundredths of a second (CommonPage keeps tenths: the value / 10).
						int runTime = (l.Mode > 0 ? l.Mode : 30) * 100;
						extra.AddRange(new byte[] { (byte)(runTime / 256), (byte)(runTime % 256), (byte)l.Level });
						break;
					}
				case DeviceType.CurtainRoller:
					extra.AddRange(new byte[] { (byte)l.Level, 0 });
					break;
				case DeviceType.Thermostat:
					extra.AddRange(new byte[] { l.HostID, l.ExtensionID });
					break;
				case DeviceType.SecurityModule:
				case DeviceType.MusicPanel:
					extra.Add((byte)l.Level);
					break;
				case DeviceType.DryContact:
					extra.AddRange(new byte[] { (byte)l.Mode, (byte)l.Level });
					break;
				case DeviceType.SensorMobileDetection:
					// Enabled, sensitivity (Mode), current status (Level).
					extra.AddRange(new byte[] { 1, (byte)l.Mode, (byte)l.Level });
					break;
				case DeviceType.LogicModule:
					extra.AddRange(new byte[] { l.AreaID, l.AreaSceneID });
					break;
				case DeviceType.SensorTemperature:
					extra.Add(1);
					extra.AddRange(BitConverter.GetBytes((float)l.Level));
					break;
				case DeviceType.SensorHumidity:
					extra.AddRange(new byte[] { 1, (byte)(l.Level * 10 / 256), (byte)(l.Level * 10 % 256) });
					break;
				case DeviceType.SensorTVOC:
					extra.AddRange(new byte[] { 1, (byte)(l.Level * 100 / 256), (byte)(l.Level * 100 % 256) });
					break;
				case DeviceType.SensorPM25:
				case DeviceType.SensorCO2:
					extra.AddRange(new byte[] { 1, (byte)(l.Level / 256), (byte)(l.Level % 256) });
					break;
				case DeviceType.FoolHeat:
				case DeviceType.FoolHeatPanel:
					{
						int power = l.Keys.TryGetValue(20, out var pw) ? pw : (l.State != null ? l.State[1] % 2 : 0);
						extra.AddRange(new byte[] { (byte)power, 1, (byte)(l.Keys.TryGetValue(25, out var t) ? t : 22), 0, (byte)l.Level, (byte)l.Level });
						break;
					}
				case DeviceType.DoorLock:
					// A lock answers the name only (CommonPage takes a longer answer for a converter).
					break;
				case DeviceType.DoorLockConverter:
					extra.AddRange(new byte[] { 0, 0, l.LoopID });
					break;
				default:
					extra.AddRange(new byte[4]);
					break;
			}
			byte[] b = new byte[23 + extra.Count];
			b[0] = (byte)((int)l.RealType / 256);
			b[1] = (byte)((int)l.RealType % 256);
			b[2] = l.LoopID;
			// Floor heat modules carry the name in UTF-16 (as CommonPage reads it), the others in single bytes.
			byte[] name = l.RealType == DeviceType.FoolHeat ? Encoding.Unicode.GetBytes(l.Name ?? "") : Name20(l.Name);
			Array.Copy(name, 0, b, 3, Math.Min(20, name.Length));
			extra.CopyTo(b, 23);
			return b;
		}

		/// <summary>SetSingleLightACK / ReadLightSingleLoopBrightnessACK: loop, 0xF8, level, channel count, on/off bitmap.</summary>
		byte[] LightStatus(Device d, Loop l)
		{
			var b = new List<byte> { l.LoopID, 0xF8, (byte)l.Level, (byte)d.Loops.Count };
			b.AddRange(Bitmap(d));
			return b.ToArray();
		}

		static byte[] Bitmap(Device d)
		{
			int max = d.Loops.Count == 0 ? 0 : d.Loops.Max(x => x.LoopID);
			byte[] bits = new byte[(max + 7) / 8];
			foreach (var x in d.Loops)
				if (x.Level > 0 && x.LoopID > 0) bits[(x.LoopID - 1) / 8] |= (byte)(1 << ((x.LoopID - 1) % 8));
			return bits;
		}

		byte[] HvacState(Loop l)
		{
			return Bytes(Ensure(l, 13));
		}

		byte[] FreshAirState(Loop l)
		{
			var s = Ensure(l, 6);
			byte[] b = new byte[30];
			for (int i = 0; i < 6; i++) b[i] = (byte)s[i];
			var v = l.Values ?? new float[6];
			for (int i = 0; i < 6 && i < v.Length; i++) FloatBE(b, 6 + 4 * i, v[i]);
			return b;
		}

		byte[] FloorHeatPanelState(Loop l, int length)
		{
			byte[] b = new byte[length];
			b[0] = (byte)(l.LoopID - 1);
			b[1] = (byte)l.Level;
			b[2] = (byte)l.Keys.GetValueOrDefault(20);
			b[3] = (byte)l.Keys.GetValueOrDefault(21, 1);
			b[4] = (byte)l.Keys.GetValueOrDefault(25, 22);
			b[5] = (byte)l.Keys.GetValueOrDefault(26, 24);
			b[6] = (byte)l.Keys.GetValueOrDefault(27, 18);
			b[7] = (byte)l.Keys.GetValueOrDefault(28, 16);
			b[9] = (byte)l.Keys.GetValueOrDefault(24);
			b[length - 1] = l.LoopID;
			return b;
		}

		/// <summary>Sensor reading as ReadAnalogValueACK: data type, loop, value hi, value lo (temperature: sign bit, magnitude).</summary>
		static byte[] AnalogValue(byte dataType, Loop l)
		{
			int v = l.Level;
			if (l.RealType == DeviceType.SensorTemperature)
				return new byte[] { dataType, l.LoopID, (byte)(v < 0 ? 0x80 : 0), (byte)Math.Abs(v) };
			return new byte[] { dataType, l.LoopID, (byte)(v / 256), (byte)(v % 256) };
		}

		/// <summary>Sensor reading as ReadAnalogACK: type (2), loop, value kind, 0, value (4): a temperature as a float with its
		/// low byte first (kind 3), the others as a whole number, high byte first (kind 1), as CommonPage reads them.</summary>
		static byte[] AnalogReading(Loop l)
		{
			byte[] b = new byte[9];
			b[0] = (byte)((int)l.RealType / 256);
			b[1] = (byte)((int)l.RealType % 256);
			b[2] = l.LoopID;
			if (l.RealType == DeviceType.SensorTemperature)
			{
				b[3] = 3;
				byte[] f = BitConverter.GetBytes((float)l.Level);
				if (!BitConverter.IsLittleEndian) Array.Reverse(f);
				Array.Copy(f, 0, b, 5, 4);
			}
			else
			{
				b[3] = 1;
				for (int i = 0; i < 4; i++) b[5 + i] = (byte)(l.Level >> (24 - 8 * i));
			}
			return b;
		}

		/// <summary>Thermostat host readings (Values 0-7: indoor temperature, humidity, CO2, TVOC, PM2.5, outdoor temperature,
		/// humidity, PM2.5) into the host block: each a float, high byte first, from byte 21, and flagged in byte 20.</summary>
		static void ThermostatReadings(Loop l, int[] s)
		{
			byte[] b = new byte[4];
			for (int i = 0; i < 8 && l.Values != null && i < l.Values.Length; i++)
			{
				s[20] |= 1 << i;
				FloatBE(b, 0, l.Values[i]);
				for (int k = 0; k < 4; k++) s[21 + 4 * i + k] = b[k];
			}
		}

		/// <summary>Thermostat extension (ReadThermostatExtensionACK): extension, power (Level), 0x0F, then indoor temperature,
		/// set temperature, indoor humidity, set humidity (Values 8-11) as floats, high byte first.</summary>
		static byte[] ThermostatExtension(Loop l)
		{
			byte[] b = new byte[19];
			b[0] = l.ExtensionID;
			b[1] = (byte)l.Level;
			b[2] = 0x0F;
			for (int i = 0; i < 4; i++) FloatBE(b, 3 + 4 * i, l.Values != null && 8 + i < l.Values.Length ? l.Values[8 + i] : 0);
			return b;
		}

		static byte SensorDataType(DeviceType t)
		{
			switch (t)
			{
				case DeviceType.SensorTemperature: return 1;
				case DeviceType.SensorHumidity: return 5;
				case DeviceType.SensorCO2: return 7;
				case DeviceType.SensorPM25: return 9;
				case DeviceType.SensorTVOC: return 12;
				default: return 0;
			}
		}

		static string SettingName(Command c)
		{
			string n = c.ToString();
			if (n.StartsWith("Read")) return n.Substring(4);
			if (n.StartsWith("Set")) return n.Substring(3);
			return n;
		}

		static byte[] Hex(string s)
		{
			if (string.IsNullOrEmpty(s)) return new byte[0];
			return Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(2 * i, 2), 16)).ToArray();
		}

		void DeviceCommand(Device d, Frame f, byte[] p, Action<byte[]> reply)
		{
			Command ack = (Command)((int)f.Command + 1);
			Loop l;
			switch (f.Command)
			{
				case Command.ReadDeviceMac:
					Answer(d, f, ack, d.MacBytes, reply);
					break;
				case Command.ReadDeviceLoopInfo:
					if (p.Length < 3) return;
					l = d.Loops.Find(x => (int)x.RealType / 256 == p[0] && (p[0] == 1 || (int)x.RealType % 256 == p[1]) && x.LoopID == p[2]);
					if (l != null) Answer(d, f, ack, LoopInfo(d, l), reply);
					break;
				case Command.SetDeviceLoopInfo:
					if (p.Length < 23) return;
					l = d.FindLoop(p[2]);
					if (l == null) return;
					l.Name = Encoding.UTF8.GetString(p, 3, 20).TrimEnd('\0');
					// A dimmer's page writes its lowest and highest output after the name.
					if (p.Length >= 25 && (l.RealType == DeviceType.LightDimming || l.RealType == DeviceType.LightDALI || l.RealType == DeviceType.LightMixDimming))
					{
						l.Min = p[23];
						l.Max = p[24];
					}
					Answer(d, f, ack, p, reply);
					break;
				case Command.YIPanelName:
					// A module's (or panel's) own name, 20 bytes; ReadDeviceModul and ReadGateway answer with it.
					if (p.Length < 1) return;
					d.Name = Encoding.UTF8.GetString(p, 0, Math.Min(20, p.Length)).TrimEnd('\0');
					if (Log) Console.WriteLine("   {0}/{1} is now named \"{2}\"", d.SubnetID, d.DeviceID, d.Name);
					Answer(d, f, ack, new byte[] { 0xF8 }, reply);
					break;
				case Command.PositioningEquipment:
					// The module blinks to be found (the byte: for how many seconds); the last request is kept.
					d.Settings["PositioningEquipment"] = BitConverter.ToString(p).Replace("-", "");
					if (Log) Console.WriteLine("   {0}/{1} \"{2}\" blinks for {3} s", d.SubnetID, d.DeviceID, d.Name, p.Length > 0 ? p[0] : 0);
					Answer(d, f, ack, new byte[] { 0xF8 }, reply);
					break;
				case Command.UpLoadInfrared:
					{
						// IR module: a code goes to a slot (a channel's loop or the test slot) in two frames: the header
						// (slot, 0, type-1, code number high, low, byte count, 20 name bytes, AC flag), then the body
						// (slot, 1, code bytes). Longer bodies come in frames (0x19, frame number, bytes). Each is echoed.
						if (p.Length < 2) return;
						bool frame = p[0] == 0x19 && p.Length == 0x42;
						if (frame)
							d.Settings["InfraredFrame" + p[1]] = BitConverter.ToString(p, 2).Replace("-", "");
						else if (p[1] == 0 && p.Length >= 27)
						{
							d.Settings["Infrared" + p[0]] = BitConverter.ToString(p).Replace("-", "");
							d.Settings.Remove("InfraredCode" + p[0]);
						}
						else if (p[1] == 1)
							d.Settings["InfraredCode" + p[0]] = BitConverter.ToString(p, 2).Replace("-", "");
						if (Log && !frame && p[1] <= 1)
							Console.WriteLine("   {0}/{1} IR slot {2}: {3}", d.SubnetID, d.DeviceID, p[0], p[1] == 0 ? "code " + (p[3] * 256 + p[4]) + ", type " + (p[2] + 1) + ", " + p[5] + " bytes" : (p.Length - 2) + " code bytes");
						Answer(d, f, ack, new byte[] { p[0], p[1], 0xF8 }, reply);
						break;
					}
				case Command.DownloadInfrared:
					{
						// What a slot holds: slot, 0, type-1 (0xFF: empty), code number high, low, byte count, AC flag, then
						// the 20 name bytes of the header (CommonPage reads byte 2, the IR page bytes 7-26).
						if (p.Length < 2) return;
						string v;
						byte[] h = d.Settings.TryGetValue("Infrared" + p[0], out v) ? Hex(v) : null;
						byte[] b = new byte[27];
						b[0] = p[0];
						b[1] = p[1];
						b[2] = h == null ? (byte)0xFF : h[2];
						if (h != null)
						{
							Array.Copy(h, 3, b, 3, 3);
							b[6] = h[26];
							Array.Copy(h, 6, b, 7, 20);
						}
						Answer(d, f, ack, b, reply);
						break;
					}
				case Command.UpdataCurtainModelRunTime:
					{
						// Run time in tenths of a second for a relay channel: a curtain module drives each curtain with two
						// channels (loop n: channels 2n-1 and 2n); kept in whole seconds as the curtain's Mode.
						if (p.Length < 3 || (l = d.FindLoop(d.Type == DeviceType.CurtainModel ? (p[0] + 1) / 2 : p[0])) == null) return;
						l.Mode = (p[1] * 256 + p[2]) / 10;
						Answer(d, f, ack, new byte[] { p[0], p[1], p[2] }, reply);
						break;
					}
				case Command.SetSingleLight:
					if (p.Length < 2 || (l = d.FindLoop(p[0])) == null) return;
					l.Level = Clamp(l.RealType, p[1]);
					Answer(d, f, ack, LightStatus(d, l), reply);
					break;
				case Command.ReadLightSingleLoopBrightness:
					if (p.Length < 1 || (l = d.FindLoop(p[0])) == null) return;
					Answer(d, f, ack, LightStatus(d, l), reply);
					break;
				case Command.ReadLightEquipmentAllLoopBrightness:
					{
						int max = d.Loops.Count == 0 ? 0 : d.Loops.Max(x => x.LoopID);
						byte[] b = new byte[1 + max];
						b[0] = (byte)max;
						foreach (var x in d.Loops) b[x.LoopID] = (byte)x.Level;
						Answer(d, f, ack, b, reply);
						break;
					}
				case Command.UpdataCurtainModelStutas:
				case Command.ReadCurtainStatus:
					{
						// Curtain module: level = status (0 stop, 1 open, 2 close). Roller: level = percent open,
						// addressed as loop + 0x10 for the percentage.
						if (p.Length < 1) return;
						bool progress = p[0] > 0x10;
						l = d.FindLoop(progress ? p[0] - 0x10 : p[0]);
						if (l == null) return;
						bool set = f.Command == Command.UpdataCurtainModelStutas && p.Length >= 2;
						byte value;
						if (progress)
						{
							if (set) l.Level = Math.Min(100, (int)p[1]);
							value = (byte)l.Level;
						}
						else if (l.RealType == DeviceType.CurtainRoller)
						{
							if (set && p[1] == 1) l.Level = 100;
							if (set && p[1] == 2) l.Level = 0;
							value = set ? p[1] : (byte)(l.Level > 0 ? 1 : 2);
						}
						else
						{
							if (set) l.Level = p[1];
							value = (byte)l.Level;
						}
						Answer(d, f, ack, new byte[] { p[0], value }, reply);
						break;
					}
				case Command.SetACMode:
					{
						if (p.Length < 1) return;
						l = d.FindLoop(p[0]);
						if (l == null || l.RealType != DeviceType.HVAC && l.RealType != DeviceType.ACPanel && l.RealType != DeviceType.LongXiAC)
						{
							// IR AC hosts etc.: the code is passed on; acknowledge with the request's first bytes.
							Answer(d, f, ack, p, reply);
							return;
						}
						var s = Ensure(l, 13);
						for (int i = 1; i < 13 && i < p.Length; i++)
							if (i != 2) s[i] = p[i];
						Answer(d, f, ack, HvacState(l), reply);
						break;
					}
				case Command.ReadACMode:
					if (p.Length < 1 || (l = d.FindLoop(p[0])) == null) return;
					Answer(d, f, ack, HvacState(l), reply);
					break;
				case Command.InstructionPanelKey:
					{
						if (p.Length < 2) return;
						byte loopID = p.Length >= 3 ? p[2] : (byte)1;
						if ((l = d.FindLoop(loopID)) == null) return;
						l.Keys[p[0]] = p[1];
						Answer(d, f, ack, p.Length >= 3 ? new byte[] { p[0], p[1], loopID } : new byte[] { p[0], p[1] }, reply);
						break;
					}
				case Command.ReadInstructionPanelKey:
					{
						if (p.Length < 2) return;
						byte loopID = p.Length >= 3 ? p[2] : p[1];
						if ((l = d.FindLoop(loopID)) == null) return;
						int value;
						if (!l.Keys.TryGetValue(p[0], out value)) value = 0;
						Answer(d, f, ack, p.Length >= 3 ? new byte[] { p[0], (byte)value, loopID } : new byte[] { p[0], (byte)value }, reply);
						break;
					}
				case Command.ReadPanelTempType:
					// 0 = Celsius (the panel's unit, setting PanelTempType), else Fahrenheit.
					Answer(d, f, ack, new byte[] { d.Settings.TryGetValue("PanelTempType", out var unit) ? Hex(unit)[0] : (byte)0 }, reply);
					break;
				case Command.ReadPanleTemp:
					if (p.Length < 1 || (l = d.FindLoop(p[0])) == null) return;
					Answer(d, f, ack, new byte[] { p[0], (byte)l.Level }, reply);
					break;
				case Command.Read_Floor_Heat_State:
					if (p.Length < 1 || (l = d.FindLoop(p[0] + 1)) == null) return;
					Answer(d, f, ack, FloorHeatPanelState(l, 11), reply);
					break;
				case Command.SetFoolHeat:
				case Command.ReadFoolHeat:
					{
						if (p.Length < 1 || (l = d.FindLoop(p[0])) == null) return;
						var s = Ensure(l, 14);
						if (f.Command == Command.SetFoolHeat)
							for (int i = 1; i < 8 && i < p.Length; i++) s[i] = p[i];
						s[9] = l.Level;
						Answer(d, f, ack, Bytes(s), reply);
						break;
					}
				case Command.FreshAirControl:
				case Command.FreshAirRead:
					{
						if (p.Length < 1 || (l = d.FindLoop(p[0])) == null) return;
						var s = Ensure(l, 6);
						if (f.Command == Command.FreshAirControl)
							for (int i = 1; i < 4 && i < p.Length; i++) s[i] = p[i];
						Answer(d, f, ack, FreshAirState(l), reply);
						break;
					}
				case Command.ReadThermostatHost:
				case Command.SetThermostatHost:
					{
						if (p.Length < 1) return;
						l = d.Loops.Find(x => x.HostID == p[0]);
						if (l == null) return;
						var s = Ensure(l, 53);
						s[0] = l.HostID;
						if (f.Command == Command.SetThermostatHost)
							for (int i = 1; i < 7 && i < p.Length; i++) s[i] = p[i];
						ThermostatReadings(l, s);
						Answer(d, f, ack, Bytes(s), reply);
						break;
					}
				case Command.ReadThermostatExtension:
				case Command.SetThermostatExtension:
					{
						// Set: extension, power, set temperature (4), set humidity (4), floats high byte first.
						if (p.Length < 1 || (l = d.Loops.Find(x => x.ExtensionID == p[0])) == null) return;
						if (f.Command == Command.SetThermostatExtension && p.Length >= 10)
						{
							if (l.Values == null || l.Values.Length < 12) Array.Resize(ref l.Values, 12);
							l.Level = p[1];
							l.Values[9] = BitConverter.ToSingle(BitConverter.IsLittleEndian ? new[] { p[5], p[4], p[3], p[2] } : new[] { p[2], p[3], p[4], p[5] }, 0);
							l.Values[11] = BitConverter.ToSingle(BitConverter.IsLittleEndian ? new[] { p[9], p[8], p[7], p[6] } : new[] { p[6], p[7], p[8], p[9] }, 0);
						}
						Answer(d, f, ack, ThermostatExtension(l), reply);
						break;
					}
				case Command.ReadAnalogValue:
					if (p.Length < 2 || (l = d.FindLoop(p[1])) == null) return;
					if (p[0] == 10)
					{
						// Power (W) of a switched channel (socket): Values[0] while on.
						int w = l.Level > 0 && l.Values != null && l.Values.Length > 0 ? (int)l.Values[0] : 0;
						Answer(d, f, ack, new byte[] { 10, l.LoopID, (byte)(w / 256), (byte)(w % 256) }, reply);
						break;
					}
					Answer(d, f, ack, AnalogValue(p[0], l), reply);
					break;
				case Command.ReadAnalog:
					// Type (2), loop: the sensor answers its reading.
					if (p.Length < 3 || (l = d.FindLoop(p[2])) == null || SensorDataType(l.RealType) == 0) return;
					Answer(d, f, ack, AnalogReading(l), reply);
					break;
				case Command.ReadDryContactStatus:
					if (p.Length < 2 || (l = d.FindLoop(p[1])) == null) return;
					Answer(d, f, ack, new byte[] { p[0], p[1], (byte)l.Level }, reply);
					break;
				case Command.ReadDoorLockClock:
					if (p.Length < 1 || (l = d.FindLoop(p[0])) == null) return;
					Answer(d, f, ack, new byte[] { p[0], (byte)Math.Max(1, l.Mode) }, reply);
					break;
				case Command.CreatConnection:
					{
						// The lock opens a session: the echoed byte, then an 8-byte key for the next encrypted request.
						byte[] key = new byte[8];
						Random.Shared.NextBytes(key);
						sessionKeys[d] = key;
						byte[] b = new byte[9];
						b[0] = p.Length > 0 ? p[0] : (byte)1;
						key.CopyTo(b, 1);
						Answer(d, f, ack, b, reply);
						break;
					}
				case Command.SendEncryptionAfterConnected:
					{
						byte[] key;
						if (!sessionKeys.TryGetValue(d, out key) || p.Length < 3) return;
						sessionKeys.Remove(d);
						byte[] m = Security.Encryption(key, p);
						if ((l = d.FindLoop(m[2])) == null) return;
						byte[] r = DoorLockRequest(d, l, m);
						if (r != null) Answer(d, f, ack, Security.Encryption(key, r), reply);
						break;
					}
				case Command.ReadDoorLockStateAndAlarm:
					{
						// Record by index: loop, index, type, user, year, month, day, hour, minute, second; none past the end.
						if (p.Length < 2 || (l = d.FindLoop(p[0])) == null || p[1] >= l.Records.Count) return;
						var b = new List<byte> { p[0], p[1] };
						b.AddRange(Bytes(l.Records[l.Records.Count - 1 - p[1]]));
						Answer(d, f, ack, b.ToArray(), reply);
						break;
					}
				case Command.ReadDoorLockUseRemark:
					{
						if (p.Length < 3 || (l = d.FindLoop(p[0])) == null) return;
						string v;
						byte[] b = new byte[23];
						Array.Copy(p, b, 3);
						if (l.Remarks.TryGetValue(p[1] + "," + p[2], out v)) Array.Copy(Hex(v), 0, b, 3, 20);
						Answer(d, f, ack, b, reply);
						break;
					}
				case Command.SetDoorLockUseRemark:
					if (p.Length < 23 || (l = d.FindLoop(p[0])) == null) return;
					l.Remarks[p[1] + "," + p[2]] = BitConverter.ToString(p, 3, 20).Replace("-", "");
					Answer(d, f, ack, new byte[] { 0xF8 }, reply);
					break;
				case Command.ReadDoorLockSceneObj:
					{
						// Slot by address (loop, kind, method, user, index): the 12 bytes written, or the address and an empty slot.
						if (p.Length < 5 || (l = d.FindLoop(p[0])) == null) return;
						string v;
						byte[] b = new byte[12];
						Array.Copy(p, b, 5);
						if (l.Slots.TryGetValue(BitConverter.ToString(p, 0, 5), out v)) b = Hex(v);
						Answer(d, f, ack, b, reply);
						break;
					}
				case Command.SetDoorLockSceneObj:
					{
						if (p.Length < 12 || (l = d.FindLoop(p[0])) == null) return;
						string addr = BitConverter.ToString(p, 0, 4);
						if (p[4] == 0xFF)
							foreach (var k in l.Slots.Keys.Where(k => k.StartsWith(addr)).ToList()) l.Slots.Remove(k);
						else
							l.Slots[BitConverter.ToString(p, 0, 5)] = BitConverter.ToString(p, 0, 12).Replace("-", "");
						Answer(d, f, ack, new byte[] { 0xF8 }, reply);
						break;
					}
				case Command.SetArm:
					if (p.Length < 2 || (l = d.FindLoop(p[0])) == null) return;
					l.Level = p[1];
					Answer(d, f, ack, new byte[] { p[0], p[1] }, reply);
					break;
				case Command.ReadArm:
					if (p.Length < 1 || (l = d.FindLoop(p[0])) == null) return;
					Answer(d, f, ack, new byte[] { p[0], (byte)l.Level }, reply);
					break;
				case Command.ReadSecurityStatus:
					if (p.Length < 2) return;
					l = d.FindLoop(p[0]);
					Answer(d, f, ack, new byte[] { p[0], p[1], (byte)(l != null ? l.Zones.GetValueOrDefault(p[1]) : 0), (byte)(l != null ? l.ByPass.GetValueOrDefault(p[1]) : 0) }, reply);
					break;
				case Command.SetSecurityByPass:
					// Area (its loop), zone number, 1 bypassed / 0 not: kept by the area.
					if (p.Length < 3 || (l = d.FindLoop(p[0])) == null) return;
					l.ByPass[p[1]] = p[2];
					Answer(d, f, ack, p, reply);
					break;
				case Command.SetCommonSwitch:
					if (p.Length < 2) return;
					d.Switches[p[0]] = p[1];
					Answer(d, f, ack, new byte[] { p[0], p[1] }, reply);
					break;
				case Command.InfraredControl:
					if (p.Length < 3) return;
					if ((l = d.FindLoop(p[0])) != null) l.Level = p[2];
					Answer(d, f, ack, p, reply);
					break;
				case Command.SetScene:
					if (p.Length < 2) return;
					RunScene(d, p[0], p[1]);
					if (d.Loops.Any(x => IsLight(x.RealType)))
					{
						var b = new List<byte> { p[0], p[1], (byte)d.Loops.Count };
						b.AddRange(Bitmap(d));
						Answer(d, f, ack, b.ToArray(), reply);
					}
					else
					{
						Answer(d, f, ack, new byte[] { p[0], p[1] }, reply);
					}
					break;
				case Command.SetSeries:
				case Command.LogicstateControl:
					{
						// A logic rule (sid bytes 1-2) is switched on/off (SetSeries) or its state read: sid, state.
						if (p.Length < 2) return;
						int sid = p[0] * 256 + p[1];
						if (f.Command == Command.SetSeries && p.Length >= 3) d.LogicStates[sid] = p[2];
						Answer(d, f, ack, new byte[] { p[0], p[1], (byte)d.LogicStates.GetValueOrDefault(sid) }, reply);
						break;
					}
				case Command.ControlMusicModel:
					foreach (var line in Music(d, Encoding.ASCII.GetString(p).TrimEnd('\r', '\n', '\0')))
						Answer(d, f, Command.ControlMusicModel1ACK, line, reply);
					break;
				case Command.ControlMusicModel2:
					{
						bool play;
						var answer = MusicRead(d, Encoding.ASCII.GetString(p).TrimEnd('\r', '\n', '\0'), out play);
						if (answer != null)
							Answer(d, f, Command.ControlMusicModel2ACK, answer, reply);
						if (play)
							foreach (var line in Music(d, ""))
								Answer(d, f, Command.ControlMusicModel1ACK, line, reply);
						break;
					}
				case Command.SonosControl:
					{
						var answer = d.Type == DeviceType.SuperWireless ? Sonos.Handle(Table, d, Encoding.UTF8.GetString(p)) : null;
						if (answer != null)
							Answer(d, f, Command.SonosControlACK, Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None)), reply);
						break;
					}
				case Command.SuperGatewayAgent:
					{
						FileAgent agent;
						if (!fileAgents.TryGetValue(d, out agent))
							fileAgents[d] = agent = new FileAgent();
						agent.Send = (c, data) => Answer(d, f, c, data, reply);
						agent.Handle(d, p);
						break;
					}
				case Command.ReadGateWayModelInfo:
				case Command.ReadGatewayServerIP:
				case Command.ReadGateWayAdminInfo:
				case Command.ReadGateWayURL:
				case Command.ReadGateWayClientIDUsernamePassword:
				case Command.ReadGateWayAESEncryption:
				case Command.ReadGateWayTopic:
				case Command.ReadGateWayLocalEncryption:
					{
						string v;
						d.Settings.TryGetValue(SettingName(f.Command), out v);
						Answer(d, f, ack, Hex(v), reply);
						break;
					}
				case Command.SetGateWayModelInfo:
				case Command.SetGateWayAdminInfo:
				case Command.SetGateWayURL:
				case Command.SetGateWayClientIDUsernamePassword:
				case Command.SetGateWayAESEncryption:
				case Command.SetGateWayTopic:
				case Command.SetGateWayLocalEncryption:
					d.Settings[SettingName(f.Command)] = BitConverter.ToString(p).Replace("-", "");
					Answer(d, f, ack, new byte[] { 0xF8 }, reply);
					break;
				case Command.SetGateWayModelInternetInfo:
					// Main server IP, port, alternative IP, port (12 bytes, as ReadGatewayServerIP answers them); 0xF5 refuses.
					if (p.Length >= 12) d.Settings["GatewayServerIP"] = BitConverter.ToString(p, 0, 12).Replace("-", "");
					Answer(d, f, ack, new byte[] { (byte)(p.Length >= 12 ? 0xF8 : 0xF5) }, reply);
					break;
				case Command.SetGateway:
					// The block ReadGateway answered, less its 2 random bytes, with name (11), IP (31), router (35), mask (45) and
					// DHCP (49) as the installer set them.
					if (!d.IsGateway || p.Length < 50) return;
					d.Name = Encoding.UTF8.GetString(p, 11, 20).TrimEnd('\0');
					SetNetwork(d, p, 31, 35, 45, 49);
					d.Settings["Gateway"] = BitConverter.ToString(p).Replace("-", "");
					Answer(d, f, ack, new byte[] { 0xF8 }, reply);
					break;
				case Command.UpdateGatewayIp:
					// IP (0), router (4), IP MAC (8), port (14), mask (16), DHCP (20).
					if (!d.IsGateway || p.Length < 21) return;
					SetNetwork(d, p, 0, 4, 16, 20);
					Answer(d, f, ack, new byte[] { 0xF8 }, reply);
					break;
				case Command.SetDeviceSubnetID:
					// The device's MAC (8 bytes) and its new subnet ID: it answers from its old address, then moves.
					if (p.Length < 9 || !p.Take(8).SequenceEqual(d.MacBytes)) return;
					Answer(d, f, ack, new byte[] { 0xF8 }, reply);
					if (string.IsNullOrEmpty(d.MAC)) d.MAC = BitConverter.ToString(d.MacBytes).Replace("-", ".");
					d.SubnetID = p[8];
					if (Log) Console.WriteLine("   table: {0} \"{1}\" now {2}/{3}", d.MAC, d.Name, d.SubnetID, d.DeviceID);
					break;
				default:
					if (Log) Console.WriteLine("   (no handler for {0})", f.Command);
					break;
			}
		}

		/// <summary>A smart panel ("granite"): answers only when asked by its address (not in the installer's search). Its classes
		/// are (large class, subclass, channel count); a channel's fields are kept as YIPanelDeviceModify wrote them (bytes from 4,
		/// by field number at byte 3: 0 the name, else the channel's target, enable or icon) and read back by YIPanelDeviceInof;
		/// a 10-byte write with 0 at byte 4 clears the channel. WriteWirelessPanelButtonKey keeps a scene button's target entry
		/// (scene channel, entry number, ...).</summary>
		void PanelCommand(Device d, Frame f, byte[] p, Action<byte[]> reply)
		{
			Command ack = (Command)((int)f.Command + 1);
			switch (f.Command)
			{
				case Command.ReadDeviceModul:
					{
						// random(2), name(20), the panel's type and class count, then (large class, subclass, channel count) per class.
						if (p.Length < 2) return;
						var b = new List<byte> { p[0], p[1] };
						b.AddRange(Name20(d.Name));
						b.AddRange(new[] { (byte)((int)d.Type / 256), (byte)((int)d.Type % 256), (byte)d.Classes.Count });
						foreach (var c in d.Classes) b.AddRange(Bytes(c));
						Answer(d, f, ack, b.ToArray(), reply);
						break;
					}
				case Command.YIPanelDevice:
					{
						// large class, subclass, channel count, then the channels in use as a bitmap (bit 0 of byte 3 = channel 1).
						int[] c;
						if (p.Length < 2 || (c = d.Classes.Find(x => x[0] == p[0] && x[1] == p[1])) == null) return;
						byte[] b = new byte[3 + Math.Max(8, (c[2] + 7) / 8)];
						b[0] = p[0];
						b[1] = p[1];
						b[2] = (byte)c[2];
						foreach (var k in d.Channels.Keys.Select(k => k.Split(',').Select(int.Parse).ToArray()).Where(k => k[0] == p[0] && k[1] == p[1] && k[2] >= 1 && k[2] <= c[2]))
							b[3 + (k[2] - 1) / 8] |= (byte)(1 << ((k[2] - 1) % 8));
						Answer(d, f, ack, b, reply);
						break;
					}
				case Command.YIPanelDeviceInof:
					{
						// large class, subclass, channel, field, then the field's bytes (20 zero bytes when never written).
						if (p.Length < 4) return;
						Dictionary<int, string> fields;
						string v = null;
						if (d.Channels.TryGetValue(p[0] + "," + p[1] + "," + p[2], out fields)) fields.TryGetValue(p[3], out v);
						var b = new List<byte>(p.Take(4));
						b.AddRange(v == null ? new byte[20] : Hex(v));
						Answer(d, f, ack, b.ToArray(), reply);
						break;
					}
				case Command.YIPanelDeviceModify:
					{
						if (p.Length < 5) return;
						string key = p[0] + "," + p[1] + "," + p[2];
						Dictionary<int, string> fields;
						if (p.Length >= 10 && p[3] != 0 && p[4] == 0)
							d.Channels.Remove(key);
						else
						{
							if (!d.Channels.TryGetValue(key, out fields)) d.Channels[key] = fields = new Dictionary<int, string>();
							fields[p[3]] = BitConverter.ToString(p, 4).Replace("-", "");
						}
						if (Log) Console.WriteLine("   table: {0} channel {1} = {2}", d.Name, key, d.Channels.TryGetValue(key, out fields) ? Newtonsoft.Json.JsonConvert.SerializeObject(fields) : "(cleared)");
						Answer(d, f, ack, new byte[] { p[0], p[1], p[2], p[3], 0xF8 }, reply);
						break;
					}
				case Command.WriteWirelessPanelButtonKey:
					if (p.Length < 2) return;
					d.ButtonKeys[p[0] + "," + p[1]] = BitConverter.ToString(p).Replace("-", "");
					if (Log) Console.WriteLine("   table: {0} button {1},{2} = {3}", d.Name, p[0], p[1], d.ButtonKeys[p[0] + "," + p[1]]);
					Answer(d, f, ack, p, reply);
					break;
				default:
					// The rest (e.g. the panel's name) as for any module.
					DeviceCommand(d, f, p, reply);
					break;
			}
		}

		/// <summary>A decrypted door-lock request (0x1F, function, loop, ...): 0x52 reads the temporary password, 0x54 sets it,
		/// 0x56 opens (1) or closes (2) the lock; the answer has the result 0xF8 at byte 2 (the read: loop there).</summary>
		byte[] DoorLockRequest(Device d, Loop l, byte[] m)
		{
			if (m[0] != 0x1F) return null;
			switch (m[1])
			{
				case 0x52:
					{
						var b = new List<byte> { 0x1F, 0x52, l.LoopID };
						b.AddRange(Bytes(l.TempPassword ?? new int[10]));
						return b.ToArray();
					}
				case 0x54:
					if (m.Length < 13) return null;
					l.TempPassword = m.Skip(3).Take(10).Select(x => (int)x).ToArray();
					l.Records.Add(Record(6));
					return new byte[] { 0x1F, 0x54, 0xF8, l.LoopID };
				case 0x56:
					if (m.Length < 4) return null;
					l.Records.Add(Record(5));
					SetLevel(d, l.LoopID, m[3] == 1 ? 1 : 0);
					return new byte[] { 0x1F, 0x56, 0xF8, l.LoopID };
			}
			return null;
		}

		static int[] Record(int type)
		{
			var t = DateTime.Now;
			return new[] { type, 0, t.Year % 100, t.Month, t.Day, t.Hour, t.Minute, t.Second };
		}

		/// <summary>Music module commands: zone (*Z1ON, *Z1OFF, *Z1SRCn, *Z1VOLn with 0 loudest .. 79 silent, *Z1STATUS?) and the
		/// source's player (*S&lt;n&gt;PLAY, STOP, PLAYSTOP, NEXT, PREV, MODE+, UPDATELIST). Answers with the zone status line; a
		/// status read, a source command or a song played (cmd "") also get, for a source with song lists, the lines the app
		/// shows: DISPINFO (duration, position in tenths of a second, STATUS1 playing / STATUS2 not: the app reads 2 as not
		/// playing), DISPLINE1-4 (list number, list name, song number, song name) and DISPMODE (play mode 1 single, 2 single
		/// repeat, 3 in order, 4 list repeat).</summary>
		List<byte[]> Music(Device d, string cmd)
		{
			MusicAdvance(d);
			int n;
			if (cmd.StartsWith("*Z1"))
			{
				string c = cmd.Substring(3);
				if (c == "ON") d.MusicOn = true;
				else if (c == "OFF") { d.MusicOn = false; d.PlaybackState = 2; }
				else if (c.StartsWith("SRC") && int.TryParse(c.Substring(3), out n)) d.MusicSource = n;
				else if (c.StartsWith("VOL") && int.TryParse(c.Substring(3), out n)) d.MusicVolume = Math.Max(0, Math.Min(79, n));
			}
			else if (cmd.StartsWith("*S") && cmd.Length > 3 && int.TryParse(cmd.Substring(2, 1), out n))
			{
				string c = cmd.Substring(3);
				if (c != "UPDATELIST") d.MusicSource = n;
				var songs = MusicSongs(d);
				if (c == "PLAYSTOP") c = d.PlaybackState == 1 ? "PAUSE" : "PLAY";
				if (c == "PLAY" && songs.Count > 0) { d.MusicOn = true; d.PlaybackState = 1; }
				else if (c == "PAUSE") d.PlaybackState = 2;
				else if (c == "STOP") { d.PlaybackState = 2; d.PositionMillis = 0; }
				else if ((c == "NEXT" || c == "PREV") && songs.Count > 0)
				{
					d.Track = (d.Track + (c == "NEXT" ? 1 : songs.Count - 1)) % songs.Count;
					d.PositionMillis = 0;
				}
				else if (c == "MODE+") d.PlayModes = d.PlayModes % 4 + 1;
			}
			var lines = new List<byte[]> { Encoding.ASCII.GetBytes(string.Format("#Z1,{0},SRC{1},VOL{2}\r\n", d.MusicOn ? "ON" : "OFF", d.MusicSource, d.MusicVolume)) };
			List<MusicList> lists;
			if ((cmd.StartsWith("*Z1") && cmd != "*Z1STATUS?") || !d.Library.TryGetValue(d.MusicSource, out lists) || lists.Count == 0)
				return lines;
			var list = lists[d.MusicListIndex % lists.Count];
			var song = list.Songs.Count > 0 ? list.Songs[d.Track % list.Songs.Count] : null;
			string s = "#S" + d.MusicSource;
			lines.Add(Encoding.ASCII.GetBytes(string.Format("{0}DISPINFO,DUR{1},POS{2},STATUS{3}\r\n", s, (song?.Seconds ?? 0) * 10, d.PositionMillis / 100, d.PlaybackState == 1 ? 1 : 2)));
			lines.Add(MusicText(s + "DISPLINE1,", "L:" + (d.MusicListIndex % lists.Count + 1) + "/" + lists.Count));
			lines.Add(MusicText(s + "DISPLINE2,", list.Name));
			lines.Add(MusicText(s + "DISPLINE3,", "S:" + (song == null ? 0 : d.Track % list.Songs.Count + 1) + "/" + list.Songs.Count));
			lines.Add(MusicText(s + "DISPLINE4,", song?.Name ?? ""));
			lines.Add(Encoding.ASCII.GetBytes(string.Format("{0}DISPMODE,PLMODE{1}\r\n", s, d.PlayModes)));
			return lines;
		}

		/// <summary>Music module list reads (ControlMusicModel2): *Z01&lt;source&gt;LIST&lt;type 3&gt;&lt;list 3&gt;&lt;op&gt; answers the list's name,
		/// *Z01&lt;source&gt;SONG&lt;type 3&gt;&lt;list 3&gt;&lt;song 3&gt;&lt;op&gt; the song's name, and op 2 also plays that song. The answer repeats the
		/// request without its op, then '1' for the last list or song ('0' before it), ',', the text; none past the last.</summary>
		byte[] MusicRead(Device d, string cmd, out bool play)
		{
			play = false;
			List<MusicList> lists;
			int source, list, song = 0;
			if (cmd.Length < 16 || !cmd.StartsWith("*Z01") || !int.TryParse(cmd.Substring(4, 1), out source) || !d.Library.TryGetValue(source, out lists))
				return null;
			string kind = cmd.Substring(5, 4);
			string number = cmd.Substring(9, cmd.Length - 10);
			if (!int.TryParse(number.Substring(3, 3), out list) || list < 1 || list > lists.Count)
				return null;
			if (kind == "LIST")
				return MusicText("#" + cmd.Substring(1, cmd.Length - 2) + (list == lists.Count ? "1," : "0,"), lists[list - 1].Name);
			var songs = lists[list - 1].Songs;
			if (kind != "SONG" || number.Length < 9 || !int.TryParse(number.Substring(6, 3), out song) || song < 1 || song > songs.Count)
				return null;
			if (cmd.EndsWith("2"))
			{
				play = true;
				d.MusicOn = true;
				d.MusicSource = source;
				d.MusicListIndex = list - 1;
				d.Track = song - 1;
				d.PositionMillis = 0;
				d.PlaybackState = 1;
				d.PlayingSince = DateTime.Now;
			}
			return MusicText("#" + cmd.Substring(1, cmd.Length - 2) + (song == songs.Count ? "1," : "0,"), songs[song - 1].Name);
		}

		/// <summary>A music module text line: the head, 0x02, the text in UTF-16 big-endian, 00 03, CR LF.</summary>
		static byte[] MusicText(string head, string text)
		{
			var b = new List<byte>(Encoding.ASCII.GetBytes(head)) { 0x02 };
			b.AddRange(Encoding.BigEndianUnicode.GetBytes(text ?? ""));
			b.AddRange(new byte[] { 0x00, 0x03, 0x0D, 0x0A });
			return b.ToArray();
		}

		/// <summary>The songs of the list the music module plays on its source (none: an empty list).</summary>
		static List<MusicSong> MusicSongs(Device d)
		{
			List<MusicList> lists;
			return d.Library.TryGetValue(d.MusicSource, out lists) && lists.Count > 0 ? lists[d.MusicListIndex % lists.Count].Songs : new List<MusicSong>();
		}

		/// <summary>Moves the music module's position on by the time played since the last look; at a song's end it goes on by
		/// the play mode (single: stops; single repeat: again; in order: next, stops after the last; list repeat: next).</summary>
		static void MusicAdvance(Device d)
		{
			var now = DateTime.Now;
			var songs = MusicSongs(d);
			if (d.PlaybackState == 1 && songs.Count > 0)
			{
				d.PositionMillis += (int)(now - d.PlayingSince).TotalMilliseconds;
				while (d.PlaybackState == 1 && songs[d.Track % songs.Count].Seconds > 0 && d.PositionMillis >= songs[d.Track % songs.Count].Seconds * 1000)
				{
					d.PositionMillis -= songs[d.Track % songs.Count].Seconds * 1000;
					if (d.PlayModes == 2) continue;
					bool last = d.Track % songs.Count == songs.Count - 1;
					if (d.PlayModes == 1 || (d.PlayModes == 3 && last)) { d.PlaybackState = 2; d.PositionMillis = 0; }
					if (d.PlayModes != 1) d.Track = (d.Track + 1) % songs.Count;
				}
			}
			d.PlayingSince = now;
		}

		/// <summary>Runs a scene stored on a device: sets each target channel and lets each changed device report.</summary>
		void RunScene(Device d, byte area, byte scene)
		{
			var s = d.Scenes.Find(x => x.Area == area && x.Scene == scene);
			if (s == null) return;
			foreach (var a in s.Actions)
			{
				var target = a.SubnetID == 0 && a.DeviceID == 0 ? d : Table.Find(a.SubnetID, a.DeviceID);
				if (target == null) continue;
				SetLevel(target, a.LoopID, a.Level, target != d);
			}
		}

		/// <summary>Changes a security zone's state from the gateway side (console): 0 closed, 1 open; the module reports it
		/// as it answers ReadSecurityStatus.</summary>
		public bool SetZone(Device d, int area, int zone, int state)
		{
			var l = d.FindLoop(area);
			if (l == null || l.RealType != DeviceType.SecurityModule) return false;
			lock (stateLock)
			{
				l.Zones[zone] = state;
				Report(d, Command.ReadSecurityStatusACK, new byte[] { l.LoopID, (byte)zone, (byte)state, (byte)l.ByPass.GetValueOrDefault(zone) });
			}
			return true;
		}

		/// <summary>Changes a channel from the gateway side (console, scene, timer) and reports it as the device would.</summary>
		public bool SetLevel(Device d, int loopID, int level, bool report = true)
		{
			// A door lock's alarms (the switches 210-214 its alarm scenes target, DoorLockAlarmScene) go to the cloud's push.
			if (d.Type == DeviceType.DoorLock && loopID >= 210 && loopID <= 214)
			{
				if (level > 0) DoorLockAlarm?.Invoke(d, loopID);
				return true;
			}
			var l = d.FindLoop(loopID);
			if (l == null) return false;
			lock (stateLock)
			{
				l.Level = IsLight(l.RealType) ? Clamp(l.RealType, level) : level;
				if (!report) return true;
				switch (l.RealType)
				{
					case DeviceType.CurtainModel:
						Report(d, Command.UpdataCurtainModelStutasACK, new byte[] { l.LoopID, (byte)l.Level });
						break;
					case DeviceType.CurtainRoller:
						Report(d, Command.UpdataCurtainModelStutasACK, new byte[] { (byte)(l.LoopID + 0x10), (byte)l.Level });
						break;
					case DeviceType.DryContact:
					case DeviceType.SensorMobileDetection:
						Report(d, Command.BroadcastDryContactStatus, new byte[] { 1, l.LoopID, (byte)l.Level });
						break;
					case DeviceType.DoorLock:
					case DeviceType.DoorLockConverter:
						Report(d, Command.BroadcastDoorLockStateAndAlarm, new byte[] { l.LoopID, 0, (byte)l.Level });
						break;
					case DeviceType.SecurityModule:
						Report(d, Command.ReadArmACK, new byte[] { l.LoopID, (byte)l.Level });
						break;
					case DeviceType.ACPanel:
					case DeviceType.FoolHeatPanel:
						Report(d, Command.PanleBroadcastTemp, new byte[] { l.LoopID, (byte)l.Level });
						break;
					case DeviceType.HVAC:
						Ensure(l, 13)[2] = l.Level;
						Report(d, Command.ReadACModeACK, HvacState(l));
						break;
					default:
						if (SensorDataType(l.RealType) != 0)
						{
							// A sensor tells its new value on the bus both ways the app reads it, and to the cloud.
							Report(d, Command.ReadAnalogValueACK, AnalogValue(SensorDataType(l.RealType), l));
							Report(d, Command.ReadAnalogACK, AnalogReading(l));
							SensorChanged?.Invoke(d, l);
						}
						else
							Report(d, Command.SetSingleLightACK, LightStatus(d, l));
						break;
				}
			}
			return true;
		}
	}
}
