// Polyfill: net48 lacks IsExternalInit, which init accessors and records need.
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Marker type the compiler uses for init-only setters.
    /// </summary>
    internal static class IsExternalInit
    {
    }
}
