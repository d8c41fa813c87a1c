/*
 * Lists the option editors for the selected action event in a vertical box, one child view for
 * each item in the view model's EventOptions. Each child view is created through the view locator.
 * Any collection change discards the whole list and rebuilds it, rather than updating single
 * items. Child views are kept in their own composite disposable, so a rebuild can dispose them
 * without affecting the collection subscription held in the other composite.
 */
using System.Collections.Specialized;
using Gtk;
using Velbebex.ViewModels.Actions.ActionEvents;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.GTK;

namespace GarraRio.GTK.Actions.Events
{
    public class ActionEventOptionsView : Grid
    {
        private readonly ActionEventOptionsViewModel _viewModel;
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new System.Reactive.Disposables.CompositeDisposable();
        private readonly System.Reactive.Disposables.CompositeDisposable _eventOptionsDisposables = new System.Reactive.Disposables.CompositeDisposable();
        private VBox _eventOptionsBox;
        public ActionEventOptionsView(ActionEventOptionsViewModel vm)
        {
            _viewModel = vm;

            Create();
            Attach();
        }

        private void Create()
        {
            MarginBottom = 15;
            _eventOptionsBox = new VBox(false, 0);
            // The box is placed in row 1 of the grid, and row 0 stays empty.
            Attach(_eventOptionsBox, 0, 1, 1, 1);
            CreateOptionsViews();
        }

        /// <summary>
        /// EventOptions is cast to INotifyCollectionChanged, so it must implement that interface or
        /// the cast throws. The matching unsubscribe is registered as a disposable.
        /// </summary>
        private void Attach()
        {
            ((INotifyCollectionChanged)_viewModel.EventOptions).CollectionChanged += EventOptions_CollectionChanged;
            _disposables.Add(System.Reactive.Disposables.Disposable.Create(Detach));
        }

        private void EventOptions_CollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ClearEventOptionsView();
        }

        private void ClearEventOptionsView()
        {
            // Always removes the first child until none are left, because each removal changes the
            // Children array.
            while (_eventOptionsBox.Children.Length > 0)
            {
                _eventOptionsBox.Remove(_eventOptionsBox.Children[0]);
            }
            
            // Clear disposes every child view it holds and empties the composite, so the removed
            // widgets are released before new ones are built.
            _eventOptionsDisposables.Clear();

            CreateOptionsViews();
        }

        private void CreateOptionsViews()
        {
            // Each item is cast to ViewModelBase inside the foreach, so every item in EventOptions
            // must be one.
            foreach (Velbebex.MVVM.Base.ViewModelBase vmo in _viewModel.EventOptions)
            {
                CreateView(vmo);
            }
        }

        private void CreateView(Velbebex.MVVM.Base.ViewModelBase vmo)
        {
            var uiElem = _viewLocator.CreateView(vmo.GetType(), vmo) as Widget;
            // Items the locator has no widget for are skipped without any placeholder.
            if (uiElem is null)
                return;

            uiElem.MarginRight = 5;
            uiElem.MarginTop = 5;
            _eventOptionsBox.PackStart(uiElem, false, false, 0);
            _eventOptionsDisposables.Add(uiElem);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The collection handler is removed first, and then the child views are disposed.
                _disposables.Dispose();
                _eventOptionsDisposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private void Detach()
        {
            ((INotifyCollectionChanged)_viewModel.EventOptions).CollectionChanged -= EventOptions_CollectionChanged;
        }
    }
}
