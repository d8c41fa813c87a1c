/*
 * Hosts the draw-type view for AWG drawing options. The view is made by the shared view locator
 * from AwgDrawTypeViewModel, placed in the grid's only cell and tracked for disposal. Unlike the
 * other panels, ShowAll runs inside InitComponents, which is still before the view model is
 * invalidated.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.Awg.OptionsPanel;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;

namespace GarraRioViews
{
    internal sealed class AwgDrawOptionsPanelView : Grid
    {
        private readonly AwgDrawOptionsPanelViewModel vm;
        private readonly CompositeDisposable d = new CompositeDisposable();
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

        public AwgDrawOptionsPanelView(AwgDrawOptionsPanelViewModel vm)
        {
            this.vm = vm;
            InitComponents();
            vm.Invalidate();
        }

        private void InitComponents()
        {
            // Uses the overload that takes only the view model, so the locator decides which view
            // to build.
            var awgDrawType = viewLocator.CreateView(vm.AwgDrawTypeViewModel) as Widget;
            d.Add(awgDrawType);
            Attach(awgDrawType, 0, 0, 1, 1);
            ShowAll();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the draw-type view held in d.
                d.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
