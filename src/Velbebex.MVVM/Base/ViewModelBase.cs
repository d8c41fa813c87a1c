using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    /// Base of every view model: property change notification, both as the INotifyPropertyChanged
    /// event and as the observable <see cref="WhenPropertyChanged"/> of property names.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        private readonly Subject<string> _propertyChanged = new Subject<string>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The name of every property that changes, as it changes.</summary>
        public IObservable<string> WhenPropertyChanged => _propertyChanged;

        public bool IsDisposed { get; private set; }

        private readonly Subject<IDisposable> _disposing = new Subject<IDisposable>();

        /// <summary>Gives this view model once, as its disposal begins.</summary>
        public IObservable<IDisposable> WhenDisposing => _disposing;

        /// <summary>Raises a change for every public property, so that bound views read their first values.</summary>
        public virtual void Invalidate()
        {
            foreach (var property in GetType().GetProperties())
            {
                if (property.GetIndexParameters().Length == 0)
                    RaisePropertyChanged(property.Name);
            }
        }

        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (IsDisposed) return;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            _propertyChanged.OnNext(propertyName);
        }

        protected void RaisePropertiesChanged(params string[] propertyNames)
        {
            foreach (var name in propertyNames) RaisePropertyChanged(name);
        }

        /// <summary>Sets the field and raises the change when the value differs. Returns whether it changed.</summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        private readonly Subject<string> _errorsChanged = new Subject<string>();

        /// <summary>The name of each property whose validation errors change (see <see cref="SetErrors"/>).</summary>
        public IObservable<string> WhenErrorsChanged => _errorsChanged;

        /// <summary>True while any property has an error.</summary>
        public bool HasErrors => _errors.Count > 0;

        /// <summary>The error texts of a property; empty when it has none.</summary>
        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            return propertyName != null && _errors.TryGetValue(propertyName, out var list) ? list.ToArray() : new string[0];
        }

        /// <summary>Replaces the errors of a property (none clears them) and raises <see cref="WhenErrorsChanged"/>.</summary>
        public void SetErrors(string propertyName, IEnumerable<string> errors)
        {
            var list = errors == null ? new List<string>() : new List<string>(errors);
            if (list.Count == 0) _errors.Remove(propertyName);
            else _errors[propertyName] = list;
            if (!IsDisposed) _errorsChanged.OnNext(propertyName);
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            _disposing.OnNext(this);
            _disposing.OnCompleted();
            Dispose(true);
            IsDisposed = true;
            _propertyChanged.OnCompleted();
            _propertyChanged.Dispose();
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
