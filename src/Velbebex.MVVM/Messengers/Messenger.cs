using System;
using Velbebex.MVVM.IoC;
using Velbebex.Common.Types.Events;
using Velbebex.MVVM.ViewLocation;

namespace Velbebex.MVVM.Messengers
{
    /// <summary>Sends and receives messages through the application's <see cref="IEventPublisher"/>.</summary>
    public static class Messenger
    {
        /// <summary>Publishes a message to every receiver of its type.</summary>
        public static void Send<TMessage>(TMessage message) => VelbebexIoC.Default.Resolve<IEventPublisher>().Publish(message);

        /// <summary>The messages of a type.</summary>
        public static IObservable<TMessage> Receive<TMessage>() => VelbebexIoC.Default.Resolve<IEventPublisher>().GetEvent<TMessage>();
    }
}
