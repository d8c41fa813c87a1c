using Velbebex.Common.Types.DataPresentation;

namespace Velbebex.Interfaces.Table
{
    /// <summary>One column of a table: its title, its text alignment and whether it is shown.</summary>
    public interface ITableColumn
    {
        string DisplayName { get; }

        TextAlignment Alignment { get; }

        IColumnEnabledDescriptor EnabledDescriptor { get; }
    }
}
