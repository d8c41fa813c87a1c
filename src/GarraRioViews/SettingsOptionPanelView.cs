/*
 * Builds the settings options panel as a tab tray holding a Preferences tab and a Languages tab,
 * each a view created by the shared view locator for a child view model. A calibration view is
 * created up front, but it appears as a tab only while the view model's CalibrationIsVisible is
 * true; OnCalibrationVisibilityChanged adds and removes it. Selecting tab 0 or 1 sends a name to
 * the view model's TabSelected command. Tabs must exist before BindProperties runs, and everything
 * created is disposed together on Dispose.
 */
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace GarraRioViews;

internal sealed class SettingsOptionPanelView : OptionsPanelViewBase<SettingsOptionPanelViewModel>
{
    private const string LanguagesHeadingKey = "Toolbars.Settings.Languages.Heading";

    private const string PreferencesHeadingKey = "Toolbars.Settings.Preferences.Heading";

    private const string CalibrationHeadingKey = "Toolbars.Settings.Calibration.Heading";

    private const string LanguagesIcon = "IconsImages.TabIcons_SettingsLanguages_alpha_152x72";

    private const string PreferencesIcon = "IconsImages.TabIcons_SettingsPreferences_alpha_152x72";

    private const string CalibrationIcon = "IconsImages.TabIcons_SettingsCalibration_alpha_152x72";

    private const string HeadingKey = "Toolbars.Settings.Heading";

    private readonly SettingsOptionPanelViewModel settingsViewModel;

    /// <summary>
    /// Static, so the locator is resolved once for the type and shared by every instance.
    /// </summary>
    private static readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

    private readonly CompositeDisposable disposables = new CompositeDisposable();

    private OptionsPanelTabTray tabTray;

    private Gtk.Widget calibrationView;

	public SettingsOptionPanelView(SettingsOptionPanelViewModel viewModel) : base(viewModel, false)
    {
		settingsViewModel = viewModel;
		BuildTabs();
		BindProperties();
        settingsViewModel.Invalidate();
	}

    private void BuildTabs()
    {
        Gtk.Widget? widget = viewLocator.CreateView(settingsViewModel.SettingsPreferencesViewModel.GetType(), settingsViewModel.SettingsPreferencesViewModel) as Gtk.Widget;
        // Each early return leaves the panel with no content and no tab subscription; later steps
        // assume the tray exists. The calibration view is optional.
        if (widget == null)
        {
            return;
        }
        disposables.Add(widget);
        Gtk.Widget? widget2 = viewLocator.CreateView(settingsViewModel.SettingsLanguageViewModel.GetType(), settingsViewModel.SettingsLanguageViewModel) as Gtk.Widget;
        if (widget2 == null)
        {
            return;
        }
        disposables.Add(widget2);
		// The tray takes the panel's WidthRequest as it stands at this point; later changes to the
		// panel's width request are not copied by this code.
		tabTray = new OptionsPanelTabTray(null)
        {
            WidthRequest = WidthRequest
		};
        // Tab order fixes the indices that OnTabSelected maps: Preferences is 0 and Languages is
        // 1.
        tabTray.AddTab("Toolbars.Settings.Preferences.Heading", PreferencesIcon, widget, true);
        tabTray.AddTab("Toolbars.Settings.Languages.Heading", LanguagesIcon, widget2, true);
        Gtk.Widget? widget3 = viewLocator.CreateView(settingsViewModel.SettingsCalibrationTabViewModel.GetType(), settingsViewModel.SettingsCalibrationTabViewModel) as Gtk.Widget;
        // A missing calibration view only leaves out the Calibration tab.
        if (widget3 != null)
        {
            calibrationView = widget3;
            disposables.Add(widget3);
        }
        SetContent(tabTray);
        // Subscribing attaches the handler to tabTray at once, so it must follow the tray's
        // creation. The subscription is added before the tray, so on Dispose the handler is
        // detached before the tray itself is disposed.
        disposables.Add(Observable.FromEvent<Action<OptionsPanelTabButton>, OptionsPanelTabButton>(AddTabSelectedHandler, RemoveTabSelectedHandler).Subscribe(OnTabSelected));
        disposables.Add(tabTray);
    }

    private void BindProperties()
    {
        disposables.Add(this.Localize(() => Title, HeadingKey));
        this.AttachMethodUp<bool>(settingsViewModel, () => settingsViewModel.CalibrationIsVisible, OnCalibrationVisibilityChanged);
    }

	private void OnTabSelected(OptionsPanelTabButton tab)
	{
		if (tabTray == null)
		{
			return;
		}
		// Any index other than 0 or 1 sends no command, such as the calibration tab appended at 2,
		// or -1 for a tab not in the tray.
		int num = tabTray.Tabs.IndexOf(tab);
		string text = null;
		switch (num)
		{
		case 0:
			text = "SettingsPreferences";
			break;
		case 1:
			text = "SettingsLanguage";
			break;
		}
		if (text != null)
		{
            settingsViewModel.TabSelected.Execute(text);
		}
	}

	protected override void Dispose(bool disposing)
	{
        if (disposing)
        {
            disposables.Dispose();
        }
        base.Dispose(disposing);
	}

	private void AddTabSelectedHandler(Action<OptionsPanelTabButton> handler)
	{
		tabTray.TabSelected += handler;
	}

	private void RemoveTabSelectedHandler(Action<OptionsPanelTabButton> handler)
	{
		tabTray.TabSelected -= handler;
	}

	private void OnCalibrationVisibilityChanged(bool isVisible)
	{
		// The All check keeps repeated true notifications from adding a second Calibration tab; if
		// no calibration view was created, nothing is added.
		if (isVisible && calibrationView != null && tabTray.Tabs.All((OptionsPanelTabButton t) => t.Content != calibrationView))
		{
            tabTray.AddTab("Toolbars.Settings.Calibration.Heading", CalibrationIcon, calibrationView, true);
		}
		else if (!isVisible)
		{
			OptionsPanelTabButton? tabButton = tabTray.Tabs.FirstOrDefault((OptionsPanelTabButton t) => t.Content == calibrationView);
			if (tabButton != null)
			{
                tabTray.RemoveTab(tabButton);
			}
		}
	}
}
