using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.Dialogs.FirstTimeLaunch.Steps
{
    /// <summary>
    /// Base of a step of the first-launch guided flow: a tab of its tabbed lightbox.
    /// </summary>
    public abstract class FirstTimeLaunchStepViewModelBase : ValidatingTabViewModelBase
    {
        protected FirstTimeLaunchStepViewModelBase(string tabLabelResourceId = null, string tabIconResourceId = null)
            : base(tabLabelResourceId, tabIconResourceId)
        {
        }
    }
}
