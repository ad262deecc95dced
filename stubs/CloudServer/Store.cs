// Stand-in for the cloud's database: everything the cloud API and its MQTT broker keep, held in
// one JSON file (cloud.json) in the data folder; backup files and the app-update files lie beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
	public class AccountRec
	{
		public string Id;
		public string Account;
		public string PasswordMd5;
		public string Language;
		public int Company;
		public string EmqServerId;
		public string MqttPwd;
		/// <summary>The account's user at the video-intercom service (given at Login; empty = none, set it in cloud.json).</summary>
		public string AllVisionRegisterDevUserNameGuid;
		public DateTime CreatedUtc;
		public List<RegIdRec> RegIds = new List<RegIdRec>();
	}

	public class RegIdRec
	{
		public string RegID;
		public string Alias;
		public int UserMode;
	}

	public class SmsRec
	{
		public string Code;
		public DateTime ExpiresUtc;
		public DateTime ValidatedUtc;
	}

	public class HomeRec
	{
		public string Id;
		public string Name;
		public string OwnerId;
		public string Mac = "";
		public List<string> SubAccountIds = new List<string>();
	}

	public class GatewayRec
	{
		public string Mac;
		public string MacMark;
		public string AesKey;
		public string MqttPwd;
		public int SubnetID;
		public int DeviceID;
		public bool IsNewBuspro;
		public string RemotePassword;
	}

	public class SharedTokenRec
	{
		public string Token;
		public string MemberId;
		public string HomeId;
	}

	public class BackupRec
	{
		public string Id;
		public string HomeId;
		public string Name;
		public DateTime CreatedUtc;
		public List<string> Files = new List<string>();
	}

	public class MessageRec
	{
		public long MsgID;
		public string RegID;
		public string Msg;
		public string MsgType;
		public DateTime MsgTime;
	}

	public class SensorRec
	{
		public string MAC;
		public int SubnetID;
		public int DeviceID;
		public int LoopID;
		public int LargeType;
		public int SmallType;
		public float Value;
		public DateTime TimeUtc;
	}

	public class PushRuleRec
	{
		public string Mac;
		public int SubnetID;
		public int DeviceID;
		public int SwitchNum;
		public int MessageMode;
		public string DetailMessage;
	}

	public class EmqServerRec
	{
		public string Id;
		public string Name;
		public string EmqDomainOrIp;
	}

	public class StoreData
	{
		public List<AccountRec> Accounts = new List<AccountRec>();
		public Dictionary<string, SmsRec> Sms = new Dictionary<string, SmsRec>();
		public List<HomeRec> Homes = new List<HomeRec>();
		public List<GatewayRec> Gateways = new List<GatewayRec>();
		public List<SharedTokenRec> SharedTokens = new List<SharedTokenRec>();
		public List<BackupRec> Backups = new List<BackupRec>();
		public List<MessageRec> Messages = new List<MessageRec>();
		/// <summary>Notifications the push service has not yet delivered, per phone (push registration id).</summary>
		public Dictionary<string, List<string>> PushQueue = new Dictionary<string, List<string>>();
		public List<SensorRec> Sensors = new List<SensorRec>();
		public List<JObject> Timers = new List<JObject>();
		/// <summary>The devices and scenes an account gave the voice assistant (Alexa lists), by the gateway's macMark.</summary>
		public List<JObject> AlexaDevices = new List<JObject>();
		public List<JObject> AlexaScenes = new List<JObject>();
		public List<PushRuleRec> PushRules = new List<PushRuleRec>();
		public List<EmqServerRec> EmqServers = new List<EmqServerRec>();
		public long NextMsgId = 1;
	}

	public class Store
	{
		public readonly object Lock = new object();
		public readonly string Dir;
		public StoreData Data;
		string file;

		public Store(string dir)
		{
			Dir = Path.GetFullPath(dir);
			Directory.CreateDirectory(Dir);
			file = Path.Combine(Dir, "cloud.json");
			Data = File.Exists(file) ? JsonConvert.DeserializeObject<StoreData>(File.ReadAllText(file)) : new StoreData();
			if (Data.EmqServers.Count == 0)
			{
				// The regions this machine has: both are the broker of this process (by address and by name),
				// so an account can move between them (ConfirmSelectEmqRegion).
				Data.EmqServers.Add(new EmqServerRec { Id = "1", Name = "Local", EmqDomainOrIp = "127.0.0.1" });
				Data.EmqServers.Add(new EmqServerRec { Id = "2", Name = "Localhost", EmqDomainOrIp = "localhost" });
			}
			Save();
		}

		public void Save()
		{
			var tmp = file + ".tmp";
			File.WriteAllText(tmp, JsonConvert.SerializeObject(Data, Formatting.Indented));
			File.Move(tmp, file, true);
		}

		public string BackupDir(string backupId)
		{
			var d = Path.Combine(Dir, "backups", backupId);
			Directory.CreateDirectory(d);
			return d;
		}

		public static string Md5(string s)
		{
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s ?? "")));
		}

		public static string NewId()
		{
			return Guid.NewGuid().ToString("N");
		}

		/// <summary>Random letters and digits, for codes, keys and passwords.</summary>
		public static string Random(int n, string chars = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnpqrstuvwxyz23456789")
		{
			var sb = new StringBuilder();
			for (int i = 0; i < n; i++) sb.Append(chars[RandomNumberGenerator.GetInt32(chars.Length)]);
			return sb.ToString();
		}

		/// <summary>Gateway MACs are kept upper case without separators, as UserConfig.GatewayMAC gives them.</summary>
		public static string NormMac(string mac)
		{
			return (mac ?? "").Replace(".", "").Replace(":", "").Replace("-", "").Trim().ToUpperInvariant();
		}

		public AccountRec AccountByName(string name)
		{
			return Data.Accounts.Find(a => string.Equals(a.Account, (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
		}

		public AccountRec AccountById(string id)
		{
			return Data.Accounts.Find(a => a.Id == id);
		}

		/// <summary>The gateway record of a MAC, made on first mention (macMark and AES key are the cloud's).</summary>
		public GatewayRec Gateway(string mac, bool create)
		{
			mac = NormMac(mac);
			if (mac == "") return null;
			var g = Data.Gateways.Find(x => x.Mac == mac);
			if (g == null && create)
			{
				g = new GatewayRec { Mac = mac, MacMark = Random(16, "abcdefghijklmnopqrstuvwxyz0123456789"), AesKey = Random(16), MqttPwd = Random(20) };
				Data.Gateways.Add(g);
			}
			return g;
		}
	}
}
