using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>A button of the add section: its caption, whether its source has data, and the command that snapshots it.</summary>
    public abstract class AddButtonViewModelBase : ViewModelBase
    {
        public abstract string Name { get; }
        public abstract bool IsDataAvailable { get; }
        public abstract ICommand CreateReferenceWaveform { get; }
    }
}
