/*
 * Binds a GTK button to a command so that holding the button drives a RepeatInputService. Pressed
 * starts the service with no keyboard modifiers, and Released stops it. The button's sensitivity
 * follows the command's CanExecute: it is set once at bind time and again on every
 * CanExecuteChanged. The returned disposable releases the service and all three subscriptions
 * together, and a null command yields null with no binding made.
 */
namespace GarraRio.GTK.Helpers
{
    using System;
    using Gtk;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Windows.Input;
    using GarraRioViews;
    using Velbebex.Common.Types.Keyboard;
    using Velbebex.Services.RepeatInput;

    public static class RepeatInputHelper
    {
        public static IDisposable CreateBinding(Button button, ICommand command)
        {
            if (command == null)
                return null;

            var repeatInputService = new RepeatInputService(command);

            var buttonPressedSubscription = Observable.FromEventPattern
                (v => button.Pressed += v, v => button.Pressed -= v)
                .Subscribe(v => repeatInputService?.Start(KeyboardModifiers.None));

            var buttonReleasedSubscription = Observable.FromEventPattern
                (v => button.Released += v, v => button.Released -= v)
                .Subscribe(v => repeatInputService?.Stop());

            var commandCanExecuteChangedSubscription = Observable.FromEventPattern
                (v => command.CanExecuteChanged += v, v => command.CanExecuteChanged -= v)
                .Subscribe( v => SensitivityExtensions.SetEnabled(button, command.CanExecute(null)));

            // Initial sync, since CanExecuteChanged only fires on later changes.
            SensitivityExtensions.SetEnabled(button, command.CanExecute(null));

            return Disposable.Create(() =>
            {
                repeatInputService?.Dispose();
                buttonPressedSubscription.Dispose();
                buttonReleasedSubscription.Dispose();
                commandCanExecuteChangedSubscription.Dispose();
            });
        }

    }
}
