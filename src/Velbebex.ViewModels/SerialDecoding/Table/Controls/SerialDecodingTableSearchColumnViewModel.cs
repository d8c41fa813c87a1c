/*
 * Lists the table's columns for picking a search column, refilling on every table change and
 * raising ColumnChanged whenever the selection moves.
 */
using System;
using System.Linq;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls
{
    /// <summary>The column list of the table search (also used for the filter column).</summary>
    public class SerialDecodingTableSearchColumnViewModel : AutoCompleteListBoxViewModelBase
    {
        private readonly DecodedTable _table;

        public SerialDecodingTableSearchColumnViewModel(DecodedTable table)
        {
            _table = table;
            _table.Changed += (s, e) => Refill();
            Refill();
        }

        public event EventHandler ColumnChanged;

        public string Column => SelectedItem?.Name;

        private void Refill()
        {
            // The name is read before SetItems replaces the list, so the chosen column survives a
            // refill. Without one, the third column is tried, then the first, and an empty table
            // gives null.
            var current = Column;
            SetItems(_table.Columns.Select(c => new AutoCompleteListBoxListItem(c)));
            SelectByName(current ?? _table.Columns.Skip(2).FirstOrDefault() ?? _table.Columns.FirstOrDefault());
        }

        protected override void OnSelectedItemChanged(AutoCompleteListBoxListItem item)
        {
            base.OnSelectedItemChanged(item);
            ColumnChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
