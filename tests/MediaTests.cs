using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
	/// <summary>The network music player, cameras, the video intercom, the biometric prompt.</summary>
	public class MediaTests : PhoneTest
	{
		[Fact] // a URL camera added on the monitor page
		public void Cameras() => Run(p =>
		{
			p.SignUpWithHome("ann@example.com", "first1");
			p.ShowCategory("Monitor");
			p.Tap("Item/Monitor.png");
			p.Tap("URL");
			p.Tap("Item/+.png");
			p.Type("Please enter monitor name", "Porch");
			p.Type("URL", "http://127.0.0.1/porch");
			p.Tap("SAVE");
			Assert.True(p.Sees("Porch"));
			Assert.Contains("http://127.0.0.1/porch", File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents", "MonitorInfo_Porch")));
		});

		[Fact] // the music page finds the network player; its row's slider sets the player's volume
		public void MusicPlayer() => Run(p =>
		{
			p.SignUpWithHome("bob@example.com", "first1");
			p.ShowCategory("Music");
			p.Tap("Item/Music.png");
			Assert.True(p.Sees("Player 3", 20));
			p.Seek(0, 37);
			Assert.True(Phone.WaitFor(() => p.Music.Player.State.Volume == 37));

			// the equalizer of a slow player: its levels come once the tap is over
			p.Tap("Player 3");
			p.Tap("MusicIcon/PlayMusicset.png");
			p.Tap("MusicIcon/set.png");
			p.Music.Dispose();
			var slow = new TcpListener(IPAddress.Parse(p.Music.Address), 8899);
			slow.Start();
			var tapped = new ManualResetEventSlim();
			Task.Run(() =>
			{
				using var player = slow.AcceptTcpClient();
				tapped.Wait(5000);
				var levels = Encoding.UTF8.GetBytes("MCU+PAS+EQ:treble:7&MCU+PAS+EQ:bass:5");
				var frame = new byte[20 + levels.Length];
				frame[4] = (byte)levels.Length;
				levels.CopyTo(frame, 20);
				player.GetStream().Write(frame);
			});
			p.Tap("Equalizer");
			tapped.Set();
			Assert.True(p.Sees("+2db"));
			slow.Stop();
		});

		[Fact] // an account with an intercom user starts the intercom at login and opens it from its category
		public void VideoIntercom() => Run(p =>
		{
			p.SignUpWithHome("cat@example.com", "first1");
			var sip = Guid.NewGuid().ToString("N");
			p.Cloud.Store.AccountByName("cat@example.com").AllVisionRegisterDevUserNameGuid = sip; // the intercom service's user
			p.LogOutAndIn("first1");
			p.Printed("\\[video\\] Init sip=(" + sip + ")");
			p.Tap("Category");
			p.Tap("VideoIntercom/VideoIntercom.png");
			p.Printed("\\[video\\] ShowVideo sip=(" + sip + ")");
		});

		[Fact] // the biometric-prompt example, as it is run: the enrolled finger passes, another fails
		public void BiometricPrompt()
		{
			// Not a phone test: the binding is not joined to the app; the example is how it runs.
			foreach (var (finger, callback) in new[] { ("right thumb", "OnAuthenticationSucceeded"), ("left thumb", "OnAuthenticationFailed") })
			{
				var start = new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "BiometricPrompt.dll"), finger }) { RedirectStandardOutput = true };
				using (var example = Process.Start(start))
				{
					var output = example.StandardOutput.ReadToEnd();
					example.WaitForExit();
					Assert.Contains("callback: " + callback, output);
					Assert.Contains("prompt showed: Unlock", output);
				}
			}
		}
	}
}
