using Velbebex.MVVM.Base;

namespace Velbebex.Services.Dialogs
{
    /// <summary>Shows the view of a view model as a dialog or window.</summary>
    public interface IDialogService
    {
        /// <summary>Shows the view modally and returns how it ended; callable from any thread.</summary>
        Result ShowModal(ViewModelBase viewModel);

        /// <summary>Shows the view as a modeless window.</summary>
        void Show(ViewModelBase viewModel);
    }
}
