/*
 * Edits the upper bound of the custom phase range. Set clamps every typed or stepped value to
 * between just above the lower bound and 1e6, then calls the base's Changed. Range reports the
 * same limits, recomputed from the lower bound on each read. The option is enabled only while
 * phase rulers are on and the boundary mode is "Custom".
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.Rulers.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Rulers.Phase.Custom
{
    /// <summary>The upper custom phase bound, kept on its side of the other bound.</summary>
    public class PhaseRulersUpperOptionViewModel : PhaseRulersOptionViewModelBase
    {
        public PhaseRulersUpperOptionViewModel(RulersModel model) : base(model)
        {
            Next = new RelayCommand(() => Set(Model.PhaseCustomUpper + 1));
            Previous = new RelayCommand(() => Set(Model.PhaseCustomUpper - 1));
        }

        public override bool IsEnabled => Model.PhaseRulersEnabled && Model.PhaseBoundaryMode == "Custom";

        public EngineeringNumber BoundaryValue
        {
            get => new EngineeringNumber(Model.PhaseCustomUpper, Model.PhaseCustomUnit);
            set { if (value != null) Set(value.Value); }
        }

        public Range<EngineeringNumber> Range =>
            new Range<EngineeringNumber>(new EngineeringNumber(Model.PhaseCustomLower + 1e-9, Model.PhaseCustomUnit), new EngineeringNumber(1e6, Model.PhaseCustomUnit));

        /// <summary>Increases the bound by one.</summary>
        public ICommand Next { get; }

        /// <summary>Decreases the bound by one.</summary>
        public ICommand Previous { get; }

        private void Set(double value)
        {
            // For example, with a lower bound of 0, a typed -5 becomes 1e-9, which keeps the upper
            // bound strictly above the lower.
            Model.PhaseCustomUpper = Math.Max(Model.PhaseCustomLower + 1e-9, Math.Min(1e6, value));
            Changed();
        }
    }
}
