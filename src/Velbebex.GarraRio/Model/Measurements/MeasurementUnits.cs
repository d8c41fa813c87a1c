using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>
    /// The measurement system of the global settings applied to a value: Imperial shows metric
    /// units (bar, kPa, °C, m, mm, L, km/h, N·m, kg) in their imperial counterparts, Metric the other
    /// way round, Default leaves the source's unit. Electrical units and time are the same in both.
    /// Squares ("bar²") and rates ("bar/s") follow their unit.
    /// </summary>
    public static class MeasurementUnits
    {
        private static readonly Dictionary<string, (string Unit, double Factor)> ToImperial = new Dictionary<string, (string, double)>
        {
            ["bar"] = ("psi", 14.503773773), ["kPa"] = ("psi", 0.14503773773), ["m"] = ("ft", 3.280839895), ["mm"] = ("in", 0.0393700787),
            ["L"] = ("in³", 61.0237440947), ["km/h"] = ("mph", 0.6213711922), ["N·m"] = ("lbf·ft", 0.7375621493), ["kg"] = ("lb", 2.2046226218),
            ["°C"] = ("°F", 1.8)
        };

        private static readonly Dictionary<string, (string Unit, double Factor)> ToMetric = new Dictionary<string, (string, double)>
        {
            ["psi"] = ("bar", 1 / 14.503773773), ["ft"] = ("m", 1 / 3.280839895), ["in"] = ("mm", 1 / 0.0393700787), ["in³"] = ("L", 1 / 61.0237440947),
            ["mph"] = ("km/h", 1 / 0.6213711922), ["lbf·ft"] = ("N·m", 1 / 0.7375621493), ["lb"] = ("kg", 1 / 2.2046226218), ["°F"] = ("°C", 1 / 1.8)
        };

        /// <summary>
        /// The value and unit in the given system ("Default", "Metric" or "Imperial"). A difference
        /// (peak to peak, standard deviation, ...) is only scaled: temperatures get no offset.
        /// </summary>
        public static (double Value, string Unit) Convert(double value, string unit, string system, bool difference = false)
        {
            var table = system == "Imperial" ? ToImperial : system == "Metric" ? ToMetric : null;
            if (table == null || string.IsNullOrEmpty(unit)) return (value, unit);
            string suffix = unit.EndsWith("²", StringComparison.Ordinal) ? "²" : unit.EndsWith("/s", StringComparison.Ordinal) ? "/s" : string.Empty;
            string baseUnit = unit.Substring(0, unit.Length - suffix.Length);
            if (!table.TryGetValue(baseUnit, out var to)) return (value, unit);
            double factor = suffix == "²" ? to.Factor * to.Factor : to.Factor;
            double result = value * factor;
            if (!difference && suffix.Length == 0)
            {
                if (baseUnit == "°C") result += 32;
                else if (baseUnit == "°F") result -= 32 / 1.8;
            }

            return (result, to.Unit + suffix);
        }
    }
}
