/*
 * Backs the numeric option kinds. It turns the option's presets into item view models, exposes the
 * current value and the range in the given unit, and provides Previous and Next commands that move
 * to the neighbouring preset, or by one when there are no presets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>A numeric option: value, range, presets, and Previous/Next that step through the presets (or by one).</summary>
    public abstract class NumericAdvancedOptionViewModelBase : AdvancedOptionViewModelBase
    {
        protected NumericAdvancedOptionViewModelBase(DecoderOption option, string unit) : base(option)
        {
            Unit = unit;
            Previous = new RelayCommand(() => Step(-1));
            Next = new RelayCommand(() => Step(1));
            // Each item compares against and writes Option.NumberValue directly, so the list keeps
            // no selection state of its own.
            Presets = option.Presets.Select(p => new AdvancedOptionItemViewModel(new EngineeringNumber(p, unit), () => Option.NumberValue == p, () => Option.NumberValue = p)).ToList();
        }

        protected string Unit { get; }

        public ICommand Previous { get; }

        public ICommand Next { get; }

        public IReadOnlyList<AdvancedOptionItemViewModel> Presets { get; }

        public bool HasChoices => Presets.Count > 0;

        public Range<EngineeringNumber> Range => new Range<EngineeringNumber>(new EngineeringNumber(Option.Min, Unit), new EngineeringNumber(Option.Max, Unit));

        public EngineeringNumber CurrentValue
        {
            get => new EngineeringNumber(Option.NumberValue, Unit);
            set
            {
                // Null or invalid input is ignored, and the option keeps its value.
                if (value == null || !value.IsValid) return;
                Option.NumberValue = value.Value;
            }
        }

        private void Step(int direction)
        {
            double v = Option.NumberValue;
            var presets = Option.Presets;
            if (presets.Count > 0)
            {
                // Picks the nearest preset strictly beyond the current value, using a 1e-9 margin.
                // For example, with presets 9600, 19200 and 115200 and a value of 10000, Next
                // gives 19200 and Previous gives 9600. At 115200, Next finds no larger preset and
                // stays at the maximum.
                var next = direction > 0 ? presets.Where(p => p > v + 1e-9).DefaultIfEmpty(presets.Max()).Min() : presets.Where(p => p < v - 1e-9).DefaultIfEmpty(presets.Min()).Max();
                Option.NumberValue = next;
            }
            else
            {
                // Without presets the value moves by exactly one, and no Min or Max check is made
                // here.
                Option.NumberValue = v + direction;
            }

            // Every preset re-reads IsSelected, because the selected preset may have changed.
            foreach (var p in Presets) p.Invalidate();
        }
    }
}
