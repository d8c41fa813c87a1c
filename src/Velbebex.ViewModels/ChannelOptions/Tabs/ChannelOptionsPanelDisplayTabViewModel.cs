/*
 * Display tab of the channel panel, which builds four child view models over the same channel
 * settings object, so each edits that one channel directly. The tab owns the children: it creates
 * them in the constructor and disposes them with itself. Callers reach them only through these
 * properties.
 */
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Tabs
{
    /// <summary>
    /// The Display tab: name, colour, axis scale and offset, deskew.
    /// </summary>
    public class ChannelOptionsPanelDisplayTabViewModel : ViewModelBase
    {
        public ChannelOptionsPanelDisplayTabViewModel(ChannelSettings channel)
        {
            ChannelNameViewModel = new ChannelNameViewModel(channel);
            ChannelColourViewModel = new ChannelColourViewModel(channel);
            AxisScaleDisplayTabViewModel = new AxisScaleDisplayTabViewModel(channel);
            ChannelDeskewViewModel = new ChannelDeskewOptionViewModel(channel);
        }

        public ChannelNameViewModel ChannelNameViewModel { get; }

        public ChannelColourViewModel ChannelColourViewModel { get; }

        public AxisScaleDisplayTabViewModel AxisScaleDisplayTabViewModel { get; }

        public ChannelDeskewOptionViewModel ChannelDeskewViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Children are disposed first, in the order they were built, and the base last.
                ChannelNameViewModel.Dispose();
                ChannelColourViewModel.Dispose();
                AxisScaleDisplayTabViewModel.Dispose();
                ChannelDeskewViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
