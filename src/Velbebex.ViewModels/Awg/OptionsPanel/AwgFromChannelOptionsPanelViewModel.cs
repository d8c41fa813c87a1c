/*
 * Builds the from-channel panel around one AwgChannelImport, which every child shares. The channel
 * selector, sample count, both import commands and the info section all read or drive that object,
 * so choosing a channel or running an import reaches all of them through its Changed event.
 */
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Awg.OptionsPanel.FromChannel;

namespace Velbebex.ViewModels.Awg.OptionsPanel
{
    /// <summary>From-channel mode: channel, sample count, import whole trace or between rulers, and the result.</summary>
    public class AwgFromChannelOptionsPanelViewModel : ViewModelBase
    {
        public AwgFromChannelOptionsPanelViewModel(AwgEditorModel model, CaptureSession session)
        {
            // Created first because every child below takes it; the info section also takes the
            // model so it can show the AWG length.
            Import = new AwgChannelImport(model, session);
            AwgSelectChannelViewModel = new AwgSelectChannelViewModel(Import);
            AwgNumberOfChannelSamplesViewModel = new AwgNumberOfChannelSamplesViewModel(Import);
            AwgImportWholeTraceViewModel = new AwgImportWholeTraceViewModel(Import);
            AwgImportBetweenTimeRulersViewModel = new AwgImportBetweenTimeRulersViewModel(Import);
            AwgFromChannelInfoSectionViewModel = new AwgFromChannelInfoSectionViewModel(Import, model);
        }

        /// <summary>
        /// Exposed so the shared import state can be reached from outside the panel.
        /// </summary>
        public AwgChannelImport Import { get; }

        public AwgSelectChannelViewModel AwgSelectChannelViewModel { get; }

        public AwgNumberOfChannelSamplesViewModel AwgNumberOfChannelSamplesViewModel { get; }

        public AwgImportWholeTraceViewModel AwgImportWholeTraceViewModel { get; }

        public AwgImportBetweenTimeRulersViewModel AwgImportBetweenTimeRulersViewModel { get; }

        public AwgFromChannelInfoSectionViewModel AwgFromChannelInfoSectionViewModel { get; }
    }
}
