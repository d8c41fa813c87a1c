/*
 * Checks that a range clamps values into its bounds and treats both bounds as inclusive, and that
 * bounds given in reverse order are swapped so Min holds the smaller one.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Xunit;

namespace GarraRio.Tests.Common
{
    public class RangeTests
    {
        [Fact]
        public void ClampKeepsValuesInsideTheBounds()
        {
            var range = new Range<double>(-1, 5);
            Assert.Equal(-1, range.Clamp(-3));
            Assert.Equal(5, range.Clamp(9));
            Assert.Equal(2, range.Clamp(2));
            Assert.True(range.Contains(5));
            // The upper bound is inclusive: 5 is contained and 5.1 is not.
            Assert.False(range.Contains(5.1));
        }

        [Fact]
        public void BoundsGivenBackwardsAreOrdered()
        {
            var range = new Range<EngineeringNumber>(new EngineeringNumber(5f, "V"), new EngineeringNumber(-5f, "V"));
            Assert.Equal(-5f, range.Min.Value);
            Assert.Equal(5f, range.Max.Value);
            Assert.False(range.IsSmallestAbsoluteSet);
            // Bounds of equal size and opposite sign are printed in the short "±5 V" form, after
            // the "{}" literal marker.
            Assert.Equal("{}±5 V", range.ToResourceString());
        }
    }
}
