extern alias BusGatewayStandIn;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Shared;
using Xunit;
using GW = BusGatewayStandIn::BusGateway;

namespace Tests
{
	/// <summary>The installer's work: a module's page and the wired gateway's own settings, the one-key MQTT setup, the
	/// local connection key, the infrared TV and the sockets.</summary>
	public class InstallerTests : PhoneTest
	{
		/// <summary>Settings → House list → the home's arrow: the installer's pages of the home in use.</summary>
		static void OpenInstaller(Phone p)
		{
			p.Tap("Settings");
			p.Tap("House list");
			p.Tap("Item/Right.png");
		}

		/// <summary>A module's page from a gateway's "Gateway list" (a tap on the module's name), once the list has read
		/// its modules' channels (their files unchanged for 3 s): the page reads those files as it opens.</summary>
		static void OpenModule(Phone p, string gateway, string module)
		{
			p.Tap(gateway);
			p.Tap("Gateway list");
			Assert.True(p.Sees(module));
			var start = DateTime.UtcNow;
			Assert.True(Phone.WaitFor(() => DateTime.UtcNow - Directory.GetFiles(Phone.Documents, "Equipment_*").Select(File.GetLastWriteTimeUtc).Append(start).Max() > TimeSpan.FromSeconds(3), 60));
			p.Tap(module);
		}

		/// <summary>Taps the view showing image in the row of a label no finger takes (a disabled name).</summary>
		static void TapBesideLabel(Phone p, string label, string image)
		{
			View row = null;
			Assert.True(Phone.WaitFor(() => (row = Phone.Ui(() => Application.MainPage.VisibleViews().OfType<TextView>().FirstOrDefault(v => v.Text == label)?.Parent)) != null), "not shown: " + label);
			var v = p.Reachable().FirstOrDefault(x => x.Parent == row && (x.BackgroundImagePath == image || (x as TextView)?.CurrentImagePath == image));
			Assert.True(v != null && Phone.Ui(() => v.Tap()), "not taken: " + image + " beside " + label);
			Application.WaitIdle();
		}

		/// <summary>What the gateway stand-in keeps of a setting the app wrote (the bytes of the Set command).</summary>
		static byte[] Kept(Phone p, string setting)
		{
			string hex = null;
			Assert.True(Phone.WaitFor(() => p.Gateway.Table.Find(1, 1).Settings.TryGetValue(setting, out hex)), "not set: " + setting);
			return Convert.FromHexString(hex);
		}

		static string Text(byte[] b, int start, int length) => Encoding.ASCII.GetString(b, start, length).TrimEnd('\0');

		[Fact] // a fresh home's search; the dimmer's highest output set on its page; the wired gateway renamed, a wrong IP refused, its mask set; a room control unit's subnet ID changed while it does not answer
		public void ModulePageAndGatewaySettings() => Run(p =>
		{
			var gateway = p.Gateway.Table.Find(1, 1);
			p.SignUpWithHome("ivy@example.com", "first1");
			OpenInstaller(p);
			p.Tap("Add system equipment");
			foreach (var found in new[] { "Home Gateway", "Music module", "Super gateway" })
				Assert.True(p.Sees(found));
			Assert.True(p.Sees("Gateway found")); // the link check after the search: the found gateway answers
			p.Tap("Music module"); // its page: the network parameters saved reach the module and its file
			p.Type("Subnet mask", "255.255.0.0");
			p.Tap("SAVE");
			Assert.True(Phone.WaitFor(() => p.Gateway.Table.Find(1, 70).SubnetMask == "255.255.0.0"));
			Assert.Contains("\"SubnetMask\":\"255.255.0.0\"", File.ReadAllText(Path.Combine(Phone.Documents, "Equipment_MusicModel_1_70")));
			TapBesideLabel(p, "Music module", "Item/Back.png");
			OpenModule(p, "Home Gateway", "Dimmer 4CH");
			p.Tap("Living ceiling");
			p.Type("100", "300"); // the field of "Maximum output" (a label no finger takes); above 100: refused
			p.Tap("SAVE");
			p.Tap("Close"); // "Please enter the correct data"
			Assert.Equal(100, p.Gateway.Table.Find(1, 10).FindLoop(1).Max); // nothing written (not 300 cut to 44)
			p.Type("300", "80");
			p.Tap("SAVE");
			p.Tap("Close"); // "Operation successful"
			Assert.Equal(80, p.Gateway.Table.Find(1, 10).FindLoop(1).Max);
			TapBesideLabel(p, "Living ceiling", "Item/Back.png");
			p.Tap("Living ceiling");
			Assert.True(p.Sees("80"));

			p.TapBeside("Flat", "Item/Back.png"); // the installer's own; its gateway tab lists the saved gateways when opened
			p.Tap("Item/Back.png");
			p.Tap("House list");
			p.Tap("Item/Right.png");
			TapBesideLabel(p, "Gateway", "Item/Back.png"); // the search page, shown first, back to the gateway list
			p.Tap("MAC:0A.1B.2C.3D.4E.5F.60.71");
			TapBesideLabel(p, "Home Gateway", "Item/Editor.png");
			p.Type("Home Gateway", "Hall gateway");
			p.Tap("Item/EditorSelected.png");
			Assert.True(Phone.WaitFor(() => gateway.Name == "Hall gateway"));
			p.Type("IP address", "127.0.0.300");
			p.Type("Subnet mask", "255.255.0.0");
			p.Tap("SAVE");
			p.Tap("Confirm"); // "Please enter correct data"
			Assert.NotEqual("255.255.0.0", gateway.SubnetMask); // nothing sent: the typed mask not set
			p.Type("IP address", "127.0.0.2");
			p.Tap("SAVE");
			Assert.True(Phone.WaitFor(() => gateway.SubnetMask == "255.255.0.0"));
			Assert.Equal("127.0.0.2", gateway.IPAddress);
			TapBesideLabel(p, "Hall gateway", "Item/Back.png");
			p.Tap("MAC:0A.1B.2C.3D.4E.5F.60.71");
			Assert.True(p.Sees(" 255.255.0.0"));
			Assert.Contains("[Hall gateway] [disabled]", p.Screen()); // the name, shown; editable after its pencil
			Assert.True(p.Sees("9999")); // the gateway's server port read (its part folded)
			p.TapBeside("Remote access", "Item/Check.png");
			p.Type("9999", "9000"); // the main server's port
			p.TapBeside("Server IP", "SAVE");
			p.Tap("Confirm"); // "Operation successful"
			Assert.Equal(new byte[] { 0x23, 0x28 }, Kept(p, "GatewayServerIP").Skip(4).Take(2).ToArray()); // the typed port, not the one read

			var rcu = new GW.Device { SubnetID = 2, DeviceID = 5, Type = BusGatewayStandIn::Shared.DeviceType.RCU, Name = "Hall RCU", MAC = "0A.1B.2C.3D.4E.5F.60.74" };
			p.Gateway.Table.Devices.Add(rcu); // a room control unit put on the bus, found by a new search
			p.TapBeside("Flat", "Item/Back.png");
			p.Tap("Item/Back.png");
			p.Tap("House list");
			p.Tap("Item/Right.png");
			p.Tap("Add system equipment");
			Assert.True(Phone.WaitFor(() => File.Exists(Path.Combine(Phone.Documents, "Equipment_RCU_2_5"))));
			p.TapBeside("Flat", "Item/Back.png");
			p.Tap("Item/Back.png");
			p.Tap("House list");
			p.Tap("Item/Right.png");
			TapBesideLabel(p, "Gateway", "Item/Back.png");
			p.Tap("MAC:0A.1B.2C.3D.4E.5F.60.74");
			Assert.True(p.Sees("Gateway ID"));
			p.Gateway.Table.Devices.Remove(rcu); // it stops answering
			p.TapBeside("Gateway ID", "Item/Editor.png");
			p.Type("Gateway ID", "3");
			p.TapBeside("Gateway ID", "Item/EditorSelected.png");
			p.Tap("Close"); // "The device is offline"
			TapBesideLabel(p, "Hall RCU", "Item/Back.png");
			p.TapBeside("Flat", "Item/Back.png");
			p.Tap("Item/Back.png");
			p.Tap("House list");
			p.Tap("Item/Right.png");
			TapBesideLabel(p, "Gateway", "Item/Back.png");
			Assert.True(p.Sees("MAC:0A.1B.2C.3D.4E.5F.60.74")); // the unit is still listed, under the subnet ID it was given
		});

		[Fact] // a gateway added by its MAC (a short MAC refused) set up for the cloud with one key
		public void OneKeyMqttSetup() => Run(p =>
		{
			p.SignUpWithHome("jay@example.com", "first1");
			OpenInstaller(p);
			p.Tap("Item/Back.png"); // the search page's: the gateway list
			p.Tap("Add gateway");
			p.Type("Subnet ID:", "1");
			p.Type("Device ID:", "1");
			p.Type("Gateway MAC:", "0A1B2C3D4E5F607");
			p.Tap("SAVE");
			p.Tap("Close"); // "Please enter a MAC address of the right length"
			p.Type("Gateway MAC:", "0A1B2C3D4E5F6071");
			p.Tap("SAVE");
			p.Tap("MAC:0A.1B.2C.3D.4E.5F.60.71");
			p.Tap("One-key configuration");
			Assert.True(p.Sees("Configuration succeeded"));
			var model = Kept(p, "GateWayModelInfo");
			Assert.Equal(4, model[0]);
			Assert.Equal("jay@example.com", Text(model, 1, 20));
			Assert.Equal("0A1B2C3D4E5F6071", Text(model, 21, 20));
			Assert.Equal("Admin", Text(model, 41, 8));
			Assert.Equal(("c" + p.Cloud.Store.AccountByName("jay@example.com").Id).Substring(0, 8), Text(model, 49, 8));
			var admin = Kept(p, "GateWayAdminInfo");
			Assert.Equal("jay@example.com", Text(admin, 0, 36));
			Assert.Equal(1, admin[36]);
			Assert.Equal(p.Cloud.Store.Data.Homes.Single().Id, Text(admin, 37, 36));
		});

		/// <summary>Account → "Local connection settings" → "Change password": the key of the local bus.</summary>
		static void SetLocalKey(Phone p, string key)
		{
			p.Tap("Settings");
			p.Tap("Account");
			p.Tap("Local connection settings");
			p.Tap("Change password");
			p.Type("Input password", key);
			p.Tap("SAVE");
		}

		[Fact] // with the key set, the gateway started with it takes the app's frames; with a wrong key it refuses them
		public void LocalConnectionKey() => RunInstalled(p =>
		{
			SetLocalKey(p, "Abcdefgh12345678");
			p.Tap("Item/SwitchClose.png"); // the local connection encrypted
			var key = new byte[17]; // the gateway started with that key, as its --local-key starts it
			key[0] = 1;
			Encoding.ASCII.GetBytes("Abcdefgh12345678", 0, 16, key, 1);
			p.Gateway.Table.Find(1, 1).Settings["GateWayLocalEncryption"] = Convert.ToHexString(key);
			Console.WriteLine("---- gateway locked");
			p.Tap("Item/Back.png");
			p.Tap("Item/Back.png");
			p.Tap("Category");
			p.Tap("Item/Light.png");
			p.Tap("Item/SwitchClose.png");
			Assert.True(Phone.WaitFor(() => p.Gateway.Table.Find(1, 10).FindLoop(1).Level == 100));
			p.Printed("---- gateway locked(?:(?!Password error)[\\s\\S])*?\\((decrypted) \\d+ bytes with the local key"); // taken at once, not after the app fetched the key
			p.Tap("Item/Back.png");

			SetLocalKey(p, "Wrongkey12345678");
			Console.WriteLine("---- wrong key");
			p.Tap("Item/Back.png");
			p.Tap("Item/Back.png");
			p.Tap("Category");
			p.Tap("Item/Light.png");
			p.Tap("Item/SwitchOpen.png");
			p.Printed("---- wrong key[\\s\\S]*-> (Password error)[\\s\\S]*<- ReadGateWayLocalEncryption 1/1"); // then the app asks the gateway for its key over the cloud
		});

		[Fact] // the IR channel set up as a TV from the brand list, its code uploaded; the TV switched from its category
		public void InfraredTv() => RunInstalled(p =>
		{
			var emitter = p.Gateway.Table.Find(1, 52);
			OpenInstaller(p);
			OpenModule(p, "Super gateway", "IR emitter");
			p.Tap("Living TV");
			p.Tap("Item/Down.png");
			p.Tap("TV");
			Assert.True(p.Sees("Acme"));
			Assert.True(p.Sees("Initech"));
			// a code of 80 bytes ("Globex  1", from the phone's own code file) goes in 64-byte frames
			var longCode = string.Join(",", Enumerable.Range(0, 80).Select(i => ((0x26 + i * 13) % 256).ToString("X2")));
			Directory.CreateDirectory(Path.Combine(Phone.Documents, "InfraredCode"));
			File.WriteAllText(Path.Combine(Phone.Documents, "InfraredCode", "5.txt"), System.Text.RegularExpressions.Regex.Replace(File.ReadAllText("InfraredCode/5.txt"), "5_5011_\\{[^}]*", "5_5011_{" + longCode));
			p.Tap("Globex");
			p.Tap("Test", 0);
			Assert.True(Phone.WaitFor(() => emitter.Settings.ContainsKey("InfraredFrame2")));
			Assert.StartsWith(longCode.Replace(",", ""), emitter.Settings["InfraredFrame1"] + emitter.Settings["InfraredFrame2"]);
			p.Tap("Close");
			p.Tap("Test", 1); // "Globex  2": code 5012 to the module's test slot
			p.Tap("SAVE"); // and to the channel's slot
			Assert.True(Phone.WaitFor(() => emitter.Settings.ContainsKey("InfraredCode1")));
			var header = Convert.FromHexString(emitter.Settings["Infrared1"]);
			Assert.Equal(new byte[] { 1, 0, 5 - 1, 5012 / 256, 5012 % 256, 20 }, header.Take(6).ToArray());
			Assert.Equal("2601946B0C19263340 4D5A6774818E9BA8B5C2CF".Replace(" ", ""), emitter.Settings["InfraredCode1"]); // InfraredCode/5.txt

			p.TapBeside("Flat", "Item/Back.png"); // the installer's own
			p.Tap("Item/Back.png");
			p.Tap("Rooms");
			p.Tap("Living");
			p.Tap("Item/Editor.png");
			p.TapBeside("Living TV", "SyterioAdd/Choose.png");
			p.Tap("Confirm");
			p.Tap("Item/Back.png");
			p.Tap("Category");
			p.Tap("Item/TV.png");
			p.Tap("Living-Living TV");
			Assert.True(p.Sees("TVIcon/tvBg.png")); // a TV's remote, as the installer saved it
			p.Tap("TVIcon/Power.png");
			p.Printed("<- InfraredControl 1/52 \\[(01-01-06)-"); // port 1, channel 1, power
		});

		[Fact] // the socket module's page; its Heater channel made a socket, put in the room and switched; the TV socket's watts
		public void Sockets() => RunInstalled(p =>
		{
			var socket = p.Gateway.Table.Find(1, 12);
			OpenInstaller(p);
			OpenModule(p, "Super gateway", "Socket 2CH");
			p.Tap("Heater socket");
			p.Tap("Light/Check.png"); // "Electrical control"
			p.TapBeside("Flat", "Item/Back.png"); // the installer's own
			p.Tap("Item/Back.png");
			p.Tap("Rooms");
			p.Tap("Living");
			p.Tap("Item/Editor.png");
			p.TapBeside("Heater socket", "SyterioAdd/Choose.png");
			p.TapBeside("TV socket", "SyterioAdd/Choose.png");
			p.Tap("Confirm");
			p.Tap("Item/Back.png");
			p.Tap("Category");
			p.Tap("Light/Socket.png");
			TapBesideLabel(p, "Living-Heater socket", "Item/SwitchClose.png");
			Assert.True(Phone.WaitFor(() => socket.FindLoop(2).Level == 100));
			TapBesideLabel(p, "Living-TV socket", "Item/SwitchClose.png");
			Assert.True(Phone.WaitFor(() => socket.FindLoop(1).Level == 100));
			Assert.True(p.Sees("120 W", 25)); // read every 10 s
		});
	}
}
