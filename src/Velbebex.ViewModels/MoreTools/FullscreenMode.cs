using System.Linq;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace Velbebex.ViewModels.MoreTools
{
    /// <summary>
    /// The full-screen mode tool (its tiles, F11, and the exit overlay through
    /// IFullscreenModeService): the graphs (the body of the main viewport grid member) go into a
    /// full-screen window of their own, and back.
    /// </summary>
    public static class FullscreenMode
    {
        /// <summary>The key that switches full-screen mode, as the exit overlay names it.</summary>
        public const string ShortcutKey = "F11";

        /// <summary>Whether the graphs are in full-screen mode.</summary>
        public static bool IsFullscreen => Body()?.ShouldFullscreen == true;

        /// <summary>Switches the graphs into full screen, or back.</summary>
        public static void Toggle()
        {
            var body = Body();
            if (body == null)
            {
                return;
            }

            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<ISynchronizer>())
            {
                ioc.Resolve<ISynchronizer>().InvokeOnMainThread(() => body.ShouldFullscreen = !body.ShouldFullscreen);
            }
            else
            {
                body.ShouldFullscreen = !body.ShouldFullscreen;
            }
        }

        private static MemberBodyViewModel Body()
        {
            var ioc = VelbebexIoC.Default;
            if (!ioc.IsRegistered<UtilityViewportGridViewModel>())
            {
                return null;
            }

            return ioc.Resolve<UtilityViewportGridViewModel>().ViewportGrid.Viewports
                .SelectMany(v => v.MemberHeaders).OfType<MainViewportGridHeaderViewModel>().FirstOrDefault()?.Body;
        }
    }
}
