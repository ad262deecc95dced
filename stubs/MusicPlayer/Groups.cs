// Stand-in for the players' multi-room grouping: which player is a slave of which master, kept in
// groups.json in the data folder that all player instances on this machine share.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;

namespace MusicPlayer
{
	public class GroupEntry
	{
		public string master;
		public string uuid;
		public string ip;
		public string name;
		public int volume;
	}

	public static class Groups
	{
		static T With<T> (string dir, Func<List<GroupEntry>, T> work)
		{
			var path = Path.Combine (dir, "groups.json");
			for (var attempt = 0; ; attempt++) {
				try {
					using (var file = new FileStream (path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)) {
						var text = new StreamReader (file).ReadToEnd ();
						var list = JsonConvert.DeserializeObject<List<GroupEntry>> (text) ?? new List<GroupEntry> ();
						var before = JsonConvert.SerializeObject (list);
						var result = work (list);
						var after = JsonConvert.SerializeObject (list, Formatting.Indented);
						if (JsonConvert.SerializeObject (list) != before) {
							file.SetLength (0);
							var writer = new StreamWriter (file);
							writer.Write (after);
							writer.Flush ();
						}
						return result;
					}
				} catch (IOException) when (attempt < 100) {
					Thread.Sleep (20);
				}
			}
		}

		/// <summary>The player joins the master's group (ConnectMasterAp ... uuid&lt;master&gt;).</summary>
		public static void Join (Player player, string master)
		{
			With (player.DataDir, list => {
				list.RemoveAll (e => e.uuid == player.State.Uuid);
				list.Add (new GroupEntry { master = master, uuid = player.State.Uuid, ip = player.Address, name = player.State.Name, volume = player.State.Volume });
				return true;
			});
		}

		/// <summary>A slave takes the volume its master set and leaves when kicked out; its name is kept current.</summary>
		public static void SyncSelf (Player player)
		{
			With (player.DataDir, list => {
				var entry = list.Find (e => e.uuid == player.State.Uuid);
				if (entry == null) {
					player.State.Master = "";
					return false;
				}
				player.State.Master = entry.master;
				player.State.Volume = entry.volume;
				entry.name = player.State.Name;
				entry.ip = player.Address;
				return true;
			});
		}

		/// <summary>multiroom:getSlaveList: {"slaves":"N","slave_list":[{name,mask,volume,mute,channel,ip,version,uuid}]}.</summary>
		public static string SlaveList (string dir, string master)
		{
			var slaves = With (dir, list => list.FindAll (e => e.master == master));
			return JsonConvert.SerializeObject (new {
				slaves = slaves.Count.ToString (),
				slave_list = slaves.Select (e => new { name = e.name, mask = "0", volume = e.volume.ToString (), mute = e.volume == 0 ? "1" : "0", channel = "0", ip = e.ip, version = "4.2", uuid = "uuid:" + e.uuid })
			});
		}

		public static bool Kick (string dir, string master, string ip)
		{
			return With (dir, list => list.RemoveAll (e => e.master == master && e.ip == ip) > 0);
		}

		public static bool SetVolume (string dir, string master, string ip, int volume)
		{
			return With (dir, list => {
				var entry = list.Find (e => e.master == master && e.ip == ip);
				if (entry != null)
					entry.volume = Math.Max (0, Math.Min (100, volume));
				return entry != null;
			});
		}

		public static void SetAllVolumes (string dir, string master, int volume)
		{
			With (dir, list => {
				list.FindAll (e => e.master == master).ForEach (e => e.volume = volume);
				return true;
			});
		}
	}
}
