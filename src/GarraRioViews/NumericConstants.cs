/*
 * Groups five static integer values, such as MaxBinsNumber at 999 and EngineeringPrecision at 6.
 */
namespace GarraRioViews
{
    internal static class NumericConstants
    {
        public static int MaxBinsNumber = 999;
        public static int EngineeringPrecision = 6;
        public static int SmallPrecision = 4;
        public static int MinimumFraction = 2;
        public static int ZeroValue = 0;
    }
}
