// Stand-in for the UI framework's Wi-Fi info: this machine's address and the bus "broadcast"
// address, both read from the settings and kept on loopback (the bus gateway stand-in listens on
// its own loopback address, 127.0.0.2 by default).
//   NetWiFi.IpAddress          (default 127.0.0.1)
//   NetWiFi.BroadcastIpAddress (default 127.0.0.2)
using System;
using System.Net;

namespace Shared.Net
{
	public class NetWiFi
	{
		/// <summary>This phone's address on the home network, as text.</summary>
		public string IpAddress {
			get { return Loopback ("NetWiFi.IpAddress", "127.0.0.1").ToString (); }
		}

		/// <summary>Where bus packets for the whole network go.</summary>
		public IPAddress BroadcastIpAddress {
			get { return Loopback ("NetWiFi.BroadcastIpAddress", "127.0.0.2"); }
		}

		// Only loopback addresses are used: a setting naming another address falls back to the default.
		static IPAddress Loopback (string key, string fallback)
		{
			if (IPAddress.TryParse (AppSettings.Get (key, fallback), out var address) && IPAddress.IsLoopback (address))
				return address;
			Console.Error.WriteLine ("NetWiFi: setting " + key + " is not a loopback address, using " + fallback);
			return IPAddress.Parse (fallback);
		}
	}
}
