using System.Collections.Generic;

namespace Velbebex.Interfaces.Table
{
    /// <summary>One row of a table: the text of each cell, and whether the row is valid (an invalid row is greyed).</summary>
    public interface ITableRow
    {
        IReadOnlyList<string> Cells { get; }

        bool IsValid { get; }
    }
}
