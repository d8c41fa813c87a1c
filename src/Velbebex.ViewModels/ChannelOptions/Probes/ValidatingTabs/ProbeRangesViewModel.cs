using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs
{
    /// <summary>
    /// Ranges tab of the custom probe editor. The probe's ranges are the device's ranges through its
    /// scaling, so there is nothing to set here; the tab is always valid.
    /// </summary>
    public class ProbeRangesViewModel : ValidatingTabViewModelBase
    {
        public ProbeRangesViewModel(CustomProbeDraft draft)
            : base("Probes.TabRanges", "IconsImages.TabIcons_ChannelProbes_alpha_152x72")
        {
            Draft = draft;
        }

        public CustomProbeDraft Draft { get; }
    }
}
