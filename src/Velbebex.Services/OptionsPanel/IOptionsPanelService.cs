using System;
using Velbebex.MVVM.Base;

namespace Velbebex.Services.OptionsPanel
{
    /// <summary>
    /// Chooses which view model the options panel of the main window shows. There is at most one
    /// at a time; showing another replaces it.
    /// </summary>
    public interface IOptionsPanelService
    {
        /// <summary>The view model shown now, or null when the panel is closed.</summary>
        ViewModelBase CurrentViewModel { get; }

        /// <summary>Raised with the new view model (null when closed) each time it changes.</summary>
        IObservable<ViewModelBase> CurrentViewModelChanged { get; }

        /// <summary>Shows the given view model; null closes the panel.</summary>
        void Show(ViewModelBase viewModel);

        /// <summary>Shows the given view model, or closes the panel when it is already shown.</summary>
        void Toggle(ViewModelBase viewModel);

        /// <summary>Closes the panel.</summary>
        void Close();
    }
}
