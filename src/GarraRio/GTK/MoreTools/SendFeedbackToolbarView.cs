/*
 * Send-feedback toolbar item: passes its SendFeedbackToolbarViewModel, the matching label resource
 * and a 216x88 icon resource to MoreToolsItemControl.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.GTK.MoreTools
{
    public class SendFeedbackToolbarView : MoreToolsItemControl
    {
        public SendFeedbackToolbarView(SendFeedbackToolbarViewModel viewModel) : base(viewModel, "Toolbars.SendFeedback.Label", "IconsImages.MoreTools_SendFeedback_alpha_216x88")
        {

        }
    }
}
