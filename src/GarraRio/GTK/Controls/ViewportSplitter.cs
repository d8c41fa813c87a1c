using Gtk;
using GarraRioViews;
using GarraRio.GTK.Controls;
using Velbebex.Services.Themes;
using Gdk;
using System;
using System.Globalization;
using System.Reactive.Disposables;
using Action = System.Action;

namespace GarraRio.GTK.Controls
{
    /// <summary>
    /// This is the interface/border between two columns or two rows
    /// </summary>
    public class ViewportSplitter : EventBox
    {   private ThemeArgs _fill; //default color
        private double _opacity = 1d;
        private readonly ThemeCssProvider _css;
        private bool _isHorizontal; //default direction
        private int _length; //default length
        private Action _sizeChanged;

        /// <summary>
        /// Raised when the requested size of the splitter changes
        /// </summary>
        public event Action SizeChanged
        {
            add { _sizeChanged += value; }
            remove { _sizeChanged -= value; }
        }
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Indicates whether the splitter is horizontal or vertical
        /// </summary>
        public bool IsHorizontal
        {
            get => _isHorizontal;
            set
            {
                if (_isHorizontal == value)
                    return;
                _isHorizontal = value;
                OnIsHorizontalChanged();
            }
        }

        /// <summary>
        /// Determines the width if IsHorizontal=false and the height of IsHorizontal=true
        /// </summary>
        public int Length
        {
            get => _length;
            set
            {
                if (_length == value)
                    return;
                _length = value;
                OnLengthChanged();
            }
        }
        /// <summary>
        /// The color we'll've the widget showing
        /// </summary>
        public ThemeArgs Fill
        {
            get => _fill;
            set
            {
                if (_fill == value)
                    return;
                _fill = value;
                OnFillChanged();
            }
        }
        /// <summary>
        /// Controls how much of the Fill color will be as clear as water.
        /// Lower the value, more invisible it will be.
        /// </summary>
        public double Opacity
        {
            get => _opacity;
            set
            {
                if (_opacity == value)
                    return;
                _opacity = value;
                OnFillChanged();
            }
        }

        public ViewportSplitter() : base()
        {
            _fill = ThemeArgs.ViewportSplitter;
            // The provider is disposed with the splitter; the initial CSS uses the default theme
            // fill and full opacity.
            _css = new ThemeCssProvider(MakeCSS(Fill, Opacity), null);
            _disposables.Add(_css);
            _css.ThemeWidget(this, "vs_box", false);
            ShowAll();
        }
        /// <summary>
        /// Quadrupled braces in the interpolated verbatim string emit a doubled brace pair around
        /// the theme name, which ThemeCssProvider is expected to substitute with the themed colour.
        /// </summary>
        private string MakeCSS(ThemeArgs themeArgs, double opacity) =>
        $@"
@define-color backgroundColor {{{{{themeArgs.ToString()}}}}};

.vs_box {{
  background-image: none;
  background-color: @backgroundColor;
  opacity: {opacity.ToString(CultureInfo.InvariantCulture)};
}}";
        private void UpdateCSS()
        {
            _css.LoadCss(MakeCSS(Fill, Opacity));
        }
        /// <summary>
        /// A horizontal splitter is a 6-pixel-wide strip of height Length; a vertical one is Length
        /// wide and 6 high. SizeChanged fires after both requests are set.
        /// </summary>
        private void OnIsHorizontalChanged()
        {
            WidthRequest = _isHorizontal ? 6 : Length;
            HeightRequest = _isHorizontal ? Length : 6;
            _sizeChanged?.Invoke();
        }
        /// <summary>
        /// Same sizing rule as the direction change, so either property leaves the requests
        /// consistent.
        /// </summary>
        private void OnLengthChanged()
        {
            WidthRequest = _isHorizontal ? 6 : Length;
            HeightRequest = _isHorizontal ? Length : 6;
            _sizeChanged?.Invoke();
        }
        /// <summary>
        /// Fill and Opacity both rebuild the whole stylesheet, so changing either reloads the CSS.
        /// </summary>
        private void OnFillChanged() => UpdateCSS();

        /// <summary>
        /// A horizontal splitter shows the vertical double arrow because dragging it moves the
        /// boundary up or down; the cursor is only set once the widget has a GDK window.
        /// </summary>
        protected override bool OnEnterNotifyEvent(EventCrossing evnt)
        {
            if (Window != null)
            {
                Velbebex.Interfaces.Drawing.Cursors c =
                    IsHorizontal ?
                    Velbebex.Interfaces.Drawing.Cursors.SbVDoubleArrow :
                    Velbebex.Interfaces.Drawing.Cursors.SbHDoubleArrow;
                Window.Cursor = CursorFactory.ToGDKCursor(Window.Display, c);
            }
            return base.OnEnterNotifyEvent(evnt);
        }
        /// <summary>
        /// Restores the default cursor so the resize arrow does not persist after the pointer
        /// leaves.
        /// </summary>
        protected override bool OnLeaveNotifyEvent(EventCrossing evnt)
        {
            if (Window != null)
                Window.Cursor = CursorFactory.ToGDKCursor(Window.Display, Velbebex.Interfaces.Drawing.Cursors.Default);
            return base.OnLeaveNotifyEvent(evnt);
        }
    }
}
