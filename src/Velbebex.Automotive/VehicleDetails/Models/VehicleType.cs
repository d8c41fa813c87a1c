namespace Velbebex.Automotive.VehicleDetails.Models
{
    /// <summary>The kind of vehicle under test; a Vessel has a hull ID, an IMO number and nautical miles.</summary>
    public enum VehicleType
    {
        Car,
        Van,
        Truck,
        Bus,
        Motorcycle,
        Agricultural,
        Vessel,
        Other
    }
}
