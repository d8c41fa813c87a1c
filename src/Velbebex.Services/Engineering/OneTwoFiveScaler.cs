using System;

namespace Velbebex.Services.Engineering
{
    /// <summary>
    /// Maps 1-2-5 values to slider positions and back: 1 → 0, 2 → 1, 5 → 2, 10 → 3, 20 → 4 …
    /// Values between the steps map to fractional positions (log scale within a step).
    /// </summary>
    public static class OneTwoFiveScaler
    {
        private static readonly double[] Steps = { 1, 2, 5, 10 };

        public static double ScaleValueToIndex(double value)
        {
            if (value <= 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return 0;
            }

            double decade = Math.Floor(Math.Log10(value) + 1e-9);
            double mantissa = value / Math.Pow(10, decade);
            int i = 0;
            while (i < 2 && mantissa >= Steps[i + 1] * (1 - 1e-9)) i++;
            double frac = Math.Log(mantissa / Steps[i]) / Math.Log(Steps[i + 1] / Steps[i]);
            return decade * 3 + i + Math.Max(0, Math.Min(1, frac));
        }

        public static double IndexToScaleValue(double index)
        {
            double whole = Math.Floor(index + 1e-9);
            int decade = (int)Math.Floor(whole / 3);
            int i = (int)(whole - decade * 3);
            double frac = index - whole;
            double value = Steps[i] * Math.Pow(Steps[i + 1] / Steps[i], frac) * Math.Pow(10, decade);
            return Math.Round(value, 9);
        }
    }
}
