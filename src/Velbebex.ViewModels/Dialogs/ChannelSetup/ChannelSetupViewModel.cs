/*
 * Builds the channel setup question from a list of proposals. Each proposal becomes a row with the
 * channel's name, the input range it would get as a scaled minimum and maximum, and the probe
 * name. Yes writes each proposal's probe, range and label into its channel and then finishes. No
 * and Cancel only finish. HasFinished signals that the dialog is done.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs.ChannelSetup
{
    /// <summary>
    /// Asks whether to set the channels up as proposed (e.g. for a channel label): Yes applies the
    /// proposed probe, range and label to each channel; No and Cancel leave them.
    /// </summary>
    public class ChannelSetupViewModel : ViewModelBase
    {
        private readonly IReadOnlyList<ChannelSetupProposal> _proposals;
        private bool _hasFinished;

        public ChannelSetupViewModel(IReadOnlyList<ChannelSetupProposal> proposals)
        {
            _proposals = proposals;
            foreach (var p in proposals)
            {
                // Without a proposed probe, the row uses the channel's present probe. Without any
                // probe, it shows plain volts.
                var probe = p.Probe ?? p.Channel.Probe;
                var fs = p.Channel.DeviceFullScaleFor(p.RangeIndex);
                var unit = probe?.Unit ?? "V";
                var min = probe?.Scaling?.ToOutput(-fs) ?? -fs;
                var max = probe?.Scaling?.ToOutput(fs) ?? fs;
                // Min and Max put the ends in order in case the scaling swaps them. For example,
                // ToOutput(-5) = 10 and ToOutput(5) = -10 still show -10 to 10.
                ChannelItems.Add(new ChannelItemViewModel(p.Channel.Name,
                    new EngineeringNumber(System.Math.Min(min, max), unit).ToString(3),
                    new EngineeringNumber(System.Math.Max(min, max), unit).ToString(3),
                    probe?.Name ?? string.Empty));
            }

            Yes = new RelayCommand(Apply);
            No = new RelayCommand(() => HasFinished = true);
            Cancel = new RelayCommand(() => HasFinished = true);
        }

        public ObservableCollection<ChannelItemViewModel> ChannelItems { get; } = new ObservableCollection<ChannelItemViewModel>();

        public string DialogHeader => "Channel.ChannelSetupHeader";

        public string Message => "Channel.ChannelSetupMessage";

        public string SampleRateMessage => "Channel.ChannelSetupSampleRateMessage";

        public string TimebaseMessage => "Channel.ChannelSetupTimebaseMessage";

        public ICommand Yes { get; }

        public ICommand No { get; }

        public ICommand Cancel { get; }

        public bool HasFinished
        {
            get => _hasFinished;
            private set => SetProperty(ref _hasFinished, value);
        }

        private void Apply()
        {
            foreach (var p in _proposals)
            {
                // Probe and label keep their present values when the proposal leaves them null.
                // The range is always written.
                if (p.Probe != null) p.Channel.Probe = p.Probe;
                // An Off channel is switched to Manual mode before its range is set.
                if (p.Channel.Mode == ChannelMode.Off) p.Channel.Mode = ChannelMode.Manual;
                p.Channel.RangeIndex = p.RangeIndex;
                if (p.Label != null) p.Channel.Label = p.Label;
            }

            HasFinished = true;
        }
    }
}
