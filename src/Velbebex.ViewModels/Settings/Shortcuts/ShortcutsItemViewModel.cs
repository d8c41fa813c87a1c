using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Settings.Shortcuts
{
    /// <summary>One command of a shortcut configuration with its key binding.</summary>
    public class ShortcutsItemViewModel : ViewModelBase
    {
        public ShortcutsItemViewModel(string name, string binding)
        {
            Name = name;
            Binding = binding;
        }

        /// <summary>The command's name; its label is the string "Shortcuts.&lt;Name&gt;".</summary>
        public string Name { get; }

        /// <summary>The key binding, e.g. "Ctrl+S".</summary>
        public string Binding { get; }
    }
}
