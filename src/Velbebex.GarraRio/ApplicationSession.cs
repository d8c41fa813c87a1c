namespace Velbebex.GarraRio
{
    /// <summary>
    /// The session of the running program (reached as Bootstrap.c().ck), which batch conversion
    /// is given: its file services.
    /// </summary>
    public sealed class ApplicationSession
    {
        /// <summary>The file services.</summary>
        public FileServices oj { get; } = new FileServices();
    }
}
