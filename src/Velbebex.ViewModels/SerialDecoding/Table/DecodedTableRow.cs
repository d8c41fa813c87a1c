using System.Collections.Generic;
using Velbebex.Interfaces.Table;

namespace Velbebex.ViewModels.SerialDecoding.Table
{
    /// <summary>A row of the decoded table: the cell texts; an error row is not valid (shown in the error colour).</summary>
    public sealed class DecodedTableRow : ITableRow
    {
        public DecodedTableRow(IReadOnlyList<string> cells, bool isValid)
        {
            Cells = cells;
            IsValid = isValid;
        }

        public IReadOnlyList<string> Cells { get; }

        public bool IsValid { get; }
    }
}
