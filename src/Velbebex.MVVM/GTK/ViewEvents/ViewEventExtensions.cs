using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Velbebex.MVVM.GTK.ViewEvents
{
    /// <summary>GTK widget events as observables.</summary>
    public static class ViewEventExtensions
    {
        /// <summary>Each click of the button.</summary>
        public static IObservable<EventPattern<System.EventArgs>> WhenClicked(this Gtk.Button button) =>
            Observable.FromEventPattern<EventHandler, System.EventArgs>(h => button.Clicked += h, h => button.Clicked -= h);
    }
}
