/*
 * Keeps a list of tile view models in step with the model's measurement collection and pushes the
 * model's tile style to every tile. On any collection change it compares the two lists rather than
 * reading the event's items. Tiles whose measurement is gone are disposed, and new measurements
 * get tiles marked to open their settings. Dispose unsubscribes from the model and disposes every
 * remaining tile.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.Measurements.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// The measurement tiles panel: one tile per active measurement, the tile style, Reset All,
    /// and the size of the panel relative to the graph.
    /// </summary>
    public class MeasurementMainGridViewModel : ViewModelBase
    {
        private readonly MeasurementsModel _model;
        private readonly RulersModel _rulers;
        private double _sizeRatio = 0.25;

        public MeasurementMainGridViewModel(MeasurementsModel model, RulersModel rulers)
        {
            _model = model;
            _rulers = rulers;
            // Tiles for existing measurements are created before subscribing, and unlike tiles
            // added later they do not auto-pop.
            foreach (var m in _model.Measurements) AllLozenges.Add(new MeasurementLozengeViewModel(_model, m, _rulers));
            _model.Measurements.CollectionChanged += OnMeasurementsChanged;
            _model.SettingsChanged += OnSettingsChanged;
            ResetAllMeasurementStatisticsCommand = new RelayCommand(() => _model.ResetAllStatistics());
            SizeRatioChangeRequest = new RelayCommand<double>(r => SizeRatio = r);
        }

        public ObservableCollection<MeasurementLozengeViewModel> AllLozenges { get; } = new ObservableCollection<MeasurementLozengeViewModel>();

        public ObservableCollection<string> AvailableLozengeStyleCollection { get; } =
            new ObservableCollection<string> { nameof(ValueLozengeStyle.Compact), nameof(ValueLozengeStyle.Complex), nameof(ValueLozengeStyle.Large) };

        public string CurrentLozengeStyle
        {
            get => _model.LozengeStyle;
            set
            {
                // Null or unchanged style names are ignored. Only the model is written here; the
                // tiles and style flags are refreshed in OnSettingsChanged.
                if (value == null || value == _model.LozengeStyle) return;
                _model.LozengeStyle = value;
            }
        }

        public ValueLozengeStyle ValueLozengeStyle => ParseStyle(_model.LozengeStyle);

        public bool IsLarge => ValueLozengeStyle == ValueLozengeStyle.Large;

        public bool ResetStatisticsButtonRequired => AllLozenges.Count > 0;

        /// <summary>The panel's share of the window height that the panel asks for.</summary>
        public double SizeRatio
        {
            get => _sizeRatio;
            set => SetProperty(ref _sizeRatio, value);
        }

        public ICommand ResetAllMeasurementStatisticsCommand { get; }
        public ICommand SizeRatioChangeRequest { get; }

        /// <summary>
        /// Unknown or null names fall back to Compact, so an unrecognised stored style still gives
        /// a valid tile style.
        /// </summary>
        public static ValueLozengeStyle ParseStyle(string name) =>
            Enum.TryParse(name, out ValueLozengeStyle style) ? style : ValueLozengeStyle.Compact;

        private void OnMeasurementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Snapshots are taken with ToList so AllLozenges can be changed inside the loop.
            // Removed tiles are disposed to detach their event handlers.
            foreach (var gone in AllLozenges.Where(l => !_model.Measurements.Contains(l.Measurement)).ToList())
            {
                AllLozenges.Remove(gone);
                gone.Dispose();
            }

            // Any measurement without a tile gets one that auto-pops its settings. The whole
            // comparison runs on every change, so a reset or a move still leaves the lists
            // matching.
            foreach (var added in _model.Measurements.Where(m => AllLozenges.All(l => l.Measurement != m)).ToList())
                AllLozenges.Add(new MeasurementLozengeViewModel(_model, added, _rulers) { ShouldAutoPop = true });
            RaisePropertyChanged(nameof(ResetStatisticsButtonRequired));
        }

        private void OnSettingsChanged(object sender, EventArgs e)
        {
            // Every tile is given the parsed style, because each tile keeps its own copy set at
            // construction.
            foreach (var l in AllLozenges) l.LozengeStyle = ValueLozengeStyle;
            RaisePropertiesChanged(nameof(CurrentLozengeStyle), nameof(ValueLozengeStyle), nameof(IsLarge));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _model.Measurements.CollectionChanged -= OnMeasurementsChanged;
                _model.SettingsChanged -= OnSettingsChanged;
                foreach (var l in AllLozenges) l.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
