/*
 * Keeps one remote MQTT connection to a cloud broker so the app can reach its home gateway while
 * CommonPage.IsRemote is set. A background thread started by the static constructor polls every
 * 200 ms. Each pass calls StartCloudMqtt, which fetches broker details over HTTPS (by account, or
 * through the home's gateway list for shared homes) and connects. It then calls SubscribeTopics,
 * which subscribes once the connection is up. Incoming messages are routed by topic: a squeeze
 * notice from another device forces a logout, and gateway info, offline and check topics update
 * IsGatewayOnline and the link status. Any other message is decrypted with the gateway's AES key
 * when one is set and handed to Packet.Manager. Outgoing traffic goes through MqttRemoteSend,
 * which picks the topic from an option number. The static flags are shared between the polling
 * thread, the MQTT event handlers and outside callers.
 */
using System;
using System.Buffers;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Formatter;
using MQTTnet.Packets;
using Newtonsoft.Json;
using ON;
using Shared;
using Shared.Securitys;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone;
using R = Shared.SimpleControl.R;

namespace SmartHome
{
    public static class MqttCommon
    {
        /// <summary>
        /// When true, connect and start-up errors are also shown as alerts on the main thread, not
        /// only written to the log.
        /// </summary>
        public static bool IfDEBUG = false;

        /// <summary>
        /// AES key for payloads published on Common/ON and for decrypting general gateway messages;
        /// an empty value means payloads go through unchanged. It is set only from
        /// CurRemoteMACInfo.aesKey, and only when the gateway is flagged isNewBusproGateway.
        /// </summary>
        private static string mqttEncryptKey = "";

        /// <summary>
        /// The full topic is "/BusGateWayToClient/" + user ID + this suffix. The client subscribes
        /// to it and also publishes its own PushSignStr to it, so every device signed in with the
        /// same account shares one squeeze topic.
        /// </summary>
        private static readonly string PushNotifySqueeze = "/Push/NotifySqueeze";

        /// <summary>
        /// Cached value filled on first use by GetRandomKey and sent as PlatformStr in both
        /// broker-info requests.
        /// </summary>
        private static string RandomKey = "";

        /// <summary>
        /// A new client replaces this instance at every connection attempt in StartCloudMqtt, so
        /// callers must read the field each time rather than keep a reference to an earlier client.
        /// </summary>
        public static IMqttClient RemoteMqttClient = new MqttClientFactory().CreateMqttClient();
        /// <summary>
        /// Marks this app instance. It is published on the squeeze topic after each connect and
        /// sent to the server as PublishPayloadJsonStr. A squeeze message equal to it is treated as
        /// this instance's own, and any other value means another device signed in.
        /// </summary>
        private static string PushSignStr = DateTime.Now.Ticks.ToString();

        /// <summary>
        /// Stops StartCloudMqtt from starting a second attempt while one runs; it is set before the
        /// attempt task starts and cleared in that task's finally.
        /// </summary>
        public static bool remoteMqttIsConnecting = false;

        /// <summary>
        /// Becomes true only when ConnectAsync returns Success, and is cleared by the disconnect
        /// helpers. SubscribeTopics, StartCloudMqtt and GetLocalPasswordFromRemote all branch on
        /// it.
        /// </summary>
        private static bool remoteIsConnected = false;

        /// <summary>
        /// Set once the broker grants QoS 0, so the polling loop subscribes only once per
        /// connection. Every disconnect path clears it, so the next connection subscribes again.
        /// </summary>
        private static bool isSubscribeSuccess = false;

        /// <summary>
        /// Holds the thread from the latest CheckGatewaysIfOnline call, so that call can abort the
        /// earlier thread before starting a new one.
        /// </summary>
        private static Thread CheckGatewaysThead;

        /// <summary>
        /// Counts consecutive attempts that ended without a connection. Attempts one to five raise
        /// it to 5 silently; the sixth makes it 6, which is over 5, so a failure tip is shown and
        /// the count restarts at 0. A successful connection also resets it.
        /// </summary>
        private static int ERRORCount = 0;

        private static string GetRandomKey()
        {
            // Created once and reused, so both HTTPS requests send the same two-character value
            // for the life of the process.
            if (string.IsNullOrEmpty(RandomKey))
            {
                RandomKey = Utlis.CreateRandomString(2);
            }
            return RandomKey;
        }

        /// <summary>
        /// Lets MQTTConnectAsync show its "starting connection" loading tip only once until the tip
        /// is re-armed by the Connected handler, InitState or DisConnectRemote.
        /// </summary>
        private static bool bNeedConnectTip = true;

        /// <summary>
        /// Same one-shot rule for the tip shown by ShowStartTip before broker info is fetched.
        /// </summary>
        private static bool bNeedStartTip = true;

        private static async Task DisConnectRemoteMqttClient(string s = "")
        {
            try
            {
                // Only acts while flagged connected. Both flags are cleared before DisconnectAsync
                // is awaited, so a call made again during the disconnect, for example from the
                // DisconnectedAsync handler, returns without acting.
                if (remoteIsConnected)
                {
                    remoteIsConnected = false;
                    isSubscribeSuccess = false;
                    Utlis.WriteLine("Remote主动断开_" + s);
                    await RemoteMqttClient.DisconnectAsync();
                    // The cloud-unlinked status is shown only in remote mode and only when the
                    // internet status is not zero.
                    if (CommonPage.IsRemote && UserConfig.Instance.internetStatus != 0)
                    {
                        Utlis.ShowAppLinkStatus(AppLinkStatus.CloudUnlink);
                    }
                }
            }
            catch (Exception e)
            {
                Utlis.WriteLine("Remote断开通讯连接出异常:" + e.Message);
            }
        }

        /// <summary>
        /// Unlike DisConnectRemoteMqttClient, clears both flags and disconnects whatever the
        /// current state, and leaves the link status alone.
        /// </summary>
        private static async Task DisConnectRemoteMqttClientWhenStart(string s = "")
        {
            try
            {
                remoteIsConnected = false;
                isSubscribeSuccess = false;
                Utlis.WriteLine("RemoteStart主动断开_" + s);
                await RemoteMqttClient.DisconnectAsync();
            }
            catch (Exception e)
            {
                Utlis.WriteLine("RemoteStart断开通讯连接出异常:" + e.Message);
            }
        }

        public static async Task DisConnectRemote(string s = "", bool reset = true)
        {
            // With reset true, both loading tips are re-armed and the stored broker info is marked
            // stale, so the next attempt fetches fresh info over HTTPS instead of reusing the
            // saved info.
            if (reset)
            {
                bNeedStartTip = true;
                bNeedConnectTip = true;
                MqttInfoConfig.Instance.IfGetMqttInfoSuccess = false;
            }
            await DisConnectRemoteMqttClient(s);
        }


        //初始化
        static MqttCommon()
        {
            // The first access to any member of this class starts the polling thread, so even
            // reading a field such as IsGatewayOnline begins connection attempts.
            InitMqtt();
        }

        private static void InitMqtt()
        {
            new Thread(async () =>
            {
                // Each pass first calls StartCloudMqtt, which returns at once while an attempt is
                // running or a connection is up. It then calls SubscribeTopics, which acts only
                // when connected and not yet subscribed. Exceptions are swallowed so the loop
                // keeps running.
                while (true)
                {
                    try
                    {
                        Thread.Sleep(200);
                        if (CommonPage.IsRemote)
                        {
                            // While the app is in the background, the pass is skipped, so no new
                            // connection is attempted until it comes back.
                            if (BusSocket.IsEnterBackground)
                            {
                                continue;
                            }
                            await StartCloudMqtt();
                            await SubscribeTopics();
                        }
                    }
                    catch
                    {
                    }
                }
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Resets the per-connection state (full status read, both tips, gateway marked offline)
        /// and starts an attempt without awaiting it.
        /// </summary>
        public static void InitState()
        {
            IfNeedReadAllDeviceStatus = true;
            bNeedStartTip = true;
            bNeedConnectTip = true;
            IsGatewayOnline = false;
            StartCloudMqtt();
        }

        //去订阅主题
        private static async Task SubscribeTopics()
        {
            if (remoteIsConnected && !isSubscribeSuccess)
            {
                try
                {
                    // The wildcard covers every topic under the current gateway's macMark,
                    // including NotifyBusGateWayInfoChange, NotifyGateWayOffline,
                    // Common/CheckGateway and plain gateway data. The second filter is the
                    // account-wide squeeze topic.
                    MqttTopicFilter topicFilter = new MqttTopicFilter
                    {
                        Topic = "/BusGateWayToClient/" + MqttInfoConfig.Instance.CurRemoteMACInfo.macMark + "/#",
                        QualityOfServiceLevel = MQTTnet.Protocol.MqttQualityOfServiceLevel.AtMostOnce,
                    };
                    MqttTopicFilter topicFilterSqueeze = new MqttTopicFilter()
                    {
                        Topic = "/BusGateWayToClient/" + MainPage.LoginUser.ID + PushNotifySqueeze,
                        QualityOfServiceLevel = MQTTnet.Protocol.MqttQualityOfServiceLevel.AtMostOnce,
                    };

                    Utlis.WriteLine("开始订阅！");
                    var mqttSubscribeResult = await RemoteMqttClient.SubscribeAsync(new MqttClientSubscribeOptionsBuilder().WithTopicFilter(topicFilter).WithTopicFilter(topicFilterSqueeze).Build());

                    // Only the first filter's result code is checked. When QoS 0 is granted, the
                    // client publishes a CheckGateway request, starts the ReadGateway probe and
                    // retries any pending local-key fetch.
                    if (mqttSubscribeResult.Items.First().ResultCode == MqttClientSubscribeResultCode.GrantedQoS0)
                    {
                        isSubscribeSuccess = true;
                        Utlis.WriteLine("订阅成功！");
                        MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.SubscriptionSuccessful), 3000);
                        // Option 3 ignores the byte array and publishes an empty CheckGateway
                        // request; the server's reply comes back on Common/CheckGateway and is
                        // handled by ReceiveCheckGateway.
                        MqttRemoteSend(new byte[1], 3);
                        CheckGatewaysIfOnline();
                        CheckIfNeedGetLocalPasswordFromRemote();
                    }
                }
                catch (Exception e)
                {
                    System.Console.WriteLine("订阅catch:" + e.Message);
                }
            }
        }

        //去开启MQTT
        public static async Task StartCloudMqtt()
        {
            // No attempt is made without internet (status 0), without a logged-in user, or while
            // an attempt is running or a connection already exists.
            if (UserConfig.Instance.internetStatus == 0)
            {
                return;
            }
            if (!MainPage.LoginUser.IsLogin)
            {
                return;
            }
            if (remoteMqttIsConnecting || remoteIsConnected)
            {
                return;
            }
            // Set before the task starts so the next 200 ms pass sees it and does not start a
            // second attempt.
            remoteMqttIsConnecting = true;
            // StartNew with an async lambda returns a Task<Task>, and awaiting it waits only until
            // the lambda reaches its first incomplete await. StartCloudMqtt can therefore return
            // while the attempt is still running; remoteMqttIsConnecting stays true until the
            // inner finally.
            await Task.Factory.StartNew(async () =>
            {
                try
                {
                    // A fresh client is created for each attempt, and each new client gets its
                    // handlers attached once.
                    RemoteMqttClient = new MqttClientFactory().CreateMqttClient();
                    {
                        // The topic strings are rebuilt from the current macMark for each message,
                        // so a gateway change applies without re-registering the handler. Control
                        // topics are checked first, and any other subscribed topic is treated as
                        // gateway data.
                        RemoteMqttClient.ApplicationMessageReceivedAsync += async e =>
                        {
                            try
                            {
                                string topic = e.ApplicationMessage.Topic;
                                if (topic == "/BusGateWayToClient/" + MainPage.LoginUser.ID + PushNotifySqueeze)
                                {
                                    ReceiveNotifySqueezeAsync(CommonPage.MyEncodingUTF8.GetString(e.ApplicationMessage.Payload));
                                }
                                else if (topic == "/BusGateWayToClient/" + MqttInfoConfig.Instance.CurRemoteMACInfo.macMark + "/NotifyBusGateWayInfoChange")
                                {
                                    ReceiveNotifyBusGateWayInfoChange();
                                }
                                else if (topic == "/BusGateWayToClient/" + MqttInfoConfig.Instance.CurRemoteMACInfo.macMark + "/NotifyGateWayOffline")
                                {
                                    ReceiveNotifyGateWayOffline();
                                }
                                else if (topic == "/BusGateWayToClient/" + MqttInfoConfig.Instance.CurRemoteMACInfo.macMark + "/Common/CheckGateway")
                                {
                                    ReceiveCheckGateway(CommonPage.MyEncodingUTF8.GetString(e.ApplicationMessage.Payload));
                                }
                                else
                                {
                                    // Any data message counts as proof that the gateway is
                                    // reachable.
                                    SetGatewayOnlineResetCheck();
                                    Packet pk = new Packet();
                                    // Payloads are decrypted only when a key is set, matching how
                                    // option 0 encrypts outgoing data. IsLocal false marks the
                                    // packet as coming from the cloud before Manager processes it.
                                    if (!string.IsNullOrEmpty(mqttEncryptKey))
                                    {
                                        pk.Bytes = EncryptionService.AesDecryptPayload(e.ApplicationMessage.Payload.ToArray(), mqttEncryptKey);

                                    }
                                    else
                                    {
                                        pk.Bytes = e.ApplicationMessage.Payload.ToArray();
                                    }

                                    pk.IsLocal = false;
                                    pk.Manager();
                                }
                            }
                            catch (Exception)
                            {
                            }
                        };
                    }

                    {
                        // Clears the subscription flag, then runs the disconnect helper, which
                        // clears remoteIsConnected and updates the link status so the polling loop
                        // starts a new attempt.
                        RemoteMqttClient.DisconnectedAsync += async e =>
                        {
                            Utlis.WriteLine("远程连接断开");
                            isSubscribeSuccess = false;
                            await DisConnectRemoteMqttClient("UseDisconnectedHandler");
                        };
                    }

                    {
                        // On connect, re-arms the one-time full device-status read and both tips.
                        // It then publishes PushSignStr on the squeeze topic, so other devices on
                        // the account receive a value that differs from their own and log out.
                        RemoteMqttClient.ConnectedAsync += async e =>
                        {
                            IfNeedReadAllDeviceStatus = true;
                            bNeedStartTip = true;
                            bNeedConnectTip = true;
                            Utlis.WriteLine("============>Mqtt远程连接成功");
                            SendPushSignOut();
                            if (CommonPage.IsRemote)
                            {
                                Utlis.ShowAppLinkStatus(AppLinkStatus.CloudLink);
                                MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.LinkSuccess), 3000);
                            }
                        };
                    }

                    // Saved broker info is reused when it is still marked good; otherwise it is
                    // fetched again over HTTPS.
                    if (MqttInfoConfig.Instance.IfGetMqttInfoSuccess)
                    {
                        await CheckMQTTConnectAsync();
                    }
                    else
                    {
                        await StartMQTTGetInfo();
                    }
                }
                catch (Exception ex)
                {
                    Utlis.WriteLine("error:" + ex.Message);
                    if (IfDEBUG)
                    {
                        MainPage.ShowAlertOnMainThread("error: " + ex.Message);
                    }
                }
                finally
                {
                    // Runs whether the attempt succeeded or threw. It clears the in-progress flag
                    // so the next polling pass can retry, and updates the failure counter.
                    remoteMqttIsConnecting = false;
                    if (remoteIsConnected)
                    {
                        MainPage.LoadingTipHide();
                        ERRORCount = 0;
                    }
                    else
                    {
                        ERRORCount++;
                        if (ERRORCount > 5)
                        {
                            ERRORCount = 0;
                            MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.RemoteFailure), 3000);
                            MainPage.LoadingTipHide();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Set false by an offline notice, a failed ReadGateway probe, or a CheckGateway reply that
        /// is not Success. Set true by a successful probe, a Success reply, or any gateway data
        /// message.
        /// </summary>
        public static bool IsGatewayOnline = true;

        private static void CheckGatewaysIfOnline()
        {
            // The probe needs GatewayCommon's subnet and device IDs, so nothing is checked until
            // that field is set.
            if (GatewayCommon == null)
            {
                return;
            }

            try
            {
                if (CheckGatewaysThead != null)
                {
                    // On runtimes where Thread.Abort throws PlatformNotSupportedException, the
                    // exception is caught and the earlier thread is left running while the new one
                    // starts.
                    try { CheckGatewaysThead.Abort(); } catch (System.PlatformNotSupportedException) { }
                }

                CheckGatewaysThead = new Thread(() =>
                {
                    // Sends ReadGateway with two random bytes and waits for a reply; a null result
                    // is treated as no answer from the gateway.
                    byte[] resRead = Control.ControlBytesSendHasReturn(Command.ReadGateway, GatewayCommon.SubnetID, GatewayCommon.DeviceID, new byte[]
                    {
                    (byte)new Random().Next(255),
                    (byte)new Random().Next(255)
                    });
                    // If remote mode was left during the wait, the result is ignored.
                    if (CommonPage.IsRemote)
                    {
                        if (resRead == null)
                        {
                            // On no reply, the gateway is marked offline and another CheckGateway
                            // request is published, so the server's own view arrives through
                            // ReceiveCheckGateway.
                            Application.RunOnMainThread(() =>
                            {
                                IsGatewayOnline = false;
                                Utlis.ShowAppLinkStatus(AppLinkStatus.CloudOffline);
                                MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.RemoteFailedGatewayOffline), 3000);
                                MqttRemoteSend(new byte[1], 3);
                            });
                        }
                        else
                        {
                            IsGatewayOnline = true;
                            Utlis.ShowAppLinkStatus(AppLinkStatus.CloudLink);
                            System.Console.WriteLine("ReadGateway success");
                            // The first successful probe after a connect triggers one full
                            // device-status read.
                            CheckIfNeedReadAllDeviceStatus();
                        }
                    }
                })
                { IsBackground = true };

                CheckGatewaysThead.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// One-shot flag. It is re-armed on each connect and by InitState, and consumed the first
        /// time the gateway is confirmed reachable, so ReadAllDeviceStatus runs once per
        /// connection.
        /// </summary>
        private static bool IfNeedReadAllDeviceStatus = true;

        private static void CheckIfNeedReadAllDeviceStatus()
        {
            if (IfNeedReadAllDeviceStatus)
            {
                Utlis.WriteLine("ReadAllDeviceStatus");
                IfNeedReadAllDeviceStatus = false;
                UserMiddle.ReadAllDeviceStatus();
            }
        }

        private static void ShowStartTip()
        {
            // The flag is consumed even outside remote mode, so in that case no tip appears until
            // it is re-armed.
            if (bNeedStartTip)
            {
                bNeedStartTip = false;
                if (CommonPage.IsRemote)
                {
                    MainPage.LoadingTipShow(Language.StringByID(R.MyInternationalizationString.GettingRemoteConnectionInfo));

                }
            }


        }

        private static async Task CheckMQTTConnectAsync()
        {
            try
            {
                // Saved info is reused only when it belongs to the gateway configured now; a
                // different MAC causes a fresh fetch. Any exception marks the saved info stale for
                // the next attempt.
                if (MqttInfoConfig.Instance.CurRemoteMACInfo != null && MqttInfoConfig.Instance.CurRemoteMACInfo.mac == UserConfig.Instance.GatewayMAC)
                {
                    await MQTTConnectAsync();
                }
                else
                {
                    await StartMQTTGetInfo();
                }
            }
            catch
            {
                MqttInfoConfig.Instance.IfGetMqttInfoSuccess = false;
            }
        }

        private static async Task StartMQTTGetInfo()
        {
            ShowStartTip();

            if (!CommonPage.IsRemote)
            {
                return;
            }

            // Homes that are not shared use the account-level GetConnMqttInfo request. Shared
            // homes go through the home's gateway list and ShareMemberConnMqttInfo.
            if (!UserConfig.Instance.CurrentRegion.IsOthreShare)
            {
                await GetMqttInfoAndMQTTConnectAsync();
            }
            else
            {
                await GetSingleHomeGatewayPaggerAndMQTTConnectAsync();
            }

        }

        /// <summary>
        /// Counts consecutive UnsupportedProtocolVersion failures. Once it passes 5, the broker
        /// info is marked stale so it is fetched again; a successful connect resets the count.
        /// </summary>
        private static int UnsupportedProtocolVersionCount = 0;

        /// <summary>
        /// Connect failures are sorted by exact equality with these two message texts; any other
        /// message takes the branch that marks the broker info stale.
        /// </summary>
        private static readonly string MqttCommunicationTimedOutException = "Exception of type 'MQTTnet.Exceptions.MqttCommunicationTimedOutException' was thrown.";

        private static readonly string UnsupportedProtocolVersion = "Connecting with MQTT server failed (UnsupportedProtocolVersion).";

        private static async Task MQTTConnectAsync()
        {
            // Needs remote mode, a current gateway and broker info; if any is missing, the info is
            // marked stale so the next attempt fetches it again.
            if (CommonPage.IsRemote && MqttInfoConfig.Instance.CurRemoteMACInfo != null && MqttInfoConfig.Instance.mMqttInfo != null)
            {
                if (bNeedConnectTip)
                {
                    bNeedConnectTip = false;
                    MainPage.LoadingTipShow(Language.StringByID(R.MyInternationalizationString.GetSuccessfullyStartConnecting));
                }

                try
                {
                    string clientId = MqttInfoConfig.Instance.mMqttInfo.connEmqClientId;
                    string host = MqttInfoConfig.Instance.mMqttInfo.connEmqDomainPort;
                    string userName = MqttInfoConfig.Instance.mMqttInfo.connEmqUserName;
                    string password = MqttInfoConfig.Instance.mMqttInfo.connEmqPwd;
                    MqttInfoConfig.Instance.CurRemoteMACInfo.clientId = clientId;
                    // The info is saved as good before connecting; the failure branches below set
                    // it back to false where a fresh fetch is wanted.
                    MqttInfoConfig.Instance.IfGetMqttInfoSuccess = true;
                    MqttInfoConfig.Instance.Save();
                    mqttEncryptKey = MqttInfoConfig.Instance.CurRemoteMACInfo.isNewBusproGateway ? MqttInfoConfig.Instance.CurRemoteMACInfo.aesKey : "";


                    var options = new MqttClientOptionsBuilder()
                       .WithClientId(clientId) //ClientId
                       .WithTcpServer(host.Split(':')[1].Substring("//".Length), int.Parse(host.Split(':')[2]))
                       .WithCredentials(userName, password)
                       .WithCleanSession(true)
                       .WithProtocolVersion(MqttProtocolVersion.V311)
                       .WithTimeout(new TimeSpan(0, 0, 5))
                       .Build();

                    // A new client is connected here. The helper acts only if the client is still
                    // flagged connected, and it clears the flags first.
                    await DisConnectRemoteMqttClient("StartRemoteMqtt");
                    if ((await RemoteMqttClient.ConnectAsync(options)).ResultCode == MqttClientConnectResultCode.Success)
                    {
                        // A successful connect re-arms the one-time send-failure disconnect and
                        // resets the protocol-version counter.
                        remoteIsConnected = true;
                        IsDisConnectingWithSendCatch = false;
                        UnsupportedProtocolVersionCount = 0;
                    }
                    else
                    {
                        MqttInfoConfig.Instance.IfGetMqttInfoSuccess = false;
                    }
                    options = null;
                }
                catch (Exception e)
                {
                    if (e.Message == UnsupportedProtocolVersion)
                    {
                        UnsupportedProtocolVersionCount++;
                        if (UnsupportedProtocolVersionCount > 5)
                        {
                            UnsupportedProtocolVersionCount = 0;
                            MqttInfoConfig.Instance.IfGetMqttInfoSuccess = false;
                        }
                        Console.WriteLine("Connect error UN: " + e.Message);
                    }
                    else
                    {
                        // A timeout keeps the saved broker info, so the next attempt tries the
                        // same broker again; other unknown errors force a fresh fetch.
                        if (e.Message == MqttCommunicationTimedOutException)
                        {
                            Console.WriteLine("Connect error TimedOut: " + e.Message);
                        }
                        else
                        {
                            MqttInfoConfig.Instance.IfGetMqttInfoSuccess = false;
                            Console.WriteLine("Connect error: " + e.Message);
                        }
                    }
                    if (IfDEBUG)
                    {
                        MainPage.ShowAlertOnMainThread("Connect error: " + e.Message);
                    }
                }
            }
            else
            {
                MqttInfoConfig.Instance.IfGetMqttInfoSuccess = false;
            }
        }

        private static void ReceiveNotifyBusGateWayInfoChange()
        {
            // A gateway info change counts as the gateway being online. In remote mode it shows a
            // tip and may trigger the full status read. The gateway list is then fetched without
            // reconnecting (bNeedConnect false), which only refreshes the AES key; that call is
            // not awaited.
            try
            {
                SetGatewayOnlineResetCheck();
                if (CommonPage.IsRemote)
                {
                    MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.GatewayLoginOnline), 3000);
                    CheckIfNeedReadAllDeviceStatus();
                }

                GetSingleHomeGatewayPaggerAndMQTTConnectAsync(false);
            }
            catch
            {

            }
        }

        private static void ReceiveNotifyGateWayOffline()
        {
            Utlis.WriteLine("============>Mqtt GateWayOffline");
            // Marks the gateway offline in any mode, but changes the visible status and shows a
            // tip only in remote mode.
            IsGatewayOnline = false;
            if (CommonPage.IsRemote)
            {
                Utlis.ShowAppLinkStatus(AppLinkStatus.CloudOffline);
                MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.GatewayOffline), 3000);
            }
        }


        private static void ReceiveNotifySqueezeAsync(string mMes)
        {
            // A value equal to this instance's own PushSignStr is its own announcement and is
            // ignored.
            if (mMes == PushSignStr)
            {
                return;
            }

            // Remote mode is left before the login check, so the polling loop stops connecting
            // even when no user is logged in.
            CommonPage.IsRemote = false;
            if (!MainPage.LoginUser.IsLogin)
            {
                return;
            }
            DisConnectRemoteMqttClient("挤下线");
            // Clears the saved last-login time to DateTime.MinValue and saves it, then clears the
            // room list before showing the login page and the "logged in on another device" alert
            // on the main thread.
            MainPage.LoginUser.LastTime = DateTime.MinValue;
            MainPage.LoginUser.SaveUserInfo();
            Room.Lists.Clear();

            Application.RunOnMainThread(() =>
            {
                Utlis.ShowAppLinkStatus(AppLinkStatus.WiFi);
                new AccountLogin(MainPage.LoginUser.AccountString, "").Show();
                SharedMethod.SharedMethod.CurPageLayout = null;

                MainPage.LoadingTipHide();
                MainPage.Loading.Hide();

                new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.LoggedOnOtherDevices), Language.StringByID(R.MyInternationalizationString.Close)).Show();
            });

            ForceUpdateUtlis.Current.SignOut();

            // The video logout runs only when AllVisionRegisterDevUserNameGuid is set.
            if (!string.IsNullOrEmpty(MainPage.LoginUser.AllVisionRegisterDevUserNameGuid))
            {
                com.calrabex.@global.Video.Logout();
            };
        }

        private static void ReceiveCheckGateway(string mMes)
        {
            if (!CommonPage.IsRemote)
            {
                return;
            }
            Utlis.WriteLine("ReceiveCheckGateway！");

            // For new-type gateways, any CheckGateway reply first counts as the gateway being
            // reachable, before the state code is read.
            if (MqttInfoConfig.Instance.CurRemoteMACInfo.isNewBusproGateway)
            {
                SetGatewayOnlineResetCheck();
            }

            // Malformed JSON throws here and is swallowed by the message handler's catch; a null
            // result is ignored.
            ResponsePack res = JsonConvert.DeserializeObject<ResponsePack>(mMes);
            if (res == null)
            {
                return;
            }
            // Three state codes mean the gateway is offline. NoRecord shows a MAC error tip.
            // Success marks it online. Any other code shows a link-lost tip and marks it offline.
            switch (res.StateCode)
            {
                case "RENVETOUdpDataForwardServerMqttClientNoOnLine":
                case "NoOnline":
                case "NetworkAnomaly":
                    IsGatewayOnline = false;
                    MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.RemoteFailedGatewayOffline), 3000);
                    Utlis.ShowAppLinkStatus(AppLinkStatus.CloudOffline);
                    break;

                case "NoRecord":
                    IsGatewayOnline = false;
                    MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.MACError), 3000);
                    Utlis.ShowAppLinkStatus(AppLinkStatus.CloudOffline);
                    break;

                case "Success":
                    SetGatewayOnlineResetCheck();
                    IsGatewayOnline = true;
                    break;

                default:
                    IsGatewayOnline = false;
                    MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.LinkLoser), 3000);
                    Utlis.ShowAppLinkStatus(AppLinkStatus.CloudOffline);
                    break;
            }
        }

        /// <summary>
        /// Set by GetLocalPasswordFromRemote and cleared only after a full key reply is stored. It
        /// is checked again after every successful subscription, so the fetch repeats until it
        /// succeeds.
        /// </summary>
        public static bool IfNeedGetPasswordKey = false;

        private static void SendPushSignOut()
        {
            // Called without awaiting; option 4 publishes the signature as plain UTF-8 on the
            // squeeze topic.
            MqttRemoteSend(CommonPage.MyEncodingUTF8.GetBytes(PushSignStr), 4);
        }

        public static async Task MqttRemoteSend(byte[] message, int optionType = 0)
        {
            try
            {
                string topic;
                // Option 0 sends gateway data on Common/ON, encrypted when a key is set. Option 4
                // sends a plain squeeze notice. Option 3 sends an empty CheckGateway request.
                // Options 1, 2 and any other value publish nothing.
                switch (optionType)
                {
                    case 0:
                        topic = "/ClientToBusGateWay/" + MqttInfoConfig.Instance.CurRemoteMACInfo.macMark + "/Common/ON";
                        if (!string.IsNullOrEmpty(mqttEncryptKey))
                        {
                            message = EncryptionService.AesEncryptPayload(message, mqttEncryptKey);
                        }
                        await RemoteMqttClient.PublishAsync(new MqttApplicationMessage()
                        {
                            Topic = topic,
                            PayloadSegment = message,
                            Retain = false,
                            QualityOfServiceLevel = MQTTnet.Protocol.MqttQualityOfServiceLevel.AtMostOnce
                        });
                        break;

                    case 1:
                        break;

                    case 2:
                        break;

                    case 4:
                        topic = "/BusGateWayToClient/" + MainPage.LoginUser.ID + PushNotifySqueeze;
                        await RemoteMqttClient.PublishAsync(new MqttApplicationMessage()
                        {
                            Topic = topic,
                            PayloadSegment = message,
                            Retain = false,
                            QualityOfServiceLevel = MQTTnet.Protocol.MqttQualityOfServiceLevel.AtMostOnce
                        });
                        break;

                    case 3:
                        topic = "/ClientToBusGateWay/" + MqttInfoConfig.Instance.CurRemoteMACInfo.macMark + "/Common/CheckGateway";
                        Utlis.WriteLine("CheckGateway");
                        await RemoteMqttClient.PublishAsync(new MqttApplicationMessage()
                        {
                            Topic = topic,
                            Retain = false,
                            QualityOfServiceLevel = MQTTnet.Protocol.MqttQualityOfServiceLevel.AtMostOnce
                        });
                        break;
                }
            }
            catch (Exception e)
            {
                // Any exception from building the topic or publishing disconnects the client once.
                // Further failures do nothing until a successful connect clears
                // IsDisConnectingWithSendCatch, so a burst of failed sends causes a single
                // disconnect.
                if (!IsDisConnectingWithSendCatch)
                {
                    IsDisConnectingWithSendCatch = true;
                    await DisConnectRemoteMqttClient("SendCatch");
                }
            }
        }

        /// <summary>
        /// Latch for the send-failure disconnect; it is set when that disconnect starts and cleared
        /// by a successful connect.
        /// </summary>
        private static bool IsDisConnectingWithSendCatch = false;

        private static void SetGatewayOnlineResetCheck()
        {
            // Only changes state on the offline-to-online transition, so a stream of data messages
            // does not refresh the link status each time.
            if (CommonPage.IsRemote)
            {
                if (!IsGatewayOnline)
                {
                    IsGatewayOnline = true;
                    Utlis.ShowAppLinkStatus(AppLinkStatus.CloudLink);
                }
            }
        }

        private static async Task GetMqttInfoAndMQTTConnectAsync()
        {
            // Sends the login token, the cached random key, this instance's signature and the
            // configured gateway MAC; the response data is read as MqttInfo.
            GetConnMqttInfoObj o = new GetConnMqttInfoObj
            {
                LoginAccessToken = MainPage.LoginUser.LoginTokenString,
                PlatformStr = GetRandomKey(),
                PublishPayloadJsonStr = PushSignStr,
                Mac = UserConfig.Instance.GatewayMAC
            };

            ResponsePackNew response = MainPage.RequestHttpsNew(API.GetConnMqttInfo, JsonConvert.SerializeObject(o));
            if (response != null && response.ResponseData != null)
            {
                try
                {
                    MqttInfo getGatewayResult = JsonConvert.DeserializeObject<MqttInfo>(response.ResponseData.ToString());
                    if (getGatewayResult != null)
                    {
                        MqttInfoConfig.Instance.mMqttInfo = getGatewayResult;
                        string host = getGatewayResult.connEmqDomainPort;
                        string clientId = getGatewayResult.connEmqClientId;
                        string userName = getGatewayResult.connEmqUserName;
                        string password = getGatewayResult.connEmqPwd;
                        if (getGatewayResult.AccountAllGateways != null && getGatewayResult.AccountAllGateways.Count > 0)
                        {
                            // The current gateway is the entry whose mac equals the configured
                            // MAC. If none matches, CurRemoteMACInfo becomes null and no
                            // connection is made; because the info is not marked good, the next
                            // attempt fetches it again.
                            MqttInfoConfig.Instance.CurRemoteMACInfo = getGatewayResult.AccountAllGateways.Find(obj => obj.mac == UserConfig.Instance.GatewayMAC);
                            if (MqttInfoConfig.Instance.CurRemoteMACInfo != null)
                            {
                                MqttInfoConfig.Instance.CurRemoteMACInfo.clientId = clientId;
                                await MQTTConnectAsync();

                            }
                        }
                    }
                }
                catch
                {

                }
            }
        }


        private static async Task GetSingleHomeGatewayPaggerAndMQTTConnectAsync(bool bNeedConnect = true)
        {

            // Asks for the first page of up to 10 gateways for the current home.
            GetSingleHomeGatewayPaggerObj o = new GetSingleHomeGatewayPaggerObj();
            o.ReqDto.LoginAccessToken = MainPage.LoginUser.LoginTokenString;
            o.ReqDto.HomeId = UserConfig.Instance.CurrentRegion.Id;
            o.ReqDto.PageSetting.Page = 1;
            o.ReqDto.PageSetting.PageSize = 10;

            string baseUrl = MainPage.RequestHttpsHostZigbee;
            // When IsOtherAccountCtrl is set, the request goes to the master account's base URL
            // with the master account's token.
            if (o.IsOtherAccountCtrl)
            {
                baseUrl = UserConfig.Instance.MasterAccountRequestBaseUrl;
                o.ReqDto.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
            }

            string jsonObj = JsonConvert.SerializeObject(o);

            ResponsePackNew responsePack = MainPage.RequestHttpsNew(API.GetSingleHomeGatewayPagger, jsonObj, baseUrl);

            // The state code is compared upper-cased, so any letter case of "success" is accepted.
            if (responsePack.StateCode.ToUpper() == "SUCCESS")
            {
                GetGatewayResult result = JsonConvert.DeserializeObject<GetGatewayResult>(responsePack.ResponseData.ToString());

                // With bNeedConnect true, the home's gateway list is stored, the first home
                // gateway is matched in the returned page, a fresh RemoteMACInfo is built from it,
                // broker info is requested and a connection is made. With false, only the AES key
                // is refreshed.
                if (bNeedConnect)
                {
                    UserConfig.Instance.SetNowHomeGateways(result.PageData);
                    if (UserConfig.Instance.CheckHomeGatewaysNotEmpty())
                    {
                        GatewayRes curGateway = result.PageData.Find(obj => obj.GatewayUniqueId == UserConfig.Instance.CurrentRegion.HomeGateways[0].GatewayUniqueId);
                        if (curGateway != null)
                        {
                            MqttInfoConfig.Instance.CurRemoteMACInfo = new RemoteMACInfo();
                            MqttInfoConfig.Instance.CurRemoteMACInfo.aesKey = curGateway.AesKey;
                            MqttInfoConfig.Instance.CurRemoteMACInfo.mac = curGateway.GatewayUniqueId;
                            MqttInfoConfig.Instance.CurRemoteMACInfo.macMark = curGateway.MacMark;
                            // MqttOnlineStatus is stored as the text "Valid" or "InValid".
                            MqttInfoConfig.Instance.CurRemoteMACInfo.isValid = curGateway.MqttOnlineStatus ? "Valid" : "InValid";
                            MqttInfoConfig.Instance.CurRemoteMACInfo.isNewBusproGateway = curGateway.ExtensionPara;

                            ShareMemberConnMqttInfoObj so = new ShareMemberConnMqttInfoObj();
                            so.LoginAccessToken = MainPage.LoginUser.LoginTokenString;
                            so.PlatformStr = GetRandomKey();
                            so.PublishPayloadJsonStr = PushSignStr;
                            so.MainUserDistributedMark = UserConfig.Instance.CurrentRegion.MainUserDistributedMark;
                            so.HomeId = UserConfig.Instance.CurrentRegion.Id;
                            // ExtensionPara sets both the new-type gateway flag above and the
                            // broker redirect flag in this request.
                            so.IsRedirectSelectEmqServer = curGateway.ExtensionPara;

                            ResponsePackNew responsePackNew = MainPage.RequestHttpsNew(API.ShareMemberConnMqttInfo, JsonConvert.SerializeObject(so));
                            if (responsePackNew != null && responsePackNew.ResponseData != null)
                            {
                                MqttInfo getGatewayResult = JsonConvert.DeserializeObject<MqttInfo>(responsePackNew.ResponseData.ToString());
                                if (getGatewayResult != null)
                                {
                                    MqttInfoConfig.Instance.mMqttInfo = getGatewayResult;
                                    await MQTTConnectAsync();
                                }

                            }
                        }
                    }
                    else
                    {
                        Utlis.WriteLine("============>Mqtt 取消连接，当前住宅没绑定网关");
                    }
                }
                else
                {
                    // Only gateways in the returned page of up to 10 can match. The key and
                    // mqttEncryptKey are updated and saved without reconnecting, so later messages
                    // use the new key.
                    GatewayRes curGateway = result.PageData.Find(obj => obj.GatewayUniqueId == UserConfig.Instance.CurrentRegion.HomeGateways[0].GatewayUniqueId);
                    if (curGateway != null)
                    {
                        MqttInfoConfig.Instance.CurRemoteMACInfo.aesKey = curGateway.AesKey;
                        mqttEncryptKey = MqttInfoConfig.Instance.CurRemoteMACInfo.isNewBusproGateway ? MqttInfoConfig.Instance.CurRemoteMACInfo.aesKey : "";
                        MqttInfoConfig.Instance.Save();
                    }
                }

            }
            else
            {
                // This state code triggers a refresh of the master account token; other failures
                // are left alone.
                if (responsePack.StateCode == "HomeIdAndTokenNoConsistent")
                {
                    UserConfig.Instance.CheckIfNeedGetMasterAccountToken();
                }
            }
        }

        private static bool IsGettingLocalPassword = false;

        /// <summary>
        /// Marks the key as wanted. If already connected, the fetch starts now. Otherwise remote
        /// mode is switched on when the home has gateways, so the polling loop connects and the
        /// post-subscribe step fetches the key.
        /// </summary>
        public static void GetLocalPasswordFromRemote()
        {
            try
            {
                IfNeedGetPasswordKey = true;

                if (remoteIsConnected)
                {
                    CheckIfNeedGetLocalPasswordFromRemote();
                }
                else
                {
                    if (UserConfig.Instance.CheckHomeGatewaysNotEmpty())
                    {
                        CommonPage.IsRemote = true;
                    }
                }

            }
            catch
            {

            }

        }

        /// <summary>
        /// The gateway device that both the ReadGateway probe and the local-key read are sent to;
        /// both return early while it is null.
        /// </summary>
        public static Shared.Common GatewayCommon = null;
        public static void CheckIfNeedGetLocalPasswordFromRemote()
        {
            if (!IfNeedGetPasswordKey)
            {
                return;
            }

            if (GatewayCommon == null)
            {
                return;
            }

            if (!CommonPage.IsRemote)
            {
                return;
            }
            if (IsGettingLocalPassword)
            {
                return;
            }

            // Set while the fetch is being started and cleared in the finally below once Task.Run
            // has queued the work, not when the reads finish.
            IsGettingLocalPassword = true;
            try
            {
                // Up to three ReadGateWayLocalEncryption reads are tried. A null reply retries,
                // and after three nulls the flag stays set for a later attempt.
                Task.Run(() =>
                {
                    int count = 0;
                    while (count < 3)
                    {
                        count++;
                        byte[] res = Control.ControlBytesSendHasReturn(Shared.Command.ReadGateWayLocalEncryption, GatewayCommon.SubnetID, GatewayCommon.DeviceID, new byte[0]);
                        if (res != null)
                        {
                            count = 3;
                            // Byte 0 of the reply turns local encryption on when it is non-zero,
                            // and bytes 1 to 16 are the key as ASCII. For a 17-byte reply starting
                            // with 1, encryption is enabled and the 16 bytes after it become
                            // LocalEncryptKey. A shorter reply stops without retrying and leaves
                            // the key still wanted.
                            bool enable = res[0] > 0;

                            if (res.Length < 17)
                            {
                                return;
                            }
                            string datakey = Encoding.ASCII.GetString(res, 1, 16);
                            // The key is stored and saved, and the success tip is shown on the
                            // main thread, before the remote link check is run.
                            IfNeedGetPasswordKey = false;
                            BusSocket.IsLocalEncrypt = enable;
                            UserConfig.Instance.LocalEncryptKey = datakey;
                            UserConfig.Instance.SaveUserConfig();

                            Application.RunOnMainThread(() =>
                            {
                                MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.GetGatewayPasswordSuccessfully), 3000);
                            });
                            EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus, true);
                            return;
                        }
                    }


                    return;

                });

            }
            catch
            {

            }
            finally
            {
                // Runs as soon as the background task is queued.
                IsGettingLocalPassword = false;
            }

        }

    }
}
