/*
 * Assembles the channel options panel by asking the view locator for a view for each of four child
 * view models (source, generate, X axis, Y axis) and stacking them top to bottom in a vertical
 * box. The locator is resolved from the default container when the object is constructed, so it
 * must be registered before this view is built. Each created widget is added to the composite and
 * disposed with the panel. Invalidate and ShowAll run after all children are packed.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Masks.OptionsPanel;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;
using static System.Linq.Enumerable;

namespace GarraRio.GTK.Masks.OptionsPanel
{
    public class MasksChannelOptionsPanelView : Grid
    {
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly MasksChannelOptionsPanelViewModel viewModel;
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

        public MasksChannelOptionsPanelView(
            MasksChannelOptionsPanelViewModel vm
        )
        {
            this.viewModel = vm;
            this.SetupUI();
            this.viewModel.Invalidate();
            this.ShowAll();
        }

        private void SetupUI()
        {
            // Homogeneous false with spacing 0 lets each child keep its own height with no gap.
            VBox contents = new VBox(false, 0)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Vexpand = true
            };
            
            // CreateView gets the runtime type of the child view model. If the result is null or
            // not a Widget, that section is skipped and the rest still appear in the same order.
            if (this.viewLocator.CreateView(this.viewModel.MaskCreatorSourceViewModel.GetType(), this.viewModel.MaskCreatorSourceViewModel) is Widget c1)
            {
                this.disposables.Add(c1);
                contents.PackStart(c1, false, false, 0);
            }
            
            if (this.viewLocator.CreateView(this.viewModel.MaskCreatorGenerateViewModel.GetType(), this.viewModel.MaskCreatorGenerateViewModel) is Widget c2)
            {
                this.disposables.Add(c2);
                contents.PackStart(c2, false, false, 0);
            }
            
            if (this.viewLocator.CreateView(this.viewModel.MaskCreatorXAxisViewModel.GetType(), this.viewModel.MaskCreatorXAxisViewModel) is Widget c3)
            {
                this.disposables.Add(c3);
                contents.PackStart(c3, false, false, 0);
            }

            if (this.viewLocator.CreateView(this.viewModel.MaskCreatorYAxisViewModel.GetType(), this.viewModel.MaskCreatorYAxisViewModel) is Widget c4)
            {
                this.disposables.Add(c4);
                contents.PackStart(c4, false, false, 0);
            }

            this.Attach(contents, 0, 0, 1, 1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
