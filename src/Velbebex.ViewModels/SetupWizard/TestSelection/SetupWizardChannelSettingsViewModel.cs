using System.Globalization;
using System.Linq;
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

        public string ProbeName => Preset?.ProbeId ?? string.Empty;

        /// <summary>The range in the preset probe's unit, e.g. "±20 V".</summary>
        public string Range => Preset == null ? string.Empty : "±" + Preset.Range.ToString("G4", CultureInfo.CurrentCulture)
            + " " + (ProbeLibrary.BuiltInProbes().FirstOrDefault(p => p.Id == Preset.ProbeId)?.Unit ?? "V");

        public string Coupling => Preset == null ? string.Empty
            : Preset.Coupling == Velbebex.Interfaces.DalDefinitions.Coupling.Ac || Preset.Coupling == Velbebex.Interfaces.DalDefinitions.Coupling.Ac1M ? "AC" : "DC";

        /// <summary>One line, e.g. "A: x1, ±20 V, DC".</summary>
        public string Description => $"{ChannelName}: {ProbeName}, {Range}, {Coupling}";
    }
}
