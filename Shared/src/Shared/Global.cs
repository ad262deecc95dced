/*
 * Holds local identity values. The bus address 0xFC/0xFC is stamped as the source in frames built
 * by Target, and Packet.Manager accepts frames addressed to it.
 */
using System;
using System.Net.NetworkInformation;

namespace Shared
{
	[Serializable]
	public static class Global
	{
		/// <summary>
		/// Recomputed on every read. It walks every interface and returns the first IPv4 unicast
		/// address other than loopback. If none is found, it returns the loopback address.
		/// </summary>
		public static string IpAddress
		{
			get
			{
				NetworkInterface[] netInterfaces = NetworkInterface.GetAllNetworkInterfaces();
				foreach (NetworkInterface netInterface in netInterfaces)
				{
					IPInterfaceProperties ipProps = netInterface.GetIPProperties();
					foreach (UnicastIPAddressInformation addr in ipProps.UnicastAddresses)
					{
						if (addr.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
						{
							if (addr.Address.ToString() != "127.0.0.1")
							{
								return addr.Address.ToString();

							}
						}
					}
				}
				return "127.0.0.1";
			}
		}

		public static readonly byte LocalSubnetID = 0xFC;
		public static readonly byte LocalDeviceID = 0xFC;
		/// <summary>
		/// Sent as two big-endian bytes at offsets 19–20 of each frame.
		/// </summary>
		public static readonly int DeviceType = 30001;
	}
}
