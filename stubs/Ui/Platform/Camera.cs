// Stand-in for the UI framework's camera and picture picker. There is no camera here: the picture
// "taken" or "picked" is the image file named by the setting Camera.PictureFile (a path, absolute or
// beside the program). It is copied to Application.RootPath + fileName and the callback gets that
// name (the app shows pictures by their name in its folder) on the UI thread; with no such
// setting or file the user "cancelled" and the callback gets null.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Shared
{
	public static class Camera
	{
		/// <summary>Takes a picture and stores it as fileName in the app's folder.</summary>
		public static void TakePicture (Action<string> callback, string fileName, bool crop = false)
		{
			Deliver (callback, fileName);
		}

		/// <summary>Picks a picture from the gallery and stores it as fileName in the app's folder.</summary>
		public static void SelectPicture (Action<string> callback, string fileName, bool crop = false)
		{
			Deliver (callback, fileName);
		}

		static void Deliver (Action<string> callback, string fileName)
		{
			Task.Run (() => {
				string result = null;
				try {
					var source = AppSettings.Get ("Camera.PictureFile", "");
					if (source != "" && !Path.IsPathRooted (source))
						source = Path.Combine (AppContext.BaseDirectory, source);
					if (source != "" && File.Exists (source)) {
						var target = Application.RootPath + fileName;
						Directory.CreateDirectory (Path.GetDirectoryName (Path.GetFullPath (target)));
						File.Copy (source, target, true);
						result = fileName;
					}
				} catch (Exception ex) {
					Console.Error.WriteLine ("Camera: " + ex.Message);
				}
				Application.RunOnMainThread (() => callback?.Invoke (result));
			});
		}
	}
}
