/*
 * Fills the base panel's Container with a spectrum layout. Row 0 holds a localized "Source" label
 * above a channel chooser, spanning two columns. Row 1 holds a peak-span view that the view
 * locator creates for the PeakSpanVm's runtime type. The base constructor runs first, so Container
 * exists before this InitializeComponent attaches to it. The view model is invalidated only after
 * the widgets are built.
 */
using System.Reactive.Disposables;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Gtk;

namespace GarraRio.GTK.Measurements.MeasurementEditSettings
{
    public class SpectrumMeasurementEditView : MeasurementEditViewBase
    {
        private readonly SpectrumMeasurementEditViewModel _viewModel;

        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

        /// <summary>
        /// This set is separate from the base class's disposables: Dispose releases this set first,
        /// then the base call releases its own.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public SpectrumMeasurementEditView(SpectrumMeasurementEditViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;

            InitializeComponent();

            _viewModel.Invalidate();
        }

        private void InitializeComponent()
        {
            var selectChannelContainer = SelectChannelContainer();
            var peakSpanContainer = _viewLocator.CreateView(_viewModel.PeakSpanVm.GetType(), _viewModel.PeakSpanVm) as Widget;
            peakSpanContainer.MarginTop = 15;
            _disposables.Add(peakSpanContainer);

            Container.Attach(selectChannelContainer, 0, 0, 2, 1);
            Container.Attach(peakSpanContainer, 0, 1, 1, 1);
        }

        private Widget SelectChannelContainer()
        {
            var container = new VBox()
            {
                MarginLeft = 10,
                MarginRight = 10
            };

            var selectChannelLabel = new Label()
            {
                Halign = Align.Start,
                MarginBottom = 5,
            };
            _disposables.Add(selectChannelLabel.Localize("CommonTerms.Source"));

            // This provider is disposed right after theming the label, whereas the base view keeps
            // its provider in its disposables until Dispose.
            using (ThemedCssProvider cssProvider = new ThemedCssProvider())
            {
                cssProvider.ThemeWidget(selectChannelLabel);
            }

            // Here each choice gets a fixed 87 by 22 size, whereas MeasurementsSelectionView
            // divides a 190-pixel width among the columns.
            SynchronizedChoiceWrappingMultiStateControl channelSelect = new SynchronizedChoiceWrappingMultiStateControl(87, 22,
                _viewModel.ChannelColumns, _viewModel.ChannelChoices);
            _disposables.Add(channelSelect);

            container.Add(selectChannelLabel);
            container.Add(channelSelect);

            return container;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
