/*
 * Builds wizard page 3 from five sub view models over the same model: the name, the graph and
 * table packet formats, the table contents and the time rulers. Each of these reads the model's
 * current edit itself, and entering the page refreshes only the name.
 */
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    /// <summary>Wizard page 3: name, packet formats, table contents and between rulers.</summary>
    public class SerialDecodingDisplayViewModel : ValidatingTabViewModelBase
    {
        /// <summary>
        /// All parts share the one model, so edits made here land in the same decoder configuration
        /// that pages 1 and 2 edit.
        /// </summary>
        public SerialDecodingDisplayViewModel(SerialDecodingModel model)
            : base("SerialDecoding.Wizard.Display")
        {
            SerialDecodingNameOptionViewModel = new SerialDecodingNameOptionViewModel(model);
            GraphDisplayFormatViewModel = new GraphPacketDisplayFormatViewModel(model);
            TableDisplayFormatViewModel = new TablePacketDisplayFormatViewModel(model);
            TableContentsViewModel = new SerialDecodingTableContentsViewModel(model);
            TimeRulers = new SerialDecodingTimeRulersViewModel(model);
        }

        public SerialDecodingNameOptionViewModel SerialDecodingNameOptionViewModel { get; }

        public GraphPacketDisplayFormatViewModel GraphDisplayFormatViewModel { get; }

        public TablePacketDisplayFormatViewModel TableDisplayFormatViewModel { get; }

        public SerialDecodingTableContentsViewModel TableContentsViewModel { get; }

        public SerialDecodingTimeRulersViewModel TimeRulers { get; }

        /// <summary>The name shown is the one the protocol chosen on page 1 gave the decoder.</summary>
        public override void OnSelected() => SerialDecodingNameOptionViewModel.Invalidate();
    }
}
