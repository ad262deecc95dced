// Stand-in for the cloud's MQTT broker (EMQ): an MQTTnet server on 127.0.0.1 that lets in only the
// credentials the cloud API handed out (an account's user id + password, a gateway's macMark +
// password), answers the app's CheckGateway requests and tells the apps when a gateway goes offline.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Protocol;
using MQTTnet.Server;
using Newtonsoft.Json;

namespace CloudServer
{
	public class Broker
	{
		readonly Store store;
		public readonly int Port;
		MqttServer server;
		/// <summary>macMark -> client id of the connected gateway.</summary>
		readonly ConcurrentDictionary<string, string> onlineGateways = new ConcurrentDictionary<string, string>();

		public Broker(Store store, int port)
		{
			this.store = store;
			Port = port;
		}

		public bool IsOnline(string macMark)
		{
			return macMark != null && onlineGateways.ContainsKey(macMark);
		}

		public async Task StartAsync()
		{
			var options = new MqttServerOptionsBuilder()
				.WithDefaultEndpoint()
				.WithDefaultEndpointBoundIPAddress(IPAddress.Loopback)
				.WithDefaultEndpointPort(Port)
				.Build();
			server = new MqttServerFactory().CreateMqttServer(options);
			server.ValidatingConnectionAsync += e =>
			{
				e.ReasonCode = Check(e.UserName, e.Password) ? MqttConnectReasonCode.Success : MqttConnectReasonCode.BadUserNameOrPassword;
				if (e.ReasonCode != MqttConnectReasonCode.Success)
				{
					Console.WriteLine("[mqtt] refused " + e.ClientId + " user " + e.UserName);
				}
				return Task.CompletedTask;
			};
			server.ClientConnectedAsync += e =>
			{
				if (IsGatewayUser(e.UserName))
				{
					onlineGateways[e.UserName] = e.ClientId;
				}
				Console.WriteLine("[mqtt] connected " + e.ClientId + " user " + e.UserName);
				return Task.CompletedTask;
			};
			server.ClientDisconnectedAsync += async e =>
			{
				foreach (var kv in onlineGateways)
				{
					if (kv.Value == e.ClientId && onlineGateways.TryRemove(kv.Key, out _))
					{
						await Publish("/BusGateWayToClient/" + kv.Key + "/NotifyGateWayOffline", Encoding.UTF8.GetBytes("{}"));
					}
				}
			};
			server.InterceptingSubscriptionAsync += e =>
			{
				if (!Allowed(e.UserName, e.TopicFilter.Topic))
				{
					e.ProcessSubscription = false;
					e.Response.ReasonCode = MqttSubscribeReasonCode.NotAuthorized;
				}
				return Task.CompletedTask;
			};
			server.InterceptingPublishAsync += async e =>
			{
				var topic = e.ApplicationMessage.Topic ?? "";
				var parts = topic.Split('/');
				if (e.UserName != null && !Allowed(e.UserName, topic))
				{
					e.ProcessPublish = false;
					return;
				}
				// /ClientToBusGateWay/{macMark}/Common/CheckGateway: the cloud answers whether the gateway is there.
				if (parts.Length == 5 && parts[1] == "ClientToBusGateWay" && parts[3] == "Common" && parts[4] == "CheckGateway")
				{
					string state;
					lock (store.Lock)
					{
						state = store.Data.Gateways.Exists(g => g.MacMark == parts[2]) ? (IsOnline(parts[2]) ? "Success" : "NoOnline") : "NoRecord";
					}
					await Publish("/BusGateWayToClient/" + parts[2] + "/Common/CheckGateway",
						Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { StateCode = state })));
				}
			};
			await server.StartAsync();
			Console.WriteLine("[mqtt] broker on 127.0.0.1:" + Port);
		}

		public Task StopAsync()
		{
			return server == null ? Task.CompletedTask : server.StopAsync();
		}

		public Task Publish(string topic, byte[] payload)
		{
			var msg = new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload(payload).Build();
			return server.InjectApplicationMessage(new InjectedMqttApplicationMessage(msg) { SenderClientId = "cloud" });
		}

		/// <summary>Topics are /{direction}/{macMark or user id}/...: an account may use its own id and the
		/// macMarks of the gateways of its homes, a gateway only its own macMark.</summary>
		bool Allowed(string user, string topic)
		{
			var parts = (topic ?? "").Split('/');
			if (parts.Length < 3 || parts[0] != "" || user == null) return false;
			var key = parts[2];
			if (key == user) return true;
			lock (store.Lock)
			{
				var a = store.AccountById(user);
				if (a == null) return false;
				return store.Data.Homes.Exists(h => h.Mac != "" && (h.OwnerId == a.Id || h.SubAccountIds.Contains(a.Id)) && store.Gateway(h.Mac, false)?.MacMark == key);
			}
		}

		bool IsGatewayUser(string user)
		{
			lock (store.Lock)
			{
				return store.Data.Gateways.Exists(g => g.MacMark == user);
			}
		}

		bool Check(string user, string pwd)
		{
			if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pwd)) return false;
			lock (store.Lock)
			{
				var a = store.AccountById(user);
				if (a != null) return a.MqttPwd == pwd;
				var g = store.Data.Gateways.Find(x => x.MacMark == user);
				return g != null && g.MqttPwd == pwd;
			}
		}
	}
}
