/*
 * Offers one button per ExtTriggerType value and refreshes both itself and every button on each
 * settings change. This makes the selector appear or hide as the trigger state and source change,
 * and keeps the active type marked as selected. It subscribes in the constructor and unsubscribes
 * in Dispose.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab
{
    /// <summary>Edge or gate of the external trigger input; shown for the external source.</summary>
    public class SignalGeneratorExtTriggerTypeViewModel : ViewModelBase
    {
        private readonly SignalGeneratorSettings _settings;

        public SignalGeneratorExtTriggerTypeViewModel(SignalGeneratorSettings settings)
        {
            _settings = settings;
            // The buttons follow the order of the enum's underlying values, as returned by
            // Enum.GetValues.
            foreach (ExtTriggerType t in Enum.GetValues(typeof(ExtTriggerType)))
            {
                AvailableExtTriggerTypes.Add(new SignalGeneratorExtTriggerTypeChoiceViewModel(settings, t));
            }

            _settings.Changed += OnChanged;
        }

        public ObservableCollection<SignalGeneratorExtTriggerTypeChoiceViewModel> AvailableExtTriggerTypes { get; } = new ObservableCollection<SignalGeneratorExtTriggerTypeChoiceViewModel>();

        /// <summary>
        /// True only with a generator present, triggering on and the external source chosen.
        /// </summary>
        public bool Available => _settings.Present && _settings.TriggerEnabled && _settings.TriggerSource == TriggerSource.External;

        private void OnChanged(object sender, EventArgs e)
        {
            // Invalidates itself first so Available is re-read, then each choice so its selected
            // state is re-read.
            Invalidate();
            foreach (var c in AvailableExtTriggerTypes) c.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _settings.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
