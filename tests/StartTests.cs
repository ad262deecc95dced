using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;
using Shared;
using Xunit;

// The app keeps its state in statics (bus socket, main page, login), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public static class TestHome
	{
		/// <summary>The app's files (Environment.SpecialFolder.Personal, $HOME/Documents) go to a folder of the test run.</summary>
		[ModuleInitializer]
		public static void Init()
		{
			var home = Path.Combine(Path.GetTempPath(), "smarthome-tests-" + Environment.ProcessId);
			Directory.CreateDirectory(Path.Combine(home, "Documents"));
			Environment.SetEnvironmentVariable("HOME", home);
		}
	}

	/// <summary>The start as a person runs it: the host program (stubs/Host) starts MainActivity on a phone of its own
	/// (a fresh HOME) and prints the first screen.</summary>
	public class StartTests
	{
		static string RunHost(Action<string> preparePhone)
		{
			var home = Path.Combine(Path.GetTempPath(), "smarthome-start-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(home, "Documents"));
			preparePhone(Path.Combine(home, "Documents"));
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				UseShellExecute = false,
			};
			start.Environment["HOME"] = home;
			using (var host = Process.Start(start))
			{
				host.StandardInput.WriteLine("quit");
				var output = host.StandardOutput.ReadToEnd();
				Assert.True(host.WaitForExit(60000));
				return output;
			}
		}

		[Fact]
		public void Start_WithoutSavedUser_ShowsTheLoginScreen()
		{
			var screen = RunHost(phone => { });
			Assert.Contains(" AccountLogin ", screen);
			Assert.Contains("\"Log in\"", screen);
			Assert.Contains("\"Register\"", screen);
		}

		[Fact]
		public void Start_WithSavedUser_ShowsTheHomePageWithItsFourTabs()
		{
			var screen = RunHost(phone =>
			{
				var user = new UserInfo { AccountString = "home@example.com", Password = "0123456789abcdef0123456789abcdef", LastTime = DateTime.Now };
				File.WriteAllText(Path.Combine(phone, UserInfo.GlobalRegisterFile), JsonConvert.SerializeObject(user));
			});
			Assert.DoesNotContain(" AccountLogin ", screen);
			foreach (var tab in new[] { "Favorite", "Category", "Rooms", "Settings" })
			{
				Assert.Contains("\"" + tab + "\"", screen);
			}
		}
	}
}
