/*
 * A tab strip that sits above a stacked set of views, showing only the view of the selected tab.
 * LoadTabs creates one TabButton and one located view for each view model, and attaches every view
 * to the same grid cell. ActivateTab switches the selected-button flags, hides the old view, shows
 * the new one and raises SelectedViewChanged. The tab width is first 210 divided by the tab count,
 * and it is recomputed from the tray's width each time the tray is allocated. Views, buttons and
 * the CSS provider are all kept in one CompositeDisposable and released together with the tray.
 */
using Gdk;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Dialogs.FirstTimeLaunch.Steps;

using System.Reactive.Disposables;

namespace GarraRioViews
{
    internal sealed class OptionsTabTray : EventBox
    {
        #region Fields

        /// <summary>
        /// The fixed 210-wide strip that holds the tab buttons. Only this strip gets the tab_tray
        /// background.
        /// </summary>
        private EventBox tabTray;
        private HBox tabButtonHolder;
        /// <summary>
        /// Every tab view is attached at cell (0,0) of this grid, so the views overlap and
        /// visibility alone decides which one shows.
        /// </summary>
        private Grid tabs;

        private readonly IViewLocator ViewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Maps each button to its view. Keys are new TabButton instances, so Add never sees a
        /// duplicate key.
        /// </summary>
        private Dictionary<TabButton, Widget> SelectableTabs;
        private Widget activeView;

        private TabButton activeTab;

        private string template => 
@"
.tab_tray {
  background-color: {{OptionsPanelTabButtonNormalBackgroundColor}};
}";
        #endregion Fields
        #region Properties

        /// <summary>
        /// The order of this list defines the tab indices. Each Add returns a new list, which
        /// replaces the property.
        /// </summary>
        public ImmutableList<TabButton> Tabs { get; private set; } = ImmutableList<TabButton>.Empty;

        /// <summary>
        /// Called with the newly visible view only when the active tab actually changes.
        /// </summary>
        public Action<Widget> SelectedViewChanged;

        /// <summary>
        /// Sets or returns the index of the selected tab
        /// </summary>
        public int SelectedIndex
        {
            // Returns -1 until a tab has been activated, because IndexOf finds no match for a null
            // tab.
            get => Tabs.IndexOf(activeTab);
            // Out-of-range values are clamped by ActivateTab, not rejected.
            set => ActivateTab(value);
        }

        #endregion Properties
        #region Constructors

        public OptionsTabTray()
        {
            Initialize();
            HighlightTrayStyling();
        }

        #endregion Constructors
        #region Initialize

        private void Initialize()
        {
            SelectableTabs = new Dictionary<TabButton, Widget>();

            tabTray = new EventBox { WidthRequest = 210 };
            tabButtonHolder = new HBox
            {
                HeightRequest = 38,
                Halign = Align.Fill,
            };

            tabTray.Add(tabButtonHolder);

            tabs = new Grid()
            {
                Halign = Align.Fill,
                Valign = Align.Fill,
            };


            VBox content = new VBox
            {
                MarginRight = 0,
                MarginLeft = 0,
                MarginBottom = 5
            };

            content.PackStart(tabTray, false, false, 0);
            content.PackStart(tabs, false, true, 0);

            // We need to make sure our tabs start pressed against the top, and the container occupies all space.
            var layout = new Layout(null, null) { HeightRequest = 1 };
            content.PackEnd(layout, false, false, 0);
            Add(content);
        }

        protected override void OnShowAll()
        {
            base.OnShowAll();
            // ShowAll would reveal every stacked view, so all of them but the active one are hidden
            // again (hiding the active one too would take the focus from its entries).
            foreach (Widget child in SelectableTabs.Values)
            {
                if (child != activeView) child.Hide();
            }
            activeView?.Show();
        }

        #endregion Initialize
        #region Overrides

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Overrides
        #region Async Update

        /// <summary>
        /// Creates the tab buttons and their views from the given view models <see cref="ValidatingTabViewModelBase"/>.
        /// </summary>
        /// <param name="viewModels"> The viewmodels to create tab buttons and subviews from. </param>
        public void LoadTabs(ObservableCollection<ValidatingTabViewModelBase> viewModels)
        {
            // Shares the fixed 210 width of the strip between the tabs. For example, 4 view models
            // give floor(52.5) = 52 per tab.
            int width = (int)Math.Floor(210d / viewModels.Count);

            foreach (var vm in viewModels)
            {
                // Each view is created by the view locator from the view model's runtime type, and
                // it is disposed with the tray.
                var view = ViewLocator.CreateView(vm.GetType(), vm) as Widget;
                disposables.Add(view);

                var tab = new TabButton(vm) { TabWidth = width };
                disposables.Add(tab);

                tabButtonHolder?.PackStart(tab, true, true, 0);
                // All views share the same cell. ActivateTab and OnShowAll decide which one is
                // visible.
                tabs.Attach(view, 0, 0, 1, 1);

                SelectableTabs.Add(tab, view);
                Tabs = Tabs.Add(tab);
            }


            // Selects the first tab once all tabs exist, so exactly one view is shown after
            // loading.
            ActivateTab(0);
        }

        #endregion Async Update
        #region Styling
        protected override void OnSizeAllocated(Gdk.Rectangle allocation)
        {
            // Spreads the tray's actual width evenly across the tabs. For example, a width of 300
            // with 4 tabs gives 75 each. TabButton ignores a width that has not changed.
            int width = (int)Math.Floor((double)allocation.Width / Tabs.Count);
            foreach (TabButton tab in Tabs)
            {
                tab.TabWidth = width;
            }
            base.OnSizeAllocated(allocation);
        }
        private void HighlightTrayStyling()
        {
            var css = new ThemeCssProvider(template, null);
            // The provider is kept in the disposables so that it lives as long as the tray.
            css.ThemeWidget(tabTray, new[] { "tab_tray" }, false);
            disposables.Add(css);
        }

        #endregion Styling
        #region Active Tab setup

        /// <summary>
        /// Activates a tab at the given index. 
        /// </summary>
        /// <param name="index"> The index of the tab to be activated </param>
        private void ActivateTab(int index)
        {
			// Clamps the index into the range from 0 to Count − 1. For example, 7 with 3 tabs
			// becomes 2, and -1 becomes 0.
			index = Math.Min(Tabs.Count - 1, index);
            index = Math.Max(0, index);
            TabButton selectedTab = Tabs[index];

            // Selecting the tab that is already active changes nothing and raises no event.
            if (selectedTab == activeTab) { return; }

            selectedTab.IsSelected = true;
            if (activeTab != null)
                activeTab.IsSelected = false;

            // The old view is hidden before the new one is shown, so two views never show at once
            // in the shared cell.
            activeView?.Hide();
            SelectableTabs[selectedTab].Show();

            activeTab = selectedTab;
            activeView = SelectableTabs[selectedTab];
            // The active fields are updated before the callback, so a handler that reads
            // SelectedIndex sees the new tab.
            SelectedViewChanged?.Invoke(SelectableTabs[selectedTab]);
        }

        #endregion Service
    }
}
