/*
 * Checks the signal generator tile and two of its option views. It drives the tile's
 * next-frequency command over bare settings and counts the tile's visible labels inside a running
 * main window. It also reads the texts of the output filter and trigger source views, built
 * directly over fresh settings after GTK is initialised. The using blocks dispose the tile and the
 * views.
 */
using System.Linq;
using GarraRio.GTK.Controls;
using GarraRio.GTK.SignalGenerator.OptionsPanel.BasicTab;
using GarraRio.GTK.SignalGenerator.OptionsPanel.TriggersTab;
using GarraRio.Tests.Framework;
using GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.ViewModels.SignalGenerator;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab;
using Xunit;

namespace GarraRio.Tests.SignalGenerator
{
    [Collection("Gtk")]
    public class SignalGeneratorTileTests
    {
        [Fact]
        public void The_tiles_up_arrow_steps_the_frequency_once_per_click()
        {
            var settings = new SignalGeneratorSettings { Enabled = true, Frequency = 1000 };
            using (var tile = new SignalGeneratorGroupViewModel(settings))
            {
                tile.NextFrequency.Execute(null);
                // The steps run 1000, 2000, 5000, so each click moves exactly one place along that
                // sequence.
                Assert.Equal(2000, settings.Frequency, 6);

                tile.NextFrequency.Execute(null);
                Assert.Equal(5000, settings.Frequency, 6);
            }
        }

        [Fact]
        public void The_tile_in_the_main_window_reads_only_off_while_the_generator_is_off()
        {
            MainWindowRun.Run(window =>
            {
                // A ShowAll of the window once showed the frequency and "Sweep" over the title as well.
                var tile = MainWindowRun.Find(window, "SignalGeneratorGroupView");
                // Only labels with Visible set are counted, so the hidden frequency and sweep
                // labels drop out.
                var shown = MainWindowRun.Descendants(tile).OfType<Gtk.Label>().Where(l => l.Visible).Select(l => l.Text).ToList();

                // The title and "Off"; the frequency and sweep labels stay hidden.
                Assert.Equal(2, shown.Count);
            });
        }

        [Fact]
        public void The_output_filter_buttons_read_None_and_50_MHz()
        {
            // "AnalogOutputFilter" holds "logo", so its keys were taken for images and gave blank pictures.
            GtkFixture.Init();
            using (var view = new SignalGeneratorFilterEnabledView(new SignalGeneratorFilterEnabledViewModel(new SignalGeneratorSettings())))
            {
                // Every label under the view is collected, whether visible or not.
                var texts = MainWindowRun.Descendants(view).OfType<Gtk.Label>().Select(l => l.Text).ToList();

                Assert.Contains("None", texts);
                Assert.Contains("50 MHz", texts);
            }
        }

        [Fact]
        public void The_trigger_source_buttons_read_their_texts()
        {
            GtkFixture.Init();
            using (var view = new SignalGeneratorTriggersSourceView(new SignalGeneratorTriggersSourceViewModel(new SignalGeneratorSettings())))
            {
                // These buttons are FixedSizedTextBox controls, so their text is read through
                // ContentText rather than from Gtk.Label.
                var texts = MainWindowRun.Descendants(view).OfType<FixedSizedTextBox>().Select(l => l.ContentText).ToList();

                // The buttons read the enum's names ("ScopeTrigger").
                Assert.Contains("Scope", texts);
            }
        }
    }
}
