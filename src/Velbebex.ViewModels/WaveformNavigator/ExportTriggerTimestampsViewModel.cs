using System;
using System.IO;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>Exports the stored buffers' trigger timestamps to a CSV file.</summary>
    public class ExportTriggerTimestampsViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;
        private string _exportFolder;
        private string _lastExportPath;

        public ExportTriggerTimestampsViewModel(CaptureSession session)
        {
            _session = session;
            _exportFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            DoExport = new RelayCommand(Export);
        }

        /// <summary>The folder the file is written to (the user's documents by default).</summary>
        public string ExportFolder
        {
            get => _exportFolder;
            set => SetProperty(ref _exportFolder, value);
        }

        /// <summary>The file written by the last export; null before any.</summary>
        public string LastExportPath
        {
            get => _lastExportPath;
            private set => SetProperty(ref _lastExportPath, value);
        }

        public ICommand DoExport { get; }

        private void Export()
        {
            var folder = string.IsNullOrEmpty(ExportFolder) ? Path.GetTempPath() : ExportFolder;
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "TriggerTimestamps_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv");
            TriggerTimestampExporter.Export(_session.Buffers.ToList(), path);
            LastExportPath = path;
        }
    }
}
