/*
 * One software filter choice: the text the draft stores for it, a selection state read through a
 * closure over the draft, and a command that runs the owner's select action.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options
{
    /// <summary>
    /// One software filter choice of the probe options ("None" or "LowPass").
    /// </summary>
    public class SoftwareFilterSelectionItemViewModel : ViewModelBase
    {
        private readonly Func<bool> _isSelected;

        public SoftwareFilterSelectionItemViewModel(string softwareFilter, Func<bool> isSelected, Action select)
        {
            SoftwareFilterAsText = softwareFilter;
            _isSelected = isSelected;
            SelectSoftwareFilterCommand = new RelayCommand(select);
        }

        public string SoftwareFilterAsText { get; }

        public bool IsSelected => _isSelected();

        public ICommand SelectSoftwareFilterCommand { get; }

        /// <summary>
        /// The owner calls this after any choice, since IsSelected cannot notice draft changes by
        /// itself.
        /// </summary>
        public void Refresh() => RaisePropertyChanged(nameof(IsSelected));
    }
}
