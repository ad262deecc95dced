// Stand-in for the super gateway's file store, reached through the SuperGatewayAgent sub-protocol
// (the app side is SuperGateWay/Control.cs and SendAndReceiveDatas.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Shared;

namespace BusGateway
{
	public class FileAgent
	{
		const int PageSize = 512;
		string openPath;
		string writePath;
		byte[] writeBuffer;
		int writeReceived;

		/// <summary>The gateway's frame sender for one device: (command, payload).</summary>
		public Action<Command, byte[]> Send;

		static string ReadPath(byte[] p, int start)
		{
			int end = start;
			while (end < p.Length && p[end] != 0) end++;
			return Encoding.UTF8.GetString(p, start, end - start);
		}

		string Listing(Device d, string dir)
		{
			string prefix = dir.TrimEnd('/') + "/";
			var names = d.Files.Keys.Where(k => k.StartsWith(prefix) && k.IndexOf('/', prefix.Length) < 0)
				.Select(k => k.Substring(prefix.Length)).Select(n => n.EndsWith(".json") ? n.Substring(0, n.Length - 5) : n);
			var sb = new StringBuilder();
			foreach (var n in names) sb.Append(n).Append("\r\n");
			return sb.ToString();
		}

		/// <summary>Handles one SuperGatewayAgent payload sent by the app.</summary>
		public void Handle(Device d, byte[] p)
		{
			if (p.Length == 0) return;
			switch (p[0])
			{
				case 0x06:
					{
						// List a directory: index 0 asks for the size, index n (1-based) for the text from offset n-1.
						byte[] text = Encoding.ASCII.GetBytes(Listing(d, ReadPath(p, 5)));
						int index = p[1] * 256 + p[2];
						byte[] chunk = new byte[0];
						int n = text.Length;
						if (index > 0)
						{
							int offset = Math.Min(index - 1, text.Length);
							n = Math.Min(PageSize, text.Length - offset);
							chunk = new byte[n];
							Array.Copy(text, offset, chunk, 0, n);
						}
						byte[] reply = new byte[p.Length + chunk.Length];
						Array.Copy(p, reply, p.Length);
						reply[3] = (byte)(n / 256);
						reply[4] = (byte)(n % 256);
						Array.Copy(chunk, 0, reply, p.Length, chunk.Length);
						Send(Command.SuperGatewayAgentACK, reply);
						break;
					}
				case 0x03:
					{
						// Open: reply with the size (bytes 1-4, big-endian).
						openPath = ReadPath(p, 5);
						string content;
						int size = d.Files.TryGetValue(openPath, out content) ? Encoding.UTF8.GetByteCount(content) : 0;
						Send(Command.SuperGatewayAgentACK, new byte[] { 0x03, (byte)(size >> 24), (byte)(size >> 16), (byte)(size >> 8), (byte)size, d.Files.ContainsKey(openPath) ? (byte)0xF8 : (byte)0xF5 });
						break;
					}
				case 0x04:
					{
						// Read a chunk of the open file: offset (1-4), length (5-6); reply echoes them with the real length, then the data.
						string content;
						byte[] file = openPath != null && d.Files.TryGetValue(openPath, out content) ? Encoding.UTF8.GetBytes(content) : new byte[0];
						int offset = (p[1] << 24) | (p[2] << 16) | (p[3] << 8) | p[4];
						int want = p.Length > 6 ? p[5] * 256 + p[6] : 1024;
						int n = Math.Max(0, Math.Min(want, file.Length - offset));
						byte[] reply = new byte[7 + n];
						Array.Copy(p, reply, 5);
						reply[5] = (byte)(n / 256);
						reply[6] = (byte)(n % 256);
						if (n > 0) Array.Copy(file, offset, reply, 7, n);
						Send(Command.SuperGatewayAgentACK, reply);
						break;
					}
				case 0x05:
					openPath = null;
					Send(Command.SuperGatewayAgentACK, new byte[] { 0x05, 0xF8 });
					break;
				case 0x00:
					{
						// Write header: size (1-4) and path. Acknowledge, then pull the content with 0x01 requests.
						writePath = ReadPath(p, 5);
						writeBuffer = new byte[(p[1] << 24) | (p[2] << 16) | (p[3] << 8) | p[4]];
						writeReceived = 0;
						Send(Command.SuperGatewayAgentACK, new byte[] { 0x00, 0xF8 });
						PullNext();
						break;
					}
				case 0x01:
					{
						// A chunk the app sends back for our pull: offset (1-4), length (5-6), data.
						if (writeBuffer == null || p.Length < 7) return;
						int offset = (p[1] << 24) | (p[2] << 16) | (p[3] << 8) | p[4];
						int n = Math.Min(p[5] * 256 + p[6], p.Length - 7);
						if (offset != writeReceived || offset + n > writeBuffer.Length) return;
						Array.Copy(p, 7, writeBuffer, offset, n);
						writeReceived += n;
						if (writeReceived >= writeBuffer.Length)
						{
							d.Files[writePath] = Encoding.UTF8.GetString(writeBuffer);
							Console.WriteLine("super gateway {0}/{1}: wrote {2} ({3} bytes)", d.SubnetID, d.DeviceID, writePath, writeBuffer.Length);
							writeBuffer = null;
						}
						else
						{
							PullNext();
						}
						break;
					}
				case 0x08:
					{
						bool removed = d.Files.Remove(ReadPath(p, 5));
						Send(Command.SuperGatewayAgentACK, new byte[] { 0x08, removed ? (byte)0xF8 : (byte)0xF5 });
						break;
					}
				case 0x09:
					// "update": reload the logic/scene files; they are read from memory at each use, so only acknowledge.
					Send(Command.SuperGatewayAgentACK, new byte[] { 0x09, 0xF8 });
					break;
			}
		}

		void PullNext()
		{
			int n = Math.Min(1024, writeBuffer.Length - writeReceived);
			int o = writeReceived;
			Send(Command.SuperGatewayAgentACK, new byte[] { 0x01, (byte)(o >> 24), (byte)(o >> 16), (byte)(o >> 8), (byte)o, (byte)(n / 256), (byte)(n % 256) });
		}
	}
}
