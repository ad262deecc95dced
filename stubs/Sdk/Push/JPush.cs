// Stand-in for the push SDK (CN.Jpush.Android): the push service the receivers start, and the
// registration id the app sends to the cloud (AddRegID) as UserConfig.Instance.tokenID. The id is made
// once and kept in the app's folder, as the SDK keeps it on the phone.
using System;
using System.IO;

namespace CN.Jpush.Android.Service
{
	public class PushService
	{
	}
}

namespace CN.Jpush.Android.Api
{
	public static class JPushInterface
	{
		static readonly string IdFile = Shared.Application.RootPath + "JPushRegistrationID";

		/// <summary>This phone's registration id with the push service.</summary>
		public static string GetRegistrationID (global::Android.Content.Context context)
		{
			if (File.Exists (IdFile))
				return File.ReadAllText (IdFile).Trim ();
			var id = Guid.NewGuid ().ToString ("N").Substring (0, 19);
			File.WriteAllText (IdFile, id);
			Console.WriteLine ("Push: registered as " + id);
			return id;
		}
	}
}
