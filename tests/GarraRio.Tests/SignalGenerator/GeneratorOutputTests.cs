/*
 * Follows the signal generator's output from settings to a device. A recording device stands in
 * for hardware and keeps the function each channel is given, so tests can sample it at chosen
 * times. The first two tests go through the basic tab's calculator and the editor's Apply command.
 * The trigger tests start the whole program, resolve the shared capture session and settings from
 * the container, and capture from the demo device. They shut the program down and close the device
 * in finally blocks. The last test checks the frequency clamp on a bare settings object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Awg.Toolbar;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab;
using GarraRio.GTK.Controls;
using Xunit;
using Bootstrap = Velbebex.ViewModels.Bootstrap;

namespace GarraRio.Tests.SignalGenerator
{
    [Collection("Gtk")]
    public class GeneratorOutputTests
    {
        /// <summary>Records the routes the output sets.</summary>
        private sealed class RecordingDevice : IScopeDevice
        {
            /// <summary>
            /// Maps a channel number to the signal function last routed there. Disabling the output
            /// shows up as a null entry, as the first test asserts.
            /// </summary>
            public Dictionary<int, Func<double, double>> Routes { get; } = new Dictionary<int, Func<double, double>>();

            public ScopeDeviceInfo Info => null;

            public bool IsOpen => true;

            public IReadOnlyList<DemoSignalSettings> DemoSignals => new DemoSignalSettings[0];

            public void Open()
            {
            }

            public void Close()
            {
            }

            /// <summary>
            /// Overwrites any earlier route for the channel, so the dictionary always holds the
            /// latest function.
            /// </summary>
            public void RouteSignal(int channel, Func<double, double> signal) => Routes[channel] = signal;

            /// <summary>
            /// The routing tests never ask this device for samples.
            /// </summary>
            public CaptureBlock GetBlock(int sampleCount, double sampleIntervalSeconds, int resolutionBits) => null;
        }

        [Fact]
        public void Typing_2_khz_on_the_basic_tab_puts_a_2_khz_wave_on_the_routed_channel()
        {
            var device = new RecordingDevice();
            var settings = new SignalGeneratorSettings { Output = new RoutedSignalGeneratorOutput(() => device) };
            settings.WaveType = DemoWaveType.Square;
            settings.Amplitude = 2;
            settings.Enabled = true;

            // The frequency view's calculator (commit model OnClose) over the tab's view model.
            using (var frequency = new SignalGeneratorFrequencyViewModel(settings))
            using (var calculator = new CalculatorInputReactor<SignalGeneratorFrequencyViewModel>(frequency, vm => vm.Frequency, vm => vm.Range, () => 3, CalculatorCommitModel.OnClose))
            {
                // The keys "2" then "k" enter 2 kHz.
                calculator.Input.OnNext("2");
                calculator.Input.OnNext("k");
            }

            var wave = device.Routes[0];
            // Rising edges of the square over 10 ms (sampled every 1 µs, off the edges): 2 kHz gives 20.
            int edges = 0;
            // Sampling starts at 0.25 ms and each point sits half a microsecond off the 1 µs grid.
            // A 2 kHz square has edges 0.25 ms apart, so no sample falls exactly on an edge.
            double last = wave(0.25e-3);
            for (int i = 0; i < 10000; i++)
            {
                double v = wave(0.25e-3 + (i + 0.5) * 1e-6);
                if (last < 0 && v > 0) edges++;
                last = v;
            }

            // 10 ms at 2 kHz is 20 periods, hence 20 rising edges.
            Assert.Equal(20, edges);
            settings.Enabled = false;
            // Disabling the generator must replace the route with null.
            Assert.Null(device.Routes[0]);
        }

        [Fact]
        public void Apply_in_the_awg_puts_its_waveform_on_the_routed_channel()
        {
            var device = new RecordingDevice();
            var settings = new SignalGeneratorSettings { Output = new RoutedSignalGeneratorOutput(() => device), Frequency = 1000, Enabled = true };
            var awg = new AwgEditorModel(settings, 100);
            // The bit stream "10" over 100 samples makes the first 50 samples logic high and the
            // last 50 logic low.
            awg.SetBitStream("10", false);

            new AwgApplyViewModel(awg).Apply.Execute(null);

            // One waveform a period of 1 ms: the first half at logic high, the second at low.
            Assert.True(settings.IsArbitrary);
            // At 1 kHz the period is 1 ms. So 2.25 ms is a quarter into the third period, in the
            // high half, and 2.75 ms is three quarters in, in the low half.
            Assert.Equal(awg.LogicHigh, device.Routes[0](2.25e-3), 6);
            Assert.Equal(awg.LogicLow, device.Routes[0](2.75e-3), 6);
        }

        [Fact]
        public void With_manual_triggers_the_demo_output_waits_for_trigger_now_and_then_plays_one_cycle()
        {
            MainWindowRun.StartProgram();
            var session = VelbebexIoC.Default.Resolve<CaptureSession>();
            var settings = VelbebexIoC.Default.Resolve<SignalGeneratorSettings>();
            try
            {
                // The program may already have opened a device, so OpenFirst runs only when none
                // is open.
                if (session.Devices.Device == null) session.Devices.OpenFirst();
                session.Engine.Stop();
                session.Timebase.TimePerDivision = 1e-3;
                settings.WaveType = DemoWaveType.Square;
                settings.Frequency = 1000;
                settings.TriggerSource = TriggerSource.Manual;
                settings.TriggerEnabled = true;
                settings.Enabled = true;

                // This block is captured before TriggerNow, while the output should still be
                // waiting.
                var waiting = session.Engine.CaptureOnce().Samples[0];
                settings.TriggerNow();
                var played = session.Engine.CaptureOnce().Samples[0];

                // 10 ms at the 0 V offset, then a 1 ms cycle of the ±1 V square.
                Assert.All(waiting, v => Assert.InRange(v, -0.2, 0.2));
                Assert.Contains(played, v => v > 0.5);
                // At least one sample, and at most an eighth of the block, may be above 0.5 V. The
                // half of one 1 ms cycle that is above 0.5 V fills only a small part of the
                // capture.
                Assert.InRange(played.Count(v => Math.Abs(v) > 0.5), 1, played.Length / 8);
            }
            finally
            {
                // Clean-up runs even when an assertion fails, so the shared session is left
                // stopped with its device closed.
                Bootstrap.ShutDown();
                session.Engine.Stop();
                session.Devices.Close();
            }
        }

        [Fact]
        public void With_external_triggers_each_capture_plays_one_cycle_per_rising_edge_of_the_input()
        {
            MainWindowRun.StartProgram();
            var session = VelbebexIoC.Default.Resolve<CaptureSession>();
            var settings = VelbebexIoC.Default.Resolve<SignalGeneratorSettings>();
            try
            {
                if (session.Devices.Device == null) session.Devices.OpenFirst();
                session.Engine.Stop();
                session.Timebase.TimePerDivision = 1e-3;
                settings.Frequency = 1000;
                settings.TriggerSource = TriggerSource.External; // B's 500 Hz square rising through 0 V
                settings.TriggerEnabled = true;
                settings.Enabled = true;

                // A 1 ms sine cycle in each 2 ms period of B, also when the captures come faster than the blocks last.
                for (int k = 0; k < 10; k++)
                    Assert.InRange(session.Engine.CaptureOnce().Samples[0].Count(v => Math.Abs(v) > 0.5), 3000, 3700);
            }
            finally
            {
                Bootstrap.ShutDown();
                session.Engine.Stop();
                session.Devices.Close();
            }
        }

        [Fact]
        public void A_frequency_above_the_device_maximum_is_refused()
        {
            var settings = new SignalGeneratorSettings();

            // Ten times the maximum is out of range. The setter clamps to the maximum rather than
            // keeping the old value.
            settings.Frequency = settings.Capabilities.MaxFrequencyHz * 10;

            Assert.Equal(settings.Capabilities.MaxFrequencyHz, settings.Frequency);
        }
    }
}
