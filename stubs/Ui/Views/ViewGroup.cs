// Stand-in for the maker's UI framework: the views that hold views (ViewGroup, FrameLayout, RowLayout,
// the two scroll views, PageLayout). Headless: real children, parents, page index, scroll offset; nothing is drawn.
// A row's swipe-in actions (RowLayout.AddRightView) show only after a swipe, a quarter of the row wide where the app set no width.
using System;
using System.Collections.Generic;
using System.Text;

namespace Shared
{
	public class ViewGroup : View
	{
		internal readonly List<View> children = new List<View>();

		/// <summary>Adds a view as the last child (drawn on top); a view already in another group leaves it first.</summary>
		public virtual void AddChidren(View view)
		{
			if (view == null)
				return;
			lock (TreeLock)
			{
				if (view.parent != null)
					view.parent.RemoveChild(view);
				children.Add(view);
				view.parent = this;
			}
		}

		internal virtual void RemoveChild(View view)
		{
			lock (TreeLock)
			{
				if (children.Remove(view))
					view.parent = null;
			}
		}

		public int ChildrenCount { get { lock (TreeLock) return children.Count; } }

		/// <summary>The child at the index, or null when there is none.</summary>
		public View GetChildren(int index)
		{
			lock (TreeLock)
				return index >= 0 && index < children.Count ? children[index] : null;
		}

		public void RemoveAt(int index)
		{
			lock (TreeLock)
			{
				if (index >= 0 && index < children.Count)
					RemoveChild(children[index]);
			}
		}

		/// <summary>Removes every child.</summary>
		public virtual void RemoveAll()
		{
			foreach (var child in Snapshot())
				RemoveChild(child);
		}

		/// <summary>Removes every child whose Tag equals the given tag.</summary>
		public void RemoveViewByTag(object tag)
		{
			foreach (var child in Snapshot())
				if (Equals(child.Tag, tag))
					RemoveChild(child);
		}

		protected internal override IEnumerable<View> DrawnChildren()
		{
			return Snapshot();
		}

		internal View[] Snapshot()
		{
			lock (TreeLock)
				return children.ToArray();
		}

		/// <summary>The X a group that lines its children up gives this child; null where the child's own X counts.</summary>
		internal virtual int? StackedX(View child)
		{
			return null;
		}

		/// <summary>The width a group gives a child that has none of its own; null where the parent's width counts.</summary>
		internal virtual int? StackedWidth(View child)
		{
			return null;
		}

		/// <summary>The Y a group that stacks its children gives this child; null where the child's own Y counts.</summary>
		internal virtual int? StackedY(View child)
		{
			return null;
		}

		int scrolled;

		/// <summary>How far a scroll view's content is moved (up, or left), kept inside its content.</summary>
		internal int Scrolled(bool vertical)
		{
			return Math.Max(0, Math.Min(scrolled, ScrollRange(vertical)));
		}

		/// <summary>How far a scroll view's content reaches past the view.</summary>
		internal int ScrollRange(bool vertical)
		{
			return Offset(null, vertical) - (vertical ? Height : Width);
		}

		/// <summary>Moves a scroll view's content by delta pixels; false when it is at its end already.</summary>
		internal bool ScrollContent(int delta, bool vertical)
		{
			int before = Scrolled(vertical);
			scrolled = before + delta;
			scrolled = Scrolled(vertical);
			return scrolled != before;
		}

		/// <summary>Sum of the widths (or heights) of the visible children before this one (null: of all).</summary>
		internal int Offset(View child, bool vertical)
		{
			int offset = 0;
			foreach (var c in Snapshot())
			{
				if (c == child)
					break;
				if (c.Visible)
					offset += vertical ? c.Height : c.Width;
			}
			return offset;
		}
	}

	public class FrameLayout : ViewGroup
	{
		/// <summary>Size values reached as FrameLayout.LayoutParams (the same as Shared.LayoutParams).</summary>
		public static class LayoutParams
		{
			public const int MatchParent = Shared.LayoutParams.MatchParent;
		}

		readonly List<View> stacked = new List<View>();

		/// <summary>Adds the views one under the other, below the views added so before (that are still in it); views without a
		/// height of their own share the height left in the layout equally.</summary>
		public void BottomAddChidren(params View[] views)
		{
			int y = 0;
			stacked.RemoveAll(child => child.Parent != this);
			foreach (var child in stacked)
				y = Math.Max(y, child.Bottom);
			int left = Height - y, open = 0;
			foreach (var view in views)
			{
				if (view == null)
					continue;
				if (view.HeightMatchesParent)
					open++;
				else
					left -= view.Height;
			}
			int share = open == 0 ? 0 : Math.Max(0, left) / open;
			foreach (var view in views)
			{
				if (view == null)
					continue;
				if (view.HeightMatchesParent)
					view.Height = share;
				view.Y = y;
				AddChidren(view);
				stacked.Add(view);
				y = view.Bottom;
			}
		}

		/// <summary>Adds the view at the layout's right edge (a view without a width of its own gets a square of the layout's height).</summary>
		public void RightAddChidren(View view)
		{
			if (view == null)
				return;
			AddChidren(view);
			if (view.WidthMatchesParent)
				view.Width = view.Height;
			view.X = Width - view.Width;
		}
	}

	/// <summary>A list row: its children, plus views on its right (the swipe-in actions). These are hidden (not drawn, not
	/// touchable) until a swipe moves the row left (Scroll with delta &gt; 0); then they stand side by side at the row's right
	/// edge, over its content, each at its own width, or a quarter of the row's width where the app set none. A swipe back
	/// (delta &lt; 0) or a tap on the row's content hides them again; opening one row hides those of the rows beside it.</summary>
	public class RowLayout : ViewGroup
	{
		readonly List<View> rightViews = new List<View>();
		bool opened;

		public uint LineColor { get; set; }

		/// <summary>A right view without a width of its own is a quarter of the row wide.</summary>
		internal override int? StackedWidth(View child)
		{
			lock (TreeLock)
				return rightViews.Contains(child) ? Width / 4 : (int?)null;
		}

		/// <summary>Host: a swipe on the row; one moving it left (delta &gt; 0) shows its right views, one back hides them.
		/// A row without right views passes the swipe on.</summary>
		public override bool Scroll(int delta)
		{
			lock (TreeLock)
			{
				if (rightViews.Count == 0 || delta == 0)
					return base.Scroll(delta);
				if (opened == delta > 0)
					return false;
				opened = delta > 0;
				if (opened && parent != null)
					foreach (var row in parent.Snapshot())
						if (row is RowLayout other && other != this)
							other.opened = false;
				return true;
			}
		}

		/// <summary>A tap on the content of an open row (not on its right views) only hides the right views: true when it did.</summary>
		internal static bool CloseAround(View view)
		{
			lock (TreeLock)
			{
				for (View v = view, below = null; v != null; below = v, v = v.parent)
				{
					if (v is RowLayout row && row.opened && !row.rightViews.Contains(below))
					{
						row.opened = false;
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>The right views stand side by side at the row's right edge, the first added leftmost.</summary>
		internal override int? StackedX(View child)
		{
			lock (TreeLock)
			{
				int i = rightViews.IndexOf(child);
				if (i < 0)
					return null;
				int x = Width;
				for (int j = rightViews.Count - 1; j >= i; j--)
					x -= rightViews[j].Width;
				return x;
			}
		}

		/// <summary>Adds a view to the row's right side (the swipe-in actions, e.g. delete).</summary>
		public void AddRightView(View view)
		{
			if (view == null)
				return;
			lock (TreeLock)
			{
				view.parent?.RemoveChild(view);
				rightViews.Add(view);
				view.parent = this;
			}
		}

		internal override void RemoveChild(View view)
		{
			lock (TreeLock)
			{
				if (rightViews.Remove(view))
					view.parent = null;
				else
					base.RemoveChild(view);
			}
		}

		public override void RemoveAll()
		{
			base.RemoveAll();
			View[] right;
			lock (TreeLock)
				right = rightViews.ToArray();
			foreach (var v in right)
				RemoveChild(v);
		}

		protected internal override IEnumerable<View> DrawnChildren()
		{
			lock (TreeLock)
			{
				var list = new List<View>(children);
				if (opened)
					list.AddRange(rightViews);
				return list;
			}
		}
	}

	/// <summary>A vertical scroll view: its children stand one under the other in the order added (their own Y does not count),
	/// moved up as far as the host's swipes (Scroll) moved the content.</summary>
	public class VerticalScrolViewLayout : ViewGroup
	{
		internal override int? StackedY(View child)
		{
			return Offset(child, true) - Scrolled(true);
		}

		public bool ScrollEnabled { get; set; } = true;

		/// <summary>Host: a swipe moving the content up by delta pixels; a swipe on a scroll view that can't scroll passes on.</summary>
		public override bool Scroll(int delta)
		{
			return ScrollEnabled ? ScrollContent(delta, true) : base.Scroll(delta);
		}

		protected override void DescribeState(StringBuilder sb)
		{
			if (ScrollRange(true) > 0)
				sb.Append(" scroll ").Append(Scrolled(true)).Append('/').Append(ScrollRange(true));
		}

		/// <summary>True while a fling still moves the content; nothing flings here.</summary>
		public bool Decelerating { get { return false; } }
	}

	/// <summary>A horizontal scroll view: its children stand side by side in the order added (their own X does not count),
	/// moved left as far as the host's swipes (Scroll) moved the content.</summary>
	public class HorizontalScrolViewLayout : ViewGroup
	{
		internal override int? StackedX(View child)
		{
			return Offset(child, false) - Scrolled(false);
		}

		public bool ScrollEnabled { get; set; } = true;

		/// <summary>Host: a swipe moving the content left by delta pixels; a swipe on a scroll view that can't scroll passes on.</summary>
		public override bool Scroll(int delta)
		{
			return ScrollEnabled ? ScrollContent(delta, false) : base.Scroll(delta);
		}

		protected override void DescribeState(StringBuilder sb)
		{
			if (ScrollRange(false) > 0)
				sb.Append(" scroll ").Append(Scrolled(false)).Append('/').Append(ScrollRange(false));
		}
	}

	/// <summary>Pages side by side, one shown at a time (PageIndex). Changing the page raises PageChange.</summary>
	public class PageLayout : FrameLayout
	{
		int pageIndex;

		public bool IsShowPoint { get; set; }
		public bool ScrollEnabled { get; set; } = true;
		public string Title { get; set; }

		/// <summary>Raised with the new page index when the page changes.</summary>
		public Action<PageLayout, int> PageChange;

		/// <summary>The page shown; kept inside 0 .. ChildrenCount-1. A change raises PageChange.</summary>
		public int PageIndex
		{
			get { return pageIndex; }
			set
			{
				int index = Math.Max(0, Math.Min(value, ChildrenCount - 1));
				if (index == pageIndex)
					return;
				pageIndex = index;
				PageChange?.Invoke(this, pageIndex);
			}
		}

		internal override void RemoveChild(View view)
		{
			lock (TreeLock)
			{
				base.RemoveChild(view);
				if (pageIndex > children.Count - 1)
					pageIndex = Math.Max(0, children.Count - 1);
			}
		}

		protected internal override IEnumerable<View> DrawnChildren()
		{
			var page = GetChildren(pageIndex);
			if (page != null)
				yield return page;
		}

		protected override void DescribeState(StringBuilder sb)
		{
			sb.Append(" page ").Append(pageIndex + 1).Append('/').Append(ChildrenCount);
			if (Title != null)
				sb.Append(" \"").Append(Title).Append('"');
		}

		/// <summary>Host: a swipe to the given page.</summary>
		public override bool Seek(int value)
		{
			if (!ScrollEnabled || value < 0 || value >= ChildrenCount)
				return false;
			PageIndex = value;
			return true;
		}
	}
}
