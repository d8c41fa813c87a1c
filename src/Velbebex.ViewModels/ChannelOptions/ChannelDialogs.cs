using System;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Shows the channel area's dialogs (zero offset, probe mismatch, channel setup). The start-up
    /// code sets <see cref="Presenter"/> to the dialog service; without one, <see cref="Show"/>
    /// returns false and the caller goes on without asking.
    /// </summary>
    public static class ChannelDialogs
    {
        /// <summary>Shows a dialog's view model (non-blocking).</summary>
        public static Action<ViewModelBase> Presenter { get; set; }

        public static bool Show(ViewModelBase dialogViewModel)
        {
            var presenter = Presenter;
            if (presenter == null) return false;
            presenter(dialogViewModel);
            return true;
        }
    }
}
