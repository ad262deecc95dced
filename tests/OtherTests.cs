using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone;
using Xunit;

namespace Tests
{
	/// <summary>The cloud stand-in on the address the app's settings give for app updates and door-lock pushes
	/// (Resources/Settings.json), and a UI thread as the host runs it.</summary>
	public class OtherFixture : CloudFixture
	{
		readonly Thread ui;

		public OtherFixture() : base(new Uri(AppSettings.Get("UserSettingView.UpdateInfoUrl", "")).Port)
		{
			ui = new Thread(Application.RunMainLoop) { IsBackground = true };
			ui.Start();
		}

		public override void Dispose()
		{
			Application.StopMainLoop();
			base.Dispose();
		}
	}

	[CollectionDefinition("Other", DisableParallelization = true)]
	public class OtherCollection : ICollectionFixture<OtherFixture> { }

	[Collection("Other")]
	public class OtherTests
	{
		readonly OtherFixture f;

		public OtherTests(OtherFixture f) { this.f = f; }

		/// <summary>Runs action on the UI thread and waits for it.</summary>
		static void Ui(Action action)
		{
			using (var done = new ManualResetEventSlim())
			{
				Exception error = null;
				Application.RunOnMainThread(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
				Assert.True(done.Wait(10000));
				if (error != null) throw error;
			}
		}

		static bool WaitFor(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
			return condition();
		}

		static T Find<T>(View root, Func<T, bool> match) where T : View
		{
			return root.VisibleViews().OfType<T>().FirstOrDefault(match);
		}

		[Fact] // job 1: a newer version on the cloud is offered, downloaded, and handed to the installer
		public void AppUpdate_NewerVersionIsOfferedDownloadedAndInstallRequested()
		{
			var apk = Path.Combine(f.DataDir, "AppDownload", "apk");
			File.WriteAllText(Path.Combine(apk, "app.json"), "{\"CodeIDString\":\"99.1\",\"UpdateVersionType_IOS\":1,\"UpdateVersionType_Android\":1}");
			var package = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("package ", 5000)));
			File.WriteAllBytes(Path.Combine(apk, "app.apk"), package);
			UserConfig.Instance.UpdateVersionType = UpdateVersionType.None;
			MainPage.IsAppStoreVersionNewer = true;

			UserSettingView.CheckVersionInfo();
			Assert.True(WaitFor(() => UserConfig.Instance.UpdateVersionType == UpdateVersionType.Option && !MainPage.IsAppStoreVersionNewer));

			if (Application.Activity == null) Application.Activity = new BaseActivity();
			var progress = new List<string>();
			SharedMethod.SharedMethod.DownloadFile(p => progress.Add(p));
			Assert.Equal("100", progress.Last());
			var saved = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads), "on.apk").Path;
			Assert.Equal(package, File.ReadAllBytes(saved));
			lock (StandIn.ActivityManager.Started)
				Assert.Contains(StandIn.ActivityManager.Started, i => i.Type == "application/vnd.android.package-archive" && i.Data.ToString().EndsWith("/on.apk"));
		}

		[Fact] // job 2: a door-lock push text is stored on the push server and read back for the same lock and user
		public void DoorLockPush_MessageIsStoredAndReadBack()
		{
			var gateway = new OnePortBus { Name = "Gateway", SubnetID = 1, DeviceID = 1, MAC = "0A.1B.2C.3D.4E.5F.60.71" };
			FileUtils.WriteFileByBytes("Equipment_OnePortBus_1_1", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(gateway)));
			UserConfig.Instance.RemoteModeFile = "Equipment_OnePortBus_1_1";
			var doorLock = new DoorLock { Name = "Front door", SubnetID = 1, DeviceID = 51, LoopID = 1, doorLockSceneTargetsMethod = 1, doorLockSceneTargetsUserID = 3 };
			var text = "Front door opened by user 3 at " + DateTime.Now.Ticks;

			var sent = new ManualResetEventSlim();
			FingerprintAndProximityScene scene = null;
			Ui(() => scene = new FingerprintAndProximityScene(doorLock));
			scene.NoticePushServer(text, () => sent.Set());
			Assert.True(sent.Wait(15000));

			var box = new EditText();
			scene.GetOnePushMsg(box);
			var readBack = WaitFor(() => box.Text == text);
			UserConfig.Instance.RemoteModeFile = string.Empty;
			FileUtils.DeleteFile("Equipment_OnePortBus_1_1");
			Assert.True(readBack);
		}

		[Fact] // job 3: a URL camera is added on its page, and a scene is bound to a camera
		public void Cameras_UrlCameraIsAdded_SceneIsBoundToACamera()
		{
			Ui(() => { if (Application.MainPage == null) Application.MainPage = new FrameLayout(); });
			var name = "Porch" + DateTime.Now.Ticks;
			var page = new URLMonitor();
			Ui(() =>
			{
				Application.MainPage.AddChidren(page);
				page.ShowVideoMonitoring();
				Find<Button>(page, b => b.UnSelectedImagePath == "Item/+.png").Tap();
				var dialog = Application.Overlays.Last();
				var fields = dialog.VisibleViews().OfType<EditText>().ToList();
				fields[0].Type(name);
				fields[1].Type("http://127.0.0.1/porch");
				Find<Button>(dialog, b => b.Text == Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.SAVE)).Tap();
			});
			Assert.Contains("MonitorInfo_" + name, MonitorInfo.FilePathList);
			Assert.Equal("http://127.0.0.1/porch", MonitorInfo.GetMonitorByFilePath("MonitorInfo_" + name).URL);
			Ui(() => page.RemoveFromParent());

			var scenePath = "GlobalScene_Away";
			new Scene { Name = "Away" }.Save(scenePath);
			FileUtils.WriteFileByBytes(Scene.GlobalSceneFilePath, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new List<string> { scenePath })));
			var camera = new MonitorData { Id = "CAM" + DateTime.Now.Ticks, Type = "EZVIZ", Remark = "Camera 1" };
			var list = new MonitorAddSceneList();
			Ui(() =>
			{
				Application.MainPage.AddChidren(list);
				list.showVideoMonitoring(camera);
				Find<Button>(list, b => (b.Tag as string) == scenePath).Tap();
				Find<Button>(list, b => b.Text == Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.SAVE)).Tap();
			});
			Assert.Contains(EZMonitor.CommonList.MonitorScenePathList, m => m.Id == camera.Id && m.FileName == scenePath);
		}

		[Fact] // job 4: an account with a video-intercom user signs in on the phone (the host), and the intercom starts with that user
		public void VideoIntercom_AfterLogin_VideoInitReachesTheIntercom()
		{
			var account = "intercom" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
			var saved = MainPage.RequestHttpsHost;
			MainPage.RequestHttpsHost = AppSettings.Get("MainPage.RequestHttpsHost", "");
			try
			{
				Assert.Equal("SUCCESS", MainPage.RequestHttps("SignIn", JsonConvert.SerializeObject(new SignInObj { Account = account, Password = "pw1", Language = "English" }), false, false).StateCode);
			}
			finally
			{
				MainPage.RequestHttpsHost = saved;
			}
			var sip = Guid.NewGuid().ToString("N");
			f.Host.Store.AccountByName(account).AllVisionRegisterDevUserNameGuid = sip;

			var home = Path.Combine(Path.GetTempPath(), "smarthome-intercom-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(home, "Documents"));
			var user = new UserInfo { AccountString = account, Password = Utlis.MD5Encrypt("pw1"), LastTime = DateTime.Now };
			File.WriteAllText(Path.Combine(home, "Documents", UserInfo.GlobalRegisterFile), JsonConvert.SerializeObject(user));
			var start = new System.Diagnostics.ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				UseShellExecute = false,
			};
			start.Environment["HOME"] = home;
			using (var host = System.Diagnostics.Process.Start(start))
			{
				host.StandardInput.WriteLine("wait 4");
				host.StandardInput.WriteLine("quit");
				var output = host.StandardOutput.ReadToEnd();
				Assert.True(host.WaitForExit(60000));
				Assert.Contains("[video] Init sip=" + sip, output);
			}
		}
	}
}
