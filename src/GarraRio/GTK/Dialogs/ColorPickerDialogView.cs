/*
 * Shows the stock GTK colour selection dialog each time this dialog is shown, seeded with the view
 * model's previous and current colours. The constructor stores the view model, resolves the view
 * locator from the IoC container and subscribes to the Shown event. Each Shown runs the picker
 * modally, and only an Ok response hands the chosen colour back through SetColourOnClose. The
 * Shown subscription lives in a CompositeDisposable that is released when the widget is disposed.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Dialogs.ColorPicker;
using GarraRio.GTK.Helpers.Converters;


namespace GarraRio.GTK.Dialogs
{
    public class ColorPickerDialogView : DialogService.DialogView
    {
        readonly IViewLocator _viewLocator;
        readonly ColorPickerViewModel _viewModel;
        private readonly CompositeDisposable _subscribers;

        public ColorPickerDialogView(ColorPickerViewModel viewModel, Window owner)
        {
            _viewModel = viewModel;
            _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
            _subscribers = new CompositeDisposable();

            this.TransientFor = owner;

            InitialiseComponents();
        }

        public void InitialiseComponents()
        {
            // Turning Shown into an observable lets the handler be removed by disposing
            // _subscribers instead of by a matching -=.
            _subscribers.Add(Observable.FromEventPattern(h => Shown += h, h => Shown -= h)
                .Subscribe(args => OnDialogShow(args.Sender, (System.EventArgs)args.EventArgs)));
        }

        private void OnDialogShow(object sender, System.EventArgs e)
        {
            // The picker is disposed when the block exits, including on the early return for a
            // non-Ok response.
            using (var colourPicker = new ColorSelectionDialog(null))
            {
                // The picker is parented to the located main view, not to the owner given to the
                // constructor; the as-cast yields null when the main view is not a Window.
                colourPicker.TransientFor = _viewLocator.MainView as Window;
                colourPicker.ColorSelection.SetPreviousRgba(GtkConverters.ConvertColor(_viewModel.PreviousColor));
                colourPicker.ColorSelection.CurrentRgba = GtkConverters.ConvertColor(_viewModel.CurrentColor);
                colourPicker.ColorSelection.HasPalette = true;
                // Run blocks in a nested loop until the user responds, so the lines below read the
                // final selection.
                var response = colourPicker.Run();

                if (response != (int) ResponseType.Ok) 
                    return;

                var color = GtkConverters.ConvertColor(colourPicker.ColorSelection.CurrentRgba);
                _viewModel.SetColourOnClose(color);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _subscribers.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
