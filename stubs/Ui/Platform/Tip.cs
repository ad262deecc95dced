// Stand-in for the UI framework's pop-up tip: a short text beside a view, shown on top of
// everything (Application.Overlays) until CloseTime seconds pass or it is tapped.
using System.Threading;

namespace Shared
{
	public class Tip
	{
		public string Text;
		/// <summary>Side of the view the tip appears on.</summary>
		public AMPopTipDirection Direction;
		/// <summary>Seconds until the tip closes by itself (0: until tapped).</summary>
		public int CloseTime;
		/// <summary>Widest the tip gets, in design units.</summary>
		public int MaxWidth;
		public uint BackgroundColor;

		public void Show (View view)
		{
			var tip = new TipView {
				Text = Text ?? "",
				IsMoreLines = true,
				Width = Application.GetRealWidth (MaxWidth > 0 ? MaxWidth : 300),
				Height = Application.GetRealHeight (60),
				BackgroundColor = BackgroundColor,
			};
			int x = view == null ? 0 : view.ScreenX, y = view == null ? 0 : view.ScreenY;
			int w = view == null ? 0 : view.Width, h = view == null ? 0 : view.Height;
			switch (Direction) {
			case AMPopTipDirection.Up:
				tip.X = x + (w - tip.Width) / 2;
				tip.Y = y - tip.Height;
				break;
			case AMPopTipDirection.Left:
				tip.X = x - tip.Width;
				tip.Y = y + (h - tip.Height) / 2;
				break;
			case AMPopTipDirection.Right:
				tip.X = x + w;
				tip.Y = y + (h - tip.Height) / 2;
				break;
			default:
				tip.X = x + (w - tip.Width) / 2;
				tip.Y = y + h;
				break;
			}
			tip.MouseUpEventHandler += (sender, e) => tip.Close ();
			Application.ShowOverlay (tip);
			if (CloseTime > 0)
				tip.Timer = new Timer (state => Application.RunOnMainThread (tip.Close), null, CloseTime * 1000, Timeout.Infinite);
		}

		class TipView : Button
		{
			public Timer Timer;

			public override void Close ()
			{
				Timer?.Dispose ();
				Application.CloseOverlay (this);
			}
		}
	}
}
