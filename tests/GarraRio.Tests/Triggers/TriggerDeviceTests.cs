/*
 * Tests the trigger against the program's own session and settings, which are resolved from the
 * container, and against GTK views created through the view locator. The first test checks that
 * the toolbar's Available and the settings' IsDemo follow the demo device as it is opened and
 * closed. The others build widgets, pump the GTK loop and inspect the widget tree for what is
 * drawn, sensitive or focused. Tests that start the program call Bootstrap.ShutDown in finally.
 * The class belongs to the "Gtk" collection, so xUnit never runs it in parallel with other classes
 * in that collection.
 */
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Triggers.Properties.DigitalTrigger;
using GarraRio.Tests.MainWindow;
using System.Linq;
using GarraRio.Tests.Channels;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Toolbars;
using Velbebex.ViewModels.Triggers;
using Velbebex.ViewModels.Triggers.Properties.DigitalTrigger;
using Xunit;
using Bootstrap = Velbebex.ViewModels.Bootstrap;

namespace GarraRio.Tests.Triggers
{
    /// <summary>The trigger against the program's device, its toolbar summary, and the digital trigger's rows.</summary>
    [Collection("Gtk")]
    public class TriggerDeviceTests
    {
        [Fact]
        public void The_trigger_is_available_while_the_demo_device_is_open_and_offers_every_type()
        {
            MainWindowRun.StartProgram();
            var session = VelbebexIoC.Default.Resolve<CaptureSession>();
            var settings = VelbebexIoC.Default.Resolve<TriggerSettings>();
            var toolbar = new TriggerOptionsToolbarViewModel(settings);
            var type = new TriggerTypeOptionViewModel(settings);
            try
            {
                // The program may have opened a device at startup, so a device is opened only when
                // none is open yet.
                if (session.Devices.Device == null)
                {
                    session.Devices.OpenFirst();
                }

                Assert.True(toolbar.Available);
                Assert.True(settings.IsDemo);
                // The choices must list every type in the same order as AllTypes, not just the
                // same set.
                Assert.Equal(TriggerSettings.AllTypes.ToArray(), type.Choices.Select(c => c.TriggerType).ToArray());
                Assert.False(type.IsDemoLabelVisible);

                session.Engine.Stop();
                session.Devices.Close();

                Assert.False(toolbar.Available);
                Assert.False(settings.IsDemo);
            }
            finally
            {
                toolbar.Dispose();
                type.Dispose();
                Bootstrap.ShutDown();
                // These run even after the try block has already stopped and closed, so the device
                // is still closed when an assertion fails earlier.
                session.Engine.Stop();
                session.Devices.Close();
            }
        }

        [Fact]
        public void In_none_mode_the_toolbar_summary_shows_no_threshold_source_or_arrow_and_its_buttons_are_off()
        {
            MainWindowRun.Run(window =>
            {
                var summary = MainWindowRun.Find(window, "TriggerOptionsToolbarView");
                VelbebexIoC.Default.Resolve<TriggerSettings>().Mode = TriggerMode.None;
                MainWindowRun.Pump();

                // IsDrawable is true only when a widget and all its ancestors are visible and
                // mapped, so this checks that none of the summary's text boxes or themed images is
                // on screen.
                Assert.False(MainWindowRun.Descendants(summary).Any(w => (w is FixedSizedTextBox || w is ThemedImage) && w.IsDrawable));
                Assert.False(MainWindowRun.Descendants(summary).OfType<Gtk.Button>().Any(b => b.IsSensitive));
            });
        }

        [Fact]
        public void A_refused_pattern_character_keeps_the_focus_so_the_next_lands_in_the_same_pin()
        {
            MainWindowRun.StartProgram();
            var settings = new TriggerSettings();
            var vm = new DigitalTriggerEntryViewModel(settings);
            var view = (Gtk.Widget)VelbebexIoC.Default.Resolve<IViewLocator>().CreateView(typeof(DigitalTriggerEntryViewModel), vm);
            var window = new Gtk.Window("t");
            try
            {
                window.Add(view);
                window.ShowAll();
                // The D3 cell is found by its label text; Single throws if no cell, or more than
                // one, has that label.
                var d3 = MainWindowRun.Descendants(view).OfType<DigitalTriggerEntryItemView>().Single(c => MainWindowRun.Descendants(c).OfType<Gtk.Label>().Any(l => l.Text == "D3"));
                MainWindowRun.Descendants(d3).OfType<Gtk.Entry>().Single().GrabFocus();
                // "2" is expected to be refused and "0" accepted; each is typed into whatever
                // widget has the focus, so the final value reaches pin 3 only if the refusal left
                // the focus in D3's entry.
                foreach (string typed in new[] { "2", "0" })
                {
                    // The position is reset before each insert, so each character goes to the
                    // start of the entry.
                    int position = 0;
                    ((Gtk.Entry)window.Focus).InsertText(typed, ref position);
                    MainWindowRun.Pump();
                }

                Assert.Equal('0', settings.DigitalPattern[3]);
            }
            finally
            {
                window.Dispose();
                vm.Dispose();
                Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void The_digital_trigger_toggles_draw_their_images_at_the_row_size()
        {
            MainWindowRun.StartProgram();
            var vm = new DigitalTriggerToggleItemViewModel(new TriggerSettings(), 0);
            var view = (Gtk.Widget)VelbebexIoC.Default.Resolve<IViewLocator>().CreateView(typeof(DigitalTriggerToggleItemViewModel), vm);
            try
            {
                var images = MainWindowRun.Descendants(view).OfType<Gtk.Image>().Where(i => i.Pixbuf != null).ToList();

                Assert.NotEmpty(images);
                // Every image that has a pixbuf must be 16 pixels tall, matching the row size.
                Assert.All(images, i => Assert.Equal(16, i.Pixbuf.Height));
            }
            finally
            {
                view.Dispose();
                vm.Dispose();
                Bootstrap.ShutDown();
            }
        }
    }
}
