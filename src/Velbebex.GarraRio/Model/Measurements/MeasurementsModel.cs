using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>
    /// Shared state of the measurements: the active measurements, the source names, the global
    /// settings (indicators, measurement system, tile style) and data logging. ProcessCapture
    /// computes every measurement from one capture and logs it.
    /// </summary>
    public class MeasurementsModel
    {
        private bool _indicatorsEnabled = true;
        private string _measurementSystem = "Default";
        private string _lozengeStyle = "Compact";

        public ObservableCollection<ActiveMeasurement> Measurements { get; } = new ObservableCollection<ActiveMeasurement>();

        /// <summary>Names of the channels measurements can use, by channel index.</summary>
        public ObservableCollection<string> SourceNames { get; } = new ObservableCollection<string> { "A", "B", "C", "D" };

        /// <summary>The unit of a channel by index (its probe's, e.g. V, A or bar); V when not set.</summary>
        public Func<int, string> SourceUnit { get; set; }

        public string UnitOf(int channelIndex) => SourceUnit?.Invoke(channelIndex) ?? "V";

        /// <summary>Channel selected in the add-measurement panel.</summary>
        public int SelectedSourceIndex { get; set; }

        public MeasurementLogger Logger { get; } = new MeasurementLogger();
        public bool LoggingEnabled { get; set; }

        public event EventHandler SettingsChanged;

        public bool IndicatorsEnabled
        {
            get => _indicatorsEnabled;
            set { _indicatorsEnabled = value; SettingsChanged?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>Default, Metric or Imperial.</summary>
        public string MeasurementSystem
        {
            get => _measurementSystem;
            set { _measurementSystem = value; SettingsChanged?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>Name of the <c>ValueLozengeStyle</c> of the tiles.</summary>
        public string LozengeStyle
        {
            get => _lozengeStyle;
            set { _lozengeStyle = value; SettingsChanged?.Invoke(this, EventArgs.Empty); }
        }

        public ActiveMeasurement Add(string name, int channelIndex)
        {
            var definition = MeasurementEngine.Find(name);
            if (definition == null) return null;
            var measurement = new ActiveMeasurement(definition, channelIndex);
            Measurements.Add(measurement);
            return measurement;
        }

        public void Remove(ActiveMeasurement measurement) => Measurements.Remove(measurement);

        public void ResetAllStatistics()
        {
            foreach (var m in Measurements) m.ResetStatistics();
        }

        /// <summary>
        /// Computes every measurement from the channel buffers of a capture (index = channel index)
        /// and writes a log row when logging is on.
        /// </summary>
        public void ProcessCapture(IReadOnlyList<double[]> channels, double sampleInterval, int? rulerStart = null, int? rulerEnd = null)
        {
            foreach (var m in Measurements.ToList())
            {
                double[] first = Get(channels, m.ChannelIndex);
                if (first == null) continue;
                m.Update(first, Get(channels, m.SecondChannelIndex), sampleInterval, rulerStart, rulerEnd);
            }

            if (LoggingEnabled && Measurements.Count > 0)
                Logger.Log(Measurements.ToList(), SourceNames.ToList());
        }

        private static double[] Get(IReadOnlyList<double[]> channels, int index) =>
            channels != null && index >= 0 && index < channels.Count ? channels[index] : null;
    }
}
