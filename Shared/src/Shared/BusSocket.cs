/*
 * Runs a single shared UDP broadcast socket for the process. Start binds it to a port on all IPv4
 * interfaces and begins a receive loop; Stop closes it. Each datagram lands in a fresh Packet, is
 * trimmed to its received length and handed to Packet.Manager. AsyncBeginSend stamps a Packet,
 * AES-encrypts its bytes with the configured local key when local encryption is on, and sends them
 * to the packet's RemoteEndPoint. A non-null busSocket is the running flag, so every entry point
 * returns early once Stop has cleared it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Shared
{
	public static class BusSocket
	{
		private static int port;
		private static Socket busSocket;
		public static bool IsLocalEncrypt;
		public static bool IsEnterBackground;

		/// <summary>
		/// Returns early if already running. If Bind fails, the socket is dropped and the method
		/// returns silently, so callers must check IsRunning to tell whether it started.
		/// </summary>
		public static void Start(int port)
		{
			if (IsRunning)
			{
				return;
			}
			BusSocket.port = port;

			busSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			busSocket.EnableBroadcast = true;
			// ReuseAddress is set before Bind so other sockets can bind the same port.
			busSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			try
			{
				busSocket.Bind(new IPEndPoint(IPAddress.Any, port));
			}
			catch
			{
				busSocket = null;
				return;
			}

			asyncBeginReceive();
			Utlis.WriteLine("BusSocket启动成功！");
			IsEnterBackground = false;
		}
		public static void Stop()
		{
			if (!IsRunning)
			{
				return;
			}

			try
			{
				busSocket.Close();
			}
			catch
			{

			}
			busSocket = null;
			Utlis.WriteLine("BusSocket关闭成功!");
			IsEnterBackground = true;
		}
		public static bool IsRunning
		{
			get
			{
				if (busSocket != null)
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// Keeps exactly one receive pending. If BeginReceiveFrom throws, it sleeps 1 ms and
		/// retries recursively until the call succeeds or the socket is stopped.
		/// </summary>
		private static void asyncBeginReceive()
		{
			if (!IsRunning)
			{
				return;
			}
			try
			{
				Packet tempPacket = new Packet();
				busSocket.BeginReceiveFrom(tempPacket.Bytes, 0, tempPacket.Bytes.Length, 0, ref tempPacket.RemoteEndPoint, asyncEndReceive, tempPacket);
			}
			catch (Exception)
			{
				Thread.Sleep(1);
				asyncBeginReceive();
			}

		}
		private static void asyncEndReceive(IAsyncResult iar)
		{
			if (!IsRunning)
			{
				return;
			}
			try
			{
				// The next receive is posted before this one is finished, so the socket keeps
				// listening while Manager runs. Any exception, including one from Manager, is
				// swallowed.
				asyncBeginReceive();
				Packet tempPacket = (Packet)iar.AsyncState;
				int rev = busSocket.EndReceiveFrom(iar, ref tempPacket.RemoteEndPoint);
				byte[] temp = tempPacket.Bytes;
				// Shrinks the 1224-byte buffer to the bytes actually read. For example, a 40-byte
				// datagram becomes a 40-byte array, so Manager's length checks see the real size.
				tempPacket.Bytes = new byte[rev];
				Array.Copy(temp, 0, tempPacket.Bytes, 0, tempPacket.Bytes.Length);
				tempPacket.Manager();
			}
			catch
			{

			}
		}
		public static void AsyncBeginSend(Packet tempPacket, bool NoEncrypt = false)
		{
			try
			{
				if (!IsRunning)
				{
					return;
				}
				// The time and the attempt count are updated on every call, before the send
				// completes. Packet.Bytes itself stays plaintext, so a resend encrypts it again.
				tempPacket.FlagDateTime = DateTime.Now;
				tempPacket.HaveSendCount++;
				byte[] tosend;
				if (BusSocket.IsLocalEncrypt && !NoEncrypt)
				{
					// A missing key or one whose length is not 16 is replaced by a fixed default.
					// That default is written back to UserConfig, so Packet.Manager later decrypts
					// with the same key.
					if (string.IsNullOrEmpty(UserConfig.Instance.LocalEncryptKey) || UserConfig.Instance.LocalEncryptKey.Length != 16)
					{
						UserConfig.Instance.LocalEncryptKey = "1111111111111111";
					}
					tosend = Securitys.EncryptionService.AesEncryptPayload(tempPacket.Bytes, UserConfig.Instance.LocalEncryptKey);
				}
				else
				{
					tosend = tempPacket.Bytes;
				}
				busSocket.BeginSendTo(tosend, 0, tosend.Length, 0, tempPacket.RemoteEndPoint, asyncEndSend, tempPacket);
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Only completes the send. Failures are ignored and nothing is retried here.
		/// </summary>
		private static void asyncEndSend(IAsyncResult iar)
		{
			Packet tempPacket = (Packet)iar.AsyncState;
			try
			{
				busSocket.EndSendTo(iar);
			}
			catch
			{

			}
		}
	}
}
