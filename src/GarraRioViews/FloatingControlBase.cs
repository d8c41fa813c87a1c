/*
 * A base class for controls floating inside a Gtk Layout. Each control can be pinned to an edge at
 * a fixed offset, or moved and resized by drag deltas while kept within bounds. Pinning is
 * exclusive per axis: pinning one side clears the opposite side. PositionWidget places the control
 * and clamps it. MoveHorizontally and MoveVertically drag the near edge while the far edge stays
 * put, and ResizeWidth and ResizeHeight drag the far edge. Overshoot past a limit is kept in
 * pending-delta fields that swallow smaller following deltas. The layout is captured in
 * OnParentSet, and positioning does nothing until it is set.
 */
using System;
using System.Linq;
using Gtk;
using Velbebex.Common.Types.Drawing;
using GarraRio.GTK.Controls;
using static System.Linq.Enumerable;
using Point = Velbebex.Common.Types.Drawing.Point;
using Rectangle = Velbebex.Common.Types.Drawing.Rectangle;
using Size = Velbebex.Common.Types.Drawing.Size;

namespace GarraRioViews;

internal abstract class FloatingControlBase : ZOrderControl
{
	/// <summary>
	/// The part of the control's width allowed to hang past the bounds; limits use a 4-pixel inset
	/// shifted by this amount.
	/// </summary>
	private readonly int horizontalIgnoredWidth;

	private readonly int verticalIgnoredHeight;

	private int leftOffset;

	private int topOffset;

	private int rightOffset;

	private int bottomOffset;

	private bool pinnedLeft;

	private bool pinnedTop;

	private bool pinnedRight;

	private bool pinnedBottom;

	/// <summary>
	/// Shared by MoveHorizontally and ResizeWidth to hold leftover overshoot; StartDragging resets
	/// it.
	/// </summary>
	private double pendingHorizontalDelta;

	private double pendingVerticalDelta;

	private int margin;

	/// <summary>
	/// The last layout size seen, so that allocations which do not change the size are ignored.
	/// </summary>
	private int lastLayoutWidth;

	private int lastLayoutHeight;

	private int minWidth;

	private int minHeight;

	/// <summary>
	/// Null until the control is placed in a Layout; every positioning method returns early while
	/// it is null.
	/// </summary>
	protected Layout layout;

	/// <summary>
	/// Starts empty; PositionWidget and the drag methods measure their limits against it.
	/// </summary>
	protected RectangleF bounds;

	protected bool isDragging;

	public int MinWidth
	{
		get
		{
			return this.minWidth;
		}
		set
		{
			this.minWidth = value;
		}
	}

	public int MinHeight
	{
		get
		{
			return this.minHeight;
		}
		set
		{
			this.minHeight = value;
		}
	}

	/// <summary>
	/// Hides the widget's own Margin. OnLayoutSizeAllocated uses it to keep Y at least Margin - 5.
	/// </summary>
	public new int Margin
	{
		get
		{
			return this.margin;
		}
		set
		{
			if (this.margin != value)
			{
				this.margin = value;
				// Offsets of zero mean the current allocation is kept and only pinning and
				// clamping apply.
				this.PositionWidget(0, 0);
			}
		}
	}

	public int LeftOffset
	{
		get
		{
			return this.leftOffset;
		}
		set
		{
			this.leftOffset = value;
			// Repositions even when the left edge is not pinned; PositionWidget reads this offset
			// only when pinnedLeft is set.
			this.PositionWidget(0, 0);
		}
	}

	public bool PinnedLeft
	{
		get
		{
			return this.pinnedLeft;
		}
		set
		{
			// Turning left pinning on clears right pinning. Turning it off leaves the right side
			// as it was.
			this.pinnedLeft = value;
			if (value && this.pinnedRight)
			{
				this.pinnedRight = false;
			}
			this.PositionWidget(0, 0);
		}
	}

	public int TopOffset
	{
		get
		{
			return this.topOffset;
		}
		set
		{
			this.topOffset = value;
			this.PositionWidget(0, 0);
		}
	}

	public bool PinnedTop
	{
		get
		{
			return this.pinnedTop;
		}
		set
		{
			this.pinnedTop = value;
			if (value && this.pinnedBottom)
			{
				this.pinnedBottom = false;
			}
			this.PositionWidget(0, 0);
		}
	}

	public int RightOffset
	{
		get
		{
			return this.rightOffset;
		}
		set
		{
			this.rightOffset = value;
			this.PositionWidget(0, 0);
		}
	}

	public bool PinnedRight
	{
		get
		{
			return this.pinnedRight;
		}
		set
		{
			this.pinnedRight = value;
			if (value && this.pinnedLeft)
			{
				this.pinnedLeft = false;
			}
			this.PositionWidget(0, 0);
		}
	}

	public int BottomOffset
	{
		get
		{
			return this.bottomOffset;
		}
		set
		{
			this.bottomOffset = value;
			this.PositionWidget(0, 0);
		}
	}

	public bool PinnedBottom
	{
		get
		{
			return this.pinnedBottom;
		}
		set
		{
			this.pinnedBottom = value;
			if (value && this.pinnedTop)
			{
				this.pinnedTop = false;
			}
			this.PositionWidget(0, 0);
		}
	}

	protected FloatingControlBase(ZOrderControlManager manager, int naturalZIndex, int horizontalWidthIgnoredForRelativePoition, int verticalHeightIgnoredForRelativePosition)
		: base(manager, naturalZIndex)
	{
		this.horizontalIgnoredWidth = horizontalWidthIgnoredForRelativePoition;
		this.verticalIgnoredHeight = verticalHeightIgnoredForRelativePosition;
		this.bounds = RectangleF.Empty;
	}

	/// <summary>
	/// Assigns all four offsets with at most one reposition, and none when no edge is pinned,
	/// unlike the individual setters.
	/// </summary>
	public void SetEdgeOffsets(int left, int top, int right, int bottom)
	{
		this.leftOffset = left;
		this.topOffset = top;
		this.rightOffset = right;
		this.bottomOffset = bottom;
		if (this.pinnedLeft || this.pinnedTop || this.pinnedRight || this.pinnedBottom)
		{
			this.PositionWidget(0, 0);
		}
	}

	/// <summary>
	/// Without a layout, returns the requested offsets unchanged. When free on an axis, the
	/// position is the current allocation plus the offset, kept 4 pixels inside bounds after
	/// subtracting the ignored size. With bounds.Right 500, width 100, ignored 20 and x 450:
	/// 450+100-20+4 = 534 ≥ 500, so x becomes 500-100+20-4 = 416.
	/// </summary>
	protected (float x, float y) PositionWidget(int offsetX, int offsetY)
	{
		if (this.layout == null)
		{
			return ((float)offsetX, (float)offsetY);
		}
		float x;
		if (this.pinnedLeft)
		{
			x = leftOffset;
		}
		else if (pinnedRight)
		{
			// A pinned far edge places the control rightOffset inside bounds.Right, taking its own
			// width into account.
			x = bounds.Right - rightOffset - AllocatedWidth;
		}
		else
		{
			x = Allocation.X + offsetX;
			if (x + (float)AllocatedWidth - (float)this.horizontalIgnoredWidth + 4f >= bounds.Right)
			{
				x = bounds.Right - (float)AllocatedWidth + (float)this.horizontalIgnoredWidth - 4f;
			}
			x = Math.Max(bounds.Left - (float)this.horizontalIgnoredWidth + 4f, x);
		}
		float y;
		if (this.pinnedTop)
		{
			y = topOffset;
		}
		else if (pinnedBottom)
		{
			y = bounds.Bottom - bottomOffset - AllocatedHeight;
		}
		else
		{
			y = Allocation.Y + offsetY;
			if (y + (float)AllocatedHeight - (float)this.verticalIgnoredHeight + 4f > bounds.Bottom)
			{
				y = bounds.Bottom - (float)AllocatedHeight + (float)this.verticalIgnoredHeight - 4f;
			}
			y = Math.Max(bounds.Top - (float)this.verticalIgnoredHeight + 4f, y);
		}
		// This floor applies whether or not the axis is pinned, so a small pinned offset is still
		// raised to 4 minus the ignored amount.
		float clampedX = Math.Max((float)(4 - this.horizontalIgnoredWidth), x);
		float clampedY = Math.Max((float)(4 - this.verticalIgnoredHeight), y);
		// Rounded only for Move; the returned tuple keeps the unrounded floats.
		int roundedY = (int)Math.Round(clampedY);
		int roundedX = (int)Math.Round(clampedX);
		layout.Move(this, roundedX, roundedY);
		return (clampedX, clampedY);
	}

	protected virtual void Moved(Size size)
	{
	}

	protected void StartDragging()
	{
		this.isDragging = true;
		// Clears overshoot left over from an earlier drag.
		this.pendingHorizontalDelta = 0.0;
		this.pendingVerticalDelta = 0.0;
	}

	protected virtual void Release()
	{
		this.isDragging = false;
	}

	/// <summary>
	/// Drags the left edge. A positive delta narrows the child and shifts x by the same amount, so
	/// the right edge stays. A negative delta moves x left down to leftLimit and widens by the
	/// distance moved. With x 100, child width 200, delta 30 and MinWidth 180, the width 170 is
	/// raised to 180, the pending delta becomes 10 and x becomes 120.
	/// </summary>
	protected (double x, double width) MoveHorizontally(double delta, bool respectMinimumSize = false)
	{
		if (this.layout == null || this.PinnedLeft)
		{
			return (Allocation.X, base.Child.AllocatedWidth);
		}
		// While the stored overshoot exceeds this delta in magnitude, the delta only replaces the
		// stored value and nothing moves.
		if (Math.Abs(this.pendingHorizontalDelta) > Math.Abs(delta))
		{
			this.pendingHorizontalDelta = delta;
			return (Allocation.X, base.Child.AllocatedWidth);
		}
		double x = Allocation.X;
		int width = base.Child.AllocatedWidth;
		if (delta >= 0.0)
		{
			width -= (int)delta;
			if (width < this.MinWidth)
			{
				this.pendingHorizontalDelta = this.MinWidth - width;
				width = this.MinWidth;
			}
			else
			{
				this.pendingHorizontalDelta = 0.0;
			}
			x += base.Child.AllocatedWidth - width;
		}
		else
		{
			x += (int)delta;
			float leftLimit = bounds.Left + 4f - (float)this.horizontalIgnoredWidth;
			if (x <= (double)leftLimit)
			{
				this.pendingHorizontalDelta = x;
				x = leftLimit;
			}
			else
			{
				this.pendingHorizontalDelta = 0.0;
			}
			width += (int)Math.Round((double)Allocation.X - x);
		}
		// The size is requested on the child, while the control itself is moved in the layout.
		base.Child.WidthRequest = width;
		if (respectMinimumSize)
		{
			// If the child's minimum width is larger than the requested width, x is recomputed so
			// the right edge stays where it was at that minimum. The returned width stays the
			// requested one.
			base.Child.GetPreferredWidthForHeight(Allocation.Height, out var minimumWidth, out var _);
			if (minimumWidth > width)
			{
				x = Allocation.X + base.Child.AllocatedWidth - minimumWidth;
			}
		}
		layout.Move(this, (int)Math.Round(x), Allocation.Y);
		return (x, width);
	}

	/// <summary>
	/// The vertical counterpart of MoveHorizontally: drags the top edge, and is blocked when the
	/// top is pinned.
	/// </summary>
	protected (double y, double height) MoveVertically(double delta, bool respectMinimumSize = false)
	{
		if (this.layout == null || this.PinnedTop)
		{
			return (Allocation.Y, base.Child.AllocatedHeight);
		}
		if (Math.Abs(this.pendingVerticalDelta) > Math.Abs(delta))
		{
			this.pendingVerticalDelta = delta;
			return (Allocation.Y, base.Child.AllocatedHeight);
		}
		double y = Allocation.Y;
		int height = base.Child.AllocatedHeight;
		if (delta >= 0.0)
		{
			height -= (int)delta;
			if (height < this.MinHeight)
			{
				this.pendingVerticalDelta = this.MinHeight - height;
				height = this.MinHeight;
			}
			else
			{
				this.pendingVerticalDelta = 0.0;
			}
			y += base.Child.AllocatedHeight - height;
		}
		else
		{
			y += (int)delta;
			float topLimit = bounds.Top + 4f - (float)this.verticalIgnoredHeight;
			if (y <= (double)topLimit)
			{
				y = topLimit;
				this.pendingVerticalDelta = y;
			}
			else
			{
				this.pendingVerticalDelta = 0.0;
			}
			height += (int)Math.Round((double)Allocation.Y - y);
		}
		base.Child.HeightRequest = height;
		if (respectMinimumSize)
		{
			base.Child.GetPreferredHeightForWidth(Allocation.Width, out var minimumHeight, out var _);
			if (minimumHeight > height)
			{
				y = Allocation.Y + base.Child.AllocatedHeight - minimumHeight;
			}
		}
		layout.Move(this, Allocation.X, (int)Math.Round(y));
		return (y, height);
	}

	/// <summary>
	/// Drags the right edge. Growth is capped at bounds.Right plus the ignored width minus 4, and
	/// shrinking stops at MinWidth. With X 300, outer width 150, child width 140, bounds.Right 500,
	/// nothing ignored and delta 60: the limit is 496, so available is 46, the width becomes 186
	/// and the pending delta becomes 14.
	/// </summary>
	protected int ResizeWidth(double delta)
	{
		if (this.layout == null || this.PinnedRight)
		{
			return base.Child.AllocatedWidth;
		}
		if (Math.Abs(this.pendingHorizontalDelta) > Math.Abs(delta))
		{
			this.pendingHorizontalDelta = delta;
			return base.Child.AllocatedWidth;
		}
		double width = base.Child.AllocatedWidth + delta;
		if (delta >= 0.0)
		{
			double outerWidth = AllocatedWidth + delta;
			float rightLimit = bounds.Right + (float)this.horizontalIgnoredWidth - 4f;
			if (Allocation.X + outerWidth > rightLimit)
			{
				float available = rightLimit - Allocation.X - AllocatedWidth;
				width = base.Child.AllocatedWidth + available;
				this.pendingHorizontalDelta = delta - available;
			}
			else
			{
				this.pendingHorizontalDelta = 0.0;
			}
		}
		else if (width < this.MinWidth)
		{
			this.pendingHorizontalDelta = delta + width - this.MinWidth;
			width = this.MinWidth;
		}
		else
		{
			this.pendingHorizontalDelta = 0.0;
		}
		base.Child.WidthRequest = (int)width;
		return (int)width;
	}

	/// <summary>
	/// The vertical counterpart of ResizeWidth, applied to the bottom edge, which is blocked when
	/// pinned.
	/// </summary>
	protected int ResizeHeight(double delta)
	{
		if (this.layout == null || this.PinnedBottom)
		{
			return base.Child.AllocatedHeight;
		}
		if (Math.Abs(this.pendingVerticalDelta) > Math.Abs(delta))
		{
			this.pendingVerticalDelta = delta;
			return base.Child.AllocatedHeight;
		}
		double height = base.Child.AllocatedHeight + delta;
		if (delta >= 0.0)
		{
			double outerHeight = AllocatedHeight + delta;
			float bottomLimit = bounds.Bottom + (float)this.verticalIgnoredHeight - 4f;
			if (Allocation.Y + outerHeight > bottomLimit)
			{
				float available = bottomLimit - Allocation.Y - AllocatedHeight;
				height = base.Child.AllocatedHeight + available;
				this.pendingVerticalDelta = delta - available;
			}
			else
			{
				this.pendingVerticalDelta = 0.0;
			}
		}
		else if (height < this.MinHeight)
		{
			this.pendingVerticalDelta = delta + height - this.MinHeight;
			height = this.MinHeight;
		}
		else
		{
			this.pendingVerticalDelta = 0.0;
		}
		base.Child.HeightRequest = (int)height;
		return (int)height;
	}

	/// <summary>
	/// Moves the size handler from the old layout to the new parent. Any parent that is not a
	/// Layout throws.
	/// </summary>
	protected override void OnParentSet(Widget previousParent)
	{
		if (this.layout != null)
		{
			((Widget)this.layout).SizeAllocated -= new SizeAllocatedHandler(this.OnLayoutSizeAllocated);
		}
		if (base.Parent != null)
		{
			layout = base.Parent as Layout ?? throw new InvalidOperationException("Floating Widget needs Layout Parent");
			((Widget)this.layout).SizeAllocated += new SizeAllocatedHandler(this.OnLayoutSizeAllocated);
			base.OnParentSet(previousParent);
		}
	}

	/// <summary>
	/// Pinned sides are recomputed from the layout's new allocation rather than from bounds. A free
	/// control moves only when it overhangs on an axis whose size changed. For example, if the
	/// layout width drops to 600 with X 550 and width 100, x becomes 500.
	/// </summary>
	private void OnLayoutSizeAllocated(object sender, SizeAllocatedArgs args)
	{
		bool widthChanged = args.Allocation.Width != lastLayoutWidth;
		bool heightChanged = args.Allocation.Height != lastLayoutHeight;
		if (!widthChanged && !heightChanged)
		{
			return;
		}
		lastLayoutWidth = args.Allocation.Width;
		lastLayoutHeight = args.Allocation.Height;
		bool needsMove = pinnedLeft || pinnedTop || pinnedRight || pinnedBottom;
		int x;
		if (pinnedLeft)
		{
			x = leftOffset;
		}
		else if (pinnedRight)
		{
			x = args.Allocation.Width - rightOffset - AllocatedWidth;
		}
		else
		{
			x = Allocation.X;
			if (widthChanged && Allocation.X + AllocatedWidth > args.Allocation.Width)
			{
				needsMove = true;
				x = args.Allocation.Width - AllocatedWidth;
			}
		}
		int y;
		if (pinnedTop)
		{
			y = topOffset;
		}
		else if (pinnedBottom)
		{
			y = args.Allocation.Height - bottomOffset - AllocatedHeight;
		}
		else
		{
			y = Allocation.Y;
			if (heightChanged && Allocation.Y + AllocatedHeight > args.Allocation.Height)
			{
				needsMove = true;
				y = args.Allocation.Height - AllocatedHeight;
			}
		}
		int clampedX = Math.Max(0, x);
		// Y is kept at least Margin - 5, and never below 0.
		int clampedY = Math.Max(Math.Max(Margin - 5, 0), y);
		// A target of exactly (0, 0) is skipped.
		if (needsMove && (clampedX != 0 || clampedY != 0))
		{
			layout.Move(this, clampedX, clampedY);
		}
	}
}
