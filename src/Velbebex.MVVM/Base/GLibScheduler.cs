/*
 * Runs each Rx work item once on the GLib main loop: as an idle callback when it is due now, and
 * as a timeout otherwise.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;

namespace Velbebex.MVVM.Base
{
    /// <summary>An Rx scheduler that runs its work on the GLib main loop (GLib.Idle / GLib.Timeout).</summary>
    public sealed class GLibScheduler : LocalScheduler
    {
        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var result = new SingleAssignmentDisposable();
            var cancel = new BooleanDisposable();
            bool Run()
            {
                if (!cancel.IsDisposed)
                    result.Disposable = action(this, state);
                // Returning false removes the GLib source, so the callback fires only once.
                // Disposing the returned handle stops only an action that has not started yet.
                return false;
            }

            var delay = Scheduler.Normalize(dueTime);
            if (delay == TimeSpan.Zero)
                GLib.Idle.Add(Run);
            else
                GLib.Timeout.Add((uint)Math.Min(uint.MaxValue, (long)delay.TotalMilliseconds), Run);
            return new CompositeDisposable(cancel, result);
        }
    }
}
