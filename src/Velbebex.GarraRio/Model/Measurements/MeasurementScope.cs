namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>The part of the trace a measurement uses.</summary>
    public enum MeasurementScope
    {
        WholeTrace,
        BetweenRulers
    }
}
