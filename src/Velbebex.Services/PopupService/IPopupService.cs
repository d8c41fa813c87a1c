using Velbebex.MVVM.Base;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// Opens and closes popup windows.
    /// </summary>
    public interface IPopupService
    {
        /// <summary>
        /// Shows <paramref name="body"/> (a toolkit widget) in a popup window placed by
        /// <paramref name="settings"/>; null when no position could be worked out.
        /// </summary>
        IPopupWindow ShowPopupWindow(object body, IPopupSettings settings);

        /// <summary>
        /// Shows the view of <paramref name="vm"/> in a popup over the main window; one popup per
        /// view-model type at a time.
        /// </summary>
        void ShowPopup(ViewModelBase vm, IPopupSettings settings, PopupRelation popupRelation = PopupRelation.Undefined);

        void PopDown(IPopupWindow popup);
    }
}
