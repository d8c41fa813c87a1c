using System.Reactive.Disposables;
using Velbebex.MVVM.Base;

namespace Velbebex.MVVM.GTK.Base
{
    /// <summary>A view holding its view model and the bindings that are disposed with it.</summary>
    public abstract class ViewBase<TViewModel> : Gtk.EventBox where TViewModel : ViewModelBase
    {
        protected ViewBase(TViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public TViewModel ViewModel { get; }

        protected CompositeDisposable Disposables { get; } = new CompositeDisposable();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Disposables.Dispose();
            base.Dispose(disposing);
        }
    }
}
