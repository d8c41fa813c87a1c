/*
 * Stacks the overlay's enabled and range sub-views vertically at the top of its space. Each
 * sub-view is created by the view locator from the runtime type of the matching child view model,
 * and is disposed together with this box.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.WaveformOverlay;
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;

namespace GarraRioViews
{
    internal sealed class WaveformOverlayView : Box
    {
        private readonly WaveformOverlayViewModel viewModel;
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        /// <summary>
        /// Owns both created sub-views; they are disposed only when Dispose runs with disposing set
        /// to true.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public WaveformOverlayView(WaveformOverlayViewModel viewModel) : base(Orientation.Vertical, 0)
        {
            this.viewModel = viewModel;
            BuildLayout();
        }

        private void BuildLayout()
        {
            Halign = Align.Fill;
            Hexpand = true;
            Valign = Align.Start;
            Vexpand = false;
            Widget widget = viewLocator.CreateView(viewModel.EnabledViewModel.GetType(), new object[] { viewModel.EnabledViewModel }) as Widget;
            disposables.Add(widget);
            Widget widget2 = viewLocator.CreateView(viewModel.RangeViewModel.GetType(), new object[] { viewModel.RangeViewModel }) as Widget;
            disposables.Add(widget2);
            // Neither sub-view expands or fills, so the box is only as tall as their natural
            // heights.
            PackStart(widget, false, false, 0u);
            PackStart(widget2, false, false, 0u);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
