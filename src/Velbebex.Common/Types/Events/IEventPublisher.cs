using System;

namespace Velbebex.Common.Types.Events
{
    /// <summary>An event aggregator: publishers and subscribers meet through the event's type.</summary>
    public interface IEventPublisher
    {
        /// <summary>The stream of published events of type <typeparamref name="TEvent"/>.</summary>
        IObservable<TEvent> GetEvent<TEvent>();

        /// <summary>Sends the event to every subscriber of its type, on the calling thread.</summary>
        void Publish<TEvent>(TEvent sampleEvent);
    }
}
