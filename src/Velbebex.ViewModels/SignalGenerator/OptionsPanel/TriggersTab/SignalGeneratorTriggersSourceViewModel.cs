using System;
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab
{
    /// <summary>What starts the triggered output: the scope trigger, the external input or "Trigger now".</summary>
    public class SignalGeneratorTriggersSourceViewModel : ViewModelBase
    {
        private readonly SignalGeneratorSettings _settings;

        public SignalGeneratorTriggersSourceViewModel(SignalGeneratorSettings settings)
        {
            _settings = settings;
            foreach (TriggerSource s in Enum.GetValues(typeof(TriggerSource)))
            {
                AvailableChoices.Add(s.ToString());
            }

            _settings.Changed += OnChanged;
        }

        public ObservableCollection<string> AvailableChoices { get; } = new ObservableCollection<string>();

        public string CurrentChoice
        {
            get => _settings.TriggerSource.ToString();
            set
            {
                if (value != null && Enum.TryParse(value, out TriggerSource s)) _settings.TriggerSource = s;
            }
        }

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
