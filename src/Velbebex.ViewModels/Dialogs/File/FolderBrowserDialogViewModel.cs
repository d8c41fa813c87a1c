/*
 * A folder chooser. OnExecute passes FolderName, which may be null, to the callback and returns
 * true in every case. folderName presets FolderName.
 */
using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>A folder chooser; the chosen folder goes to the callback.</summary>
    public class FolderBrowserDialogViewModel : FolderDialogViewModelBase
    {
        private readonly Action<string> _onChosen;

        public FolderBrowserDialogViewModel(Action<string> onChosen, string folderName = null)
        {
            _onChosen = onChosen;
            FolderName = folderName;
        }

        protected override bool OnExecute()
        {
            _onChosen?.Invoke(FolderName);
            return true;
        }
    }
}
