/*
 * One toggle button for a data source. Its Toggle command flips Enabled and then passes this item
 * to the owner's callback, so the owner reads the new state from Enabled.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel
{
    /// <summary>One source button (e.g. channel A) of a view's source toggles: on when shown in the view.</summary>
    public class DataSourceToggleItemViewModel : ViewModelBase
    {
        private readonly Action<DataSourceToggleItemViewModel> _toggled;
        private bool _enabled;

        public DataSourceToggleItemViewModel(string name, bool enabled, Action<DataSourceToggleItemViewModel> toggled)
        {
            Name = name;
            _enabled = enabled;
            _toggled = toggled;
            // The flip happens before the callback so the handler sees the new value; with a null
            // callback the command only flips the flag.
            Toggle = new RelayCommand(() =>
            {
                Enabled = !Enabled;
                _toggled?.Invoke(this);
            });
        }

        public string Name { get; }

        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        public ICommand Toggle { get; }
    }
}
