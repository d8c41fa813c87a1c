/*
 * Shows a small picture of the whole selected buffer with the current zoom window outlined, and
 * exposes the session's ZoomState as commands and bindable values. Every command acts on that
 * shared ZoomState. Its Changed event comes back here to refresh the bound values and redraw on
 * the UI thread, and GraphViewModel listens to the same event. Pressing and dragging in the
 * picture keeps the zoom window centred on the pointer. Closing hides the overview until the next
 * zoom change.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Mouse;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.Interfaces.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// The zoom overview: the whole buffer with the zoomed window outlined, 1-2-5 zoom steps
    /// per axis, undo zoom, zoom out full, and the marquee and pan tools. Clicking or dragging in
    /// the overview moves the window there. Shown while zoomed.
    /// </summary>
    public class ZoomOverviewViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;
        private IImage _image;
        private Size _size;
        private Cursors _cursor = Cursors.Default;
        private bool _dragging;
        /// <summary>
        /// Set by CloseOverview and cleared on every zoom change.
        /// </summary>
        private bool _closed;

        public ZoomOverviewViewModel(CaptureSession session)
        {
            _session = session;
            ZoomInX = new RelayCommand(() => Zoom.ZoomInX());
            ZoomOutX = new RelayCommand(() => Zoom.ZoomOutX());
            ZoomInY = new RelayCommand(() => Zoom.ZoomInY());
            ZoomOutY = new RelayCommand(() => Zoom.ZoomOutY());
            UndoZoom = new RelayCommand(() => Zoom.Undo());
            ZoomOutFull = new RelayCommand(() => Zoom.ZoomOutFull());
            ZoomMarquee = new RelayCommand(() => Zoom.Tool = ZoomTool.Marquee);
            Pointer = new RelayCommand(() => Zoom.Tool = ZoomTool.Pointer);
            // Releasing the zoom slider redraws the overview picture.
            ZoomSliderButtonRelease = new RelayCommand(Render);
            MouseEvent = new RelayCommand(o => OnMouse(o as MouseInput));
            CloseOverview = new RelayCommand(() =>
            {
                _closed = true;
                RaisePropertyChanged(nameof(IsEnabled));
            });
            Zoom.Changed += OnZoomChanged;
            _session.Buffers.Changed += OnBuffersChanged;
        }

        /// <summary>
        /// Read from the session on each use rather than stored.
        /// </summary>
        private ZoomState Zoom => _session.Zoom;

        public ICommand ZoomInX { get; }

        public ICommand ZoomOutX { get; }

        public ICommand ZoomInY { get; }

        public ICommand ZoomOutY { get; }

        public ICommand UndoZoom { get; }

        public ICommand ZoomOutFull { get; }

        public ICommand ZoomMarquee { get; }

        public ICommand Pointer { get; }

        public ICommand ZoomSliderButtonRelease { get; }

        /// <summary>Hides the overview until the zoom changes again.</summary>
        public ICommand CloseOverview { get; }

        /// <summary>Takes a <see cref="MouseInput"/> in overview pixels.</summary>
        public ICommand MouseEvent { get; }

        public bool IsZoomMarquee => Zoom.Tool == ZoomTool.Marquee;

        public bool IsPointer => Zoom.Tool == ZoomTool.Pointer;

        /// <summary>The overview shows while the graph is zoomed, unless closed since the last zoom change.</summary>
        public bool IsEnabled => Zoom.IsZoomed && !_closed;

        public EngineeringNumber ZoomX
        {
            get => Engineering.Create(Zoom.ZoomX, "");
            // Changing one axis passes the other axis's current value unchanged, and a null entry
            // is ignored.
            set { if (value != null) Zoom.SetZoom(value.Value, Zoom.ZoomY); }
        }

        public EngineeringNumber ZoomY
        {
            get => Engineering.Create(Zoom.ZoomY, "");
            set { if (value != null) Zoom.SetZoom(Zoom.ZoomX, value.Value); }
        }

        /// <summary>
        /// Both axes share ZoomState.MaxZoom as their upper limit.
        /// </summary>
        public double MaxZoomX => ZoomState.MaxZoom;

        public double MaxZoomY => ZoomState.MaxZoom;

        public IImage Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        public Cursors Cursor
        {
            get => _cursor;
            private set => SetProperty(ref _cursor, value);
        }

        /// <summary>The overview picture's size; setting it renders the picture.</summary>
        public Size Size
        {
            get => _size;
            set
            {
                if (SetProperty(ref _size, value)) Render();
            }
        }

        /// <summary>Renders the whole selected buffer and outlines the zoom window.</summary>
        public void Render()
        {
            // Nothing is drawn for a picture with no area.
            if (_size.Width < 1 || _size.Height < 1) return;
            // The picture is rendered on the calling thread with the session's instrument and time
            // per division; only assigning Image is sent to the UI thread.
            var image = _session.Renderer.Render(_session.Buffers.Selected, _size.Width, _size.Height, null,
                _session.Timebase.Instrument, _session.Timebase.TimePerDivision);
            // The outline uses the zoom fractions directly, so an offset of 0.25 and a width of
            // 0.5 outline the middle half of the picture's width.
            GraphPicture.DrawWindow(image, Zoom.OffsetX, Zoom.OffsetY, Zoom.VisibleWidth, Zoom.VisibleHeight, 0xFF8000);
            UiThread.Run(() =>
            {
                if (!IsDisposed) Image = image;
            });
        }

        private void OnMouse(MouseInput input)
        {
            if (input == null || _size.Width < 1 || _size.Height < 1) return;
            // A press starts a drag, and while dragging every event, including the press itself,
            // recentres the window.
            if (input.IsDown) _dragging = true;
            if (_dragging)
            {
                Cursor = Cursors.Grab;
                double fx = input.Location.X / (double)_size.Width;
                double fy = input.Location.Y / (double)_size.Height;
                // The pointer becomes the window centre: at fx 0.5 with a visible width of 0.2,
                // the window moves to start at 0.4.
                Zoom.MoveTo(fx - Zoom.VisibleWidth / 2, fy - Zoom.VisibleHeight / 2);
            }

            // The release is handled after the move above, so its position still counts before
            // dragging stops.
            if (input.IsUp)
            {
                _dragging = false;
                Cursor = Cursors.Default;
            }
        }

        private void OnZoomChanged(object sender, EventArgs e)
        {
            UiThread.Run(() =>
            {
                if (IsDisposed) return;
                // Any zoom change reopens a closed overview, so IsEnabled is raised along with the
                // zoom values and the tool flags.
                _closed = false;
                RaisePropertyChanged(nameof(ZoomX));
                RaisePropertyChanged(nameof(ZoomY));
                RaisePropertyChanged(nameof(IsEnabled));
                RaisePropertyChanged(nameof(IsPointer));
                RaisePropertyChanged(nameof(IsZoomMarquee));
                Render();
            });
        }

        private void OnBuffersChanged(object sender, EventArgs e)
        {
            // On a buffer change the picture is redrawn only while zoomed, because IsEnabled is
            // false otherwise.
            if (Zoom.IsZoomed) Render();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes from the shared ZoomState and from the buffers, so the session no
                // longer calls this view model.
                Zoom.Changed -= OnZoomChanged;
                _session.Buffers.Changed -= OnBuffersChanged;
            }

            base.Dispose(disposing);
        }
    }
}
