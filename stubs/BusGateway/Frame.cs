// Stand-in for the bus gateway: builds and parses bus frames the way the app's Target.SendBytes and Packet.Manager do.
using System;
using System.Net;
using System.Text;
using Shared;

namespace BusGateway
{
	/// <summary>One bus frame as the app's Packet.Manager reads it.</summary>
	public class Frame
	{
		public byte SourceSubnet;
		public byte SourceDevice;
		public int SourceType;
		public Command Command;
		public byte TargetSubnet;
		public byte TargetDevice;
		public byte[] Payload;

		/// <summary>The 10 ASCII bytes at offset 4 of every frame (Target.SendBytes writes them, Packet.Manager checks them).</summary>
		public const string Header = "HDLMIRACLE";

		/// <summary>Parses a datagram; null when it is no bus frame (same checks as Packet.Manager, CRC not checked).</summary>
		public static Frame Parse(byte[] bytes)
		{
			if (bytes == null || bytes.Length < 25 || Encoding.ASCII.GetString(bytes, 4, 10) != Header)
				return null;
			var f = new Frame
			{
				SourceSubnet = bytes[17],
				SourceDevice = bytes[18],
				SourceType = bytes[19] * 256 + bytes[20],
				Command = (Command)(bytes[21] * 256 + bytes[22]),
				TargetSubnet = bytes[23],
				TargetDevice = bytes[24],
			};
			if (bytes[16] == 0xFF)
			{
				if (bytes.Length < 27)
					return null;
				int len = Math.Min(bytes[25] * 256 + bytes[26], bytes.Length - 27);
				f.Payload = new byte[len];
				Array.Copy(bytes, 27, f.Payload, 0, len);
			}
			else
			{
				if (bytes[16] < 11 || 25 + (bytes[16] - 11) > bytes.Length)
					return null;
				f.Payload = new byte[bytes[16] - 11];
				Array.Copy(bytes, 25, f.Payload, 0, f.Payload.Length);
			}
			return f;
		}

		/// <summary>Builds a frame exactly as Target.SendBytes lays it out: short form with CRC, long form (0xFF) without.</summary>
		public static byte[] Build(IPAddress sourceIp, byte srcSubnet, byte srcDevice, int srcType, Command command, byte tSubnet, byte tDevice, byte[] data)
		{
			data = data ?? new byte[0];
			bool shortForm = 11 + data.Length + 2 <= 81 && command != Command.SuperGatewayAgent;
			byte[] frame = shortForm ? new byte[25 + data.Length + 2] : new byte[27 + data.Length];
			Array.Copy(sourceIp.GetAddressBytes(), 0, frame, 0, 4);
			Encoding.ASCII.GetBytes(Header, 0, 10, frame, 4);
			frame[14] = 0xAA;
			frame[15] = 0xAA;
			frame[16] = shortForm ? (byte)(11 + data.Length) : (byte)0xFF;
			frame[17] = srcSubnet;
			frame[18] = srcDevice;
			frame[19] = (byte)(srcType / 256);
			frame[20] = (byte)(srcType % 256);
			frame[21] = (byte)((int)command / 256);
			frame[22] = (byte)((int)command % 256);
			frame[23] = tSubnet;
			frame[24] = tDevice;
			if (shortForm)
			{
				Array.Copy(data, 0, frame, 25, data.Length);
				CRC.ConCRC(ref frame, 16, frame.Length - 2);
			}
			else
			{
				frame[25] = (byte)(data.Length / 256);
				frame[26] = (byte)(data.Length % 256);
				Array.Copy(data, 0, frame, 27, data.Length);
			}
			return frame;
		}
	}
}
