/*
 * Drives the toolbar, options-panel, graph, grid and navigator view models and checks that each
 * command or property reaches the session's models. Most tests open the demo driver's first device
 * through OpenSession and take buffers with synchronous CaptureOnce calls. They then read results
 * back from session.Buffers, session.Timebase or session.Zoom. The grid tests need no session. One
 * streaming test runs the engine on its own, polls with sleeps and stops it in a finally block.
 */
using System.Linq;
using System.Threading;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Mouse;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.Stubs.DemoDevice;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Timebase.Options;
using Velbebex.ViewModels.Toolbars;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.WaveformNavigator;
using Xunit;

namespace GarraRio.Tests.Capture
{
    public class CaptureViewModelTests
    {
        /// <summary>
        /// Fails the test at once if no device opens, so later assertions never run against a
        /// closed session.
        /// </summary>
        private static CaptureSession OpenSession()
        {
            var session = new CaptureSession(new DemoDeviceDriver());
            Assert.True(session.Devices.OpenFirst());
            return session;
        }

        [Fact]
        public void TimebaseToolbarStepsTheTimeAndTheIntervalFollows()
        {
            var session = OpenSession();
            session.Timebase.TimePerDivision = 1e-3;
            var toolbar = new TimebaseToolbarViewModel(session);
            var info = new TimebaseCurrentSettingsInfoViewModel(session);
            double before = info.SampleInterval.Value;

            // Next moves one 1-2-5 step, from 1 ms to 2 ms per division. The test expects the
            // sample interval to double along with it.
            toolbar.Next.Execute(null);

            Assert.Equal(2e-3, toolbar.DisplayValue.Value, 6);
            Assert.Equal(2 * before, info.SampleInterval.Value, 9);
        }

        [Fact]
        public void StartStopButtonFollowsTheEngine()
        {
            var session = OpenSession();
            var button = new CapturePlaybackToolbarViewModel(session);
            // Each Toggle flips the engine between running and stopped, and IsRunning must reflect
            // the engine after each press.
            button.Toggle.Execute(null);
            Assert.True(button.IsRunning);
            button.Toggle.Execute(null);
            Assert.False(button.IsRunning);
        }

        [Fact]
        public void MaxBuffersStepsOneTwoFiveAndSetsTheStore()
        {
            var session = OpenSession();
            // From 100, Next gives the next 1-2-5 value, 200, and the view model writes it
            // straight to the session's buffer store.
            var vm = new MaxBuffersViewModel(session) { MaxBuffers = new EngineeringNumber(100, "") };
            vm.NextMaxBuffers.Execute(null);
            Assert.Equal(200, session.Buffers.MaxBuffers);
        }

        [Fact]
        public void DemoSignalFrequencyGoesToTheDevice()
        {
            var session = OpenSession();
            var panel = new DemoSignalsOptionsPanelViewModel(session);
            // Channels A to D map to demo signal indexes 0 to 3. Selecting B therefore sends the
            // 2000 Hz frequency to index 1.
            panel.ChannelSelectionViewModel.SelectedChannel = "B";
            panel.FrequencyViewModel.Frequency = new EngineeringNumber(2000, "Hz");
            Assert.Equal(2000, session.DemoSignals[1].Frequency, 3);
            Assert.Equal(new[] { "A", "B", "C", "D" }, panel.ChannelSelectionViewModel.AvailableChannels.ToArray());
        }

        [Fact]
        public void GridArrangesViewsOnePerCell()
        {
            var grid = new ViewportGridViewModel();
            // Three views give two columns and two rows. The single horizontal splitter sits at
            // ratio 0.5. The third view is placed at (0, 1) and is two cells wide, so it fills the
            // second row.
            for (int i = 0; i < 3; i++) grid.AddViewport(new ViewportViewModel());
            Assert.Equal(2, grid.Columns);
            Assert.Equal(2, grid.Rows);
            Assert.Equal(0.5, grid.HorizontalSplitters.Single().AxisRatioValue, 9);
            Assert.Equal(new Velbebex.Common.Types.Drawing.Point(0, 1), grid.Viewports[2].Location);
            Assert.Equal(2, grid.Viewports[2].Span.Width);
        }

        [Fact]
        public void ZoomOverviewShowsWhileZoomedAndUndoRestores()
        {
            var session = OpenSession();
            var overview = new ZoomOverviewViewModel(session);
            Assert.False(overview.IsEnabled);
            // ZoomInX gives an X zoom of 2, which makes the overview visible. UndoZoom returns to
            // the unzoomed view and hides it again.
            overview.ZoomInX.Execute(null);
            Assert.True(overview.IsEnabled);
            Assert.Equal(2, overview.ZoomX.Value, 4);
            overview.UndoZoom.Execute(null);
            Assert.False(overview.IsEnabled);
        }

        [Fact]
        public void WaveformBufferToolbarCountsTheBuffers()
        {
            var session = OpenSession();
            var toolbar = new WaveformBufferToolbarViewModel(session);
            // Two captures give two buffers. CurrentIndex is text counting from 1, so the newest
            // of two reads "2".
            session.Engine.CaptureOnce();
            session.Engine.CaptureOnce();
            Assert.Equal(2, toolbar.NumberElements);
            Assert.Equal("2", toolbar.CurrentIndex);
        }

        [Fact]
        public void NavigatorPlacesTheThumbnailsOfItsWindowByColumnAndRow()
        {
            var session = OpenSession();
            for (int i = 0; i < 6; i++) session.Engine.CaptureOnce();
            // A 2 by 2 window over six buffers holds four thumbnails. With XOffset 1, buffer 0
            // falls outside the window and buffer 3 lands at position (1, 0).
            var viewer = new ThumbnailViewerViewModel(session)
            {
                ThumbnailMatrixDimensions = new Velbebex.Common.Types.Drawing.Size(2, 2),
                XOffset = 1,
            };

            Assert.Equal(6, viewer.TotalBufferNumber);
            Assert.Equal(4, viewer.Buffers.Count);
            var buffers = session.Buffers.ToList();
            var fourth = viewer.Buffers.Single(t => t.Buffer == buffers[3]);
            Assert.Equal(new Velbebex.Common.Types.Drawing.Point(1, 0), fourth.Position);
            Assert.DoesNotContain(viewer.Buffers, t => t.Buffer == buffers[0]);
        }

        [Fact]
        public void OverlayRangeReadsTheStoredBuffers()
        {
            var session = OpenSession();
            for (int i = 0; i < 3; i++) session.Engine.CaptureOnce();
            var range = new Velbebex.ViewModels.WaveformOverlay.WaveformOverlayRangeViewModel(session);
            // Three stored buffers give an overlay range of 1 to 3, so the limits count buffers
            // from 1, not from index 0.
            Assert.Equal(1, range.LowerLimit.Value);
            Assert.Equal(3, range.UpperLimit.Value);
        }

        [Fact]
        public void RegriddingRemovesSplittersOneByOne()
        {
            var grid = new ViewportGridViewModel();
            grid.SetGrid(1, 3);
            var actions = new System.Collections.Generic.List<System.Collections.Specialized.NotifyCollectionChangedAction>();
            grid.VerticalSplitters.CollectionChanged += (s, e) => actions.Add(e.Action);
            // Going from three columns to two must change the vertical splitters by single-item
            // events, never by a Reset, and must leave one splitter.
            grid.SetGrid(1, 2);
            Assert.DoesNotContain(System.Collections.Specialized.NotifyCollectionChangedAction.Reset, actions);
            Assert.Single(grid.VerticalSplitters);
        }

        [Fact]
        public void SpectrumToolbarShowsTheFrequencySpan()
        {
            var session = OpenSession();
            session.Timebase.Instrument = InstrumentKind.Spectrum;
            var toolbar = new TimebaseToolbarViewModel(session);
            Assert.Equal("Hz", toolbar.DisplayValue.Unit);
            // In spectrum mode the toolbar shows a span in hertz equal to half the sample rate,
            // the Nyquist limit.
            Assert.Equal(session.Timebase.SampleRate / 2, toolbar.DisplayValue.Value, 0);
        }

        [Fact]
        public void SpectrumToolbarMinusNarrowsTheSpan()
        {
            var session = OpenSession();
            session.Timebase.Instrument = InstrumentKind.Spectrum;
            var toolbar = new TimebaseToolbarViewModel(session);
            double before = toolbar.DisplayValue.Value;
            // The test checks only that Previous lowers the shown span, not by how much.
            toolbar.Previous.Execute(null);
            Assert.True(toolbar.DisplayValue.Value < before);
        }

        [Fact]
        public void PlaybackGoesToTheFirstAndTheLastBuffer()
        {
            var session = OpenSession();
            for (int i = 0; i < 3; i++) session.Engine.CaptureOnce();
            var playback = new CapturePlaybackViewModel(session);
            // Playback is available once buffers are stored. Beginning and End select the first
            // and last of the three, indexes 0 and 2.
            Assert.True(playback.IsAvailable);
            playback.Beginning.Execute(null);
            Assert.Equal(0, session.Buffers.SelectedIndex);
            playback.End.Execute(null);
            Assert.Equal(2, session.Buffers.SelectedIndex);
        }

        [Fact]
        public void MarqueeDragOnTheGraphZoomsToTheDraggedRectangle()
        {
            var session = OpenSession();
            var graph = new GraphViewModel(session) { Size = new Velbebex.Common.Types.Drawing.Size(1000, 800) };
            session.Zoom.Tool = ZoomTool.Marquee;
            // Dragging from (250, 200) to (750, 400) on a 1000 by 800 graph marks 500 by 200
            // pixels. That gives an X zoom of 1000/500 = 2, a Y zoom of 800/200 = 4, and an X
            // offset of 250/1000 = 0.25. A double click then undoes the zoom.
            graph.MouseEvent.Execute(Mouse(250, 200, MouseButtons.Down | MouseButtons.Left));
            graph.MouseEvent.Execute(Mouse(750, 400, MouseButtons.Up | MouseButtons.Left));
            Assert.Equal(2, session.Zoom.ZoomX, 6);
            Assert.Equal(4, session.Zoom.ZoomY, 6);
            Assert.Equal(0.25, session.Zoom.OffsetX, 6);
            graph.MouseDoubleClick.Execute(null);
            Assert.False(session.Zoom.IsZoomed);
        }

        [Fact]
        public void StreamingShowsTheBufferGrowingUnlessPreviousBufferModeHoldsTheLastOne()
        {
            var session = OpenSession();
            session.Timebase.StreamingTransition = 1e-3;
            session.Timebase.TimePerDivision = 0.2; // 2 s a buffer
            var previous = new Velbebex.ViewModels.Timebase.TimebaseStreamingPreviousBufferModeViewModel(session);
            try
            {
                session.Engine.Start();
                // Waits up to about two seconds, 100 polls of 20 ms each, for the latest buffer's
                // first sample to hold a value. Its last sample must still be NaN, showing the
                // buffer is stored while it is still filling.
                for (int i = 0; i < 100 && !(session.Buffers.Latest?.Samples[0][0] is float first && !float.IsNaN(first)); i++) Thread.Sleep(20);
                Assert.False(float.IsNaN(session.Buffers.Latest.Samples[0][0]));
                Assert.True(float.IsNaN(session.Buffers.Latest.Samples[0].Last()));

                session.Engine.Stop();
                session.Buffers.Clear();
                // With previous-buffer mode on, a fresh run must store nothing within 500 ms,
                // which is shorter than the 2 s buffer.
                previous.Enable.Execute(null);
                session.Engine.Start();
                Thread.Sleep(500);
                Assert.Equal(0, session.Buffers.Count);
            }
            finally
            {
                // Stops the background capture even when an assertion fails, so the engine does
                // not keep running after the test.
                session.Engine.Stop();
            }
        }

        [Fact]
        public void RotationalSpeedSetsTheDemoWaveFrequency()
        {
            var session = OpenSession();
            var panel = new DemoSignalsOptionsPanelViewModel(session);
            // 3000 rpm is 50 revolutions a second. The first demo signal's frequency therefore
            // becomes 50 Hz, and the frequency view model shows the same value.
            panel.RotationalSpeedViewModel.RotationalSpeed = new EngineeringNumber(3000, "rpm");
            Assert.Equal(50, session.DemoSignals[0].Frequency, 6);
            Assert.Equal(50, panel.FrequencyViewModel.Frequency.Value, 6);
        }

        private static MouseInput Mouse(int x, int y, MouseButtons buttons) =>
            new MouseInput(new Velbebex.Common.Types.Drawing.Point(x, y), buttons, 0);
    }
}
