using System;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.ViewModels.MathsChannels.FormulaEditor;
using Xunit;

namespace GarraRio.Tests.Maths
{
    public class MathsTests
    {
        private static double[] Sine(double amplitude, double phase) =>
            Enumerable.Range(0, 1000).Select(i => amplitude * Math.Sin(2 * Math.PI * i / 100 + phase)).ToArray();

        [Fact]
        public void A_plus_B_sums_sample_by_sample()
        {
            var a = Sine(1, 0);
            var b = Sine(0.5, 1);
            var channel = new MathsChannel { Formula = "A+B" };
            var result = channel.Compute(new[] { a, b }, 1e-6);
            Assert.Equal(a.Length, result.Length);
            for (int i = 0; i < a.Length; i++) Assert.Equal(a[i] + b[i], result[i], 12);
        }

        [Fact]
        public void A_plus_is_invalid_and_creates_nothing()
        {
            var model = new MathsModel(new MathsLibrary(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt")));
            int before = model.Loaded.Count;
            model.BeginNew();
            var entry = new MathsFormulaEntryViewModel(model) { Formula = "A+" };
            Assert.False(entry.IsFormulaValid);
            Assert.False(model.CommitEditing());
            Assert.Equal(before, model.Loaded.Count);
        }

        [Fact]
        public void A_times_2_doubles_the_range_guess()
        {
            var channel = new MathsChannel { Formula = "A*2" };
            var range = channel.EffectiveRange(i => (-5, 5));
            Assert.Equal(-10, range.Min, 9);
            Assert.Equal(10, range.Max, 9);
        }

        [Fact]
        public void Functions_and_brackets_parse()
        {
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
                var reference = new ReferenceWaveform("Ref A", Sine(1, 0.3), 2e-6, "V") { Scale = 2, Offset = 0.5, Delay = 1e-4, Colour = "#112233" };
                reference.Save(path);
                var loaded = ReferenceWaveform.Load(path);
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

        [Fact]
        public void Persistence_accumulates_two_captures_and_decays_after_its_ticks()
        {
            var persistence = new PersistenceModel { DecayTicks = 2, Saturation = 100, DecayedIntensity = 0, LineDrawing = "Points" };
            var flat = Enumerable.Repeat(0.5, 10).ToArray();
            persistence.Accumulate(flat, 10, 11);
            double once = persistence.Intensity[3, 5];
            persistence.Accumulate(flat, 10, 11);
            Assert.True(persistence.Intensity[3, 5] > once);

            var other = Enumerable.Repeat(0.0, 10).ToArray();
            persistence.Accumulate(other, 10, 11);
            persistence.Accumulate(other, 10, 11);
            Assert.Equal(0, persistence.Intensity[3, 5]);
        }

        [Fact]
        public void The_library_persists_between_runs()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            try
            {
                var model = new MathsModel(new MathsLibrary(path));
                model.SaveToLibrary(new MathsChannel { Name = "Sum", Formula = "A+B", Scale = 2 });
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
