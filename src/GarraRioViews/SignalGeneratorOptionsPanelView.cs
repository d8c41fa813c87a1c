/*
 * Builds the signal generator options panel as a tab tray of Basic, Sweep and optionally Triggers
 * tabs, each holding a view the view locator creates for the matching child view model. The title
 * is localized first, then the tray is filled and set as content. Tab selections are turned back
 * into the tab's heading key and sent to the view model's TabSelected command. The constructor
 * then calls Invalidate, and all widgets and subscriptions go into one CompositeDisposable that is
 * released on Dispose.
 */
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace GarraRioViews;

internal sealed class SignalGeneratorOptionsPanelView : OptionsPanelViewBase<SignalGeneratorOptionsPanelViewModel>
{
    private const string BasicHeadingKey = "Toolbars.SignalGenerator.Basic.Heading";

    private const string SweepHeadingKey = "Toolbars.SignalGenerator.Sweep.Heading";

    private const string TriggersHeadingKey = "Toolbars.SignalGenerator.Triggers.Heading";

    private const string EnabledLabelKey = "Toolbars.SignalGenerator.EnabledLabel";

    private const string BasicIcon = "IconsImages.TabIcons_SignalGeneratorBasic_alpha_152x72";

    private const string SweepIcon = "IconsImages.TabIcons_SignalGeneratorSweep_alpha_152x72";

    private const string TriggersIcon = "IconsImages.TabIcons_SignalGeneratorTriggers_alpha_152x72";

    private readonly SignalGeneratorOptionsPanelViewModel signalGeneratorViewModel;

    private readonly IViewLocator viewLocator;

    private readonly CompositeDisposable disposables = new CompositeDisposable();

    private OptionsPanelTabTray tabTray;

	public SignalGeneratorOptionsPanelView(SignalGeneratorOptionsPanelViewModel viewModel) : base(viewModel, false)
	{
		signalGeneratorViewModel = viewModel;
		// Resolved before BuildTabs, which needs it to create the three tab views.
		viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
		BuildTabs();
        signalGeneratorViewModel.Invalidate();
	}

	private void BuildTabs()
	{
        disposables.Add(this.Localize(() => Title, "Toolbars.SignalGenerator.EnabledLabel"));
        Gtk.Widget? widget = viewLocator.CreateView<SignalGeneratorBasicTabViewModel>(signalGeneratorViewModel.SignalGeneratorBasicTabViewModel) as Gtk.Widget;
        disposables.Add(widget);
        Gtk.Widget? widget2 = viewLocator.CreateView<SignalGeneratorSweepTabViewModel>(signalGeneratorViewModel.SignalGeneratorSweepTabViewModel) as Gtk.Widget;
        disposables.Add(widget2);
        // The Triggers view is created and registered for disposal even when its tab is not shown.
        Gtk.Widget? widget3 = viewLocator.CreateView<SignalGeneratorTriggersTabViewModel>(signalGeneratorViewModel.SignalGeneratorTriggersTabViewModel) as Gtk.Widget;
        disposables.Add(widget3);
        tabTray = new OptionsPanelTabTray(null)
		{
            WidthRequest = WidthRequest
		};
        tabTray.AddTab("Toolbars.SignalGenerator.Basic.Heading", BasicIcon, widget, true);
        tabTray.AddTab("Toolbars.SignalGenerator.Sweep.Heading", SweepIcon, widget2, true);
        // ShowTriggersPanel is read once here; this class does not add or remove the tab later if
        // the flag changes.
        if (signalGeneratorViewModel.ShowTriggersPanel)
        {
            tabTray.AddTab("Toolbars.SignalGenerator.Triggers.Heading", TriggersIcon, widget3, true);
        }
        SetContent(tabTray);
        // Subscribing attaches to tabTray immediately, so this must come after the tray is
        // created. Disposing the subscription detaches the handler through
        // RemoveTabSelectedHandler.
        disposables.Add(Observable.FromEvent<Action<OptionsPanelTabButton>, OptionsPanelTabButton>(AddTabSelectedHandler, RemoveTabSelectedHandler).Subscribe(OnTabSelected));
        disposables.Add(tabTray);
	}

	private void OnTabSelected(OptionsPanelTabButton tab)
	{
		if (tabTray == null)
		{
			return;
		}
		int num = tabTray.Tabs.IndexOf(tab);
		string text = null;
		// Indices follow AddTab order, so 2 maps to Triggers only when that tab was added. A tab
		// not in the tray gives -1 and sends nothing.
		switch (num)
		{
		case 0:
			text = "Toolbars.SignalGenerator.Basic.Heading";
			break;
		case 1:
			text = "Toolbars.SignalGenerator.Sweep.Heading";
			break;
		case 2:
			text = "Toolbars.SignalGenerator.Triggers.Heading";
			break;
		}
		if (text != null)
		{
            signalGeneratorViewModel.TabSelected.Execute(text);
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
}
