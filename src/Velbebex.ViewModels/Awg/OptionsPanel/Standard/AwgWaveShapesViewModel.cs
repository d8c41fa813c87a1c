/*
 * Builds the list of shape buttons from the shapes the device reports. The items all share the one
 * editor model. Disposing the list disposes each item, which ends that item's subscription to the
 * model.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Standard
{
    /// <summary>The standard shapes the device offers (all but DC and noise).</summary>
    public class AwgWaveShapesViewModel : ViewModelBase
    {
        public AwgWaveShapesViewModel(AwgEditorModel model)
        {
            // The fallback to every DemoWaveType value applies both when Settings is null and when
            // WaveTypes is null. Button order follows the source array.
            var types = model.Settings?.Capabilities.WaveTypes ?? (DemoWaveType[])System.Enum.GetValues(typeof(DemoWaveType));
            foreach (var t in types)
            {
                if (t == DemoWaveType.DcVoltage || t == DemoWaveType.WhiteNoise) continue;
                WaveShapes.Add(new AwgWaveShapeItemViewModel(model, t));
            }
        }

        public ObservableCollection<AwgWaveShapeItemViewModel> WaveShapes { get; } = new ObservableCollection<AwgWaveShapeItemViewModel>();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each item holds a subscription to the model's Changed event, so each must be
                // disposed here.
                foreach (var s in WaveShapes) s.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
