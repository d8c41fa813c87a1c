namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// One input range of a channel: the device range (±FullScaleVolts at the input) and the same
    /// range as the probe shows it (Min..Max in the probe's unit).
    /// </summary>
    public sealed class ChannelInputRange
    {
        public ChannelInputRange(int deviceIndex, double fullScaleVolts, double min, double max, string unit)
        {
            DeviceIndex = deviceIndex;
            FullScaleVolts = fullScaleVolts;
            Min = min;
            Max = max;
            Unit = unit;
        }

        /// <summary>Index into the device's range list.</summary>
        public int DeviceIndex { get; }

        public double FullScaleVolts { get; }

        public double Min { get; }

        public double Max { get; }

        public string Unit { get; }

        public override string ToString() => $"{Min}..{Max} {Unit}";
    }
}
