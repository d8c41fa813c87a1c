using System;

namespace Velbebex.Interfaces
{
    /// <summary>Tells when the computer goes to sleep (false) or wakes up (true).</summary>
    public interface ISleepNotifier
    {
        event Action<bool> Wake;
    }
}
