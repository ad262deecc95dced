// Stand-in for the maker's UI framework: the leaf views (TextView, Button, EditText, ImageView, the seek
// bars, Spinner, DateView, TimeView, ColorPicker, MyEchartsView). Headless: each keeps its state (text,
// images, selection, progress, chosen row, date, colour, chart data) and raises its events when the host
// touches it; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Shared
{
	/// <summary>A view showing a text (and, for buttons, an image that follows IsSelected).</summary>
	public class TextView : View
	{
		int textId;

		protected string text = string.Empty;

		/// <summary>The text shown (null sets an empty text; a Button's starts null, as the framework's).</summary>
		public virtual string Text
		{
			get { return text; }
			set { text = value ?? string.Empty; }
		}

		/// <summary>Id of the text in the language table; setting it sets Text from Language.StringByID.</summary>
		public int TextID
		{
			get { return textId; }
			set
			{
				textId = value;
				Text = Language.StringByID(value);
			}
		}

		public uint TextColor { get; set; }
		public uint SelectedTextColor { get; set; }
		public float TextSize { get; set; } = 12;
		public TextAlignment TextAlignment { get; set; } = TextAlignment.Center;
		public bool IsMoreLines { get; set; }

		public uint SelectedBackgroundColor { get; set; }
		public string UnSelectedImagePath { get; set; }
		public string SelectedImagePath { get; set; }

		/// <summary>The image shown now: the selected one while selected (when there is one).</summary>
		public string CurrentImagePath
		{
			get { return IsSelected && SelectedImagePath != null ? SelectedImagePath : UnSelectedImagePath; }
		}

		protected override void DescribeState(StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(Text))
				sb.Append(" \"").Append(Text.Replace("\n", "\\n")).Append('"');
			if (CurrentImagePath != null)
				sb.Append(" img=").Append(CurrentImagePath);
		}
	}

	public class Button : TextView
	{
		public Button()
		{
			text = null;
		}

		string disabledImagePath;

		/// <summary>Text table the button's text comes from (the app's own table object).</summary>
		public object Table { get; set; }

		Android.Views.ViewStates visibility = Android.Views.ViewStates.Visible;

		/// <summary>Visibility in Android's terms: Invisible and Gone hide the button (Visible = false).</summary>
		public Android.Views.ViewStates Visibility
		{
			get { return Visible ? Android.Views.ViewStates.Visible : (visibility == Android.Views.ViewStates.Visible ? Android.Views.ViewStates.Gone : visibility); }
			set
			{
				visibility = value;
				Visible = value == Android.Views.ViewStates.Visible;
			}
		}

		/// <summary>Sets the text colour (ARGB).</summary>
		public void SetTextColor(uint color)
		{
			TextColor = color;
		}

		/// <summary>Sets the images: normal, selected, and the one shown while disabled (null keeps none).</summary>
		public void SetButtonImages(string unSelectedImagePath, string selectedImagePath, string disabledImagePath)
		{
			UnSelectedImagePath = unSelectedImagePath;
			SelectedImagePath = selectedImagePath;
			this.disabledImagePath = disabledImagePath;
		}

		/// <summary>Width of the text at the current text size (a glyph is taken as 0.6 of the size wide; a CJK glyph as a whole size).</summary>
		public int GetTextWidth()
		{
			double w = 0;
			foreach (var c in Text ?? string.Empty)
				w += c > 0x2E80 ? TextSize : TextSize * 0.6;
			return (int)Math.Ceiling(w);
		}

		protected override void DescribeState(StringBuilder sb)
		{
			base.DescribeState(sb);
			if (!Enable && disabledImagePath != null)
				sb.Append(" disabled-img=").Append(disabledImagePath);
		}
	}

	/// <summary>A text field. Setting its Text (the host's Type, or the app's code) raises TextChangeEventHandler, as Android does.</summary>
	public class EditText : TextView
	{
		static EditText focused;

		public string PlaceholderText { get; set; }
		public uint PlaceholderTextColor { get; set; }
		public bool SecureTextEntry { get; set; }
		public bool IsNumberKeyboardType { get; set; }

		/// <summary>Raised with the new text when the text is set (typed or set by code).</summary>
		public Action<View, string> TextChangeEventHandler;

		/// <summary>The text shown; setting it raises TextChangeEventHandler.</summary>
		public override string Text
		{
			get { return base.Text; }
			set
			{
				base.Text = value;
				TextChangeEventHandler?.Invoke(this, base.Text);
			}
		}

		/// <summary>Raised when the user presses the keyboard's enter key.</summary>
		public Action<View> EditorEnterAction;
		/// <summary>Raised when the field gets or loses the input focus.</summary>
		public EventHandler<FocusEventArgs> FoucsChanged;

		/// <summary>Whether the field has the input focus; giving it takes it from the field that had it.</summary>
		public bool Foucs
		{
			get { return focused == this; }
			set
			{
				if (value == (focused == this))
					return;
				if (value)
				{
					var old = focused;
					focused = this;
					old?.FoucsChanged?.Invoke(old, new FocusEventArgs { Focus = false });
				}
				else
				{
					focused = null;
				}
				FoucsChanged?.Invoke(this, new FocusEventArgs { Focus = value });
			}
		}

		public override bool IsTouchable { get { return Enable; } }

		/// <summary>Host: a tap gives the field the focus, then raises the touch events (if any listens).</summary>
		public override bool Tap()
		{
			if (!Enable)
				return false;
			Foucs = true;
			base.Tap();
			return true;
		}

		/// <summary>Host: types text into the field (replacing what is there): focus, Text, TextChangeEventHandler.
		/// A text ending in a line break also presses enter (EditorEnterAction).</summary>
		public override bool Type(string text)
		{
			if (!Enable)
				return false;
			text = text ?? string.Empty;
			bool enter = text.EndsWith("\n");
			if (enter)
				text = text.TrimEnd('\n', '\r');
			Foucs = true;
			Text = text;
			if (enter)
				PressEnter();
			return true;
		}

		/// <summary>Host: the keyboard's enter key.</summary>
		public void PressEnter()
		{
			EditorEnterAction?.Invoke(this);
		}

		protected override void DescribeState(StringBuilder sb)
		{
			var shown = SecureTextEntry ? new string('*', (Text ?? string.Empty).Length) : Text;
			sb.Append(" [").Append(shown).Append(']');
			if (string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(PlaceholderText))
				sb.Append(" (").Append(PlaceholderText).Append(')');
			if (CurrentImagePath != null)
				sb.Append(" img=").Append(CurrentImagePath);
			if (Foucs)
				sb.Append(" [focus]");
		}
	}

	public class ImageView : View
	{
		public string ImagePath { get; set; }

		protected override void DescribeState(StringBuilder sb)
		{
			if (ImagePath != null)
				sb.Append(" img=").Append(ImagePath);
		}
	}

	/// <summary>A horizontal slider 0 .. Max. The host's Seek raises MouseDown, ProgressChanged, MouseUp.</summary>
	public class HorizontalSeekBar : View
	{
		int progress;

		public int Max { get; set; } = 100;

		/// <summary>The value, read inside 0 .. Max (Max may be set after it). Setting it from code raises no event.</summary>
		public int Progress
		{
			get { return Math.Max(0, Math.Min(progress, Max)); }
			set { progress = value; }
		}

		public uint ThumbColor { get; set; }
		public uint ProgressColor { get; set; }
		public int ThumbRadius { get; set; }
		public string ThumbImagePath { get; set; }
		/// <summary>Milliseconds between two ProgressChanged events while dragging.</summary>
		public int SleepTime { get; set; }
		/// <summary>Whether the user may drag the thumb.</summary>
		public bool IsCanMove { get; set; } = true;

		/// <summary>Raised with the new value when the user moves the thumb.</summary>
		public Action<View, int> ProgressChanged;

		public override bool IsTouchable { get { return Enable && IsCanMove; } }

		public override bool Seek(int value)
		{
			if (!Enable || !IsCanMove)
				return false;
			var e = new MouseEventArgs { X = Max == 0 ? 0 : Width * Math.Max(0, Math.Min(value, Max)) / Max, Y = Height / 2 };
			MouseDownEventHandler?.Invoke(this, e);
			Progress = value;
			ProgressChanged?.Invoke(this, Progress);
			MouseUpEventHandler?.Invoke(this, e);
			return true;
		}

		protected override void DescribeState(StringBuilder sb)
		{
			sb.Append(" progress ").Append(Progress).Append('/').Append(Max);
		}
	}

	/// <summary>A round slider MinValue .. MaxValue. The host's Seek raises OnStartTrackingTouchEvent, then
	/// OnStopTrackingTouchEvent with the new value.</summary>
	public class ArcSeekBar : View
	{
		int progress;

		public int MinValue { get; set; }
		public int MaxValue { get; set; } = 100;

		/// <summary>The value, read inside MinValue .. MaxValue (they may be set after it).</summary>
		public int Progress
		{
			get { return Math.Max(MinValue, Math.Min(progress, MaxValue)); }
			set { progress = value; }
		}

		public bool ThumbModeFill { get; set; }
		public uint ProgressBarColor { get; set; }
		public int ArcWidthWithDefaultStyle { get; set; }
		public string ProgressBarUnitSring { get; set; }
		public bool IsClickable { get; set; } = true;

		uint startColor, endColor;

		/// <summary>The colours at the start and the end of the arc.</summary>
		public void SetProgressBarColors(uint startColor, uint endColor)
		{
			this.startColor = startColor;
			this.endColor = endColor;
		}

		public EventHandler<bool> OnStartTrackingTouchEvent;
		public EventHandler<int> OnStopTrackingTouchEvent;

		public override bool IsTouchable { get { return Enable && IsClickable; } }

		public override bool Seek(int value)
		{
			if (!Enable || !IsClickable)
				return false;
			OnStartTrackingTouchEvent?.Invoke(this, true);
			Progress = value;
			OnStopTrackingTouchEvent?.Invoke(this, Progress);
			return true;
		}

		protected override void DescribeState(StringBuilder sb)
		{
			sb.Append(" progress ").Append(Progress).Append(ProgressBarUnitSring).Append(" (").Append(MinValue).Append("..").Append(MaxValue).Append(')');
		}
	}

	/// <summary>A drop-down list of texts; the host's Seek chooses a row and raises SelectedItemChanged.</summary>
	public class Spinner : View
	{
		public string[] AdapterStr { get; set; } = new string[0];
		public int CurrentRow { get; set; }
		public uint TextColor { get; set; }

		public Action<View, int> SelectedItemChanged;

		public override bool IsTouchable { get { return Enable; } }

		public override bool Seek(int value)
		{
			if (!Enable || AdapterStr == null || value < 0 || value >= AdapterStr.Length)
				return false;
			CurrentRow = value;
			SelectedItemChanged?.Invoke(this, value);
			return true;
		}

		protected override void DescribeState(StringBuilder sb)
		{
			var rows = AdapterStr ?? new string[0];
			sb.Append(" rows ");
			for (int i = 0; i < rows.Length; i++)
				sb.Append(i == CurrentRow ? "[" + i + ":" + rows[i] + "]" : i + ":" + rows[i]).Append(i + 1 < rows.Length ? " " : "");
		}
	}

	/// <summary>A date wheel; starts at today. The host types "yyyy-MM-dd".</summary>
	public class DateView : View
	{
		DateTime date = DateTime.Today;

		public int Year { get { return date.Year; } }
		public int Month { get { return date.Month; } }
		public int Day { get { return date.Day; } }

		public override bool IsTouchable { get { return Enable; } }

		public override bool Type(string text)
		{
			DateTime d;
			if (!Enable || !DateTime.TryParseExact((text ?? "").Trim(), "yyyy-M-d", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
				return false;
			date = d;
			return true;
		}

		protected override void DescribeState(StringBuilder sb)
		{
			sb.Append(' ').Append(date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
		}
	}

	/// <summary>A time wheel; starts at now. The host types "HH:mm".</summary>
	public class TimeView : View
	{
		int hour = DateTime.Now.Hour, minute = DateTime.Now.Minute;

		public int Hour { get { return hour; } }
		public int Minute { get { return minute; } }

		public override bool IsTouchable { get { return Enable; } }

		public override bool Type(string text)
		{
			var parts = (text ?? "").Trim().Split(':');
			int h, m;
			if (!Enable || parts.Length != 2 || !int.TryParse(parts[0], out h) || !int.TryParse(parts[1], out m) || h < 0 || h > 23 || m < 0 || m > 59)
				return false;
			hour = h;
			minute = m;
			return true;
		}

		protected override void DescribeState(StringBuilder sb)
		{
			sb.Append(' ').Append(hour.ToString("00")).Append(':').Append(minute.ToString("00"));
		}
	}

	/// <summary>A colour wheel; the host types "R,G,B" (0..255 each), which raises ColorChaged with those bytes.</summary>
	public class ColorPicker : View
	{
		byte[] color = { 255, 255, 255 };

		public string ColorImagePath { get; set; }

		public Action<View, byte[]> ColorChaged;

		public override bool IsTouchable { get { return Enable; } }

		public override bool Type(string text)
		{
			var parts = (text ?? "").Split(',');
			if (!Enable || parts.Length != 3)
				return false;
			var rgb = new byte[3];
			for (int i = 0; i < 3; i++)
				if (!byte.TryParse(parts[i].Trim(), out rgb[i]))
					return false;
			color = rgb;
			ColorChaged?.Invoke(this, (byte[])rgb.Clone());
			return true;
		}

		protected override void DescribeState(StringBuilder sb)
		{
			sb.Append(" rgb ").Append(color[0]).Append(',').Append(color[1]).Append(',').Append(color[2]);
			if (ColorImagePath != null)
				sb.Append(" img=").Append(ColorImagePath);
		}
	}

	/// <summary>A line chart: Show gives the unit and the points (x labels, y values).</summary>
	public class MyEchartsView : View
	{
		string unit = string.Empty;
		string[] xLabels = new string[0];
		string[] yValues = new string[0];

		public void Show(string unit, string[] xLabels, string[] yValues)
		{
			this.unit = unit ?? string.Empty;
			this.xLabels = xLabels ?? new string[0];
			this.yValues = yValues ?? new string[0];
		}

		protected override void DescribeState(StringBuilder sb)
		{
			sb.Append(" chart ").Append(unit).Append(':');
			for (int i = 0; i < xLabels.Length; i++)
				sb.Append(' ').Append(xLabels[i]).Append('=').Append(i < yValues.Length ? yValues[i] : "");
		}
	}
}
