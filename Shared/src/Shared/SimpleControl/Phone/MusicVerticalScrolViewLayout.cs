using System;

namespace Shared.SimpleControl.Phone
{
	/// <summary>
	/// The players list of the music pages (MyMusic, SonosMusicPage): a vertical scroll view whose rows can be
	/// long pressed and dragged onto another row. A long press on a row raises LongPressAction with the row;
	/// the row is then held, and a touch on another row drops it there: ReplaceChanged(held row, target row).
	/// </summary>
	public class MusicVerticalScrolViewLayout : VerticalScrolViewLayout
	{
		/// <summary>A row was dropped onto another row: (dragged row, target row).</summary>
		public Action<View, View> ReplaceChanged;

		/// <summary>A row was long pressed.</summary>
		public Action<View> LongPressAction;

		View heldRow;

		public override void AddChidren (View view)
		{
			base.AddChidren (view);
			if (view == null)
				return;
			view.MouseLongEventHandler += (sender, e) => {
				heldRow = view;
				LongPressAction?.Invoke (view);
			};
			view.MouseUpEventHandler += (sender, e) => {
				var held = heldRow;
				heldRow = null;
				if (held != null && held != view && held.Parent == this && view.Parent == this)
					ReplaceChanged?.Invoke (held, view);
			};
		}
	}
}
