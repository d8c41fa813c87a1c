namespace Velbebex.GarraRio.Reactive.SerialDecoding.Table
{
    /// <summary>Which capture buffers a decoder's table holds.</summary>
    public enum TableContents
    {
        CurrentBuffer,
        AllBuffers
    }
}
