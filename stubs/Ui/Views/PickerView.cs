// Stand-in for the maker's UI framework: PickerView, the wheel that lets the user choose one row of a list.
// Headless: Show puts a Dialog on screen holding a title, one button per row (the chosen one selected) and
// the confirm and cancel buttons; confirm hands the chosen row index to the callback. The host taps a row
// then confirm (or seeks the picker to a row).
using System;
using System.Collections.Generic;
using System.Text;

namespace Shared
{
	public class PickerView : FrameLayout
	{
		readonly List<Button> rows = new List<Button>();
		int current;


		/// <summary>Shows the picker: the rows, with selectedIndex chosen first; confirm calls selected(row), cancel only closes.</summary>
		public static void Show(List<string> items, Action<int> selected, int selectedIndex, string title, string confirmText, string cancelText)
		{
			items = items ?? new List<string>();
			var dialog = new Dialog();
			int rowHeight = 80;
			var picker = new PickerView
			{
				Gravity = Gravity.Bottom,
				Height = rowHeight * (items.Count + 2),
			};
			dialog.AddChidren(picker);

			var btnCancel = new Button { X = 0, Width = picker.Width / 4, Height = rowHeight, Text = cancelText ?? string.Empty };
			var btnTitle = new Button { X = picker.Width / 4, Width = picker.Width / 2, Height = rowHeight, Text = title ?? string.Empty };
			var btnConfirm = new Button { X = picker.Width * 3 / 4, Width = picker.Width / 4, Height = rowHeight, Text = confirmText ?? string.Empty };
			picker.AddChidren(btnCancel);
			picker.AddChidren(btnTitle);
			picker.AddChidren(btnConfirm);

			for (int i = 0; i < items.Count; i++)
			{
				var row = new Button { Y = rowHeight * (i + 1), Height = rowHeight, Text = items[i] };
				int index = i;
				row.MouseUpEventHandler += (sender, e) => picker.Choose(index);
				picker.rows.Add(row);
				picker.AddChidren(row);
			}
			picker.Choose(items.Count == 0 ? 0 : Math.Max(0, Math.Min(selectedIndex, items.Count - 1)));

			btnCancel.MouseUpEventHandler += (sender, e) => dialog.Close();
			btnConfirm.MouseUpEventHandler += (sender, e) =>
			{
				dialog.Close();
				if (picker.rows.Count > 0)
					selected?.Invoke(picker.current);
			};
			dialog.Show();
		}

		void Choose(int index)
		{
			current = index;
			for (int i = 0; i < rows.Count; i++)
				rows[i].IsSelected = i == index;
		}

		/// <summary>Host: turns the wheel to a row.</summary>
		public override bool Seek(int value)
		{
			if (value < 0 || value >= rows.Count)
				return false;
			Choose(value);
			return true;
		}

		protected override void DescribeState(StringBuilder sb)
		{
			sb.Append(" row ").Append(current);
		}
	}
}
