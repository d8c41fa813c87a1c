/*
 * Registers the measurements, rulers, spectrum settings and DeepMeasure models once, and ties them
 * to the channels, the renderer and the capture engine. The channel letters name the measurement
 * sources and signal rulers, and each ruler's unit follows its channel's unit. With a session, the
 * renderer gets the indicator and ruler overlays and a spectrum axis built from the spectrum
 * settings, which track the timebase's sample interval and count. Each captured buffer is
 * converted to doubles on the event's thread. Then, on the UI dispatcher, the time rulers set a
 * sample window, the measurements run, buffers are tagged with the failures they caused, and
 * DeepMeasure runs. The tools toggle the panels.
 */
using System;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.GarraRio.Services;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.DeepMeasure;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;
using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace Velbebex.ViewModels
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Registers the measurements, rulers, spectrum settings and DeepMeasure models, names the
        /// measurement sources after the channels, computes every measurement (and DeepMeasure) from
        /// each captured buffer, and opens the measurements, rulers and DeepMeasure panels from
        /// their tools.
        /// </summary>
        static partial void RegisterMeasurementsModels()
        {
            var ioc = VelbebexIoC.Default;
            // Once MeasurementsModel is registered, this method has already run, so nothing is
            // subscribed twice.
            if (ioc.IsRegistered<MeasurementsModel>())
            {
                return;
            }

            var measurements = new MeasurementsModel();
            var rulers = new RulersModel();
            var spectrum = new SpectrumSettingsModel();
            var deepMeasure = new DeepMeasureModel();
            ioc.RegisterInstance(measurements);
            ioc.RegisterInstance(rulers);
            ioc.RegisterInstance(spectrum);
            ioc.RegisterInstance(deepMeasure);

            if (ioc.IsRegistered<ChannelSettingsModel>())
            {
                var channels = ioc.Resolve<ChannelSettingsModel>().Channels;
                // The source names become the channel letters in channel order, so source index i
                // is channel i. That is the same index SourceUnit uses, and an index out of range
                // gives "V".
                measurements.SourceNames.Clear();
                foreach (var c in channels) measurements.SourceNames.Add(c.Letter);
                measurements.SourceUnit = i => i >= 0 && i < channels.Count ? channels[i].Unit : "V";
                rulers.SignalRulers.Clear();
                foreach (var c in channels)
                {
                    // The signal rulers are in the channel's unit, which follows its probe.
                    var pair = new RulerPair(rulers.SignalRulers.Count, c.Letter, c.Unit);
                    // The closure captures this iteration's channel and pair, so only the unit of
                    // the matching ruler follows the channel's probe.
                    c.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(ChannelSettings.Unit)) pair.Unit = c.Unit; };
                    // The pair's index is the count before the add, so the rulers are numbered 0,
                    // 1, 2 and so on in channel order.
                    rulers.SignalRulers.Add(pair);
                }
            }

            // Spectrum mode draws the FFT that the spectrum settings drive, in their unit.
            var renderer = ioc.IsRegistered<CaptureSession>() ? ioc.Resolve<CaptureSession>().Renderer : null;
            if (renderer != null)
            {
                void ApplyAxis()
                {
                    // Examples: Logarithmic with ArbitraryDb gives unit "dB", top 20 and bottom
                    // -140. Linear gives "V" with top and bottom at 0, and SpectrumDisplay then
                    // raises the top.
                    bool log = spectrum.YScale == "Logarithmic";
                    renderer.SpectrumUnit = !log ? "V" : spectrum.LogarithmicUnit == "ArbitraryDb" ? "dB" : spectrum.LogarithmicUnit;
                    renderer.SpectrumTopDb = log ? 20 : 0;
                    renderer.SpectrumBottomDb = log ? -140 : 0;
                }

                // The selected measurements' indicators, while they are on.
                renderer.Overlays.Add(new MeasurementIndicatorsOverlay(measurements).Draw);
                // The rulers that are on, drawn again when they change.
                renderer.Overlays.Add(new RulersGraphOverlay(rulers).Draw);
                EventHandler redraw = (s, e) => renderer.RaiseOverlaysChanged();
                rulers.Changed += redraw;
                rulers.TimeRulers.Changed += redraw;
                foreach (var r in rulers.SignalRulers) r.Changed += redraw;
                // Applied once now so the renderer matches the current settings before the first
                // Changed. SpectrumAxis is read only here, not on later changes.
                ApplyAxis();
                spectrum.Changed += (s, e) => ApplyAxis();
                renderer.SpectrumAxis = spectrum.AxisFraction;
                // The figures (bin width, collection time, span) follow the timebase.
                var timebase = ioc.Resolve<CaptureSession>().Timebase;
                void ApplyTimebase()
                {
                    // The early return skips RaiseChanged when nothing differs. RaiseChanged
                    // re-runs ApplyAxis, which would reset a linear top back to 0.
                    if (spectrum.SampleInterval == timebase.SampleInterval && spectrum.SampleCount == timebase.SampleCount) return;
                    spectrum.SampleInterval = timebase.SampleInterval;
                    spectrum.SampleCount = timebase.SampleCount;
                    spectrum.RaiseChanged();
                }

                ApplyTimebase();
                // ApplyTimebase runs through UiDispatcher, so the spectrum settings and their
                // Changed handlers are touched there.
                timebase.Changed += (s, e) => UiDispatcher.Run(ApplyTimebase);
                renderer.SpectrumDisplay = (channel, data, dt) =>
                {
                    // Example: a linear top at 0 with a highest value of 2.0 becomes 2.2. A later
                    // frame peaking at 1.5 leaves it at 2.2, until a settings change resets it
                    // through ApplyAxis.
                    var values = spectrum.Display(channel, data, dt);
                    // A linear axis grows to the highest value shown since the settings changed.
                    if (spectrum.YScale != "Logarithmic" && values.Length > 0)
                        renderer.SpectrumTopDb = Math.Max(renderer.SpectrumTopDb, 1.1 * values.Max());
                    return values;
                };
            }

            if (ioc.IsRegistered<CaptureEngine>())
            {
                ioc.Resolve<CaptureEngine>().BufferCaptured += (s, buffer) =>
                {
                    // Channels without data stay null entries, so list indices still match channel
                    // positions and source letters.
                    var samples = buffer.Samples.Select(ch => ch?.Select(v => (double)v).ToArray()).ToList();
                    double dt = buffer.SampleInterval;
                    UiDispatcher.Run(() =>
                    {
                        spectrum.SampleInterval = dt;
                        int? start = null, end = null;
                        // A window exists only while the second time ruler is on and dt is
                        // positive. Example: First 0.002 s, Second 0.005 s and dt 1e-5 give start
                        // 200 and end 500. They are not ordered or clamped here.
                        if (rulers.TimeRulers.IsSecondActive && dt > 0)
                        {
                            // The time rulers are seconds from the buffer's start.
                            start = (int)Math.Round(rulers.TimeRulers.First / dt);
                            end = (int)Math.Round(rulers.TimeRulers.Second / dt);
                        }

                        // The channel rulers threshold is the first signal ruler of the measured channel, while it is on.
                        foreach (var m in measurements.Measurements)
                            m.RulerLevel = rulers.SignalRulersOf(m.ChannelIndex) is RulerPair r && r.IsFirstActive ? r.First : (double?)null;
                        // The fail counts are taken before processing. Any measurement whose count
                        // grew failed on this buffer, so the buffer gets its FailureTag, which the
                        // failed-waveform navigator filter uses.
                        var failCounts = measurements.Measurements.ToDictionary(m => m, m => m.Statistics.FailCount);
                        measurements.ProcessCapture(samples, dt, start, end);
                        foreach (var m in measurements.Measurements.Where(m => failCounts.TryGetValue(m, out var n) && m.Statistics.FailCount > n))
                        {
                            buffer.Tags.Add(m.FailureTag);
                        }

                        // DeepMeasure runs only while it is enabled and its source index holds
                        // samples.
                        if (deepMeasure.Enabled && deepMeasure.SourceIndex < samples.Count && samples[deepMeasure.SourceIndex] != null)
                        {
                            var source = samples[deepMeasure.SourceIndex];
                            // The unit comes from the buffer's channel, with "V" used when that
                            // channel has no unit.
                            if (deepMeasure.SourceIndex < buffer.Channels.Length) deepMeasure.Unit = buffer.Channels[deepMeasure.SourceIndex].Unit ?? "V";
                            // Between the rulers, the window is ordered and clamped. Example:
                            // start 500, end 200 and a 300-sample source give 200 to 300.
                            if (deepMeasure.BetweenTimeRulers && start.HasValue)
                                deepMeasure.Process(source, dt, Math.Max(0, Math.Min(start.Value, end.Value)), Math.Min(source.Length, Math.Max(start.Value, end.Value)));
                            else
                                deepMeasure.Process(source, dt);
                        }
                    });
                };
            }

            // The DeepMeasure tile of the properties sheet, there while DeepMeasure is on.
            ioc.RegisterInstance(new DeepMeasureSheetPopulator(deepMeasure, ioc.Resolve<PropertiesSheetViewModel>(),
                () => ioc.IsRegistered<UtilityViewportGridViewModel>() ? ioc.Resolve<UtilityViewportGridViewModel>() : null));
            // The measurements table under the graphs, there while any measurement is.
            ioc.RegisterInstance(new MeasurementsViewportPopulator(measurements, rulers,
                () => ioc.IsRegistered<UtilityViewportGridViewModel>() ? ioc.Resolve<UtilityViewportGridViewModel>() : null));

            // Show failed waveforms: the navigator lists only the buffers the measurement failed on.
            MeasurementShortcutsSectionViewModel.ShowFailedWaveformsRequested = m =>
            {
                // Does nothing unless both the session and the viewport grid are registered.
                if (!ioc.IsRegistered<CaptureSession>() || !ioc.IsRegistered<UtilityViewportGridViewModel>()) return;
                ioc.Resolve<CaptureSession>().Navigator.Filter = m.FailureTag;
                var grid = ioc.Resolve<UtilityViewportGridViewModel>();
                // Toggles only when the navigator is hidden, so one that is already shown stays
                // open with the new filter.
                if (!grid.IsNavigatorShown) grid.ToggleNavigator();
            };

            var tools = MoreToolsModel.Instance;
            var panels = OptionsPanelService.Instance;
            tools.RegisterOpenAction("Measurements", () => panels.Toggle(new MeasurementsOptionsPanelViewModel(measurements)));
            tools.RegisterOpenAction("Rulers", () => panels.Toggle(new RulersOptionsPanelViewModel(rulers)));
            tools.RegisterOpenAction("DeepMeasure", () =>
            {
                // DeepMeasure is enabled before the panel toggles, so toggling the panel closed
                // leaves it enabled.
                deepMeasure.Enabled = true;
                deepMeasure.RaiseChanged();
                panels.Toggle(new DeepMeasureOptionsPanelViewModel(deepMeasure, measurements));
            });
        }
    }
}
