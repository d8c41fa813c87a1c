// Polyfill: net48 lacks a public NotNullWhenAttribute.
namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// States that an out parameter is not null when the method returns <see cref="ReturnValue"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    internal sealed class NotNullWhenAttribute : Attribute
    {
        public NotNullWhenAttribute(bool returnValue)
        {
            ReturnValue = returnValue;
        }

        public bool ReturnValue { get; }
    }
}
