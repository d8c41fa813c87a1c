using Gtk;
using GarraRioViews;

namespace GarraRio.GTK.DialogService
{
    /// <summary>
    /// Base for offscreen dialogs that run modally through Run and tear themselves down after a
    /// GLib unhandled exception.
    /// </summary>
    public abstract class OffscreenWindowView : OffscreenWindow, IDialogRunner
    {
        public abstract int Run();

        /// <summary>
        /// Base constructor that subscribes to GLib.ExceptionManager.UnhandledException to ensure that this
        /// CoreView instance does not lock the app in a weird state when there are glib/gtk exceptions.  
        /// </summary>
        internal OffscreenWindowView()
        {            
            // The handler holds a reference to this view until Dispose removes it.
            GLib.ExceptionManager.UnhandledException += HandleGlibUnhandledException;
        }
        
        /// <summary>
        /// This method is called when there are gtk/glib exceptions.  If we don't dispose this CoreView,
        /// the app can lock up even when the exception is caught since gtk's main loop can crash, leaving
        /// the app in an unpleasant state.  This method will get called and ensure that this CoreView instance
        /// is destroyed. 
        /// </summary>
        /// <param name="args">Contians inner exception details</param>
        private void HandleGlibUnhandledException(GLib.UnhandledExceptionArgs args)
        {
            // The gtk main loop may have crashed, so forcefully call Dispose to ensure we get out of the strange
            // state we're in.
            Dispose(true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing here stops the static event from keeping a disposed view alive or
                // disposing it again.
                GLib.ExceptionManager.UnhandledException -= HandleGlibUnhandledException;
            }
            base.Dispose(disposing);
        }
    }
}
