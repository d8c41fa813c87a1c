/*
 * DSP tab of the channel panel: builds the low-pass filter and resolution-enhancement view models
 * over the same channel settings, exposes them for binding and disposes them with itself.
 */
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Tabs
{
    /// <summary>
    /// The DSP tab: low-pass filter and resolution enhancement.
    /// </summary>
    public class ChannelOptionsPanelDspTabViewModel : ViewModelBase
    {
        public ChannelOptionsPanelDspTabViewModel(ChannelSettings channel)
        {
            // The low-pass child's StepOneTwoFive is also used by the axis scale and probe cutoff
            // view models to step values.
            LowPassFilterOptionViewModel = new ChannelLowPassFilterOptionViewModel(channel);
            ResEnhanceOptionViewModel = new ChannelResEnhanceOptionViewModel(channel);
        }

        public ChannelLowPassFilterOptionViewModel LowPassFilterOptionViewModel { get; }

        public ChannelResEnhanceOptionViewModel ResEnhanceOptionViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Children are disposed before the base, in the order they were built.
                LowPassFilterOptionViewModel.Dispose();
                ResEnhanceOptionViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
