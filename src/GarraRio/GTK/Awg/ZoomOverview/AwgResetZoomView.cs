/*
 * Builds a one-cell grid with an image-only button that runs the view model's ResetZoom command.
 * The constructor creates the button, binds its clicks, then calls Invalidate. Dispose releases
 * the button and subscription together.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Controls.Themed;
using Velbebex.ViewModels.Awg.ZoomOverview;
using CompositeDisposable = System.Reactive.Disposables.CompositeDisposable;

namespace GarraRio.GTK.Awg.ZoomOverview
{
    public class AwgResetZoomView : Grid
    {
        private readonly AwgResetZoomViewModel _viewModel;
        private readonly CompositeDisposable _disposable = new();
        private ThemedImageButton _button;

        private const string ImageName = "IconsImages.Zoom_ResetView_alpha_104x64";

        public AwgResetZoomView(AwgResetZoomViewModel vm)
        {
            _viewModel = vm;

            CreateControls();
            BuildUserInterface();
            
            _viewModel.Invalidate();
        }

        void CreateControls()
        {
            // Unlike the labelled toolbar buttons, this one gets no CSS template. It keeps a fixed
            // 32 by 22 size request and does not expand, so it stays compact when packed at the
            // end of a row.
            _button = new ThemedImageButton(ImageName, false, -1, 17, Align.Center, Align.Center)
            {
                WidthRequest = 32,
                HeightRequest = 22,
                Valign = Align.Center,
                Hexpand = false,
                Vexpand = false,
                Rounded = true
            };
            _disposable.Add(_button);

            Attach(_button, 0, 0, 1, 1);
        }

        void BuildUserInterface()
        {
            // The subscription is stored so that disposing the view detaches the button from
            // ResetZoom.
            _disposable.Add(_button.AttachObserver(_viewModel.ResetZoom));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposable.Dispose();
            }
            
            base.Dispose(disposing);
        }
    }
}
