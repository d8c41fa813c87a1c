using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.VehicleDetails.Properties
{
    /// <summary>
    /// The engine capacity in cubic inches, converted from and to the litres kept in the details
    /// (2.0 litres show as about 122 cubic inches). The steps go by one cubic inch.
    /// </summary>
    public class VehicleDetailsCapacityCubicInchesViewModel : VehicleDetailsViewModelBase
    {
        public VehicleDetailsCapacityCubicInchesViewModel(VehicleDetailsDraft draft) : base(draft)
        {
            Range = new Range<EngineeringNumber>(new EngineeringNumber(0.0, "in³"),
                new EngineeringNumber(Math.Round(EngineCapacity.LitresToCubicInches(30)), "in³"));
            NextValue = new RelayCommand(() => SetCubicInches(Math.Round(CubicInchesValue) + 1));
            PreviousValue = new RelayCommand(() => SetCubicInches(Math.Round(CubicInchesValue) - 1));
        }

        /// <summary>The capacity in cubic inches, rounded to a tenth.</summary>
        public double CubicInchesValue =>
            Math.Round(EngineCapacity.LitresToCubicInches(Draft.GetNumber(VehicleDetailsFields.EngineCapacity)), 1);

        public EngineeringNumber CubicInches
        {
            get => new EngineeringNumber(CubicInchesValue, "in³");
            set
            {
                if (value != null) SetCubicInches(value.Value);
            }
        }

        public Range<EngineeringNumber> Range { get; }

        public ICommand NextValue { get; }

        public ICommand PreviousValue { get; }

        private void SetCubicInches(double cubicInches)
        {
            var litres = EngineCapacity.CubicInchesToLitres(Math.Max(0, Math.Min(Range.Max.Value, cubicInches)));
            Draft.SetNumber(VehicleDetailsFields.EngineCapacity, Math.Round(litres, 3), "G6");
        }
    }
}
