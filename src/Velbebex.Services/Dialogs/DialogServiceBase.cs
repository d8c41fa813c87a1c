using System;
using Velbebex.Common.Types.Events;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;

namespace Velbebex.Services.Dialogs
{
    /// <summary>
    /// The toolkit-independent part of a dialog service: argument checks and the shared services
    /// (synchronizer, view locator, event publisher). A toolkit supplies the two PlatformSpecific
    /// methods; a disposed view model is not shown. A lightbox view model whose view is not a window
    /// opens in the main window's overlay through <see cref="LightboxModel"/>; a modal dialog dims
    /// the main window while it runs (the lightbox opening and closing events around it).
    /// </summary>
    public abstract class DialogServiceBase : IDialogService
    {
        private ISynchronizer _synchronizer;
        private IViewLocator _viewLocator;

        protected DialogServiceBase(IEventPublisher eventPublisher)
        {
            EventPublisher = eventPublisher;
        }

        protected IEventPublisher EventPublisher { get; }

        protected ISynchronizer Synchronizer =>
            _synchronizer ??= VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);

        protected IViewLocator ViewLocator =>
            _viewLocator ??= VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

        public Result ShowModal(ViewModelBase viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            if (viewModel.IsDisposed)
            {
                return Result.None;
            }

            if (IsOverlayLightbox(viewModel))
            {
                LightboxModel.Instance.Open((ILightboxViewModel)viewModel);
                return Result.None;
            }

            // Over an open lightbox the window is dimmed already, and the closing event would close it.
            var dim = EventPublisher != null && !LightboxModel.Instance.IsOpen;
            var result = Result.None;
            if (dim)
            {
                EventPublisher.Publish(LightboxOpeningEvent.CreateOpeningEvent(viewModel));
            }

            try
            {
                result = PlatformSpecificShowModal(viewModel);
            }
            finally
            {
                if (dim)
                {
                    EventPublisher.Publish(LightboxClosingEvent.CreateClosingEvent(result));
                }
            }

            return result;
        }

        public void Show(ViewModelBase viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            if (viewModel.IsDisposed)
            {
                return;
            }

            if (IsOverlayLightbox(viewModel))
            {
                LightboxModel.Instance.Open((ILightboxViewModel)viewModel);
            }
            else
            {
                PlatformSpecificShow(viewModel);
            }
        }

        /// <summary>A lightbox view model whose view is a widget for the overlay rather than a window of its own.</summary>
        private bool IsOverlayLightbox(ViewModelBase viewModel)
        {
            if (viewModel is not ILightboxViewModel)
            {
                return false;
            }

            var viewType = ViewLocator.GetViewType(viewModel.GetType());
            return viewType != null && !typeof(Gtk.Window).IsAssignableFrom(viewType);
        }

        protected abstract Result PlatformSpecificShowModal(ViewModelBase viewModel);

        protected abstract void PlatformSpecificShow(ViewModelBase viewModel);
    }
}
