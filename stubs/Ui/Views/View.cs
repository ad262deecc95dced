// Stand-in for the maker's UI framework: View, the base of every view of the tree.
// Headless: it keeps the real state (place, size, text, tags, parent, events) and draws nothing.
// The host-facing part (VisibleViews, Describe, Tap, LongPress, Type, Seek, Scroll) lets stubs/Host print the
// screen and touch it; the README's host table lists its commands.
using System;
using System.Collections.Generic;
using System.Text;

namespace Shared
{
	/// <summary>Arguments of the touch events: where the touch was, inside the view.</summary>
	public class MouseEventArgs : EventArgs
	{
		public int X { get; set; }
		public int Y { get; set; }
	}

	/// <summary>Arguments of EditText.FoucsChanged.</summary>
	public class FocusEventArgs : EventArgs
	{
		public bool Focus { get; set; }
	}

	/// <summary>The thing a view hangs in: reached through View.Parent.</summary>
	public class VirtualView
	{
		internal ViewGroup parent;

		/// <summary>The group holding this view; setting it adds the view to that group (null removes it).</summary>
		public ViewGroup Parent
		{
			get { return parent; }
			set
			{
				if (value == parent)
					return;
				var view = this as View;
				if (view == null)
					return;
				if (value != null)
					value.AddChidren(view);
				else
					parent?.RemoveChild(view);
			}
		}
	}

	public class View : VirtualView
	{
		/// <summary>Size of the screen: what a view without parent fills when its size is MatchParent.</summary>
		public static int ScreenWidth = 1080;
		public static int ScreenHeight = 1920;

		/// <summary>Guards every change of the tree (the app changes it from several threads).</summary>
		internal static readonly object TreeLock = new object();

		int x, y;
		bool xSet, ySet;
		int width = LayoutParams.MatchParent;
		int height = LayoutParams.MatchParent;
		bool visible = true;
		readonly Dictionary<string, object> tags = new Dictionary<string, object>();

		/// <summary>Left edge inside the parent: a horizontal scroll view lines its children up; else the X set, or
		/// (while none is set) the horizontal part of Gravity places the view in its parent.</summary>
		public virtual int X
		{
			get
			{
				var stacked = parent?.StackedX(this);
				if (stacked.HasValue)
					return stacked.Value;
				if (xSet)
					return x;
				var g = Gravity;
				int pw = parent == null ? ScreenWidth : parent.Width;
				if ((g & Gravity.CenterHorizontal) != 0)
					return (pw - Width) / 2;
				if ((g & Gravity.Right) != 0 && (g & Gravity.Left) == 0)
					return pw - Width;
				return x;
			}
			set
			{
				x = value;
				xSet = true;
			}
		}

		/// <summary>Top edge inside the parent: a vertical scroll view stacks its children; else the Y set, or
		/// (while none is set) the vertical part of Gravity places the view in its parent.</summary>
		public virtual int Y
		{
			get
			{
				var stacked = parent?.StackedY(this);
				if (stacked.HasValue)
					return stacked.Value;
				if (ySet)
					return y;
				var g = Gravity;
				int ph = parent == null ? ScreenHeight : parent.Height;
				if ((g & Gravity.CenterVertical) != 0)
					return (ph - Height) / 2;
				if ((g & Gravity.Bottom) != 0 && (g & Gravity.Top) == 0)
					return ph - Height;
				return y;
			}
			set
			{
				y = value;
				ySet = true;
			}
		}

		/// <summary>Width; LayoutParams.MatchParent (the default) is the parent's width.</summary>
		public virtual int Width
		{
			get
			{
				if (width != LayoutParams.MatchParent)
					return width;
				var stacked = parent?.StackedWidth(this);
				if (stacked.HasValue)
					return stacked.Value;
				return parent == null ? ScreenWidth : parent.Width;
			}
			set { width = value; }
		}

		/// <summary>Height; LayoutParams.MatchParent (the default) is the parent's height.</summary>
		public virtual int Height
		{
			get
			{
				if (height != LayoutParams.MatchParent)
					return height;
				return parent == null ? ScreenHeight : parent.Height;
			}
			set { height = value; }
		}

		internal bool WidthMatchesParent { get { return width == LayoutParams.MatchParent; } }
		internal bool HeightMatchesParent { get { return height == LayoutParams.MatchParent; } }

		public int Right { get { return X + Width; } }
		public int Bottom { get { return Y + Height; } }

		public Gravity Gravity { get; set; }
		public Padding Padding { get; set; } = new Padding(0, 0, 0, 0);

		public uint BackgroundColor { get; set; }
		public string BackgroundImagePath { get; set; }
		public uint BorderColor { get; set; }
		public uint BorderWidth { get; set; }
		public uint Radius { get; set; }
		public float Alpha { get; set; } = 1;

		public bool Enable { get; set; } = true;
		public virtual bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}
		public virtual bool IsSelected { get; set; }

		/// <summary>Any object the app hangs on the view.</summary>
		public object Tag { get; set; }
		/// <summary>Any object the app hangs on a FrameLayout row (the device it shows).</summary>
		public object AssociatedObject { get; set; }

		public void AddTag(string key, object value)
		{
			tags[key] = value;
		}

		public object GetTagByKey(string key)
		{
			object value;
			return tags.TryGetValue(key, out value) ? value : null;
		}

		public EventHandler<MouseEventArgs> MouseDownEventHandler;
		public EventHandler<MouseEventArgs> MouseUpEventHandler;
		public EventHandler<MouseEventArgs> MouseLongEventHandler;
		public EventHandler<MouseEventArgs> MouseClick;
		/// <summary>Raised when a pointer rests on the view; a touch screen has none, so it is never raised here.</summary>
		public EventHandler<MouseEventArgs> MouseHover;

		/// <summary>Takes the view out of its parent.</summary>
		public virtual void RemoveFromParent()
		{
			parent?.RemoveChild(this);
		}

		/// <summary>Puts the view above its siblings (last in drawing order).</summary>
		public void BringToFront()
		{
			lock (TreeLock)
			{
				var p = parent;
				if (p == null || !p.children.Remove(this))
					return;
				p.children.Add(this);
			}
		}

		public void SetPadding(int left, int top, int right, int bottom)
		{
			Padding = new Padding(left, top, right, bottom);
		}

		public void RemovePadding()
		{
			Padding = new Padding(0, 0, 0, 0);
		}

		/// <summary>The page this view belongs to: the ancestor (or itself) that is a page of a PageLayout;
		/// for a PageLayout, its current page. Closing it leaves that page.</summary>
		public View GetOriginalView()
		{
			if (this is PageLayout pageLayout)
				return pageLayout.ChildrenCount == 0 ? pageLayout : pageLayout.GetChildren(pageLayout.PageIndex);
			View v = this;
			while (v.parent != null && !(v.parent is PageLayout))
				v = v.parent;
			return v;
		}

		/// <summary>Closes this view: takes it off the screen (a page leaves its PageLayout).</summary>
		public virtual void Close()
		{
			RemoveFromParent();
		}

		// ---------------------------------------------------------------- host-facing surface


		/// <summary>True when the app listens to a touch of this view.</summary>
		public virtual bool IsTouchable
		{
			get { return MouseDownEventHandler != null || MouseUpEventHandler != null || MouseLongEventHandler != null || MouseClick != null; }
		}

		/// <summary>The children drawn for this view, in drawing order (none for a plain view).</summary>
		protected internal virtual IEnumerable<View> DrawnChildren()
		{
			yield break;
		}

		/// <summary>This view (if visible) and its visible descendants, in drawing order (parents before children).</summary>
		public List<View> VisibleViews()
		{
			var list = new List<View>();
			CollectVisible(list);
			return list;
		}

		void CollectVisible(List<View> list)
		{
			if (!Visible)
				return;
			list.Add(this);
			foreach (var child in DrawnChildren())
				child.CollectVisible(list);
		}

		/// <summary>Position on the screen (sum of the parents' places).</summary>
		public int ScreenX
		{
			get
			{
				int sx = 0;
				for (View v = this; v != null; v = v.parent)
					sx += v.X;
				return sx;
			}
		}

		public int ScreenY
		{
			get
			{
				int sy = 0;
				for (View v = this; v != null; v = v.parent)
					sy += v.Y;
				return sy;
			}
		}

		/// <summary>One line for the host's screen listing: type, place, text, image, state.</summary>
		public virtual string Describe()
		{
			var sb = new StringBuilder();
			sb.Append(GetType().Name);
			sb.Append(" @").Append(ScreenX).Append(',').Append(ScreenY).Append(' ').Append(Width).Append('x').Append(Height);
			DescribeState(sb);
			if (IsSelected)
				sb.Append(" [selected]");
			if (!Enable)
				sb.Append(" [disabled]");
			if (IsTouchable)
				sb.Append(" [touch]");
			if (BackgroundImagePath != null)
				sb.Append(" bg=").Append(BackgroundImagePath);
			return sb.ToString();
		}

		/// <summary>Adds the view's own state (text, image, progress ...) to Describe.</summary>
		protected virtual void DescribeState(StringBuilder sb)
		{
		}

		/// <summary>The view that gets a touch of this view: itself, or (when it has no handler for that touch)
		/// the nearest ancestor that has one, as a touch passes through a view that does not take it.</summary>
		View TouchTarget(bool longPress)
		{
			for (View v = this; v != null; v = v.parent)
			{
				bool listens = longPress ? v.MouseLongEventHandler != null
					: v.MouseDownEventHandler != null || v.MouseUpEventHandler != null || v.MouseClick != null;
				if (listens)
					return v;
			}
			return null;
		}

		/// <summary>The centre of this view, in the target's coordinates.</summary>
		MouseEventArgs ArgsFor(View target)
		{
			return new MouseEventArgs { X = ScreenX - target.ScreenX + Width / 2, Y = ScreenY - target.ScreenY + Height / 2 };
		}

		/// <summary>A tap: MouseDownEventHandler, MouseUpEventHandler, MouseClick (sender: the view). A view without
		/// touch handlers passes the tap to the nearest ancestor with one. False when that view is disabled or none listens.
		/// A tap on the content of a row showing its swipe-in actions only hides them (RowLayout).</summary>
		public virtual bool Tap()
		{
			if (RowLayout.CloseAround(this))
				return true;
			var target = TouchTarget(false);
			if (target == null || !Enable || !target.Enable)
				return false;
			var e = ArgsFor(target);
			target.MouseDownEventHandler?.Invoke(target, e);
			target.MouseUpEventHandler?.Invoke(target, e);
			target.MouseClick?.Invoke(target, e);
			return true;
		}

		/// <summary>A long press: MouseLongEventHandler (sender: the view), passed up like a tap. False when disabled or none listens.</summary>
		public virtual bool LongPress()
		{
			var target = TouchTarget(true);
			if (target == null || !Enable || !target.Enable)
				return false;
			target.MouseLongEventHandler(target, ArgsFor(target));
			return true;
		}

		/// <summary>Typing into the view; only views that take text (EditText, DateView, TimeView, ColorPicker) do.</summary>
		public virtual bool Type(string text)
		{
			return false;
		}

		/// <summary>Moving the view to a value (a seek bar's progress, a spinner's row, a PageLayout's page).</summary>
		public virtual bool Seek(int value)
		{
			return false;
		}

		/// <summary>A swipe on the view: the scroll view holding it moves its content by delta pixels (up, or left
		/// in a horizontal one; back when negative), or the row holding it shows (delta &gt; 0) or hides its swipe-in
		/// actions (RowLayout). False when none moves.</summary>
		public virtual bool Scroll(int delta)
		{
			return parent != null && parent.Scroll(delta);
		}
	}
}
