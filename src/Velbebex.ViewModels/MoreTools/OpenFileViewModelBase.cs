namespace Velbebex.ViewModels.MoreTools
{
    /// <summary>
    /// Base of the open-file tool's tiles (toolbar, more-tools panel, tools panel), which share the
    /// tool key "OpenFile".
    /// </summary>
    public abstract class OpenFileViewModelBase : MoreToolsViewModelBase
    {
        protected OpenFileViewModelBase() : base("OpenFile")
        {
        }
    }
}
