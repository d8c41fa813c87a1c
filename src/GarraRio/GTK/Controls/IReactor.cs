using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace GarraRio.GTK.Controls
{
    /// <summary>
    /// Turns calculator key tokens into the text shown and the value written to a view model.
    /// Tokens: a digit, the decimal separator, "-" (change sign), "Bak" (backspace), "Mag" + an
    /// index into <see cref="Magnitudes"/>, or a prefix letter such as "k" or "m".
    /// </summary>
    public interface IReactor : IDisposable
    {
        /// <summary>Where the key tokens go.</summary>
        ISubject<string> Input { get; }

        /// <summary>The number as shown, without its prefix and unit.</summary>
        string Value { get; }

        /// <summary>The prefix-and-unit labels the value can be entered in, smallest first (e.g. "mV", "V", "kV").</summary>
        IList<string> Magnitudes { get; }

        /// <summary>Raised with the new <see cref="Value"/>.</summary>
        event Action<string> ValueChanged;

        /// <summary>Raised with the new prefix-and-unit label.</summary>
        event Action<string> UnitChanged;

        /// <summary>
        /// Shows the view model's value again; with <paramref name="replaceOnNextDigit"/> the next
        /// digit starts a new number.
        /// </summary>
        void Reset(bool replaceOnNextDigit);

        /// <summary>Writes the typed value to the view model when it is valid and in range.</summary>
        void CommitValue();
    }
}
