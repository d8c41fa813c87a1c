/*
 * Draws one tab-like header for a dockable member, binds its label, icon and close button to a
 * MemberHeaderViewModel, and turns mouse input into select, close and tear commands. The
 * constructor builds the child controls first, then wires bindings and events, and only then asks
 * the view model to invalidate, so every render callback finds its widgets in place. Hover, press
 * and selection flags are held in fields and merged by RenderHoverStates into a style class, an
 * icon state, a fill colour and a cursor, which OnDrawn then paints. Dragging the header snapshots
 * the body as the drag icon, requests a tear, and publishes grab, move and drop events with the
 * pointer position. A GLib timer sends the move events while the drag lasts.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Cairo;
using Gdk;
using Gtk;
using Velbebex.Common.Types;
using Velbebex.Common.Types.Mouse;
using Velbebex.Common.Types.Events;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.EventPublishers;
using Velbebex.Services.Extensions;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Viewports;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using Color = Velbebex.Common.Types.Drawing.Color;
using Point = Velbebex.Common.Types.Drawing.Point;

namespace GarraRioViews
{
	internal class MemberHeaderView : TransparentEventBox, IDockableItem
	{
		#region Private Member Variables

		private const String ViewStateMappingTemplate =
			@"
@define-color gb_fg_normal {{ButtonNormalForegroundColor}};
@define-color gb_fg_hover {{ButtonHoverForegroundColor}};
@define-color gb_fg_pressed {{ButtonPressedForegroundColor}};
@define-color gb_fg_selected {{ButtonSelectedForegroundColor}};

.tab_base {
  font-size: {{$mediumFont}};
}

.tab_base:active,
.tab_base:active * {
  color: @gb_fg_pressed;
}

.highlighted,
.highlighted *,
.hinted,
.hinted *,
.normal,
.normal * {
  color: @gb_fg_normal;
}

*:hover,
*:hover * {
  color: @gb_fg_hover;
}

.selected,
.selected * {
  color: @gb_fg_selected;
}
";

		/// <summary>
		/// Divisor for the tear height cap in RequestTear, not a multiplier.
		/// </summary>
		private const decimal DragIconHeightRatio = 0.33m;
		/// <summary>
		/// Period of the timer that publishes drag moves; 50 ms gives about 20 move events per
		/// second.
		/// </summary>
		private static readonly TimeSpan DragMonitorInterval = TimeSpan.FromMilliseconds(50);
		/// <summary>
		/// The full set of state classes GetStateClass can return, removed together before one is
		/// added back.
		/// </summary>
		private static readonly String[] StateClasses = new String[] { "selected", "hinted", "normal" };
		private static readonly TargetEntry[] TearTargets = new TargetEntry[] { new TargetEntry("VELBEBEX-TEAR", TargetFlags.App, 0) };

		private readonly MemberHeaderViewModel _viewModel;
		private readonly CompositeDisposable _disposables = new CompositeDisposable();
		private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
		private readonly IEventPublisher _eventPublishers = VelbebexIoC.Default.Resolve<IEventPublisher>();
		private readonly DockRequestRegister _dockRequestRegister = VelbebexIoC.Default.Resolve<DockRequestRegister>();
		private readonly ViewRequestRegister _viewRequestRegister = VelbebexIoC.Default.Resolve<ViewRequestRegister>();
		/// <summary>
		/// True from a left press on the header until its release or the end of a drag, during
		/// which the tab renders as pressed.
		/// </summary>
		private Boolean _performingSelectClickAction;
		private Boolean _isHovering;
		/// <summary>
		/// Mirrors the close button's Active flag, set in OnStateChanged.
		/// </summary>
		private Boolean _isPressingDown;
		private Boolean _isCloseButtonHovered;
		private readonly String LocalizationKey;
		private readonly Boolean ShouldLocalizeKey;
		/// <summary>
		/// GLib source id of the drag timer; zero means no timer is running.
		/// </summary>
		private UInt32 _dragMonitor;
		private Box _box;
		private Grid _contentGrid;
		private Label _label;
		private CloseButton _closeButton;
		private ThemedImage _headerIcon;

		/// <summary>
		/// Outline width and colour used by OnDrawn, switched by RenderCaret between 1.0 and 2.0.
		/// </summary>
		private Double _caretWidth = 1.0;
		private Color _caretColour = FrameColour;

		private Cursor _normalCursor;
		private Cursor _hoveredCursor;
		/// <summary>
		/// Fill colour chosen by the Render* methods and painted inside the outline by OnDrawn.
		/// </summary>
		private Color _boxColor;

		private Boolean _canTear;

		#endregion

		public MemberHeaderView(MemberHeaderViewModel viewModel, String localizedKey = null, Boolean shouldLocalizeKey = false)
		{
			_viewModel = viewModel;
			LocalizationKey = localizedKey;
			ShouldLocalizeKey = shouldLocalizeKey;

			MemberId = _viewModel.MemberId;

			// Controls must exist before InitialiseEvents binds to them, and Invalidate comes last
			// so the bound render methods receive current view-model values.
			InitialiseControls();
			InitialiseEvents();
			_viewModel.Invalidate();
		}

		/// <summary>
		/// Raised by Close after the view model's close command has run.
		/// </summary>
		public event Action<MemberHeaderView> CloseRequested;

		private static Color NormalColour => ThemeArgs.TabBackgroundNormal.ToResourcedHTMLColour();

		private static Color HoverColour => ThemeArgs.TabBackgroundHover.ToResourcedHTMLColour();

		private static Color PressedColour => ThemeArgs.TabBackgroundPressed.ToResourcedHTMLColour();

		private static Color SelectedColour => ThemeArgs.TabBackgroundSelected.ToResourcedHTMLColour();

		private static Color DisabledColour => ThemeArgs.TabBackgroundDisabled.ToResourcedHTMLColour();

		private static Color FrameColour => ThemeArgs.TabOutline.ToResourcedHTMLColour();

		#region Initialisation

		private void InitialiseControls()
		{
			HeightRequest = 21;
			WidthRequest = 136;

			Halign = Align.Fill;
			Hexpand = true;
			Valign = Align.Start;
			Vexpand = true;

			// Reads tearability before the drag source is set up, so the first drag already knows
			// whether a tear may be requested.
			UpdateCanTear();
			InitialiseBase();
			InitialiseHeaderIcon();
			// The close button is created before the label because InitialiseLabel sizes the label
			// from the close button's width.
			InitialiseCloseButton();
			InitialiseLabel();

			// The body view is resolved from the body view model's runtime type; OnDragBegin
			// snapshots it and Dispose releases it.
			BodyView = _viewLocator.CreateView(_viewModel.Body.GetType(), _viewModel.Body) as IBodyView;

			_closeButton.StateChanged += OnStateChanged;
			// Dragging with the left button offers the same-app "VELBEBEX-TEAR" target, which
			// starts a tear.
			Gtk.Drag.SourceSet(this, ModifierType.Button1Mask, TearTargets, DragAction.Copy);
			DragBegin += OnDragBegin;
			DragEnd += OnDragEnd;
			RenderHoverStates();
			RenderThemeSection();
			ShowAll();
		}

		#endregion

		/// <summary>
		/// Renders the widget into an ARGB surface of its current allocation size and copies that
		/// into a Pixbuf, so width and height come from the allocation at call time.
		/// </summary>
		private Pixbuf Snapshot(Widget widget, out Int32 width, out Int32 height)
		{
			var allocation = widget.Allocation;
			width = allocation.Width;
			height = allocation.Height;

			using (var cst = new ImageSurface(Format.Argb32, width, height))
			{
				using (var cc = new Context(cst))
				{
					cc.PushGroup();
					widget.Draw(cc);
					cc.PopGroupToSource();
					// PaintWithAlpha paints what the body drew onto the surface, at 65%
					// opacity.
					cc.PaintWithAlpha(0.65);
				}
				return new Pixbuf(cst, 0, 0, width, height);
			}
		}

		private void OnDragBegin(object sender, DragBeginArgs args)
		{
			// Without a widget-backed body there is nothing to snapshot, so no icon, tear or grab
			// event happens.
			if (!(BodyView is Widget body))
				return;

			var px = Snapshot(body, out var width, out var height);
			var icon = new Pixbuf(Colorspace.Rgb, true, 8, width, height);
			// Blends the snapshot onto a fresh transparent pixbuf with overall alpha 128 of 255,
			// roughly halving its opacity again; the hotspot sits at the top centre of the icon.
			px.Composite(icon, 0, 0, width, height, 0.0, 0.0, 1, 1, InterpType.Bilinear, 128);
			Gtk.Drag.SetIconPixbuf(args.Context, icon, width / 2, 0);

			// The tear is requested before the grab event is published, so the register already
			// holds this header and its size.
			RequestTear();

			var pointerDevice = (Display.Default.DeviceManager.ClientPointer);
			var x = 0;
			var y = 0;
			// A null window gives the pointer position in screen coordinates.
			pointerDevice.GetPosition(null, out x, out y);
			_eventPublishers.Publish(new ViewsGrabEvent(new Point(x, y), this, Window));
			// Start manually checking cursor position for drag purposes
			MonitorTearableViewDrag();
			args.RetVal = true;
		}

		private void OnDragEnd(object sender, DragEndArgs args)
		{
			// The timer is stopped first so no move event follows the drop event published below.
			StopMonitoringTearableViewDrag();

			// A drag takes the button release, so the pressed state set on button press is cleared
			// here instead.
			if (_performingSelectClickAction)
			{
				_performingSelectClickAction = false;
				RenderHoverStates();
				_box.QueueDraw();

				if (IsRunningUnderLinuxWayland())
				{
					PresentWindow();
				}
			}
			var x = 0;
			var y = 0;
			var pointerDevice = (Display.Default.DeviceManager.ClientPointer);
			pointerDevice.GetPosition(null, out x, out y);

			// Row holds the body width stored by RequestTear, so the drop point is shifted left by
			// half of it; with x 500 and a width of 300 the drop x is 350, and y is kept at 20 or
			// more.
			var viewX = (x - _dockRequestRegister.Row / 2);
			var viewY = Math.Max(y, 20);
			_eventPublishers.Publish(new ViewsDropEvent(new Point(viewX, viewY), this));
		}

		private Boolean IsRunningUnderLinuxWayland()
		{
			var display = Display.Default;
			if (display == null)
				return false;

			var name = display.Name?.ToLowerInvariant();
			// Looks for "wayland" in the lowercased display name; a missing display or name counts
			// as not Wayland.
			return name != null && name.ToLowerInvariant().Contains("wayland");
		}

		/// <summary>
		/// Stores the body size in the dock register and runs the tear command, but only when the
		/// last tearability check allowed it.
		/// </summary>
		private void RequestTear()
		{
			if (_canTear && _viewModel != null)
			{
				var offsetWindow = this.GetGtkWindow();
				var height = BodyView.AllocatedHeight;
				var width = BodyView.AllocatedWidth;

				if (offsetWindow != null)
				{
					// The cap is the window height divided by 0.33; a 600-pixel window gives 1818,
					// so only a body taller than that is cut down.
					var maxheight = (int)(((decimal)offsetWindow.AllocatedHeight) / DragIconHeightRatio);

					if (height > maxheight)
						height = maxheight;
				}
				_dockRequestRegister.Row = width;
				_dockRequestRegister.Column = height;

				// UpdateCanTear is handed to the register so it can refresh tearability when the
				// request is handled.
				_dockRequestRegister.RegisterRequest(this, UpdateCanTear, true);
				_viewModel.TearCommand.Execute(null);
			}
		}

		private void UpdateCanTear()
		{
			_canTear = _viewModel.TearCommand.CanExecute(null);
		}

		public IBodyView BodyView { get; private set; }

		public Guid MemberId { get; }

		/// <summary>
		/// Registers this header with the view register and then runs the dock command, the same
		/// pattern RequestTear uses with the dock register.
		/// </summary>
		public void RegisterDock()
		{
			_viewRequestRegister.RegisterRequest(this, UpdateCanTear, true);
			_viewModel.DockCommand.Execute(null);
		}

		private void RenderThemeSection()
		{
			var variableSubstitutionEngine = new VariableSubstitutionEngine();
			// Defines a "disabled" variable for the theme provider, with one mapping tied to GTK
			// 3.18 and one with no version.
			variableSubstitutionEngine.Define(
				"disabled",
				new List<VariableMapping> {
					new VariableMapping(new GtkVersion(3, 18), "insensitive"),
					new VariableMapping(null, "disabled")
				}
			);

			var styler = new ThemeCssProvider(ViewStateMappingTemplate, variableSubstitutionEngine);
			// The provider is disposed together with the view.
			_disposables.Add(styler);

			styler.ThemeWidget(_label, new string[] { "tab_base", "normal" }, false);
		}

		/// <summary>
		/// Nests a horizontal box around a grid; OnDrawn paints its own background and then draws
		/// this box.
		/// </summary>
		private void InitialiseBase()
		{
			_box = new Box(
				Orientation.Horizontal,
				0)
			{
				Halign = Align.Fill,
				Hexpand = true,
				Valign = Align.Fill,
				Vexpand = true
			};
			// Homogeneous columns make every grid column the same width, so the column positions
			// used by the icon, label and close button decide their placement.
			_contentGrid = new Grid
			{
				Halign = Align.Fill,
				Hexpand = true,
				Valign = Align.Fill,
				Vexpand = true,
				ColumnHomogeneous = true,
				MarginLeft = 5,
				MarginRight = 5
			};
			_box.Add(_contentGrid);
			Add(_box);
		}

		private void InitialiseHeaderIcon()
		{
			_headerIcon = new ThemedImage(_viewModel.HeaderIconResourceId, 10, 10)
			{
				Halign = Align.Center,
				Valign = Align.Center,
				WidthRequest = 10,
				PredeterminedColor = _viewModel.HeaderIconOverrideColor,
				NoShowAll = !_viewModel.IsHeaderIconVisible
			};
			// NoShowAll is set above so the ShowAll in InitialiseControls does not show a hidden
			// icon again.
			if (_viewModel.IsHeaderIconVisible)
			{
				_headerIcon.Show();
			}
			else
			{
				_headerIcon.Hide();
			}
			_disposables.Add(_headerIcon);
			_contentGrid.Attach(_headerIcon, 0, 0, 1, 1);
		}

		private void InitialiseLabel()
		{
			// With the 10-pixel icon and the 16-pixel close button, the label width request is 136
			// - 26 - 20 = 90.
			var iconWidth = _headerIcon.WidthRequest + _closeButton.WidthRequest;
			_label = new Label
			{
				Halign = Align.Center,
				Valign = Align.Fill,
				Vexpand = true,
				Hexpand = false,
				WidthRequest = WidthRequest - iconWidth - 20,
				Ellipsize = Pango.EllipsizeMode.End,
				MaxWidthChars = 1,
			};
			// The label spans columns 0 to 5, the same cells as the header icon in column 0 and
			// the close button in column 5, and it is centred between them.
			_contentGrid.Attach(_label, 0, 0, 6, 1);
		}

		private void InitialiseCloseButton()
		{
			_closeButton = new CloseButton(16, 16, Align.Center,
			    Align.Center)
			{
				WidthRequest = 16,
			};
			_disposables.Add(_closeButton);
			_contentGrid.Attach(_closeButton, 5, 0, 1, 1);
		}

		/// <summary>
		/// A blank key shows the view-model name and keeps it bound; otherwise the key is either
		/// localized or shown as given.
		/// </summary>
		private void InitialiseLabelText()
		{
			if (String.IsNullOrWhiteSpace(LocalizationKey))
			{
				_label.Text = _viewModel.Name;
				_disposables.Add(_label.AttachPropertyUp(_viewModel, () => _label.Text, () => _viewModel.Name));
			}
			else
			{
				if (ShouldLocalizeKey)
				{
					_disposables.Add(_label.Localize(LocalizationKey));
				}
				else
				{
					_label.Text = LocalizationKey;
				}
			}
		}

		private void InitialiseEvents()
		{
			InitialiseLabelText();
			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsByTypeSelected, RenderUnitSelect));
			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsVisible, RenderVisibility));
			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsVisuallySelected, RenderCaret));
			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsHeaderIconVisible, RenderHeaderIconVisibility));
			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.HeaderIconResourceId, RenderHeaderIconMask));
			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.HeaderIconOverrideColor, RenderHeaderIconColor));
			// A theme change re-runs the state rendering, so colours read from the theme
			// properties are looked up again.
			_disposables.Add(Theme.Instance.ThemeChanged.Subscribe(OnThemeSettingChanged));
			_closeButton.ButtonReleaseEvent += OnCloseButtonReleased;
			_viewModel.CloseCommand.CanExecuteChanged += CloseCommandOnCanExecuteChanged;
			_viewModel.TearCommand.CanExecuteChanged += TearCommandOnCanExecuteChanged;
			// Called once by hand so the close button starts shown or hidden according to the
			// command's current state.
			CloseCommandOnCanExecuteChanged(null, EventArgs.Empty);
		}

		private void OnThemeSettingChanged(ThemeSetting args)
		{
			RenderHoverStates();
		}

		private void OnCloseButtonReleased(object sender, ButtonReleaseEventArgs args)
		{
			Close();
			args.RetVal = true;
		}

		/// <summary>
		/// Toggling NoShowAll together with visibility stops a parent's ShowAll from showing a
		/// widget that was hidden on purpose.
		/// </summary>
		private static void SetShow(Widget widget, Boolean visiblity)
		{
			if (visiblity)
			{
				widget.Show();
				widget.NoShowAll = false;
			}
			else
			{
				widget.Hide();
				widget.NoShowAll = true;
			}
		}

		public void Close()
		{
			_viewModel.CloseCommand.Execute(null);
			CloseRequested?.Invoke(this);
		}

		private void RenderVisibility(Boolean visiblity)
		{
			SetShow(this, visiblity);
		}

		private void RenderHeaderIconColor(Color? color)
		{
			_headerIcon.PredeterminedColor = color;
		}

		private void RenderHeaderIconMask(String resourceId)
		{
			_headerIcon.MaskResourceId = resourceId;
		}

		private void RenderHeaderIconVisibility(Boolean visible)
		{
			SetShow(_headerIcon, visible);
		}

		private void OnStateChanged(object sender, StateChangedArgs args)
		{
			// Both flags come from the close button's current state, so pressing or hovering the
			// close button also paints the whole tab as hovered.
			_isPressingDown = (_closeButton.StateFlags & StateFlags.Active) == StateFlags.Active;
			_isCloseButtonHovered = (_closeButton.StateFlags & StateFlags.Prelight) == StateFlags.Prelight;
			RenderHoverStates();
		}

		/// <summary>
		/// PreventShowing and the show-all helpers work together to keep the close button hidden
		/// while closing is not allowed.
		/// </summary>
		private void CloseCommandOnCanExecuteChanged(object sender, EventArgs e)
		{
			if (_viewModel.CloseCommand.CanExecute(null))
			{
				_closeButton.PreventShowing = false;
				_closeButton.ShowAndEnableShowAll();
				_closeButton.ShowAll();
			}
			else
			{
				_closeButton.PreventShowing = true;
				_closeButton.HideAndDisableShowAll();
			}
		}

		private void TearCommandOnCanExecuteChanged(object sender, EventArgs e)
		{
			UpdateCanTear();
		}

		private void RenderUnitSelect(Boolean selected)
		{
			// Bindings can still fire after disposal, so rendering is skipped once the disposables
			// are gone.
			if (_disposables.IsDisposed)
				return;
			// Selection brings the containing top-level window to the front before the new state
			// is drawn.
			if (selected)
				PresentWindow();
			RenderHoverStates();
			_box.QueueDraw();
		}

		private void PresentWindow()
		{
			var realParent = this.GetGtkWindow();
			realParent?.Present();
		}

		protected override bool OnEnterNotifyEvent(EventCrossing evnt)
		{
			_isHovering = true;
			RenderHoverStates();
			// Tearability is re-read on entry so a drag that starts from this hover uses a current
			// value.
			UpdateCanTear();
			_box.QueueDraw();
			return base.OnEnterNotifyEvent(evnt);
		}

		protected override bool OnLeaveNotifyEvent(EventCrossing evnt)
		{
			_isHovering = false;
			RenderHoverStates();
			_box.QueueDraw();
			return base.OnLeaveNotifyEvent(evnt);
		}

		protected override bool OnButtonPressEvent(EventButton evnt)
		{
			// A left press counts as a select only when the close button is not in its Prelight
			// state, which leaves clicks on the close button to it.
			if (GtkHelpers.WhichButtonPressed(evnt) == MouseButtons.Left && _closeButton.State != StateType.Prelight)
			{
				_performingSelectClickAction = true;
				_viewModel.SelectCommand.Execute(null);
				RenderHoverStates();
				_box.QueueDraw();
			}
			return base.OnButtonPressEvent(evnt);
		}

		protected override bool OnButtonReleaseEvent(EventButton evnt)
		{
			if (GtkHelpers.WhichButtonPressed(evnt) == MouseButtons.Left && _closeButton.State != StateType.Prelight)
			{
				_performingSelectClickAction = false;
				RenderHoverStates();
				_box.QueueDraw();
				// The release of a select click stops here, so the main window does not take it
				// as a click outside an options panel that the select opened, and close it.
				return true;
			}
			return base.OnButtonReleaseEvent(evnt);
		}

		/// <summary>
		/// Strokes a trapezoid outline from (0,0) through (10,20) and (125,20) to (135,0), fills it
		/// with the state colour, then draws the children; returning true ends drawing here.
		/// </summary>
		protected override bool OnDrawn(Context cr)
		{
			cr.LineWidth = _caretWidth;
			cr.SetContextSourceColor(_caretColour);
			cr.MoveTo(0.0, 0.0);
			// With the 2.0 selected width the bottom edge moves up half a pixel, to y 19.5.
			cr.LineTo(10.0, 20.0 - (_caretWidth > 1.0 ? 0.5 : 0.0));
			cr.LineTo(125.0, 20.0 - (_caretWidth > 1.0 ? 0.5 : 0.0));
			cr.LineTo(135.0, 0.0);
			cr.StrokePreserve();
			cr.ClosePath();
			cr.SetContextSourceColor(_boxColor);
			cr.Fill();
			PropagateDraw(_box, cr);
			return true;
		}

		/// <summary>
		/// Each timer tick publishes the pointer's screen position, but only while the timer is
		/// active and the header sits in a realised top-level window.
		/// </summary>
		private void PublishDragMove()
		{
			if (_dragMonitor == 0)
				return;

			var realParent = this.GetGtkWindow();
			if (realParent != null && realParent.Window != null)
			{
				var x = 0;
				var y = 0;
				var pointerDevice = (Display.Default.DeviceManager.ClientPointer);
				pointerDevice.GetPosition(null, out x, out y);
				_eventPublishers.Publish(new ViewsMoveEvent(new Point(x, y), this, Window));
			}
		}

		private void MonitorTearableViewDrag()
		{
			if (_dragMonitor != 0)
				return;

			// The timeout id is kept so StopMonitoringTearableViewDrag can remove it, and the
			// early return keeps a second drag from adding another timer.
			_dragMonitor = GLib.Timeout.Add((uint)DragMonitorInterval.TotalMilliseconds, OnDragMonitorTimeout);
		}

		private void StopMonitoringTearableViewDrag()
		{
			if (_dragMonitor != 0)
			{
				GLib.Source.Remove(_dragMonitor);
				_dragMonitor = 0;
			}
		}

		private bool OnDragMonitorTimeout()
		{
			PublishDragMove();
			// Returning true keeps the GLib timer repeating until the source is removed.
			return true;
		}

		#region Rendering

		/// <summary>
		/// The style class and icon state are updated before the early returns, so they change even
		/// when the disabled branch is taken.
		/// </summary>
		private void RenderHoverStates()
		{
			StyleContext.SafeRemoveClasses(StateClasses);
			StyleContext.AddClasses(new SingleItemList<string>(GetStateClass()));
			var iconState = GetIconState();
			_closeButton.SetImageState(iconState);
			_headerIcon.CurrentState = iconState;

			// Order of precedence is disabled, pressed, hovered, selected, then normal; a
			// view-model selection counts even when the widget is insensitive.
			if (!Sensitive && !_viewModel.IsByTypeSelected)
			{
				RenderDisabled();
				return;
			}
			if (_performingSelectClickAction)
			{
				RenderPressed();
				return;
			}
			if (_isPressingDown || _isCloseButtonHovered || _isHovering)
			{
				RenderHovered();
				return;
			}
			if (_viewModel.IsByTypeSelected)
			{
				RenderSelected();
				return;
			}
			RenderNormal();
		}

		private ThemedIconState GetIconState()
		{
			if (!Sensitive && !_viewModel.IsByTypeSelected)
				return ThemedIconState.Disabled;

			// Pressed covers a header press or a press on the close button.
			if (_performingSelectClickAction || _isPressingDown)
				return ThemedIconState.Pressed;

			// Every case reaching this point is Hover, including a selected tab that is not
			// hovered; for example a selected, idle tab gets the Hover icon state.
			if (!_performingSelectClickAction && !_isPressingDown && !_viewModel.IsByTypeSelected && !_isCloseButtonHovered && !_isHovering)
				return ThemedIconState.Normal;

			return ThemedIconState.Hover;
		}

		/// <summary>
		/// Only RenderNormal and RenderHovered change the cursor, so the disabled, selected and
		/// pressed states keep the last one set.
		/// </summary>
		private void RenderDisabled()
		{
			_boxColor = DisabledColour;
			_label.StyleContext.State = StateFlags.Normal;
		}

		private void RenderSelected()
		{
			_boxColor = SelectedColour;
			_label.StyleContext.State = StateFlags.Selected;
		}

		private void RenderNormal()
		{
			_boxColor = NormalColour;
			_label.StyleContext.State = StateFlags.Normal;
			SetNormalCursor();
		}

		private void RenderPressed()
		{
			_boxColor = PressedColour;
			_label.StyleContext.State = StateFlags.Selected;
		}

		private void RenderHovered()
		{
			_boxColor = HoverColour;
			_label.StyleContext.State = StateFlags.Prelight;
			SetHoveredCursor();
		}

		/// <summary>
		/// An unselected tab is always "normal"; a selected one is "selected" when idle and
		/// "hinted" while the pointer is over it.
		/// </summary>
		private String GetStateClass()
		{
			if (!_viewModel.IsByTypeSelected)
				return "normal";

			if (!_isHovering)
				return "selected";

			return "hinted";
		}

		/// <summary>
		/// Cursors are created lazily because the GDK window exists only after realisation; before
		/// that the call does nothing.
		/// </summary>
		private void SetNormalCursor()
		{
			if (Window == null)
				return;

			if (_normalCursor == null)
				_normalCursor = new Cursor(Window.Display, "default");

			Window.Cursor = _normalCursor;
		}

		private void SetHoveredCursor()
		{
			if (Window == null)
				return;

			if (_hoveredCursor == null)
				_hoveredCursor = new Cursor(Window.Display, "pointer");

			Window.Cursor = _hoveredCursor;
		}

		/// <summary>
		/// Only the caret fields change here, so the new outline shows on the next redraw.
		/// </summary>
		private void RenderCaret(Boolean selected)
		{
			_caretWidth = selected ? 2.0 : 1.0;
			_caretColour = selected ? SelectedColour : FrameColour;
		}

		#endregion

		/// <summary>
		/// Handlers are removed and the drag timer is stopped before the body and the collected
		/// disposables are released.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_closeButton.StateChanged -= OnStateChanged;
				_closeButton.ButtonReleaseEvent -= OnCloseButtonReleased;
				_viewModel.CloseCommand.CanExecuteChanged -= CloseCommandOnCanExecuteChanged;
				_viewModel.TearCommand.CanExecuteChanged -= TearCommandOnCanExecuteChanged;
				DragBegin -= OnDragBegin;
				DragEnd -= OnDragEnd;
				StopMonitoringTearableViewDrag();
				BodyView.Dispose();
				_disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
