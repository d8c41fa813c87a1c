/*
 * Keeps the rulers table in step with a RulersModel: any change to the time rulers, a signal ruler
 * pair or the model itself rebuilds the rows for active pairs. GraphViewModel feeds per-channel
 * values at the time rulers through UpdateCrossings. Rows are disposed when their pair goes
 * inactive and when this view model is disposed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// The floating rulers table: a row per active ruler pair (time rulers first, then each
    /// channel's signal rulers), the trace crossing points and the 1/Δ frequency.
    /// </summary>
    public class RulersMeasurementViewModel : ViewModelBase
    {
        private readonly RulersModel _model;
        /// <summary>
        /// Crossing entries are indexed by channel and are only ever added, never removed.
        /// </summary>
        private readonly SynchronizedCollection<RulerCrossingPointsViewModel> _crossingPoints = new SynchronizedCollection<RulerCrossingPointsViewModel>();

        public RulersMeasurementViewModel(RulersModel model)
        {
            _model = model;
            FrequencyRulerViewModel = new FrequencyRulerMeasurementViewModel(model.TimeRulers);
            ResetRulers = new RelayCommand(() =>
            {
                _model.TimeRulers.Reset();
                foreach (var r in _model.SignalRulers) r.Reset();
                // The model's Changed is raised after every pair has been reset, which refreshes
                // the rows through OnRulersChanged.
                _model.RaiseChanged();
            });
            _model.TimeRulers.Changed += OnRulersChanged;
            // Each signal pair is subscribed individually, and the model's own Changed also
            // triggers a refresh.
            foreach (var r in _model.SignalRulers) r.Changed += OnRulersChanged;
            _model.Changed += OnRulersChanged;
            Refresh();
        }

        public ObservableCollection<SingleRulerMeasurementViewModel> RulerList { get; } = new ObservableCollection<SingleRulerMeasurementViewModel>();

        public ISynchronizedCollection<RulerCrossingPointsViewModel> CrossingPoints => _crossingPoints;

        public FrequencyRulerMeasurementViewModel FrequencyRulerViewModel { get; }

        public bool IsAnyActive => RulerList.Count > 0;

        public ICommand ResetRulers { get; }

        /// <summary>Sets the crossing values of the channels at the time rulers from a capture.</summary>
        public void UpdateCrossings(Func<int, double, double?> valueAt, int channelCount, string unit = "V")
        {
            // Missing entries are added in grey; the caller can set their colour afterwards.
            while (_crossingPoints.Count < channelCount)
                _crossingPoints.Add(new RulerCrossingPointsViewModel { Colour = Color.Gray });
            var t = _model.TimeRulers;
            for (int i = 0; i < channelCount; i++)
            {
                // An inactive ruler gives null without calling valueAt. A channel is shown when
                // either ruler has a value: with only the first ruler active and a value of 1.5,
                // First is 1.5 V, Second is null, and the entry is visible.
                double? first = t.IsFirstActive ? valueAt(i, t.First) : null;
                double? second = t.IsSecondActive ? valueAt(i, t.Second) : null;
                _crossingPoints[i].First = first.HasValue ? new EngineeringNumber(first.Value, unit) : null;
                _crossingPoints[i].Second = second.HasValue ? new EngineeringNumber(second.Value, unit) : null;
                _crossingPoints[i].IsVisible = first.HasValue || second.HasValue;
            }
        }

        private void Refresh()
        {
            // The time pair comes first, then the signal pairs, keeping only pairs with at least
            // one active ruler.
            var wanted = new[] { _model.TimeRulers }.Concat(_model.SignalRulers).Where(r => r.IsFirstActive || r.IsSecondActive).ToList();
            // Rows whose pair is no longer wanted are removed and disposed; ToList takes a copy so
            // RulerList can change inside the loop.
            foreach (var gone in RulerList.Where(vm => !wanted.Contains(vm.Rulers)).ToList())
            {
                RulerList.Remove(gone);
                gone.Dispose();
            }

            // Pairs that already have a row keep it, and new rows are appended. Time rows get a
            // ruler range of ±1e3 and channel rows ±1e6.
            foreach (var r in wanted.Where(r => RulerList.All(vm => vm.Rulers != r)))
            {
                bool time = r.ChannelIndex < 0;
                RulerList.Add(new SingleRulerMeasurementViewModel(r, time ? -1e3 : -1e6, time ? 1e3 : 1e6));
            }

            // IsAnyActive depends on the row count, so it is raised after every refresh.
            RaisePropertyChanged(nameof(IsAnyActive));
        }

        private void OnRulersChanged(object sender, EventArgs e) => Refresh();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _model.TimeRulers.Changed -= OnRulersChanged;
                foreach (var r in _model.SignalRulers) r.Changed -= OnRulersChanged;
                _model.Changed -= OnRulersChanged;
                foreach (var vm in RulerList) vm.Dispose();
                FrequencyRulerViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
