/*
 * Builds the channels tab of one digital group from three child view models (enable, pins and
 * delete), all over the same group. The tab owns the children, and disposing the tab disposes each
 * of them.
 */
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.DigitalChannels.Groups;

namespace Velbebex.ViewModels.DigitalChannels.Tabs
{
    /// <summary>
    /// Channels tab of a digital group: enable, pins, delete.
    /// </summary>
    public class DigitalGroupChannelTabViewModel : ViewModelBase
    {
        public DigitalGroupChannelTabViewModel(ChannelSettingsModel model, DigitalGroup group)
        {
            GroupEnableViewModel = new DigitalGroupEnableViewModel(group);
            // The pins and delete children also take the channel settings model, which the enable
            // child does not.
            GroupPinsViewModel = new DigitalGroupPinsViewModel(model, group);
            GroupDeleteViewModel = new DigitalGroupDeleteViewModel(model, group);
        }

        public DigitalGroupEnableViewModel GroupEnableViewModel { get; }

        public DigitalGroupPinsViewModel GroupPinsViewModel { get; }

        public DigitalGroupDeleteViewModel GroupDeleteViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                GroupEnableViewModel.Dispose();
                GroupPinsViewModel.Dispose();
                GroupDeleteViewModel.Dispose();
            }

            // The children are disposed before the base class runs its own dispose.
            base.Dispose(disposing);
        }
    }
}
