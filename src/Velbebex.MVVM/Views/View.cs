using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;

namespace Velbebex.MVVM.Views
{
    /// <summary>Builds views of view models through the registered <see cref="IViewLocator"/>.</summary>
    public static class View
    {
        /// <summary>The widget of <paramref name="viewModel"/>, or null when none is registered.</summary>
        public static Gtk.Widget For(object viewModel)
        {
            var locator = VelbebexIoC.Default.Resolve<IViewLocator>();
            return viewModel != null && locator.IsRegistered(viewModel.GetType()) ? locator.CreateWidget(viewModel) : null;
        }
    }
}
