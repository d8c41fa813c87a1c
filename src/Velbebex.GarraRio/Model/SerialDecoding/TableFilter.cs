/*
 * Holds the column, comparison operator and query text of one decoded-table filter, all editable
 * after creation.
 */
namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>A filter of the decoded table: "Column : Operator : Query".</summary>
    public sealed class TableFilter
    {
        public TableFilter(string column, FilterOperator op, string query)
        {
            Column = column;
            Operator = op;
            Query = query;
        }

        public string Column { get; set; }

        public FilterOperator Operator { get; set; }

        public string Query { get; set; }

        /// <summary>
        /// Joins the three parts with " : ", showing the operator by its enum name.
        /// </summary>
        public override string ToString() => Column + " : " + Operator + " : " + Query;
    }
}
