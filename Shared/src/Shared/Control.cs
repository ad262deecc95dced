/*
 * Sends commands to bus devices and pairs each request with its reply by a text key. Send builds a
 * Packet, and ini turns the target's subnet, device, command value plus one and some payload bytes
 * into SendFlag. ini then starts a background thread running managerSendCount, which registers the
 * Control in the shared static controlList and sends over MQTT when remote, or through BusSocket
 * otherwise. It resends until HaveSendCount reaches 3. ManagerReceive builds the same kind of key
 * from each incoming reply, and every listed Control whose SendFlag equals it gets the reply bytes
 * and is released through run(). A caller that asked to wait blocks on allDone until run() or the
 * send thread sets it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Shared.SimpleControl;

namespace Shared {
    public class Control {
        /// <summary>
        /// Set when the Control is created and set again to the time of each matching reply in
        /// ManagerReceive.
        /// </summary>
        public DateTime LatestDateTime = DateTime.Now;
        string sendFlag = string.Empty;//发送的Flag，若接收到的数据Flag于此相同，为该Control接收数据
        ManualResetEvent allDone = new ManualResetEvent(false);//是否发送成功

        /// <summary>
        /// Reply payload handed over by ManagerReceive; cleared whenever SendFlag is assigned, so
        /// it stays null until a reply with the same key arrives.
        /// </summary>
        private byte[] usefulBytes;
        /// <summary>
        /// The bytes and endpoint being sent; its HaveSendCount doubles as the retry counter, where
        /// 3 or more means finished and run() writes 4 to stop the send loops early.
        /// </summary>
        private Packet Packet;
        /// <summary>
        /// When true, managerSendCount skips the MQTT path even while CommonPage.IsRemote is set.
        /// </summary>
        private bool isLocal;
        /// <summary>
        /// When true, the local send goes ahead even while IsCanLocal is false.
        /// </summary>
        private bool isNotLimited;
        /// <summary>
        /// Passed on to BusSocket.AsyncBeginSend for the first local send and every resend.
        /// </summary>
        private bool isNotEncrypt;
        /// <summary>
        /// Global switch read by each local send; when false, a send made without notLimited ends
        /// at once without reaching BusSocket.
        /// </summary>
        public static bool IsCanLocal = true;

        #region 带返回操作
        /// <summary>
        /// Sends one command and blocks the calling thread until allDone is set, then returns the
        /// reply bytes. The result is null when no reply matched, because the SendFlag setter
        /// clears them and only ManagerReceive fills them. Device and gateway reads raise the
        /// CommonPage discovery flags first; FindGateway is cleared again after the wait, but
        /// LocalPhoneFindDevice is left as set.
        /// </summary>
        public static byte[] ControlBytesSendHasReturn(Command command, byte subnetID, byte deviceID, byte[] gatewayBytes) {
            if (command == Command.ReadDeviceLoopInfo || command == Command.ReadDeviceModul) {
                CommonPage.LocalPhoneFindDevice = true;
            }
            if (command == Command.ReadGateway || command == Command.ReadGatewayProgrammingMode || command == Command.SetGateway) {
                CommonPage.FindGateway = true;
                CommonPage.LocalPhoneFindDevice = true;
            }

            Control control = new Control();
            Target target1 = new Target {
                IPEndPoint = CommonPage.EndPoint,
                Command = command,
                SubnetID = subnetID,
                DeviceID = deviceID,
                AddData = gatewayBytes
            };
            // isWait is true and needLocal and notLimited are false, so the send takes the MQTT
            // path when CommonPage.IsRemote is set and is subject to IsCanLocal otherwise.
            control.Send(target1, SendCount.Three, true, false, false, false);
            CommonPage.FindGateway = false;
            return control.UsefulBytes;
        }
        #endregion

        #region 并发
        /// <summary>
        /// Keyed by array reference, since byte[] has no value equality, so two distinct arrays
        /// with equal contents are scheduled separately.
        /// </summary>
        static readonly HashSet<byte[]> laterSends = new HashSet<byte[]>();
        /// <summary>
        /// Sends the bytes on the UI thread once delay ms have passed, with what they hold then.
        /// While a send of the same array waits, a further call adds nothing, so a throttled
        /// slider or colour wheel still sends the last value of a drag, once.
        /// </summary>
        public static void ControlBytesSendLater(Command command, byte subnetID, byte deviceID, byte[] bytes, int delay) {
            // The set is touched both here and inside the delayed callback, so every access takes
            // the same lock.
            lock (laterSends) {
                if (!laterSends.Add(bytes)) {
                    return;
                }
            }
            // Task.Run returns at once, so the caller is not held up by the delay.
            System.Threading.Tasks.Task.Run(async () => {
                await System.Threading.Tasks.Task.Delay(delay);
                Application.RunOnMainThread(() => {
                    // Removed before the send, so a call made after this point schedules a fresh
                    // delayed send instead of being dropped.
                    lock (laterSends) {
                        laterSends.Remove(bytes);
                    }
                    // The array contents are read only now, so changes the caller made during the
                    // delay are what gets sent.
                    ControlBytesSend(command, subnetID, deviceID, bytes);
                });
            });
        }
        /// <summary>
        /// 控制(无返回)
        /// </summary>
        public static void ControlBytesSend(Command command, byte subnetID, byte deviceID, byte[] gatewayBytes, SendCount sendCount = SendCount.Three, IPEndPoint ipEndpoint = null) {
            if (command == Command.ReadDeviceLoopInfo || command == Command.ReadDeviceModul) {
                CommonPage.LocalPhoneFindDevice = true;
            }
            if (command == Command.ReadGateway || command == Command.ReadGatewayProgrammingMode || command == Command.SetGateway) {
                CommonPage.FindGateway = true;
                CommonPage.LocalPhoneFindDevice = true;
            }
            // isWait is false below, so this returns right after the send thread starts; a reply
            // may still be matched later, but its bytes are not read here.
            Control control = new Control();
            Target target1 = new Target {
                IPEndPoint = ipEndpoint == null ? CommonPage.EndPoint : ipEndpoint,
                Command = command,
                SubnetID = subnetID,
                DeviceID = deviceID,
                AddData = gatewayBytes
            };
            control.Send(target1, sendCount, false, false, false, false);
            // FindGateway is cleared as soon as the thread has been started, not when the send
            // finishes.
            CommonPage.FindGateway = false;
            Utlis.WriteLine(command.ToString()+"::"+CommonPage.EndPoint.ToString());
        }
        /// <summary>
        /// Written by ManagerReceive under the controlList lock, and read by the waiting caller
        /// once allDone is set.
        /// </summary>
        public byte[] UsefulBytes {
            get {
                return usefulBytes;
            }
            set {
                usefulBytes = value;
            }
        }
        #endregion

        /// <summary>
        /// 处理数据
        /// </summary>
        public static void ManagerReceive(byte subnetID, byte deviceID, Command command, byte targetSubnetID, byte targetDeviceID, byte[] usefulBytes, EndPoint remoteEndPoint) {
            // Any exception here, such as a reply shorter than the bytes a case reads, is written
            // to the log, and no Control is released for that reply.
            try {
                // Uses the reply's own command value, while ini adds one to the request's value,
                // so a reply pairs with a request only when its command number is the request's
                // plus one. Example: subnet 1, device 20 and a reply command value of 50 give
                // "1,20,50,", which equals the prefix of a request whose command value is 49.
                string flag = string.Format("{0},{1},{2},", subnetID, deviceID, (int)command);
                // Each case appends the reply bytes that correspond to what ini put into the
                // request key; commands not listed keep the bare prefix.
                switch (command) {
                    case Command.YIPanelDeviceInofACK:
                        // Digits are joined with no separator, so bytes 1, 2, 3 and 4 append
                        // "1234".
                        for (int i = 0; i < 4; i++) {
                            flag += string.Format("{0}", usefulBytes[i]);
                        }
                        break;
                    case Command.ReadDoorLockSceneObjACK:
                        flag += string.Format("{0},{1},{2},{3},{4}", usefulBytes[0], usefulBytes[1], usefulBytes[2], usefulBytes[3], usefulBytes[4]);
                        break;
                    case Command.ReadDoorLockClockACK:
                    case Command.CreatConnectionACK:
                        flag += string.Format("{0}", usefulBytes[0]);
                        break;
                    case Command.BroadcastDoorLockStateAndAlarm:
                        flag += string.Format("{0},{1}", usefulBytes[0], usefulBytes[1]);
                        break;
                    case Command.ReadDoorLockUseRemarkACK:
                    case Command.ReadSensorScenceACK:
                    case Command.SetSensorPushMessageACK:
                    case Command.ReadSensorPushMessageACK:
                    case Command.ReadAnalogACK:
                        flag += string.Format("{0},{1},{2}", usefulBytes[0], usefulBytes[1], usefulBytes[2]);
                        break;
                    case Command.SetSensorScenceACK:
                        // Pairs reply bytes 1 to 3 with the AddData 0 to 2 that ini uses for
                        // SetSensorScence.
                        flag += string.Format("{0},{1},{2}", usefulBytes[1], usefulBytes[2], usefulBytes[3]);
                        break;
                    case Command.SendRemoteInfoToServerACK:
                        // Reply bytes 1 to 8 are compared with request AddData 40 to 47 taken in
                        // ini.
                        for (int j = 1; j < 9; j++) {
                            flag += string.Format("{0}", usefulBytes[j]);
                        }
                        break;
                    case Command.BroadcastDryContactStatus:
                        flag += string.Format("{0}", usefulBytes[0]);
                        break;
                    case Command.SetSceneACK:
                        flag += string.Format("{0},{1}", usefulBytes[0], usefulBytes[1]);
                        break;
                    case Command.SetSeriesACK:
                        flag += string.Format("{0},{1}", usefulBytes[0], usefulBytes[1]);
                        break;
                    case Command.DownloadInfraredACK:
                    case Command.SetHotelCurtainACK:
                    case Command.SetSensorPushValuesACK:
                    case Command.ReadSensorPushValuesACK:
                    case Command.UpdataCurtainModelStutasACK:
                        flag += string.Format("{0},{1}", usefulBytes[0], usefulBytes[1]);
                        break;
                    case Command.ReadLightSingleLoopBrightnessACK:
                        flag += string.Format("{0}", usefulBytes[0]);
                        break;
                    case Command.SetSingleLightACK:
                        // Uses reply bytes 0 and 2, whereas ini keys SetSingleLight on AddData 0
                        // and 1.
                        flag += string.Format("{0},{1}", usefulBytes[0], usefulBytes[2]);
                        break;
                    case Command.UpLoadInfraredACK:
                        flag += string.Format("{0},{1}", usefulBytes[0], usefulBytes[1]);
                        break;
                    case Command.ReadACModeACK:
                    case Command.SetACModeACK:
                    case Command.ReadSensorHistoryACK:
                    case Command.SetSensorAutomationTargetLevelEnableACK:
                    case Command.ReadSensorAutomationLevelTargetEnableACK:
                    case Command.SetCommonACK:
                    case Command.Serverx_FH_CMD_ACK:
                    case Command.InfraredChannelControlACK:
                        flag += string.Format("{0}", usefulBytes[0]);
                        break;
                    case Command.SetArmACK:
                    case Command.ReadArmACK:
                    case Command.SetFoolHeatACK:
                    case Command.ReadFoolHeatACK:
                        flag += string.Format("{0}", usefulBytes[0]);
                        break;
                    case Command.ReadSecurityStatusACK:
                    case Command.ReadDeviceModulACK:
                    case Command.ReadGatewayACK:
                        // Replaces the whole key, dropping subnet, device and command, so reply
                        // bytes 3 and 7 give "3,7". That is the same form ini builds for
                        // ReadSecurityStatus, ReadDeviceModul and ReadGateway.
                        flag = string.Format("{0},{1}", usefulBytes[0], usefulBytes[1]);
                        break;
                    case Command.RED_HSFH_TOTAL_ACK:
                    case Command.RED_HSFH_INFORMATION_ACK:
                    case Command.CLEAR_SYSTEM_HISTORY_ACK:
                    case Command.RED_HSRM_TOTAL_ACK:
                    case Command.RED_HSRM_INFORMATION_ACK:
                    case Command.ReadGatewayProgrammingModeACK:
                    case Command.ReadMusicPanelEnableACK:
                    case Command.SetMusicPanelEnableACK:
                    case Command.ReadMusicPanelSettingACK:
                    case Command.SetMusicPanelSettingACK:
                    case Command.Read43FloorHeatingSettingEquipmentACK:
                    case Command.Set43FloorHeatingSettingEquipmentACK:
                    case Command.Read_Floor_Heat_State_ack:
                    case Command.Set_Floor_Heat_State_ack:
                    case Command.ReadACFloorHeatingSettingEquipmentACK:
                    case Command.SetACFloorHeatingSettingEquipmentACK:
                    case Command.READ_AIR_ALL_Parameter_ack:
                    case Command.Set_AIR_ALL_Parameter_ack:
                    case Command.ReadTerrestriaHeatRemarkACK:
                    case Command.ReadFloorHeatProbeACK:
                    case Command.WriteManageWirelessNetACK:
                    case Command.GotoConfigModeACK:
                    case Command.CheckConfigSuccessACK:
                    case Command.PositioningPanelACK:
                    case Command.Read_APP_Data_STORE_1D5C_CMD:
                    case Command.Write_APP_Data_STORE_1D5E_CMD:
                    case Command.UpdateHornLoopRemakeACK:
                    case Command.SetGateWayModelInfoACK:
                    case Command.SetGateWayModelInternetInfoACK:
                    case Command.ReadGateWayModelInfoACK:
                    case Command.ReadGatewayServerIPACK:
                    case Command.ReadGateWayAdminInfoACK:
                    case Command.SetGateWayAdminInfoACK:
                    case Command.ReadGateWayURLACK:
                    case Command.SetGateWayURLACK:
                    case Command.ReadGateWayClientIDUsernamePasswordACK:
                    case Command.SetGateWayClientIDUsernamePasswordACK:
                    case Command.ReadGateWayAESEncryptionACK:
                    case Command.SetGateWayAESEncryptionACK:
                    case Command.ReadGateWayTopicACK:
                    case Command.SetGateWayTopicACK:
                    case Command.ReadGateWayLocalEncryptionACK:
                    case Command.SetReadGateWayLocalEncryptionACK:
                    case Command.SetSensorTargetRemarkACK:
                    case Command.SetSensorAutomationEnableListACK:
                    case Command.ReadSensorAutomationEnableListACK:
                    case Command.SetSensorAutomationListIDACK:
                    case Command.ReadSensorAutomationListIDACK:
                    case Command.SetSensorAutomationNameACK:
                    case Command.ReadSensorAutomationNameACK:
                    case Command.ReadDrycontactModeACK:
                    case Command.ReadWirelessPanelModeACK:
                    case Command.ReadACPanelACK:
                    case Command.SetACPanelACK:
                    case Command.Read_Air_Condition_Set_ack:
                    case Command.ReadPanelTempTypeACK:
                    case Command.PositioningEquipmentACK:
                    case Command.ReadButtonKeyEnableACK:
                    case Command.ReadHornLoopCountACK:
                    case Command.SetGateway:
                    case Command.ReadDeviceMacACK:
                    case Command.SetDeviceSubnetIDACK:
                    case Command.UpdateLightDimmingLoopRemakeACK:
                    case Command.UpdataLightDimmingMaximumOrMinimumACK:
                    case Command.UpdataLightDimmingTheLargestLevelACK:
                    case Command.UpdateGatewayIpACK:
                    case Command.HornAlarmBroadcast:
                        // flag is never null at this point, so the key stays the subnet, device
                        // and command prefix alone, and any pending request of the paired command
                        // to that device matches.
                        flag = flag ?? "";
                        break;
                    case Command.ControlMusicModel1ACK:
                        flag = flag ?? "";
                        break;
                    case Command.ControlMusicModel2ACK:
                        // Appends each byte from index 1 with a trailing comma, stopping at the
                        // first byte whose next byte is 0x2C. Example: bytes x, 5, 6, 0x2C: i=1
                        // appends "5,"; i=2 sees 0x2C at index 3 and stops, so 6 is not added. ini
                        // stops on 0x0D instead.
                        for (int i = 1; i < usefulBytes.Length; i++) {
                            if (usefulBytes[i + 1] == 0x2C) {
                                break;
                            }
                            flag += string.Format("{0},", usefulBytes[i]);
                        }
                        break;
                    //处理第3方数据
                    case Command.Remote3thACK:
                        // Keeps only the command value and a comma, matching ini's Remote3th key
                        // of the request value plus one, so a waiting third-party request is
                        // released whatever subnet and device the reply carries.
                        flag = string.Format("{0},", (int)command); //第3方数据会修改部分设备状态而无响应
                        break;
                    case Command.ReadDeviceLoopInfoACK:
                        // When the first byte is 1, byte 1 is left out of the key, the same rule
                        // ini applies to the request. Reply 1, 9, 3 gives "1,3" and matches a
                        // request with AddData 1, x, 3 for any x.
                        if (usefulBytes[0] == 1) {
                            flag += string.Format("{0},{1}", usefulBytes[0], usefulBytes[2]);
                        }
                        else {
                            flag += string.Format("{0},{1},{2}", usefulBytes[0], usefulBytes[1], usefulBytes[2]);
                        }
                        break;
                    case Command.SetSecurityByPassACK:
                    case Command.SetSensorAutomationDateTimeCycleACK:
                    case Command.ReadSensorAutomationDateTimeCycleACK:
                    case Command.InfraredControlACK:
                    case Command.SetDeviceLoopInfoACK:
                    case Command.SetLogicLoopColorACK:
                        flag += string.Format("{0},{1},{2}", usefulBytes[0], usefulBytes[1], usefulBytes[2]);
                        break;
                    case Command.ReadDryContactStatusACK:
                    case Command.ReadSensorTargetRemarkACK:
                    case Command.ReadWirelessPanelButtonKeyACK:
                    case Command.WriteWirelessPanelButtonKeyACK:
                    case Command.InstructionPanelKeyACK:
                    case Command.ReadInstructionPanelKeyACK:
                    case Command.ReadHornTargetStateACK:
                    case Command.SetHornTargetState:                 
                    case Command.ReadAnalogValueACK:
                        flag += string.Format("{0},{1}", usefulBytes[0], usefulBytes[1]);
                        break;
                    case Command.AssignedAddressACK:
                    case Command.JMFreshAirReadACK:
                    case Command.JMFreshAirControlACK:
                    case Command.FreshAirControlACK:
                    case Command.FreshAirReadACK:
                    case Command.Set_Air_State_New_ack:
                    case Command.SetHornPushACK:
                    case Command.ReadHornPushACK:
                    case Command.ReadHornHistoryACK:
                    case Command.SetHornTargetEnableACK:
                    case Command.ReadHornTargetEnableACK:
                    case Command.ReadHornLoopAlarmACK:
                    case Command.ReadCurtainStutasACK:
                    case Command.ReadPanleTempACK:
                    case Command.ReadLogicLoopColorACK:
                    case Command.ReadHornLoopsStatusACK:
                    case Command.UpdataCurtainModelRunTimeACK:
                        flag += string.Format("{0}", usefulBytes[0]);
                        break;
                    case Command.RemoteFirstACK:
                        // Reply bytes 1 to 28 are joined without separators and compared with
                        // request AddData 0 to 27.
                        for (int i = 1; i < 29; i++) {
                            flag += string.Format("{0}", usefulBytes[i]);
                        }
                        break;
                    case Command.ReadGateWayAdminInfo:
                        // Bytes 0 to 6 are joined without separators.
                        for (int i = 0; i < 7; i++) {
                            flag += string.Format("{0}", usefulBytes[i]);
                        }
                        break;
                    // These replies keep the bare prefix, like commands with no case.
                    case Command.UpdataRemakeACK:
                    case Command.ReadLightEquipmentAllLoopBrightnessACK:
                        break;
                }
                // Held for the whole walk so that add() cannot change the list mid-loop.
                lock (controlList) {
                for (int i=0;i< controlList.Count;i++) {
                    // Errors for one entry, such as a null entry, are swallowed so that the rest
                    // of the list is still checked.
                    try {
                        Control control = controlList[i];
                        // Every entry with an equal key is released, so two pending requests that
                        // built the same key both receive this reply.
                        if (control.SendFlag == flag) {
                            control.LatestDateTime = DateTime.Now;
                            // Bytes are stored before run() so that a caller woken by allDone
                            // already sees them.
                            control.UsefulBytes = usefulBytes;
                            control.run();
                        }
                    }
                    catch {
                    }
                }
                }
            }
            catch(Exception e) {
                Utlis.WriteLine("ManagerReceive抛出异常：" + e.ToString());
            }
        }
        /// <summary>
        /// Controls that ManagerReceive searches, both pending and finished; 50 is only the initial
        /// capacity, and the list grows past it.
        /// </summary>
        static List<Control> controlList = new List<Control>(50);
        /// <summary>
        /// Runs on the send thread, so a Control can be matched only once its thread has started.
        /// Pruning happens only once the list holds more than 50 entries. It then removes null
        /// entries and Controls whose HaveSendCount is 3 or more, the ones that gave up or were
        /// answered.
        /// </summary>
        private void add() {
            lock (controlList) {
                if (50 < controlList.Count) {
                    int i = 0;
                    while (i < controlList.Count) {
                        if (controlList[i] == null || 3 <= controlList[i].Packet.HaveSendCount) {
                            controlList.RemoveAt(i);
                        }
                        else {
                            i++;
                        }
                    }
                }
                // Added under the lock that ManagerReceive also holds while it walks the list.
                controlList.Add(this);
            }
        }
        /// <summary>
        /// Assigning a new key also discards any reply bytes held from an earlier key.
        /// </summary>
        protected string SendFlag {
            get {
                return sendFlag;
            }
            set {
                sendFlag = value;
                usefulBytes = null;
            }
        }
        /// <summary>
        /// Clears the event, then blocks until run() or managerSendCount sets it.
        /// </summary>
        private void wait() {
            allDone.Reset();
            allDone.WaitOne();
        }
        /// <summary>
        /// Releases the waiting caller and sets the count to 4, above the 3 that both send loops
        /// check, so resending stops and add() may prune the entry.
        /// </summary>
        private void run() {
            allDone.Set();
            Packet.HaveSendCount = 4;
        }
        /// <summary>
        /// Builds the key ManagerReceive must reproduce: subnet, device and the request command
        /// value plus one, each followed by a comma, then request-specific AddData bytes. Example:
        /// subnet 1, device 20, command value 49 and AddData[0] of 7 in a single-byte case give
        /// "1,20,50,7". Cases index AddData directly, so a shorter payload throws here before any
        /// thread starts.
        /// </summary>
        private void ini(Target target, bool send = true) {
            SendFlag = string.Format("{0},{1},{2},", target.SubnetID, target.DeviceID, (int)target.Command + 1);
            switch (target.Command) {
                case Command.YIPanelDeviceInof:
                    for (int i = 0; i < 4; i++) {
                        sendFlag += string.Format("{0}", target.AddData[i]);
                    }
                    break;
                case Command.ReadDoorLockSceneObj:
                    SendFlag += string.Format("{0},{1},{2},{3},{4}", target.AddData[0], target.AddData[1], target.AddData[2], target.AddData[3], target.AddData[4]);
                    break;
                case Command.ReadDoorLockClock:
                case Command.CreatConnection:
                    SendFlag += string.Format("{0}", target.AddData[0]);
                    break;
                case Command.ReadDoorLockUseRemark:
                case Command.SetSensorScence:
                case Command.SetSensorPushMessage:
                case Command.ReadSensorPushMessage:
                case Command.ReadAnalog:
                    sendFlag += string.Format("{0},{1},{2}", target.AddData[0], target.AddData[1], target.AddData[2]);
                    break;
                case Command.ReadSensorScence:
                    sendFlag += string.Format("{0},{1},{2}", target.AddData[0], target.AddData[1], target.AddData[2]);
                    break;
                case Command.SendRemoteInfoToServer:
                    // Only AddData 40 to 47 enter the key, joined without separators.
                    for (int i = 40; i < 48; i++) {
                        sendFlag += string.Format("{0}", target.AddData[i]);
                    }
                    break;
                case Command.SetArm:
                case Command.ReadArm:
                case Command.ReadACMode:
                case Command.SetACMode:
                case Command.SetFoolHeat:
                case Command.ReadFoolHeat:
                case Command.ReadSensorHistory:
                case Command.SetSensorAutomationTargetLevelEnable:
                case Command.ReadSensorAutomationLevelTargetEnable:
                case Command.SetCommonSwitch:
                case Command.Serverx_FH_CMD:
                case Command.ReadLightSingleLoopBrightness:
                case Command.InfraredChannelControl:
                    SendFlag += string.Format("{0}", target.AddData[0]);
                    break;
                case Command.ReadSecurityStatus:
                case Command.ReadDeviceModul:
                case Command.ReadGateway:
                    // Replaces the prefix with just two payload bytes, the form ManagerReceive
                    // builds for ReadSecurityStatusACK, ReadDeviceModulACK and ReadGatewayACK.
                    SendFlag = string.Format("{0},{1}", target.AddData[0], target.AddData[1]);
                    break;
                case Command.SetScene:
                case Command.SetSeries:
                case Command.SetHotelCurtain:
                case Command.SetSensorPushValues:
                case Command.ReadSensorPushValues:
                case Command.ReadAnalogValue:
                    SendFlag += string.Format("{0},{1}", target.AddData[0], target.AddData[1]);
                    break;
                case Command.YIPanelName:
                case Command.RED_HSFH_TOTAL:
                case Command.RED_HSFH_INFORMATION:
                case Command.CLEAR_SYSTEM_HISTORY:
                case Command.RED_HSRM_TOTAL:
                case Command.RED_HSRM_INFORMATION:
                case Command.ReadGatewayProgrammingMode:
                case Command.ControlMusicModel:
                case Command.ReadMusicPanelEnable:
                case Command.SetMusicPanelEnable:
                case Command.ReadMusicPanelSetting:
                case Command.SetMusicPanelSetting:
                case Command.Read43FloorHeatingSettingEquipment:
                case Command.Set43FloorHeatingSettingEquipment:
                case Command.Read_Floor_Heat_State:
                case Command.Set_Floor_Heat_State:
                case Command.ReadACFloorHeatingSettingEquipment:
                case Command.SetACFloorHeatingSettingEquipment:
                case Command.READ_AIR_ALL_Parameter:
                case Command.Set_AIR_ALL_Parameter:
                case Command.ReadTerrestriaHeatRemark:
                case Command.ReadFloorHeatProbe:
                case Command.WriteManageWirelessNet:
                case Command.GotoConfigMode:
                case Command.CheckConfigSuccess:
                case Command.PositioningPanel:
                case Command.UpdateHornLoopRemake:
                case Command.SetGateWayModelInfo:
                case Command.SetGateWayModelInternetInfo:
                case Command.ReadGateWayModelInfo:
                case Command.ReadGatewayServerIP:
                case Command.ReadGateWayAdminInfo:
                case Command.SetGateWayAdminInfo:
                case Command.ReadGateWayURL:
                case Command.SetGateWayURL:
                case Command.ReadGateWayClientIDUsernamePassword:
                case Command.SetGateWayClientIDUsernamePassword:
                case Command.ReadGateWayAESEncryption:
                case Command.SetGateWayAESEncryption:
                case Command.ReadGateWayTopic:
                case Command.SetGateWayTopic:
                case Command.ReadGateWayLocalEncryption:
                case Command.SetGateWayLocalEncryption:
                case Command.SetSensorTargetRemark:
                case Command.SetSensorAutomationEnableList:
                case Command.ReadSensorAutomationEnableList:
                case Command.SetSensorAutomationListID:
                case Command.ReadSensorAutomationListID:
                case Command.SetSensorAutomationName:
                case Command.ReadSensorAutomationName:
                case Command.ReadDrycontactMode:
                case Command.ReadWirelessPanelMode:
                case Command.ReadACPanel:
                case Command.SetACPanel:
                case Command.Read_Air_Condition_Set:
                case Command.ReadPanelTempType:
                case Command.PositioningEquipment:
                case Command.ReadButtonKeyEnable:
                case Command.ReadHornLoopCount:
                case Command.SetGateway:
                case Command.ReadDeviceMac:
                case Command.SetDeviceSubnetID:
                case Command.UpdateEquipmentLoopRemake:
                case Command.UpdataLightDimmingMaximumOrMinimum:
                case Command.UpdataLightDimmingTheLargestLevel:
                case Command.UpdateGatewayIp:
                    // The key stays the subnet, device and command prefix alone.
                    SendFlag = SendFlag ?? "";
                    break;
                case Command.ControlMusicModel2:
                    // Appends bytes from index 1, each followed by a comma, stopping at the first
                    // byte whose next byte is 0x0D.
                    for(int i = 1; i < target.AddData.Length; i++) {
                        if(target.AddData[i + 1] == 0x0D) {
                            break;
                        }
                        sendFlag += string.Format("{0},", target.AddData[i]);
                    }
                    break;
                case Command.Remote3th://第3方
                    // Drops subnet and device, so the key is only the command value plus one and a
                    // comma.
                    SendFlag = string.Format("{0},", (int)target.Command + 1);
                    break;
                case Command.ReadDeviceLoopInfo:
                    // Same rule as the reply side: when AddData[0] is 1, AddData[1] is left out of
                    // the key.
                    if(target.AddData[0] == 1) {
                        sendFlag += string.Format("{0},{1}", target.AddData[0], target.AddData[2]);
                    }
                    else {
                        sendFlag += string.Format("{0},{1},{2}", target.AddData[0], target.AddData[1], target.AddData[2]);
                    }
                    break;
                case Command.SetSecurityByPass:
                case Command.SetSensorAutomationDateTimeCycle:
                case Command.ReadSensorAutomationDateTimeCycle:
                case Command.InfraredControl:
                case Command.SetDeviceLoopInfo:
                case Command.SetLogicLoopColor:
                    sendFlag += string.Format("{0},{1},{2}", target.AddData[0], target.AddData[1], target.AddData[2]);
                    break;
                case Command.SetSingleLight:
                case Command.UpLoadInfrared:
                case Command.DownloadInfrared:
                case Command.ReadDryContactStatus:
                case Command.ReadSensorTargetRemark:
                case Command.ReadWirelessPanelButtonKey:
                case Command.WriteWirelessPanelButtonKey:
                case Command.InstructionPanelKey:
                case Command.ReadInstructionPanelKey:
                case Command.UpdataCurtainModelStutas:
                case Command.SetHornTargetState:
                case Command.ReadHornTargetState:
                    sendFlag += string.Format("{0},{1}", target.AddData[0], target.AddData[1]);
                    break;
                case Command.AssignedAddress:
                case Command.JMFreshAirRead:
                case Command.JMFreshAirControl:
                case Command.FreshAirControl:
                case Command.FreshAirRead:
                case Command.Set_Air_State_New:
                case Command.SetHornPush:
                case Command.ReadHornPush:
                case Command.ReadHornHistory:
                case Command.SetHornTargetEnable:
                case Command.ReadHornTargetEnable:
                case Command.ReadHornLoopAlarm:
                case Command.ReadCurtainStatus:
                case Command.ReadPanleTemp:
                case Command.ReadLogicLoopColor:
                case Command.ReadHornLoopsStatus:
                case Command.UpdataCurtainModelRunTime:
                    sendFlag += string.Format("{0}", target.AddData[0]);
                    break;
                case Command.RemoteFirst:
                    // AddData 0 to 27 are joined without separators.
                    for (int i = 0; i < 28; i++) {
                        sendFlag += string.Format("{0}", target.AddData[i]);
                    }
                    break;
                case Command.RemoteSecoud:
                    for (int i = 0; i < 7; i++) {
                        sendFlag += string.Format("{0}", target.AddData[i]);
                    }
                    break;
            }
            // A background thread does not keep the process alive; it starts only after the key is
            // complete, so the log lines and the list entry carry the final key.
            if (send) {
                Thread threadManagerSend = new Thread(new ParameterizedThreadStart(managerSendCount));
                threadManagerSend.IsBackground = true;
                threadManagerSend.Start(Packet);
            }
        }
        /// <summary>
        /// Configures one send and starts it through ini; with isWait true, the calling thread
        /// blocks until the send thread or a matching reply sets allDone.
        /// </summary>
        public void Send(Target target, SendCount sendCount, bool isWait, bool needLocal = false, bool notLimited = false, bool notEncrypt = false) {
            isLocal = needLocal;
            isNotLimited = notLimited;
            isNotEncrypt = notEncrypt;
            Packet = new Packet(target.SendBytes, target.IPEndPoint);
            // The send loops run while the count is below 3, so this starting value decides how
            // many tries remain; managerSendCount lowers it by one after the first send.
            Packet.HaveSendCount = 3 - (int)sendCount;
            // ini both builds the key and starts the thread, so the flags and Packet must be set
            // before this call.
            ini(target);
            if (isWait) {
                wait();
            }
        }
        #region 线程发送数据
        /// <summary>
        /// 线程发送数据
        /// </summary>
        private void managerSendCount(object o) {
            // Registers before either path sends, so a reply to the very first send can find this
            // Control.
            add();
            // MQTT path, taken when CommonPage.IsRemote is set and the caller did not ask for
            // local.
            if (CommonPage.IsRemote && !isLocal) {
                // While the app is in the background nothing is sent: after a short pause, the
                // count is forced to 3 and the waiter is released, so a ControlBytesSendHasReturn
                // caller gets null.
                if(BusSocket.IsEnterBackground) {
                    Thread.Sleep(500);
                    Utlis.WriteLine("已进入后台 取消发送");
                    Packet.HaveSendCount = 3;
                    allDone.Set();
                    return;
                }
                Utlis.WriteLine("远程发送数据:" + SendFlag);
                SmartHome.MqttCommon.MqttRemoteSend(Packet.Bytes, 0);
                Packet.FlagDateTime = DateTime.Now;
                Packet.HaveSendCount--;
                // Example, if the count was 0 before the first publish: it drops to -1. Resends at
                // 2, 4 and 6 seconds raise it to 0, 1 and 2. A final 5-second wait then raises it
                // to 3, so the loop ends about 11 seconds in unless run() set it to 4 sooner.
                while (Packet.HaveSendCount < 3) {
                    if (Packet.HaveSendCount < 2) {
                        if (Packet.FlagDateTime.AddMilliseconds(2000).Ticks <= DateTime.Now.Ticks) {
                            SmartHome.MqttCommon.MqttRemoteSend(Packet.Bytes, 0);
                            Utlis.WriteLine("重发远程发送数据:" + SendFlag);
                            Packet.FlagDateTime = DateTime.Now;
                            Packet.HaveSendCount++;
                        }
                    }
                    else {
                        // After the last resend, waits a further 5 seconds for a reply before
                        // giving up.
                        if (Packet.FlagDateTime.AddMilliseconds(5000).Ticks <= DateTime.Now.Ticks) {
                            Utlis.WriteLine("远程发送数据: 等待5s超时");
                            Packet.FlagDateTime = DateTime.Now;
                            Packet.HaveSendCount++;
                        }
                    }
                    Thread.Sleep(100);
                }
                // Reached once the count is 3 or more, either counted up here or set to 4 by
                // run(); the waiter is released whether or not a reply came.
                allDone.Set();               
                return;
            }
            try {
                // Local sends stop here while IsCanLocal is false, unless the caller passed
                // notLimited.
                if (!isNotLimited && !IsCanLocal) {
                    Utlis.WriteLine("限制本地通信");
                    Thread.Sleep(200);
                    Packet.HaveSendCount = 3;
                    allDone.Set();
                    return;
                }
                Utlis.WriteLine("发送数据:" + SendFlag);
                BusSocket.AsyncBeginSend(Packet, isNotEncrypt);
                Packet.HaveSendCount--;
                // Nothing in this loop raises the count, so it ends once run() sets it to 4, once
                // the count is raised elsewhere, or once BusSocket.IsRunning turns false.
                while (Packet.HaveSendCount < 3 && BusSocket.IsRunning) {
                    // Resends whenever Packet.FlagDateTime is at least one second old, checking
                    // every 100 ms.
                    if (Packet.FlagDateTime.AddMilliseconds(1000).Ticks <= DateTime.Now.Ticks) {
                        Utlis.WriteLine("重发数据:" + SendFlag);
                        BusSocket.AsyncBeginSend(Packet, isNotEncrypt);
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception e) {
                Utlis.WriteLine("managerSendCount:" + e.ToString());
            }
            finally {
                // Releases the waiter whether the loop ended, BusSocket stopped running or an
                // exception was logged.
                allDone.Set();
            }
        }
        #endregion
    }
}
