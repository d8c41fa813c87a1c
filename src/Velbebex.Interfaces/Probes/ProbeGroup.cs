namespace Velbebex.Interfaces.Probes
{
    /// <summary>
    /// The sections of the probe library as the probe chooser lists them (resource "CommonTerms.{name}").
    /// </summary>
    public enum ProbeGroup
    {
        BuiltInProbes,
        CustomProbes,
        LoadedProbe
    }
}
