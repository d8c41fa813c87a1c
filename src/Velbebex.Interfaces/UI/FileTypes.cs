namespace Velbebex.Interfaces.UI
{
    /// <summary>
    /// Marker types that close the generic save dialog over the kind of file it writes, one
    /// registered view per kind.
    /// </summary>
    public static class FileTypes
    {
        /// <summary>A saved scope settings file.</summary>
        public sealed class ScpFile
        {
        }

        /// <summary>A template file (a serial-decoding lookup template).</summary>
        public sealed class TplFile
        {
        }
    }
}
