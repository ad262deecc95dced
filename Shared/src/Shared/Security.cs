namespace Shared
{
	/// <summary>
	/// Session cipher of the door-lock exchange. CreatConnection returns an 8-byte session key
	/// (reply bytes 1..8); the request sent with SendEncryptionAfterConnected is ciphered with it and
	/// the reply is turned back into plain bytes by the same call, so the cipher is its own inverse:
	/// each byte is XORed with the key byte at the same position modulo 8. The output has the
	/// input's length.
	/// </summary>
	public static class Security
	{
		public static byte[] Encryption(byte[] key, byte[] data)
		{
			var result = new byte[data.Length];
			for (int i = 0; i < data.Length; i++)
				result[i] = (byte)(data[i] ^ key[i % key.Length]);
			return result;
		}
	}
}
