namespace Velbebex.Interfaces.Enums
{
    /// <summary>The two states of an on/off option (e.g. the signal generator's output).</summary>
    public enum OnOffState
    {
        Off,
        On
    }
}
