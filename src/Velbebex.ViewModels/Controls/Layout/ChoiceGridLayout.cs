namespace Velbebex.ViewModels.Controls.Layout
{
    /// <summary>Places the items of a choice list in a grid, left to right, <see cref="Columns"/> to a row.</summary>
    public static class ChoiceGridLayout
    {
        public const int Columns = 4;

        public static int Column(int index) => index % Columns;

        public static int Row(int index) => index / Columns;
    }
}
