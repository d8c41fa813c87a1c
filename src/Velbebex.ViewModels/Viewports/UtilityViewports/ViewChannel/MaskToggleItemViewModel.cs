/*
 * One mask's show/hide button. Toggle flips IsMaskVisible and then passes this item to the
 * optional callback, and the command can run only while IsAvailable is true.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel
{
    /// <summary>One mask's button in the selected view: shows or hides the mask there.</summary>
    public class MaskToggleItemViewModel : ViewModelBase
    {
        private bool _isMaskVisible;
        /// <summary>
        /// Starts available; MaskToggleViewModel clears it when no view was selected at rebuild.
        /// </summary>
        private bool _isAvailable = true;

        public MaskToggleItemViewModel(string name, bool isMaskVisible, Action<MaskToggleItemViewModel> toggled = null)
        {
            Name = name;
            _isMaskVisible = isMaskVisible;
            // The second lambda is the command's can-execute test, read from IsAvailable each time
            // it is queried.
            Toggle = new RelayCommand(() =>
            {
                IsMaskVisible = !IsMaskVisible;
                toggled?.Invoke(this);
            }, () => IsAvailable);
        }

        public string Name { get; }

        public bool IsMaskVisible
        {
            get => _isMaskVisible;
            set => SetProperty(ref _isMaskVisible, value);
        }

        public bool IsAvailable
        {
            get => _isAvailable;
            set => SetProperty(ref _isAvailable, value);
        }

        public ICommand Toggle { get; }
    }
}
