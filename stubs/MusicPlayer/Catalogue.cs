// Stand-in for the music services' catalogues: the tracks, albums, playlists, genres, radio stations,
// Pandora stations, the player's USB stick and the service accounts, read from catalogue.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace MusicPlayer
{
	public class CatalogueUser
	{
		public string service;
		public string username;
		public string password;
	}

	public class CatalogueTrack
	{
		public string id;
		public string title;
		public string artist;
		public string album;
		public string duration = "00:00:00";
		public string genre;
		public bool isNew;
		public bool rising;
	}

	public class CatalogueList
	{
		public string id;
		public string title;
		public List<string> tracks = new List<string> ();
	}

	public class CatalogueStation
	{
		public string id;
		public string title;
		public string genre;
	}

	public class Catalogue
	{
		public List<CatalogueUser> users = new List<CatalogueUser> ();
		public string airableSecret;
		public List<CatalogueTrack> tracks = new List<CatalogueTrack> ();
		public List<CatalogueList> albums = new List<CatalogueList> ();
		public List<CatalogueList> playlists = new List<CatalogueList> ();
		public List<CatalogueList> genres = new List<CatalogueList> ();
		public List<CatalogueStation> stations = new List<CatalogueStation> ();
		public List<CatalogueList> pandora = new List<CatalogueList> ();
		public List<string> usb = new List<string> ();

		public static Catalogue Load (string path)
		{
			return JsonConvert.DeserializeObject<Catalogue> (File.ReadAllText (path));
		}

		public CatalogueTrack Track (string id)
		{
			return tracks.Find (t => t.id == id);
		}

		public List<CatalogueTrack> Tracks (IEnumerable<string> ids)
		{
			return ids.Select (Track).Where (t => t != null).ToList ();
		}

		public CatalogueStation Station (string id)
		{
			return stations.Find (s => s.id == id);
		}

		/// <summary>True when the service has a user with exactly this name and password.</summary>
		public bool CheckUser (string service, string username, string password)
		{
			return users.Exists (u => u.service == service && u.username == username && u.password == password);
		}

		/// <summary>Tracks whose title, artist or album contains the text (case-insensitive).</summary>
		public List<CatalogueTrack> Search (string text)
		{
			text = (text ?? "").Trim ();
			return tracks.FindAll (t => text != "" && (Has (t.title, text) || Has (t.artist, text) || Has (t.album, text)));
		}

		static bool Has (string value, string part)
		{
			return value != null && value.IndexOf (part, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		public static int Seconds (string duration)
		{
			return TimeSpan.TryParse (duration, out var span) ? (int)span.TotalSeconds : 0;
		}
	}
}
