using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.MVVM.Base;

namespace Velbebex.GarraRio.Model.Masks
{
    /// <summary>
    /// A mask on a channel: a band around a waveform, in time from the trigger. A buffer passes
    /// when every sample inside the mask's time span lies within the band. Keeps its pass and
    /// fail counts.
    /// </summary>
    public class Mask : ViewModelBase
    {
        private string _name;
        private string _channelName;
        private bool _isEnabled = true;
        private IReadOnlyList<MaskPoint> _points;
        private int _passedBuffers;
        private int _failedBuffers;
        private MaskResult _result;

        public Mask(string name, string channelName, IEnumerable<MaskPoint> points)
        {
            _name = name;
            _channelName = channelName;
            _points = (points ?? Enumerable.Empty<MaskPoint>()).OrderBy(p => p.Time).ToList();
        }

        public string Name { get => _name; set => SetProperty(ref _name, value); }

        /// <summary>The channel the mask is applied to, e.g. "A".</summary>
        public string ChannelName { get => _channelName; set => SetProperty(ref _channelName, value); }

        public bool IsEnabled { get => _isEnabled; set => SetProperty(ref _isEnabled, value); }

        public IReadOnlyList<MaskPoint> Points
        {
            get => _points;
            set => SetProperty(ref _points, (value ?? new List<MaskPoint>()).OrderBy(p => p.Time).ToList());
        }

        public int PassedBuffers { get => _passedBuffers; private set => SetProperty(ref _passedBuffers, value); }

        public int FailedBuffers { get => _failedBuffers; private set => SetProperty(ref _failedBuffers, value); }

        public int TotalBuffers => PassedBuffers + FailedBuffers;

        /// <summary>Failed buffers as a percentage of all tested ones (0 when none were tested).</summary>
        public double FailureRate => TotalBuffers == 0 ? 0 : 100.0 * FailedBuffers / TotalBuffers;

        public MaskResult Result { get => _result; private set => SetProperty(ref _result, value); }

        /// <summary>
        /// Tests samples taken every sampleInterval seconds, sample triggerIndex at time 0, and
        /// counts the result. Returns true when the samples pass.
        /// </summary>
        public bool Test(IReadOnlyList<float> samples, double sampleInterval, int triggerIndex)
        {
            bool pass = Passes(samples, sampleInterval, triggerIndex);
            if (pass)
            {
                PassedBuffers++;
            }
            else
            {
                FailedBuffers++;
            }
            Result = pass ? MaskResult.Pass : MaskResult.Fail;
            RaisePropertyChanged(nameof(TotalBuffers));
            RaisePropertyChanged(nameof(FailureRate));
            return pass;
        }

        /// <summary>Whether the samples lie inside the band, without counting.</summary>
        public bool Passes(IReadOnlyList<float> samples, double sampleInterval, int triggerIndex)
        {
            if (samples == null || _points.Count == 0)
            {
                return true;
            }
            double start = _points[0].Time;
            double end = _points[_points.Count - 1].Time;
            int segment = 0;
            for (int i = 0; i < samples.Count; i++)
            {
                double t = (i - triggerIndex) * sampleInterval;
                if (t < start || t > end)
                {
                    continue;
                }
                while (segment < _points.Count - 2 && _points[segment + 1].Time < t)
                {
                    segment++;
                }
                GetBand(segment, t, out double lower, out double upper);
                double v = samples[i];
                if (v < lower || v > upper)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The band at time t (linear between points).</summary>
        public bool TryGetBand(double t, out double lower, out double upper)
        {
            lower = upper = 0;
            if (_points.Count == 0 || t < _points[0].Time || t > _points[_points.Count - 1].Time)
            {
                return false;
            }
            int segment = 0;
            while (segment < _points.Count - 2 && _points[segment + 1].Time < t)
            {
                segment++;
            }
            GetBand(segment, t, out lower, out upper);
            return true;
        }

        public void ResetCounts()
        {
            PassedBuffers = 0;
            FailedBuffers = 0;
            Result = MaskResult.None;
            RaisePropertyChanged(nameof(TotalBuffers));
            RaisePropertyChanged(nameof(FailureRate));
        }

        private void GetBand(int segment, double t, out double lower, out double upper)
        {
            MaskPoint a = _points[segment];
            if (_points.Count == 1)
            {
                lower = a.Lower;
                upper = a.Upper;
                return;
            }
            MaskPoint b = _points[segment + 1];
            double f = b.Time > a.Time ? Math.Max(0, Math.Min(1, (t - a.Time) / (b.Time - a.Time))) : 0;
            lower = a.Lower + (b.Lower - a.Lower) * f;
            upper = a.Upper + (b.Upper - a.Upper) * f;
        }
    }
}
