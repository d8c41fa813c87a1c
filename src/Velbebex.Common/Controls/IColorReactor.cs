using System;
using System.Reactive.Subjects;
using Velbebex.Common.Types.Drawing;

namespace Velbebex.Common.Controls
{
    /// <summary>Takes the colours a colour chooser picks and writes them to its view model.</summary>
    public interface IColorReactor : IDisposable
    {
        ISubject<Color> Input { get; }

        /// <summary>Drops any colour input not yet written to the view model.</summary>
        void Reset();
    }
}
