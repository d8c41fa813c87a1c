namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems
{
    /// <summary>
    /// An empty cell of the insert panel's grid, which keeps the buttons after it in their
    /// columns; it inserts nothing.
    /// </summary>
    public class EmptyInsertableItemViewModel : InsertableItemViewModel
    {
        public EmptyInsertableItemViewModel() : base(string.Empty, string.Empty, null)
        {
        }
    }
}
