using Velbebex.ViewModels.MoreTools;

namespace Velbebex.Services.Viewports
{
    /// <summary>
    /// The <see cref="IFullscreenModeService"/> over the full-screen tool (<see cref="FullscreenMode"/>),
    /// so that the tool's tiles and the exit control share one state.
    /// </summary>
    public sealed class FullscreenModeService : IFullscreenModeService
    {
        public bool IsFullscreen => FullscreenMode.IsFullscreen;

        public void EnterFullscreen()
        {
            if (!FullscreenMode.IsFullscreen)
            {
                FullscreenMode.Toggle();
            }
        }

        public void ExitFullscreen()
        {
            if (FullscreenMode.IsFullscreen)
            {
                FullscreenMode.Toggle();
            }
        }
    }
}
