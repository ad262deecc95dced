extern alias BusGatewayStandIn;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ON;
using Shared;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone;
using Xunit;
using GW = BusGatewayStandIn::BusGateway;

namespace Tests
{
	/// <summary>Starts the bus gateway stand-in (stubs/BusGateway) on 127.0.0.2:6000 in this process, with its device
	/// table, and the app's own bus socket on port 6000 beside it.</summary>
	public class BusGatewayFixture : IDisposable
	{
		public GW.Gateway Gateway;
		static bool receiveHooked;

		public BusGatewayFixture()
		{
			var table = GW.DeviceTable.Load(Path.Combine(AppContext.BaseDirectory, "devices.json"));
			Gateway = new GW.Gateway(table, IPAddress.Parse("127.0.0.2"), 6000, new IPEndPoint(IPAddress.Loopback, 6000)) { Log = false };
			Gateway.Start();
			BusSocket.Start(6000);
			Assert.True(BusSocket.IsRunning);
			if (!receiveHooked)
			{
				receiveHooked = true;
				CommonPage.InitReceiveEvent();
			}
		}

		public void Dispose()
		{
			BusSocket.Stop();
			Gateway.Stop();
		}
	}

	/// <summary>One test per device job: the app's Control sends the frame to the gateway stand-in and gets the device's
	/// answer; the stand-in's state shows the change. In the "Cloud" collection: it runs alone (the bus statics are shared)
	/// and the remote test uses the cloud stand-in.</summary>
	[Collection("Cloud")]
	public class BusTests : IClassFixture<BusGatewayFixture>
	{
		readonly BusGatewayFixture bus;
		readonly CloudFixture cloud;

		public BusTests(BusGatewayFixture bus, CloudFixture cloud)
		{
			this.bus = bus;
			this.cloud = cloud;
			CommonPage.IsRemote = false;
			Control.IsCanLocal = true;
		}

		int Level(byte subnet, byte device, int loop)
		{
			return bus.Gateway.Table.Find(subnet, device).FindLoop(loop).Level;
		}

		static byte[] Send(Command command, byte subnet, byte device, params byte[] data)
		{
			return Control.ControlBytesSendHasReturn(command, subnet, device, data);
		}

		static void WaitFor(Func<bool> condition)
		{
			for (int i = 0; i < 50 && !condition(); i++) Thread.Sleep(100);
		}

		[Fact] // job 32
		public void Installer_SearchFindsTheGatewayAndItsDevices()
		{
			CommonPage.RandomHigh = 7;
			CommonPage.RandomLow = 9;
			CommonPage.GateWayList.Clear();
			CommonPage.DeviceList.Clear();
			CommonPage.DeviceLoopList.Clear();
			SystemMiddle.curGatewayIP = "127.0.0.2";
			try
			{
				// As SysHomePage: ReadGateway to everyone with the two random bytes.
				Assert.NotNull(Send(Command.ReadGateway, 0xFF, 0xFF, 7, 9));
				CommonPage.LocalPhoneFindDevice = true;
				WaitFor(() => CommonPage.GateWayList.Count >= 3);
				var gateway = CommonPage.GateWayList.Find(g => g.SubnetID == 1 && g.DeviceID == 1) as OnePortBus;
				Assert.Equal("0A.1B.2C.3D.4E.5F.60.71", gateway.MAC);
				Assert.Equal("Home Gateway", gateway.Name);
				Assert.Equal("127.0.0.2", gateway.IPAddress);

				// As SystemWirelessGateway: ReadDeviceModul to everyone, then each channel of a found module.
				Assert.NotNull(Send(Command.ReadDeviceModul, 0xFF, 0xFF, 7, 9));
				CommonPage.LocalPhoneFindDevice = true;
				WaitFor(() => new[] { 10, 20, 90 }.All(id => CommonPage.DeviceList.Exists(d => d.SubnetID == 1 && d.DeviceID == id)));
				var dimmer = CommonPage.DeviceList.Find(d => d.SubnetID == 1 && d.DeviceID == 10);
				Assert.Equal(DeviceType.LightDimming, dimmer.Type);
				Assert.Equal(4, dimmer.LoopCount);
				Assert.Contains(CommonPage.DeviceList, d => d.SubnetID == 1 && d.DeviceID == 20 && d.Type == DeviceType.CurtainModel);

				Assert.NotNull(Send(Command.ReadDeviceLoopInfo, 1, 10, dimmer.BigClass, dimmer.MinClass, 3));
				WaitFor(() => CommonPage.DeviceLoopList.Count > 0);
				var loop = CommonPage.DeviceLoopList.Single(d => d.SubnetID == 1 && d.DeviceID == 10 && d.LoopID == 3);
				Assert.Equal("Bedroom", loop.Name);
				// A floor heat module names its channel in UTF-16, as CommonPage reads it.
				Assert.NotNull(Send(Command.ReadDeviceLoopInfo, 1, 33, (byte)((int)DeviceType.FoolHeat / 256), (byte)((int)DeviceType.FoolHeat % 256), 1));
				WaitFor(() => CommonPage.DeviceLoopList.Exists(d => d.SubnetID == 1 && d.DeviceID == 33));
				Assert.StartsWith("Kitchen f", CommonPage.DeviceLoopList.Find(d => d.SubnetID == 1 && d.DeviceID == 33).Name);
				Assert.Equal(8, Send(Command.ReadDeviceMac, 1, 1).Length);
				// The gateway page reads the remote server addresses: main and alternative, IP and port each.
				var server = Send(Command.ReadGatewayServerIP, 1, 1);
				Assert.Equal(12, server.Length);
				Assert.Equal(9999, server[4] * 256 + server[5]);
			}
			finally
			{
				CommonPage.LocalPhoneFindDevice = false;
			}
		}

		[Fact] // job 13
		public void Lights_SwitchedAndDimmed()
		{
			Assert.Equal(100, Send(Command.SetSingleLight, 1, 11, 1, 100, 0, 0)[2]);
			Assert.Equal(100, Level(1, 11, 1));
			Assert.Equal(35, Send(Command.SetSingleLight, 1, 10, 2, 35, 0, 0)[2]);
			Assert.Equal(35, Send(Command.ReadLightEquipmentAllLoopBrightness, 1, 10)[2]);
			Assert.Equal(0, Send(Command.SetSingleLight, 1, 10, 2, 0, 0, 0)[2]);
			Assert.Equal(0, Level(1, 10, 2));
		}

		[Fact] // job 15
		public void Curtain_Opened()
		{
			Assert.Equal(new byte[] { 1, (byte)CurtainStatus.Open }, Send(Command.UpdataCurtainModelStutas, 1, 20, 1, (byte)CurtainStatus.Open));
			Assert.Equal((byte)CurtainStatus.Open, Send(Command.ReadCurtainStatus, 1, 20, 1)[1]);
		}

		[Fact] // job 16
		public void AirConditioner_Set()
		{
			// Full state as ACMethod sends it: loop, unit, indoor, 4 set points, real mode/fan, power, mode, fan, set temperature, swing.
			var r = Send(Command.SetACMode, 1, 30, 1, 0, 24, 24, 20, 22, 24, 0, 1, 0, 2, 26, 0);
			Assert.Equal(1, r[8]);
			Assert.Equal(26, r[11]);
			Assert.Equal(2, Send(Command.ReadACMode, 1, 30, 1)[10]);
			// An AC panel takes single keys: 3 = power.
			Assert.Equal(new byte[] { 3, 1, 1 }, Send(Command.InstructionPanelKey, 1, 31, 3, 1, 1));
			// The AC page asks the panel's unit: 0 = Celsius.
			Assert.Equal(new byte[] { 0 }, Send(Command.ReadPanelTempType, 1, 30));
		}

		[Fact] // job 33: the gateway's MQTT setting, as SystemMqttGatewaySetting writes it
		public void MqttGateway_ModelInfoWritten()
		{
			byte[] before = Send(Command.ReadGateWayModelInfo, 1, 1);
			byte[] data = new byte[60];
			data[0] = 3;
			Encoding.ASCII.GetBytes("bus@example.com", 0, 15, data, 1);
			try
			{
				Assert.Equal(new byte[] { 0xF8 }, Send(Command.SetGateWayModelInfo, 1, 1, data));
				Assert.Equal(data, Send(Command.ReadGateWayModelInfo, 1, 1));
			}
			finally
			{
				Send(Command.SetGateWayModelInfo, 1, 1, before);
			}
		}

		[Fact] // job 34: local connection encryption
		public void LocalEncryption_LockedGatewayStillControlled()
		{
			byte[] on = new byte[17];
			on[0] = 1;
			Encoding.ASCII.GetBytes("2222222222222222", 0, 16, on, 1);
			string oldKey = UserConfig.Instance.LocalEncryptKey;
			Assert.Equal(new byte[] { 0xF8 }, Send(Command.SetGateWayLocalEncryption, 1, 1, on));
			try
			{
				// The phone has the key (LocalConnectionSettingsPage) but sends in clear: the gateway answers "Locked",
				// the app turns encryption on and its next try is answered.
				UserConfig.Instance.LocalEncryptKey = "2222222222222222";
				Assert.Equal(45, Send(Command.SetSingleLight, 1, 10, 3, 45, 0, 0)[2]);
				Assert.True(BusSocket.IsLocalEncrypt);
				Assert.Equal(45, Level(1, 10, 3));
			}
			finally
			{
				Send(Command.SetGateWayLocalEncryption, 1, 1, 0);
				BusSocket.IsLocalEncrypt = false;
				UserConfig.Instance.LocalEncryptKey = oldKey;
			}
		}

		[Fact] // job 18
		public void Thermostat_HostRead()
		{
			// The host page asks host 0: the module file the installer's search saved carries no host number.
			var r = Send(Command.ReadThermostatHost, 1, 35, 0);
			Assert.Equal(0, r[0]);
			Assert.Equal(53, r.Length);
		}

		[Fact] // job 17
		public void FloorHeat_Set()
		{
			Assert.Equal(new byte[] { 20, 1, 1 }, Send(Command.InstructionPanelKey, 1, 32, 20, 1, 1));
			Assert.Equal(1, Send(Command.Read_Floor_Heat_State, 1, 32, 0)[2]);
			var r = Send(Command.SetFoolHeat, 1, 33, 1, 0x11, 0, 1, 25, 24, 18, 16, 0, 0);
			Assert.Equal(0x11, r[1]);
			Assert.Equal(25, Send(Command.ReadFoolHeat, 1, 33, 1)[4]);
		}

		[Fact] // job 19
		public void FreshAir_SwitchedOn()
		{
			var r = Send(Command.FreshAirControl, 1, 34, 1, 1, 3, 0);
			Assert.Equal(1, r[1]);
			Assert.Equal(3, Send(Command.FreshAirRead, 1, 34, 1)[2]);
			Assert.Equal(22.5f, CommonPage.floatChange(r[6], r[7], r[8], r[9]));
		}

		[Fact] // jobs 20, 21
		public void InfraredAndUniversalDevice_Controlled()
		{
			Assert.Equal(new byte[] { 1, 1, 5 }, Send(Command.InfraredControl, 1, 52, 1, 1, 5));
			Assert.Equal(new byte[] { 5, 0xFF }, Send(Command.SetCommonSwitch, 1, 52, 5, 0xFF));
		}

		[Fact] // job 22
		public void DoorLock_StatusAndChangeReported()
		{
			Assert.Equal(1, Send(Command.ReadDoorLockClock, 1, 51, 1)[1]);
			byte[] seen = null;
			Packet.DelegateReceive h = (s, d, c, b, ip) => { if (s == 1 && d == 51 && c == Command.BroadcastDoorLockStateAndAlarm) seen = b; };
			Packet.ReceiveEvent += h;
			try
			{
				bus.Gateway.SetLevel(bus.Gateway.Table.Find(1, 51), 1, 1);
				WaitFor(() => seen != null);
			}
			finally
			{
				Packet.ReceiveEvent -= h;
			}
			Assert.Equal(new byte[] { 1, 0, 1 }, seen);
		}

		[Fact] // job 22: remote unlock as RemotelyUnlock sends it (request XORed with the session key), then the lock's record
		public void DoorLock_RemotelyUnlockedAndRecorded()
		{
			byte[] key = Send(Command.CreatConnection, 1, 51, 1).Skip(1).Take(8).ToArray();
			byte[] tx = new byte[32];
			Array.Copy(new byte[] { 0x1F, 0x56, 1, 1, 1, 3, 5, 7, 9, 0 }, tx, 10);
			byte[] r = Security.Encryption(key, Send(Command.SendEncryptionAfterConnected, 1, 51, Security.Encryption(key, tx)));
			Assert.Equal(0xF8, r[2]);
			Assert.Equal(1, Level(1, 51, 1));
			Assert.Equal(5, Send(Command.ReadDoorLockStateAndAlarm, 1, 51, 1, 0)[2]);
			Assert.Equal("Mom", CommonPage.MyEncodingGB2312.GetString(Send(Command.ReadDoorLockUseRemark, 1, 51, 1, 1, 0), 3, 20).TrimEnd('\0'));
		}

		[Fact] // job 14: a socket (switch channel) switched and its power read, a fan's speed set
		public void SocketAndFan_Controlled()
		{
			Assert.Equal(100, Send(Command.SetSingleLight, 1, 12, 1, 100, 0, 0)[2]);
			Assert.Equal(new byte[] { 10, 1, 0, 120 }, Send(Command.ReadAnalogValue, 1, 12, 10, 1));
			Assert.Equal(3, Send(Command.SetSingleLight, 1, 13, 1, 3)[2]);
			Assert.Equal(3, Level(1, 13, 1));
		}

		[Fact] // job 23
		public void Sensors_Read()
		{
			Assert.Equal(new byte[] { 1, 1, 0, 23 }, Send(Command.ReadAnalogValue, 1, 40, 1, 1));
			Assert.Equal(600, Send(Command.ReadAnalogValue, 1, 42, 7, 1).Skip(2).Aggregate(0, (v, b) => v * 256 + b));
			Assert.Equal(0, Send(Command.ReadDryContactStatus, 1, 50, 1, 2)[2]);
		}

		[Fact] // job 24
		public void Scene_Run()
		{
			// A scene of the dimmer itself: reply carries the channel on/off bits.
			var r = Send(Command.SetScene, 1, 10, 1, 3);
			Assert.Equal(new byte[] { 1, 3, 4, 0x0B }, r);
			Assert.Equal(30, Level(1, 10, 2));
			// A logic module's scene switches channels of other modules.
			Assert.NotNull(Send(Command.SetScene, 1, 90, 1, 1));
			Assert.Equal(60, Level(1, 10, 1));
			Assert.Equal(100, Level(1, 11, 1));
		}

		[Fact] // job 25
		public void Security_Armed()
		{
			Assert.Equal(new byte[] { 1, 2 }, Send(Command.SetArm, 1, 60, 1, 2));
			Assert.Equal(2, Send(Command.ReadArm, 1, 60, 1)[1]);
		}

		[Fact] // job 26
		public void SuperGateway_LogicFilesReadAndWritten()
		{
			SuperGateWay.ScenePage.SubnetID = 1;
			SuperGateWay.ScenePage.DeviceID = 80;
			Assert.Contains("3001001A", SuperGateWay.Control.getLogiclist());
			Assert.Contains("Night mode", SuperGateWay.Control.getLogicByUID("3001001A"));
			SuperGateWay.Control.modifylogic(new SuperGateWay.Logic { module = "logic", name = "Morning", sid = "0000001B00000000" });
			WaitFor(() => bus.Gateway.Table.Find(1, 80).Files.ContainsKey("/logic/1B.json"));
			Assert.Contains("Morning", SuperGateWay.Control.getLogicByUID("1B"));
		}

		[Fact] // job 28
		public void Music_ZoneSwitchedOn()
		{
			var r = Send(Command.ControlMusicModel, 1, 70, MusicModel.MusiceBytes("*Z1ON"));
			Assert.StartsWith("#Z1,ON,SRC1", Encoding.ASCII.GetString(r));
		}

		[Fact] // job 29
		public void Sonos_PlayListPlayedAndVolumeSet()
		{
			SuperGateWay.ScenePage.SubnetID = 1;
			SuperGateWay.ScenePage.DeviceID = 80;
			// As SonosMusicPage: the player's sids come from its device file on the super gateway.
			var sonos = new SonosMusic { SubnetID = 1, DeviceID = 81, LoopID = 1 };
			var file = Newtonsoft.Json.Linq.JObject.Parse(SuperGateWay.Control.GetDeviceByUID("10080151"));
			foreach (var fun in file["objects"][0]["function"])
				sonos.sidlist.Add(fun["sid"].ToString());
			sonos.sid = sonos.sidlist[0];
			SonosMusic.SonosMusicList.Add(sonos);
			try
			{
				sonos.eventsend(sonos, 34, 1);
				sonos.eventsend(sonos, 28, 55);
				WaitFor(() => bus.Gateway.Table.Find(1, 81).MusicVolume == 55);
				sonos.eventsend(sonos, 35, 999);
				WaitFor(() => sonos.sonosPlayStatus.songName == "Dance All Night");
				Assert.Equal("Dance All Night", sonos.sonosPlayStatus.songName);
				Assert.Equal(1, sonos.sonosPlayStatus.playbackState);
				Assert.Equal("55", sonos.sonosPlayStatus.vol);
			}
			finally
			{
				SonosMusic.SonosMusicList.Remove(sonos);
			}
		}

		[Fact] // job 12: a change on the gateway side reaches the app
		public void GatewaySideChange_ReachesTheApp()
		{
			byte[] seen = null;
			Packet.DelegateReceive h = (s, d, c, b, ip) => { if (s == 1 && d == 10 && c == Command.SetSingleLightACK && b[0] == 4) seen = b; };
			Packet.ReceiveEvent += h;
			try
			{
				bus.Gateway.SetLevel(bus.Gateway.Table.Find(1, 10), 4, 66);
				WaitFor(() => seen != null);
			}
			finally
			{
				Packet.ReceiveEvent -= h;
			}
			Assert.Equal(66, seen[2]);
		}

		[Fact] // job 36: the same light switched with the app in remote mode, over the cloud's broker
		public async Task Remote_LightSwitchedOverMqtt()
		{
			const string mac = "0A1B2C3D4E5F6071";
			string account = "bus" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
			Assert.Equal("SUCCESS", MainPage.RequestHttps("SignIn", JsonConvert.SerializeObject(new SignInObj { Account = account, Password = "pw", Language = "English" }), false, false).StateCode);
			var login = MainPage.RequestHttps("Login", JsonConvert.SerializeObject(new LoginObj { Account = account, Password = Utlis.MD5Encrypt("pw"), Company = MainPage.SoftSmsType }), false, false);
			var res = JsonConvert.DeserializeObject<UserLoginRes>(login.ResponseData.ToString());
			MainPage.LoginUser = new UserInfo { ID = res.UserId, MasterID = res.MainUserId, AccountType = res.UserType, AccountString = account, Password = Utlis.MD5Encrypt("pw"), LastTime = DateTime.Now, EmqServerId = res.EmqServerId };
			var added = MainPage.RequestHttpsNew(API.AddHomeAndBindMac, JsonConvert.SerializeObject(new AddHomeAndBindMacObj { HomeName = "Bus home", Mac = mac, LoginAccessToken = MainPage.LoginUser.LoginTokenString }));
			string homeId = JsonConvert.DeserializeObject<EditHomeMacORes>(added.ResponseData.ToString()).HomeId;
			var homes = MainPage.RequestHttpsNew(API.GetHomePager, JsonConvert.SerializeObject(new GetHomePagerObj { ReqDto = { LoginAccessToken = MainPage.LoginUser.LoginTokenString } }));

			// The gateway registers with the cloud and goes onto its broker.
			var remote = new GW.Remote(bus.Gateway, bus.Gateway.Table.Find(1, 1)) { Cloud = cloud.Base };
			await remote.Tick();
			UserConfig.Instance.CurrentRegion = JsonConvert.DeserializeObject<ResidenceRes>(homes.ResponseData.ToString()).PageData.Find(h => h.Id == homeId);
			UserConfig.Instance.GatewayMAC = mac;
			UserConfig.Instance.internetStatus = 1;
			MqttInfoConfig.Instance.IfGetMqttInfoSuccess = false;
			CommonPage.IsRemote = true;
			try
			{
				byte[] r = null;
				for (int i = 0; i < 10 && r == null; i++)
					r = Send(Command.SetSingleLight, 1, 10, 1, 70, 0, 0);
				Assert.Equal(70, r[2]);
				Assert.Equal(70, Level(1, 10, 1));
			}
			finally
			{
				CommonPage.IsRemote = false;
				await SmartHome.MqttCommon.DisConnectRemote("test");
				await remote.Stop();
			}
		}
	}
}
