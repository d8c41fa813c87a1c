/*
 * Adapts OptionsPanelFrame for view-model-backed panels: a fixed 210 width, a beta icon whenever
 * the view model's BetaFeature text is non-empty, and keyboard focus taken on any mouse release
 * that is not inside a popover grab.
 */
using Gdk;
using Gtk;
using Velbebex;
using Velbebex.Services.OptionsPanel;

namespace GarraRioViews
{
    abstract class OptionsPanelViewBase<T> : OptionsPanelFrame where T : OptionsPanelViewModelBase
    {
        protected OptionsPanelViewBase(T viewModel, bool showChannelColor = false) : base(210, !string.IsNullOrEmpty(viewModel.BetaFeature), showChannelColor)
        {
            CanFocus = true;
        }

        protected override bool OnButtonReleaseEvent(EventButton buttonEvent)
        {
            if (!(Gtk.Grab.Current is Popover))
            {
                HasFocus = true;
            }

            return base.OnButtonReleaseEvent(buttonEvent);
        }
    }
}
