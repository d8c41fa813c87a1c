/*
 * Offers the names of ActionSavePreference as text choices and maps the chosen text back to the
 * save callback's Preference. The choice list is filled once from the enum's names, and the
 * selection is the enum value's text, so a binding can match the two by string. A change on the
 * callback invalidates the view model so the selection follows it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Save
{
    /// <summary>
    /// Whether the save callback writes a new numbered file each time or overwrites one file.
    /// </summary>
    public class SaveCallbackSavePreferenceViewModel : ViewModelBase
    {
        private readonly SaveBufferCallback _callback;

        public SaveCallbackSavePreferenceViewModel(SaveBufferCallback callback)
        {
            _callback = callback ?? throw new ArgumentNullException(nameof(callback));
            _callback.PropertyChanged += OnCallbackChanged;
            // Enum.GetNames yields the names in the enum's value order, and the list never changes
            // later.
            foreach (string name in Enum.GetNames(typeof(ActionSavePreference)))
            {
                SavePreferenceChoices.Add(name);
            }
        }

        public ObservableCollection<string> SavePreferenceChoices { get; } = new ObservableCollection<string>();

        public string SavePreference
        {
            get => _callback.Preference.ToString();
            set
            {
                // Text that doesn't parse leaves the preference unchanged without an error;
                // Enum.TryParse also accepts numeric text such as "1" and is case-sensitive with
                // this overload.
                if (Enum.TryParse(value, out ActionSavePreference preference))
                {
                    _callback.Preference = preference;
                }
            }
        }

        /// <summary>
        /// Reacts to any property of the callback, not only Preference, and stays quiet after
        /// disposal.
        /// </summary>
        private void OnCallbackChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                Invalidate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _callback.PropertyChanged -= OnCallbackChanged;
            }
            base.Dispose(disposing);
        }
    }
}
