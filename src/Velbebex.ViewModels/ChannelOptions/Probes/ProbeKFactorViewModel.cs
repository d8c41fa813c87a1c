/*
 * Edits the channel's k-factor as an engineering number with no unit, and steps it with the same
 * 1-2-5 rule as the low-pass cutoff, so 1 goes up to 2 and down to 0.5.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// The user gain factor of a probe that has one (current clamps), 0.001..1000 in 1-2-5 steps.
    /// </summary>
    public class ProbeKFactorViewModel : ChannelViewModelBase
    {
        public ProbeKFactorViewModel(ChannelSettings channel)
            : base(channel)
        {
            IncreaseKFactor = new RelayCommand(() => Channel.KFactor = ChannelLowPassFilterOptionViewModel.StepOneTwoFive(Channel.KFactor, +1));
            DecreaseKFactor = new RelayCommand(() => Channel.KFactor = ChannelLowPassFilterOptionViewModel.StepOneTwoFive(Channel.KFactor, -1));
        }

        public EngineeringNumber KFactor
        {
            get => ChannelValues.Number(Channel.KFactor, string.Empty);
            set
            {
                // A null value leaves the k-factor unchanged.
                if (value != null) Channel.KFactor = value.Value;
            }
        }

        public Range<EngineeringNumber> KFactorRange => ChannelValues.Range(0.001, 1000, string.Empty);

        public ICommand IncreaseKFactor { get; }

        public ICommand DecreaseKFactor { get; }

        /// <summary>
        /// False when the channel has no probe or its probe has no gain factor.
        /// </summary>
        public bool IsAvailable => Channel.Probe != null && Channel.Probe.HasKFactor;
    }
}
