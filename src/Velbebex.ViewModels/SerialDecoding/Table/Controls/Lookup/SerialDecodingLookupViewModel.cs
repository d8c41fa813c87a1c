using System;
using System.IO;
using System.Text;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup
{
    /// <summary>
    /// Lookup file: load a template that maps values to text, enable it, or create one from the
    /// current values. A command's path parameter names the file; without one the user chooses it.
    /// </summary>
    public class SerialDecodingLookupViewModel : ViewModelBase
    {
        private readonly DecodedTable _table;

        public SerialDecodingLookupViewModel(DecodedTable table)
        {
            _table = table;
            LookupItemToggle = new SerialDecodingLookupItemViewModel(table);
            LoadTemplate = new RelayCommand<string>(path =>
            {
                path = string.IsNullOrEmpty(path) ? ChooseTemplateToLoad?.Invoke() : path;
                if (!string.IsNullOrWhiteSpace(path)) Load(path);
            });
            CreateTemplate = new RelayCommand<string>(path =>
            {
                path = string.IsNullOrEmpty(path) ? ChooseTemplateToCreate?.Invoke() : path;
                if (!string.IsNullOrWhiteSpace(path)) Create(path);
            });
        }

        /// <summary>Asks for the template to load; null or empty cancels.</summary>
        public Func<string> ChooseTemplateToLoad { get; set; } = SerialDecodingFileChooser.ChooseTemplateToLoad;

        /// <summary>Asks where to write a new template; null or empty cancels.</summary>
        public Func<string> ChooseTemplateToCreate { get; set; } = SerialDecodingFileChooser.ChooseTemplateToCreate;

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
