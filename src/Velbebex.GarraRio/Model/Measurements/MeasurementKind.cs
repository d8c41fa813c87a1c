namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>The category a measurement is offered under.</summary>
    public enum MeasurementKind
    {
        Basic,
        Amplitude,
        Time,
        Spectrum,
        MultiChannel,
        Power
    }
}
