using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The Calibration tab of the settings: hosts the shadow-calibration view model it is given.
    /// </summary>
    public class SettingsCalibrationTabViewModel : ViewModelBase
    {
        public SettingsCalibrationTabViewModel(ViewModelBase shadowCalibrationViewModel)
        {
            ShadowCalibrationViewModel = shadowCalibrationViewModel;
        }

        /// <summary>The shadow-calibration view model (Velbebex.ViewModels.Settings.ShadowCalibrationViewModel).</summary>
        public ViewModelBase ShadowCalibrationViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ShadowCalibrationViewModel?.Dispose();
            base.Dispose(disposing);
        }
    }
}
