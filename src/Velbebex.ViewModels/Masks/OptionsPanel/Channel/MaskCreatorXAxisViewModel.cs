/*
 * Edits the model's X tolerance in either tolerance unit. The value is read and written straight
 * through the model and wrapped as an EngineeringNumber whose unit is "%" or "s". It is clamped to
 * 0..100 percent or 0..1 second, and the up and down commands move it in steps of 1 percent or
 * 1e-5 seconds. Switching Units changes only how the stored number is read; the number itself is
 * left as it is.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Masks.OptionsPanel.Channel
{
    /// <summary>
    /// The time (X) tolerance of the mask editor, in its chosen units (seconds or percent).
    /// </summary>
    public class MaskCreatorXAxisViewModel : MasksModelViewModelBase
    {
        public MaskCreatorXAxisViewModel(MasksModel model = null) : base(model)
        {
            // The choices are the enum's names, so the Units setter can parse any of them back.
            foreach (string name in Enum.GetNames(typeof(MaskToleranceUnits)))
            {
                UnitChoices.Add(name);
            }
            XAxisDown = new RelayCommand(() => Step(-1));
            XAxisUp = new RelayCommand(() => Step(1));
        }

        public EngineeringNumber XAxisValue
        {
            get => new EngineeringNumber(Model.XTolerance, Unit);
            set
            {
                if (value != null && value.IsValid)
                {
                    // Null or invalid input is ignored. A valid value is clamped, e.g. 150 percent
                    // is stored as 100 and -5 as 0.
                    Model.XTolerance = Math.Max(0, Math.Min(Maximum, value.Value));
                }
            }
        }

        /// <summary>
        /// The range bounds match the clamp used by the setter and by Step.
        /// </summary>
        public Range<EngineeringNumber> XAxisRange => new Range<EngineeringNumber>(new EngineeringNumber(0, Unit), new EngineeringNumber(Maximum, Unit));

        public ICommand XAxisDown { get; }

        public ICommand XAxisUp { get; }

        public ObservableCollection<string> UnitChoices { get; } = new ObservableCollection<string>();

        public string Units
        {
            get => Model.XUnits.ToString();
            set
            {
                // An unrecognised name leaves the units unchanged.
                if (Enum.TryParse(value, out MaskToleranceUnits units))
                {
                    Model.XUnits = units;
                }
            }
        }

        /// <summary>The tolerance can be set while the editor is open.</summary>
        public bool IsAvailable => Model.IsEditorOpen;

        private string Unit => Model.XUnits == MaskToleranceUnits.Percentage ? "%" : "s";

        private double Maximum => Model.XUnits == MaskToleranceUnits.Percentage ? 100 : 1;

        private void Step(int direction)
        {
            double step = Model.XUnits == MaskToleranceUnits.Percentage ? 1 : 1e-5;
            // The current value is first rounded to the step grid, then moved one step and
            // clamped. E.g. 0.000023 s is 2.3 steps, which rounds to 2; up gives 3, stored as
            // 0.00003 s.
            Model.XTolerance = Math.Max(0, Math.Min(Maximum, (Math.Round(Model.XTolerance / step) + direction) * step));
        }
    }
}
