/*
 * Shows the table's loaded lookup template, with a name set from outside and a toggle of the
 * table's lookup flag that then raises the table's change event.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup
{
    /// <summary>The loaded lookup template: its name, and enable/disable.</summary>
    public class SerialDecodingLookupItemViewModel : ViewModelBase
    {
        private readonly DecodedTable _table;
        private string _name = string.Empty;

        public SerialDecodingLookupItemViewModel(DecodedTable table)
        {
            _table = table;
            ToggleEnabled = new RelayCommand(() =>
            {
                // Turning off always works, but turning on needs at least one lookup entry; with
                // an empty lookup the flag stays false.
                _table.LookupEnabled = !_table.LookupEnabled && _table.Lookup.Count > 0;
                RaisePropertyChanged(nameof(Enabled));
                _table.RaiseChanged();
            });
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool Enabled => _table.LookupEnabled;

        public bool IsTemplateLoaded => _table.Lookup.Count > 0;

        public ICommand ToggleEnabled { get; }
    }
}
