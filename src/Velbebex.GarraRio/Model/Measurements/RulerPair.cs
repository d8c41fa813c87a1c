using System;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>
    /// Two rulers on one axis (time rulers of a view, or signal rulers of a channel): their
    /// positions, which are active, Δ and 1/Δ, and Lock, which keeps Δ when one ruler moves.
    /// </summary>
    public class RulerPair
    {
        private double _first;
        private double _second;
        private string _mode = "Off";

        public RulerPair(int channelIndex, string name, string unit)
        {
            ChannelIndex = channelIndex;
            Name = name;
            Unit = unit;
        }

        /// <summary>Channel index for signal rulers; -1 for the time rulers.</summary>
        public int ChannelIndex { get; }
        public string Name { get; set; }
        public string Unit { get; set; }

        /// <summary>Off, First, Both (the state choices of the rulers panel).</summary>
        public string Mode
        {
            get => _mode;
            set
            {
                if (value == null || value == _mode) return;
                _mode = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsFirstActive => Mode == "First" || Mode == "Both";
        public bool IsSecondActive => Mode == "Both";
        public bool IsLocked { get; set; }

        public event EventHandler Changed;

        public double First
        {
            get => _first;
            set
            {
                if (IsLocked) _second += value - _first;
                _first = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public double Second
        {
            get => _second;
            set
            {
                if (IsLocked) _first += value - _second;
                _second = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public double Delta => _second - _first;

        /// <summary>1/|Δ|, the frequency of the time rulers; NaN when Δ is zero.</summary>
        public double InverseDelta => Delta == 0 ? double.NaN : 1.0 / Math.Abs(Delta);

        public void Reset()
        {
            _mode = "Off";
            IsLocked = false;
            _first = _second = 0;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
