using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using GarraRio.Tests.Framework;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.MainWindow;
using Bootstrap = Velbebex.ViewModels.Bootstrap;
using MainWindowView = GarraRio.GTK.MainWindow.MainWindow;

namespace GarraRio.Tests.MainWindow
{
    /// <summary>Builds the main window as Program does (without the GTK main loop) and drives it.</summary>
    internal static class MainWindowRun
    {
        /// <summary>The program's start up to its view models, as Program runs it (without the main window).</summary>
        public static void StartProgram()
        {
            GtkFixture.Init();
            Bootstrap.Initialise();
            var bootstrapper = typeof(MainWindowViewModel).Assembly.GetType("GarraRioViews.Bootstrapper", true);
            bootstrapper.GetMethod("Initialize", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            bootstrapper.GetMethod("RegisterViewModels", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        public static void Run(Action<MainWindowView> job)
        {
            // Widgets of earlier tests are finalized now, not while this window is built and searched.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            StartProgram();
            var model = new MainWindowViewModel();
            var window = new MainWindowView(model);
            try
            {
                window.Show();
                Pump();
                job(window);
            }
            finally
            {
                OptionsPanelService.Instance.Close();
                Pump();
                window.Dispose();
                model.Dispose();
                Bootstrap.ShutDown();
            }
        }

        /// <summary>Clicks the first button inside the widget the way a left click does, then lets the main loop run.</summary>
        public static void Click(Gtk.Widget widget)
        {
            Descendants(widget).OfType<Gtk.Button>().First().Click();
            Pump();
        }

        /// <summary>
        /// Gives the widget a left-button event (or, for a motion, the pointer's move with the button held) at
        /// (<paramref name="x"/>, <paramref name="y"/>) as GDK delivers it; true when the widget stopped it.
        /// </summary>
        public static bool SendLeftButton(Gtk.Widget widget, Gdk.EventType type, double x = 0, double y = 0)
        {
            var evnt = Gdk.EventHelper.New(type);
            // GdkEventButton and GdkEventMotion: type, window (8), ..., x (24), y (32), ..., state (48),
            // button (52; a motion's is_hint) (x86-64 layout).
            Marshal.WriteIntPtr(evnt.Handle, 8, widget.Window.Handle);
            Marshal.WriteInt64(evnt.Handle, 24, BitConverter.DoubleToInt64Bits(x));
            Marshal.WriteInt64(evnt.Handle, 32, BitConverter.DoubleToInt64Bits(y));
            if (type != Gdk.EventType.MotionNotify) Marshal.WriteInt32(evnt.Handle, 52, 1);
            var handled = widget.ProcessEvent(evnt);
            Pump();
            return handled;
        }

        public static Gtk.Widget Find(Gtk.Widget root, string typeName) =>
            Descendants(root).First(w => w.GetType().Name == typeName);

        public static bool Has(Gtk.Widget root, string typeName) =>
            Descendants(root).Any(w => w.GetType().Name == typeName);

        public static void Pump()
        {
            while (Gtk.Application.EventsPending())
            {
                Gtk.Application.RunIteration();
            }
        }

        /// <summary>Lets the main loop run until <paramref name="done"/> holds, for at most three seconds.</summary>
        public static void PumpUntil(Func<bool> done)
        {
            for (var i = 0; i < 150 && !done(); i++)
            {
                Pump();
                System.Threading.Thread.Sleep(20);
            }
        }

        public static IEnumerable<Gtk.Widget> Descendants(Gtk.Widget root)
        {
            yield return root;
            if (root is Gtk.Container container)
            {
                foreach (var child in container.AllChildren.OfType<Gtk.Widget>())
                {
                    foreach (var w in Descendants(child))
                    {
                        yield return w;
                    }
                }
            }
        }
    }
}
