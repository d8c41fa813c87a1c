/*
 * Shows one table column as a toggle in the Fields popover; visibility is stored only as the
 * name's presence in the table's hidden-column set.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields
{
    /// <summary>One column in the Fields popover: shown or hidden.</summary>
    public class SerialDecodingFieldItemViewModel : ViewModelBase
    {
        private readonly DecodedTable _table;

        public SerialDecodingFieldItemViewModel(DecodedTable table, string name)
        {
            _table = table;
            Name = name;
            ToggleEnabled = new RelayCommand(() =>
            {
                // Remove returns false when the name was not hidden, and the name is then added,
                // so one call flips the state. RaiseChanged then lets the table's listeners
                // redraw.
                if (!_table.HiddenColumns.Remove(Name)) _table.HiddenColumns.Add(Name);
                RaisePropertyChanged(nameof(Enabled));
                _table.RaiseChanged();
            });
        }

        public string Name { get; }

        public bool Enabled => !_table.HiddenColumns.Contains(Name);

        public ICommand ToggleEnabled { get; }
    }
}
