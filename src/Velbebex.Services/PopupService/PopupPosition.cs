namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// Places a popup against a parent. Without relations it goes below the parent, left edges
    /// aligned.
    /// </summary>
    public class PopupPosition : IPopupPosition
    {
        public PopupPosition(IPopupParent parent, int offset)
        {
            Parent = parent;
            Offset = offset;
        }

        public IPopupParent Parent { get; }

        public object ParentControl => Parent;

        public int Offset { get; }

        public PopupRelation ParentRelation { get; set; } = PopupRelation.BottomLeft;

        public PopupRelation ChildRelation { get; set; } = PopupRelation.TopLeft;
    }
}
