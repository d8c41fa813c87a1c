namespace Velbebex.Common.Types.WaveformNavigator
{
    /// <summary>Size of the buffer thumbnails in the waveform navigator.</summary>
    public enum ThumbnailSize
    {
        Small,
        Medium,
        Large
    }
}
