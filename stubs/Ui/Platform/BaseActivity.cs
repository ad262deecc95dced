// Stand-in for the UI framework's Android activity: on creation it becomes Application.Activity and
// runs the OnCreateActoin handlers; it asks for Android permissions and reports the answer. The
// answers come from the host (PermissionRequested); a permission once granted is not asked again,
// and with no host answer a permission is refused.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Shared
{
	public class BaseActivity : Android.App.Activity
	{
		/// <summary>Run with the activity and its saved state each time a BaseActivity is created.</summary>
		public static Action<BaseActivity, Bundle> OnCreateActoin;

		/// <summary>Host: answers a permission request ("android.permission.CAMERA", ...); true grants it.
		/// Called on the thread that asked (the UI thread).</summary>
		public static Func<string, bool> PermissionRequested;

		static readonly HashSet<string> granted = new HashSet<string> ();

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			Application.Activity = this;
			OnCreateActoin?.Invoke (this, savedInstanceState);
		}

		/// <summary>Asks for the contacts permissions; callback(true) when granted.</summary>
		public void ReadWriteContact (Action<bool> callback)
		{
			Request (callback, "android.permission.READ_CONTACTS", "android.permission.WRITE_CONTACTS");
		}

		/// <summary>Asks for the storage permissions (pictures, downloads); callback(true) when granted.</summary>
		public void SetImagePermission (Action<bool> callback)
		{
			Request (callback, "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE");
		}

		/// <summary>Asks for the microphone permission; callback(true) when granted.</summary>
		public void AudioRecord (Action<bool> callback)
		{
			Request (callback, "android.permission.RECORD_AUDIO");
		}

		/// <summary>Asks for the camera permission; callback(true) when granted.</summary>
		public void SetCamera (Action<bool> callback)
		{
			Request (callback, "android.permission.CAMERA");
		}

		/// <summary>Brings the app's screen to the front; the headless host shows only this activity, always in front.</summary>
		public void MoveToFront ()
		{
		}

		static void Request (Action<bool> callback, params string [] permissions)
		{
			bool all = true;
			foreach (var permission in permissions) {
				bool ok;
				lock (granted)
					ok = granted.Contains (permission);
				if (!ok) {
					var ask = PermissionRequested;
					ok = ask != null && ask (permission);
					if (ok)
						lock (granted)
							granted.Add (permission);
				}
				all &= ok;
			}
			// Android answers after the request returns, on the UI thread.
			Application.Post (() => callback?.Invoke (all));
		}
	}
}
