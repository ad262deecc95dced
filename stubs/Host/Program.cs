// Stand-in for Android's part in running the app: it runs the one UI thread, creates MainActivity and runs its
// create step, grants the permission requests, and is the touch screen. After each command it prints the
// visible views, numbered; it reads commands from standard input:
//   tap N | long N | type N TEXT | seek N VALUE | back | wait SECONDS | quit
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
		var input = new Thread(ReadCommands) { IsBackground = true };
		input.Start();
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
		if (view == null)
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

	/// <summary>Waits until the UI thread is idle, then prints the main page and the overlays on top of it.</summary>
	static void Print()
	{
		Application.WaitIdle();
		var done = new ManualResetEventSlim();
		Application.RunOnMainThread(() =>
		{
			shown = new List<View>();
			if (Application.MainPage != null)
			{
				foreach (var v in Application.MainPage.VisibleViews())
				{
					if (!InLoading(v))
					{
						shown.Add(v);
					}
				}
			}
			foreach (var overlay in Application.Overlays)
			{
				shown.AddRange(overlay.VisibleViews());
			}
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
