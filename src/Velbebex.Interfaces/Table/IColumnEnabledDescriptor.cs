using System;

namespace Velbebex.Interfaces.Table
{
    /// <summary>Whether a table column is shown, and the change of it.</summary>
    public interface IColumnEnabledDescriptor
    {
        bool IsEnabled { get; }

        event Action<bool> EnabledChanged;
    }
}
