namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>The instrument the window shows: oscilloscope or spectrum analyser.</summary>
    public enum InstrumentKind
    {
        Scope,
        Spectrum
    }
}
