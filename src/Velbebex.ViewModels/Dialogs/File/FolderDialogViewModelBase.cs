using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// Base of a folder dialog's view model: the dialog writes the chosen folder and then runs
    /// <see cref="Execute"/> with a completion source, completed with the outcome.
    /// </summary>
    public abstract class FolderDialogViewModelBase : ViewModelBase
    {
        private string _folderName;

        protected FolderDialogViewModelBase()
        {
            Execute = new RelayCommand<TaskCompletionSource<bool>>(RunExecute);
        }

        /// <summary>The chosen folder (and, before the dialog runs, the folder it starts in).</summary>
        public string FolderName
        {
            get => _folderName;
            set => SetProperty(ref _folderName, value);
        }

        public ICommand Execute { get; }

        /// <summary>Does the work with the chosen folder; returns whether it succeeded.</summary>
        protected abstract bool OnExecute();

        private void RunExecute(TaskCompletionSource<bool> completion)
        {
            bool result;
            try
            {
                result = !string.IsNullOrWhiteSpace(FolderName) && OnExecute();
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                result = false;
            }
            completion?.TrySetResult(result);
        }
    }
}
