namespace Velbebex.ViewModels.MoreTools
{
    /// <summary>
    /// Base of the guided-tests tool's tiles (toolbar, more-tools panel, tools panel), which share the
    /// tool key "GuidedTests".
    /// </summary>
    public abstract class GuidedTestsViewModelBase : MoreToolsViewModelBase
    {
        protected GuidedTestsViewModelBase() : base("GuidedTests")
        {
        }
    }
}
