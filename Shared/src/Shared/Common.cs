/*
 * Base record for a device channel on the bus, serializable with Json.NET. It holds the subnet,
 * device and loop addresses and the device type. It also exposes JsonIgnore'd values computed from
 * them, which are not written to JSON.
 */
using Newtonsoft.Json;
using System;

namespace Shared
{
	[Serializable]
	public class Common
	{
		public string Name;
		public DeviceType Type = DeviceType.UnKown;
		[JsonIgnore]
		public virtual string CommonLoopID
		{
			get
			{
				return SubnetID.ToString() + "_" + DeviceID.ToString() + "_" + LoopID.ToString();
			}
		}

		public byte SubnetID;
		public byte DeviceID;
		public byte LoopID;
		[JsonIgnore]
		public byte BigClass { get { return (byte)((int)Type / 256); } }
		[JsonIgnore]
		public virtual byte MinClass { get { return (byte)((int)Type % 256); } }
		public int DeviceTextID = -1;
		/// <summary>
		/// Starts Time minutes (1) in the past.
		/// </summary>
		public DateTime LastUpdateTime = DateTime.Now.AddMinutes(0 - Time);
		public string GatewayMAC = "";
		public byte LoopCount = 1;
		public DeviceType MixType = DeviceType.UnKown;
		public byte obj1;
		public byte obj2;
		public byte obj3;
		public byte obj4;
		public byte obj5;
		public bool isMixBox;
		public string SavePath = "";
		public string MAC = string.Empty;
		public static readonly int Time = 1;
	}
}
