/*
 * Serial decoding toggle that passes its view model, a text key, the number 1 and a context-help
 * key to DataSourceToggleControl.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

namespace GarraRio.GTK.Viewports.ViewChannel;

public class SerialDecodingToggleView : DataSourceToggleControl
{
    public SerialDecodingToggleView(SerialDecodingToggleViewModel vm):base(vm, "Viewports.SerialDecodingToggle", 1, "Viewports.SerialDecodingWaveformOverlayContextHelp") { }
}
