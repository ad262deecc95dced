using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Shared;
using Xunit;

namespace Tests
{
	/// <summary>The shared home's control token, the door lock's extras, a zone bypassed, a smart panel's button, the
	/// voice-assistant lists, timers, the gateway MAC scanned from its QR code.</summary>
	public class ExtrasTests : PhoneTest
	{
		static string Documents(string file) => Path.Combine(Phone.Documents, file);

		/// <summary>A file from the PC configuration tool, sent to the app's LAN listener (port 6001).</summary>
		internal static void PcToolUpload(string name, string json)
		{
			using (var http = new HttpClient())
				http.PostAsync("http://" + AppSettings.Get("NetWiFi.IpAddress", "") + ":6001/?Command=Upload" + name, new StringContent(json, Encoding.UTF8)).Result.EnsureSuccessStatusCode();
		}

		/// <summary>Taps the topmost (last reachable) view showing the text: pages stacked on the main frame each keep
		/// their own back button.</summary>
		static void TapTop(Phone p, string text)
		{
			var v = p.Reachable().Last(x => Phone.Ui(() => x is TextView t && (t.Text == text || t.CurrentImagePath == text)));
			Assert.True(Phone.Ui(() => v.Tap()), "not taken: " + text);
			Application.WaitIdle();
		}

		[Fact] // a temporary password set on the lock; a use count over 15, or a valid time that is no number or too long, is refused and nothing is sent
		public void TemporaryPassword() => RunInstalled(p =>
		{
			var lockLoop = p.Gateway.Table.Find(1, 51).FindLoop(1);
			p.Tap("Category");
			p.Tap("DoorLockPic/doorLockHomePage.png");
			p.Tap("Front door lock");
			p.Tap("Temporary password");
			p.Type("Valid count", "20");
			p.Tap("Generate temporary password");
			p.Tap("Confirm");
			Assert.True(p.Sees("Close") && p.Sees("Maximum valid count")); // the refusal's alert (the page's own hint is under it)
			p.Tap("Close");
			p.Type("Valid count", "3");
			foreach (var time in new[] { "3O", "70000" }) // a letter O for a zero; more minutes than the frame's two bytes hold
			{
				p.Type("Valid time", time);
				p.Tap("Generate temporary password");
				p.Tap("Confirm");
				Assert.True(p.Sees("Close") && p.Sees("Maximum valid time"));
				p.Tap("Close");
			}
			p.Type("Valid time", "30");
			p.Type("Valid count", "3");
			p.Tap("Generate temporary password");
			p.Tap("Confirm");
			Assert.True(Phone.WaitFor(() => lockLoop.TempPassword != null, 20)); // sent 6 s after the tap
			Assert.Equal(new[] { 1, 3, 30, 0 }, lockLoop.TempPassword.Take(4)); // on, 3 uses, 30 minutes (low, high)
			Assert.Single(lockLoop.Records, r => r[0] == 6); // the refused ones never reached the lock
			var digits = string.Concat(lockLoop.TempPassword.Skip(4));
			Assert.True(Phone.WaitFor(() => // the page shows what it read back from the lock
			{
				var views = p.Reachable();
				var label = Array.FindIndex(views, v => Phone.Ui(() => (v as TextView)?.Text == "Dynamic temp password"));
				return label >= 0 && string.Concat(views.Skip(label + 1).Take(6).Select(v => Phone.Ui(() => ((TextView)v).Text))) == digits;
			}));
			var refresh = (System.Threading.Thread)typeof(Shared.SimpleControl.Phone.TemporaryPassword).GetField("th", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
			p.Tap("Item/Back.png");
			Assert.True(Phone.WaitFor(() => !refresh.IsAlive)); // the screen's once-a-minute reading of the lock ends with it
		});

		[Fact] // an alarm switched on tells "No gateway" until the installer ticks the gateway's remote access; then the push service keeps the alarm's rule
		public void DoorLockAlarmPush() => Run(p =>
		{
			p.SignUpWithHome("lee@example.com", "first1");
			p.Tap("House list");
			p.Tap("Item/Right.png");
			p.Tap("Add system equipment");
			Assert.True(p.Sees("Home Gateway"));
			Assert.True(p.Sees("Gateway found")); // the link check after the search
			p.Tap("Super gateway");
			p.Tap("Gateway list");
			Assert.True(Phone.WaitFor(() => File.Exists(Documents("Equipment_DoorLock_1_51_01")), 60));
			p.TapBeside("Flat", "Item/Back.png");
			p.Tap("Item/Back.png");
			p.ShowCategory("Door lock");
			p.Tap("DoorLockPic/doorLockHomePage.png");
			p.Tap("Front door lock");
			p.Tap("Scene alarm setting");
			p.TapBeside("Door not closed alarm", "Item/SwitchClose.png");
			p.Tap("Confirm");
			Assert.True(p.Sees("No gateway"));
			Assert.Empty(p.Cloud.Store.Data.PushRules);

			p.Tap("Item/Back.png");
			p.Tap("Item/Back.png");
			p.Tap("Item/Back.png");
			p.Tap("Settings");
			p.Tap("House list");
			p.Tap("Item/Right.png");
			p.Tap("Home Gateway");
			Assert.True(p.Sees(" 127.0.0.2")); // the page grows once the gateway's network parameters are read
			p.TapBeside("Remote access", "Item/Check.png");
			p.TapBeside("Flat", "Item/Back.png");
			p.Tap("Item/Back.png");
			p.Tap("Category");
			p.Tap("DoorLockPic/doorLockHomePage.png");
			p.Tap("Front door lock");
			p.Tap("Scene alarm setting");
			p.TapBeside("Low voltage alarm", "Item/SwitchClose.png");
			p.Tap("Confirm");
			Assert.True(Phone.WaitFor(() => p.Cloud.Store.Data.PushRules.Count == 1));
			var rule = p.Cloud.Store.Data.PushRules.Single();
			Assert.Equal(("0A1B2C3D4E5F6071", 1, 51, 211, "Low voltage alarm"), (rule.Mac, rule.SubnetID, rule.DeviceID, rule.SwitchNum, rule.DetailMessage));
			Assert.True(p.Sees("Notifications synchronised"));
		});

		[Fact] // a zone of the uploaded security module bypassed on the area's State tab, read back from the gateway
		public void SecurityBypass() => RunInstalled(p =>
		{
			PcToolUpload("Equipment_SecurityModule_1_60_01", "{\"Name\":\"House\",\"SubnetID\":1,\"DeviceID\":60,\"LoopID\":1,\"SensorList\":[{\"Name\":\"Back door\",\"AreaNumber\":1,\"IndexOfScurity\":1,\"SensorType\":1}]}");
			p.Tap("Category"); // the uploaded security module shows the category
			p.Tap("Item/Security.png");
			p.Tap("House");
			p.Tap("State");
			Assert.True(p.Sees("Back door"));
			p.LongPress("Close"); // the zone's state
			Assert.True(Phone.WaitFor(() => p.Gateway.Table.Find(1, 60).FindLoop(1).ByPass.GetValueOrDefault(1) == 1));
			Assert.True(p.Sees("Bypass"));
			p.Tap("Security state");
			p.Tap("State");
			Assert.True(p.Sees("Bypass"));
		});

		[Fact] // the PC tool's smart panel listed under Granite; a scene put on it shows with its icon, then with the one picked for it; a light put on one of its buttons
		public void SmartPanel() => RunInstalled(p =>
		{
			PcToolUpload("Equipment_YIPanel_1_100", "{\"Name\":\"Hall panel\",\"SubnetID\":1,\"DeviceID\":100}");
			PcToolUpload("GlobalScene_Movie", "{\"Name\":\"Movie\",\"DeviceFilePathList\":[]}");
			p.ShowCategory("Granite");
			p.Tap("Item/PanelIcon.png");
			p.Tap("Hall panel");
			p.Tap("Scene");
			p.Tap("MusicIcon/add.png");
			p.TapBeside("Movie", "Light/Check.png");
			TapTop(p, "MusicIcon/HomepageBack.png");
			Assert.True(p.Sees("Yipanel/0.png"));
			TapTop(p, "Item/Editor.png");
			p.Tap("Yipanel/3.png");
			TapTop(p, "MusicIcon/HomepageBack.png");
			Assert.True(p.Sees("Yipanel/3.png")); // the icon picked on the scene's edit page
			TapTop(p, "MusicIcon/HomepageBack.png");
			p.Tap("Device");
			p.Tap("Lights");
			p.Tap("MusicIcon/add.png");
			p.TapBeside("Living ceiling", "Light/Check.png");
			TapTop(p, "MusicIcon/HomepageBack.png");
			p.Tap("Synchronise panel data");
			p.Tap("Confirm");
			var panel = p.Gateway.Table.Panels.Single();
			Dictionary<int, string> button = null;
			Assert.True(Phone.WaitFor(() => panel.Channels.TryGetValue("1,12,1", out button) && button.ContainsKey(0))); // lights, button 1
			Assert.Equal("01010A010001", button[8]); // a light: 1/10 loop 1
			Assert.StartsWith(BitConverter.ToString(Encoding.UTF8.GetBytes("Living ceiling")).Replace("-", ""), button[0]);
		});

		[Fact] // devices and a scene given to the voice assistant, one device taken back
		public void VoiceAssistant() => RunInstalled(p =>
		{
			// The region servers' API (http://<EmqDomainOrIp>/App/..., port 80), off in the cloud stand-in the phone
			// starts: a second listener of the cloud stand-in on the same store serves it.
			new CloudServer.CloudApi(p.Cloud.Store, p.Cloud.Broker, new Uri(AppSettings.Get("MainPage.RequestHttpsHost", "")).Port + 1) { RegionPort = 80 }.Start();
			PcToolUpload("GlobalScene_Movie", "{\"Name\":\"Movie\",\"SceneID\":\"movie-1\"}");
			var d = p.Cloud.Store.Data;
			p.Tap("Settings");
			p.Tap("Account");
			p.Tap("Voice device");
			p.Tap("Item/+.png");
			p.TapBeside("Living AC", "SyterioAdd/Choose.png");
			p.TapBeside("Living ceiling", "SyterioAdd/Choose.png");
			p.Tap("Confirm");
			Assert.True(Phone.WaitFor(() => d.AlexaDevices.Count == 2));
			Assert.True(p.Sees("Living AC"));
			p.Tap("Scene");
			p.Tap("Item/+.png");
			p.TapBeside("Movie", "SyterioAdd/Choose.png");
			p.Tap("Confirm");
			Assert.True(Phone.WaitFor(() => d.AlexaScenes.Count == 1));
			Assert.Equal("Movie", (string)d.AlexaScenes.Single()["SceneMark"]);
			p.Tap("Device");
			p.SwipeRow("Living AC");
			p.Tap("Delete");
			p.Tap("Confirm");
			Assert.True(Phone.WaitFor(() => d.AlexaDevices.Count == 1));
			Assert.Equal("Living ceiling", (string)d.AlexaDevices.Single()["Remark"]);
			Assert.False(p.Sees("Living AC", 1));
		});

		[Fact] // a timer saved (not before a day and a device are chosen) with the room's devices it sets and the bytes the app sends them, switched on and off, deleted
		public void Schedules() => RunInstalled(p =>
		{
			var timers = p.Cloud.Store.Data.Timers;
			p.Tap("Settings");
			p.Tap("Schedule");
			p.Tap("Item/+.png");
			p.Type("The name", "Wake");
			var time = p.Reachable().OfType<TimeView>().Single();
			Assert.True(Phone.Ui(() => time.Type("07:30")));
			p.Tap(new[] { "Sun.", "Mon.", "Tues.", "Wed.", "Thur.", "Fri.", "Sat." }[(int)DateTime.Now.DayOfWeek]); // today's, chosen for a new timer, off
			p.Tap("SAVE");
			Assert.True(p.Sees("Please fill in everything"));
			Assert.Empty(timers);
			p.Tap("Mon.");
			p.Tap("Wed.");
			p.Tap("Living");
			p.Tap("SAVE"); // no device chosen: refused, the page stays
			p.Seek(0, 60); // the ceiling dimmer's level
			p.TapBeside("Living ceiling", "SyterioAdd/Choose.png");
			p.TapBeside("Living curtain", "Item/SwitchClose.png"); // open
			p.TapBeside("Living curtain", "SyterioAdd/Choose.png");
			p.Tap("SAVE");
			Assert.True(p.Sees("Mon.Wed."));
			Assert.True(p.Sees("Living"));
			var timer = timers.Single();
			Assert.Equal(("Wake", "07:30", "13", false, "Living"), ((string)timer["TimerName"], (string)timer["ExecutionTime"], (string)timer["Periodicity"], (bool)timer["IsStart"], (string)timer["RoomName"]));
			var devices = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DeviceInfo>>((string)timer["ControlDeviceData"]);
			Assert.Equal(new[] { ("Equipment_LightDimming_1_10_01", 1, "1/10", (int)Command.SetSingleLight, "1,60,0,0"), ("Equipment_CurtainModel_1_20_01", 2, "1/20", (int)Command.UpdataCurtainModelStutas, "1,1") },
				devices.Select(d => (d.DevicePath, d.DeviceType, d.SubnetID + "/" + d.DeviceID, d.Command, string.Join(",", d.SendBytes))));
			p.Tap("Item/SwitchClose.png");
			Assert.True(Phone.WaitFor(() => (bool)timers.Single()["IsStart"]));
			p.Tap("Item/SwitchOpen.png");
			Assert.True(Phone.WaitFor(() => !(bool)timers.Single()["IsStart"]));
			p.SwipeRow("Wake");
			p.Tap("Delete");
			Assert.True(Phone.WaitFor(() => timers.Count == 0));
			Assert.False(p.Sees("Wake", 1));
		});

		[Fact] // a member, away from the home shared with it, logs in: the app keeps the master account's token, with which (the fetch lags the first login's gateway request) the next login brings the home's gateway, reached over the broker
		public void SharedHome() => Run(p =>
		{
			p.SignUpWithHome("own@example.com", "first1");
			p.Tap("Account");
			p.Tap("Log out");
			p.Tap("Yes");
			p.Tap("Register");
			p.Type("Account", "kin@example.com");
			p.Type("Password", "first1");
			p.Type("Repeat password", "first1");
			p.Tap("OK");
			p.Tap("Close");
			var store = p.Cloud.Store;
			var home = store.Data.Homes.Single();
			var member = store.AccountByName("kin@example.com").Id;
			lock (store.Lock)
				home.SubAccountIds.Add(member); // the owner's invitation (AccountTests.SubAccounts)
			p.Gateway.Stop(); // the bus is out of reach; the gateway stays on the broker
			p.Tap("Log in");
			Assert.True(p.Sees("Category"));
			Assert.True(Phone.WaitFor(() => store.Data.SharedTokens.Any(t => t.MemberId == member && t.HomeId == home.Id)));
			var token = store.Data.SharedTokens.Single().Token;
			Assert.True(Phone.WaitFor(() => UserConfig.Instance.MasterAccountToken == token));
			p.Tap("Settings");
			p.LogOutAndIn("first1");
			Assert.True(Phone.WaitFor(() => File.Exists(Documents("Equipment_OnePortBus_1_1")))); // GetBusRemoteSwitchInfo, with the master's token
			p.Printed("\\[mqtt\\] connected (app-" + member + "\\S*)[\\s\\S]*<- ReadGateway 1/1"); // its gateway list asked with that token too, then the gateway answers
		});

		/// <summary>What the camera stand-in sees: a PNG of a QR code holding the text, named by its setting
		/// Scanner.ImageFile in the settings file the running app reads (the stand-in reads it at each scan).</summary>
		static void CameraSees(string text)
		{
			var matrix = new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 240, 240);
			var png = BigGustave.PngBuilder.Create(matrix.Width, matrix.Height, false);
			for (int y = 0; y < matrix.Height; y++)
				for (int x = 0; x < matrix.Width; x++)
				{
					byte c = matrix[x, y] ? (byte)0 : (byte)255;
					png.SetPixel(c, c, c, x, y);
				}
			var path = Path.Combine(Phone.Documents, "..", "camera-" + Guid.NewGuid().ToString("N") + ".png"); // in the test's folder
			File.WriteAllBytes(path, png.Save());
			var settings = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(SettingsFile));
			settings["Scanner.ImageFile"] = path;
			File.WriteAllText(SettingsFile, settings.ToJsonString());
		}

		static readonly string SettingsFile = Path.Combine(AppContext.BaseDirectory, "Resources", "Settings.json");

		[Fact] // the gateway MAC scanned from its QR code in the add-home dialog; a code that is no MAC is refused
		public void ScanGatewayMac() => Run(p =>
		{
			var shipped = File.ReadAllText(SettingsFile);
			try
			{
				p.SignUp("amy@example.com", "first1");
				p.Tap("Settings");
				p.Tap("House list");
				p.Tap("Increase the area");
				p.Type("Residence name", "Flat");
				CameraSees("Home Gateway");
				p.Tap("Item/Scan.png");
				Assert.True(p.Sees("Scan failed"));
				CameraSees(Convert.ToUInt64("0A1B2C3D4E5F6071", 16).ToString()); // the label's code: the MAC as a number
				p.Tap("Item/Scan.png");
				Assert.True(p.Sees("0A1B2C3D4E5F6071"));
				p.Tap("SAVE");
				p.Tap("Close");
				Assert.Equal(("Flat", "0A1B2C3D4E5F6071"), (p.Cloud.Store.Data.Homes.Single().Name, p.Cloud.Store.Data.Homes.Single().Mac));
			}
			finally { File.WriteAllText(SettingsFile, shipped); } // the other tests see the shipped file
		});
	}
}
