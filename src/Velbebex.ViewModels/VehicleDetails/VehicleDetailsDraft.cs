using System;
using System.Globalization;
using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// The vehicle details being edited in a vehicle details dialog, shared by all of its view
    /// models; OK puts them into <see cref="VehicleDetailsModel.Current"/>.
    /// </summary>
    public sealed class VehicleDetailsDraft
    {
        private VehicleDetailsData _data;

        public VehicleDetailsDraft(VehicleDetailsData data = null)
        {
            _data = data?.Clone() ?? new VehicleDetailsData();
        }

        /// <summary>Raised with the field's name after it changed; null after all may have changed.</summary>
        public event Action<string> FieldChanged;

        /// <summary>A copy of the details as they stand.</summary>
        public VehicleDetailsData Data => _data.Clone();

        public string this[string field]
        {
            get => _data[field];
            set
            {
                var old = _data[field];
                _data[field] = value;
                if (old != _data[field]) FieldChanged?.Invoke(field);
            }
        }

        /// <summary>The field as a number; <paramref name="fallback"/> when it holds none.</summary>
        public double GetNumber(string field, double fallback = 0) =>
            double.TryParse(_data[field], NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : fallback;

        /// <summary>Sets the field to the number; a negative or non-finite number clears it.</summary>
        public void SetNumber(string field, double value, string format = "R") =>
            this[field] = double.IsNaN(value) || double.IsInfinity(value) || value <= 0
                ? string.Empty
                : value.ToString(format, CultureInfo.InvariantCulture);

        /// <summary>Replaces every field.</summary>
        public void Load(VehicleDetailsData data)
        {
            _data = data?.Clone() ?? new VehicleDetailsData();
            FieldChanged?.Invoke(null);
        }
    }
}
