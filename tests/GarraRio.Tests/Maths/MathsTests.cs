/*
 * Checks maths channels, reference waveforms and the graph overlay that draws them. Formula tests
 * call MathsChannel.Compute and FormulaParser directly. The wizard tests first call BeginNew or
 * BeginEdit on a MathsModel and then build MathsChannelEditorViewModel. Its ViewModels list holds
 * the formula page at 0 and the details page at 1, with Next and Finish moving through them. Each
 * model uses a library file at a fresh temporary path, while the tests still expect its Loaded
 * list to hold channels such as -A. The two program-level tests start the whole program, pump its
 * loop until the graph shows the result, and shut down in finally.
 */
using System;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.ViewModels.MathsChannels.ValidatingTabs;
using Velbebex.ViewModels.ReferenceWaveforms;
using GarraRio.Tests.MainWindow;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Graph;
using Xunit;
using Bootstrap = Velbebex.ViewModels.Bootstrap;

namespace GarraRio.Tests.Maths
{
    public class MathsTests
    {
        /// <summary>
        /// 1000 samples at 100 per cycle, so ten cycles; the phase shifts B against A so the sum is
        /// not just a scaled A.
        /// </summary>
        private static double[] Sine(double amplitude, double phase) =>
            Enumerable.Range(0, 1000).Select(i => amplitude * Math.Sin(2 * Math.PI * i / 100 + phase)).ToArray();

        [Fact]
        public void A_plus_B_sums_sample_by_sample()
        {
            var a = Sine(1, 0);
            var b = Sine(0.5, 1);
            var channel = new MathsChannel { Formula = "A+B" };
            // Channels are passed in order, index 0 as A and index 1 as B; the sum must match to
            // 12 decimal places at every sample.
            var result = channel.Compute(new[] { a, b }, 1e-6);
            Assert.Equal(a.Length, result.Length);
            for (int i = 0; i < a.Length; i++) Assert.Equal(a[i] + b[i], result[i], 12);
        }

        /// <summary>
        /// A new temporary file name each time, so no library saved by another test is read.
        /// </summary>
        private static MathsModel NewModel() =>
            new MathsModel(new MathsLibrary(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt")));

        [Fact]
        public void A_plus_is_invalid_and_the_wizard_creates_nothing()
        {
            var model = NewModel();
            int before = model.Loaded.Count;
            model.BeginNew();
            var wizard = new MathsChannelEditorViewModel(model);
            var formula = (MathsChannelFormulaViewModel)wizard.ViewModels[0];
            // A trailing operator leaves the formula incomplete: it is invalid and Next is
            // disabled.
            formula.MathsFormulaEntryViewModel.Insert("A+");
            Assert.False(formula.MathsFormulaEntryViewModel.IsFormulaValid);
            Assert.False(wizard.NextCommand.CanExecute(null));
            // Cancelling must leave the loaded channels as they were.
            wizard.CancelCommand.Execute(null);
            Assert.Equal(before, model.Loaded.Count);
        }

        [Fact]
        public void The_wizard_adds_A_times_2_with_twice_the_range_and_shows_it()
        {
            var model = NewModel();
            model.BeginNew();
            var wizard = new MathsChannelEditorViewModel(model);
            ((MathsChannelFormulaViewModel)wizard.ViewModels[0]).MathsFormulaEntryViewModel.Insert("A*2");
            // Next moves to the details page, which proposes a range for the formula.
            wizard.NextCommand.Execute(null);
            var details = (MathsChannelDetailsViewModel)wizard.ViewModels[1];
            // A*2 must get twice A's range, expected here as ±10 to 9 places.
            Assert.Equal(10, details.MathsChannelRangeViewModel.RangeMax.Value, 9);
            Assert.Equal(-10, details.MathsChannelRangeViewModel.RangeMin.Value, 9);
            wizard.FinishCommand.Execute(null);
            var added = model.Loaded.Single(c => c.Formula == "A*2");
            // Finishing adds the channel and switches it on.
            Assert.True(added.Active);
        }

        [Fact]
        public void Editing_a_channel_keeps_its_name_valid_and_replaces_it()
        {
            var model = NewModel();
            var original = model.Loaded.First(c => c.Formula == "-A");
            // Editing starts from the existing -A channel, whose formula is cleared and replaced
            // with -B.
            model.BeginEdit(original);
            var wizard = new MathsChannelEditorViewModel(model);
            var formula = (MathsChannelFormulaViewModel)wizard.ViewModels[0];
            formula.MathsFormulaEntryViewModel.ClearFormulaCommand.Execute(null);
            formula.MathsFormulaEntryViewModel.Insert("-B");
            wizard.NextCommand.Execute(null);
            // The channel's own name is not treated as taken, so the details page still accepts
            // it.
            Assert.True(((MathsChannelDetailsViewModel)wizard.ViewModels[1]).IsChannelNameValid);
            wizard.FinishCommand.Execute(null);
            // The edited channel replaces the original: the old instance is gone and the name -A
            // now carries -B.
            Assert.DoesNotContain(original, model.Loaded);
            Assert.Equal("-B", model.Loaded.Single(c => c.Name == "-A").Formula);
        }

        [Fact]
        public void Functions_and_brackets_parse()
        {
            // abs, integral and sqrt are known functions and brackets may nest; an unknown
            // function or an unclosed bracket is refused.
            Assert.True(FormulaParser.IsValid("abs(A-B)*2"));
            Assert.True(FormulaParser.IsValid("integral(sqrt(A^2+(B/2)))"));
            Assert.False(FormulaParser.IsValid("foo(A)"));
            Assert.False(FormulaParser.IsValid("(A+B"));
        }

        [Fact]
        public void A_reference_of_A_keeps_its_samples_after_the_next_capture()
        {
            var references = new ReferenceWaveformsModel();
            var first = Sine(1, 0);
            references.SetSource("A", first, 1e-6, "V");
            // The reference keeps the samples it was created from; a later source for A must not
            // change them.
            var reference = references.Create("A");
            references.SetSource("A", Sine(2, 1), 1e-6, "V");
            Assert.Equal(first, reference.Samples);
        }

        [Fact]
        public void A_saved_reference_loads_back_equal()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".refwave");
            try
            {
                var model = new ReferenceWaveformsModel();
                // Every saved field gets a non-default value, so a field dropped by save or load
                // shows as a mismatch.
                var reference = new ReferenceWaveform("Ref A", Sine(1, 0.3), 2e-6, "V") { Scale = 2, Offset = 0.5, Delay = 1e-4, Colour = "#112233" };
                model.Add(reference);
                // Saved through the manage section, then removed so the model holds only what
                // LoadFrom reads back.
                new ReferenceWaveformManageSectionViewModel(model).SaveTo(path);
                model.Remove(reference);
                Assert.True(new ReferenceWaveformAddFromFileButtonViewModel(model).LoadFrom(path));
                var loaded = model.References.Single();
                Assert.Equal(reference.Name, loaded.Name);
                Assert.Equal(reference.Samples, loaded.Samples);
                Assert.Equal(reference.SampleInterval, loaded.SampleInterval);
                Assert.Equal(reference.Scale, loaded.Scale);
                Assert.Equal(reference.Offset, loaded.Offset);
                Assert.Equal(reference.Delay, loaded.Delay);
                Assert.Equal(reference.Colour, loaded.Colour);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 1000 samples at one level on a single enabled channel with a 5 V range, so the level
        /// falls on a fixed row.
        /// </summary>
        private static CaptureBuffer Capture(double level) =>
            new CaptureBuffer(new[] { Enumerable.Repeat((float)level, 1000).ToArray() },
                new[] { new ChannelCaptureSettings { Enabled = true, RangeVolts = 5 } }, 1e-6, 0, 0, DateTime.Now);

        [Fact]
        public void The_graph_draws_an_active_maths_channel_and_persistence_accumulates_then_decays()
        {
            var maths = NewModel();
            // With these settings the test expects a pixel not hit again to fall to 0 after two
            // renders.
            var persistence = new PersistenceModel { Enabled = true, DecayTicks = 2, Saturation = 100, DecayedIntensity = 0, LineDrawing = "Points" };
            var renderer = new GraphRenderer();
            // The overlay's Draw is added to the renderer, so each Render call draws the maths
            // channels and feeds persistence.
            renderer.Overlays.Add(new MathsGraphOverlay(maths, new ReferenceWaveformsModel(), persistence, new WaveformOverlayModel(), null).Draw);
            var minusA = maths.Loaded.Single(c => c.Formula == "-A");
            minusA.Active = true;

            // A at +2.5 V: -A is drawn in its blue a quarter of the height below the middle.
            var image = renderer.Render(Capture(2.5), 100, 81, null, InstrumentKind.Scope, 1e-4);
            // Row 60 is −2.5 V: 81 rows over 10 V give 8 rows per volt from the middle row 40, so
            // 40 + 2.5 × 8 = 60. The low byte must exceed 0xC0 and the top byte stay below 0x80;
            // the hex value is the failure message.
            uint rgb = image.RgbAt(50, 60);
            Assert.True((rgb & 0xFF) > 0xC0 && (rgb >> 16) < 0x80, rgb.ToString("X6"));

            int y = 20; // +2.5 V of ±5 V on 81 rows
            // The same arithmetic gives 40 − 2.5 × 8 = 20 for +2.5 V; one render must leave some
            // intensity there and a second must add to it.
            double once = persistence.Intensity[50, y];
            renderer.Render(Capture(2.5), 100, 81, null, InstrumentKind.Scope, 1e-4);
            Assert.True(persistence.Intensity[50, y] > once && once > 0);
            // Two renders at −2.5 V leave row 20 unhit, after which its intensity must be back to
            // 0.
            renderer.Render(Capture(-2.5), 100, 81, null, InstrumentKind.Scope, 1e-4);
            renderer.Render(Capture(-2.5), 100, 81, null, InstrumentKind.Scope, 1e-4);
            Assert.Equal(0, persistence.Intensity[50, y]);
        }

        [Fact]
        public void Ticking_A_plus_B_while_capture_is_stopped_draws_it()
        {
            // Starts the wired program; the session and maths model below are the ones its graph
            // uses.
            MainWindowRun.StartProgram();
            var session = VelbebexIoC.Default.Resolve<CaptureSession>();
            var maths = VelbebexIoC.Default.Resolve<MathsModel>();
            var sum = maths.Loaded.Single(c => c.Name == "A+B");
            // Stopping and then capturing once gives exactly one buffer while capture is stopped,
            // the case under test.
            session.Engine.Stop();
            session.Engine.CaptureOnce();
            var graph = new GraphViewModel(session) { Size = new Size(200, 100) };
            try
            {
                // Pumps the loop up to 150 times at 20 ms, about 3 s, until the graph has a first
                // image.
                for (int i = 0; i < 150 && graph.Image == null; i++)
                {
                    MainWindowRun.Pump();
                    System.Threading.Thread.Sleep(20);
                }

                // Ticks the box through its view model, as the panel does, with no new capture
                // arriving.
                new MathLibraryChannelViewModel(maths, sum, null).Active = true; // its tick box in the maths panel
                // Scans all 200 × 100 pixels for the exact RGB value the test takes as the sum's
                // trace.
                bool HasSum() => Enumerable.Range(0, 200).SelectMany(x => Enumerable.Range(0, 100).Select(y => ((RgbaImage)graph.Image).RgbAt(x, y))).Contains(0xFF0000u);
                // Polls for up to 250 × 20 ms, about 5 s, because the redraw happens on the pumped
                // loop.
                for (int i = 0; i < 250 && !HasSum(); i++)
                {
                    MainWindowRun.Pump();
                    System.Threading.Thread.Sleep(20);
                }

                Assert.True(HasSum());
            }
            finally
            {
                // Switched off again because the maths model is shared through the container.
                sum.Active = false;
                graph.Dispose();
                Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void The_library_persists_between_runs()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            try
            {
                var model = new MathsModel(new MathsLibrary(path));
                model.SaveToLibrary(new MathsChannel { Name = "Sum", Formula = "A+B", Scale = 2 });
                // A second model on the same path must read back what the first saved, formula and
                // scale included.
                var again = new MathsModel(new MathsLibrary(path));
                var saved = again.Library.Single();
                Assert.Equal("A+B", saved.Formula);
                Assert.Equal(2, saved.Scale);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
