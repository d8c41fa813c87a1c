namespace Velbebex.GarraRio.Model.Masks
{
    /// <summary>
    /// Units of a mask tolerance: Absolute (seconds for X, the channel unit for Y) or Percentage
    /// (of the buffer's duration for X, of the waveform's peak-to-peak for Y).
    /// </summary>
    public enum MaskToleranceUnits
    {
        Absolute,
        Percentage
    }
}
