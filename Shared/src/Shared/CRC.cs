namespace Shared
{
	/// <summary>
	/// Frame checksum of the bus: CRC-16/CCITT (polynomial 0x1021, start 0x0000, no reflection),
	/// written big-endian after the covered bytes.
	/// </summary>
	public static class CRC
	{
		/// <summary>
		/// Computes the CRC over data[start] .. data[end - 1] and writes it to data[end] (high byte)
		/// and data[end + 1] (low byte). Target.SendBytes passes start 16 (the length byte) and
		/// end = frame length - 2, so the last two bytes of the frame carry the CRC.
		/// </summary>
		public static void ConCRC(ref byte[] data, int start, int end)
		{
			ushort crc = Compute(data, start, end);
			data[end] = (byte)(crc >> 8);
			data[end + 1] = (byte)(crc & 0xFF);
		}

		/// <summary>CRC-16/CCITT of data[start] .. data[end - 1].</summary>
		public static ushort Compute(byte[] data, int start, int end)
		{
			ushort crc = 0;
			for (int i = start; i < end; i++)
			{
				crc ^= (ushort)(data[i] << 8);
				for (int bit = 0; bit < 8; bit++)
				{
					if ((crc & 0x8000) != 0)
						crc = (ushort)((crc << 1) ^ 0x1021);
					else
						crc = (ushort)(crc << 1);
				}
			}
			return crc;
		}
	}
}
