/*
 * Builds the display tab for a digital group directly on this grid. The view locator creates child
 * views for the group's name, trace drawing, numeric format and channel visibility view models,
 * and they are placed in rows 0 to 3 of three homogeneous columns. Each created Widget is tracked
 * and disposed with the tab; a result that is not a Widget is skipped.
 */
using Gtk;
using System.Reactive.Disposables;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.DigitalChannels.Tabs;

namespace GarraRio.GTK.DigitalChannels.Tabs
{
    public class DigitalGroupDisplayTabView : Grid
    {
        #region Fileds

        private readonly DigitalGroupDisplayTabViewModel viewModel;
        private readonly CompositeDisposable disposables;
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

        #endregion Fileds

        #region Constructors

        public DigitalGroupDisplayTabView(DigitalGroupDisplayTabViewModel vm)
        {
            viewModel = vm;

            // Must be created before buildLayout, which adds child widgets to it, because the
            // field has no initializer.
            disposables = new CompositeDisposable();

            this.buildLayout();
            viewModel.Invalidate();
        }

        #endregion Constructors

        #region Methods

        private void buildLayout()
        {
            ColumnHomogeneous = true;
            MarginTop = 10;
            MarginLeft = 10;
            MarginRight = 10;

            Valign = Align.Start;
            Halign = Align.Fill;

            if (this.viewLocator.CreateView(this.viewModel.GroupNameViewModel.GetType(), this.viewModel.GroupNameViewModel) is Widget widget1)
            {
                this.disposables.Add(widget1);

                Attach(widget1, 0, 0, 3, 1);
                widget1.MarginBottom = 15;
            }

            if (this.viewLocator.CreateView(this.viewModel.GroupTraceDrawViewModel.GetType(), this.viewModel.GroupTraceDrawViewModel) is Widget widget2)
            {
                this.disposables.Add(widget2);
                Attach(widget2, 0, 1, 2, 1);
                widget2.MarginBottom = 15;
            }

            // An empty box fills column 2 of row 1 beside the trace draw view, which spans only
            // columns 0 and 1.
            Box box = new Box(Orientation.Horizontal, 0);
            Attach(box, 2, 1, 1, 1);

            if (this.viewLocator.CreateView(this.viewModel.GroupNumericFormatViewModel.GetType(), this.viewModel.GroupNumericFormatViewModel) is Widget widget3)
            {
                this.disposables.Add(widget3);
                Attach(widget3, 0, 2, 3, 1);
                widget3.Halign = Align.Fill;
                widget3.MarginBottom = 15;
            }

            // Row 3 spans columns 0 and 1; column 2 stays empty.
            if (this.viewLocator.CreateView(this.viewModel.GroupShowChannelsViewModel.GetType(), this.viewModel.GroupShowChannelsViewModel) is Widget widge4)
            {
                this.disposables.Add(widge4);
                Attach(widge4, 0, 3, 2, 1);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the child views created in buildLayout before the base grid is torn
                // down.
                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion Methods
    }
}
