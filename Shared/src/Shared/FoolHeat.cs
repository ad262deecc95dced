/*
 * Keeps one floor heating loop's state and exchanges it with the device through
 * Control.ControlBytesSendHasReturn. The main Serverx_FH_CMD overload works on FH_Bytes, the last
 * raw packet. Read fetches that packet; Switch, WorkMode, Temperatrue and TemperatrueMode send an
 * edited copy of it; Null decodes it into the fields, refreshes pages for a pushed packet and
 * saves the object. The write commands need FH_Bytes filled first, while the parameterless
 * overload builds the whole packet from fields.
 */
using Shared.SimpleControl.Phone;
using System;

namespace Shared
{
    /// <summary>
    /// WorkingMode——0普通恒温模式，17受控于the master switch 2.temperaturetype——0普通，1白天，2独自黑夜，3独自away，4定时时段5时段型，暂时支持1~4
    /// </summary>
    [Serializable]
    public class FoolHeat : Common
    {
        public FoolHeat()
        {
            Type = DeviceType.FoolHeat;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.FoolHeat;
        }

        /// <summary>
        /// A non-null updataBytes replaces FH_Bytes before anything else, so a received packet can
        /// be decoded by passing it with CommandType.Null. Each sending branch keeps the reply in
        /// FH_Bytes and returns early.
        /// </summary>
        public FoolHeat Serverx_FH_CMD(FoolHeat.CommandType commandType, byte[] updataBytes=null)
        {
            if (updataBytes != null)
            {
                FH_Bytes = updataBytes;
            }

            // Read needs no earlier packet: it sends only LoopID.
            if (commandType == CommandType.Read)
            {
                FH_Bytes = Control.ControlBytesSendHasReturn(Command.ReadFoolHeat, SubnetID, DeviceID, new byte[] { LoopID });
                return this;
            }
            else if (FH_Bytes != null)
            {

                // Byte 1 packs Status plus WorkingMode times 16, e.g. Status 1 and WorkingMode 1
                // give 17. Bytes 2 to 7 are copied unchanged, and two zeros end the ten-byte
                // payload.
                if (commandType == CommandType.Switch || commandType == CommandType.WorkMode)
                {
                    FH_Bytes = Control.ControlBytesSendHasReturn(Command.SetFoolHeat, SubnetID, DeviceID
                          , new byte[] { LoopID, (byte)(Status + WorkingMode * 16), FH_Bytes[2], FH_Bytes[3],
                             FH_Bytes[4], FH_Bytes[5], FH_Bytes[6], FH_Bytes[7], 0 ,0
                    });
                    return this;
                }
                else if (commandType == CommandType.Temperatrue)
                {
                    // Types 1 to 4 write WorkingTemperature into bytes 4 to 7. Type 5 writes byte
                    // 4 when FH_Bytes[8] is 1, otherwise byte 5. Any other type changes no slot,
                    // yet the packet is still sent.
                    switch (TemperatureType)
                    {
                        case 1:
                            FH_Bytes[4] = WorkingTemperature;
                            break;
                        case 2:
                            FH_Bytes[5] = WorkingTemperature;
                            break;
                        case 3:
                            FH_Bytes[6] = WorkingTemperature;
                            break;
                        case 4:
                            FH_Bytes[7] = WorkingTemperature;
                            break;
                        case 5:
                            if (FH_Bytes[8] == 1)
                            {
                                FH_Bytes[4] = WorkingTemperature;
                            }
                            else
                            {
                                FH_Bytes[5] = WorkingTemperature;
                            }
                            break;
                    }

                    // Byte 1 goes out as stored, not rebuilt from Status and WorkingMode.
                    FH_Bytes = Control.ControlBytesSendHasReturn(Command.SetFoolHeat, SubnetID, DeviceID
                    , new byte[] { LoopID, FH_Bytes[1],FH_Bytes[2],FH_Bytes[3], FH_Bytes[4],FH_Bytes[5],FH_Bytes[6],FH_Bytes[7],0,0 });
                    return this;
                }
                else if (commandType == CommandType.TemperatrueMode)
                {
                    // Only byte 3 changes, taking TemperatureType.
                    FH_Bytes = Control.ControlBytesSendHasReturn(Command.SetFoolHeat, SubnetID, DeviceID
                         , new byte[] { LoopID, FH_Bytes[1],FH_Bytes[2],TemperatureType, FH_Bytes[4],FH_Bytes[5],FH_Bytes[6],FH_Bytes[7],0,0 });
                    return this;
                }
                else
                {
                    // Reverses the byte 1 packing: any value above 10 gives WorkingMode 1, and the
                    // parity gives Status, e.g. 17 gives mode 1 and status 1, while 16 gives mode
                    // 1 and status 0. Reads reach index 13, so at least 14 bytes are needed.
                    WorkingMode = (byte)(FH_Bytes[1] > 10 ? 1 : 0);
                    Status = (byte)(FH_Bytes[1] % 2);
                    TemperatureType = FH_Bytes[3];
                    // Type 5 reads byte 5 when FH_Bytes[8] is 1, otherwise byte 6. Other types
                    // leave WorkingTemperature as it was.
                    switch (FH_Bytes[3])
                    {
                        case 1:
                            WorkingTemperature = FH_Bytes[4];
                            break;
                        case 2:
                            WorkingTemperature = FH_Bytes[5];
                            break;
                        case 3:
                            WorkingTemperature = FH_Bytes[6];
                            break;
                        case 4:
                            WorkingTemperature = FH_Bytes[7];
                            break;
                        case 5:
                            if (FH_Bytes[8] == 1)
                            {
                                WorkingTemperature = FH_Bytes[5];
                            }
                            else
                            {
                                WorkingTemperature = FH_Bytes[6];
                            }
                            break;
                    }

                    // Values above 128 are read as sign and magnitude, e.g. 130 becomes -2, which
                    // the byte cast stores as 254. Values of 128 and below pass through unchanged.
                    IndoorTemperature = (byte)(FH_Bytes[9] > 128 ? 0 - (FH_Bytes[9] - 128) : FH_Bytes[9]);
                    PWDStatus = FH_Bytes[10];
                    PWDValue = FH_Bytes[11];
                    WateringFlag = FH_Bytes[12];
                    WateringTime = FH_Bytes[13];

                    // Pages refresh only for a passed-in packet decoded with Null, and not on a
                    // pad. UserFHPage also receives the packet's first byte.
                    if (updataBytes != null&& commandType == CommandType.Null && !Application.IsPad)
                    {
                        UserDeviceToFH.UpdateStatus(this);

                        UserFHPage.UpdateStatus(this, updataBytes[0]);

                        UserRoom.UpdataDeviceStatus(this);
                    }
                }
            }
            else
            {
                return this;
            }

            // Only the decoding branch gets here; the object is stored under LoopID as text.
            Shared.IO.FileUtils.SaveEquipmentMessage(this, LoopID.ToString());

            return this;
        }

        /// <summary>
        /// Needs no FH_Bytes, so it works before any read. Byte 1 packs Status plus WorkingMode
        /// times 16, byte 2 repeats WorkingMode and byte 3 is TemperatureType. Bytes 4 to 7 take
        /// the normal, day, night and away temperatures, the slots temperature types 1 to 4 use
        /// above. The reply replaces FH_Bytes, and nothing is saved.
        /// </summary>
        public FoolHeat Serverx_FH_CMD()
        {
            FH_Bytes = Control.ControlBytesSendHasReturn(Command.SetFoolHeat
                        , SubnetID, DeviceID,
                         new byte[] { LoopID, (byte)(Status + (WorkingMode) * 16),
                          WorkingMode,
                          TemperatureType,
                          NormalTemperature,
                          DayTemperature,
                          NightTemperature,
                          AwayTemperature,
                          0,0
                         });
            return this;
        }

        /// <summary>
        /// These values are only compared within this class, never written into a packet. Null
        /// selects the decoding branch.
        /// </summary>
        public enum CommandType
        {
            Read = 0,
            Switch = 1,
            Temperatrue = 3,
            TemperatrueMode = 7,
            WorkMode = 9,
            Null = 999
        }

        public byte WorkingMode;

        public byte TemperatureType;

        public byte WorkingTemperature = 5;

        // 普通模式下设置的温度
        /// <summary>
        /// 温控面板没有设定参数，但是有普通温度的显示
        /// </summary>
        public byte NormalTemperature;

        // 白天是设置的温度
        public byte DayTemperature;

        // 晚上是设置的温度
        public byte NightTemperature;

        // 离家是设置的温度
        public byte AwayTemperature;

        // 时间
        public byte Timer;

        // 状态 开关
        public byte Status;

        // 安全密码
        public byte PWDStatus;

        public byte PWDValue;

        /// <summary>
        /// 0-5
        /// </summary>
        public byte WateringFlag;

        public byte WateringTime;

        public byte PIDSpeed;

        /// <summary>
        /// 室内温度
        /// </summary>
        public byte IndoorTemperature;

        /// <summary>
        /// 地板温度 Floor Temperature
        /// </summary>
        public byte FloorTemperature;

        /// <summary>
        /// The last raw packet, passed in or returned by a send. Writes index it up to 7 (8 for
        /// type 5), and decoding up to 13.
        /// </summary>
        public byte[] FH_Bytes;
    }

    [Serializable]
    public class FoolHeatPanel : FoolHeat
    {
        public FoolHeatPanel()
        {
            Type = DeviceType.FoolHeatPanel;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.FoolHeat;
        }
    }
}
