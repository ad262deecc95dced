// Stand-in for the music services the app and the player call, computed from catalogue.json:
// airable (token authentication, Tidal login and views, radios, the HTML "view" pages with Basic
// login), TuneIn (OPML Browse.ashx / Tune.ashx), vTuner (loginXML.asp / navXML.asp), the Baidu
// song search (catalogSug), a DLNA media server (description + ContentDirectory Browse), and the
// media itself (generated WAV streams, generated BMP pictures).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MusicPlayer
{
	/// <summary>
	/// Each service method turns a request path and query (and, for airable, the Authorization
	/// header) into a Reply of status, content type and UTF-8 body built from the Catalogue, and
	/// the airable token dictionary is shared between authentication, which adds tokens,
	/// tidal/login, which ties a user name to one, and every later call, which checks the token.
	/// </summary>
	public class Reply
	{
		public int Status = 200;
		public string ContentType = "text/plain; charset=utf-8";
		public byte [] Body = new byte [0];

		public static Reply Text (string text, string type = "text/plain; charset=utf-8", int status = 200)
		{
			return new Reply { Status = status, ContentType = type, Body = Encoding.UTF8.GetBytes (text) };
		}

		public static Reply Json (object value, int status = 200)
		{
			return Text (JsonConvert.SerializeObject (value, Formatting.Indented), "application/json; charset=utf-8", status);
		}
	}

	public class Services
	{
		/// <summary>http://&lt;address&gt;:8080, the base of the service and media URLs.</summary>
		public static string Base = "http://127.0.0.3:8080";
		public readonly string DmsBase;
		readonly Catalogue catalogue;
		readonly string address;
		// airable tokens -> the Tidal user logged in with that token ("" when none)
		readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string> ();

		public Services (string address, Catalogue catalogue)
		{
			this.address = address;
			this.catalogue = catalogue;
			DmsBase = "http://" + address + ":" + MusicHost.MediaServerPort;
		}

		public static string MediaUrl (string id)
		{
			return Base + "/media/" + id + ".wav";
		}

		static string Md5 (string text)
		{
			return Convert.ToHexString (MD5.HashData (Encoding.ASCII.GetBytes (text))).ToLowerInvariant ();
		}

		// ---------------------------------------------------------------- airable

		string AirableBase { get { return Base + "/airable"; } }

		public Reply Airable (string path, System.Collections.Specialized.NameValueCollection query, string authorization)
		{
			if (path == "authentication") {
				var expected = Md5 (query ["device"] + query ["locale"] + query ["salt"] + catalogue.airableSecret);
				if (!string.Equals (expected, query ["signature"], StringComparison.OrdinalIgnoreCase))
					return Reply.Json (new { message = "invalid signature" }, 403);
				var token = Guid.NewGuid ().ToString ("N");
				tokens [token] = "";
				return Reply.Json (new { token, time = DateTimeOffset.UtcNow.ToUnixTimeSeconds (), id = new [] { "airable", "authentication", query ["device"] } });
			}
			if (path.StartsWith ("view/"))
				return View (path, query, authorization);
			var user = TokenOf (authorization);
			if (user == null && path.StartsWith ("tidal/") && path != "tidal/login")
				user = ""; // an unknown or expired token: the Tidal views ask for a login (below), as for a token without one
			if (user == null)
				return Reply.Json (new { message = "authorization required" }, 401);
			if (path == "tidal/login") {
				if (!catalogue.CheckUser ("tidal", query ["username"], query ["password"]))
					return Reply.Json (new { id = new [] { "tidal", "login", "failed" }, title = "Login failed", message = "wrong user name or password" });
				tokens [user] = query ["username"];
				return Reply.Json (new { id = new [] { "tidal", "login", query ["username"] }, title = "TIDAL" });
			}
			if (path.StartsWith ("tidal/") && (user == "" || tokens [user] == ""))
				return Reply.Json (new { id = new [] { "tidal", "redirect", "authorization" }, title = "TIDAL login", content = new { entries = new object [0] } });
			var parts = path.Split ('/');
			if (path == "tidal/new/tracks")
				return Reply.Json (Page ("tidal/new", "New", catalogue.tracks.FindAll (t => t.isNew).Select (TidalTrack)));
			if (path == "tidal/rising/tracks")
				return Reply.Json (Page ("tidal/rising", "Rising", catalogue.tracks.FindAll (t => t.rising).Select (TidalTrack)));
			if (path == "tidal/playlists")
				return Reply.Json (Page ("tidal/playlists", "Playlists", catalogue.playlists.Select (p => Directory ("tidal", "playlist", p.id, p.title))));
			if (path == "tidal/genres")
				return Reply.Json (Page ("tidal/genres", "Genres", catalogue.genres.Select (g => Directory ("tidal", "genre", g.id, g.title))));
			if (path == "tidal/search")
				return Reply.Json (Page ("tidal/search", "Search", catalogue.Search (query ["q"]).Select (TidalTrack)));
			if (parts.Length >= 3 && parts [0] == "tidal") {
				var id = parts [2];
				switch (parts [1]) {
				case "genre":
					return Reply.Json (Page (path, id, catalogue.tracks.FindAll (t => t.genre == id).Select (TidalTrack)));
				case "playlist":
				case "album":
					var list = (parts [1] == "album" ? catalogue.albums : catalogue.playlists).Find (l => l.id == id);
					return list == null ? Reply.Json (new { message = "not found" }, 404) : Reply.Json (Page (path, list.title, catalogue.Tracks (list.tracks).Select (TidalTrack)));
				case "track":
					var track = catalogue.Track (id);
					return track == null ? Reply.Json (new { message = "not found" }, 404) : Reply.Json (TidalTrack (track));
				case "stream":
					return catalogue.Track (id) == null ? Reply.Json (new { message = "not found" }, 404) : Reply.Json (new { id = new [] { "tidal", "stream", id }, url = MediaUrl (id) });
				}
			}
			if (path == "airable/radios")
				return Reply.Json (Page (path, "Radios", catalogue.stations.Select (s => Radio (AirableBase + "/airable/radio/" + s.id, s))));
			if (parts.Length >= 3 && parts [0] == "airable" && parts [1] == "radio" && catalogue.Station (parts [2]) != null) {
				var station = catalogue.Station (parts [2]);
				return Reply.Json (parts.Length == 4 ? new { id = new [] { "airable", "stream", station.id }, url = MediaUrl (station.id) } : Radio (AirableBase + "/airable/radio/" + station.id, station));
			}
			return Reply.Json (new { message = "not found" }, 404);
		}

		/// <summary>Basic token:MD5(token+secret+timestamp) with a known token and a timestamp within ten minutes; the token, or null.</summary>
		string TokenOf (string authorization)
		{
			try {
				var pair = Encoding.ASCII.GetString (Convert.FromBase64String (authorization.Substring ("Basic ".Length).Trim ())).Split (':');
				if (pair.Length != 2 || !tokens.ContainsKey (pair [0]))
					return null;
				var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds ();
				for (var t = now - 600; t <= now + 600; t++)
					if (Md5 (pair [0] + catalogue.airableSecret + t) == pair [1].ToLowerInvariant ())
						return pair [0];
			} catch {
			}
			return null;
		}

		static object Page (string path, string title, IEnumerable<object> entries)
		{
			return new { id = new [] { "airable", "page", path }, title, content = new { entries = entries.ToArray () } };
		}

		object Directory (string service, string kind, string id, string title)
		{
			return new { id = new [] { service, kind, id }, title, url = AirableBase + "/" + service + "/" + kind + "/" + id };
		}

		object TidalTrack (CatalogueTrack t)
		{
			return new {
				id = new [] { "tidal", "track", t.id }, title = t.title, url = AirableBase + "/tidal/track/" + t.id,
				artist = new { title = t.artist }, album = new { title = t.album }, duration = Catalogue.Seconds (t.duration).ToString (),
				streams = new [] { new { url = AirableBase + "/tidal/stream/" + t.id } }
			};
		}

		static object Radio (string url, CatalogueStation s)
		{
			return new { id = new [] { "airable", "radio", s.id }, title = s.title, url, streams = new [] { new { url = url + "/stream" } } };
		}

		/// <summary>The HTML pages under view/: Basic user:password of an airable user; the JSON sits in the page's code block.</summary>
		Reply View (string path, System.Collections.Specialized.NameValueCollection query, string authorization)
		{
			string[] pair = null;
			try {
				pair = Encoding.ASCII.GetString (Convert.FromBase64String (authorization.Substring ("Basic ".Length).Trim ())).Split (new [] { ':' }, 2);
			} catch {
			}
			if (pair == null || pair.Length != 2 || !catalogue.CheckUser ("airable", pair [0], pair [1]))
				return Reply.Text ("<html><body><h1>401 Unauthorized</h1></body></html>", "text/html; charset=utf-8", 401);
			var viewBase = AirableBase + "/view/airable";
			var parts = path.Split ('/');
			object page;
			if (path == "view/airable/radios/search")
				page = Page (path, "Search", catalogue.stations.FindAll (s => Has (s.title, query ["q"]) || Has (s.genre, query ["q"])).Select (s => Radio (viewBase + "/radio/" + s.id, s)));
			else if (parts.Length == 5 && parts [2] == "radios" && parts [3] == "genre")
				page = Page (path, parts [4], catalogue.stations.FindAll (s => s.genre == parts [4]).Select (s => Radio (viewBase + "/radio/" + s.id, s)));
			else if (parts.Length >= 4 && parts [2] == "radio" && catalogue.Station (parts [3]) != null) {
				var s = catalogue.Station (parts [3]);
				page = parts.Length == 5 ? new { id = new [] { "airable", "stream", s.id }, title = s.title, url = MediaUrl (s.id) } : Radio (viewBase + "/radio/" + s.id, s);
			} else
				page = Page (path, "Radio", catalogue.stations.Select (s => s.genre).Distinct ().Select (g => new { id = new [] { "airable", "directory", g }, title = g, url = viewBase + "/radios/genre/" + g }));
			var json = JsonConvert.SerializeObject (page, Formatting.Indented);
			var html = "<!DOCTYPE html>\n<html>\n<head><title>airable</title></head>\n<body>\n<div class=\"row\">\n<div class=\"col-50\">\n<code>" + json + "</code>\n</div>\n</div>\n</body>\n</html>\n";
			return Reply.Text (html, "text/html; charset=utf-8");
		}

		static bool Has (string value, string part)
		{
			return !string.IsNullOrEmpty (part) && value != null && value.IndexOf (part, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		// ---------------------------------------------------------------- TuneIn

		public Reply TuneIn (string path, System.Collections.Specialized.NameValueCollection query)
		{
			var partner = WebUtility.UrlEncode (query ["partnerId"] ?? "");
			if (path == "Tune.ashx") {
				var station = catalogue.Station (query ["id"]);
				return station == null ? Reply.Text ("", status: 404) : Reply.Text (MediaUrl (station.id) + "\n");
			}
			if (path != "Browse.ashx")
				return Reply.Text ("", status: 404);
			var body = new StringBuilder ();
			var id = query ["id"];
			if (string.IsNullOrEmpty (id)) {
				foreach (var genre in catalogue.stations.Select (s => s.genre).Distinct ())
					body.Append ("<outline type=\"link\" text=\"" + Player.Esc (genre) + "\" URL=\"" + Player.Esc (Base + "/tunein/Browse.ashx?id=g_" + Uri.EscapeDataString (genre) + "&partnerId=" + partner) + "\" key=\"" + Player.Esc (genre) + "\"/>");
			} else {
				var genre = id.StartsWith ("g_") ? id.Substring (2) : id;
				foreach (var s in catalogue.stations.FindAll (s => s.genre == genre))
					body.Append ("<outline type=\"audio\" text=\"" + Player.Esc (s.title) + "\" URL=\"" + Player.Esc (Base + "/tunein/Tune.ashx?id=" + s.id + "&partnerId=" + partner) + "\" item=\"station\" guide_id=\"" + s.id + "\" key=\"" + s.id + "\"/>");
			}
			return Reply.Text ("<?xml version=\"1.0\" encoding=\"UTF-8\"?><opml version=\"1\"><head><title>Browse</title><status>200</status></head><body>" + body + "</body></opml>", "text/xml; charset=utf-8");
		}

		// ---------------------------------------------------------------- vTuner

		public Reply VTuner (string path, System.Collections.Specialized.NameValueCollection query)
		{
			var sb = new StringBuilder ();
			var count = 0;
			if (path.EndsWith ("loginXML.asp")) {
				foreach (var genre in catalogue.stations.Select (s => s.genre).Distinct ()) {
					sb.Append ("<Item><ItemType>Dir</ItemType><Title>" + Player.Esc (genre) + "</Title><UrlDir>" + Player.Esc (Base + "/vtuner/setupapp/iriver/asp/browsexml/navXML.asp?gofile=" + Uri.EscapeDataString (genre)) + "</UrlDir></Item>");
					count++;
				}
			} else if (path.EndsWith ("navXML.asp")) {
				foreach (var s in catalogue.stations.FindAll (s => s.genre == query ["gofile"])) {
					sb.Append ("<Item><ItemType>Station</ItemType><StationId>" + s.id + "</StationId><StationName>" + Player.Esc (s.title) + "</StationName><StationUrl>" + Player.Esc (MediaUrl (s.id)) + "</StationUrl></Item>");
					count++;
				}
			} else
				return Reply.Text ("", status: 404);
			return Reply.Text ("<ListOfItems><ItemCount>" + count + "</ItemCount>" + sb + "</ListOfItems>", "text/xml; charset=utf-8");
		}

		// ---------------------------------------------------------------- Baidu song search

		public Reply Baidu (System.Collections.Specialized.NameValueCollection query)
		{
			if (query ["method"] != "baidu.ting.search.catalogSug")
				return Reply.Json (new { error_code = 22005, error_message = "unknown method" });
			var found = catalogue.Search (query ["query"]);
			return Reply.Json (new {
				song = found.Select (t => new { songname = t.title, artistname = t.artist, songid = t.id }),
				album = found.Select (t => new { t.album, t.artist }).Distinct ().Select (a => new { albumname = a.album, artistname = a.artist, artistpic = Base + "/img/" + Uri.EscapeDataString (a.album) + ".bmp" }),
				artist = found.Select (t => t.artist).Distinct ().Select (a => new { artistname = a, artistpic = Base + "/img/" + Uri.EscapeDataString (a) + ".bmp" }),
				order = "song,album,artist"
			});
		}

		// ---------------------------------------------------------------- media

		/// <summary>/media/&lt;id&gt;.wav: one second of a tone whose pitch comes from the id; /img/&lt;name&gt;.bmp: a 16x16 picture coloured from the name.</summary>
		public Reply Media (string path)
		{
			if (path.StartsWith ("/media/")) {
				var id = Path.GetFileNameWithoutExtension (path);
				if (catalogue.Track (id) == null && catalogue.Station (id) == null)
					return Reply.Text ("", status: 404);
				const int rate = 8000;
				var frequency = 220 + Math.Abs (id.GetHashCode () % 440);
				var wav = new MemoryStream ();
				var w = new BinaryWriter (wav);
				w.Write (Encoding.ASCII.GetBytes ("RIFF"));
				w.Write (36 + rate);
				w.Write (Encoding.ASCII.GetBytes ("WAVEfmt "));
				w.Write (16);
				w.Write ((short)1);
				w.Write ((short)1);
				w.Write (rate);
				w.Write (rate);
				w.Write ((short)1);
				w.Write ((short)8);
				w.Write (Encoding.ASCII.GetBytes ("data"));
				w.Write (rate);
				for (var i = 0; i < rate; i++)
					w.Write ((byte)(128 + 60 * Math.Sin (2 * Math.PI * frequency * i / rate)));
				return new Reply { ContentType = "audio/wav", Body = wav.ToArray () };
			}
			if (path.StartsWith ("/img/")) {
				var name = Uri.UnescapeDataString (path.Substring (5).Split ('@') [0]);
				var colour = MD5.HashData (Encoding.UTF8.GetBytes (name));
				var bmp = new MemoryStream ();
				var w = new BinaryWriter (bmp);
				const int size = 16, pixels = size * size * 3;
				w.Write (Encoding.ASCII.GetBytes ("BM"));
				w.Write (54 + pixels);
				w.Write (0);
				w.Write (54);
				w.Write (40);
				w.Write (size);
				w.Write (size);
				w.Write ((short)1);
				w.Write ((short)24);
				w.Write (0);
				w.Write (pixels);
				w.Write (2835);
				w.Write (2835);
				w.Write (0);
				w.Write (0);
				for (var i = 0; i < size * size; i++)
					w.Write (colour, 0, 3);
				return new Reply { ContentType = "image/bmp", Body = bmp.ToArray () };
			}
			return null;
		}

		// ---------------------------------------------------------------- DLNA media server

		public string DmsUuid { get { return new Guid (MD5.HashData (Encoding.ASCII.GetBytes ("dms " + address))).ToString (); } }

		public string DmsDescription ()
		{
			return "<root xmlns=\"urn:schemas-upnp-org:device-1-0\"><specVersion><major>1</major><minor>0</minor></specVersion><device>"
				+ "<deviceType>urn:schemas-upnp-org:device:MediaServer:1</deviceType><friendlyName>Music Library " + address + "</friendlyName>"
				+ "<manufacturer>Home</manufacturer><modelName>Media Server</modelName><UDN>uuid:" + DmsUuid + "</UDN><serviceList>"
				+ Player.Service ("urn:schemas-upnp-org:service:ContentDirectory:1", "urn:upnp-org:serviceId:ContentDirectory", "/ContentDirectory/Control").Replace ("\n", "")
				+ "</serviceList></device></root>";
		}

		/// <summary>ContentDirectory Browse (BrowseDirectChildren): 0 -> all, albums, artists, playlists -> their tracks.</summary>
		public string Browse (string body, out int status)
		{
			// Only ObjectID is read from the request. BrowseFlag, StartingIndex, RequestedCount,
			// Filter and SortCriteria are ignored, so BrowseMetadata is answered as
			// BrowseDirectChildren and every child comes back in one response, with NumberReturned
			// equal to TotalMatches. The UPnP ContentDirectory service defines a metadata-only
			// browse and paging by index and count.
			var m = Regex.Match (body ?? "", "<ObjectID>(.*?)</ObjectID>", RegexOptions.Singleline);
			var id = m.Success ? WebUtility.HtmlDecode (m.Groups [1].Value.Trim ()) : "0";
			var children = new List<string> ();
			List<CatalogueTrack> items = null;
			if (id == "0") {
				children.Add (Container ("all", "0", "All Tracks", catalogue.tracks.Count));
				children.Add (Container ("albums", "0", "Albums", catalogue.albums.Count));
				children.Add (Container ("artists", "0", "Artists", catalogue.tracks.Select (t => t.artist).Distinct ().Count ()));
				children.Add (Container ("playlists", "0", "Playlists", catalogue.playlists.Count));
			} else if (id == "all")
				items = catalogue.tracks;
			else if (id == "albums")
				children.AddRange (catalogue.albums.Select (a => Container ("album/" + a.id, id, a.title, a.tracks.Count)));
			else if (id == "playlists")
				children.AddRange (catalogue.playlists.Select (a => Container ("playlist/" + a.id, id, a.title, a.tracks.Count)));
			else if (id == "artists")
				children.AddRange (catalogue.tracks.GroupBy (t => t.artist).Select (g => Container ("artist/" + g.Key, id, g.Key, g.Count ())));
			else if (id.StartsWith ("album/") || id.StartsWith ("playlist/")) {
				var list = (id.StartsWith ("album/") ? catalogue.albums : catalogue.playlists).Find (l => l.id == id.Substring (id.IndexOf ('/') + 1));
				items = list == null ? null : catalogue.Tracks (list.tracks);
			} else if (id.StartsWith ("artist/"))
				items = catalogue.tracks.FindAll (t => t.artist == id.Substring (7));
			else {
				status = 500;
				return Player.Fault (701, "No such object");
			}
			if (items != null)
				children.AddRange (items.Select (t => "<item id=\"track/" + t.id + "\" parentID=\"" + Player.Esc (id) + "\" restricted=\"1\"><dc:title>" + Player.Esc (t.title) + "</dc:title><upnp:class>object.item.audioItem.musicTrack</upnp:class>"
					+ "<upnp:artist>" + Player.Esc (t.artist) + "</upnp:artist><upnp:album>" + Player.Esc (t.album) + "</upnp:album><dc:creator>" + Player.Esc (t.artist) + "</dc:creator>"
					+ "<res duration=\"" + t.duration + ".000\" protocolInfo=\"http-get:*:audio/wav:*\">" + DmsBase + "/media/" + t.id + ".wav</res></item>"));
			var didl = "<DIDL-Lite xmlns=\"urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:upnp=\"urn:schemas-upnp-org:metadata-1-0/upnp/\">" + string.Concat (children) + "</DIDL-Lite>";
			status = 200;
			return "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><s:Body><u:BrowseResponse xmlns:u=\"urn:schemas-upnp-org:service:ContentDirectory:1\">"
				+ "<Result>" + Player.Esc (didl) + "</Result><NumberReturned>" + children.Count + "</NumberReturned><TotalMatches>" + children.Count + "</TotalMatches><UpdateID>1</UpdateID></u:BrowseResponse></s:Body></s:Envelope>";
		}

		static string Container (string id, string parent, string title, int count)
		{
			return "<container id=\"" + Player.Esc (id) + "\" parentID=\"" + Player.Esc (parent) + "\" childCount=\"" + count + "\" restricted=\"1\"><dc:title>" + Player.Esc (title) + "</dc:title><upnp:class>object.container</upnp:class></container>";
		}
	}
}
