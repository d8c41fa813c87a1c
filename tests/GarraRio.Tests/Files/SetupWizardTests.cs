using System;
using System.IO;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.SetupWizard;
using Velbebex.ViewModels.SetupWizard;
using Xunit;

namespace GarraRio.Tests.Files
{
    public class SetupWizardTests
    {
        [Fact]
        public void ApplySetsChannelAsRangeAndTheTimebase()
        {
            var channels = new ChannelSettingsModel(new ProbeLibrary(Path.Combine(Path.GetTempPath(), "garrario-wizard-" + Guid.NewGuid().ToString("N"), "probes.txt")));
            var timebase = new TimebaseModel(null);
            var wizard = new SetupWizardViewModel(channels, timebase);

            wizard.ChannelItems[0].AutoCompleteListBoxVm.SelectedPreset = SetupWizardPreset.All[0];
            wizard.OK.Execute(null);

            Assert.Equal(SetupWizardPreset.All[0].Range, channels.Channels[0].CurrentRange.Max, 3);
            Assert.Equal(SetupWizardPreset.All[0].TimePerDivision, timebase.TimePerDivision);
        }
    }
}
