using System;
using System.IO;
using System.Text;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup
{
    /// <summary>Lookup file: load a template that maps values to text, enable it, or create one from the current values.</summary>
    public class SerialDecodingLookupViewModel : ViewModelBase
    {
        private readonly DecodedTable _table;

        public SerialDecodingLookupViewModel(DecodedTable table)
        {
            _table = table;
            LookupItemToggle = new SerialDecodingLookupItemViewModel(table);
            LoadTemplate = new RelayCommand<string>(path => Load(string.IsNullOrEmpty(path) ? DefaultPath : path));
            CreateTemplate = new RelayCommand<string>(path => Create(string.IsNullOrEmpty(path) ? DefaultPath : path));
        }

        public static string DefaultPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "GarraRio-lookup.csv");

        public SerialDecodingLookupItemViewModel LookupItemToggle { get; }

        public ICommand LoadTemplate { get; }

        public ICommand CreateTemplate { get; }

        public void Load(string path)
        {
            if (!File.Exists(path)) return;
            using (var r = new StreamReader(path)) _table.LoadLookup(r);
            LookupItemToggle.Name = Path.GetFileName(path);
            LookupItemToggle.Invalidate();
        }

        public void Create(string path)
        {
            using (var w = new StreamWriter(path, false, Encoding.UTF8)) _table.WriteLookupTemplate(w);
        }
    }
}
