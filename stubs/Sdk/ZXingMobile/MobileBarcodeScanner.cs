// Stand-in for ZXing.Net.Mobile's camera scanner (ZXing.Mobile). There is no camera here: the
// "camera frame" is the image file (PNG) named by the setting Scanner.ImageFile (a path, absolute or
// beside the program; read afresh from the settings file at each look, so a user may change it while
// the app runs), which the served ZXing.Net decodes. ScanContinuously looks at that file on a
// worker thread until Cancel, hands each decoded result to the callback (on that thread, as the
// camera's frames are), and waits DelayBetweenContinuousScans after each result.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BigGustave;
using ZXing;

namespace ZXing.Mobile
{
	public class MobileBarcodeScanningOptions
	{
		/// <summary>Milliseconds to wait after a result before the next one is taken.</summary>
		public int DelayBetweenContinuousScans { get; set; } = 1000;
	}

	public class MobileBarcodeScanner
	{
		// Without a decodable image the file is looked at again after this many milliseconds.
		const int FrameInterval = 500;

		CancellationTokenSource scanning;
		static string lastError;

		public bool UseCustomOverlay { get; set; }
		public string TopText { get; set; }
		public string BottomText { get; set; }
		public string CancelButtonText { get; set; }
		public string FlashButtonText { get; set; }

		public void ScanContinuously (MobileBarcodeScanningOptions options, Action<Result> scanHandler)
		{
			Cancel ();
			var cancel = scanning = new CancellationTokenSource ();
			Console.WriteLine ("Scanner: " + TopText + " (image: setting Scanner.ImageFile)");
			Task.Run (() => {
				while (!cancel.IsCancellationRequested) {
					var result = DecodeFrame ();
					if (result == null) {
						cancel.Token.WaitHandle.WaitOne (FrameInterval);
						continue;
					}
					scanHandler?.Invoke (result);
					cancel.Token.WaitHandle.WaitOne (Math.Max (0, options?.DelayBetweenContinuousScans ?? 0));
				}
			});
		}

		public void Cancel ()
		{
			scanning?.Cancel ();
			scanning = null;
		}

		// The barcode in the image file, or null when there is no file or nothing decodes.
		static Result DecodeFrame ()
		{
			var path = "";
			try {
				path = Shared.AppSettings.Read ("Scanner.ImageFile", "");
				if (path == "")
					return null;
				if (!Path.IsPathRooted (path))
					path = Path.Combine (AppContext.BaseDirectory, path);
				if (!File.Exists (path))
					return null;
				var png = Png.Open (File.ReadAllBytes (path), (IChunkVisitor)null);
				var rgb = new byte [png.Width * png.Height * 3];
				for (int y = 0, i = 0; y < png.Height; y++) {
					for (int x = 0; x < png.Width; x++) {
						var pixel = png.GetPixel (x, y);
						// Transparent pixels count as white paper.
						rgb [i++] = (byte)(255 - (255 - pixel.R) * pixel.A / 255);
						rgb [i++] = (byte)(255 - (255 - pixel.G) * pixel.A / 255);
						rgb [i++] = (byte)(255 - (255 - pixel.B) * pixel.A / 255);
					}
				}
				var reader = new BarcodeReaderGeneric ();
				reader.Options.TryHarder = true;
				return reader.Decode (new RGBLuminanceSource (rgb, png.Width, png.Height, RGBLuminanceSource.BitmapFormat.RGB24));
			} catch (Exception ex) {
				// Told once, not for every frame.
				if (lastError != ex.Message)
					Console.Error.WriteLine ("Scanner: " + path + ": " + ex.Message);
				lastError = ex.Message;
				return null;
			}
		}
	}
}
