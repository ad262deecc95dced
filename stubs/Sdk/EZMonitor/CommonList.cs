// Stand-in for the camera SDK's (EZMonitor) camera list and its scene links. The cameras and the
// links (MonitorScenePathList) are kept in two files in the app's folder. The SDK's own screen is a
// plain page over the root page: a row per camera (tap: edit its scene links through EditorAction),
// an "Alarm" button per camera (the camera's alarm: runs each linked scene through
// ControlMonitorSceneAction), a "Delete" button per camera (drops it and its scene links), "Add camera" and "Back".
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Shared;

namespace EZMonitor
{
	public static class CommonList
	{
		class Camera
		{
			public string Id { get; set; }
			public string Name { get; set; }
		}

		const string CameraType = "EZVIZ";
		static readonly string LinksFile = Shared.Application.RootPath + "EzvizMonitorScenePathList.json";
		static readonly string CamerasFile = Shared.Application.RootPath + "EzvizCameraList.json";
		static readonly List<Camera> cameras = Load<Camera> (CamerasFile);
		static FrameLayout page;

		/// <summary>The scene links of all cameras.</summary>
		public static List<MonitorData> MonitorScenePathList = Load<MonitorData> (LinksFile);

		/// <summary>Called with a camera when the user opens its scene links.</summary>
		public static Action<MonitorData> EditorAction;

		/// <summary>Called with each link of a camera whose alarm goes off.</summary>
		public static Action<MonitorData> ControlMonitorSceneAction;

		/// <summary>Writes the scene links to their file.</summary>
		public static void Save ()
		{
			File.WriteAllText (LinksFile, JsonSerializer.Serialize (MonitorScenePathList));
		}

		/// <summary>Opens the SDK's screen, where cameras are added.</summary>
		public static void AddEzvizMonitor ()
		{
			CameraList ();
		}

		/// <summary>Shows the camera list.</summary>
		public static void CameraList ()
		{
			page?.RemoveFromParent ();
			page = new FrameLayout () { BackgroundColor = 0xFFFFFFFF };
			Shared.Application.MainPage.AddChidren (page);
			var back = new Button () { Text = "Back", Width = Shared.Application.GetRealWidth (150), Height = Shared.Application.GetRealHeight (90) };
			back.MouseUpEventHandler += (sender, e) => Close ();
			page.AddChidren (back);
			page.AddChidren (new Button () { Text = "EZVIZ", X = back.Right, Width = Shared.Application.GetRealWidth (340), Height = back.Height });
			var add = new Button () { Text = "Add camera", X = Shared.Application.GetRealWidth (490), Width = Shared.Application.GetRealWidth (150), Height = back.Height };
			add.MouseUpEventHandler += (sender, e) => {
				cameras.Add (new Camera () { Id = Guid.NewGuid ().ToString ("N").Substring (0, 9).ToUpperInvariant (), Name = "Camera " + (cameras.Count + 1) });
				File.WriteAllText (CamerasFile, JsonSerializer.Serialize (cameras));
				CameraList ();
			};
			page.AddChidren (add);
			int y = back.Bottom;
			foreach (var camera in cameras) {
				var links = MonitorScenePathList.FindAll (obj => obj.Id == camera.Id);
				var row = new Button () { Text = camera.Name + " (" + camera.Id + "), scenes: " + links.Count, Y = y, Width = Shared.Application.GetRealWidth (340), Height = back.Height };
				row.MouseUpEventHandler += (sender, e) => {
					Close ();
					EditorAction?.Invoke (new MonitorData () { Id = camera.Id, Type = CameraType, Remark = camera.Name });
				};
				page.AddChidren (row);
				var alarm = new Button () { Text = "Alarm", X = row.Right, Y = y, Width = Shared.Application.GetRealWidth (150), Height = back.Height };
				alarm.MouseUpEventHandler += (sender, e) => {
					Console.WriteLine ("Ezviz: alarm of " + camera.Name);
					foreach (var link in MonitorScenePathList.FindAll (obj => obj.Id == camera.Id))
						ControlMonitorSceneAction?.Invoke (link);
				};
				page.AddChidren (alarm);
				var delete = new Button () { Text = "Delete", X = alarm.Right, Y = y, Width = Shared.Application.GetRealWidth (150), Height = back.Height };
				delete.MouseUpEventHandler += (sender, e) => {
					cameras.Remove (camera);
					MonitorScenePathList.RemoveAll (obj => obj.Id == camera.Id);
					File.WriteAllText (CamerasFile, JsonSerializer.Serialize (cameras));
					Save ();
					CameraList ();
				};
				page.AddChidren (delete);
				y = row.Bottom;
			}
		}

		static void Close ()
		{
			page?.RemoveFromParent ();
			page = null;
		}

		static List<T> Load<T> (string path)
		{
			try {
				if (File.Exists (path))
					return JsonSerializer.Deserialize<List<T>> (File.ReadAllText (path)) ?? new List<T> ();
			} catch (Exception ex) {
				Console.Error.WriteLine ("Ezviz: " + path + ": " + ex.Message);
			}
			return new List<T> ();
		}
	}
}
