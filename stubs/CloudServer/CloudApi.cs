// Stand-in for the cloud HTTP API the app calls: the account API (<host>/api/<Method>, reply
// ResponsePack {StateCode "SUCCESS"|code, ErrorInfo, ResponseData}), the home/gateway API
// (<host>/ProposedProductionApi/App|ZigbeeUsers/<Method>, reply ResponsePackNew {StateCode "Success"|code,
// ResponseData}), the door-lock push API (<host>/api/AddPushMessage, GetOnePushMsg) and the app-update
// files (<host>/AppDownload/apk/app.json, app.apk), and the push service the phones' push SDK asks for the
// notifications sent to them (GET <host>/push/<registration id>, a JSON list of texts). Served with System.Net.HttpListener on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
	public class CloudApi
	{
		/// <summary>Path of the home/gateway API under this host (MainPage.RequestHttpsHostZigbee ends here).</summary>
		public const string ZigbeeBase = "/ProposedProductionApi";

		readonly Store store;
		readonly Broker broker;
		readonly int port;
		HttpListener listener;
		/// <summary>Port of the region servers' HTTP API (http://&lt;EmqDomainOrIp&gt;/App/...: the Alexa lists); 0 = not served.</summary>
		public int RegionPort = 80;
		HttpListener regionListener;

		public CloudApi(Store store, Broker broker, int port)
		{
			this.store = store;
			this.broker = broker;
			this.port = port;
		}

		string Host { get { return "http://127.0.0.1:" + port; } }

		public void Start()
		{
			listener = new HttpListener();
			listener.Prefixes.Add(Host + "/");
			listener.Start();
			Task.Run(async () =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext ctx;
					try { ctx = await listener.GetContextAsync(); }
					catch { break; }
					_ = Task.Run(() => Handle(ctx));
				}
			});
			Console.WriteLine("[http] cloud API on " + Host + "/api/ and " + Host + ZigbeeBase);
			if (RegionPort <= 0) return;
			try
			{
				// The regions of GetAllRegionEmqServerList are this process: the app asks http://<EmqDomainOrIp>/App/<M> there.
				regionListener = new HttpListener();
				foreach (var s in store.Data.EmqServers) regionListener.Prefixes.Add("http://" + s.EmqDomainOrIp + ":" + RegionPort + "/");
				regionListener.Start();
				Task.Run(async () =>
				{
					while (regionListener.IsListening)
					{
						HttpListenerContext ctx;
						try { ctx = await regionListener.GetContextAsync(); }
						catch { break; }
						_ = Task.Run(() => Handle(ctx));
					}
				});
				Console.WriteLine("[http] region servers' API on port " + RegionPort);
			}
			catch (Exception e)
			{
				Console.WriteLine("[http] region servers' API not served: " + e.Message);
			}
		}

		public void Stop()
		{
			try { listener?.Stop(); listener?.Close(); } catch { }
			try { regionListener?.Stop(); regionListener?.Close(); } catch { }
		}

		#region transport
		/// <summary>An answer: StateCode plus data (or raw bytes).</summary>
		class Reply
		{
			public string State;
			public string Error;
			public object Data;
			public byte[] Raw;
			public string RawType;
		}

		static Reply Ok(object data = null) { return new Reply { State = null, Data = data }; }
		static Reply Fail(string code, string error) { return new Reply { State = code, Error = error }; }
		static Reply Fail(string code) { return new Reply { State = code, Error = code }; }

		void Handle(HttpListenerContext ctx)
		{
			var req = ctx.Request;
			var path = req.Url.AbsolutePath;
			byte[] body;
			using (var ms = new MemoryStream())
			{
				req.InputStream.CopyTo(ms);
				body = ms.ToArray();
			}
			int status = 200;
			byte[] outBytes;
			string contentType = "application/json; charset=utf-8";
			try
			{
				var segs = path.Trim('/').Split('/');
				if (segs.Length >= 2 && (segs[segs.Length - 2] == "App" || segs[segs.Length - 2] == "ZigbeeUsers"))
				{
					var r = Zigbee(segs[segs.Length - 1], req, body);
					if (r.Raw != null || r.RawType != null)
					{
						if (r.Raw == null) status = 404;
						outBytes = r.Raw ?? new byte[0];
						contentType = r.RawType;
					}
					else
					{
						outBytes = Json(new { StateCode = r.State ?? "Success", ResponseData = r.Data });
					}
				}
				else if (segs.Length == 2 && segs[0] == "api")
				{
					var r = Account(segs[1], req, body);
					if (segs[1] == "AddPushMessage" || segs[1] == "GetOnePushMsg")
					{
						outBytes = Json(new { StateCode = r.State ?? "SUCCESS", ErrorInfo_Zh = r.Error, ResponseData = r.Data });
					}
					else
					{
						outBytes = Json(new { StateCode = r.State ?? "SUCCESS", ErrorInfo = r.Error, ResponseData = r.Data });
					}
				}
				else if (segs.Length == 2 && segs[0] == "push" && req.HttpMethod == "GET")
				{
					// The push service: a phone's push SDK fetches (and so receives) the notifications sent to its registration id.
					lock (store.Lock)
					{
						store.Data.PushQueue.Remove(segs[1], out var queue);
						store.Save();
						outBytes = Json(queue ?? new List<string>());
					}
				}
				else if (segs.Length == 3 && segs[0] == "AppDownload" && req.HttpMethod == "GET")
				{
					var f = Path.Combine(store.Dir, "AppDownload", Path.GetFileName(segs[1]), Path.GetFileName(segs[2]));
					if (File.Exists(f))
					{
						outBytes = File.ReadAllBytes(f);
						contentType = f.EndsWith(".json") ? "application/json" : "application/octet-stream";
					}
					else
					{
						status = 404;
						outBytes = new byte[0];
					}
				}
				else
				{
					status = 404;
					outBytes = new byte[0];
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("[http] " + path + ": " + ex.Message);
				status = 500;
				outBytes = new byte[0];
			}
			if (!path.StartsWith("/push/") || outBytes.Length > 2) Console.WriteLine("[http] " + req.HttpMethod + " " + path + " -> " + status + " " + (outBytes.Length < 300 && contentType.StartsWith("application/json") ? Encoding.UTF8.GetString(outBytes) : outBytes.Length + " bytes"));
			try
			{
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = contentType;
				ctx.Response.ContentLength64 = outBytes.Length;
				ctx.Response.OutputStream.Write(outBytes, 0, outBytes.Length);
				ctx.Response.OutputStream.Close();
			}
			catch { }
		}

		static byte[] Json(object o)
		{
			return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o));
		}

		static JObject Parse(byte[] body)
		{
			var s = Encoding.UTF8.GetString(body).Trim();
			if (s == "") return new JObject();
			return JToken.Parse(s) as JObject ?? new JObject();
		}

		static string S(JObject o, string name)
		{
			var t = o?[name];
			return t == null || t.Type == JTokenType.Null ? null : t.ToString();
		}

		static int I(JObject o, string name)
		{
			var t = o?[name];
			if (t == null || t.Type == JTokenType.Null) return 0;
			int.TryParse(t.ToString(), out var v);
			return v;
		}

		/// <summary>The account a token stands for: Base64 of "account:MD5 password" (UserInfo.LoginTokenString).</summary>
		AccountRec ByToken(string token)
		{
			if (string.IsNullOrEmpty(token)) return null;
			string plain;
			try { plain = Encoding.UTF8.GetString(Convert.FromBase64String(token)); }
			catch { return null; }
			int i = plain.LastIndexOf(':');
			if (i <= 0) return null;
			var a = store.AccountByName(plain.Substring(0, i));
			return a != null && string.Equals(a.PasswordMd5, plain.Substring(i + 1), StringComparison.OrdinalIgnoreCase) ? a : null;
		}
		#endregion

		#region account API
		Reply Account(string method, HttpListenerRequest req, byte[] body)
		{
			var o = Parse(body);
			lock (store.Lock)
			{
				var r = AccountLocked(method, req, o);
				store.Save();
				return r;
			}
		}

		Reply AccountLocked(string method, HttpListenerRequest req, JObject o)
		{
			var me = ByToken(req.Headers["Authorization"]);
			var now = DateTime.UtcNow;
			switch (method)
			{
				case "Connection":
					return Ok();

				case "IsExistingAccount":
					return store.AccountByName(S(o, "Account")) == null ? Ok() : Fail("Exist", "The account already exists.");

				case "SignPhone":
				{
					var phone = (S(o, "Phone") ?? "").Trim();
					if (phone == "") return Fail("ParameterOrEmpty", "Please enter the phone number.");
					var code = Store.Random(6, "0123456789");
					store.Data.Sms[phone] = new SmsRec { Code = code, ExpiresUtc = now.AddMinutes(10) };
					Console.WriteLine("[sms] to " + phone + ": your verification code is " + code);
					return Ok();
				}

				case "ValidateSmsCode":
				{
					var phone = (S(o, "Phone") ?? "").Trim();
					if (!store.Data.Sms.TryGetValue(phone, out var sms) || sms.ExpiresUtc < now || sms.Code != (S(o, "Code") ?? "").Trim())
					{
						return Fail("CodeError", "The verification code is wrong or has expired.");
					}
					sms.ValidatedUtc = now;
					return Ok();
				}

				case "SignIn":
				{
					var account = (S(o, "Account") ?? "").Trim();
					var password = S(o, "Password") ?? "";
					if (account == "" || password == "") return Fail("ParameterOrEmpty", "Account and password are required.");
					if (store.AccountByName(account) != null) return Fail("Exist", "The account already exists.");
					bool isPhone = account.All(char.IsDigit);
					if (isPhone && !PhoneValidated(account, now)) return Fail("CodeError", "Please verify the phone number first.");
					var a = new AccountRec
					{
						Id = Store.NewId(),
						Account = account,
						PasswordMd5 = Store.Md5(password),
						Language = S(o, "Language"),
						Company = I(o, "Company"),
						EmqServerId = store.Data.EmqServers[0].Id,
						MqttPwd = Store.Random(20),
						CreatedUtc = now
					};
					store.Data.Accounts.Add(a);
					store.Data.Sms.Remove(account);
					if (!isPhone) Console.WriteLine("[mail] to " + account + ": your account is registered.");
					return Ok();
				}

				case "ForgetPassword":
				{
					var a = store.AccountByName(S(o, "Account"));
					if (a == null) return Fail("NoExist", "The account does not exist.");
					var pwd = Store.Random(8);
					a.PasswordMd5 = Store.Md5(pwd);
					Console.WriteLine("[mail] to " + a.Account + ": your password was reset, the new password is " + pwd);
					return Ok();
				}

				case "ForgetPasswordAction":
				{
					var account = (S(o, "Account") ?? "").Trim();
					var a = store.AccountByName(account);
					if (a == null) return Fail("NoExist", "The account does not exist.");
					if (!PhoneValidated(account, now)) return Fail("CodeError", "Please verify the phone number first.");
					if (string.IsNullOrEmpty(S(o, "Password"))) return Fail("ParameterOrEmpty", "The password is empty.");
					a.PasswordMd5 = Store.Md5(S(o, "Password"));
					store.Data.Sms.Remove(account);
					return Ok();
				}

				case "Login":
				{
					var a = store.AccountByName(S(o, "Account"));
					if (a == null) return Fail("NoExist", "The account does not exist.");
					if (!string.Equals(a.PasswordMd5, S(o, "Password"), StringComparison.OrdinalIgnoreCase)) return Fail("PasswordError", "The password is incorrect.");
					return Ok(new { UserId = a.Id, MainUserId = a.Id, UserType = 1, AllVisionRegisterDevUserNameGuid = a.AllVisionRegisterDevUserNameGuid ?? "", EmqServerId = a.EmqServerId });
				}

				case "AddPushMessage":
				{
					var rule = o.ToObject<PushRuleRec>();
					rule.Mac = Store.NormMac(rule.Mac);
					store.Data.PushRules.RemoveAll(p => p.Mac == rule.Mac && p.SubnetID == rule.SubnetID && p.DeviceID == rule.DeviceID && p.SwitchNum == rule.SwitchNum);
					store.Data.PushRules.Add(rule);
					return Ok();
				}

				case "GetOnePushMsg":
				{
					var mac = Store.NormMac(S(o, "Mac"));
					int sub = I(o, "SubnetID"), dev = I(o, "DeviceID"), sw = I(o, "SwitchNum");
					var list = store.Data.PushRules.FindAll(p => p.Mac == mac && p.SubnetID == sub && p.DeviceID == dev && p.SwitchNum == sw);
					if (list.Count == 0) return Fail("NoRecord", "No message is set.");
					return Ok(list.Select(p => new { p.DetailMessage }).ToList());
				}

				// Reports of the bus gateway stand-in: its address on the bus, sensor values, door-lock events.
				case "RegisterGateway":
				{
					var g = store.Gateway(S(o, "Mac"), true);
					if (g == null) return Fail("ParameterOrEmpty", "MAC is empty.");
					g.SubnetID = I(o, "SubnetID");
					g.DeviceID = I(o, "DeviceID");
					g.IsNewBuspro = o["IsNewBuspro"]?.Type == JTokenType.Boolean && (bool)o["IsNewBuspro"];
					return Ok(new { connEmqDomainPort = "tcp://127.0.0.1:" + broker.Port, connEmqClientId = "gw-" + g.MacMark, connEmqUserName = g.MacMark, connEmqPwd = g.MqttPwd, macMark = g.MacMark, aesKey = g.AesKey });
				}

				case "ReportSensorValue":
				{
					var s = o.ToObject<SensorRec>();
					s.MAC = Store.NormMac(s.MAC);
					if (s.TimeUtc == default) s.TimeUtc = now;
					if (s.LoopID == 0) s.LoopID = 1;
					store.Data.Sensors.Add(s);
					return Ok();
				}

				case "TriggerPushMessage":
				{
					var mac = Store.NormMac(S(o, "Mac"));
					int sub = I(o, "SubnetID"), dev = I(o, "DeviceID"), sw = I(o, "SwitchNum");
					var rule = store.Data.PushRules.Find(p => p.Mac == mac && p.SubnetID == sub && p.DeviceID == dev && p.SwitchNum == sw);
					if (rule == null) return Fail("NoRecord", "No message is set.");
					return Ok(new { Count = AddMessage(mac, rule.DetailMessage, "DoorLock", now) });
				}
			}

			// Everything below needs a signed-in account.
			if (method == "SignOut" && me == null)
			{
				RemoveRegId(S(o, "RegID"));
				return Ok();
			}
			if (me == null) return Fail("NoLogin", "Please log in again.");
			switch (method)
			{
				case "UpdatePassword":
				{
					var oldMd5 = Store.Md5(S(o, "OldPassword"));
					var newPwd = S(o, "Password") ?? "";
					if (!string.Equals(oldMd5, me.PasswordMd5, StringComparison.OrdinalIgnoreCase)) return Fail("OldPwdNoYes", "The old password is incorrect.");
					if (newPwd == "") return Fail("ParameterOrEmpty", "The new password is empty.");
					if (Store.Md5(newPwd) == oldMd5) return Fail("NewPasswordAndOldPasswordEqual", "The new password is the same as the old one.");
					me.PasswordMd5 = Store.Md5(newPwd);
					return Ok();
				}

				case "AddRegID":
				{
					var reg = S(o, "RegID");
					if (string.IsNullOrEmpty(reg)) return Fail("ParameterOrEmpty", "RegID is empty.");
					RemoveRegId(reg);
					me.RegIds.Add(new RegIdRec { RegID = reg, Alias = S(o, "Alias"), UserMode = I(o, "UserMode") });
					return Ok();
				}

				case "SignOut":
					RemoveRegId(S(o, "RegID"));
					return Ok();

				case "UpdateRemoteSwitchPassword":
				{
					if (ByToken(S(o, "Token")) == null) return Fail("NoLogin", "Please log in again.");
					var g = store.Gateway(S(o, "MAC"), true);
					if (g == null) return Fail("ParameterOrEmpty", "MAC is empty.");
					g.RemotePassword = S(o, "Password");
					return Ok();
				}

				case "GetMsgList":
				{
					var reg = S(o, "tokenID");
					if (!me.RegIds.Exists(r => r.RegID == reg)) return Fail("NoRecord", "This phone is not registered for messages.");
					return Ok(store.Data.Messages.Where(m => m.RegID == reg).OrderBy(m => m.MsgTime)
						.Select(m => new { m.MsgID, m.Msg, m.MsgType, m.MsgTime }).ToList());
				}

				case "ClearMessage":
				{
					var reg = S(o, "RegID");
					if (!me.RegIds.Exists(r => r.RegID == reg)) return Fail("NoRecord", "This phone is not registered for messages.");
					store.Data.Messages.RemoveAll(m => m.RegID == reg);
					return Ok();
				}

				case "GetSensorPushHistory":
					return SensorHistory(me, o, now);

				case "GetTimerList":
				{
					var home = store.Data.Homes.Find(h => h.Id == S(o, "RegionID"));
					if (home == null || !CanSee(me, home)) return Fail("NoRecord", "The home does not exist.");
					return Ok(store.Data.Timers.Where(t => (string)t["RegionID"] == home.Id).ToList());
				}

				case "AddTimer":
				{
					var home = store.Data.Homes.Find(h => h.Id == S(o, "RegionID"));
					if (home == null || !CanSee(me, home)) return Fail("NoRecord", "The home does not exist.");
					if (string.IsNullOrEmpty(S(o, "Guid"))) o["Guid"] = Store.NewId();
					store.Data.Timers.RemoveAll(t => (string)t["Guid"] == (string)o["Guid"]);
					store.Data.Timers.Add(o);
					return Ok(o);
				}

				case "IsEnableTimer":
				case "DeleteTimer":
				{
					var t = store.Data.Timers.Find(x => (string)x["Guid"] == S(o, "Guid"));
					var home = t == null ? null : store.Data.Homes.Find(h => h.Id == (string)t["RegionID"]);
					if (home == null || !CanSee(me, home)) return Fail("NoRecord", "The timer does not exist.");
					if (method == "DeleteTimer")
					{
						store.Data.Timers.Remove(t);
						return Ok();
					}
					t["IsStart"] = !(t["IsStart"]?.Type == JTokenType.Boolean && (bool)t["IsStart"]);
					return Ok(t);
				}
			}
			return Fail("NoMethod", "Unknown method " + method + ".");
		}

		bool PhoneValidated(string phone, DateTime now)
		{
			return store.Data.Sms.TryGetValue(phone, out var sms) && sms.ValidatedUtc > now.AddMinutes(-30);
		}

		void RemoveRegId(string reg)
		{
			if (string.IsNullOrEmpty(reg)) return;
			foreach (var a in store.Data.Accounts) a.RegIds.RemoveAll(r => r.RegID == reg);
		}

		/// <summary>Stores a message for every phone (push id) of every account that has the gateway's home.</summary>
		int AddMessage(string mac, string text, string type, DateTime now)
		{
			int n = 0;
			foreach (var h in store.Data.Homes.Where(h => h.Mac == mac))
			{
				foreach (var id in new[] { h.OwnerId }.Concat(h.SubAccountIds))
				{
					var a = store.AccountById(id);
					if (a == null) continue;
					foreach (var r in a.RegIds)
					{
						store.Data.Messages.Add(new MessageRec { MsgID = store.Data.NextMsgId++, RegID = r.RegID, Msg = text, MsgType = type, MsgTime = now });
						if (!store.Data.PushQueue.TryGetValue(r.RegID, out var queue)) store.Data.PushQueue[r.RegID] = queue = new List<string>();
						queue.Add(text);
						n++;
					}
				}
			}
			return n;
		}

		/// <summary>Averages of the reported values: per month of this year, per day of month NowMonth,
		/// per hour of today or per day of the last seven days, in the phone's time zone.</summary>
		Reply SensorHistory(AccountRec me, JObject o, DateTime nowUtc)
		{
			var mac = Store.NormMac(S(o, "MAC"));
			if (!store.Data.Homes.Exists(h => h.Mac == mac && CanSee(me, h))) return Fail("NoRecord", "The gateway is not in your homes.");
			int sub = I(o, "SubnetID"), dev = I(o, "DeviceID"), loop = I(o, "LoopID"), large = I(o, "LargeType"), small = I(o, "SmallType");
			int query = I(o, "QueryType"), month = I(o, "NowMonth");
			var zone = TimeSpan.FromHours(I(o, "LocalTimeZone"));
			var now = nowUtc + zone;
			var recs = store.Data.Sensors.Where(s => s.MAC == mac && s.SubnetID == sub && s.DeviceID == dev && s.LoopID == loop && s.LargeType == large && s.SmallType == small)
				.Select(s => new { Local = s.TimeUtc + zone, s.Value });
			Func<DateTime, DateTime> bucket;
			switch (query)
			{
				case 0: recs = recs.Where(s => s.Local.Year == now.Year); bucket = t => new DateTime(t.Year, t.Month, 15, 12, 0, 0); break;
				case 1: recs = recs.Where(s => s.Local.Year == now.Year && s.Local.Month == month); bucket = t => t.Date.AddHours(12); break;
				case 2: recs = recs.Where(s => s.Local.Date == now.Date); bucket = t => t.Date.AddHours(t.Hour).AddMinutes(30); break;
				default: recs = recs.Where(s => s.Local.Date > now.Date.AddDays(-7) && s.Local <= now); bucket = t => t.Date.AddHours(12); break;
			}
			var list = recs.GroupBy(s => bucket(s.Local)).OrderBy(g => g.Key)
				.Select(g => new { TargetValue = (float)Math.Round(g.Average(x => x.Value), 1), CreatedOnUtc = DateTime.SpecifyKind(g.Key - zone, DateTimeKind.Utc) }).ToList();
			return Ok(list);
		}
		#endregion

		#region home/gateway API
		/// <summary>Who is calling: an account, or a shared-home token acting for the owner of one home.</summary>
		class Caller
		{
			public AccountRec Account;
			public string SharedHomeId;
		}

		Caller Who(HttpListenerRequest req, JObject o)
		{
			var token = S(o, "LoginAccessToken") ?? S(o["ReqDto"] as JObject, "LoginAccessToken") ?? req.Headers["LoginAccessToken"] ?? req.Headers["Authorization"];
			var shared = store.Data.SharedTokens.Find(t => t.Token == token);
			if (shared != null)
			{
				var member = store.AccountById(shared.MemberId);
				var home = store.Data.Homes.Find(h => h.Id == shared.HomeId);
				if (member != null && home != null && home.SubAccountIds.Contains(member.Id))
				{
					return new Caller { Account = member, SharedHomeId = home.Id };
				}
				return null;
			}
			var a = ByToken(token);
			return a == null ? null : new Caller { Account = a };
		}

		bool CanSee(AccountRec a, HomeRec h)
		{
			return h.OwnerId == a.Id || h.SubAccountIds.Contains(a.Id);
		}

		/// <summary>Whether macMark is the gateway of a home the account has (the Alexa lists are kept by it).</summary>
		bool AlexaMac(AccountRec a, string macMark)
		{
			return !string.IsNullOrEmpty(macMark) && store.Data.Gateways.Exists(g => g.MacMark == macMark && store.Data.Homes.Exists(h => h.Mac == g.Mac && CanSee(a, h)));
		}

		/// <summary>Finds a home the caller may work on: its own, or the shared one its token is for.</summary>
		Reply FindHome(Caller c, string homeId, out HomeRec home)
		{
			home = store.Data.Homes.Find(h => h.Id == homeId);
			if (string.IsNullOrEmpty(homeId)) return Fail("ParameterOrEmpty");
			if (home == null) return Fail("NoRecord");
			if (c.SharedHomeId != null) return c.SharedHomeId == home.Id ? null : Fail("HomeIdAndTokenNoConsistent");
			if (home.OwnerId == c.Account.Id) return null;
			return Fail(home.SubAccountIds.Contains(c.Account.Id) ? "HomeIdAndTokenNoConsistent" : "NoRecord");
		}

		Reply Zigbee(string method, HttpListenerRequest req, byte[] body)
		{
			JObject o;
			if (method == "UploadHomeAppGatewaySingleSubFile")
			{
				o = new JObject
				{
					["LoginAccessToken"] = req.Headers["LoginAccessToken"],
					["HomeId"] = req.Headers["HomeId"],
					["BackupClassId"] = req.Headers["BackupClassId"],
					["FileName"] = req.Headers["FileName"]
				};
			}
			else
			{
				o = Parse(body);
			}
			lock (store.Lock)
			{
				var r = ZigbeeLocked(method, req, o, body);
				store.Save();
				return r;
			}
		}

		Reply ZigbeeLocked(string method, HttpListenerRequest req, JObject o, byte[] body)
		{
			var c = Who(req, o);
			if (c == null)
			{
				return method == "DownloadSomeDataBackup" ? new Reply { RawType = "application/octet-stream" } : Fail("NoLogin");
			}
			var me = c.Account;
			var dto = o["ReqDto"] as JObject ?? o;
			HomeRec home;
			Reply err;
			switch (method)
			{
				case "GetHomePager":
				{
					var homes = store.Data.Homes.Where(h => CanSee(me, h)).Select(h => new
					{
						h.Id,
						h.Name,
						MAC = h.Mac,
						IsOthreShare = h.OwnerId != me.Id,
						MainUserDistributedMark = h.OwnerId,
						HomeGateways = h.Mac == "" ? new List<object>() : new List<object> { new { GatewayUniqueId = h.Mac } }
					}).ToList();
					return Ok(new { PageData = homes, TotalCount = homes.Count });
				}

				case "AddHome":
				case "AddHomeAndBindMac":
				{
					if (c.SharedHomeId != null) return Fail("SubAccountNoOperator");
					var name = (S(o, "HomeName") ?? S(o, "Name") ?? "").Trim();
					if (name == "") return Fail("ParameterOrEmpty");
					if (store.Data.Homes.Exists(h => h.OwnerId == me.Id && h.Name == name)) return Fail("Exist");
					var mac = Store.NormMac(S(o, "Mac"));
					if ((err = MacFree(mac, null)) != null) return err;
					home = new HomeRec { Id = Store.NewId(), Name = name, OwnerId = me.Id, Mac = mac };
					store.Data.Homes.Add(home);
					store.Gateway(mac, true);
					return Ok(new { HomeId = home.Id });
				}

				case "EditHome":
				{
					if ((err = FindHome(c, S(o, "HomeId"), out home)) != null) return err;
					var name = (S(o, "Name") ?? "").Trim();
					if (name == "") return Fail("ParameterOrEmpty");
					if (store.Data.Homes.Exists(h => h.OwnerId == home.OwnerId && h.Name == name && h.Id != home.Id)) return Fail("Exist");
					home.Name = name;
					return Ok();
				}

				case "EditHomeMac":
				{
					if ((err = FindHome(c, S(o, "HomeId"), out home)) != null) return err;
					var mac = Store.NormMac(S(o, "Mac"));
					if ((err = MacFree(mac, home)) != null) return err;
					home.Mac = mac;
					store.Gateway(mac, true);
					return Ok(new { HomeId = home.Id });
				}

				case "DelHome":
				{
					if ((err = FindHome(c, S(o, "HomeId"), out home)) != null) return err;
					if (c.SharedHomeId != null) return Fail("SubAccountNoOperator");
					store.Data.Homes.Remove(home);
					store.Data.SharedTokens.RemoveAll(t => t.HomeId == home.Id);
					store.Data.Timers.RemoveAll(t => (string)t["RegionID"] == home.Id);
					foreach (var b in store.Data.Backups.Where(b => b.HomeId == home.Id).ToList()) DeleteBackup(b);
					return Ok();
				}

				case "GetSubAccountByDistributedMark":
				{
					if ((err = FindHome(c, S(o, "DistributedMark"), out home)) != null) return err;
					return Ok(home.SubAccountIds.Select(id => store.AccountById(id)).Where(a => a != null)
						.Select(a => new { a.Account, SubAccountDistributedMark = a.Id }).ToList());
				}

				case "BindSubAccount":
				{
					if ((err = FindHome(c, S(o, "HouseDistributedMark"), out home)) != null) return err;
					if (c.SharedHomeId != null) return Fail("BeRestrict");
					var sub = store.AccountByName(S(o, "SubAccount"));
					if (sub == null) return Fail("AccountNoExists");
					if (sub.Id == home.OwnerId) return Fail("NoAddMainAccount");
					if (home.SubAccountIds.Contains(sub.Id)) return Fail("Exist");
					home.SubAccountIds.Add(sub.Id);
					return Ok();
				}

				case "DeletedSubAccount":
				{
					if ((err = FindHome(c, S(o, "HouseDistributedMark"), out home)) != null) return err;
					if (c.SharedHomeId != null) return Fail("BeRestrict");
					var subId = S(o, "SubAccount");
					var sub = store.AccountById(subId) ?? store.AccountByName(subId);
					if (sub == null || !home.SubAccountIds.Remove(sub.Id)) return Fail("NoExist");
					store.Data.SharedTokens.RemoveAll(t => t.HomeId == home.Id && t.MemberId == sub.Id);
					return Ok();
				}

				case "GetSharedHomeApiControl":
				{
					home = store.Data.Homes.Find(h => h.Id == S(o, "SharedHid"));
					if (home == null) return Fail("NoRecord");
					if (home.OwnerId != S(o, "MainAccountId") || !home.SubAccountIds.Contains(me.Id)) return Fail("NoPermission");
					var t = store.Data.SharedTokens.Find(x => x.HomeId == home.Id && x.MemberId == me.Id);
					if (t == null)
					{
						t = new SharedTokenRec { Token = Store.NewId(), MemberId = me.Id, HomeId = home.Id };
						store.Data.SharedTokens.Add(t);
					}
					return Ok(new { RequestToken = t.Token, RequestBaseUrl = Host + ZigbeeBase });
				}

				case "GetSingleHomeGatewayPagger":
				{
					if ((err = FindHome(c, S(dto, "HomeId"), out home)) != null) return err;
					var all = new List<object>();
					var g = store.Gateway(home.Mac, false);
					if (g != null) all.Add(new { GatewayUniqueId = g.Mac, g.MacMark, g.AesKey, MqttOnlineStatus = broker.IsOnline(g.MacMark), ExtensionPara = g.IsNewBuspro });
					return Ok(new { PageData = Page(all, dto["PageSetting"] as JObject), TotalCount = all.Count });
				}

				case "GetBusRemoteSwitchInfo":
				{
					if ((err = FindHome(c, S(o, "HomeId"), out home)) != null) return err;
					var g = store.Gateway(home.Mac, false);
					return Ok(new { SubnetID = g?.SubnetID ?? 0, DeviceID = g?.DeviceID ?? 0, Mac = g?.Mac ?? "" });
				}

				case "GetConnMqttInfo":
				case "ShareMemberConnMqttInfo":
				{
					IEnumerable<HomeRec> homes;
					if (method == "ShareMemberConnMqttInfo")
					{
						home = store.Data.Homes.Find(h => h.Id == S(o, "HomeId"));
						if (home == null) return Fail("NoRecord");
						if (!CanSee(me, home) || home.OwnerId != (S(o, "MainUserDistributedMark") ?? home.OwnerId)) return Fail("HomeIdAndTokenNoConsistent");
						homes = new[] { home };
					}
					else
					{
						homes = store.Data.Homes.Where(h => CanSee(me, h));
					}
					var gws = homes.Where(h => h.Mac != "").Select(h => new { h, g = store.Gateway(h.Mac, true) }).GroupBy(x => x.g.Mac).Select(x => x.First())
						.Select(x => new
						{
							mac = x.g.Mac,
							macMark = x.g.MacMark,
							isValid = broker.IsOnline(x.g.MacMark) ? "1" : "0",
							aesKey = x.g.AesKey,
							isNewBusproGateway = x.g.IsNewBuspro,
							groupName = x.h.Name,
							projectName = x.h.Name,
							userName = store.AccountById(x.h.OwnerId)?.Account,
							clientId = "gw-" + x.g.MacMark,
							md5_mac_string = Store.Md5(x.g.Mac).ToLowerInvariant()
						}).ToList();
					return Ok(new
					{
						connEmqDomainPort = "tcp://127.0.0.1:" + broker.Port,
						connEmqClientId = "app-" + me.Id + "-" + (S(o, "PlatformStr") ?? ""),
						connEmqUserName = me.Id,
						connEmqPwd = me.MqttPwd,
						AccountAllGateways = gws
					});
				}

				case "GetDeviceList":
				case "GetSceneList":
				{
					if (!AlexaMac(me, S(o, "MAC"))) return Fail("NoRecord");
					var list = method == "GetDeviceList" ? store.Data.AlexaDevices : store.Data.AlexaScenes;
					return Ok(list.Where(x => (string)x["MAC"] == S(o, "MAC") && (string)x["UserID"] == me.Id).ToList());
				}

				case "AddDevice":
				case "AddScene":
				{
					// Devices come as a list, a scene alone; each gets an Id (a scene keeps the app's scene id when it has one).
					var added = method == "AddDevice" ? JToken.Parse(Encoding.UTF8.GetString(body)) as JArray : new JArray(o);
					if (added == null || added.Count == 0 || added.Any(x => !AlexaMac(me, S(x as JObject, "MAC")))) return Fail("NoRecord");
					var list = method == "AddDevice" ? store.Data.AlexaDevices : store.Data.AlexaScenes;
					foreach (JObject x in added)
					{
						if (string.IsNullOrEmpty(S(x, "Id")) || list.Exists(y => (string)y["Id"] == S(x, "Id"))) x["Id"] = Store.NewId();
						x["UserID"] = me.Id;
						x["CreatedOnUtc"] = DateTime.UtcNow;
						list.Add(x);
					}
					return Ok();
				}

				case "EditDevice":
				case "EditScene":
				{
					var list = method == "EditDevice" ? store.Data.AlexaDevices : store.Data.AlexaScenes;
					var x = list.Find(y => (string)y["Id"] == S(o, "Id") && (string)y["UserID"] == me.Id);
					if (x == null) return Fail("NoRecord");
					foreach (var p in o.Properties())
						if (p.Name != "Id" && p.Name != "UserID" && p.Name != "CreatedOnUtc") x[p.Name] = p.Value;
					return Ok();
				}

				case "DeleteDevice":
				case "DeleteScene":
				{
					var ids = method == "DeleteDevice" ? (o["Ids"] as JArray ?? new JArray()).Select(t => t.ToString()).ToList() : new List<string> { S(o, "Id") };
					var list = method == "DeleteDevice" ? store.Data.AlexaDevices : store.Data.AlexaScenes;
					return list.RemoveAll(y => ids.Contains((string)y["Id"]) && (string)y["UserID"] == me.Id) > 0 ? Ok() : Fail("NoRecord");
				}

				case "GetAllRegionEmqServerList":
					return Ok(store.Data.EmqServers.Select(s => new { s.Id, s.Name, s.EmqDomainOrIp, IsCurrentSelect = s.Id == me.EmqServerId }).ToList());

				case "ConfirmSelectEmqRegion":
				{
					var s = store.Data.EmqServers.Find(x => x.Id == S(o, "EmqServerId"));
					if (s == null) return Fail("NoRecord");
					me.EmqServerId = s.Id;
					return Ok();
				}

				case "AppVersionTesting":
				{
					var info = AppInfo();
					return Ok(new
					{
						IsNeedForceUpdate = info.Type == 2,
						UpdateType = info.Type,
						NewVersion = info.Version,
						ReasonStr = info.Reason,
						ReasonStr_En = info.Reason,
						AndroidUrl = Host + "/AppDownload/apk/app.apk",
						AndroidUrl_En = Host + "/AppDownload/apk/app.apk",
						IosUrl = ""
					});
				}

				case "GetHomeDataBackupPagger":
				{
					if ((err = FindHome(c, S(o, "HomeId"), out home)) != null) return err;
					var list = store.Data.Backups.Where(b => b.HomeId == home.Id).OrderBy(b => b.CreatedUtc).Select(b => new { b.Id, BackupName = b.Name, CreatedOnUtc = b.CreatedUtc }).ToList();
					return Ok(new { PageData = list, TotalCount = list.Count });
				}

				case "AddHomeAppGatewayName":
				{
					if ((err = FindHome(c, S(o, "HomeId"), out home)) != null) return err;
					var name = (S(o, "BackupName") ?? "").Trim();
					if (name == "") return Fail("ParameterOrEmpty");
					if (store.Data.Backups.Exists(b => b.HomeId == home.Id && b.Name == name)) return Fail("Exist");
					var b = new BackupRec { Id = Store.NewId(), HomeId = home.Id, Name = name, CreatedUtc = DateTime.UtcNow };
					store.Data.Backups.Add(b);
					return Ok(new { BackupClassId = b.Id });
				}

				case "DelHomeAppGatewayName":
				case "UploadHomeAppGatewaySubFiles":
				case "UploadHomeAppGatewaySingleSubFile":
				case "GetHomeDataBackupUploadListPagger":
				case "DownloadSomeDataBackup":
				{
					bool raw = method == "DownloadSomeDataBackup";
					if ((err = FindHome(c, S(o, "HomeId"), out home)) != null) return raw ? new Reply { RawType = "application/octet-stream" } : err;
					var b = store.Data.Backups.Find(x => x.Id == S(o, "BackupClassId"));
					if (b == null || b.HomeId != home.Id)
					{
						return raw ? new Reply { RawType = "application/octet-stream" } : Fail(b == null ? "NoRecord" : "BackupClassIdNoIsYou");
					}
					var dir = store.BackupDir(b.Id);
					switch (method)
					{
						case "DelHomeAppGatewayName":
							DeleteBackup(b);
							return Ok();
						case "UploadHomeAppGatewaySubFiles":
							foreach (var f in (o["UploadSubFileLists"] as JArray) ?? new JArray())
							{
								var fo = (JObject)f;
								var fname = SafeName(S(fo, "BackupFileName"));
								if (fname == null) return Fail("ParameterOrEmpty");
								var content = fo["BackupFileContent"];
								var bytes = content == null || content.Type == JTokenType.Null ? new byte[0] : Convert.FromBase64String(content.ToString());
								SaveFile(b, dir, fname, bytes);
							}
							return Ok();
						case "UploadHomeAppGatewaySingleSubFile":
						{
							var fname = SafeName(S(o, "FileName"));
							if (fname == null) return Fail("ParameterOrEmpty");
							SaveFile(b, dir, fname, body);
							return Ok();
						}
						case "GetHomeDataBackupUploadListPagger":
						{
							var all = b.Files.Select(f => (object)new { BackupFileName = f }).ToList();
							return Ok(new { PageData = Page(all, o["PageSetting"] as JObject), TotalCount = all.Count });
						}
						default:
						{
							var fname = SafeName(S(o, "BackupFileName"));
							var path = fname == null ? null : Path.Combine(dir, fname);
							return new Reply { RawType = "application/octet-stream", Raw = path != null && b.Files.Contains(fname) && File.Exists(path) ? File.ReadAllBytes(path) : null };
						}
					}
				}
			}
			return Fail("NoMethod");
		}

		/// <summary>A gateway belongs to one account: another account's home on it gives GatewayYesBind with that account.</summary>
		Reply MacFree(string mac, HomeRec self)
		{
			if (mac == "") return null;
			var other = store.Data.Homes.Find(h => h.Mac == mac && h != self && (self == null || h.OwnerId != self.OwnerId));
			if (other == null) return null;
			return new Reply { State = "GatewayYesBind", Data = new { Account = store.AccountById(other.OwnerId)?.Account, HomeId = other.Id } };
		}

		static List<object> Page(List<object> all, JObject setting)
		{
			int page = Math.Max(1, I(setting, "Page")), size = I(setting, "PageSize");
			if (size <= 0) return all;
			return all.Skip((page - 1) * size).Take(size).ToList();
		}

		static string SafeName(string name)
		{
			name = Path.GetFileName(name ?? "");
			return name == "" || name == "." || name == ".." ? null : name;
		}

		void SaveFile(BackupRec b, string dir, string name, byte[] bytes)
		{
			File.WriteAllBytes(Path.Combine(dir, name), bytes);
			if (!b.Files.Contains(name)) b.Files.Add(name);
		}

		void DeleteBackup(BackupRec b)
		{
			store.Data.Backups.Remove(b);
			var dir = Path.Combine(store.Dir, "backups", b.Id);
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}

		class AppInfoRec
		{
			public string Version;
			public int Type;
			public string Reason;
		}

		/// <summary>The published app version: AppDownload/apk/app.json (UpdateAppInfo of the app, plus an optional Reason).</summary>
		AppInfoRec AppInfo()
		{
			var f = Path.Combine(store.Dir, "AppDownload", "apk", "app.json");
			var j = File.Exists(f) ? JObject.Parse(File.ReadAllText(f)) : new JObject();
			int type = 0;
			var t = j["UpdateVersionType_Android"];
			if (t != null && t.Type == JTokenType.Integer) type = (int)t;
			else if (t != null) type = Math.Max(0, Array.IndexOf(new[] { "None", "Option", "Force" }, t.ToString()));
			return new AppInfoRec { Version = S(j, "CodeIDString") ?? "", Type = type, Reason = S(j, "Reason") ?? "" };
		}
		#endregion
	}
}
