using System;

namespace Velbebex.MVVM.ViewLocation
{
    /// <summary>Finds and builds the view of a view model.</summary>
    public interface IViewLocator
    {
        /// <summary>The application's main window, set by the main window when it is built.</summary>
        Gtk.Window MainView { get; set; }

        /// <summary>Maps a view model type to its view type.</summary>
        void Register<TViewModel, TView>();

        /// <summary>Maps a view model type to its view type.</summary>
        void Register(Type viewModelType, Type viewType);

        /// <summary>Whether a view is known for the view model type (or one of its base types).</summary>
        bool IsRegistered(Type viewModelType);

        /// <summary>Whether a view is known for the view model type (or one of its base types).</summary>
        bool IsRegistered<TViewModel>();

        /// <summary>The view type for a view model type, or null.</summary>
        Type GetViewType(Type viewModelType);

        /// <summary>
        /// Builds the view of the view model type; <paramref name="args"/> are the view's constructor
        /// arguments, the view model first and any extra arguments after it.
        /// </summary>
        object CreateView(Type viewModelType, params object[] args);

        /// <summary>Builds the view of <paramref name="viewModel"/>, looked up by <paramref name="viewModelType"/>.</summary>
        object CreateView(Type viewModelType, object viewModel);

        /// <summary>Builds the view of the view model (found by its run-time type).</summary>
        object CreateView(object viewModel);

        /// <summary>Builds the view of the view model, found by its run-time type.</summary>
        object CreateView<TViewModel>(TViewModel viewModel);

        /// <summary>Builds the view of the view model as a widget.</summary>
        Gtk.Widget CreateWidget(object viewModel, params object[] extraArgs);
    }
}
