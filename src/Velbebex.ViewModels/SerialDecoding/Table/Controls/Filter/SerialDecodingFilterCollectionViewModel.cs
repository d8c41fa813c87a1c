/*
 * Keeps a chip list parallel to the table's filter list. Both are seeded from the table's filters,
 * and Add and Remove change the model list and the chips together before raising the table's
 * change event. Each chip gets Remove as its delete action, so its cross button leads back here.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter
{
    /// <summary>The filter chips; adding or deleting one refilters the table.</summary>
    public class SerialDecodingFilterCollectionViewModel : ViewModelBase
    {
        private readonly DecodedTable _table;

        public SerialDecodingFilterCollectionViewModel(DecodedTable table)
        {
            _table = table;
            foreach (var f in table.Filters) Items.Add(new SerialDecodingFilterItemViewModel(table, f, Remove));
        }

        public ObservableCollection<SerialDecodingFilterItemViewModel> Items { get; } = new ObservableCollection<SerialDecodingFilterItemViewModel>();

        public void Add(TableFilter filter)
        {
            _table.Filters.Add(filter);
            Items.Add(new SerialDecodingFilterItemViewModel(_table, filter, Remove));
            _table.RaiseChanged();
        }

        public void Remove(SerialDecodingFilterItemViewModel item)
        {
            // The model filter is removed before RaiseChanged, so listeners already see the list
            // without it.
            _table.Filters.Remove(item.Filter);
            Items.Remove(item);
            _table.RaiseChanged();
        }
    }
}
