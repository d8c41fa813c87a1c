/*
 * Scrolling container that stacks three children in grid cell (0,0): a vertical box holding 20 px
 * top and bottom strips, a horizontal box holding 20 px left and right strips, and a box wrapping
 * the ScrolledWindow that receives content. Each strip has its own CSS provider drawing a gradient
 * whose opacity UpdateGradients sets from how far the content extends past that edge, recalculated
 * whenever either adjustment changes its value or bounds. Widgets and providers are built before
 * the adjustments are subscribed to, and Dispose unsubscribes those handlers and disposes the five
 * providers held in one CompositeDisposable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive.Concurrency;
using Gdk;
using Gtk;
using Velbebex.MVVM.Interfaces;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.Services.Themes;
using Velbebex.MVVM.IoC;
using Range = Gtk.Range;
using ScrolledWindow = Gtk.ScrolledWindow;
using VScrollbar = Gtk.VScrollbar;

namespace GarraRio.GTK.Controls.Themed
{
    using System.Reactive.Disposables;

    /// <summary>
    /// Widget class that provides a sliding mechanism by which the user can scroll through either a horizontal or a vertical axis through a subordinate widget.
    /// <para>This control may be used to scroll through a subordinate widget and is inserted as a 'slider' which shows exactly one child and allows you to slide through its content using the native scroll mechanism on the current platform.</para>
    /// </summary>
    public class ThemedSlider : Gtk.Grid
    {
        /// <summary>
        /// Holds only the scrollbar variable; the engine built in ThemeSlider replaces it with one
        /// of the two styles below, the first mapped to GtkVersion 3.18 and the second to no
        /// version.
        /// </summary>
        private const string ScrollbarStyleTemplate = "\r\n{{$scrollbar}}\r\n";
        /// <summary>
        /// Uses the class selectors and style properties from before the CSS node names of GTK
        /// 3.20; both styles make the slider 8 px thick, the width the 8 px margins elsewhere
        /// reserve.
        /// </summary>
        private const string LegacyScrollbarStyle = "\r\n@define-color ts_troughBackgroundColor {{ScrollerTrackNormalColor}};\r\n@define-color ts_sliderNormalColor {{ScrollerThumbNormalColor}};\r\n@define-color ts_sliderPressedColor {{ScrollerThumbPressedColor}};\r\n\r\n.ts_scrollbar .scrollbar,\r\n.ts_scrollbar .scrollbar:hover {\r\n  background-image: none;\r\n  background-color: @ts_troughBackgroundColor;\r\n  -GtkScrollbar-min-slider-width: 8px;\r\n  -GtkRange-slider-width: 8px;\r\n}\r\n\r\n.ts_scrollbar .scrollbar.slider {\r\n  background-image: none;\r\n  background-color: @ts_sliderNormalColor;\r\n}\r\n\r\n.ts_scrollbar .scrollbar.slider:hover {\r\n  background-image: none;\r\n  background-color: @ts_sliderPressedColor;\r\n}\r\n";
        /// <summary>
        /// Targets the scrollbar, trough and slider CSS nodes, adds a 3 px gap between trough and
        /// content, and sets the slider's minimum size to 8 px.
        /// </summary>
        private const string ScrollbarStyle = "\r\n@define-color ts_troughBackgroundColor {{ScrollerTrackNormalColor}};\r\n@define-color ts_sliderNormalColor {{ScrollerThumbNormalColor}};\r\n@define-color ts_sliderPressedColor {{ScrollerThumbPressedColor}};\r\n\r\nscrollbar slider {\r\n  border: 0px;\r\n  min-height: 8px;\r\n  min-width: 8px;\r\n}\r\n\r\nscrollbar trough,\r\nscrollbar trough:active {\r\n  background-color: @ts_troughBackgroundColor;\r\n  opacity: 1.0;\r\n}\r\n\r\nscrollbar.vertical trough{\r\n  margin-left: 3px;\r\n}\r\n\r\nscrollbar.horizontal trough{\r\n  margin-top: 3px;\r\n}\r\n\r\nscrollbar slider,\r\nscrollbar .slider {\r\n  background-color: @ts_sliderNormalColor;\r\n}\r\n\r\nscrollbar slider:hover,\r\nscrollbar .slider:hover {\r\n  background-color: @ts_sliderPressedColor;\r\n}\r\n";
        /// <summary>
        /// Resolved once per instance from the default container; ScrollToPoint schedules on its
        /// MainScheduler.
        /// </summary>
        private readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
        private readonly bool _hasVerticalScrollBar;
        private readonly bool _hasHorizontalScrollBar;
        private readonly bool _alwaysShowScrollBars;
        private readonly Adjustment _verticalAdjustment;
        private readonly Adjustment _horizontalAdjustment;
        private Box _topBox;
        private Box _bottomBox;
        private Box _leftBox;
        private Box _rightBox;
        private ScrolledWindow _scrolledWindow;
        /// <summary>
        /// Starts true to match the strips being shown in ConfigureWidget.
        /// </summary>
        private bool _fade = true;
        private ThemeArgs _gradientShading = ThemeArgs.ScrollerGradientShading;
        private ThemeCssProvider _topStyle;
        private ThemeCssProvider _bottomStyle;
        private ThemeCssProvider _leftStyle;
        private ThemeCssProvider _rightStyle;
        public ThemedSlider(bool hasVerticalScrollBar = true, bool hasHorizontalScrollBar = false, bool alwaysShowScrollBars = false, Gtk.Adjustment verticalAdjustment = null, Gtk.Adjustment horizontalAdjustment = null)
        {
            _hasVerticalScrollBar = hasVerticalScrollBar;
            _hasHorizontalScrollBar = hasHorizontalScrollBar;
            _alwaysShowScrollBars = alwaysShowScrollBars;
            _verticalAdjustment = verticalAdjustment;
            _horizontalAdjustment = horizontalAdjustment;
            ConfigureWidget();
            EstablishEvents();
        }

        private void ConfigureWidget()
        {
            Margin = 0;
            _scrolledWindow = new ScrolledWindow()
            {
                VscrollbarPolicy = _hasVerticalScrollBar ? (_alwaysShowScrollBars ? PolicyType.Always : PolicyType.Automatic) : PolicyType.Never,
                HscrollbarPolicy = _hasHorizontalScrollBar ? (_alwaysShowScrollBars ? PolicyType.Always : PolicyType.Automatic) : PolicyType.Never,
                Vexpand = true,
                Hexpand = true,
                Valign = Align.Fill,
                Halign = Align.Fill,
                Name = "ThemedSliderScrolledWindow"
            };
            // Caller-supplied adjustments replace the window's own before EstablishEvents
            // subscribes, so the handlers attach to whichever adjustment is in use.
            if (_verticalAdjustment != null) _scrolledWindow.Vadjustment = _verticalAdjustment;
            if (_horizontalAdjustment != null) _scrolledWindow.Hadjustment = _horizontalAdjustment;
            // Each scrollbar is pulled 8 px in from the corner when the other bar exists, so the
            // two 8 px bars do not overlap there.
            _scrolledWindow.VScrollbar.MarginBottom = _hasHorizontalScrollBar ? 8 : 0;
            _scrolledWindow.HScrollbar.MarginRight = _hasVerticalScrollBar ? 8 : 0;
            // NoShowAll lets a parent's ShowAll leave the strips alone, so Fade alone decides
            // whether they are visible.
            _topBox = new Box(Orientation.Horizontal, 0) { Hexpand = true, Halign = Align.Fill, HeightRequest = 20, NoShowAll = true };
            _bottomBox = new Box(Orientation.Horizontal, 0) { Hexpand = true, Halign = Align.Fill, HeightRequest = 20, NoShowAll = true };
            _leftBox = new Box(Orientation.Horizontal, 0) { Vexpand = true, Valign = Align.Fill, WidthRequest = 20, NoShowAll = true };
            _rightBox = new Box(Orientation.Horizontal, 0) { Vexpand = true, Valign = Align.Fill, WidthRequest = 20, NoShowAll = true };
            _leftBox.Show();
            _topBox.Show();
            _rightBox.Show();
            _bottomBox.Show();
            // The overlay containers stop 8 px short of each edge that has a scrollbar, keeping
            // the gradient strips off the bars.
            var verticalOverlayContainer = new Gtk.VBox() { Vexpand = true, Hexpand = true, Valign = Align.Fill, Halign = Align.Fill, MarginRight = _hasVerticalScrollBar ? 8 : 0, MarginBottom = _hasHorizontalScrollBar ? 8 : 0 };
            var horizontalOverlayContainer = new Gtk.HBox() { Vexpand = true, Hexpand = true, Valign = Align.Fill, Halign = Align.Fill, MarginRight = _hasVerticalScrollBar ? 8 : 0, MarginBottom = _hasHorizontalScrollBar ? 8 : 0 };
            verticalOverlayContainer.PackStart(_topBox, false, false, 0);
            verticalOverlayContainer.PackEnd(_bottomBox, false, false, 0);
            horizontalOverlayContainer.PackStart(_leftBox, false, false, 0);
            horizontalOverlayContainer.PackEnd(_rightBox, false, false, 0);
            // All three containers share cell (0,0), so the strips occupy the edges of the same
            // area as the scrolled content.
            Attach(verticalOverlayContainer, 0, 0, 1, 1);
            Attach(horizontalOverlayContainer, 0, 0, 1, 1);
            var contentContainer = new Box(Orientation.Horizontal, 0){Vexpand = true, Hexpand = true };
            contentContainer.Add(_scrolledWindow);
            Attach(contentContainer, 0, 0, 1, 1);
            // ThemeSlider must run first because UpdateGradients loads CSS into the four providers
            // it creates; the first UpdateGradients replaces the full-opacity styles with ones for
            // the initial adjustment values.
            ThemeSlider();
            UpdateGradients();
        }

        private void ThemeSlider()
        {
            var styleEngine = new VariableSubstitutionEngine();
            styleEngine.Define("scrollbar", new List<VariableMapping>
            {
                new VariableMapping(new GtkVersion(3, 18, null), LegacyScrollbarStyle),
                new VariableMapping(null, ScrollbarStyle)
            });
            // The strips start at full opacity, scaler 1, until UpdateGradients runs.
            _topStyle = new ThemeCssProvider(GetOverlayTopStyle(1), null);
            _bottomStyle = new ThemeCssProvider(GetOverlayBottomStyle(1), null);
            _leftStyle = new ThemeCssProvider(GetOverlayLeftStyle(1), null);
            _rightStyle = new ThemeCssProvider(GetOverlayRightStyle(1), null);
            var sliderStyle = new ThemeCssProvider(ScrollbarStyleTemplate, styleEngine);
            _topStyle.ThemeWidget(_topBox, new[] { "ts_overlay_top" }, false);
            _bottomStyle.ThemeWidget(_bottomBox, new[] { "ts_overlay_bottom" }, false);
            _leftStyle.ThemeWidget(_leftBox, new[] { "ts_overlay_left" }, false);
            _rightStyle.ThemeWidget(_rightBox, new[] { "ts_overlay_right" }, false);
            // The legacy selectors match through this class as an ancestor; the newer ones do not
            // mention it.
            sliderStyle.ThemeWidget(_scrolledWindow, new[] { "ts_scrollbar" }, false);
            _compositeDisposable.Add(_topStyle);
            _compositeDisposable.Add(_bottomStyle);
            _compositeDisposable.Add(_leftStyle);
            _compositeDisposable.Add(_rightStyle);
            _compositeDisposable.Add(sliderStyle);
        }

        /// <summary>
        /// The gradient runs from the edge, with alpha equal to scaler, to fully transparent at the
        /// inner side of the strip, in the theme color named by GradientShading. The scaler is
        /// formatted with the invariant culture so 0.4 stays 0.4 and not 0,4 under a locale with a
        /// decimal comma.
        /// </summary>
        private string GetOverlayTopStyle(double scaler)
        {
            return "\r\n@define-color ts_backgroundColor {{" + GradientShading.ToString() + "}};\r\n\r\n.ts_overlay_top{\r\n  background-color: transparent;\r\n  background-image: -gtk-gradient (linear,\r\n  left top,\r\n  left bottom,\r\n  from (alpha(@ts_backgroundColor, " + scaler.ToString(CultureInfo.InvariantCulture) + ")),\r\n  to (alpha(@ts_backgroundColor, 0.0)));\r\n}";
        }

        /// <summary>
        /// Same as the top style, with the gradient running upward from the bottom edge.
        /// </summary>
        private string GetOverlayBottomStyle(double scaler)
        {
            return "\r\n@define-color ts_backgroundColor {{" + GradientShading.ToString() + "}};\r\n\r\n.ts_overlay_bottom{\r\n  background-color: transparent;\r\n  background-image: -gtk-gradient (linear,\r\n  left bottom,\r\n  left top,\r\n  from (alpha(@ts_backgroundColor, " + scaler.ToString(CultureInfo.InvariantCulture) + ")),\r\n  to (alpha(@ts_backgroundColor, 0.0)));\r\n}";
        }

        private string GetOverlayLeftStyle(double scaler)
        {
            return "\r\n@define-color ts_backgroundColor {{" + GradientShading.ToString() + "}};\r\n\r\n.ts_overlay_left{\r\n  background-color: transparent;\r\n  background-image: -gtk-gradient (linear,\r\n  left top,\r\n  right top,\r\n  from (alpha(@ts_backgroundColor, " + scaler.ToString(CultureInfo.InvariantCulture) + ")),\r\n  to (alpha(@ts_backgroundColor, 0.0)));\r\n}";
        }

        private string GetOverlayRightStyle(double scaler)
        {
            return "\r\n@define-color ts_backgroundColor {{" + GradientShading.ToString() + "}};\r\n\r\n.ts_overlay_right{\r\n  background-color: transparent;\r\n  background-image: -gtk-gradient (linear,\r\n  right top,\r\n  left top,\r\n  from (alpha(@ts_backgroundColor, " + scaler.ToString(CultureInfo.InvariantCulture) + ")),\r\n  to (alpha(@ts_backgroundColor, 0.0)));\r\n}";
        }

        /// <summary>
        /// Adds a child to this widget with the GTK+Child wrapped within a viewport control.
        /// </summary>
        /// <param name="child">The child widget.</param>
        public void AddWithViewport(Widget child)
        {
            // An 8 px margin on the viewport's right or bottom keeps content clear of the matching
            // scrollbar; the margins add to any already set.
            _scrolledWindow.AddWithViewport(child);
            if (_scrolledWindow.Child is Viewport)
            {
                _scrolledWindow.Child.MarginRight += _hasVerticalScrollBar ? 8 : 0;
                _scrolledWindow.Child.MarginBottom += _hasHorizontalScrollBar ? 8 : 0;
            }
        }

        /// <summary>
        /// Adds a child to this widget with the GTK+Child sized to the child window.
        /// </summary>
        /// <param name="child">The child widget.</param>
        public new void Add(Widget child)
        {
            // ScrolledWindow.Add wraps a child that cannot scroll itself in a Viewport, so the
            // extra margins apply only then; a scrollable child is added directly and gets none.
            _scrolledWindow.Add(child);
            if (_scrolledWindow.Child is Viewport)
            {
                _scrolledWindow.Child.MarginRight += _hasVerticalScrollBar ? 8 : 0;
                _scrolledWindow.Child.MarginBottom += _hasHorizontalScrollBar ? 8 : 0;
            }
        }

        /// <summary>
        /// Gets the scrolled window that determines this scrolling mechanism behavior.
        /// </summary>
        public ScrolledWindow GetScrolledWindow => _scrolledWindow;

        /// <summary>
        /// Shows or hides all four gradient strips together; the gradients keep updating either
        /// way.
        /// </summary>
        public bool Fade
        {
            get
            {
                return _fade;
            }
            set
            {
                _fade = value;
                _leftBox.Visible = _fade;
                _topBox.Visible = _fade;
                _rightBox.Visible = _fade;
                _bottomBox.Visible = _fade;
            }
        }

        /// <summary>
        /// The setter only stores the value; the strips pick it up the next time UpdateGradients
        /// rebuilds their CSS after an adjustment change.
        /// </summary>
        public ThemeArgs GradientShading
        {
            get
            {
                return _gradientShading;
            }
            set
            {
                _gradientShading = value;
            }
        }

        /// <summary>
        /// Subscribes to GTK+ events on the scrolling mechanisms in order to respond to changes in the positioning of the viewport child.
        /// </summary>
        private void EstablishEvents()
        {
            // Changed fires when bounds or page size change and ValueChanged when the position
            // moves; both redraw the gradients.
            _scrolledWindow.Vadjustment.Changed += VadjustmentOnChanged;
            _scrolledWindow.Vadjustment.ValueChanged += VadjustmentOnChanged;
            _scrolledWindow.Hadjustment.Changed += HadjustmentOnChanged;
            _scrolledWindow.Hadjustment.ValueChanged += HadjustmentOnChanged;
        }

        public void ScrollToBottom()
        {
            // Asks for a value far past any realistic content height; GTK clamps an adjustment's
            // value to Upper minus PageSize, which is the bottom.
            ScrollToPoint(1000000000);
        }

        public void ScrollToPoint(int point)
        {
            // Sets the vertical value on the main scheduler after 100 ms instead of at once; the
            // point is an absolute adjustment value, clamped by GTK between Lower and Upper minus
            // PageSize.
            _synchronizer.MainScheduler.Schedule(true, TimeSpan.FromMilliseconds(100), (scheduler, state) =>
            {
                var adjustment = GetScrolledWindow?.Vadjustment;
                if (adjustment != null)
                {
                    adjustment.Value = point;
                }
                return null;
            });
        }
        /// <summary>
        /// Event handler for the vertical adjustment control.
        /// </summary>
        private void VadjustmentOnChanged(object sender, EventArgs e)
        {
            UpdateGradients();
        }

        /// <summary>
        /// Event handler for the horizontal adjustment control.
        /// </summary>
        private void HadjustmentOnChanged(object sender, EventArgs e)
        {
            UpdateGradients();
        }

        /// <summary>
        /// Updates the gradients on the top, bottom, left and right peripheral boxes to indicate how much content is remaining beyond the <see cref="ScrolledWindow"/> borders.
        /// </summary>
        private void UpdateGradients()
        {
            var vAdjustment = _scrolledWindow.Vadjustment;
            var hAdjustment = _scrolledWindow.Hadjustment;
            // Each scaler is the content hidden beyond that edge, capped at 50 and divided by 50:
            // with Lower 0 and Value 20 the top gradient gets alpha 0.4, and with Upper 1000,
            // PageSize 300 and Value 20 the bottom one gets 1.0 because 680 is capped. At an edge
            // the scaler is 0 and the strip is fully transparent.
            var topScaler = Math.Min(vAdjustment.Value - vAdjustment.Lower, 50) / 50d;
            _topStyle.LoadCss(GetOverlayTopStyle(topScaler));
            var bottomScaler = Math.Min(vAdjustment.Upper - vAdjustment.PageSize - vAdjustment.Value, 50) / 50d;
            _bottomStyle.LoadCss(GetOverlayBottomStyle(bottomScaler));
            // The horizontal scalers are computed even when the slider has no horizontal
            // scrollbar.
            var leftScaler = Math.Min(hAdjustment.Value - hAdjustment.Lower, 50) / 50d;
            _leftStyle.LoadCss(GetOverlayLeftStyle(leftScaler));
            var rightScaler = Math.Min(hAdjustment.Upper - hAdjustment.PageSize - hAdjustment.Value, 50) / 50d;
            _rightStyle.LoadCss(GetOverlayRightStyle(rightScaler));
        }

        private void ReleaseResources()
        {
            // A scrolled window already destroyed has lost its scrollbars, and asking it for its
            // adjustments then fails with GTK criticals; they went with it.
            if (_scrolledWindow.VScrollbar == null || _scrolledWindow.HScrollbar == null)
            {
                return;
            }
            if (_scrolledWindow.Vadjustment != null)
            {
                _scrolledWindow.Vadjustment.Changed -= VadjustmentOnChanged;
                _scrolledWindow.Vadjustment.ValueChanged -= VadjustmentOnChanged;
            }
            if (_scrolledWindow.Hadjustment != null)
            {
                _scrolledWindow.Hadjustment.Changed -= HadjustmentOnChanged;
                _scrolledWindow.Hadjustment.ValueChanged -= HadjustmentOnChanged;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the handlers before the providers are disposed, so an adjustment event
                // does not then call UpdateGradients on them.
                ReleaseResources();
                _compositeDisposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
