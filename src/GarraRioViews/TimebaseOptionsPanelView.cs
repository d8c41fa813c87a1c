/*
 * Builds the timebase options panel as a tray of five tabs (timebase, sampling, bins, axis and
 * persistence), each holding a view the view locator creates for a child view model.
 * BindProperties then ties the panel to the view model: culture and OptionPanelResourceId changes
 * re-read the title through the localizer, and the timebase tab's label and icon follow the view
 * model. Changes to ShowSpectrumTabs or IsInScopeMode rerun UpdateTabVisibility, which hides tabs
 * rather than removing them. BuildTabs must set the tab button fields before any of these handlers
 * run.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;
using GarraRio.GTK.Helpers.Extensions;
using Velbebex.MVVM.Resources;

namespace GarraRioViews;

internal sealed class TimebaseOptionsPanelView : OptionsPanelViewBase<TimebaseOptionsPanelViewModel>
{
    private readonly TimebaseOptionsPanelViewModel timebaseViewModel;

    /// <summary>
    /// Tab buttons are kept so that their visibility, and the timebase tab's label and icon, can be
    /// changed after construction.
    /// </summary>
    private OptionsPanelTabButton axisTab;

    private OptionsPanelTabButton binsTab;

    private OptionsPanelTabButton timebaseTab;

    private OptionsPanelTabButton persistenceTab;

    private readonly CompositeDisposable disposables = new CompositeDisposable();

    private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

    private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

    private OptionsPanelTabTray tabTray;

    private OptionsPanelTabButton samplingTab;

	public TimebaseOptionsPanelView(TimebaseOptionsPanelViewModel viewModel) : base(viewModel, false)
	{
		timebaseViewModel = viewModel;
		BuildTabs();
		BindProperties();
		timebaseViewModel.Invalidate();
	}

	private void BuildTabs()
	{
        base.Name = "TimeBaseOptionsPanelView";
        Gtk.Widget? widget = viewLocator.CreateView(timebaseViewModel.TimebaseCollectionConfigVM.GetType(), timebaseViewModel.TimebaseCollectionConfigVM) as Gtk.Widget;
        disposables.Add(widget);
        Gtk.Widget? widget2 = viewLocator.CreateView(timebaseViewModel.TimebaseSampleConfigVM.GetType(), timebaseViewModel.TimebaseSampleConfigVM) as Gtk.Widget;
        disposables.Add(widget2);
        Gtk.Widget? widget3 = viewLocator.CreateView(timebaseViewModel.SpectrumAxisConfigVM.GetType(), timebaseViewModel.SpectrumAxisConfigVM) as Gtk.Widget;
        disposables.Add(widget3);
        Gtk.Widget? widget4 = viewLocator.CreateView(timebaseViewModel.SpectrumBinsConfigVM.GetType(), timebaseViewModel.SpectrumBinsConfigVM) as Gtk.Widget;
        disposables.Add(widget4);
        Gtk.Widget? widget5 = viewLocator.CreateView(timebaseViewModel.PersistenceOptionsPanelVM.GetType(), timebaseViewModel.PersistenceOptionsPanelVM) as Gtk.Widget;
        disposables.Add(widget5);
        tabTray = new OptionsPanelTabTray(null)
		{
            WidthRequest = WidthRequest 
		};
        // Tab indices follow this AddTab order, not the order in which the views were created:
        // timebase 0, sampling 1, bins 2, axis 3, persistence 4.
        timebaseTab = tabTray.AddTab(timebaseViewModel.TimebaseTabLabelResourceId, timebaseViewModel.TimebaseTabIconResourceId, widget, true);
        samplingTab = tabTray.AddTab("Toolbars.SamplingLabel", "IconsImages.TabIcons_TimebaseSampling_alpha_152x72", widget2, true);
        binsTab = tabTray.AddTab("Spectrum.BinsTabTitle", "IconsImages.TabIcons_SpectrumBins_alpha_152x72", widget4, true);
        axisTab = tabTray.AddTab("Spectrum.Axis", "IconsImages.TabIcons_SpectrumAxis_alpha_152x72", widget3, true);
        persistenceTab = tabTray.AddTab("Persistence.Tab_Label", "IconsImages.TabIcons_Persistence_alpha_152x72", widget5, true);
        SetContent(tabTray);
        disposables.Add(Observable.FromEvent<Action<OptionsPanelTabButton>, OptionsPanelTabButton>(AddTabSelectedHandler, RemoveTabSelectedHandler).Subscribe(OnTabSelected));
        disposables.Add(tabTray);
	}

	private void BindProperties()
	{
        disposables.Add(localizer.CultureChanged.Subscribe(OnCultureChanged));
        disposables.Add(timebaseViewModel.AttachMethodUp(() => timebaseViewModel.OptionPanelResourceId, OnOptionPanelResourceIdChanged));
        disposables.Add(timebaseViewModel.AttachMethodUp(() => timebaseViewModel.TimebaseTabLabelResourceId, OnTimebaseTabLabelChanged));
        disposables.Add(timebaseViewModel.AttachMethodUp(() => timebaseViewModel.TimebaseTabIconResourceId, OnTimebaseTabIconChanged));
        // Both flags route to UpdateTabVisibility, which ignores the passed value and re-reads
        // every visibility flag from the view model.
        disposables.Add(timebaseViewModel.AttachMethodUp(() => timebaseViewModel.ShowSpectrumTabs, UpdateTabVisibility));
        disposables.Add(timebaseViewModel.AttachMethodUp(() => timebaseViewModel.IsInScopeMode, UpdateTabVisibility));
	}

	private void UpdateTabVisibility(bool value)
	{
		if (timebaseViewModel.ShowSpectrumTabs)
		{
			axisTab.ShowAndEnableShowAll();
			axisTab.ShowAll();
			binsTab.ShowAndEnableShowAll();
			binsTab.ShowAll();
		}
		else
		{
			axisTab.HideAndDisableShowAll();
			binsTab.HideAndDisableShowAll();
			// When a spectrum tab is selected as it is hidden, selection moves to the timebase tab
			// so the tray is not left on a hidden tab. Sampling is shown here, but the scope-mode
			// check below can hide it again.
			if (axisTab.IsSelected || binsTab.IsSelected)
			{
				samplingTab.ShowAndEnableShowAll();
				samplingTab.ShowAll();
				tabTray.SelectTab(timebaseTab);
			}
		}
		// Example: with ShowSpectrumTabs false, axis selected and IsInScopeMode false, sampling is
		// shown above, hidden here, and the timebase tab is left selected.
		if (timebaseViewModel.IsInScopeMode)
		{
            samplingTab.ShowAndEnableShowAll();
            samplingTab.ShowAll();
		}
		else
		{
            samplingTab.HideAndDisableShowAll();
		}
		// ShowPersistenceTabs has no binding of its own in BindProperties, so its value is applied
		// only when one of the two bound flags triggers this method.
		if (timebaseViewModel.ShowPersistenceTabs)
		{
			persistenceTab.ShowAndEnableShowAll();
			persistenceTab.ShowAll();
		}
		else
		{
			persistenceTab.HideAndDisableShowAll();
			if (persistenceTab.IsSelected)
			{
				samplingTab.ShowAndEnableShowAll();
				samplingTab.ShowAll();
				tabTray.SelectTab(timebaseTab);
			}
		}
	}

	public void RefreshTitle()
	{
        // Resolves the current OptionPanelResourceId through the localizer each time, so both a
        // culture change and a new resource id end here.
        string @string = localizer.GetString(timebaseViewModel.OptionPanelResourceId);
        Title = @string;
	}

	private void OnTabSelected(OptionsPanelTabButton tab)
	{
		if (tabTray == null)
		{
			return;
		}
		int num = tabTray.Tabs.IndexOf(tab);
		string text = null;
		// Hidden tabs keep their positions, so only timebase (0) and sampling (1) send a name;
		// bins, axis and persistence send nothing.
		switch (num)
		{
		case 0:
			text = "TimebaseCollectionConfigOptionPanel";
			break;
		case 1:
			text = "TimebaseSampleConfig";
			break;
		}
		if (text != null)
		{
            timebaseViewModel.TabSelected.Execute(text);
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

	private void OnCultureChanged(System.Globalization.CultureInfo culture)
	{
        RefreshTitle();
	}

	private void OnOptionPanelResourceIdChanged(string resourceId)
	{
        RefreshTitle();
	}

	private void OnTimebaseTabLabelChanged(string label)
	{
        // The tab's LabelText is set directly to the new TimebaseTabLabelResourceId value, with no
        // localizer lookup in this method.
        timebaseTab.LabelText = label;
	}

	private void OnTimebaseTabIconChanged(string iconId)
	{
        timebaseTab.ImageMaskId = iconId;
	}
}
