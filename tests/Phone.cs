extern alias BusGatewayStandIn;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Shared;
using Xunit;
using GW = BusGatewayStandIn::BusGateway;

// The app keeps its state in statics and the stand-ins take fixed ports: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>A phone test: its body runs in a process of its own (a fresh phone, fresh stand-ins: the cloud, the bus
	/// gateway, the music player on the settings' addresses), with MainActivity started there as the host starts it.</summary>
	public abstract class PhoneTest
	{
		/// <summary>A phone (home/) and cloud (cloud/) the installer set up through the screens (Installation), once a run.</summary>
		static string installed;
		static Exception installFailed; // the tests on it fail at once after a failed installation

		protected void Run(Action<Phone> body, [CallerMemberName] string test = null) => Run(body, false, test);

		/// <summary>Runs the body on a copy of the installed phone and cloud: logged in, the gateway's devices found by
		/// the installer's search and put in the room "Living".</summary>
		protected void RunInstalled(Action<Phone> body, [CallerMemberName] string test = null) => Run(body, true, test);

		void Run(Action<Phone> body, bool onInstalled, string test)
		{
			if (Phone.Current != null)
			{
				body(Phone.Current);
				return;
			}
			if (onInstalled && installFailed != null)
				throw new Exception("the installation failed", installFailed);
			if (onInstalled && installed == null)
			{
				var dir = Path.Combine(AppContext.BaseDirectory, "installed-phone"); // beside the tests, made anew each run
				if (Directory.Exists(dir))
					Directory.Delete(dir, true);
				try { Child(typeof(Installation).FullName, nameof(Installation.Install), dir, null); }
				catch (Exception e) { installFailed = e; throw; }
				installed = dir;
			}
			Child(GetType().FullName, test, Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N")), onInstalled ? installed : null);
		}

		/// <summary>Runs type.method in a child process with its phone and cloud in dir (copied from the folder from).</summary>
		static void Child(string type, string method, string dir, string from)
		{
			Directory.CreateDirectory(Path.Combine(dir, "home", "Documents"));
			if (from != null)
				foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
					File.Copy(f, Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, Path.GetRelativePath(from, f)))).FullName + "/" + Path.GetFileName(f), true);
			var start = new ProcessStartInfo("dotnet", new[] { typeof(Phone).Assembly.Location, type, method })
			{ RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
			start.Environment["HOME"] = Path.Combine(dir, "home");
			using (var child = Process.Start(start))
			{
				var err = child.StandardError.ReadToEndAsync();
				var output = child.StandardOutput.ReadToEndAsync();
				if (!child.WaitForExit(180000))
					child.Kill(true);
				child.WaitForExit();
				var log = output.Result + err.Result;
				if (type != typeof(Installation).FullName)
					try { Directory.Delete(dir, true); } catch { }
				Assert.True(child.ExitCode == 0, log.Length > 12000 ? log.Substring(log.Length - 12000) : log);
			}
		}
	}

	/// <summary>The installer's work on a new phone, through the screens: an account with the gateway's home, a login
	/// (the gateway comes from the cloud, answers locally), the search on the super gateway's device list, the room
	/// "Living" with one device of each kind. The phone's and the cloud's files are then kept for RunInstalled.</summary>
	public class Installation : PhoneTest
	{
		public void Install() => Run(p =>
		{
			p.SignUpWithHome("installer@example.com", "first1");
			p.LogOutAndIn("first1");
			p.Tap("Settings");
			p.Tap("House list");
			p.Tap("Item/Right.png");
			p.Tap("Add system equipment");
			Assert.True(p.Sees("Super gateway"));
			Application.WaitIdle(1000); // the link check after the search starts: until it ends the bus takes no local frame
			p.Tap("Super gateway");
			p.Tap("Gateway list");
			foreach (var module in new[] { 10, 20, 30, 33, 40 }) // the modules of the devices put in the room, found and read
				Assert.True(Phone.WaitFor(() => Directory.GetFiles(Phone.Documents, "Equipment_*_1_" + module + "_01").Length > 0, 60), "not found: 1/" + module);
			p.TapBeside("Flat", "Item/Back.png"); // the installer's own (the gateway page's is scrolled away)
			p.Tap("Item/Back.png");
			p.Tap("Rooms");
			p.Tap("Item/+.png");
			p.Type("Room name", "Living");
			p.Tap("SAVE");
			p.Tap("Living");
			p.Tap("Item/Editor.png");
			foreach (var device in new[] { "Living ceiling", "Living curtain", "Living AC", "Kitchen fl", "Living temperature" })
				p.TapBeside(device, "SyterioAdd/Choose.png");
			p.Tap("Confirm");
			Assert.True(p.Sees("Living temperature"));
			Application.WaitIdle(1000); // its folder is kept (Child) for the tests that run on it
		});
	}

	/// <summary>The phone a test runs on: finds the views a finger could reach by their text, taps and types, and
	/// holds the stand-ins the app talks to.</summary>
	public class Phone
	{
		public static Phone Current;
		/// <summary>The app's files folder (Android's personal folder).</summary>
		public static string Documents => Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents");
		public CloudServer.CloudHost Cloud;
		public GW.Gateway Gateway;
		public MusicPlayer.MusicHost Music;
		readonly StringWriter printed = new StringWriter();

		/// <summary>Copies the console (where the stand-ins print their mail and SMS) into printed.</summary>
		class Tee : TextWriter
		{
			public TextWriter Out, Copy;
			public override System.Text.Encoding Encoding => Out.Encoding;
			public override void Write(char c) { lock (Copy) { Out.Write(c); Copy.Write(c); } }
			public override void Write(string s) { lock (Copy) { Out.Write(s); Copy.Write(s); } }
		}

		string Log() { lock (printed) return printed.ToString(); }

		/// <summary>The last group 1 of the pattern in what the stand-ins printed (a mail, an SMS), waited for.</summary>
		public string Printed(string pattern)
		{
			System.Text.RegularExpressions.Match m = null;
			Assert.True(WaitFor(() => (m = System.Text.RegularExpressions.Regex.Matches(Log(), pattern).LastOrDefault()) != null), "not printed: " + pattern);
			return m.Groups[1].Value;
		}

		/// <summary>The child process: runs one phone test (type, method) and exits 0 when it passes.</summary>
		public static int Main(string[] args)
		{
			var home = Environment.GetEnvironmentVariable("HOME");
			var p = Current = new Phone();
			Console.SetOut(new Tee { Out = Console.Out, Copy = p.printed });
			try
			{
				p.Cloud = CloudServer.CloudHost.StartAsync(new Uri(AppSettings.Get("MainPage.RequestHttpsHost", "")).Port, 1883, Path.Combine(home, "..", "cloud")).Result;
				p.Gateway = new GW.Gateway(GW.DeviceTable.Load(Path.Combine(AppContext.BaseDirectory, "devices.json")), IPAddress.Parse("127.0.0.2"), 6000, new IPEndPoint(IPAddress.Loopback, 6000));
				p.Gateway.Start();
				new GW.Remote(p.Gateway, p.Gateway.Table.Devices.First(d => d.IsGateway)) { Cloud = "http://127.0.0.1:" + new Uri(AppSettings.Get("MainPage.RequestHttpsHost", "")).Port }.Start();
				p.Music = MusicPlayer.MusicHost.Start(AppSettings.Get("MusicPlayerAddress", "127.0.0.3"), Path.Combine(home, "..", "music"));
				// As stubs/Host: the app in its bundle (Resources/), the UI thread, MainActivity created on it, permissions granted.
				Directory.SetCurrentDirectory(Path.Combine(AppContext.BaseDirectory, "Resources"));
				BaseActivity.PermissionRequested = name => true;
				new Thread(Application.RunMainLoop) { IsBackground = true }.Start();
				Application.RunOnMainThread(() => StandIn.ActivityManager.Create(new MainActivity()));
				Application.WaitIdle();
				var test = typeof(Phone).Assembly.GetType(args[0]);
				test.GetMethod(args[1]).Invoke(Activator.CreateInstance(test), null);
				Console.Out.Flush();
				Environment.Exit(0);
			}
			catch (Exception e)
			{
				Console.WriteLine((e is TargetInvocationException ? e.InnerException : e) + "\n---- screen\n" + p.Screen());
			}
			Console.Out.Flush();
			Environment.Exit(1);
			return 1;
		}

		/// <summary>Runs f on the UI thread and waits for its result.</summary>
		public static T Ui<T>(Func<T> f)
		{
			T result = default;
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Application.RunOnMainThread(() => { try { result = f(); } catch (Exception e) { error = e; } done.Set(); });
				if (!done.Wait(30000)) throw new TimeoutException("UI thread busy");
			}
			if (error != null) throw new Exception("on the UI thread", error);
			return result;
		}

		/// <summary>What a finger reaches, by the host's own rule (stubs/Host, Program.Reachable), on the UI thread; none
		/// while Loading is on top (a finger waits for it).</summary>
		static List<View> HostReachable() => Application.Overlays.LastOrDefault() is Loading ? new List<View>() : hostReachable();
		static readonly Func<List<View>> hostReachable = System.Type.GetType("Program, Host").GetMethod("Reachable", BindingFlags.NonPublic | BindingFlags.Static).CreateDelegate<Func<List<View>>>();

		/// <summary>The enabled views a finger could reach.</summary>
		public View[] Reachable() => Ui(() => HostReachable().Where(v => v.Enable).ToArray());

		/// <summary>A view showing the text that swipes on a reachable scroll view holding it would bring into reach.</summary>
		View Hidden(string text)
		{
			return Ui(() =>
			{
				var reach = HostReachable();
				return Application.Overlays.Prepend(Application.MainPage).SelectMany(o => o.VisibleViews()).FirstOrDefault(v => Shows(v, text) && v.Enable && ScrollingParent(v, reach).view != null);
			});
		}

		/// <summary>The innermost reachable scroll view holding v with v's centre outside its visible part, and the swipe
		/// (px) that brings v to the middle of that part.</summary>
		static (View view, int delta) ScrollingParent(View v, List<View> reach)
		{
			for (var a = v.Parent; a != null; a = a.Parent)
			{
				bool vertical = a is VerticalScrolViewLayout;
				if (!vertical && !(a is HorizontalScrolViewLayout) || !reach.Contains(a))
					continue;
				int low = 0, high = vertical ? View.ScreenHeight : View.ScreenWidth; // a's part inside the screen and its groups
				for (View g = a; g != null; g = g.Parent)
				{
					low = Math.Max(low, vertical ? g.ScreenY : g.ScreenX);
					high = Math.Min(high, vertical ? g.ScreenY + g.Height : g.ScreenX + g.Width);
				}
				int centre = vertical ? v.ScreenY + v.Height / 2 : v.ScreenX + v.Width / 2;
				if (centre < low || centre >= high)
					return (a, centre - (low + high) / 2);
			}
			return (null, 0);
		}

		/// <summary>Scroll to: swipes the scroll views holding v (as the host's "scroll N D") until a finger reaches it.</summary>
		void ScrollTo(View v)
		{
			for (int i = 0; i < 10 && !Reachable().Contains(v); i++)
			{
				if (!Ui(() => { var (a, delta) = ScrollingParent(v, HostReachable()); return a != null && a.Scroll(delta); }))
					break;
				Application.WaitIdle();
			}
			Assert.True(Reachable().Contains(v), "not reached by scrolling: " + Ui(() => v.Describe()));
		}

		/// <summary>Swipes the row of the view showing the text to the left (the host's "scroll N 300"): its swipe-in
		/// actions (Delete, Edit ...) show.</summary>
		public void SwipeRow(string text)
		{
			var v = Find(text);
			Assert.True(Ui(() => v.Scroll(300)), "not swiped: " + text);
			Application.WaitIdle();
		}

		static bool Shows(View v, string text)
		{
			return v.BackgroundImagePath == text || v is TextView t && (t.Text == text || (t as EditText)?.PlaceholderText == text || t.CurrentImagePath == text);
		}

		/// <summary>Waits (up to seconds) until the condition holds; false when it never does.</summary>
		public static bool WaitFor(Func<bool> condition, int seconds = 15)
		{
			var end = DateTime.Now.AddSeconds(seconds);
			while (!condition())
			{
				if (DateTime.Now > end) return false;
				Thread.Sleep(100);
			}
			return true;
		}

		/// <summary>The nth reachable view showing the text (or image), waited for; the first one a scroll view hides is
		/// scrolled to (ScrollTo).</summary>
		public View Find(string text, int nth = 0, int seconds = 15)
		{
			View found = null, hidden = null;
			if (!WaitFor(() => (found = Reachable().Where(v => Shows(v, text)).Skip(nth).FirstOrDefault()) != null || nth == 0 && (hidden = Hidden(text)) != null, seconds))
				throw new Exception("not on the screen: \"" + text + "\"");
			if (found == null)
				ScrollTo(found = hidden);
			return found;
		}

		/// <summary>True when the text shows up (within seconds) where a finger could reach it, at once or by scrolling.</summary>
		public bool Sees(string text, int seconds = 15)
		{
			return WaitFor(() => Reachable().Any(v => Shows(v, text)) || Hidden(text) != null, seconds);
		}

		/// <summary>Taps the nth view showing the text, then lets the UI thread settle.</summary>
		public void Tap(string text, int nth = 0)
		{
			var v = Find(text, nth);
			Assert.True(Ui(() => v.Tap()), "not taken: " + text);
			Application.WaitIdle();
		}

		/// <summary>Long-presses the nth view showing the text.</summary>
		public void LongPress(string text, int nth = 0)
		{
			var v = Find(text, nth);
			Assert.True(Ui(() => v.LongPress()), "not taken: " + text);
			Application.WaitIdle();
		}

		/// <summary>Taps the view showing image in the row (the same parent) of the view showing text.</summary>
		public void TapBeside(string text, string image)
		{
			var row = Find(text).Parent;
			// As a finger does, it waits while the image is not there yet or covered (a loading screen).
			Assert.True(WaitFor(() => Reachable().FirstOrDefault(x => Shows(x, image) && x.Parent == row) is View v && Ui(() => v.Tap())), "not taken: " + image + " beside " + text);
			Application.WaitIdle();
		}

		/// <summary>Types into the field labelled so: its placeholder, or the first field after the label.</summary>
		public void Type(string label, string value)
		{
			Find(label);
			var views = Reachable();
			var field = views.Skip(Array.FindIndex(views, v => Shows(v, label))).OfType<EditText>().First();
			Assert.True(Ui(() => field.Type(value)), "not typed: " + label);
			Application.WaitIdle();
		}

		/// <summary>A new user: registers on the login screen and logs in.</summary>
		public void SignUp(string account, string password)
		{
			Tap("Register");
			Type("Account", account);
			Type("Password", password);
			Type("Repeat password", password);
			Tap("OK");
			Tap("Close");
			Tap("Log in");
			Assert.True(Sees("Category"));
		}

		/// <summary>From Settings: Account → Log out, then Log in again with the saved account.</summary>
		public void LogOutAndIn(string password)
		{
			Tap("Account");
			Tap("Log out");
			Tap("Yes");
			Type("Please enter password", password);
			Tap("Log in");
		}

		/// <summary>On the house list: a new home with its gateway's MAC.</summary>
		public void AddHome(string name, string mac)
		{
			Tap("Increase the area");
			Type("Residence name", name);
			Type("Gateway MAC", mac);
			Tap("SAVE");
			Tap("Close");
		}

		/// <summary>A new user with the home of the gateway stand-in (MAC 0A1B2C3D4E5F6071) in use; ends on Settings.</summary>
		public void SignUpWithHome(string account, string password)
		{
			SignUp(account, password);
			Tap("Settings");
			Tap("House list");
			AddHome("Flat", "0A1B2C3D4E5F6071");
			Tap("Flat");
			Tap("Change");
			Tap("Close");
			Tap("Item/Back.png");
		}

		/// <summary>Moves the nth reachable slider to the value.</summary>
		public void Seek(int nth, int value)
		{
			View bar = null;
			Assert.True(WaitFor(() => (bar = Reachable().OfType<HorizontalSeekBar>().Skip(nth).FirstOrDefault()) != null), "no slider");
			Assert.True(Ui(() => bar.Seek(value)));
			Application.WaitIdle();
		}

		/// <summary>Shows a category on the Category tab (Account, Function list management) and opens that tab.</summary>
		public void ShowCategory(string category)
		{
			Tap("Settings");
			Tap("Account");
			Tap("Function list management");
			Tap(category);
			Tap("Confirm");
			Tap("Item/Back.png");
			Tap("Category");
		}

		/// <summary>What a finger could reach now, one view a line, as the host prints it.</summary>
		public string Screen()
		{
			try { return string.Join("\n", Ui(() => hostReachable().Select(v => v.Describe()).ToArray())); }
			catch (Exception e) { return e.Message; }
		}
	}
}
