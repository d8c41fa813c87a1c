using System;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Measurements;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// The 1/Δ frequency of the time rulers: the ruler table's frequency row, shown by the crossing
    /// points view with the frequency in the difference column, while both rulers are active.
    /// </summary>
    public class FrequencyRulerMeasurementViewModel : RulerCrossingPointsViewModel
    {
        private readonly RulerPair _timeRulers;

        public FrequencyRulerMeasurementViewModel(RulerPair timeRulers)
        {
            _timeRulers = timeRulers;
            _timeRulers.Changed += OnChanged;
            OnChanged(this, EventArgs.Empty);
        }

        public EngineeringNumber Frequency =>
            IsVisible && !double.IsNaN(_timeRulers.InverseDelta) ? new EngineeringNumber(_timeRulers.InverseDelta, "Hz") : null;

        /// <summary>The frequency row shows its value in the difference column.</summary>
        public override EngineeringNumber Difference => Frequency;

        private void OnChanged(object sender, EventArgs e)
        {
            IsVisible = _timeRulers.IsFirstActive && _timeRulers.IsSecondActive;
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _timeRulers.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
