using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;

namespace Velbebex.ViewModels.MoreTools
{
    /// <summary>
    /// The full-screen mode tool: its tiles switch the main window between full screen and its
    /// normal size.
    /// </summary>
    public static class FullscreenMode
    {
        private static bool _isFullscreen;

        /// <summary>Whether the main window is in full-screen mode.</summary>
        public static bool IsFullscreen => _isFullscreen;

        /// <summary>Switches the main window into full screen, or back.</summary>
        public static void Toggle()
        {
            var ioc = VelbebexIoC.Default;
            if (!ioc.IsRegistered<IViewLocator>())
            {
                return;
            }

            var window = ioc.Resolve<IViewLocator>().MainView;
            if (window == null)
            {
                return;
            }

            _isFullscreen = !_isFullscreen;
            var fullscreen = _isFullscreen;
            void Apply()
            {
                if (fullscreen)
                {
                    window.Fullscreen();
                }
                else
                {
                    window.Unfullscreen();
                }
            }

            if (ioc.IsRegistered<ISynchronizer>())
            {
                ioc.Resolve<ISynchronizer>().InvokeOnMainThread(Apply);
            }
            else
            {
                Apply();
            }
        }
    }
}
