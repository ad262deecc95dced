// Stand-in for the bus gateway's cloud link: an MQTT client of the cloud stand-in's broker, taking the app's frames
// from /ClientToBusGateWay/{macMark}/Common/ON and answering on /BusGateWayToClient/{macMark}/Common/ON
// (CheckGateway is answered by the broker); it also reports sensor values and door-lock alarms to the cloud stand-in.
using System;
using System.Buffers;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using Newtonsoft.Json.Linq;

namespace BusGateway
{
	public class Remote
	{
		public string Host = "127.0.0.1";
		public int Port = 1883;
		public string User;
		public string Password;
		/// <summary>The cloud stand-in's base URL (http://127.0.0.1:port); the gateway registers there and gets its broker,
		/// credentials, macMark and aesKey (POST /api/RegisterGateway).</summary>
		public string Cloud;
		/// <summary>The cloud stand-in's data file, searched for the gateway record whose Mac is our MAC.</summary>
		public string CloudData;
		public string ClientId;
		public string MacMark;
		public string AesKey;
		public bool Encrypt = true;

		readonly Gateway gateway;
		readonly string uniqueId;
		readonly Device home;
		bool registered;
		IMqttClient client;
		string subscribedMark;
		string connectedUser;

		public Remote(Gateway gateway, Device home)
		{
			this.gateway = gateway;
			this.home = home;
			uniqueId = string.Concat(home.MacBytes.Select(b => b.ToString("X2")));
			gateway.SensorChanged = ReportSensor;
			gateway.DoorLockAlarm = ReportAlarm;
		}

		/// <summary>Tells the cloud a sensor's new value (POST /api/ReportSensorValue: our MAC, the channel, its type as large
		/// and small type), which the app's sensor history reads back.</summary>
		void ReportSensor(Device d, Loop l)
		{
			Post("ReportSensorValue", new JObject { ["MAC"] = uniqueId, ["SubnetID"] = d.SubnetID, ["DeviceID"] = d.DeviceID, ["LoopID"] = l.LoopID,
				["LargeType"] = (int)l.RealType / 256, ["SmallType"] = (int)l.RealType % 256, ["Value"] = l.Level });
		}

		/// <summary>Tells the cloud a door lock's alarm (POST /api/TriggerPushMessage: our MAC, the lock, the alarm's switch
		/// number as the app registered its text with AddPushMessage), which pushes that text to the home's phones.</summary>
		void ReportAlarm(Device d, int switchNum)
		{
			Post("TriggerPushMessage", new JObject { ["Mac"] = uniqueId, ["SubnetID"] = d.SubnetID, ["DeviceID"] = d.DeviceID, ["SwitchNum"] = switchNum });
		}

		void Post(string method, JObject json)
		{
			if (string.IsNullOrEmpty(Cloud)) return;
			var uri = new Uri(Cloud.TrimEnd('/') + "/api/" + method);
			if (!uri.IsLoopback) return;
			string body = json.ToString();
			Task.Run(() =>
			{
				try
				{
					using (var http = new System.Net.Http.HttpClient())
						http.PostAsync(uri, new System.Net.Http.StringContent(body, Encoding.UTF8, "application/json")).Wait();
				}
				catch (Exception e) { Console.WriteLine("cloud: " + (e.InnerException ?? e).Message); }
			});
		}

		public void Start()
		{
			new Thread(() =>
			{
				while (true)
				{
					try { Tick().Wait(); }
					catch (Exception e) { Console.WriteLine("mqtt: " + (e.InnerException ?? e).Message); }
					Thread.Sleep(5000);
				}
			}) { IsBackground = true, Name = "BusGateway MQTT" }.Start();
		}

		/// <summary>Leaves the broker (tests; the program runs until it ends).</summary>
		public async Task Stop()
		{
			var c = client;
			client = null;
			subscribedMark = null;
			if (gateway.RemotePublish == Publish) gateway.RemotePublish = null;
			if (c != null && c.IsConnected) await c.DisconnectAsync();
			c?.Dispose();
		}

		/// <summary>Reads our record from the cloud's data file (cloud.json: a gateway record with Mac, MacMark, AesKey,
		/// MqttPwd, IsNewBuspro; GatewayUniqueId/ExtensionPara as in GatewayRes are accepted too). The broker takes the
		/// gateway's MacMark as user name and MqttPwd as password.</summary>
		void ReadCloudData()
		{
			if (string.IsNullOrEmpty(CloudData) || !File.Exists(CloudData)) return;
			JToken root;
			try { root = JToken.Parse(File.ReadAllText(CloudData)); }
			catch { return; }
			var record = root.SelectTokens("$..*").OfType<JObject>()
				.FirstOrDefault(o => o["MacMark"] != null && Normalize((string)(o["Mac"] ?? o["GatewayUniqueId"])) == uniqueId);
			if (record == null) return;
			MacMark = (string)record["MacMark"];
			if (record["AesKey"] != null) AesKey = (string)record["AesKey"];
			var flag = record["IsNewBuspro"] ?? record["ExtensionPara"];
			if (flag != null) Encrypt = (bool)flag;
			if (record["MqttPwd"] != null)
			{
				User = MacMark;
				Password = (string)record["MqttPwd"];
			}
		}

		/// <summary>Tells the cloud our MAC and bus address; it answers with what GetConnMqttInfo hands out for us.</summary>
		void Register()
		{
			if (registered || string.IsNullOrEmpty(Cloud)) return;
			var uri = new Uri(Cloud.TrimEnd('/') + "/api/RegisterGateway");
			if (!uri.IsLoopback) throw new InvalidOperationException("cloud must be on loopback");
			string body = new JObject { ["Mac"] = uniqueId, ["SubnetID"] = home.SubnetID, ["DeviceID"] = home.DeviceID, ["IsNewBuspro"] = Encrypt }.ToString();
			using (var http = new System.Net.Http.HttpClient())
			{
				var answer = JObject.Parse(http.PostAsync(uri, new System.Net.Http.StringContent(body, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
				var data = answer["ResponseData"] as JObject ?? answer;
				if (data["macMark"] == null) throw new InvalidOperationException("RegisterGateway: " + answer);
				string[] hp = ((string)data["connEmqDomainPort"]).Split(':');
				Host = hp[1].Substring(2);
				Port = int.Parse(hp[2]);
				if (!System.Net.IPAddress.IsLoopback(System.Net.IPAddress.Parse(Host == "localhost" ? "127.0.0.1" : Host)))
					throw new InvalidOperationException("broker must be on loopback");
				ClientId = (string)data["connEmqClientId"];
				User = (string)data["connEmqUserName"];
				Password = (string)data["connEmqPwd"];
				MacMark = (string)data["macMark"];
				AesKey = (string)data["aesKey"];
			}
			registered = true;
		}

		static string Normalize(string mac)
		{
			return (mac ?? "").Replace(".", "").Replace(":", "").Replace("-", "").ToUpperInvariant();
		}

		/// <summary>One round: register, read the identity, (re)connect and subscribe. Start() runs it every 5 s.</summary>
		public async Task Tick()
		{
			Register();
			ReadCloudData();
			if (string.IsNullOrEmpty(MacMark)) return;
			if (client != null && client.IsConnected && connectedUser != User)
				await client.DisconnectAsync();
			if (client == null || !client.IsConnected)
			{
				var factory = new MqttClientFactory();
				client?.Dispose();
				client = factory.CreateMqttClient();
				client.ApplicationMessageReceivedAsync += e => OnMessage(e.ApplicationMessage.Topic, e.ApplicationMessage.Payload.ToArray());
				var builder = new MqttClientOptionsBuilder().WithTcpServer(Host, Port).WithClientId(ClientId ?? "BusGateway-" + uniqueId).WithCleanSession(true);
				if (!string.IsNullOrEmpty(User)) builder = builder.WithCredentials(User, Password ?? "");
				await client.ConnectAsync(builder.Build());
				subscribedMark = null;
				connectedUser = User;
				Console.WriteLine("mqtt: connected to {0}:{1}", Host, Port);
			}
			if (subscribedMark != MacMark)
			{
				if (subscribedMark != null)
					await client.UnsubscribeAsync("/ClientToBusGateWay/" + subscribedMark + "/#");
				await client.SubscribeAsync(new MqttClientSubscribeOptionsBuilder().WithTopicFilter("/ClientToBusGateWay/" + MacMark + "/#").Build());
				subscribedMark = MacMark;
				gateway.RemotePublish = Publish;
				Console.WriteLine("mqtt: gateway {0} listening on /ClientToBusGateWay/{1}/# (encrypted: {2})", uniqueId, MacMark, Encrypt && !string.IsNullOrEmpty(AesKey));
			}
		}

		Task OnMessage(string topic, byte[] payload)
		{
			string mark = subscribedMark;
			if (topic == "/ClientToBusGateWay/" + mark + "/Common/ON")
			{
				byte[] frame = payload;
				if (Encrypt && !string.IsNullOrEmpty(AesKey))
				{
					try { frame = Aes(payload, false); }
					catch { return Task.CompletedTask; }
				}
				gateway.Handle(frame, Publish);
			}
			return Task.CompletedTask;
		}

		/// <summary>Publishes a frame to the app, encrypted as the app decrypts it (AES-128-CBC, PKCS7, key = IV = AesKey).</summary>
		public void Publish(byte[] frame)
		{
			string mark = subscribedMark;
			if (mark == null) return;
			Send("/BusGateWayToClient/" + mark + "/Common/ON", Encrypt && !string.IsNullOrEmpty(AesKey) ? Aes(frame, true) : frame);
		}

		void Send(string topic, byte[] payload)
		{
			var c = client;
			if (c == null || !c.IsConnected) return;
			c.PublishAsync(new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload(payload).Build());
		}

		byte[] Aes(byte[] data, bool encrypt)
		{
			using (var aes = System.Security.Cryptography.Aes.Create())
			{
				aes.Key = Encoding.UTF8.GetBytes(AesKey);
				aes.IV = Encoding.UTF8.GetBytes(AesKey);
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.PKCS7;
				using (var t = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
					return t.TransformFinalBlock(data, 0, data.Length);
			}
		}
	}
}
