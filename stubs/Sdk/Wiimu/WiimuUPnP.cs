// Stand-in for the music module SDK's UPnP helper (WiimuUPnP): the name of the Wi-Fi the phone is on,
// from the setting WiimuUPnP.SSID; without it Wi-Fi is off (null).
namespace Shared
{
	public static class WiimuUPnP
	{
		public static string SSID {
			get { return AppSettings.Get ("WiimuUPnP.SSID", null); }
		}
	}
}
