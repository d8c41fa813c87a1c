/*
 * An undecorated, non-resizable window, transient for the main view, that stacks a title bar, a
 * pop-out bar and a content event box as three rows of a grid. Title bar signals for move,
 * restore, close, lock and minimize are routed to window actions, which re-raise them as this
 * window's events, and the pop-out bar's activation raises PoppedOut. Closing can first ask for
 * confirmation through the message service; after that the window hides, raises Closed and
 * disposes itself. Dispose unhooks every handler and releases the title bar, the pop-out bar and
 * the theme provider through one composite disposable.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.Interfaces.UI.UIMessages;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.PopupService;
using GarraRioViews;
using MessageType = Velbebex.Common.Types.Messaging.MessageType;
using Point = Velbebex.Common.Types.Drawing.Point;
using Window = Gtk.Window;
using WindowType = Gtk.WindowType;
using Action = System.Action;

namespace GarraRio.GTK.Controls.Windows
{
	public class VelbebexTitleWindow : Window
	{
		private readonly IMessageService m_oMessageService = VelbebexIoC.Default.Resolve<IMessageService>(VelbebexIoC.DefaultInstanceName);
		/// <summary>
		/// The as-cast yields null when MainView isn't a Gtk window, and initializeComponent
		/// assigns that value to TransientFor as is.
		/// </summary>
		private readonly Window          m_oOwningWindow   = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName).MainView as Window;
		private          EventBox        m_oEventBox;
		private          Grid            m_oMainGrid;
		private          bool            m_bCanPopOut;
		private          VelbebexTitleBar     m_oVelbebexTitleBar;
		private          PopUpButtonHost  m_oPopoutMenuBar;
		/// <summary>
		/// Holds the last HasTitleBar value; true means the title bar is shown and the pop-out bar
		/// is hidden.
		/// </summary>
		private          bool            m_bTitleBarHidden;
		public event Action Closed;
		public event Action LockedOn;
		public event Action LockedOff;
		public event Action         Minimized;
		public event Action         Restored;
		public event Action         PoppedOut;
		public event Action<Point, Point> Moved;
		/// <summary>
		/// Close asks for confirmation only when both confirmOnClose and hasCloseConfirmation are
		/// true; popupIdentifier builds the message title and confirmationMessage is its text.
		/// </summary>
		internal bool           confirmOnClose;
		internal string         confirmationMessage;
		internal bool           hasCloseConfirmation;
		internal PopupIdentifiers popupIdentifier;
		internal bool            isPopupOpen;
		internal IList<IPopupPosition>           popupPositions;
		private const           string          MINIMUM_CSS_STYLE = """

			                                                    * {
			                                                      box-shadow: none;
			                                                      text-shadow: none;
			                                                      background-image: none;
			                                                      background-color: {{MainWindowBackgroundColor}};
			                                                      padding: 0px;
			                                                    }

			                                                    """;
		private readonly CompositeDisposable m_oCompositeDisposable = new CompositeDisposable();

		public VelbebexTitleWindow(IntPtr raw) : base(raw) { initialize();}

		public VelbebexTitleWindow(WindowType type) : base(type) { initialize(); }
		public VelbebexTitleWindow(string     title) : base(title) { initialize(); }

		/// <summary>
		/// The child widgets must exist before setupEvents subscribes to them, so the order of
		/// these calls matters.
		/// </summary>
		private void initialize()
		{
			this.initializeComponent();
			this.setupEvents();
		}

		private void initializeComponent()
		{
			// Rows of the grid: 0 holds the title bar, 1 the pop-out bar and 2 the event box with
			// the content.
			this.m_oMainGrid = new Grid
			                 {
				                 Margin         = 0,
				                 ResizeMode     = ResizeMode.Parent
			                 };
			this.m_oVelbebexTitleBar = new VelbebexTitleBar();
			// The title bar and the pop-out bar are registered for disposal; the event box and the
			// grid are not.
			this.m_oCompositeDisposable.Add(this.m_oVelbebexTitleBar);
			this.m_oMainGrid.Attach(this.m_oVelbebexTitleBar, 0, 0, 1, 1);
			this.m_oPopoutMenuBar = new PopUpButtonHost();
			this.m_oCompositeDisposable.Add(this.m_oPopoutMenuBar);
			this.m_oMainGrid.Attach(this.m_oPopoutMenuBar, 0, 1, 1, 1);
			this.m_oEventBox = new EventBox();
			this.m_oMainGrid.Attach(this.m_oEventBox, 0, 2, 1, 1);

			// Calls base.Add because this class's own Add puts widgets into the event box.
			base.Add(this.m_oMainGrid);
			this.Resizable   = false;
			this.Decorated   = false;
			this.ResizeMode  = ResizeMode.Parent;
			this.TransientFor            = this.m_oOwningWindow;
			this.setupStyles();
		}

		private void setupStyles()
		{
			var themeStyleWriter = new ThemeCssProvider(MINIMUM_CSS_STYLE);
			themeStyleWriter.ThemeWidget(this, new string[] { });
			this.m_oCompositeDisposable.Add(themeStyleWriter);
		}

		private void setupEvents()
		{
			this.m_oVelbebexTitleBar.MoveBy    += onMoveBy;
			this.m_oVelbebexTitleBar.Restore   += this.TitleBarOnRestore;
			this.m_oVelbebexTitleBar.Close     += onClose;
			this.m_oVelbebexTitleBar.Locked    += this.TitleBarOnLocked;
			this.m_oVelbebexTitleBar.Minimize  += this.TitleBarOnMinimize;
			this.m_oPopoutMenuBar.Activated += this.PopoutBarOnPopOut;
		}

		/// <summary>
		/// Unhooks exactly the handlers that setupEvents attached, so Dispose leaves no handler
		/// behind on either bar.
		/// </summary>
		private void removeEvents()
		{
			this.m_oVelbebexTitleBar.Minimize -= this.TitleBarOnMinimize;
			this.m_oVelbebexTitleBar.Locked   -= this.TitleBarOnLocked;
			this.m_oVelbebexTitleBar.Close    -= onClose;
			this.m_oVelbebexTitleBar.Restore  -= this.TitleBarOnRestore;
			this.m_oVelbebexTitleBar.MoveBy   -= onMoveBy;
			this.m_oPopoutMenuBar.Activated -= this.PopoutBarOnPopOut;
		}

		private void onMoveBy(int deltaX, int deltaY)
		{
			this.MoveBy(deltaX, deltaY);
		}

		private void onClose()
		{
			this.Close();
		}

		#region Event Relays

		protected void TitleBarOnLocked(bool locked) { this.PerformLock(locked);  }
		protected void TitleBarOnMinimize() => this.performMinimize();
		protected void TitleBarOnRestore() => this.performRestore();
		protected void PopoutBarOnPopOut() { this.PoppedOut?.Invoke(); }

		#endregion

		#region Public Properties

		public bool CanClose
		{
			get => m_oVelbebexTitleBar.CanClose;
			set => m_oVelbebexTitleBar.CanClose = value;
		}
		public bool CanGrab
		{
			get => m_oVelbebexTitleBar.CanGrab;
			set => m_oVelbebexTitleBar.CanGrab = value;
		}
		public bool CanLock
		{
			get => m_oVelbebexTitleBar.CanLock;
			set => m_oVelbebexTitleBar.CanLock = value;
		}
		public bool CanMinimize
		{
			get => m_oVelbebexTitleBar.CanMinimize;
			set => m_oVelbebexTitleBar.CanMinimize = value;
		}
		public bool IsGrabbed
			=> this.m_oVelbebexTitleBar.IsGrabbed;

		public bool IsLocked
			=> this.m_oVelbebexTitleBar.IsLocked;

		public bool IsMinimized
			=> this.m_oVelbebexTitleBar.IsMinimized;
		
		/// <summary>
		/// True shows the title bar and hides the pop-out bar. False hides the title bar and shows
		/// the pop-out bar only if CanPopOut is set. Setting NoShowAll with each change keeps a
		/// later ShowAll from overriding the choice.
		/// </summary>
		public bool HasTitleBar
		{
			get => m_bTitleBarHidden;
			set
			{
				m_bTitleBarHidden = value;
				if (m_bTitleBarHidden)
				{
					this.m_oVelbebexTitleBar.NoShowAll = false;
					this.m_oVelbebexTitleBar.Show();
					this.m_oPopoutMenuBar.NoShowAll = true;
					this.m_oPopoutMenuBar.Hide();
				}
				else
				{
					this.m_oVelbebexTitleBar.NoShowAll = true;
					this.m_oVelbebexTitleBar.Hide();
					if (!this.m_bCanPopOut) return;
					this.m_oPopoutMenuBar.NoShowAll = false;
					this.m_oPopoutMenuBar.Show();
				}
			}
		}

		/// <summary>
		/// The pop-out bar is shown only when pop-out is allowed and HasTitleBar is false. For
		/// example, with HasTitleBar false, setting CanPopOut to true shows the bar; with
		/// HasTitleBar true it stays hidden.
		/// </summary>
		public bool CanPopOut
		{
			get => this.m_bCanPopOut;
			set
			{
				this.m_bCanPopOut = value;
				if (this.m_bCanPopOut && !this.m_bTitleBarHidden)
				{
					this.m_oPopoutMenuBar.NoShowAll = false;
					this.m_oPopoutMenuBar.Show();
				}
				else
				{
					this.m_oPopoutMenuBar.NoShowAll = true;
					this.m_oPopoutMenuBar.Hide();
				}
			}
		}

		public string Title
		{
			get => m_oVelbebexTitleBar.Title;
			set => m_oVelbebexTitleBar.Title = value;
		}

		public Container Body => m_oEventBox;

		#endregion

		/// <summary>
		/// The event box holds a single child, so each Add replaces whatever was set before.
		/// </summary>
		public void Add(Widget widget)
		{
			this.m_oEventBox.Child = widget;
		}
		/// <summary>
		/// Does nothing unless the widget is the current child.
		/// </summary>
		public void Remove(Widget widget)
		{
			if (this.m_oEventBox.Child?.Equals(widget) == true)
			{
				this.m_oEventBox.Child = null;
			}
		}

		/// <summary>
		/// this.Child is the grid added in initializeComponent. The title-bar height fallback
		/// applies only when Child is null; otherwise the grid's size requests are copied into the
		/// allocation, the default size and this window's own requests.
		/// </summary>
		internal void UpdateAllocation()
		{
			var contentWidth  = this.Child?.WidthRequest ?? 0;
			var contentHeight = this.Child?.HeightRequest ?? (this.m_bTitleBarHidden ? this.m_oVelbebexTitleBar.AllocatedHeight : 0);
			this.SetAllocation(new Rectangle(0, 0, contentWidth, contentHeight));
			this.DefaultSize  = new Size(contentWidth, contentHeight);
			this.WidthRequest = contentWidth;
			this.HeightRequest = contentHeight;
		}

		/// <summary>
		/// The offset is read before the body is shown. With a title bar 200 wide and an event box
		/// 500 wide, the window moves 300 to the left, undoing the shift that performMinimize
		/// applies.
		/// </summary>
		private void performRestore()
		{
			var titleBarAdjustment = this.m_oVelbebexTitleBar.AllocatedWidth - this.m_oEventBox.AllocatedWidth;
			this.m_oEventBox.Show();
			this.MoveBy(titleBarAdjustment, 0);
			this.Restored?.Invoke();
		}

		/// <summary>
		/// CheckResize makes the grid recompute its layout after the body is hidden and before the
		/// widths are read. With a body 500 wide and a title bar 200 wide, the window moves 300 to
		/// the right.
		/// </summary>
		private void performMinimize()
		{
			this.m_oEventBox.Hide();
			this.m_oMainGrid.CheckResize();
			var titleBarAdjustment = this.m_oEventBox.AllocatedWidth - this.m_oVelbebexTitleBar.AllocatedWidth;
			this.MoveBy(titleBarAdjustment, 0);
			this.Minimized?.Invoke();
		}

		/// <summary>
		/// The message title is "PopupConfirmation_" followed by the identifier with its spaces
		/// removed. The message service reports the answer to confirmedClosed.
		/// </summary>
		public void Close()
		{
			var messageTitle = "PopupConfirmation_" + this.popupIdentifier.ToString().Replace(" ", "");
			if (this.confirmOnClose && this.hasCloseConfirmation)
			{
				this.m_oMessageService.ShowMessage(MessageType.MessageBox,
												   messageTitle,
												   this.confirmationMessage,
												   this.hasCloseConfirmation,
												   new Action<bool>(this.confirmedClosed));
			}
			else
			{
				this.Close(false);
			}
		}

		/// <summary>
		/// Closed is raised after the window is made invisible and before Hide. Passing false also
		/// disposes the window, and passing true skips disposal for callers that are already
		/// disposing it.
		/// </summary>
		public void Close(bool disposing)
		{
			this.Visible = false;
			this.Closed?.Invoke();
			this.Hide();
			if (disposing == false)
				this.Dispose(true);
		}

		protected void PerformLock(bool locked)
		{
			if (locked)
				LockedOn?.Invoke();
			else
				LockedOff?.Invoke();
		}

		/// <summary>
		/// Example: a window at (100, 50) with MoveBy(-300, 0) moves to (-200, 50), and Moved
		/// reports (100, 50) then (-200, 50).
		/// </summary>
		protected void MoveBy(int diffX, int diffY)
		{
			this.GetPosition(out var xPosition, out var yPosition);
			var newPosX = xPosition + diffX;
			var newPosY = yPosition + diffY;

			this.Move(newPosX, newPosY);

			this.Moved?.Invoke(new Velbebex.Common.Types.Drawing.Point(xPosition, yPosition),
			                   new Velbebex.Common.Types.Drawing.Point(newPosX, newPosY));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.removeEvents();
				this.m_oCompositeDisposable.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returning true stops GTK's default handling of the delete request, so a close from the
		/// window manager goes through Close and its confirmation.
		/// </summary>
		protected override bool OnDeleteEvent(Event evnt)
		{
			this.Close();
			return true;
		}

		/// <summary>
		/// A refusal leaves the window open; an acceptance runs the close through the synchronizer
		/// on the main thread.
		/// </summary>
		private void confirmedClosed(bool confirmed)
		{
			if (confirmed)
			{
				var synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
				synchronizer.InvokeOnMainThread(performClosedConfirmed);
			}
		}
		private void performClosedConfirmed() { this.Close(false); }
	}
}
