namespace Velbebex.GarraRio
{
    /// <summary>
    /// The file services of the running program (reached as Bootstrap.Root().Session.Files): the loader.
    /// </summary>
    public sealed class FileServices
    {
        /// <summary>Loads files.</summary>
        public FileLoader FileLoader { get; } = new FileLoader();
    }
}
