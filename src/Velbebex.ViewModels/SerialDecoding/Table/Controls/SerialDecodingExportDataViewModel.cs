using System;
using System.IO;
using System.Text;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls
{
    /// <summary>Exports the visible columns of the filtered table as CSV (the path as parameter, else a file named after the decoder).</summary>
    public class SerialDecodingExportDataViewModel : ViewModelBase
    {
        private readonly SerialDecoderConfiguration _config;

        public SerialDecodingExportDataViewModel(SerialDecoderConfiguration config)
        {
            _config = config;
            Export = new RelayCommand<string>(path => ExportTo(string.IsNullOrEmpty(path) ? DefaultPath : path));
        }

        public ICommand Export { get; }

        /// <summary>The export button's command: <see cref="Export"/> to the default path.</summary>
        public ICommand ExportCommand => Export;

        public string DefaultPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), _config.Name + ".csv");

        public void ExportTo(string path)
        {
            using (var w = new StreamWriter(path, false, Encoding.UTF8)) _config.Table.ExportCsv(w);
        }
    }
}
