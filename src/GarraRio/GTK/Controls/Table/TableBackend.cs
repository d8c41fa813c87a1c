/*
 * Connects table data to a GTK TreeView whose ListStore holds no values, only one CellConduit per
 * cell built from a column index and a row index, while the row array itself goes to the
 * properties resolver. Calls must come in order: SetTreeViewControls supplies the view and the
 * resolver, UpdateColumns builds the columns and a fresh ListStore, and only then does UpdateRows
 * act, since it returns early while either is missing. Public entry points run their work on the
 * main thread through the synchronizer. Search results are row indices that navigation walks
 * cyclically. A header click only toggles that column's sort indicator and sends a sorting
 * request; rows are not reordered here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Gdk;
using GLib;
using Gtk;
using Velbebex.Common.Types.DataPresentation;
using Velbebex.Helpers.Extensions.Enumerable;
using Velbebex.Interfaces.Reactive.Options;
using Velbebex.Interfaces.Table;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Extensions;
using Action = System.Action;
using Type = System.Type;
using Object = GLib.Object;
using Task = System.Threading.Tasks.Task;

namespace GarraRio.GTK.Controls.Table;

public class TableBackend : ITableBackend
{
    private static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);

    private TreeView treeView;
    private ListStore listStore;
    private ITablePropertiesResolver resolver;

    /// <summary>
    /// rows, iters and the ListStore rows are kept the same length; a row's position in rows is
    /// also its index in iters and the row index inside its CellConduits.
    /// </summary>
    private ITableRow[] rows = Array.Empty<ITableRow>();
    private readonly List<TreeIter> iters = new();
    private readonly List<ColumnDescriptor> columns = new();
    private readonly CompositeDisposable disposables = new();
    /// <summary>
    /// Row indices into rows; currentSearchResultIndex points into this array and is null until the
    /// first navigation after new results arrive.
    /// </summary>
    private int[] searchResults = Array.Empty<int>();
    private int? currentSearchResultIndex;
    private EventHandler treeViewSetHandler;
    private readonly Guid id;

    private readonly ITableRequestsSender requestsSender = new TableRequestsSender();
    public ITableRequestsSender RequestsSender => requestsSender;

    private readonly IValueOption<bool> mCanNavigateSearchResults = new Velbebex.Helpers.Reactive.Options.ValueOption<bool>(false, true);
    public IValueOption<bool> CanNavigateSearchResults => mCanNavigateSearchResults;

    /// <summary>
    /// Blocks the calling thread until navigation has run on the main thread.
    /// </summary>
    public void NavigateSearchResult(bool backwards)
    {
        synchronizer.ExecuteOnMainThreadBlocking(() => PerformSearchResultNavigation(backwards));
    }

    public void SelectAndScrollToItem(ITableRow row)
    {
        synchronizer.ExecuteOnMainThreadBlocking(() =>
        {
            // The row is found with Array.IndexOf, so a row that is not in the current array is
            // ignored.
            int i = Array.IndexOf(rows, row);
            if (i >= 0)
            {
                SelectAndScrollToRow(i);
            }
        });
    }

    public async Task SelectAndScrollToItemAsync(ITableRow row)
    {
        await synchronizer.ExecuteOnMainThreadAsync(() =>
        {
            int i = Array.IndexOf(rows, row);
            if (i >= 0)
            {
                SelectAndScrollToRow(i);
            }
        });
    }

    public TableBackend(Guid id)
    {
        this.id = id;
    }

    public void UpdateRows(ITableRow[] rowsArray, int[] searchResults)
    {
        // Checked before switching threads: until SetTreeViewControls and UpdateColumns have both
        // run, the update is dropped rather than queued.
        if (treeView == null || listStore == null)
        {
            return;
        }
        synchronizer.ExecuteOnMainThreadBlocking(() =>
        {
            UpdateRowsInternal(rowsArray);
            SetSearchResults(searchResults);
        });
    }

    public async Task UpdateRowsAsync(ITableRow[] rowsArray, int[] searchResults)
    {
        if (treeView == null || listStore == null)
        {
            return;
        }
        await synchronizer.ExecuteOnMainThreadAsync(() =>
        {
            UpdateRowsInternal(rowsArray);
            SetSearchResults(searchResults);
        });
    }

    public void UpdateColumns(IEnumerable<ITableColumn> columnsCollection)
    {
        if (treeView == null)
        {
            return;
        }
        synchronizer.ExecuteOnMainThreadBlocking(() => UpdateColumnsInternal(columnsCollection));
    }

    private void UpdateRowsInternal(ITableRow[] rowsArray)
    {
        int oldLength = this.rows.Length;
        int updatedLength = rowsArray.Length;

        // Order iter sizes to match given rows:
        if (oldLength > updatedLength)
        {
            int iterNumberToChange = oldLength - updatedLength;

            // Shortcuts:
            if (iterNumberToChange > updatedLength)
            {
                listStore.Clear();
                iters.Clear();

                int columnCount = listStore.NColumns;
                foreach (int i in Enumerable.Range(0, updatedLength))
                {
                    IEnumerable<CellConduit> references = Enumerable.Range(0, columnCount).Select(ii => new CellConduit(ii, i));
                    iters.Add(listStore.AppendValues(references));
                }
            }
            else
            {
                // Reverse buffers the tail before the loop body runs, so removing from iters
                // inside the loop does not disturb the enumeration, and removal goes from the last
                // row backwards.
                foreach (TreeIter iter in iters.Skip(updatedLength).Reverse())
                {
                    TreeIter removalIter = iter;
                    listStore.Remove(ref removalIter);
                    iters.Remove(iter);
                }
            }
        }
        else if (oldLength < updatedLength)
        {
            int iterNumberToChange = updatedLength - oldLength;
            int columnCount = listStore.NColumns;
            // Growing from 5 to 8 appends rows 5, 6 and 7, each with one conduit per store column;
            // equal lengths leave the store unchanged.
            foreach (int i in Enumerable.Range(oldLength, iterNumberToChange))
            {
                IEnumerable<CellConduit> references = Enumerable.Range(0, columnCount).Select(ii => new CellConduit(ii, i));
                iters.Add(listStore.AppendValues(references));
            }
        }

        // The resolver gets the new array before any redraw is triggered below.
        resolver.SetSourceArray(rowsArray);
        this.rows = rowsArray;

        //Redraw visible rows:
        if (treeView.GetVisibleRange(out TreePath startPath, out TreePath endPath))
        {
            // Moving endPath one past the last visible row makes the loop inclusive: for visible
            // rows 10 to 14 it emits changes for 10, 11, 12, 13 and 14.
            endPath.Next();
            do
            {
                if (treeView.Model.GetIter(out TreeIter iter, startPath))
                {
                    treeView.Model.EmitRowChanged(startPath, iter);
                }
                startPath.Next();
            } while (!startPath.Equals(endPath));
        }
    }

    private void SetSearchResults(int[] indices)
    {
        searchResults = indices;
        // New results restart navigation, so the next navigation goes to the first result.
        currentSearchResultIndex = null;

        // With a single result navigation starts disabled; OnRowSelectionChanged enables it once
        // the selection leaves that row.
        CanNavigateSearchResults.CurrentValue = indices.Length > 1;

        if (indices.Length != 0)
        {
            PerformSearchResultNavigation(false);
        }
    }

    private void PerformSearchResultNavigation(bool backwards = false)
    {
        if (searchResults.Length == 0) return;

        //Step 1: figure out where we are & where we are going. 
        if (!currentSearchResultIndex.HasValue)
            currentSearchResultIndex = 0;
        else
        {
            // Stays -1 when nothing is selected; -1 never equals a row index, so navigation then
            // selects the current result again without stepping.
            int selectedIndex = -1;
            if (treeView.Selection.GetSelected(out TreeIter selectedIter))
            {
                selectedIndex = iters.FindIndex(iter => iter.UserData == selectedIter.UserData);
                //If we're not at the expected position, we have probably interacted with the tree view.
                //In this case, we must figure out where we are first.
                if (currentSearchResultIndex.Value >= 0 && currentSearchResultIndex.Value < searchResults.Length && selectedIndex != searchResults[currentSearchResultIndex.Value])
                {
                    // Re-pivot from the user's selection. With results [3, 8, 12] and row 10
                    // selected, forwards finds index 2 (row 12) and backwards index 1 (row 8);
                    // neither equals row 10, so no extra step follows. No match forwards gives
                    // Length, which wraps to 0; none backwards gives -1, which wraps to the last.
                    int newSearchResultPivot = backwards
                        ? Array.FindLastIndex(searchResults, i => i <= selectedIndex)
                        : Array.FindIndex(searchResults, i => i >= selectedIndex);
                    currentSearchResultIndex = newSearchResultPivot < 0 && !backwards ? searchResults.Length : newSearchResultPivot;
                }
            }

            // When the selection already sits on the current result, step one further, e.g. from
            // row 8 at index 1 forwards to index 2.
            if (currentSearchResultIndex.Value >= 0 && currentSearchResultIndex.Value < searchResults.Length && selectedIndex == searchResults[currentSearchResultIndex.Value])
            {
                currentSearchResultIndex = backwards ? currentSearchResultIndex - 1 : currentSearchResultIndex + 1;
            }

            //We're going cyclic on the search results for both sides.
            if (searchResults.Length <= currentSearchResultIndex.Value)
            {
                // Passing the end, e.g. index 3 with three results, wraps to the first result;
                // going below zero wraps to the last.
                currentSearchResultIndex = 0;
            }
            else if (currentSearchResultIndex.Value < 0)
            {
                currentSearchResultIndex = searchResults.Length - 1;
            }
        }

        // Step 2: select what we just computed.
        int selectedRowIndex = searchResults[currentSearchResultIndex.Value];
        SelectAndScrollToRow(selectedRowIndex);
    }

    private void SelectAndScrollToRow(int selectedRowIndex)
    {
        // The row index is also the iters index, so it must be below the current row count.
        TreeIter selectedRowIter = iters[selectedRowIndex];
        treeView.Selection.SelectIter(selectedRowIter);
        TreePath selectedRowPath = listStore.GetPath(selectedRowIter);
        // In order to prevent the rows expanding to too much space, scroll to the top of the list instead of 'the whole way'.
        treeView.ScrollToCell(selectedRowPath, treeView.Columns[0], false, 0, 0);
    }

    private void UpdateColumnsInternal(IEnumerable<ITableColumn> columnsCollection)
    {
        // An array is used as it is; any other collection is copied once with ToArray.
        ITableColumn[] columnParams = (columnsCollection as ITableColumn[]) ?? columnsCollection.ToArray();
        ColumnDescriptor lastCol = null;
        columns.Clear();

        foreach (TreeViewColumn c in treeView.Columns)
        {
            treeView.RemoveColumn(c);
        }
        foreach (ITableColumn column in columnParams)
        {
            ColumnDescriptor descriptor = new(column, resolver);
            // columns was cleared above and lastCol is always the latest insert, so insertPos
            // equals the current count and columns are appended in order: three columns land at 0,
            // 1 and 2.
            int insertPos = lastCol == null ? 0 : columns.IndexOf(lastCol) + 1; //Inserting into 'TableColumns' collection
            columns.Insert(insertPos, descriptor);
            treeView.InsertColumn(descriptor.Column, insertPos);
            resolver.ApplyStyle(descriptor.Column.Button);
            lastCol = descriptor;
        }
        //Finally add an empty column:
        ColumnDescriptor emptyDescriptor = new(null, resolver);
        int emptyInsertPos = lastCol == null ? 0 : columns.IndexOf(lastCol) + 1;
        columns.Insert(emptyInsertPos, emptyDescriptor);
        treeView.InsertColumn(emptyDescriptor.Column, emptyInsertPos);
        resolver.ApplyStyle(emptyDescriptor.Column.Button);

        ForceNewListStore();
    }

    private void ForceNewListStore()
    {
        // Moved initiation to into this sub. Keeping another substore around is much easier than analyzing
        // in detail what is and isn't possible to do with a live TreeView and ListStore.
        // The data structure that feeds our ListStore is still the same, it's just that every time columns update, we
        // really need a new ListStore and a new TreeView controller. Considering the rate at which this happens and the
        // work that has already been done, this is a viable solution.
        listStore?.Dispose();
        // One CellConduit-typed store column per descriptor, the trailing empty one included.
        listStore = new ListStore(columns.Select(_ => typeof(CellConduit)).ToArray());
        treeView.Model = listStore;
        rows = Array.Empty<ITableRow>(); // Avoid index outside range on next call to UpdateRowsInternal.
        // With rows and iters emptied, the next UpdateRowsInternal treats every row as new and
        // appends all of them.
        iters.Clear();

        //React to column header presses
        disposables.Clear();
        // Clearing the CompositeDisposable disposes the previous columns' subscriptions, so each
        // header's Clicked event has only the subscription made in this rebuild.
        foreach (ColumnDescriptor column in columns)
        {
            disposables.Add(Observable.FromEventPattern(h => column.Clicked += h, h => column.Clicked -= h).Subscribe(_ => SortByColumnAndToggleDirection(column)));
        }
    }

    private void SortByColumnAndToggleDirection(ColumnDescriptor sortingColumn)
    {
        // reset sorting gui icon
        foreach (ColumnDescriptor column in columns.Where(c => !c.Equals(sortingColumn)))
        {
            column.ResetSortDirection();
        }

        // sort column
        SortDirection activeSortDirection = sortingColumn.ToggleSortDirection();
        // Only a request is sent, with the active direction and the resolver's index for the
        // column.
        RequestsSender.NotifySortingChanged(activeSortDirection, resolver.GetColumnIndex(sortingColumn.Column));
    }

    // Callbacks for disaligned native interactions

    public event EventHandler TreeViewSet
    {
        add => treeViewSetHandler += value;
        remove => treeViewSetHandler -= value;
    }

    private void OnRowSelectionChanged(object sender, EventArgs e)
    {
        // Only the one-result case is handled: navigation turns on when the selection moves away
        // from that row and off when it returns to it.
        if (searchResults.Length == 1 && treeView.Selection.GetSelected(out TreeIter selectedIter))
        {
            // Rows are matched by comparing TreeIter UserData with the stored iters; -1 when no
            // iter matches.
            int selectedIndex = iters.FindIndex(iter => iter.UserData == selectedIter.UserData);
            CanNavigateSearchResults.CurrentValue = selectedIndex != searchResults[0];
        }
    }

    public void SetTreeViewControls(TreeView treeView, ITablePropertiesResolver resolver)
    {
        this.treeView = treeView;
        this.resolver = resolver;
        treeView.Selection.Changed += OnRowSelectionChanged;
        treeView.ButtonPressEvent += OnTreeViewDoubleClick;

        // Subscribers are told once the view and resolver are in place, which UpdateColumns and
        // UpdateRows both depend on.
        treeViewSetHandler?.Invoke(this, EventArgs.Empty);
    }

    private void OnTreeViewDoubleClick(object o, ButtonPressEventArgs args)
    {
        // TwoButtonPress is GDK's double-click event type; the row used is the current selection,
        // not the row under the pointer.
        if (args.Event.Type == EventType.TwoButtonPress)
        {
            if (treeView.Selection.GetSelected(out TreeIter selectedIter))
            {
                int index = iters.FindIndex(iter => iter.UserData == selectedIter.UserData);
                // Covers a selected iter that is not in iters and any index past the current rows
                // array.
                if (index < 0 || index >= rows.Length)
                {
                    return;
                }
                RequestsSender.NotifyRowDoubleClicked(rows[index]);
            }
        }
    }

    public Guid Id => id;

    public void Dispose()
    {
        // The store, subscriptions and request sender are disposed first, then the view handlers
        // are detached, then the column descriptors are disposed.
        listStore?.Dispose();
        disposables?.Dispose();
        RequestsSender?.Dispose();

        if (treeView != null)
        {
            treeView.Selection.Changed -= OnRowSelectionChanged;
            treeView.ButtonPressEvent -= OnTreeViewDoubleClick;
        }

        foreach (ColumnDescriptor column in columns)
        {
            column.Dispose();
        }
    }
}
