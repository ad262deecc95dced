using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Shared;
using Xunit;

namespace Tests
{
	/// <summary>On the installed phone: the super gateway's logic list, the bus music module and the network
	/// player's Pandora login, the Sonos players behind the super gateway.</summary>
	public class LogicMusicTests : PhoneTest
	{
		/// <summary>Taps the last reachable view showing the text: the one on the page shown last (the pages below stay reachable).</summary>
		static void TapTop(Phone p, string text)
		{
			p.Find(text);
			p.Tap(text, p.Reachable().Count(v => v is TextView t && (t.Text == text || t.CurrentImagePath == text)) - 1);
		}

		/// <summary>Taps the first reachable picture showing the image.</summary>
		static void TapImage(Phone p, string image)
		{
			ImageView v = null;
			Assert.True(Phone.WaitFor(() => (v = p.Reachable().OfType<ImageView>().FirstOrDefault(i => i.ImagePath == image)) != null), "not on the screen: " + image);
			Assert.True(Phone.Ui(() => v.Tap()), "not taken: " + image);
			Application.WaitIdle();
		}

		/// <summary>Sets the time picker (the host's "type N HH:MM") and completes it.</summary>
		static void PickTime(Phone p, string time)
		{
			TimeView v = null;
			Assert.True(Phone.WaitFor(() => (v = p.Reachable().OfType<TimeView>().FirstOrDefault()) != null), "no time picker");
			Assert.True(Phone.Ui(() => v.Type(time)));
			p.Tap("Complete");
		}

		/// <summary>Lists a device file cut short first among the super gateway's device files.</summary>
		static void CutShortDeviceFileFirst(Phone p)
		{
			var superGateway = p.Gateway.Table.Find(1, 80);
			superGateway.Files = new Dictionary<string, string> { ["/device/10080153.json"] = "{\"module\":\"device\",\"name\":\"Hall Sonos\",\"objects\":[" }.Concat(superGateway.Files).ToDictionary(f => f.Key, f => f.Value);
		}

		/// <summary>The super gateway's logic file named so, null while there is none.</summary>
		static JObject LogicFile(Phone p, string name)
		{
			try
			{
				var files = new Dictionary<string, string>(p.Gateway.Table.Find(1, 80).Files);
				return files.Where(f => f.Key.StartsWith("/logic/")).Select(f => JObject.Parse(f.Value)).FirstOrDefault(j => (string)j["name"] == name);
			}
			catch (System.Exception) { return null; } // the gateway wrote meanwhile
		}

		[Fact] // a logic added on the super gateway (time, weekdays, a player's state, another's volume), edited, deleted
		public void SuperWirelessLogic() => RunInstalled(p =>
		{
			CutShortDeviceFileFirst(p); // skipped, the players after it still found
			p.ShowCategory("Super wireless");
			p.Tap("Item/Security.png"); // the Super wireless tile
			p.Tap("Logic list");
			Assert.True(p.Sees("Night mode")); // read from the gateway
			p.Tap("MusicIcon/add.png");
			p.Tap("Time condition");
			p.Tap("Complete"); // no time yet: refused
			Assert.True(p.Sees("Done, next"));
			p.Tap("OK");
			Assert.False(p.Sees("Targets", 1)); // the logic's page did not open
			p.Tap("Time");
			p.Tap("Start time");
			PickTime(p, "07:30");
			p.Tap("End time");
			PickTime(p, "08:00");
			p.Tap("Complete");
			p.TapBeside("Condition", "MusicIcon/add.png");
			p.Tap("All conditions");
			p.Tap("Device state");
			TapTop(p, "MusicIcon/seekdevice.png"); // read again from the gateway, past the cut-short file
			p.Tap("Music model");
			p.Tap("Living Sonos");
			p.Tap("Play");
			TapTop(p, "Complete");
			p.TapBeside("Targets", "MusicIcon/add.png");
			Assert.True(p.Sees("Already automated")); // a logic as a target
			p.Tap("Already automated");
			Assert.Equal(2, p.Reachable().Count(v => v is TextView t && t.Text == "Night mode")); // listed over the logic list's own
			TapTop(p, "MusicIcon/HomepageBack.png");
			p.Tap("Device");
			TapTop(p, "MusicIcon/seekdevice.png");
			p.Tap("Music model");
			p.Tap("Kitchen Sonos");
			p.Tap("Volume");
			p.Seek(0, 40);
			TapTop(p, "Complete");
			TapTop(p, "Complete");
			p.Tap("Cycle");
			p.Tap("Working day");
			TapTop(p, "Complete");
			TapTop(p, "Complete");
			p.Type("The name", "Morning");
			p.Tap("Confirm");
			JObject logic = null;
			Assert.True(Phone.WaitFor(() => (logic = LogicFile(p, "Morning")) != null, 30), "no logic file");
			Assert.Equal("07:30:00-08:00:00", (string)logic["time"].Single());
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, logic["date"]["week"].Values<int>());
			var input = logic["input"].Single();
			Assert.Equal(("1008015108000001", 1), ((string)input["sid"], (int)input["value"])); // Living Sonos playback: play
			var target = logic["output"].Single()["objects"].Single();
			Assert.Equal(("1008015208010001", 40), ((string)target["sid"], (int)target["value"])); // Kitchen Sonos volume
			Assert.True(p.Sees("Morning"));
			Assert.Contains("Morning", JArray.Parse(File.ReadAllText(Path.Combine(Phone.Documents, "LogicListFilePath"))).Select(l => (string)l["name"])); // the saved list, shown at the next start

			p.SwipeRow("Morning");
			p.Tap("Edit");
			p.SwipeRow("07:30-08:00");
			TapTop(p, "Edit");
			p.Tap("Time");
			p.Tap("End time");
			PickTime(p, "09:15");
			TapTop(p, "Complete");
			p.TapBeside("Condition", "MusicIcon/add.png"); // Night mode on, then edited untouched
			p.Tap("Automation");
			TapTop(p, "Night mode");
			TapTop(p, "Complete");
			p.Tap("Open");
			TapTop(p, "Complete");
			p.SwipeRow("Open");
			TapTop(p, "Edit");
			TapTop(p, "Complete");
			TapTop(p, "Complete");
			p.Tap("Confirm");
			Assert.True(Phone.WaitFor(() => (string)LogicFile(p, "Morning")?["time"]?.Single() == "07:30:00-09:15:00", 30), "not edited");
			var night = (string)LogicFile(p, "Night mode")["sid"];
			Assert.Equal(1, (int)LogicFile(p, "Morning")["input"].Single(i => (string)i["sid"] == night)["value"]);

			p.SwipeRow("Morning");
			TapTop(p, "Delete");
			Assert.True(Phone.WaitFor(() => LogicFile(p, "Morning") == null, 30), "not deleted");
			Assert.False(p.Sees("Morning", 2));
			Assert.NotNull(LogicFile(p, "Night mode"));
		});

		[Fact] // a favourite played on a Sonos player, paused, played from its tile, its volume set, the other player grouped with it
		public void Sonos() => RunInstalled(p =>
		{
			var living = p.Gateway.Table.Find(1, 81);
			var kitchen = p.Gateway.Table.Find(1, 82);
			CutShortDeviceFileFirst(p); // skipped, the players after it still found
			p.ShowCategory("Sonos");
			p.Tap("Item/Music.png"); // the Sonos tile (the Music tile comes after it)
			Assert.True(p.Sees("Kitchen Sonos"));
			TapImage(p, "MusicIcon/musicplay1.png"); // Living Sonos's player page
			p.Tap("MusicIcon/PlayMusicset.png");
			p.Tap("Favourites");
			p.Tap("Morning Light");
			Assert.True(Phone.WaitFor(() => living.PlaybackState == 1 && living.Queue.FirstOrDefault()?.songName == "Morning Light"));
			Assert.True(p.Sees("Morning Light"));
			p.Tap("MusicIcon/PlayBack.png");
			Assert.True(p.Sees("MusicIcon/MusicPlaySelected.png"));
			p.TapBeside("Living Sonos", "MusicIcon/MusicPlaySelected.png"); // pause on its tile
			Assert.True(Phone.WaitFor(() => living.PlaybackState == 2));
			p.TapBeside("Living Sonos", "MusicIcon/MusicPlay.png"); // play
			Assert.True(Phone.WaitFor(() => living.PlaybackState == 1));
			p.Seek(0, 55);
			Assert.True(Phone.WaitFor(() => living.MusicVolume == 55));
			p.Tap("Sync");
			TapTop(p, "Kitchen Sonos");
			p.Tap("Complete");
			Assert.True(Phone.WaitFor(() => kitchen.Coordinator == living.SonosUid));
			Assert.True(Phone.WaitFor(() => p.Reachable().Count(v => v is TextView t && t.Text == "Sync") == 1)); // the member has none
		});

		[Fact] // the bus music module played, skipped, its song shown, its volume set; the network player's Pandora refuses a wrong password
		public void Music() => RunInstalled(p =>
		{
			var module = p.Gateway.Table.Find(1, 70);
			p.Tap("Rooms");
			p.Tap("Living");
			p.Tap("Item/Editor.png");
			p.TapBeside("Music module", "SyterioAdd/Choose.png");
			p.Tap("Confirm");
			p.Tap("Item/Back.png");
			p.Tap("Category");
			p.Tap("Item/Music.png");
			Assert.True(p.Sees("Music module", 40));
			p.Tap("MusicIcon/MusicPlay.png"); // the module's row comes first
			Assert.True(Phone.WaitFor(() => module.MusicOn && module.PlaybackState == 1));
			p.Tap("MusicIcon/musicplay1.png"); // its play page
			Assert.True(p.Sees("Morning Light"));
			p.Tap("MusicIcon/PlayNext.png");
			Assert.True(Phone.WaitFor(() => module.Track == 1));
			Assert.True(p.Sees("Blue Harbour"));
			p.Tap("MusicIcon/PlayVoice.png");
			p.Seek(p.Reachable().OfType<HorizontalSeekBar>().Count() - 1, 60); // the page's own slider, the last one
			Assert.True(Phone.WaitFor(() => module.MusicVolume == 79 - 60)); // 0 loudest .. 79 silent

			p.Tap("MusicIcon/PlayBack.png");
			TapImage(p, "MusicIcon/musicplay1.png"); // the network player's play page
			p.Tap("MusicIcon/PlayMusicset.png");
			p.Tap("DLNA");
			p.Tap("Playlists");
			Assert.True(p.Sees("Rock & Roll")); // the library's playlist, its "&" unescaped once
			TapTop(p, "MusicIcon/HomepageBack.png");
			TapTop(p, "MusicIcon/HomepageBack.png");
			p.Tap("Pandora");
			p.Type("Your email", "listener@home.test");
			p.Type("Your password", "not-the-password");
			TapTop(p, "Log in");
			Assert.True(p.Sees("Account or password error", 30));
			Assert.Contains("<MarkSearch>3</MarkSearch>", p.Music.Player.State.Queues["Pandora"].ListInfo);

			p.Tap("Close");
			TapTop(p, "MusicIcon/HomepageBack.png");
			p.Tap("TIDAL");
			p.Type("Your email", "listener@home.test");
			p.Type("Your password", "tidal-pass");
			TapTop(p, "Login");
			Assert.True(p.Sees("TIDAL Rising", 30));
			// The service forgets the session and the password is changed elsewhere: the saved one no longer logs in.
			var catalogue = MusicPlayer.Catalogue.Load(System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("HOME"), "..", "music", "catalogue.json"));
			catalogue.users.Find(u => u.service == "tidal").password = "changed-pass";
			p.Music.Services = new MusicPlayer.Services(p.Music.Address, catalogue);
			p.Tap("TIDAL Rising");
			Assert.True(p.Sees("TIDAL LOGIN", 30)); // the login again, not an empty list
			p.Type("Your password", "changed-pass");
			TapTop(p, "Login");
			p.Tap("TIDAL Rising");
			Assert.True(p.Sees("Paper Boats", 30));
		});
	}
}
