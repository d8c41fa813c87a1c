/*
 * Runs scenarios against the fully started program, resolving the shared models and view models
 * from the IoC container after MainWindowRun.StartProgram and calling Bootstrap.ShutDown in
 * finally. The Gtk collection keeps these tests from running in parallel with the others in that
 * collection, because they share the one started program. CountingCallback is appended to an
 * action's callbacks as a probe. It shows both whether the action ran and whether callbacks after
 * a failing one still ran. Tests undo what they add to shared models, such as actions and masks,
 * before shutting down.
 */
using GarraRio.Tests.MainWindow;
using System;
using System.Linq;
using System.Reflection;
using GarraRio.Tests.Framework;
using Velbebex.Common.Interfaces;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.Masks;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;
using Velbebex.ViewModels.OptionsPanel;
using Xunit;
using Bootstrap = Velbebex.ViewModels.Bootstrap;

namespace GarraRio.Tests.Masks
{
    /// <summary>Failure limits, the views' mask toggles, the editor's colours and the action callbacks, as the program wires them.</summary>
    [Collection("Gtk")]
    public class MasksByUseTests
    {
        /// <summary>Counts its runs (a probe at the end of an action's callbacks).</summary>
        private sealed class CountingCallback : ActionCallback
        {
            /// <summary>
            /// The base needs a callback type; Execute is overridden, so running this probe only
            /// counts.
            /// </summary>
            public CountingCallback() : base(ActionCallbackType.StopCapture)
            {
            }

            public int Runs { get; private set; }

            public override bool Execute(ActionContext context, ActionsModel model)
            {
                Runs++;
                return true;
            }
        }

        [Fact]
        public void A_limit_failure_action_from_the_measurement_settings_runs_on_a_breach_and_a_new_limit_restarts_the_counts()
        {
            MainWindowRun.StartProgram();
            var actions = VelbebexIoC.Default.Resolve<ActionsModel>();
            // Maximum on channel 0, the measurement the shortcuts and limits view models act on.
            var measurement = new ActiveMeasurement(MeasurementEngine.Find("Maximum"), 0);
            try
            {
                // Samples 0 and 1 give a maximum of 1 before any limit exists.
                measurement.Update(new[] { 0.0, 1.0 }, null, 1e-6);
                using (var shortcuts = new MeasurementShortcutsSectionViewModel(measurement))
                using (var limits = MeasurementEditViewModelBase.FailureLimitsFactory(measurement))
                {
                    // Creates an action bound to this measurement's limit event; it is the newest
                    // in actions.Actions, and its source names the measurement and channel A.
                    shortcuts.AddFailureLimitAction.Execute(null);
                    ScopeAction action = actions.Actions.Last();
                    Assert.Equal(ActionEventType.MeasurementLimit, action.EventType);
                    Assert.Equal(new[] { "Maximum (A)" }, action.EventSources);
                    var probe = new CountingCallback();
                    action.Callbacks.Add(probe);

                    // Switching the upper limit on takes the current value, 1, as the limit.
                    limits.UpperLimitsViewModel.OnCmd.Execute(null);
                    Assert.Equal(1.0, measurement.UpperLimit);
                    // A maximum of 2 breaches the limit of 1: one failure, and the action runs the
                    // probe once.
                    measurement.Update(new[] { 0.0, 2.0 }, null, 1e-6);
                    Assert.Equal(1, measurement.Statistics.FailCount);
                    Assert.Equal(1, probe.Runs);

                    // A new limit of 3 V resets the failure count; a maximum of 2 now passes, so
                    // neither the count nor the probe's runs change.
                    limits.UpperLimitsViewModel.CurrentValue = new EngineeringNumber(3.0, "V");
                    Assert.Equal(0, measurement.Statistics.FailCount);
                    measurement.Update(new[] { 0.0, 2.0 }, null, 1e-6);
                    Assert.Equal(0, measurement.Statistics.FailCount);
                    Assert.Equal(1, probe.Runs);
                    // The action lives in the shared model, so it is removed before shutdown.
                    actions.Remove(action);
                }
            }
            finally
            {
                Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void The_views_panel_has_a_toggle_per_mask_that_hides_it_in_the_selected_view_only()
        {
            MainWindowRun.StartProgram();
            var masks = VelbebexIoC.Default.Resolve<MasksModel>();
            var panel = VelbebexIoC.Default.Resolve<ViewportsOptionsPanelViewModel>();
            var mask = new Mask("Sine", "A", new[] { new MaskPoint(0, -1, 1), new MaskPoint(1e-3, -1, 1) });
            try
            {
                // Adding a mask to the shared model makes the views panel list a toggle for it,
                // visible by default.
                masks.Masks.Add(mask);
                var toggle = Assert.Single(panel.MaskToggleViewModel.MaskToggleItems);
                Assert.True(panel.MaskToggleIsVisible);
                Assert.Equal("Sine", toggle.Name);
                Assert.True(toggle.IsMaskVisible);
                Assert.NotNull(panel.SelectedGraph);

                // Hides the mask only in the selected graph; any other view, such as the new
                // object below, still shows it.
                toggle.Toggle.Execute(null);

                Assert.False(masks.IsShownIn(panel.SelectedGraph, mask));
                Assert.True(masks.IsShownIn(new object(), mask));
                // The toggle items are read again after Refresh, which must report the hidden
                // state.
                panel.MaskToggleViewModel.Refresh();
                Assert.False(panel.MaskToggleViewModel.MaskToggleItems.Single().IsMaskVisible);
            }
            finally
            {
                masks.Masks.Remove(mask);
                Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void The_editor_draws_the_waveform_in_its_channel_colour()
        {
            var samples = Enumerable.Range(0, 400).Select(i => (float)Math.Sin(2 * Math.PI * i / 100)).ToArray();
            var red = new ChannelCaptureSettings { Colour = 0xE61E1E };
            // Channel A has no samples; only channel B holds the sine and carries the colour.
            var buffer = new CaptureBuffer(new[] { null, samples }, new[] { new ChannelCaptureSettings(), red }, 1e-5, 0, 0, DateTime.Now);
            // EditorSource B makes the editor draw the second channel.
            var model = new MasksModel(() => buffer) { EditorSource = "B" };
            using (var graph = new MasksGraphViewModel(model))
            {
                // Setting the size produces the image, which is then scanned pixel by pixel for
                // exact colour values.
                graph.Size = new Size(200, 100);

                var image = (RgbaImage)graph.Image;
                var colours = Enumerable.Range(0, 200).SelectMany(x => Enumerable.Range(0, 100).Select(y => image.RgbAt(x, y))).ToList();
                Assert.Contains(0xE61E1Eu, colours);
                Assert.DoesNotContain(0x1E5AFFu, colours);
            }
        }

        [Fact]
        public void Without_a_sound_device_the_sound_callback_fails_quietly_and_the_next_callbacks_run()
        {
            MainWindowRun.StartProgram();
            try
            {
                // The sound factory comes from the started program, which in this run has no sound
                // device.
                var model = new ActionsModel { SoundFactory = VelbebexIoC.Default.Resolve<ISoundFactory>() };
                ScopeAction action = model.Create();
                // Sound callback first and probe after it, so the probe shows whether the chain
                // went on.
                action.AddCallback(ActionCallbackType.Sound);
                var probe = new CountingCallback();
                action.Callbacks.Add(probe);
                Exception failure = null;
                model.CallbackFailed += (s, e) => failure = e;

                // The action still counts as run, CallbackFailed is never raised, and the probe
                // runs once.
                Assert.Equal(1, model.Raise(ActionEventType.MaskFail, "Mask 1", null));

                Assert.Null(failure);
                Assert.Equal(1, probe.Runs);
            }
            finally
            {
                Bootstrap.ShutDown();
            }
        }
    }
}
