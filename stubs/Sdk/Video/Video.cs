// Stand-in for the video-intercom SDK (Com.Calrabex.Sphone.Global): it signs in to the intercom
// (SIP) service with the app's token and shows the call screen. There is no intercom here; each call
// is written to the console as a call log. ShowVideo finds its screen's layout through the ids the
// bridge registered in MyR.HashMap (from video.Resource), as the SDK does.
using System;
using Android.Content;
using Shared;

namespace Com.Calrabex.Sphone.Global
{
	public static class Video
	{
		static string sip;
		static string tenant;

		public static void Init (Context context, string token, string sip, string tenant, string develop)
		{
			Video.sip = sip;
			Video.tenant = tenant;
			Console.WriteLine ("[video] Init sip=" + sip + " tenant=" + tenant + " develop=" + develop + " token=" + (string.IsNullOrEmpty (token) ? "(none)" : token.Length + " chars"));
		}

		public static void ShowVideo (Context context)
		{
			if (sip == null) {
				Console.WriteLine ("[video] ShowVideo: not signed in");
				return;
			}
			object layout;
			MyR.HashMap.TryGetValue ("R.layout.video_call", out layout);
			Console.WriteLine ("[video] ShowVideo sip=" + sip + " tenant=" + tenant + " layout=" + (layout ?? "(not registered)") + " on " + context?.GetType ().Name);
		}

		public static void Logout ()
		{
			Console.WriteLine ("[video] Logout sip=" + sip);
			sip = null;
			tenant = null;
		}
	}
}
