// Stand-in for the UI framework's device kinds, the type of Application.DeviceType.
namespace Shared
{
	public enum Device
	{
		Android,
		iOS,
		Phone,
		TabletPC,
		Web,
	}
}
