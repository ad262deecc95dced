/*
 * Decodes replies arriving from the bus into the in-memory device models, discovers gateways,
 * modules and loops during a local search, and runs a small HTTP command interface that reads and
 * writes configuration files. InitReceiveEvent attaches Packet_ReceiveEvent, which switches on the
 * command, finds the matching devices in Room.Lists by subnet, device and loop bytes, writes the
 * decoded fields, saves them through IO.FileUtils and refreshes the phone pages. Discovery replies
 * are kept only while LocalPhoneFindDevice is set and the payload echoes RandomHigh and RandomLow;
 * they fill GateWayList, DeviceList and DeviceLoopList and skip duplicates. InitHttpListener
 * registers the query handler and the raw URL handler, and the bNewUpload flag decides whether an
 * upload goes straight to the application folder or into a temporary backup folder. Expected
 * upload order is StartUpload, then Upload or NewUpload calls, then FinishUpload.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.Net;

namespace Shared.SimpleControl {
    public static class CommonPage {
        public static bool IsRemote = false;


        /// <summary>
        /// When set, EndPoint sends to the network broadcast address. It is checked before
        /// FindGatewayChilren, so it wins when both are set.
        /// </summary>
        public static bool FindGateway = false;
        /// <summary>
        /// When set and FindGateway is not, EndPoint sends to FindGatewayChilrenIPAddress instead
        /// of the broadcast address.
        /// </summary>
        public static bool FindGatewayChilren = false;
        /// <summary>
        /// Computed once, when the class is first touched, so it holds the broadcast address of the
        /// network at that moment. EndPoint parses it on every read; if the text does not parse,
        /// EndPoint falls back to the multicast address from settings.
        /// </summary>
        public static string FindGatewayChilrenIPAddress = new NetWiFi().BroadcastIpAddress.ToString();
        /// <summary>
        /// Gates the discovery branches of Packet_ReceiveEvent (gateway, module and loop replies).
        /// While false those replies are ignored, except for the extra condition on the loop reply.
        /// </summary>
        public static bool LocalPhoneFindDevice = false;
        private static string ip = "0.0.0.0";

        /// <summary>
        /// Used for the JSON text of saved equipment files and uploaded files, separate from the
        /// GB2312 encoding used for names in bus payloads.
        /// </summary>
        public static System.Text.Encoding MyEncodingUTF8 = System.Text.Encoding.UTF8;

        /// <summary>
        /// Built fresh on every read, so changes to the flags or to FindGatewayChilrenIPAddress
        /// take effect at the next send. Every branch uses port 6000. Precedence: FindGateway goes
        /// to broadcast, FindGatewayChilren goes to the stored child address (or the multicast
        /// setting if that fails to parse), and anything else goes to broadcast. Any exception from
        /// the outer path yields the loopback address, so callers always get an endpoint and never
        /// an exception.
        /// </summary>
        public static System.Net.IPEndPoint EndPoint {
            get {
                try {
                    if (FindGateway) {
                        // Same target as the default path at the end; the early return only makes
                        // FindGateway take precedence over FindGatewayChilren.
                        return new System.Net.IPEndPoint(System.Net.IPAddress.Parse(new NetWiFi().BroadcastIpAddress.ToString()), 6000);
                    }
                    if (FindGatewayChilren) {
                        try {
                            // IPAddress.Parse throws on text that is not an address, which sends
                            // control to the inner catch below.
                            return new System.Net.IPEndPoint(System.Net.IPAddress.Parse(FindGatewayChilrenIPAddress), 6000);
                        } catch {
                            // Fallback for an unparsable child address: the multicast address from
                            // AppSettings, with the literal used when no setting exists. If this
                            // also throws, the outer catch returns loopback.
                            return new System.Net.IPEndPoint(System.Net.IPAddress.Parse(AppSettings.Get("CommonPage.MulticastIpAddress", "224.0.168.188")), 6000);
                        }
                    }
                    // Default target when neither search flag is set: the broadcast address of the
                    // current network.
                    return new System.Net.IPEndPoint(System.Net.IPAddress.Parse(new NetWiFi().BroadcastIpAddress.ToString()), 6000);
                } catch {
                    // Last resort when the broadcast address cannot be obtained or parsed; packets
                    // then go to the local host.
                    return new System.Net.IPEndPoint(System.Net.IPAddress.Parse("127.0.0.1"), 6000);
                }
            }
        }

        /// <summary>
        /// Modules found by ReadDeviceModulACK during a local search. A reply whose subnet and
        /// device already appear here is ignored, so each address is added once per search unless
        /// the list is cleared elsewhere.
        /// </summary>
        public static List<Common> DeviceList = new List<Common>();

        /// <summary>
        /// Gateways found by ReadGatewayACK during a local search, unique by subnet and device ID
        /// for the same reason.
        /// </summary>
        public static List<Common> GateWayList = new List<Common>();
        /// <summary>
        /// Loops found by ReadDeviceLoopInfoACK. A reply is skipped when an entry with the same
        /// type, subnet, device and loop is already present.
        /// </summary>
        public static List<Common> DeviceLoopList = new List<Common>();

        public static Action RefreshAir;
        /// <summary>
        /// Set only after HttpListener.Start succeeds and cleared by CloseHttpListener. It also
        /// gates ReceiveReadRemark, which only answers registration requests while the listener is
        /// running.
        /// </summary>
        private static bool isHttpListenerStart;
        /// <summary>
        /// Shared by the HTTP commands. StartUpload and the first NewUpload set it, and
        /// FinishUpload clears it. While it is true, Upload writes into the temporary backup folder
        /// instead of the application root.
        /// </summary>
        public static bool bNewUpload = false;

        /// <summary>
        /// Set by AssignedAddressACK: the current time when the reply's first byte is 3,
        /// DateTime.MinValue when it is 4, and left unchanged for other values.
        /// </summary>
        public static DateTime dt;

        /// <summary>
        /// Together with RandomLow, must be echoed in the first two payload bytes of gateway and
        /// module discovery replies, or the reply is dropped. This ties replies to the search that
        /// set the pair.
        /// </summary>
        public static byte RandomHigh;
        public static byte RandomLow;
        public static int Port = 5555;

        /// <summary>
        /// Re-evaluated on every access instead of cached. A Czech installed UI culture selects
        /// code page 1250; everything else uses GB2312. If the lookup throws, the error is logged
        /// and GB2312 is requested again outside any guard, so a second failure reaches the caller.
        /// </summary>
        public static System.Text.Encoding MyEncodingGB2312 {
            get {
                try {
                    if (System.Globalization.CultureInfo.InstalledUICulture.EnglishName.ToUpper().StartsWith("CZECH")) {
                        return System.Text.Encoding.GetEncoding(1250);//捷克语
                    }
                    return System.Text.Encoding.GetEncoding("gb2312");
                } catch (Exception ex) {
                    Utlis.WriteLine("MyEncodingGB2312 Erorr : " + ex.Message);
                    return System.Text.Encoding.GetEncoding("gb2312");
                }
            }

        }


        /// <summary>
        /// Starts the listener once. When Start returns false the flag stays false, so a later call
        /// tries again. The handlers are attached only after a successful start.
        /// </summary>
        public static void InitHttpListener() {
            if (!isHttpListenerStart) {
                // Binds to the local Wi‑Fi address on the server port.
                if (HttpListener.Start(new NetWiFi().IpAddress, com.renveto.on.Server.Port)) {
                    // Removing before adding keeps exactly one subscription even if the listener
                    // was closed and started again, since CloseHttpListener does not detach
                    // handlers.
                    HttpListener.EventHandler -= httpListener_EventHandler;
                    HttpListener.EventHandler += httpListener_EventHandler;
                    // Same overload name, different signature: this event takes the raw URL
                    // handler that streams music files, while the line above takes the
                    // query-string handler.
                    HttpListener.RawUrlEventHandler -= httpListener_EventHandler;
                    HttpListener.RawUrlEventHandler += httpListener_EventHandler;
                    com.renveto.on.Server.LoadMusic();
                    // Set last, so a failure in the steps above leaves the flag false and the next
                    // call repeats the whole start.
                    isHttpListenerStart = true;
                }
            }

        }

        /// <summary>
        /// Does nothing unless a start succeeded. Resetting the flag lets InitHttpListener start
        /// the listener again and makes ReceiveReadRemark stop answering.
        /// </summary>
        public static void CloseHttpListener() {
            if (isHttpListenerStart) {
                HttpListener.Close();
                isHttpListenerStart = false;
            }
        }

        /// <summary>
        /// Adds a subscription without removing one first. Call it once: each extra call adds
        /// another subscription, and every packet would then be processed once per subscription.
        /// </summary>
        public static void InitReceiveEvent() {
            Packet.ReceiveEvent += Packet_ReceiveEvent;
        }

        /// <summary>
        /// Arguments go most significant byte first, and the bytes are reversed into b because
        /// BitConverter reads in machine order. On a little-endian host the four bytes are
        /// therefore read as a big-endian IEEE single. Example: floatChange(0x41, 0x20, 0x00, 0x00)
        /// builds {0x00, 0x00, 0x20, 0x41}, which reads as 10.0f.
        /// </summary>
        public static float floatChange(byte b1, byte b2, byte b3, byte b4) {
            byte[] b = new byte[4];
            b[0] = b4;
            b[1] = b3;
            b[2] = b2;
            b[3] = b1;
            return BitConverter.ToSingle(b, 0);
        }
        /// <summary>
        /// Answers a registration request with a fixed 20-byte field sent once, as ReadRemarkACK,
        /// to subnet and device 0xff at the current EndPoint. Shorter text is zero padded; longer
        /// GB2312 bytes are cut at 20.
        /// </summary>
        private static void SenRemark(string sendStr) {
            byte[] data = new byte[20];
            byte[] datas = MyEncodingGB2312.GetBytes(sendStr);
            // Copies min(20, length). Example: "abc" fills bytes 0–2 and leaves 17 zero bytes.
            Array.Copy(datas, 0, data, 0, ((20 < datas.Length) ? 20 : datas.Length));
            Control control = new Control();
            control.Send(new Target {
                IPEndPoint = CommonPage.EndPoint,
                Command = Command.ReadRemarkACK,
                SubnetID = 0xff,
                DeviceID = 0xff,
                AddData = data
            }, SendCount.One, false, true, true, true);
        }
        /// <summary>
        /// Handles the registration request. It only replies when a user is logged in and the HTTP
        /// listener runs, and the reply carries the account string. The whole body is inside a
        /// catch that drops any error without a reply.
        /// </summary>
        private static void ReceiveReadRemark(byte[] usefullBytes) {
            try {
                if (MainPage.LoginUser == null || !MainPage.LoginUser.IsLogin) return;
                if (!isHttpListenerStart) return;
                var sendStr = MainPage.LoginUser.AccountString;
                // An empty request is always answered.
                if (usefullBytes.Length == 0) {
                    Utlis.WriteLine("回复000F");
                    SenRemark(sendStr);
                } else {
                    var isRemote = false;
                    // A non-empty request is read as (subnet, device) pairs at even offsets.
                    // Finding the local pair means this client is already listed, so it stays
                    // silent. Example: payload {1,2,3,4} with local subnet 3, device 4 gives no
                    // reply, while local 5/6 gets one. With an odd length, a match on the last
                    // subnet byte reads past the end; the exception goes to the catch and no reply
                    // is sent.
                    for (int i = 0, count = usefullBytes.Length; i < count; i++) {
                        if (i % 2 == 0 && usefullBytes[i] == Global.LocalSubnetID && usefullBytes[i + 1] == Global.LocalDeviceID) {
                            isRemote = true;
                            break;
                        }
                    }
                    if (!isRemote) {
                        Utlis.WriteLine("继续回复000F");
                        SenRemark(sendStr);
                    }
                }

            } catch { }
        }

        /// <summary>
        /// Central decoder for every received packet. The switch on the command picks the payload
        /// layout, the target devices are found by subnet, device and a loop byte, and fields are
        /// written, saved or pushed to phone pages. The body is in a single try, so a payload too
        /// short for its layout stops the branch at the failing index and only logs the error;
        /// fields written before that point keep their new values.
        /// </summary>
        private static void Packet_ReceiveEvent(byte subnetID, byte deviceID, Command command, byte[] usefullBytes, string revGatewayIP) {
            try {
                // Collects ButtonPanel modes from the loop reply. It is local to one call, so it
                // holds at most the mode of that one packet.
                var mode = new List<byte>();
                switch (command) {
                    // Registration request; see ReceiveReadRemark for the reply rules.
                    case Command.ReadRemark://注册包
                        ReceiveReadRemark(usefullBytes);
                        break;
                    case Command.ReadAnalogACK:
                        // Analog data from the configured climate host goes straight to its home
                        // page (phone only) and the method returns, so the sensor decoding below
                        // never sees it.
                        if (Room.ACZalnetorHost != null && Room.ACZalnetorHost.SubnetID == subnetID && Room.ACZalnetorHost.DeviceID == deviceID) {
                            if (!Application.IsPad)
                                Phone.ACZalnetorHomePage.UpdateZalnetorAnalogStatus(usefullBytes);
                            return;
                        }
                        // Home page sensor values are tracked only when the user has configured
                        // them.
                        if (!UserConfig.Instance.IsSetHomePageSensor) return;
                        // Bytes 0–1 are the sensor type, big-endian. Byte 2 is the loop, byte 3
                        // picks the value format, and bytes 5–8 hold the value; byte 4 is not
                        // read. Example: bytes 0–1 give type = byte0·256 + byte1. Only the five
                        // types below are handled.
                        switch ((DeviceType)(usefullBytes[0] * 256 + usefullBytes[1])) {
                            case DeviceType.SensorPM25:
                                // Updated only for the exact subnet, device and loop chosen for
                                // the home page PM2.5 tile.
                                if (UserConfig.Instance.pm25.SubnetID == subnetID && UserConfig.Instance.pm25.DeviceID == deviceID && UserConfig.Instance.pm25.LoopID == usefullBytes[2]) {
                                    // Format 1 is unsigned big-endian over bytes 5–8, format 2 is
                                    // sign and magnitude with the sign in byte 5, and format 3 is
                                    // a float. With any other format byte the previous value
                                    // stays, but the page is still refreshed.
                                    switch (usefullBytes[3]) {
                                        case 1:
                                            // Example: bytes 5–8 = 0,0,1,0x2C give 300. The
                                            // arithmetic is int and unchecked, so byte 5 at 128 or
                                            // above wraps to a negative number.
                                            UserConfig.Instance.pm25.values = (int)usefullBytes[5] * 256 * 256 * 256 + (int)usefullBytes[6] * 256 * 256 + (int)usefullBytes[7] * 256 + (int)usefullBytes[8];
                                            break;
                                        case 2:
                                            // Byte 5 above 128 means negative: the magnitude is
                                            // (byte5 − 128) followed by bytes 6–8. Example:
                                            // 0x81,0,0,0 gives −16777216. Byte 5 equal to exactly
                                            // 128 takes the else path.
                                            if (usefullBytes[5] > 128) {//符号位
                                                UserConfig.Instance.pm25.values = 0 - ((int)(usefullBytes[5] - 128) * 256 * 256 * 256 + (int)usefullBytes[6] * 256 * 256 + (int)usefullBytes[7] * 256 + (int)usefullBytes[8]);
                                            } else
                                                UserConfig.Instance.pm25.values = (int)usefullBytes[5] * 256 * 256 * 256 + (int)usefullBytes[6] * 256 * 256 + (int)usefullBytes[7] * 256 + (int)usefullBytes[8];
                                            break;
                                        case 3:
                                            // Bytes are passed as 8,7,6,5, so byte 8 is most
                                            // significant, which means format 3 is a little-endian
                                            // float in the payload. Example: bytes 5–8 = 00 00 20
                                            // 41 give 10.0.
                                            UserConfig.Instance.pm25.values = floatChange(usefullBytes[8], usefullBytes[7], usefullBytes[6], usefullBytes[5]);
                                            break;
                                    }
                                    // Runs after any format, including unknown ones, so the tile
                                    // redraws with whatever value is stored.
                                    Phone.UserRoom.UpdateHomePageSensor(DeviceType.SensorPM25, UserConfig.Instance.pm25);
                                }
                                break;
                            // Same address check and decoding as the PM2.5 branch, stored in the
                            // temperature entry.
                            case DeviceType.SensorTemperature:
                                if (UserConfig.Instance.temp.SubnetID == subnetID && UserConfig.Instance.temp.DeviceID == deviceID && UserConfig.Instance.temp.LoopID == usefullBytes[2]) {
                                    switch (usefullBytes[3]) {
                                        case 1:
                                            UserConfig.Instance.temp.values = (int)usefullBytes[5] * 256 * 256 * 256 + (int)usefullBytes[6] * 256 * 256 + (int)usefullBytes[7] * 256 + (int)usefullBytes[8];
                                            break;
                                        case 2:
                                            // Same sign-and-magnitude rule as the PM2.5 branch:
                                            // byte 5 above 128 makes the value negative.
                                            if ((usefullBytes[5]) > 128) {//符号位
                                                UserConfig.Instance.temp.values = 0 - ((int)(usefullBytes[5] - 128) * 256 * 256 * 256 + (int)usefullBytes[6] * 256 * 256 + (int)usefullBytes[7] * 256 + (int)usefullBytes[8]);
                                            } else
                                                UserConfig.Instance.temp.values = (int)usefullBytes[5] * 256 * 256 * 256 + (int)usefullBytes[6] * 256 * 256 + (int)usefullBytes[7] * 256 + (int)usefullBytes[8];
                                            break;
                                        case 3:
                                            UserConfig.Instance.temp.values = floatChange(usefullBytes[8], usefullBytes[7], usefullBytes[6], usefullBytes[5]);
                                            break;
                                    }
                                    Phone.UserRoom.UpdateHomePageSensor(DeviceType.SensorTemperature, UserConfig.Instance.temp);
                                }
                                break;
                            // Same decoding as the PM2.5 branch, applied to the CO2 entry.
                            case DeviceType.SensorCO2:
                                if (UserConfig.Instance.co2.SubnetID == subnetID && UserConfig.Instance.co2.DeviceID == deviceID && UserConfig.Instance.co2.LoopID == usefullBytes[2]) {
                                    switch (usefullBytes[3]) {
                                        case 1:
                                            UserConfig.Instance.co2.values = (int)usefullBytes[5] * 256 * 256 * 256 + (int)usefullBytes[6] * 256 * 256 + (int)usefullBytes[7] * 256 + (int)usefullBytes[8];
                                            break;
                                        case 2:
                                            if (usefullBytes[5] > 128) {//符号位
                                                UserConfig.Instance.co2.values = 0 - ((int)(usefullBytes[5] - 128) * 256 * 256 * 256 + (int)usefullBytes[6] * 256 * 256 + (int)usefullBytes[7] * 256 + (int)usefullBytes[8]);
                                            } else
                                                UserConfig.Instance.co2.values = (int)usefullBytes[5] * 256 * 256 * 256 + (int)usefullBytes[6] * 256 * 256 + (int)usefullBytes[7] * 256 + (int)usefullBytes[8];
                                            break;
                                        case 3:
                                            UserConfig.Instance.co2.values = floatChange(usefullBytes[8], usefullBytes[7], usefullBytes[6], usefullBytes[5]);
                                            break;
                                    }
                                    Phone.UserRoom.UpdateHomePageSensor(DeviceType.SensorCO2, UserConfig.Instance.co2);
                                }
                                break;
                            // Same decoding as the PM2.5 branch, applied to the humidity entry.
                            case DeviceType.SensorHumidity:
                                if (UserConfig.Instance.humidity.SubnetID == subnetID && UserConfig.Instance.humidity.DeviceID == deviceID && UserConfig.Instance.humidity.LoopID == usefullBytes[2]) {
                                    switch (usefullBytes[3]) {
                                        case 1:
                                            UserConfig.Instance.humidity.values = (int)usefullBytes[5] * 256 * 256 * 256 + (int)usefullBytes[6] * 256 * 256 + (int)usefullBytes[7] * 256 + (int)usefullBytes[8];
                                            break;
                                        case 2:
                                            if (usefullBytes[5] > 128) {//符号位
                                                UserConfig.Instance.humidity.values = 0 - ((int)(usefullBytes[5] - 128) * 256 * 256 * 256 + (int)usefullBytes[6] * 256 * 256 + (int)usefullBytes[7] * 256 + (int)usefullBytes[8]);
                                            } else
                                                UserConfig.Instance.humidity.values = (int)usefullBytes[5] * 256 * 256 * 256 + (int)usefullBytes[6] * 256 * 256 + (int)usefullBytes[7] * 256 + (int)usefullBytes[8];
                                            break;
                                        case 3:
                                            UserConfig.Instance.humidity.values = floatChange(usefullBytes[8], usefullBytes[7], usefullBytes[6], usefullBytes[5]);
                                            break;
                                    }
                                    Phone.UserRoom.UpdateHomePageSensor(DeviceType.SensorHumidity, UserConfig.Instance.humidity);
                                }
                                break;
                            // Same decoding as the PM2.5 branch, applied to the TVOC entry.
                            case DeviceType.SensorTVOC:
                                if (UserConfig.Instance.tvoc.SubnetID == subnetID && UserConfig.Instance.tvoc.DeviceID == deviceID && UserConfig.Instance.tvoc.LoopID == usefullBytes[2]) {
                                    switch (usefullBytes[3]) {
                                        case 1:
                                            UserConfig.Instance.tvoc.values = (int)usefullBytes[5] * 256 * 256 * 256 + (int)usefullBytes[6] * 256 * 256 + (int)usefullBytes[7] * 256 + (int)usefullBytes[8];
                                            break;
                                        case 2:
                                            if (usefullBytes[5] > 128) {//符号位
                                                UserConfig.Instance.tvoc.values = 0 - ((int)(usefullBytes[5] - 128) * 256 * 256 * 256 + (int)usefullBytes[6] * 256 * 256 + (int)usefullBytes[7] * 256 + (int)usefullBytes[8]);
                                            } else
                                                UserConfig.Instance.tvoc.values = (int)usefullBytes[5] * 256 * 256 * 256 + (int)usefullBytes[6] * 256 * 256 + (int)usefullBytes[7] * 256 + (int)usefullBytes[8];
                                            break;
                                        case 3:
                                            UserConfig.Instance.tvoc.values = floatChange(usefullBytes[8], usefullBytes[7], usefullBytes[6], usefullBytes[5]);
                                            break;
                                    }
                                    Phone.UserRoom.UpdateHomePageSensor(DeviceType.SensorTVOC, UserConfig.Instance.tvoc);
                                }
                                break;
                        }
                        break;
                    // Thermostat extension reply. Byte 0 is the extension ID. Bytes 1–2 are power
                    // and the activation byte, followed by four 4-byte groups: indoor temperature,
                    // set temperature, indoor humidity and set humidity. Every room is searched,
                    // so the same extension placed in several rooms is updated in each.
                    case Command.ReadThermostatExtensionACK:
                    case Command.SetThermostatExtensionACK:
                        foreach (var rm in Room.Lists) {
                            // Matches only on subnet, device and type. The loop is not part of the
                            // match; the extension ID test below picks the unit.
                            var list = rm.DeviceList.FindAll(obj => obj.SubnetID == subnetID && obj.DeviceID == deviceID && obj.Type == DeviceType.Thermostat);
                            if (list == null || list.Count <= 0) continue;
                            foreach (var device in list) {
                                var td = device as Thermostat;
                                // Each thermostat at this address represents one extension, so
                                // only the one whose ExtensionID equals byte 0 takes these values.
                                if (td.ExtensionID != usefullBytes[0]) continue;
                                td.Power = usefullBytes[1];
                                td.AnalogActivationByte = usefullBytes[2];
                                td.Indoor_Temperature_Values1 = usefullBytes[3];
                                td.Indoor_Temperature_Values2 = usefullBytes[4];
                                td.Indoor_Temperature_Values3 = usefullBytes[5];
                                td.Indoor_Temperature_Values4 = usefullBytes[6];
                                td.Setting_Temperature_Values1 = usefullBytes[7];
                                td.Setting_Temperature_Values2 = usefullBytes[8];
                                td.Setting_Temperature_Values3 = usefullBytes[9];
                                td.Setting_Temperature_Values4 = usefullBytes[10];
                                td.Indoor_Humidity_Values1 = usefullBytes[11];
                                td.Indoor_Humidity_Values2 = usefullBytes[12];
                                td.Indoor_Humidity_Values3 = usefullBytes[13];
                                td.Indoor_Humidity_Values4 = usefullBytes[14];
                                td.Setting_Humidity_Values1 = usefullBytes[15];
                                td.Setting_Humidity_Values2 = usefullBytes[16];
                                td.Setting_Humidity_Values3 = usefullBytes[17];
                                td.Setting_Humidity_Values4 = usefullBytes[18];
                                Phone.UserRoom.UpdateThermostatExtensionTempAndHumidityValues(td);
                                Phone.ThermostatExtensionPage.UpdateStatus(td);
                                Phone.ThermostatHostPage.UpdateExtensionStatus(td);
                                // Saved per loop, so the on-disk copy matches the values just
                                // decoded.
                                IO.FileUtils.SaveEquipmentMessage(td, td.LoopID.ToString());
                            }
                        }
                        break;
                    // Thermostat host reply. The host is matched by subnet, device and HostID
                    // (byte 0). The fixed part runs to byte 20, and the optional sensor groups
                    // follow at fixed offsets 21–52. Needs at least 21 bytes, and more when sensor
                    // bits are set.
                    case Command.ReadThermostatHostACK:
                    case Command.SetThermostatHostACK:
                        foreach (var th in Room.Thermostat_HostList) {
                            if (th.SubnetID != subnetID || th.DeviceID != deviceID || th.HostID != usefullBytes[0]) continue;
                            // A host entry always uses loop 1, whatever was stored before.
                            th.LoopID = 1;
                            th.Power = usefullBytes[1];
                            th.CurrentMode = usefullBytes[2];
                            th.CurrentScene = usefullBytes[3];
                            th.HumidityLevel = usefullBytes[4];
                            th.StrainerState = usefullBytes[5];
                            th.ExtensionCount = usefullBytes[6];
                            th.FaultInformation1 = usefullBytes[7] * 256 + usefullBytes[8];
                            th.FaultInformation1 = usefullBytes[9] * 256 + usefullBytes[10];
                            th.FaultInformation1 = usefullBytes[11] * 256 + usefullBytes[12];
                            th.FaultInformation1 = usefullBytes[13] * 256 + usefullBytes[14];
                            th.FaultInformation1 = usefullBytes[15] * 256 + usefullBytes[16];
                            th.FaultInformation1 = usefullBytes[17] * 256 + usefullBytes[18];
                            th.AnalogActivationByte = usefullBytes[19];
                            th.AnalogActivationByte2 = usefullBytes[20];
                            // Turns the second activation byte into an 8-character binary string,
                            // most significant bit first, so status[7] is bit 0. Example: 0x03
                            // gives "00000011", which sets only indoor temperature and indoor
                            // humidity. Groups whose bit is clear keep their old values. The
                            // offsets do not shift, so a set bit always reads the same four bytes.
                            var status = Convert.ToString(th.AnalogActivationByte2, 2).PadLeft(8, '0');
                            if (status[7] == '1') {
                                th.Indoor_Temperature_Values1 = usefullBytes[21];
                                th.Indoor_Temperature_Values2 = usefullBytes[22];
                                th.Indoor_Temperature_Values3 = usefullBytes[23];
                                th.Indoor_Temperature_Values4 = usefullBytes[24];
                            }
                            if (status[6] == '1') {
                                th.Indoor_Humidity_Values1 = usefullBytes[25];
                                th.Indoor_Humidity_Values2 = usefullBytes[26];
                                th.Indoor_Humidity_Values3 = usefullBytes[27];
                                th.Indoor_Humidity_Values4 = usefullBytes[28];
                            }
                            if (status[5] == '1') {
                                th.Indoor_CO2_Values1 = usefullBytes[29];
                                th.Indoor_CO2_Values2 = usefullBytes[30];
                                th.Indoor_CO2_Values3 = usefullBytes[31];
                                th.Indoor_CO2_Values4 = usefullBytes[32];
                            }
                            if (status[4] == '1') {
                                th.Indoor_TVOC_Values1 = usefullBytes[33];
                                th.Indoor_TVOC_Values2 = usefullBytes[34];
                                th.Indoor_TVOC_Values3 = usefullBytes[35];
                                th.Indoor_TVOC_Values4 = usefullBytes[36];
                            }
                            if (status[3] == '1') {
                                th.Indoor_PM25_Values1 = usefullBytes[37];
                                th.Indoor_PM25_Values2 = usefullBytes[38];
                                th.Indoor_PM25_Values3 = usefullBytes[39];
                                th.Indoor_PM25_Values4 = usefullBytes[40];
                            }
                            if (status[2] == '1') {
                                th.Outdoor_Temperature_Values1 = usefullBytes[41];
                                th.Outdoor_Temperature_Values2 = usefullBytes[42];
                                th.Outdoor_Temperature_Values3 = usefullBytes[43];
                                th.Outdoor_Temperature_Values4 = usefullBytes[44];
                            }
                            if (status[1] == '1') {
                                th.Outdoor_Humidity_Values1 = usefullBytes[45];
                                th.Outdoor_Humidity_Values2 = usefullBytes[46];
                                th.Outdoor_Humidity_Values3 = usefullBytes[47];
                                th.Outdoor_Humidity_Values4 = usefullBytes[48];
                            }
                            // Highest bit, last group: reaching it needs a payload of at least 53
                            // bytes.
                            if (status[0] == '1') {
                                th.Outdoor_PM25_Values1 = usefullBytes[49];
                                th.Outdoor_PM25_Values2 = usefullBytes[50];
                                th.Outdoor_PM25_Values3 = usefullBytes[51];
                                th.Outdoor_PM25_Values4 = usefullBytes[52];
                            }

                            // Host pages are refreshed before the mode is copied to the room
                            // thermostats below.
                            Phone.ThermostatHostPage.UpdateStatus(th);
                            Phone.ThermostatExtensionPage.UptateMode(th);

                            // Copies the host's current mode to every room thermostat with the
                            // same subnet, device and HostID, then saves each one, so extension
                            // tiles show the mode the host reports.
                            foreach (var rm in Room.Lists) {
                                foreach (var device in rm.DeviceList) {
                                    if (device.Type != DeviceType.Thermostat) continue;
                                    var td = device as Thermostat;
                                    if (th.SubnetID != td.SubnetID || th.DeviceID != td.DeviceID || th.HostID != td.HostID) continue;
                                    td.CurrentMode = th.CurrentMode;
                                    Phone.UserRoom.UpdateThermostatModeStatus(td);
                                    IO.FileUtils.SaveEquipmentMessage(td, td.LoopID.ToString());
                                }
                            }
                            // The host file uses an empty loop suffix, unlike the per-loop
                            // thermostat files.
                            IO.FileUtils.SaveEquipmentMessage(th, "");
                        }
                        break;
                    // Fresh air reply. Byte 0 is the loop, bytes 1–5 are switch, wind speed,
                    // pattern and two enable bytes. In each room only the first matching device is
                    // updated, since Find returns the first match.
                    case Command.FreshAirControlACK:
                    case Command.FreshAirReadACK:
                        foreach (var rm in Room.Lists) {
                            var device = rm.DeviceList.Find(obj => obj.SubnetID == subnetID && obj.DeviceID == deviceID && obj.LoopID == usefullBytes[0] && obj.Type == DeviceType.FreshAir);
                            if (device != null) {
                                var ac = device as FreshAir;
                                ac.SwitchStatus = usefullBytes[1];
                                ac.WindSpeed = usefullBytes[2];
                                ac.SetPattern = usefullBytes[3];
                                ac.EnableValue1 = usefullBytes[4];
                                ac.EnableValue2 = usefullBytes[5];
                                // A payload longer than 6 bytes must carry six 4-byte floats
                                // (bytes 6–29). Here floatChange gets the bytes in payload order,
                                // so these floats are big-endian, unlike format 3 of the analog
                                // reply. Example: bytes 6–9 = 41 20 00 00 give InTemp 10.0.
                                if (usefullBytes.Length > 6) {
                                    ac.InTemp = floatChange(usefullBytes[6], usefullBytes[7], usefullBytes[8], usefullBytes[9]);
                                    ac.OutTemp = floatChange(usefullBytes[10], usefullBytes[11], usefullBytes[12], usefullBytes[13]);
                                    ac.Humidity = floatChange(usefullBytes[14], usefullBytes[15], usefullBytes[16], usefullBytes[17]);
                                    ac.PM25 = floatChange(usefullBytes[18], usefullBytes[19], usefullBytes[20], usefullBytes[21]);
                                    ac.TVOC = floatChange(usefullBytes[22], usefullBytes[23], usefullBytes[24], usefullBytes[25]);
                                    ac.CO2 = floatChange(usefullBytes[26], usefullBytes[27], usefullBytes[28], usefullBytes[29]);

                                }


                                // Saved before the three pages are refreshed.
                                IO.FileUtils.SaveEquipmentMessage(ac, ac.LoopID.ToString());
                                Phone.UserFresAirList.UpdateStatus(ac);
                                Phone.UserRoom.UpdataDeviceStatus(ac);
                                Phone.UserFreshAirPage.UpdateStatus(ac);
                            }
                        }
                        break;
                    // Third-party fresh air reply. Byte 0 is the loop and bytes 1–10 map one byte
                    // each onto the fields. Values such as InTemp are whole bytes here, not
                    // floats.
                    case Command.JMFreshAirReadACK:
                    case Command.JMFreshAirControlACK:
                        foreach (var rm in Room.Lists) {
                            var device = rm.DeviceList.Find(obj => obj.SubnetID == subnetID && obj.DeviceID == deviceID && obj.LoopID == usefullBytes[0] && obj.Type == DeviceType.FreshAirThirdParty);
                            if (device != null) {
                                var ac = device as FreshAirThirdParty;
                                ac.FreshAirType = usefullBytes[1];
                                ac.SwitchStatus = usefullBytes[2];
                                ac.SetMode = usefullBytes[3];
                                ac.SetEnergySavingMode = usefullBytes[4];
                                ac.SetWindSpeed = usefullBytes[5];
                                ac.SetHumidity = usefullBytes[6];
                                ac.InTemp = usefullBytes[7];
                                ac.InHumidity = usefullBytes[8];
                                ac.FilterRemaining = usefullBytes[9];
                                ac.TimeoutState = usefullBytes[10];
                                IO.FileUtils.SaveEquipmentMessage(ac, ac.LoopID.ToString());
                                Phone.UserFresAirList.UpdateJMStatus(ac);
                                Phone.UserRoom.UpdataDeviceStatus(ac);
                                Phone.JMFreshAirPage.UpdateStatus(ac);
                            }
                        }
                        break;
                    // Phone only. A short-lived SecurityModul carries just the address, loop (byte
                    // 0) and area type (byte 1) to the page, which does its own lookup. Nothing is
                    // saved.
                    case Command.SetArmACK:
                    case Command.ReadArmACK:
                        if (!Application.IsPad)
                            Phone.UserSecurityAreaPage.UpdateStatus(new SecurityModul { SubnetID = subnetID, DeviceID = deviceID, LoopID = usefullBytes[0], AreaType = usefullBytes[1] });
                        break;
                    // Brightness of every loop of a lighting module. Byte 0 is the loop count N
                    // and bytes 1..N are the levels. Example: {3, 100, 0, 50} sets loop 1 to 100,
                    // loop 2 to 0 and loop 3 to 50. Each loop is applied in every room that holds
                    // a matching device.
                    case Command.ReadLightEquipmentAllLoopBrightnessACK: {
                            for (byte i = 1; i <= usefullBytes[0]; i++) {
                                // Declared per loop, outside the room loop. Once any room finds
                                // the level unchanged, the page refresh for this loop is skipped
                                // for later rooms as well.
                                var isUpdateView = true;
                                foreach (var rm in Room.Lists) {
                                    Common obj = null;
                                    // Mixed modules are searched first. Their loops are matched on
                                    // PhysicsLoopID, the channel number used in this payload,
                                    // rather than on LoopID.
                                    var objs = rm.DeviceList.FindAll(obj1 => obj1.SubnetID == subnetID && obj1.DeviceID == deviceID);
                                    if (objs.Count > 0) {
                                        foreach (var obj2 in objs) {
                                            if (obj2.Type == DeviceType.LightMixDimming) {
                                                var ld = obj2 as LightMixDimming;
                                                if (ld.SubnetID == subnetID && ld.DeviceID == deviceID && ld.PhysicsLoopID == i) {
                                                    // An unchanged level only suppresses the view
                                                    // refresh; the value is still written.
                                                    if (ld.CurrentBrightness == usefullBytes[i])
                                                        isUpdateView = false;
                                                    ld.CurrentBrightness = usefullBytes[i];
                                                    // If several mixed entries share the channel, the
                                                    // last one found is kept for the refresh below.
                                                    obj = ld;
                                                }
                                            }
                                            if (obj2.Type == DeviceType.LightMixSwitch) {
                                                var ld = obj2 as LightMixSwitch;
                                                if (ld.SubnetID == subnetID && ld.DeviceID == deviceID && ld.PhysicsLoopID == i) {
                                                    if (ld.CurrentBrightness == usefullBytes[i])
                                                        isUpdateView = false;
                                                    ld.CurrentBrightness = usefullBytes[i];
                                                    obj = ld;
                                                }
                                            }
                                        }
                                    }
                                    // No mixed entry on this channel, so the ordinary device whose
                                    // LoopID equals the channel number is used. For a mixed entry
                                    // found above, none of the type checks below match, because
                                    // its level was already set.
                                    if (obj == null) {
                                        obj = rm.DeviceList.Find(obj1 => obj1.SubnetID == subnetID && obj1.DeviceID == deviceID && obj1.LoopID == i);
                                    }
                                    if (obj != null) {
                                        obj.LastUpdateTime = DateTime.Now;
                                        if (obj.Type == DeviceType.LightSwitch || obj.Type == DeviceType.LightSwitchSocket || obj.Type == DeviceType.LightEnergySwitch) {
                                            if ((obj as LightSwitch).CurrentBrightness == usefullBytes[i]) isUpdateView = false;
                                            (obj as LightSwitch).CurrentBrightness = usefullBytes[i];
                                        } else if (obj.Type == DeviceType.LightDimming) {
                                            if ((obj as LightDimming).CurrentBrightness == usefullBytes[i]) isUpdateView = false;
                                            (obj as LightDimming).CurrentBrightness = usefullBytes[i];
                                        } else if (obj.Type == DeviceType.FanModule) {
                                            if ((obj as FanModule).Switch == usefullBytes[i]) isUpdateView = false;
                                            (obj as FanModule).Switch = usefullBytes[i];
                                            // Level 0 turns the fan off but keeps WindSpeed, so
                                            // the previous speed returns when it is switched on
                                            // again.
                                            if (usefullBytes[i] != 0)
                                                (obj as FanModule).WindSpeed = usefullBytes[i];
                                        } else if (obj.Type == DeviceType.LightDALI) {
                                            if ((obj as LightDALI).CurrentBrightness == usefullBytes[i]) isUpdateView = false;
                                            (obj as LightDALI).CurrentBrightness = usefullBytes[i];
                                        }
                                        // Pages are keyed by the "subnet_device_loop" text of the
                                        // device, not by the room.
                                        var loopId = obj.CommonLoopID;

                                        if (!Application.IsPad) {
                                            // The lit-count badge is refreshed even when the level
                                            // did not change.
                                            Phone.UserDeviceToLight.UpdateBrighingCount(loopId);
                                            if (isUpdateView) {
                                                Phone.UserRoom.UpdataDeviceStatus(obj);
                                                Phone.UserLightPage.UpdateStatus(loopId, usefullBytes[i]);
                                                Phone.UserDeviceToLight.UpdateStatus(loopId, usefullBytes[i]);
                                                Phone.UserFan.UpdataFanView(loopId, usefullBytes[i]);
                                                Phone.User3Fan.UpdataFan3View(loopId, usefullBytes[i]);
                                                Phone.UserDeviceToFan.UpdataStatus(loopId, usefullBytes[i]);
                                                Phone.UserDeviceToSocket.UpdateStatus(loopId, usefullBytes[i]);
                                            }
                                        }

                                    }
                                }
                            }
                            break;
                        }
                    // Single-loop reply. Byte 0 is the loop and byte 2 the level; byte 1 is not
                    // read by this branch. The log line is written only for loop 1 at one fixed
                    // subnet/device pair.
                    case Command.SetSingleLightACK:
                    case Command.ReadLightSingleLoopBrightnessACK:
                        if (usefullBytes[0] == 1 && subnetID == 42 && deviceID == 6) {
                            Utlis.WriteLine(string.Format("SetSingleLightACK {0}", usefullBytes[2]));
                        }
                        foreach (var rm in Room.Lists) {
                            // Finds the device by its "subnet_device_loop" key. Example: subnet 1,
                            // device 20, loop 3 match CommonLoopID "1_20_3".
                            var device = rm.DeviceList.Find(obj => obj.CommonLoopID == subnetID.ToString() + "_" + deviceID.ToString() + "_" + usefullBytes[0].ToString());
                            if (device != null) {
                                if (device.CommonLoopID != subnetID.ToString() + "_" + deviceID.ToString() + "_" + usefullBytes[0].ToString()) {
                                    continue;
                                }
                                var loopID = device.CommonLoopID;
                                // RGB loops are handled by the color reply. The break ends the
                                // room loop, so rooms after this one are not examined for this
                                // packet.
                                if (device.Type == DeviceType.LightRGB) {
                                    break;
                                }
                                device.LastUpdateTime = DateTime.Now;
                                var isUpdateView = true;
                                if (device.Type == DeviceType.LightSwitch || device.Type == DeviceType.LightSwitchSocket || device.Type == DeviceType.LightEnergySwitch) {
                                    if ((device as LightSwitch).CurrentBrightness == usefullBytes[2]) isUpdateView = false;
                                    (device as LightSwitch).CurrentBrightness = usefullBytes[2];
                                } else if (device.Type == DeviceType.LightDimming) {
                                    if ((device as LightDimming).CurrentBrightness == usefullBytes[2]) isUpdateView = false;
                                    (device as LightDimming).CurrentBrightness = usefullBytes[2];
                                } else if (device.Type == DeviceType.FanModule) {
                                    (device as FanModule).Switch = usefullBytes[2];
                                    if (usefullBytes[2] != 0)
                                        (device as FanModule).WindSpeed = usefullBytes[2];
                                } else if (device.Type == DeviceType.LightMixSwitch) {
                                    if ((device as LightMixSwitch).CurrentBrightness == usefullBytes[2]) isUpdateView = false;
                                    (device as LightMixSwitch).CurrentBrightness = usefullBytes[2];
                                } else if (device.Type == DeviceType.LightMixDimming) {
                                    if ((device as LightMixDimming).CurrentBrightness == usefullBytes[2]) isUpdateView = false;
                                    (device as LightMixDimming).CurrentBrightness = usefullBytes[2];
                                } else if (device.Type == DeviceType.LightDALI) {
                                    if ((device as LightDALI).CurrentBrightness == usefullBytes[2]) isUpdateView = false;
                                    (device as LightDALI).CurrentBrightness = usefullBytes[2];
                                }
                                if (!Application.IsPad) {
                                    Phone.UserDeviceToLight.UpdateBrighingCount(loopID);
                                    if (isUpdateView) {
                                        Phone.UserRoom.UpdataDeviceStatus(device);
                                        Phone.UserLightPage.UpdateStatus(loopID, usefullBytes[2]);
                                        Phone.UserDeviceToLight.UpdateStatus(loopID, usefullBytes[2]);
                                        Phone.UserFan.UpdataFanView(loopID, usefullBytes[2]);
                                        Phone.User3Fan.UpdataFan3View(loopID, usefullBytes[2]);
                                        Phone.UserDeviceToFan.UpdataStatus(loopID, usefullBytes[2]);
                                        Phone.UserDeviceToSocket.UpdateStatus(loopID, usefullBytes[2]);
                                    }

                                }
                            }
                        }
                        break;
                    // Scene reply given as an on/off bitmap. Byte 2 is the number of loops covered
                    // and bytes from 3 on hold one bit per loop, lowest bit first. Each device at
                    // this address within that count gets level 100 if its bit is set and 0
                    // otherwise.
                    case Command.SetSceneACK:
                        foreach (var rm in Room.Lists) {
                            var ds = rm.DeviceList.FindAll(obj => obj.SubnetID == subnetID && obj.DeviceID == deviceID);
                            if (ds == null || ds.Count <= 0) continue;
                            foreach (var device in ds) {
                                // Loops numbered above the count in byte 2 are outside the bitmap
                                // and keep their state.
                                if (device.LoopID > usefullBytes[2]) continue;
                                var loopId = device.CommonLoopID;
                                // Example: LoopID 10 gives byteIndex 1 and bitIndex 1, so byte 4
                                // is read. Its binary text is most significant bit first, so
                                // character 7 − 1 = 6 holds bit 1.
                                var byteIndex = (device.LoopID - 1) / 8;
                                var bitIndex = (device.LoopID - 1) % 8;
                                char[] t = Convert.ToString(usefullBytes[3 + byteIndex], 2).PadLeft(8, '0').ToCharArray();
                                byte value = 100;
                                if (t[7 - bitIndex] == '0') {
                                    value = 0x00;
                                }
                                // An RGB device ends the scan of this room's devices, so devices
                                // listed after it in the same room are not updated by this packet.
                                if (device.Type == DeviceType.LightRGB) {
                                    break;
                                }
                                device.LastUpdateTime = DateTime.Now;
                                var isUpdateView = true;
                                if (device.Type == DeviceType.LightSwitch || device.Type == DeviceType.LightSwitchSocket || device.Type == DeviceType.LightEnergySwitch) {
                                    if ((device as LightSwitch).CurrentBrightness == value) isUpdateView = false;
                                    (device as LightSwitch).CurrentBrightness = value;
                                } else if (device.Type == DeviceType.LightDimming) {
                                    if ((device as LightDimming).CurrentBrightness == value) isUpdateView = false;
                                    (device as LightDimming).CurrentBrightness = value;
                                } else if (device.Type == DeviceType.FanModule) {
                                    if ((device as FanModule).Switch == value) isUpdateView = false;
                                    (device as FanModule).Switch = value;
                                    if (value != 0)
                                        (device as FanModule).WindSpeed = value;
                                } else if (device.Type == DeviceType.LightMixSwitch) {
                                    if ((device as LightMixSwitch).CurrentBrightness == value) isUpdateView = false;
                                    (device as LightMixSwitch).CurrentBrightness = value;
                                } else if (device.Type == DeviceType.LightMixDimming) {
                                    if ((device as LightMixDimming).CurrentBrightness == value) isUpdateView = false;
                                    (device as LightMixDimming).CurrentBrightness = value;
                                } else if (device.Type == DeviceType.LightDALI) {
                                    if ((device as LightDALI).CurrentBrightness == value) isUpdateView = false;
                                    (device as LightDALI).CurrentBrightness = value;
                                }
                                if (!Application.IsPad) {
                                    Phone.UserDeviceToLight.UpdateBrighingCount(loopId);
                                    if (isUpdateView) {
                                        Phone.UserRoom.UpdataDeviceStatus(device);
                                        Phone.UserLightPage.UpdateStatus(loopId, value);
                                        Phone.UserDeviceToLight.UpdateStatus(loopId, value);
                                        Phone.UserFan.UpdataFanView(loopId, value);
                                        Phone.User3Fan.UpdataFan3View(loopId, usefullBytes[2]);
                                        Phone.UserDeviceToFan.UpdataStatus(loopId, value);
                                        Phone.UserDeviceToSocket.UpdateStatus(loopId, value);

                                    }
                                }

                            }
                        }
                        break;
                    // Analog value reply. Byte 0 holds the data type in its low six bits, byte 1
                    // the loop, and bytes 2–3 a big-endian value. A value is written only when the
                    // data type matches the device type, e.g. data type 9 is applied only to a
                    // PM2.5 sensor.
                    case Command.ReadAnalogValueACK:
                        foreach (var rm in Room.Lists) {
                            foreach (var device in rm.DeviceList) {
                                if (device.SubnetID == subnetID && device.DeviceID == deviceID && device.LoopID == usefullBytes[1]) {

                                    // For an energy switch, bytes 2–3 are an energy reading that
                                    // only goes to the phone pages. The break stops the scan of
                                    // this room once it is handled, and on the pad it stops the
                                    // scan without doing anything.
                                    if (device.Type == DeviceType.LightEnergySwitch) {
                                        var loopId = device.CommonLoopID;
                                        if (Application.IsPad) break;
                                        Phone.UserDeviceToSocket.UpdataEnergy(loopId, usefullBytes[2] * 256 + usefullBytes[3]);
                                        Phone.UserRoom.UpdataEnergy(device.Type + "_" + loopId, usefullBytes[2] * 256 + usefullBytes[3]);
                                        break;
                                    }

                                    // Masking with 0x3f drops the top two bits of byte 0. Example:
                                    // 0x47 gives type 7, which is applied to CO2.
                                    var DataType = usefullBytes[0]&0x3f;
                                    if (DataType == 9 && device.Type == DeviceType.SensorPM25) {
                                        var cruPM25 = (usefullBytes[2] & 0xff) * 256 + (usefullBytes[3] & 0xff);
                                        (device as SensorPM25).CurrentPM25 = cruPM25;
                                    } else if (DataType == 7 && device.Type == DeviceType.SensorCO2) {
                                        var cruCO2 = (usefullBytes[2] & 0xff) * 256 + (usefullBytes[3] & 0xff);
                                        (device as SensorCO2).CurrentCO2 = cruCO2;
                                    } else if (DataType == 5 && device.Type == DeviceType.SensorHumidity) {
                                        var cruHumidity = (usefullBytes[2] & 0xff) * 256 + (usefullBytes[3] & 0xff);
                                        (device as SensorHumidity).CurrentHumidity = cruHumidity;
                                    } else if (DataType == 1 && device.Type == DeviceType.SensorTemperature) {
                                        // Temperature uses byte 2 only for its top bit, the sign,
                                        // and byte 3 as the magnitude. Example: 0x80, 5 gives −5;
                                        // 0x00, 22 gives 22.
                                        if (usefullBytes[2] >> 7 == 0) {
                                            var cruTemperature = usefullBytes[3] & 0xff;
                                            (device as SensorTemperature).CurrentTemperature = cruTemperature;
                                        } else {
                                            var cruTemperature = 0 - (usefullBytes[3] & 0xff);
                                            (device as SensorTemperature).CurrentTemperature = cruTemperature;
                                        }
                                    } else if (DataType == 12 && device.Type == DeviceType.SensorTVOC) {
                                        var cruTVOC = (usefullBytes[2] & 0xff) * 256 + (usefullBytes[3] & 0xff);
                                        (device as SensorTVOC).CurrentTVOC = cruTVOC;
                                    }
                                }
                            }
                        }
                        break;
                    // Color reply. Byte 0 is the loop and byte 1 the level, applied only to RGB
                    // devices. Their page key adds "RGB" to the loop key (e.g. "1_20_3RGB") to
                    // keep them apart from plain loops.
                    case Command.SetLogicLoopColorACK:
                    case Command.ReadLogicLoopColorACK:
                        foreach (var rm in Room.Lists) {
                            foreach (var device in rm.DeviceList) {
                                if (device.SubnetID == subnetID && device.DeviceID == deviceID && device.LoopID == usefullBytes[0]) {
                                    device.LastUpdateTime = DateTime.Now;
                                    if (device.Type == DeviceType.LightRGB) {
                                        (device as LightLogic).CurrentBrightness = usefullBytes[1];
                                        var loopId = device.CommonLoopID + "RGB";
                                        if (Application.IsPad) {
                                            Phone.UserLightPage.UpdateStatus(loopId, usefullBytes[1]);
                                            Phone.UserDeviceToLight.UpdateStatus(loopId, usefullBytes[1]);
                                        } else {
                                            Phone.UserRoom.UpdataDeviceStatus(device);
                                            Phone.UserLightPage.UpdateStatus(loopId, usefullBytes[1]);
                                            Phone.UserDeviceToLight.UpdateStatus(loopId, usefullBytes[1]);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // All floor heating replies are handed to the device, which decodes the whole
                    // payload itself. Byte 0 is the loop, and three device types share this
                    // handling.
                    case Command.SetFoolHeatACK:
                    case Command.ReadFoolHeatACK:
                    case Command.Serverx_FH_CMD_ACK:
                        foreach (var rm in Room.Lists) {
                            var device = rm.DeviceList.Find(obj => obj.SubnetID == subnetID && obj.DeviceID == deviceID && obj.LoopID == usefullBytes[0] && (obj.Type == DeviceType.FoolHeat || obj.Type == DeviceType.FoolHeatPanel || obj.Type == DeviceType.JMFoolHeat));
                            if (device != null) {
                                (device as FoolHeat).Serverx_FH_CMD(FoolHeat.CommandType.Null, usefullBytes);
                            }
                        }
                        break;
                    // Phone only. Byte 1 is the loop and byte 2 the state. Both lock and sensor
                    // pages get the raw values, and motion sensors at that loop also store the
                    // state and redraw.
                    case Command.ReadDryContactStatusACK:
                    case Command.BroadcastDryContactStatus:
                        if (!Application.IsPad) {
                            Phone.DoorLockRelayPage.UpdateStatus(subnetID, deviceID, usefullBytes[1], usefullBytes[2]);
                            Phone.ValsanixSensorPage.UpdateStatus(subnetID, deviceID, usefullBytes[1], usefullBytes[2]);
                            foreach (var rm in Room.Lists) {
                                foreach (var device in rm.DeviceList) {
                                    if (device.SubnetID == subnetID && device.DeviceID == deviceID && device.LoopID == usefullBytes[1]) {
                                        device.LastUpdateTime = DateTime.Now;
                                        if (device.Type == DeviceType.SensorMobileDetection) {
                                            (device as SenMobileDetection).Status = usefullBytes[2];
                                            Phone.UserRoom.UpdataDeviceStatus(device);
                                            Phone.ValsanixSensorListPage.UpdateStatus(device);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Used only when the packet comes from the configured climate host; bytes 0
                    // and 1 are passed to its home page.
                    case Command.ReadHornLoopAlarmACK:
                    case Command.SetCommonACK:
                        if (Room.ACZalnetorHost != null && Room.ACZalnetorHost.SubnetID == subnetID && Room.ACZalnetorHost.DeviceID == deviceID) {
                            if (!Application.IsPad)
                                Phone.ACZalnetorHomePage.UpdateZalnetorModeStatus(usefullBytes[0], usefullBytes[1]);
                        }
                        break;
                    // Byte 0 is the door lock loop, and byte 1 is stored as DoorLockNum. Nothing
                    // is saved or redrawn here.
                    case Command.ReadDoorLockClockACK:
                        foreach (var rm in Room.Lists) {
                            foreach (var device in rm.DeviceList) {
                                if (device.SubnetID == subnetID && device.DeviceID == deviceID && device.LoopID == usefullBytes[0] && device.Type == DeviceType.DoorLock) {
                                    device.LastUpdateTime = DateTime.Now;
                                    (device as DoorLock).DoorLockNum = usefullBytes[1];
                                }
                            }
                        }
                        break;
                    // Phone only. Byte 0 and byte 2 go to both lock pages; byte 1 is not used.
                    case Command.BroadcastDoorLockStateAndAlarm:
                        if (!Application.IsPad) {
                            Phone.UserDryContact.UpdataView(subnetID, deviceID, usefullBytes[0], usefullBytes[2]);
                            Phone.DoorLockYalePage.UpdateStatus(subnetID, deviceID, usefullBytes[0], usefullBytes[2]);
                        }
                        break;
                    // Curtain reply. Byte 0 is the loop, byte 1 the state or position.
                    // LastUpdateTime is set for every device at this address before the type
                    // checks, even ones that are not curtains.
                    case Command.UpdataCurtainModelStutasACK:
                    case Command.ReadCurtainStutasACK:
                        foreach (var rm in Room.Lists) {
                            foreach (var device in rm.DeviceList) {
                                if (device.SubnetID == subnetID && device.DeviceID == deviceID) {
                                    device.LastUpdateTime = DateTime.Now;
                                    if (device.Type == DeviceType.CurtainModel) {
                                        // A zero state is ignored for this curtain type, so the
                                        // previous state and page stay as they are.
                                        if (device.LoopID == usefullBytes[0] && usefullBytes[1] != 0) {
                                            (device as CurtainModel).Status = (CurtainStatus)usefullBytes[1];
                                            device.obj5 = usefullBytes[1];
                                            Phone.UserCurtainPage.UpdateStatus(device);
                                            Phone.UserDeviceToCurtains.UpdateStata(device);
                                        }
                                    } else if (device.Type == DeviceType.CurtainRoller) {
                                        // For roller curtains, byte 0 of 0x11 or more is a
                                        // position report for loop byte0 − 0x10. Example: 0x12, 60
                                        // means loop 2 at position 60, stored as Open with obj5 =
                                        // 1; position 0 gives Close with obj5 = 2.
                                        if (usefullBytes[0] >= 0x10 + 1) {
                                            if (device.LoopID == usefullBytes[0] - 0x10) {
                                                (device as CurtainRoller).CurtainProress = usefullBytes[1];
                                                if (usefullBytes[1] > 0) {
                                                    (device as CurtainRoller).Status = CurtainStatus.Open;
                                                    device.obj5 = 1;
                                                } else {
                                                    (device as CurtainRoller).Status = CurtainStatus.Close;
                                                    device.obj5 = 2;
                                                }
                                                Phone.UserCurtainPage.UpdateStatus(device);
                                                Phone.UserDeviceToCurtains.UpdateStata(device);
                                            }
                                        } else {
                                            // Otherwise byte 0 is the loop and a non-zero byte 1
                                            // is the state. The pages are refreshed even when the
                                            // state is zero.
                                            if (device.LoopID == usefullBytes[0]) {
                                                if (usefullBytes[1] != 0) {
                                                    device.obj5 = usefullBytes[1];
                                                    (device as CurtainRoller).Status = (CurtainStatus)usefullBytes[1];
                                                }
                                                Phone.UserCurtainPage.UpdateStatus(device);
                                                Phone.UserDeviceToCurtains.UpdateStata(device);
                                            }
                                        }
                                    } else if (device.Type == DeviceType.CurtainTrietex) {
                                        // Same position and state rules as the roller branch,
                                        // applied to this curtain type.
                                        if (usefullBytes[0] >= 0x10 + 1) {
                                            if (device.LoopID == usefullBytes[0] - 0x10) {
                                                (device as CurtainTrietex).CurtainProress = usefullBytes[1];
                                                if (usefullBytes[1] > 0) {
                                                    (device as CurtainTrietex).Status = CurtainStatus.Open;
                                                    device.obj5 = 1;
                                                } else {
                                                    (device as CurtainTrietex).Status = CurtainStatus.Close;
                                                    device.obj5 = 2;
                                                }
                                                Phone.UserCurtainPage.UpdateStatus(device);
                                                Phone.UserDeviceToCurtains.UpdateStata(device);
                                            }
                                        } else {
                                            if (device.LoopID == usefullBytes[0]) {
                                                if (usefullBytes[1] != 0) {
                                                    device.obj5 = usefullBytes[1];
                                                    (device as CurtainTrietex).Status = (CurtainStatus)usefullBytes[1];
                                                }
                                                Phone.UserCurtainPage.UpdateStatus(device);
                                                Phone.UserDeviceToCurtains.UpdateStata(device);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // JSON reply from a networked player, decoded from UTF-8. Invalid JSON or a
                    // sid that is not hex throws and ends in the outer catch. The "sid" hex text
                    // is an address packed into one 64-bit number.
                    case Command.SonosControlACK: {
                            var str = Encoding.UTF8.GetString(usefullBytes);
                            if (str == null)
                                return;
                            JObject response = JObject.Parse(str);
                            if (response == null) { return; }

                            var sidVal = response["sid"]?.ToString();
                            if (sidVal == null) return;
                            var addrParam = Convert.ToUInt64(sidVal, 16);

                            // Fields by bit range: 40–47 gateway, 32–39 subnet, 16–23 modifiers,
                            // 0–15 device. Example: sid "01020023000A" gives gateway 1, subnet 2,
                            // modifiers 0x23 and device 10, so the key is "1_2_10".
                            var modifiers = (byte)((addrParam >> 16) & 0xff);
                            var gateway = (byte)((addrParam >> 40) & 0xff);
                            var subnet = (byte)((addrParam >> 32) & 0xff);
                            var device = (ushort)((addrParam >> 0) & 0xffff);

                            var sonosKey = gateway.ToString() + "_" + subnet.ToString() + "_" + device.ToString();
                            foreach (var sonos in SonosMusic.SonosMusicList) {
                                // A player is updated only when its key matches and the sid is one
                                // it registered, so replies for other sessions are skipped.
                                if (sonos.CommonLoopID == sonosKey && sonos.sidlist.Contains(sidVal)) {
                                    var ret = Convert.ToBoolean(response["event"]["success"]);
                                    var data = response["event"]["data"];
                                    // Only successful replies with modifiers 35 are applied.
                                    // Players with ServerClientType −1 take just the volume; the
                                    // others take the whole play state and a timestamp.
                                    if (ret == true && modifiers == 35) {
                                        if (sonos.ServerClientType == -1) {
                                            sonos.sonosPlayStatus.vol = data["playerVolume"]?.ToString();
                                        } else {
                                            sonos.sonosPlayStatus.vol = data["playerVolume"]?.ToString();
                                            sonos.sonosPlayStatus.positionMillis = data.Value<int>("positionMillis");
                                            sonos.sonosPlayStatus.durationMillis = data.Value<int>("durationMillis");
                                            sonos.sonosPlayStatus.playModes = data.Value<int>("playModes");
                                            sonos.sonosPlayStatus.playbackState = data.Value<int>("playbackState");
                                            sonos.sonosPlayStatus.mute = Convert.ToBoolean(data["muted"]);
                                            sonos.sonosPlayStatus.DateTime = DateTime.Now;
                                            // When the playback state equals 4, the stored song,
                                            // artist, album and image are left as they were.
                                            if (sonos.sonosPlayStatus.playbackState != 4) {
                                                sonos.sonosPlayStatus.songName = data["songName"]?.ToString();
                                                sonos.sonosPlayStatus.artist = data["artist"]?.ToString();
                                                sonos.sonosPlayStatus.album = data["album"]?.ToString();
                                                sonos.sonosPlayStatus.imageUrl = data["imageUrl"]?.ToString();
                                            }
                                        }
                                    }
                                }

                            }
                            break;
                        }
                    // Text reply from a music module, decoded with the GB2312 property and split
                    // on commas. The first field is both a zone header and, from its fourth
                    // character on, the name of a display message. It is parsed once for each room
                    // that holds a music module at this address.
                    case Command.ControlMusicModel1ACK:
                        foreach (var rm in Room.Lists) {
                            var device = rm.DeviceList.Find(obj => obj.Type == DeviceType.MusicModel && obj.SubnetID == subnetID && obj.DeviceID == deviceID);
                            if (device != null) {
                                MusicModel musicModel = device as MusicModel;
                                string[] strArray = MyEncodingGB2312.GetString(usefullBytes).Split(',');
                                string header = strArray[0];
                                if (header.StartsWith("#Z")) {
                                    if (strArray.Length > 3) {
                                        // Status line. Example: "#Z1,ON,SRC3,VOL20\r\n" gives
                                        // ZoneID "1", SourceID "3" and CurVol "20"; the trailing
                                        // CR and LF are removed from the volume.
                                        if (strArray[0].StartsWith("#Z") && strArray[1] == "ON" && strArray[2].StartsWith("SRC") && strArray[3].StartsWith("VOL")) {
                                            musicModel.ZoneID = strArray[0].Replace("#Z", "");
                                            musicModel.SourceID = strArray[2].Replace("SRC", "");
                                            musicModel.CurVol = strArray[3].Replace("VOL", "").TrimEnd(new char[] { (char)13, (char)10 });
                                        }
                                    }
                                }
                                // Drops the first three characters. Example: "#Z1DISPLINE4" leaves
                                // "DISPLINE4", which assumes a one-character zone number.
                                if (header.Length > 3) {
                                    header = header.Substring(3, header.Length - 3);
                                    byte[] destinationArray = null;
                                    switch (header) {
                                        // Song title as UTF-16 text from byte 14 on, in big-endian
                                        // pairs. It runs until a 0x00 0x03 pair or the end of the
                                        // payload. Each pair is swapped because Encoding.Unicode
                                        // is little-endian. Example: 00 41 becomes 41 00, giving
                                        // "A".
                                        case "DISPLINE4": {
                                                int length = 0;
                                                int index2 = 14;
                                                while (index2 < usefullBytes.Length &&
                                               (usefullBytes[index2] != 0 || usefullBytes[index2 + 1] != 3)) {
                                                    length += 2;
                                                    index2 += 2;
                                                }
                                                destinationArray = new byte[length];
                                                for (int j = 0; j < destinationArray.Length; j += 2) {
                                                    destinationArray[j + 1] = usefullBytes[14 + j];
                                                    destinationArray[j] = usefullBytes[14 + j + 1];
                                                }
                                                string song = Encoding.Unicode.GetString(destinationArray);
                                                musicModel.curPlayMusicName = song;
                                                break;
                                            }
                                        case "DISPLINE1": {
                                                // Text runs from byte 14 and excludes the last 4
                                                // bytes, so its length is total − 18. The same byte
                                                // swap applies.
                                                destinationArray = new byte[usefullBytes.Length - 4 - 14];
                                                int byteIndex = 14;
                                                for (int j = 0; j < destinationArray.Length; j += 2) {
                                                    destinationArray[j + 1] = usefullBytes[byteIndex++];
                                                    destinationArray[j] = usefullBytes[byteIndex++];
                                                }
                                                string song = Encoding.Unicode.GetString(destinationArray);
                                                int listNumber = 0;
                                                // Example: "L:12/30" gives list 12, stored as "012".
                                                // Numbers are padded to three digits: 5 becomes
                                                // "005" and 123 stays "123". Without the prefix or a
                                                // slash, curListNumber is left unchanged.
                                                if (song.StartsWith("L:")) {
                                                    song = song.Replace("L:", "");
                                                    if (song.Contains("/")) {
                                                        listNumber = int.Parse(song.Split(new char[] { '/' })[0]);
                                                        musicModel.curListNumber = (listNumber < 10) ? ("00" + listNumber) : ((listNumber < 100) ? ("0" + listNumber) : ("" + listNumber));
                                                    }
                                                }
                                                break;
                                            }
                                        case "DISPLINE2": {
                                                destinationArray = new byte[usefullBytes.Length - 4 - 14];
                                                int byteIndex = 14;
                                                for (int j = 0; j < destinationArray.Length; j += 2) {
                                                    destinationArray[j + 1] = usefullBytes[byteIndex++];
                                                    destinationArray[j] = usefullBytes[byteIndex++];
                                                }
                                                string line = Encoding.Unicode.GetString(destinationArray);
                                                string listName = line;
                                                // Example: "Jazz.PLS" gives "Jazz". Names without
                                                // ".PLS" are kept whole; with it, everything after
                                                // the first dot is dropped.
                                                if (line.Contains(".PLS")) {
                                                    listName = line.Split('.')[0];
                                                }

                                                musicModel.curMusicListName = listName;
                                                break;
                                            }
                                        case "DISPLINE3": {
                                                destinationArray = new byte[usefullBytes.Length - 4 - 14];
                                                int byteIndex = 14;
                                                for (int j = 0; j < destinationArray.Length; j += 2) {
                                                    destinationArray[j + 1] = usefullBytes[byteIndex++];
                                                    destinationArray[j] = usefullBytes[byteIndex++];
                                                }
                                                string line = Encoding.Unicode.GetString(destinationArray);
                                                int songNumber = 0;
                                                // Example: "S:7/99" gives "007". Without the prefix
                                                // or a slash the number stays 0, so "000" is stored.
                                                if (line.StartsWith("S:")) {
                                                    line = line.Replace("S:", "");
                                                    if (line.Contains("/")) {
                                                        songNumber = int.Parse(line.Split(new char[] { '/' })[0]);
                                                    }
                                                }

                                                musicModel.curSongNumber = ((songNumber < 10) ? ("00" + songNumber) : ((songNumber < 100) ? ("0" + songNumber) : ("" + songNumber)));
                                                break;
                                            }
                                        case "DISPINFO":
                                            // Play info line. SoundGenerator is the third
                                            // character of the first field. The status digit is
                                            // the seventh character of the fourth field: "STATUS2"
                                            // gives Pause, and any other digit gives Play.
                                            if (strArray[1].StartsWith("DUR") && strArray[2].StartsWith("POS") &&
                                                strArray[3].StartsWith("STATUS")) {
                                                musicModel.SoundGenerator = strArray[0][2].ToString();
                                                musicModel.musicTime = strArray[1].Replace("DUR", "");
                                                musicModel.musicPalyTime = strArray[2].Replace("POS", "");
                                                musicModel.musicCurPalyStatus = strArray[3][6].ToString();
                                                musicModel.PlayStatus = (musicModel.musicCurPalyStatus == "2")
                                                    ? MusicModel.Status.Pause
                                                    : MusicModel.Status.Play;
                                                musicModel.LastDateTime = DateTime.Now;
                                            }
                                            break;
                                        case "DISPMODE":
                                            // The play mode is the seventh character of the second
                                            // field, parsed as a number; shorter fields leave it
                                            // unchanged.
                                            if (7 <= strArray[1].Length) {
                                                musicModel.playMode = int.Parse(strArray[1].Substring(6, 1));
                                                Utlis.WriteLine("DISPMODE=====" + musicModel.playMode);
                                            }

                                            break;
                                    }
                                }
                            }
                        }
                        break;
                    // Panel temperature type reply. The device is matched with byte 0 as the loop,
                    // and the same byte 0 is stored as TemperatureMode.
                    case Command.ReadPanelTempTypeACK:
                        foreach (var rm in Room.Lists) {
                            foreach (var device in rm.DeviceList) {
                                if (device.SubnetID == subnetID && device.DeviceID == deviceID && device.LoopID == usefullBytes[0]) {
                                    device.LastUpdateTime = DateTime.Now;
                                    if (device.Type == DeviceType.ACPanel) {
                                        (device as ACPanel).TemperatureMode = usefullBytes[0];
                                    }
                                }
                            }
                        }
                        break;
                    case Command.ReadACModeACK:
                    case Command.SetACModeACK:
                        // Replies from the configured climate host update its loop list only: byte
                        // 0 is the loop, and the first matching loop is updated. The return keeps
                        // room devices from seeing the packet.
                        if (Room.ACZalnetorHost != null && Room.ACZalnetorHost.SubnetID == subnetID && Room.ACZalnetorHost.DeviceID == deviceID) {
                            foreach (var acm in Room.ACZalnetorHost.mACZalnetorLoopList) {
                                if (acm.LoopID == usefullBytes[0]) {
                                    acm.TemperatureMode = usefullBytes[1];
                                    acm.IndoorTemperature = usefullBytes[2];
                                    acm.RealModeAndFanSpeed = usefullBytes[7];
                                    acm.Power = usefullBytes[8];
                                    acm.SetMode = usefullBytes[9];
                                    acm.SetFanSpeed = usefullBytes[10];
                                    acm.SetTemperature = usefullBytes[11];
                                    acm.IndoorHumidity = usefullBytes[12];
                                    acm.LastUpdateTime = DateTime.Now;
                                    if (!Application.IsPad) {
                                        Phone.ACZalnetorHomePage.UpdateACStatus(acm);
                                        Phone.ACZalnetorDevicePage.UpdateACStatus(acm);
                                    }
                                    break;
                                }
                            }
                            return;
                        }
                        foreach (var rm in Room.Lists) {
                            foreach (var device in rm.DeviceList) {
                                if (device.SubnetID == subnetID && device.DeviceID == deviceID && device.LoopID == usefullBytes[0]) {
                                    device.LastUpdateTime = DateTime.Now;
                                    // Only air-conditioning types take these fields. Byte 0 is the
                                    // loop. Bytes 1–10 give the mode, indoor temperature, four
                                    // target temperatures, actual mode and fan, power, set mode
                                    // and set fan; byte 12 gives the swing setting.
                                    if (device.Type == DeviceType.HVAC || device.Type == DeviceType.ACPanel || device.Type == DeviceType.ACInfrared || device.Type == DeviceType.LongXiAC) {
                                        if (device.Type == DeviceType.LongXiAC) {
                                            var ac = device as LongXiAC;
                                            ac.TemperatureMode = usefullBytes[1];
                                            ac.IndoorTemperature = usefullBytes[2];
                                            ac.CoolTemperature = usefullBytes[3];
                                            ac.HeatTemperature = usefullBytes[4];
                                            ac.AutoTemperature = usefullBytes[5];
                                            ac.ChuShiTemperature = usefullBytes[6];
                                            ac.RealModeAndFanSpeed = usefullBytes[7];
                                            ac.Power = usefullBytes[8];
                                            ac.SetMode = usefullBytes[9];
                                            ac.SetFanSpeed = usefullBytes[10];
                                            ac.Wave = usefullBytes[12];
                                            // Exactly 23 bytes add the extended readings. Outdoor
                                            // temperature above 50 means negative and is stored as
                                            // a byte. Example: 55 gives (byte)−5, i.e. 251, while
                                            // 30 stays 30. TVOC and PM2.5 are big-endian pairs.
                                            if (usefullBytes.Length == 23) {
                                                ac.ElectricHeating = usefullBytes[15];
                                                ac.Antifreeze = usefullBytes[16];
                                                ac.OutTemp = usefullBytes[17] > 50 ? (byte)(0 - (usefullBytes[17] - 50)) : usefullBytes[17];
                                                ac.Humidity = usefullBytes[18];
                                                ac.TVOC = usefullBytes[19] * 256 + usefullBytes[20];
                                                ac.PM25 = usefullBytes[21] * 256 + usefullBytes[22];
                                            }

                                            if (!Application.IsPad) {
                                                Phone.UserLongXiACPage.UpdateStatus(ac);
                                                Phone.UserDeviceToAC.UpdateStatus(ac);
                                                Phone.UserRoom.UpdataDeviceStatus(ac);
                                            }
                                        } else {
                                            var ac = device as AC;
                                            ac.TemperatureMode = usefullBytes[1];
                                            ac.IndoorTemperature = usefullBytes[2];
                                            ac.CoolTemperature = usefullBytes[3];
                                            ac.HeatTemperature = usefullBytes[4];
                                            ac.AutoTemperature = usefullBytes[5];
                                            ac.ChuShiTemperature = usefullBytes[6];
                                            ac.RealModeAndFanSpeed = usefullBytes[7];
                                            ac.Power = usefullBytes[8];
                                            ac.SetMode = usefullBytes[9];
                                            ac.SetFanSpeed = usefullBytes[10];
                                            ac.ShaoFanMode = usefullBytes[12];
                                            if (!Application.IsPad) {
                                                Phone.UserACPage.UpdateStatus(ac);
                                                Phone.UserDeviceToAC.UpdateStatus(ac);
                                                Phone.UserRoom.UpdataDeviceStatus(ac);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Panel temperature broadcast. Byte 1 is the indoor temperature for every AC
                    // or floor heating panel at this address; the loop is not checked and the pad
                    // is not excluded.
                    case Command.PanleBroadcastTemp:
                    case Command.ReadPanleTempACK:
                        foreach (var rm in Room.Lists) {
                            foreach (var device in rm.DeviceList) {
                                if (device.SubnetID == subnetID && device.DeviceID == deviceID) {
                                    if (device.Type == DeviceType.ACPanel) {
                                        (device as ACPanel).IndoorTemperature = usefullBytes[1];
                                        Phone.UserACPage.UpdateIndoorTemp(device.CommonLoopID, usefullBytes[1]);
                                    } else if (device.Type == DeviceType.FoolHeatPanel) {
                                        (device as FoolHeatPanel).IndoorTemperature = usefullBytes[1];
                                        Phone.UserFHPage.UpdateIndoorTemp((device as FoolHeatPanel).CommonLoopID, usefullBytes[1]);
                                    }
                                }
                            }
                        }
                        break;
                    case Command.InstructionPanelKeyACK:
                    case Command.ReadInstructionPanelKeyACK:
                        // Loop for the panel key reply: a 2-byte payload means loop 1, a 3-byte
                        // payload carries the loop in byte 2, and any other length is ignored.
                        var byte1 = 0;
                        if (usefullBytes.Length == 2) {
                            byte1 = 1;
                        } else if (usefullBytes.Length == 3) {
                            byte1 = usefullBytes[2];
                        } else {
                            break;
                        }
                        foreach (var rm in Room.Lists) {
                            foreach (var device in rm.DeviceList) {
                                if (device.SubnetID == subnetID && device.DeviceID == deviceID && device.LoopID == byte1) {
                                    device.LastUpdateTime = DateTime.Now;
                                    if (device.Type == DeviceType.ACPanel) {
                                        var acPanel = device as ACPanel;
                                        // Byte 0 is the key code and byte 1 its value. A target
                                        // temperature becomes the working temperature only when it
                                        // belongs to the current mode (cool 0, heat 1, auto 3,
                                        // mode 4 for the last key). Example: SetMode 1 with key
                                        // 0x07 value 24 sets HeatTemperature and SetTemperature to
                                        // 24 and redraws; with SetMode 0 only HeatTemperature
                                        // changes.
                                        switch (usefullBytes[0]) {
                                            case 0x03:
                                                acPanel.Power = usefullBytes[1];
                                                Phone.UserACPage.UpdatePower(acPanel.CommonLoopID, usefullBytes[1]);
                                                Phone.UserDeviceToAC.UpdatePower(acPanel.CommonLoopID, usefullBytes[1]);
                                                // Room tiles are keyed by "<type>_<loop key>",
                                                // unlike the pages, which use the loop key alone.
                                                Phone.UserRoom.Update_ACPanel_Power(acPanel.Type.ToString() + "_" + acPanel.CommonLoopID, usefullBytes[1]);
                                                break;
                                            case 0x04:
                                                acPanel.CoolTemperature = usefullBytes[1];
                                                if (acPanel.SetMode == 0) {
                                                    acPanel.SetTemperature = usefullBytes[1];
                                                    Phone.UserACPage.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserDeviceToAC.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserRoom.Update_ACPanel_WorkingTemp(acPanel.Type.ToString() + "_" + acPanel.CommonLoopID, usefullBytes[1], acPanel.TemperatureMode);
                                                }
                                                break;
                                            case 0x05:
                                                acPanel.SetFanSpeed = usefullBytes[1];
                                                Phone.UserACPage.UpdateSetFanSpeed(acPanel.CommonLoopID, usefullBytes[1]);
                                                Phone.UserDeviceToAC.UpdateFanSpeed(acPanel.CommonLoopID, usefullBytes[1]);
                                                Phone.UserRoom.Update_ACPanel_FanIcon(acPanel.Type.ToString() + "_" + acPanel.CommonLoopID, usefullBytes[1]);
                                                break;
                                            case 0x06:
                                                acPanel.SetMode = usefullBytes[1];
                                                Phone.UserACPage.UpdateSetMode(acPanel.CommonLoopID, usefullBytes[1]);
                                                Phone.UserDeviceToAC.UpdateSetMode(acPanel.CommonLoopID, usefullBytes[1]);
                                                Phone.UserRoom.Update_ACPanel_ModeIcon(acPanel.Type.ToString() + "_" + acPanel.CommonLoopID, usefullBytes[1]);
                                                break;
                                            case 0x07:
                                                acPanel.HeatTemperature = usefullBytes[1];
                                                if (acPanel.SetMode == 1) {
                                                    acPanel.SetTemperature = usefullBytes[1];
                                                    Phone.UserACPage.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserDeviceToAC.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserRoom.Update_ACPanel_WorkingTemp(acPanel.Type.ToString() + "_" + acPanel.CommonLoopID, usefullBytes[1], acPanel.TemperatureMode);
                                                }
                                                break;
                                            case 0x08:
                                                acPanel.AutoTemperature = usefullBytes[1];
                                                if (acPanel.SetMode == 3) {
                                                    acPanel.SetTemperature = usefullBytes[1];
                                                    Phone.UserACPage.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserDeviceToAC.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserRoom.Update_ACPanel_WorkingTemp(acPanel.Type.ToString() + "_" + acPanel.CommonLoopID, usefullBytes[1], acPanel.TemperatureMode);
                                                }
                                                break;
                                            case 0x13:
                                                acPanel.ChuShiTemperature = usefullBytes[1];
                                                if (acPanel.SetMode == 4) {
                                                    acPanel.SetTemperature = usefullBytes[1];
                                                    Phone.UserACPage.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserDeviceToAC.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserRoom.Update_ACPanel_WorkingTemp(acPanel.Type.ToString() + "_" + acPanel.CommonLoopID, usefullBytes[1], acPanel.TemperatureMode);
                                                }
                                                break;
                                        }
                                    } else if (device.Type == DeviceType.FoolHeatPanel) {
                                        var acPanel = device as FoolHeatPanel;
                                        switch (usefullBytes[0]) {
                                            case 0x14:
                                                acPanel.Status = usefullBytes[1];
                                                Phone.UserDeviceToFH.UpdatePower(acPanel.CommonLoopID, usefullBytes[1]);
                                                Phone.UserFHPage.UpdatePower(acPanel.CommonLoopID, usefullBytes[1]);
                                                Phone.UserRoom.Update_FoolHeatPanel_Power(acPanel.Type.ToString() + "_" + acPanel.CommonLoopID, usefullBytes[1]);
                                                break;
                                            case 0x15:
                                                // A new temperature type is stored and then the
                                                // matching setpoint is requested. The answer comes
                                                // back through this same branch as keys 0x19–0x1c.
                                                // Example: type 2 requests key 2 + 0x18 = 0x1a,
                                                // whose reply sets DayTemperature and, because the
                                                // type is 2, the working temperature.
                                                acPanel.TemperatureType = usefullBytes[1];
                                                Phone.UserFHPage.UpdateWorkingMode(acPanel.CommonLoopID, usefullBytes[1]);
                                                // Type 5 asks for key 0x1a or 0x1b depending on the
                                                // stored Timer, with an extra byte in the request.
                                                if (usefullBytes[1] == 5) {
                                                    if (acPanel.Timer == 0) {
                                                        Control.ControlBytesSend(Command.ReadInstructionPanelKey, acPanel.SubnetID, acPanel.DeviceID, new byte[] { 0x1a, 0x02, acPanel.LoopID });
                                                    } else {
                                                        Control.ControlBytesSend(Command.ReadInstructionPanelKey, acPanel.SubnetID, acPanel.DeviceID, new byte[] { 0x1b, 0x03, acPanel.LoopID });
                                                    }
                                                } else {
                                                    Control.ControlBytesSend(Command.ReadInstructionPanelKey, acPanel.SubnetID, acPanel.DeviceID, new byte[] { (byte)(usefullBytes[1] + 0x18), acPanel.LoopID });
                                                }
                                                break;
                                            case 0x19:
                                                // Each setpoint key stores its value, and it becomes
                                                // the working temperature only when TemperatureType
                                                // selects it: 0x19 with type 1, 0x1a with 2, 0x1b
                                                // with 3, 0x1c with 4.
                                                acPanel.NormalTemperature = usefullBytes[1];
                                                if (acPanel.TemperatureType == 1) {
                                                    acPanel.WorkingTemperature = usefullBytes[1];
                                                    Phone.UserDeviceToFH.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserFHPage.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserRoom.Update_FoolHeatPanel_WorkingTemp(acPanel.Type.ToString() + "_" + acPanel.CommonLoopID, usefullBytes[1]);
                                                }
                                                break;
                                            case 0x1a:
                                                acPanel.DayTemperature = usefullBytes[1];
                                                if (acPanel.TemperatureType == 2) {
                                                    acPanel.WorkingTemperature = usefullBytes[1];
                                                    Phone.UserDeviceToFH.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserFHPage.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserRoom.Update_FoolHeatPanel_WorkingTemp(acPanel.Type.ToString() + "_" + acPanel.CommonLoopID, usefullBytes[1]);
                                                }
                                                break;
                                            case 0x1b:
                                                acPanel.NightTemperature = usefullBytes[1];
                                                if (acPanel.TemperatureType == 3) {
                                                    acPanel.WorkingTemperature = usefullBytes[1];
                                                    Phone.UserDeviceToFH.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserFHPage.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserRoom.Update_FoolHeatPanel_WorkingTemp(acPanel.Type.ToString() + "_" + acPanel.CommonLoopID, usefullBytes[1]);
                                                }
                                                break;
                                            case 0x1c:
                                                acPanel.AwayTemperature = usefullBytes[1];
                                                if (acPanel.TemperatureType == 4) {
                                                    acPanel.WorkingTemperature = usefullBytes[1];
                                                    Phone.UserDeviceToFH.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserFHPage.UpdateWorkingTemp(acPanel.CommonLoopID, usefullBytes[1]);
                                                    Phone.UserRoom.Update_FoolHeatPanel_WorkingTemp(acPanel.Type.ToString() + "_" + acPanel.CommonLoopID, usefullBytes[1]);
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case Command.Read_Air_Condition_Set_ack:
                        // Loop 1 unless the reply has 11 bytes, in which case byte 10 holds it.
                        // Any other length also uses loop 1.
                        var byte0 = 1;
                        if (usefullBytes.Length == 10) {

                        } else if (usefullBytes.Length == 11) {
                            byte0 = usefullBytes[10];
                        }
                        foreach (var rm in Room.Lists) {
                            var device = rm.DeviceList.Find(obj => obj.SubnetID == subnetID && obj.DeviceID == deviceID && obj.LoopID == byte0 && obj.Type == DeviceType.ACPanel);
                            if (device != null) {
                                device.LastUpdateTime = DateTime.Now;
                                var ac = device as ACPanel;
                                ac.Power = usefullBytes[0];
                                ac.CoolTemperature = usefullBytes[1];
                                // Byte 2 packs two values: the high nibble is the mode and the low
                                // nibble the fan speed. Example: 0x32 gives mode 3 and fan 2.
                                // Bytes 3 and 6 are not read.
                                ac.SetMode = (byte)(usefullBytes[2] >> 4);
                                ac.SetFanSpeed = (byte)(usefullBytes[2] & 0x0f);
                                ac.SetTemperature = usefullBytes[4];
                                ac.HeatTemperature = usefullBytes[5];
                                ac.AutoTemperature = usefullBytes[7];
                                ac.ChuShiTemperature = usefullBytes[8];
                                ac.ShaoFanMode = usefullBytes[9];
                                if (!Application.IsPad) {
                                    Phone.UserACPage.UpdateStatus(ac);
                                    Phone.UserDeviceToAC.UpdateStatus(ac);
                                    Phone.UserRoom.UpdataDeviceStatus(ac);
                                }
                            }
                        }
                        break;
                    case Command.Set_Air_State_New_ack:
                        // Only 15-byte replies are used. Byte 1 is the loop and byte 14 the indoor
                        // temperature; other lengths are ignored.
                        if (usefullBytes.Length == 15) {
                            foreach (var rm in Room.Lists) {
                                var device = rm.DeviceList.Find(obj => obj.SubnetID == subnetID && obj.DeviceID == deviceID && obj.LoopID == usefullBytes[1] && obj.Type == DeviceType.ACPanel);
                                if (device != null) {
                                    device.LastUpdateTime = DateTime.Now;
                                    var ac = device as ACPanel;
                                    ac.Power = usefullBytes[2];
                                    ac.CoolTemperature = usefullBytes[3];
                                    ac.SetMode = usefullBytes[7];
                                    ac.SetFanSpeed = (byte)(usefullBytes[2] & 0x0f);
                                    ac.SetTemperature = usefullBytes[4];
                                    ac.HeatTemperature = usefullBytes[4];
                                    ac.AutoTemperature = usefullBytes[5];
                                    ac.ChuShiTemperature = usefullBytes[6];
                                    ac.ShaoFanMode = usefullBytes[9];
                                    ac.IndoorTemperature = usefullBytes[14];
                                    if (!Application.IsPad) {
                                        Phone.UserACPage.UpdateStatus(ac);
                                        Phone.UserDeviceToAC.UpdateStatus(ac);
                                        Phone.UserRoom.UpdataDeviceStatus(ac);
                                    }

                                }
                            }
                        }
                        break;
                    // Floor heating panel state. Byte 1 is the indoor temperature, byte 2 the
                    // status, byte 3 the temperature type and bytes 4–7 the four setpoints. Byte 3
                    // also picks which setpoint becomes the working temperature.
                    case Command.Read_Floor_Heat_State_ack:
                        foreach (var rm in Room.Lists) {
                            byte fhLoopId = 1;
                            // Evaluated again for each room with the same result: loop 1, or byte
                            // 10 when the reply has 11 bytes.
                            if (usefullBytes.Length == 11) {
                                fhLoopId = usefullBytes[10];
                            }
                            var device = rm.DeviceList.Find(obj => obj.SubnetID == subnetID && obj.DeviceID == deviceID && obj.LoopID == fhLoopId && obj.Type == DeviceType.FoolHeatPanel);
                            if (device != null) {
                                var ac = device as FoolHeatPanel;
                                // Indoor temperature above 128 is negative and stored as a byte.
                                // Example: 130 gives (byte)−2, i.e. 254, while 25 stays 25.
                                ac.IndoorTemperature = usefullBytes[1] > 128 ? (byte)(0 - (usefullBytes[1] - 128)) : usefullBytes[1];
                                ac.Status = usefullBytes[2];
                                ac.TemperatureType = usefullBytes[3];
                                ac.NormalTemperature = usefullBytes[4];
                                ac.DayTemperature = usefullBytes[5];
                                ac.NightTemperature = usefullBytes[6];
                                ac.AwayTemperature = usefullBytes[7];
                                switch (usefullBytes[3]) {
                                    case 1:
                                        ac.WorkingTemperature = ac.NormalTemperature;
                                        break;
                                    case 2:
                                        ac.WorkingTemperature = ac.DayTemperature;
                                        break;
                                    case 3:
                                        ac.WorkingTemperature = ac.NightTemperature;
                                        break;
                                    case 4:
                                        ac.WorkingTemperature = ac.AwayTemperature;
                                        break;
                                    // Timer type: byte 9 is stored, and 1 selects the day setpoint
                                    // while any other value selects the night setpoint. Unknown
                                    // types leave WorkingTemperature unchanged.
                                    case 5:
                                        ac.Timer = usefullBytes[9];
                                        if (usefullBytes[9] == 1) {
                                            ac.WorkingTemperature = ac.DayTemperature;
                                        } else {
                                            ac.WorkingTemperature = ac.NightTemperature;
                                        }
                                        break;
                                }
                                Phone.UserDeviceToFH.UpdateStatus(ac);
                                Phone.UserFHPage.UpdateStatus(ac, fhLoopId);
                                Phone.UserRoom.UpdataDeviceStatus(ac);
                            }
                        }
                        break;
                    // Same layout as the read reply, except that the loop byte is at offset 11
                    // when the length is 12 and the indoor temperature in byte 1 is not read.
                    case Command.Set_Floor_Heat_State_ack:
                        foreach (var rm in Room.Lists) {
                            byte fhLoopId = 1;
                            if (usefullBytes.Length == 12) {
                                fhLoopId = usefullBytes[11];
                            }
                            var device = rm.DeviceList.Find(obj => obj.SubnetID == subnetID && obj.DeviceID == deviceID && obj.LoopID == fhLoopId && obj.Type == DeviceType.FoolHeatPanel);
                            if (device != null) {
                                var ac = device as FoolHeatPanel;
                                ac.Status = usefullBytes[2];
                                ac.TemperatureType = usefullBytes[3];
                                ac.NormalTemperature = usefullBytes[4];
                                ac.DayTemperature = usefullBytes[5];
                                ac.NightTemperature = usefullBytes[6];
                                ac.AwayTemperature = usefullBytes[7];
                                switch (usefullBytes[3]) {
                                    case 1:
                                        ac.WorkingTemperature = ac.NormalTemperature;
                                        break;
                                    case 2:
                                        ac.WorkingTemperature = ac.DayTemperature;
                                        break;
                                    case 3:
                                        ac.WorkingTemperature = ac.NightTemperature;
                                        break;
                                    case 4:
                                        ac.WorkingTemperature = ac.AwayTemperature;
                                        break;
                                    case 5:
                                        ac.Timer = usefullBytes[9];
                                        if (usefullBytes[9] == 1) {
                                            ac.WorkingTemperature = ac.DayTemperature;
                                        } else {
                                            ac.WorkingTemperature = ac.NightTemperature;
                                        }
                                        break;
                                }
                                Phone.UserDeviceToFH.UpdateStatus(ac);
                                Phone.UserFHPage.UpdateStatus(ac, fhLoopId);
                                Phone.UserRoom.UpdataDeviceStatus(ac);
                            }
                        }
                        break;
                    case Command.ReadGatewayACK:
                        // Gateway discovery reply, used only during a local search. Layout: random
                        // echo 0–1, type 2–3, byte 4 (used by some types), MAC 5–12, name 13–32,
                        // IP 33–36, route IP 37–40, IPMAC 41–46, mask 47–50, DHCP 51, and optional
                        // fields after that.
                        if (LocalPhoneFindDevice) {
                            // Drops replies that do not echo this search's random pair, such as
                            // answers to an earlier search.
                            if ((usefullBytes[0] != (RandomHigh) || usefullBytes[1] != (RandomLow))) return;

                            var g = GateWayList.Find(l => l.SubnetID == subnetID && l.DeviceID == deviceID);
                            if (g != null) return;

                            var deviceType = (DeviceType)((usefullBytes[2] * 256) + usefullBytes[3]);

                            // The loop stops at the first byte that is not 0xff, so only byte 13
                            // decides: when it is 0xff the name is treated as blank.
                            bool isUserful = false;
                            for (int i = 0; i < 20; i++) {
                                if (usefullBytes[13 + i] != 0xff) {
                                    break;
                                } else {
                                    isUserful = true;
                                }
                            }
                            // Writes the default name, e.g. "Gateway 3" for subnet 3, over the
                            // start of the name field in the payload itself, so the parsing below
                            // picks it up.
                            if (isUserful) {
                                byte[] temp = MyEncodingGB2312.GetBytes("Gateway " + subnetID.ToString());
                                Array.Copy(temp, 0, usefullBytes, 13, ((20 < temp.Length) ? 20 : temp.Length));
                            }
                            switch (deviceType) {
                                case DeviceType.OnePortMqttFR:
                                    OnePortMqttFR g1 = new OnePortMqttFR();
                                    // Earlier saved settings for this gateway, in
                                    // "Equipment_<type>_<subnet>_<device>" form, are loaded first
                                    // when the file has more than one byte; the address and
                                    // network fields below then overwrite them.
                                    byte[] buffer = IO.FileUtils.ReadFile(string.Format("{0}_{1}_{2}_{3}", "Equipment", typeof(OnePortMqttFR).Name, subnetID.ToString(), deviceID.ToString()));
                                    if (buffer.Length > 1) {
                                        g1 = JsonConvert.DeserializeObject<OnePortMqttFR>(MyEncodingUTF8.GetString(buffer));
                                    }
                                    g1.SubnetID = subnetID;
                                    g1.DeviceID = deviceID;
                                    // Eight bytes rendered as two-digit uppercase hex joined by
                                    // dots. Example: 0x0A, 0xFF, ... gives "0A.FF...".
                                    g1.MAC = byteToHex16(usefullBytes[5]) + "." + byteToHex16(usefullBytes[6]) + "." + byteToHex16(usefullBytes[7]) + "." +
                                        byteToHex16(usefullBytes[8]) + "." + byteToHex16(usefullBytes[9]) + "." + byteToHex16(usefullBytes[10]) + "." + byteToHex16(usefullBytes[11]) + "." +
                                        byteToHex16(usefullBytes[12]);
                                    g1.Name = MyEncodingGB2312.GetString(usefullBytes, 13, 20).Trim('\0');
                                    g1.IPAddress = usefullBytes[33].ToString() + "." + usefullBytes[34].ToString() + "." + usefullBytes[35].ToString() + "." + usefullBytes[36].ToString();
                                    g1.RouteIPAddress = usefullBytes[37].ToString() + "." + usefullBytes[38].ToString() + "." + usefullBytes[39].ToString() + "." + usefullBytes[40].ToString();
                                    g1.IPMAC = usefullBytes[41].ToString() + "." + usefullBytes[42].ToString() + "." + usefullBytes[43].ToString() + "." + usefullBytes[44].ToString() + "."
                                        + usefullBytes[45].ToString() + "." + usefullBytes[46].ToString();
                                    g1.SubnetMask = usefullBytes[47].ToString() + "." + usefullBytes[48].ToString() + "." + usefullBytes[49].ToString() + "." + usefullBytes[50].ToString();
                                    g1.DHCP = (usefullBytes[51] == 0) ? false : true;
                                    // The extended security and wireless fields are read only from
                                    // a reply of exactly 97 bytes.
                                    if (usefullBytes.Length == 97) {
                                        g1.AESEnable = (usefullBytes[53] == 0) ? false : true;
                                        g1.AESPassword = MyEncodingGB2312.GetString(usefullBytes, 54, 16).Trim('\0');
                                        g1.DNSEnable = (usefullBytes[70] == 0) ? false : true;
                                        g1.DNSAddress = usefullBytes[71].ToString() + "." + usefullBytes[72].ToString() + "." + usefullBytes[73].ToString() + "." + usefullBytes[74].ToString();
                                        g1.DNSAlternateAddress = usefullBytes[75].ToString() + "." + usefullBytes[76].ToString() + "." + usefullBytes[77].ToString() + "." + usefullBytes[78].ToString();
                                        g1.WirelessBand = usefullBytes[79];
                                        g1.WirelessChannel = usefullBytes[80];
                                        g1.WirelessPassword = MyEncodingGB2312.GetString(usefullBytes, 81, 16).Trim('\0');
                                    }
                                    GateWayList.Add(g1);
                                    // Runs after the object is already in GateWayList; since the
                                    // list holds the same object, the fallback name shows there
                                    // too.
                                    if (g1.Name == "") {
                                        g1.Name = g1.CommonLoopID.ToString();
                                    }
                                    break;
                                case DeviceType.SuperWireless:
                                    SuperWireless g2 = new SuperWireless();
                                    byte[] gw2buffer = IO.FileUtils.ReadFile(string.Format("{0}_{1}_{2}_{3}", "Equipment", typeof(SuperWireless).Name, subnetID.ToString(), deviceID.ToString()));
                                    if (gw2buffer.Length > 1) {
                                        g2 = JsonConvert.DeserializeObject<SuperWireless>(MyEncodingUTF8.GetString(gw2buffer));
                                    }
                                    g2.SubnetID = subnetID;
                                    g2.DeviceID = deviceID;
                                    g2.MAC = byteToHex16(usefullBytes[5]) + "." + byteToHex16(usefullBytes[6]) + "." + byteToHex16(usefullBytes[7]) + "." +
                                        byteToHex16(usefullBytes[8]) + "." + byteToHex16(usefullBytes[9]) + "." + byteToHex16(usefullBytes[10]) + "." + byteToHex16(usefullBytes[11]) + "." +
                                        byteToHex16(usefullBytes[12]);
                                    g2.Name = MyEncodingGB2312.GetString(usefullBytes, 13, 20).Trim('\0');
                                    g2.IPAddress = usefullBytes[33].ToString() + "." + usefullBytes[34].ToString() + "." + usefullBytes[35].ToString() + "." + usefullBytes[36].ToString();
                                    g2.RouteIPAddress = usefullBytes[37].ToString() + "." + usefullBytes[38].ToString() + "." + usefullBytes[39].ToString() + "." + usefullBytes[40].ToString();
                                    g2.IPMAC = ((char)usefullBytes[41]) + "." + ((char)usefullBytes[42]) + "." + ((char)usefullBytes[43]) + "." + usefullBytes[44].ToString() + "."
                                        + usefullBytes[45].ToString() + "." + usefullBytes[46].ToString();
                                    g2.SubnetMask = usefullBytes[47].ToString() + "." + usefullBytes[48].ToString() + "." + usefullBytes[49].ToString() + "." + usefullBytes[50].ToString();
                                    g2.DHCP = (usefullBytes[51] == 0) ? false : true;
                                    // Exactly 80 bytes add the password and wireless fields for
                                    // this type.
                                    if (usefullBytes.Length == 80) {
                                        g2.EncryptionFlag = usefullBytes[53];
                                        g2.Password = MyEncodingGB2312.GetString(usefullBytes, 54, 8).Trim('\0');
                                        g2.WirelessBand = usefullBytes[62];
                                        g2.WirelessChannel = usefullBytes[63];
                                        g2.WirelessPassword = MyEncodingGB2312.GetString(usefullBytes, 64, 16).Trim('\0');
                                    }
                                    GateWayList.Add(g2);
                                    break;
                                case DeviceType.OnePortWirelessFR:
                                    OnePortWirelessFR g3 = new OnePortWirelessFR();
                                    byte[] gw3buffer = IO.FileUtils.ReadFile(string.Format("{0}_{1}_{2}_{3}", "Equipment", typeof(OnePortWirelessFR).Name, subnetID.ToString(), deviceID.ToString()));
                                    if (gw3buffer.Length > 1) {
                                        g3 = JsonConvert.DeserializeObject<OnePortWirelessFR>(MyEncodingUTF8.GetString(gw3buffer));
                                    }
                                    g3.SubnetID = subnetID;
                                    g3.DeviceID = deviceID;
                                    g3.MAC = byteToHex16(usefullBytes[5]) + "." + byteToHex16(usefullBytes[6]) + "." + byteToHex16(usefullBytes[7]) + "." +
                                        byteToHex16(usefullBytes[8]) + "." + byteToHex16(usefullBytes[9]) + "." + byteToHex16(usefullBytes[10]) + "." + byteToHex16(usefullBytes[11]) + "." +
                                        byteToHex16(usefullBytes[12]);
                                    g3.Name = MyEncodingGB2312.GetString(usefullBytes, 13, 20).Trim('\0');
                                    g3.IPAddress = usefullBytes[33].ToString() + "." + usefullBytes[34].ToString() + "." + usefullBytes[35].ToString() + "." + usefullBytes[36].ToString();
                                    g3.RouteIPAddress = usefullBytes[37].ToString() + "." + usefullBytes[38].ToString() + "." + usefullBytes[39].ToString() + "." + usefullBytes[40].ToString();
                                    g3.IPMAC = ((char)usefullBytes[41]) + "." + ((char)usefullBytes[42]) + "." + ((char)usefullBytes[43]) + "." + usefullBytes[44].ToString() + "."
                                        + usefullBytes[45].ToString() + "." + usefullBytes[46].ToString();
                                    g3.SubnetMask = usefullBytes[47].ToString() + "." + usefullBytes[48].ToString() + "." + usefullBytes[49].ToString() + "." + usefullBytes[50].ToString();
                                    g3.DHCP = (usefullBytes[51] == 0) ? false : true;
                                    if (usefullBytes.Length == 80) {
                                        g3.EncryptionFlag = usefullBytes[53];
                                        g3.Password = MyEncodingGB2312.GetString(usefullBytes, 54, 8).Trim('\0');
                                        g3.WirelessBand = usefullBytes[62];
                                        g3.WirelessChannel = usefullBytes[63];
                                        g3.WirelessPassword = MyEncodingGB2312.GetString(usefullBytes, 64, 16).Trim('\0');
                                    }
                                    GateWayList.Add(g3);
                                    if (g3.Name == "") {
                                        g3.Name = g3.CommonLoopID.ToString();
                                    }
                                    break;
                                // Stored as the OnePortBus type, so it loads and later saves under
                                // the same file name as a plain OnePortBus.
                                case DeviceType.OnePortBusMqtt:
                                    OnePortBus g4 = new OnePortBus();
                                    byte[] gw4buffer = IO.FileUtils.ReadFile(string.Format("{0}_{1}_{2}_{3}", "Equipment", typeof(OnePortBus).Name, subnetID.ToString(), deviceID.ToString()));
                                    if (gw4buffer.Length > 1) {
                                        g4 = JsonConvert.DeserializeObject<OnePortBus>(MyEncodingUTF8.GetString(gw4buffer));
                                    }
                                    g4.SubnetID = subnetID;
                                    g4.DeviceID = deviceID;
                                    g4.MAC = byteToHex16(usefullBytes[5]) + "." + byteToHex16(usefullBytes[6]) + "." + byteToHex16(usefullBytes[7]) + "." +
                                        byteToHex16(usefullBytes[8]) + "." + byteToHex16(usefullBytes[9]) + "." + byteToHex16(usefullBytes[10]) + "." + byteToHex16(usefullBytes[11]) + "." +
                                        byteToHex16(usefullBytes[12]);
                                    g4.Name = MyEncodingGB2312.GetString(usefullBytes, 13, 20).Trim('\0');
                                    g4.IPAddress = usefullBytes[33].ToString() + "." + usefullBytes[34].ToString() + "." + usefullBytes[35].ToString() + "." + usefullBytes[36].ToString();
                                    g4.RouteIPAddress = usefullBytes[37].ToString() + "." + usefullBytes[38].ToString() + "." + usefullBytes[39].ToString() + "." + usefullBytes[40].ToString();
                                    g4.IPMAC = ((char)usefullBytes[41]) + "." + ((char)usefullBytes[42]) + "." + ((char)usefullBytes[43]) + "." + usefullBytes[44].ToString() + "."
                                        + usefullBytes[45].ToString() + "." + usefullBytes[46].ToString();
                                    g4.SubnetMask = usefullBytes[47].ToString() + "." + usefullBytes[48].ToString() + "." + usefullBytes[49].ToString() + "." + usefullBytes[50].ToString();
                                    g4.DHCP = (usefullBytes[51] == 0) ? false : true;
                                    // Exactly 62 bytes add the encryption flag and an 8-byte
                                    // password.
                                    if (usefullBytes.Length == 62) {
                                        g4.EncryptionFlag = usefullBytes[53];
                                        g4.Password = MyEncodingGB2312.GetString(usefullBytes, 54, 8).Trim('\0');
                                    }
                                    GateWayList.Add(g4);
                                    if (g4.Name == "") {
                                        g4.Name = g4.CommonLoopID.ToString();
                                    }
                                    break;
                                case DeviceType.OnePortBus:
                                    OnePortBus g5 = new OnePortBus();
                                    byte[] gw5buffer = IO.FileUtils.ReadFile(string.Format("{0}_{1}_{2}_{3}", "Equipment", typeof(OnePortBus).Name, subnetID.ToString(), deviceID.ToString()));
                                    if (gw5buffer.Length > 1) {
                                        g5 = JsonConvert.DeserializeObject<OnePortBus>(MyEncodingUTF8.GetString(gw5buffer));
                                    }
                                    g5.SubnetID = subnetID;
                                    g5.DeviceID = deviceID;
                                    g5.MAC = byteToHex16(usefullBytes[5]) + "." + byteToHex16(usefullBytes[6]) + "." + byteToHex16(usefullBytes[7]) + "." +
                                        byteToHex16(usefullBytes[8]) + "." + byteToHex16(usefullBytes[9]) + "." + byteToHex16(usefullBytes[10]) + "." + byteToHex16(usefullBytes[11]) + "." +
                                        byteToHex16(usefullBytes[12]);
                                    g5.Name = MyEncodingGB2312.GetString(usefullBytes, 13, 20).Trim('\0');
                                    g5.IPAddress = usefullBytes[33].ToString() + "." + usefullBytes[34].ToString() + "." + usefullBytes[35].ToString() + "." + usefullBytes[36].ToString();
                                    g5.RouteIPAddress = usefullBytes[37].ToString() + "." + usefullBytes[38].ToString() + "." + usefullBytes[39].ToString() + "." + usefullBytes[40].ToString();
                                    g5.IPMAC = ((char)usefullBytes[41]) + "." + ((char)usefullBytes[42]) + "." + ((char)usefullBytes[43]) + "." + usefullBytes[44].ToString() + "."
                                        + usefullBytes[45].ToString() + "." + usefullBytes[46].ToString();
                                    g5.SubnetMask = usefullBytes[47].ToString() + "." + usefullBytes[48].ToString() + "." + usefullBytes[49].ToString() + "." + usefullBytes[50].ToString();
                                    g5.DHCP = (usefullBytes[51] == 0) ? false : true;
                                    if (usefullBytes.Length == 62) {
                                        g5.EncryptionFlag = usefullBytes[53];
                                        g5.Password = MyEncodingGB2312.GetString(usefullBytes, 54, 8).Trim('\0');
                                    }
                                    GateWayList.Add(g5);
                                    if (g5.Name == "") {
                                        g5.Name = g5.CommonLoopID.ToString();
                                    }
                                    break;
                                case DeviceType.RCU:
                                    RCU g6 = new RCU();
                                    byte[] gw6buffer = IO.FileUtils.ReadFile(string.Format("{0}_{1}_{2}_{3}", "Equipment", typeof(RCU).Name, subnetID.ToString(), deviceID.ToString()));
                                    if (gw6buffer.Length > 1) {
                                        g6 = JsonConvert.DeserializeObject<RCU>(MyEncodingUTF8.GetString(gw6buffer));
                                    }
                                    g6.SubnetID = subnetID;
                                    g6.DeviceID = deviceID;
                                    // For this type byte 4 is the loop. LinkNetworkLine is always
                                    // set for a discovered unit.
                                    g6.LoopID = usefullBytes[4];
                                    g6.MAC = byteToHex16(usefullBytes[5]) + "." + byteToHex16(usefullBytes[6]) + "." + byteToHex16(usefullBytes[7]) + "." +
                                        byteToHex16(usefullBytes[8]) + "." + byteToHex16(usefullBytes[9]) + "." + byteToHex16(usefullBytes[10]) + "." + byteToHex16(usefullBytes[11]) + "." +
                                        byteToHex16(usefullBytes[12]);
                                    g6.Name = MyEncodingGB2312.GetString(usefullBytes, 13, 20).Trim('\0');
                                    g6.IPAddress = usefullBytes[33].ToString() + "." + usefullBytes[34].ToString() + "." + usefullBytes[35].ToString() + "." + usefullBytes[36].ToString();
                                    g6.RouteIPAddress = usefullBytes[37].ToString() + "." + usefullBytes[38].ToString() + "." + usefullBytes[39].ToString() + "." + usefullBytes[40].ToString();
                                    g6.IPMAC = ((char)usefullBytes[41]) + "." + ((char)usefullBytes[42]) + "." + ((char)usefullBytes[43]) + "." + usefullBytes[44].ToString() + "."
                                        + usefullBytes[45].ToString() + "." + usefullBytes[46].ToString();
                                    g6.SubnetMask = usefullBytes[47].ToString() + "." + usefullBytes[48].ToString() + "." + usefullBytes[49].ToString() + "." + usefullBytes[50].ToString();
                                    g6.DHCP = (usefullBytes[51] == 0) ? false : true;
                                    g6.LinkNetworkLine = true;
                                    GateWayList.Add(g6);
                                    if (g6.Name == "") {
                                        g6.Name = g6.CommonLoopID.ToString();
                                    }
                                    break;
                                case DeviceType.MusicModel:
                                    // Music gateways start from a new object, not from a saved
                                    // file. Byte 4 is the channel count, and the result is saved
                                    // under both an empty suffix and "1".
                                    MusicModel g7 = new MusicModel();
                                    GateWayList.Add(g7);
                                    g7.SubnetID = subnetID;
                                    g7.DeviceID = deviceID;
                                    g7.ChNumberCount = usefullBytes[4];
                                    g7.MAC = byteToHex16(usefullBytes[5]) + "." + byteToHex16(usefullBytes[6]) + "." + byteToHex16(usefullBytes[7]) + "." +
                                        byteToHex16(usefullBytes[8]) + "." + byteToHex16(usefullBytes[9]) + "." + byteToHex16(usefullBytes[10]) + "." + byteToHex16(usefullBytes[11]) + "." +
                                        byteToHex16(usefullBytes[12]);
                                    g7.Name = MyEncodingGB2312.GetString(usefullBytes, 13, 20).Trim('\0');
                                    g7.IPAddress = usefullBytes[33].ToString() + "." + usefullBytes[34].ToString() + "." + usefullBytes[35].ToString() + "." + usefullBytes[36].ToString();
                                    g7.RouteIPAddress = usefullBytes[37].ToString() + "." + usefullBytes[38].ToString() + "." + usefullBytes[39].ToString() + "." + usefullBytes[40].ToString();
                                    g7.IPMAC = ((char)usefullBytes[41]) + "." + ((char)usefullBytes[42]) + "." + ((char)usefullBytes[43]) + "." + usefullBytes[44].ToString() + "."
                                        + usefullBytes[45].ToString() + "." + usefullBytes[46].ToString();
                                    g7.SubnetMask = usefullBytes[47].ToString() + "." + usefullBytes[48].ToString() + "." + usefullBytes[49].ToString() + "." + usefullBytes[50].ToString();
                                    g7.DHCP = 0;
                                    if (g7.Name == "") {
                                        g7.Name = g7.CommonLoopID.ToString();
                                    }
                                    IO.FileUtils.SaveEquipmentMessage(g7, "");
                                    IO.FileUtils.SaveEquipmentMessage(g7, "1");
                                    break;
                                case DeviceType.MusicA31:
                                    MusicA31 g8 = new MusicA31();
                                    GateWayList.Add(g8);
                                    g8.SubnetID = subnetID;
                                    g8.DeviceID = deviceID;
                                    g8.ChNumberCount = usefullBytes[4];
                                    g8.MAC = byteToHex16(usefullBytes[5]) + "." + byteToHex16(usefullBytes[6]) + "." + byteToHex16(usefullBytes[7]) + "." +
                                        byteToHex16(usefullBytes[8]) + "." + byteToHex16(usefullBytes[9]) + "." + byteToHex16(usefullBytes[10]) + "." + byteToHex16(usefullBytes[11]) + "." +
                                        byteToHex16(usefullBytes[12]);
                                    g8.Name = MyEncodingGB2312.GetString(usefullBytes, 13, 20).Trim('\0');
                                    g8.IPAddress = usefullBytes[33].ToString() + "." + usefullBytes[34].ToString() + "." + usefullBytes[35].ToString() + "." + usefullBytes[36].ToString();
                                    g8.RouteIPAddress = usefullBytes[37].ToString() + "." + usefullBytes[38].ToString() + "." + usefullBytes[39].ToString() + "." + usefullBytes[40].ToString();
                                    g8.IPMAC = ((char)usefullBytes[41]) + "." + ((char)usefullBytes[42]) + "." + ((char)usefullBytes[43]) + "." + usefullBytes[44].ToString() + "."
                                        + usefullBytes[45].ToString() + "." + usefullBytes[46].ToString();
                                    g8.SubnetMask = usefullBytes[47].ToString() + "." + usefullBytes[48].ToString() + "." + usefullBytes[49].ToString() + "." + usefullBytes[50].ToString();
                                    g8.DHCP = usefullBytes[51];
                                    if (g8.Name == "") {
                                        g8.Name = g8.CommonLoopID.ToString();
                                    }
                                    IO.FileUtils.SaveEquipmentMessage(g8, "");
                                    IO.FileUtils.SaveEquipmentMessage(g8, "1");
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    case Command.ReadDeviceModulACK:
                        // Module discovery reply, used only during a local search. When a gateway
                        // is already selected, replies that arrived through another gateway are
                        // ignored.
                        if (LocalPhoneFindDevice) {
                            if (!string.IsNullOrEmpty(Phone.SystemMiddle.curGatewayIP) && Phone.SystemMiddle.curGatewayIP != revGatewayIP) return;
                            if ((usefullBytes[0] != (RandomHigh) || usefullBytes[1] != (RandomLow))) return;

                            var d = DeviceList.Find(l => l.SubnetID == subnetID && l.DeviceID == deviceID);
                            if (d != null) return;
                            bool isUserful = false;
                            for (int i = 0; i < 20; i++) {
                                if (usefullBytes[3 + i] != 0xff) {
                                    break;
                                } else {
                                    isUserful = true;
                                }
                            }
                            // Byte 24 is the loop count of the first type entry. When it is zero,
                            // nothing from this reply is added, not even later entries.
                            bool isMix = false;
                            if (usefullBytes[24] != 0) {
                                isMix = true;
                            }
                            if (isMix) {

                                // From byte 22 the payload is a list of 3-byte entries: type high,
                                // type low and loop count. Each non-empty entry with a known type
                                // becomes one module. Example: entries at 22 (count 4) and 25
                                // (count 2) give two modules, the second marked as part of a mixed
                                // box whose MixType is the first entry's type.
                                for (int i = 22; i < usefullBytes.Length; i += 3) {
                                    if (usefullBytes[i + 2] == 0) {
                                        continue;
                                    }
                                    var deviceType = (DeviceType)((usefullBytes[i] * 256) + usefullBytes[i + 1]);
                                    // Enum.ToString returns the number for an undefined value, so
                                    // this drops type codes with no name in DeviceType.
                                    if (deviceType.ToString() == ((usefullBytes[i] * 256) + usefullBytes[i + 1]).ToString()) continue;
                                    // These types are handled by the gateway reply or the loop
                                    // reply and are never added here. A thermostat counts only as
                                    // the first entry.
                                    if (deviceType == DeviceType.MusicModel || deviceType == DeviceType.RCU || deviceType == DeviceType.MusicPanel) continue;
                                    if (deviceType == DeviceType.Thermostat && i > 24) continue;
                                    // The module name comes from bytes 2–21, and every entry of
                                    // the reply shares it.
                                    var device = new Common {
                                        GatewayMAC = Phone.SystemMiddle.curGatewayMAC,
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 2, 20).Trim('\0'),
                                        Type = deviceType,
                                        LoopCount = usefullBytes[i + 2]
                                    };
                                    DeviceList.Add(device);
                                    if (i > 24) {
                                        device.isMixBox = true;
                                        device.MixType = (DeviceType)((usefullBytes[22] * 256) + usefullBytes[23]);
                                    }
                                    IO.FileUtils.SaveEquipmentMessage(device, "");



                                }
                            }
                        }
                        break;
                    case Command.ReadDeviceLoopInfoACK:
                        Utlis.WriteLine("ReadDeviceLoopInfoACK : " + LocalPhoneFindDevice.ToString());
                        // The loop reply is processed during a local search, or when the second
                        // condition holds.
                        if (LocalPhoneFindDevice || ((usefullBytes[0] * 256) == 5)) {

                            // Layout: type 0–1, loop 2, name 3–22 (20 bytes GB2312), then
                            // type-specific fields from byte 23.
                            var deviceType1 = (DeviceType)((usefullBytes[0] * 256) + usefullBytes[1]);
                            // The loop stops at the first byte that is not 0xff, so the flag is
                            // set only when byte 3 is 0xff.
                            bool isUserful = false;
                            for (int i = 0; i < 20; i++) {
                                if (usefullBytes[3 + i] != 0xff) {
                                    break;
                                } else {
                                    isUserful = true;
                                }

                            }
                            // Turns trailing 0xff padding in the name field into zeros, working
                            // back from byte 22 to the first other byte, so the name trims
                            // cleanly. Example: "Hall" followed by 0xff bytes becomes "Hall".
                            for (int i = 22; i >= 3; i--) {
                                if (usefullBytes[i] != 0xff) {
                                    break;
                                } else {
                                    usefullBytes[i] = 0x00;
                                }
                            }
                            // A blank name gets a default like "LightDimming-1-20-3" (type,
                            // subnet, device, loop), written into the payload and cut at 20 bytes.
                            if (isUserful || (MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0') == "")) {


                                byte[] temp = MyEncodingGB2312.GetBytes(deviceType1.ToString() + "-" + subnetID.ToString() + "-" + deviceID.ToString() + "-" + usefullBytes[2].ToString());
                                Array.Copy(temp, 0, usefullBytes, 3, ((20 < temp.Length) ? 20 : temp.Length));

                            }
                            // A loop already listed with the same type, subnet, device and loop
                            // ends the whole call, not just this branch.
                            var l = DeviceLoopList.Find(obj => obj.Type == deviceType1 && obj.SubnetID == subnetID && obj.DeviceID == deviceID && obj.LoopID == usefullBytes[2]);
                            if (l != null) return;
                            switch (deviceType1) {
                                case DeviceType.LightDimming:
                                    var ld = new LightDimming {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        Minimum = usefullBytes[23],
                                        MaxLevel = usefullBytes[24],
                                        CurrentBrightness = usefullBytes[25],
                                    };
                                    DeviceLoopList.Add(ld);
                                    IO.FileUtils.SaveEquipmentMessage(ld, ld.LoopID.ToString());
                                    break;
                                case DeviceType.LightDALI:
                                    var ldDALI = new LightDALI {
                                        Type = DeviceType.LightDALI,
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        Minimum = usefullBytes[23],
                                        MaxLevel = usefullBytes[24],

                                    };
                                    // Longer replies carry the current level, online flag, loop
                                    // type and the tone limits in bytes 25–37. With 28 bytes or
                                    // fewer only minimum and maximum are set.
                                    if (usefullBytes.Length > 27) {
                                        ldDALI.CurrentBrightness = usefullBytes[25];
                                        ldDALI.DALIModule = true;
                                        ldDALI.Online = usefullBytes[26];
                                        ldDALI.LoopType = usefullBytes[27];
                                        ldDALI.WarmTones_High_Modular = usefullBytes[28];
                                        ldDALI.WarmTones_Low_Modular = usefullBytes[29];
                                        ldDALI.CoolTones_High_Modular = usefullBytes[30];
                                        ldDALI.CoolTones_Low_Modular = usefullBytes[31];
                                        ldDALI.WarmTones_High = usefullBytes[32];
                                        ldDALI.WarmTones_Low = usefullBytes[33];
                                        ldDALI.CoolTones_High = usefullBytes[34];
                                        ldDALI.CoolTones_Low = usefullBytes[35];
                                        ldDALI.CurTones_High = usefullBytes[36];
                                        ldDALI.CurTones_Low = usefullBytes[37];
                                    }
                                    DeviceLoopList.Add(ldDALI);
                                    IO.FileUtils.SaveEquipmentMessage(ldDALI, ldDALI.LoopID.ToString());
                                    break;
                                case DeviceType.LightSwitch:
                                    var ls = new LightSwitch {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        CurrentBrightness = usefullBytes[23],
                                    };
                                    // A switch whose loop key is listed in SocketList becomes a
                                    // socket, with the matching display text.
                                    if (UserConfig.Instance.SocketList.Contains(ls.CommonLoopID))
                                    {
                                        ls.Type = DeviceType.LightSwitchSocket;
                                        ls.DeviceTextID = R.MyInternationalizationString.ElectricalControl;
                                    }
                                    DeviceLoopList.Add(ls);
                                    IO.FileUtils.SaveEquipmentMessage(ls, ls.LoopID.ToString());
                                    break;
                                case DeviceType.LightEnergySwitch:
                                    var les = new LightEnergySwitch
                                    {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        CurrentBrightness = usefullBytes[23],
                                    };
                                    DeviceLoopList.Add(les);
                                    IO.FileUtils.SaveEquipmentMessage(les, les.LoopID.ToString());
                                    break;
                                case DeviceType.LightMixDimming:
                                    var lmd = new LightMixDimming {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        Minimum = usefullBytes[23],
                                        MaxLevel = usefullBytes[24],
                                        CurrentBrightness = usefullBytes[25],
                                        PhysicsLoopID = usefullBytes[26],
                                    };
                                    DeviceLoopList.Add(lmd);
                                    IO.FileUtils.SaveEquipmentMessage(lmd, lmd.LoopID.ToString());
                                    break;
                                case DeviceType.LightMixSwitch:
                                    var lms = new LightMixSwitch {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        CurrentBrightness = usefullBytes[23],
                                        PhysicsLoopID = usefullBytes[24],
                                    };
                                    DeviceLoopList.Add(lms);
                                    IO.FileUtils.SaveEquipmentMessage(lms, lms.LoopID.ToString());
                                    break;
                                case DeviceType.LightRGB:
                                    var lr = new LightLogic {
                                        Type = DeviceType.LightRGB,
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        RStatus = usefullBytes[23],
                                        GStatus = usefullBytes[24],
                                        BStatus = usefullBytes[25]
                                    };
                                    DeviceLoopList.Add(lr);
                                    IO.FileUtils.SaveEquipmentMessage(lr, lr.LoopID.ToString());
                                    break;
                                case DeviceType.CurtainModel:
                                    var ccm = new CurtainModel {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        RunTime = (usefullBytes[23] * 256 + usefullBytes[24]) / 10,
                                        Status = (CurtainStatus)usefullBytes[25],
                                    };
                                    DeviceLoopList.Add(ccm);
                                    IO.FileUtils.SaveEquipmentMessage(ccm, ccm.LoopID.ToString());
                                    break;
                                case DeviceType.CurtainTrietex:
                                    var cct = new CurtainTrietex {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        CurtainLength = usefullBytes[23] * 256 + usefullBytes[24],
                                        CurtainProress = usefullBytes[25],
                                        MotorRotation = usefullBytes[26],

                                    };
                                    DeviceLoopList.Add(cct);
                                    IO.FileUtils.SaveEquipmentMessage(cct, cct.LoopID.ToString());
                                    break;
                                case DeviceType.CurtainRoller:
                                    var cr = new CurtainRoller {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        CurtainProress = usefullBytes[23],
                                        MotorRotation = usefullBytes[24],

                                    };
                                    DeviceLoopList.Add(cr);
                                    IO.FileUtils.SaveEquipmentMessage(cr, cr.LoopID.ToString());
                                    break;
                                case DeviceType.FanModule:
                                    // Fans are not added to the list. Only the name of an already
                                    // saved fan is updated, in the file
                                    // "Equipment_FanModule_<subnet>_<device>_<loop>" with the loop
                                    // padded to two digits (3 becomes "03").
                                    var fanFilePath = "Equipment" + "_" + typeof(FanModule).Name + "_" + subnetID.ToString() + "_" + deviceID.ToString();
                                    string loopText = usefullBytes[2].ToString();
                                    if (loopText != "") {
                                        fanFilePath += "_" + (loopText.Length < 2 ? "0" + loopText : loopText);
                                    }
                                    var fanJson = Encoding.UTF8.GetString(IO.FileUtils.ReadFile(fanFilePath));
                                    if (fanJson == null) break;
                                    var fm = JsonConvert.DeserializeObject<FanModule>(fanJson);
                                    // The saved file must belong to this exact subnet, device and
                                    // loop, or nothing is written.
                                    if (fm == null || fm.SubnetID != subnetID || fm.DeviceID != deviceID || fm.LoopID != usefullBytes[2]) break;
                                    fm.Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0');
                                    IO.FileUtils.SaveEquipmentMessage(fm, fm.LoopID.ToString());
                                    break;
                                case DeviceType.LogicModule:
                                    var lm = new LogicModule {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        AreaID = usefullBytes[23],
                                        AreaSceneID = usefullBytes[24],
                                    };
                                    // Logic modules are saved to file only and are not added to
                                    // DeviceLoopList.
                                    IO.FileUtils.SaveEquipmentMessage(lm, lm.LoopID.ToString());
                                    break;
                                case DeviceType.HVAC:
                                    var cHVAC = new HVAC {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                    };
                                    DeviceLoopList.Add(cHVAC);
                                    IO.FileUtils.SaveEquipmentMessage(cHVAC, cHVAC.LoopID.ToString());
                                    break;
                                case DeviceType.ACPanel:
                                    var acPanel = new ACPanel {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                    };
                                    DeviceLoopList.Add(acPanel);
                                    IO.FileUtils.SaveEquipmentMessage(acPanel, acPanel.LoopID.ToString());
                                    break;
                                case DeviceType.Thermostat:
                                    var thermostat = new Thermostat {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        HostID = usefullBytes[23],
                                        ExtensionID = usefullBytes[24],
                                    };
                                    DeviceLoopList.Add(thermostat);
                                    IO.FileUtils.SaveEquipmentMessage(thermostat, thermostat.LoopID.ToString());
                                    break;
                                case DeviceType.FreshAir:
                                    var freshAir = new FreshAir {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                    };
                                    DeviceLoopList.Add(freshAir);
                                    IO.FileUtils.SaveEquipmentMessage(freshAir, freshAir.LoopID.ToString());
                                    break;
                                case DeviceType.MusicPanel:
                                    var musicPanel = new MusicPanel();
                                    musicPanel.SubnetID = subnetID;
                                    musicPanel.DeviceID = deviceID;
                                    musicPanel.Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0');
                                    // Music panels store byte 23 as their status and are saved
                                    // with suffix "1". LoopID is not taken from the payload.
                                    musicPanel.Status = usefullBytes[23];
                                    musicPanel.isMixBox = true;
                                    DeviceLoopList.Add(musicPanel);
                                    IO.FileUtils.SaveEquipmentMessage(musicPanel, "1");
                                    break;
                                case DeviceType.SecurityModule:
                                    var security = new SecurityModul();
                                    security.SubnetID = subnetID;
                                    security.DeviceID = deviceID;
                                    security.LoopID = usefullBytes[2];
                                    security.Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0');
                                    security.AreaType = usefullBytes[23];
                                    DeviceLoopList.Add(security);
                                    IO.FileUtils.SaveEquipmentMessage(security, security.LoopID.ToString());
                                    break;
                                case DeviceType.ButtonPanel:
                                    // A button whose mode byte is 255 is skipped.
                                    if (usefullBytes[23] == 255) break;
                                    var bp = new ButtonPanel();
                                    DeviceLoopList.Add(bp);
                                    bp.SubnetID = subnetID;
                                    bp.DeviceID = deviceID;
                                    bp.LoopID = usefullBytes[2];
                                    bp.Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0');
                                    bp.Mode = usefullBytes[23];
                                    mode.Add(bp.Mode);
                                    Utlis.WriteLine("读取面板按键：回路号：" + bp.LoopID + "  模式：" + bp.Mode);
                                    IO.FileUtils.SaveEquipmentMessage(bp, bp.LoopID.ToString());
                                    break;
                                case DeviceType.InfraredMode:
                                    var im = new InfraredMode();
                                    DeviceLoopList.Add(im);
                                    im.SubnetID = subnetID;
                                    im.DeviceID = deviceID;
                                    im.LoopID = usefullBytes[2];
                                    im.Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0');
                                    IO.FileUtils.SaveEquipmentMessage(im, im.LoopID.ToString());
                                    // Downloads the stored infrared data for this loop right away,
                                    // waiting for the answer. Waiting is set around the call and
                                    // cleared whether it returns or throws. The
                                    // DownloadInfraredACK branch then records the infrared type.
                                    Phone.SystemWirelessGateway.Waiting = true;
                                    try {
                                        Control.ControlBytesSendHasReturn(Command.DownloadInfrared, subnetID, deviceID, new byte[] { usefullBytes[2], 0, 0 });
                                        Phone.SystemWirelessGateway.Waiting = false;
                                    } catch {
                                        Phone.SystemWirelessGateway.Waiting = false;
                                    }
                                    break;
                                case DeviceType.ACInfrared:
                                    var cACInfrared = new ACInfrared {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                    };
                                    DeviceLoopList.Add(cACInfrared);
                                    IO.FileUtils.SaveEquipmentMessage(cACInfrared, cACInfrared.LoopID.ToString());
                                    break;
                                case DeviceType.SensorMobileDetection:
                                    var cSenMobileDetection = new SenMobileDetection {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        Enable = (usefullBytes[23] == 1 ? true : false),//启用
                                        Sensitivity = usefullBytes[24],//移动侦测灵敏度
                                        Status = usefullBytes[25],//当前状态
                                    };
                                    IO.FileUtils.SaveEquipmentMessage(cSenMobileDetection, cSenMobileDetection.LoopID.ToString());
                                    break;
                                case DeviceType.SensorTemperature:
                                    var sensor1 = new SensorTemperature {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                    };
                                    // Bytes 24–27 go to BitConverter in payload order, without the
                                    // reversal floatChange does, and are rounded to one decimal.
                                    // Byte 23 is not read for this type.
                                    var temperatureBytes = new byte[] { usefullBytes[24], usefullBytes[25], usefullBytes[26], usefullBytes[27] };
                                    sensor1.CurrentTemperature = Math.Round(BitConverter.ToSingle(temperatureBytes, 0), 1);
                                    // The fresh reading is copied into any room device of the same
                                    // class and address, so tiles show it without reloading files.
                                    foreach (var rm in Room.Lists) {
                                        var d = rm.DeviceList.Find(obj => obj.MinClass == sensor1.MinClass && obj.SubnetID == sensor1.SubnetID && obj.DeviceID == sensor1.DeviceID && obj.LoopID == sensor1.LoopID);
                                        if (d != null) {
                                            (d as SensorTemperature).CurrentTemperature = sensor1.CurrentTemperature;
                                        }
                                    }
                                    IO.FileUtils.SaveEquipmentMessage(sensor1, sensor1.LoopID.ToString());
                                    break;
                                case DeviceType.SensorHumidity:
                                    var sensor2 = new SensorHumidity {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        Enable = (usefullBytes[23] == 1 ? true : false),
                                        CurrentHumidity = Convert.ToDouble((usefullBytes[24] * 256 + usefullBytes[25])) / 10
                                    };
                                    foreach (var rm in Room.Lists) {
                                        var d = rm.DeviceList.Find(obj => obj.MinClass == sensor2.MinClass && obj.SubnetID == sensor2.SubnetID && obj.DeviceID == sensor2.DeviceID && obj.LoopID == sensor2.LoopID);
                                        if (d != null) {
                                            (d as SensorHumidity).CurrentHumidity = sensor2.CurrentHumidity;
                                        }
                                    }
                                    IO.FileUtils.SaveEquipmentMessage(sensor2, sensor2.LoopID.ToString());
                                    break;
                                case DeviceType.SensorTVOC:
                                    var sensor4 = new SensorTVOC {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        Enable = (usefullBytes[23] == 1 ? true : false),
                                        CurrentTVOC = Convert.ToDouble((usefullBytes[24] * 256 + usefullBytes[25])) / 100
                                    };
                                    foreach (var rm in Room.Lists) {
                                        var d = rm.DeviceList.Find(obj => obj.MinClass == sensor4.MinClass && obj.SubnetID == sensor4.SubnetID && obj.DeviceID == sensor4.DeviceID && obj.LoopID == sensor4.LoopID);
                                        if (d != null) {
                                            (d as SensorTVOC).CurrentTVOC = sensor4.CurrentTVOC;
                                        }
                                    }
                                    IO.FileUtils.SaveEquipmentMessage(sensor4, sensor4.LoopID.ToString());
                                    break;
                                case DeviceType.SensorPM25:
                                    var sensor5 = new SensorPM25 {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        Enable = (usefullBytes[23] == 1 ? true : false),
                                        CurrentPM25 = Convert.ToInt32((usefullBytes[24] * 256 + usefullBytes[25]))
                                    };
                                    foreach (var rm in Room.Lists) {
                                        var d = rm.DeviceList.Find(obj => obj.MinClass == sensor5.MinClass && obj.SubnetID == sensor5.SubnetID && obj.DeviceID == sensor5.DeviceID && obj.LoopID == sensor5.LoopID);
                                        if (d != null) {
                                            (d as SensorPM25).CurrentPM25 = sensor5.CurrentPM25;
                                        }
                                    }
                                    IO.FileUtils.SaveEquipmentMessage(sensor5, sensor5.LoopID.ToString());
                                    break;
                                case DeviceType.SensorCO2:
                                    var sensor6 = new SensorCO2 {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        Enable = (usefullBytes[23] == 1 ? true : false),
                                        CurrentCO2 = Convert.ToInt32((usefullBytes[24] * 256 + usefullBytes[25]))
                                    };
                                    foreach (var rm in Room.Lists) {
                                        var d = rm.DeviceList.Find(obj => obj.MinClass == sensor6.MinClass && obj.SubnetID == sensor6.SubnetID && obj.DeviceID == sensor6.DeviceID && obj.LoopID == sensor6.LoopID);
                                        if (d != null) {
                                            (d as SensorCO2).CurrentCO2 = sensor6.CurrentCO2;
                                        }
                                    }
                                    IO.FileUtils.SaveEquipmentMessage(sensor6, sensor6.LoopID.ToString());
                                    break;
                                case DeviceType.DryContact:
                                    var dryContact = new DryContact {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        Mode = usefullBytes[23],
                                    };
                                    DeviceLoopList.Add(dryContact);
                                    IO.FileUtils.SaveEquipmentMessage(dryContact, dryContact.LoopID.ToString());
                                    break;
                                case DeviceType.FoolHeat:
                                    var fh = new FoolHeat {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = Encoding.Unicode.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        Status = usefullBytes[23],
                                        WorkingMode = usefullBytes[24],
                                        WorkingTemperature = usefullBytes[25],
                                        PIDSpeed = usefullBytes[26],
                                        IndoorTemperature = usefullBytes[27],
                                        FloorTemperature = usefullBytes[28],
                                    };
                                    DeviceLoopList.Add(fh);
                                    IO.FileUtils.SaveEquipmentMessage(fh, fh.LoopID.ToString());
                                    break;
                                case DeviceType.FoolHeatPanel:
                                    var fhp = new FoolHeatPanel {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        Status = usefullBytes[23],
                                        WorkingMode = usefullBytes[24],
                                        WorkingTemperature = usefullBytes[25],
                                        PIDSpeed = usefullBytes[26],
                                        IndoorTemperature = usefullBytes[27],
                                        FloorTemperature = usefullBytes[28],
                                    };
                                    DeviceLoopList.Add(fhp);
                                    IO.FileUtils.SaveEquipmentMessage(fhp, fhp.LoopID.ToString());
                                    break;
                                case DeviceType.ZBConverter:
                                    // A converter is accepted only with at least 26 bytes and the
                                    // marker 0x0E0E in bytes 23–24; anything else is ignored. Byte
                                    // 25 is the physical loop.
                                    if (usefullBytes.Length < 26 || (usefullBytes[23] * 256 + usefullBytes[24]) != 0x0E0E) break;
                                    var yaleLock = new YaleDoorLock {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                        PhysicsLoopID = usefullBytes[25],
                                    };
                                    DeviceLoopList.Add(yaleLock);
                                    IO.FileUtils.SaveEquipmentMessage(yaleLock, yaleLock.LoopID.ToString());
                                    break;


                                case DeviceType.DoorLockConverter:
                                case DeviceType.DoorLock:
                                    var doorlock1 = new DoorLock {
                                        SubnetID = subnetID,
                                        DeviceID = deviceID,
                                        LoopID = usefullBytes[2],
                                        Name = MyEncodingGB2312.GetString(usefullBytes, 3, 20).Trim('\0'),
                                    };
                                    // With at least 26 bytes the lock sits behind a converter, and
                                    // byte 25 is its physical loop. Shorter replies use the
                                    // logical loop as the physical one. The user config is saved
                                    // after the lock.
                                    if (usefullBytes.Length >= 26) {
                                        doorlock1.PhysicsLoopID = usefullBytes[25];
                                        doorlock1.isDoorLockConverter = true;
                                    } else {
                                        doorlock1.PhysicsLoopID = usefullBytes[2];
                                    }
                                    DeviceLoopList.Add(doorlock1);
                                    IO.FileUtils.SaveEquipmentMessage(doorlock1, doorlock1.LoopID.ToString());
                                    UserConfig.Instance.SaveUserConfig();
                                    break;
                                default:
                                    break;

                            }
                            Utlis.WriteLine("ReadDeviceLoopInfoACK " + deviceType1.ToString());
                        }
                        break;
                    case Command.AssignedAddressACK:
                        Utlis.WriteLine(usefullBytes[0].ToString());
                        // Only values 3 and 4 change dt; see the field for their meaning.
                        if (usefullBytes[0] == 3) {
                            dt = System.DateTime.Now;
                        } else if (usefullBytes[0] == 4) {
                            dt = DateTime.MinValue;
                        }
                        break;
                    case Command.Remote3thACK://远程登录响应通知
                        Utlis.WriteLine(usefullBytes[0].ToString());
                        break;
                    case Command.DownloadInfraredACK:
                        // Builds a two-digit loop suffix to find the saved file. Example: loop 3
                        // gives "03".
                        var infraredLoopId = usefullBytes[0] < 10 ? "0" + usefullBytes[0].ToString() : usefullBytes[0].ToString();
                        // A type byte of 5 leaves the file untouched. 0xff is logged but still
                        // stored as the infrared type.
                        if (usefullBytes[2] != 5) {
                            if (usefullBytes[2] == 0xff) {
                                Utlis.WriteLine("NULL-------------");
                            }

                            var filename = "Equipment_InfraredMode_" + subnetID.ToString() + "_" + deviceID.ToString() + "_" + infraredLoopId;
                            var im = JsonConvert.DeserializeObject<InfraredMode>(MyEncodingUTF8.GetString(IO.FileUtils.ReadFile(filename)));
                            im.InfraredType = (InfraredType)usefullBytes[2];
                            Utlis.WriteLine(im.InfraredType.ToString() + "----------------------------------------");
                            IO.FileUtils.SaveEquipmentMessage(im, im.LoopID.ToString());
                        }
                        break;
                    case Command.WriteWirelessPanelButtonKey:
                        break;
                    default:
                        break;

                }
            } catch (Exception ex) {
                Utlis.WriteLine("Packet_ReceiveEvent：" + ex.ToString());
            }
        }

        /// <summary>
        /// Accepts fileName only if folder + fileName, made absolute, stays inside the base
        /// directory and names something below it. The base is the directory part of folder + "_",
        /// so a folder ending in a separator is its own base. Example: folder "/data/app/" with
        /// "Room_1" passes, while "../x" resolves to "/data/x" and fails. A null or empty name
        /// fails.
        /// </summary>
        private static bool IsInFolder(string folder, string fileName) {
            if (string.IsNullOrEmpty(fileName)) return false;
            var prefix = folder ?? "";
            var basePath = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(prefix + "_"));
            if (basePath == null) return false;
            basePath = basePath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            var fullPath = System.IO.Path.GetFullPath(prefix + fileName);
            return fullPath.StartsWith(basePath, StringComparison.Ordinal) && fullPath.Length > basePath.Length;
        }

        /// <summary>
        /// Always two uppercase hex digits: 0x0A gives "0A" and 0xFF gives "FF".
        /// </summary>
        public static string byteToHex16(byte b) {
            //byte 转16进制
            var str = Convert.ToString(b, 16).ToUpper();
            if (str.Length <= 1) {
                return "0" + str;
            }
            return str;
        }

        /// <summary>
        /// Older query handler with the same Get and Upload behaviour as the newer one, minus
        /// HomeInfo and the staged upload commands. InitHttpListener attaches the other handler. A
        /// request without a Command value throws at the Upload test and is only logged.
        /// </summary>
        static void httpListener_EventHandlerOld(System.Collections.Specialized.NameValueCollection nameValueCollection, System.IO.Stream outputStream, System.IO.Stream inputStream) {
            try {
                if (nameValueCollection["Command"] != null && nameValueCollection["Command"].StartsWith("Get")) {
                    var fileName = nameValueCollection["Command"].Replace("Get", "");
                    if ("AllFiles" == fileName) {
                        var files = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(IO.FileUtils.ReadFiles(true)));
                        outputStream.Write(files, 0, files.Length);
                        outputStream.Flush();
                    } else {
                        // A name that leaves the root folder and a name with no saved file get the
                        // same "not found" text.
                        if (!IsInFolder(Application.RootPath, fileName) || !IO.FileUtils.Exists(fileName)) {
                            var readByte = Encoding.UTF8.GetBytes("文件名不存在！");
                            outputStream.Write(readByte, 0, readByte.Length);
                            outputStream.Flush();
                            return;
                        }
                        var fileStream = new System.IO.FileStream(Application.RootPath + fileName, System.IO.FileMode.Open);
                        var files = new byte[fileStream.Length];
                        fileStream.Read(files, 0, files.Length);
                        fileStream.Close();
                        outputStream.Write(files, 0, files.Length);
                        outputStream.Flush();
                    }
                } else if (nameValueCollection["Command"].StartsWith("Upload")) {
                    var filePath = Application.RootPath + nameValueCollection["Command"].Replace("Upload", "");
                    var fileName = nameValueCollection["Command"].Replace("Upload", "");
                    if (!IsInFolder(Application.RootPath, fileName)) {
                        return;
                    }
                    // Room registration, config changes and the scene list update all happen
                    // before the body is written.
                    if (fileName.Contains("Room_")) {
                        new Room().Add(fileName);
                    }
                    if (fileName.Split('_').Length == 5) {
                        if (fileName.Split('_')[1] == typeof(OnePortBus).Name || fileName.Split('_')[1] == typeof(OnePortWirelessFR).Name) {
                            UserConfig.Instance.RemoteModeFile = fileName;
                            UserConfig.Instance.SaveUserConfig();

                        }
                        if (fileName.Split('_')[1] == typeof(SecurityModul).Name) {
                            if (UserConfig.Instance.HideDeviceTypes.Contains(R.MyInternationalizationString.Security)) {
                                UserConfig.Instance.HideDeviceTypes.Remove(R.MyInternationalizationString.Security);
                                UserConfig.Instance.SaveUserConfig();
                            }
                        } else if (fileName.Split('_')[1] == typeof(ACZalnetor).Name) {
                            Room.DeleteACZalnetor();
                            if (UserConfig.Instance.HideDeviceTypes.Contains(R.MyInternationalizationString.ACZalnetor)) {
                                UserConfig.Instance.HideDeviceTypes.Remove(R.MyInternationalizationString.ACZalnetor);
                                UserConfig.Instance.SaveUserConfig();
                            }
                        }
                    }
                    if (fileName.Split('_').Length == 2 && fileName.StartsWith("GlobalScene")) {
                        var globalScenes = JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(IO.FileUtils.ReadFile(Scene.GlobalSceneFilePath)));
                        if (!globalScenes.Contains(fileName)) {
                            globalScenes.Add(fileName);
                            IO.FileUtils.WriteFileByBytes(Scene.GlobalSceneFilePath, MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(globalScenes)));
                        }
                    }
                    IO.FileUtils.WriteFileByInputStream(filePath, inputStream);
                    // The uploaded file is read back as Common so that electrical sockets can be
                    // added to SocketList.
                    var str = JsonConvert.DeserializeObject<Common>(MyEncodingUTF8.GetString(IO.FileUtils.ReadFile(filePath)));
                    if (str.DeviceTextID == R.MyInternationalizationString.ElectricalControl) {
                        UserConfig.Instance.SocketList.Add(str.CommonLoopID);
                    }
                } else {
                    var readByte = Encoding.UTF8.GetBytes("请求命令无效！");
                    outputStream.Write(readByte, 0, readByte.Length);
                    outputStream.Flush();
                }
            } catch (Exception ex) {
                Utlis.WriteLine("httpListener_EventHandler：" + ex.ToString());
            }
        }

        /// <summary>
        /// Copies the stream into memory in 16 KiB chunks until Read returns 0, then returns all
        /// bytes. Example: a 40 KiB body takes three reads of data and a fourth that returns 0.
        /// </summary>
        public static byte[] ReadFully(System.IO.Stream input) {
            var buffer = new byte[16 * 1024];
            using (var ms = new System.IO.MemoryStream()) {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0) {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
        /// <summary>
        /// 处理ajax请求
        /// </summary>
        /// <param name="nameValueCollection"></param>
        /// <param name="outputStream"></param>
        /// <param name="inputStream"></param>
        static void httpListener_EventHandler(System.Collections.Specialized.NameValueCollection nameValueCollection, System.IO.Stream outputStream, System.IO.Stream inputStream) {
            try {
                if (nameValueCollection["Command"] != null) {
                    var command = nameValueCollection["Command"];
                    if (command.StartsWith("Get")) {
                        var fileName = command.Replace("Get", "");
                        // Serializes the file list returned by IO.FileUtils.ReadFiles(true) to
                        // JSON.
                        if ("AllFiles" == fileName) {
                            var files = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(IO.FileUtils.ReadFiles(true)));
                            outputStream.Write(files, 0, files.Length);
                            outputStream.Flush();
                        } else if ("HomeInfo" == fileName) {
                            // Needs a logged-in user and a current region; if either is missing
                            // the exception is caught and nothing is written.
                            var data = new HomeInfo {
                                AccountString = MainPage.LoginUser.AccountString,
                                Id = UserConfig.Instance.CurrentRegion.Id,
                                Name = UserConfig.Instance.CurrentRegion.Name,
                                MAC = UserConfig.Instance.CurrentRegion.MAC,
                                IsOthreShare = UserConfig.Instance.CurrentRegion.IsOthreShare,
                            };
                            var files = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
                            outputStream.Write(files, 0, files.Length);
                            outputStream.Flush();
                        } else {
                            if (!IsInFolder(Application.RootPath, fileName) || !IO.FileUtils.Exists(fileName)) {
                                var readByte = Encoding.UTF8.GetBytes("文件名不存在！");
                                outputStream.Write(readByte, 0, readByte.Length);
                                outputStream.Flush();
                                return;
                            }
                            // The file is read whole into memory and written in one block.
                            var fileStream = new System.IO.FileStream(Application.RootPath + fileName, System.IO.FileMode.Open);
                            var files = new byte[fileStream.Length];
                            fileStream.Read(files, 0, files.Length);
                            fileStream.Close();
                            outputStream.Write(files, 0, files.Length);
                            outputStream.Flush();
                        }
                    } else if (command.StartsWith("Upload")) {
                        // Staged upload. The file goes into the temporary backup folder, and
                        // global scene names and socket loop keys are collected in the temporary
                        // lists for FinishUpload to check.
                        if (bNewUpload) {
                            Utlis.WriteLine("nCommand：：：：" + nameValueCollection["Command"]);
                            var fileName = nameValueCollection["Command"].Replace("Upload", "").Trim();
                            // Path check and write both use the same temporary folder, so a name
                            // that leaves it is dropped without a reply.
                            var uploadFolder = IO.FileUtils.CreateRegionBackupTemporaryHome();
                            if (!IsInFolder(uploadFolder, fileName)) {
                                return;
                            }
                            var filePath = uploadFolder + fileName;
                            IO.FileUtils.WriteFileByInputStream(filePath, inputStream);
                            if (fileName.Split('_').Length == 2 && fileName.StartsWith("GlobalScene")) {
                                TemporaryHomeFileUtils.Current.GlobalSceneList.Add(fileName);
                            }
                            var str = JsonConvert.DeserializeObject<Common>(MyEncodingUTF8.GetString(IO.FileUtils.ReadFileTemporaryHome(filePath)));
                            if (str != null && str.DeviceTextID == R.MyInternationalizationString.ElectricalControl) {
                                TemporaryHomeFileUtils.Current.SocketList.Add(str.CommonLoopID);
                            }
                        } else {
                            var fileName = nameValueCollection["Command"].Replace("Upload", "").Trim();
                            if (!IsInFolder(Application.RootPath, fileName)) {
                                return;
                            }
                            // Direct upload into the application folder. Room registration, the
                            // settings changes for 5-part names and the global scene list are all
                            // updated before the body is written.
                            var filePath = Application.RootPath + fileName;
                            if (fileName.Contains("Room_")) {
                                new Room().Add(fileName);
                            }
                            // Five-part names have the type name as their second part, following
                            // the "Equipment_<type>_<subnet>_<device>_<loop>" pattern used for
                            // saved files. Example: "Equipment_OnePortBus_1_2_03" makes that file
                            // the remote mode file.
                            if (fileName.Split('_').Length == 5) {
                                if (fileName.Split('_')[1] == typeof(OnePortBus).Name || fileName.Split('_')[1] == typeof(OnePortWirelessFR).Name) {
                                    UserConfig.Instance.RemoteModeFile = fileName;
                                    UserConfig.Instance.SaveUserConfig();
                                }
                                if (fileName.Split('_')[1] == DeviceType.SecurityModule.ToString()) {
                                    if (UserConfig.Instance.HideDeviceTypes.Contains(R.MyInternationalizationString.Security)) {
                                        UserConfig.Instance.HideDeviceTypes.Remove(R.MyInternationalizationString.Security);
                                        UserConfig.Instance.SaveUserConfig();
                                    }
                                } else if (fileName.Split('_')[1] == typeof(ACZalnetor).Name) {
                                    Room.DeleteACZalnetor();
                                    if (UserConfig.Instance.HideDeviceTypes.Contains(R.MyInternationalizationString.ACZalnetor)) {
                                        UserConfig.Instance.HideDeviceTypes.Remove(R.MyInternationalizationString.ACZalnetor);
                                        UserConfig.Instance.SaveUserConfig();
                                    }
                                }
                            }
                            // A "GlobalScene_<n>" name is added once to the saved scene list,
                            // which must already exist and parse.
                            if (fileName.Split('_').Length == 2 && fileName.StartsWith("GlobalScene")) {
                                var globalScenes = JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(IO.FileUtils.ReadFile(Scene.GlobalSceneFilePath)));
                                if (!globalScenes.Contains(fileName)) {
                                    globalScenes.Add(fileName);
                                    IO.FileUtils.WriteFileByBytes(Scene.GlobalSceneFilePath, MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(globalScenes)));
                                }
                            }
                            IO.FileUtils.WriteFileByInputStream(filePath, inputStream);
                            // Read back as Common after writing, so electrical sockets are added
                            // to SocketList. A duplicate key is added again if the same file is
                            // uploaded twice.
                            var device = JsonConvert.DeserializeObject<Common>(MyEncodingUTF8.GetString(IO.FileUtils.ReadFile(filePath)));
                            if (device.DeviceTextID == R.MyInternationalizationString.ElectricalControl) {
                                UserConfig.Instance.SocketList.Add(device.CommonLoopID);
                            }
                        }
                    } else if (command.StartsWith("NewUpload")) {
                        if (!bNewUpload) {
                            IO.FileUtils.DeleteRegionFiles(IO.FileUtils.CreateRegionBackupTemporaryHome());
                            bNewUpload = true;
                        }
                        // "NewUploadPassword" only starts the session; any other name is written
                        // into the temporary folder.
                        if (command != "NewUploadPassword") {
                            Utlis.WriteLine("nCommandNewUpload：" + nameValueCollection["Command"]);
                            var newUploadFolder = IO.FileUtils.CreateRegionBackupTemporaryHome();
                            var newUploadName = nameValueCollection["Command"].Replace("NewUpload", "");
                            if (!IsInFolder(newUploadFolder, newUploadName)) {
                                return;
                            }
                            IO.FileUtils.WriteFileByInputStream(newUploadFolder + newUploadName, inputStream);
                        }
                    } else if (command.StartsWith("StartUpload")) {
                        bNewUpload = true;
                        IO.FileUtils.DeleteRegionFiles(IO.FileUtils.CreateRegionBackupTemporaryHome());
                        TemporaryHomeFileUtils.Current.GlobalSceneList.Clear();
                        TemporaryHomeFileUtils.Current.SocketList.Clear();
                        var reply = Encoding.UTF8.GetBytes("Success");
                        outputStream.Write(reply, 0, reply.Length);
                        outputStream.Flush();
                        Utlis.WriteLine("StartUpload");
                    } else if (command.StartsWith("FinishUpload")) {
                        bNewUpload = false;
                        MainPage.AddTip("FinishUpload", 3000);
                        TemporaryHomeFileUtils.Current.CheckUploadRegionData();
                    }
                } else {
                    var readByte = Encoding.UTF8.GetBytes("请求命令无效！");
                    outputStream.Write(readByte, 0, readByte.Length);
                    outputStream.Flush();
                }
            } catch (Exception ex) {
                Utlis.WriteLine("httpListener_EventHandler" + ex.Message);
            }

        }
        /// <summary>
        /// Sends a new 20-byte name, GB2312, zero padded or cut, to one module as YIPanelName,
        /// three times.
        /// </summary>
        public static void UpdateRemark(byte subnetID, byte deviceID, string remark) {
            var b = new byte[20];
            var bs = MyEncodingGB2312.GetBytes(remark);
            Array.Copy(bs, 0, b, 0, (bs.Length) < 20 ? bs.Length : 20);
            Control.ControlBytesSend(Command.YIPanelName, subnetID, deviceID, b, SendCount.Three);
        }
        /// <summary>
        /// Streams one music file for a raw URL. Leading slashes are removed and the rest is
        /// compared with each MusicInfo ID; the first match is sent in 1 KiB chunks. Read or write
        /// errors end the copy silently and the file is still closed. An error while opening is not
        /// caught here. A URL with no match writes nothing.
        /// </summary>
        static void httpListener_EventHandler(string rawUrl, System.IO.Stream outputStream, System.IO.Stream inputStream) {
            foreach (var m in MusicInfo.MusicInfoList) {
                if (m.ID == rawUrl.TrimStart('/')) {
                    var fs = new System.IO.FileStream(m.Data, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    var buff = new byte[1024];
                    try {
                        while (fs.CanRead) {
                            var length = fs.Read(buff, 0, buff.Length);
                            // Read returns 0 at end of file, which ends the loop.
                            if (length == 0) break;
                            outputStream.Write(buff, 0, length);
                        }
                    } catch { }
                    fs.Close();
                    return;
                }
            }
        }
    }
}
