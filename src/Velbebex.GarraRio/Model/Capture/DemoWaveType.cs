namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>The wave shapes the demo device and the signal generator can make.</summary>
    public enum DemoWaveType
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
        WhiteNoise
    }
}
