using System.Collections.Generic;

namespace Shared
{
	/// <summary>
	/// A device or scene of a room's logic list (UserRoom, room.LogicModules): badges and
	/// scenes, each with its bus address and, for scenes, the file it is stored in.
	/// </summary>
	public interface ILogicModule
	{
		string Name { get; }
		DeviceType Type { get; }
		byte SubnetID { get; }
		byte DeviceID { get; }
		byte LoopID { get; }
		byte BigClass { get; }
		byte MinClass { get; }
		string FileName { get; }
		string FileFolderPath { get; }
		string AreaSceneName { get; }
	}

	/// <summary>Images of one icon key: normal and pressed image names of the image list.</summary>
	public class DeviceIconConfig
	{
		public string ImageKey;
		public string UnSelectedImageKey;
		public string SelectedImageKey;
	}

	/// <summary>Icon key of a device: the name of its device type.</summary>
	public static class DeviceImageManager
	{
		public static string GetIcon(ILogicModule logicModule)
		{
			return logicModule.Type.ToString();
		}

		public static string GetIcon(Common device)
		{
			return device.Type.ToString();
		}
	}

	/// <summary>The room edited on the plan pages ("PlanEdit", "PlanClone") and its device settings per room.</summary>
	public static class PlanRoom
	{
		public static Room room;
		public static List<Room> DeviceConfigs = new List<Room>();
	}

	/// <summary>The room edited on the other setting pages and its device settings per room.</summary>
	public static class OtherRoom
	{
		public static Room room;
		public static List<Room> DeviceConfigs = new List<Room>();
	}

	/// <summary>Text and image table of a button, named by its layout file; Clone gives each button its own copy.</summary>
	public class TextImageTable : System.ICloneable
	{
		public string FileName;

		public TextImageTable(string fileName)
		{
			FileName = fileName;
		}

		public object Clone()
		{
			return new TextImageTable(FileName);
		}
	}
}
