using Velbebex.GarraRio.Model.Channels;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs
{
    /// <summary>
    /// The custom probe editor (a tabbed lightbox): Details, Scaling, Ranges, Options. Next and
    /// Finish are allowed only while the shown tab is valid; Finish saves the probe to the library
    /// and puts it on the channel.
    /// </summary>
    public class CustomProbeEditorViewModel : TabbedLightboxViewModel
    {
        private readonly ProbeLibrary _library;
        private readonly ChannelSettings _channel;

        public CustomProbeEditorViewModel(ChannelSettingsModel model, ProbeLibrary library, ChannelSettings channel, ProbeDefinition source)
            : this(new CustomProbeDraft(model, source), library, channel)
        {
        }

        private CustomProbeEditorViewModel(CustomProbeDraft draft, ProbeLibrary library, ChannelSettings channel)
            : base(draft.Source == null ? "Probes.AddProbe" : "Probes.EditProbe",
                new ProbeDetailsViewModel(draft), new ProbeScalingViewModel(draft), new ProbeRangesViewModel(draft), new ProbeOptionsViewModel(draft))
        {
            _library = library;
            _channel = channel;
            Draft = draft;
        }

        public CustomProbeDraft Draft { get; }

        public ProbeDetailsViewModel Details => (ProbeDetailsViewModel)ViewModels[0];

        public ProbeScalingViewModel Scaling => (ProbeScalingViewModel)ViewModels[1];

        public ProbeRangesViewModel Ranges => (ProbeRangesViewModel)ViewModels[2];

        public ProbeOptionsViewModel Options => (ProbeOptionsViewModel)ViewModels[3];

        /// <summary>The probe saved by Finish.</summary>
        public ProbeDefinition Result { get; private set; }

        /// <summary>Every tab is valid (Finish from the last tab checks only that tab).</summary>
        public bool AllTabsValid
        {
            get
            {
                foreach (var tab in ViewModels)
                {
                    if (!tab.Validate()) return false;
                }

                return true;
            }
        }

        protected override void OnFinished()
        {
            if (!AllTabsValid) return;
            Result = Draft.ToProbe();
            _library.AddOrUpdate(Result);
            _channel.Probe = Result;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var tab in ViewModels) tab.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
