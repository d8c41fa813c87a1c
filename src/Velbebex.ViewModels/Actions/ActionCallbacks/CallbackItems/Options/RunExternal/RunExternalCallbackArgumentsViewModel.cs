/*
 * Edits the argument string that a run-external callback passes to the program it starts. The
 * property reads from and writes to the callback directly, with no copy kept here. Any change to
 * the callback invalidates this view model, so text changed elsewhere shows up too.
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
    /// The arguments the run-external callback passes ("%file%": the last saved file, "%source%": the event source).
    /// </summary>
    public class RunExternalCallbackArgumentsViewModel : ViewModelBase
    {
        private readonly RunExternalCallback _callback;

        public RunExternalCallbackArgumentsViewModel(RunExternalCallback callback)
        {
            _callback = callback ?? throw new ArgumentNullException(nameof(callback));
            _callback.PropertyChanged += OnCallbackChanged;
        }

        public string Arguments
        {
            // A null argument string is shown as empty text, so the view never binds to null.
            get => _callback.Arguments ?? string.Empty;
            // The value is stored as given, with nothing trimmed or checked; an empty or null
            // string means no arguments.
            set => _callback.Arguments = value;
        }

        /// <summary>
        /// Reacts to any property of the callback and stays silent after disposal.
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
