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

		[Fact]
		public void SearchFindsThePlayerByItsDescription()
		{
			var found = new ConcurrentBag<A31MusicModel>();
			var done = new ManualResetEventSlim();
			Call(MyMusic, "seach", New(MyMusic), new Action<A31MusicModel>(m => { if (m == null) done.Set(); else found.Add(m); }), 1500, "AllUniqueDeviceName");
			Assert.True(done.Wait(10000));
			var player = found.First(m => m.UniqueDeviceName == f.Host.Player.State.Uuid);
			Assert.Equal("127.0.0.3", player.IPAddress);
			Assert.Equal(49153, player.Port);
			Assert.Equal(f.Host.Player.State.Name, player.Name);
		}

		[Fact]
		public void LocalMusicPlaysPausesTakesTheVolumeAndShowsTheTrack()
		{
			var a31 = Player();
			A31MusicModel.Current = a31;
			var first = new MusicInfo { ID = "audio-item-1", Title = "Phone Song One", Artist = "Phone Artist", Album = "Phone Album", Duration = "00:03:10", SourceType = "Local" };
			var second = new MusicInfo { ID = "audio-item-2", Title = "Phone Song Two", Artist = "Phone Artist", Album = "Phone Album", Duration = "00:02:40", SourceType = "Local" };
			a31.CurrentPlayMusicInfoList = new List<MusicInfo> { first, second };

			Call("Shared.SimpleControl.Phone.Music.A31LocalMusic", "pushList", null, a31, second, "LocalMusic");
			var state = f.Host.Player.State;
			Assert.Equal("PLAYING", state.Transport);
			Assert.Equal("LocalMusic", state.CurrentQueue);
			Assert.Equal(2, state.CurrentIndex);
			Assert.Equal("http://" + new Shared.Net.NetWiFi().IpAddress + ":" + com.renveto.on.Server.Port + "/audio-item-2", state.Queues["LocalMusic"].Tracks[1].Url);

			a31.Pause();
			Until(() => state.Transport == "PAUSED_PLAYBACK", "pause");
			a31.ControlVolume(37);
			Until(() => state.Volume == 37, "volume 37");

			Call(MyMusic, "readStatus", New(MyMusic), a31);
			Assert.Equal("Phone Song Two", a31.A31PlayStatus.Title);
			Assert.Equal("Phone Artist", a31.A31PlayStatus.Artist);
			Assert.Equal("37", a31.A31PlayStatus.vol);
			Assert.Equal("stop", a31.A31PlayStatus.status);

			a31.Play();
			Until(() => state.Transport == "PLAYING", "play");
			a31.Next();
			Until(() => state.CurrentIndex == 1, "next track");
			Call(MyMusic, "readStatus", New(MyMusic), a31);
			Assert.Equal("play", a31.A31PlayStatus.status);
			Assert.Equal("Phone Song One", a31.A31PlayStatus.Title);
		}

		[Fact]
		public void TidalLogsInWithTheStoredUserAndListsPlayableTracks()
		{
			FileUtils.WriteFileByBytes(TidalConfig.FileName, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new TidalConfig { UserName = "listener@home.test", Passwrod = "wrong" })));
			Assert.False(Tidal.Login());
			FileUtils.WriteFileByBytes(TidalConfig.FileName, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new TidalConfig { UserName = "listener@home.test", Passwrod = "tidal-pass" })));
			Assert.True(Tidal.Login());
			Assert.True(Tidal.CurrentTidal.IsLogin);

			var done = new ManualResetEventSlim();
			Tidal.ReadPlayList("tidal/genre/jazz/tracks", null, path => done.Set());
			Assert.True(done.Wait(10000));
			var tracks = Tidal.TempMusicInfoList.FindAll(m => m.Tag == "tidal/genre/jazz/tracks");
			Assert.Equal(new[] { "Blue Hour", "Late Tram" }, tracks.Select(m => m.Title).ToArray());
			Assert.Equal("The Quiet Trio", tracks[0].Artist);

			Tidal.ReadRealUrl(tracks[0]);
			Assert.Equal("http://127.0.0.3:8080/media/t3.wav", tracks[0].URL);
		}

		[Fact]
		public void AirableRadioNeedsTheUserAndPlaysOnThePlayer()
		{
			const string CommonLogin = "SmartHome.UI.SimpleControl.Phone.Music.A31CommonLogin";
			var feeds = AppSettings.Get("AirableUrl", null) + "/view/airable/feeds";
			Assert.Null(Call(CommonLogin, "ReadRadiohome", null, "listener@home.test", "wrong", feeds));
			var home = (Airable)Call(CommonLogin, "ReadRadiohome", null, "listener@home.test", "radio-pass", feeds);
			var jazz = home.content.entries.First(e => e.title == "Jazz");
			var stations = (Airable)Call(CommonLogin, "ReadRadiohome", null, "listener@home.test", "radio-pass", jazz.url);
			Assert.Equal(new[] { "City Jazz 101.5", "Night Owl Jazz" }, stations.content.entries.Select(e => e.title).ToArray());

			FileUtils.WriteFileByBytes(SmartHome.UI.SimpleControl.Phone.Music.RadioConfig.FileName, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new SmartHome.UI.SimpleControl.Phone.Music.RadioConfig { UserName = "listener@home.test", Passwrod = "radio-pass" })));
			var a31 = Player();
			a31.CnRadioInfoList = stations.content.entries.Select(e => new MusicInfo { URL = e.url, Title = e.title }).ToList();
			Call("SmartHome.UI.SimpleControl.Phone.Music.A31RadioList", "pushList", New("SmartHome.UI.SimpleControl.Phone.Music.A31RadioList"), a31, "1", "Jazz");
			var state = f.Host.Player.State;
			Assert.Equal("PLAYING", state.Transport);
			Assert.Equal("Jazz", state.CurrentQueue);
			Assert.Equal("http://127.0.0.3:8080/media/s4.wav", state.Queues["Jazz"].Tracks[0].Url);
			Assert.Equal("Night Owl Jazz", state.Queues["Jazz"].Tracks[0].Title);
		}

		[Fact]
		public void AlbumPictureComesFromTheSongSearch()
		{
			var path = FileUtils.DownLoadImageFormBaidu("Open Road", "Leo Marsh");
			Assert.NotNull(path);
			Assert.EndsWith("AlbumArtistImage_Open Road", path);
			Assert.Equal((byte)'B', File.ReadAllBytes(path)[0]);
		}
	}
}
