/*
 * Adapts a name and three delegates into a choice button. Selection and enablement are read by
 * calling the supplied functions, and the command runs the supplied action, so the real state
 * stays with whoever built the item.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Masks
{
    /// <summary>
    /// One channel button of a mask choice row (the editor's source, a mask's applied channel).
    /// </summary>
    public class MaskChannelItemViewModel : SynchronizedChoiceItemViewModelBase
    {
        private readonly string _name;
        private readonly Func<bool> _isSelected;
        private readonly Func<bool> _isEnabled;
        private readonly ICommand _select;

        public MaskChannelItemViewModel(string name, Func<bool> isSelected, Action select, Func<bool> isEnabled = null)
        {
            _name = name;
            _isSelected = isSelected;
            // With no isEnabled function the button is always enabled.
            _isEnabled = isEnabled ?? (() => true);
            _select = new RelayCommand(select);
        }

        public override string Name => _name;

        /// <summary>
        /// Evaluated on every read, so the value shown only changes when the view reads it again.
        /// </summary>
        public override bool IsSelected => _isSelected();

        public override bool IsEnabled => _isEnabled();

        public override ICommand Select => _select;
    }
}
