using Velbebex.Common.Types.Platform;

namespace Velbebex.Interfaces.UI
{
    /// <summary>A file dialog that can show itself over the main window.</summary>
    public interface IShowFileDialog
    {
        /// <summary>Shows the dialog over the main window and waits for the answer.</summary>
        DialogResults ShowDialog();
    }
}
