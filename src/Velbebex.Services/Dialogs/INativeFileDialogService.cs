using Velbebex.Helpers.Files;

namespace Velbebex.Services.Dialogs
{
    /// <summary>The toolkit's own save-file dialog.</summary>
    public interface INativeFileDialogService
    {
        /// <summary>The chosen path after an Ok.</summary>
        string Filename { get; }

        /// <summary>The chosen file type after an Ok.</summary>
        GarraRioFileType FileType { get; }

        /// <summary>Shows the dialog; Ok when a file was chosen, Cancel otherwise.</summary>
        Result ShowNativeSaveDialog(string filename, string initialDirectory, GarraRioFileType[] fileTypes, GarraRioFileType fileType);
    }
}
