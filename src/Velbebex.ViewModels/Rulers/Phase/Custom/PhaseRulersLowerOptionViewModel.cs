/*
 * Edits the lower bound of the custom phase range in the rulers model. Every change, typed or
 * stepped, goes through Set, which clamps the value to between -1e6 and just below the upper bound
 * and then calls the base's Changed. Range reports the same limits, recomputed from the upper
 * bound on each read. The option is enabled only while phase rulers are on and the boundary mode
 * is "Custom".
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
    /// <summary>The lower custom phase bound, kept on its side of the other bound.</summary>
    public class PhaseRulersLowerOptionViewModel : PhaseRulersOptionViewModelBase
    {
        public PhaseRulersLowerOptionViewModel(RulersModel model) : base(model)
        {
            // Steps of one still pass through Set; with an upper bound of 180, Next from 179.5
            // gives 180 - 1e-9.
            Next = new RelayCommand(() => Set(Model.PhaseCustomLower + 1));
            Previous = new RelayCommand(() => Set(Model.PhaseCustomLower - 1));
        }

        public override bool IsEnabled => Model.PhaseRulersEnabled && Model.PhaseBoundaryMode == "Custom";

        public EngineeringNumber BoundaryValue
        {
            get => new EngineeringNumber(Model.PhaseCustomLower, Model.PhaseCustomUnit);
            set { if (value != null) Set(value.Value); }
        }

        public Range<EngineeringNumber> Range =>
            new Range<EngineeringNumber>(new EngineeringNumber(-1e6, Model.PhaseCustomUnit), new EngineeringNumber(Model.PhaseCustomUpper - 1e-9, Model.PhaseCustomUnit));

        /// <summary>Increases the bound by one.</summary>
        public ICommand Next { get; }

        /// <summary>Decreases the bound by one.</summary>
        public ICommand Previous { get; }

        private void Set(double value)
        {
            Model.PhaseCustomLower = Math.Max(-1e6, Math.Min(Model.PhaseCustomUpper - 1e-9, value));
            Changed();
        }
    }
}
