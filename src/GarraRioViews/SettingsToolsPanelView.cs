/*
 * Settings entry for the tools panel: ToolsPanelViewBase with the Settings label resource and a
 * 216x88 icon resource.
 */
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class SettingsToolsPanelView : GarraRio.GTK.MoreTools.ToolsPanel.ToolsPanelViewBase
    {
        public SettingsToolsPanelView(SettingsToolsPanelViewModel vm) : base(vm, "Toolbars.Settings.Label", "IconsImages.MoreTools_Settings_alpha_216x88")
        {

        }
    }
}
