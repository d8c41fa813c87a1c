/*
 * Keeps one MaskToggleItemViewModel per mask in the masks model, each starting from whether its
 * mask is shown in the view the view delegate returns. Refresh rebuilds the whole list and
 * subscribes to every mask's PropertyChanged. It runs on construction, on any change to the masks
 * collection and on a mask rename. A click writes the new visibility to the model for the view
 * selected at click time and asks that graph to render. The watched list records which masks carry
 * a handler, so those handlers can be removed on the next rebuild and on dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Graph;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel
{
    /// <summary>
    /// The masks that can be shown in the selected view, one button each, filled from the masks
    /// model: a button shows or hides its mask in that view.
    /// </summary>
    public class MaskToggleViewModel : ViewModelBase
    {
        private readonly MasksModel _masks;
        private readonly Func<GraphViewModel> _view;
        /// <summary>
        /// Masks that currently carry OnMaskChanged. They are tracked separately so the handlers
        /// can be removed even after a mask has left the model's collection.
        /// </summary>
        private readonly List<Mask> _watched = new List<Mask>();
        private bool _isContextHelpVisible = true;

        /// <summary>
        /// The parameterless form uses the registered masks model, if there is one, and no view, so
        /// every button starts unavailable.
        /// </summary>
        public MaskToggleViewModel() : this(null, null)
        {
        }

        /// <param name="masks">The masks; null takes the registered model.</param>
        /// <param name="view">The view the buttons act on (the selected graph).</param>
        public MaskToggleViewModel(MasksModel masks, Func<GraphViewModel> view)
        {
            // Uses the container only when a model is registered; with neither, the list stays
            // empty and no collection event is hooked.
            _masks = masks ?? (VelbebexIoC.Default.IsRegistered<MasksModel>() ? VelbebexIoC.Default.Resolve<MasksModel>() : null);
            // A null view delegate becomes one that always returns null, so later calls need no
            // null check on the delegate.
            _view = view ?? (() => null);
            if (_masks != null)
            {
                _masks.Masks.CollectionChanged += OnMasksChanged;
            }
            Refresh();
        }

        public ObservableCollection<MaskToggleItemViewModel> MaskToggleItems { get; } = new ObservableCollection<MaskToggleItemViewModel>();

        public bool IsContextHelpVisible
        {
            get => _isContextHelpVisible;
            set => SetProperty(ref _isContextHelpVisible, value);
        }

        /// <summary>Rebuilds the buttons from the masks, each showing whether its mask is drawn in the selected view.</summary>
        public void Refresh()
        {
            // Removing the old handlers before clearing stops a mask from collecting a second
            // handler and triggering two rebuilds per change.
            foreach (Mask mask in _watched)
            {
                mask.PropertyChanged -= OnMaskChanged;
            }
            _watched.Clear();
            MaskToggleItems.Clear();
            if (_masks == null)
            {
                return;
            }
            GraphViewModel view = _view();
            // Iterates over a copy, so the loop is not disturbed if the collection changes while
            // the buttons are being built.
            foreach (Mask mask in _masks.Masks.ToList())
            {
                mask.PropertyChanged += OnMaskChanged;
                _watched.Add(mask);
                // Each lambda captures its own mask. The view is looked up again at click time, so
                // a click acts on whichever view is selected then, not on the one from the
                // rebuild.
                MaskToggleItems.Add(new MaskToggleItemViewModel(mask.Name, _masks.IsShownIn(view, mask), item =>
                {
                    GraphViewModel graph = _view();
                    _masks.SetShownIn(graph, mask, item.IsMaskVisible);
                    // The graph may be null here; a render is requested only from an actual graph.
                    graph?.RequestRender();
                })
                {
                    // Buttons are disabled when no view was selected at rebuild, which also blocks
                    // their Toggle command.
                    IsAvailable = view != null
                });
            }
        }

        private void OnMasksChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Collection events that arrive after dispose are ignored.
            if (!IsDisposed)
            {
                Refresh();
            }
        }

        private void OnMaskChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a rename triggers a rebuild, because the button shows the name; other mask
            // property changes are ignored.
            if (!IsDisposed && e.PropertyName == nameof(Mask.Name))
            {
                Refresh();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_masks != null)
                {
                    _masks.Masks.CollectionChanged -= OnMasksChanged;
                }
                foreach (Mask mask in _watched)
                {
                    mask.PropertyChanged -= OnMaskChanged;
                }
            }
            base.Dispose(disposing);
        }
    }
}
