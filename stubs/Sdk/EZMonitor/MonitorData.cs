// Stand-in for the camera SDK's (EZMonitor) link between a camera and one of the app's scenes: the
// items of EZMonitor.CommonList.MonitorScenePathList and the argument of its EditorAction and
// ControlMonitorSceneAction. It is written here, in namespace Shared where the app's pages reach it,
// because the SDK's list holds it.
namespace Shared
{
	public class MonitorData
	{
		/// <summary>The camera's id (its serial).</summary>
		public string Id { get; set; }
		/// <summary>The camera's kind ("EZVIZ").</summary>
		public string Type { get; set; }
		/// <summary>The linked scene's file; empty for a camera that is only being edited.</summary>
		public string FileName { get; set; }
		/// <summary>The scene's name (for a camera being edited: the camera's name).</summary>
		public string Remark { get; set; }
		/// <summary>The kind of scene (room, room lighting, global).</summary>
		public string ControlType { get; set; }
	}
}
