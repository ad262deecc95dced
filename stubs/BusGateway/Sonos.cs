// Stand-in for the Sonos players behind the super gateway (command SonosControl, JSON {sid, event {type, cmd, cmdData}}):
// each player is a SonosMusic device of the table; it keeps its state there and plays from the gateway's catalogue
// files (/sonos/favorite, /sonos/playLists, /sonos/warningTone), answering as the app's Sonos pages parse it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Shared;

namespace BusGateway
{
	public class SonosTrack
	{
		public string songName = "";
		public string artist = "";
		public string album = "";
		public string imageUrl = "";
		public int durationMillis = 180000;
	}

	public static class Sonos
	{
		/// <summary>Handles one SonosControl request sent to gateway g and returns the answer (SonosControlACK).</summary>
		public static JObject Handle(DeviceTable table, Device g, string json)
		{
			JObject req;
			try { req = JObject.Parse(json); }
			catch (Exception) { return null; }
			string sid = req["sid"]?.ToString() ?? "";
			var ev = req["event"] as JObject;
			string cmd = ev?["cmd"]?.ToString();
			var data = new JObject();
			bool ok = false;
			try
			{
				ulong a = Convert.ToUInt64(sid, 16);
				var s = table.Find((byte)(a >> 40), (byte)(a >> 32));
				if (s != null && s.Type == DeviceType.SonosMusic)
					ok = Run(table, g, s, cmd, ev["cmdData"] as JObject ?? new JObject(), data);
			}
			catch (Exception) { }
			return new JObject { { "sid", sid }, { "event", new JObject { { "type", "music" }, { "cmd", cmd }, { "success", ok }, { "data", data } } } };
		}

		static List<Device> Players(DeviceTable table)
		{
			return table.Devices.Where(d => d.Type == DeviceType.SonosMusic).ToList();
		}

		/// <summary>The player whose queue and transport this one follows (itself unless grouped under another).</summary>
		static Device Coordinator(DeviceTable table, Device s)
		{
			return Players(table).Find(p => p.SonosUid == s.Coordinator) ?? s;
		}

		/// <summary>Moves the position on by the time played since the last look, going to the next track at a track's end.</summary>
		static void Advance(Device c)
		{
			var now = DateTime.Now;
			if (c.PlaybackState == 1 && c.Queue.Count > 0)
			{
				c.PositionMillis += (int)(now - c.PlayingSince).TotalMilliseconds;
				while (c.PositionMillis >= c.Queue[c.Track].durationMillis)
				{
					c.PositionMillis -= c.Queue[c.Track].durationMillis;
					c.Track = (c.Track + 1) % c.Queue.Count;
				}
			}
			c.PlayingSince = now;
		}

		static void Load(Device c, List<SonosTrack> tracks)
		{
			c.Queue = tracks;
			c.Track = 0;
			c.PositionMillis = 0;
			c.PlaybackState = 1;
		}

		static IEnumerable<JObject> Files(Device g, string dir)
		{
			return g.Files.Where(f => f.Key.StartsWith(dir + "/")).Select(f => JObject.Parse(f.Value));
		}

		static bool Run(DeviceTable table, Device g, Device s, string cmd, JObject cd, JObject data)
		{
			var c = Coordinator(table, s);
			Advance(c);
			switch (cmd)
			{
				case "playback":
					{
						int v = cd.Value<int>("value");
						if ((v != 1 && v != 2) || c.Queue.Count == 0) return false;
						c.PlaybackState = v;
						return true;
					}
				case "songStep":
					if (c.Queue.Count == 0) return false;
					c.Track = (c.Track + (cd.Value<int>("value") == 1 ? 1 : c.Queue.Count - 1)) % c.Queue.Count;
					c.PositionMillis = 0;
					return true;
				case "mode":
					c.PlayModes = cd.Value<int>("value");
					return true;
				case "seek":
					if (c.Queue.Count == 0) return false;
					c.PositionMillis = Math.Max(0, Math.Min(cd.Value<int>("positionMillis"), c.Queue[c.Track].durationMillis - 1));
					return true;
				case "setPlayerVolume":
					s.MusicVolume = Math.Max(0, Math.Min(100, cd.Value<int>("volume")));
					return true;
				case "setPlayerRelativeVolume":
					s.MusicVolume = Math.Max(0, Math.Min(100, s.MusicVolume + cd.Value<int>("volumeDelta")));
					return true;
				case "setPlayerMute":
					s.Muted = cd.Value<bool>("muted");
					return true;
				case "getPlayerVolume":
					data["playerVolume"] = s.MusicVolume;
					data["muted"] = s.Muted;
					return true;
				case "getAllCurrentSongInfo":
					{
						var t = c.Queue.Count > 0 ? c.Queue[c.Track] : null;
						data["playerVolume"] = s.MusicVolume;
						data["muted"] = s.Muted;
						data["playbackState"] = t == null ? 4 : c.PlaybackState;
						data["playModes"] = c.PlayModes;
						data["positionMillis"] = c.PositionMillis;
						data["durationMillis"] = t?.durationMillis ?? 0;
						data["songName"] = t?.songName ?? "";
						data["artist"] = t?.artist ?? "";
						data["album"] = t?.album ?? "";
						data["imageUrl"] = t?.imageUrl ?? "";
						return true;
					}
				case "songSelected":
					{
						int id = cd.Value<int>("value");
						var song = Files(g, "/sonos/favorite").SelectMany(f => f["songitems"] ?? new JArray()).FirstOrDefault(x => x.Value<int>("id") == id);
						if (song == null) return false;
						Load(c, new List<SonosTrack> { new SonosTrack { songName = song.Value<string>("songname"), imageUrl = song.Value<string>("imageUrl") ?? "" } });
						return true;
					}
				case "loadPlayList":
					{
						int id = cd.Value<int>("listId");
						var list = Files(g, "/sonos/playLists").FirstOrDefault(f => f.Value<int>("id") == id);
						var songs = list?["songitems"]?.Select(x => new SonosTrack { songName = x.Value<string>("name"), artist = x.Value<string>("artist"), album = x.Value<string>("album") }).ToList();
						if (songs == null || songs.Count == 0) return false;
						Load(c, songs);
						return true;
					}
				case "loadCloudMusic":
					{
						string id = cd.Value<string>("id");
						var tone = Files(g, "/sonos/warningTone").SelectMany(f => f["tones"] ?? new JArray()).FirstOrDefault(x => x.Value<string>("id") == id);
						if (tone == null) return false;
						Load(c, new List<SonosTrack> { new SonosTrack { songName = tone.Value<string>("name"), durationMillis = 10000 } });
						return true;
					}
				case "getFavorite":
					data["songitems"] = new JArray(Files(g, "/sonos/favorite").SelectMany(f => f["songitems"] ?? new JArray()));
					return true;
				case "getGroupInfo":
					{
						var groups = new JArray();
						foreach (var p in Players(table).Where(p => Coordinator(table, p) == p))
							groups.Add(new JObject { { "coordinatorId", p.SonosUid }, { "name", p.Name }, { "playbackState", p.PlaybackState },
								{ "playerIds", new JArray(Players(table).Where(m => Coordinator(table, m) == p).Select(m => m.SonosUid)) } });
						data["groups"] = groups;
						return true;
					}
				case "setGroup":
					{
						var ids = (cd["playerIds"] ?? new JArray()).Select(x => x.ToString()).ToList();
						var old = Players(table).Where(p => Coordinator(table, p) == s || ids.Contains(p.SonosUid)).ToList();
						foreach (var p in Players(table))
							if (p.Coordinator != null && old.Exists(o => o.SonosUid == p.Coordinator))
								p.Coordinator = null;
						s.Coordinator = null;
						foreach (var p in Players(table))
							if (p != s && ids.Contains(p.SonosUid))
								p.Coordinator = s.SonosUid;
						return true;
					}
			}
			return false;
		}
	}
}
