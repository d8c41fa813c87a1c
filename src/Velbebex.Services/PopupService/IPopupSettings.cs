using System.Collections.Generic;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// How a popup window looks and behaves, and where it goes.
    /// </summary>
    public interface IPopupSettings
    {
        IList<IPopupPosition> Positions { get; }

        bool UseParentWidth { get; }

        bool HasPointer { get; }

        IPopupPosition PointerTip { get; }

        bool HasTitleBar { get; }

        bool CanPopOut { get; }

        /// <summary>
        /// The title, or the key of its text when <see cref="TitleIsResourceId"/> is set.
        /// </summary>
        string Title { get; }

        bool TitleIsResourceId { get; }

        bool CanClose { get; }

        bool ClosePopsDown { get; }

        bool CanSelect { get; }

        bool CanGrab { get; }

        bool CanLock { get; }

        bool CanMinimize { get; }

        /// <summary>
        /// Whether closing asks for confirmation, with the message <see cref="AreYouSureResourceId"/>.
        /// </summary>
        bool AreYouSure { get; }

        string AreYouSureResourceId { get; }

        bool AreYouSureDisplayAgain { get; }

        PopupIdentifiers PopupIdentifiers { get; }

        bool KeepWindowRightAligned { get; }
    }
}
