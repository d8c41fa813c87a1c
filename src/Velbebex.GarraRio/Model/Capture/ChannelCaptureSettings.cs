using System;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>What the capture engine needs to know about one analog channel for one capture.</summary>
    public sealed class ChannelCaptureSettings
    {
        public bool Enabled { get; set; }

        /// <summary>Full-scale input range in volts at the device input (±).</summary>
        public double RangeVolts { get; set; } = 5;

        private double? _rangeMin, _rangeMax;

        /// <summary>Probe attenuation: displayed value = input volts × ProbeScale (the probe's slope).</summary>
        public double ProbeScale { get; set; } = 1;

        /// <summary>The probe's output for input volts, offset or table included; unset, volts × ProbeScale.</summary>
        public Func<double, double> ScaleOutput { get; set; }

        /// <summary>Bottom of the channel's axis in its unit (the probe's range); -RangeVolts × ProbeScale unless set.</summary>
        public double RangeMin
        {
            get => _rangeMin ?? -RangeVolts * ProbeScale;
            set => _rangeMin = value;
        }

        /// <summary>Top of the channel's axis in its unit (the probe's range); RangeVolts × ProbeScale unless set.</summary>
        public double RangeMax
        {
            get => _rangeMax ?? RangeVolts * ProbeScale;
            set => _rangeMax = value;
        }

        /// <summary>Unit shown for the channel after probe scaling, e.g. V or A.</summary>
        public string Unit { get; set; } = "V";

        /// <summary>AC coupling removes the DC part of the signal.</summary>
        public bool AcCoupled { get; set; }

        /// <summary>The input is 50 Ω terminated (DC); it trips on overvoltage.</summary>
        public bool FiftyOhm { get; set; }

        /// <summary>The input is limited to the device's 20 MHz bandwidth.</summary>
        public bool BandwidthLimit { get; set; }

        /// <summary>Analog offset in volts added at the input before the range is applied.</summary>
        public double OffsetVolts { get; set; }

        public bool Invert { get; set; }

        /// <summary>Vertical zoom of the channel's axis on the graph (2 = trace twice as tall).</summary>
        public double AxisScale { get; set; } = 1;

        /// <summary>Upward shift of the channel's axis on the graph, as a fraction of the graph height.</summary>
        public double AxisOffset { get; set; }

        /// <summary>Values at the bottom and top of the graph's full view, where the axis scale and offset put the trace.</summary>
        public double AxisBottom => (RangeMax + RangeMin) / 2 - (1 + 2 * AxisOffset) * (RangeMax - RangeMin) / 2 / AxisScale;
        public double AxisTop => (RangeMax + RangeMin) / 2 + (1 - 2 * AxisOffset) * (RangeMax - RangeMin) / 2 / AxisScale;

        /// <summary>Where a value lies on the graph's full view: 0 at its top, 1 at its bottom.</summary>
        public double AxisFraction(double value) => (AxisTop - value) / (AxisTop - AxisBottom);

        /// <summary>The channel's DSP (deskew, low-pass, resolution enhancement, frequency counting) on its scaled samples, given the sample interval; null for none.</summary>
        public Action<float[], double> Process { get; set; }

        /// <summary>Trace colour as 0xRRGGBB.</summary>
        public uint Colour { get; set; } = 0x1E64FF;
    }
}
