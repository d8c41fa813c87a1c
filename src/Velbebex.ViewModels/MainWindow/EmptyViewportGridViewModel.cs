using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// Stands in the main window for the capture viewports until the capture area's viewport
    /// grid view model exists; it has no view, so the window shows no viewports.
    /// </summary>
    public sealed class EmptyViewportGridViewModel : ViewModelBase
    {
    }
}
