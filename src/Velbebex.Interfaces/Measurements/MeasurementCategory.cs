namespace Velbebex.Interfaces.Measurements
{
    /// <summary>The categories the add-measurement panel groups measurements under.</summary>
    public enum MeasurementCategory
    {
        Basic,
        Amplitude,
        Time,
        Spectrum,
        MultiChannel,
        Power
    }
}
