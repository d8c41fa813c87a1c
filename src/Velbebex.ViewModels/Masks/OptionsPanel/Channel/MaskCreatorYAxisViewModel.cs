/*
 * Edits the model's Y tolerance the same way as the X tolerance, but with value units. The value
 * is shown with "%" or with the unit of the editor's source channel in the latest buffer, falling
 * back to "V" when there is no buffer or channel. It is clamped to 0..100 in both units and
 * stepped by 1 percent or 0.01 of the channel unit.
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
    /// The value (Y) tolerance of the mask editor, in its chosen units (the channel unit or percent).
    /// </summary>
    public class MaskCreatorYAxisViewModel : MasksModelViewModelBase
    {
        public MaskCreatorYAxisViewModel(MasksModel model = null) : base(model)
        {
            // The choices are the enum's names, so the Units setter can parse any of them back.
            foreach (string name in Enum.GetNames(typeof(MaskToleranceUnits)))
            {
                UnitChoices.Add(name);
            }
            YAxisDown = new RelayCommand(() => Step(-1));
            YAxisUp = new RelayCommand(() => Step(1));
        }

        public EngineeringNumber YAxisValue
        {
            // The unit label indexes the latest buffer's channels by the source letter's offset
            // from 'A', e.g. source "C" reads channel 2.
            get => new EngineeringNumber(Model.YTolerance, Unit);
            set
            {
                if (value != null && value.IsValid)
                {
                    // Null or invalid input is ignored; a valid value is clamped, e.g. 250 is
                    // stored as 100.
                    Model.YTolerance = Math.Max(0, Math.Min(Maximum, value.Value));
                }
            }
        }

        public Range<EngineeringNumber> YAxisRange => new Range<EngineeringNumber>(new EngineeringNumber(0, Unit), new EngineeringNumber(Maximum, Unit));

        public ICommand YAxisDown { get; }

        public ICommand YAxisUp { get; }

        public ObservableCollection<string> UnitChoices { get; } = new ObservableCollection<string>();

        public string Units
        {
            get => Model.YUnits.ToString();
            set
            {
                // An unrecognised name leaves the units as they were.
                if (Enum.TryParse(value, out MaskToleranceUnits units))
                {
                    Model.YUnits = units;
                }
            }
        }

        /// <summary>The tolerance can be set while the editor is open.</summary>
        public bool IsAvailable => Model.IsEditorOpen;

        /// <summary>Percent, or the unit of the source channel in the buffer the mask is made from.</summary>
        private string Unit => Model.YUnits == MaskToleranceUnits.Percentage ? "%" : Model.LatestBuffer?.Channels.ElementAtOrDefault(Model.EditorSource[0] - 'A')?.Unit ?? "V";

        /// <summary>
        /// Both units share the 0..100 bound, used alike by the setter, the range and the step
        /// clamp.
        /// </summary>
        private double Maximum => Model.YUnits == MaskToleranceUnits.Percentage ? 100 : 100;

        private void Step(int direction)
        {
            double step = Model.YUnits == MaskToleranceUnits.Percentage ? 1 : 0.01;
            // E.g. 0.256 with step 0.01 is 25.6 steps, which rounds to 26; down gives 25, stored
            // as 0.25.
            Model.YTolerance = Math.Max(0, Math.Min(Maximum, (Math.Round(Model.YTolerance / step) + direction) * step));
        }
    }
}
