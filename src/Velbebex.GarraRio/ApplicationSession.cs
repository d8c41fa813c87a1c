namespace Velbebex.GarraRio
{
    /// <summary>
    /// The session of the running program (reached as Bootstrap.Root().Session), which batch conversion
    /// is given: its file services.
    /// </summary>
    public sealed class ApplicationSession
    {
        /// <summary>The file services.</summary>
        public FileServices Files { get; } = new FileServices();
    }
}
