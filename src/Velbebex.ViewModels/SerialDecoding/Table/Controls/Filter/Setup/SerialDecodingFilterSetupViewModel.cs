/*
 * Combines column, operator and query pickers for one filter. They are seeded from an existing
 * filter or, without one, from no preset column (the column picker then chooses its default), the
 * Equals operator and an empty query. Changing the column decides again whether the query is a
 * bool choice and whether the operator picker shows. Any change in a picker is raised as this
 * setup's Changed. IsValid and ToFilter read the pickers' current values, and ToFilter always
 * makes a new TableFilter.
 */
using System;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup.Options;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup
{
    /// <summary>Column, operator and query of one filter.</summary>
    public class SerialDecodingFilterSetupViewModel : ViewModelBase
    {
        private readonly DecodedTable _table;

        public SerialDecodingFilterSetupViewModel(DecodedTable table, TableFilter filter = null)
        {
            _table = table;
            ColumnViewModel = new SerialDecodingFilterColumnViewModel(table, filter?.Column);
            OperatorViewModel = new SerialDecodingFilterOperatorViewModel(filter?.Operator ?? FilterOperator.Equals);
            QueryViewModel = new SerialDecodingFilterQueryViewModel(filter?.Query);
            // These two lines do the column handler's work once, because the column was already
            // chosen inside the constructor above, before the handler was attached.
            QueryViewModel.IsBoolColumn = table.IsBoolColumn(ColumnViewModel.Column);
            OperatorViewModel.IsVisible = ColumnViewModel.Column != null;
            ColumnViewModel.Changed += (s, e) =>
            {
                QueryViewModel.IsBoolColumn = _table.IsBoolColumn(ColumnViewModel.Column);
                OperatorViewModel.IsVisible = ColumnViewModel.Column != null;
                Changed?.Invoke(this, EventArgs.Empty);
            };
            OperatorViewModel.Changed += (s, e) => Changed?.Invoke(this, EventArgs.Empty);
            QueryViewModel.Changed += (s, e) => Changed?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Changed;

        public SerialDecodingFilterColumnViewModel ColumnViewModel { get; }

        public SerialDecodingFilterOperatorViewModel OperatorViewModel { get; }

        public SerialDecodingFilterQueryViewModel QueryViewModel { get; }

        public bool IsValid => ColumnViewModel.Column != null && QueryViewModel.IsQueryValid;

        public TableFilter ToFilter() => new TableFilter(ColumnViewModel.Column, OperatorViewModel.Operator, QueryViewModel.Query);
    }
}
