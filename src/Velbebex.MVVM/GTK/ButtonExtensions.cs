using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reflection;
using System.Windows.Input;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;

namespace Velbebex.MVVM.GTK
{
    /// <summary>
    /// Binds clickable widgets to commands: a click runs the command (when it can execute) and the
    /// widget's sensitivity follows <see cref="ICommand.CanExecute"/> and its CanExecuteChanged event.
    /// </summary>
    public static class ButtonExtensions
    {
        /// <summary>A click runs <paramref name="command"/>; Sensitive follows CanExecute.</summary>
        public static IDisposable AttachObserver(this Widget widget, ICommand command)
        {
            return AttachObserver(widget, command, (Action<bool>)null);
        }

        /// <summary>
        /// A click runs <paramref name="command"/>; Sensitive follows CanExecute, and
        /// <paramref name="onCanExecuteChanged"/> hears each later change of it.
        /// </summary>
        public static IDisposable AttachObserver(this Widget widget, ICommand command, Action<bool> onCanExecuteChanged)
        {
            if (widget == null) throw new ArgumentNullException(nameof(widget));
            if (command == null) return Disposable.Empty;
            var disposables = new CompositeDisposable { OnClick(widget, () => Run(command)) };
            disposables.Add(FollowCanExecute(command, canExecute =>
            {
                widget.Sensitive = canExecute;
                onCanExecuteChanged?.Invoke(canExecute);
            }));
            widget.Sensitive = command.CanExecute(null);
            return disposables;
        }

        /// <summary>
        /// Each item of <paramref name="clicks"/> runs <paramref name="command"/>; the property that
        /// <paramref name="sensitiveProperty"/> names follows CanExecute.
        /// </summary>
        public static IDisposable AttachObserver<TClick>(this Widget widget, ICommand command, IObservable<TClick> clicks,
            Expression<Func<bool>> sensitiveProperty)
        {
            if (command == null) return Disposable.Empty;
            var disposables = new CompositeDisposable();
            if (clicks != null) disposables.Add(clicks.Subscribe(_ => Run(command)));
            void SetSensitive(bool canExecute)
            {
                if (sensitiveProperty != null)
                    sensitiveProperty.SetValue(canExecute);
                else if (widget != null)
                    widget.Sensitive = canExecute;
            }

            disposables.Add(FollowCanExecute(command, SetSensitive));
            SetSensitive(command.CanExecute(null));
            return disposables;
        }

        /// <summary>Runs the command when it can execute.</summary>
        public static void Run(ICommand command, object parameter = null)
        {
            if (command != null && command.CanExecute(parameter)) command.Execute(parameter);
        }

        private static IDisposable FollowCanExecute(ICommand command, Action<bool> onChange)
        {
            void Handler(object sender, System.EventArgs e) =>
                Synchronizer.Current.InvokeOnMainThread(() => onChange(command.CanExecute(null)));
            command.CanExecuteChanged += Handler;
            return Disposable.Create(() => command.CanExecuteChanged -= Handler);
        }

        /// <summary>Calls <paramref name="onClick"/> when the widget is clicked: Button.Clicked, a Clicked event, or a button release.</summary>
        public static IDisposable OnClick(Widget widget, System.Action onClick)
        {
            if (widget is Button button)
            {
                void Clicked(object sender, System.EventArgs e) => onClick();
                button.Clicked += Clicked;
                return Disposable.Create(() => button.Clicked -= Clicked);
            }

            var clickedEvent = widget.GetType().GetEvent("Clicked", BindingFlags.Public | BindingFlags.Instance);
            if (clickedEvent != null && clickedEvent.EventHandlerType == typeof(EventHandler))
            {
                EventHandler handler = (sender, e) => onClick();
                clickedEvent.AddEventHandler(widget, handler);
                return Disposable.Create(() => clickedEvent.RemoveEventHandler(widget, handler));
            }

            void Released(object sender, ButtonReleaseEventArgs e)
            {
                if (e.Event.Button == 1 && widget.Sensitive) onClick();
            }

            widget.AddEvents((int)Gdk.EventMask.ButtonReleaseMask);
            widget.ButtonReleaseEvent += Released;
            return Disposable.Create(() => widget.ButtonReleaseEvent -= Released);
        }
    }
}
