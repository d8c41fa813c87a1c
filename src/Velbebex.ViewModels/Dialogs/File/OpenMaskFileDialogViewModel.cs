/*
 * A path dialog for mask files. It passes onChosen to the path dialog base and starts in the given
 * directory or, when none is given, the user's Documents folder.
 */
using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>Chooses a mask file to import.</summary>
    public class OpenMaskFileDialogViewModel : PathDialogViewModel
    {
        public OpenMaskFileDialogViewModel(Action<string> onChosen, string initialDirectory = null) : base(onChosen, null)
        {
            InitialDirectory = initialDirectory ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        public string InitialDirectory { get; }
    }
}
