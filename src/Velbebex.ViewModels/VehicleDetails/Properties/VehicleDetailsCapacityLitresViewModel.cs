using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.VehicleDetails.Properties
{
    /// <summary>
    /// The engine capacity in litres (the field kept); the cubic inches view shows the same
    /// capacity converted. The steps go by 0.1 litre.
    /// </summary>
    public class VehicleDetailsCapacityLitresViewModel : VehicleDetailsNumberViewModelBase
    {
        public const double Step = 0.1;

        public VehicleDetailsCapacityLitresViewModel(VehicleDetailsDraft draft)
            : base(draft, VehicleDetailsFields.EngineCapacity, 0, 30, "L")
        {
            NextValue = new RelayCommand(() => SetLitres(Math.Round(Draft.GetNumber(VehicleDetailsFields.EngineCapacity) / Step) * Step + Step));
            PreviousValue = new RelayCommand(() => SetLitres(Math.Round(Draft.GetNumber(VehicleDetailsFields.EngineCapacity) / Step) * Step - Step));
        }

        public EngineeringNumber Litres
        {
            get => Number;
            set => Number = value;
        }

        /// <summary>Steps of 0.1 litre (smallest step), so the calculator offers mL and L only.</summary>
        public Range<EngineeringNumber> Range => new Range<EngineeringNumber>(NumberRange.Min, NumberRange.Max, new EngineeringNumber(Step, "L"));

        public ICommand NextValue { get; }

        public ICommand PreviousValue { get; }

        private void SetLitres(double litres) =>
            Draft.SetNumber(VehicleDetailsFields.EngineCapacity, Math.Round(Math.Max(0, Math.Min(30, litres)), 3), "G6");
    }
}
