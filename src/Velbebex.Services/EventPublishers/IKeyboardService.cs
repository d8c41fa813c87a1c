using System;

namespace Velbebex.Services.EventPublishers
{
    /// <summary>
    /// Keyboard shortcuts. The main window passes each key combination (e.g. "Ctrl+S") to
    /// <see cref="HandleKeySequence"/>; the action registered for it runs.
    /// </summary>
    public interface IKeyboardService
    {
        /// <summary>Runs the shortcut of the sequence; false when none is registered.</summary>
        bool HandleKeySequence(string keySequence);

        /// <summary>Registers a shortcut until the result is disposed; a later registration of the same sequence wins.</summary>
        IDisposable RegisterShortcut(string keySequence, Action action);

        /// <summary>Every handled or unhandled sequence, as it arrives.</summary>
        IObservable<string> KeySequences { get; }
    }
}
