/*
 * A path dialog for template files. It passes onChosen to its base and uses the given initial
 * directory, falling back to the user's Documents folder.
 */
using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>Chooses a serial-decoding template file to open.</summary>
    public class OpenTemplateFileDialogViewModel : PathDialogViewModel
    {
        public OpenTemplateFileDialogViewModel(Action<string> onChosen, string initialDirectory = null) : base(onChosen, null)
        {
            InitialDirectory = initialDirectory ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        public string InitialDirectory { get; }
    }
}
