/*
 * Checks the setup wizard and the guided tests against real channel and timebase models. Applying
 * a preset sets the channel range and the timebase, and the sample rate shown beforehand matches
 * the one applied. A guided test with a warning can finish only after the warning is checked. Test
 * summaries give ranges in the probe's unit and in engineering form. Each channel model gets a
 * probe library at its own temp path, so tests never share probe data.
 */
using System;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.SetupWizard;
using Velbebex.ViewModels.SetupWizard;
using Xunit;

namespace GarraRio.Tests.Files
{
    public class SetupWizardTests
    {
        /// <summary>
        /// The GUID in the path makes each call's probe library independent of the others.
        /// </summary>
        private static ChannelSettingsModel NewChannels() =>
            new ChannelSettingsModel(new ProbeLibrary(Path.Combine(Path.GetTempPath(), "garrario-wizard-" + Guid.NewGuid().ToString("N"), "probes.txt")));

        [Fact]
        public void ApplySetsChannelAsRangeAndTheTimebase()
        {
            var channels = NewChannels();
            var timebase = new TimebaseModel(null);
            var wizard = new SetupWizardViewModel(channels, timebase);

            wizard.ChannelItems[0].AutoCompleteListBoxVm.SelectedPreset = SetupWizardPreset.All[0];
            wizard.OK.Execute(null);

            // The channel's maximum range must equal the preset's range, to three decimal places.
            Assert.Equal(SetupWizardPreset.All[0].Range, channels.Channels[0].CurrentRange.Max, 3);
            Assert.Equal(SetupWizardPreset.All[0].TimePerDivision, timebase.TimePerDivision);
        }

        [Fact]
        public void TheSampleRateShownIsTheRateThatApplyGives()
        {
            var timebase = new TimebaseModel(null);
            var wizard = new SetupWizardViewModel(NewChannels(), timebase);
            // Picking a preset with a longer time per division than the current one makes OK
            // change the timebase, so the check cannot pass on values that were already in place.
            wizard.ChannelItems[0].AutoCompleteListBoxVm.SelectedPreset = SetupWizardPreset.All.First(p => p.TimePerDivision > timebase.TimePerDivision);
            var shown = wizard.SampleRate.Value;

            wizard.OK.Execute(null);

            // The value shown was read before OK, so this compares the preview with the rate that
            // was actually applied.
            Assert.Equal(timebase.SampleRate, shown, 3);
        }

        [Fact]
        public void AGuidedTestWithAWarningFinishesOnlyOnceTheWarningIsConfirmed()
        {
            var channels = NewChannels();
            var guided = new GuidedTestsViewModel(channels, new TimebaseModel(null));
            var tests = guided.SelectTest.SelectTestAutoCompleteVm;
            tests.SelectedItem = tests.ItemSource.First(i => i.Name == "Ignition primary");

            guided.NextCommand.Execute(null);
            // Finish stays disabled until the warning checkbox is ticked.
            Assert.False(guided.FinishCommand.CanExecute(null));
            guided.Warnings.IsChecked = true;
            guided.FinishCommand.Execute(null);

            // Finishing "Ignition primary" sets channel A's maximum range to 200.
            Assert.Equal(200, channels.Channels[0].CurrentRange.Max, 3);
        }

        [Fact]
        public void AGuidedTestSummaryGivesTheRangeInItsProbesUnit()
        {
            var guided = new GuidedTestsViewModel(NewChannels(), new TimebaseModel(null));
            var tests = guided.SelectTest.SelectTestAutoCompleteVm;
            tests.SelectedItem = tests.ItemSource.First(i => i.Name == "Starter current");

            // The summary gives this test's range in amps rather than volts.
            Assert.Contains("±500 A", guided.SelectTest.Summary);
        }

        [Fact]
        public void AGuidedTestSummaryGivesTheProbesShortNameAndAnEngineeringRange()
        {
            var guided = new GuidedTestsViewModel(NewChannels(), new TimebaseModel(null));
            var tests = guided.SelectTest.SelectTestAutoCompleteVm;
            tests.SelectedItem = tests.ItemSource.First(i => i.Name == "Ignition secondary");

            // The summary entry is the channel letter, the probe's short name, the range with a k
            // prefix (20 kV rather than 20000 V), and the coupling.
            Assert.Contains("A: HT, ±20 kV, DC", guided.SelectTest.Summary);
        }
    }
}
