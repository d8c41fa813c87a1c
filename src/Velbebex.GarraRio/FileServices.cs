namespace Velbebex.GarraRio
{
    /// <summary>
    /// The file services of the running program (reached as Bootstrap.c().ck.oj): the loader.
    /// </summary>
    public sealed class FileServices
    {
        /// <summary>Loads files.</summary>
        public FileLoader hd { get; } = new FileLoader();
    }
}
