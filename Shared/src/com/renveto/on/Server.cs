namespace com.renveto.on
{
	/// <summary>
	/// The phone's own media server: local tracks are offered to the players as
	/// http://&lt;phone ip&gt;:Port/&lt;id&gt;. It is the app's HTTP listener (CommonPage.InitHttpListener,
	/// port 6001), whose audio handler serves MusicInfo.MusicInfoList.
	/// </summary>
	public static class Server
	{
		public static int Port = 6001;

		/// <summary>
		/// Reads the phone's music library (the shared Music folder, Artist/Album/Title.ext where the
		/// folders are given) into MusicInfo.MusicInfoList; each track's ID is its "audio-item-N" item id.
		/// </summary>
		public static void LoadMusic()
		{
			var root = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryMusic).Path;
			var list = new System.Collections.Generic.List<Shared.MusicInfo>();
			var files = System.IO.Directory.GetFiles(root, "*.*", System.IO.SearchOption.AllDirectories);
			System.Array.Sort(files, System.StringComparer.Ordinal);
			foreach (var file in files)
			{
				var folders = System.IO.Path.GetRelativePath(root, file).Split(System.IO.Path.DirectorySeparatorChar);
				list.Add(new Shared.MusicInfo
				{
					ID = "audio-item-" + (list.Count + 1),
					Title = System.IO.Path.GetFileNameWithoutExtension(file),
					Artist = folders.Length > 1 ? folders[0] : "<unknown>",
					Album = folders.Length > 2 ? folders[1] : "<unknown>",
					Duration = Duration(file),
					SourceType = "Local",
					Data = file,
				});
			}
			Shared.MusicInfo.MusicInfoList = list;
		}

		/// <summary>hh:mm:ss of a WAV file (data bytes / byte rate), else 00:00:00.</summary>
		static string Duration(string file)
		{
			var head = new byte[44];
			using (var fs = System.IO.File.OpenRead(file))
			{
				if (fs.Read(head, 0, 44) < 44 || System.Text.Encoding.ASCII.GetString(head, 8, 4) != "WAVE" || System.BitConverter.ToInt32(head, 28) <= 0)
				{
					return "00:00:00";
				}
				return System.TimeSpan.FromSeconds((fs.Length - 44) / System.BitConverter.ToInt32(head, 28)).ToString(@"hh\:mm\:ss");
			}
		}
	}

	/// <summary>
	/// Volume of the music screens: VolumeChange is set by the shown player page and is raised
	/// with the new volume when the hardware volume keys are pressed; MusicVolume is the volume
	/// the page last reported, from which the keys step.
	/// </summary>
	public static class Volume
	{
		public static System.Action<int> VolumeChange;
		public static int MusicVolume;
	}
}
