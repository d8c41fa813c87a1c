using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.MVVM.Utilities
{
    /// <summary>Enum helpers.</summary>
    public static class EnumUtilities
    {
        /// <summary>Every value of an enum type.</summary>
        public static IReadOnlyList<T> GetValues<T>() where T : struct, Enum => Enum.GetValues(typeof(T)).Cast<T>().ToList();
    }
}
