using System;
using System.IO;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Awg.Toolbar
{
    /// <summary>Exports the waveform as a CSV file of samples (the path as parameter, else the file the user chooses).</summary>
    public class AwgExportViewModel : ViewModelBase
    {
        public AwgExportViewModel(AwgEditorModel model)
        {
            Export = new RelayCommand<string>(path =>
            {
                path = string.IsNullOrEmpty(path) ? ChooseFile?.Invoke() : path;
                if (!string.IsNullOrWhiteSpace(path)) model.Export(path);
            });
        }

        /// <summary>Asks the user for the file; null or empty cancels.</summary>
        public Func<string> ChooseFile { get; set; } = AwgFileChooser.ChooseSave;

        public ICommand Export { get; }
    }
}
