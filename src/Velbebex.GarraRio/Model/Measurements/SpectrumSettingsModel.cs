using System;
using System.Linq;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>
    /// Spectrum-mode settings (window, bins, axes, logarithmic unit, zoom) and the FFT they drive:
    /// <see cref="ComputeDisplay"/> turns a channel's samples into the values spectrum mode draws.
    /// </summary>
    public class SpectrumSettingsModel
    {
        public static readonly int[] BinChoices = { 128, 256, 512, 1024, 2048, 4096, 8192, 16384, 32768, 65536, 131072, 262144, 524288, 1048576 };

        public WindowFunction Window { get; set; } = WindowFunction.BlackmanHarris;
        public int NumberOfBins { get; set; } = 16384;

        /// <summary>Sample interval of the capture that the spectrum is computed from, in seconds.</summary>
        public double SampleInterval { get; set; } = 1e-6;

        /// <summary>Magnitude, Average or PeakHold.</summary>
        public string YDisplayMode { get; set; } = "Magnitude";

        /// <summary>Linear or Logarithmic.</summary>
        public string YScale { get; set; } = "Logarithmic";

        /// <summary>dBV, dBu, dBm or ArbitraryDb.</summary>
        public string LogarithmicUnit { get; set; } = "dBV";

        /// <summary>Load impedance in ohms for dBm.</summary>
        public double DbmImpedance { get; set; } = 50;

        /// <summary>Reference level in volts for arbitrary dB.</summary>
        public double ArbitraryDbReference { get; set; } = 1;

        /// <summary>Linear or Logarithmic.</summary>
        public string XScale { get; set; } = "Linear";

        public int Decades { get; set; } = 4;

        /// <summary>Start and stop of the visible frequency span, as fractions of the full span.</summary>
        public double StartZoom { get; set; }
        public double StopZoom { get; set; } = 1;

        public event EventHandler Changed;

        public void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>Frequency step between bins: half the sample rate spread over the bins.</summary>
        public double BinWidth => 1.0 / (2 * NumberOfBins * SampleInterval);

        /// <summary>Time needed to collect the samples of one FFT.</summary>
        public double CollectionTime => 2 * NumberOfBins * SampleInterval;

        public double MaximumFrequency => 1.0 / (2 * SampleInterval);

        /// <summary>Converts an RMS volt value into the current Y unit.</summary>
        public double ToDisplayUnit(double rmsVolts)
        {
            if (YScale != "Logarithmic") return rmsVolts;
            double v = Math.Max(rmsVolts, 1e-12);
            switch (LogarithmicUnit)
            {
                case "dBu": return 20 * Math.Log10(v / 0.774597);
                case "dBm": return 10 * Math.Log10(v * v / DbmImpedance / 1e-3);
                case "ArbitraryDb": return 20 * Math.Log10(v / ArbitraryDbReference);
                default: return 20 * Math.Log10(v);
            }
        }

        /// <summary>The spectrum of the last 2·bins samples, in the display unit, one value per bin.</summary>
        public double[] ComputeDisplay(double[] samples, out double binWidth)
        {
            int count = Math.Min(samples.Length, 2 * NumberOfBins);
            var bins = Spectrum.Compute(samples, samples.Length - count, count, Window, out binWidth, SampleInterval);
            return bins.Select(ToDisplayUnit).ToArray();
        }
    }
}
