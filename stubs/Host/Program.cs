// Stand-in for Android's part in running the app: it runs the one UI thread, creates MainActivity and runs its
// create step, grants the permission requests, and is the touch screen. After each command it prints the
// views a finger can reach, numbered: inside the screen (and inside the groups holding them), and while a
// Dialog or Alert is open only those on the topmost one; it reads commands from standard input:
//   tap N | long N | type N TEXT | seek N VALUE | scroll N D | back | wait SECONDS | quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Shared;

public static class Program
{
	static List<View> shown = new List<View>();

	public static void Main(string[] args)
	{
		// Android's personal folder (Environment.SpecialFolder.Personal, the app's files) is $HOME/Documents here.
		Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? ".", "Documents"));
		// The app runs in its bundle, where the files it ships lie (relative paths such as "InfraredType/5.txt").
		Directory.SetCurrentDirectory(Path.Combine(AppContext.BaseDirectory, "Resources"));
		BaseActivity.PermissionRequested = name =>
		{
			Console.WriteLine("permission granted: " + name);
			return true;
		};
		Application.RunOnMainThread(() => StandIn.ActivityManager.Create(new MainActivity()));
		new Thread(ReadCommands) { IsBackground = true }.Start();
		Application.RunMainLoop();
	}

	static void ReadCommands()
	{
		Print();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0)
			{
				continue;
			}
			Console.WriteLine("> " + line);
			var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts[0] == "quit")
			{
				break;
			}
			if (parts[0] == "wait")
			{
				Thread.Sleep((int)(double.Parse(parts.Length > 1 ? parts[1] : "1", System.Globalization.CultureInfo.InvariantCulture) * 1000));
			}
			else
			{
				Application.RunOnMainThread(() => Console.WriteLine(Run(parts) ? "ok" : "not taken"));
			}
			Print();
		}
		Application.StopMainLoop();
	}

	/// <summary>One touch command on the UI thread; false when the view does not take it.</summary>
	static bool Run(string[] parts)
	{
		if (parts[0] == "back")
		{
			return Application.PressBack();
		}
		View view = null;
		int n;
		if (parts.Length > 1 && int.TryParse(parts[1], out n) && n >= 1 && n <= shown.Count)
		{
			view = shown[n - 1];
		}
		if (view == null || !Reachable().Contains(view))
		{
			return false;
		}
		switch (parts[0])
		{
			case "tap":
				return view.Tap();
			case "long":
				return view.LongPress();
			case "type":
				return view.Type(parts.Length > 2 ? parts[2] : "");
			case "seek":
				int value;
				return parts.Length > 2 && int.TryParse(parts[2], out value) && view.Seek(value);
			case "scroll":
				int delta;
				return parts.Length > 2 && int.TryParse(parts[2], out delta) && view.Scroll(delta);
		}
		return false;
	}

	/// <summary>The Loading overlay is printed with the overlays, not in the main page.</summary>
	static bool InLoading(View v)
	{
		for (; v != null; v = v.Parent)
		{
			if (v is Loading)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>True when a part of the view lies inside the screen and inside every group holding it (a group
	/// clips its children, as Android's do: a panel folded to height 0 hides what it holds).</summary>
	static bool OnScreen(View v)
	{
		int left = 0, top = 0, right = View.ScreenWidth, bottom = View.ScreenHeight;
		for (View a = v; a != null; a = a.Parent)
		{
			left = Math.Max(left, a.ScreenX);
			top = Math.Max(top, a.ScreenY);
			right = Math.Min(right, a.ScreenX + a.Width);
			bottom = Math.Min(bottom, a.ScreenY + a.Height);
		}
		return left < right && top < bottom;
	}

	/// <summary>The visible views a finger can reach, on the UI thread: those on the screen, of the main page and the
	/// overlays on top of it; while a Dialog or an Alert is open, only those of the topmost one and what is above it.</summary>
	static List<View> Reachable()
	{
		var list = new List<View>();
		var overlays = Application.Overlays;
		int top = overlays.FindLastIndex(o => o is Dialog || o.GetType().DeclaringType == typeof(Alert));
		if (top < 0 && Application.MainPage != null)
		{
			foreach (var v in Application.MainPage.VisibleViews())
			{
				if (!InLoading(v))
				{
					list.Add(v);
				}
			}
		}
		for (int i = Math.Max(top, 0); i < overlays.Count; i++)
		{
			list.AddRange(overlays[i].VisibleViews());
		}
		return list.FindAll(OnScreen);
	}

	/// <summary>Waits until the UI thread is idle, then prints what a finger can reach (Reachable).</summary>
	static void Print()
	{
		Application.WaitIdle();
		var done = new ManualResetEventSlim();
		Application.RunOnMainThread(() =>
		{
			shown = Reachable();
			Console.WriteLine("---- screen");
			for (int i = 0; i < shown.Count; i++)
			{
				Console.WriteLine((i + 1) + " " + shown[i].Describe());
			}
			Console.WriteLine("----");
			done.Set();
		});
		done.Wait();
	}
}
