using System.IO;

namespace Velbebex.Interfaces.UI
{
    /// <summary>A file dialog that chooses files to open.</summary>
    public interface IOpenFileDialog : IFileDialog
    {
        /// <summary>Whether several files may be chosen.</summary>
        bool Multiselect { get; set; }

        bool ShowReadOnly { get; set; }

        /// <summary>Opens the chosen file for reading; the caller disposes the stream.</summary>
        Stream OpenFile();
    }
}
