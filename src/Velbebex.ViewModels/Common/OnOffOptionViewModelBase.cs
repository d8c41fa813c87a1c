using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Common
{
    /// <summary>An option switched by an On and an Off button.</summary>
    public abstract class OnOffOptionViewModelBase : ViewModelBase
    {
        protected OnOffOptionViewModelBase()
        {
            OnCommand = new RelayCommand(() => SetOn(true));
            OffCommand = new RelayCommand(() => SetOn(false));
        }

        public ICommand OnCommand { get; }

        public ICommand OffCommand { get; }

        /// <summary>Whether the option is on.</summary>
        protected abstract bool IsOn { get; set; }

        private void SetOn(bool on)
        {
            if (IsOn == on) return;
            IsOn = on;
            Invalidate();
        }
    }
}
