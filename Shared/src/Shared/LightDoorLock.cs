using System;

namespace Shared
{
	/// <summary>
	/// Door lock driven by a relay loop (DoorLockRelayPage): opened and closed with
	/// UpdataCurtainModelStutas {loop, 1 | 2}; its state is reported by the loop named by the
	/// ReadStatus* address (DoorLockRelayPage.UpdateStatus).
	/// </summary>
	[Serializable]
	public class LightDoorLock : Common
	{
		public byte CurrentStatus;
		public byte ReadStatusSubnetID;
		public byte ReadStatusDeviceID;
		public byte ReadStatusLoopID;

		public LightDoorLock()
		{
			Type = DeviceType.DoorLockRelay;
		}
	}
}
