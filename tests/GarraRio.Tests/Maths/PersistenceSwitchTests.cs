/*
 * Starts the program and drives the Persistence tab's preset choice. It checks that the preset
 * switches the shared PersistenceModel, and that changing a setting by hand turns the preset into
 * Custom without switching persistence off. The Gtk collection keeps it from running alongside the
 * other tests that start the program. The finally block turns persistence off before shutdown
 * because the model is shared.
 */
using GarraRio.Tests.MainWindow;
using GarraRio.Tests.Masks;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.OptionsPanel;
using Xunit;
using Bootstrap = Velbebex.ViewModels.Bootstrap;

namespace GarraRio.Tests.Maths
{
    /// <summary>Persistence is switched on and off in the timebase panel's Persistence tab, as the program wires it.</summary>
    [Collection("Gtk")]
    public class PersistenceSwitchTests
    {
        [Fact]
        public void The_persistence_tab_preset_switches_persistence_on_and_off()
        {
            MainWindowRun.StartProgram();
            var persistence = VelbebexIoC.Default.Resolve<PersistenceModel>();
            var tab = VelbebexIoC.Default.Resolve<TimebaseOptionsPanelViewModel>().PersistenceOptionsPanelVM;
            try
            {
                Assert.Equal("Off", tab.PersistencePreset.CurrentPreset);
                Assert.False(persistence.Enabled);

                tab.PersistencePreset.CurrentPreset = "Slow";
                Assert.True(persistence.Enabled);
                Assert.Equal(50, persistence.DecayTicks);

                // Stepping the decay ticks away from the preset's 50 marks the settings as Custom
                // but keeps persistence enabled.
                tab.PersistenceDecayTicks.UpCommand.Execute(null);
                Assert.Equal("Custom", tab.PersistencePreset.CurrentPreset);
                Assert.True(persistence.Enabled);

                tab.PersistencePreset.CurrentPreset = "Off";
                Assert.False(persistence.Enabled);
                Assert.Equal("Off", tab.PersistencePreset.CurrentPreset);
            }
            finally
            {
                persistence.Enabled = false;
                Bootstrap.ShutDown();
            }
        }
    }
}
