using System;
using System.IO;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// The log file: its path (valid when its folder exists and the name has no invalid characters)
    /// and the button that picks it with a save dialog.
    /// </summary>
    public class MeasurementLoggingFilePathViewModel : ViewModelBase
    {
        private readonly MeasurementsModel _model;

        public MeasurementLoggingFilePathViewModel(MeasurementsModel model)
        {
            _model = model;
            if (string.IsNullOrEmpty(_model.Logger.FilePath))
                _model.Logger.FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Measurements.csv");
            SelectFolder = new RelayCommand(PickFile);
        }

        public string FileName
        {
            get => _model.Logger.FilePath;
            set
            {
                if (value == _model.Logger.FilePath) return;
                _model.Logger.FilePath = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsFileValid));
            }
        }

        /// <summary>The file name entry follows logging being off: the path is chosen before logging starts.</summary>
        public bool IsEnabled => !_model.LoggingEnabled;

        public bool IsFileValid
        {
            get
            {
                var path = FileName;
                if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0) return false;
                var name = Path.GetFileName(path);
                if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return false;
                var directory = Path.GetDirectoryName(path);
                return string.IsNullOrEmpty(directory) || Directory.Exists(directory);
            }
        }

        public ICommand SelectFolder { get; }

        /// <summary>Shows the save dialog for the log file (the measurements logging file dialog).</summary>
        public static Func<string, string> ShowSaveDialog { get; set; } = ChooseLogFile;

        private static string ChooseLogFile(string current)
        {
            var ioc = VelbebexIoC.Default;
            if (!ioc.IsRegistered<IDialogService>()) return null;
            using (var dialog = new MeasurementsLoggingFilePathDialogViewModel(current))
            {
                ioc.Resolve<IDialogService>().ShowModal(dialog);
                return dialog.FilePath; // unchanged when cancelled
            }
        }

        private void PickFile()
        {
            var chosen = ShowSaveDialog?.Invoke(FileName);
            if (!string.IsNullOrEmpty(chosen)) FileName = chosen;
        }

        /// <summary>Re-reads IsEnabled after logging is turned on or off.</summary>
        public void RefreshEnabled() => RaisePropertyChanged(nameof(IsEnabled));
    }
}
