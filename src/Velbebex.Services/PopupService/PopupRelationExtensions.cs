namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// Which edges a relation names.
    /// </summary>
    public static class PopupRelationExtensions
    {
        /// <summary>
        /// True for relations on the top or bottom edge (a horizontal edge).
        /// </summary>
        public static bool IsHorizontal(this PopupRelation relation)
        {
            return (relation & (PopupRelation.Top | PopupRelation.Bottom)) != 0;
        }

        /// <summary>
        /// True for relations on the left or right edge (a vertical edge).
        /// </summary>
        public static bool IsVertical(this PopupRelation relation)
        {
            return (relation & (PopupRelation.Left | PopupRelation.Right)) != 0;
        }
    }
}
