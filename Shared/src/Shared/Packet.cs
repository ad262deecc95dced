/*
 * Parses received UDP frames and fans them out. Manager checks the ASCII marker at offsets 4–13,
 * or decrypts the frame first when local encryption is on. It then reads the source, device type,
 * command and target address, cuts out the payload, and passes it in turn to ReceiveEvent, the
 * super-gateway receiver, ReceviceAllDadaAction and Control.ManagerReceive.
 */
using System;
using System.Net;
using System.Text;

namespace Shared
{
	public class Packet
	{
		public const int Size = 1224;
		public byte[] Bytes;
		public EndPoint RemoteEndPoint;
		public DateTime FlagDateTime;
		public int HaveSendCount = 0;
		public Packet()
		{
			Bytes = new byte[Size];
			RemoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
		}
		public Packet(byte[] data, EndPoint remoteEndPoint)
		{
			Bytes = data;
			RemoteEndPoint = remoteEndPoint;
		}
		public static event DelegateReceive ReceiveEvent;
		public delegate void DelegateReceive(byte subnetID, byte deviceID, Command command, byte[] usefullBytes, string revGatewayIP);
		public static Action<byte, byte, int, Command, byte, byte, byte[], IPEndPoint> ReceviceAllDadaAction;
		public bool IsLocal = true;
		public virtual void Manager()
		{
			// Fourteen bytes is the minimum needed to read the 4-byte gateway IP plus the 10-byte
			// marker.
			if (Bytes == null || Bytes.Length < 14)
			{
				return;
			}
			if (!"HDLMIRACLE".Equals(Encoding.ASCII.GetString(Bytes, 4, 10)))
			{
				if (IsLocal)
				{
					if (BusSocket.IsLocalEncrypt)
					{
						// Only local packets may be encrypted. The decrypted bytes must show the
						// marker again, or the packet is dropped. Decrypted packets skip
						// EncryptionDetection.
						byte[] temp = Securitys.EncryptionService.AesDecryptPayload(Bytes, UserConfig.Instance.LocalEncryptKey);
						Bytes = temp;
						if (Bytes == null || Bytes.Length < 14)
						{
							return;
						}
						if (!"HDLMIRACLE".Equals(Encoding.ASCII.GetString(Bytes, 4, 10)))
						{
							return;
						}
					}
					else
					{
						return;
					}
				}
				else
				{
					return;
				}
			}
			else
			{
				EncryptionDetection();
			}
			if (Bytes.Length < 25)
			{
				return;
			}
			byte revSubnetIDFromGateway = this.Bytes[17];
			byte revDeviceIDFromGateway = this.Bytes[18];
			int revDeviceTypeFromGateway = Bytes[19] * 256 + Bytes[20];
			Command command = (Command)(Bytes[21] * 256 + Bytes[22]);
			byte tempSubnetID = this.Bytes[23];
			byte tempDeviceID = this.Bytes[24];
			// Frames are kept only if addressed to this node (0xFC/0xFC) or broadcast (0xFF/0xFF).
			if ((tempSubnetID != Global.LocalSubnetID || tempDeviceID != Global.LocalDeviceID) && (tempSubnetID != (byte)0xFF || tempDeviceID != (byte)0xFF))
				return;
			byte[] getUseFullBytes = null;
			// A length byte of 0xFF marks the long format. Its payload is everything from offset
			// 27 on, after two length bytes at offsets 25–26.
			if (Bytes[16] == 255)
			{
				if (Bytes.Length < 27)
				{
					return;
				}
				getUseFullBytes = new byte[Bytes.Length - 16 - 11];
				Array.Copy(Bytes, 27, getUseFullBytes, 0, getUseFullBytes.Length);
			}
			else
			{
				// In the short format, the length byte counts the 9 header bytes at offsets 16–24
				// plus 2 CRC bytes, so the payload is that value minus 11. For example, a length
				// byte of 15 gives 4 payload bytes at offsets 25–28, so the frame needs at least
				// 29 bytes.
				if (Bytes[16] < 11 || 25 + (Bytes[16] - 11) > Bytes.Length)
				{
					return;
				}
				getUseFullBytes = new byte[Bytes[16] - 11];
				Array.Copy(Bytes, 25, getUseFullBytes, 0, getUseFullBytes.Length);
			}

			// The gateway IP is taken from the first four bytes of the frame, not from the
			// sender's endpoint.
			string revGatewayIP = Bytes[0] + "." + Bytes[1] + "." + Bytes[2] + "." + Bytes[3];
			if (ReceiveEvent != null)
				ReceiveEvent(revSubnetIDFromGateway, revDeviceIDFromGateway, command, getUseFullBytes, revGatewayIP);
			if (command == Command.SuperGatewayAgentACK)
			{
				SuperGateWay.SendAndReceiveDatas.Recevice(revSubnetIDFromGateway, revDeviceIDFromGateway, getUseFullBytes);
			}
			if (ReceviceAllDadaAction != null)
				ReceviceAllDadaAction(revSubnetIDFromGateway, revDeviceIDFromGateway, revDeviceTypeFromGateway, command, tempSubnetID, tempDeviceID, getUseFullBytes, (IPEndPoint)RemoteEndPoint);
			Control.ManagerReceive(revSubnetIDFromGateway, revDeviceIDFromGateway, command, tempSubnetID, tempDeviceID, getUseFullBytes, RemoteEndPoint);
		}

		/// <summary>
		/// Runs only for frames that already show the marker in plain form. With encryption on, a
		/// 28-byte frame carrying "Password error" triggers a fetch of the local password. With
		/// encryption off, a 20-byte frame carrying "Locked" turns encryption on, so later sends
		/// through BusSocket are encrypted.
		/// </summary>
		private void EncryptionDetection()
		{
			if (IsLocal)
			{
				if (BusSocket.IsLocalEncrypt)
				{
					if (Bytes.Length == 28)
					{
						string tempStr = Encoding.ASCII.GetString(Bytes, 14, 14);
						if ("Password error" == tempStr)
						{
							SmartHome.MqttCommon.GetLocalPasswordFromRemote();
						}
					}
				}
				else
				{
					if (Bytes.Length == 20)
					{
						string tempStr = Encoding.ASCII.GetString(Bytes, 14, 6);
						if ("Locked" == tempStr)
						{
							BusSocket.IsLocalEncrypt = true;
						}
					}
				}
			}
		}
	}
}
