namespace Velbebex.ViewModels.VirtualChannels
{
    /// <summary>
    /// A virtual channel's group in the properties sheet (maths channel, reference waveform,
    /// serial decoder, DeepMeasure, ...), found by its channel index.
    /// </summary>
    public interface IVirtualChannelGroupViewModelBase
    {
        /// <summary>The index that tells the virtual channel apart from the others of its kind.</summary>
        int ChannelIndex { get; }

        /// <summary>The name shown in the group's header.</summary>
        string VirtualChannelName { get; }
    }
}
