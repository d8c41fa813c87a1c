using Velbebex.ViewModels.Services.Lifetime;

namespace GarraRioViews
{
    sealed class ApplicationLifetimeModel : IApplicationModel
    {
        public void Exit()
        {
            // Hiding the main window on the GTK thread runs the shutdown in Program's Hidden
            // handler, which then quits the GTK main loop.
            Gtk.Application.Invoke(delegate { (Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.ViewLocation.IViewLocator>().MainView as Gtk.Window)?.Hide(); });
        }

        public void Shutdown()
        {
            Velbebex.ViewModels.Bootstrap.ShutDown();
        }
    }
}
