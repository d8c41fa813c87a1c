namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// The outcome of a zero-offset measurement on one channel.
    /// </summary>
    public sealed class ZeroOffsetResult
    {
        public ZeroOffsetResult(int channelIndex, double measuredVolts, bool isOverrange, bool succeeded)
        {
            ChannelIndex = channelIndex;
            MeasuredVolts = measuredVolts;
            IsOverrange = isOverrange;
            Succeeded = succeeded;
        }

        public int ChannelIndex { get; }

        /// <summary>The DC level found with the input shorted, in volts.</summary>
        public double MeasuredVolts { get; }

        /// <summary>The level was beyond what a zero correction may remove; nothing was stored.</summary>
        public bool IsOverrange { get; }

        public bool Succeeded { get; }
    }
}
