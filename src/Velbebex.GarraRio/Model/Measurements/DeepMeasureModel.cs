using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.SerialDecoding;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>One cycle found by DeepMeasure, with its measured values.</summary>
    public class DeepMeasureCycle
    {
        public int Number { get; set; }
        public double StartTime { get; set; }
        public double Period { get; set; }
        public double Frequency => Period > 0 ? 1 / Period : double.NaN;
        public double PositiveWidth { get; set; }
        public double DutyCycle => Period > 0 ? 100 * PositiveWidth / Period : double.NaN;
        public double Maximum { get; set; }
        public double Minimum { get; set; }
        public double PeakToPeak => Maximum - Minimum;
        public double Mean { get; set; }
        public double Rms { get; set; }
        public double RiseTime { get; set; }
        public double FallTime { get; set; }
    }

    /// <summary>
    /// DeepMeasure: splits the chosen source into cycles at its rising crossings of the threshold
    /// (with hysteresis), optionally only between the time rulers, and measures each cycle.
    /// </summary>
    public class DeepMeasureModel
    {
        public bool Enabled { get; set; }
        public string Name { get; set; } = "DeepMeasure";
        /// <summary>The source channel with its threshold and hysteresis, as a decoder input.</summary>
        public DecoderInput Input { get; } = new DecoderInput("Source", true, 0) { Threshold = 0, Hysteresis = 0.05 };

        public int SourceIndex
        {
            get => Input.Source;
            set => Input.Source = value;
        }

        /// <summary>Threshold level in the source's unit.</summary>
        public double Threshold => Input.Threshold;

        /// <summary>Hysteresis in the source's unit.</summary>
        public double Hysteresis => Input.Hysteresis;

        /// <summary>10/90 or 20/80 transitions for rise and fall times.</summary>
        public string RiseFallThreshold { get; set; } = "10/90";

        public bool BetweenTimeRulers { get; set; }
        public string RulersGraph { get; set; }

        public List<DeepMeasureCycle> Cycles { get; } = new List<DeepMeasureCycle>();

        /// <summary>Unit of the source channel, for the values in the table.</summary>
        public string Unit { get; set; } = "V";

        /// <summary>The per-cycle results as a decoded table (one row per cycle), shown by the serial-decoding table.</summary>
        public SerialDecoderConfiguration Results { get; } = new SerialDecoderConfiguration(null, "DeepMeasure");

        /// <summary>The table's columns after Time (the cycle's start) and Error.</summary>
        public static readonly string[] Columns =
        {
            "Cycle", "Frequency", "Period", "Positive width", "Duty cycle", "Maximum", "Minimum", "Peak to peak", "Mean", "RMS", "Rise time", "Fall time"
        };

        public event EventHandler Changed;

        public void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>Splits samples[start..end) into cycles and measures them.</summary>
        public IReadOnlyList<DeepMeasureCycle> Process(double[] samples, double sampleInterval, int start = 0, int end = -1)
        {
            Cycles.Clear();
            if (end < 0 || end > samples.Length) end = samples.Length;
            var input = new MeasurementInput(samples, sampleInterval) { Start = start, End = end };
            if (input.Count < 2)
            {
                FillTable(0);
                return Cycles;
            }

            double level = Threshold;
            double hysteresis = Math.Max(Hysteresis, 1e-12);
            double fraction = RiseFallThreshold == "20/80" ? 0.2 : 0.1;
            var crossings = MeasurementEngine.Crossings(input, level, hysteresis);
            var rising = crossings.Where(c => c.Rising).ToList();
            for (int k = 0; k + 1 < rising.Count; k++)
            {
                double t0 = rising[k].Time, t1 = rising[k + 1].Time;
                int s0 = start + (int)Math.Ceiling(t0 / sampleInterval);
                int s1 = start + (int)Math.Floor(t1 / sampleInterval);
                if (s1 <= s0) continue;
                var cycleInput = input.Slice(s0, s1 + 1);
                cycleInput.LowThresholdFraction = fraction;
                var fall = crossings.FirstOrDefault(c => !c.Rising && c.Time > t0 && c.Time < t1);
                var values = Enumerable.Range(s0, s1 - s0 + 1).Select(i => samples[i]).ToList();
                Cycles.Add(new DeepMeasureCycle
                {
                    Number = k + 1,
                    StartTime = t0,
                    Period = t1 - t0,
                    PositiveWidth = fall.Time > t0 ? fall.Time - t0 : double.NaN,
                    Maximum = values.Max(),
                    Minimum = values.Min(),
                    Mean = values.Average(),
                    Rms = Math.Sqrt(values.Select(v => v * v).Average()),
                    RiseTime = MeasurementEngine.EdgeTime(input.Slice(Math.Max(start, s0 - (s1 - s0) / 2), s1), true),
                    FallTime = MeasurementEngine.EdgeTime(cycleInput, false)
                });
            }

            FillTable(start * sampleInterval);
            RaiseChanged();
            return Cycles;
        }
    
        /// <summary>Puts the cycles in <see cref="Results"/>: the start time, then each value with its unit.</summary>
        private void FillTable(double offset)
        {
            string V(double v, string unit) => double.IsNaN(v) || double.IsInfinity(v) ? EngineeringNumber.NoValueText : new EngineeringNumber(v, unit).ToString(4);
            var rows = Cycles.Select(c =>
            {
                var row = new SerialPacket(offset + c.StartTime, offset + c.StartTime + c.Period);
                var values = new object[]
                {
                    c.Number, V(c.Frequency, "Hz"), V(c.Period, "s"), V(c.PositiveWidth, "s"), V(c.DutyCycle, "%"), V(c.Maximum, Unit), V(c.Minimum, Unit),
                    V(c.PeakToPeak, Unit), V(c.Mean, Unit), V(c.Rms, Unit), V(c.RiseTime, "s"), V(c.FallTime, "s")
                };
                for (int k = 0; k < Columns.Length; k++) row.Fields[Columns[k]] = values[k];
                return row;
            }).ToList();
            Results.Table.HiddenColumns.Add(DecodedTable.ErrorColumn);
            Results.Table.SetPackets(Columns, rows);
        }
    }
}
