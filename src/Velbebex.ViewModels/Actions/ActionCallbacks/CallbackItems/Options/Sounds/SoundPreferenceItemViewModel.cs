/*
 * Represents one built-in sound choice that selects itself on the shared sound callback and
 * reports whether it is the current sound. Its selected state comes entirely from the callback: it
 * is selected when the callback uses no custom file and its BuiltInSound equals this item's name.
 * Selecting writes both properties, and each write raises PropertyChanged, so every item of the
 * list invalidates and the old choice clears. The custom-file choice overrides IsSelected and
 * OnSelect.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds
{
    /// <summary>
    /// One sound choice of the sound callback: a built-in sound (the custom file choice derives
    /// from this).
    /// </summary>
    public class SoundPreferenceItemViewModel : ViewModelBase
    {
        public SoundPreferenceItemViewModel(PlaySoundCallback callback, string soundName)
        {
            Callback = callback ?? throw new ArgumentNullException(nameof(callback));
            SoundName = soundName;
            Select = new RelayCommand(OnSelect);
            Callback.PropertyChanged += OnCallbackChanged;
        }

        protected PlaySoundCallback Callback { get; }

        /// <summary>The resource id of the sound's name.</summary>
        public string SoundName { get; }

        /// <summary>
        /// Evaluated from the callback on every read, with no stored flag, so it can't drift from
        /// the callback's state.
        /// </summary>
        public virtual bool IsSelected => !Callback.UseCustomFile && Callback.BuiltInSound == BuiltInName;

        public ICommand Select { get; }

        /// <summary>The built-in sound's name, e.g. "Beep" (from "Actions.Callback_Sound_Beep").</summary>
        protected string BuiltInName => SoundName?.Substring(SoundName.LastIndexOf('_') + 1);

        protected virtual void OnSelect()
        {
            // UseCustomFile is cleared first, so IsSelected reads true once BuiltInSound has been
            // written.
            Callback.UseCustomFile = false;
            Callback.BuiltInSound = BuiltInName;
        }

        /// <summary>
        /// Every change of the callback, from any item, refreshes this item; nothing happens after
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
                Callback.PropertyChanged -= OnCallbackChanged;
            }
            base.Dispose(disposing);
        }
    }
}
