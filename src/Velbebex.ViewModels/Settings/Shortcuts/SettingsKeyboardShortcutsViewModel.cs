/*
 * Gives the keyboard shortcuts preference one command. Each run builds a new
 * ManageShortcutsViewModel over the given model and passes it to Lightboxes.Open. Nothing is
 * subscribed, so Dispose has nothing extra to remove.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Helpers;

namespace Velbebex.ViewModels.Settings.Shortcuts
{
    /// <summary>The keyboard shortcuts preference: its button opens the manage-shortcuts lightbox.</summary>
    public class SettingsKeyboardShortcutsViewModel : ViewModelBase
    {
        public SettingsKeyboardShortcutsViewModel(KeyboardShortcutsModel model)
        {
            // A fresh view model is created for every opening, so no editing state is carried
            // between openings.
            OpenManageLightbox = new RelayCommand(() => Lightboxes.Open(new ManageShortcutsViewModel(model)));
        }

        public ICommand OpenManageLightbox { get; }
    }
}
