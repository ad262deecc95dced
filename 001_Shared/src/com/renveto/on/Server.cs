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
