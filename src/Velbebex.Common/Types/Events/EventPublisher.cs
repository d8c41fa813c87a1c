using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Velbebex.Common.Types.Events
{
    /// <summary>
    /// The <see cref="IEventPublisher"/>: one subject per event type. Subscribers hear events on the
    /// publishing thread; an event published through a base type reaches the subscribers of its
    /// run-time type too.
    /// </summary>
    public class EventPublisher : IEventPublisher
    {
        private readonly object _sync = new object();
        private readonly Dictionary<Type, Channel> _channels = new Dictionary<Type, Channel>();

        public IObservable<TEvent> GetEvent<TEvent>() => GetChannel(typeof(TEvent)).Subject.OfType<TEvent>();

        public void Publish<TEvent>(TEvent sampleEvent)
        {
            GetChannel(typeof(TEvent)).Subject.OnNext(sampleEvent);
            var runtimeType = sampleEvent?.GetType();
            if (runtimeType != null && runtimeType != typeof(TEvent))
            {
                Channel channel;
                lock (_sync) _channels.TryGetValue(runtimeType, out channel);
                channel?.Subject.OnNext(sampleEvent);
            }
        }

        private Channel GetChannel(Type type)
        {
            lock (_sync)
            {
                if (!_channels.TryGetValue(type, out var channel))
                {
                    channel = new Channel();
                    _channels[type] = channel;
                }
                return channel;
            }
        }

        private sealed class Channel
        {
            public ISubject<object> Subject { get; } = System.Reactive.Subjects.Subject.Synchronize(new Subject<object>());
        }
    }
}
