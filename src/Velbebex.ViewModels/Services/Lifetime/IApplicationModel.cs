namespace Velbebex.ViewModels.Services.Lifetime
{
    /// <summary>
    /// The application's lifetime as the view models see it: leave the program, or run the
    /// shutdown.
    /// </summary>
    public interface IApplicationModel
    {
        /// <summary>Closes the main window, which runs the shutdown and ends the program.</summary>
        void Exit();

        /// <summary>Runs the shutdown of the view models and models.</summary>
        void Shutdown();
    }
}
