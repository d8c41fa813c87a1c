namespace Velbebex.Services.Viewports
{
    /// <summary>Switches the main window between full screen and its normal size.</summary>
    public interface IFullscreenModeService
    {
        /// <summary>Whether the main window is in full-screen mode.</summary>
        bool IsFullscreen { get; }

        /// <summary>Puts the main window into full screen; does nothing when it already is.</summary>
        void EnterFullscreen();

        /// <summary>Returns the main window to its normal size; does nothing when it is not full screen.</summary>
        void ExitFullscreen();
    }
}
