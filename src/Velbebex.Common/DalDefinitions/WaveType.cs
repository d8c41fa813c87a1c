namespace Velbebex.Common.DalDefinitions
{
    /// <summary>Wave shapes of the signal generator and the demo signals.</summary>
    public enum WaveType
    {
        Sine,
        Square,
        Triangle,
        RampUp,
        RampDown,
        Sinc,
        Gaussian,
        HalfSine,
        DcVoltage,
        WhiteNoise,
        Arbitrary
    }
}
