/*
 * Turns mouse input on the waveform graph into drawing and zoom changes on the shared
 * AwgEditorModel, and re-renders the graph image whenever its size or the model changes. The view
 * pushes Size, MousePosition and MouseOverGraph in and fires the two button commands. A press sets
 * _down, every position change while it is set is handled as a drag, and the release finishes a
 * line or a zoom selection. Pixel coordinates map to a buffer position inside the current zoom
 * window and to volts across plus and minus MaxVolts. The AwgZoomToolState is shared with the zoom
 * overview and decides whether a drag pans or selects.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Awg.Toolbar;

namespace Velbebex.ViewModels.Awg
{
    /// <summary>
    /// The AWG editor graph: renders the (zoomed) buffer; in Draw mode the mouse draws free-hand
    /// or lines; with the zoom overview shown, dragging selects an area or pans.
    /// </summary>
    public class AwgGraphViewModel : ViewModelBase
    {
        private readonly AwgEditorModel _model;
        private readonly AwgZoomToolState _tool;
        private Size _size;
        private IImage _image;
        private Point _mousePosition;
        private bool _mouseOverGraph;
        /// <summary>
        /// Set only by the press and cleared only by the release; MousePosition checks it so plain
        /// mouse moves never edit anything.
        /// </summary>
        private bool _down;
        /// <summary>
        /// Anchor of the gesture, used at release as the start of a straight line or one edge of a
        /// zoom selection.
        /// </summary>
        private Point _downPosition;
        private Point _lastPosition;

        public AwgGraphViewModel(AwgEditorModel model, AwgZoomToolState tool)
        {
            _model = model;
            _tool = tool;
            MouseLeftButtonDown = new RelayCommand(OnDown);
            MouseLeftButtonUp = new RelayCommand(OnUp);
            _model.Changed += OnChanged;
        }

        public Size Size
        {
            get => _size;
            set
            {
                // Re-renders only when the size really changed, so the image always matches the
                // current pixel dimensions.
                if (SetProperty(ref _size, value)) Render();
            }
        }

        public IImage Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        public bool MouseOverGraph
        {
            get => _mouseOverGraph;
            set
            {
                if (!SetProperty(ref _mouseOverGraph, value)) return;
                // Both cursor flags depend on _mouseOverGraph, so the view must be told to re-read
                // them.
                RaisePropertyChanged(nameof(ShowCrossCursor));
                RaisePropertyChanged(nameof(ShowHandCursor));
            }
        }

        public Point MousePosition
        {
            get => _mousePosition;
            set
            {
                // The old point is captured before SetProperty overwrites it, so a drag sees the
                // segment from the previous point to the new one.
                var previous = _mousePosition;
                if (!SetProperty(ref _mousePosition, value)) return;
                if (_down) OnDrag(previous, value);
            }
        }

        public bool ShowCrossCursor => _mouseOverGraph && _model.Mode == AwgInteractionMode.Draw;

        public bool ShowHandCursor => _mouseOverGraph && _model.ZoomOverviewShowing && _tool.PanMode;

        public ICommand MouseLeftButtonDown { get; }

        public ICommand MouseLeftButtonUp { get; }

        private double XToPosition(int x)
        {
            // f is the fraction of the width; dividing by Width - 1 makes the last pixel map to
            // exactly 1. For example, width 101 and x 50 give f 0.5, which with zoom 0.2..0.6
            // gives position 0.4. A width of 1 or less gives 0 and avoids dividing by zero, and
            // the clamp pins points outside the graph to the zoom edges.
            double f = _size.Width <= 1 ? 0 : (double)x / (_size.Width - 1);
            return _model.ZoomStart + (_model.ZoomEnd - _model.ZoomStart) * Math.Max(0, Math.Min(1, f));
        }

        private double YToVolts(int y)
        {
            // The top row maps to +MaxVolts and the bottom row to -MaxVolts. For example, height
            // 201 and y 50 give f 0.25, hence 0.5 * MaxVolts. Unlike the x mapping, this result is
            // not clamped.
            double f = _size.Height <= 1 ? 0 : (double)y / (_size.Height - 1);
            return (1 - 2 * f) * _model.MaxVolts;
        }

        private void OnDown()
        {
            _down = true;
            _downPosition = _lastPosition = _mousePosition;
            // In free-hand mode the press itself places a point, so a click without movement still
            // edits the buffer.
            if (_model.Mode == AwgInteractionMode.Draw && _model.DrawType == AwgDrawType.Free)
            {
                _model.DrawPoint(XToPosition(_mousePosition.X), YToVolts(_mousePosition.Y));
            }
        }

        private void OnDrag(Point previous, Point current)
        {
            // Each drag event adds one short segment from the previous point to the current one,
            // so a free-hand stroke is a chain of lines.
            if (_model.Mode == AwgInteractionMode.Draw && _model.DrawType == AwgDrawType.Free)
            {
                // The press recorded the stroke's one undo step.
                _model.DrawLine(XToPosition(previous.X), YToVolts(previous.Y), XToPosition(current.X), YToVolts(current.Y), false);
            }
            else if (_model.ZoomOverviewShowing && _tool.PanMode)
            {
                // Dragging right makes shift negative and moves the window left, so the content
                // follows the hand. For example, with zoom 0.2..0.4 and width 101, moving from x
                // 50 to 60 gives 0.3 - 0.32 = -0.02, and the new zoom is 0.18..0.38.
                double shift = XToPosition(previous.X) - XToPosition(current.X);
                double span = _model.ZoomEnd - _model.ZoomStart;
                // The clamp to the range 0 to 1 - span keeps the window inside the buffer without
                // changing its width.
                double start = Math.Max(0, Math.Min(1 - span, _model.ZoomStart + shift));
                _model.SetZoom(start, start + span);
            }

            _lastPosition = current;
        }

        private void OnUp()
        {
            // A release without a matching press is ignored.
            if (!_down) return;
            _down = false;
            if (_model.Mode == AwgInteractionMode.Draw && _model.DrawType == AwgDrawType.Line)
            {
                // Line mode draws only at release, as one straight line from the press point to
                // the release point.
                _model.DrawLine(XToPosition(_downPosition.X), YToVolts(_downPosition.Y), XToPosition(_mousePosition.X), YToVolts(_mousePosition.Y));
            }
            else if (_model.ZoomOverviewShowing && !_tool.PanMode && Math.Abs(_mousePosition.X - _downPosition.X) > 3)
            {
                double a = XToPosition(_downPosition.X), b = XToPosition(_mousePosition.X);
                // Min and Max let the selection be dragged in either direction.
                _model.SetZoom(Math.Min(a, b), Math.Max(a, b));
            }
        }

        private void Render()
        {
            // Skips rendering while the size is zero or negative, and the previous image stays in
            // place.
            if (_size.Width <= 0 || _size.Height <= 0) return;
            Image = AwgRenderer.Render(_model.Samples, _model.MaxVolts, _size.Width, _size.Height, _model.ZoomStart, _model.ZoomEnd);
        }

        private void OnChanged(object sender, EventArgs e)
        {
            // A model change can alter the samples, the zoom, Mode or ZoomOverviewShowing, so the
            // image and both cursor flags are refreshed.
            Render();
            RaisePropertyChanged(nameof(ShowCrossCursor));
            RaisePropertyChanged(nameof(ShowHandCursor));
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes so the longer-lived model stops calling into a disposed graph.
            if (disposing) _model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
