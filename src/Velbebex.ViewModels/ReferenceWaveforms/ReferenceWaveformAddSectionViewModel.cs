/*
 * Keeps one add button per source name in the reference waveform model, followed by a single
 * add-from-file button. When the model's source names change, the handler inserts buttons for new
 * names ahead of the file button and removes and disposes buttons whose names are gone. Dispose
 * detaches that handler and disposes every button.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>The add section: one button per source that can be snapshotted.</summary>
    public class ReferenceWaveformAddSectionViewModel : ViewModelBase
    {
        private readonly ReferenceWaveformsModel _model;

        public ReferenceWaveformAddSectionViewModel(ReferenceWaveformsModel model)
        {
            _model = model;
            // The source buttons come first and the file button is always last; the insert in
            // OnSourcesChanged relies on this order.
            foreach (var s in _model.SourceNames) AddButtons.Add(new ReferenceWaveformAddDataSourceButtonViewModel(_model, s));
            AddButtons.Add(new ReferenceWaveformAddFromFileButtonViewModel(_model));
            _model.SourceNames.CollectionChanged += OnSourcesChanged;
        }

        public ObservableCollection<AddButtonViewModelBase> AddButtons { get; } = new ObservableCollection<AddButtonViewModelBase>();

        private void OnSourcesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var s in _model.SourceNames.Where(s => AddButtons.All(b => b.Name != s)).ToList())
                AddButtons.Insert(AddButtons.Count - 1, new ReferenceWaveformAddDataSourceButtonViewModel(_model, s));
            // OfType leaves out the file button, so only source buttons can be removed, and each
            // removed button is disposed to detach it from the model.
            foreach (var gone in AddButtons.OfType<ReferenceWaveformAddDataSourceButtonViewModel>().Where(b => !_model.SourceNames.Contains(b.Name)).ToList())
            {
                AddButtons.Remove(gone);
                gone.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _model.SourceNames.CollectionChanged -= OnSourcesChanged;
                // Every button, the file button included, is disposed along with the section.
                foreach (var b in AddButtons) b.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
