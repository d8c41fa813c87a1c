/*
 * Shared base for a measurement's settings panel. It builds one source choice per model source
 * name and a shortcuts section at construction, and the failure limits on first use. Choosing a
 * source sets the measurement's channel, restarts its statistics and refreshes every choice, so
 * only one shows as selected. Create picks the concrete settings view model from the measurement's
 * kind and name.
 */
using System;
using System.Linq;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.FailureLimits;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings
{
    /// <summary>
    /// Base of the settings a measurement tile opens: the heading (the measurement's name), the
    /// source channel choice, the failure limits and the shortcuts.
    /// </summary>
    public abstract class MeasurementEditViewModelBase : ViewModelBase
    {
        private readonly SynchronizedCollection<MeasurementSourceItemViewModel> _channelChoices = new SynchronizedCollection<MeasurementSourceItemViewModel>();
        private FailureLimitsViewModel _failureLimits;

        protected MeasurementEditViewModelBase(MeasurementsModel model, ActiveMeasurement measurement)
        {
            Model = model;
            Measurement = measurement;
            MeasurementShortcutsSection = new MeasurementShortcutsSectionViewModel(measurement);
            // Choice i stands for source index i, matching the order of model.SourceNames.
            for (int i = 0; i < model.SourceNames.Count; i++)
            {
                // Copied to a local so each lambda keeps its own index; capturing i directly would
                // give every choice the value left after the loop.
                int index = i;
                _channelChoices.Add(new MeasurementSourceItemViewModel(model.SourceNames[i], () => Measurement.ChannelIndex == index, () =>
                {
                    Measurement.ChannelIndex = index;
                    // Statistics restart so values from the previous source are not counted with
                    // the new one.
                    Measurement.ResetStatistics();
                    foreach (var c in _channelChoices) c.Refresh();
                }));
            }
        }

        /// <summary>Creates the failure-limits part for a measurement; the failure-limits area sets it to watch the limits.</summary>
        public static Func<ActiveMeasurement, FailureLimitsViewModel> FailureLimitsFactory { get; set; }

        protected MeasurementsModel Model { get; }

        public ActiveMeasurement Measurement { get; }

        /// <summary>The heading key's last part: Measurements.{Heading}.</summary>
        public string Heading => Measurement.Definition.Name;

        public ISynchronizedCollection<MeasurementSourceItemViewModel> ChannelChoices => _channelChoices;

        /// <summary>
        /// Between 1 and 4 columns: e.g. 2 sources give 2, 6 give 4, and none still gives 1.
        /// </summary>
        public int ChannelColumns => Math.Max(1, Math.Min(4, Model.SourceNames.Count));

        public MeasurementShortcutsSectionViewModel MeasurementShortcutsSection { get; }

        /// <summary>
        /// Made once on first read and kept: the factory's result when a factory is set and returns
        /// non-null, otherwise a default failure-limits view model.
        /// </summary>
        public FailureLimitsViewModel FailureLimitsViewModel => _failureLimits ??= FailureLimitsFactory?.Invoke(Measurement) ?? new FailureLimitsViewModel(Measurement);

        /// <summary>The settings view model for a measurement: spectrum measurements get the spectrum editors.</summary>
        public static ViewModelBase Create(MeasurementsModel model, ActiveMeasurement measurement, RulersModel rulers)
        {
            // Every non-spectrum measurement gets the general settings view model; spectrum
            // measurements are split by name.
            if (measurement.Definition.Kind != MeasurementKind.Spectrum)
                return new MeasurementEditSettingsViewModel(model, measurement);
            var name = measurement.Definition.Name;
            // Names are matched exactly: these four get the harmonic editors, TotalPower gets the
            // rulers editor, and any other spectrum measurement gets the plain spectrum editor.
            if (new[] { "Thd", "ThdPlusN", "Snr", "Sinad" }.Contains(name))
                return new SpectrumMeasurementWithHarmonicsEditViewModel(model, measurement);
            if (name == "TotalPower")
                return new SpectrumMeasurementWithRulersEditViewModel(model, measurement);
            return new SpectrumMeasurementEditViewModel(model, measurement);
        }

        protected override void Dispose(bool disposing)
        {
            // Only a failure-limits view model that was actually created is disposed.
            if (disposing) _failureLimits?.Dispose();
            base.Dispose(disposing);
        }
    }
}
