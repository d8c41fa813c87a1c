using Velbebex.Common.Types.Platform;

namespace Velbebex.Interfaces.UI
{
    /// <summary>A dialog that chooses a folder.</summary>
    public interface IFolderDialog
    {
        /// <summary>The chosen folder.</summary>
        string FolderName { get; set; }

        /// <summary>Shows the dialog with no owner.</summary>
        DialogResults ShowDialog();

        /// <summary>Shows the dialog over <paramref name="owner"/> and waits for the answer.</summary>
        DialogResults ShowDialog(object owner);
    }
}
