using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling
{
    /// <summary>
    /// Scaling by a piecewise-linear table. There is always one trailing empty row; inputs must be
    /// unique and in increasing order; at least two complete rows are needed. The input and output
    /// exponents are SI multipliers of the typed numbers (e.g. mV, kA).
    /// </summary>
    public class ProbesScalingTableViewModel : ViewModelBase
    {
        private readonly CustomProbeDraft _draft;
        private int _inputPrefix = ProbeValueText.UnitPrefixIndex;
        private int _outputPrefix = ProbeValueText.UnitPrefixIndex;
        private bool _isTableValid;
        private bool _rebuilding;

        public ProbesScalingTableViewModel(CustomProbeDraft draft)
        {
            _draft = draft;
            foreach (var p in draft.Table)
                TableItems.Add(new ProbeScalingTableRowViewModel(this, ProbeValueText.Format(p.Input), ProbeValueText.Format(p.Output)));
            IncreaseInputExponent = new RelayCommand(() => StepPrefix(ref _inputPrefix, +1, nameof(InputExponent)));
            DecreaseInputExponent = new RelayCommand(() => StepPrefix(ref _inputPrefix, -1, nameof(InputExponent)));
            IncreaseOutputExponent = new RelayCommand(() => StepPrefix(ref _outputPrefix, +1, nameof(OutputExponent)), () => OutputExponentEnabled);
            DecreaseOutputExponent = new RelayCommand(() => StepPrefix(ref _outputPrefix, -1, nameof(OutputExponent)), () => OutputExponentEnabled);
            RebuildTableRows = new RelayCommand(Rebuild);
            _draft.PropertyChanged += OnDraftChanged;
            Rebuild();
        }

        public ObservableCollection<ProbeScalingTableRowViewModel> TableItems { get; } =
            new ObservableCollection<ProbeScalingTableRowViewModel>();

        /// <summary>The input column's unit with its SI prefix, e.g. "mV".</summary>
        public string InputExponent => ProbeValueText.Prefixes[_inputPrefix] + "V";

        /// <summary>The output column's unit with its SI prefix, e.g. "kA".</summary>
        public string OutputExponent => ProbeValueText.Prefixes[_outputPrefix] + _draft.Unit;

        public bool OutputExponentEnabled => !string.IsNullOrEmpty(_draft.Unit);

        public ICommand IncreaseInputExponent { get; }

        public ICommand DecreaseInputExponent { get; }

        public ICommand IncreaseOutputExponent { get; }

        public ICommand DecreaseOutputExponent { get; }

        /// <summary>Drops empty rows inside the table and keeps exactly one empty row at its end.</summary>
        public ICommand RebuildTableRows { get; }

        public bool IsTableValid
        {
            get => _isTableValid;
            private set => SetProperty(ref _isTableValid, value);
        }

        internal void OnRowEdited(ProbeScalingTableRowViewModel row)
        {
            if (_rebuilding) return;
            // The new trailing empty row comes when the cell is left (RebuildTableRows): adding it while
            // typing would make the view rebuild its cells and take the focus from the one typed in.
            Validate();
        }

        internal void Delete(ProbeScalingTableRowViewModel row)
        {
            if (ReferenceEquals(row, TableItems.LastOrDefault())) return;
            TableItems.Remove(row);
            row.Dispose();
            Validate();
        }

        private void Rebuild()
        {
            _rebuilding = true;
            try
            {
                foreach (var empty in TableItems.Take(System.Math.Max(0, TableItems.Count - 1)).Where(r => r.IsEmpty).ToList())
                {
                    TableItems.Remove(empty);
                    empty.Dispose();
                }

                if (TableItems.Count == 0 || !TableItems.Last().IsEmpty)
                    TableItems.Add(new ProbeScalingTableRowViewModel(this, string.Empty, string.Empty));
            }
            finally
            {
                _rebuilding = false;
            }

            Validate();
        }

        /// <summary>Checks every row, sets the draft's table from the complete rows, and the table's validity.</summary>
        private void Validate()
        {
            var points = new List<ProbeTablePoint>();
            var allRowsValid = true;
            double? previousInput = null;
            for (var i = 0; i < TableItems.Count; i++)
            {
                var row = TableItems[i];
                var isLast = i == TableItems.Count - 1;
                row.IsNotLastRow = !isLast;
                if (isLast && row.IsEmpty)
                {
                    row.IsInputValid = true;
                    row.IsOutputValid = true;
                    continue;
                }

                var inputOk = ProbeValueText.TryParse(row.InputValue, out var x);
                var outputOk = ProbeValueText.TryParse(row.OutputValue, out var y);
                var input = x * ProbeValueText.Multiplier(_inputPrefix);
                if (inputOk && previousInput.HasValue && input <= previousInput.Value) inputOk = false;
                row.IsInputValid = inputOk;
                row.IsOutputValid = outputOk;
                if (inputOk) previousInput = input;
                if (inputOk && outputOk) points.Add(new ProbeTablePoint(input, y * ProbeValueText.Multiplier(_outputPrefix)));
                else allRowsValid = false;
            }

            _draft.Table = points;
            IsTableValid = allRowsValid && TableProbeScaling.IsValidTable(points);
        }

        private void StepPrefix(ref int prefix, int direction, string propertyName)
        {
            var next = System.Math.Max(0, System.Math.Min(ProbeValueText.Prefixes.Length - 1, prefix + direction));
            if (next == prefix) return;
            prefix = next;
            RaisePropertyChanged(propertyName);
            Validate();
        }

        private void OnDraftChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(CustomProbeDraft.Unit)) return;
            RaisePropertiesChanged(nameof(OutputExponent), nameof(OutputExponentEnabled));
            ((RelayCommand)IncreaseOutputExponent).RaiseCanExecuteChanged();
            ((RelayCommand)DecreaseOutputExponent).RaiseCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _draft.PropertyChanged -= OnDraftChanged;
                foreach (var row in TableItems) row.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
