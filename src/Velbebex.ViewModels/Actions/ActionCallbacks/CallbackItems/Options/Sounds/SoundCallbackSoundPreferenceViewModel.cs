/*
 * Builds the sound callback's list of choices: one item per built-in sound, followed by the
 * custom-file choice. Each built-in item gets a resource key made from a fixed prefix and the
 * sound's name, and it turns that key back into the sound name when it is selected. All items
 * share the same callback, so selecting one updates the rest through the callback's change events.
 * Dispose disposes every item.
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
    /// The sound callback's choices: the built-in sounds and a custom WAV file.
    /// </summary>
    public class SoundCallbackSoundPreferenceViewModel : ViewModelBase
    {
        public SoundCallbackSoundPreferenceViewModel(PlaySoundCallback callback)
        {
            // Only the Name of each tuple is used here; the Frequency is ignored.
            foreach ((string Name, double Frequency) sound in PlaySoundCallback.BuiltInSounds)
            {
                // For the name "Beep" the key is "Actions.Callback_Sound_Beep", and the item's
                // BuiltInName takes back the text after the last underscore.
                SoundSelectionChoices.Add(new SoundPreferenceItemViewModel(callback, "Actions.Callback_Sound_" + sound.Name));
            }
            // The custom-file choice is always last, after all built-in sounds.
            SoundSelectionChoices.Add(new SoundCustomFilePreferenceViewModel(callback));
        }

        public ObservableCollection<SoundPreferenceItemViewModel> SoundSelectionChoices { get; } = new ObservableCollection<SoundPreferenceItemViewModel>();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (SoundPreferenceItemViewModel item in SoundSelectionChoices)
                {
                    item.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
