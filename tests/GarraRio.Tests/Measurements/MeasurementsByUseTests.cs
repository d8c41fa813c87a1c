/*
 * Tests that check the measurement features from the user's side, each in one of three setups.
 * Some build only the models and view models, then feed them samples and read a rendered pixel or
 * a value string. Some start the whole program with MainWindowRun.StartProgram, resolve its shared
 * singletons from VelbebexIoC.Default, and wait on the GTK loop for the running capture engine to
 * deliver buffers. The rest drive the real window inside MainWindowRun.Run. Every test that
 * changes shared program state, such as ruler modes, measurements, navigator filters or a running
 * engine, resets it in a finally block and calls Bootstrap.ShutDown, so the next test starts from
 * defaults.
 */
using System;
using System.Linq;
using System.Reflection;
using GarraRio.Tests.Framework;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;
using Velbebex.ViewModels.WaveformNavigator;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.Settings;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Mouse;
using Velbebex.ViewModels.Timebase;
using Velbebex.ViewModels.Toolbars;
using Xunit;
using Bootstrap = Velbebex.ViewModels.Bootstrap;

namespace GarraRio.Tests.Measurements
{
    /// <summary>
    /// The measurement jobs as the program joins them: the global settings read by the graph and the
    /// value display, the rulers panel, and the DeepMeasure table of the demo signal's cycles.
    /// </summary>
    [Collection("Gtk")]
    public class MeasurementsByUseTests
    {
        [Fact]
        public void A_selected_measurement_is_indicated_on_the_graph_while_indicators_are_on()
        {
            // Channel A at 0 V with one 2 V sample: Maximum is 2 V, drawn at row 24 of 81 (±5 V).
            var samples = new float[1000];
            // A single spike makes Maximum 2 V. On the ±5 V range the 81 rows span 10 V over 80
            // steps, so 2 V sits (5 − 2) / 10 × 80 = 24 rows from the top.
            samples[100] = 2f;
            var buffer = new CaptureBuffer(new[] { samples }, new[] { new ChannelCaptureSettings { Enabled = true, RangeVolts = 5 } }, 1e-6, 0, 0, DateTime.Now);
            var model = new MeasurementsModel();
            // The tile is what selects a measurement for indicating. The overlay added to the
            // renderer draws from the same model, so both have to share this instance.
            var tile = new MeasurementLozengeViewModel(model, model.Add("Maximum", 0));
            var renderer = new GraphRenderer();
            renderer.Overlays.Add(new MeasurementIndicatorsOverlay(model).Draw);
            tile.IndicateCommand.Execute(null); // a click on the tile selects it
            // The model measures its own copy of the samples as doubles. The CaptureBuffer above
            // only feeds the renderer.
            model.ProcessCapture(new[] { samples.Select(v => (double)v).ToArray() }, 1e-6);

            // The indicator pixel is expected only while the measurement is both selected and
            // processed and indicators are on. The second render, after indicators are disabled,
            // reads plain 0xFFFFFF at the same spot.
            Assert.Equal(0x1E64FFu, renderer.Render(buffer, 100, 81, null, InstrumentKind.Scope, 1e-4).RgbAt(53, 24));
            new MeasurementsIndicatorsEnabledViewModel(model).DisableIndicatorsCommand.Execute(null);
            Assert.Equal(0xFFFFFFu, renderer.Render(buffer, 100, 81, null, InstrumentKind.Scope, 1e-4).RgbAt(53, 24));
        }

        [Fact]
        public void The_measurement_system_converts_the_value_shown()
        {
            // SourceUnit maps a channel index to its unit, so channel 0 reports bar rather than
            // volts.
            var model = new MeasurementsModel { SourceUnit = i => "bar" }; // a pressure transducer on A
            var tile = new MeasurementLozengeViewModel(model, model.Add("Maximum", 0));
            model.ProcessCapture(new[] { new[] { 0.0, 2.5, 1.0 } }, 1e-6);
            Assert.Equal("2.5 bar", tile.Value);

            var system = new SettingsMeasurementSystemViewModel(model);
            system.SelectImperialCommand.Execute(null);
            // Imperial converts bar to psi: 2.5 × 14.5038 ≈ 36.26. Going back to the default
            // restores the source unit's own value, so the conversion is applied at display time
            // and the stored value is left as it was.
            Assert.Equal("36.26 psi", tile.Value);
            system.SelectDefaultCommand.Execute(null);
            Assert.Equal("2.5 bar", tile.Value);
        }

        [Fact]
        public void Rulers_panel_fits_its_choices_and_Two_makes_ruler_2_editable()
        {
            MainWindowRun.Run(window =>
            {
                // Opening the tool and pumping the GTK loop lays the panel out before its
                // allocation is read.
                MoreToolsModel.Instance.TryOpen("Rulers");
                MainWindowRun.Pump();
                var panel = MainWindowRun.Find(window, "RulersOptionsPanelView");
                // The "Two" choice is the list item whose Value is "Both". Single fails the test
                // if the choice is missing or appears twice.
                var two = MainWindowRun.Descendants(MainWindowRun.Find(panel, "HorizontalRulerEnabledView")).OfType<MultiStateListItem>().Single(b => b.Value == "Both");
                // The item's left edge is measured in the panel's coordinates, so item x plus item
                // width has to stay within the panel's width.
                two.TranslateCoordinates(panel, 0, 0, out var x, out _);
                Assert.True(x + two.Allocation.Width <= panel.Allocation.Width, $"Two ends at {x + two.Allocation.Width} of {panel.Allocation.Width}");

                two.Click();
                MainWindowRun.Pump();
                // RulerList must hold exactly one ruler, the time ruler, and clicking "Both" makes
                // its second ruler the active one.
                var time = VelbebexIoC.Default.Resolve<RulersMeasurementViewModel>().RulerList.Single();
                Assert.True(time.IsSecondActive);
            });
        }

        [Fact]
        public void Rulers_panel_dragged_to_the_graphs_right_edge_is_moved_back_onto_the_graph_when_the_window_narrows()
        {
            MainWindowRun.Run(window =>
            {
                var rulers = VelbebexIoC.Default.Resolve<RulersModel>();
                try
                {
                    // Turning both time rulers on is what shows the floating rulers panel.
                    rulers.TimeRulers.Mode = "Both";
                    var panel = MainWindowRun.Find(window, "RulersMeasurementView");
                    var graph = MainWindowRun.Find(window, "GraphView");
                    // The panel is placed at x = 0 until it is laid out, so waiting for x > 0
                    // waits for its first real position.
                    MainWindowRun.PumpUntil(() => panel.Allocation.X > 0); // shown, centred on the graph
                    var wide = graph.AllocatedWidth;
                    // The drag handle is the first EventBox holding a Label. A 600 px drag to the
                    // right overshoots, and the wait below expects the panel's right edge to be
                    // clamped exactly to the graph's width at that moment.
                    Drag(MainWindowRun.Descendants(panel).OfType<Gtk.EventBox>().First(e => e.Child is Gtk.Label), 600); // its title bar
                    MainWindowRun.PumpUntil(() => panel.Allocation.X + panel.Allocation.Width == wide);
                    Assert.Equal(wide, panel.Allocation.X + panel.Allocation.Width);

                    // Narrowing the window narrows the graph. The panel must then be moved back so
                    // its right edge is no further out than the new graph width.
                    window.Resize(1024, 700);
                    MainWindowRun.PumpUntil(() => graph.AllocatedWidth < wide && panel.Allocation.Right <= graph.AllocatedWidth);
                    Assert.True(graph.AllocatedWidth < wide && panel.Allocation.Right <= graph.AllocatedWidth, $"the panel reaches x = {panel.Allocation.Right} on a graph {graph.AllocatedWidth} wide");
                }
                finally
                {
                    // Reset runs even when an assertion fails, so the next test does not find both
                    // rulers on.
                    rulers.TimeRulers.Reset();
                }
            });
        }

        /// <summary>Drags the widget to the right with the left button.</summary>
        private static void Drag(Gtk.Widget widget, int dx)
        {
            // Press, move and release all go to the same widget at y = 5. Only x changes, by dx,
            // so the drag is purely horizontal.
            MainWindowRun.SendLeftButton(widget, Gdk.EventType.ButtonPress, 10, 5);
            MainWindowRun.SendLeftButton(widget, Gdk.EventType.MotionNotify, 10 + dx, 5);
            MainWindowRun.SendLeftButton(widget, Gdk.EventType.ButtonRelease, 10 + dx, 5);
        }

        /// <summary>
        /// Pumps the GTK loop until done returns true or 250 rounds have passed. Each round runs at
        /// most 200 pending events and then sleeps 20 ms, so the wait lasts about 5 s plus event
        /// time. A timeout returns silently and leaves the failure to the assertion that follows.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 250 && !done(); i++)
            {
                for (int k = 0; k < 200 && Gtk.Application.EventsPending(); k++) Gtk.Application.RunIteration(false);
                System.Threading.Thread.Sleep(20);
            }
        }

        [Fact]
        public void A_measurement_between_the_time_rulers_measures_the_part_between_them()
        {
            MainWindowRun.StartProgram();
            var rulers = VelbebexIoC.Default.Resolve<RulersModel>();
            var model = VelbebexIoC.Default.Resolve<MeasurementsModel>();
            // The measurement is added to the program's shared model, so it is measured on every
            // buffer the running engine captures and must be removed in finally.
            var measurement = model.Add("Frequency", 0);
            try
            {
                var later = DateTime.Now.AddSeconds(0.5);
                // WaitFor is used as a pumped half-second pause: its condition only turns true
                // with the clock.
                WaitFor(() => DateTime.Now > later); // the device has captured for a while
                rulers.TimeRulers.Mode = "Both";
                rulers.TimeRulers.Second = 5e-3; // the first half of the 10 ms buffer
                // Choosing the BetweenRulers scope makes the frequency come from the first half of
                // each 10 ms buffer only. Five cycles of 1 kHz still measure about 1000 Hz.
                new MeasurementEditSettingsViewModel(model, measurement).SelectedScope = nameof(MeasurementScope.BetweenRulers);
                WaitFor(() => measurement.Statistics.Count > 0);
                Assert.InRange(measurement.Statistics.Value, 990, 1010); // the 1 kHz sine on A
            }
            finally
            {
                model.Remove(measurement);
                rulers.TimeRulers.Reset();
                Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void The_channel_rulers_threshold_is_the_level_of_the_channels_signal_ruler()
        {
            MainWindowRun.StartProgram();
            // SignalRulersOf(0) is the level ruler of channel A.
            var ruler = VelbebexIoC.Default.Resolve<RulersModel>().SignalRulersOf(0);
            var model = VelbebexIoC.Default.Resolve<MeasurementsModel>();
            var measurement = model.Add("DutyCycle", 0);
            try
            {
                ruler.Mode = "First";
                // A 1 V sine is above 0.5 V from 30° to 150°, which is 120° of 360°, or 33.3 %.
                // Hence the 31–36 range asserted below.
                ruler.First = 0.5; // the 1 V sine on A is above 0.5 V for a third of its period
                // SetRulerThreshold copies the signal ruler's level into the measurement's
                // threshold, so the duty cycle depends on the ruler set just above.
                new MeasurementEditSettingsViewModel(model, measurement).SetRulerThreshold.Execute(null);
                WaitFor(() => measurement.Statistics.Count > 0);
                Assert.InRange(measurement.Statistics.Value, 31, 36);
            }
            finally
            {
                model.Remove(measurement);
                ruler.Reset();
                Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void The_rulers_that_are_on_are_drawn_on_the_graph_and_a_drag_moves_one()
        {
            MainWindowRun.StartProgram();
            var session = VelbebexIoC.Default.Resolve<CaptureSession>();
            var rulers = VelbebexIoC.Default.Resolve<RulersModel>();
            // Size 1001 × 801 gives pixel columns 0..1000 and rows 0..800, so quarters of the
            // width and height fall on whole pixels.
            var graph = new GraphViewModel(session) { Size = new Size(1001, 801) };
            try
            {
                // The engine is stopped first, so the one buffer taken by CaptureOnce is the one
                // measured against. A live capture would change the duration between the ruler
                // setup and the render.
                session.Engine.Stop();
                var buffer = session.Engine.CaptureOnce();
                double duration = buffer.SampleCount * buffer.SampleInterval;
                var a = buffer.Channels[0];
                rulers.TimeRulers.Mode = "First";
                rulers.TimeRulers.First = duration / 4; // column 250
                rulers.SignalRulersOf(0).Mode = "First";
                // Half of the full-scale value in axis units is halfway from the centre to the
                // top. That is row 400 − 400 / 2 = 200.
                rulers.SignalRulersOf(0).First = a.RangeVolts * a.ProbeScale / a.AxisScale / 2; // row 200

                var image = graph.RenderNow();
                // A ruler is a line across the graph. More than 700 of 801 pixels in column 250
                // must carry the time-ruler colour, and more than 900 of 1001 pixels in row 200
                // must carry channel A's colour, allowing for traces that cross them.
                Assert.True(Enumerable.Range(0, 801).Count(y => image.RgbAt(250, y) == 0x404040u) > 700);
                Assert.True(Enumerable.Range(0, 1001).Count(x => image.RgbAt(x, 200) == a.Colour) > 900);

                // The press lands at column 251, one pixel off the ruler, and still grabs it.
                graph.MouseEvent.Execute(new MouseInput(new Point(251, 600), MouseButtons.Down | MouseButtons.Left, 0));
                graph.MoveEvent.Execute(new MouseInput(new Point(750, 610), MouseButtons.None, 0));
                graph.MouseEvent.Execute(new MouseInput(new Point(750, 610), MouseButtons.Up | MouseButtons.Left, 0));
                // The result is the drop column's time, 750 / 1000 of the duration, not 250 plus
                // the 499-pixel move. The ruler is therefore placed at the pointer, not shifted by
                // it.
                Assert.Equal(duration * 3 / 4, rulers.TimeRulers.First, 9);
            }
            finally
            {
                rulers.TimeRulers.Reset();
                rulers.SignalRulersOf(0).Reset();
                graph.Dispose();
                Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void Show_failed_waveforms_lists_in_the_navigator_only_the_buffers_the_measurement_failed_on()
        {
            MainWindowRun.StartProgram();
            var main = new MainWindowViewModel();
            var session = VelbebexIoC.Default.Resolve<CaptureSession>();
            try
            {
                var measurement = VelbebexIoC.Default.Resolve<MeasurementsModel>().Add("Frequency", 0);
                // An upper limit of 1 Hz fails every capture of a 1 kHz signal.
                measurement.UpperLimit = 1; // the 1 kHz demo sine on A fails every capture
                // Same bounded pump as WaitFor, stopping once at least two failed captures are
                // recorded.
                for (int i = 0; i < 250 && measurement.Statistics.FailCount < 2; i++)
                {
                    for (int k = 0; k < 200 && Gtk.Application.EventsPending(); k++) Gtk.Application.RunIteration(false);
                    System.Threading.Thread.Sleep(20);
                }

                session.Engine.Stop();
                measurement.UpperLimit = null; // later captures pass, so only the failed ones keep the mark
                // With the engine stopped and the limit cleared, this one extra capture passes, so
                // the newest buffer is not marked failed.
                session.Engine.CaptureOnce();
                MainWindowRun.Pump();

                // The shortcut is expected to filter the navigator and open it. The filter is
                // reset to All in finally because it lives on the shared session.
                new MeasurementShortcutsSectionViewModel(measurement).ShowFailedWaveforms.Execute(null);

                var grid = (UtilityViewportGridViewModel)main.UtilityViewportGridViewModel;
                Assert.True(grid.IsNavigatorShown);
                var viewer = new ThumbnailViewerViewModel(session);
                // At least the two failed buffers must be listed, and at most all but one, because
                // the last, passing capture must be excluded.
                Assert.InRange(viewer.TotalBufferNumber, 2, session.Buffers.Count - 1);
                viewer.Dispose();
            }
            finally
            {
                session.Navigator.Filter = ThumbnailFilterViewModel.All;
                main.Dispose();
                Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void DeepMeasure_tool_shows_a_table_of_the_demo_sines_cycles()
        {
            // The program's models and view models as it starts (the table view itself is the
            // serial-decoding table's, shown for this view model).
            MainWindowRun.StartProgram();
            var main = new MainWindowViewModel();
            try
            {
                MoreToolsModel.Instance.TryOpen("DeepMeasure"); // its tile in the tools panel
                var model = VelbebexIoC.Default.Resolve<DeepMeasureModel>();
                var table = model.Results.Table;
                // Bounded GTK pump until the tool has filled at least one row.
                for (int i = 0; i < 250 && table.Rows.Count == 0; i++)
                {
                    for (int k = 0; k < 200 && Gtk.Application.EventsPending(); k++) Gtk.Application.RunIteration(false);
                    System.Threading.Thread.Sleep(20);
                }

                var grid = (UtilityViewportGridViewModel)main.UtilityViewportGridViewModel;
                // The DeepMeasure results appear as a utility viewport whose content is a
                // SerialDecodingTableViewModel.
                Assert.Contains(grid.ViewportGrid.Viewports, v => v.MainMember.Body.MemberContent is SerialDecodingTableViewModel);
                Assert.True(table.Rows.Count >= 5, table.Rows.Count.ToString()); // 10 ms of the 1 kHz sine on A
                // Each cycle's frequency must print either as 99x Hz or as 1 kHz up to 1.00x kHz.
                // The unit switches at 1000 Hz, so both forms describe the same signal.
                Assert.All(table.Rows, row => Assert.Matches(@"^(99\d(\.\d+)? Hz|1(\.00\d)? kHz)$", table.Text(row, "Frequency")));
                // A 1 V sine swings 2 V peak to peak, so 1.9x to 2.0x V is accepted.
                Assert.All(table.Rows, row => Assert.Matches(@"^(1\.9\d|2\.0\d)\d* V$", table.Text(row, "Peak to peak")));

                model.Enabled = false; // Delete in its panel
                // Setting Enabled alone is not enough. RaiseChanged is what makes the grid drop
                // the table viewport.
                model.RaiseChanged();
                Assert.DoesNotContain(grid.ViewportGrid.Viewports, v => v.MainMember.Body.MemberContent is SerialDecodingTableViewModel);
            }
            finally
            {
                // The tool opened its options panel, and that panel is shared, so it is closed
                // before shutdown.
                OptionsPanelService.Instance.Close();
                main.Dispose();
                Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void Spectrum_figures_follow_the_span_chosen_in_the_frequency_tab()
        {
            MainWindowRun.StartProgram();
            var session = VelbebexIoC.Default.Resolve<CaptureSession>();
            var tab = new TimebaseCollectionConfigViewModel(session);
            var toolbar = new TimebaseToolbarViewModel(session);
            try
            {
                session.Timebase.Instrument = InstrumentKind.Spectrum;
                // Single requires exactly one span choice within 1e-6 of 5 kHz.
                tab.Current = tab.Choices.Single(c => Math.Abs(c.Value - 5000) < 1e-6);

                Assert.Equal(5000, toolbar.DisplayValue.Value, 6);
                Assert.Equal(5000, tab.SpectrumDisplayZoomOptionVm.StopZoom.Value, 6);
                // The info panel and the toolbar must report the same bin count. The toolbar's
                // value is cast because the two use different numeric types.
                Assert.Equal(tab.SpectrumCurrentSettingsInfoVm.NumberOfBins, (uint)toolbar.BinsNumber);
                // The FFT takes 8192 of the 10 000 samples (100 µs apart).
                Assert.Equal(0.8192, tab.SpectrumCurrentSettingsInfoVm.CollectionTime.Value, 6);
            }
            finally
            {
                toolbar.Dispose();
                tab.Dispose();
                Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void A_spectrum_at_a_2_5_kHz_span_shows_the_1_kHz_sines_peak()
        {
            MainWindowRun.StartProgram();
            var session = VelbebexIoC.Default.Resolve<CaptureSession>();
            var tab = new TimebaseCollectionConfigViewModel(session);
            try
            {
                // Stopping before the span change makes the next Start capture with the 2.5 kHz
                // settings.
                session.Engine.Stop();
                session.Timebase.Instrument = InstrumentKind.Spectrum;
                tab.Current = tab.Choices.Single(c => Math.Abs(c.Value - 2500) < 1e-6);
                int captured = 0;
                session.Engine.BufferCaptured += (s, b) => captured++;
                session.Engine.Start();
                // Waits for at least one buffer captured at the new span.
                WaitFor(() => captured > 0);
                System.Threading.Thread.Sleep(300); // the next capture is under way when the capture stops
                session.Engine.Stop();

                // Channel A's trace (the only coloured pixels) is highest at 1 kHz.
                var image = session.RenderSelected(500, 200, InstrumentKind.Spectrum, new[] { true, false, false, false });
                // A pixel counts as trace when it is not grey, that is when red or green differs
                // from blue. With only channel A enabled, it is the only coloured drawing.
                bool Trace(int x, int y) { uint c = image.RgbAt(x, y); return (c >> 16) != (c & 0xFF) || ((c >> 8) & 0xFF) != (c & 0xFF); }
                // Rows are scanned from the top, and the x of the first coloured pixel found is
                // the column of the trace's highest point.
                var peak = Enumerable.Range(0, 200).SelectMany(y => Enumerable.Range(0, 500).Where(x => Trace(x, y)).Select(x => (double)x)).First();
                // peak / 499 is the column's fraction of the 500-pixel width. SpectrumAxis maps
                // that fraction, and the result scales half the sample rate (0.5 / SampleInterval,
                // the Nyquist frequency) to give the peak's frequency in Hz.
                double hz = session.Renderer.SpectrumAxis(peak / 499) * 0.5 / session.Buffers.Selected.SampleInterval;
                Assert.InRange(hz, 950, 1050);
            }
            finally
            {
                tab.Dispose();
                Bootstrap.ShutDown();
            }
        }
    }
}
