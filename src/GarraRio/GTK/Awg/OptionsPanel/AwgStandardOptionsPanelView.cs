/*
 * Lays out the standard waveform options. The wave-shape view is on top, then a row with the
 * minimum value at the left edge and the maximum value at the right edge, then the cycle count and
 * the duty cycle. Every view is made by the shared view locator, packed only when it is a widget,
 * and added to a composite disposable that the panel disposes with itself. The constructor builds
 * the layout, invalidates the view model, then shows all widgets.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.Awg.OptionsPanel;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;

namespace GarraRio.GTK.Awg.OptionsPanel
{
    public class AwgStandardOptionsPanelView : Grid
    {
        private readonly AwgStandardOptionsPanelViewModel vm;
        private readonly CompositeDisposable d = new CompositeDisposable();
        /// <summary>
        /// Ready before InitComponents runs, because field initialisers run before the constructor
        /// body.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

        public AwgStandardOptionsPanelView(AwgStandardOptionsPanelViewModel vm)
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

            // Passing the runtime type makes the locator choose the view for the concrete
            // wave-shapes view model.
            var awgWaveShapes = viewLocator.CreateView(vm.AwgWaveShapes.GetType(), vm.AwgWaveShapes) as Widget;

            if (awgWaveShapes != null)
            {
                d.Add(awgWaveShapes);
                vBox.PackStart(awgWaveShapes, false, false, 0);
            }

            var hBox = new HBox(false, 0)
            {
                Halign = Align.Fill,
                MarginTop = 15,
                Hexpand = true
            };
            // Packed into the stack before its children are added. This fixes its place right
            // under the wave shapes and above the cycles and duty cycle views.
            vBox.PackStart(hBox, false, false, 0);

            var awgMinimumWaveValue = viewLocator.CreateView(vm.AwgMinimumWaveValue.GetType(), vm.AwgMinimumWaveValue) as Widget;

            if (awgMinimumWaveValue != null)
            {
                d.Add(awgMinimumWaveValue);
                // PackStart keeps the minimum at the left of the row.
                hBox.PackStart(awgMinimumWaveValue, false, false, 0);
            }

            var awgMaximumWaveValue = viewLocator.CreateView(vm.AwgMaximumWaveValue.GetType(), vm.AwgMaximumWaveValue) as Widget;

            if (awgMaximumWaveValue != null)
            {
                d.Add(awgMaximumWaveValue);
                // PackEnd puts the maximum at the right of the row, so the two values sit at
                // opposite edges.
                hBox.PackEnd(awgMaximumWaveValue, false, false, 0);
            }

            var awgNumberOfCycles = viewLocator.CreateView(vm.AwgNumberOfCycles.GetType(), vm.AwgNumberOfCycles) as Widget;
            
            if (awgNumberOfCycles != null)
            {
                d.Add(awgNumberOfCycles);
                // The cycles and duty cycle rows each sit 15 px below the row above them.
                awgNumberOfCycles.MarginTop = 15;
                vBox.PackStart(awgNumberOfCycles, false, false, 0);
            }

            var awgDutyCycle = viewLocator.CreateView(vm.AwgDutyCycle.GetType(), vm.AwgDutyCycle) as Widget;
            
            if (awgDutyCycle != null)
            {
                d.Add(awgDutyCycle);
                awgDutyCycle.MarginTop = 15;
                vBox.PackStart(awgDutyCycle, false, false, 0);
            }

            Attach(vBox, 0, 0, 1, 1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes all child views held in d.
                d.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
