namespace GarraRio.GTK.Viewports.Grids;

using System;
using Gdk;
using Gtk;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.Base;
using Velbebex.Services.Converters;
using Velbebex.Services.Themes;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Events;
using GarraRioViews;
using Point = Velbebex.Common.Types.Drawing.Point;
using Size = Velbebex.Common.Types.Drawing.Size;

/// <summary>
/// This class create a ViewportSplitter that has a viewport grid bound to its AxisRatio.
/// <br/>
/// backed by a <see cref="Velbebex.ViewModels.Viewports.ViewportGridSplitterViewModel"/>
/// <br/>
/// Inherits from <see cref="ViewportSplitter"/>.
/// </summary>
public class ViewportGridSplitterView : ViewportSplitter
{
    private Size _resolution;
    private readonly Velbebex.ViewModels.Viewports.ViewportGridSplitterViewModel _vm;
    internal event ViewportSplitterChangedHandler? SplitterChanged;
    private bool _handleActive;
    private double _startX;
    private double _startY;
    /// <summary>
    /// Split ratio along the active axis, kept within the lower and upper values.
    /// </summary>
    private double _ratio;
    private double _upperValue;
    private double _lowerValue;
    /// <summary>
    /// Set while the user drags, so changes coming from the view model do not raise a second
    /// Changed event.
    /// </summary>
    private bool userBlocked;
    private double _minStartLength;
    private double _minEndLength;

    public new bool IsHorizontal
    {
        get => base.IsHorizontal;
        private set => base.IsHorizontal = value;
    }

    public double AxisRatioValue
    {
        get => _ratio;
        // Every assignment raises SplitterChanged with state None, including the initial one in
        // InitializeComponents.
        private set
        {
            _ratio = value;
            SplitterChanged?.Invoke(this, new ViewportSplitterChangedEventArgs(_ratio, SplitterHandleState.None));
        }
    }

    /// <summary>
    /// Minimum length in pixels before the splitter; divided by the resolution to become a ratio.
    /// </summary>
    public double MinStartLength
    {
        get => _minStartLength;
        set => _minStartLength = value;
    }

    public double MinEndLength
    {
        get => _minEndLength;
        set => _minEndLength = value;
    }

    public int Index => _vm.Index;

    /// <summary>
    /// Creates a new instance of <see cref="ViewportGridSplitterView"/> with a provided viewModel.
    /// </summary>
    /// <param name="vm">the viewModel used to backe the viewGrid</param>
    public ViewportGridSplitterView(Velbebex.ViewModels.Viewports.ViewportGridSplitterViewModel vm)
    {
        _vm = vm;
        // With no view model the splitter stays uninitialised and never binds to any values.
        if (_vm is null) return;

        InitializeComponents();
        RegisterEvents();
    }

    /// <summary>
    /// Initializes the control with suitable defaults.
    /// </summary>
    private void InitializeComponents()
    {
        // The control should not show all unless explicitly called to do.
        NoShowAll = true;
        IsHorizontal = _vm.IsHorizontal;
        AxisRatioValue = _vm.AxisRatioValue;
        _upperValue = _vm.UpperValue;
        _lowerValue = _vm.LowerValue;

        // The control does not have anything to fill the background with.
        Fill = ThemeArgs.None;

        // Handle positions
        _startX = 0;
        _startY = 0;

        // Add events:
        AddEvents((int)EventMask.AllEventsMask);

        // Splitter movement is only enabled when dragging is allowed
        Sensitive = _vm.CanDrag;
    }

    /// <summary>
    /// Registers events and binds to viewmodel
    /// </summary>
    private void RegisterEvents()
    {
        // Subscriptions are handed to the view model so they are released with it.
        _vm.ShouldDispose(_vm.AttachMethodUp(() => _vm.AxisRatioValue,
                             ratio =>
                             {
                                 AxisRatioValue = ratio;
                                 // A ratio change during a drag only updates the stored value; the
                                 // Changed event is raised when no drag is active.
                                 if (!userBlocked)
                                 {
                                     SplitterChanged?.Invoke(this,
                                         new ViewportSplitterChangedEventArgs(_ratio, SplitterHandleState.Changed));
                                 }
                             }));

        _vm.ShouldDispose(_vm.AttachMethodUp(() => _vm.UpperValue, upperValue => _upperValue = upperValue));
        _vm.ShouldDispose(_vm.AttachMethodUp(() => _vm.LowerValue, lowerValue => _lowerValue = lowerValue));

        _vm.ShouldDispose(_vm.AttachMethodUp(() => _vm.CanDrag, state => Sensitive = state));
    }

    /// <summary>
    /// Intercepts the event when a mouse button is pressed down on the splitter.
    /// </summary>
    /// <param name="evnt">The <see cref="EventButton"/> object <see cref="DrawingArea.ButtonPressEvent"/>.</param>
    /// <returns>True if the event has terminated and thus no other event handling function is called afterwards.</returns>
    protected override bool OnButtonPressEvent(EventButton evnt)
    {
        // Return early if we have a blocked state.
        if (!Sensitive || _handleActive || evnt.Button != 1)
            return base.OnButtonPressEvent(evnt);

        _handleActive = true;
        _startX = evnt.X;
        _startY = evnt.Y;
        userBlocked = true;
        SplitterChanged?.Invoke(this, new ViewportSplitterChangedEventArgs(_ratio, SplitterHandleState.Start));

        return base.OnButtonPressEvent(evnt);
    }

    /// <summary>
    /// Intercepts the event when the mouse pointer is moved while the cursor is inside this DrawingArea.
    /// </summary>
    /// <param name="evnt">The Gdk.EventMotion object, exposed by <see cref="DrawingArea.MotionNotifyEvent"/>.</param>
    /// <returns>True if the event has terminated and thus no other event handling function is called afterwards.</returns>
    protected override bool OnMotionNotifyEvent(EventMotion evnt)
    {
        if (Sensitive && _handleActive)
        {
            var offset = Allocation.Location;
            // The pointer position is shifted by the allocation origin to get coordinates relative
            // to the parent.
            var pos = new Point(offset.X + (int)evnt.X, offset.Y + (int)evnt.Y);
            // Distance is measured along the split axis only, from the point where the drag
            // started.
            float distance = IsHorizontal ? (float)(pos.X - _startX) : (float)(pos.Y - _startY);
            var value = ViewportSizeConverter.Map(IsHorizontal ? _resolution.Width : _resolution.Height, 1, distance);
            // Horizontal here follows the view model, while the distance above uses the local
            // IsHorizontal.
            var startLength = _vm.IsHorizontal ? MinStartLength / _resolution.Width : MinStartLength / _resolution.Height;
            var endLength = _vm.IsHorizontal ? MinEndLength / _resolution.Width : MinEndLength / _resolution.Height;

            // Clamped to [lower + startLength, upper - endLength]; e.g. lower 0, upper 1, minimum
            // lengths 100 and 200 on a 1000-pixel width give [0.1, 0.8].
            var boundValue = Math.Max(_lowerValue + startLength, Math.Min(_upperValue - endLength, value));

            // The view model is told the ratio was set by hand before the new value is applied.
            _vm.UserSetRatioManually.Execute(null);
            _vm.AxisRatioValue = boundValue;
        }

        // Motion is never consumed, so other handlers still receive it.
        return false;
    }

    /// <summary>
    /// Intercepts the event when a mouse button is released.
    /// </summary>
    /// <param name="evnt">The <see cref="EventButton"/> object <see cref="DrawingArea.ButtonReleaseEvent"/>.</param>
    /// <returns>True if the event has terminated and thus no other event handling function is called afterwards.</returns>
    protected override bool OnButtonReleaseEvent(EventButton evnt)
    {
        // A release without an active drag is passed on unchanged; a drag's release is consumed.
        if (!_handleActive) return base.OnButtonReleaseEvent(evnt);

        _handleActive = false;
        userBlocked = false;

        SplitterChanged?.Invoke(this, new ViewportSplitterChangedEventArgs(_ratio, SplitterHandleState.Stop));
        return true;
    }

    /// <summary>
    /// Sets the window resolution to handle mouse events correctly.
    /// </summary>
    /// <param name="width">The width of the window (in pixels).</param>
    /// <param name="height">The height of the window (in pixels).</param>
    public void SetResolution(int width, int height)
    {
        _resolution = new Size(width, height);
        // The splitter's length runs across the split axis, so a horizontal splitter takes the
        // height.
        Length = IsHorizontal ? _resolution.Height : _resolution.Width;
    }
}
