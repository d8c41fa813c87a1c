using System;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Masks;
using Xunit;

namespace GarraRio.Tests.Masks
{
    public class MasksAndActionsTests
    {
        private const double Interval = 1e-5;

        private static float[] Sine(double amplitude) =>
            Enumerable.Range(0, 500).Select(i => (float)(amplitude * Math.Sin(2 * Math.PI * i / 100))).ToArray();

        private static CaptureBuffer Buffer(float[] samples) =>
            new CaptureBuffer(new[] { samples }, new ChannelCaptureSettings[1], Interval, 0, 0, DateTime.Now);

        [Fact]
        public void A_mask_made_from_a_sine_passes_the_same_sine_and_fails_twice_the_amplitude()
        {
            Mask mask = MaskBuilder.FromWaveform("Sine", "A", Sine(1), Interval, 0, 2 * Interval, 0.1);

            Assert.True(mask.Test(Sine(1), Interval, 0));
            Assert.False(mask.Test(Sine(2), Interval, 0));
            Assert.Equal(1, mask.PassedBuffers);
            Assert.Equal(1, mask.FailedBuffers);
            Assert.Equal(50, mask.FailureRate, 6);
        }

        [Fact]
        public void The_masks_model_raises_the_mask_event_on_a_failing_buffer()
        {
            CaptureBuffer latest = Buffer(Sine(1));
            var model = new MasksModel(() => latest);
            model.OpenEditor();
            model.YTolerance = 0.1;
            Assert.True(model.Generate());
            model.ApplyAndClose();
            int failures = 0;
            model.MaskFailed += (s, e) => failures++;

            model.TestBuffer(Buffer(Sine(1)));
            model.TestBuffer(Buffer(Sine(2)));

            Assert.Single(model.Masks);
            Assert.Equal(1, failures);
        }

        [Fact]
        public void A_mask_file_round_trips()
        {
            Mask mask = MaskBuilder.FromWaveform("Round", "B", Sine(1), Interval, 0, 0, 0.2);
            string path = Path.Combine(Path.GetTempPath(), "garrario-mask-" + Guid.NewGuid().ToString("N") + MaskFile.Extension);

            MaskFile.Save(mask, path);
            Mask loaded = MaskFile.Load(path);

            Assert.Equal("Round", loaded.Name);
            Assert.Equal("B", loaded.ChannelName);
            Assert.Equal(mask.Points.Count, loaded.Points.Count);
            Assert.True(loaded.Passes(Sine(1), Interval, 0));
        }

        [Fact]
        public void An_empty_action_name_is_refused()
        {
            var model = new ActionsModel();
            ScopeAction action = model.Create();
            string before = action.Name;

            Assert.False(model.TryRename(action, "   "));
            Assert.False(model.TryRename(action, string.Empty));
            Assert.Equal(before, action.Name);
            Assert.True(model.TryRename(action, "On failure"));
            Assert.Equal("On failure", action.Name);
        }

        [Fact]
        public void An_action_on_mask_failure_saves_the_buffer_and_runs_external_code_only_while_allowed()
        {
            string folder = Path.Combine(Path.GetTempPath(), "garrario-actions-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var model = new ActionsModel();
            ScopeAction action = model.Create();
            action.EventType = ActionEventType.MaskFail;
            var save = (SaveBufferCallback)action.AddCallback(ActionCallbackType.Save);
            save.Location = Path.Combine(folder, "capture.csv");
            var run = (RunExternalCallback)action.AddCallback(ActionCallbackType.RunExternal);
            run.AppLocation = "/bin/sh";
            string marker = Path.Combine(folder, "ran.txt");
            run.Arguments = "-c \"echo ran > '" + marker + "'\"";

            model.Raise(ActionEventType.MaskFail, "Mask 1", Buffer(Sine(1)));
            run.LastProcess?.WaitForExit(5000);
            Assert.True(File.Exists(save.LastSavedPath));
            Assert.False(File.Exists(marker));

            model.AllowExternalCode = true;
            model.Raise(ActionEventType.MaskFail, "Mask 1", Buffer(Sine(1)));
            run.LastProcess?.WaitForExit(5000);
            Assert.True(File.Exists(marker));
        }

        [Fact]
        public void An_action_does_not_run_on_another_event()
        {
            var model = new ActionsModel();
            ScopeAction action = model.Create();
            action.EventType = ActionEventType.MeasurementLimit;

            Assert.Equal(0, model.Raise(ActionEventType.MaskFail, "Mask 1", null));
            Assert.Equal(1, model.Raise(ActionEventType.MeasurementLimit, "Frequency (A)", null));
        }
    }
}
