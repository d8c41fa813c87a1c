/*
 * Shows the zoom overview image rendered by the view model and reports the space it has been
 * given. Every size allocation writes the new width and height into the view model's Size
 * property. Each change of the view model's Image property is forwarded to the inner GraphArea,
 * unless the image is missing or the last reported size has a zero dimension.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Awg.ZoomOverview;
using GarraRio.GTK.Controls;
using Size = Velbebex.Common.Types.Drawing.Size;

namespace GarraRioViews
{
    sealed class AwgZoomOverviewGraphView : Grid
    {
        private readonly AwgZoomOverviewGraphViewModel _viewModel;
        private readonly CompositeDisposable _disposable = new();
        private GraphArea _graphArea;

        public AwgZoomOverviewGraphView(AwgZoomOverviewGraphViewModel vm)
        {
            _viewModel = vm;
            
            CreateControls();
            BuildUserInterface();

            _viewModel.Invalidate();
        }

        void CreateControls()
        {
            CanFocus = true;
            AppPaintable = true;
            // Makes the grid focusable, self-painted and subscribed to every event type.
            AddEvents((int)EventMask.AllEventsMask);

            _graphArea = new()
            {
                Hexpand = true,
                Vexpand = true
            };
            _disposable.Add(_graphArea);

            // The GraphArea sits inside an EventBox, which gives it a window to receive input
            // events. The EventBox fills the grid's only cell.
            var eventBox = new EventBox();
            eventBox.Add(_graphArea);

            Attach(eventBox, 0, 0, 1, 1);
            ShowAll();
        }

        void BuildUserInterface()
        {
            // Binds the Image property to UpdateImage, so a new image from the view model reaches
            // the GraphArea.
            _disposable.Add(_viewModel
                .AttachMethodUp<AwgZoomOverviewGraphViewModel, Velbebex.Common.Types.Drawing.Interfaces.IImage>
                (() => _viewModel.Image, UpdateImage));
        }

        protected override void OnSizeAllocated(Rectangle allocation)
        {
            // Set before the base call, so the view model gets the size from the same allocation
            // pass. For example, a 300 by 90 allocation becomes Size(300, 90).
            _viewModel.Size = new Size(allocation.Width, allocation.Height);
            
            base.OnSizeAllocated(allocation);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposable.Dispose();
            }
            
            base.Dispose(disposing);
        }

        private void UpdateImage(Velbebex.Common.Types.Drawing.Interfaces.IImage image)
        {
            // Skips drawing in four cases: the image is null, either reported dimension is 0 (such
            // as a 0 by 90 size), or the graph area does not exist yet.
            if (image == null || _viewModel.Size.Width == 0 || _viewModel.Size.Height == 0 || _graphArea == null)
            {
                return;
            }

            _graphArea.UpdateImage(image);
        }
    }
}
