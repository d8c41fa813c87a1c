using System;
using System.IO;
using System.Text;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls
{
    /// <summary>Exports the visible columns of the filtered table as CSV (the path as parameter, else the file the user chooses).</summary>
    public class SerialDecodingExportDataViewModel : ViewModelBase
    {
        private readonly SerialDecoderConfiguration _config;

        public SerialDecodingExportDataViewModel(SerialDecoderConfiguration config)
        {
            _config = config;
            Export = new RelayCommand<string>(path =>
            {
                path = string.IsNullOrEmpty(path) ? ChooseFile?.Invoke() : path;
                if (!string.IsNullOrWhiteSpace(path)) ExportTo(path);
            });
        }

        public ICommand Export { get; }

        /// <summary>The export button's command: <see cref="Export"/> to the chosen file.</summary>
        public ICommand ExportCommand => Export;

        /// <summary>Asks the user for the CSV file; null or empty cancels.</summary>
        public Func<string> ChooseFile { get; set; } = SerialDecodingFileChooser.ChooseCsvToExport;

        public void ExportTo(string path)
        {
            using (var w = new StreamWriter(path, false, Encoding.UTF8)) _config.Table.ExportCsv(w);
        }
    }
}
