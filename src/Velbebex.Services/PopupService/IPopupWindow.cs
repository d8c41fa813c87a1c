using System;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// An open popup window, as the popup service and the popup managers see it.
    /// </summary>
    public interface IPopupWindow
    {
        Guid Guid { get; }

        object Body { get; set; }

        bool HasPointer { get; set; }

        IPopupPosition PointerTip { get; set; }

        bool ClosePopsDown { get; set; }

        bool IsClosed { get; set; }

        bool CanSelect { get; set; }

        bool IsSelected { get; }

        event Action Opened;

        event Action Closed;

        event Action Grabbed;

        event Action Released;

        void MoveBy(int x, int y);

        void MoveTo(int x, int y);

        void Relocate();

        void LockOn();

        void LockOff();

        void Minimize();

        void Restore();

        void Maximize();
    }
}
