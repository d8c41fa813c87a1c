/*
 * Lets the user pick the file an export-decoder callback writes to, and shows the stored path.
 * SelectFile calls the replaceable ChooseFile delegate with the current path and stores only a
 * non-blank answer, so cancelling keeps the old location. Every change to the callback, from here
 * or from elsewhere, makes the view model invalidate itself so FileLocation is read again. Dispose
 * removes that subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.ExportDecoder
{
    /// <summary>
    /// Where the export callback writes the decoded data; the button asks for the file.
    /// </summary>
    public class ExportDecoderCallbackLocationViewModel : ViewModelBase
    {
        private readonly ExportDecoderCallback _callback;

        public ExportDecoderCallbackLocationViewModel(ExportDecoderCallback callback)
        {
            _callback = callback ?? throw new ArgumentNullException(nameof(callback));
            _callback.PropertyChanged += OnCallbackChanged;
            SelectFile = new RelayCommand(() =>
            {
                // ChooseFile may be set to null, in which case the null-conditional call yields
                // null and the command does nothing.
                string path = ChooseFile?.Invoke(_callback.Location);
                // A blank or whitespace-only result counts as a cancel, so a location can't be
                // cleared through this command.
                if (!string.IsNullOrWhiteSpace(path))
                {
                    _callback.Location = path;
                }
            });
        }

        public ICommand SelectFile { get; }

        /// <summary>Asks for the file (gets the current path); null or empty cancels.</summary>
        public Func<string, string> ChooseFile { get; set; } = ActionFileChooser.ChooseExport;

        /// <summary>The chosen path, or null.</summary>
        public string FileLocation => _callback.Location;

        /// <summary>
        /// Reacts to every property change of the callback, not just Location, and does nothing
        /// after disposal.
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
