using System;
using System.Collections.Generic;

namespace Shared
{
	/// <summary>
	/// One track, album, directory or station shown in the music screens and handed to the
	/// player as URL. Local tracks (SourceType "Local") are served by the phone itself at
	/// http://&lt;phone ip&gt;:Server.Port/&lt;ID&gt; from the file at Data.
	/// </summary>
	[Serializable]
	public class MusicInfo
	{
		/// <summary>The phone's local tracks (those the phone can serve).</summary>
		public static List<MusicInfo> MusicInfoList = new List<MusicInfo>();

		public string ID = string.Empty;
		public string Title = string.Empty;
		public string Artist = string.Empty;
		public string Album = string.Empty;
		public string AlbumId = string.Empty;
		public string Image = string.Empty;
		public string URL = string.Empty;
		public string Duration = string.Empty;
		/// <summary>"Local", "URL", ...</summary>
		public string SourceType = string.Empty;
		public string SourceName = string.Empty;
		/// <summary>Local file path of a track the phone serves.</summary>
		public string Data = string.Empty;
		public bool IsDirectory;
		/// <summary>Browse path of the item (Tidal lists).</summary>
		public string Tag;
		public string dlnalistName = string.Empty;
		/// <summary>Radio category type and key (CN radio lists).</summary>
		public string Cntype = string.Empty;
		public string Cnkey = string.Empty;
	}

	/// <summary>Play states of an A31 player under the names the radio page uses.</summary>
	public static class A31Status
	{
		public const MusicModel.Status mPlaying = MusicModel.Status.Play;
	}
}
