/*
 * Groups the data-logging controls, each built on the same model, and links two of them. When the
 * logging-enabled control raises EnabledChanged, the file-path control re-reads its enabled state
 * through RefreshEnabled. Dispose removes that handler.
 */
using System;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>The data-logging tab: logging on/off, the file, and the time and capture limits.</summary>
    public class MeasurementsExportConfigurationViewModel : ViewModelBase
    {
        public MeasurementsExportConfigurationViewModel(MeasurementsModel model)
        {
            LoggingEnabledViewModel = new MeasurementLoggingEnabledViewModel(model);
            LoggingFilePathViewModel = new MeasurementLoggingFilePathViewModel(model);
            LoggingTimeLimitViewModel = new MeasurementLoggingTimeLimitViewModel(model);
            LoggingCaptureLimitViewModel = new MeasurementLoggingCaptureLimitViewModel(model);
            // This handler is the only link made here between the child view models.
            LoggingEnabledViewModel.EnabledChanged += OnEnabledChanged;
        }

        public MeasurementLoggingEnabledViewModel LoggingEnabledViewModel { get; }
        public MeasurementLoggingFilePathViewModel LoggingFilePathViewModel { get; }
        public MeasurementLoggingTimeLimitViewModel LoggingTimeLimitViewModel { get; }
        public MeasurementLoggingCaptureLimitViewModel LoggingCaptureLimitViewModel { get; }

        /// <summary>
        /// Only the file-path control is refreshed; the limit controls are not told of the change.
        /// </summary>
        private void OnEnabledChanged(object sender, EventArgs e) => LoggingFilePathViewModel.RefreshEnabled();

        protected override void Dispose(bool disposing)
        {
            if (disposing) LoggingEnabledViewModel.EnabledChanged -= OnEnabledChanged;
            base.Dispose(disposing);
        }
    }
}
