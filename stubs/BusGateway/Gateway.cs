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
				reply(notice.ToArray());
				return;
			}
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
			Array.Copy(Address.GetAddressBytes(), 0, b, 33, 4);
			Array.Copy(new byte[] { 127, 0, 0, 1 }, 0, b, 37, 4);
			Array.Copy(g.MacBytes, 2, b, 41, 6);
			Array.Copy(new byte[] { 255, 0, 0, 0 }, 0, b, 47, 4);
			return b;
		}

		/// <summary>ReadDeviceModulACK: random(2), name(20) at 2, then (type hi, type lo, channel count) per channel type.</summary>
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
				b[24 + 3 * i] = (byte)Math.Max(d.Loops.Count(l => l.RealType == types[i]), d.IsGateway && i == 0 ? 1 : 0);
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
			var s = Ensure(l, 13);
			return Bytes(s);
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
						Answer(d, f, ack, Bytes(s), reply);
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
					Answer(d, f, ack, new byte[] { p[0], p[1], (byte)(l != null && l.Level > 0 ? 1 : 0), 0 }, reply);
					break;
				case Command.SetSecurityByPass:
					if (p.Length < 3) return;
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
					Answer(d, f, Command.ControlMusicModel1ACK, Music(d, Encoding.ASCII.GetString(p).TrimEnd('\r', '\n', '\0')), reply);
					break;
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
				default:
					if (Log) Console.WriteLine("   (no handler for {0})", f.Command);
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

		/// <summary>Music module zone commands (*Z1ON, *Z1OFF, *Z1SRCn, *Z1VOLn, *Z1STATUS?); replies with the zone status line.</summary>
		byte[] Music(Device d, string cmd)
		{
			if (cmd.StartsWith("*Z1"))
			{
				string c = cmd.Substring(3);
				int n;
				if (c == "ON") d.MusicOn = true;
				else if (c == "OFF") d.MusicOn = false;
				else if (c.StartsWith("SRC") && int.TryParse(c.Substring(3), out n)) d.MusicSource = n;
				else if (c.StartsWith("VOL") && int.TryParse(c.Substring(3), out n)) d.MusicVolume = n;
			}
			string line = string.Format("#Z1,{0},SRC{1},VOL{2}\r\n", d.MusicOn ? "ON" : "OFF", d.MusicSource, d.MusicVolume);
			return Encoding.ASCII.GetBytes(line);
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

		/// <summary>Changes a channel from the gateway side (console, scene, timer) and reports it as the device would.</summary>
		public bool SetLevel(Device d, int loopID, int level, bool report = true)
		{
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
							Report(d, Command.ReadAnalogValueACK, AnalogValue(SensorDataType(l.RealType), l));
						else
							Report(d, Command.SetSingleLightACK, LightStatus(d, l));
						break;
				}
			}
			return true;
		}
	}
}
