using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using GarraRio.GTK.Controls;
using GarraRio.GTK.VehicleDetails;
using GarraRio.Tests.MainWindow;
using GarraRio.Tests.Framework;
using Velbebex.ViewModels.VehicleDetails;
using Velbebex.ViewModels.VehicleDetails.Properties;
using Xunit;

namespace GarraRio.Tests.Widgets
{
    /// <summary>
    /// The calculator popup as the views use it: keys pressed on the open popover build the number
    /// (digits, separator, backspace, prefix), a value outside the range is refused with an error, and
    /// closing shows the value in the label's short form.
    /// </summary>
    [Collection("Gtk")]
    public class CalculatorEntryTests
    {
        /// <summary>A press of the key on the widget's window, as GDK would deliver it.</summary>
        private static Gdk.Event KeyPress(Gtk.Widget widget, Gdk.Key key)
        {
            var evnt = Gdk.EventHelper.New(Gdk.EventType.KeyPress);
            // GdkEventKey: type, window, send_event, time, state, keyval, ..., hardware_keycode (x86-64 layout).
            Marshal.WriteIntPtr(evnt.Handle, 8, widget.Window.Handle);
            Marshal.WriteInt32(evnt.Handle, 28, (int)key);
            Marshal.WriteInt16(evnt.Handle, 48, (short)Gdk.Keymap.Default.GetEntriesForKeyval((uint)key)[0].Keycode);
            return evnt;
        }

        /// <summary>Sends the widget a press of the key.</summary>
        private static void PressKey(Gtk.Widget widget, Gdk.Key key) => widget.ProcessEvent(KeyPress(widget, key));

        [Fact]
        public void Typed_litres_reach_the_view_model_and_a_value_outside_the_range_is_refused()
        {
            GtkFixture.Init();
            var litres = new VehicleDetailsCapacityLitresViewModel(new VehicleDetailsDraft());
            var entry = new CalculatorEntry<VehicleDetailsCapacityLitresViewModel>(litres, vm => vm.Litres, vm => vm.Range, decimalPlaces: 2);
            var window = new Gtk.Window("calculator");
            window.Add(entry);
            window.ShowAll();
            try
            {
                entry.ShowPopup();
                // The popover's window is viewable only once GTK has seen it mapped.
                while (Gtk.Application.EventsPending()) Gtk.Application.RunIteration();
                var popovers = new List<Gtk.Widget>();
                window.Forall(w => { if (w is Gtk.Popover) popovers.Add(w); });
                var calculator = popovers.Single();

                PressKey(calculator, Gdk.Key.Key_4);
                PressKey(calculator, Gdk.Key.period);
                PressKey(calculator, Gdk.Key.Key_7);
                PressKey(calculator, Gdk.Key.Key_8);
                PressKey(calculator, Gdk.Key.BackSpace);
                Assert.Equal(4.7, litres.Litres.Value, 6);
                PressKey(calculator, Gdk.Key.Escape);
                Assert.False(calculator.Visible);
                Assert.Equal("4.7 L", entry.Text);

                // Opened again it starts from the value; 45 L is above the 30 L maximum, so the 4.7 L from before the entry stays, with an error.
                entry.ShowPopup();
                PressKey(calculator, Gdk.Key.Key_4);
                PressKey(calculator, Gdk.Key.Key_5);
                Assert.Equal(4.7, litres.Litres.Value, 6);
                Assert.NotEmpty(litres.GetErrors(nameof(litres.Litres)).Cast<string>());

                // Closed and opened again, the refused entry's error is gone; a prefix scales what is typed.
                PressKey(calculator, Gdk.Key.Escape);
                entry.ShowPopup();
                Assert.Empty(litres.GetErrors(nameof(litres.Litres)).Cast<string>());
                PressKey(calculator, Gdk.Key.Key_9);
                PressKey(calculator, Gdk.Key.m);
                Assert.Equal(0.009, litres.Litres.Value, 9);
                PressKey(calculator, Gdk.Key.Escape);
            }
            finally
            {
                window.Destroy();
                entry.Dispose();
            }
        }

        [Fact]
        public void Return_in_the_calculator_does_not_fire_the_dialogs_default_button()
        {
            GtkFixture.Init();
            var litres = new VehicleDetailsCapacityLitresViewModel(new VehicleDetailsDraft());
            var entry = new CalculatorEntry<VehicleDetailsCapacityLitresViewModel>(litres, vm => vm.Litres, vm => vm.Range);
            var dialog = new Gtk.Dialog { Title = "calculator" };
            dialog.AddButton("OK", Gtk.ResponseType.Ok);
            dialog.DefaultResponse = Gtk.ResponseType.Ok;
            dialog.ContentArea.Add(entry);
            int responses = 0;
            dialog.Response += (s, e) => responses++;
            dialog.ShowAll();
            try
            {
                entry.ShowPopup();
                while (Gtk.Application.EventsPending()) Gtk.Application.RunIteration();
                // Through GTK's main loop: the open calculator has the first go, then the dialog's key bindings.
                Gtk.Main.DoEvent(KeyPress(dialog, Gdk.Key.Return));
                // A default button activated by a key clicks after a quarter of a second.
                for (var until = System.DateTime.Now.AddMilliseconds(400); System.DateTime.Now < until;) Gtk.Main.IterationDo(false);
                Assert.Equal(0, responses);
            }
            finally
            {
                dialog.Destroy();
                entry.Dispose();
            }
        }

        [Fact]
        public void A_vehicle_year_is_typed_and_shown_in_four_digits()
        {
            GtkFixture.Init();
            var year = new VehicleDetailsYearViewModel(new VehicleDetailsDraft());
            var view = new VehicleDetailsYearView(year);
            var window = new Gtk.Window("year");
            window.Add(view);
            window.ShowAll();
            try
            {
                var entry = MainWindowRun.Descendants(view).OfType<CalculatorEntry<VehicleDetailsYearViewModel>>().Single();
                entry.ShowPopup();
                while (Gtk.Application.EventsPending()) Gtk.Application.RunIteration();
                var popovers = new List<Gtk.Widget>();
                window.Forall(w => { if (w is Gtk.Popover) popovers.Add(w); });

                foreach (var key in new[] { Gdk.Key.Key_1, Gdk.Key.Key_9, Gdk.Key.Key_9, Gdk.Key.Key_8, Gdk.Key.Escape })
                    PressKey(popovers.Single(), key);

                Assert.Equal(1998, year.Year.Value);
                Assert.Equal("1998", entry.Text);
            }
            finally
            {
                window.Destroy();
                view.Dispose();
            }
        }
    }
}
