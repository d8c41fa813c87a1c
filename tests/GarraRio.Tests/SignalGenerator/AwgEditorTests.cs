/*
 * Checks the arbitrary waveform editor model on its own, with no settings object. It goes through
 * the standard generator, the flip history, the bit-stream boxes and an export and import round
 * trip. Each test reads the Samples buffer directly, so every expectation is worked out from the
 * sample count passed to the constructor.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.ViewModels.Awg.OptionsPanel.BitStream;
using Velbebex.ViewModels.Awg.Toolbar;
using Xunit;

namespace GarraRio.Tests.SignalGenerator
{
    public class AwgEditorTests
    {
        [Fact]
        public void A_standard_square_of_3_cycles_at_25_percent_duty_has_3_high_runs_of_a_quarter_period()
        {
            var awg = new AwgEditorModel(null, 1200) { Shape = DemoWaveType.Square, Minimum = -1, Maximum = 1, Cycles = 3, DutyCycle = 25 };

            awg.GenerateStandard();

            var runs = new List<int>();
            int run = 0;
            foreach (var v in awg.Samples)
            {
                // Counts runs of samples exactly at Maximum. A run ends at the first other value,
                // and a run still open at the end is added after the loop.
                if (v == awg.Maximum) run++;
                else if (run > 0) { runs.Add(run); run = 0; }
            }

            if (run > 0) runs.Add(run);
            Assert.Equal(3, runs.Count);
            // 1200 samples over 3 cycles gives 400 per period, and a 25 % duty gives 100 high
            // samples in each run.
            Assert.All(runs, r => Assert.Equal(1200 / 3 / 4, r));
        }

        [Fact]
        public void Flip_undo_and_redo_give_the_expected_buffers()
        {
            var awg = new AwgEditorModel(null, 10);
            awg.Replace(new[] { 0.0, 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9 });
            var original = awg.Samples.ToArray();

            awg.FlipHorizontal();
            var flipped = awg.Samples.ToArray();
            awg.Undo();
            var undone = awg.Samples.ToArray();
            awg.Redo();

            // A horizontal flip reverses sample order. Undo and redo must each restore their
            // buffer exactly.
            Assert.Equal(Enumerable.Reverse(original), flipped);
            Assert.Equal(original, undone);
            Assert.Equal(flipped, awg.Samples.ToArray());
        }

        [Fact]
        public void A_hex_bit_stream_a5_gives_10100101_at_the_logic_levels()
        {
            var awg = new AwgEditorModel(null, 800) { LogicHigh = 3.3, LogicLow = 0 };
            var binary = new AwgBinaryBitStreamViewModel(awg);

            // Setting the hex box is the only input. Hex A5 is the bits 1010 0101, and the binary
            // view model must follow the same model.
            new AwgHexBitStreamViewModel(awg).AwgBitStreamValue = "A5";

            // 100 samples a bit: read the middle of each bit. The binary box shows the same stream.
            var bits = Enumerable.Range(0, 8).Select(b => awg.Samples[b * 100 + 50] == 3.3 ? '1' : awg.Samples[b * 100 + 50] == 0 ? '0' : '?');
            Assert.Equal("10100101", string.Concat(bits));
            Assert.Equal("10100101", binary.AwgBitStreamValue);
        }

        [Fact]
        public void An_export_followed_by_an_import_gives_the_same_samples()
        {
            var awg = new AwgEditorModel(null, 256) { Shape = DemoWaveType.Sine, Minimum = -0.7, Maximum = 1.3, Cycles = 2 };
            awg.GenerateStandard();
            var exported = awg.Samples.ToArray();
            // GetTempFileName creates an empty file. The finally block removes it whether or not
            // the round trip passes.
            string path = Path.GetTempFileName();
            try
            {
                new AwgExportViewModel(awg).Export.Execute(path);
                // Clearing first means equal samples can only have come from the file.
                awg.Clear();
                new AwgImportViewModel(awg).Import.Execute(path);

                Assert.Equal(exported, awg.Samples.ToArray());
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
