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
            samples[100] = 2f;
            var buffer = new CaptureBuffer(new[] { samples }, new[] { new ChannelCaptureSettings { Enabled = true, RangeVolts = 5 } }, 1e-6, 0, 0, DateTime.Now);
            var model = new MeasurementsModel();
            var tile = new MeasurementLozengeViewModel(model, model.Add("Maximum", 0));
            var renderer = new GraphRenderer();
            renderer.Overlays.Add(new MeasurementIndicatorsOverlay(model).Draw);
            tile.IndicateCommand.Execute(null); // a click on the tile selects it
            model.ProcessCapture(new[] { samples.Select(v => (double)v).ToArray() }, 1e-6);

            Assert.Equal(0x1E64FFu, renderer.Render(buffer, 100, 81, null, InstrumentKind.Scope, 1e-4).RgbAt(53, 24));
            new MeasurementsIndicatorsEnabledViewModel(model).DisableIndicatorsCommand.Execute(null);
            Assert.Equal(0xFFFFFFu, renderer.Render(buffer, 100, 81, null, InstrumentKind.Scope, 1e-4).RgbAt(53, 24));
        }

        [Fact]
        public void The_measurement_system_converts_the_value_shown()
        {
            var model = new MeasurementsModel { SourceUnit = i => "bar" }; // a pressure transducer on A
            var tile = new MeasurementLozengeViewModel(model, model.Add("Maximum", 0));
            model.ProcessCapture(new[] { new[] { 0.0, 2.5, 1.0 } }, 1e-6);
            Assert.Equal("2.5 bar", tile.Value);

            var system = new SettingsMeasurementSystemViewModel(model);
            system.SelectImperialCommand.Execute(null);
            Assert.Equal("36.26 psi", tile.Value);
            system.SelectDefaultCommand.Execute(null);
            Assert.Equal("2.5 bar", tile.Value);
        }

        [Fact]
        public void Rulers_panel_fits_its_choices_and_Two_makes_ruler_2_editable()
        {
            MainWindowRun.Run(window =>
            {
                MoreToolsModel.Instance.TryOpen("Rulers");
                MainWindowRun.Pump();
                var panel = MainWindowRun.Find(window, "RulersOptionsPanelView");
                var two = MainWindowRun.Descendants(MainWindowRun.Find(panel, "HorizontalRulerEnabledView")).OfType<MultiStateListItem>().Single(b => b.Value == "Both");
                two.TranslateCoordinates(panel, 0, 0, out var x, out _);
                Assert.True(x + two.Allocation.Width <= panel.Allocation.Width, $"Two ends at {x + two.Allocation.Width} of {panel.Allocation.Width}");

                two.Click();
                MainWindowRun.Pump();
                var time = VelbebexIoC.Default.Resolve<RulersMeasurementViewModel>().RulerList.Single();
                Assert.True(time.IsSecondActive);
            });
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
                measurement.UpperLimit = 1; // the 1 kHz demo sine on A fails every capture
                for (int i = 0; i < 250 && measurement.Statistics.FailCount < 2; i++)
                {
                    for (int k = 0; k < 200 && Gtk.Application.EventsPending(); k++) Gtk.Application.RunIteration(false);
                    System.Threading.Thread.Sleep(20);
                }

                session.Engine.Stop();
                measurement.UpperLimit = null; // later captures pass, so only the failed ones keep the mark
                session.Engine.CaptureOnce();
                MainWindowRun.Pump();

                new MeasurementShortcutsSectionViewModel(measurement).ShowFailedWaveforms.Execute(null);

                var grid = (UtilityViewportGridViewModel)main.UtilityViewportGridViewModel;
                Assert.True(grid.IsNavigatorShown);
                var viewer = new ThumbnailViewerViewModel(session);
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
                for (int i = 0; i < 250 && table.Rows.Count == 0; i++)
                {
                    for (int k = 0; k < 200 && Gtk.Application.EventsPending(); k++) Gtk.Application.RunIteration(false);
                    System.Threading.Thread.Sleep(20);
                }

                var grid = (UtilityViewportGridViewModel)main.UtilityViewportGridViewModel;
                Assert.Contains(grid.ViewportGrid.Viewports, v => v.MainMember.Body.MemberContent is SerialDecodingTableViewModel);
                Assert.True(table.Rows.Count >= 5, table.Rows.Count.ToString()); // 10 ms of the 1 kHz sine on A
                Assert.All(table.Rows, row => Assert.Matches(@"^(99\d(\.\d+)? Hz|1(\.00\d)? kHz)$", table.Text(row, "Frequency")));
                Assert.All(table.Rows, row => Assert.Matches(@"^(1\.9\d|2\.0\d)\d* V$", table.Text(row, "Peak to peak")));

                model.Enabled = false; // Delete in its panel
                model.RaiseChanged();
                Assert.DoesNotContain(grid.ViewportGrid.Viewports, v => v.MainMember.Body.MemberContent is SerialDecodingTableViewModel);
            }
            finally
            {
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
                tab.Current = tab.Choices.Single(c => Math.Abs(c.Value - 5000) < 1e-6);

                Assert.Equal(5000, toolbar.DisplayValue.Value, 6);
                Assert.Equal(5000, tab.SpectrumDisplayZoomOptionVm.StopZoom.Value, 6);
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
    }
}
