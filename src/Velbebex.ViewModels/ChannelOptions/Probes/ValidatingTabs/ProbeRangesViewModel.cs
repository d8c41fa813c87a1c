using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs
{
    /// <summary>
    /// Ranges tab of the custom probe editor. The probe's ranges are the device's ranges through its
    /// scaling, so there is nothing to set here; the tab is always valid.
    /// </summary>
    public class ProbeRangesViewModel : ViewModelBase
    {
        public ProbeRangesViewModel(CustomProbeDraft draft)
        {
            Draft = draft;
        }

        public CustomProbeDraft Draft { get; }

        public bool IsValid => true;
    }
}
