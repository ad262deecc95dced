/*
 * Decides whether the app reaches the home gateway over the local network or through the remote
 * MQTT link, and updates the link-status indicator to match. CheckLinkRemote is the entry point.
 * It is gated by a static in-progress flag, then starts a background thread that reads the stored
 * gateway files and matches one against the configured gateway MAC. It can then probe that gateway
 * by UDP broadcast before switching to local control or starting the remote connection. The static
 * fields isConnectiong, BSaveGateWay and mFlagDateTime are shared by every call, and the thread's
 * finally block clears the in-progress flag. AirQuality is a separate holder of five string
 * fields.
 */
using EZMonitor;
using Newtonsoft.Json;
using Shared.IO;
using Shared.Net;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone;
using SmartHome;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;



namespace Shared.SimpleControl
{
   public class EquipmentPublicClass
    {
        /// <summary>
        /// Time of the last 20-second check; as a static DateTime it starts at DateTime.MinValue,
        /// so the first call to CheckLinkRemote passes the check and sets it.
        /// </summary>
        static DateTime mFlagDateTime;
        /// <summary>
        /// Shows a modal alert with the localized tip title, not-online message and close button;
        /// it changes no state.
        /// </summary>
        public void AlertNotOnline()
        {
            Alert model = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close));
            model.Show();
            return;
        }


        /// <summary>
        /// Status 0 means no network and only tears down the remote link. Status 2 also probes the
        /// matched gateway on the local network. Any other non-zero value skips the probe and goes
        /// straight to the remote decision. IsReconnectRemote forces an active remote link to be
        /// dropped before that decision. The work runs on a background thread, so the method
        /// returns before the link state is settled.
        /// </summary>
        public static void CheckLinkRemote(int status, bool IsReconnectRemote = true)
        {
            // Clears a stuck in-progress flag at most once per 20 seconds. If a call at 0 s never
            // finishes, a call at 5 s returns early, while a call at 25 s resets the stamp and the
            // flag and runs a new check.
            if (mFlagDateTime.AddSeconds(20).Ticks <= DateTime.Now.Ticks)
            {
                mFlagDateTime = DateTime.Now;
                if (isConnectiong)
                {
                    Utlis.WriteLine("20s》isConnectiong true ");
                    isConnectiong = false;
                   
                }
            }
            if (isConnectiong)
            {
                return;
            }
            // Set before the login check so overlapping calls return early; the login-failure
            // path, the 20-second reset and the thread's finally block clear it again.
            isConnectiong = true;
            UserConfig.Instance.internetStatus = status;
            if (MainPage.LoginUser == null || !MainPage.LoginUser.IsLogin)
            {
                isConnectiong = false;
                return;
            }
            new Thread(async () =>
            {
                // Local control stays disabled unless the broadcast probe gets a reply with a
                // matching MAC, which lets the finally block tell whether local mode was reached.
                Control.IsCanLocal = false;

                try
                {
                    // With no network the thread returns here; the finally block still clears the
                    // flag and hides the loading view, but skips WiFiUnlink because status is 0.
                    if (status == 0)
                    {
                        Utlis.ShowAppLinkStatus(AppLinkStatus.CloudOffline);
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.InternetStatusTip), 3000);
                        });
                        if (CommonPage.IsRemote)
                        {
                            MqttCommon.DisConnectRemote("NO net", false);
                        }
                        return;
                    }
                    else
                    {
                        // Keeps only stored files named "Equipment_<type>_..." whose second
                        // underscore-separated part is one of four gateway device types; for
                        // example "Equipment_RCU_..." is kept and a file of any other type is
                        // dropped.
                        List<string> vs = FileUtils.ReadFiles(true).FindAll(obj =>
                        {
                            if (obj.StartsWith("Equipment_"))
                            {
                                if (obj.Split('_')[1].ToString() == DeviceType.OnePortBus.ToString() || obj.Split('_')[1].ToString() == DeviceType.RCU.ToString() || obj.Split('_')[1].ToString() == DeviceType.SuperWireless.ToString() || obj.Split('_')[1].ToString() == DeviceType.OnePortWirelessFR.ToString())
                                {
                                    return true;
                                }
                            }
                            return false;
                        });
                        // With no stored gateway the loop below matches nothing, so canRemote
                        // stays false and the branch after the loop tears down or reports the link
                        // as offline.
                        if (vs == null || vs.Count == 0)
                        {
                            Utlis.ShowAppLinkStatus(AppLinkStatus.WiFiOffline);
                            DisConnectRemoteAsync();
                        }
                        // Dropping an active remote link first makes the code below decide remote
                        // versus local from a cleared IsRemote flag.
                        if (IsReconnectRemote)
                        {
                            if (CommonPage.IsRemote)
                            {
                                CommonPage.IsRemote = false;
                                Utlis.ShowAppLinkStatus(AppLinkStatus.WiFiOffline);
                                MqttCommon.DisConnectRemote("IsReconnectRemote", true);
                            }
                        }
                        bool canRemote = false;
                        if (CommonPage.IsRemote)
                        {
                            MqttCommon.MqttRemoteSend(new byte[0], 3);
                        }
                        bool HomeGatewaysExistsLocally = false;
                        // Cleared so it only holds a gateway whose stored MAC matches the
                        // configured one in this run.
                        MqttCommon.GatewayCommon = null;


                        foreach (var item in vs)
                        {
                            string v1 = CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(item));
                            GatewayBase gb = JsonConvert.DeserializeObject<GatewayBase>(v1);
                            if (gb != null)
                            {
                                // The stored MAC loses both '.' and ':' while the configured MAC
                                // loses only '.', and both are uppercased, so "aa.bb.cc" and
                                // "AABBCC" compare equal.
                                if (gb.MAC.Replace(".", "").Replace(":", "").ToUpper() == UserConfig.Instance.GatewayMAC.Replace(".", "").ToUpper())
                                {
                                    MqttCommon.GatewayCommon = gb;
                                    HomeGatewaysExistsLocally = true;
                                    canRemote = true;
                                    if (status == 2)
                                    {
                                        MainPage.LoadingStart(Language.StringByID(R.MyInternationalizationString.SearchingGatewayLocally));
                                        Control control = new Control();
                                        // Broadcasts a ReadGateway request to port 6000 on the
                                        // Wi-Fi broadcast address, addressed to the stored subnet
                                        // and device ID with two random bytes of extra data; the
                                        // reply is read from control.UsefulBytes after Send
                                        // returns.
                                        control.Send(new Target { IPEndPoint = new IPEndPoint(IPAddress.Parse(new NetWiFi().BroadcastIpAddress.ToString()), 6000), Command = Command.ReadGateway, SubnetID = gb.SubnetID, DeviceID = gb.DeviceID, AddData = new byte[2] { (byte)new Random().Next(255), (byte)new Random().Next(255) } }, SendCount.Three, true, true, true, false);

                                        byte[] AckData = control.UsefulBytes;
                                        if (AckData != null)
                                        {
                                            // Builds a MAC string from reply bytes 5 to 12, each
                                            // converted by byteToHex16 and joined with '.'. It is
                                            // compared with the stored MAC exactly, without the
                                            // earlier normalisation, and a mismatch leaves
                                            // canRemote true.
                                            string gbMac = CommonPage.byteToHex16(AckData[5]) + "." + CommonPage.byteToHex16(AckData[6]) + "." + CommonPage.byteToHex16(AckData[7]) + "." + CommonPage.byteToHex16(AckData[8]) + "." + CommonPage.byteToHex16(AckData[9]) + "." + CommonPage.byteToHex16(AckData[10]) + "." + CommonPage.byteToHex16(AckData[11]) + "." + CommonPage.byteToHex16(AckData[12]);
                                            if (gb.MAC == gbMac)
                                            {
                                                // The gateway answered locally, so local control
                                                // wins: the remote flag is cleared, device states
                                                // are reread and the remote MQTT link is closed.
                                                Control.IsCanLocal = true;
                                                canRemote = false;
                                                CommonPage.IsRemote = false;
                                                Application.RunOnMainThread(() =>
                                                {
                                                    Utlis.ShowAppLinkStatus(AppLinkStatus.WiFi);
                                                    MainPage.Loading.Hide();
                                                });
                                                UserMiddle.ReadAllDeviceStatus();
                                                await MqttCommon.DisConnectRemote("WIFI", false);
                                                MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.SearchGatewaySuccess), 3000);
                                                // A second query, ReadGateWayModelInfo with no extra
                                                // data, returns the gateway's remote-access
                                                // settings.
                                                control.Send(new Target { IPEndPoint = new IPEndPoint(IPAddress.Parse(new NetWiFi().BroadcastIpAddress.ToString()), 6000), Command = Command.ReadGateWayModelInfo, SubnetID = gb.SubnetID, DeviceID = gb.DeviceID, AddData = new byte[0] }, SendCount.Three, true, true, false, false);
                                                AckData = control.UsefulBytes;
                                                if (AckData != null)
                                                {
                                                    // Fixed-width GB2312 fields with trailing NULs
                                                    // trimmed: bytes 1–20 are the group name, 21–40 the
                                                    // project name, 41–48 the user name and 49–56 the
                                                    // password.
                                                    gb.Remote_GroupName = CommonPage.MyEncodingGB2312.GetString(AckData, 1, 20).Trim('\0');
                                                    gb.Remote_ProjectName = CommonPage.MyEncodingGB2312.GetString(AckData, 21, 20).Trim('\0');
                                                    gb.Remote_UserName = CommonPage.MyEncodingGB2312.GetString(AckData, 41, 8).Trim('\0');
                                                    gb.Remote_Password = CommonPage.MyEncodingGB2312.GetString(AckData, 49, 8).Trim('\0');
                                                    if (BSaveGateWay)
                                                    {
                                                        BSaveGateWay = false;
                                                        // The file keeps its own type's fields (IPMAC ...): the base's values go into it.
                                                        var file = Newtonsoft.Json.Linq.JObject.Parse(v1); file.Merge(Newtonsoft.Json.Linq.JObject.FromObject(gb));
                                                        FileUtils.WriteFileByBytes(item, CommonPage.MyEncodingUTF8.GetBytes(file.ToString(Formatting.None)));
                                                    }
                                                    // Sends the gateway's remote password to the server,
                                                    // keyed by the uppercased MAC with dots removed,
                                                    // together with the login token.
                                                    string mac = gb.MAC.Replace(".", "").ToUpper();
                                                    string str1 = JsonConvert.SerializeObject(new UpdateRemoteSwitchPasswordObj()
                                                    {
                                                        Token = MainPage.LoginUser.LoginTokenString,
                                                        MAC = mac,
                                                        Password = gb.Remote_Password,
                                                    });
                                                    MainPage.RequestHttps("UpdateRemoteSwitchPassword", str1, true);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // No reply to the broadcast: only a failure tip is
                                            // shown, and canRemote stays true so the remote path
                                            // after the loop is tried.
                                            MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.SearchGatewayFail), 3000);
                                        }

                                    }
                                    else
                                    {
                                        // Without a local probe the first matching file is enough,
                                        // so the scan stops; with status 2 the scan continues
                                        // through the remaining files.
                                        break;
                                    }
                                }
                            }

                        }


                        // Remote starts only when a gateway matched without a local reply winning,
                        // remote is not already active, CheckHomeGateways passes and the current
                        // region's first home gateway has a unique ID.
                        if(canRemote)
                        {
                            if (!CommonPage.IsRemote)
                            {
                                if (UserConfig.Instance.CheckHomeGateways())
                                {
                                    if(!string.IsNullOrEmpty(UserConfig.Instance.CurrentRegion.HomeGateways[0].GatewayUniqueId))
                                    {
                                        MainPage.LoadingTipShow(Language.StringByID(R.MyInternationalizationString.StartEnablingRmote));
                                        Utlis.ShowAppLinkStatus(AppLinkStatus.CloudUnlink);
                                        // IsRemote is set before InitState, so a later
                                        // CheckLinkRemote call treats the link as remote.
                                        CommonPage.IsRemote = true;
                                        MqttCommon.InitState();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // This branch is also reached when the local reply matched.
                            // WiFiOffline is shown here only when no stored gateway matched the
                            // configured MAC.
                            if (CommonPage.IsRemote)
                            {
                                Utlis.ShowAppLinkStatus(AppLinkStatus.WiFiOffline);
                                CommonPage.IsRemote = false;
                                await MqttCommon.DisConnectRemote("", false);
                            }
                            if (!HomeGatewaysExistsLocally)
                            {
                                Utlis.ShowAppLinkStatus(AppLinkStatus.WiFiOffline);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utlis.WriteLine("CheckLinkRemote : " + ex.ToString());
                }
                finally
                {
                    // Runs however the thread body ends; WiFiUnlink is shown only when there was a
                    // network but neither remote nor local control ended up active.
                    isConnectiong = false;
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                    if (!CommonPage.IsRemote)
                    {
                        if (!Control.IsCanLocal)
                        {
                            if (status != 0)
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    Utlis.ShowAppLinkStatus(AppLinkStatus.WiFiUnlink);
                                });
                            }
                        }
                    }
                }
            })
            { IsBackground = true }.Start();
        }


        /// <summary>
        /// Clears IsRemote before awaiting the disconnect, so the flag already reads false while
        /// the disconnect is in progress.
        /// </summary>
        static async Task DisConnectRemoteAsync()
        {
            if (CommonPage.IsRemote)
            {
                CommonPage.IsRemote = false;
                await MqttCommon.DisConnectRemote("", true);
            }
        }
        /// <summary>
        /// Static and cleared after the first write, so a matched gateway file is rewritten with
        /// the read settings at most once per process run.
        /// </summary>
        static bool BSaveGateWay = true;

        /// <summary>
        /// Shared in-progress guard for CheckLinkRemote, read and written both by callers and by
        /// the background thread.
        /// </summary>
        static bool isConnectiong = false;
    }


    /// <summary>
    /// Holds five public string fields with no logic of its own.
    /// </summary>
    public class AirQuality
    {
        public string city;
        public string airQTemp;
        public string airQHumidity;
        public string airQAirPM25;
        public string airQAirWeather;
    }





}
