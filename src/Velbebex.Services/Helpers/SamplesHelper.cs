using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Helpers
{
    /// <summary>The text of a number of samples, as the timebase toolbar shows it.</summary>
    public static class SamplesHelper
    {
        /// <summary>
        /// The number of samples with an SI prefix and the unit S, e.g. 1000000 gives "1 MS". When a
        /// filter leaves a different, non-zero number of samples, that number follows in brackets:
        /// "1 MS (500 kS)".
        /// </summary>
        public static string GetSamplesString(int sampleQuantity, int filteredNumSamples)
        {
            var text = Format(sampleQuantity);
            if (filteredNumSamples > 0 && filteredNumSamples != sampleQuantity)
            {
                text += " (" + Format(filteredNumSamples) + ")";
            }

            return text;
        }

        private static string Format(int samples) => EngineeringNumber.FormatSignificantFigures(samples, "S", 3);
    }
}
