/*
 * Options tab of the probe editor, which builds its child option view models over one shared
 * draft. Bandwidth and coupling edit the draft's OptionsChannel, while the cutoff frequency and
 * software filter edit the draft directly. Choosing a filter therefore reaches the cutoff view
 * model only through the draft's property-changed notifications. Auto range is a single draft flag
 * shown as two mirrored booleans, one per button. The tab owns its children and disposes them with
 * itself.
 */
using System.Windows.Input;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options
{
    /// <summary>
    /// Options tab of the custom probe editor: bandwidth limit, coupling, auto range, software filter
    /// and its low cutoff frequency. Always valid.
    /// </summary>
    public class ProbeOptionsViewModel : ValidatingTabViewModelBase
    {
        private readonly CustomProbeDraft _draft;

        public ProbeOptionsViewModel(CustomProbeDraft draft)
            : base("Probes.TabOptions", "IconsImages.TabIcons_ChannelProbes_alpha_152x72")
        {
            _draft = draft;
            BandwidthFilterOptionViewModel = new ChannelBandwidthFilterOptionViewModel(draft.OptionsChannel);
            CouplingOptionViewModel = new ChannelCouplingOptionViewModel(draft.OptionsChannel);
            ProbeOptionsLowCutoffFrequencyViewModel = new ProbeOptionsLowCutoffFrequencyViewModel(draft);
            SoftwareFilterSelectionOptionViewModel = new SoftwareFilterSelectionOptionViewModel(draft);
            SetAutoRangeAsActiveCommand = new RelayCommand(() => SetAutoRange(true));
            SetAutoRangeAsInactiveCommand = new RelayCommand(() => SetAutoRange(false));
        }

        public ChannelBandwidthFilterOptionViewModel BandwidthFilterOptionViewModel { get; }

        public ChannelCouplingOptionViewModel CouplingOptionViewModel { get; }

        public ProbeOptionsLowCutoffFrequencyViewModel ProbeOptionsLowCutoffFrequencyViewModel { get; }

        public SoftwareFilterSelectionOptionViewModel SoftwareFilterSelectionOptionViewModel { get; }

        public ICommand SetAutoRangeAsActiveCommand { get; }

        public ICommand SetAutoRangeAsInactiveCommand { get; }

        public bool AutoRangeActive => _draft.AutoRange;

        public bool AutoRangeInactive => !_draft.AutoRange;

        private void SetAutoRange(bool on)
        {
            _draft.AutoRange = on;
            // Both mirrors are raised together and read the same flag, so the pair of buttons
            // never shows the same state.
            RaisePropertiesChanged(nameof(AutoRangeActive), nameof(AutoRangeInactive));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The cutoff child detaches its draft listener in Dispose, so skipping this would
                // leave it attached to the draft.
                BandwidthFilterOptionViewModel.Dispose();
                CouplingOptionViewModel.Dispose();
                ProbeOptionsLowCutoffFrequencyViewModel.Dispose();
                SoftwareFilterSelectionOptionViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
