using System;
using System.Linq;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Resources;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup.Options
{
    /// <summary>The filter's operator (Equals, NotEquals, Contains, GreaterThan, LessThan).</summary>
    public class SerialDecodingFilterOperatorViewModel : AutoCompleteListBoxViewModelBase
    {
        public SerialDecodingFilterOperatorViewModel(FilterOperator op)
        {
            // The list shows each operator's text ("Greater than") and keeps the operator as the item's tag.
            SetItems(Enum.GetNames(typeof(FilterOperator)).Select(n => new AutoCompleteListBoxListItem(("SerialDecoding.FilterOperators." + n).Translate(), n)));
            SelectedItem = ItemSource.FirstOrDefault(i => (string)i.Tag == op.ToString());
        }

        private bool _isVisible;

        public event EventHandler Changed;

        /// <summary>True once the filter has a column, so an operator can be chosen.</summary>
        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public FilterOperator Operator => SelectedItem != null && Enum.TryParse((string)SelectedItem.Tag, out FilterOperator o) ? o : FilterOperator.Equals;

        protected override void OnSelectedItemChanged(AutoCompleteListBoxListItem item)
        {
            base.OnSelectedItemChanged(item);
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
