/*
 * Lets TypeConverter users turn strings into EngineeringNumber values and back. This class handles
 * only the string direction itself and leaves every other type to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.Helpers.TypeConverters
{
    /// <summary>
    /// Converts between text ("2.5 mV", "10k") and <see cref="EngineeringNumber"/>.
    /// </summary>
    public class EngineeringNumberTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) =>
            destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // Text that does not parse yields null instead of an exception. The culture
                // argument is not passed to the parse.
                return EngineeringNumber.TryParse(text, string.Empty, out var number) ? number : null;
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is EngineeringNumber number) return number.ToString();
            // Any other value or destination goes to the base converter, which throws
            // NotSupportedException when it cannot convert.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
