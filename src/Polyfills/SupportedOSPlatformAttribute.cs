// Polyfill: net48 lacks SupportedOSPlatformAttribute; it only documents the platform here.
namespace System.Runtime.Versioning
{
    /// <summary>
    /// Marks code that runs only on the named platform.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Method
        | AttributeTargets.Property | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Event
        | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Module, AllowMultiple = true, Inherited = false)]
    internal sealed class SupportedOSPlatformAttribute : Attribute
    {
        public SupportedOSPlatformAttribute(string platformName)
        {
            PlatformName = platformName;
        }

        public string PlatformName { get; }
    }
}
