using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Shared;
using Shared.Securitys;
using Xunit;

// Bus protocol rules: a frame built by Target.SendBytes reads back through Packet.Manager
// to the same command, addresses and payload, in the short and the long form, the short one ending in
// its CRC; Control releases a waiting request only for its own reply (command + 1, same device, same
// key bytes); frames and MQTT payloads are AES-128-CBC with the key as IV.
[Collection("Bus")]
public class ProtocolTests
{
	static readonly IPEndPoint Loopback = new IPEndPoint(IPAddress.Loopback, 9);

	static (byte src, byte srcDev, int type, Command cmd, byte dst, byte dstDev, byte[] payload) ReadBack(byte[] frame)
	{
		(byte, byte, int, Command, byte, byte, byte[]) got = default;
		int calls = 0;
		var old = Packet.ReceviceAllDadaAction;
		Packet.ReceviceAllDadaAction = (s, d, t, c, ts, td, p, ep) => { got = (s, d, t, c, ts, td, p); calls++; };
		try
		{
			new Packet(frame, Loopback).Manager();
		}
		finally
		{
			Packet.ReceviceAllDadaAction = old;
		}
		Assert.Equal(1, calls);
		return got;
	}

	[Theory]
	[InlineData(4, Command.SetSingleLight, false)]        // short form, CRC at the end
	[InlineData(100, Command.SetSingleLight, true)]       // payload too long for one short frame
	[InlineData(3, Command.SuperGatewayAgent, true)]      // the gateway agent always uses the long form
	public void FrameReadsBackToSameCommandAddressesAndPayload(int length, Command command, bool longForm)
	{
		var payload = Enumerable.Range(0, length).Select(i => (byte)(i * 7 + 1)).ToArray();
		var target = new Target(Loopback) { Command = command, SubnetID = Global.LocalSubnetID, DeviceID = Global.LocalDeviceID, AddData = payload };

		var frame = target.SendBytes;
		Assert.Equal(longForm ? 27 + length : 25 + length + 2, frame.Length);
		Assert.Equal(longForm ? 0xFF : 11 + length, frame[16]);
		if (!longForm) // CRC-16/XMODEM over the length byte .. the payload
			Assert.Equal(CRC.Compute(frame, 16, frame.Length - 2), frame[^2] * 256 + frame[^1]);

		var r = ReadBack(frame);
		Assert.Equal(command, r.cmd);
		Assert.Equal(Global.LocalSubnetID, r.src);
		Assert.Equal(Global.LocalDeviceID, r.srcDev);
		Assert.Equal(Global.DeviceType, r.type);
		Assert.Equal(target.SubnetID, r.dst);
		Assert.Equal(target.DeviceID, r.dstDev);
		Assert.Equal(payload, r.payload);
	}

	[Fact]
	public void BroadcastFrameIsAcceptedAndOtherTargetsAreNot()
	{
		var broadcast = new Target(Loopback) { Command = Command.ReadRemark, SubnetID = 0xFF, DeviceID = 0xFF, AddData = new byte[] { 9, 8 } };
		Assert.Equal(new byte[] { 9, 8 }, ReadBack(broadcast.SendBytes).payload);

		var other = new Target(Loopback) { Command = Command.ReadRemark, SubnetID = 1, DeviceID = 2, AddData = new byte[] { 9, 8 } };
		int calls = 0;
		var old = Packet.ReceviceAllDadaAction;
		Packet.ReceviceAllDadaAction = (s, d, t, c, ts, td, p, ep) => calls++;
		try { new Packet(other.SendBytes, Loopback).Manager(); }
		finally { Packet.ReceviceAllDadaAction = old; }
		Assert.Equal(0, calls);
	}

	[Fact]
	public async Task ReplyReleasesOnlyItsOwnRequest()
	{
		bool background = BusSocket.IsEnterBackground;
		BusSocket.Start(0); // an ephemeral port: the request is resent until answered, as on the bus
		try
		{
			var control = new Control();
			var request = new Target(Loopback) { Command = Command.ReadLightSingleLoopBrightness, SubnetID = 1, DeviceID = 5, AddData = new byte[] { 3 } };
			var sending = Task.Run(() => control.Send(request, SendCount.Three, true, true, true, true));
			await Task.Delay(300);

			// Not the reply: the request's own command, another device, another loop.
			Control.ManagerReceive(1, 5, Command.ReadLightSingleLoopBrightness, Global.LocalSubnetID, Global.LocalDeviceID, new byte[] { 3, 10 }, Loopback);
			Control.ManagerReceive(1, 6, Command.ReadLightSingleLoopBrightnessACK, Global.LocalSubnetID, Global.LocalDeviceID, new byte[] { 3, 20 }, Loopback);
			Control.ManagerReceive(1, 5, Command.ReadLightSingleLoopBrightnessACK, Global.LocalSubnetID, Global.LocalDeviceID, new byte[] { 4, 30 }, Loopback);
			await Task.Delay(100);
			Assert.False(sending.IsCompleted);
			Assert.Null(control.UsefulBytes);

			var reply = new byte[] { 3, 77 };
			Control.ManagerReceive(1, 5, Command.ReadLightSingleLoopBrightnessACK, Global.LocalSubnetID, Global.LocalDeviceID, reply, Loopback);
			Assert.Same(sending, await Task.WhenAny(sending, Task.Delay(2000)));
			Assert.Equal(reply, control.UsefulBytes);
		}
		finally
		{
			BusSocket.Stop();
			BusSocket.IsEnterBackground = background;
		}
	}

	[Fact]
	public void AesIsCbcWithTheKeyAsIv()
	{
		const string key = "A1B2C3D4E5F60718";
		var frame = new Target(Loopback) { Command = Command.SetSingleLight, SubnetID = 1, DeviceID = 10, AddData = new byte[] { 1, 100, 0, 0 } }.SendBytes;
		using (var aes = System.Security.Cryptography.Aes.Create())
		{
			aes.Key = System.Text.Encoding.UTF8.GetBytes(key);
			var sealedFrame = EncryptionService.AesEncryptPayload(frame, key);
			Assert.Equal(aes.EncryptCbc(frame, aes.Key), sealedFrame);
			Assert.Equal(frame, EncryptionService.AesDecryptPayload(sealedFrame, key));
		}
	}

	[Fact] // the stored account password's cipher: a fresh IV each time, not the key
	public void TopicCipherTakesAFreshIv()
	{
		const string key = "A1B2C3D4E5F60718";
		var first = EncryptionService.AesEncryptTopic("0BD0FE6372C64E09C4AE81E056A9DBDA", key);
		Assert.NotEqual(first, EncryptionService.AesEncryptTopic("0BD0FE6372C64E09C4AE81E056A9DBDA", key));
		Assert.Equal("0BD0FE6372C64E09C4AE81E056A9DBDA", EncryptionService.AesDecryptTopic(first, key));
	}
}
