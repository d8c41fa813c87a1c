/*
 * Base class for persistence settings chosen from a fixed list of names. It copies the choices
 * into an observable collection and calls Invalidate whenever the shared persistence model raises
 * Changed, so the subclass's current-value property is re-read after changes made elsewhere. The
 * Changed handler is detached in Dispose.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Persistence
{
    /// <summary>Base of the persistence settings chosen from a list of names.</summary>
    public abstract class PersistenceChoiceViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Starts true; nothing in this class sets it to false.
        /// </summary>
        private bool _isAvailable = true;

        protected PersistenceChoiceViewModelBase(PersistenceModel model, params string[] choices)
        {
            Model = model;
            // The choices keep the order they are given in, which is the order the list shows
            // them.
            Choices = new ObservableCollection<string>(choices);
            Model.Changed += OnModelChanged;
        }

        protected PersistenceModel Model { get; }

        public ObservableCollection<string> Choices { get; }

        public bool IsAvailable
        {
            get => _isAvailable;
            set => SetProperty(ref _isAvailable, value);
        }

        /// <summary>
        /// Any model change, including one made by a sibling setting, invalidates this view model
        /// so its bound values are read again.
        /// </summary>
        private void OnModelChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Model.Changed -= OnModelChanged;
            base.Dispose(disposing);
        }
    }
}
