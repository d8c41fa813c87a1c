using Gdk;
using Gtk;
using Key = Gdk.Key;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering;
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace GarraRio.GTK.Controls
{
    public class EngineeringEntry<TViewModel> : EngineeringText<TViewModel> where TViewModel : ViewModelBase
    {
        /// <summary>
        /// This is true from the first ordinary key release until Return, Escape or the timeout
        /// ends the edit.
        /// </summary>
        private bool _isEditing;

        public EngineeringEntry(TViewModel vm,
            Expression<Func<TViewModel, EngineeringNumber>> valueExpression, int numDigits = 3)
            : this(vm, valueExpression, null, numDigits)
        {
        }

        /// <summary>
        /// This is the deadline after which a pending edit is applied automatically. Each key
        /// pushes it one second later.
        /// </summary>
        private DateTime _quitEdit = DateTime.Now;

        readonly CompositeDisposable _disposable = new CompositeDisposable();

        public EngineeringEntry(TViewModel vm,
            Expression<Func<TViewModel, EngineeringNumber>> valueExpression,
            Func<string, string> convertUp, int numDigits = 3)
            : base(vm, valueExpression, convertUp, numDigits)
        {
            // The timeout is polled every 100 ms on the main scheduler, so an edit is applied
            // between 1.0 and about 1.1 seconds after the last key.
            _disposable.Add(Observable.Interval(TimeSpan.FromMilliseconds(100)).ObserveOn(Synchronizer.MainScheduler).Subscribe(CheckEditTimeout));

            KeyReleaseEvent += HandleKeyReleaseEvent;
            IsEditable = true;
        }

        /// <summary>
        /// Event handler for key release events
        /// </summary>
        /// <param name="sender">The sender as per Gtk</param>
        /// <param name="e">The Gtk key release event args</param>
        void HandleKeyReleaseEvent(object sender, KeyReleaseEventArgs e)
        {
            switch (e.Event.Key)
            {
                case Key.Return:
                    _isEditing = false;
                    ApplyValue();
                    break;

                case Key.Escape:
                    _isEditing = false;
                    UpdateFromViewModel();
                    break;

                // Any other key, including navigation keys, starts an edit or extends the current
                // one.
                default:
                    _isEditing = true;
                    _quitEdit = DateTime.Now.AddSeconds(1d);
                    break;
            }
        }

        /// <summary>
        /// Apply the current text as a new value
        /// </summary>
        void ApplyValue()
        {
            var xEng = ValueInfo.GetValue(ViewModel) as EngineeringNumber;
            // A null value has no unit to parse against, so typed text is left as it is.
            if (xEng == null) return;

            // When applying the value, if it's invalid, simply pull
            // back the most up to date value.
            Synchronizer.InvokeOnMainThread(() =>
            {
                
                EngineeringNumber e;
                // The text is parsed in the unit of the current value, so a bare number takes that
                // unit.
                if (EngineeringParser.TryParseString(Text,xEng.Unit,out e))
                {
                    ValueInfo.SetValue(ViewModel, e);
                }
                else
                {
                    // Invalid input is replaced by the formatted current value, and the view model
                    // is not changed.
                    Text = ConvertUp(Localizer.GetString(xEng.ToResourceString(NumDigits, false)));
                }
            });
        }
        /// <summary>
        /// Check whether we need to apply the value after an edit timeout
        /// </summary>
        /// <param name="tick">(ignored)</param>
        private void CheckEditTimeout(long tick)
        {
            // Nothing happens until one second has passed since the last key.
            if (!_isEditing || _quitEdit > DateTime.Now) return;

            // The edit has timed out, apply the typed value
            _isEditing = false;
            ApplyValue();
        }

        /// <summary>
        /// Dispose of the EngineeringEntry and associated UI elements
        /// </summary>
        /// <param name="disposing">Whether to dispose of managed resources</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing this stops the polling timer before the key handler is removed.
                _disposable.Dispose();
                KeyReleaseEvent -= HandleKeyReleaseEvent;
            }
            base.Dispose(disposing);
        }
    }
}
