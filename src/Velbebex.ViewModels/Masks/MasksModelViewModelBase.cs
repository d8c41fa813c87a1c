using System.Collections.Specialized;
using System.ComponentModel;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels.Masks
{
    /// <summary>
    /// Base of the mask view models: reads the shared <see cref="MasksModel"/> and re-raises its
    /// properties when the model or its mask list changes.
    /// </summary>
    public abstract class MasksModelViewModelBase : ViewModelBase
    {
        protected MasksModelViewModelBase(MasksModel model)
        {
            Model = model ?? ResolveModel();
            Model.PropertyChanged += OnModelPropertyChanged;
            Model.Masks.CollectionChanged += OnMasksChanged;
        }

        protected MasksModel Model { get; }

        /// <summary>The shared masks model from the container, or a new one when none is registered.</summary>
        public static MasksModel ResolveModel()
        {
            return VelbebexIoC.Default.IsRegistered<MasksModel>() ? VelbebexIoC.Default.Resolve<MasksModel>() : new MasksModel();
        }

        protected virtual void OnModelChanged(string propertyName)
        {
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Model.PropertyChanged -= OnModelPropertyChanged;
                Model.Masks.CollectionChanged -= OnMasksChanged;
            }
            base.Dispose(disposing);
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                OnModelChanged(e.PropertyName);
            }
        }

        private void OnMasksChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                OnModelChanged(nameof(MasksModel.Masks));
            }
        }
    }
}
