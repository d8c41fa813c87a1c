/*
 * Table variant of the display-format panel. It supplies only the title resource id that the base
 * uses to localize its heading.
 */
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

namespace GarraRio.GTK.SerialDecoding.Wizard.Display
{
  public class TablePacketDisplayFormatView : PacketDisplayFormatView
  {
    public TablePacketDisplayFormatView(PacketDisplayFormatViewModelBase vm) : base(vm)
    {
    }

    protected override string TitleResourceId => "SerialDecoding.TableDisplayFormat";
  }
}
