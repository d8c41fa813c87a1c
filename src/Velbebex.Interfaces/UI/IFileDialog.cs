using Velbebex.Common.Types.Platform;

namespace Velbebex.Interfaces.UI
{
    /// <summary>The settings and result of a file chooser, in the shape of the WinForms file dialog.</summary>
    public interface IFileDialog
    {
        bool AddExtension { get; set; }

        bool CheckFileExists { get; set; }

        bool CheckPathExists { get; set; }

        /// <summary>The extension added when the user types none, e.g. "csv".</summary>
        string DefaultExt { get; set; }

        bool DereferenceLinks { get; set; }

        /// <summary>The chosen file (or the name the dialog opens with).</summary>
        string FileName { get; set; }

        /// <summary>Every chosen file.</summary>
        string[] FileNames { get; set; }

        /// <summary>Pairs of "name|patterns", patterns separated by ';', e.g. "Text (*.txt)|*.txt".</summary>
        string Filter { get; set; }

        /// <summary>The chosen filter, one-based.</summary>
        int FilterIndex { get; set; }

        string InitialDirectory { get; set; }

        bool RestoreDirectory { get; set; }

        string Title { get; set; }

        bool ValidateNames { get; set; }

        /// <summary>Shows the dialog over <paramref name="owner"/> and waits for the answer.</summary>
        DialogResults ShowDialog(object owner);
    }
}
