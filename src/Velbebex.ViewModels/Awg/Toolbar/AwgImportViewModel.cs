using System;
using System.IO;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Awg.Toolbar
{
    /// <summary>Imports a CSV file of samples (the path as parameter, else the file the user chooses).</summary>
    public class AwgImportViewModel : ViewModelBase
    {
        public AwgImportViewModel(AwgEditorModel model)
        {
            Import = new RelayCommand<string>(path =>
            {
                var file = string.IsNullOrEmpty(path) ? ChooseFile?.Invoke() : path;
                if (!string.IsNullOrWhiteSpace(file) && File.Exists(file)) model.Import(file);
            });
        }

        public ICommand Import { get; }

        /// <summary>Asks the user for the file; null or empty cancels.</summary>
        public Func<string> ChooseFile { get; set; } = AwgFileChooser.ChooseOpen;
    }
}
