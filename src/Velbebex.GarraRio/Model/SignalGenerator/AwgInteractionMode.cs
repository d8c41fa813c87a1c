namespace Velbebex.GarraRio.Model.SignalGenerator
{
    /// <summary>How the AWG editor makes or changes its waveform.</summary>
    public enum AwgInteractionMode
    {
        Standard,
        Draw,
        FromChannel,
        BitStream,
        Edit
    }
}
