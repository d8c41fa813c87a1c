using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// A file dialog view model that hands the chosen path to an action (or only records it).
    /// </summary>
    public abstract class PathDialogViewModel : FileDialogViewModelBase
    {
        private readonly Action<string> _onChosen;

        protected PathDialogViewModel(Action<string> onChosen, string filePath)
        {
            _onChosen = onChosen;
            FilePath = filePath;
        }

        protected override bool OnExecute()
        {
            _onChosen?.Invoke(FilePath);
            return true;
        }
    }
}
