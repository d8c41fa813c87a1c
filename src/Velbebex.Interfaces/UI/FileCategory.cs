namespace Velbebex.Interfaces.UI
{
    /// <summary>The kind of file an open-file action asks for; it decides the dialog's filter.</summary>
    public enum FileCategory
    {
        /// <summary>Waveform samples as floating-point text.</summary>
        FloatWave,

        /// <summary>Waveform audio (*.wav).</summary>
        GarraRioWave
    }
}
