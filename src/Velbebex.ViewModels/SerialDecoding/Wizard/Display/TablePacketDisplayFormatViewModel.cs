namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    public class TablePacketDisplayFormatViewModel : PacketDisplayFormatViewModelBase
    {
    }
}
