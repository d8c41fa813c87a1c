/*
 * Builds the add-measurement tab: one collection of add items per measurement kind, filled once
 * from the engine's definitions. It also builds a source-channel list that is rebuilt whenever the
 * model's source names change. Each rebuild makes multi-channel and power items available only
 * when there are at least two sources. The change handler then refreshes the column count and the
 * power flag, and Dispose unsubscribes from the source list.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.Interfaces.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// The add-measurement tab: the source channel choice and the measurements of each category.
    /// Two-channel categories are applicable when there are at least two sources.
    /// </summary>
    public class MeasurementsSelectionViewModel : ViewModelBase
    {
        private readonly MeasurementsModel _model;
        private readonly SynchronizedCollection<SynchronizedChoiceItemViewModelBase> _channelChoices =
            new SynchronizedCollection<SynchronizedChoiceItemViewModelBase>();

        public MeasurementsSelectionViewModel(MeasurementsModel model)
        {
            _model = model;
            // The category collections must exist before RebuildChannels runs, because it sets
            // availability on the multi-channel and power items.
            BasicMeasurements = Create(MeasurementKind.Basic);
            AmplitudeMeasurements = Create(MeasurementKind.Amplitude);
            TimeMeasurements = Create(MeasurementKind.Time);
            SpectrumMeasurements = Create(MeasurementKind.Spectrum);
            MultiChannelMeasurements = Create(MeasurementKind.MultiChannel);
            PowerMeasurements = Create(MeasurementKind.Power);
            RebuildChannels();
            _model.SourceNames.CollectionChanged += OnSourcesChanged;
        }

        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> ChannelChoices => _channelChoices;

        /// <summary>
        /// Columns follow the source count clamped to 1..4, so zero sources still give one column
        /// and six give four.
        /// </summary>
        public int ChannelColumns => Math.Max(1, Math.Min(4, _model.SourceNames.Count));

        public EventSourceCollection<MeasurementAddViewModel> BasicMeasurements { get; }
        public EventSourceCollection<MeasurementAddViewModel> AmplitudeMeasurements { get; }
        public EventSourceCollection<MeasurementAddViewModel> TimeMeasurements { get; }
        public EventSourceCollection<MeasurementAddViewModel> SpectrumMeasurements { get; }
        public EventSourceCollection<MeasurementAddViewModel> MultiChannelMeasurements { get; }
        public EventSourceCollection<MeasurementAddViewModel> PowerMeasurements { get; }

        public bool AmplitudeMeasurementsApplicable => true;
        public bool SpectrumMeasurementsApplicable => true;
        /// <summary>
        /// Unlike the amplitude and spectrum flags, this one changes with the source count and is
        /// raised from OnSourcesChanged.
        /// </summary>
        public bool PowerMeasurementsApplicable => _model.SourceNames.Count > 1;

        /// <summary>Only the basic category starts expanded.</summary>
        public bool IsCategoryInitiallyExpanded(MeasurementCategory category) => category == MeasurementCategory.Basic;

        private EventSourceCollection<MeasurementAddViewModel> Create(MeasurementKind kind)
        {
            var collection = new EventSourceCollection<MeasurementAddViewModel>();
            foreach (var definition in MeasurementEngine.InCategory(kind))
                collection.Add(new MeasurementAddViewModel(_model, definition));
            return collection;
        }

        private void RebuildChannels()
        {
            // Items are cleared and rebuilt, so each channel item's index always matches the
            // current source list.
            _channelChoices.Clear();
            for (int i = 0; i < _model.SourceNames.Count; i++)
            {
                int index = i;
                // Selecting writes the model's selected source and refreshes all items, so only
                // the chosen one reports selected. OfType skips any entry of another type.
                _channelChoices.Add(new MeasurementSourceItemViewModel(_model.SourceNames[i], () => _model.SelectedSourceIndex == index, () =>
                {
                    _model.SelectedSourceIndex = index;
                    foreach (var item in _channelChoices.OfType<MeasurementSourceItemViewModel>()) item.Refresh();
                }));
            }

            bool twoChannels = _model.SourceNames.Count > 1;
            // Availability is set on every rebuild, so removing sources down to one turns these
            // items off again.
            foreach (var m in MultiChannelMeasurements.Concat(PowerMeasurements)) m.Available = twoChannels;
        }

        private void OnSourcesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The rebuild runs for any kind of collection change, so a rename or reset is handled
            // like an add or remove.
            RebuildChannels();
            RaisePropertyChanged(nameof(ChannelColumns));
            RaisePropertyChanged(nameof(PowerMeasurementsApplicable));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.SourceNames.CollectionChanged -= OnSourcesChanged;
            base.Dispose(disposing);
        }
    }
}
