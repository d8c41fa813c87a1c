/*
 * Reads and writes the graph's packet format on the model's current edit, and reads Hex when
 * nothing is being edited.
 */
using Velbebex.GarraRio.Model.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    /// <summary>The packet format on the graph.</summary>
    public class GraphPacketDisplayFormatViewModel : PacketDisplayFormatViewModelBase
    {
        public GraphPacketDisplayFormatViewModel(SerialDecodingModel model) : base(model)
        {
        }

        protected override ByteDisplayType Read() => Model.Editing?.GraphFormat ?? ByteDisplayType.Hex;

        /// <summary>
        /// Expects an edit to exist; the base's DisplayType setter checks for one before calling
        /// this.
        /// </summary>
        protected override void Write(ByteDisplayType type) => Model.Editing.GraphFormat = type;
    }
}
