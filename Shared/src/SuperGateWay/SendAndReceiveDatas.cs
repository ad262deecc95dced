/*
 * Matches incoming gateway replies against the one request currently waiting. During a file
 * upload, it also answers the gateway's chunk requests from the file's bytes. Senders set the
 * static CurrentPacketInfo. Recevice drops a reply when that is null, when a nonzero Command
 * differs from the reply's first byte, or when the subnet or device does not match. For accepted
 * replies the first byte picks the handling: most store the bytes in ResponeBytes, which makes
 * IsFinish true. Opcode 1 sends the requested chunk of FileBytes and sets IsUploadFinish once the
 * end is reached.
 */
using Newtonsoft.Json;
using Shared;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SuperGateWay
{
    public class SendAndReceiveDatas
    {
        /// <summary>
        /// Shared between the sender of a request and Recevice. Only one request is held at a time,
        /// so a reply can only complete the one stored last.
        /// </summary>
        public static PacketInfo CurrentPacketInfo;
        public static void Recevice(byte subnetId, byte deviceId, byte[] bytes)
        {
            if (CurrentPacketInfo == null)
            {
                return;
            }
            else
            {
                // A Command of 0 accepts any opcode; otherwise the reply's first byte must equal
                // the command.
                if (CurrentPacketInfo.Command != 0&& CurrentPacketInfo.Command != bytes[0])
                {
                    return;
                }
                else
                {
                    if (subnetId != CurrentPacketInfo.SubnetID || deviceId != CurrentPacketInfo.DeviceID)
                    {
                        return;
                    }
                    else
                    {
                        Utlis.WriteLine("接收到新数据");
                        switch (bytes[0])
                        {
                            case 0: CurrentPacketInfo.ResponeBytes = bytes; break;
                            case 1:
                                if (CurrentPacketInfo.Command != 0) { return; }
                                if(CurrentPacketInfo.FileBytes == null) { return; }
                                if (bytes.Length < 7) { return; }
                                // Bytes 1 to 4 are a big-endian offset into the file, and bytes 5
                                // and 6 are a big-endian length. For 00 00 04 00 and 02 00 that is
                                // offset 1024 and length 512.
                                uint Order = (uint)(bytes[4] + bytes[3] * Math.Pow(2, 8) + bytes[2] * Math.Pow(2, 16) + bytes[1] * Math.Pow(2, 24));
                                uint DataLen = (uint)(bytes[6] + bytes[5] * Math.Pow(2, 8));
                                // Requests above 1536 bytes, or starting past the end of the file,
                                // are ignored. An offset equal to the file length passes and
                                // yields an empty chunk.
                                if (DataLen > 1024+512) { return; }
                                if (Order > (uint)CurrentPacketInfo.FileBytes.Length) { return; }

                                // The last chunk is trimmed. With a 1300-byte file, offset 1024
                                // plus length 512 reaches 1536, so DataLen becomes 276 and the
                                // upload is marked finished.
                                if (CurrentPacketInfo.FileBytes.Length <= Order + DataLen)
                                {
                                    DataLen = (uint)(CurrentPacketInfo.FileBytes.Length - Order); 
                                    Utlis.WriteLine("发送数据完成");
                                    CurrentPacketInfo.IsUploadFinish = true;
                                }
                                // The reply echoes the opcode and offset, writes the actual length
                                // big-endian in bytes 5 and 6, then carries DataLen file bytes
                                // taken from the offset.
                                var bytes_1 = new byte[DataLen + 7];
                                bytes_1[0] = bytes[0];
                                bytes_1[1] = bytes[1];
                                bytes_1[2] = bytes[2];
                                bytes_1[3] = bytes[3];
                                bytes_1[4] = bytes[4];

                                bytes_1[5] = (byte)((DataLen >> 8) & 0xFF);
                                bytes_1[6] = (byte)(DataLen & 0xFF);

                                Array.Copy(CurrentPacketInfo.FileBytes, Order, bytes_1, 7, DataLen);
                                Utlis.WriteLine("发送数据长度"+DataLen);

                                Shared.Control.ControlBytesSend(Command.SuperGatewayAgent, subnetId, deviceId, bytes_1);
                                break;
                            case 3:
                                CurrentPacketInfo.ResponeBytes = bytes;
                                break;
                            case 4:
                                // Bytes 1 to 4 must equal those of the sent Buffer. With the
                                // default empty Buffer, every opcode 4 reply is ignored.
                                if (bytes.Length < 5 || CurrentPacketInfo.Buffer.Length < 5) { return; }
                                for (int i = 1; i < 5; i++)
                                {
                                    if (bytes[i] != CurrentPacketInfo.Buffer[i])
                                    {
                                        return;
                                    }
                                }
                             
                                CurrentPacketInfo.ResponeBytes = bytes;

                                break;
                            case 5:
                                CurrentPacketInfo.ResponeBytes = bytes;
                                break;
                            // These opcodes are accepted but leave ResponeBytes null, so they do
                            // not finish the request.
                            case 2:
                            case 7:
                            case 8:
                                break;
                            case 6:
                                // Bytes from index 5 up to the buffer length must match; a reply
                                // shorter than the buffer is ignored.
                                if (bytes.Length < CurrentPacketInfo.Buffer.Length) { return; }
                                for (int i = 5; i < CurrentPacketInfo.Buffer.Length; i++)
                                {
                                    if (bytes[i] != CurrentPacketInfo.Buffer[i])
                                    {
                                        return;
                                    }
                                }
                                CurrentPacketInfo.ResponeBytes = bytes;
                                break;

                        }
                    }
                }
            }
        }

        static List<PacketInfo> receiveDataList = new List<PacketInfo>();
    }
    
   
    public class PacketInfo
    {
        /// <summary>
        /// The expected opcode. 0 lets any opcode complete this packet, and it is also required for
        /// chunk requests to be served.
        /// </summary>
        public int Command;
        public byte[] ResponeBytes;
        public byte[] FileBytes;
        public bool IsUploadFinish = false;
        public bool IsFinish
        {
            get
            {
                // A request counts as finished as soon as Recevice stores any reply.
                return ResponeBytes != null;

            }
        }
        /// <summary>
        /// Bytes of the sent request; replies with opcodes 4 and 6 are compared against it.
        /// </summary>
        public byte[] Buffer = new byte[0];
        [NonSerialized]
        public ManualResetEvent ManualResetEvent = new ManualResetEvent(false);
        public int ReSendCount = 3;
        /// <summary>
        /// The target address defaults to the static values on ScenePage at the moment the packet
        /// is constructed.
        /// </summary>
        public byte SubnetID = ScenePage.SubnetID;
        public byte DeviceID = ScenePage.DeviceID;
    }
}
