// Stand-in for the UI framework's language table: Language.StringByID reads the app's own texts,
// Resources/Language/<CurrentLanguage>.txt beside the program (lines "<id>=<text>"); ids missing
// there come from English.txt.
using System;
using System.Collections.Generic;
using System.IO;

namespace Shared
{
	public static class Language
	{
		static string currentLanguage = "English";
		static readonly Dictionary<string, Dictionary<int, string>> tables = new Dictionary<string, Dictionary<int, string>> ();
		static readonly object sync = new object ();

		/// <summary>Name of the language file in use ("English", "Chinese", ...).</summary>
		public static string CurrentLanguage {
			get { return currentLanguage; }
			set { currentLanguage = string.IsNullOrEmpty (value) ? "English" : value; }
		}

		/// <summary>The text of id in the current language, else in English, else an empty string.</summary>
		public static string StringByID (int id)
		{
			lock (sync) {
				if (Table (currentLanguage).TryGetValue (id, out var text))
					return text;
				if (Table ("English").TryGetValue (id, out text))
					return text;
				return string.Empty;
			}
		}

		static Dictionary<int, string> Table (string language)
		{
			if (tables.TryGetValue (language, out var table))
				return table;
			table = new Dictionary<int, string> ();
			var path = Path.Combine (AppContext.BaseDirectory, "Resources", "Language", language + ".txt");
			if (File.Exists (path)) {
				foreach (var line in File.ReadAllLines (path)) {
					var split = line.IndexOf ('=');
					if (split > 0 && int.TryParse (line.Substring (0, split).Trim (), out var id))
						table [id] = line.Substring (split + 1);
				}
			}
			tables [language] = table;
			return table;
		}
	}
}
