/*
 * Hosts a movable, resizable panel inside a Gtk Layout: a 3x3 grid puts eight grab boxes around a
 * central frame that stacks a title bar over a content event box. Title-bar moves and grab-box
 * drags feed SetLayoutPosition and the four Update* resize helpers, which work out a new position
 * and size request, clamp them to the parent layout and the TopLimit floor, and apply them with
 * Layout.Move. Pinning a side fixes that coordinate at an offset from the parent's edge, and
 * parent resizes re-apply pins or pull the panel back inside. The isRepositioning and isDragging
 * flags keep OnSizeAllocated from adding its own shift while the panel is moving or resizing
 * itself. Positioning does nothing until the panel is added to a Layout, and resizing needs the
 * content child to be a Grid.
 */
using System;
using Gdk;
using Gtk;
using Velbebex.Common.Types.Drawing;
using GarraRio.GTK.Controls;
using System.Reactive.Disposables;
using PopupRelation = Velbebex.Services.PopupService.PopupRelation;

namespace GarraRioViews;

internal class FloatingPanel : ZOrderControl
{
    /// <summary>
    /// ApplyBodyStyle swaps between these two classes on contentBox; body_style has no top border
    /// so the body joins the title bar, while the other rounds all four corners for a panel with no
    /// title bar.
    /// </summary>
    private const string BodyStyleClass = "body_style";
    private const string NoTitleBarBodyStyleClass = "no_title_bar_body_style";
    /// <summary>
    /// Owns the title bar and the CSS provider, and both are disposed when Dispose runs with
    /// disposing true.
    /// </summary>
    private readonly CompositeDisposable disposables = new();
    private Grid outerGrid;
    private EventBox frameBox;
    private Grid frameGrid;
    private VelbebexTitleBar titleBar;
    private EventBox contentBox;
    private GrabBox topGrab;
    private GrabBox topRightGrab;
    private GrabBox rightGrab;
    private GrabBox bottomRightGrab;
    private GrabBox bottomGrab;
    private GrabBox bottomLeftGrab;
    private GrabBox leftGrab;
    private GrabBox topLeftGrab;
    /// <summary>
    /// Set by OnParentSet; while it is null, SetLayoutPosition, ShowContent and the resize helpers
    /// return without doing anything.
    /// </summary>
    protected Layout parentLayout;
    /// <summary>
    /// Starts true to match the body_style class that StyleSheet puts on contentBox at
    /// construction.
    /// </summary>
    private bool titleBarVisible = true;
    /// <summary>
    /// True while Minimize or ShowContent hides or shows the content and forces a layout pass; it
    /// stops OnSizeAllocated from moving the panel mid-change and stops either method from
    /// re-entering.
    /// </summary>
    private bool isRepositioning;
    /// <summary>
    /// Last parent size seen by OnParentResized; both start at 0, so the first non-empty allocation
    /// counts as a change.
    /// </summary>
    private int lastParentWidth;
    private int lastParentHeight;
    /// <summary>
    /// Each offset is the distance from the matching parent edge and only takes effect while that
    /// side is pinned.
    /// </summary>
    private int leftOffset;
    private int topOffset;
    private int rightOffset;
    private int bottomOffset;
    /// <summary>
    /// The pin setters keep left/right and top/bottom exclusive: pinning one side clears the
    /// opposite one.
    /// </summary>
    private bool pinnedLeft;
    private bool pinnedTop;
    private bool pinnedRight;
    private bool pinnedBottom;
    /// <summary>
    /// Defaults to false, so InitializeWidgets creates every grab box insensitive.
    /// </summary>
    private bool grabBoxesEnabled;
    /// <summary>
    /// Drag distance left over after a clamp to a minimum size or the parent edge. A later delta is
    /// applied only if its magnitude is at least this; a smaller one is not applied and simply
    /// replaces the stored value. Both reset to 0 on Grabbed.
    /// </summary>
    private double pendingWidthDelta;
    private double pendingHeightDelta;
    /// <summary>
    /// True between Grabbed and Released, so OnSizeAllocated does not shift the panel during an
    /// edge resize.
    /// </summary>
    private bool isDragging;
    /// <summary>
    /// -1 means no size has been dragged yet; the resize helpers record the grid size here, Restore
    /// passes it to SetContentSize, and that method skips any dimension still at -1.
    /// </summary>
    private int lastContentHeight = -1;
    private int lastContentWidth = -1;
    /// <summary>
    /// Vertical floor: SetLayoutPosition and OnParentResized never place the panel above
    /// max(TopLimit - 5, 0).
    /// </summary>
    private int topLimit;
    /// <summary>
    /// Used as the size request of the content box on restore and as the smallest grid size the
    /// edge resizes allow.
    /// </summary>
    private int restoredWidth;
    private int restoredHeight;
    /// <summary>
    /// Given to the content child on collapse, while the content box request drops to 0.
    /// </summary>
    private int collapsedWidth;
    private int collapsedHeight;

    public event System.Action Minimized;

    public event System.Action Restored;

    public event System.Action Collapsed;

    public event System.Action Closed;

    /// <summary>
    /// Order matters: the widgets must exist before ConnectEvents subscribes to them and before
    /// StyleSheet themes them.
    /// </summary>
    public FloatingPanel(ZOrderControlManager manager, int zOrder)
        : base(manager, zOrder)
    {
        InitializeWidgets();
        ConnectEvents();
        StyleSheet();
    }

    public string Title
    {
        get => titleBar.Title;
        set => titleBar.Title = value;
    }

    public bool Minimizable
    {
        get => titleBar.CanMinimize;
        set => titleBar.CanMinimize = value;
    }

    public bool Restorable => titleBar.CanRestore;

    public bool Collapsible
    {
        get => titleBar.CanCollapse;
        set => titleBar.CanCollapse = value;
    }

    public bool GrabEnabled
    {
        // True only when the title bar can grab and at least one axis is free of pins. With
        // pinnedLeft alone it stays true because the vertical axis is free; with pinnedLeft and
        // pinnedTop it is false.
        get => titleBar.CanGrab && (!pinnedLeft && !pinnedRight || !pinnedTop && !pinnedBottom);
        set => titleBar.CanGrab = value;
    }

    public bool Closable
    {
        get => titleBar.CanClose;
        set => titleBar.CanClose = value;
    }

    public bool TitleBarVisible
    {
        get => titleBarVisible;
        set
        {
            // NoShowAll keeps a later ShowAll on the panel from making a hidden title bar visible
            // again, and clearing it lets ShowAll reach the title bar once more.
            titleBarVisible = value;
            if (titleBarVisible)
            {
                titleBar.NoShowAll = false;
                titleBar.Show();
            }
            else
            {
                titleBar.NoShowAll = true;
                titleBar.Hide();
            }

            // Switches the content box border so it draws a full rounded frame when it stands
            // alone.
            ApplyBodyStyle();
        }
    }

    public bool GrabBoxesEnabled
    {
        get => grabBoxesEnabled;
        set
        {
            // Insensitive grab boxes ignore input; every grab handler also checks this flag.
            grabBoxesEnabled = value;
            topGrab.Sensitive = value;
            topRightGrab.Sensitive = value;
            rightGrab.Sensitive = value;
            bottomRightGrab.Sensitive = value;
            bottomGrab.Sensitive = value;
            bottomLeftGrab.Sensitive = value;
            leftGrab.Sensitive = value;
            topLeftGrab.Sensitive = value;
        }
    }

    public int RestoredWidth
    {
        get => restoredWidth;
        set => restoredWidth = value;
    }

    public int RestoredHeight
    {
        get => restoredHeight;
        set => restoredHeight = value;
    }

    public int CollapsedWidth
    {
        get => collapsedWidth;
        set => collapsedWidth = value;
    }

    public int CollapsedHeight
    {
        get => collapsedHeight;
        set => collapsedHeight = value;
    }

    public Container ContentBox => contentBox;

    public int TopLimit
    {
        get => topLimit;
        set
        {
            // Returns early when the value is unchanged, so no reposition is made; the offset
            // setters below have no such check and always reposition.
            if (topLimit == value)
            {
                return;
            }

            topLimit = value;
            // A zero delta re-evaluates placement only: pinned sides snap to their offsets and
            // free sides are clamped into the parent.
            SetLayoutPosition(0, 0);
        }
    }

    public int LeftOffset
    {
        get => leftOffset;
        set
        {
            leftOffset = value;
            SetLayoutPosition(0, 0);
        }
    }

    public bool PinnedLeft
    {
        get => pinnedLeft;
        set
        {
            pinnedLeft = value;
            // Pinning left clears a right pin, because SetLayoutPosition checks left before right
            // and would otherwise ignore the right pin.
            if (value && pinnedRight)
            {
                pinnedRight = false;
            }

            SetLayoutPosition(0, 0);
        }
    }

    public int TopOffset
    {
        get => topOffset;
        set
        {
            topOffset = value;
            SetLayoutPosition(0, 0);
        }
    }

    public bool PinnedTop
    {
        get => pinnedTop;
        set
        {
            pinnedTop = value;
            if (value && pinnedBottom)
            {
                pinnedBottom = false;
            }

            SetLayoutPosition(0, 0);
        }
    }

    public int RightOffset
    {
        get => rightOffset;
        set
        {
            rightOffset = value;
            SetLayoutPosition(0, 0);
        }
    }

    public bool PinnedRight
    {
        get => pinnedRight;
        set
        {
            pinnedRight = value;
            if (value && pinnedLeft)
            {
                pinnedLeft = false;
            }

            SetLayoutPosition(0, 0);
        }
    }

    public int BottomOffset
    {
        get => bottomOffset;
        set
        {
            bottomOffset = value;
            SetLayoutPosition(0, 0);
        }
    }

    public bool PinnedBottom
    {
        get => pinnedBottom;
        set
        {
            pinnedBottom = value;
            if (value && pinnedTop)
            {
                pinnedTop = false;
            }

            SetLayoutPosition(0, 0);
        }
    }

    public Widget[] ChildWidgets => contentBox.Children;

    public Widget ContentChild
    {
        get => contentBox.Child;
        set => contentBox.Child = value;
    }

    private void InitializeWidgets()
    {
        // Outer grid layout: corners and edges of the 3x3 grid are grab boxes, each given the
        // PopupRelation flags of its side or corner, and cell (1,1) holds the frame.
        var widget = new Grid { ColumnHomogeneous = false, ColumnSpacing = 0, RowHomogeneous = false, RowSpacing = 0 };
        // GrabBoxesEnabled still reads its false default here, so all eight boxes start disabled.
        var grabBox = new GrabBox(PopupRelation.Top | PopupRelation.Left) { Sensitive = GrabBoxesEnabled };
        var grabBox2 = new GrabBox(PopupRelation.Top) { Sensitive = GrabBoxesEnabled };
        var grabBox3 = new GrabBox(PopupRelation.Top | PopupRelation.Right) { Sensitive = GrabBoxesEnabled };
        var grabBox4 = new GrabBox(PopupRelation.Right) { Sensitive = GrabBoxesEnabled };
        var grabBox5 = new GrabBox(PopupRelation.Bottom | PopupRelation.Right) { Sensitive = GrabBoxesEnabled };
        var grabBox6 = new GrabBox(PopupRelation.Bottom) { Sensitive = GrabBoxesEnabled };
        var grabBox7 = new GrabBox(PopupRelation.Bottom | PopupRelation.Left) { Sensitive = GrabBoxesEnabled };
        var grabBox8 = new GrabBox(PopupRelation.Left) { Sensitive = GrabBoxesEnabled };
        widget.Attach(grabBox, 0, 0, 1, 1);
        widget.Attach(grabBox2, 1, 0, 1, 1);
        widget.Attach(grabBox3, 2, 0, 1, 1);
        widget.Attach(grabBox4, 2, 1, 1, 1);
        widget.Attach(grabBox5, 2, 2, 1, 1);
        widget.Attach(grabBox6, 1, 2, 1, 1);
        widget.Attach(grabBox7, 0, 2, 1, 1);
        widget.Attach(grabBox8, 0, 1, 1, 1);
        outerGrid = widget;
        topLeftGrab = grabBox;
        topGrab = grabBox2;
        topRightGrab = grabBox3;
        rightGrab = grabBox4;
        bottomRightGrab = grabBox5;
        bottomGrab = grabBox6;
        bottomLeftGrab = grabBox7;
        leftGrab = grabBox8;
        // The frame is an event box wrapping a grid with the title bar in row 0 and the content
        // event box in row 1.
        var eventBox = new EventBox();
        var grid = new Grid { Margin = 0 };
        eventBox.Child = grid;
        var velbebexTitleBar = new VelbebexTitleBar { CanLock = false };
        // Added to disposables so the title bar is disposed along with the panel.
        disposables.Add(velbebexTitleBar);
        grid.Attach(velbebexTitleBar, 0, 0, 1, 1);
        var eventBox2 = new EventBox();
        grid.Attach(eventBox2, 0, 1, 1, 1);
        widget.Attach(eventBox, 1, 1, 1, 1);
        frameBox = eventBox;
        frameGrid = grid;
        titleBar = velbebexTitleBar;
        contentBox = eventBox2;
        // The outer grid becomes the panel's single child.
        Child = widget;
    }

    private void ConnectEvents()
    {
        titleBar.MoveBy += EventVelbebexTitleBar_MoveBy;
        titleBar.Restore += EventVelbebexTitleBar_Restore;
        titleBar.Close += EventVelbebexTitleBar_Close;
        titleBar.Minimize += EventVelbebexTitleBar_Minimize;
        titleBar.Collapse += EventVelbebexTitleBar_Collapse;
        // All eight boxes share the Grabbed and Released handlers, while each has its own Dragged
        // handler because every edge maps the delta onto different resize helpers.
        topLeftGrab.Grabbed += EventGrabBox_Grabbed;
        topGrab.Grabbed += EventGrabBox_Grabbed;
        topRightGrab.Grabbed += EventGrabBox_Grabbed;
        rightGrab.Grabbed += EventGrabBox_Grabbed;
        bottomRightGrab.Grabbed += EventGrabBox_Grabbed;
        bottomGrab.Grabbed += EventGrabBox_Grabbed;
        bottomLeftGrab.Grabbed += EventGrabBox_Grabbed;
        leftGrab.Grabbed += EventGrabBox_Grabbed;
        topLeftGrab.Dragged += EventGrabBox_TopLeft_Dragged;
        topGrab.Dragged += EventGrabBox_Top_Dragged;
        topRightGrab.Dragged += EventGrabBox_TopRight_Dragged;
        rightGrab.Dragged += EventGrabBox_Right_Dragged;
        bottomRightGrab.Dragged += EventGrabBox_BottomRight_Dragged;
        bottomGrab.Dragged += EventGrabBox_Bottom_Dragged;
        bottomLeftGrab.Dragged += EventGrabBox_BottomLeft_Dragged;
        leftGrab.Dragged += EventGrabBox_Left_Dragged;
        topLeftGrab.Released += EventGrabBox_Released;
        topGrab.Released += EventGrabBox_Released;
        topRightGrab.Released += EventGrabBox_Released;
        rightGrab.Released += EventGrabBox_Released;
        bottomRightGrab.Released += EventGrabBox_Released;
        bottomGrab.Released += EventGrabBox_Released;
        bottomLeftGrab.Released += EventGrabBox_Released;
        leftGrab.Released += EventGrabBox_Released;
    }

    private void DisconnectEvents()
    {
        titleBar.Minimize -= EventVelbebexTitleBar_Minimize;
        titleBar.Close -= EventVelbebexTitleBar_Close;
        titleBar.Restore -= EventVelbebexTitleBar_Restore;
        titleBar.MoveBy -= EventVelbebexTitleBar_MoveBy;
        topLeftGrab.Grabbed -= EventGrabBox_Grabbed;
        topGrab.Grabbed -= EventGrabBox_Grabbed;
        topRightGrab.Grabbed -= EventGrabBox_Grabbed;
        rightGrab.Grabbed -= EventGrabBox_Grabbed;
        bottomRightGrab.Grabbed -= EventGrabBox_Grabbed;
        bottomGrab.Grabbed -= EventGrabBox_Grabbed;
        bottomLeftGrab.Grabbed -= EventGrabBox_Grabbed;
        leftGrab.Grabbed -= EventGrabBox_Grabbed;
        topLeftGrab.Dragged -= EventGrabBox_TopLeft_Dragged;
        topGrab.Dragged -= EventGrabBox_Top_Dragged;
        topRightGrab.Dragged -= EventGrabBox_TopRight_Dragged;
        rightGrab.Dragged -= EventGrabBox_Right_Dragged;
        bottomRightGrab.Dragged -= EventGrabBox_BottomRight_Dragged;
        bottomGrab.Dragged -= EventGrabBox_Bottom_Dragged;
        bottomLeftGrab.Dragged -= EventGrabBox_BottomLeft_Dragged;
        leftGrab.Dragged -= EventGrabBox_Left_Dragged;
        topLeftGrab.Released -= EventGrabBox_Released;
        topGrab.Released -= EventGrabBox_Released;
        topRightGrab.Released -= EventGrabBox_Released;
        rightGrab.Released -= EventGrabBox_Released;
        bottomRightGrab.Released -= EventGrabBox_Released;
        bottomGrab.Released -= EventGrabBox_Released;
        bottomLeftGrab.Released -= EventGrabBox_Released;
        leftGrab.Released -= EventGrabBox_Released;
    }

    private void StyleSheet()
    {
        // Template with {{...}} placeholders passed to ThemeCssProvider; it defines floater_style
        // for the frame, title_bar_style, and the two body classes that ApplyBodyStyle swaps.
        var cssProvider = new ThemeCssProvider("\r\n.floater_style {\r\n  border: 1px solid {{GridLineColor}};\r\n  background-color: {{DialogBackgroundColor}};\r\n  border-radius: {{$largeCornerRadius}};\r\n  color: {{DialogForegroundColor}};\r\n}\r\n\r\n.title_bar_style {\r\n  background-color: {{DialogTitleBackgroundColor}};\r\n  color: {{DialogTitleForegroundColor}};\r\n  border-top-left-radius: {{$largeCornerRadius}};\r\n  border-top-right-radius: {{$largeCornerRadius}};\r\n}\r\n\r\n.body_style {\r\n  border: 1px solid {{GridLineColor}};\r\n  border-top-width: 0px;\r\n  background-color: {{DialogBackgroundColor}};\r\n  border-bottom-left-radius: {{$largeCornerRadius}};\r\n  border-bottom-right-radius: {{$largeCornerRadius}};\r\n}\r\n\r\n.no_title_bar_body_style {\r\n  border: 1px solid {{GridLineColor}};\r\n  background-color: {{DialogBackgroundColor}};\r\n  border-bottom-left-radius: {{$largeCornerRadius}};\r\n  border-bottom-right-radius: {{$largeCornerRadius}};\r\n  border-top-left-radius: {{$largeCornerRadius}};\r\n  border-top-right-radius: {{$largeCornerRadius}};\r\n}\r\n", null);
        cssProvider.ThemeWidget(frameBox, "floater_style", false);
        cssProvider.ThemeWidget(titleBar, "title_bar_style", false);
        // contentBox starts with body_style because the title bar is visible by default.
        cssProvider.ThemeWidget(contentBox, BodyStyleClass, false);
        // The provider is kept in disposables so it is disposed with the panel.
        disposables.Add(cssProvider);
    }

    private void ApplyBodyStyle()
    {
        if (titleBarVisible)
        {
            // The old class is removed before the new one is added, so the content box carries
            // exactly one body class at a time.
            contentBox.StyleContext.RemoveClass(NoTitleBarBodyStyleClass);
            contentBox.StyleContext.AddClass(BodyStyleClass);
        }
        else
        {
            contentBox.StyleContext.RemoveClass(BodyStyleClass);
            contentBox.StyleContext.AddClass(NoTitleBarBodyStyleClass);
        }
    }

    private void EventVelbebexTitleBar_Close()
    {
        // Close only hides the panel; it stays in the layout and can be shown again. Closed is
        // raised after hiding.
        Visible = false;
        Closed?.Invoke();
    }

    private void EventVelbebexTitleBar_MoveBy(int dx, int dy)
    {
        // Title-bar drag deltas go straight to SetLayoutPosition, which clamps them, so dragging
        // past a parent edge stops the panel at that edge.
        SetLayoutPosition(dx, dy);
    }

    private void EventVelbebexTitleBar_Restore()
    {
        // Restored is raised before sizing. SetContentSize gives the content box the Restored size
        // request and the child its last dragged size, then ShowContent shows the content and
        // moves the panel back into bounds.
        Restored?.Invoke();
        SetContentSize(lastContentWidth, lastContentHeight, RestoredWidth, RestoredHeight);
        ShowContent();
    }

    private void EventVelbebexTitleBar_Minimize()
    {
        // Prevents re-entry while a minimize or show is already moving the panel.
        if (isRepositioning)
        {
            return;
        }

        isRepositioning = true;
        // The width is read before hiding; CheckResize makes the layout re-allocate at once so
        // AllocatedWidth reflects the hidden content, and the panel then shifts right by the lost
        // width so its right edge stays put. For example, 400 wide shrinking to 150 gives dx =
        // 250.
        var allocatedWidth = AllocatedWidth;
        contentBox.Hide();
        parentLayout.CheckResize();
        var dx = allocatedWidth - AllocatedWidth;
        SetLayoutPosition(dx, 0);
        Minimized?.Invoke();
        isRepositioning = false;
    }

    private void EventVelbebexTitleBar_Collapse()
    {
        Collapsed?.Invoke();
        // The content box request drops to 0 so only the child's collapsed size request applies,
        // then ShowContent repositions.
        SetContentSize(CollapsedWidth, CollapsedHeight, 0, 0);
        ShowContent();
    }

    private void EventGrabBox_Grabbed()
    {
        if (!GrabBoxesEnabled)
        {
            return;
        }

        isDragging = true;
        // Clears any leftover from an earlier drag so the first deltas of this drag are applied.
        pendingWidthDelta = (pendingHeightDelta = 0.0);
    }

    private void EventGrabBox_Released()
    {
        if (GrabBoxesEnabled)
        {
            isDragging = false;
        }
    }

    private void EventGrabBox_Left_Dragged(SizeF delta)
    {
        if (GrabBoxesEnabled && parentLayout != null)
        {
            UpdateWidthFromLeft(delta.Width);
        }
    }

    private void EventGrabBox_TopLeft_Dragged(SizeF delta)
    {
        if (!GrabBoxesEnabled || parentLayout == null)
        {
            return;
        }

        // Width goes first and CheckResize re-allocates so Allocation.X holds the new position;
        // without it, the height step's Move would pass the old X and undo the horizontal move.
        // QueueResizeNoRedraw delays drawing until the final QueueResize.
        UpdateWidthFromLeft(delta.Width);
        parentLayout.CheckResize();
        QueueResizeNoRedraw();
        UpdateHeightFromTop(delta.Height);
        parentLayout.CheckResize();
        QueueResize();
    }

    private void EventGrabBox_Top_Dragged(SizeF delta)
    {
        if (GrabBoxesEnabled)
        {
            UpdateHeightFromTop(delta.Height);
        }
    }

    private void EventGrabBox_TopRight_Dragged(SizeF delta)
    {
        if (!GrabBoxesEnabled || parentLayout == null)
        {
            return;
        }

        UpdateWidthFromRight(delta.Width);
        parentLayout.CheckResize();
        QueueResizeNoRedraw();
        UpdateHeightFromTop(delta.Height);
        parentLayout.CheckResize();
        QueueResize();
    }

    private void EventGrabBox_Right_Dragged(SizeF delta)
    {
        if (GrabBoxesEnabled)
        {
            UpdateWidthFromRight(delta.Width);
        }
    }

    private void EventGrabBox_BottomRight_Dragged(SizeF delta)
    {
        if (!GrabBoxesEnabled || parentLayout == null)
        {
            return;
        }

        UpdateWidthFromRight(delta.Width);
        parentLayout.CheckResize();
        QueueResizeNoRedraw();
        UpdateHeightFromBottom(delta.Height);
        parentLayout.CheckResize();
        QueueResize();
    }

    private void EventGrabBox_Bottom_Dragged(SizeF delta)
    {
        if (GrabBoxesEnabled)
        {
            UpdateHeightFromBottom(delta.Height);
        }
    }

    private void EventGrabBox_BottomLeft_Dragged(SizeF delta)
    {
        if (!GrabBoxesEnabled || parentLayout == null)
        {
            return;
        }

        UpdateWidthFromLeft(delta.Width);
        parentLayout.CheckResize();
        QueueResizeNoRedraw();
        UpdateHeightFromBottom(delta.Height);
        parentLayout.CheckResize();
        QueueResize();
    }

    public void SetOffsets(int left, int top, int right, int bottom)
    {
        leftOffset = left;
        topOffset = top;
        rightOffset = right;
        bottomOffset = bottom;
        // Only pinned panels move; an unpinned panel keeps its position even though the offsets
        // change.
        if (pinnedLeft || pinnedTop || pinnedRight || pinnedBottom)
        {
            SetLayoutPosition(0, 0);
        }
    }

    public void SetContent(Widget widget)
    {
        // The resize helpers act only when this child is a Grid; any other widget is shown but
        // cannot be resized by dragging.
        contentBox.Child = widget;
    }

    public void RemoveContent(Widget widget)
    {
        // Clears the content only when the given widget is the current child; any other widget is
        // ignored.
        if (contentBox?.Child?.Equals(widget) == true)
        {
            contentBox.Child = null;
        }
    }

    protected override void OnSizeAllocated(Gdk.Rectangle allocation)
    {
        base.OnSizeAllocated(allocation);
        // After each allocation the panel is pulled back into view, but not during its own
        // repositioning, while minimized, or while an edge drag is active.
        if (!isRepositioning && !titleBar.IsMinimized && !isDragging)
        {
            // Negative only when the content is wider than the title bar; for example, a title bar
            // of 200 and content of 300 gives dx = -100, moving the panel 100 left. Positive
            // values are dropped.
            var dx = (pinnedLeft || pinnedRight) ? 0 : (titleBar.AllocatedWidth - contentBox.AllocatedWidth);
            if (dx > 0)
            {
                dx = 0;
            }

            // Negative when the panel's bottom passes the parent's bottom. For example, parent 600
            // high, content 400 plus title 30 at Y 250 gives dy = -80, moving it up 80.
            var dy = (pinnedTop || pinnedBottom) ? 0 : (parentLayout.AllocatedHeight - (contentBox.AllocatedHeight + titleBar.AllocatedHeight + Allocation.Y));
            if (dy > 0)
            {
                dy = 0;
            }

            SetLayoutPosition(dx, dy);
        }
    }

    protected override void OnShown()
    {
        base.OnShown();
        // On show, pinned panels snap to their offsets before being raised.
        if (pinnedLeft || pinnedTop || pinnedRight || pinnedBottom)
        {
            SetLayoutPosition(0, 0);
        }

        Raise();
    }

    protected override bool OnFocusInEvent(EventFocus evnt)
    {
        Raise();
        return base.OnFocusInEvent(evnt);
    }

    protected override void OnParentSet(Widget previousParent)
    {
        // Detaches from the previous layout first so a reparented panel stops reacting to that
        // layout's resizes.
        if (parentLayout != null)
        {
            parentLayout.SizeAllocated -= OnParentResized;
        }

        if (Parent == null)
        {
            return;
        }

        var layout = Parent as Layout;
        // Any parent other than a Layout is rejected, because positioning depends on Layout.Move
        // and the layout's allocation.
        parentLayout = layout ?? throw new InvalidOperationException("Floating Widget needs Layout Parent");
        parentLayout.SizeAllocated += OnParentResized;
        base.OnParentSet(previousParent);
    }

    private void OnParentResized(object sender, SizeAllocatedArgs args)
    {
        // Allocations that keep the same size are ignored, so the panel is not moved on every
        // layout pass.
        var widthChanged = args.Allocation.Width != lastParentWidth;
        var heightChanged = args.Allocation.Height != lastParentHeight;
        if (!(widthChanged || heightChanged))
        {
            return;
        }

        lastParentWidth = args.Allocation.Width;
        lastParentHeight = args.Allocation.Height;
        // Pinned panels are always re-placed; unpinned ones move only when they would overflow the
        // parent on an axis whose size changed.
        var needsMove = pinnedLeft || pinnedTop || pinnedRight || pinnedBottom;
        int x;
        if (pinnedLeft)
        {
            x = leftOffset;
        }
        else if (pinnedRight)
        {
            // For example, a parent 1000 wide, rightOffset 20 and a panel 300 wide give x = 680.
            x = args.Allocation.Width - rightOffset - AllocatedWidth;
        }
        else
        {
            x = Allocation.X;
            // For example, X 700 and width 300 when the parent shrinks to 900: the right edge at
            // 1000 overflows, so x = 600.
            if (widthChanged && (Allocation.X + AllocatedWidth) > args.Allocation.Width)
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
            if (heightChanged && (Allocation.Y + AllocatedHeight) > args.Allocation.Height)
            {
                needsMove = true;
                y = args.Allocation.Height - AllocatedHeight;
            }
        }

        var clampedX = Math.Max(0, x);
        // With TopLimit 40, y is at least 35; with TopLimit 0, y is at least 0.
        var clampedY = Math.Max(Math.Max(TopLimit - 5, 0), y);
        // When both clamped coordinates are 0, no move is made.
        if (needsMove && (clampedX != 0 || clampedY != 0))
        {
            parentLayout.Move(this, clampedX, clampedY);
        }
    }

    private void ShowContent()
    {
        // Content stays hidden while the title bar reports it is minimized; the method also skips
        // during another reposition and when there is no parent.
        if (titleBar.IsMinimized || isRepositioning || parentLayout == null)
        {
            return;
        }

        if (Window?.Display != null)
        {
            // The panel cursor is reset to the default and later copied to the content window.
            Window.Cursor = new Gdk.Cursor(Window.Display, "default");
        }

        isRepositioning = true;
        // The title-bar width is read before showing the content; after CheckResize, dx is that
        // width minus the content width. For example, 150 and 400 give dx = -250, so a wider body
        // grows the panel leftward.
        var width = titleBar.AllocatedWidth;
        contentBox.Show();
        parentLayout.CheckResize();
        var dx = (pinnedLeft || pinnedRight) ? 0 : (width - contentBox.AllocatedWidth);
        var dy = (pinnedTop || pinnedBottom) ? 0 : (parentLayout.AllocatedHeight - (contentBox.AllocatedHeight + titleBar.AllocatedHeight + Allocation.Y));
        if (dy > 0)
        {
            dy = 0;
        }

        SetLayoutPosition(dx, dy);
        isRepositioning = false;
        if (contentBox.Window != null && Window?.Cursor != null)
        {
            contentBox.Window.Cursor = Window.Cursor;
        }
    }

    /// <summary>
    /// A content size of -1 leaves that dimension of the child unchanged, and width/height become
    /// the content box's own size request, where 0 sets no minimum. The child at index 0 must
    /// exist.
    /// </summary>
    private void SetContentSize(int contentWidth, int contentHeight, int width = 0, int height = 0)
    {
        if (ContentBox == null)
        {
            return;
        }

        ContentBox.WidthRequest = width;
        ContentBox.HeightRequest = height;
        if (contentWidth != -1)
        {
            ContentBox.Children[0].WidthRequest = contentWidth;
        }

        if (contentHeight != -1)
        {
            ContentBox.Children[0].HeightRequest = contentHeight;
        }
    }

    /// <summary>
    /// On a pinned axis the delta is ignored. On a free axis the delta is added, overflow past the
    /// right or bottom edge is pulled back, and then the floors 0 and TopLimit - 5 win. For
    /// example, a parent 800 wide and a panel 300 wide at X 600 with dx 50 gives x = 500; a panel
    /// wider than its parent ends at x = 0.
    /// </summary>
    private void SetLayoutPosition(int dx, int dy)
    {
        if (parentLayout == null)
        {
            return;
        }

        int x;
        if (pinnedLeft)
        {
            x = leftOffset;
        }
        else if (pinnedRight)
        {
            x = parentLayout.AllocatedWidth - rightOffset - AllocatedWidth;
        }
        else
        {
            x = Allocation.X + dx;
            if ((x + AllocatedWidth) > parentLayout.AllocatedWidth)
            {
                x = parentLayout.AllocatedWidth - AllocatedWidth;
            }
        }

        int y;
        if (pinnedTop)
        {
            y = topOffset;
        }
        else if (pinnedBottom)
        {
            y = parentLayout.AllocatedHeight - bottomOffset - AllocatedHeight;
        }
        else
        {
            y = Allocation.Y + dy;
            if ((y + AllocatedHeight) > parentLayout.AllocatedHeight)
            {
                y = parentLayout.AllocatedHeight - AllocatedHeight;
            }
        }

        parentLayout.Move(this, Math.Max(0, x), Math.Max(Math.Max(TopLimit - 5, 0), y));
    }

    /// <summary>
    /// Left-edge resize: a positive delta moves the edge right and shrinks the grid, a negative one
    /// grows it leftward. For example, a grid 400 wide at X 100 with delta 50 gives width 350 and x
    /// 150, or width 380, x 120 and pending 30 when RestoredWidth is 380. Delta -150 gives x = -50,
    /// which is clamped to 0 with pending -50, and width 500.
    /// </summary>
    private void UpdateWidthFromLeft(double delta)
    {
        if (parentLayout == null || PinnedLeft || ContentBox.Children.Length == 0)
        {
            return;
        }

        if (ContentBox.Children[0] is not Grid grid)
        {
            return;
        }

        // Applies the delta only when it is at least as large as any leftover from an earlier
        // clamp; otherwise it only stores the delta.
        if (Math.Abs(pendingWidthDelta) <= Math.Abs(delta))
        {
            var x = Allocation.X;
            var width = grid.AllocatedWidth;
            if (delta >= 0.0)
            {
                width -= (int)delta;
                if (width < RestoredWidth)
                {
                    pendingWidthDelta = RestoredWidth - width;
                    width = RestoredWidth;
                }
                else
                {
                    pendingWidthDelta = 0.0;
                }

                x += grid.AllocatedWidth - width;
            }
            else
            {
                x += (int)delta;
                if (x <= 0)
                {
                    pendingWidthDelta = x;
                    x = 0;
                }
                else
                {
                    pendingWidthDelta = 0.0;
                }

                width += Allocation.X - x;
            }

            parentLayout.Move(this, x, Allocation.Y);
            // Saved so Restore can bring back the dragged width.
            lastContentWidth = width;
            grid.WidthRequest = width;
        }
        else
        {
            pendingWidthDelta = delta;
        }
    }

    /// <summary>
    /// Top-edge resize, following the same rules as the left edge. When growing upward, y also may
    /// not go above TopLimit - 5; for example, with TopLimit 40 a target y of 20 becomes 35 and the
    /// height grows only by Allocation.Y - 35.
    /// </summary>
    private void UpdateHeightFromTop(double delta)
    {
        if (parentLayout == null || PinnedTop || ContentBox.Children.Length == 0)
        {
            return;
        }

        if (ContentBox.Children[0] is not Grid grid)
        {
            return;
        }

        if (Math.Abs(pendingHeightDelta) <= Math.Abs(delta))
        {
            var y = Allocation.Y;
            var height = grid.AllocatedHeight;
            if (delta >= 0.0)
            {
                height -= (int)delta;
                if (height < RestoredHeight)
                {
                    pendingHeightDelta = RestoredHeight - height;
                    height = RestoredHeight;
                }
                else
                {
                    pendingHeightDelta = 0.0;
                }

                y += grid.AllocatedHeight - height;
            }
            else
            {
                y += (int)delta;
                if (y <= 0)
                {
                    pendingHeightDelta = y;
                    y = 0;
                }
                else
                {
                    pendingHeightDelta = 0.0;
                }

                y = ((y > Math.Max(TopLimit - 5, -1)) ? y : Math.Max(TopLimit - 5, -1));
                height += Allocation.Y - y;
            }

            parentLayout.Move(this, Allocation.X, y);
            lastContentHeight = height;
            grid.HeightRequest = height;
        }
        else
        {
            pendingHeightDelta = delta;
        }
    }

    /// <summary>
    /// Right-edge resize: the position is never changed, and a positive delta grows the grid up to
    /// the parent's right edge. For example, a parent 1000 wide, X 500, panel 400, grid 380 and
    /// delta 200 leave 100 free, giving a grid of 480 and pending 100. A shrink below RestoredWidth
    /// holds the width at RestoredWidth.
    /// </summary>
    private void UpdateWidthFromRight(double delta)
    {
        if (parentLayout == null || PinnedRight || ContentBox.Children.Length == 0)
        {
            return;
        }

        if (ContentBox.Children[0] is not Grid grid)
        {
            return;
        }

        if (Math.Abs(pendingWidthDelta) <= Math.Abs(delta))
        {
            var width = grid.AllocatedWidth + delta;
            if (delta >= 0.0)
            {
                var newWidth = AllocatedWidth + delta;
                if ((double)Allocation.X + newWidth > parentLayout.AllocatedWidth)
                {
                    var available = parentLayout.AllocatedWidth - Allocation.X - AllocatedWidth;
                    width = grid.AllocatedWidth + available;
                    pendingWidthDelta = delta - available;
                }
                else
                {
                    pendingWidthDelta = 0.0;
                }
            }
            else if (width < RestoredWidth)
            {
                pendingWidthDelta = delta + width - RestoredWidth;
                width = RestoredWidth;
            }
            else
            {
                pendingWidthDelta = 0.0;
            }

            lastContentWidth = (int)width;
            grid.WidthRequest = (int)width;
        }
        else
        {
            pendingWidthDelta = delta;
        }
    }

    /// <summary>
    /// Bottom-edge resize, the vertical twin of UpdateWidthFromRight: growth stops at the parent's
    /// bottom edge and shrinking stops at RestoredHeight.
    /// </summary>
    private void UpdateHeightFromBottom(double delta)
    {
        if (parentLayout == null || PinnedBottom || ContentBox.Children.Length == 0)
        {
            return;
        }

        if (ContentBox.Children[0] is not Grid grid)
        {
            return;
        }

        if (Math.Abs(pendingHeightDelta) <= Math.Abs(delta))
        {
            var height = grid.AllocatedHeight + delta;
            if (delta >= 0.0)
            {
                var newHeight = AllocatedHeight + delta;
                if ((double)Allocation.Y + newHeight > parentLayout.AllocatedHeight)
                {
                    var available = parentLayout.AllocatedHeight - Allocation.Y - AllocatedHeight;
                    height = grid.AllocatedHeight + available;
                    pendingHeightDelta = delta - available;
                }
                else
                {
                    pendingHeightDelta = 0.0;
                }
            }
            else if (height < RestoredHeight)
            {
                pendingHeightDelta = delta + height - RestoredHeight;
                height = RestoredHeight;
            }
            else
            {
                pendingHeightDelta = 0.0;
            }

            lastContentHeight = (int)height;
            grid.HeightRequest = (int)height;
        }
        else
        {
            pendingHeightDelta = delta;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Handlers are unsubscribed before the owned title bar and CSS provider are disposed,
            // so no disposed widget's events reach this panel.
            DisconnectEvents();
            disposables.Dispose();
        }

        base.Dispose(disposing);
    }
}
