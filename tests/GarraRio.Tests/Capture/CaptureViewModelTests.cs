using System.Linq;
using Velbebex.Common.Types.Engineering;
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

            toolbar.Next.Execute(null);

            Assert.Equal(2e-3, toolbar.DisplayValue.Value, 6);
            Assert.Equal(2 * before, info.SampleInterval.Value, 9);
        }

        [Fact]
        public void StartStopButtonFollowsTheEngine()
        {
            var session = OpenSession();
            var button = new CapturePlaybackToolbarViewModel(session);
            button.Toggle.Execute(null);
            Assert.True(button.IsRunning);
            button.Toggle.Execute(null);
            Assert.False(button.IsRunning);
        }

        [Fact]
        public void MaxBuffersStepsOneTwoFiveAndSetsTheStore()
        {
            var session = OpenSession();
            var vm = new MaxBuffersViewModel(session) { MaxBuffers = new EngineeringNumber(100, "") };
            vm.NextMaxBuffers.Execute(null);
            Assert.Equal(200, session.Buffers.MaxBuffers);
        }

        [Fact]
        public void DemoSignalFrequencyGoesToTheDevice()
        {
            var session = OpenSession();
            var panel = new DemoSignalsOptionsPanelViewModel(session);
            panel.ChannelSelectionViewModel.SelectedChannel = "B";
            panel.FrequencyViewModel.Frequency = new EngineeringNumber(2000, "Hz");
            Assert.Equal(2000, session.DemoSignals[1].Frequency, 3);
            Assert.Equal(new[] { "A", "B", "C", "D" }, panel.ChannelSelectionViewModel.AvailableChannels.ToArray());
        }

        [Fact]
        public void GridArrangesViewsOnePerCell()
        {
            var grid = new ViewportGridViewModel();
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
            session.Engine.CaptureOnce();
            session.Engine.CaptureOnce();
            Assert.Equal(2, toolbar.NumberElements);
            Assert.Equal("2", toolbar.CurrentIndex);
        }
    }
}
