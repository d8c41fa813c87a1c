using System;

namespace Velbebex.Interfaces.Reactive.Options
{
    /// <summary>A value that can be read, set and watched.</summary>
    public interface IValueOption<T>
    {
        T CurrentValue { get; set; }

        /// <summary>Gives the current value on subscription and every later change.</summary>
        IObservable<T> Values { get; }
    }
}
