namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems
{
    /// <summary>A blank cell that keeps a row of insert buttons aligned.</summary>
    public class EmptyInsertableItemViewModel : InsertableItemViewModel
    {
        public EmptyInsertableItemViewModel() : base(null, string.Empty, string.Empty)
        {
        }
    }
}
