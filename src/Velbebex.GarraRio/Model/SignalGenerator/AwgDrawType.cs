namespace Velbebex.GarraRio.Model.SignalGenerator
{
    /// <summary>Free-hand drawing, or straight lines between clicks.</summary>
    public enum AwgDrawType
    {
        Free,
        Line
    }
}
