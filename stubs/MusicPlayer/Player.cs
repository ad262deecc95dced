// Stand-in for the network music player itself: its state (name, Wi-Fi, volume, transport, play
// queues, equalizer, group membership) kept in player-<address>.json, the httpapi.asp commands and
// the UPnP SOAP actions (AVTransport rendertransport1, RenderingControl rendercontrol1, PlayQueue1)
// the app sends, answered in the forms the app parses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace MusicPlayer
{
	public class QueueTrack
	{
		public string Url = "";
		public string Metadata = "";
		public string Source = "";
		public string Id = "";
		public string Key = "";
		public string Title = "";
		public string Artist = "";
		public string Album = "";
		public string Duration = "00:00:00";
	}

	public class PlayQueue
	{
		public string Name = "";
		/// <summary>The inner XML of the queue's ListInfo, as the app sent it.</summary>
		public string ListInfo = "";
		public List<QueueTrack> Tracks = new List<QueueTrack> ();
	}

	public class PlayerState
	{
		public string Name;
		public string Ssid = "HomeNet";
		public string WifiChannel = "6";
		public string Uuid;
		public string Mac;
		public string Firmware = "4.2.8020";
		public string Release = "20190412";
		public string Language = "en_us";
		// getDeviceName (MyMusic.cs) only accepts players whose description names one of two makers.
		public string Manufacturer = "Linkplay Technology Inc.";
		public string BluetoothName = "";
		public int Volume = 30;
		public bool Mute;
		public int Loop;
		public int Equalizer;
		public int Treble = 5;
		public int Bass = 5;
		public string Transport = "STOPPED";
		public string Medium = "NONE";
		public Dictionary<string, PlayQueue> Queues = new Dictionary<string, PlayQueue> ();
		public string CurrentQueue = "";
		public int CurrentIndex;
		public long PositionMs;
		public DateTime PlayingSinceUtc;
		public string Master = "";
		public string LastFetch = "";
	}

	public class Player
	{
		readonly object sync = new object ();
		readonly string statePath;
		readonly Catalogue catalogue;
		readonly Random random = new Random ();
		public readonly string Address;
		public readonly string DataDir;
		public readonly PlayerState State;

		public Player (string address, string dataDir, Catalogue catalogue)
		{
			Address = address;
			DataDir = dataDir;
			this.catalogue = catalogue;
			statePath = Path.Combine (dataDir, "player-" + address + ".json");
			if (File.Exists (statePath))
				State = JsonConvert.DeserializeObject<PlayerState> (File.ReadAllText (statePath));
			if (State == null) {
				var hash = MD5.HashData (Encoding.ASCII.GetBytes (address));
				State = new PlayerState ();
				State.Uuid = new Guid (hash).ToString ().ToUpperInvariant ();
				State.Mac = string.Join (":", hash.Skip (10).Take (6).Select (b => b.ToString ("X2")));
				State.Name = "Player " + address.Split ('.').Last ();
			}
			if (!State.Queues.ContainsKey ("USBDiskQueue"))
				State.Queues ["USBDiskQueue"] = UsbQueue ();
			Save ();
		}

		/// <summary>The queue of the USB stick in the player, from the catalogue's usb list.</summary>
		PlayQueue UsbQueue ()
		{
			var queue = new PlayQueue { Name = "USBDiskQueue", ListInfo = "<SourceName>USBDiskQueue</SourceName><TrackNumber>" + catalogue.usb.Count + "</TrackNumber>" };
			foreach (var t in catalogue.Tracks (catalogue.usb)) {
				var url = "/media/sda1/" + t.artist + " - " + t.title + ".mp3";
				queue.Tracks.Add (new QueueTrack { Url = url, Source = "USBDiskQueue", Id = t.id, Key = url, Title = t.title, Artist = t.artist, Album = t.album, Duration = t.duration, Metadata = Didl (t.id, t.title, t.artist, t.album, url, t.duration) });
			}
			return queue;
		}

		public void Save ()
		{
			lock (sync)
				File.WriteAllText (statePath, JsonConvert.SerializeObject (State, Formatting.Indented));
		}

		public static string Didl (string id, string title, string artist, string album, string url, string duration)
		{
			return "<DIDL-Lite xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:upnp=\"urn:schemas-upnp-org:metadata-1-0/upnp/\" xmlns:song=\"www.wiimu.com/song/\" xmlns=\"urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/\">"
				+ "<upnp:class>object.item.audioItem.musicTrack</upnp:class><item id=\"" + Esc (id) + "\">"
				+ "<res protocolInfo=\"http-get:*:audio/wav:*\" duration=\"" + Esc (duration) + "\">" + Esc (url) + "</res>"
				+ "<dc:title>" + Esc (title) + "</dc:title><upnp:artist>" + Esc (artist) + "</upnp:artist><upnp:album>" + Esc (album) + "</upnp:album>"
				+ "</item></DIDL-Lite>";
		}

		public static string Esc (string s)
		{
			return System.Security.SecurityElement.Escape (s ?? "");
		}

		// ---------------------------------------------------------------- transport clock

		QueueTrack CurrentTrack ()
		{
			if (!State.Queues.TryGetValue (State.CurrentQueue ?? "", out var q) || State.CurrentIndex < 1 || State.CurrentIndex > q.Tracks.Count)
				return null;
			return q.Tracks [State.CurrentIndex - 1];
		}

		/// <summary>Moves the clock on: the played time is added, and a finished track gives way to the next one by the loop mode.</summary>
		void Advance ()
		{
			if (State.Transport != "PLAYING")
				return;
			var now = DateTime.UtcNow;
			State.PositionMs += (long)(now - State.PlayingSinceUtc).TotalMilliseconds;
			State.PlayingSinceUtc = now;
			var track = CurrentTrack ();
			if (track == null)
				return;
			var length = Catalogue.Seconds (track.Duration) * 1000L;
			for (var guard = 0; length > 0 && State.PositionMs >= length && guard < 1000; guard++) {
				State.PositionMs -= length;
				MoveBy (1, true);
				track = CurrentTrack ();
				length = track == null ? 0 : Catalogue.Seconds (track.Duration) * 1000L;
			}
		}

		/// <summary>Next (+1) or previous (-1) track: loop 1 repeats the track at its end, loop 2 shuffles, loop 0 goes round the list.</summary>
		void MoveBy (int step, bool atEnd)
		{
			if (!State.Queues.TryGetValue (State.CurrentQueue ?? "", out var q) || q.Tracks.Count == 0)
				return;
			var count = q.Tracks.Count;
			if (State.Loop == 1 && atEnd)
				return;
			if (State.Loop == 2 && count > 1) {
				int next;
				do {
					next = random.Next (1, count + 1);
				} while (next == State.CurrentIndex);
				State.CurrentIndex = next;
			} else
				State.CurrentIndex = ((State.CurrentIndex - 1 + step) % count + count) % count + 1;
			Fetch (CurrentTrack ());
		}

		void StartTrack (string queueName, int index)
		{
			var q = State.Queues [queueName];
			State.CurrentQueue = queueName;
			State.CurrentIndex = Math.Max (1, Math.Min (index, q.Tracks.Count));
			State.PositionMs = 0;
			State.PlayingSinceUtc = DateTime.UtcNow;
			State.Transport = q.Tracks.Count == 0 ? "STOPPED" : "PLAYING";
			State.Medium = MediumOf (q);
			Fetch (CurrentTrack ());
		}

		static string Tag (string xml, string tag)
		{
			var m = Regex.Match (xml ?? "", "<" + Regex.Escape (tag) + "(?:\\s[^>]*)?>(.*?)</" + Regex.Escape (tag) + ">", RegexOptions.Singleline);
			return m.Success ? m.Groups [1].Value : null;
		}

		static string MediumOf (PlayQueue q)
		{
			if (q.Name == "USBDiskQueue")
				return "SONGLIST-LOCAL";
			if (q.Tracks.Exists (t => t.Source == "STATION-NETWORK") || Tag (q.ListInfo, "StationID") != null)
				return "STATION-NETWORK";
			if (Tag (q.ListInfo, "Radio") == "1" || Tag (q.ListInfo, "SourceName") == "TuneIn" || q.Tracks.Exists (t => t.Source == "TuneIn"))
				return "RADIO-NETWORK";
			return "SONGLIST-NETWORK";
		}

		/// <summary>Plays the track's stream as far as its first 64 KB when it is on this machine (nothing leaves it).</summary>
		void Fetch (QueueTrack track)
		{
			if (track == null)
				return;
			var url = WebUtility.HtmlDecode (track.Url ?? "");
			Task.Run (async () => {
				string result;
				if (Uri.TryCreate (url, UriKind.Absolute, out var uri) && uri.Scheme == "http" && (uri.IsLoopback || (IPAddress.TryParse (uri.Host, out var ip) && IPAddress.IsLoopback (ip)))) {
					try {
						using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds (5) })
						using (var stream = await client.GetStreamAsync (uri)) {
							var buffer = new byte [65536];
							int total = 0, n;
							while (total < buffer.Length && (n = await stream.ReadAsync (buffer, total, buffer.Length - total)) > 0)
								total += n;
							result = url + ": " + total + " bytes";
						}
					} catch (Exception ex) {
						result = url + ": " + ex.Message;
					}
				} else
					result = url + ": played from the player's own storage or not on this machine, not fetched";
				lock (sync)
					State.LastFetch = result;
				Console.WriteLine ("[player " + Address + "] playing \"" + track.Title + "\" - " + result);
			});
		}

		// ---------------------------------------------------------------- httpapi.asp

		/// <summary>Answers http://&lt;player&gt;/httpapi.asp?command=... (command already URL-decoded).</summary>
		public string HttpApi (string command)
		{
			lock (sync) {
				try {
					var result = HttpApiLocked (command ?? "");
					Save ();
					return result;
				} catch (Exception ex) {
					return "Failed: " + ex.Message;
				}
			}
		}

		string HttpApiLocked (string command)
		{
			Advance ();
			Groups.SyncSelf (this);
			if (command == "getStatusEx") {
				return JsonConvert.SerializeObject (new Dictionary<string, string> {
					["language"] = State.Language, ["ssid"] = State.Ssid, ["firmware"] = State.Firmware, ["Release"] = State.Release,
					["uuid"] = State.Uuid, ["upnp_uuid"] = "uuid:" + State.Uuid, ["MAC"] = State.Mac, ["DeviceName"] = State.Name,
					["WifiChannel"] = State.WifiChannel, ["eth2"] = "0.0.0.0", ["ra0"] = Address, ["apcli0"] = Address,
					["netstat"] = "2", ["SSIDStrategy"] = "2", ["psk"] = ""
				});
			}
			if (command == "getEqualizer")
				return State.Equalizer.ToString ();
			if (command.StartsWith ("setDeviceName:")) {
				State.Name = command.Substring ("setDeviceName:".Length);
				return "OK";
			}
			if (command.StartsWith ("wlanConnectApEx:")) {
				State.Ssid = FromHex (Part (command, "ssid="));
				State.WifiChannel = Part (command, "ch=") ?? State.WifiChannel;
				return "OK";
			}
			if (command.StartsWith ("ConnectMasterAp:")) {
				var master = command.Split (':').FirstOrDefault (p => p.StartsWith ("uuid"));
				if (master == null || master.Length <= 4)
					return "Failed";
				State.Master = master.Substring (4);
				Groups.Join (this, State.Master);
				return "OK";
			}
			if (command == "multiroom:getSlaveList")
				return Groups.SlaveList (DataDir, State.Uuid);
			if (command.StartsWith ("multiroom:SlaveKickout:"))
				return Groups.Kick (DataDir, State.Uuid, command.Substring ("multiroom:SlaveKickout:".Length)) ? "OK" : "Failed";
			if (command.StartsWith ("multiroom:SlaveVolume:")) {
				var parts = command.Substring ("multiroom:SlaveVolume:".Length).Split (':');
				return parts.Length == 2 && Groups.SetVolume (DataDir, State.Uuid, parts [0], int.Parse (parts [1])) ? "OK" : "Failed";
			}
			if (command.StartsWith ("setPlayerCmd:"))
				return PlayerCmd (command.Substring ("setPlayerCmd:".Length));
			return "unknown command";
		}

		static string Part (string command, string name)
		{
			var p = command.Split (':').FirstOrDefault (x => x.StartsWith (name));
			return p?.Substring (name.Length);
		}

		static string FromHex (string hex)
		{
			var sb = new StringBuilder ();
			for (var i = 0; hex != null && i + 1 < hex.Length; i += 2)
				sb.Append ((char)Convert.ToInt32 (hex.Substring (i, 2), 16));
			return sb.ToString ();
		}

		string PlayerCmd (string cmd)
		{
			var colon = cmd.IndexOf (':');
			var name = colon < 0 ? cmd : cmd.Substring (0, colon);
			var arg = colon < 0 ? "" : cmd.Substring (colon + 1);
			switch (name) {
			case "pause":
				Pause ();
				return "OK";
			case "resume":
			case "play" when arg == "":
				Play ();
				return "OK";
			case "play":
				State.Queues ["URL"] = new PlayQueue { Name = "URL", Tracks = { new QueueTrack { Url = arg, Key = arg, Title = arg, Metadata = Didl ("0", arg, "", "", arg, "00:00:00") } } };
				StartTrack ("URL", 1);
				return "OK";
			case "onepause":
				if (State.Transport == "PLAYING")
					Pause ();
				else
					Play ();
				return "OK";
			case "stop":
				State.Transport = "STOPPED";
				State.PositionMs = 0;
				return "OK";
			case "next":
				MoveBy (1, false);
				State.PositionMs = 0;
				return "OK";
			case "prev":
				MoveBy (-1, false);
				State.PositionMs = 0;
				return "OK";
			case "seek":
				State.PositionMs = long.Parse (arg) * 1000;
				return "OK";
			case "vol":
				State.Volume = Clamp (int.Parse (arg));
				State.Mute = false;
				return "OK";
			case "slave_vol":
				State.Volume = Clamp (int.Parse (arg));
				Groups.SetAllVolumes (DataDir, State.Uuid, State.Volume);
				return "OK";
			case "mute":
				State.Mute = arg == "1";
				return "OK";
			case "loopmode":
				State.Loop = int.Parse (arg);
				return "OK";
			case "equalizer":
				State.Equalizer = int.Parse (arg);
				return "OK";
			case "switchmode":
				State.Medium = arg == "bluetooth" ? "BLUETOOTH" : arg == "line-in" ? "LINE-IN" : arg.ToUpperInvariant ();
				State.Transport = "STOPPED";
				State.CurrentQueue = "";
				State.CurrentIndex = 0;
				return "OK";
			case "playLocalList":
				StartTrack ("USBDiskQueue", int.TryParse (arg, out var i) ? i : 1);
				return "OK";
			}
			return "unknown command";
		}

		static int Clamp (int volume)
		{
			return Math.Max (0, Math.Min (100, volume));
		}

		void Play ()
		{
			if (State.Transport == "PLAYING")
				return;
			if (CurrentTrack () == null) {
				var first = State.Queues.Values.FirstOrDefault (q => q.Tracks.Count > 0 && q.Name != "USBDiskQueue");
				if (first == null)
					return;
				StartTrack (first.Name, 1);
				return;
			}
			State.Transport = "PLAYING";
			State.PlayingSinceUtc = DateTime.UtcNow;
		}

		void Pause ()
		{
			if (State.Transport == "PLAYING")
				State.Transport = "PAUSED_PLAYBACK";
		}

		// ---------------------------------------------------------------- UPnP SOAP

		public const string AVTransport = "urn:schemas-upnp-org:service:AVTransport:1";
		public const string RenderingControl = "urn:schemas-upnp-org:service:RenderingControl:1";
		public const string PlayQueueService = "urn:schemas-wiimu-com:service:PlayQueue:1";

		/// <summary>Answers a SOAP POST on /upnp/control/...; status is 200, or 500 with a UPnP fault.</summary>
		public string Soap (string path, string soapAction, string body, out int status)
		{
			var action = (soapAction ?? "").Trim ('"', ' ');
			action = action.Contains ('#') ? action.Substring (action.IndexOf ('#') + 1) : Regex.Match (body ?? "", "<u:(\\w+)").Groups [1].Value;
			lock (sync) {
				try {
					Advance ();
					Groups.SyncSelf (this);
					string service, result;
					switch (path) {
					case "/upnp/control/rendertransport1":
						service = AVTransport;
						result = Transport (action, body);
						break;
					case "/upnp/control/rendercontrol1":
						service = RenderingControl;
						result = Rendering (action, body);
						break;
					case "/upnp/control/PlayQueue1":
						service = PlayQueueService;
						result = Queue (action, body);
						break;
					default:
						service = null;
						result = null;
						break;
					}
					Save ();
					if (result == null) {
						status = 500;
						return Fault (401, "Invalid Action");
					}
					status = 200;
					return "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><s:Body>"
						+ "<u:" + action + "Response xmlns:u=\"" + service + "\">" + result + "</u:" + action + "Response></s:Body></s:Envelope>";
				} catch (Exception ex) {
					status = 500;
					return Fault (402, "Invalid Args: " + ex.Message);
				}
			}
		}

		public static string Fault (int code, string text)
		{
			return "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><s:Body><s:Fault><faultcode>s:Client</faultcode><faultstring>UPnPError</faultstring>"
				+ "<detail><UPnPError xmlns=\"urn:schemas-upnp-org:control-1-0\"><errorCode>" + code + "</errorCode><errorDescription>" + Esc (text) + "</errorDescription></UPnPError></detail></s:Fault></s:Body></s:Envelope>";
		}

		static string Arg (string body, string name)
		{
			var v = Tag (body, name);
			return v == null ? null : WebUtility.HtmlDecode (v.Trim ());
		}

		static string Clock (long ms)
		{
			var t = TimeSpan.FromMilliseconds (Math.Max (0, ms));
			return ((int)t.TotalHours).ToString ("00") + ":" + t.Minutes.ToString ("00") + ":" + t.Seconds.ToString ("00");
		}

		string Transport (string action, string body)
		{
			// None of these actions reads the InstanceID argument that every UPnP AVTransport
			// action carries, and Play ignores its Speed argument, so any instance and speed act
			// on the one transport here.
			switch (action) {
			case "Play":
				Play ();
				return "";
			case "Pause":
				Pause ();
				return "";
			case "Stop":
				State.Transport = "STOPPED";
				State.PositionMs = 0;
				return "";
			case "Next":
				MoveBy (1, false);
				State.PositionMs = 0;
				return "";
			case "Previous":
				MoveBy (-1, false);
				State.PositionMs = 0;
				return "";
			// Every Target is read as a time, and the Unit argument that the UPnP AVTransport Seek
			// action carries (REL_TIME, TRACK_NR and others) is ignored. A track-number target
			// therefore goes through TimeSpan.Parse like a clock value instead of selecting a
			// track.
			case "Seek":
				State.PositionMs = (long)TimeSpan.Parse (Arg (body, "Target")).TotalMilliseconds;
				return "";
			case "GetInfoEx":
				var track = CurrentTrack ();
				var queue = State.Queues.TryGetValue (State.CurrentQueue ?? "", out var q) ? q : null;
				return "<CurrentTransportState>" + State.Transport + "</CurrentTransportState>"
					+ "<CurrentTransportStatus>OK</CurrentTransportStatus><CurrentSpeed>1</CurrentSpeed>"
					+ "<NumberOfTracks>" + (queue?.Tracks.Count ?? 0) + "</NumberOfTracks><CurrentTrack>" + State.CurrentIndex + "</CurrentTrack>"
					+ "<TrackDuration>" + (track?.Duration ?? "00:00:00") + "</TrackDuration>"
					+ "<TrackMetaData>" + Esc (track?.Metadata ?? "") + "</TrackMetaData>"
					+ "<TrackURI>" + Esc (track?.Url ?? "") + "</TrackURI>"
					+ "<RelTime>" + Clock (track == null ? 0 : State.PositionMs) + "</RelTime>"
					+ "<PlayMedium>" + State.Medium + "</PlayMedium>"
					+ "<TrackSource>" + Esc (track == null ? "" : track.Source != "" ? track.Source : Tag (queue.ListInfo, "SourceName") ?? "") + "</TrackSource>"
					+ "<CurrentVolume>" + (State.Mute ? 0 : State.Volume) + "</CurrentVolume>"
					+ "<CurrentMute>" + (State.Mute ? 1 : 0) + "</CurrentMute>"
					+ "<LoopMode>" + State.Loop + "</LoopMode>"
					+ "<PlaylistName>" + Esc (queue?.Name ?? "") + "</PlaylistName>";
			}
			return null;
		}

		string Rendering (string action, string body)
		{
			switch (action) {
			// The InstanceID and Channel arguments of the UPnP RenderingControl volume actions are
			// ignored here: one volume value serves every channel, and GetVolume reports it
			// whatever channel is asked for.
			case "SetVolume":
				State.Volume = Clamp (int.Parse (Arg (body, "DesiredVolume")));
				State.Mute = false;
				return "";
			case "GetVolume":
				return "<CurrentVolume>" + State.Volume + "</CurrentVolume>";
			}
			return null;
		}

		string Queue (string action, string body)
		{
			switch (action) {
			case "CreateQueue":
			case "BackUpQueue":
				var queue = ParseQueue (Arg (body, "QueueContext") ?? "");
				if (queue.Name == "")
					throw new ArgumentException ("QueueContext has no ListName");
				if (queue.Name == "Pandora")
					PandoraLogin (queue);
				State.Queues [queue.Name] = queue;
				return "";
			case "BrowseQueue":
				var name = Arg (body, "QueueName") ?? "";
				string context;
				if (name == "TotalQueue")
					context = TotalQueue ();
				else {
					if (name == "CurrentQueue")
						name = State.CurrentQueue ?? "";
					context = State.Queues.TryGetValue (name, out var found) ? QueueXml (found) : "<PlayList><ListName>" + Esc (name) + "</ListName><ListInfo><TrackNumber>0</TrackNumber></ListInfo><Tracks></Tracks></PlayList>";
				}
				return "<QueueContext>" + Esc (context) + "</QueueContext>";
			case "PlayQueueWithIndex":
				var queueName = Arg (body, "QueueName") ?? "";
				if (!State.Queues.ContainsKey (queueName))
					throw new ArgumentException ("no queue " + queueName);
				StartTrack (queueName, int.TryParse (Arg (body, "Index"), out var index) ? index : 1);
				return "";
			}
			return null;
		}

		/// <summary>Reads the PlayList the app builds (ListName, ListInfo, Tracks/TrackN with URL, Metadata, Id, Source, Key).</summary>
		PlayQueue ParseQueue (string playList)
		{
			var queue = new PlayQueue { Name = WebUtility.HtmlDecode (Tag (playList, "ListName") ?? "").Trim (), ListInfo = (Tag (playList, "ListInfo") ?? "").Trim () };
			foreach (Match m in Regex.Matches (Tag (playList, "Tracks") ?? "", "<Track(\\d+)>(.*?)</Track\\1>", RegexOptions.Singleline)) {
				var x = m.Groups [2].Value;
				var t = new QueueTrack {
					Url = WebUtility.HtmlDecode ((Tag (x, "URL") ?? "").Trim ()),
					Metadata = WebUtility.HtmlDecode ((Tag (x, "Metadata") ?? "").Trim ()),
					Source = WebUtility.HtmlDecode ((Tag (x, "Source") ?? "").Trim ()),
					Id = WebUtility.HtmlDecode ((Tag (x, "Id") ?? "").Trim ()),
					Key = WebUtility.HtmlDecode ((Tag (x, "Key") ?? "").Trim ()),
				};
				t.Title = WebUtility.HtmlDecode (Tag (t.Metadata, "dc:title") ?? "");
				t.Artist = WebUtility.HtmlDecode (Tag (t.Metadata, "upnp:artist") ?? "");
				t.Album = WebUtility.HtmlDecode (Tag (t.Metadata, "upnp:album") ?? "");
				// duration "h:mm:ss(.f)" or milliseconds; a stream of the catalogue's media has its own length (the catalogue's),
				// as a player takes it from the stream (the pages send a placeholder duration="1000")
				var duration = Regex.Match (t.Metadata, "duration=\"([^\"]*)\"").Groups [1].Value;
				long ms = 0;
				if (duration.Contains (':') && TimeSpan.TryParse (duration, out var span))
					ms = (long)span.TotalMilliseconds;
				else if (long.TryParse (duration, out var number))
					ms = number;
				var media = Regex.Match (t.Url, "/media/([^/.]+)\\.wav$");
				if (media.Success && catalogue.Track (media.Groups [1].Value) != null)
					ms = Catalogue.Seconds (catalogue.Track (media.Groups [1].Value).duration) * 1000L;
				t.Duration = Clock (ms);
				queue.Tracks.Add (t);
			}
			return queue;
		}

		static string QueueXml (PlayQueue q)
		{
			var sb = new StringBuilder ();
			sb.Append ("<PlayList><ListName>" + Esc (q.Name) + "</ListName><ListInfo>" + q.ListInfo + "</ListInfo><Tracks>");
			for (var i = 0; i < q.Tracks.Count; i++) {
				var t = q.Tracks [i];
				sb.Append ("<Track" + (i + 1) + "><URL>" + Esc (t.Url) + "</URL><Metadata>" + Esc (t.Metadata) + "</Metadata><Id>" + Esc (t.Id) + "</Id><Source>" + Esc (t.Source) + "</Source><Key>" + Esc (t.Key) + "</Key></Track" + (i + 1) + ">");
			}
			sb.Append ("</Tracks></PlayList>");
			return sb.ToString ();
		}

		/// <summary>The Pandora queue carries the login: a known user gets MarkSearch 1 and one queue a station, a wrong
		/// account or password MarkSearch 3.</summary>
		void PandoraLogin (PlayQueue queue)
		{
			var user = WebUtility.HtmlDecode (Tag (queue.ListInfo, "Login_username") ?? "");
			var password = WebUtility.HtmlDecode (Tag (queue.ListInfo, "Login_password") ?? "");
			var ok = catalogue.CheckUser ("pandora", user, password);
			queue.ListInfo = Regex.Replace (queue.ListInfo, "<MarkSearch>.*?</MarkSearch>", "", RegexOptions.Singleline) + "<MarkSearch>" + (ok ? 1 : 3) + "</MarkSearch>";
			foreach (var name in State.Queues.Where (p => Tag (p.Value.ListInfo, "StationID") != null).Select (p => p.Key).ToList ())
				State.Queues.Remove (name);
			if (!ok)
				return;
			foreach (var station in catalogue.pandora) {
				var q = new PlayQueue { Name = station.title, ListInfo = "<SourceName>Pandora</SourceName><SearchUrl>pandora:station:" + station.id + "</SearchUrl><StationID>" + station.id + "</StationID><TrackNumber>" + station.tracks.Count + "</TrackNumber>" };
				foreach (var t in catalogue.Tracks (station.tracks)) {
					var url = Services.MediaUrl (t.id);
					q.Tracks.Add (new QueueTrack { Url = url, Key = url, Id = t.id, Source = "STATION-NETWORK", Title = t.title, Artist = t.artist, Album = t.album, Duration = t.duration, Metadata = Didl (t.id, t.title, t.artist, t.album, url, t.duration) });
				}
				State.Queues [q.Name] = q;
			}
		}

		/// <summary>The stations the player holds (queues with a StationID), as PlayQueue/TotalQueue/PlayListInfo/ListN.</summary>
		string TotalQueue ()
		{
			var stations = State.Queues.Values.Where (q => Tag (q.ListInfo, "StationID") != null).ToList ();
			var sb = new StringBuilder ("<PlayQueue><TotalQueue>" + stations.Count + "</TotalQueue><PlayListInfo>");
			for (var i = 0; i < stations.Count; i++)
				sb.Append ("<List" + (i + 1) + "><Name>" + Esc (stations [i].Name) + "</Name><ListInfo>" + stations [i].ListInfo + "</ListInfo></List" + (i + 1) + ">");
			sb.Append ("</PlayListInfo></PlayQueue>");
			return sb.ToString ();
		}

		// ---------------------------------------------------------------- 8899 command port

		/// <summary>Answers one MCU+PAS command of the 8899 port; null when it has no reply.</summary>
		public string Mcu (string message)
		{
			lock (sync) {
				string reply = null;
				var m = Regex.Match (message, "^MCU\\+PAS\\+EQSet:(treble|bass):(\\d+)&");
				if (m.Success) {
					if (m.Groups [1].Value == "treble")
						State.Treble = int.Parse (m.Groups [2].Value);
					else
						State.Bass = int.Parse (m.Groups [2].Value);
				} else if (message.StartsWith ("MCU+PAS+EQGet&"))
					reply = "MCU+PAS+EQ:treble:" + State.Treble + "&MCU+PAS+EQ:bass:" + State.Bass;
				else if (message.StartsWith ("MCU+PAS+BT") && message.EndsWith ("*&"))
					State.BluetoothName = message.Substring (10, message.Length - 12);
				Save ();
				return reply;
			}
		}

		// ---------------------------------------------------------------- description.xml

		public string Description ()
		{
			lock (sync) {
				// getDeviceName reads friendlyName and manufacturer line by line, each at the start of its line.
				return "<?xml version=\"1.0\"?>\n<root xmlns=\"urn:schemas-upnp-org:device-1-0\">\n<specVersion>\n<major>1</major>\n<minor>0</minor>\n</specVersion>\n<device>\n"
					+ "<deviceType>urn:schemas-upnp-org:device:MediaRenderer:1</deviceType>\n"
					+ "<friendlyName>" + Esc (State.Name) + "</friendlyName>\n"
					+ "<manufacturer>" + Esc (State.Manufacturer) + "</manufacturer>\n"
					+ "<modelName>Network Music Player</modelName>\n"
					+ "<UDN>uuid:" + State.Uuid + "</UDN>\n<serviceList>\n"
					+ Service (AVTransport, "urn:upnp-org:serviceId:AVTransport", "/upnp/control/rendertransport1")
					+ Service (RenderingControl, "urn:upnp-org:serviceId:RenderingControl", "/upnp/control/rendercontrol1")
					+ Service (PlayQueueService, "urn:wiimu-com:serviceId:PlayQueue", "/upnp/control/PlayQueue1")
					+ "</serviceList>\n</device>\n</root>\n";
			}
		}

		public static string Service (string type, string id, string control)
		{
			return "<service>\n<serviceType>" + type + "</serviceType>\n<serviceId>" + id + "</serviceId>\n<controlURL>" + control + "</controlURL>\n<eventSubURL>" + control.Replace ("control", "event") + "</eventSubURL>\n</service>\n";
		}
	}
}
