using Gtk;
using Velbebex.MVVM.ViewLocation;

namespace GarraRio.GTK.ViewSupport
{
    /// <summary>Creates the GTK view registered for a view model's own type.</summary>
    public static class ViewLocatorExtensions
    {
        /// <summary>The view of <paramref name="viewModel"/> as a widget; null when there is none.</summary>
        public static Widget CreateWidget(this IViewLocator viewLocator, object viewModel)
        {
            return viewModel == null ? null : viewLocator?.CreateView(viewModel.GetType(), viewModel) as Widget;
        }
    }
}
