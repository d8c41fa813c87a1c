using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using GarraRio.GTK.Controls.Themed;

namespace GarraRioViews
{
    /// <summary>
    /// A horizontal layout container that arranges tabe headings horizontally
    /// and keeps track of selected states, etc.
    /// </summary>
    internal sealed class OptionsPanelTabTray : EventBox
    {
        /// <summary>
        /// This value is passed as the font argument of every tab created by this tray. The int
        /// constructor turns the count into invariant-culture digits.
        /// </summary>
        private readonly string _cachedTitle;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly EventBox _tabButtonsEventBox = new EventBox { Halign = Align.Fill, Hexpand = true };
        private readonly EventBox _rightButtonEventBox = new EventBox { Halign = Align.Fill, Hexpand = true };
        private const string STYLE =
            "\r\n.tab_tray {\r\n  background-color: {{OptionsPanelTabButtonNormalBackgroundColor}};\r\n}";
        /// <summary>
        /// The keys of this map always match the contents of _tabs, and each value is the panel
        /// shown for that button.
        /// </summary>
        private Dictionary<OptionsPanelTabButton, ThemedSlider> _buttonMap;
        private Widget _currentlyVisibleWidget;
        private OptionsPanelTabButton _selected;
        private EventBox _headerBox;
        private HBox _header;
        private Grid _contentGrid;
        public event Action<OptionsPanelTabButton> TabSelected;

        public OptionsPanelTabTray(int selectCount) : this(selectCount.ToString(CultureInfo.InvariantCulture))
        {

        }

        public OptionsPanelTabTray(string menuTitle = null)
        {
            _cachedTitle = menuTitle;
            Init();
            SetStyle();
        }

        private ImmutableList<OptionsPanelTabButton> _tabs = ImmutableList<OptionsPanelTabButton>.Empty;
        /// <summary>
        /// With the default of 4, each tab gets a quarter of WidthRequest. With 0, the width is
        /// shared among all tabs and recalculated on each AddTab.
        /// </summary>
        private int _tabCount = 4;

        /// <summary>
        /// The list of tabs associated with this <see cref="OptionsPanelTabTray"/>
        /// </summary>
        public ImmutableList<OptionsPanelTabButton> Tabs
        {
            get
            {
                return _tabs;
            }
            private set
            {
                _tabs = value;
            }
        }

        /// <summary>
        /// The number of tabs to include in the tray
        /// </summary>
        public int ColumnCount { get { return _tabCount; } set { _tabCount = value; } }

        /// <summary>
        /// The order here matters: the width is computed before the new tab is counted, and the
        /// spacers are removed before the button is packed.
        /// </summary>
        public OptionsPanelTabButton AddTab(string title, string resoureIconPath, Widget payload, bool isLandscape = true)
        {
            // Divide up the available width as best we can between the tab button borders
            int tabWidth = GetTabWidth();

            // Size of the tab icon
            int iconWidth = 38;
            int iconHeight = 18;

            // Create the new tab button
            var tabButton = CreateTab(title, resoureIconPath, tabWidth, iconWidth, iconHeight, payload);
            tabButton.Halign = Align.Center;

            // Create the new panel to associate with the tab
            ThemedSlider tabPanel = CreateTabPanel(payload, isLandscape);

            // The header starts with two spacer boxes. They are removed once the header's child
            // count reaches ColumnCount, or on the first add when ColumnCount is 0.
            AddViewToTrayContainer();

            // Add the tab button to the tray header
            _header?.PackStart(tabButton, true, true, 0);

            // Add the panel to the content area
            _contentGrid.Attach(tabPanel, 0, 0, 1, 1);

            // Add the tab and the panel to a dictionary for lookup later
            _buttonMap.Add(tabButton, tabPanel);

            // Initialize the current selection and current visible widget
            InitalizeCurrentSelectionAndVisibleWidget(tabButton, tabPanel);

            SubscribeToTabPressed(tabButton);

            _tabs = _tabs.Add(tabButton);

            return tabButton;
        }

        /// <summary>
        /// Subscribe to the TabButton Pressed event
        /// </summary>
        /// <param name="tabButton"></param>
        private void SubscribeToTabPressed(OptionsPanelTabButton tabButton)
        {
            _disposables.Add(
                Observable.FromEventPattern<EventHandler, EventArgs>(h => tabButton.Pressed += h, h => tabButton.Pressed -= h)
                .Subscribe(e => OnTabPressed(e.Sender, e.EventArgs)));
        }

        private void AddViewToTrayContainer()
        {
            if (_header.Children.Length == ColumnCount || ColumnCount == 0)
            {
                _header.Remove(_tabButtonsEventBox);
                _header.Remove(_rightButtonEventBox);
            }
        }

        private ThemedSlider CreateTabPanel(Widget payload, bool isLandscape)
        {
            ThemedSlider tabPanel = new ThemedSlider(isLandscape, false, false) { Halign = Align.Fill, Valign = Align.Fill };
            _disposables.Add(tabPanel);
            tabPanel.Add(payload);
            return tabPanel;
        }

        private OptionsPanelTabButton CreateTab(string title, string resoureIconPath, int tabWidth, int iconWidth, int iconHeight, Widget payload)
        {
            OptionsPanelTabButton tabButton = new OptionsPanelTabButton(title, resoureIconPath, payload, PositionType.Bottom, false, iconWidth, iconHeight, tabWidth, _cachedTitle);
            _disposables.Add(tabButton);
            return tabButton;
        }

        private int GetTabWidth()
        {
            int width;
            if (ColumnCount == 0)
            {
                if (WidthRequest >= 0)
                {
                    // The existing tabs get an equal share and the new tab gets the remainder. For
                    // example, 310 with 2 tabs gives 103 each, and the new tab gets 310-206=104.
                    width = (int)Math.Floor((double)WidthRequest / (Tabs.Count + 1));

                    int extra = WidthRequest;
                    foreach (var tab in Tabs)
                    {
                        tab.TabWidth = width;
                        extra -= width;
                    }
                    width = extra;
                }
                else
                {
                    // -1 means no width request is made.
                    width = -1;
                }
            }
            else
            {
                // For example, 210 across 4 columns gives 52. A WidthRequest of -1 gives
                // floor(-0.25) = -1, which still means unset.
                width = (int)Math.Floor((double)WidthRequest / ColumnCount);
            }

            return width;
        }

        public void RemoveTab(OptionsPanelTabButton tab)
        {
            if (tab == null)
                return;

            // Check if the referened tab reference is a part of this logical group

            if (!_tabs.Contains(tab))
                return;

            // Clearing the selection means the next AddTab will auto-select its new tab.
            if (_selected == tab)
            {
                _selected = null;
                _currentlyVisibleWidget = null;
            }

            // Remove the panel from the panel layout
            ThemedSlider panel = _buttonMap[tab];
            _contentGrid.Remove(panel);

            // Remove the tab from the button map
            _buttonMap.Remove(tab);

            // Remove the tab from the list of tabs
            _tabs = _tabs.Remove(tab);

            // The payload is disposed as well, so the caller must not reuse it after removal.
            panel.Hide();
            panel.Dispose();
            tab.Content.Dispose();
            tab.Dispose();
        }

        public void SelectTab(OptionsPanelTabButton tab)
        {
            // Tabs that do not belong to this tray are ignored.
            if (_buttonMap.ContainsKey(tab))
            {
                OnTabPressed(tab, EventArgs.Empty);
            }
        }

        private void OnTabPressed(object sender, EventArgs args)
        {
            OptionsPanelTabButton tab = sender as OptionsPanelTabButton;
            if (tab == null)
                return;

            // If the sender is null or the sender is our currently selected tab, abort!
            if (tab != _selected)
            {
                // Set the current tab to selected and de-select the previous one
                tab.IsSelected = true;
                if (_selected != null)
                {
                    _selected.IsSelected = false;
                }

                // Hide the currently visible panel
                _currentlyVisibleWidget?.Hide();

                // Show the new panel
                _buttonMap[tab].Show();

                // Set the new tab to be selected
                _selected = tab;
                _currentlyVisibleWidget = _buttonMap[tab];

                // This is raised only on a real change. The automatic selection of the first tab
                // in AddTab does not raise it.
                TabSelected?.Invoke(tab);
            }
        }

        private void InitalizeCurrentSelectionAndVisibleWidget(OptionsPanelTabButton tabButton, ThemedSlider tabPanel)
        {
            // The first tab added, or the first added after the selected tab was removed, becomes
            // selected silently.
            if (_currentlyVisibleWidget == null)
            {
                _selected = tabButton;
                _currentlyVisibleWidget = tabPanel;
                tabButton.IsSelected = true;
            }
        }

        private void Init()
        {
            _buttonMap = new Dictionary<OptionsPanelTabButton, ThemedSlider>();
            _headerBox = new EventBox { WidthRequest = 210 };
            _header = new HBox { HeightRequest = 38, Halign = Align.Center };
            _header.PackStart(_tabButtonsEventBox, true, true, 0);
            _header.PackEnd(_rightButtonEventBox, true, true, 0);
            
            _headerBox.Add(_header);
            _contentGrid = new Grid { Halign = Align.Fill, Valign = Align.Fill };
            var vbox = new VBox { MarginRight = 0, MarginLeft = 0, MarginBottom = 5 };
            vbox.PackStart(_headerBox, false, false, 0);
            vbox.PackStart(_contentGrid, false, true, 0);
            // A one-pixel spacer is packed at the bottom of the box.
            vbox.PackEnd(new Layout(null, null) { HeightRequest = 1 }, false, false, 0);
            
            this.Add(vbox);
        }

        protected override void OnShowAll()
        {
            base.OnShowAll();

            // All panels share grid cell 0,0, so ShowAll would reveal them all stacked. The panels
            // are re-hidden and only the current one is shown.
            foreach (var panel in _buttonMap.Values)
            {
                panel.Hide();
            }

            _currentlyVisibleWidget?.Show();
        }

        /// <summary>
        /// Set the widget style
        /// </summary>
        private void SetStyle()
        {
            // Create the style
            var styling = new ThemeCssProvider(STYLE, null);

            // Add the style to the widget
            styling.ThemeWidget(_headerBox, new[] { "tab_tray" }, suppressDefaultClasses: false);

            // Add to our disposables
            _disposables.Add(styling);
        }

        protected override void Dispose(bool disposing)
        {
            // This disposes every tab button, panel and style provider that the tray created.
            if (disposing)
                _disposables.Dispose();

            base.Dispose(disposing);
        }
    }
}
