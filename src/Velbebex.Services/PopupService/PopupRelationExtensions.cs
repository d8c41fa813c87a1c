namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// Which axes a relation moves along.
    /// </summary>
    public static class PopupRelationExtensions
    {
        /// <summary>
        /// True for relations on the left or right edge, which move along the horizontal axis,
        /// and for Direct, which moves along both.
        /// </summary>
        public static bool IsHorizontal(this PopupRelation relation)
        {
            return (relation & (PopupRelation.Left | PopupRelation.Right | PopupRelation.Direct)) != 0;
        }

        /// <summary>
        /// True for relations on the top or bottom edge, which move along the vertical axis, and
        /// for Direct, which moves along both.
        /// </summary>
        public static bool IsVertical(this PopupRelation relation)
        {
            return (relation & (PopupRelation.Top | PopupRelation.Bottom | PopupRelation.Direct)) != 0;
        }
    }
}
