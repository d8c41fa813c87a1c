/*
 * Builds and runs the application's main GTK window. It resolves shared services from the default
 * IoC container and lays out a toolbar above a row holding a property sheet and a grid, in which
 * an options panel either sits beside a central viewport or floats over it, with a lightbox
 * overlay stacked over everything. Panel layout, maximized state and options panel mode follow
 * view model properties, and window-state changes flow back into the view model. Key releases,
 * dropped files and close requests are routed to the keyboard service, the open-file command and
 * confirmation dialogs, and everything added to one composite disposable is released on disposal.
 */
#region Using Directives

using Velbebex.Common.Types.Events;
using Velbebex.Common.Types.Oem;
using Velbebex.Common.Types.Tracer;
using IoC = Velbebex.MVVM.IoC.VelbebexIoC;
using Velbebex.Interfaces.UI;
using Velbebex.Interfaces.UI.UIMessages;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.EventPublishers;
using Velbebex.Services.Feedback;
using Velbebex.Services.Layouts;
using Velbebex.ViewModels.MainWindow;
using GarraRioViews;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using Uri = System.Uri;

#endregion

namespace GarraRio.GTK.MainWindow
{
    public class MainWindow : Gtk.Window
    {
        #region Class Members

        /// <summary>
        /// Services are resolved once in the constructor from the default IoC container under its
        /// default instance name.
        /// </summary>
        private readonly IEventPublisher _eventPublisher;
        private readonly ISynchronizer _synchronizer;
        private readonly IViewLocator _viewLocator;
        private readonly IUsageTimeService _usageTimeService;

        /// <summary>
        /// Collects subscriptions, created widgets and handler-removal actions so that Dispose can
        /// release them together.
        /// </summary>
        private readonly CompositeDisposable _disposables = new();

        private readonly IKeyboardService _keyboardService;
        private readonly IMessageService _messageService;
        private readonly MainWindowViewModel _viewModel;

        /// <summary>
        /// Created in BuildUI; the constructor's lightbox subscriptions and the key and button
        /// overrides all reach it, so BuildUI must run before any of them fire.
        /// </summary>
        private LightBoxOverlayView _lightBoxOverlayView;
        private Gtk.VBox _windowContentVBox;
        private Gtk.EventBox _windowContentEventBox;
        private Gtk.HBox _belowToolbarHBox;
        private Gtk.HBox _optionsPanelHBox;
        private Gtk.Grid _captureWindowAndOptionsPanelGrid;
        private Gtk.Widget _captureWindowView;

        private Gtk.Widget _spacerGridLeft;
        private Gtk.Widget _spacerGridRight;
        private Gtk.Widget _optionsPanelWidget;

        /// <summary>
        /// True when the options panel behaviour is NotEmbedded, meaning the panel floats over the
        /// viewport and the spacers reserve no width for it.
        /// </summary>
        private bool _optionsPanelOverGraph;
        /// <summary>
        /// Last width seen for the options panel box; -1 can never match a real allocation width,
        /// so the first allocation is always applied.
        /// </summary>
        private int _optionsPanelHAllocation = -1;

        /// <summary>
        /// Theme CSS for the window and its themed children: no background image, and a background
        /// colour given by the MainWindowBackgroundColor token in double braces.
        /// </summary>
        private const string MainWindowCss = "\r\n* {\r\n  background-image: none;\r\n  background-color: {{MainWindowBackgroundColor}};\r\n}";

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// The base window gets an empty title because the Localize binding below supplies the real
        /// one.
        /// </summary>
        public MainWindow(MainWindowViewModel vm) : base(string.Empty)
        {
            _eventPublisher = IoC
                .Default
                .Resolve<IEventPublisher>(IoC.DefaultInstanceName);

            _synchronizer = IoC
                .Default
                .Resolve<ISynchronizer>(IoC.DefaultInstanceName);

            _viewLocator = IoC
                .Default
                .Resolve<IViewLocator>(IoC.DefaultInstanceName);

            _usageTimeService = IoC
                .Default
                .Resolve<IUsageTimeService>(IoC.DefaultInstanceName);

            _messageService = IoC
                .Default
                .Resolve<IMessageService>(IoC.DefaultInstanceName);

            _viewModel = vm;
            // Registers this window as the locator's main view before any child views are created
            // through the same locator.
            _viewLocator.MainView = this;

            CanFocus = true;

            _keyboardService = IoC
                .Default
                .Resolve<IKeyboardService>(IoC.DefaultInstanceName);

            // Binds Title to the localized application-name format, with the view model's
            // FileNameTitle as its argument, so the title follows file name changes.
            _disposables.Add(this.Localize(() => Title, "CommonTerms.ApplicationNameWithFileName", _viewModel,
                new[]
                {
                    (System.Linq.Expressions.Expression<Func<object>>) (() => _viewModel.FileNameTitle)
                }));

            // The default size is 1280x768 and the minimum size request is 1024x400.
            SetDefaultSize(1280, 768);
            SetSizeRequest(1024, 400);

            // Applies the view model's starting maximized state; later changes arrive through the
            // binding set up in ConfigureEvents.
            OnMaximizedChanged(_viewModel.Maximized);

            // ObserveOn the main scheduler moves every notification onto the GTK thread before any
            // widget is touched; the same holds for both event subscriptions below.
            _viewModel
                .CurrentLightboxObservable
                .ObserveOn(_synchronizer.MainScheduler)
                .Subscribe(OnLightboxViewModelChanged);

            _disposables.Add(_eventPublisher
                .GetEvent<LightboxOpeningEvent>()
                .ObserveOn(_synchronizer.MainScheduler)
                .Subscribe(_ => OnLightBoxOpenTriggered()));

            _disposables.Add(_eventPublisher
                .GetEvent<LightboxClosingEvent>()
                .ObserveOn(_synchronizer.MainScheduler)
                .Subscribe(_ => OnLightBoxCloseTriggered()));

            BuildUI();

            ConfigureEvents();

            // The handler is detached again through the disposable added just below, when the
            // window is disposed.
            DeleteEvent += new Gtk.DeleteEventHandler(MainWindow_DeleteEvent);

            _disposables.Add(System.Reactive.Disposables.Disposable.Create(() =>
            {
                DeleteEvent -= new Gtk.DeleteEventHandler(MainWindow_DeleteEvent);
            }));
        }

        /// <summary>
        /// Runs whenever the user asks to close the window. If the toolbox is busy, or the
        /// data-loss warning feature is enabled (its lookup defaults to false), the close is
        /// cancelled and a confirmation is shown. Otherwise nothing is set on args, so GTK's
        /// default close goes ahead.
        /// </summary>
        private void MainWindow_DeleteEvent(object o, Gtk.DeleteEventArgs args)
        {
            _usageTimeService.ShowMessage();

            if (_viewModel.ToolboxCurrentlyBusy)
            {
                ToolboxBusyWhenClosing(this, args);
            }
            else if (AppFeatures.FeatureSupported(AppFeatures.DataWillBeLostWarningFeatureName, false))
            {
                ConfirmClosingViaUserFileRequest(args);
                // Yes hides the window on the GTK thread, so the Hidden handler in Program runs
                // the shutdown and then quits the main loop.
                ConfirmClosingViaUserFileRequest(() => Gtk.Application.Invoke(delegate { Hide(); }));
            }
        }

        /// <summary>
        /// Cancels the pending close and asks whether the busy toolbox may be cleared; the given
        /// action hides the window through Gtk.Application.Invoke, so the hide is queued onto the
        /// GTK main loop.
        /// </summary>
        private void ToolboxBusyWhenClosing(MainWindow mainWindow, Gtk.DeleteEventArgs args)
        {
            ConfirmClosingViaUserFileRequest(args);

            ConfirmClearingOfBusyToolbox(() => Gtk.Application.Invoke(delegate { Hide(); }));
        }

        void ConfirmClearingOfBusyToolbox(Action yesAction)
        {
            _messageService.ShowConfirmation(
                "ToolboxBusy",
                "WaveformLibrary.ToolboxBusyConfirmation",
                DoNotDisplayAgainOption.DisableFeedback,
                yesAction);
        }

        /// <summary>
        /// Setting RetVal to true marks the delete event as handled, so GTK keeps the window open.
        /// </summary>
        private static void ConfirmClosingViaUserFileRequest(Gtk.DeleteEventArgs args)
        {
            args.RetVal = true;
        }

        /// <summary>
        /// Shows the discard-user-data confirmation through the message service and passes the
        /// action for the Yes answer.
        /// </summary>
        private void ConfirmClosingViaUserFileRequest(Action yesAction)
        {
            _messageService.ShowConfirmation(
                "DiscardingData",
                "CommonTerms.DiscardUserDataConfirmation",
                DoNotDisplayAgainOption.EnableFeedback,
                yesAction);
        }

        void OnLightboxViewModelChanged(ILightboxViewModel lightboxViewModel)
        {
            _lightBoxOverlayView.LightboxViewModelChanging(lightboxViewModel);
        }

        /// <summary>
        /// Present raises the window so that the lightbox is shown on a window the user can see.
        /// </summary>
        void OnLightBoxOpenTriggered()
        {
            Present();
            _lightBoxOverlayView.ShowLightBox();
        }

        void OnLightBoxCloseTriggered()
        {
            _lightBoxOverlayView.HideLightBox();
        }

        /// <summary>
        /// Null and false both unmaximize the window; only an explicit true maximizes it.
        /// </summary>
        private void OnMaximizedChanged(bool? isMaximized)
        {
            if (isMaximized == true)
            {
                Maximize();
            }
            else
            {
                Unmaximize();
            }
        }

        private void BuildUI()
        {
            Name = nameof(MainWindow);
            // Asks GDK to deliver every event type to the window, which the key, button, configure
            // and window-state handlers below depend on.
            AddEvents((int)Gdk.EventMask.AllEventsMask);

            Gtk.Grid mainWindowOuterGrid = new Gtk.Grid
            {
                Name = "mainWindowOuterGrid",
            };

            ThemeCssProvider provider = new ThemeCssProvider(MainWindowCss, null);
            _disposables.Add(provider);

            provider.ThemeWidget(this, new string[0]);

            // Vertical stack of the toolbar (natural height) over the row below it, which takes
            // all remaining space.
            _windowContentVBox = new Gtk.VBox
            {
                Halign = Gtk.Align.Fill,
                Hexpand = true,
                Valign = Gtk.Align.Fill,
                Vexpand = true,
                HeightRequest = 80
            };

            _windowContentVBox.Name = $"{nameof(MainWindow)}.{nameof(_windowContentVBox)}";
            provider.ThemeWidget(_windowContentVBox, string.Empty);

            Gtk.Widget toolbarView = _viewLocator.CreateWidget(_viewModel.ToolbarTray);
            _disposables.Add(toolbarView);

            Gtk.EventBox toolbarEventBox = new Gtk.EventBox
            {
                toolbarView
            };

            _windowContentVBox.PackStart(toolbarEventBox, false, false, 0);

            _belowToolbarHBox =
                new Gtk.HBox
                {
                    Name = $"{nameof(MainWindow)}_BelowToolbarHBox",
                    Halign = Gtk.Align.Fill,
                    Hexpand = true,
                    Valign = Gtk.Align.Fill,
                    Vexpand = true
                };

            // Holds the property sheet at a requested width of 138, aligned to the start, and can
            // take focus so that clicks there can pull focus away from text widgets.
            _windowContentEventBox = new Gtk.EventBox
            {
                CanFocus = true,
                Halign = Gtk.Align.Start,
                Hexpand = false,
                Valign = Gtk.Align.Fill,
                Vexpand = true,
                WidthRequest = 138
            };

            _disposables.Add(_windowContentEventBox);

            _windowContentEventBox.ButtonReleaseEvent += ContentEventBox_ButtonRelease;
            _disposables.Add(Disposable.Create(() => _windowContentEventBox.ButtonReleaseEvent -= ContentEventBox_ButtonRelease));

            Gtk.Widget propertiesSheetView = _viewLocator.CreateWidget(_viewModel.PropertiesSheet);
            _disposables.Add(propertiesSheetView);
            _windowContentEventBox.Add(propertiesSheetView);

            // The two spacers reserve width beside the viewport on whichever side the embedded
            // options panel sits; their width requests are changed in LayoutPositionChanged,
            // UpdateOptionsPanelPosition and HandleOptionsSizeAllocation.
            _spacerGridRight = new Gtk.HBox
            {
                Vexpand = true,
                Valign = Gtk.Align.Fill
            };
            _disposables.Add(_spacerGridRight);

            _spacerGridLeft = new Gtk.HBox
            {
                Vexpand = true,
                Valign = Gtk.Align.Fill
            };
            _disposables.Add(_spacerGridLeft);

            _optionsPanelWidget = _viewLocator.CreateWidget(_viewModel.OptionsPanel);
            _disposables.Add(_optionsPanelWidget);
            _optionsPanelHBox = new Gtk.HBox
            {
                Name = $"{nameof(MainWindow)}{nameof(_optionsPanelHBox)}",
                Halign = Gtk.Align.Fill,
                Hexpand = false,
                Valign = Gtk.Align.Fill,
                Vexpand = true,
                Margin = 0
            };
            _optionsPanelHBox.PackStart(_optionsPanelWidget, false, false, 0);

            // Size allocations of the panel box feed the spacer widths, so the reserved space
            // matches the panel's real width.
            _optionsPanelHBox.SizeAllocated += HandleOptionsSizeAllocation;
            _disposables.Add(Disposable.Create(() => _optionsPanelHBox.SizeAllocated -= HandleOptionsSizeAllocation));

            _belowToolbarHBox.PackStart(_windowContentEventBox, false, false, 0);

            _captureWindowAndOptionsPanelGrid = new Gtk.Grid
            {
                Name = $"{nameof(MainWindow)}{nameof(_captureWindowAndOptionsPanelGrid)}",
                Hexpand = true,
                Vexpand = true,
                ResizeMode = Gtk.ResizeMode.Queue
            };

            _captureWindowView = _viewLocator.CreateView(_viewModel.UtilityViewportGridViewModel.GetType(),_viewModel.UtilityViewportGridViewModel) as Gtk.Widget;

            if (_captureWindowView != null)
            {
                _disposables.Add(_captureWindowView);
            }

            provider.ThemeWidget(_captureWindowView, string.Empty);

            // All four children share row 0. The options box spans columns 0 to 2 over the whole
            // row, while the spacers sit in columns 0 and 2 around the viewport in column 1, so a
            // spacer pushes the viewport away from the panel's side.
            _captureWindowAndOptionsPanelGrid.Attach(_optionsPanelHBox, 0, 0, 3, 1);
            _captureWindowAndOptionsPanelGrid.Attach(_spacerGridRight, 0, 0, 1, 1);
            _captureWindowAndOptionsPanelGrid.Attach(_captureWindowView, 1, 0, 1, 1);
            _captureWindowAndOptionsPanelGrid.Attach(_spacerGridLeft, 2, 0, 1, 1);
            _belowToolbarHBox.PackStart(_captureWindowAndOptionsPanelGrid, true, true, 0);

            // Re-runs the layout whenever PanelsPosition changes; the direct call below applies
            // the starting position.
            _disposables.Add(_viewModel
                .AttachMethodUp(() => _viewModel.PanelsPosition, LayoutPositionChanged));

            LayoutPositionChanged(_viewModel.PanelsPosition);

            // Must follow LayoutPositionChanged: that method returns early when the panel floats,
            // and this call then sets the flag and the matching spacer width for the starting
            // mode.
            UpdateOptionsPanelPosition(_viewModel.OptionsPanelOverGraph);

            _windowContentVBox.PackStart(_belowToolbarHBox, true, true, 0);
            // Accepts URI-list drops and one other target type (info 1), with the copy action;
            // dropped data arrives in ProcessDragDrop.
            Gtk.TargetEntry[] targetTable =
                {
                    new Gtk.TargetEntry("text/uri-list", 0, 0),
                    new Gtk.TargetEntry("application/x-monkey", 0, 1)
                };

            Gtk.Drag.DestSet(this, Gtk.DestDefaults.All, targetTable, Gdk.DragAction.Copy);
            DragDataReceived += ProcessDragDrop;

            _lightBoxOverlayView = new LightBoxOverlayView(this)
            {
                Name = "LightBoxContainer",
                Vexpand = false,
                Valign = Gtk.Align.Fill,
                Hexpand = false,
                Halign = Gtk.Align.Fill
            };

            // The overlay and the content stack share cell (0,0), so the overlay covers the whole
            // content area when shown.
            mainWindowOuterGrid.Attach(_lightBoxOverlayView, 0, 0, 1, 1);
            mainWindowOuterGrid.Attach(_windowContentVBox, 0, 0, 1, 1);

            Add(mainWindowOuterGrid);
            ShowAll();

            // ShowAll has just made every child visible, including the overlay, so it is hidden
            // again here to start closed.
            _lightBoxOverlayView.HideLightBox();
        }

        /// <summary>
        /// Keeps the reserved spacer width equal to the panel's real width while the panel is
        /// embedded. Example: the panel is allocated 240 wide with Left_Vertical, so the
        /// right-named spacer in column 0 requests 240; a later allocation of 240 returns at once,
        /// so repeated allocations of the same width do not trigger another resize.
        /// </summary>
        private void HandleOptionsSizeAllocation(object o, Gtk.SizeAllocatedArgs args)
        {
            if (_optionsPanelOverGraph || _optionsPanelHAllocation == args.Allocation.Width)
            {
                return;
            }

            _optionsPanelHAllocation = args.Allocation.Width;

            if (_viewModel.PanelsPosition == PanelPosition.Left_Vertical)
            {
                _spacerGridRight.WidthRequest = _optionsPanelHAllocation;
            }
            else
            {
                _spacerGridLeft.WidthRequest = _optionsPanelHAllocation;
            }

            _captureWindowAndOptionsPanelGrid.ResizeChildren();
            QueueDraw();
        }

        /// <summary>
        /// For Left_Vertical the property sheet moves to index 0 (left of the grid) and the options
        /// box aligns to the start; otherwise the sheet moves to index 1 (right) and the box aligns
        /// to the end. When the panel is embedded, a fixed 215 is reserved on the panel's side and
        /// 0 on the other.
        /// </summary>
        private void LayoutPositionChanged(PanelPosition layoutPosition)
        {
            bool leftVertical = layoutPosition == PanelPosition.Left_Vertical;

            _optionsPanelHBox.ReorderChild(_optionsPanelWidget, leftVertical ? 1 : 0);
            _belowToolbarHBox.ReorderChild(_windowContentEventBox, !leftVertical ? 1 : 0);

            _optionsPanelHBox.Halign = leftVertical ? Gtk.Align.Start : Gtk.Align.End;
            if (_optionsPanelOverGraph)
            {
                return;
            }

            if (leftVertical)
            {
                _spacerGridRight.WidthRequest = 215;
                _spacerGridLeft.WidthRequest = 0;
            }
            else
            {
                _spacerGridRight.WidthRequest = 0;
                _spacerGridLeft.WidthRequest = 215;
            }
        }

        /// <summary>
        /// Clicking the property sheet area gives keyboard focus to its event box, so that a text
        /// widget no longer has focus and OnKeyReleaseEvent can route keys to the keyboard service.
        /// </summary>
        private void ContentEventBox_ButtonRelease(
            object o,
            Gtk.ButtonReleaseEventArgs args)
        {
            _windowContentEventBox.HasFocus = true;
        }

        private void ProcessDragDrop(
            object o,
            Gtk.DragDataReceivedArgs args)
        {
            // An empty selection carries nothing to open, so the drop is ignored.
            if (args.SelectionData.Length <= 0)
            {
                return;
            }

            string uriStr = new Uri(Encoding.UTF8.GetString(args.SelectionData.Data)).ToString();
            string prefix
                = Environment.OSVersion.Platform == PlatformID.Win32NT
                    ? "file:///"
                    : "file://";

            string filePath
                = uriStr.Split('\n').First()
                    .Replace("\r", "").Replace(prefix, "");

            _viewModel.OpenFileCommand.Execute(filePath);
        }

        private void ConfigureEvents()
        {
            WindowStateEvent += HandleWindowStateEvent;

            _disposables
                .Add(_viewModel
                    .AttachMethodUp(() => _viewModel.Maximized, OnMaximizedChanged));

            _disposables
                .Add(_viewModel
                    .AttachMethodUp(() => _viewModel.OptionsPanelOverGraph, UpdateOptionsPanelPosition));
        }

        /// <summary>
        /// NotEmbedded lets the panel float over the viewport, so the spacer on the panel's side
        /// drops to 0; otherwise it reserves 215 until the next allocation replaces that value with
        /// the panel's real width. The spacer on the other side is left unchanged.
        /// </summary>
        private void UpdateOptionsPanelPosition(PanelBehaviour panelBehaviour)
        {
            _optionsPanelOverGraph = panelBehaviour == PanelBehaviour.NotEmbedded;

            if (_viewModel.PanelsPosition == PanelPosition.Left_Vertical)
            {
                _spacerGridRight.WidthRequest = !_optionsPanelOverGraph ? 215 : 0;
            }
            else
            {
                _spacerGridLeft.WidthRequest = !_optionsPanelOverGraph ? 215 : 0;
            }

            QueueDraw();
        }

        /// <summary>
        /// Resizes the overlay only for configure events on this window's own GDK window; returning
        /// false lets the event continue to other handlers.
        /// </summary>
        protected override bool OnConfigureEvent(Gdk.EventConfigure evnt)
        {
            base.OnConfigureEvent(evnt);

            if (evnt.Window == this.Window)
            {
                _lightBoxOverlayView.ResizeLightBox(evnt.Width, evnt.Height);
            }

            return false;
        }

        /// <summary>
        /// Keys typed into an Entry or TextView stay with the text widget and are marked handled.
        /// Shortcuts are also skipped while a popover holds the GTK grab or the lightbox is open;
        /// otherwise the key combination string goes to the keyboard service, whose result becomes
        /// the return value.
        /// </summary>
        protected override bool OnKeyReleaseEvent(Gdk.EventKey evnt)
        {
            bool handled = false;

            if (Focus != null)
            {
                if (Focus is Gtk.Entry || Focus is Gtk.TextView)
                {
                    base.OnKeyPressEvent(evnt);
                    handled = true;
                }
            }

            var trayCurrentFocusWidget = Gtk.Grab.Current;

            bool focusIsInToolbarTray = trayCurrentFocusWidget is Gtk.Popover;

            if (!handled && !focusIsInToolbarTray && !_lightBoxOverlayView.IsLightBoxOpen)
            {
                string keysToHandle = KeyExtractor.GetKeyCombination(evnt);

                ReactiveTracer.WriteLine(
                    TraceLevel.Error,
                    "The following key sequence was extracted: " + keysToHandle);

                handled = _keyboardService.HandleKeySequence(keysToHandle);
            }

            return handled;
        }

        /// <summary>
        /// Returns true to stop further handling of button releases only while the lightbox is open
        /// and no popover holds the grab.
        /// </summary>
        protected override bool OnButtonReleaseEvent(Gdk.EventButton evnt)
        {
            return !(Gtk.Grab.Current is Gtk.Popover) &&
                   _lightBoxOverlayView.IsLightBoxOpen;
        }

        /// <summary>
        /// The composite disposable is released only on explicit disposal, before the base window
        /// is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        #region GTK Events

        /// <summary>
        /// Writes back to the view model only when the maximized flag is the sole changed state;
        /// the Maximized binding set up in ConfigureEvents then keeps the window and the view model
        /// in step in both directions.
        /// </summary>
        void HandleWindowStateEvent(object o, Gtk.WindowStateEventArgs args)
        {
            bool maxValueChanged = args.Event.ChangedMask == Gdk.WindowState.Maximized;
            Gdk.WindowState currentState = args.Event.NewWindowState;

            if (maxValueChanged)
            {
                _viewModel.Maximized = currentState.HasFlag(Gdk.WindowState.Maximized);
            }
        }

        #endregion

        #endregion
    }
}
