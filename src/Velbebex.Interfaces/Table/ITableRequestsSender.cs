using System;
using Velbebex.Common.Types.DataPresentation;

namespace Velbebex.Interfaces.Table
{
    /// <summary>
    /// Requests a table view passes to the owner of its rows: sort by a column, and a row was
    /// double-clicked.
    /// </summary>
    public interface ITableRequestsSender : IDisposable
    {
        /// <summary>Direction and column index of the requested sort.</summary>
        IObservable<(SortDirection Direction, int ColumnIndex)> SortingChanged { get; }

        IObservable<ITableRow> RowDoubleClicked { get; }

        void NotifySortingChanged(SortDirection direction, int columnIndex);

        void NotifyRowDoubleClicked(ITableRow row);
    }
}
