// Stand-in for Android's android.os, android.net, android.graphics, android.views and support FileProvider
// members the code calls: Bundle, Build.VERSION, Environment (external storage is a folder of this machine),
// CancellationSignal, Uri, Color, ViewStates.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
	[Register ("android/os/Bundle", DoNotGenerateAcw = true)]
	public sealed class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> map = new Dictionary<string, object> ();

		public string GetString (string key) => map.TryGetValue (key, out var v) ? v as string : null;

		internal void PutAll (Bundle other)
		{
			foreach (var kv in other.map)
				map [kv.Key] = kv.Value;
		}
	}

	public enum BuildVersionCodes
	{
		P = 28,
	}

	public class Build
	{
		/// <summary>The stand-in device's model name: this machine's name.</summary>
		public static string Model => System.Environment.MachineName;

		public class VERSION
		{
			/// <summary>The stand-in device runs Android 9.</summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
		}
	}

	public static class Environment
	{
		public static string DirectoryDownloads => "Download";
		public static string DirectoryMusic => "Music";

		/// <summary>The stand-in device's shared storage: $HOME/sdcard, beside its personal folder ($HOME/Documents).</summary>
		public static Java.IO.File GetExternalStoragePublicDirectory (string type)
		{
			var path = System.IO.Path.Combine (System.Environment.GetFolderPath (System.Environment.SpecialFolder.UserProfile), "sdcard", type);
			System.IO.Directory.CreateDirectory (path);
			return new Java.IO.File (path);
		}
	}

	[Register ("android/os/CancellationSignal", DoNotGenerateAcw = true)]
	public sealed class CancellationSignal : Java.Lang.Object
	{
		public CancellationSignal ()
		{
		}

		internal CancellationSignal (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}

namespace Android.Net
{
	[Register ("android/net/Uri", DoNotGenerateAcw = true)]
	public sealed class Uri : Java.Lang.Object
	{
		readonly string text;

		Uri (string text)
		{
			this.text = text;
		}

		public static Uri Parse (string uriString) => new Uri (uriString);

		public static Uri FromFile (Java.IO.File file) => new Uri (new System.Uri (file.Path).AbsoluteUri);

		public override string ToString () => text;
	}
}

namespace Android.Support.V4.Content
{
	public class FileProvider
	{
		/// <summary>A content: URI under the provider's authority for a file in shared storage.</summary>
		public static Android.Net.Uri GetUriForFile (Android.Content.Context context, string authority, Java.IO.File file)
		{
			var root = System.IO.Path.Combine (System.Environment.GetFolderPath (System.Environment.SpecialFolder.UserProfile), "sdcard");
			var relative = System.IO.Path.GetRelativePath (root, file.Path).Replace ('\\', '/');
			return Android.Net.Uri.Parse ("content://" + authority + "/external/" + relative);
		}
	}
}

namespace Android.Graphics
{
	public struct Color
	{
		readonly int argb;

		Color (int argb)
		{
			this.argb = argb;
		}

		public static Color Argb (int alpha, int red, int green, int blue)
			=> new Color ((alpha & 0xFF) << 24 | (red & 0xFF) << 16 | (green & 0xFF) << 8 | (blue & 0xFF));

		public static implicit operator uint (Color color) => (uint) color.argb;
	}
}

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Gone = 8,
	}
}
