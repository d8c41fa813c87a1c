using System;
using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls
{
    /// <summary>Search: a column and a text (True/False for a bool column); Up and Down step through the matches.</summary>
    public class SerialDecodingTableSearchViewModel : ViewModelBase
    {
        private readonly DecodedTable _table;
        private string _searchString = string.Empty;
        private int _current = -1;

        public SerialDecodingTableSearchViewModel(DecodedTable table)
        {
            _table = table;
            TableSearchColumnVm = new SerialDecodingTableSearchColumnViewModel(table);
            TableSearchColumnVm.ColumnChanged += (s, e) => Invalidate();
            // The match is an index in the rows, which a new decode or filter replaces.
            _table.Changed += (s, e) => _current = -1;
            SearchUp = new RelayCommand(() => Step(false));
            SearchDown = new RelayCommand(() => Step(true));
            SetQueryToTrue = new RelayCommand(() => SearchString = "True");
            SetQueryToFalse = new RelayCommand(() => SearchString = "False");
        }

        public event EventHandler SearchResultChanged;

        public SerialDecodingTableSearchColumnViewModel TableSearchColumnVm { get; }

        public string SearchString
        {
            get => _searchString;
            set
            {
                if (!SetProperty(ref _searchString, value ?? string.Empty)) return;
                _current = -1;
                RaisePropertyChanged(nameof(QueryIsTick));
                RaisePropertyChanged(nameof(QueryIsCross));
            }
        }

        public bool IsBoolColumn => _table.IsBoolColumn(TableSearchColumnVm.Column);

        public bool QueryIsTick => _searchString == "True";

        public bool QueryIsCross => _searchString == "False";

        public ICommand SearchUp { get; }

        public ICommand SearchDown { get; }

        public ICommand SetQueryToTrue { get; }

        public ICommand SetQueryToFalse { get; }

        /// <summary>Index in the filtered rows of the current match, -1 for none.</summary>
        public int CurrentMatch => _current;

        /// <summary>The current match as the table's search result list.</summary>
        public IReadOnlyList<int> Matches => _current >= 0 ? new[] { _current } : new int[0];

        private void Step(bool down)
        {
            int from = _current < 0 ? (down ? -1 : 0) : _current;
            _current = _table.Search(TableSearchColumnVm.Column, _searchString, from, down);
            RaisePropertyChanged(nameof(CurrentMatch));
            SearchResultChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
