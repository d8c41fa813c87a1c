using Gtk;
using Velbebex.Services;
using System;

namespace GarraRio.GTK.Controls
{
    /// <summary>
    /// Toolbar control that provides buttons to intentionally crash the application
    /// for testing unhandled exception handling.
    /// </summary>
    public class CrashGeneratorControl : HBox
    {
        private readonly MoreToolsWidget _crashMainButton;
        private readonly MoreToolsWidget _crashBackgroundButton;

        /// <summary>
        /// Initializes a new instance of the CrashGeneratorControl.
        /// </summary>
        public CrashGeneratorControl()
            : base()
        {
            // Both buttons share the same beta icon and a 54x22 size, so only the label and image
            // resource keys tell them apart.
            _crashMainButton = new MoreToolsWidget(
                "Toolbars.CrashMainThread.Label",
                "Toolbars.CrashMainThread.Image",
                "IconsImages.BetaIcon_216x88",
                54,
                22
            );
            PackStart(_crashMainButton, false, false, 0);

            _crashBackgroundButton = new MoreToolsWidget(
                "Toolbars.CrashBackgroundThread.Label",
                "Toolbars.CrashBackgroundThread.Image",
                "IconsImages.BetaIcon_216x88",
                54,
                22
            );
            PackStart(_crashBackgroundButton, false, false, 0);

            // Handlers are attached only after both buttons are packed, so no click can arrive
            // before both exist.
            _crashMainButton.ButtonClick += HandleCrashMainClick;
            _crashBackgroundButton.ButtonClick += HandleCrashBackgroundClick;
        }

        /// <summary>
        /// Throws an exception on the main thread
        /// </summary>
        private void HandleCrashMainClick(object sender, EventArgs e)
        {
            // This is meant to throw on the GTK main thread and reach the global unhandled
            // exception path.
            DebugExceptionThrower.ThrowOnMain();
        }

        /// <summary>
        /// Throws an exception on a background thread
        /// </summary>
        private void HandleCrashBackgroundClick(object sender, EventArgs e)
        {
            // This throws on a background thread instead, which goes through a different unhandled
            // exception path from the main-thread case.
            DebugExceptionThrower.ThrowOnBackground();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _crashMainButton.ButtonPressEvent -= HandleCrashMainClick;
                _crashBackgroundButton.ButtonPressEvent -= HandleCrashBackgroundClick;
            }
            base.Dispose(disposing);
        }
    }
}
