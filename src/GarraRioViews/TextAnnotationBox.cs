/*
 * Shows one text annotation as a floating, editable text box over a drawing area and keeps a
 * TextAnnotationViewModel in step with the user's typing, moves and resizes. The constructor seeds
 * a BehaviorSubject with the view model's Bounds, and each value it emits repositions the box by
 * turning the model's proportional position into layout pixels through ProportionalCoordinatesMap.
 * Focusing the text view expands the box, showing resize handles and delete and add-arrow buttons;
 * losing focus collapses it again. Corner and edge handles resize the box and the four side strips
 * move it, each drag handler writing what it changed back to the model, and Release writes the
 * final position and allocated size. Widgets, the CSS provider and event unsubscriptions are
 * collected in m_compositeDisposable and released in Dispose.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Gdk;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Reactive.Annotations;
using Velbebex.Services;
using PopupService = Velbebex.Services.PopupService;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Annotations;
using Rectangle = Gdk.Rectangle;
using SizeF = Velbebex.Common.Types.Drawing.SizeF;

namespace GarraRioViews;

internal sealed partial class TextAnnotationBox : FloatingControlBase
{
	#region Fields

	/// <summary>
	/// Style classes applied in InitializeCss: resize_thumb on the eight small handle visuals,
	/// inner_box on m_innerBox, label_style on the text view, addArrow_button on both arrow
	/// buttons. The inner_box:Active rule drops the corner radius while ExpandText has set the
	/// Active state flag. Tokens in double braces are passed to ThemeCssProvider as written.
	/// </summary>
	private const string Css = @"
@define-color thumb_colour {{TextAnnotationForegroundColor}};
@define-color border_colour {{TextAnnotationForegroundColor}};
@define-color background_colour {{TextAnnotationBackgroundColor}};
@define-color transparent_colour {{TransparentColor}};

.resize_thumb {
  background-color: @thumb_colour;
}

.inner_box {
  background: @background_colour;
  border-style: solid;
  border-color: @border_colour;
  border-width: 1px;
  border-radius: {{$largeCornerRadius}};
}

.inner_box:Active {
  border-radius: {{$noneCornerRadius}};
}

.label_style > text {
  font-size: {{$mediumFont}};
  font-stretch: ultra-condensed;
  color: {{MainWindowForegroundColor}};
  padding: 0;
}

.addArrow_button {
  opacity: 0.7;
}

.addArrow_button:hover{
  opacity: 1.0;
}";

	/// <summary>
	/// Pixels between the model's text area and the whole widget. SetAbsoluteWidth and
	/// SetAbsoluteHeight subtract the full offsets (44 + 20 = 64 wide, 40 + 20 = 60 high), and
	/// InitializeWidgets adds them back. The halves, with integer division 22 + 10 = 32 on x and 20
	/// + 10 = 30 on y, shift between the model's point and the widget's top-left corner.
	/// </summary>
	private const int RectangleWidthOffset = 44;
	private const int RectangleHeightOffset = 40;
	private const int ButtonXOffset = 20;
	private const int ButtonYOffset = 20;

	/// <summary>
	/// Owns the widgets, the CSS provider and the Disposable.Create unsubscriptions built here, so
	/// a single Dispose call tears all of them down.
	/// </summary>
	private readonly CompositeDisposable m_compositeDisposable = [];
	private readonly TextAnnotationViewModel m_textAnnotationViewModel;
	private readonly ProportionalCoordinatesMap m_annotationViewModelProportionalCoordinatesMap;

	private GrabBox m_grabBoxTopLeft;
	private GrabBox m_grabBoxTopCenter;
	private GrabBox m_grabBoxTopRight;
	private GrabBox m_grabBoxBottomLeft;
	private GrabBox m_grabBoxBottomCenter;
	private GrabBox m_grabBoxBottomRight;
	private GrabBox m_grabBoxLeftCenter;
	private GrabBox m_grabBoxRightCenter;
	private Box m_boxTopLeft;
	private Box m_boxTopCenter;
	private Box m_boxTopRight;
	private Box m_boxLeftCenter;
	private Box m_boxRightCenter;
	private Box m_boxBottomLeft;
	private Box m_boxBottomCenter;
	private Box m_boxBottomRight;
	private FixedBox? m_innerBox;
	private Grid? m_boxContainer;
	private GrabBox? m_grabBoxRightSide;
	private GrabBox? m_grabBoxLeftSide;
	private GrabBox? m_grabBoxBottomSide;
	private GrabBox? m_grabBoxTopSide;
	private ThemedImageButton? m_deleteButtonRight;
	private ThemedImageButton m_deleteButtonLeft;
	private ThemedImageButton? m_addArrowButtonNorth;
	private ThemedImageButton? m_addArrowButtonSouth;
	private TextView? m_textView;
	/// <summary>
	/// True only between ExpandText and CollapseText, that is while the text view has focus.
	/// UpdateAddArrowButtonVisibility and UpdateCornerVisibility do nothing while it is false.
	/// </summary>
	private bool m_draw;
	/// <summary>
	/// Remember which delete button UpdateDeleteButtonVisibility last chose, so ExpandText can
	/// bring back the same side after a collapse has hidden both buttons.
	/// </summary>
	private bool m_isDeleteButtonLeftVisible;
	private bool m_isDeleteButtonRightVisible = true;
	/// <summary>
	/// Keeps the last choice between the south and north arrow buttons.
	/// UpdateAddArrowButtonVisibility leaves it alone inside its dead band.
	/// </summary>
	private bool m_isAddArrowButtonSouthVisible = true;
	/// <summary>
	/// Read once at construction, with true as the default. When it is false, the arrow buttons are
	/// never shown by this code.
	/// </summary>
	private readonly bool m_addArrowButtonFlagEnabled = Velbebex.Services.FeatureFlagging.FeatureFlag.IsEnabled("AnnotationArrowButtonVisible", true);
	/// <summary>
	/// Seeded with the view model's Bounds and shared with the coordinates map. Each value it emits
	/// moves the box through OnDrawingAreaSizeChanged.
	/// </summary>
	private readonly BehaviorSubject<Velbebex.Common.Types.Drawing.RectangleF> m_drawingAreaSizeSubject;
	/// <summary>
	/// Despite the names, these two hold the widget's absolute layout position, not proportions.
	/// Release and SetProportionalPosition convert them to proportions before writing them to the
	/// model.
	/// </summary>
	private float m_lastProportionalX;
	private float m_lastProportionalY;

	#endregion

	#region Constructor

	/// <summary>
	/// The subject and the map must exist before any widget is built, because subscribing replays
	/// the current bounds at once. Event wiring then needs the widgets that InitializeWidgets
	/// creates.
	/// </summary>
	public TextAnnotationBox(TextAnnotationViewModel viewModel, ZOrderControlManager zOrderControlManager) : base(zOrderControlManager, 0, 32, 30)
	{
		m_textAnnotationViewModel = viewModel;
		m_drawingAreaSizeSubject = new BehaviorSubject<Velbebex.Common.Types.Drawing.RectangleF>(m_textAnnotationViewModel.Bounds);
		// Passes the subject to the view model's ShouldDispose; Dispose here releases only the map
		// and m_compositeDisposable.
		m_textAnnotationViewModel.ShouldDispose(m_drawingAreaSizeSubject);
		m_annotationViewModelProportionalCoordinatesMap = new ProportionalCoordinatesMap(m_drawingAreaSizeSubject);
		// A BehaviorSubject sends its current value straight away, so OnDrawingAreaSizeChanged
		// runs here with the seeded Bounds, before InitializeWidgets has built the widgets.
		m_drawingAreaSizeSubject.Subscribe(OnDrawingAreaSizeChanged);

		InitializeWidgets();
		InitializeControlEvents();
		InitializeButtonEvents();
		m_textAnnotationViewModel.Invalidate();
	}

	#endregion

	#region Methods

	/// <summary>
	/// Builds the widget tree. mainGrid holds the delete and arrow buttons around m_boxContainer.
	/// m_boxContainer stacks the grab areas over resizingBox, which holds body, which stacks the
	/// handle visuals over m_innerBox and its text view.
	/// </summary>
	private void InitializeWidgets()
	{
		MinWidth = 87;
		MinHeight = 83;
		CanFocus = false;

		m_boxContainer = new Grid();

		// The 8 pixel margin insets the visible body, so the 15 pixel grab areas stacked in the
		// same cell overlap its edges.
		var resizingBox = new Box(Orientation.Horizontal, 0) { Margin = 8, CanFocus = false };
		var body = new Grid();
		m_innerBox = new FixedBox(keepWidth: true, keepHeight: false) { Margin = 2, Halign = Align.Fill, Valign = Align.Fill, CanFocus = false };

		// Contexts
		m_compositeDisposable.Add(m_boxContainer);
		m_compositeDisposable.Add(resizingBox);
		m_compositeDisposable.Add(body);
		m_compositeDisposable.Add(m_innerBox);

		// Resize grabbing points

		m_grabBoxTopLeft = new GrabBox(PopupService.PopupRelation.TopLeft) { WidthRequest = 15, HeightRequest = 15, Valign = Align.Start, Halign = Align.Start, CanFocus = false, NoShowAll = true };
		// Like the top-left handle, each handle has NoShowAll, so ShowAll skips it and it stays
		// hidden until ExpandText or UpdateCornerVisibility sets Visible.
		m_grabBoxTopCenter = new GrabBox(PopupService.PopupRelation.Top) { WidthRequest = 15, HeightRequest = 15, Valign = Align.Start, Halign = Align.Center, CanFocus = false, NoShowAll = true };
		m_grabBoxTopRight = new GrabBox(PopupService.PopupRelation.TopRight) { WidthRequest = 15, HeightRequest = 15, Valign = Align.Start, Halign = Align.End, CanFocus = false, NoShowAll = true };
		m_grabBoxLeftCenter = new GrabBox(PopupService.PopupRelation.Left) { WidthRequest = 15, HeightRequest = 15, Valign = Align.Center, Halign = Align.Start, CanFocus = false, NoShowAll = true };
		m_grabBoxRightCenter = new GrabBox(PopupService.PopupRelation.Right) { WidthRequest = 15, HeightRequest = 15, Valign = Align.Center, Halign = Align.End, CanFocus = false, NoShowAll = true };
		m_grabBoxBottomLeft = new GrabBox(PopupService.PopupRelation.BottomLeft) { WidthRequest = 15, HeightRequest = 15, Valign = Align.End, Halign = Align.Start, CanFocus = false, NoShowAll = true };
		m_grabBoxBottomCenter = new GrabBox(PopupService.PopupRelation.Bottom) { WidthRequest = 15, HeightRequest = 15, Valign = Align.End, Halign = Align.Center, CanFocus = false, NoShowAll = true };
		m_grabBoxBottomRight = new GrabBox(PopupService.PopupRelation.BottomRight) { WidthRequest = 15, HeightRequest = 15, Valign = Align.End, Halign = Align.End, CanFocus = false, NoShowAll = true };

		// Contexts
		m_compositeDisposable.Add(m_grabBoxTopLeft);
		m_compositeDisposable.Add(m_grabBoxTopCenter);
		m_compositeDisposable.Add(m_grabBoxTopRight);
		m_compositeDisposable.Add(m_grabBoxLeftCenter);
		m_compositeDisposable.Add(m_grabBoxRightCenter);
		m_compositeDisposable.Add(m_grabBoxBottomLeft);
		m_compositeDisposable.Add(m_grabBoxBottomCenter);
		m_compositeDisposable.Add(m_grabBoxBottomRight);

		// Every grab area shares grid cell (0, 0). Their Halign and Valign pin each one to a
		// corner or an edge midpoint of that single cell.
		m_boxContainer.Attach(m_grabBoxTopLeft, 0, 0, 1, 1);
		m_boxContainer.Attach(m_grabBoxTopCenter, 0, 0, 1, 1);
		m_boxContainer.Attach(m_grabBoxTopRight, 0, 0, 1, 1);
		m_boxContainer.Attach(m_grabBoxLeftCenter, 0, 0, 1, 1);
		m_boxContainer.Attach(m_grabBoxRightCenter, 0, 0, 1, 1);
		m_boxContainer.Attach(m_grabBoxBottomLeft, 0, 0, 1, 1);
		m_boxContainer.Attach(m_grabBoxBottomCenter, 0, 0, 1, 1);
		m_boxContainer.Attach(m_grabBoxBottomRight, 0, 0, 1, 1);

		// The side strips have no NoShowAll, so ShowAll makes them visible. They span whole edges,
		// and dragging one moves the box rather than resizing it.
		m_grabBoxLeftSide = new GrabBox(PopupService.PopupRelation.Direct) { Hexpand = false, Vexpand = true, WidthRequest = 15, Halign = Align.Start, Valign = Align.Fill, CanFocus = false };
		m_grabBoxTopSide = new GrabBox(PopupService.PopupRelation.Direct) { Hexpand = true, Vexpand = false, HeightRequest = 15, Halign = Align.Fill, Valign = Align.Start, CanFocus = false };
		m_grabBoxRightSide = new GrabBox(PopupService.PopupRelation.Direct) { Hexpand = false, Vexpand = true, WidthRequest = 15, Halign = Align.End, Valign = Align.Fill, CanFocus = false };
		m_grabBoxBottomSide = new GrabBox(PopupService.PopupRelation.Direct) { Hexpand = true, Vexpand = false, HeightRequest = 15, Halign = Align.Fill, Valign = Align.End, CanFocus = false };

		m_compositeDisposable.Add(m_grabBoxLeftSide);
		m_compositeDisposable.Add(m_grabBoxTopSide);
		m_compositeDisposable.Add(m_grabBoxRightSide);
		m_compositeDisposable.Add(m_grabBoxBottomSide);

		m_boxContainer.Attach(m_grabBoxLeftSide, 0, 0, 1, 1);
		m_boxContainer.Attach(m_grabBoxTopSide, 0, 0, 1, 1);
		m_boxContainer.Attach(m_grabBoxRightSide, 0, 0, 1, 1);
		m_boxContainer.Attach(m_grabBoxBottomSide, 0, 0, 1, 1);

		// Attached after the grab areas in the same cell.
		m_boxContainer.Attach(resizingBox, 0, 0, 1, 1);
		resizingBox.Add(body);

		// Grabbing points visuals

		m_boxTopLeft = new Box(Orientation.Horizontal, 0) { WidthRequest = 5, HeightRequest = 5, Valign = Align.Start, Halign = Align.Start, CanFocus = false, NoShowAll = true };
		m_boxTopCenter = new Box(Orientation.Horizontal, 0) { WidthRequest = 5, HeightRequest = 5, Valign = Align.Start, Halign = Align.Center, CanFocus = false, NoShowAll = true };
		m_boxTopRight = new Box(Orientation.Horizontal, 0) { WidthRequest = 5, HeightRequest = 5, Valign = Align.Start, Halign = Align.End, CanFocus = false, NoShowAll = true };
		m_boxLeftCenter = new Box(Orientation.Horizontal, 0) { WidthRequest = 5, HeightRequest = 5, Valign = Align.Center, Halign = Align.Start, CanFocus = false, NoShowAll = true };
		m_boxRightCenter = new Box(Orientation.Horizontal, 0) { WidthRequest = 5, HeightRequest = 5, Valign = Align.Center, Halign = Align.End, CanFocus = false, NoShowAll = true };
		m_boxBottomLeft = new Box(Orientation.Horizontal, 0) { WidthRequest = 5, HeightRequest = 5, Valign = Align.End, Halign = Align.Start, CanFocus = false, NoShowAll = true };
		m_boxBottomCenter = new Box(Orientation.Horizontal, 0) { WidthRequest = 5, HeightRequest = 5, Valign = Align.End, Halign = Align.Center, CanFocus = false, NoShowAll = true };
		m_boxBottomRight = new Box(Orientation.Horizontal, 0) { WidthRequest = 5, HeightRequest = 5, Valign = Align.End, Halign = Align.End, CanFocus = false, NoShowAll = true };

		// Contexts
		m_compositeDisposable.Add(m_boxTopLeft);
		m_compositeDisposable.Add(m_boxTopCenter);
		m_compositeDisposable.Add(m_boxTopRight);
		m_compositeDisposable.Add(m_boxLeftCenter);
		m_compositeDisposable.Add(m_boxRightCenter);
		m_compositeDisposable.Add(m_boxBottomLeft);
		m_compositeDisposable.Add(m_boxBottomCenter);
		m_compositeDisposable.Add(m_boxBottomRight);

		// The 5 pixel visuals share body's single cell with m_innerBox and use the same alignments
		// as their 15 pixel grab areas, so each visual sits under its grab area.
		body.Attach(m_boxTopLeft, 0, 0, 1, 1);
		body.Attach(m_boxTopCenter, 0, 0, 1, 1);
		body.Attach(m_boxTopRight, 0, 0, 1, 1);
		body.Attach(m_boxLeftCenter, 0, 0, 1, 1);
		body.Attach(m_boxRightCenter, 0, 0, 1, 1);
		body.Attach(m_boxBottomLeft, 0, 0, 1, 1);
		body.Attach(m_boxBottomCenter, 0, 0, 1, 1);
		body.Attach(m_boxBottomRight, 0, 0, 1, 1);
		body.Attach(m_innerBox, 0, 0, 1, 1);

		// Both delete buttons use the same icon. UpdateDeleteButtonVisibility shows only one of
		// them, picked by how close the box is to the right edge of the bounds.
		m_deleteButtonLeft = new ThemedImageButton("IconsImages.Delete_64x64", isInverted: false, width: 16, height: 16, gridHorizontalAlign: Align.Center, gridVerticalAlign: Align.Center) {
			BorderWidth = 1,
			Bordered = true,
			Rounded = true,
			Halign = Align.Center,
			Valign = Align.Start,
			Hexpand = false,
			Vexpand = false,
			WidthRequest = 22,
			HeightRequest = 22
		};

		// Contexts
		m_compositeDisposable.Add(m_deleteButtonLeft);

		m_deleteButtonRight = new ThemedImageButton("IconsImages.Delete_64x64", isInverted: false, width: 16, height: 16, gridHorizontalAlign: Align.Center, gridVerticalAlign: Align.Center) {
			BorderWidth = 1,
			Bordered = true,
			Rounded = true,
			Halign = Align.Center,
			Valign = Align.Start,
			Hexpand = false,
			Vexpand = false,
			WidthRequest = 22,
			HeightRequest = 22
		};

		// Contexts
		m_compositeDisposable.Add(m_deleteButtonRight);

		// The south button sits under the box and the north button above it.
		// UpdateAddArrowButtonVisibility shows one of them, picked by the room left below the box.
		m_addArrowButtonSouth = new ThemedImageButton("IconsImages.AddArrow_52x64png", isInverted: false, width: 13, height: 16, gridVerticalAlign: Align.Center, gridHorizontalAlign: Align.Center, ThemeArgs.BorderRadius) {
			BorderWidth = 0,
			Rounded = true,
			Halign = Align.Center,
			Valign = Align.Start,
			WidthRequest = 21,
			HeightRequest = 20
		};

		// Contexts
		m_compositeDisposable.Add(m_addArrowButtonSouth);

		m_addArrowButtonNorth = new ThemedImageButton("IconsImages.AddArrowUp_52x64png", isInverted: false, width: 13, height: 16, gridVerticalAlign: Align.Center, gridHorizontalAlign: Align.Center, ThemeArgs.BorderRadius) {
			BorderWidth = 0,
			Rounded = true,
			Halign = Align.Center,
			Valign = Align.End,
			WidthRequest = 21,
			HeightRequest = 20
		};

		// Contexts
		m_compositeDisposable.Add(m_addArrowButtonNorth);

		// Word-and-character wrapping lets the text grow the height. OnSizeAllocated then writes
		// the new height back to the model.
		m_textView = new TextView {
			Editable = true,
			Justification = Justification.Left,
			CursorVisible = true,
			WrapMode = WrapMode.WordChar,
			Halign = Align.Fill,
			Valign = Align.Fill,
			Margin = 5,
			Hexpand = true,
			Vexpand = true
		};

		// Contexts
		m_compositeDisposable.Add(m_textView);

		m_innerBox.Add(m_textView);

		var mainGrid = new Grid { ColumnHomogeneous = false };
		// Example: an AbsoluteWidth of 200 requests 200 + 44 + 20 = 264 pixels, and
		// SetAbsoluteWidth(264) gives 200 back.
		mainGrid.WidthRequest = (int)m_textAnnotationViewModel.AbsoluteWidth + RectangleWidthOffset + ButtonXOffset;
		mainGrid.HeightRequest = (int)m_textAnnotationViewModel.AbsoluteHeight + RectangleHeightOffset + ButtonYOffset;

		var deleteButtonLeftContainer = new FixedBox(true, true) { WidthRequest = 22, HeightRequest = 22, MarginTop = 10, Child = m_deleteButtonLeft };

		// Contexts
		m_compositeDisposable.Add(deleteButtonLeftContainer);

		var deleteButtonRightContainer = new FixedBox(true, true) { WidthRequest = 22, HeightRequest = 22, MarginTop = 10, Child = m_deleteButtonRight };

		// Contexts
		m_compositeDisposable.Add(deleteButtonRightContainer);

		var addArrowButtonNorthContainer = new FixedBox(true, true) { WidthRequest = 21, HeightRequest = 20, Halign = Align.Center, Child = m_addArrowButtonNorth };

		// Contexts
		m_compositeDisposable.Add(addArrowButtonNorthContainer);

		var addArrowButtonSouthContainer = new FixedBox(true, true) { WidthRequest = 21, HeightRequest = 20, Halign = Align.Center, Child = m_addArrowButtonSouth };

		// Contexts
		m_compositeDisposable.Add(addArrowButtonSouthContainer);

		// Column 0 holds the left delete button and column 2 the right one, both on row 1 next to
		// the box. The north arrow is on row 0 and the south arrow on row 3.
		mainGrid.Attach(deleteButtonLeftContainer, 0, 1, 1, 1);
		mainGrid.Attach(addArrowButtonNorthContainer, 1, 0, 1, 1);
		mainGrid.Attach(m_boxContainer, 1, 1, 1, 1);
		mainGrid.Attach(addArrowButtonSouthContainer, 1, 3, 1, 1);
		mainGrid.Attach(deleteButtonRightContainer, 2, 1, 1, 1);
		Add(mainGrid);

		// A click anywhere in the container focuses the text view, which raises FocusInEvent and
		// expands the box.
		m_boxContainer.ButtonPressEvent += OnBoxContainerButtonPressEvent;

		// Apply CSS styles
		InitializeCss();

		ShowAll();

		// m_draw is still false during construction, so the else branch runs and the buttons start
		// hidden, matching the collapsed state.
		if( m_draw )
		{
			m_deleteButtonRight?.Show();
			m_deleteButtonLeft.Hide();

			if( m_addArrowButtonFlagEnabled ) UpdateAddArrowButtonVisibility();
		}
		else
		{
			m_deleteButtonRight.Hide();
			m_deleteButtonLeft.Hide();
			m_addArrowButtonNorth.Hide();
			m_addArrowButtonSouth.Hide();
		}
	}

	/// <summary>
	/// Runs the view model's DeleteAnnotation command with a null parameter. The null-forgiving
	/// operator means the command is expected to be set.
	/// </summary>
	private void OnDeleteButtonClicked(object sender, EventArgs e)
	{
		m_textAnnotationViewModel.DeleteAnnotation!.Execute(null);
	}

	/// <summary>
	/// Builds one ThemeCssProvider from Css and applies one class to each widget. The provider goes
	/// into m_compositeDisposable so it lives as long as the box does.
	/// </summary>
	private void InitializeCss()
	{
		var style = new ThemeCssProvider(Css, null);
		style.ThemeWidget(m_boxTopLeft, "resize_thumb", false);
		style.ThemeWidget(m_boxTopCenter, "resize_thumb", false);
		style.ThemeWidget(m_boxTopRight, "resize_thumb", false);
		style.ThemeWidget(m_boxLeftCenter, "resize_thumb", false);
		style.ThemeWidget(m_boxRightCenter, "resize_thumb", false);
		style.ThemeWidget(m_boxBottomLeft, "resize_thumb", false);
		style.ThemeWidget(m_boxBottomCenter, "resize_thumb", false);
		style.ThemeWidget(m_boxBottomRight, "resize_thumb", false);
		style.ThemeWidget(m_innerBox, "inner_box", false);
		style.ThemeWidget(m_textView, "label_style", false);
		style.ThemeWidget(m_addArrowButtonSouth, "addArrow_button", false);
		style.ThemeWidget(m_addArrowButtonNorth, "addArrow_button", false);
		m_compositeDisposable.Add(style);
	}

	/// <summary>
	/// Each subscription has a Disposable.Create twin that unsubscribes when m_compositeDisposable
	/// is disposed. All twelve grab areas share StartDragging and Release, while the drag handlers
	/// differ by area.
	/// </summary>
	private void InitializeControlEvents()
	{
		m_grabBoxTopLeft.Grabbed += StartDragging;
		m_grabBoxTopCenter.Grabbed += StartDragging;
		m_grabBoxTopRight.Grabbed += StartDragging;
		m_grabBoxLeftCenter.Grabbed += StartDragging;
		m_grabBoxRightCenter.Grabbed += StartDragging;
		m_grabBoxBottomLeft.Grabbed += StartDragging;
		m_grabBoxBottomCenter.Grabbed += StartDragging;
		m_grabBoxBottomRight.Grabbed += StartDragging;

		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxTopLeft.Grabbed -= StartDragging));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxTopCenter.Grabbed -= StartDragging));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxTopRight.Grabbed -= StartDragging));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxLeftCenter.Grabbed -= StartDragging));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxRightCenter.Grabbed -= StartDragging));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxBottomLeft.Grabbed -= StartDragging));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxBottomCenter.Grabbed -= StartDragging));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxBottomRight.Grabbed -= StartDragging));

		m_grabBoxTopLeft.Released += Release;
		m_grabBoxTopCenter.Released += Release;
		m_grabBoxTopRight.Released += Release;
		m_grabBoxLeftCenter.Released += Release;
		m_grabBoxRightCenter.Released += Release;
		m_grabBoxBottomLeft.Released += Release;
		m_grabBoxBottomCenter.Released += Release;
		m_grabBoxBottomRight.Released += Release;

		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxTopLeft.Released -= Release));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxTopCenter.Released -= Release));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxTopRight.Released -= Release));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxLeftCenter.Released -= Release));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxRightCenter.Released -= Release));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxBottomLeft.Released -= Release));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxBottomCenter.Released -= Release));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxBottomRight.Released -= Release));

		// Each corner and edge handle has its own drag handler, because each one changes a
		// different mix of position and size.
		m_grabBoxTopLeft.Dragged += OnTopLeftMovingPointDragged;
		m_grabBoxTopCenter.Dragged += OnTopCenterMovingPointDragged;
		m_grabBoxTopRight.Dragged += OnTopRightMovingPointDragged;
		m_grabBoxLeftCenter.Dragged += OnLeftCenterMovingPointDragged;
		m_grabBoxRightCenter.Dragged += OnRightCenterMovingPointDragged;
		m_grabBoxBottomLeft.Dragged += OnBottomLeftMovingPointDragged;
		m_grabBoxBottomCenter.Dragged += OnBottomCenterMovingPointDragged;
		m_grabBoxBottomRight.Dragged += OnBottomRightMovingPointDragged;

		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxTopLeft.Dragged -= OnTopLeftMovingPointDragged));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxTopCenter.Dragged -= OnTopCenterMovingPointDragged));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxTopRight.Dragged -= OnTopRightMovingPointDragged));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxLeftCenter.Dragged -= OnLeftCenterMovingPointDragged));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxRightCenter.Dragged -= OnRightCenterMovingPointDragged));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxBottomLeft.Dragged -= OnBottomLeftMovingPointDragged));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxBottomCenter.Dragged -= OnBottomCenterMovingPointDragged));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxBottomRight.Dragged -= OnBottomRightMovingPointDragged));

		// All four side strips share one handler, which moves the whole box.
		m_grabBoxLeftSide.Grabbed += StartDragging;
		m_grabBoxLeftSide.Released += Release;
		m_grabBoxLeftSide.Dragged += OnSideMovingPointDragged;

		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxLeftSide.Grabbed -= StartDragging));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxLeftSide.Released -= Release));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxLeftSide.Dragged -= OnSideMovingPointDragged));

		m_grabBoxTopSide.Grabbed += StartDragging;
		m_grabBoxTopSide.Released += Release;
		m_grabBoxTopSide.Dragged += OnSideMovingPointDragged;

		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxTopSide.Grabbed -= StartDragging));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxTopSide.Released -= Release));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxTopSide.Dragged -= OnSideMovingPointDragged));

		m_grabBoxRightSide.Grabbed += StartDragging;
		m_grabBoxRightSide.Released += Release;
		m_grabBoxRightSide.Dragged += OnSideMovingPointDragged;

		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxRightSide.Grabbed -= StartDragging));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxRightSide.Released -= Release));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxRightSide.Dragged -= OnSideMovingPointDragged));

		m_grabBoxBottomSide.Grabbed += StartDragging;
		m_grabBoxBottomSide.Released += Release;
		m_grabBoxBottomSide.Dragged += OnSideMovingPointDragged;

		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxBottomSide.Grabbed -= StartDragging));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxBottomSide.Released -= Release));
		m_compositeDisposable.Add(Disposable.Create(() => m_grabBoxBottomSide.Dragged -= OnSideMovingPointDragged));

		// Focus drives the expanded and collapsed states: focus in calls ExpandText and focus out
		// calls CollapseText.
		m_textView!.FocusInEvent += TextView_FocusInEvent;
		m_textView.FocusOutEvent += TextView_FocusOutEvent;

		m_compositeDisposable.Add(Disposable.Create(() => m_textView.FocusInEvent -= TextView_FocusInEvent));
		m_compositeDisposable.Add(Disposable.Create(() => m_textView.FocusOutEvent -= TextView_FocusOutEvent));
		// This handler is not in m_compositeDisposable; Dispose removes it directly.
		m_textView.Buffer.Changed += TextView_KeyPressEvent;
	}

	private void TextView_FocusInEvent(object o, FocusInEventArgs args)
	{
		ExpandText();
	}

	private void TextView_FocusOutEvent(object o, FocusOutEventArgs args)
	{
		CollapseText();
	}

	/// <summary>
	/// Despite its name, this handles Buffer.Changed. It turns each tab into four spaces, then
	/// copies the text into the model's Value.
	/// </summary>
	private void TextView_KeyPressEvent(object sender, EventArgs e)
	{
		string text = m_textView.Buffer.Text.Replace("\t", "    ");

		if( text != m_textView.Buffer.Text )
		{
			// The cursor is read before the text is replaced. Example: a tab typed at offset 5
			// leaves the cursor at 6; the spaces fill offsets 5 to 8, so the cursor goes to 6 + 4
			// - 1 = 9.
			int cursorPosition = m_textView.Buffer.CursorPosition + "    ".Length - 1;
			// Setting Buffer.Text raises Changed again. That nested call finds no tabs, so it only
			// sets Value.
			m_textView.Buffer.Text = text;
			TextIter iter = m_textView.Buffer.GetIterAtOffset(cursorPosition);
			m_textView.Buffer.PlaceCursor(iter);
		}

		m_textAnnotationViewModel.Value = text;
	}

	/// <summary>
	/// Moves the left edge and the top edge. Each axis is laid out before the next one, and only
	/// the second step queues a full redraw.
	/// </summary>
	private void OnTopLeftMovingPointDragged(SizeF delta)
	{
		if( layout is null ) return;

		(double x, double width) = MoveHorizontally(delta.Width, true);
		layout.CheckResize();
		QueueResizeNoRedraw();

		SetProportionalX(x);
		SetAbsoluteWidth(width);

		(double y, double height) = MoveVertically(delta.Height, true);
		layout.CheckResize();
		QueueResize();

		SetProportionalY(y);
		SetAbsoluteHeight(height);

		// Stored so Release can write the final position once the drag ends.
		m_lastProportionalX = (float)x;
		m_lastProportionalY = (float)y;
	}

	/// <summary>
	/// Changes only the top edge, so only y and height are written. The x stays the same.
	/// </summary>
	private void OnTopCenterMovingPointDragged(SizeF delta)
	{
		if( layout is null ) return;

		(double y, double height) = MoveVertically(delta.Height, true);
		SetProportionalY(y);
		SetAbsoluteHeight(height);

		m_lastProportionalY = (float)y;
	}

	/// <summary>
	/// ResizeWidth keeps the left edge where it is, so only the width changes on that axis. The top
	/// edge moves as it does for the top-centre handle.
	/// </summary>
	private void OnTopRightMovingPointDragged(SizeF delta)
	{
		int width = ResizeWidth(delta.Width);
		layout.CheckResize();
		QueueResizeNoRedraw();

		SetAbsoluteWidth(width);

		(double y, double height) = MoveVertically(delta.Height, true);
		layout.CheckResize();
		QueueResize();

		SetProportionalY(y);
		SetAbsoluteHeight(height);

		m_lastProportionalY = (float)y;
	}

	/// <summary>
	/// Changes only the left edge, so only x and width are written.
	/// </summary>
	private void OnLeftCenterMovingPointDragged(SizeF delta)
	{
		(double x, double width) = MoveHorizontally(delta.Width, true);
		SetProportionalX(x);
		SetAbsoluteWidth(width);

		m_lastProportionalX = (float)x;
	}

	/// <summary>
	/// Grows or shrinks to the right. The position stays the same, so no proportional value
	/// changes.
	/// </summary>
	private void OnRightCenterMovingPointDragged(SizeF delta)
	{
		int width = ResizeWidth(delta.Width);
		layout.CheckResize();
		QueueResize();
		SetAbsoluteWidth(width);
	}

	/// <summary>
	/// Moves the left edge and resizes the bottom. The y stays the same, so m_lastProportionalY is
	/// left as it is.
	/// </summary>
	private void OnBottomLeftMovingPointDragged(SizeF delta)
	{
		(double x, double width) = MoveHorizontally(delta.Width, true);
		layout.CheckResize();
		QueueResizeNoRedraw();

		SetProportionalX(x);
		SetAbsoluteWidth(width);

		int height = ResizeHeight(delta.Height);
		layout.CheckResize();
		QueueResize();

		SetAbsoluteHeight(height);

		m_lastProportionalX = (float)x;
	}

	/// <summary>
	/// Changes only the height. The position stays the same.
	/// </summary>
	private void OnBottomCenterMovingPointDragged(SizeF delta)
	{
		int height = ResizeHeight(delta.Height);
		layout.CheckResize();
		QueueResize();
		SetAbsoluteHeight(height);
	}

	/// <summary>
	/// Resizes both axes with the top-left corner fixed, so only sizes are written to the model.
	/// </summary>
	private void OnBottomRightMovingPointDragged(SizeF delta)
	{
		int width = ResizeWidth(delta.Width);
		layout.CheckResize();
		QueueResizeNoRedraw();

		SetAbsoluteWidth(width);

		int height = ResizeHeight(delta.Height);
		layout.CheckResize();
		QueueResize();

		SetAbsoluteHeight(height);
	}

	/// <summary>
	/// Moves the whole box by the drag offset. Button sides are chosen again for the new place,
	/// then the position is written.
	/// </summary>
	private void OnSideMovingPointDragged(SizeF delta)
	{
		// Offsets are rounded to whole pixels. Example: a drag of 3.6 by -2.4 becomes 4 by -2.
		int deltaX = (int)Math.Round(delta.Width);
		int deltaY = (int)Math.Round(delta.Height);

		(m_lastProportionalX, m_lastProportionalY) = PositionWidget(deltaX, deltaY);

		UpdateAddArrowButtonVisibility();
		UpdateDeleteButtonVisibility();
		SetProportionalPosition(m_lastProportionalX, m_lastProportionalY);
	}

	/// <summary>
	/// Converts an absolute x back to the model's proportion, using the offset that
	/// SetAbsoluteCoordinates takes away.
	/// </summary>
	private void SetProportionalX(double x)
	{
		m_textAnnotationViewModel.ProportionalX = ProportionalXFromAbsoluteX(x);
	}

	private void SetProportionalY(double y)
	{
		m_textAnnotationViewModel.ProportionalY = ProportionalYFromAbsoluteY(y);
	}

	private void SetProportionalPosition(float x, float y)
	{
		m_textAnnotationViewModel.ProportionalX = ProportionalXFromAbsoluteX(x);
		m_textAnnotationViewModel.ProportionalY = ProportionalYFromAbsoluteY(y);
	}

	/// <summary>
	/// Runs when a handle or strip is let go. The model's position comes from the last stored
	/// coordinates, and its size from the real allocation, so the model matches what layout
	/// produced.
	/// </summary>
	protected override void Release()
	{
		base.Release();

		if( layout is null ) return;

		m_textAnnotationViewModel.ProportionalX = ProportionalXFromAbsoluteX(m_lastProportionalX);
		m_textAnnotationViewModel.ProportionalY = ProportionalYFromAbsoluteY(m_lastProportionalY);

		SetAbsoluteWidth(Allocation.Width);
		SetAbsoluteHeight(Allocation.Height);

		QueueDraw();
	}

	/// <summary>
	/// Stores the text area size without the margins. Example: a 264 pixel widget stores 264 - 44 -
	/// 20 = 200.
	/// </summary>
	private void SetAbsoluteWidth(double width)
	{
		m_textAnnotationViewModel.AbsoluteWidth = width - RectangleWidthOffset - ButtonXOffset;
	}

	/// <summary>
	/// Example: a 160 pixel tall widget stores 160 - 40 - 20 = 100.
	/// </summary>
	private void SetAbsoluteHeight(double height)
	{
		m_textAnnotationViewModel.AbsoluteHeight = height - RectangleHeightOffset - ButtonYOffset;
	}

	/// <summary>
	/// Stores the new drawing area and moves the box to match the model's proportional position
	/// inside it.
	/// </summary>
	private void OnDrawingAreaSizeChanged(Velbebex.Common.Types.Drawing.RectangleF area)
	{
		bounds = area;
		UpdatePosition();
	}

	/// <summary>
	/// Does nothing while layout is null. Otherwise it maps the model's proportions to layout
	/// pixels, moves the widget there, and saves the result for a later Release.
	/// </summary>
	private void SetAbsoluteCoordinates(double proportionalX, double proportionalY)
	{
		if( layout is null )
			return;

		// Moves from the model's point to the widget's top-left corner. Example: if the map gives
		// 300 for x, the widget's left edge is at 300 - 22 - 10 = 268.
		double x = m_annotationViewModelProportionalCoordinatesMap.ProportionalXToAbsolute(proportionalX) - RectangleWidthOffset / 2 - ButtonXOffset / 2;
		double y = m_annotationViewModelProportionalCoordinatesMap.ProportionalYToAbsolute(proportionalY) - RectangleHeightOffset / 2 - ButtonYOffset / 2;

		m_lastProportionalX = (float)x;
		m_lastProportionalY = (float)y;

		// Gets the widget's current origin in layout coordinates. If it already matches the
		// target, nothing is moved or redrawn.
		TranslateCoordinates(layout, 0, 0, out int lastX, out int lastY);

		if( (int)x == lastX && (int)y == lastY )
			return;

		// PositionWidget takes an offset, the same kind that side drags pass, so the target is
		// turned into a distance from the current allocation.
		double relativeX = x - Allocation.X;
		double relativeY = y - Allocation.Y;

		PositionWidget((int)Math.Round(relativeX), (int)Math.Round(relativeY));
		layout.QueueResize();
		layout.CheckResize();
		QueueDraw();
	}

	/// <summary>
	/// The inverse of SetAbsoluteCoordinates. Example: a left edge at 268 maps 268 + 32 = 300 back
	/// to a proportion.
	/// </summary>
	private double ProportionalXFromAbsoluteX(double x)
	{
		return m_annotationViewModelProportionalCoordinatesMap.AbsoluteXToProportional(x + RectangleWidthOffset / 2 + ButtonXOffset / 2);
	}

	private double ProportionalYFromAbsoluteY(double y)
	{
		return m_annotationViewModelProportionalCoordinatesMap.AbsoluteYToProportional(y + RectangleHeightOffset / 2 + ButtonYOffset / 2);
	}

	/// <summary>
	/// Uses the gap between the box's bottom and the bounds' bottom, with a 30 pixel dead band so
	/// the buttons do not flicker while dragging near the limit.
	/// </summary>
	private void UpdateAddArrowButtonVisibility()
	{
		if( !m_addArrowButtonFlagEnabled || !m_draw ) return;

		// Distance from the box's top to the bottom of the drawing bounds. Taking away
		// Allocation.Height gives the space left under the box.
		float bottom = bounds.Bottom - Allocation.Y;
		int offset = layout.Allocation.Height / 4;
		int thresholdToShowNorthArrow = offset + 30;

		// Example: with a layout height of 400, the offset is 100 and the threshold 130. A gap of
		// 80 picks north, 150 picks south, and 120 keeps the last choice.
		if( Math.Abs(bottom - Allocation.Height) < offset )
			m_isAddArrowButtonSouthVisible = false;
		else if( Math.Abs(bottom - Allocation.Height) > thresholdToShowNorthArrow )
			m_isAddArrowButtonSouthVisible = true;

		if( m_isAddArrowButtonSouthVisible )
		{
			m_addArrowButtonNorth?.Hide();
			m_addArrowButtonSouth?.Show();
		}
		else
		{
			m_addArrowButtonNorth?.Show();
			m_addArrowButtonSouth?.Hide();
		}
	}

	/// <summary>
	/// Uses the same dead band as the arrows. A gap under 30 pixels to the bounds' right edge moves
	/// the delete button to the left, a gap over 60 moves it back to the right, and gaps in between
	/// keep the current side.
	/// </summary>
	private void UpdateDeleteButtonVisibility()
	{
		float right = bounds.Right - Allocation.X;
		int annotationWidth = Allocation.Width;

		//When the annotation is at the end of the scope control
		if( Math.Abs(right - annotationWidth) < 30f )
		{
			m_deleteButtonRight!.Hide();
			m_deleteButtonLeft.Show();

			m_isDeleteButtonLeftVisible = true;
			m_isDeleteButtonRightVisible = false;
		}
		else if( Math.Abs(right - annotationWidth) > 60f )
		{
			m_deleteButtonLeft.Hide();
			m_deleteButtonRight!.Show();

			m_isDeleteButtonLeftVisible = false;
			m_isDeleteButtonRightVisible = true;
		}
	}

	/// <summary>
	/// Reads the model's proportions again, so it can follow both model changes and drawing area
	/// changes.
	/// </summary>
	private void UpdatePosition()
	{
		SetAbsoluteCoordinates(m_textAnnotationViewModel.ProportionalX, m_textAnnotationViewModel.ProportionalY);
	}

	/// <summary>
	/// Places the box once it is added to a parent. Removal, where Parent is null, is skipped.
	/// </summary>
	protected override void OnParentSet(Widget previousParent)
	{
		base.OnParentSet(previousParent);

		if( Parent is null )
			return;

		UpdatePosition();
	}

	/// <summary>
	/// Leaves editing mode: clears m_draw, hides every handle and its visual, removes the Active
	/// style and hides all four buttons. The side strips stay visible, so the box can still be
	/// moved.
	/// </summary>
	private void CollapseText()
	{
		m_draw = false;

		m_grabBoxTopLeft.Visible = false;
		m_grabBoxTopRight.Visible = false;
		m_grabBoxBottomLeft.Visible = false;
		m_grabBoxBottomRight.Visible = false;
		m_grabBoxRightCenter.Visible = false;
		m_grabBoxLeftCenter.Visible = false;

		m_boxRightCenter.Visible = false;
		m_boxLeftCenter.Visible = false;
		m_boxTopLeft.Visible = false;
		m_boxTopRight.Visible = false;
		m_boxBottomLeft.Visible = false;
		m_boxBottomRight.Visible = false;

		m_grabBoxTopCenter.Visible = false;
		m_grabBoxBottomCenter.Visible = false;
		m_boxTopCenter.Visible = false;
		m_boxBottomCenter.Visible = false;

		// Normal with true replaces the flags, removing Active so inner_box gets its rounded
		// corners back.
		m_innerBox?.SetStateFlags(StateFlags.Normal, true);

		m_deleteButtonLeft.Hide();
		m_deleteButtonRight!.Hide();
		m_addArrowButtonNorth.Hide();
		m_addArrowButtonSouth.Hide();
	}

	/// <summary>
	/// Enters editing mode: brings the box to the front, shows the corner handles and lets
	/// UpdateCornerVisibility decide the edge handles. The delete button comes back on its
	/// remembered side.
	/// </summary>
	private void ExpandText()
	{
		Raise();

		m_draw = true;

		m_grabBoxTopLeft.Visible = true;
		m_grabBoxTopRight.Visible = true;
		m_grabBoxBottomLeft.Visible = true;
		m_grabBoxBottomRight.Visible = true;
		m_boxTopLeft.Visible = true;
		m_boxTopRight.Visible = true;
		m_boxBottomLeft.Visible = true;
		m_boxBottomRight.Visible = true;

		// Must come after m_draw is set to true, since UpdateCornerVisibility returns early
		// otherwise.
		UpdateCornerVisibility();

		// Active matches the inner_box:Active CSS rule, which squares the corners.
		m_innerBox?.SetStateFlags(StateFlags.Active, true);

		if( m_isDeleteButtonRightVisible )
		{
			m_deleteButtonRight?.Show();
			m_deleteButtonLeft.Hide();
		}

		if( m_isDeleteButtonLeftVisible )
		{
			m_deleteButtonRight?.Hide();
			m_deleteButtonLeft.Show();
		}
	}

	/// <summary>
	/// Shows the edge-midpoint handles only when the box is at least 60 pixels along that side.
	/// Example: a width of 59 hides the top and bottom handles, and 60 shows them.
	/// </summary>
	private void UpdateCornerVisibility()
	{
		if( !m_draw )
			return;

		int width = Allocation.Width;
		int height = Allocation.Height;

		// Compared before the assignments below, so a new layout pass is asked for only when a
		// handle really appears or disappears.
		bool visibilityChanged = m_grabBoxTopCenter.Visible != width >= 60 || !(m_grabBoxRightCenter.Visible == height >= 60);

		m_grabBoxTopCenter.Visible = width >= 60;
		m_grabBoxBottomCenter.Visible = width >= 60;
		m_boxTopCenter.Visible = width >= 60;
		m_boxBottomCenter.Visible = width >= 60;

		m_grabBoxRightCenter.Visible = height >= 60;
		m_grabBoxLeftCenter.Visible = height >= 60;
		m_boxRightCenter.Visible = height >= 60;
		m_boxLeftCenter.Visible = height >= 60;

		UpdateDeleteButtonVisibility();
		UpdateAddArrowButtonVisibility();

		if( !visibilityChanged )
			return;

		//Needed to update the layout after the handles visibility has changed
		layout.CheckResize();
		QueueResize();
	}

	/// <summary>
	/// Returning true marks the press as handled, so the box keeps it instead of passing it on to
	/// its parent.
	/// </summary>
	protected override bool OnButtonPressEvent(EventButton evnt)
	{
		return true;
	}

	/// <summary>
	/// Focusing the text view on a click is what starts ExpandText.
	/// </summary>
	private void OnBoxContainerButtonPressEvent(object sender, ButtonPressEventArgs args)
	{
		m_textView!.GrabFocus();
	}

	/// <summary>
	/// Handles releases the same way as presses.
	/// </summary>
	protected override bool OnButtonReleaseEvent(EventButton evnt)
	{
		return true;
	}

	/// <summary>
	/// Keeps the model's height equal to the real height after each layout, for example when
	/// wrapped text grows the box.
	/// </summary>
	protected override void OnSizeAllocated(Rectangle rectangle)
	{
		base.OnSizeAllocated(rectangle);

		SetAbsoluteHeight(AllocatedHeight);
	}

	/// <summary>
	/// The base class is disposed first. Managed cleanup then runs only for an explicit dispose:
	/// the buffer handler and the container handler are removed, then the tracked widgets, CSS
	/// provider, remaining subscriptions and the map are disposed.
	/// </summary>
	protected override void Dispose(bool isDisposing)
	{
		base.Dispose(isDisposing);

		if( !isDisposing )
			return;

		m_textView!.Buffer.Changed -= TextView_KeyPressEvent;
		m_boxContainer!.ButtonPressEvent -= OnBoxContainerButtonPressEvent;
		m_compositeDisposable.Dispose();
		m_annotationViewModelProportionalCoordinatesMap?.Dispose();
	}

	#endregion
}
