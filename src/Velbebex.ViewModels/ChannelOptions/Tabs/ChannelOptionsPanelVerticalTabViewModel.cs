/*
 * Vertical tab of the channel panel: builds ten option view models, all over the same channel
 * settings object, so each edits that one channel directly. The tab only composes: it keeps no
 * state of its own, exposes each child for binding, and disposes every child before its base. A
 * child added to the constructor needs a matching line in Dispose.
 */
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Tabs
{
    /// <summary>
    /// The Vertical tab of the channel panel: mode, range, offset, coupling, bandwidth, invert, zero
    /// offset, frequency counting and the probe-specific modes.
    /// </summary>
    public class ChannelOptionsPanelVerticalTabViewModel : ViewModelBase
    {
        public ChannelOptionsPanelVerticalTabViewModel(ChannelSettings channel)
        {
            EnabledViewModel = new ChannelEnabledOptionViewModel(channel);
            RangeOptionsViewModel = new ChannelRangeOptionViewModel(channel);
            AnalogOffsetOptionViewModel = new ChannelAnalogOffsetOptionViewModel(channel);
            // This bandwidth and coupling pair edits the live channel, unlike the probe options
            // tab, which builds the same types on a draft's OptionsChannel.
            BandwidthFilterOptionViewModel = new ChannelBandwidthFilterOptionViewModel(channel);
            CouplingOptionViewModel = new ChannelCouplingOptionViewModel(channel);
            InvertOptionViewModel = new ChannelInvertOptionViewModel(channel);
            ChannelHtPickupProbeModeViewModel = new ChannelHtPickupProbeModeViewModel(channel);
            ChannelZeroOffsetViewModel = new ChannelZeroOffsetViewModel(channel);
            ChannelFrequencyCountingViewModel = new ChannelFrequencyCountingViewModel(channel);
            ChannelAccelerometerAxisSelectViewModel = new ChannelAccelerometerAxisSelectViewModel(channel);
        }

        public ChannelEnabledOptionViewModel EnabledViewModel { get; }

        public ChannelRangeOptionViewModel RangeOptionsViewModel { get; }

        public ChannelAnalogOffsetOptionViewModel AnalogOffsetOptionViewModel { get; }

        public ChannelBandwidthFilterOptionViewModel BandwidthFilterOptionViewModel { get; }

        public ChannelCouplingOptionViewModel CouplingOptionViewModel { get; }

        public ChannelInvertOptionViewModel InvertOptionViewModel { get; }

        public ChannelHtPickupProbeModeViewModel ChannelHtPickupProbeModeViewModel { get; }

        public ChannelZeroOffsetViewModel ChannelZeroOffsetViewModel { get; }

        public ChannelFrequencyCountingViewModel ChannelFrequencyCountingViewModel { get; }

        public ChannelAccelerometerAxisSelectViewModel ChannelAccelerometerAxisSelectViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose in construction order; a missing line here leaves that child undisposed
                // while the tab goes away.
                EnabledViewModel.Dispose();
                RangeOptionsViewModel.Dispose();
                AnalogOffsetOptionViewModel.Dispose();
                BandwidthFilterOptionViewModel.Dispose();
                CouplingOptionViewModel.Dispose();
                InvertOptionViewModel.Dispose();
                ChannelHtPickupProbeModeViewModel.Dispose();
                ChannelZeroOffsetViewModel.Dispose();
                ChannelFrequencyCountingViewModel.Dispose();
                ChannelAccelerometerAxisSelectViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
