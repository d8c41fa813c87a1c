/*
 * Keeps the options panel's view model in a BehaviorSubject, so new subscribers get the current
 * value at once and CurrentViewModel reads it back. Show swaps the value under a lock and then
 * tells the replaced view model it was closed; Toggle and Close both go through Show.
 */
using System;
using System.Reactive.Subjects;
using Velbebex.MVVM.Base;

namespace Velbebex.Services.OptionsPanel
{
    /// <summary>
    /// Holds the view model that the options panel shows. One instance serves the whole program
    /// (<see cref="Instance"/>), and it is registered as <see cref="IOptionsPanelService"/>.
    /// </summary>
    public sealed class OptionsPanelService : IOptionsPanelService
    {
        private static readonly Lazy<OptionsPanelService> _instance = new Lazy<OptionsPanelService>(() => new OptionsPanelService());
        /// <summary>
        /// The subject starts with null, which means the panel is closed.
        /// </summary>
        private readonly BehaviorSubject<ViewModelBase> _current = new BehaviorSubject<ViewModelBase>(null);
        private readonly object _sync = new object();

        public static OptionsPanelService Instance => _instance.Value;

        public ViewModelBase CurrentViewModel => _current.Value;

        public IObservable<ViewModelBase> CurrentViewModelChanged => _current;

        public void Show(ViewModelBase viewModel)
        {
            ViewModelBase previous;
            lock (_sync)
            {
                previous = _current.Value;
                // Showing the same instance again is a no-op: nothing is published and OnClosed is
                // not called.
                if (ReferenceEquals(previous, viewModel))
                {
                    return;
                }
                // Subscribers are notified inside the lock, so concurrent calls publish in the
                // order they take it.
                _current.OnNext(viewModel);
            }

            (previous as OptionsPanelViewModelBase)?.OnClosed();
        }

        public void Toggle(ViewModelBase viewModel)
        {
            // A null argument never counts as shown, so Toggle(null) goes to Show(null), which
            // closes the panel.
            if (viewModel != null && ReferenceEquals(CurrentViewModel, viewModel))
            {
                Close();
            }
            else
            {
                Show(viewModel);
            }
        }

        public void Close() => Show(null);
    }
}
