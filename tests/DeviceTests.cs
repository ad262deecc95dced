using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>Device tests, on the installed phone (RunInstalled): the room "Living" holds a light, a curtain, an AC,
	/// a floor heating and a temperature sensor of the gateway stand-in; the security module and the
	/// door lock have categories of their own.</summary>
	public class DeviceTests : PhoneTest
	{
		static int Level(Phone p, byte subnet, byte device, int loop) => p.Gateway.Table.Find(subnet, device).FindLoop(loop).Level;

		[Fact] // the light switched on, then dimmed
		public void Lights() => RunInstalled(p =>
		{
			p.Tap("Category");
			p.Tap("Item/Light.png");
			p.Tap("Item/SwitchClose.png");
			Assert.True(Phone.WaitFor(() => Level(p, 1, 10, 1) == 100));
			Assert.True(p.Sees("Item/SwitchOpen.png"));
			p.Seek(0, 40);
			Assert.True(Phone.WaitFor(() => Level(p, 1, 10, 1) == 40));
			// A light scene of the room's light page replays a mixed switch (from the PC tool) on its physical loop; an
			// edit keeps its RGB light.
			ExtrasTests.PcToolUpload("Equipment_LightMixSwitch_1_11_03", "{\"Name\":\"Garden lamp\",\"Type\":\"LightMixSwitch\",\"SubnetID\":1,\"DeviceID\":11,\"LoopID\":3,\"PhysicsLoopID\":2}");
			ExtrasTests.PcToolUpload("Equipment_LightRGB_1_10_03", "{\"Name\":\"Strip\",\"Type\":\"LightRGB\",\"SubnetID\":1,\"DeviceID\":10,\"LoopID\":3}");
			p.Tap("Item/Back.png");
			p.Tap("Rooms");
			p.Tap("Living");
			p.Tap("Item/Editor.png");
			p.TapBeside("Garden lamp", "SyterioAdd/Choose.png");
			p.TapBeside("Strip", "SyterioAdd/Choose.png");
			p.Tap("Confirm");
			p.Tap("Item/Back.png");
			p.Tap("Category");
			p.Tap("Item/Light.png");
			p.Tap("Living");
			p.Tap("Item/SwitchClose.png"); // the switches' rows come first
			Assert.True(Phone.WaitFor(() => Level(p, 1, 11, 2) == 100));
			p.Tap("Light/UserLightAddScene.png");
			p.Tap("Garden lamp");
			p.Tap("Strip");
			p.Type("Remark", "Garden");
			p.Tap("SAVE");
			p.Gateway.Table.Find(1, 11).FindLoop(2).Level = 0;
			p.Tap("Garden");
			Assert.True(Phone.WaitFor(() => Level(p, 1, 11, 2) == 100));
			p.LongPress("Garden");
			p.Tap("SAVE");
			Assert.Contains("_LightLogic_1_10_03", File.ReadAllText(Path.Combine(Phone.Documents, "Living_LightScene_Garden")));
		});

		[Fact] // the curtain opened, then closed
		public void Curtain() => RunInstalled(p =>
		{
			p.Tap("Category");
			p.Tap("Curtain/Curtain.png");
			Assert.True(p.Sees("Living-Living curtain"));
			p.Tap("Curtain/CurtainOpen.png");
			Assert.True(Phone.WaitFor(() => Level(p, 1, 20, 1) == 1)); // 1 open
			p.Tap("Curtain/CurtainClose.png");
			Assert.True(Phone.WaitFor(() => Level(p, 1, 20, 1) == 2)); // 2 close
		});

		[Fact] // the AC switched on in the category, off on its own page; the AC panel on and at once 1° down on its page
		public void AirConditioner() => RunInstalled(p =>
		{
			var ac = p.Gateway.Table.Find(1, 30).FindLoop(1);
			var panel = p.Gateway.Table.Find(1, 31).FindLoop(1);
			p.Tap("Rooms");
			p.Tap("Living");
			p.Tap("Item/Editor.png");
			p.TapBeside("Bedroom AC", "SyterioAdd/Choose.png");
			p.Tap("Confirm");
			p.Tap("Item/Back.png");
			p.Tap("Category");
			p.Tap("AC/AC.png");
			Assert.True(p.Sees("Living - Living AC"));
			p.Tap("Item/SwitchClose.png");
			Assert.True(Phone.WaitFor(() => ac.State?[8] == 1)); // power on
			Assert.True(p.Sees("Item/SwitchOpen.png"));
			p.Tap("AC/ACRefrigeration.png"); // the AC's page
			System.Threading.Thread.Sleep(1000); // the page holds back a change within 0.8 s of the last
			p.Tap("FH/FH_Switch_on.png");
			Assert.True(Phone.WaitFor(() => ac.State[8] == 0));
			p.Tap("Item/Back.png");
			p.Tap("Living - Bedroom AC");
			System.Threading.Thread.Sleep(1000);
			var cool = panel.Keys[4];
			p.Tap("FH/FH_Switch.png");
			p.Tap("AC/ac-1.png"); // within 0.8 s of the power: its own send
			Assert.True(Phone.WaitFor(() => panel.Keys[4] == cool - 1)); // key 4, the cool temperature
		});

		[Fact] // a scene made of the light at 70 %, another not renamed onto it, run from the scene list, deleted
		public void Scenes() => RunInstalled(p =>
		{
			p.Tap("Category");
			p.Tap("Scene/Scene.png");
			p.Tap("Living");
			p.Tap("Item/SceneAdd.png");
			p.Type("Scene name", "Movie");
			p.Tap("SAVE");
			p.LongPress("Movie");
			p.Tap("Item/UserSceneEditIcon.png");
			p.Tap("Add new device");
			p.Tap("Living ceiling");
			p.Tap("Confirm");
			p.Tap("Living ceiling");
			p.Seek(0, 70);
			p.Tap("SAVE");
			p.Tap("Item/Back.png");
			p.Tap("Item/SceneAdd.png");
			p.Type("Scene name", "Night");
			p.Tap("SAVE");
			p.LongPress("Night");
			p.Tap("Item/UserSceneEditIcon.png");
			p.Tap("Item/Editor.png");
			p.Type("Scene name", "Movie"); // renamed onto Movie
			p.Tap("SAVE");
			Assert.True(p.Sees("The same name already exists"));
			p.Tap("Close");
			p.Tap("Item/PositioningDialogBack.png");
			p.Tap("Item/Back.png");
			p.Gateway.SetLevel(p.Gateway.Table.Find(1, 10), 1, 0); // off again (the slider above tried the level)
			p.Tap("Movie");
			Assert.True(Phone.WaitFor(() => Level(p, 1, 10, 1) == 70));
			p.LongPress("Movie");
			p.Tap("Item/UserSceneDelIcon.png");
			Assert.DoesNotContain("RoomScene_Living_Movie", File.ReadAllText(Path.Combine(Phone.Documents, "Room_Living"))); // the room's scene list
			Assert.False(File.Exists(Path.Combine(Phone.Documents, "RoomScene_Living_Movie")));
		});

		[Fact] // the PC tool's universal device, put in the room, switched on and off on the room's page of its category
		public void UniversalDevice() => RunInstalled(p =>
		{
			ExtrasTests.PcToolUpload("Equipment_UniversalDevice_1_90_01", "{\"Name\":\"Garden pump\",\"SubnetID\":1,\"DeviceID\":90,\"LoopID\":1,\"ActionType\":2,\"SendBytes\":[3]}");
			p.Tap("Rooms");
			p.Tap("Living");
			p.Tap("Item/Editor.png");
			p.TapBeside("Garden pump", "SyterioAdd/Choose.png");
			p.Tap("Confirm");
			p.Tap("Item/Back.png");
			p.Tap("Category");
			p.Tap("UniversalDevice/UniversalDevice.png");
			p.Tap("Living");
			p.Tap("ON");
			Assert.True(Phone.WaitFor(() => p.Gateway.Table.Find(1, 90).Switches.TryGetValue(3, out var on) && on == 255)); // switch 3 on
			p.Tap("OFF");
			Assert.True(Phone.WaitFor(() => p.Gateway.Table.Find(1, 90).Switches[3] == 0));
		});

		[Fact] // the floor heating switched on on its page
		public void FloorHeat() => RunInstalled(p =>
		{
			p.Tap("Category");
			p.Tap("Item/FloorHeating.png");
			p.Tap("Living-Kitchen fl"); // its page reads the module's state
			System.Threading.Thread.Sleep(1000); // the page holds back a change within 0.8 s of the last
			p.Tap("FH/FH_Switch.png");
			Assert.True(Phone.WaitFor(() => (p.Gateway.Table.Find(1, 33).FindLoop(1).State?[1] & 0x0F) == 1)); // status on
			Assert.True(p.Sees("FH/FH_Switch_on.png"));
		});

		[Fact] // the area armed "leave home", then disarmed with the arm password
		public void Security() => RunInstalled(p =>
		{
			p.ShowCategory("Security");
			p.Tap("Item/Security.png");
			p.Tap("House");
			p.Tap("Leave home");
			Assert.True(p.Sees("Armed successfully"));
			p.Tap("Close");
			Assert.Equal(2, p.Gateway.Table.Find(1, 60).FindLoop(1).Level);
			p.Tap("Disarm");
			for (int i = 0; i < 8; i++)
				p.Tap("TV/TV2_10.png"); // 0
			p.Tap("Confirm");
			Assert.True(p.Sees("Disarmed successfully"));
			Assert.Equal(6, p.Gateway.Table.Find(1, 60).FindLoop(1).Level);
		});

		[Fact] // the lock's records listed, the lock unlocked remotely after setting the unlock password; a user's scene without targets refused, one the lock took only in part kept
		public void DoorLock() => RunInstalled(p =>
		{
			p.Tap("Category");
			p.Tap("DoorLockPic/doorLockHomePage.png");
			p.Tap("Front door lock");
			p.Tap("Unlock record");
			Assert.True(p.Sees("Mom"));
			p.Tap("Item/Back.png");
			p.Tap("Remotely unlock");
			p.Tap("Set now");
			p.Type("Set a 6-digit password", "135790");
			p.Type("Confirm password", "135790");
			p.Tap("OK");
			p.Type("Enter a 6-digit password", "135790");
			p.Tap("DoorLockPic/door_lock_close.png");
			Assert.True(Phone.WaitFor(() => Level(p, 1, 51, 1) == 1)); // unlocked through the lock's session key
			// Scenes for the lock's user: one without targets is refused and the lock gets nothing; one whose last
			// target the lock no longer answers is kept as the user's scene, with a tip that some targets failed.
			var lockLoop = p.Gateway.Table.Find(1, 51).FindLoop(1);
			ExtrasTests.PcToolUpload("GlobalScene_Empty", "{\"Name\":\"Empty\"}");
			ExtrasTests.PcToolUpload("GlobalScene_Movie", "{\"Name\":\"Movie\",\"DeviceFilePathList\":[\"Equipment_LightDimming_1_10_01\",\"Equipment_CurtainModel_1_20_01\"]}");
			p.Tap("Item/Back.png");
			p.Tap("User management");
			p.Tap("Unedited fingerprint");
			p.TapBeside("Mom", "DoorLockPic/door_lock_unedit_scene.png");
			p.Tap("Empty");
			Assert.True(p.Sees("No targets set, so control failed"));
			Assert.Empty(lockLoop.Slots); // not even the clear
			var silent = new System.Threading.Thread(() =>
			{
				while (lockLoop.Slots.Count < 2) // the clear and the light
					System.Threading.Thread.SpinWait(20);
				lockLoop.LoopID = 0; // the lock stops answering before the curtain
			}) { IsBackground = true };
			silent.Start();
			p.Tap("Movie");
			Assert.True(p.Sees("Some targets failed to set"));
			Assert.True(Phone.WaitFor(() => File.ReadAllText(Path.Combine(Phone.Documents, "Equipment_DoorLock_1_51_01")).Contains("GlobalScene_Movie")));
		});
	}
}
