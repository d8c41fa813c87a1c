using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// Base of a vehicle detail entered as a number in a calculator entry: the value (empty field:
    /// zero) and the range it may take.
    /// </summary>
    public abstract class VehicleDetailsNumberViewModelBase : VehicleDetailsViewModelBase
    {
        private readonly string _field;
        private readonly string _unit;

        protected VehicleDetailsNumberViewModelBase(VehicleDetailsDraft draft, string field, double min, double max, string unit = "")
            : base(draft)
        {
            _field = field;
            _unit = unit;
            NumberRange = new Range<EngineeringNumber>(new EngineeringNumber(min, unit), new EngineeringNumber(max, unit));
        }

        protected Range<EngineeringNumber> NumberRange { get; }

        protected EngineeringNumber Number
        {
            get => new EngineeringNumber(Draft.GetNumber(_field), _unit);
            set
            {
                if (value == null) return;
                var v = System.Math.Max(NumberRange.Min.Value, System.Math.Min(NumberRange.Max.Value, (double)value.Value));
                Draft.SetNumber(_field, v, "G6");
            }
        }
    }
}
