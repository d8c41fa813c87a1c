namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>What the capture engine needs to know about one analog channel for one capture.</summary>
    public sealed class ChannelCaptureSettings
    {
        public bool Enabled { get; set; }

        /// <summary>Full-scale input range in volts at the device input (±).</summary>
        public double RangeVolts { get; set; } = 5;

        /// <summary>Probe attenuation: displayed value = input volts × ProbeScale.</summary>
        public double ProbeScale { get; set; } = 1;

        /// <summary>Unit shown for the channel after probe scaling, e.g. V or A.</summary>
        public string Unit { get; set; } = "V";

        /// <summary>AC coupling removes the DC part of the signal.</summary>
        public bool AcCoupled { get; set; }

        /// <summary>The input is 50 Ω terminated (DC); it trips on overvoltage.</summary>
        public bool FiftyOhm { get; set; }

        /// <summary>Analog offset in volts added at the input before the range is applied.</summary>
        public double OffsetVolts { get; set; }

        public bool Invert { get; set; }

        /// <summary>Vertical zoom of the channel's axis on the graph (2 = trace twice as tall).</summary>
        public double AxisScale { get; set; } = 1;

        /// <summary>Upward shift of the channel's axis on the graph, as a fraction of the graph height.</summary>
        public double AxisOffset { get; set; }

        /// <summary>Trace colour as 0xRRGGBB.</summary>
        public uint Colour { get; set; } = 0x1E64FF;
    }
}
