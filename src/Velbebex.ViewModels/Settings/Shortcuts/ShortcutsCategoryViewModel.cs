using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Settings.Shortcuts
{
    /// <summary>A group of shortcuts, e.g. "Capture", listed under the string "Shortcuts.&lt;Category&gt;".</summary>
    public class ShortcutsCategoryViewModel : ViewModelBase
    {
        public ShortcutsCategoryViewModel(string category)
        {
            Category = category;
        }

        public string Category { get; }

        public ObservableCollection<ShortcutsItemViewModel> Shortcuts { get; } = new ObservableCollection<ShortcutsItemViewModel>();
    }
}
