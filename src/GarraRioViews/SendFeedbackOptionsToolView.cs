/*
 * Send-feedback entry for the options panel: OptionsToolPanelBase with the SendFeedback label
 * resource and a 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class SendFeedbackOptionsToolView : OptionsToolPanelBase
    {
        public SendFeedbackOptionsToolView(SendFeedbackToolViewModel vm) : base(vm, "Toolbars.SendFeedback.Label", "IconsImages.MoreTools_SendFeedback_alpha_216x136")
        {

        }
    }
}
