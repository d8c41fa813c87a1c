/*
 * Serial-decoding entry for the tools panel: ToolsPanelViewBase with the SerialDecoding label
 * resource and a 216x88 icon resource.
 */
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class SerialDecodingToolsPanelView : GarraRio.GTK.MoreTools.ToolsPanel.ToolsPanelViewBase
    {
        public SerialDecodingToolsPanelView(SerialDecodingToolsPanelViewModel vm) : base(vm, "Toolbars.SerialDecoding.Label", "IconsImages.MoreTools_SerialDecoding_alpha_216x88")
        {

        }
    }
}
