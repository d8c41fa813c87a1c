/*
 * Shows a fullscreen overlay bar with a localized prompt around an F11 key preview and a close
 * button that asks the fullscreen mode service to leave fullscreen. A two-second GLib timeout
 * hides the bar. The constructor starts that timeout; the pointer leaving the bar or a call to
 * EvaluateToBeginTimeout starts it again, subject to an optional predicate. Pointer entry or
 * ShowOverlay cancels any pending timeout and shows the bar. The timerPink and timerRunning fields
 * together keep at most one timeout scheduled at a time.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gdk;
using GLib;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;
using Velbebex.Services.Viewports;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Application = Gtk.Application;
using DateTime = System.DateTime;
using EventBox = Gtk.EventBox;
using Grid = Gtk.Grid;
using Image = Gtk.Image;
using Key = Gdk.Key;
using Label = Gtk.Label;
using Window = Gtk.Window;

namespace GarraRio.GTK.Controls
{
    public class ExitFullScreenControl : EventBox
    {
        /// <summary>
        /// CSS handed to ThemeCssProvider in SetTheme, which applies overlay_content to this
        /// control, overlay_background to box and button_transparent_background to imageButton.
        /// </summary>
        const string resourceString =
@"
@define-color overlay_bg {{DialogBorderColor}};
@define-color overlay_fg_normal {{ButtonNormalForegroundColor}};

.overlay_background {
  background: @overlay_bg;
  opacity: 0.5;
}
.overlay_content {
  color: @overlay_fg_normal;
  font-size: 20px;
  opacity: 1.0;
}
.button_transparent_background {
  background-color: transparent;
}
";

        /// <summary>
        /// Resolved once at construction from the default IoC instance and used only by the close
        /// button handler.
        /// </summary>
        private readonly IFullscreenModeService fullscreenModeService
            = VelbebexIoC.Default.Resolve<IFullscreenModeService>(VelbebexIoC.DefaultInstanceName);

        /// <summary>
        /// When null, EvaluateToBeginTimeout starts the hide timer unconditionally; otherwise the
        /// timer starts only when this returns true.
        /// </summary>
        public Func<bool> BeginTimeoutToHidePredicate { get; set; }

        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private ThemedImageButton imageButton;
        /// <summary>
        /// Set on pointer entry and cleared on leave, so a leave with no matching enter does not
        /// restart the timer and EvaluateToBeginTimeout does nothing while the pointer is over the
        /// bar.
        /// </summary>
        private bool mouseEntered = false;
        /// <summary>
        /// Source id from Timeout.Add; it is meaningful only while timerRunning is true.
        /// </summary>
        private uint timerPink;
        private bool timerRunning = false;
        private Box box;
        private HBox hBox;
        private Label label1, label2;
        private Widget keyBinding;

        /// <summary>
        /// Initialise must run first because SetTheme, LocalizeWidgets and ConnectHandlers use the
        /// widgets it creates; ConnectHandlers also starts the timer, so a new bar hides itself
        /// after two seconds unless the pointer enters it.
        /// </summary>
        public ExitFullScreenControl()
        {
            Initialise();
            SetTheme();
            LocalizeWidgets();
            ConnectHandlers();
        }

        /// <summary>
        /// Stops the timer before hiding so timerRunning becomes false and a later StartTimer
        /// schedules a fresh timeout.
        /// </summary>
        private bool OnTimerFirePink()
        {
            StopTimer();
            base.Hide();
            return true;
        }

        private void StartTimer()
        {
            // Without this guard a second timeout would overwrite timerPink, and the first could
            // then never be removed.
            if (!timerRunning)
            {
                timerPink = Timeout.Add(2000, OnTimerFirePink);
            }

            timerRunning = true;
        }

        private void StopTimer()
        {
            // Timeout.Remove is called only while an id from Timeout.Add is held.
            if (timerRunning)
            {
                Timeout.Remove(timerPink);
            }

            timerRunning = false;
        }

        /// <summary>
        /// Cancels a pending hide so the bar stays visible until the next leave or
        /// EvaluateToBeginTimeout call starts the timer again.
        /// </summary>
        public void ShowOverlay()
        {
            StopTimer();
            base.Show();
        }

        private void ConnectHandlers()
        {
            imageButton.Clicked += OnImageButtonClicked;
            StartTimer();
        }

        private void DisconnectHandlers()
        {
            imageButton.Clicked -= OnImageButtonClicked;
            StopTimer();
        }

        private void Initialise()
        {
            label1 = new Label
            {
                Halign = Align.Start,
                Valign = Align.Center,
                MarginLeft = 25,
            };

            // The key preview sits between label1 and label2, so the row reads as the "Press"
            // text, then F11, then the suffix text.
            keyBinding = new KeyBindingPreviewControl("F11")
            {
                MarginLeft = 12,
                MarginRight = 12,
                Halign = Align.Start,
                Valign = Align.Center,
            };

            label2 = new Label
            {
                Halign = Align.Start,
                Valign = Align.Center,
            };

            imageButton = new ThemedImageButton("IconsImages.Mismatch_DeviceMismatchCross_alpha_216x216", false, 50, 50, Align.Center, Align.End)
            {
                MarginRight = 10,
                MarginTop = 10,
                MarginBottom = 10,
                CanFocus = false,
            };
            imageButton.ContentGrid.Margin = 5;

            box = new Box(Orientation.Horizontal, 0)
            {
                Halign = Align.Fill,
                Valign = Align.Fill,
            };

            hBox = new HBox(false, 0)
            {
                Halign = Align.Fill,
                Valign = Align.Fill,
                Hexpand = true,
                Vexpand = true,
            };

            hBox.PackStart(label1, false, false, 0);
            hBox.PackStart(keyBinding, false, false, 0);
            hBox.PackStart(label2, false, false, 0);
            // PackEnd places the close button at the right edge, away from the prompt packed from
            // the start.
            hBox.PackEnd(imageButton, false, false, 0);

            Grid grid = new Grid
            {
                Halign = Align.Fill,
                Valign = Align.Fill,
                Hexpand = true,
                Vexpand = true,
            };

            // Both hBox and box occupy cell (0,0), so box covers the same area as the prompt row.
            grid.Attach(hBox, left: 0, top: 0, width: 1, height: 1);
            grid.Attach(box, left: 0, top: 0, width: 1, height: 1);

            HeightRequest = 70;

            Add(grid);
        }
        
        private void OnImageButtonClicked(object sender, EventArgs e)
        {
            fullscreenModeService.ExitFullscreen();
        }

        private void SetTheme()
        {
            using (ThemeCssProvider helper = new ThemeCssProvider(resourceString))
            {
                helper.ThemeWidget(this, "overlay_content");
                helper.ThemeWidget(box, "overlay_background");
                helper.ThemeWidget(imageButton, "button_transparent_background");
            }
        }

        private void LocalizeWidgets()
        {
            // The returned subscriptions are kept in disposables until Dispose releases them.
            disposables.Add(label1.Localize("CommonTerms.Press"));
            disposables.Add(label2.Localize("Viewports.ToExitFullScreenPromptSuffix"));
        }

        /// <summary>
        /// Does nothing while the pointer is over the bar, which keeps the bar visible until the
        /// pointer leaves.
        /// </summary>
        public void EvaluateToBeginTimeout()
        {
            if (mouseEntered == false)
            {
                if ((BeginTimeoutToHidePredicate == null) || BeginTimeoutToHidePredicate()) {
                    StartTimer();
                }
            }
        }

        protected override bool OnEnterNotifyEvent(EventCrossing e)
        {
            mouseEntered = true;
            ShowOverlay();
            return base.OnEnterNotifyEvent(e);
        }

        protected override bool OnLeaveNotifyEvent(EventCrossing e)
        {
            if (mouseEntered == true)
            {
                mouseEntered = false;
                EvaluateToBeginTimeout();
            }
            return base.OnLeaveNotifyEvent(e);
        }

        /// <summary>
        /// DisconnectHandlers runs whether or not disposing is true, so the click handler and any
        /// pending timeout are always removed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DisconnectHandlers();
            if (disposing)
            {
                this.disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
