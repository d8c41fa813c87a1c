using System;
using System.Runtime.InteropServices;
using GarraRio.GTK.Controls;
using GarraRio.Tests.Framework;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;
using Xunit;

namespace GarraRio.Tests.Widgets
{
    /// <summary>
    /// The engineering entry commits typed text to its view model on Return; text that does not
    /// parse leaves the value as it was and puts the current value back in the entry.
    /// </summary>
    [Collection("Gtk")]
    public class EngineeringEntryTests
    {
        private sealed class VoltageViewModel : ViewModelBase
        {
            private EngineeringNumber _value = new EngineeringNumber(1.0, "V");

            public EngineeringNumber Value
            {
                get => _value;
                set => SetProperty(ref _value, value);
            }
        }

        private static EngineeringEntry<VoltageViewModel> CreateShown(VoltageViewModel vm)
        {
            GtkFixture.Init();
            GtkFixture.TwoLanguageLocalizer();
            var entry = new EngineeringEntry<VoltageViewModel>(vm, m => m.Value);
            var window = new Gtk.Window("test");
            window.Add(entry);
            window.ShowAll();
            return entry;
        }

        /// <summary>Sends the entry a release of the key, as GDK would deliver it.</summary>
        private static void ReleaseKey(Gtk.Widget widget, Gdk.Key key)
        {
            var evnt = Gdk.EventHelper.New(Gdk.EventType.KeyRelease);
            // GdkEventKey: type, window, send_event, time, state, keyval (x86-64 layout).
            Marshal.WriteIntPtr(evnt.Handle, 8, widget.Window.Handle);
            Marshal.WriteInt32(evnt.Handle, 28, (int)key);
            widget.ProcessEvent(evnt);
        }

        [Fact]
        public void ReturnCommitsTheTypedValue()
        {
            var vm = new VoltageViewModel();
            var entry = CreateShown(vm);

            entry.Text = "2.5k";
            ReleaseKey(entry, Gdk.Key.Return);

            Assert.Equal(2500.0, vm.Value.Value, 6);
            Assert.Equal("V", vm.Value.Unit);
        }

        [Fact]
        public void InvalidTextLeavesTheValue()
        {
            var vm = new VoltageViewModel();
            var entry = CreateShown(vm);

            entry.Text = "abc";
            ReleaseKey(entry, Gdk.Key.Return);

            Assert.Equal(1.0, vm.Value.Value, 6);
            Assert.NotEqual("abc", entry.Text);
        }
    }
}
