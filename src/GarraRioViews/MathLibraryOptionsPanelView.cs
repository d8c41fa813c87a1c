/*
 * Builds the math library options panel: a localized title plus one child view, which the view
 * locator creates from the view model's MathChannelCollectionsViewModel and which fills the whole
 * frame content. The title binding and the view share one CompositeDisposable. Invalidate runs
 * only after the content is in place.
 */
using Gtk;
using Velbebex;
using System.Reactive.Disposables;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.OptionsPanel;

namespace GarraRioViews
{
    sealed class MathLibraryOptionsPanelView : OptionsPanelViewBase<MathLibraryOptionsPanelViewModel>
    {
        private readonly IViewLocator _viewLocator;
        private readonly CompositeDisposable _disposables;

        [IoCConstructor]
        public MathLibraryOptionsPanelView(MathLibraryOptionsPanelViewModel viewModel) : base(viewModel, false)
        {
            // Created first, because the title binding and the view below are added to it.
            _disposables = new CompositeDisposable();
            _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

            // Title
            _disposables.Add(this.Localize(() =>
                Title, "Toolbars.MathLibraryOptionsPanelTitle"));

            // Views
            var resultsConfigurationView = _viewLocator.CreateView(viewModel.MathChannelCollectionsViewModel.GetType(), viewModel.MathChannelCollectionsViewModel) as Widget;
            _disposables.Add(resultsConfigurationView);

            // The single child view becomes the frame's entire content, with no extra layout
            // around it.
            SetContent(resultsConfigurationView);
            viewModel.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            // This runs only when disposing is true, not from the finalizer.
            if (disposing)
                _disposables.Dispose();

            base.Dispose(disposing);
        }
    }
}
