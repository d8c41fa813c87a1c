/*
 * Presents the trigger source as a list of text keys rather than enum values, and maps a chosen
 * key back to the TriggerSource setting. The choice list is built once from the enum,
 * CurrentChoice derives its key from the settings on every read, and every settings change
 * refreshes the bindings.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab
{
    /// <summary>What starts the triggered output: the scope trigger, the external input or "Trigger now".</summary>
    public class SignalGeneratorTriggersSourceViewModel : ViewModelBase
    {
        // The choices are the sources' text keys: the view shows each choice through the localizer.
        private const string KeyPrefix = "SigGen.TriggerSource.";

        private readonly SignalGeneratorSettings _settings;

        public SignalGeneratorTriggersSourceViewModel(SignalGeneratorSettings settings)
        {
            _settings = settings;
            foreach (TriggerSource s in Enum.GetValues(typeof(TriggerSource)))
            {
                // Each entry is the prefix plus the enum name, for example
                // SigGen.TriggerSource.External.
                AvailableChoices.Add(KeyPrefix + s);
            }

            _settings.Changed += OnChanged;
        }

        public ObservableCollection<string> AvailableChoices { get; } = new ObservableCollection<string>();

        public string CurrentChoice
        {
            // Built the same way as the list entries, so the current key always matches one of
            // them.
            get => KeyPrefix + _settings.TriggerSource;
            set
            {
                // Strips the prefix and parses the rest as an enum name. Null, or a string that
                // does not parse, leaves the source unchanged.
                if (value != null && Enum.TryParse(value.Replace(KeyPrefix, ""), out TriggerSource s)) _settings.TriggerSource = s;
            }
        }

        /// <summary>
        /// Choosing a source makes sense only with a generator present and triggering on.
        /// </summary>
        public bool Available => _settings.Present && _settings.TriggerEnabled;

        public bool ShowInfoButton => true;

        private void OnChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            if (disposing) _settings.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
