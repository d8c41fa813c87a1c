/*
 * Offers a Wake event that this class never raises, and a Dispose that does nothing.
 */
using Velbebex.Interfaces;
using System;

namespace GarraRioViews
{
    internal sealed class SleepNotifier : ISleepNotifier, IDisposable
    {
        public event Action<bool> Wake;

        public void Dispose()
        {
        }
    }
}
