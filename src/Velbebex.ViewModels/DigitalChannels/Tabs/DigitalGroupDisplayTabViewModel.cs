/*
 * Builds the display tab of one digital group from four child view models (name, draw style,
 * numeric format and show-channels), each constructed over the same group. The tab owns them and
 * disposes all four when disposed with disposing set to true.
 */
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.DigitalChannels.Groups;

namespace Velbebex.ViewModels.DigitalChannels.Tabs
{
    /// <summary>
    /// Display tab of a digital group: name, draw style, numeric format, show the pins.
    /// </summary>
    public class DigitalGroupDisplayTabViewModel : ViewModelBase
    {
        public DigitalGroupDisplayTabViewModel(DigitalGroup group)
        {
            GroupNameViewModel = new DigitalGroupNameViewModel(group);
            // The draw-style child is exposed under the property name GroupTraceDrawViewModel, so
            // bindings use that name rather than the type's name.
            GroupTraceDrawViewModel = new DigitalGroupDrawStyleViewModel(group);
            GroupNumericFormatViewModel = new DigitalGroupNumericFormatViewModel(group);
            GroupShowChannelsViewModel = new DigitalGroupShowChannelsViewModel(group);
        }

        public DigitalGroupNameViewModel GroupNameViewModel { get; }

        public DigitalGroupDrawStyleViewModel GroupTraceDrawViewModel { get; }

        public DigitalGroupNumericFormatViewModel GroupNumericFormatViewModel { get; }

        public DigitalGroupShowChannelsViewModel GroupShowChannelsViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                GroupNameViewModel.Dispose();
                GroupTraceDrawViewModel.Dispose();
                GroupNumericFormatViewModel.Dispose();
                GroupShowChannelsViewModel.Dispose();
            }

            // The base dispose runs last, after the children.
            base.Dispose(disposing);
        }
    }
}
