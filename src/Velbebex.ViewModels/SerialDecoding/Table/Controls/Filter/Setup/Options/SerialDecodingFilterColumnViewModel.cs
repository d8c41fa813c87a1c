/*
 * Offers the table's current columns as an auto-complete list for a filter's column, and reports
 * every selection change through Changed. The list is refilled only when the column names differ
 * from those already listed, and the current selection is kept when that happens.
 */
using System;
using System.Linq;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup.Options
{
    /// <summary>The filter's column.</summary>
    public class SerialDecodingFilterColumnViewModel : AutoCompleteListBoxViewModelBase
    {
        private readonly DecodedTable _table;

        public SerialDecodingFilterColumnViewModel(DecodedTable table, string column)
        {
            _table = table;
            // The list follows the table's columns (there are only Time and Error before the first decode).
            _table.Changed += (s, e) =>
            {
                if (!ItemSource.Select(i => i.Name).SequenceEqual(_table.Columns)) Fill(null);
            };
            Fill(column);
        }

        private void Fill(string column)
        {
            SetItems(_table.Columns.Select(c => new AutoCompleteListBoxListItem(c)));
            // The passed column wins, then the current selection, else the third column, the first
            // one after Time and Error. With two or fewer columns that default is null.
            SelectByName(column ?? Column ?? _table.Columns.Skip(2).FirstOrDefault());
        }

        public event EventHandler Changed;

        public string Column => SelectedItem?.Name;

        protected override void OnSelectedItemChanged(AutoCompleteListBoxListItem item)
        {
            base.OnSelectedItemChanged(item);
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
