using System;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// The signal a demo device generates on one channel: wave type, frequency, amplitude and offset.
    /// The wave stands for a shaft turning once per cycle, so its rotational speed in rpm is the
    /// frequency times 60: setting either sets the other. Thread-safe enough for one writer (the UI)
    /// and one reader (the capture loop): each property is a single field.
    /// </summary>
    public sealed class DemoSignalSettings
    {
        private DemoWaveType _waveType = DemoWaveType.Sine;
        private double _frequency = 1000;
        private double _amplitude = 1;
        private double _offset;

        public event EventHandler Changed;

        public DemoWaveType WaveType
        {
            get => _waveType;
            set { if (_waveType != value) { _waveType = value; Changed?.Invoke(this, EventArgs.Empty); } }
        }

        /// <summary>Frequency in hertz.</summary>
        public double Frequency
        {
            get => _frequency;
            set { if (_frequency != value) { _frequency = value; Changed?.Invoke(this, EventArgs.Empty); } }
        }

        /// <summary>Peak amplitude in volts.</summary>
        public double Amplitude
        {
            get => _amplitude;
            set { if (_amplitude != value) { _amplitude = value; Changed?.Invoke(this, EventArgs.Empty); } }
        }

        /// <summary>DC offset in volts.</summary>
        public double Offset
        {
            get => _offset;
            set { if (_offset != value) { _offset = value; Changed?.Invoke(this, EventArgs.Empty); } }
        }

        /// <summary>Rotational speed in revolutions per minute: one cycle of the wave per revolution.</summary>
        public double RotationalSpeed
        {
            get => _frequency * 60;
            set => Frequency = value / 60;
        }

        /// <summary>The value of the wave (no noise) at time t seconds.</summary>
        public double ValueAt(double t)
        {
            double f = _frequency;
            double a = _amplitude;
            double phase = f * t - Math.Floor(f * t); // 0..1
            double v;
            switch (_waveType)
            {
                case DemoWaveType.Sine:
                    v = Math.Sin(2 * Math.PI * f * t);
                    break;
                case DemoWaveType.Square:
                    v = phase < 0.5 ? 1 : -1;
                    break;
                case DemoWaveType.Triangle:
                    v = phase < 0.5 ? 4 * phase - 1 : 3 - 4 * phase;
                    break;
                case DemoWaveType.RampUp:
                    v = 2 * phase - 1;
                    break;
                case DemoWaveType.RampDown:
                    v = 1 - 2 * phase;
                    break;
                case DemoWaveType.Sinc:
                {
                    double x = (phase - 0.5) * 20 * Math.PI;
                    v = Math.Abs(x) < 1e-12 ? 1 : Math.Sin(x) / x;
                    break;
                }
                case DemoWaveType.Gaussian:
                {
                    double x = (phase - 0.5) * 8;
                    v = 2 * Math.Exp(-x * x) - 1;
                    break;
                }
                case DemoWaveType.HalfSine:
                    v = Math.Abs(Math.Sin(Math.PI * f * t));
                    break;
                case DemoWaveType.DcVoltage:
                    v = 1;
                    break;
                default:
                    v = 0;
                    break;
            }

            return a * v + _offset;
        }
    }
}
