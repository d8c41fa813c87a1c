/*
 * Exercises the editor's modes through the graph, panel and toolbar view models its views bind to.
 * Mouse positions and commands are fed in as the views would send them. A 101 by 81 graph maps
 * pixel x straight to one of the 101 samples, and 80 pixel rows span the voltage range from top to
 * bottom. Each test builds its own editor, so no state is shared between them.
 */
using System;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.Stubs.DemoDevice;
using Velbebex.ViewModels.Awg;
using Velbebex.ViewModels.Awg.OptionsPanel;
using Velbebex.ViewModels.Awg.OptionsPanel.Edit;
using Velbebex.ViewModels.Awg.Toolbar;
using Xunit;

namespace GarraRio.Tests.SignalGenerator
{
    /// <summary>The AWG editor's modes through the view models its views bind.</summary>
    public class AwgModesTests
    {
        /// <summary>Presses at the first point, drags through the others and releases, as the graph view reports the mouse.</summary>
        private static void Drag(AwgGraphViewModel graph, params (int X, int Y)[] points)
        {
            // The first point is set before the button goes down, so the press lands there. Each
            // later point is a move with the button held, and Drag needs at least one point.
            graph.MousePosition = new Point(points[0].X, points[0].Y);
            graph.MouseLeftButtonDown.Execute(null);
            foreach (var p in points.Skip(1)) graph.MousePosition = new Point(p.X, p.Y);
            graph.MouseLeftButtonUp.Execute(null);
        }

        [Fact]
        public void A_free_hand_stroke_draws_and_is_undone_in_one_step()
        {
            var awg = new AwgEditorModel(null, 101) { Mode = AwgInteractionMode.Draw };
            // The editor's starting samples are kept to compare against after undo.
            var sine = awg.Samples.ToArray();
            var graph = new AwgGraphViewModel(awg, new AwgZoomToolState()) { Size = new Size(101, 81) };

            // y = 0 is the top (+MaxVolts), y = 80 the bottom.
            Drag(graph, (10, 0), (30, 0), (50, 80));

            // Sample 20 lies on the flat part of the stroke at y = 0 between x 10 and 30, so it
            // sits at MaxVolts. Sample 50 is the stroke's end at y = 80, the bottom.
            Assert.Equal(awg.MaxVolts, awg.Samples[20], 6);
            Assert.Equal(-awg.MaxVolts, awg.Samples[50], 6);
            awg.Undo();
            Assert.Equal(sine, awg.Samples.ToArray());
            // CanUndo is false after one undo, which shows the whole stroke was a single history
            // entry.
            Assert.False(awg.CanUndo);
        }

        [Fact]
        public void An_area_selected_on_the_graph_zooms_to_it_and_reset_zooms_out()
        {
            var awg = new AwgEditorModel(null, 101) { ZoomOverviewShowing = true };
            var graph = new AwgGraphViewModel(awg, new AwgZoomToolState()) { Size = new Size(101, 81) };

            // On a 101-pixel graph, pixels 0 to 100 span the waveform, so a drag from x 25 to 75
            // selects the fraction 0.25 to 0.75.
            Drag(graph, (25, 40), (75, 40));

            Assert.Equal(0.25, awg.ZoomStart, 6);
            Assert.Equal(0.75, awg.ZoomEnd, 6);
            awg.ResetZoom();
            // Only the width is checked: a full view spans 1.
            Assert.Equal(1, awg.ZoomEnd - awg.ZoomStart, 6);
        }

        [Fact]
        public void The_whole_trace_of_channel_a_is_imported_resampled_to_the_awg_length()
        {
            var session = new CaptureSession(new DemoDeviceDriver());
            // 2001 samples from -1 to 1 in steps of 0.001. Resampled to 101 points, the first,
            // middle and last samples should be -1, 0 and 1.
            var ramp = Enumerable.Range(0, 2001).Select(i => i / 1000f - 1).ToArray();
            session.Buffers.Add(new CaptureBuffer(new[] { ramp }, new[] { new ChannelCaptureSettings { Enabled = true } }, 1e-6, 0, 0, DateTime.Now));
            var awg = new AwgEditorModel(null, 101);
            var panel = new AwgFromChannelOptionsPanelViewModel(awg, session);

            panel.AwgImportWholeTraceViewModel.ImportWholeTrace.Execute(null);

            Assert.Equal(101, awg.Samples.Count);
            Assert.Equal(-1, awg.Samples[0], 5);
            Assert.Equal(0, awg.Samples[50], 5);
            Assert.Equal(1, awg.Samples[100], 5);
            // ImportedSamples counts the source samples, not the 101 resampled ones.
            Assert.Equal(2001, panel.Import.ImportedSamples);
        }

        [Fact]
        public void The_scale_field_goes_back_to_100_percent_when_its_scaling_is_undone()
        {
            var awg = new AwgEditorModel(null, 101);
            var sine = awg.Samples.ToArray();
            var scale = new AwgScaleViewModel(awg);

            scale.ScaleUp.Execute(null);
            // One ScaleUp step adds 10 %.
            Assert.Equal(110, scale.CurrentValue.Value, 3);
            awg.Undo();
            Assert.Equal(100, scale.CurrentValue.Value, 3);
            scale.ScaleUp.Execute(null);

            // Undo put the field back to 100 %, so the next step scales the starting samples by
            // 1.1, not 1.21.
            Assert.Equal(sine[25] * 1.1, awg.Samples[25], 6);
        }
    }
}
