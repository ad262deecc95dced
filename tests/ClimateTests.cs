extern alias BusGatewayStandIn;
using System.IO;
using System.Linq;
using Shared;
using Xunit;
using GW = BusGatewayStandIn::BusGateway;

namespace Tests
{
	/// <summary>Favorites, climate and sensor tests on the installed phone (RunInstalled); the devices the room "Living"
	/// lacks (fresh air, motion sensor) are added to it through the room's device picker first.</summary>
	public class ClimateTests : PhoneTest
	{
		/// <summary>Rooms, "Living", its edit: the devices ticked in the picker and confirmed.</summary>
		static void AddToLiving(Phone p, params string[] devices)
		{
			p.Tap("Rooms");
			p.Tap("Living");
			p.Tap("Item/Editor.png");
			foreach (var device in devices)
				p.TapBeside(device, "SyterioAdd/Choose.png");
			p.Tap("Confirm");
			Assert.True(p.Sees(devices[0]));
			p.Tap("Item/Back.png");
		}

		[Fact] // two devices picked for the Favorite page, one switched there; two sensors chosen for its panel follow the gateway
		public void Favorites() => RunInstalled(p =>
		{
			p.Tap("Item/Editor.png");
			p.TapBeside("Living wall", "SyterioAdd/Choose.png");
			p.TapBeside("Living AC", "SyterioAdd/Choose.png");
			p.Tap("Confirm");
			Assert.True(p.Sees("Living AC"));
			p.TapBeside("Living wall", "Item/SwitchClose.png");
			Assert.True(Phone.WaitFor(() => p.Gateway.Table.Find(1, 10).FindLoop(2).Level == 100));
			p.Tap("Sensor/Sensor.png");
			p.Tap("Item/Check.png"); // enable indoor sensors
			p.Tap("Temperature source: ");
			p.Tap("Living temperature");
			p.Tap("PM2.5 source: ");
			p.Tap("Living PM2.5");
			p.Tap("Confirm");
			Assert.True(p.Sees("Living PM2.5") && p.Sees("23") && p.Sees("12"));
			p.Gateway.SetLevel(p.Gateway.Table.Find(1, 40), 1, 27);
			p.Gateway.SetLevel(p.Gateway.Table.Find(1, 43), 1, 35);
			Assert.True(p.Sees("27") && p.Sees("35"));
		});

		[Fact] // two thermostats in the room show each its own readings; the thermostat host's readings shown, a mode change sent to it; on its extension's page a tap shows the other face at once
		public void Thermostat() => RunInstalled(p =>
		{
			var thermostat = p.Gateway.Table.Find(1, 35); // a second extension on it
			thermostat.Loops.Add(new GW.Loop { LoopID = 2, Name = "Bedroom thermostat", ExtensionID = 2, Level = 1, RealType = thermostat.Type, Values = new float[] { 0, 0, 0, 0, 0, 0, 0, 0, 27, 24, 60, 50 } });
			p.Tap("Settings");
			p.Tap("House list");
			p.Tap("Item/Right.png");
			p.Tap("Super gateway");
			p.Tap("Gateway list");
			Assert.True(Phone.WaitFor(() => File.Exists(Path.Combine(Phone.Documents, "Equipment_Thermostat_1_35_02")), 60));
			p.TapBeside("Flat", "Item/Back.png");
			p.Tap("Item/Back.png");
			AddToLiving(p, "Thermostat", "Bedroom thermostat"); // its extension's row on the host page
			p.Tap("Living");
			Assert.True(p.Sees("22°C") && p.Sees("27°C")); // extensions 1 and 2
			p.Tap("Item/Back.png");
			p.ShowCategory("Thermostat");
			p.Tap("CapillaryAC/CapillaryACIcon.png");
			Assert.True(p.Sees("650") && p.Sees("23.5")); // CO2, indoor temperature
			p.Tap("CapillaryAC/Dehumidification.png");
			Assert.True(Phone.WaitFor(() => p.Gateway.Table.Find(1, 35).FindLoop(1).State[2] == 4)); // mode 4 dehumidification
			p.Tap("CapillaryAC/ThermometerIcon.png");
			Assert.True(p.Sees("Real-time humidity")); // the face turns by itself every five seconds
			p.Tap("Real-time humidity");
			Assert.True(p.Sees("Real-time temp.", 1));
		});

		[Fact] // the fresh air unit's switch shows it on; one tap switches it off; the installer renames it and its module's page lists the new name
		public void FreshAir() => RunInstalled(p =>
		{
			AddToLiving(p, "Fresh air"); // its category shows with it
			p.Tap("Category");
			p.Tap("FreshAir/FreshAir.png");
			Assert.True(p.Sees("Living - Fresh air"));
			p.Tap("Item/SwitchOpen.png");
			Assert.True(Phone.WaitFor(() => p.Gateway.Table.Find(1, 34).FindLoop(1).State[1] == 0));
			Assert.True(p.Sees("Item/SwitchClose.png"));

			p.Tap("Item/Back.png");
			p.Tap("Settings");
			p.Tap("House list");
			p.Tap("Item/Right.png");
			p.Tap("Super gateway");
			p.Tap("Gateway list");
			p.Tap("Fresh air"); // the module
			p.Tap("Item/Right.png"); // its channel's page
			p.Tap("Item/Editor.png");
			p.Type("Fresh air", "Hall fresh air");
			p.Tap("Item/EditorSelected.png");
			Assert.True(Phone.WaitFor(() => p.Gateway.Table.Find(1, 34).FindLoop(1).Name == "Hall fresh air"));
			p.Tap("Item/Back.png"); // the channel list, as it was drawn
			p.Tap("Item/Back.png");
			p.Tap("Gateway");
			p.Tap("MAC:0A.1B.2C.3D.4E.5F.60.73"); // the super gateway again
			p.Tap("Gateway list");
			p.Tap("Fresh air"); // the module: its channels read from what was saved
			Assert.True(p.Sees("Hall fresh air"));
		});

		[Fact] // the AC page asks the panel its temperature unit and shows the indoor temperature in it
		public void AirConditionerFahrenheit() => RunInstalled(p =>
		{
			p.Gateway.Table.Find(1, 30).Settings["PanelTempType"] = "01"; // the unit answers Fahrenheit
			p.Tap("Category");
			p.Tap("AC/AC.png");
			p.Tap("AC/ACRefrigeration.png");
			Assert.True(p.Sees("75°F")); // 24 °C
		});

		[Fact] // the sensor's live value; its history chart shows the day's average of what the gateway reported to the cloud
		public void SensorHistory() => RunInstalled(p =>
		{
			p.Tap("Category");
			p.Tap("Sensor/Sensor.png");
			p.Tap("Item/Right.png");
			Assert.True(p.Sees("23"));
			p.Gateway.SetLevel(p.Gateway.Table.Find(1, 40), 1, 26);
			p.Gateway.SetLevel(p.Gateway.Table.Find(1, 40), 1, 30);
			Assert.True(p.Sees("30"));
			Assert.True(Phone.WaitFor(() => { lock (p.Cloud.Store.Lock) return p.Cloud.Store.Data.Sensors.Count(s => s.DeviceID == 40) == 2; }));
			p.Tap("Temp");
			View chart = null;
			Assert.True(Phone.WaitFor(() => (chart = p.Reachable().OfType<MyEchartsView>().FirstOrDefault()) != null
				&& Phone.Ui(() => chart.Describe()).EndsWith(System.DateTime.Now.ToString("MM/dd") + "=28")), Phone.Ui(() => chart?.Describe()));
		});

		[Fact] // the motion sensor's page shows a trigger on the gateway side
		public void MotionSensor() => RunInstalled(p =>
		{
			AddToLiving(p, "Hall motion"); // its category (Sensor) shows with it
			p.Tap("Category");
			p.Tap("Sensor/SensorNew.png");
			p.Tap("Item/Right.png");
			Assert.True(p.Sees("Online"));
			p.Gateway.SetLevel(p.Gateway.Table.Find(1, 44), 1, 1);
			Assert.True(p.Sees("Triggered"));
		});
	}
}
