// Stand-in for the app's settings source: Resources/Settings.json beside the program (a flat JSON
// object, key -> string), read once; Read reads one key afresh. Every host, URL or address the app
// calls comes from here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Shared
{
	public static class AppSettings
	{
		static Dictionary<string, string> values;
		static readonly object sync = new object ();

		/// <summary>The value of key in Resources/Settings.json, or fallback when the file or key is missing.</summary>
		public static string Get (string key, string fallback)
		{
			lock (sync) {
				if (values == null)
					values = Load ();
			}
			return values.TryGetValue (key, out var value) && value != null ? value : fallback;
		}

		/// <summary>As Get, but from the file as it is now (a setting its user may change while the app runs).</summary>
		public static string Read (string key, string fallback)
		{
			return Load ().TryGetValue (key, out var value) && value != null ? value : fallback;
		}

		static Dictionary<string, string> Load ()
		{
			var result = new Dictionary<string, string> ();
			var path = Path.Combine (AppContext.BaseDirectory, "Resources", "Settings.json");
			if (!File.Exists (path))
				return result;
			using (var document = JsonDocument.Parse (File.ReadAllText (path))) {
				foreach (var property in document.RootElement.EnumerateObject ()) {
					var v = property.Value;
					result [property.Name] = v.ValueKind == JsonValueKind.String ? v.GetString ()
						: v.ValueKind == JsonValueKind.Null ? null : v.GetRawText ();
				}
			}
			return result;
		}
	}
}
