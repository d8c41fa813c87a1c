using System;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>The 1/Δ frequency of the time rulers, shown under the rulers table while both are active.</summary>
    public class FrequencyRulerMeasurementViewModel : ViewModelBase
    {
        private readonly RulerPair _timeRulers;

        public FrequencyRulerMeasurementViewModel(RulerPair timeRulers)
        {
            _timeRulers = timeRulers;
            _timeRulers.Changed += OnChanged;
        }

        public bool IsVisible => _timeRulers.IsFirstActive && _timeRulers.IsSecondActive;

        public EngineeringNumber Frequency =>
            IsVisible && !double.IsNaN(_timeRulers.InverseDelta) ? new EngineeringNumber(_timeRulers.InverseDelta, "Hz") : null;

        private void OnChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            if (disposing) _timeRulers.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
