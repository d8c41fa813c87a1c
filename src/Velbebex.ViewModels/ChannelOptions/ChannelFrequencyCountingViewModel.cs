/*
 * Switches frequency counting on and off and owns the thresholds view model for the same channel,
 * which it disposes along with itself.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Frequency counting on/off with its thresholds (the ranges view model).
    /// </summary>
    public class ChannelFrequencyCountingViewModel : ChannelViewModelBase
    {
        public ChannelFrequencyCountingViewModel(ChannelSettings channel)
            : base(channel)
        {
            Enable = new RelayCommand(() => Channel.FrequencyCounting = true);
            Disable = new RelayCommand(() => Channel.FrequencyCounting = false);
            // Shares this view model's channel, so both follow the same ChannelSettings.
            RangesViewModel = new ChannelFrequencyCountingRangesViewModel(channel);
        }

        public ICommand Enable { get; }

        public ICommand Disable { get; }

        public bool IsEnabled => Channel.FrequencyCounting;

        public bool IsDisabled => !Channel.FrequencyCounting;

        /// <summary>
        /// Constantly true; availability is decided by IsAvailable instead.
        /// </summary>
        public bool IsSupported => true;

        /// <summary>
        /// Shown only for a channel that is both available and enabled.
        /// </summary>
        public bool IsAvailable => Channel.IsAvailable && Channel.IsEnabled;

        public string TooltipId => "ContextHelp.FrequencyCounting";

        public ChannelFrequencyCountingRangesViewModel RangesViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) RangesViewModel.Dispose();
            base.Dispose(disposing);
        }
    }
}
