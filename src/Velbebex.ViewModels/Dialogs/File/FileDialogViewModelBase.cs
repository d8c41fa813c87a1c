using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// Base of a file dialog's view model: the dialog writes the chosen path(s) and then runs
    /// <see cref="Execute"/> with a completion source, which the view model completes with the
    /// outcome of its work on the file.
    /// </summary>
    public abstract class FileDialogViewModelBase : ViewModelBase
    {
        private string _filePath;

        protected FileDialogViewModelBase()
        {
            Execute = new RelayCommand<TaskCompletionSource<bool>>(RunExecute);
        }

        /// <summary>The chosen file (and, before the dialog runs, the file it starts from).</summary>
        public string FilePath
        {
            get => _filePath;
            set => SetProperty(ref _filePath, value);
        }

        /// <summary>Every chosen file, for dialogs that allow several.</summary>
        public string[] FileNames { get; set; } = new string[0];

        public ICommand Execute { get; }

        /// <summary>Does the work on the chosen file; returns whether it succeeded.</summary>
        protected abstract bool OnExecute();

        private void RunExecute(TaskCompletionSource<bool> completion)
        {
            bool result;
            try
            {
                result = !string.IsNullOrWhiteSpace(FilePath) && OnExecute();
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException || ex is System.IO.InvalidDataException)
            {
                result = false;
            }
            completion?.TrySetResult(result);
        }
    }
}
