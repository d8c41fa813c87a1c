/*
 * Builds every control of one decoder's table from its configuration and pushes the table's
 * contents to the table control's backend, found through the IoC container under the
 * configuration's id. A push happens on any change of the table model and on every new search
 * result. The filter, field and lookup controls only change the table model and raise its Changed,
 * so they reach the control through this same path. Column definitions are sent again only when
 * names or hidden flags change; rows are always sent, with the search matches.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.Interfaces.Table;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.SerialDecoding.Table.Controls;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

namespace Velbebex.ViewModels.SerialDecoding.Table
{
    /// <summary>
    /// The decoded table of one decoder with its controls (contents, fields, font size, search,
    /// filter, lookup, export). The rows go to the table control's backend under <see cref="MemberId"/>.
    /// </summary>
    public class SerialDecodingTableViewModel : ViewModelBase
    {
        private readonly SerialDecoderConfiguration _config;
        private double _ratio;
        /// <summary>
        /// Signature of the columns last sent: one line per column, its name followed by + when
        /// shown or - when hidden. Null means none have been sent to the current tree view.
        /// </summary>
        private string _columns;

        public SerialDecodingTableViewModel(SerialDecodingModel model, SerialDecoderConfiguration config)
        {
            _config = config;
            // The configuration id is also the backend key, so every table view model for the same
            // decoder feeds the same backend.
            MemberId = config.Id;
            ContentsViewModel = new SerialDecodingTableContentsViewModel(model, config);
            SerialDecodingFieldsViewModel = new SerialDecodingFieldsViewModel(config.Table);
            TableFontSizeViewModel = new SerialDecodingTableFontSizeViewModel();
            TableSearchViewModel = new SerialDecodingTableSearchViewModel(config.Table);
            FilterCollectionViewModel = new SerialDecodingFilterCollectionViewModel(config.Table);
            // The add popover gets the same collection shown as chips, so a filter added there
            // appears as a chip at once.
            FilterAddViewModel = new SerialDecodingFilterAddViewModel(config.Table, FilterCollectionViewModel);
            SerialDecodingLookupViewModel = new SerialDecodingLookupViewModel(config.Table);
            ExportDataViewModel = new SerialDecodingExportDataViewModel(config);
            RatioChangeRequest = new RelayCommand<double>(r => _ratio = r);
            TableFontSizeViewModel.PropertyChanged += (s, e) => RaisePropertyChanged(nameof(TableFontSize));
            TableSearchViewModel.SearchResultChanged += (s, e) => Push();
            _config.Table.Changed += OnTableChanged;
            // A (new) tree view starts without columns.
            if (VelbebexIoC.Default.IsRegistered<ITableBackendStore>()) VelbebexIoC.Default.Resolve<ITableBackendStore>().GetOrCreateTableBackend(MemberId).TreeViewSet += (s, e) => _columns = null;
        }

        public Guid MemberId { get; }

        public SerialDecodingTableContentsViewModel ContentsViewModel { get; }

        public SerialDecodingFieldsViewModel SerialDecodingFieldsViewModel { get; }

        public SerialDecodingTableFontSizeViewModel TableFontSizeViewModel { get; }

        public SerialDecodingTableSearchViewModel TableSearchViewModel { get; }

        public SerialDecodingFilterAddViewModel FilterAddViewModel { get; }

        public SerialDecodingFilterCollectionViewModel FilterCollectionViewModel { get; }

        public SerialDecodingLookupViewModel SerialDecodingLookupViewModel { get; }

        public SerialDecodingExportDataViewModel ExportDataViewModel { get; }

        public AvailableFontOptions TableFontSize => TableFontSizeViewModel.FontSize;

        /// <summary>Takes the table's height ratio from the view.</summary>
        public ICommand RatioChangeRequest { get; }

        /// <summary>Sends the columns and the filtered rows to the table control.</summary>
        public void Push()
        {
            // Without a registered backend store the push does nothing.
            if (!VelbebexIoC.Default.IsRegistered<ITableBackendStore>()) return;
            var backend = VelbebexIoC.Default.Resolve<ITableBackendStore>().GetOrCreateTableBackend(MemberId);
            var table = _config.Table;
            // A new set of columns makes a new, empty store: only when the columns change, so the table does not blink at each decode.
            string columns = string.Join("\n", table.Columns.Select(c => c + (table.HiddenColumns.Contains(c) ? "-" : "+")));
            // For example, columns Time, Error and Id with Error hidden give Time+, Error- and Id+
            // on separate lines. Hiding Id changes the signature, and all three columns are sent
            // again.
            if (columns != _columns) backend.UpdateColumns(table.Columns.Select(c => (ITableColumn)new DecodedTableColumn(c, !table.HiddenColumns.Contains(c))).ToList());
            _columns = columns;
            // Each row holds one cell text per column in column order, hidden ones included, and
            // passes the negation of the row's IsError as its second argument.
            var rows = table.Rows.Select(p => (ITableRow)new DecodedTableRow(table.Columns.Select(c => table.Text(p, c)).ToList(), !p.IsError)).ToArray();
            backend.UpdateRows(rows, TableSearchViewModel.Matches.ToArray());
        }

        private void OnTableChanged(object sender, EventArgs e) => Push();

        protected override void Dispose(bool disposing)
        {
            if (disposing) _config.Table.Changed -= OnTableChanged;
            base.Dispose(disposing);
        }
    }
}
