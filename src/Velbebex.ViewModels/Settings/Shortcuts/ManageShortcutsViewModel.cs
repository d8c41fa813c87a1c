using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Helpers;

namespace Velbebex.ViewModels.Settings.Shortcuts
{
    /// <summary>
    /// The lightbox that lists the shortcut configurations and, by category, each command of the
    /// chosen one with its key binding. Choosing a configuration makes it drive the keyboard at
    /// once; OK closes the lightbox keeping it, Cancel closes it going back to the configuration
    /// it opened with.
    /// </summary>
    public class ManageShortcutsViewModel : ViewModelBase, ILightboxViewModel
    {
        private readonly KeyboardShortcutsModel _model;
        private readonly string _initialConfiguration;

        public ManageShortcutsViewModel(KeyboardShortcutsModel model)
        {
            _model = model ?? KeyboardShortcutsModel.Instance;
            _initialConfiguration = _model.Current;
            ShortcutConfigurationChoices = new ObservableCollection<string>(_model.ConfigurationNames);
            Ok = new RelayCommand(() => Lightboxes.Close(this));
            Cancel = new RelayCommand(() =>
            {
                ShortcutConfiguration = _initialConfiguration;
                Lightboxes.Close(this);
            });
            Fill();
        }

        public string TitleResourceString => "Shortcuts.Title";

        public ObservableCollection<string> ShortcutConfigurationChoices { get; }

        public string ShortcutConfiguration
        {
            get => _model.Current;
            set
            {
                if (value == _model.Current) return;
                _model.Current = value;
                Fill();
                RaisePropertyChanged();
            }
        }

        /// <summary>The chosen configuration's commands, by category.</summary>
        public ObservableCollection<ShortcutsCategoryViewModel> Categories { get; } = new ObservableCollection<ShortcutsCategoryViewModel>();

        public ICommand Ok { get; }

        public ICommand Cancel { get; }

        private void Fill()
        {
            foreach (var category in Categories) category.Dispose();
            Categories.Clear();
            foreach (var group in _model.CurrentShortcuts.GroupBy(s => s.Category))
            {
                var category = new ShortcutsCategoryViewModel(group.Key);
                foreach (var shortcut in group) category.Shortcuts.Add(new ShortcutsItemViewModel(shortcut.Name, shortcut.Binding));
                Categories.Add(category);
            }
        }
    }
}
