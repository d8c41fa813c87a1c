/*
 * Builds the bit-stream options panel out of child views. For each child view model it asks the
 * shared view locator for a matching widget, packs it into a vertical stack and registers it in a
 * composite disposable, so the panel disposes its children along with itself. The two logic-level
 * views sit side by side in one horizontal row under the stream views. The constructor builds the
 * layout first, then invalidates the view model, then shows everything.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.Awg.OptionsPanel;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;

namespace GarraRio.GTK.Awg.OptionsPanel
{
    public class AwgBitStreamOptionsPanelView : Grid
    {
        private readonly AwgBitStreamOptionsPanelViewModel vm;
        private readonly CompositeDisposable d = new CompositeDisposable();
        /// <summary>
        /// Resolved by the field initialiser, so the locator is ready before the constructor body
        /// calls InitComponents.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

        public AwgBitStreamOptionsPanelView(AwgBitStreamOptionsPanelViewModel vm)
        {
            this.vm = vm;
            InitComponents();
            // Runs after InitComponents, so the child views already exist when the view model is
            // invalidated.
            vm.Invalidate();
            // GTK 3 widgets start hidden, so without ShowAll none of the packed children would
            // appear.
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

            // Passes the runtime type, so the locator picks the view for the concrete view model
            // type.
            var awgBinaryBitStream = viewLocator.CreateView(vm.AwgBinaryBitStream.GetType(), vm.AwgBinaryBitStream) as Widget;

            // The as cast gives null when the locator returns nothing or a non-widget, and that
            // slot is then skipped.
            if (awgBinaryBitStream != null)
            {
                d.Add(awgBinaryBitStream);
                vBox.PackStart(awgBinaryBitStream, false, false, 0);
            }

            var awgHexBitStream = viewLocator.CreateView(vm.AwgHexBitStream.GetType(), vm.AwgHexBitStream) as Widget;

            if (awgHexBitStream != null)
            {
                awgHexBitStream.MarginTop = 15;
                d.Add(awgHexBitStream);
                vBox.PackStart(awgHexBitStream, false, false, 0);
            }

            // Holds the high and low levels as one horizontal row, 15 px below the stream views.
            var logicLevelBox = new HBox(false, 0)
            {
                MarginTop = 15,
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Start,
                Vexpand = false
            };

            var awgLogicHighValue = viewLocator.CreateView(vm.AwgLogicHighValue.GetType(), vm.AwgLogicHighValue) as Widget;

            if (awgLogicHighValue != null)
            {
                d.Add(awgLogicHighValue);
                logicLevelBox.PackStart(awgLogicHighValue, false, false, 0);
            }

            var awgLogicLowValue = viewLocator.CreateView(vm.AwgLogicLowValue.GetType(), vm.AwgLogicLowValue) as Widget;

            if (awgLogicLowValue != null)
            {
                // Leaves a 16 px gap after the high-level view.
                awgLogicLowValue.MarginLeft = 16;
                d.Add(awgLogicLowValue);
                logicLevelBox.PackStart(awgLogicLowValue, false, false, 0);
            }

            vBox.PackStart(logicLevelBox, false, false, 0);

            Attach(vBox, 0, 0, 1, 1);
            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes every child view added to d.
                d.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
