using System;

namespace Velbebex.Common.Interfaces
{
    /// <summary>A sound that can be played and stopped.</summary>
    public interface ISound : IDisposable
    {
        void Play();

        void Stop();

        /// <summary>Raised when playing ends by itself.</summary>
        event Action PlaybackCompleted;
    }
}
