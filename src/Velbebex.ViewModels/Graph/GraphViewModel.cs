/*
 * Turns the capture session's selected buffer into a picture for the graph surface, and turns
 * pointer input into zoom, pan and ruler moves. Session events for buffers, timebase, zoom and
 * overlays all lead to RequestRender, which coalesces them into one background render whose image
 * is published on the UI thread. A press either grabs a ruler found by the rulers overlay or
 * starts a pan or marquee drag that later moves and the release carry on. While the drag lasts,
 * the tooltip shows ValuesAt for the pointer column. Ruler and data changes recompute each trace's
 * values at the time rulers for the measurement table.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Mouse;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.Interfaces.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Annotations;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// The graph: renders grid, axes and one trace per enabled channel of the selected buffer
    /// into the image the graph surface paints, again when the data, the size or the zoom
    /// change. Dragging a drawn ruler moves it; dragging elsewhere pans (pointer tool) or zooms to a rectangle (marquee tool); the wheel
    /// zooms the time axis; a double click zooms out full; holding the button shows the values
    /// under the pointer.
    /// </summary>
    public class GraphViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;
        private readonly object _renderLock = new object();
        private IImage _image;
        private Size _size;
        private Cursors _cursor = Cursors.Hand;
        private string _tooltipMsg = "";
        private Point _tooltipLocation;
        private bool _clickInfoVisibility;
        private bool _isToolInProgress;
        private Point _dragStart;
        private Point _dragLast;
        private int _renderPending;
        private InstrumentKind? _instrument;
        private bool[] _channelVisible;
        private readonly Velbebex.GarraRio.Model.Measurements.RulerPair _timeRulers;
        private readonly Velbebex.GarraRio.Model.Measurements.RulersGraphOverlay _rulers;
        /// <summary>
        /// Set on a press that lands on a ruler and cleared on release; while set, each move passes
        /// the pointer position to it.
        /// </summary>
        private Action<int, int> _rulerDrag;

        public GraphViewModel(CaptureSession session)
        {
            _session = session;
            ZoomOverviewViewModel = new ZoomOverviewViewModel(session);
            RulersMeasurementViewModel = VelbebexIoC.Default.Resolve<RulersMeasurementViewModel>();
            MouseEvent = new RelayCommand(o => OnMouse(o as MouseInput));
            MouseDoubleClick = new RelayCommand(o => _session.Zoom.ZoomOutFull());
            MoveEvent = new RelayCommand(o => OnMove(o as MouseInput));
            EnterEvent = new RelayCommand(() => UpdateCursor());
            LeaveEvent = new RelayCommand(() => ClickInfoVisibility = false);
            WheelScrollEvent = new RelayCommand(o => OnWheel(o as MouseInput));
            // None of these handlers sets bound properties directly: they queue a background
            // render or go through UiThread.Run.
            _session.Buffers.Changed += OnDataChanged;
            _session.Zoom.Changed += OnZoomChanged;
            _session.Timebase.Changed += OnDataChanged;
            _session.Renderer.OverlaysChanged += OnOverlaysChanged;
            TextAnnotations.CollectionChanged += (s, e) => UpdateAnnotationBounds();
            // Ruler support is optional: without a registered RulersModel, _timeRulers and _rulers
            // stay null, and ruler dragging and crossing updates are skipped.
            if (VelbebexIoC.Default.IsRegistered<Velbebex.GarraRio.Model.Measurements.RulersModel>())
            {
                var rulers = VelbebexIoC.Default.Resolve<Velbebex.GarraRio.Model.Measurements.RulersModel>();
                _timeRulers = rulers.TimeRulers;
                _rulers = new Velbebex.GarraRio.Model.Measurements.RulersGraphOverlay(rulers);
                _timeRulers.Changed += OnRulersChanged;
            }
        }

        /// <summary>The text annotations sit on the whole surface; their views follow on the main thread.</summary>
        private void UpdateAnnotationBounds()
        {
            var bounds = new RectangleF(0, 0, _size.Width, _size.Height);
            Action apply = () => { foreach (var annotation in TextAnnotations) annotation.Bounds = bounds; };
            var ioc = VelbebexIoC.Default;
            // With no ISynchronizer registered, the bounds are applied on the calling thread.
            if (ioc.IsRegistered<ISynchronizer>()) ioc.Resolve<ISynchronizer>().InvokeOnMainThread(apply);
            else apply();
        }

        public ZoomOverviewViewModel ZoomOverviewViewModel { get; }

        /// <summary>The instrument this graph shows; null follows the session's instrument.</summary>
        public InstrumentKind? Instrument
        {
            get => _instrument;
            set
            {
                // Renders only when SetProperty reports a change; a null value makes the render
                // use the session's instrument.
                if (SetProperty(ref _instrument, value)) RequestRender();
            }
        }

        /// <summary>Whether channel <paramref name="index"/> is drawn on this graph (all are by default).</summary>
        public bool IsChannelVisible(int index) => _channelVisible == null || index >= _channelVisible.Length || _channelVisible[index];

        /// <summary>Shows or hides channel <paramref name="index"/> on this graph.</summary>
        public void SetChannelVisible(int index, bool visible)
        {
            // The new array covers every analog channel and the given index. For example, index 5
            // with 4 analog channels gives 6 flags.
            var count = Math.Max(index + 1, _session.Devices.Info?.AnalogChannels.Count ?? 0);
            var flags = new bool[count];
            // IsChannelVisible treats a missing array, or an index past its end, as visible, so
            // entries beyond the old array come out true. Only the given index takes the new
            // value.
            for (int i = 0; i < count; i++) flags[i] = i == index ? visible : IsChannelVisible(i);
            // The array is replaced as a whole, so a background render that took the old reference
            // still reads a complete set of flags.
            _channelVisible = flags;
            RaisePropertyChanged(nameof(IsChannelVisible));
            RequestRender();
        }

        public RulersMeasurementViewModel RulersMeasurementViewModel { get; }

        public ObservableCollection<TextAnnotationViewModel> TextAnnotations { get; } = new ObservableCollection<TextAnnotationViewModel>();

        /// <summary>The rendered graph (RGBA); a new image each render.</summary>
        public IImage Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        /// <summary>The surface size in pixels; setting it renders again.</summary>
        public Size Size
        {
            get => _size;
            set
            {
                // An unchanged size returns early, with no annotation update and no render.
                if (!SetProperty(ref _size, value)) return;
                UpdateAnnotationBounds();
                RequestRender();
            }
        }

        public Cursors Cursor
        {
            get => _cursor;
            private set => SetProperty(ref _cursor, value);
        }

        /// <summary>The values under the pointer while the button is held.</summary>
        public string TooltipMsg
        {
            get => _tooltipMsg;
            private set => SetProperty(ref _tooltipMsg, value);
        }

        /// <summary>Where the pointer was when the values were taken.</summary>
        public Point TooltipLocation
        {
            get => _tooltipLocation;
            private set => SetProperty(ref _tooltipLocation, value);
        }

        public bool ClickInfoVisibility
        {
            get => _clickInfoVisibility;
            private set => SetProperty(ref _clickInfoVisibility, value);
        }

        /// <summary>True while a drag (pan or marquee) is going on.</summary>
        public bool IsToolInProgress
        {
            get => _isToolInProgress;
            private set => SetProperty(ref _isToolInProgress, value);
        }

        public ICommand MouseEvent { get; }

        public ICommand MouseDoubleClick { get; }

        public ICommand MoveEvent { get; }

        public ICommand EnterEvent { get; }

        public ICommand LeaveEvent { get; }

        public ICommand WheelScrollEvent { get; }

        /// <summary>Renders the selected buffer at the current size and zoom, now, on this thread.</summary>
        public RgbaImage RenderNow()
        {
            // A surface with no area yields null, which RequestRender treats as nothing to
            // publish.
            if (_size.Width < 1 || _size.Height < 1) return null;
            lock (_renderLock)
            {
                // GraphRenderer.CurrentView is static state that points at this view only while
                // the render runs; the finally block clears it even when rendering throws.
                GraphRenderer.CurrentView = this;
                try
                {
                    return _session.RenderSelected(_size.Width, _size.Height, _instrument, _channelVisible);
                }
                finally
                {
                    GraphRenderer.CurrentView = null;
                }
            }
        }

        /// <summary>Renders in the background (at most one render queued) and publishes the image on the UI thread.</summary>
        public void RequestRender()
        {
            // The flag is 1 while a render is queued but not yet started. Requests in that window
            // return here, so a burst of changes costs one render.
            if (Interlocked.Exchange(ref _renderPending, 1) == 1) return;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                // The flag is cleared before rendering, not after, so a change arriving during the
                // render queues another render and the newest state gets drawn.
                Interlocked.Exchange(ref _renderPending, 0);
                if (IsDisposed) return;
                var image = RenderNow();
                if (image == null) return;
                UiThread.Run(() =>
                {
                    // The view may be disposed between rendering and this UI-thread callback; in
                    // that case the image is dropped.
                    if (!IsDisposed) Image = image;
                });
            });
        }

        /// <summary>Text with the time and each channel's value at pixel column <paramref name="x"/>.</summary>
        public string ValuesAt(int x)
        {
            var buffer = _session.Buffers.Selected;
            if (buffer == null || _size.Width < 1) return "";
            var zoom = _session.Zoom;
            // Maps the pixel column through the zoom window to a fraction of the whole buffer. For
            // example, OffsetX 0.25, VisibleWidth 0.5 and x 100 of width 400 give 0.375, which is
            // index 375 for 1000 samples.
            double frac = zoom.OffsetX + zoom.VisibleWidth * x / _size.Width;
            // The index is clamped between zero and the last sample, so an empty buffer still
            // gives index 0; channels shorter than the index are then skipped.
            int index = (int)Math.Max(0, Math.Min(buffer.SampleCount - 1, frac * buffer.SampleCount));
            var text = "t = " + GraphRenderer.Format(index * buffer.SampleInterval, "s");
            var letters = _session.Devices.Info?.AnalogChannels;
            for (int ch = 0; ch < buffer.Samples.Length; ch++)
            {
                var data = buffer.Samples[ch];
                if (data == null || index >= data.Length) continue;
                // Channels are labelled with the device's analog channel name when one exists for
                // the index, otherwise with their 1-based number.
                string name = letters != null && ch < letters.Count ? letters[ch] : (ch + 1).ToString();
                text += "\n" + name + " = " + GraphRenderer.Format(data[index], buffer.Channels[ch].Unit);
            }

            return text;
        }

        private void OnMouse(MouseInput input)
        {
            if (input == null) return;
            if (input.IsDown && input.IsLeft)
            {
                // A press on a ruler of a scope graph drags the ruler.
                _rulerDrag = (_instrument ?? _session.Timebase.Instrument) != InstrumentKind.Scope ? null
                    : _rulers?.RulerAt(_session.Buffers.Selected, _size.Width, _size.Height, _session.Zoom, input.Location.X, input.Location.Y);
                // _rulerDrag is null for non-scope graphs (this graph's Instrument, or the
                // session's when that is null) and when no ruler is under the pointer. A grabbed
                // ruler takes the whole press: no drag tool, tooltip or cursor change starts.
                if (_rulerDrag != null) return;
                // _dragStart anchors the marquee, and _dragLast holds the previous point for
                // step-by-step panning.
                _dragStart = _dragLast = input.Location;
                IsToolInProgress = true;
                TooltipLocation = input.Location;
                TooltipMsg = ValuesAt(input.Location.X);
                ClickInfoVisibility = true;
                UpdateCursor();
            }
            else if (input.IsUp)
            {
                // Releasing always ends a ruler drag.
                _rulerDrag = null;
                // The marquee corners are turned into fractions of the surface. For example, a
                // drag from (100, 50) to (300, 150) on a 400 by 200 surface zooms to (0.25,
                // 0.25)–(0.75, 0.75).
                if (IsToolInProgress && _session.Zoom.Tool == ZoomTool.Marquee && _size.Width > 0 && _size.Height > 0)
                {
                    _session.Zoom.ZoomToRectangle(
                        _dragStart.X / (double)_size.Width, _dragStart.Y / (double)_size.Height,
                        input.Location.X / (double)_size.Width, input.Location.Y / (double)_size.Height);
                }

                IsToolInProgress = false;
                ClickInfoVisibility = false;
                UpdateCursor();
            }
        }

        private void OnMove(MouseInput input)
        {
            // Ruler drags run on every move, before the checks below, so they work even though
            // IsToolInProgress stays false during them.
            if (input != null) _rulerDrag?.Invoke(input.Location.X, input.Location.Y);
            if (input == null || !IsToolInProgress || _size.Width < 1 || _size.Height < 1) return;
            if (_session.Zoom.Tool == ZoomTool.Pointer)
            {
                // The delta is previous minus current, so moving the pointer 40 pixels right on a
                // 400-pixel surface passes −0.1 to Pan.
                double dx = (_dragLast.X - input.Location.X) / (double)_size.Width;
                double dy = (_dragLast.Y - input.Location.Y) / (double)_size.Height;
                _session.Zoom.Pan(dx, dy);
            }

            // _dragLast advances on every move, so each pan uses only the step since the last
            // event; the marquee keeps its anchor in _dragStart.
            _dragLast = input.Location;
            TooltipLocation = input.Location;
            TooltipMsg = ValuesAt(input.Location.X);
        }

        private void OnWheel(MouseInput input)
        {
            if (input == null || input.Delta == 0) return;
            // A positive wheel delta zooms in on the time axis and a negative one zooms out; a
            // zero delta is ignored above.
            if (input.Delta > 0) _session.Zoom.ZoomInX(); else _session.Zoom.ZoomOutX();
        }

        private void UpdateCursor()
        {
            // The marquee tool always shows the cross cursor; otherwise the cursor is grab while
            // dragging and hand when idle.
            Cursor = _session.Zoom.Tool == ZoomTool.Marquee ? Cursors.Cross : IsToolInProgress ? Cursors.Grab : Cursors.Hand;
        }

        private void OnDataChanged(object sender, EventArgs e)
        {
            RequestRender();
            // New data or a new timebase changes the samples under the time rulers, so the
            // crossing values are recomputed as well.
            OnRulersChanged(sender, e);
        }

        /// <summary>Each trace's values at the time rulers (seconds from the buffer start), in its colour.</summary>
        private void OnRulersChanged(object sender, EventArgs e)
        {
            // The buffer is captured here and used later on the UI thread, so crossings come from
            // the buffer that was selected when the event fired.
            var buffer = _session.Buffers.Selected;
            var rulers = RulersMeasurementViewModel;
            if (buffer == null || rulers == null || _timeRulers == null) return;
            UiThread.Run(() =>
            {
                if (IsDisposed) return;
                rulers.UpdateCrossings((ch, t) =>
                {
                    var data = buffer.Samples[ch];
                    // Rulers snap to the nearest sample: t of 0.0012 s with a 1 ms interval gives
                    // index 1. Indices outside the data, missing channels and NaN samples give no
                    // value.
                    int i = (int)Math.Round(t / buffer.SampleInterval);
                    return data == null || i < 0 || i >= data.Length || float.IsNaN(data[i]) ? (double?)null : data[i];
                }, buffer.Samples.Length);
                // UpdateCrossings has just grown CrossingPoints to at least this many entries, so
                // the index below stays in range.
                for (int ch = 0; ch < buffer.Samples.Length; ch++)
                {
                    uint c = buffer.Channels[ch].Colour;
                    // The channel colour is read as packed 0xRRGGBB, and any higher byte is
                    // ignored. For example, 0x123456 gives red 0x12, green 0x34 and blue 0x56.
                    rulers.CrossingPoints[ch].Colour = Color.FromArgb((int)(c >> 16 & 0xFF), (int)(c >> 8 & 0xFF), (int)(c & 0xFF));
                }
            });
        }

        private void OnOverlaysChanged(object sender, EventArgs e) => RequestRender();

        private void OnZoomChanged(object sender, EventArgs e)
        {
            RequestRender();
            UiThread.Run(() =>
            {
                // A zoom change can switch the tool, so the cursor is recomputed on the UI thread.
                if (!IsDisposed) UpdateCursor();
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Leaves the same session and ruler events the constructor joined, so the
                // session's events no longer reference this view. The overview created in the
                // constructor is disposed with it.
                _session.Buffers.Changed -= OnDataChanged;
                _session.Zoom.Changed -= OnZoomChanged;
                _session.Timebase.Changed -= OnDataChanged;
                _session.Renderer.OverlaysChanged -= OnOverlaysChanged;
                if (_timeRulers != null) _timeRulers.Changed -= OnRulersChanged;
                ZoomOverviewViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
