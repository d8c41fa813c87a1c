/*
 * Holds a fixed column and row pair that identifies one table cell; neither value can change after
 * construction.
 */
namespace GarraRio.GTK.Controls.Table
{
    public class CellConduit
    {
        private readonly int _column;
        private readonly int _row;

        public CellConduit(int column, int row)
        {
            _column = column;
            _row = row;
        }

        public int Column
        {
            get { return _column; }
        }

        public int Row
        {
            get { return _row; }
        }
    }
}
