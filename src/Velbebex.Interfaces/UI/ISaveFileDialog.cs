namespace Velbebex.Interfaces.UI
{
    /// <summary>A file dialog that chooses where to save.</summary>
    public interface ISaveFileDialog : IFileDialog
    {
        /// <summary>Whether the user is asked before a new file is created.</summary>
        bool CreatePrompt { get; set; }

        /// <summary>Whether the user is asked before an existing file is overwritten.</summary>
        bool OverwritePrompt { get; set; }
    }
}
