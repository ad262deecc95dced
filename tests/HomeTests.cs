using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Tests
{
	/// <summary>Tests of a home: rooms, the gateway found from the cloud, the local or remote
	/// link, backups, messages, the app update.</summary>
	public class HomeTests : PhoneTest
	{
		static string Documents(string file) => Path.Combine(System.Environment.GetEnvironmentVariable("HOME"), "Documents", file);

		[Fact] // a room added with an icon, renamed, deleted
		public void Rooms() => Run(p =>
		{
			p.SignUpWithHome("ann@example.com", "first1");
			p.Tap("Rooms");
			p.Tap("Item/+.png");
			p.Type("Room name", "Kitchen");
			p.Tap("Room/r2.png");
			p.Tap("SAVE");
			Assert.True(p.Sees("Room/r2.png"));
			p.Tap("Item/Editor.png");
			p.Type("Room name", "Galley");
			p.Tap("SAVE");
			Assert.True(p.Sees("Galley"));
			Assert.Contains("Room_Galley", File.ReadAllText(Documents("RoomList")));
			p.Tap("Item/Editor.png");
			p.Tap("Delete");
			p.Tap("Confirm");
			Assert.True(p.Sees("Item/+.png"));
			Assert.False(p.Sees("Galley", 1));
			Assert.DoesNotContain("Room_Galley", File.ReadAllText(Documents("RoomList")));
		});

		[Fact] // at login the home's gateway comes from the cloud and answers on the local bus
		public void GatewayFromCloudAnswersLocally() => Run(p =>
		{
			p.SignUpWithHome("cat@example.com", "first1");
			Assert.False(File.Exists(Documents("Equipment_OnePortBus_1_1")));
			p.LogOutAndIn("first1");
			Assert.True(p.Sees("Category"));
			Assert.True(Phone.WaitFor(() => File.Exists(Documents("Equipment_OnePortBus_1_1"))));
			Assert.Contains("0A.1B.2C.3D.4E.5F.60.71", File.ReadAllText(Documents("Equipment_OnePortBus_1_1")));
			p.Printed("(<- ReadGateWayModelInfo 1/1)"); // asked only after the gateway answered ReadGateway with its MAC
		});

		[Fact] // away from home (no answer on the bus) the app goes over the cloud's broker and switches a light
		public void RemoteOverMqtt() => RunInstalled(p =>
		{
			p.Gateway.Stop(); // the bus is out of reach; the gateway stays on the broker
			p.Tap("Settings");
			p.LogOutAndIn("first1");
			p.Printed("\\[mqtt\\] connected (app-\\S+)[\\s\\S]*<- ReadGateway 1/1"); // the app on the broker, then the gateway asked through it
			Assert.True(Phone.WaitFor(() => Phone.Ui(() => Shared.SimpleControl.Phone.UserMiddle.LinkStatusTip.BackgroundColor) == 0xAA69E64A)); // the cloud-link colour
			p.Tap("Category");
			p.Tap("Item/Light.png");
			p.Tap("Item/SwitchClose.png");
			Assert.True(Phone.WaitFor(() => p.Gateway.Table.Find(1, 10).FindLoop(1).Level == 100));
		});

		[Fact] // a backup of the home goes up to the cloud and brings a deleted room back; a home from the PC tool offers a backup
		public void BackupUpAndDown() => Run(p =>
		{
			p.SignUpWithHome("eve@example.com", "first1");
			p.Tap("Rooms");
			p.Tap("Item/+.png");
			p.Type("Room name", "Kitchen");
			p.Tap("SAVE");
			p.Tap("Settings");
			p.Tap("Backup manage");
			p.Tap("Item/+.png");
			p.Type("Remark", "Monday");
			p.Tap("SAVE");
			Assert.True(p.Sees("File backed up successfully"));
			p.Tap("Close");
			var backup = p.Cloud.Store.Data.Backups.Single();
			Assert.Equal("Monday", backup.Name);
			Assert.Contains("Room_Kitchen", backup.Files);
			p.Tap("Item/Back.png");
			p.Tap("Rooms");
			p.Tap("Item/Editor.png");
			p.Tap("Delete");
			p.Tap("Confirm");
			p.Tap("Settings");
			p.Tap("Backup manage");
			p.Tap("Register/Backup_ restores.png");
			p.Tap("Confirm");
			p.Tap("Close");
			p.Tap("Rooms");
			Assert.True(p.Sees("Kitchen"));
			p.Tap("Settings"); // a backup deleted from another phone, restored from the list shown before: refused, the home kept
			p.Tap("Backup manage");
			Assert.True(p.Sees("Monday"));
			lock (p.Cloud.Store.Lock) p.Cloud.Store.Data.Backups.Clear();
			p.Tap("Register/Backup_ restores.png");
			p.Tap("Confirm");
			Assert.True(p.Sees("No record found"));
			p.Tap("Close");
			p.Tap("Item/Back.png");
			p.Tap("Rooms");
			Assert.True(p.Sees("Kitchen"));
			File.WriteAllText(Documents("UploadConfig"), "{\"IfNeedUploadDataToCloud\":fal"); // the upload state cut short by an interrupted write
			using (var http = new HttpClient()) // a home sent from the PC tool: it is taken and a backup offered
				foreach (var (command, body) in new[] { ("StartUpload", ""), ("NewUploadHomeInfo", "{\"MAC\":\"\"}"), ("FinishUpload", "") })
					http.PostAsync("http://" + Shared.AppSettings.Get("NetWiFi.IpAddress", "") + ":6001/?Command=" + command, new StringContent(body, Encoding.UTF8)).Result.EnsureSuccessStatusCode();
			Assert.True(p.Sees("Upload the backup?"));
		});

		[Fact] // an alarm pushed to the phone is listed under Message alert and cleared
		public void Messages() => Run(p =>
		{
			p.SignUpWithHome("fay@example.com", "first1");
			using (var http = new HttpClient()) // the door lock's alarm text, as Scene alarm setting registers it
				http.PostAsync("http://127.0.0.1:5080/api/AddPushMessage", new StringContent("{\"Mac\":\"0A1B2C3D4E5F6071\",\"SubnetID\":1,\"DeviceID\":51,\"SwitchNum\":211,\"DetailMessage\":\"Low voltage alarm\"}", Encoding.UTF8)).Result.EnsureSuccessStatusCode();
			p.Gateway.SetLevel(p.Gateway.Table.Find(1, 51), 211, 1); // the lock's alarm, as the gateway console's "set 1 51 211 1"
			p.Tap("Read"); // the push's alert
			Assert.True(p.Sees("Low voltage alarm"));
			p.Tap("Clear information");
			p.Tap("Confirm");
			Assert.True(Phone.WaitFor(() => p.Cloud.Store.Data.Messages.Count == 0));
			Assert.False(p.Sees("Low voltage alarm", 1));
		});

		[Fact] // a newer version on the update server is offered, downloaded and handed to the installer
		public void AppUpdate() => Run(p =>
		{
			var apk = Path.Combine(p.Cloud.Store.Dir, "AppDownload", "apk");
			File.WriteAllText(Path.Combine(apk, "app.json"), "{\"CodeIDString\":\"99.1\",\"UpdateVersionType_IOS\":1,\"UpdateVersionType_Android\":1}");
			var package = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("package ", 5000)));
			File.WriteAllBytes(Path.Combine(apk, "app.apk"), package);
			p.Tap("Register");
			p.Type("Account", "gus@example.com");
			p.Type("Password", "first1");
			p.Type("Repeat password", "first1");
			p.Tap("OK");
			p.Tap("Close");
			p.Tap("Log in");
			p.Tap("Ignore"); // offered after login, as the version row offers it
			p.Tap("Settings");
			p.Tap("Version : 2.509032");
			p.Tap("Update");
			Assert.True(Phone.WaitFor(() => { lock (StandIn.ActivityManager.Started) return StandIn.ActivityManager.Started.Any(i => i.Type == "application/vnd.android.package-archive" && i.Data.ToString().EndsWith("/on.apk")); }));
			var saved = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads), "on.apk").Path;
			Assert.Equal(package, File.ReadAllBytes(saved));
		});
	}
}
