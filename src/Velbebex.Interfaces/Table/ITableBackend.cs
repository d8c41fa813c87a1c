using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velbebex.Interfaces.Reactive.Options;

namespace Velbebex.Interfaces.Table
{
    /// <summary>
    /// The view side of a table, identified by Id: the owner of the rows sends columns and rows
    /// (with the indices of the search hits) and receives sort and double-click requests.
    /// </summary>
    public interface ITableBackend : IDisposable
    {
        Guid Id { get; }

        ITableRequestsSender RequestsSender { get; }

        IValueOption<bool> CanNavigateSearchResults { get; }

        /// <summary>Raised once the view has given the backend its tree view.</summary>
        event EventHandler TreeViewSet;

        void UpdateColumns(IEnumerable<ITableColumn> columnsCollection);

        void UpdateRows(ITableRow[] rowsArray, int[] searchResults);

        Task UpdateRowsAsync(ITableRow[] rowsArray, int[] searchResults);

        void NavigateSearchResult(bool backwards);

        void SelectAndScrollToItem(ITableRow row);

        Task SelectAndScrollToItemAsync(ITableRow row);
    }
}
