// Stand-in for the push SDK (CN.Jpush.Android): the push service the receivers start, and the
// registration id the app sends to the cloud (AddRegID) as UserConfig.Instance.tokenID. The id is made
// once and kept beside the app's folder (the SDK keeps it on the phone, outside the app's files, which
// the app moves away when it switches homes). Once registered, the SDK asks the push service (setting
// JPushInterface.PushServer, the cloud stand-in's /push/) every 2 s for notifications sent to this id and
// hands each to the app's receivers as Android does: a "cn.jpush.android.intent.NOTIFICATION_RECEIVED"
// broadcast to every [BroadcastReceiver] whose [IntentFilter] lists it, on the UI thread.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Text.Json;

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
		static readonly string IdFile = Path.Combine (Path.GetDirectoryName (Path.GetFullPath (Shared.Application.RootPath).TrimEnd ('/')), "JPushRegistrationID");
		static Thread receiving;

		/// <summary>This phone's registration id with the push service.</summary>
		public static string GetRegistrationID (global::Android.Content.Context context)
		{
			string id;
			if (File.Exists (IdFile)) {
				id = File.ReadAllText (IdFile).Trim ();
			} else {
				id = Guid.NewGuid ().ToString ("N").Substring (0, 19);
				File.WriteAllText (IdFile, id);
				Console.WriteLine ("Push: registered as " + id);
			}
			if (receiving == null) {
				receiving = new Thread (() => Receive (id)) { IsBackground = true };
				receiving.Start ();
			}
			return id;
		}

		static void Receive (string id)
		{
			var url = Shared.AppSettings.Get ("JPushInterface.PushServer", "http://127.0.0.1:5080/push/") + id;
			using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds (10) }) {
				while (true) {
					Thread.Sleep (2000);
					string[] texts;
					try {
						texts = JsonSerializer.Deserialize<string[]> (http.GetStringAsync (url).GetAwaiter ().GetResult ());
					} catch {
						continue;
					}
					foreach (var text in texts ?? new string[0]) {
						Console.WriteLine ("Push: notification \"" + text + "\"");
						Shared.Application.RunOnMainThread (() => Broadcast ("cn.jpush.android.intent.NOTIFICATION_RECEIVED"));
					}
				}
			}
		}

		static void Broadcast (string action)
		{
			var receivers = AppDomain.CurrentDomain.GetAssemblies ().SelectMany (a => {
				try { return a.GetTypes (); } catch { return new Type[0]; }
			}).Where (t => !t.IsAbstract && typeof (global::Android.Content.BroadcastReceiver).IsAssignableFrom (t)
				&& t.IsDefined (typeof (global::Android.Content.BroadcastReceiverAttribute), false)
				&& t.GetCustomAttributes (typeof (global::Android.App.IntentFilterAttribute), false).Cast<global::Android.App.IntentFilterAttribute> ().Any (f => f.Actions.Contains (action)));
			foreach (var t in receivers)
				((global::Android.Content.BroadcastReceiver) Activator.CreateInstance (t)).OnReceive (Shared.Application.Activity, new global::Android.Content.Intent (action));
		}
	}
}
