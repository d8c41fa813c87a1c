/*
 * Lays out the edit panel for a spectrum measurement with harmonics: a source channel selector,
 * followed by the peak span, highest harmonic and harmonic search range views in rows 0 to 3 of
 * the base class's Container grid. The view locator resolves the three sub-views from the runtime
 * type of each child view model, so which widget appears depends on what the locator returns for
 * that type. Created widgets and subscriptions are gathered in one CompositeDisposable released on
 * Dispose, and Invalidate runs once the layout is complete.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Measurements.MeasurementEditSettings
{
    public class SpectrumMeasurementWithHarmonicsEditView : MeasurementEditViewBase
    {
        private readonly SpectrumMeasurementWithHarmonicsEditViewModel spectrumWithHarmonicsViewModel;
        /// <summary>
        /// Resolved from the default container when the field initializes, which happens before the
        /// constructor body runs.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private readonly CompositeDisposable disposable = new CompositeDisposable();

        public SpectrumMeasurementWithHarmonicsEditView(SpectrumMeasurementWithHarmonicsEditViewModel viewModel) : base(viewModel)
        {
            this.spectrumWithHarmonicsViewModel = viewModel;
            Initialize();
            spectrumWithHarmonicsViewModel.Invalidate();
        }

        private void Initialize()
        {
            var channelChoicesView = GetChannelChoicesView();

            var widgetSpan = GetView(spectrumWithHarmonicsViewModel.PeakSpanVm);
            var widgetHighestHarmonic = GetView(spectrumWithHarmonicsViewModel.HighestHarmonicVm);
            var widgetHarmonicSearchRange = GetView(spectrumWithHarmonicsViewModel.HarmonicSearchRangeVm);

            Container.Attach(channelChoicesView, 0, 0, 1, 1);
            Container.Attach(widgetSpan, 0, 1, 1, 1);
            Container.Attach(widgetHighestHarmonic, 0, 2, 1, 1);
            Container.Attach(widgetHarmonicSearchRange, 0, 3, 1, 1);
        }

        /// <summary>
        /// If the locator returns null or a non-widget, an empty EventBox fills the grid row
        /// instead, and that placeholder is not tracked for disposal. The value named heightRequest
        /// is applied as the top margin, 15 by default.
        /// </summary>
        private Widget GetView(ViewModelBase viewModelBase, int heightRequest = 15)
        {
            var result = viewLocator.CreateView(viewModelBase.GetType(), viewModelBase) as Widget;
            if (result != null)
            {
                result.MarginTop = heightRequest;
                disposable.Add(result);
                return result;
            }

            return new EventBox();
        }

        private Widget GetChannelChoicesView()
        {
            var container = new VBox();

            var label = new Label { Halign = Align.Start, MarginBottom = 5 };
            disposable.Add(label.Localize("CommonTerms.Source"));

            // The provider is disposed right after the label is styled.
            using (var themedCssProvider = new ThemedCssProvider())
            {
                themedCssProvider.ThemeWidget(label);
            }

            // The column count and the choices both come from the view model, and the control is
            // tracked for disposal with the rest.
            var state = new SynchronizedChoiceWrappingMultiStateControl(
                87,
                22,
                spectrumWithHarmonicsViewModel.ChannelColumns,
                spectrumWithHarmonicsViewModel.ChannelChoices);
            disposable.Add(state);

            container.Add(label);
            container.Add(state);

            return container;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
