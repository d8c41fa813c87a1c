/*
 * Edits the probe's y = m·x + b scaling as raw text for m and b. A value is written into the draft
 * only when it parses (and, for m, is not zero), so invalid text leaves the draft's last value in
 * place. Five fixed example rows show the equation's output in the draft's unit. They are
 * recomputed after each edit and when the draft's unit changes, and read "---" while either field
 * is invalid. Dispose detaches the draft listener.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling
{
    /// <summary>
    /// Scaling by y = m·x + b: the gradient m (not zero) and offset b as typed, each with its check,
    /// and example rows that show the equation at 0, 1, 2, 5 and 10 V.
    /// </summary>
    public class ProbesScalingEquationViewModel : ViewModelBase
    {
        private static readonly double[] ExampleInputs = { 0, 1, 2, 5, 10 };
        private readonly CustomProbeDraft _draft;
        private string _gradient;
        private string _offset;

        public ProbesScalingEquationViewModel(CustomProbeDraft draft)
        {
            _draft = draft;
            // The text starts from the draft's stored values, so an existing probe opens with its
            // numbers.
            _gradient = ProbeValueText.Format(draft.Gradient);
            _offset = ProbeValueText.Format(draft.Offset);
            foreach (var x in ExampleInputs) TableItems.Add(new ProbeScalingExampleTableRowViewModel(x, ProbeValueText.Format(x) + " V"));
            _draft.PropertyChanged += OnDraftChanged;
            UpdateExamples();
        }

        public string Gradient
        {
            get => _gradient;
            set
            {
                if (!SetProperty(ref _gradient, value)) return;
                // "0" parses but fails GradientValid, so it leaves the stored gradient unchanged.
                if (GradientValid) _draft.Gradient = ParsedGradient;
                RaisePropertiesChanged(nameof(GradientValid), nameof(IsEquationValid));
                UpdateExamples();
            }
        }

        public string Offset
        {
            get => _offset;
            set
            {
                if (!SetProperty(ref _offset, value)) return;
                if (OffsetValid && ProbeValueText.TryParse(_offset, out var b)) _draft.Offset = b;
                RaisePropertiesChanged(nameof(OffsetValid), nameof(IsEquationValid));
                UpdateExamples();
            }
        }

        public bool GradientValid => ProbeValueText.TryParse(_gradient, out var m) && m != 0;

        public bool OffsetValid => ProbeValueText.TryParse(_offset, out _);

        public bool IsEquationValid => GradientValid && OffsetValid;

        public string OutputUnit => _draft.Unit;

        public ObservableCollection<ProbeScalingExampleTableRowViewModel> TableItems { get; } =
            new ObservableCollection<ProbeScalingExampleTableRowViewModel>();

        /// <summary>
        /// Returns 0 for unparsable text; it is only read after GradientValid has passed.
        /// </summary>
        private double ParsedGradient => ProbeValueText.TryParse(_gradient, out var m) ? m : 0;

        private void UpdateExamples()
        {
            foreach (var row in TableItems)
            {
                // Worked example: with m = 10, b = 0.5 and unit "A", the 2 V row reads the
                // formatted 20.5 followed by " A".
                row.OutputValue = IsEquationValid
                    ? ProbeValueText.Format(_draft.Gradient * row.Input + _draft.Offset) + " " + _draft.Unit
                    : "---";
            }
        }

        private void OnDraftChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the unit matters here; gradient and offset reach the examples through their own
            // setters.
            if (e.PropertyName == nameof(CustomProbeDraft.Unit))
            {
                RaisePropertyChanged(nameof(OutputUnit));
                UpdateExamples();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _draft.PropertyChanged -= OnDraftChanged;
            base.Dispose(disposing);
        }
    }
}
