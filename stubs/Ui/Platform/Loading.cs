// Stand-in for the UI framework's loading view: the app adds it to its root page once; Start shows
// it (with a text) on top of everything (Application.Overlays) until Hide.
using System.Text;

namespace Shared
{
	public class Loading : FrameLayout
	{
		/// <summary>The text shown under the spinner.</summary>
		public string Text { get; set; }

		public uint LodingBackgroundColor {
			get { return BackgroundColor; }
			set { BackgroundColor = value; }
		}

		public void Start (string text = "")
		{
			Text = text;
			Visible = true;
			Application.ShowOverlay (this);
		}

		public void Hide ()
		{
			Visible = false;
			Application.CloseOverlay (this);
		}

		protected override void DescribeState (StringBuilder sb)
		{
			if (!string.IsNullOrEmpty (Text))
				sb.Append (" \"").Append (Text).Append ('"');
		}
	}
}
