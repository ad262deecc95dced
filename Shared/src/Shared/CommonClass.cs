using System;

namespace Shared
{
	/// <summary>
	/// Hands the phone's own screens and other apps to the OS: the music sources open Spotify or QQ Music,
	/// the Wi-Fi set-up page opens the system Wi-Fi settings.
	/// </summary>
	public static class CommonClass
	{
		/// <summary>
		/// Starts the app with the given package name; nothing happens when the phone does not have it.
		/// </summary>
		public static void OpenApp (string appName)
		{
			try {
				var intent = Application.Activity.PackageManager.GetLaunchIntentForPackage (appName);
				if (intent == null) {
					Utlis.WriteLine ("OpenApp: not installed " + appName);
					return;
				}
				intent.AddFlags (Android.Content.ActivityFlags.NewTask);
				Application.Activity.StartActivity (intent);
			} catch (Exception ex) {
				Utlis.WriteLine (ex.Message);
			}
		}

		/// <summary>
		/// Opens the system screen of an intent action (e.g. "android.settings.WIFI_SETTINGS").
		/// </summary>
		public static void OpenAction (string action)
		{
			try {
				var intent = new Android.Content.Intent (action);
				intent.AddFlags (Android.Content.ActivityFlags.NewTask);
				Application.Activity.StartActivity (intent);
			} catch (Exception ex) {
				Utlis.WriteLine (ex.Message);
			}
		}
	}
}
