namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    public class GraphPacketDisplayFormatViewModel : PacketDisplayFormatViewModelBase
    {
    }
}
