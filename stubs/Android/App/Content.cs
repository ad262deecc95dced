// Stand-in for Android's android.content classes the code calls: Context (StartActivity/StartService handed to
// the stand-in activity manager), Intent, ActivityFlags, BroadcastReceiver and its attribute, the dialog
// click-listener interface.
using System;
using System.Text;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/Context", DoNotGenerateAcw = true)]
	public abstract class Context : Java.Lang.Object
	{
		protected Context ()
		{
		}

		public virtual void StartActivity (Intent intent) => StandIn.ActivityManager.Start ("startActivity", this, intent);

		public virtual void StartService (Intent service) => StandIn.ActivityManager.Start ("startService", this, service);

		public PM.PackageManager PackageManager { get; } = new PM.PackageManager ();
	}

	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 0x00000001,
		BroughtToFront = 0x00400000,
		NewTask = 0x10000000,
	}

	[Register ("android/content/Intent", DoNotGenerateAcw = true)]
	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";

		public Intent (string action)
		{
			Action = action;
		}

		public Intent (Context packageContext, Type type)
		{
			Component = type;
		}

		public string Action { get; }
		public Type Component { get; }
		public ActivityFlags Flags { get; private set; }
		public Bundle Extras { get; private set; }
		public Android.Net.Uri Data { get; private set; }
		public string Type { get; private set; }

		public Intent SetFlags (ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public Intent AddFlags (ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent PutExtras (Bundle extras)
		{
			if (extras != null)
				(Extras ??= new Bundle ()).PutAll (extras);
			return this;
		}

		public Intent SetData (Android.Net.Uri data)
		{
			Data = data;
			Type = null;
			return this;
		}

		public Intent SetDataAndType (Android.Net.Uri data, string type)
		{
			Data = data;
			Type = type;
			return this;
		}

		public override string ToString ()
		{
			var s = new StringBuilder ("Intent {");
			if (Action != null) s.Append (" act=").Append (Action);
			if (Data != null) s.Append (" dat=").Append (Data);
			if (Type != null) s.Append (" typ=").Append (Type);
			if (Flags != 0) s.Append (" flg=0x").Append (((int) Flags).ToString ("x"));
			if (Component != null) s.Append (" cmp=").Append (Component.FullName);
			if (Extras != null) s.Append (" (has extras)");
			return s.Append (" }").ToString ();
		}
	}

	[Register ("android/content/BroadcastReceiver", DoNotGenerateAcw = true)]
	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		protected BroadcastReceiver ()
		{
		}

		public abstract void OnReceive (Context context, Intent intent);
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
	}

	[Register ("android/content/DialogInterface$OnClickListener", "", "")]
	public interface IDialogInterfaceOnClickListener : IJavaObject
	{
	}
}

namespace StandIn
{
	/// <summary>Stand-in for Android's activity manager: creates activities (for the host) and logs each intent it is handed.</summary>
	public static class ActivityManager
	{
		/// <summary>Android's creation step of an activity: runs its OnCreate.</summary>
		public static void Create (Android.App.Activity activity, Android.OS.Bundle savedInstanceState = null)
		{
			activity.PerformCreate (savedInstanceState);
		}

		/// <summary>Every intent handed over, in order; an install request is a VIEW of type application/vnd.android.package-archive.</summary>
		public static readonly System.Collections.Generic.List<Android.Content.Intent> Started = new System.Collections.Generic.List<Android.Content.Intent> ();

		public static void Start (string what, Android.Content.Context from, Android.Content.Intent intent)
		{
			Console.WriteLine ("[android] " + what + " from " + from.GetType ().Name + ": " + intent);
			lock (Started)
				Started.Add (intent);
			if (intent.Type == "application/vnd.android.package-archive")
				Console.WriteLine ("[android] package installer: install request for " + intent.Data);
		}
	}
}

namespace Android.Content.PM
{
	/// <summary>Stand-in for the package manager: the stand-in phone has no other apps installed.</summary>
	public class PackageManager
	{
		/// <summary>The launch intent of an installed app, or null when the phone does not have it.</summary>
		public Intent GetLaunchIntentForPackage (string packageName) => null;
	}
}
