using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields
{
    /// <summary>The Fields popover: every column with its show/hide toggle.</summary>
    public class SerialDecodingFieldsViewModel : ViewModelBase
    {
        private readonly DecodedTable _table;

        public SerialDecodingFieldsViewModel(DecodedTable table)
        {
            _table = table;
            _table.Changed += OnChanged;
            Fill();
        }

        public ObservableCollection<SerialDecodingFieldItemViewModel> Fields { get; } = new ObservableCollection<SerialDecodingFieldItemViewModel>();

        private void Fill()
        {
            if (Fields.Select(f => f.Name).SequenceEqual(_table.Columns))
            {
                foreach (var f in Fields) f.Invalidate();
                return;
            }

            Fields.Clear();
            foreach (var c in _table.Columns) Fields.Add(new SerialDecodingFieldItemViewModel(_table, c));
        }

        // The table changes on the capture thread; the list is rebuilt on the UI thread, where its view reads it.
        private void OnChanged(object sender, EventArgs e) => UiThread.Run(Fill);

        protected override void Dispose(bool disposing)
        {
            if (disposing) _table.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
