/*
 * Holds the arbitrary waveform buffer in volts together with the settings that shapes, bit streams
 * and zoom are built from. Every edit builds a new array and hands it to Replace. Replace pushes
 * the old array for undo, clears redo and raises Changed. Property setters only store a value and
 * raise Changed, so new shape settings reach the buffer only when GenerateStandard runs. Most
 * edits clamp values to ±MaxVolts, which comes from the generator's capabilities when settings are
 * given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.SignalGenerator
{
    /// <summary>
    /// The arbitrary waveform editor's buffer (samples in volts) and the operations on it:
    /// standard shapes over N cycles with a duty cycle, drawing, import from a channel, bit
    /// streams, edits (number of samples, scale, offset, normalise, flips), undo/redo/clear,
    /// CSV import/export, zoom, and Apply to the generator.
    /// </summary>
    public sealed class AwgEditorModel
    {
        public const int MinSamples = 10;

        /// <summary>
        /// Both stacks hold whole sample arrays; since every edit makes a new array, an array
        /// stored here is never altered afterwards.
        /// </summary>
        private readonly Stack<double[]> _undo = new Stack<double[]>();
        private readonly Stack<double[]> _redo = new Stack<double[]>();
        private double[] _samples;
        private AwgInteractionMode _mode = AwgInteractionMode.Standard;
        private DemoWaveType _shape = DemoWaveType.Sine;
        private AwgDrawType _drawType = AwgDrawType.Free;
        private int _cycles = 1;
        private double _dutyCycle = 50;
        private double _min = -1;
        private double _max = 1;
        private double _logicHigh = 1;
        private double _logicLow;
        private string _bitStream = string.Empty;
        private bool _bitStreamHex;
        private double _zoomStart;
        private double _zoomEnd = 1;
        private bool _zoomOverviewShowing;

        public AwgEditorModel(SignalGeneratorSettings settings = null, int samples = 1024)
        {
            Settings = settings;
            // The buffer is at least MinSamples long; the constructor does not check MaxSamples.
            _samples = new double[Math.Max(MinSamples, samples)];
            // The editor opens on its selected standard shape, with nothing to undo.
            GenerateStandard();
            // GenerateStandard pushed the zero-filled initial buffer for undo; clearing it leaves
            // nothing to undo.
            _undo.Clear();
        }

        public event EventHandler Changed;

        /// <summary>Raised when something asks for the editor to be shown (the generator's "Custom").</summary>
        public event EventHandler OpenRequested;

        public SignalGeneratorSettings Settings { get; }

        public IReadOnlyList<double> Samples => _samples;

        /// <summary>
        /// With null settings the lifted comparison is false, so 32768 applies, as it does for a
        /// non-positive capacity.
        /// </summary>
        public int MaxSamples => Settings?.Capabilities.ArbitraryBufferSamples > 0 ? Settings.Capabilities.ArbitraryBufferSamples : 32768;

        /// <summary>Largest absolute value the output can reach (half the peak-to-peak range).</summary>
        public double MaxVolts => Settings != null ? Settings.Capabilities.MaxPeakToPeakVolts / 2 + Settings.Capabilities.MaxOffsetVolts : 4;

        public bool CanUndo => _undo.Count > 0;

        public bool CanRedo => _redo.Count > 0;

        public AwgInteractionMode Mode { get => _mode; set => Set(ref _mode, value); }

        public DemoWaveType Shape { get => _shape; set => Set(ref _shape, value); }

        public AwgDrawType DrawType { get => _drawType; set => Set(ref _drawType, value); }

        /// <summary>
        /// Cycles is clamped to 1..1000; like the other setters, it raises Changed only when the
        /// clamped value differs.
        /// </summary>
        public int Cycles { get => _cycles; set => Set(ref _cycles, Math.Max(1, Math.Min(1000, value))); }

        /// <summary>Duty cycle in percent (1 to 99).</summary>
        public double DutyCycle { get => _dutyCycle; set => Set(ref _dutyCycle, Math.Max(1, Math.Min(99, value))); }

        /// <summary>
        /// Limits are clamped to ±MaxVolts, but nothing keeps Minimum below Maximum; swapped limits
        /// turn the generated shape upside down.
        /// </summary>
        public double Minimum { get => _min; set => Set(ref _min, Clamp(value)); }

        public double Maximum { get => _max; set => Set(ref _max, Clamp(value)); }

        public double LogicHigh { get => _logicHigh; set => Set(ref _logicHigh, Clamp(value)); }

        public double LogicLow { get => _logicLow; set => Set(ref _logicLow, Clamp(value)); }

        public string BitStream => _bitStream;

        public bool BitStreamIsHex => _bitStreamHex;

        public double ZoomStart => _zoomStart;

        public double ZoomEnd => _zoomEnd;

        public bool ZoomOverviewShowing { get => _zoomOverviewShowing; set => Set(ref _zoomOverviewShowing, value); }

        public void RequestOpen() => OpenRequested?.Invoke(this, EventArgs.Empty);

        /// <summary>Fills the buffer with the standard shape between min and max over the cycles.</summary>
        public void GenerateStandard()
        {
            var s = new double[_samples.Length];
            int n = s.Length;
            double duty = _dutyCycle / 100.0;
            for (int i = 0; i < n; i++)
            {
                // With 1000 samples and 2 cycles, sample 750 gives pos 1.5 and phase 0.5, halfway
                // through the second cycle.
                double pos = (double)i * _cycles / n;
                double phase = pos - Math.Floor(pos);
                double u; // 0..1
                switch (_shape)
                {
                    case DemoWaveType.Square:
                        u = phase < duty ? 1 : 0;
                        break;
                    case DemoWaveType.Triangle:
                        // The triangle rises over the duty fraction of the cycle and falls over
                        // the rest: with a 25 % duty cycle it peaks at phase 0.25.
                        u = phase < duty ? phase / duty : 1 - (phase - duty) / (1 - duty);
                        break;
                    case DemoWaveType.RampUp:
                        u = phase;
                        break;
                    case DemoWaveType.RampDown:
                        u = 1 - phase;
                        break;
                    case DemoWaveType.DcVoltage:
                        u = 1;
                        break;
                    case DemoWaveType.HalfSine:
                        // Half sine is one positive half-wave across the duty part, then zero.
                        u = phase < duty ? Math.Sin(Math.PI * phase / duty) : 0;
                        break;
                    case DemoWaveType.Sinc:
                    {
                        // Sinc is centred mid-cycle and spans ±10π over one cycle.
                        double x = (phase - 0.5) * 20 * Math.PI;
                        u = ((Math.Abs(x) < 1e-12 ? 1 : Math.Sin(x) / x) + 0.2172) / 1.2172;
                        break;
                    }
                    case DemoWaveType.Gaussian:
                    {
                        // The Gaussian peaks mid-cycle, with x spanning −4..4, so the cycle's
                        // edges are near 0.
                        double x = (phase - 0.5) * 8;
                        u = Math.Exp(-x * x);
                        break;
                    }
                    case DemoWaveType.WhiteNoise:
                        u = Noise.NextDouble();
                        break;
                    default:
                        u = (Math.Sin(2 * Math.PI * phase) + 1) / 2;
                        break;
                }

                // Each unit value is scaled into Minimum..Maximum: with limits −1 and 1, 0.75
                // becomes 0.5.
                s[i] = _min + (_max - _min) * u;
            }

            Replace(s);
        }

        /// <summary>
        /// The fixed seed repeats the same noise sequence each time the program starts, and
        /// successive generations continue that sequence.
        /// </summary>
        private static readonly Random Noise = new Random(1);

        /// <summary>Sets one sample from a position 0..1 along the buffer (free drawing).</summary>
        public void DrawPoint(double x, double value, bool recordUndo = true)
        {
            int i = IndexOf(x);
            // Cloning leaves the array held for undo unchanged; with recordUndo false the buffer
            // is swapped without an undo entry, for the later points of a stroke.
            var s = (double[])_samples.Clone();
            s[i] = Clamp(value);
            if (recordUndo) Replace(s); else { _samples = s; Raise(); }
        }

        /// <summary>Draws a straight line between two positions 0..1 of the buffer (recordUndo false: part of a stroke already recorded).</summary>
        public void DrawLine(double x0, double v0, double x1, double v1, bool recordUndo = true)
        {
            int i0 = IndexOf(x0), i1 = IndexOf(x1);
            var s = (double[])_samples.Clone();
            // When both ends hit the same index, only that sample is set, to the end value.
            if (i0 == i1) { s[i0] = Clamp(v1); }
            else
            {
                int step = i1 > i0 ? 1 : -1;
                for (int i = i0; i != i1 + step; i += step)
                {
                    // Both ends are included: index 2 at 0 V to index 6 at 1 V gives 0, 0.25, 0.5,
                    // 0.75 and 1 V.
                    double t = (double)(i - i0) / (i1 - i0);
                    s[i] = Clamp(v0 + (v1 - v0) * t);
                }
            }

            if (recordUndo) Replace(s); else { _samples = s; Raise(); }
        }

        /// <summary>Imports a channel's samples (optionally between two indices), resampled to the buffer length.</summary>
        public void ImportFromChannel(IReadOnlyList<float> channel, int start = 0, int end = -1)
        {
            if (channel == null || channel.Count == 0) return;
            if (end < 0 || end > channel.Count) end = channel.Count;
            // End is clamped to the channel length and start to end − 1, so at least one sample is
            // read even when start lies past the end.
            start = Math.Max(0, Math.Min(start, end - 1));
            var part = new double[end - start];
            for (int i = 0; i < part.Length; i++) part[i] = Clamp(channel[start + i]);
            LastImportedSamples = part.Length;
            // The read part is resampled to the current buffer length.
            Replace(Resample(part, _samples.Length));
        }

        /// <summary>Number of samples the last channel import read.</summary>
        public int LastImportedSamples { get; private set; }

        /// <summary>Parses a bit stream ("1010…" or hex "A5…"); null when it is not valid.</summary>
        public static bool[] ParseBits(string text, bool hex)
        {
            var bits = new List<bool>();
            foreach (char c in (text ?? string.Empty).Where(c => !char.IsWhiteSpace(c)))
            {
                if (hex)
                {
                    int v = Uri.IsHexDigit(c) ? Convert.ToInt32(c.ToString(), 16) : -1;
                    if (v < 0) return null;
                    // Each hex digit gives four bits, MSB first: 'A' gives 1, 0, 1, 0.
                    for (int b = 3; b >= 0; b--) bits.Add(((v >> b) & 1) == 1);
                }
                else
                {
                    if (c != '0' && c != '1') return null;
                    bits.Add(c == '1');
                }
            }

            // Whitespace is ignored; null or empty text gives an empty array, not null.
            return bits.ToArray();
        }

        /// <summary>Sets the bit stream and fills the buffer with it, each bit an equal run at the logic levels.</summary>
        public bool SetBitStream(string text, bool hex)
        {
            var bits = ParseBits(text, hex);
            if (bits == null) return false;
            _bitStream = text ?? string.Empty;
            _bitStreamHex = hex;
            // An empty stream is still stored and raises Changed, but leaves the buffer as it is.
            if (bits.Length == 0) { Raise(); return true; }
            var s = new double[_samples.Length];
            for (int i = 0; i < s.Length; i++)
            {
                // Sample i takes bit i·bits/samples, with long arithmetic against overflow: 8 bits
                // over 1024 samples give 128 samples per bit.
                s[i] = bits[Math.Min(bits.Length - 1, (int)((long)i * bits.Length / s.Length))] ? _logicHigh : _logicLow;
            }

            Replace(s);
            return true;
        }

        public void SetNumberOfSamples(int count)
        {
            // The count is clamped to MinSamples..MaxSamples, and an unchanged length adds no undo
            // entry.
            count = Math.Max(MinSamples, Math.Min(MaxSamples, count));
            if (count == _samples.Length) return;
            Replace(Resample(_samples, count));
        }

        public void Scale(double factor) => Replace(_samples.Select(v => Clamp(v * factor)).ToArray());

        public void AddOffset(double offset) => Replace(_samples.Select(v => Clamp(v + offset)).ToArray());

        /// <summary>Stretches the samples to fill -1..1 V (the output's full amplitude range).</summary>
        public void Normalise()
        {
            double lo = _samples.Min(), hi = _samples.Max();
            // A flat buffer is left alone; otherwise the lowest value maps to −1 and the highest
            // to +1, without clamping.
            if (hi - lo < 1e-15) return;
            Replace(_samples.Select(v => -1 + 2 * (v - lo) / (hi - lo)).ToArray());
        }

        /// <summary>Mirrors the samples about their mid level.</summary>
        public void FlipVertical()
        {
            double mid = (_samples.Min() + _samples.Max()) / 2;
            // 2·mid − v stays within the buffer's lowest..highest range, so no clamping is needed.
            Replace(_samples.Select(v => 2 * mid - v).ToArray());
        }

        public void FlipHorizontal() => Replace(Enumerable.Reverse(_samples).ToArray());

        public void Clear() => Replace(new double[_samples.Length]);

        public void Undo()
        {
            if (_undo.Count == 0) return;
            // Undo saves the current buffer for redo before restoring the older one, and Redo does
            // the reverse.
            _redo.Push(_samples);
            _samples = _undo.Pop();
            Raise();
        }

        public void Redo()
        {
            if (_redo.Count == 0) return;
            _undo.Push(_samples);
            _samples = _redo.Pop();
            Raise();
        }

        /// <summary>Replaces the buffer (undoable).</summary>
        public void Replace(double[] samples)
        {
            _undo.Push(_samples);
            // A new edit discards anything that could be redone.
            _redo.Clear();
            _samples = samples;
            Raise();
        }

        /// <summary>Writes the samples as CSV, one value a line.</summary>
        public void Export(TextWriter writer)
        {
            // Round-trip format with the invariant culture writes values that read back exactly,
            // with a decimal point whatever the locale.
            foreach (var v in _samples) writer.WriteLine(v.ToString("R", CultureInfo.InvariantCulture));
        }

        public void Export(string path)
        {
            // The file is written as UTF-8 without a byte-order mark and replaced if it exists.
            using (var w = new StreamWriter(path, false, new UTF8Encoding(false))) Export(w);
        }

        /// <summary>Reads CSV samples (the last numeric field of each line); false when none.</summary>
        public bool Import(TextReader reader)
        {
            var list = new List<double>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Takes the last non-empty field split on comma, semicolon or tab, so "0.001;1.5"
                // gives 1.5; lines that do not parse, such as headers, are skipped.
                var field = line.Split(',', ';', '\t').Select(f => f.Trim()).LastOrDefault(f => f.Length > 0);
                if (field != null && double.TryParse(field, NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) list.Add(Clamp(v));
            }

            if (list.Count < 1) return false;
            // Input longer than MaxSamples is resampled down; shorter input is kept as it is and
            // sets the buffer length.
            Replace(list.Count > MaxSamples ? Resample(list.ToArray(), MaxSamples) : list.ToArray());
            return true;
        }

        public bool Import(string path)
        {
            using (var r = new StreamReader(path)) return Import(r);
        }

        /// <summary>Sends the buffer to the generator and switches it to the arbitrary waveform.</summary>
        public void Apply() => Settings?.ApplyArbitrary(_samples);

        public void SetZoom(double start, double end)
        {
            start = Math.Max(0, Math.Min(1, start));
            end = Math.Max(0, Math.Min(1, end));
            // Both ends are clamped to 0..1; spans shorter than 1e-4, including reversed ones, are
            // ignored.
            if (end - start < 1e-4) return;
            _zoomStart = start;
            _zoomEnd = end;
            Raise();
        }

        public void ResetZoom() => SetZoom(0, 1);

        public static double[] Resample(IReadOnlyList<double> source, int count)
        {
            var r = new double[count];
            if (source.Count == 0) return r;
            for (int i = 0; i < count; i++)
            {
                // Linear interpolation maps the first to the first and the last to the last: 0, 1,
                // 2 stretched to 5 samples gives x 0, 0.5, 1, 1.5, 2 and the same values. One
                // output sample takes the first; empty input gives zeros.
                double x = count == 1 ? 0 : (double)i * (source.Count - 1) / (count - 1);
                int i0 = (int)Math.Floor(x);
                int i1 = Math.Min(source.Count - 1, i0 + 1);
                double t = x - i0;
                r[i] = source[i0] * (1 - t) + source[i1] * t;
            }

            return r;
        }

        /// <summary>
        /// Position 0.25 on 1024 samples gives round(255.75) = 256; positions outside 0..1 clamp to
        /// the ends.
        /// </summary>
        private int IndexOf(double x) => Math.Max(0, Math.Min(_samples.Length - 1, (int)Math.Round(x * (_samples.Length - 1))));

        private double Clamp(double v) => Math.Max(-MaxVolts, Math.Min(MaxVolts, v));

        private void Set<T>(ref T field, T value)
        {
            // Changed is raised only when the stored value actually changes.
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            Raise();
        }

        private void Raise() => Changed?.Invoke(this, EventArgs.Empty);
    }
}
