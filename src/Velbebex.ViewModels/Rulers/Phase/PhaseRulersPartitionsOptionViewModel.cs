/*
 * Edits how many partitions the phase rulers use. Every typed or stepped value passes through Set,
 * which clamps it to 1 to 100 to match Range and then calls the base's Changed.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.Rulers.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Rulers.Phase
{
    /// <summary>Number of partitions the phase rulers divide a cycle into (1 to 100).</summary>
    public class PhaseRulersPartitionsOptionViewModel : PhaseRulersOptionViewModelBase
    {
        public PhaseRulersPartitionsOptionViewModel(RulersModel model) : base(model)
        {
            Next = new RelayCommand(() => Set(Model.PhasePartitions + 1));
            Previous = new RelayCommand(() => Set(Model.PhasePartitions - 1));
        }

        public EngineeringNumber PartitionsValue
        {
            get => new EngineeringNumber((double)Model.PhasePartitions, "");
            // Typed values are rounded to the nearest integer with Math.Round's default to-even
            // rule, so 3.5 gives 4 but 2.5 gives 2.
            set { if (value != null) Set((int)Math.Round(value.Value)); }
        }

        public Range<EngineeringNumber> Range => new Range<EngineeringNumber>(new EngineeringNumber(1.0, ""), new EngineeringNumber(100.0, ""));

        /// <summary>Adds a partition.</summary>
        public ICommand Next { get; }

        /// <summary>Removes a partition.</summary>
        public ICommand Previous { get; }

        private void Set(int value)
        {
            // Previous at 1 stays at 1, and Next at 100 stays at 100.
            Model.PhasePartitions = Math.Max(1, Math.Min(100, value));
            Changed();
        }
    }
}
