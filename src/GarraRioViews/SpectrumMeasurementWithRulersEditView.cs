/*
 * Lays out the edit panel for a spectrum measurement with rulers. Its rows hold a source channel
 * selector, a scope choice row, a ruler view choice row and the peak span view, all in the base
 * class's Container grid. The scope and ruler view rows are shown or hidden as the view model's
 * IsMeasurementScopeOptionVisible and IsMeasurementWindowOptionVisible change, through links made
 * with AttachMethodUp. Every label is styled by one shared CSS provider, which therefore has to
 * exist before any label is built. Widgets, links and subscriptions go into one
 * CompositeDisposable released on Dispose, and Invalidate runs after the layout is finished.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.Measurements.MeasurementEditSettings;

namespace GarraRioViews
{
    internal sealed class SpectrumMeasurementWithRulersEditView : MeasurementEditViewBase
    {
        private readonly SpectrumMeasurementWithRulersEditViewModel spectrumViewModel;
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private readonly CompositeDisposable disposable = new CompositeDisposable();

        /// <summary>
        /// Holds the ruler view choices built by GetWindowChoicesContainer, and
        /// ShowMeasurementWindowOption toggles it.
        /// </summary>
        private Container channelChoicesContainer;
        /// <summary>
        /// Holds the scope choices built by GetScopeChoices, and ShowScopeChoices toggles it.
        /// </summary>
        private Widget windowChoicesContainer;

        /// <summary>
        /// Shared by every label through GetLabel and kept until the view is disposed.
        /// </summary>
        private ThemedCssProvider themedCssProvider;

        public SpectrumMeasurementWithRulersEditView(
            SpectrumMeasurementWithRulersEditViewModel viewModel) : base(viewModel)
        {
            spectrumViewModel = viewModel;
            Initialize();
            spectrumViewModel.Invalidate();
        }

        private void Initialize()
        {
            // Must be created first, because GetLabel inside the three builders below styles each
            // label with it.
            themedCssProvider = new ThemedCssProvider();
            disposable.Add(themedCssProvider);

            var channelChoicesView = GetChannelChoicesView();
            channelChoicesContainer = GetWindowChoicesContainer();
            windowChoicesContainer = GetScopeChoices();

            // The peak span view comes from the view locator by the runtime type of PeakSpanVm.
            var widgetSpan =
                viewLocator.CreateView(
                    spectrumViewModel.PeakSpanVm.GetType(),
                    spectrumViewModel.PeakSpanVm) as Widget;

            widgetSpan.MarginTop = 15;
            disposable.Add(widgetSpan);

            // Rows from top to bottom hold source, scope, ruler view and span; the choice rows
            // span two columns, while the span view occupies column 0 only.
            Container.Attach(channelChoicesView, 0, 0, 2, 1);
            Container.Attach(windowChoicesContainer, 0, 1, 2, 1);
            Container.Attach(channelChoicesContainer, 0, 2, 2, 1);
            Container.Attach(widgetSpan, 0, 3, 1, 1);
        }

        private Widget GetChannelChoicesView()
        {
            var container = new VBox();

            var label = GetLabel("CommonTerms.Source");

            var state =
                new SynchronizedChoiceWrappingMultiStateControl(
                    87,
                    22,
                    spectrumViewModel.ChannelColumns,
                    spectrumViewModel.ChannelChoices);
            disposable.Add(state);

            container.Add(label);
            container.Add(state);

            return container;
        }

        private Container GetWindowChoicesContainer()
        {
            Container windowChoicesContainer = new VBox();

            var windowOptionLabel = GetLabel("Measurements.RulerView");
            windowChoicesContainer.Add(windowOptionLabel);

            // The ruler view choices reuse ChannelColumns as their column count but offer
            // MeasurementWindows as the choices.
            var choicesViewModel =
                new SynchronizedChoiceWrappingMultiStateControl(
                    87,
                    22,
                    spectrumViewModel.ChannelColumns,
                    spectrumViewModel.MeasurementWindows);
            disposable.Add(choicesViewModel);

            windowChoicesContainer.Add(choicesViewModel);

            // Links IsMeasurementWindowOptionVisible to ShowMeasurementWindowOption, and keeps the
            // returned handle so the link ends with the view.
            disposable.Add(
                spectrumViewModel.AttachMethodUp(
                    () => spectrumViewModel.IsMeasurementWindowOptionVisible,
                    ShowMeasurementWindowOption));

            return windowChoicesContainer;
        }

        private Widget GetScopeChoices()
        {
            var container = new VBox();

            var scopeLabel = GetLabel("Measurements.scopeLabel.Text");
            container.Add(scopeLabel);

            // Two children wide with 22-pixel icons; each choice is paired with the
            // "Measurements.{0}" key pattern.
            var scopeChoicesOption =
                new MultiStateListRow<SpectrumMeasurementWithRulersEditViewModel>(
                    spectrumViewModel,
                    viewModel => viewModel.SelectedScope,
                    viewModel => viewModel.ScopeChoices,
                    "Measurements.{0}",
                    orientation: MultiStateListOrientation.Horizontal,
                    widthInChildren: 2,
                    iconHeight: 22);

            disposable.Add(scopeChoicesOption);

            container.Add(scopeChoicesOption);

            // Links IsMeasurementScopeOptionVisible to ShowScopeChoices, and the link is released
            // on Dispose.
            disposable.Add(
                spectrumViewModel.AttachMethodUp(
                    () => spectrumViewModel.IsMeasurementScopeOptionVisible,
                    ShowScopeChoices));
            return container;
        }

        /// <summary>
        /// Hiding goes through HideAndDisableShowAll rather than a plain Hide. Showing first
        /// reverses that with ShowAndEnableShowAll, then ShowAll reveals the container's children.
        /// </summary>
        private void ShowMeasurementWindowOption(bool show)
        {
            if (show)
            {
                channelChoicesContainer.ShowAndEnableShowAll();
                channelChoicesContainer.ShowAll();
            }
            else
            {
                channelChoicesContainer.HideAndDisableShowAll();
            }
        }

        /// <summary>
        /// Follows the same show and hide pattern for the scope choices container.
        /// </summary>
        private void ShowScopeChoices(bool show)
        {
            if (show)
            {
                windowChoicesContainer.ShowAndEnableShowAll();
                windowChoicesContainer.ShowAll();
            }
            else
            {
                windowChoicesContainer.HideAndDisableShowAll();
            }
        }

        /// <summary>
        /// Every label gets a start alignment, a top margin of 15 and a bottom margin of 5. A null
        /// key skips localization and leaves the text unset, while a non-null key adds its
        /// subscription to the disposable.
        /// </summary>
        private Label GetLabel(string text = null)
        {
            var label = new Label { Halign = Align.Start, MarginTop = 15, MarginBottom = 5 };
            if (text != null)
            {
                disposable.Add(label.Localize(text));
            }

            themedCssProvider.ThemeWidget(label);
            return label;
        }

        /// <summary>
        /// Releases the labels' subscriptions, the visibility links, the widgets and the shared
        /// provider on explicit disposal, then calls the base class.
        /// </summary>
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
