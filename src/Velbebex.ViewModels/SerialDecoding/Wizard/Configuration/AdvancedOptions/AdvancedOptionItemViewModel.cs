/*
 * Wraps one fixed numeric value so a list of presets can show it and pick it. The owner passes in
 * how to tell whether this value is the current one and how to make it current.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>One preset value of a numeric option (a standard baud rate, a data bit count, …).</summary>
    public class AdvancedOptionItemViewModel : ViewModelBase
    {
        private readonly Func<bool> _isSelected;

        public AdvancedOptionItemViewModel(EngineeringNumber value, Func<bool> isSelected, Action select)
        {
            Value = value;
            _isSelected = isSelected;
            Select = new RelayCommand(() =>
            {
                select();
                // Only this item's IsSelected is raised again here. Items that lose the selection
                // must be refreshed by their owner.
                RaisePropertyChanged(nameof(IsSelected));
            });
        }

        public EngineeringNumber Value { get; }

        public bool IsSelected => _isSelected();

        public ICommand Select { get; }
    }
}
