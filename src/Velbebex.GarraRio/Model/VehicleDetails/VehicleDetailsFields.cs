/*
 * Holds the vehicle detail field names as string constants, the subset of them that a save needs,
 * and fixed lists of text choices for several fields. Every member is static and set once when the
 * type is initialised, so all callers share the same lists. The choice lists hold plain strings,
 * so even numbers such as cylinder counts are kept as text.
 */
using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.VehicleDetails
{
    /// <summary>The names of the vehicle detail fields, and the ones a save requires.</summary>
    public static class VehicleDetailsFields
    {
        /// <summary>
        /// Each constant's value is exactly its own identifier, so a field name written as a
        /// literal matches the constant under an ordinal comparison.
        /// </summary>
        public const string VehicleType = "VehicleType";
        public const string Make = "Make";
        public const string Model = "Model";
        public const string Generation = "Generation";
        public const string Year = "Year";
        public const string VehicleId = "VehicleId";
        public const string Vin = "Vin";
        public const string Vrm = "Vrm";
        public const string Transmission = "Transmission";
        public const string TestConditions = "TestConditions";
        public const string PowerTrain = "PowerTrain";
        public const string PrimaryFuelType = "PrimaryFuelType";
        public const string SecondaryFuelType = "SecondaryFuelType";
        public const string EngineCode = "EngineCode";
        public const string EngineCapacity = "EngineCapacity";
        public const string Cylinders = "Cylinders";
        public const string Configuration = "Configuration";
        public const string EcuMake = "EcuMake";
        public const string EcuModel = "EcuModel";
        public const string Mileage = "Mileage";
        public const string MileageUnits = "MileageUnits";
        public const string Hours = "Hours";
        public const string NumberOfMotors = "NumberOfMotors";
        public const string TotalPower = "TotalPower";
        public const string TotalPowerUnits = "TotalPowerUnits";
        public const string BatteryCapacity = "BatteryCapacity";
        public const string BatteryVoltage = "BatteryVoltage";

        /// <summary>
        /// The fields a save with vehicle details requires, by the names the views mark as
        /// required. The engine capacity is in litres.
        /// </summary>
        public static readonly IReadOnlyList<string> Required = new[] { Make, Model, Year, PrimaryFuelType, EngineCapacity };

        /// <summary>
        /// FuelTypes and Transmissions start with "None", while PowerTrains has no such entry. A
        /// caller taking index 0 therefore gets "None" from the first two and "Combustion" from
        /// PowerTrains.
        /// </summary>
        public static readonly IReadOnlyList<string> FuelTypes = new[] { "None", "Petrol", "Diesel", "LPG", "CNG", "Hydrogen", "Electric", "Other" };

        public static readonly IReadOnlyList<string> Transmissions = new[] { "None", "Manual", "Automatic", "CVT", "DualClutch", "Other" };

        public static readonly IReadOnlyList<string> PowerTrains = new[] { "Combustion", "Hybrid", "PluginHybrid", "Electric" };

        public static readonly IReadOnlyList<string> MileageUnitChoices = new[] { "Miles", "Kilometres" };

        public static readonly IReadOnlyList<string> PowerUnitChoices = new[] { "kW", "hp" };

        /// <summary>
        /// Motor counts are the strings "1" to "4", so a caller that needs a number must parse the
        /// chosen item.
        /// </summary>
        public static readonly IReadOnlyList<string> NumberOfMotorsChoices = new[] { "1", "2", "3", "4" };

        /// <summary>
        /// The cylinder counts are not a continuous range; a count such as 7 or 9 is not in the
        /// list.
        /// </summary>
        public static readonly IReadOnlyList<string> CylinderChoices = new[] { "1", "2", "3", "4", "5", "6", "8", "10", "12", "16" };

        public static readonly IReadOnlyList<string> ConfigurationChoices = new[] { "Inline", "V", "Flat", "W", "Rotary" };

        /// <summary>
        /// Three of these choices contain a space ("Road test", "Cold start", "Hot start"), unlike
        /// every other list here.
        /// </summary>
        public static readonly IReadOnlyList<string> TestConditionChoices = new[] { "Idle", "Cranking", "Cruising", "Acceleration", "Deceleration", "Road test", "Cold start", "Hot start" };

        public static readonly IReadOnlyList<string> EcuMakeChoices = new[] { "Bosch", "Continental", "Delphi", "Denso", "Hitachi", "Magneti Marelli", "Siemens", "Visteon" };
    }
}
