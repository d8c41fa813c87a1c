/*
 * Holds a filter's query text, with null turned into empty, and switches between a text box and
 * True/False buttons depending on whether the chosen column is boolean. Each real change of the
 * query raises the validity and tick/cross properties again and then Changed, which the setup
 * passes upward.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup.Options
{
    /// <summary>The filter's query: text, or True/False buttons for a bool column.</summary>
    public class SerialDecodingFilterQueryViewModel : ViewModelBase
    {
        private string _query;
        private bool _isBool;

        public SerialDecodingFilterQueryViewModel(string query)
        {
            _query = query ?? string.Empty;
            SetQueryToTrue = new RelayCommand(() => Query = "True");
            SetQueryToFalse = new RelayCommand(() => Query = "False");
        }

        public event EventHandler Changed;

        public string Query
        {
            get => _query;
            set
            {
                // SetProperty returns false when the value is unchanged, and no events fire then;
                // a null value is compared as empty.
                if (!SetProperty(ref _query, value ?? string.Empty)) return;
                RaisePropertyChanged(nameof(IsQueryValid));
                RaisePropertyChanged(nameof(QueryIsTick));
                RaisePropertyChanged(nameof(QueryIsCross));
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>True when the column holds true/false values: the buttons replace the text box.</summary>
        public bool IsBoolColumn
        {
            get => _isBool;
            set
            {
                if (!SetProperty(ref _isBool, value)) return;
                // A bool column forces the query to True or False, since only those two match the
                // buttons: a query of 42 becomes True. Switching back to a text column keeps the
                // text.
                if (value && Query != "True" && Query != "False") Query = "True";
                Invalidate();
            }
        }

        public bool IsMultiStateVisible => _isBool;

        public bool IsQueryTextBoxVisible => !_isBool;

        public bool IsQueryTextBoxEnabled => !_isBool;

        public bool IsQueryValid => !string.IsNullOrWhiteSpace(_query);

        public bool QueryIsTick => _query == "True";

        public bool QueryIsCross => _query == "False";

        public ICommand SetQueryToTrue { get; }

        public ICommand SetQueryToFalse { get; }
    }
}
