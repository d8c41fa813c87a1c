using System;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Shows the channel area's dialogs (zero offset, probe mismatch, channel setup, probe editor)
    /// through <see cref="Presenter"/> when set, else lightboxes through the lightbox model and other dialogs through the registered dialog service; without
    /// either, <see cref="Show"/> returns false and the caller goes on without asking.
    /// </summary>
    public static class ChannelDialogs
    {
        /// <summary>Shows a dialog's view model (non-blocking).</summary>
        public static Action<ViewModelBase> Presenter { get; set; }

        public static bool Show(ViewModelBase dialogViewModel) => Present(dialogViewModel, service => service.Show(dialogViewModel));

        /// <summary>
        /// Runs a dialog until it closes; for the zero offset dialogs, whose views only hide when
        /// they are done and leave their disposal to the one who ran them.
        /// </summary>
        public static bool ShowModal(ViewModelBase dialogViewModel) => Present(dialogViewModel, service => service.ShowModal(dialogViewModel));

        private static bool Present(ViewModelBase dialogViewModel, Action<IDialogService> show)
        {
            var presenter = Presenter;
            if (presenter != null)
            {
                presenter(dialogViewModel);
                return true;
            }

            if (dialogViewModel is ILightboxViewModel lightbox)
            {
                LightboxModel.Instance.Open(lightbox);
                return true;
            }

            if (!VelbebexIoC.Default.IsRegistered<IDialogService>()) return false;
            show(VelbebexIoC.Default.Resolve<IDialogService>());
            return true;
        }
    }
}
