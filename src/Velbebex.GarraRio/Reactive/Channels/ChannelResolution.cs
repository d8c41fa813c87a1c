namespace Velbebex.GarraRio.Reactive.Channels
{
    /// <summary>
    /// A channel's vertical resolution: the device's bits and the bits after resolution enhancement.
    /// </summary>
    public sealed class ChannelResolution
    {
        public ChannelResolution(double effectiveBits, double enhancedBits)
        {
            EffectiveBits = effectiveBits;
            EnhancedBits = enhancedBits;
        }

        /// <summary>The device's resolution in bits.</summary>
        public double EffectiveBits { get; }

        /// <summary>The bits with enhancement applied (equal to EffectiveBits when it is off).</summary>
        public double EnhancedBits { get; }

        public override bool Equals(object obj) =>
            obj is ChannelResolution other && other.EffectiveBits == EffectiveBits && other.EnhancedBits == EnhancedBits;

        public override int GetHashCode() => EffectiveBits.GetHashCode() * 397 ^ EnhancedBits.GetHashCode();
    }
}
