/*
 * Connects the table's byte display format to the base class's Read and Write pair, which work on
 * the model's Editing object.
 */
using Velbebex.GarraRio.Model.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    /// <summary>The packet format in the table.</summary>
    public class TablePacketDisplayFormatViewModel : PacketDisplayFormatViewModelBase
    {
        public TablePacketDisplayFormatViewModel(SerialDecodingModel model) : base(model)
        {
        }

        /// <summary>
        /// When there is no Editing object, the table format reads as Hex.
        /// </summary>
        protected override ByteDisplayType Read() => Model.Editing?.TableFormat ?? ByteDisplayType.Hex;

        protected override void Write(ByteDisplayType type)
        {
            // Write expects Editing to be set. After the format is stored, the table raises its
            // change so its rows follow.
            Model.Editing.TableFormat = type;
            Model.Editing.Table.RaiseChanged();
        }
    }
}
