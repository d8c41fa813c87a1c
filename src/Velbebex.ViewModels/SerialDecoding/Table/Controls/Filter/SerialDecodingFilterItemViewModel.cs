/*
 * Presents one existing filter as a chip whose name is built from the live filter, with a setup
 * view model for editing it in place. Valid edits are copied field by field into the same
 * TableFilter object instead of replacing it, so the table's filter list and the collection's
 * Remove still find it by reference. The delete command passes the chip to the action it was
 * given.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter
{
    /// <summary>A filter chip "Column : Operator : Query": a click edits it, the cross deletes it.</summary>
    public class SerialDecodingFilterItemViewModel : ViewModelBase
    {
        private readonly DecodedTable _table;

        public SerialDecodingFilterItemViewModel(DecodedTable table, TableFilter filter, Action<SerialDecodingFilterItemViewModel> delete)
        {
            _table = table;
            Filter = filter;
            SetupViewModel = new SerialDecodingFilterSetupViewModel(table, filter);
            SetupViewModel.Changed += (s, e) =>
            {
                // Invalid in-between states, such as a cleared query, are not written, so the
                // filter keeps its last valid values.
                if (!SetupViewModel.IsValid) return;
                var f = SetupViewModel.ToFilter();
                Filter.Column = f.Column;
                Filter.Operator = f.Operator;
                Filter.Query = f.Query;
                RaisePropertyChanged(nameof(Name));
                _table.RaiseChanged();
            };
            Delete = new RelayCommand(() => delete(this));
        }

        public TableFilter Filter { get; }

        /// <summary>"Column:Operator:Query"; the chip splits it at the colons and localises the operator.</summary>
        public string Name => Filter.Column + ":" + Filter.Operator + ":" + Filter.Query;

        public SerialDecodingFilterSetupViewModel SetupViewModel { get; }

        public ICommand Delete { get; }
    }
}
