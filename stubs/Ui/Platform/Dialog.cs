// Stand-in for the UI framework's Dialog: a full-screen layout shown on top of the app's pages
// (Application.Overlays) from Show until Close. A dialog closed before it was ever shown stays off
// the screen (the app's dialogs close themselves in their constructor when they have nothing to show,
// e.g. AccountLogin when the user is logged in already, and the caller then calls Show).
namespace Shared
{
	public class Dialog : FrameLayout
	{
		bool shown, closedUnshown;

		/// <summary>Shows the dialog above everything shown so far.</summary>
		public void Show ()
		{
			if (closedUnshown)
				return;
			shown = true;
			Application.ShowOverlay (this);
		}

		/// <summary>Takes the dialog off the screen.</summary>
		public override void Close ()
		{
			if (!shown)
				closedUnshown = true;
			Application.CloseOverlay (this);
		}
	}
}
