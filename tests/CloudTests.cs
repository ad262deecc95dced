using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Formatter;
using Newtonsoft.Json;
using ON;
using Shared;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone;
using Xunit;

namespace Tests
{
	/// <summary>Starts the cloud stand-in (stubs/CloudServer) in this process on free loopback ports and
	/// points the app's cloud hosts at it.</summary>
	public class CloudFixture : IDisposable
	{
		public CloudServer.CloudHost Host;
		public string Base;
		public string DataDir;

		public CloudFixture() : this(FreePort())
		{
		}

		/// <summary>The cloud on the given HTTP port (the broker on a free one).</summary>
		protected CloudFixture(int port)
		{
			DataDir = Path.Combine(Path.GetTempPath(), "cloudtests_" + Guid.NewGuid().ToString("N"));
			int mqttPort = FreePort();
			Host = CloudServer.CloudHost.StartAsync(port, mqttPort, DataDir).GetAwaiter().GetResult();
			Base = "http://127.0.0.1:" + port;
			MainPage.RequestHttpsHost = Base + "/api/";
			MainPage.RequestHttpsHostZigbee = Base + "/ProposedProductionApi";
		}

		static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int p = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return p;
		}

		public virtual void Dispose()
		{
			Host.StopAsync().GetAwaiter().GetResult();
			try { Directory.Delete(DataDir, true); } catch { }
		}
	}

	[CollectionDefinition("Cloud", DisableParallelization = true)]
	public class CloudCollection : ICollectionFixture<CloudFixture> { }

	[Collection("Cloud")]
	public class CloudTests
	{
		readonly CloudFixture f;

		public CloudTests(CloudFixture f)
		{
			this.f = f;
			MainPage.RequestHttpsHost = f.Base + "/api/";
			MainPage.RequestHttpsHostZigbee = f.Base + "/ProposedProductionApi";
			MainPage.LoginUser = null;
		}

		static string J(object o) { return JsonConvert.SerializeObject(o); }

		static string NewMail() { return "u" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com"; }

		static ResponsePack Login(string account, string password)
		{
			return MainPage.RequestHttps("Login", J(new LoginObj { Account = account, Password = Utlis.MD5Encrypt(password), Company = MainPage.SoftSmsType }), false, false);
		}

		/// <summary>Registers an e-mail account and signs in as AccountLogin does (LoginUser from UserLoginRes).</summary>
		static UserInfo SignInAndLogin(string account, string password)
		{
			Assert.Equal("SUCCESS", MainPage.RequestHttps("SignIn", J(new SignInObj { Account = account, Password = password, Language = "English" }), false, false).StateCode);
			var r = Login(account, password);
			Assert.Equal("SUCCESS", r.StateCode);
			var res = JsonConvert.DeserializeObject<UserLoginRes>(r.ResponseData.ToString());
			MainPage.LoginUser = new UserInfo { ID = res.UserId, MasterID = res.MainUserId, AccountType = res.UserType, AccountString = account, Password = Utlis.MD5Encrypt(password), LastTime = DateTime.Now, EmqServerId = res.EmqServerId };
			return MainPage.LoginUser;
		}

		static string AddHome(string name, string mac)
		{
			var r = MainPage.RequestHttpsNew(API.AddHomeAndBindMac, J(new AddHomeAndBindMacObj { HomeName = name, Mac = mac, LoginAccessToken = MainPage.LoginUser.LoginTokenString }));
			Assert.Equal("SUCCESS", r.StateCode.ToUpper());
			return JsonConvert.DeserializeObject<EditHomeMacORes>(r.ResponseData.ToString()).HomeId;
		}

		static List<RegionInfoRes> Homes()
		{
			var r = MainPage.RequestHttpsNew(API.GetHomePager, J(new GetHomePagerObj { ReqDto = { LoginAccessToken = MainPage.LoginUser.LoginTokenString } }));
			Assert.Equal("SUCCESS", r.StateCode.ToUpper());
			return JsonConvert.DeserializeObject<ResidenceRes>(r.ResponseData.ToString()).PageData;
		}

		static string NewMac() { return Guid.NewGuid().ToString("N").Substring(0, 16).ToUpper(); }

		/// <summary>What the bus gateway stand-in tells the cloud about itself.</summary>
		string RegisterGateway(string mac, int subnet, int device)
		{
			using (var wc = new WebClient())
			{
				return Encoding.UTF8.GetString(wc.UploadData(f.Base + "/api/RegisterGateway", Encoding.UTF8.GetBytes(J(new { Mac = mac, SubnetID = subnet, DeviceID = device }))));
			}
		}

		void GatewayReport(string method, object body)
		{
			using (var wc = new WebClient())
			{
				wc.UploadData(f.Base + "/api/" + method, Encoding.UTF8.GetBytes(J(body)));
			}
		}

		[Fact] // job 1
		public void Login_WrongPasswordIsRefused_RightOneGivesUserAndHomes()
		{
			var mail = NewMail();
			Assert.Equal("SUCCESS", MainPage.RequestHttps("SignIn", J(new SignInObj { Account = mail, Password = "pw1", Language = "English" }), false, false).StateCode);
			var bad = Login(mail, "nope");
			Assert.NotEqual("SUCCESS", bad.StateCode);
			Assert.False(string.IsNullOrEmpty(bad.ErrorInfo));
			Assert.Equal("SUCCESS", MainPage.RequestHttps("Connection", "", true, false).StateCode);
			SignInAndLoginExisting(mail, "pw1");
			Assert.Equal("SUCCESS", MainPage.RequestHttps("AddRegID", J(new AddRegIDObj { RegID = "reg-" + mail, Alias = "phone", Account = mail, UserMode = 0 }), true, false).StateCode);
			Assert.Empty(Homes());
		}

		static void SignInAndLoginExisting(string account, string password)
		{
			var r = Login(account, password);
			Assert.Equal("SUCCESS", r.StateCode);
			var res = JsonConvert.DeserializeObject<UserLoginRes>(r.ResponseData.ToString());
			Assert.False(string.IsNullOrEmpty(res.UserId));
			MainPage.LoginUser = new UserInfo { ID = res.UserId, AccountString = account, Password = Utlis.MD5Encrypt(password), LastTime = DateTime.Now };
		}

		[Fact] // job 2
		public void SignOut_UnregistersThePushId()
		{
			var mail = NewMail();
			SignInAndLogin(mail, "pw");
			Assert.Equal("SUCCESS", MainPage.RequestHttps("AddRegID", J(new AddRegIDObj { RegID = "r2" + mail, Account = mail }), true, false).StateCode);
			Assert.Equal("SUCCESS", MainPage.RequestHttps("GetMsgList", J(new { tokenID = "r2" + mail }), true, false).StateCode);
			Assert.Equal("SUCCESS", MainPage.RequestHttps("SignOut", J(new RegIDObj { RegID = "r2" + mail }), true, false).StateCode);
			Assert.NotEqual("SUCCESS", MainPage.RequestHttps("GetMsgList", J(new { tokenID = "r2" + mail }), true, false).StateCode);
		}

		[Fact] // job 3
		public void RegisterByPhone_NeedsTheSmsCode()
		{
			var phone = "139" + new Random().Next(10000000, 99999999);
			Assert.Equal("SUCCESS", MainPage.RequestHttps("IsExistingAccount", J(new IsExistingAccountObj { Account = phone }), false, false).StateCode);
			Assert.NotEqual("SUCCESS", MainPage.RequestHttps("SignIn", J(new SignInObj { Account = phone, Password = "pw" }), false, false).StateCode);
			Assert.Equal("SUCCESS", MainPage.RequestHttps("SignPhone", J(new SignPhoneObj { Phone = phone }), false, false).StateCode);
			var code = f.Host.Store.D.Sms[phone].Code; // the code the server prints as the SMS
			Assert.NotEqual("SUCCESS", MainPage.RequestHttps("ValidateSmsCode", J(new ValidateSmsCodeObj { Phone = phone, Code = code + "9" }), false, false).StateCode);
			Assert.Equal("SUCCESS", MainPage.RequestHttps("ValidateSmsCode", J(new ValidateSmsCodeObj { Phone = phone, Code = code }), false, false).StateCode);
			Assert.Equal("SUCCESS", MainPage.RequestHttps("SignIn", J(new SignInObj { Account = phone, Password = "pw" }), false, false).StateCode);
			Assert.NotEqual("SUCCESS", MainPage.RequestHttps("IsExistingAccount", J(new IsExistingAccountObj { Account = phone }), false, false).StateCode);
			Assert.Equal("SUCCESS", Login(phone, "pw").StateCode);
		}

		[Fact] // job 4
		public void ForgotPassword_ByPhoneSetsTheNewPassword()
		{
			var phone = "137" + new Random().Next(10000000, 99999999);
			MainPage.RequestHttps("SignPhone", J(new SignPhoneObj { Phone = phone }), false, false);
			MainPage.RequestHttps("ValidateSmsCode", J(new ValidateSmsCodeObj { Phone = phone, Code = f.Host.Store.D.Sms[phone].Code }), false, false);
			Assert.Equal("SUCCESS", MainPage.RequestHttps("SignIn", J(new SignInObj { Account = phone, Password = "old" }), false, false).StateCode);
			Assert.NotEqual("SUCCESS", MainPage.RequestHttps("ForgetPasswordAction", J(new ForgetPasswordActionObj { Account = phone, Password = "new" }), true, false).StateCode);
			Assert.Equal("SUCCESS", MainPage.RequestHttps("SignPhone", J(new SignPhoneObj { Phone = phone }), true, false).StateCode);
			Assert.Equal("SUCCESS", MainPage.RequestHttps("ValidateSmsCode", J(new ValidateSmsCodeObj { Phone = phone, Code = f.Host.Store.D.Sms[phone].Code }), true, false).StateCode);
			Assert.Equal("SUCCESS", MainPage.RequestHttps("ForgetPasswordAction", J(new ForgetPasswordActionObj { Account = phone, Password = "new" }), true, false).StateCode);
			Assert.NotEqual("SUCCESS", Login(phone, "old").StateCode);
			Assert.Equal("SUCCESS", Login(phone, "new").StateCode);
			Assert.Equal("SUCCESS", MainPage.RequestHttps("ForgetPassword", J(new ForgetPasswordObj { Account = phone }), true, false).StateCode);
			Assert.NotEqual("SUCCESS", Login(phone, "new").StateCode);
		}

		[Fact] // job 5
		public void ChangePassword_ChecksTheOldOne()
		{
			var mail = NewMail();
			SignInAndLogin(mail, "a1");
			Assert.Equal("OldPwdNoYes", MainPage.RequestHttps("UpdatePassword", J(new UpdatePasswordObj { OldPassword = "zz", Password = "b2" }), true, false).StateCode);
			Assert.Equal("SUCCESS", MainPage.RequestHttps("UpdatePassword", J(new UpdatePasswordObj { OldPassword = "a1", Password = "b2" }), true, false).StateCode);
			Assert.NotEqual("SUCCESS", Login(mail, "a1").StateCode);
			Assert.Equal("SUCCESS", Login(mail, "b2").StateCode);
		}

		[Fact] // job 6
		public void Region_ListAndConfirm()
		{
			var u = SignInAndLogin(NewMail(), "pw");
			var r = MainPage.RequestHttpsNew(API.GetAllRegionEmqServerList, J(new BaseRequestObj { LoginAccessToken = u.LoginTokenString }));
			var list = JsonConvert.DeserializeObject<List<EmqServerInfoRes>>(r.ResponseData.ToString());
			Assert.Contains(list, s => s.IsCurrentSelect && s.Id == u.EmqServerId);
			Assert.Equal("NoRecord", MainPage.RequestHttpsNew(API.ConfirmSelectEmqRegion, J(new ConfirmSelectEmqRegionRequestObj { LoginAccessToken = u.LoginTokenString, EmqServerId = "none" }), "", 60).StateCode);
			Assert.Equal("SUCCESS", MainPage.RequestHttpsNew(API.ConfirmSelectEmqRegion, J(new ConfirmSelectEmqRegionRequestObj { LoginAccessToken = u.LoginTokenString, EmqServerId = list[0].Id }), "", 60).StateCode.ToUpper());
		}

		[Fact] // job 8
		public void Homes_AddRenameRebindDelete()
		{
			var u = SignInAndLogin(NewMail(), "pw");
			var mac = NewMac();
			var id = AddHome("Flat", mac);
			Assert.Equal("SUCCESS", MainPage.RequestHttpsNew(API.EditHome, J(new EditHomeObj { HomeId = id, Name = "Villa", LoginAccessToken = u.LoginTokenString })).StateCode.ToUpper());
			var home = Homes().Single();
			Assert.Equal("Villa", home.Name);
			Assert.Equal(mac, home.HomeGateways[0].GatewayUniqueId);
			var mac2 = NewMac();
			Assert.Equal("SUCCESS", MainPage.RequestHttpsNew(API.EditHomeMac, J(new EditHomeMacObj { HomeId = id, Mac = mac2, LoginAccessToken = u.LoginTokenString })).StateCode.ToUpper());
			Assert.Equal(mac2, Homes().Single().MAC);
			var owner = u.AccountString;
			var other = SignInAndLogin(NewMail(), "pw");
			var taken = MainPage.RequestHttpsNew(API.AddHomeAndBindMac, J(new AddHomeAndBindMacObj { HomeName = "Mine", Mac = mac2, LoginAccessToken = other.LoginTokenString }));
			Assert.Equal("GatewayYesBind", taken.StateCode);
			Assert.Equal(owner, JsonConvert.DeserializeObject<EditHomeMacORes>(taken.ResponseData.ToString()).Account);
			MainPage.LoginUser = u;
			Assert.Equal("SUCCESS", MainPage.RequestHttpsNew(API.DelHome, J(new DelHomeObj { HomeId = id, LoginAccessToken = u.LoginTokenString })).StateCode.ToUpper());
			Assert.Empty(Homes());
		}

		[Fact] // job 9
		public void SubAccounts_BindListRemove()
		{
			var memberMail = NewMail();
			SignInAndLogin(memberMail, "pw");
			var owner = SignInAndLogin(NewMail(), "pw");
			var id = AddHome("Shared", NewMac());
			Assert.Equal("AccountNoExists", MainPage.RequestHttpsNew(API.BindSubAccount, J(new BindSubAccountObj { HouseDistributedMark = id, SubAccount = "nobody@example.com" })).StateCode);
			Assert.Equal("SUCCESS", MainPage.RequestHttpsNew(API.BindSubAccount, J(new BindSubAccountObj { HouseDistributedMark = id, SubAccount = memberMail })).StateCode.ToUpper());
			var r = MainPage.RequestHttpsNew(API.GetSubAccountByDistributedMark, J(new GetSubAccountByDistributedMarkObj { DistributedMark = id }));
			var subs = JsonConvert.DeserializeObject<List<SubAccountNewRes>>(r.ResponseData.ToString());
			Assert.Equal(memberMail, subs.Single().Account);
			SignInAndLoginExisting(memberMail, "pw");
			var shared = Homes().Single();
			Assert.True(shared.IsOthreShare);
			Assert.Equal(owner.ID, shared.MainUserDistributedMark);
			MainPage.LoginUser = owner;
			Assert.Equal("SUCCESS", MainPage.RequestHttpsNew(API.DeletedSubAccount, J(new DeletedSubAccountObj { HouseDistributedMark = id, SubAccount = subs[0].SubAccountDistributedMark })).StateCode.ToUpper());
			SignInAndLoginExisting(memberMail, "pw");
			Assert.Empty(Homes());
		}

		[Fact] // job 10
		public void SharedHome_MemberGetsTheMasterToken()
		{
			var memberMail = NewMail();
			var member = SignInAndLogin(memberMail, "pw");
			var owner = SignInAndLogin(NewMail(), "pw");
			var id = AddHome("Shared", NewMac());
			MainPage.RequestHttpsNew(API.BindSubAccount, J(new BindSubAccountObj { HouseDistributedMark = id, SubAccount = memberMail }));
			MainPage.LoginUser = member;
			var q = new GetSingleHomeGatewayPaggerObj();
			q.ReqDto.LoginAccessToken = member.LoginTokenString;
			q.ReqDto.HomeId = id;
			q.ReqDto.PageSetting = new PageSettingObj { Page = 1, PageSize = 10 };
			Assert.Equal("HomeIdAndTokenNoConsistent", MainPage.RequestHttpsNew(API.GetSingleHomeGatewayPagger, J(q)).StateCode);
			var r = MainPage.RequestHttpsNew(API.GetSharedHomeApiControl, J(new GetSharedHomeApiControlObj { LoginAccessToken = member.LoginTokenString, MainAccountId = owner.ID, SharedHid = id }));
			var ctrl = JsonConvert.DeserializeObject<MemberAdministratorResult>(r.ResponseData.ToString());
			q.ReqDto.LoginAccessToken = ctrl.RequestToken;
			var g = MainPage.RequestHttpsNew(API.GetSingleHomeGatewayPagger, J(q), ctrl.RequestBaseUrl);
			Assert.Equal("SUCCESS", g.StateCode.ToUpper());
			Assert.Single(JsonConvert.DeserializeObject<GetGatewayResult>(g.ResponseData.ToString()).PageData);
		}

		[Fact] // job 23
		public void SensorHistory_AveragesWhatTheGatewayReported()
		{
			SignInAndLogin(NewMail(), "pw");
			var mac = NewMac();
			AddHome("Home", mac);
			foreach (var v in new[] { 20f, 24f })
			{
				GatewayReport("ReportSensorValue", new { MAC = mac, SubnetID = 1, DeviceID = 7, LoopID = 1, LargeType = 19, SmallType = 2, Value = v });
			}
			var r = MainPage.RequestHttps("GetSensorPushHistory", J(new SensorPushHistory { MAC = mac, SubnetID = 1, DeviceID = 7, LoopID = 1, LargeType = 19, SmallType = 2, QueryType = QueryType.NowDay }), true, false);
			var list = JsonConvert.DeserializeObject<List<SensorPushHistoryRes>>(r.ResponseData.ToString());
			Assert.Equal(22f, list.Single().TargetValue);
		}

		[Fact] // job 35
		public void Backup_UploadedFilesComeBackTheSame()
		{
			var u = SignInAndLogin(NewMail(), "pw");
			var home = AddHome("Home", NewMac());
			var add = MainPage.RequestHttpsNew(API.AddHomeAppGatewayName, J(new AddHomeAppGatewayNameObj { HomeId = home, BackupName = "b1", LoginAccessToken = u.LoginTokenString }));
			var bid = JsonConvert.DeserializeObject<AddBackupNameResult>(add.ResponseData.ToString()).BackupClassId;
			var small = Encoding.UTF8.GetBytes("[\"Room1\"]");
			var up = new UploadHomeAppGatewaySubFilesObj { HomeId = home, BackupClassId = bid, LoginAccessToken = u.LoginTokenString };
			up.UploadSubFileLists.Add(new FileInfoData { BackupFileName = "RoomList", BackupFileContent = small });
			Assert.Equal("SUCCESS", MainPage.RequestHttpsNew(API.UploadHomeAppGatewaySubFiles, J(up)).StateCode.ToUpper());
			var big = new byte[200000];
			new Random(1).NextBytes(big);
			var hdr = new UploadHomeAppGatewaySubFilesBigObj { HomeId = home, BackupClassId = bid, FileName = "Equipment_Big", LoginAccessToken = u.LoginTokenString };
			Assert.Equal("SUCCESS", MainPage.RequestHttpsNewBig(API.UploadHomeAppGatewaySingleSubFile, big, hdr).StateCode.ToUpper());
			var q = new GetHomeDataBackupUploadListPaggerObj { HomeId = home, BackupClassId = bid, LoginAccessToken = u.LoginTokenString, PageSetting = { Page = 1, PageSize = 999999 } };
			var names = JsonConvert.DeserializeObject<LoadBackInfoResult>(MainPage.RequestHttpsNew(API.GetHomeDataBackupUploadListPagger, J(q)).ResponseData.ToString()).PageData.Select(x => x.BackupFileName).ToList();
			Assert.Equal(new[] { "RoomList", "Equipment_Big" }, names);
			Assert.Equal(small, MainPage.RequestHttpsReturnByte(API.DownloadSomeDataBackup, J(new DownloadSomeDataBackupObj { HomeId = home, BackupClassId = bid, BackupFileName = "RoomList", LoginAccessToken = u.LoginTokenString })));
			Assert.Equal(big, MainPage.RequestHttpsReturnByte(API.DownloadSomeDataBackup, J(new DownloadSomeDataBackupObj { HomeId = home, BackupClassId = bid, BackupFileName = "Equipment_Big", LoginAccessToken = u.LoginTokenString })));
			Assert.Equal("SUCCESS", MainPage.RequestHttpsNew(API.DelHomeAppGatewayName, J(new DelHomeAppGatewayNameObj { HomeId = home, BackupClassId = bid, LoginAccessToken = u.LoginTokenString })).StateCode.ToUpper());
			var list = MainPage.RequestHttpsNew(API.GetHomeDataBackupPagger, J(new GetHomeDataBackupPaggerObj { HomeId = home, LoginAccessToken = u.LoginTokenString }));
			Assert.Empty(JsonConvert.DeserializeObject<GetBackupListResult>(list.ResponseData.ToString()).PageData);
		}

		[Fact] // job 36
		public async Task Remote_MqttInfoLetsTheAppIntoTheBroker()
		{
			var u = SignInAndLogin(NewMail(), "pw");
			var mac = NewMac();
			AddHome("Home", mac);
			var r = MainPage.RequestHttpsNew(API.GetConnMqttInfo, J(new GetConnMqttInfoObj { LoginAccessToken = u.LoginTokenString, PlatformStr = "ab", Mac = mac }));
			var info = JsonConvert.DeserializeObject<MqttInfo>(r.ResponseData.ToString());
			var gw = info.AccountAllGateways.Find(x => x.mac == mac);
			Assert.Equal(16, gw.aesKey.Length);
			// Parsed as MqttCommon.MQTTConnectAsync does.
			var host = info.connEmqDomainPort.Split(':')[1].Substring("//".Length);
			var port = int.Parse(info.connEmqDomainPort.Split(':')[2]);
			var factory = new MqttClientFactory();
			using (var bad = factory.CreateMqttClient())
			{
				var refused = false;
				try { refused = (await bad.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer(host, port).WithCredentials(info.connEmqUserName, "wrong").WithProtocolVersion(MqttProtocolVersion.V311).Build())).ResultCode != MqttClientConnectResultCode.Success; }
				catch { refused = true; }
				Assert.True(refused);
			}
			using (var client = factory.CreateMqttClient())
			{
				var answer = new TaskCompletionSource<string>();
				client.ApplicationMessageReceivedAsync += e => { answer.TrySetResult(e.ApplicationMessage.ConvertPayloadToString()); return Task.CompletedTask; };
				var c = await client.ConnectAsync(new MqttClientOptionsBuilder().WithClientId(info.connEmqClientId).WithTcpServer(host, port).WithCredentials(info.connEmqUserName, info.connEmqPwd).WithProtocolVersion(MqttProtocolVersion.V311).Build());
				Assert.Equal(MqttClientConnectResultCode.Success, c.ResultCode);
				await client.SubscribeAsync(new MqttClientSubscribeOptionsBuilder().WithTopicFilter("/BusGateWayToClient/" + gw.macMark + "/#").Build());
				await client.PublishAsync(new MqttApplicationMessageBuilder().WithTopic("/ClientToBusGateWay/" + gw.macMark + "/Common/CheckGateway").Build());
				Assert.Same(answer.Task, await Task.WhenAny(answer.Task, Task.Delay(5000)));
				Assert.Equal("NoOnline", JsonConvert.DeserializeObject<ResponsePack>(await answer.Task).StateCode);
			}
		}

		[Fact] // job 37
		public void Messages_ListedForThePhoneAndCleared()
		{
			var mail = NewMail();
			SignInAndLogin(mail, "pw");
			var mac = NewMac();
			AddHome("Home", mac);
			MainPage.RequestHttps("AddRegID", J(new AddRegIDObj { RegID = "m" + mail, Account = mail }), true, false);
			MainPage.RequestHttps("AddPushMessage", J(new PushMessageEntity { Mac = mac, SubnetID = 1, DeviceID = 2, SwitchNum = 11, DetailMessage = "Alarm" }), false, false, f.Base + "/api/");
			GatewayReport("TriggerPushMessage", new { Mac = mac, SubnetID = 1, DeviceID = 2, SwitchNum = 11 });
			var r = MainPage.RequestHttps("GetMsgList", J(new { tokenID = "m" + mail }), true, false);
			Assert.Equal("Alarm", JsonConvert.DeserializeObject<List<RemoteInfoMsg>>(r.ResponseData.ToString()).Single().Msg);
			MainPage.RequestHttps("ClearMessage", J(new RegIDObj { RegID = "m" + mail }), true, false);
			r = MainPage.RequestHttps("GetMsgList", J(new { tokenID = "m" + mail }), true, false);
			Assert.Empty(JsonConvert.DeserializeObject<List<RemoteInfoMsg>>(r.ResponseData.ToString()));
		}

		[Fact] // job 39
		public void BusRemoteSwitchInfo_GivesTheRegisteredGateway()
		{
			var u = SignInAndLogin(NewMail(), "pw");
			var mac = NewMac();
			var home = AddHome("Home", mac);
			RegisterGateway(mac, 1, 100);
			var r = MainPage.RequestHttpsNew(API.GetBusRemoteSwitchInfo, J(new BaseAccountCtrlObj { HomeId = home, LoginAccessToken = u.LoginTokenString }));
			var gw = JsonConvert.DeserializeObject<GetBusRemoteSwitchInfoRes>(r.ResponseData.ToString());
			Assert.Equal(1, gw.SubnetID);
			Assert.Equal(100, gw.DeviceID);
			Assert.Equal(mac, gw.Mac);
		}

		[Fact] // job 41
		public void Timers_ListEnableDelete()
		{
			SignInAndLogin(NewMail(), "pw");
			var home = AddHome("Home", NewMac());
			Assert.Equal("SUCCESS", MainPage.RequestHttps("AddTimer", J(new Timer { Guid = "t1" + home, TimerName = "Morning", RegionID = home, IsStart = true }), true, false).StateCode);
			var r = MainPage.RequestHttps("GetTimerList", J(new Timer { RegionID = home }), true, false);
			Assert.Equal("Morning", JsonConvert.DeserializeObject<List<Timer>>(r.ResponseData.ToString()).Single().TimerName);
			MainPage.RequestHttps("IsEnableTimer", J(new Timer { Guid = "t1" + home }), true, false);
			r = MainPage.RequestHttps("GetTimerList", J(new Timer { RegionID = home }), true, false);
			Assert.False(JsonConvert.DeserializeObject<List<Timer>>(r.ResponseData.ToString()).Single().IsStart);
			Assert.Equal("SUCCESS", MainPage.RequestHttps("DeleteTimer", J(new Timer { Guid = "t1" + home }), true, false).StateCode);
			r = MainPage.RequestHttps("GetTimerList", J(new Timer { RegionID = home }), true, false);
			Assert.Empty(JsonConvert.DeserializeObject<List<Timer>>(r.ResponseData.ToString()));
		}
	}
}
