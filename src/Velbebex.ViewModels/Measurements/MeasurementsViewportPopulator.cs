/*
 * Watches the measurement collection and keeps one utility viewport open under the graphs exactly
 * while the collection holds items: the first added measurement opens it, and emptying the
 * collection closes it. The viewport's Closed event works the other way round by clearing the
 * collection. Both directions meet in OnMeasurementsChanged, which compares the count with whether
 * _viewport is set.
 */
using System;
using System.Collections.Specialized;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using Velbebex.ViewModels.Viewports.UtilityViewports.Measurements;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// Shows the measurements table (the lozenge panel) as a utility viewport under the graphs while
    /// there is at least one measurement; closing the viewport deletes every measurement.
    /// </summary>
    public sealed class MeasurementsViewportPopulator : IDisposable
    {
        private readonly MeasurementsModel _model;
        private readonly RulersModel _rulers;
        private readonly Func<UtilityViewportGridViewModel> _grid;
        /// <summary>
        /// Null while no viewport is open; this field is the only record of whether this class has
        /// a viewport showing.
        /// </summary>
        private ViewportViewModel _viewport;

        public MeasurementsViewportPopulator(MeasurementsModel model, RulersModel rulers, Func<UtilityViewportGridViewModel> grid)
        {
            _model = model;
            _rulers = rulers;
            _grid = grid;
            _model.Measurements.CollectionChanged += OnMeasurementsChanged;
        }

        private void OnMeasurementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var grid = _grid?.Invoke();
            // With no grid the change is ignored. The handler compares state rather than the kind
            // of change, so the next change catches up.
            if (grid == null) return;
            if (_model.Measurements.Count > 0 && _viewport == null)
            {
                var header = new MeasurementsMemberHeaderViewModel(new MeasurementsMemberBodyViewModel(new MeasurementMainGridViewModel(_model, _rulers)));
                header.Closed += (s, a) =>
                {
                    // Cleared before Clear so that the change notification Clear raises finds no
                    // viewport and does not try to close it again.
                    _viewport = null;
                    _model.Measurements.Clear();
                };
                _viewport = grid.ShowUtility(header);
            }
            else if (_model.Measurements.Count == 0 && _viewport != null)
            {
                var viewport = _viewport;
                // The field is cleared before CloseUtility, so any change notification raised
                // during the close sees no open viewport.
                _viewport = null;
                grid.CloseUtility(viewport);
            }
        }

        public void Dispose()
        {
            _model.Measurements.CollectionChanged -= OnMeasurementsChanged;
        }
    }
}
