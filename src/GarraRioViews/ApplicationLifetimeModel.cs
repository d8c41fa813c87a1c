using Velbebex.ViewModels.Services.Lifetime;

namespace GarraRioViews
{
    sealed class ApplicationLifetimeModel : IApplicationModel
    {
        public void Exit()
        {
            // Quit only ends the GTK main loop; Shutdown is the separate step that calls
            // Bootstrap.ShutDown.
            Gtk.Application.Quit();
        }

        public void Shutdown()
        {
            Velbebex.ViewModels.Bootstrap.ShutDown();
        }
    }
}
