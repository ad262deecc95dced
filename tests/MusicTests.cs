using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.SimpleControl.Phone.Music;
using Xunit;

namespace Tests
{
	/// <summary>Starts the music player stand-in (stubs/MusicPlayer) on 127.0.0.3 in this process, with its
	/// catalogue, after checking that the app's music addresses (Resources/Settings.json) point at it.</summary>
	public class MusicPlayerFixture : IDisposable
	{
		public MusicPlayer.MusicHost Host;
		public string DataDir;

		public MusicPlayerFixture()
		{
			// Nothing may leave this machine: without these settings the app would call the real hosts.
			Assert.Equal("127.0.0.3", AppSettings.Get("MusicSsdpAddress", null));
			Assert.Equal("1900", AppSettings.Get("MusicSsdpPort", null));
			Assert.Equal("http://127.0.0.3:8080/airable", AppSettings.Get("AirableUrl", null));
			Assert.Equal("http://127.0.0.3:8080/baidu", AppSettings.Get("BaiduMusicUrl", null));
			DataDir = Path.Combine(Path.GetTempPath(), "musictests_" + Guid.NewGuid().ToString("N"));
			Host = MusicPlayer.MusicHost.Start("127.0.0.3", DataDir);
		}

		public void Dispose()
		{
			Host.Dispose();
			try { Directory.Delete(DataDir, true); } catch { }
		}
	}

	[CollectionDefinition("Music", DisableParallelization = true)]
	public class MusicCollection : ICollectionFixture<MusicPlayerFixture> { }

	/// <summary>Job 28: the network music player and the music services, through the app's music pages.</summary>
	[Collection("Music")]
	public class MusicTests
	{
		readonly MusicPlayerFixture f;
		static readonly Assembly App = typeof(A31MusicModel).Assembly;

		public MusicTests(MusicPlayerFixture f)
		{
			this.f = f;
		}

		// The music pages are internal classes and their handlers private methods: reached by name.
		static object Call(string type, string method, object target, params object[] args)
		{
			var m = App.GetType(type, true).GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		static object New(string type)
		{
			return Activator.CreateInstance(App.GetType(type, true), true);
		}

		static void Until(Func<bool> condition, string what)
		{
			var end = DateTime.Now.AddSeconds(10);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "timed out waiting for " + what);
				Thread.Sleep(50);
			}
		}

		static A31MusicModel Player()
		{
			return new A31MusicModel { IPAddress = "127.0.0.3", Port = 49153, ServerClientType = 0 };
		}

		const string MyMusic = "Shared.SimpleControl.Phone.Music.MyMusic";

		[Fact] // job 28: the music page finds the player, plays a Tidal track and the phone's own music, pauses, sets the volume, shows the track
		public void Job28_NetworkPlayerPlaysServiceAndPhoneMusic()
		{
			var found = new ConcurrentBag<A31MusicModel>();
			var done = new ManualResetEventSlim();
			Call(MyMusic, "seach", New(MyMusic), new Action<A31MusicModel>(m => { if (m == null) done.Set(); else found.Add(m); }), 1500, "AllUniqueDeviceName");
			Assert.True(done.Wait(10000));
			var a31 = found.First(m => m.UniqueDeviceName == f.Host.Player.State.Uuid);
			Assert.Equal(f.Host.Player.State.Name, a31.Name);
			A31MusicModel.Current = a31;
			var state = f.Host.Player.State;

			// A Tidal track, with the stored user.
			FileUtils.WriteFileByBytes(TidalConfig.FileName, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new TidalConfig { UserName = "listener@home.test", Passwrod = "tidal-pass" })));
			Assert.True(Tidal.Login());
			var read = new ManualResetEventSlim();
			Tidal.ReadPlayList("tidal/genre/jazz/tracks", null, path => read.Set());
			Assert.True(read.Wait(10000));
			var jazz = Tidal.TempMusicInfoList.FindAll(m => m.Tag == "tidal/genre/jazz/tracks");
			Call("SmartHome.UI.SimpleControl.Phone.Music.A31NewPage", "tidalpushList", null, jazz[1], jazz);
			Until(() => state.Transport == "PLAYING" && state.Queues[state.CurrentQueue].Tracks[state.CurrentIndex - 1].Title == "Late Tram", "the Tidal track");

			// The phone's own music: read from its Music folder and served by its HTTP listener to the player.
			var folder = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryMusic).Path, "Test Artist " + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "Test Album"));
			var wav = new byte[44 + 8000 * 30];
			Encoding.ASCII.GetBytes("RIFF").CopyTo(wav, 0);
			Encoding.ASCII.GetBytes("WAVEfmt ").CopyTo(wav, 8);
			BitConverter.GetBytes(8000).CopyTo(wav, 28);
			File.WriteAllBytes(Path.Combine(folder, "Test Album", "Phone Song.wav"), wav);
			try
			{
				Shared.SimpleControl.CommonPage.InitHttpListener();
				com.renveto.on.Server.LoadMusic();
				var song = MusicInfo.MusicInfoList.Single(m => m.Data.StartsWith(folder));
				Assert.Equal("Phone Song", song.Title);
				Assert.Equal("00:00:30", song.Duration);
				a31.CurrentPlayMusicInfoList = MusicInfo.MusicInfoList;
				Call("Shared.SimpleControl.Phone.Music.A31LocalMusic", "pushList", null, a31, song, "LocalMusic");
				Assert.Equal("PLAYING", state.Transport);
				Until(() => state.LastFetch == song.URL + ": 65536 bytes", "the player fetching the phone's file");

				a31.Pause();
				Until(() => state.Transport == "PAUSED_PLAYBACK", "pause");
				a31.ControlVolume(37);
				Until(() => state.Volume == 37, "volume 37");
				Call(MyMusic, "readStatus", New(MyMusic), a31);
				Assert.Equal("Phone Song", a31.A31PlayStatus.Title);
				Assert.Equal(Path.GetFileName(folder), a31.A31PlayStatus.Artist);
				Assert.Equal("37", a31.A31PlayStatus.vol);
				Assert.Equal("stop", a31.A31PlayStatus.status);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}

	/// <summary>The bus music module (1/70 of the gateway stand-in), controlled over the bus as the music page's module row does.</summary>
	[Collection("Cloud")]
	public class BusMusicTests : IClassFixture<BusGatewayFixture>
	{
		readonly BusGatewayFixture bus;

		public BusMusicTests(BusGatewayFixture bus)
		{
			this.bus = bus;
			Shared.SimpleControl.CommonPage.IsRemote = false;
			Control.IsCanLocal = true;
		}

		[Fact] // job 28 (bus music module, in place of Sonos, job 29)
		public void BusMusicModule_SwitchedOnAndVolumeSet()
		{
			var module = new MusicModel { SubnetID = 1, DeviceID = 70, CurVol = "0" };
			var room = new Room { Name = "Music test" };
			room.DeviceList.Add(module);
			Room.Lists.Add(room);
			try
			{
				Assert.NotNull(Control.ControlBytesSendHasReturn(Command.ControlMusicModel, 1, 70, MusicModel.MusiceBytes("*Z1ON")));
				Assert.NotNull(Control.ControlBytesSendHasReturn(Command.ControlMusicModel, 1, 70, MusicModel.MusiceBytes("*Z1VOL" + (79 - 50))));
				var device = bus.Gateway.Table.Find(1, 70);
				Assert.True(device.MusicOn);
				Assert.Equal(29, device.MusicVolume);
				for (int i = 0; i < 50 && module.CurVol != "29"; i++) Thread.Sleep(100);
				Assert.Equal("29", module.CurVol);
			}
			finally
			{
				Room.Lists.Remove(room);
			}
		}
	}
}
