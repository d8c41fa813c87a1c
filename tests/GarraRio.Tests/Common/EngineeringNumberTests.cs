/*
 * Checks that text with SI prefixes parses to a value and unit, that bad text is rejected with a
 * null result, that numbers format with significant figures or decimal places, and that equality
 * and ordering look at both the value and the unit. The constructor pins the thread culture to
 * invariant so parsing and formatting do not depend on the host's locale.
 */
using System.Globalization;
using System.Threading;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.Services.Engineering;
using Velbebex.Services.Engineering.NumberFormat;
using Xunit;

namespace GarraRio.Tests.Common
{
    public class EngineeringNumberTests
    {
        public EngineeringNumberTests()
        {
            // xUnit builds a new instance for each test, so every test runs under the invariant
            // culture. "4.7" therefore always reads with a dot, and the "1,5" case tests comma
            // handling apart from any locale.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// The unit argument decides how a trailing letter is read. In "5 m" with unit "m", the m
        /// is the unit itself and the value is 5. In "5 mm", the first m is milli, so the value is
        /// 0.005.
        /// </summary>
        [Theory]
        [InlineData("4.7k", "V", 4700)]
        [InlineData("4.7 kV", "V", 4700)]
        [InlineData("1 ms", "s", 0.001)]
        [InlineData("10u", "A", 0.00001)]
        [InlineData("-2.5", "V", -2.5)]
        [InlineData("3M", "Hz", 3000000)]
        [InlineData("5 m", "m", 5)]
        [InlineData("5 mm", "m", 0.005)]
        [InlineData("1,5", "V", 1.5)]
        public void ParsesPrefixedText(string text, string unit, double expected)
        {
            Assert.True(EngineeringParser.TryParseString(text, unit, out var number));
            // The value is compared to six decimal places, so small float rounding in cases such
            // as 10u = 0.00001 does not fail the test.
            Assert.Equal(expected, number.Value, 6);
            Assert.Equal(unit, number.Unit);
        }

        [Theory]
        [InlineData("")]
        [InlineData("abc")]
        [InlineData("4.7x")]
        [InlineData("4.7 kA")]
        [InlineData("1..2")]
        public void RejectsInvalidText(string text)
        {
            Assert.False(EngineeringParser.TryParseString(text, "V", out var number));
            // On failure the out value is null, not a default number.
            Assert.Null(number);
        }

        [Fact]
        public void FormatsWithSignificantFiguresAndPrefix()
        {
            Assert.Equal("4.7 kV", new EngineeringNumber(4700f, "V").ToString(3));
            // The second argument keeps trailing zeros, so three significant figures of 4700 give
            // "4.70" instead of "4.7".
            Assert.Equal("4.70 kV", new EngineeringNumber(4700f, "V").ToString(3, true));
            Assert.Equal("1 ms", new EngineeringNumber(0.001, "s").ToString());
            Assert.Equal("1 µs", new EngineeringNumber(1e-6, "s").ToString());
            // Rounded to three significant figures, 999.96 becomes 1000, which then moves up to
            // the k prefix: "1 kV" rather than "1000 V".
            Assert.Equal("1 kV", new EngineeringNumber(999.96f, "V").ToString(3));
            // The "{}" prefix is the literal marker that the localizer strips in BindingTests, so
            // this text is shown as it is and not looked up as a key.
            Assert.Equal("{}4.7 kV", new EngineeringNumber(4700f, "V").ToResourceString());
        }

        [Fact]
        public void FormatsWithDecimalPlaces()
        {
            // Three fixed decimal places; "--" is the text returned when the number is null.
            var format = NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(3, "--");
            Assert.Equal("4.712 kV", format.GetFormattedCalculatorValueAndUnit(new EngineeringNumber(4712f, "V")));
            Assert.Equal("--", format.GetFormattedCalculatorValueAndUnit(null));
            var figures = NumberFormatSignificantFigures.CreateSignificantFigures(() => 2, "--");
            // Two significant figures of 4712 give 4700, returned as a number rather than text.
            Assert.Equal(4700, figures.GetFormattedValue(new EngineeringNumber(4712f, "V")), 3);
        }

        [Fact]
        public void EqualityComparesValueAndUnit()
        {
            // A float 1f and a double 1.0 compare equal, so equality does not depend on which
            // constructor was used. Equal values with different units are unequal.
            Assert.True(new EngineeringNumber(1f, "V") == new EngineeringNumber(1.0, "V"));
            Assert.True(new EngineeringNumber(1f, "V") != new EngineeringNumber(1f, "A"));
            Assert.True(new EngineeringNumber(1f, "V") < new EngineeringNumber(2f, "V"));
        }
    }
}
