/*
 * A title bar widget for a panel. Dragging on its label area reports pointer offsets through
 * MoveBy, and its buttons switch between minimized, collapsed and restored states, toggle a lock
 * and ask to close. The title bar only flips its own flags, button visibility and cursor, then
 * raises events; whoever subscribes does the actual moving, resizing or closing. While locked, it
 * follows the main window's configure events and forwards each change in the window's position
 * through the same MoveBy, Grabbed and Released events as a drag. Initialize must run first: it
 * builds the child widgets, then attaches handlers to them, then applies the theme.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Action = System.Action;

namespace GarraRio.GTK.Controls
{
    public class VelbebexTitleBar : EventBox
    {
        #region Group: Fields

        #region Group: private EventBox, Box and MultiStateIconButton Fields

        /// <summary>
        /// Inner event box around the label. Pointer events for dragging are taken from this box
        /// only, so presses on the buttons never start a grab.
        /// </summary>
        private EventBox titleBar;
        private HBox horizontalBox;

        private Label titleLabel;

        /// <summary>
        /// Each icon button is kept hidden through the pair Visible and NoShowAll, so that a later
        /// ShowAll does not bring back a button whose capability is switched off.
        /// </summary>
        private MultiStateIconButton lockIconButton;
        private MultiStateIconButton minimizeIconButton;
        private MultiStateIconButton collapseIconButton;

        private MultiStateIconButton restoreIconButton;
        private MultiStateIconButton closeIconButton;

        #endregion

        #region Group: Private Fields

        /// <summary>
        /// The cursor the GDK window had when the widget got a parent. SwitchToNormalCursor puts it
        /// back.
        /// </summary>
        private Cursor defaultCursor;
        /// <summary>
        /// Created on first use from the window's display and then reused.
        /// </summary>
        private Cursor openGrabCursor;
        private Cursor closedGrabCursor;

        /// <summary>
        /// True while the pointer is inside the title box. It is set on enter and cleared on leave,
        /// whether or not the pointer moved. StopMovement uses it to choose between the open-hand
        /// cursor and the default one.
        /// </summary>
        private bool hasMovedPointer;
        private bool movementStarted;

        /// <summary>
        /// Pointer position at the press, in the title box's own coordinates. Motion offsets are
        /// measured from it rather than added up.
        /// </summary>
        private int grabStartPointerY;
        private int grabStartPointerX;

        /// <summary>
        /// Last known main-window position while locked. Each configure event reports the
        /// difference from it and then replaces it.
        /// </summary>
        private int lockStartWindowX;
        private int lockStartWindowY;
        /// <summary>
        /// True once the first configure event after Lock has raised Grabbed. It makes Unlock raise
        /// the matching Released.
        /// </summary>
        private bool lockMovementStarted;

        private const int INDICATOR_DIMENSIONS = 16;

        #endregion

        #region Group: Events

        /// <summary>
        /// Raised when the grab state switches to grabbed.
        /// </summary>
        public event Action Grabbed;

        /// <summary>
        /// Raised when the grab state switches to released.
        /// </summary>
        public event Action Released;

        /// <summary>
        /// Raised with true after locking and with false after unlocking.
        /// </summary>
        public event Action<bool> Locked;

        public event Action Minimize;

        public event Action Close;

        public event Action Collapse;

        public event Action Restore;

        /// <summary>
        /// Raised with the horizontal and vertical offset by which the title bar has been moved.
        /// </summary>
        public event Action<int, int> MoveBy;

        #endregion

        #region Group: State Fields

        /// <summary>
        /// Minimized, collapsed and restored are switched only through the Perform methods. Each
        /// one sets its own flag and clears the others.
        /// </summary>
        private bool isMinimized = false;
        private bool isCollapsed = false;
        private bool isRestored = false;

        private bool canClose = true;
        private bool canMinimize = true;
        private bool canCollapse = false;
        private bool canGrab = true;
        private bool canLock = true;
        private bool isLocked = false;

        /// <summary>
        /// Re-entry guard. If a subscriber to Minimize, Restore or Collapse calls back into a
        /// Perform method, the nested call returns without doing anything.
        /// </summary>
        private bool isTransitioning = false;
        #endregion

        #region Group: Disposables

        /// <summary>
        /// Indicate the title bar disposables.
        /// </summary>
        private readonly CompositeDisposable viewModelDisposables = new CompositeDisposable();

        /// <summary>
        /// Resolved once, when the title bar is constructed, from the default view locator's main
        /// view. Lock follows the position of this window, not the title bar's own toplevel.
        /// </summary>
        private readonly Gtk.Window mainWindow = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.ViewLocation.IViewLocator>(Velbebex.MVVM.IoC.VelbebexIoC.DefaultInstanceName).MainView as Gtk.Window;
        #endregion
        #endregion

        #region Group: Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="VelbebexTitleBar"/> class.
        /// </summary>
        public VelbebexTitleBar()
        {
            this.Initialize();
        }

        /// <summary>
        /// Wraps a title bar GTK already built, as GTK# does when it signals one whose wrapper was
        /// disposed (its panel being destroyed); its children are there, so none are added again.
        /// </summary>
        public VelbebexTitleBar(IntPtr raw) : base(raw)
        {
        }

        #endregion

        #region Group: Public Methods

        /// <summary>
        /// Not guarded against a second call. Calling it again would add another set of children
        /// and attach every handler twice.
        /// </summary>
        public void Initialize()
        {
            this.InitializeComponents();
            this.ConfigureEvents();
            this.RegisterThemeProvider();
        }

        #endregion

        private void InitializeComponents()
        {
            // The title box is packed first with expand and fill, so it takes all width the
            // buttons leave. Buttons packed at the end are laid out right to left in packing
            // order, which gives: title, lock, minimize, collapse, restore, close.
            horizontalBox = new HBox(false, 2);
            titleBar = new EventBox();
            this.titleLabel = new Label { Halign = Align.Start, Valign = Align.End, MarginRight = 2, MarginLeft = 5 };
            titleBar.Child = this.titleLabel;
            this.horizontalBox.PackStart(titleBar, true, true, 0);


            this.closeIconButton = new MultiStateIconButton("IconsImages.close_alpha_16x16", false, INDICATOR_DIMENSIONS, INDICATOR_DIMENSIONS)
            {
                Relief = ReliefStyle.None,
                Halign = Align.End,
                Valign = Align.End,
                MarginRight=4
            };
            this.horizontalBox.PackEnd(this.closeIconButton, false, false, 0);

            this.restoreIconButton = new MultiStateIconButton("IconsImages.restore_fill_alpha_16x16", false, INDICATOR_DIMENSIONS, INDICATOR_DIMENSIONS)
            {
                Relief = ReliefStyle.None,
                Halign = Align.End,
                Valign = Align.End
            };
            this.horizontalBox.PackEnd(this.restoreIconButton, false, false, 0);

            // Starts with NoShowAll because collapsing is off by default. It stays hidden until
            // CanCollapse is set to true.
            this.collapseIconButton = new MultiStateIconButton("IconsImages.compact_fill_alpha_16x16", false, INDICATOR_DIMENSIONS, INDICATOR_DIMENSIONS)
            {
                Relief = ReliefStyle.None,
                Halign = Align.End,
                Valign = Align.End,
                NoShowAll = true
            };
            this.horizontalBox.PackEnd(this.collapseIconButton, false, false, 0);

            this.minimizeIconButton = new MultiStateIconButton("IconsImages.minimise_alpha_16x16", false, INDICATOR_DIMENSIONS, INDICATOR_DIMENSIONS)
            {
                Relief = ReliefStyle.None,
                Halign = Align.End,
                Valign = Align.End
            };
            this.horizontalBox.PackEnd(this.minimizeIconButton, false, false, 0);

            // The lock button starts on the unlocked icon. Lock and Unlock swap it with
            // SelectIcon.
            this.lockIconButton = new MultiStateIconButton("IconsImages.General_Unlock_alpha_64x64", false, INDICATOR_DIMENSIONS, INDICATOR_DIMENSIONS)
            {
                Relief = ReliefStyle.None,
                Halign = Align.End,
                Valign = Align.End
            };
            this.horizontalBox.PackEnd(this.lockIconButton, false, false, 0);

            Child = this.horizontalBox;
        }

        #region Group: Public Properties

        public bool CanClose
        {
            get => this.canClose;
            set
            {
                this.canClose = value;
                this.closeIconButton.Visible = value;
                this.closeIconButton.NoShowAll = !value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the title bar grab can occur.
        /// </summary>
        public bool CanGrab
        {
            get => this.canGrab;
            set
            {
                // Switching grabbing off in the middle of a drag ends it here. The cursor is
                // reset, but Released is not raised.
                if (!value && this.movementStarted)
                {
                    this.movementStarted = false;
                    this.SwitchToNormalCursor();
                }

                this.canGrab = value;
            }
        }

        public bool CanMinimize
        {
            get => this.canMinimize;
            set
            {
                // Restoring happens before canMinimize changes. That way CanRestore is still true
                // and PerformRestore still clears isMinimized, because CanMinimize still reads
                // true.
                if (value == false)
                {
                    if (this.isMinimized) this.PerformRestore();
                }
                this.canMinimize = value;
                this.minimizeIconButton.Visible = value;
                this.minimizeIconButton.NoShowAll = !value;
            }
        }

        public bool CanCollapse
        {
            get => this.canCollapse;
            set
            {
                this.canCollapse = value;
                this.collapseIconButton.Visible = value;
                this.collapseIconButton.NoShowAll = !value;
            }
        }

        public bool CanRestore
        {
            // Reading this also sets the restore button's visibility to match. The button shows
            // only when minimizing or collapsing is allowed. For example, with CanMinimize false
            // and CanCollapse false, it returns false and hides the button.
            get
            {
                var canRestore = this.CanMinimize || this.CanCollapse;
                this.restoreIconButton.Visible = canRestore;
                this.restoreIconButton.NoShowAll = !canRestore;
                return canRestore;
            }
        }

        public bool CanLock
        {
            get => this.canLock;
            set
            {
                this.canLock = value;
                this.lockIconButton.Visible = value;
                this.lockIconButton.NoShowAll = !value;
                // Taking away the lock capability while locked also unlocks. This detaches the
                // configure handler and raises Locked(false).
                if (!this.canLock && this.isLocked)
                {
                    this.Unlock();
                }
            }
        }

        public bool IsLocked => this.isLocked;

        public bool IsMinimized => this.isMinimized;

        public bool IsCollapsed => this.isCollapsed;

        public bool IsRestored => this.isRestored;

        public bool IsGrabbed => this.movementStarted;

        public string Title
        {
            get => this.titleLabel.Text;
            set => this.titleLabel.Text = value;
        }
        #endregion

        #region Group: Events
        private void ConfigureEvents()
        {
            this.titleBar.EnterNotifyEvent += this.OnEnterNotifyEvent;
            this.titleBar.LeaveNotifyEvent += this.OnLeaveNotifyEvent;
            this.titleBar.MotionNotifyEvent += this.OnTitleBarMotionNotifyEvent;
            this.titleBar.ButtonPressEvent += this.OnTitleBarButtonPressEvent;
            this.titleBar.ButtonReleaseEvent += this.OnTitleBarButtonReleaseEvent;

            this.lockIconButton.Clicked += this.LockButtonOnClick;
            this.minimizeIconButton.Clicked += this.MinimizeButtonOnClicked;
            this.restoreIconButton.Clicked += this.RestoreButtonOnClick;
            this.collapseIconButton.Clicked += this.CollapseButtonOnClick;
            this.closeIconButton.Clicked += this.CloseButtonOnClicked;
        }

        /// <summary>
        /// Detaches what ConfigureEvents attached to the title box and to the close, minimize and
        /// lock buttons.
        /// </summary>
        private void DisconnectEvents()
        {
            this.closeIconButton.Clicked -= this.CloseButtonOnClicked;
            this.minimizeIconButton.Clicked -= this.MinimizeButtonOnClicked;
            this.lockIconButton.Clicked -= this.LockButtonOnClick;

            this.titleBar.ButtonReleaseEvent -= this.OnTitleBarButtonReleaseEvent;
            this.titleBar.ButtonPressEvent -= this.OnTitleBarButtonPressEvent;
            this.titleBar.MotionNotifyEvent -= this.OnTitleBarMotionNotifyEvent;
            this.titleBar.LeaveNotifyEvent -= this.OnLeaveNotifyEvent;
            this.titleBar.EnterNotifyEvent -= this.OnEnterNotifyEvent;
        }

        private void OnEnterNotifyEvent(object sender, EnterNotifyEventArgs args)
        {
            this.hasMovedPointer = true;
            // The open-hand cursor is shown only when a drag is possible and none is in progress.
            // This keeps the grabbing cursor during a drag even if the pointer crosses the box
            // edge.
            if (this.CanGrab && !this.movementStarted) this.SwitchToOpenGrabCursor();
        }

        private void OnLeaveNotifyEvent(object sender, LeaveNotifyEventArgs args)
        {
            this.hasMovedPointer = false;
            if (this.CanGrab && !this.movementStarted) this.SwitchToNormalCursor();
        }

        private void OnTitleBarMotionNotifyEvent(object sender, MotionNotifyEventArgs args)
        {
            // Motion is ignored unless a left-button press started a grab.
            if (!this.CanGrab || !this.movementStarted) return;

            // Offsets are current position minus press position, in the title box's coordinates.
            // For example, a press at (10, 4) and motion at (25, 1) raise MoveBy(15, -3).
            this.MoveBy?.Invoke((int)(args.Event.X - this.grabStartPointerX), (int)(args.Event.Y - this.grabStartPointerY));
            args.RetVal = true;
        }

        private void OnTitleBarButtonPressEvent(object sender, ButtonPressEventArgs args)
        {
            if (args.Event.Button != 1) return;

            // A left double click toggles between minimized and restored instead of starting a
            // drag. It only does this when minimizing is allowed.
            if (this.CanMinimize && args.Event.Type == EventType.TwoButtonPress)
            {
                if (this.isMinimized)
                {
                    this.PerformRestore();
                }
                else
                {
                    this.PerformMinimize();
                }

                // The second single press of the double click has already started a grab, so it is
                // ended here. Otherwise the bar would keep following the pointer.
                if (this.CanGrab && this.movementStarted)
                {
                    this.StopMovement();
                }

                args.RetVal = true;

                return;
            }

            // A press while a grab is already active is ignored, so the press origin is not
            // overwritten.
            if (!this.CanGrab || this.movementStarted) return;

            // Brings the title bar's GDK window to the top before dragging starts.
            this.Window.Raise();

            this.movementStarted = true;
            this.SwitchToGrabbingCursor();
            this.grabStartPointerX = (int)args.Event.X;
            this.grabStartPointerY = (int)args.Event.Y;

            args.RetVal = true;

            this.Grabbed?.Invoke();
        }

        private void OnTitleBarButtonReleaseEvent(object sender, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button != 1 || args.Event.Button != 1) return;

            if (!this.CanGrab) return;

            // Ends the drag and raises Released. This also happens when the pointer is inside the
            // box even if no grab started.
            if (this.hasMovedPointer || this.movementStarted)
            {
                this.StopMovement();
            }
        }

        protected void LockButtonOnClick(object sender, EventArgs eventArgs)
        {
            // Handles the lock button. When locking is disallowed, the click does nothing.
            if (!this.canLock) return;
            
            if (this.isLocked)
            {
                this.Unlock();
            }
            else
            {
                this.Lock();
            }
        }

        /// <summary>
        /// Handles the minimize button. Pressing it again while already minimized does nothing.
        /// </summary>
        protected void MinimizeButtonOnClicked(object sender, EventArgs eventArgs)
        {
            if (!this.isMinimized) this.PerformMinimize();
        }

        protected void RestoreButtonOnClick(object sender, EventArgs eventArgs)
        {
            if (!this.isRestored) this.PerformRestore();
        }

        protected void CollapseButtonOnClick(object sender, EventArgs eventArgs)
        {
            if (!this.isCollapsed) this.PerformCollapse();
        }

        protected void CloseButtonOnClicked(object sender, EventArgs eventArgs)
        {
            if (!this.canClose) return;
            this.Close?.Invoke();
        }

        /// <summary>
        /// Sets the minimized state. The minimize button is hidden, and any collapse or restore
        /// state is cleared with its button shown again. Minimize is raised last, so subscribers
        /// see the final flags.
        /// </summary>
        private void PerformMinimize()
        {
            if (!this.CanMinimize || this.isMinimized || this.isTransitioning) return;

            this.isTransitioning = true;

            this.isMinimized = true;

            this.minimizeIconButton.Visible = false;

            if (this.CanCollapse && this.isCollapsed)
            {
                this.isCollapsed = false;
                this.collapseIconButton.Visible = true;
            }

            if (this.isRestored)
            {
                this.isRestored = false;
                this.restoreIconButton.Visible = true;
            }

            this.Minimize?.Invoke();

            this.isTransitioning = false;
        }

        /// <summary>
        /// Sets the restored state. Minimized or collapsed flags are cleared only while that
        /// capability is still allowed. CanRestore here also refreshes the restore button's
        /// visibility.
        /// </summary>
        private void PerformRestore()
        {
            if (!this.CanRestore || this.isRestored || this.isTransitioning) return;

            this.isTransitioning = true;

            this.isRestored = true;
            this.restoreIconButton.Visible = false;

            if (this.CanCollapse && this.isCollapsed)
            {
                this.isCollapsed = false;
                this.collapseIconButton.Visible = true;
            }

            if (this.CanMinimize && this.isMinimized)
            {
                this.isMinimized = false;
                this.minimizeIconButton.Visible = true;
            }

            this.Restore?.Invoke();

            this.isTransitioning = false;
        }

        /// <summary>
        /// Sets the collapsed state. It does nothing unless CanCollapse is true, then clears
        /// minimized and restored and shows their buttons again.
        /// </summary>
        private void PerformCollapse()
        {
            if (!this.CanCollapse || this.isCollapsed || this.isTransitioning) return;

            this.isTransitioning = true;

            this.isCollapsed = true;
            this.collapseIconButton.Visible = false;

            if (this.CanMinimize && this.isMinimized)
            {
                this.isMinimized = false;
                this.minimizeIconButton.Visible = true;
            }

            if (this.isRestored)
            {
                this.isRestored = false;
                this.restoreIconButton.Visible = true;
            }

            this.Collapse?.Invoke();

            this.isTransitioning = false;
        }

        /// <summary>
        /// Starts following the main window. Its current position becomes the baseline for later
        /// configure events.
        /// </summary>
        private void Lock()
        {
            this.isLocked = true;

            this.lockIconButton.SelectIcon("IconsImages.General_Lock_alpha_64x64");

            // Detached again in Unlock and in Dispose.
            this.mainWindow.ConfigureEvent += this.OnMainWindowConfigureEvent;

            this.mainWindow.GetPosition(out var x, out var y);
            this.lockStartWindowX = x;
            this.lockStartWindowY = y;

            this.Locked?.Invoke(true);
        }

        /// <summary>
        /// Every configure event of the main window, including size changes, goes through
        /// MoveLockedWindow. RetVal true marks the event as handled.
        /// </summary>
        private void OnMainWindowConfigureEvent(object sender, ConfigureEventArgs args)
        {
            this.MoveLockedWindow();

            args.RetVal = true;
        }

        /// <summary>
        /// The first call after Lock raises Grabbed and switches to the grabbing cursor. Each call
        /// raises MoveBy with the position change and then moves the baseline. For example, a
        /// baseline of (100, 50) and a new position of (130, 40) raise MoveBy(30, -10), and the
        /// baseline becomes (130, 40).
        /// </summary>
        private void MoveLockedWindow()
        {
            if (!this.lockMovementStarted)
            {
                this.lockMovementStarted = true;
                this.SwitchToGrabbingCursor();

                this.Grabbed?.Invoke();
            }

            this.mainWindow.GetPosition(out var x, out var y);
            this.MoveBy?.Invoke(x - this.lockStartWindowX, y - this.lockStartWindowY);

            this.lockStartWindowX = x;
            this.lockStartWindowY = y;
        }

        /// <summary>
        /// Stops following the main window. If a lock move was reported, Released is raised to
        /// close the Grabbed that came before it.
        /// </summary>
        private void Unlock()
        {
            this.isLocked = false;

            this.lockIconButton.SelectIcon("IconsImages.General_Unlock_alpha_64x64");

            this.mainWindow.ConfigureEvent -= this.OnMainWindowConfigureEvent;

            this.lockStartWindowX = 0;
            this.lockStartWindowY = 0;
            if (this.lockMovementStarted)
            {
                this.StopMovement();
            }
            this.lockMovementStarted = false;

            this.Locked?.Invoke(false);
        }

        private void SwitchToNormalCursor()
        {
            this.Window.Cursor = this.defaultCursor;
        }

        /// <summary>
        /// The cursor uses the named cursor "grab" from the window's display. Both grab cursors
        /// need the widget to be realized, so that Window is set.
        /// </summary>
        private void SwitchToOpenGrabCursor()
        {
            this.openGrabCursor ??= new Cursor(this.Window.Display, "grab");
            this.Window.Cursor = this.openGrabCursor;
        }

        private void SwitchToGrabbingCursor()
        {
            this.closedGrabCursor ??= new Cursor(this.Window.Display, "grabbing");
            this.Window.Cursor = this.closedGrabCursor;
        }

        /// <summary>
        /// Picks the open-hand cursor when the pointer is still over the title box, otherwise the
        /// default cursor.
        /// </summary>
        private void StopMovement()
        {
            this.movementStarted = false;

            if (this.hasMovedPointer)
            {
                this.SwitchToOpenGrabCursor();
            }
            else
            {
                this.SwitchToNormalCursor();
            }

            this.Released?.Invoke();
        }

        /// <summary>
        /// Captures the default cursor once the widget has a parent. If no GDK window exists yet,
        /// the field stays unset.
        /// </summary>
        protected override void OnParentSet(Gtk.Widget previous)
        {
            base.OnParentSet(previous);

            if (this.Window != null)
            {
                this.defaultCursor = this.Window.Cursor;
            }
        }
        #endregion

        #region Group: Private Methods

        /// <summary>
        /// The template's placeholders are filled in by the substitution engine. The provider is
        /// kept in the disposables, so it is released together with the widget.
        /// </summary>
        private void RegisterThemeProvider()
        {
            var engine = new VariableSubstitutionEngine();

            var provider = new ThemeCssProvider(@"
.fc_titlebar {
  background-color: {{DialogTitleBackgroundColor}};
  border: {{DialogBorderColor}};
  color: {{DialogTitleForegroundColor}};
  font-weight: bold;
  font-size: {{$mediumFont}};
}
", engine);
            provider.ThemeWidget(this, new List<string>{"fc_titlebar"}, false);
            this.viewModelDisposables.Add(provider);
        }

        /// <summary>
        /// ShowAll has just made every button visible. The current state is applied again by
        /// clearing its flag and calling its Perform method, which hides that state's button again
        /// and raises its event once more. With no state set, a restore is done, which raises
        /// Restore.
        /// </summary>
        protected override void OnShowAll()
        {
            base.OnShowAll();

            if (this.isMinimized)
            {
                this.isMinimized = false;
                this.PerformMinimize();
            }
            else if (this.isCollapsed)
            {
                this.isCollapsed = false;
                this.PerformCollapse();
            }
            else
            {
                this.isRestored = false;
                this.PerformRestore();
            }
        }
        #endregion

        #region Group: Implementation of IDisposable

        /// <summary>
        /// With disposing true, the theme provider is released and the handlers are detached. The
        /// configure handler is also removed from the main window while locked, because that window
        /// holds a reference to this title bar through the handler.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.viewModelDisposables.Dispose();
                this.DisconnectEvents();
                if (this.isLocked) this.mainWindow.ConfigureEvent -= this.OnMainWindowConfigureEvent;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
