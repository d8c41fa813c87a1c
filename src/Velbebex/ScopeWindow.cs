/*
 * Builds the Gtk toolbar area of a capture window and exposes window state and controllers to
 * callers through IScopeWindow. BuildToolbars first hands the capture controller to the device
 * controller and builds the main menu. It then fills the shared toolbarBox with the main, channel
 * and trigger toolbars and the status items, registering each presenter, model or view with one
 * ToolbarPanel that it returns. The steps share the captureController, contentBox, toolbarBox and
 * triggerToolbar fields, so the status items can only be added after the trigger toolbar exists.
 * Window-manager close requests and the close button both go through CloseWindow.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Velbebex.Common;
using Velbebex.GarraRio.Gui;
using Gtk;

namespace Velbebex
{
    internal partial class ScopeWindow : Gtk.Window, IScopeWindow
    {
        public event FormClosingEventHandler FormClosing;
        public IDeviceController GetController() {
            return deviceController;
        }
        public void SuspendLayout() {
        }
        public IDragDropHandler GetFileDragDropHandler() {
            return dragDropHandler;
        }
        public bool ShowInSystemTray {
            get {
                return showInSystemTray;
            }
            set {
                showInSystemTray = value;
            }
        }
        public void EnableCapture(bool enabled) {
        }
        public void ShowStarted(bool isStarted) {
        }
        /// <summary>
        /// The three menu groups are switched only when the device menu implements IDeviceMenu;
        /// otherwise the call has no effect.
        /// </summary>
        public void EnableCaptureWindowGuiItems(bool enabled, bool fileIsReadOnly) {
            if (GetController().GetDeviceMenu() is IDeviceMenu menu) {
                menu.SetFileItemsEnabled(enabled);
                menu.SetEditItemsEnabled(enabled);
                menu.SetToolItemsEnabled(enabled);
            }
        }
        /// <summary>
        /// Reports a fixed 500 by 500 rectangle at the origin.
        /// </summary>
        public System.Drawing.Rectangle Bounds {
            get {
                return new Rectangle(0, 0, 500, 500);
            }
        }
        public void SetCustomPosition(System.Drawing.Rectangle bounds) {
        }
        public FormWindowState WindowState {
            get {
                return FormWindowState.Normal;
            }
            set {
            }
        }
        public void DisableConnectDeviceButton() {
        }
        public void EnableConnectDeviceButton() {
        }
        public void CloseAllDialogs() {
        }
        /// <summary>
        /// Both accessors lock syncRoot, so reads and writes of the flag from different threads are
        /// serialized.
        /// </summary>
        public bool BlockReconnect {
            set { lock(syncRoot) {
                    blockReconnect = value;
                }
            }
            get { lock(syncRoot) {
                    return blockReconnect;
                }
            }
        }
        public void OpenDeviceDialog() {
        }
        public object ContextMenuStrip {
            get {
                return contextMenu;
            }
        }
        /// <summary>
        /// The order matters. The capture controller is set and the menu is built before the
        /// context menu is read at the end. AddTriggerToolbar must run before AddStatusItems, which
        /// adds its widgets into triggerToolbar.
        /// </summary>
        private ToolbarPanel BuildToolbars() {
            ToolbarPanel panel = new ToolbarPanel();
            GetController().SetCaptureController(captureController);
            panel.Register((IPanelItem)GetController().GetMainMenu().GetDialogContext());
            GetController().GetMainMenu().Build();
            HBox hBox = new HBox(false, 0);
            Toolbar toolbar = new Toolbar();
            toolbar.Add(hBox);
            // Packed without expand or fill, so the toolbar keeps its natural height at the top of
            // contentBox.
            contentBox.PackStart(toolbar, false, false, 0);
            hBox.PackStart(toolbarBox, false, false, 0);
            // The icon is composited onto white and then scaled to a third with integer division;
            // a 90x90 image becomes 30x30, and a 100x100 image becomes 33x33.
            Gdk.Pixbuf pixbuf = ImageConverter.ToPixbufOnBackground(AppResources.GetImage(AppResources.Icons.ToggledView), Color.White);
            Gtk.Image img = new Gtk.Image(pixbuf.ScaleSimple(pixbuf.Width / 3, pixbuf.Height / 3, Gdk.InterpType.Bilinear));
            hBox.PackStart(new SeparatorToolItem(), false, false, 0);
            hBox.PackStart(img, false, false, 0);
            AddMainToolbar(panel);
            AddChannelToolbar(panel);
            AddTriggerToolbar(panel);
            AddStatusItems(panel, GetController().GetMainMenu().GetDialogContext());
            // If the main menu's backend is not the Gtk MenuBackend, the `as` cast yields null and
            // ContextMenuStrip returns null.
            Xwt.GtkBackend.MenuBackend menuBackend = Xwt.Toolkit.GetBackend(GetController().GetMainMenu()) as Xwt.GtkBackend.MenuBackend;
            contextMenu = menuBackend != null ? menuBackend.Menu : null;
            return panel;
        }
        /// <summary>
        /// Lays out four sections left to right in one toolbar: scope, collection settings,
        /// navigation and zoom. Each separator is wrapped in its own HBox, and no separator follows
        /// the zoom panel. Every section's presenter is registered with the panel before its widget
        /// is added.
        /// </summary>
        private void AddMainToolbar(ToolbarPanel panel) {
            Toolbar toolbar = new Toolbar();
            ScopeToolbar scopeToolbar = new ScopeToolbar(captureController, this);
            panel.Register((IPanelItem)scopeToolbar.GetPresenter());
            toolbar.Add(scopeToolbar);
            HBox scopeSeparatorContainer = new HBox();
            scopeSeparatorContainer.Add(new SeparatorToolItem());
            toolbar.Add(scopeSeparatorContainer);
            CollectionSettingsBar collectionSettingsBar = new CollectionSettingsBar(captureController);
            panel.Register((IPanelItem)collectionSettingsBar.GetPresenter());
            toolbar.Add(collectionSettingsBar);
            HBox collectionSeparatorContainer = new HBox();
            collectionSeparatorContainer.Add(new SeparatorToolItem());
            toolbar.Add(collectionSeparatorContainer);
            NavigationBar navigationBar = new NavigationBar(captureController);
            panel.Register((IPanelItem)navigationBar.GetPresenter());
            toolbar.Add(navigationBar);
            HBox navigationSeparatorContainer = new HBox();
            navigationSeparatorContainer.Add(new SeparatorToolItem());
            toolbar.Add(navigationSeparatorContainer);
            ZoomToolPanel zoomToolPanel = new ZoomToolPanel();
            panel.Register((IPanelItem)zoomToolPanel.GetPresenter());
            toolbar.Add(zoomToolPanel);
            toolbarBox.PackStart(toolbar, false, false, 0);
        }
        private void AddChannelToolbar(ToolbarPanel panel) {
            // Stored in a field, unlike the main toolbar's widgets. Its view is registered with
            // the panel, and it is packed after the main toolbar so it appears to its right.
            channelToolbar = new ChannelToolbar(captureController, this);
            panel.Register((IPanelItem)channelToolbar.GetSiggenSmartView());
            toolbarBox.PackStart(channelToolbar, false, false, 0);
        }
        /// <summary>
        /// The trigger parts are wired in a cycle. The selection handler takes the advanced panel
        /// as its menu provider and is then set back on that panel. The presenter takes the toolbar
        /// and the handler, and then both the toolbar and the handler are given the presenter.
        /// </summary>
        private void AddTriggerToolbar(ToolbarPanel panel) {
            ResourceManager resources = new ResourceManager(typeof(GarraRioForm));
            string advancedTriggerTitle = resources.GetString("SmartViewMenuItem.Text");
            // The title string is read before the resource sets are released.
            resources.ReleaseAllResources();
            AdvancedTriggerPanel advancedTriggerPanel = new AdvancedTriggerPanel(advancedTriggerTitle, this);
            ITriggerTypeSelectionHandler selectionHandler = new ITriggerTypeSelectionHandler((IMenuProvider)advancedTriggerPanel, (IDataProvider)new SubGuiFactory(), captureController);
            advancedTriggerPanel.SetSelectionHandler(selectionHandler);
            triggerToolbar = new TriggerToolbar(captureController, advancedTriggerPanel, this);
            ITriggerPresenter triggerPresenter = new ITriggerPresenter((IScopeView)triggerToolbar, selectionHandler, (ICaptureHost)captureController);
            triggerToolbar.BindPresenter(triggerPresenter);
            selectionHandler.Register(triggerPresenter);
            panel.Register((IPanelItem)triggerPresenter);
            ViewportToolbar viewportToolbar = new ViewportToolbar(captureController);
            panel.Register((IPanelItem)viewportToolbar.GetSmartView());
            // The viewport toolbar sits inside the trigger toolbar, and its menu is also reused as
            // the submenu of the device controller's viewport menu item.
            triggerToolbar.Add(viewportToolbar);
            Xwt.MenuItem viewportMenuItem = GetController().GetViewportMenuItem();
            viewportMenuItem.SubMenu = viewportToolbar.GetMenu();
        }
        /// <summary>
        /// Appends a status label, a popup button, a message label and a notes button to
        /// triggerToolbar, so triggerToolbar must already be set.
        /// </summary>
        private void AddStatusItems(ToolbarPanel panel, IDialogContext context) {
            ResourceManager resources = new ResourceManager(typeof(GarraRioForm));
            Gtk.Label statusAreaLabel = new Gtk.Label(resources.GetString("statusAreaLabel.Text"));
            triggerToolbar.Add(statusAreaLabel);
            Gtk.Button rulerButton = new Gtk.Button((Gtk.Widget)ImageConverter.LoadImage(resources, "StartButton"));
            ResourceStrings.SetTooltip(rulerButton, resources.GetString("StartCapture.Label"), resources.GetString("OpenProbeViewMenuItem.Text"));
            triggerToolbar.Add(rulerButton);
            RulerPopup rulerPopup = new RulerPopup(this, context);
            // The popup is wrapped in a ButtonModel and registered with the panel. Clicks on the
            // button call PositionPopup directly.
            ButtonModel rulerButtonModel = new ButtonModel((IPopup)rulerPopup);
            panel.Register((IPanelItem)rulerButtonModel);
            rulerButton.Clicked += new EventHandler(rulerPopup.PositionPopup);
            // Released only after every lookup on this ResourceManager is done; the later labels
            // read from AppResources instead.
            resources.ReleaseAllResources();
            Gtk.Label messageLabel = new Gtk.Label(AppResources.GetString("MessageLabel.Text", true, false));
            triggerToolbar.Add(messageLabel);
            Gtk.Button notesButton = new Gtk.Button(new Gtk.Image(ImageConverter.ToPixbuf(AppResources.GetImage(AppResources.Icons.ClearMessageLogBtn))));
            // The notes button reuses the message label's text as the first tooltip string.
            ResourceStrings.SetTooltip(notesButton, messageLabel.Text, AppResources.GetString("cDebuggin", true, false));
            triggerToolbar.Add(notesButton);
            notesButton.Clicked += new EventHandler(OnNotesClicked);
        }
        /// <summary>
        /// Returning true stops Gtk's default delete handling, so the window is not destroyed
        /// automatically and CloseWindow decides what happens.
        /// </summary>
        protected override bool OnDeleteEvent(Gdk.Event evnt) {
            CloseWindow();
            return true;
        }
        private void OnCloseClicked(object sender, EventArgs e) {
            CloseWindow();
        }
        private void OnNotesClicked(object sender, EventArgs e) {
            // Forwards the click to the capture controller with false.
            captureController.ShowNotesClicked(false);
        }
    }
}
