/*
 * Serial-decoding toolbar item: passes its SerialDecodingToolbarViewModel, the matching label
 * resource and a 216x88 icon resource to MoreToolsItemControl.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.GTK.MoreTools
{
    public class SerialDecodingToolbarView : MoreToolsItemControl
    {
        public SerialDecodingToolbarView(SerialDecodingToolbarViewModel viewModel) : base(viewModel, "Toolbars.SerialDecoding.Label", "IconsImages.MoreTools_SerialDecoding_alpha_216x88")
        {

        }
    }
}
