using Velbebex.GarraRio.Model.Channels;

namespace Velbebex.ViewModels.Dialogs.ChannelSetup
{
    /// <summary>
    /// What the channel-setup confirmation proposes for one channel.
    /// </summary>
    public sealed class ChannelSetupProposal
    {
        public ChannelSetupProposal(ChannelSettings channel, ProbeDefinition probe, int rangeIndex, string label)
        {
            Channel = channel;
            Probe = probe;
            RangeIndex = rangeIndex;
            Label = label;
        }

        public ChannelSettings Channel { get; }

        /// <summary>The probe to put on the channel, or null to keep its probe.</summary>
        public ProbeDefinition Probe { get; }

        public int RangeIndex { get; }

        /// <summary>The label to give the channel, or null.</summary>
        public string Label { get; }
    }
}
