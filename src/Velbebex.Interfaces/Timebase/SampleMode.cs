namespace Velbebex.Interfaces.Timebase
{
    /// <summary>What the sampling aims for: the sample count (Time) or the sample rate (Sample).</summary>
    public enum SampleMode
    {
        Time,
        Sample
    }
}
