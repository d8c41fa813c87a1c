/*
 * Supplies the host environment values the analytics interface asks for. Character set and colour
 * depth are fixed, unknown fields are null, and the language is the UI culture's two-letter name.
 * Screen size comes from the default Gdk screen and the viewport from the main window's allocated
 * size.
 */
using Gtk;
using Velbebex.Interfaces.Analytics;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using System.Threading;

namespace GarraRioViews
{
    internal sealed class AnalyticsEnvironment : IEnvironment
    {
        private Window mainWindow;

        public string CharacterSet => "UTF-8";

        public string FlashVersion => null;

        public string IpAddress => null;

        public bool? JavaEnabled => null;

        public string LanguageCode => Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;

        public uint ScreenColorDepth => 32;

        public uint ScreenHeight => (uint)Gdk.Screen.Default.Height;

        public uint ScreenWidth => (uint)Gdk.Screen.Default.Width;

        /// <summary>
        /// Both viewport sides read 0 while no main window can be found.
        /// </summary>
        public uint ViewportHeight => (uint)(((Widget)GetMainWindow())?.AllocatedHeight ?? 0);

        public uint ViewportWidth => (uint)(((Widget)GetMainWindow())?.AllocatedWidth ?? 0);

        public Velbebex.Interfaces.Graphing.Graph.ColourFormat ColourFormat => Velbebex.Interfaces.Graphing.Graph.ColourFormat.ABGR;

        private Window GetMainWindow()
        {
            // The window is cached only once it is found; until then, each call checks the IoC
            // container again.
            if (mainWindow == null && VelbebexIoC.Default.IsRegistered<IViewLocator>())
            {
                mainWindow = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName).MainView as Window;
            }

            return mainWindow;
        }
    }
}
