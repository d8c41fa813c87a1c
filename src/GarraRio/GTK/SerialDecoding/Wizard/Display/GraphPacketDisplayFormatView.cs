/*
 * A packet display format view that only changes the title key, to
 * SerialDecoding.GraphDisplayFormat; everything else comes from PacketDisplayFormatView.
 */
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

namespace GarraRio.GTK.SerialDecoding.Wizard.Display;

public class GraphPacketDisplayFormatView : PacketDisplayFormatView
{
  public GraphPacketDisplayFormatView(PacketDisplayFormatViewModelBase vm) : base(vm)
  {
  }
  
  protected override string TitleResourceId => "SerialDecoding.GraphDisplayFormat";
}
