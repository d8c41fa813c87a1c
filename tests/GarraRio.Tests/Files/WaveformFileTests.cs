/*
 * Checks the waveform file format and the tools built on it. Buffers have one enabled channel of
 * 50 sine samples and a second channel with no samples. They are saved into a temp folder, with
 * settings also redirected there. A round trip checks that samples, channel settings, timing,
 * digital data, settings, multi-line notes and vehicle details all come back unchanged, and that
 * the first buffer can be loaded on its own. Batch convert writes a CSV next to its input and
 * fails on a missing file. Buffer range text is one-based and parses to zero-based indices.
 */
using System;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Files;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.Helpers.Files;
using Xunit;

namespace GarraRio.Tests.Files
{
    public class WaveformFileTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "GarraRioFilesTests_" + Guid.NewGuid().ToString("N"));

        public WaveformFileTests()
        {
            Directory.CreateDirectory(_folder);
            SettingsFolder.Path = Path.Combine(_folder, "settings");
        }

        public void Dispose()
        {
            SettingsFolder.Path = null;
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// The second channel has null samples and default settings, so the round trip also covers
        /// a channel with no data. The sample interval is 1e-6 and the trigger index is 10.
        /// </summary>
        private static CaptureBuffer Buffer(float offset) =>
            new CaptureBuffer(
                new[] { Enumerable.Range(0, 50).Select(i => (float)Math.Sin(i / 5.0) + offset).ToArray(), null },
                new[] { new ChannelCaptureSettings { Enabled = true, RangeVolts = 2, ProbeScale = 10, Unit = "V" }, new ChannelCaptureSettings() },
                1e-6, 10, 0.5, new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc));

        [Fact]
        public void TwoSavedBuffersOpenWithTheSameSamplesAndSettings()
        {
            var file = new WaveformFile { Notes = "line one\nline two" };
            file.Settings["TimePerDivision"] = "0.001";
            file.Buffers.Add(Buffer(0));
            file.Buffers.Add(Buffer(1.25f));
            // i × 1311 reaches 49 × 1311 = 64239, which stays inside the ushort range while using
            // most of its 16 bits.
            file.Buffers[0].Digital = Enumerable.Range(0, 50).Select(i => (ushort)(i * 1311)).ToArray();
            file.VehicleDetails[VehicleDetailsFields.Make] = "Ford";
            var path = Path.Combine(_folder, "two.grdata");

            WaveformFileFormat.Save(path, file);
            var loaded = WaveformFileFormat.Load(path);

            Assert.Equal(2, loaded.Buffers.Count);
            for (int b = 0; b < 2; b++)
            {
                // The float arrays must match exactly, so samples must survive saving and loading
                // without loss.
                Assert.Equal(file.Buffers[b].Samples[0], loaded.Buffers[b].Samples[0]);
                Assert.Null(loaded.Buffers[b].Samples[1]);
                Assert.Equal(2, loaded.Buffers[b].Channels[0].RangeVolts);
                Assert.Equal(10, loaded.Buffers[b].Channels[0].ProbeScale);
                Assert.Equal(1e-6, loaded.Buffers[b].SampleInterval);
                Assert.Equal(10, loaded.Buffers[b].TriggerIndex);
                Assert.Equal(file.Buffers[b].Digital, loaded.Buffers[b].Digital);
            }

            // Loading only the first buffer must give the same samples as a full load.
            Assert.Equal(file.Buffers[0].Samples[0], WaveformFileFormat.LoadFirstBuffer(path).Samples[0]);
            Assert.Equal("0.001", loaded.Settings["TimePerDivision"]);
            Assert.Equal("line one\nline two", loaded.Notes);
            Assert.Equal("Ford", loaded.VehicleDetails[VehicleDetailsFields.Make]);
        }

        [Fact]
        public void BatchConvertWritesACsvOfTheSamplesAndFailsOnAMissingInput()
        {
            var file = new WaveformFile();
            file.Buffers.Add(Buffer(0));
            var input = Path.Combine(_folder, "in.grdata");
            WaveformFileFormat.Save(input, file);

            Assert.True(BatchConverter.Run(new[] { "BatchConvert", input, "csv" }));

            var lines = File.ReadAllLines(Path.Combine(_folder, "in.csv"));
            // 50 samples plus one header row give 51 lines.
            Assert.Equal(51, lines.Length);
            Assert.StartsWith("Time (s),Channel A (V)", lines[0]);
            // A missing input makes Run return false rather than throw.
            Assert.False(BatchConverter.Run(new[] { "BatchConvert", Path.Combine(_folder, "missing.grdata"), "csv" }));
        }

        [Fact]
        public void CustomRangesNameTheirBuffers()
        {
            // With 5 buffers, "1-3, 5" gives 0, 1, 2 and 4: inclusive one-based ranges become
            // zero-based indices.
            Assert.Equal(new[] { 0, 1, 2, 4 }, BufferRanges.Parse("1-3, 5", 5));
            // A range that goes past the buffer count (7 with only 5 buffers) makes the whole
            // parse return null.
            Assert.Null(BufferRanges.Parse("2-7", 5));
            // A count of 3 gives one output path for each buffer.
            Assert.Equal(3, FilesModel.OutputPaths(Path.Combine(_folder, "x"), GarraRioFileType.Csv, 3).Count);
        }
    }
}
