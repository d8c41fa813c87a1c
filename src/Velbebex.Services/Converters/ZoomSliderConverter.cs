using Velbebex.Common.Types.Engineering;
using Velbebex.Services.Engineering;

namespace Velbebex.Services.Converters
{
    /// <summary>Zoom factors to zoom-slider positions (1-2-5 steps) and back.</summary>
    public static class ZoomSliderConverter
    {
        public static double ConvertUp(EngineeringNumber zoom)
        {
            return zoom == null ? 0 : OneTwoFiveScaler.ScaleValueToIndex(zoom.Value);
        }

        /// <summary>The zoom factor at a slider position, snapped to the nearest 1-2-5 step.</summary>
        public static EngineeringNumber ConvertBack(double position)
        {
            double snapped = System.Math.Max(0, System.Math.Round(position));
            return new EngineeringNumber(OneTwoFiveScaler.IndexToScaleValue(snapped), "");
        }
    }
}
