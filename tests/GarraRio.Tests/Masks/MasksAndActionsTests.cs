/*
 * Drives masks and actions the way a user would, through their view models, and checks the effects
 * on the underlying models. Every mask test starts from ModelWithAppliedMask. It builds a
 * MasksModel whose editor source is a 1 V sine buffer, then generates a mask in the editor and
 * applies it, so each test begins with exactly one applied mask and the editor closed. The action
 * tests build an ActionsModel and set up one action through its option panels. They then fire
 * events with Raise, whose return value counts the actions that ran.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.ViewModels.Actions;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Save;
using Velbebex.ViewModels.Masks;
using Velbebex.ViewModels.OptionsPanel;
using Xunit;

namespace GarraRio.Tests.Masks
{
    /// <summary>The jobs of the mask editor, mask options, mask testing and actions, through their view models.</summary>
    public class MasksAndActionsTests
    {
        /// <summary>
        /// Seconds per sample; with the 100-sample period of Sine one cycle lasts 100 × 1e-5 s = 1
        /// ms, a 1 kHz wave.
        /// </summary>
        private const double Interval = 1e-5;

        /// <summary>
        /// 500 samples with a period of 100 samples give five whole cycles; amplitude is the peak
        /// value, so Sine(2) peaks twice as high as the mask's source.
        /// </summary>
        private static float[] Sine(double amplitude) =>
            Enumerable.Range(0, 500).Select(i => (float)(amplitude * Math.Sin(2 * Math.PI * i / 100))).ToArray();

        /// <summary>
        /// One channel of samples with default settings for that channel, the shared interval and
        /// the current time.
        /// </summary>
        private static CaptureBuffer Buffer(float[] samples) =>
            new CaptureBuffer(new[] { samples }, new ChannelCaptureSettings[1], Interval, 0, 0, DateTime.Now);

        /// <summary>Makes a mask from a 1 V sine in the editor, as the user does, and applies it.</summary>
        private static MasksModel ModelWithAppliedMask()
        {
            // The factory is what the editor draws its waveform from, so the mask is built around
            // the 1 V sine.
            var model = new MasksModel(() => Buffer(Sine(1)));
            // ApplyAndClose later closes the editor again, which the first test checks through
            // IsEditorOpen.
            model.OpenEditor();
            using (var editor = new MasksViewModel(model))
            {
                editor.MasksWindowOptionsPanel.ChannelOptions.MaskCreatorYAxisViewModel.YAxisValue = new EngineeringNumber(0.1, "V");
                // Generating builds the mask from the source waveform and the Y value set just
                // above; applying then puts it into model.Masks.
                editor.MasksWindowOptionsPanel.ChannelOptions.MaskCreatorGenerateViewModel.GenerateMask.Execute(null);
                editor.MasksToolBar.MasksApplyAndCloseViewModel.ApplyAndClose.Execute(null);
            }
            return model;
        }

        [Fact]
        public void A_mask_generated_in_the_editor_passes_the_same_sine_and_fails_twice_the_amplitude()
        {
            MasksModel model = ModelWithAppliedMask();

            Mask mask = Assert.Single(model.Masks);
            Assert.False(model.IsEditorOpen);
            // The mask must accept the very waveform it was made from and reject one that is twice
            // as high.
            Assert.True(mask.Passes(Sine(1), Interval, 0));
            Assert.False(mask.Passes(Sine(2), Interval, 0));
        }

        [Fact]
        public void Every_buffer_is_tested_and_a_failure_raises_the_mask_event_and_shows_on_the_tile()
        {
            MasksModel model = ModelWithAppliedMask();
            int failures = 0;
            model.MaskFailed += (s, e) => failures++;
            using (var tiles = new MasksLozengesViewModel(model))
            {
                // One passing and one failing buffer: the tile counts 1, 1 and 2, the failure rate
                // is 1 of 2 = 50 %, Result turns false, and MaskFailed fires only for the failure.
                model.TestBuffer(Buffer(Sine(1)));
                model.TestBuffer(Buffer(Sine(2)));

                MaskLozengeViewModel tile = Assert.Single(tiles.AllLozenges);
                Assert.Equal(1, tile.PassedBuffers);
                Assert.Equal(1, tile.FailedBuffers);
                Assert.Equal(2, tile.TotalBuffers);
                Assert.False(tile.Result);
                Assert.Equal(50.0, model.Masks[0].FailureRate, 6);
                Assert.Equal(1, failures);
            }
        }

        [Fact]
        public void A_mask_exported_from_the_editor_imports_again()
        {
            MasksModel model = ModelWithAppliedMask();
            Mask mask = model.Masks[0];
            // No extension is given; ExportTo adds MaskFile.Extension itself, which is why the
            // import below appends it.
            string path = Path.Combine(Path.GetTempPath(), "garrario-mask-" + Guid.NewGuid().ToString("N"));
            // The editor is opened on the applied mask, so the export writes that mask.
            model.OpenEditor(mask);
            using (var editor = new MasksViewModel(model))
            {
                Assert.True(editor.MasksToolBar.MasksExportViewModel.ExportTo(path));
                // Removing first means the Single assertion below sees only the imported copy, not
                // the original beside it.
                model.Remove(mask);

                Assert.True(editor.MasksToolBar.MasksImportViewModel.ImportFrom(path + MaskFile.Extension));
            }

            Mask loaded = Assert.Single(model.Masks);
            Assert.Equal(mask.Name, loaded.Name);
            Assert.Equal(mask.Points.Count, loaded.Points.Count);
            // The copy must keep its shape, not just its name and point count, so it still passes
            // the source sine.
            Assert.True(loaded.Passes(Sine(1), Interval, 0));
        }

        [Fact]
        public void The_mask_options_refuse_an_empty_name_and_delete_the_mask()
        {
            MasksModel model = ModelWithAppliedMask();
            Mask mask = model.Masks[0];
            string before = mask.Name;
            using (var panel = new MaskOptionsPanelViewModel(mask, model))
            {
                // A name of spaces only counts as empty: it is refused and the mask keeps its old
                // name.
                panel.MaskNameViewModel.MaskName = "  ";
                Assert.False(panel.MaskNameViewModel.IsValid);
                Assert.Equal(before, mask.Name);

                // A valid name reaches the mask at once, with no separate apply step.
                panel.MaskNameViewModel.MaskName = "Sine";
                Assert.Equal("Sine", mask.Name);

                // Remove acts on the model given to the panel, leaving no masks.
                panel.MaskRemoveViewModel.Remove.Execute(null);
                Assert.Empty(model.Masks);
            }
        }

        [Fact]
        public void An_empty_action_name_is_refused()
        {
            var model = new ActionsModel();
            ScopeAction action = model.Create();
            string before = action.Name;
            using (var name = new ActionNameViewModel(action, model))
            {
                // Whitespace only is refused as for masks, and the action keeps its name.
                name.Name = "   ";

                Assert.False(name.IsValid);
                Assert.Equal(before, action.Name);
            }
        }

        [Fact]
        public void An_action_on_mask_failure_saves_the_buffer_and_runs_external_code_only_while_allowed()
        {
            // A fresh folder per run, so the saved capture and the marker file cannot be left over
            // from an earlier run.
            string folder = Path.Combine(Path.GetTempPath(), "garrario-actions-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var model = new ActionsModel();
            ScopeAction action = model.Create();
            using (var panel = new ActionOptionsPanelViewModel(action, model))
            {
                // Selecting the MaskFail entry binds the action to mask failures.
                panel.ActionEventsSelectionViewModel.Events.Single(e => e.EventType == ActionEventType.MaskFail).SelectEventTypeCommand.Execute(null);
                var listed = new System.Collections.Generic.List<NotifyCollectionChangedAction>();
                // Records each change notification so the check below can see how the callback
                // list was updated.
                panel.ActionCallbacksViewModel.CallbackItems.CollectionChanged += (s, e) => listed.Add(e.Action);
                foreach (var type in new[] { ActionCallbackType.Save, ActionCallbackType.RunExternal })
                {
                    // Adding Save then RunExternal fixes their order: index 0 is the save callback
                    // and index 1 the external one, as used below.
                    panel.ActionCallbacksViewModel.AddCallbackItems.Single(i => i.Type == type).AddCallback.Execute(null);
                }
                // The list view follows adds one by one; a reset would drop the listed callbacks.
                Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add }, listed.ToArray());
                Assert.Equal(new[] { "Save", "RunExternal" }, panel.ActionCallbacksViewModel.CallbackItems.Select(i => i.CallbackId));

                // ChooseFile is replaced so SelectFile picks a file in the test folder without a
                // dialog.
                var location = panel.ActionCallbacksViewModel.CallbackItems[0].CallbackOptions.OfType<SaveCallbackLocationViewModel>().Single();
                location.ChooseFile = _ => Path.Combine(folder, "capture.csv");
                location.SelectFile.Execute(null);
                var run = (RunExternalCallback)action.Callbacks[1];
                // /bin/sh -c runs the echo, which creates the marker file only if the process is
                // actually started.
                run.AppLocation = "/bin/sh";
                string marker = Path.Combine(folder, "ran.txt");
                run.Arguments = "-c \"echo ran > '" + marker + "'\"";

                // First raise, before external code is allowed: the buffer is saved but the
                // command must not run, so the marker stays absent.
                model.Raise(ActionEventType.MaskFail, "Mask 1", Buffer(Sine(1)));
                // The null-conditional skips the wait when no process was started; otherwise the
                // shell gets up to 5 s to finish.
                run.LastProcess?.WaitForExit(5000);
                Assert.True(File.Exists(((SaveBufferCallback)action.Callbacks[0]).LastSavedPath));
                Assert.False(File.Exists(marker));

                // After Allow, the same event runs the command and the marker appears.
                panel.ActionAllowExternalCodeViewModel.Allow.Execute(null);
                model.Raise(ActionEventType.MaskFail, "Mask 1", Buffer(Sine(1)));
                run.LastProcess?.WaitForExit(5000);
                Assert.True(File.Exists(marker));
            }
        }

        [Fact]
        public void An_action_does_not_run_on_another_event()
        {
            var model = new ActionsModel();
            ScopeAction action = model.Create();
            // The action now listens for measurement limits only.
            action.EventType = ActionEventType.MeasurementLimit;

            // Raise returns how many actions ran: none for a mask failure, one for the event the
            // action listens to; a null buffer is accepted.
            Assert.Equal(0, model.Raise(ActionEventType.MaskFail, "Mask 1", null));
            Assert.Equal(1, model.Raise(ActionEventType.MeasurementLimit, "Frequency (A)", null));
        }
    }
}
