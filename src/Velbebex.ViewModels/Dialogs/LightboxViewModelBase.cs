using System.Windows.Input;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Helpers;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Base of a lightbox with OK and Cancel: OK runs <see cref="OnOk"/> and closes it when that
    /// succeeds; Cancel closes it.
    /// </summary>
    public abstract class LightboxViewModelBase : ViewModelBase, ILightboxViewModel
    {
        protected LightboxViewModelBase()
        {
            OK = new RelayCommand(() =>
            {
                if (OnOk()) Close();
            }, CanOk);
            Cancel = new RelayCommand(Close);
        }

        /// <summary>The string key of the lightbox's title.</summary>
        public abstract string TitleResourceString { get; }

        public ICommand OK { get; }

        public ICommand Cancel { get; }

        /// <summary>Whether the lightbox has been closed.</summary>
        public bool IsClosed { get; private set; }

        /// <summary>Does what OK means; returns whether the lightbox may close.</summary>
        protected abstract bool OnOk();

        protected virtual bool CanOk() => true;

        protected void RaiseCanOkChanged() => ((RelayCommand)OK).RaiseCanExecuteChanged();

        protected void Close()
        {
            IsClosed = true;
            Lightboxes.Close(this);
        }
    }
}
