namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// One way of placing a popup: its <see cref="ChildRelation"/> point is put on the parent's
    /// <see cref="ParentRelation"/> point, <see cref="Offset"/> pixels away from the parent.
    /// </summary>
    public interface IPopupPosition
    {
        IPopupParent Parent { get; }

        /// <summary>
        /// The parent as the caller gave it (a widget when the parent is one).
        /// </summary>
        object ParentControl { get; }

        int Offset { get; }

        PopupRelation ParentRelation { get; set; }

        PopupRelation ChildRelation { get; set; }
    }
}
