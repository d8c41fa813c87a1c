/*
 * Draws a docking overlay over a viewport: a centred cluster of dock glyphs and a two-by-two grid
 * of translucent quadrants placed in the same grid cell. A drag source calls ShowOverlay with each
 * mouse location. The overlay is enabled only while IsOverlayActive is set and the pointer is
 * inside the control; it then finds the glyph under the pointer, shades the matching half (or all)
 * of the quadrants and raises GlyphActivated. ReleaseOverlay raises DockRequested for the last
 * position found, unless it is None, and hides the overlay. GlyphShape chooses which glyphs are
 * shown, and the styling is reapplied on every theme change.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Views;
using Velbebex.Interfaces.Viewports.Enums;
using Velbebex.Services.Themes;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Point = Velbebex.Common.Types.Drawing.Point;

namespace GarraRio.GTK.Controls;
/// <summary>
/// Class for overlaying glypths onto a viewport for docking in left, right, top, and bottom position
/// </summary>
public class GlyphOverlay : Grid
{
	/// <summary>
	/// The double-brace placeholders are substituted by ThemeCssProvider when the sheet is loaded;
	/// the radius classes round only the outer corners of each edge glyph.
	/// </summary>
	private string CustomStyle => @"
.glyphButton {
  background-color: {{ButtonNormalForegroundColor}};
  border: 5px solid {{ButtonNormalForegroundColor}};
}
.glyphButtonRadiusTopLeft {
   border-top-left-radius: 8px;
}
.glyphButtonRadiusTopRight {
   border-top-right-radius: 8px;
}
.glyphButtonRadiusBottomLeft {
   border-bottom-left-radius: 8px;
}
.glyphButtonRadiusBottomRight {
   border-bottom-right-radius: 8px;
}
.glyphBackgroundBox {
  background-color: {{ButtonNormalForegroundColor}};
}
.overlay {
  background-color: {{ButtonSelectedBackgroundColor}};
  opacity: 0.25;
}
";

	/// <summary>
	/// Raised by ReleaseOverlay with the dragged item and the final dock position.
	/// </summary>
	internal event WidgetActionHandler DockRequested;
	/// <summary>
	/// Raised on every ShowOverlay call that leaves the overlay enabled, carrying the member type
	/// of the dragged header.
	/// </summary>
	internal event WidgetDataHandler GlyphActivated;
	/// <summary>
	/// Holds the dock glyphs; it shares grid cell 0,0 with _parentGrid, so the glyph cluster and
	/// the quadrant mask occupy the same area.
	/// </summary>
	private readonly Grid _rootGrid;
	private readonly Grid _parentGrid;
	/// <summary>
	/// Owns both grids, every glyph and quadrant box, and the theme subscription, all released
	/// together in Dispose.
	/// </summary>
	private readonly CompositeDisposable _disposable;

	private ThemedImage _topBigImage;
	private ThemedImage _leftBigImage;
	private ThemedImage _tabbedBigImage;
	private ThemedImage _cantDockImage;
	private ThemedImage _rightBigImage;
	private ThemedImage _bottomBigImage;

	/// <summary>
	/// Quadrant boxes of the 2x2 mask grid: _topOverlay is the top-left cell, _rightOverlay the
	/// top-right, _bottomOverlay the bottom-left and _leftOverlay the bottom-right.
	/// </summary>
	private Box _topOverlay;
	private Box _rightOverlay;
	private Box _bottomOverlay;
	private Box _leftOverlay;

	private bool _overlayEnabled;
	private GlyphShape _glyphShape;
	private bool _overlayActive;
	private DockPosition _dockPosition;

	/// <summary>
	/// Indicates whether the overlay can be shown
	/// </summary>
	public bool OverlayEnabled
	{
		get => _overlayEnabled;
		set
		{
			// Acts only on a change, so repeated ShowOverlay calls with the same result do not
			// toggle visibility again.
			if (_overlayEnabled != value)
			{
				_overlayEnabled = value;

				_rootGrid.Visible = value;
				_parentGrid.Visible = value;
				if (!value)
				{
					// Clears the shading so that a later re-enable does not show the highlight
					// left from the previous position.
					SetOverlayMask(DockPosition.None);
				}
			}
		}
	}

	/// <summary>
	/// If true, the overlay has been made visible
	/// </summary>
	public bool IsOverlayActive
	{
		get => _overlayActive;
		set => _overlayActive = value;
	}

	/// <summary>
	/// Indicates the position that the package will have inside its newly-docked parent, if currently docked.
	/// </summary>
	protected DockPosition DockPosition
	{
		get => _dockPosition;
		set => _dockPosition = value;
	}

	/// <summary>
	/// Gets or sets the shape of the Glyphs
	/// </summary>
	public GlyphShape GlyphShape
	{
		get => _glyphShape;
		set { 
			_glyphShape = value;
			// Applies glyph visibility at once; the glyph images exist from construction onward,
			// so this is valid after the constructor returns.
			UpdateGlyphShape(value);
		}
	}

	public GlyphOverlay()
	{
		_disposable = [];
		// Must be set before CreateRootElement runs, because that method applies this shape to the
		// new glyphs.
		_glyphShape = GlyphShape.XTrue;
		_rootGrid = CreateRootElement();
		_parentGrid = CreateParentElement();
		_disposable.Add(_rootGrid);
		_disposable.Add(_parentGrid);
		Attach(_rootGrid, 0, 0, 1, 1);
		Attach(_parentGrid, 0, 0, 1, 1);
		// Styling needs the glyph images and quadrant boxes created by the two element builders
		// above.
		LoadThemedStyle();
		_disposable.Add(Theme.Instance.ThemeChanged
			.Subscribe(OnThemeChanged));
	}

	private void OnThemeChanged(ThemeSetting themeSetting)
	{
		LoadThemedStyle();
	}

	internal void ReleaseOverlay(IDockableItem item)
	{
		// Nothing happens unless a drag has activated the overlay and the last ShowOverlay call
		// left it enabled.
		if (!IsOverlayActive || !OverlayEnabled)
		{
			return;
		}

		// None means the pointer was over no usable glyph, so no dock is requested, but the
		// overlay is still hidden.
		if (DockPosition != DockPosition.None)
		{
			NotifyDockOccurred(item, DockPosition);
		}
		OverlayEnabled = false;
	}

	//	Shows the overlay while the mouse is over it and highlights the dock position under the mouse
	internal void ShowOverlay(Point mouseLocation, IDockableItem item)
	{
        // Headers not matched by the switch below are reported as Graph.
        ViewportMemberType dockableType = ViewportMemberType.Graph;
		switch (item)
		{
			case GraphMemberHeaderView:
				dockableType = ViewportMemberType.Graph;
				break;
			case ThumbnailViewerMemberHeader:
				dockableType = ViewportMemberType.ThumbnailViewer;
				break;
			case NotesMemberHeader:
				dockableType = ViewportMemberType.Notes;
				break;
			case MeasurementsMemberHeaderView:
				dockableType = ViewportMemberType.Measurements;
				break;
			case ConnectDetectMemberHeaderView:
				dockableType = ViewportMemberType.ConnectDetect;
				break;
			case ChannelLabelsMemberHeaderView:
				dockableType = ViewportMemberType.ChannelLabels;
				break;
			case SerialDecodingTableMemberHeader:
				dockableType = ViewportMemberType.SerialDecodingTable;
				break;
			case AwgMemberHeaderView:
				dockableType = ViewportMemberType.Awg;
				break;
			case MasksMemberHeaderView:
				dockableType = ViewportMemberType.Masks;
				break;
		}

		// Leaving the control or clearing IsOverlayActive disables the overlay, and the
		// OverlayEnabled setter then clears the mask.
		OverlayEnabled = IsOverlayActive && IsWithin(mouseLocation, this);

        if (!OverlayEnabled)
		{
			return;
		}

		// DockPosition is recomputed on each enabled call, so ReleaseOverlay uses the glyph that
		// was under the pointer on the last move.
		DockPosition = CalculateDockPosition(mouseLocation);
		SetOverlayMask(DockPosition);

		GlyphActivated?.Invoke(this, new HoverRequestEventArgs(dockableType));
	}

	private void NotifyDockOccurred(IDockableItem item, DockPosition dockPosition)
	{
		DockRequested?.Invoke(this, new DockRequestArgs(item, dockPosition));
	}

	private DockPosition CalculateDockPosition(Point mouseLocation)
	{
		// Edge glyphs are tested first, in the order top, left, right, bottom.
		if (IsWithin(mouseLocation, _topBigImage))
		{
			return DockPosition.Top;
		}
		if (IsWithin(mouseLocation, _leftBigImage))
		{
			return DockPosition.Left;
		}
		if (IsWithin(mouseLocation, _rightBigImage))
		{
			return DockPosition.Right;
		}
		if (IsWithin(mouseLocation, _bottomBigImage))
		{
			return DockPosition.Bottom;
		}

		// The centre cell holds either the tabbed or the can't-dock glyph; only the tabbed one
		// yields a position, so hovering the can't-dock glyph falls through to None.
		var isTabbedShape = _glyphShape.HasFlag(GlyphShape.XTrue);
		var image = isTabbedShape ? _tabbedBigImage : _cantDockImage;
		if (IsWithin(mouseLocation, image) && isTabbedShape)
		{
			return DockPosition.Tabbed;
		}

		return DockPosition.None;
	}

	private bool IsWithin(Point mouseLocation, Gtk.Widget widget)
	{
		// Converts the widget's origin into screen coordinates so it can be compared with
		// mouseLocation, which is therefore expected in screen coordinates.
		var window = this.GetGtkWindow();

		widget.TranslateCoordinates(window, 0, 0, out var imageXWithMargins, out var imageYWithMargins);

		var windowLocation = window.GetLocation(Gdk.Gravity.NorthWest);

		// Example: a window at (100, 50), a widget at (20, 30) inside it and a 24-pixel decorator
		// give a rectangle starting at (128, 104), as wide and high as the widget's allocation.
		var x = windowLocation.X + imageXWithMargins + 8; //there are 8 pixels margin for the window
		var y = windowLocation.Y + imageYWithMargins + window.GetDecoratorHeight();

		var rectangle = new Gdk.Rectangle(x, y, widget.AllocatedWidth, widget.AllocatedHeight);
		return rectangle.Contains(mouseLocation.X, mouseLocation.Y);
	}

	private void LoadThemedStyle()
	{
		var customStyleSheet = CustomStyle;

		//	Add the conditional variable replacements to the CSS parser
		var conditionalVariables = new VariableSubstitutionEngine();
		conditionalVariables.Define(
			"disabled",
			[
				new VariableMapping(new GtkVersion(3, 18), "insensitive"),
				new VariableMapping(null, "disabled")
			]);

		// The provider is disposed when this method returns; a new one is built on each call,
		// including every theme change.
		using var customStyleHandler = new ThemeCssProvider(customStyleSheet, conditionalVariables);
		customStyleHandler.ThemeWidget(this, "", false);
		// Each edge glyph rounds the two corners on its outer side, while the centre glyphs stay
		// square.
		customStyleHandler.ThemeWidget(_topBigImage, ["glyphButton", "glyphButtonRadiusTopLeft", "glyphButtonRadiusTopRight"], false);
		customStyleHandler.ThemeWidget(_leftBigImage, ["glyphButton", "glyphButtonRadiusTopLeft", "glyphButtonRadiusBottomLeft"], false);
		customStyleHandler.ThemeWidget(_tabbedBigImage, ["glyphButton"], false);
		customStyleHandler.ThemeWidget(_cantDockImage, ["glyphButton"], false);
		customStyleHandler.ThemeWidget(_rightBigImage, ["glyphButton", "glyphButtonRadiusTopRight", "glyphButtonRadiusBottomRight"], false);
		customStyleHandler.ThemeWidget(_bottomBigImage, ["glyphButton", "glyphButtonRadiusBottomLeft", "glyphButtonRadiusBottomRight"], false);
		customStyleHandler.ThemeWidget(_topOverlay, "overlay", false);
		customStyleHandler.ThemeWidget(_rightOverlay, "overlay", false);
		customStyleHandler.ThemeWidget(_bottomOverlay, "overlay", false);
		customStyleHandler.ThemeWidget(_leftOverlay, "overlay", false);
	}

	private Grid CreateRootElement()
	{
		// NoShowAll keeps a ShowAll on an ancestor from revealing the cluster; its visibility is
		// driven by OverlayEnabled.
		var boxGrid = new Grid
		{
			Halign = Align.Center,
			Valign = Align.Center,
			Hexpand = false,
			Vexpand = false,
			ColumnHomogeneous = false,
			RowHomogeneous = false,
			Visible = false,
			NoShowAll = true
		};

		// Setup
		_topBigImage = new ThemedImage("IconsImages.Dock_Top_136x136", true, 34, 34) { NoShowAll = true };
		_leftBigImage = new ThemedImage("IconsImages.Dock_Left_136x136", true, 34, 34) { NoShowAll = true };
		_tabbedBigImage = new ThemedImage("IconsImages.Dock_Tabbed_136x136", true, 34, 34)
		{
			NoShowAll = true,
			Halign = Align.Center,
			Valign = Align.Center
		};
		_cantDockImage = new ThemedImage("IconsImages.Dock_Cant_136x136", true, 34, 34)
		{
			NoShowAll = true,
			Halign = Align.Center,
			Valign = Align.Center
		};
		_rightBigImage = new ThemedImage("IconsImages.Dock_Right_136x136", true, 34, 34) { NoShowAll = true };
		_bottomBigImage = new ThemedImage("IconsImages.Dock_Bottom_136x136", true, 34, 34) { NoShowAll = true };
		// Applies the shape set in the constructor; NoShowAll on each glyph keeps these visibility
		// choices from being overridden by a ShowAll on an ancestor.
		UpdateGlyphShape(_glyphShape);

		// Add to composite disposable
		_disposable.Add(_topBigImage);
		_disposable.Add(_leftBigImage);
		_disposable.Add(_tabbedBigImage);
		_disposable.Add(_cantDockImage);
		_disposable.Add(_rightBigImage);
		_disposable.Add(_bottomBigImage);

		// The cluster uses a 6x6 cell layout with each glyph spanning 2x2: top at column 2 row 0,
		// left at column 0 row 2, centre at column 2 row 2, right at column 4 row 2 and bottom at
		// column 2 row 4.
		boxGrid.Attach(_topBigImage, 2, 0, 2, 2);

		boxGrid.Attach(_leftBigImage, 0, 2, 2, 2);
		boxGrid.Attach(_tabbedBigImage, 2, 2, 2, 2);
		// The can't-dock glyph shares the centre cell with the tabbed glyph; UpdateGlyphShape
		// shows only one of the two.
		boxGrid.Attach(_cantDockImage, 2, 2, 2, 2);
		boxGrid.Attach(_rightBigImage, 4, 2, 2, 2);

		boxGrid.Attach(_bottomBigImage, 2, 4, 2, 2);

		boxGrid.Attach(new Box(Orientation.Horizontal, 0), 0, 0, 6, 6);
		return boxGrid;
	}

	private Grid CreateParentElement()
	{
		// Homogeneous rows and columns split the area into four equal quadrants.
		var glyphOverlayGrid = new Grid
		{
			Halign = Align.Fill,
			Valign = Align.Fill,
			ColumnHomogeneous = true,
			RowHomogeneous = true
		};

		_topOverlay = new Box(Orientation.Horizontal, 0) { NoShowAll = true, Visible = false };
		_rightOverlay = new Box(Orientation.Horizontal, 0) { NoShowAll = true, Visible = false };
		_bottomOverlay = new Box(Orientation.Horizontal, 0) { NoShowAll = true, Visible = false };
		_leftOverlay = new Box(Orientation.Horizontal, 0) { NoShowAll = true, Visible = false };

		_disposable.Add(_topOverlay);
		_disposable.Add(_rightOverlay);
		_disposable.Add(_bottomOverlay);
		_disposable.Add(_leftOverlay);

		// An empty box spanning both rows and both columns, attached so the grid keeps a child
		// across its whole area even when all four quadrants are hidden.
		glyphOverlayGrid.Attach(new Box(Orientation.Horizontal, 0), 0, 0, 2, 2);
		glyphOverlayGrid.Attach(_topOverlay, 0, 0, 1, 1);
		glyphOverlayGrid.Attach(_rightOverlay, 1, 0, 1, 1);
		glyphOverlayGrid.Attach(_bottomOverlay, 0, 1, 1, 1);
		glyphOverlayGrid.Attach(_leftOverlay, 1, 1, 1, 1);
		return glyphOverlayGrid;
	}

	private void UpdateGlyphShape(GlyphShape shape)
	{
		// YFalse controls the top and bottom glyphs, XFalse the left and right ones, and XTrue
		// selects the tabbed glyph over the can't-dock glyph.
		_topBigImage.Visible = shape.HasFlag(GlyphShape.YFalse);
		_leftBigImage.Visible = shape.HasFlag(GlyphShape.XFalse);
		_rightBigImage.Visible = shape.HasFlag(GlyphShape.XFalse);
		_bottomBigImage.Visible = shape.HasFlag(GlyphShape.YFalse);
		_tabbedBigImage.Visible = shape.HasFlag(GlyphShape.XTrue);
		_cantDockImage.Visible = !shape.HasFlag(GlyphShape.XTrue);
	}

	private void SetOverlayMask(DockPosition position)
	{
		if (position == DockPosition.None)
		{
			_topOverlay.Visible = false;
			_rightOverlay.Visible = false;
			_bottomOverlay.Visible = false;
			_leftOverlay.Visible = false;
		}
		else
		{
			// Each quadrant is lit for the two positions whose half contains it, and for Tabbed;
			// for example Left lights _topOverlay and _bottomOverlay (the left column), and Top
			// lights _topOverlay and _rightOverlay (the top row).
			_topOverlay.Visible = position == DockPosition.Top || position == DockPosition.Left || position == DockPosition.Tabbed;
			_rightOverlay.Visible = position == DockPosition.Top || position == DockPosition.Right || position == DockPosition.Tabbed;
			_bottomOverlay.Visible = position == DockPosition.Bottom || position == DockPosition.Left || position == DockPosition.Tabbed;
			_leftOverlay.Visible = position == DockPosition.Bottom || position == DockPosition.Right || position == DockPosition.Tabbed;
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Disposes both grids, all glyphs and quadrant boxes, and ends the theme subscription.
			_disposable.Dispose();
		}

		base.Dispose(disposing);
	}
}
