using System;

namespace Shared
{
	/// <summary>
	/// One-port gateway with MQTT and wireless: the fields ReadGatewayACK fills in
	/// (CommonPage, network, AES, DNS and wireless settings).
	/// </summary>
	[Serializable]
	public class OnePortMqttFR : Common
	{
		public string IPAddress = string.Empty;
		public string RouteIPAddress = string.Empty;
		public string IPMAC = string.Empty;
		public string SubnetMask = string.Empty;
		public bool DHCP;
		public bool AESEnable;
		public string AESPassword = string.Empty;
		public bool DNSEnable;
		public string DNSAddress = string.Empty;
		public string DNSAlternateAddress = string.Empty;
		public byte WirelessBand;
		public byte WirelessChannel;
		public string WirelessPassword = string.Empty;

		public OnePortMqttFR()
		{
			Type = DeviceType.OnePortMqttFR;
		}
	}
}
