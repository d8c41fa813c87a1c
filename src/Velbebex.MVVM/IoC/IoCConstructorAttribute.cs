using System;

namespace Velbebex.MVVM.IoC
{
    /// <summary>Marks the constructor that <see cref="VelbebexIoC"/> uses to create a type.</summary>
    [AttributeUsage(AttributeTargets.Constructor)]
    public sealed class IoCConstructorAttribute : Attribute
    {
    }
}
