using System;

namespace Velbebex.MVVM.IoC
{
    /// <summary>A registration in <see cref="VelbebexIoC"/>, returned by Register so it can be configured.</summary>
    public interface IRegistration
    {
        /// <summary>Creates the instance with the given function (called with the registered type) instead of a constructor.</summary>
        IRegistration Factory(Func<Type, object> factory);

        /// <summary>Creates the instance now rather than on first resolve.</summary>
        IRegistration PreCreateInstance();
    }
}
