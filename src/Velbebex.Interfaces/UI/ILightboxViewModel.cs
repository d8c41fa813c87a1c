using System.ComponentModel;

namespace Velbebex.Interfaces.UI
{
    /// <summary>
    /// A view model shown as a lightbox: a dialog drawn over the dimmed main window. While one is
    /// open the keyboard shortcuts of the main window are off.
    /// </summary>
    public interface ILightboxViewModel : INotifyPropertyChanged
    {
    }
}
