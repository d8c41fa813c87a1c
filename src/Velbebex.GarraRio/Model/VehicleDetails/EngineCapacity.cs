namespace Velbebex.GarraRio.Model.VehicleDetails
{
    /// <summary>Engine capacity in litres and cubic inches (1 litre = 61.0237 cubic inches).</summary>
    public static class EngineCapacity
    {
        public const double CubicInchesPerLitre = 61.0237440947323;

        public static double LitresToCubicInches(double litres) => litres * CubicInchesPerLitre;

        public static double CubicInchesToLitres(double cubicInches) => cubicInches / CubicInchesPerLitre;
    }
}
