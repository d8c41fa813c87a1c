using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Base
{
    /// <summary>
    /// One button of a choice row (e.g. a channel source): its name, whether it is the current
    /// choice, whether it can be chosen, and the command that chooses it.
    /// </summary>
    public abstract class SynchronizedChoiceItemViewModelBase : ViewModelBase
    {
        public abstract string Name { get; }

        public abstract bool IsSelected { get; }

        public abstract bool IsEnabled { get; }

        public abstract ICommand Select { get; }
    }
}
