using System;
using System.Windows.Input;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// One source button of a channel (or window) choice row: selected while the owner's channel is this one;
    /// pressing it selects it.
    /// </summary>
    public class MeasurementSourceItemViewModel : SynchronizedChoiceItemViewModelBase
    {
        private readonly string _name;
        private readonly Func<bool> _isSelected;
        private readonly ICommand _select;

        public MeasurementSourceItemViewModel(string name, Func<bool> isSelected, Action select)
        {
            _name = name;
            _isSelected = isSelected;
            _select = new RelayCommand(select);
        }

        public override string Name => _name;

        public override bool IsSelected => _isSelected();

        public override bool IsEnabled => true;

        public override ICommand Select => _select;

        /// <summary>Tells the button to read IsSelected again.</summary>
        public void Refresh() => RaisePropertyChanged(nameof(IsSelected));
    }
}
