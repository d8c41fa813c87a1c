using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Velbebex.GarraRio.Model.Measurements;

namespace Velbebex.GarraRio.Model.Masks
{
    /// <summary>
    /// Watches the measurements' failure limits (their LowerLimit and UpperLimit): each new value
    /// outside the limits that are on raises the measurement-limit event that actions listen to.
    /// The measurement keeps the pass and fail counts in its statistics.
    /// </summary>
    public class FailureLimitsModel
    {
        private readonly HashSet<ActiveMeasurement> _watched = new HashSet<ActiveMeasurement>();

        /// <summary>Raised when a measurement's new value breaches its limits.</summary>
        public event EventHandler<ActiveMeasurement> LimitBreached;

        /// <summary>Watches every measurement of the model, including those added later.</summary>
        public void Watch(MeasurementsModel measurements)
        {
            if (measurements == null)
            {
                return;
            }
            foreach (ActiveMeasurement measurement in measurements.Measurements)
            {
                Watch(measurement);
            }
            measurements.Measurements.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (ActiveMeasurement measurement in e.NewItems)
                    {
                        Watch(measurement);
                    }
                }
                if (e.OldItems != null)
                {
                    foreach (ActiveMeasurement measurement in e.OldItems)
                    {
                        Unwatch(measurement);
                    }
                }
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    foreach (ActiveMeasurement measurement in new List<ActiveMeasurement>(_watched))
                    {
                        if (!measurements.Measurements.Contains(measurement))
                        {
                            Unwatch(measurement);
                        }
                    }
                }
            };
        }

        public void Watch(ActiveMeasurement measurement)
        {
            if (measurement != null && _watched.Add(measurement))
            {
                measurement.Updated += OnUpdated;
            }
        }

        public void Unwatch(ActiveMeasurement measurement)
        {
            if (measurement != null && _watched.Remove(measurement))
            {
                measurement.Updated -= OnUpdated;
            }
        }

        /// <summary>Whether a value breaches the measurement's limits that are on.</summary>
        public static bool Breaches(ActiveMeasurement measurement, double value)
        {
            if (measurement == null || (!measurement.LowerLimit.HasValue && !measurement.UpperLimit.HasValue))
            {
                return false;
            }
            return double.IsNaN(value)
                || (measurement.LowerLimit.HasValue && value < measurement.LowerLimit.Value)
                || (measurement.UpperLimit.HasValue && value > measurement.UpperLimit.Value);
        }

        /// <summary>The name an action uses for a measurement as an event source, e.g. "Frequency (A)".</summary>
        public static string SourceName(ActiveMeasurement measurement)
        {
            return measurement.Definition.Name + " (" + (char)('A' + measurement.ChannelIndex) + ")";
        }

        private void OnUpdated(object sender, EventArgs e)
        {
            ActiveMeasurement measurement = (ActiveMeasurement)sender;
            // Updated is also raised when statistics are reset (Count is then 0).
            if (measurement.Statistics.Count > 0 && Breaches(measurement, measurement.Statistics.Value))
            {
                LimitBreached?.Invoke(this, measurement);
            }
        }
    }
}
