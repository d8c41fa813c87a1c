using System;
using System.Reactive.Subjects;
using Velbebex.Interfaces.UI;

namespace Velbebex.GarraRio.Model.MainWindow
{
    /// <summary>
    /// The lightbox the main window shows now. The dialog service sets it when it opens a
    /// lightbox and clears it when the lightbox closes; the main window shows what it holds.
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

        public void Open(ILightboxViewModel viewModel)
        {
            _current.OnNext(viewModel);
        }

        public void Close()
        {
            if (_current.Value != null)
            {
                _current.OnNext(null);
            }
        }
    }
}
