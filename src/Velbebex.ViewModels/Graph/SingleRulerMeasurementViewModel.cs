/*
 * Presents one RulerPair as a table row: the two ruler values and their difference as engineering
 * numbers in the pair's unit, null for inactive rulers. Edits are clamped into the row's range.
 * Every Changed of the pair is passed to Invalidate, and the lock command toggles the pair's
 * IsLocked.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// One row of the rulers table: ruler 1 and ruler 2 (editable), Δ, and Lock, which keeps Δ when
    /// a ruler moves. Wraps one <see cref="RulerPair"/>.
    /// </summary>
    public class SingleRulerMeasurementViewModel : ViewModelBase
    {
        /// <summary>
        /// Palette for channel rows, chosen by the channel index modulo its length.
        /// </summary>
        private static readonly Color[] Colours =
        {
            Color.FromArgb(0x1E, 0x5A, 0xFF), Color.FromArgb(0xE6, 0x1E, 0x1E), Color.FromArgb(0x1E, 0xA0, 0x1E), Color.FromArgb(0xD2, 0xB4, 0x00)
        };

        private int _significantFigures = 4;

        public SingleRulerMeasurementViewModel(RulerPair rulers, double min, double max)
        {
            Rulers = rulers;
            Min = min;
            Max = max;
            LockCommand = new RelayCommand(() =>
            {
                Rulers.IsLocked = !Rulers.IsLocked;
                // IsLocked reads the pair, so it is raised by hand after the toggle.
                RaisePropertyChanged(nameof(IsLocked));
            });
            Rulers.Changed += OnChanged;
        }

        public RulerPair Rulers { get; }

        /// <summary>The range the rulers can take.</summary>
        public double Min { get; set; }
        public double Max { get; set; }

        /// <summary>Channel index; the time rulers use -1 and sort first.</summary>
        public int ChannelIndex => Rulers.ChannelIndex;

        /// <summary>
        /// Channel 5 with four colours takes entry 1; the time rulers are always grey.
        /// </summary>
        public Color Color => ChannelIndex < 0 ? Color.Gray : Colours[ChannelIndex % Colours.Length];

        public EngineeringNumber First
        {
            get => Rulers.IsFirstActive ? new EngineeringNumber(Rulers.First, Rulers.Unit) : null;
            // A null edit is ignored and other values are clamped to [Min, Max]. For example, 2500
            // with Min −1000 and Max 1000 stores 1000.
            set { if (value != null) Rulers.First = Math.Max(Min, Math.Min(Max, value.Value)); }
        }

        public EngineeringNumber Second
        {
            get => Rulers.IsSecondActive ? new EngineeringNumber(Rulers.Second, Rulers.Unit) : null;
            set { if (value != null) Rulers.Second = Math.Max(Min, Math.Min(Max, value.Value)); }
        }

        /// <summary>
        /// Built fresh on each read from the current Min, Max and unit, so changing Min or Max is
        /// reflected on the next read.
        /// </summary>
        public Range<EngineeringNumber> Range => new Range<EngineeringNumber>(new EngineeringNumber(Min, Rulers.Unit), new EngineeringNumber(Max, Rulers.Unit));

        /// <summary>Δ = ruler 2 − ruler 1.</summary>
        public EngineeringNumber Diff => AreBothActive ? new EngineeringNumber(Rulers.Delta, Rulers.Unit) : null;

        public int SignificantFigures
        {
            get => _significantFigures;
            set => SetProperty(ref _significantFigures, value);
        }

        public bool IsLocked => Rulers.IsLocked;
        public bool IsFirstActive => Rulers.IsFirstActive;
        public bool IsSecondActive => Rulers.IsSecondActive;
        public bool IsActive => Rulers.IsFirstActive || Rulers.IsSecondActive;
        public bool AreBothActive => Rulers.IsFirstActive && Rulers.IsSecondActive;

        public ICommand LockCommand { get; }

        private void OnChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes so the pair no longer calls into a disposed row.
            if (disposing) Rulers.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
