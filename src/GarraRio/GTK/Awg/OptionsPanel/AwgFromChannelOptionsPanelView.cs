/*
 * Stacks the views for importing a waveform from a channel. Each child view model (channel choice,
 * sample count, whole-trace import, import between time rulers and the info section) is turned
 * into a widget by the shared view locator. The widgets are packed top to bottom with no margins
 * and added to a composite disposable that the panel disposes with itself. The constructor builds
 * the stack, then invalidates the view model, then shows all widgets.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.Awg.OptionsPanel;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;

namespace GarraRio.GTK.Awg.OptionsPanel
{
    public class AwgFromChannelOptionsPanelView : Grid
    {
        private readonly AwgFromChannelOptionsPanelViewModel vm;
        private readonly CompositeDisposable d = new CompositeDisposable();
        /// <summary>
        /// Resolved from the default IoC container when the field is initialised.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

        public AwgFromChannelOptionsPanelView(AwgFromChannelOptionsPanelViewModel vm)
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

            // Passing the runtime type lets the locator choose the view for the concrete view
            // model.
            var awgSelectChannel = viewLocator.CreateView(vm.AwgSelectChannelViewModel.GetType(), vm.AwgSelectChannelViewModel) as Widget;

            // A null result, from an empty return or a non-widget, leaves this row out.
            if (awgSelectChannel != null)
            {
                d.Add(awgSelectChannel);
                vBox.PackStart(awgSelectChannel, false, false, 0);
            }

            var awgNumberOfSamples = viewLocator.CreateView(vm.AwgNumberOfChannelSamplesViewModel.GetType(), vm.AwgNumberOfChannelSamplesViewModel) as Widget;

            if (awgNumberOfSamples != null)
            {
                d.Add(awgNumberOfSamples);
                vBox.PackStart(awgNumberOfSamples, false, false, 0);
            }

            var awgImportWholeTrace = viewLocator.CreateView(vm.AwgImportWholeTraceViewModel.GetType(), vm.AwgImportWholeTraceViewModel) as Widget;

            if (awgImportWholeTrace != null)
            {
                d.Add(awgImportWholeTrace);
                vBox.PackStart(awgImportWholeTrace, false, false, 0);
            }

            var awgImportBetweenTimeRulers = viewLocator.CreateView(vm.AwgImportBetweenTimeRulersViewModel.GetType(), vm.AwgImportBetweenTimeRulersViewModel) as Widget;

            if (awgImportBetweenTimeRulers != null)
            {
                d.Add(awgImportBetweenTimeRulers);
                vBox.PackStart(awgImportBetweenTimeRulers, false, false, 0);
            }

            // This variable holds the view built for the info section view model.
            var awgNeedMapping = viewLocator.CreateView(vm.AwgFromChannelInfoSectionViewModel.GetType(), vm.AwgFromChannelInfoSectionViewModel) as Widget;

            if (awgNeedMapping != null)
            {
                d.Add(awgNeedMapping);
                vBox.PackStart(awgNeedMapping, false, false, 0);
            }

            // The stack fills the grid's single cell, column 0 and row 0.
            Attach(vBox, 0, 0, 1, 1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes each child view registered in d.
                d.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
