using System.Linq;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.SetupWizard;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SetupWizard.TestSelection
{
    /// <summary>How a guided test sets up one channel: its name and the preset's probe, range and coupling.</summary>
    public class SetupWizardChannelSettingsViewModel : ViewModelBase
    {
        public SetupWizardChannelSettingsViewModel(string channelName, SetupWizardPreset preset)
        {
            ChannelName = channelName;
            Preset = preset;
        }

        public string ChannelName { get; }

        public SetupWizardPreset Preset { get; }

        private ProbeDefinition Probe => ProbeLibrary.BuiltInProbes().FirstOrDefault(p => p.Id == Preset?.ProbeId);

        /// <summary>The preset probe's short name, as the setup wizard shows it.</summary>
        public string ProbeName => Preset == null ? string.Empty : Probe?.ShortName ?? Preset.ProbeId;

        /// <summary>The range in the preset probe's unit, e.g. "±20 V" or "±20 kV".</summary>
        public string Range => Preset == null ? string.Empty
            : "±" + EngineeringNumber.FormatSignificantFigures(Preset.Range, Probe?.Unit ?? "V", 3);

        public string Coupling => Preset == null ? string.Empty
            : Preset.Coupling == Velbebex.Interfaces.DalDefinitions.Coupling.Ac || Preset.Coupling == Velbebex.Interfaces.DalDefinitions.Coupling.Ac1M ? "AC" : "DC";

        /// <summary>One line, e.g. "A: x1, ±20 V, DC".</summary>
        public string Description => $"{ChannelName}: {ProbeName}, {Range}, {Coupling}";
    }
}
