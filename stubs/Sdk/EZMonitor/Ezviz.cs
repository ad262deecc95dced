// Stand-in for the camera SDK's (EZMonitor) cloud camera library. LibInit starts it; the cameras live
// in the maker's camera cloud, so it fails, as the real one does, when this machine has no network
// beyond loopback (the app then shows its check-internet alert).
using System;
using Xamarin.Essentials;

namespace EZMonitor
{
	public static class Ezviz
	{
		public static void LibInit ()
		{
			if (Connectivity.NetworkAccess != NetworkAccess.Internet)
				throw new InvalidOperationException ("Ezviz: no network");
			Console.WriteLine ("Ezviz: library started");
		}
	}
}
