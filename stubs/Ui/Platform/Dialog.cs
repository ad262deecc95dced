// Stand-in for the UI framework's Dialog: a full-screen layout shown on top of the app's pages
// (Application.Overlays) from Show until Close.
namespace Shared
{
	public class Dialog : FrameLayout
	{
		/// <summary>Shows the dialog above everything shown so far.</summary>
		public void Show ()
		{
			Application.ShowOverlay (this);
		}

		/// <summary>Takes the dialog off the screen.</summary>
		public override void Close ()
		{
			Application.CloseOverlay (this);
		}
	}
}
