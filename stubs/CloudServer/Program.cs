// Stand-in for the app's cloud: starts the cloud HTTP API and the MQTT broker on 127.0.0.1.
// dotnet run --project stubs/CloudServer -- --port 5080 --mqtt-port 1883 --data <dir>
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CloudServer
{
	public class CloudHost
	{
		public Store Store;
		public Broker Broker;
		public CloudApi Api;

		/// <summary>Starts both servers; the data folder keeps cloud.json, backups/ and AppDownload/apk/.</summary>
		public static async Task<CloudHost> StartAsync(int port, int mqttPort, string dataDir, int regionPort = 0)
		{
			var h = new CloudHost();
			h.Store = new Store(dataDir);
			var apk = Path.Combine(h.Store.Dir, "AppDownload", "apk");
			Directory.CreateDirectory(apk);
			var appJson = Path.Combine(apk, "app.json");
			if (!File.Exists(appJson))
			{
				// The published version starts as the app's own (MainPage.CodeIDString), no update.
				File.WriteAllText(appJson, "{\"CodeIDString\":\"2.509032\",\"UpdateVersionType_IOS\":0,\"UpdateVersionType_Android\":0}");
			}
			h.Broker = new Broker(h.Store, mqttPort);
			await h.Broker.StartAsync();
			h.Api = new CloudApi(h.Store, h.Broker, port) { RegionPort = regionPort };
			h.Api.Start();
			return h;
		}

		public async Task StopAsync()
		{
			Api.Stop();
			await Broker.StopAsync();
		}
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 5080, mqttPort = 1883, regionPort = 80;
			string data = Path.Combine(Path.GetTempPath(), "cloudserver-data");
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--mqtt-port": mqttPort = int.Parse(args[i + 1]); break;
					case "--data": data = args[i + 1]; break;
					case "--region-port": regionPort = int.Parse(args[i + 1]); break;
					default: Console.Error.WriteLine("usage: CloudServer [--port 5080] [--mqtt-port 1883] [--data DIR] [--region-port 80]"); return 2;
				}
			}
			var host = CloudHost.StartAsync(port, mqttPort, data, regionPort).GetAwaiter().GetResult();
			Console.WriteLine("[cloud] data in " + host.Store.Dir + "; Ctrl+C stops");
			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
			stop.Wait();
			host.StopAsync().GetAwaiter().GetResult();
			return 0;
		}
	}
}
