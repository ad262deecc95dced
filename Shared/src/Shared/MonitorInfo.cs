using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Shared.IO;

namespace Shared
{
	/// <summary>
	/// A stream camera entered by the user (URLMonitor page): one JSON file per camera, named
	/// "MonitorInfo_&lt;name&gt;" in the app's file folder.
	/// </summary>
	[Serializable]
	public class MonitorInfo
	{
		public string Name = string.Empty;
		public string URL = string.Empty;
		public string Type = string.Empty;
		public string UserName = string.Empty;
		public string Password = string.Empty;

		/// <summary>File names of all saved cameras, in name order.</summary>
		public static List<string> FilePathList
		{
			get
			{
				var list = FileUtils.ReadFiles(false).FindAll(obj => obj.StartsWith(typeof(MonitorInfo).Name + "_"));
				list.Sort(StringComparer.Ordinal);
				return list;
			}
		}

		/// <summary>The camera saved in that file, or null when there is none or it does not parse.</summary>
		public static MonitorInfo GetMonitorByFilePath(string filePath)
		{
			try
			{
				if (string.IsNullOrEmpty(filePath) || !FileUtils.Exists(filePath))
					return null;
				return JsonConvert.DeserializeObject<MonitorInfo>(Encoding.UTF8.GetString(FileUtils.ReadFile(filePath)));
			}
			catch
			{
				return null;
			}
		}

		public static void Remove(string filePath)
		{
			FileUtils.DeleteFile(filePath);
		}

		/// <summary>Saves this camera to filePath.</summary>
		public void Add(string filePath)
		{
			FileUtils.WriteFileByBytes(filePath, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this)));
		}

		/// <summary>Saves this edited camera under newFilePath and drops the old file when the name changed.</summary>
		public void ReEdit(string oldFilePath, string newFilePath)
		{
			if (!string.IsNullOrEmpty(oldFilePath) && oldFilePath != newFilePath)
				FileUtils.DeleteFile(oldFilePath);
			Add(newFilePath);
		}
	}
}
