/*
 * Edits the draft's low-pass cutoff frequency in hertz, clamped to 1 Hz..1 MHz, either by typing
 * or by stepping with StepOneTwoFive. Both commands are enabled only while the draft's software
 * filter is the exact string "LowPass". The view model listens on the draft so that a filter
 * change re-raises Enabled and the commands' can-execute state. Dispose must run to detach that
 * listener from the draft.
 */
using System.ComponentModel;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options
{
    /// <summary>
    /// The cutoff frequency of the probe's software low-pass filter (1 Hz..1 MHz, 1-2-5 steps);
    /// usable while that filter is chosen.
    /// </summary>
    public class ProbeOptionsLowCutoffFrequencyViewModel : ViewModelBase
    {
        private readonly CustomProbeDraft _draft;

        public ProbeOptionsLowCutoffFrequencyViewModel(CustomProbeDraft draft)
        {
            _draft = draft;
            // A zero or negative stored cutoff starts at 1000 Hz.
            if (_draft.LowCutoffFrequency <= 0) _draft.LowCutoffFrequency = 1000;
            IncreaseCommand = new RelayCommand(() => Set(ChannelLowPassFilterOptionViewModel.StepOneTwoFive(_draft.LowCutoffFrequency, +1)), () => Enabled);
            DecreaseCommand = new RelayCommand(() => Set(ChannelLowPassFilterOptionViewModel.StepOneTwoFive(_draft.LowCutoffFrequency, -1)), () => Enabled);
            _draft.PropertyChanged += OnDraftChanged;
        }

        public bool Enabled => _draft.SoftwareFilter == "LowPass";

        public EngineeringNumber Threshold
        {
            get => ChannelValues.Number(_draft.LowCutoffFrequency, "Hz");
            set
            {
                if (value != null) Set(value.Value);
            }
        }

        public Range<EngineeringNumber> Range => ChannelValues.Range(1, 1e6, "Hz");

        public ICommand IncreaseCommand { get; }

        public ICommand DecreaseCommand { get; }

        private void Set(double hz)
        {
            // Clamp before storing: 2e6 becomes 1e6, and 0.5 becomes 1.
            _draft.LowCutoffFrequency = System.Math.Max(1, System.Math.Min(1e6, hz));
            RaisePropertyChanged(nameof(Threshold));
        }

        private void OnDraftChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a software filter change alters Enabled. The cast to RelayCommand holds because
            // both commands are built as such in the constructor.
            if (e.PropertyName != nameof(CustomProbeDraft.SoftwareFilter)) return;
            RaisePropertyChanged(nameof(Enabled));
            ((RelayCommand)IncreaseCommand).RaiseCanExecuteChanged();
            ((RelayCommand)DecreaseCommand).RaiseCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _draft.PropertyChanged -= OnDraftChanged;
            base.Dispose(disposing);
        }
    }
}
