/*
 * Presents the power train fields of a shared draft. Choice fields read through Choice against
 * fixed lists and write the chosen string straight into the draft, free-text fields pass through
 * unchanged, and numeric and auto-complete fields are child view models over the same draft that
 * this class creates and disposes. Whether the engine and motor parts show is worked out on each
 * read from the current power train string.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.ViewModels.VehicleDetails.Properties;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// The power train: its kind, fuels, transmission, engine (code, capacity in litres and cubic
    /// inches kept converted, cylinders, configuration, ECU) and for electric drives the motors,
    /// power and battery. Which parts show follows the kind of power train.
    /// </summary>
    public class PowerTrainDetailsViewModel : VehicleDetailsViewModelBase
    {
        public PowerTrainDetailsViewModel(VehicleDetailsDraft draft) : base(draft)
        {
            // Every child gets this same draft, so they all read and write one shared set of
            // fields.
            LitresViewModel = new VehicleDetailsCapacityLitresViewModel(Draft);
            CubicInchesViewModel = new VehicleDetailsCapacityCubicInchesViewModel(Draft);
            CylindersVm = new CylindersAutoCompleteListBoxViewModel(Draft);
            ConfigurationVm = new ConfigurationAutoCompleteListBoxViewModel(Draft);
            EcuMakeVm = new EcuMakeAutoCompleteListBoxViewModel(Draft);
            TotalPowerVm = new TotalPowerViewModel(Draft);
            BatteryCapacityVm = new BatteryCapacityViewModel(Draft);
            BatteryVoltageVm = new BatteryVoltageViewModel(Draft);
        }

        /// <summary>
        /// Each choice list is built once, when the object is created, from its field table.
        /// </summary>
        public ObservableCollection<string> PowerTrainChoices { get; } = Choices(VehicleDetailsFields.PowerTrains);

        public ObservableCollection<string> FuelTypeChoices { get; } = Choices(VehicleDetailsFields.FuelTypes);

        public ObservableCollection<string> TransmissionChoices { get; } = Choices(VehicleDetailsFields.Transmissions);

        public ObservableCollection<string> NumberOfMotorsChoices { get; } = Choices(VehicleDetailsFields.NumberOfMotorsChoices);

        public string PowerTrain
        {
            // Setters store the given string as is; only reads go through Choice with the matching
            // list.
            get => Choice(VehicleDetailsFields.PowerTrain, PowerTrainChoices);
            set => Draft[VehicleDetailsFields.PowerTrain] = value;
        }

        public string PrimaryFuel
        {
            get => Choice(VehicleDetailsFields.PrimaryFuelType, FuelTypeChoices);
            set => Draft[VehicleDetailsFields.PrimaryFuelType] = value;
        }

        /// <summary>
        /// Primary and secondary fuels share FuelTypeChoices, so both are offered the same options
        /// and nothing here prevents them being equal.
        /// </summary>
        public string SecondaryFuel
        {
            get => Choice(VehicleDetailsFields.SecondaryFuelType, FuelTypeChoices);
            set => Draft[VehicleDetailsFields.SecondaryFuelType] = value;
        }

        public string Transmission
        {
            get => Choice(VehicleDetailsFields.Transmission, TransmissionChoices);
            set => Draft[VehicleDetailsFields.Transmission] = value;
        }

        public string NumberOfMotors
        {
            get => Choice(VehicleDetailsFields.NumberOfMotors, NumberOfMotorsChoices);
            set => Draft[VehicleDetailsFields.NumberOfMotors] = value;
        }

        public string EngineCode
        {
            get => Draft[VehicleDetailsFields.EngineCode];
            set => Draft[VehicleDetailsFields.EngineCode] = value;
        }

        public string EcuModel
        {
            get => Draft[VehicleDetailsFields.EcuModel];
            set => Draft[VehicleDetailsFields.EcuModel] = value;
        }

        /// <summary>
        /// Both tests compare exact strings. An empty or unknown power train therefore counts as
        /// having both an engine and a motor and shows every part; only "Electric" hides the engine
        /// parts and only "Combustion" hides the motor parts.
        /// </summary>
        private bool HasEngine => PowerTrain != "Electric";

        private bool HasMotor => PowerTrain != "Combustion";

        /// <summary>
        /// These flags hold no state; each read derives them from PowerTrain through HasEngine or
        /// HasMotor.
        /// </summary>
        public bool IsCapacityVisible => HasEngine;

        public bool IsCylindersVisible => HasEngine;

        public bool IsConfigurationVisible => HasEngine;

        public bool IsNumberOfMotorsVisible => HasMotor;

        public bool IsBatteryCapacityVisible => HasMotor;

        public bool IsBatteryVoltageVisible => HasMotor;

        public VehicleDetailsCapacityLitresViewModel LitresViewModel { get; }

        public VehicleDetailsCapacityCubicInchesViewModel CubicInchesViewModel { get; }

        public CylindersAutoCompleteListBoxViewModel CylindersVm { get; }

        public ConfigurationAutoCompleteListBoxViewModel ConfigurationVm { get; }

        public EcuMakeAutoCompleteListBoxViewModel EcuMakeVm { get; }

        public TotalPowerViewModel TotalPowerVm { get; }

        public BatteryCapacityViewModel BatteryCapacityVm { get; }

        public BatteryVoltageViewModel BatteryVoltageVm { get; }

        /// <summary>
        /// Every child created in the constructor is disposed here when disposing is true, before
        /// the base class is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                LitresViewModel.Dispose();
                CubicInchesViewModel.Dispose();
                CylindersVm.Dispose();
                ConfigurationVm.Dispose();
                EcuMakeVm.Dispose();
                TotalPowerVm.Dispose();
                BatteryCapacityVm.Dispose();
                BatteryVoltageVm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
