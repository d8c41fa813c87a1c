using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;

namespace Velbebex.MVVM.GTK.ViewLocation
{
    /// <summary>Builds widgets of view models through the registered <see cref="IViewLocator"/>.</summary>
    public static class WidgetLocator
    {
        /// <summary>The widget of the view model, with extra constructor arguments after it.</summary>
        public static Gtk.Widget CreateWidget(object viewModel, params object[] extraArgs) =>
            VelbebexIoC.Default.Resolve<IViewLocator>().CreateWidget(viewModel, extraArgs);
    }
}
