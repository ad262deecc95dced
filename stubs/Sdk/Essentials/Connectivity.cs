// Stand-in for Xamarin.Essentials' Connectivity (the served package throws on this platform): the
// answers come from this machine. NetworkAccess is Internet while a network interface other than
// loopback is up, Local with loopback alone, None without any. ConnectionProfiles lists the kinds of
// the interfaces that are up, and WiFi while the bus address (setting NetWiFi.BroadcastIpAddress) is
// set: the phone is on the home Wi-Fi where the bus gateway is.
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
	public enum NetworkAccess
	{
		None = 1,
		Local = 2,
		Internet = 4
	}

	public enum ConnectionProfile
	{
		Unknown = 0,
		Cellular = 2,
		Ethernet = 3,
		WiFi = 4
	}

	public static class Connectivity
	{
		public static NetworkAccess NetworkAccess {
			get {
				bool loopback = false;
				foreach (var item in UpInterfaces ()) {
					if (item.NetworkInterfaceType == NetworkInterfaceType.Loopback)
						loopback = true;
					else
						return NetworkAccess.Internet;
				}
				return loopback ? NetworkAccess.Local : NetworkAccess.None;
			}
		}

		public static IEnumerable<ConnectionProfile> ConnectionProfiles {
			get {
				var profiles = new List<ConnectionProfile> ();
				if (!string.IsNullOrEmpty (Shared.AppSettings.Get ("NetWiFi.BroadcastIpAddress", "127.0.0.2")))
					profiles.Add (ConnectionProfile.WiFi);
				foreach (var item in UpInterfaces ()) {
					var profile = ConnectionProfile.Unknown;
					switch (item.NetworkInterfaceType) {
					case NetworkInterfaceType.Loopback:
						continue;
					case NetworkInterfaceType.Wireless80211:
						profile = ConnectionProfile.WiFi;
						break;
					case NetworkInterfaceType.Ethernet:
					case NetworkInterfaceType.GigabitEthernet:
					case NetworkInterfaceType.FastEthernetT:
					case NetworkInterfaceType.FastEthernetFx:
						profile = ConnectionProfile.Ethernet;
						break;
					case NetworkInterfaceType.Ppp:
					case NetworkInterfaceType.Wwanpp:
					case NetworkInterfaceType.Wwanpp2:
						profile = ConnectionProfile.Cellular;
						break;
					}
					if (!profiles.Contains (profile))
						profiles.Add (profile);
				}
				return profiles;
			}
		}

		// Interfaces that carry traffic; Linux reports loopback as Unknown, not Up.
		static IEnumerable<NetworkInterface> UpInterfaces ()
		{
			NetworkInterface[] all;
			try {
				all = NetworkInterface.GetAllNetworkInterfaces ();
			} catch (NetworkInformationException) {
				yield break;
			}
			foreach (var item in all) {
				if (item.OperationalStatus == OperationalStatus.Up
					|| (item.NetworkInterfaceType == NetworkInterfaceType.Loopback && item.OperationalStatus == OperationalStatus.Unknown))
					yield return item;
			}
		}
	}
}
