namespace Velbebex.ViewModels.VirtualChannels
{
    /// <summary>
    /// A view model that belongs to a virtual channel and knows its group in the properties
    /// sheet, so the sheet can show and remove that group.
    /// </summary>
    public interface IVirtualChannelOptionsViewModel
    {
        IVirtualChannelGroupViewModelBase VirtualChannelGroupViewModel { get; }
    }
}
