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

        public void Dispose()
        {
            if (IsDisposed) return;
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
