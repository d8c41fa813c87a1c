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
        public SerialDecodingFilterColumnViewModel(DecodedTable table, string column)
        {
            SetItems(table.Columns.Select(c => new AutoCompleteListBoxListItem(c)));
            SelectByName(column ?? table.Columns.Skip(2).FirstOrDefault());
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
