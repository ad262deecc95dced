using System;

namespace Shared
{
	/// <summary>
	/// Door-lock push message sent as JSON to the push server (AddPushMessage, GetOnePushMsg):
	/// the gateway MAC and lock address, which switch (user) it is for, and the text.
	/// </summary>
	[Serializable]
	public class PushMessageEntity
	{
		public string Mac;
		public byte SubnetID;
		public byte DeviceID;
		public int SwitchNum;
		public int MessageMode;
		public byte[] AlarmEmail;
		public string DetailMessage;
	}

	/// <summary>Reply of the push server; ResponseData holds a list of MessageInfoRes for GetOnePushMsg.</summary>
	[Serializable]
	public class PushMessageResult
	{
		public string StateCode;
		public string ErrorInfo_Zh;
		public object ResponseData;
	}

	/// <summary>One stored push message.</summary>
	[Serializable]
	public class MessageInfoRes
	{
		public string DetailMessage;
	}
}
