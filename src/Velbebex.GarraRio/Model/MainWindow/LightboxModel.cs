using System;
using System.Reactive.Subjects;
using Velbebex.Common.Types.Events;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;

namespace Velbebex.GarraRio.Model.MainWindow
{
    /// <summary>
    /// The lightbox the main window shows now. The dialog service sets it when it opens a
    /// lightbox and clears it when the lightbox closes; the main window builds the view of what it
    /// holds, and shows or hides the dimmed overlay on the opening and closing events published here.
    /// </summary>
    public sealed class LightboxModel
    {
        private static readonly Lazy<LightboxModel> _instance = new Lazy<LightboxModel>(() => new LightboxModel());
        private readonly BehaviorSubject<ILightboxViewModel> _current = new BehaviorSubject<ILightboxViewModel>(null);

        public static LightboxModel Instance => _instance.Value;

        /// <summary>The lightbox open now, or null.</summary>
        public ILightboxViewModel Current => _current.Value;

        /// <summary>Whether a lightbox is open.</summary>
        public bool IsOpen => _current.Value != null;

        /// <summary>The lightbox view models as they are opened (and null as they close).</summary>
        public IObservable<ILightboxViewModel> CurrentLightbox => _current;

        /// <summary>Shows the view model as the lightbox and publishes <see cref="LightboxOpeningEvent"/>.</summary>
        public void Open(ILightboxViewModel viewModel)
        {
            _current.OnNext(viewModel);
            if (viewModel != null)
            {
                Publish(LightboxOpeningEvent.CreateOpeningEvent(viewModel));
            }
        }

        /// <summary>Closes the open lightbox, if any, and publishes <see cref="LightboxClosingEvent"/>.</summary>
        public void Close(Result result = Result.None)
        {
            if (_current.Value != null)
            {
                _current.OnNext(null);
                Publish(LightboxClosingEvent.CreateClosingEvent(result));
            }
        }

        private static void Publish<TEvent>(TEvent e)
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<IEventPublisher>())
            {
                ioc.Resolve<IEventPublisher>().Publish(e);
            }
        }
    }
}
