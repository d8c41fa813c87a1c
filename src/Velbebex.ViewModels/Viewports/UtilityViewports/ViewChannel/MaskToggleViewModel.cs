using System.Collections.Generic;
using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel
{
    /// <summary>
    /// The masks that can be shown in the selected view, one button each. The masks area gives
    /// their names through <see cref="SetMasks"/>.
    /// </summary>
    public class MaskToggleViewModel : ViewModelBase
    {
        private readonly Dictionary<string, bool> _shown = new Dictionary<string, bool>();
        private bool _isContextHelpVisible = true;

        public ObservableCollection<MaskToggleItemViewModel> MaskToggleItems { get; } = new ObservableCollection<MaskToggleItemViewModel>();

        public bool IsContextHelpVisible
        {
            get => _isContextHelpVisible;
            set => SetProperty(ref _isContextHelpVisible, value);
        }

        public bool IsShown(string mask) => !_shown.TryGetValue(mask, out var shown) || shown;

        public void SetMasks(IEnumerable<string> masks)
        {
            MaskToggleItems.Clear();
            foreach (var mask in masks)
            {
                MaskToggleItems.Add(new MaskToggleItemViewModel(mask, IsShown(mask), item => _shown[item.Name] = item.IsMaskVisible));
            }
        }
    }
}
