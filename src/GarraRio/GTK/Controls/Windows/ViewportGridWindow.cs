/*
 * A resizable top-level window, titled after the main view, that puts a lightbox filter box and a
 * content event box in the same grid cell, with an optional exit-full-screen overlay at the top.
 * Lightbox opening and closing events, observed on the main scheduler, show and hide the filter.
 * Key releases go to the keyboard service unless a text widget has focus. With the overlay,
 * pointer movement into and out of a strip 15 pixels high at the top shows the overlay and starts
 * its hide timeout. Dispose releases the subscriptions, the widgets and the theme provider through
 * a composite disposable.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gdk;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.EventPublishers;
using Velbebex.MVVM.Interfaces;
using Velbebex.Common.Types.Events;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Extensions;
using GarraRioViews;
using Point = Velbebex.Common.Types.Drawing.Point;
using Window = Gtk.Window;
using WindowType = Gtk.WindowType;

namespace GarraRio.GTK.Controls.Windows
{
#pragma warning disable CS0618 // Type or member is obsolete
	public class ViewportGridWindow : Gtk.Window
#pragma warning restore CS0618 // Type or member is obsolete
	{
		private const string           MINIMUM_CSS_STYLE     = """

			.window {
			  box-shadow: none;
			  text-shadow: none;
			  background-image: none;
			  background-color: {{MainWindowBackgroundColor}};
			  padding: 0px;
			}

			.lightbox_filter {
			  background-image: none;
			  background-color: {{LightBoxFilterColor}};
			}

			""";

		private readonly IKeyboardService      m_oKeyboardService = VelbebexIoC.Default.Resolve<IKeyboardService>(VelbebexIoC.DefaultInstanceName);
		private readonly Window                m_oOwningWindow    = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName).MainView as Window;
		private readonly CompositeDisposable   m_oCompositeDisposable = new CompositeDisposable();
		private readonly IEventPublisher       m_oEventPublisher = VelbebexIoC.Default.Resolve<IEventPublisher>(VelbebexIoC.DefaultInstanceName);
		private readonly ISynchronizer m_oSynchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
		private readonly bool       m_bHasCloseFullScreenOverlay;
		private          Grid       m_oMainGrid;
		private          EventBox   m_oLightBoxEventBox;
		private          EventBox   m_oEventBox;
		private          ExitFullScreenControl   m_oExitFullScreenControl;
		private          IDisposable            m_oLightboxOpeningDisposable;
		private          IDisposable m_oLightboxClosingDisposable;
		private bool m_bPointerOverInvocationArea = false;

		/// <summary>
		/// Unlike the other constructors, this one doesn't call initialize, so the grid, the event
		/// boxes and the lightbox subscriptions aren't created.
		/// </summary>
		public ViewportGridWindow(IntPtr          raw) : base(raw) { }
		public ViewportGridWindow(WindowType type) : base(type) { this.initialize(); }
		public ViewportGridWindow(string     title) : base(title) { this.initialize(); }
		public ViewportGridWindow(bool hasCloseFullscreenOverlay = false) : base(WindowType.Toplevel)
		{
			// Must be set before initialize, because initializeComponent decides from it whether
			// to build the overlay; the other constructors leave it false.
			this.m_bHasCloseFullScreenOverlay = hasCloseFullscreenOverlay;
			this.initialize();
		}

		private void initialize()
		{
			this.initializeComponent();
			// ObserveOn moves the Show and Hide calls onto the main scheduler, whatever thread
			// publishes the event.
			this.m_oLightboxOpeningDisposable = this.m_oEventPublisher.GetEvent<LightboxOpeningEvent>().ObserveOn(this.m_oSynchronizer.MainScheduler).Subscribe(this.PerformOnLightBoxOpened);
			this.m_oLightboxClosingDisposable = this.m_oEventPublisher.GetEvent<LightboxClosingEvent>().ObserveOn(this.m_oSynchronizer.MainScheduler).Subscribe(this.PerformOnLightBoxClosed);
			this.m_oCompositeDisposable.Add(this.m_oLightboxClosingDisposable);
			this.m_oCompositeDisposable.Add(this.m_oLightboxOpeningDisposable);
		}

		public void Add(Widget widget) { this.m_oEventBox.Add(widget); }
		public void Remove(Widget widget) { this.m_oEventBox.Remove(widget); }

		private void initializeComponent()
		{
			this.ResizeMode             = ResizeMode.Parent;
			this.Title                  = this.m_oOwningWindow.Title;
			this.Resizable              = true;
			this.m_oMainGrid = new Grid
			                 {
				                 Margin         = 0,
				                 ResizeMode     = ResizeMode.Parent
			                 };

			// The overlay is 470 wide, centered, 15 pixels from the top, and asks
			// closeFullScreenOverlayBeginHideTimeoutPredicate before it starts its hide timeout.
			if (this.m_bHasCloseFullScreenOverlay)
			{
				this.m_oExitFullScreenControl = new ExitFullScreenControl
				                                {
					                                Halign                      = Align.Center,
					                                WidthRequest               = 470,
					                                Valign                      = Align.Start,
					                                MarginTop                   = 15,
					                                BeginTimeoutToHidePredicate = closeFullScreenOverlayBeginHideTimeoutPredicate
				                                };
				this.m_oMainGrid.Attach(this.m_oExitFullScreenControl, 0, 0, 1, 1);
			}
			this.m_oEventBox = new EventBox();
			// NoShowAll keeps the filter hidden when the window is shown, until a lightbox opening
			// event shows it directly.
			this.m_oLightBoxEventBox = new EventBox
								 {
									 Name        = "LightBoxFilter",
									 NoShowAll   = true
								 };
			// The overlay, the filter and the content are all attached at cell (0, 0), so they
			// overlap instead of forming rows.
			this.m_oMainGrid.Attach(this.m_oLightBoxEventBox, 0, 0, 1, 1);
			this.m_oMainGrid.Attach(this.m_oEventBox, 0, 0, 1, 1);
			base.Add(this.m_oMainGrid);
			this.m_oCompositeDisposable.Add(this.m_oMainGrid);
			this.m_oCompositeDisposable.Add(this.m_oEventBox);
			this.m_oCompositeDisposable.Add(this.m_oLightBoxEventBox);
			this.setupStyles();
		}

		private void setupStyles()
		{
			var themeStyleWriter = new ThemeCssProvider(MINIMUM_CSS_STYLE);
			// The "window" and "lightbox_filter" classes are the two selectors in
			// MINIMUM_CSS_STYLE.
			themeStyleWriter.ThemeWidget(this, "window");
			themeStyleWriter.ThemeWidget(m_oLightBoxEventBox, "lightbox_filter");
			this.m_oCompositeDisposable.Add(themeStyleWriter);
		}

		/// <summary>
		/// When an Entry or TextView has focus, the release is passed to OnKeyPressEvent and
		/// counted as handled, and the keyboard service is not asked. In every other case the
		/// keyboard service's result decides whether the key counts as handled.
		/// </summary>
		protected override bool OnKeyReleaseEvent(EventKey evnt)
		{
			var handled   = false;
			if(this.Focus != null)
			{
				if(this.Focus is Entry || this.Focus is TextView)
				{
					handled = true;
					this.OnKeyPressEvent(evnt);
				}
			}
			if (!handled)
			{
				var keyCombo = KeyExtractor.GetKeyCombination(evnt);
				handled      = m_oKeyboardService.HandleKeySequence(keyCombo);
			}

			return handled;
		}

		/// <summary>
		/// The allocation, the default size and the size requests are all set to the same width and
		/// height.
		/// </summary>
		public void SetMinimumSize(int width, int height)
		{
			this.SetAllocation(new Rectangle(0, 0, width, height));
			this.DefaultSize  = new Size(width, height);
			this.WidthRequest = width;
			this.HeightRequest = height;
		}

		private void PerformOnLightBoxOpened(LightboxOpeningEvent _)
		{
			this.m_oLightBoxEventBox.Show();
		}
		private void PerformOnLightBoxClosed(LightboxClosingEvent _)
		{
			this.m_oLightBoxEventBox.Hide();
		}

		/// <summary>
		/// Only changes across the y ≤ 15 boundary act. For example, y going from 40 to 10 shows
		/// the overlay, 10 to 12 does nothing, and 12 to 30 asks the overlay to evaluate its
		/// timeout. The base handler runs in every case.
		/// </summary>
		protected override bool OnMotionNotifyEvent(EventMotion evnt)
		{
			if (!this.m_bHasCloseFullScreenOverlay) return base.OnMotionNotifyEvent(evnt);

			var previousPointerOver = this.m_bPointerOverInvocationArea;
			this.m_bPointerOverInvocationArea = evnt.Y <= 15;
			if (!previousPointerOver && this.m_bPointerOverInvocationArea)
			{
				this.m_oExitFullScreenControl.ShowOverlay();
			}

			if (previousPointerOver && !this.m_bPointerOverInvocationArea)
			{
				this.m_oExitFullScreenControl.EvaluateToBeginTimeout();
			}
			return base.OnMotionNotifyEvent(evnt);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.m_oCompositeDisposable.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The overlay may begin its hide timeout only while the pointer is outside the top strip.
		/// </summary>
		private bool closeFullScreenOverlayBeginHideTimeoutPredicate()
		{
			return !this.m_bPointerOverInvocationArea;
		}

	}
}
