// Stand-in for a network music player on the home Wi-Fi and the music services behind it, all on one
// loopback address of this machine (default 127.0.0.3):
//   UDP 1900  SSDP: answers M-SEARCH for ssdp:wiimudevice (the player) and MediaServer:1 (the DLNA library)
//   TCP 80    http://<address>/httpapi.asp?command=...           (Player.HttpApi)
//   TCP 49153 /description.xml, /upnp/control/{rendertransport1,rendercontrol1,PlayQueue1}   (Player)
//   TCP 8200  the DLNA media server: /description.xml, /ContentDirectory/Control (Browse)     (Services)
//   TCP 8080  the services: /airable/..., /tunein/..., /vtuner/..., /baidu/..., /media/..., /img/...
//   TCP 8899  the player's framed MCU+PAS command port (treble/bass, Bluetooth name)
// dotnet run --project stubs/MusicPlayer -- [address] [data folder]
// The data folder holds catalogue.json (copied from beside the program when missing), the player's
// state player-<address>.json and groups.json (shared by players started on other addresses).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MusicPlayer
{
	public class MusicHost : IDisposable
	{
		public const int HttpApiPort = 80, UpnpPort = 49153, MediaServerPort = 8200, ServicesPort = 8080, CommandPort = 8899, SsdpPort = 1900;

		public readonly string Address;
		public Player Player;
		public Services Services;
		HttpListener http;
		UdpClient ssdp;
		TcpListener command;
		volatile bool stopped;

		MusicHost (string address)
		{
			Address = address;
		}

		/// <summary>Starts the player and the services on the loopback address; the data folder keeps catalogue.json and the state.</summary>
		public static MusicHost Start (string address, string dataDir)
		{
			if (!IPAddress.TryParse (address, out var ip) || !IPAddress.IsLoopback (ip))
				throw new ArgumentException ("the music player stand-in only runs on a loopback address: " + address);
			Directory.CreateDirectory (dataDir);
			var cataloguePath = Path.Combine (dataDir, "catalogue.json");
			try {
				if (!File.Exists (cataloguePath))
					File.Copy (Path.Combine (AppContext.BaseDirectory, "catalogue.json"), cataloguePath);
			} catch (IOException) when (File.Exists (cataloguePath)) {
				// another player started on the same folder copied it first
			}
			var catalogue = Catalogue.Load (cataloguePath);
			var host = new MusicHost (address);
			Services.Base = "http://" + address + ":" + ServicesPort;
			host.Services = new Services (address, catalogue);
			host.Player = new Player (address, dataDir, catalogue);
			host.http = new HttpListener ();
			foreach (var port in new [] { HttpApiPort, UpnpPort, MediaServerPort, ServicesPort })
				host.http.Prefixes.Add ("http://" + address + ":" + port + "/");
			host.http.Start ();
			host.ssdp = new UdpClient (new IPEndPoint (ip, SsdpPort));
			host.command = new TcpListener (ip, CommandPort);
			host.command.Start ();
			new Thread (host.ServeHttp) { IsBackground = true, Name = "music-http" }.Start ();
			new Thread (host.ServeSsdp) { IsBackground = true, Name = "music-ssdp" }.Start ();
			new Thread (host.ServeCommands) { IsBackground = true, Name = "music-8899" }.Start ();
			return host;
		}

		public void Dispose ()
		{
			stopped = true;
			try { http.Close (); } catch { }
			try { ssdp.Close (); } catch { }
			try { command.Stop (); } catch { }
		}

		public static void Main (string [] args)
		{
			var address = args.Length > 0 ? args [0] : "127.0.0.3";
			var dataDir = args.Length > 1 ? args [1] : Path.Combine (AppContext.BaseDirectory, "data");
			using (var host = Start (address, dataDir)) {
				Console.WriteLine ("Music player \"" + host.Player.State.Name + "\" uuid " + host.Player.State.Uuid + " on " + address
					+ " (SSDP 1900, httpapi 80, UPnP 49153, media server 8200, services 8080, commands 8899); data in " + dataDir);
				var done = new ManualResetEvent (false);
				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set (); };
				done.WaitOne ();
			}
		}

		// ---------------------------------------------------------------- SSDP

		void ServeSsdp ()
		{
			while (!stopped) {
				try {
					var remote = new IPEndPoint (IPAddress.Any, 0);
					var text = Encoding.ASCII.GetString (ssdp.Receive (ref remote));
					if (!text.StartsWith ("M-SEARCH", StringComparison.OrdinalIgnoreCase))
						continue;
					string st = null;
					foreach (var line in text.Split ('\n')) {
						var l = line.Trim ();
						if (l.StartsWith ("ST:", StringComparison.OrdinalIgnoreCase))
							st = l.Substring (3).Trim ();
					}
					Console.WriteLine ("[ssdp " + Address + "] M-SEARCH " + st + " from " + remote);
					// Each search gets one reply per device, whose ST echoes the request even for
					// ssdp:all. The UPnP device architecture asks for a set of replies with
					// specific types in that case. The MX header is never read, so replies go out
					// at once, without the random delay of up to MX seconds that a device is meant
					// to wait.
					if (st == "ssdp:wiimudevice" || st == "ssdp:all" || st == "upnp:rootdevice" || st == "urn:schemas-upnp-org:device:MediaRenderer:1") {
						Answer (remote, st, "http://" + Address + ":" + UpnpPort + "/description.xml", Player.State.Uuid);
						// The search reaches only this address (no multicast off this machine), so the
						// players started on other loopback addresses with the same data folder answer through it.
						foreach (var peer in Peers ())
							Answer (remote, st, "http://" + peer.Key + ":" + UpnpPort + "/description.xml", peer.Value);
					}
					if (st == "urn:schemas-upnp-org:device:MediaServer:1" || st == "ssdp:all" || st == "upnp:rootdevice")
						Answer (remote, st, "http://" + Address + ":" + MediaServerPort + "/description.xml", Services.DmsUuid);
				} catch (Exception ex) {
					if (!stopped)
						Console.Error.WriteLine ("ssdp: " + ex.Message);
				}
			}
		}

		/// <summary>The other running players of the data folder (player-&lt;address&gt;.json): address -> uuid.</summary>
		System.Collections.Generic.Dictionary<string, string> Peers ()
		{
			var peers = new System.Collections.Generic.Dictionary<string, string> ();
			foreach (var file in Directory.GetFiles (Player.DataDir, "player-*.json")) {
				var peer = Path.GetFileNameWithoutExtension (file).Substring ("player-".Length);
				if (peer == Address || !IPAddress.TryParse (peer, out var ip) || !IPAddress.IsLoopback (ip))
					continue;
				try {
					using (var probe = new TcpClient ()) {
						if (!probe.ConnectAsync (ip, UpnpPort).Wait (200))
							continue;
					}
					peers [peer] = Newtonsoft.Json.JsonConvert.DeserializeObject<PlayerState> (File.ReadAllText (file)).Uuid;
				} catch {
				}
			}
			return peers;
		}

		void Answer (IPEndPoint remote, string st, string location, string uuid)
		{
			var reply = "HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nDATE: " + DateTime.UtcNow.ToString ("r") + "\r\nEXT:\r\n"
				+ "LOCATION: " + location + "\r\nSERVER: Linux UPnP/1.0 MusicPlayer/1.0\r\nST: " + st + "\r\nUSN: uuid:" + uuid + "::" + st + "\r\n\r\n";
			var data = Encoding.ASCII.GetBytes (reply);
			ssdp.Send (data, data.Length, remote);
		}

		// ---------------------------------------------------------------- HTTP

		void ServeHttp ()
		{
			while (!stopped) {
				HttpListenerContext context;
				try {
					context = http.GetContext ();
				} catch {
					if (stopped)
						return;
					continue;
				}
				Task.Run (() => Handle (context));
			}
		}

		void Handle (HttpListenerContext context)
		{
			var request = context.Request;
			Reply reply;
			try {
				string body = null;
				if (request.HasEntityBody)
					using (var reader = new StreamReader (request.InputStream, Encoding.UTF8))
						body = reader.ReadToEnd ();
				reply = Route (request.LocalEndPoint.Port, request.Url.AbsolutePath, request.RawUrl, request.QueryString, request.HttpMethod, request.Headers ["SOAPACTION"], request.Headers ["Authorization"], body);
			} catch (Exception ex) {
				reply = Reply.Text (ex.Message, status: 500);
			}
			var action = request.Headers ["SOAPACTION"]?.Trim ('"');
			Console.WriteLine ("[http " + Address + ":" + request.LocalEndPoint.Port + "] " + request.HttpMethod + " " + request.RawUrl
				+ (action == null ? "" : " " + action.Substring (action.IndexOf ('#') + 1)) + " -> " + reply.Status);
			try {
				context.Response.StatusCode = reply.Status;
				context.Response.ContentType = reply.ContentType;
				context.Response.ContentLength64 = reply.Body.Length;
				context.Response.OutputStream.Write (reply.Body, 0, reply.Body.Length);
				context.Response.Close ();
			} catch {
			}
		}

		Reply Route (int port, string path, string rawUrl, System.Collections.Specialized.NameValueCollection query, string method, string soapAction, string authorization, string body)
		{
			var media = Services.Media (path);
			if (media != null)
				return media;
			const string xml = "text/xml; charset=\"utf-8\"";
			int status;
			switch (port) {
			case HttpApiPort:
				if (path == "/httpapi.asp") {
					var at = rawUrl.IndexOf ("command=", StringComparison.Ordinal);
					return Reply.Text (Player.HttpApi (at < 0 ? "" : Uri.UnescapeDataString (rawUrl.Substring (at + 8))));
				}
				break;
			case UpnpPort:
				if (path == "/description.xml")
					return Reply.Text (Player.Description (), xml);
				if (method == "POST" && path.StartsWith ("/upnp/control/")) {
					var answer = Player.Soap (path, soapAction, body, out status);
					return Reply.Text (answer, xml, status);
				}
				break;
			case MediaServerPort:
				if (path == "/description.xml")
					return Reply.Text (Services.DmsDescription (), xml);
				if (method == "POST" && path == "/ContentDirectory/Control") {
					var answer = Services.Browse (body, out status);
					return Reply.Text (answer, xml, status);
				}
				break;
			case ServicesPort:
				if (path.StartsWith ("/airable/"))
					return Services.Airable (path.Substring ("/airable/".Length).TrimEnd ('/'), query, authorization ?? "");
				if (path.StartsWith ("/tunein/"))
					return Services.TuneIn (path.Substring ("/tunein/".Length), query);
				if (path.StartsWith ("/vtuner/"))
					return Services.VTuner (path, query);
				if (path.StartsWith ("/baidu/"))
					return Services.Baidu (query);
				break;
			}
			return Reply.Text ("not found", status: 404);
		}

		// ---------------------------------------------------------------- 8899 commands

		void ServeCommands ()
		{
			while (!stopped) {
				TcpClient client;
				try {
					client = command.AcceptTcpClient ();
				} catch {
					if (stopped)
						return;
					continue;
				}
				Task.Run (() => {
					using (client) {
						try {
							client.ReceiveTimeout = 2000;
							var stream = client.GetStream ();
							var header = ReadExactly (stream, 20);
							var length = BitConverter.ToInt32 (header, 4);
							var message = Encoding.UTF8.GetString (ReadExactly (stream, length));
							var reply = Player.Mcu (message);
							Console.WriteLine ("[8899 " + Address + "] " + message + " -> " + (reply == null ? "no answer" : reply.Length + " bytes"));
							if (reply != null) {
								var data = Encoding.UTF8.GetBytes (reply);
								var frame = new byte [20 + data.Length];
								frame [0] = 0x18;
								frame [1] = 0x96;
								frame [2] = 0x18;
								frame [3] = 0x20;
								BitConverter.GetBytes (data.Length).CopyTo (frame, 4);
								uint sum = 0;
								foreach (var b in data)
									sum += b;
								BitConverter.GetBytes (sum).CopyTo (frame, 8);
								frame [16] = 0x08;
								data.CopyTo (frame, 20);
								stream.Write (frame, 0, frame.Length);
								stream.Flush ();
							}
						} catch (Exception ex) {
							Console.Error.WriteLine ("8899: " + ex.Message);
						}
					}
				});
			}
		}

		static byte [] ReadExactly (Stream stream, int count)
		{
			var buffer = new byte [count];
			var read = 0;
			while (read < count) {
				var n = stream.Read (buffer, read, count - read);
				if (n <= 0)
					throw new IOException ("connection closed");
				read += n;
			}
			return buffer;
		}
	}
}
