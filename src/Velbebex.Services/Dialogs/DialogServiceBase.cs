using System;
using Velbebex.Common.Types.Events;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;

namespace Velbebex.Services.Dialogs
{
    /// <summary>
    /// The toolkit-independent part of a dialog service: argument checks and the shared services
    /// (synchronizer, view locator, event publisher). A toolkit supplies the two PlatformSpecific
    /// methods; a disposed view model is not shown.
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

            return viewModel.IsDisposed ? Result.None : PlatformSpecificShowModal(viewModel);
        }

        public void Show(ViewModelBase viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            if (!viewModel.IsDisposed)
            {
                PlatformSpecificShow(viewModel);
            }
        }

        protected abstract Result PlatformSpecificShowModal(ViewModelBase viewModel);

        protected abstract void PlatformSpecificShow(ViewModelBase viewModel);
    }
}
