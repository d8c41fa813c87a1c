namespace Velbebex.Interfaces.Measurements
{
    /// <summary>The views a measurement is taken in: the scope (time) view or the spectrum view.</summary>
    public enum MeasurementTypes
    {
        Scope,
        Spectrum
    }
}
