using System;

namespace Velbebex.GarraRio.Model.Maths
{
    /// <summary>
    /// Persistence display: settings (preset, data hold, decay ticks, saturation, decayed intensity,
    /// line drawing) and the intensity image that accumulates successive traces and decays them.
    /// </summary>
    public class PersistenceModel
    {
        private double[,] _intensity;
        private int[,] _age;

        /// <summary>Persistence mode: the graph accumulates successive traces (the preset Off in the timebase panel's Persistence tab turns it off).</summary>
        public bool Enabled { get; set; }

        /// <summary>Custom, Fast, Slow, DigitalColour, AnalogIntensity.</summary>
        public string Preset { get; set; } = "DigitalColour";

        /// <summary>Off or On: with data hold, traces never decay.</summary>
        public string DataHold { get; set; } = "Off";

        /// <summary>Captures after which a point starts to fade.</summary>
        public double DecayTicks { get; set; } = 10;

        /// <summary>Number of hits (in percent of the full scale 100) at which a point saturates.</summary>
        public double Saturation { get; set; } = 50;

        /// <summary>Intensity (percent) a decayed point keeps.</summary>
        public double DecayedIntensity { get; set; } = 10;

        /// <summary>Points or Lines.</summary>
        public string LineDrawing { get; set; } = "Lines";

        public event EventHandler Changed;

        public void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

        public double[,] Intensity => _intensity;

        /// <summary>Applies a preset's settings.</summary>
        public void ApplyPreset(string preset)
        {
            Preset = preset;
            switch (preset)
            {
                case "Fast": DecayTicks = 2; Saturation = 20; DecayedIntensity = 0; DataHold = "Off"; break;
                case "Slow": DecayTicks = 50; Saturation = 80; DecayedIntensity = 20; DataHold = "Off"; break;
                case "AnalogIntensity": DecayTicks = 10; Saturation = 100; DecayedIntensity = 5; DataHold = "Off"; break;
                case "DigitalColour": DecayTicks = 10; Saturation = 50; DecayedIntensity = 10; DataHold = "Off"; break;
            }

            RaiseChanged();
        }

        public void Clear(int width, int height)
        {
            _intensity = new double[width, height];
            _age = new int[width, height];
        }

        /// <summary>
        /// Adds one trace (y values scaled 0..1, one per sample) to the image: hit points gain
        /// 1/saturation intensity up to 1; points not hit for DecayTicks captures fall back to the
        /// decayed intensity, unless data hold is on.
        /// </summary>
        public void Accumulate(double[] trace, int width, int height)
        {
            if (_intensity == null || _intensity.GetLength(0) != width || _intensity.GetLength(1) != height) Clear(width, height);
            var hit = new bool[width, height];
            int previousY = -1;
            for (int i = 0; i < trace.Length; i++)
            {
                int x = trace.Length == 1 ? 0 : (int)((long)i * (width - 1) / (trace.Length - 1));
                if (double.IsNaN(trace[i])) { previousY = -1; continue; }
                int y = Math.Max(0, Math.Min(height - 1, (int)Math.Round((1 - trace[i]) * (height - 1))));
                int from = LineDrawing == "Lines" && previousY >= 0 ? Math.Min(previousY, y) : y;
                int to = LineDrawing == "Lines" && previousY >= 0 ? Math.Max(previousY, y) : y;
                for (int yy = from; yy <= to; yy++) hit[x, yy] = true;
                previousY = y;
            }

            double step = 1.0 / Math.Max(1, Saturation / 100.0 * 20);
            double floor = DecayedIntensity / 100.0;
            for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
            {
                if (hit[x, y])
                {
                    _intensity[x, y] = Math.Min(1, _intensity[x, y] + step);
                    _age[x, y] = 0;
                }
                else if (_intensity[x, y] > 0 && DataHold != "On")
                {
                    _age[x, y]++;
                    if (_age[x, y] >= DecayTicks) _intensity[x, y] = Math.Min(_intensity[x, y], floor);
                }
            }
        }
    }
}
