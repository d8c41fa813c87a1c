using System;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;

namespace Velbebex.ViewModels.CaptureSupport
{
    /// <summary>
    /// Joins a toolbar button to its options panel: toggles the panel through the options panel
    /// service and reports whether it is the panel shown.
    /// </summary>
    internal sealed class PanelLink<TPanel> : IDisposable where TPanel : ViewModelBase
    {
        private readonly Action<bool> _openChanged;
        private readonly IDisposable _subscription;

        public PanelLink(Action<bool> openChanged)
        {
            _openChanged = openChanged;
            if (VelbebexIoC.Default.IsRegistered<IOptionsPanelService>())
            {
                _subscription = VelbebexIoC.Default.Resolve<IOptionsPanelService>().CurrentViewModelChanged
                    .Subscribe(new Observer(vm => _openChanged(vm is TPanel)));
            }
        }

        /// <summary>Shows the panel, or closes it when it is already shown.</summary>
        public void Toggle()
        {
            if (!VelbebexIoC.Default.IsRegistered<IOptionsPanelService>())
            {
                return;
            }

            var service = VelbebexIoC.Default.Resolve<IOptionsPanelService>();
            service.Toggle(VelbebexIoC.Default.Resolve<TPanel>());
        }

        public void Dispose() => _subscription?.Dispose();

        private sealed class Observer : IObserver<ViewModelBase>
        {
            private readonly Action<ViewModelBase> _next;

            public Observer(Action<ViewModelBase> next) => _next = next;

            public void OnNext(ViewModelBase value) => _next(value);

            public void OnError(Exception error) { }

            public void OnCompleted() { }
        }
    }
}
