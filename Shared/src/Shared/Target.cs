/*
 * Builds an outgoing UDP frame from a command, a target subnet and device ID, and a payload.
 * BusSocket sends it to IPEndPoint. The layout mirrors what Packet.Manager parses: a 4-byte IP,
 * the marker, 0xAA 0xAA, a length byte at 16, the source and device type, the command, and the
 * target. The body then follows in either the short format with CRC or the long format.
 */
using System;
using System.Net;

namespace Shared
{
	public class Target
	{
		public IPEndPoint IPEndPoint;
		public byte[] AddData;
		public byte SubnetID;
		public byte DeviceID;
		public Command Command;

		public Target()
		{
		}
		public Target(IPEndPoint ipEndPoint)
		{
			this.IPEndPoint = ipEndPoint;
		}
		/// <summary>
		/// A fresh array is built on each read, and AddData must be non-null. The short format
		/// applies when the payload is at most 68 bytes and the command is not SuperGatewayAgent.
		/// For example, 68 bytes gives a 95-byte frame with length byte 79, while 69 bytes switches
		/// to the long format.
		/// </summary>
		public byte[] SendBytes
		{
			get
			{
				byte[] sendData;
				if (11 + AddData.Length + 2 <= 81 && this.Command != Command.SuperGatewayAgent)
				{
					sendData = new byte[25 + AddData.Length + 2];
					string[] s = "192.168.1.20".Split('.');
					sendData[0] = byte.Parse(s[0]);
					sendData[1] = byte.Parse(s[1]);
					sendData[2] = byte.Parse(s[2]);
					sendData[3] = byte.Parse(s[3]);
					sendData[4] = (byte)'H';
					sendData[5] = (byte)'D';
					sendData[6] = (byte)'L';
					sendData[7] = (byte)'M';
					sendData[8] = (byte)'I';
					sendData[9] = (byte)'R';
					sendData[10] = (byte)'A';
					sendData[11] = (byte)'C';
					sendData[12] = (byte)'L';
					sendData[13] = (byte)'E';
					sendData[14] = 0XAA;
					sendData[15] = 0XAA;
					// The 11 covers offsets 16–24 (9 bytes) plus the 2 trailing CRC bytes,
					// matching what Packet.Manager subtracts.
					sendData[16] = (byte)(11 + AddData.Length);
					sendData[17] = Global.LocalSubnetID;
					sendData[18] = Global.LocalDeviceID;
					sendData[19] = (byte)(Global.DeviceType / 256);
					sendData[20] = (byte)(Global.DeviceType % 256);
					sendData[21] = (byte)((int)this.Command / 256);
					sendData[22] = (byte)((int)this.Command % 256);
					sendData[23] = this.SubnetID;
					sendData[24] = this.DeviceID;
					Array.Copy(AddData, 0, sendData, 25, this.AddData.Length);
					// The last two bytes are zeroed before CRC.ConCRC is passed offset 16 and the
					// frame length minus two.
					sendData[sendData.Length - 2] = 0x00;
					sendData[sendData.Length - 1] = 0x00;
					CRC.ConCRC(ref sendData, 16, sendData.Length - 2);
					return sendData;
				}
				// The long format has no CRC. Length byte 0xFF is followed by the payload length
				// as two big-endian bytes at offsets 25–26 and then the payload itself. For
				// example, a 300-byte payload gives bytes 1 and 44 and a 327-byte frame.
				sendData = new byte[27 + AddData.Length];
				string[] s1 = "192.168.1.20".Split('.');
				sendData[0] = byte.Parse(s1[0]);
				sendData[1] = byte.Parse(s1[1]);
				sendData[2] = byte.Parse(s1[2]);
				sendData[3] = byte.Parse(s1[3]);
				sendData[4] = (byte)'H';
				sendData[5] = (byte)'D';
				sendData[6] = (byte)'L';
				sendData[7] = (byte)'M';
				sendData[8] = (byte)'I';
				sendData[9] = (byte)'R';
				sendData[10] = (byte)'A';
				sendData[11] = (byte)'C';
				sendData[12] = (byte)'L';
				sendData[13] = (byte)'E';
				sendData[14] = 0xAA;
				sendData[15] = 0xAA;
				sendData[16] = (byte)0xFF;
				sendData[17] = Global.LocalSubnetID;
				sendData[18] = Global.LocalDeviceID;
				sendData[19] = (byte)(Global.DeviceType / 256);
				sendData[20] = (byte)(Global.DeviceType % 256);
				sendData[21] = (byte)((int)this.Command / 256);
				sendData[22] = (byte)((int)this.Command % 256);
				sendData[23] = this.SubnetID;
				sendData[24] = this.DeviceID;
				sendData[25] = (byte)(AddData.Length / 256);
				sendData[26] = (byte)(AddData.Length % 256);
				Array.Copy(AddData, 0, sendData, 27, this.AddData.Length);
				return sendData;
			}
		}


	}
}
