/*
 * Edits the path of the program that a run-external callback starts. The text reads and writes the
 * callback's AppLocation directly, with null shown as empty. A change on the callback from any
 * source invalidates the view model, and Dispose removes that handler.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.RunExternal
{
    /// <summary>
    /// The program the run-external callback starts.
    /// </summary>
    public class RunExternalCallbackLocationViewModel : ViewModelBase
    {
        private readonly RunExternalCallback _callback;

        public RunExternalCallbackLocationViewModel(RunExternalCallback callback)
        {
            _callback = callback ?? throw new ArgumentNullException(nameof(callback));
            _callback.PropertyChanged += OnCallbackChanged;
        }

        public string AppLocation
        {
            // Null reads as an empty string so the view can bind safely.
            get => _callback.AppLocation ?? string.Empty;
            // Written through without any check, so the path isn't checked for existence here.
            set => _callback.AppLocation = value;
        }

        /// <summary>
        /// Fires on every callback property change and is ignored once the view model is disposed.
        /// </summary>
        private void OnCallbackChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                Invalidate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _callback.PropertyChanged -= OnCallbackChanged;
            }
            base.Dispose(disposing);
        }
    }
}
