using System;
using System.Reactive.Subjects;
using Velbebex.Interfaces.Reactive.Options;

namespace Velbebex.Helpers.Reactive.Options
{
    /// <summary>
    /// A value that can be read, set and watched. With distinctOnly, setting the value it already
    /// has tells no one.
    /// </summary>
    public class ValueOption<T> : IValueOption<T>
    {
        private readonly BehaviorSubject<T> _subject;
        private readonly bool _distinctOnly;

        public ValueOption(T initialValue, bool distinctOnly = true)
        {
            _subject = new BehaviorSubject<T>(initialValue);
            _distinctOnly = distinctOnly;
        }

        public T CurrentValue
        {
            get => _subject.Value;
            set
            {
                if (_distinctOnly && Equals(_subject.Value, value)) return;
                _subject.OnNext(value);
            }
        }

        public IObservable<T> Values => _subject;
    }
}
