/*
 * Builds the measurements options panel as a tab tray holding selection, logging and, when the
 * view model allows it, settings tabs, each a view created by the view locator. Selecting a tab is
 * turned into an observable subscription that maps the tab's position to a fixed name and passes
 * that name to the view model's TabSelected command. All views, the tray and the subscription
 * share one CompositeDisposable disposed with the panel.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.OptionsPanel;
using GarraRio.GTK.Controls;

namespace GarraRioViews
{
    sealed class MeasurementsOptionsPanelView : OptionsPanelViewBase<MeasurementsOptionsPanelViewModel>
    {
        private readonly MeasurementsOptionsPanelViewModel _viewModel;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Position k here names the k-th tab added to the tray: selection, export configuration,
        /// then settings.
        /// </summary>
        private readonly string[] _configurationTabNames = new string[] { "MeasurementsSelectionTab", "MeasurementExportConfigurationTab", "MeasurementsGlobalSettingsTab" };
        private OptionsPanelTabTray _container;

        public MeasurementsOptionsPanelView(MeasurementsOptionsPanelViewModel viewModel) : base(viewModel, false)
        {
            _viewModel = viewModel;

            BuildMvvmViews();
            SetTitle();
        }

        private void SetTitle()
        {
            _disposables.Add(this.Localize(() => Title, "Measurements.Title", title => string.Format(title, string.Empty)));
        }

        private void BuildMvvmViews()
        {
            var viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

            var tabSelectionView = viewLocator.CreateView(_viewModel.SelectionViewModel.GetType(), _viewModel.SelectionViewModel) as Widget;
            // The export and settings views get the locator as an extra argument, unlike the
            // selection view.
            var tabDataLogView = viewLocator.CreateView(_viewModel.ExportConfigurationViewModel.GetType(), _viewModel.ExportConfigurationViewModel, viewLocator) as Widget;
            var tabSettingsView = viewLocator.CreateView(_viewModel.SettingsViewModel.GetType(), _viewModel.SettingsViewModel, viewLocator) as Widget;

            // Fails construction outright if any of the three views cannot be created or is not a
            // GTK widget.
            if (tabSelectionView == null || tabDataLogView == null || tabSettingsView == null)
                throw new InvalidOperationException("View locator unable to resolve views");

            _disposables.Add(tabSelectionView);
            _disposables.Add(tabDataLogView);
            // The settings view is kept for disposal even when SettingsTabEnabled leaves it out of
            // the tray.
            _disposables.Add(tabSettingsView);

            // The tray takes the frame's width request, 210 from the base class.
            _container = new OptionsPanelTabTray(null) { WidthRequest = WidthRequest };
            _container.AddTab("CommonTerms.Add", "IconsImages.TabIcons_Measurements_alpha_152x72", tabSelectionView, true);
            _container.AddTab("CommonTerms.Logging", "IconsImages.TabIcons_Logging_alpha_152x72", tabDataLogView, true);

            if (_viewModel.SettingsTabEnabled)
                _container.AddTab("Toolbars.Settings.Label", "IconsImages.TabIcons_Settings_alpha_152x72", tabSettingsView, true);

            SetContent(_container);

            // Wraps the TabSelected event as an observable; disposing the subscription removes the
            // handler from the tray.
            _disposables.Add(Observable.FromEvent<Action<OptionsPanelTabButton>, OptionsPanelTabButton>(addHandler => _container.TabSelected += addHandler, removeHandler => _container.TabSelected -= removeHandler)
                                       .Subscribe(OnPanelChanged));

            _disposables.Add(_container);
        }

        private void OnPanelChanged(OptionsPanelTabButton tabButton)
        {
            // IndexOf yields -1 for a button not in the tray, which the check below turns into an
            // early return.
            int? itemIndex = _container?.Tabs.IndexOf(tabButton);
            if (!itemIndex.HasValue || itemIndex.Value < 0 || itemIndex.Value > _configurationTabNames.Length) return;

            // Example: clicking the second tab gives index 1, so
            // "MeasurementExportConfigurationTab" is passed to the command.
            _viewModel.TabSelected.Execute(_configurationTabNames[itemIndex.Value]);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _disposables.Dispose();

            base.Dispose(disposing);
        }
    }
}
