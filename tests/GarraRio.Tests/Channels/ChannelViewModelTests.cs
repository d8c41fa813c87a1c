/*
 * Tests channel view models against the model and the capture pipeline. Most tests build a fresh
 * ChannelSettingsModel, register it in VelbebexIoC.Default and wire it to a CaptureSession on the
 * demo driver. The session opens the first device, ApplyDeviceInfo copies that device's info into
 * the model, and Engine.Channels points the engine at the model, so each CaptureOnce returns
 * samples shaped by the channel settings. Other tests skip the device entirely and feed a
 * CaptureBuffer to GraphRenderer, or a CaptureBlock to CaptureEngine.Scale, then read pixels,
 * persistence intensity or scaled samples. The zero-offset and low-pass tests also create a
 * ChannelSignalMonitor on the engine and dispose it before the session.
 */
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling;
using Velbebex.ViewModels.ChannelOptions.Tabs;
using Velbebex.ViewModels.Dialogs.ZeroOffset;
using Velbebex.Stubs.DemoDevice;
using Xunit;

namespace GarraRio.Tests.Channels
{
    public class ChannelViewModelTests
    {
        /// <summary>
        /// Each call gives a model with its own temp probe library and makes it the container's
        /// registered instance.
        /// </summary>
        private static ChannelSettingsModel NewModel()
        {
            var model = new ChannelSettingsModel(new ProbeLibrary(Path.Combine(Path.GetTempPath(), "garrario-tests-" + System.Guid.NewGuid().ToString("N"), "probes.txt")));
            VelbebexIoC.Default.RegisterInstance(model);
            return model;
        }

        [Fact]
        public void Stepping_the_range_on_the_tile_changes_the_channels_range()
        {
            var model = NewModel();
            // The tile wraps channel 0. Its Next command must raise the model's range index by
            // one, and the tile's CurrentRange.Max must follow the model's to three decimals.
            var tile = new ChannelGroupViewModel(model, model.Channels[0]);
            var before = model.Channels[0].RangeIndex;

            tile.Next.Execute(null);

            Assert.Equal(before + 1, model.Channels[0].RangeIndex);
            Assert.Equal(model.Channels[0].CurrentRange.Max, tile.CurrentRange.Max.Value, 3);
        }

        [Fact]
        public void Zero_offset_removes_a_dc_level_from_the_demo_signal_and_reset_brings_it_back()
        {
            var model = NewModel();
            var session = new CaptureSession(new DemoDeviceDriver());
            Assert.True(session.Devices.OpenFirst());
            model.ApplyDeviceInfo(session.Devices.Info);
            session.Engine.Channels = model;
            var monitor = new ChannelSignalMonitor(model, session.Engine);
            // A 0.03 DC level on demo signal 0 gives channel A a constant input to remove, and a
            // known average to restore.
            session.DemoSignals[0].WaveType = DemoWaveType.DcVoltage;
            session.DemoSignals[0].Amplitude = 0.03;
            var vm = new ChannelZeroOffsetViewModel(model.Channels[0]);
            ZeroOffsetConfirmationViewModel confirmation = null;
            // The presenter keeps the confirmation that Zero raises; Continue on it is executed
            // before each check.
            ChannelDialogs.Presenter = d => confirmation = d as ZeroOffsetConfirmationViewModel;
            try
            {
                // Zeroing twice: the second measurement sees the input through the first correction.
                for (var i = 0; i < 2; i++)
                {
                    // Each pass captures, zeroes and confirms. The capture that follows must then
                    // average 0 to two decimal places.
                    session.Engine.CaptureOnce();
                    vm.Zero.Execute(null);
                    confirmation.Continue.Execute(null);
                    Assert.Equal(0, session.Engine.CaptureOnce().Samples[0].Average(), 2);
                }

                // After Reset the correction is gone and the full 0.03 level shows again.
                vm.Reset.Execute(null);
                Assert.Equal(0.03, session.Engine.CaptureOnce().Samples[0].Average(), 2);
            }
            finally
            {
                ChannelDialogs.Presenter = null;
                monitor.Dispose();
                session.Dispose();
            }
        }

        [Fact]
        public void An_out_of_order_table_is_invalid_and_keeps_one_trailing_empty_row()
        {
            var model = NewModel();
            // Rows are filled with 1→10 and then 0→0, so the input falls from 1 to 0. The second
            // row's input is invalid and so is the table, while rebuilding keeps exactly one empty
            // row after the two filled rows, giving 3 rows.
            var draft = new CustomProbeDraft(model, null) { Unit = "A" };
            var table = new ProbesScalingTableViewModel(draft);

            table.TableItems[0].InputValue = "1";
            table.TableItems[0].OutputValue = "10";
            table.RebuildTableRows.Execute(null); // leaving the cell brings the trailing empty row
            table.TableItems[1].InputValue = "0";
            table.TableItems[1].OutputValue = "0";
            table.RebuildTableRows.Execute(null);

            Assert.Equal(3, table.TableItems.Count);
            Assert.True(table.TableItems.Last().IsEmpty);
            Assert.False(table.TableItems[1].IsInputValid);
            Assert.False(table.IsTableValid);

            // Raising the second input to 2 puts the inputs in rising order, and the table becomes
            // valid without another rebuild.
            table.TableItems[1].InputValue = "2";
            Assert.True(table.IsTableValid);
        }

        [Fact]
        public void Next_is_refused_while_the_scaling_tab_is_invalid()
        {
            var model = NewModel();
            // Once the probe has a name, Next moves to tab 1. Showing the scaling table there with
            // no rows entered must make NextCommand unavailable.
            var editor = new CustomProbeEditorViewModel(model, model.ProbeLibrary, model.Channels[0], null);
            editor.Details.Name = "Clamp";
            editor.NextCommand.Execute(null);
            Assert.Equal(1, editor.SelectedTabIndex);

            editor.Scaling.ShowTableCommand.Execute(null);

            Assert.False(editor.NextCommand.CanExecute(null));
        }

        [Fact]
        public void An_invalid_channel_name_is_not_applied()
        {
            var model = NewModel();
            var vm = new ChannelNameViewModel(model.Channels[0]);

            // A name made only of spaces makes IsValid false, and the channel keeps its name A.
            vm.ChannelName = "   ";

            Assert.False(vm.IsValid);
            Assert.Equal("A", model.Channels[0].Name);
        }

        [Fact]
        public void The_axis_scale_and_offset_of_the_display_tab_move_the_trace_on_the_graph()
        {
            var model = NewModel();
            var tab = new AxisScaleDisplayTabViewModel(model.Channels[0]);
            tab.ScaleNext.Execute(null); // x2
            tab.Offset = ChannelValues.Number(10, "%");
            // One channel of 1000 samples, all at 1, taken 1e-6 s apart, with channel 0's settings
            // as the scale and offset tab left them.
            var buffer = new CaptureBuffer(new[] { Enumerable.Repeat(1f, 1000).ToArray() }, new[] { model.GetChannelSettings(0) }, 1e-6, 0, 0, System.DateTime.Now);

            // 1 V of ±5 V zoomed x2 and raised by a tenth of the height: row 16 of 81 (unscaled: row 32).
            var image = new GraphRenderer().Render(buffer, 100, 81, null, InstrumentKind.Scope, 1e-4);
            // Column 55 lies inside the trace. For the worked rows: the centre row is 40, 1 V of 5
            // V is 8 rows above it (row 32), doubling makes 16 rows (row 24), and a tenth of 81
            // rows lifts the trace about 8 more, to row 16. White at row 32 means nothing is drawn
            // there.
            Assert.NotEqual(0xFFFFFFu, image.RgbAt(55, 16));
            Assert.Equal(0xFFFFFFu, image.RgbAt(55, 32));
        }

        [Fact]
        public void With_capture_stopped_the_display_tabs_axis_scale_redraws_the_shown_trace()
        {
            MainWindow.MainWindowRun.StartProgram();
            var session = VelbebexIoC.Default.Resolve<CaptureSession>();
            session.Engine.Stop();
            session.Engine.CaptureOnce();
            // The graph view model renders the session's stopped capture at 200×100. The first
            // image is awaited before the scale changes.
            var graph = new Velbebex.ViewModels.Graph.GraphViewModel(session) { Size = new Velbebex.Common.Types.Drawing.Size(200, 100) };
            var tab = new AxisScaleDisplayTabViewModel(VelbebexIoC.Default.Resolve<ChannelSettingsModel>().Channels[0]);
            try
            {
                MainWindow.MainWindowRun.PumpUntil(() => graph.Image != null);
                // The first image's pixels are kept, and the pump loop waits for an image whose
                // pixels differ. This shows that the scale change redrew the stopped capture
                // without a new capture.
                var before = ((RgbaImage)graph.Image).Pixels;

                tab.ScaleNext.Execute(null);

                MainWindow.MainWindowRun.PumpUntil(() => !((RgbaImage)graph.Image).Pixels.SequenceEqual(before));
                Assert.False(((RgbaImage)graph.Image).Pixels.SequenceEqual(before));
            }
            finally
            {
                // The tab and the graph are disposed before shutdown, and in finally, so a failed
                // assertion does not leave them attached to the session.
                tab.Dispose();
                graph.Dispose();
                Velbebex.ViewModels.Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void The_axis_scale_and_offset_of_the_display_tab_move_the_persistence_with_the_trace()
        {
            var model = NewModel();
            var tab = new AxisScaleDisplayTabViewModel(model.Channels[0]);
            tab.ScaleNext.Execute(null); // x2
            tab.Offset = ChannelValues.Number(10, "%");
            // Persistence with point drawing records the drawn samples in Intensity, read by the
            // asserts as column then row.
            var persistence = new PersistenceModel { Enabled = true, LineDrawing = "Points" };
            var renderer = new GraphRenderer();
            // The maths overlay carries the persistence model into rendering, so the same Render
            // call that draws the trace also fills persistence.
            renderer.Overlays.Add(new MathsGraphOverlay(new MathsModel(), new ReferenceWaveformsModel(), persistence, new WaveformOverlayModel(), null).Draw);
            var buffer = new CaptureBuffer(new[] { Enumerable.Repeat(1f, 1000).ToArray() }, new[] { model.GetChannelSettings(0) }, 1e-6, 0, 0, System.DateTime.Now);

            renderer.Render(buffer, 100, 81, null, InstrumentKind.Scope, 1e-4);
            Assert.True(persistence.Intensity[55, 16] > 0); // on the trace's row, not the unscaled row 32
            Assert.Equal(0, persistence.Intensity[55, 32]);
        }

        [Fact]
        public void A_probe_with_an_offset_scales_the_samples_through_its_equation()
        {
            var model = NewModel();
            model.Channels[0].Probe = model.ProbeLibrary.Find("pressure");
            var block = new CaptureBlock(new[] { new[] { 0.5f } }, 1e-6, 0, System.DateTime.Now);

            // Scale turns the raw 0.5 V into the probe's unit using the settings snapshot from
            // GetChannelSettings: 8.5 × 0.5 − 4.25 = 0.
            var buffer = CaptureEngine.Scale(block, new[] { model.GetChannelSettings(0) }, 0);

            // 0.5 V is 0 bar on the 8.5 bar/V transducer with its -4.25 bar offset.
            Assert.Equal(0, buffer.Samples[0][0], 3);
        }

        [Fact]
        public void The_low_pass_filter_acts_on_the_live_buffer_before_it_is_stored()
        {
            var model = NewModel();
            var session = new CaptureSession(new DemoDeviceDriver());
            Assert.True(session.Devices.OpenFirst());
            model.ApplyDeviceInfo(session.Devices.Info);
            session.Engine.Channels = model;
            var monitor = new ChannelSignalMonitor(model, session.Engine);
            model.Channels[0].LowPassCutoffHz = 200;
            // The cutoff is set before the filter is enabled. The Changed handler reads the newest
            // buffer as it is stored, ignoring the first 5000 samples.
            model.Channels[0].LowPassEnabled = true;
            double peakWhenStored = 0;
            // peakWhenStored is the largest absolute sample after index 5000. If Changed never
            // fires it stays 0, and the range check below fails.
            session.Buffers.Changed += (s, e) => peakWhenStored = session.Buffers.Latest.Samples[0].Skip(5000).Max(v => System.Math.Abs(v));
            try
            {
                session.Engine.CaptureOnce();

                // The 1 V, 1 kHz demo sine through a 200 Hz low-pass is about a fifth as tall (once the filter settled).
                Assert.InRange(peakWhenStored, 0.05, 0.4);
            }
            finally
            {
                monitor.Dispose();
                session.Dispose();
            }
        }

        [Fact]
        public void A_frequency_counting_channel_shows_its_signals_frequency()
        {
            var model = NewModel();
            var session = new CaptureSession(new DemoDeviceDriver());
            Assert.True(session.Devices.OpenFirst());
            model.ApplyDeviceInfo(session.Devices.Info);
            session.Engine.Channels = model;
            // Enable turns channel 0 into a frequency counter, so the captured samples carry a
            // frequency in Hz, and the last sample is read as the measured value.
            new ChannelFrequencyCountingViewModel(model.Channels[0]).Enable.Execute(null);
            try
            {
                var buffer = session.Engine.CaptureOnce();

                // The demo sine on A is 1 kHz.
                Assert.InRange(buffer.Samples[0].Last(), 990, 1010);
                Assert.Equal("Hz", buffer.Channels[0].Unit);
            }
            finally
            {
                session.Dispose();
            }
        }

        [Fact]
        public void Frequency_counting_thresholds_follow_a_probe_and_range_change()
        {
            var model = NewModel();
            var session = new CaptureSession(new DemoDeviceDriver());
            Assert.True(session.Devices.OpenFirst());
            model.ApplyDeviceInfo(session.Devices.Info);
            session.Engine.Channels = model;
            var c = model.Channels[2];
            var counting = new ChannelFrequencyCountingViewModel(c);
            c.Mode = ChannelMode.Manual;
            c.Probe = model.ProbeLibrary.Find("pressure");
            // Channel C is set to Manual with the pressure probe and stepped two ranges down
            // before counting is enabled. Counting must still find the 2 kHz triangle within 1% on
            // the changed range.
            c.StepRange(-1);
            c.StepRange(-1);
            counting.Enable.Execute(null);
            try
            {
                var buffer = session.Engine.CaptureOnce();

                // The demo's 2 kHz triangle on C reads -8.5 ... 0 bar through the transducer, on -12.75 ... 4.25 bar (1 V).
                Assert.InRange(buffer.Samples[2].Last(), 1980, 2020);
            }
            finally
            {
                session.Dispose();
            }
        }

        [Fact]
        public void The_inverted_ht_pickup_mode_flips_the_channels_samples()
        {
            var model = NewModel();
            model.Channels[0].Probe = model.ProbeLibrary.Find("htPickup");
            // The Inverted mode flips the sign of the scaled sample, so 0.5 V through the htPickup
            // probe reads -5000.
            new ChannelHtPickupProbeModeViewModel(model.Channels[0]).ProbeMode = "Inverted";
            var block = new CaptureBlock(new[] { new[] { 0.5f } }, 1e-6, 0, System.DateTime.Now);

            var buffer = CaptureEngine.Scale(block, new[] { model.GetChannelSettings(0) }, 0);

            Assert.Equal(-5000, buffer.Samples[0][0], 3);
        }
    }
}
