/*
 * Reset-configuration entry for the tools panel: ToolsPanelViewBase with the ResetConfig label
 * resource and a 216x88 icon resource.
 */
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class ResetConfigurationToolsPanelView : GarraRio.GTK.MoreTools.ToolsPanel.ToolsPanelViewBase
    {
        public ResetConfigurationToolsPanelView(ResetConfigurationToolsPanelViewModel vm) : base(vm, "Toolbars.ResetConfig.Label", "IconsImages.MoreTools_ResetConfiguration_alpha_216x88")
        {

        }
    }
}
