/*
 * Stacks the edit option views (sample count, scale, offset, normalise and both flips) in one
 * vertical box. Each view comes from the shared view locator and is added to a composite
 * disposable, so it is disposed with the panel. Any slot for which the locator gives no widget is
 * left out. The constructor builds the stack, invalidates the view model and then calls ShowAll,
 * because GTK 3 widgets start hidden.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.Awg.OptionsPanel;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Awg.OptionsPanel.Edit;

namespace GarraRio.GTK.Awg.OptionsPanel
{
    public class AwgEditOptionsPanelView : Grid
    {
        private readonly AwgEditOptionsPanelViewModel vm;
        private readonly CompositeDisposable d = new CompositeDisposable();
        /// <summary>
        /// Resolved when the field is initialised, so it can already be used inside InitComponents.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

        public AwgEditOptionsPanelView(AwgEditOptionsPanelViewModel vm)
        {
            this.vm = vm;
            InitComponents();
            vm.Invalidate();
            ShowAll();
        }

        private void InitComponents()
        {
            var vBox = new VBox(false, 0)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Vexpand = true,
            };

            // Uses the overload that takes only the view model, so the locator works out the view
            // type itself.
            var numberOfSamples = viewLocator.CreateView(vm.AwgNumberOfSamples) as Widget;

            // Null when no widget comes back, and then that row is skipped.
            if (numberOfSamples != null)
            {
                d.Add(numberOfSamples);
                vBox.PackStart(numberOfSamples, false, false, 0);
            }

            var viewScale = viewLocator.CreateView(vm.AwgScale) as Widget;

            if (viewScale != null)
            {
                d.Add(viewScale);
                // The scale and offset rows sit 15 px below the row above them; the three toggle
                // rows below them use 20 px.
                viewScale.MarginTop = 15;
                vBox.PackStart(viewScale, false, false, 0);
            }

            var viewOffset = viewLocator.CreateView(vm.AwgOffset) as Widget;

            if (viewOffset != null)
            {
                d.Add(viewOffset);
                viewOffset.MarginTop = 15;
                vBox.PackStart(viewOffset, false, false, 0);
            }

            var viewNormalise = viewLocator.CreateView(vm.AwgNormalise) as Widget;

            if (viewNormalise != null)
            {
                d.Add(viewNormalise);
                viewNormalise.MarginTop = 20;
                vBox.PackStart(viewNormalise, false, false, 0);
            }

            var viewFlipVertical = viewLocator.CreateView(vm.AwgFlipVertical) as Widget;

            if (viewFlipVertical != null)
            {
                d.Add(viewFlipVertical);
                viewFlipVertical.MarginTop = 20;
                vBox.PackStart(viewFlipVertical, false, false, 0);
            }

            var viewFlipHorizontal = viewLocator.CreateView(vm.AwgFlipHorizontal) as Widget;

            if (viewFlipHorizontal != null)
            {
                d.Add(viewFlipHorizontal);
                viewFlipHorizontal.MarginTop = 20;
                vBox.PackStart(viewFlipHorizontal, false, false, 0);
            }

            // Puts the whole stack in the grid's single cell at column 0, row 0.
            Attach(vBox, 0, 0, 1, 1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes all the child views gathered in d.
                d.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
