using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velbebex.GarraRio.Model.Maths
{
    /// <summary>
    /// The reference waveforms and the sources they can be made from. Sources are named buffers
    /// (channels and maths channels) that the capture sets through <see cref="SetSource"/>.
    /// </summary>
    public class ReferenceWaveformsModel
    {
        private readonly Dictionary<string, (double[] Samples, double SampleInterval, string Unit, double AxisMin, double AxisMax)> _sources =
            new Dictionary<string, (double[], double, string, double, double)>();

        public ObservableCollection<ReferenceWaveform> References { get; } = new ObservableCollection<ReferenceWaveform>();

        /// <summary>Source names in the order they were first set.</summary>
        public ObservableCollection<string> SourceNames { get; } = new ObservableCollection<string> { "A", "B", "C", "D" };

        public ReferenceWaveform Selected { get; set; }

        public event EventHandler Changed;

        public void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>Records the latest samples of a source and the bottom and top of its axis (NaN for none).</summary>
        public void SetSource(string name, double[] samples, double sampleInterval, string unit, double axisMin = double.NaN, double axisMax = double.NaN)
        {
            _sources[name] = (samples, sampleInterval, unit, axisMin, axisMax);
            if (!SourceNames.Contains(name)) SourceNames.Add(name);
            RaiseChanged();
        }

        /// <summary>Forgets a source that is gone (a deleted maths channel).</summary>
        public void RemoveSource(string name)
        {
            _sources.Remove(name);
            SourceNames.Remove(name);
            RaiseChanged();
        }

        public bool HasData(string source) => _sources.TryGetValue(source, out var s) && s.Samples != null && s.Samples.Length > 0;

        /// <summary>Snapshots a source as a new reference; null when the source has no data.</summary>
        public ReferenceWaveform Create(string source)
        {
            if (!HasData(source)) return null;
            var s = _sources[source];
            int n = 1;
            while (References.Any(r => r.Name == "Ref " + source + (n == 1 ? "" : " " + n))) n++;
            var reference = new ReferenceWaveform("Ref " + source + (n == 1 ? "" : " " + n), s.Samples, s.SampleInterval, s.Unit) { AxisMin = s.AxisMin, AxisMax = s.AxisMax };
            References.Add(reference);
            Selected = reference;
            RaiseChanged();
            return reference;
        }

        public void Add(ReferenceWaveform reference)
        {
            References.Add(reference);
            Selected = reference;
            RaiseChanged();
        }

        public void Remove(ReferenceWaveform reference)
        {
            References.Remove(reference);
            if (Selected == reference) Selected = References.FirstOrDefault();
            RaiseChanged();
        }
    }
}
