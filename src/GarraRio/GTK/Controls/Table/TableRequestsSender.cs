/*
 * Turns calls to NotifySortingChanged and NotifyRowDoubleClicked into values pushed on two Rx
 * subjects, which are exposed only as observables so subscribers cannot push values themselves.
 * The subjects are hot: a subscriber gets only the requests made after it subscribed. Dispose ends
 * both streams.
 */
using System;
using System.Reactive.Subjects;
using Velbebex.Common.Types.DataPresentation;
using Velbebex.Interfaces.Table;

namespace GarraRio.GTK.Controls.Table
{
    /// <summary>Passes a table view's sort and double-click requests to whoever subscribes.</summary>
    public class TableRequestsSender : ITableRequestsSender
    {
        private readonly Subject<(SortDirection Direction, int ColumnIndex)> _sortingChanged = new Subject<(SortDirection Direction, int ColumnIndex)>();
        private readonly Subject<ITableRow> _rowDoubleClicked = new Subject<ITableRow>();

        public IObservable<(SortDirection Direction, int ColumnIndex)> SortingChanged => _sortingChanged;

        public IObservable<ITableRow> RowDoubleClicked => _rowDoubleClicked;

        public void NotifySortingChanged(SortDirection direction, int columnIndex) => _sortingChanged.OnNext((direction, columnIndex));

        public void NotifyRowDoubleClicked(ITableRow row) => _rowDoubleClicked.OnNext(row);

        public void Dispose()
        {
            // Completing before disposing lets every subscriber receive OnCompleted. After
            // Dispose, calling either Notify method makes the Rx subject throw
            // ObjectDisposedException.
            _sortingChanged.OnCompleted();
            _rowDoubleClicked.OnCompleted();
            _sortingChanged.Dispose();
            _rowDoubleClicked.Dispose();
        }
    }
}
