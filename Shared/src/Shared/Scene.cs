/*
 * Stores scenes as JSON files through FileUtils. The file named GlobalScene holds a JSON list of
 * scene file names. The static constructor creates an empty list there if the stored content does
 * not parse to a list. InitAllScenes rebuilds that list from the stored files, while individual
 * scenes are loaded and saved by path.
 */
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl;
using Shared.SimpleControl.R;
using System;
using System.Collections.Generic;
using System.Text;

namespace Shared
{
	[Serializable]
	public class Scene : Common
	{
		public static readonly string GlobalSceneFilePath = "GlobalScene";



		static Scene()
		{
			Scene.Refresh();
		}
		/// <summary>
		/// Only repairs the index; the parsed list is otherwise discarded.
		/// </summary>
		public static void Refresh()
		{
			var tempBs = FileUtils.ReadFile(GlobalSceneFilePath);
			var list = JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(tempBs));
			if (list == null)
				FileUtils.WriteFileByBytes(GlobalSceneFilePath, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new List<string>())));
		}
		public string SceneID = "";
		public string SceneIconPath = "";
		public string BackgroundImagePath = "Scene/s1.png";
		public readonly List<string> DeviceFilePathList = new List<string>();
		public bool busScene;
		public List<Common> GlobalSceneDeviceList = new List<Common>();
		/// <summary>
		/// Each new scene gets a fresh GUID. When Json.NET deserializes a scene, it calls this
		/// constructor first and then overwrites SceneID with the stored value.
		/// </summary>
		public Scene()
		{
			this.Type = DeviceType.Scene;
			this.DeviceTextID = MyInternationalizationString.Scenes;
			if (string.IsNullOrEmpty(SceneID)) SceneID = Guid.NewGuid().ToString();
		}
		/// <summary>
		/// 初始化所有情景路径
		/// </summary>
		public static void InitAllScenes()
		{
			Scene.Refresh();
			try
			{
				// Only names with exactly one underscore whose prefix is GlobalScene are counted,
				// such as GlobalScene_abc. Any failure leaves the index as Refresh left it.
				var tempFiles = FileUtils.ReadFiles(true).FindAll(obj => (obj.Split('_').Length == 2) && (obj.Split('_')[0] == "GlobalScene"));
				FileUtils.WriteFileByBytes(Scene.GlobalSceneFilePath, CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(tempFiles)));
			}
			catch
			{
			}
		}
		public static Scene GetSceneByFilePath(string sceneFilePath)
		{
			try
			{
				// If reading or parsing fails, a new empty scene with a new GUID is returned
				// instead of null.
				return JsonConvert.DeserializeObject<Scene>(Encoding.UTF8.GetString(FileUtils.ReadFile(sceneFilePath)));
			}
			catch { }
			return new Scene();
		}
		public void Save(string sceneFilePath)
		{
			FileUtils.WriteFileByBytes(sceneFilePath, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this)));
		}
		public void initBusScene()
		{

		}
	}
}
