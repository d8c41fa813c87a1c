using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Masks.Toolbar
{
    /// <summary>
    /// Imports a mask file: asks for a path (through <see cref="ChooseFile"/>), reads the mask and
    /// adds it to the applied masks.
    /// </summary>
    public class MasksImportViewModel : MasksModelViewModelBase
    {
        public MasksImportViewModel(MasksModel model = null) : base(model)
        {
            Import = new RelayCommand(() =>
            {
                string path = ChooseFile?.Invoke();
                if (!string.IsNullOrWhiteSpace(path))
                {
                    ImportFrom(path);
                }
            });
        }

        public ICommand Import { get; }

        /// <summary>Asks the user for the file to import; null or empty cancels. Set by whoever shows file dialogs.</summary>
        public Func<string> ChooseFile { get; set; } = MaskFileChooser.ChooseOpen;

        /// <summary>The message of the last failed import, or null.</summary>
        public string LastError { get; private set; }

        public bool ImportFrom(string path)
        {
            try
            {
                Model.Import(path);
                LastError = null;
                return true;
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException || ex is System.IO.InvalidDataException)
            {
                LastError = ex.Message;
                return false;
            }
        }
    }
}
