// Stand-in for the UI framework's Application: the screen and design sizes (sizes scale by
// CurrentWidth/DesignWidth and CurrentHeight/DesignHeight), the running activity and root page,
// the one UI thread behind RunOnMainThread (run by the host: RunMainLoop, StopMainLoop, WaitIdle),
// and the overlays shown on top of the root page (dialogs, alerts, tips, the loading view).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Shared
{
	public static class Application
	{
		/// <summary>Size the app designs its screens for (MainPage.Show sets it: 640 x 1136 on a phone).</summary>
		public static int DesignWidth = 640;
		public static int DesignHeight = 1136;

		/// <summary>Size of this (fixed, headless) screen in pixels.</summary>
		public static int CurrentWidth { get { return View.ScreenWidth; } }
		public static int CurrentHeight { get { return View.ScreenHeight; } }

		/// <summary>A design width in screen pixels.</summary>
		public static int GetRealWidth (int width)
		{
			return (int)((long)width * CurrentWidth / DesignWidth);
		}

		/// <summary>A design height in screen pixels.</summary>
		public static int GetRealHeight (int height)
		{
			return (int)((long)height * CurrentHeight / DesignHeight);
		}

		/// <summary>A design size scaled by the smaller of the two screen/design ratios (keeps squares square).</summary>
		public static int GetMinReal (int size)
		{
			return (int)(size * Math.Min ((double)CurrentWidth / DesignWidth, (double)CurrentHeight / DesignHeight));
		}

		/// <summary>A design size scaled by the mean of the two screen/design ratios.</summary>
		public static int GetMinRealAverage (int size)
		{
			return (int)(size * ((double)CurrentWidth / DesignWidth + (double)CurrentHeight / DesignHeight) / 2);
		}

		/// <summary>A phone, not a tablet.</summary>
		public static bool IsPad { get { return false; } }

		/// <summary>The platform the app runs on: the host plays Android.</summary>
		public static Device DeviceType { get { return Device.Android; } }

		/// <summary>The running activity (set by BaseActivity when it is created).</summary>
		public static Android.App.Activity Activity { get; set; }

		/// <summary>The root view the app's pages go into (set by the activity's create step).</summary>
		public static FrameLayout MainPage { get; set; }

		/// <summary>The app's files folder (the same place as FileUtils.RootPath).</summary>
		public static string RootPath {
			get { return System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal) + "/"; }
		}

		/// <summary>Whether a push message shows a tip when it arrives.</summary>
		public static bool IsShowTip = true;

		/// <summary>Name of the skin in use.</summary>
		public static string Skin;

		/// <summary>Closes the on-screen keyboard; a headless screen shows none.</summary>
		public static void HideSoftInput ()
		{
		}

		// ------------------------------------------------------------ the UI thread

		static readonly object queueLock = new object ();
		static readonly Queue<Action> queue = new Queue<Action> ();
		static int mainThreadId = -1;
		static bool stopping;
		static bool busy;
		static readonly Stopwatch sinceLastAction = Stopwatch.StartNew ();

		/// <summary>Runs action on the UI thread: at once when called there, else queued behind what is waiting.</summary>
		public static void RunOnMainThread (Action action)
		{
			if (action == null)
				return;
			if (Environment.CurrentManagedThreadId == mainThreadId) {
				action ();
				return;
			}
			Post (action);
		}

		/// <summary>Queues action for the UI thread, even when called there (it runs after the caller returns).</summary>
		internal static void Post (Action action)
		{
			lock (queueLock) {
				queue.Enqueue (action);
				Monitor.PulseAll (queueLock);
			}
		}

		/// <summary>Host: makes the calling thread the UI thread and runs queued actions until StopMainLoop.
		/// An action that throws is reported on stderr and the loop goes on.</summary>
		public static void RunMainLoop ()
		{
			lock (queueLock) {
				mainThreadId = Environment.CurrentManagedThreadId;
				stopping = false;
			}
			while (true) {
				Action action;
				lock (queueLock) {
					while (queue.Count == 0 && !stopping)
						Monitor.Wait (queueLock);
					if (stopping)
						break;
					action = queue.Dequeue ();
					busy = true;
				}
				try {
					action ();
				} catch (Exception ex) {
					Console.Error.WriteLine ("UI thread: " + ex);
				}
				lock (queueLock) {
					busy = false;
					sinceLastAction.Restart ();
					Monitor.PulseAll (queueLock);
				}
			}
			lock (queueLock) {
				mainThreadId = -1;
				Monitor.PulseAll (queueLock);
			}
		}

		/// <summary>Host: ends RunMainLoop (actions still queued are not run).</summary>
		public static void StopMainLoop ()
		{
			lock (queueLock) {
				stopping = true;
				Monitor.PulseAll (queueLock);
			}
		}

		/// <summary>Host: waits until the UI thread has had nothing to do for settleMilliseconds
		/// (so work queued by what just ran is done too); false when timeoutMilliseconds pass first
		/// or when called on the UI thread itself.</summary>
		public static bool WaitIdle (int settleMilliseconds = 100, int timeoutMilliseconds = 10000)
		{
			if (Environment.CurrentManagedThreadId == mainThreadId)
				return false; // the UI thread can't wait for itself
			var total = Stopwatch.StartNew ();
			lock (queueLock) {
				while (true) {
					if (queue.Count == 0 && !busy && sinceLastAction.ElapsedMilliseconds >= settleMilliseconds)
						return true;
					var left = timeoutMilliseconds - total.ElapsedMilliseconds;
					if (left <= 0)
						return false;
					var wait = queue.Count == 0 && !busy ? settleMilliseconds - sinceLastAction.ElapsedMilliseconds : left;
					Monitor.Wait (queueLock, (int)Math.Max (1, Math.Min (wait, left)));
				}
			}
		}

		// ------------------------------------------------------------ overlays

		static readonly List<View> overlays = new List<View> ();

		/// <summary>Host: the views shown on top of MainPage, bottom first (the last one is on top):
		/// a Dialog itself, an Alert's or a Tip's view, the Loading view while it runs. An alert is the
		/// system's window: what is shown while one is open goes under it.</summary>
		public static List<View> Overlays {
			get {
				lock (overlays)
					return new List<View> (overlays);
			}
		}

		/// <summary>Host: Android's back key closes the topmost dialog, alert or tip (an alert as if its
		/// first button were pressed). False when none is shown (the app itself has no back-key hook).</summary>
		public static bool PressBack ()
		{
			View top = null;
			lock (overlays) {
				for (int i = overlays.Count - 1; i >= 0 && top == null; i--)
					if (!(overlays [i] is Loading))
						top = overlays [i];
			}
			if (top == null)
				return false;
			top.Close ();
			return true;
		}

		internal static void ShowOverlay (View view)
		{
			lock (overlays) {
				overlays.Remove (view);
				int alert = view is Alert.AlertView ? -1 : overlays.FindIndex (o => o is Alert.AlertView);
				overlays.Insert (alert < 0 ? overlays.Count : alert, view);
			}
		}

		internal static void CloseOverlay (View view)
		{
			lock (overlays)
				overlays.Remove (view);
		}
	}
}
