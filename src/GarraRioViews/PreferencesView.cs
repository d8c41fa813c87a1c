/*
 * Assembles the preferences tab by asking the view locator for a view for each child view model of
 * the preferences view model. The results are stacked top to bottom: start-up settings, usage
 * statistics, theme, line thickness, panel behaviour, panel layout, measurement system, then
 * keyboard shortcuts. A section is skipped when its view model is null or when the locator's
 * result is not a Widget. Each created view is registered in one composite disposable, which
 * Dispose releases after the base widget has been disposed.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Settings;

namespace GarraRioViews
{
    internal sealed class PreferencesView : VBox
    {
        private const int _preferencesMargin = 10;

        private const int _preferencesLeftMargin = 9;

        private readonly SettingsPreferencesViewModel _vm;

        /// <summary>
        /// Resolved from the default IoC container at construction, before the constructor body
        /// runs.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        public PreferencesView(SettingsPreferencesViewModel vm)
        {
            _vm = vm;

            Initialize();
        }

        private void Initialize()
        {
            MarginTop     = _preferencesMargin;
            MarginLeft    = _preferencesLeftMargin;
            MarginBottom  = _preferencesMargin;

            // The start-up view model is used without a null check, so it must be set; the others
            // below are optional.
            var startupView = _viewLocator.CreateView(_vm.SettingsStartupSettingsViewModel.GetType(),
                _vm.SettingsStartupSettingsViewModel) as Widget;

            if (startupView is not null)
            {
                PackStart(startupView, false, false, 0);
                _compositeDisposable.Add(startupView);
            }

            if (_vm.SettingsUsageStatisticsViewModel is not null)
            {
                // Every section follows the same pattern: the view is found by the view model's
                // runtime type, cast to Widget, packed without expand or fill, then added to the
                // composite.
                var view = _viewLocator.CreateView(_vm.SettingsUsageStatisticsViewModel.GetType(),
                    _vm.SettingsUsageStatisticsViewModel) as Widget;

                if (view is not null)
                {
                    PackStart(view, false, false, 0);
                    _compositeDisposable.Add(view);
                }
            }

            if (_vm.SettingsThemeViewModel is not null)
            {
                var view = _viewLocator.CreateView(_vm.SettingsThemeViewModel.GetType(),
                    _vm.SettingsThemeViewModel) as Widget;

                if (view is not null)
                {
                    // Vertical expansion is turned off for the theme section so it keeps its
                    // natural height.
                    view.Vexpand = false;
                    PackStart(view, false, false, 0);
                    _compositeDisposable.Add(view);
                }
            }
            // Line thickness
            if(_vm.SettingsLineThicknessViewModel is not null)
            {
                var view = _viewLocator.CreateView(_vm.SettingsLineThicknessViewModel.GetType(),
                    _vm.SettingsLineThicknessViewModel) as Widget;

                if (view is not null)
                {
                    // Expand false clears both directions, and Start alignment keeps the line
                    // thickness block at its natural width on the left.
                    view.Expand = false;
                    view.Halign = Align.Start;
                    PackStart(view, false, false, 0);
                    _compositeDisposable.Add(view);
                }
            }

            if (_vm.PanelBehaviourViewModel is not null)
            {
                var view = _viewLocator.CreateView(_vm.PanelBehaviourViewModel.GetType(),
                    _vm.PanelBehaviourViewModel) as Widget;

                if (view is not null)
                {
                    view.Vexpand = false;
                    PackStart(view, false, false, 0);
                    _compositeDisposable.Add(view);
                }
            }

            if (_vm.PanelLayoutViewModel is not null)
            {
                var view = _viewLocator.CreateView(_vm.PanelLayoutViewModel.GetType(),
                    _vm.PanelLayoutViewModel) as Widget;

                if (view is not null)
                {
                    view.Vexpand = false;
                    PackStart(view, false, false, 0);
                    _compositeDisposable.Add(view);
                }
            }

            if (_vm.SettingsMeasurementSystemViewModel is not null)
            {
                var view = _viewLocator.CreateView(_vm.SettingsMeasurementSystemViewModel.GetType(),
                    _vm.SettingsMeasurementSystemViewModel) as Widget;

                if (view is not null)
                {
                    // Expand is cleared in both directions; Halign is left as the view sets it.
                    view.Expand = false;
                    PackStart(view, false, false, 0);
                    _compositeDisposable.Add(view);
                }
            }

            if (_vm.SettingsKeyboardShortcutsViewModel is not null)
            {
                var view = _viewLocator.CreateView(_vm.SettingsKeyboardShortcutsViewModel.GetType(),
                    _vm.SettingsKeyboardShortcutsViewModel) as Widget;

                if (view is not null)
                {
                    PackStart(view, false, false, 0);
                    _compositeDisposable.Add(view);
                }
            }
        }


        protected override void Dispose(bool disposing)
        {
            // The base widget is disposed before the composite releases the child views.
            base.Dispose(disposing);

            if (disposing)
            {
                _compositeDisposable.Dispose();
            }
        }
    }
}
