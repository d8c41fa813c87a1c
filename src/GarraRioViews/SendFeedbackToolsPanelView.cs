/*
 * Send-feedback entry for the tools panel: ToolsPanelViewBase with the SendFeedback label resource
 * and a 216x88 icon resource.
 */
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class SendFeedbackToolsPanelView : GarraRio.GTK.MoreTools.ToolsPanel.ToolsPanelViewBase
    {
        public SendFeedbackToolsPanelView(SendFeedbackToolsPanelViewModel vm) : base(vm, "Toolbars.SendFeedback.Label", "IconsImages.MoreTools_SendFeedback_alpha_216x88")
        {

        }
    }
}
