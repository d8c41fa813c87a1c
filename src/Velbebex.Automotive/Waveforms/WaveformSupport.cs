namespace Velbebex.Automotive.Waveforms
{
    /// <summary>Whether this program can open a waveform file; anything but Supported leads to the "unsupported" dialog.</summary>
    public enum WaveformSupport
    {
        Supported,

        /// <summary>Written by a newer version of the program.</summary>
        NewerVersion,

        /// <summary>Captured by a device this program does not know.</summary>
        UnknownDevice,

        /// <summary>Not a waveform file, or damaged.</summary>
        Unreadable
    }
}
