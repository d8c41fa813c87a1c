using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.SetupWizard;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.ViewModels.SetupWizard
{
    /// <summary>
    /// One channel's row of the setup wizard: on or off, and the preset with its probe, range
    /// (min and max) and coupling. Nothing changes on the channel until the wizard applies.
    /// </summary>
    public class SetupWizardItemViewModel : ViewModelBase
    {
        private readonly ChannelSettingsModel _channels;
        private bool _isEnabled;

        public SetupWizardItemViewModel(string name, bool isEnabled, ChannelSettingsModel channels = null)
        {
            Name = name;
            _isEnabled = isEnabled;
            _channels = channels;
            AutoCompleteListBoxVm = new SetupWizardAutoCompleteListBoxViewModel();
            AutoCompleteListBoxVm.PresetChanged += OnPresetChanged;
            EnabledCommand = new RelayCommand(() => IsEnabled = !IsEnabled);
        }

        /// <summary>The channel's name, e.g. "A".</summary>
        public string Name { get; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (!SetProperty(ref _isEnabled, value)) return;
                RaisePropertyChanged(nameof(IsPresetVisible));
                RaisePropertyChanged(nameof(IsOnVisible));
            }
        }

        public ICommand EnabledCommand { get; }

        public SetupWizardAutoCompleteListBoxViewModel AutoCompleteListBoxVm { get; }

        public SetupWizardPreset Preset => AutoCompleteListBoxVm.SelectedPreset;

        /// <summary>Whether the preset's details show: the channel is on with a preset.</summary>
        public bool IsPresetVisible => IsEnabled && Preset != null;

        /// <summary>Whether "on" shows: the channel is on with no preset, so it keeps its settings.</summary>
        public bool IsOnVisible => IsEnabled && Preset == null;

        public string ProbeName
        {
            get
            {
                if (Preset == null) return string.Empty;
                var probe = _channels?.ProbeLibrary.Find(Preset.ProbeId);
                return probe?.ShortName ?? Preset.ProbeId;
            }
        }

        private string Unit => _channels?.ProbeLibrary.Find(Preset?.ProbeId ?? string.Empty)?.Unit ?? "V";

        public string RangeMin => Preset == null ? string.Empty : EngineeringNumber.FormatSignificantFigures(-Preset.Range, Unit, 3);

        public string RangeMax => Preset == null ? string.Empty : "+" + EngineeringNumber.FormatSignificantFigures(Preset.Range, Unit, 3);

        /// <summary>"DC" or "AC": the preset's coupling, or with no preset the channel's own.</summary>
        public string Coupling
        {
            get
            {
                var coupling = Preset?.Coupling ?? _channels?.Channels.FirstOrDefault(c => c.Letter == Name)?.Coupling;
                return coupling == Velbebex.Interfaces.DalDefinitions.Coupling.Ac || coupling == Velbebex.Interfaces.DalDefinitions.Coupling.Ac1M ? "AC" : "DC";
            }
        }

        private void OnPresetChanged(SetupWizardPreset preset)
        {
            if (preset != null && !IsEnabled) IsEnabled = true;
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                AutoCompleteListBoxVm.PresetChanged -= OnPresetChanged;
                AutoCompleteListBoxVm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
