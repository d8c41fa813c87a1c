/*
 * Holds the fields every vehicle has, over a shared draft. VIN and registration read and write the
 * draft directly, while mileage, hours and test conditions are child view models over the same
 * draft that this class creates and disposes. It also turns the draft's FieldChanged event into a
 * stream of parsed vehicle types.
 */
using System;
using System.Reactive.Linq;
using Velbebex.Automotive.VehicleDetails.Models;
using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// The details every vehicle has: VIN (or hull id), registration mark, mileage, hours and
    /// test conditions; the labels follow the vehicle type.
    /// </summary>
    public class CommonDetailsViewModel : VehicleDetailsViewModelBase
    {
        public CommonDetailsViewModel(VehicleDetailsDraft draft) : base(draft)
        {
            MileageVm = new MileageViewModel(Draft);
            HoursVm = new HoursViewModel(Draft);
            TestConditionsVm = new TestConditionsAutoCompleteListBoxViewModel(Draft);
            // The handler is attached only while something subscribes to the observable. A null
            // field name is let through along with a VehicleType change, and each yields the
            // freshly parsed type; DistinctUntilChanged then drops repeats, so two changes that
            // both resolve to Car emit once.
            VehicleTypeChanged = Observable.FromEvent<string>(h => Draft.FieldChanged += h, h => Draft.FieldChanged -= h)
                .Where(f => f == null || f == VehicleDetailsFields.VehicleType)
                .Select(_ => VehicleType)
                .DistinctUntilChanged();
        }

        public MileageViewModel MileageVm { get; }

        public HoursViewModel HoursVm { get; }

        public TestConditionsAutoCompleteListBoxViewModel TestConditionsVm { get; }

        /// <summary>
        /// A stored value that does not parse as a VehicleType, including an empty one, is reported
        /// as Car.
        /// </summary>
        public VehicleType VehicleType =>
            Enum.TryParse(Draft[VehicleDetailsFields.VehicleType], out VehicleType type) ? type : VehicleType.Car;

        /// <summary>The vehicle type after each change.</summary>
        public IObservable<VehicleType> VehicleTypeChanged { get; }

        public string Vin
        {
            get => Draft[VehicleDetailsFields.Vin];
            set => Draft[VehicleDetailsFields.Vin] = value;
        }

        public string Vrm
        {
            get => Draft[VehicleDetailsFields.Vrm];
            set => Draft[VehicleDetailsFields.Vrm] = value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MileageVm.Dispose();
                HoursVm.Dispose();
                TestConditionsVm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
